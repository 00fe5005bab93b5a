/*
 * Drives the office drawer through Host's simulated pad, using stick pushes and button presses, to
 * hire detectives and order sabotage, and calls Player methods directly to run strikes, catches
 * and court rulings. Chance is fixed by swapping the private static random field of Tools for Dice
 * through reflection and putting the old instance back afterwards. The pad helpers must run in
 * order: OpenDrawer from the office, OpenInvestigation from the drawer, FinishMonthByPad from the
 * drawer. Outcomes are read from public state and, through Host.Field, from private lists such as
 * the telephone's direct calls and the newspaper's published events, whose newest entry Last
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using OI2;
using Xunit;
using TheGame = global::OI2.OI2;

namespace OilMagnate.Tests
{
    // The office drawer's investigations and sabotage, and the court that judges a caught saboteur.
    public class DrawerTests
    {
        // loaded dice for Tools.RandomBetween: every roll is its lowest value, except the roll of 1000 that decides in
        // Player.TryToHarm whether a saboteur is caught (a roll below 150 / months catches him, with a detective 650 / months)
        private sealed class Dice : Random
        {
            private readonly int roll;
            public Dice(int roll) { this.roll = roll; }
            /// <summary>
            /// Only the two-argument Next is overridden, so Next() and NextDouble keep the base
            /// behaviour. Example: with roll 400 and a one-month job, 400 is not below 150, so an
            /// unwatched saboteur strikes; it is below 650, so a detective catches him.
            /// </summary>
            public override int Next(int min, int max) { return max == 1000 ? roll : min; }
        }

        private static void WithDice(int roll, Action steps)
        {
            // GetField returns null if Tools has no static non-public field of that name, and the
            // next line then throws. The fair instance is restored in finally, so a failing
            // assertion inside steps leaves no later test on loaded dice.
            FieldInfo random = typeof(Tools).GetField("random", BindingFlags.NonPublic | BindingFlags.Static);
            object fair = random.GetValue(null);
            random.SetValue(null, new Dice(roll));
            try { steps(); }
            finally { random.SetValue(null, fair); }
        }

        /// <summary>
        /// Next's upper bound is exclusive, so 999 is the highest possible roll and clears both
        /// catch thresholds for the one- and two-month jobs used here, while 0 falls below both.
        /// </summary>
        private const int Strikes = 999, Caught = 0;

        // the office's cursor: the stick moves it, one step a push
        private static void Move(Player player, float x, float y, OfficeState expected)
        {
            // The state is checked right after the push, so a wrong expectation fails at that step
            // rather than somewhere later in the sequence.
            Host.Stick(x, y);
            Assert.Equal(expected, player.Office.State);
        }

        private static void OpenDrawer(Player player)
        {
            // A push down from the office's starting cursor is expected to land on the drawer; A
            // then hands focus to it, which is checked before any drawer input is sent.
            Move(player, 0, 1, OfficeState.Drawer);
            Host.Press(Buttons.A);
            Assert.Same(player.Drawer, player.Focus);
        }

        private static Investigation OpenInvestigation(Player player)
        {
            Host.Stick(1, 0);
            Host.Press(Buttons.A);
            // The dialog is held in the drawer's private field; the cast throws if that field
            // holds another type, and the same instance must now have focus.
            Investigation investigation = (Investigation)Host.Field(player.Drawer, "investigation");
            Assert.Same(investigation, player.Focus);
            return investigation;
        }

        // from the drawer: close it, the calendar, "DO YOU REALLY WANT TO FINISH THE MONTH ?" YES
        private static void FinishMonthByPad(Player player, Action yes)
        {
            // B first returns focus from the drawer to the office, where the stick can reach the
            // calendar.
            Host.Press(Buttons.B);
            Assert.Same(player.Office, player.Focus);
            Move(player, 1, 0, OfficeState.Calendar);
            // The A press is held back until the office's private wait counter reaches zero,
            // waiting at most 100 frames.
            Host.Until(() => (int)Host.Field(player.Office, "wait") == 0, 100);
            Host.Press(Buttons.A);
            Host.Stick(0, -1);
            // The final press is left to the caller so that it can run under WithDice, since the
            // month's end and its sabotage rolls happen during that press.
            yes();
        }

        private static T Last<T>(object o, string list)
        {
            // The list is read from a private field by name; the non-empty assertion turns a
            // missing entry into a clear failure instead of an index error.
            List<T> items = (List<T>)Host.Field(o, list);
            Assert.NotEmpty(items);
            return items[items.Count - 1];
        }

        private static List<Oilfield> Buy(Player player, ContinentType continent, int count)
        {
            // Cash of 100,000,000 is set first so that the price never blocks a purchase.
            player.SetCash(100000000);
            List<Oilfield> bought = new List<Oilfield>();
            foreach (Oilfield o in Player.Worldmap.Continents[(int)continent].Oilfields)
            {
                // Fields are taken in the continent's order, skipping null slots and fields
                // another player owns, until count are bought; a field whose BuyOilfield returns
                // false is passed over, and the count assertion fails if too few remain.
                if (o != null && bought.Count < count && (o.Owner == null || o.Owner == Player.Government) && player.BuyOilfield(o))
                {
                    bought.Add(o);
                }
            }
            Assert.Equal(count, bought.Count);
            return bought;
        }

        private static Monthend Monthend()
        {
            return TheGame.Monthend;
        }

        [Fact]
        public void DetectiveIsHiredFromTheDrawerForItsMonthsAndPrice()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                OpenDrawer(player);
                Investigation investigation = OpenInvestigation(player);
                Host.Stick(1, 0); // DET. WALCHEZ & CO.: 2 MTH, $ 400'000
                // The cash is read just before the hiring press, so the difference is exactly the
                // agency's price.
                int cash = player.Cash;
                Host.Press(Buttons.A);

                Assert.True(player.HasDetective);
                Assert.Equal(2, player.DetectiveRuntime);
                Assert.Equal(cash - 400000, player.Cash);
                Assert.False(investigation.Visible);
                Assert.Same(player.Drawer, player.Focus);
            });
        }

        [Fact]
        public void DetectiveIsRefusedWithoutTheMoneyAndWhileOneWorks()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                player.SetCash(150000); // below the cheapest agency's $ 200'000
                OpenDrawer(player);
                OpenInvestigation(player);
                // A on the dialog's first agency fails on funds: no detective is hired, cash is
                // untouched, and the first message line reads NOT ENOUGH FUNDS until the next A
                // dismisses it.
                Host.Press(Buttons.A);
                Assert.False(player.HasDetective);
                Assert.Equal(150000, player.Cash);
                Assert.Equal("NOT ENOUGH FUNDS", Host.Field(typeof(Messaging), "msg1"));
                Host.Press(Buttons.A);
                Assert.Same(player.Drawer, player.Focus);

                player.SetCash(5000000);
                // With focus back on the drawer, this A reopens the dialog and the next one hires
                // the first agency: 5,000,000 less 200,000 leaves 4,800,000.
                Host.Press(Buttons.A);
                Host.Press(Buttons.A); // DET. SMITH & SMITH: 1 MTH, $ 200'000
                Assert.True(player.HasDetective);
                Assert.Equal(4800000, player.Cash);

                Host.Press(Buttons.A);
                Host.Stick(-1, 0); // NUCK CHORRIS INC.: 4 MTH, $ 1'000'000
                Host.Press(Buttons.A);
                // A second hire while one detective works is refused before any charge, and the
                // running contract keeps its single month.
                Assert.Equal("YOU ALREADY HAVE", Host.Field(typeof(Messaging), "msg1"));
                Assert.Equal(4800000, player.Cash);
                Assert.Equal(1, player.DetectiveRuntime);
                Host.Press(Buttons.A);
                Assert.Same(player.Drawer, player.Focus);
            });
        }

        // the CPUs' sabotage runs in their month end (Monthend: CPU_FinishMonth → ExecuteAttacks); the same roll that
        // lets an unwatched saboteur strike gets him caught while the player's detective works, and no longer after
        [Fact]
        public void DetectiveCatchesTheSaboteurTheSameRollLetsStrikeUnwatched()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Player cpu = TheGame.Players[1];
                // Each attack queues a fresh one-month job on the CPU and runs ExecuteAttacks
                // directly, without a month's end, so the dice decide at once.
                Func<SabotageJob> attack = () =>
                {
                    SabotageJob job = new SabotageJob(1, cpu, player, AttackType.Prices, ContinentType.Europe);
                    cpu.SabotageJobs.Add(job);
                    cpu.ExecuteAttacks();
                    return job;
                };

                WithDice(400, () =>
                {
                    SabotageJob unwatched = attack();
                    Assert.Equal(1, unwatched.Succeeded);
                    Assert.Equal(SabotageJobState.Finished, unwatched.State);

                    Assert.True(player.EngageDetective(1, 200000)); // as the investigation dialog hires DET. SMITH & SMITH
                    SabotageJob watched = attack();
                    Assert.Equal(0, watched.Succeeded);
                    Assert.False(watched.Active);
                    // Once caught, the strike does nothing, the job stops and the player receives
                    // a Receiving call.
                    Assert.Equal(CallType.Receiving, Last<TelephoneCall>(player.Telephone, "direct").Type);

                    player.StartMonth(); // the detective's one month is over
                    Assert.False(player.HasDetective);
                    // StartMonth ends the one-month detective, so the threshold falls back to 150
                    // and the same roll of 400 strikes again.
                    Assert.Equal(1, attack().Succeeded);
                });
            });
        }

        // the dialog opens showing "YOU: 1 MONTH / COSTS YOU $ 200'000.": A at once orders just that
        [Fact]
        public void SabotageIsOrderedFromTheDrawerAndRunsAtTheMonthsEnd()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Player victim = TheGame.Players[1];
                OpenDrawer(player);
                // From the drawer, a push up and A open the sabotage dialog, held in the drawer's
                // private field sabotage.
                Host.Stick(0, -1);
                Host.Press(Buttons.A);
                Assert.Same(Host.Field(player.Drawer, "sabotage"), player.Focus);
                int cash = player.Cash;
                Host.Press(Buttons.A); // 1 MONTH
                Host.Press(Buttons.A); // the first opponent
                Host.Stick(1, 0);
                Host.Stick(1, 0);
                Host.Press(Buttons.A); // THE OIL PRICE
                Host.Press(Buttons.A); // ALASKA
                Host.Press(Buttons.A); // CORRECT

                SabotageJob job = Assert.Single(player.SabotageJobs);
                Assert.Equal(1, job.StartDuration);
                Assert.Equal(cash - 200000, player.Cash);
                Assert.Same(victim, job.TargetPlayer);
                Assert.Equal(AttackType.Prices, job.Type);
                Assert.Equal(ContinentType.Alaska, job.Continent);
                Assert.Same(player.Drawer, player.Focus);

                // The YES press runs under Strikes, so the job's month-end roll succeeds: its one
                // month runs down to zero and the victim receives a price-attack call.
                FinishMonthByPad(player, () => WithDice(Strikes, () => Host.Press(Buttons.A)));
                Assert.Equal(0, job.RemainingDuration);
                Assert.Equal(SabotageJobState.Finished, job.State);
                Assert.Equal(1, job.Succeeded);
                Assert.Equal(CallType.PriceAttack, Last<TelephoneCall>(victim.Telephone, "direct").Type);
                // Waiting for the month-end screen lets the sequence that YES started finish
                // inside Host.Run.
                Host.Until(() => Monthend().Enabled, 300);
            });
        }

        [Fact]
        public void SabotageBurnsAFieldDestroysTankCapacityOrCollapsesPriceOrDemand()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Player victim = TheGame.Players[2];
                ContinentType where = ContinentType.NorthAmerica;
                Continent continent = Player.Worldmap.Continents[(int)where];
                // The victim gets one field and a tank so that each attack type has something to
                // hit.
                Oilfield field = Buy(victim, where, 1)[0];
                victim.BuyTank(where, 1, 500000, 1000000, 10000);
                Func<AttackType, SabotageJob> attack = type =>
                {
                    SabotageJob job = new SabotageJob(1, player, victim, type, where);
                    Assert.True(player.MakeSabotage(job));
                    player.ExecuteAttacks();
                    Assert.Equal(1, job.Succeeded);
                    return job;
                };

                WithDice(Strikes, () =>
                {
                    attack(AttackType.Oilfields);
                    Assert.True(field.IsBurning);
                    Assert.Equal(CallType.Burning, Last<TelephoneCall>(victim.Telephone, "direct").Type);
                    Assert.Equal(EventType.OilFieldBurns, Last<GameEvent>(Player.Newspaper, "published").Headline);
                    Assert.Equal(victim.Company, Last<GameEvent>(Player.Newspaper, "published").Company);

                    // Of the tank's 500,000 capacity, the smallest loss of 15 % leaves 500,000 ×
                    // 0.85 = 425,000.
                    attack(AttackType.Tanks);
                    Assert.Equal(425000, victim.GetTankCapacity(where)); // the least a strike destroys: 15 %
                    Assert.Equal(CallType.Catastrophe, Last<TelephoneCall>(victim.Telephone, "direct").Type);
                    Assert.Equal(EventType.TankBurns, Last<GameEvent>(Player.Newspaper, "published").Headline);

                    attack(AttackType.Prices);
                    // Price and demand attacks add a falling fluctuation to the continent's
                    // economy, read from its private pflucts and dflucts lists.
                    Assert.True(Last<Fluctuation>(continent.Economy, "pflucts").Trend < 0);
                    Assert.Equal(CallType.PriceAttack, Last<TelephoneCall>(victim.Telephone, "direct").Type);

                    attack(AttackType.Demands);
                    Assert.True(Last<Fluctuation>(continent.Economy, "dflucts").Trend < 0);
                    Assert.Equal(CallType.DemandAttack, Last<TelephoneCall>(victim.Telephone, "direct").Type);
                });
                // All four attacks struck, so the saboteur's success count is 4.
                Assert.Equal(4, player.SabotageSucceeded);
            });
        }

        // a month that ends with important calls shows them first (Player.FinishMonth's ShowImportantCalls branch):
        // the player's sabotage still runs at that month's end, and only once
        [Fact]
        public void SabotageRunsOnceAtAMonthsEndThatShowsImportantCalls()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Player victim = TheGame.Players[1];
                // A pending Burning call makes the month end show the telephone first.
                player.Telephone.MakeDirectPhoneCall(new TelephoneCall(CallType.Burning, ContinentType.Europe, victim.Company));
                SabotageJob job = new SabotageJob(2, player, victim, AttackType.Demands, ContinentType.Europe);
                Assert.True(player.MakeSabotage(job)); // as the sabotage dialog orders it

                WithDice(Strikes, player.FinishMonth); // as the calendar's YES does
                Assert.Same(player.Telephone, player.Focus);
                // The strike has already happened when the telephone takes focus, before any call
                // is read.
                Assert.Equal(CallType.DemandAttack, Last<TelephoneCall>(victim.Telephone, "direct").Type);
                // Up to five rounds of 100 frames followed by an A click through the calls until
                // the month-end screen is enabled.
                for (int i = 0; i < 5 && !Monthend().Enabled; i++)
                {
                    Host.Frames(100);
                    Host.Press(Buttons.A);
                }
                Host.Until(() => Monthend().Enabled, 300);
                // The two-month job ran down by one month and struck once, so the month end did
                // not run it a second time after the calls.
                Assert.Equal(1, job.RemainingDuration);
                Assert.Equal(1, job.Succeeded);
            });
        }

        // a human saboteur caught at a month's end is judged on the Court screen after the phone: one field goes to the
        // victim, one more for each strike he made goes to the government
        [Fact]
        public void CourtJudgesACaughtPlayerAfterThePhone()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Player victim = TheGame.Players[3];
                List<Oilfield> fields = Buy(player, ContinentType.Russia, 3);
                SabotageJob job = new SabotageJob(2, player, victim, AttackType.Prices, ContinentType.GolfRegion);
                Assert.True(player.MakeSabotage(job));
                // There are two runs: the first, under Strikes, counts one strike; the second,
                // under Caught, stops the job and files a Court call. The fields stay with the
                // player until the court screen.
                WithDice(Strikes, player.ExecuteAttacks);
                WithDice(Caught, player.ExecuteAttacks);
                Assert.False(job.Active);
                Assert.Equal(CallType.Court, Last<TelephoneCall>(player.Telephone, "direct").Type);
                Assert.All(fields, f => Assert.Same(player, f.Owner));

                OpenDrawer(player);
                FinishMonthByPad(player, () => Host.Press(Buttons.A));
                Assert.Same(player.Telephone, player.Focus);
                // A clicks through the phone until the court takes focus, for at most five rounds
                // of 100 frames.
                for (int i = 0; i < 5 && player.Focus != player.Court; i++)
                {
                    Host.Frames(100);
                    Host.Press(Buttons.A);
                }
                Host.Until(() => player.Focus == player.Court && player.Court.Visible, 300);
                Assert.All(fields, f => Assert.Same(player, f.Owner));

                Host.Until(() => (CourtState)Host.Field(player.Court, "state") == CourtState.Finish, 400);
                // The penalty is one field for being caught plus one for the single strike, so of
                // the three fields one goes to the victim, one to the government and one stays.
                Assert.Equal(2, Host.Field(player.Court, "penalty"));
                Assert.Single(fields, f => f.Owner == victim);
                Assert.Single(fields, f => f.Owner == Player.Government);
                Assert.Single(fields, f => f.Owner == player);

                // A closes the court, after which the month end goes on.
                Host.Press(Buttons.A);
                Host.Until(() => Monthend().Enabled, 300);
                Assert.False(player.Court.Visible);
            });
        }

        // a CPU saboteur is judged at once, without a court screen; the victim gets the call
        [Fact]
        public void CourtJudgesACaughtCpuAtOnce()
        {
            Host.Run(() =>
            {
                Player player = Host.NewGame();
                Player cpu = TheGame.Players[2];
                List<Oilfield> fields = Buy(cpu, ContinentType.Australia, 3);
                SabotageJob job = new SabotageJob(2, cpu, player, AttackType.Prices, ContinentType.Indochine);
                cpu.SabotageJobs.Add(job);
                // This is the same strike-then-caught sequence, but for a CPU the fields move
                // during ExecuteAttacks itself, no court is shown, and the player's office keeps
                // focus.
                WithDice(Strikes, cpu.ExecuteAttacks);
                WithDice(Caught, cpu.ExecuteAttacks);

                Assert.False(job.Active);
                Assert.Single(fields, f => f.Owner == player);
                Assert.Single(fields, f => f.Owner == Player.Government);
                Assert.Single(fields, f => f.Owner == cpu);
                Assert.False(cpu.Court.Visible);
                Assert.Same(player.Office, player.Focus);
                Assert.Equal(CallType.Receiving, Last<TelephoneCall>(player.Telephone, "direct").Type);
            });
        }
    }
}
