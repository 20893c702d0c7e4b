/*
 * Models a dot sprite whose value's sign sets enemy status and tint, whose size grows with the
 * value's magnitude, and which moves by momentum while cycling its textures. The constructor
 * stores the texture list through LoadContent, Update picks the current texture and moves the dot,
 * and Draw uses the rectangle last computed by reading Rec, so Rec must be read before Draw to
 * follow the dot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using System.IO.Compression;

namespace Game
{
    class Dot
    {
        List<Texture2D> texts;
        public Texture2D DotTex;
        Rectangle rec;
        public float XMomentum { get; set; }
        public float YMomentum { get; set; }
        public Vector2 DotPosition { get; set; }
        public int Value { get; private set; }
        public bool isEnemy { get; set; }
        public Color color { get; set; }
        public Rectangle Rec
        {
            get 
            {
                // The side is 32 plus three times the absolute value; for example, Value -4 gives
                // a 44 pixel square at the truncated position.
                rec = new Rectangle((int)DotPosition.X, (int)DotPosition.Y, 32 + Math.Abs(Value * 3), 32 + Math.Abs(Value * 3));
                return rec;
            }
        }

        public Dot(Vector2 startPos, int value, ContentManager content, List<Texture2D> textures)
        {
            DotPosition = startPos;
            Value = value;
            LoadContent(content, textures);
            // A value of zero counts as friendly and is tinted blue.
            if (Value < 0)
            {
                isEnemy = true;
                color = Color.Red;
            }
            else
            {
                isEnemy = false;
                color = Color.Blue;
            }
        }

        public void LoadContent(ContentManager content, List<Texture2D> textures)
        {
            // The list is kept as given and must hold at least one texture, since Update takes a
            // modulo by its count.
            texts = textures;
        }

        public void Update(GameTime time)
        {
            // Milliseconds runs 0 to 999, so the index cycles through every texture of the list.
            DotTex = texts.ElementAt(time.TotalGameTime.Milliseconds % texts.Count);//this makes the dot go blink blink blink etc
            // Momentum is applied once per Update call and is not scaled by elapsed time.
            DotPosition += new Vector2(XMomentum, 0);
            DotPosition += new Vector2(0, YMomentum);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(DotTex, rec, color);
        }
    }

    public enum LogicalGamerIndex
    {
        One = 0,
        Two,
        Three,
        Four
    };
}
