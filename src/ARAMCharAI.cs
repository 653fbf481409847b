/*
 * Drives one AI hero in a tower-lane battle mode through a named state machine. Init builds the
 * seek, focus, attack and wait states and hands each of them WaitCondition. Update ticks the
 * machine each frame unless the hero is paused, steered by joystick, or waiting on a lost network
 * link. WaitCondition picks a target with GetTarget, asks NeedGoBack whether to retreat and
 * CancelGoBack whether a running retreat should end, then switches among attack, escape, rtrack
 * and focus. A retreat is stored as a BackReason plus a start position, an HP snapshot and a
 * lazily rolled cancel distance, and ResetGoBackValue clears all of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ARAMCharAI : CharAI
{
    #region consant
    /// <summary>
    /// These thresholds are compared with GetHPPercentage and GetMPPercentage, so they are
    /// fractions of a full bar. NeedGoBack compares MP against 1 to mean full, which supports this
    /// reading.
    /// </summary>
    const float DeadHPValue = 0.1f;
    /// <summary>
    /// Below this HP fraction, IsNoEnemyHeroNear takes its low-HP branch, NeedGoBack can pick
    /// LowHP, and GetTarget uses the plain nearest-target search instead of
    /// SelectNearestEnemyCampTarget.
    /// </summary>
    const float LowHPValue = 0.2f;
    const float LowMPValue = 0.1f;
    const float SaveHPValue = 0.5f;
    /// <summary>
    /// IsNoEnemyHeroNear uses this when the hero has no ally within 10 units: it needs at least 70%
    /// HP before it can report the area clear.
    /// </summary>
    const float HighHPValue = 0.7f;
    /// <summary>
    /// NeedGoBack charges instead of retreating when a tower target (TrapController) is under 10%
    /// HP, or a hero target (PCController) is under 15%.
    /// </summary>
    const float TowerLowHPValue = 0.1f;
    const float EnemyLowHPValue = 0.15f;
    #endregion

    /// <summary>
    /// Multiplies the squared attack range in WaitCondition's rtrack check. It stays 1 unless
    /// changed elsewhere, and ResetAttackRange sets it back to 1.
    /// </summary>
    float _AttackRangeExt = 1f;

    #region All state start
    /// <summary>
    /// Holds the states under the keys escape, track, findobject, focus, attack and wait.
    /// InitUpdate later adds rtrack.
    /// </summary>
    StateMachine stateMachine;
    States.StateSeekStatic seekStatic;
    States.StateSeekDynamic seekDynamic;
    /// <summary>
    /// Registered only as rtrack, and only for heroes that InitUpdate marks as not
    /// computer-controlled.
    /// </summary>
    States.StateRandom seekRandom;
    States.StateSeekDynamic seekDobject;
    States.StateFocus focus;
    States.StateAttack attack;
    States.StateWait wait;
    #endregion All state end

    /// <summary>
    /// InitUpdate clears this for the main PC, and for the first enemy-team member outside story
    /// mode. It is read once at that point to choose the rtrack state, and it also gates the
    /// kill-me logic and the post-retreat pauses.
    /// </summary>
    public bool IsComputerAI = true;//是否是電腦玩家的AI
    #region Wait Network start
    /// <summary>
    /// Set when the reconnect coroutine starts so Update does not start a second one. Only Reset
    /// clears it.
    /// </summary>
    private bool _isWaitingNetwork = false;
    public float fWaitNetworkConnectTime = 0f;
    public float fWaitNetworkLostRate = 0.005f;
    public float fNetworkLostTime = 0f;
    #endregion Wait Network end
    
    /// <summary>
    /// Copied from the state machine before it is ticked, so it shows the action in effect at the
    /// start of the frame.
    /// </summary>
    public string AIAction = string.Empty;
    /// <summary>
    /// Zero means the first tick. After that, IsFriendArmyAttacked is refreshed at most once every
    /// 2 seconds.
    /// </summary>
    float NextCheckTime;
    /// <summary>
    /// Defers InitUpdate to the first Update, after Init has built the state machine it extends.
    /// </summary>
    bool _IsUpdated = false;

    /// <summary>
    /// Becomes true only once GetNewEscapePos finds a non-zero point, and ResetGoBackValue clears
    /// it. While it is true, WaitCondition consults CancelGoBack.
    /// </summary>
    public bool isEscaping = false;
    /// <summary>
    /// Zero means no cancel distance has been rolled yet for the current retreat. CancelGoBack
    /// rolls one on first need, and ResetGoBackValue zeroes it so the next retreat rolls again.
    /// </summary>
    private float fRandomDistance = 0f;

    /// <summary>
    /// Zero means the hero has never dodged, which lets the first dodge skip the cooldown check in
    /// CancelGoBack.
    /// </summary>
    private float lastDodgeTime = 0f;

    /// <summary>
    /// Vector3.zero means no escape point. GetNewEscapePos treats a zero result from the position
    /// helpers as failure.
    /// </summary>
    private Vector3 escapePos = Vector3.zero;
    public Vector3 exitPos = Vector3.zero;
    private float dodgeCoolDown = 1.5f;
    /// <summary>
    /// Public flag that forces a dodge attempt in CancelGoBack. It is cleared once a dodge is
    /// actually performed.
    /// </summary>
    public bool isAISkillTarget = false;
    /// <summary>
    /// DoAIWaiting will not start a new pause until this many seconds after the previous pause's
    /// scheduled end (fStopTime).
    /// </summary>
    private float fDoAIPausePeriod = 1f;
    private float fStopTime = 0f;
    /// <summary>
    /// Set inside the DoAIWaiting loop when allies start pushing, which ends the pause. It is
    /// cleared again when the pause finishes.
    /// </summary>
    bool isBreakAIWaiting = false;

    /// <summary>
    /// Measured with Time.realtimeSinceStartup, so time scaling does not stretch it. It stays 0
    /// until the first escape starts, which keeps IsEscapeTimeOver false.
    /// </summary>
    float EscapeStopAtTime;//多久時間以後不逃跑直接攻擊
    /// <summary>
    /// Seconds after an escape starts before isArrivedEscapePos reports arrival even if the point
    /// was never reached.
    /// </summary>
    float EscapeStopPeriod = 10f;

    public string AIPlan;

    /// <summary>
    /// The reason for the current retreat. NeedGoBack chooses it, and CancelGoBack applies a
    /// different ending rule to each value. none means no retreat is recorded.
    /// </summary>
    enum BackReasonCode
    {
        none,
        NoSupport,
        LockedByTower,
        DefenseHome,
        LowHP,
        LowMP,
        Surrounded,
        AwayFromHero,
    }
    private BackReasonCode BackReason;
    /// <summary>
    /// Where the current retreat was last recorded by SetGoBackValue. Cancel rules require the hero
    /// to move a rolled distance away from this point.
    /// </summary>
    private Vector3 vGoBackStartPos = Vector3.zero;

    /// <summary>
    /// The target seen on the previous WaitCondition call, used to notice a target change.
    /// </summary>
    private IController oldTarget = null;

    /// <summary>
    /// Debug text, written only when showLog is set.
    /// </summary>
    public string GoBackString = string.Empty;
    public string CancelBackString = string.Empty;

    /// <summary>
    /// Both flags are cleared whenever the target changes.
    /// </summary>
    bool _beRandomed;
    bool _beRandomed2;

    /// <summary>
    /// HP fraction snapshotted by SetGoBackValue. In NeedGoBack, a drop of 0.4 or more from it
    /// triggers LowHP: a snapshot of 0.9 and a current 0.45 give 0.45 ≥ 0.4.
    /// </summary>
    float _oldHPPercent;

    /// <summary>
    /// Set by NeedGoBack when a non-computer hero near death decides to run at the enemy. While it
    /// is set, the hero keeps a kill-me target, and a tower target shrinks the attack range in
    /// GetTarget.
    /// </summary>
    public bool killme = false;

    public bool showLog;

    /// <summary>
    /// Returns the AI to its idle defaults between uses. It touches stateMachine, so Init must have
    /// run first.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        stateMachine.Reset();
        escapePos = Vector3.zero;
        isEscaping = false;
        _bPause = false;
        _isWaitingNetwork = false;
        DefaultTarget = null;
        Target = null;
        killme = false;

    }
    /// <summary>
    /// Builds every state with the same route buffers (vRoute, tempLong). The escape state gets its
    /// destination from GetEscapePosition, and the tracking and random states get theirs from
    /// GetTargetPosition. rtrack is not added here because IsComputerAI is only settled in
    /// InitUpdate.
    /// </summary>
    public override void Init()
    {
        base.Init();
        AttackRange = m_CharControl.CharAttr.AtkRange;
        stateMachine = new StateMachine();
        seekStatic = new States.StateSeekStatic(this.WaitCondition, this, new States.StateSeekStatic._delegate(this.GetEscapePosition), vRoute, tempLong);
        seekDynamic = new States.StateSeekDynamic(this.WaitCondition, this, new States.StateSeekStatic._delegate(this.GetTargetPosition), vRoute, tempLong);
        seekRandom = new States.StateRandom(this.WaitCondition, this, new States.StateSeekStatic._delegate(this.GetTargetPosition), vRoute, tempLong);
        seekDobject = new States.StateSeekDynamic(this.WaitCondition, this, new States.StateSeekStatic._delegate(this.GetDobjectPosition), vRoute, tempLong);
        focus = new States.StateFocus(this.WaitCondition, this, new States.StateFocus._delegate(this.GetFocusPosition));
        attack = new States.StateAttack(this.WaitCondition, this);
        wait = new States.StateWait(this.WaitCondition, this);
        stateMachine.Add("escape", seekStatic);
        stateMachine.Add("track", seekDynamic);
        stateMachine.Add("findobject", seekDobject);
        stateMachine.Add("focus", focus);
        stateMachine.Add("attack", attack);
        stateMachine.Add("wait", wait);
        // The machine starts in wait.
        stateMachine.InitState("wait");
    }

    /// <summary>
    /// Runs until stopped from outside. It pauses the AI, stops the hero, then cycles the name
    /// label through one, two and three dots every 0.5 seconds, a 1.5-second cycle.
    /// </summary>
    IEnumerator WaitForNetworkLost()
    {
        _isWaitingNetwork = true;
        SetPause(true);
        pc.ResetToWait();
        while (true)
        {
            pc.Update_ARAM_Type_Name(pc.AccountName + TELRIRELMainController.Instance.ReconnectingStr + " .");
            yield return new WaitForSeconds(0.5f);
            pc.Update_ARAM_Type_Name(pc.AccountName + TELRIRELMainController.Instance.ReconnectingStr + " ..");
            yield return new WaitForSeconds(0.5f);
            pc.Update_ARAM_Type_Name(pc.AccountName + TELRIRELMainController.Instance.ReconnectingStr + " ...");
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Runs once, from the first Update. Until it runs, WaitCondition's Contains("rtrack") is
    /// false, so no rtrack switch can happen.
    /// </summary>
    void InitUpdate()
    {
        _IsUpdated = true;
        if (this.m_CharControl == TELRIRELMainController.Instance.MainPC)
        {
            IsComputerAI = false;
        }

        // The Count check guards the [0] index when the enemy team is empty.
        if (!TELRIRELMainController.Instance.IsARAMStorymode && TELRIRELMainController.Instance.iCtrlManager.EnemyTeam.Count > 0 && this.m_CharControl == TELRIRELMainController.Instance.iCtrlManager.EnemyTeam[0])
        {
            IsComputerAI = false;
        }

        if (IsComputerAI)
        {
            stateMachine.Add("rtrack", seekDynamic);

        }
        else
        {
            stateMachine.Add("rtrack", seekRandom);
        }
    }

    /// <summary>
    /// Order matters here. The network check comes before the pause check because the reconnect
    /// coroutine itself sets the pause. Joystick input then suppresses the AI for that frame, and
    /// only after that is the state machine ticked.
    /// </summary>
    void Update()
    {
        if (!_IsUpdated) InitUpdate();

        if (pc && pc.IsNetworkLost && !_isWaitingNetwork)
        {
            StartCoroutine(WaitForNetworkLost());
            return;
        }

        if (this._bPause)
        {
            return;
        }

        // While the player steers with the joystick, neither the state machine nor the ally-push
        // check runs.
        if (pc && pc.getJoystickMove)
        {
            return;
        }


        AIAction = stateMachine.Action;
        stateMachine.Update();
        

        // Throttles the comparatively costly ally-push scan to once every 2 seconds. Time at 5.0
        // sets the next check to 7.0.
        if (Time.time >= NextCheckTime || NextCheckTime == 0)
        {
            NextCheckTime = Time.time + 2f;
            if (IsFriendArmyAttacking())
            {
                IsFriendArmyAttacked = true;
            }
            else
            {
                IsFriendArmyAttacked = false;
            }
        }
    }

    /// <summary>
    /// Picks a new escape point only when no escape is running. If GetNewEscapePos returns zero,
    /// isEscaping stays false, so the next call tries again. outGrid is not written.
    /// </summary>
    Vector3 GetEscapePosition(ref Grid outGrid)
    {
        if (!isEscaping)
        {
            return GetNewEscapePos();
        }
        return escapePos;
    }

    /// <summary>
    /// Always false before the first escape, because EscapeStopAtTime starts at 0.
    /// </summary>
    bool IsEscapeTimeOver
    {
        get
        {
            return Time.realtimeSinceStartup > EscapeStopAtTime && (EscapeStopAtTime > 0);
        }

    }

    //兩點距離
    float GetDistance(Vector3 pos1, Vector3 pos2)
    {
        // The distance ignores height and measures only x and z. For example, (0,5,0) to (3,0,4)
        // gives 5.
        Vector2 p1 = new Vector2(pos1.x, pos1.z);
        Vector2 p2 = new Vector2(pos2.x, pos2.z);

        return Vector2.Distance(p1, p2);
    }

    /// <summary>
    /// True when the flag is set, or when this hero is in the enemy camp within the long-attack
    /// maximum range of the main PC while the main PC is playing a skill.
    /// </summary>
    bool isAsSkillTarget
    {
        get
        {
            PCController pc_me = TELRIRELMainController.Instance.MainPC as PCController;
            return
                isAISkillTarget ||
                (pc_me && m_CharControl.Camp == CampType.EnemyCamp && GetDistance(pc_me.UnityTransform.position, this.m_CharControl.UnityTransform.position) < TELRIRELMainController.Instance.C_ARAMLongAttackMaxRange && pc_me.CharAnimation.IsPlayingSkill);
        }
    }


    /// <summary>
    /// Counts as arrived within 0.5 ground units of the point, or once the 10-second escape period
    /// has run out.
    /// </summary>
    bool isArrivedEscapePos
    {
        get
        {

            return isEscaping &&
                (GetDistance(m_CharControl.Position, escapePos) < 0.5f ||
                IsEscapeTimeOver);
        }
    }

    /// <summary>
    /// Returns true when a running retreat should end, and also when there is no target.
    /// WaitCondition calls it only while isEscaping. Checks run in order and the first match wins.
    /// The dodge step does not return, so later checks still run after a dodge. Each ending path
    /// except the no-target one calls ResetGoBackValue.
    /// </summary>
    bool CancelGoBack()
    {
        if (Target == null)
        {
            return true;
        }

        // A LowMP retreat does not end on arrival. NeedGoBack keeps it alive until MP is full.
        if (isArrivedEscapePos && BackReason != BackReasonCode.LowMP)
        {
            ResetGoBackValue();
            return true;
        }

        // Sets Face to the vector from the target to this hero before dodging, so the dodge heads
        // away from the target.
        if (this.isAsSkillTarget || ((BackReason == BackReasonCode.AwayFromHero) && (GetEnemyHeroNearestMe(2f) != null)))
        {
            // 1.5-second cooldown: a dodge at time 10 blocks the next one until after 11.5.
            if (Time.time > lastDodgeTime + dodgeCoolDown || lastDodgeTime == 0)
            {
                if (m_CharControl.CanDodge)
                {
                    lastDodgeTime = Time.time;
                    m_CharControl.Face = m_CharControl.Position - Target.Position;
                    m_CharControl.DoDodge();
                    isAISkillTarget = false;
                }
            }
        }

        // An empty area ends the retreat unless the reason is AwayFromHero, LowHP or LowMP, which
        // keep their own rules.
        if (IsNoEnemyHeroNear && BackReason != BackReasonCode.AwayFromHero && BackReason != BackReasonCode.LowHP && BackReason != BackReasonCode.LowMP)
        {
			if (showLog)CancelBackString = "No hero ! cancel goback";
            ResetGoBackValue();
            return true;
        }

        if (BackReason == BackReasonCode.LowHP && IsFriendArmyAttacked)
        {
            if (showLog)CancelBackString = "Cancel : LowHP";
            ResetGoBackValue();
            return true;
        }

        // Ends only after the tower lock is gone and allies are pushing, and the hero has moved
        // more than a random 2–5 units from the retreat start. Rolling 3.2 with the hero 3.5 units
        // from the start ends it.
        if (BackReason == BackReasonCode.LockedByTower)
        {

            if (!m_CharControl.IsLockedByTower && IsFriendArmyAttacking())
            {
                if (fRandomDistance == 0)
                {
                    fRandomDistance = Random.Range(2f, 5f);
                }
                if (GetDistance(vGoBackStartPos, m_CharControl.Position) > fRandomDistance)
                {

                    if (showLog) CancelBackString = fRandomDistance + ")Cancel : LockedByTower";
                    ResetGoBackValue();
                    return true;
                }
            }
        }

        // Same distance rule as LockedByTower, with a 5–12 unit roll. It applies when the hero is
        // outside enemy tower range or allies are pushing.
        if (BackReason == BackReasonCode.NoSupport)
        {
            if (!IsUnderTowerAttack || IsFriendArmyAttacked)
            {
                if (fRandomDistance == 0)
                {
                    fRandomDistance = Random.Range(5f, 12f);
                }
                if (GetDistance(vGoBackStartPos, m_CharControl.Position) > fRandomDistance)
                {

                    if (showLog) CancelBackString = fRandomDistance + ")Cancel : NoSupport";
                    ResetGoBackValue();
                    return true;
                }
            }
        }

        // Counts opposing targets within 3 units, towers included, unlike
        // GetTargetCountExceptTower.
        int HeroTargetCount = this.GetTargetCount(3f);
        if (BackReason == BackReasonCode.Surrounded)
        {
            if (IsFriendArmyAttacked || HeroTargetCount <= 1)
            {
                if (fRandomDistance == 0)
                {
                    fRandomDistance = Random.Range(5f, 12f);
                }
                if (GetDistance(vGoBackStartPos, m_CharControl.Position) > fRandomDistance)
                {

                    if (showLog)CancelBackString = fRandomDistance + ")Cancel : Many Enemies";
                    ResetGoBackValue();
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// For non-computer heroes this may also start a pause. AwayFromHero never pauses. NoSupport
    /// always passes the probability check, because Random.value never exceeds 1, and waits 10–16
    /// s. The other reasons pass half the time and wait 2–5 s. DoAIWaiting can still refuse to
    /// pause.
    /// </summary>
    void ResetGoBackValue()
    {
        if (!IsComputerAI)//非電腦，還是要停頓一下
        {
            if (BackReason != BackReasonCode.AwayFromHero)
            {
                if (BackReason == BackReasonCode.NoSupport)
                {
                    StartCoroutine(DoAIWaiting(BackReason, 1f, 10f, 16f));
                }
                else
                {
                    StartCoroutine(DoAIWaiting(BackReason, 0.5f, 2f, 5f));

                }
            }
        }
        // Clears all retreat state so the next NeedGoBack starts fresh and a new cancel distance
        // gets rolled.
        this.isEscaping = false;
        this.escapePos = Vector3.zero;
        vGoBackStartPos = Vector3.zero;
        fRandomDistance = 0f;
        BackReason = BackReasonCode.none;
		if (showLog)pc.Update_ARAM_Type_Name(string.Empty);
    }


    /// <summary>
    /// Pausing sets _bPause, which makes Update skip the AI. It ends early if allies push, the
    /// joystick moves, an enemy comes within 9 units, the area is no longer contested, or enemies
    /// reach the friendly tower. _bPause is released at the end.
    /// </summary>
    IEnumerator DoAIWaiting(BackReasonCode inReason, float inPossibleValue, float inWaitMinSec, float inWaitMaxSec)
    {
        if ( this.fStopTime > 0 && this.fStopTime + this.fDoAIPausePeriod > Time.time)
            yield break;
        // Random.value above inPossibleValue aborts, so 0.5 gives about a 50% chance of pausing.
        // Nearby enemies, or an area judged empty, also abort.
        if (this._bPause || Random.value > inPossibleValue || GetTargetCountExceptTower(10f) > 0 || IsNoEnemyHeroNear) yield break;
        this._bPause = true;

        float theWaitSeconds = UnityEngine.Random.Range(inWaitMinSec, inWaitMaxSec);

        // The wait is divided by the flow speed and time scale because fStopTime is compared with
        // Time.time. A 4-second wait at speed 1 and timeScale 2 ends 2 scaled seconds later.
        this.fStopTime = Time.time + theWaitSeconds / (PauseController.Instance.TimeFlowSpeed * Time.timeScale);

        // A short random delay before the hero stops and turns.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 0.8f));

        m_CharControl.ResetToWait();
        m_CharControl.ForceEnableMove = false;
        // Stops the hero, blocks movement, and passes a random set of Euler angles to Focus.
        Focus(Random.rotation.eulerAngles);

        while (
                        !this.isBreakAIWaiting &&
            (pc && !pc.getJoystickMove) &&
            GetTargetCountExceptTower(9f) == 0 &&
            !IsNoEnemyHeroNear &&
            GetTowerTargetCount(GetNearFriendTower(m_CharControl)) == 0 &&
            Time.time < fStopTime)
        {
            yield return null;
            if (IsFriendArmyAttacking())
            {
                this.isBreakAIWaiting = true;
            }
        }
        // Restores movement and the idle state so the next Update resumes normal decisions.
        this.isBreakAIWaiting = false;
        m_CharControl.ForceEnableMove = true;
        m_CharControl.ResetToWait();
        _bPause = false;
    }

    /// <summary>
    /// Places the escape point around the target for AwayFromHero, otherwise around the nearest
    /// friendly tower. A zero result leaves isEscaping unchanged.
    /// </summary>
    Vector3 GetNewEscapePos()
    {
        if (this.BackReason == BackReasonCode.AwayFromHero)
        {
            escapePos = TELRIRELMainController.Instance.CountSurroundingPostion(8, 6, Target as CharController, m_CharControl);
        }
        else
        {
            escapePos = TELRIRELMainController.Instance.CountMonsterPostion(7, 3, GetNearFriendTower(m_CharControl));
        }

        if (escapePos != Vector3.zero)
        {
            // Keeps the hero's own height so the point sits at the hero's height.
            escapePos.y = m_CharControl.Position.y;
            isEscaping = true;
            // Starts the 10-second escape clock and calls Leave on the escape state.
            EscapeStopAtTime = Time.realtimeSinceStartup + EscapeStopPeriod;
            seekStatic.Leave();
        }

        return this.escapePos;
    }

    /// <summary>
    /// Only reports an empty area in one of three cases: no ally within 10 units with HP at or
    /// above 70%, HP below 20%, or a long attacker. Even then it needs no living enemy hero within
    /// 10 units. In every other case it returns false, even if no enemy is near.
    /// </summary>
    bool IsNoEnemyHeroNear
    {
        get {
            if ((GetFriendArmyNearestMe(10f) == null && m_CharControl.CharAttr.GetHPPercentage() >= HighHPValue) || m_CharControl.CharAttr.GetHPPercentage() < LowHPValue || IsLongAttacker)
            {
                return (GetEnemyHeroNearestMe(10f) == null);
            }
            return false;
        }

    }

    /// <summary>
    /// True when there is no friendly tower at all, or when the hero is inside its trigger range.
    /// The range is picked from the hero's own camp.
    /// </summary>
    bool IsUnderTowerDefense
    {
        get
        {
            IController nt = GetNearFriendTower(m_CharControl);
            if (nt == null)
                return true;
            float trange = (m_CharControl.Camp == CampType.PcCamp) ? playerTowerRange : enemyTowerRange;
            if (GetDistance(m_CharControl.UnityTransform.position, nt.UnityTransform.position) < trange)
            {
                return true;
            }
            return false;
        }

    }

    /// <summary>
    /// True within the chosen tower range plus a 0.5-unit margin of the nearest living,
    /// interactable enemy tower.
    /// </summary>
    bool IsUnderTowerAttack
    {
        get
        {
            {
                IController nt = GetNearEnemyTower(m_CharControl);
                if (nt == null)
                    return false;
                float trange = (m_CharControl.Camp == CampType.PcCamp) ? playerTowerRange : enemyTowerRange;
                if (GetDistance(m_CharControl.UnityTransform.position, nt.UnityTransform.position) < (trange + 0.5f))
                {
                    return true;
                }
                return false;
            }
        }
    }
    /// <summary>
    /// Cached result of IsFriendArmyAttacking, refreshed by Update at most every 2 seconds.
    /// </summary>
    public bool IsFriendArmyAttacked;

    /// <summary>
    /// Scans the opposing hero team, skipping dead heroes, and returns the closest one strictly
    /// inside range, or null. The 999 start value means the scan cannot pick anything 999 units or
    /// farther away.
    /// </summary>
    IController GetEnemyHeroNearestMe(float range)
    {
        List<IController> enemyCampGroup = (m_CharControl.Camp == CampType.PcCamp) ? TELRIRELMainController.Instance.iCtrlManager.EnemyTeam : TELRIRELMainController.Instance.iCtrlManager.PCTeam;
        float minDistance = 999f;
        IController target = null;
        for (int i = 0; i < enemyCampGroup.Count; i++)
        {
            IController gj = enemyCampGroup[i];

            if (gj.IsDead) continue;

            float TheDistance = GetDistance(gj.UnityTransform.position, m_CharControl.UnityTransform.position);
            if (TheDistance < range)
            {
                if (TheDistance < minDistance)
                {
                    minDistance = TheDistance;
                    target = gj;
                }
            }
        }

        return target;
    }

    /// <summary>
    /// Scans this hero's own camp group, skipping dead units and traps, so towers never count as
    /// supporting allies.
    /// </summary>
    IController GetFriendArmyNearestMe(float range)
    {
        List<IController> enemyCampGroup = (m_CharControl.Camp == CampType.PcCamp) ? TELRIRELMainController.Instance.iCtrlManager.PcCampGroup : TELRIRELMainController.Instance.iCtrlManager.EnemyCampGroup;
        float minDistance = 999f;
        IController target = null;
        for (int i = 0; i < enemyCampGroup.Count; i++)
        {
            IController gj = enemyCampGroup[i];

            if (gj.IsDead)
                continue;

            if (gj is TrapController)
                continue;

            float TheDistance = GetDistance(gj.UnityTransform.position, m_CharControl.UnityTransform.position);
            if (TheDistance < range)
            {
                if (TheDistance < minDistance)
                {
                    minDistance = TheDistance;
                    target = gj;
                }
            }
        }

        return target;
    }

    /// <summary>
    /// Decides each call whether to retreat. The first matching rule wins, and each positive rule
    /// records its reason through SetGoBackValue. The rules in order are: kill-me, long-attacker
    /// spacing, the friendly-tower guard, charging a weak target, defending home, low HP, being
    /// surrounded, low MP, and tower lock. Some branches also rewrite Target and DefaultTarget.
    /// </summary>
    bool NeedGoBack()
    {
        if (Target == null) return false;
        float myHP = m_CharControl.CharAttr.GetHPPercentage();
        float myTargetHP = Target.CharAttr.GetHPPercentage();
        IController NearFriendTower = GetNearFriendTower(m_CharControl);
        IController Visible_Enemy = GetEnemyHeroNearestMe(10f);

        #region killme=true情況下需要返回時
        // Kill-me handling applies only to non-computer heroes. Once killme is set, every later
        // call returns early, keeping the kill-me target until it dies, then picking a random
        // enemy tower.
        if (!IsComputerAI)
        {
            //killme时随机挑选自杀位置
            if (killme)
            {
                // A dead or missing kill-me target is replaced with a random enemy tower, or the
                // enemy base.
                if (DefaultTarget == null || DefaultTarget.IsDead)
                    DefaultTarget = GetRandomKillMeTarget(m_CharControl);
                Target = DefaultTarget;
                if (showLog) GoBackString = "Kill myself by Tower = " + Target.name;
                if (showLog) pc.Update_ARAM_Type_Name("Kill me ," + Target.name);
                return false;
            }
            // With no hero in sight, a hero kept as the default target counts as the visible
            // enemy.
            if (Visible_Enemy == null && DefaultTarget != null && DefaultTarget is PCController)
            {
                Visible_Enemy = DefaultTarget;
            }
            // Applies only below 10% HP with a friendly tower and an enemy hero available.
            if (NearFriendTower && Visible_Enemy && myHP < 0.1f)
            {

                float enemyTowerFriendTowerM = GetNearEnemyTowerDist(m_CharControl);
                float enemyFriendTowerM = GetNearFriendTowerDist(Visible_Enemy);
                // Goes for the enemy base when the enemy hero is more than 1 unit farther from its
                // own tower than this hero is from the nearest enemy tower. For example, 9 and 6
                // differ by 3, so killme is set.
                if ((enemyFriendTowerM - enemyTowerFriendTowerM) > 1.0f)
                {
                    killme = true;
                    DefaultTarget = GetEnemyBase(m_CharControl);
                    Target = DefaultTarget;

                    if (showLog) GoBackString = "Kill myself by Tower = " + Target.name;
                    if (showLog) pc.Update_ARAM_Type_Name("Kill me ," + Target.name);
                    return false;
                }
                if (!killme)
                {
                    DefaultTarget = Visible_Enemy;
                    Target = DefaultTarget;
                    if (showLog) GoBackString = "Away from Enemy Hero = " + Target.name;
                    if (showLog) pc.Update_ARAM_Type_Name("Away from " + DefaultTarget.name);
                    SetGoBackValue(BackReasonCode.AwayFromHero);
                    return true;
                }
            }

            // Any call that reaches this point drops the kill-me mode.
            killme = false;
        }
        #endregion

        // Long attackers back away when an enemy hero comes within 4 units.
        if (IsLongAttacker)
        {
            if (Visible_Enemy && GetDistance(Visible_Enemy.Position, m_CharControl.Position) < 4f)
            {
                DefaultTarget = Visible_Enemy;
                Target = DefaultTarget;
                if (showLog) GoBackString = "Away from Enemy Hero = " + Target.name;
                if (showLog) pc.Update_ARAM_Type_Name("Away from " + DefaultTarget.name);
                SetGoBackValue(BackReasonCode.AwayFromHero);
                return true;
            }
        }

        // Inside friendly tower range, no retreat is started unless a LowMP retreat is already
        // running.
        if (IsUnderTowerDefense && BackReason != BackReasonCode.LowMP)
        {
            return false;
        }

        // && binds tighter than ||, so either case alone counts: a tower under 10%, or a hero
        // under 15%.
        if ((Target is TrapController) && (myTargetHP < TowerLowHPValue) || (Target is PCController) && (myTargetHP < EnemyLowHPValue))
        {
            DefaultTarget = Target;
            if (showLog) GoBackString = "Attack LowHP Enemy :" + DefaultTarget.name;
            if (showLog) pc.Update_ARAM_Type_Name("Charge!! " + DefaultTarget.name);
            return false;
        }
        // Enemies inside the friendly tower's range pull the hero back to defend.
        if (NearFriendTower != null)
        {
            int TargetInMyTower = GetTowerTargetCount(NearFriendTower);
            if (TargetInMyTower > 0)
            {
                if (showLog) GoBackString = "Enemy in my home =" + TargetInMyTower;
                SetGoBackValue(BackReasonCode.DefenseHome);
                return true;
            }
        }

        if (!IsFriendArmyAttacked)
        {
            // Triggers on a drop of 0.4 since the last snapshot, or on HP under 20%. Neither
            // triggers while allies are pushing.
            if ((_oldHPPercent - myHP) >= 0.4f || myHP < LowHPValue)
            {
                if (showLog) GoBackString = "LowHP=" + myHP;
                SetGoBackValue(BackReasonCode.LowHP);
                return true;
            }
        }

        int TargetInRange = GetTargetCountExceptTower(3f);

        // Four or more non-tower enemies within 3 units, with no ally push, count as surrounded.
        if (TargetInRange >= 4 && !IsFriendArmyAttacking())
        {

            if (showLog) GoBackString = "Too many Enemies :" + TargetInRange + " > 3";
            SetGoBackValue(BackReasonCode.Surrounded);
            return true;
        }

        if (m_CharControl.CharAttr.GetMPPercentage() < LowMPValue)
        {
            if (showLog) GoBackString = "LowMP=" + m_CharControl.CharAttr.GetMPPercentage();
            SetGoBackValue(BackReasonCode.LowMP);
            return true;
        }

        // A LowMP retreat persists until MP is completely full. MP at 0.08 starts it, 0.6 keeps
        // it, and 1.0 ends it.
        if (this.BackReason == BackReasonCode.LowMP && (m_CharControl.CharAttr.GetMPPercentage() < 1f))
        {
            SetGoBackValue(BackReasonCode.LowMP);
            return true;
        }
        else if (this.BackReason == BackReasonCode.LowMP)
        {
            // Clears the reason through SetGoBackValue, so HP and position are also
            // re-snapshotted.
            SetGoBackValue(BackReasonCode.none);
            if (showLog) GoBackString = "Finished : LowMP";
        }
        if (m_CharControl.IsLockedByTower)
        {
            if (showLog) GoBackString = "Locked by Tower!";
            SetGoBackValue(BackReasonCode.LockedByTower);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called on each positive decision, so the HP snapshot and start position move to the latest
    /// call.
    /// </summary>
    void SetGoBackValue(BackReasonCode code)
    {
        if (showLog) pc.Update_ARAM_Type_Name(code.ToString());
        this.BackReason = code;
        _oldHPPercent = m_CharControl.CharAttr.GetHPPercentage();
        vGoBackStartPos = m_CharControl.Position;
    }

    /// <summary>
    /// Compares references with the previous call. On any change the two random flags reset, and
    /// the debug label is cleared if there is no default target.
    /// </summary>
    void ResetRandomAfterChangeTarget()
    {
        if (oldTarget != Target)
        {
            _beRandomed = false;
            _beRandomed2 = false;
            if (showLog && DefaultTarget == null) pc.Update_ARAM_Type_Name(string.Empty);
        }
        oldTarget = Target;
    }

    /// <summary>
    /// The decision callback shared by the states. It refreshes the target first. With no target it
    /// escapes, and the main PC may interact with a cutscene object.
    /// </summary>
    void WaitCondition()
    {
        GetTarget();
        ResetRandomAfterChangeTarget();
        if (Target == null || Target.UnityTransform == null)
        {
            stateMachine.ChangeState("escape");
            if (this.m_CharControl == TELRIRELMainController.Instance.MainPC)
            {
                if (!TELRIRELMainController.Instance.IsTutorial || (TELRIRELMainController.Instance.TutorialState.Done
                    && !TELRIRELMainController.Instance.TutorialState.Contains(FTutorialTable.ETiming.FirstCanInterActCutsceneObject)))
                    TELRIRELMainController.Instance.InterActCutsceneObject(this.m_CharControl);
            }

            return;
        }

        // Flattens the offset and compares squared lengths, which avoids a square root. An attack
        // range of 2 compares against 4.
        Vector3 dis = Target.FindTargetPosition(m_CharControl) - m_CharControl.Position;
        dis.y = 0f;
        float sqrMagnitude = dis.sqrMagnitude;
        int loop = m_CharControl.GetAttackLoop;

        // NeedGoBack runs before CancelGoBack, so a new retreat reason is recorded before a
        // running one is judged.
        bool NeedBack = NeedGoBack();
        // Stays true when not escaping, so only a running retreat that has not been cancelled
        // makes this false.
        bool GoBack = true;
        if (isEscaping)
        {
            GoBack = CancelGoBack();
        }


        // Loop attack has first priority. It needs auto-skill, a melee hero in range, remaining
        // attack loops, and no retreat need.
        if (stateMachine.Contains("attack") && TELRIRELMainController.Instance.VIPautoSkill && !IsLongAttacker && sqrMagnitude <= AttackRange * AttackRange && loop > 0 && !NeedBack)
        {
            ShowLog("Loop attack", loop);
            stateMachine.ChangeState("attack");
            return;
        }

        if (stateMachine.Contains("escape"))
        {
            // Equivalent to !GoBack || NeedBack: escape while a retreat continues or when a new
            // one is needed.
            if (!GoBack || (NeedBack && GoBack))
            {
                stateMachine.ChangeState("escape");
                return;
            }
        }

        // Tracks when farther than the attack range; for example a range of 2 with ext 1 tracks
        // beyond a squared distance of 4. Otherwise it attacks only when facing within 10°, and
        // turns with focus first when not.
        if (stateMachine.Contains("rtrack") && GoBack && sqrMagnitude > (AttackRange * AttackRange * _AttackRangeExt))
        {
            ShowLog("Normal track", loop);
            stateMachine.ChangeState("rtrack");
        }
        else if (stateMachine.Contains("attack") && Vector3.Angle(m_CharControl.Face, dis) < 10f)
        {
            ShowLog("attack2", loop);
            stateMachine.ChangeState("attack");
        }
        else if (stateMachine.Contains("focus"))
        {
            stateMachine.ChangeState("focus");
        }
    }

    /// <summary>
    /// Handles non-combat targets. Destructible objects, treasure and chests each have their own
    /// approach range. The hero moves with findobject until within range, then attacks, picks up,
    /// or opens once it faces the target within 10°.
    /// </summary>
    void FindObject()
    {
        if (TELRIRELMainController.Instance.MainCameraCtrl.transform.parent != null)
        {
            return;
        }
        if (pc == null)
        {
            return;
        }
        Vector3 dis = Target.FindTargetPosition(m_CharControl) - m_CharControl.Position;
        dis.y = 0f;
        float sqrMagnitude = dis.sqrMagnitude;
        float aRange = 0f;
        if (Target.eICtrlType == EICtrlType.DObjects)
        {
            aRange = AttackRange;
        }
        else if (Target.eICtrlType == EICtrlType.Treasure)
        {
            aRange = pc.GetTreasurePickRange;
        }
        else if (Target.eICtrlType == EICtrlType.Chest)
        {
            aRange = pc.AIOpenChestDistance;
        }
        else
        {
            aRange = 0.1f;
        }
        // Squared comparison again; a chest range of 1.5 switches to findobject beyond 2.25.
        if (sqrMagnitude > (aRange * aRange))
        {
            stateMachine.ChangeState("findobject");
        }
        else if ((Target.eICtrlType == EICtrlType.DObjects) && Vector3.Angle(m_CharControl.Face, dis) < 10f)
        {
            stateMachine.ChangeState("attack");
        }
        else if (Target.eICtrlType == EICtrlType.Treasure)
        {
            pc.PickTreasure();
            stateMachine.ChangeState("focus");
        }
        else if (Target.eICtrlType == EICtrlType.Chest)
        {
            if (Vector3.Angle(m_CharControl.Face, dis) < 10f)
            {
                TELRIRELMainController.Instance.SelectedChest = (Target as ChestController);
                pc.DoOpenChest();
                stateMachine.ChangeState("attack");
            }
            else
            {
                stateMachine.ChangeState("focus");
            }
        }
        else
        {
            stateMachine.ChangeState("focus");
        }
    }

    /// <summary>
    /// Logs only inside the editor, and only when auto-AI logging or showLog is on.
    /// </summary>
    void ShowLog(string state, int loop)
    {
        if (!Application.isEditor)
            return;
        if (TELRIRELMainController.Instance.IsAutoAILog || showLog)
            Debug.Log(m_CharControl.name + "> (" + state + ") atk loop = " + loop);
    }


    int GetTargetCount(float infRange)
    {
        // Counts opposing-camp targets around this hero within the given range, towers included.
        return TELRIRELMainController.Instance.SelectRangeDiffCampTargetCount(this.m_CharControl, infRange);
    }

    //會不考慮敵方水晶以及我方水晶 進行統計
    int GetTargetCountExceptTower(float infRange)
    {
        // The extra false argument leaves towers out of the count.
        return TELRIRELMainController.Instance.SelectRangeDiffCampTargetCount(this.m_CharControl, infRange, false);
    }

    /// <summary>
    /// Counts opposing targets inside a tower's own range. It returns 0 for no tower or for any
    /// other camp.
    /// </summary>
    int GetTowerTargetCount(IController tower)
    {
        if (tower == null)
            return 0;
        if (tower.Camp == CampType.PcCamp)
        {

            return TELRIRELMainController.Instance.SelectRangeDiffCampTargetCount(tower, playerTowerRange);
        }
        else if (tower.Camp == CampType.EnemyCamp)
        {
            return TELRIRELMainController.Instance.SelectRangeDiffCampTargetCount(tower, enemyTowerRange);
        }
        return 0;
    }

    /// <summary>
    /// True when the room has any treasure or destructible objects.
    /// </summary>
    bool IsAnyObjectTarget
    {
        get
        {
            return (TELRIRELMainController.Instance.GetTreasureObjectCountInThisRoom + TELRIRELMainController.Instance.iCtrlManager.DObjects.Count) > 0;
        }

    }

    /// <summary>
    /// Trigger half-width of the first player tower, reduced by how far the target's aim point is
    /// offset from it. An offset under 0.1 uses the collider radius instead: an extent of 6 with an
    /// offset of 1.5 gives 4.5.
    /// </summary>
    float _AIplayerTowerRange
    {
        get
        {
            //在塔內的話，塔的距離會有問題
            float dist = GetDistance(Target.Position, Target.TargetPosition(m_CharControl));
            if (TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers.Count > 0)
            {
                if (dist < 0.1f)
                {
                    return TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers[0].triggerBox.extents.x - Target.ColliderRadius;
                }
                else
                {
                    return TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers[0].triggerBox.extents.x - dist;
                }
            }
            return 0f;
        }
    }

    float _AIenemyTowerRange
    {
        get
        {
            //在塔內的話，塔的距離會有問題
            float dist = GetDistance(Target.Position, Target.TargetPosition(m_CharControl));
            if (TELRIRELMainController.Instance.Dungeon.CurrentRoom.EnemyTowers.Count > 0)
            {
                if (dist < 0.1f)
                {
                    return TELRIRELMainController.Instance.Dungeon.CurrentRoom.EnemyTowers[0].triggerBox.extents.x - Target.ColliderRadius;
                }
                else
                {
                    return TELRIRELMainController.Instance.Dungeon.CurrentRoom.EnemyTowers[0].triggerBox.extents.x - dist;
                }

            }
            return 0f;

        }
    }

    /// <summary>
    /// Half-width of the first enemy tower's trigger box along x, or 0 when the room has none.
    /// </summary>
    float enemyTowerRange
    {
        get
        {
            if (TELRIRELMainController.Instance.Dungeon.CurrentRoom.EnemyTowers.Count > 0)
            {
                return TELRIRELMainController.Instance.Dungeon.CurrentRoom.EnemyTowers[0].triggerBox.extents.x;
            }
            return 0f;
        }
    }

    float playerTowerRange
    {
        get
        {
            if (TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers.Count > 0)
            {
                return TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers[0].triggerBox.extents.x;
            }
            return 0f;
        }
    }

    /// <summary>
    /// Marks that GetTarget shrank the attack range for a kill-me tower run.
    /// </summary>
    bool _tempChangeAtkRange;
    /// <summary>
    /// Restores the attack range from attributes only after a temporary change, and resets the
    /// extension factor.
    /// </summary>
    void ResetAttackRange()
    {
        if (!_tempChangeAtkRange)
        {
            return;
        }
        _AttackRange = m_CharControl.CharAttr.AtkRange;
        _tempChangeAtkRange = false;

        _AttackRangeExt = 1f;
    }

    bool IsPlayerTowerTarget
    {
        get
        {
            return Target is TrapController && TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers.Contains(Target as TrapController);
        }
    }

    bool IsEnemyTowerTarget
    {
        get
        {
            return Target is TrapController && TELRIRELMainController.Instance.Dungeon.CurrentRoom.EnemyTowers.Contains(Target as TrapController);
        }
    }

    /// <summary>
    /// Target priority: the tutorial block, then a living default target, then the nearest enemy,
    /// then an unopened chest. Target is cleared first, so nothing carries over from the previous
    /// call.
    /// </summary>
    void GetTarget()
    {
        if (TELRIRELMainController.Instance.IsTutorial && TELRIRELMainController.Instance.TutorialState.WaitTaskWalk)
        {//2017.04.20教學關優化:(1)等待教學對話完成 完成任務狀態，才會有target
            Target = null;
            return;
        }

        Target = null;
        if ((DefaultTarget != null) && (!DefaultTarget.IsDead))
        {

            // Either way Target becomes the default target. Inside _AttackRange, though, the
            // default is also released, so the next call searches afresh.
            if (DefaultTarget is PCController)
            {
                ResetAttackRange();
                if (GetDistance(DefaultTarget.UnityTransform.position, m_CharControl.UnityTransform.position) < _AttackRange)
                {
                    Target = DefaultTarget;
                    DefaultTarget = null;
                }
            }
            else if (killme && DefaultTarget is TrapController)
            {
                // A kill-me tower run uses a 1.5 attack range until ResetAttackRange restores it.
                _AttackRange = 1.5f;
                _tempChangeAtkRange = true;
            }
            else
            {
                ResetAttackRange();
            }

            if (Target == null) Target = DefaultTarget;
        }

        if (Target == null && !TELRIRELMainController.Instance.IsAllMonstersDead)
        {

            // At or above 20% HP it uses SelectNearestEnemyCampTarget. Below that it searches the
            // whole opposing camp group.
            if (m_CharControl.CharAttr.GetHPPercentage() >= LowHPValue)
            {
                Target = TELRIRELMainController.Instance.SelectNearestEnemyCampTarget(m_CharControl);
            }
            else
            {
                List<IController> target = (m_CharControl.Camp == CampType.PcCamp) ? TELRIRELMainController.Instance.iCtrlManager.EnemyCampGroup : TELRIRELMainController.Instance.iCtrlManager.PcCampGroup;
                Target = TELRIRELMainController.Instance.SelectNearestTarget(m_CharControl, m_CharControl.Position, false, target);
            }
        }

        // 尋找寶箱(依據AI控制勾選'自動開寶箱'、或是過關關卡有設為當關內必須開的寶箱)
        if (Target == null && TELRIRELMainController.Instance.ThisRoomChestCount > 0)
        {
            // Chests are sought only with auto-open on or in the final room.
            if (TELRIRELMainController.Instance.VIPAutoOpenChest || TELRIRELMainController.Instance.IsFinalRoom)
            {
                // 提早取得房間資料，減少迴圈計算
                List<DungeonRoomObjectData> Chests = TELRIRELMainController.Instance.GetChestDataInThisRoom();

                // The loop does not break, so the last eligible active chest in the list becomes
                // the target.
                for(int i = 0; i < Chests.Count; i ++)
                {
                    if(Chests[i].isOpened || !Chests[i].isInGame)
                        continue;

                    ChestController theCC = Chests[i].thisRoomChestController;
                    if(theCC != null && theCC.gameObject.activeSelf)
                        Target = theCC;
                }
            }
        }
    }

    List<IController> ListExcept(List<IController> theList1, List<IController> theList2)
    {
        // Keeps list order. Each element is checked with Contains, which costs one scan of the
        // second list per element.
        List<IController> theNewList = new List<IController>();
        foreach (IController con in theList1)
        {
            if (!theList2.Contains(con)) theNewList.Add(con);
        }

        return theNewList;
    }

    public override void BlockHandle(iAI.BlockHandleType type)
    {
        // Ignores the block type and forwards only when the current state is a StateSeekStatic.
        StateMachine.State currentState = stateMachine.GetCurrentState();
        if (currentState is States.StateSeekStatic)
        {
            (currentState as States.StateSeekStatic).BlockHandle();
        }
    }

    float fTowerAttackRange
    {
        get
        {
            // Returns the opposing camp's tower range for this hero, or 0 for any other camp.
            if (m_CharControl.Camp == CampType.PcCamp)
            {
                return enemyTowerRange;
            }
            else if (m_CharControl.Camp == CampType.EnemyCamp)
            {
                return playerTowerRange;
            }
            return 0f;
        }
    }

    bool IsFriendArmyAttacking()
    {

        // Without an enemy tower, allies count as pushing.
        IController NearEnemyTower = GetNearEnemyTower(m_CharControl);

        if (NearEnemyTower == null)
        {
            return true;
        }

        {
            if (m_CharControl.Camp == CampType.PcCamp)
            {
                for (int i = 0; i < TELRIRELMainController.Instance.iCtrlManager.PCMonster.Count; i++)
                {
                    IController gj = TELRIRELMainController.Instance.iCtrlManager.PCMonster[i];

                    if (gj.IsDead)
                    {
                        continue;
                    }
                    // An allied monster pushes when it is at least 3 units closer to the enemy
                    // tower than this hero (6 + 3 < 10 is true), or at least 2 units closer to the
                    // current target.
                    if (NearEnemyTower && GetDistance(gj.UnityTransform.position, NearEnemyTower.UnityTransform.position) + 3 < GetDistance(m_CharControl.Position, NearEnemyTower.UnityTransform.position))
                    {
                        return true;
                    }
                    if (Target && (GetDistance(gj.UnityTransform.position, Target.UnityTransform.position) + 2 < GetDistance(m_CharControl.Position, Target.UnityTransform.position)))
                    {
                        return true;
                    }
                }
            }
            if (m_CharControl.Camp == CampType.EnemyCamp)
            {
                for (int i = 0; i < TELRIRELMainController.Instance.iCtrlManager.Monster.Count; i++)
                {
                    IController gj = TELRIRELMainController.Instance.iCtrlManager.Monster[i];

                    if (gj.IsDead)
                    {
                        continue;
                    }
                    if (NearEnemyTower && GetDistance(gj.UnityTransform.position, NearEnemyTower.UnityTransform.position) + 3 < GetDistance(m_CharControl.Position, NearEnemyTower.UnityTransform.position))
                    {
                        return true;
                    }
                    if (Target && (GetDistance(gj.UnityTransform.position, Target.UnityTransform.position) + 2 < GetDistance(m_CharControl.Position, Target.UnityTransform.position)))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 計算與最近我軍塔的距離
    /// </summary>
    float GetNearFriendTowerDist(IController con)
    {
        // Returns -1 when the unit has no living, interactable friendly tower.
        IController nt = GetNearFriendTower(con);
        if (nt != null)
        {
            return GetDistance(con.UnityTransform.position, nt.UnityTransform.position);
        }
        return -1f;
    }

    IController GetNearFriendTower(IController con)
    {
        List<TrapController> TrapInRoom;
        // A null tower list, or a camp other than the two, yields no tower.
        if (con.Camp == CampType.PcCamp && TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers != null)
        {
            TrapInRoom = TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers;
        }
        else if (con.Camp == CampType.EnemyCamp && TELRIRELMainController.Instance.Dungeon.CurrentRoom.EnemyTowers != null)
        {
            TrapInRoom = TELRIRELMainController.Instance.Dungeon.CurrentRoom.EnemyTowers;
        }
        else
        {
            return null;
        }

        IController tower = null;
        float mindist = 999f;
        for (int i = 0; i < TrapInRoom.Count; i++)
        {

            if (TrapInRoom[i].IsDead)
            {
                continue;
            }

            // Non-interactable towers are skipped just like dead ones.
            if (!TrapInRoom[i].CanInterAct)
                continue;

            float thedist = GetDistance(con.UnityTransform.position, TrapInRoom[i].UnityTransform.position);

            if (thedist < mindist)
            {
                mindist = thedist;
                tower = TrapInRoom[i];
            }
        }
        return tower;
    }


    //计算与最近敌方塔的距离
    float GetNearEnemyTowerDist(IController con)
    {
        // Returns -1 when no enemy tower qualifies.
        IController nt = GetNearEnemyTower(con);
        if (nt != null)
        {
            return GetDistance(con.UnityTransform.position, nt.UnityTransform.position);
        }
        return -1f;
    }

    IController GetEnemyBase(IController con)
    {
        // Returns the first object in the DObjects list whose camp differs from the unit's, or
        // null.
        var AllDObjects = TELRIRELMainController.Instance.iCtrlManager.DObjects;
        for (int i = 0; i < AllDObjects.Count; i++)
        {
            if (AllDObjects[i].Camp != con.Camp)
            {
                return AllDObjects[i];
            }
        }
        return null;

    }
    /// <summary>
    /// Walks the living towers in order and takes each with a 25% chance, otherwise falls back to
    /// the enemy base. With two towers the odds are 0.25, 0.1875 and 0.5625.
    /// </summary>
    IController GetRandomKillMeTarget(IController con)
    {
        List<TrapController> TrapInRoom = null;
        if (con.Camp == CampType.PcCamp)
        {
            TrapInRoom = TELRIRELMainController.Instance.Dungeon.CurrentRoom.EnemyTowers;
        }
        else if (con.Camp == CampType.EnemyCamp)
        {
            TrapInRoom = TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers;
        }

        for (int i = 0; i < TrapInRoom.Count; i++)
        {

            if (TrapInRoom[i].IsDead) continue;
            if (UnityEngine.Random.value < .25f)
            {
                return TrapInRoom[i];
            }
        }

        return GetEnemyBase(con);
    }
    /// <summary>
    /// Mirrors GetNearFriendTower using the opposing camp's tower list, skipping dead and
    /// non-interactable towers.
    /// </summary>
    IController GetNearEnemyTower(IController con)
    {
        List<TrapController> TrapInRoom;

        if (con.Camp == CampType.PcCamp)
        {
            TrapInRoom = TELRIRELMainController.Instance.Dungeon.CurrentRoom.EnemyTowers;
        }
        else if (con.Camp == CampType.EnemyCamp)
        {
            TrapInRoom = TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers;
        }
        else
        {
            return null;
        }

        IController tower = null;
        float mindist = 999f;
        for (int i = 0; i < TrapInRoom.Count; i++)
        {

            if (TrapInRoom[i].IsDead)
            {
                continue;
            }

            if (!TrapInRoom[i].CanInterAct)
                continue;

            float thedist = GetDistance(con.UnityTransform.position, TrapInRoom[i].UnityTransform.position);

            if (thedist < mindist)
            {
                mindist = thedist;
                tower = TrapInRoom[i];
            }
        }
        return tower;
    }


    private RaycastHit hit;
    private Ray theRay;
    private Vector3 targetPos;
    private Vector3 castDir = Vector3.zero;
}
