/*
 * Wraps one effect table row and its level-based value row, and tracks the combat counters that
 * decide when the effect may trigger. Callers feed events through Record, ask CheckCondition
 * whether every configured condition holds, and call PayCost after a trigger to consume the
 * counters those conditions read. Init must follow the constructor: it loads the value row that
 * Value, CoolDown and the cost properties read, and it pre-creates a nested effect, skill or
 * exchange controller when the skill type calls for one.
 */
using UnityEngine;
using Game;

public class FightEffect
{
    /// <summary>
    /// Level-specific numbers loaded by Init; Value, CoolDown, Rate and the cost properties read
    /// from it.
    /// </summary>
    private EffectValueTable m_EffectValue;

    public const int resistKnockBackEffectID = 60011041;

    // 特效表
    public SkillSFXTable[][] m_SFXTable;

    /// <summary>
    /// Table row passed to the constructor; EffectID, SkillType, the attributes and both condition
    /// arrays all read through it.
    /// </summary>
    public EffectTable Effect { get; private set; }

    public CharController Owner { get; private set; }

    private bool _Actived;

    public int EffectID
    {
        get
        {
            return Effect.EffectID;
        }
    }

    public int SkillType
    {
        get
        {
            return Effect.SkillType;
        }
    }

    public int EffectType
    {
        get
        {
            return Effect.EffectType;
        }
    }

    public int Attr1
    {
        get
        {
            return Effect.Attr1;
        }
    }

    public int Attr2
    {
        get
        {
            return Effect.Attr2;
        }
    }

    public string StringAttr1
    {
        get
        {
            return Effect.StringAttr1;
        }
    }

    public string StringAttr2
    {
        get
        {
            return Effect.StringAttr2;
        }
    }

    public int Value
    {
        get
        {
            return m_EffectValue.Value;
        }
    }

    public float LifeTimeLimit
    {
        get
        {
            // A negative skill lifetime falls back to the table lifetime, e.g. -1 gives
            // Effect.LifeTime while 0 stays 0.
            return m_EffectValue.SkillLifeTime < 0 ? Effect.LifeTime : m_EffectValue.SkillLifeTime;
        }
    }

    public float CoolDown
    {
        get
        {
            return m_EffectValue.CoolDown;
        }
    }

    public int MPCost
    {
        get
        {
            return m_EffectValue.MPCost;
        }
    }

    public int HPPercentCost
    {
        get
        {
            return m_EffectValue.HPPercentCost;
        }
    }

    public int ArrowCost
    {
        get
        {
            return m_EffectValue.ArrowCost;
        }
    }

    public int Rate
    {
        get
        {
            return m_EffectValue.HitPercent;
        }
    }

    public float DelayStartTime
    {
        get
        {
            return Effect.DelayStartTime;
        }
    }

    public int TargetType
    {
        get
        {
            return Effect.TargetType;
        }
    }

    public int StackLimit
    {
        get
        {
            return Effect.StackLimit;
        }
    }

    public bool Actived
    {
        get
        {
            return _Actived;
        }
        set
        {
            // Only a change from inactive to active resets the counters; setting the same value
            // again keeps them.
            if (_Actived == value)
                return;
            if (value)
                Reset();
            _Actived = value;
        }
    }

    public override bool Equals(object obj)
    {
        FightEffect other = (FightEffect)obj;
        if (null == other)
            return false;
        // Equality is by effect ID alone, so two instances built from the same table row compare
        // equal.
        return other.EffectID == this.EffectID;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public int skillIndex { get; private set; }

    public int level { get; private set; }

    /// <summary>
    /// Must run after the constructor; the nested effect and skill get the same level, and the
    /// nested effect may get a different skill index taken from its attributes.
    /// </summary>
    public void Init(int level, int skillIndex)
    {
        this.skillIndex = skillIndex;
        this.level = level;
        // The value row is keyed by the table's ValueID and the level, so the same effect reads
        // different numbers at level 3 than at level 1.
        TELRIRELLoadingState.TryGetEffectValue(Effect.ValueID, level, out m_EffectValue);
        PreCreateEffect(level, skillIndex);
        PreCreateSkill(level, skillIndex);
        PreCreateICtrl();
    }

    public FightEffect(ref EffectTable pEffect, CharController pOwner = null)
    {
        Effect = pEffect;
        Owner = pOwner;

        // Two SFX lists, one for each SFX ID column of the effect table.
        m_SFXTable = new SkillSFXTable[2][];
        m_SFXTable[0] = CommonData.Instance.GetSkillSFXTable(Effect.SFX_ID);
        m_SFXTable[1] = CommonData.Instance.GetSkillSFXTable(Effect.SFX_ID2);

        // Allocated before Actived is set, because the setter calls Reset, which writes all four
        // slots.
        sumAtkStart = new int[4];

        // Starting active runs Reset, so the counters start at zero and the Check_Time timer
        // starts at construction time.
        Actived = true;
    }

    /// <summary>
    /// Marks when the Check_Time countdown last restarted.
    /// </summary>
    private float time;
    private int loseSp;
    public int damage { get; private set; }
    public int kill { get; private set; }
    public int hit { get; private set; }
    public int sumNormalDamage { get; private set; }
    public int sumSkillDamage { get; private set; }
    public int sumDamage { get; private set; }
    public int sumNormalKill { get; private set; }
    public int sumSkillKill { get; private set; }
    public int sumKill { get; private set; }
    public int sumNormalHit { get; private set; }
    public int sumSkillHit { get; private set; }
    public int sumHit { get; private set; }
    public int hurtDamage { get; private set; }
    public int sumHurtDamage { get; private set; }
    public int sumHurt { get; private set; }
    /// <summary>
    /// Skill start counts per slot from OnSkillStart: slots 0 to 2 are read by the SumSkilAttack
    /// conditions and slot 3 by SumPSAttack.
    /// </summary>
    public int[] sumAtkStart;
    /// <summary>
    /// Event flags set by OnHurt, OnDie and OnPCIn, and cleared by Reset and by PayCost when the
    /// matching condition is listed.
    /// </summary>
    private bool hurt;
    private bool dead;
    private bool pcIn;

    /// <summary>
    /// These helpers only report whether the primary list names a type; they do not test the
    /// condition.
    /// </summary>
    public bool CheckConditionExistPreHit()
    {
        return CheckConditionExist((int)ConditionType.PreHit);
    }
    public bool CheckConditionExistSkillAttackEnd()
    {
        return CheckConditionExist((int)ConditionType.SkillAttackEnd);
    }
    public bool CheckConditionExistPassiveNonCheck()
    {
        return CheckConditionExist((int)ConditionType.PassiveNonCheck);
    }
    public bool CheckConditionExistHit()
    {
        return CheckConditionExist((int)ConditionType.Event_Hit);
    }
    public bool CheckConditionExistCombo()
    {
        return CheckConditionExist((int)ConditionType.Event_Combo);
    }
    public bool CheckConditionExistHurt()
    {
        return CheckConditionExist((int)ConditionType.Hurt);
    }
    public bool CheckConditionExistSkillAttack()
    {
        return CheckConditionExist((int)ConditionType.SkillAttack);
    }
    public bool CheckConditionExistNormalAttack()
    {
        return CheckConditionExist((int)ConditionType.NormalAttack);
    }
    public bool CheckConditionExistDead()
    {
        return CheckConditionExist((int)ConditionType.Dead);
    }



    /// <summary>
    /// Linear scan of the primary Condition list only; Condition2 entries are not seen here.
    /// </summary>
    bool CheckConditionExist(int inValue)
    {
        for (int i = 0; i < Effect.Condition.Length; ++i)
        {
            if (Effect.Condition[i] == inValue)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Condition and ConValue are parallel arrays, so the value at the first matching index is
    /// returned, e.g. Condition {A, B} with ConValue {5, 30} gives 30 for B; an absent type gives
    /// 0.
    /// </summary>
    public int GetConditionValue(int inValue)
    {
        for (int i = 0; i < Effect.Condition.Length; ++i)
        {
            if (Effect.Condition[i] == inValue)
                return Effect.ConValue[i];
        }
        return 0;
    }

    public bool CheckCondition(IController iCtrl)
    {
        // Tests the primary conditions against the controller's own attributes.
        return CheckCondition(iCtrl, iCtrl.CharAttr, Effect.Condition, Effect.ConValue);
       }

    public bool CheckCondition(IController iCtrl, CharacterAttribute attacker)
    {
        return CheckCondition(iCtrl, attacker, Effect.Condition, Effect.ConValue);
       }

    public bool CheckCondition2(IController iCtrl)
    {
        // Same test on the second condition set; the dead-state gate in the main overload still
        // reads the primary list.
        return CheckCondition(iCtrl, iCtrl.CharAttr, Effect.Condition2, Effect.ConValue2);
     }

    /// <summary>
    /// Every entry must hold: any failing entry returns false at once, and entry types not handled
    /// below pass. condition and conValue are parallel, so conValue[i] is the threshold for
    /// condition[i].
    /// </summary>
    public bool CheckCondition(IController iCtrl, CharacterAttribute attacker, int[] condition, int[] conValue)
    {
        if (!Actived)
            return false;

        if (Owner == null)
            return false;

        // After OnDie, the effect can pass only if its primary list includes the Dead type,
        // whichever condition set is being tested.
        if (dead)
        {
            if (!CheckConditionExistDead())
                return false;
        }

        if (FightingBehavior.Manager.Instance == null || TELRIRELMainController.Instance == null)
            return false;
        // The shared manager judges the whole list before the per-entry checks below run.
        if (!FightingBehavior.Manager.Instance.Condition(iCtrl, condition, conValue))
            return false;


        for (int i = 0; i < condition.Length; ++i)
        {
            switch (condition[i])
            {
                case (int)ConditionType.None:
                    break;
                case (int)ConditionType.HP_Under:
                    // HP_Under passes only below the value and HP_Over at or above it, e.g. with
                    // 30 an HP of 30 fails Under and passes Over; the SP pair works the same way.
                    if (attacker.HPPersent >= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.HP_Over:
                    if (attacker.HPPersent < conValue[i])
                        return false;
                    break;
                case (int)ConditionType.SP_Over:
                    if (attacker.SPPersent < conValue[i])
                        return false;
                    break;
                case (int)ConditionType.SP_Under:
                    if (attacker.SPPersent >= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.MP_Nothing:
                    if (attacker.MP != 0)
                        return false;
                    break;
                case (int)ConditionType.SP_Lose:
                    if (loseSp <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Check_Time:
                    // ConValue is in milliseconds, e.g. 1500 requires 1.5 s since Reset or PayCost
                    // last set the timer.
                    if (Time.time - time < (conValue[i] * 0.001f))
                        return false;
                    break;
                case (int)ConditionType.Event_Hurt:
                    if (hurt == false)
                        return false;
                    break;
                case (int)ConditionType.Event_Dead:
                    // Event_Hurt and Event_Dead need their flag set since the last PayCost or
                    // Reset.
                    if (dead == false)
                        return false;
                    break;
                case (int)ConditionType.PassiveNonCheck:
                // These types pass here unconditionally; callers test for their presence through
                // the CheckConditionExist helpers.
                case (int)ConditionType.NormalAttack:
                case (int)ConditionType.SkillAttack:
                case (int)ConditionType.Hurt:
                    break;
                case (int)ConditionType.Check_EnemyDis:
                    // Distances are compared as squared lengths, e.g. a value of 5 needs the
                    // nearest target's sqrMagnitude below 25; with no target, both distance checks
                    // fail.
                    IController checkCtrl = Influence.GetNearestTarget(TELRIRELMainController.Instance, 0, iCtrl);
                    if (checkCtrl == null)
                        return false;
                    if ((checkCtrl.UnityTransform.position - iCtrl.UnityTransform.position).sqrMagnitude >= conValue[i] * conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Check_EnemyDisNoEqual:
                    IController checkCtrl2 = Influence.GetNearestTarget(TELRIRELMainController.Instance, 0, iCtrl);
                    if (checkCtrl2 == null)
                        return false;
                    if ((checkCtrl2.UnityTransform.position - iCtrl.UnityTransform.position).sqrMagnitude <= conValue[i] * conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Check_NormalAttackAni:
                    {
                        // The three animation checks need a CharController playing SKILL_01,
                        // SKILL_02 or SKILL_03 respectively.
                        CharController cgm = iCtrl as CharController;
                        if (cgm == null)
                            return false;
                        if (cgm.CharAnimation.PlayingAnimationID != AnimationHandler.AnimationID.SKILL_01)
                            return false;
                        break;
                    }
                case (int)ConditionType.Check_SkillAttackAni1:
                    {
                        CharController cgm = iCtrl as CharController;
                        if (cgm == null)
                            return false;
                        if (cgm.CharAnimation.PlayingAnimationID != AnimationHandler.AnimationID.SKILL_02)
                            return false;
                        break;
                    }
                case (int)ConditionType.Check_SkillAttackAni2:
                    {
                        CharController cgm = iCtrl as CharController;
                        if (cgm == null)
                            return false;
                        if (cgm.CharAnimation.PlayingAnimationID != AnimationHandler.AnimationID.SKILL_03)
                            return false;
                        break;
                    }
                case (int)ConditionType.HaveBuff:
                    // HaveBuff fails when the controller has no Influence to ask.
                    if (iCtrl.Influence == null)
                        return false;
                    if (!iCtrl.Influence.CheckBuff(conValue[i]))
                        return false;
                    break;
                case (int)ConditionType.Event_Combo:
                case (int)ConditionType.Event_Hit:
                    break;
                case (int)ConditionType.Event_OneDamage:
                    // Single-event checks pass at equality, e.g. hit 10 against 10 passes, while
                    // the Sum checks below need strictly more, e.g. sumHit 10 against 10 fails and
                    // 11 passes.
                    if (damage < conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_OneKill:
                    if (kill < conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_OneHit:
                    if (hit < conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumNormalDamage:
                    if (sumNormalDamage <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumSkillDamage:
                    if (sumSkillDamage <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumDamage:
                    if (sumDamage <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumNormalKill:
                    if (sumNormalKill <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumSkillKill:
                    if (sumSkillKill <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumKill:
                    if (sumKill <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumNormalHit:
                    if (sumNormalHit <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumSkillHit:
                    if (sumSkillHit <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumHit:
                    if (sumHit <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.BuffNoExsist:
                    // With no Influence the buff cannot exist, so this check passes.
                    if (iCtrl.Influence == null)
                        break;
                    if (iCtrl.Influence.CheckBuff(conValue[i]))
                        return false;
                    break;
                case (int)ConditionType.SkillAttackEnd:
                case (int)ConditionType.PreHit:
                    break;
                case (int)ConditionType.Event_SumHurt:
                    if (sumHurt <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumSkilAttack1:
                    // Like the single-event checks, skill start counts pass when they equal the
                    // value.
                    if (sumAtkStart[0] < conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumSkilAttack2:
                    if (sumAtkStart[1] < conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumSkilAttack3:
                    if (sumAtkStart[2] < conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_OneHurtMaxHPPercent:
                    // The threshold is a truncated percent of MaxHP, e.g. 20 with MaxHP 1000 gives
                    // 200, so one hit must exceed 200 damage.
                    if (hurtDamage <= (int)(conValue[i] * iCtrl.CharAttr.MaxHP * 0.01f))
                        return false;
                    break;
                case (int)ConditionType.Event_OneHurtMaxHPValue:
                    if (hurtDamage <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumHurtMaxHPPercent:
                    if (sumHurtDamage <= (int)(conValue[i] * iCtrl.CharAttr.MaxHP * 0.01f))
                        return false;
                    break;
                case (int)ConditionType.Event_SumHurtMaxHPValue:
                    if (sumHurtDamage <= conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_SumPSAttack:
                    if (sumAtkStart[3] < conValue[i])
                        return false;
                    break;
                case (int)ConditionType.Event_AllyPCIn:
                    // Needs OnPCIn since the last PayCost or Reset.
                    if (pcIn == false)
                        return false;
                    break;
                case (int)ConditionType.CheckSkillCoolDown:
                    // ConValue is a one-based skill slot. A slot with no skill passes both
                    // cooldown checks; otherwise CheckSkillCoolDown needs the skill ready and
                    // CheckSkillNotCoolDown needs it cooling down.
                    if (Owner.Influence.HaveSkill(conValue[i] - 1) && Owner.Influence.m_Skills[conValue[i] - 1].IsCoolDowning)
                        return false;
                    break;
                case (int)ConditionType.CheckSkillNotCoolDown:
                    if (Owner.Influence.HaveSkill(conValue[i] - 1) && !Owner.Influence.m_Skills[conValue[i] - 1].IsCoolDowning)
                        return false;
                    break;
            }

        }
        return true;
    }

    /// <summary>
    /// Consumes what the primary conditions read after a trigger: timers restart, event flags clear
    /// and cumulative counters drop by their threshold so the surplus carries over, e.g. sumHit 13
    /// with threshold 10 leaves 3. A threshold of 0 zeroes the counter instead. damage, kill and
    /// hit are not touched here; ResetOnEventAttackPoint clears them.
    /// </summary>
    public void PayCost()
    {
        if (Owner == null)
            return;
        for (int i = 0; i < Effect.Condition.Length; ++i)
        {
            switch (Effect.Condition[i])
            {
                case (int)ConditionType.None:
                    break;
                case (int)ConditionType.HP_Under:
                    break;
                case (int)ConditionType.HP_Over:
                    break;
                case (int)ConditionType.SP_Over:
                    break;
                case (int)ConditionType.SP_Under:
                    break;
                case (int)ConditionType.MP_Nothing:
                    break;
                case (int)ConditionType.SP_Lose:
                    loseSp = 0;
                    break;
                case (int)ConditionType.Check_Time:
                    time = Time.time;
                    break;
                case (int)ConditionType.Event_Hurt:
                    hurt = false;
                    break;
                case (int)ConditionType.Event_Dead:
                    dead = false;
                    break;
                case (int)ConditionType.Event_SumNormalDamage:
                    sumNormalDamage = Effect.ConValue[i] == 0 ? 0 : sumNormalDamage - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumSkillDamage:
                    sumSkillDamage = Effect.ConValue[i] == 0 ? 0 : sumSkillDamage - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumDamage:
                    sumDamage = Effect.ConValue[i] == 0 ? 0 : sumDamage - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumNormalKill:
                    sumNormalKill = Effect.ConValue[i] == 0 ? 0 : sumNormalKill - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumSkillKill:
                    sumSkillKill = Effect.ConValue[i] == 0 ? 0 : sumSkillKill - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumKill:
                    sumKill = Effect.ConValue[i] == 0 ? 0 : sumKill - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumNormalHit:
                    sumNormalHit = Effect.ConValue[i] == 0 ? 0 : sumNormalHit - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumSkillHit:
                    sumSkillHit = Effect.ConValue[i] == 0 ? 0 : sumSkillHit - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumHit:
                    sumHit = Effect.ConValue[i] == 0 ? 0 : sumHit - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumHurt:
                    sumHurt = Effect.ConValue[i] == 0 ? 0 : sumHurt - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumSkilAttack1:
                    sumAtkStart[0] = Effect.ConValue[i] == 0 ? 0 : sumAtkStart[0] - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumSkilAttack2:
                    sumAtkStart[1] = Effect.ConValue[i] == 0 ? 0 : sumAtkStart[1] - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumSkilAttack3:
                    sumAtkStart[2] = Effect.ConValue[i] == 0 ? 0 : sumAtkStart[2] - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_OneHurtMaxHPPercent:
                    // Single-hurt conditions clear hurtDamage, so the next trigger needs a fresh
                    // hit.
                    hurtDamage = 0;
                    break;
                case (int)ConditionType.Event_OneHurtMaxHPValue:
                    hurtDamage = 0;
                    break;
                case (int)ConditionType.Event_SumHurtMaxHPPercent:
                    // Subtracts the same truncated MaxHP share that the check used, e.g. 20
                    // percent of 1000 takes 200 off the total.
                    sumHurtDamage = Effect.ConValue[i] == 0 ? 0 : sumHurtDamage - (int)(Effect.ConValue[i] * Owner.CharAttr.MaxHP * 0.01f);
                    break;
                case (int)ConditionType.Event_SumHurtMaxHPValue:
                    sumHurtDamage = Effect.ConValue[i] == 0 ? 0 : sumHurtDamage - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_SumPSAttack:
                    sumAtkStart[3] = Effect.ConValue[i] == 0 ? 0 : sumAtkStart[3] - Effect.ConValue[i];
                    break;
                case (int)ConditionType.Event_AllyPCIn:
                    pcIn = false;
                    break;
            }
        }
    }

    public void ResetOnEventAttackPoint()
    {
        damage = 0;
        kill = 0;
        hit = 0;
    }

    /// <summary>
    /// Overwrites rather than adds, so these values describe one attack at a time for the
    /// single-event conditions.
    /// </summary>
    public void SetOnEventAttackPoint(int damage, int kill, int hit)
    {
        this.damage = damage;
        this.kill = kill;
        this.hit = hit;
    }

    /// <summary>
    /// Each hit, kill or damage event feeds both its own total and the combined total, e.g.
    /// OnNormalHit(2) then OnSkillHit(3) gives sumHit 5.
    /// </summary>
    public void OnNormalHit(int value)
    {
        sumNormalHit += value;
        sumHit += value;
    }

    public void OnSkillHit(int value)
    {
        sumSkillHit += value;
        sumHit += value;
    }

    public void OnNormalKill(int value)
    {
        sumNormalKill += value;
        sumKill += value;
    }

    public void OnSkillKill(int value)
    {
        sumSkillKill += value;
        sumKill += value;
    }

    public void OnNormalDamage(int value)
    {
        sumNormalDamage += value;
        sumDamage += value;
    }

    public void OnSkillDamage(int value)
    {
        sumSkillDamage += value;
        sumDamage += value;
    }

    /// <summary>
    /// sumHurt counts hits, adding 1 whatever the damage, while hurtDamage keeps the latest hit and
    /// sumHurtDamage the running total.
    /// </summary>
    public void OnHurt(int value)
    {
        sumHurt += 1;
        hurt = true;

        hurtDamage = value;
        sumHurtDamage += value;
    }

    public void OnDie()
    {
        dead = true;
    }

    /// <summary>
    /// skillIndex must be 0 to 3, matching the four slots of sumAtkStart.
    /// </summary>
    public void OnSkillStart(int skillIndex)
    {
        sumAtkStart[skillIndex] += 1;
    }

    public void OnPCIn()
    {
        pcIn = true;
    }

    /// <summary>
    /// Returns every counter and flag to zero and restarts the Check_Time timer at the current
    /// time.
    /// </summary>
    public void Reset()
    {
        time = Time.time;
        loseSp = 0;
        damage = 0;
        kill = 0;
        hit = 0;
        sumNormalDamage = 0;
        sumSkillDamage = 0;
        sumDamage = 0;
        sumNormalKill = 0;
        sumSkillKill = 0;
        sumKill = 0;
        sumNormalHit = 0;
        sumSkillHit = 0;
        sumHit = 0;
        sumHurt = 0;
        sumAtkStart[0] = 0;
        sumAtkStart[1] = 0;
        sumAtkStart[2] = 0;
        sumAtkStart[3] = 0;
        hurt = false;
        dead = false;
        pcIn = false;
        hurtDamage = 0;
        sumHurtDamage = 0;
    }

    /// <summary>
    /// Routes a combat event to its counter. For AttackStart, val is the slot index; Die and PCIn
    /// ignore val, and other record types change nothing.
    /// </summary>
    public void Record(Influence.RecordType type, int val)
    {
        switch (type)
        {
            case Influence.RecordType.Hurt:
                OnHurt(val);
                break;
            case Influence.RecordType.Die:
                OnDie();
                break;
            case Influence.RecordType.NormalDamage:
                OnNormalDamage(val);
                break;
            case Influence.RecordType.SkillDamage:
                OnSkillDamage(val);
                break;
            case Influence.RecordType.NormalKill:
                OnNormalKill(val);
                break;
            case Influence.RecordType.SkillKill:
                OnSkillKill(val);
                break;
            case Influence.RecordType.NormalHit:
                OnNormalHit(val);
                break;
            case Influence.RecordType.SkillHit:
                OnSkillHit(val);
                break;
            case Influence.RecordType.AttackStart:
                OnSkillStart(val);
                break;
            case Influence.RecordType.PCIn:
                OnPCIn();
                break;
        }
    }

    public FightEffect pPreCreateEffect
    {
        get;
        private set;
    }

    /// <summary>
    /// Picks a nested effect ID from the attributes by skill type, with -1 meaning none; e.g. type
    /// 100 with effect type 13 takes Attr2 as the ID and passes Attr1 on as the skill index. Types
    /// 111 and 800 parse a string attribute, so it must hold an integer or int.Parse throws.
    /// </summary>
    private void PreCreateEffect(int level, int skillIndex)
    {
        int effectID = -1;
        switch (this.SkillType)
        {
            case 100:
                {
                    switch (this.EffectType)
                    {
                        case 10:
                            effectID = this.Attr1;
                            break;
                        case 13:
                            effectID = this.Attr2;
                            skillIndex = this.Attr1;
                            break;
                    }
                }
                break;
            case 109:
                effectID = this.Attr1;
                break;
            case 111:
                effectID = int.Parse(this.StringAttr2);
                break;
            case 800:
                effectID = int.Parse(this.StringAttr1);
                break;
        }

        // No nested effect is made for other skill types, or for type 100 when the effect type is
        // neither 10 nor 13.
        if (effectID == -1)
            return;

        // An ID missing from the effect table is logged and skipped, leaving pPreCreateEffect
        // unchanged.
        if (!CommonData.Instance.mEffectTable.HasKey(effectID))
        {
            DebugFight.LogError(effectID + " is not exist");
            return;
        }

        // The nested effect runs Init too, so its own skill type may pre-create a further level.
        EffectTable eft = new EffectTable(effectID);
        pPreCreateEffect = new FightEffect(ref eft, Owner);
        pPreCreateEffect.Init(level, skillIndex);
    }

    public FightSkill pPreCreateSkill
    {
        get;
        private set;
    }

    /// <summary>
    /// Skill types 106 and 302 take the skill ID from Attr2 and 700 takes it from Attr1; an ID
    /// missing from the skill table is logged and skipped.
    /// </summary>
    private void PreCreateSkill(int level, int skillIndex)
    {
        int skillID = -1;
        switch (this.SkillType)
        {
            case 106:
            case 302:
                skillID = this.Attr2;
                break;
            case 700:
                skillID = this.Attr1;
                break;
        }

        if (skillID == -1)
            return;

        if (!CommonData.Instance.mSkillTable.HasKey(skillID))
        {
            DebugFight.LogError(skillID + " is not exist");
            return;
        }

        // The pre-created skill receives the same owner, level and skill index as this effect.
        pPreCreateSkill = new FightSkill(CommonData.Instance.GetSkill(skillID), Owner, level, skillIndex);
    }

    public bool NoneCondition
    {
        get
        {
            // True only for a single None entry, e.g. {None, HP_Under} gives false.
            return (Effect.Condition.Length == 1 && Effect.Condition[0] == (int)ConditionType.None);
        }
    }


    public PCController pPreCreatePCtrl
    {
        get;
        private set;
    }

    /// <summary>
    /// Runs once per instance, and only for skill type 400 with a nonzero Attr2. Owner must be a
    /// PCController, because its team type is copied and it is registered with the new controller
    /// as an exchange pair.
    /// </summary>
    private void PreCreateICtrl()
    {
        if (pPreCreatePCtrl != null)
        {
            Debug.Log("allready have pPreCreateIctrl .");
            return;
        }
        if (this.SkillType != 400)
            return;

        if (Attr2 == 0)
            return;
        // Attr1 and Attr2 go to CharMaker unchanged; if the created object has no PCController,
        // the remaining setup is skipped.
        pPreCreatePCtrl = CharMaker.CreateExChangeCtrl(Attr1,Attr2,Owner).GetComponent<PCController>();

        if (pPreCreatePCtrl == null)
            return;
        // Copies the owner's equipment attributes onto the new controller before hiding it.
        pPreCreatePCtrl.CharAttr.CloneEquipAttr(this.Owner.CharAttr);
        pPreCreatePCtrl.gameObject.SetActive(false);
        pPreCreatePCtrl.teamType = (this.Owner as PCController).teamType;
        pPreCreatePCtrl.TeamIndex = -1;

        pPreCreatePCtrl.AddMoveController();

        TELRIRELMainController.Instance.SetExchange(this.Owner as PCController, pPreCreatePCtrl);
    }

    public int Power
    {
        get
        {
            // Skill type 101 computes power from Attr1 and Value, 500 takes AD or AP by the
            // owner's normal attack type, and every other type gives 0.
            int power = 0;
            if (SkillType == 101)
            {
                // Compute101TypeValue writes its result through the out parameter, using Attr1,
                // the level value and the owner's attributes.
                FightingFomula.Compute101TypeValue(Attr1, Value, Owner.CharAttr, out power);
            }
            else if (SkillType == 500)
            {
                power = Owner.CharAttr.m_eNormalAttackType == HeroData.ENormalAttackType.Normal ? Owner.CharAttr.AD : Owner.CharAttr.AP;
            }
            return power;
        }
    }
}
