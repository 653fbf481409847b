/*
 * Controls the game's time flow. It keeps a scaled game clock, sets Unity's time scale from the
 * pause flags and fast-forward speed, tunes the physics step and effect caps to the measured frame
 * rate, and moves the camera field of view toward a target. Speed changes and zooms schedule a
 * callback in a keyed map of delay timers. Each Update advances those timers, runs the expired
 * callbacks and removes them, and this is how ResetGameSpeed and the field-of-view reset fire. One
 * shared instance is created on first access through Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PauseController : MonoBehaviour
{
    #region Var

    /// <summary>
    /// 除了特殊認定01/26需刷新的Delay Name
    /// </summary>
    public static readonly string[] DelayActionName = { "AniSpeedControl", "CameraZoomIn" };

    /// <summary>
    /// Cleared in OnDestroy, so the next Instance access builds a fresh controller object.
    /// </summary>
    private static PauseController _pInstance = null;
    public const float maximumUnscaledDeltaTime = 0.03f;
    public const float minCheckDeltaTime = 0.04f;
    /// <summary>
    /// Game clock seeded from Time.time in Awake and advanced in Update by scaled delta time times
    /// TimeFlowSpeed, so it runs slower or faster than Time.time during speed changes.
    /// </summary>
    private float ctrlTime = 0;
    /// <summary>
    /// When false, Update leaves the camera field of view alone even though the target still
    /// changes.
    /// </summary>
    public bool canSetFieldOfView = true;

    private float _CameraSpeed = 1f;
    private float _TimeFlowSpeed = 1f;
    /// <summary>
    /// Pending delay timers keyed by name; a key holds at most one timer because scheduling under a
    /// key removes the old entry first.
    /// </summary>
    private MExtensions.MDictionary<string, CDelayFunction> m_mapDelayActions = new MExtensions.MDictionary<string, CDelayFunction>();
    private List<int> deletes = new List<int>();

    /// <summary>
    /// Setting this pushes the combined speed to effects and makes every character recompute its
    /// animation speed, but leaves their stored pausing speed as it is.
    /// </summary>
    public float CameraSpeed { get { return _CameraSpeed; } set { _CameraSpeed = value; RefreshSpeed(); } }
    /// <summary>
    /// Reads back the product of both speeds while the setter stores only the time-flow part; e.g.
    /// time flow 0.5 and camera speed 0.8 read as 0.4.
    /// </summary>
    public float TimeFlowSpeed { get { return _TimeFlowSpeed * _CameraSpeed; } set { _TimeFlowSpeed = value; } }

    public static PauseController Instance
    {
        get
        {
            // Creates a GameObject with this component when none exists, so Awake runs at that
            // point and seeds the target field of view.
            if (_pInstance == null)
            {
                GameObject go = new GameObject("PauseController");
                _pInstance = go.AddComponent<PauseController>();
            }
            return _pInstance;
        }
    }

    public float CtrlTime { get { return ctrlTime; } }

    #region Camera Var

    private float _fTargetFieldOfView;
    private float m_fTargetFieldOfView
    {
        get
        {
            return _fTargetFieldOfView;
        }
        set
        {
            if (value == 0)
            {  // 很莫名的出現結算畫面中相機變黑，在這邊塞一個保護兼Debug
                UnityEngine.Debug.LogError("m_fTargetFieldOfView set 0");
                // Falls back to 35, the same default Awake uses when no main controller exists.
                _fTargetFieldOfView = 35;
                return;
            }
            _fTargetFieldOfView = value;
        }
    }

    #endregion

    #region Pause Reason

    private bool _UIPause = false;
    /// <summary>
    /// Each pause flag's setter re-applies the time scale at once, so either reason pauses or
    /// resumes immediately.
    /// </summary>
    public bool UIPause { get { return _UIPause; } set { _UIPause = value; ResetTimeScale(); } }
    private bool _TutorialPause = false;
    public bool TutorialPause { get { return _TutorialPause; } set { _TutorialPause = value; ResetTimeScale(); } }
    public bool IsPauseGame { get { return UIPause || TutorialPause; } }

    #endregion

    #region FPS Var

    /// <summary>
    ///  用來顯示 FPS
    /// </summary>
    public bool EnableFPSViewer = false;
    /// <summary>
    ///  Frame倍率(FPSSpeed)，最高為5
    /// </summary>
    public int FPSSpeed = 1;
    /// <summary>
    /// Frame count and start of the current one-second real-time window used to compute FPS.
    /// </summary>
    private int frames = 0;
    private float startTime = 0;
    public float FPS = 0;

    #endregion

    #endregion

    void Awake()
    {
        // The target starts at the main controller's origin field of view, so the camera eases
        // back to it in Update.
        if (TELRIRELMainController.Instance != null)
        {
            m_fTargetFieldOfView = TELRIRELMainController.Instance.m_fOriginCameraFieldOfView;
        }
        else
        {  // 依照外部檢查 Log 中的數據看起來，幾乎為TestCenter的Error判斷會進來。
            m_fTargetFieldOfView = 35;
        }
        ctrlTime = Time.time;
    }

    #region Update

    public float SaveDeltaTime
    {
        // Scales the 0.03 s cap by the current time scale; e.g. time scale 2 gives 0.06.
        get { return Time.timeScale * maximumUnscaledDeltaTime; }
    }

    void Update()
    {
        #region FPS Speed

        ++frames;
        float immediateFPS_Time = Time.realtimeSinceStartup - startTime;
        // FPS is recomputed once at least one real second has passed, as frames counted divided by
        // the elapsed real time.
        if (immediateFPS_Time >= 1.0f)
        {
            startTime = Time.realtimeSinceStartup;
            FPS = frames / immediateFPS_Time;
            frames = 0;
        }
        // Seconds per frame; while FPS is still 0 before the first sample this is infinity, which
        // lands in tier 0.
        float immediateFPS = 1.0f / FPS;
        if (Time.frameCount % 5 == 0)	// 很密集但不頻繁
        {
            // Tier from frame time: up to 0.02 s is 5, 0.025 is 4, 1/30 is 3, 0.05 is 2, 0.1 is 1,
            // slower is 0; e.g. 45 fps gives about 0.022 s, tier 4.
            if (immediateFPS <= 0.02f)
            {
                FPSSpeed = 5;
            }
            else if (immediateFPS <= 0.025f)
            {
                FPSSpeed = 4;
            }
            else if (immediateFPS <= (1.0f / 30))
            {
                FPSSpeed = 3;
            }
            else if (immediateFPS <= 0.05f)
            {
                FPSSpeed = 2;
            }
            else if (immediateFPS <= 0.1f)
            {
                FPSSpeed = 1;
            }
            else
            {
                FPSSpeed = 0;
            }
            // Lower tiers use a longer fixed physics step and a smaller cap on shown effects, down
            // to none at tiers 1 and 0; the max delta stays 0.1 s in every tier.
            switch (FPSSpeed)
            {
                case 5:
                    Time.fixedDeltaTime = 0.02f;
                    Time.maximumDeltaTime = 0.1f;
                    SFXPools.Instance.MaxShowSFX = 8;
                    break;
                case 4:
                    Time.fixedDeltaTime = maximumUnscaledDeltaTime;
                    Time.maximumDeltaTime = 0.1f;
                    SFXPools.Instance.MaxShowSFX = 6;
                    break;
                case 3:
                    Time.fixedDeltaTime = minCheckDeltaTime;
                    Time.maximumDeltaTime = 0.1f;
                    SFXPools.Instance.MaxShowSFX = 4;
                    break;
                case 2:
                    Time.fixedDeltaTime = 0.06f;
                    Time.maximumDeltaTime = 0.1f;
                    SFXPools.Instance.MaxShowSFX = 2;
                    break;
                case 1:
                    Time.fixedDeltaTime = 0.08f;
                    Time.maximumDeltaTime = 0.1f;
                    SFXPools.Instance.MaxShowSFX = 0;
                    break;
                case 0:
                    Time.fixedDeltaTime = 0.1f;
                    Time.maximumDeltaTime = 0.1f;
                    SFXPools.Instance.MaxShowSFX = 0;
                    break;
            }
            Physics.solverIterationCount = 1;
        }

        #endregion

        // Cleared before the timer pass so that only this frame's expired indices are removed.
        deletes.Clear();

        #region CTRL TIME

        ctrlTime += Time.deltaTime * TimeFlowSpeed;

        #endregion

        #region Camera FieldOfView

        for (int index = 0; index < m_mapDelayActions.Values.Count; ++index)
        {
            CDelayFunction temp = m_mapDelayActions.Values[index];
            // Pushes each deadline later by unscaled frame time times (1 - CameraSpeed): at camera
            // speed 1 nothing moves, at 0.5 with 0.02 s frames the deadline slips 0.01 s per
            // frame.
            temp.fActiveTime += Time.unscaledDeltaTime * (1.0f-CameraSpeed);
            // The timer is a struct, so the changed copy must be stored back for the new deadline
            // to persist.
            m_mapDelayActions.Values[index] = temp;

            if (m_mapDelayActions.Values[index].IsExpired)
            {
                if (m_mapDelayActions.Values[index].OnCallBack != null)
                {
                    m_mapDelayActions.Values[index].OnCallBack();
                }

                // Callbacks run during the pass, but removal waits until after the loop so the
                // indices stay valid.
                deletes.Add(index);
            }
        }

        // Removing from the highest collected index down keeps the lower collected indices
        // pointing at the right entries.
        for (int index = deletes.Count - 1; index >= 0; --index)
        {
            m_mapDelayActions.RemoveAt(deletes[index]);
        }

        #endregion

        if (canSetFieldOfView == true
            && Scene3D.Scene3DInstance.Camera3D != null
            && Scene3D.Scene3DInstance.Camera3D.fieldOfView != m_fTargetFieldOfView
            )
        {
            // Moves at most 50 degrees per scaled second toward the target, so at time scale 0 the
            // camera holds still.
            Scene3D.Scene3DInstance.Camera3D.fieldOfView = Mathf.MoveTowards(Scene3D.Scene3DInstance.Camera3D.fieldOfView, m_fTargetFieldOfView, 50.0f * Time.deltaTime);
        }
    }

    #endregion

    void OnDestroy()
    {
        _pInstance = null;
        m_mapDelayActions.Clear();
        CancelInvoke();
        MRelease.ClearAllObjectPoint(this);
    }

    #region PartialFunction

    /// <summary>
    /// Drops every pending timer without running its callback, including a pending field-of-view
    /// reset.
    /// </summary>
    private void _ClearActions()
    {
        m_mapDelayActions.Clear();
        CancelInvoke();
    }

    /// <summary>
    /// Runs and removes every timer whose key contains key as a substring, so "AniSpeedControl"
    /// also catches the per-character keys built from it; going backwards keeps RemoveAt from
    /// skipping entries.
    /// </summary>
    public void ForceActionsByKey(string key)
    {
        for (int index = m_mapDelayActions.Values.Count - 1; index >= 0; --index)
        {
            if (m_mapDelayActions.Keys[index].Contains(key))
            {
                if (m_mapDelayActions.Values[index].OnCallBack != null)
                {
                    m_mapDelayActions.Values[index].OnCallBack();
                }

                m_mapDelayActions.RemoveAt(index);
            }
        }
    }

    private bool _isForceSpeed = false;
    /// <summary>
    /// 進入高速狀態(兼開啟親密鏡頭)
    /// </summary>
    /// <param name="fAllSpeed">整體速度</param>
    /// <param name="fDuration">要消耗多少信賴槽</param>
    /// <param name="force">是否為必要強制之速度</param>
    /// <param name="pcname">若不為Empty代表為event_hold</param>
    public void ChangeGameSpeed(float fAllSpeed, float fDuration, bool force = false,string pcname = "")
    {
        // Ignored when the duration is not positive or while a forced speed is active; a forced
        // call blocks later calls until ResetGameSpeed clears the flag.
        if (fDuration > 0 && _isForceSpeed == false)
        {
            _isForceSpeed = force;

            // In the listed battle modes the global speed stays unchanged, yet the reset timer
            // below is still scheduled.
            if (Scene3D.Scene3DInstance.GameMode(
                Game.BattleType.ARAM,
                Game.BattleType.ARAMStory,
                Game.BattleType.PVP,
                Game.BattleType.PVP2,
                Game.BattleType.PVP3,
                Game.BattleType.PVP4,
                Game.BattleType.Mine,
                Game.BattleType.WorldBoss) == false)
            {
                ChangeGameSpeed(fAllSpeed);
            }

            if (force == true)
            {
                // A forced change cancels all pending timers, so no earlier reset can cut it
                // short.
                _ClearActions();
            }

            #region Delay Action
            // Appending the character name gives each event-hold its own timer, so a repeat hold
            // restarts only that character's reset.
            if (string.IsNullOrEmpty(pcname) == false)
            {
                _DealyFuntion(DelayActionName[(int)DelayAction.AniSpeedControl]+pcname, ResetGameSpeed, fDuration);            
            }
            else
            {
                _DealyFuntion(DelayActionName[(int)DelayAction.AniSpeedControl], ResetGameSpeed, fDuration);
            }
            #endregion
        }
    }
    /// <summary>
    /// 是否以親密動作方式進入高速狀態
    /// </summary>
    /// <param name="fAllSpeed">整體速度</param>
    /// <param name="fDuration">要消耗多少信賴槽</param>
    /// <param name="pController">啟動者</param>
    /// <param name="fCharSpeed">啟動者速度</param>
    public void ChangeGameSpeed_EventHold(float fAllSpeed, float fDuration, CharController pController, float fCharSpeed)
    {
        PCController pc = pController as PCController;
        if (pc != null)
        {
            // Friend-team characters and those with a negative team index never trigger this;
            // controllers that are not PCController skip the check.
            if (pc.teamType == PCController.TeamType.Friend || pc.TeamIndex < 0)
            {
                return;
            }
        }
        if (fDuration > 0)
        {
            ChangeGameSpeed(fAllSpeed, fDuration, false, pController.name);
            // Set after ChangeGameSpeed, which can write fAllSpeed into every character, so the
            // starter ends with its own speed.
            pController.CharAnimation.m_fPausingAnimationSpeed = fCharSpeed;
            pController.CharAnimation.RefreshSpeed();
        }
    }

    /// <summary>
    /// 玩家回復遊戲速度
    /// </summary>
    public void ResetGameSpeed()
    {
        _isForceSpeed = false;
        ChangeGameSpeed(1);
    }

    private void _RefreshSpeed(List<IController> list)
    {
        for (int index = 0; index < list.Count; ++index)
        {
            CharController control = list[index] as CharController;
            if (control == null)
            {
                continue;
            }

            control.CharAnimation.RefreshSpeed();
        }
    }

    /// <summary>
    /// Pushes the combined speed to skill effects and pools, then has each character recompute its
    /// animation speed from its own stored values.
    /// </summary>
    private void RefreshSpeed()
    {
        // For Skill VFX
        CustomBscPoseManager.Instance.ChangeSpeed(TimeFlowSpeed);
        SFXPools.Instance.ChangeSFXSpeed(TimeFlowSpeed);

        // For Character animaion
        if (Scene3D.Scene3DInstance.iCtrlManager != null)
        {
            for (int index = 0; index < Scene3D.Scene3DInstance.iCtrlManager.m_Controllers.Length; ++index)
            {
                _RefreshSpeed(Scene3D.Scene3DInstance.iCtrlManager.m_Controllers[index]);
            }
        }
    }

    /// <summary>
    /// Writes one pausing speed into every CharController of the list and refreshes it; other
    /// controller types are skipped.
    /// </summary>
    private static void _ChangeListOfAnimationSpeed(List<IController> list, float fSpeed)
    {
        for (int index = 0; index < list.Count; ++index)
        {
            CharController control = list[index] as CharController;
            if (control == null)
            {
                continue;
            }

            control.CharAnimation.m_fPausingAnimationSpeed = fSpeed;
            control.CharAnimation.RefreshSpeed();
        }
    }

    public void ChangeGameSpeed(float fSpeed)
    {
        // After this, TimeFlowSpeed reads fSpeed times CameraSpeed, and that product goes to the
        // effects while characters get fSpeed itself.
        TimeFlowSpeed = fSpeed;

        // For Skill VFX
        CustomBscPoseManager.Instance.ChangeSpeed(TimeFlowSpeed);
        SFXPools.Instance.ChangeSFXSpeed(TimeFlowSpeed);

        // For Character animaion
        if (Scene3D.Scene3DInstance.iCtrlManager != null)
        {
            for (int index = 0; index < Scene3D.Scene3DInstance.iCtrlManager.m_Controllers.Length; ++index)
            {
                _ChangeListOfAnimationSpeed(Scene3D.Scene3DInstance.iCtrlManager.m_Controllers[index], fSpeed);
            }
        }
    }

    /// <summary>
    /// The view returns to the origin field of view after fDelay, and a repeat call restarts that
    /// timer. Without TELRIRELMainController the target stays as set.
    /// </summary>
    public void ChangeCameraFieldofView(float fFieldOfView,float fDelay)
    {
        m_fTargetFieldOfView = fFieldOfView;
        _DealyFuntion(DelayActionName[(int)DelayAction.CameraZoomIn], _ResetFieldOfView, fDelay);
    }

    private void _ResetFieldOfView()
    {
        if (TELRIRELMainController.Instance != null)
        {
            m_fTargetFieldOfView = TELRIRELMainController.Instance.m_fOriginCameraFieldOfView;
        }
    }

    private void _DealyFuntion(string sKey,CDelayFunction.FnDelayCallBack callback,float fDelay)
    {
        // Replacing any timer under the same key restarts it instead of leaving two.
        if (m_mapDelayActions.ContainsKey(sKey))
        {
            m_mapDelayActions.Remove(sKey);
        }

        // The deadline is on Time.time, so it does not advance at time scale 0 and is shifted
        // further by the camera-speed step in Update.
        CDelayFunction delay = new CDelayFunction(callback, Time.time + fDelay);
        m_mapDelayActions.Add(sKey, ref delay);
    }
    #endregion

    #region Time Scale

    private float _ARAMFsatForwardSpeed = 1f;
    /// <summary>
    /// Setting the fast-forward speed re-applies the time scale immediately.
    /// </summary>
    public float ARAMFsatForwardSpeed { get { return _ARAMFsatForwardSpeed; } set { _ARAMFsatForwardSpeed = value; ResetTimeScale(); } }

    public void ResetTimeScale()
    {
        // Pause wins and gives 0. Otherwise auto-battle runs at its speed (which SpecialPauseCtrl
        // sets to the fast-forward speed while it catches up), else the fast-forward factor
        // applies, so 2 runs at double speed.
        TELRIRELMainController main = TELRIRELMainController.Instance;
        Time.timeScale = IsPauseGame ? 0f : (main != null && main.IsAutoBattle ? main.VIPspeedReal : ARAMFsatForwardSpeed);
    }

    public void ResetPhysicsTime()
    {
        // Update's frame-rate tiers overwrite the fixed step and max delta again on their next
        // check.
        Time.fixedDeltaTime = 0.02f;
        Time.maximumDeltaTime = 0.1f;
        Time.timeScale = 1f;
    }

    #endregion

    #region class
    
    /// <summary>
    /// 觸發事件的Action(Delay Time)
    /// </summary>
    public enum DelayAction
    {
        AniSpeedControl
        , CameraZoomIn
    }
    /// <summary>
    /// Delay自動執行類別
    /// </summary>
    public struct CDelayFunction
    {
        public delegate void FnDelayCallBack();

        public CDelayFunction.FnDelayCallBack OnCallBack;
        public float fActiveTime;

        public CDelayFunction(CDelayFunction.FnDelayCallBack callback, float time)
        {
            this.fActiveTime = time;
            OnCallBack = callback;
        }

        public bool IsExpired
        {
            get
            {
                // Compared with scaled game time, so while paused no timer expires.
                return Time.time >= fActiveTime;
            }
        }

        public static bool operator ==(CDelayFunction l, CDelayFunction r)
        {
            // Value equality: two timers match when both callback and deadline are equal.
            return l.Equals(r);
        }

        public static bool operator !=(CDelayFunction l, CDelayFunction r)
        {
            return !l.Equals(r);
        }
    }
    #endregion
}
