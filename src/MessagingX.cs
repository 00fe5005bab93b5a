/*
 * Shows system message boxes through the XNA Guide and routes the chosen button back to game
 * callbacks. The single-button form shows a message with an Okay button that triggers nothing. The
 * multi-option form keeps the options and cancel callback in static fields until MultiSelected
 * maps the result back to them. Both forms skip null or empty messages, do nothing while the Guide
 * is already visible, cut text to 255 characters and swallow any exception thrown while starting
 * the box.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System;
using System.Collections.Generic;

namespace OI2
{
    public class MessagingX
    {
        /// <summary>
        /// State of the pending multi-option box. The Guide visibility check keeps a new box from
        /// being started while one is visible.
        /// </summary>
        private static Callback mcancel = null;
        private static List<MessagingOptionX> moptions = null;

        public static void Show(MessageBoxIcon type, string message)
        {
            try
            {
                if (message != null && !message.Equals("") && !Guide.IsVisible)
                {
                    // Longer text is truncated; for example, a 300-character message keeps its
                    // first 255 characters.
                    if (message.Length > 255)
                    {
                        message = message.Substring(0, 255);
                    }
                    switch (type)
                    {
                        case MessageBoxIcon.None:
                            Guide.BeginShowMessageBox("Information", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
                            break;
                        case MessageBoxIcon.Alert:
                            Guide.BeginShowMessageBox("Alert", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
                            break;
                        case MessageBoxIcon.Warning:
                            Guide.BeginShowMessageBox("Warning", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
                            break;
                        case MessageBoxIcon.Error:
                            Guide.BeginShowMessageBox("Error", message, new string[] { "Okay" }, 0, type, new AsyncCallback(SingleSelected), null);
                            break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Completes the asynchronous call; the single button has no action attached.
        /// </summary>
        private static void SingleSelected(IAsyncResult result)
        {
            Guide.EndShowMessageBox(result);
        }

        public static void Show(MessageBoxIcon type, string message, List<MessagingOptionX> options, Callback cancel)
        {
            try
            {
                if (message != null && !message.Equals(""))
                {
                    if (!Guide.IsVisible)
                    {
                        moptions = options;
                        mcancel = cancel;
                        if (message.Length > 255)
                        {
                            message = message.Substring(0, 255);
                        }
                        // Button labels follow the order of options, so the index the Guide
                        // returns selects the same entry in moptions.
                        string[] stroptions = new string[options.Count];
                        for (int i = 0; i < options.Count; i++)
                        {
                            stroptions[i] = options[i].Text;
                        }
                        switch (type)
                        {
                            case MessageBoxIcon.None:
                                Guide.BeginShowMessageBox("Information", message, stroptions, 0, type, new AsyncCallback(MultiSelected), null);
                                break;
                            case MessageBoxIcon.Alert:
                                Guide.BeginShowMessageBox("Alert", message, stroptions, 0, type, new AsyncCallback(MultiSelected), null);
                                break;
                            case MessageBoxIcon.Warning:
                                Guide.BeginShowMessageBox("Warning", message, stroptions, 0, type, new AsyncCallback(MultiSelected), null);
                                break;
                            case MessageBoxIcon.Error:
                                Guide.BeginShowMessageBox("Error", message, stroptions, 0, type, new AsyncCallback(MultiSelected), null);
                                break;
                        }
                    }
                }
            }
            catch { }
        }

        private static void MultiSelected(IAsyncResult result)
        {
            // A null index means the box was dismissed without a choice, which runs the cancel
            // callback. A chosen option with no callback does nothing.
            int? c = Guide.EndShowMessageBox(result);
            if (c.HasValue)
            {
                if (moptions[c.Value].Callback != null)
                {
                    moptions[c.Value].Callback.Invoke();
                }
            }
            else
            {
                if (mcancel != null)
                {
                    mcancel.Invoke();
                }
            }
        }
    }
}
