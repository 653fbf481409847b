/*
 * Runs one character in the 3D lobby town: the player's own character, another player's, or a
 * service NPC tied to a feature window. Initialize registers it with LobbyMain and builds its
 * collision shape and MovableCharacter. InitializeGridSystem attaches the grid and adds an AI
 * component for player types. Initialize3DModel parents the loaded model, starts its wait
 * animation and sets layers and the shadow blob. Each frame Update feeds joystick input into the
 * MovableCharacter, picks the Stay, Move or Running animation, and for the main character picks
 * the NPC it faces most within reach. UpdateComponents hides off-screen characters, and ToData and
 * GetData save and restore placement as a dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Overrides the IController combat members (Influence, IsDead, CharAttr, SetHP, TryGetScore) with
/// null, false or empty results.
/// </summary>
public class LobbyCharacter : IController
{
    #region const
    public const float selectPCDistance = 2.0f;
    public const float sqrSelectPCDistance = 4.4f;
    /// <summary>
    /// Extra margin added to the reach used when SearchForCharacters checks whether the selected
    /// NPC is still close enough.
    /// </summary>
    public const float selectPointDistance = 0.1f;
    /// <summary>
    /// Square of selectPointDistance, 0.1 * 0.1 as rounded in float.
    /// </summary>
    public const float sqrSelectPointDistance = 0.010000001f;
    #endregion
    #region component
    private LobbyMain lobbyMain;
    private UILobby uiLobby;

    public MovableCharacter movable;
    public ControlableCharacter control;
    public GameObject CharacterModel;
    /// <summary>
    /// Stored by Initialize and called by SetHide the first time the character becomes visible
    /// while it still has no model.
    /// </summary>
    private Action onFirstShowInScreen;
    /// <summary>
    /// Code compares this by enum order: SearchForCharacters and SetLobbyHUDName treat types after
    /// MainPlayer and before COUNT as NPCs, and OnClick accepts only types after OtherPlayer and
    /// before COUNT.
    /// </summary>
    public LobbyCharacterType lobbyType;
    private string accountName;
    public int accountID;
    private int vip;
    /// <summary>
    /// When true, Initialize creates no MovableCharacter, InitializeHeight skips ground snapping
    /// and Update returns at once; ToData saves it as Move = 1.
    /// </summary>
    public bool DoNotMove;

    /// <summary>
    /// Cached VersionEnable result for lobbyType, set in Initialize; when false an NPC is
    /// deactivated, and it can be neither selected nor clicked.
    /// </summary>
    public bool versonEnable;
    #endregion
    #region 3D UI
    private LobbyHUDName HUDName;
    [HideInInspector]
    public Transform HUDPos;
    [HideInInspector]
    public Vector3 HUDPosVec;
    #endregion

    #region vars
    private CollisionShape shape;
    /// <summary>
    /// Direction requested by LookTarget; UpdateFace uses it only while the character is not
    /// moving.
    /// </summary>
    public Vector3 lookTargetForward;
    /// <summary>
    /// Direction UpdateFace last applied to Face; cleared together with lookTargetForward by
    /// ResetForward.
    /// </summary>
    public Vector3 currentForward;
    /// <summary>
    /// Cache for ColliderRadius; 0 means not computed yet.
    /// </summary>
    private float collisionRadius;
    /// <summary>
    /// Set by UpdateComponents from the screen test and read by the hiding property.
    /// </summary>
    public bool inScreen;

    public LobbyCharacter()
    {
    }
    #endregion
    #region initialize
    /// <summary>
    /// Update does nothing until this is true. lobbyMain is read only after gridSystem is non-null,
    /// so Initialize must have set it by the time InitializeGridSystem runs.
    /// </summary>
    public bool Initialized
    {
        get { return gridSystem != null && lobbyMain.Initialized; }
    }

    /// <summary>
    /// Hands the grid to the animation and the movable, adds an AI component for player characters,
    /// then snaps the character to ground height.
    /// </summary>
    public void InitializeGridSystem(GridSystem GridSystem)
    {
        gridSystem = GridSystem;
        if (m_CharacterAnimation != null)
        {
            m_CharacterAnimation.InitializeGridSystem(gridSystem);
        }
        // Evaluates as (AI == null && MainPlayer) || OtherPlayer, so only the two player types
        // enter; the main player gets LobbyCharacterAI and another player gets
        // LobbyCharacterRemoteAI.
        if (AI == null && lobbyType == LobbyCharacterType.MainPlayer || lobbyType == LobbyCharacterType.OtherPlayer)
        {
            LobbyCharacterAI aiController = null;
            if (lobbyType == LobbyCharacterType.MainPlayer)
            {
                aiController = gameObject.AddComponent<LobbyCharacterAI>();
            }
            else if(lobbyType == LobbyCharacterType.OtherPlayer)
            {
                aiController = gameObject.AddComponent<LobbyCharacterRemoteAI>();
            }
            aiController.Initialize(this, GridSystem, lobbyMain);
            // The AI starts disabled, so the character follows joystick input until SetTarget
            // enables it through SetAIEnable.
            aiController.enabled = false;
            AI = aiController;
        }

        if(movable != null)
        { movable.AddGridSystem(gridSystem); }
        InitializeHeight();
    }

    /// <summary>
    /// Puts the character on the scene's PCStartGrid, asks the movable for the ground height, then
    /// moves from Position to the returned point with y replaced by that height.
    /// </summary>
    public void InitializeHeight()
    {
        if (!DoNotMove && movable != null && gridSystem != null)
        {
            movable.UpdateGrid(Scene3D.Scene3DInstance.PCStartGrid);
            float height = 0;
            // HeightCheck returns the point and writes the ground height through the ref argument.
            Vector3 upVec = movable.HeightCheck(ref height);
            upVec.y = height;
            movable.Move(Position, upVec);
        }
    }

    /// <summary>
    /// Requires movable, which Initialize creates only when DoNotMove is false; SetMainCharacter
    /// calls this.
    /// </summary>
    public void AddMoveController(EasyJoystickAdapter joystick)
    {
        control = movable.AddController(Scene3D.Scene3DInstance.Camera3D, joystick);
    }

    /// <summary>
    /// Returns the localized label shown over an NPC of this type; player types and any unlisted
    /// type get an empty string.
    /// </summary>
    string GetCharacterTypeString(LobbyCharacterType type)
    {
        switch (type)
        {
            case LobbyCharacterType.InfiniteDungeon:
                return Localization.Get("UI148066");
            case LobbyCharacterType.Battle:
                return Localization.Get("UI148011");
            case LobbyCharacterType.Cave:
                return Localization.Get("UI148002");
            case LobbyCharacterType.SkyLand:
                return Localization.Get("UI148010");
            case LobbyCharacterType.BlackSmith:
                return Localization.Get("UI148006");
            case LobbyCharacterType.PVP:
                return Localization.Get("UI148001");
            case LobbyCharacterType.ARAM:
                return Localization.Get("UI148003");
            case LobbyCharacterType.Guild:
                return Localization.Get("UI148007");
            case LobbyCharacterType.TradingPort:
                return Localization.Get("UI148008");
            case LobbyCharacterType.BlackMarket:
                return Localization.Get("UI148009");
            case LobbyCharacterType.Pyramid:
                return Localization.Get("UI148064");
            case LobbyCharacterType.Jungle:
                return Localization.Get("UI148065");
            case LobbyCharacterType.Expedition:
                return Localization.Get("UI148004");
            case LobbyCharacterType.Leaderboard:
                return Localization.Get("UI148027");
            case LobbyCharacterType.Summon:
                return Localization.Get("UI148005");
            default:
                return string.Empty;
        }
    }

    public void SetSceneNPCName(bool Enable)
    {
        // Passes the NPC flag to the HUD, and an empty name when Enable is false.
        SetAccountName(Enable ? GetCharacterTypeString(lobbyType) : string.Empty, true);

    }

    public bool modelInitialized
    {
        get { return CharacterModel != null; }
    }

    public string modelName = string.Empty;
    public Renderable renderable = new Renderable();
    /// <summary>
    /// Parents the model under this object with zero local offset and rotation and unit scale,
    /// moving the model's former scale onto this object so its visible size is kept: a model scaled
    /// 1.2 ends at 1 under a root scaled 1.2. Then it sets up animation, collision shape,
    /// renderers, layers and the shadow blob.
    /// </summary>
    public void Initialize3DModel(GameObject model, int poseID)
    {
        CharacterModel = model;
        // When the model is this object itself, no re-parenting or scale transfer is done.
        if (CharacterModel != gameObject)
        {
            Vector3 oldScale = CharacterModel.transform.localScale;
            CharacterModel.transform.parent = transform;
            CharacterModel.transform.localPosition = Vector3.zero;
            CharacterModel.transform.localRotation = Quaternion.identity;
            CharacterModel.transform.localScale = Vector3.one;
            UnityTransform.localScale = oldScale;
        }
        // LobbyCharAnimation only searches the root object, so the component is added on the model
        // here when none was found.
        if (m_CharacterAnimation == null)
        {
            m_CharacterAnimation = model.AddComponent<LobbyCharacterAnimation>();
        }
        if (m_CharacterAnimation != null)
        {
            PoseID = poseID;
            m_CharacterAnimation.Initialize(poseID, this);
            m_CharacterAnimation.Play(LobbyCharacterAnimation.AnimationID.WAIT, false, AnimationHandler.EWrapMode.LoopLoop, true);
        }
        
        if (movable != null)
        {
            movable.charAnimation = m_CharacterAnimation;
        }

        // Collects every collider, including those on inactive children, so ToogleAllColliders can
        // switch them all; the root's own collider decides the box shape below.
        m_colliders = GetComponentsInChildren<Collider>(true);
        m_collider = collider;
        ShapeTypes eShapeType = ShapeTypes.Circle;
        // _shapeType comes from GetData; -1 means nothing was loaded and the default Circle is
        // used.
        if (_shapeType != -1)
        {
            eShapeType = (ShapeTypes)_shapeType;
        }
        if (eShapeType == ShapeTypes.Circle)
        {
            shape.Init(this, eShapeType, GameObjectType.CharacterNoCollision);
        }
        else
        {
            // A box shape takes its size from m_collider as a BoxCollider, so its owner is
            // assigned separately on the next line.
            shape.Init(m_collider as BoxCollider, GameObjectType.CharacterNoCollision);
            shape.m_Ctrl = this;
        }

        renderable.FindRenderers(model, false, true, !(lobbyType == LobbyCharacterType.MainPlayer));
        renderable.SetLiftTimeMaterials(null, null);

        // Physics colliders are switched off right after loading; NPC selection in
        // SearchForCharacters uses CollisionShape tests instead.
        ToogleAllColliders(false);

        // The blob is looked up directly under this object first, then under a child named
        // modelName.
        if (Blob == null)
        {
            Blob = transform.FindChild("Reference/APControl/Blob");
        }
        if (Blob == null)
        {
            Blob = transform.FindChild(modelName + "/Reference/APControl/Blob");
        }
        // The main character goes on the Player layer and its blob is left to
        // ChangeShaderForOption; all others go on Friend with the blob shown.
        if (IsMainPC)
        {
            SetLayer(LayerMask.NameToLayer("Player"));
        }
        else
        {
            SetLayer(LayerMask.NameToLayer("Friend"));
            if (Blob != null)
                Blob.gameObject.SetActiveSafe(true);
        }
        ChangeShaderForOption();
        // m_CharacterAnimation was added above if missing, so the sound file is registered on the
        // model's animation.
        if (!string.IsNullOrEmpty(SoundFile))
        {
            m_CharacterAnimation.AddSoundFile(SoundFile);
        }
    }
    #endregion
    /// <summary>
    /// Registers with LobbyMain only once: other players go to RemoteCharacters and every other
    /// type to MotionCharacters, the list SearchForCharacters scans. Then builds the shape and
    /// movable and sets up the HUD name by type.
    /// </summary>
    public virtual void Initialize(Action onFirstShow)
    {
        if (lobbyMain == null)
        {
            lobbyMain = LobbyMain.Instance;
            if (lobbyMain != null)
            {
                if (lobbyType == LobbyCharacterType.OtherPlayer)
                {
                    lobbyMain.RemoteCharacters.Add(this);
                }
                else
                {
                    lobbyMain.MotionCharacters.Add(this);
                }
            }
        }
        if (uiLobby == null)
        {
            uiLobby = UILobby.Instance;
        }
        onFirstShowInScreen = onFirstShow;

        if (shape == null)
        {
            shape = gameObject.AddComponent<CollisionShape>();
        }
        if (shape != null)
        {
            // Before a model exists ColliderRadius returns 0.35, so this first circle uses that
            // radius; Initialize3DModel later re-initialises the shape.
            shape.Init(transform, ColliderRadius, GameObjectType.CharacterNoCollision);
        }

        if (!DoNotMove)
        {
            // m_CharacterAnimation may still be null here; Initialize3DModel later assigns
            // movable.charAnimation.
            movable = new MovableCharacter(null, this, m_CharacterAnimation);
        }
        ResetDirectionVector();
        versonEnable = VersionEnable(lobbyType);
        if (lobbyType == LobbyCharacterType.MainPlayer)
        {

        }
        else if (lobbyType == LobbyCharacterType.OtherPlayer)
        {
            SetLobbyHUDName();
        }
        else if (lobbyMain.CreateHUDNameForMotionCharacters && lobbyType != LobbyCharacterType.COUNT)
        {
            if (versonEnable)
            {
                SetLobbyHUDName();
                SetSceneNPCName(true);
            }
            else
            {
                gameObject.SetActiveSafe(false);
                enabled = false;
            }
        }
    }

    public void ResetDirectionVector()
    {
        if (movable != null)
        {
            movable.ResetDirectionVector();
        }
    }

    #region audio
    //audio
    public bool characterInSoundArea
    {
        // The main character always counts as in the sound area; other characters report the flag
        // kept by their animation.
        get { return IsMainPC || LobbyCharAnimation.InSoundArea; }
        set 
        {         
           // Entering the area plays any cached UI sound and leaving it stops the playing one;
           // CollectTarget sets this for each character it scans.
           if(LobbyCharAnimation != null)
           {
               LobbyCharAnimation.InSoundArea = value;
               if (LobbyCharAnimation.InSoundArea)
               {
                   LobbyCharAnimation.playCachedUISound();
               }
               else
               {
                   LobbyCharAnimation.stopPlayingUISound();
               }
           }
        }
    }
    #endregion
    /// <summary>
    /// Static scratch list shared by every LobbyCharacter; SearchForCharacters clears it before
    /// each scan.
    /// </summary>
    static List<IController> tempCollectedTargets = new List<IController>();
    #region collider
    /// <summary>
    /// Adds to output every other LobbyCharacter whose shape meets the circle at currentPos. As a
    /// side effect it sets each scanned character's sound-area flag by whether this character
    /// stands within that character's AudioRadius: with AudioRadius 5 and a distance of 4, 16 &lt;
    /// 25, so it is inside.
    /// </summary>
    void CollectTarget(Vector3 currentPos, float radius, List<IController> targets, List<IController> output)
    {
        for (int i = 0, imax = targets.Count; i < imax; i++)
        {
            // Select only characters.
            LobbyCharacter target = (targets[i] as LobbyCharacter);
            if (target == null || target == this)
                continue;
            CollisionShape targetShape = target.Shape;
            if (targetShape != null && Intersect(currentPos, radius, targetShape, target.Position, target.ColliderRadius))
                output.Add(target);
            // This runs only from the scan in SearchForCharacters, which happens only while no NPC
            // is selected, so sound areas are refreshed only then.
            target.characterInSoundArea = CircleToPoint(target.Position, target.AudioRadius, Position);
        }
    }

    /// <summary>
    /// For a box target, a circle-to-circle pre-check on targetPos and targetRadius comes first,
    /// then the exact circle-to-rectangle test. For a circle target, targetPos and targetRadius are
    /// not used; the test uses the shape owner's position and the shape's own radius.
    /// </summary>
    bool Intersect(Vector3 currentPos, float radius, CollisionShape target, Vector3 targetPos, float targetRadius)
    {
        if (target.shapeType == ShapeTypes.Box)
            return FightingFomula.FirstCheckCircleIntersection(currentPos, radius, targetPos, targetRadius) && Rectangle.CircleToRectangle(currentPos, radius, target.Rectangle);
        else
            return FightingFomula.CircleToCircle(currentPos, radius, target.Owner.position, target.Radius);
    }

    /// <summary>
    /// Strict comparison: a point exactly on the edge counts as outside.
    /// </summary>
    public bool CircleToPoint(Vector3 circleCentre, float circleRadius, Vector3 Pnt)
    {
        return (circleCentre - Pnt).sqrMagnitude < circleRadius * circleRadius;
    }

    /// <summary>
    /// Maintains lobbyMain.currentSelectedNPC. A selected NPC is kept until it falls out of reach.
    /// Otherwise, among nearby NPCs, the one with the smallest angle between Face and the direction
    /// to it is chosen.
    /// </summary>
    void SearchForCharacters()
    {
        if (lobbyMain == null)
        {
            return;
        }
        if (lobbyMain.currentSelectedNPC != null)
        {
            var radius = 2.0f;
            if (lobbyMain.currentSelectedNPC.ShapeType == ShapeTypes.Box)
                radius = ColliderRadius;
            // Drop the selected NPC once it is out of range.
            if (!Intersect(Position, 2.0f, lobbyMain.currentSelectedNPC.Shape,lobbyMain.currentSelectedNPC.Position, lobbyMain.currentSelectedNPC.ColliderRadius + radius + selectPointDistance))
                lobbyMain.currentSelectedNPC = null;
        }
        else
        {
            // Find the one the character faces most.
            tempCollectedTargets.Clear();
            // Only MotionCharacters are scanned, so characters in RemoteCharacters are never
            // selected.
            CollectTarget(Position, 2.0f, lobbyMain.MotionCharacters, tempCollectedTargets);
            int collectedTargetsCount = tempCollectedTargets.Count;
            if (collectedTargetsCount > 0)
            {
                // Vector3.Angle returns 0 to 180 degrees, so 360 is above any real angle.
                var minAngle = 360.0f;
                for (int i = 0; i < collectedTargetsCount; i++)
                {
                    // Skips inactive objects and those marked non-interactable.
                    if (tempCollectedTargets[i].UnityTransform.gameObject.activeSelf && tempCollectedTargets[i].CanInterAct)
                    {

                        LobbyCharacter lobbyChar = ((LobbyCharacter)tempCollectedTargets[i]);
                        if (!lobbyChar.versonEnable)
                            continue;
                        // Keeps only types ordered after MainPlayer and before COUNT.
                        if (lobbyChar.lobbyType <= LobbyCharacterType.MainPlayer || lobbyChar.lobbyType >= LobbyCharacterType.COUNT)
                            continue;
                        // The first candidate becomes the selection and sets the baseline angle;
                        // later ones replace it only with a strictly smaller angle. Facing +z with
                        // NPC A at 30 degrees and B at 10 degrees selects B.
                        if (lobbyMain.currentSelectedNPC == null)
                        {
                            lobbyMain.currentSelectedNPC = lobbyChar;
                            var towards = lobbyChar.Position - Position;
                            minAngle = Vector3.Angle(Face, towards);
                        }
                        else
                        {
                            var towards = lobbyChar.Position - Position;
                            var angle = Vector3.Angle(Face, towards);
                            if (angle < minAngle)
                            {
                                minAngle = angle;
                                lobbyMain.currentSelectedNPC = lobbyChar;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Types without a case here, such as Battle, Jungle and the player types, map to None, which
    /// VersionEnable treats as enabled.
    /// </summary>
    public static VersionControl ToVersionControl(LobbyCharacterType type)
    {
        switch (type)
        {
            case LobbyCharacterType.Summon:
                return VersionControl.Gacha;
            case LobbyCharacterType.PVP:
                return VersionControl.Arena;
            case LobbyCharacterType.TradingPort:
                return VersionControl.Shop;
            case LobbyCharacterType.Cave:
                return VersionControl.Cave;
            case LobbyCharacterType.BlackSmith:
                return VersionControl.Enchance;
            case LobbyCharacterType.SkyLand:
                return VersionControl.Trial;
            case LobbyCharacterType.Expedition:
                return VersionControl.Expedition;
            case LobbyCharacterType.Guild:
                return VersionControl.Guild;
            case LobbyCharacterType.BlackMarket:
                return VersionControl.BlackShop;
            case LobbyCharacterType.ARAM:
                return VersionControl.ARAM;
            case LobbyCharacterType.Leaderboard:
                return VersionControl.GamePost;
            case LobbyCharacterType.InfiniteDungeon:
                return VersionControl.Dungeon;
            case LobbyCharacterType.Pyramid:
                return VersionControl.IGee;
            default:
                return VersionControl.None;
        }
    }

    /// <summary>
    /// The window a service character opens. Jungle, SkyLand and Pyramid name no window and open
    /// none.
    /// </summary>
    public static UIWindowType ToWindowType(LobbyCharacterType type)
    {
        switch (type)
        {
            case LobbyCharacterType.Battle:
                return UIWindowType.Battle;
            case LobbyCharacterType.Cave:
                return UIWindowType.Cave;
            case LobbyCharacterType.Expedition:
                return UIWindowType.Expedition;
            case LobbyCharacterType.Guild:
                return UIWindowType.Guild;
            case LobbyCharacterType.InfiniteDungeon:
                return UIWindowType.Endless;
            case LobbyCharacterType.Leaderboard:
                return UIWindowType.Ranking;
            case LobbyCharacterType.PVP:
                return UIWindowType.PVP;
            case LobbyCharacterType.ARAM:
                return UIWindowType.AramChoice;
            case LobbyCharacterType.Summon:
                return UIWindowType.Gacha;
            case LobbyCharacterType.TradingPort:
                return UIWindowType.Shop_Normal;
            case LobbyCharacterType.BlackMarket:
                return UIWindowType.Shop_Black;
            case LobbyCharacterType.BlackSmith:
                return UIWindowType.Enchance;
            default:
                return UIWindowType.None;
        }
    }
    #endregion

    #region public data
    # endregion

    #region Update UI Pos
    /// <summary>
    /// Order matters: the run timer reads last frame's moveState, joystick input is written before
    /// the movable moves, and the animation state is chosen from the resulting IsMoving.
    /// </summary>
    void Update()
    {
        if (!Initialized || DoNotMove)
            return;
        UpdateRuningTimer();
        UpdateControlMovement();
        UpdateMovement();
        // While hidden, animation cross-fades and NPC selection are skipped, but movement still
        // runs.
        if (!hiding)
        {
            if (IsMoving)
            {
                // After more than 0.5 s of continuous movement the state becomes Running, which
                // raises MoveSpeed by 30%.
                if (CanUseMove2)
                {
                    moveState = MoveState.Running;
                    if(LobbyCharAnimation != null)
                        LobbyCharAnimation.CrossFadeMove2();
                }
                else
                {
                    moveState = MoveState.Move;
                    if(LobbyCharAnimation != null)
                        LobbyCharAnimation.CrossFadeMove();
                }
            }
            else
            {
                // Stopping resets the timer, so the next start walks before it runs.
                currentMoveTime = 0.0f;
                moveState = MoveState.Stay;
                if(LobbyCharAnimation != null)
                    LobbyCharAnimation.CrossFadeWait();
            }
            if (IsMainPC)
            {
                SearchForCharacters();
            }
        }
    }

    void OnDestroy()
    {
        // Returns the HUD name to the UILobby pool.
        if (HUDName != null)
            uiLobby.AddLobbyHUDNameToPool(HUDName);
    }

    void OnDisable()
    {
        // The HUD name follows this component's enabled state, here and in OnEnable.
        if (HUDName != null)
            HUDName.gameObject.SetActiveSafe(false);
    }

    void OnEnable()
    {
        if (HUDName != null)
            HUDName.gameObject.SetActiveSafe(true);
    }
    #endregion
    #region Movement
    #region property
    public float BaseMoveSpeed
    {
        // Units per second; UpdateControlMovement scales it by Time.deltaTime.
        get { return 5f; }
    }

    public bool CanUseMove2
    {
        get { return currentMoveTime > 0.5f; }
    }

    public bool IsMoving
    {
        get
        {
            if (movable == null)
                return false;
            // True when the animation allows moving (or there is no animation) and the movable's
            // direction has squared length above 0.00001, meaning a length above about 0.0032.
            return (LobbyCharAnimation == null || (LobbyCharAnimation != null && LobbyCharAnimation.EnableMove)) && movable.DirectionVector.sqrMagnitude > 0.00001f;
        }
    }

    public MoveState moveState = MoveState.Stay;
    public enum MoveState
    {
        Stay,
        Move,
        Running,
        Count
    }

    /// <summary>
    /// Accumulates Time.deltaTime while the state is Move or Running and resets to 0 on Stay.
    /// </summary>
    void UpdateRuningTimer()
    {
        if (moveState == MoveState.Stay)
        {
            currentMoveTime = 0.0f;
            return;
        }
        currentMoveTime += Time.deltaTime;
    }

    public float MoveSpeed
    {
        get
        {
            // With base 5 this gives 6.5 while Running.
            return moveState == MoveState.Running ? BaseMoveSpeed * 1.3f : BaseMoveSpeed;
        }
    }
    public override float GetMoveSpeed()
    {
        return MoveSpeed;
    }
    #endregion
    #region character interface
    LobbyCharacterAnimation m_CharacterAnimation;
    public LobbyCharacterAnimation LobbyCharAnimation
    {
        // Looks only on this object; when the model is a child, Initialize3DModel has already
        // stored the component found or added there.
        get
        {
            if (m_CharacterAnimation == null)
            {
                m_CharacterAnimation = gameObject.GetComponent<LobbyCharacterAnimation>();
            }
            return m_CharacterAnimation;
        }
    }

    public bool EnableMove
    {
        // Without an animation component, moving and turning are always allowed.
        get { return LobbyCharAnimation == null || LobbyCharAnimation.EnableMove; }
    }

    public bool EnableFace
    {
        get { return LobbyCharAnimation == null || LobbyCharAnimation.EnableFace; }
    }
    #endregion


    public float currentMoveTime = 0.0f;
    /// <summary>
    /// 0 means idle; otherwise the Time.time at which BlockHandle notifies the AI again.
    /// </summary>
    public float blockHandleTimer;
    void UpdateControlMovement() // dispatch source vector control.
    {
        // Cleared every frame so the character stops as soon as input ends. A unit joystick vector
        // at speed 5 with deltaTime 0.02 gives a step of 0.1.
        movable.JoystickDirectionVector = Vector3.zero;
        if (control != null && control.CanUpdateControlMovement)
        {
            Vector3 controlMoveVec = control.UpdateControlMovement;
            if (controlMoveVec != Vector3.zero && EnableMove)
            {
                movable.JoystickDirectionVector = controlMoveVec * MoveSpeed * Time.deltaTime;
            }
            else if (control.lastMove)
            {
                ResetAI();
            }
        }
    }

    public virtual void LookTarget(Vector3 dir)
    {
        // A zero direction or a face lock clears the target instead of keeping the old one.
        lookTargetForward = Vector3.zero;
        if (dir == Vector3.zero)
            return;
        if (!EnableFace)
            return;
        lookTargetForward = dir;
    }
    #region Movement functions for the local, other, and the PC characters.
    /// <summary>
    /// The first blocked frame arms a 3 s timer and notifies the AI. Frames before the deadline
    /// return early. At the deadline the timer is cleared and the AI is notified again, and the
    /// next blocked frame re-arms it and notifies once more.
    /// </summary>
    void BlockHandle()
    {
        if (blockHandleTimer == 0.0f)
        {
            blockHandleTimer = Time.time + 3.0f;
            if (AI != null && AI.enabled)
                AI.BlockHandle(iAI.BlockHandleType.SceneObject);
        }
        if (blockHandleTimer > Time.time)
            return;
        blockHandleTimer = 0.0f;
        if (AI != null && AI.enabled)
            AI.BlockHandle(iAI.BlockHandleType.SceneObject);
    }

	/// <summary>
	/// Moves first, then reacts to blocking, then turns; the grid cell is refreshed only while the
	/// direction vector is non-zero.
	/// </summary>
	virtual protected void UpdateMovement()
	{
        if (movable == null)
        {
            return;
        }
        UpdateMove();
        if (movable.eMoveType == MovableCharacter.EMoveType.Block)
        {
            BlockHandle();
        }
        UpdateFace();

        if (movable.DirectionVector != Vector3.zero)
        {
            movable.UpdateGrid(Scene3D.Scene3DInstance.PCStartGrid);
        }
    }

    /// <summary>
    /// Movement direction wins; when still, the LookTarget direction is used. The Face setter then
    /// drops y and normalises.
    /// </summary>
    virtual protected void UpdateFace()
    {
        if (!EnableFace)
        {
            return;
        }
        if (movable.DirectionVector != Vector3.zero)
        {
            currentForward = movable.DirectionVector;
        }
        else if (lookTargetForward != currentForward)
        {
            currentForward = lookTargetForward;
        }
        if (currentForward != Vector3.zero && currentForward != Face)
        {
            Face = currentForward;
        }
    }

    virtual protected void UpdateMove()
    {
        movable.UpdateMove(IsMainPC, 1);
    }
    #endregion

    /// <summary>
    /// Goes through the movable when one exists; otherwise it writes the transform position
    /// directly.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        if (movable != null)
        {
            movable.SetPosition(position);
        }
        else
        {
            Position = position;
        }

    }
    #endregion
    #region NPC
    #region NPC Hiue and Show
    public Transform HUDNameTransform
    {
        get { return HUDName == null ? null : HUDName.transform; }
    }

    public static bool VersionEnable(LobbyCharacterType type)
    {
        // None always counts as enabled; for example Battle maps to None and so is always shown.
        var vc = ToVersionControl(type);
        return vc == VersionControl.None || CommonData.Instance.IsVersionEnable(vc);
    }
    #endregion
    #endregion
    #region Level HUD (Friend and NPC's name)
    /// <summary>
    /// Finds or creates the HUDPos anchor child, takes a HUD name from the UILobby pool or creates
    /// one, then resets it to an empty name and VIP 0 and attaches it to the anchor.
    /// </summary>
    public void SetLobbyHUDName()
    {
        if (uiLobby != null)
        {
            HUDPos = transform.FindChild("HUDPos");
            if (HUDPos == null)
            {
                GameObject newHUDPos = new GameObject("HUDPos");
                newHUDPos.transform.parent = transform;
                if (HUDPosVec == Vector3.zero)
                    newHUDPos.transform.localPosition = new Vector3(0f, 2f, 0f);
                else
                    newHUDPos.transform.localPosition = HUDPosVec;
                newHUDPos.transform.localRotation = Quaternion.identity;
                newHUDPos.transform.localScale = Vector3.one;
                HUDPos = newHUDPos.transform;
            }
            else
            {
                // An existing anchor keeps its own position unless GetData loaded a non-zero
                // HUDPosVec.
                if (HUDPosVec != Vector3.zero)
                    HUDPos.localPosition = HUDPosVec;
            }
            HUDName = uiLobby.GetLobbyHUDName();
            if (HUDName == null)
            {
                HUDName = uiLobby.CreateHUDName();
                HUDName.Initialize(uiLobby, uiLobby.LobbyHUDNamePanel, string.Empty, 0);
            }
            if (HUDName != null)
            {
                HUDName.SetName(string.Empty, false);
                HUDName.SetVIP(0);
                HUDName.SetTarget(HUDPos, true);
                // NPC font size and height offset apply to types ordered after MainPlayer, up to
                // and including COUNT.
                if (lobbyType > LobbyCharacterType.MainPlayer && lobbyType <= LobbyCharacterType.COUNT)
                {
                    HUDName.SetFontSize(lobbyMain.NPCFontSize);
                    HUDName.SetHeightOffset(lobbyMain.NPCFontOffsetY);
                }
            }
        }
    }


    /// <summary>
    /// The name is always stored. The main character's HUD shows it only when
    /// LobbyMain.ShowMainCharacterName is set, and shows an empty name otherwise.
    /// </summary>
    public void SetAccountName(string Name, bool NPC = false)
    {
        accountName = Name;
        if (HUDName != null)
        {
            HUDName.SetName(!IsMainPC || lobbyMain.ShowMainCharacterName ? accountName : string.Empty, NPC);
        }
    }

    public void SetVIP(int VIP)
    {
        vip = VIP;
        if (HUDName != null)
            HUDName.SetVIP(vip);
    }

    /// <summary>
    /// Screen hit test on the floating name label; false when there is no HUD name.
    /// </summary>
    public bool Intersect2D(Vector3 mousePos)
    {
        if (HUDName != null)
        {
            return HUDName.Intersect(mousePos);
        }
        return false;
    }
    #endregion
    #region AI and SetTarget
    public LobbyCharacterAI AI { get; protected set; }

    /// <summary>
    /// A tap on a service character: the main character walks to it over the town's grid and, on
    /// arrival, opens its feature.
    /// </summary>
    void OnClick()
    {
        // Ignores taps on the main character, on disabled features, on player types and on types
        // from COUNT up, and needs the main character's AI to walk there.
        if (IsMainPC || !versonEnable || lobbyType <= LobbyCharacterType.OtherPlayer || lobbyType >= LobbyCharacterType.COUNT
            || lobbyMain == null || lobbyMain.MainCharacter == null || lobbyMain.MainCharacter.AI == null)
        {
            return;
        }
        // The callback opens this NPC's UI once the main character's AI reaches it.
        lobbyMain.MainCharacter.SetTarget(this, () => uiLobby.EnterNPC(this));
    }
    #region Set AI Behaviour
    /// <summary>
    /// Precondition: AI must exist; OnClick checks this before calling. A null Callback cancels the
    /// current AI action instead, while still leaving the new target set.
    /// </summary>
    public void SetTarget(LobbyCharacter target, Action Callback)
    {
        AI.Target = target;
        Action callback = null;
        if (Callback != null)
        {
            // Wraps the caller's callback so control returns to the player after it runs.
            callback = () =>
            {
                Callback();
                AIToPlayerMode();
            };
            AI.SetLeaveCallback(callback);
            SetAIEnable(true);
        }
        else
        {
            CancelAICurrentAction();
        }
    }

    /// <summary>
    /// Set target to the position. 
    /// </summary>
    public void SetTarget(Vector3 point, Action Callback)
    {
        // Unlike the character overload, this returns quietly without an AI and accepts a null
        // Callback.
        if (AI == null)
            return;
        AI.TargetPoint = point;
        Action callback = () =>
                {
                    if (Callback != null)
                        Callback();
                    AIToPlayerMode();
                };
        AI.SetLeaveCallback(callback);
        SetAIEnable(true);
    }

    /// <summary>
    /// Disables the AI and clears the direction and facing vectors, so no leftover AI vector keeps
    /// moving or turning the character.
    /// </summary>
    public void AIToPlayerMode()
    {
        SetAIEnable(false);
        ResetDirectionVector();
        ResetForward();
    }

    public void CancelAICurrentAction()
    {
        if (AI != null)
        {
            AI.CancelAction();
            AIToPlayerMode();
        }
    }


    #endregion
    #endregion
    #region characteristic
    public override Influence Influence
    {
        get { return null; }
    }

    public override bool IsDead
    {
        get { return false; }
    }

    public override CharacterAttribute CharAttr
    {
        get { return null; }
    }
    #endregion

    #region collider

    #region components
    public Collider m_collider;
    public Collider[] m_colliders;
    #endregion
    #region properties
    public override CollisionShape Shape
    {
        get { return shape; }
    }

    private int _shapeType = -1;
    public override ShapeTypes ShapeType
    {
        get
        {
            if (shape != null)
                return shape.shapeType;
            return ShapeTypes.Circle;
        }
    }

    /// <summary>
    /// Backed directly by the transform.
    /// </summary>
    public override Vector3 Position
    {
        get { return UnityTransform.position; }
        set { UnityTransform.position = value; }
    }

    public void ResetForward()
    {
        lookTargetForward = currentForward = Vector3.zero;
    }

    public override Vector3 Face
    {
        get
        {
            return UnityTransform.forward;
        }
        // Drops y, then normalises, so the character only turns around the vertical axis: (3, 4,
        // 0) becomes (1, 0, 0).
        set
        {
            value.y = 0;
            UnityTransform.forward = value.normalized;
        }
    }

    /// <summary>
    /// Returns 0.35 until a model exists. After that it caches a value: a capsule's radius capped
    /// at 0.5, a box collider's full size-vector length, or 0.5 otherwise. A box of size (2, 1, 2)
    /// gives 3. A cached 0 is recomputed on each call.
    /// </summary>
    public override float ColliderRadius
    {
        get
        {
            if (!modelInitialized)
                return 0.35f;
            if (collisionRadius == 0.0f)
            {
                if (m_collider != null)
                {
                    var capsule = (m_collider as CapsuleCollider);
                    if (capsule != null)
                    {
                        collisionRadius = capsule.radius;
                        if (collisionRadius > 0.5f)
                            collisionRadius = 0.5f;
                    }
                    else if (BoxSize != Vector3.zero)
                    {
                        collisionRadius = BoxSize.magnitude;
                    }
                    else
                    {
                        collisionRadius = 0.5f;
                    }
                }
                else
                {
                    collisionRadius = 0.5f;
                }
            }

            return collisionRadius;
        }
    }

    private bool _CanInterAct = true;
    public override Vector3 BoxSize
    {
        // Zero when the root collider is not a BoxCollider, which makes ColliderRadius fall back
        // to 0.5.
        get
        {
            if (m_collider != null && (m_collider as BoxCollider) != null)
                return (m_collider as BoxCollider).size;
            else
                return Vector3.zero;
        }
    }

    public override bool CanInterAct
    {
        get
        {
            return _CanInterAct;
        }
        set
        {
            _CanInterAct = value;
        }
    }
    #endregion
    #region collider methods

    public override Vector3 FindTargetPosition(IController charCtrl = null)
    {
        // Both target queries return the current position whatever charCtrl is passed.
        return UnityTransform.position;
    }

    public override Vector3 TargetPosition(IController charCtrl = null)
    {
        return UnityTransform.position;
    }

    public override bool InterAct(InterActiveInfo info)
    {
        return true;
    }
    #endregion
    #endregion
    #region UpdateComponents
    /// <summary>
    /// Moves the HUD name with the character while its object is active, then hides the character
    /// when its screen position falls outside the large screen area.
    /// </summary>
    public override void UpdateComponents()
    {
        if (HUDName != null && gameObject.activeSelf)
        {
            HUDName.UpdatePosition(IsMainPC);
        }
        if (uiLobby != null)
        {
            var Vec = uiLobby.Get2DLocalPosition(Position);
            inScreen = uiLobby.InLargeScreen(Vec);
            SetHide(!inScreen);
        }
    }
    #endregion
    #region character display using CalvovoTransformBone for effect following
    public override void ResetToWait()
    {
        ResetDirectionVector();
        ResetForward();
        if (LobbyCharAnimation != null)
        {
            LobbyCharAnimation.ResetToWait();
        }
    }

    public override Transform TGP
    {
        get { return LobbyCharAnimation.TGP; }
    }
    // The tran for hips.
    public Transform Hipsd
    {
        get { return LobbyCharAnimation.Hipsd; }
    }

    public override Transform BTGP
    {
        get { return LobbyCharAnimation.BTGP; }
        set { LobbyCharAnimation.BTGP = value; }
    }
    #endregion

    #region Let lobby character send AI
    /// <summary>
    /// While enabled, the main character's AI walks at LobbyMain.AutoMoveSpeedMultiple; disabling
    /// it restores 1.0. Other types keep their speed.
    /// </summary>
    public override void SetAIEnable(bool bEnable)
    {
        if (AI != null)
        {
            AI.enabled = bEnable;
            if (lobbyType == LobbyCharacterType.MainPlayer)
            {
                AI.SetSpeed(AI.enabled ? LobbyMain.AutoMoveSpeedMultiple : 1.0f);
            }
        }
    }

    public override void ResetAI()
    {
        if (AI != null)
        {
            AI.Reset();
        }
    }
    #endregion

    #region IController
    private CampType _Camp;
    public override CampType Camp
    {
        get
        {
            return _Camp;
        }
        set
        {
            _Camp = value;
        }
    }

    protected HUDPoolObject _HUDObject;
    public override HUDPoolObject HUDObject
    {
        get { return _HUDObject; }
        set { _HUDObject = value; }
    }

    public override void SetHP(int HP)
    { }

    public override bool TryGetScore(FightingBehavior.ARAM aram, IController acter, out int score)
    {
        score = 0;
        return false;
    }

    public override Grid GetPathFindRandomGrid(Grid from)
    {
        // Both path-find grid queries return the character's current grid regardless of from.
        return grid;
    }

    public override Grid GetPathFindNearsetGrid(Grid from)
    {
        return grid;
    }
    #endregion

    #region LobbyCharacter no need interface
    /// <summary>
    /// Null when there is no movable, and setting it is then ignored.
    /// </summary>
    public Grid grid
    {
        get { return movable == null ? null : movable.grid; }
        set { if (movable != null) movable.grid = value; }
    }

    /// <summary>
    /// -1 means unset; ToData logs a warning but still saves it.
    /// </summary>
    public int PoseID = -1;
    /// <summary>
    /// Radius around this character inside which the main character counts as in its sound area.
    /// </summary>
    public float AudioRadius = 5.0f;
    public string SoundFile = string.Empty;
    /// <summary>
    /// true puts the renderers on the Player layer and hides the blob; false uses Friend and shows
    /// the blob.
    /// </summary>
    public void SetShadow(bool toggle)
    {
        SetLayer(LayerMask.NameToLayer(toggle ? "Player" : "Friend"));
        if (Blob == null)
        {
            Blob = transform.FindChild("Reference/APControl/Blob");
        }
        if (Blob == null)
        {
            Blob = transform.FindChild(modelName + "/Reference/APControl/Blob");
        }
        if (Blob != null)
        {
            Blob.gameObject.SetActiveSafe(!toggle);
        }
    }

    /// <summary>
    /// Only renderers collected by renderable.FindRenderers in Initialize3DModel are changed.
    /// </summary>
    public void SetLayer(int layer)
    {
        for (int i = 0, imax = renderable.renderers.Count; i < imax; i++)
        {
            renderable.renderers[i].gameObject.layer = layer;
        }
    }

    /// <summary>
    /// Starts true, so the first SetHide(false) counts as a change.
    /// </summary>
    private bool _hiding = true;
    public bool hiding
    {
        // Hidden when off screen, when LobbyMain hides all 3D objects, or when the stored flag is
        // set.
        get { return !inScreen || lobbyMain.hide3DObjectState || _hiding; }
        // The stored flag stays true only if hiding is requested while LobbyMain hides 3D objects
        // and the character is off screen.
        set { _hiding = value && lobbyMain.hide3DObjectState && !inScreen; }
    }

    private bool lastSetShow = false;
    /// <summary>
    /// UpdateComponents calls this with !inScreen. lastSetShow remembers the visibility last
    /// applied, and work is done only when it disagrees with hiding. Example: a new character comes
    /// on screen with global hiding off, so _hiding becomes false, hiding turns false, lastSetShow
    /// turns true, and the HUD and animation are enabled.
    /// </summary>
    public void SetHide(bool yes)
    {
        if (hiding != yes)
        {
            hiding = yes;
            if (lastSetShow == hiding)
            {
                lastSetShow = !hiding;
                // Since modelInitialized was false here, the wing is created only if
                // onFirstShowInScreen set CharacterModel during the call; wingID goes back to -1
                // so it is not created twice.
                if (lastSetShow && !modelInitialized)
                {
                    if (onFirstShowInScreen != null)
                        onFirstShowInScreen();
                    if (wingID != -1 && CharacterModel != null)
                    {
                        var wing = lobbyMain.CreateWingFor(this, wingID);
                        if (wing != null)
                        {
                            wingID = -1;
                            if (IsMainPC)
                                lobbyMain.MainCharacterWing = wing;
                        }
                    }
                }
                if (HUDName != null)
                    HUDName.SetEnable(lastSetShow);

                // Without a model there are no animation or trails to toggle.
                if (!modelInitialized)
                    return;
                if (LobbyCharAnimation != null)
                {
                    // Effects are destroyed on both show and hide, then bones, animation and
                    // trails follow the new visibility.
                    LobbyCharAnimation.DestroySFXs();
                    LobbyCharAnimation.ToggleDynamicBone(lastSetShow);
                    LobbyCharAnimation.enabled = lastSetShow;
                }
                for (int i = 0, imax = renderable.m_Trails.Count; i < imax; i++)
                {
                    renderable.m_Trails[i].enabled = lastSetShow;
                }
            }
        }
    }

    /// <summary>
    /// -1 means no wing is pending; SetHide creates a wing for any other value.
    /// </summary>
    public int wingID = -1;
    private GridSystem gridSystem;
    public Camera camera3D;
    public void ResetShader()
    {
        if (renderable == null)
        {
            return;
        }
        renderable.ResetMaterials();
    }

    public void ToogleAllColliders(bool enabled)
    {
        // Requires m_colliders, which Initialize3DModel fills.
        for (int i = 0, imax = m_colliders.Length; i < imax;i++ )
        {
            m_colliders[i].enabled = enabled;
        }
    }

    /// <summary>
    /// For the main character the blob shadow is shown only at quality level 0 and hidden at every
    /// other level; other characters are left as set.
    /// </summary>
    public override void ChangeShaderForOption()
    {
        base.ChangeShaderForOption();
        if (IsMainPC)
        {
            int lv = QualitySettings.GetQualityLevel();
            if (lv == 0)
            {
                if (Blob != null && !Blob.gameObject.activeSelf)
                    Blob.gameObject.SetActiveSafe(true);
            }
            else
            {
                if (Blob != null && Blob.gameObject.activeSelf)
                    Blob.gameObject.SetActiveSafe(false);
            }
        }
    }

    // If is the main pc: add control and set layer.
    public bool IsMainPC = false;
    /// <summary>
    /// Marks this as the main character, puts it on the Player layer and attaches the joystick
    /// controller, so Initialize must have created movable first.
    /// </summary>
    public void SetMainCharacter(Camera Camera3D, EasyJoystickAdapter Joystick)
    {
        IsMainPC = true;
        camera3D = Camera3D;
        SetLayer(LayerMask.NameToLayer("Player"));
        AddMoveController(Joystick);
    }

    // The source vector from the control (If exists.)
    public Vector3 APControlDirectionVector
    {
        get { return movable == null ? Vector3.zero : movable.APControlDirectionVector; }
        set { if (movable != null) movable.APControlDirectionVector = value; }
    }

    // The source vector from the AI (If exists.)
    public Vector3 AI_DirectionVector
    {
        get { return movable == null ? Vector3.zero : movable.AI_DirectionVector; }
        set { if (movable != null) movable.AI_DirectionVector = value; }
    }
    #endregion
    #region Editor Method
    /// <summary>
    /// Editor helper that gives the character a default circle shape without a model.
    /// </summary>
    public void EditorCreate_InitShape()
    {
        if (shape == null)
        {
            shape = gameObject.AddComponent<CollisionShape>();
        }
        if (shape != null)
        {
            shape.Init(this, ShapeTypes.Circle, GameObjectType.CharacterNoCollision);
        }
    }

    /// <summary>
    /// Saves placement for the lobby editor. Move is 1 when DoNotMove is set, ShapeType is left out
    /// without a shape, SoundFile is left out when empty, and HUDPosVec is refreshed from the
    /// HUDPos child before it is saved.
    /// </summary>
    public Dictionary<string, object> ToData()
    {
        var data = new Dictionary<string, object>();
        data.Add(LobbyCharacterKeys.ModelName, modelName);
        data.Add(LobbyCharacterKeys.LobbyCharacterType, (int)lobbyType);
        if (PoseID == -1)
        {
            Debug.LogWarning(name + "'s PoseID not setted!");
        }
        data.Add(LobbyCharacterKeys.PoseID, PoseID);
        DungeonEditor.SaveVector3Data(transform.position, LobbyCharacterKeys.Pos, ref data);
        DungeonEditor.SaveVector3Data(transform.forward, LobbyCharacterKeys.Forward, ref data);
        DungeonEditor.SaveVector3Data(transform.localScale, LobbyCharacterKeys.Scale, ref data);
        if (shape == null)
        {
            shape = gameObject.GetComponent<CollisionShape>();
        }
        if (shape != null)
        {
            data.Add(LobbyCharacterKeys.ShapeType, (int)shape.shapeType);
        }
        data.Add(LobbyCharacterKeys.Move, DoNotMove ? 1 : 0);
        data.Add(LobbyCharacterKeys.AudioRadius, AudioRadius);
        if (!string.IsNullOrEmpty(SoundFile))
        {
            data.Add(LobbyCharacterKeys.SoundFile, SoundFile);
        }
        if (HUDPos == null)
        {
            HUDPos = transform.FindChild("HUDPos");
        }
        if (HUDPos != null)
        {
            HUDPosVec = HUDPos.localPosition;
            DungeonEditor.SaveVector3Data(HUDPosVec, LobbyCharacterKeys.HUDPos, ref data);
        }
        return data;
    }

    /// <summary>
    /// Every key is optional. Numbers are parsed from ToString, so boxed numbers and strings both
    /// work, and a failed parse keeps the old value. lobbyType, DoNotMove and _shapeType are read
    /// by Initialize and Initialize3DModel, so they take effect only if this runs first.
    /// </summary>
    public void GetData(Dictionary<string, object> data)
    {
        if (data.ContainsKey(LobbyCharacterKeys.ModelName))
        {
            modelName = data[LobbyCharacterKeys.ModelName].ToString();
        }
        if (data.ContainsKey(LobbyCharacterKeys.LobbyCharacterType))
        {
            int temp = -1;
            if (int.TryParse(data[LobbyCharacterKeys.LobbyCharacterType].ToString(), out temp))
            {
                lobbyType = (LobbyCharacterType)temp;
            }
        }
        if (data.ContainsKey(LobbyCharacterKeys.Move))
        {
            int temp = -1;
            if (int.TryParse(data[LobbyCharacterKeys.Move].ToString(), out temp))
            {
                DoNotMove = temp == 1;
            }
        }
        if (data.ContainsKey(LobbyCharacterKeys.Pos))
        {
            Vector3 pos = DungeonEditor.DictToVector3(data[LobbyCharacterKeys.Pos] as Dictionary<string, object>);
            // Position, forward and scale are written straight to the transform, bypassing the
            // movable.
            transform.position = pos;
        }
        if (data.ContainsKey(LobbyCharacterKeys.Forward))
        {
            Vector3 forward = DungeonEditor.DictToVector3(data[LobbyCharacterKeys.Forward] as Dictionary<string, object>);
            transform.forward = forward;
        }
        if (data.ContainsKey(LobbyCharacterKeys.Scale))
        {
            Vector3 scale = DungeonEditor.DictToVector3(data[LobbyCharacterKeys.Scale] as Dictionary<string, object>);
            transform.localScale = scale;
        }
        if (data.ContainsKey(LobbyCharacterKeys.ShapeType))
        {
            int temp = -1;
            if (int.TryParse(data[LobbyCharacterKeys.ShapeType].ToString(), out temp))
            {
                _shapeType = temp;
            }
        }
        if (data.ContainsKey(LobbyCharacterKeys.PoseID))
        {
            int temp = -1;
            if (int.TryParse(data[LobbyCharacterKeys.PoseID].ToString(), out temp))
            {
                PoseID = temp;
            }
        }
	    if(data.ContainsKey(LobbyCharacterKeys.AudioRadius))
	    {
		    float temp = 0;
		    if (float.TryParse(data[LobbyCharacterKeys.AudioRadius].ToString(), out temp))
		    {
			    AudioRadius = temp;
		    }
	    }
	    if(data.ContainsKey(LobbyCharacterKeys.SoundFile))
	    {
		    SoundFile  = data[LobbyCharacterKeys.SoundFile].ToString();
	    }
        if (data.ContainsKey(LobbyCharacterKeys.HUDPos))
        {
            HUDPosVec = DungeonEditor.DictToVector3(data[LobbyCharacterKeys.HUDPos] as Dictionary<string, object>);
        }
    }
    #endregion

}
