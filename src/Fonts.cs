/*
 * Loads the bitmap fonts lazily on the first request and keeps them in a shared static list, so
 * later calls reuse the same instances; a requested point size is then mapped to a list position.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace OI2
{
    public class Fonts
    {
        /// <summary>
        /// Null until the first GetFont call; the switch relies on the load order below, so index n
        /// is the nth Add.
        /// </summary>
        private static List<SpriteFont> fonts;

        public static SpriteFont GetFont(int size)
        {
            if (fonts == null)
            {
                fonts = new List<SpriteFont>();
                fonts.Add(OI2.Game.Content.Load<SpriteFont>("fonts/alphabet_14b"));
                fonts.Add(OI2.Game.Content.Load<SpriteFont>("fonts/amiga_16b"));
                fonts.Add(OI2.Game.Content.Load<SpriteFont>("fonts/matrix_16b"));
                fonts.Add(OI2.Game.Content.Load<SpriteFont>("fonts/airline_18b"));
                fonts.Add(OI2.Game.Content.Load<SpriteFont>("fonts/airline_20b"));
                fonts.Add(OI2.Game.Content.Load<SpriteFont>("fonts/airline_22b"));
                fonts.Add(OI2.Game.Content.Load<SpriteFont>("fonts/airline_24b"));
                fonts.Add(OI2.Game.Content.Load<SpriteFont>("fonts/airline_60b"));
            }

            // Sizes other than the eight listed fall back to the first font; for example, 13
            // returns fonts[0], the same font as 12.
            switch (size)
            {
                case 12: return fonts[0];
                case 14: return fonts[1];
                case 16: return fonts[2];
                case 18: return fonts[3];
                case 20: return fonts[4];
                case 22: return fonts[5];
                case 24: return fonts[6];
                case 60: return fonts[7];
                default: return fonts[0];
            }
        }
    }
}
