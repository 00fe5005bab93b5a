/*
 * Draws one 68-pixel square tile of a shared obstacle sprite sheet at a fixed screen position.
 * SetType picks the tile by setting its offset in the sheet, so it belongs before Draw, and Draw
 * expects a SpriteBatch that has already begun.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace OI2
{
    public class Obstacle
    {
        /// <summary>
        /// Place of this tile within its group; each step moves one 68-pixel column across the
        /// sheet.
        /// </summary>
        private int index;
        private Vector2 position;
        /// <summary>
        /// Source offset in the sheet, set by SetType; left at (0,0), it shows the first City tile.
        /// </summary>
        private Vector2 gfxposition;
        private Texture2D gfxobstacles;

        public Obstacle(int index,Vector2 position)
        {
            this.index = index;
            this.position = position;
            // ContentManager caches loaded assets, so every obstacle shares one texture instance.
            gfxobstacles = OI2.Game.Content.Load<Texture2D>("images/pipeline/obstacles");
        }

        public void Draw(SpriteBatch batch)
        {
            batch.Draw(gfxobstacles,new Vector2(position.X,position.Y),new Rectangle((int)gfxposition.X,(int)gfxposition.Y,68,68),Color.White);
        }

        /// <summary>
        /// Rows by type: City is at y 0, Lake at 68 and Hill at 136. Columns by group: G11 uses
        /// column 0, G21 starts at x 68 and G22 at x 204, so index 1 in G22 gives x 272. Values not
        /// listed leave the offset unchanged.
        /// </summary>
        public void SetType(ObstacleType type,ObstacleGroupType group)
        {
            switch(type)
            {
                case ObstacleType.City:
                    switch(group)
                    {
                        case ObstacleGroupType.G11:
                            gfxposition = new Vector2(0,0);
                            break;
                        case ObstacleGroupType.G21:
                            gfxposition = new Vector2(68*index+68,0);
                            break;
                        case ObstacleGroupType.G22:
                            gfxposition = new Vector2(68*index+204,0);
                            break;
                    }
                    break;
                case ObstacleType.Lake:
                    switch(group)
                    {
                        case ObstacleGroupType.G11:
                            gfxposition = new Vector2(0,68);
                            break;
                        case ObstacleGroupType.G21:
                            gfxposition = new Vector2(68*index+68,68);
                            break;
                        case ObstacleGroupType.G22:
                            gfxposition = new Vector2(68*index+204,68);
                            break;
                    }
                    break;
                case ObstacleType.Hill:
                    switch(group)
                    {
                        case ObstacleGroupType.G11:
                            gfxposition = new Vector2(0,136);
                            break;
                        case ObstacleGroupType.G21:
                            gfxposition = new Vector2(68*index+68,136);
                            break;
                        case ObstacleGroupType.G22:
                            gfxposition = new Vector2(68*index+204,136);
                            break;
                    }
                    break;
            }
        }
    }
}
