/*
 * Holds one pipe piece's type and position and draws its tile from a sprite sheet shared by all
 * pipes. The constructor picks the tile rectangle from the type and from whether the piece belongs
 * to the computer side. Draw then blits that tile with a small offset that depends on the side.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace OI2 {
    public class Pipe {
        private bool iscomputer; //so it knows which spritesheet to use
        private PipeType type;
        private Vector2 position;

        private Rectangle current;
        /// <summary>
        /// Loaded by the first Pipe constructed and reused by every later one.
        /// </summary>
        private static Texture2D gfxpipes;
        public Pipe(PipeType type, Vector2 position, bool iscomputer) {
            this.type = type;
            this.position = position;
            this.iscomputer = iscomputer;

            if (gfxpipes == null) gfxpipes = OI2.Game.Content.Load<Texture2D>("images/pipeline/pipes");

            // Tiles are 68-pixel squares. Computer pieces use the rows at y 136 and 204, the
            // others use the rows at y 0 and 68, and each type sits in the same column on both
            // halves. A type not listed here leaves current as an empty rectangle.
            if (iscomputer) {
                switch (type) {
                    case PipeType.Horizontal:
                        current = new Rectangle(136, 136, 68, 68); break;
                    case PipeType.Vertical:
                        current = new Rectangle(136, 204, 68, 68); break;
                    case PipeType.B2:
                        current = new Rectangle(0, 136, 68, 68); break;
                    case PipeType.B3:
                        current = new Rectangle(68, 136, 68, 68); break;
                    case PipeType.B4:
                        current = new Rectangle(68, 204, 68, 68); break;
                    case PipeType.B5:
                        current = new Rectangle(0, 204, 68, 68); break;
                }
            } else {
                switch (type) {
                    case PipeType.Horizontal:
                        current = new Rectangle(136, 0, 68, 68); break;
                    case PipeType.Vertical:
                        current = new Rectangle(136, 68, 68, 68); break;
                    case PipeType.B2:
                        current = new Rectangle(0, 0, 68, 68); break;
                    case PipeType.B3:
                        current = new Rectangle(68, 0, 68, 68); break;
                    case PipeType.B4:
                        current = new Rectangle(68, 68, 68, 68); break;
                    case PipeType.B5:
                        current = new Rectangle(0, 68, 68, 68); break;
                }
            }

        }
        /// <summary>
        /// Computer pieces are drawn 5 pixels left of and 5 below position, the others 5 right of
        /// and 5 above it.
        /// </summary>
        public void Draw(SpriteBatch batch) {
            if (this.iscomputer) {
                batch.Draw(gfxpipes, new Vector2(position.X - 5, position.Y + 5), current, Color.White);
            } else {
                batch.Draw(gfxpipes, new Vector2(position.X + 5, position.Y - 5), current, Color.White);
            }
        }
        public PipeType Type { get { return this.type; } }
    }
}
