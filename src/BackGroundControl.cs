/*
 * Runs a background chooser with three screens and draws the chosen background behind its menu
 * labels. isSolidColor and isRGB pick the screen: the top list of image backgrounds, the
 * solid-colour list, or the R/G/B editor. update moves selectedMenu on new up/down presses, and on
 * confirm it loads a texture into backTex and records its code in loadedBack. draw clears the
 * device, stretches backTex over the whole viewport (tinted by R, G, B when RGBOn is set) and
 * writes the labels. loadBGData and saveBGData copy the colour, loadedBack and RGBOn to and from
 * SaveData, and loadBGData reloads the matching texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Game
{
    public class BackGroundControl
    {
        /// <summary>
        /// Tint channels. The editor keeps them in 1..255, and draw multiplies backTex by new
        /// Color(R, G, B) while editing or when RGBOn is set.
        /// </summary>
        public int R, G, B;

        /// <summary>
        /// Set when "Solid Color &gt;" is confirmed, which switches update and draw from the top
        /// list to the solid-colour list; outside the constructors nothing shown sets it back to
        /// false.
        /// </summary>
        public bool isSolidColor;

        /// <summary>
        /// One-based cursor whose upper limit depends on the screen: 4 on the top list, 5 on the
        /// solid-colour list and 3 (R, G, B) in the editor.
        /// </summary>
        public int selectedMenu;
        /// <summary>
        /// Background code. 1–3 are the image backgrounds, 4 is set on entering the solid-colour
        /// list, 5–8 are the solid textures and 9 is the white texture used for the custom tint;
        /// loadBackgroundContent maps each code back to its texture.
        /// </summary>
        public int loadedBack;
        /// <summary>
        /// Set when the "RGB &gt;" entry is confirmed and makes update and draw use the channel
        /// editor; no shown code clears it.
        /// </summary>
        public bool isRGB;

        /// <summary>
        /// Chooses between tinting backTex with R, G, B and drawing it untinted (Color.White). It
        /// is saved with the other background data.
        /// </summary>
        public bool RGBOn;

        /// <summary>
        /// Inverse of the tint, used as the label colour in the editor so the text contrasts with
        /// the background; for example R=200, G=50, B=10 gives (55, 205, 245).
        /// </summary>
        public Color complement;

        public Texture2D backTex{get;set;}

       
      

        /// <summary>
        /// Starts at black with complement (255, 255, 255). loadedBack 1 matches the clouds texture
        /// that loadContent loads.
        /// </summary>
        public BackGroundControl()
        {
            R = 0;
            G = 0;
            B = 0;
            complement = new Color(255 - R, 255 - G, 255 - B);
            selectedMenu = 1;
            loadedBack = 1;
            isSolidColor = false;

        }
        /// <summary>
        /// Copies the saved values but loads no texture, so backTex stays unset until loadContent,
        /// loadBackgroundContent or loadBGData runs.
        /// </summary>
        public BackGroundControl(SaveData data)
        {
            complement =data.compliment;
            R = data.R;
            G = data.G;
            B = data.B;
            selectedMenu = 1;
            loadedBack = data.loadedBack;
            isSolidColor = false;
            RGBOn = data.RGBOn;

        }
        /// <summary>
        /// Applies saved values to an existing instance and reloads backTex to match loadedBack;
        /// selectedMenu, isSolidColor and isRGB are left as they were.
        /// </summary>
        public void loadBGData(SaveData data, ContentManager content)
        {
            complement = data.compliment;
            R = data.R;
            G = data.G;
            B = data.B;
            
            loadedBack = data.loadedBack;
            RGBOn = data.RGBOn;
            loadBackgroundContent(content);
        }
        /// <summary>
        /// Writes into the passed object and returns that same instance, so other saved fields such
        /// as HighScore keep their values.
        /// </summary>
        public SaveData saveBGData(SaveData data)
        {
            data.compliment = complement;
            data.R = R;
            data.G = G;
            data.B = B;
            data.loadedBack = loadedBack;
            data.RGBOn = RGBOn;
            return data;
        }

        /// <summary>
        /// Loads the clouds texture whatever loadedBack holds; after restoring saved data, use
        /// loadBackgroundContent instead.
        /// </summary>
        public void loadContent(ContentManager content)
        {
            backTex = content.Load<Texture2D>("BackGrounds/clouds");
        }

        /// <summary>
        /// Code 4 and any unknown value leave backTex unchanged. Codes 6 and 9 load the same white
        /// texture; code 9 looks different only because update sets RGBOn when it chooses it.
        /// </summary>
        public void loadBackgroundContent(ContentManager content)
        {
            switch (loadedBack)
            {
                case 1:
                    backTex = content.Load<Texture2D>("BackGrounds/clouds");
                    break;
                case 2:
                    backTex = content.Load<Texture2D>("BackGrounds/fractle");
                    break;
                case 3:
                    backTex = content.Load<Texture2D>("BackGrounds/circle");
                    break;
                case 4:
                    break;
                case 5:
                    backTex = content.Load<Texture2D>("BackGrounds/solid/Green");
                    break;
                case 6:
                    backTex = content.Load<Texture2D>("BackGrounds/solid/White");
                    break;
                case 7:
                    backTex = content.Load<Texture2D>("BackGrounds/solid/Gray");
                    break;
                case 8:
                    backTex = content.Load<Texture2D>("BackGrounds/solid/Blue");
                    break;
                case 9:
                    backTex = content.Load<Texture2D>("BackGrounds/solid/White");
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Up and Down compare the old and new states, so they act once per press. Left and Right
        /// read only the current state, so holding them changes a channel by one on every call.
        /// Enter acts on press, but the A button acts on release (down before, up now).
        /// </summary>
        public void update( KeyboardState keyState, GamePadState padState, KeyboardState oldKeyState, GamePadState oldPadState, ContentManager content)
        {
            if (isSolidColor)
            {
                if (isRGB)
                {

                    // In the editor the cursor stops at 3 (B) and, on Up, at 1 (R).
                    if ((oldKeyState.IsKeyUp(Keys.Down) && keyState.IsKeyDown(Keys.Down)) || (oldPadState.IsButtonUp(Buttons.DPadDown) && padState.IsButtonDown(Buttons.DPadDown))
                    || (oldPadState.IsButtonUp(Buttons.LeftThumbstickDown) && padState.IsButtonDown(Buttons.LeftThumbstickDown)))
                    {
                        selectedMenu++;
                        if (selectedMenu > 3)
                        {
                            selectedMenu = 3;
                        }
                    }
                    else if ((oldKeyState.IsKeyUp(Keys.Up) && keyState.IsKeyDown(Keys.Up)) || (oldPadState.IsButtonUp(Buttons.DPadUp) && padState.IsButtonDown(Buttons.DPadUp))
                    || (oldPadState.IsButtonUp(Buttons.LeftThumbstickUp) && padState.IsButtonDown(Buttons.LeftThumbstickUp)))
                    {
                        selectedMenu--;
                        if (selectedMenu < 1)
                        {
                            selectedMenu = 1;
                        }
                    }
                    // A held Left lowers the selected channel each frame; for example R at 100
                    // held for 30 frames becomes 70.
                    if (keyState.IsKeyDown(Keys.Left) || padState.IsButtonDown(Buttons.DPadLeft) || padState.IsButtonDown(Buttons.LeftThumbstickLeft))
                    {
                        if (selectedMenu == 1)
                        {
                            R--;
                        }
                        else if (selectedMenu == 2)
                        {
                            G--;
                        }
                        else if (selectedMenu == 3)
                        {
                            B--;
                        }
                    }
                    if (keyState.IsKeyDown(Keys.Right) || padState.IsButtonDown(Buttons.DPadRight) || padState.IsButtonDown(Buttons.LeftThumbstickRight))
                    {
                        if (selectedMenu == 1)
                        {
                            R++;
                        }
                        else if (selectedMenu == 2)
                        {
                            G++;
                        }
                        else if (selectedMenu == 3)
                        {
                            B++;
                        }
                    }
                    // The clamps run after both Left and Right, so the channels stay in 1..255 and
                    // 0 cannot be reached here; for example R=1 with Left held stays 1. Values
                    // read from SaveData are not passed through these clamps.
                    if (R > 255)
                    {
                        R = 255;
                    }
                    if (G > 255)
                    {
                        G = 255;
                    }
                    if (B > 255)
                    {
                        B = 255;
                    }
                    if (R < 1)
                    {
                        R = 1;
                    }
                    if (G < 1)
                    {
                        G = 1;
                    }
                    if (B < 1)
                    {
                        B = 1;
                    }
                }
                else
                {
                    // The solid-colour list has five entries: four fixed colours and "RGB >".
                    if ((oldKeyState.IsKeyUp(Keys.Down) && keyState.IsKeyDown(Keys.Down)) || (oldPadState.IsButtonUp(Buttons.DPadDown) && padState.IsButtonDown(Buttons.DPadDown))
                    || (oldPadState.IsButtonUp(Buttons.LeftThumbstickDown) && padState.IsButtonDown(Buttons.LeftThumbstickDown)))
                    {
                        selectedMenu++;
                        if (selectedMenu > 5)
                        {
                            selectedMenu = 5;
                        }
                    }
                    else if ((oldKeyState.IsKeyUp(Keys.Up) && keyState.IsKeyDown(Keys.Up)) || (oldPadState.IsButtonUp(Buttons.DPadUp) && padState.IsButtonDown(Buttons.DPadUp))
                    || (oldPadState.IsButtonUp(Buttons.LeftThumbstickUp) && padState.IsButtonDown(Buttons.LeftThumbstickUp)))
                    {
                        selectedMenu--;
                        if (selectedMenu < 1)
                        {
                            selectedMenu = 1;
                        }
                    }
                    if ((oldKeyState.IsKeyUp(Keys.Enter) && keyState.IsKeyDown(Keys.Enter))||
                        (oldPadState.IsButtonDown(Buttons.A) && padState.IsButtonUp(Buttons.A)))
                    {
                        // Entries 1–4 load their solid texture and clear RGBOn, so the texture is
                        // drawn untinted.
                        if (selectedMenu == 1)
                        {
                            RGBOn = false;
                            loadedBack = 5;
                            backTex = content.Load<Texture2D>("BackGrounds/solid/Green");
                        }
                        else if (selectedMenu == 2)
                        {
                            RGBOn = false;
                            loadedBack = 6;
                           backTex = content.Load<Texture2D>("BackGrounds/solid/White");
                        }
                        else if (selectedMenu == 3)
                        {
                            RGBOn = false;
                            loadedBack = 7;
                            backTex = content.Load<Texture2D>("BackGrounds/solid/Gray");
                        }
                        else if (selectedMenu == 4)
                        {
                            RGBOn = false;
                            loadedBack = 8;
                            backTex = content.Load<Texture2D>("BackGrounds/solid/Blue");
                        }
                        else if (selectedMenu == 5)
                        {
                            // The RGB entry loads the white texture, turns tinting on and enters
                            // the editor with the cursor on R.
                            loadedBack = 9;
                            selectedMenu = 1;
                            backTex = content.Load<Texture2D>("BackGrounds/solid/White");
                            RGBOn = true;
                            isRGB = true;
                        }
                    }
                }
            }
            else
            {

                // The top list has four entries: three images and "Solid Color >".
                if ((oldKeyState.IsKeyUp(Keys.Down) && keyState.IsKeyDown(Keys.Down)) || (oldPadState.IsButtonUp(Buttons.DPadDown) && padState.IsButtonDown(Buttons.DPadDown))
                    || (oldPadState.IsButtonUp(Buttons.LeftThumbstickDown) && padState.IsButtonDown(Buttons.LeftThumbstickDown)))
                {
                    selectedMenu++;
                    if (selectedMenu > 4)
                    {
                        selectedMenu = 4;
                    }
                }
                else if ((oldKeyState.IsKeyUp(Keys.Up) && keyState.IsKeyDown(Keys.Up)) || (oldPadState.IsButtonUp(Buttons.DPadUp) && padState.IsButtonDown(Buttons.DPadUp))
                || (oldPadState.IsButtonUp(Buttons.LeftThumbstickUp) && padState.IsButtonDown(Buttons.LeftThumbstickUp)))
                {
                    selectedMenu--;
                    if (selectedMenu < 1)
                    {
                        selectedMenu = 1;
                    }
                }
                if ((oldKeyState.IsKeyUp(Keys.Enter) && keyState.IsKeyDown(Keys.Enter)) ||
                        (oldPadState.IsButtonDown(Buttons.A) && padState.IsButtonUp(Buttons.A)))
                {
                    if (selectedMenu == 1)
                    {
                        RGBOn = false;
                        backTex = content.Load<Texture2D>("BackGrounds/clouds");
                        loadedBack = 1;
                    }
                    else if (selectedMenu == 2)
                    {
                        RGBOn = false;
                        backTex = content.Load<Texture2D>("BackGrounds/fractle");
                        loadedBack = 2;
                    }
                    else if (selectedMenu == 3)
                    {
                        RGBOn = false;
                        backTex = content.Load<Texture2D>("BackGrounds/circle");
                        loadedBack = 3;
                    }
                    else
                    {
                        // Only switches to the solid-colour list and records code 4; backTex is
                        // not reloaded, so the previous background stays visible behind the list.
                        selectedMenu = 1;
                        loadedBack = 4;
                        isSolidColor = true;
                    }
                }
            }
        }
        /// <summary>
        /// Each branch clears the device first, then draws backTex stretched to the full viewport,
        /// and then draws labels centred on the viewport's horizontal midpoint.
        /// </summary>
        public void draw(SpriteBatch spriteBatch, GraphicsDeviceManager graphics, SpriteFont font)
        {
            if (isSolidColor)
            {
                if (isRGB)
                {
                    // In the editor the texture is always tinted with the live R, G, B values,
                    // whether or not RGBOn is set.
                    graphics.GraphicsDevice.Clear(Color.Red);
                    spriteBatch.Draw(backTex, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), new Color(R, G, B));
                    // The complement is recomputed every frame, so the label colour follows each
                    // change to a channel.
                    complement = new Color(255 - R, 255 - G, 255 - B);
                    int mid = graphics.GraphicsDevice.Viewport.Width / 2;

                    var colStr = "R - " + R.ToString();
                    // colx is measured from the R label and reused for the G and B labels. The
                    // selected row moves right by 20% of half the width and the others move left
                    // by 10%; at a width of 800, mid is 400, so the selected row moves +80 and the
                    // others −40.
                    var colx = mid - font.MeasureString(colStr).X / 2;
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx + (selectedMenu == 1 ? mid * .2f : -(mid * .1f)), (int)(graphics.GraphicsDevice.Viewport.Height * .1f)), complement);

                    colStr = "G - " + G.ToString();
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx + (selectedMenu == 2 ? mid * .2f : -(mid * .1f)), (int)(graphics.GraphicsDevice.Viewport.Height * .25f)), complement);


                    colStr = "B - " + B.ToString();
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx + (selectedMenu == 3 ? mid * .2f : -(mid * .1f)), (int)(graphics.GraphicsDevice.Viewport.Height * .432f)), complement);
                }
                else
                {
                    graphics.GraphicsDevice.Clear(Color.Black);
                    // Tinted only when RGBOn is set; otherwise Color.White leaves the texture's
                    // own colour.
                    spriteBatch.Draw(backTex, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), (RGBOn == true) ? new Color(R, G, B) : Color.White);
                    int mid = graphics.GraphicsDevice.Viewport.Width / 2;

                    var colStr = "Green";
                    var colx = mid - font.MeasureString(colStr).X / 2;
                    // Label colour priority: Blue for the cursor row, Orange for the active
                    // choice, then Black when loadedBack is 6 (the white background), otherwise
                    // White. For example, with loadedBack 6 and the cursor on 1, "Green" is Blue,
                    // "White" is Orange and the rest are Black.
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx, (int)(graphics.GraphicsDevice.Viewport.Height * .1f)),
                        (selectedMenu == 1) ? Color.Blue :
                    (loadedBack == 5) ? Color.Orange :
                    (loadedBack == 6) ? Color.Black : Color.White);

                    colStr = "White";
                    colx = mid - font.MeasureString(colStr).X / 2;
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx, (int)(graphics.GraphicsDevice.Viewport.Height * .25f)),
                        (selectedMenu == 2) ? Color.Blue :
                    (loadedBack == 6) ? Color.Orange :
                    (loadedBack == 6) ? Color.Black : Color.White);

                    colStr = "Gray";
                    colx = mid - font.MeasureString(colStr).X / 2;
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx, (int)(graphics.GraphicsDevice.Viewport.Height * .40f)),
                        (selectedMenu == 3) ? Color.Blue :
                    (loadedBack == 7) ? Color.Orange :
                    (loadedBack == 6) ? Color.Black : Color.White);

                    colStr = "Light Blue";
                    colx = mid - font.MeasureString(colStr).X / 2;
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx, (int)(graphics.GraphicsDevice.Viewport.Height * .55f)),
                        (selectedMenu == 4) ? Color.Blue :
                    (loadedBack == 8) ? Color.Orange :
                    (loadedBack == 6) ? Color.Black : Color.White);

                    colStr = "RGB >";
                    colx = mid - font.MeasureString(colStr).X / 2;
                    // "RGB >" is marked Orange from RGBOn rather than from loadedBack.
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx, (int)(graphics.GraphicsDevice.Viewport.Height * .70f)),
                        (selectedMenu == 5) ? Color.Blue :
                    (RGBOn == true) ? Color.Orange :
                    (loadedBack == 6) ? Color.Black : Color.White);
                }
            }
            else
            {
                graphics.GraphicsDevice.Clear(Color.Black);
                spriteBatch.Draw(backTex, new Rectangle(0, 0, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height), (RGBOn == true) ? new Color(R, G, B) : Color.White);
                
                    int mid = graphics.GraphicsDevice.Viewport.Width / 2;

                    var colStr = "Grass";
                    var colx = mid - font.MeasureString(colStr).X / 2;
                    // The rows sit at 17%, 32%, 47% and 62% of the viewport height, and the label
                    // colours follow the same Blue/Orange/Black/White priority as the solid-colour
                    // list.
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx, (int)(graphics.GraphicsDevice.Viewport.Height * .17f)),
                        (selectedMenu == 1) ? Color.Blue :
                    (loadedBack == 1) ? Color.Orange :
                    (loadedBack == 6) ? Color.Black : Color.White);

                    colStr = "Fire";
                    colx = mid - font.MeasureString(colStr).X / 2;
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx, (int)(graphics.GraphicsDevice.Viewport.Height * .32f)),
                        (selectedMenu == 2) ? Color.Blue :
                    (loadedBack == 2) ? Color.Orange :
                    (loadedBack == 6) ? Color.Black : Color.White);

                    colStr = "Circles";
                    colx = mid - font.MeasureString(colStr).X / 2;
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx, (int)(graphics.GraphicsDevice.Viewport.Height * .47f)),
                        (selectedMenu == 3) ? Color.Blue :
                    (loadedBack == 3) ? Color.Orange :
                    (loadedBack == 6) ? Color.Black : Color.White);

                    colStr = "Solid Color >";
                    colx = mid - font.MeasureString(colStr).X / 2;
                    // Orange only while loadedBack holds code 4.
                    spriteBatch.DrawString(font, colStr, new Vector2((int)colx, (int)(graphics.GraphicsDevice.Viewport.Height * .62f)),
                        (selectedMenu == 4) ? Color.Blue :
                    (loadedBack == 4) ? Color.Orange :
                    (loadedBack == 6) ? Color.Black : Color.White);
                

            }
        }
    }
}
