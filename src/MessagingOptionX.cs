/*
 * Holds a label text and a Callback together; both are fixed by the constructor and exposed only
 * through read-only properties.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace OI2
{
    public class MessagingOptionX
    {
        private string text;
        private Callback callback;

        public MessagingOptionX(string text, Callback callback)
        {
            this.text = text;
            this.callback = callback;
        }

        public string Text
        {
            get { return text; }
        }

        public Callback Callback
        {
            get { return callback; }
        }
    }
}
