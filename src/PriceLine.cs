/*
 * Builds and draws two line charts, a price trend and a demand trend, each stored as a list of
 * RoundLine segments plus a grey shadow copy shifted by a few units. SetPriceTrend and
 * SetDemandTrend rebuild the segments from value arrays. Draw renders both shadows before the main
 * lines through a RoundLineManager created in LoadContent. The Show property switches updating and
 * drawing together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace OI2
{
    /// <summary>
    /// PriceLine class
    /// </summary>
    public class PriceLine : DrawableGameComponent
    {
        /// <summary>
        /// Created and initialised in LoadContent along with the four lists, so the setters and
        /// Draw need LoadContent to have run first.
        /// </summary>
        private RoundLineManager manager;
        private List<RoundLine> priceline;
        private List<RoundLine> spriceline;

        private List<RoundLine> demandline;
        private List<RoundLine> sdemandline;

        /// <summary>
        /// Constructor
        /// </summary>
        public PriceLine()
            : base(OI2.Game)
        {
            Visible = false;
            Enabled = false;
            DrawOrder = 12;

            // Add to components
            OI2.Game.Components.Add(this);
        }

        /// <summary>
        /// Load content
        /// </summary>
        protected override void LoadContent()
        {
            priceline = new List<RoundLine>();
            spriceline = new List<RoundLine>();
            demandline = new List<RoundLine>();
            sdemandline = new List<RoundLine>();
            manager = new RoundLineManager();
            manager.Init(OI2.Game.GraphicsDevice, OI2.Game.Content);
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="time">GameTime</param>
        public override void Draw(GameTime time)
        {
            // Divides x by 640 and y by 360 before the lines are drawn.
            Matrix matrix = Matrix.CreateScale(1 / 640f, 1 / 360f, 1f);

            // Both shadow lines are drawn before the main lines, so the coloured lines end up on
            // top. The shadows are grey at 0.3 alpha; demand is blue and price is red, both at 0.8
            // alpha.
            manager.Draw(sdemandline, 2f, new Color(0.4f, 0.4f, 0.4f, 0.3f), matrix, 0, "Standard");
            manager.Draw(demandline, 2f, new Color(0.17f, 0.6f, 1f, 0.8f), matrix, 0, "Standard");
            manager.Draw(spriceline, 2f, new Color(0.4f, 0.4f, 0.4f, 0.3f), matrix, 0, "Standard");
            manager.Draw(priceline, 2f, new Color(0.8f, 0f, 0f, 0.8f), matrix, 0, "Standard");

            base.Draw(time);
        }

        /// <summary>
        /// Set state
        /// </summary>
        /// <param name="prices"></param>
        public void SetPriceTrend(int[] prices)
        {
            // Clearing first makes each call replace the previous chart. n values give n-1
            // segments, so an empty or one-element array leaves the chart empty.
            priceline.Clear();
            spriceline.Clear();
            Vector2 previous = Vector2.Zero;
            for (int i = 0; i < prices.Length; i++)
            {
                if (i == 0)
                {
                    // Points are 40 units apart on x and use price × 6.7 on y; for example prices
                    // {10, 12} give (0,67) and (40,80.4).
                    previous = new Vector2(i * 40, prices[i] * 6.7f);
                }
                else
                {
                    AddPriceLineN(previous, new Vector2(i * 40, prices[i] * 6.7f));
                    AddPriceLineS(previous, new Vector2(i * 40, prices[i] * 6.7f));
                    previous = new Vector2(i * 40, prices[i] * 6.7f);
                }
            }
        }

        /// <summary>
        /// Set state
        /// </summary>
        /// <param name="demands"></param>
        public void SetDemandTrend(int[] demands)
        {
            demandline.Clear();
            sdemandline.Clear();
            Vector2 previous = Vector2.Zero;
            for (int i = 0; i < demands.Length; i++)
            {
                if (i == 0)
                {
                    // Demand is scaled by /1000 × 0.022333333 on y; for example 3,000,000 gives
                    // about 67, the same height as a price of 10.
                    previous = new Vector2(i * 40, demands[i]/1000f * 0.022333333f);
                }
                else
                {
                    AddDemandLineN(previous, new Vector2(i * 40, demands[i] / 1000f * 0.022333333f));
                    AddDemandLineS(previous, new Vector2(i * 40, demands[i] / 1000f * 0.022333333f));
                    previous = new Vector2(i * 40, demands[i] / 1000f * 0.022333333f);
                }
            }
        }

        private void AddPriceLineN(Vector2 p1, Vector2 p2)
        {
            // Main lines are shifted by (-154,-2). The shadow versions below use (-151,-5), which
            // is 3 more on x and 3 less on y; for example (0,67)–(40,80.4) becomes
            // (-154,65)–(-114,78.4).
            priceline.Add(new RoundLine(p1.X-154f, p1.Y-2f, p2.X-154f, p2.Y-2f));
        }
        private void AddPriceLineS(Vector2 p1, Vector2 p2)
        {
            spriceline.Add(new RoundLine(p1.X - 151f, p1.Y - 5f, p2.X - 151f, p2.Y - 5f));
        }

        private void AddDemandLineN(Vector2 p1, Vector2 p2)
        {
            demandline.Add(new RoundLine(p1.X - 154f, p1.Y - 2f, p2.X - 154f, p2.Y - 2f));
        }
        private void AddDemandLineS(Vector2 p1, Vector2 p2)
        {
            sdemandline.Add(new RoundLine(p1.X - 151f, p1.Y - 5f, p2.X - 151f, p2.Y - 5f));
        }

        /// <summary>
        /// Enabled, visible
        /// </summary>
        public bool Show
        {
            // The getter reports only Enabled, while the setter keeps Enabled and Visible equal.
            get { return Enabled; }
            set { Enabled = value; Visible = value; }
        }
    }
}
