/*
 * Keeps one persistent on-screen debug overlay. Unity log messages come in through OnLogging and
 * are kept in a queue capped by character count. Update counts frames and watches for a
 * four-finger hold, and OnGUI draws the chosen mode: a filtered console, a cache button, or just
 * the fps counter. The static mInstance is shared by Awake, OnEnable, OnDestroy and the Instance
 * property. Awake registers the log callback only for the first instance and destroys any
 * duplicate. The define here turns on the UNITY_MOBILE-conditional touch check that Update calls.
 */
#define UNITY_MOBILE

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System;

public class DebugMain : MonoBehaviour
{
    public DebugMain()
    { }

    #region
    internal class Message
    {
        //使用預定義的Message內容, 對unity來說可以使string short , Garbage collection可以減少. 對GUI效能來說差異極小. 
        public string condition = string.Empty;
        public string stackTrace = string.Empty;
        public LogType logType = LogType.Log;

        // 預先準備好的StyleState參數, 可以讓GUI的繪製更快.
        private static readonly GUIStyle[] styles = {
            new GUIStyle () { wordWrap = true, normal = { textColor = Color.white } },
            new GUIStyle () { wordWrap = true, normal = { textColor = Color.yellow } },
            new GUIStyle () { wordWrap = true, normal = { textColor = Color.red} }
        };

        /// <summary>
        /// Maps logType to one of the three shared styles: Log gets white, Warning gets yellow, and
        /// Assert, Error and Exception get red. Any other value yields null, which GUILayout.Label
        /// then receives.
        /// </summary>
        public GUIStyle style
        {
            get
            {
                switch (logType)
                {
                    case LogType.Log:
                        return styles[0];
                    case LogType.Warning:
                        return styles[1];
                    case LogType.Assert:
                    case LogType.Error:
                    case LogType.Exception:
                        return styles[2];
                    default:
                        return null;
                }
            }
        }
    }
    #endregion

    #region StaticInstances
    /// <summary>
    /// Shared by the lifecycle methods and the static logger; null until a DebugMain has woken or
    /// Instance has been read.
    /// </summary>
    private static DebugMain mInstance;
    /// <summary>
    /// Reads the field only, so unlike Instance it never finds or creates an object; OnLogging
    /// checks it first, so logging alone cannot spawn the overlay.
    /// </summary>
    public static bool isActive
    {
        get { return mInstance != null; }
    }

    /// <summary>
    /// Lazily resolves the singleton: an existing DebugMain in the loaded scenes is reused,
    /// otherwise a new persistent __DebugMain__ object is built, and its AddComponent runs Awake,
    /// which registers the log callback.
    /// </summary>
    public static DebugMain Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(DebugMain)) as DebugMain;
                if (mInstance == null)
                {
                    GameObject instance = new GameObject("__DebugMain__");
                    DontDestroyOnLoad(instance);
                    mInstance = instance.AddComponent<DebugMain>();
                }
            }
            return mInstance;
        }
    }
    #endregion

    #region Custom Attributes
    [SerializeField]
    private int textLimit = 50 * 1024;
    public Visible visible;
    [SerializeField]
    private int textCount = 0;

    [SerializeField]
    private Vector2[] scrollPosition = new Vector2[2] { Vector2.zero, Vector2.zero };
    [SerializeField]
    private GUIStyle fpsStyle = new GUIStyle() { fontSize = 36 };
    [SerializeField]
    private GUIStyle assetsStyle = new GUIStyle() { margin = new RectOffset() { left = Screen.width / 4, right = Screen.width / 4 } };
    [SerializeField]
    private Rect fpsRect = new Rect(0, 0, 40, 40);

    /// <summary>
    /// frames counts Update calls since startTime, and fps is refreshed once at least a second of
    /// real time has passed.
    /// </summary>
    private int frames = 0;
    private float timePassed = 0f;
    private float startTime = 0f;
    [SerializeField]
    private int fps = 0;

    [SerializeField]
    private bool showWarning = true;
    [SerializeField]
    private bool showError = true;
    [SerializeField]
    private bool showLog = false;
    [SerializeField]
    private bool showStack = false;

    private Queue<Message> messages = new Queue<Message>();
    /// <summary>
    /// Accumulated seconds of stationary contact while four or more fingers are down, carried
    /// across frames by the mobile toggle.
    /// </summary>
    private float touchedTime = 0;
    #endregion

    #region Custom Methods
    /// <summary>
    /// The first instance claims mInstance, survives scene loads, hooks Unity's log callback and
    /// calls CDaemon&lt;Inspector&gt;.Create() once. Any later DebugMain destroys its own
    /// GameObject, so one instance owns the callback.
    /// </summary>
    private void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
            DontDestroyOnLoad(gameObject);
            Application.RegisterLogCallback(new Application.LogCallback(OnLogging));
            CDaemon<Inspector>.Create();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Reclaims the singleton slot if it was cleared while this component was disabled and then
    /// re-enabled.
    /// </summary>
    private void OnEnable()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    /// <summary>
    /// Only the registered instance unhooks the log callback and drops its messages; a destroyed
    /// duplicate leaves the live one untouched.
    /// </summary>
    private void OnDestroy()
    {
        if (mInstance == this)
        {
            Application.RegisterLogCallback(null);
            mInstance.messages.Clear();
            mInstance = null;
        }
    }

    /// <summary>
    /// Static so it can be handed to RegisterLogCallback. Each entry's condition and stack trace
    /// count against textLimit, and the oldest entries are dequeued until the total fits.
    /// </summary>
    public static void OnLogging(string condition, string stackTrace, LogType logType)
    {
        if (isActive)
        {
            // An empty queue means textCount may be stale, for example after messages.Clear(), so
            // the count restarts from this message instead of adding to the old total.
            if (Instance.messages.Count <= 0)
            {
                Instance.textCount = condition.Length + stackTrace.Length;
            }
            else
            {
                Instance.textCount += condition.Length + stackTrace.Length ;
            }

            Message newMessage = new Message()
            {
                condition = condition,
                stackTrace = stackTrace,
                logType = logType
            };

            Instance.messages.Enqueue(newMessage);
            // Example: with 51000 characters queued and a 500-character message, the total is
            // 51500 > 51200, so the oldest entries are removed until it is at most 51200. A single
            // message longer than textLimit empties the queue, itself included, leaving textCount
            // at 0.
            while (Instance.textCount > Instance.textLimit)
            {
                Message message = Instance.messages.Dequeue();
                Instance.textCount -= message.condition.Length + message.stackTrace.Length;
            }
        }
    }

    /// <summary>
    /// Update's call to this is compiled in only because UNITY_MOBILE is defined at the top of this
    /// file.
    /// </summary>
    [Conditional("UNITY_MOBILE")]
    void CheckVisibleState_Mobile()
    {
        // Fewer than four touches returns at once without resetting touchedTime, so the
        // accumulated time carries over.
        if(Input.touchCount < 4)
        {
            return;
        }

        // Each stationary finger adds the frame time, so four held fingers reach the 5 second
        // threshold after about 1.25 s. A lifted finger resets the timer, while moving fingers
        // leave it unchanged.
        foreach(Touch touch in Input.touches)
        {
            switch(touch.phase)
            {
                case TouchPhase.Stationary:
                    touchedTime += Time.deltaTime;
                    break;

                case TouchPhase.Ended:
                    touchedTime = 0;
                    break;
            }
        }

        if(touchedTime >= 5f)
        {
            touchedTime = 0;
            // Cycles through Visible in declaration order, taking the index modulo the 5 enum
            // values, so FpsOnly (4) wraps back to False (0).
            int length = Enum.GetValues(typeof(Visible)).Length;
            visible = (Visible)(((int)visible + 1) % length);
        }
    }

    [Conditional("UNITY_WEBPLAYER")]
    void CheckVisibleState_Web()
    {
        // With Right Control held, releasing F12 cycles the mode, F11 hides everything, and F10
        // clears the queued messages without changing textCount.
        if (Input.GetKey(KeyCode.RightControl))
        {
            int length = Enum.GetValues(typeof(Visible)).Length;

            if (Input.GetKeyUp(KeyCode.F12))
            {
                visible = (Visible)(((int)visible + 1) % length);
            }
            else if (Input.GetKeyUp(KeyCode.F11))
            {
                visible = Visible.False;
            }
            else if (Input.GetKeyUp(KeyCode.F10))
            {
                messages.Clear();
            }
        }
    }

    /// <summary>
    /// Same key handling as the web variant, but with no conditional attribute.
    /// </summary>
    void CheckVisibleState_Common()
    {
        if (Input.GetKey(KeyCode.RightControl))
        {
            int length = Enum.GetValues(typeof(Visible)).Length;
            if (Input.GetKeyUp(KeyCode.F12))
            {
                visible = (Visible)(((int)visible + 1) % length);
            }
            else if (Input.GetKeyUp(KeyCode.F11))
            {
                visible = Visible.False;
            }
            else if (Input.GetKeyUp(KeyCode.F10))
            {
                messages.Clear();
            }
        }
    }

    void Update()
    {
        CheckVisibleState_Mobile();

        // The frames per second, counted over at least a second of real time.
        frames++;
        // Example: 75 frames over 1.25 s rounds to 60 fps, then both the frame count and the start
        // time restart.
        timePassed = Time.realtimeSinceStartup - startTime;
        if (timePassed >= 1f)
        {
            fps = Mathf.RoundToInt(frames / timePassed);
            frames = 0;
            startTime = Time.realtimeSinceStartup;
        }
    }

    void OnGUI()
    {
        // The lowest depth value draws this GUI above other OnGUI layers.
        GUI.depth = int.MinValue;

        if (visible == Visible.Console)
        {
            GUILayout.BeginVertical();
            // 設置一些Toggle方便除錯
            GUILayout.BeginHorizontal();
            showLog = GUILayout.Toggle(showLog, "Show logs", GUILayout.MaxWidth(150));
            showWarning = GUILayout.Toggle(showWarning, "Show warnings", GUILayout.MaxWidth(150));
            showError = GUILayout.Toggle(showError, "Show errors", GUILayout.MaxWidth(150));
            showStack = GUILayout.Toggle(showStack, "Show stacks", GUILayout.MaxWidth(150));
            GUILayout.EndHorizontal();

            var height = Screen.height;
            scrollPosition[0] = GUILayout.BeginScrollView(scrollPosition[0], GUILayout.Width(Screen.width), GUILayout.MaxHeight(height));
            GUILayout.BeginVertical();
            foreach (var message in messages)
            {
                // Stays empty when the message's type is filtered out by its toggle.
                var enable = string.Empty;

                switch (message.logType)
                {
                    case LogType.Log:
                        if (showLog)
                        {
                            enable = message.condition;
                        }
                        break;
                    case LogType.Warning:
                        if (showWarning)
                        {
                            enable = message.condition;
                        }
                        break;
                    case LogType.Assert:
                    case LogType.Error:
                    case LogType.Exception:
                        if (showError)
                        {
                            enable = message.condition;
                        }
                        break;
                }

                // Stack traces are appended even for filtered types, so with only Show stacks on,
                // each message shows just its trace. The blank-line separator is added only after
                // a visible condition.
                if (showStack)
                {
                    if (!string.IsNullOrEmpty(enable))
                    {
                        enable += "\n\n";
                    }

                    enable += message.stackTrace;
                }

                // Entries with nothing left to show are skipped, together with their spacing.
                if (!String.IsNullOrEmpty(enable))
                {
                    GUILayout.Label(enable, message.style);
                    GUILayout.Space(10f);
                }
            }
            GUILayout.EndVertical();
            GUILayout.EndScrollView();
            GUILayout.EndVertical();
        }
        else if (visible == Visible.Assets)
        {
            GUILayout.BeginVertical();
            if(GUILayout.Button("clean cache", GUILayout.MaxWidth(100)))
            {
                // The result is logged through Debug.Log, so it comes back through OnLogging as a
                // Log entry and shows only when Show logs is on.
                UnityEngine.Debug.Log("clean cache: " + Caching.CleanCache());
            }
            scrollPosition[1] = GUILayout.BeginScrollView(scrollPosition[1], assetsStyle, GUILayout.MaxWidth(Screen.width));
            GUILayout.BeginVertical();
            GUILayout.EndVertical();
            GUILayout.EndScrollView();
            GUILayout.EndVertical();
        }

        // Every mode except False, including Inspector and FpsOnly, draws the fps counter.
        if (visible != Visible.False)
        {
            float g, r;

            // g goes into the red channel and r into the green channel of the Color below.
            // Example: fps 25 gives red 0.5 and green 1, 30 and above gives pure green, 10 gives
            // red 1 and green 0.5, and 0 gives pure red.
            if (fps >= 20)
            {
                g = 1 - Mathf.Min((fps - 20), 10) / 10f;
                r = 1f;
            }
            else
            {
                g = 1f;
                r = Mathf.Max(fps, 0f) / 20;
            }
            fpsStyle.normal.textColor = new Color(g, r, 0);
            // The 40-pixel-wide rect is pinned to the right edge and follows screen size changes.
            fpsRect.x = Screen.width - 40;
            GUI.Label(fpsRect, fps.ToString(), fpsStyle);
        }
    }
    #endregion

    #region Debugging Methods
    /// <summary>
    /// Order matters, because the mode toggles step through these values by their integer index.
    /// </summary>
    public enum Visible
    {
        False,
        Console,
        Assets,
        Inspector,
        FpsOnly
    }
    #endregion
}
