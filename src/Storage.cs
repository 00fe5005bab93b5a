/*
 * Chooses a storage device and keeps a Gamedata object as XML in a file named config. SelectDevice
 * only raises a pending flag; the next Update with the Guide closed opens the selector. Its
 * callback SetDevice either loads the data and marks the state Valid, or offers a retry box whose
 * answer leads back to SelectDevice or to Invalid. LoadGameData and SaveGameData wait on the busy
 * flags cleared by async callbacks, open the container synchronously, read or write the file and
 * close the container.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;


namespace OI2
{
    public class Storage : GameComponent
    {
        public enum State
        {
            None,
            Invalid,
            Valid
        }

        Storage.State state;
        Stream stream;
        StorageDevice device;
        StorageContainer container;
        XmlSerializer serializer;
        Gamedata gameData = new Gamedata();
        bool pendent;
        /// <summary>
        /// Written from the async callbacks and polled by busy loops elsewhere, which is why they
        /// are volatile.
        /// </summary>
        volatile bool devbusy, conbusy;

        public Storage() : base (OI2.Game)
        {
            OI2.Game.Components.Add(this);
        }

        public Storage.State Status
        {
            get { return state; }
            set { state = value; }
        }

        public void SelectDevice()
        {
            // Does nothing once a device is Valid. Otherwise it clears the old device and leaves
            // opening the selector to Update.
            if (state != Storage.State.Valid)
            {
                device = null;
                devbusy = true;
                pendent = true;
            }
        }

        private void SetDevice(IAsyncResult result)
        {
            // If the selector has not completed, device stays null from SelectDevice and the retry
            // prompt follows.
            if (result.IsCompleted)
            {
                device = StorageDevice.EndShowSelector(result);
                devbusy = false;
            }

            if (device != null)
            {
                LoadGameData();
                state = Storage.State.Valid;
            }
            else
            {
                try
                {
                    // Waits for the selector dialog to close, because the Guide cannot show a
                    // second dialog while one is open. Any exception while showing the box is
                    // swallowed and leaves the state unchanged.
                    do
                    {
                    }
                    while (Guide.IsVisible);

                    String title = "Warning";
                    String message = "You did not select a valid title storage device. Your configuration will not be saved!\n\nDo you want to retry?";
                    String[] options = new String[] { "Yes. Select new storage.", "No. Continue without storage." };

                    Guide.BeginShowMessageBox(title, message, options, 0, MessageBoxIcon.Warning, new AsyncCallback(ReselectDevice), null);
                }
                catch
                {
                }
            }
        }

        private void ReselectDevice(IAsyncResult ar)
        {
            int? result = Guide.EndShowMessageBox(ar); // 0 to index of the first button, that is Yes. Null if dialog is cancelled.

            if (result != null)
            {
                // Only option index 0, the retry choice, starts a new selection. The other option,
                // or a cancelled box, leaves the game without storage.
                if (result == 0 && result != null)
                {
                    SelectDevice();
                }
                else
                {
                    state = Storage.State.Invalid;
                }
            }
            else
            {
                state = Storage.State.Invalid;
            }
        }

        private bool OpenContainer()
        {
            try
            {
                conbusy = true;
                IAsyncResult result = device.BeginOpenContainer("4D Ping-Pong", new AsyncCallback(ContainerReady), null);
                // Blocks until the open finishes. ContainerReady clears conbusy separately, so
                // callers also spin on conbusy in case that callback has not run yet.
                result.AsyncWaitHandle.WaitOne();
                container = device.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();
                return true;
            }
            catch
            {
                // Any failure reports false, and callers then skip the file work.
                return false;
            }
        }

        private void CloseContainer()
        {
            try
            {
                if (stream != null)
                {
                    stream.Close();
                }
                if (container != null)
                {
                    container.Dispose();
                }
            }
            catch
            {
            }
        }

        private void ContainerReady(IAsyncResult result)
        {
            conbusy = false;
        }

        public void LoadGameData()
        {
            // Starts from a fresh Gamedata, so a missing device, a missing file or unreadable XML
            // all leave the defaults in place.
            gameData = new Gamedata();

            do { } while (devbusy);

            if (device != null && device.IsConnected)
            {
                if (OpenContainer())
                {
                    do { } while (conbusy);

                    // No saved file yet, so the defaults stay and the container is closed before
                    // returning.
                    if (!container.FileExists("config"))
                    {
                        CloseContainer();
                        return;
                    }

                    try
                    {
                        stream = container.OpenFile("config", FileMode.Open);
                        serializer = new XmlSerializer(typeof(Gamedata));

                        gameData = (Gamedata)serializer.Deserialize(stream);
                    }
                    catch
                    {
                        gameData = new Gamedata();
                    }

                    CloseContainer();
                }
            }
        }

        public void SaveGameData()
        {
            do { } while (devbusy);

            if (device != null && device.IsConnected)
            {
                if (OpenContainer())
                {
                    do { } while (conbusy);

                    // The old file is removed before CreateFile, so the new XML replaces it rather
                    // than adding to it.
                    if (container.FileExists("config"))
                    {
                        container.DeleteFile("config");
                    }

                    try
                    {
                        stream = container.CreateFile("config");
                        serializer = new XmlSerializer(typeof(Gamedata));
                        // Serialization errors are swallowed, and CloseContainer still runs below.
                        serializer.Serialize(stream, gameData);
                    }
                    catch
                    {
                    }

                    CloseContainer();
                }
            }
        }

        public override void Update(GameTime time)
        {
            try
            {
                if (pendent && !Guide.IsVisible)
                {
                    StorageDevice.BeginShowSelector(new AsyncCallback(SetDevice), null);
                    // pendent is cleared only after BeginShowSelector returns, so if that call
                    // throws, the selector is tried again on the next update.
                    pendent = false;
                }
            }
            catch
            {
            }
            base.Update(time);
        }
    }
}
