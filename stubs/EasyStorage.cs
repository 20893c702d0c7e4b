// Working replacement for the EasyStorage library (storage devices for XNA saves), with only the
// members the game calls. The storage device is a folder of this machine under the user's local
// application data folder: one folder a container, one file a file.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public delegate void FileAction(Stream stream);

    public enum SaveDeviceEventResponse
    {
        Prompt,
        Force
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public class FileActionCompletedEventArgs : EventArgs
    {
    }

    public class FileExistsCompletedEventArgs : EventArgs
    {
    }

    public delegate void SaveCompletedEventHandler(object sender, FileActionCompletedEventArgs args);
    public delegate void FileExistsCompletedEventHandler(object sender, FileExistsCompletedEventArgs args);

    public interface IAsyncSaveDevice
    {
        bool IsReady { get; }
        void SaveAsync(string containerName, string fileName, FileAction saveAction);
        bool FileExists(string containerName, string fileName);
        void Load(string containerName, string fileName, FileAction loadAction);
    }

    public class SaveDevice : GameComponent, IAsyncSaveDevice
    {
        public event EventHandler<EventArgs> DeviceSelected;
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
        public event SaveCompletedEventHandler SaveCompleted;
        public event FileExistsCompletedEventHandler FileExistsCompleted;

        public bool IsReady { get; private set; }

        public SaveDevice()
            : base(null)
        {
        }

        /// <summary>
        /// This machine has one device, its local application data folder: it is selected at once.
        /// </summary>
        public void PromptForDevice()
        {
            IsReady = true;
            if (DeviceSelected != null)
            {
                DeviceSelected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs saveAction and raises SaveCompleted on the caller's thread before returning, unlike
        /// EasyStorage, whose SaveAsync does the work on another thread and reports completion
        /// later.
        /// </summary>
        public void SaveAsync(string containerName, string fileName, FileAction saveAction)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(GetPath(containerName, fileName)));
            using (FileStream stream = File.Create(GetPath(containerName, fileName)))
            {
                saveAction(stream);
            }
            if (SaveCompleted != null)
            {
                SaveCompleted(this, new FileActionCompletedEventArgs());
            }
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(GetPath(containerName, fileName));
        }

        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (FileStream stream = File.OpenRead(GetPath(containerName, fileName)))
            {
                loadAction(stream);
            }
        }

        static string GetPath(string containerName, string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.DoNotVerify), containerName, fileName);
        }
    }

    public class SharedSaveDevice : SaveDevice
    {
    }
}
