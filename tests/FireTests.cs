using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using OI2;
using Xunit;
using TheGame = global::OI2.OI2;

namespace OilMagnate.Tests
{
    // A burning oilfield, fought from the office's briefcase: a hired specialist, or the flight and the
    // extinguish mini-game played with the pad
    public class FireTests
    {
        [Fact]
        public void HireASpecialist_OffersCycleBRejectsXSignsAndTheOutcomeIsPhoned()
        {
            Host.Run(() =>
            {
                Player p = Host.NewGame();
                Oilfield field = BurningFields(p, 1)[0];
                Host.Press(Buttons.A);
                Assert.Same(p.Briefcase, p.Focus);

                // HIRE SPECIALIST: a day passes, the contract shows offer one; A cycles x1 / x2 / x4 and back
                int price = p.ExtinguishSpecialistPrice;
                Host.Press(Buttons.A);
                ExtinguishContract contract = p.ExtinguishContract;
                Assert.Same(contract, p.Focus);
                int[] factor = { 1, 2, 4 };
                string[] chance = { "50 %", "70 %", "90 %" };
                // Four rounds with three presses between them: x1, x2, x4 and then x1 again, so
                // the last round checks that the offer wraps back.
                for (int i = 0; i <= 3; i++)
                {
                    // The cost shown is the base price times the factor; a price of 1000 shows
                    // 2000 on the second round and 1000 again on the fourth.
                    Assert.Equal(Strings.Cash2StringF(price * factor[i % 3]), Host.Field(contract, "strcosts"));
                    Assert.Equal(chance[i % 3], Host.Field(contract, "strsuccess"));
                    if (i < 3)
                    {
                        Host.Press(Buttons.A);
                    }
                }

                // B rejects: nothing paid, the briefcase again
                int cash = p.Cash;
                Host.Press(Buttons.B);
                Assert.Same(p.Briefcase, p.Focus);
                Assert.Equal(cash, p.Cash);
                Assert.False(field.IsExtinguisherActive);

                // X signs the offer shown (x1, 50 %): paid, signed, back in the briefcase
                Host.Press(Buttons.A);
                Assert.Same(contract, p.Focus);
                Host.Press(Buttons.X);
                // Signing the x1 offer charges exactly the base price read before the contract
                // opened.
                Assert.Equal(cash - price, p.Cash);
                Assert.True(field.IsExtinguisherActive);
                Host.Until(() => p.Focus == p.Briefcase, 400);
                Assert.False(contract.Visible);

                // while he works (7 to 11 days for this offer) the field burns no further; then he phones
                float damage = field.Damage;
                int days = 0;
                // The 20-day cap ends the loop if the field never goes out; the InRange below then
                // fails.
                while (field.IsBurning && days < 20)
                {
                    // The damage must stay frozen on every day the specialist works, not only when
                    // he is done.
                    Assert.Equal(damage, field.Damage);
                    p.AddDay();
                    days++;
                }
                Assert.InRange(days, 8, 12);
                Assert.False(field.IsExtinguisherActive);
                TelephoneCall call = Outcome(p);
                if (call.Type == CallType.TedSuccess)
                {
                    Assert.True(field.Drilled);
                    Assert.Equal(damage, field.Damage);
                    Assert.Contains("DELIVERING 90% OF ITS CAPACITY", call.Message);
                }
                else
                {
                    Assert.Equal(CallType.TedFail, call.Type);
                    Assert.False(field.Drilled);
                    Assert.True(field.Damage >= 0.65f);
                    Assert.Contains("DELIVERING 0% OF ITS CAPACITY", call.Message);
                }
                // The field's own stored result must agree with the call the player got.
                Assert.Equal((bool)Host.Field(field, "extresult"), call.Type == CallType.TedSuccess);
            });
        }

        [Fact]
        public void HireASpecialist_DamageWarnsOrRefusesAndAHeavilyDamagedFieldDeliversNothing()
        {
            Host.Run(() =>
            {
                Player p = Host.NewGame();
                List<Oilfield> fields = BurningFields(p, 2);
                Host.Press(Buttons.A);
                Assert.Same(p.Briefcase, p.Focus);
                // The contract offers the first of OpenBurningOilfields, which Warning asserts, so
                // 'first' comes from that list. 'second' is the other bought field, expected to be
                // offered once 'first' has its specialist.
                Oilfield first = p.OpenBurningOilfields[0];
                Oilfield second = fields.First(f => f != first);
                int cash = p.Cash;

                // quite damaged (35 %): warned; LET IT BE rejects
                Assert.Equal(new[] { "IS ALREADY QUITE", "TRY YOUR BEST", "LET IT BE" }, Warning(p, first, 0.3f, false));
                Assert.Same(p.Briefcase, p.Focus);
                Assert.Equal(cash, p.Cash);
                Assert.False(first.IsExtinguisherActive);

                // heavily damaged (55 %): warned; DO IT ANYWAY signs
                int price = p.ExtinguishSpecialistPrice;
                Assert.Equal(new[] { "IS ALREADY HEAVILY", "DO IT ANYWAY", "LET IT BE" }, Warning(p, first, 0.5f, true));
                Assert.Equal(cash - price, p.Cash);
                Assert.True(first.IsExtinguisherActive);
                Host.Until(() => p.Focus == p.Briefcase, 400);

                // beyond remedy (90 %): refused, nothing paid
                cash = p.Cash;
                // A refusal has a single option, so the third entry stays null.
                Assert.Equal(new[] { "SITUATION IS", "OKAY", null }, Warning(p, second, 0.85f, false));
                Assert.Same(p.Briefcase, p.Focus);
                Assert.Equal(cash, p.Cash);
                Assert.False(second.IsExtinguisherActive);

                // the specialist on the heavily damaged field phones: whatever the outcome, it delivers nothing
                for (int i = 0; i < 20 && first.IsBurning; i++)
                {
                    p.AddDay();
                }
                TelephoneCall call = Outcome(p);
                Assert.Contains("DELIVERING 0% OF ITS CAPACITY", call.Message);
                Assert.Equal(0, first.GetDailyOil(30));
            });
        }

        [Fact]
        public void ExtinguishYourself_TheFlightTheMiniGameWonByPadTheResultAndBackToTheBriefcase()
        {
            Host.Run(() =>
            {
                Player p = Host.NewGame();
                Oilfield field = BurningFields(p, 1)[0];
                Extinguish ext = Fly(p);
                Worker worker = (Worker)Host.Field(ext, "worker");
                List<Tower> towers = (List<Tower>)Host.Field(ext, "towers");

                // 6000 frames bound the game; Play returns early once the state leaves Extinguish.
                Play(worker, towers, 6000);
                Assert.Equal(ExtinguishState.Finish, Extinguish.State);
                Assert.All(towers.Where(t => t.State != BurningState.Deco), t => Assert.True(t.State == BurningState.Extinguished || t.State == BurningState.Destroyed));
                Assert.True(worker.Lives > 0);
                // CurrentEnergy must be at least half the value in 'senergy'.
                Assert.True(Tower.CurrentEnergy / (float)Host.Field(ext, "senergy") >= 0.5f);

                // the result box over the plane: days, damage, restriction; the field is out
                int day = p.Day;
                Host.Until(() => Boxed() && !Blender.Blending, 600);
                Assert.Equal(new[] { "EXTINGUISHED", "SUCCESSFULLY" }, new[] { Msg(1), Msg(2) });
                Assert.False(field.IsBurning);
                Assert.True(field.Drilled);
                Assert.True(field.Damage < 0.5f);
                // The sixth line starts with a day count; a line starting "3 " means the day must
                // have moved on by three.
                Assert.Equal(day + int.Parse(Msg(6).Split(' ')[0]), p.Day);
                // The percentage is truncated, not rounded: a damage of 0.347 shows "34 %".
                Assert.Equal(((int)(field.Damage * 100)) + " %", Msg(7));
                Assert.Equal(field.DamageDuration + " MTH", Msg(8));

                // OKAY: back in the office, the briefcase open
                Host.Press(Buttons.A);
                Host.Until(() => !Blender.Blending && p.Focus == p.Briefcase, 600);
                Assert.True(p.Office.Visible && p.Briefcase.Visible);
                Assert.False(Player.Airplane.Visible || ext.Visible);
            });
        }

        [Fact]
        public void ExtinguishYourself_ThreeDynamitesATowerAndTheLastLifeLostIsAFailure()
        {
            Host.Run(() =>
            {
                Player p = Host.NewGame();
                Oilfield field = BurningFields(p, 1)[0];
                Extinguish ext = Fly(p);
                Worker worker = (Worker)Host.Field(ext, "worker");
                List<Tower> towers = (List<Tower>)Host.Field(ext, "towers");
                Assert.Equal(3, worker.Lives);
                Assert.Equal(12, worker.Dynamites.Count(d => d.State == DynamitState.Pocket));

                // two lives already lost (the worker is back at the start); at the nearest tower A four times sets
                // three dynamites, and he stays there
                worker.Lives = 1;
                Tower tower = towers.Where(Burning).OrderBy(t => Vector2.Distance(t.Position, worker.Position)).First();
                Walk(worker, towers, tower);
                // The fourth press sets nothing, as one tower takes three at most, so the pocket
                // holds 12 - 3 = 9.
                for (int i = 0; i < 4; i++)
                {
                    Host.Press(Buttons.A);
                }
                Assert.Equal(3, tower.DynamiteCount);
                Assert.Equal(9, worker.Dynamites.Count(d => d.State == DynamitState.Pocket));
                // He stays by the tower, so its blast costs the last life and ends the game.
                Host.Until(() => Extinguish.State == ExtinguishState.Finish, 500);
                Assert.Equal(0, worker.Lives);
                Assert.Contains(towers, Burning);

                // the result: failed, and the field stays badly damaged
                Host.Until(() => Boxed() && !Blender.Blending, 600);
                Assert.Equal(new[] { "EXTINGUISH", "FAILED" }, new[] { Msg(1), Msg(2) });
                Assert.False(field.IsBurning);
                Assert.False(field.Drilled);
                // 0.9 to 1, less the two days the result adds, in each of which the field regenerates by 1/180,
                // and a float's rounding (in single precision the worst case lands on the bound itself)
                Assert.InRange(field.Damage, 0.9f - 2 / 180f - 1e-6f, 1f);
                Host.Press(Buttons.A);
                Host.Until(() => !Blender.Blending && p.Focus == p.Briefcase, 600);
            });
        }

        // fields the player buys (the cheapest), set on fire the way a sabotage does (Oilfield.LetItBurn)
        private static List<Oilfield> BurningFields(Player p, int count)
        {
            // Only free or government fields, cheapest first, so buying with the starting cash is
            // expected to succeed. With fewer such fields the list comes back shorter than
            // 'count'.
            List<Oilfield> fields = Player.Worldmap.Continents.SelectMany(c => c.Oilfields.Cast<Oilfield>())
                .Where(o => o != null && (o.Owner == null || o.Owner == Player.Government)).OrderBy(o => o.CurrentPrice).Take(count).ToList();
            foreach (Oilfield o in fields)
            {
                Assert.True(p.BuyOilfield(o));
                o.LetItBurn();
            }
            return fields;
        }

        // the specialist's call among the player's telephone messages
        private static TelephoneCall Outcome(Player p)
        {
            // Last throws if no specialist call has come in yet.
            return ((List<TelephoneCall>)Host.Field(p.Telephone, "direct")).Last(c => c.Type == CallType.TedSuccess || c.Type == CallType.TedFail);
        }

        // the player lets days pass until the field's damage reaches at least 'from', opens the contract (a day more),
        // presses X and answers the message (the first option or not); returns its second line and its options
        private static string[] Warning(Player p, Oilfield field, float from, bool first)
        {
            // The damage grows only as days pass; the wait ends on the first day at or past
            // 'from'.
            while (field.Damage < from)
            {
                p.AddDay();
            }
            Host.Press(Buttons.A);
            Assert.Same(p.ExtinguishContract, p.Focus);
            Assert.Same(field, Host.Field(p.ExtinguishContract, "oilfield"));
            Host.Press(Buttons.X);
            Assert.True(Boxed());
            // opt2 is read only for a Double box; a single-option box leaves the third entry null.
            string[] shown = { (string)Host.Field(typeof(Messaging), "msg2"), (string)Host.Field(typeof(Messaging), "opt1"), null };
            if (Host.Field(typeof(Messaging), "style").ToString() == "Double")
            {
                shown[2] = (string)Host.Field(typeof(Messaging), "opt2");
                if (!first)
                {
                    // Stick down moves the choice to the second option before A answers.
                    Host.Stick(0, -1);
                }
            }
            Host.Press(Buttons.A);
            Assert.False(Boxed());
            return shown;
        }

        private static bool Boxed()
        {
            // 'messaging' is null until the first box has been made.
            object m = Host.Field(typeof(Messaging), "messaging");
            return m != null && ((Messaging)m).Enabled;
        }

        private static string Msg(int i)
        {
            return (string)Host.Field(typeof(Messaging), "msg" + i);
        }

        // briefcase: the stick to EXTINGUISH YOURSELF, A; the plane flies and the worker drops into the mini-game
        private static Extinguish Fly(Player p)
        {
            Host.Press(Buttons.A);
            Assert.Same(p.Briefcase, p.Focus);
            Host.Stick(1, 0);
            Host.Press(Buttons.A);
            Host.Until(() => p.Focus == Player.Airplane, 200);
            Extinguish ext = (Extinguish)Host.Field(Player.Airplane, "extinguish");
            Host.Until(() => p.Focus == ext && !Blender.Blending, 1500);
            Assert.Equal(Difficulty.Easy, (Difficulty)Host.Field(ext, "difficulty"));
            Worker worker = (Worker)Host.Field(ext, "worker");
            // Steering starts only after 'workerfall' reaches 530, once the drop into the
            // mini-game is through.
            Host.Until(() => (int)Host.Field(worker, "workerfall") >= 530, 400);
            return ext;
        }

        private static bool Burning(Tower t)
        {
            return t.State == BurningState.High || t.State == BurningState.Medium || t.State == BurningState.Low;
        }

        // towers with dynamite set; those whose fuse is short (under 240 frames) are dangerous to be near
        private static List<Tower> Armed(Worker worker, bool soon)
        {
            // 'soon' keeps only fuses whose timer is under 120. Distinct is needed because one
            // tower can carry up to three dynamites.
            return worker.Dynamites.Where(d => d.State == DynamitState.Set && (!soon || (int)Host.Field(d, "timer") < 120))
                .Select(d => (Tower)Host.Field(d, "tower")).Distinct().ToList();
        }

        // explosions needed to put the tower out, from its energy when the fuse will have burnt (3 at most at once)
        private static int Need(Tower t)
        {
            // 0.05 comes off for each 200-frame step the clock passes in the next 345 frames.
            float e = t.Energy - 0.05f * ((TheGame.Time + 345) / 200 - TheGame.Time / 200);
            // Adds a dynamite while the energy left after one more 0.2 would still be above 0.3,
            // up to three. e = 0.6 gives 2: 0.6 becomes 0.4, and 0.2 is not above 0.3. e = 0.9
            // gives 3.
            int n = 1;
            while (n < 3 && e - 0.2f > 0.3f)
            {
                e -= 0.2f;
                n++;
            }
            return n;
        }

        // plays as a player would: walks to the nearest burning tower no dynamite waits at, sets what it needs there,
        // and keeps away from towers about to blow
        private static void Play(Worker worker, List<Tower> towers, int frames)
        {
            for (int f = 0; f < frames && Extinguish.State == ExtinguishState.Extinguish; f++)
            {
                List<Tower> armed = Armed(worker, false);
                Tower target = null;
                // With no dynamite left there is no target, and Step heads for the nearest safe
                // place.
                if (worker.Dynamites.Any(d => d.State == DynamitState.Pocket))
                {
                    target = towers.Where(t => Burning(t) && !armed.Contains(t)).OrderBy(t => Vector2.Distance(t.Position, worker.Position)).FirstOrDefault();
                }
                // 29 px is the reach Walk also uses. Nothing is set while a short fuse burns
                // within 100 px.
                if (target != null && Vector2.Distance(target.Position, worker.Position) < 29 && !Near(Armed(worker, true), worker.Position))
                {
                    // The stick is centred first so the worker does not walk off between presses.
                    Axis(0, 0);
                    for (int n = Need(target); n > 0; n--)
                    {
                        Host.Press(Buttons.A);
                    }
                    // Each Press already runs 15 frames, so this round skips Step.
                    continue;
                }
                Step(worker, towers, target);
            }
            Axis(0, 0);
        }

        // walks to the tower
        private static void Walk(Worker worker, List<Tower> towers, Tower tower)
        {
            for (int f = 0; f < 2000 && Vector2.Distance(tower.Position, worker.Position) >= 29; f++)
            {
                Step(worker, towers, tower);
            }
            Axis(0, 0);
            // Two frames with the stick centred before the presses that follow.
            Host.Frames(2);
        }

        private static bool Near(List<Tower> armed, Vector2 at)
        {
            return armed.Any(t => Vector2.Distance(t.Position, at) < 100);
        }

        // one frame of walking: the stick toward the next cell of the shortest way (2 px cells, around the towers) to
        // the tower when there is one, else (or when a fuse near him is short) to the nearest safe place
        private static void Step(Worker worker, List<Tower> towers, Tower target)
        {
            // 489 x 72 cells of 2 px from (151, 432) cover x 151..1127 and y 432..574.
            const int W = 489, H = 72;
            List<Tower> armed = Armed(worker, true);
            bool fleeing = Near(armed, worker.Position);
            // The grid is rebuilt only when the tower list, the target, fleeing or the armed set
            // changes. The list's hash tells one test's towers from the previous test's, since
            // 'planned' and 'distances' are static.
            string plan = towers.GetHashCode() + " " + towers.IndexOf(target) + " " + fleeing + " " + string.Join(",", armed.Select(t => towers.IndexOf(t)));
            if (plan != planned)
            {
                planned = plan;
                distances = new int[W, H];
                bool[,] open = new bool[W, H];
                Queue<Point> queue = new Queue<Point>();
                for (int x = 0; x < W; x++)
                {
                    for (int y = 0; y < H; y++)
                    {
                        Vector2 v = new Vector2(151 + 2 * x, 432 + 2 * y);
                        bool safe = !Near(armed, v);
                        // Cells within 26 px of any tower are walls. Unsafe cells are walls too
                        // unless he is fleeing, when he may have to cross them to get out.
                        open[x, y] = !towers.Any(t => Vector2.Distance(t.Position, v) < 26) && (fleeing || safe);
                        distances[x, y] = -1;
                        // Goals are safe open cells: any of them when fleeing or without a target,
                        // else those within 28.5 px of the target. That is inside the 29 px Play
                        // needs before setting dynamite.
                        if (open[x, y] && safe && (fleeing || target == null || Vector2.Distance(target.Position, v) < 28.5f))
                        {
                            distances[x, y] = 0;
                            queue.Enqueue(new Point(x, y));
                        }
                    }
                }
                while (queue.Count > 0)
                {
                    Point c = queue.Dequeue();
                    // The eight neighbours plus the cell itself, which already has a distance and
                    // is skipped.
                    for (int i = 0; i < 9; i++)
                    {
                        int x = c.X + i % 3 - 1, y = c.Y + i / 3 - 1;
                        if (x >= 0 && y >= 0 && x < W && y < H && distances[x, y] < 0 && open[x, y])
                        {
                            distances[x, y] = distances[c.X, c.Y] + 1;
                            queue.Enqueue(new Point(x, y));
                        }
                    }
                }
            }
            int wx = (int)Math.Round((worker.Position.X - 151) / 2), wy = (int)Math.Round((worker.Position.Y - 432) / 2);
            Point best = new Point(wx, wy);
            int bestdist = int.MaxValue;
            for (int i = 0; i < 9; i++)
            {
                // Clamped so a worker at the grid's edge still reads inside the arrays.
                int x = Math.Clamp(wx + i % 3 - 1, 0, W - 1), y = Math.Clamp(wy + i / 3 - 1, 0, H - 1);
                // If no neighbour is reachable, 'best' stays his own cell and he only nudges
                // toward its centre.
                if (distances[x, y] >= 0 && distances[x, y] < bestdist)
                {
                    bestdist = distances[x, y];
                    best = new Point(x, y);
                }
            }
            Vector2 to = new Vector2(151 + 2 * best.X, 432 + 2 * best.Y) - worker.Position;
            // Under half a pixel counts as arrived on that axis. y is negated because the screen's
            // y grows downward and Axis takes y up.
            Axis(Math.Abs(to.X) < 0.5f ? 0 : Math.Sign(to.X), Math.Abs(to.Y) < 0.5f ? 0 : -Math.Sign(to.Y));
            Host.Frames(1);
        }

        private static string planned;
        private static int[,] distances;

        // the left stick of pad one held (x, y up), frame after frame
        private static void Axis(float x, float y)
        {
            IntPtr pad = ((IntPtr[])Host.Field(typeof(Host), "pads"))[0];
            // Any left value sends the full -32768; right maps 1 to 32767.
            SDL_JoystickSetVirtualAxis(pad, 0, (short)(x < 0 ? -32768 : x * 32767));
            // SDL's y axis points down, so up (y > 0) sends -32768 and y = -1 sends 32767.
            SDL_JoystickSetVirtualAxis(pad, 1, (short)(y > 0 ? -32768 : -y * 32767));
        }

        [DllImport("libSDL2-2.0.so.0")]
        private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
    }
}
