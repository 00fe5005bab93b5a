// Stand-in for Microsoft.Xna.Framework.Storage (XNA 4.0 on the Xbox 360): the storage-device picker and its
// containers. MonoGame has none of it. A device is a folder in the user's data folder, a container a folder
// inside it holding real files. Every call completes at once and calls its callback before it returns.
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    internal class CompletedResult : IAsyncResult
    {
        public object Value;
        public object AsyncState { get; set; }
        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        public static IAsyncResult Complete(object value, AsyncCallback callback, object state)
        {
            CompletedResult result = new CompletedResult();
            result.Value = value;
            result.AsyncState = state;
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }
    }

    public sealed class StorageDevice
    {
        private readonly string folder;

        private StorageDevice(string folder)
        {
            this.folder = folder;
        }

        public bool IsConnected
        {
            get { return Directory.Exists(folder); }
        }

        /// <summary>
        /// Always yields the same folder and never null, unlike XNA, whose selector the user can
        /// cancel, making EndShowSelector return null.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "OilMagnate");
            Directory.CreateDirectory(folder);
            return CompletedResult.Complete(new StorageDevice(folder), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            return CompletedResult.Complete(new StorageContainer(Path.Combine(folder, displayName)), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(folder, file), mode);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(folder, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(folder, file));
        }

        /// <summary>
        /// Empty here, so disposing commits nothing and files go straight to disk, unlike XNA,
        /// where disposing the StorageContainer commits its changes to the device.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
