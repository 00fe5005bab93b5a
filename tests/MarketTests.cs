using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using G = global::OI2;
using TheGame = global::OI2.OI2;
using Player = global::OI2.Player;
using Continent = global::OI2.Continent;
using ContinentType = global::OI2.ContinentType;
using OfficeState = global::OI2.OfficeState;
using Messaging = global::OI2.Messaging;
using Events = System.Collections.Generic.List<global::OI2.GameEvent>;

namespace OilMagnate.Tests
{
    /// <summary>
    /// Works the money screens through the pads and checks both the numbers shown and the numbers
    /// booked. Pixel checks read the back buffer.
    /// </summary>
    public class MarketTests
    {
        [Fact]
        public void SellOilShowsTheMarketAndPaysQuantityTimesPriceOnceAMonth()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Continent europe = Player.Worldmap.Continents[(int)ContinentType.Europe];
                FillTank(player, ContinentType.Europe, 300000);

                OpenSellOil(player);
                G.SellOil screen = (G.SellOil)Host.Field(typeof(G.Worldmap), "selloil");
                Assert.Same(screen, player.Focus);
                int price = europe.Economy.CurrentPrice;
                Assert.Equal(price.ToString(), Host.Field(screen, "strprice"));
                Assert.Equal(G.Strings.Barrel2StringF(europe.Economy.CurrentDemand), Host.Field(screen, "strdemand"));
                Assert.Equal("BRL 300'000", Host.Field(screen, "strstock"));
                Color[] frame = Frame();
                Assert.True(Count(frame, new Rectangle(440, 180, 520, 200), c => c.R > 120 && c.G < 90 && c.B < 90) > 200);
                Assert.True(Count(frame, new Rectangle(440, 180, 520, 200), c => c.B > 150 && c.R < 120) > 200);

                // three pushes up choose 60'000 barrels; A sells them (the plain sale: the game's dice say no pipeline)
                for (int i = 0; i < 3; i++) Host.Stick(0, 1);
                // Each push adds 20'000 barrels, so three give 60'000.
                Assert.Equal("BRL 60'000", Host.Field(screen, "strquantity"));
                int cash = player.Cash;
                // Dice seeds the game's generator so that this sale skips the pipeline.
                Dice(false, () => Host.Press(Buttons.A));
                Assert.Equal("OIL SOLD", Message("msg1"));
                // The sale pays at once, 60'000 × price, and leaves 300'000 − 60'000 = 240'000 in
                // the tank.
                Assert.Equal(cash + 60000 * price, player.Cash);
                Assert.Equal(240000, player.GetTankContent(ContinentType.Europe));
                // One sale closes this continent's market for the month.
                Assert.False(player.IsMarketOpen(ContinentType.Europe));

                // OKAY returns to the world map; the market stays closed for the month
                Host.Press(Buttons.A);
                Assert.Same(Player.Worldmap, player.Focus);
                Host.Press(Buttons.A);
                Assert.Same(screen, player.Focus);
                // A second sale in the same month is refused and leaves the tank as it was.
                Host.Press(Buttons.A);
                Assert.Equal("YOU CANNOT SELL", Message("msg1"));
                Assert.Equal(240000, player.GetTankContent(ContinentType.Europe));
                Host.Press(Buttons.A);
                Assert.Same(Player.Worldmap, player.Focus);
            });
        }

        [Fact]
        public void OneSaleInFourRunsThePipelineWhoseWinSellsAndWhoseLossClosesTheMarket()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                FillTank(player, ContinentType.Europe, 300000);
                FillTank(player, ContinentType.GolfRegion, 300000);
                int price = Player.Worldmap.Continents[(int)ContinentType.Europe].Economy.CurrentPrice;

                // Europe: the dice call the pipeline workers; the player lays the pipe to the far corner before the CPU
                OpenSellOil(player);
                // One push: 20'000 barrels.
                Host.Stick(0, 1);
                int cash = player.Cash, day = player.Day;
                Dice(true, () => Host.Press(Buttons.A));
                Assert.Equal("PIPELINE WORKERS", Message("msg1"));
                // Nothing is paid until the pipeline is decided.
                Assert.Equal(cash, player.Cash);
                Host.Press(Buttons.A);
                G.Pipeline pipeline = Player.Pipeline;
                Settle(() => player.Focus == pipeline);
                // The obstacles are read from the running pipeline, so the path fits this game's
                // board.
                foreach (Buttons b in PipeTo((bool[,])Host.Field(pipeline, "obstacles"))) Host.Press(b);
                Host.Frames(2);
                Assert.True((bool)Host.Field(pipeline, "result"));
                Settle(() => player.Focus is Messaging, 900);
                Assert.Equal("OIL SOLD", Message("msg1"));
                // The win pays 20'000 × price less 25'000. It leaves 300'000 − 20'000 = 280'000
                // and costs two days.
                Assert.Equal(cash + 20000 * price - 25000, player.Cash);
                Assert.Equal(280000, player.GetTankContent(ContinentType.Europe));
                Assert.Equal(day + 2, player.Day);
                Assert.False(player.IsMarketOpen(ContinentType.Europe));
                Host.Press(Buttons.A);
                Assert.Same(Player.Worldmap, player.Focus);

                // the Gulf region: the player starts the pipe but lays no more, and the CPU finishes first
                Host.Stick(0, -1);
                Host.Press(Buttons.A);
                Host.Stick(0, 1);
                cash = player.Cash;
                day = player.Day;
                Dice(true, () => Host.Press(Buttons.A));
                Host.Press(Buttons.A);
                Settle(() => player.Focus == pipeline);
                // X only sets the first direction and no pipe follows, so the CPU finishes first.
                Host.Press(Buttons.X);
                Settle(() => player.Focus is Messaging, 1500);
                Assert.False((bool)Host.Field(pipeline, "result"));
                Assert.Equal(6, ((Point)Host.Field(pipeline, "progress")).Y);
                Assert.Equal("OIL SALES", Message("msg1"));
                // The loss charges 15'000, sells nothing and costs one day, yet the market still
                // closes.
                Assert.Equal(cash - 15000, player.Cash);
                Assert.Equal(300000, player.GetTankContent(ContinentType.GolfRegion));
                Assert.Equal(day + 1, player.Day);
                Assert.False(player.IsMarketOpen(ContinentType.GolfRegion));
                Host.Press(Buttons.A);
                Assert.Same(Player.Worldmap, player.Focus);
            });
        }

        [Fact]
        public void StatisticsDrawsTheShareCashAndInvestmentLinesOfEveryCompany()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                FinishMonth(player);
                FinishMonth(player);

                OpenComputer(player);
                Host.Stick(0, -1);
                Host.Press(Buttons.A);
                Settle(() => player.Focus is G.Statistics);
                G.Statistics statistics = (G.Statistics)player.Focus;

                // the months run left to right (x 200, 280, 360); the first two months are equal for everyone, and the
                // last drawn company (TransOil, red) lies on top there: at the bottom for shares and investments (none
                // yet), at the top for cash (everyone's 5 millions); in the last month the human's cash (green) stays
                // on top, while the CPUs' fell below it by what they spent
                Rectangle bottom = new Rectangle(205, 560, 70, 20), top = new Rectangle(205, 200, 70, 20);
                Color[] frame = Frame();
                // The chart opens on shares; the first push right shows cash, the second
                // investments.
                Assert.True(Count(frame, bottom, Red) > 50 && Count(frame, top, Red) == 0);
                Host.Stick(1, 0);
                frame = Frame();
                Assert.True(Count(frame, top, Red) > 50 && Count(frame, bottom, Red) == 0);
                Assert.True(Count(frame, new Rectangle(290, 200, 60, 20), c => c.R < 60 && c.G > 100 && c.B < 60) > 50);
                Host.Stick(1, 0);
                frame = Frame();
                Assert.True(Count(frame, bottom, Red) > 50 && Count(frame, top, Red) == 0);
                Assert.Equal(G.StatisticsState.Investments, Host.Field(statistics, "state"));

                Host.Press(Buttons.B);
                Settle(() => player.Focus == player.Computer);
                Assert.True(player.Computer.Visible && !statistics.Visible);
                // With the chart gone, no red is left in DevLine.ChartArea.
                Assert.Equal(0, Count(Frame(), G.DevLine.ChartArea, Red));
            });
        }

        [Fact]
        public void SellOilfieldListsTheFieldAtTheAskedPriceForAnotherPlayerAndTheListingCanBeCancelled()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Player buyer = TheGame.Players[1];
                Continent europe = Player.Worldmap.Continents[(int)ContinentType.Europe];
                G.Oilfield field = europe.Oilfields[0, 0];
                player.SetCash(10000000);
                // BuyOilfield runs only if AquireConcession succeeded, because of &&.
                Assert.True(player.AquireConcession(ContinentType.Europe) && player.BuyOilfield(field));
                int value = field.OriginalPrice;

                // computer -> Sell -> Oilfield -> Europe -> the field: four pushes right ask $ 100'000 more; A lists it
                OpenComputer(player);
                Host.Stick(1, 0);
                Host.Press(Buttons.A);
                Host.Press(Buttons.A);
                Settle(() => player.Focus == Player.Worldmap);
                Host.Press(Buttons.A);
                Assert.Same(europe, player.Focus);
                Host.Press(Buttons.A);
                Assert.IsType<G.SellOilfield>(player.Focus);
                object seller = player.Focus;
                Assert.Equal("# " + field.ID, Host.Field(seller, "strid"));
                Assert.Equal(G.Strings.Cash2StringF(value), Host.Field(seller, "strmarket"));
                // Each push right asks $ 25'000 more, so four give 100'000.
                for (int i = 0; i < 4; i++) Host.Stick(1, 0);
                Assert.Equal(G.Strings.Cash2StringF(value + 100000), Host.Field(seller, "strsales"));
                Host.Press(Buttons.A);
                Assert.Same(europe, player.Focus);
                Assert.True(field.IsForSale);
                Assert.Equal(value + 100000, field.CurrentPrice);

                // A on the listed field asks to cancel the sale: YES takes it off the market
                Host.Press(Buttons.A);
                Assert.Equal("CANCEL THE SALES", Message("msg2"));
                // A confirms: the listing goes and the player keeps the field.
                Host.Press(Buttons.A);
                Assert.Same(europe, player.Focus);
                Assert.False(field.IsForSale);
                Assert.Same(player, field.Owner);

                // listed again, another player buys it (the call its Buy Oilfield screen makes) at the asked price
                Host.Press(Buttons.A);
                Host.Press(Buttons.A);
                Assert.True(field.IsForSale);
                int cash = player.Cash, buyercash = buyer.Cash;
                // Called directly, as the buyer's Buy Oilfield screen calls it.
                Assert.True(buyer.BuyOilfield(field));
                Assert.Same(buyer, field.Owner);
                Assert.False(field.IsForSale);
                // The seller gets the asked price, value + 100'000, and the buyer pays the same.
                Assert.Equal(cash + value + 100000, player.Cash);
                Assert.Equal(buyercash - value - 100000, buyer.Cash);
                // Once sold, the field no longer counts in the seller's investments.
                Assert.Equal(0, player.Investments);
            });
        }

        [Fact]
        public void ExpertiseCostsOnlyTheFirstTimeShowsTheFieldAndMarksIt()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Continent europe = Player.Worldmap.Continents[(int)ContinentType.Europe];
                G.Oilfield field = europe.Oilfields[0, 0];

                // computer -> Expertise -> Europe -> the first field; the first look costs the expertise
                OpenComputer(player);
                Host.Stick(1, 0);
                Host.Stick(0, -1);
                Host.Press(Buttons.A);
                Settle(() => player.Focus == Player.Worldmap);
                Host.Press(Buttons.A);
                Assert.Same(europe, player.Focus);
                int cash = player.Cash, day = player.Day;
                // A on a field without an expertise asks first.
                Host.Press(Buttons.A);
                Assert.Equal("AN EXPERTISE ?", Message("msg2"));
                Host.Press(Buttons.A);
                G.Expertise sheet = G.Worldmap.Expertise;
                Assert.Same(sheet, player.Focus);
                // The first look costs ExpertiseCosts and two days.
                Assert.Equal(cash - field.ExpertiseCosts, player.Cash);
                Assert.Equal(day + 2, player.Day);
                Assert.Equal(new object[] { "EXPERTISE #" + field.ID, "EUROPE", "NONE", "FOR SALE", G.Strings.Cash2StringF(field.CurrentPrice), G.Strings.Cash2StringF(field.Costs), G.Strings.Barrel2StringF(field.TheoreticOutput), "NO DAMAGE" },
                    new[] { "strid", "strregion", "strowner", "strstatus", "strprice", "strcosts", "strprofit", "strdamage" }.Select(f => Host.Field(sheet, f)));

                // Y marks the field fine; the next look is free, and A marks it great
                Host.Press(Buttons.Y);
                Assert.Same(europe, player.Focus);
                Assert.True(field.ExpertiseAquired);
                // marking is indexed by player ID, so each player's marks are kept apart.
                Assert.Equal(G.MarkingType.Fine, ((G.MarkingType[])Host.Field(field, "marking"))[player.ID]);
                cash = player.Cash;
                Host.Press(Buttons.A);
                Assert.Same(sheet, player.Focus);
                // Once ExpertiseAquired is set, looking again costs nothing.
                Assert.Equal(cash, player.Cash);
                Host.Press(Buttons.A);
                Assert.Same(europe, player.Focus);
                Assert.Equal(G.MarkingType.Great, ((G.MarkingType[])Host.Field(field, "marking"))[player.ID]);
            });
        }

        [Fact]
        public void NewspaperPagesThroughTheMonthsWorldEventsAndSabotageNews()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                // two sabotage reports for next month's paper, as a successful attack files them (Player.TryToHarm)
                Player.Newspaper.PublishArticle(new G.GameEvent(G.EventType.OilFieldBurns, ContinentType.Europe, G.Company.Explora, TheGame.Round + 1, 1));
                Player.Newspaper.PublishArticle(new G.GameEvent(G.EventType.TankBurns, ContinentType.Russia, G.Company.InterOil, TheGame.Round + 1, 1));
                FinishMonth(player);
                // Read after the month end. The page count is this round's world events plus the
                // two reports.
                int pages = G.Economy.GetGameEvents(TheGame.Round).Count + 2;

                GoTo(player, OfficeState.Newspaper);
                Host.Press(Buttons.A);
                G.Newspaper paper = Player.Newspaper;
                Settle(() => player.Focus == paper);
                Assert.Equal("TANK CATASTROPHE IN RUSSIA SHOCKS WORLD", Host.Field(paper, "strheadline"));
                Assert.Equal("PAGE 1 OF " + pages, Host.Field(paper, "strpage"));
                Assert.Equal(player.Day + ". FEBRUARY", Host.Field(paper, "strdate"));
                Host.Stick(1, 0);
                Assert.Equal("OILFIELD BURNS IN EUROPE", Host.Field(paper, "strheadline"));
                Assert.Equal("PAGE 2 OF " + pages, Host.Field(paper, "strpage"));
                // Paging wraps. From page 2, left gives page 1, and left again gives the last
                // page.
                Host.Stick(-1, 0);
                Host.Stick(-1, 0);
                Assert.Equal("PAGE " + pages + " OF " + pages, Host.Field(paper, "strpage"));
                Host.Press(Buttons.B);
                Settle(() => player.Focus == player.Office);
                Assert.False(paper.Visible);
            });
        }

        // each event that Economy plans for the year moves the price or demand of its continent the announced way from its
        // round on, and each month's paper (the month end's NewRound) announces just the events of its round
        [Fact]
        public void WorldEventsArePlannedIntoTheirContinentsEconomyAndAnnouncedInTheirRound()
        {
            Host.Run(() =>
            {
                // a game whose plan has events in the year's last round too (seeded: the plan is random)
                Events plans = null;
                // Tries seeds 0, 1, 2 and so on, keeping the first game whose plan has an event in
                // round 12, so the rounds checked below run through to the last.
                for (int seed = 0; plans == null || !plans.Any(e => e.Round == 12); seed++)
                {
                    Seeded(seed, () => Host.NewGame());
                    // ToList copies the calendar, so later changes to that list leave plans as
                    // first planned.
                    plans = ((Events)Host.Field(typeof(G.Economy), "calendar")).ToList();
                }

                foreach (G.GameEvent e in plans)
                {
                    G.Economy economy = Player.Worldmap.Continents[(int)e.Continent].Economy;
                    int price = 0, demand = 0;
                    switch (e.Type)
                    {
                        case G.EventType.OilPriceFall: price = -1; break;
                        case G.EventType.OilPriceRise: price = 1; break;
                        case G.EventType.OilDemandFall: demand = -1; break;
                        case G.EventType.OilDemandRise: demand = 1; break;
                        // A war lowers the price and raises demand. Any other type moves neither
                        // and is not checked.
                        case G.EventType.BeginWar: price = -1; demand = 1; break;
                    }
                    Assert.True(price == 0 || Planned(economy, "pflucts", e.Round, price));
                    Assert.True(demand == 0 || Planned(economy, "dflucts", e.Round, demand));
                }

                // NewRound is called directly, without month ends, once for each of the twelve
                // rounds.
                for (int round = 1; round <= 12; round++)
                {
                    TheGame.NewRound();
                    Events news = (Events)Host.Field(Player.Newspaper, "articles");
                    // Both sides are sorted by hash code, so only which events appear counts, not
                    // the paper's order.
                    Assert.Equal(plans.Where(e => e.Round == round).OrderBy(e => e.GetHashCode()), news.OrderBy(e => e.GetHashCode()));
                }
            });
        }

        // whether the economy holds a fluctuation from the round on with the trend's sign
        private static bool Planned(G.Economy economy, string list, int round, int sign)
        {
            // A zero Trend has sign 0 and never matches a rise or a fall.
            return ((List<G.Fluctuation>)Host.Field(economy, list)).Any(f => f.StartRound == round && Math.Sign(f.Trend) == sign);
        }

        // the office calendar ends the month; the month end runs and A on it leads to the office of the next month
        private static void FinishMonth(Player player)
        {
            // Month is read first so the assertion proves exactly one month passed.
            int month = player.Month;
            GoTo(player, OfficeState.Calendar);
            Host.Press(Buttons.A);
            Host.Stick(0, -1);
            Host.Press(Buttons.A);
            G.Monthend monthend = TheGame.Monthend;
            Settle(() => monthend.Visible && (int)Host.Field(monthend, "twait") == 0, 3000);
            Host.Press(Buttons.A);
            Settle(() => player.Focus == player.Office);
            Assert.Equal(month + 1, player.Month);
        }

        // the buttons that lay the shortest pipe from the start corner (8, 7) round the obstacles to the goal corner (0, 0):
        // X or Y choose the first direction, then A, B, X, Y lay a pipe down, right, left, up
        private static Buttons[] PipeTo(bool[,] obstacles)
        {
            // steps[d] and buttons[d] pair up: up is Y, down is A, left is X, right is B.
            Point[] steps = { new Point(0, -1), new Point(0, 1), new Point(-1, 0), new Point(1, 0) };
            Buttons[] buttons = { Buttons.Y, Buttons.A, Buttons.X, Buttons.B };
            // The start maps to 4, meaning no direction, which stops the walk back.
            Dictionary<Point, int> from = new Dictionary<Point, int> { { new Point(8, 7), 4 } };
            Queue<Point> queue = new Queue<Point>(from.Keys);
            while (queue.Count > 0)
            {
                Point p = queue.Dequeue();
                foreach (int d in Enumerable.Range(0, 4))
                {
                    Point n = new Point(p.X + steps[d].X, p.Y + steps[d].Y);
                    // Stays on the 9 × 8 board and skips obstacles and the other two corners. The
                    // search is breadth first, so each square is first reached by a shortest
                    // route.
                    if (n.X >= 0 && n.X <= 8 && n.Y >= 0 && n.Y <= 7 && !from.ContainsKey(n) && !obstacles[n.X, n.Y] && n != new Point(0, 7) && n != new Point(8, 0))
                    {
                        from[n] = d;
                        queue.Enqueue(n);
                    }
                }
            }
            List<Buttons> path = new List<Buttons>();
            // Walks back from (0, 0) along the step that reached each square. An unreachable goal
            // has no entry, and the lookup throws. With no obstacles the path is 15 buttons: 8
            // left and 7 up.
            for (Point p = Point.Zero; from[p] < 4; p = new Point(p.X - steps[from[p]].X, p.Y - steps[from[p]].Y))
            {
                // Inserted at the front so the buttons run from start to goal.
                path.Insert(0, buttons[from[p]]);
            }
            return path.ToArray();
        }

        // runs the steps on the game's random numbers from a seed, then gives the game its own generator back
        private static void Seeded(int seed, Action steps)
        {
            // Tools keeps its generator in a private static field named random. Any other name
            // leaves field null.
            FieldInfo field = typeof(G.Tools).GetField("random", BindingFlags.NonPublic | BindingFlags.Static);
            object random = field.GetValue(null);
            field.SetValue(null, new Random(seed));
            // Restored in finally so a failing step still gives the game its own generator back.
            try { steps(); }
            finally { field.SetValue(null, random); }
        }

        // SellOil's "one in four" is the game's next random number between 0 and 3 being 0: seed it to come out as asked
        private static void Dice(bool pipeline, Action steps)
        {
            // Takes the first seed in 0 to 99 whose first Next(0, 4) is 0 exactly when a pipeline
            // is wanted. This holds only if that draw is the game's next one.
            Seeded(Enumerable.Range(0, 100).First(s => (new Random(s).Next(0, 4) == 0) == pipeline), steps);
        }

        private static int Count(Color[] frame, Rectangle area, Func<Color, bool> match)
        {
            // Rows are taken as 1280 pixels apart, so the back buffer must be that wide and the
            // area must lie inside it.
            return Enumerable.Range(area.Top, area.Height).Sum(y => Enumerable.Range(area.Left, area.Width).Count(x => match(frame[y * 1280 + x])));
        }

        // a tank in the continent, bought as the Buy Tanks screen buys it, filled as the days reap the oil of a field
        private static void FillTank(Player player, ContinentType continent, int barrels)
        {
            G.Tank tank = player.GetTank(continent);
            // Index 1 of Prices and Costs goes with the Average capacity.
            player.BuyTank(continent, 1, tank.GetCapacity(G.TankType.Average), tank.Prices[1], tank.Costs[1]);
            // AddOil puts the barrels in at once, without waiting for days to pass.
            tank.AddOil(barrels);
        }

        // office -> computer -> Sell -> Oil -> the world map's selected continent (Europe in a new game)
        private static void OpenSellOil(Player player)
        {
            OpenComputer(player);
            Host.Stick(1, 0);
            Host.Press(Buttons.A);
            Host.Stick(1, 0);
            Host.Press(Buttons.A);
            Settle(() => player.Focus == Player.Worldmap);
            // Europe is the selected continent in a new game, so A opens its market.
            Host.Press(Buttons.A);
        }

        private static void OpenComputer(Player player)
        {
            GoTo(player, OfficeState.Computer);
            Host.Press(Buttons.A);
            Settle(() => player.Focus == player.Computer);
        }

        // moves the office's selection with the stick: right from the briefcase column, then down the right column
        private static void GoTo(Player player, OfficeState target)
        {
            // Starts only once the office's wait is 0, which the pushes below assume.
            Host.Until(() => (int)Host.Field(player.Office, "wait") == 0, 100);
            if (target == OfficeState.Calendar)
            {
                // The calendar lies left of the newspaper, so it is reached through it.
                GoTo(player, OfficeState.Newspaper);
                Host.Stick(-1, 0);
                Assert.Equal(target, player.Office.State);
                return;
            }
            // Relies on the enum order: states before Worldmap are in the briefcase column.
            if (player.Office.State < OfficeState.Worldmap)
            {
                Host.Stick(1, 0);
            }
            // At most three pushes down; a target further away fails the assertion.
            for (int i = 0; i < 3 && player.Office.State != target; i++)
            {
                Host.Stick(0, -1);
            }
            Assert.Equal(target, player.Office.State);
        }

        private static object Message(string line) { return Host.Field(typeof(Messaging), line); }

        // waits for the game to get there with no fade running (the pads are not read during fades)
        private static void Settle(Func<bool> reached, int frames = 300)
        {
            // frames caps the wait and defaults to 300.
            Host.Until(() => reached() && !G.Blender.Blending, frames);
        }

        private static bool Red(Color c) { return c.R > 200 && c.G < 60 && c.B < 60; }

        // the next frame the game draws, on a cleared screen (the blank stand-in art covers nothing that an earlier frame left)
        private static Color[] Frame()
        {
            // Cleared first so that pixels left by an earlier frame are not counted.
            Host.Game.GraphicsDevice.Clear(Color.Black);
            Host.Frames(1);
            GraphicsDevice device = Host.Game.GraphicsDevice;
            // The array covers the whole back buffer, width times height.
            Color[] pixels = new Color[device.PresentationParameters.BackBufferWidth * device.PresentationParameters.BackBufferHeight];
            device.GetBackBufferData(pixels);
            return pixels;
        }
    }
}
