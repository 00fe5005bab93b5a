/*
 * Tests that drive the whole game through Host: pad presses and stick pushes, counted frames, and
 * private fields read by name, from the player setup to the month end and the video tutorial.
 * ToPlayerSetup takes the running game down, and ToMissionSetup and TwoHumans build on it. The
 * office helpers chain Walk, Visit, Answer and Back, and a month ends through FinishByCalendar,
 * then ToMonthend, then NextMonth, in that order. Game state is static through TheGame and Player,
 * so each helper waits for Blender fades to end before its next input, since a press during a fade
 * would be lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using TheGame = global::OI2.OI2;
using Blender = global::OI2.Blender;
using Intelligence = global::OI2.Intelligence;
using Messaging = global::OI2.Messaging;
using MessagingOptionX = global::OI2.MessagingOptionX;
using MessagingX = global::OI2.MessagingX;
using Mission = global::OI2.Mission;
using MissionSetup = global::OI2.MissionSetup;
using Monthend = global::OI2.Monthend;
using MonthendState = global::OI2.MonthendState;
using OfficeState = global::OI2.OfficeState;
using OfficeType = global::OI2.OfficeType;
using Player = global::OI2.Player;
using PlayerSetup = global::OI2.PlayerSetup;
using Soundbox = global::OI2.Soundbox;
using VideoEngine = global::OI2.VideoEngine;

namespace OilMagnate.Tests
{
    // From the title to the month end (player setup, mission setup, office, month end);
    // the video tutorial, from the mission setup and from the office's Start menu.
    public class OfficeTests
    {
        /// <summary>
        /// Steps each pad's cursor, cycles the controller and office rows, checks that Start
        /// refuses a game with no human, and then starts one with pad two on Explora.
        /// </summary>
        [Fact]
        public void PlayerSetupPadsMoveTheirCursorsPickControllersAndOfficesAndStartMakesThePlayers() => Host.Run(() =>
        {
            PlayerSetup ps = ToPlayerSetup();
            // The expected values wrap modulo 4 over the four company columns: with c1 = 0, one
            // push left must give (0 + 3) % 4 = 3.
            int c0 = Sel(0), c1 = Sel(1);
            // The fourth argument names the pad, so this push moves pad one's cursor and leaves
            // pad two's where it was.
            Host.Stick(1, 0, 3, 0);
            Assert.Equal(new[] { (c0 + 1) % 4, c1 }, new[] { Sel(0), Sel(1) });
            Host.Stick(-1, 0, 3, 1);
            Assert.Equal(new[] { (c0 + 1) % 4, (c1 + 3) % 4 }, new[] { Sel(0), Sel(1) });

            // controller row: A cycles a CPU Rookie -> Skilled -> Master -> the pad itself -> Rookie
            Cursor(1, 2, false);
            // Slot gives the pad's PlayerIndex name, so "Two" means pad two holds company 2. At
            // most four presses reach it from any point in the four-step cycle, and the trace
            // below then starts from a known slot.
            for (int i = 0; i < 4 && Slot(2) != "Two"; i++)
            {
                SetupPress(Buttons.A, 1);
            }
            // Four more presses must pass through all three CPU skills and come back to "Two", one
            // full round.
            string[] seen = Enumerable.Range(0, 4).Select(i => { SetupPress(Buttons.A, 1); return Slot(2); }).ToArray();
            Assert.Equal(new[] { "Rookie", "Skilled", "Master", "Two" }, seen);

            // office row: A cycles the office types A..D
            Cursor(0, 1, true);
            // Company 1's office type as a number, read after each press.
            Func<int> office = () => (int)Setup<OfficeType[]>("offices")[1];
            int o = office();
            int[] offices = Enumerable.Range(0, 4).Select(i => { SetupPress(Buttons.A, 0); return office(); }).ToArray();
            // From o = 2, the presses must give 3, 0, 1, 2.
            Assert.Equal(new[] { (o + 1) % 4, (o + 2) % 4, (o + 3) % 4, o }, offices);

            // nobody human: Start asks for a player and stays
            Cursor(0, 0, false);
            // Pad one's press takes its company's slot off the pad, and pad two's press moves
            // company 2 from "Two" to Rookie, so no company has a pad.
            SetupPress(Buttons.A, 0);
            SetupPress(Buttons.A, 1);
            Host.Press(Buttons.Start, 0);
            AssertDialog(1, "PLEASE ACTIVATE AT");
            // A clears the dialog, and the 100 frames let it close before the screen is checked.
            SetupPress(Buttons.A, 0);
            Host.Frames(100);
            Assert.False(DialogUp());
            Assert.True(ps.Enabled && !TheGame.MissionSetup.Enabled);

            // pad two takes Explora (the third company); Start makes the players, humans first
            for (int i = 0; i < 3; i++)
            {
                // From Rookie, three presses go Skilled, Master, Two.
                SetupPress(Buttons.A, 1);
            }
            Host.Press(Buttons.Start, 1);
            Host.Until(() => TheGame.MissionSetup.Enabled && !Blender.Blending, 300);
            Assert.False(ps.Visible);
            List<Player> players = TheGame.Players;
            // The human comes first, then the CPUs in the order listed.
            Assert.Equal(new[] { "Explora", "TransOil", "AllAmerica", "InterOil" }, players.Select(p => p.Company.ToString()));
            Assert.True(!players[0].IsCPU && players[0].Index == PlayerIndex.Two);
            // Each CPU's skill must be the one the setup's cpus array holds at that company's
            // index.
            Assert.All(players.Skip(1), p => Assert.True(p.IsCPU && p.Intelligence == Setup<Intelligence[]>("cpus")[(int)p.Company]));
            Assert.All(players, p => Assert.Equal(Setup<OfficeType[]>("offices")[(int)p.Company], p.Office.Type));
        });

        [Fact]
        public void MissionSetupPicksAndRaisesGoalsSetsCapitalGoesBackAndStartsTheGame() => Host.Run(() =>
        {
            // The mission selection runs over four entries and wraps.
            MissionSetup ms = ToMissionSetup();
            Host.Stick(0, -1);
            // Down is negative y in the stick's axes, so this push takes the selection from 0 to
            // 1.
            Assert.Equal(1, (int)Host.Field(ms, "cselection"));
            Host.Stick(0, 1);
            Host.Stick(0, 1);
            // Up twice from 1 goes to 0 and then wraps to 3.
            Assert.Equal(3, (int)Host.Field(ms, "cselection"));

            // A raises the value of the picked mission, and of it alone
            int years = TheGame.MissionYears, capital = TheGame.MissionCapital, share = TheGame.MissionShare;
            // A lands on selections 3, 2, 1 and 0 in turn, with up from 0 wrapping back to 3, so
            // each entry gets exactly one press.
            for (int i = 0; i < 4; i++)
            {
                Host.Press(Buttons.A);
                Host.Stick(0, 1);
            }
            // The wrap rules the test expects: years 8 goes to 1, capital 100,000,000 goes to
            // 30,000,000 instead of 110,000,000, and share 80 goes to 20.
            years = years < 8 ? years + 1 : 1;
            capital = capital < 100000000 ? capital + 10000000 : 30000000;
            share = share < 80 ? share + 10 : 20;
            Assert.Equal(new[] { years, capital, share }, new[] { TheGame.MissionYears, TheGame.MissionCapital, TheGame.MissionShare });
            Host.Press(Buttons.X);
            // X sets the start capital, which is read here from the private scapital field.
            Assert.Equal(6000000, (int)Host.Field(ms, "scapital"));

            // B goes back to the player setup; Start there comes back
            Host.Press(Buttons.B);
            // Returning to the player setup needs a fade, so the wait covers its end too.
            Host.Until(() => TheGame.PlayerSetup.Enabled && !Blender.Blending, 300);
            Assert.False(ms.Visible);
            Host.Press(Buttons.Start);
            Host.Until(() => ms.Enabled && !Blender.Blending, 300);

            // Start asks for the tutorial; NO starts the game with the start capital and the goal
            Repeat(2, Buttons.X);
            Host.Press(Buttons.Start);
            AssertDialog(2, "WATCH THE VIDEO");
            // Down moves the dialog to NO, and A answers it.
            Host.Stick(0, -1);
            Host.Press(Buttons.A);
            Player first = TheGame.Players[0];
            Host.Until(() => InOffice(first), 300);
            Assert.False(ms.Visible);
            Assert.Equal(Mission.Time, TheGame.Mission);
            Assert.Equal("GOAL: BEST AFTER " + years + " YEARS", MissionSetup.MissionString);
            // Every player, CPUs included, gets the chosen start capital.
            Assert.All(TheGame.Players, p => Assert.Equal(7000000, p.Cash));
        });

        /// <summary>
        /// In trial mode the later missions raise purchase boxes instead of starting, and with the
        /// full version set the same selection starts in the office.
        /// </summary>
        [Fact]
        public void MissionSetupOffersThePurchaseForMissionsTwoToFourInTrialAndStartsThemInFull() => Host.Run(() =>
        {
            MissionSetup ms = ToMissionSetup();
            // the first offer is taken: with no profile signed in, the purchase asks for a sign-in (cancelled)
            List<string[]> boxes = new List<string[]>();
            // The hook records each box's buttons and answers the first with 0, taking the offer,
            // and every later box with 1. The loop then expects these boxes in order: offer,
            // Sign-In (cancelled), offer, offer. That makes two boxes on the first pass and one on
            // each of the next two, so i + 1 boxes after pass i.
            Guide.Answer = b => { boxes.Add(b); return boxes.Count == 1 ? 0 : 1; };
            try
            {
                for (int i = 1; i < 4; i++)
                {
                    // Each push moves the selection down one mission, to missions two, three and
                    // four.
                    Host.Stick(0, -1);
                    Host.Press(Buttons.Start);
                    Host.Frames(100);
                    Assert.Equal(i + 1, boxes.Count);
                    Assert.False(DialogUp());
                    Assert.True(ms.Enabled && !Blender.Blending);
                }
            }
            finally
            {
                // The hook is reset in finally, so a failed assertion leaves no scripted answers
                // behind for later tests.
                Guide.Answer = null;
            }
            string[] offer = { "Yes. Unlock the full game.", "No. Just continue." };
            Assert.Equal(new[] { offer, new[] { "Sign-In", "Cancel" }, offer, offer }, boxes);
            // None of the declined offers led into a game.
            Assert.False(TheGame.Players[0].Office.Enabled);

            // The selection is still on mission four, so the same Start now goes on to the
            // tutorial question.
            Guide.SetFullVersion(true);
            try
            {
                Host.Press(Buttons.Start);
                AssertDialog(2, "WATCH THE VIDEO");
                Host.Stick(0, -1);
                Host.Press(Buttons.A);
                Player first = TheGame.Players[0];
                Host.Until(() => InOffice(first), 300);
                Assert.Equal(Mission.Share, TheGame.Mission);
                Assert.Equal("GOAL: HOLD " + TheGame.MissionShare + "% MARKET SHARE", MissionSetup.MissionString);
                // 5,000,000 is the cash here, with no X presses on the capital in this test.
                Assert.All(TheGame.Players, p => Assert.Equal(5000000, p.Cash));
            }
            finally
            {
                // The flag is global, so it is cleared even when the test fails.
                Guide.SetFullVersion(false);
            }
        });

        /// <summary>
        /// A second box is raised from inside the hook while the sign-in box is still being
        /// answered.
        /// </summary>
        [Fact]
        public void AnOptionBoxAskedForWhileTheSignInBoxIsOnScreenLeavesTheSignInItsOwnOptions() => Host.Run(() =>
        {
            List<string> ran = new List<string>();
            List<MessagingOptionX> signin = new List<MessagingOptionX> { new MessagingOptionX("Sign-In", () => ran.Add("sign-in")), new MessagingOptionX("Cancel", null) };
            List<MessagingOptionX> other = new List<MessagingOptionX> { new MessagingOptionX("Continue", () => ran.Add("continue")) };
            // The hook raises "ANOTHER" in the middle of answering the sign-in box and then
            // returns 0. Only "sign-in" may run, so the 0 must go to the sign-in box's own first
            // option and not to "Continue".
            Guide.Answer = b => { if (b[0] == "Sign-In") MessagingX.Show(MessageBoxIcon.None, "ANOTHER", other, null); return 0; };
            try
            {
                MessagingX.Show(MessageBoxIcon.None, "SIGN IN", signin, null);
            }
            finally
            {
                Guide.Answer = null;
            }
            Assert.Equal(new[] { "sign-in" }, ran);
        });

        /// <summary>
        /// Visits each of the seven office places in turn. The telephone and the computer cost a
        /// day each, and the world map costs one more.
        /// </summary>
        [Fact]
        public void OfficeStickWalksTheSevenPlacesAndAOpensEachAndSomeCostADay() => Host.Run(() =>
        {
            Player p = Host.NewGame();
            Assert.Equal(new[] { 1, 1 }, new[] { p.Month, p.Day });
            // A zero push stays put, since a new game starts on the briefcase.
            Visit(p, 0, 0, OfficeState.Briefcase, () => p.Focus == p.Briefcase);
            // With no calls waiting, the telephone gives a NO MESSAGE dialog instead of its
            // screen. Either one counts as opened.
            Visit(p, 0, -1, OfficeState.Telephone, () => p.Focus == p.Telephone || (DialogUp() && Line(2) == "NO MESSAGE"));
            Assert.Equal(2, p.Day);
            Visit(p, 0, -1, OfficeState.Drawer, () => p.Focus == p.Drawer);
            Visit(p, 1, 0, OfficeState.Calendar, () => DialogUp() && Line(2) == "WANT TO FINISH");    // left with NO
            Visit(p, 1, 0, OfficeState.Newspaper, () => p.Focus == Player.Newspaper);
            // The drawer, the calendar and the newspaper left the day at 2.
            Assert.Equal(2, p.Day);
            Visit(p, 0, 1, OfficeState.Computer, () => p.Focus == p.Computer);
            Assert.Equal(3, p.Day);
            Visit(p, 0, 1, OfficeState.Worldmap, () => p.Focus == Player.Worldmap);
            // Three days spent and the month unchanged, so the month end has not started.
            Assert.Equal(new[] { 1, 4 }, new[] { p.Month, p.Day });
            Assert.False(TheGame.Monthend.Enabled);
        });

        [Fact]
        public void OfficeMonthOverMessageAndTheCalendarEachLeadToTheMonthEnd() => Host.Run(() =>
        {
            Player p = Host.NewGame();
            // From day 1, 30 more days make day 31, which runs the month out.
            p.AddDays(30);
            Walk(p, 1, 0, OfficeState.Worldmap);
            Walk(p, 0, -1, OfficeState.Computer);
            Host.Press(Buttons.A);
            // Opening the computer with no days left raises the month-over dialog instead.
            Host.Until(() => DialogUp() && !Blender.Blending, 300);
            AssertDialog(1, "SORRY, THE MONTH");
            Assert.False(p.Computer.Visible);
            Host.Press(Buttons.A);
            ToMonthend(p);
            NextMonth(p);

            // The second month is ended through the calendar, with pad one.
            FinishByCalendar(p, 0);
            ToMonthend(p);
            Assert.False(p.Office.Enabled);
            // The month end is only reached and not left, so the month is still 2.
            Assert.Equal(2, p.Month);
        });

        [Fact]
        public void OfficeShouldersChangeTheMasterVolumeWithinZeroToSevenForActivePadsOnly() => Host.Run(() =>
        {
            Host.NewGame();
            // Two presses reach 7, and 7 is the ceiling the test name gives.
            Repeat(2, Buttons.RightShoulder);
            Assert.Equal(7, Soundbox.MasterVolume);
            Host.Press(Buttons.LeftShoulder);
            Assert.Equal(6, Soundbox.MasterVolume);
            Host.Press(Buttons.LeftShoulder, 1);    // pad two plays no one
            Assert.Equal(6, Soundbox.MasterVolume);
            // Eight presses from 6 stop at 0 and go no lower.
            Repeat(8, Buttons.LeftShoulder);
            Assert.Equal(0, Soundbox.MasterVolume);
            Host.Press(Buttons.RightShoulder);
            Assert.Equal(1, Soundbox.MasterVolume);
        });

        [Fact]
        public void OfficeStartMenuContinuesAndExitsOnlyAfterConfirmation() => Host.Run(() =>
        {
            Player p = Host.NewGame();
            Host.Press(Buttons.Start);
            AssertDialog(2, "MAIN MENU");
            // The Start menu's three option lines are read from Messaging's static opt1 to opt3
            // fields.
            Assert.Equal(new[] { "CONTINUE", "VIDEO TUTORIAL", "EXIT GAME" }, new[] { 1, 2, 3 }.Select(i => (string)Host.Field(typeof(Messaging), "opt" + i)));
            // A on the first option, CONTINUE, closes the menu.
            Host.Press(Buttons.A);
            Assert.False(DialogUp());
            Assert.Same(p.Office, p.Focus);

            // the exit is seen through Game.Exiting, cancelled there so that the test process lives on
            int exits = 0;
            EventHandler<ExitingEventArgs> watch = (s, e) => { exits++; e.Cancel = true; };
            Host.Game.Exiting += watch;
            try
            {
                // On the first pass A answers the confirmation's default, which must not exit. On
                // the second pass one push down selects the other option, which must raise exactly
                // one Exiting event.
                for (int yes = 0; yes < 2; yes++)
                {
                    Host.Press(Buttons.Start);
                    // Two pushes down go from CONTINUE to EXIT GAME.
                    Host.Stick(0, -1);
                    Host.Stick(0, -1);
                    Host.Press(Buttons.A);
                    AssertDialog(2, "WANT TO EXIT");
                    if (yes == 1)
                    {
                        Host.Stick(0, -1);
                    }
                    Host.Press(Buttons.A);
                    Host.Frames(100);
                    Assert.Equal(yes, exits);
                    Assert.Same(p.Office, p.Focus);
                }
            }
            finally
            {
                // The handler is removed in finally, so later tests' exits are not counted or
                // cancelled.
                Host.Game.Exiting -= watch;
            }
        });

        /// <summary>
        /// Two humans take their turns in order, and only after the second one do the CPUs play
        /// their month in the month end.
        /// </summary>
        [Fact]
        public void MonthEndComesAfterEachHumanThenPlaysTheCpusAndALeadsToTheNextMonth() => Host.Run(() =>
        {
            TwoHumans(out Player one, out Player two);
            FinishByCalendar(one, 0);
            // Ending pad one's month passes the turn to the second human, not to the month end.
            Host.Until(() => InOffice(two), 300);
            Assert.Same(two, TheGame.CurrentPlayer);
            Assert.True(two.Office.Visible && !one.Office.Visible && !TheGame.Monthend.Enabled);
            Assert.Equal(1, two.Month);
            Host.Frames(65);

            List<Player> cpus = TheGame.GetComputerPlayers();
            // No CPU has played yet, so each one is still in month 0.
            Assert.All(cpus, c => Assert.Equal(0, c.Month));
            FinishByCalendar(two, 1);
            ToMonthend(two);
            // The month end sets cpusdone once the CPUs' turns have run, which this checks within
            // 10 frames.
            Host.Until(() => (bool)Host.Field(TheGame.Monthend, "cpusdone"), 10);
            Assert.All(cpus, c => Assert.Equal(new[] { 1, 31 }, new[] { c.Month, c.Day }));
            // At least one CPU bought a field, so its cash moved away from the 5,000,000 it
            // started with.
            Assert.Contains(cpus, c => c.Oilfields.Count > 0 && c.Cash != 5000000);

            NextMonth(one);
            Assert.Same(one, TheGame.CurrentPlayer);
            // A new month starts with the first human again, on day 1.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { one.Month, one.Day, TheGame.Round });
            Assert.False(two.Office.Visible);
        });

        [Fact]
        public void AReachedMissionShowsTheWonScreenToTheBestHumanNotTheFirst() => Host.Run(() =>
        {
            TwoHumans(out Player one, out Player two);
            FinishByCalendar(one, 0);
            Host.Until(() => InOffice(two), 300);
            Host.Frames(65);

            // the mission's years have passed, and the second human is the richest
            TheGame.Year = TheGame.MissionYears;
            // Far more cash than anyone else has, so the second human ranks best.
            two.SetCash(500000000);
            FinishByCalendar(two, 1);
            ToMonthend(two);
            Monthend m = TheGame.Monthend;
            // The month end takes A only once its timer is 0 and locked1 is clear.
            Host.Until(() => (int)Host.Field(m, "twait") == 0 && !(bool)Host.Field(m, "locked1"), 3000);
            Host.Press(Buttons.A);
            Host.Until(() => TheGame.Goals.Enabled && !Blender.Blending, 300);
            // The Goals screen belongs to the second human, even though the first human played
            // earlier.
            Assert.Same(two, Host.Field(TheGame.Goals, "player"));
            Assert.Equal(global::OI2.GoalsType.Won, (global::OI2.GoalsType)Host.Field(TheGame.Goals, "type"));
            Assert.Same(TheGame.Goals, two.Focus);
        });

        [Fact]
        public void MonthEndShowsTheTurnsOfTheActiveCpusOnlyWhenOneIsBankrupt() => Host.Run(() =>
        {
            // Explora goes bankrupt; each CPU's logo gets a colour of its own, to be told apart on the screen
            Player p = Host.NewGame();
            // The bankrupt player stays in the list of computer players but not among the active
            // ones.
            TheGame.Players[1].Bankrupt();
            Color[] colours = { Color.Red, Color.Lime, Color.Blue };
            List<Player> cpus = TheGame.GetComputerPlayers();
            for (int i = 0; i < cpus.Count; i++)
            {
                // A one-pixel texture in a colour of its own stands in for each CPU's logo, so a
                // single sampled pixel tells which CPU is drawn.
                cpus[i].gfxcompany = new Texture2D(Host.Game.GraphicsDevice, 1, 1);
                cpus[i].gfxcompany.SetData(new[] { colours[i] });
            }
            FinishByCalendar(p, 0);
            ToMonthend(p);
            HashSet<global::OI2.Company> shown = new HashSet<global::OI2.Company>();
            Color[] pixel = new Color[1];
            Monthend m = TheGame.Monthend;
            // The loop runs one frame at a time while the month end is in its CPU state, and
            // samples the logo spot after each frame.
            while (m.Enabled && (MonthendState)Host.Field(m, "state") == MonthendState.CPU)
            {
                Host.Frames(1);
                Host.Game.GraphicsDevice.GetBackBufferData(new Rectangle(173, 118, 1, 1), pixel, 0, 1);
                // IndexOf gives -1 for a pixel that matches none of the colours, and the k >= 0
                // test skips it.
                if (Array.IndexOf(colours, pixel[0]) is int k && k >= 0)
                {
                    shown.Add(cpus[k].Company);
                }
            }
            // The logos seen must be exactly those of the active CPUs, so the bankrupt one's logo
            // never showed.
            Assert.Equal(TheGame.GetActiveComputerPlayers().Select(c => c.Company).OrderBy(c => c), shown.OrderBy(c => c));
        });

        [Fact]
        public void VideoTutorialFromTheMissionSetupIsSkippedAndTheGameStartsInTheOffice() => Host.Run(() =>
        {
            MissionSetup ms = ToMissionSetup();
            Host.Press(Buttons.Start);
            AssertDialog(2, "WATCH THE VIDEO");
            Host.Press(Buttons.A);    // YES
            VideoEngine video = TheGame.VideoPlayer;
            Host.Frames(60);
            // The mission setup stays visible under the video while it plays.
            Assert.True(video.Enabled && video.Visible && ms.Visible);
            // Back on pad two also skips the video.
            Host.Press(Buttons.Back, 1);
            Player first = TheGame.Players[0];
            Host.Until(() => InOffice(first), 300);
            Assert.False(video.Visible || video.Enabled || ms.Visible);
            Assert.Equal(Mission.Time, TheGame.Mission);
        });

        [Fact]
        public void VideoTutorialFromTheOfficeStartMenuIsSkippedAndTheOfficeHasItsFocusBack() => Host.Run(() =>
        {
            Player p = Host.NewGame();
            Host.Press(Buttons.Start);
            // One push down goes from CONTINUE to VIDEO TUTORIAL.
            Host.Stick(0, -1);
            Host.Press(Buttons.A);
            VideoEngine video = TheGame.VideoPlayer;
            Host.Frames(60);
            Assert.True(video.Enabled && video.Visible);
            // The video holds no player focus, so office input stays idle while it plays.
            Assert.Null(p.Focus);
            // This A skips the video. Five frames later the office must have its focus back,
            // without the press opening the briefcase.
            Host.Press(Buttons.A);
            Host.Frames(5);
            Assert.False(video.Visible || video.Enabled);
            Assert.Same(p.Office, p.Focus);
            Assert.False(p.Briefcase.Visible);    // the skip press did not reach the office
        });

        // the program's way to the player setup: the running game is taken down as the office does it
        // (screens off, focus off, Player.Deconstruct), then the setup shows for pad one
        private static PlayerSetup ToPlayerSetup()
        {
            // The teardown waits for any fade to end first, for up to 600 frames.
            Host.Until(() => !Blender.Blending, 600);
            foreach (IGameComponent c in Host.Game.Components)
            {
                // The Blender stays enabled so that the setup's own fades still run.
                if (c is DrawableGameComponent d && !(c is Blender))
                {
                    d.Enabled = false;
                    d.Visible = false;
                }
            }
            TheGame.RevokePlayerFocus();
            Player.Deconstruct();
            TheGame.PlayerSetup.Show(PlayerIndex.One);
            // Ten frames let the setup show before the first press.
            Host.Frames(10);
            return TheGame.PlayerSetup;
        }

        private static MissionSetup ToMissionSetup()
        {
            // Pad one is on the player setup's human slot, so Start goes on to the mission setup.
            ToPlayerSetup();
            Host.Press(Buttons.Start);
            Host.Until(() => TheGame.MissionSetup.Enabled && !Blender.Blending, 300);
            return TheGame.MissionSetup;
        }

        // a game of two humans through the setups: pad one plays TransOil, pad two Explora
        private static void TwoHumans(out Player one, out Player two)
        {
            // The setup shows for pad one. Here pad two's cursor is moved to company 2's
            // controller row and cycled until pad two plays it.
            ToPlayerSetup();
            Cursor(1, 2, false);
            for (int i = 0; i < 4 && Slot(2) != "Two"; i++)
            {
                SetupPress(Buttons.A, 1);
            }
            Host.Press(Buttons.Start, 0);
            Host.Until(() => TheGame.MissionSetup.Enabled && !Blender.Blending, 300);
            // Pad two's Start raises the tutorial question. The push down picks NO, and A starts
            // the game.
            Host.Press(Buttons.Start, 1);
            Host.Stick(0, -1, 3, 1);
            Host.Press(Buttons.A, 1);
            Player first = TheGame.Players[0];
            one = first;
            two = TheGame.Players[1];
            Host.Until(() => InOffice(first), 300);
            // Pad two's company comes second in the player list.
            Assert.Equal(PlayerIndex.Two, two.Index);
            Host.Frames(65);
        }

        /// <summary>
        /// Reads a private field of the player setup by name, cast to the type the caller names.
        /// </summary>
        private static T Setup<T>(string name) => (T)Host.Field(TheGame.PlayerSetup, name);

        private static int Sel(int pad) => Setup<int[]>("cselection")[pad];

        // a company's controller in the player setup: the pad that plays it, or the CPU's skill
        private static string Slot(int company)
        {
            // Each company's entry holds the pad that plays it, or null for a CPU.
            PlayerIndex? pad = Setup<PlayerIndex?[]>("players")[company];
            return pad != null ? pad.ToString() : Setup<Intelligence[]>("cpus")[company].ToString();
        }

        // the setup takes a press on its release and then no press for 8 frames
        private static void SetupPress(Buttons button, int pad)
        {
            // The 10 frames after the press outlast the setup's 8-frame block on input, so
            // back-to-back calls each count once.
            Host.Press(button, pad);
            Host.Frames(10);
        }

        private static void Cursor(int pad, int company, bool office)
        {
            // Up to four pushes right reach any of the four company columns from any start.
            for (int i = 0; i < 4 && Sel(pad) != company; i++)
            {
                Host.Stick(1, 0, 3, pad);
            }
            // The cursor type is read through Array and Convert, and a value of 1 stands for the
            // office row. One push down moves the cursor to the other row when it is on the wrong
            // one.
            if ((Convert.ToInt32(Setup<Array>("ctype").GetValue(pad)) == 1) != office)
            {
                Host.Stick(0, -1, 3, pad);
            }
            Assert.Equal(company, Sel(pad));
        }

        private static void Repeat(int times, Buttons button)
        {
            // Presses go to Host.Press's default pad.
            for (int i = 0; i < times; i++)
            {
                Host.Press(button);
            }
        }

        /// <summary>
        /// This is false when there is no Messaging component, and also when there is one that is
        /// disabled.
        /// </summary>
        private static bool DialogUp() => Host.Find<Messaging>() is Messaging m && m.Enabled;

        /// <summary>
        /// The dialog's lines are static fields of Messaging: msg1, msg2 and so on.
        /// </summary>
        private static string Line(int n) => (string)Host.Field(typeof(Messaging), "msg" + n);

        private static void AssertDialog(int line, string text)
        {
            Assert.True(DialogUp());
            Assert.Equal(text, Line(line));
        }

        /// <summary>
        /// A running fade counts as not in the office, since pad input is not read during fades.
        /// </summary>
        private static bool InOffice(Player p) => p.Focus == p.Office && p.Office.Enabled && !Blender.Blending;

        private static void Walk(Player p, float x, float y, OfficeState place)
        {
            // The push uses the player's own pad, so with two humans each one moves only their own
            // office.
            Host.Stick(x, y, 3, (int)p.Index);
            Assert.Equal(place, p.Office.State);
        }

        // walks to a place, opens it with A, sees it open and goes back to the office
        private static void Visit(Player p, float x, float y, OfficeState place, Func<bool> opened)
        {
            // A zero push means the player is already on the place.
            if (x != 0 || y != 0)
            {
                Walk(p, x, y, place);
            }
            Assert.Equal(place, p.Office.State);
            Host.Press(Buttons.A, (int)p.Index);
            // Waits until something has taken the office's focus, a dialog or a screen, with any
            // fade finished.
            Host.Until(() => p.Focus != p.Office && !Blender.Blending, 300);
            Assert.True(opened());
            Back(p);
        }

        // dialogs and the telephone take A once their wait is over (NO where a dialog asks)
        private static bool Answer(Player p)
        {
            // This returns false when a fade is running or nothing can be answered, and Back then
            // presses B instead.
            if (Blender.Blending || !(DialogUp() || p.Telephone.Enabled))
            {
                return false;
            }
            // The 90 frames let the dialog's or telephone's wait run out first, so this A is not
            // ignored.
            Host.Frames(90);
            Host.Press(Buttons.A, (int)p.Index);
            return true;
        }

        // leaves whatever the office opened: dialogs and the telephone with A, screens with B
        private static void Back(Player p)
        {
            // Each round either waits out a fade, answers, or presses B. Forty rounds bound the
            // loop, and the assertion after it reports a stuck screen.
            for (int i = 0; i < 40 && !InOffice(p); i++)
            {
                if (Blender.Blending)
                {
                    Host.Frames(5);
                }
                else if (!Answer(p))
                {
                    Host.Press(Buttons.B, (int)p.Index);
                }
            }
            Assert.True(InOffice(p));
            Host.Frames(65);
        }

        private static void FinishByCalendar(Player p, int pad)
        {
            // This expects the office's selection on the briefcase: down to the telephone, down to
            // the drawer, then right to the calendar.
            Host.Stick(0, -1, 3, pad);
            Host.Stick(0, -1, 3, pad);
            Host.Stick(1, 0, 3, pad);
            Assert.Equal(OfficeState.Calendar, p.Office.State);
            Host.Press(Buttons.A, pad);
            AssertDialog(2, "WANT TO FINISH");
            // The dialog's default is NO, so one push down selects YES before A.
            Host.Stick(0, -1, 3, pad);
            Host.Press(Buttons.A, pad);
        }

        // on to the month end, through any important calls the month's end brings
        private static void ToMonthend(Player p)
        {
            // The month's end may bring calls first. Each round answers one or waits 10 frames,
            // for up to 40 rounds, until the month end is enabled with no fade running.
            for (int i = 0; i < 40 && !(TheGame.Monthend != null && TheGame.Monthend.Enabled && !Blender.Blending); i++)
            {
                if (!Answer(p))
                {
                    Host.Frames(10);
                }
            }
            Assert.True(TheGame.Monthend.Visible && TheGame.Monthend.Enabled);
        }

        // the month end counts its coins and runs its news; then A leads to the next month
        private static void NextMonth(Player p)
        {
            Monthend m = TheGame.Monthend;
            // Up to 3000 frames, because the month end accepts A only after it has counted and
            // shown its news.
            Host.Until(() => (int)Host.Field(m, "twait") == 0 && !(bool)Host.Field(m, "locked1"), 3000);
            Host.Press(Buttons.A);
            Host.Until(() => InOffice(p) && !m.Enabled, 300);
            // The next month starts on day 1.
            Assert.Equal(1, p.Day);
            Host.Frames(65);
        }
    }
}
