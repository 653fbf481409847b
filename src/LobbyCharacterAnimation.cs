/*
 * Plays a lobby character's animations from pose data, and turns the animation's root motion into
 * movement for the character. _Init fills three take slots (0, 1 and 36) with a main clip and a
 * matching event clip. _Play starts both clips together, and Update restarts the wait and move
 * slots if they stop without looping. Each frame, Update resets the art transforms. After
 * animation has run, LateUpdate places the character on a pending BTGP once, then either reports
 * the APControl displacement as a movement vector or clears it. Handlers that take an
 * AnimationEvent play sounds, voices and pooled effects. These are tracked per effect type in
 * m_SFXs and stopped or detached whenever a new take starts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LobbyCharacterAnimation : AnimationHandlerBase
{
    public bool EnableFace;

    /// <summary>
    /// Motion set ID from the last _Init call that went past its early return. A later _Init with
    /// this same ID does nothing.
    /// </summary>
    public int MotionID
    {
        get;
        private set;
    }

    /// <summary>
    /// Slot most recently requested through _Play, including a slot with no take. _Init sets it
    /// back to NONE. CharAnimationUpdate, the AnimationSpeed setter and OnEventSound all read it.
    /// </summary>
    public AnimationID PlayingAnimationID
    {
        get;
        private set;
    }

    /// <summary>
    /// NONE is exposed as -1, since the enum's underlying values are cast directly.
    /// </summary>
    public override int GetPlayingAnimationID
    {
        get { return (int)PlayingAnimationID; }
    }

    public float UsingTime
    {
        get;
        private set;
    }

    public float LoopingTime
    {
        get;
        private set;
    }

    /// <summary>
    /// When false, LateUpdate runs ProcessArtMove to follow the animation's motion. When true, the
    /// movement vector is zeroed each frame. Awake, _Init and ResetToWait set it back to true.
    /// </summary>
    public bool EnableMove
    {
        get;
        private set;
    }

    protected override void Awake()
    {
        base.Awake();

        EnableMove = true;
        EnableFace = true;

        // Fills the bone name array, the matching transform array and the important transform
        // array through ref. APControl, Reference and the other properties index
        // m_ImportantTransforms, so they can only be used after this call.
        AnimationHandler.SetupImportantTransforms(gameObject, ref TransformNamesForAttachBonePos,
            ref m_ImportantTransforms, ref TransformsForAttachBonePos);
        // Cached once here for ToggleDynamicBone. Bones added to children later are not seen.
        dynamicBones = gameObject.GetComponentsInChildren<DynamicBone>();
        CapsuleCollider thisCollider = collider as CapsuleCollider;

        // Gives APControl a capsule the same size as this object's capsule, centred on its local
        // origin, but only when it has no collider of its own. A direction of 2 lays the capsule
        // along the local Z axis.
        if (thisCollider != null && APControl.gameObject.collider == null)
        {
            CapsuleCollider APCollider = APControl.gameObject.AddComponent<CapsuleCollider>();

            APCollider.center = Vector3.zero;
            APCollider.radius = thisCollider.radius;
            APCollider.height = thisCollider.height;
            APCollider.direction = 2;
        }
    }

    /// <summary>
    /// Keeps the looping slots alive first, then puts the art transforms back to their neutral
    /// local pose before animation is evaluated.
    /// </summary>
    public virtual void Update()
    {
        CharAnimationUpdate();
        _SetArtMove();
    }

    /// <summary>
    /// Restarts WAIT, MOVE or MOVE2 once it has ended without looping. For example, a MOVE started
    /// with ClampForeverOnce reaches a normalizedTime above 1: IsPlaying and IsLoop both return
    /// false, so it is replayed as LoopLoop with a crossfade. From then on its wrap mode is Loop
    /// and it is left alone. A speed of 0 counts as paused and is never restarted. The NONE check
    /// also keeps IsLoop from indexing -1.
    /// </summary>
    private void CharAnimationUpdate()
    {
        if (AnimationSpeed == 0f || PlayingAnimationID == AnimationID.NONE) return;
        if(!IsPlaying(PlayingAnimationID) && !IsLoop(PlayingAnimationID))
        {
            switch(PlayingAnimationID)
            {
                case AnimationID.WAIT:
                case AnimationID.MOVE:
                case AnimationID.MOVE2: 
                    Play(PlayingAnimationID, false, AnimationHandler.EWrapMode.LoopLoop, true);
                    break;
            }
        }
    }

    private void _SetArtMove()
    {
        if (Reference != null)
        {
            Reference.localEulerAngles.Set(270f, 0f, 0f);
            // Clears any offset on Reference left by the previous frame's ProcessArtMove.
            Reference.localPosition = Vector3.zero;
        }
        if (APControl != null)
        {
            // APControl goes back to identity before animation runs. Unity evaluates animation
            // between Update and LateUpdate, so in LateUpdate APControl's position shows only this
            // frame's animated offset.
            APControl.localPosition = Vector3.zero;
            APControl.localEulerAngles = Vector3.zero;
            APControl.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Applies a pending BTGP target once. The character takes BTGP's position and faces along
    /// BTGP.right turned 270° about Y. For example, a right vector of (1,0,0) gives a facing of
    /// (0,0,1). BTGP is then cleared so the next frame does not apply it again.
    /// </summary>
    private void UpdateTGPChild()
    {
        if (BTGP != null)
        {
            if (Character != null)
            {
                Character.Position = BTGP.position;
                Character.Face = Quaternion.Euler(0f, 270f, 0f) * BTGP.right;
            }
            BTGP = null;
        }
    }

    /// <summary>
    /// Every LateUpdate, each direct child of TCA is snapped to TCA's origin and turned to face
    /// opposite TCA's forward.
    /// </summary>
    private void UpdateTCAChild()
    {
        if (TCA != null)
        {
            for (int i = 0; i < TCA.childCount; ++i)
            {
                Transform trans = TCA.GetChild(i);
                trans.localPosition = Vector3.zero;
                trans.forward = -TCA.forward;
            }
        }
    }

    private void LateUpdate()
    {
        UpdateTGPChild();
        UpdateTCAChild();

        // With no character, or with the base flag DontNeedCollisionDetection set, no movement
        // vector is written at all.
        if (Character != null && !DontNeedCollisionDetection)
        {
            if (!EnableMove)
            {
                ProcessArtMove();
            }
            else
            {
                // The stored distance is reset as well, so that the next ProcessArtMove after
                // movement is disabled measures its first step from zero.
                Character.APControlDirectionVector = Vector3.zero;
                APControlMoveDistance = 0.0f;
            }
        }
    }

    /// <summary>
    /// With a grid, reports only the growth of the character-to-APControl distance since the last
    /// frame. For example, 0.5 last frame and 0.8 now gives a step of 0.3 along the normalized
    /// offset, and 0.8 is stored. If the distance falls to 0.4, the stored value is first lowered
    /// to 0.4, so the step is 0 rather than negative. Without a grid, the object is snapped into
    /// place and no movement is reported.
    /// </summary>
    protected virtual void ProcessArtMove()
    {
        if (gridSystem != null)
        {
            Character.APControlDirectionVector = Vector3.zero;
            Vector3 vDist = APControl.position - new Vector3(Character.UnityTransform.position.x, Character.UnityTransform.position.y, Character.UnityTransform.position.z);
            float sqrMagnitude = vDist.sqrMagnitude;
            // Distances below about 1e-5 (squared 1e-10) and frames with no elapsed time leave the
            // direction vector at zero. The stored distance is left unchanged.
            if (sqrMagnitude < 9.9999994e-11f || Time.deltaTime <= 0f)
            {
                return;
            }

            float fNextMoveDistance = Mathf.Sqrt(sqrMagnitude);
            //Dont move backward. Hmmmm..... But GridSystem is done Z grid floor.
            if (fNextMoveDistance < APControlMoveDistance)
            {
                APControlMoveDistance = fNextMoveDistance;
            }
            float newAPControlMoveDistance = fNextMoveDistance - APControlMoveDistance;
            APControlMoveDistance = fNextMoveDistance;

            Character.APControlDirectionVector = vDist.normalized * newAPControlMoveDistance ;

            // Reference is placed at the character position minus the offset, using the
            // character's own height rather than the offset's Y.
            Vector3 newAPControlPosition = Character.UnityTransform.position - vDist;
            Reference.position = new Vector3(newAPControlPosition.x, Character.UnityTransform.position.y, newAPControlPosition.z);
        }
        else
        {
            // A root object is moved onto APControl in world space. A child object is put back on
            // its parent's origin.
            if (gameObject.transform.parent == null)
            {
                gameObject.transform.position = APControl.position;
            }
            else
            {
                gameObject.transform.localPosition = Vector3.zero;
            }
            Character.APControlDirectionVector = Vector3.zero;
            APControlMoveDistance = 0.0f;
        }
    }

    /// <summary>
    /// Writes the grid height at vPos minus the character's Y into fHOffset. For example, a grid
    /// height of 2.5 with the character at 2.0 gives 0.5. If the grid or the character is missing,
    /// fHOffset keeps whatever value the caller passed in.
    /// </summary>
    public void ComputeHeight(Vector3 vPos, ref float fHOffset)
    {
        if (gridSystem == null || Character == null)
        {
            return;
        }

        float height = gridSystem.CaculateHeight(vPos);

        fHOffset = height - Character.Position.y;
    }

    #region Animation
    /// <summary>
    /// Makes the first _Init run in every case, even when its ID matches the default MotionID of 0.
    /// </summary>
    private bool m_MotionInitialized;

    /// <summary>
    /// Clears the playing state and restores the flags. If the Animation component has no clips, it
    /// loads the three slots from the pose list for MotionID; an ID of -1 loads nothing. If clips
    /// are already present, only states whose names contain "_event" get default settings.
    /// Automatic playback is turned off so nothing starts until Play. Culling is turned off so the
    /// character keeps animating while off screen.
    /// </summary>
    public override void _Init(int iMotionID)
    {
        if (m_MotionInitialized && MotionID == iMotionID) { return; }
        m_MotionInitialized = true;

        MotionID = iMotionID;
        PlayingAnimationID = AnimationID.NONE;
        PlayingAnimationWrapMode = -1;

        EnableMove = true;
        EnableFace = true;

        if (m_Animation.GetClipCount() == 0)
        {
            List<string> takeNames;
            // The pose list is indexed directly by slot number, so a list shorter than 37 entries
            // fails at index 36.
            if (MotionID != -1 && CommonData.Instance.TryGetPoseList(MotionID, false, false, false, false, out takeNames))
            {
                SetupCharAnimations(takeNames, 0);
                SetupCharAnimations(takeNames, 1);
                SetupCharAnimations(takeNames, 36);
            }
        }
        else
        {
            foreach (AnimationState item in m_Animation)
            {
                if (item.name.Contains("_event")) { AnimationHandler.SetDefaultSetting(item); }
            }
        }

        m_Animation.clip = null;
        m_Animation.playAutomatically = false;
        m_Animation.cullingType = AnimationCullingType.AlwaysAnimate;
    }

    /// <summary>
    /// Looks up the take named at this slot in the full BSC table. A missing name skips the slot
    /// and leaves its take name empty, which _Play then treats as an empty slot.
    /// </summary>
    private void SetupCharAnimations(List<string> takeNames, int animeID)
    {
        BscFullData bscFullData;
        if (CommonData.Instance.BscData.mFullDataList.TryGetValue(takeNames[animeID], out bscFullData))
        {
            _SetupCharAnimations(animeID, bscFullData);
        }
    }

    /// <summary>
    /// The first data entry must be a Take entry, or the slot is logged and skipped. The slot
    /// records the take name and its event clip name. A using or looping time of 0 in the data
    /// means the clip length is used; for example, 0 with a 1.2 s clip gives 1.2, and 0.8 gives
    /// 0.8. A take with no animation state gets 0.
    /// </summary>
    private void _SetupCharAnimations(int animatID, BscFullData bsc_full_data)
    {
        if (bsc_full_data.mDataList[0].mDataType != BscDataType.Take)
        {
            Debug.LogError(string.Format("STake({0}). first attribute must be [take].", bsc_full_data.STakeName));
            return;
        }
        if (string.IsNullOrEmpty(bsc_full_data.TakeName)) { return; }

        _AddAnimationClip(bsc_full_data);

        m_TakeNames[animatID] = bsc_full_data.TakeName;
        m_BscTakeNames[animatID] = AnimationHandler._MakeEventName(bsc_full_data.mActionName);

        if (m_Animation[bsc_full_data.TakeName] == null)
        {
            m_AnimationUsingTimes[animatID] = 0F;
        }
        else if (bsc_full_data.UsingTime == 0F)
        {
            m_AnimationUsingTimes[animatID] = m_Animation[bsc_full_data.TakeName].clip.length;
        }
        else
        {
            m_AnimationUsingTimes[animatID] = bsc_full_data.UsingTime;
        }

        if (m_Animation[bsc_full_data.TakeName] == null)
        {
            m_AnimationLoopingTimes[animatID] = 0F;
        }
        else if (bsc_full_data.LoopingTime == 0F)
        {
            m_AnimationLoopingTimes[animatID] = m_Animation[bsc_full_data.TakeName].clip.length;
        }
        else
        {
            m_AnimationLoopingTimes[animatID] = bsc_full_data.LoopingTime;
        }
    }

    /// <summary>
    /// A take not yet on the component is loaded from the animation asset folder when
    /// CustomPoseLength is 0. Otherwise it is built as a generated clip of that length. If loading
    /// fails, an error is logged and no event clip is added.
    /// </summary>
    private void _AddAnimationClip(BscFullData fullData)
    {
        AnimationClip clip = m_Animation.GetClip(fullData.TakeName);
        if (clip == null)
        {
            if (fullData.CustomPoseLength == 0F)
            {
                clip = ReadAssetFile.Load("Model/animation/" + fullData.TakeName) as AnimationClip;
                if (clip == null)
                {
                    Debug.LogError(string.Format("Cannot find animation clip: {0}.", fullData.TakeName));
                    return;
                }

                m_Animation.AddClip(clip, fullData.TakeName);
            }
            else
            {
                clip = AnimationHandler.CreateFakeAnimationClip(fullData.CustomPoseLength);
                m_Animation.AddClip(clip, fullData.TakeName);
                AnimationHandler.SetDefaultSetting(m_Animation[fullData.TakeName] as AnimationState);
            }
        }
        else
        {
            clip = AnimationHandler.CreateFakeAnimationClip(fullData.CustomPoseLength);
            m_Animation.AddClip(clip, fullData.TakeName);
            AnimationHandler.SetDefaultSetting(m_Animation[fullData.TakeName] as AnimationState);
        }
        // The event clip is given the take's length so that events placed on it fire in step when
        // _Play starts both clips together.
        AnimationClip eventClip = AnimationHandler.CreateFakeAnimationClip(clip.length);
        string eventName = AnimationHandler._MakeEventName(fullData.mActionName);
        m_Animation.AddClip(eventClip, eventName);
        AnimationHandler.SetDefaultSetting(m_Animation[eventName] as AnimationState);

        // Later undone by _Init, which clears the default clip before any playback.
        m_Animation.clip = clip;
        AnimationHandler._AddAnimationEvent(fullData, m_Animation);
    }

    /// <summary>
    /// The character must be stored before _Init, because sound events and effect layers read
    /// m_Character.
    /// </summary>
    public virtual void Initialize(int poseID, LobbyCharacter cCtrl)
    {
        this.m_Character = cCtrl;
        _Init(poseID);
    }

    [SerializeField]
    public float AnimationSpeed
    {
        get { return m_fAnimationSpeed; }
        set
        {
            float fAnimationSpeed = value;
            m_fAnimationSpeed = fAnimationSpeed;

            // Only the take now playing is updated here. Other takes receive the speed when _Play
            // starts them.
            // An ID with no take (see _Play) has no state to update.
            if (PlayingAnimationID > AnimationID.NONE && PlayingAnimationID < AnimationID.COUNT &&
                m_Animation[m_TakeNames[(int)PlayingAnimationID]] != null)
            {
                m_Animation[m_TakeNames[(int)PlayingAnimationID]].speed = m_fAnimationSpeed;
            }
        }
    }

    /// <summary>
    /// Default rate of 1. It is also copied into each effect's PlaySpeed when that effect is
    /// created, but not afterwards.
    /// </summary>
    private float m_fAnimationSpeed = 1.0f;
    [SerializeField]
    private string[] m_TakeNames = new string[(int)AnimationID.COUNT];
    [SerializeField]
    private float[] m_AnimationUsingTimes = new float[(int)AnimationID.COUNT];
    [SerializeField]
    private float[] m_AnimationLoopingTimes = new float[(int)AnimationID.COUNT];
    /// <summary>
    /// Name of the event clip played alongside the main take in the same slot.
    /// </summary>
    [SerializeField]
    protected string[] m_BscTakeNames = new string[(int)AnimationID.COUNT];

    /// <summary>
    /// COUNT takes the implicit value 37 because it follows MOVE2 = 36, so it sizes the slot
    /// arrays.
    /// </summary>
    public enum AnimationID
    {
        NONE = -1,
        WAIT = 0,
        MOVE = 1,
        MOVE2 = 36,
        COUNT,
    }

    public override bool IsPlaying(int ID)
    {
        // Negative IDs, NONE among them, return false before any array lookup.
        if (ID < 0 || ID > (int)AnimationID.COUNT) { return false; }
        return IsPlaying((AnimationID)ID);
    }

    /// <summary>
    /// True only when this slot is the current one, has a take, the component is playing, and the
    /// take either loops or has not yet passed its end. For example, a ClampForever take at a
    /// normalizedTime of 1.3 counts as stopped.
    /// </summary>
    public virtual bool IsPlaying(AnimationID animeID)
    {
        if (!string.IsNullOrEmpty(m_TakeNames[(int)animeID]) && m_Animation.isPlaying &&
            m_Animation[m_TakeNames[(int)animeID]] != null)
        {
            return (PlayingAnimationID == animeID && (m_Animation[m_TakeNames[(int)animeID]].normalizedTime < 1f || m_Animation[m_TakeNames[(int)animeID]].wrapMode == WrapMode.Loop));
        }
        return (false);
    }
    /// <summary>
    /// An empty slot returns false. A slot with a name but no animation state would fail on the
    /// lookup, and the ID must not be negative.
    /// </summary>
    public bool IsLoop(AnimationID animeID)
    {
        string loopingAnimationName = m_TakeNames[(int)animeID];
        if (string.IsNullOrEmpty(loopingAnimationName))
        {
            return false;
        }
        return m_Animation[loopingAnimationName].wrapMode == WrapMode.Loop;
    }

    /// <summary>
    /// Disabling the component also stops Update and LateUpdate. _Play enables it again.
    /// </summary>
    public void Stop()
    {
        ReleaseSFXs();

        m_Animation.Stop();
        enabled = false;
    }

    /// <summary>
    /// Overload for integer callers. It never forces a restart or crossfades.
    /// </summary>
    public override bool Play(int ID, int eWrapMode)
    {
        if (ID < 0 || ID > (int)AnimationID.COUNT) { return false; }
        return Play((AnimationID)ID, false, (AnimationHandler.EWrapMode)eWrapMode);
    }

    /// <summary>
    /// A slot that is already playing is left running unless bForcePlay is set, in which case it
    /// returns false. atkspeed is always 1, so the final rate comes only from AnimationSpeed.
    /// </summary>
    public virtual bool Play(AnimationID animeID, bool bForcePlay = false,
        AnimationHandler.EWrapMode eWrapMode = AnimationHandler.EWrapMode.ClampForeverOnce,
        bool CrossFade = false)
    {
        if (bForcePlay || !IsPlaying(animeID))
        {
            return _Play(animeID, 1f, eWrapMode, CrossFade);
        }
        return (false);
    }

    private bool _Play(AnimationID animeID, float atkspeed,
                       AnimationHandler.EWrapMode eWrapMode, bool CrossFade)
    {
        // An empty slot is still recorded as the current ID and wrap mode, so callers see what was
        // asked for, but false is returned and nothing plays.
        if (string.IsNullOrEmpty(m_TakeNames[(int)animeID]) ||
            string.IsNullOrEmpty(m_BscTakeNames[(int)animeID])) {
                //if the animation is empty
                PlayingAnimationID = animeID;
                PlayingAnimationWrapMode = (int)eWrapMode;
            return false;
        }

        // A take whose state is missing returns false and leaves the current ID unchanged.
        if (m_Animation[m_TakeNames[(int)animeID]] == null) { return false; }

        if (!enabled)
        {
            enabled = true;
        }

        // Effects from the previous take are stopped or detached before the new one begins.
        ReleaseSFXs();

        // 同じアニメーションを連続再生時も確実に再生を行わせる為に
        // キャンセルしてから再生して見る
        if (PlayingAnimationID != AnimationID.NONE)
        {
            if (animeID == PlayingAnimationID)
            {
                m_Animation.Stop(m_TakeNames[(int)PlayingAnimationID]);
            }
            // The previous slot's event clip is always stopped, so its events do not keep firing
            // beside the new take.
            m_Animation.Stop(m_BscTakeNames[(int)PlayingAnimationID]);
        }

        float atkspeedRate = atkspeed * m_fAnimationSpeed;

        PlayingAnimationID = animeID;
        PlayingAnimationWrapMode = (int)eWrapMode;

        WrapMode mode, bscmode;
        // Any other EWrapMode leaves both modes at 0, which is WrapMode.Default.
        mode = bscmode = 0;
        switch (eWrapMode)
        {
            // The main take holds its last frame, while its event clip plays once so its events
            // fire only a single time.
            case AnimationHandler.EWrapMode.ClampForeverOnce:
                mode = WrapMode.ClampForever;
                bscmode = WrapMode.Once;
                break;
            case AnimationHandler.EWrapMode.LoopLoop:
                mode = WrapMode.Loop;
                bscmode = WrapMode.Loop;
                break;
            case AnimationHandler.EWrapMode.Once:
                mode = WrapMode.Once;
                bscmode = WrapMode.Once;
                break;
        }

        m_Animation[m_TakeNames[(int)PlayingAnimationID]].wrapMode = mode;
        m_Animation[m_TakeNames[(int)PlayingAnimationID]].speed = atkspeedRate;

        // ANIMATION再生を強制するため
        m_Animation[m_TakeNames[(int)PlayingAnimationID]].time = 0F;

        // BSC再生
        m_Animation[m_BscTakeNames[(int)PlayingAnimationID]].wrapMode = bscmode;
        m_Animation[m_BscTakeNames[(int)PlayingAnimationID]].speed = atkspeedRate;
        
        // StopAll stops every other state before the main take starts. The event clip is then
        // started on its own. The crossfade path blends the main take in over 0.3 seconds instead.
        if (!CrossFade)
        {
            // Animation再生
            m_Animation.Play(m_TakeNames[(int)PlayingAnimationID], PlayMode.StopAll);

            m_Animation.Play(m_BscTakeNames[(int)PlayingAnimationID]);
        }
        else
        {
            // Animation再生
            m_Animation.CrossFade(m_TakeNames[(int)PlayingAnimationID], 0.3F, PlayMode.StopAll);

            m_Animation.Play(m_BscTakeNames[(int)PlayingAnimationID]);
        }

        return (true);
    }

    /// <summary>
    /// WAIT is not forced, so a WAIT that is already looping is not restarted.
    /// </summary>
    public void ResetToWait()
    {
        EnableMove = true;
        EnableFace = true;
        Play(AnimationID.WAIT, false, AnimationHandler.EWrapMode.LoopLoop);
    }

    /// <summary>
    /// Reflects the requested ID, so it is true even for a move slot with no take.
    /// </summary>
    public bool IsPlayingMove
    {
        get
        {
            return ((PlayingAnimationID == AnimationID.MOVE) ||
                    (PlayingAnimationID == AnimationID.MOVE2));
        }
    }

    public bool IsPlayingMove02
    {
        get
        {
            return (PlayingAnimationID == AnimationID.MOVE2);
        }
    }

    /// <summary>
    /// Only blends back to a looping WAIT when coming from one of the move slots.
    /// </summary>
    public void CrossFadeWait()
    {
        if (IsPlayingMove == true)
        {
            Play(AnimationID.WAIT, false, AnimationHandler.EWrapMode.LoopLoop, true);
        }
    }

    public void CrossFadeMove2()
    {
        Play(AnimationID.MOVE2, false, AnimationHandler.EWrapMode.LoopLoop, true);
    }

    public void CrossFadeMove()
    {
        Play(AnimationID.MOVE, false, AnimationHandler.EWrapMode.LoopLoop, true);
    }
    #endregion

    #region Transform
    /// <summary>
    /// Set only by Initialize. Until then, sound events return early and effects use the Friend
    /// layer.
    /// </summary>
    private LobbyCharacter m_Character;
    /// <summary>
    /// Parallel arrays filled in Awake, where the same index pairs a name with its transform. Both
    /// are also handed to AttachBonePosition.
    /// </summary>
    private Transform[] TransformsForAttachBonePos;
    private string[] TransformNamesForAttachBonePos;
    /// <summary>
    /// Slots 0 to 5 are read by the APControl through Hips properties below.
    /// </summary>
    private Transform[] m_ImportantTransforms;

    public LobbyCharacter Character
    {
        get
        {
            return m_Character;
        }
    }
    public Transform APControl
    {
        get
        {
            return m_ImportantTransforms[0];
        }
    }
    public Transform Reference
    {
        get
        {
            return m_ImportantTransforms[1];
        }
    }
    public Transform TGP
    {
        get
        {
            return m_ImportantTransforms[2];
        }
    }
    public Transform TCA
    {
        get
        {
            return m_ImportantTransforms[3];
        }
    }
    public Transform Hipsd
    {
        get
        {
            return m_ImportantTransforms[4];
        }
    }
    public Transform Hips
    {
        get
        {
            return m_ImportantTransforms[5];
        }
    }
    /// <summary>
    /// Assigning a transform here makes the next LateUpdate place the character on it once, after
    /// which the value is cleared.
    /// </summary>
    public Transform BTGP
    {
        get
        {
            return m_BTGP;
        }
        set
        {
            m_BTGP = value;
        }
    }

    /// <summary>
    /// Searches from the end, so when names repeat the last entry wins. Returns null when no name
    /// matches.
    /// </summary>
    public override Transform FindBone(string boneName)
    {
        for (int i = TransformNamesForAttachBonePos.Length - 1; i >= 0; --i)
        {
            if (TransformNamesForAttachBonePos[i] == boneName)
            {
                return TransformsForAttachBonePos[i];
            }
        }
        return null;
    }
    #endregion

    #region SOUND
    /// <summary>
    /// The three sound lists share indices. Each cached sound not yet flagged is played and then
    /// flagged, so repeat calls do not start it again.
    /// </summary>
    public void playCachedUISound()
    {
        for(int i = 0; i < soundFiles.size; i++)
        {
            if (!playingSoundFiles.buffer[i])
            {
                Singleton<GameSoundManager>.Instance.PlaySoundUI(soundFiles.buffer[i], 0.0f, soundFilesLoop.buffer[i]);
                playingSoundFiles.buffer[i] = true;
            }
        }
    }

    /// <summary>
    /// Flags are cleared even when the sound had already finished, so the next playCachedUISound
    /// plays every cached sound again.
    /// </summary>
    public void stopPlayingUISound()
    {
        for (int i = 0; i < soundFiles.size; i++)
        {
            if (playingSoundFiles.buffer[i])
            {
                string soundFile = soundFiles.buffer[i];
                if (Singleton<GameSoundManager>.Instance.IsPlaySoundUI(soundFile))
                {
                    Singleton<GameSoundManager>.Instance.StopUI(soundFile, 1.0f);
                }

                playingSoundFiles.buffer[i] = false;
            }
        }
    }

    /// <summary>
    /// Added as looping and not playing, with no duplicate check, unlike the path in OnEventSound.
    /// </summary>
    public void AddSoundFile(string soundFile)
    {
        soundFiles.Add(soundFile);
        soundFilesLoop.Add(true);
        playingSoundFiles.Add(false);
    }

    /// <summary>
    /// Handles of looping sound effects started by sound events, kept so ReleaseSEs can stop them.
    /// </summary>
    BetterList<AudioObject> m_SEs = new BetterList<AudioObject>(0);
    /// <summary>
    /// When false, characters other than the main PC skip event sound effects and voices. SP5 is
    /// still cached for them.
    /// </summary>
    public bool InSoundArea;
    BetterList<string> soundFiles = new BetterList<string>(0);
    BetterList<bool> soundFilesLoop = new BetterList<bool>(0);
    BetterList<bool> playingSoundFiles = new BetterList<bool>(0);

    /// <summary>
    /// SP5 is cached before the area check, so it is recorded even when nothing plays. A nonzero
    /// IP4 makes both the cached sound and the SP4 sound effect loop.
    /// </summary>
    protected virtual void OnEventSound(AnimationEvent evt)
    {
        if (m_Character == null || !m_Character.Initialized || PlayingAnimationID == AnimationID.NONE || m_Character.hiding) { return; }

        BscFrameData fd = CommonData.Instance.BscData.GetBscFrameData(evt);
        bool loop = fd.IP4 != 0;
        if (!string.IsNullOrEmpty(fd.SP5) && !soundFiles.Contains(fd.SP5))
        {
            soundFiles.Add(fd.SP5);
            soundFilesLoop.Add(loop);
            playingSoundFiles.Add(false);
        }
        if (!m_Character.IsMainPC && !InSoundArea)
        {
            return;
        }
        if (!string.IsNullOrEmpty(fd.SP4))
        {
            AudioObject audio = Singleton<GameSoundManager>.Instance.PlaySoundSE(fd.SP4, 0f, loop);
            if (loop && audio != null)
            {
                m_SEs.Add(audio);
            }
        }

        if (AnimationHandler.CheckVoiceRate(fd.IP1) &&
            (!string.IsNullOrEmpty(fd.SP1) || !string.IsNullOrEmpty(fd.SP2) || !string.IsNullOrEmpty(fd.SP3)))
        {
            // Random.Range with integer bounds excludes the maximum, so each of 0, 1 and 2 is
            // picked. If the picked slot is empty, no voice plays that time even when another slot
            // has one.
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    if (!string.IsNullOrEmpty(fd.SP1)) { Singleton<GameSoundManager>.Instance.PlaySoundVoice(fd.SP1, 0f); }
                    break;
                case 1:
                    if (!string.IsNullOrEmpty(fd.SP2)) { Singleton<GameSoundManager>.Instance.PlaySoundVoice(fd.SP2, 0f); }
                    break;
                case 2:
                    if (!string.IsNullOrEmpty(fd.SP3)) { Singleton<GameSoundManager>.Instance.PlaySoundVoice(fd.SP3, 0f); }
                    break;
            }
        }
    }
    #endregion

    #region Effect
    /// <summary>
    /// make cached GameSFX to make Effect
    /// </summary>
    public GameSFX CreateCharacterPoolSFX(string fileName, Game.ETransformType eTransformType, AnimationHandler.ESFXType eSFXType)
    {
        // Buff and FlyItem types return null at once.
        if (eSFXType == AnimationHandler.ESFXType.Buff || eSFXType == AnimationHandler.ESFXType.FlyItem)
        {
            return null;
        }

        GameSFX sfx =
            string.IsNullOrEmpty(fileName) ? null : SFXPools.Instance.GetPoolSFX(fileName, true, "SFX/BSC/");
        if(sfx == null) {
            return null;
        }

        AttachBonePosition bonePos = sfx.GetComponent<AttachBonePosition>();
        if (bonePos != null)
        {
            bonePos.transform.parent = null;
            bonePos.Target = gameObject;
            bonePos.transforms = TransformsForAttachBonePos;
            bonePos.transformNames = TransformNamesForAttachBonePos;
            // A null name tells Attach to use its own bone setting. If that fails, the effect is
            // attached to APControl instead.
            if (!bonePos.Attach(eSFXType == AnimationHandler.ESFXType.FlyItem,
                                (string)null))
            {
                bonePos.Attach(eSFXType == AnimationHandler.ESFXType.FlyItem,
                               APControl);
            }
        }
        else
        {
            // Effects without bone attachment start at this object's pose. They are then either
            // registered with FakeParentManager or parented directly, at unit local scale.
            sfx.transform.position = transform.position;
            sfx.transform.forward = transform.forward;
            switch (eTransformType)
            {
                case Game.ETransformType.AttachTransform:
                    FakeParentManager.Instance.Add(sfx, gameObject);
                    break;
                case Game.ETransformType.Parent:
                    sfx.transform.parent = transform;
                    sfx.transform.localScale = Vector3.one;
                    break;
            }
        }

        sfx.Owner = null;
        sfx.Setlayer(m_Character != null ? m_Character.eICtrlType : EICtrlType.Friend);
        sfx.PlaySpeed = m_fAnimationSpeed;

        // Tracked by type so that ReleaseSFXs, ReleaseSomeBSCAssets and the destroy paths can
        // reach it.
        m_SFXs[(int)eSFXType].Add(sfx);

        return sfx;
    }

    /// <summary>
    /// One list per ESFXType value, indexed by its numeric value, so every type used here must fall
    /// between 0 and 5.
    /// </summary>
    [SerializeField]
    private List<GameSFX>[] m_SFXs = new List<GameSFX>[]
        {
            new List<GameSFX>(),
            new List<GameSFX>(),
            new List<GameSFX>(),
            new List<GameSFX>(),
            new List<GameSFX>(),
            new List<GameSFX>(),
        };
    #endregion

    #region Sub Functions
    private void OnEventAttackPoint(AnimationEvent evt)
    {
    }

    private void OnPreEventAttackPoint(AnimationEvent evt)
    {
    }
    /// <summary>
    /// Event SFX
    /// </summary>
    private void OnEventSFX(AnimationEvent evt)
    {
        BscFrameData fd = CommonData.Instance.BscData.GetBscFrameData(evt);
        _OnEventSFX(fd.SP1, fd.IP1, fd.IP3);
        _OnEventSFX(fd.SP2, fd.IP2, fd.IP4);
    }
    /// <summary>
    /// Destroy
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<GameSoundManager>.Instance != null)
        {
            stopPlayingUISound();
        }

        foreach (List<GameSFX> list in m_SFXs)
        {
            foreach (GameSFX sfx in list)
            {
                if (sfx == null)
                {
                    continue;
                }
                Destroy(sfx.gameObject);
            }
            list.Clear();
        }
    }
    /// <summary>
    /// release SFX
    /// </summary>
    public void DestroySFXs()
    {
        foreach (List<GameSFX> list in m_SFXs)
        {
            foreach (GameSFX sfx in list)
            {
                if (sfx == null)
                {
                    continue;
                }
                Destroy(sfx.gameObject);
            }
            list.Clear();
        }
    }
    /// <summary>
    /// Stop SFX
    /// </summary>
    private void _ReleaseSFXs(List<GameSFX> list)
    {
        for (int i = list.Count - 1; i >= 0; --i)
        {
            GameSFX sfx = list[i];
            if (sfx == null)
            {
                continue;
            }
            sfx.Stop();
        }
        list.Clear();
    }
    /// <summary>
    /// Release BSC Attached Object.
    /// </summary>
    private void ReleaseSomeBSCAssets(AnimationID animeID)
    {
        List<GameSFX> list = m_SFXs[(int)AnimationHandler.ESFXType.Normal];
        for (int i = list.Count - 1; i >= 0; --i)
        {
            GameSFX sfx = list[i];
            if (sfx == null)
            {
                continue;
            }
            if (PlayingAnimationID == animeID && sfx.loop)
            {
                continue;
            }
            sfx.StopNotImmediate();
        }

        if (PlayingAnimationID == animeID)
        {
            return;
        }

        list = m_SFXs[(int)AnimationHandler.ESFXType.Effect];
        for (int i = list.Count - 1; i >= 0; --i)
        {
            GameSFX sfx = list[i];
            if (sfx == null)
            {
                continue;
            }
            sfx.StopNotImmediate();
        }

        ReleaseSEs();
    }

    public void ReleaseSEs()
    {
        for (int i = 0; i < m_SEs.size; i++)
        {
            if (m_SEs[i] == null)
            {
                continue;
            }
            m_SEs[i].Stop(1f);
        }
        m_SEs.Clear();
    }
    /// <summary>
    /// Detach BSC Attatched to Object
    /// </summary>
    private void _DetachSFXs(List<GameSFX> list)
    {
        for (int i = list.Count - 1; i >= 0; --i)
        {
            GameSFX sfx = list[i];
            if (sfx == null)
            {
                continue;
            }
            sfx.Detach();
        }
        list.Clear();
    }
    /// <summary>
    /// BSC Clear
    /// </summary>
    public void ReleaseSFXs()
    {
        _ReleaseSFXs(m_SFXs[(int)AnimationHandler.ESFXType.Normal]);
        _DetachSFXs(m_SFXs[(int)AnimationHandler.ESFXType.Buff]);
        _ReleaseSFXs(m_SFXs[(int)AnimationHandler.ESFXType.Effect]);
        _ReleaseSFXs(m_SFXs[(int)AnimationHandler.ESFXType.Pose]);
        _ReleaseSFXs(m_SFXs[(int)AnimationHandler.ESFXType.FlyItem]);
        _ReleaseSFXs(m_SFXs[(int)AnimationHandler.ESFXType.Shadow]);
    }

    /// <summary>
    /// If a looping Normal effect with the same object name already exists, it is replayed instead
    /// of spawning a copy, and every such match is replayed. Otherwise, a new effect is taken from
    /// the pool using the type from IP3. Buff and FlyItem types produce nothing.
    /// </summary>
    private void _OnEventSFX(string SP1, int IP1, int IP3)
    {
        if (string.IsNullOrEmpty(SP1)) { return; }
        bool isPlaying = false;
        Game.ETransformType eTransformType = (Game.ETransformType)IP1;
        for (int i = 0, imax = m_SFXs[(int)AnimationHandler.ESFXType.Normal].Count; i < imax; ++i)
        {
            GameSFX sfx = m_SFXs[(int)AnimationHandler.ESFXType.Normal][i];
            if (sfx != null && sfx.name == SP1 && sfx.loop)
            {
                isPlaying = true;
                sfx.Play();
            }
        }
        if (isPlaying == false)
        {
            GameSFX sfx = CreateCharacterPoolSFX(SP1, eTransformType, (AnimationHandler.ESFXType)IP3);
            if (sfx == null) { return; }
            sfx.Play();
        }
    }
    #endregion

    #region Distortion Process
    /// <summary>
    /// dynamic bone
    /// </summary>
    private DynamicBone[] dynamicBones;

    private Transform m_BTGP;

    /// <summary>
    /// Set by InitializeGridSystem. It decides which ProcessArtMove branch runs and whether
    /// ComputeHeight does anything.
    /// </summary>
    private GridSystem gridSystem;

    /// <summary>
    /// Character-to-APControl distance measured in the previous LateUpdate, or 0 after movement was
    /// disabled.
    /// </summary>
    private float APControlMoveDistance;

    /// <summary>
    /// Processes Dynamic Bone On / Off
    /// </summary>
    /// <param name="yes">If set to <c>true</c> yes.</param>

    private bool dynamicBoneEnable = true;

    /// <summary>
    /// Quality levels below 2 force every bone off. For example, level 1 with yes set to true
    /// disables them all. A call with an unchanged request returns early, so the quality level is
    /// only read again when the request changes.
    /// </summary>
    public void ToggleDynamicBone(bool yes)
    {
        if (dynamicBoneEnable == yes) return;
        dynamicBoneEnable = yes;
        bool enabled = dynamicBoneEnable;
        int qualityLevel = QualitySettings.GetQualityLevel();
        if (qualityLevel < 2) enabled = false;

        for (int i = 0, max = dynamicBones.Length; i < max; ++i)
        {
            if (dynamicBones[i] == null) continue;

            dynamicBones[i].enabled = enabled;
        }
    }

    public void InitializeGridSystem(GridSystem GridSystem)
    {
        gridSystem = GridSystem;
    }
    #endregion
}
