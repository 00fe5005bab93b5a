/*
 * Shows a four-tab balance sheet (oilfields, tanks, contracts, agents) for one player as a hidden
 * game component. Show(player, callback) opens it and the B release handler closes it. Stick and
 * D-pad input change the tab vertically and the region or agent horizontally. Each accepted move
 * updates state, cselection or cjob, refreshes the cached display strings through UpdateStrings,
 * sets the office action label and locks input until Update sees enough time pass. Draw only
 * renders those cached strings, so the figures reflect the player at the last move or opening, and
 * the agent list is a snapshot taken once in Show.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace OI2
{
    /// <summary>
    /// Game component that also receives controller input through IControllable; only JoyLeftX,
    /// JoyLeftY, DPad and B_R change anything, and every other handler leaves the sheet as it is.
    /// </summary>
    public class Balance : DrawableGameComponent, IControllable
    {
        /// <summary>
        /// Created in LoadContent and reused for every frame's drawing.
        /// </summary>
        SpriteBatch batch;

        /// <summary>
        /// Background per tab, indexed as Draw uses it: 0 oilfields, 1 tanks, 2 contracts, 3 agent
        /// view, 4 detective view.
        /// </summary>
        Texture2D[] gfxbalance;
        /// <summary>
        /// Highlight over the tab list; Draw places it at y 133, 173, 213 or 254 depending on the
        /// current tab.
        /// </summary>
        Texture2D gfxselection;

        /// <summary>
        /// Cached oilfield texts: the d set is filled from player getters called with true and
        /// drawn in the left column, the ud set from the same getters called with false and drawn
        /// in the right column. Like every cached string here they start empty and change only in
        /// UpdateStrings.
        /// </summary>
        private string strofquantityd = "";
        private string strofdeliveryd = "";
        private string strofcapacityd = "";
        private string strofcostsd = "";
        private string strofvalued = "";
        private string strofquantityud = "";
        private string strofdeliveryud = "";
        private string strofcapacityud = "";
        private string strofcostsud = "";
        private string strofvalueud = "";

        /// <summary>
        /// Cached tank texts for the selected region, drawn in a single column.
        /// </summary>
        private string strtquantity = "";
        private string strtvolume = "";
        private string strtcapacity = "";
        private string strtcosts = "";
        private string strtvalue = "";

        /// <summary>
        /// Cached contract texts; UpdateStrings blanks any of them that comes out as exactly "0".
        /// </summary>
        private string strcvolume = "";
        private string strcduration = "";
        private string strcpenalty = "";
        private string strcprofit = "";

        /// <summary>
        /// Cached texts for the selected entry of activejobs; all four are empty when there are no
        /// entries, and only the duration is filled for an entry without a target player.
        /// </summary>
        private string straduration = "";
        private string stratargetcompany = "";
        private string stratarget = "";
        private string stracontinent = "";

        /// <summary>
        /// Player whose figures are shown; set by Show(player, callback) and needed by Draw and
        /// every refresh, which is why the component stays hidden and disabled until Show runs.
        /// </summary>
        private Player player;

        /// <summary>
        /// Invoked from B_R after the sheet has hidden itself.
        /// </summary>
        private Callback callback;
        /// <summary>
        /// Current tab; Show does not reset it, so reopening the sheet returns to the tab last
        /// viewed.
        /// </summary>
        private BalanceState state;
        /// <summary>
        /// Ten region labels built once in the constructor; index 0 is the world total and indexes
        /// 1 to 9 line up with cselection.
        /// </summary>
        private List<String> strcontinents;

        /// <summary>
        /// Snapshot built in Show: an optional detective placeholder at index 0, then the player's
        /// active sabotage jobs.
        /// </summary>
        private List<SabotageJob> activejobs;

        /// <summary>
        /// Region index 0 to 9 for the first three tabs; 0 means the whole world and n means
        /// (ContinentType)(n - 1). Reset to 0 on every tab change and in Show.
        /// </summary>
        private int cselection;
        /// <summary>
        /// Index into activejobs for the Agents tab; it wraps within activejobs.Count and only Show
        /// resets it. Because activejobs only changes in Show, the index stays valid while the
        /// sheet is open.
        /// </summary>
        private int cjob;
        /// <summary>
        /// OI2.Time at the last accepted move; Update compares against it to lift the lock.
        /// </summary>
        private int tlocked;
        /// <summary>
        /// Input throttle: while true the stick and D-pad handlers ignore all input, so a held
        /// stick moves one step per lock period rather than one step per frame.
        /// </summary>
        private bool locked;

        /// <summary>
        /// Starts hidden and disabled, so neither Draw nor Update runs before Show. DrawOrder 2
        /// draws it after components with a lower draw order. The region labels are built here
        /// because they do not depend on the player. Adding itself to Game.Components lets the
        /// framework call LoadContent, Update and Draw.
        /// </summary>
        public Balance()
            : base(OI2.Game)
        {
            Visible = false;
            Enabled = false;
            state = BalanceState.Oilfields;
            DrawOrder = 2;
            ContinentString();
            Game.Components.Add(this);
        }

        /// <summary>
        /// Runs when the framework initialises the component, so the textures exist before the
        /// first Draw; the array slots follow the tab order that Draw switches on.
        /// </summary>
        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);

            gfxbalance = new Texture2D[5];
            gfxbalance[0] = Game.Content.Load<Texture2D>("images/office/drawer/balance/bal_oilfield");
            gfxbalance[1] = Game.Content.Load<Texture2D>("images/office/drawer/balance/bal_tanks");
            gfxbalance[2] = Game.Content.Load<Texture2D>("images/office/drawer/balance/bal_contract");
            gfxbalance[3] = Game.Content.Load<Texture2D>("images/office/drawer/balance/bal_agent0");
            gfxbalance[4] = Game.Content.Load<Texture2D>("images/office/drawer/balance/bal_agent1");
            gfxselection = Game.Content.Load<Texture2D>("images/office/drawer/balance/cselection");
        }

        /// <summary>
        /// Renders the current tab from the cached strings only, then the company logo, name and
        /// heading shared by every tab. Values are right-aligned by subtracting their full measured
        /// width from an anchor x, and titles and counts are centred by subtracting half the width.
        /// For example, a 60-pixel string right-aligned at 749 starts at 689, and the same string
        /// centred at 650 starts at 620.
        /// </summary>
        public override void Draw(GameTime time)
        {
            // Immediate mode draws sprites in call order, so within each case the background must
            // come before the highlight and the text; the scale-1 matrix leaves coordinates
            // unchanged.
            batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1));
            switch (state)
            {
                case BalanceState.Oilfields:
                    batch.Draw(gfxbalance[0], new Vector2(282, 121), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    batch.Draw(gfxselection, new Vector2(295, 133), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    // Region label comes from cselection, so it names the region whose figures
                    // UpdateStrings last computed.
                    batch.DrawString(Fonts.GetFont(20), strcontinents[cselection], new Vector2(760 - Fonts.GetFont(18).MeasureString(strcontinents[cselection]).X / 2f, 237), Color.White);

                    // Left column: the count is centred at 650, and the other rows are
                    // right-aligned at 749.
                    batch.DrawString(Fonts.GetFont(18), strofquantityd, new Vector2(650 - Fonts.GetFont(18).MeasureString(strofquantityd).X / 2, 325), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strofdeliveryd, new Vector2(749 - Fonts.GetFont(18).MeasureString(strofdeliveryd).X, 354), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strofcapacityd, new Vector2(749 - Fonts.GetFont(18).MeasureString(strofcapacityd).X, 383), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strofcostsd, new Vector2(749 - Fonts.GetFont(18).MeasureString(strofcostsd).X, 412), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strofvalued, new Vector2(749 - Fonts.GetFont(18).MeasureString(strofvalued).X, 441), Color.White);

                    // Right column: the count is centred at 867, and the other rows are
                    // right-aligned at 967.
                    batch.DrawString(Fonts.GetFont(18), strofquantityud, new Vector2(867 - Fonts.GetFont(18).MeasureString(strofquantityud).X / 2, 325), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strofdeliveryud, new Vector2(967 - Fonts.GetFont(18).MeasureString(strofdeliveryud).X, 354), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strofcapacityud, new Vector2(967 - Fonts.GetFont(18).MeasureString(strofcapacityud).X, 383), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strofcostsud, new Vector2(967 - Fonts.GetFont(18).MeasureString(strofcostsud).X, 412), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strofvalueud, new Vector2(967 - Fonts.GetFont(18).MeasureString(strofvalueud).X, 441), Color.White);
                    break;

                case BalanceState.Tanks:
                    batch.Draw(gfxbalance[1], new Vector2(282, 121), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    batch.Draw(gfxselection, new Vector2(295, 173), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    batch.DrawString(Fonts.GetFont(20), strcontinents[cselection], new Vector2(760 - Fonts.GetFont(18).MeasureString(strcontinents[cselection]).X / 2f, 237), Color.White);

                    // Tanks have one column; the count is centred at 760 and the other rows are
                    // right-aligned at 822.
                    batch.DrawString(Fonts.GetFont(18), strtquantity, new Vector2(760 - Fonts.GetFont(18).MeasureString(strtquantity).X / 2, 325), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strtvolume, new Vector2(822 - Fonts.GetFont(18).MeasureString(strtvolume).X, 354), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strtcapacity, new Vector2(822 - Fonts.GetFont(18).MeasureString(strtcapacity).X, 383), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strtcosts, new Vector2(822 - Fonts.GetFont(18).MeasureString(strtcosts).X, 412), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strtvalue, new Vector2(822 - Fonts.GetFont(18).MeasureString(strtvalue).X, 441), Color.White);
                    break;

                case BalanceState.Contracts:
                    batch.Draw(gfxbalance[2], new Vector2(282, 121), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    batch.Draw(gfxselection, new Vector2(295, 213), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    batch.DrawString(Fonts.GetFont(20), strcontinents[cselection], new Vector2(760 - Fonts.GetFont(18).MeasureString(strcontinents[cselection]).X / 2f, 237), Color.White);

                    // Duration is centred at 760 because it can read VARYING or a month count; the
                    // other rows are right-aligned at 821. Fields blanked by UpdateStrings draw
                    // nothing.
                    batch.DrawString(Fonts.GetFont(18), strcvolume, new Vector2(821 - Fonts.GetFont(18).MeasureString(strcvolume).X, 325), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strcduration, new Vector2(760 - Fonts.GetFont(18).MeasureString(strcduration).X / 2, 355), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strcprofit, new Vector2(821 - Fonts.GetFont(18).MeasureString(strcprofit).X, 383), Color.White);
                    batch.DrawString(Fonts.GetFont(18), strcpenalty, new Vector2(821 - Fonts.GetFont(18).MeasureString(strcpenalty).X, 412), Color.White);
                    break;

                case BalanceState.Agents:
                    // Index 0 holds the detective placeholder only when the player has a
                    // detective, so this combination selects the detective background and title.
                    if (player.HasDetective && (cjob == 0))
                    {
                        batch.Draw(gfxbalance[4], new Vector2(282, 121), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                        batch.DrawString(Fonts.GetFont(20), "DETECTIVE", new Vector2(757 - Fonts.GetFont(18).MeasureString("DETECTIVE").X / 2f, 237), Color.White);
                    }
                    else
                    {
                        batch.Draw(gfxbalance[3], new Vector2(282, 121), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                        // With no jobs no title is drawn and the agent strings are empty, so only
                        // the background shows.
                        if (activejobs.Count > 0)
                        {
                            // Agent numbers start at 1 in both cases: with a detective at index 0,
                            // cjob 2 shows AGENT #2; without one, cjob 0 shows AGENT #1.
                            if (player.HasDetective)
                                batch.DrawString(Fonts.GetFont(20), "AGENT #" + cjob, new Vector2(757 - Fonts.GetFont(18).MeasureString("AGENT #" + cjob).X / 2f, 237), Color.White);
                            else
                                batch.DrawString(Fonts.GetFont(20), "AGENT #" + (cjob+1), new Vector2(757 - Fonts.GetFont(18).MeasureString("AGENT #" + (cjob+1)).X / 2f, 237), Color.White);
                        }
                    }
                    // The highlight comes after the if/else because the background it must cover
                    // depends on that branch.
                    batch.Draw(gfxselection, new Vector2(295, 254), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    
                    // All four agent rows are centred at x 759.
                    batch.DrawString(Fonts.GetFont(18), straduration, new Vector2(759 - Fonts.GetFont(18).MeasureString(straduration).X / 2, 326), Color.White);
                    batch.DrawString(Fonts.GetFont(18), stratargetcompany, new Vector2(759 - Fonts.GetFont(18).MeasureString(stratargetcompany).X / 2, 355), Color.White);
                    batch.DrawString(Fonts.GetFont(18), stratarget, new Vector2(759 - Fonts.GetFont(18).MeasureString(stratarget).X / 2, 384), Color.White);
                    batch.DrawString(Fonts.GetFont(18), stracontinent, new Vector2(759 - Fonts.GetFont(18).MeasureString(stracontinent).X / 2, 413), Color.White);
                    break;
            }

            // Shared header, drawn last on every tab so it sits on top of the tab background.
            batch.Draw(player.gfxcompany, new Vector2(531, 132), null, Color.White, 0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0f);
            batch.DrawString(Fonts.GetFont(22), Strings.Company2String(player.Company), new Vector2(807 - Fonts.GetFont(22).MeasureString(Strings.Company2String(player.Company)).X / 2, 150), Color.White);
            batch.DrawString(Fonts.GetFont(18), "BALANCE SHEET", new Vector2(795 - Fonts.GetFont(18).MeasureString("BALANCE SHEET").X / 2, 187), Color.White);
            batch.End();
            base.Draw(time);
        }

        /// <summary>
        /// Update only runs while Enabled, so the lock is lifted only while the sheet is open. Once
        /// more than 8 units of OI2.Time have passed since Lock, the next frame unlocks: after a
        /// lock at time 100, input is accepted again from time 109.
        /// </summary>
        public override void Update(GameTime time)
        {
            if (OI2.Time - tlocked > 8)
                Unlock();

            base.Update(time);
        }

        /// <summary>
        /// Called after every accepted move; records the time that Update checks.
        /// </summary>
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
        /// Horizontal stick steps through regions on the first three tabs or through agents on the
        /// Agents tab. Values between -0.2 and 0.2 are a dead zone and take no lock, so the stick
        /// can drift near centre without moving anything.
        /// </summary>
        public void JoyLeftX(Controller controller, ref float input)
        {
            if (!locked)
            {
                // The region index wraps from 9 to 0 going right; all three region tabs share the
                // 0 to 9 range because they use the same ten labels.
                if (input > 0.2)
                {
                    switch (state)
                    {
                        case BalanceState.Oilfields:
                            if (cselection == 9)
                                cselection = 0;
                            else
                                cselection++;
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Tanks:
                            if (cselection == 9)
                                cselection = 0;
                            else
                                cselection++;
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Contracts:
                            if (cselection == 9)
                                cselection = 0;
                            else
                                cselection++;
                            Soundbox.Play("place");
                            break;

                        // The agent index wraps after activejobs.Count - 1. With one job it stays
                        // at 0 and no sound plays, but the strings are still refreshed and the
                        // lock is still taken. With no jobs, cjob is left unchanged.
                        case BalanceState.Agents:
                            if (activejobs.Count > 0)
                            {
                                if (cjob == activejobs.Count - 1)
                                    cjob = 0;
                                else
                                    cjob++;
                                if (activejobs.Count > 1)
                                    Soundbox.Play("place");
                            }
                            break;
                    }
                    // UpdateStrings must follow the index change so Draw shows the new region or
                    // agent, and Lock stops the same push from stepping again on the next frame.
                    SetActionString();
                    UpdateStrings();
                    Lock();
                }
                else if (input < -0.2)
                {
                    // Going left mirrors the step to the right: region 0 wraps to 9.
                    switch (state)
                    {
                        case BalanceState.Oilfields:
                            if (cselection == 0)
                                cselection = 9;
                            else
                                cselection--;
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Tanks:
                            if (cselection == 0)
                                cselection = 9;
                            else
                                cselection--;
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Contracts:
                            if (cselection == 0)
                                cselection = 9;
                            else
                                cselection--;
                            Soundbox.Play("place");
                            break;

                        // Going left, agent 0 wraps to the last job.
                        case BalanceState.Agents:
                            if (activejobs.Count > 0)
                            {
                                if (cjob == 0)
                                    cjob = activejobs.Count - 1;
                                else
                                    cjob--;
                                if (activejobs.Count > 1)
                                    Soundbox.Play("place");
                            }
                            break;
                    }
                    SetActionString();
                    UpdateStrings();
                    Lock();
                }
            }
        }

        /// <summary>
        /// Vertical stick cycles the tabs. Positive input goes Oilfields, Tanks, Contracts, Agents
        /// and back to Oilfields; negative input runs the same ring backwards. Every change resets
        /// cselection to 0 (world) but keeps cjob.
        /// </summary>
        public void JoyLeftY(Controller controller, ref float input)
        {
            if (!locked)
            {
                if (input > 0.2)
                {
                    switch (state)
                    {
                        case BalanceState.Oilfields:
                            state = BalanceState.Tanks;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Tanks:
                            state = BalanceState.Contracts;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Contracts:
                            state = BalanceState.Agents;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Agents:
                            state = BalanceState.Oilfields;
                            SetActionString();
                            Soundbox.Play("place");
                            break;
                    }
                    // Reset before UpdateStrings so the new tab opens on the world total. Only the
                    // new tab's cache is recomputed; the other tabs' strings are refreshed when
                    // they are next selected.
                    cselection = 0;
                    UpdateStrings();
                    Lock();
                }
                else if (input < -0.2)
                {
                    switch (state)
                    {
                        case BalanceState.Oilfields:
                            state = BalanceState.Agents;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Agents:
                            state = BalanceState.Contracts;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Contracts:
                            state = BalanceState.Tanks;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Tanks:
                            state = BalanceState.Oilfields;
                            SetActionString();
                            Soundbox.Play("place");
                            break;
                    }
                    cselection = 0;
                    UpdateStrings();
                    Lock();
                }
            }
        }

        /// <summary>
        /// D-pad version of both stick handlers: only exact ±1 values count, and x is checked
        /// before y. A diagonal press with x = 1 and y = 1 therefore moves the region or agent and
        /// ignores the vertical part. Each step behaves as in JoyLeftX or JoyLeftY, including the
        /// lock.
        /// </summary>
        public void DPad(Controller controller, ref float x, ref float y)
        {
            if (!locked)
            {
                if (x == 1)
                {
                    switch (state)
                    {
                        case BalanceState.Oilfields:
                            if (cselection == 9)
                                cselection = 0;
                            else
                                cselection++;
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Tanks:
                            if (cselection == 9)
                                cselection = 0;
                            else
                                cselection++;
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Contracts:
                            if (cselection == 9)
                                cselection = 0;
                            else
                                cselection++;
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Agents:
                            if (activejobs.Count > 0)
                            {
                                if (cjob == activejobs.Count - 1)
                                    cjob = 0;
                                else
                                    cjob++;
                                if (activejobs.Count > 1)
                                    Soundbox.Play("place");
                            }
                            break;
                    }
                    SetActionString();
                    UpdateStrings();
                    Lock();
                }
                else if (x == -1)
                {
                    switch (state)
                    {
                        case BalanceState.Oilfields:
                            if (cselection == 0)
                                cselection = 9;
                            else
                                cselection--;
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Contracts:
                            if (cselection == 0)
                                cselection = 9;
                            else
                                cselection--;
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Tanks:
                            if (cselection == 0)
                                cselection = 9;
                            else
                                cselection--;
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Agents:
                            if (activejobs.Count > 0)
                            {
                                if (cjob == 0)
                                    cjob = activejobs.Count - 1;
                                else
                                    cjob--;
                                if (activejobs.Count > 1)
                                    Soundbox.Play("place");
                            }
                            break;
                    }
                    SetActionString();
                    UpdateStrings();
                    Lock();
                }
                else if (y == 1)
                {
                    switch (state)
                    {
                        case BalanceState.Oilfields:
                            state = BalanceState.Tanks;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Tanks:
                            state = BalanceState.Contracts;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Contracts:
                            state = BalanceState.Agents;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Agents:
                            state = BalanceState.Oilfields;
                            SetActionString();
                            Soundbox.Play("place");
                            break;
                    }
                    cselection = 0;
                    UpdateStrings();
                    Lock();
                }
                else if (y == -1)
                {
                    switch (state)
                    {
                        case BalanceState.Oilfields:
                            state = BalanceState.Agents;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Agents:
                            state = BalanceState.Contracts;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Contracts:
                            state = BalanceState.Tanks;
                            SetActionString();
                            Soundbox.Play("place");
                            break;

                        case BalanceState.Tanks:
                            state = BalanceState.Oilfields;
                            SetActionString();
                            Soundbox.Play("place");
                            break;
                    }
                    cselection = 0;
                    UpdateStrings();
                    Lock();
                }
            }
        }

        public void A_R(Controller controller)
        {
            switch (state)
            {
                case BalanceState.Oilfields:
                    break;

                case BalanceState.Tanks:
                    break;

                case BalanceState.Contracts:
                    break;

                case BalanceState.Agents:
                    break;
            }
        }

        /// <summary>
        /// Closes the sheet, which stops Update and Draw, and then runs the callback passed to
        /// Show, so the callback sees the sheet already hidden. Show(player, callback) must have
        /// run first, because a null callback throws here.
        /// </summary>
        public void B_R(Controller controller)
        {
            Enabled = false;
            Visible = false;
            Soundbox.Play("fade_out");
            callback();
        }

        /// <summary>
        /// The remaining IControllable members have empty bodies, so these inputs change nothing on
        /// this sheet.
        /// </summary>
        public void JoyLeft(Controller controller, ref float x, ref float y) { }
        public void JoyRight(Controller controller, ref float x, ref float y) { }
        public void JoyRightX(Controller controller, ref float input) { }
        public void JoyRightY(Controller controller, ref float input) { }
        public void TriggerLeft(Controller controller, ref float input) { }
        public void TriggerRight(Controller controller, ref float input) { }
        public void RB_P(Controller controller) { }
        public void RB_R(Controller controller) { }
        public void LB_P(Controller controller) { }
        public void LB_R(Controller controller) { }
        public void A_P(Controller controller) { }
        public void B_P(Controller controller) { }
        public void X_P(Controller controller) { }
        public void X_R(Controller controller) { }
        public void Y_P(Controller controller) { }
        public void Y_R(Controller controller) { }
        public void LSTICK_P(Controller controller) { }
        public void LSTICK_R(Controller controller) { }
        public void RSTICK_P(Controller controller) { }
        public void RSTICK_R(Controller controller) { }
        public void BACK_P(Controller controller) { }
        public void BACK_R(Controller controller) { }
        public void START_P(Controller controller) { }
        public void START_R(Controller controller) { }

        /// <summary>
        /// Copies the current tab's name into the office action label; called after every move and
        /// in Show so the label follows state.
        /// </summary>
        private void SetActionString()
        {
            switch (state)
            {
                case BalanceState.Oilfields:
                    player.Office.SetActionString("OILFIELDS");
                    break;

                case BalanceState.Tanks:
                    player.Office.SetActionString("TANKS");
                    break;

                case BalanceState.Contracts:
                    player.Office.SetActionString("CONTRACTS");
                    break;

                case BalanceState.Agents:
                    player.Office.SetActionString("AGENTS");
                    break;
            }
        }

        /// <summary>
        /// Builds the ten region labels, with "WORLD" at index 0 followed by nine continent names,
        /// and stores them in strcontinents as well as returning them. The order must match the
        /// casts in UpdateStrings, where label n is paired with (ContinentType)(n - 1); for
        /// example, label 1 goes with (ContinentType)0.
        /// </summary>
        private List<String> ContinentString()
        {
            strcontinents = new List<string>(10);
            strcontinents.Add("WORLD");
            strcontinents.Add(Strings.Continent2String(ContinentType.Alaska));
            strcontinents.Add(Strings.Continent2String(ContinentType.NorthAmerica));
            strcontinents.Add(Strings.Continent2String(ContinentType.CentralAmerica));
            strcontinents.Add(Strings.Continent2String(ContinentType.SouthAmerica));
            strcontinents.Add(Strings.Continent2String(ContinentType.Europe));
            strcontinents.Add(Strings.Continent2String(ContinentType.Russia));
            strcontinents.Add(Strings.Continent2String(ContinentType.GolfRegion));
            strcontinents.Add(Strings.Continent2String(ContinentType.Indochine));
            strcontinents.Add(Strings.Continent2String(ContinentType.Australia));
            return strcontinents;
        }

        /// <summary>
        /// Rebuilds activejobs from the player. A detective is represented by a placeholder job
        /// added first, so it always sits at index 0, where Draw looks for it. Inactive sabotage
        /// jobs are skipped, so the list can be shorter than the player's own.
        /// </summary>
        private void UpdateSabotageJobs()
        {
            activejobs = new List<SabotageJob>();
            if (player.HasDetective)
                activejobs.Add(new SabotageJob(player.DetectiveRuntime, null, null, AttackType.Prices, ContinentType.Europe));
            foreach (var sabotageJob in player.SabotageJobs)
            {
                if (sabotageJob.Active)
                    activejobs.Add(sabotageJob);
            }
        }

        /// <summary>
        /// Recomputes only the current tab's cached strings from the player's getters, so it must
        /// run after any change to state, cselection or cjob and before the next Draw. cselection 0
        /// calls the overloads without a continent, which give the world totals. Any other value
        /// passes (ContinentType)(cselection - 1); for example, cselection 5 queries
        /// (ContinentType)4.
        /// </summary>
        private void UpdateStrings()
        {
            switch (state)
            {
                case BalanceState.Oilfields:
                    if (cselection == 0)
                    {
                        strofquantityd = player.GetOilfieldQuantity(true).ToString();
                        strofdeliveryd = Strings.Barrel2StringWO(player.GetOilfieldTheoreticOutput(true));
                        strofcapacityd = Strings.Barrel2StringWO(player.GetOilfieldEffectiveOutput(true));
                        strofcostsd = Strings.Cash2StringWO(player.GetOilfieldCosts(true));
                        strofvalued = Strings.Cash2StringWO(player.GetOilfieldValue(true));

                        strofquantityud = player.GetOilfieldQuantity(false).ToString();
                        strofdeliveryud = Strings.Barrel2StringWO(player.GetOilfieldTheoreticOutput(false));
                        strofcapacityud = Strings.Barrel2StringWO(player.GetOilfieldEffectiveOutput(false));
                        strofcostsud = Strings.Cash2StringWO(player.GetOilfieldCosts(false));
                        strofvalueud = Strings.Cash2StringWO(player.GetOilfieldValue(false));
                    }
                    else
                    {
                        strofquantityd = player.GetOilfieldQuantity((ContinentType) (cselection - 1), true).ToString();
                        strofdeliveryd =
                            Strings.Barrel2StringWO(player.GetOilfieldTheoreticOutput((ContinentType) (cselection - 1), true));
                        strofcapacityd =
                            Strings.Barrel2StringWO(player.GetOilfieldEffectiveOutput((ContinentType) (cselection - 1), true));
                        strofcostsd = Strings.Cash2StringWO(player.GetOilfieldCosts((ContinentType) (cselection - 1), true));
                        strofvalued = Strings.Cash2StringWO(player.GetOilfieldValue((ContinentType) (cselection - 1), true));

                        strofquantityud = player.GetOilfieldQuantity((ContinentType) (cselection - 1), false).ToString();
                        strofdeliveryud =
                            Strings.Barrel2StringWO(player.GetOilfieldTheoreticOutput((ContinentType) (cselection - 1), false));
                        strofcapacityud =
                            Strings.Barrel2StringWO(player.GetOilfieldEffectiveOutput((ContinentType) (cselection - 1), false));
                        strofcostsud = Strings.Cash2StringWO(player.GetOilfieldCosts((ContinentType) (cselection - 1), false));
                        strofvalueud = Strings.Cash2StringWO(player.GetOilfieldValue((ContinentType) (cselection - 1), false));
                    }
                    break;

                case BalanceState.Tanks:
                    if (cselection == 0)
                    {
                        strtquantity = player.GetTankQuantity().ToString();
                        strtvolume = Strings.Barrel2StringWO(player.GetTankContent());
                        strtcapacity = Strings.Barrel2StringWO(player.GetTankCapacity());
                        strtcosts = Strings.Cash2StringWO(player.GetTankCosts());
                        strtvalue = Strings.Cash2StringWO(player.GetTankValue());
                    }
                    else
                    {
                        strtquantity = player.GetTankQuantity((ContinentType) (cselection - 1)).ToString();
                        strtvolume = Strings.Barrel2StringWO(player.GetTankContent((ContinentType) (cselection - 1)));
                        strtcapacity = Strings.Barrel2StringWO(player.GetTankCapacity((ContinentType) (cselection - 1)));
                        strtcosts = Strings.Cash2StringWO(player.GetTankCosts((ContinentType) (cselection - 1)));
                        strtvalue = Strings.Cash2StringWO(player.GetTankValue((ContinentType) (cselection - 1)));
                    }
                    break;

                case BalanceState.Contracts:
                    // Duration uses sentinel values: -1 becomes VARYING, 0 becomes "0" (blanked
                    // below), and 6 becomes "6 MTH".
                    int tmpduration;
                    if (cselection == 0)
                    {
                        strcvolume = Strings.Barrel2StringWO(player.GetContractCapacity());
                        tmpduration = player.GetContractDuration();
                        if (tmpduration == -1)
                            strcduration = "VARYING";
                        else if (tmpduration == 0)
                            strcduration = "0";
                        else
                            strcduration = tmpduration + " MTH";
                        strcpenalty = Strings.Cash2StringWO(player.GetContractPenalty());
                        strcprofit = Strings.Cash2StringWO(player.GetContractProfit());
                    }
                    else
                    {
                        strcvolume = Strings.Barrel2StringWO(player.GetContractCapacity((ContinentType)(cselection - 1)));
                        tmpduration = player.GetContractDuration((ContinentType)(cselection - 1));
                        if (tmpduration == -1)
                            strcduration = "VARYING";
                        else if (tmpduration == 0)
                            strcduration = "0";
                        else
                            strcduration = tmpduration + " MTH";
                        strcpenalty = Strings.Cash2StringWO(player.GetContractPenalty((ContinentType)(cselection - 1)));
                        strcprofit = Strings.Cash2StringWO(player.GetContractProfit((ContinentType)(cselection - 1)));
                    }
                    // Any field that formatted to exactly "0" is shown blank, so zero figures
                    // appear as empty rows rather than zeros.
                    if (strcvolume.Equals("0"))
                        strcvolume = "";
                    if (strcduration.Equals("0"))
                        strcduration = "";
                    if (strcpenalty.Equals("0"))
                        strcpenalty = "";
                    if (strcprofit.Equals("0"))
                        strcprofit = "";
                    break;

                case BalanceState.Agents:
                    // Here cjob is within range: it only wraps inside activejobs.Count, and
                    // activejobs only changes in Show, which also resets cjob to 0.
                    if (activejobs.Count > 0)
                    {
                        // A null target marks the detective placeholder, so only its remaining
                        // duration is shown.
                        if (activejobs[cjob].TargetPlayer == null)
                        {
                            straduration = activejobs[cjob].RemainingDuration + " MTH";
                            stratargetcompany = "";
                            stratarget = "";
                            stracontinent = "";
                        }
                        else
                        {
                            straduration = activejobs[cjob].RemainingDuration + " MTH";
                            stratargetcompany = Strings.Company2String(activejobs[cjob].TargetPlayer.Company);
                            stratarget = Strings.Target2String(activejobs[cjob].Type);
                            stracontinent = Strings.Continent2String(activejobs[cjob].Continent);
                        }
                    }
                    else
                    {
                        straduration = "";
                        stratargetcompany = "";
                        stratarget = "";
                        stracontinent = "";
                    }
                    break;
            }
        }

        /// <summary>
        /// Opens the sheet: stores the player and the callback that B_R will invoke, then runs the
        /// private Show.
        /// </summary>
        public void Show(Player player, Callback callback)
        {
            this.player = player;
            this.callback = callback;
            Show(); 
        }

        /// <summary>
        /// Order matters: the player must already be stored, and the job snapshot must exist before
        /// UpdateStrings reads it on the Agents tab. state is kept from the last opening, while the
        /// region resets to world and the agent to the first entry. The method then assigns itself
        /// to player.Focus and enables Update and Draw.
        /// </summary>
        private void Show()
        {
            cselection = 0;
            cjob = 0;
            UpdateSabotageJobs();
            UpdateStrings();
            SetActionString();
            player.Focus = this;
            Enabled = true;
            Visible = true;
            Soundbox.Play("fade_in");
        }
    }
}
