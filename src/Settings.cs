/*
 * Runs a four-entry options menu for sound, music, background and rumble, which the caller drives
 * once per frame through update and shows through draw. The caller passes this frame's and the
 * previous frame's keyboard and pad states, so moving and choosing fire once per press, while the
 * left and right volume changes repeat every frame a direction is held. selectedMenu links the two
 * methods: update acts on the entry it names and draw colours that entry blue.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Game
{
    public class Settings
    {
        public Color bgColor { get; set; }
        public int volume { get; set; }
        public int sfxVolume { get; set; }
        public int musicVolume { get; set; }
        /// <summary>
        /// Starts on the sound entry; 1 to 4 are sound, music, background and rumble, in the order
        /// draw lists them.
        /// </summary>
        public int selectedMenu = 1;
        public bool isBGControl;
        public bool RumbleOn;

        public Settings()
        {
            this.RumbleOn = true;
            this.sfxVolume = 20;
            this.musicVolume = 50;
            this.isBGControl = false;
        }

        public void loadContent(ContentManager content)
        {

        }

        public void update(KeyboardState keyState, GamePadState padState, KeyboardState oldKeyState, GamePadState oldPadState)
        {
            // && binds tighter than ||, so each pair is an edge test: up last frame, down now.
            // Down wins when both directions are pressed together, and the index stops at 4
            // instead of wrapping round.
            if (oldKeyState.IsKeyUp(Keys.Down) && keyState.IsKeyDown(Keys.Down) || oldPadState.IsButtonUp(Buttons.DPadDown) && padState.IsButtonDown(Buttons.DPadDown) || oldPadState.IsButtonUp(Buttons.LeftThumbstickDown) && padState.IsButtonDown(Buttons.LeftThumbstickDown))
            {
                selectedMenu++;
                if (selectedMenu > 4)
                {
                    selectedMenu = 4;
                }
            }
            else if (oldKeyState.IsKeyUp(Keys.Up) && keyState.IsKeyDown(Keys.Up) || oldPadState.IsButtonUp(Buttons.DPadUp) && padState.IsButtonDown(Buttons.DPadUp) || oldPadState.IsButtonUp(Buttons.LeftThumbstickUp) && padState.IsButtonDown(Buttons.LeftThumbstickUp))
            {
                selectedMenu--;
                if (selectedMenu < 1)
                {
                    selectedMenu = 1;
                }
            }

            // Enter fires on the frame it goes down, but A fires on the frame it is let go,
            // because the old state must be down and the new one up.
            if (oldKeyState.IsKeyUp(Keys.Enter) && keyState.IsKeyDown(Keys.Enter) || oldPadState.IsButtonDown(Buttons.A) && padState.IsButtonUp(Buttons.A))
            {
                if (selectedMenu == 1)
                {
                    // Works as a mute switch: any level other than 100 jumps to 100, so 20 becomes
                    // 100, then 0, then 100.
                    if (sfxVolume == 100)
                    {
                        sfxVolume = 0;
                    }
                    else
                    {
                        sfxVolume = 100;
                    }
                }
                else if (selectedMenu == 2)
                {
                    if (musicVolume == 100)
                    {
                        musicVolume = 0;
                    }
                    else
                    {
                        musicVolume = 100;
                    }
                }
                else if (selectedMenu == 3)
                {
                    // Only ever set to true here; nothing in this class turns it off again.
                    this.isBGControl = true;
                }
                else if (selectedMenu == 4)
                {
                    this.RumbleOn = !this.RumbleOn;
                }
            }
            // There is no edge test here: a held direction lowers the chosen volume by 1 on every
            // call, so 60 calls of holding move it by 60, stopping at 0.
            if (keyState.IsKeyDown(Keys.Left) || padState.IsButtonDown(Buttons.DPadLeft) || padState.IsButtonDown(Buttons.LeftThumbstickLeft))
            {
                if (selectedMenu == 1)
                {
                    if (sfxVolume != 0)
                    {
                        sfxVolume -= 1;
                    }
                }
                if (selectedMenu == 2)
                {
                    if (musicVolume != 0)
                    {
                        musicVolume -= 1;
                    }
                }
            }
            // Mirrors the left case, stopping at 100.
            if (keyState.IsKeyDown(Keys.Right) || padState.IsButtonDown(Buttons.DPadRight) || padState.IsButtonDown(Buttons.LeftThumbstickRight))
            {
                if (selectedMenu == 1)
                {
                    if (sfxVolume != 100)
                    {
                        sfxVolume += 1;
                    }
                }
                if (selectedMenu == 2)
                {
                    if (musicVolume != 100)
                    {
                        musicVolume += 1;
                    }
                }
            }
        }

        public void draw(SpriteBatch spriteBatch, GraphicsDeviceManager graphics, SpriteFont font)
        {
            // Clears the whole screen to black first, so the menu replaces whatever the frame
            // held.
            graphics.GraphicsDevice.Clear(Color.Black);
            int centerX = graphics.GraphicsDevice.Viewport.Width / 2;
            string display = "Sound - " + this.sfxVolume;
            // Each line is centred by taking half its measured width off the viewport's middle and
            // sits at a fixed fraction of the height: 10, 25, 40 and 55 percent for the entries,
            // 75 for the hint.
            spriteBatch.DrawString(font, display, new Vector2((int)(centerX - font.MeasureString(display).X / 2), (int)(graphics.GraphicsDevice.Viewport.Height * 0.1)), this.selectedMenu == 1 ? Color.Blue : Color.White);

            display = "Music - " + this.musicVolume;
            spriteBatch.DrawString(font, display, new Vector2((int)(centerX - font.MeasureString(display).X / 2), (int)(graphics.GraphicsDevice.Viewport.Height * 0.25)), this.selectedMenu == 2 ? Color.Blue : Color.White);

            display = "BackGround " + ">";
            spriteBatch.DrawString(font, display, new Vector2((int)(centerX - font.MeasureString(display).X / 2), (int)(graphics.GraphicsDevice.Viewport.Height * 0.4)), this.selectedMenu == 3 ? Color.Blue : Color.White);

            display = "Rumble : " + (this.RumbleOn ? "On" : "Off");
            spriteBatch.DrawString(font, display, new Vector2((int)(centerX - font.MeasureString(display).X / 2), (int)(graphics.GraphicsDevice.Viewport.Height * 0.55)), this.selectedMenu == 4 ? Color.Blue : Color.White);

            // The hint is always white because it is not one of the four selectable entries.
            display = "Press B - Back";
            spriteBatch.DrawString(font, display, new Vector2((int)(centerX - font.MeasureString(display).X / 2), (int)(graphics.GraphicsDevice.Viewport.Height * 0.75)), Color.White);
        }
    }
}
