/*
 * Runs the end-of-month screen. When shown, it closes the month for every player and continent and
 * lets each computer player take its turn. It then animates a progress bar per active computer
 * player, coin stacks for each player's investments and cash, and a scrolling news strip. Show
 * resets all counters and enables the component. Update runs the turns, paces the coin count-up
 * and polls the pads, while Draw advances the bar and strip animations and moves from the CPU
 * state to the Coins state. A released A button then blends to a win or loss screen if the mission
 * goal is met, or otherwise to Hide, which returns control through the stored callback.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace OI2
{
    /// <summary>
    /// Registers itself as a game component in its constructor and stays disabled and invisible
    /// except between Show and one of the hide paths.
    /// </summary>
    public class Monthend : DrawableGameComponent, IControllable
    {
        #region fields

        private SpriteBatch batch;

        private Texture2D gfxprogress;
        private Texture2D gfxcpumove;
        private Texture2D gfxbackground;
        private Texture2D gfxgcoin;
        private Texture2D gfxwcoin;
        private Texture2D gfxmessagestrip;

        private Callback callback;

        private String strlegend;
        /// <summary>
        /// maxmoney is the largest single cash or investment amount among the players; moneyfactor
        /// is the money one coin stands for, chosen together with strlegend by GenerateLegend.
        /// </summary>
        private int maxmoney;
        private int moneyfactor;

        /// <summary>
        /// invcoins and cashcoins are per-player scratch counts recomputed in Draw; showcoins
        /// counts up toward totalcoins and caps how many coins Draw shows.
        /// </summary>
        private int invcoins = 0;
        private int cashcoins = 0;
        private int showcoins = 0;
        private int totalcoins = 0;

        private MonthendState state;

        /// <summary>
        /// cplayer indexes cpus, the computer players whose turns Update runs; ccpu indexes acpus,
        /// the active ones whose progress bar Draw shows.
        /// </summary>
        private int cplayer;
        List<Player> cpus;
        List<Player> acpus;
        private List<Player> mplayers;

        /// <summary>
        /// Horizontal scroll offset of the news strip in pixels; Draw adds 6 per call until it
        /// reaches 6050.
        /// </summary>
        private int stripmove = 0;
        private String strmessage;
        private bool messageplay;

        /// <summary>
        /// Random sideways offsets for the coins, indexed by the running coin number across all
        /// players.
        /// </summary>
        private List<int> variance;

        private int ccpu = 0;
        private bool cpusdone = false;
        /// <summary>
        /// Height in pixels of the current active CPU's bar, from 0 to 92.
        /// </summary>
        private int progress = 0;

        /// <summary>
        /// Each lock stores the OI2.Time at which it was set; Update clears lock1 once more than 8
        /// units have passed and lock2 once more than 5 have passed.
        /// </summary>
        private int tlocked1 = 0;
        private bool locked1 = false;
        private int tlocked2 = 0;
        private bool locked2 = false;
        /// <summary>
        /// Set to 90 by Show and counted down only while the strip plays; controller input is
        /// handled only when it is zero.
        /// </summary>
        private int twait = 0;

        /// <summary>
        /// Pad states from the previous Update for all four pads, used to detect a release of A.
        /// </summary>
        private GamePadState[] pstate;

        #endregion fields

        #region constructors

        public Monthend()
            : base(OI2.Game)
        {
            // Captures pad states here so the first Update already has previous states to compare
            // against.
            InitGamePadState();
            base.Enabled = false;
            base.Visible = false;
            base.DrawOrder = 20;
            state = MonthendState.CPU;
            // Adding the component is what makes the game call LoadContent, Update and Draw;
            // Enabled and Visible being false keep Update and Draw from running until Show.
            OI2.Game.Components.Add(this);


        }

        #endregion constructors

        #region methods

        protected override void LoadContent()
        {
            batch = new SpriteBatch(base.GraphicsDevice);
            // A one-pixel texture that Draw stretches into the progress bar.
            gfxprogress = OI2.Game.Content.Load<Texture2D>("images/pixel");
            gfxcpumove = OI2.Game.Content.Load<Texture2D>("images/monthend/monthend_cturn");
            gfxbackground = OI2.Game.Content.Load<Texture2D>("images/monthend/monthend_screen");
            gfxwcoin = OI2.Game.Content.Load<Texture2D>("images/monthend/monthend_wcoin");
            gfxgcoin = OI2.Game.Content.Load<Texture2D>("images/monthend/monthend_gcoin");
            gfxmessagestrip = OI2.Game.Content.Load<Texture2D>("images/office/message_strip");
        }

        private void InitGamePadState()
        {
            pstate = new GamePadState[4];

            for (int p = 0; p < 4; ++p)
            {
                pstate[p] = GamePad.GetState((PlayerIndex)p);
            }
        }

        private void Lock1()
        {
            this.tlocked1 = OI2.Time;
            this.locked1 = true;
        }

        private void Unlock1()
        {
            this.locked1 = false;
        }

        private void Lock2()
        {
            this.tlocked2 = OI2.Time;
            this.locked2 = true;
        }

        private void Unlock2()
        {
            this.locked2 = false;
        }


        public override void Draw(GameTime time)
        {
            // Immediate mode draws sprites in call order, so the background drawn next stays
            // underneath everything after it.
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));



            batch.Draw(gfxbackground, new Vector2(0f, 0f), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);

            switch (state)
            {
                case MonthendState.CPU:
                    // With no active computer player the bar phase is skipped and the else branch
                    // goes straight to the coins.
                    if (acpus.Count > 0)
                    {
                        // The bar animation waits until Update has run every computer turn. Each
                        // active CPU then gets a bar that rises one pixel per Draw call up to 92.
                        // After the last one, coins are built from the legend that NextCPU
                        // recomputed.
                        if (cpusdone == true)
                        {
                            // next CPU
                            if (progress < 92)
                            {
                                progress ++;
                            }
                            else if (ccpu < acpus.Count - 1)
                            {
                                ccpu++;
                                progress = 0;
                            }
                            else
                            {
                                GenerateCoins();
                                state = MonthendState.Coins;
                            }
                        }

                        batch.Draw(gfxcpumove, new Vector2(140f, 86f), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                        batch.Draw(acpus[ccpu].gfxcompany, new Vector2(173f, 118f), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                        // The negative vertical scale makes the 52-pixel-wide bar extend upward
                        // from y 207; progress 40, for example, fills y 167 to 207.
                        batch.Draw(gfxprogress, new Vector2(543f, 207f), null, new Color(0.0f, 0.8f, 0.0f, 0.4f), 0f, Vector2.Zero, new Vector2(52f, ((float)progress * -1.0f)), SpriteEffects.FlipHorizontally, 0f);
                    }
                    else
                    {
                        // The bar phase never ends here, so the coins and news message are built
                        // directly before switching state.
                        GenerateCoins();
                        GenerateMessage();
                        state = MonthendState.Coins;
                    }
                    break;

                case MonthendState.Coins:
                    // Right-aligns the legend text to x 319 by subtracting its measured width.
                    batch.DrawString(Fonts.GetFont(24), strlegend, new Vector2((319 - Fonts.GetFont(24).MeasureString(strlegend).X), 116f), Color.White);
                    batch.DrawString(Fonts.GetFont(24), strlegend, new Vector2((319 - Fonts.GetFont(24).MeasureString(strlegend).X), 173f), Color.White);

                    // Running coin number across all players; it limits drawing to showcoins and
                    // picks each coin's offset from variance, which holds 200 entries.
                    int csh = 0;

                    for (int p = 0; p < mplayers.Count; p++)
                    {
                        // Integer division drops the remainder: with moneyfactor 1,000,000,
                        // investments of 7,500,000 give 7 gold coins.
                        this.invcoins = mplayers[p].Investments / moneyfactor;

                        for (int i = 0; i < invcoins; i++)
                        {
                            // Only coins whose running number is at most showcoins are drawn, so
                            // the stacks fill one coin at a time in player order, investments
                            // before cash. Even at showcoins 0, one coin shows.
                            if (csh <= showcoins)
                            {
                                // Player columns are 240 pixels apart, and each coin sits 8 pixels
                                // above the one before it, shifted by its variance offset.
                                batch.Draw(gfxgcoin, new Vector2((float)(185 + (p * 240) + variance[csh]), (float)(405 - (i * 8))), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                                csh++;
                            }
                        }

                        // Cash of zero or less gives no positive count, so this loop draws
                        // nothing, matching GenerateCoins, which only counts positive cash.
                        this.cashcoins = mplayers[p].Cash / moneyfactor;

                        for (int i = 0; i < cashcoins; i++)
                        {
                            if (csh <= showcoins)
                            {
                                batch.Draw(gfxwcoin, new Vector2((float)(262 + (p * 240) + variance[csh]), (float)(453 - (i * 8))), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                                csh++;
                            }
                        }
                    }

                    // show message strip
                    if (messageplay == true)
                    {
                        // Eight strip copies spaced 1030 pixels apart cover x 0 to 8240 minus the
                        // offset; the text starts at 1030, one copy's width in. At 6 pixels per
                        // call, the offset reaches 6050 after about 1009 Draw calls. messageplay
                        // is then cleared, and Update does not set it again because stripmove is
                        // no longer below 6050.
                        if (stripmove < 6050)
                        {
                            stripmove += 6;
                            batch.Draw(gfxmessagestrip, new Vector2((float)(-stripmove), 530), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                            batch.Draw(gfxmessagestrip, new Vector2((float)(1030 - stripmove), 530), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                            batch.Draw(gfxmessagestrip, new Vector2((float)(2060 - stripmove), 530), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                            batch.Draw(gfxmessagestrip, new Vector2((float)(3090 - stripmove), 530), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                            batch.Draw(gfxmessagestrip, new Vector2((float)(4120 - stripmove), 530), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                            batch.Draw(gfxmessagestrip, new Vector2((float)(5150 - stripmove), 530), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                            batch.Draw(gfxmessagestrip, new Vector2((float)(6180 - stripmove), 530), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                            batch.Draw(gfxmessagestrip, new Vector2((float)(7210 - stripmove), 530), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                            batch.DrawString(Fonts.GetFont(24), strmessage, new Vector2((1030 - stripmove), 560), Color.White);
                        }
                        else
                        {
                            messageplay = false;
                        }
                    }
                    break;
            }

            batch.End();
            base.Draw(time);
        }

        public override void Update(GameTime time)
        {
            // Locks expire by elapsed game time rather than by frame count.
            if (OI2.Time - tlocked1 > 8)
            {
                Unlock1();
            }

            if (OI2.Time - tlocked2 > 5)
            {
                Unlock2();
            }

            // Because twait only falls while the strip plays, the screen cannot be left until the
            // message has been scrolling for 90 updates.
            if ((state == MonthendState.Coins) && (messageplay == true))
            {
                if (twait > 0)
                    twait--;
            }

            //-----------------------------------------
            // handle cpu
            //-----------------------------------------
            if ((cpus.Count > 0) && (cpusdone == false) && (state == MonthendState.CPU))
            {
                // Runs one computer player's complete month per Update call, in a fixed order from
                // start to finish. Bankrupt players are skipped, but NextCPU still advances past
                // them.
                if (cpus[cplayer].IsBankrupt == false)
                {
                    cpus[cplayer].CPU_StartMonth();
                    cpus[cplayer].CPU_CheckForBurningOilfields();
                    cpus[cplayer].CPU_CheckForUndrilledOilfields();
                    cpus[cplayer].CPU_SellOil();
                    cpus[cplayer].CPU_BuyOilfields();
                    cpus[cplayer].CPU_UpgradeTanks();
                    cpus[cplayer].CPU_Sabotage();
                    cpus[cplayer].CPU_Detective();
                    cpus[cplayer].CPU_FinishMonth();
                }
                NextCPU();
            }

            //---------------------------------------------------------------
            // count up coins
            //---------------------------------------------------------------
            if ((state == MonthendState.Coins) && (locked2 == false))
            {
                // Each time lock2 clears, one more coin appears with a coin sound of random
                // volume, pitch and pan. Lock2 then holds the next step for more than 5 units of
                // OI2.Time.
                if (showcoins < totalcoins)
                {
                    showcoins++;
                    Soundbox.Play("coin",
                                  Tools.RandomBetween(0.6f, 1.0f), 
                                  Tools.RandomBetween(-0.2f, 0.5f), 
                                  Tools.RandomBetween(-0.5f, 0.5f));
                }
                // Once every coin is shown and the strip has not finished, this starts the strip
                // and plays the typewriter sound on each paced step.
                if ((showcoins >= totalcoins) && (stripmove < 6050))
                {
                    messageplay = true;
                    Soundbox.Play("typewriter",
                                  Tools.RandomBetween(0.9f, 1.0f),
                                  Tools.RandomBetween(-0.08f, 0.08f),
                                  0.0f);
                }
                Lock2();
            }


            //---------------------------------------------------------------
            // handle menu
            //---------------------------------------------------------------
            if (locked1 == false)
            {
                if (twait == 0)
                {
                    for (int p = 0; p < 4; p++)
                    {
                        // Acts on a release: the pad reads released now, but the state saved in
                        // the previous Update was pressed.
                        if (GamePad.GetState((PlayerIndex)p).Buttons.A == ButtonState.Released)
                        {
                            if ((pstate[p].Buttons.A == ButtonState.Pressed))
                            {
                                // The game ends when a time mission reaches its final year, or
                                // when a capital or market-share goal is reached. A computer best
                                // player leads to the current player's loss screen; otherwise the
                                // best player's win screen is shown.
                                if ((OI2.Mission == Mission.Time) && (OI2.Year == OI2.MissionYears))
                                {
                                    if (OI2.BestPlayer.IsCPU == true)
                                    {
                                        OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowMissionGoalLost), null, Globals.BLEND_FACTOR_MEDIUM);
                                    }
                                    else
                                    {
                                        OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowMissionGoalWon), null, Globals.BLEND_FACTOR_MEDIUM);
                                    }
                                }
                                else if ((OI2.Mission == Mission.Capital) && (OI2.HasAnyoneReachedCapitalGoal == true))
                                {
                                    if (OI2.BestPlayer.IsCPU == true)
                                    {
                                        OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowMissionGoalLost), null, Globals.BLEND_FACTOR_MEDIUM);
                                    }
                                    else
                                    {
                                        OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowMissionGoalWon), null, Globals.BLEND_FACTOR_MEDIUM);
                                    }
                                }
                                else if ((OI2.Mission == Mission.Share) && (OI2.HasAnyoneReachedMarketShareGoal == true))
                                {
                                    if (OI2.BestPlayer.IsCPU == true)
                                    {
                                        OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowMissionGoalLost), null, Globals.BLEND_FACTOR_MEDIUM);
                                    }
                                    else
                                    {
                                        OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowMissionGoalWon), null, Globals.BLEND_FACTOR_MEDIUM);
                                    }
                                }
                                else
                                {
                                    // No goal met: blend to Hide, which hands control back through
                                    // the callback given to Show.
                                    OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(Hide), null, Globals.BLEND_FACTOR_MEDIUM);
                                }
                                Lock1(); // wait some time till processing controller again
                            }
                        }
                    }
                }
            }

            // Saves this frame's pad states so the next Update compares against them.
            for (int p = 0; p < 4; ++p)
            {
                pstate[p] = GamePad.GetState((PlayerIndex)p);
            }

            base.Update(time);
        }

        #endregion methods

        #region IControllable implementation

        /// <summary>
        /// The controller callbacks are left empty; this screen reads the pads directly in Update.
        /// </summary>
        public void A_R(Controller controller)
        {
        }

        public void JoyLeft(Controller controller, ref float x, ref float y)
        {
        }

        public void JoyLeftX(Controller controller, ref float input)
        {
        }

        public void JoyLeftY(Controller controller, ref float input)
        {
        }

        public void JoyRight(Controller controller, ref float x, ref float y)
        {
        }

        public void JoyRightX(Controller controller, ref float input)
        {
        }

        public void JoyRightY(Controller controller, ref float input)
        {
        }

        public void TriggerLeft(Controller controller, ref float input)
        {
        }

        public void TriggerRight(Controller controller, ref float input)
        {
        }

        public void DPad(Controller controller, ref float x, ref float y)
        {
        }

        public void RB_P(Controller controller)
        {
        }

        public void RB_R(Controller controller)
        {
        }

        public void LB_P(Controller controller)
        {
        }

        public void LB_R(Controller controller)
        {
        }

        public void A_P(Controller controller)
        {
        }

        public void B_P(Controller controller)
        {
        }

        public void B_R(Controller controller)
        {
        }

        public void X_P(Controller controller)
        {
        }

        public void X_R(Controller controller)
        {
        }

        public void Y_P(Controller controller)
        {
        }

        public void Y_R(Controller controller)
        {
        }

        public void LSTICK_P(Controller controller)
        {
        }

        public void LSTICK_R(Controller controller)
        {
        }

        public void RSTICK_P(Controller controller)
        {
        }

        public void RSTICK_R(Controller controller)
        {
        }

        public void START_R(Controller controller)
        {
        }

        public void BACK_P(Controller controller)
        {
        }

        public void BACK_R(Controller controller)
        {
        }

        public void START_P(Controller controller)
        {
        }

        #endregion IControllable implementation

        #region methods

        /// <summary>
        /// Applies the monthly bookkeeping to every player, then grows each continent's economy and
        /// resets its monthly supply totals. Show calls this before GenerateLegend, so the coin
        /// scale reflects the amounts after closing.
        /// </summary>
        private void CloseMonth()
        {
            // end of month
            foreach (Player player in OI2.Players)
            {
                player.OpenMarkets();
                player.AccountRunningCosts();
                player.BuildAssetHistory();
            }

            foreach (Continent continent in Player.Worldmap.Continents)
            {
                continent.Economy.EconomicGrowth();
                continent.ResetMonthlyTotalSupplies();
            }
        }

        /// <summary>
        /// Picks the coin scale from the largest single cash or investment figure. For example,
        /// 25,000,000 falls in the 20M to 40M tier, giving moneyfactor 2,000,000 and legend "2.0",
        /// so a 25M stack shows 12 coins. NextCPU calls this again after the computer turns.
        /// </summary>
        private void GenerateLegend()
        {
            // Starting from zero means negative amounts never raise the maximum; if all amounts
            // are zero or less, the lowest tier applies.
            maxmoney = 0;

            foreach (Player mplayer in mplayers )
            {
                if (mplayer.Cash > maxmoney)
                {
                    maxmoney = mplayer.Cash;
                }

                if (mplayer.Investments > maxmoney)
                {
                    maxmoney = mplayer.Investments;
                }
            }

            // up to 10M
            if (maxmoney < 10000000)
            {
                strlegend = "0.5";
                moneyfactor = 500000;
            }
            // up to 20M
            else if ((maxmoney >= 10000000) && (maxmoney < 20000000))
            {
                strlegend = "1.0";
                moneyfactor = 1000000;
            }
            // up to 40M
            else if ((maxmoney >= 20000000) && (maxmoney < 40000000))
            {
                strlegend = "2.0";
                moneyfactor = 2000000;
            }
            // up to 100M
            else if ((maxmoney >= 40000000) && (maxmoney < 100000000))
            {
                strlegend = "5.0";
                moneyfactor = 5000000;
            }
            // up to 200M
            else if ((maxmoney >= 100000000) && (maxmoney < 200000000))
            {
                strlegend = "10.0";
                moneyfactor = 10000000;
            }
            // up to 400M
            else if ((maxmoney >= 200000000) && (maxmoney < 400000000))
            {
                strlegend = "20.0";
                moneyfactor = 20000000;
            }
            // up to 800M
            else if ((maxmoney >= 400000000) && (maxmoney < 800000000))
            {
                strlegend = "40.0";
                moneyfactor = 40000000;
            }
            // up to 1600M
            else if ((maxmoney >= 800000000) && (maxmoney < 1600000000))
            {
                strlegend = "80.0";
                moneyfactor = 80000000;
            }
            // bigger
            else
            {
                strlegend = "300";
                moneyfactor = 300000000;
            }
        }

        /// <summary>
        /// Counts the coins Draw will show, using the same integer divisions and the same
        /// positive-cash rule, so the count-up stops exactly when the last coin appears. It also
        /// refreshes the coin offsets.
        /// </summary>
        private void GenerateCoins()
        {
            totalcoins = 0;

            foreach (Player mplayer in mplayers)
            {
                totalcoins = totalcoins + (mplayer.Investments / moneyfactor);

                if (mplayer.Cash > 0)
                {
                    totalcoins = totalcoins + (mplayer.Cash / moneyfactor);
                }
            }

            GenerateVariance();
        }

        /// <summary>
        /// Builds the news text from the first four sorted players' MonthlyAssets, with Y as
        /// oilfields bought and X as tanks. It indexes entries 0 to 3 directly, so mplayers must
        /// hold at least four players.
        /// </summary>
        private void GenerateMessage()
        {
            strmessage = "++ ACTION LAST MONTH +STOP+ TRANSOIL HAS BOUGHT " +
                          mplayers[0].MonthlyAssets.Y +
                          " OILFIELD(S) AND " +
                          mplayers[0].MonthlyAssets.X +
                          " TANK(S) +STOP+ ALL AMERICAN OIL HAS BOUGHT " +
                          mplayers[1].MonthlyAssets.Y +
                          " OILFIELD(S) AND " +
                          mplayers[1].MonthlyAssets.X +
                          " TANK(S) +STOP+ EXPLORA HAS BOUGHT " +
                          mplayers[2].MonthlyAssets.Y +
                          " OILFIELD(S) AND " +
                          mplayers[2].MonthlyAssets.X +
                          " TANK(S) +STOP+ INTEROIL HAS BOUGHT " +
                          mplayers[3].MonthlyAssets.Y +
                          " OILFIELD(S) AND " +
                          mplayers[3].MonthlyAssets.X +
                          " TANK(S) +STOP+ ++";
        }

        /// <summary>
        /// Reuses the list if present, and refills it with 200 values from Tools.RandomBetween(-4,
        /// 4).
        /// </summary>
        private void GenerateVariance()
        {
            if (variance == null)
            {
                variance = new List<int>();
            }
            else
            {
                variance.Clear();
            }

            for (int i = 0; i < 200; i++)
            {
                variance.Add(Tools.RandomBetween(-4, 4));
            }
        }

        /// <summary>
        /// Advances to the next computer player. After the last one, it rebuilds the legend and
        /// message from the post-turn amounts and sets cpusdone, so Update stops running turns and
        /// Draw starts the bar animation.
        /// </summary>
        private void NextCPU()
        {
            if (cplayer < cpus.Count -1)
                cplayer++;
            else
            {
                GenerateLegend();
                GenerateMessage();
                cpusdone = true;
            }
        }

        #endregion methods

        #region interface

        public void Show(Callback callback)
        {
            // Stored for Hide, which invokes it when the screen closes without a mission result.
            this.callback = callback;
            Show();
        }

        /// <summary>
        /// Resets every counter so each month starts from the CPU state with an empty display.
        /// mplayers is assigned before GenerateLegend, which reads it.
        /// </summary>
        private void Show()
        {
            state = MonthendState.CPU;
            // Re-reads the pads so release detection compares against the state at opening, not
            // the one left from the previous showing.
            InitGamePadState();
            mplayers = OI2.PlayersSorted;
            CloseMonth();
            GenerateLegend();
            ccpu = 0;
            cpus = OI2.GetComputerPlayers();
            acpus = OI2.GetActiveComputerPlayers();
            twait = 90;
            progress = 0;
            cplayer = 0;
            cpusdone = false;
            messageplay = false;
            stripmove = 0;
            showcoins = 0;
            base.Enabled = true;
            base.Visible = true;
        }

        private void Hide()
        {
            base.Enabled = false;
            base.Visible = false;
            // The component is disabled before the callback runs, so the next screen takes over
            // with this one already inactive.
            callback.Invoke(); 
        }

        private void ShowMissionGoalWon()
        {
            base.Enabled = false;
            base.Visible = false;
            // Shows the win screen in the best player's office; the callback is not invoked on
            // this path.
            OI2.BestPlayer.Office.ShowWonScreen();
        }

        private void ShowMissionGoalLost()
        {
            base.Enabled = false;
            base.Visible = false;
            // Shows the loss screen in the current player's office; the callback is not invoked on
            // this path either.
            OI2.CurrentPlayer.Office.ShowLostScreen();
        }

        #endregion interface
    }
}
