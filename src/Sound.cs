/*
 * Wraps one SoundEffectInstance so a sound can be started, paused, resumed, stopped and adjusted
 * while it plays. Every member first checks that the instance exists and is not disposed. A failed
 * construction or a Remove therefore leaves an object whose calls do nothing, whose getters return
 * 0 or false, and whose IsDisposed is true.
 */
using System;
using Microsoft.Xna.Framework.Audio;


namespace OI2
{
    public class Sound
    {
        private String filename;
        public SoundState state;
        private SoundEffectInstance instance;
        private float distance;

        public Sound(String filename, SoundEffect effect)
        {
            // An exception from CreateInstance is swallowed and leaves instance null, which every
            // member treats like a removed sound.
            try
            {
                this.filename = filename;
                this.instance = effect.CreateInstance();
            }
            catch
            {
            }
        }

        public void Remove()
        {
            // Stops, disposes and drops the instance; a second call finds it null and does
            // nothing.
            if ((instance != null) && (instance.IsDisposed == false))
            {
                this.instance.Stop();
                this.instance.Dispose();
                instance = null;
            }
        }

        public void Play(bool loop, float volume, float pitch, float pan)
        {
            // Settings are applied only when starting from Stopped. A paused sound resumes with
            // its earlier settings, and a playing one is left unchanged.
            if ((instance != null) && (instance.IsDisposed == false))
            {
                if (instance.State == SoundState.Stopped)
                {
                    instance.Volume = volume;
                    instance.Pitch = pitch;
                    instance.Pan = pan;
                    instance.IsLooped = loop;
                    instance.Play();
                }
                else if (instance.State == SoundState.Paused)
                {
                    instance.Resume();
                }
            }
        }

        public void Pause()
        {
            if ((instance != null) && (instance.IsDisposed == false))
            {
                if (instance.State == SoundState.Playing)
                {
                    instance.Pause();
                }
            }
        }

        public void Resume()
        {
            if ((instance != null) && (instance.IsDisposed == false))
            {
                if (instance.State == SoundState.Paused)
                {
                    instance.Resume();  
                }
            }
        }

        public void Stop()
        {
            if ((instance != null) && (instance.IsDisposed == false))
            {
                // Stops only a playing or paused sound; a stopped one needs no call.
                if ((instance.State == SoundState.Playing) || (instance.State == SoundState.Paused))
                {
                    this.instance.Stop();  
                }
            }
        }

        public float Volume
        {
            get
            {
                if ((instance != null) && (instance.IsDisposed == false))
                {
                    return instance.Volume;
                }
                else
                {
                    return 0.0f;
                }
            }
            set
            {
                if ((instance != null) && (instance.IsDisposed == false))
                {
                    // Setting zero or less pauses the sound at volume 0. Any positive value
                    // resumes it, clamped to 1, so fading to zero and back continues from the same
                    // point.
                    if (value <= 0.0f)
                    {
                        instance.Volume = 0.0f;
                        instance.Pause();
                    }
                    else if (value > 1.0f)
                    {
                        instance.Volume = 1.0f;
                        instance.Resume();
                    }
                    else
                    {
                        instance.Volume = value;
                        instance.Resume();
                    }
                }
            }
        }

        public float Pitch
        {
            get
            {
                if ((instance != null) && (instance.IsDisposed == false))
                {
                    return instance.Pitch;
                }
                else
                {
                    return 0.0f;
                }
            }
            set
            {
                if ((instance != null) && (instance.IsDisposed == false))
                {
                    // Clamped to -1..1, the range SoundEffectInstance accepts, where -1 and 1 are
                    // one octave down and up.
                    if (value < -1.0f) instance.Pitch = -1.0f;
                    else if (value > 1.0f) instance.Pitch = 1.0f;
                    else instance.Pitch = value;
                }
            }
        }

        public float Pan
        {
            get
            {
                if ((instance != null) && (instance.IsDisposed == false))
                {
                    return instance.Pan;
                }
                else
                {
                    return 0.0f;
                }
            }
            set
            {
                if ((instance != null) && (instance.IsDisposed == false))
                {
                    // Clamped to -1 (full left) through 1 (full right).
                    if (value < -1.0f) instance.Pan = -1.0f;
                    else if (value > 1.0f) instance.Pan = 1.0f;
                    else instance.Pan = value;
                }
            }
        }

        public bool Playing
        {
            get
            {
                return ((instance != null) && (instance.IsDisposed == false) && (instance.State == SoundState.Playing));
            }
        }

        public bool IsDisposed
        {
            get
            {
                // Reports true when the instance is missing as well as when it is disposed.
                return ((instance == null) || (instance.IsDisposed == true));
            }
        }
    }
}
