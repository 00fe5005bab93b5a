/*
 * Runs the in-game computer screen: a menu with a main page and buy and sell sub-pages, drawn as
 * layered sprites with a highlight box over the current entry. Show(Callback) stores a return
 * callback, resets to the main page and takes the player's focus. From then on, stick and D-pad
 * calls move one selection point per page, A_R confirms and B_R goes back. Confirming an action
 * calls player.AddDay(): on false a brightness double blend leads to the world map or statistics,
 * which come back through the private Show; on true a month-over message leads to the office.
 * Every accepted input sets a short lock that Update clears, so input is ignored until then.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace OI2
{
    /// <summary>
    /// Computer class
    /// </summary>
    public class Computer : DrawableGameComponent, IControllable
    {
        // Main Components
        private SpriteBatch batch;
        /// <summary>
        /// Textures set in LoadContent: the full screen background, the main window, the buy and
        /// sell panels and the highlight box drawn over the selected entry.
        /// </summary>
        private Texture2D gfxcomputer;
        private Texture2D gfxwinmain;
        private Texture2D gfxwinbuy;
        private Texture2D gfxwinsell;
        private Texture2D gfxselection;

        /// <summary>
        /// Current page, set to Main by ResetState and changed by A_R and B_R; Draw and every input
        /// handler branch on it.
        /// </summary>
        private ComputerState state;
        
        private Player player;
        /// <summary>
        /// Return callback handed to Show(Callback); HideToOffice invokes it when B leaves the main
        /// page.
        /// </summary>
        private Callback callback;
        /// <summary>
        /// Created once in the constructor and reused on every ShowStatistics, with the private
        /// Show as its return callback.
        /// </summary>
        private Statistics statistics;

        /// <summary>
        /// Main page cursor: X is the column 0..2 and Y the row 0..1, indexing mpositions; row 1
        /// has only columns 0 and 1, and the navigation code keeps the point inside that shape.
        /// </summary>
        private Point mselection;
        private Vector2[,] mpositions;

        /// <summary>
        /// Buy page cursor; only X changes, between 0 and 1, and Y stays 0.
        /// </summary>
        private Point bselection;
        private Vector2[,] bpositions;

        /// <summary>
        /// Sell page cursor, with the same 0..1 range on X as the buy page.
        /// </summary>
        private Point sselection;
        private Vector2[,] spositions;

        /// <summary>
        /// OI2.Time when the last input was accepted; Update clears locked once more than 8 time
        /// units have passed since then.
        /// </summary>
        private int tlocked;
        private bool locked;

        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="player"></param>
        public Computer(Player player)
            : base(OI2.Game)
        {
            this.player = player;

            // The highlight positions are filled here, so the arrays exist before the component is
            // registered and can first draw.
            InitPositions();

            // The screen starts disabled and invisible; the constructor then adds it to the game's
            // components so XNA calls LoadContent, Update and Draw on it, and Show makes it
            // active.
            Enabled = false;
            Visible = false;
            DrawOrder = 1;

            statistics = new Statistics();

            // Add to components
            OI2.Game.Components.Add(this);
        }

        protected override void LoadContent()
        {
            batch = new SpriteBatch(GraphicsDevice);

            // Each Load takes an asset name relative to the content root; a missing asset throws
            // when content loads.
            gfxcomputer = OI2.Game.Content.Load<Texture2D>("images/computer/screen");
            gfxwinmain = OI2.Game.Content.Load<Texture2D>("images/computer/screen_main");
            gfxwinbuy = OI2.Game.Content.Load<Texture2D>("images/computer/screen_buy");
            gfxwinsell = OI2.Game.Content.Load<Texture2D>("images/computer/screen_sell");
            gfxselection = OI2.Game.Content.Load<Texture2D>("images/computer/cselection");
        }

        /// <summary>
        /// Starts the input cooldown: each handler checks locked first and does nothing until
        /// Update calls Unlock.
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
        /// Draw
        /// </summary>
        /// <param name="time"></param>
        public override void Draw(GameTime time)
        {
            // Immediate sort mode draws sprites in call order, so each later draw sits on top:
            // background, main window, sub-page panel, then the highlight. NonPremultiplied
            // blending suits textures with straight alpha.
            batch.Begin(
               SpriteSortMode.Immediate,
               BlendState.NonPremultiplied,
               SamplerState.LinearClamp,
               DepthStencilState.Default,
               RasterizerState.CullNone,
               null,
               Matrix.CreateScale(1f)
               );

            // Draw computer image
            batch.Draw(gfxcomputer, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);

            // Draw window image
            batch.Draw(gfxwinmain, new Vector2(238, 179), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);

            // The buy and sell panels share the spot (408,271) over the main window, so the main
            // window stays visible around them.
            if (state == ComputerState.Buy)
            {
                batch.Draw(gfxwinbuy, new Vector2(408, 271), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            }
            if (state == ComputerState.Sell)
            {
                batch.Draw(gfxwinsell, new Vector2(408, 271), null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
            }

            // Draw content
            switch (state)
            {
                // The highlight's top-left corner is read from the current page's position table;
                // for example mselection (1,0) draws it at (442,234).
                case ComputerState.Main:
                    batch.Draw(gfxselection, mpositions[mselection.X, mselection.Y], null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    break;
                case ComputerState.Buy:
                    batch.Draw(gfxselection, bpositions[bselection.X, bselection.Y], null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    break;
                case ComputerState.Sell:
                    batch.Draw(gfxselection, spositions[sselection.X, sselection.Y], null, Color.White, 0f, Vector2.Zero, Vector2.One, SpriteEffects.None, 0f);
                    break;
            }

            batch.End();
            base.Draw(time);
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="time"></param>
        public override void Update(GameTime time)
        {
            
            // Example: a lock taken at time 100 ends on the first Update where OI2.Time is 109 or
            // more. XNA skips Update for disabled components, so a lock is only cleared while the
            // screen is enabled.
            if (OI2.Time - tlocked > 8)
            {
                Unlock();
            }

            base.Update(time);
        }

        /// <summary>
        /// JoyLeft
        /// </summary>
        /// <param name="controller">ref Controller</param>
        /// <param name="x">ref float</param>
        /// <param name="y">ref float</param>
        public void JoyLeft(Controller controller, ref float x, ref float y)
        {
            // Horizontal input is checked before vertical, so a diagonal stick only moves
            // sideways. Each accepted move plays a sound and locks, so holding the stick repeats
            // the move once per lock period.
            switch (state)
            {
                case ComputerState.Main:
                    if (!locked)
                    {
                        if (x > Globals.DEAD_ZONE)
                        {
                            // Moving right wraps within the row: row 0 cycles 0, 1, 2, 0 and row 1
                            // cycles 0, 1, 0.
                            if (mselection.Y == 0)
                            {
                                if (mselection.X < 2)
                                {
                                    mselection.X++;
                                }
                                else
                                {
                                    mselection.X = 0;
                                }
                            }
                            else
                            {
                                if (mselection.X < 1)
                                {
                                    mselection.X++;
                                }
                                else
                                {
                                    mselection.X = 0;
                                }
                            }
                            Soundbox.Play("place", 1f, 0f, 0f);
                            Lock();
                        }
                        else if (x < -Globals.DEAD_ZONE)
                        {
                            // Moving left is the mirror image: row 0 goes from 0 to 2 and row 1
                            // from 0 to 1.
                            if (mselection.Y == 0)
                            {
                                if (mselection.X > 0)
                                {
                                    mselection.X--;
                                }
                                else
                                {
                                    mselection.X = 2;
                                }
                            }
                            else
                            {
                                if (mselection.X > 0)
                                {
                                    mselection.X--;
                                }
                                else
                                {
                                    mselection.X = 1;
                                }
                            }
                            Soundbox.Play("place", 1f, 0f, 0f);
                            Lock();
                        }
                        else if (y > Globals.DEAD_ZONE)
                        {
                            // With only two rows, up and down both toggle Y. The move is refused
                            // in column 2, because row 1 has no third entry and mpositions[2,1] is
                            // left unset by InitPositions.
                            if (mselection.X < 2)
                            {
                                if (mselection.Y == 0)
                                {
                                    mselection.Y = 1;
                                }
                                else
                                {
                                    mselection.Y = 0;
                                }
                                Soundbox.Play("place", 1f, 0f, 0f);
                                Lock();
                            }
                        }
                        else if (y < -Globals.DEAD_ZONE)
                        {
                            if (mselection.X < 2)
                            {
                                if (mselection.Y == 0)
                                {
                                    mselection.Y = 1;
                                }
                                else
                                {
                                    mselection.Y = 0;
                                }
                                Soundbox.Play("place", 1f, 0f, 0f);
                                Lock();
                            }
                        }
                    }
                    break;
                case ComputerState.Buy:
                    if (!locked)
                    {
                        // The buy page has two entries, so a push in either direction toggles X
                        // between 0 and 1.
                        if (Math.Abs(x) > Globals.DEAD_ZONE)
                        {
                            if (bselection.X == 0)
                            {
                                bselection.X = 1;
                            }
                            else
                            {
                                bselection.X = 0;
                            }
                            Soundbox.Play("place", 1f, 0f, 0f);
                            Lock();
                        }
                    }
                    break;
                case ComputerState.Sell:
                    if (!locked)
                    {
                        // The sell page uses the same two-entry toggle as the buy page.
                        if (Math.Abs(x) > Globals.DEAD_ZONE)
                        {
                            if (sselection.X == 0)
                            {
                                sselection.X = 1;
                            }
                            else
                            {
                                sselection.X = 0;
                            }
                            Soundbox.Play("place", 1f, 0f, 0f);
                            Lock();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Dpad
        /// </summary>
        /// <param name="controller">ref Controller</param>
        /// <param name="x">ref float</param>
        /// <param name="y">ref float</param>
        public void DPad(Controller controller, ref float x, ref float y)
        {
            // Applies the same navigation rules as JoyLeft, but only exact values of 1 or -1
            // count, so no dead zone test is needed.
            switch (state)
            {
                case ComputerState.Main:
                    if (!locked)
                    {
                        if (x == 1f)
                        {
                            if (mselection.Y == 0)
                            {
                                if (mselection.X < 2)
                                {
                                    mselection.X++;
                                }
                                else
                                {
                                    mselection.X = 0;
                                }
                            }
                            else
                            {
                                if (mselection.X < 1)
                                {
                                    mselection.X++;
                                }
                                else
                                {
                                    mselection.X = 0;
                                }
                            }
                            Soundbox.Play("place", 1f, 0f, 0f);
                            Lock();
                        }
                        else if (x == -1f)
                        {
                            if (mselection.Y == 0)
                            {
                                if (mselection.X > 0)
                                {
                                    mselection.X--;
                                }
                                else
                                {
                                    mselection.X = 2;
                                }
                            }
                            else
                            {
                                if (mselection.X > 0)
                                {
                                    mselection.X--;
                                }
                                else
                                {
                                    mselection.X = 1;
                                }
                            }
                            Soundbox.Play("place", 1f, 0f, 0f);
                            Lock();
                        }
                        else if (y == 1f)
                        {
                            if (mselection.X < 2)
                            {
                                if (mselection.Y == 0)
                                {
                                    mselection.Y = 1;
                                }
                                else
                                {
                                    mselection.Y = 0;
                                }
                                Soundbox.Play("place", 1f, 0f, 0f);
                                Lock();
                            }
                        }
                        else if (y == -1f)
                        {
                            if (mselection.X < 2)
                            {
                                if (mselection.Y == 0)
                                {
                                    mselection.Y = 1;
                                }
                                else
                                {
                                    mselection.Y = 0;
                                }
                                Soundbox.Play("place", 1f, 0f, 0f);
                                Lock();
                            }
                        }
                    }
                    break;
                case ComputerState.Buy:
                    if (!locked)
                    {
                        if (Math.Abs(x) == 1f)
                        {
                            if (bselection.X == 0)
                            {
                                bselection.X = 1;
                            }
                            else
                            {
                                bselection.X = 0;
                            }
                            Soundbox.Play("place", 1f, 0f, 0f);
                            Lock();
                        }
                    }
                    break;
                case ComputerState.Sell:
                    if (!locked)
                    {
                        if (Math.Abs(x) == 1f)
                        {
                            if (sselection.X == 0)
                            {
                                sselection.X = 1;
                            }
                            else
                            {
                                sselection.X = 0;
                            }
                            Soundbox.Play("place", 1f, 0f, 0f);
                            Lock();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// A_R
        /// </summary>
        /// <param name="controller"></param>
        public void A_R(Controller controller)
        {
            // Acts on A release. The sound and the lock at the end run on every unlocked press,
            // even when the selection matches no branch.
            if (!locked)
            {
                switch (state)
                {
                    case ComputerState.Main:
                        // Main page layout: (0,0) opens the buy page and (1,0) the sell page, both
                        // without calling AddDay. (2,0) leads to drilling, (0,1) to statistics and
                        // (1,1) to expertise.
                        if (mselection.X == 0 && mselection.Y == 0)
                        {
                            state = ComputerState.Buy;
                        }
                        else if (mselection.X == 1 && mselection.Y == 0)
                        {
                            state = ComputerState.Sell;
                        }
                        else if (mselection.X == 2 && mselection.Y == 0)
                        {
                            // A true result from AddDay shows the month-over message instead of
                            // the chosen screen. On false, the matching Show method is handed to
                            // the blender as its callback.
                            if (!player.AddDay())
                            {
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowDrillOilfield), null, Globals.BLEND_FACTOR_MEDIUM);
                            }
                            else
                            {
                                ShowMonthOverMessage();
                            }
                        }
                        else if (mselection.X == 0 && mselection.Y == 1)
                        {
                            if (!player.AddDay())
                            {
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowStatistics), null, Globals.BLEND_FACTOR_MEDIUM);
                            }
                            else
                            {
                                ShowMonthOverMessage();
                            }
                        }
                        else if (mselection.X == 1 && mselection.Y == 1)
                        {
                            if (!player.AddDay())
                            {
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowExpertise), null, Globals.BLEND_FACTOR_MEDIUM);
                            }
                            else
                            {
                                ShowMonthOverMessage();
                            }
                        }
                        break;
                    case ComputerState.Buy:
                        // Buy page: X 0 leads to the oilfield purchase map and X 1 to the tank
                        // purchase map, each behind an AddDay check.
                        if (bselection.X == 0)
                        {
                            if (!player.AddDay())
                            {
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowBuyOilfield), null, Globals.BLEND_FACTOR_MEDIUM);
                            }
                            else
                            {
                                ShowMonthOverMessage();
                            }
                        }
                        else if (bselection.X == 1)
                        {
                            if (!player.AddDay())
                            {
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowBuyTanks), null, Globals.BLEND_FACTOR_MEDIUM);
                            }
                            else
                            {
                                ShowMonthOverMessage();
                            }
                        }
                        break;

                    case ComputerState.Sell:
                        // Sell page: X 0 leads to the oilfield sale map and X 1 to the oil sale
                        // map, each behind an AddDay check.
                        if (sselection.X == 0)
                        {
                            if (!player.AddDay())
                            {
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowSellOilfield), null, Globals.BLEND_FACTOR_MEDIUM);
                            }
                            else
                            {
                                ShowMonthOverMessage();
                            }
                        }
                        else if (sselection.X == 1)
                        {
                            if (!player.AddDay())
                            {
                                OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(ShowSellOil), null, Globals.BLEND_FACTOR_MEDIUM);
                            }
                            else
                            {
                                ShowMonthOverMessage();
                            }
                        }
                        break;

                }
                Soundbox.Play("place", 1f, 0f, 0f);
                Lock();
            }
        }

        /// <summary>
        /// Acts on B release. On the main page it blends out to HideToOffice; on a sub-page it
        /// returns to Main and keeps mselection, so the highlight is back on the entry that opened
        /// that page.
        /// </summary>
        public void B_R(Controller controller)
        {
            if (!locked)
            {
                switch (state)
                {
                    case ComputerState.Main:
                        OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness,new Callback(HideToOffice), null, Globals.BLEND_FACTOR_MEDIUM);
                        break;
                    case ComputerState.Buy:
                        state = ComputerState.Main;
                        break;
                    case ComputerState.Sell:
                        state = ComputerState.Main;
                        break;
                }
                Soundbox.Play("place", 1f, 0f, 0f);
                Lock();
            }
        }

        /// <summary>
        /// This and the remaining controller handlers do nothing on the computer screen.
        /// </summary>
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

        #region Toggle functions

        /// <summary>
        /// Each Show method here hides the computer and opens the world map in one mode, passing
        /// the private Show as the return callback. Coming back therefore restores focus without
        /// ResetState, and the page and selection stay as they were left.
        /// </summary>
        private void ShowBuyOilfield()
        {
            Hide();
            Player.Worldmap.Show(MapType.BuyOilfield, player, new Callback(Show));
        }
        private void ShowSellOilfield()
        {
            Hide();
            Player.Worldmap.Show(MapType.SellOilfield, player, new Callback(Show));
        }
        private void ShowDrillOilfield()
        {
            Hide();
            Player.Worldmap.Show(MapType.DrillOilfield, player, new Callback(Show));
        }
        private void ShowExpertise()
        {
            Hide();
            Player.Worldmap.Show(MapType.Expertise, player, new Callback(Show));
        }
        private void ShowBuyTanks()
        {
            Hide();
            Player.Worldmap.Show(MapType.BuyTank, player, new Callback(Show));
        }
        private void ShowSellOil()
        {
            Hide();
            Player.Worldmap.Show(MapType.SellOil, player, new Callback(Show));
        }
        /// <summary>
        /// The statistics screen follows the same pattern, using the instance made in the
        /// constructor.
        /// </summary>
        private void ShowStatistics()
        {
            Hide();
            statistics.Show(player, new Callback(Show));
        }

        /// <summary>
        /// Top-left screen positions for the highlight. The main columns are 146 pixels apart, at x
        /// 296, 442 and 588, and the rows sit at y 234 and 329; entry [2,1] keeps the default zero
        /// vector and navigation never reaches it.
        /// </summary>
        private void InitPositions()
        {
            // main
            mpositions = new Vector2[3, 2];
            mpositions[0, 0] = new Vector2(296, 234);
            mpositions[1, 0] = new Vector2(296 + 146, 234);
            mpositions[2, 0] = new Vector2(296 + 146 + 146, 234);

            mpositions[0, 1] = new Vector2(296, 329);
            mpositions[1, 1] = new Vector2(296 + 146, 329);

            // buy
            bpositions = new Vector2[2, 1];
            // The two buy entries are 152 pixels apart, at x 477 and 629; the sell table uses the
            // same coordinates.
            bpositions[0, 0] = new Vector2(477, 337);
            bpositions[1, 0] = new Vector2(477 + 152, 337);

            // sell
            spositions = new Vector2[2, 1];
            spositions[0, 0] = new Vector2(477, 337);
            spositions[1, 0] = new Vector2(477 + 152, 337);
        }

        /// <summary>
        /// Returns to the main page with every cursor on its first entry.
        /// </summary>
        public void ResetState()
        {
            state = ComputerState.Main;
            mselection = Point.Zero;
            bselection = Point.Zero;
            sselection = Point.Zero;
        }

        /// <summary>
        /// Show
        /// </summary>
        /// <param name="callback">The callback</param>
        public void Show(Callback callback)
        {
            // The callback is stored before the reset and show, because HideToOffice later invokes
            // it without a null check.
            this.callback = callback;
            ResetState();
            Show();
        }

        /// <summary>
        /// Show
        /// </summary>
        private void Show()
        {
            // Set focus
            player.Focus = this;

            // Takes the player's focus before enabling, and leaves state and selections untouched,
            // unlike Show(Callback).
            Enabled = true;
            Visible = true;
        }

        /// <summary>
        /// Hide
        /// </summary>
        private void Hide()
        {
            Enabled = false;
            Visible = false;
        }
        /// <summary>
        /// Requires that Show(Callback) has stored a callback, since this invokes it directly after
        /// hiding.
        /// </summary>
        private void HideToOffice()
        {
            Enabled = false;
            Visible = false;
            callback();
        }

        #endregion

        /// <summary>
        /// Method to shutdown the computer
        /// </summary>
        public void Shutdown()
        {
            // Has the same effect as Hide, but is public and triggers no callback.
            Enabled = false;
            Visible = false;
        }

        #region month control

        private void ShowMonthOverMessage()
        {
            // Passes the player and this screen along with the message; its OKAY button leads to
            // MonthOverResult.
            Messaging.ShowSingle(IconLeft.Stop, IconRight.Company, "SORRY, THE MONTH", "IS OVER.", "", "OKAY", new Callback(MonthOverResult), player, this);
        }
        private void MonthOverResult()
        {
            // Blends with FadeToOffice as the first callback and player.FinishMonth as the second.
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(FadeToOffice), new Callback(player.FinishMonth), Globals.BLEND_FACTOR_MEDIUM);
        }
        private void FadeToOffice()
        {
            // Goes straight to player.Office.Show() instead of the stored callback.
            Hide();
            player.Office.Show();
        }

        #endregion
    }
}
