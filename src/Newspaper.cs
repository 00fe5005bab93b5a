/*
 * Shows a full-screen newspaper that pages through the current round's game events.
 * UpdateNewspaper rebuilds the article list from Economy.GetGameEvents for OI2.Round and puts any
 * articles queued by PublishArticle for that round in front. Show(player, callback) takes the
 * player's focus, returns to the first page and fills the headline, picture cell, page and date
 * strings that Draw renders. Left or right on the stick or D-pad turns pages, with a short input
 * lock after each turn. B release blends out, hides and runs the caller's callback.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace OI2 {
    public class Newspaper : DrawableGameComponent, IControllable {
        SpriteBatch batch;
        Texture2D gfxpaper, gfxpicture, gfxcontrols;
        /// <summary>
        /// Column and row of a 300x200 cell in the picture sheet; Draw multiplies them by the cell
        /// size, so (2, 1) selects the source rectangle starting at x 600, y 200.
        /// </summary>
        Point picturedraw;

        string strheadline, strdate;

        Player player;
        Callback callback;

        /// <summary>
        /// articles is what the pages show and is replaced by each UpdateNewspaper; published holds
        /// articles queued by PublishArticle until the round they carry comes up.
        /// </summary>
        List<GameEvent> articles, published;

        /// <summary>
        /// Zero-based index of the page shown; strpage displays it plus one.
        /// </summary>
        int carticle;
        string strpage;

        /// <summary>
        /// tlocked holds OI2.Time at the last page turn, and locked blocks further stick and D-pad
        /// paging until Update sees that more than 12 time units have passed.
        /// </summary>
        int tlocked;
        bool locked;

        public Newspaper()
            : base(OI2.Game) {
            // Starts hidden and disabled and registers itself with the game's components, so it is
            // drawn and updated only once Show sets Visible and Enabled.
            Visible = false;
            Enabled = false;
            articles = new List<GameEvent>();
            published = new List<GameEvent>();
            DrawOrder = 1;
            OI2.Game.Components.Add(this);
        }
        protected override void LoadContent() {
            batch = new SpriteBatch(GraphicsDevice);
            gfxpaper = OI2.Game.Content.Load<Texture2D>("images/office/newspaper/news_paper");
            gfxpicture = OI2.Game.Content.Load<Texture2D>("images/office/newspaper/news_pictures");
            gfxcontrols = OI2.Game.Content.Load<Texture2D>("images/office/newspaper/news_controls");
        }
        public override void Draw(GameTime time) {
            batch.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(1.0f));
            batch.Draw(gfxpaper, Vector2.Zero, Color.White);
            batch.Draw(gfxcontrols, new Vector2(151, 584), Color.White);
            // Only the cell chosen by picturedraw is cut out of the picture sheet.
            batch.Draw(gfxpicture, new Vector2(808, 374), new Rectangle(picturedraw.X * 300, picturedraw.Y * 200, 300, 200), Color.White);
            batch.DrawString(Fonts.GetFont(24), strheadline, new Vector2(168, 328), Color.Black);
            batch.DrawString(Fonts.GetFont(18), strdate, new Vector2(994, 286), Color.Black);
            // Centres the page string on x 643 by shifting it left by half its measured width.
            batch.DrawString(Fonts.GetFont(18), strpage, new Vector2(643 - Fonts.GetFont(18).MeasureString(strpage).X / 2, 286), Color.Black);
            batch.End();
            base.Draw(time);
        }
        public override void Update(GameTime time) {
            // Releases the paging lock once more than 12 units of OI2.Time have passed since Lock;
            // XNA calls Update only while the component is Enabled, so this runs only while the
            // newspaper is open.
            if ((OI2.Time - tlocked) > 12) Unlock();
            base.Update(time);
        }

        void Lock() {
            tlocked = OI2.Time;
            locked = true;
        }

        void Unlock() {
            locked = false;
        }

        #region IControllable Members

        /// <summary>
        /// A push past the dead zone to the right turns forward and to the left turns back; with
        /// one article or none, nothing turns and no lock is set.
        /// </summary>
        public void JoyLeftX(Controller controller, ref float input) {
            if (!locked) {
                if (input > Globals.DEAD_ZONE) {
                    if (articles.Count > 1) {
                        NextArticle();
                        Lock();
                    }
                } else if (input < -Globals.DEAD_ZONE) {
                    if (articles.Count > 1) {
                        PreviousArticle();
                        Lock();
                    }
                }
            }
        }
        /// <summary>
        /// D-pad counterpart of JoyLeftX: only an x of exactly 1 or -1 turns the page.
        /// </summary>
        public void DPad(Controller controller, ref float x, ref float y) {
            if (!locked) {
                if (x == 1) {
                    if (articles.Count > 1) {
                        NextArticle();
                        Lock();
                    }
                } else if (x == -1) {
                    if (articles.Count > 1) {
                        PreviousArticle();
                        Lock();
                    }
                }
            }
        }
        public void B_R(Controller controller) {
            // Hands Hide to the blender instead of calling it, so the component hides and the
            // caller's callback runs only when the blender calls back.
            OI2.Blender.DoubleBlend(DoubleBlendingType.Brightness, new Callback(Hide), null, Globals.BLEND_FACTOR_MEDIUM);
            Soundbox.Play("newspaper", 1f, 0f, 0f);
        }

        public void JoyLeft(Controller controller, ref float x, ref float y) { }
        public void JoyLeftY(Controller controller, ref float input) { }
        public void JoyRight(Controller controller, ref float x, ref float y) { }
        public void JoyRightX(Controller controller, ref float input) { }
        public void JoyRightY(Controller controller, ref float input) { }
        public void TriggerLeft(Controller controller, ref float input) { }
        public void TriggerRight(Controller controller, ref float input) { }
        public void RB_P(Controller controller) { }
        public void RB_R(Controller controller) { }
        public void LB_P(Controller controller) { }
        public void LB_R(Controller controller) { }
        public void A_R(Controller controller) { }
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

        #endregion

        /// <summary>
        /// A queued article appears only in the first UpdateNewspaper whose OI2.Round equals its
        /// Round.
        /// </summary>
        public void PublishArticle(GameEvent article) {
            published.Add(article);
        }

        public void UpdateNewspaper() {
            // Each match is inserted at index 0, so queued articles come before the economy's
            // events in reverse queue order: A then B queued for this round gives B, A, then the
            // rest. carticle is not reset here; Show does that.
            articles = Economy.GetGameEvents(OI2.Round);
            List<GameEvent> remove = new List<GameEvent>();
            foreach (GameEvent item in published) {
                if (item.Round == OI2.Round) {
                    articles.Insert(0, item);
                    remove.Add(item);
                }
            }
            // Matches are removed in a second loop because removing from published while
            // enumerating it would throw.
            foreach (GameEvent item in remove) published.Remove(item);
        }

        /// <summary>
        /// Wraps at both ends: with three articles, index 2 goes to 0 here and 0 goes to 2 in
        /// PreviousArticle. Both are only reached when there are at least two articles.
        /// </summary>
        void NextArticle() {
            if (carticle < articles.Count - 1) {
                carticle++;
            } else carticle = 0;
            UpdateStrings();
            Soundbox.Play("newspaper", 1f, 0f, 0f);
            WriteHeadline(articles[carticle]);
        }

        void PreviousArticle() {
            if (carticle > 0) {
                carticle--;
            } else carticle = articles.Count - 1;
            UpdateStrings();
            Soundbox.Play("newspaper", 1f, 0f, 0f);
            WriteHeadline(articles[carticle]);
        }

        /// <summary>
        /// Sets strheadline and picturedraw, which Draw reads, from the article's Headline; the
        /// callers here ignore the returned string. A null article or an unlisted type gives the
        /// "NO NEWS TODAY" text and picture cell (3, 2).
        /// </summary>
        string WriteHeadline(GameEvent article) {
            if (article != null) {
                switch (article.Headline) {
                    case EventType.BeginWar:
                        strheadline = "WAR IN " + Strings.Continent2String(article.Continent);
                        picturedraw = new Point(0, 0);
                        return strheadline;
                    case EventType.EndWar:
                        strheadline = "NEGOTIATIONS IN " + Strings.Continent2String(article.Continent) + " SUCCESSFUL";
                        picturedraw = new Point(1, 0);
                        return strheadline;
                    case EventType.OilPriceFall:
                        strheadline = "OIL PRICE COLLAPSES IN " + Strings.Continent2String(article.Continent);
                        picturedraw = new Point(2, 0);
                        return strheadline;
                    case EventType.OilPriceRise:
                        strheadline = "OIL PRICE RISES IN " + Strings.Continent2String(article.Continent);
                        picturedraw = new Point(3, 0);
                        return strheadline;
                    case EventType.OilDemandFall:
                        strheadline = "OIL DEMAND FALLS IN " + Strings.Continent2String(article.Continent);
                        picturedraw = new Point(0, 1);
                        return strheadline;
                    case EventType.OilDemandRise:
                        strheadline = "NEW CAR SALES RISES IN " + Strings.Continent2String(article.Continent);
                        picturedraw = new Point(1, 1);
                        return strheadline;
                    case EventType.CourtSentence:
                        strheadline = Strings.Company2String(article.Company) + " SENTENCED BY COURT";
                        picturedraw = new Point(2, 1);
                        return strheadline;
                    case EventType.TankBurns:
                        strheadline = "TANK CATASTROPHE IN " + Strings.Continent2String(article.Continent) + " SHOCKS WORLD";
                        picturedraw = new Point(3, 1);
                        return strheadline;
                    case EventType.OilRigBurns:
                        strheadline = "OIL RIG BURNS IN " + Strings.Continent2String(article.Continent);
                        picturedraw = new Point(0, 2);
                        return strheadline;
                    case EventType.OilFieldBurns:
                        strheadline = "OILFIELD BURNS IN " + Strings.Continent2String(article.Continent);
                        picturedraw = new Point(1, 2);
                        return strheadline;
                    default:
                        strheadline = "NO NEWS TODAY";
                        picturedraw = new Point(3, 2);
                        return strheadline;
                }
            } else {
                strheadline = "NO NEWS TODAY";
                picturedraw = new Point(3, 2);
                return strheadline;
            }
        }

        /// <summary>
        /// With no articles carticle is 0 after Show, so the page reads "PAGE 1 OF 1"; otherwise
        /// index 1 of 4 articles reads "PAGE 2 OF 4". The date reads the player stored by
        /// Show(player, callback), so this must not run before that call.
        /// </summary>
        void UpdateStrings() {
            if (articles.Count > 0) strpage = "PAGE " + (carticle + 1) + " OF " + (articles.Count);                
            else strpage = "PAGE " + (carticle + 1) + " OF 1";
            strdate = player.Day.ToString() + ". " + Strings.Month2String(player.Month);
        }

        /// <summary>
        /// Stores player and callback first, because the private Show uses the player for focus and
        /// the date string.
        /// </summary>
        public void Show(Player player, Callback callback) {
            this.player = player;
            this.callback = callback;
            Show();
        }

        void Show() {
            // Every opening starts on the first page, whatever was shown last time.
            carticle = 0;
            if (articles.Count > 0) {
                WriteHeadline(articles[0]);
            } else WriteHeadline(null);
            UpdateStrings();
            // Sets this IControllable as the player's focus, making it the target of the input
            // methods above.
            player.Focus = this;
            Enabled = true;
            Visible = true;
            Soundbox.Play("newspaper", 1f, 0f, 0f);
        }
        /// <summary>
        /// Disables and hides before invoking the caller's callback, so the newspaper is already
        /// off screen and no longer updated when that code runs.
        /// </summary>
        void Hide() {
            Enabled = false;
            Visible = false;
            callback.Invoke();
        }
    }
}
