/*
 * Runs one pose-animation effect on behalf of a fighting character and turns the animation's frame
 * events into gameplay. Init must run before Play: it copies the effect data, finds or adds the
 * animation component, registers the attack-point, fly-item and pre-attack-point callbacks plus
 * the motion-end handler, and loads an optional model. Attack points count hits and forward them
 * to the owner's influence logic, fly items spawn projectiles, and pre-attack points post AI
 * warnings. Update adds up lifetime scaled by animation speed and calls Stop once past the limit.
 * Stop deactivates the object and reports effect ID and owner instance ID to the manager.
 */
using UnityEngine;

public class CustomBscPoseController : MonoBehaviour
{
    public Grid grid;

    private GameObject model;
    public CustomBscPoseAnimation CustomBscPoseAnimation;

    /// <summary>
    /// Backing value for pLifeTimeLimit; its setter turns the component off when the limit is zero
    /// or negative.
    /// </summary>
    private float _pLifeTimeLimit;

    int effectID;
    int ownerInstanceID;
    public int EffectID { get { return effectID; } }
    public int OwnerInstanceID { get { return ownerInstanceID; } }
    // 位置 / 向き是否使用攻撃者的 Transform (EffectType 10)
    bool isUseOwnerTrans;

    FightSkill fSkill;
    int attackCount;
    private float lifeTime = 0f;


    /// <summary>
    /// Destroys any model left from an earlier Init before loading the asset named by StringAttr2;
    /// if the asset is missing, model stays null, and SetForward then rotates this object.
    /// </summary>
    private void InitModel(FightEffect fEffect)
    {
        if (model != null)
        {
            Destroy(model);
            model = null;
        }
        Object asset = TELRIRELMainController.Instance.loader.GetAsset(fEffect.StringAttr2, true);
        if (asset == null)
        {
            return;
        }

        model = Instantiate(asset) as GameObject;
        model.transform.parent = transform;
        model.transform.localPosition = Vector3.zero;
        model.transform.localRotation = Quaternion.identity;
        model.transform.localScale = Vector3.one;
    }



    private float pLifeTimeLimit
    {
        get
        {
            return _pLifeTimeLimit;
        }
        set
        {
            _pLifeTimeLimit = value;
            // A disabled component gets no Update, so a limit of zero or less means the effect
            // never times out and only ends through _OnMotionEnd once the owner is dead.
            if (_pLifeTimeLimit <= 0f)
                enabled = false;
        }
    }

    public void Init(FightEffect fEffect)
    {
        pLifeTimeLimit = fEffect.LifeTimeLimit;

        effectID = fEffect.EffectID;
        ownerInstanceID = fEffect.Owner.GetInstanceID();
        isUseOwnerTrans = (fEffect.EffectType == 10);

        // Reuses a serialized or already attached animation component and adds one only when none
        // exists.
        if (CustomBscPoseAnimation == null)
            CustomBscPoseAnimation = gameObject.GetComponent<CustomBscPoseAnimation>();
        if (CustomBscPoseAnimation == null)
            CustomBscPoseAnimation = gameObject.AddComponent<CustomBscPoseAnimation>();

        CustomBscPoseAnimation.Init(fEffect.StringAttr1, fEffect.Owner);
        fSkill = fEffect.pPreCreateSkill;

        // Callbacks live in an array indexed by notify type, so each Init overwrites the previous
        // handlers.
        CustomBscPoseAnimation.m_BscCallBacks[(int)CustomBscPoseAnimation.ENotifyType.AttackPoint] = _OnEventAttackPoint;
        CustomBscPoseAnimation.m_BscCallBacks[(int)CustomBscPoseAnimation.ENotifyType.FlyItem] = _OnEventFlyItem;
        CustomBscPoseAnimation.m_BscCallBacks[(int)CustomBscPoseAnimation.ENotifyType.PreAttackPoint] = _OnPreEventAttackPoint;
        CustomBscPoseAnimation.OnMotionEnd = _OnMotionEnd;

        InitModel(fEffect);
    }

    private bool IsAttackDone
    {
        // True only when the attack-point events seen in the current play equal HitCount; Play
        // resets the count to zero.
        get { return attackCount == CustomBscPoseAnimation.HitCount; }
    }

    public void Play()
    {
        attackCount = 0;
        CustomBscPoseAnimation.Play(CustomBscPoseAnimation.CustomBscPoseAnimeID, false 
                          ,AnimationHandler.EWrapMode.ClampForeverOnce);
    }


    void _OnEventAttackPoint(BscFrameData bscData)
    {
        // Counted before the null checks, so hits still count toward IsAttackDone after the skill
        // or owner is gone.
        attackCount++;
        if (fSkill == null) return;
        if (fSkill.Owner == null) return;

        // EffectType 10 hits from the attacker's position and facing; other types use this
        // effect's own transform.
        Transform trans = isUseOwnerTrans ? fSkill.Owner.UnityTransform : transform;
        fSkill.Owner.Influence.__OnEventAttackPoint(bscData, fSkill, trans, null, fSkill.Owner.CharAttr);
    }

    void _OnEventFlyItem(BscFrameData bscData)
    {
        if (fSkill == null) return;
        if (fSkill.Owner == null) return;
        // With IP15 set to 1, no projectile spawns unless an enemy exists within 999 units.
        if (bscData.IP15 == 1)      // 只攻擊 Nearest Enemy，但不一定要攻擊到他
        {
            if (TELRIRELMainController.Instance.SelectNearestEnemyCampTarget(fSkill.Owner, true, 999f) == null)
                return;
        }

        bscData.isFlyItem = true;
        if (!string.IsNullOrEmpty(bscData.SP2))
        {
            GameSFX gameSfx =
                fSkill.Owner.CharAnimation.CreateCharacterPoolSFX(
                bscData.SP2, Game.ETransformType.None,
                AnimationHandler.ESFXType.FlyItem, false
                );

            if (gameSfx != null)
            {
                Transform trans = isUseOwnerTrans ? fSkill.Owner.UnityTransform : transform;
                gameSfx.transform.position = trans.position;
                gameSfx.transform.forward = trans.forward;

                ProjectileComponent flyItemCom = gameSfx.GetComponent<ProjectileComponent>();
                // A projectile without ProjectileComponent is only logged; it stays placed but
                // never initialised.
                if (flyItemCom == null) DebugFight.LogError("Fly Item must have a <ProjectileComponent> !!");

                if (flyItemCom != null)
                {
                    flyItemCom.Init(fSkill.Owner, bscData,
                        fSkill.Owner.CharAnimation.IsPlayingSkill,
                        gameSfx);
                    flyItemCom.ShowAtkRange = (fSkill.Owner == null) ? false : fSkill.Owner.ShowAtkRange;
                }
            }
        }
    }

    void _OnPreEventAttackPoint(BscFrameData bscData)
    {
        //dodgeChance
        int randomNum = Random.Range(0, 100);
        // Random.Range on ints gives 0 to 99, so the warning goes ahead with probability
        // dodgeChance percent, e.g. dodgeChance 30 passes on rolls 0 to 29.
        if (randomNum >= TELRIRELMainController.Instance.dodgeChance)
        {
            return;
        }

        if (bscData.IP5 == 0)
            return;
        if (fSkill == null)
            return;
        if (fSkill.Owner == null)
            return;

        int power = fSkill.Power;
        if (power == 0)
            return;

        FightingFomula.HitShape hitShape = FightingFomula.CreateHitShape(
                transform.position, transform.forward, transform.right, 1f, bscData, 1, 1);

        // The warning strength is skill power times IP5, e.g. power 50 and IP5 2 give 100; an IP5
        // of 0 has already returned above.
        AIWarning.Data data = new AIWarning.Data(-1, false, bscData.IP10 == 1, power * bscData.IP5, 0.2f, ref hitShape);
        TELRIRELMainController.Instance.iCtrlManager.AddAIWarning(fSkill.Owner.Camp, ref data);
    }

    private void Stop()
    {
        CustomBscPoseAnimation.Stop();
        gameObject.SetActive(false);

        // The manager is told with the same effect and owner IDs copied in Init.
        CustomBscPoseManager.Instance.Close(effectID, ownerInstanceID);
    }

    void Update()
    {
        // Scaling by animation speed stretches wall time: speed 0.5 with a limit of 2 ends the
        // effect after 4 seconds.
        lifeTime += Time.deltaTime * CustomBscPoseAnimation.AnimationSpeed;
        if (lifeTime > pLifeTimeLimit)
        {
            Stop();
        }
    }

    void _OnMotionEnd(AnimationHandler.AnimationID id, AnimationHandler.AnimationID nextAnID)
    {
        // The pose loops by replaying on each end of its own motion until the owner is dead.
        if (id == CustomBscPoseAnimation.CustomBscPoseAnimeID)
        {
            if (IsOwnerDead == true)
            {
                Stop();
            }
            else
            {
                Play();
            }
        }
    }

    public void SetForward(Vector3 forward)
    {
        // Once a model is loaded, the facing set at creation is kept and later SetForward calls
        // are ignored.
        if (model != null)
            return;

        transform.forward = forward;
    }

    public bool IsOwnerDead
    {
        get
        {
            if (fSkill == null || fSkill.Owner == null || fSkill.Owner.IsDead) return true;

            return false;
        }
    }

    public void Reset()
    {
        // Re-reads the grid cell under the current position and restarts the lifetime count;
        // attackCount is left to Play.
        grid = TELRIRELMainController.Instance.GridSystem.GetGrid(transform.position);
        lifeTime = 0;
    }

    /// <summary>
    /// True when hits remain in this play, the owner belongs to the given camp, and any effect of
    /// the skill has the Summon skill type.
    /// </summary>
    public bool HaveSummonEvent(CampType camp)
    {
        if (IsAttackDone == true) return false;

        if (fSkill == null) return false;
        if (fSkill.Owner == null) return false;
        if (fSkill.Owner.Camp != camp) return false;

        for (int i = fSkill.m_FEffects.Count - 1; i >= 0; --i)
        {
            if ((FightSkill.ESkillType)fSkill.m_FEffects[i].SkillType == FightSkill.ESkillType.Summon)
                return true;
        }
        return false;
    }
}
