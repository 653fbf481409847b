/*
 * Runs the level HUD's clock, score label and debug readout, and forwards ARAM-mode events to a
 * child HUDARAMInfo. ToggleHUDTimer, or SyncTimer when no timer group is showing, seeds the
 * seconds counter, start delay and expiry callback. Update then advances the clock through
 * UpdateTime once haveTiming and the flag set by TurnOnTimeBarTimer are both on. A countdown at
 * zero or below ten seconds plays a voice, a sound and a spawned effect each second, and
 * CloseCountdownSFX moves those effects away. After PushARAMTempPrefabs runs, the clock writes to
 * the ARAM prefab's label instead of the default one.
 */
using System;
using MExtensions;
using UnityEngine;
using System.Collections.Generic;

public class HUDLevelInfo : MonoBehaviour
{
    public UIPanel Panel;

    public UILabel labKill;

    public UILabel labTime;

    public UILabel labTimeValue;

    public UILabel labMission;

    public GameObject m_Time;

    public UILabel labTime2;

    public UILabel labTimeValue2;

    public GameObject m_Time2;

    [NonSerialized]
    public HUDARAMInfo HUD_ARAM;

    public UIPanel[] HUD_ARAMPanels;

    public GameObject m_Score;

    public UILabel labScore;

    public static readonly string ARAMPrefabsName = "UILocal/Prefabs/HUD_ARAM";

    public static readonly string MinePrefabsName = "UILocal/Prefabs/HUD_Mine";

    /// <summary>
    /// Written by TurnOnTimeBarTimer, and turned on by SyncTimer when a received value differs;
    /// while false UpdateTime does nothing.
    /// </summary>
    private volatile bool _isCountingTime;

    /// <summary>
    /// Only SetTime writes this; while it is negative UpdateTime leaves the clock untouched.
    /// </summary>
    private volatile int _iTotalSeconds;

    /// <summary>
    /// Scaled time not yet applied to the clock; each step removes the whole seconds and keeps the
    /// fraction.
    /// </summary>
    private float _fTimeCount;

    /// <summary>
    /// Scaled seconds to wait before the clock runs; while it is zero or more UpdateTime only
    /// counts it down. The default of -1 means no wait.
    /// </summary>
    private float _fDelayCountDown = -1f;

    /// <summary>
    /// Created by ToggleHUDTimer with a non-negative countDown, or by SyncTimer. Reading or writing
    /// _Seconds before that dereferences null.
    /// </summary>
    private AntiCheat_IntArray _iSeconds;

    /// <summary>
    /// Reused text builders, each cleared before use: InfoText and lastTimeInfo for the debug
    /// readout, SecondText for the clock.
    /// </summary>
    private MString InfoText = new MString(0, 128);

    private MString lastTimeInfo = new MString(0, 64);

    private MString SecondText = new MString(0, 16);

    /// <summary>
    /// Called by UpdateTime when a countdown reaches zero; every ToggleHUDTimer call replaces it.
    /// </summary>
    private Action OnTimesUp;

    /// <summary>
    /// Blocks whole-second steps, but _fTimeCount keeps growing meanwhile, so a 5.3 s freeze
    /// followed by ToggleHUDTimer makes the next step move the clock by 5 at once.
    /// </summary>
    private bool freezeTimer;

    /// <summary>
    /// Loaded from PlayerPrefs in Start; when true the clock never moves.
    /// </summary>
    public bool allreadyWin;

    public bool haveTiming;

    public bool isChangeRoom;

    public bool isUseCutsceneObject;

    private ETimeType eTimeType;

    /// <summary>
    /// Indexed by seconds left: index 0 is time-up and index n is the n-second call. Values of 11
    /// or more (the array length) play nothing.
    /// </summary>
    public static string[] CountdownVoices = new string[]
    {
        "Voice_TimeOver",
        "Voice_Count_01",
        "Voice_Count_02",
        "Voice_Count_03",
        "Voice_Count_04",
        "Voice_Count_05",
        "Voice_Count_06",
        "Voice_Count_07",
        "Voice_Count_08",
        "Voice_Count_09",
        "Voice_Count_10"
    };

    /// <summary>
    /// Matches CountdownVoices index for index; names effect assets loaded from "UILocal/SFX/".
    /// </summary>
    private string[] CountdownUISFXs = new string[]
    {
        "UI_Timesup",
        "UI_Timesup1",
        "UI_Timesup2",
        "UI_Timesup3",
        "UI_Timesup4",
        "UI_Timesup5",
        "UI_Timesup6",
        "UI_Timesup7",
        "UI_Timesup8",
        "UI_Timesup9",
        "UI_Timesup10"
    };

    private string SE_count01_Sound = "SE_count01_Sound";

    private string SE_count02_Sound = "SE_count02_Sound";

    private string SE_count03_Sound = "SE_count03_Sound";

    private string SE_Timeup_Sound = "SE_Timeup_Sound";

    /// <summary>
    /// Holds each effect PlayCountdownVoice spawns; CloseCountdownSFX moves entries but never
    /// removes them.
    /// </summary>
    private List<GameObject> countdownSFXs = new List<GameObject>(11);

    /// <summary>
    /// All reads and writes of the seconds value go through slot 0 of _iSeconds.
    /// </summary>
    private int _Seconds
    {
        get
        {
            return this._iSeconds[0];
        }
        set
        {
            this._iSeconds[0] = value;
        }
    }

    /// <summary>
    /// Drops the label references, then passes this object to MRelease.ClearAllObjectPoint.
    /// </summary>
    private void OnDestroy()
    {
        this.labKill = null;
        this.labTime = null;
        this.labTime2 = null;
        this.labTimeValue = null;
        this.labTimeValue2 = null;
        this.labMission = null;
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Shows or hides the timer group (m_Time2 in ARAM, ARAMStory and Mine, m_Time otherwise) and
    /// arms the clock. A negative countDown keeps the current seconds and label; otherwise 125 is
    /// shown as "02:05" in those modes or "02 : 05" elsewhere. The freeze, delay and callback are
    /// reset even when hiding.
    /// </summary>
    public void ToggleHUDTimer(bool yes, int countDown, float delayCountDown, Action onTimesUp, ETimeType eTimeType)
    {
        this.eTimeType = eTimeType;
        if (Scene3D.Scene3DInstance.GameMode(new Game.BattleType[]
        {
            Game.BattleType.ARAM,
            Game.BattleType.ARAMStory,
            Game.BattleType.Mine
        }))
        {
            if (this.m_Time2.activeSelf != yes)
            {
                this.m_Time2.SetActive(yes);
            }
        }
        else if (this.m_Time.activeSelf != yes)
        {
            this.m_Time.SetActive(yes);
        }
        if (countDown >= 0)
        {
            // Allocated lazily, so SyncTimer or this branch must run before any code reads
            // _Seconds.
            if (this._iSeconds == null)
            {
                this._iSeconds = new AntiCheat_IntArray(new int[1]);
            }
            this._Seconds = countDown;
            this.labTimeValue.color = Color.white;
            if (Scene3D.Scene3DInstance.GameMode(new Game.BattleType[]
            {
                Game.BattleType.ARAM,
                Game.BattleType.ARAMStory,
                Game.BattleType.Mine
            }))
            {
                this.labTimeValue.text = string.Format("{0,2:d2}:{1,2:d2}", countDown / 60, countDown % 60);
            }
            else
            {
                this.labTimeValue.text = string.Format("{0,2:d2} : {1,2:d2}", countDown / 60, countDown % 60);
            }
        }
        this.freezeTimer = false;
        this._fDelayCountDown = delayCountDown;
        this.OnTimesUp = onTimesUp;
    }

    /// <summary>
    /// Holds the clock until the next ToggleHUDTimer call; UpdateTime also sets this after the
    /// expiry callback.
    /// </summary>
    public void FreezeTimer()
    {
        this.freezeTimer = true;
    }

    public int Second
    {
        get
        {
            return this._Seconds;
        }
    }

    /// <summary>
    /// Writes minutes and seconds from _Seconds, putting MCalculations.Number[0] before either part
    /// when it is below 10. Minutes are not capped, so 6000 s gives 100 minutes.
    /// </summary>
    private void RefreshTime(string colon)
    {
        this.SecondText.Clear();
        int val = this._Seconds / 60;
        int num = this._Seconds % 60;
        if (val < 10)
        {
            this.SecondText.Append(MCalculations.Number[0]);
        }
        this.SecondText.Append_Int(val);
        this.SecondText.Append(colon);
        if (num < 10)
        {
            this.SecondText.Append(MCalculations.Number[0]);
        }
        this.SecondText.Append_Int(num);
        this.labTimeValue.text = this.SecondText.ToString_NoGC(true);
        // Marks the label changed so the UI redraws it.
        this.labTimeValue.MarkAsChanged();
    }

    /// <summary>
    /// Guards run in this order: win or no timing, counting off, negative total, then the start
    /// delay. The delay keeps running during a room change or cutscene, because those checks come
    /// after it.
    /// </summary>
    private void UpdateTime()
    {
        if (this.allreadyWin || !this.haveTiming)
        {
            return;
        }
        if (!this._isCountingTime)
        {
            return;
        }
        if (this._iTotalSeconds < 0)
        {
            return;
        }
        if (this._fDelayCountDown >= 0f)
        {
            // Scaled by PauseController's TimeFlowSpeed, so a speed of 0 holds the delay.
            this._fDelayCountDown -= Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
        }
        else
        {
            if (this.isChangeRoom)
            {
                return;
            }
            if (this.isUseCutsceneObject)
            {
                return;
            }
            this._fTimeCount += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
            // Steps only when more than one scaled second has built up and labTime is enabled.
            // After a hitch, 2.3 becomes a step of 2 and leaves 0.3.
            if (this._fTimeCount > 1f && this.labTime.enabled && !this.freezeTimer)
            {
                int num = Mathf.FloorToInt(this._fTimeCount);
                this._fTimeCount -= (float)num;
                switch (this.eTimeType)
                {
                    case ETimeType.Countdown:
                        // Clamped at 0 so later steps cannot go negative.
                        this._Seconds = Mathf.Clamp(this._Seconds - num, 0, 2147483647);
                        break;
                    case ETimeType.Timing:
                        this._Seconds = Mathf.Clamp(this._Seconds + num, 0, 2147483647);
                        break;
                }
                // Uses the same separator choice as ToggleHUDTimer for each mode.
                this.RefreshTime(Scene3D.Scene3DInstance.GameMode(new Game.BattleType[]
                {
                    Game.BattleType.ARAM,
                    Game.BattleType.ARAMStory,
                    Game.BattleType.Mine
                }) ? ":" : " : ");
                // Only countdowns turn red, trigger expiry or play count sounds; Timing and None
                // only refresh the label.
                if (this.eTimeType == ETimeType.Countdown)
                {
                    if (this._Seconds <= 10 && this.labTimeValue.color != Color.red)
                    {
                        this.labTimeValue.color = Color.red;
                    }
                    // With no callback the freeze is not set, so every later second re-runs this
                    // block at 0.
                    if (this._Seconds == 0 && this.OnTimesUp != null)
                    {
                        this.OnTimesUp();
                        this.freezeTimer = true;
                    }
                    // Also runs for 0, which plays the time-up voice and sound.
                    this.PlayCountdownVoice(this._Seconds);
                }
            }
        }
    }

    /// <summary>
    /// Updates at most every 30th frame, and only in debug builds or when DebugInfo is enabled,
    /// with the FPS viewer on. Managed and heap sizes are divided by 1048576 to give MiB, and PFPS
    /// is 1/fixedDeltaTime, so 0.02 gives 50.
    /// </summary>
    private void UpdateSystemInfo()
    {
        if (TELRIRELMainController.Instance != null && PauseController.Instance.EnableFPSViewer && (CommonData.Instance.IsVersionEnable(VersionControl.DebugInfo) || Debug.isDebugBuild) && this.labKill.enabled && TELRIRELMainController.Instance.Monsters != null && Time.frameCount % 30 == 0)
        {
            this.InfoText.Clear();
            this.InfoText.Append("Ram: ");
            this.InfoText.Append_Int(SystemInfo.systemMemorySize);
            this.InfoText.Append(" G: ");
            this.InfoText.Append_Int(SystemInfo.graphicsMemorySize);
            this.InfoText.Append(" M/U: ");
            this.InfoText.Append_Int((int)(GC.GetTotalMemory(false) / 1048576f));
            this.InfoText.Append("/");
            this.InfoText.Append_Int((int)((float)Profiler.usedHeapSize / 1048576f));
            this.InfoText.Append("\n");
            this.InfoText.Append("En: ");
            this.InfoText.Append_Int(TELRIRELMainController.Instance.Monsters.Count);
            this.lastTimeInfo.Clear();
            this.lastTimeInfo.Append(" SP:");
            this.lastTimeInfo.Append_Int(PauseController.Instance.FPSSpeed);
            this.lastTimeInfo.Append(" FPS:");
            this.lastTimeInfo.Append_Int((int)PauseController.Instance.FPS);
            this.lastTimeInfo.Append(" PFPS:");
            this.lastTimeInfo.Append_Int((int)(1f / Time.fixedDeltaTime));
            this.lastTimeInfo.Append(" Q:");
            this.lastTimeInfo.Append_Int(QualitySettings.GetQualityLevel());
            this.lastTimeInfo.Append(" T: ");
            this.lastTimeInfo.Append_Int(QualitySettings.masterTextureLimit);
            this.InfoText.Append(this.lastTimeInfo);
            this.labKill.text = this.InfoText.ToString_NoGC(true);
            this.labKill.MarkAsChanged();
        }
    }

    private void Start()
    {
        // Any nonzero stored value counts as already won.
        this.allreadyWin = (PlayerPrefs.GetInt(PlayerPrefsKey.FAllreadyWin) != 0);
    }

    private void Update()
    {
        // The clock updates before the debug readout each frame.
        this.UpdateTime();
        this.UpdateSystemInfo();
    }

    public void Mission(int iNow, int iTotal, string sformat = "{0}/{1}")
    {
    }

    public void Kill(int iNum)
    {
    }

    /// <summary>
    /// Always uses the " : " separator whatever the mode, and also sets _iTotalSeconds, which
    /// allows the clock to run again after a negative value.
    /// </summary>
    public void SetTime(int iTotalSeconds)
    {
        this.labTimeValue.color = Color.white;
        string text = string.Format("{0,2:d2} : {1,2:d2}", iTotalSeconds / 60, iTotalSeconds % 60);
        this.labTimeValue.text = text;
        this._iTotalSeconds = iTotalSeconds;
        this._Seconds = iTotalSeconds;
    }

    public void TurnOnTimeBarTimer(bool b)
    {
        // Counting can stop and start without losing the seconds value.
        this._isCountingTime = b;
    }

    public int GetCurrentTime()
    {
        return this._Seconds;
    }

    public void SetScore(int score)
    {
        this.labScore.text = score.ToString();
    }

    /// <summary>
    /// Sets the text first, then shows the score group.
    /// </summary>
    public void InitScore(int score)
    {
        this.SetScore(score);
        this.m_Score.SetActive(true);
    }

    /// <summary>
    /// Plays the voice, spawns the effect for this second as a child of the HUD with neutral
    /// rotation and scale, and picks a sound by range: 7–10 count01, 4–6 count02, 1–3 count03, 0
    /// time-up.
    /// </summary>
    private void PlayCountdownVoice(int value)
    {
        if (value >= HUDLevelInfo.CountdownVoices.Length)
        {
            return;
        }
        // Clears GameUI's canCountDownVoice once the countdown speaks.
        if (Scene3D.Scene3DInstance.GameUI.canCountDownVoice)
        {
            Scene3D.Scene3DInstance.GameUI.canCountDownVoice = false;
        }
        Singleton<GameSoundManager>.Instance.PlaySoundVoice(HUDLevelInfo.CountdownVoices[value], 0f);
        GameObject gameObject = UnityEngine.Object.Instantiate(Scene3D.Scene3DInstance.loader.GetSFXAsset(this.CountdownUISFXs[value], "UILocal/SFX/")) as GameObject;
        gameObject.transform.parent = base.transform;
        // Places the effect at the negated local position of this HUD.
        gameObject.transform.localPosition = -base.transform.localPosition;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;
        this.countdownSFXs.Add(gameObject);
        if (value > 6)
        {
            Singleton<GameSoundManager>.Instance.PlaySoundSE(this.SE_count01_Sound, 0f);
        }
        else if (value > 3)
        {
            Singleton<GameSoundManager>.Instance.PlaySoundSE(this.SE_count02_Sound, 0f);
        }
        else if (value > 0)
        {
            Singleton<GameSoundManager>.Instance.PlaySoundSE(this.SE_count03_Sound, 0f);
        }
        else
        {
            Singleton<GameSoundManager>.Instance.PlaySoundSE(this.SE_Timeup_Sound, 0f);
        }
    }

    /// <summary>
    /// Moves every spawned countdown effect to HUDGameUI.OutScreenPos; they stay alive and stay in
    /// the list.
    /// </summary>
    public void CloseCountdownSFX()
    {
        for (int i = 0; i < this.countdownSFXs.Count; i++)
        {
            this.countdownSFXs[i].transform.localPosition = HUDGameUI.OutScreenPos;
        }
    }

    /// <summary>
    /// A null or empty path does nothing. Otherwise it instantiates the prefab as a child, adds
    /// HUDARAMInfo if it is missing, and collects its panels, including inactive ones.
    /// </summary>
    public void PushARAMTempPrefabs(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            GameObject gameObject = NGUITools.AddChild(base.gameObject, Scene3D.Scene3DInstance.loader.GetAsset(path, true) as GameObject);
            this.HUD_ARAM = gameObject.GetComponent<HUDARAMInfo>();
            if (this.HUD_ARAM == null)
            {
                this.HUD_ARAM = gameObject.AddComponent<HUDARAMInfo>();
            }
            this.HUD_ARAM.Initialize(Scene3D.Scene3DInstance.GameUI.transform.position);
            this.HUD_ARAMPanels = gameObject.GetComponentsInChildren<UIPanel>(true);
            if (this.labTimeValue2 != null)
            {
                // From here on, ToggleHUDTimer, SetTime and RefreshTime write to the second label.
                this.labTimeValue = this.labTimeValue2;
                // Reparenting keeps the world transform, so the local scale is saved and restored,
                // then the label is centred on TimePos.
                Vector3 localScale = this.labTimeValue.transform.localScale;
                this.labTimeValue.transform.parent = this.HUD_ARAM.TimePos.transform;
                this.labTimeValue.transform.localScale = localScale;
                this.labTimeValue.transform.localPosition = Vector3.zero;
            }
            if (this.labTime2 != null)
            {
                this.labTime = this.labTime2;
            }
        }
    }

    /// <summary>
    /// Like every ARAM_ forwarder below, this does nothing until PushARAMTempPrefabs has set
    /// HUD_ARAM.
    /// </summary>
    public void ARAM_SetBar(float displayRate)
    {
        if (this.HUD_ARAM)
        {
            this.HUD_ARAM.SetBar(displayRate);
        }
    }

    public void ARAM_ShowBlueFullSFX()
    {
        if (this.HUD_ARAM)
        {
            this.HUD_ARAM.ShowBlueFullSFX();
        }
    }

    public void ARAM_ShowRedFullSFX()
    {
        if (this.HUD_ARAM)
        {
            this.HUD_ARAM.ShowRedFullSFX();
        }
    }

    public void ARAM_BlueScoreAddSFXActive(bool value)
    {
        if (this.HUD_ARAM)
        {
            this.HUD_ARAM.blueScoreAddSFX.SetActive(value);
        }
    }

    public void ARAM_RedScoreAddSFXActive(bool value)
    {
        if (this.HUD_ARAM)
        {
            this.HUD_ARAM.redScoreAddSFX.SetActive(value);
        }
    }

    public void ARAM_SetScoreLeft(int score)
    {
        if (this.HUD_ARAM != null)
        {
            this.HUD_ARAM.SetScoreLeft(score);
        }
    }

    public void ARAM_SetScoreRight(int score)
    {
        if (this.HUD_ARAM != null)
        {
            this.HUD_ARAM.SetScoreRight(score);
        }
    }

    public void ARAM_SetKillInfo(Texture murdererTex, string murdererName, CampType murdererCamp, Texture injuredTex, string injuredName)
    {
        if (this.HUD_ARAM != null)
        {
            this.HUD_ARAM.SetKillInfo(murdererTex, murdererName, murdererCamp, injuredTex, injuredName);
        }
    }

    public void ARAM_SetKillInfo(HUDARAMInfo.ARAMInfos infos, Texture playerTex)
    {
        if (this.HUD_ARAM != null)
        {
            this.HUD_ARAM.SetKillInfo(infos, playerTex);
        }
    }

    public void ARAM_SetDoubleKillInfo(Texture playerTex)
    {
        if (this.HUD_ARAM != null)
        {
            this.HUD_ARAM.SetDoubleKillInfo(playerTex);
        }
    }

    public void ARAM_SetTripleKillInfo(Texture playerTex)
    {
        if (this.HUD_ARAM != null)
        {
            this.HUD_ARAM.SetTripleKillInfo(playerTex);
        }
    }

    public void ARAM_SetDestroyTowerInfo(Texture playerTex, string playerName, CampType playerCamp)
    {
        if (this.HUD_ARAM != null)
        {
            this.HUD_ARAM.SetDestroyTowerInfo(playerTex, playerName, playerCamp);
        }
    }

    public void ARAM_SetAllOurPlayerDeaded(CampType playerCamp)
    {
        if (this.HUD_ARAM != null)
        {
            this.HUD_ARAM.SetAllOurPlayerDeaded(playerCamp);
        }
    }

    public void ARAM_SetResumeInfo(Texture playerTex, CampType playerCamp, string playerName)
    {
        if (this.HUD_ARAM != null)
        {
            this.HUD_ARAM.SetResumeInfo(playerTex, playerCamp, playerName);
        }
    }

    public void ARAM_SetRuneFullInfo(CampType camp)
    {
        if (this.HUD_ARAM != null)
        {
            this.HUD_ARAM.SetRuneFullInfo(camp);
        }
    }

    /// <summary>
    /// Sends the current seconds when writing and adopts the received value when reading. When
    /// neither timer group is visible, it turns on timing and starts a countdown with no delay and
    /// an empty callback.
    /// </summary>
    public void SyncTimer(BitStream stream, NetworkMessageInfo info)
    {
        if (this._iSeconds == null)
        {
            this._iSeconds = new AntiCheat_IntArray(new int[1]);
        }
        int num = this._Seconds;
        stream.Serialize(ref num);
        if (stream.isReading)
        {
            // Starts counting only if a stopped clock gets a changed value, so a matching value
            // leaves it stopped.
            if (!this._isCountingTime && num != this._Seconds)
            {
                this.TurnOnTimeBarTimer(true);
            }
            this._Seconds = num;
            if (!this.m_Time.activeSelf && !this.m_Time2.activeSelf)
            {
                this.haveTiming = true;
                this.ToggleHUDTimer(true, this._Seconds, 0f, delegate
                {
                }, ETimeType.Countdown);
            }
        }
    }

    /// <summary>
    /// Chooses the step direction in UpdateTime: Countdown subtracts, Timing adds, None leaves
    /// seconds unchanged.
    /// </summary>
    public enum ETimeType
    {
        None,
        Countdown,
        Timing
    }
}
