using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace OI2
{
    /// <summary>
    /// DevLine class: the development chart of the statistics screen. It draws one line per company
    /// through that company's monthly history (market share, cash or investments), in the company's
    /// colour with a grey shadow, scaled to the largest value among the players.
    /// </summary>
    public class DevLine : DrawableGameComponent
    {
        /// <summary>
        /// Chart area of the statistics screen, in screen pixels (1280x720): below the page tabs
        /// (y 114) and the company logo (166, 138), above the mission text (y 610), inside the
        /// panel that runs from x 156 to 1124.
        /// </summary>
        public static readonly Rectangle ChartArea = new Rectangle(200, 210, 880, 360);

        /// <summary>
        /// Months shown (BuildAssetHistory keeps at most 12)
        /// </summary>
        public const int Months = 12;

        private RoundLineManager manager;
        private List<List<RoundLine>> lines;
        private List<List<RoundLine>> slines;
        private List<Color> colors;

        /// <summary>
        /// Constructor
        /// </summary>
        public DevLine()
            : base(OI2.Game)
        {
            Visible = false;
            Enabled = false;
            DrawOrder = 2;

            lines = new List<List<RoundLine>>();
            slines = new List<List<RoundLine>>();
            colors = new List<Color>();

            // Add to components
            OI2.Game.Components.Add(this);
        }

        /// <summary>
        /// Load content
        /// </summary>
        protected override void LoadContent()
        {
            manager = new RoundLineManager();
            manager.Init(OI2.Game.GraphicsDevice, OI2.Game.Content);
        }

        /// <summary>
        /// Draw
        /// </summary>
        /// <param name="time">GameTime</param>
        public override void Draw(GameTime time)
        {
            Matrix matrix = Matrix.CreateScale(1 / 640f, 1 / 360f, 1f);

            foreach (List<RoundLine> sline in slines)
            {
                manager.Draw(sline, 2f, new Color(0.4f, 0.4f, 0.4f, 0.3f), matrix, 0, "Standard");
            }
            for (int i = 0; i < lines.Count; i++)
            {
                manager.Draw(lines[i], 2f, colors[i], matrix, 0, "Standard");
            }

            base.Draw(time);
        }

        /// <summary>
        /// Set the market share development of all players
        /// </summary>
        public void SetMarketDevelopment()
        {
            List<Player> players = OI2.Players;
            List<IList<float>> values = new List<IList<float>>();
            foreach (Player p in players)
            {
                values.Add(p.ShareHist);
            }
            SetDevelopment(players, values);
        }

        /// <summary>
        /// Set the cash development of all players
        /// </summary>
        public void SetCashDevelopment()
        {
            List<Player> players = OI2.Players;
            List<IList<float>> values = new List<IList<float>>();
            foreach (Player p in players)
            {
                values.Add(ToFloat(p.CashHist));
            }
            SetDevelopment(players, values);
        }

        /// <summary>
        /// Set the investment development of all players
        /// </summary>
        public void SetInvestmentDevelopment()
        {
            List<Player> players = OI2.Players;
            List<IList<float>> values = new List<IList<float>>();
            foreach (Player p in players)
            {
                values.Add(ToFloat(p.InvHist));
            }
            SetDevelopment(players, values);
        }

        private static IList<float> ToFloat(List<int> history)
        {
            List<float> result = new List<float>();
            foreach (int v in history) result.Add(v);
            return result;
        }

        /// <summary>
        /// Build one line per player through the last (at most 12) values of its history.
        /// All lines share one scale: from 0 (or the lowest value, if below 0) at the bottom of
        /// the chart to the largest value of all players at the top. The oldest month is at the
        /// left; histories of unequal length end at the same (latest) month.
        /// </summary>
        private void SetDevelopment(List<Player> players, List<IList<float>> values)
        {
            lines.Clear();
            slines.Clear();
            colors.Clear();

            // scale
            int months = 0;
            float low = 0f, high = 0f;
            for (int i = 0; i < values.Count; i++)
            {
                IList<float> history = values[i];
                int start = Math.Max(0, history.Count - Months);
                months = Math.Max(months, history.Count - start);
                for (int j = start; j < history.Count; j++)
                {
                    float v = Valid(history[j]);
                    low = Math.Min(low, v);
                    high = Math.Max(high, v);
                }
            }
            if (high - low <= 0f) high = low + 1f;

            // lines
            for (int i = 0; i < values.Count; i++)
            {
                IList<float> history = values[i];
                if (history.Count == 0) continue;

                int start = Math.Max(0, history.Count - Months);
                int first = months - (history.Count - start);
                List<RoundLine> line = new List<RoundLine>();
                List<RoundLine> sline = new List<RoundLine>();

                Vector2 previous = ChartPoint(first, history[start], low, high);
                if (history.Count - start == 1)
                {
                    // a single month: a dot
                    AddLineN(line, previous, previous);
                    AddLineS(sline, previous, previous);
                }
                for (int j = start + 1; j < history.Count; j++)
                {
                    Vector2 next = ChartPoint(first + j - start, history[j], low, high);
                    AddLineN(line, previous, next);
                    AddLineS(sline, previous, next);
                    previous = next;
                }

                lines.Add(line);
                slines.Add(sline);
                colors.Add(players[i].GetCompanyColor());
            }
        }

        /// <summary>
        /// Point of a month's value, in the PriceLine space: origin at the screen centre, y up, 1 = 1 pixel
        /// </summary>
        private static Vector2 ChartPoint(int month, float value, float low, float high)
        {
            float x = ChartArea.Left + month * ChartArea.Width / (float)(Months - 1);
            float y = ChartArea.Bottom - (Valid(value) - low) / (high - low) * ChartArea.Height;
            return new Vector2(x - 640f, 360f - y);
        }

        private static float Valid(float value)
        {
            // the market share is NaN while the world has no oil output
            return float.IsNaN(value) || float.IsInfinity(value) ? 0f : value;
        }

        private static void AddLineN(List<RoundLine> line, Vector2 p1, Vector2 p2)
        {
            line.Add(new RoundLine(p1.X, p1.Y, p2.X, p2.Y));
        }
        private static void AddLineS(List<RoundLine> sline, Vector2 p1, Vector2 p2)
        {
            sline.Add(new RoundLine(p1.X + 3f, p1.Y - 3f, p2.X + 3f, p2.Y - 3f));
        }

        /// <summary>
        /// Enabled, visible
        /// </summary>
        public bool Show
        {
            get { return Enabled; }
            set { Enabled = value; Visible = value; }
        }
    }
}
