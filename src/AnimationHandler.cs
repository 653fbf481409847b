/*
 * Drives a character's Unity Animation component from per-pose data. At init it loads each pose's
 * clip and a dummy "_event" clip of the same length, which carries animation events built from the
 * data's hit, SFX, sound and other frames. Take names, timings, hit range and fly-item flags are
 * stored in arrays indexed by AnimationID. Play and CrossFade start a pose's clip and its event
 * clip together, release effects tied to the previous pose, and lock or unlock movement and
 * facing. Each frame Update zeroes the control bones before the animation samples them, and
 * LateUpdate passes the step the pose moved APControl to the CharController. Event callbacks spawn
 * pooled effects into six per-type buckets and play sounds, which the release methods later stop,
 * detach or destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnimationHandler : AnimationHandlerBase
{
    #region AnimationID Definition
    /// <summary>
    /// Non-negative values are slots in the 39-entry per-pose arrays below, and the pose list
    /// loaded at init is stored in this same order. VOID, HIT_MOVE and NONE are below zero and have
    /// no slot.
    /// </summary>
    public enum AnimationID
    {
        VOID = -3,
        HIT_MOVE = -2,
        NONE = -1,
        WAIT = 0,
        MOVE = 1,
        DEAD = 2,
        DEAD_WAIT = 3, DEAD_REVIVE = 4,
        HIT_BACK = 5, HIT_AIR_UP = 6, HIT_AIR_STAY = 7, HIT_AIR_DOWN = 8, HIT_AIR_DOWN_WAIT = 9, DODGE = 10, DODGE_ATTACK = 11,
        SECOND_DODGE = 12,
        ATTACK_01 = 13, ATTACK_02 = 14, ATTACK_03 = 15, ATTACK_04 = 16, ATTACK_05 = 17, ATTACK_06 = 18, ATTACK_07 = 19,
        ATTACK_08 = 20, ATTACK_09 = 21, ATTACK_10 = 22,
        SKILL_01 = 23, SKILL_02 = 24, SKILL_03 = 25, SKILL_04 = 26,
        POP_01 = 27, POP_02 = 28, OUT_01 = 29, EMO_01 = 30, EMO_02 = 31, OPEN_CHEST = 32,
        WINNINGPOSE = 33,
        BOSSIN = 34,
        SkillCtrlPose = 35,
        MOVE2 = 36,
        EXCHANGE_IN = 37,
        EXCHANGE_OUT = 38,
        /// <summary>
        /// COUNT matches the fixed array size of 39 used by the serialized per-pose arrays.
        /// </summary>
        COUNT = 39,
        /// <summary>
        /// Aliases share the numeric slot of ATTACK_01 and SKILL_01, so both names read and write
        /// the same array entries.
        /// </summary>
        NORMAL_ATK_1 = ATTACK_01,
        SKILL1 = SKILL_01
    }

    /// <summary>
    /// Each name is matched exactly against child transform names by SetupImportantTransforms, and
    /// the enum order gives the index into m_ImportantTransforms.
    /// </summary>
    public enum ImportantTransformKind
    {
        APControl = 0,
        Reference,
        T_GP,
        T_CA,
        Hipsd,
        Hips,
        Dummy012,
        bom,
        TopPos,
        Spine
    }

    /// <summary>
    /// The first six values index the six lists in m_SFXs, and the aliases below map onto those
    /// same lists rather than adding new ones.
    /// </summary>
    public enum ESFXType
    {
        BSCDestroyOnChangePose,
        BSCRemainOnChangePose,
        BSCRemainOnSamePose,
        Buff,
        FlyItem,
        Other,
        // Names the lobby characters use for the same six buckets.
        Normal = BSCDestroyOnChangePose,
        Effect = BSCRemainOnChangePose,
        Pose = BSCRemainOnSamePose,
        Shadow = Other
    }

    /// <summary>
    /// Each name pairs the wrap mode of the main take with that of its event clip. For example,
    /// ClampForeverOnce holds the pose on its last frame while the event clip plays once.
    /// </summary>
    public enum EWrapMode
    {
        ClampForeverOnce,
        LoopLoop,
        Once
    }
    #endregion

    /// <summary>
    /// Set to the same CharController as m_CharController in Init and passed as the sound owner in
    /// OnEventSound.
    /// </summary>
    protected IController owner;

    #region Fields
    private CharController m_CharController;

    /// <summary>
    /// Every transform under this object, including inactive ones, in GetComponentsInChildren
    /// order. It is parallel to TransformNamesForAttachBonePos.
    /// </summary>
    private Transform[] TransformsForAttachBonePos;
    /// <summary>
    /// Lowercased names at the same indexes as TransformsForAttachBonePos. FindBone and attached
    /// effects look bones up by these names.
    /// </summary>
    private string[] TransformNamesForAttachBonePos;

    /// <summary>
    /// One slot per ImportantTransformKind. A slot stays null when no child carries that exact
    /// name.
    /// </summary>
    private Transform[] m_ImportantTransforms;

    /// <summary>
    /// Becomes true once any pose's data has a FlyItem block, and nothing here sets it back to
    /// false.
    /// </summary>
    public bool HasFlyItem;
    /// <summary>
    /// Largest hit range across all poses set up so far. It only ever grows.
    /// </summary>
    public float HitMaxRange;

    protected bool LastEnableMove;

    /// <summary>
    /// Sound effects flagged by IP4 in OnEventSound. They are stopped when the pose changes or Stop
    /// is called.
    /// </summary>
    private BetterList<AudioObject> m_SEs = new BetterList<AudioObject>(0);

    /// <summary>
    /// Six lists, one for each of the first six ESFXType values. CreateCharacterPoolSFX adds to the
    /// list chosen by its type, and the release methods treat each list differently.
    /// </summary>
    [SerializeField]
    private List<GameSFX>[] m_SFXs = new List<GameSFX>[] { new List<GameSFX>(), 
        new List<GameSFX>(), new List<GameSFX>(), new List<GameSFX>(), 
        new List<GameSFX>(), new List<GameSFX>() };

    /// <summary>
    /// Multiplied into every Play and CrossFade speed and given to each new effect.
    /// ChangeAnimationSpeed does not update it.
    /// </summary>
    protected float m_fAnimationSpeed = 1.0f;

    /// <summary>
    /// Clip name of each pose slot. A null or empty entry means that slot has no pose, and Play and
    /// CrossFade then only record the ID and return false.
    /// </summary>
    [SerializeField]
    protected string[] m_TakeNames = new string[39];
    [SerializeField]
    protected float[] m_AnimationUsingTimes = new float[39];
    [SerializeField]
    protected float[] m_AnimationLoopingTimes = new float[39];
    /// <summary>
    /// Name of the dummy "_event" clip that carries this slot's animation events. It plays
    /// alongside the take in m_TakeNames.
    /// </summary>
    [SerializeField]
    protected string[] m_BscTakeNames = new string[39];
    [SerializeField]
    protected bool[] m_HasFlyItem = new bool[39];
    [SerializeField]
    protected float[] m_HitMaxRange = new float[39];
    #endregion

    #region Property
    /// <summary>
    /// Pose ID used to fetch the pose list from CommonData. _Init ignores a call that repeats the
    /// current value.
    /// </summary>
    public int MotionID { get; private set; }

    public AnimationID PlayingAnimationID { get; protected set; }

    /// <summary>
    /// Integer form of PlayingAnimationID for callers that only know the base class.
    /// </summary>
    public override int GetPlayingAnimationID { get { return (int)PlayingAnimationID; } }

    public float UsingTime { get; protected set; }

    public float LoopingTime { get; protected set; }

    #region Locker
    /// <summary>
    /// Cleared for every pose except WAIT, MOVE and MOVE2. While it is false, LateUpdate moves the
    /// character by the pose's art move.
    /// </summary>
    public bool EnableMove { get; protected set; }

    public void SetEnableMove(bool move) { EnableMove = move; }

    public bool EnableFace { get; set; }
    #endregion

    public CharController CharController { get { return m_CharController; } }

    /// <summary>
    /// Each index follows the declaration order of ImportantTransformKind. The getter returns null
    /// when that bone was not found.
    /// </summary>
    public Transform APControl { get { return m_ImportantTransforms[0]; } }
    public Transform Reference { get { return m_ImportantTransforms[1]; } }
    public Transform TGP { get { return m_ImportantTransforms[2]; } }
    public Transform TCA { get { return m_ImportantTransforms[3]; } }
    public Transform Hipsd { get { return m_ImportantTransforms[4]; } }
    public Transform Hips { get { return m_ImportantTransforms[5]; } }
    public Transform Spine { get { return m_ImportantTransforms[9]; } }
    public Transform TowerGun { get { return m_ImportantTransforms[6]; } }
    public Transform TowerGunHead { get { return m_ImportantTransforms[7]; } }
    public Transform TopPos { get { return m_ImportantTransforms[8]; } }

    /// <summary>
    /// Set from outside for one frame. UpdateTGPChild consumes it in LateUpdate and clears it back
    /// to null.
    /// </summary>
    public Transform BTGP { get; set; }

    /// <summary>
    /// The value comes from SetHitRangeAndFlyitemFlag and is 0 for any slot that was never set up.
    /// </summary>
    public float GetHitMaxRangeByAnimationID( AnimationID anid )
    {
        return m_HitMaxRange[(int)anid];
    }

    public bool IsFlyItemByAnimationID( AnimationID anid )
    {
        return m_HasFlyItem[(int)anid];
    }
    #endregion

    #region Init
    /// <summary>
    /// Both owner and m_CharController must be set before _Init, because later callbacks use them.
    /// </summary>
    public virtual void Init( int poseID, CharController cCtrl )
    {
        owner = cCtrl;
        m_CharController = cCtrl;
        _Init(poseID);
    }

    /// <summary>
    /// Builds the clips and per-slot data for MotionID. Entry i of the pose list becomes
    /// AnimationID slot i, so the list order must match the enum. Names missing from BscData leave
    /// their slot empty.
    /// </summary>
    private void SetupCharAnimations()
    {
        List<string> motions;
        if (!CommonData.Instance.TryGetPoseList(
            MotionID, TELRIRELMainController.Instance.ShortUlt, false, false, false, out motions))
        {
            DebugFight.LogError("poseID: " + MotionID + " is not exist .");
            return;
        }

        for (int i = 0; i < motions.Count; i++)
        {
            BscFullData bsc_full_data;
            if (CommonData.Instance.BscData.mFullDataList.TryGetValue(motions[i], out bsc_full_data))
            {
                _SetupCharAnimations(i, bsc_full_data);
            }
        }
    }

    public override void _Init( int iMotionID )
    {
        // A repeated ID returns at once, so the state reset below runs only when the pose ID
        // changes.
        if ( MotionID == iMotionID )
            return;

        MotionID = iMotionID;

        PlayingAnimationID = AnimationHandler.AnimationID.NONE;
        PlayingAnimationWrapMode = -1;
        EnableMove = true;
        EnableFace = true;

        // An Animation with no clips yet gets them built from the data. If clips already exist,
        // only the event clips are reset to their layer-1 defaults, found by the "_event" suffix
        // from _MakeEventName.
        if (m_Animation.GetClipCount() == 0)
        {
            SetupCharAnimations();
        }
        else
        {
            foreach (AnimationState animationState in m_Animation)
            {
                if (animationState.name.Contains("_event"))
                {
                    SetDefaultSetting(animationState);
                }
            }
        }

        // Clears the default clip and autoplay so that nothing plays until Play or CrossFade is
        // called.
        m_Animation.clip = null;
        m_Animation.playAutomatically = false;

        // AlwaysAnimate keeps the clips sampling, and their events firing, while the character is
        // off screen.
        m_Animation.cullingType = AnimationCullingType.AlwaysAnimate;
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        EnableMove = true;
        EnableFace = true;

        // Fills the bone arrays before anything reads APControl or FindBone.
        SetupImportantTransforms(gameObject,
            ref TransformNamesForAttachBonePos, ref m_ImportantTransforms, ref TransformsForAttachBonePos);

        // add automatic capsule support
        var capsule = collider as CapsuleCollider;
        var controller = collider as CharacterController;

        // Copies the root capsule or CharacterController size onto APControl when it has no
        // collider. The capsule's direction is 2 (Z axis) for a CapsuleCollider root and 1 (Y
        // axis) for a CharacterController root.
        if(capsule != null && APControl.gameObject.collider == null)
        {
            var apCapsule = APControl.gameObject.AddComponent<CapsuleCollider>();
            apCapsule.center = Vector3.zero;
            apCapsule.radius = capsule.radius;
            apCapsule.height = capsule.height;
            apCapsule.direction = 2;
        }
        else if(controller != null && APControl.gameObject.collider == null)
        {
            var apCapsule = APControl.gameObject.AddComponent<CapsuleCollider>();
            apCapsule.center = Vector3.zero;
            apCapsule.radius = controller.radius;
            apCapsule.height = controller.height;
            apCapsule.direction = 1;
        }
    }

    public static void SetupImportantTransforms( GameObject gameObject,
        ref string[] TransformNamesForAttachBonePos, ref Transform[] m_ImportantTransforms,
        ref Transform[] TransformsForAttachBonePos )
    {
        // Passing true includes inactive children. The root itself comes first in the returned
        // array.
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>(true);

        TransformNamesForAttachBonePos = new string[transforms.Length];

        string[] enumNames =
            Enum.GetNames(typeof(AnimationHandler.ImportantTransformKind));
        m_ImportantTransforms = new Transform[enumNames.Length];

        // The inner loop breaks at the first child whose name matches exactly, so with duplicate
        // names the one earliest in hierarchy order wins.
        for (int i = 0; i < enumNames.Length; ++i)
            for (int j = 0; j < transforms.Length; ++j)
                if (transforms[j].name == enumNames[i])
                {
                    m_ImportantTransforms[i] = transforms[j];
                    break;
                }


        for (int k = 0; k < transforms.Length; ++k)
        {
            // Names are lowercased here, so FindBone only matches a lowercase boneName.
            TransformNamesForAttachBonePos[k] = transforms[k].name.ToLower();
        }

        TransformsForAttachBonePos = transforms;
    }

    protected virtual void Update()
    {
        // Runs before Unity samples the animation. _SetArtMove resets the control bones here so
        // that whatever offset the clip puts on APControl this frame can be read in LateUpdate.
        CharAnimationUpdate();
        _SetArtMove();
    }

    /// <summary>
    /// 真正更新Bone01 的Bone Name"T_GP"
    /// 是在很後面,但是因為我們用的是skinned mesh.
    /// 所以以下abf這段script強制更新t_gp
    /// </summary>
    private void UpdateTGPChild()
    {
        // Moves the character to BTGP's world position and sets its facing to BTGP.right turned by
        // 270 degrees about Y. BTGP is then cleared, so each assignment has effect for one frame
        // only.
        if (BTGP != null)
        {
            if (m_CharController != null)
            {
                m_CharController.SetPosition(BTGP.position);
                m_CharController.Face = Quaternion.Euler(0, 270, 0) * BTGP.right;
            }

            BTGP = null;
        }
    }

    /// <summary>
    /// Each child of TCA is snapped onto TCA and turned to face the opposite way from TCA's
    /// forward.
    /// </summary>
    private void UpdateTCAChild()
    {
        if (TCA != null)
        {
            for (int i = 0; i < TCA.childCount; i++)
            {
                Transform child = TCA.GetChild(i);

                child.localPosition = Vector3.zero;
                child.forward = -TCA.forward;
            }
        }
    }

    private void LateUpdate()
    {
        UpdateTGPChild();
        UpdateTCAChild();

        // Traps never take an art move. When movement is unlocked, the art-move values are cleared
        // every frame so that a stale step cannot carry over.
        if (m_CharController != null && !(m_CharController is TrapController))
        {
            if (!EnableMove)
            {
                ProcessArtMove();
            }
            else
            {
                m_CharController.APControlDirectionVector = Vector3.zero;
                m_CharController.APControlMoveDistance = 0f;
                m_CharController.EnablePersonalParticles(true);
            }
        }
    }

    protected virtual void CharAnimationUpdate() { }

    #region TCA相關
    /// <summary>
    /// Restores the TCA pose saved by _SetArtMove before it zeroed TCA for this frame.
    /// </summary>
    public void SetLastTCA()
    {
        TCA.localPosition = lastTCAlocalPosition;
        TCA.localEulerAngles = lastTCAlocalEulerAngles;
    }

    public void SetTCAZero()
    {
        TCA.localPosition = Vector3.zero;
        TCA.localEulerAngles = Vector3.zero;
    }

    Vector3 lastTCAlocalPosition;
    Vector3 lastTCAlocalEulerAngles;
    #endregion

    /// <summary>
    /// While a pose locks movement, moves the character by the art-move the animation plays.
    /// </summary>
    protected virtual void ProcessArtMove()
    {
        // The pose carries APControl away from the character; the character takes that step on
        // the ground (the next move) and APControl comes back under it.
        if (APControl == null)
            return;
        // Only the horizontal part is used. For example, APControl at (2,1,3) with the character
        // at (0,0,0) gives a step of (2,0,3) with distance about 3.61.
        Vector3 move = APControl.position - transform.position;
        move.y = 0f;
        m_CharController.APControlDirectionVector = move;
        m_CharController.APControlMoveDistance = move.magnitude;
        APControl.localPosition = Vector3.zero;
    }

    private void _SetArtMove()
    {
        if (TCA != null)
        {
            // The animated TCA values are saved before zeroing, so SetLastTCA can bring them back
            // later.
            lastTCAlocalPosition = TCA.localPosition;
            lastTCAlocalEulerAngles = TCA.localEulerAngles;
            SetTCAZero();
        }

        if (Reference != null)
        {
            // Resets Reference to a fixed 270-degree X rotation at the origin each frame, before
            // the clip samples it.
            Reference.localEulerAngles = new Vector3(270, 0, 0);
            Reference.localPosition = Vector3.zero;
        }

        if (APControl != null)
        {
            APControl.localPosition = Vector3.zero;
            APControl.localEulerAngles = Vector3.zero;
            APControl.localScale = Vector3.one;
        }
    }

    public override bool IsPlaying( int ID )
    {
        return IsPlaying((AnimationID)ID);
    }

    /// <summary>
    /// True only when this ID is the current pose and its clip is still before the threshold time
    /// or is looping. A missing clip is logged and counts as not playing.
    /// </summary>
    public virtual bool IsPlaying( AnimationID animeID )
    {
        if (string.IsNullOrEmpty(m_TakeNames[(int)animeID]))
            return false;

        if (m_Animation.isPlaying)
        {
            if (m_Animation[m_TakeNames[(int)animeID]] == null)
            {
                DebugFight.LogError(m_TakeNames[(int)animeID] + " is not exist.");
                return false;
            }

            // HIT_AIR_DOWN draws a new threshold between 0.1 and 1.0 on each call, so it can
            // report finished partway through its clip.
            float times = 1.0f;
            if (animeID == AnimationID.HIT_AIR_DOWN)
                times = UnityEngine.Random.Range(0.1f, 1.0f);//random range

            return PlayingAnimationID == animeID &&
                ((m_Animation[m_TakeNames[(int)animeID]].normalizedTime < times) ||
                (m_Animation[m_TakeNames[(int)animeID]].wrapMode == WrapMode.Loop));
        }

        return false;
    }

    /// <summary>
    /// Returns false for an empty slot. Otherwise it reads the wrap mode the last Play or CrossFade
    /// gave that clip.
    /// </summary>
    public bool IsLoop(AnimationID animeID)
    {
        string animationName = m_TakeNames[(int)animeID];
        if (string.IsNullOrEmpty(animationName))
            return false;

        return m_Animation[animationName].wrapMode == WrapMode.Loop;
    }

    #region Play Animation
    public void Stop()
    {
        // VOID is compared with the current pose, which is never VOID once a pose has played, so
        // the full release runs, including bucket 2 and tracked sounds.
        ReleaseSomeBSCAssets(AnimationID.VOID);
        m_Animation.Stop();
        // Disabling the component stops Update and LateUpdate. The next _Play or _CrossFade
        // enables it again.
        enabled = false;
    }

    public bool IsSkillAnimation(AnimationID animeID)
    {
        return animeID == AnimationID.SKILL_01 || animeID == AnimationID.SKILL_02 ||
            animeID == AnimationID.SKILL_03 || animeID == AnimationID.SKILL_04;
    }

    public override bool Play(int ID, int eWrapMode)
    {
       return Play((AnimationID)ID, false, (EWrapMode)eWrapMode);
    }

    /// <summary>
    /// Plays when forced or when the pose is not running. A running SKILL_01 to SKILL_04 is
    /// restarted even without force.
    /// </summary>
    public virtual bool Play( AnimationID animeID, bool bForcePlay = false,
                              EWrapMode eWrapMode = EWrapMode.ClampForeverOnce )
    {
        if ( ((bForcePlay) || (!IsPlaying(animeID))) || (IsPlaying(animeID) && IsSkillAnimation(animeID)) )
        {
            return _Play(animeID, 1.0f, eWrapMode);
        }
        return false;
    }

    /// <summary>
    /// Same as Play but with a caller-given speed. For example, atkspeed 1.5 with m_fAnimationSpeed
    /// 0.8 plays at 1.2.
    /// </summary>
    public virtual bool PlayA( AnimationID animeID, float atkspeed, bool bForcePlay = false,
                              EWrapMode eWrapMode = EWrapMode.ClampForeverOnce )
    {
        if ( ((bForcePlay) || (!IsPlaying(animeID))) || (IsPlaying(animeID) && IsSkillAnimation(animeID)) )
        {
            return _Play(animeID, atkspeed, eWrapMode);
        }
        return false;
    }

    /// <summary>
    /// Both values are set to the current position each time a pose starts, including when its take
    /// is empty.
    /// </summary>
    public void ResetArtMove()
    {
        vOriPos = transform.position;
        vRefPos = transform.position;
    }

    public Vector3 vOriPos = Vector3.zero;//artMove位置
    public Vector3 vRefPos = Vector3.zero;//artMove位置

    private bool _Play(AnimationID animeID, float atkspeed, EWrapMode eWrapMode = EWrapMode.ClampForeverOnce)
    {
        // An empty slot still records the requested ID and wrap mode, so IsPlaying and callers see
        // the new pose even though no clip runs.
        if (string.IsNullOrEmpty(m_TakeNames[(int)animeID]) || string.IsNullOrEmpty(m_BscTakeNames[(int)animeID]))
        {
            DebugFight.LogWarning(string.Format("Animation ID ({0}) Take Name is Empty!", animeID.ToString()));

            PlayingAnimationID = animeID;
            PlayingAnimationWrapMode = (int)eWrapMode;
            ResetArtMove();

            return false;
        }

        if (m_Animation[m_TakeNames[(int)animeID]] == null)
        {
            DebugFight.LogError(m_TakeNames[(int)animeID] + " is not exist.");
            return false;
        }

        if (!enabled)
        {
            enabled = true;
        }

        // Runs while PlayingAnimationID still holds the old pose, so it can tell a restart of the
        // same pose from a change of pose.
        ReleaseSomeBSCAssets(animeID);

        // MotionEndProcess runs before PlayingAnimationID changes, so an override sees the old
        // pose as current and the new one as its argument.
        if (PlayingAnimationID != AnimationID.NONE)
        {
            if (animeID == PlayingAnimationID)
            {
                m_Animation.Stop(m_TakeNames[(int)PlayingAnimationID]);
            }

            //這是處理當沒有走MotionEnd的時候
            if (TELRIRELMainController.Instance != null)
                MotionEndProcess(animeID,
                    TELRIRELMainController.Instance.IsMotionLog ?
                    ("_Play change:" + PlayingAnimationID + " => " + animeID) : string.Empty);

            // The old event clip is stopped so its remaining events do not fire during the new
            // pose.
            m_Animation.Stop(m_BscTakeNames[(int)PlayingAnimationID]);
        }

        atkspeed *= m_fAnimationSpeed;

        PlayingAnimationID = animeID;
        PlayingAnimationWrapMode = (int)eWrapMode;
        ResetArtMove();

        WrapMode animeWrapMode = WrapMode.Default;
        WrapMode bscWrapMode = WrapMode.Default;
        // Maps the paired mode onto the main take and the event clip. Any value outside the three
        // cases leaves both at WrapMode.Default.
        switch (eWrapMode)
        {
            case EWrapMode.ClampForeverOnce:
                animeWrapMode = WrapMode.ClampForever;
                bscWrapMode = WrapMode.Once;
                break;
            case EWrapMode.LoopLoop:
                animeWrapMode = WrapMode.Loop;
                bscWrapMode = WrapMode.Loop;
                break;
            case EWrapMode.Once:
                animeWrapMode = WrapMode.Once;
                bscWrapMode = WrapMode.Once;
                break;
        }
        m_Animation[m_TakeNames[(int)PlayingAnimationID]].wrapMode = animeWrapMode;
        m_Animation[m_TakeNames[(int)PlayingAnimationID]].speed = atkspeed;
        m_Animation[m_BscTakeNames[(int)PlayingAnimationID]].wrapMode = bscWrapMode;
        m_Animation[m_BscTakeNames[(int)PlayingAnimationID]].speed = atkspeed;
        // Rewinds the main take, so replaying the same pose starts from frame 0.
        m_Animation[m_TakeNames[(int)PlayingAnimationID]].time = 0f;

        // StopAll clears every other state first. The event clip is started after it so that it is
        // not stopped by the same call.
        m_Animation.Play(m_TakeNames[(int)PlayingAnimationID], PlayMode.StopAll);
        m_Animation.Play(m_BscTakeNames[(int)PlayingAnimationID]);

        // Runs only on success, so a failed play leaves the previous lock flags in place.
        _LockMoveAndFace();

        return true;
    }

    /// <summary>
    /// 動作結束的事件,給CharController呼叫
    /// </summary>
    /// <param name="nextAnID">就是下一個要播放的動作ID</param>
    protected virtual void MotionEndProcess(AnimationID nextAnID, string msg) { }

    /// <summary>
    /// 暫時，在播放正在播放的動作的時候。
    /// 提早釋放掉玩家的依附特效比較不會有BUG
    /// 目前是提高單位動作帶的特效或聲音
    /// 不提高SFX(1)和SFX(4)
    /// </summary>
    protected void ReleaseSomeBSCAssets(AnimationID animeID)
    {
        // List 0 is the destroy-on-change bucket. When the same pose is replayed, its looping
        // effects keep running, and _OnEventSFX replays them rather than spawning copies. Effects
        // are stopped but not removed from the list here.
        List<GameSFX> gameSFXList = m_SFXs[0];
        for (int i = gameSFXList.Count - 1; i >= 0; --i)
        {
            GameSFX value = gameSFXList[i];
            if (value == null)
                continue;

            if (PlayingAnimationID == animeID && value.loop)
                continue;

            value.StopNotImmediate();
        }

        // Replaying the same pose ends here, so same-pose effects in bucket 2 and tracked sounds
        // survive the restart.
        if (PlayingAnimationID == animeID)
            return;

        gameSFXList = m_SFXs[2];
        for (int i = gameSFXList.Count - 1; i >= 0; --i)
        {
            GameSFX value = gameSFXList[i];
            if (value == null)
                continue;

            value.StopNotImmediate();
        }

        ReleaseSEs();
    }

    /// <summary>
    /// Unlike Play, a running skill pose is not restarted unless bForcePlay is set.
    /// </summary>
    public bool CrossFade(AnimationID animeID, bool bForcePlay = false,
                          EWrapMode eWrapMode = EWrapMode.ClampForeverOnce)
    {
        if ((bForcePlay) || (!IsPlaying(animeID)))
        {
            return _CrossFade(animeID, 1.0f, eWrapMode);
        }

        return false;
    }

    public bool CrossFadeA(AnimationID animeID, float atkspeed, bool bForcePlay = false,
                          EWrapMode eWrapMode = EWrapMode.ClampForeverOnce)
    {
        if ((bForcePlay) || (!IsPlaying(animeID)))
        {
            return _CrossFade(animeID, atkspeed, eWrapMode);
        }

        return false;
    }

    /// <summary>
    /// Fade time in seconds used by every CrossFade.
    /// </summary>
    public const float fCrossfadeMaxTime = 0.30f;

    private bool _CrossFade(AnimationID animeID, float atkspeed, EWrapMode eWrapMode = EWrapMode.ClampForeverOnce)
    {
        // NONE is accepted as a no-op success. The state and current pose stay as they were.
        if (animeID == AnimationID.NONE)
            return true;

        if (string.IsNullOrEmpty(m_TakeNames[(int)animeID]) || string.IsNullOrEmpty(m_BscTakeNames[(int)animeID]))
        {
            DebugFight.LogWarning(string.Format("Cannot Play ({0}) !! Take Name is Empty.", animeID.ToString()));

            PlayingAnimationID = animeID;
            PlayingAnimationWrapMode = (int)eWrapMode;
            ResetArtMove();

            return false;
        }

        if (m_Animation[m_TakeNames[(int)animeID]] == null)
        {
            DebugFight.LogError(m_TakeNames[(int)animeID] + " is not exist.");
            return false;
        }

        if (!enabled)
        {
            enabled = true;
        }

        ReleaseSomeBSCAssets(animeID);

        if (PlayingAnimationID != AnimationID.NONE)
        {
            if (animeID == PlayingAnimationID)
            {
                m_Animation.Stop(m_TakeNames[(int)PlayingAnimationID]);
            }

            //這是處理當沒有走MotionEnd的時候
            if (TELRIRELMainController.Instance != null)
                MotionEndProcess(animeID,
                    TELRIRELMainController.Instance.IsMotionLog ?
                    ("_CrossFade change:" + PlayingAnimationID + " => " + animeID) : string.Empty);

            m_Animation.Stop(m_BscTakeNames[(int)PlayingAnimationID]);
        }

        atkspeed *= m_fAnimationSpeed;

        PlayingAnimationID = animeID;
        PlayingAnimationWrapMode = (int)eWrapMode;
        ResetArtMove();

        WrapMode animeWrapMode = WrapMode.Default;
        WrapMode bscWrapMode = WrapMode.Default;
        switch (eWrapMode)
        {
            case EWrapMode.ClampForeverOnce:
                animeWrapMode = WrapMode.ClampForever;
                bscWrapMode = WrapMode.Once;
                break;
            case EWrapMode.LoopLoop:
                animeWrapMode = WrapMode.Loop;
                bscWrapMode = WrapMode.Loop;
                break;
            case EWrapMode.Once:
                animeWrapMode = WrapMode.Once;
                bscWrapMode = WrapMode.Once;
                break;
            default:
                break;
        }
        m_Animation[m_TakeNames[(int)PlayingAnimationID]].wrapMode = animeWrapMode;
        m_Animation[m_TakeNames[(int)PlayingAnimationID]].speed = atkspeed;
        m_Animation[m_BscTakeNames[(int)PlayingAnimationID]].wrapMode = bscWrapMode;
        m_Animation[m_BscTakeNames[(int)PlayingAnimationID]].speed = atkspeed;
        m_Animation[m_TakeNames[(int)PlayingAnimationID]].time = 0f;

        // Blends the main take in over 0.3 seconds, while the event clip starts at once so its
        // events keep the same timing as in _Play.
        m_Animation.CrossFade(m_TakeNames[(int)PlayingAnimationID], fCrossfadeMaxTime, PlayMode.StopAll);
        m_Animation.Play(m_BscTakeNames[(int)PlayingAnimationID]);

        _LockMoveAndFace();

        return true;
    }
    #endregion

    protected void _LockMoveAndFace()
    {
        // Only the wait and move poses leave movement and facing free. Every other pose, including
        // hits, attacks and skills, locks both until one of those three plays.
        switch (PlayingAnimationID)
        {
            case AnimationID.WAIT:
            case AnimationID.MOVE:
            case AnimationID.MOVE2:
                EnableMove = true;
                EnableFace = true;
                LastEnableMove = true;
                break;
            default:
                EnableMove = false;
                EnableFace = false;
                LastEnableMove = false;
                break;
        }
    }

    #region Get AnimationClip
    public AnimationClip GetAnimationClip( AnimationID animeID )
    {
        // Reads the AnimationState by the slot's take name.
        return m_Animation[GetAnimationName(animeID)].clip;
    }

    public string GetAnimationName( AnimationID animeID )
    {
        return m_TakeNames[(int)animeID];
    }

    public float GetAnimationUsingTime( AnimationID animeID )
    {
        return m_AnimationUsingTimes[(int)animeID];
    }

    public float GetAnimationLoopingTime( AnimationID animeID )
    {
        return m_AnimationLoopingTimes[(int)animeID];
    }

    public string GetAnimationEventName( AnimationID animeID )
    {
        return m_BscTakeNames[(int)animeID];
    }
    #endregion

    #region SFX
    /// <summary>
    /// Defaults bAmountControll to true for the pool lookup.
    /// </summary>
    public GameSFX CreateCharacterPoolSFX
        (string fileName, Game.ETransformType eTransformType, ESFXType eSFXType)
    {
        return CreateCharacterPoolSFX(fileName, eTransformType, eSFXType, true);
    }

    public GameSFX CreateCharacterPoolSFX
        (string fileName, Game.ETransformType eTransformType, ESFXType eSFXType, bool bAmountControll)
    {
        // Pulls from the SFX pool under "SFX/BSC/". An empty name yields null, and then nothing is
        // attached or tracked.
        GameSFX value = (string.IsNullOrEmpty(fileName)) ? null : SFXPools.Instance.GetPoolSFX(fileName, bAmountControll, "SFX/BSC/");
        if (value != null)
        {
            AttachBonePosition apSFX = value.GetComponent<AttachBonePosition>();
            if (apSFX != null)
            {
                // Effects with AttachBonePosition are unparented and given the bone arrays. If
                // attaching with no bone name fails, they attach to APControl instead.
                apSFX.transform.parent = null;
                apSFX.Target = gameObject;
                apSFX.transforms = TransformsForAttachBonePos;
                apSFX.transformNames = TransformNamesForAttachBonePos;

                if (!apSFX.Attach(eSFXType == ESFXType.FlyItem, (string)null))
                {
                    apSFX.Attach(eSFXType == ESFXType.FlyItem, APControl);
                }
            }
            else
            {
                // Effects without AttachBonePosition start at the character's position and facing.
                // Transform types other than the two handled here stay unparented in world space.
                value.transform.position = transform.position;
                value.transform.forward = transform.forward;

                switch (eTransformType)
                {
                    case Game.ETransformType.AttachTransform:
                        FakeParentManager.Instance.Add(value, gameObject);
                        break;
                    case Game.ETransformType.Parent:
                        value.transform.parent = transform;
                        value.transform.localScale = Vector3.one;
                        break;
                }

            }

            value.Owner = this;

            if (m_CharController)
            {
                value.Setlayer(m_CharController.eICtrlType);
            }

            value.PlaySpeed = m_fAnimationSpeed;
            // The effect joins the bucket for its type, which decides whether a pose change stops
            // it, detaches it or leaves it running.
            m_SFXs[(int)eSFXType].Add(value);
        }

        return value;
    }
    #endregion

    #region Animation Delegate
    public string GetAtkPoseName()
    {
        // Take name of the current pose.
        return m_TakeNames[(int)PlayingAnimationID];
    }
    #endregion

    #region On Event Functions

    /// <summary>
    /// IP1 is the transform type and IP3 the bucket. Any looping effect in bucket 0 whose object
    /// name equals SP1 is replayed instead of spawning a new one. Non-looping matches are ignored,
    /// so a new instance is created for them.
    /// </summary>
    private void _OnEventSFX(string SP1, int IP1, int IP3)
    {
        if (string.IsNullOrEmpty(SP1)) return;

        bool bLoop = false;
        List<GameSFX> sfx_list = m_SFXs[(int)ESFXType.BSCDestroyOnChangePose];
        for (int i = 0, imax = sfx_list.Count; i < imax; ++i)
        {
            GameSFX gameSFX = sfx_list[i];

            if (gameSFX != null && gameSFX.gameObject.name == SP1)
            {
                if (gameSFX.loop)
                {
                    bLoop = true;

                    gameSFX.Play();
                }
            }
        }

        if (!bLoop)
        {
            GameSFX gameSFX = CreateCharacterPoolSFX(SP1, (Game.ETransformType)IP1, (ESFXType)IP3);
            if ( gameSFX == null )
                return;

            gameSFX.Play();
        }
    }

    /// <summary>
    /// Triggers the current room's thunder controller once, if the room has one.
    /// </summary>
    private void _OnEventSFX(string SP1)
    {
        if (Scene3D.Scene3DInstance.Dungeon.CurrentRoom.thunderCtrl != null)
        {
            Scene3D.Scene3DInstance.Dungeon.CurrentRoom.thunderCtrl.DoOnce();
        }
    }

    /// <summary>
    /// Forwards the QTE type, floats and IP2 to the game UI, if a UI exists.
    /// </summary>
    private void _OnEventSFX(string SP1, int IP1, int IP2, float FP1, float FP2, float FP3, float FP4, float FP5, float FP6, float FP7)
    {
        if (Scene3D.Scene3DInstance.GameUI != null)
        {
            Scene3D.Scene3DInstance.GameUI.AddQTE((HUDQTE.QTE_Type)IP1, FP1, FP2, IP2, FP3, FP4, FP5, FP6, FP7);
        }
    }

    /// <summary>
    /// Event handler named in _AddAnimationEvent. The string "ThunderCall" or "QTE" in SP1 selects
    /// a special action. Any other frame spawns up to two effects, one from SP1/IP1/IP3 and one
    /// from SP2/IP2/IP4, and an empty name skips its effect.
    /// </summary>
    protected void OnEventSFX(AnimationEvent evt)
    {
        BscFrameData bscFramedata = CommonData.Instance.BscData.GetBscFrameData(evt);

        if(bscFramedata.SP1 == "ThunderCall")
        {
            _OnEventSFX(bscFramedata.SP1);
            return;
        }

        if (bscFramedata.SP1 == "QTE")
        {
            _OnEventSFX(bscFramedata.SP1, bscFramedata.IP1, bscFramedata.IP2, bscFramedata.FP1, bscFramedata.FP2, bscFramedata.FP3, bscFramedata.FP4, bscFramedata.FP5, bscFramedata.FP6, bscFramedata.FP7);
            return;
        }

        _OnEventSFX(bscFramedata.SP1, bscFramedata.IP1, bscFramedata.IP3);
        _OnEventSFX(bscFramedata.SP2, bscFramedata.IP2, bscFramedata.IP4);
    }

    /// <summary>
    /// Rate is a percentage: Random.value*100 is compared with it. For example, rate 30 passes
    /// about 30% of the time, and 100 always passes.
    /// </summary>
    public static bool CheckVoiceRate( int rate )
    {
        if (UnityEngine.Random.value * 100 > rate)
            return false;
        return true;
    }

    protected virtual void OnEventSound(AnimationEvent evt)
    {
        BscFrameData bscFramedata = CommonData.Instance.BscData.GetBscFrameData(evt); //responsible for SE

        // SP4 is the sound effect. With IP4 0 it plays untracked. Otherwise the returned
        // AudioObject is kept in m_SEs, so ReleaseSEs stops it on a pose change.
        if (bscFramedata.IP4 == 0)
        {
            TELRIRELMainController.Instance.PlayObjectSound(owner, gameObject,
             bscFramedata.SP4, GameSoundManager.SEFolderPath, GameSoundManager.DefaultCategories[3], 0f,
             false);
        }
        else
        {
            AudioObject se = TELRIRELMainController.Instance.PlayObjectSound(owner, gameObject,
                bscFramedata.SP4, GameSoundManager.SEFolderPath, GameSoundManager.DefaultCategories[3], 0f,
                true);
            if (se != null)
                m_SEs.Add(se);
        }

        // IP1 is the percent chance that a voice line plays at all.
        if (!CheckVoiceRate(bscFramedata.IP1))
            return;

        float FPMax = 0.0f;
        PCController pc = m_CharController as PCController;
        // Only a friendly PC in POP_01 passes 1.5 instead of 0 as the float argument of the voice
        // call.
        if ( pc != null && pc.teamType == PCController.TeamType.Friend &&
            PlayingAnimationID == AnimationID.POP_01 )
            FPMax = 1.5f;

        // Picks 0, 1 or 2 with equal chance and plays voice SP1, SP2 or SP3. If the chosen slot is
        // empty, no voice plays and no other slot is tried.
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                if (!string.IsNullOrEmpty(bscFramedata.SP1))
                {
                    TELRIRELMainController.Instance.PlayObjectSound(owner, gameObject,
                        bscFramedata.SP1, GameSoundManager.VoiceFolderPath, GameSoundManager.DefaultCategories[1], FPMax,
                        false);
                }
                break;
            case 1:
                if (!string.IsNullOrEmpty(bscFramedata.SP2))
                {
                    TELRIRELMainController.Instance.PlayObjectSound(owner, gameObject,
                        bscFramedata.SP2, GameSoundManager.VoiceFolderPath, GameSoundManager.DefaultCategories[1], FPMax,
                        false);
                }
                break;
            case 2:
                if (!string.IsNullOrEmpty(bscFramedata.SP3))
                {
                    TELRIRELMainController.Instance.PlayObjectSound(owner, gameObject,
                        bscFramedata.SP3, GameSoundManager.VoiceFolderPath, GameSoundManager.DefaultCategories[1], FPMax,
                        false);
                }
                break;
        }
    }
    #endregion

    public virtual void OnDestroy()
    {
        // Every tracked effect object in all six buckets is destroyed along with the character,
        // not returned to the pool.
        foreach (List<GameSFX> gameSFXList in m_SFXs)
        {
            foreach (GameSFX value in gameSFXList)
            {
                if (value == null)
                    continue;

                GameObject.Destroy(value.gameObject);
            }

            gameSFXList.Clear();
        }

        MRelease.ClearAllObjectPoint(this);
    }
    /// <summary>
    /// Sets the slot to the largest FP2+FP5 among all frames of its Hit blocks. For example, frames
    /// with 3+0.5 and 2+2 give 4. The loop stops at the first FlyItem block, so Hit blocks after it
    /// are not scanned.
    /// </summary>
    protected void SetHitRangeAndFlyitemFlag(int animatID, BscFullData bsc_full_data)
    {
        m_HasFlyItem[animatID] = false;
        m_HitMaxRange[animatID] = 0f;
        for (int i = 0; i < bsc_full_data.mDataList.Count; i++)
        {
            if (bsc_full_data.mDataList[i].mDataType == BscDataType.Hit)
            {
                var bscframe = bsc_full_data.mDataList[i];
                for (int j = 0; j < bscframe.mFrameDataList.Count; j++)
                {
                    var hitrange_effect_value = bscframe.mFrameDataList[j];
                    float range = hitrange_effect_value.FP2 + hitrange_effect_value.FP5;
                    if(range > m_HitMaxRange[animatID])
                    {
                        //把所有hit frame中,最大的range記錄
                        m_HitMaxRange[animatID] = range;
                    }
                }
            }

            if (bsc_full_data.mDataList[i].mDataType == BscDataType.FlyItem )
            {
                m_HasFlyItem[animatID] = true;
                HasFlyItem = true;
                break;
            }
        }

        // The handler-wide HitMaxRange keeps the maximum over every slot set up.
        if (m_HitMaxRange[animatID] > HitMaxRange)
        {
            HitMaxRange = m_HitMaxRange[animatID];
        }
    }

    private void _SetupCharAnimations(int animatID, BscFullData bsc_full_data)
    {
        // The first block must be the Take block. Otherwise the slot is left empty.
        if (bsc_full_data.mDataList[0].mDataType != BscDataType.Take)
        {
            DebugFight.LogError(string.Format("STake({0}). first attribute must be [take].", bsc_full_data.STakeName));
            return;
        }

        if (string.IsNullOrEmpty(bsc_full_data.TakeName))
            return;

        // Loads the clips before the names are stored. If loading fails, the names are still set
        // but no state exists, so both times below become 0.
        _AddAnimationClip(bsc_full_data);

        m_TakeNames[animatID] = bsc_full_data.TakeName;
        m_BscTakeNames[animatID] = _MakeEventName(bsc_full_data.mActionName);

        // A data time of 0 means use the clip length. For example, a 2.4 s clip with UsingTime 0
        // stores 2.4, and UsingTime 1.8 stores 1.8.
        if (m_Animation[bsc_full_data.TakeName] == null)
        {
            m_AnimationUsingTimes[animatID] = 0f;
        }
        else if (bsc_full_data.UsingTime == 0f)
        {
            m_AnimationUsingTimes[animatID] = m_Animation[bsc_full_data.TakeName].clip.length;
        }
        else
        {
            m_AnimationUsingTimes[animatID] = bsc_full_data.UsingTime;
        }

        if (m_Animation[bsc_full_data.TakeName] == null)
        {
            m_AnimationLoopingTimes[animatID] = 0f;
        }
        else if (bsc_full_data.LoopingTime == 0f)
        {
            m_AnimationLoopingTimes[animatID] = m_Animation[bsc_full_data.TakeName].clip.length;
        }
        else
        {
            m_AnimationLoopingTimes[animatID] = bsc_full_data.LoopingTime;
        }

        SetHitRangeAndFlyitemFlag(animatID, bsc_full_data);
    }

    /// <summary>
    /// Event clips and fake takes go to layer 1 at full weight, blended at normal speed, so they
    /// run alongside the main pose.
    /// </summary>
    public static void SetDefaultSetting(AnimationState animationState)
    {
        animationState.layer = 1;
        animationState.weight = 1;
        animationState.blendMode = AnimationBlendMode.Blend;
        animationState.speed = 1.0f;
    }

    /// <summary>
    /// A flat curve of value 1 from 0 to length on CharAnimation's dummy attribute gives a clip of
    /// exactly that length that moves no bones. It exists only to carry events or stand in for a
    /// pose.
    /// </summary>
    public static AnimationClip CreateFakeAnimationClip( float length )
    {
        AnimationClip animeClip = new AnimationClip();

        animeClip.SetCurve(string.Empty, typeof(CharAnimation), "animationDummyAttribute",
            AnimationCurve.Linear(0, 1, length, 1));

        return animeClip;
    }

    private void _AddAnimationClip(BscFullData fullData)
    {
        // An existing clip with this name is reused. Otherwise a CustomPoseLength of 0 loads the
        // real clip, through the scene loader when present and directly otherwise.
        AnimationClip animeClip = m_Animation.GetClip(fullData.TakeName);
        if ( animeClip == null)
        {
            if (fullData.CustomPoseLength == 0f)
            {
                if (Scene3D.Scene3DInstance.loader != null)
                {
                    animeClip = Scene3D.Scene3DInstance.loader.GetAsset("Model/animation/" + fullData.TakeName, true) as AnimationClip;
                }
                else
                {
                    animeClip = ReadAssetFile.Load("Model/animation/" + fullData.TakeName) as AnimationClip;
                }

                if (animeClip == null)
                {
                    DebugFight.LogError(string.Format("Cannot find animation clip: {0}.", fullData.TakeName));
                    return;
                }

                m_Animation.AddClip(animeClip, fullData.TakeName);
            }
            else
            {
                // A non-zero CustomPoseLength builds an empty pose of that many seconds instead of
                // loading a file.
                animeClip = CreateFakeAnimationClip(fullData.CustomPoseLength);

                m_Animation.AddClip(animeClip, fullData.TakeName);
                SetDefaultSetting(m_Animation[fullData.TakeName]);
            }
        }

        // The event clip is built to the main clip's length, so events line up with the pose and
        // frames past its end can be dropped.
        AnimationClip animeDummyClip = CreateFakeAnimationClip(animeClip.length);

        string animeEventName = _MakeEventName(fullData.mActionName);

        m_Animation.AddClip(animeDummyClip, animeEventName);
        SetDefaultSetting(m_Animation[animeEventName]);

        m_Animation.clip = animeClip;

        _AddAnimationEvent(fullData, m_Animation);
    }

    /// <summary>
    /// Turns every non-Take frame into an event on the action's event clip. Unity calls the named
    /// method on the object's components when the clip passes that time. Frame is used directly as
    /// the event time in seconds.
    /// </summary>
    public static void _AddAnimationEvent(BscFullData fullData, Animation m_Animation)
    {
        for (int i = 0; i < fullData.mDataList.Count; i++)
        {
            BscData bscData = fullData.mDataList[i];
            if (bscData.mDataType == BscDataType.Take)
                continue;

            for (int j = 0; j < bscData.mFrameDataList.Count; j++)
            {
                BscFrameData dataFrame = bscData.mFrameDataList[j];
                AnimationClip animeDummyClip = m_Animation[_MakeEventName(fullData.mActionName)].clip;

                // Frames later than the event clip's length are skipped because they would never
                // fire.
                if (animeDummyClip.length < dataFrame.Frame)
                    continue;

                var animeEvt = new AnimationEvent();
                animeEvt.time = dataFrame.Frame;
                // The event carries the block and frame indexes (via CreatIntParameter) and the
                // take name, which handlers give to GetBscFrameData to find the frame again.
                animeEvt.intParameter = CommonData.Instance.BscData.CreatIntParameter(i, j);
                animeEvt.stringParameter = fullData.STakeName;

                if (bscData.mDataType == BscDataType.Hit)
                {
                    animeEvt.functionName = "OnEventAttackPoint";
                    var pcEvt = new AnimationEvent();
                    // Every hit also gets a pre-hit event 0.2 s earlier, clamped at 0. For
                    // example, a hit at 0.5 gets one at 0.3, and a hit at 0.1 gets one at 0.
                    pcEvt.time = Mathf.Max(0, animeEvt.time - 0.2f);
                    pcEvt.intParameter = animeEvt.intParameter;
                    pcEvt.stringParameter = animeEvt.stringParameter;
                    pcEvt.functionName = "OnPreEventAttackPoint";
                    animeDummyClip.AddEvent(pcEvt);
                }
                else if (bscData.mDataType == BscDataType.SFX)
                {
                    animeEvt.functionName = "OnEventSFX";
                }
                else if (bscData.mDataType == BscDataType.Sound)
                {
                    animeEvt.functionName = "OnEventSound";
                }
                else if (bscData.mDataType == BscDataType.Hold)
                {
                    animeEvt.functionName = "OnEventHold";
                }
                else if (bscData.mDataType == BscDataType.Invincible)
                {
                    animeEvt.functionName = "OnEventInvincible";
                }
                else if (bscData.mDataType == BscDataType.CameraShake)
                {
                    animeEvt.functionName = "OnEventCameraShake";
                }
                else if (bscData.mDataType == BscDataType.CameraShake2)
                {
                    animeEvt.functionName = "OnEventCameraShake2";
                }
                else if (bscData.mDataType == BscDataType.FlyItem)
                {
                    animeEvt.functionName = "OnEventFlyItem";
                }
                else if (bscData.mDataType == BscDataType.CameraAnimation &&
                    !Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory,
                        Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
                {
                    animeEvt.functionName = "OnEventCameraAnimation";
                }
                else if (bscData.mDataType == BscDataType.MonstersHide &&
                    !Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory,
                        Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
                {
                    animeEvt.functionName = "OnEventMonstersHide";
                }
                else if (bscData.mDataType == BscDataType.CameraCullingMask &&
                    !Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory,
                        Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
                {
                    animeEvt.functionName = "OnEventCameraCullingMask";
                }
                else if (bscData.mDataType == BscDataType.UICameraCullingMask &&
                    !Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory,
                        Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
                {
                    animeEvt.functionName = "OnEventUICameraCullingMask";
                }
                else if (bscData.mDataType == BscDataType.SkillEffect)
                {
                    animeEvt.functionName = "OnEventSkillEffect";
                }
                else
                {
                    continue;
                }

                animeDummyClip.AddEvent(animeEvt);
            }
        }
    }

    /// <summary>
    /// The "_event" suffix ties the event clip to its action, and _Init finds event clips by that
    /// suffix.
    /// </summary>
    public static string _MakeEventName(string aniName)
    {
        return aniName + "_event";
    }

    protected void SetSFXsSpeed(float fSpeed)
    {
        for (int i = 0; i < m_SFXs.Length; i++)
        {
            // Fly items keep their own speed, which SetFlyitemSpeed sets.
            if (i == (int)ESFXType.FlyItem)
                continue;

            List<GameSFX> gameSFXList = m_SFXs[i];
            for (int j = 0; j < gameSFXList.Count; ++j)
            {
                GameSFX value = gameSFXList[j];
                if (value == null)
                    continue;

                value.PlaySpeed = fSpeed;
            }
        }
    }

    protected virtual void ChangeAnimationSpeed( float fSpeed )
    {
        int index = (int)PlayingAnimationID;
        // The range check skips negative IDs such as NONE, which have no slot.
        if ( index >= 0 && index < m_TakeNames.Length )
        {
            string animationName = m_TakeNames[index];
            if ( string.IsNullOrEmpty(animationName) == false )
                m_Animation[animationName].speed = fSpeed;

            string bscAnimationName = m_BscTakeNames[index];
            if ( string.IsNullOrEmpty(bscAnimationName) == false )
                m_Animation[bscAnimationName].speed = fSpeed;
        }

        SetSFXsSpeed( fSpeed );
    }

    /// <summary>
    /// Counts list entries, so a bucket holding only null entries still counts as not empty.
    /// </summary>
    public bool IsSFXsEmpty
    {
        get
        {
            for (int i = 0; i < m_SFXs.Length; i++)
            {
                if (m_SFXs[i].Count > 0)
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Removes the effect from whichever bucket holds it, without stopping it.
    /// </summary>
    public void ReleaseSFX(GameSFX gameSFX)
    {
        for (int i = 0; i < m_SFXs.Length; i++)
        {
            List<GameSFX> gameSFXList = m_SFXs[i];
            gameSFXList.Remove(gameSFX);
        }
    }

    /// <summary>
    /// Stops every effect and then empties the list, so the handler no longer tracks any of them.
    /// </summary>
    private void _ReleaseSFXs(List<GameSFX> list)
    {
        for (int i = list.Count - 1; i >= 0; --i)
        {
            GameSFX value = list[i];
            if (value == null)
                continue;

            value.Stop();
        }
        list.Clear();
    }

    /// <summary>
    /// Detaches rather than stops, so these effects keep playing after they are untracked.
    /// </summary>
    private void _DetachSFXs(List<GameSFX> list)
    {
        for (int i = list.Count - 1; i >= 0; --i)
        {
            GameSFX value = list[i];
            if (value == null)
                continue;

            value.Detach();
        }
        list.Clear();
    }

    public void ReleaseSEs()
    {
        for (int i = 0; i < m_SEs.size; i++)
        {
            if (m_SEs[i] == null)
                continue;

            // Each tracked sound is stopped with an argument of 1, and the list is emptied.
            m_SEs[i].Stop(1);
        }
        m_SEs.Clear();
    }

    /// <summary>
    /// Clears all six buckets. The remain-on-change effects are detached rather than stopped.
    /// </summary>
    public void ReleaseSFXs()
    {
        _ReleaseSFXs(m_SFXs[(int)ESFXType.BSCDestroyOnChangePose]);
        _DetachSFXs(m_SFXs[(int)ESFXType.BSCRemainOnChangePose]);
        _ReleaseSFXs(m_SFXs[(int)ESFXType.BSCRemainOnSamePose]);
        _ReleaseSFXs(m_SFXs[(int)ESFXType.Buff]);
        _ReleaseSFXs(m_SFXs[(int)ESFXType.FlyItem]);
        _ReleaseSFXs(m_SFXs[(int)ESFXType.Other]);
    }

    /// <summary>
    /// Leaves buff effects running and tracked.
    /// </summary>
    public void ReleaseSFXsIgnoreBuff()
    {
        _ReleaseSFXs(m_SFXs[(int)ESFXType.BSCDestroyOnChangePose]);
        _DetachSFXs(m_SFXs[(int)ESFXType.BSCRemainOnChangePose]);
        _ReleaseSFXs(m_SFXs[(int)ESFXType.BSCRemainOnSamePose]);
        _ReleaseSFXs(m_SFXs[(int)ESFXType.FlyItem]);
        _ReleaseSFXs(m_SFXs[(int)ESFXType.Other]);
    }

    /// <summary>
    /// Leaves buff and fly-item effects running and tracked.
    /// </summary>
    public void ReleaseSFXsOnPCOut()
    {
        _ReleaseSFXs(m_SFXs[(int)ESFXType.BSCDestroyOnChangePose]);
        _DetachSFXs(m_SFXs[(int)ESFXType.BSCRemainOnChangePose]);
        _ReleaseSFXs(m_SFXs[(int)ESFXType.BSCRemainOnSamePose]);
        _ReleaseSFXs(m_SFXs[(int)ESFXType.Other]);
    }

    public float PlayingAnimationTime
    {
        // Time of the current pose's main take, not of its event clip.
        get { return m_Animation[m_TakeNames[(int)PlayingAnimationID]].time; }
    }

    public void SetFlyitemSpeed(float fSpeed)
    {
        List<GameSFX> gameSFXList = m_SFXs[(int)ESFXType.FlyItem];
        for (int j = 0; j < gameSFXList.Count; ++j)
        {
            GameSFX value = gameSFXList[j];
            if (value == null)
                continue;

            value.PlaySpeed = fSpeed;
        }
    }

    public override Transform FindBone(string boneName)
    {
        // Compares against lowercased names from the end, so a lowercase boneName is needed and
        // the last matching transform in hierarchy order is returned. Null means no match.
        for (int i = TransformNamesForAttachBonePos.Length - 1; i >= 0; --i)
        {
            if (TransformNamesForAttachBonePos[i] == boneName)
            {
                return TransformsForAttachBonePos[i];
            }
        }
        return null;
    }
}
