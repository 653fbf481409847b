// Stand-in for UnityEngine.Application: levels (run by Engine's registered scene builders), platform facts and the log callback.
namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static LogCallback s_logCallback;
        private static bool s_inLogCallback;

        public static string loadedLevelName { get; private set; } = "";

        // A desktop player: never a device.
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isWebPlayer
        {
            get { return false; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // The player's own data folder (Engine.PersistentDataPath).
        public static string persistentDataPath
        {
            get { return Engine.PersistentDataPath; }
        }

        // The game server is reached over the machine's own network.
        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        // This engine stand-in has no Pro licence (no render-texture effects).
        public static bool HasProLicense()
        {
            return false;
        }

        public static void LoadLevel(string name)
        {
            Engine.QueueLoad(name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            Engine.QueueLoad(name, true);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.QueueLoad(name, false);
        }

        // Sends OnApplicationQuit to the scripts, saves PlayerPrefs and asks the host to stop its frame loop.
        public static void Quit()
        {
            if (Engine.QuitRequested)
            {
                return;
            }
            Engine.QuitRequested = true;
            foreach (GameObject go in Engine.SceneObjects())
            {
                go.Deliver("OnApplicationQuit", null);
            }
            PlayerPrefs.Save();
        }

        // There is no browser here: the page is not opened, the request is only logged.
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        // Only a web player has a page to run script in; on this player the call has no effect, as in Unity.
        public static void ExternalEval(string script)
        {
            Debug.Log("ExternalEval ignored: not a web player");
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            s_logCallback = handler;
        }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = s_logCallback;
            if (handler == null || s_inLogCallback)
            {
                return;
            }
            s_inLogCallback = true;
            try
            {
                handler(condition, stackTrace, type);
            }
            finally
            {
                s_inLogCallback = false;
            }
        }

        internal static void SetLoadedLevel(string name)
        {
            loadedLevelName = name;
        }

        internal static void Reset()
        {
            s_logCallback = null;
            loadedLevelName = "";
            targetFrameRate = -1;
        }
    }
}
