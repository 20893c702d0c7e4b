/*
 * Player sprite: Initialize records the play-area bounds and creates the texture list, LoadContent
 * fills that list and places the sprite, and each Update call moves, clamps and resizes it before
 * Draw paints it. The calls must come in that order, since each needs the list the previous step
 * made or filled. The rectangle Update rebuilds is the one Draw uses and DudeRec returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Game
{
    class Dude
    {
        /// <summary>
        /// Update rebuilds this each frame, and the width and height from the last rebuild are what
        /// its edge clamp reads.
        /// </summary>
        private Rectangle dudeRec = Rectangle.Empty;
        public Rectangle DudeRec
        {
            get
            {
                // A 64-by-64 rectangle at DudePosition is made and kept only while nothing is
                // stored yet (Rectangle.Empty is all zero); after LoadContent the stored rectangle
                // is returned unchanged.
                if (dudeRec == Rectangle.Empty)
                {
                    dudeRec = new Rectangle(
                        (int)DudePosition.X, (int)DudePosition.Y, 64, 64);
                }
                return dudeRec;
            }
        }

        public Vector2 DudePosition { get; set; }


        public Texture2D DudeTex { get; set; }


        public Color color;

        private KeyboardState keyState;
        private GamePadState padState;

        private Random rnd = new Random();

        public int Lives { get; set; }

        /// <summary>
        /// Edges of the play area, copied from the rectangle given to Initialize; Update keeps the
        /// sprite's centre half a sprite inside them.
        /// </summary>
        private int rightBound;
        private int topBound;
        private int leftBound;
        private int bottomBound;

        public List<Texture2D> dudeTexts;

        public Dude()
        {

        }

        public void Initialize(GraphicsDevice graphicsDevice, GraphicsDeviceManager graphicsDeviceManager, Rectangle rec, Game1 game)
        {
            this.color = Color.White;
            this.rightBound = rec.Right;
            this.topBound = rec.Top;
            this.leftBound = rec.Left;
            this.bottomBound = rec.Bottom;

            this.dudeTexts = new List<Texture2D>();
        }

        public void LoadContent(SpriteBatch spriteBatch, ContentManager content, GraphicsDevice graphicsDevice, GraphicsDeviceManager graphicsDeviceManager, Game1 game)
        {
            this.dudeTexts.Add(content.Load<Texture2D>("1"));
            this.dudeTexts.Add(content.Load<Texture2D>("2"));
            this.dudeTexts.Add(content.Load<Texture2D>("3"));
            this.dudeTexts.Add(content.Load<Texture2D>("4"));
            // Starts on the second of the four textures; Update replaces it on its first call.
            this.DudeTex = this.dudeTexts.ElementAt(1);

            // DudePosition is the sprite's centre, as Update reads it, so the sprite starts centred in
            // the background area and the 32-pixel rectangle built next starts 16 up and left of it.
            this.DudePosition = new Vector2(game.backgroundX / 2 + game.backgroundMarginX, game.backgroundY / 2 + game.backgroundMarginY);

            dudeRec = new Rectangle((int)DudePosition.X - 16, (int)DudePosition.Y - 16, 32, 32);
        }

        public void Update(Game1 game, GamePadState newPadState)
        {
            // A new texture is picked at random on every call; Next(Count) yields 0 to Count-1.
            this.DudeTex = this.dudeTexts.ElementAt(this.rnd.Next(this.dudeTexts.Count));
            this.keyState = Keyboard.GetState();
            this.padState = newPadState;
            // Each direction is tested on its own, so two keys together move 5 on both axes and
            // opposite keys cancel out.
            if (keyState.IsKeyDown(Keys.Up) || padState.IsButtonDown(Buttons.DPadUp) || padState.IsButtonDown(Buttons.LeftThumbstickUp))
            {
                DudePosition += new Vector2(0, -5);
            }
            if (keyState.IsKeyDown(Keys.Down) || padState.IsButtonDown(Buttons.DPadDown) || padState.IsButtonDown(Buttons.LeftThumbstickDown))
            {
                DudePosition += new Vector2(0, 5);
            }
            if (keyState.IsKeyDown(Keys.Left) || padState.IsButtonDown(Buttons.DPadLeft) || padState.IsButtonDown(Buttons.LeftThumbstickLeft))
            {
                DudePosition += new Vector2(-5, 0);
            }
            if (keyState.IsKeyDown(Keys.Right) || padState.IsButtonDown(Buttons.DPadRight) || padState.IsButtonDown(Buttons.LeftThumbstickRight))
            {
                DudePosition += new Vector2(5, 0);
            }
            // The clamp uses the size from the previous rebuild: with a 32-wide rectangle and
            // rightBound 800, X stops at 784, putting the right edge on the bound.
            if (DudePosition.X > rightBound - dudeRec.Width / 2)
            {
                DudePosition = new Vector2(rightBound - dudeRec.Width / 2, DudePosition.Y);
            }
            if (DudePosition.X < leftBound + dudeRec.Width / 2)
            {
                DudePosition = new Vector2(leftBound + dudeRec.Width / 2, DudePosition.Y);
            }
            if (DudePosition.Y < topBound + dudeRec.Height / 2)
            {
                DudePosition = new Vector2(DudePosition.X, topBound + dudeRec.Height / 2);
            }
            if (DudePosition.Y > bottomBound - dudeRec.Height / 2)
            {
                DudePosition = new Vector2(DudePosition.X, bottomBound - dudeRec.Height / 2);
            }
            // Resizes around the centre by game.CurrentSize: at 1.5 the side is 48 and the
            // top-left is 24 left of and above DudePosition.
            dudeRec = new Rectangle((int)DudePosition.X - (int)(32 * game.CurrentSize / 2f), (int)DudePosition.Y - (int)(32 * game.CurrentSize / 2f), (int)(32 * game.CurrentSize), (int)(32 * game.CurrentSize));
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Stretches the texture to fill the rectangle; a White tint leaves its colours
            // unchanged.
            spriteBatch.Draw(DudeTex, dudeRec, color);
        }
    }
}
