/*
 * Spawns dots at points taken from game.positions, aims each one at a target rectangle, drops dots
 * that leave the play area, and scores the dots the player touches. Initialize must run first to
 * store the content manager and load four textures that each new Dot receives. LoadContent then
 * loads the pop sound that ScoreCollisions plays. ScoreCollisions may start gamepad rumble and
 * record the time in vibrateClock, which Update checks to stop the rumble.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Game
{
    class DotManager
    {
        private SoundEffect pop;
        private ContentManager content;
        private GraphicsDeviceManager graphics;
        private List<Texture2D> texts;
        private int randval;
        private float momentum;
        private Random rand = new Random();

        /// <summary>
        /// Holds the TotalGameTime at which rumble started; TimeSpan.Zero means no rumble is
        /// pending.
        /// </summary>
        private TimeSpan vibrateClock;

        public List<Dot> Dots { get; set; }

        public List<Rectangle> dotRecs { get; set; }

        /// <summary>
        /// The background plus its margin on both sides; for example backgroundX 600 with
        /// backgroundMarginX 20 gives a width of 640.
        /// </summary>
        private Rectangle screen = new Rectangle();
        

        public DotManager(Game1 game)
        {
            vibrateClock = TimeSpan.Zero;
            screen = new Rectangle(0, 0, game.backgroundMarginX * 2 + game.backgroundX,
                                           game.backgroundMarginY * 2 + game.backgroundY);
            Dots = new List<Dot>();
        }

        public void Update(GameTime gameTime, Rectangle moveTowardsRec, Game1 game)
        {
            if (vibrateClock != TimeSpan.Zero)
            {
                // Uses the Milliseconds part of the elapsed span to turn the motors off once it
                // reaches 200.
                int time = (gameTime.TotalGameTime.Subtract(vibrateClock)).Milliseconds;
                if (time >= 200)
                {
                    GamePad.SetVibration(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), 0,0);
                    vibrateClock = TimeSpan.Zero;
                }
            }


            // RemoveAt(i--) steps the index back so the dot that slides into slot i is still
            // checked.
            for (int i = 0; i < Dots.Count; i++ )
            {
                Rectangle rec = Dots[i].Rec;
                if (!rec.Intersects(screen))
                    Dots.RemoveAt(i--);
            }

            // At most one dot is added per call, up to 10 + 5×difficulty dots; for example
            // difficulty 2 allows 20.
            if (Dots.Count < 10 + game.GameLevelDifficulty * 5)
            {
            // The chance of a positive dot is 65 − 2.5×difficulty percent; for example difficulty
            // 4 gives 55%.
            if (rand.Next(0, 100) < 65 - game.GameLevelDifficulty * 2.5)
            {
                    int nPos = rand.Next(0, 100);
                
                // Random.Next excludes its upper bound, so nPos 0..15 (16%) gives a value of 6–8,
                // 16..50 gives 3–4, and 51..99 gives 1.
                if ( nPos <= 15)
                     randval = rand.Next(6, 9);
                
                 else if (nPos <= 50)
                     randval = rand.Next(3, 5);

                 else
                     randval = rand.Next(1, 2);
            }
            else
            {
                    int nNeg = rand.Next(0, 100);

                // The negative bands mirror the positive ones: −9..−7, −5..−4 and −2.
                if ( nNeg <= 15)
                    randval = rand.Next(-9, -6);

                else if (nNeg <= 50)
                    randval = rand.Next(-5, -3);

                else if (nNeg > 50)
                    randval = rand.Next(-2, -1); 
            }
            Vector2 position = game.positions[rand.Next(0, game.positions.Count)];
           
            // Dot size grows with magnitude; for example a value of −7 gives size 53, so the start
            // point is shifted by 26 on each axis (integer division).
            int size = 32 + (Math.Abs(randval)*3);
            Vector2 startPos = new Vector2(position.X + size / 2, position.Y + size / 2);
            
            Dot dot = new Dot(startPos, randval, content, texts );

                // The 0.01 offset keeps the divisor below non-zero when the dot's centre lines up
                // exactly with the target's centre.
                float xMove = moveTowardsRec.Center.X - dot.Rec.Center.X + 0.01f;
                float yMove = moveTowardsRec.Center.Y - dot.Rec.Center.Y + 0.01f;

              // Speed depends on how far the magnitude is from the difficulty d: within d±2 gives
              // 3.0, below that 2.5, above that 2.0. The three tests together cover every integer.
              // For example, d=3 with |value| 8 gives 2.0.
              if (Math.Abs(randval) == game.GameLevelDifficulty - 2 || Math.Abs(randval) == game.GameLevelDifficulty - 1 || Math.Abs(randval) == game.GameLevelDifficulty ||
                  Math.Abs(randval) == game.GameLevelDifficulty + 2 || Math.Abs(randval) == game.GameLevelDifficulty + 1)
              {
                  momentum = 3.0f;
              }
              if (Math.Abs(randval) < game.GameLevelDifficulty - 2)
              {
                  momentum = 2.5f;
              }
              if (Math.Abs(randval) > game.GameLevelDifficulty + 2)
              {
                  momentum = 2.0f;
              }

              // The longer axis moves at full momentum and the other axis is scaled by the ratio
              // of the distances; for example xMove 100, yMove −50 and momentum 3 give (3, −1.5).
              if (Math.Abs(xMove) > Math.Abs(yMove))
                {
                    dot.XMomentum = momentum * Math.Sign(xMove);
                    dot.YMomentum = momentum * ((Math.Abs(yMove) / Math.Abs(xMove))) * Math.Sign(yMove);
                }
                else
                {
                    dot.XMomentum = momentum * ((Math.Abs(xMove) / Math.Abs(yMove))) * Math.Sign(xMove);
                    dot.YMomentum = momentum * Math.Sign(yMove);
                }

            Dots.Add(dot);
            }

            Dots.ForEach(dot => dot.Update(gameTime));
        }

        /// <summary>
        /// removes zero dots and adds the points to the score.  Zero dots stay until the player intersects with them so the player can see there
        /// are zero dots in game and so they know that game penalty.
        /// </summary>
        /// <param name="rec"></param>
        /// <param name="game"></param>
        public void ScoreCollisions(Rectangle rec, Game1 game, float effectVolume, GameTime gameTime)
        {
            // Removals are gathered here and applied after the loop because removing from Dots
            // inside the foreach would invalidate the enumerator.
            List<Dot> eliminate = new List<Dot>();

            foreach (Dot dot in Dots)
            {
                // Zero-value dots are queued for removal on every call, whether or not the player
                // touches them.
                if (dot.Value == 0)
                {
                    eliminate.Add(dot);
                }
                if (dot.Rec.Intersects(rec))
                {
                    // Positive dots play the pop at normal pitch. Zero and negative dots play it
                    // at pitch −1 and may start rumble, which Update stops later.
                    if (dot.Value > 0)
                    {
                        pop.Play(effectVolume, 0.0f, 0.0f);

                    }
                    else
                    {
                        if (game.settings.RumbleOn)
                        {
                            vibrateClock = gameTime.TotalGameTime;
                            GamePad.SetVibration(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One), 1, 1);
                        }
                        pop.Play(effectVolume,-1.0f, 0.0f);

                    }
                    game.AddDotValue(dot.Value);
                    eliminate.Add(dot);

                }
            }
            foreach (Dot dot in eliminate)
            {
                Dots.Remove(dot);
            }
        }

        /// <summary>
        /// Must run before LoadContent and Update, because both use the content manager and the
        /// texture list stored here.
        /// </summary>
        internal void Initialize(ContentManager content, GraphicsDeviceManager graphics)
        {
            this.graphics = graphics;
            this.content = content;
            texts = new List<Texture2D>(4);
            texts.Add( content.Load<Texture2D>("1") );
            texts.Add(content.Load<Texture2D>("2"));
            texts.Add(content.Load<Texture2D>("3"));
            texts.Add(content.Load<Texture2D>("4"));
        }

        /// <summary>
        /// Must run before ScoreCollisions, which plays the pop sound loaded here.
        /// </summary>
        internal void LoadContent(SpriteBatch spriteBatch)
        {
            Dots.ForEach(dot => dot.LoadContent(content, texts));
            pop = content.Load<SoundEffect>("Pop");
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            Dots.ForEach(dot => dot.Draw(spriteBatch));
        }
    }
}
