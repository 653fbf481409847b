/*
 * Drives one NPC every frame. Update first checks the tutorial, death and pause, and advances the
 * AI timers while fighting. It then runs one of four things: the goblin escape routine, the
 * current AIBehavior, a follow routine for friends, or an idle loop that waits out a cooldown and
 * picks the next behavior. Behaviors come from the AI table entry given to Init, and one ends when
 * _StartCDTime or _DoNothing clears it. Movement goes through _FindPath, which plans a full A*
 * route and hands it out in short segments that Seek walks. Update relies on fields that Init
 * sets.
 */
using System.Collections.Generic;
using UnityEngine;
using Game;

public class NPCAI : iAI
{
    /// <summary>
    /// Orders candidate points by the horizontal distance between a and b. The comparison is
    /// reversed, so a farther pair sorts before a nearer one; _Escape uses this to rank escape
    /// points against the target.
    /// </summary>
    private class CompareDistance : System.IComparable
    {
        public CompareDistance(Vector3 a, Vector3 b)
        {
            this.a = a;
            this.b = b;
            var _d = (a - b);
            // Squared distance on the XZ plane only, so height is ignored. Example: a=(3,10,4) and
            // b=(0,0,0) give 9+16=25.
            sqrMagnitude = _d.x * _d.x + _d.z * _d.z;
        }

        public Vector3 a
        {
            get;
            private set;
        }

        public Vector3 b
        {
            get;
            private set;
        }

        public float sqrMagnitude
        {
            get;
            private set;
        }

        public int CompareTo(object obj)
        {
            // A null argument sorts before this instance, following the IComparable convention;
            // any other type throws.
            if (obj == null)
            {
                return 1;
            }

            CompareDistance otherd = obj as CompareDistance;
            if (otherd == null)
            {
                throw new System.ArgumentException("Object is not a test3");
            }

            // Negated so a larger squared distance compares as smaller: 25 against 9 returns -1
            // instead of 1.
            return sqrMagnitude.CompareTo(otherd.sqrMagnitude) * (-1);
        }
    }

    public override IController PrioritySceneObject { get; set; }

    [SerializeField]
    public override IController Target
    {
        // Lazy: a null backing field triggers GetTarget. Assigning null, as LockTarget, Reset and
        // _ChangeAIBehavior do, makes the next read choose a fresh target.
        get
        {
            if (_Target == null)
            {
                _Target = GetTarget();
            }

            return _Target;
        }
        set
        {
            _Target = value;
        }
    }

    //for debug vis
    public static void DrawList(List<Vector3> list)
    {
        foreach (Vector3 _v in list)
        {
            DrawPoint(_v, Color.green);
        }
    }

    //for debug vis
    private static void DrawPoint(Vector3 point, Color color)
    {
        // Draws a one-unit vertical line at the point that stays visible for one second.
        Debug.DrawLine(point, point + Vector3.up * 1, color, 1f);
    }

    public override IController Owner
    {
        get
        {
            return _pNpcController;
        }
    }

    const float ID_ARG = 5;
    /// <summary>
    /// Scaled seconds UpdateBehavior keeps trying to reach attack range before it abandons the
    /// behavior, except in Unlimited battles.
    /// </summary>
    const float wantDoActionBreakTime = 5;

    /// <summary>
    /// Animation speed multiplier. Every AI timer is scaled by it, so a slowed character also
    /// counts down and decides more slowly.
    /// </summary>
    private float _fSlowAnimation
    {
        get
        {
            return _pNpcController.CharAnimation.AnimationSpeed;
        }
    }

    private CharacterAttribute _pCharAttr;

    private BetterList<Vector3> m_ResList = new BetterList<Vector3>(16);//短路徑
    private BetterList<Vector3> tempLong = new BetterList<Vector3>(64);//完整路徑

    private float _fCDTime;//距離下一個action的時間(在可攻擊範圍內)
    private bool _bDoAction;//是否正在做Action(攻擊)
    private bool _bWait;//是否正在發呆
    private bool _bGoBack;//是否要輕功

    public override void SetPause(bool value)
    {
        _bPause = value;
    }

    private bool _bPause = false;

    /// <summary>
    /// Seconds spent in the FIGHTING state, scaled by animation speed; passed to
    /// AIBehavior.CheckCondition when choosing behaviors.
    /// </summary>
    private float _fAITime;

    private AI _pAI;

    private List<AIBehavior> behaviors = new List<AIBehavior>();

    private AIBehavior _pCurrentBehavior;

    private TELRIRELMainController _pMainController;

    private CharAnimation _pCharAmimation;

    private NPCController _pNpcController;

    private CameraLineMaker cameraLineMaker;

    /// <summary>
    /// Time since the last _FindPath. _MoveToTarget re-plans once this reaches pathFindTimerMax, so
    /// a moving target is re-pathed about every two scaled seconds.
    /// </summary>
    private float pathFindTimer = 0;
    private float pathFindTimerMax = 2;

    /// <summary>
    /// Destination for _MoveToTarget; callers set it before each move, and _StartCDTime sets it to
    /// a retreat point or the NPC's own position.
    /// </summary>
    Vector3 targetPos = Vector3.zero;

    #region 路徑相關
    private HUDMissionInfo pMissionInfo;

    /// <summary>
    /// Caches the CameraLineMaker on the MainCamera-tagged object. If no such object exists it
    /// returns null and searches again on the next call.
    /// </summary>
    private CameraLineMaker _GetCameraLineMaker()
    {
        if (cameraLineMaker == null)
        {
            GameObject obj = GameObject.FindGameObjectWithTag("MainCamera");
            if (obj == null)
            {
                return null;
            }

            cameraLineMaker = obj.GetComponent<CameraLineMaker>();
        }

        return cameraLineMaker;
    }

    /// <summary>
    /// Passes both path lists to AICommon.BlockHandle and sets stIdx to -1, which tells
    /// ResListSizeZero that no further segments remain.
    /// </summary>
    private void ClearAIList()
    {
        //清除路徑
        AICommon.BlockHandle(m_ResList);
        AICommon.BlockHandle(tempLong);
        
        //該點AI IDX
        stIdx = -1;
    }

    /// <summary>
    /// Index into tempLong that Pathfind.GetNextShortPath uses to hand out the next short segment;
    /// -1 means the full route is used up or absent.
    /// </summary>
    private int stIdx = -1;
    //對指定的目標產生路徑給我
    private void _FindPath(Vector3 inTarget_pos)
    {
        // Restart the re-plan timer so _MoveToTarget waits another full interval.
        pathFindTimer = 0;

        ClearAIList();

        Pathfind.AStarPathFind(_pNpcController, inTarget_pos,
            TELRIRELMainController.Instance.GridSystem,
            tempLong, m_ResList);

        // Segment extraction starts at the last index of the full route; GetNextShortPath updates
        // stIdx by reference on each call.
        stIdx = (tempLong.size - 1);

        Pathfind.GetNextShortPath(TELRIRELMainController.Instance.GridSystem, tempLong, m_ResList, ref stIdx);
    }

    /// <summary>
    /// Both are passed by reference to CheckEveryTimeCondition. The timer grows while fighting; the
    /// damage total grows with OnApplyDamage and shrinks with OnApplyCure.
    /// </summary>
    private float m_EveryTimeAITimer = 0.0f;
    private int m_iAdditiveDamage = 0;

    private Transform pAPControl;
    #endregion

    /// <summary>
    /// Finds the first transform named APControl among this object and its children, and caches it.
    /// When none exists, the search repeats on every access and null is returned, so range checks
    /// fall back to the NPC's own position.
    /// </summary>
    private Transform transformAP
    {
        get
        {
            if (pAPControl == null)
            {
                Transform[] t_array = gameObject.GetComponentsInChildren<Transform>();
                foreach (Transform t in t_array)
                {
                    if (t.name == "APControl")
                    {
                        pAPControl = t;
                        break;
                    }
                }
            }
            return pAPControl;
        }
    }

    public override float MoveSpeed
    {
        get
        {
            if (_pNpcController != null)
            {
                return _pNpcController.MoveSpeed;
            }
            // Before Init has found the controller, the speed reads as zero.
            return 0;
        }
    }

    public int AITime
    {
        get
        {
            // Truncates toward zero, so 2.9 seconds reads as 2; the setter drops any fraction
            // already accumulated.
            return (int)_fAITime;
        }
        set
        {
            _fAITime = (float)value;
        }
    }

    // Use this for initialization.
    public bool Init(int ai_id , bool is_friend)
    {
        // Component lookups run only on the first Init. A later call only reloads the AI data and
        // resets state.
        if (_pMainController == null)
        {
            // Reading transformAP fills its cached APControl lookup now rather than on the first
            // range check.
            Transform obj = transformAP;
            _pCharAmimation = GetComponent<CharAnimation>();
            _pNpcController = GetComponent<NPCController>();

            _pMainController = GameObject.FindGameObjectWithTag("main_control")
                .GetComponent<TELRIRELMainController>();
        }

        _pCharAttr = GetComponent<CharacterAttribute>();

        // An unknown id returns false before any state is reset, so the previous behaviors and
        // flags stay in place.
        if (!CommonData.Instance.mAITable.HasKey(ai_id))
        {
            DebugFight.Log("AI: Not Found AI! " + ai_id);
            return false;
        }
        _pAI = new AI(ai_id);

        // Behaviors keep table order, and GetCurrentBehavior returns the first whose condition
        // passes, so earlier entries take priority. Ids of zero or less, and ids missing from the
        // behavior table, are skipped.
        behaviors.Clear();

        foreach (var behavior_id in _pAI.m_vBehavior)
        {
            if (behavior_id <= 0)
            {
                continue;
            }

            if (!CommonData.Instance.mAIBehaviorTable.HasKey(behavior_id))
            {
                continue;
            }

            var behavior = new AIBehavior(behavior_id);
            behaviors.Add(behavior);
        }
        _fCDTime = 0.0f;
        _bDoAction = false;
        _bWait = false;
        _bGoBack = false;
        _bPause = false;
        _fAITime = 0.0f;
        targetPos = Vector3.zero;
        // Clearing Target makes the next read pick a fresh target.
        Target = null;
        _pNpcController.recoilDir = Vector3.zero;

        return true;
    }

    void OnDestroy()
    {
        behaviors.Clear();
        // Cancels any pending Invoke calls on this component before it is destroyed.
        CancelInvoke();

        MRelease.ClearAllObjectPoint(this);
    }

    void Start()
    {
        _pCurrentBehavior = null;
        // The result is not kept. In ARAM mode the call refreshes ARAMFirstTarget as a side
        // effect, and Target still fills lazily on its first read.
        GetTarget();
    }

    #region 6人AI
    /// <summary>
    /// 取得敵對方被標記為優先攻擊的對象
    /// </summary>
    /// <returns></returns>
    IController GetARAMFirstAttackTarget()
    {
        // Keep the cached target while it is alive and still marked; otherwise rescan.
        if (ARAMFirstTarget && !ARAMFirstTarget.IsDead && (ARAMFirstTarget as CharController).IsMarkedAttackFirst)
            return ARAMFirstTarget;

        ARAMFirstTarget = null;

        List<IController> TargetController = null;
        // PC-camp NPCs scan the enemy team; any other camp scans the PC team.
        if (_pNpcController.Camp == CampType.PcCamp)
            TargetController = TELRIRELMainController.Instance.iCtrlManager.EnemyTeam;
        else
            TargetController = TELRIRELMainController.Instance.iCtrlManager.PCTeam;

        for (int n = 0; n < TargetController.Count; ++n)
        {
            if (TargetController[n].IsDead)
                continue;

            // Takes the first living, marked opponent closer than 10 units in full 3D distance, in
            // team-list order rather than nearest first.
            if ((TargetController[n] as CharController).IsMarkedAttackFirst &&
                Vector3.Distance(_pNpcController.UnityTransform.position, TargetController[n].UnityTransform.position) < 10)
            {
                ARAMFirstTarget = TargetController[n];
                return ARAMFirstTarget;
            }
        }

        return null;
    }

    /// <summary>
    /// 取得目標
    /// </summary>
    /// <returns></returns>
    IController GetTarget()
    {
        // Outside ARAM mode, picks the nearest target from the GetGroupByCamp group within a
        // 999-unit radius. In ARAM mode a marked priority target wins, then the same nearest
        // search. Either way the main PC is the fallback, so the result is null only if MainPC is.
        IController ret = null;
        if (TELRIRELMainController.Instance.IsARAMmode == false)
        {
            List<IController> controllers = TELRIRELMainController.Instance.iCtrlManager.GetGroupByCamp(this._pNpcController.Camp, false);
            ret = TELRIRELMainController.Instance.SelectNearestTarget(_pNpcController, _pNpcController.Position, false, controllers, 999.0f, true, false, false, false);
        }
        else
        {
            IController firstTarget = GetARAMFirstAttackTarget();
            if (firstTarget == null)
            {
                List<IController> controllers = TELRIRELMainController.Instance.iCtrlManager.GetGroupByCamp(this._pNpcController.Camp, false);
                firstTarget = TELRIRELMainController.Instance.SelectNearestTarget(_pNpcController, _pNpcController.Position, false, controllers, 999.0f, true, false, false, false);
            }
            if (firstTarget != null)
            {
                return firstTarget;
            }
        }

        if (ret == null)
        {
            ret = _pMainController.MainPC;
        }

        return ret;
    }
    #endregion

    #region GOBLIN TREASURE AI

    /// <summary>
    /// 哥布寶藏AI
    /// </summary>
    enum EEscapeState
    {
        None,
        Escape,
        Seek
    };

    enum ERandomType
    {
        insideUnitSphere,
        onUnitSphere
    };

    /// <summary>
    /// Escape points are sampled this far from the NPC. In state None the NPC stops when the target
    /// is beyond waitDistance and starts fleeing within escapeDistance; between 5 and 6 units
    /// neither happens.
    /// </summary>
    float escapeRadius = 8;
    float waitDistance = 6;
    float escapeDistance = 5;

    EEscapeState eEscapeState = EEscapeState.None;

    /// <summary>
    /// Runs every frame in place of behaviors while this NPC's AI id matches IntoGoblinAI. Escape
    /// plans one route and falls through to Seek in the same frame. When the route is walked, a
    /// target still within waitDistance triggers another escape; otherwise the state returns to
    /// None.
    /// </summary>
    void Escape()
    {
        switch (eEscapeState)
        {
            case EEscapeState.None:
                _pNpcController.PrepareGoblinTreasure();
                if (Vector3.Distance(_pNpcController.Position, Target.Position) > waitDistance)
                {
                    _pNpcController.DoStopMove();
                }
                else if (Vector3.Distance(_pNpcController.Position, Target.Position) < escapeDistance)
                {
                    eEscapeState = EEscapeState.Escape;
                }
                break;
            case EEscapeState.Escape:
            case EEscapeState.Seek:
                if (eEscapeState == EEscapeState.Escape)
                {
                    _pNpcController.MakeGoblinTreasure();
                    _Escape();
                    eEscapeState = EEscapeState.Seek;
                }
                bool isFinished = Seek();
                if (isFinished)
                {
                    if (Vector3.Distance(_pNpcController.Position, Target.Position) < waitDistance)
                    {
                        eEscapeState = EEscapeState.Escape;
                    }
                    else
                    {
                        eEscapeState = EEscapeState.None;
                    }
                }
                break;

        }
    }

    void _Escape()
    {
        // Samples 36 points, one every 10 degrees around the NPC's facing at escapeRadius. It
        // keeps only points on a cell in the NPC's own zone with all edges clear, snaps each to
        // its cell centre, and ranks them by horizontal distance to the target.
        BinaryHeap<CompareDistance> random = new BinaryHeap<CompareDistance>();

        for (int i = 0; i < 360 / 10; i++)
        {
            var p = _pNpcController.Position + Quaternion.AngleAxis(i * 10, Vector3.up) * _pNpcController.Face * escapeRadius;
            var grid = TELRIRELMainController.Instance.GridSystem.GetGrid(p);
            if (grid == null || _pNpcController.grid.zone != grid.zone ||
                !grid.AllEdgeClear)
                continue;
            p = grid.Bound.center;

            random.addNode(new CompareDistance(p, Target.Position));
        }
        // A null root means no point was accepted, and the old path is kept; otherwise the NPC
        // paths to the popped point.
        CompareDistance toGo = random.popRoot();
        if (toGo == null)
        {
            Debug.Log("Cant find a point to Escape .");
            return;
        }
        _FindPath(toGo.a);
    }
    #endregion

    void Update()
    {
        // In the tutorial, the AI also freezes whenever the UI buttons are disabled.
        if (TELRIRELMainController.Instance.IsTutorial)
        {
            //電影模式先return 
            if (TELRIRELMainController.Instance.TutorialState.IsMovieScreen ||
                !TELRIRELMainController.Instance.GameUI.buttonManager.IsEnableAllButton)
                return;
        }

        if (_pNpcController.grid == null)
        {
            DebugFight.LogError(name + "'s grid is null");
            return;
        }

        if (_pNpcController.IsDead)
        {
            return;
        }
        // Timers advance only in the FIGHTING state, and before the pause check, so a paused NPC
        // still accumulates AI time and every-time timer.
        if (_pMainController != null && _pMainController.State == TELRIRELMainController.GameState.FIGHTING)
        {
            _fAITime += Time.deltaTime * _fSlowAnimation;

            m_EveryTimeAITimer += Time.deltaTime * _fSlowAnimation;
        }

        // Pausing stops movement each frame but leaves behavior and cooldown state untouched.
        if (_bPause)
        {
            _pNpcController.DoStopMove();
            return;
        }

        if (TELRIRELMainController.Instance.IntoGoblinAI == _pAI.m_iAIID)
        {
            Escape();
            return;
        }

        // A running behavior takes priority. Without one, friends follow the main PC and all
        // others wait out their cooldown and pick the next behavior in UpdateEncircle.
        if (_pCurrentBehavior != null)
        {
            UpdateBehavior();
        }
        else if (_pNpcController.eICtrlType == EICtrlType.Friend)
        {
            UpdateFollow();
        }
        else
        {
            UpdateEncircle();
        }

    }

    private IController _Target = null;
    private IController ARAMFirstTarget = null;


    private void UpdateBehavior()
    {
        // With no target, the behavior ends and a cooldown starts.
        if (!Target)
        {
            _StartCDTime();
            return;
        }

        // While a skill animation allows movement during its events, the NPC slides along its
        // facing instead of re-evaluating range.
        if (_bDoAction && _pCharAmimation.IsDoAction && _pCharAmimation.IsPlayingSkill && _pCharAmimation.CanHoldEventMove)
        {
            UpdateMoveForward(_pNpcController.UnityTransform.forward);
            return;
        }

        IController ictrl = Target;
        // A world position on the target, not a direction.
        Vector3 toTarget = ictrl.FindTargetPosition(_pNpcController);

        // 在可攻擊範圍內
        if (!_bDoAction)
        {
            // 解決Summon受動畫事件讚移卡主的情形
            if (_pCharAmimation.IsPlayingHit)
                return;

            // Gives up after more than five scaled seconds of failing to reach attack range: the
            // counter resets and a cooldown starts. In Unlimited battles the NPC keeps chasing.
            if (wantDoActionContinueTime > wantDoActionBreakTime && TELRIRELMainController.Instance.eBattleType != global::Game.BattleType.Unlimited)
            {
                wantDoActionContinueTime = 0;
                _StartCDTime();
                return;
            }
            wantDoActionContinueTime += Time.deltaTime*_fSlowAnimation;

            // Horizontal offset from the APControl point, or from the NPC itself, to the target.
            // It is compared squared against the attack range: offset (3,0,4) gives 25, which is
            // in range for a range of 5 or more.
            Vector3 targetDistance = _ComputerTargetDistance(toTarget);

            Vector3 targetDir = toTarget - _pNpcController.UnityTransform.position;
            targetDir.y = 0;
            //位在技能攻擊範圍內
            if (targetDistance.sqrMagnitude <= _pCurrentBehavior.m_fAttackRangeParam * _pCurrentBehavior.m_fAttackRangeParam ||
                    !_pNpcController.ForceEnableMove)
            {
                //不在面朝方向內 則強制修正面朝方向(在動畫不能轉向時修正9/12)
                if (Vector3.Angle(targetDir, _pNpcController.UnityTransform.forward) > 45 &&
                    _pNpcController.ForceEnableFace)
                {
                    // Facing more than 45 degrees away while turning is allowed: turn this frame
                    // and retry next frame without committing.
                    _pNpcController.LookTarget(toTarget - _pNpcController.UnityTransform.position);
                    return;
                }

                // Once committed, _bDoAction routes later frames to the follow-through branch.
                // That branch keeps facing the target until the animation ends, then starts the
                // cooldown.
                _bDoAction = true;
                wantDoActionContinueTime = 0.0f;
                _pNpcController.LookTarget(toTarget - _pNpcController.UnityTransform.position);
                _pNpcController.DoStopMove();

                // Friends never act when their target is the main PC. Nothing starts here, and the
                // next frame's follow-through branch ends the behavior.
                if (_pNpcController.eICtrlType == EICtrlType.Friend)
                {
                    if (Target!= _pMainController.MainPC)
                    {
                        if (_pCurrentBehavior.m_iSkillID == 0)
                        {
                            _DoNothing();
                        }
                        else
                        {
                            _pNpcController.DoAttack();
                        }
                    }
                }
                else
                {
                    // A target in the NPC's own camp is treated as a do-nothing behavior.
                    if (_Target.Camp == _pNpcController.Camp)//不可打自己人
                    {
                        _DoNothing();
                        return;
                    }

                    // Skill id 0 recoils away from the target, 1 is a basic attack, and 2 to 4 map
                    // to skill slots 1 to 3. Any other id triggers nothing, so the follow-through
                    // branch ends the behavior on the next frame.
                    switch (_pCurrentBehavior.m_iSkillID)
                    {
                        case 0:
                            // The recoil direction points from the target toward the NPC.
                            _pNpcController.DoRecoil(_pNpcController.UnityTransform.position - toTarget);
                            if (_pCharAmimation && !_pCharAmimation.IsRecoil) //11/6 新手教學修正bug
                                _DoNothing();
                            break;
                        case 1:
                            _pNpcController.DoAttack();
                            break;
                        case 2:
                        case 3:
                        case 4:
                            _pNpcController.DoSkill(_pCurrentBehavior.m_iSkillID - 1);
                            break;
                    }
                }

            }
            else
            {
                // Trap targets are approached through a random grid cell the trap supplies. If
                // none is returned, the NPC heads for the trap's target position instead.
                if (ictrl.eICtrlType == EICtrlType.CanBeAttackTrap)
                {
                    Grid grid = ictrl.GetPathFindRandomGrid(_pNpcController.grid);
                    if (grid == null)
                    {
                        targetPos = ictrl.FindTargetPosition(_pNpcController);
                        _MoveToTarget(true);
                    }
                    else
                    {
                        targetPos = grid.Bound.center;
                        _MoveToTarget(false);
                    }
                }
                else
                {
                    targetPos = ictrl.FindTargetPosition(_pNpcController);
                    _MoveToTarget(true);
                }
            }
        }
        else
        {
            // Recoil behaviors keep facing the target while the recoil plays; others keep facing
            // while an attack or skill plays. Once the animation stops, the cooldown starts.
            if (_pCurrentBehavior.m_iSkillID == 0)
            {
                if (_pCharAmimation.IsRecoil)
                {
                    _pNpcController.LookTarget(toTarget - _pNpcController.UnityTransform.position);
                }
                else
                {
                    _StartCDTime();
                }
            }
            else if (_pCharAmimation.IsPlayingAttack || _pCharAmimation.IsPlayingSkill)
            {
                _pNpcController.LookTarget(toTarget - _pNpcController.UnityTransform.position);
            }
            else
            {
                _StartCDTime();
            }
        }
    }

    void UpdateMoveForward(Vector3 dir)
    {
        // Beyond HoldEventMoveFollowRange the slide steers toward the target; within it the NPC
        // keeps the given direction.
        Vector3 toTarget = Target.FindTargetPosition(_pNpcController) - _pNpcController.UnityTransform.position;
        if (toTarget.sqrMagnitude > _pCharAmimation.HoldEventMoveFollowRange * _pCharAmimation.HoldEventMoveFollowRange)
        {
            _pNpcController.LookTarget(toTarget);
            dir = toTarget;
        }
        else
        {
            _pNpcController.LookTarget(dir);
        }

        // Sets a per-frame displacement: MotionMoveSpeed 4 at 0.02 seconds per frame gives a
        // vector of length 0.08.
        SetAIDirectionVec(dir.normalized * _pNpcController.MotionMoveSpeed * Time.deltaTime);
    }

    void UpdateFollow()
    {
        // Follows the main PC until within one unit, re-pathing through _MoveToTarget. The
        // cooldown keeps ticking, but nothing here reads it.
        if ((_pMainController.MainPC.UnityTransform.position - _pNpcController.UnityTransform.position).magnitude > 1)
        {
            targetPos = _pMainController.MainPC.UnityTransform.position;
            _MoveToTarget(false);
        }
        else
        {
            _pNpcController.DoStopMove();
        }
        _fCDTime -= Time.deltaTime * _fSlowAnimation;
    }


    //繞路
    private float wantDoActionContinueTime = 0;
    void UpdateEncircle()
    {
        _fCDTime -= Time.deltaTime * _fSlowAnimation;

        // When the cooldown runs out after _DoNothing, one more cooldown passes before a new
        // behavior is picked. _DoNothing sets the behavior's m_fCDTime; with the behavior then
        // null, _StartCDTime adds 1 second before _ChangeAIBehavior runs.
        if (_fCDTime < 0.0f)
        {
            if (_bWait)
            {
                //發呆完換下一波
                _bWait = false;
                _StartCDTime();
            }
            else
            {
                _ChangeAIBehavior(false);
            }
        }
        else if (_bGoBack)
        {
            // A retreat set by _StartCDTime walks to targetPos until the whole path is done.
            // _MoveToTarget returns false while the NPC cannot move, so the retreat resumes later.
            bool is_compelete = _MoveToTarget(false);
            if (is_compelete)
            {
                _bGoBack = false;
            }
        }
        else
        {
            // Otherwise stand still and keep facing the target during the cooldown.
            _pNpcController.DoStopMove();

            if (Target)
            {
                _pNpcController.LookTarget(Target.FindTargetPosition(_pNpcController) - _pNpcController.UnityTransform.position);
            }
        }
    }
    
    /// <summary>
    /// Returns true when nothing is left to walk: the current segment is empty, and either no index
    /// remains or GetNextShortPath could not load another segment. After a successful refill,
    /// m_ResList holds the next segment and the result is false.
    /// </summary>
    bool ResListSizeZero()
    {
        if (m_ResList.size == 0)
        {
            //我可以耍廢了
            if (stIdx < 0)
                return true;

            //目標太遠了沒路徑
            if (!Pathfind.GetNextShortPath(TELRIRELMainController.Instance.GridSystem, tempLong, m_ResList, ref stIdx))
                return true;
        }
        return false;
    }

    /// <summary>
    /// 前進下一個貼片，回傳是否走完全程
    /// </summary>
    /// <returns></returns>
    bool Seek()
    {
        // Steps along the current segment, then refills from the full route. The result is true
        // only when both are used up, which is also the case when no route was found.
        AICommon.Seek(m_ResList, (CharController)_pNpcController, TELRIRELMainController.Instance.GridSystem);

        ResListSizeZero();

        return m_ResList.size == 0;
    }

    //走到目標
    private void __MoveToTarget(bool random, ERandomType eRandomType)
    {
        //NPC destination
        Vector3 _vec = targetPos;
        // Plans a fresh route to whatever targetPos holds, so callers set it first.
        _FindPath(_vec);
    }

    /// <summary>
    /// 當到達目標同時回傳是否完全走完全程
    /// </summary>
    /// <param name="random"></param>
    /// <returns></returns>
    bool _MoveToTarget(bool random)
    {
        // The re-plan timer advances even when the early returns below fire, so the first call
        // after an interruption may re-plan at once.
        pathFindTimer += Time.deltaTime * _fSlowAnimation;

        // Dead, immobile or attacking NPCs report not finished, so callers such as the retreat in
        // UpdateEncircle keep waiting.
        if (_pNpcController.IsDead)
        {
            return false;
        }

        if (!_pNpcController.EnabledMove)
            return false;

        if (_pCharAmimation.IsDoAction)
        {
            return false;    //在做攻击
        }

        // Re-plan every pathFindTimerMax scaled seconds, or whenever the current segment is empty.
        // An empty segment after a finished route therefore starts a new route to the same
        // targetPos.
        if (pathFindTimer >= pathFindTimerMax)
        {
            __MoveToTarget(random, ERandomType.onUnitSphere);
        }
        else if (m_ResList.size == 0)
        {
            __MoveToTarget(random, ERandomType.insideUnitSphere);
        }

        return Seek();
    }
    /// <summary>
    /// 什麼都不做，跟無反應
    /// </summary>
    void _DoNothing()
    {
        // _bWait makes UpdateEncircle spend this cooldown and then one more before choosing again.
        _bWait = true;
        _fCDTime = _pCurrentBehavior.m_fCDTime;

        _pCurrentBehavior = null;    //強制切換至下一個Behavior
        _pNpcController.DoStopMove();
    }
    /// <summary>
    /// preset ai workflow
    /// </summary>
    void _StartCDTime()
    {

        // Ends the current behavior. It clears the action flag, takes the cooldown from the
        // behavior (1 second when there is none), stops movement, and decides whether an enemy
        // retreats before the next behavior.
        _bDoAction = false;
        if (_pCurrentBehavior != null)
        {
            _fCDTime = _pCurrentBehavior.m_fCDTime;
        }
        else
        {
            _fCDTime = 1.0f;
        }
        _pNpcController.DoStopMove();

        // lost target
        if (Target == null)
        {
            GetTarget();
        }

        // Only enemy-camp NPCs with both a behavior and a target plan a retreat or step; others
        // just wait out the cooldown.
        if (_pNpcController.Camp == CampType.EnemyCamp && _pCurrentBehavior != null && Target != null)
        {
            IController ictrl = Target;
            Vector3 toTarget = ictrl.FindTargetPosition(_pNpcController);

            Vector3 targetDir = toTarget - _pNpcController.UnityTransform.position;
            targetDir.y = 0;
            // Retreats with probability m_iGoBackRate percent: a rate of 30 passes when the roll
            // times 100 is at most 30. It always retreats when the target is within one unit
            // horizontally.
            if (_pCurrentBehavior.m_iGoBackRate >= UnityEngine.Random.value * 100 ||
                targetDir.sqrMagnitude < 1)//再離太近也要撤離
            {
                _bGoBack = true;

                // 撤離是以目標為圓心，將朝向目標的向量旋轉45度後取反向量乘上撤離距離，再加上目標座標。
                {
                    float t_fAngle = 45.0f;
                    // The side of the 45-degree turn is chosen at random each time.
                    if (Random.Range(-1.0f, 1.0f) < 0)
                    {
                        t_fAngle = -45;
                    }
                
                    //旋轉45度
                    targetDir = Quaternion.AngleAxis(t_fAngle, Vector3.up) * targetDir;
                
                    // Example: NPC at the origin, target at (0,0,4), angle 45. The rotated vector
                    // is about (2.83,0,2.83); with m_fGoBack 6, the point is that vector times
                    // -1.5 plus (0,0,4), about (-4.24,0,-0.24), which lies 6 units from the
                    // target.
                    targetPos = targetDir * ((-_pCurrentBehavior.m_fGoBack) / targetDir.magnitude) + toTarget;
                }
                
            }
            else //往前一步
            {
                _bGoBack = false;
                // No retreat: targetPos is the NPC's own position.
                targetPos = gameObject.transform.position;
            }
        }

        // Clearing the behavior hands control back to UpdateFollow or UpdateEncircle on the next
        // frame.
        _pCurrentBehavior = null;


        // 清除原本資料，避免管理頭痛。
        ClearAIList();
    }

    /// <summary>
    /// Scans behaviors in order and returns the first that passes, or null. Every-time behaviors
    /// test accumulated damage against max HP and the every-time timer, both by reference so the
    /// check can change them. Others test HP percent, horizontal distance to Target, the first-call
    /// flag and AI time.
    /// </summary>
    private AIBehavior GetCurrentBehavior(bool is_first)
    {
        for (int i = 0; i < behaviors.Count; ++i)
        {
            if (behaviors[i].IsEveryTime)
            {
                bool is_compare = false;
                if (behaviors[i].CheckEveryTimeCondition(ref m_iAdditiveDamage, _pCharAttr.MaxHP, ref m_EveryTimeAITimer, ref is_compare))
                {
                    return behaviors[i];
                }
            }
            else
            {
                // Reading Target here selects a new target when _ChangeAIBehavior has just cleared
                // it.
                float tempMag = MathFormula.Magnitude2D(Target.Position, _pNpcController.Position);
                if (behaviors[i].CheckCondition(_ComputerHPRate(), tempMag, is_first, _fAITime))
                {
                    return behaviors[i];
                }
            }
        }

        return null;
    }

    void _ChangeAIBehavior(bool is_first)
    {
        // Cleared first so GetCurrentBehavior measures distance to a freshly chosen target.
        // LockTarget clears it again, so the next read selects once more.
        Target = null;
        _pCurrentBehavior = GetCurrentBehavior(is_first);

        if (_pCurrentBehavior != null)
        {
            LockTarget();
            _fCDTime = _pCurrentBehavior.m_fCDTime;

            switch (_pNpcController.eICtrlType)
            {
                case EICtrlType.Friend:
                    // A friend whose target is the main PC starts with _bDoAction set, so
                    // UpdateBehavior skips the attack and ends the behavior.
                    if (Target == _pMainController.MainPC)
                    {
                        _bDoAction = true;
                    }
                    else
                    {
                        _bDoAction = false;
                    }
                    break;
                default:
                    _bDoAction = false;
                    break;
            }

            //3 v 3
            if (TELRIRELMainController.Instance.IsARAMmode)
            {
                // In ARAM rooms with player towers, the first tower's trigger-box x extent caps
                // the attack range. The cap is written into the AIBehavior object held in
                // behaviors, so it persists for later selections.
                if (TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers.Count > 0)
                {
                    //取砲台範圍當下一個行為的攻擊距離上限
                    foreach (var t in TELRIRELMainController.Instance.Dungeon.CurrentRoom.PlayerTowers)
                    {
                        var n = t.triggerBox.extents.x;
                        if (_pCurrentBehavior.m_fAttackRangeParam > n)
                        {
                            _pCurrentBehavior.m_fAttackRangeParam = n;
                        }
                        break;
                    }
                }
                else //近戰職業兄攻擊距離要多一點
                {
                    // Without towers, characters whose CharAnimation reports no HasFlyItem get a
                    // fixed 1.5-unit range.
                    if (!_pNpcController.CharAnimation.HasFlyItem)
                    {
                        _pCurrentBehavior.m_fAttackRangeParam = 1.5f;
                    }
                }
            }
        }
        else
        {
            // No behavior matched: try again after 2 seconds, without the extra wait.
            _fCDTime = 2.0f;
            _bWait = false;
            _bDoAction = false;
        }

    }

    private int _ComputerHPRate()
    {
        // Integer percent, truncated: HP 37 of 120 gives 30.83, returned as 30.
        return (int)((float)_pCharAttr.HP / (float)_pCharAttr.MaxHP * 100);
    }

    /// <summary>
    /// Full 3D offset from the APControl point, or the NPC, to the target; zero when there is no
    /// target.
    /// </summary>
    private Vector3 _ComputerTargetDistance()
    {
        Vector3 result = Vector3.zero;
        if (Target)
        {
            Vector3 apTowerVec = _pNpcController.UnityTransform.position;
            if (transformAP)
            {
                apTowerVec = transformAP.position;
            }

            result = Target.FindTargetPosition(_pNpcController) - apTowerVec;
        }
        return result;
    }
    /// <summary>
    /// Same as above for a given position, but with height removed so range checks are horizontal.
    /// </summary>
    private Vector3 _ComputerTargetDistance(Vector3 targetPosition)
    {
        Vector3 result = Vector3.zero;
        if (Target)
        {
            Vector3 apTowerVec = _pNpcController.UnityTransform.position;
            if (transformAP)
            {
                apTowerVec = transformAP.position;
            }

            result = targetPosition - apTowerVec;
            result.y = 0;
        }
        return result;
    }

    /// <summary>
    /// 锁定目标
    /// </summary>
    void LockTarget()
    {
        // Only clears the target; the next read of Target selects one through GetTarget.
        Target = null;
    }

    void _ShowMessage(string sMsg)
    {
        // Empty messages are ignored. The HUD_MissionInfo object is looked up by name until found,
        // then cached.
        if (!string.IsNullOrEmpty(sMsg))
        {
            if (pMissionInfo == null)
            {
                GameObject pgo = GameObject.Find("HUD_MissionInfo");
                if (pgo != null)
                {
                    pMissionInfo = pgo.GetComponent<HUDMissionInfo>();
                }
            }
            if (pMissionInfo != null)
            {
                pMissionInfo.ShowMission(sMsg, 2.5f, 0, false);
            }
        }
    }

    #region IA事件

    /// <summary>
    /// 受到傷害事件(相加計算)
    /// </summary>
    /// <param name="damage"></param>
    private void OnApplyDamage(int damage)
    {
        // Running damage total that every-time behavior checks consume.
        m_iAdditiveDamage += damage;
    }

    /// <summary>
    /// 受到治療事件(相減計算)
    /// </summary>
    /// <param name="cure_point"></param>
    private void OnApplyCure(int cure_point)
    {
        // Healing lowers the total but never below zero: 50 damage then 80 healing leaves 0, not
        // -30.
        m_iAdditiveDamage -= cure_point;
        if (m_iAdditiveDamage < 0)
        {
            m_iAdditiveDamage = 0;
        }
    }

    #endregion

    /// <summary>
    /// Only clears Target; behavior, cooldown and path state are kept.
    /// </summary>
    public override void Reset()
    {
        Target = null;
    }

    public override void Focus(Vector3 target)
    {
        _pNpcController.LookTarget(target);
    }

    /// <summary>
    /// Every block type is handled the same way, through ClearAIList.
    /// </summary>
    public override void BlockHandle(iAI.BlockHandleType type)
    {
        ClearAIList();
    }

    public override void SetAIDirectionVec(Vector3 dirVec)
    {
        // Passes the per-frame movement vector to the controller.
        _pNpcController.AI_DirectionVector = dirVec;
    }

}
