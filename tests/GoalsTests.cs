using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using TheGame = global::OI2.OI2;
using Player = global::OI2.Player;
using Goals = global::OI2.Goals;

namespace OilMagnate.Tests
{
    /// <summary>
    /// Drives whole missions through the pads as a player would. The game's members are static, so
    /// every value a test changes is put back in a finally.
    /// </summary>
    public class GoalsTests
    {
        // the office calendar as a player uses it: up to the drawer, right to the calendar, A, "YES", A
        private static void FinishMonthAtTheCalendar(Player player)
        {
            // Input is read only once the office's wait is 0 and no fade runs. The pushes below
            // are sent only after that.
            Host.Until(() => player.Focus == player.Office && (int)Host.Field(player.Office, "wait") == 0 && !global::OI2.Blender.Blending, 600);
            Host.Stick(0, 1);
            Host.Stick(1, 0);
            Assert.Equal(global::OI2.OfficeState.Calendar, player.Office.State);
            Host.Press(Buttons.A);
            // A on the calendar asks first. The month ends only after the push down selects YES
            // and A confirms it.
            Assert.True(Messaging.Enabled);
            Host.Stick(0, -1);
            Host.Press(Buttons.A);
        }

        // the month end screen counts its coins, then A closes it
        private static void PassMonthend(int pad = 0)
        {
            global::OI2.Monthend monthend = TheGame.Monthend;
            // The coins are counted first, so A is sent only once twait is 0 and no fade runs.
            Host.Until(() => monthend.Enabled && (int)Host.Field(monthend, "twait") == 0 && !global::OI2.Blender.Blending, 3000);
            Host.Press(Buttons.A, pad);
        }

        // A on a message once its wait is over
        private static void AnswerMessage()
        {
            // wait is a static field of Messaging, so it is read through the type rather than an
            // instance.
            Host.Until(() => (int)Host.Field(typeof(global::OI2.Messaging), "wait") <= 0, 200);
            Host.Press(Buttons.A);
        }

        private static global::OI2.Messaging Messaging
        {
            get { return Host.Find<global::OI2.Messaging>(); }
        }

        [Fact]
        public void ATimeMissionPlaysToItsResultAndANewGameFollows()
        {
            Host.Run(() =>
            {
                // MissionYears is static and would outlive this test, so it is restored in
                // finally.
                int years = TheGame.MissionYears;
                try
                {
                    Player human = Host.NewGame();
                    // With one mission year, the result follows the twelfth month end.
                    TheGame.MissionYears = 1;

                    // in the office, with debugging on, Back held on pad one shows the goal status overlay, and only while held
                    TheGame.isdebug = true;
                    // Back is held rather than pressed because the overlay shows only while it is
                    // down. The overlay is Visible with debugview set, but not Enabled.
                    Host.Hold(Buttons.Back, true);
                    Host.Frames(5);
                    Assert.True(TheGame.Goals.Visible && (bool)Host.Field(TheGame.Goals, "debugview") && !TheGame.Goals.Enabled);
                    Host.Hold(Buttons.Back, false);
                    Host.Frames(5);
                    Assert.False(TheGame.Goals.Visible);
                    TheGame.isdebug = false;

                    // twelve months: the year is over with the twelfth month end; before it the human has struck it rich
                    for (int m = 1; m <= 12; m++)
                    {
                        if (m == 12)
                        {
                            // 500 M in cash makes the human the best player by cash plus
                            // investments before the last month end.
                            human.SetCash(500000000);
                        }
                        FinishMonthAtTheCalendar(human);
                        // The twelfth month end is passed below on pad two, so the loop leaves it
                        // open.
                        if (m < 12)
                        {
                            PassMonthend();
                            Host.Until(() => human.Month == m + 1 && human.Focus == human.Office && human.Office.Enabled, 600);
                        }
                    }

                    // the twelfth month end closes on pad two's A while pad one's A, pressed on it too, is let go during
                    // the fade: the Controller hands that release on after the fade, and the result page stays for it
                    Host.Hold(Buttons.A, true);
                    // Pad two closes the month end while pad one's A is still held, so pad one's
                    // release falls during the fade.
                    PassMonthend(1);
                    Host.Hold(Buttons.A, false);
                    Goals goals = TheGame.Goals;
                    Host.Until(() => goals.Enabled && !global::OI2.Blender.Blending, 600);
                    // 90 frames after the fade the page must still be Result. The release handed
                    // on after the fade must not act as an A on the page.
                    Host.Frames(90);
                    Assert.True(goals.State == global::OI2.GoalsState.Result && !global::OI2.Blender.Blending);

                    // the result page: won, for the human, who is the best player
                    Assert.Equal(1, TheGame.Year);
                    Assert.Same(human, TheGame.BestPlayer);
                    Assert.Equal(global::OI2.GoalsType.Won, (global::OI2.GoalsType)Host.Field(goals, "type"));
                    Assert.Same(human, Host.Field(goals, "player"));
                    Assert.Same(goals, human.Focus);
                    Assert.True(goals.Visible && !human.Office.Visible && !TheGame.Monthend.Visible);

                    // the debug overlay leaves a real result page alone
                    TheGame.isdebug = true;
                    Host.Hold(Buttons.Back, true);
                    Host.Frames(10);
                    // With isdebug on, Back must not swap a real result page for the debug
                    // overlay.
                    Assert.False((bool)Host.Field(goals, "debugview"));
                    Host.Hold(Buttons.Back, false);
                    Host.Frames(10);
                    TheGame.isdebug = false;
                    Assert.True(goals.Enabled && goals.Visible);
                    Assert.Equal(global::OI2.GoalsState.Result, goals.State);

                    // A: the statistics page, the human (ALL AMERICAN OIL, second in the sorted list) marked best
                    Host.Press(Buttons.A);
                    // The statistics page takes A only once its wait is 0.
                    Host.Until(() => goals.State == global::OI2.GoalsState.Statistics && (int)Host.Field(goals, "wait") == 0, 600);
                    // isbest is indexed by the sorted list, not by the order of Players, so the
                    // human is at index 1.
                    Assert.Equal(new[] { false, true, false, false }, (bool[])Host.Field(goals, "isbest"));
                    Assert.True(goals.Visible);

                    // A: the game is taken down and the player setup shown
                    Host.Press(Buttons.A);
                    Host.Until(() => TheGame.PlayerSetup.Enabled && !global::OI2.Blender.Blending, 600);
                    Assert.False(goals.Visible || goals.Enabled);
                    // Taking the game down empties Players, so the second game builds four new
                    // ones.
                    Assert.Empty(TheGame.Players);

                    // a second game: pad one is already a human in the setup; Start, Start, tutorial "NO"
                    Host.Press(Buttons.Start);
                    Host.Until(() => TheGame.MissionSetup.Enabled && !global::OI2.Blender.Blending, 600);
                    Host.Press(Buttons.Start);
                    Assert.True(Messaging.Enabled);
                    Host.Stick(0, -1);
                    Host.Press(Buttons.A);
                    // The new game is up once four players exist and pad one's office has focus
                    // after the fade.
                    Host.Until(() => TheGame.Players.Count == 4 && TheGame.Players[0].Office.Enabled && TheGame.Players[0].Focus == TheGame.Players[0].Office && !global::OI2.Blender.Blending, 600);
                    Player second = TheGame.Players[0];
                    Assert.False(second.IsCPU);
                    Assert.Equal(PlayerIndex.One, second.Index);
                    Assert.False(TheGame.MissionSetup.Enabled || TheGame.PlayerSetup.Enabled);
                    Assert.Equal(global::OI2.Mission.Time, TheGame.Mission);
                    Assert.Equal(0, TheGame.Year);
                    // Every game gets its own Goals, so the old result page cannot come back.
                    Assert.NotSame(goals, TheGame.Goals);

                    // its first month end
                    FinishMonthAtTheCalendar(second);
                    PassMonthend();
                    Host.Until(() => second.Month == 2 && second.Focus == second.Office && second.Office.Enabled, 600);
                    // With one mission year and Year 0, the first month end must not open the
                    // goals.
                    Assert.False(TheGame.Goals.Enabled);
                }
                finally
                {
                    // These run even when an assertion fails, because this static state carries
                    // into the next test.
                    TheGame.MissionYears = years;
                    TheGame.isdebug = false;
                    Host.Hold(Buttons.Back, false);
                }
            });
        }

        [Fact]
        public void TheBestPlayerIsMeasuredByTheMissionsGoal()
        {
            Host.Run(() =>
            {
                // Mission is static and is restored in finally.
                global::OI2.Mission mission = TheGame.Mission;
                try
                {
                    Player human = Host.NewGame();
                    Player explora = TheGame.Players[1], interoil = TheGame.Players[2], transoil = TheGame.Players[3];
                    // Cash plus investments: human 10 M, Explora 9 M, InterOil 9 M, TransOil 1 M.
                    // Investments alone: InterOil's 9 M beats the human's 8 M.
                    human.SetCash(2000000);
                    human.SetInvestment(8000000);
                    explora.SetCash(9000000);
                    explora.SetInvestment(0);
                    interoil.SetCash(0);
                    interoil.SetInvestment(9000000);
                    transoil.SetCash(1000000);
                    transoil.SetInvestment(0);

                    // time: cash and investments together
                    TheGame.Mission = global::OI2.Mission.Time;
                    Assert.Same(human, TheGame.BestPlayer);

                    // capital: investments only
                    TheGame.Mission = global::OI2.Mission.Capital;
                    Assert.Same(interoil, TheGame.BestPlayer);

                    // share: the output of drilled fields; TransOil gets a drilled field
                    global::OI2.Oilfield field = null;
                    // Takes the first free field with output on the first continent. It becomes
                    // the only drilled field, so TransOil's share is the largest.
                    foreach (global::OI2.Oilfield f in global::OI2.Player.Worldmap.Continents[0].Oilfields)
                    {
                        if (field == null && f.Owner == null && f.TheoreticOutput > 0)
                        {
                            field = f;
                        }
                    }
                    transoil.ReceiveOilfield(field);
                    // Share counts only drilled fields, so without this the field adds nothing to
                    // TransOil.
                    field.Drilled = true;
                    TheGame.Mission = global::OI2.Mission.Share;
                    Assert.Same(transoil, TheGame.BestPlayer);

                    // bankrupt: the first human still in business, however poor, and none once he is bankrupt
                    TheGame.Mission = global::OI2.Mission.Bankrupt;
                    Assert.Same(human, TheGame.BestPlayer);
                    human.Bankrupt();
                    // No other player qualifies, so BestPlayer is null rather than a CPU.
                    Assert.Null(TheGame.BestPlayer);
                }
                finally
                {
                    TheGame.Mission = mission;
                }
            });
        }

        [Fact]
        public void ThreeRuinedMonthsBankruptThePlayerAndShowTheLostScreen()
        {
            Host.Run(() =>
            {
                Player human = Host.NewGame();

                // a month in good standing, then three months more than 5 M in debt
                for (int m = 1; m <= 4; m++)
                {
                    if (m == 2)
                    {
                        // Set once, before the second month end. From then on the human is more
                        // than 5 M in debt, so months 2, 3 and 4 are the three ruined ones.
                        human.SetCash(-6000000);
                    }
                    Host.Until(() => human.Focus == human.Office && !global::OI2.Blender.Blending, 600);
                    human.FinishMonth();
                    PassMonthend();
                    Host.Until(() => human.Month == m + 1 && human.Office.Enabled && !global::OI2.Blender.Blending, 600);
                    // Bankruptcy comes only with the fourth month end, the third in debt.
                    Assert.Equal(m == 4, human.IsBankrupt);
                    if (m >= 2)
                    {
                        // a warning after one and two ruined months, the end after the third
                        Assert.True(Messaging.Enabled);
                        Assert.Same(Messaging, human.Focus);
                        // The third line tells a warning apart from the end.
                        Assert.Equal(m == 4 ? "YOU HAVE LOST !" : "ACTION REQUIRED !", (string)Host.Field(typeof(global::OI2.Messaging), "msg3"));
                        AnswerMessage();
                    }
                    else
                    {
                        Assert.Same(human.Office, human.Focus);
                    }
                }

                // the lost screen, for the human
                Goals goals = TheGame.Goals;
                Host.Until(() => goals.Enabled && !global::OI2.Blender.Blending, 600);
                Assert.Equal(global::OI2.GoalsType.Lost, (global::OI2.GoalsType)Host.Field(goals, "type"));
                Assert.Same(human, Host.Field(goals, "player"));
                Assert.Same(goals, human.Focus);
                Assert.False(human.Office.Visible);
                // isbankrupt is indexed like isbest, with the human at index 1.
                Assert.Equal(new[] { false, true, false, false }, (bool[])Host.Field(goals, "isbankrupt"));
            });
        }
    }
}
