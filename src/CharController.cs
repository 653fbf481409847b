/*
 * Runs the shared fighting-character logic on a Unity game object. It lazily fetches the sibling
 * CharacterAttribute, CharAnimation and Influence components and wraps a MovableCharacter for grid
 * movement. From HP, debuff limits and animation flags it builds the Can and Is queries for
 * attack, skill, dodge and emotes. Init must run AddComponents, GetRef, _Init and then ResetData,
 * because GetRef wires the animation event callbacks and caches the colliders that the later steps
 * read. InterAct is the single entry point for hits and heals, covering shields, resist, HP, guts
 * and revival buffs, damage numbers and death. The class also builds rim-light materials cached
 * per model in a static dictionary, and drives HUD bars, camera and object shakes, and the swap-in
 * and swap-out coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FighterID = System.Int32;
using EnemyID = System.Int32;
using BossPhaseValue = System.Single;
using System.Linq;

[RequireComponent(typeof(CharacterAttribute))]
[RequireComponent(typeof(CharAnimation))]
public abstract class CharController : IController
{
    public const float DodgeCDTime = 2f;

    private CampType _Camp;

    /// <summary>
    /// Created by AddComponents and fetched again in GetRef; while it is null, ShapeType reports
    /// Circle and _Init skips the shape setup.
    /// </summary>
    private CollisionShape shape;		//共用碰撞形狀資訊(LifeManager)

    /// <summary>
    /// Static cache keyed by model name plus rim colour type, for example "modelA_Rim_2". Each
    /// value lists the lifetime material names already cloned for that key, so the rim materials
    /// are built once per model and colour and are shared by every instance. It is emptied only by
    /// ClearStaticManagedData.
    /// </summary>
    private static Dictionary<string, List<string>> RimMaterial = new Dictionary<string, List<string>>();

    /// <summary>
    /// Created by ResetData when null. The grid, UpdateMove, UpdateHit and UpdateGrid members use
    /// it without a null check, so they assume ResetData has already run.
    /// </summary>
    public MovableCharacter movable;

    protected ShakeGameObject m_ShakeObject;

    public bool resetHUDSpecialCase;
    public bool ShowAtkRange;
    /// <summary>
    /// Cleared back to 0 by _OnMotionEnd each time any animation ends.
    /// </summary>
    public float APControlMoveDistance;

    /// <summary>
    /// Holds the character's renderers and lifetime material sets. GetRef fills it, and rim,
    /// outline and visibility changes all go through it.
    /// </summary>
    public Renderable renderable = new Renderable();
    public bool canUpdateHeight = true;
    public bool cutscene;

    /// <summary>
    /// Ignores the requested source grid and returns the character's own grid, so random path
    /// targets resolve to where it currently stands.
    /// </summary>
    public override Grid GetPathFindRandomGrid(Grid from)
    {
        return grid;
    }

    /// <summary>
    /// Hands back the current grid while it is empty. Otherwise it asks the scene grid system for
    /// the grid closest to the character's position within the zone of from.
    /// </summary>
    public override Grid GetPathFindNearsetGrid(Grid from)
    {
        if (movable.currGrid.IsEmpty)
            return movable.currGrid;
 
        return Scene3D.Scene3DInstance.GridSystem.GetClosestGridInZone(movable.GetCurrPos, from.zone);
    }

    public abstract int GetAttackLoop { get; }
    /// <summary>
    /// Writes HP through the attribute component and then refreshes the HUD bar. Every HP change in
    /// this class goes through here, including those in InterAct, so the bar stays in step with the
    /// attribute.
    /// </summary>
    public override void SetHP(int HP)
    {
        CharAttr.SetHP(HP);
        UpdateHUDValue();
    }

    public void UpdateHUDValue()
    {
        // A character with no bound HUD, or a HUD without an HP bar, skips the refresh quietly.
        if (HUDObject == null || HUDObject.HUDHPBarPosControl == null)
            return;

        HUDObject.HUDHPBarPosControl.UpdateValue(CharAttr.HP, CharAttr.MaxHP);
    }

#region properties

    public override CampType Camp
    {
        get { return _Camp; }
        set
        {
            _Camp = value;
        }
    }

    public override CollisionShape Shape {
        get { return shape; }
    }

    public override ShapeTypes ShapeType {
        get { 
            if (shape != null) return shape.shapeType;
            return ShapeTypes.Circle;
        }
    }

    public override Vector3 BoxSize {
        get {
            // Only a box collider has a size here; capsule colliders and CharacterControllers
            // report zero.
            if (collider is BoxCollider)
            {
                return (collider as BoxCollider).size;
            }
            return Vector3.zero;
        }
    }
    
    /// <summary>
    /// Starts as an empty array rather than null, so code that loops over it needs no null check.
    /// </summary>
    public Collider[] BOSSColliders = new Collider[0];

    public Collider ChCollider;
    public Collider APControlCollider;

    public List<Collider> SettedColliders = new List<Collider>();
    
    private bool _IsTrap;       //	增加判斷是否為無法攻擊之角色用之變數
    public bool IsTrap
    {
        get { return _IsTrap; }
        set { _IsTrap = value; }
    }
    /// <summary>
    /// Master switches checked ahead of the buff and animation gates. With ForceEnableMove off,
    /// UpdateMovement also returns at once.
    /// </summary>
    public bool ForceEnableFace = true;
    public bool ForceEnableMove = true;

    private CharacterAttribute m_pAttr;

    /// <summary>
    /// Lazily cached on first read; the RequireComponent attribute on the class makes Unity add the
    /// component alongside this one.
    /// </summary>
    public override CharacterAttribute CharAttr
    {
        get
        {
            if (m_pAttr == null)
                m_pAttr = GetComponent<CharacterAttribute>();
            return m_pAttr;
        }
    }

    #region 戰鬥相關 任人影響
    private Influence m_Influence;

    /// <summary>
    /// Unlike the other cached components, a missing Influence is added on the first read, so
    /// callers of this getter get a component without any setup of their own.
    /// </summary>
    public override Influence Influence
    {
        get {
            if (m_Influence == null)
                m_Influence = GetComponent<Influence>();
            if(m_Influence == null)
                m_Influence = gameObject.AddComponent<Influence>();
            return m_Influence;
        }
    }
    #endregion

    #region Movable Stuff
    public void SetPosition(Vector3 pos)
    {
        movable.SetPosition(pos);
    }

    public override Vector3 Position {
        get { return UnityTransform.position; }
        set { 
            // The animation's original-position anchor moves by the same delta, so any offset held
            // relative to it is kept. For example, moving by (2,0,3) shifts vOriPos by (2,0,3) as
            // well.
            Vector3 deltaPos = value - UnityTransform.position;
            UnityTransform.position = value;
            CharAnimation.vOriPos += deltaPos; 
        }
    }

    /// <summary>
    /// FindTargetPosition and TargetPosition both ignore the argument and return the movable's
    /// current position.
    /// </summary>
    public override Vector3 FindTargetPosition(IController charCtrl = null)
    {
        return movable.GetCurrPos;
    }

    public override Vector3 TargetPosition(IController charCtrl = null)
    {
        return movable.GetCurrPos;
    }

    public override Vector3 Face {
        get { return UnityTransform.forward; }
        set {
            // Flattens the new facing onto the XZ plane and normalises it; for example (3,5,4)
            // becomes (0.6,0,0.8).
            value.y = 0.0f;
            value.Normalize();

            // The rotation from the old forward to the new one is applied to the vOriPos and
            // vRefPos anchors around the character's position, so they swing with the body. After
            // a 90 degree turn, an anchor that sat 1 m ahead ends up 1 m off to the side.
            Quaternion refRot = Quaternion.FromToRotation(UnityTransform.forward, value);
            Vector3 offset;
            offset = CharAnimation.vOriPos - UnityTransform.position;
            // Rotated offset minus the original offset gives the displacement that the anchor must
            // move by.
            offset = refRot * offset - offset;
            CharAnimation.vOriPos += offset;

            offset = CharAnimation.vRefPos - UnityTransform.position;
            offset = refRot * offset - offset;
            CharAnimation.vRefPos += offset;

            // A value that flattens to zero, such as a straight-up vector, leaves the transform's
            // forward direction unchanged.
            if(value != Vector3.zero)
                UnityTransform.forward = value;
        }
    }

    /// <summary>
    /// Cached radius for CollisionRadius. Zero means it has not been computed yet, and ResetData
    /// sets it back to zero.
    /// </summary>
    private float collisionRadius = 0.0f;

    public float CollisionRadius {
        get {
            // Computed lazily by copying ColliderRadius and capping it at 0.5; a collider radius
            // of 0.8 yields 0.5, while 0.3 stays 0.3. A collider radius of zero leaves the cache
            // at zero, so the collider is read again on the next call.
            if (collisionRadius == 0.0f)
            {
                if (collisionRadius != ColliderRadius)
                    collisionRadius = ColliderRadius;

                if (collisionRadius > 0.5f)
                    collisionRadius = 0.5f;
            }
            return collisionRadius;
        }
    }

    public override float ColliderRadius {
        // Reads the radius from ChCollider as a CapsuleCollider when it is one; otherwise it
        // treats ChCollider as a CharacterController.
        get { return ChCollider as CapsuleCollider == null ? (ChCollider as CharacterController).radius : (ChCollider as CapsuleCollider).radius; }
    }

    private FlyItemArea area;
    public override float WorldBossFlyItemColliderRadius
    {
        // Uses the FlyItemArea radius when GetRef found that component, and falls back to the body
        // collider radius otherwise.
        get { return area == null ? ColliderRadius : area.radius; }
    }

    #endregion

    #region 角色對話干涉判定屬性

    private bool _CanInterAct;

    public override bool CanInterAct
    {
        get { return _CanInterAct; }
        set { _CanInterAct = value; }
    }
    #endregion
    #region (VV)死亡七關規則應用
    /// <summary>
    /// 重置角色成待機動作 並清空移動與臉部方向之向量
    /// </summary>
    public override void ResetToWait()
    {
        ResetDirectionVector();
        if (CharAnimation != null)
            CharAnimation.ResetToWait();
    }
    public override void ResetAI()
    {
        if (AI != null)
            AI.Reset();
    }
    #endregion 

    #region IK - Inverse Kinematic (反向運動學)
    public override Transform TGP
    {
        get
        {
            return CharAnimation.TGP;
        }
    }

    public Transform Hipsd
    {
        get
        {
            return CharAnimation.Hipsd;
        }
    }

    public override Transform BTGP
    {
        get
        {
            return CharAnimation.BTGP;
        }
        set
        {
            CharAnimation.BTGP = value;
        }
    }
    #endregion

    private CharAnimation m_pCharAnim;
    /// <summary>
    /// Lazily cached from the same game object on first read.
    /// </summary>
    public CharAnimation CharAnimation
    {
        get
        {
            if (m_pCharAnim == null)
                m_pCharAnim = gameObject.GetComponent<CharAnimation>();
            return m_pCharAnim;
        }
    }

    /// <summary>
    /// Assigned by derived classes; ResetAI, SetAIEnable and BlockHandle check it for null before
    /// using it.
    /// </summary>
    public iAI AI { get; protected set; }

    public string modelName = string.Empty;

    #region Status

    #region Move

    public bool IsMoving
    {
        // A nonzero direction counts as moving only while movement is enabled, so a character
        // frozen by a debuff with leftover input reports false.
        get { return EnabledMove && (movable.DirectionVector != Vector3.zero); }
    }

    public bool EnabledMove
    {
        get {
            // Both master and debuff switches must be open, and at least one animation flag must
            // allow motion; any one of EnableMove, CanPlayMove01 or CanPlayMove02 is enough.
            return ForceEnableMove &&
            BuffControlMove &&
            (CharAnimation.EnableMove ||
                CharAnimation.CanPlayMove01 ||
                CharAnimation.CanPlayMove02);
        }
    }

    public bool EnabledFace
    {
        get
        {
            return ForceEnableFace &&
                CharAnimation.EnableFace &&
                BuffControlFace;
        }
    }

    /// <summary>
    /// Each BuffControl flag is the inverse of the matching Influence debuff limit; true means no
    /// active debuff blocks that action.
    /// </summary>
    public bool BuffControlMove
    {
        get
        {
            return !Influence.GetDebuffLimit(Game.DeBuff.ELimitType.Move);
        }
    }

    public bool BuffControlDodge
    {
        get
        {
            return !Influence.GetDebuffLimit(Game.DeBuff.ELimitType.Dodge);
        }
    }

    public bool BuffControlFace
    {
        get
        {
            return !Influence.GetDebuffLimit(Game.DeBuff.ELimitType.Face);
        }
    }

    public bool BuffControlAttack
    {
        get
        {
            return !Influence.GetDebuffLimit(Game.DeBuff.ELimitType.Attack);
        }
    }

    public bool BuffControlSkill
    {
        get
        {
            return !Influence.GetDebuffLimit(Game.DeBuff.ELimitType.Skill);
        }
    }

    public bool BuffControlEmo
    {
        get
        {
            return !Influence.GetDebuffLimit(Game.DeBuff.ELimitType.Emo);
        }
    }

    /// <summary>
    /// Speed factor from active debuffs, applied as a multiplier by MoveSpeed.
    /// </summary>
    public float BuffControlMoveSpeed
    {
        get
        {
            return Influence.GetDebuffSpeed(Game.DeBuff.ESpeedType.MoveSpeed);
        }
    }

    public bool IsGutsActived
    {
        get
        {
            return Influence.IsGutsActived;
        }
    }

    public override bool IsDead
    {
        get
        {
            // HP at or below zero counts as dead only while no revival buff is active, so a
            // character waiting to revive is not treated as dead by IsDead checks.
            return CharAttr.HP <= 0 && !Influence.IsRevivalActived;
        }
    }

    public float BaseMoveSpeed
    {
        get { return CharAttr.MoveSpeed; }
    }

    public virtual float MoveSpeed
    {
        // Base speed scaled by the debuff factor; for example a base of 5 with a factor of 0.6
        // gives 3.
        get { return CharAttr.MoveSpeed * BuffControlMoveSpeed; }
    }

    public override float GetMoveSpeed()
    {
        return MoveSpeed;
    }

    public float MotionMoveSpeed
    {
        // Hold-event move speed scaled by the current animation speed; for example 2 at 1.5x
        // playback gives 3.
        get { return CharAnimation.HoldEventMoveSpeed * CharAnimation.AnimationSpeed; }
    }
    #endregion

    #region Attack
    public float AttackSpeed
    {
        get { return CharAttr.AttackSpeed; }
    }
    #endregion

    #region Skill

    /// <summary>
    /// One-based skill slot, with -1 meaning none. Skill lookups index m_Skills with CurrentSkillID
    /// - 1, and IsSkillReadyByIndex swaps this value briefly to test other slots.
    /// </summary>
    public int CurrentSkillID = -1;

    #endregion

    #region Other
    public float MoveDirection { get; private set; }

    public bool IsUsingSkill
    {
        // A skill clip that has run past its allowed using time no longer counts as a skill in
        // use.
        get { return CharAnimation.IsPlayingSkill && !CharAnimation.IsOverUsingTime; }
    }

    /// <summary>
    /// Absolute PauseController control time at which the dodge cooldown ends; both cooldown
    /// properties compare it with CtrlTime.
    /// </summary>
    protected float _fDodgeTimer = 0.0f;
    public float DodgeCDTimeLeft
    {
        get
        {
            // For example, a timer of 12.5 with a control time of 11.0 leaves 1.5 seconds. Once
            // the control time passes the timer, the result is 0 rather than negative.
            if (IsDodgeCD == true)
                return _fDodgeTimer - PauseController.Instance.CtrlTime;
            else
                return 0f;
        }
    }
    public bool IsDodgeCD
    {
        get
        {
            return _fDodgeTimer > PauseController.Instance.CtrlTime;
        }
    }
    /// <summary>
    /// Toggled only through SetEnableDodge; it is one of the gates in CanDodge.
    /// </summary>
    private bool _bEnableDodge = true;
    #endregion
    #endregion
    #region Can

    #region Emo

    public bool CanEmo
    {
        get
        {
            // Emotes, and DoRecoil through this property, need a living character with no emote
            // debuff.
            return CharAttr.HP > 0
                && BuffControlEmo;
        }
    }
    #endregion

    #region Attack

    public bool CanAttack
    {
        get
        {
            // Needs HP above zero and no attack debuff. The animation gate is bypassed when the
            // main controller exists and forces animation, because the parenthesised term is
            // (controller present and forcing) or CanPlayAttack.
            return CharAttr.HP > 0
                && (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.ForceAnimation || CharAnimation.CanPlayAttack)
                && BuffControlAttack;
        }
    }

    #endregion

    #region Skill

    public virtual bool CanUseSkill
    {
        get
        {
            // Uses the same gates as CanAttack for skills, and also needs Influence to hold the
            // skill at the zero-based index, so slot 1 checks index 0.
            return CharAttr.HP > 0
                && (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.ForceAnimation || CharAnimation.CanPlaySkill)
                && BuffControlSkill
                && Influence.HaveSkill(CurrentSkillID - 1);
        }
    }

    // PC
    public override HUDPoolObject HUDObject {
        get { return _HUDObject; }
        set { _HUDObject = value;}
    }
    #endregion

    #region Dodge
    public bool CanDodge
    {
        get
        {
            // All five gates must hold: alive, no dodge debuff, dodge enabled, cooldown expired,
            // and either forced animation or a dodge clip allowed to play.
            return CharAttr.HP > 0
                && BuffControlDodge 
                && _bEnableDodge 
                && !IsDodgeCD 
                && (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.ForceAnimation || CharAnimation.CanPlayDodge);
        }
    }

    public void SetEnableDodge(bool onoff)
    {
        _bEnableDodge = onoff;
    }
    #endregion
    #region IsEnough & Is~ = = :
    /// <summary>
    /// Compares the Arrow resource with the current skill's ArrowCost; Arrow 3 against a cost of 2
    /// passes, while 1 against 2 fails. No skill selected, an empty slot, or a slot outside 1 to 3
    /// gives false.
    /// </summary>
    public bool IsArrowEnough
    {
        get
        {
            if (CurrentSkillID == -1)
                return false;

            if (m_Influence.m_Skills[CurrentSkillID - 1] == null)
                return false;

            if (CurrentSkillID < 1)
                return false;

            if (CurrentSkillID > 3)
                return false;

            return CharAttr.Arrow >= m_Influence.m_Skills[CurrentSkillID - 1].ArrowCost;
        }
    }

    /// <summary>
    /// Returns false for no skill or an empty slot, and otherwise uses the percentage test in
    /// IsHpEnoughByIndex.
    /// </summary>
    public bool IsHpEnough
    {
        get
        {
            if (CurrentSkillID == -1)
                return false;

            if (m_Influence.m_Skills[CurrentSkillID - 1] == null)
                return false;

            return IsHpEnoughByIndex(CurrentSkillID);
        }
    }

    public bool IsSkillPointEnough
    {
        get
        {
            // A skill is affordable when MP covers it or the UC gauge is full. The MP test accepts
            // only slots 1 and 2 and the UC test only slot 3, so at most one of them can pass for
            // a given slot.
            if (CurrentSkillID != -1)
            {
                if (m_Influence.m_Skills[CurrentSkillID - 1] != null)
                {
                    if (IsMpEnoughByIndex(CurrentSkillID))
                        return true;
                    if (IsUCEnoughByIndex(CurrentSkillID))
                        return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Reports the current slot's cooldown, and false when no skill is selected or the slot is
    /// empty.
    /// </summary>
    public bool IsCurrenSkillIDCoolDowning
    {
        get
        {
            if (CurrentSkillID != -1)
            {
                if (m_Influence.m_Skills[CurrentSkillID - 1] != null)
                {
                    return m_Influence.m_Skills[CurrentSkillID - 1].IsCoolDowning;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 檢查傳入的技能是否技力足夠。
    /// </summary>
    /// <param name="skillIndex">1.2.UC技。</param>
    public bool IsArrowEnoughByIndex(int skillIndex) 
    {
        // Same test as IsArrowEnough, but for a given slot instead of CurrentSkillID.
        if (skillIndex == -1)
            return false;

        if (m_Influence.m_Skills[skillIndex - 1] == null)
            return false;
        
        if (skillIndex < 1)
            return false;

        if (skillIndex > 3)
            return false;

        return CharAttr.Arrow >= m_Influence.m_Skills[skillIndex - 1].ArrowCost;
    }

    public bool IsHpEnoughByIndex(int skillIndex)
    {
        if (m_Influence.m_Skills[skillIndex - 1] == null)
            return false;

        // HP must exceed the percentage cost taken from current HP and rounded up. HP 200 with
        // HPPercentCost 30 costs ceil(60) = 60 and passes. HP 1 with any cost above zero costs 1
        // and fails because 1 > 1 is false, and a cost of 100 always fails, so a skill's HP cost
        // cannot empty the bar.
        return CharAttr.HP > Mathf.CeilToInt((float)CharAttr.HP * (float)m_Influence.m_Skills[skillIndex - 1].HPPercentCost * 0.01f);
    }

    /// <summary>
    /// 檢查傳入的技能是否技力足夠。
    /// </summary>
    /// <param name="skillIndex">1.2.UC技。</param>
    public bool IsMpEnoughByIndex(int skillIndex)
    {
        // Only slots 1 and 2 spend MP. Ending at exactly zero is allowed, so MP 40 against an
        // MPCost of 40 passes.
        if (m_Influence.m_Skills[skillIndex - 1] != null && skillIndex > 0 && skillIndex < 3)
        {
            return CharAttr.MP - m_Influence.m_Skills[skillIndex - 1].MPCost >= 0;
        }
        return false;
    }

    /// <summary>
    /// 檢查傳入的技能是否技力足夠。
    /// </summary>
    /// <param name="skillIndex">1.2.UC技。</param>
    public bool IsUCEnoughByIndex(int skillIndex)
    {
        // Slot 3 is the UC skill and needs the gauge exactly full; UC 99 out of 100 fails.
        if (m_Influence.m_Skills[skillIndex - 1] != null && skillIndex == 3)
        {
            return CharAttr.UC == CharAttr.MaxUC;
        }
        return false;
    }

    /// <summary>
    /// Returns false for -1 or an empty slot; otherwise it reports the slot's IsCoolDowning.
    /// </summary>
    public bool IsCoolDowningByIndex(int skillIndex)
    {
        if (skillIndex != -1)
        {
            if (m_Influence.m_Skills[skillIndex - 1] != null)
            {
                return m_Influence.m_Skills[skillIndex - 1].IsCoolDowning;
            }
        }
        return false;
    }
    #endregion
#endregion
#endregion

#region HUD
    
    /// <summary>
    /// Filled by reference through HUDGameUI when binding, and returned to the pool and nulled by
    /// _DestroyHUDObjects.
    /// </summary>
    protected HUDPoolObject _HUDObject;
    
    /// <summary>
    /// Unity calls this when the object is destroyed; it passes the controller to
    /// MRelease.ClearAllObjectPoint.
    /// </summary>
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public void BindHUD(HUDHPBarSprite.BarColor color)
    {
        // HUDGameUI writes the bound HUD into _HUDObject through ref, so the field becomes the
        // owner of that pooled object.
        HUDGameUI.BindHUD(this, ref _HUDObject, color);
    }

    public void BindNameOnly(string Name)
    {
        // Without a game UI, no name HUD is bound and _HUDObject is left as it was.
        if (Scene3D.Scene3DInstance.GameUI != null)
            HUDGameUI.BindHUDName(this, ref _HUDObject, Scene3D.Scene3DInstance.GameUI.m_base.HUD_Screen, Name);
    }

    public void Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type type = HUDHPBarSprite.ARAM_Bar_Type.POWERRISE)
    {
        if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
        {
            HUDObject.HUDHPBarPosControl.Add_ARAM_Type_Bar(type);
            // A tower bar is also moved to 3 units above its parent in local space.
            if (type == HUDHPBarSprite.ARAM_Bar_Type.TOWER)
            {
                Transform k = HUDObject.HUDHPBarPosControl.transform;
                k.localPosition = new Vector3(0.0f, 3.0f, 0.0f);
            }
        }
    }

    public void Update_ARAM_Type_MaxHp()
    {
        if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
            HUDObject.HUDHPBarPosControl.Update_ARAM_Type_MaxHp(CharAttr.MaxHP);
    }

    public void Remove_ARAM_Type_Bar()
    {
        if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
            HUDObject.HUDHPBarPosControl.Remove_ARAM_Type_Bar();
    }

    public void Update_ARAM_Type_Name(string Name)
    {
        if (Scene3D.Scene3DInstance.GameUI != null)
        {
            if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
            {
                // The name is wrapped in the colour code picked from the hero's star rank and
                // closed with "[-]", which ends the coloured span in the label markup.
                Name = CommonData.Instance.GetColorString(CommonData.Instance.GetHeroRankColorString(Hero.StarRank(CharAttr.Star))) + Name + "[-]";
                HUDObject.AddSubName(Name, Scene3D.Scene3DInstance.GameUI.m_base.HUD_Screen);
            }
        }
    }
#endregion
    /// <summary>
    /// First step of Init. It adds a fresh CollisionShape, which GetRef then caches and _Init sets
    /// up; it is virtual so subclasses can add more components.
    /// </summary>
    public virtual void AddComponents()
    {
        shape = gameObject.AddComponent<CollisionShape>();
    }

    /// <summary>
    /// Second step of Init. It routes animation frame events by writing into CharAnimation's
    /// callback table: attack points and skill effects go to Influence, and the other events go to
    /// handlers in this class. It also caches the body collider, the APControl collider, the
    /// collision shape, the renderers and the optional FlyItemArea that later steps read.
    /// </summary>
    public virtual void GetRef()
    {
        CharAnimation.m_BscCallBacks[(int)CharAnimation.CharCallBack.OnEventAttackPoint] = Influence._OnEventAttackPoint;
        CharAnimation.m_BscCallBacks[(int)CharAnimation.CharCallBack.OnEventSkillEffect] = Influence._OnEventSkillEffect;
        CharAnimation.m_BscCallBacks[(int)CharAnimation.CharCallBack.OnEventNextMotion] = _OnEventNextMotion;
        CharAnimation.m_BscCallBacks[(int)CharAnimation.CharCallBack.OnEventFlyItem] = _OnEventFlyItem;
        CharAnimation.m_BscCallBacks[(int)CharAnimation.CharCallBack.OnEventCameraShake] = _OnEventCameraShake;
        CharAnimation.m_BscCallBacks[(int)CharAnimation.CharCallBack.OnEventCameraShake2] = _OnEventCameraShake2;
        CharAnimation.m_BscCallBacks[(int)CharAnimation.CharCallBack.OnPreEventAttackPoint] = _OnPreEventAttackPoint;
        CharAnimation.OnMotionEnd = _OnMotionEnd;
        ChCollider = collider;
        APControlCollider = CharAnimation.APControl.collider;
        shape = gameObject.GetComponent<CollisionShape>();
        renderable.FindRenderers(gameObject, false, true);
        area = GetComponent<FlyItemArea>();
    }

    /// <summary>
    /// Measures the collider's world bounds at a smaller radius. If the scaled radius is below
    /// size, it returns zero. Otherwise it sets the radius to size / bodySize, reads the bounds and
    /// restores the old radius. For example, radius 0.5, BodySize 2 and scale 1 give 1.0, which is
    /// at least size 0.6, so the radius becomes 0.3 just for the measurement.
    /// </summary>
    private Vector3 GetSmallerBoundsSize(float size)
    {
        float colliderSize = ColliderRadius;
        float bodySize = CharAttr.BodySize * ChCollider.transform.lossyScale.x;
        if (colliderSize * bodySize < size)
        {
            return Vector3.zero;
        }

        SetRadius(size / bodySize);
        Vector3 bounds = ChCollider.bounds.size;
        SetRadius(colliderSize);

        return bounds;
    }

    void SetRadius(float value)
    {
        // Writes to a CharacterController when the collider is one, and otherwise to a capsule
        // collider; GetSmallerBoundsSize uses this to shrink the radius and then restore it.
        if (collider as CharacterController != null)
        {
            (collider as CharacterController).radius = value;
        }
        else
        {
            (collider as CapsuleCollider).radius = value;
        }
    }

    /// <summary>
    /// Third step of Init. The collision shape is set up as a circle, typed Trap for a
    /// TrapController and Invalid for everything else. In the four PVP battle types a blue HP bar
    /// is bound at once.
    /// </summary>
    public virtual void _Init()
    {
        if (shape != null)
            shape.Init(this, ShapeTypes.Circle, this is TrapController ? GameObjectType.Trap : GameObjectType.Invalid);

        if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
            HUDGameUI.BindHUD(this, ref _HUDObject, HUDHPBarSprite.BarColor.Blue); 
    }

    /// <summary>
    /// Final step of Init, and also callable alone to refresh a pooled character from new create
    /// data. The order is attributes, then the animation pose, skills, materials, movement, and
    /// visibility.
    /// </summary>
    public virtual void ResetData(CharMaker.CharCreateData data)
    {
        CharAttr.Init(data, this);

        // Hero data wins when both are set; with neither, the animation is not initialised again.
        if(data.Hero != null)
            CharAnimation.Init(data.Hero.m_HeroData.m_iPoseID, this);
        else if (data.EnemyInfo != null)
            CharAnimation.Init(data.EnemyInfo.m_MonsterInfo.m_PoseID, this);

        Influence.InitSkill(data);
        ChangeShaderForOption();
        CharAnimation.ResetArtMove();
        // The movable is created once and later reinitialised only when it reports IsNull, so a
        // reused character keeps its instance. A missing grid system is attached afterwards on
        // either path.
        if (movable == null)
        {
            movable = new MovableCharacter(Scene3D.Scene3DInstance.GridSystem, this, CharAnimation);
        }
        else if (movable.IsNull)
        {
            movable.Init(Scene3D.Scene3DInstance.GridSystem, this, CharAnimation);
        }
        if (movable.GridSystemIsEmpty)
        {
            movable.AddGridSystem(Scene3D.Scene3DInstance.GridSystem);
        }
        // Visibility is forced on, leftover direction input is cleared, and the radius cache is
        // emptied so CollisionRadius reads the collider again.
        SetVisible(true);
        ResetDirectionVector();
        collisionRadius = 0.0f;
    }

    /// <summary>
    /// The four steps must run in this order: ResetData and _Init rely on the shape, colliders and
    /// callbacks set up by AddComponents and GetRef.
    /// </summary>
    public virtual void Init(CharMaker.CharCreateData data)
    {
        AddComponents();
        GetRef();
        _Init();
        ResetData(data);
    }

    /// <summary>
    /// An explicit RimColor above zero wins. Otherwise Boss level 1 maps to type 1, levels 2 and 3
    /// to type 2, and any other level to 0, meaning no rim. For example, RimColor 0 with Boss 3
    /// gives 2.
    /// </summary>
    public int ColorType
    {
        get {
            if(CharAttr.RimColor <= 0)
                switch (CharAttr.Boss)
                {
                    case 1:
                        return 1;
                    case 2:
                    case 3:
                        return 2;
                    default:
                        return 0;
                }
            return CharAttr.RimColor;
        }
    }

    /// <summary>
    /// Each material with an outline colour gets the blue (46,61,163 out of 255) for PcCamp and red
    /// for every other camp. Where the shader has an outline width, it is set to 0.025.
    /// </summary>
    protected static void SetARAMOutlineColorFor(Material[] _reference, CampType Camp)
    {
        for (int i = 0; i < _reference.Length; i++)
        {
            if (_reference[i].HasProperty("_OutlineColor"))
            {
                Color LightBlue = new Color(46f / 255f, 61f / 255f, 163f / 255f, 1);
                
                if (Camp == CampType.PcCamp)
                    _reference[i].SetColor("_OutlineColor", LightBlue);
                else
                    _reference[i].SetColor("_OutlineColor", Color.red);
            }

            if (_reference[i].HasProperty("_Outline"))
                _reference[i].SetFloat("_Outline", 0.025f);
        }
    }

    public virtual void ChangeARAMOutlineColor(List<SkinnedMeshRenderer> renderers, CampType Camp)
    {
        for (int iRenderDex = 0, iRenderCount = renderers.Count; iRenderDex < iRenderCount; ++iRenderDex)
        {
            // Reading materials yields per-renderer instances; the edited array is assigned back
            // so the renderer uses the changed copies.
            Material[] materialInstance = renderers[iRenderDex].materials;
            SetARAMOutlineColorFor(materialInstance, Camp);
            renderers[iRenderDex].materials = materialInstance;
        }
    }

    public virtual void SetLiftTimeMaterials(string key)
    {
        renderable.SetLiftTimeMaterials(key);
    }
    /// <summary>
    /// Restores the base materials, then chooses the lifetime material key: the plain one, or a rim
    /// variant when there is no main controller or it is in the FIGHTING state. In the ARAMStory,
    /// ARAM and Mine battle types, outlines are then coloured by camp.
    /// </summary>
    public override void ChangeShaderForOption()
    {
        HitFlash flash = gameObject.GetComponent<HitFlash>();
        // With no HitFlash component, or when ResetHitFlash returns false, the materials are reset
        // through renderable instead.
        if (flash == null || !flash.ResetHitFlash())
            renderable.ResetMaterials();

        string key = renderable.liftTimeName;
        // The rim is only applied outside TELRIREL or while it is fighting.
        if (TELRIRELMainController.Instance == null || (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.State == TELRIRELMainController.GameState.FIGHTING))
            key = _ChangeShaderToRim(ColorType, key);

        SetLiftTimeMaterials(key);
        if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAMStory, Game.BattleType.ARAM, Game.BattleType.Mine))
            ChangeARAMOutlineColor(renderable.renderers, Camp);
    }

    /// <summary>
    /// Rim cache entries otherwise persist across characters, so later characters with the same
    /// model and colour reuse the materials built first.
    /// </summary>
    public static void ClearStaticManagedData()
    {
        RimMaterial.Clear();
    }

    /// <summary>
    /// Type 1 gives blue (0, 0.51, 1), type 2 gives orange (1, 0.6, 0), and any other value gives
    /// transparent.
    /// </summary>
    private static Color GetColorByColorType(int colorType)
    {
        switch (colorType)
        {
            case 1:			// 精英
                return new Color(0.0f, 0.51f, 1.0f, 1.0f);
            case 2:			// Boss
                return new Color(1.0f, 0.6f, 0.0f, 1.0f);
            default:		// 無
                return Color.clear;
        }
    }

    private string GetColorTypeKeyName(string key, int colortype)
    {
        // For example, modelName "m01" with colour type 2 gives "m01_Rim_2".
        return key + "_Rim_" + colortype;
    }

    /// <summary>
    /// Returns the material key to apply, and keeps origKey when no rim applies: colour type 0 or
    /// less, no elite material in the scene, boss levels 1 to 3 during the opening dragon sequence,
    /// boss level 4, or a World Boss battle. When a rim does apply, the key comes from modelName,
    /// not from origKey.
    /// </summary>
    public string _ChangeShaderToRim(int colorType, string origKey)
    {
        if (colorType <= 0)
            return origKey;

        if (Scene3D.Scene3DInstance.EliteMaterial == null)
            return origKey;

        if (CharAttr.Boss >= 1 && CharAttr.Boss < 4 && TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.IsOpeningDragon)
            return origKey;

        if (CharAttr.Boss == 4)
            return origKey;

        if(Scene3D.Scene3DInstance.eBattleType == Game.BattleType.WorldBoss)
            return origKey;

        // 動態生成新的 Material & Shader
        Color colour = GetColorByColorType(colorType);
        string colortypekey = GetColorTypeKeyName(modelName, colorType);
        // On first use for a model and colour, materials are cloned per lifetime name. Renderer
        // i's shared materials pair with lifetime name i, so the two lists must line up by index.
        // Materials that ShaderSettings reports as UV-changing alpha-blended are copied unchanged,
        // and the rest become rim materials.
        if (!RimMaterial.ContainsKey(colortypekey))
        {
            List<string> origLiftTimeKey = renderable.liftTimeNames;
            List<string> clonedLiftTimeKey = new List<string>(origLiftTimeKey.Count + 1);
            for (int iDex = 0, iCount = origLiftTimeKey.Count; iDex < iCount; ++iDex)
            {
                Material[] sharedMaterials = renderable.renderers[iDex].sharedMaterials;
                int iLength = sharedMaterials.Length;
                Material[] origMat = new Material[iLength];
                for (int j = 0; j < iLength; ++j)
                {
                    bool doNotModify = ShaderSettings.ContainsUVChangingAlphaBlended(sharedMaterials[j]);
                    // 1.複製所有材質球
                    if (!doNotModify)
                        origMat[j] = CreateRimMaterial(colour, sharedMaterials[j]);
                    else
                        origMat[j] = new Material(sharedMaterials[j]);
                }
                Renderable.AddLiftTimeMaterials(colortypekey, origLiftTimeKey[iDex], origMat);
                clonedLiftTimeKey.Add(origLiftTimeKey[iDex]);
            }
           
            // Registering the key makes every later call for the same model and colour skip the
            // cloning and return the key directly.
            RimMaterial.Add(colortypekey, clonedLiftTimeKey);
        }
        return colortypekey;
    }

    /// <summary>
    /// Starts from a copy of the scene's elite material. It carries over the first texture found
    /// among _MainTexture, _MainTex and _DyeTex into _MainTex, and the tint from _Color or else
    /// _DyeColor into _Color, then sets _RimColor.
    /// </summary>
    private static Material CreateRimMaterial(Color colour, Material origMaterial)
    {
        Material newShader = new Material(Scene3D.Scene3DInstance.EliteMaterial);
        Texture maintex = null;
        if (origMaterial.HasProperty("_MainTexture"))
            maintex = origMaterial.GetTexture("_MainTexture");
        else if (origMaterial.HasProperty("_MainTex"))
            maintex = origMaterial.GetTexture("_MainTex");
        else if (origMaterial.HasProperty("_DyeTex"))
            maintex = origMaterial.GetTexture("_DyeTex");

        if (origMaterial.HasProperty("_Color"))
            newShader.SetColor("_Color", origMaterial.GetColor("_Color"));
        else if (origMaterial.HasProperty("_DyeColor"))
            newShader.SetColor("_Color", origMaterial.GetColor("_DyeColor"));

        if (maintex != null)
            newShader.SetTexture("_MainTex", maintex);
        newShader.SetColor("_RimColor", colour);

        return newShader;
    }

    void LateUpdate()
    {
        // Keeps Blob's X and Z and pins its height to 0.01 above the centre of the current grid's
        // bounds.
        if (movable != null && movable.currGrid != null && Blob != null && Blob.gameObject.activeSelf)
        {
            Vector3 pos = Blob.position;
            pos.y = movable.currGrid.Bound.center.y + 0.01f;
            Blob.position = pos;
        }

        if (HUDObject != null)
        {
            // The main PC's HP bar uses its own positioning path; all other characters use the
            // general one.
            if (Scene3D.Scene3DInstance.IsMainPC(gameObject))
                HUDObject.UpdateHPBarPositionMainPC();
            else
                HUDObject.UpdateHPBarPosition();
        }
    }

    public override void UpdateComponents()
    {
        Influence.UpdateInfluences();
    }

    /// <summary>
    /// OnDisable and OnEnable mirror this component's enabled state onto the attribute and
    /// animation components.
    /// </summary>
    void OnDisable()
    {
        CharAttr.enabled = false;
        CharAnimation.enabled = false;
    }

    void OnEnable()
    {
        CharAttr.enabled = true;
        CharAnimation.enabled = true;
    
    }

    /// <summary>
    /// Time.time before which further block reports to the AI are held back.
    /// </summary>
    private float blockHandleTimer = 0f;
    /// <summary>
    /// Reports the block as DObject if any blocking normal came from a DObject, and as SceneObject
    /// otherwise. The AI is told at most once every 3 seconds: a block at t=10 is reported then,
    /// and the next report comes no earlier than t=13. A disabled AI still uses up the window.
    /// </summary>
    private void BlockHandle()
    {
        if (AI == null) return;
        //告訴AI被卡住
        iAI.BlockHandleType blockType = iAI.BlockHandleType.SceneObject;
        for (int iDex = 0, iCount = movable.blockNormal.Count; iDex < iCount; ++iDex)
        {
            if (movable.blockNormal[iDex].objectType == GameObjectType.DObject)
            {
                blockType = iAI.BlockHandleType.DObject;
                break;
            }
        }
		if(blockHandleTimer < Time.time){//減少處理頻率
			blockHandleTimer = Time.time + 3.0f;
			if (AI.enabled)
				AI.BlockHandle(blockType);
		}
    }

    #region movable

    public void ResetDirectionVector()
    {
        if (movable != null)
        {
            movable.ResetDirectionVector();
        }
    }

    protected virtual void UpdateMove(bool isMainPC = false)
    {
        // Passes PauseController's time flow speed and whether this is the main PC to the
        // movable's own move step.
        movable.UpdateMove(isMainPC, PauseController.Instance.TimeFlowSpeed);
    }
    /// <summary>
    /// The joystick, APControl and AI direction vectors are stored separately on movable. Before
    /// movable exists, reads return zero and writes are dropped.
    /// </summary>
    public Vector3 JoystickDirectionVector
    {
        get { return movable != null ? movable.JoystickDirectionVector : Vector3.zero; }
        set
        {
            if (movable != null)
            {
                movable.JoystickDirectionVector = value;
            }
        }
    }
    public Vector3 APControlDirectionVector
    {
        get { return movable != null ? movable.APControlDirectionVector : Vector3.zero; }
        set
        {
            if (movable != null)
            {
                movable.APControlDirectionVector = value;
            }
        }
    }
    public Vector3 AI_DirectionVector
    {
        get { return movable != null ? movable.AI_DirectionVector : Vector3.zero; }
        set
        {
            if (movable != null)
            {
                movable.AI_DirectionVector = value;
            }
        }
    }

    /// <summary>
    /// Per-frame movement step. It clears direction input while the dungeon room state is NONE,
    /// applies hit pushback, then moves. Only when a direction remains does it flag the treasure
    /// HUD, update the ARAM marks and update the grid. The HUD flag is set for the main PC outside
    /// ARAM, ARAMStory and the PVP types.
    /// </summary>
    protected virtual void UpdateMovement(bool isMainPC = false)
    {
        if (!ForceEnableMove)
            return;

        if (Scene3D.Scene3DInstance.Dungeon != null)
        {
            if (Scene3D.Scene3DInstance.Dungeon.State == Dungeon.RoomState.NONE)
                ResetDirectionVector();
        }
        //受力動作
        UpdateHit();
        UpdateMove(isMainPC);

        if (movable.DirectionVector != Vector3.zero)
        {
            if (isMainPC && Scene3D.Scene3DInstance.GameUI != null && !Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory, Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
                Scene3D.Scene3DInstance.GameUI.m_base.HUD_Treasure.SetUpdateThisFrame();
            UpdateARAM();
            UpdateGrid();
        }
        // Block handling runs when standing in zone 0 or when the movable reports the Block move
        // type, even if no direction is set.
        if ((movable.currGrid != null && movable.currGrid.zone == 0) || movable.eMoveType == MovableCharacter.EMoveType.Block)//在不可視區
            BlockHandle();
    }

    public bool sceneEnablePersonalEffect;
    public bool sceneEnablePersonalParticles;

    public void EnablePersonalEffect(bool yes)
    {
        // The request is ANDed with the scene flag, so true takes effect only when the scene
        // allows it, while false always turns the effect off.
        yes &= sceneEnablePersonalEffect;
        renderable.EnablePersonalEffect(yes);
    }

    public void EnablePersonalParticles(bool yes)
    {
        yes &= sceneEnablePersonalParticles;
        renderable.EnablePersonalParticles(yes);
    }

    /// <summary>
    /// Tower flags clear once the character is outside every living opposing tower. The
    /// attack-first mark expires after 10 seconds, after moving more than 10 units from where it
    /// was set, or when no opposing target is within 10 units. UpdateMovement calls this only on
    /// frames with a direction, so a mark set at t=20 resets on the first moving frame after t=30.
    /// </summary>
    private void UpdateARAM()
    {
        if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory))
        {
            if (IsTowerAttackFirst || IsLockedByTower)
            {
                if (CheckInAnyTowerRange(this) == null)
                {
                    IsTowerAttackFirst = false;
                    IsLockedByTower = false;
                }
            }

            if (IsMarkedAttackFirst)
            {
                if (fMarkedAttackFirsTime + 10.0f < Time.time ||
                    Vector3.Distance(_UnityTransform.position, vMarkedAttackFirstPos) > 10f ||
                    ((TELRIRELMainController.Instance != null)
                    && TELRIRELMainController.Instance.SelectRangeDiffCampTargetCount(this, 10f, false, true) == 0))
                {
                    ResetMarkedAttackFirst();
                }
            }
        }
    }
#endregion

    #region grid

    public Grid grid
    {
        get { return movable.grid; }
        set { movable.grid = value; }
    }
    public void UpdateGrid()
    {
        movable.UpdateGrid(Scene3D.Scene3DInstance.PCStartGrid);
    }
    #endregion

    #region Hit

    protected void UpdateHit()
    {
        movable.UpdateHit(Time.deltaTime, PauseController.Instance.TimeFlowSpeed);
    }

    #endregion

    public abstract void DoAttack();
    public abstract void DoSkill(int skillNum);

    protected abstract void _OnEventNextMotion(BscFrameData bscData);

    /// <summary>
    /// Temporarily swaps CurrentSkillID to evaluate CanUseSkill for another slot, then restores it.
    /// CanUseSkill is virtual, so an override also sees the swapped ID.
    /// </summary>
    public bool IsSkillReadyByIndex(int index)
    {
        bool result = false;
        int last = CurrentSkillID;
        CurrentSkillID = index;
        if (CanUseSkill)
        {
            result = true;
        }
        CurrentSkillID = last;
        return result;
    }

    /// <summary>
    /// Slots 1 to 3 map to the SKILL_01 to SKILL_03 clips; any other index gives a range of 0.
    /// </summary>
    public float GetSkillHitRangeByIndex(int index)
    {
        float result = 0.0f;
        if (index == 1)
        {
            result = CharAnimation.GetHitMaxRangeByAnimationID(AnimationHandler.AnimationID.SKILL_01);
        }
        else if (index == 2)
        {
            result = CharAnimation.GetHitMaxRangeByAnimationID(AnimationHandler.AnimationID.SKILL_02);
        }
        else if (index == 3)
        {
            result = CharAnimation.GetHitMaxRangeByAnimationID(AnimationHandler.AnimationID.SKILL_03);
        }
        return result;
    }

    /// <summary>
    /// Uses the same slot-to-clip mapping as GetSkillHitRangeByIndex, and returns false for any
    /// other index.
    /// </summary>
    public bool IsFlyItemBySkillIndex(int index)
    {
        bool result = false;
        if (index == 1)
        {
            result = CharAnimation.IsFlyItemByAnimationID(AnimationHandler.AnimationID.SKILL_01);
        }
        else if (index == 2)
        {
            result = CharAnimation.IsFlyItemByAnimationID(AnimationHandler.AnimationID.SKILL_02);
        }
        else if (index == 3)
        {
            result = CharAnimation.IsFlyItemByAnimationID(AnimationHandler.AnimationID.SKILL_03);
        }
        return result;
    }

    public bool _bRecoil { get; protected set;}

    public Vector3 recoilDir;
   
    /// <summary>
    /// Refuses while emotes are blocked or movement is disabled. Once those gates pass it returns
    /// true, while _bRecoil records whether the EMO_02 clip actually started. The stored direction
    /// is normalised.
    /// </summary>
    public bool DoRecoil(Vector3 recoilDir)
    {
        if (!CanEmo)
            return false;

        if (!this.EnabledMove)//移動中，不能被打暈
            return false;

        _bRecoil = CharAnimation.Play(AnimationHandler.AnimationID.EMO_02, false, AnimationHandler.EWrapMode.ClampForeverOnce);
        this.recoilDir = recoilDir.normalized;
        return true;
    }

    public virtual bool DoEmo()
    {
        CharAnimation.Play(AnimationHandler.AnimationID.EMO_01, false, AnimationHandler.EWrapMode.ClampForeverOnce);
        return true;
    }

    public virtual bool DoRevive()
    {
        // Turns interaction back on, which the death branch of InterAct had switched off.
        CanInterAct = true;
        CharAnimation.Play(AnimationHandler.AnimationID.DEAD_REVIVE, false, AnimationHandler.EWrapMode.ClampForeverOnce);
        return true;
    }

    public abstract void DoDodge();

    /// <summary>
    /// Coroutine that counts inSeconds down in scaled time; frames with the time flow stopped do
    /// not count. 4 seconds at a flow of 0.5 take 8 real seconds. It fills the boss resist bar by
    /// the elapsed fraction, then refills resist unless dead, clears the damage tally and stores
    /// the recover time again.
    /// </summary>
    protected System.Collections.IEnumerator WaitForRecoverResistValue(float inSeconds)
    {
        float recoverTime = inSeconds;
        while (inSeconds > 0)
        {
            yield return null;

            if (PauseController.Instance.TimeFlowSpeed > 0.0f)
                inSeconds -= Time.deltaTime * PauseController.Instance.TimeFlowSpeed;

            // Ends early once resist-break damage reaches 35% of max HP; with MaxHP 1000, 350
            // stacked damage ends the wait at once.
            if (TotalResistDamage >= CharAttr.MaxHP * 0.35f)
                inSeconds = 0.0f;

            if (HUDObject != null && !IsDead)
            {
                HUDObject.HUDHPBarPosControl._bossHpBarTexture.ResistBarChargingEffect((recoverTime - inSeconds) / recoverTime);
            }
        }

        if (!IsDead) { CharAttr.Resist = CharAttr.MaxResist; }
        TotalResistDamage = 0;
        CharAttr.ResistRecoverTime = recoverTime;

        if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
        {
            HUDObject.HUDHPBarPosControl.UpdateResistBar(CharAttr.Resist, CharAttr.MaxResist);
        }
    }
    #region aram
    /// <summary>
    /// Checks the opposing camp's towers in the current room: PcCamp checks enemy towers, EnemyCamp
    /// checks player towers, and any other camp gets null. Scanning from the end, it returns the
    /// first living tower whose trigger box X extent exceeds the 2D distance; extent 5 at distance
    /// 4 is in range because 16 &lt; 25.
    /// </summary>
    private TrapController CheckInAnyTowerRange(CharController cCtrl)
    {
        List<TrapController> checkTowerGroup = null;
        switch (cCtrl.Camp)
        {
            case CampType.PcCamp:
                checkTowerGroup = Scene3D.Scene3DInstance.Dungeon.CurrentRoom.EnemyTowers;
                break;
            case CampType.EnemyCamp:
                checkTowerGroup = Scene3D.Scene3DInstance.Dungeon.CurrentRoom.PlayerTowers;
                break;
        }

        if (checkTowerGroup != null)
        {
            for (int iDex = checkTowerGroup.Count - 1; iDex >= 0; --iDex)
            {
                if (checkTowerGroup[iDex].IsDead)
                    continue;

                float radiusRange = checkTowerGroup[iDex].triggerBox.extents.x;
                if (MathFormula.SqrMagnitude2D(cCtrl.Position, checkTowerGroup[iDex].Position) < radiusRange * radiusRange)
                {
                    return checkTowerGroup[iDex];
                }
            }
        }

        return null;
    }
    /// <summary>
    /// An attacker with this set does not mark its victim in InterAct_ARAMHeros.
    /// </summary>
    public bool IsNetworkLost;
	/// <summary>
	/// IsLockedByTower and IsTowerAttackFirst are cleared together by UpdateARAM once the character
	/// leaves every opposing tower's range.
	/// </summary>
	public bool IsLockedByTower;
	public bool IsTowerAttackFirst;

    public bool IsMarkedAttackFirst;
    private float fMarkedAttackFirsTime;
    private Vector3 vMarkedAttackFirstPos = Vector3.zero;
    private CharController whoMarkedAttackFirst;

    /// <summary>
    /// Records where and when the mark was set, which UpdateARAM compares against for the 10-second
    /// and 10-unit expiry.
    /// </summary>
    public void MarkedAttackFirst(CharController hit)
    {
        IsMarkedAttackFirst = true;
        vMarkedAttackFirstPos = UnityTransform.position;
        fMarkedAttackFirsTime = Time.time;
        whoMarkedAttackFirst = hit;
    }

    public void ResetMarkedAttackFirst()
    {
        IsMarkedAttackFirst = false;
        vMarkedAttackFirstPos = Vector3.zero;
        fMarkedAttackFirsTime = 0.0f;
        whoMarkedAttackFirst = null;
    }
    #endregion

    public bool ForceBreakSkill = false;
    /// <summary>
    /// Damage taken while resist is at zero and a recover time is set; WaitForRecoverResistValue
    /// compares it with 35% of max HP.
    /// </summary>
    private int TotalResistDamage = 0;

    #region InterAct
    /// <summary>
    /// Forwards the interaction to clients when networked, then applies it. HIT passes through
    /// shields, ARAM marking, resist, HP loss, UC charging and on-hurt buffs, and HEAL restores HP,
    /// MP and UC. Returns false when the hit is avoided or ignored, when the opening dragon ending
    /// takes over, or when a revival buff catches a death; otherwise true.
    /// </summary>
    public override bool InterAct(InterActiveInfo info)
    {
        if (networking != null)
        {
            networking.SendNetworkingMessage(info.ToData(), NetworkRemoteCharacter.SendType.ToClient, NetworkRemoteCharacter.MessageType.InterActInfo);
        }

        switch (info.m_Type)
        {
			case InterActType.HIT:			
				// A BLINKING buff that fires on hurt makes the hit miss entirely, before any
				// damage, shake or network-independent effect applies.
				bool isAvoidance = Influence.DoActiveSpecialBuff(Influence.DoBuffTime.Hurt, Game.BuffFlag.BLINKING);
				if( isAvoidance )
					return false;

				if(TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.IsMainPC(gameObject) && TELRIRELMainController.Instance.IsResistBreakActioning)
					return false;
				
                MainPCShakeCamera(info, this);

                // Shields reduce the damage before resist, HP and the damage number use it.
                info.m_iDamage = Influence.ProcessShieldBuff(info.m_iDamage);

                if (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.IsARAMmode)
                {
                    InterAct_ARAMHeros(info);
                }

                if (CharAttr.CanResist)
                {
                    // Each hit costs one resist point. Reaching zero with a recover time set on a
                    // hit that does not kill sets ForceBreakSkill, and the resist bar is refreshed
                    // in both branches.
                    CharAttr.Resist -= 1;
                    if (CharAttr.HP > info.m_iDamage)
                    {
                        if (CharAttr.Resist == 0 && CharAttr.ResistRecoverTime > 0.0f)      //進入受辱狀態
                        {
                            ForceBreakSkill = true;

                            if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
                                HUDObject.HUDHPBarPosControl.UpdateResistBar(CharAttr.Resist, CharAttr.MaxResist);
                        }
                        else
                        {
                            if (HUDObject != null && HUDObject.HUDHPBarPosControl != null)
                                HUDObject.HUDHPBarPosControl.UpdateResistBar(CharAttr.Resist, CharAttr.MaxResist);
                        }
                    }
                }

                // Damage dealt at zero resist stacks into the tally, including the hit that
                // emptied it: resist 1 before a 120 hit drops to 0 and adds 120.
                if (CharAttr.Resist == 0 && CharAttr.ResistRecoverTime > 0.0f)
                {
                    TotalResistDamage += info.m_iDamage;
                }

                SetHP(CharAttr.HP - info.m_iDamage);
                // Player and Enemy types are charged UC by the damage they take through
                // PCController.
                if (eICtrlType == EICtrlType.Player || eICtrlType == EICtrlType.Enemy)
                {
                    int chargingUCPoints = 0;
                    (this as PCController).ChargingUC(UltraComboChargingType.DoHit, info.m_iDamage, out chargingUCPoints);
                }

                // The hurt is recorded, then each on-hurt special buff kind is fired in this fixed
                // order.
                Influence.Record(Influence.RecordType.Hurt, info.m_iDamage);
                Influence.DoActiveSpecialBuff(Influence.DoBuffTime.Hurt, Game.BuffFlag.SUMMON);
                Influence.DoActiveSpecialBuff(Influence.DoBuffTime.Hurt, Game.BuffFlag.ADDARROW);
                Influence.DoActiveSpecialBuff(Influence.DoBuffTime.Hurt, Game.BuffFlag.START_X_PER_Y);
                Influence.DoActiveSpecialBuff(Influence.DoBuffTime.Hurt, Game.BuffFlag.COOLDOWN);
                Influence.DoActiveSpecialBuff(Influence.DoBuffTime.Hurt, Game.BuffFlag.CREATEHEALBALL);
                Influence.DoActiveSpecialBuff(Influence.DoBuffTime.Hurt, Game.BuffFlag.ADDBUFF);
                Influence.DoActiveSpecialBuff(Influence.DoBuffTime.Hurt, Game.BuffFlag.REMOVEBUFF);
                Influence.DoActiveSpecialBuff(Influence.DoBuffTime.Hurt, Game.BuffFlag.ACTIVEEFFECT);
                break;
            case InterActType.HEAL:
                SetHP(CharAttr.HP + info.m_iHealHP);
                CharAttr.MP += info.m_iHealSP;
                CharAttr.UC += info.m_iHealUC;
                break;
        }

        // Below 1 HP, a guts buff that activates now, or one already active, holds HP at 1; HP 30
        // hit for 50 ends at 1. Otherwise a revival buff is tried, which IsDead and the death
        // branch below take into account.
        if (CharAttr.HP < 1)
        {
            if (!Influence.IsGutsActived && Influence.ActiveGutsBuff())
				SetHP(1);
            else if (Influence.IsGutsActived)
                SetHP(1);
            else if (CharAttr.HP <= 0)
                Influence.ActiveRevivalBuff();
		}

        #region Damage Board
        if (info.m_bShowDamageBoard && Scene3D.Scene3DInstance.GameUI != null)
        {
            // In World Boss battles, or in the room with that ID, damage numbers for non-PC
            // targets are anchored on a new empty GameObject halfway between the target and the
            // attacker. Elsewhere they follow the target's transform.
            if (Singleton<BattleInfo>.Instance.BattleType == Game.BattleType.WorldBoss || Scene3D.Scene3DInstance.Dungeon.CurrentRoom.RoomID == "100000101")
            {
                if (Camp == CampType.PcCamp)
                {
                    Scene3D.Scene3DInstance.GameUI.AddDamageBar(info.m_bShowResistDamageStr, info.m_iDamage, UnityTransform, true, info.m_eDamageType, info.m_bCritical, Scene3D.Scene3DInstance.IsMainPC(gameObject));
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.localPosition = new Vector3((UnityTransform.localPosition.x + info.m_Activer.transform.localPosition.x) / 2, (UnityTransform.localPosition.y + info.m_Activer.transform.localPosition.y) / 2, (UnityTransform.localPosition.z + info.m_Activer.transform.localPosition.z) / 2);
                    Scene3D.Scene3DInstance.GameUI.AddDamageBar(info.m_bShowResistDamageStr, info.m_iDamage, go.transform, false, info.m_eDamageType, info.m_bCritical, false);
                }
            }
            else
            {
                if (Camp == CampType.PcCamp)
                {
                    Scene3D.Scene3DInstance.GameUI.AddDamageBar(info.m_bShowResistDamageStr, info.m_iDamage, UnityTransform, true, info.m_eDamageType, info.m_bCritical, Scene3D.Scene3DInstance.IsMainPC(gameObject));
                }
                else
                {
                    Scene3D.Scene3DInstance.GameUI.AddDamageBar(info.m_bShowResistDamageStr, info.m_iDamage, UnityTransform, false, info.m_eDamageType, info.m_bCritical, false);
                }
            }
        }
        #endregion

        // When the main PC drops below half its max HP during the opening dragon sequence,
        // collision detection is switched off and the ending coroutine starts. For example, MaxHP
        // 1000 with HP 499 triggers it.
        if (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.IsOpeningDragon && TELRIRELMainController.Instance.IsMainPC(gameObject) && CharAttr.MaxHP * 0.5f > CharAttr.HP)
        {
            CharAnimation.DontNeedCollisionDetection = true;
            StartCoroutine(EndOpeningDragonFight());
            return false;
        }

        // Interaction is disabled first. With a revival buff, only the death animation plays and
        // the death notification and stats are skipped. Otherwise the fight manager learns who
        // killed whom, the death is recorded, influences update and reset, HP is clamped to 0, and
        // non-boss bars are hidden.
        if (CharAttr.HP <= 0)
        {
            CanInterAct = false;

            if (Influence.IsRevivalActived)
            {
                CharAnimation.PlayDead();
                return false;
            }
            
            if (FightingBehavior.Manager.Instance != null)
                FightingBehavior.Manager.Instance.OnICtrlDead(info.m_Activer, this);

            Influence.Record(Influence.RecordType.Die, 0);
            UpdateComponents();

            if (TELRIRELMainController.Instance != null)
                TELRIRELMainController.Instance.ResetInfluence(this);

            SetHP(0);
            if (HUDObject != null && HUDObject.HUDHPBarPosControl != null && HUDObject.HUDHPBarPosControl.isBoss == false)
            {
                HUDObject.HUDHPBarPosControl.ShowBar(false, true);
            }
        }
        else
        {
            // A survivor's hidden HP bar reappears when this hit shows a damage number.
            if (info.m_bShowDamageBoard && HUDObject != null && HUDObject.HUDHPBarPosControl != null && HUDObject.HUDHPBarPosControl.isShowBar == false)
            {
                HUDObject.HUDHPBarPosControl.ShowBar(true);
            }
        }
		return true;
    }

    /// <summary>
    /// Empty here; derived classes can override it.
    /// </summary>
    public virtual void LookTarget(Vector3 dir)
    {
    }

    /// <summary>
    /// Applies only when both attacker and victim are PCs. The attacker records this victim as its
    /// attack-first mark unless its network is lost. If the attacker stands inside a tower that
    /// guards against it, the attacker gets the tower flag and becomes the tower's target, unless
    /// the tower already targets a character that also has that flag.
    /// </summary>
    private void InterAct_ARAMHeros(InterActiveInfo info)
    {
        //info.m_Activer is the attacker
        //"this" is the one being attacked

        //Case 1: 打基地塔時會有優先爆擊敵人(跟隨)
        //Case 2: 我打你, 會有優先爆擊你(跟隨 反射)
        PCController attacker = info.m_Activer as PCController;
        PCController endure = this as PCController;

        if (attacker != null && endure != null)
        {
            if (!attacker.IsNetworkLost)
            {
                attacker.MarkedAttackFirst(this);
            }

            TrapController towerAttack = CheckInAnyTowerRange(attacker);
            if (towerAttack != null)
            {
                attacker.IsTowerAttackFirst = true; // player only
                CharController towerTarget = towerAttack.Target as CharController;
                if (towerTarget == null || towerTarget.IsTowerAttackFirst == false)
                {
                    towerAttack.Target = attacker;
                }
            }
        }
    }

    #endregion

    public override void SetAIEnable(bool bEnable)
    {
        if (AI != null)
            AI.enabled = bEnable;
    }
    #region Radar

    /// <summary>
    /// Forwards to the HUD radar; DestroyHUDObject calls it only after isTurnOnRadar has confirmed
    /// the radar exists and is on.
    /// </summary>
    public void ToggleRadar(bool Yes)
    {
        HUDObject.HUDRadarPosControl.ToggleRadar(Yes);
    }

    public bool isTurnOnRadar
    {
        get
        {
            if (HUDObject != null && HUDObject.HUDRadarPosControl != null)
                return HUDObject.HUDRadarPosControl.isTurnOn;
            return false;
        }
    }

    #endregion

    public void TurnOnInterAct()
    {
        CanInterAct = true;
    }

    /// <summary>
    /// Returns the HUD to its pool and drops the reference, so later HUD calls in this class see
    /// null and skip their work.
    /// </summary>
    private void _DestroyHUDObjects()
    {
        if (HUDObject != null)
        {
            NewObjectPool<HUDPoolObject>.Instance.Add(HUDObject);
            _HUDObject = null;
        }
    }

    public void DestroyHUDObject()
    {
        if (isTurnOnRadar == true)
            ToggleRadar(false);
        _DestroyHUDObjects();
    }



    #region 開龍結束
    /// <summary>
    /// Scripted ending coroutine. It stops the boss AI, clears the main PC's effects and sounds,
    /// and hides the HUD behind the movie screen. On the next frame it parents the main PC to the
    /// boss's TGP transform and plays both winning poses with a scene animation. After the waits,
    /// audio is restored and a fade plays a movie, returning to the lobby when the movie finishes.
    /// </summary>
    protected System.Collections.IEnumerator EndOpeningDragonFight()
    {
        if (TELRIRELMainController.Instance.IsTutorial)
            TELRIRELMainController.Instance.TutorialState.HideTalk();
        TELRIRELMainController.Instance.Boss.AI.enabled = false;
        TELRIRELMainController.Instance.MainPC.CharAnimation.ReleaseSFXsIgnoreBuff();
        TELRIRELMainController.Instance.MainPC.CharAnimation.ReleaseSEs();
        TELRIRELMainController.Instance.GameUI.ToggleHUD(false, false, true);
        TELRIRELMainController.Instance.GameUI.pMovieScreen.Show(null);
        yield return null;
        TELRIRELMainController.Instance.Boss.CharAnimation.Play(AnimationHandler.AnimationID.WINNINGPOSE, false, AnimationHandler.EWrapMode.ClampForeverOnce);

        TELRIRELMainController.Instance.MainPC.UnityTransform.parent = TELRIRELMainController.Instance.Boss.CharAnimation.TGP;
        TELRIRELMainController.Instance.MainPC.UnityTransform.localPosition = Vector3.zero;
        TELRIRELMainController.Instance.MainPC.UnityTransform.localRotation = Quaternion.identity;
        TELRIRELMainController.Instance.MainPC.CharAnimation.Play(AnimationHandler.AnimationID.WINNINGPOSE, false, AnimationHandler.EWrapMode.ClampForeverOnce);

        if (TELRIRELMainController.Instance.Dungeon.CurrentRoom.thunderCtrl != null)
        {
            TELRIRELMainController.Instance.Dungeon.CurrentRoom.thunderCtrl.SetPause(true);
        }

        TELRIRELMainController.Instance.GridSystem.SceneMotion.animation.Play("tower08_2_motion_end");
        // The two loops wait first until the camera gains a parent and then until it loses it.
        // Both exit as soon as the boss pose stops playing, so the sequence continues even if the
        // camera is never reparented.
        while (TELRIRELMainController.Instance.Boss.CharAnimation.IsPlaying(AnimationHandler.AnimationID.WINNINGPOSE) && TELRIRELMainController.Instance.MainCameraCtrl.transform.parent == null)
        {
            yield return null;
        }

        while (TELRIRELMainController.Instance.Boss.CharAnimation.IsPlaying(AnimationHandler.AnimationID.WINNINGPOSE) && TELRIRELMainController.Instance.MainCameraCtrl.transform.parent != null)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1.5f);
        TELRIRELMainController.Instance.GameUI.pMovieScreen.Hide(null);
        Singleton<GameSoundManager>.Instance.PlayMusicBGM(string.Empty, true, AudioItem.LoopMode.LoopSubitem, 0.5f);
        Singleton<GameSoundManager>.Instance.StopSE("SE_Rain", 0.5f);
        Singleton<GameSoundManager>.Instance.SetVolumeSave();
        TELRIRELMainController.Instance.GameUI.m_black.panel.GetComponent<UIPanel>().sortingOrder = 0;
        TELRIRELMainController.Instance.GameUI.FadeIn(() =>
        {
            Singleton<GameSoundManager>.Instance.PauseMusic();
            // The movie is drawn one depth above the highest camera so it covers every camera
            // view.
            float maxCameraDepth = UnityEngine.Camera.allCameras.Max(camera => camera.depth);

            Debug.Log("[AF] af_aniend!");
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            GALVOTIXPlugin.Instance.AfTrackEvent("af_aniend", MiniJSON.Json.Serialize(parameters));
            GALVOTIXPlugin.Instance.sendGATrackEvent("NewGuideLogin", "10.Movie2 start");
            // The HD flag picks the full or the 360p file.
            string filename = Singleton<Main>.Instance.IsHDResolution ? "Bcopy_B.mp4" : "Bcopy_B_360p.mp4";
            Singleton<Main>.Instance.PlayMovieWithSubtitle(filename, () =>
            {
                Singleton<GameSoundManager>.Instance.RePlayMusic();
                _BackToLobby_Openin();
                GALVOTIXPlugin.Instance.sendGATrackEvent("NewGuideLogin", "11.Movie2 end");
            },() => {//Faild Callback
                Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("LS10"), Localization.Get("LS11"), string.Empty, Localization.Get("LS128"), new EventDelegate(() =>
                {
                    Singleton<MovieManager>.Instance.Close();
                }), new EventDelegate(() =>
                {
                }), Singleton<MovieManager>.Instance.MovieUIPanel.gameObject);
            }, maxCameraDepth + 1.0f, false, 0f, 1f, "Bcopy_B.mp4");
        });
    }

    /// <summary>
    /// Tells the server the instance is left, then loads the lobby with two callbacks. One disables
    /// the main PC's AI, resets physics time and clears saved prefs and the tutorial save; the
    /// other restores BGM, voice and SE volumes.
    /// </summary>
    private void _BackToLobby_Openin()
    {
        Singleton<BattleInfo>.Instance.leaveInstanceToServer(() =>
        {
            Singleton<BattleInfo>.Instance.ToLobbyScene
            (() =>
            {
                TELRIRELMainController.Instance.MainPC.AI.enabled = false;
                PauseController.Instance.ResetPhysicsTime();
                PlayerPrefController.ClearAllData();
                TELRIRELTutorialState.DeleteSave();
            }, () =>
            {
                Singleton<GameSoundManager>.Instance.SetBGMVolume();
                Singleton<GameSoundManager>.Instance.SetVoiceVolume();
                Singleton<GameSoundManager>.Instance.SetSEVolume();
            });
        });
    }
    #endregion
#region Event

    void _OnEventFlyItem(BscFrameData bscData)
    {
        // Without the main controller nothing spawns; with IP15 set to 1, nothing spawns unless an
        // enemy target is found nearby.
        if (TELRIRELMainController.Instance == null || (bscData.IP15 == 1 && TELRIRELMainController.Instance.SelectNearestEnemyCampTarget(this, true) == null))
                return;

        bscData.isFlyItem = true;//開數字VER 2.0
        if (!string.IsNullOrEmpty(bscData.SP2))//創建飛道具
        {
            // Spawns the pooled SP2 effect at the character's position and facing. A tower with a
            // gun head fires from that head instead, with its centre rotation reset, and the
            // ProjectileComponent then takes the skill state and the range display flag.
            GameSFX flyItem = CharAnimation.CreateCharacterPoolSFX(bscData.SP2, Game.ETransformType.None, AnimationHandler.ESFXType.FlyItem, false);
            if (flyItem != null)//初始化飛道具
            {
                flyItem.transform.position = Position;
                flyItem.transform.forward = Face;
                ProjectileComponent pc = flyItem.GetComponent<ProjectileComponent>();
                if (pc == null)
                {
                    DebugFight.LogError("Fly Item must have a <ProjectileComponent> !!");
                }
                if (pc != null)
                {
                    if (CharAnimation.TowerGunHead)
                    {
                        flyItem.transform.position = CharAnimation.TowerGunHead.position;
                        flyItem.transform.forward = CharAnimation.TowerGunHead.forward;
                        pc._pCenterTransform.localRotation = Quaternion.identity;
                    }
                    pc.Init(this, bscData, CharAnimation.IsPlayingSkill, flyItem);
                    pc.ShowAtkRange = ShowAtkRange;
                }
            }
        }
    }
    /// <summary>
    /// Acts only for the main PC. IP1 above zero shakes the camera with FP1 to FP5, and FP6 above 1
    /// changes the field of view with IP2 divided by 100 (150 becomes 1.5). IP4 shakes every
    /// monster, IP5 the chest and treasure collector folders, and IP6 the D-object folders; the
    /// folders are shaken only when they have children.
    /// </summary>
    void _OnEventCameraShake(BscFrameData bscData)
    {
        if (Scene3D.Scene3DInstance.IsMainPC(gameObject))
        {
            if (Scene3D.Scene3DInstance.MainCameraCtrl != null && bscData.IP1 > 0)
            {
                Scene3D.Scene3DInstance.MainCameraCtrl.DoShake(
                    bscData.IP1,
                    bscData.FP1,
                    bscData.FP2,
                    bscData.FP3,
                    bscData.FP4,
                    bscData.FP5);
            }

            if (bscData.FP6 > 1.0f)
                PauseController.Instance.ChangeCameraFieldofView(bscData.FP6, (float)bscData.IP2 / 100.0f);

            if (bscData.IP4 > 0 && TELRIRELMainController.Instance != null)//BOSS EMO
            {
                List<CharController> monsters = TELRIRELMainController.Instance.Monsters;
                for (int mDex = 0, mCount = monsters.Count; mDex < mCount; mDex++)
                {
                    CharController monster = monsters[mDex];
                    // Monsters are shaken by their animation reference transform, falling back to
                    // their root transform, and each uses its own m_ShakeObject.
                    Transform shakeTrans = monster.CharAnimation.Reference;
                    if(shakeTrans == null)
                        shakeTrans = monster.UnityTransform;
                    _shakeObject(false, false, shakeTrans, bscData, monster.m_ShakeObject);
                }
            }
            if (bscData.IP5 > 0 && Scene3D.Scene3DInstance.Dungeon.CurrentRoom.chestFolders != null && Scene3D.Scene3DInstance.Dungeon.CurrentRoom.chestFolders.transform != null && Scene3D.Scene3DInstance.Dungeon.CurrentRoom.chestFolders.transform.childCount > 0)//GET FLY ITEM
            {
                _shakeObject(true, true, Scene3D.Scene3DInstance.Dungeon.CurrentRoom.chestFolders.transform, bscData, null);
            }
            if (bscData.IP5 > 0 && TELRIRELMainController.Instance != null
                && TELRIRELMainController.Instance.TreasureManagerCollecter != null 
                && TELRIRELMainController.Instance.TreasureManagerCollecter.transform != null 
                && TELRIRELMainController.Instance.TreasureManagerCollecter.transform.childCount > 0)//GET FLY ITEM
            {
                _shakeObject(true, true, TELRIRELMainController.Instance.TreasureManagerCollecter.transform, bscData, null);
            }

            if (bscData.IP6 > 0 && Scene3D.Scene3DInstance.Dungeon.CurrentRoom.DobjectFolders != null && Scene3D.Scene3DInstance.Dungeon.CurrentRoom.DobjectFolders.transform != null && Scene3D.Scene3DInstance.Dungeon.CurrentRoom.DobjectFolders.transform.childCount > 0)//GET DOBJ
            {
                _shakeObject(true, true, Scene3D.Scene3DInstance.Dungeon.CurrentRoom.DobjectFolders.transform, bscData, null);
            }
        }
    }

    /// <summary>
    /// Called at the start of a hit. When the attacker is the main PC, it stores the attacker's
    /// playing animation, the frame and the hit target in the static lastInfo, which
    /// _OnEventCameraShake2 reads.
    /// </summary>
    public static void MainPCShakeCamera(InterActiveInfo info, IController ic)
    {

        if (info.m_Activer == null || !Scene3D.Scene3DInstance.IsMainPC(info.m_Activer.gameObject))
            return;
        lastInfo = new LastCameraShake2Info((info.m_Activer as PCController).CharAnimation.GetPlayingAnimationID, ic);
    }

    /// <summary>
    /// ShakeCondition holds for the same animation ID within 10 frames of recording while a target
    /// is set. Recorded at frame 500, frames 500 to 509 pass and 510 fails.
    /// </summary>
    public struct LastCameraShake2Info
    {
        public int frameCount;
        public int animationID;
        public IController target;
        public LastCameraShake2Info(int aniID, IController ic)
        {
            frameCount = Time.frameCount;
            animationID = aniID;
            target = ic;
        }

        public bool ShakeCondition(int AnimationID) {

            return animationID == AnimationID && Time.frameCount - frameCount < 10 && target != null;
        }
    }

    /// <summary>
    /// Static and shared by every character, so only the latest hit recorded for the main PC
    /// counts.
    /// </summary>
    private static LastCameraShake2Info lastInfo;

    /// <summary>
    /// Works only with a camera controller and only for the main PC. When IP3 is zero the shake
    /// always runs; otherwise it runs only if lastInfo matches the animation the main PC is
    /// playing, meaning its own attack connected within the last 10 frames.
    /// </summary>
    void _OnEventCameraShake2(BscFrameData bscData)
    {
        if (Scene3D.Scene3DInstance.MainCameraCtrl == null)
            return;

        if (Scene3D.Scene3DInstance.IsMainPC(gameObject))//被打到
        {
            if (bscData.IP3 == 0f)
            {
                Scene3D.Scene3DInstance.MainCameraCtrl.ShakeEvent(bscData.IP1, new Vector3(bscData.FP7, bscData.FP8, bscData.FP9), bscData.FP2, //IP1(網址), FP7(大小X), FP8(大小Y), FP9(大小Z), FP2(震動秒數)
                    bscData.FP4,//其他(FP4)
                    bscData.FP3,//敵人(FP3)
                    bscData.FP1,//BOSS(FP1)
                    bscData.FP5,//Dobj(FP5)
                    bscData.SP1);//效果(SP1)
            }
            else if (lastInfo.ShakeCondition(CharAnimation.GetPlayingAnimationID))
            {
                Scene3D.Scene3DInstance.MainCameraCtrl.ShakeEvent(bscData.IP1, new Vector3(bscData.FP7, bscData.FP8, bscData.FP9), bscData.FP2, //IP1(網址), FP7(大小X), FP8(大小Y), FP9(大小Z), FP2(震動秒數)
                    bscData.FP4,//其他(FP4)
                    bscData.FP3,//敵人(FP3)
                    bscData.FP1,//BOSS(FP1)
                    bscData.FP5,//Dobj(FP5)
                    bscData.SP1);//效果(SP1)
            }

            if (bscData.FP6 > 1.0f)
                PauseController.Instance.ChangeCameraFieldofView(bscData.FP6, (float)bscData.IP2 / 100.0f);
        }
    }

    /// <summary>
    /// When no shake object is passed in, it reuses or adds one on the transform and forces
    /// position updates on. The shake itself uses IP3, FP7 and FP8.
    /// </summary>
    private void _shakeObject(bool useGravity, bool needUpdatePos, Transform trans, BscFrameData bscData, ShakeGameObject pShakeObject)
    {
        if (pShakeObject == null)
        {
            pShakeObject = trans.GetComponent<ShakeGameObject>();
            needUpdatePos = true;
            if (pShakeObject == null)
            {
                pShakeObject = trans.gameObject.AddComponent<ShakeGameObject>();
            }
        }
        if (pShakeObject != null)
        {
            
            pShakeObject.ShakeObject(useGravity, needUpdatePos, bscData.IP3, bscData.FP7, bscData.FP8);
        }
    }

    /// <summary>
    /// Clears the APControl distance, and the end of any skill clip fires the SKILL_ATK_END buffs.
    /// When SKILL_03 ends under the main controller, the PC skill arrow closes in three cases: in
    /// PVP while both sides still have living players, for a friendly-team PC, or in ARAM mode.
    /// </summary>
    protected virtual void _OnMotionEnd(AnimationHandler.AnimationID id, AnimationHandler.AnimationID nextAnID)
    {
        APControlMoveDistance = 0;
        switch (id)
        {
            case AnimationHandler.AnimationID.SKILL_01:
            case AnimationHandler.AnimationID.SKILL_02:
            case AnimationHandler.AnimationID.SKILL_03:
            case AnimationHandler.AnimationID.SKILL_04:
                Influence.DoAllActiveSpecialBuff(Influence.DoBuffTime.SKILL_ATK_END);
                break;
        }

        if (id == AnimationHandler.AnimationID.SKILL_03 && TELRIRELMainController.Instance != null)
        {
            if (TELRIRELMainController.Instance.IsPVPmode && !TELRIRELMainController.Instance.IsAllEnemyPlayersDead && !TELRIRELMainController.Instance.IsAllPlayersDead)
            {
                TELRIRELMainController.Instance.ClosePCSkillArrow(UnityTransform);
            }
            else if (this is PCController && (this as PCController).teamType == PCController.TeamType.Friend)
            {
                TELRIRELMainController.Instance.ClosePCSkillArrow(UnityTransform);
            }
           
            else if (TELRIRELMainController.Instance.IsARAMmode)
            {
                TELRIRELMainController.Instance.ClosePCSkillArrow(UnityTransform);
            }
        }
    }
#endregion

    #region Influence by skill

    public bool IsNormalAttack(int skillIndex)
    {
        // Slot 4 marks the normal attack, beside skill slots 1 to 3.
        return skillIndex == 4;
    }

    #endregion

    public bool Visible { get { return visible; } }

    private bool visible = true;

    /// <summary>
    /// Acts only when the value changes. The scene effect flag is set to match, so hiding turns
    /// personal effects off and showing permits them again, and every renderer is toggled. Because
    /// of the change check, ResetData's SetVisible(true) does nothing on an already visible
    /// character.
    /// </summary>
    public void SetVisible(bool enable)
    {
        if (visible != enable)
        {
            visible = enable;
            sceneEnablePersonalEffect = enable;
            EnablePersonalEffect(enable);
            for (int iDex = 0, iCount = renderable.renderers.Count; iDex < iCount; ++iDex)
            {
                renderable.renderers[iDex].enabled = enable;
            }
        }
    }

    public void UpdateHUDBuff()
    {
        if (HUDObject == null) return;

        HUDObject.HUDHPBarPosControl.RefreshHUDBuff();
    }

    #region 切換角色
    /// <summary>
    /// Set while a swap clip plays; ExchangeIn and ExchangeOut ignore calls while it is true.
    /// </summary>
    public bool IsChangingPC { get; protected set; }
    /// <summary>
    /// Waits until the EXCHANGE_IN clip stops or runs over its using time, then ends the swap and
    /// restores interaction.
    /// </summary>
    private System.Collections.IEnumerator IEExchangeIn()
    {
        while (CharAnimation.IsPlayingExchangeIn && !CharAnimation.IsOverUsingTime)
            yield return null;
        IsChangingPC = false;
        CanInterAct = true;
    }

    /// <summary>
    /// Ignored mid-swap or when dead. It activates the object, blocks interaction until the swap
    /// clip ends, and resumes looping sounds.
    /// </summary>
    public void ExchangeIn()
    {
        if (IsChangingPC) return;

        if (!IsDead)
        {
            gameObject.SetActive(true);
            IsChangingPC = true;
            CanInterAct = false;
            CharAnimation.Play(AnimationHandler.AnimationID.EXCHANGE_IN, false, AnimationHandler.EWrapMode.ClampForeverOnce);
            StartCoroutine(IEExchangeIn());
            Influence.PlayLoopSEs();
        }
    }

    /// <summary>
    /// Releases the PC's effects and sounds before the object is deactivated.
    /// </summary>
    private void OverExchangeOut()
    {
        CharAnimation.ReleaseSFXsOnPCOut();
        CharAnimation.ReleaseSEs();
        gameObject.SetActive(false);
    }

    private System.Collections.IEnumerator IEExchangeOut()
    {
        while (CharAnimation.IsPlayingExchangeOut && !CharAnimation.IsOverUsingTime)
            yield return null;

        OverExchangeOut();
        IsChangingPC = false;
    }

    /// <summary>
    /// Interaction is cut at once. A living character plays EXCHANGE_OUT and is deactivated when
    /// the clip ends, while a dead one is deactivated immediately.
    /// </summary>
    public void ExchangeOut()
    {
        if (IsChangingPC) return;

        CanInterAct = false;
        if (!IsDead)
        {
            IsChangingPC = true;
            CharAnimation.Play(AnimationHandler.AnimationID.EXCHANGE_OUT, false, AnimationHandler.EWrapMode.ClampForeverOnce);
            StartCoroutine(IEExchangeOut());
            Influence.PauseLoopSEs();
        }
        else
        {
            OverExchangeOut();
        }
    }
    #endregion


    private void __OnPreEventAttackPoint(List<IController> list, ref AIWarning.Data warning)
    {
        for (int iDex = list.Count - 1; iDex >= 0; --iDex)
        {
            list[iDex].AddAIWarning(ref warning);
        }
    }

    /// <summary>
    /// Warns opposing AI before an attack lands, with a dodgeChance percent probability.
    /// Random.Range(0,100) yields 0 to 99, so a dodgeChance of 30 lets rolls 0 to 29 through.
    /// Frames with IP5 of 0, no fight skill for the playing clip, or a skill power of 0 are
    /// skipped.
    /// </summary>
    private void _OnPreEventAttackPoint(BscFrameData bscData)
    {
        if (TELRIRELMainController.Instance == null)
            return;

        int rand = UnityEngine.Random.Range(0, 100);
        if (rand >= TELRIRELMainController.Instance.dodgeChance) return;
        if (bscData.IP5 == 0) return;
        FightSkill skill = Influence.GetFightSkill(CharAnimation.PlayingAnimationID);

        if (skill == null)
            return;

        int value = skill.Power;

        if (value == 0) return;

        // The warning carries a hit shape built from position, facing and body size, and damage of
        // power times IP5; power 50 with IP5 3 gives 150. It is registered under this character's
        // camp.
        FightingFomula.HitShape shape = FightingFomula.CreateHitShape(transform.position, transform.forward, transform.right, CharAttr.BodySize, bscData, 1f, 1f);
        AIWarning.Data data = new AIWarning.Data(-1, false, bscData.IP10 == 1, value * bscData.IP5, 0.2f, ref shape);
        TELRIRELMainController.Instance.iCtrlManager.AddAIWarning(Camp, ref data);
    }
}
