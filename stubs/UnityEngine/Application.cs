// Part of the stand-in for the Unity engine: Application (paths, platform, quitting, logging, loading scenes).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
        WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static string s_dataPath;
        internal static string s_persistentDataPath;
        internal static LogCallback s_logCallback;
        internal static bool s_quitCancelled;

        // <checkout>/src/Assets unless the host set it: the folder above the stand-in's dll or the current directory that holds src/Assets
        public static string dataPath
        {
            get
            {
                if (s_dataPath == null) s_dataPath = FindDataPath();
                return s_dataPath;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                // In this stub the folder sits under the system temp path; Unity uses a
                // per-application folder chosen by the platform.
                if (s_persistentDataPath == null) s_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-save");
                return s_persistentDataPath;
            }
        }

        static string FindDataPath()
        {
            foreach (string start in new string[] { Path.GetDirectoryName(typeof(Application).Assembly.Location), Directory.GetCurrentDirectory() })
            {
                for (string dir = start; !string.IsNullOrEmpty(dir); dir = Path.GetDirectoryName(dir))
                {
                    string assets = Path.Combine(dir, "src", "Assets");
                    if (Directory.Exists(assets)) return assets.Replace('\\', '/');
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Assets").Replace('\\', '/');
        }

        /// <summary>
        /// Both values are fixed in this stub, whereas Unity reports whether it runs in the editor
        /// and the actual platform.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }

        public static void Quit() { EngineHost.quitRequested = true; }

        // called from OnApplicationQuit: the host does not quit then
        public static void CancelQuit() { s_quitCancelled = true; }

        /// <summary>
        /// The URL is only logged in this stub; Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        /// <summary>
        /// The request is only logged here; Unity writes the screenshot to a PNG file.
        /// </summary>
        public static void CaptureScreenshot(string filename) { Debug.Log("Application.CaptureScreenshot: " + filename); }

        public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }

        public static string loadedLevelName { get { return Scenes.s_loadedLevelName; } }

        public static void LoadLevel(string name) { Scenes.Load(name, false); }
        public static void LoadLevelAdditive(string name) { Scenes.Load(name, true); }
        public static AsyncOperation LoadLevelAsync(string name) { return Scenes.LoadAsync(name, false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Scenes.LoadAsync(name, true); }

        internal static void Write(LogType type, string message, string stackTrace)
        {
            string prefix = type == LogType.Log ? "Log" : type == LogType.Warning ? "Warning" : type == LogType.Exception ? "Exception" : "Error";
            EngineHost.log.Add(prefix + ": " + message);
            LogCallback callback = s_logCallback;
            if (callback == null) return;
            try
            {
                callback(message, stackTrace ?? Environment.StackTrace, type);
            }
            catch (Exception e)
            {
                EngineHost.log.Add("Exception: " + e.GetType().Name + ": " + e.Message);
            }
        }

        internal static void Reset(string dataPath, string persistentDataPath)
        {
            s_dataPath = dataPath == null ? null : dataPath.Replace('\\', '/');
            s_persistentDataPath = persistentDataPath == null ? null : persistentDataPath.Replace('\\', '/');
            s_logCallback = null;
            s_quitCancelled = false;
        }
    }
}
