// Stand-in support (not a real library): the state of the pretend phone that the plug-in stand-ins share and a
// host or test sets and reads: the app data folder, the network switch, OS version and model, and what the app
// opened (URLs, dialled numbers, shared texts, vibrations) or may pick (files).
using System;
using System.Collections.Generic;
using System.IO;

namespace Plugins
{
    public static class PhoneState
    {
        private static readonly object Gate = new object();
        private static string appDataDirectory;
        private static bool isConnected = true;
        private static readonly List<string> openedUrls = new List<string>();
        private static readonly List<string> dialledNumbers = new List<string>();
        private static readonly List<string> sharedTexts = new List<string>();
        private static readonly Queue<string> filesToPick = new Queue<string>();

        // The app's private data folder; defaults to a fresh temp folder for this process.
        public static string AppDataDirectory
        {
            get
            {
                lock (Gate)
                {
                    if (appDataDirectory == null)
                        appDataDirectory = Path.Combine(Path.GetTempPath(), "plugins-appdata-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(appDataDirectory);
                    return appDataDirectory;
                }
            }
            set
            {
                lock (Gate)
                    appDataDirectory = value;
            }
        }

        public static string OsVersion { get; set; } = "11.0";
        public static string DeviceModel { get; set; } = "Stand-in phone";
        public static string Manufacturer { get; set; } = "Stand-in";
        public static string DeviceName { get; set; } = "Phone";
        public static string AppName { get; set; } = "Magister";
        public static string PackageName { get; set; } = "nl.magister.app";
        public static string AppVersion { get; set; } = "1.0.0";
        public static string AppBuild { get; set; } = "1";

        public static event EventHandler<bool> ConnectivityChanged;
        public static event EventHandler<string> UrlOpened;
        public static event EventHandler<string> NumberDialled;
        public static event EventHandler<string> TextShared;

        public static bool IsConnected
        {
            get => isConnected;
            set
            {
                if (isConnected == value)
                    return;
                isConnected = value;
                ConnectivityChanged?.Invoke(null, value);
            }
        }

        public static IReadOnlyList<string> OpenedUrls { get { lock (Gate) return openedUrls.ToArray(); } }
        public static IReadOnlyList<string> DialledNumbers { get { lock (Gate) return dialledNumbers.ToArray(); } }
        public static IReadOnlyList<string> SharedTexts { get { lock (Gate) return sharedTexts.ToArray(); } }
        public static int Vibrations { get; private set; }

        // Full paths the next file pick returns (all of them for a multiple pick, the first for a single pick);
        // an empty queue means the user cancelled the picker.
        public static void AddFileToPick(string fullPath)
        {
            lock (Gate)
                filesToPick.Enqueue(fullPath);
        }

        internal static List<string> TakeFilesToPick(bool multiple)
        {
            lock (Gate)
            {
                var result = new List<string>();
                while (filesToPick.Count > 0 && (multiple || result.Count == 0))
                    result.Add(filesToPick.Dequeue());
                return result;
            }
        }

        internal static void RecordUrl(string url)
        {
            lock (Gate)
                openedUrls.Add(url);
            UrlOpened?.Invoke(null, url);
        }

        internal static void RecordDial(string number)
        {
            lock (Gate)
                dialledNumbers.Add(number);
            NumberDialled?.Invoke(null, number);
        }

        internal static void RecordShare(string text)
        {
            lock (Gate)
                sharedTexts.Add(text);
            TextShared?.Invoke(null, text);
        }

        internal static void RecordVibration() => Vibrations++;

        public static void ClearRecords()
        {
            lock (Gate)
            {
                openedUrls.Clear();
                dialledNumbers.Clear();
                sharedTexts.Clear();
                filesToPick.Clear();
                Vibrations = 0;
            }
        }
    }
}
