/*
 * Drives whole games through Host to test the office telephone, supply contract forms, month
 * starts and the drawer's balance sheet. Each test makes a fresh game with Host.NewGame, and xUnit
 * builds a new PhoneTests instance per test, so the fields start fresh each time. The helpers
 * share state through the fields: MonthStart reads player, tank, signed, aborted and rejected, and
 * ReadPhone decides sign or reject by comparing each form's contract with signed and aborted. Go
 * moves the office selection, PressInOffice presses only once the office is ready, Listen collects
 * each telephone message, and ReadPhone combines Listen with answering every form that follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;
using TheGame = global::OI2.OI2;
using Player = global::OI2.Player;
using Contract = global::OI2.Contract;
using ContinentType = global::OI2.ContinentType;
using ContractDuration = global::OI2.ContractDuration;
using State = global::OI2.DeliveryContractState;
using CallType = global::OI2.CallType;
using TelephoneCall = global::OI2.TelephoneCall;
using OfficeState = global::OI2.OfficeState;
using Strings = global::OI2.Strings;

namespace OilMagnate.Tests
{
    public class PhoneTests
    {
        /// <summary>
        /// the current game's player; each test assigns it before calling any helper that reads it
        /// </summary>
        private Player player;
        /// <summary>
        /// both are answered with X on their forms; in the first test aborted lies on another
        /// continent, where no tank is bought, so a month start aborts it
        /// </summary>
        private Contract signed, aborted;
        /// <summary>
        /// offers the first test expects to be answered with B; MonthStart checks after every month
        /// start that none of them has turned Active
        /// </summary>
        private List<Contract> rejected;
        /// <summary>
        /// the signed contract's tank, set only by the first test; MonthStart compares its content
        /// before and after each month start
        /// </summary>
        private global::OI2.Tank tank;
        /// <summary>
        /// deliveries counts the month starts that took exactly one SupplyRate from the tank;
        /// earned sums the cash change over every MonthStart
        /// </summary>
        private int deliveries, earned;
        /// <summary>
        /// fullway stays true until the first month start after signing has gone through the
        /// calendar and month end screen; penaltyheard records that the penalty message was played
        /// </summary>
        private bool fullway = true, penaltyheard;
        /// <summary>
        /// every contract shown on a form, appended by ReadPhone in the order the forms appeared
        /// </summary>
        private readonly List<Contract> forms = new List<Contract>();

        // offers ring on their day, the player reads them on the office telephone and signs one (X) and rejects
        // the others (B) on the form; month starts deliver from the tank and pay for exactly the contract's months;
        // a signed offer whose tank is empty is aborted with its penalty and a penalty call
        [Fact]
        public void OffersRingOnTheirDaySignedOnesDeliverForTheirMonthsAndAnEmptyTankAbortsWithPenalty()
        {
            Host.Run(() =>
            {
                List<Contract> contracts = null;
                int end = 0;
                // up to ten games are tried until one has an offer that can take the aborted role
                for (int i = 0; i < 10 && aborted == null; i++)
                {
                    player = Host.NewGame();
                    contracts = (List<Contract>)Host.Field(player, "contracts");
                    // signed is the contract whose deliveries end first, e.g. offered in month 5
                    // for 6 months gives 11, the smallest such sum
                    signed = contracts.OrderBy(c => c.ShowTime.Y + Months(c)).First();
                    // for that example end is 12: deliveries come at month starts 6 to 11, and the
                    // loop below runs up to month 12 so the expiry is seen
                    end = signed.ShowTime.Y + Months(signed) + 1;
                    // another continent keeps it away from the bought tank, and an offer month
                    // before end lets its abort happen within the run
                    aborted = contracts.Where(c => c != signed && c.Continent != signed.Continent && c.ShowTime.Y < end).OrderBy(c => c.ShowTime.Y).FirstOrDefault();
                }
                Assert.NotNull(aborted);
                // all offers ringing before end, ordered as they ring: by month, then by day
                List<Contract> offers = contracts.Where(c => c.ShowTime.Y < end).OrderBy(c => c.ShowTime.Y).ThenBy(c => c.ShowTime.X).ToList();
                rejected = offers.Where(c => c != signed && c != aborted).ToList();

                // the player buys tanks where the signed contract delivers and fills them, one delivery more than it needs
                player.SetCash(200000000);
                tank = player.GetTank(signed.Continent);
                // one rate more than the months, so one rate is left after every delivery, e.g.
                // rate 1000 over 6 months gives 7000
                int need = signed.SupplyRate * (Months(signed) + 1);
                // integer division plus one gives enough hightech tanks, e.g. 7000 against a
                // capacity of 5000 gives 2
                int amount = need / tank.GetCapacity(global::OI2.TankType.Hightech) + 1;
                // index 2 of Prices and Costs is used with Hightech here, as index 1 is used with
                // Average in the balance test
                player.BuyTank(signed.Continent, amount, amount * tank.GetCapacity(global::OI2.TankType.Hightech), amount * tank.Prices[2], amount * tank.Costs[2]);
                tank.AddOil(need);
                Assert.Equal(need, tank.Content);

                foreach (Contract offer in offers)
                {
                    // whole month starts bring the game to the offer's month; each one also counts
                    // deliveries and pay
                    while (Absolute(player) < offer.ShowTime.Y)
                    {
                        MonthStart();
                    }
                    // an offer already answered during an earlier read, or no longer Available, is
                    // not read again
                    if (offer.State != State.Available)
                    {
                        continue;
                    }

                    // the day before its day the offer has not rung; the phone on its day has it, then its form
                    player.AddDays(offer.ShowTime.X - player.Day - 1);
                    Assert.DoesNotContain(Direct(player), c => c.Contract == offer);
                    List<string> calls = ReadPhone();
                    Assert.Equal(offer.ShowTime.X, player.Day);
                    Assert.Contains(calls, s => s.StartsWith("++ SUPPLY CONTRACT OFFER FOR " + Strings.Continent2String(offer.Continent)));
                    // an X answer activates the offer and a B answer rejects it
                    Assert.Equal(offer == signed || offer == aborted ? State.Active : State.Rejected, offer.State);
                }
                // the remaining month starts cover signed's last delivery and its expiry at end
                while (Absolute(player) < end)
                {
                    MonthStart();
                }

                // false shows the calendar and month end route ran once
                Assert.False(fullway);
                Assert.True(penaltyheard);
                Assert.Equal(Months(signed), deliveries);
                Assert.Equal(State.Expired, signed.State);
                // the extra rate loaded above is still in the tank, so no month start delivered
                // more than the contract's months
                Assert.Equal(signed.SupplyRate, tank.Content);
                Assert.Equal(State.Expired, aborted.State);
                // e.g. 6 months at a profit of 500 with a penalty of 300 gives 2700; any other
                // cash change across the month starts breaks this equality
                Assert.Equal(Months(signed) * signed.Profit - aborted.Penalty, earned);
                Assert.All(rejected, c => Assert.Equal(State.Rejected, c.State));
            });
        }

        // calls are heard alerts first, then offers; the offers' forms follow in turn and the office comes back;
        // at the month's end an important call is forced before the month end screen, the unimportant ones dropped
        [Fact]
        public void CallsComeAlertsFirstThenOffersWithTheirFormsAndTheMonthEndForcesTheImportantOnes()
        {
            Host.Run(() =>
            {
                List<Contract> later = null;
                // three contracts offered after month 1 have not rung during the 25 days added
                // below
                for (int i = 0; i < 10 && (later == null || later.Count < 3); i++)
                {
                    player = Host.NewGame();
                    later = ((List<Contract>)Host.Field(player, "contracts")).Where(c => c.ShowTime.Y > 1).ToList();
                }
                signed = later[0];
                Contract second = later[1], third = later[2];
                // any other contract is activated and aborted so that a Penalty call can refer to
                // it
                aborted = ((List<Contract>)Host.Field(player, "contracts")).First(c => !later.Take(3).Contains(c));
                player.ActivateContract(aborted);
                aborted.Abort();
                player.AddDays(25); // past every offer's day: this month's offers have rung
                global::OI2.Telephone phone = player.Telephone;
                // a snapshot of the offers already queued before the calls below are made
                List<TelephoneCall> rung = Direct(player).ToList();
                TelephoneCall[] made =
                {
                    new TelephoneCall(CallType.Contract, signed.Continent, signed),
                    new TelephoneCall(CallType.DryOut, ContinentType.Europe, player.Company),
                    new TelephoneCall(CallType.Contract, second.Continent, second),
                    new TelephoneCall(CallType.Burning, ContinentType.Russia, global::OI2.Company.Explora),
                    new TelephoneCall(CallType.Penalty, aborted.Continent, aborted)
                };
                foreach (TelephoneCall call in made)
                {
                    phone.MakeDirectPhoneCall(call);
                }
                List<string> calls = ReadPhone();
                // the DryOut, Burning and Penalty calls are played first in the order they were
                // made, then the offers already queued, then the new contract calls in the order
                // they were made
                Assert.Equal(new[] { made[1], made[3], made[4] }.Concat(rung).Concat(new[] { made[0], made[2] }).Select(c => c.Message), calls);
                // forms come only from contract calls, in the same order the calls were played
                Assert.Equal(rung.Select(c => c.Contract).Concat(new[] { signed, second }), forms);
                Assert.Equal(State.Active, signed.State);
                Assert.Equal(State.Rejected, second.State);
                Assert.True(player.Office.Enabled && player.Focus == player.Office);
                Assert.False(phone.AreMessagesAvailable);

                // a Contract call, a Receiving call and a Penalty call are queued, then the month
                // is ended from the calendar
                TelephoneCall receiving = new TelephoneCall(CallType.Receiving, ContinentType.Alaska, global::OI2.Company.InterOil);
                phone.MakeDirectPhoneCall(new TelephoneCall(CallType.Contract, third.Continent, third));
                phone.MakeDirectPhoneCall(receiving);
                phone.MakeDirectPhoneCall(new TelephoneCall(CallType.Penalty, aborted.Continent, aborted));
                Go(player, OfficeState.Calendar);
                PressInOffice(player, Buttons.A);
                Host.Stick(0, -1);
                Host.Press(Buttons.A);
                // the month end screen waits while the phone plays
                Assert.True(phone.Enabled && player.Focus == phone && !TheGame.Monthend.Enabled);
                // only the Receiving call is played; the offer and the second penalty call are not
                Assert.Equal(new[] { receiving.Message }, Listen());
                Host.Until(() => TheGame.Monthend.Enabled, 600);
                // third never got its form, so it stays Available
                Assert.Equal(State.Available, third.State);
                Assert.False(phone.AreMessagesAvailable);
            });
        }

        // the balance sheet in the drawer: up/down switch oilfields, tanks, contracts and agents, left/right the
        // world and each continent; every figure is the player's own
        [Fact]
        public void TheBalanceSheetShowsThePlayersOwnFiguresForTheWorldAndEachContinent()
        {
            Host.Run(() =>
            {
                player = Host.NewGame();
                player.SetCash(200000000);
                global::OI2.Oilfield field = null;
                // the first Europe oilfield that exists and is owned by no player
                foreach (global::OI2.Oilfield f in Player.Worldmap.Continents[(int)ContinentType.Europe].Oilfields)
                {
                    if (field == null && f != null && !TheGame.Players.Contains(f.Owner))
                    {
                        field = f;
                    }
                }
                Assert.True(player.BuyOilfield(field));
                global::OI2.Tank tank = player.GetTank(ContinentType.Russia);
                // two average tanks in Russia, holding 700000 barrels between them
                player.BuyTank(ContinentType.Russia, 2, 2 * tank.GetCapacity(global::OI2.TankType.Average), 2 * tank.Prices[1], 2 * tank.Costs[1]);
                tank.AddOil(700000);
                // the contract's continent differs from the tanks' continent, so the contract view
                // per continent is checked apart from the tank view
                Contract contract = ((List<Contract>)Host.Field(player, "contracts")).First(c => c.Continent != ContinentType.Russia && c.Continent != ContinentType.Alaska);
                player.ActivateContract(contract);

                Go(player, OfficeState.Drawer);
                PressInOffice(player, Buttons.A);
                Assert.True(player.Drawer.Enabled && player.Focus == player.Drawer);
                Host.Press(Buttons.A);
                global::OI2.Balance balance = (global::OI2.Balance)Host.Field(player.Drawer, "balance");
                Assert.True(balance.Enabled && player.Focus == balance);
                Func<string, string> shown = name => (string)Host.Field(balance, name);

                // the world view comes first and counts the single bought field
                Assert.Equal("1", shown("strofquantityud"));
                Assert.Equal(Strings.Cash2StringWO(player.GetOilfieldValue(false)), shown("strofvalueud"));
                Assert.Equal("0", shown("strofquantityd"));
                // the continent views follow the world view, so reaching a continent takes its
                // enum index plus one steps right
                Across(1 + (int)ContinentType.Europe);
                Assert.Equal("1", shown("strofquantityud"));
                Assert.Equal(Strings.Cash2StringWO(field.OriginalPrice), shown("strofvalueud"));
                // the next continent shows 0, since the world total of 1 is Europe's field
                Across(1);
                Assert.Equal("0", shown("strofquantityud"));

                // up switches to tanks, and the office's straction text follows the balance's
                // section
                Host.Stick(0, -1);
                Assert.Equal("TANKS", Host.Field(player.Office, "straction"));
                Assert.Equal("2", shown("strtquantity"));
                Assert.Equal(Strings.Barrel2StringWO(700000), shown("strtvolume"));
                Assert.Equal(Strings.Barrel2StringWO(player.GetTankCapacity()), shown("strtcapacity"));
                Assert.Equal(Strings.Cash2StringWO(player.GetTankCosts()), shown("strtcosts"));
                Across(1 + (int)ContinentType.Russia);
                Assert.Equal(Strings.Barrel2StringWO(700000), shown("strtvolume"));
                Assert.Equal(Strings.Cash2StringWO(tank.TotalValue), shown("strtvalue"));
                // one step back reaches a continent holding none of the player's oil
                Host.Stick(-1, 0);
                Assert.Equal("0", shown("strtvolume"));

                Host.Stick(0, -1);
                Assert.Equal("CONTRACTS", Host.Field(player.Office, "straction"));
                Assert.Equal(Strings.Barrel2StringWO(contract.SupplyRate), shown("strcvolume"));
                Assert.Equal(Months(contract) + " MTH", shown("strcduration"));
                Assert.Equal(Strings.Cash2StringWO(contract.Profit), shown("strcprofit"));
                Assert.Equal(Strings.Cash2StringWO(contract.Penalty), shown("strcpenalty"));
                Across(1 + (int)contract.Continent);
                Assert.Equal(Strings.Cash2StringWO(contract.Profit), shown("strcprofit"));
                Host.Stick(-1, 0);
                // a continent without the contract shows an empty profit text rather than 0
                Assert.Equal("", shown("strcprofit"));

                // up from contracts reaches agents, a further up wraps round to oilfields, and
                // down goes back to agents
                Host.Stick(0, -1);
                Assert.Equal(global::OI2.BalanceState.Agents, Host.Field(balance, "state"));
                Host.Stick(0, -1);
                Assert.Equal(global::OI2.BalanceState.Oilfields, Host.Field(balance, "state"));
                Host.Stick(0, 1);
                Assert.Equal(global::OI2.BalanceState.Agents, Host.Field(balance, "state"));
                // each B closes one level: first the balance back to the drawer, then the drawer
                // back to the office
                Host.Press(Buttons.B);
                Assert.True(player.Drawer.Enabled && player.Focus == player.Drawer && !balance.Visible);
                Host.Press(Buttons.B);
                Assert.True(player.Office.Enabled && player.Focus == player.Office && !player.Drawer.Visible);
            });
        }

        // the balance's contract figures count only active contracts; a contract signed in its offer's month is
        // valid for exactly its months of deliveries (the month starts before To)
        [Fact]
        public void ContractFiguresCountOnlyActiveContractsAndToAllowsExactlyTheContractsDeliveries()
        {
            Host.Run(() =>
            {
                player = Host.NewGame();
                List<Contract> contracts = (List<Contract>)Host.Field(player, "contracts");
                // five contracts in five different states, of which only the first is Active
                Contract active = contracts[0];
                player.ActivateContract(active);
                contracts[1].Sign();
                contracts[2].Reject();
                player.ActivateContract(contracts[3]);
                contracts[3].Abort();
                contracts[4].Expire();
                Assert.Equal(active.Profit, player.GetContractProfit());
                Assert.Equal(active.Penalty, player.GetContractPenalty());
                Assert.Equal(active.SupplyRate, player.GetContractCapacity());
                Assert.Equal(Months(active), player.GetContractDuration());
                // every continent index from 0 to 8 shows the active contract's figures only on
                // its own continent
                for (int i = 0; i < 9; i++)
                {
                    ContinentType c = (ContinentType)i;
                    Assert.Equal(c == active.Continent ? active.Profit : 0, player.GetContractProfit(c));
                    Assert.Equal(c == active.Continent ? active.Penalty : 0, player.GetContractPenalty(c));
                    Assert.Equal(c == active.Continent ? active.SupplyRate : 0, player.GetContractCapacity(c));
                    Assert.Equal(c == active.Continent ? Months(active) : 0, player.GetContractDuration(c));
                }
                // activating the signed contract adds its figures to the totals
                player.ActivateContract(contracts[1]);
                Assert.Equal(active.Profit + contracts[1].Profit, player.GetContractProfit());
                Assert.Equal(active.Penalty + contracts[1].Penalty, player.GetContractPenalty());
                Assert.Equal(active.SupplyRate + contracts[1].SupplyRate, player.GetContractCapacity());

                foreach (ContractDuration duration in Enum.GetValues(typeof(ContractDuration)))
                {
                    // offered and signed in month 17: the month starts 18 .. To.Y - 1 deliver
                    Contract c = new Contract(ContinentType.Europe, duration, 1000, 1000, 1000, 10, 17);
                    c.Activate();
                    // Months gives (Duration + 1) * 6, so a Duration value of 0 expects To.Y of 24
                    // and a value of 1 expects 30
                    Assert.Equal(Months(c), c.To.Y - 18);
                }
            });
        }

        /// <summary>
        /// steps the balance view right once per step
        /// </summary>
        private void Across(int steps)
        {
            for (int i = 0; i < steps; i++)
            {
                Host.Stick(1, 0);
            }
        }

        /// <summary>
        /// duration values map to multiples of six months, e.g. a Duration cast to 1 gives 12
        /// </summary>
        private static int Months(Contract c)
        {
            return ((int)c.Duration + 1) * 6;
        }

        /// <summary>
        /// months counted from year 0, on the same scale as ShowTime.Y and To.Y, e.g. year 2 month
        /// 3 gives 27
        /// </summary>
        private static int Absolute(Player player)
        {
            return player.Year * 12 + player.Month;
        }

        /// <summary>
        /// the telephone's queue of direct calls, read through Host.Field
        /// </summary>
        private static List<TelephoneCall> Direct(Player player)
        {
            return (List<TelephoneCall>)Host.Field(player.Telephone, "direct");
        }

        // the next month's start: the first after the signing the full way (calendar, month end screen), the others
        // as the month end hands over to it (Office.ShowNextMonth); counts the deliveries and what the start paid;
        // the abort's penalty call is heard at once
        private void MonthStart()
        {
            // content, cash and whether aborted was active are taken before the month start, so
            // the changes can be measured afterwards
            int content = tank.Content;
            int cash = player.Cash;
            bool aborting = aborted.State == State.Active;
            // the full route is taken once, for the first month start after signed became Active
            if (fullway && signed.State == State.Active)
            {
                fullway = false;
                // the current month is kept so the wait below can see it change
                int month = player.Month;
                Go(player, OfficeState.Calendar);
                PressInOffice(player, Buttons.A);
                Host.Stick(0, -1);
                Host.Press(Buttons.A);
                global::OI2.Monthend monthend = TheGame.Monthend;
                Host.Until(() => monthend.Enabled, 600);
                // cash is read again once the screen is up, so only changes from this point on are
                // counted as earned
                cash = player.Cash;
                // A is pressed only after the screen's twait has run out and blending has stopped,
                // or the press could be lost
                Host.Until(() => (int)Host.Field(monthend, "twait") == 0 && !global::OI2.Blender.Blending, 3000);
                Host.Press(Buttons.A);
                Host.Until(() => player.Month != month && player.Focus == player.Office && player.Office.Enabled && !global::OI2.Blender.Blending, 600);
            }
            else
            {
                // e.g. on day 10 of a 31 day month this adds 22 days, moving the day past the
                // month's last
                player.AddDays(global::OI2.Tools.GetMonthDays(player.Month) - player.Day + 1);
                // unimportant calls are dropped before ShowNextMonth hands over, as the month end
                // screen does
                player.Telephone.MuckOutUnimportantCalls();
                player.Office.ShowNextMonth();
                Host.Frames(2);
            }
            // a month start takes either exactly one SupplyRate or nothing; any other change fails
            // the assertion below
            if (content - tank.Content == signed.SupplyRate)
            {
                deliveries++;
            }
            else
            {
                Assert.Equal(content, tank.Content);
            }
            earned += player.Cash - cash;
            Assert.All(rejected, c => Assert.NotEqual(State.Active, c.State));
            // an aborted contract that was active before this start must now be expired with a
            // queued Penalty call, which is played straight away
            if (aborting)
            {
                Assert.Equal(State.Expired, aborted.State);
                Assert.Contains(Direct(player), c => c.Type == CallType.Penalty && c.Contract == aborted);
                List<string> calls = ReadPhone();
                penaltyheard = calls.Any(s => s.StartsWith("++ NOT ENOUGH OIL TO SATISFY CONTRACT IN " + Strings.Continent2String(aborted.Continent) + " ++ PENALTY " + Strings.Cash2StringF(aborted.Penalty)));
            }
            // the penalty can only have been heard once aborted has expired
            Assert.True(!penaltyheard || aborted.State == State.Expired);
        }

        // the player picks up the office telephone and listens to every call (A); each contract form that follows
        // is signed (X) for the contract to sign or to abort, rejected (B) else; returns the calls, the office back
        private List<string> ReadPhone()
        {
            global::OI2.DeliveryContract form = player.DeliveryContract;
            Go(player, OfficeState.Telephone);
            PressInOffice(player, Buttons.A);
            Assert.True(player.Telephone.Enabled && player.Focus == player.Telephone);
            List<string> calls = Listen();
            while (true)
            {
                // after each call or form, the wait ends when either the next form or the office
                // has focus
                Host.Until(() => (form.Enabled && player.Focus == form) || (player.Office.Enabled && player.Focus == player.Office), 300);
                if (!form.Enabled)
                {
                    break;
                }
                Contract contract = (Contract)Host.Field(form, "contract");
                forms.Add(contract);
                // X signs the contracts held in signed or aborted and B rejects any other
                Host.Press(contract == signed || contract == aborted ? Buttons.X : Buttons.B);
                // the loop goes on once the form has closed or shows the next contract
                Host.Until(() => !form.Enabled || (Contract)Host.Field(form, "contract") != contract, 600);
            }
            return calls;
        }

        // the player listens to every call on the telephone (A) till it hangs up
        private List<string> Listen()
        {
            global::OI2.Telephone phone = player.Telephone;
            List<string> calls = new List<string>();
            // each pass records the message on screen, waits until the phone is idle, with no wait
            // left, no pending new message and locked1 off, and then presses A for the next one
            while (phone.Enabled)
            {
                calls.Add((string)Host.Field(phone, "strmessage"));
                Host.Until(() => !phone.Enabled || ((int)Host.Field(phone, "wait") == 0 && (int)Host.Field(phone, "cnewmsg") <= 0 && !(bool)Host.Field(phone, "locked1")), 400);
                if (phone.Enabled)
                {
                    Host.Press(Buttons.A);
                }
            }
            return calls;
        }

        // moves the office's selection with the stick
        private static void Go(Player player, OfficeState target)
        {
            // at most eight moves; calendar, worldmap, computer and newspaper move left, the
            // drawer moves right towards the calendar, and every other state moves up
            for (int i = 0; i < 8 && player.Office.State != target; i++)
            {
                OfficeState s = player.Office.State;
                if (s == OfficeState.Calendar || s == OfficeState.Worldmap || s == OfficeState.Computer || s == OfficeState.Newspaper)
                {
                    Host.Stick(-1, 0);
                }
                else if (target == OfficeState.Calendar && s == OfficeState.Drawer)
                {
                    Host.Stick(1, 0);
                }
                else
                {
                    Host.Stick(0, -1);
                }
            }
            // fails if eight moves did not reach the target
            Assert.Equal(target, player.Office.State);
        }

        private static void PressInOffice(Player player, Buttons button)
        {
            // the press waits until the office has focus, is enabled, has no wait left and is not
            // locked, so the button is not lost
            Host.Until(() => player.Focus == player.Office && player.Office.Enabled && (int)Host.Field(player.Office, "wait") == 0 && !(bool)Host.Field(player.Office, "locked"), 200);
            Host.Press(button);
        }
    }
}

