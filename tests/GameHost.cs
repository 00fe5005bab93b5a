using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using TheGame = global::OI2.OI2;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OilMagnate.Tests
{
    // The one game of the test process. MonoGame allows one game a process and wants every graphics call on the
    // thread that made it, so the game lives on a thread of its own and every test step runs there (Host.Run).
    // The game is made the way Main makes it, and it is started the way a player starts it: the intro runs to the
    // title screen, and Start on pad one opens the player setup.
    public static class Host
    {
        public static TheGame Game;
        public static bool TitleReached;
        public static bool PlayerSetupAfterStart;

        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static Thread thread;
        private static MethodInfo pump;
        private static object platform;
        private static readonly IntPtr[] pads = new IntPtr[2];

        public static void Run(Action steps)
        {
            // The lock serialises Run calls; the first call starts the thread and the game before
            // its own steps.
            lock (work)
            {
                if (thread == null)
                {
                    thread = new Thread(Loop) { IsBackground = true, Name = "game" };
                    thread.Start();
                    // Start also runs on the game thread, like every step after it.
                    Execute(Start);
                }
                Execute(steps);
            }
        }

        private static void Execute(Action steps)
        {
            Exception failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // The step runs on the game thread. An exception is kept and the event is always
                // set, so the caller never waits forever.
                work.Add(() =>
                {
                    try { steps(); }
                    catch (Exception e) { failure = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (failure != null)
            {
                // Rethrown on the test's thread with the original stack, so xUnit reports the
                // failing assertion.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        private static void Loop()
        {
            // Blocks for the next step and runs them one at a time. The thread is a background
            // one, so it never keeps the process alive.
            foreach (Action a in work.GetConsumingEnumerable())
            {
                a();
            }
        }

        private static void Start()
        {
            Game = new TheGame(new Point(1280, 720));
            typeof(TheGame).GetField("game", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Game);
            // No fixed step, no sleep when inactive and no vsync, so a frame costs only the time
            // of one Tick.
            Game.IsFixedTimeStep = false;
            Game.InactiveSleepTime = TimeSpan.Zero;
            ((GraphicsDeviceManager)Game.Services.GetService(typeof(IGraphicsDeviceManager))).SynchronizeWithVerticalRetrace = false;
            // One frame initialises graphics and content without entering Game.Run, whose loop
            // would never hand control back.
            Game.RunOneFrame();
            platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            // SdlRunLoop is the platform's event pump; Frames calls it by hand because Game.Run
            // never runs.
            pump = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < pads.Length; i++)
            {
                // 15 buttons, one for each entry of 'order'; 6 axes and no hats.
                int index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
                pads[i] = SDL_JoystickOpen(index);
            }
            // Two frames so the new pads' attach events are pumped before any input.
            Frames(2);

            // the intro: company logos, then the title screen; Start there opens the player setup
            global::OI2.Intro intro = Find<global::OI2.Intro>();
            // 'wait' must also have run out, so the Start press lands on a title screen ready for
            // it.
            Until(() => (int)Field(intro, "state") == (int)global::OI2.IntroState.TitleScreen && (int)Field(intro, "wait") == 0, 2000);
            TitleReached = intro.Visible;
            Press(Buttons.Start);
            Until(() => TheGame.PlayerSetup.Enabled && !global::OI2.Blender.Blending, 600);
            PlayerSetupAfterStart = !intro.Visible && TheGame.PlayerSetup.Visible;
        }

        // a new game as the program's debug start makes it (OI2.CreateDebugGame): pad one's human (ALL AMERICAN OIL)
        // against three CPUs, in the office of its first month; whatever ran before is taken down the way the office
        // leaves a game for the player setup (focus off, Player.Deconstruct)
        public static global::OI2.Player NewGame()
        {
            // Waits out any blend first so the teardown does not start mid-transition.
            Until(() => !global::OI2.Blender.Blending, 600);
            HideScreens();
            TheGame.RevokePlayerFocus();
            global::OI2.Player.Deconstruct();
            Game.CreateDebugGame();
            global::OI2.Player player = TheGame.Players[0];
            Until(() => player.Focus == player.Office && player.Office.Enabled, 600);
            Frames(70);
            return player;
        }

        // takes every screen off: all drawn components but the Blender stop updating and drawing
        public static void HideScreens()
        {
            foreach (IGameComponent c in Game.Components)
            {
                // The Blender stays on because Until conditions everywhere poll Blender.Blending.
                if (c is DrawableGameComponent d && !(c is global::OI2.Blender))
                {
                    d.Enabled = false;
                    d.Visible = false;
                }
            }
        }

        // one frame of the game's own loop: SDL's events, then update and draw
        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Events are pumped before Tick so each update sees this frame's pad state.
                pump.Invoke(platform, null);
                Game.Tick();
            }
        }

        public static void Until(Func<bool> condition, int maxframes = 1000)
        {
            for (int i = 0; i < maxframes; i++)
            {
                // Checked before each frame: a condition already true costs no frame.
                if (condition())
                {
                    return;
                }
                Frames(1);
            }
            Assert.Fail("the game did not get there in " + maxframes + " frames");
        }

        public static void Press(Buttons button, int pad = 0)
        {
            // 'order' follows SDL's game controller button numbering, so the index is the virtual
            // button number; a button missing from it gives -1.
            int b = Array.IndexOf(order, button);
            SDL_JoystickSetVirtualButton(pads[pad], b, 1);
            // Held 3 frames so an update sees it, then released for 12 so the next press is a
            // fresh edge; each press costs 15 frames.
            Frames(3);
            SDL_JoystickSetVirtualButton(pads[pad], b, 0);
            Frames(12);
        }

        // holds the left stick (x, y in -1..1, y up) for some frames, then lets it go
        public static void Stick(float x, float y, int frames = 3, int pad = 0)
        {
            SDL_JoystickSetVirtualAxis(pads[pad], 0, (short)(x * 32767));
            // SDL's y axis grows downward, hence the negation of an up-positive y.
            SDL_JoystickSetVirtualAxis(pads[pad], 1, (short)(-y * 32767));
            Frames(frames);
            SDL_JoystickSetVirtualAxis(pads[pad], 0, 0);
            SDL_JoystickSetVirtualAxis(pads[pad], 1, 0);
            Frames(12);
        }

        public static void Hold(Buttons button, bool down, int pad = 0)
        {
            SDL_JoystickSetVirtualButton(pads[pad], Array.IndexOf(order, button), (byte)(down ? 1 : 0));
        }

        public static T Find<T>() where T : class
        {
            foreach (IGameComponent c in Game.Components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return null;
        }

        public static object Field(object o, string name)
        {
            for (Type t = o is Type st ? st : o.GetType(); t != null; t = t.BaseType)
            {
                // GetField does not return a base class's private fields, so each type up the
                // chain is searched.
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (f != null)
                {
                    // A Type argument means a static field, read with a null target.
                    return f.GetValue(o is Type ? null : o);
                }
            }
            throw new MissingFieldException(name);
        }

        private static readonly Buttons[] order =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start, Buttons.LeftStick,
            Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        private const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] private static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] private static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport(SDL)] private static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] private static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
    }
}
