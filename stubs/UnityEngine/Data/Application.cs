// Stand-in for UnityEngine.Application (Unity engine): data folder, log callbacks; OpenURL and Quit log and record what was asked
// (the host program ends on a quit, as Unity's player does).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Host hooks: what the game asked for, for the host and tests to read.
        public static readonly List<string> OpenedURLs = new List<string>();
        public static bool QuitRequested;

        static string dataPath;
        static LogCallback registeredCallback;

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string fromEnv = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    dataPath = string.IsNullOrEmpty(fromEnv) ? Path.Combine(AppContext.BaseDirectory, "PersistentData") : fromEnv;
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
        }

        // Host hook: points the data folder elsewhere and re-reads PlayerPrefs from there.
        public static void SetPersistentDataPath(string path)
        {
            dataPath = path;
            PlayerPrefs.Reload();
        }

        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        // The one handler set here replaces the previous one; null removes it.
        public static void RegisterLogCallback(LogCallback handler)
        {
            if (registeredCallback != null) logMessageReceived -= registeredCallback;
            registeredCallback = handler;
            if (handler != null) logMessageReceived += handler;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback callbacks = logMessageReceived;
            if (callbacks != null) callbacks(condition, stackTrace, type);
        }
    }
}
