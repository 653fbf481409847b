/*
 * Draws an in-game command console with IMGUI: a translucent panel that slides down from the top
 * of the screen and holds a scrolling log, a command field with history and autocompletion, and
 * optionally an FPS readout, a draggable watch window and a playback-speed overlay. Swipe events
 * subscribed in Start drag, open or close the panel, and the coroutines OnDragged, OnOpened and
 * OnClosed animate guiRect.height while visible gates all panel drawing. Update recomputes FPS,
 * refreshes suggestions when input changes and re-runs every watch, while LateUpdate handles the
 * F12/F13 toggle and the time-scale keys. OnGUI draws everything, calling OnGUI_CommandLine and
 * then OnGUI_AutoComplete, whose returned selection is stored for the next event. Submitted
 * commands reach CommandLine.Execute one frame later, and Start registers handlers for fps,
 * bighead, watch and ?.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// This class provides a simple Swipe GUI to help to develop a game.
/// </summary>
public class CommandLineUI : CDaemon<CommandLineUI>
{
    /// <summary>
    /// Set while a swipe is resizing the panel through OnDragged; while it is true, a flick in
    /// either direction opens or closes the panel without the position checks.
    /// </summary>
    private bool dragged;
    /// <summary>
    /// True only while OnOpened is animating; OnDragged will not hide a short panel and OnGUI
    /// ignores F12/F13 key-ups during that time.
    /// </summary>
    private bool opened;
    private bool drawFps;
    /// <summary>
    /// Pending focus request: OnGUI_CommandLine calls FocusControl on every pass until a TextEditor
    /// exists and no typing animation runs, then puts the caret at the end and clears it.
    /// </summary>
    private bool autoFocus;

    /// <summary>
    /// Mirrors whether "CommandField" holds keyboard focus, updated from Repaint events; while
    /// false, Update empties the suggestion list and the placeholder text is drawn.
    /// </summary>
    private bool focused;

    private bool _visible;

    public delegate bool VisibleDelegate(bool val);

    /// <summary>
    /// Optional filter: when assigned, every write to visible passes through it and its return
    /// value is what gets stored, so it can overrule the requested state.
    /// </summary>
    public VisibleDelegate getRealvisibility;
    public bool visible
    {
        get { return _visible; }
        private set
        {
            if (getRealvisibility != null)
            {
                _visible = getRealvisibility(value);
            }
            else
                _visible = value;
        }
    }

    /// <summary>
    /// Toggled by the bighead/dato command; while true, LateUpdate rescales matching bones every
    /// frame.
    /// </summary>
    private bool bigHead;
    /// <summary>
    /// Cached from GUIUtility.hasModalWindow in OnGUI so that the swipe handler ignores gestures
    /// while a modal window is open.
    /// </summary>
    private bool hasModal;
    /// <summary>
    /// One-shot flag: the Execute expression reads it as a press and resets it to false in the same
    /// expression.
    /// </summary>
    private bool keyboardDone;
    /// <summary>
    /// Captured at the start of OnGUI so the key handling in both drawing methods sees whether this
    /// event is a KeyDown.
    /// </summary>
    private bool keyDown;
    /// <summary>
    /// Set when input changes; Update then keeps it only while the list has more entries than the
    /// device threshold (1 on desktop, 0 elsewhere).
    /// </summary>
    private bool needDrawAutoComplete;
    /// <summary>
    /// Set when a suggestion button is clicked and cleared one frame later; it forces the
    /// key-handling block to run and accept the suggestion as if Tab were pressed.
    /// </summary>
    private bool clickAutoComplete;
    /// <summary>
    /// Set by the arrow keys so the next Repaint scrolls the selected suggestion into view.
    /// </summary>
    private bool autoCompleteMoved;

    /// <summary>
    /// Panel rectangle in scaled GUI units; Update makes its width follow the screen, and a height
    /// of 0 or -dragHandleHeight means retracted.
    /// </summary>
    private Rect guiRect = new Rect();

    [HideInInspector]
    public int guiDepth = int.MinValue + 1;

    private Vector2 scrollPosition;

    /// <summary>
    /// Index into inputHistory, where a value equal to Count means past the newest entry; it is
    /// reset to Count after every execution.
    /// </summary>
    private int inputHistoryIndex;
    /// <summary>
    /// Once history exceeds this count, the oldest entry is dropped.
    /// </summary>
    private int maxInputHistoryCount = 100;

    private Rect watchWindowRect;

    /// <summary>
    /// Frames are counted in Update and divided by the elapsed time once at least a second has
    /// passed; for example, 58 frames over 1.02 s gives about 56.9.
    /// </summary>
    private float fps;
    private float startTime;
    private int frames;
    /// <summary>
    /// Counts frames a bracket key has been held, driving the exponential rate change in
    /// LateUpdate.
    /// </summary>
    private float pressFrames;

    /// <summary>
    /// 為了讓使用者按住按鈕時可以隨著時間自動加速而設定的初始值變數
    /// </summary>
    private float keyDownTime;
    /// <summary>
    /// Realtime until which the playback overlay is drawn, pushed 2 s ahead whenever a playback key
    /// is handled.
    /// </summary>
    private float displayTime;
    /// <summary>
    /// Next realtime at which the NGUI focus flag is polled; nguiInputFocused caches the result so
    /// LateUpdate skips shortcut keys while an NGUI field has focus.
    /// </summary>
    private float checkNguiTime;
    private bool nguiInputFocused;

    private int autoCompleteIndex;
    /// <summary>
    /// Filled through ref by CommandLine.AutoCompleteCommand; suggestions are appended to the first
    /// autoCompleteStart characters of the input.
    /// </summary>
    private int autoCompleteStart;
    /// <summary>
    /// Measured on Repaint as the point just under the text field where the completed part begins,
    /// which is where the popup is anchored.
    /// </summary>
    private Vector2 autoCompletePosition;
    private Vector2 autoCompleteScroll;
    public string input = string.Empty;

    private List<string> inputHistory = new List<string>();
    private List<string> autoCompleteList = new List<string>();
    /// <summary>
    /// Reusable buffer so watchList is not modified while Update enumerates it.
    /// </summary>
    private List<string> removeWatchList = new List<string>();
    private string lastLog = string.Empty;
    private string lastInput = string.Empty;
    /// <summary>
    /// Maps each watched command to its latest output text; watchHandler writes it and the Watch
    /// window draws it.
    /// </summary>
    private Dictionary<string, string> watchList = new Dictionary<string, string>();
    /// <summary>
    /// Bone name to uniform scale, applied in LateUpdate when big head mode is on.
    /// </summary>
    private Dictionary<string, float> bigHeadScale = new Dictionary<string, float>()
    {
        { "Head", 2.6f },
        { "LeftHand", 1.8f },
        { "RightHand", 1.8f },
        { "LeftFoot", 1.5f },
        { "RightFoot", 1.5f }
    };

    /// <summary>
    /// Height of the grip strip under the panel; a closing panel animates to minus this value so
    /// the strip also slides off-screen.
    /// </summary>
    private float dragHandleHeight = 9;
    private GUIStyle dragHandleStyle = new GUIStyle() { alignment = TextAnchor.LowerCenter };
    private GUIStyle consoleStyle = new GUIStyle() { padding = new RectOffset(4, 4, 4, 4) };
    private GUIStyle fpsStyle = new GUIStyle() { fontSize = 36, alignment = TextAnchor.UpperRight };
    private GUIStyle playbackStyle = new GUIStyle() { fontSize = 15, alignment = TextAnchor.UpperLeft };
    private GUIStyle autoCompleteStyle = new GUIStyle()
    {
        padding = new RectOffset(0, 6, 3, 3),
        normal = new GUIStyleState() { textColor = new Color(.6f, .6f, .6f) },
        active = new GUIStyleState() { textColor = new Color(.9f, .9f, .9f), background = transparentPixel },
        hover = new GUIStyleState() { textColor = new Color(.8f, .8f, .8f), background = transparentPixel }
    };

    /// <summary>
    /// Equals dpi/132, never below 1, on touch devices that report a dpi above 1, and 1 otherwise;
    /// for example, 264 dpi gives 2 and 100 dpi gives 1. Screen sizes are divided by it throughout.
    /// </summary>
    private static float guiScale = Mathf.Max(1, (Screen.dpi > 1 && Input.touchSupported ? Screen.dpi : 132) / 132);
    private static Matrix4x4 guiMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(guiScale, guiScale, 1));

    private Color translucence = new Color(1, 1, 1, 0.5f);
    /// <summary>
    /// {0} receives the font size and {1} the separator between entries: a comma with spaces for
    /// one line, or a newline for a stacked layout.
    /// </summary>
    private string playbackUsage = "<size={0}><b>\"P\"</b> : Pause/Play{1}<b>\"[\"</b> : Slow down{1}<b>\"]\"</b> : Speed up{1}<b>\"\\\"</b> : Step</size>";

    public static float GuiScale
    {
        get { return guiScale; }
    }

    public static Matrix4x4 GuiMatrix
    {
        get { return guiMatrix; }
    }

    private static Texture2D _transparentPixel;
    /// <summary>
    /// Lazily built 1x1 clear texture used as the hover and active background of suggestion
    /// buttons; the Unity bool check also recreates it after it has been destroyed.
    /// </summary>
    private static Texture2D transparentPixel
    {
        get
        {
            if (!_transparentPixel)
            {
                _transparentPixel = new Texture2D(1, 1);
                _transparentPixel.SetPixels(new Color[] { new Color(0f, 0f, 0f, 0f) });
                _transparentPixel.Apply();
            }

            return _transparentPixel;
        }
    }

    private static Texture2D _pixel;
    /// <summary>
    /// Lazily built white texture that GUI.color tints for every filled rectangle.
    /// </summary>
    private static Texture2D pixel
    {
        get
        {
            if (!_pixel)
            {
                _pixel = new Texture2D(1, 1);
                _pixel.SetPixels(new Color[] { Color.white });
                _pixel.Apply();
            }

            return _pixel;
        }
    }

    private static TouchScreenKeyboard _keyboard;
    /// <summary>
    /// The getter opens a touch keyboard on first access when none is stored, so any read of
    /// keyboard can open one.
    /// </summary>
    private static TouchScreenKeyboard keyboard
    {
        get { return _keyboard ?? (_keyboard = TouchScreenKeyboard.Open(null)); }
        set { _keyboard = value; }
    }

    /// <summary>
    /// Formats the keyboard state for display; because it reads through the keyboard getter,
    /// reading it can open a keyboard.
    /// </summary>
    public static string keyboardDebug
    {
        get
        {
            var keyboard = CommandLineUI.keyboard;
            return keyboard == null ? "null" : string.Format(
                  "\n\tactive: {0}\n\tdone: {1}\n\ttext: \"{2}\"\n\twasCanceled: {3}"
                , keyboard.active
                , keyboard.done
                , keyboard.text
                , keyboard.wasCanceled
            );
        }
    }

    public static bool DrawFPS
    {
        get
        {
            return Instance.drawFps;
        }
    }

    /// <summary>
    /// Looked up by name via reflection; it is null when the type "UICamera" cannot be resolved,
    /// and then the focus poll in LateUpdate always yields false.
    /// </summary>
    private FieldInfo nguiInputHasFocus = System.Type.GetType("UICamera") != null ?
                                               System.Type.GetType("UICamera").GetField("inputHasFocus") :
                                               null;

    /// <summary>
    /// Replaces the scale and rebuilds the matrix together; both are static, so the change applies
    /// wherever they are read.
    /// </summary>
    public static void SetUIScale(float scale)
    {
        guiScale = scale;
        guiMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(guiScale, guiScale, 1));
    }

    /// <summary>
    /// Setup the GUI by toggle open or close.
    /// </summary>
    public bool Toggle()
    {
        // Stops any running open, close, drag or typing coroutine on this component before
        // starting a new animation, so two animations never write guiRect.height at once.
        StopAllCoroutines();
        dragged = opened = false;

        // Create coroutine to modify GUI size.
        if (!visible)
        {
            // Opens to half the screen. StartCoroutine runs OnOpened up to its first yield, so
            // visible is already true by the time Toggle returns.
            StartCoroutine(OnOpened(0.5f));

            // Focus is requested one frame later with focused cleared, so the Repaint check
            // detects the focus gain again and can open the touch keyboard.
            CallAfterOneFrame(()=>{

                autoFocus = true;
                focused = false;
            });
        }
        else
            StartCoroutine(OnClosed());

        return visible;
    }

    private Coroutine typingAnimationCoroutine;

    /// <summary>
    /// Opens the console if it is hidden, optionally types command into the field with an
    /// animation, and then requests focus for the command field.
    /// </summary>
    public void Focus(string command = null)
    {
        if (!visible)
            Toggle();

        if (command != null)
        {
            // Any running animation is stopped first so two coroutines never write input at the
            // same time.
            if (typingAnimationCoroutine != null)
            {
                StopCoroutine(typingAnimationCoroutine);
                typingAnimationCoroutine = null;
            }
            typingAnimationCoroutine = StartCoroutine(TypingAnimation(command));
        }
        CallAfterOneFrame(()=>{

            autoFocus = true;
            focused = false;
        });
    }

    /// <summary>
    /// Clears input and suggestions, then reveals text over 0.3 s of unscaled time so it also works
    /// while paused; for a 10-character text, 0.15 s in shows Lerp(0,10,0.5) = 5 characters.
    /// Writing lastInput as well keeps Update from recomputing suggestions for each partial step.
    /// </summary>
    private IEnumerator TypingAnimation(string text)
    {
        input = lastInput = string.Empty;
        autoCompleteList.Clear();
        if (!string.IsNullOrEmpty(text))
        {
            float duration = 0.3f;
            float timePassed = 0;
            while (timePassed < duration)
            {
                input = lastInput = text.Substring(0, (int)Mathf.Lerp(0, text.Length, timePassed / duration));
                yield return null;
                timePassed += Time.unscaledDeltaTime;
            }
            input = lastInput = text;
        }
        // One extra frame keeps typingAnimationCoroutine non-null while OnGUI_CommandLine pins the
        // caret to the end and holds back completion of autoFocus.
        yield return null;
        typingAnimationCoroutine = null;
    }

    /// <summary>
    /// Called by Unity game engine when initialize.
    /// </summary>
    void Awake()
    {
    }

    /// <summary>
    /// Called by Unity game engine after Awake.
    /// </summary>
    void Start()
    {
        CDaemon<Swipe>.Instance.eventHandler += o =>
        {
            // The start y is divided by guiScale and compared against guiRect, so both are treated
            // as GUI units measured from the top.
            var top = o.startPosition.y / guiScale;
            var bottom = guiRect.yMax;

            if (hasModal)
                return;

            // Parameter o is script Swipe
            if (!dragged && o.state == Swipe.states.touch_moved)
            {
                // A drag starts when the panel is hidden and the touch began within -15..50 of the
                // top, or when it is visible and the touch began within 50 of its bottom edge; an
                // angle whose magnitude lies between 45 and 135 (for example 90, but not 30)
                // counts as vertical.
                if (!visible && top > -15 && top < 50 ||
                    visible && top > bottom - 50 && top < bottom + 50)
                {
                    // These ifs are determine the users is swiping up or swiping down.
                    if (Mathf.Abs(o.angle) > 45 && Mathf.Abs(o.angle) < 135)
                    {
                        StartCoroutine(OnDragged());
                        return;
                    }
                }
            }

            // The delegate means controller has been "Swiped".
            if (o.swiped && o.swipeAngle > 30 && o.swipeAngle < 150)
            {
                if (dragged || !visible && top <= 50)
                {
                    StartCoroutine(OnOpened());
                    return;
                }
            }
            if (o.swiped && o.swipeAngle < -30 && o.swipeAngle > -150)
            {
                if (dragged || visible && top >= bottom - 50 && top < bottom + 50)
                {
                    StartCoroutine(OnClosed());
                }
            }
        };

        // On the first watch, the window is placed top-left at 80% of the panel width; tabs become
        // em spaces (U+2003). The write is handed to CallOnFrameEnd so the dictionary is not
        // changed while Update or OnGUI iterates it.
        CommandLine.watchHandler = (cmd, output) =>
        {
            if (watchList.Count == 0)
            {
                watchWindowRect.x = watchWindowRect.y = 0;
                watchWindowRect.width = guiRect.width * .8f;
            }
            CallOnFrameEnd(() =>
            {
                watchList[cmd] = output.Replace('\t', '\u2003');
            });
        };

        // Receives the command split into words and returns true when it handled the keyword,
        // which is compared in lower case; it returns false for any other keyword.
        CommandLine.commandHandler += (command) =>
        {
            var keyword = command[0].ToLower();
            if (keyword == "fps")
            {
                drawFps = !drawFps;
            }
            else if (keyword == "bighead" || keyword == "dato")
            {
                Debug.Log(string.Format("bighead {0}", (bigHead = !bigHead) ? "on" : "off"));
            }
            else if (keyword == "watch" || keyword == "w")
            {
                // With arguments, the words after the keyword are rejoined into one expression and
                // watched; a bare watch clears every entry.
                if (command.Length > 1)
                    Watch(string.Join(" ", command.Skip(1).ToArray()));
                else
                    CallOnFrameEnd(() => watchList.Clear());
            }
            else if (keyword == "?")
            {
                CommandLine.Help("fps", "Show or hide FPS.");
                CommandLine.Help("bighead | dato", "Switch the \"big head mode\" on or off.");
                CommandLine.Help("watch | w", "Watch the script by reflection");
            }
            else return false;
            return true;
        };
        CommandLine.commandHandler += WebService.CWebService.CommandHandler;

        CommandLine.Initialize();
    }

    /// <summary>
    /// The offset keeps the panel edge at the same distance from the finger as at touch start; for
    /// example, with a height of 0 and a start y of 20, the offset is -20, so a finger at 220 gives
    /// a height of 200.
    /// </summary>
    private IEnumerator OnDragged()
    {
        visible = dragged = true;

        var offset = guiRect.height - CDaemon<Swipe>.Instance.startPosition.y / guiScale;

        // Follows the finger only while Swipe's state value stays within 1 to 3, clamping height
        // between -dragHandleHeight and the screen height minus the grip.
        while ((int)CDaemon<Swipe>.Instance.state >= 1 && (int)CDaemon<Swipe>.Instance.state <= 3)
        {
            guiRect.height = CDaemon<Swipe>.Instance.currentPosition.y / guiScale + offset;
            if (guiRect.height < -dragHandleHeight)
                guiRect.height = -dragHandleHeight;

            else if (guiRect.height > Screen.height / guiScale - dragHandleHeight)
                guiRect.height = Screen.height / guiScale - dragHandleHeight;

            yield return null;
        }

        // If the panel is released shorter than two grip heights (18 units) and is not
        // mid-opening, it collapses and hides.
        if (guiRect.height < dragHandleHeight * 2 && !opened)
        {
            guiRect.height = 0;
            visible = false;
        }

        dragged = false;
    }

    /// <summary>
    /// Animates over 0.2 s of realtime, unaffected by timeScale, and caps the target so the grip
    /// stays on screen; on an 800-unit screen, a ratio of 0.5 gives 400 and a ratio of 1 gives 791.
    /// </summary>
    private IEnumerator OnOpened(float heightRatio = 1)
    {
        heightRatio = Mathf.Clamp(heightRatio, 0, 1);
        visible = opened = true;

        var duration = 0.2f;
        var startTime = Time.realtimeSinceStartup;
        var fullHeight = Screen.height / guiScale;
        var fromHeight = guiRect.height;
        var toHeight = Mathf.Min(fullHeight * heightRatio, fullHeight - dragHandleHeight);

        while (Time.realtimeSinceStartup < startTime + duration)
        {
            var p = (Time.realtimeSinceStartup - startTime) / duration;
            guiRect.height = Mathf.Lerp(fromHeight, toHeight, p);
            yield return null;
        }
        guiRect.height = toHeight;
        opened = false;
    }

    private IEnumerator OnClosed()
    {
        // Waits one frame, then queues a focus clear for the next GUI pass so the text field drops
        // keyboard focus, slides to -dragHandleHeight, and finally snaps to 0 and hides.
        yield return null;
        onGUIOnce += () => GUI.FocusControl(string.Empty);

        var duration = 0.2f;
        var startTime = Time.realtimeSinceStartup;
        var fromHeight = guiRect.height;
        var toHeight = -dragHandleHeight;

        while (Time.realtimeSinceStartup < startTime + duration)
        {
            guiRect.height = Mathf.Lerp(fromHeight, toHeight, (Time.realtimeSinceStartup - startTime) / duration);
            yield return null;
        }
        guiRect.height = 0;
        visible = false;
    }

    void Update()
    {
        frames++;
        var elapsed = Time.realtimeSinceStartup - startTime;

        if (elapsed >= 1)
        {
            startTime = Time.realtimeSinceStartup;

            fps = frames / elapsed;
            frames = 0;
        }
        if (visible)
        {
            guiRect.width = Screen.width / guiScale;
            // Re-clamps the height every frame so a smaller or rotated screen never pushes the
            // grip off-screen.
            guiRect.height = Mathf.Min(guiRect.height, Screen.height / guiScale - dragHandleHeight);
        }
        if (lastInput != input)
        {
            lastInput = input;
            needDrawAutoComplete = true;
            // A chained assignment resets both the popup scroll and the selection to 0 for the new
            // suggestion list.
            autoCompleteScroll.y = autoCompleteIndex = 0;

            autoCompleteList = CommandLine.AutoCompleteCommand(input, ref autoCompleteStart);
        }
        if (autoCompleteList.Count > 0 && !focused)
        {
            autoCompleteList.Clear();
        }
        // On desktop a single suggestion gets no popup and appears only as the grey inline text
        // drawn by OnGUI_CommandLine.
        needDrawAutoComplete = needDrawAutoComplete && autoCompleteList.Count > (SystemInfo.deviceType == DeviceType.Desktop ? 1 : 0);

        // refresh watch
        removeWatchList.Clear();
        // Every watch is re-executed each frame, and any whose Execute returns false is removed
        // after the loop.
        foreach (var kp in watchList)
        {
            if (!Watch(kp.Key))
            {
                removeWatchList.Add(kp.Key);
            }
        }
        for (var i = 0; i < removeWatchList.Count; i++)
            watchList.Remove(removeWatchList[i]);
    }

    /// <summary>
    /// Runs after the frame's animation update, so each bone named in bigHeadScale keeps its
    /// enlarged scale; every SkinnedMeshRenderer in the scene is searched each frame.
    /// </summary>
    void LateUpdate()
    {
        // applies big head mode
        if (bigHead)
        {
            foreach (SkinnedMeshRenderer smr in GameObject.FindObjectsOfType(typeof(SkinnedMeshRenderer)))
            {
                foreach (Transform b in smr.bones)
                {
                    if (bigHeadScale.ContainsKey(b.name))
                        b.localScale = bigHeadScale[b.name] * Vector3.one;
                }
            }
        }

        // Checked before the NGUI focus poll, so F12/F13 toggles the console even while an NGUI
        // field has focus.
        if (Input.GetKeyUp(KeyCode.F12) || Input.GetKeyUp(KeyCode.F13))
        {
            Toggle();
            return;
        }

        // check nguiInputHasFocus per second to improve performance
        float now = Time.realtimeSinceStartup;
        if (now > checkNguiTime)
        {
            checkNguiTime = now + 1;
            nguiInputFocused = nguiInputHasFocus != null && (bool)nguiInputHasFocus.GetValue(null);
        }
        if (nguiInputFocused)
            return;

        // P switches timeScale between 0 and 1; releasing [ or ] steps it by 0.01. Because
        // GetKeyUp is tested first, the release frame of a held bracket also applies that final
        // step.
        if (Input.GetKeyUp(KeyCode.P))
            CommandLine.GlobalTimeScale(Time.timeScale > 0 ? 0 : 1);

        else if (Input.GetKeyUp(KeyCode.LeftBracket))
            CommandLine.GlobalTimeScale(Time.timeScale - 0.01f);

        else if (Input.GetKeyUp(KeyCode.RightBracket))
            CommandLine.GlobalTimeScale(Time.timeScale + 0.01f);

        else if (Input.GetKeyDown(KeyCode.LeftBracket) || Input.GetKeyDown(KeyCode.RightBracket))
        {
            // Pressing a bracket arms a 0.1 s delay before the held-key ramp starts.
            keyDownTime = Time.realtimeSinceStartup + 0.1f;
            pressFrames = 0;
        }
        else if (Input.GetKey(KeyCode.LeftBracket) && Time.realtimeSinceStartup > keyDownTime)
            CommandLine.GlobalTimeScale(Time.timeScale - 0.001f * Mathf.Exp(++pressFrames * 5 / fps));

        else if (Input.GetKey(KeyCode.RightBracket) && Time.realtimeSinceStartup > keyDownTime)
            CommandLine.GlobalTimeScale(Time.timeScale + 0.001f * Mathf.Exp(++pressFrames * 5 / fps));

        else if (Input.GetKeyUp(KeyCode.Backslash))
        {
            // Runs at normal speed for one frame and then pauses again, stepping the game by a
            // single frame.
            CommandLine.GlobalTimeScale(1);
            CallAfterOneFrame(() => CommandLine.GlobalTimeScale(0));
        }
        else
        {
            // When no playback key is handled, the hold counter resets and the early return keeps
            // displayTime from being extended.
            pressFrames = 0;
            return;
        }

        displayTime = Time.realtimeSinceStartup + 2;
    }

    /// <summary>
    /// Runs the expression through "call -w"; the bool returned tells Update whether to keep the
    /// watch.
    /// </summary>
    private bool Watch(string command)
    {
        return CommandLine.Execute(string.Format("call -w {0}", command));
    }

    void OnGUI()
    {
        hasModal = GUIUtility.hasModalWindow;
        keyDown = Event.current.type == EventType.KeyDown;

        if (Event.current.type == EventType.Repaint)
        {
            // Focus is read on Repaint and applied through CallOnFrameEnd; on a gain of focus with
            // touch keyboard support, a keyboard is opened with the current input.
            var focusState = GUI.GetNameOfFocusedControl() == "CommandField";

            CallOnFrameEnd(() =>
            {
                if (focused != focusState)
                {
                    if ((focused = focusState) && TouchScreenKeyboard.isSupported)
                    {
                        keyboard = TouchScreenKeyboard.Open(input);
                    }
                }
            });

            if (focused && keyboard.active)
            {
                // While focused with an active touch keyboard, input follows the keyboard text,
                // except during a typing animation, when the animated input is pushed to the
                // keyboard instead.
                keyboard.text = input = typingAnimationCoroutine != null ? input : keyboard.text;
            }
        }

        GUI.depth = guiDepth;
        GUI.matrix = guiMatrix;

        // If the GUI is dragging or opened then render it.
        if (visible)
        {
            GUI.color = new Color(0, 0, 0, 0.4f);
            GUI.DrawTexture(guiRect, pixel);

            // Below the panel sits a 9-unit grip strip followed by a 1-unit dark line.
            var dragRect = new Rect(guiRect);
            dragRect.y = dragRect.yMax;
            dragRect.height = dragHandleHeight;
            GUI.color = new Color(.4f, .4f, .4f, 0.2f);
            GUI.DrawTexture(dragRect, pixel);
            dragRect.y = dragRect.yMax;
            dragRect.height = 1;
            GUI.color = new Color(0, 0, 0, 0.3f);
            GUI.DrawTexture(dragRect, pixel);

            GUI.color = Color.white;

            GUILayout.BeginArea(guiRect);
            OnGUI_CommandLine();
            GUILayout.EndArea();


            // The grip dots are drawn twice, the second one unit up and to the left, to give a
            // shadow.
            dragRect.y -= 1;
            GUI.Label(dragRect, "<color=#AAAAAAAA><b>............</b></color>", dragHandleStyle);
            dragRect.position -= Vector2.one;
            GUI.Label(dragRect, "<color=#000000AA><b>............</b></color>", dragHandleStyle);

            if (Event.current.keyCode == KeyCode.F12 || Event.current.keyCode == KeyCode.F13)
            {
                if (Event.current.type == EventType.KeyUp && !opened)
                {
                    Toggle();
                }
            }

            // Drawn after the console area so the popup overlays it; the returned index is kept,
            // and it is reset to 0 when no popup is drawn.
            autoCompleteIndex = needDrawAutoComplete ? OnGUI_AutoComplete(autoCompletePosition, autoCompleteIndex, autoCompleteList) : 0;
        }

        // draws watch window
        if (watchList.Count > 0)
        {
            // Resetting the height each pass lets GUILayout.Window fit the window to its content,
            // so it shrinks when entries are removed.
            watchWindowRect.height = 0;
            watchWindowRect = GUILayout.Window(0, watchWindowRect, id =>
            {
                CommandLine.ReapplyVirtualMouse();
                GUILayout.Label(string.Empty, GUILayout.Height(2));
                foreach (var kp in watchList)
                {
                    GUILayout.BeginHorizontal(GUI.skin.box);
                    GUILayout.Label(string.Format("<color=white>{0}</color>", kp.Value));
                    var r = GUILayoutUtility.GetLastRect();
                    if (GUI.Button(new Rect(r.x + r.width - 25, r.y, 25, 20), "<b>x</b>"))
                    {
                        var removeKey = kp.Key;
                        // Removal is deferred so watchList is not modified during this foreach.
                        CallAfterOneFrame(() => CallOnFrameEnd(() => watchList.Remove(removeKey)));
                    }
                    GUILayout.EndHorizontal();
                }
                GUI.DragWindow();
            }, "<b>Watch</b>");
            CommandLine.ReapplyVirtualMouse();
        }

        // draws FPS
        if (drawFps)
        {
            // Colour runs from red to yellow over 0..20 fps and from yellow to green over 20..30;
            // 10 fps gives orange and 25 fps gives yellow-green.
            fpsStyle.normal.textColor = fps < 20 ?
                Color.Lerp(Color.red, Color.yellow, fps / 20) :
                Color.Lerp(Color.yellow, Color.green, Mathf.InverseLerp(20, 30, fps));

            GUILayout.Label(
                  string.Format("{0:F0}", fps)
                , fpsStyle
                , GUILayout.Width(guiRect.width - fpsStyle.fontSize / 4)
            );
        }

        if (displayTime > Time.realtimeSinceStartup)
        {
            playbackStyle.normal.textColor = Color.green;
            GUI.Label(new Rect(), string.Format("<size=36> {0}\tx {1:0.00}</size>", Time.timeScale == 0 ? "❙❙" : "►", Time.timeScale), playbackStyle);
            GUI.color = translucence;
            var usage = string.Format(playbackUsage, (playbackStyle.fontSize * 0.9f), ",      ");
            // The usage line is placed beside the speed label when it fits within 60% of the
            // scaled screen width; otherwise it is stacked below with newline separators.
            if (playbackStyle.CalcSize(new GUIContent(usage)).x < Screen.width / guiScale * 0.6f)
                GUI.Label(new Rect(170, 5, 0, 0), usage, playbackStyle);

            else
                GUI.Label(new Rect(20, 50, 0, 0), string.Format(playbackUsage, (playbackStyle.fontSize * 0.9), "\n"), playbackStyle);
        }
    }

    private void OnGUI_CommandLine()
    {
        CommandLine.ReapplyVirtualMouse();
        GUILayout.BeginVertical(consoleStyle,GUILayout.MaxWidth(float.MaxValue),GUILayout.MaxHeight(float.MaxValue));
        scrollPosition = GUILayout.BeginScrollView(scrollPosition,GUILayout.MaxWidth(guiRect.width - 8),GUILayout.MaxHeight(float.MaxValue));
        CommandLine.ReapplyVirtualMouse();

        // displays log text
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            GUILayout.Label(CommandLine.log, GUI.skin.label);
        }
        else
        {
            GUILayout.TextArea(CommandLine.log, GUI.skin.label);
        }

        // When the log changes, the scroll is set to the full text height so the view jumps to the
        // newest line; the scroll view clamps the excess.
        if (lastLog != CommandLine.log)
        {
            lastLog = CommandLine.log;
            scrollPosition.y = GUI.skin.label.CalcHeight(new GUIContent(CommandLine.log), GUILayoutUtility.GetLastRect().width);
        }
        GUILayout.EndScrollView();
        CommandLine.ReapplyVirtualMouse();

        const string CONTROL_NAME = "CommandField";

        TextEditor te = null;
        var cursor = 0;
        if (focused)
        {
            // The caret index of the focused editor decides below whether Up or Down navigates
            // history.
            cursor = (te = GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl) as TextEditor).pos;

            if (typingAnimationCoroutine != null)
                te.pos = te.selectPos = input.Length;

            // Tab is consumed so that it can accept a suggestion instead of moving focus.
            if (Event.current.keyCode == KeyCode.Tab || Event.current.character == '\t')
                Event.current.Use();
        }

        GUILayout.BeginHorizontal();

        var saveBackground = GUI.backgroundColor;
        GUI.backgroundColor = Color.white;

        var historyPrevPressed = GUILayout.Button("<b><</b>", GUILayout.Width(32));
        var historyNextPressed = GUILayout.Button("<b>></b>", GUILayout.Width(32));

        GUI.SetNextControlName(CONTROL_NAME);

        input = GUILayout.TextField(input, GUILayout.MaxWidth(guiRect.width - 184));

        // Suggestions are appended to this prefix; with lastInput "watch Ca", autoCompleteStart 6
        // and the suggestion "Camera", originComplete is "watch Camera" and the grey text "mera"
        // is drawn after the typed text.
        var cmpStart = lastInput.Substring(0, Math.Min(autoCompleteStart, lastInput.Length));
        var commandInputRect = GUILayoutUtility.GetLastRect();

        if (Event.current.type == EventType.Repaint)
            autoCompletePosition = new Vector2(commandInputRect.xMin + TextWidth(cmpStart), commandInputRect.yMax);

        var complete = autoCompleteIndex < autoCompleteList.Count ? autoCompleteList[autoCompleteIndex] : string.Empty;
        if (!string.IsNullOrEmpty(complete))
            complete = cmpStart + complete;

        var originComplete = complete;

        if (complete.Length >= lastInput.Length)
            complete = complete.Substring(lastInput.Length);

        if (!string.IsNullOrEmpty(complete))
        {
            var r = new Rect(commandInputRect);
            r.x += 3 + TextWidth(lastInput);
            GUI.Label(r, string.Format("<color=grey>{0}</color>", complete));
        }
        
        // A non-short-circuit | keeps the Button call running on every pass, so IMGUI sees the
        // same controls in the Layout and Repaint events.
        var executePressed = GUILayout.Button("<b>Execute</b>", GUILayout.Width(100)) | 
            (keyboardDone ? !(keyboardDone = false) : false);

        GUI.backgroundColor = saveBackground;

        GUILayout.EndHorizontal();

        if (autoFocus)
        {
            GUI.FocusControl(CONTROL_NAME);

            if (te != null && typingAnimationCoroutine == null)
            {
                autoFocus = false;
                GUI.FocusControl(CONTROL_NAME);
                te.pos = te.selectPos = input.Length;
            }
        }

        // handles keyboard events
        if (focused)
        {
            if (keyDown || clickAutoComplete)
            {
                if (te != null)
                {
                    var keycode = Event.current.keyCode;

                    // Alt+Enter inserts a newline at the caret instead of executing.
                    if ((keycode == KeyCode.Return || keycode == (KeyCode)'\n') && Event.current.alt)
                    {
                        input = input.Insert(te.pos, "\n");
                        te.pos = te.selectPos = te.pos + 1;
                    }

                    var enterPressed = (keycode == KeyCode.Return || keycode == (KeyCode)'\n') && !Event.current.alt;

                    // Enter, Right, Tab or a click accepts the suggestion when ghost text exists;
                    // otherwise Enter executes.
                    if ((enterPressed || keycode == KeyCode.RightArrow || keycode == KeyCode.Tab || clickAutoComplete) && complete != string.Empty)
                    {
                        keyboard.text = input = lastInput = originComplete;

                        te.pos = te.selectPos = input.Length;
                    }
                    else executePressed = enterPressed;

                    // Arrows move through history only when no popup is shown: Up only when the
                    // caret is on the first line, and Down only when it is on the last line.
                    if (!needDrawAutoComplete)
                    {
                        historyPrevPressed = keycode == KeyCode.UpArrow && !input.Substring(0, cursor).Contains('\n');
                        historyNextPressed = keycode == KeyCode.DownArrow && input.Substring(cursor).Split('\n').Count() == 1;
                    }

                    // The first Escape closes the popup, and a second Escape drops focus.
                    if (keycode == KeyCode.Escape)
                    {
                        if (needDrawAutoComplete)
                        {
                            CallOnFrameEnd(() => autoCompleteList.Clear());
                        }
                        else GUI.FocusControl(string.Empty);
                    }
                }
            }
        }
        else if (input == string.Empty)
        {
            // The placeholder pulses between white and grey with a period of π seconds.
            GUI.color = Color.Lerp(Color.white, Color.gray, (Mathf.Sin(Time.realtimeSinceStartup * 2f) + 1f) * 0.5f);
            GUI.Label(commandInputRect, " Input command here...");
            GUI.color = Color.white;
        }
        // A copy of the command is executed one frame later; consecutive duplicates are not stored
        // again, and history over 100 entries loses its oldest.
        if (executePressed && input != string.Empty)
        {
            var commandString = input;
            CallAfterOneFrame(() => CommandLine.Execute(commandString));

            if (inputHistory.Count == 0 || inputHistory[inputHistory.Count - 1] != input)
            {
                inputHistory.Add(input);
                if (inputHistory.Count > maxInputHistoryCount)
                    inputHistory.RemoveAt(0);
            }

            inputHistoryIndex = inputHistory.Count;
            input = string.Empty;
        }

        else if (historyPrevPressed || historyNextPressed)
        {
            // Next moves toward Count, where nothing is loaded, and Prev moves toward 0. The caret
            // goes to the end when moving forward and to the start when moving back, so the next
            // Up passes the first-line test at once.
            inputHistoryIndex = historyNextPressed ? Math.Min(inputHistory.Count, ++inputHistoryIndex) : Math.Max(0, --inputHistoryIndex);

            if (inputHistoryIndex < inputHistory.Count)
            {
                keyboard.text = input = lastInput = inputHistory[inputHistoryIndex];

                if (input != null && te != null)
                    te.pos = te.selectPos = historyNextPressed ? input.Length : 0;
            }
        }

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Appending a dash and subtracting the dash's own width keeps any trailing spaces of text
    /// inside the measurement; the result positions the ghost text and the popup.
    /// </summary>
    private float TextWidth(string text, GUIStyle style = null)
    {
        style = style ?? GUIStyle.none;
        return style.CalcSize(new GUIContent(text + "-")).x - style.CalcSize(new GUIContent("-")).x;
    }

    private GUIStyle boxStyle;

    private int OnGUI_AutoComplete(Vector2 position, int index, List<string> list)
    {
        // Returns 0 without drawing when there are too few entries: at most 1 on desktop, or 0
        // elsewhere.
        if (list == null || list.Count <= (SystemInfo.deviceType == DeviceType.Desktop ? 1 : 0))
            return 0;

        if (boxStyle == null)
        {
            boxStyle = new GUIStyle(GUI.skin.box);
            // Moving the padding into overflow draws the box background past the content while
            // zeroing its padding and margin.
            boxStyle.overflow = boxStyle.padding;
            boxStyle.margin = boxStyle.padding = new RectOffset();
        }
        var r = new Rect(position.x, position.y, float.MaxValue, float.MaxValue);

        GUILayout.BeginArea(r);

        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical(GUI.skin.box);
        GUILayout.BeginVertical(boxStyle);

        var itemHeight = GUI.skin.button.CalcHeight(new GUIContent(string.Empty), 0);
        // At most 10 rows are shown, reduced to whole rows that fit above the screen bottom; with
        // itemHeight 21 and 14 items the height is 210, and with maxBottom 200 it becomes 189.
        var areaHeight = Math.Min(list.Count, 10) * itemHeight;
        var maxBottom = GUIUtility.ScreenToGUIPoint(Vector2.up * Screen.height).y;

        if (areaHeight > maxBottom)
            areaHeight = maxBottom - maxBottom % itemHeight;

        autoCompleteScroll = GUILayout.BeginScrollView(autoCompleteScroll, GUIStyle.none, GUI.skin.verticalScrollbar,GUILayout.Height(areaHeight));
        autoCompleteScroll.x = 0;

        for (var i = 0; i < list.Count; i++)
        {
            var text = string.Format(i == index ? "<color=white>{0}</color>" : "{0}", list[i]);

            // Transparent underscores widen each button without visible text.
            if (GUILayout.Button(text + "<color=#00000000>__</color>", autoCompleteStyle))
            {
                index = i;
                clickAutoComplete = true;

                CallAfterOneFrame(() =>
                {
                    clickAutoComplete = false;
                    autoCompleteList.Clear();
                });
            }
        }
        GUILayout.EndScrollView();

        GUILayout.EndVertical();

        GUILayout.EndVertical();
        GUILayout.Label(string.Empty, GUILayout.MaxWidth(float.MaxValue));
        GUILayout.EndHorizontal();

        GUILayout.EndArea();

        // Arrow keys move the selection; accept or leave keys schedule clearing the list for the
        // next frame.
        if (keyDown)
        {
            switch (Event.current.keyCode)
            {
                case KeyCode.DownArrow:
                    autoCompleteMoved = true;
                    index++;
                    break;
                case KeyCode.UpArrow:
                    autoCompleteMoved = true;
                    index--;
                    break;
                case KeyCode.Tab:
                case (KeyCode)'\n':
                case KeyCode.Return:
                case KeyCode.RightArrow:
                case KeyCode.LeftArrow:
                    CallAfterOneFrame(() =>
                   {
                       autoCompleteList.Clear();
                   });
                    break;
            }
        }
        // Keeps the selection in range, so Up at 0 stays at 0 and Down on the last entry stays on
        // it.
        index = Mathf.Clamp(index, 0, list.Count - 1);

        // Scrolls on Repaint to keep the selection visible; with itemHeight 21, area 210 and
        // scroll 0, index 10 puts the row bottom at 231, so the scroll becomes 21.
        if (autoCompleteMoved && Event.current.type == EventType.Repaint)
        {
            autoCompleteMoved = false;
            var bottom = index * itemHeight;

            if (bottom + itemHeight > autoCompleteScroll.y + areaHeight)
                autoCompleteScroll.y = bottom - areaHeight + itemHeight;

            else if (bottom < autoCompleteScroll.y)
                autoCompleteScroll.y = bottom;
        }
        return index;
    }
}
