/*
 * Drives a destructible scene object as a pair of controllers: the placed object, and a model copy
 * that Init instantiates and links through ModelController and parentController. The pair share
 * one HUD, one collision shape and one CharacterAttribute, so most properties on one side forward
 * to the other depending on isDynamicModel and IsDynamicModelActive. Init must run before
 * SetRoomObjectData, which copies identity, drops and sounds to the model and either registers it
 * or takes both sides out of play. Hits lower HP in InterAct; at zero the object leaves collision
 * and wakes neighbouring objects that share its grids, whose models swap in and fall under gravity
 * until LateUpdate settles them. _Explode then scatters the model's child fragments over several
 * frames and may spawn treasure.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using FightingBehavior;

public class DObjectController : IController
{
    /// <summary>
    /// Physics values given to each fragment rigidbody of a heavy stone in _ExplodeFragment; the
    /// mass does not change how far a fragment flies there, because the force uses
    /// ForceMode.Acceleration, which ignores mass.
    /// </summary>
    public const float mass_heavy = 9.1f;
    public const float drag_heavy = 0.3f;
    public const float angularDrag_heavy = 0.4f;
    /// <summary>
    /// Random ranges for the horizontal and upward parts of each fragment's launch force;
    /// _ExplodeFragment overwrites all four with much larger values for a heavy stone, and the new
    /// values stay on the fields.
    /// </summary>
    float m_minForwardF = -20;
    float m_maxForwardF = 80;
    float m_minUpF = 10;
    float m_maxUpF = 180;
    /// <summary>
    /// Own HUD slot; the HUDObject property falls back to the linked controller's slot, and
    /// SetDataToClone moves the HUD from the placed object to the model.
    /// </summary>
    HUDPoolObject _HUDObject = null;
    /// <summary>
    /// Init picks the HP bar colour from the camp, using the ally colour only for PcCamp, and
    /// InterAct picks the damage-bar style the same way.
    /// </summary>
    [SerializeField]
    CampType _Camp = CampType.EnemyCamp;
    /// <summary>
    /// Used only when Init has to create the model's CollisionShape; Box builds from the box
    /// collider when one exists.
    /// </summary>
    public ShapeTypes defaultShapeType;
    CollisionShape shape = null;
    BoxCollider _boxCollider = null;
    /// <summary>
    /// Passed as the identifier when the tutorial is triggered after the last fragment of an
    /// explosion.
    /// </summary>
    public int monsterID;//for Tutorial
    public string SFXFileName;
    public string ModelName = string.Empty;

    /// <summary>
    /// Fragments to launch: the model's direct children in child order, filled in Init or lazily in
    /// DoExplode and drained one per frame by _ExplodeFragment.
    /// </summary>
    private Queue<Transform> m_qTrans;
    private bool isExploding = false;
    public bool IsHeavyStone = false;

    /// <summary>
    /// Random picks from the sound-table lists built in Init and copied to the model in
    /// SetRoomObjectData; a pick is played only when it is not empty.
    /// </summary>
    RandomString DeadSound = null;
    RandomString HitSound = null;

    /// <summary>
    /// Grids covered by the model's shape at Init, or the single grid under the object when the
    /// shape covers none; the same list instance is handed to the model.
    /// </summary>
    List<Grid> initAllGridsInDobj = new List<Grid>();
    Grid CurrentCtrlGrid;

    /// <summary>
    /// ModelController is set only on the placed object and parentController only on the copy,
    /// which is how the code tells the two sides apart.
    /// </summary>
    GameObject Model;
    DObjectController ModelController;
    DObjectController parentController;
    public bool isDynamicModel;
    /// <summary>
    /// Starting local rotation and world position of the placed object, copied to the model;
    /// VelocityCheck, LateUpdate and FlyingCheck snap back to or compare against them.
    /// </summary>
    Quaternion initRotation;
    Vector3 initPos;
    TreasureManager m_Treasure;
    /// <summary>
    /// Filled from the model in Init and then shared by reference with the model controller, so
    /// _Explode on the model re-enables the same colliders that Init disabled.
    /// </summary>
    List<MeshRenderer> modelMeshes = new List<MeshRenderer>();
    List<Collider> modelColliders = new List<Collider>();
    List<Rigidbody> modelRigidbody = new List<Rigidbody>();

    void OnDestroy()
    {
        // Returns any HUD held by this object or its linked controllers to the pool before the
        // object goes away.
        PoolHUD(false, false);
        MRelease.ClearAllObjectPoint(this);
    }

    private int _ID = 0;
     public string DObjectType;
    /// <summary>
    /// Drop vessel indexes for this object's type, filled by DecodeType and shared with the model;
    /// _Explode reads its Count and lowers the room's per-vessel totals by each index.
    /// </summary>
    [HideInInspector]
    public List<int> VesselIndexs;
    DungeonRoomObjectData roomData;

    /// <summary>
    /// Seconds _ExplodeFragment waits before launching the first fragment.
    /// </summary>
    public float DelayExplode;

    /// <summary>
    /// Scores the object as a building with a value of 1 through the arena's score table.
    /// </summary>
    public override bool TryGetScore(FightingBehavior.ARAM aram, IController acter, out int score)
    {
        return aram.TryGetScore(ArenaScoreTable.EType.Building, 1, acter, out score);
    }

    public override Influence Influence
    {
        get { return null; }
    }

    public override void SetHP(int HP)
    {
        CharAttr.SetHP(HP);
        // The HUDObject property also finds the linked controller's HUD, so the bar updates
        // whichever side of the pair holds it.
        if (HUDObject == null)
        {
            return;
        }
        HUDObject.HUDHPBarPosControl.UpdateValue(CharAttr.HP, CharAttr.MaxHP);
    }

    /// <summary>
    /// Always false; destruction is tracked through HP dropping below 1 and CanInterAct being
    /// switched off in InterAct.
    /// </summary>
    public override bool IsDead
    {
        get { return false; }
    }

    public override HUDPoolObject HUDObject
    {
        get
        {
            // Looks at this controller's slot, then the parent's, then the model's, and returns
            // the first one that is not null.
            if (_HUDObject != null)
            {
                return _HUDObject;
            }
            if (parentController != null && parentController._HUDObject != null)
            {
                return parentController._HUDObject;
            }
            if (ModelController != null && ModelController._HUDObject != null)
            {
                return ModelController._HUDObject;
            }
            return null;
        }
        set
        {
            // Only slots that already hold a HUD are overwritten, so assigning a HUD while none of
            // the three slots has one changes nothing. Assigning null pools every linked HUD
            // first, and pooling clears the slots, so the checks below then find nothing to write.
            if (value == null)
            {
                PoolHUD();
            }
            if (_HUDObject != null)
            {
                _HUDObject = value;
            }
            if (parentController != null && parentController._HUDObject != null)
            {
                parentController._HUDObject = value;
            }
            if (ModelController != null && ModelController._HUDObject != null)
            {
                ModelController._HUDObject = value;
            }
        }
    }

    /// <summary>
    /// Hands the placed object's HUD to the model when the model becomes the active body: the HP
    /// bar texture reports the model as owner and the radar marker moves under the model. A null
    /// HUD leaves everything unchanged.
    /// </summary>
    public void SetDataToClone(HUDPoolObject hudobject)
    {
        if (hudobject == null)
        {
            return;
        }
        _HUDObject = hudobject;
        hudobject.HUDHPBarPosControl._hpBarTexture.Owner = this;
        // Setting transform.parent keeps the world transform and recomputes localScale, so the
        // local scale is read first and put back after the reparent.
        Vector3 scale = hudobject.HUDRadarPosControl.transform.localScale;
        hudobject.HUDRadarPosControl.transform.parent = _UnityTransform;
        hudobject.HUDRadarPosControl.transform.localScale = scale;
    }

    public override CollisionShape Shape
    {
        get 
        {
            // On the placed object the shape is the model's, so both controllers test against one
            // CollisionShape.
            if (ModelController != null)
            {
                return ModelController.Shape;
            }
            return shape; 
        }
    }

    public override ShapeTypes ShapeType
    {
        get
        {
            // Falls back to Circle when no shape exists yet, which also makes ColliderRadius use
            // the circle formula.
            if (Shape != null)
            {
                return Shape.shapeType;
            }
            return ShapeTypes.Circle;
        }
    }

    public override Vector3 BoxSize
    {
        get
        {
            // An inactive model is still outside the scene, so its size comes from the placed
            // object; otherwise the local box size is scaled per axis by the collider's
            // lossyScale, and no box collider gives zero.
            if (isDynamicModel && !IsDynamicModelActive)
            {
                return parentController.BoxSize;
            }
            if (boxCollider != null)
            {
                return boxCollider.size.MulVector3(boxCollider.transform.lossyScale);
            }
            return Vector3.zero;
        }
    }
    BoxCollider boxCollider
    {
        get
        {
            // Cached on first success; when the collider is missing or not a box, the cast gives
            // null and the lookup runs again on every call.
            if (_boxCollider == null)
            {
                _boxCollider = base.collider as BoxCollider;
            }
            return _boxCollider;
        }
    }

    /// <summary>
    /// Leaves VesselIndexs unchanged when DObjectType is empty or names no vessel known to
    /// DropManager; otherwise replaces it with a new list of that type's vessel indexes.
    /// </summary>
    void DecodeType()
    {
        //根据类型初始化掉落组
        if (string.IsNullOrEmpty(DObjectType) || !DropManager.ContainsVesselName(DObjectType))
        {
            return;
        }
        else
        {
            //初始掉落
            VesselIndexs = new List<int>();
            DropManager.GetVesselNames(DObjectType, VesselIndexs);
        }
    }

    public int ObjectID
    {
        get { return _ID; }
        set { _ID = value; }
    }
    public void SetRoomObjectData(DungeonRoomObjectData other)
    {
        // Needs Init to have run, since it writes through ModelController and copies DeadSound and
        // HitSound, which are set at the end of Init. int.Parse throws on a non-numeric ObjectID
        // before anything else is changed.
        _ID = int.Parse(other.ObjectID);
        ModelController.ObjectID = _ID;
        ModelController.roomData = other;
        // The room data records the placed object's transform and links to it, while the model
        // keeps the reference so LateUpdate and _Explode can update it.
        ModelController.roomData.UpdateLocalTransform(_UnityTransform);
        ModelController.roomData.thisRoomDObjController = this;
        ModelController.DObjectType = DObjectType;
        ModelController.VesselIndexs = VesselIndexs;
        ModelController.monsterID = monsterID;
        ModelController.SFXFileName = SFXFileName;
        ModelController.DeadSound = DeadSound;
        ModelController.HitSound = HitSound;

        // Interaction is switched on both sides; CanInterAct gates LateUpdate, friend activation
        // and ActiveClone.
        ToggleInterAct(other.isCanInterAct);
        ModelController.ToggleInterAct(other.isCanInterAct);

        if (other.isCanInterAct)
        {
            eICtrlType = EICtrlType.DObjects;
            ModelController.eICtrlType = EICtrlType.DObjects;

            // Only the model is added to the controller manager; its shape, which the placed
            // object shares, joins the dynamic scan list.
            Scene3D.Scene3DInstance.iCtrlManager.AddController(ModelController);
            Scene3D.Scene3DInstance.GridSystem.DynamicScanListAdd(Shape);
        }
        else
        {
            if (ModelController != null)
            {
                Scene3D.Scene3DInstance.iCtrlManager.RemoveController(ModelController);
            }
            // A non-interactive object is taken out of the manager, and the shared shape is marked
            // NoCollision and dropped from scanning.
            Scene3D.Scene3DInstance.iCtrlManager.RemoveController(this);
            Shape.gameObjectType = GameObjectType.NoCollision;
            Scene3D.Scene3DInstance.GridSystem.DynamicScanListRemove(Shape);
        }
    }
    public override CampType Camp
    {
        get { return _Camp; }
        set { _Camp = value; }
    }

    public override Transform UnityTransform
    {
        get 
        {
            // An inactive model reports the placed object's transform, so HUD, damage bars and
            // effects follow the object that is actually in the scene until ActiveClone swaps
            // them.
            if (isDynamicModel && !IsDynamicModelActive && parentController != null)
            {
                return parentController._UnityTransform;
            }
            return _UnityTransform;
        }
    }
    CharacterAttribute m_pAttr;
    public override CharacterAttribute CharAttr
    {
        get
        {
            // The placed object forwards to the model's attribute, so HP lives on the model, which
            // Init sets up through ModelController.CharAttr.Init; in the other cases a
            // CharacterAttribute component is added on first access.
            if (!isDynamicModel && ModelController != null)
            {
                return ModelController.CharAttr;
            }
            if (m_pAttr == null)
            {
                m_pAttr = gameObject.AddComponent<CharacterAttribute>();
            }
            return m_pAttr;
        }
    }
    public override Vector3 Position
    {
        get
        {
            // In the shown code only the model gets a parentController, so the placed object
            // always uses its own transform, and the model redirects reads and writes to the
            // placed object until it is activated.
            if (!IsDynamicModelActive && parentController != null)
            {
                return parentController._UnityTransform.position;
            }
            return _UnityTransform.position;
        }
        set
        {
            if (!IsDynamicModelActive && parentController != null)
            {
                parentController._UnityTransform.position = value;
            }
            else
            {
                _UnityTransform.position = value;
            }
        }
    }
    public override Vector3 TargetPosition(IController charCtrl)
    {
        if (isDynamicModel && !IsDynamicModelActive)
        {
            return parentController.TargetPosition(charCtrl);
        }
        return pathFindPosition(charCtrl);
    }
    public override Vector3 FindTargetPosition(IController CurrentCtrl)
    {
        // Tries the point where the line from the actor to this object crosses the shape, written
        // into pathPos; without a crossing it falls back to the nearest reachable shape vertex
        // from pathFindPosition.
        if (isDynamicModel && !IsDynamicModelActive)
        {
            return parentController.FindTargetPosition(CurrentCtrl);
        }
        Vector3 pos1 = CurrentCtrl.Position;
        Vector3 pos2 = Position;
        if (Shape.intersection(pos1, pos2, ref pathPos))
        {
            return pathPos;
        }
        return pathFindPosition(CurrentCtrl);
    }
    /// <summary>
    /// The last target point handed out; it starts at OutPosition, is reset to the object's
    /// position in Init, and is overwritten by the intersection and vertex searches.
    /// </summary>
    Vector3 pathPos = TELRIRELMainController.OutPosition;

    public override Vector3 Face
    {
        get { return _UnityTransform.forward; }
        set { _UnityTransform.forward = value; }
    }
    public override float ColliderRadius
    {
        get
        {
            if (isDynamicModel && !IsDynamicModelActive)
            {
                return parentController.ColliderRadius;
            }
            // Non-circle shapes take the smaller horizontal half-extent of the collider bounds,
            // and circles take the length of both together: extents x 1 and z 2 give 1 for a box
            // and about 2.24 for a circle. No collider gives 0.
            if (ShapeType != ShapeTypes.Circle)
            {       
                return collider != null ? Mathf.Min(collider.bounds.extents.x, collider.bounds.extents.z) : 0;
            }
            else
            {
                return collider != null ? new Vector2(collider.bounds.extents.x, collider.bounds.extents.z).magnitude : 0;
            }
        }
    }

    public override bool CanInterAct { get; set; }
    public override void ResetToWait()
    { 
    }
    public override void ResetAI()
    {
    }

    public override Transform TGP
    {
        get { return null; }
    }

    public override Transform BTGP { get; set; }
    public override void SetAIEnable(bool bEnable)
    {
    }
    public bool EmptyHit(IController other,int damage)
    {        
        //不需破坏的DObejct系统，可通过此函数执行一次攻击效果。
        if (CharAttr != null)
        {
            // Only objects with MaxHP of 1 or less, or any object on Festival stage 9002, take
            // this hit; it goes through InterAct as a normal HIT with the damage board requested,
            // and true is returned. Any other object is left untouched and false is returned.
            if (CharAttr.MaxHP <= 1 || (
                Scene3D.Scene3DInstance.GameMode(Game.BattleType.Festival)
                && BattleInfo.getStageID(TELRIRELMainController.Instance.LevelID) == 9002))
            {
                InterActiveInfo info = new InterActiveInfo();
                info.m_Activer = other;
                info.m_bShowDamageBoard = true;
                info.m_eDamageType = EDamageType.Normal;
                info.m_Type = InterActType.HIT;
                info.m_iDamage = damage;
                InterAct(info);
                return true;
            }
        }
        return false;
    }
   
    public override bool InterAct(InterActiveInfo info)
    {
        // Only HIT changes HP; other interaction types still run the damage board, sounds, hit
        // effect and the death check below with HP unchanged.
        InterActType InterActionType = info.m_Type;
        switch(InterActionType)
        {
            case InterActType.HIT:
                {
                    CharController.MainPCShakeCamera(info, this);
                    SetHP(CharAttr.HP - info.m_iDamage);                    
                }
                break;
        }
        
        // Objects with MaxHP of 1 or less never show damage numbers, even when they are requested;
        // PcCamp objects get the ally-style bar.
        if(info.m_bShowDamageBoard && CharAttr.MaxHP>1)
        {
          
            if (Camp == CampType.PcCamp)
            {
                Scene3D.Scene3DInstance.GameUI.AddDamageBar(info.m_bShowResistDamageStr, info.m_iDamage, UnityTransform, true, info.m_eDamageType, info.m_bCritical, false);
            }
            else
            {
                Scene3D.Scene3DInstance.GameUI.AddDamageBar(info.m_bShowResistDamageStr, info.m_iDamage, UnityTransform, false, info.m_eDamageType, info.m_bCritical, false);
            }
        }
        // HitSound is built in Init, so this needs Init to have completed.
        string hitsound = HitSound.Get();
        if (!string.IsNullOrEmpty(hitsound))
        {
            GameSoundManager.Instance.PlaySoundSE(hitsound);
        }

        // The hit effect is placed at the projectile, so it only plays for hits carried by a
        // flying item.
        if (info.m_FlyItemTransform != null)
        {
            _PlayHitEffect(info);
        }
        // On death the HUD is pooled, both sides stop interacting and leave the manager, the
        // shared shape stops colliding and scanning, and neighbours that share its grids are woken
        // from the top-level object before the explosion starts.
        if (CharAttr.HP < 1)
        {
			PoolHUD(false, false);
            ToggleInterAct(false);
            Scene3D.Scene3DInstance.iCtrlManager.RemoveController(this);
            if (ModelController != null)
            {
                ModelController.ToggleInterAct(false);
                Scene3D.Scene3DInstance.iCtrlManager.RemoveController(ModelController);
            }
            else if (parentController != null)
            {
                parentController.ToggleInterAct(false);
                Scene3D.Scene3DInstance.iCtrlManager.RemoveController(parentController);
            }
            Shape.gameObjectType = GameObjectType.NoCollision;
            Scene3D.Scene3DInstance.GridSystem.DynamicScanListRemove(Shape);
            if (parentController != null)
            {
                // Friends are stored on the placed object, so the model asks its parent to wake
                // them.
                parentController._CheckAllFriendObj();
            }
            else
            {
                _CheckAllFriendObj();
            }
            if (networking != null)
            {
                networking.SendDObjectExplode();
            }

            if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.Festival)
                && BattleInfo.getStageID(TELRIRELMainController.Instance.LevelID) == 9002)
            {
                // On this stage the launch direction is straight up, so the horizontal force terms
                // in _ExplodeFragment become zero and fragments are thrown only upward.
                info.m_vForward = Vector3.up;
            }
            // _Explode reads parentController without a check, and only the model created in Init
            // has one set; the dead event is raised after the explosion has been started.
            _Explode(info); 
            FightingBehavior.Manager.Instance.OnICtrlDead.Invoke(info.m_Activer, this);
        }
        else
        {
            // A surviving object shows its HP bar on the first hit if it is hidden, then plays the
            // hurt display.
            if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
            {
                if (!HUDObject.HUDHPBarPosControl.isShowBar)
                {
                    HUDObject.HUDHPBarPosControl.ShowBar(true, false);
                }
            }
            CharAttr.PlayHurtDisplay(this);
        }
        return true;
    }

    /// <summary>
    /// Pools this controller's HUD unless it is already pooled, then follows the links to the
    /// parent and the model. The child flag stops a model from calling back down and the parent
    /// flag stops a parent from calling back up, so each side is visited once instead of recursing
    /// back and forth.
    /// </summary>
    void PoolHUD(bool child = false, bool parent = false)
    {
        if (_HUDObject != null)
        {
            if (!_HUDObject.isPooled)
            {
                NewObjectPool<HUDPoolObject>.Instance.Add(_HUDObject);
            }
            _HUDObject = null;
        }
        if (!child && parentController != null && parentController._HUDObject != null)
        {
            parentController.PoolHUD(false, true);
        }
        if (!parent && ModelController != null && ModelController._HUDObject != null)
        {
            ModelController.PoolHUD(true, false);
        }
    }

    /// <summary>
    /// Plays the projectile's own hit sound and, when a pooled effect exists for its name, places
    /// it at the projectile's world position, replaces its local height with that of the
    /// projectile's parent, and aligns it with the projectile's direction.
    /// </summary>
    void _PlayHitEffect(InterActiveInfo info)
    {
        if (!string.IsNullOrEmpty(info.m_sHitSound))
        {
            GameSoundManager.Instance.PlaySoundSE(info.m_sHitSound);
        }
        //打击特效
        GameSFX fx = string.IsNullOrEmpty(info.m_sHitSFXName) ? null : SFXPools.Instance.GetPoolSFX(info.m_sHitSFXName, true);

        if (fx != null)
        {
            fx.transform.position = info.m_FlyItemTransform.position;
            fx.transform.localPosition = new Vector3(fx.transform.localPosition.x, info.m_FlyItemTransform.parent.localPosition.y, fx.transform.localPosition.z);
            fx.transform.forward = info.m_FlyItemTransform.forward;
        }
    }

    public override void UpdateComponents()
    {
    }

    #region Init
    /// <summary>
    /// Sets up the placed object and builds its model copy. The ModelController steps below need
    /// the copy's prefab to carry a DObjectController; when it does not, the method logs an error
    /// and returns with no HUD or sounds bound.
    /// </summary>
    public void Init(CharMaker.CharCreateData data, string dobjType)
    {
        CanInterAct = false;
        // Interaction stays off until SetRoomObjectData switches it on.
        gameObject.layer = LayerMask.NameToLayer("DestroyObject");

        pathPos = initPos = base.transform.position;
        initRotation = base.transform.localRotation;
        DObjectType = dobjType;
        _UnityTransform = base.transform;
        DecodeType();
        // The model asset is looked up by this object's name without the instantiation suffix: an
        // object named "Crate(Clone)" loads "Model/Dobject/Crate".
        string modelName = "Model/Dobject/" + this.name;
        if (modelName.Contains("(Clone)"))
        {
            modelName = modelName.Remove(modelName.LastIndexOf("(Clone)"));
        }
        Model = Instantiate(Scene3D.Scene3DInstance.loader.GetAsset(modelName)) as GameObject;
        // The name is taken from the placed object's parent, so the placed object must have one.
        Model.name = base.transform.parent.name + "_Copy";
        // In a battle the copy waits under DObjectCollecter, otherwise under InactivatedObjects;
        // ActiveClone later checks for DObjectCollecter before it swaps.
        if (TELRIRELMainController.Instance != null)
        {
            Model.transform.parent = TELRIRELMainController.Instance.DObjectCollecter.transform;
        }
        else if (Scene3D.Scene3DInstance != null)
        {
            Model.transform.parent = Scene3D.Scene3DInstance.InactivatedObjects.transform;
        }
        Model.transform.rotation = base.transform.rotation;
        Model.layer = LayerMask.NameToLayer("DeathCollide");
        Model.GetComponentsInChildren<MeshRenderer>(true, modelMeshes);
        for (int i = 0, imax = modelMeshes.Count; i < imax; i++)
        {
            MeshRenderer mr = modelMeshes[i];
            mr.castShadows = false;
            mr.receiveShadows = false;
            mr.useLightProbes = Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory);
        }
        // Child colliders are disabled and child rigidbodies frozen as kinematic without gravity,
        // leaving only the root's; _Explode re-enables the colliders and _ExplodeFragment frees
        // each fragment body.
        Model.GetComponentsInChildren<Collider>(true, modelColliders);
        for (int i = 0, imax = modelColliders.Count; i < imax; i++)
        {
            Collider collider = modelColliders[i];
            if (collider.gameObject != Model)
            {
                collider.enabled = false;
            }
        }

        Model.GetComponentsInChildren<Rigidbody>(true, modelRigidbody);
        for (int i = 0, imax = modelRigidbody.Count; i < imax; i++)
        {
            Rigidbody rigidbody = modelRigidbody[i];
            if (rigidbody.gameObject != Model)
            {
                rigidbody.useGravity = false;
                rigidbody.isKinematic = true;
            }
        }
        ModelController = Model.GetComponent<DObjectController>();
        if (ModelController != null)
        {
            ModelController._UnityTransform = ModelController.transform;
            ModelController.initPos = initPos;
            ModelController.initRotation = initRotation;
            ModelController.isDynamicModel = true;
            ModelController.parentController = this;
            // A shape is created only when the model prefab has none. Box objects build it from
            // this object's box collider when present; other kinds build it from this controller
            // and add a rectangle sized ColliderRadius on both sides, rotated by the object's yaw.
            if (ModelController.shape == null)
            {
                ModelController.shape = Model.AddComponent<CollisionShape>();
                if (defaultShapeType == ShapeTypes.Box)
                {
                    if (boxCollider != null)
                    {
                        ModelController.shape.Init(boxCollider, GameObjectType.DObject);
                    }
                    else
                    {
                        ModelController.shape.Init(this, defaultShapeType, GameObjectType.DObject);
                    }
                }
                else
                {
                    ModelController.shape.Init(this, defaultShapeType, GameObjectType.DObject);
                    ModelController.shape.CreateRectangle(UnityTransform.position, ColliderRadius, ColliderRadius, UnityTransform.eulerAngles.y);
                }
                ModelController.shape.SetController(ModelController);
            }
            // HP is created on the model, which is also where the placed object reads it through
            // CharAttr.
            ModelController.CharAttr.Init(data, this);//Create Proper HP
            // The model's shape is registered with the grid system, oriented to the current zone
            // and sets blocks on its edge grids; the grids it covers become initAllGridsInDobj, or
            // the one grid under Position when it covers none.
            ModelController.shape.InitGrids(Scene3D.Scene3DInstance.GridSystem);
            ModelController.shape.FindNormalToCurrentZone();
            ModelController.shape.SetGridEdgeBlock();
            //!!!!dynamic object control must be set in ModelController if the dynamicmodel is not active

            if (ModelController.shape.GridsInShapeCount > 0)
            {
                List<Grid> grids = ModelController.shape.GridsInShape;
                for (int i = 0, imax = grids.Count; i < imax; i++)
                {
                    initAllGridsInDobj.Add(grids[i]);
                }
            }
            else
            {
                initAllGridsInDobj.Add(Scene3D.Scene3DInstance.GridSystem.GetGrid(Position));
            }
            ModelController.initAllGridsInDobj = initAllGridsInDobj;
            // Friends are searched only after the shape has its grids, since the search walks
            // them.
            _InitFriendObj();
            if (TELRIRELMainController.Instance != null)
            {
                // Each object gets its own disabled TreasureManager, owned by the model and filled
                // only when _MakeTreasure runs on explosion.
                GameObject obj = new GameObject("TreasureManager");
                obj.transform.parent = TELRIRELMainController.Instance.TreasureManagerCollecter.transform;
                obj.transform.position = Vector3.zero;
                obj.transform.forward = Vector3.forward;
                ModelController.m_Treasure = CharMaker.InitTreasure(obj);
                ModelController.m_Treasure.enabled = false;
            }
            ModelController.modelColliders = modelColliders;
            ModelController.modelMeshes = modelMeshes;
            ModelController.modelRigidbody = modelRigidbody;
            //Explode
            int count = ModelController._UnityTransform.childCount;
            // Fragments are queued from the model's children now, so DoExplode does not need to
            // rebuild them.
            ModelController.m_qTrans = new Queue<Transform>(count);
            for (int i = 0; i < count; i++)
            {
                ModelController.m_qTrans.Enqueue(ModelController._UnityTransform.GetChild(i));
            }
        }
        else
        {
            DebugFight.LogError("Init DObject :" + this.name + " Error!");
            return;
        }
        HUDGameUI.BindHUD(this, ref _HUDObject, Camp == CampType.PcCamp
            ? HUDHPBarSprite.BarColor.IFF_Ally : HUDHPBarSprite.BarColor.IFF_Enemy);
        //special dObject
        if (TELRIRELMainController.Instance != null && Scene3D.Scene3DInstance.GameMode(Game.BattleType.Festival)
            && BattleInfo.getStageID(TELRIRELMainController.Instance.LevelID) == 9002)
        {
            // Festival stage 9002 also gets the extra object-type bar, which shows the object's
            // max HP.
            Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type.DOBJECT);
            Update_ARAM_Type_MaxHp();
        }
        //模型声音添加
        this.ModelName = this.gameObject.name;
        // The object is renamed without the instantiation suffix, and that name is the key into
        // the sound table for both sound lists.
        if (ModelName.Contains("(Clone)"))
        {
            ModelName = ModelName.Remove(ModelName.LastIndexOf("(Clone)"));
        }
        this.gameObject.name = this.ModelName;
        DeadSound = new RandomString(CommonData.Instance.mDObjectSoundTable.GetValueList<string>(ModelName, "DeadSound"));
        HitSound = new RandomString(CommonData.Instance.mDObjectSoundTable.GetValueList<string>(ModelName, "HitSound"));
        
    }

    public void Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type type=HUDHPBarSprite.ARAM_Bar_Type.DOBJECT)
    {
        if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
        {
            HUDObject.HUDHPBarPosControl.Add_ARAM_Type_Bar(type);
            // Object-type bars are moved one unit below the default bar position.
            if(type == HUDHPBarSprite.ARAM_Bar_Type.DOBJECT)
            {
                var trans = HUDObject.HUDHPBarPosControl.transform;
                trans.localPosition = new Vector3(0,-1,0);
            }
        }
    }
    public void Update_ARAM_Type_MaxHp()
    {
        if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
        {
            HUDObject.HUDHPBarPosControl.Update_ARAM_Type_MaxHp(CharAttr.MaxHP);
        }
    }
    public void Remove_ARAM_Type_Bar()
    {
        if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
        {
            HUDObject.HUDHPBarPosControl.Remove_ARAM_Type_Bar();
        }
    }
    #region Function Interface

    public void ToggleInterAct(bool yes)
    {
        // Only sets the flag; removal from the manager and from collision is done by the callers.
        CanInterAct = yes;
    }

    public void DoExplode(InterActiveInfo info)
    {
        // Only a controller with a parent, that is the model, explodes. The fragment queue is
        // rebuilt from the current children when missing, and the coroutine runs on this
        // controller, so it stops if this object is destroyed or deactivated.
        if (parentController == null)
        {
            return;
        }
        if (m_qTrans == null)
        {
            int count = _UnityTransform.childCount;
            m_qTrans = new Queue<Transform>(count);

            for (int i = 0; i < count; i++)
            {
                m_qTrans.Enqueue(_UnityTransform.GetChild(i));
            }
        }

        StartCoroutine(_ExplodeFragment(m_qTrans, info));
    }
    /// <summary>
    /// Top-level objects that share at least one grid with this one; links are made in both
    /// directions and hold no duplicates.
    /// </summary>
    public List<DObjectController> friends = new List<DObjectController>();

    /// <summary>
    /// initalize all the friends in current deathzone, 
    /// when all the friends destroyed, reveal it's child
    /// </summary>
    void _InitFriendObj()
    {
        // The shape is the model's, so grids and neighbours are read from the model side, while
        // friends are always recorded as top-level placed objects. Only neighbours that are
        // already interactable at this point are linked.
        CollisionShape currentShape = Shape;
        List<Grid> currentGrids = currentShape.GridsInShape;
        DObjectController friend = this;
        if (parentController != null)
        {
            friend = parentController;
        }
        for (int i = 0, imax = currentGrids.Count; i < imax; i++)
        {
            List<CollisionShape> shapes = currentGrids[i].m_Shapes;
            for (int j = 0, jmax = shapes.Count; j < jmax; j++)
            {
                CollisionShape sp = shapes[j];
                if (sp == currentShape)
                {
                    continue;
                }
                if (sp.gameObjectType != GameObjectType.DObject && sp.gameObjectType != GameObjectType.DObjectNoCollision)
                {
                    continue;
                }
                // A neighbour's shape controller may be a model, so its parent is taken when there
                // is one.
                DObjectController other = sp.m_Ctrl as DObjectController;
                if (other.parentController != null)
                {
                    other = other.parentController;
                }
                if (other != null && other.CanInterAct)
                {
                    AddOther(other);
                    other.AddOther(friend);
                }
            }
        }
    }

    void AddOther(DObjectController other)
    {
        // Linear duplicate check by reference, so adding the same object twice keeps one entry.
        for (int i = 0; i < friends.Count; i++)
        {
            if (friends[i] == other)
            {
                return;
            }
        }
        friends.Add(other);
    }

    void _CheckAllFriendObj()
    {
        for (int i = 0; i < friends.Count; i++)
        {
            // Destroyed friends compare equal to null in Unity and are skipped, as are friends
            // that have stopped interacting, including the one that just died.
            if (friends[i] != null && friends[i].CanInterAct)
            {
                friends[i].ActiveClone();
            }
        }
    }
    public void _Explode(InterActiveInfo info)
    {
        // Runs on the model. When the placed object is still in the scene because ActiveClone has
        // not run, the model takes its parent and pose at unit scale; then fragments start, the
        // placed object is parked under InactivatedObjects, and effects, statistics and drops
        // follow.
        if (parentController._UnityTransform.parent != Scene3D.Scene3DInstance.InactivatedObjects.transform)
        {
            _UnityTransform.parent = parentController._UnityTransform.parent;
            _UnityTransform.position = parentController._UnityTransform.position;
            _UnityTransform.rotation = parentController._UnityTransform.rotation;
            _UnityTransform.localScale = Vector3.one;
        }
        // Restores the child colliders that Init disabled, so fragments can collide once released.
        for (int i = 0, imax = modelColliders.Count; i < imax; i++)
        {
            if (modelColliders[i].gameObject != gameObject)
            {
                modelColliders[i].enabled = true;
            }
        }
        if (VesselIndexs.Count > 0) 
        {
            ParticleSystem[] psystems =
                gameObject.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem psystem in psystems)
            {
                psystem.gameObject.SetActive(false);
            }
        }
        DoExplode(info);
        if (parentController._UnityTransform.parent != Scene3D.Scene3DInstance.InactivatedObjects.transform)
        {
            parentController._UnityTransform.parent = Scene3D.Scene3DInstance.InactivatedObjects.transform;
        }
        if (!string.IsNullOrEmpty(SFXFileName))
        {
            GameSFX fx = SFXPools.Instance.GetPoolSFX(SFXFileName, true);
            if (fx != null)
            {
                // The effect goes to this controller's transform, or to the linked controller's
                // when this one is inactive.
                Transform trans = UnityTransform;
                if (!trans.gameObject.activeSelf)
                {
                    if (parentController != null)
                    {
                        trans = parentController.UnityTransform;
                    }
                    else if (ModelController != null)
                    {
                        trans = ModelController.UnityTransform;
                    }
                }
                fx.transform.position = trans.position;
                fx.transform.forward = trans.forward;
            }
        }
        string deadsound = DeadSound.Get();
        if (!string.IsNullOrEmpty(deadsound))
        {
            GameSoundManager.Instance.PlaySoundSE(deadsound);
        }
        //Achivement Data
        if (TELRIRELMainController.Instance != null)
        {
            TELRIRELMainController.Instance.FightState.DestroyedDObjectCount++;
            TELRIRELMainController.Instance.FightState.CurrRoomDestroyedDObjectCount++;
            for (int i = 0, imax = VesselIndexs.Count; i < imax; i++)
            {
                // Each vessel index lowers the room's remaining count for that vessel by one, so
                // every index must be a valid position in CurrRoomTotalVesselCount.
                TELRIRELMainController.Instance.DropDataManager.CurrRoomTotalVesselCount[VesselIndexs[i]]--;
            }

            // Treasure drops are skipped in the PVP and ARAM modes and on Festival stage 9002.
            if(!Scene3D.Scene3DInstance.GameMode(
                Game.BattleType.PVP,
                Game.BattleType.PVP2,
                Game.BattleType.PVP3,
                Game.BattleType.PVP4,
                Game.BattleType.ARAM,
                Game.BattleType.ARAMStory) &&
                !(Scene3D.Scene3DInstance.GameMode(Game.BattleType.Festival)
                    && BattleInfo.getStageID(TELRIRELMainController.Instance.LevelID) == 9002
                ))
            {
                _MakeTreasure();
            }
        }
        // roomData is set only through SetRoomObjectData, so that call must have run before the
        // object explodes.
        roomData.isOpened = true;
        if (parentController._UnityTransform.parent != Scene3D.Scene3DInstance.InactivatedObjects.transform)
        {
            parentController.gameObject.collider.enabled = false;
        }
    }
    public bool IsExploding
    {
        get 
        {
            // True while this controller, its parent or its model has a fragment coroutine
            // running.
            bool ret = false;
            if (parentController != null)
            {
                ret |= parentController.isExploding;
            }
            if (ModelController != null)
            {
                ret |= ModelController.isExploding;
            }
            ret |= isExploding;
            return ret;
        }
    }
    IEnumerator _ExplodeFragment(Queue<Transform> qTrans, InterActiveInfo info)
    {
        // After the delay, fragments are launched one per frame so the work is spread out. Null
        // entries and children without a rigidbody still use up a frame; children without a
        // rigidbody only move to the DestroyObject layer and are parked after 4.5 seconds.
        this.isExploding = true;

        //延时爆炸
        if (Scene3D.Scene3DInstance.GameMode(
            Game.BattleType.ARAMStory,
            Game.BattleType.ARAM,
            Game.BattleType.Festival))
        {
            //ARAM剧情模式时,DObject爆炸显示延时没有意义,而且需要保证monster不被遮挡
            float timer = DelayExplode + Time.time;
            // In these modes the delay runs on Time.time; elsewhere it runs on
            // PauseController.Instance.CtrlTime.
            while (timer > Time.time)
            {
                yield return null;
            }
        }
        else
        {
            float timer = DelayExplode + PauseController.Instance.CtrlTime;
            while (timer > PauseController.Instance.CtrlTime)
            {
                yield return null;
            }
        }

        while (qTrans.Count > 0)
        {

            Transform pTran = qTrans.Dequeue();

            if (pTran == null)
            {//Null transform
                yield return null;
                continue;
            }
            if (pTran.rigidbody == null)
            {//not the item to destroy
                pTran.gameObject.layer = LayerMask.NameToLayer("DestroyObject");
                DestroyWhenChangeRoom(pTran, 4.5f);
                yield return null;
                continue;
            }
            // The heavy ranges are written onto the fields, so they stay for any later explosion
            // of this controller.
            if (IsHeavyStone)
            {
                m_minForwardF = 40000;
                m_maxForwardF = 66000;
                m_minUpF = 21600;
                m_maxUpF = 41800;
            }

            pTran.rigidbody.isKinematic = false; 
            pTran.rigidbody.useGravity = true;
            
            
            if (IsHeavyStone)
            {
                pTran.rigidbody.mass = mass_heavy;
            }
            if (IsHeavyStone)
            {
                pTran.rigidbody.drag = drag_heavy;
            }
            if (IsHeavyStone)
            {
                pTran.rigidbody.angularDrag = angularDrag_heavy;
            }
            var mesh = pTran.gameObject.GetComponent<MeshRenderer>();
            if (mesh != null)
            {
                mesh.castShadows = false;
                mesh.receiveShadows = false;
                mesh.useLightProbes = Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory);
            }
            pTran.gameObject.layer = LayerMask.NameToLayer("DeathCollide");

            // The horizontal parts are the hit direction's x and z scaled by separate random
            // factors, and the vertical part is random: a normal fragment hit along (1,0,0) gets x
            // in -20..80, z 0 and up 10..180.
            Vector3 vForward = info.m_vForward;
            vForward = new Vector3(vForward.x * UnityEngine.Random.Range(m_minForwardF, m_maxForwardF), 0, vForward.z * UnityEngine.Random.Range(m_minForwardF, m_maxForwardF));
            Vector3 force = Vector3.up * UnityEngine.Random.Range(m_minUpF, m_maxUpF) + vForward;

            // The force is applied at a random x and z within the fragment's collider bounds, with
            // y set to 0, which gives the fragments spin.
            Vector3 vForcePos = GetRandomPosInBounds(pTran.rigidbody.collider.bounds);
            
            // Heavy forces are scaled down here: an up force of 21600..41800 becomes 21.6..41.8,
            // and forward becomes 40..66 per unit of direction.
            if (IsHeavyStone)
            {
                force *= 0.001f;
            }

            pTran.rigidbody.AddForceAtPosition(force, vForcePos, ForceMode.Acceleration);

            // While two or more fragments remain, each fragment is parked on its own; for the last
            // two the model root is parked instead. With three children, the first is parked
            // alone, and the second and third each schedule the root.
            if (qTrans.Count > 1)
            {
                DestroyWhenChangeRoom(pTran, 4.5f);
            }
            else
            {
                DestroyWhenChangeRoom(pTran.parent, 4.5f);
            }
            yield return null;
        }
        this.isExploding = false;
        if (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.IsTutorial)
        {
            // monsterID identifies the object to the tutorial system.
            TELRIRELMainController.Instance.TutorialState.TriggerTutorials(FTutorialTable.ETiming.DestroyDObject, monsterID, () => { });
        }
    }
    void DestroyWhenChangeRoom(Transform trans,float time)
    {
        StartCoroutine(_SDestroyWhenChangeRoom(trans, time));
    }

    IEnumerator _SDestroyWhenChangeRoom(Transform trans,float time)
    {
        // After the given seconds of scaled game time the transform is moved under
        // InactivatedObjects; the object itself is not destroyed.
        yield return new WaitForSeconds(time);
        trans.parent = Scene3D.Scene3DInstance.InactivatedObjects.transform;

    }
    Vector3 GetRandomPosInBounds(Bounds b)
    {
        // Picks a uniform point over the x and z span of the bounds; y is always 0.
        return new Vector3(
         UnityEngine.Random.Range(b.center.x - b.extents.x, b.center.x + b.extents.x),
         0,
         UnityEngine.Random.Range(b.center.z - b.extents.z, b.center.z + b.extents.z));
    }
    
    void DoItNextFrame(System.Action action)
    {
        // Runs the action one frame later, using this controller's coroutines.
        StartCoroutine(_DoItNextFrame(action));
    }

    IEnumerator _DoItNextFrame(System.Action action)
    {
        yield return null;
        action();
    }

    void _MakeTreasure()
    {
        // Places the model's TreasureManager at the object, refills its drop list (noting whether
        // the object has vessels) and enables it as a normal PcCamp treasure. m_Treasure is
        // created in Init only when the main controller exists.
        if (TELRIRELMainController.Instance == null)
        {
            return;
        }
        m_Treasure.transform.position = Position;
        m_Treasure.transform.forward = Face;
        m_Treasure.transform.localScale = transform.localScale;
        m_Treasure.dropInfos.Clear();
        TELRIRELMainController.Instance.DropDataManager.GetDropsInfoByObject(this, VesselIndexs.Count > 0, ref m_Treasure.dropInfos);
        m_Treasure.Init(false, false, CampType.PcCamp, TreasureManager.TreasureManagerType.NORMAL);
        m_Treasure.enabled = true;
    }
    #endregion Function Interface 
    /// <summary>
    /// Set on both sides by ActiveClone when the model takes over from the placed object; until
    /// then the model forwards position, transform, size and targeting to its parent.
    /// </summary>
    public bool IsDynamicModelActive = false;
    bool firstTimeAllGridZoneCheck = true;
    /// <summary>
    /// True when at least one grid of this controller's own shape is in the current zone; the first
    /// read after GravityCheck is always true, so the body gets one frame before it is tested.
    /// </summary>
    bool AllGridInCurrentZone
    {
        get
        {
            if(firstTimeAllGridZoneCheck)
            {
                firstTimeAllGridZoneCheck = false;
                return true;
            }

            List<Grid> grids = shape.GridsInShape;
            for (int i = 0; i < grids.Count; i++)
            {
                if (grids[i].IsCurrentZone)
                {
                    return true;
                }
            }
            return false;
        }
    }

    void ActiveClone()
    {
        // Hands over to the model when a neighbouring object dies, but only for a placed object
        // that can still interact and has not been handed over yet. The HUD and flags switch at
        // once. The swap itself waits one frame and is dropped if the object stopped interacting,
        // was already parked, or its model has left DObjectCollecter, as happens once it has
        // exploded. One frame after the swap the model starts falling under physics.
        if (isDynamicModel || IsDynamicModelActive || !CanInterAct)
        {
            return;
        }
        ModelController.SetDataToClone(_HUDObject);//set hudobject from static model to dynamic model
        ModelController.IsDynamicModelActive = true;
        IsDynamicModelActive = true;
        System.Action action = 
            delegate() 
        {
            if (!CanInterAct || _UnityTransform.parent == Scene3D.Scene3DInstance.InactivatedObjects.transform
                || (TELRIRELMainController.Instance != null
                    && ModelController._UnityTransform.parent != TELRIRELMainController.Instance.DObjectCollecter.transform))
            { 
                return; 
            }
            // The shared shape is now owned by the model's transform, and the model takes the
            // placed object's parent and local pose before the placed object is parked.
            ModelController.Shape.Owner = Model.transform;
            ModelController._UnityTransform.parent = _UnityTransform.parent;
            ModelController._UnityTransform.localPosition = _UnityTransform.localPosition;
            ModelController._UnityTransform.localRotation = _UnityTransform.localRotation;
            ModelController._UnityTransform.localScale = _UnityTransform.localScale;
            _UnityTransform.parent = Scene3D.Scene3DInstance.InactivatedObjects.transform;
            ModelController.DoItNextFrame(ModelController.SetRigidbody);
        };
        DoItNextFrame(action);
    }


    Rigidbody _rigidbody;
    public void SetRigidbody()
    {
        // Gives the model a non-kinematic rigidbody with gravity, adding one when the prefab has
        // none, and starts the settle checks that LateUpdate runs.
        _rigidbody = gameObject.GetComponent<Rigidbody>();
        if (_rigidbody == null)
        {
            _rigidbody = gameObject.AddComponent<Rigidbody>();
        }
        if (_rigidbody != null)
        {
            _rigidbody.isKinematic = false;
            _rigidbody.useGravity = true;
        }
        lastVelocity = Vector3.zero;

        GravityCheck();
    }

    /// <summary>
    /// Starting velocity kept by VelocityCheck; zero means its first-call clamping has not happened
    /// yet.
    /// </summary>
    Vector3 lastVelocity = Vector3.zero;
    /// <summary>
    /// Set once the settling model has been taken out of collision, so MovedCheck is no longer
    /// tested.
    /// </summary>
    bool dynamicRemove = false;
    bool gravityCheck = false;
    float gravityCheckTime = 0;
    void GravityCheck()
    {
        // Arms LateUpdate's settle loop, gives the zone check its free first frame, and records
        // the start time that FlyingCheck measures its 5-second limit from.
        gravityCheck = true;
        firstTimeAllGridZoneCheck = true;
        gravityCheckTime = PauseController.Instance.CtrlTime;
        VelocityCheck();
    }
    void VelocityCheck()
    {
        // The first call after SetRigidbody, while lastVelocity is still zero, tames the starting
        // velocity: above a speed of 0.5 the horizontal part is dropped, and upward speed is
        // capped at 0.25, so (3,1,0) becomes (0,0.25,0). A zero velocity leaves lastVelocity zero,
        // so this repeats until the body moves. Any call with a speed above 10 zeroes the velocity
        // and snaps the object back to its start pose; the squared speed is measured before the
        // first-call changes.
        if (_rigidbody == null)
        {
            return;
        }
        Vector3 vel = _rigidbody.velocity;
        float velSqrtMag = vel.sqrMagnitude;
        if (lastVelocity == Vector3.zero)
        {
            if(velSqrtMag > 0.25f)
            {
                vel.x = 0f;//xz的静止速度可能较大,至于y速度因为物体碰撞的原因可能是向上的,但数值不会很大
                vel.z = 0f;
            }
            if(vel.y > 0.25f)
            {
                vel.y = 0.25f;
            }
            lastVelocity = vel;
        }
        if (velSqrtMag > 100)
        {
            vel = Vector3.zero;
            _UnityTransform.position = initPos;
            _UnityTransform.localRotation = initRotation;
        }
        _rigidbody.velocity = vel;

    }
    void RemoveFromCollision()
    {
        // Once moved, the object stays in the grid shapes as DObjectNoCollision, which friend
        // searches still see and FlyingCheck ignores.
        dynamicRemove = true;
        Shape.gameObjectType = GameObjectType.DObjectNoCollision;
        Scene3D.Scene3DInstance.GridSystem.DynamicScanListUpdate(Shape);
    }
    bool MovedCheck()
    {
        // True once the object is more than 0.1 units from initPos, measured as a squared 2D
        // distance against 0.01.
        if (MathFormula.SqrMagnitude2D(_UnityTransform.position, initPos) > 0.01f)
        {
            return true;
        }
        return false;
    }
    void LateUpdate()
    {
        // The settle loop runs only on an activated model after SetRigidbody and only while it can
        // interact; every interactable controller with a HUD also moves its bar each frame.
        if (!CanInterAct)
        {
            return;
        }
        if (isDynamicModel && gravityCheck)
        {
            VelocityCheck();
            // The room data follows the model each frame while it settles.
            roomData.UpdateLocalTransform(_UnityTransform);
            //moveoffset check
            //(是否启用)的话要考虑很多问题;移动距
            //坐标通过创建关卡时是按照地形net的格子取的,因
            //为DObject大小不一(1,2,3)所以这样写是不完美的;
            //为了保证不被卡在边界上,所以要做当前格移动判定
            //并且根据当前格重算碰撞格的边界限制,这样还会
            //出现要卡的情况,只有当物体移动到没有边界限制
            //的格时,边界上的格原来是有限制的；这个情况不
            //考虑了,让DObject保持不被卡在边界上是为了保证
            //玩家角色在跑动的时候不会出问题.
            //检测是否移动
            if (!dynamicRemove && MovedCheck())
            {
                RemoveFromCollision();

                Shape.InitGrids(Scene3D.Scene3DInstance.GridSystem);
                Shape.FindNormalToCurrentZone();
            }

            // While a grid is in the current zone, physics stops as soon as FlyingCheck reports
            // the body resting; otherwise the object is put back at initPos and its grids are
            // recomputed, on every frame in which no grid is in the current zone.
            if (AllGridInCurrentZone)
            {
                if (!FlyingCheck())
                {
                    gravityCheck = false;
                    _rigidbody.isKinematic = true;
                    _rigidbody.useGravity = false;
                }
            }
            else
            {
                //it can cause problem when too much are pile up together
                _UnityTransform.position = initPos;
                Shape.InitGrids(Scene3D.Scene3DInstance.GridSystem);
                Shape.FindNormalToCurrentZone();
            }
        }
        if (HUDObject != null)
        {
            HUDObject.UpdateHPBarPosition();
        }
    }

    bool FlyingCheck()
    {
        // Returns whether the body should keep simulating. No grid under it gives true. A nearly
        // stopped body more than 5 seconds of CtrlTime into the check and at exactly its starting
        // height gives false; a stopped body above another colliding object in its grid, and every
        // other case, gives true. A moving body below a height of -30 has its physics switched off
        // here directly.
        Grid currentGrid = Scene3D.Scene3DInstance.GridSystem.GetGrid(_UnityTransform.position);
        if (currentGrid == null)
        {
            return true;
        }
        if (_rigidbody.velocity.magnitude < 0.01f)
        {

            if (PauseController.Instance.CtrlTime - gravityCheckTime > 5f)
            {
                //撞上山时高度不变
                if (_UnityTransform.position.y == initPos.y)
                {
                    return false;
                }
                
            }

            //when stop ,check if still flying
            //check if this grid has DObject whose overlapped position is lower than mine
            CollisionShape current = Shape;
            for (int i = 0, imax = currentGrid.m_Shapes.Count; i < imax; i++)
            {
                CollisionShape neighbor = currentGrid.m_Shapes[i];
                if (neighbor.gameObjectType != GameObjectType.DObject)
                {
                    continue;
                }
                if (neighbor == current)
                {
                    continue;
                }
                if (neighbor.m_Ctrl.UnityTransform.position.y < _UnityTransform.position.y)
                {
                    return true;
                }
            }
        }
        else
        {
            //check for too light objects, they may go to a very far place
            if (_UnityTransform.position.y < -30)
            {
                gravityCheck = false;
                _rigidbody.isKinematic = true;
                _rigidbody.useGravity = false;
            }
        }
        return true;
    }
    public override Grid GetPathFindRandomGrid(Grid from)
    {
        // Both pathfinding queries use the grids of the shared shape, which on the placed object
        // is the model's.
        return _GetPathFindRandomGrid(from, Shape.GridsInShape);
    }
    public override Grid GetPathFindNearsetGrid(Grid from)
    {
        return _GetPathFindNearsetGrid(from, Shape.GridsInShape, Shape.GridsOutShape);
    }

    private Vector3 pathFindPosition(IController CurrentCtrl)
    {
        // Aims at the shape vertex nearest to the actor (the main PC when none is given) by
        // squared 2D distance, skipping vertices that are off the grid or outside the current
        // zone: for an actor at the origin, vertex (2,0,0) beats (5,0,0). The result is stored in
        // pathPos. With no usable vertex it is this controller's own transform position, while the
        // early returns use UnityTransform, which for an inactive model is the parent's.
        if (CurrentCtrl == null)
        {
            CurrentCtrl = Scene3D.Scene3DInstance.MainPCCtrl;
        }
        if (CurrentCtrl == null)
        {
            return UnityTransform.position;
        }
        if (Shape.VerticesInShapeCount == 0)
        {
            return UnityTransform.position;
        }

        float sqrdist = float.PositiveInfinity;
        int index = -1;
        Vector3 currpos = CurrentCtrl.Position;
        List<Vector3> vertices = Shape.VerticesInShape;
        Vector3 vcurr = Vector3.zero;
        GridSystem gridSystem = Scene3D.Scene3DInstance.GridSystem;
        for (int i= 0, imax = vertices.Count; i<imax;++i)
        {
            Vector3 vert = vertices[i];
            Grid grid = gridSystem.GetGrid(vert);
            if (grid == null || !grid.IsCurrentZone)
            {
                continue;
            }
            float d = MathFormula.SqrMagnitude2D(currpos, vert);
            if (d < sqrdist)
            {
                index = i;
                sqrdist = d;
                vcurr = vert;
            }
        }
        if (index != -1)
        {
            pathPos = vcurr;//get nearset
        }
        else
        {
            pathPos = _UnityTransform.position;
        }
        return pathPos;
    }
    #endregion Init
}
