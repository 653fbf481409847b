/*
 * Runs a queue of scripted tutorial steps on top of a battle scene. Table entries sit in sources
 * until TriggerTutorials moves the ones matching a timing (and optional argument) into tutorials,
 * and Update hands DoTask to the current tutorial, one tutorial after another. A content can start
 * a wait: a talk, an awaited button press, a walk, a camera move, a movie-screen change, a
 * completion effect, an actor action or a timer. IsWait then holds the queue until the coroutine
 * or callback that clears the wait calls Update again. The HUD is locked down by the chosen
 * InitButtonState and reopened through RefreshButtonState as button and walk contents finish.
 * Finished tutorial IDs are saved to PlayerPrefs as a JSON list and skipped again by Reset through
 * Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>
/// 狀態的教學
/// </summary>
public class TELRIRELTutorialState : MonoBehaviour
{
	/// <summary>
	/// Set once in Init; every HUD, camera and controller call in this class goes through it.
	/// </summary>
	private TELRIRELMainController mainCtrl;

	/// <summary>
	/// Triggered tutorials in trigger order; entries before index are finished and the entry at
	/// index is the one Update is running.
	/// </summary>
	private List<FTutorialTable> tutorials;
	/// <summary>
	/// Tutorials not yet triggered; _TriggerTutorials and _Load move entries out of here into
	/// tutorials.
	/// </summary>
	private List<FTutorialTable> sources;

	// 當教學都完成會呼叫這裡的callback
	private Action[] TutorialsDoneCallback;

	/// <summary>
	/// Position of the running tutorial in tutorials; IsDone is true when it equals
	/// tutorials.Count, including when both are zero.
	/// </summary>
	private int index;

    /// <summary>
    /// True from a ShowMovieScreen content until the HideMovieScreen callback runs; Reset clears
    /// the backing field directly.
    /// </summary>
    public bool IsMovieScreen
    {
        get
        {
            return _IsMovieScreen;
        }
        private set
        {
            _IsMovieScreen = value;
        }
    }
    private bool _IsMovieScreen;

    /// <summary>
    /// Set by the ForceCutscene control value and consumed by the next awaited attack-button press
    /// in WaitButtonDoSomething.
    /// </summary>
    public bool ForceCutscene { get; private set; }
    /// <summary>
    /// Exposes pressBtnLock, which stays true from ShowBtnArrow until the awaited button is
    /// pressed.
    /// </summary>
    public bool ForceAnimation { get { return pressBtnLock; } }

    public bool EnableJoystick
    {
        get
        {
            return _EnableJoystick;
        }
        private set
        {
            _EnableJoystick = value;
            // The setter mirrors the flag to HUD element 1, while Reset writes the backing field
            // and so skips the HUD call.
            mainCtrl.GameUI.ToggleHUDByIndex(1, value, value, value);
        }
    }
    private bool _EnableJoystick;

    public bool EnableAutoBtn
    {
        get
        {
            return _EnableAutoBtn;
        }
        private set
        {
            _EnableAutoBtn = value;
            // Mirrors the flag to HUD element 4; only InitButtonType1 turns it off.
            mainCtrl.GameUI.ToggleHUDByIndex(4, value, value, value);
        }
    }
    private bool _EnableAutoBtn;
    /// <summary>
    /// Cleared while tutorials are running after everything was done, and set again by DoneHandle
    /// once the queue empties and by Reset.
    /// </summary>
    public bool EnablePopEnemy
    {
        get
        {
            return _EnablePopEnemy;
        }
        private set
        {
            _EnablePopEnemy = value;
        }
    }
    private bool _EnablePopEnemy;

    /// <summary>
    /// Tutorial character chosen by a SetActor content; CtrlActor and WaitTaskActor act on it, and
    /// it is null when the key was not found.
    /// </summary>
    private PCController actor;
    /// <summary>
    /// Characters built by PrepareSource, keyed by the CreateHero content's TaskArg; it stays null
    /// when no tables contain CreateHero.
    /// </summary>
    private Dictionary<int, PCController> actors;

    /// <summary>
    /// Set by the Complete control values and cleared by IEDisplayComplete when the success effect
    /// is no longer active.
    /// </summary>
    private bool WaitCompleteDisplay;
	/// <summary>
	/// Set while the movie screen is showing or hiding, and cleared by that animation's callback.
	/// </summary>
	private bool WaitMovieScreenDisplay;
	/// <summary>
	/// Scratch list Save uses to hold finished IDs until a tutorial that passes its Contains check
	/// commits them.
	/// </summary>
	private List<int> tmp = new List<int>();
	/// <summary>
	/// The list Save serializes to PlayerPrefs; it is rebuilt from scratch on every save.
	/// </summary>
	private List<int> doneTutorials = new List<int>();
    private bool _WaitTaskTalk;
    /// <summary>
    /// Setting this also sets PauseController.Instance.TutorialPause, so the game stays paused for
    /// as long as a talk is open.
    /// </summary>
    private bool WaitTaskTalk
	{
		get
		{
			return _WaitTaskTalk;
		}
		set
		{
			// Pause is written before the backing field, so the pause and the flag change together
			// on every assignment.
			PauseController.Instance.TutorialPause = value;
			_WaitTaskTalk = value;
		}
	}
    private bool _CameraTask;
    /// <summary>
    /// Set while a camera focus move is running; the focus callback that clears it also calls
    /// Update.
    /// </summary>
    private bool CameraTask
    {
        get
        {
            return _CameraTask;
        }
        set
        {
            _CameraTask = value;
        }
    }
    private bool _WaitTaskWalk;
    /// <summary>
    /// Public and writable from outside; ShowWalkPoint2 sets it for as long as the player is
    /// walking to the marker.
    /// </summary>
    public bool WaitTaskWalk
    {
        get
        {
            return _WaitTaskWalk;
        }
        set
        {
            _WaitTaskWalk = value;
        }
    }
    private EButton _WaitClickButton;
    /// <summary>
    /// Button the queue is waiting for. EButton.None means no wait, and any other value pauses the
    /// game through TutorialPause.
    /// </summary>
    private EButton WaitClickButton
    {
        get
        {
            return _WaitClickButton;
        }
        set
        {
            PauseController.Instance.TutorialPause = (value != EButton.None);
            _WaitClickButton = value;
        }
    }
    /// <summary>
    /// Blocks the queue while the tutorial actor is busy. It is false with no actor and true while
    /// the actor has an elevator AI.
    /// </summary>
    private bool WaitTaskActor
    {
        get
        {
            if (actor == null)
            {
                return false;
            }
            // The MoveTo callback destroys the CharElevatorAI component, after which Unity's
            // overloaded null check treats this reference as null and the wait ends.
            if (actor.charElevatorAI != null)
            {
                return true;
            }
            // Once the actor's own AI runs, the queue no longer waits on its animation.
            if (actor.AI.enabled)
            {
                return false;
            }
            // Otherwise the queue waits until the actor returns to its wait animation.
            return !actor.CharAnimation.IsPlayingWait;
        }
    }
    /// <summary>
    /// Absolute Time.time deadline set by the WaitTime control value; it starts at zero, so
    /// WaitTime starts false.
    /// </summary>
    private float waitTime;
    private bool WaitTime
    {
        get
        {
            return Time.time < waitTime;
        }
    }
    /// <summary>
    /// True while any single wait source is active; Update does nothing while this holds.
    /// </summary>
    private bool IsWait
    {
        get
        {
            return WaitTaskTalk
                            || WaitClickButton != EButton.None
                            || WaitTaskWalk
                            || WaitMovieScreenDisplay
                            || WaitCompleteDisplay
                            || CameraTask
                            || WaitTaskActor
                            || WaitTime;
        }
    }
	private bool IsDone
	{
		get
		{
			return index == tutorials.Count;
		}
	}

    /// <summary>
    /// Also true during the exact frame HideTalk ran, so CanMove stays false in the frame a talk is
    /// closed even though the panel is already hidden.
    /// </summary>
    public bool Live2DActive
	{
		get
        {
            return (mainCtrl.GameUI.UILive2DCreated
                && mainCtrl.GameUI.pUILive2D.ModleActive)
                || Time.frameCount == hideTalkFrameCount;
		}
	}
    private int hideTalkFrameCount;

    private bool pressBtnLock;
    private bool moveLock;
    /// <summary>
    /// Movement is allowed only when no button arrow is pending, no talk is visible and neither
    /// FaceTarget nor the third skill wait has locked movement.
    /// </summary>
    public bool CanMove
    {
        get
        {
            return !pressBtnLock
                && !Live2DActive
                && !moveLock;
        }
    }

    /// <summary>
    /// Returns true while the main PC's playing-animation time keeps rising and stores the new
    /// reading in lastTime. With readings 0.2, 0.5, 0.1 and lastTime starting at 0, the first two
    /// return true and the third returns false, which ends the caller's wait loop.
    /// </summary>
    private bool IsMainPCRemainAnimation(ref float lastTime)
    {
        float playingAnimationTime = TELRIRELMainController.Instance.MainPC.CharAnimation.PlayingAnimationTime;
        if (playingAnimationTime < lastTime)
        {
            return false;
        }
        lastTime = playingAnimationTime;
        return true;
    }
    private bool isWaitButtonDoSomething;
    /// <summary>
    /// Runs after the awaited button is clicked. It releases the HUD right away, then waits for the
    /// animation that the button starts before clearing WaitClickButton and resuming the queue.
    /// </summary>
    private IEnumerator WaitButtonDoSomething()
    {
        // Guard read by OnButtonClick so a second click cannot start another copy while this one
        // is still waiting.
        isWaitButtonDoSomething = true;
        pressBtnLock = false;

        // Undoes the rapid-fire block that ShowBtnArrow placed on this button.
        mainCtrl.GameUI.buttonManager.EnableButtonRapidFire(WaitClickButton, true);
        mainCtrl.GameUI.buttonManager.EnableAllButton(true);
        RefreshButtonState();
        // The pause is lifted directly while WaitClickButton stays set, so the animation can play
        // while IsWait still holds the queue.
        PauseController.Instance.TutorialPause = false;

        // Starts at zero so the first IsMainPCRemainAnimation reading never ends the loop.
        float recordTime = 0f;
        switch (WaitClickButton)
        {
            case EButton.CharBtn1:
            case EButton.CharBtn2:
            case EButton.CharBtn3:
                {
                    int index = (int)WaitClickButton - 1; // 因為CharBtn1~3對應到char0~2

                    // Waits while the character swap is in progress and its animation time is
                    // still advancing.
                    while (TELRIRELMainController.Instance.IsChangingPC(index) && IsMainPCRemainAnimation(ref recordTime))
                    {
                        yield return null;
                    }
                }
                break;
            case EButton.AttackBtn:
                {
                    if (ForceCutscene)
                    {
                        // With a forced cutscene pending, the attack press triggers the cutscene
                        // interaction and the one-shot flag is cleared, with no wait on the attack
                        // animation.
                        mainCtrl.InterActCutsceneObjectByMainPC();
                        ForceCutscene = false;
                    }
                    else
                    {
                        while (TELRIRELMainController.Instance.MainPC.CharAnimation.IsPlayingAttack && IsMainPCRemainAnimation(ref recordTime))
                        {
                            yield return null;
                        }
                    }
                }
                break;
            case EButton.DodgeBtn:
                {
                    while (TELRIRELMainController.Instance.MainPC.CharAnimation.IsPlayingDodge && IsMainPCRemainAnimation(ref recordTime))
                    {
                        yield return null;
                    }
                }
                break;
            case EButton.SkillBtn1:
            case EButton.SkillBtn2:
                {
                    while (TELRIRELMainController.Instance.MainPC.CharAnimation.IsPlayingSkill && IsMainPCRemainAnimation(ref recordTime))
                    {
                        yield return null;
                    }
                }
                break;
            // Unlike the other skill buttons, this one also blocks movement until its skill
            // animation ends.
            case EButton.SkillBtn3:
                {
                    moveLock = true;
                    while (TELRIRELMainController.Instance.MainPC.CharAnimation.IsPlayingSkill && IsMainPCRemainAnimation(ref recordTime))
                    {
                        yield return null;
                    }
                }
                break;
            default: break;
        }
        // Cleared after every button, including ones that set no lock.
        moveLock = false;

        // The setter also drops TutorialPause.
        WaitClickButton = EButton.None;

        isWaitButtonDoSomething = false;

        // Called directly so the next content runs now instead of on the next frame.
        Update();
    }
    /// <summary>
    /// Registered with the button manager in Init. Any reported click starts the handler while a
    /// button is awaited, because the clicked button itself is not checked here.
    /// </summary>
    private void OnButtonClick()
    {
        if (WaitClickButton == EButton.None)
        {
            return;
        }
        if (isWaitButtonDoSomething)
        {
            return;
        }
        StartCoroutine(WaitButtonDoSomething());
    }

    /// <summary>
    /// Adds the component to the controller's own GameObject and initializes it before returning;
    /// Unity starts calling Update on it from then on.
    /// </summary>
    public static TELRIRELTutorialState CreateInstance(TELRIRELMainController mainCtrl, List<FTutorialTable> tableDatas, int initButtonType)
    {
        TELRIRELTutorialState state = mainCtrl.gameObject.AddComponent<TELRIRELTutorialState>();
        state.Init(mainCtrl, tableDatas, initButtonType);
        return state;
    }

	/// <summary>
	/// 初始化
	/// </summary>
	/// <param name="mainCtrl"></param>
	private void Init(TELRIRELMainController mainCtrl, List<FTutorialTable> tableDatas, int initButtonType)
	{
		// Hooks the click handler, stores the tables, picks the lockdown routine, prepares the
		// talk panel, and then Reset and PrepareSource fill the queues.
		mainCtrl.GameUI.buttonManager.AddAction(OnButtonClick);
		this.mainCtrl = mainCtrl;
        // Must be stored before Reset, which rebuilds sources from tableDatas.
        this.tableDatas = tableDatas;
		tutorials = new List<FTutorialTable>(tableDatas.Count);
		sources = new List<FTutorialTable>(tableDatas.Count);
		// One completion callback slot per ETiming value, indexed by (int)eTiming in
		// TriggerTutorials and DoneHandle.
		TutorialsDoneCallback = new Action[Enum.GetValues(typeof(FTutorialTable.ETiming)).Length];

        // Index 0 does nothing, 1 selects InitButtonType1 and 2 selects InitButtonType2; any other
        // initButtonType throws IndexOutOfRangeException.
        Action[] InitButtonTypeFunc = new Action[] { delegate { }, InitButtonType1, InitButtonType2};
        InitButtonState = InitButtonTypeFunc[initButtonType];

        int talkTaskArg;
        // When any table has a real talk, the Live2D panel is initialized with the first such talk
        // and hidden at once, so later talks reuse an existing panel.
        if (TryGetTalkTaskArg(out talkTaskArg))
        {
            UIAVG uIAVG = mainCtrl.GameUI.pUILive2D;
            uIAVG.uipanel.depth = 499;
            uIAVG.uipanel.sortingOrder = 1;
            uIAVG.Init(talkTaskArg, delegate { }, 0, 0);
            uIAVG.Hide();
        }

		// Reset also runs Load, so saved tutorials are already removed from sources before
		// PrepareSource scans them.
		Reset();

        // Tutorial characters are therefore only built for tutorials that are not yet saved as
        // done.
        PrepareSource();
	}

    /// <summary>
    /// A source matches when its timing equals eTiming and, if timingArg is given, its TimingArg
    /// equals it as well; a null timingArg matches any argument.
    /// </summary>
    private bool CanTrigger(FTutorialTable source, FTutorialTable.ETiming eTiming, long? timingArg)
    {
        if (source.eTiming != eTiming)
        {
            return false;
        }
        if (!timingArg.HasValue)
        {
            return true;
        }
        return source.TimingArg == timingArg.Value;
    }

    /// <summary>
    /// Fires the stored callback for eTiming only when no triggered tutorial from index onward
    /// still has that timing.
    /// </summary>
    private void DoneHandle(FTutorialTable.ETiming eTiming)
    {
        // With tutorials [T1, T2] of timing X and index 1, T2 is still pending, so the method
        // returns and the callback waits until Update finishes T2.
        for(int i = index; i < tutorials.Count; i++)
        {
            if (tutorials[i].eTiming == eTiming)
            {
                return;
            }
        }
        // When the whole queue is empty the tutorial auto-AI flag and enemy popping are turned
        // back on before the callback runs.
        if (IsDone)
        {
            mainCtrl.SetAutoAIEnable(TELRIRELMainController.EAutoAIEnable.Tutorial, true);
            EnablePopEnemy = true;            
        }
        TutorialsDoneCallback[(int)eTiming]();
    }

    /// <summary>
    /// Checks only untriggered sources, so it returns false for tutorials already moved into
    /// tutorials or restored by Load.
    /// </summary>
    public bool Contains(FTutorialTable.ETiming eTiming, long? timingArg = null)
    {
        for (int i = 0; i < sources.Count; i++)
        {
            FTutorialTable source = sources[i];
            if (CanTrigger(source, eTiming, timingArg))
            {
                return true;
            }
        }
        return false;
    }
	/// <summary>
	/// True when any untriggered source holds a content with both this task and this argument; the
	/// reverse scan does not change the result.
	/// </summary>
	public bool Contains(FContentTable.ETask eTask, int taskArg)
	{
		for(int i = sources.Count - 1; i >= 0; i--)
		{
            FTutorialTable source = sources[i];
            for (int j = source.FContents.Count - 1; j >= 0; j--)
            {
                if (source.FContents[j].eTask != eTask)
                {
                    continue;
                }
                if (source.FContents[j].TaskArg != taskArg)
                {
                    continue;
                }
                return true;
            }
        }
		return false;
	}

    /// <summary>
    /// Moves every matching source into tutorials, keeping the order they had in sources.
    /// </summary>
    private void _TriggerTutorials(FTutorialTable.ETiming eTiming, long? timingArg)
    {
        for (int i = 0; i < sources.Count; i++)
        {
            FTutorialTable source = sources[i];
            if (!CanTrigger(source, eTiming, timingArg))
            {
                continue;
            }
            tutorials.Add(source);
            // Stepping i back after RemoveAt keeps the element that shifted into slot i from being
            // skipped.
            sources.RemoveAt(i);
            i--;
        }
    }
    #region Button
    /// <summary>
    /// Called by the game at each timing. It queues the matching tutorials, records the callback
    /// and starts running them at once.
    /// </summary>
    public void TriggerTutorials(FTutorialTable.ETiming eTiming, long? timingArg, Action callback)
    {
		// Tested before new entries are added, so AI and enemy popping are turned off only when
		// the queue was idle.
		if (IsDone)
		{
            mainCtrl.SetAutoAIEnable(TELRIRELMainController.EAutoAIEnable.Tutorial, false);
            EnablePopEnemy = false;
		}
        _TriggerTutorials(eTiming, timingArg);
        // A later call with the same timing replaces this callback.
        TutorialsDoneCallback[(int)eTiming] = callback;
        // If nothing with this timing is pending, DoneHandle invokes the callback right away. For
        // example, a timing with no matching sources returns through the callback before this
        // method ends.
        DoneHandle(eTiming);
        Update();
	}

    private Action InitButtonState;
    /// <summary>
    /// Interpreted from a SetFaceTarget content's TaskArg: 0 is None, 1 DObject and 2 Chest.
    /// </summary>
    private enum EFaceTargetType
    {
        None,
        DObject,
        Chest,
    }
    /// <summary>
    /// Nearest object chosen by SetFaceTarget; FaceTarget turns the main PC toward it and then
    /// clears it.
    /// </summary>
    private IController target;
    /// <summary>
    /// Marker effect created by ShowWalkPoint1. ShowWalkPoint2 reads its BoxCollider, and
    /// ChangeRoom stops it.
    /// </summary>
    public GameSFX SFX;

    /// <summary>
    /// Full lockdown: the three character buttons are disabled (missing ones skipped) and the
    /// listed action buttons are hidden. The auto button and joystick are switched off through
    /// their setters, so the HUD changes too.
    /// </summary>
    private void InitButtonType1()
	{
        for(int i = 0; i < 3; i++)
        {
            HUDButton button = mainCtrl.GameUI.buttonManager.GetButton(EButton.CharBtn1 + i);
            if (button == null)
            {
                continue;
            }
			button.SetEnable(false);
        }
        mainCtrl.GameUI.buttonManager.GetButton(EButton.AttackBtn).SetActive(false);
        mainCtrl.GameUI.buttonManager.GetButton(EButton.DodgeBtn).SetActive(false);
        mainCtrl.GameUI.buttonManager.GetButton(EButton.SkillBtn1).SetActive(false);
        mainCtrl.GameUI.buttonManager.GetButton(EButton.SkillBtn2).SetActive(false);
        mainCtrl.GameUI.buttonManager.GetButton(EButton.SkillBtn3).SetActive(false);
        mainCtrl.GameUI.buttonManager.GetButton(EButton.PauseBtn).SetActive(false);
        mainCtrl.GameUI.buttonManager.GetButton(EButton.AutoBtn).SetActive(false);

        EnableAutoBtn = false;
        EnableJoystick = false;
    }
    /// <summary>
    /// Lighter lockdown that only disables the second character button, with the colour change
    /// turned on; it does nothing if the button is missing.
    /// </summary>
    private void InitButtonType2()
    {
        HUDButton button = mainCtrl.GameUI.buttonManager.GetButton(EButton.CharBtn2);
        if (button == null)
        {
            return;
        }
        button.SetChangeColorWhenEnabling(true);
        button.SetEnable(false);
    }
    #region 查詢尚未做完的事情
    /// <summary>
    /// Re-enables what finished contents have taught: a legal PressBtn button is enabled and a Walk
    /// turns the joystick on. The scan stops at the first unfinished content.
    /// </summary>
    private void UpdateButtonState()
    {
        foreach (FTutorialTable tutorial in tutorials)
        {
            foreach (FContentTable content in tutorial.FContents)
            {
                // With contents [PressBtn 3 done, Walk done, PressBtn 4 not done], button 3 and
                // the joystick are enabled and the scan returns before button 4.
                if (!content.IsDone)
                {
                    return;
                }
                switch (content.eTask)
                {
                    case FContentTable.ETask.PressBtn:
                        {
                            if (!CheckBtnTaskArgLegal(content.TaskArg))
                            {
                                break;
                            }
                            if (content.TaskArg == 10)
                            {
                                mainCtrl.GameUI.m_ctrl.HUD_LevelOption.buttonAutoEnable_auto = true;
                            }
                            mainCtrl.GameUI.buttonManager.EnableButton((EButton)content.TaskArg, true);
                        }
                        break;
                    case FContentTable.ETask.Walk:
                        {
                            EnableJoystick = true;
                        }
                        break;
                }
            }
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// The lockdown runs first and the re-enable pass second, so buttons taught earlier survive a
    /// refresh.
    /// </summary>
    private void RefreshButtonState()
    {
        InitButtonState();
        UpdateButtonState();
    }
    /// <summary>
    /// Accepts only arguments 0 to 12 whose button the manager can return.
    /// </summary>
    private bool CheckBtnTaskArgLegal(int taskArg)
    {
        if (taskArg < 0)
        {
            return false;
        }
        if (taskArg >= 13)
        {
            return false;
        }
        return mainCtrl.GameUI.buttonManager.GetButton((EButton)taskArg) != null;
    }
    /// <summary>
    /// For argument 5 the button is simply enabled and true is returned, so DoTask shows no arrow
    /// and sets no button wait for it.
    /// </summary>
    private bool DodgeBtnSpecialCase(int taskArg)
    {
        if (taskArg != 5)
        {
            return false;
        }
        // 教學的閃避特殊處理
        mainCtrl.GameUI.buttonManager.EnableButton((EButton)taskArg, true);
        return true;
    }
    private void ShowDOdbjectArrow(int taskArg)
    {
        mainCtrl.GameUI.buttonManager.ShowDOdbjectArrow(taskArg);
    }

    /// <summary>
    /// Returns the first controller, across all controller lists, whose CharAttr has the given
    /// MonsterID; controllers without CharAttr are skipped, and null is returned when none match.
    /// </summary>
    private IController GetICtrl(int taskArg)
    {
        for (int i = 0; i < mainCtrl.iCtrlManager.m_Controllers.Length; i++)
        {
            List<IController> controllers = mainCtrl.iCtrlManager.m_Controllers[i];
            for (int j = 0; j < controllers.Count; j++)
            {
                IController iCtrl = controllers[j];
                if (iCtrl.CharAttr == null)
                {
                    continue;
                }
                if (iCtrl.CharAttr.MonsterID == taskArg)
                {
                    return iCtrl;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Moves the camera to the controller and blocks the queue until the move ends.
    /// </summary>
    private void _Focus(IController iCtrl)
    {
        CameraTask = true;

        // A throwaway anchor at the controller's position at call time, so the camera aims at that
        // fixed point even if the controller moves.
        GameObject tmp = new GameObject("Focus");
        tmp.transform.position = iCtrl.transform.position;
        // Turned off for the duration of the focus and restored in the finishing callback.
        TELRIRELMainController.Instance.GameUI.CanCountWorld2ScreenLocal = false;
        mainCtrl.MainCameraCtrl.FocusOn(tmp.transform,
            () => {
                CharController charController = iCtrl as CharController;
                if (charController == null)
                {
                    return;
                }
                charController.CharAnimation.RefreshSpeedIgnoreCameraSpeed();
            }, () => { }, () => {
                // This callback is the one that ends the focus: it removes the anchor, clears
                // CameraTask and calls Update so the queue continues.
                Destroy(tmp);
                CameraTask = false;
                TELRIRELMainController.Instance.GameUI.CanCountWorld2ScreenLocal = true;
                Update();
            }, true, () => {
                // The last callback sets the waiting term to 1 and the move speed to 100 for this
                // focus.
                TELRIRELMainController.Instance.MainCameraCtrl.SetWaitingTerm(1f);
                TELRIRELMainController.Instance.MainCameraCtrl.SetCameraMoveSpeed(100f);
            });
    }
    // taskArg = MonsterID
    private void Focus(int taskArg)
    {
        // An unknown MonsterID skips the focus entirely, so no camera wait is started.
        IController iCtrl = GetICtrl(taskArg);
        if (iCtrl == null)
        {
            return;
        }
        _Focus(iCtrl);
    }

    // taskArg = EFaceTargetType
    private void SetFaceTarget(int taskArg)
    {
        // Values other than DObject and Chest leave the current target unchanged.
        switch ((EFaceTargetType)taskArg)
        {
            case EFaceTargetType.DObject:
                target = mainCtrl.SelectNearestTarget(mainCtrl.MainPC, mainCtrl.MainPC.Position, false, mainCtrl.iCtrlManager.DObjects);
                break;
            case EFaceTargetType.Chest:
                target = mainCtrl.SelectNearestTarget(mainCtrl.MainPC, mainCtrl.MainPC.Position, true, mainCtrl.iCtrlManager.Chest);
                break;
        }
    }
    /// <summary>
    /// Public and called from outside. It does nothing when no target was chosen.
    /// </summary>
    public void FaceTarget()
    {
        if (target == null)
        {
            return;
        }
        // Face is set to the vector from the main PC to the target.
        mainCtrl.MainPC.Face = target.Position - mainCtrl.MainPC.Position;
        (mainCtrl.MainPC as PCController).CloseUserMovingController();
        // Blocks movement until WaitButtonDoSomething finishes or ChangeRoom runs.
        moveLock = true;
        target = null;
    }
    // taskArg = EButton
    // taskArg2 = EDirection
    private void ShowBtnArrow(int taskArg, int taskArg2)
    {
        // Sets up a forced button press: an arrow is shown, input is locked to that single button,
        // and the queue waits for its click.
        pressBtnLock = true;
        mainCtrl.GameUI.buttonManager.ShowBtnArrow((EButton)taskArg, (EDirection)taskArg2);
        // Everything is disabled before the target button is enabled, so only that button is left
        // clickable.
        mainCtrl.GameUI.buttonManager.EnableAllButton(false);

        if (taskArg == 10)
        {
            mainCtrl.GameUI.m_ctrl.HUD_LevelOption.buttonAutoEnable_auto = true;
        }
        mainCtrl.GameUI.buttonManager.EnableButton((EButton)taskArg, true);
		mainCtrl.GameUI.buttonManager.RefreshCD((EButton)taskArg);
        // The setter pauses the game until the click.
        WaitClickButton = (EButton)taskArg;
        // Rapid fire stays off for this button until WaitButtonDoSomething or ChangeRoom turns it
        // back on.
        mainCtrl.GameUI.buttonManager.EnableButtonRapidFire(WaitClickButton, false);
    }

    /// <summary>
    /// Position saved by the Shift control value and restored by UnDoShift; it is Vector3.zero
    /// until the first Shift.
    /// </summary>
    private Vector3 lastShiftPoint;

    /// <summary>
    /// First walk phase: spawns the marker effect at the walk point and pans the camera to it,
    /// holding the queue with CameraTask.
    /// </summary>
    private void ShowWalkPoint1(Vector3 walkPoint)
	{
		CameraTask = true;
		// The instance is kept in the SFX field because ShowWalkPoint2 needs its collider later.
		GameObject SFXPF = UnityEngine.Object.Instantiate(mainCtrl.loader.GetAsset("SFX/SFX_Convey_03", true)) as GameObject;
		SFX = SFXPF.AddComponent<GameSFX>();
        SFX.Init();
        SFX.transform.position = walkPoint;
		TELRIRELMainController.Instance.GameUI.CanCountWorld2ScreenLocal = false;
        // One callback plays the effect and the portal sound, and the finishing callback clears
        // CameraTask and resumes the queue.
        mainCtrl.MainCameraCtrl.FocusOn(SFX.transform, () => {
            SFX.Play();
            Singleton<GameSoundManager>.Instance.PlaySoundSE("ID_Portal", 0f);
        }, null, () => {
            CameraTask = false;
            TELRIRELMainController.Instance.GameUI.CanCountWorld2ScreenLocal = true;
            Update();
        }, true, () => {
            // For this pan the waiting term is 2 and the move speed is 10.
            TELRIRELMainController.Instance.MainCameraCtrl.SetWaitingTerm(2f);
            TELRIRELMainController.Instance.MainCameraCtrl.SetCameraMoveSpeed(10f);
        });
    }
    // 走到傳送點
    private IEnumerator ShowWalkPoint2()
    {
        // Second walk phase. It requires SFX from a preceding first phase, whose BoxCollider
        // defines the target area.
        mainCtrl.SetAutoAIEnable(TELRIRELMainController.EAutoAIEnable.Tutorial, true);
        WaitTaskWalk = true;
        mainCtrl.GameUI.buttonManager.EnableAllButton(false);
        EnableJoystick = true;
        mainCtrl.GameUI.buttonManager.ShowJoystickBtnArrow();
        Rectangle rect = new Rectangle(SFX.gameObject.GetComponent<BoxCollider>());
        // Waits until the main PC stands inside the rectangle and is in its wait or move
        // animation.
        while( !(
            Rectangle.PointToRectangle(TELRIRELMainController.Instance.MainPC.Position, rect)
            && (TELRIRELMainController.Instance.MainPC.CharAnimation.IsPlayingWait || TELRIRELMainController.Instance.MainPC.CharAnimation.IsPlayingMove)
            )
        )
        {
            yield return null;
        }
        mainCtrl.GameUI.buttonManager.HideBtnArrow(ButtonManager.EArrowPriority.Joystick);
        // The marker is set to destroy itself once its non-immediate stop finishes.
        SFX.m_DestoryWhenStop = true;
        SFX.StopNotImmediate();
        mainCtrl.GameUI.buttonManager.EnableAllButton(true);
        RefreshButtonState();
        WaitTaskWalk = false;
        // Turns the auto-AI flag back off after it was switched on for the walk, then resumes the
        // queue.
        mainCtrl.SetAutoAIEnable(TELRIRELMainController.EAutoAIEnable.Tutorial, false);
        Update();
    }
    /// <summary>
    /// Shows the pooled success effect in the HUD, plays the voice line and blocks the queue until
    /// the effect deactivates itself.
    /// </summary>
    private IEnumerator IEDisplayComplete()
	{
		GameSFX SFX = SFXPools.Instance.GetPoolSFX("UI_sfx_Success", true);
		Vector3 localScale = SFX.transform.localScale;
		// Setting the parent keeps the world scale, so the local scale read before the reparent is
		// restored afterwards.
		SFX.transform.parent = mainCtrl.GameUI.m_ctrl.contents.transform;
		SFX.transform.localPosition = Vector3.zero;
		SFX.transform.localRotation = Quaternion.identity;
		SFX.transform.localScale = localScale;
		Singleton<GameSoundManager>.Instance.PlaySoundVoice("Voice_Excellent", 0f);
		SFX.cantStopNotImmediate = true;
		// The effect's own GameObject going inactive is the only exit from this wait.
		while (SFX.gameObject.activeSelf)
        {
            yield return null;
        }
        WaitCompleteDisplay = false;
        mainCtrl.GameUI.buttonManager.EnableAllButton(true);
        RefreshButtonState();
        Update();
    }
	/// <summary>
	/// Applies a control-value content selected by TaskArg. Only the movie-screen and completion
	/// values start waits, and WaitTime sets a timer that IsWait checks.
	/// </summary>
	private void CtrlValue(FContentTable content)
	{
        switch ((FContentTable.ECtrlValueType)content.TaskArg)
        {
            case FContentTable.ECtrlValueType.FullMP:
                {
                    foreach (CharController controller in mainCtrl.iCtrlManager.PCTeam)
                    {
                        controller.CharAttr.MP = controller.CharAttr.MaxMP;
                    }
                }
                break;
            case FContentTable.ECtrlValueType.FullUC:
                {
                    foreach (CharController controller in mainCtrl.iCtrlManager.PCTeam)
                    {
                        controller.CharAttr.UC = controller.CharAttr.MaxUC;
                    }
                }
                break;
            case FContentTable.ECtrlValueType.ShowMovieScreen:
                {
                    // The show callback only clears the wait, so the queue moves on at the next
                    // Update call.
                    WaitMovieScreenDisplay = true;
                    IsMovieScreen = true;
                    mainCtrl.GameUI.ToggleHUD(false, false, true);
                    mainCtrl.GameUI.ToggleHUDByIndex(1, false, false, true);
                    mainCtrl.GameUI.pMovieScreen.Show(() => {
                        WaitMovieScreenDisplay = false;
                    });
                }
                break;
            case FContentTable.ECtrlValueType.HideMovieScreen:
                {
                    WaitMovieScreenDisplay = true;
                    mainCtrl.GameUI.pMovieScreen.Hide(() => {
						// The HUD is restored and IsMovieScreen cleared only after the hide
						// animation finishes.
						mainCtrl.GameUI.ToggleHUDByIndex(1, true, false, true);
                        mainCtrl.GameUI.ToggleHUD(true, true, true);
                        IsMovieScreen = false;
						WaitMovieScreenDisplay = false;
                    });
                }
                break;
            case FContentTable.ECtrlValueType.Complete:
                {
                    WaitCompleteDisplay = true;
                    StopCoroutine(IEDisplayComplete());
                    StartCoroutine(IEDisplayComplete());
                }
                break;
            case FContentTable.ECtrlValueType.Complete2:
                {
                    // Same as Complete, except that every button is disabled first;
                    // IEDisplayComplete re-enables them when the effect ends.
                    mainCtrl.GameUI.buttonManager.EnableAllButton(false);
                    WaitCompleteDisplay = true;
                    StopCoroutine(IEDisplayComplete());
                    StartCoroutine(IEDisplayComplete());
                }
                break;
            case FContentTable.ECtrlValueType.Shift:
                {
                    // The current position is stored first so UnDoShift can return to it.
                    lastShiftPoint = mainCtrl.MainPC.transform.position;
                    mainCtrl.MainPC.SetPosition(mainCtrl.MainPC.movable.ComputeHeight(content.vector));
                    mainCtrl.MainPC.UpdateGrid();
                }
                break;
            case FContentTable.ECtrlValueType.UnDoShift:
                {
                    mainCtrl.MainPC.SetPosition(mainCtrl.MainPC.movable.ComputeHeight(lastShiftPoint));
                    mainCtrl.MainPC.UpdateGrid();
                }
                break;
            case FContentTable.ECtrlValueType.WaitTime:
                {
                    // TaskArg2 is read as milliseconds: a TaskArg2 of 1500 makes the queue wait
                    // 1.5 seconds from now.
                    waitTime = Time.time +  0.001f * content.TaskArg2;
                }
                break;
            case FContentTable.ECtrlValueType.ForceCutscene:
                {
                    ForceCutscene = true;
                }
                break;
            default:
                {
                }
                break;
        }
	}
    // taskArg = ECtrlActor
	private void CtrlActor(FContentTable content)
	{
		// Every actor command needs a prior SetActor; with no actor the content is ignored.
		if (actor == null)
        {
            return;
        }
        switch ((FContentTable.ECtrlActor)content.TaskArg)
        {
            case FContentTable.ECtrlActor.SetPosition:
                actor.SetPosition(actor.movable.ComputeHeight(content.vector));
                actor.UpdateGrid();
                break;
            case FContentTable.ECtrlActor.SetRotation:
                actor.transform.rotation = Quaternion.Euler(content.vector);
                break;
            case FContentTable.ECtrlActor.In:
                mainCtrl.iCtrlManager.AddController(actor);
                actor.PCIn();
                break;
            case FContentTable.ECtrlActor.Out:
                mainCtrl.iCtrlManager.RemoveController(actor);
                actor.PCOut();
                break;
            case FContentTable.ECtrlActor.Skill1:
                {
                    actor.CharAttr.MP = actor.CharAttr.MaxMP;
                    FightSkill skill1 = actor.Influence.m_Skills[0];
                    // Negating CoolDown clears the skill's remaining cooldown before the cast;
                    // DoSkill then takes a 1-based number for m_Skills index 0.
                    skill1.CutLastCoolDownTime(-skill1.CoolDown);
                    actor.DoSkill(1);
                    break;
                }
            case FContentTable.ECtrlActor.Skill2:
                {
                    actor.CharAttr.MP = actor.CharAttr.MaxMP;
                    FightSkill skill2 = actor.Influence.m_Skills[1];
                    skill2.CutLastCoolDownTime(-skill2.CoolDown);
                    actor.DoSkill(2);
                    break;
                }
            case FContentTable.ECtrlActor.Skill3:
                {
                    actor.CharAttr.UC = actor.CharAttr.MaxUC;
                    FightSkill skill3 = actor.Influence.m_Skills[2];
                    skill3.CutLastCoolDownTime(-skill3.CoolDown);
                    actor.DoSkill(3);
                    break;
                }
            case FContentTable.ECtrlActor.ActiveAuto:
                actor.AI.enabled = true;
                break;
            case FContentTable.ECtrlActor.MoveTo:
                // The added component also makes WaitTaskActor block until the move completes and
                // the component is destroyed.
                CharElevatorAI charElevatorAI = actor.gameObject.AddComponent<CharElevatorAI>();
                actor.charElevatorAI = charElevatorAI;
                actor.charElevatorAI.Init();
                actor.charElevatorAI.MoveTo(content.vector, delegate
                {
                    Destroy(charElevatorAI);
                });
                break;
            case FContentTable.ECtrlActor.FocusActor:
                mainCtrl.MainCameraCtrl.ChangeTarget(actor.UnityTransform, SmoothFollow.CameraState.NormalTargeting);
                break;
            case FContentTable.ECtrlActor.FocusMainPC:
                mainCtrl.MainCameraCtrl.ChangeTarget(mainCtrl.MainPC.UnityTransform, SmoothFollow.CameraState.NormalTargeting);
                break;
            case FContentTable.ECtrlActor.SetActorName:
                actor.BindNameOnly(Localization.Get(content.localizationID));
                break;
        }
	}

	/// <summary>
	/// Runs one content. Story tutorials are skipped when story scenes are off in the options and
	/// the player is not in the new-player guide.
	/// </summary>
	private void DoTask(FContentTable content, FTutorialTable.EType eType)
	{
		switch (eType)
		{
            case FTutorialTable.EType.Story:
                {
                    if (!Singleton<Option>.Instance.EnableFightingStory
                        && Singleton<BattleInfo>.Instance.IsNewGuide == false)
                    {
                        return;
                    }
                }
                break;
            default: break;
        }
        switch (content.eTask)
        {
            case FContentTable.ETask.Talk:
                {
                    if (content.TaskArg < 0)
                    {
                        HideTalk();
                        break;
                    }
                    // The talk wait is cleared by the Live2D panel's close callback.
                    WaitTaskTalk = true;
                    mainCtrl.GameUI.pUILive2D.Init(content.TaskArg, () => {
                        WaitTaskTalk = false;
                    }, 0, 1);
                    // A few talk IDs also send a tracking event.
                    switch (content.TaskArg)
                    {
						case 2002:
							{
								GALVOTIXPlugin.Instance.sendGATrackEvent("NewGuideLogin", "3.NewGuide 1/7");
								break;
							}
                        case 2008:
                            {
                                GALVOTIXPlugin.Instance.sendGATrackEvent("NewGuideLogin", "4.NewGuide 2/7");
                                break;
                            }
                        case 2010:
                            {
                                GALVOTIXPlugin.Instance.sendGATrackEvent("NewGuideLogin", "6.NewGuide 4/7");
                                break;
                            }
                        case 2020:
                            {
                                GALVOTIXPlugin.Instance.sendGATrackEvent("NewGuideLogin", "5.NewGuide 3/7");
                                break;
                            }
                        case 2015:
                            {
                                GALVOTIXPlugin.Instance.sendGATrackEvent("NewGuideLogin", "7.NewGuide 5/7");
                                break;
                            }
                        case 2021:
                            {
                                GALVOTIXPlugin.Instance.sendGATrackEvent("NewGuideLogin", "8.NewGuide 6/7");
                                break;
                            }
                        case 2017:
                            {
                                GALVOTIXPlugin.Instance.sendGATrackEvent("NewGuideLogin", "9.NewGuide 7/7");
                                break;
                            }
                    }
                    break;
                }
            case FContentTable.ETask.PressBtn:
                {
                    // An illegal argument, or argument 5, never sets WaitClickButton, so the queue
                    // does not stop on this content.
                    if (!CheckBtnTaskArgLegal(content.TaskArg))
                    {
                        break;
                    }
                    if (DodgeBtnSpecialCase(content.TaskArg))
                    {
                        break;
                    }
                    ShowBtnArrow(content.TaskArg, content.TaskArg2);    
                    break;
                }
            case FContentTable.ETask.Walk:
                {
                    // TaskArg 0 runs the camera pan to the marker, and any other value runs the
                    // walk that waits on the player.
                    if (content.TaskArg == 0)
                    {
                        ShowWalkPoint1(content.vector);
                    }
                    else
                    {
                        StartCoroutine(ShowWalkPoint2());
                    }
                    break;
                }
            case FContentTable.ETask.CtrlValue:
                {
                    CtrlValue(content);
                    break;
                }
            case FContentTable.ETask.ShowArrow:
                {
                    ShowDOdbjectArrow(content.TaskArg);
                    break;
                }
            case FContentTable.ETask.Focus:
                {
                    Focus(content.TaskArg);
                    break;
                }
            case FContentTable.ETask.SetFaceTarget:
                {
                    SetFaceTarget(content.TaskArg);
                    break;
                }
            case FContentTable.ETask.SetActor:
                {
                    // An unknown key sets actor to null, which turns later actor commands into
                    // no-ops and makes WaitTaskActor false.
                    actors.TryGetValue(content.TaskArg, out actor);
                    break;
                }
            case FContentTable.ETask.CtrlActor:
                {
                    CtrlActor(content);
                    break;
                }
            case FContentTable.ETask.FadeOut:
                {
                    // Fading does not block the queue; the callback only turns on the AI for
                    // monsters that do not pop.
                    mainCtrl.GameUI.FadeOut(() => {
                            mainCtrl.EnableNonePopMonsterAI();
                    });
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
    /// <summary>
    /// Public completion check: nothing is waiting and every triggered tutorial is finished.
    /// </summary>
    public bool Done
    {
        get
        {
            return !IsWait && IsDone;
        }
    }
    /// <summary>
    /// Registers each tutorial actor's movable with the controller's grid system; it does nothing
    /// when no actors were created.
    /// </summary>
    public void SetGridSystem()
	{
        if (actors == null)
		{
			return;
		}
		foreach(PCController pc in actors.Values)
		{
			pc.movable.AddGridSystem(mainCtrl.GridSystem);
		}
	}

	/// <summary>
	/// Called by Unity each frame and also directly by callbacks. It advances the current tutorial,
	/// then calls itself so several contents can run in one frame, stopping once a guard returns.
	/// </summary>
	private void Update()
	{
		// The guards are checked in order: the camera must allow tutorials, the UI must not be
		// paused, nothing may be waiting, and a tutorial must still be queued.
		if (!mainCtrl.MainCameraCtrl.CanDoTutorial)
        {
            return;
        }
        if (PauseController.Instance.UIPause)
        {
            return;
        }
		if (IsWait)
		{
			return;
		}
		if (IsDone)
		{
			return;
		}
		FTutorialTable tutorial = tutorials[index];
		// The tutorial drives its own contents and calls DoTask for them.
		tutorial.Update(DoTask);
		if (tutorial.IsDone)
		{
			// The index moves on before DoneHandle, so DoneHandle sees this tutorial as finished
			// when it looks for pending ones.
			index++;
            DoneHandle(tutorial.eTiming);
			// Progress is saved after every finished tutorial.
			Save();
		}
        Update();
	}

    #region 存取
    
    /// <summary>
    /// PlayerPrefs key names shared by Save, Load and DeleteSave.
    /// </summary>
    public class Key
    {
        public const string accountID = "TutorialAccountID";
        public const string doneTutorials = "DoneTutorials";
    }

    /// <summary>
    /// Removes both saved keys, so the next Reset restores no tutorials.
    /// </summary>
    public static void DeleteSave()
    {
        PlayerPrefs.DeleteKey(Key.accountID);
        PlayerPrefs.DeleteKey(Key.doneTutorials);
    }

    /// <summary>
    /// Saves the IDs of finished tutorials. An ID is committed only when a finished tutorial that
    /// passes the Contains check is reached, and that commit also saves the IDs held in tmp before
    /// it.
    /// </summary>
    private void Save()
    {
        tmp.Clear();
        doneTutorials.Clear();
        // With finished tutorials A, B, C where only B passes the check: A goes into tmp, B
        // commits [A, B], and C stays in tmp and is not saved.
        foreach (FTutorialTable tutorial in tutorials)
        {
            if (tutorial.IsDone)
            { // 當一個tutorial完成才存，當做不同tutorial是在不同局不同關卡做的
                // 需要存一次的Content
                if (tutorial.Contains(FContentTable.ETask.CtrlValue, 5, 6, 7))
                {
                    tmp.Add(tutorial.FContentID);
                    doneTutorials.AddRange(tmp);
                    tmp.Clear();
                }
                else
                {
                    tmp.Add(tutorial.FContentID);
                }
            }
        }
        string doneTutorials_save = Json.Serialize(doneTutorials);
        // The player's unique label is stored beside the list.
        PlayerPrefs.SetString(Key.accountID, Singleton<Main>.Instance.PlayerUniqueLabel);
        PlayerPrefs.SetString(Key.doneTutorials, doneTutorials_save);
    }
    /// <summary>
    /// Restores one saved tutorial: the first source with that ID is marked fully done, moved into
    /// tutorials and counted in index. An ID with no source is ignored.
    /// </summary>
    private void _Load(int id)
    {
		for (int i = 0; i < sources.Count; i++)
		{
			if (sources[i].FContentID == id)
			{
                // Jumping past the last content marks every content of this tutorial as done, so
                // UpdateButtonState can re-enable what it taught.
                sources[i].JumpTo(sources[i].FContents.Count);
                tutorials.Add(sources[i]);
                sources.RemoveAt(i);
                index++;
				return;
			}
		}
	}
    /// <summary>
    /// Reads the saved list and restores each entry that parses as an integer. A missing or
    /// unparseable save leaves the queue as it was.
    /// </summary>
    private void Load()
    {
        object load = Json.Deserialize(PlayerPrefs.GetString(Key.doneTutorials));
        if (load == null)
        {
            return;
        }
        foreach (object o in load as System.Collections.IList)
        {
            int result;
            if (!int.TryParse(o.ToString(), out result))
            {
                continue;
            }
            _Load(result);
        }
    }
    #endregion

    // 隱藏會話
    public void HideTalk()
    {
        // Hides the forced arrow and the talk panel, and records the frame so Live2DActive stays
        // true for the rest of it.
        mainCtrl.GameUI.buttonManager.HideBtnArrow(ButtonManager.EArrowPriority.Force);
        mainCtrl.GameUI.pUILive2D.Hide();
        hideTalkFrameCount = Time.frameCount;
    }

    /// <summary>
    /// 轉換不同房間時要停止所有Coroutine
    /// </summary>
    public void ChangeRoom()
    {
        // Stopping coroutines skips their cleanup code, so each wait flag and lock they would have
        // cleared is reset here by hand.
        StopAllCoroutines();
        WaitTaskWalk = false;
        // The awaited button gets rapid fire back before the wait is dropped, because ShowBtnArrow
        // had turned it off.
        if (WaitClickButton != EButton.None)
        {
            mainCtrl.GameUI.buttonManager.EnableButtonRapidFire(WaitClickButton, true);
        }
        WaitClickButton = EButton.None;
        isWaitButtonDoSomething = false;
        pressBtnLock = false;
        moveLock = false;
        WaitCompleteDisplay = false;
        WaitTaskTalk = false;
        // The walk marker is set to destroy itself when stopped.
        if (SFX != null)
        {
            SFX.m_DestoryWhenStop = true;
            SFX.Stop();
        }
        // The current tutorial actor is hidden and taken out of the controller manager; the actors
        // dictionary itself is kept.
        if (actor != null)
        {
            actor.gameObject.SetActive(false);
            mainCtrl.iCtrlManager.RemoveController(actor);
        }
        HideTalk();
        // Reset rebuilds the queue from the tables and saved progress, so an unfinished tutorial
        // goes back to sources and must be triggered again.
        Reset();
    }

    /// <summary>
    /// Rebuilds the queue state: auto-AI back on, both lists refilled from tableDatas with every
    /// table reset, saved progress reloaded, then HUD flags and buttons refreshed.
    /// </summary>
    private void Reset()
    {
        mainCtrl.SetAutoAIEnable(TELRIRELMainController.EAutoAIEnable.Tutorial, true);
        index = 0;
        tutorials.Clear();
        sources.Clear();
        // Each table is reset before it is re-added, so no content progress survives except what
        // Load restores.
        for (int i = 0; i < tableDatas.Count; i++)
        {
            FTutorialTable tableData = tableDatas[i];
            tableData.Reset();
            sources.Add(tableData);
        }
		Load();

        // Backing fields are written directly here, so the HUD toggles in the setters are skipped;
        // RefreshButtonState then applies the lockdown.
        _IsMovieScreen = false;
        _EnableJoystick = true;
        _EnableAutoBtn = true;
        _EnablePopEnemy = true;
        mainCtrl.GameUI.buttonManager.EnableAllButton(true);
        RefreshButtonState();
    }
    // 教學s當前關卡的任務
    private bool TryGetTalkTaskArg(out int taskArg)
    {
        // Returns the first Talk content in table order whose TaskArg is not -1; taskArg is 0 and
        // the result false when there is none.
        for (int i = 0; i < tableDatas.Count; i++)
        {
            FTutorialTable tableData = tableDatas[i];
            for (int j = 0; j < tableData.FContents.Count; j++)
            {
                FContentTable content = tableData.FContents[j];
                if (content.eTask != FContentTable.ETask.Talk)
                {
                    continue;
                }
                if (content.TaskArg == -1)
                {
                    continue;
                }
                taskArg = content.TaskArg;
                return true;
            }
        }
        taskArg = 0;
        return false;
    }

    /// <summary>
    /// Every table passed to Init, kept so Reset can rebuild sources and TryGetTalkTaskArg can scan
    /// all of them.
    /// </summary>
    private List<FTutorialTable> tableDatas;
    
	/// <summary>
	/// Scans the remaining sources from the end and builds a hidden tutorial character for each
	/// CreateHero content that has hero data.
	/// </summary>
	private void PrepareSource()
    {
        HUDMovieScreen pMovieScreen = null;
        for (int i = sources.Count - 1; i >= 0; i--)
        {
            FTutorialTable source = sources[i];
            for (int j = source.FContents.Count - 1; j >= 0; j--)
            {
                FContentTable content = source.FContents[j];
                switch (content.eTask)
                {
                    case FContentTable.ETask.CtrlValue:
                        {
                            switch ((FContentTable.ECtrlValueType)content.TaskArg)
                            {
                                case FContentTable.ECtrlValueType.ShowMovieScreen:
                                    {
                                        if (pMovieScreen == null)
                                        {
                                            pMovieScreen = mainCtrl.GameUI.pMovieScreen;
                                        }
                                    }
                                    break;
                                case FContentTable.ECtrlValueType.HideMovieScreen:
                                    {
                                        if (pMovieScreen == null)
                                        {
                                            pMovieScreen = mainCtrl.GameUI.pMovieScreen;
                                        }
                                    }
                                    break;
                            }
                        }
                        break;
                    case FContentTable.ETask.CreateHero:
                        {
                            if (content.hero == null)
                            {
                                break;
                            }
                            // A created object without a PCController is skipped and not added to
                            // actors.
                            GameObject NewChar = CharMaker.CreateCharacter(content.hero, EICtrlType.TutorialActor, CampType.PcCamp);
							PCController pc = NewChar.GetComponent<PCController>();
							if(pc == null)
							{
								break;
							}
							// The team index is set to -1 and the character is created inactive;
							// CtrlActor's In command later adds it to the controller manager.
							pc.TeamIndex = -1;
                            pc.gameObject.SetActive(false);
                            if (actors == null)
                            {
                                actors = new Dictionary<int, PCController>();
                            }
                            // Dictionary.Add throws if two CreateHero contents use the same
                            // TaskArg.
                            actors.Add(content.TaskArg, pc);
                        }
                        break;
                }
            }
        }
    }
}
