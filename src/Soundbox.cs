/*
 * Loads every game sound once into a static table keyed by short names, then plays them by name
 * from anywhere. Play fires a one-shot sound through SoundEffect, while CreateSound returns a
 * Sound wrapper for sounds that must be paused, stopped or looped. An enabled flag mutes Play, and
 * MasterVolume maps an integer level from 0 to 8 onto the global sound volume.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace OI2
{
    public class Soundbox
    {
        #region nonstatic part

        /// <summary>
        /// Stays false until the constructor runs, so Play does nothing before Create has been
        /// called.
        /// </summary>
        private static bool enabled;

        private ContentManager content;
        private static Soundbox soundbox;
        private static Dictionary<String, SoundEffect> sounds;

        /// <summary>
        /// Loads each sound through the given ContentManager. Dictionary.Add throws on a repeated
        /// name, so every name must be unique.
        /// </summary>
        private Soundbox(ContentManager content)
        {
            this.content = content;

            // create dictionary for sounds
            sounds = new Dictionary<string, SoundEffect>();

            // **************** long running sounds ****************************

            AddSound("title", @"sounds\title");

            AddSound("fade_in", @"sounds\message\fade_in");
            AddSound("fade_out", @"sounds\message\fade_out");
            AddSound("message", @"sounds\message\message");
            
            // ************** main sounds ***********************************

            // office
            AddSound("drawer_open", @"sounds\office\drawer_open");
            AddSound("drawer_close", @"sounds\office\drawer_close");
            AddSound("briefcase_open", @"sounds\office\briefcase_open");
            AddSound("briefcase_close", @"sounds\office\briefcase_close");
            AddSound("newspaper", @"sounds\office\newspaper");
            AddSound("typing", @"sounds\office\typing");
            AddSound("signing", @"sounds\office\signing");
            AddSound("paperrip", @"sounds\office\paperrip");
            AddSound("gavel", @"sounds\court\gavel");
            AddSound("newton_click", @"sounds\office\newton_click");

            // phone
            AddSound("pickup", @"sounds\phone\pickup");
            AddSound("hangup", @"sounds\phone\hangup");
            AddSound("ring", @"sounds\phone\ring");
            AddSound("newmsg", @"sounds\phone\newmsg");

            // worldmap
            AddSound("map_fade_in", @"sounds\worldmap\map_fade_in");
            AddSound("map_fade_out", @"sounds\worldmap\map_fade_out");

            // pipeline
            AddSound("pipeline", @"sounds\pipeline\pipeline");
            AddSound("place", @"sounds\pipeline\place");
            AddSound("succeded", @"sounds\pipeline\succeded");
            AddSound("failed", @"sounds\pipeline\failed");
            
            // drilling
            AddSound("drilling", @"sounds\drilling\drilling");
            AddSound("finish", @"sounds\drilling\finish");
            AddSound("crashed", @"sounds\drilling\crashed");

            // extinguish
            AddSound("flight", @"sounds\extinguish\ext_flight");
            AddSound("extinguish", @"sounds\extinguish\extinguish");
            AddSound("explosion", @"sounds\extinguish\explosion");
            AddSound("sparkling", @"sounds\extinguish\sparkling");
            AddSound("dynamite", @"sounds\extinguish\dynamite");
            AddSound("scream", @"sounds\extinguish\scream");

            // monthend screen
            AddSound("coin", @"sounds\monthend\coin");
            AddSound("typewriter", @"sounds\monthend\typewriter");

            // default to enabled
            enabled = true;
        }
 
        #endregion nonstatic part

        #region static part

        /// <summary>
        /// Builds the single instance only once; later calls, even with another ContentManager, are
        /// ignored.
        /// </summary>
        public static void Create(ContentManager content)
        {
            if (soundbox == null)
            {
                soundbox = new Soundbox(content);
            }
        }

        private void AddSound(String name, String filepath)
        {
            sounds.Add(name, content.Load<SoundEffect>(filepath));
        }

        /// <summary>
        /// Each call wraps the effect in a new Sound with its own instance; an unknown tag throws
        /// KeyNotFoundException.
        /// </summary>
        public static Sound CreateSound(string tag)
        {
            return new Sound(tag, sounds[tag]);
        }

        public static void Play(String name)
        {
            // Plays at full volume, with no pitch shift and centred pan.
            Play(name, 1.0f, 0, 0);
        }

        public static void Play(String name, float volume, float pitch, float pan)
        {
            if (enabled == true)
            {
                // A null name is skipped, but an unknown name throws KeyNotFoundException from the
                // dictionary.
                if (name != null)
                    sounds[name].Play(volume, pitch, pan);
            }
        }

        public static bool Enabled
        {
            get { return enabled; }
            // Changing the flag does not touch MasterVolume; it only gates Play and later
            // MasterVolume sets.
            set { enabled = value; }
        }

        /// <summary>
        /// Level 4 sets SoundEffect.MasterVolume to 4/8 = 0.5. The getter multiplies by 8 and
        /// truncates, so 0.5 reads back as 4 and 0.3 as 2. While disabled, any set forces the
        /// volume to 0.
        /// </summary>
        public static int MasterVolume
        {
            get
            {
                return  (int)(SoundEffect.MasterVolume * 8.0f);
            }
            set
            {
                if (enabled == true)
                {
                    SoundEffect.MasterVolume = ((float)value / 8.0f);             
                }
                else
                {
                    SoundEffect.MasterVolume = 0.0f;
                }
            }
        }

        #endregion static part
    }
}
