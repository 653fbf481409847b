/*
 * Runs one player-side hero in battle. Each frame, Update reads joystick input for the main PC
 * outside PVP modes, picks run, Move02 or wait clips, picks up treasure and scans for chests. On
 * death it plays the dead clip and, through Invoke, runs KillMySelf, which removes the hero and
 * calls Scene3D's ChangePC. Attack presses are queued as MotionTask entries in m_StoredMotion and
 * released by _DoStoredMotion, either at once or on the animation's next-motion event, while
 * m_AttackLoop counts the combo stage until _ResetMotion clears it. Skills spend MP, HP, arrows or
 * the UC gauge; ChargingUC refills that gauge, multiplied while the plus-buff timer runs. PCIn,
 * PCIn2 and PCOut swap heroes through coroutines locked by IsChangingPC, and the nested
 * ARAM_Kill_Info struct turns kills into HUD messages and announcer sounds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PCController : CharController
{
    public const float Move2Condition = 0.16f;
    public const float C_ReviveWaitTime = 5f;
    /// <summary>
    /// Multiplies the base MoveSpeed while the Move02 clip plays: a base of 4 becomes 5.2.
    /// </summary>
    public const float move2SpeedRate = 1.3f;
    [HideInInspector]
    public const float UnselectChestDistance = 4f;

    /// <summary>
    /// Seconds of unbroken move animation that CanUseMove2 needs before Move02 may play.
    /// </summary>
    public const float triggerMove2Time = 0.5f;

    [SerializeField]
    private ControlableCharacter control;

    #region [ 翃膀 ]
    /// <summary>
    /// Each wing renderer's original castShadows flag, at the same index as in
    /// wingRenderable.renderers, so the two must stay in step.
    /// </summary>
    private bool[] wingCastShadows;
    /// <summary>
    /// Stays null when MakeWingData got no wing; GetRef, CanCastShadows callers and
    /// SetLiftTimeMaterials check for that.
    /// </summary>
    public Renderable wingRenderable;
    /// <summary>
    /// Any non-null value takes movement input away in CanUpdateControlMovement.
    /// </summary>
    public CharElevatorAI charElevatorAI;
    /// <summary>
    /// A struct held by value; calling methods through this field changes the field itself, while a
    /// copy in a local would not write back.
    /// </summary>
    public ARAM_Kill_Info killInfo;
    public void MakeWingData(GameObject wing)
    {
        MakeWingData(wing, ref wingRenderable, ref wingCastShadows, CharAnimation);
    }
    /// <summary>
    /// Static so the same wing data can be built outside a PCController; results come back through
    /// the ref parameters, and a null wing leaves them unchanged.
    /// </summary>
    public static void MakeWingData(GameObject wing, ref Renderable wingRenderable, ref bool[] wingCastShadows, CharAnimation CharAnimation)
    {
        if (wing == null)
        {
            return;
        }

        wingRenderable = new Renderable();
        wingRenderable.FindRenderers(wing, false, false, false);
        // Snapshot taken before any shadow change, so ResetCastShadow can keep wings that started
        // without shadows from being switched on.
        wingCastShadows = new bool[wingRenderable.renderers.Count];

        for (int i = wingRenderable.renderers.Count - 1; i >= 0; --i)
        {
            wingCastShadows[i] = wingRenderable.renderers[i].castShadows;
        }

        if (CharAnimation != null)
        {
            CharAnimation.SetWingAnimation(wing.GetComponentsInChildren<Animation>());
        }
    }

    /// <summary>
    /// Moves every wing renderer to the tail of the body renderer list (List.Remove then Add, which
    /// appends even if the renderer was absent), then rebuilds liftTimeNames from the new order so
    /// names and renderers line up. GetRef calls it only when a wing exists.
    /// </summary>
    private void ResortRenderableForWing()
    {
        var renderers = renderable.renderers;
        var wingRenderers = wingRenderable.renderers;
        for (int i = 0, count = wingRenderers.Count; i < count; ++i)
        {
            renderers.Remove(wingRenderers[i]);
            renderers.Add(wingRenderers[i]);
        }

        var liftTimeNames = renderable.liftTimeNames;
        liftTimeNames.Clear();
        Renderable.SetRendererNames(renderers, liftTimeNames);
    }

    /// <summary>
    /// Returns the saved flag for a wing renderer; any renderer that is not part of the wing gives
    /// true and follows castShadow alone.
    /// </summary>
    private bool CanCastShadows(Renderer renderer)
    {
        for (int i = wingRenderable.renderers.Count - 1; i >= 0; --i)
        {
            if (renderer == wingRenderable.renderers[i])
            {
                return wingCastShadows[i];
            }
        }
        return true;
    }

    #endregion

    public override void SetLiftTimeMaterials(string key)
    {
        // The body renderable gets the key and the wing renderable together; the wing is then
        // called with null for both arguments.
        renderable.SetLiftTimeMaterials(key, wingRenderable);
        if (wingRenderable != null)
        {
            wingRenderable.SetLiftTimeMaterials(null, null);
        }
    }

    public override bool TryGetScore(FightingBehavior.ARAM aram, IController acter, out int score)
    {
        // Every PC is scored from the ARAM table with the PC type and 0 as the second argument,
        // whatever the acter is.
        return aram.TryGetScore(ArenaScoreTable.EType.PC, 0, acter, out score);
    }

    public override bool CanUseSkill
    {
        // Besides the base rule, the current skill must be off cooldown and affordable in skill
        // points, arrows and HP; these checks depend on CurrentSkillID, which DoSkill sets before
        // reading this property.
        get { return base.CanUseSkill && !IsCurrenSkillIDCoolDowning && IsSkillPointEnough && IsArrowEnough && IsHpEnough; }
    }

    public void ARAM_AddKill(PCController other)
    {
        // Forwards to killInfo, which must have been built with its constructor, since its lists
        // and UI reference are null otherwise.
        killInfo.AddKill(other);
    }

    public void ARAM_Dead()
    {
        killInfo.Dead();
    }

    public void ARAM_ShowDestroyTowerInfo()
    {
        killInfo.ShowDestroyTowerInfo();
    }

    #region [ 以下是技能相關，屬性，function ]

    private UltraCombo _UltraComboData;
    /// <summary>
    /// Fetched from Scene3D on first use and reused after; a null result is fetched again on the
    /// next access.
    /// </summary>
    private UltraCombo UltraComboData
    {
        get
        {
            if (_UltraComboData == null)
            {
                _UltraComboData = Scene3D.Scene3DInstance.GetUltraComboData();
            }
            return _UltraComboData;
        }
    }

    /// <summary>
    /// Cached in _Init; while it is null, CanUseMove2 stays false.
    /// </summary>
    private EasyJoystickAdapter _pJoystick;

    /// <summary>
    /// Speed used for the last joystick step; set to 0 in UpdateControlMovement when the stick is
    /// idle.
    /// </summary>
    private float _fMoveSpeed;
    /// <summary>
    /// UC tier: 0 after _Init, raised by one each time skill 3 empties the gauge, and used to look
    /// up the next MaxUC.
    /// </summary>
    private int UltraComboLevelIndex;
    private HitFlash hitFlash;
    public int aramDeadCount;

    /// <summary>
    /// Combo stage added to the chain's first attack ID in _DoStoredMotion; runs 0 to 4 and returns
    /// to 0 through _ResetMotion.
    /// </summary>
    public int m_AttackLoop;
    public AnimationHandler.AnimationID PlayingMotion;
    /// <summary>
    /// Last attack ID _DoStoredMotion asked for, set even when PlayAttack refused it.
    /// </summary>
    public AnimationHandler.AnimationID StoreMotionNow = AnimationHandler.AnimationID.NONE;
    /// <summary>
    /// Start of the attack chain, chosen again on each stored attack: ATTACK_06 while
    /// Influence.IsChangeAtkActived, else ATTACK_01.
    /// </summary>
    private AnimationHandler.AnimationID NormalAttackStartAnimationID = AnimationHandler.AnimationID.ATTACK_01;

    public override int GetAttackLoop
    {
        get
        {
            return m_AttackLoop;
        }
    }

    public int GetStoredMotionCount { get { return m_StoredMotion.Count; } }

    /// <summary>
    /// With mTreasureExtend at (1.5, 0, 0) this is 1.5.
    /// </summary>
    public float GetTreasurePickRange { get { return mTreasureExtend.magnitude; } }

    /// <summary>
    /// With TeamIndex this picks the hero's HUD slot; PCTeamIndex folds both into one index.
    /// </summary>
    public TeamType teamType;
    public int TeamIndex;

    public enum TeamType
    {
        Player = 0,
        Friend = 1,
        Enemy = 2,

        /// <summary>
        /// COUNT is not a team; it gives the number of entries above it.
        /// </summary>
        COUNT = 3,
    }

    /// <summary>
    /// Built by InitSkillIconAtlas from modelName; stays empty when modelName is empty.
    /// </summary>
    public string skillIconAtlasName = string.Empty;

    /// <summary>
    /// Set by StartUCChargingEffect and cleared by StopUCPlusEffect; StartUCBuffTimer starts the
    /// double-charge window only while it is true.
    /// </summary>
    private bool ShowUCBuffEffect = false;

    /// <summary>
    /// Control-clock time until which UC charging is multiplied; -1 turns the buff off because
    /// IsUCPlusBuffEnable compares it with CtrlTime.
    /// </summary>
    public float ChargingUCDoubleTimer = -1f;

    /// <summary>
    /// 任務完成時的Charging Timer
    /// </summary>
    public float ChargingUCMissionCompletedTimer = 0f;

    /// <summary>
    /// Seconds that must pass between two MissionCompleted UC charges.
    /// </summary>
    public float ChargingUCMissionCompletedCD = 1f;

    public string AccountName = string.Empty;

    #endregion  [ 以下是技能相關，屬性，function ]

    /// <summary>
    /// Filled in ResetData from the hero voice table; PlayHitSounds picks one entry at random.
    /// </summary>
    private string[] HitSounds = new string[3];

    /// <summary>
    /// Percent of MaxHP that a single hit must exceed to play a hit voice: at 10 and MaxHP 2000,
    /// only damage above 200 does.
    /// </summary>
    public int hitSoundsArg = 10;
    /// <summary>
    /// Seconds the move clip has played without a break; Update sets it back to 0 whenever the move
    /// clip stops.
    /// </summary>
    private float currentMoveTime;

    /// <summary>
    /// Pickup radius on x; PickTreasure scales it by the time scale, while PickTreasureByTouch uses
    /// it as is.
    /// </summary>
    private Vector3 mTreasureExtend = new Vector3(1.5f, 0, 0);

    /// <summary>
    /// One scratch list shared by every PC and by the static IsFacingThisObjectPos. Each user
    /// clears it before filling it, so no caller may keep reading it across another call that fills
    /// it.
    /// </summary>
    private static List<IController> tempTargets = new List<IController>();

    [HideInInspector]
    public float AIOpenChestDistance = 2f;

    [HideInInspector]
    public static Vector3 OpenChestDistance = new Vector3(2.5f, 0f, 0f);

    #region [ 基本Behavior Override ]
    public bool networkingIsMine
    {
        get
        {
            // With no networking component the hero counts as locally owned.
            return networking == null || networking.networkView.isMine;
        }
    }

    /// <summary>
    /// OnMotionEnd/OnHurt等內部需要做的事情可以Override這個
    /// </summary>
    public override void AddComponents()
    {
        base.AddComponents();

        // Fetched again in GetRef, so AddComponents must run before GetRef for hitFlash to be set.
        gameObject.AddComponent<HitFlash>();
    }

    public override void GetRef()
    {
        base.GetRef();

        hitFlash = gameObject.GetComponent<HitFlash>();

        if (wingRenderable != null)
        {
            // Reorders only if MakeWingData ran before GetRef.
            ResortRenderableForWing();
        }

        Shape.UpdateShapeToRect(this.transform.position, 0.0f, 0.0f, 0.0f);
    }

    public void AddMoveController()
    {
        // Until this runs, control is null and the player cannot steer this hero.
        control = movable.AddController(Scene3D.Scene3DInstance.Camera3D, Scene3D.Scene3DInstance.JoystickAdapter);
    }

    public override void _Init()
    {
        base._Init();

        if (Scene3D.Scene3DInstance != null)
        {
            // Without a Scene3D instance _pJoystick stays null, which keeps CanUseMove2 false.
            _pJoystick = Scene3D.Scene3DInstance.JoystickAdapter;
        }

        int NormalLayerIndex;

        // One render layer for the whole model: Friend for friends, Actor for tutorial actors,
        // Player for every other type.
        switch (this.eICtrlType)
        {
            case EICtrlType.Friend:
                NormalLayerIndex = LayerMask.NameToLayer("Friend");
                break;
            case EICtrlType.TutorialActor:
                NormalLayerIndex = LayerMask.NameToLayer("Actor");
                break;
            default:
                NormalLayerIndex = LayerMask.NameToLayer("Player");
                break;
        }

        // Renderers, mesh renderers, trails and particles all move to that layer so the character
        // draws as one.
        for (int i = renderable.renderers.Count - 1; i >= 0; --i)
        {
            renderable.renderers[i].gameObject.layer = NormalLayerIndex;
        }

        for (int i = renderable.m_meshRenderer.Count - 1; i >= 0; --i)
        {
            renderable.m_meshRenderer[i].gameObject.layer = NormalLayerIndex;
        }

        for (int i = renderable.m_Trails.Count - 1; i >= 0; --i)
        {
            renderable.m_Trails[i].gameObject.layer = NormalLayerIndex;
        }

        for (int i = renderable.particles.Count - 1; i >= 0; --i)
        {
            renderable.particles[i].gameObject.layer = NormalLayerIndex;
        }

        Transform trans = transform.FindChild("Reference/APControl/Blob");
        // FindChild returns null for a missing path; when the Blob child exists it takes the layer
        // and is hidden.
        if (trans)
        {
            trans.gameObject.layer = NormalLayerIndex;
            trans.gameObject.SetActive(false);
        }

        #region [ 必殺技 ]

        UltraComboLevelIndex = 0;

        // hitFlash is null when GetRef ran without AddComponents first.
        if (hitFlash != null)
        {
            hitFlash.Init(renderable, this, wingRenderable);
        }
        #endregion  [ 必殺技 ]

        InitSkillIconAtlas();
    }

    /// <summary>
    /// Drops the last underscore part when the name has two or more underscores: knight_01_02
    /// becomes knight_01, giving UILocal/Atlas/knight_01skill; knight_01 or a name with no
    /// underscore is used whole.
    /// </summary>
    private void InitSkillIconAtlas()
    {
        if (string.IsNullOrEmpty(modelName))
        {
            return;
        }

        string moduleName = modelName;
        int beforeIndex = moduleName.IndexOf("_");
        int afterIndex = moduleName.LastIndexOf("_");
        if (beforeIndex != afterIndex)
        {
            moduleName = moduleName.Remove(afterIndex);
        }

        skillIconAtlasName = "UILocal/Atlas/" + moduleName + "skill";
    }

    /// <summary>
    /// 初始化所有的基礎數值
    /// </summary>
    public override void ResetData(CharMaker.CharCreateData data)
    {
        base.ResetData(data);

        // 掛載AI
        CharAI _AI = null;
        // The AI component is attached only when the battle controller exists. It starts disabled.
        // Heroes of an ARAM fight (ranked or story) fight on the ARAM AI.
        if (TELRIRELMainController.Instance != null)
        {
            // ARAM reuses or adds ARAMCharAI, other modes AutoCharAI; an existing component of the
            // right type is reused instead of adding a second one.
            bool aram = TELRIRELMainController.Instance.IsARAMmode;
            _AI = aram ? (CharAI)gameObject.GetComponent<ARAMCharAI>() : gameObject.GetComponent<AutoCharAI>();
            if (_AI == null)
            {
                _AI = aram ? (CharAI)gameObject.AddComponent<ARAMCharAI>() : gameObject.AddComponent<AutoCharAI>();
            }
        }

        if (_AI != null)
        {
            // Only AutoCharAI gets the skill list. The AI starts disabled, and Update reads
            // AI.enabled to tell auto play from manual play.
            _AI.Init();
            if (_AI is AutoCharAI)
                ((AutoCharAI)_AI).InitSkillBehavior(data.skillIDs);
            _AI.enabled = false;
            this.AI = _AI;
        }

        // Three voice keys per hero; PlayHitSounds chooses among them.
        HitSounds[0] = CommonData.Instance.mHeroVoiceTable.GetValue<string>(data.Hero.m_iHeroID, "HitSound1");
        HitSounds[1] = CommonData.Instance.mHeroVoiceTable.GetValue<string>(data.Hero.m_iHeroID, "HitSound2");
        HitSounds[2] = CommonData.Instance.mHeroVoiceTable.GetValue<string>(data.Hero.m_iHeroID, "HitSound3");
    }

    private void Start()
    {
        // Clears the full-gauge effect unless the double-charge window is open, applies the shadow
        // setting to all renderers, then pushes HP, MP and UC to the HUD.
        if (!IsUCPlusBuffEnable)
        {
            StopUCFullEffect();
        }

        ResetCastShadow(castShadow);

        UpdateCurrentHUDStatus();
    }

    /// <summary>
    /// 是否有控制權
    /// </summary>
    public bool CanUpdateControlMovement()
    {
        // A missing move controller or an elevator AI both take control away.
        if (control == null || charElevatorAI != null)
            return false;

        // Loading Screen 過場時不能控制角色
        if (Scene3D.Scene3DInstance.Dungeon.State == Dungeon.RoomState.Waiting)
        {
            return false;
        }

        if (!Scene3D.Scene3DInstance.GameUI.EnableCharacterMove)
        {
            return false;
        }

        // Tutorial特殊分支
        if (TELRIRELMainController.Instance != null)
        {
            if (TELRIRELMainController.Instance.IsTutorial && !TELRIRELMainController.Instance.TutorialState.CanMove)
            {
                return false;
            }
        }

        return true;
    }

    public void CloseUserMovingController()
    {
        JoystickDirectionVector = Vector3.zero;
        getJoystickMove = false;
    }

    void Update()
    {
        // Once KillMySelf is scheduled nothing else runs, which also stops the Invoke below from
        // being queued again every frame.
        if (IsInvoking("KillMySelf"))
        {
            return;
        }

        if (IsDead)
        {
            CharAnimation.PlayDead();
            // Leaves the dead clip 1.5 seconds before the hero is removed.
            Invoke("KillMySelf", 1.5f);
            return;
        }

        bool IsMain = Scene3D.Scene3DInstance.IsMainPC(gameObject);

        // Feeds CanUseMove2: 0.5 seconds of unbroken move animation unlock Move02.
        if (CharAnimation.IsPlayingMove)
        {
            currentMoveTime += Time.deltaTime;
        }
        else
        {
            currentMoveTime = 0f;
        }

        // Only the main PC outside PVP, PVP2 and PVP3 reads the stick, but UpdateMovement runs for
        // every hero.
        if (IsMain && !Scene3D.Scene3DInstance.GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3))
        {
            UpdateControlMovement();
        }

        UpdateMovement(IsMain);

        PlayingMotion = CharAnimation.PlayingAnimationID;

        // Only the owning side picks locomotion clips, and not during a skill: a moving hero uses
        // Move02 when allowed, else Move01, and a standing hero cross-fades to wait.
        if (networkingIsMine && !CharAnimation.IsPlayingSkill)
        {
            if (IsMoving)
            {
                if (CanUseMove2 && CharAnimation.CanPlayMove02)
                {
                    CharAnimation.CrossFadeMove2();
                }
                else if (CharAnimation.CanPlayMove01)
                {
                    CharAnimation.CrossFadeMove();
                }

                // A move clip drops any pending combo, both here and in the animation handler.
                if (CharAnimation.IsPlayingMove)
                {
                    _ResetMotion();
                    CharAnimation.ResetMotion();
                }
            }
            else
            {
                CharAnimation.CrossFadeWait();
            }
        }

        if (TELRIRELMainController.Instance != null)
        {
            // Treasure is picked up unless the hero stands idle; while the main PC's AI is on,
            // idle heroes pick up as well.
            if (!CharAnimation.IsPlayingWait || TELRIRELMainController.Instance.MainPC.AI.enabled)
            {
                PickTreasure();
            }

            // The chest scan runs only for the main PC under manual control and while the room
            // still holds chests.
            if (IsMain && !AI.enabled && TELRIRELMainController.Instance.ThisRoomChestCount > 0)
            {
                LookingForChest();
            }
        }

        if (!IsUCPlusBuffEnable)
        {
            // Hides the plus effect once the double-charge window has closed.
            StopUCPlusEffect();
        }
    }

    /// <summary>
    /// RaidBoss呼叫傭兵邏輯:
    /// 死亡-->出場-->HP全滿
    /// </summary>
    public void MercenaryCallOut()
    {
        CharAnimation.ResetToWait();

        if (!IsDead)
        {
            PCOut();
        }

        SetHP(CharAttr.MaxHP);

        Scene3D.Scene3DInstance.GameUI.TogglePlusEffect(TeamIndex, false, true);

        // 重新判斷，傭兵是否可用
        int max = Singleton<BattleInfo>.Instance.maxMercenaryUseCount - Singleton<BattleInfo>.Instance.MercenaryUseCount;
        // Remaining uses are maximum minus used: 3 and 3 give 0 and turn the button off, 3 and 1
        // give 2 and keep it on.
        Scene3D.Scene3DInstance.GameUI.SetMercenaryOut(TeamIndex, (max == 0) ? false : true);
    }

    private void KillMySelf()
    {
        // Runs 1.5 seconds after death, through the Invoke in Update.
        if (Scene3D.Scene3DInstance.iCtrlManager != null)
        {
            Scene3D.Scene3DInstance.iCtrlManager.RemoveController(this);
        }

        CharAnimation.ReleaseSFXs();

        CharAnimation.ReleaseSEs();

        this.gameObject.SetActive(false);

        StopUCPlusEffect();

        // A dead friend goes to MercenaryCallOut, which skips PCOut because the hero is dead and
        // refills its HP.
        if (TELRIRELMainController.Instance && TELRIRELMainController.Instance.Friend == this)
        {
            MercenaryCallOut();
        }

        // The second argument is true in every battle type except PVP, PVP2, PVP3 and PVP4.
        Scene3D.Scene3DInstance.ChangePC(this.gameObject,
            (Scene3D.Scene3DInstance.eBattleType != Game.BattleType.PVP) && (Scene3D.Scene3DInstance.eBattleType != Game.BattleType.PVP2) &&
            (Scene3D.Scene3DInstance.eBattleType != Game.BattleType.PVP3) && (Scene3D.Scene3DInstance.eBattleType != Game.BattleType.PVP4));

        Scene3D.Scene3DInstance.OnPCDeadEnd(this);
    }

    #region [ 需要跳轉朝向的話要做的事 ]

    public override void LookTarget(Vector3 dir)
    {
        if (dir == Vector3.zero)
        {
            return;
        }

        if (!EnabledFace)
        {
            return;
        }

        // An AI-driven hero keeps its facing during a dodge.
        if (AI != null && AI.enabled && CharAnimation.IsPlayingDodge)
        {
            return;
        }

        float rotateAnglePerSec = CharAnimation.RotateAnglePerSec;

        // The hero turns min(angle, rate) times deltaTime degrees per frame: a 90-degree gap at
        // 720 degrees per second and 0.02-second frames gives 1.8 degrees. Vector3.Angle is never
        // negative, so only the upper bound applies. A rate of 0 or less snaps to dir at once.
        if (rotateAnglePerSec > 0)
        {
            float angle = Vector3.Angle(Face, dir);
            float idealRotate = Mathf.Clamp(angle, -rotateAnglePerSec, rotateAnglePerSec) * Time.deltaTime;
            Face = Vector3.RotateTowards(Face, dir, idealRotate * Mathf.Deg2Rad, 0f);
        }
        else
        {
            Face = dir;
        }
    }

    #endregion [ 需要跳轉朝向的話要做的事 ]

    /// <summary>
    /// 這個在選下個怪的時候reset,有可能連到角色3D, 用來reset上一個玩家面相
    /// </summary>
    public override void ResetAI()
    {
        base.ResetAI();

        // Also clears the player-input flag after the base reset.
        getJoystickMove = false;
    }

    /// <summary>
    /// True only in a frame where UpdateControlMovement read a non-zero stick direction.
    /// </summary>
    public bool getJoystickMove { get; private set; }

    #endregion [ 基本Behavior Override ]

    public override float MoveSpeed
    {
        get
        {
            // Move02 takes precedence: a base of 4 gives 5.2. Otherwise a positive MotionMoveSpeed
            // wins, else the base speed.
            return CharAnimation.IsPlayingMove02 ? base.MoveSpeed * move2SpeedRate :
                MotionMoveSpeed > 0.0f ? MotionMoveSpeed :
                base.MoveSpeed;
        }
    }

    private void UpdateControlMovement()
    {
        // Cleared on every call, so a frame without stick input stops player-driven movement.
        getJoystickMove = false;
        movable.JoystickDirectionVector = Vector3.zero;

        // -!- 走路一段時掉User Control啦
        // FixJira7 #566288702 新手引導进去时自动行走

        if (control != null && control.CanUpdateControlMovement)
        {
            Vector3 controlDirection = control.UpdateControlMovement;
            if (controlDirection != Vector3.zero)
            {
                getJoystickMove = true;

                _fMoveSpeed = MoveSpeed;

                if (EnabledMove)
                {
                    if (!EnabledFace)
                    {
                        // With facing locked, the hero moves along its current forward instead of
                        // the stick direction.
                        controlDirection = transform.forward;
                    }

                    // Per-frame step: speed 5 and deltaTime 0.02 give 0.1 times the control
                    // direction.
                    movable.JoystickDirectionVector = controlDirection * _fMoveSpeed * Time.deltaTime;

                    // 會跑下坡因為他預設做一條joystick的forward

                    AI_DirectionVector = Vector3.zero;
                }
            }
            else
            {
                // With no direction this frame and control.lastMove set, ResetAI clears AI state
                // and the joystick flag.
                if (control.lastMove)
                {
                    ResetAI();
                }

                _fMoveSpeed = 0;
            }
        }
    }

    public override void DoAttack()
    {
        // In the tutorial a forced cutscene swallows the press; otherwise the tutorial turns to
        // its target and the chest scan runs before the normal attack.
        if (Scene3D.Scene3DInstance.IsMainPC(gameObject) && TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.IsTutorial)
        {
            if (TELRIRELMainController.Instance.TutorialState.ForceCutscene)
            {
                return;
            }
            TELRIRELMainController.Instance.TutorialState.FaceTarget();
            LookingForChest();
        }

        // A press counts when attacking is allowed and either no attack clip plays or the current
        // one is past its next-start time.
        if (CanAttack && (!CharAnimation.IsPlayingAttack || CharAnimation.IsOverNextStartTime))
        {
            if (Scene3D.Scene3DInstance.IsMainPC(gameObject))
            {
                // For the main PC the button first tries a chest, then a cutscene; either one uses
                // up the press.
                if (AttackOpenChest())
                {
                    return;
                }

                if (AttackCutscene())
                {
                    return;
                }
            }

            // At most one Attack task is queued, so repeated presses before it runs reuse the same
            // entry.
            MotionTask ctrl_stored_motion = m_StoredMotion.Find(x => x.Type == MotionTask.MotionType.Attack);

            if (ctrl_stored_motion != null)
            {
                //  ! 同一個motion只處理一次
            }
            else
            {
                ctrl_stored_motion = new MotionTask();
                ctrl_stored_motion.Type = MotionTask.MotionType.Attack;
                ctrl_stored_motion.PressCount = 1;

                m_StoredMotion.Add(ctrl_stored_motion);
            }

            // Runs the task now if no attack plays or the current one is past its using time;
            // otherwise it waits for _OnEventNextMotion.
            if (!CharAnimation.IsPlayingAttack || (CharAnimation.IsPlayingAttack && CharAnimation.IsOverUsingTime))
            {
                _DoStoredMotion();
            }
        }
    }

    public override void DoDodge()
    {
        if (CanDodge)
        {
            {
                // The dodge timer is set two seconds ahead on the pause-aware control clock, and
                // the dodge drops any queued combo.
                _fDodgeTimer = 2.0f + PauseController.Instance.CtrlTime;

                _ResetMotion();
                CharAnimation.PlayDodge(AnimationHandler.AnimationID.DODGE);
            }
        }
    }

    private List<MotionTask> m_StoredMotion = new List<MotionTask>();

    /// <summary>
    /// 執行之前存在Char裡面的Motion Task
    /// </summary>
    private void _DoStoredMotion()
    {
        // An empty queue ends the combo; otherwise only the first task is run.
        if (m_StoredMotion.Count == 0)
        {
            _ResetMotion();
            return;
        }

        MotionTask _task = m_StoredMotion[0];

        switch (_task.Type)
        {
            case MotionTask.MotionType.Attack:
                {
                    int offset = m_AttackLoop;

                    // 第一次攻擊時，是否有動作配置（換武器）
                    NormalAttackStartAnimationID = this.Influence.IsChangeAtkActived ? AnimationHandler.AnimationID.ATTACK_06 : AnimationHandler.AnimationID.ATTACK_01;

                    // The clip is the chain start plus the stage, which relies on the attack IDs
                    // being consecutive in the enum: from ATTACK_01 at stage 2 it plays the ID two
                    // values later.
                    AnimationHandler.AnimationID aniID = NormalAttackStartAnimationID + offset;

                    StoreMotionNow = aniID;
                    bool result = CharAnimation.PlayAttack(aniID);

                    // If PlayAttack refuses, the task and stage are kept, so the next motion event
                    // tries the same clip again.
                    if (!result)
                    {
                        return;
                    }

                    // 最後一段攻擊
                    if (offset == 4)
                    {
                        // Stage 4 ends the chain and it restarts at 0; earlier stages advance by
                        // one, so presses play offsets 0, 1, 2, 3, 4 and then 0 again. The queue
                        // still holds the task when the count is checked, because it was read
                        // without being removed.
                        _ResetMotion();
                    }
                    else
                    {
                        if (m_StoredMotion.Count > 0)
                        {
                            m_AttackLoop = m_AttackLoop + 1;
                        }

                        // 把剩餘storemotion全部清除，defaultcombo只能有三連擊
                        m_StoredMotion.Clear();
                    }

                    // Buffs and the AttackStart record fire only after a clip has started.
                    this.Influence.DoAllActiveSpecialBuff(global::Influence.DoBuffTime.NORMAL_ATK);

                    this.Influence.Record(global::Influence.RecordType.AttackStart, 3);
                }
                break;
            default:
                {
                }
                break;
        }
    }

    public int PCTeamIndex
    {
        get
        {
            // Players use their own TeamIndex; friends come after all players, so with 3 players a
            // friend at TeamIndex 0 gets 3. Other teams, or a friend without a manager, give -1.
            switch (teamType)
            {
                case TeamType.Player:
                    {
                        return TeamIndex;
                    }
                case TeamType.Friend:
                    {
                        if (Scene3D.Scene3DInstance.iCtrlManager == null)
                        {
                            return -1;
                        }

                        return Scene3D.Scene3DInstance.iCtrlManager.PlayerTeam.Count + TeamIndex;
                    }
                default:
                    {
                        return -1;
                    }
            }
        }
    }

    public override void DoSkill(int skillNum)
    {
        // Must be set first because CanUseSkill's cooldown and cost checks read it; it goes back
        // to -1 at the end whether or not the skill ran.
        CurrentSkillID = skillNum;

        if (CanUseSkill)
        {
            // Friends or PVP3 arrow display
            if (teamType == TeamType.Friend || Scene3D.Scene3DInstance.
                GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4, Game.BattleType.ARAMStory, Game.BattleType.ARAM, Game.BattleType.Mine) &&
                (TELRIRELMainController.Instance == null || (TELRIRELMainController.Instance != null && !TELRIRELMainController.Instance.FightState.IsCompleted)))// if in pvp3 & friend cant use skill all time
            {
                // The condition above groups as: friend, or (a listed mode and a fight that is not
                // completed). Only skill 3 opens the skill arrow, through the battle controller if
                // present, else through the network client.
                if (skillNum == 3)
                {
                    if (TELRIRELMainController.Instance)
                    {
                        TELRIRELMainController.Instance.OpenPCSkillArrow(transform);
                    }
                    else if (NetworkClientMain.Instance)
                    {
                        NetworkClientMain.Instance.OpenPCSkillArrow(transform);
                    }
                }
            }

            // A skill cancels the combo queue.
            if (CharAnimation.IsPlayingAttack)
            {
                _ResetMotion();
            }

            CharAnimation.PlaySkill(skillNum);

            if (this.Influence.m_Skills != null)
            {
                // Skills are stored zero-based: skill 1 is m_Skills[0], and skill 0 would give -1
                // and skip the costs.
                if ((skillNum - 1) >= 0 &&
                    this.Influence.m_Skills[skillNum - 1] != null)
                {
                    FightSkill tmpSkill = this.Influence.m_Skills[skillNum - 1];
                    DoSkillCDAndMPCost(tmpSkill, skillNum);
                }
            }

            this.Influence.AddDoSkillSpecialBuff(skillNum - 1);

            this.Influence.DoAllActiveSpecialBuff(global::Influence.DoBuffTime.SKILL_ATK);

            this.Influence.Record(global::Influence.RecordType.AttackStart, skillNum - 1);
        }

        CurrentSkillID = -1;
    }

    private void DoSkillCDAndMPCost(FightSkill skill, int skillNum)
    {
        // Skills 1 and 2 pay MP, HP and arrows; skill 3 spends the UC gauge; any other number pays
        // nothing, and each still gets its cooldown.
        if (skillNum < 3 && skillNum > 0)
        {
            _SkillCostMP(skill);
            _SkillCostHP(skill);
            _SkillCostArrow(skill);
        }
        else if (skillNum == 3)
        {
            _SkillCostUC();
        }

        skill.AppointingCoolDownTime();
        // The portrait shows what was spent (an emptied UC gauge too).
        UpdateCurrentHUDStatus();
    }

    protected void _SkillCostHP(FightSkill skill)
    {
        // Cost is a percentage of current HP, rounded up: 951 HP at 10 percent is 95.1, so 96.
        int skillCost = Mathf.CeilToInt(CharAttr.HP * skill.HPPercentCost * 0.01f);
        SetHP(CharAttr.HP - skillCost);
    }

    protected void _SkillCostMP(FightSkill skill)
    {
        // MP is spent only when the skill is off cooldown, and the spent amount also charges UC
        // through the MPCost path.
        if (!IsCurrenSkillIDCoolDowning)
        {
            // 11/08修改
            // 技能CD timer暫停後，MP才會回覆(FPmanager)
            int cost = skill.MPCost;

            CharAttr.MP -= cost;

            // 必殺技充能
            int final = 0;
            ChargingUC(UltraComboChargingType.MPCost, cost, out final);
        }
    }

    protected void _SkillCostArrow(FightSkill skill)
    {
        int arrowCost = skill.ArrowCost;
        CharAttr.Arrow -= arrowCost;
    }

    protected void _SkillCostUC()
    {
        // ※ 取用必殺技後進入新的必殺技等級 
        CharAttr.UC = 0;
        // Each use of skill 3 raises the tier, so MaxUC becomes the table value for the next
        // level.
        UltraComboLevelIndex++;
        CharAttr.m_oriIntAttr.SetValue(Game.CharIntAttr.AttrType.MaxUC, UltraComboData.GetUltraComboMaxAmount(UltraComboLevelIndex));
    }

    #region [ 必殺技 ]

    public bool ShowUCBuffEffects
    {
        get
        {
            // Shown only for living heroes that are not friends.
            return ShowUCBuffEffect && !IsDead && !(teamType == TeamType.Friend);
        }
    }

    public void StartUCChargingEffect()
    {
        // Does nothing for friends, without a HUD, or in PVP and ARAM modes; otherwise marks the
        // gauge as full and shows the plus effect.
        if (Scene3D.Scene3DInstance.GameUI == null ||
            teamType == TeamType.Friend ||
            Scene3D.Scene3DInstance.GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4, Game.BattleType.ARAMStory, Game.BattleType.ARAM))
        {
            return;
        }

        ShowUCBuffEffect = true;
        Scene3D.Scene3DInstance.GameUI.TogglePlusEffect(TeamIndex, true, teamType == TeamType.Friend);
    }

    public void StopUCFullEffect()
    {
        // Skips negative slots, friends and PVP, ARAM and Mine modes; otherwise hides the full
        // effect and closes the double-charge window.
        if (TeamIndex < 0)
        {
            return;
        }

        if (teamType == TeamType.Friend)
        {
            return;
        }

        if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4, Game.BattleType.ARAMStory, Game.BattleType.ARAM, Game.BattleType.Mine))
        {
            return;
        }

        if (Scene3D.Scene3DInstance.GameUI != null)
        {
            Scene3D.Scene3DInstance.GameUI.ToggleFullEffect(TeamIndex, false);
        }

        ChargingUCDoubleTimer = -1f;
    }

    public void StopUCPlusEffect()
    {
        // Same guards as StopUCFullEffect, but it also clears ShowUCBuffEffect, so
        // StartUCBuffTimer cannot reopen the window until StartUCChargingEffect runs again.
        if (TeamIndex < 0)
        {
            return;
        }

        if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4, Game.BattleType.ARAMStory, Game.BattleType.ARAM, Game.BattleType.Mine))
        {
            return;
        }

        if (teamType == TeamType.Friend)
        {
            return;
        }

        ShowUCBuffEffect = false;

        if (Scene3D.Scene3DInstance.GameUI != null)
        {
            Scene3D.Scene3DInstance.GameUI.TogglePlusEffect(TeamIndex, false, teamType == TeamType.Friend);
        }

        ChargingUCDoubleTimer = -1f;
    }

    private void _StartUCDoubleTimer()
    {
        // Opens the double-charge window: at CtrlTime 30 with Addition_Charging_Time 10 it lasts
        // until 40.
        ChargingUCDoubleTimer = PauseController.Instance.CtrlTime + UltraComboData.Addition_Charging_Time;
    }

    public bool IsUCPlusBuffEnable
    {
        // Inclusive: when CtrlTime equals the timer exactly, the buff still counts.
        get { return ChargingUCDoubleTimer >= PauseController.Instance.CtrlTime; }
    }

    /// <summary>
    /// 這是給引擎對必殺技充能用的公開Function
    /// 吃裝備，打中怪物，移動之類，用UltraComboChargingType分類
    /// </summary>
    public void ChargingUC(UltraComboChargingType type, int Amount, out int outAmount)
    {
        if (IsDead)
        {
            outAmount = 0;
            return;
        }

        float num = 0;

        // Each type turns Amount into gauge points. With MPCost, spending 20 of 200 MaxMP at
        // MP_Charging 2 gives 20/200*100/2 = 5. NormalAttack divides by AD or AP, chosen by the
        // hero's normal attack type. DoHit treats Amount against MaxHP. HealBall treats it as a
        // percent of MaxUC.
        switch (type)
        {
            case UltraComboChargingType.MPCost:
                num = (float)Amount / (float)CharAttr.MaxMP * 100 / UltraComboData.MP_Charging;
                break;
            case UltraComboChargingType.NormalAttack:
                num = ((float)Amount / (float)(CharAttr.m_eNormalAttackType == HeroData.ENormalAttackType.Normal ? CharAttr.AD : CharAttr.AP) * UltraComboData.NA_Charging);
                break;
            case UltraComboChargingType.MissionCompleted:
                // MissionCompleted pays a share of MaxUC and shows the heal-ball effect at most
                // once per ChargingUCMissionCompletedCD seconds; inside that window it adds 0.
                if (PauseController.Instance.CtrlTime > ChargingUCMissionCompletedTimer)
                {
                    ChargingUCMissionCompletedTimer = PauseController.Instance.CtrlTime + ChargingUCMissionCompletedCD;

                    //任務完成時顯示HP補充球
                    ShowPickHealBallEffect("2", false);
                    num = CharAttr.MaxUC * UltraComboData.QC_Charging;
                }
                break;
            case UltraComboChargingType.DoHit:
                num = (float)Amount / (float)CharAttr.MaxHP * 100 / UltraComboData.HP_Charging;
                break;
            case UltraComboChargingType.HealBall:
                num = Amount * 0.01f * CharAttr.MaxUC * UltraComboData.Object_Charging;
                break;
        }

        //計算2倍時的充能時間
        if (IsUCPlusBuffEnable)
        {
            num = num * UltraComboData.Addition_Charging_Rate;
        }

        // Truncated toward zero after any multiplying, so 4.9 adds 4; outAmount reports what was
        // added.
        outAmount = (int)num;
        CharAttr.UC += outAmount;
    }

    public void ChargingMP(UltraComboChargingType type, int Amount, out int outAmount)
    {
        if (IsDead)
        {
            outAmount = 0;
            return;
        }

        float num = 0;
        // Only ClearRoomChargingMP adds MP: MaxMP 300 with QC_Charging_MP 0.2 gives 60. Other
        // types add nothing and report 0.
        switch (type)
        {
            case UltraComboChargingType.ClearRoomChargingMP:
                num = CharAttr.MaxMP * UltraComboData.QC_Charging_MP;
                break;
            default:
                outAmount = 0;
                return;

        }

        outAmount = (int)num;
        CharAttr.MP += outAmount;
    }

    #endregion [ 必殺技 ]

    protected override void _OnEventNextMotion(BscFrameData bscData)
    {
        // The AI sees the event first, then any queued attack runs.
        if (AI != null)
        {
            AI.OnEventNextMotion();
        }

        // PC攻擊的時候沒辦法三連擊的方法,先用_OnEventNextMotion處理
        // 在最後一段的Motion會先送一個OnNextMotion，如果這時檢測到event就已經太慢了
        // 所以要額外檢測一次，有PlayAttack動作的時候立刻執行
        _DoStoredMotion();
    }

    private void _ResetMotion()
    {
        // Ends the combo: the next attack starts from the chain start, and all queued presses are
        // dropped.
        m_AttackLoop = 0;
        m_StoredMotion.Clear();
    }

    #region  [ PCController自有 - chest ]

    public bool AttackOpenChest()
    {
        // Without a HUD no chest is opened from the attack button.
        if (Scene3D.Scene3DInstance.GameUI == null)
            return false;

        return Scene3D.Scene3DInstance.GameUI.m_ctrl.HUD_GamePadButton.AttackOpenChest();
    }

    /// <summary>
    /// 按攻擊鍵嘗試播放CutScene
    /// </summary>
    private bool AttackCutscene()
    {
        if (Scene3D.Scene3DInstance.GameUI == null)
            return false;

        return Scene3D.Scene3DInstance.GameUI.m_ctrl.HUD_GamePadButton.OnCutsceneBtn();
    }

    public bool DoOpenChest()
    {
        if (TELRIRELMainController.Instance == null)
        {
            return false;
        }

        if (TELRIRELMainController.Instance.SelectedChest == null || !CharAnimation.CanPlayOpenChest)
        {
            return false;
        }

        // check:開寶箱時附近不能有敵人
        if (TELRIRELMainController.Instance.SelectRangeDiffCampTargetCount(this, 3f, true, true) > 0)
        {
            // Any target of another camp within 3 units blocks opening.
            return false;
        }

        bool result = false;

        {
            // Turns toward the chest before the open clip; the result is whether PlayOpenChest
            // accepted it.
            Face = TELRIRELMainController.Instance.SelectedChest.UnityTransform.position - Position;
            result = CharAnimation.PlayOpenChest(TELRIRELMainController.Instance.SelectedChest);
        }

        return result;
    }

    #endregion

    #region [ PCController自有 - inout ]

    public void SetInOutSetting(bool value)
    {
        // One switch for interaction plus personal effects and particles; the in and out sequences
        // turn it off while they play.
        CanInterAct = value;
        sceneEnablePersonalEffect = value;
        sceneEnablePersonalParticles = value;
    }

    IEnumerator _PCIn2()
    {
        // Waits for the whole in clip, then restores interaction, clears the dungeon cutscene type
        // and releases the IsChangingPC lock.
        while (CharAnimation.IsPlayingIn)
        {
            yield return null;
        }

        SetInOutSetting(true);
        Scene3D.Scene3DInstance.Dungeon.eCutsceneType = CutsceneObject.EType.None;
        IsChangingPC = false;
    }

    public void PCIn2()
    {
        // Calls during a running change return at once; _PCIn2 releases the lock.
        if (IsChangingPC)
        {
            return;
        }
        IsChangingPC = true;

        SetInOutSetting(false);
        this.gameObject.SetActive(true);

        if (!CharAnimation.CanPlayIn)
        {
            // Only logs; POP_02 is played anyway.
            DebugFight.LogError("PC in cant play in");
        }

        CharAnimation.Play(AnimationHandler.AnimationID.POP_02, false, AnimationHandler.EWrapMode.ClampForeverOnce);

        StartCoroutine(_PCIn2());

        FakeParentManager.Instance.Show(this.gameObject);
    }

    IEnumerator _PCIn()
    {
        // Unlike _PCIn2, this stops waiting once the in clip passes its using time, so control
        // returns before the clip fully ends. After that, outside ARAM, PVP and Mine modes, the
        // main PC's treasure HUD refreshes.
        while (CharAnimation.IsPlayingIn && !CharAnimation.IsOverUsingTime)
        {
            yield return null;
        }

        SetInOutSetting(true);

        IsChangingPC = false;
        if (Scene3D.Scene3DInstance.GameUI != null &&
            !Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAMStory, Game.BattleType.ARAM, Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4, Game.BattleType.Mine) &&
            Scene3D.Scene3DInstance.IsMainPC(gameObject))
        {
            // ! 交換Character時UI取得初值！
            Scene3D.Scene3DInstance.GameUI.m_base.HUD_Treasure.SetUpdateThisFrame();
        }
    }

    public void PCInForShow()
    {
        // Re-enables the component if needed and lets the networking component play its in before
        // PCIn runs.
        if (!enabled)
        {
            enabled = true;
        }

        // animation posing
        if (networking != null)
        {
            networking.PlayIn();
        }

        PCIn();
    }

    public void PCIn()
    {
        if (IsChangingPC)
        {
            return;
        }
        IsChangingPC = true;

        SetInOutSetting(false);
        this.gameObject.SetActive(true);

        if (!CharAnimation.CanPlayIn)
        {
            DebugFight.LogError(name + " can't play in ,he is playing :" + CharAnimation.PlayingAnimationID.ToString());
        }

        // During a tutorial pop fade-out the hero goes straight to wait instead of playing POP_01.
        if (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.tutorialPopFadeOut)
        {
            CharAnimation.ResetToWait();
        }
        else
        {
            CharAnimation.Play(AnimationHandler.AnimationID.POP_01, false, AnimationHandler.EWrapMode.ClampForeverOnce);
        }

        StartCoroutine(_PCIn());

        // 有可能是SE, 需要重新玩一次.
        this.Influence.PlayLoopSEs();

        this.Influence.Record(global::Influence.RecordType.PCIn, 0);

        FakeParentManager.Instance.Show(this.gameObject);
    }

    IEnumerator _PCOut()
    {
        // If the out clip cannot start yet, this waits one frame, then plays OUT_01 and waits
        // until it ends before releasing effects and sounds.
        if (!CharAnimation.CanPlayOut)
        {
            yield return null;
        }

        CharAnimation.Play(AnimationHandler.AnimationID.OUT_01, false, AnimationHandler.EWrapMode.ClampForeverOnce);

        while (CharAnimation.IsPlayingOut)
        {
            yield return null;
        }

        CharAnimation.ReleaseSFXsOnPCOut();

        CharAnimation.ReleaseSEs();

        gameObject.SetActive(false);

        // The lock is released only after the hero is deactivated.
        IsChangingPC = false;

        // this line is just for reset (EnableEffect == true). 
        // 若是之前已經被LineBegin / LineEnd關掉過，則在go-out動畫過表演太早被行為決定為可以播放而且顯示出來了。 
        // @ see Effect.UpdateComponents()
        sceneEnablePersonalEffect = false;
        sceneEnablePersonalParticles = false;
    }

    public void PCOut()
    {
        // PCOut does nothing for a dead hero; otherwise it takes the lock and _PCOut releases it.
        if (IsDead)
        {
            return;
        }

        IsChangingPC = true;
        SetInOutSetting(false);

        StartCoroutine(_PCOut());

        this.Influence.PauseLoopSEs();

        FakeParentManager.Instance.Hide(this.gameObject);

        // The HP bar is hidden except when it is a boss bar.
        if (HUDObject != null && HUDObject.HUDHPBarPosControl != null && !HUDObject.HUDHPBarPosControl.isBoss)
        {
            HUDObject.HUDHPBarPosControl.ShowBar(false, true);
        }
    }
    #endregion

    /// <summary>
    /// 特殊被打計時器
    /// </summary>
    public void StartUCBuffTimer()
    {
        //充能條已滿的狀態
        if (ShowUCBuffEffect == true)
        {
            // 開始倒數計時
            _StartUCDoubleTimer();
        }
    }

    public void PlayFinishAnimation()
    {
        // Starts the coroutine by name, so a method called _PlayFinishedAnimation must exist on
        // this class.
        StartCoroutine("_PlayFinishedAnimation");
    }

    protected override void _OnMotionEnd(AnimationHandler.AnimationID id, AnimationHandler.AnimationID nextAnID)
    {
        base._OnMotionEnd(id, nextAnID);

        // 某些guidebook表演需求要在某个状态结束以脚色能行动中断地面上的guidebook
        if (CharAnimation.IsPlayingAttack || CharAnimation.IsPlayingSkill || CharAnimation.IsPlayingSkillCtrlPose)
        {
            // After an attack, skill or skill control pose ends, pending actions keyed by this
            // hero's name are forced.
            PauseController.Instance.ForceActionsByKey(name);
        }

        switch (id)
        {
            case AnimationHandler.AnimationID.ATTACK_01:
            case AnimationHandler.AnimationID.ATTACK_02:
            case AnimationHandler.AnimationID.ATTACK_03:
            case AnimationHandler.AnimationID.ATTACK_04:
            case AnimationHandler.AnimationID.ATTACK_05:
            case AnimationHandler.AnimationID.ATTACK_06:
            case AnimationHandler.AnimationID.ATTACK_07:
            case AnimationHandler.AnimationID.ATTACK_08:
            case AnimationHandler.AnimationID.ATTACK_09:
            case AnimationHandler.AnimationID.ATTACK_10:
                {
                    // 普通攻擊段數由動畫播放是否結束控制
                    if (nextAnID != AnimationHandler.AnimationID.ATTACK_01 &&
                        nextAnID != AnimationHandler.AnimationID.ATTACK_02 &&
                        nextAnID != AnimationHandler.AnimationID.ATTACK_03 &&
                        nextAnID != AnimationHandler.AnimationID.ATTACK_04 &&
                        nextAnID != AnimationHandler.AnimationID.ATTACK_05 &&
                        nextAnID != AnimationHandler.AnimationID.ATTACK_06 &&
                        nextAnID != AnimationHandler.AnimationID.ATTACK_07 &&
                        nextAnID != AnimationHandler.AnimationID.ATTACK_08 &&
                        nextAnID != AnimationHandler.AnimationID.ATTACK_09 &&
                        nextAnID != AnimationHandler.AnimationID.ATTACK_10
                    )
                    {
                        // An attack that ends into a clip that is not an attack ends the combo;
                        // attack into attack keeps the stage.
                        _ResetMotion();
                    }
                }
                break;
            case AnimationHandler.AnimationID.POP_01:
            case AnimationHandler.AnimationID.POP_02:
                {
                    if (TELRIRELMainController.Instance != null)
                    {
                        // When an in clip ends for the main PC, the leader arrow is refreshed.
                        if (Scene3D.Scene3DInstance.IsMainPC(gameObject))
                            TELRIRELMainController.Instance.RefreshLeaderArrowEnable();
                    }
                }
                break;
            default:
                break;
        }
    }

    public bool SkillPointIsEnoughForThisSkill(int index)
    {
        // Valid indices are 1 to 3: 1 and 2 need MP, arrows and HP, 3 needs UC; any other index
        // logs and returns false.
        bool enough = false;
        if (index > 0 && index < 3)
        {
            enough = IsMpEnoughByIndex(index) && IsArrowEnoughByIndex(index) && IsHpEnoughByIndex(index);
        }
        else if (index == 3)
        {
            enough = IsUCEnoughByIndex(index);
        }
        else
        {
            DebugFight.Log("This index is not a skill!");
        }
        return enough;
    }

    public void UpdateCurrentHUDStatus()
    {
        // Skips heroes with no HUD slot (negative TeamIndex) and runs without a HUD.
        if (TeamIndex < 0 || Scene3D.Scene3DInstance.GameUI == null)
        {
            return;
        }

        Scene3D.Scene3DInstance.GameUI.SetHPBar(TeamIndex, CharAttr.HP, CharAttr.MaxHP, teamType);
        Scene3D.Scene3DInstance.GameUI.SetMPBar(TeamIndex, CharAttr.MP, CharAttr.MaxMP, teamType);
        Scene3D.Scene3DInstance.GameUI.SetUCBar(TeamIndex, CharAttr.UC, CharAttr.MaxUC, teamType);

        // Only the first player slot drives the low-HP effect, below 20 percent: MaxHP 1000 with
        // 199 HP turns it on, 200 does not.
        if (TELRIRELMainController.Instance != null && teamType == TeamType.Player && TeamIndex == 0)
        {
            // 低hp天氣變化
            TELRIRELMainController.Instance.LowHPAction(CharAttr.HP < CharAttr.MaxHP * 0.2f);
        }
    }

    public void SetHUDDead(bool isDead)
    {
        if (Scene3D.Scene3DInstance.GameUI == null)
        {
            return;
        }

        Scene3D.Scene3DInstance.GameUI.SetDead(TeamIndex, isDead, teamType);
    }

    public void ResetDeadTime()
    {
        if (Scene3D.Scene3DInstance.GameUI == null)
        {
            return;
        }

        Scene3D.Scene3DInstance.GameUI.ResetDeadTime(TeamIndex, teamType);
    }

    private void CloseEnterDisplay()
    {
        if (Scene3D.Scene3DInstance.GameUI == null)
        {
            return;
        }

        Scene3D.Scene3DInstance.GameUI.EnterDisplay(TeamIndex, false, teamType);
    }

    #region [ 階段性被打時更換表情 ]
    private void PlayHitSounds()
    {
        // Integer Random.Range excludes its upper bound, so each of the three entries is equally
        // likely.
        TELRIRELMainController.Instance.PlayObjectSound(this, gameObject, HitSounds[UnityEngine.Random.Range(0, HitSounds.Length)], GameSoundManager.VoiceFolderPath, GameSoundManager.DefaultCategories[1], 0f, false);
    }
    #endregion

    #region IController Implementation

    public override bool InterAct(InterActiveInfo info)
    {
        // The base call applies the interaction; a false return skips every reaction here.
        if (!base.InterAct(info))
        {
            return false;
        }

        //播放Hit SE，受傷、回血都播
        if (!string.IsNullOrEmpty(info.m_sHitSound))
        {
            TELRIRELMainController.Instance.PlayObjectSound(info.m_Activer, gameObject, info.m_sHitSound, GameSoundManager.SEFolderPath, GameSoundManager.DefaultCategories[3], 0f, false);
        }

        // A killing hit reports the death with the attacker when it is a PC (else null), marks the
        // HUD and returns before the flash and hit voice.
        if (IsDead)
        {
            Scene3D.Scene3DInstance.OnPCDead(this, info.m_Activer as PCController);

            SetHUDDead(true);
            CloseEnterDisplay();

            return true;
        }
        else
        {
            // During a dodge only the hit effect plays; the hit motion and knockback need the hero
            // to be neither invincible nor dodging.
            if (CharAnimation.IsPlayingDodge)
            {
                // 免疫Motion, 仍要播動作
                CharAnimation.PlayHitEffect(info);
            }

            if (!CharAnimation.Invincible && !CharAnimation.IsPlayingDodge)
            {
                CharAnimation.PlayHitMotion(info);

                if (info.m_fDistance != 0)
                {
                    // dodge時的攻擊講法接受修正
                    if (info.m_AnimationID != AnimationHandler.AnimationID.NONE &&
                        ForceEnableFace
                    )
                    {
                        // Faces against the hit's forward direction, toward where the hit came
                        // from.
                        Face = -info.m_vForward;
                    }
                    // Knockback applies only to hits with a non-zero distance.
                    movable.GotHit(info);
                }
            }
        }

        switch (info.m_Type)
        {
            case InterActType.HIT:
                {
                    // 受傷隨機表情
                    if (hitFlash != null)
                    {
                        hitFlash.Flash();
                    }

                    // 扣血量百分比判斷
                    if ((float)info.m_iDamage > ((float)(CharAttr.MaxHP * hitSoundsArg * 0.01f)))
                    {
                        // At hitSoundsArg 10 and MaxHP 2000, damage must exceed 200 for a voice.
                        PlayHitSounds();
                    }

                    // The portrait shows the HP that the hit left.
                    UpdateCurrentHUDStatus();

                }
                break;
            case InterActType.HEAL:
                {
                }
                break;
        }

        //至此，所有有實質動畫螢幕表演的結局都已經做完，開始看Data面的變化

        return true;
    }

    public bool PickOneTreasure(TreasureObject treasure)
    {
        // Treasure must be interactable and belong to this hero's camp.
        if (TELRIRELMainController.Instance == null || !treasure.CanInterAct || treasure.Camp != Camp)
        {
            return false;
        }

        if (treasure.IsGold)
        {
            // SFX
            GameSFX sfx = SFXPools.Instance.GetPoolSFX("SFX_Convey_02", false, "SFX/");
            sfx.transform.position = treasure.transform.position;
            sfx.Play();
            TELRIRELMainController.Instance.GameUI.ShowPickGold(treasure);
            TELRIRELMainController.Instance.GameUI.ShowGainInfo(GainInfo.EGainInfoType.Gold, -1);
        }
        else if (treasure.IsHealBall)
        {
            PickHealBall(treasure);
        }
        else
        {
            TELRIRELMainController.Instance.GameUI.ShowGainInfo(GainInfo.EGainInfoType.Item, treasure.itemQuality);
        }

        // Gold, heal balls and items each show their own feedback, then the battle controller
        // takes the pickup for every kind.
        TELRIRELMainController.Instance.PickOneTreasure(treasure, this);

        return true;
    }

    public void PickTreasure()
    {
        if (TELRIRELMainController.Instance == null)
        {
            return;
        }

        // Reach grows with speed-ups: at time scale 2 the radius becomes 3, while scales at or
        // below 1 keep 1.5.
        float extendHorizon = Time.timeScale > 1.0f ? Time.timeScale : 1.0f;
        Vector3 searchExtendVector = new Vector3(mTreasureExtend.x * extendHorizon, 0, 0);

        tempTargets.Clear();
        // Searches a 90-degree arc ahead of the hero, and only treasure lying on the ground is
        // taken.
        FightingFomula.CollectTargetByCircle_NoGC(Position, Face, searchExtendVector, 90f, false, TELRIRELMainController.Instance.iCtrlManager.Treasure, tempTargets);
        TreasureObject tmpTreasure = null;
        for (int i = 0; i < tempTargets.Count; i++)
        {
            tmpTreasure = tempTargets[i] as TreasureObject;
            if (tmpTreasure != null && tmpTreasure.state == TreasureObject.TreasureState.Grounding)
            {
                PickOneTreasure(tmpTreasure);
            }
        }
    }

    public void PickTreasureByTouch(Vector3 pos)
    {
        if (TELRIRELMainController.Instance == null)
        {
            return;
        }

        tempTargets.Clear();
        // Touch pickup searches a full circle around the touch point with the unscaled radius and
        // does not filter by treasure state.
        FightingFomula.CollectTargetByCircle_NoGC(pos, Face, mTreasureExtend, 360.0f, false, TELRIRELMainController.Instance.iCtrlManager.Treasure, tempTargets);
        TreasureObject tmpTreasure = null;
        for (int i = 0; i < tempTargets.Count; i++)
        {
            tmpTreasure = tempTargets[i] as TreasureObject;

            PickOneTreasure(tmpTreasure);
        }
    }

    /// <summary>
    /// Indexed by heal ball type 0, 1 and 2; ShowPickHealBallEffect clamps into that range.
    /// </summary>
    private static readonly string[] healballSFXName = { "sfx_HPheal_01", "sfx_MPheal_01", "sfx_Skillheal_01" };

    private void PickHealBall(TreasureObject treasure)
    {
        if (TELRIRELMainController.Instance == null)
        {
            return;
        }

        int healAmount = 0;
        int maxIndex = 0;

        var camp = treasure.Camp;
        List<IController> heals = null;
        // The treasure's camp picks the team that benefits: EnemyCamp heals the enemy team, and
        // every other camp heals the PC team.
        switch (camp)
        {
            case CampType.PcCamp:
            default:
                heals = TELRIRELMainController.Instance.iCtrlManager.PCTeam;
                maxIndex = TELRIRELMainController.Instance.iCtrlManager.PCTeam.Count - 1;
                break;
            case CampType.EnemyCamp:
                heals = TELRIRELMainController.Instance.iCtrlManager.EnemyTeam;
                maxIndex = TELRIRELMainController.Instance.iCtrlManager.EnemyTeam.Count - 1;
                break;
        }
        HUDDamage.Type healType = HUDDamage.Type.HEALHP;

        switch (treasure.HealBallType)
        {
            // HP and MP balls give RECOVERY times percent over 100 in integer math, so 250 at 30
            // percent gives 75; dead members are skipped. The loops run down to index 0, so the
            // amount later shown by AddHealBar is the one computed for index 0.
            case 0: // hp recovery
                for (int i = maxIndex; i >= 0; --i)
                {
                    healAmount = heals[i].CharAttr.HP_RECOVERY * treasure.healBallPercent / 100;

                    if (!heals[i].IsDead)
                    {
                        heals[i].SetHP(heals[i].CharAttr.HP + healAmount);

                        (heals[i] as PCController).UpdateCurrentHUDStatus();
                    }
                }
                healType = HUDDamage.Type.HEALHP;

                break;

            case 1: // mp recovery
                for (int i = maxIndex; i >= 0; --i)
                {
                    healAmount = heals[i].CharAttr.MP_RECOVERY * treasure.healBallPercent / 100;

                    if (!heals[i].IsDead)
                    {
                        heals[i].CharAttr.MP += healAmount;

                        (heals[i] as PCController).UpdateCurrentHUDStatus();
                    }
                }

                healType = HUDDamage.Type.HEALMP;

                break;
            case 2: // uc recovery
                {
                    // Charges each living member's UC through the HealBall path; healAmount ends
                    // as the last amount charged.
                    for (int i = maxIndex; i >= 0; --i)
                    {
                        if (!heals[i].IsDead)
                        {
                            (heals[i] as PCController).ChargingUC(UltraComboChargingType.HealBall, treasure.healBallPercent, out healAmount);
                            (heals[i] as PCController).UpdateCurrentHUDStatus();
                        }
                    }

                    healType = HUDDamage.Type.HEALUC;
                }
                break;
            case 3:
                {
                    // Heals only this hero: the effect value is computed against its attributes
                    // and split by the count parsed from StringAttr2; Attr1 0 heals HP, 1 heals
                    // MP.
                    FightEffect fEffect = treasure.treasureManager.pFEffect;
                    FightingFomula.Compute101TypeValue((int)fEffect.Attr2, fEffect.Value, CharAttr, out healAmount);
                    int times = 0;
                    int.TryParse(fEffect.StringAttr2, out times);
                    healAmount = healAmount / times;
                    int MPtype = (int)fEffect.Attr1;
                    {
                        switch (MPtype)
                        {
                            case 0:
                                SetHP(CharAttr.HP + healAmount);
                                healType = HUDDamage.Type.HEALHP;
                                break;
                            case 1:
                                CharAttr.MP += healAmount;
                                healType = HUDDamage.Type.HEALMP;
                                break;
                        }
                        UpdateCurrentHUDStatus();
                    }

                }
                break;
        }

        TELRIRELMainController.Instance.GameUI.AddHealBar(healAmount, transform, healType);
        ShowPickHealBallEffect(treasure.itemID, true);
    }

    /// <summary>
    /// 撿球特效
    /// </summary>
    private void ShowPickHealBallEffect(string itemID, bool isUsingItemID = true)
    {
        // 球在死亡時被撿不會有特效
        if (IsDead || !gameObject.activeSelf)
        {
            // No effect for a dead or inactive hero.
            return;
        }

        string healSfxName = string.Empty;
        if (isUsingItemID)
        {
            // Type 3 shows the HP effect, and the result is clamped to the three known effects.
            int healBallType = TELRIRELMainController.Instance.DropDataManager.GetHealBallTypeByItemID(itemID);

            // 如果球是範圍回必殺的 那PC身上也顯示回血
            if (healBallType == 3)
            {
                healBallType = 0;
            }
            healSfxName = healballSFXName[Mathf.Clamp(healBallType, 0, 2)];
        }
        else
        {
            // Without item lookup, itemID is the ball type as text, and only 0, 1 and 2 are
            // matched.
            if (itemID == "0")
            {
                healSfxName = healballSFXName[0];
            }
            else if (itemID == "1")
            {
                healSfxName = healballSFXName[1];
            }
            else if (itemID == "2")
            {
                healSfxName = healballSFXName[2];
            }
        }

        GameSFX sfx = SFXPools.Instance.GetPoolSFX(healSfxName, false, "SFX/BSC/");
        // The pooled effect is only placed here, at the hero's position and facing.
        if (sfx != null)
        {
            sfx.transform.position = Position;
            sfx.transform.forward = transform.forward;
        }
    }

    /// <summary>
    /// 目前的PC用掃寶箱雷達掃出哪個寶箱
    /// 多個寶箱時選擇與PC朝向夾角最小的寶箱
    /// </summary>
    private void LookingForChest()
    {
        if (TELRIRELMainController.Instance == null)
        {
            return;
        }

        // While a chest is selected, this only decides whether to drop it: moving past
        // UnselectChestDistance or turning out of the cone unselects it unless it is opening. No
        // new scan runs until the selection is cleared.
        if (TELRIRELMainController.Instance.SelectedChest != null)
        {
            if (!IsFacingThisObjectPos(Position, Face, TELRIRELMainController.Instance.SelectedChest, UnselectChestDistance)
                 && !TELRIRELMainController.Instance.SelectedChest.isOpening
               )
            {
                TELRIRELMainController.Instance.SelectedChest.UnselectChest(true);
            }

            return;
        }

        // IsFacingThisObjectPos also fills tempTargets, which is why it runs in the branch above
        // that returns, not inside the loop below.
        tempTargets.Clear();
        // Candidates lie within OpenChestDistance in a 60-degree cone. The one with the smallest
        // angle to the hero's forward wins, and each better one replaces the earlier selection.
        FightingFomula.CollectTargetByCircle_NoGC(Position, Face, OpenChestDistance, 60.0f, false, TELRIRELMainController.Instance.iCtrlManager.Chest, tempTargets);
        float savedAngleDiff = 360f;

        for (int i = 0; i < tempTargets.Count; i++)
        {
            // Inactive or non-interactable chests are ignored.
            if (tempTargets[i].UnityTransform.gameObject.activeSelf &&
                tempTargets[i].CanInterAct)
            {
                ChestController chest = tempTargets[i] as ChestController;

                if (TELRIRELMainController.Instance.SelectedChest == null)
                {
                    TELRIRELMainController.Instance.SelectedChest = chest;
                    TELRIRELMainController.Instance.GameUI.ToggleKeyDialog(true);
                    chest.ChangeRadarTexture(0);

                    Vector3 chestDir = chest.transform.position - this.transform.position;
                    savedAngleDiff = Vector3.Angle(this.transform.forward, chestDir);
                }
                else
                {
                    Vector3 chestDir = chest.transform.position - this.transform.position;
                    float curAngleDiff = Vector3.Angle(this.transform.forward, chestDir);

                    if (curAngleDiff < savedAngleDiff)
                    {
                        savedAngleDiff = curAngleDiff;
                        TELRIRELMainController.Instance.SelectedChest.UnselectChest(true);
                        TELRIRELMainController.Instance.SelectedChest = chest;
                        TELRIRELMainController.Instance.GameUI.ToggleKeyDialog(true);
                        chest.ChangeRadarTexture(0);
                    }
                }
            }
        }
    }

    public static bool IsFacingThisObjectPos(Vector3 MyPos, Vector3 MyForward, IController ic, float MaxDist)
    {
        // Runs the cone test on ic alone through a one-element list, then requires the squared
        // distance to be under MaxDist squared: MaxDist 4 gives 16, so a target 3 units away (9)
        // passes.
        var targets = new List<IController>();
        targets.Add(ic);
        // Clears the shared tempTargets, so no caller may be iterating it.
        tempTargets.Clear();
        FightingFomula.CollectTargetByCircle_NoGC(MyPos, MyForward, new Vector3(MaxDist, 0), 60.0f, false, targets, tempTargets, false);
        var sqrDis = (MyPos - ic.Position).sqrMagnitude;
        var sqrSearchDist = MaxDist * MaxDist;
        for (int i = 0; i < tempTargets.Count; ++i)
        {
            if (tempTargets[i].CanInterAct && sqrSearchDist > sqrDis)  //封印PC search的距離看看
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    public override void UpdateComponents()
    {
        base.UpdateComponents();

        // Every component update also refreshes the HUD bars.
        UpdateCurrentHUDStatus();
    }

    #region [ Cast Shadow ]
    private bool _castShadow = true;

    public bool castShadow
    {
        // Quality level 0 turns shadows off, whatever was set.
        get { return QualitySettings.GetQualityLevel() != 0 && _castShadow; }
        set { _castShadow = value; }
    }

    public void ResetCastShadow(bool yes)
    {
        // Stores the flag, then applies it to every non-null renderer; a wing renderer whose
        // original flag was false is left untouched.
        castShadow = yes;

        for (int i = 0, cnt = renderable.renderers.Count; i < cnt; ++i)
        {
            if (renderable.renderers[i] == null)
            {
                continue;
            }

            if (wingRenderable == null || CanCastShadows(renderable.renderers[i]))
            {
                renderable.renderers[i].castShadows = castShadow;
            }
        }
    }

    #endregion

    private bool CanUseMove2
    {
        // True after 0.5 seconds of moving with a stick push not marked as little, and false with
        // no joystick.
        get { return currentMoveTime > triggerMove2Time && (_pJoystick != null && !_pJoystick.littleAmount); }
    }

    public override void ClearAITarget(IController iCtrl)
    {
        if (AI == null)
        {
            return;
        }

        // Resets the AI when it was targeting or giving priority to iCtrl.
        if (AI.Target == iCtrl || AI.PrioritySceneObject == iCtrl)
        {
            AI.Reset();
        }
    }

    public override void AddAIWarning(ref AIWarning.Data warningData)
    {
        if (AI != null)
        {
            AI.AddWarningData(ref warningData);
        }
    }

    #region Nested type: MotionTask

    /// <summary>
    /// One queued input for the combo; equality compares Type only, so two tasks of the same type
    /// are equal.
    /// </summary>
    private class MotionTask
    {
        #region declare

        public enum MotionType
        {
            None = 0,
            Attack,
            Dodge,
        }

        #endregion declare

        #region implement

        public MotionType Type;
        public int PressCount;

        #region Equality Members

        public override bool Equals(object obj)
        {
            return Type == ((MotionTask)obj).Type;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Equality Members

        #endregion implement
    }

    #endregion Nested type: MotionTask

    #region [ ARAM Kill Info Nested type ]
    [System.Serializable]
    public struct ARAM_Kill_Info
    {
        /// <summary>
        /// Window in seconds on the control clock within which kills count toward a double or
        /// triple kill.
        /// </summary>
        const float twoKillTime = 10f;

        [SerializeField]
        int KillCount;
        [SerializeField]
        public int twoKillCount;
        [SerializeField]
        float twoKillTimer;
        [SerializeField]
        PCController m_ctrl;
        [SerializeField]
        string ctrlName;
        [SerializeField]
        CampType m_camp;
        [SerializeField]
        CampType o_camp;

        HUDGameUI gameUI;
        List<IController> Allys;
        List<PCController> onTimeKillList;
        int enemyCount;

        public ARAM_Kill_Info(List<IController> allys, PCController ctrl, CampType type, HUDGameUI GameUI, string Name, int enemyCount)
        {
            // Copies the ally list without this hero, so isAllyAllDeaded looks only at teammates.
            // The opposite camp is kept for announcer choices: PcCamp pairs with EnemyCamp and
            // back, and anything else with None.
            this.enemyCount = enemyCount;
            KillCount = 0;
            twoKillCount = 0;
            twoKillTimer = PauseController.Instance.CtrlTime;
            Allys = new List<IController>(allys);
            onTimeKillList = new List<PCController>(allys.Count);
            if (Allys.Contains(ctrl))
                Allys.Remove(ctrl);
            m_ctrl = ctrl;
            ctrlName = Name;
            m_camp = type;
            if (m_camp == CampType.EnemyCamp)
                o_camp = CampType.PcCamp;
            else if (m_camp == CampType.PcCamp)
                o_camp = CampType.EnemyCamp;
            else
                o_camp = CampType.None;
            gameUI = GameUI;
        }

        bool isAllyAllDeaded
        {
            get
            {
                // A missing or empty ally list counts as not all dead, so a hero with no teammates
                // never triggers the all-dead call.
                if (Allys == null || Allys.Count == 0)
                    return false;

                for (int i = 0; i < Allys.Count; i++)
                {
                    if (!Allys[i].IsDead)
                        return false;
                }
                return true;
            }
        }

        bool isMainPC
        {
            get
            {
                return Scene3D.Scene3DInstance.IsMainPC(m_ctrl.UnityTransform.gameObject);
            }
        }

        int GetOnTimeKillCount(PCController kill)
        {
            // Returns how many different victims fell in the current window. The list is emptied
            // when the window has passed or already holds every enemy. A new victim extends the
            // window by 10 seconds; a repeated victim neither counts again nor extends it. Kills
            // at 0 and 6 seconds give 1 then 2, and a kill at 20 seconds starts over at 1.
            float ctrltime = PauseController.Instance.CtrlTime;
            if (ctrltime > twoKillTimer || onTimeKillList.Count == enemyCount)
                onTimeKillList.Clear();
            bool flag = false;
            for (int i = onTimeKillList.Count - 1; i >= 0; i--)
            {
                if (onTimeKillList[i] == kill)
                {
                    flag = true;
                    break;
                }
            }
            if (flag == false)
            {
                twoKillTimer = ctrltime + twoKillTime;
                onTimeKillList.Add(kill);
            }
            return onTimeKillList.Count;
        }

        /// <summary>
        /// 在ARAM時 紀錄殺敵人
        /// 連續兩殺播出 LOL twokill
        /// </summary>
        public void AddKill(PCController other)
        {
            // The streak is announced first, then the timed count picks single, double or triple
            // kill; four or more timed kills add nothing here.
            KillCount++;
            ShowKillInfo(KillCount);
            twoKillCount = GetOnTimeKillCount(other);
            switch (twoKillCount)
            {
                case 1:
                    KillOne(other);
                    break;
                case 2:
                    gameUI.ARAM_SetDoubleKillInfo(m_ctrl);
                    PlaySound(HUDARAMInfo.ARAMInfos.ON_TIME_DOUBLE_KILL);
                    break;
                case 3:
                    gameUI.ARAM_SetTripleKillInfo(m_ctrl);
                    PlaySound(HUDARAMInfo.ARAMInfos.ON_TIME_TRIPLE_KILL);
                    break;
            }
        }

        void ShowKillInfo(int killCount)
        {
            if (gameUI == null)
                return;

            // Streaks of 1 or 2 show nothing; 3, 4, and 5 or more each get their own message and
            // voice.
            if (killCount > 5)
                killCount = 5;

            switch (killCount)
            {
                case 3:
                    gameUI.ARAM_SetKillInfo(m_ctrl, HUDARAMInfo.ARAMInfos.KILL_THREE);
                    PlaySound(HUDARAMInfo.ARAMInfos.KILL_THREE);
                    break;
                case 4:
                    gameUI.ARAM_SetKillInfo(m_ctrl, HUDARAMInfo.ARAMInfos.KILL_FOUR);
                    PlaySound(HUDARAMInfo.ARAMInfos.KILL_FOUR);
                    break;
                case 5:
                    gameUI.ARAM_SetKillInfo(m_ctrl, HUDARAMInfo.ARAMInfos.KILL_FIVE);
                    PlaySound(HUDARAMInfo.ARAMInfos.KILL_FIVE);
                    break;
            }
        }

        public void ShowDestroyTowerInfo()
        {
            if (gameUI == null)
                return;
            gameUI.ARAM_SetDestroyTowerInfo(m_ctrl, ctrlName, m_camp);
            PlaySound(HUDARAMInfo.ARAMInfos.DESTROY_TOWER, m_camp, isMainPC);
        }

        public void Dead()
        {
            // In order: all teammates dead gives the all-dead call, else the first-kill flag is
            // consumed, else the slain call plays. The streak goes back to 0 in every case.
            if (isAllyAllDeaded)
            {
                gameUI.ARAM_SetAllOurPlayerDeaded(m_camp);
                PlaySound(HUDARAMInfo.ARAMInfos.ALL_MPLAYER_DEAD, m_camp);
            }
            else if (TELRIRELMainController.ARAM_FirstKill)
            {
                TELRIRELMainController.SetFirstKill();
            }
            else
            {
                // Passes the opposite camp: a PcCamp hero that dies sends EnemyCamp, which the
                // main PC hears as its own hero slain.
                PlaySound(HUDARAMInfo.ARAMInfos.KILL_ONE, o_camp, isMainPC);
            }

            KillCount = 0;
        }

        void KillOne(PCController other)
        {
            if (gameUI == null)
                return;
            // Reads the victim's name from the victim's own killInfo.
            gameUI.ARAM_SetKillInfo(m_ctrl, ctrlName, m_camp, other, other.killInfo.ctrlName);
        }

        void PlaySound(HUDARAMInfo.ARAMInfos infos, CampType camp = CampType.None, bool isMainPC = false)
        {
            // Camp and the main-PC flag matter only for the tower and single-kill sounds; the
            // tower voice follows the camp of the hero that destroyed it.
            switch (infos)
            {
                case HUDARAMInfo.ARAMInfos.ALL_MPLAYER_DEAD:
                    TELRIRELMainController.Instance.lolSound.SetSound2(LoLSound.ESound2.Ace);
                    break;
                case HUDARAMInfo.ARAMInfos.DESTROY_TOWER:
                    if (camp == CampType.PcCamp)
                        Singleton<GameSoundManager>.Instance.PlaySoundSystemVoice("ARAM_EnDestroyed");
                    else if (camp == CampType.EnemyCamp)
                        Singleton<GameSoundManager>.Instance.PlaySoundSystemVoice("ARAM_Wedestroyed");
                    break;
                case HUDARAMInfo.ARAMInfos.KILL_ONE:
                    if (isMainPC)
                    {
                        if (camp == CampType.EnemyCamp)
                            TELRIRELMainController.Instance.lolSound.SetSound4(LoLSound.ESound4.YourHeroSlain);
                        else if (camp == CampType.PcCamp)
                            TELRIRELMainController.Instance.lolSound.SetSound4(LoLSound.ESound4.YouSlainEnemy);
                    }
                    else
                    {
                        if (camp == CampType.EnemyCamp)
                            TELRIRELMainController.Instance.lolSound.SetSound4(LoLSound.ESound4.AnAllySlain);
                        else if (camp == CampType.PcCamp)
                            TELRIRELMainController.Instance.lolSound.SetSound4(LoLSound.ESound4.EnemyHasSlain);
                    }
                    break;
                case HUDARAMInfo.ARAMInfos.KILL_THREE:
                    TELRIRELMainController.Instance.lolSound.SetSound3(LoLSound.ESound3.Godlike);
                    break;
                case HUDARAMInfo.ARAMInfos.KILL_FOUR:
                    TELRIRELMainController.Instance.lolSound.SetSound3(LoLSound.ESound3.Dominating);
                    break;
                case HUDARAMInfo.ARAMInfos.KILL_FIVE:
                    TELRIRELMainController.Instance.lolSound.SetSound3(LoLSound.ESound3.Legendary);
                    break;
                case HUDARAMInfo.ARAMInfos.ON_TIME_DOUBLE_KILL:
                    TELRIRELMainController.Instance.lolSound.SetSound1(LoLSound.ESound1.DoubleKill);
                    break;
                case HUDARAMInfo.ARAMInfos.ON_TIME_TRIPLE_KILL:
                    TELRIRELMainController.Instance.lolSound.SetSound1(LoLSound.ESound1.TripleKill);
                    break;
            }
        }
    }
    #endregion
}
