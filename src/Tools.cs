/*
 * Static helpers shared across the game: random numbers, a 2D distance, a quadratic price curve,
 * days per month, and the XNA Guide flows for buying the game, signing in and sending a
 * recommendation message. Purchase acts only in trial mode: it opens the marketplace when the
 * controller's profile may buy content, and otherwise shows a MessagingX box whose Sign-In option
 * calls ShowSignIn. Guide errors either become warning messages or are dropped, so none of these
 * calls throws to the caller.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace OI2
{
    public class Tools
    {
        /// <summary>
        /// Every RandomBetween and RandomSign call draws from this one generator.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// The upper bound is exclusive, as in Random.Next, so RandomBetween(0, 2) returns only 0
        /// or 1.
        /// </summary>
        public static int RandomBetween(int min, int max) { return random.Next(min, max); }
        /// <summary>
        /// Scales NextDouble, which lies in [0, 1), onto [min, max); for min 2, max 6 and a draw of
        /// 0.5 the result is 2 + 0.5 * 4 = 4.
        /// </summary>
        public static float RandomBetween(float min, float max) { return min + ((float)random.NextDouble() * (max - min)); }
        /// <summary>
        /// Returns -1 or 1, each on about half the calls.
        /// </summary>
        public static int RandomSign() { return (Tools.RandomBetween(0, 2) == 0 ? -1 : 1); }

        /// <summary>
        /// Euclidean distance; for (0, 0) and (3, 4) it returns 5.
        /// </summary>
        public static float Distance2D(Vector2 p1, Vector2 p2) { return (float)Math.Sqrt(Math.Pow((p1.X - p2.X), 2) + Math.Pow((p1.Y - p2.Y), 2)); }

        /// <summary>
        /// Quadratic curve 0.002 * price² + 0.25; a price of 10 gives 0.45 and a price of 100 gives
        /// 20.25.
        /// </summary>
        public static float GetPriceX2(float price) { return (float)(0.002f * Math.Pow(price, 2) + 0.25); }

        public static void Purchase(PlayerIndex cindex)
        {
            try
            {
                if (Guide.IsTrialMode)
                {
                    if (HasPurchasePrivileges(cindex))
                    {
                        try
                        {
                            // Spins until no Guide screen is open, because Guide calls throw while
                            // one is visible.
                            while (Guide.IsVisible) { }
                            Guide.ShowMarketplace(cindex);
                        }
                        catch (Exception e) { MessagingX.Show(MessageBoxIcon.Warning, e.Message); }
                    }
                    else
                    {
                        try
                        {
                            while (Guide.IsVisible) { }
                            MessageBoxIcon icon = MessageBoxIcon.None;
                            // The Cancel option below has a null callback, so choosing it only
                            // closes the box.
                            string message = "Your controller does not have a profile signed-in or the signed-in profile is not allowed to purchase online content. Try to sign-in a valid live profile.";
                            List<MessagingOptionX> options = new List<MessagingOptionX>();
                            options.Add(new MessagingOptionX("Sign-In", new Callback(Tools.ShowSignIn)));
                            options.Add(new MessagingOptionX("Cancel", null));
                            MessagingX.Show(icon, message, options, null);
                        }
                        catch { return; }
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// True only when a signed-in gamer on the given controller index has AllowPurchaseContent.
        /// No match, or any exception while reading the signed-in gamers, gives false.
        /// </summary>
        private static bool HasPurchasePrivileges(PlayerIndex index)
        {
            try
            {
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (gamer.PlayerIndex == index && gamer.Privileges.AllowPurchaseContent) return true;
                }
            }
            catch { return false; }
            return false;
        }
        private static void ShowSignIn()
        {
            try
            {
                while (Guide.IsVisible) { }
                // Asks for a one-player sign-in pane; false allows local profiles as well as Live
                // ones.
                Guide.ShowSignIn(1, false);
            }
            catch (Exception e) { MessagingX.Show(MessageBoxIcon.Warning, e.Message); }
        }
        public static void TellFriend(PlayerIndex index)
        {
            // A GamerPrivilegeException offers sign-in or continue, and any other exception
            // becomes a warning.
            try { Guide.ShowComposeMessage(index, "Please check out OIL MAGNATE on Xbox Live Indie Games. It's an addicting 4 player oil strategy game.", null); }
            catch (GamerPrivilegeException e)
            {
                MessageBoxIcon icon = MessageBoxIcon.None;
                string message = e.Message;
                List<MessagingOptionX> options = new List<MessagingOptionX>();
                options.Add(new MessagingOptionX("Sign-In", new Callback(Tools.ShowSignIn)));
                options.Add(new MessagingOptionX("Continue", null));
                MessagingX.Show(icon, message, options, null);
            }
            catch (Exception e) { MessagingX.Show(MessageBoxIcon.Warning, e.Message); }
        }

        /// <summary>
        /// February always returns 28 because no year is taken. Any value outside 1 to 12,
        /// including 0 or 13, falls through to 30.
        /// </summary>
        public static int GetMonthDays(int month)
        {
            switch (month)
            {
                case 1: return 31;
                case 2: return 28;
                case 3: return 31;
                case 4: return 30;
                case 5: return 31;
                case 6: return 30;
                case 7: return 31;
                case 8: return 31;
                case 9: return 30;
                case 10: return 31;
                case 11: return 30;
                case 12: return 31;
            }
            return 30;
        }
    }
}
