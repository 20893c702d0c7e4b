/*
 * Shows the help and credits text word-wrapped inside a black box inset 5% from each edge of the
 * viewport. Update rebuilds the wrapped text from the fixed string on every call, using the font's
 * measured widths. Draw renders what Update last built, so Update must run at least once before
 * Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System;

namespace Game
{
    class Help
    {

        string helpTxt;
        Rectangle textRec;
        string line, baseText;
        string[] wordArray;

        public Help(GraphicsDeviceManager graphics, ContentManager content)
        {
            helpTxt = "You are the gray plasma collector in the middle of the screen. " +

            "Your mission, should you accept it, is to fill the right hand level meter. " +

            "This is accomplished by collecting the" +

            " blue plasma balls into your temporary " +

            "storage at the top of the screen. There " +

            "are different power levels of blue plasma " +

            "balls thrown your way, the larger the ball" +

            " the more it will fill your temporary " +

            "storage. The" +

            " more plasma collected in temporary " +

            "storage the bigger the collector will grow," +

            " and the higher the bonus for each collected " +

            "ball. At any time you can press the " +

            "A button to transfer collected plasma into your" +

            " level meter. If your temporary storage is " +

            "completely filled you will receive bonus points" +

            " for each blue collected, but since these cannot" +

            " be stored they will not be added towards your " +

            "total level meter. Watch out for the red plasma" +

            " balls as they neutralize an equal amount of " +

            "blue collected in temporary storage. If your " +

            "collector hits too many red plasma causing your " +

            "temporary storage to become completely neutralized" +

            " you will need to replace with a new collector. " +

            "When filling a level meter the next meter will be" +

            " harder to fill. There will be less blue plasma " +

            "available for collecting. " +

            "\n " +

            "\n Credits: " +

            "\n G101 and Evergazer - Music";

            // For example, a 1280×720 viewport gives a box at (64, 36) that is 1152×648.
            textRec = new Rectangle((int)(graphics.GraphicsDevice.Viewport.Width * .05f), (int)(graphics.GraphicsDevice.Viewport.Height * .05f),
                (int)(graphics.GraphicsDevice.Viewport.Width * .9f), (int)(graphics.GraphicsDevice.Viewport.Height * .9f));
        }

        /// <summary>
        /// Greedy wrap: words are appended to line until adding the next one would make it wider
        /// than textRec. The full line then moves into baseText followed by a newline. The last
        /// partial line stays in line, and Draw appends it.
        /// </summary>
        public void Update(SpriteFont font)
        {
            line = string.Empty;
            baseText = string.Empty;

            wordArray = helpTxt.Split(' ');

            foreach (string word in wordArray)
            {
                if (font.MeasureString(line + word).X > textRec.Width)
                {
                    baseText = baseText + line + '\n';
                    line = string.Empty;
                }

                line = line + word + ' ';
            }
        }
        /// <summary>
        /// The white texture is tinted black to form the backing box, and the text is drawn in red
        /// from the box's top-left corner.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Texture2D white, SpriteFont font)
        {
            spriteBatch.Draw(white, textRec, Color.Black);
            spriteBatch.DrawString(font, baseText + line, new Vector2(textRec.X, textRec.Y), Color.Red);
        }
    }
}
