// Stand-in for Microsoft.Xna.Framework.GamerServices (XNA 4.0 on the Xbox 360): Xbox Live sign-in, the system
// message box and the marketplace. MonoGame has none of it. Nobody is signed in, the game is always a trial
// (unpaid), and a message box writes itself to the console and answers at once with its focus button.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("OilMagnate.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        None,
        Alert,
        Warning,
        Error
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException(string message) : base(message) { }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class SignedInGamer
    {
        public PlayerIndex PlayerIndex { get; internal set; }
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
    }

    public abstract class Gamer
    {
        /// <summary>
        /// Always empty in this stub; in XNA this lists the gamers who are signed in.
        /// </summary>
        public static IList<SignedInGamer> SignedInGamers { get; } = new List<SignedInGamer>().AsReadOnly();
    }

    public static class Guide
    {
        private class MessageBoxResult : IAsyncResult
        {
            public int? Answer;
            public object AsyncState { get; set; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }

        private static bool trial = true;

        // the answer of the next message boxes, asked while the box is on screen: null answers with the focus button;
        // only a test sets it
        internal static Func<string[], int?> Answer;

        // switches to the full version: only a test's own call does this
        internal static void SetFullVersion(bool full)
        {
            trial = !full;
        }

        public static bool IsVisible { get; private set; }

        public static bool IsTrialMode
        {
            get { return trial; }
        }

        /// <summary>
        /// Answers and runs the callback on the caller's thread before returning, unlike XNA, which
        /// shows the box and completes later.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            List<string> list = new List<string>(buttons);
            Console.WriteLine("[" + title + "] " + text + " {" + string.Join(" | ", list) + "}");
            MessageBoxResult result = new MessageBoxResult();
            result.AsyncState = state;
            IsVisible = true;
            try
            {
                result.Answer = Answer != null ? Answer(list.ToArray()) : focusButton;
                if (callback != null)
                {
                    callback(result);
                }
            }
            finally
            {
                IsVisible = false;
            }
            return result;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            IsVisible = false;
            return ((MessageBoxResult)result).Answer;
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: no Xbox Live here, nothing is bought.");
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("Sign-in: no Xbox Live here.");
        }

        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
            Console.WriteLine("Compose message: no Xbox Live here.");
        }
    }
}
