// Not a Unity API: the frame loop and scene registry of the UnityEngine stand-in, driven by the host and by tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();
        private static readonly List<PendingDestroy> s_destroys = new List<PendingDestroy>();
        private static readonly List<KeyValuePair<string, Action>> s_scenes = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
        private static PendingLoad s_pendingLoad;
        private static readonly List<Action> s_nextFrame = new List<Action>();

        // Resolves a Resources path to a prefab or other non-text asset; null for an unknown path, as in Unity.
        // Objects built while it runs are assets: they get no messages and are not in the scene.
        public static Func<string, Object> PrefabResolver;

        // Folder of text assets: Resources.Load("a/b") finds a/b.txt, a/b.json, a/b.bytes, a/b.csv ... there.
        public static string ResourcesFolder;

        // File that PlayerPrefs reads and writes.
        public static string PlayerPrefsFile = "PlayerPrefs.txt";

        // Application.persistentDataPath: a folder of the machine's temporary files unless the host sets one.
        public static string PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PersistentData");

        // Set by Application.Quit: the host ends its frame loop.
        public static bool QuitRequested;

        internal static bool BuildingAsset;

        // True while a scene builder runs: Awake and OnEnable wait until the scene is complete.
        internal static bool LoadingScene;

        public static void RegisterScene(string name, Action build)
        {
            int index = SceneIndex(name);
            if (index >= 0)
            {
                s_scenes[index] = new KeyValuePair<string, Action>(name, build);
            }
            else
            {
                s_scenes.Add(new KeyValuePair<string, Action>(name, build));
            }
        }

        // Runs one frame: pending level load, Start, Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame, destruction.
        public static void Tick(float deltaTime)
        {
            Time.Advance(deltaTime);
            if (s_pendingLoad != null)
            {
                PendingLoad load = s_pendingLoad;
                s_pendingLoad = null;
                LoadScene(load);
            }
            foreach (Action message in s_nextFrame.ToArray())
            {
                s_nextFrame.Remove(message);
                message();
            }
            CallStarts();
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb != null && mb.m_started && mb.isActiveAndEnabled)
                {
                    Messages.Call(mb, "Update");
                }
            }
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                Animation animation = b as Animation;
                if (animation != null && animation.isActiveAndEnabled)
                {
                    animation.FireEvents();
                }
            }
            StepCoroutines(false);
            RunInvokes();
            CallStarts();
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb != null && mb.m_started && mb.isActiveAndEnabled)
                {
                    Messages.Call(mb, "LateUpdate");
                }
            }
            GUIInput.Pass(s_behaviours.ToArray());
            StepCoroutines(true);
            RunDestroys();
        }

        // Destroys every object and clears the running state (for tests); the registered scenes, PrefabResolver and folders stay.
        public static void Reset()
        {
            // An object made by another's OnDestroy (a singleton asked for again) is destroyed in the next pass.
            for (int pass = 0; pass < 10 && s_objects.Count > 0; pass++)
            {
                foreach (GameObject go in s_objects.ToArray())
                {
                    if (go.transform.parent == null)
                    {
                        go.DestroyNow();
                    }
                }
            }
            foreach (Object asset in s_assets.Values)
            {
                if (asset != null)
                {
                    asset.DestroyNow();
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            s_nextFrame.Clear();
            s_assets.Clear();
            s_pendingLoad = null;
            QuitRequested = false;
            Application.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Time.Reset();
        }

        // ---- registry ----

        internal static void RegisterGameObject(GameObject go)
        {
            if (!go.m_isAsset)
            {
                s_objects.Add(go);
            }
        }

        internal static void UnregisterGameObject(GameObject go)
        {
            s_objects.Remove(go);
        }

        internal static GameObject[] SceneObjects()
        {
            return s_objects.ToArray();
        }

        internal static void RegisterBehaviour(Behaviour b)
        {
            s_behaviours.Add(b);
        }

        internal static void UnregisterBehaviour(Behaviour b)
        {
            s_behaviours.Remove(b);
            CancelInvokes(b as MonoBehaviour, null);
        }

        private static void CallStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in s_behaviours.ToArray())
                {
                    MonoBehaviour mb = b as MonoBehaviour;
                    if (mb != null && !mb.m_started && mb.isActiveAndEnabled)
                    {
                        mb.CallStart();
                        any = true;
                    }
                }
            }
        }

        // ---- assets ----

        // The asset at a Resources path, resolved once and kept, as Unity keeps loaded assets.
        internal static Object LoadAsset(string path)
        {
            Object asset;
            if (s_assets.TryGetValue(path, out asset) && asset)
            {
                return asset;
            }
            if (PrefabResolver == null)
            {
                return null;
            }
            bool outer = BuildingAsset;
            BuildingAsset = true;
            try
            {
                asset = PrefabResolver(path);
            }
            finally
            {
                BuildingAsset = outer;
            }
            if (asset != null)
            {
                s_assets[path] = asset;
            }
            return asset;
        }

        internal static Object CachedAsset(string key)
        {
            Object asset;
            return s_assets.TryGetValue(key, out asset) ? asset : null;
        }

        internal static void CacheAsset(string key, Object asset)
        {
            s_assets[key] = asset;
        }

        internal static void UnloadAllAssets()
        {
            s_assets.Clear();
        }

        internal static void UnloadAsset(Object asset)
        {
            foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_assets))
            {
                if (ReferenceEquals(pair.Value, asset))
                {
                    s_assets.Remove(pair.Key);
                }
            }
        }

        // Sends the message to every active object at the start of the next frame, as the engine reports
        // what happened outside the frame (a network answer).
        internal static void SendNextFrame(string methodName, object value)
        {
            s_nextFrame.Add(() =>
            {
                foreach (GameObject go in SceneObjects())
                {
                    if (go && go.activeInHierarchy)
                    {
                        go.Deliver(methodName, value);
                    }
                }
            });
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_destroys.Add(new PendingDestroy { m_object = obj, m_time = Time.time + delay });
        }

        private static void RunDestroys()
        {
            foreach (PendingDestroy pending in s_destroys.ToArray())
            {
                if (pending.m_time <= Time.time)
                {
                    s_destroys.Remove(pending);
                    if (pending.m_object)
                    {
                        pending.m_object.DestroyNow();
                    }
                }
            }
        }

        // ---- coroutines ----

        internal static void AddCoroutine(Coroutine coroutine)
        {
            s_coroutines.Add(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_owner == (object)owner && (match == null || match(c)))
                {
                    c.m_done = true;
                    s_coroutines.Remove(c);
                }
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (!c.m_done && c.IsReady(endOfFrame))
                {
                    c.Step();
                }
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float repeatRate)
        {
            s_invokes.Add(new PendingInvoke { m_owner = owner, m_methodName = methodName, m_time = Time.time + delay, m_repeatRate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            s_invokes.RemoveAll(i => i.m_owner == (object)owner && (methodName == null || i.m_methodName == methodName));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string methodName)
        {
            return s_invokes.Exists(i => i.m_owner == (object)owner && (methodName == null || i.m_methodName == methodName));
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke pending in s_invokes.ToArray())
            {
                if (pending.m_time > Time.time || !s_invokes.Contains(pending))
                {
                    continue;
                }
                MonoBehaviour owner = pending.m_owner;
                if (!owner || !owner.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (pending.m_repeatRate > 0f)
                {
                    pending.m_time += pending.m_repeatRate;
                }
                else
                {
                    s_invokes.Remove(pending);
                }
                System.Reflection.MethodInfo method = Messages.Find(owner.GetType(), pending.m_methodName);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + pending.m_methodName + " couldn't be called.");
                    continue;
                }
                Messages.Invoke(owner, method, null);
            }
        }

        // ---- levels ----

        internal static int SceneIndex(string name)
        {
            return s_scenes.FindIndex(s => s.Key == name);
        }

        // The level is loaded at the start of the next frame, as Unity loads it after the current one.
        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            if (SceneIndex(name) < 0)
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            s_pendingLoad = new PendingLoad { m_name = name, m_additive = additive, m_operation = new AsyncOperation() };
            return s_pendingLoad.m_operation;
        }

        private static void LoadScene(PendingLoad load)
        {
            if (!load.m_additive)
            {
                foreach (GameObject go in s_objects.ToArray())
                {
                    if (go && go.transform.parent == null && !go.m_dontDestroyOnLoad && (go.hideFlags & HideFlags.DontSave) == 0)
                    {
                        go.DestroyNow();
                    }
                }
                Application.SetLoadedLevel(load.m_name);
            }
            LoadingScene = true;
            try
            {
                s_scenes[SceneIndex(load.m_name)].Value();
            }
            finally
            {
                LoadingScene = false;
            }
            foreach (GameObject go in s_objects.ToArray())
            {
                if (go && go.transform.parent == null && go.activeInHierarchy)
                {
                    go.ActivationChanged(true);
                }
            }
            load.m_operation.Finish();
            if (!load.m_additive)
            {
                foreach (GameObject go in s_objects.ToArray())
                {
                    if (go && go.activeInHierarchy)
                    {
                        go.Deliver("OnLevelWasLoaded", SceneIndex(load.m_name));
                    }
                }
            }
        }

        private sealed class PendingInvoke
        {
            public MonoBehaviour m_owner;
            public string m_methodName;
            public float m_time;
            public float m_repeatRate;
        }

        private sealed class PendingDestroy
        {
            public Object m_object;
            public float m_time;
        }

        private sealed class PendingLoad
        {
            public string m_name;
            public bool m_additive;
            public AsyncOperation m_operation;
        }
    }
}
