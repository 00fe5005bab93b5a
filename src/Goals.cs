/*
 * Show copies the result and every company's standing into strings, takes the focus for the given
 * player, and opens the result page behind a lock and a 60-update wait. Each accepted A release
 * starts a brightness double blend whose callback opens the next page: ShowStatistics first, then
 * ShowPlayerSetup. ShowPlayerSetup hides the component, deconstructs the players and hands over to
 * the player setup. The debug overlay uses Visible alone and shares the batch and fonts with the
 * pages, but never Enabled, so Update and A_R stay off for it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace OI2
{
    // The end of a game: a result page (won or lost) and a statistics page with the final
    // standing of all companies. Afterwards the game is taken down and the player setup shown.
    // In debug mode the office shows a goal status overlay while pad one holds Back.
    public class Goals : DrawableGameComponent, IControllable
    {
        private SpriteBatch batch;
        private Texture2D gfxwon;
        private Texture2D gfxlost;
        private Texture2D gfxpixel;

        /// <summary>
        /// The company whose result is shown; its controller gets the focus, and its index picks
        /// who opens the player setup once the game is taken down.
        /// </summary>
        private Player player;
        private GoalsType type;
        private GoalsState state;

        /// <summary>
        /// Value of OI2.Time at the last Lock; Update clears locked once OI2.Time has moved more
        /// than 8 past it.
        /// </summary>
        private int tlocked;
        /// <summary>
        /// Updates left before A_R accepts a release; set to 60 on each page and counted down once
        /// per Update.
        /// </summary>
        private int wait;
        private bool locked;
        /// <summary>
        /// Set when A_R starts a blend, so further releases do nothing until a callback opens the
        /// next page; Show and ShowStatistics clear it, ShowPlayerSetup leaves it set.
        /// </summary>
        private bool leaving;
        /// <summary>
        /// True while the debug overlay is drawn in place of the background and the pages.
        /// </summary>
        private bool debugview;

        // result page
        private string strresult = "";
        private string strcompany = "";
        private string strmission = "";

        // statistics page (taken when the result is shown, before the game is taken down)
        private Texture2D[] gfxcompanies;
        private string[] strnames;
        private string[] strcash;
        private string[] strinvest;
        private string[] strshare;
        private bool[] isbankrupt;
        private bool[] isbest;

        // debug overlay
        private List<string> strdebug;

        /// <summary>
        /// Used for the company line, the best player's name and the first line of the debug
        /// overlay.
        /// </summary>
        private static readonly Color highlight = new Color(255, 235, 140);

        /// <summary>
        /// Registers with the game's components but stays disabled and hidden until Show or
        /// ShowDebug; DrawOrder 20 sets its place among the other drawn components.
        /// </summary>
        public Goals()
            : base(OI2.Game)
        {
            strdebug = new List<string>();
            Enabled = false;
            Visible = false;
            DrawOrder = 20;
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);
            gfxwon = OI2.Game.Content.Load<Texture2D>("images/monthend/goal_screen_won");
            gfxlost = OI2.Game.Content.Load<Texture2D>("images/monthend/goal_screen_lost");
            gfxpixel = OI2.Game.Content.Load<Texture2D>("images/pixel");
        }

        private void Lock()
        {
            tlocked = OI2.Time;
            locked = true;
        }

        private void Unlock()
        {
            locked = false;
        }

        /// <summary>
        /// The debug overlay replaces both the background and the page; otherwise the won or lost
        /// picture is the background and state picks the page drawn over it.
        /// </summary>
        public override void Draw(GameTime time)
        {
            // NonPremultiplied blending lets the backdrop of the debug overlay, alpha 180, show
            // what lies below.
            batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));

            if (debugview)
            {
                DrawDebug();
            }
            else
            {
                batch.Draw(type == GoalsType.Won ? gfxwon : gfxlost, Vector2.Zero, Color.White);

                switch (state)
                {
                    case GoalsState.Result:
                        DrawResult();
                        break;

                    case GoalsState.Statistics:
                        DrawStatistics();
                        break;
                }
            }

            batch.End();
            base.Draw(time);
        }

        private void DrawResult()
        {
            SpriteFont big = Fonts.GetFont(60);
            SpriteFont font = Fonts.GetFont(24);

            // Each text is centred on x 640 by moving it left by half its measured width.
            batch.DrawString(big, strresult, new Vector2(640 - big.MeasureString(strresult).X * 0.5f, 150), Color.White);
            if (player != null && player.gfxcompany != null)
            {
                // The logo is drawn at a fixed top-left corner, scaled by 1.3, and skipped when
                // the player or its logo is null.
                batch.Draw(player.gfxcompany, new Vector2(585, 291), null, Color.White, 0, Vector2.Zero, 1.3f, SpriteEffects.None, 0);
            }
            batch.DrawString(font, strcompany, new Vector2(640 - font.MeasureString(strcompany).X * 0.5f, 430), highlight);
            batch.DrawString(font, strmission, new Vector2(640 - font.MeasureString(strmission).X * 0.5f, 480), Color.White);
        }

        private void DrawStatistics()
        {
            SpriteFont title = Fonts.GetFont(24);
            SpriteFont label = Fonts.GetFont(18);
            SpriteFont value = Fonts.GetFont(20);
            string strtitle = "FINAL STANDINGS";

            batch.DrawString(title, strtitle, new Vector2(640 - title.MeasureString(strtitle).X * 0.5f, 100), Color.White);

            // Columns are 240 pixels apart starting at x 280, so four players are centred at 280,
            // 520, 760 and 1000.
            for (int p = 0; p < strnames.Length; p++)
            {
                float cx = 280 + p * 240;
                Color cname = isbest[p] ? highlight : Color.White;

                if (gfxcompanies[p] != null)
                {
                    batch.Draw(gfxcompanies[p], new Vector2(cx - gfxcompanies[p].Width * 0.5f, 160), Color.White);
                }
                batch.DrawString(label, strnames[p], new Vector2(cx - label.MeasureString(strnames[p]).X * 0.5f, 265), cname);

                batch.DrawString(label, "CASH", new Vector2(cx - label.MeasureString("CASH").X * 0.5f, 320), Color.Gray);
                batch.DrawString(value, strcash[p], new Vector2(cx - value.MeasureString(strcash[p]).X * 0.5f, 345), Color.White);

                batch.DrawString(label, "INVESTMENTS", new Vector2(cx - label.MeasureString("INVESTMENTS").X * 0.5f, 395), Color.Gray);
                batch.DrawString(value, strinvest[p], new Vector2(cx - value.MeasureString(strinvest[p]).X * 0.5f, 420), Color.White);

                batch.DrawString(label, "MARKET SHARE", new Vector2(cx - label.MeasureString("MARKET SHARE").X * 0.5f, 470), Color.Gray);
                batch.DrawString(value, strshare[p], new Vector2(cx - value.MeasureString(strshare[p]).X * 0.5f, 495), Color.White);

                // The bankrupt note is drawn only for those players, below the market share.
                if (isbankrupt[p])
                {
                    batch.DrawString(label, "BANKRUPT", new Vector2(cx - label.MeasureString("BANKRUPT").X * 0.5f, 550), Color.Red);
                }
            }
        }

        private void DrawDebug()
        {
            SpriteFont font = Fonts.GetFont(18);

            // The backdrop grows with the line count, 40 + 26 pixels per line: 6 lines give a
            // height of 196.
            batch.Draw(gfxpixel, new Rectangle(40, 40, 760, 40 + strdebug.Count * 26), new Color(0, 0, 0, 180));
            for (int i = 0; i < strdebug.Count; i++)
            {
                batch.DrawString(font, strdebug[i], new Vector2(60, 60 + i * 26), i == 0 ? highlight : Color.White);
            }
        }

        /// <summary>
        /// Update runs only while Enabled, so the lock and the wait count only on the result and
        /// statistics pages.
        /// </summary>
        public override void Update(GameTime time)
        {
            // update lock time
            if ((OI2.Time - tlocked) > 8) { Unlock(); }

            // wait hiding tick
            if (wait > 0) { wait--; }
            base.Update(time);
        }

        #region IControllable Members

        public void A_R(Controller controller)
        {
            // Ignored while the lock or the wait runs, while any blend runs, once a blend was
            // started here, or while the component is disabled, as it is under the debug overlay.
            if (locked || wait > 0 || leaving || Blender.Blending || !Enabled)
            {
                return;
            }

            // Set before the blend starts, so a second release during the same blend is dropped by
            // the check above.
            leaving = true;
            switch (state)
            {
                case GoalsState.Result:
                    // The page changes only when the blender calls ShowStatistics, not at this
                    // point.
                    OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowStatistics), null, Globals.BLEND_FACTOR_MEDIUM);
                    break;

                case GoalsState.Statistics:
                    OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowPlayerSetup), null, Globals.BLEND_FACTOR_MEDIUM);
                    break;
            }
            Soundbox.Play("place", 1, 0, 0);
            Lock();
        }

        public void JoyLeft(Controller controller, ref float x, ref float y) { }
        public void JoyLeftX(Controller controller, ref float input) { }
        public void JoyLeftY(Controller controller, ref float input) { }
        public void JoyRight(Controller controller, ref float x, ref float y) { }
        public void JoyRightX(Controller controller, ref float input) { }
        public void JoyRightY(Controller controller, ref float input) { }
        public void TriggerLeft(Controller controller, ref float input) { }
        public void TriggerRight(Controller controller, ref float input) { }
        public void DPad(Controller controller, ref float x, ref float y) { }
        public void RB_P(Controller controller) { }
        public void RB_R(Controller controller) { }
        public void LB_P(Controller controller) { }
        public void LB_R(Controller controller) { }
        public void A_P(Controller controller) { }
        public void B_P(Controller controller) { }
        public void B_R(Controller controller) { }
        public void X_P(Controller controller) { }
        public void X_R(Controller controller) { }
        public void Y_P(Controller controller) { }
        public void Y_R(Controller controller) { }
        public void LSTICK_P(Controller controller) { }
        public void LSTICK_R(Controller controller) { }
        public void RSTICK_P(Controller controller) { }
        public void RSTICK_R(Controller controller) { }
        public void START_R(Controller controller) { }
        public void BACK_P(Controller controller) { }
        public void BACK_R(Controller controller) { }
        public void START_P(Controller controller) { }

        #endregion

        #region Strings

        /// <summary>
        /// Prefers the text left by the mission setup; otherwise it builds one from the mission
        /// settings. MissionCapital is divided by 1,000,000 with integer division, so 2,500,000
        /// reads "GOAL: INVEST MORE THAN $ 2 MIO".
        /// </summary>
        private static string MissionLine()
        {
            if (MissionSetup.MissionString != null)
            {
                return MissionSetup.MissionString;
            }

            // a game that did not pass the mission setup (debug game)
            switch (OI2.Mission)
            {
                case Mission.Time:
                    return "GOAL: BEST AFTER " + OI2.MissionYears + " YEARS";
                case Mission.Capital:
                    return "GOAL: INVEST MORE THAN " + Strings.Cash2StringF(OI2.MissionCapital / 1000000) + " MIO";
                case Mission.Bankrupt:
                    return "GOAL: RUIN ALL OTHER PLAYERS";
                case Mission.Share:
                    return "GOAL: HOLD " + OI2.MissionShare + "% MARKET SHARE";
            }
            // A mission not listed above gives an empty line.
            return "";
        }

        /// <summary>
        /// A NaN or infinite share is shown as 0.00%; a share of 12.5 gives "12.50%".
        /// </summary>
        private static string Share2String(Player p)
        {
            float share = p.MarketShare;
            if (float.IsNaN(share) || float.IsInfinity(share))
            {
                share = 0;
            }
            return Strings.Float2String(share) + "%";
        }

        /// <summary>
        /// Must run while the game still exists, before ShowPlayerSetup deconstructs it. player
        /// must be non-null, since its Company is read. The best column is found by reference
        /// comparison with OI2.BestPlayer, so a null best player highlights no one.
        /// </summary>
        private void UpdateStrings()
        {
            strresult = (type == GoalsType.Won) ? "YOU HAVE WON" : "YOU HAVE LOST";
            strcompany = Strings.Company2String(player.Company);
            strmission = MissionLine();

            List<Player> players = OI2.PlayersSorted;
            Player best = OI2.BestPlayer;

            gfxcompanies = new Texture2D[players.Count];
            strnames = new string[players.Count];
            strcash = new string[players.Count];
            strinvest = new string[players.Count];
            strshare = new string[players.Count];
            isbankrupt = new bool[players.Count];
            isbest = new bool[players.Count];

            for (int p = 0; p < players.Count; p++)
            {
                gfxcompanies[p] = players[p].gfxcompany;
                strnames[p] = Strings.Company2String(players[p].Company);
                strcash[p] = Strings.Cash2StringF(players[p].Cash);
                strinvest[p] = Strings.Cash2StringF(players[p].Investments);
                strshare[p] = Share2String(players[p]);
                isbankrupt[p] = players[p].IsBankrupt;
                isbest[p] = (players[p] == best);
            }
        }

        /// <summary>
        /// Built once per ShowDebug call, so the overlay keeps the values of that moment until it
        /// is opened again.
        /// </summary>
        private void UpdateDebugStrings()
        {
            Player best = OI2.BestPlayer;

            strdebug.Clear();
            strdebug.Add("DEBUG: GOAL STATUS");
            strdebug.Add(MissionLine());
            strdebug.Add("YEAR " + OI2.Year + "   ROUND " + OI2.Round);
            strdebug.Add("BEST PLAYER: " + (best != null ? Strings.Company2String(best.Company) : "NONE"));
            foreach (Player p in OI2.PlayersSorted)
            {
                strdebug.Add(Strings.Company2String(p.Company) + "   " +
                             Strings.Cash2StringF(p.Cash) + "   " +
                             Strings.Cash2StringF(p.Investments) + "   " +
                             Share2String(p) +
                             (p.IsBankrupt ? "   BANKRUPT" : ""));
            }
        }

        #endregion

        #region Show & Hide

        /// <summary>
        /// The strings are taken before the focus moves and before the page becomes visible, so the
        /// first Draw already has its texts.
        /// </summary>
        public void Show(Player player, GoalsType type)
        {
            this.player = player;
            this.type = type;
            state = GoalsState.Result;
            leaving = false;
            debugview = false;
            UpdateStrings();

            // take the focus
            OI2.RevokePlayerFocus();
            // A player without a controller gets no focus here.
            if (player.Controller != null)
            {
                player.Focus = this;
            }

            // The lock and the 60-update wait keep a release that comes just as the page opens
            // from skipping it.
            Lock();
            wait = 60;
            Enabled = true;
            Visible = true;
        }

        private void Hide()
        {
            Enabled = false;
            Visible = false;
        }

        /// <summary>
        /// Called by the blender. It clears leaving so A_R works again, behind a fresh lock and
        /// wait.
        /// </summary>
        private void ShowStatistics()
        {
            state = GoalsState.Statistics;
            leaving = false;
            Lock();
            wait = 60;
        }

        /// <summary>
        /// Called by the blender after the statistics page. The index is read before player is
        /// cleared and the players are deconstructed, because both steps drop the reference to it.
        /// </summary>
        private void ShowPlayerSetup()
        {
            Hide();

            // take the game down
            PlayerIndex index = player.Index;
            OI2.RevokePlayerFocus();
            player = null;
            Player.Deconstruct();

            // go to the player setup menu
            OI2.PlayerSetup.Show(index);
        }

        /// <summary>
        /// Sets only Visible, never Enabled, so input and Update stay off; returns at once while a
        /// real result page is enabled.
        /// </summary>
        public void ShowDebug()
        {
            // never disturb a real result page
            if (Enabled)
            {
                return;
            }
            debugview = true;
            UpdateDebugStrings();
            Visible = true;
        }

        /// <summary>
        /// Keeps the component visible if a real result page has been enabled in the meantime.
        /// </summary>
        public void HideDebug()
        {
            if (!debugview)
            {
                return;
            }
            debugview = false;
            if (!Enabled)
            {
                Visible = false;
            }
        }

        public GoalsState State
        {
            get { return state; }
        }

        #endregion
    }
}
