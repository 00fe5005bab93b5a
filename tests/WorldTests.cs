/*
 * Drives a new game only through pad input on the test host, moving the stick and pressing
 * buttons, and checks the world map screens against the player's focus, day, cash and investments
 * and the oilfields' and tank's state. OpenMap walks from the office through the computer menu to
 * a chosen map type, and Owning sets up bought fields and a tank directly. Drill plays the
 * drilling mini-game by reading the driller's position each frame and setting virtual SDL axes.
 * Reach, Msg and Result wait for screens and read the static message lines. Guide's full-version
 * flag and answer delegate are static and are reset after use.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using OI2;
using Xunit;
using TheGame = global::OI2.OI2;

namespace OilMagnate.Tests
{
    // The world from the office: the information map, buying a concession and oilfields, drilling, buying tanks.
    // In the trial only the demo continents (Central America, Europe, Golf Region) open; the jobs run on Europe,
    // the continent the map starts on.
    public class WorldTests
    {
        /// <summary>
        /// The information map opens straight from the office's Worldmap state, one step right, and
        /// costs one day; leaving it costs neither a day nor money.
        /// </summary>
        [Fact]
        public void TheInformationMapShowsAContinentsFieldsForOneDay()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                int day = player.Day, cash = player.Cash;
                Worldmap map = Player.Worldmap;
                Continent russia = map.Continents[(int)ContinentType.Russia];

                Host.Stick(1, 0);
                Assert.Equal(OfficeState.Worldmap, player.Office.State);
                Host.Press(Buttons.A);
                Reach(() => player.Focus == map);
                Assert.Equal(MapType.Information, map.Type);
                Assert.Equal(day + 1, player.Day);

                // the information map is open on every continent, in the trial too
                Host.Stick(1, 0);
                Host.Press(Buttons.A);
                Assert.Same(russia, player.Focus);
                Assert.True(russia.Visible);
                Assert.All(Fields(russia), o => Assert.True(o.Visible));
                // A second A on an open continent keeps the focus there instead of leaving it.
                Host.Press(Buttons.A);
                Assert.Same(russia, player.Focus);

                // B closes the continent and hides every one of its fields again; a second B goes
                // back to the office.
                Host.Press(Buttons.B);
                Assert.Same(map, player.Focus);
                Assert.False(russia.Visible);
                Assert.All(Fields(russia), o => Assert.False(o.Visible));
                Host.Press(Buttons.B);
                Reach(() => player.Focus == player.Office);
                Assert.False(map.Visible);
                // The day is still the one counted on opening, so closing the map takes no day.
                Assert.Equal(day + 1, player.Day);
                Assert.Equal(cash, player.Cash);
            });
        }

        /// <summary>
        /// In the trial, choosing a continent outside the demo set asks through Guide whether to
        /// unlock the full game instead of opening it.
        /// </summary>
        [Fact]
        public void InTheTrialOnlyTheDemoContinentsOpenAndOthersOfferThePurchase()
        {
            Host.Run(() =>
            {
                string[] offered = null;
                try
                {
                    Player player = Host.NewGame();
                    Worldmap map = OpenMap(player, 0, 0);
                    Assert.Equal(MapType.BuyOilfield, map.Type);
                    Continent russia = map.Continents[(int)ContinentType.Russia];
                    Continent europe = map.Continents[(int)ContinentType.Europe];

                    // The delegate records the offered buttons and returns 1, the index of "No.
                    // Just continue.", so the purchase is declined and the map keeps focus.
                    Guide.Answer = buttons => { offered = buttons; return 1; };
                    Host.Stick(1, 0);
                    Host.Press(Buttons.A);
                    Assert.Equal(new[] { "Yes. Unlock the full game.", "No. Just continue." }, offered);
                    Assert.Same(map, player.Focus);
                    Assert.False(russia.Visible);

                    // With the full-version flag set, the same press opens Russia without an
                    // offer; the flag is cleared again before Europe is tried.
                    Guide.SetFullVersion(true);
                    Host.Press(Buttons.A);
                    Assert.Same(russia, player.Focus);
                    Host.Press(Buttons.B);
                    Guide.SetFullVersion(false);

                    offered = null;
                    // Back on Europe, a demo continent, no offer is made: offered stays null after
                    // being reset.
                    Host.Stick(-1, 0);
                    Host.Press(Buttons.A);
                    Assert.Null(offered);
                    Assert.Same(europe, player.Focus);
                }
                finally
                {
                    // Both are static, so they are reset even when an assertion fails, leaving
                    // later tests in the trial with no automatic answer.
                    Guide.SetFullVersion(false);
                    Guide.Answer = null;
                }
            });
        }

        [Fact]
        public void BuyingAConcessionAndAnOilfield()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                int cash = player.Cash, day = player.Day;
                Worldmap map = OpenMap(player, 0, 0);
                Assert.Equal(day + 2, player.Day);
                Continent europe = map.Continents[(int)ContinentType.Europe];
                Host.Press(Buttons.A);
                Assert.Same(europe, player.Focus);

                // Two steps right from the continent's first field select field [2, 0], the one
                // the assertions check.
                Host.Stick(1, 0);
                Host.Stick(1, 0);
                Oilfield field = europe.Oilfields[2, 0];
                // Without a concession, choosing a field first offers the concession for
                // 2,000,000; confirming takes that from cash.
                Host.Press(Buttons.A);
                Assert.Equal("BUY A CONCESSION", Msg(2));
                Host.Press(Buttons.A);
                Assert.True(player.HasConcession(ContinentType.Europe));
                Assert.Equal(cash - 2000000, player.Cash);
                Assert.Equal("ACQUIRED.", Msg(2));
                Host.Press(Buttons.A);
                Assert.Equal("BUY THIS OILFIELD ?", Msg(2));
                // The price is read before confirming; it is then both the cash taken and the
                // whole of Investments, which the new player starts without.
                int price = field.CurrentPrice;
                Host.Press(Buttons.A);
                Assert.Same(player, field.Owner);
                Assert.False(field.IsForSale);
                Assert.Equal(cash - 2000000 - price, player.Cash);
                Assert.Equal(price, player.Investments);
                // The day has not moved since the map opened, so neither purchase takes a day.
                Assert.Equal(day + 2, player.Day);

                // not to drill now
                Assert.Equal("TO DRILL THE", Msg(2));
                // Down then A declines the drilling offer and returns to the continent, leaving
                // the field undrilled.
                Host.Stick(0, -1);
                Host.Press(Buttons.A);
                Assert.Same(europe, player.Focus);
                Assert.False(field.Drilled);
            });
        }

        [Fact]
        public void AFieldOfAnotherPlayerIsBoughtOnlyWhenOfferedAndPaysThatPlayer()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Player cpu = TheGame.Players[1];
                Worldmap map = OpenMap(player, 0, 0);
                Continent europe = map.Continents[(int)ContinentType.Europe];

                // without the money there is no concession
                player.SetCash(1500000);
                Host.Press(Buttons.A);
                Host.Press(Buttons.A);
                Host.Press(Buttons.A);
                Assert.Equal("NOT ENOUGH FUNDS", Msg(1));
                Assert.False(player.HasConcession(ContinentType.Europe));
                Assert.Equal(1500000, player.Cash);
                Host.Press(Buttons.A);

                player.SetCash(5000000);
                // The concession and the CPU's field are set up directly rather than through the
                // screens.
                player.AquireConcession(ContinentType.Europe);
                Oilfield field = europe.Oilfields[0, 5];
                Assert.True(cpu.BuyOilfield(field));
                int cpucash = cpu.Cash, cpuinvestments = cpu.Investments, original = field.OriginalPrice, cash = player.Cash;

                // Choosing a field another player owns and has not advertised shows YOU CANNOT BUY
                // and changes neither the owner nor the cash.
                Host.Stick(0, 1);
                Host.Press(Buttons.A);
                Assert.Equal("YOU CANNOT BUY", Msg(1));
                Host.Press(Buttons.A);
                Assert.Same(cpu, field.Owner);
                Assert.Equal(cash, player.Cash);

                // the CPU offers it the way the sale screen does: a price, then advertised
                field.CurrentPrice = original + 500000;
                cpu.AdvertiseOilfield(field);
                // The price charged is read once the field is advertised.
                int price = field.CurrentPrice;
                Host.Press(Buttons.A);
                Assert.Equal("BUY THIS OILFIELD ?", Msg(2));
                Host.Press(Buttons.A);
                Assert.Same(player, field.Owner);
                Assert.False(field.IsForSale);
                Assert.Equal(cash - price, player.Cash);
                Assert.Equal(price, player.Investments);
                // The seller gets the full sale price in cash, but its Investments fall only by
                // the original price: with an original of 1,000,000, a sale at 1,500,000 adds
                // 1,500,000 to the CPU's cash and removes 1,000,000 from its Investments.
                Assert.Equal(cpucash + price, cpu.Cash);
                Assert.Equal(cpuinvestments - original, cpu.Investments);
                Host.Stick(0, -1);
                Host.Press(Buttons.A);
                Assert.Same(europe, player.Focus);
            });
        }

        [Fact]
        public void DrillingBySpecialistOrByHandMakesTheFieldProduceOil()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Continent europe = Player.Worldmap.Continents[(int)ContinentType.Europe];
                Oilfield mine = europe.Oilfields[0, 0], hired = europe.Oilfields[1, 0];
                Tank tank = Owning(player, mine, hired);

                // Two steps right pick the third top-row entry of the computer menu, and buy = -1
                // skips the Buy submenu, giving the drilling map.
                Worldmap map = OpenMap(player, 2, -1);
                Assert.Equal(MapType.DrillOilfield, map.Type);
                Host.Press(Buttons.A);
                Assert.Same(europe, player.Focus);

                // the specialist: drilled at once for his price, no day passes
                Host.Stick(1, 0);
                Host.Press(Buttons.A);
                Assert.Equal("SPECIALIST ?", Msg(2));
                int price = player.DrillingSpecialistPrice, cash = player.Cash, day = player.Day;
                // Down then A takes the specialist; cash drops by the DrillingSpecialistPrice read
                // just before.
                Host.Stick(0, -1);
                Host.Press(Buttons.A);
                Assert.True(hired.Drilled);
                Assert.Equal(cash - price, player.Cash);
                Assert.Equal(day, player.Day);

                // by hand: the mini-game to success
                Host.Stick(-1, 0);
                // Left returns to field [0, 0]; the first A chooses it and the second takes the
                // option already selected, drilling by hand, which focuses the mini-game.
                Host.Press(Buttons.A);
                Host.Press(Buttons.A);
                Assert.Same(Player.Drilling, player.Focus);
                cash = player.Cash;
                Assert.Equal(DrillingState.Succeeded, Drill(true));
                // Each day of drilling costs 20,000: a result of 3 days moves the day by 3 and
                // takes 60,000.
                int days = Result(player, "SUCCESSFUL");
                Assert.True(mine.Drilled);
                Assert.Equal(day + days, player.Day);
                Assert.Equal(cash - days * 20000, player.Cash);

                // both fields filled the tank on each of those days
                int daily = mine.GetDailyOil(Tools.GetMonthDays(player.Month)) + hired.GetDailyOil(Tools.GetMonthDays(player.Month));
                // A zero daily output would let the tank check pass trivially, so it is ruled out
                // first.
                Assert.True(daily > 0);
                Assert.Equal(days * daily, tank.Content);
                Host.Press(Buttons.A);
                Assert.Same(europe, player.Focus);
            });
        }

        [Fact]
        public void ACrashedDrillingLeavesTheFieldDryAndCostsTheDaysItShows()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Continent europe = Player.Worldmap.Continents[(int)ContinentType.Europe];
                Oilfield field = europe.Oilfields[0, 0];
                Tank tank = Owning(player, field);

                OpenMap(player, 2, -1);
                Host.Press(Buttons.A);
                // The three presses open Europe, choose field [0, 0] and take drilling by hand.
                Host.Press(Buttons.A);
                Host.Press(Buttons.A);
                Assert.Same(Player.Drilling, player.Focus);
                int cash = player.Cash, day = player.Day;
                // Pushing the pointer right without steering ends the game as Failed.
                Assert.Equal(DrillingState.Failed, Drill(false));
                int days = Result(player, "FAILED");
                Assert.False(field.Drilled);
                Assert.Equal(day + days, player.Day);
                // A failed drilling still charges 20,000 for each day shown, and with no drilled
                // field the tank stays empty.
                Assert.Equal(cash - days * 20000, player.Cash);
                Assert.Equal(0, tank.Content);
            });
        }

        [Fact]
        public void BuyingTanksOfAChosenTypeAndQuantity()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                int cash = player.Cash, day = player.Day, investments = player.Investments;
                Tank tank = player.GetTank(ContinentType.Europe);
                // With buy = 1 the Buy submenu's second entry is taken, giving the tank map.
                Worldmap map = OpenMap(player, 0, 1);
                Assert.Equal(MapType.BuyTank, map.Type);
                // The tank screen is looked up before it takes focus so it can be compared;
                // opening it costs a third day.
                BuyTank buytank = Host.Find<BuyTank>();
                Host.Press(Buttons.A);
                Assert.Same(buytank, player.Focus);
                Assert.Equal(day + 3, player.Day);

                // Right picks the tank type priced as Average and two steps up set the quantity to
                // two, so the price is twice the Average price.
                Host.Stick(1, 0);
                Host.Stick(0, 1);
                Host.Stick(0, 1);
                int price = 2 * tank.Prices[(int)TankType.Average];
                Host.Press(Buttons.A);
                Assert.Equal("BUY THE TANKS ?", Msg(2));
                Host.Press(Buttons.A);
                // Confirming returns to the map, not the tank screen, takes no day, and adds the
                // cost to Investments as well as taking it from cash.
                Assert.Same(map, player.Focus);
                Assert.Equal(cash - price, player.Cash);
                Assert.Equal(2000000, tank.Capacity);
                Assert.Equal(2, tank.Amount);
                Assert.Equal(investments + price, player.Investments);
                Assert.Equal(day + 3, player.Day);
            });
        }

        // office -> computer (a day) -> the menu entry at column x of the top row (Buy or Drill), or Buy's entry
        // (0 oilfield, 1 tanks) when buy >= 0 -> the world map (a day), Europe selected
        private static Worldmap OpenMap(Player player, int x, int buy)
        {
            // From the office, right then down reaches the Computer state.
            Host.Stick(1, 0);
            Host.Stick(0, -1);
            Assert.Equal(OfficeState.Computer, player.Office.State);
            Host.Press(Buttons.A);
            Reach(() => player.Focus == player.Computer);
            for (int i = 0; i < x; i++)
            {
                Host.Stick(1, 0);
            }
            Host.Press(Buttons.A);
            if (buy >= 0)
            {
                if (buy == 1)
                {
                    Host.Stick(1, 0);
                }
                Host.Press(Buttons.A);
            }
            // Reach also waits out the screen blend, so the map returned has focus when the
            // caller's input starts.
            Reach(() => player.Focus == Player.Worldmap);
            return Player.Worldmap;
        }

        // fields and a tank bought the way a player buys them (concession first), with the money for it;
        // the month's random dry-outs are taken away so that they cannot stop a field within the test
        private static Tank Owning(Player player, params Oilfield[] fields)
        {
            // This much cash lets the concession, the fields and the tank be paid; each field
            // purchase must succeed.
            player.SetCash(20000000);
            player.AquireConcession(ContinentType.Europe);
            foreach (Oilfield o in fields)
            {
                Assert.True(player.BuyOilfield(o));
            }
            Tank tank = player.GetTank(ContinentType.Europe);
            // One tank with the Average type's capacity is bought at the price and cost at index
            // 1, so the fields' oil has a tank to go to.
            player.BuyTank(ContinentType.Europe, 1, tank.GetCapacity(TankType.Average), tank.Prices[1], tank.Costs[1]);
            ((List<Point>)Host.Field(player, "dryouts")).Clear();
            return tank;
        }

        // the mini-game as a player plays it: A held starts it and raises the pressure; the stick steers the pointer
        // back to the centre of the hole (steer) or pushes it off to the right
        private static DrillingState Drill(bool steer)
        {
            Drilling drilling = Player.Drilling;
            try
            {
                Host.Hold(Buttons.A, true);
                Host.Frames(2);
                // The driller is read once, after two frames with A held, and its private
                // m_position is read again each frame.
                Driller driller = (Driller)Host.Field(drilling, "driller");
                // The loop stops after 5000 frames; if neither end state has come by then, that
                // state is returned and the caller's assertion fails.
                for (int i = 0; i < 5000 && drilling.State != DrillingState.Succeeded && drilling.State != DrillingState.Failed; i++)
                {
                    Vector2 p = (Vector2)Host.Field(driller, "m_position");
                    // Steering turns the offset from the target point into a deflection clamped to
                    // [-1, 1], full at 8 units: with p.X = 930, x = (934 - 930) / 8 = 0.5; with
                    // p.Y = 295, y = 16 / 8 = 2, clamped to 1. Without steering x is 1 and y is 0.
                    Axes(steer ? MathHelper.Clamp((934 - p.X) / 8f, -1, 1) : 1, steer ? MathHelper.Clamp((p.Y - 279) / 8f, -1, 1) : 0);
                    Host.Frames(1);
                }
            }
            finally
            {
                // Centring the stick and releasing A in finally stops the input from carrying on
                // after the mini-game or after a failure.
                Axes(0, 0);
                Host.Hold(Buttons.A, false);
            }
            return drilling.State;
        }

        // waits for the drilling's result message; returns the days it shows
        private static int Result(Player player, string outcome)
        {
            Reach(() => player.Focus is Messaging);
            Assert.Equal(outcome, Msg(2));
            Assert.Equal("DURATION: ", Msg(3));
            // The sixth line holds the count and the word DAYS separated by a space: "4 DAYS"
            // splits into "4" and "DAYS", and 4 is returned.
            string[] shown = Msg(6).Split(' ');
            Assert.Equal("DAYS", shown[1]);
            return int.Parse(shown[0]);
        }

        private static void Reach(Func<bool> screen)
        {
            // Waits until the condition holds and no blend is running, with a limit of 2000 passed
            // to Host.Until, then runs 12 more frames before the caller's next input.
            Host.Until(() => screen() && !Blender.Blending, 2000);
            Host.Frames(12);
        }

        private static string Msg(int line)
        {
            // Message lines are static fields of Messaging named by number, so Msg(2) reads msg2;
            // the cast needs a string.
            return (string)Host.Field(typeof(Messaging), "msg" + line);
        }

        private static IEnumerable<Oilfield> Fields(Continent continent)
        {
            // foreach over the two-dimensional array visits every element in row-major order,
            // flattening it for Assert.All.
            foreach (Oilfield o in continent.Oilfields)
            {
                yield return o;
            }
        }

        // the left stick of pad one held at (x, y), y up
        private static void Axes(float x, float y)
        {
            // pads is a static IntPtr array on Host, read through Host.Field; index 0 is pad one.
            IntPtr pad = ((IntPtr[])Host.Field(typeof(Host), "pads"))[0];
            // A deflection of 1 becomes 32767 and -1 becomes -32767; y is negated because SDL's
            // vertical axis grows downward, so y = 1 is written as -32767.
            SDL_JoystickSetVirtualAxis(pad, 0, (short)(x * 32767));
            SDL_JoystickSetVirtualAxis(pad, 1, (short)(-y * 32767));
        }

        /// <summary>
        /// SDL2's SDL_JoystickSetVirtualAxis, bound from the Linux shared library, sets one axis of
        /// a virtual joystick to a value in the short range.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")] private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
    }
}
