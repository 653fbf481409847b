/*
 * Timed combat effects attached to a character: each buff copies its parameters from a
 * FightEffect, shows pooled effects and sounds on the owner, changes the owner's attributes or
 * state, and reverts those changes. A buff is built, switched on with Active, advanced once per
 * frame by Update, and switched off with UnDo. Update accumulates LifeTime from Time.deltaTime
 * scaled by PauseController.Instance.TimeFlowSpeed, which IsExpired compares against
 * LifeTimeLimit. StackUP re-runs UnDo and Active around the stack increment so that amounts
 * multiplied by CurStack are removed and reapplied at the new count. DeBuff also exposes
 * per-action limits and speed multipliers that are reported only while it is active.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game
{
    public abstract class Buff
    {
        /// <summary>
        /// With a null pFEffect only Owner, Flag and the two lists are set; every effect field
        /// keeps its default of zero or null.
        /// </summary>
        public Buff(CharController pOwner, FightEffect pFEffect, BuffFlag flag)
        {
            Owner = pOwner;
            Flag = flag;
            if (pFEffect != null)
            {
                EffectID = pFEffect.EffectID;
                SkillType = pFEffect.SkillType;
                EffectType = pFEffect.EffectType;
                Attr1 = pFEffect.Attr1;
                Attr2 = pFEffect.Attr2;
                StringAttr1 = pFEffect.StringAttr1;
                StringAttr2 = pFEffect.StringAttr2;
                Value = pFEffect.Value;

                // Each new buff starts at zero elapsed time and one stack, so its first Active
                // applies a single stack's worth.
                LifeTime = 0.0f;
                LifeTimeLimit = pFEffect.LifeTimeLimit;
                CurStack = 1;
                StackLimit = pFEffect.StackLimit;

                // Arrays are reference types, so this buff and pFEffect share the same jagged
                // array rather than separate copies.
                m_SFXTable = pFEffect.m_SFXTable;
            }

            // Both lists are created even without a FightEffect, so Display, UnDo and the pause
            // and play methods can always iterate them.
            SFXs = new List<GameSFX>();
            SEs = new List<AudioObject>();
        }

        public CharController Owner { get; set; }
        public BuffFlag Flag { get; private set; }
        /// <summary>
        /// Subclasses set this in Active and clear it in UnDo; Update and the DeBuff getters only
        /// do their work while it is true.
        /// </summary>
        public bool IsActived { get; protected set; }

        // FightEffect
        public int EffectID { get; private set; }
        public int SkillType { get; private set; }	//战斗效果分类(1：物理；2：魔法；3：补助)：Conf.IFightEffect.SkillType
        public int EffectType { get; private set; }     //次级分类
        public int Attr1 { get; private set; }          //属性值1
        public int Attr2 { get; private set; }          //属性值2：1：加法 2：比例
        public string StringAttr1 { get; private set; }	//-- 不够用的扩展一下
        public string StringAttr2 { get; private set; }
        /// <summary>
        /// Only SpecialBuff.UpdateActiveValue increments this, and nothing shown here resets it.
        /// </summary>
        public int CurActiveValue { get; protected set; }    //效果生效的计数
        public int Value { get; private set; }          //效果值
        public float LifeTime { get; protected set; }        //效果持续时间
        public float LifeTimeLimit { get; private set; }     //效果限额
        public int CurStack { get; set; }
        public int StackLimit { get; private set; }

        /// <summary>
        /// With StackLimit at 0 or 1, the initial CurStack of 1 already meets the limit, so StackUP
        /// never adds a stack; with StackLimit 3, stacks go 1, 2, 3 and then stop.
        /// </summary>
        public bool IsReachStackLimit
        {
            get { return CurStack >= StackLimit; }
        }

        /// <summary>
        /// Filled by Display and emptied by UnDo, which stops every entry before clearing.
        /// </summary>
        public List<GameSFX> SFXs;

        /// <summary>
        /// Only looping sounds are kept here; one-shot sounds are started and never tracked, so
        /// UnDo and the pause and play methods cannot reach them.
        /// </summary>
        public List<AudioObject> SEs;

        /// <summary>
        /// Row 0 is shown by the base Active; SpecialBuff shows row 1 when it is activated with a
        /// nonzero condition value.
        /// </summary>
        public SkillSFXTable[][] m_SFXTable;

        /// <summary>
        /// Creates one pooled buff effect on the owner for every table entry, then plays the
        /// entry's sound: Once uses category 3 and is not stored, Loop uses category 4 and is
        /// stored in SEs, and any other sound type plays nothing.
        /// </summary>
        public void Display(SkillSFXTable[] SkillSFXTables)
        {
            for (int i = 0; i < SkillSFXTables.Length; ++i)
            {
                SkillSFXTable item = SkillSFXTables[i];

                SFXs.Add(Owner.CharAnimation.CreateCharacterPoolSFX(item.SFXName, item.eTransformType, AnimationHandler.ESFXType.Buff));

                switch (item.eSEType)
                {
                    case ESEType.Once:
                        TELRIRELMainController.Instance.PlayObjectSound(Owner, Owner.gameObject, item.SEName,
                      GameSoundManager.SEFolderPath, GameSoundManager.DefaultCategories[3], 0.0f, false);
                        break;
                    case ESEType.Loop:
                        AudioObject LoopSE = TELRIRELMainController.Instance.PlayObjectSound(Owner, Owner.gameObject, item.SEName,
                       GameSoundManager.SEFolderPath, GameSoundManager.DefaultCategories[4], 0.0f, true);
                        if (LoopSE == null)
                        {
                            // This continue belongs to the for loop, so a loop sound that failed
                            // to start is skipped and never added to SEs.
                            continue;
                        }
                        SEs.Add(LoopSE);
                        break;
                }
            }
        }

        public abstract bool IsExpired { get; }

        /// <summary>
        /// The base version only shows row 0 of the effect table and ignores iConValue; subclasses
        /// apply their actual effect. A null Owner skips the visuals.
        /// </summary>
        public virtual void Active(int iConValue)
        {
            if (Owner != null)
            {
                Display(m_SFXTable[0]);
            }
        }

        /// <summary>
        /// Pauses only the stored looping sounds; visual effects keep running, and null entries are
        /// skipped.
        /// </summary>
        public void PauseLoopSEs()
        {
            for (int i = 0; i < SEs.Count; ++i)
            {
                AudioObject item = SEs[i];
                if (item == null)
                {
                    continue;
                }
                item.Pause(1.0f);
            }
        }

        /// <summary>
        /// Resumes the same stored looping sounds that PauseLoopSEs paused.
        /// </summary>
        public void PlayLoopSEs()
        {
            for (int i = 0; i < SEs.Count; ++i)
            {
                AudioObject item = SEs[i];
                if (item == null)
                {
                    continue;
                }
                item.Play(1.0f);
            }
        }

        /// <summary>
        /// Stops every tracked visual effect and looping sound and then clears both lists, so a
        /// later Active starts with empty lists instead of adding to old entries. Subclasses call
        /// this first and then revert their own changes.
        /// </summary>
        public virtual void UnDo()
        {
            for (int i = 0; i < SFXs.Count; ++i)
            {
                GameSFX item = SFXs[i];

                if (item == null)
                {
                    continue;
                }
                item.StopNotImmediate();
            }
            // Clearing here is what keeps repeated Active and UnDo cycles, as StackUP runs them,
            // from piling up stale effect handles.
            SFXs.Clear();

            for (int i = 0; i < SEs.Count; ++i)
            {
                AudioObject item = SEs[i];

                if (item == null)
                {
                    continue;
                }

                item.Stop(1.0f);
            }
            SEs.Clear();
        }

        public abstract void Update();

        /// <summary>
        /// Only restarts the duration; GutsBuff widens this to reset its activation state as well.
        /// </summary>
        public virtual void ResetBuff()
        {
            LifeTime = 0.0f;
        }

        /// <summary>
        /// The order matters: UnDo removes what was applied at the old stack count, the increment
        /// raises CurStack, ResetBuff restarts the duration, and Active reapplies at the new count.
        /// With AttackSpeedUpBuff and Value 10, one stack adds 0.10; StackUP subtracts 0.10, sets
        /// CurStack to 2, and adds 0.20.
        /// </summary>
        public virtual void StackUP()
        {
            if (IsReachStackLimit)
            {
                return;
            }
            UnDo();
            CurStack++;
            ResetBuff();
            Active(0);
        }
    }

    // 持续型Buff(可驱散Buff)
    public class HealBuff : Buff
    {
        /// <summary>
        /// Applies its whole effect at the moment Active runs; it never expires and does nothing
        /// per frame. Its Active does not call the base, so no effect table is shown, and IsActived
        /// is never set.
        /// </summary>
        public HealBuff(FightEffect pFEffect, CharController pOwner)
            : base(pOwner, pFEffect, BuffFlag.NONE)
        {}

        public override bool IsExpired
        {
            get { return false; }
        }

        public override void Active(int iConValue)
        {
            // Any EffectType other than 4 or 5 makes Active do nothing.
            switch (EffectType)
            {
                case 4: // Heal_HP
                    this._HealHP();
                    break;

                case 5: // Heal_SP
                    this._HealSP();
                    break;
            }
        }

        public override void Update()
        {}

        private void _HealHP()
        {
            // A dead owner is not healed.
            if (Owner.IsDead)
            {
                return;
            }

            int iHealHP;
            // Fills iHealHP from the Attr2 selector, the Value and the owner's attributes; the
            // result is per stack.
            FightingFomula.Compute101TypeValue(Attr2, Value, Owner.CharAttr, out iHealHP);

            // The per-stack heal is multiplied by CurStack: 50 per stack at 3 stacks adds 150 to
            // current HP. Because StackUP calls Active again, each stack-up heals once more at the
            // new stack count.
            Owner.SetHP(Owner.CharAttr.HP + (iHealHP * this.CurStack));
        }

        /// <summary>
        /// Adds directly to the MP field instead of going through a setter as _HealHP does, and it
        /// has no dead-owner check.
        /// </summary>
        private void _HealSP()
        {
            int iHealHP;
            FightingFomula.Compute101TypeValue(Attr2, Value, Owner.CharAttr, out iHealHP);

            Owner.CharAttr.MP += iHealHP * CurStack;
        }
    }

    /// <summary>
    /// Adds a computed bonus to one of the owner's bonus attributes while active, and removes it on
    /// UnDo. A LifeTimeLimit of 0 keeps it active indefinitely.
    /// </summary>
    public class AttrBuff : Buff
    {
        /// <summary>
        /// The exact amount added by the last application, already multiplied by CurStack, so UnDo
        /// subtracts the same number even if the owner's attributes have changed since.
        /// </summary>
        int value;
        public AttrBuff(FightEffect pFEffect, CharController pOwner)
			: base(pOwner, pFEffect, BuffFlag.NONE)
		{
		}

        public override bool IsExpired
        {
            // A zero limit means the buff never expires; otherwise it expires once accumulated
            // time reaches the limit.
            get { return (LifeTimeLimit == 0 ? false : LifeTime >= LifeTimeLimit); }
        }

        public override void Update()
        {
            if (!IsActived)
            {
                return;
            }

            // Time is scaled by the global flow speed, so at a speed of 0.5 a 10-second buff lasts
            // 20 real seconds.
            LifeTime += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
        }

        /// <summary>
        /// The visuals from the base are shown on every call, but the attribute change is applied
        /// only when the buff is not already active, so a second Active without an UnDo in between
        /// does not double the bonus.
        /// </summary>
        public override void Active(int iConValue)
        {
            base.Active(iConValue);
            if (!IsActived)
            {
                // In this class Attr1 is what goes to the formula as its selector, while Attr2
                // chooses which attribute receives the result.
                FightingFomula.Compute101TypeValue(Attr1, Value, Owner.CharAttr, out value);

                // For example, 20 per stack at 2 stacks stores 40.
                value = value * CurStack;
                // EffectType 2 also adds an icon keyed by StringAttr1 to the game UI; UnDo closes
                // the same icon.
                switch (EffectType)
                {
                    case 2:
                    Scene3D.Scene3DInstance.GameUI.WorldBossAddIcon(Owner, StringAttr1);
                    break;
                }
                // An Attr2 value not listed below, such as 9, 11, 12 or anything above 25, changes
                // no attribute, but the buff is still marked active.
                switch (Attr2)
                {
                    case 0:
                        {
                            // The HP fraction is captured before the change and restored after it,
                            // so if the change moves maximum HP the owner keeps the same fraction;
                            // an owner at 50% stays at 50%. The STR, INT, AGI, VIT and MaxHP cases
                            // follow this pattern, and MaxMP does the same with MP.
                            float preHPPer = Owner.CharAttr.GetHPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.STR, value);
                            Owner.CharAttr.SetHPPercentage(preHPPer);
                        }
                        break;
                    case 1:
                        {
                            float preHPPer = Owner.CharAttr.GetHPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.INT, value);
                            Owner.CharAttr.SetHPPercentage(preHPPer);
                        }
                        break;
                    case 2:
                        {
                            float preHPPer = Owner.CharAttr.GetHPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.AGI, value);
                            Owner.CharAttr.SetHPPercentage(preHPPer);
                        }
                        break;
                    case 3:
                        {
                            float preHPPer = Owner.CharAttr.GetHPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.VIT, value);
                            Owner.CharAttr.SetHPPercentage(preHPPer);
                        }
                        break;
                    case 4:
                        // Cases 4 and 21 both raise HP_RECOVER, and cases 5 and 22 both raise
                        // MP_RECOVER.
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.HP_RECOVER, value);
                        break;
                    case 5:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MP_RECOVER, value);
                        break;
                    case 6:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.CRI, value);
                        break;
                    case 7:
                        // MR and AR live in the float bonus table, so the integer amount is
                        // widened to a float here.
                        Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.MR, value);
                        break;
                    case 8:
                        Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.AR, value);
                        break;
                    case 10:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MaxArrow, value);
                        // Besides raising the maximum, current arrows grow by the raw Value times
                        // CurStack, not by the computed amount; UnDo only removes the maximum
                        // bonus, so these arrows are not taken back.
                        Owner.CharAttr.Arrow += this.Value * CurStack;
                        break;
                    case 13:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MoreAD, value);
                        break;
                    case 14:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MoreAP, value);
                        break;
                    case 15:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.ARP, value);
                        break;
                    case 16:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MRP, value);
                        break;
                    case 17:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.CRIADDamage, value);
                        break;
                    case 18:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.CRIAPDamage, value);
                        break;
                    case 19:
                        {
                            float preHPPer = Owner.CharAttr.GetHPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MaxHP, value);
                            Owner.CharAttr.SetHPPercentage(preHPPer);
                        }
                        break;
                    case 20:
                        {
                            float preMPPer = Owner.CharAttr.GetMPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MaxMP, value);
                            Owner.CharAttr.SetMPPercentage(preMPPer);
                        }
                        break;
                    case 21:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.HP_RECOVER, value);
                        break;
                    case 22:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MP_RECOVER, value);
                        break;
                    case 23:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.AD, value);
                        break;
                    case 24:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.AP, value);
                        break;
                    case 25:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.Aggro, value);
                        break;
                }
            }
             // Set only after the guard above has been evaluated, so the first call applies the
             // bonus and later calls only refresh the visuals.
             IsActived = true;
        }

        /// <summary>
        /// Removes exactly the cached value from the same attribute that Active chose. Each case
        /// here has to stay in step with the matching case in Active, or the bonus is left applied
        /// or removed twice.
        /// </summary>
        public override void UnDo()
        {
            base.UnDo();
            // Reverting only when active means a second UnDo in a row changes no attributes.
            if (IsActived)
            {
                switch (EffectType)
                {
                    case 2:
                        Scene3D.Scene3DInstance.GameUI.WorldBossCloseIcon(Owner, StringAttr1);
                        break;
                }
                switch (Attr2)
                {
                    case 0:
                        {
                            float preHPPer = Owner.CharAttr.GetHPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.STR, -(value));
                            Owner.CharAttr.SetHPPercentage(preHPPer);
                        }
                        break;
                    case 1:
                        {
                            float preHPPer = Owner.CharAttr.GetHPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.INT, -(value));
                            Owner.CharAttr.SetHPPercentage(preHPPer);
                        }
                        break;
                    case 2:
                        {
                            float preHPPer = Owner.CharAttr.GetHPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.AGI, -(value));
                            Owner.CharAttr.SetHPPercentage(preHPPer);
                        }
                        break;
                    case 3:
                        {
                            float preHPPer = Owner.CharAttr.GetHPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.VIT, -(value));
                            Owner.CharAttr.SetHPPercentage(preHPPer);
                        }
                        break;
                    case 4:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.HP_RECOVER, -(value));
                        break;
                    case 5:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MP_RECOVER, -(value));
                        break;
                    case 6:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.CRI, -(value));
                        break;
                    case 7:
                        Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.MR, -(value));
                        break;
                    case 8:
                        Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.AR, -(value));
                        break;
                    case 10:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MaxArrow, -(value));
                        break;
                    case 13:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MoreAD, -(value));
                        break;
                    case 14:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MoreAP, -(value));
                        break;
                    case 15:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.ARP, -(value));
                        break;
                    case 16:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MRP, -(value));
                        break;
                    case 17:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.CRIADDamage, -(value));
                        break;
                    case 18:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.CRIAPDamage, -(value));
                        break;
                    case 19:
                        {
                            float preHPPer = Owner.CharAttr.GetHPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MaxHP, -(value));
                            Owner.CharAttr.SetHPPercentage(preHPPer);
                        }
                        break;
                    case 20:
                        {
                            float preMPPer = Owner.CharAttr.GetMPPercentage();
                            Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MaxMP, -(value));
                            Owner.CharAttr.SetMPPercentage(preMPPer);
                        }
                        break;
                    case 21:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.HP_RECOVER, -(value));
                        break;
                    case 22:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.MP_RECOVER, -(value));
                        break;
                    case 23:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.AD, -(value));
                        break;
                    case 24:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.AP, -(value));
                        break;
                    case 25:
                        Owner.CharAttr.m_bonusIntAttr.AddValue(CharIntAttr.AttrType.Aggro, -(value));
                        break;
                }
            }
            // Cleared so that the next Active, for example the one run by StackUP, passes the
            // guard and applies the bonus again.
            IsActived = false;
        }
    }

    /// <summary>
    /// Raises armour or magic resistance by an amount taken from the owner's base attributes or
    /// from Value, multiplied by CurStack.
    /// </summary>
    public class DefUpBuff : Buff
    {
        public DefUpBuff(FightEffect pFEffect, CharController pOwner)
            : base(pOwner, pFEffect, BuffFlag.NONE)
        {
            LifeTime = 0.0f;
        }

        public override bool IsExpired
        {
            // There is no zero check here, so a LifeTimeLimit of 0 reports expired at once,
            // because LifeTime 0 is already at least 0.
            get { return LifeTime >= LifeTimeLimit; }
        }

        public override void Update()
        {
            if (IsActived)
            {
                LifeTime += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
            }
        }

        /// <summary>
        /// Attr1 values 0 to 3 take a percentage of the owner's base STR, INT, AGI or VIT with
        /// integer division: STR 250 with Value 12 gives 3000 / 100 = 30. Attr1 4 uses Value as a
        /// flat amount, and any other value gives 0. Callers pass the field Attr1, which the
        /// parameter hides.
        /// </summary>
        private int GetAtrValue(int Attr1)
        {
            int iValue = 0;

            switch (Attr1)
            {
                case 0:
                    iValue = Owner.CharAttr.m_oriIntAttr.GetValue(CharIntAttr.AttrType.STR) * Value / 100;
                    break;
                case 1:
                    iValue = Owner.CharAttr.m_oriIntAttr.GetValue(CharIntAttr.AttrType.INT) * Value / 100;
                    break;
                case 2:
                    iValue = Owner.CharAttr.m_oriIntAttr.GetValue(CharIntAttr.AttrType.AGI) * Value / 100;
                    break;
                case 3:
                    iValue = Owner.CharAttr.m_oriIntAttr.GetValue(CharIntAttr.AttrType.VIT) * Value / 100;
                    break;
                case 4:
                    iValue = Value;
                    break;
            }
            return iValue;
        }

        /// <summary>
        /// There is no guard on IsActived here, so every call adds the amount again; EffectType 0
        /// targets AR, 1 targets MR, and other types add nothing.
        /// </summary>
        public override void Active(int iConValue)
        {
            base.Active(iConValue);
            IsActived = true;
            switch (EffectType)
            {
                case 0:
                    Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.AR, GetAtrValue(Attr1) * CurStack);
                    break;
                case 1:
                    Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.MR, GetAtrValue(Attr1) * CurStack);
                    break;
            }
        }

        /// <summary>
        /// The amount is recomputed from the current base attribute instead of a stored figure, so
        /// it matches what Active added only while that attribute and CurStack are unchanged.
        /// StackUP keeps CurStack matched by calling UnDo before the increment.
        /// </summary>
        public override void UnDo()
        {
            base.UnDo();
            IsActived = false;

            switch (EffectType)
            {
                case 0:
                    Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.AR, -1 * GetAtrValue(Attr1) * CurStack);
                    break;
                case 1:
                    Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.MR, -1 * GetAtrValue(Attr1) * CurStack);
                    break;
            }


        }
    }

    /// <summary>
    /// Adds a percentage bonus to attack speed (Attr1 1) or movement speed (Attr1 2) for its
    /// duration; a zero LifeTimeLimit keeps it indefinitely.
    /// </summary>
    public class AttackSpeedUpBuff : Buff
    {
        public AttackSpeedUpBuff(FightEffect pFEffect, CharController pOwner)
            : base(pOwner, pFEffect, BuffFlag.NONE)
        {}

        public override bool IsExpired
        {
            get { return (LifeTimeLimit == 0 ? false : LifeTime >= LifeTimeLimit); }
        }

        public override void Update()
        {
            if (IsActived)
            {
                LifeTime += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
            }
        }

        public override void Active(int iConValue)
        {
            base.Active(iConValue);

            // Value is read as a percentage per stack: Value 15 at 2 stacks gives 0.30. There is
            // no IsActived guard, so repeated calls add the bonus again.
            float fPer = Value * this.CurStack * 0.01f;
            switch (Attr1)
            {
                case 1:
                    Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.AtkSpeed, fPer);
                    break;
                case 2:
                    Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.MoveSpeed, fPer);
                    break;
            }
            IsActived = true;
        }

        public override void UnDo()
        {
            base.UnDo();

            // Recomputed with the current CurStack, which matches the applied amount because
            // StackUP calls UnDo before raising the stack.
            float fPer = Value * CurStack * 0.01f;
            switch (Attr1)
            {
                case 1:
                    Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.AtkSpeed, -(fPer));
                    break;
                case 2:
                    Owner.CharAttr.m_bonusFloatAttr.AddValue(CharFloatAttr.AttrType.MoveSpeed, -(fPer));
                    break;
            }
            IsActived = false;
        }
    }

    /// <summary>
    /// Its Flag is cast from the effect's Attr1, so pFEffect has to be non-null or the base call
    /// throws a NullReferenceException. It never expires, does nothing per frame, and has no Active
    /// of its own beyond the base visuals.
    /// </summary>
    public class Resistance : Buff
    {
        public Resistance(FightEffect pFEffect, CharController pOwner)
            : base(pOwner, pFEffect, (BuffFlag)pFEffect.Attr1)
        {}

        public override bool IsExpired
        {
            get { return false; }
        }

        public override void Update()
        {}
    }

    /// <summary>
    /// Carries the ADDITION_DAMAGE flag and only tracks activation and duration; its damage effect
    /// is not applied in this class.
    /// </summary>
    public class AdditionDamageBuff : Buff
    {
		public AdditionDamageBuff(FightEffect pFEffect, CharController pOwner)
            : base(pOwner, pFEffect, BuffFlag.ADDITION_DAMAGE)
        {
            LifeTime = 0.0f;
        }

        public override bool IsExpired
        {
            get { return (LifeTimeLimit == 0 ? false : LifeTime >= LifeTimeLimit); }
        }

        public override void Update()
        {
            // When SkillType is 100, LifeTime never advances, so the buff stays unexpired for as
            // long as it is active.
            if (IsActived && SkillType != 100)
			{
				LifeTime += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
			}
        }

        public override void Active(int iConValue)
        {
			base.Active(iConValue);
			IsActived = true;
        }

        public override void UnDo()
        {
			base.UnDo();
            IsActived = false;
        }
    }

    /// <summary>
    /// A status effect that can block actions, scale movement and motion speed, or deal damage over
    /// time, depending on the flag cast from Attr1. As with Resistance, pFEffect has to be
    /// non-null.
    /// </summary>
    public class DeBuff : Buff
    {
        public enum ELimitType
        {
            Move,
            Dodge,
            Face,
            Skill,
            Attack,
            Emo,
            /// <summary>
            /// Count is not a real limit; it sizes the limits array, just as ESpeedType.Count sizes
            /// speeds.
            /// </summary>
            Count
        }
        public enum ESpeedType 
        { 
            MoveSpeed, 
            MotionSpeed, 
            Count 
        }

        public DeBuff(FightEffect pFEffect, CharController pOwner)
            : base(pOwner, pFEffect, (BuffFlag)pFEffect.Attr1)
        {
            // The arrays are built and filled in the constructor, but GetLimit and GetSpeed return
            // neutral answers until Active runs.
            limits = new bool[(int)ELimitType.Count];
            speeds = new float[(int)ESpeedType.Count];

            _SetupFlags();
        }

        /// <summary>
        /// While inactive, every limit reads as false no matter what the array holds.
        /// </summary>
        public bool GetLimit(ELimitType eLimitType)
        {
            if (!IsActived)
            {
                return false;
            }
            return limits[(int)eLimitType];
        }
        
        /// <summary>
        /// While inactive, every speed reads as 1.0, which leaves speed unchanged; while active,
        /// FREEZE gives 0.
        /// </summary>
        public float GetSpeed(ESpeedType eSpeedType)
        {
            if (!IsActived)
            {
                return 1.0f;
            }
            return speeds[(int)eSpeedType];
        }

        public override bool IsExpired
        {
            // As with DefUpBuff, there is no zero check, so a LifeTimeLimit of 0 counts as expired
            // immediately.
            get { return LifeTime >= LifeTimeLimit; }
        }

        /// <summary>
        /// True only for POISON, BURN, BLEED and FROSTBITE, as set by _SetupFlags.
        /// </summary>
        public bool DoDot { get; private set; }

        /// <summary>
        /// Duration always advances while active; damage-over-time ticks also build up in
        /// ActiveTimeCounter and fire one hit each time it reaches ActiveTimeLimit.
        /// </summary>
        public override void Update()
        {
            if (!IsActived)
			{
				return;
			}
            
            LifeTime += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;

            if (!DoDot)
                return;

            ActiveTimeCounter += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
            if (ActiveTimeCounter < ActiveTimeLimit)
            {
                return;
            }
            // The counter restarts at zero rather than keeping the overshoot, so ticks land at
            // intervals of at least one second of scaled time.
            ActiveTimeCounter = 0.0f;

            // While the owner's animation is invincible, the tick is dropped, not delayed, because
            // the counter has already been reset.
            if (Owner.CharAnimation.Invincible)
			{
				return;
			}
            
            // The damage is built from Value; under the global invincible switch the interaction
            // still goes through, but with zero damage and no damage board.
            InterActiveInfo info = FightingFomula.DeBuffInfo(Owner, Value);
			if (TELRIRELMainController.Instance.invincible)
			{
				info.m_iDamage = 0;
				info.m_bShowDamageBoard = false;
			}
            Owner.InterAct(info);
            
        }

        /// <summary>
        /// _SetupFlags runs again because UnDo resets both arrays to neutral values, so a buff
        /// reactivated by StackUP would otherwise lose its limits and speeds.
        /// </summary>
        public override void Active(int iConValue)
        {
            base.Active(iConValue);
            IsActived = true;
            _SetupFlags();
            Owner.CharAnimation.RefreshSpeed();
            // Filling the counter to the limit makes a damage-over-time buff tick on the very
            // first Update after activation, then about once per second of scaled time.
            ActiveTimeCounter = ActiveTimeLimit;
            
            // A dizzy owner is also put back into its waiting state as the stun begins.
            if(Flag == BuffFlag.DIZZY)
            {
                Owner.ResetToWait();
            }
            Owner.UpdateHUDBuff();
        }

        /// <summary>
        /// Both IsActived and the reset arrays return the owner to neutral, and the speed refresh
        /// and HUD update repeat the same steps Active performed.
        /// </summary>
        public override void UnDo()
        {
            base.UnDo();
            IsActived = false;
            _RecoverOwnerFlags();
            Owner.CharAnimation.RefreshSpeed();
            Owner.UpdateHUDBuff();
        }

        /// <summary>
        /// Writes the same neutral values that the damage-over-time flags use: no limits and both
        /// speeds at 1.0.
        /// </summary>
        private void _RecoverOwnerFlags()
        {
            limits[(int)ELimitType.Move] = false;
            limits[(int)ELimitType.Dodge] = false;
            limits[(int)ELimitType.Face] = false;
            limits[(int)ELimitType.Skill] = false;
            limits[(int)ELimitType.Attack] = false;
            limits[(int)ELimitType.Emo] = false;

            speeds[(int)ESpeedType.MoveSpeed] = 1.0f;
            speeds[(int)ESpeedType.MotionSpeed] = 1.0f;
        }

        /// <summary>
        /// Runs from the constructor and on each Active. A flag not listed here leaves every limit false and
        /// both speeds at the array default of 0.
        /// </summary>
        private void _SetupFlags()
        {
            switch (Flag)
            {
                // FREEZE blocks every action and zeroes both speeds; DIZZY below blocks the same
                // actions and movement but keeps motion speed at 1.0.
                case BuffFlag.FREEZE:
                    {
                        DoDot = false;
                        limits[(int)ELimitType.Move] = true;
                        limits[(int)ELimitType.Dodge] = true;
                        limits[(int)ELimitType.Face] = true;
                        limits[(int)ELimitType.Skill] = true;
                        limits[(int)ELimitType.Attack] = true;
                        limits[(int)ELimitType.Emo] = true;
                        
                        speeds[(int)ESpeedType.MoveSpeed] = 0.0f;
                        speeds[(int)ESpeedType.MotionSpeed] = 0.0f;
                    }
                    break;
                // The damage-over-time flags block nothing and leave speed unchanged; their effect
                // comes only from the ticks in Update.
                case BuffFlag.POISON:
                    {
                        DoDot = true;
                        limits[(int)ELimitType.Move] = false;
                        limits[(int)ELimitType.Dodge] = false;
                        limits[(int)ELimitType.Face] = false;
                        limits[(int)ELimitType.Skill] = false;
                        limits[(int)ELimitType.Attack] = false;
                        limits[(int)ELimitType.Emo] = false;
                        

                        speeds[(int)ESpeedType.MoveSpeed] = 1.0f;
                        speeds[(int)ESpeedType.MotionSpeed] = 1.0f;
                    }
                    break;
                case BuffFlag.BURN:
                    {
                        DoDot = true;
                        limits[(int)ELimitType.Move] = false;
                        limits[(int)ELimitType.Dodge] = false;
                        limits[(int)ELimitType.Face] = false;
                        limits[(int)ELimitType.Skill] = false;
                        limits[(int)ELimitType.Attack] = false;
                        limits[(int)ELimitType.Emo] = false;
                        

                        speeds[(int)ESpeedType.MoveSpeed] = 1.0f;
                        speeds[(int)ESpeedType.MotionSpeed] = 1.0f;
                    }
                    break;
                case BuffFlag.BLEED:
                    {
                        DoDot = true;
                        limits[(int)ELimitType.Move] = false;
                        limits[(int)ELimitType.Dodge] = false;
                        limits[(int)ELimitType.Face] = false;
                        limits[(int)ELimitType.Skill] = false;
                        limits[(int)ELimitType.Attack] = false;
                        limits[(int)ELimitType.Emo] = false;
                        

                        speeds[(int)ESpeedType.MoveSpeed] = 1.0f;
                        speeds[(int)ESpeedType.MotionSpeed] = 1.0f;
                    }
                    break;
                case BuffFlag.FROSTBITE:
                    {
                        DoDot = true;
                        limits[(int)ELimitType.Move] = false;
                        limits[(int)ELimitType.Dodge] = false;
                        limits[(int)ELimitType.Face] = false;
                        limits[(int)ELimitType.Skill] = false;
                        limits[(int)ELimitType.Attack] = false;
                        limits[(int)ELimitType.Emo] = false;

                        speeds[(int)ESpeedType.MoveSpeed] = 1.0f;
                        speeds[(int)ESpeedType.MotionSpeed] = 1.0f;
                    }
                    break;
                // ATK_DOWN, DEF_DOWN, MDEF_DOWN and CONFUSE are neutral here: no damage ticks, no
                // limits, and normal speed.
                case BuffFlag.ATK_DOWN:
                    {
                        DoDot = false;
                        limits[(int)ELimitType.Move] = false;
                        limits[(int)ELimitType.Dodge] = false;
                        limits[(int)ELimitType.Face] = false;
                        limits[(int)ELimitType.Skill] = false;
                        limits[(int)ELimitType.Attack] = false;
                        limits[(int)ELimitType.Emo] = false;

                        speeds[(int)ESpeedType.MoveSpeed] = 1.0f;
                        speeds[(int)ESpeedType.MotionSpeed] = 1.0f;
                    }
                    break;
                case BuffFlag.DEF_DOWN:
                    {
                        DoDot = false;
                        limits[(int)ELimitType.Move] = false;
                        limits[(int)ELimitType.Dodge] = false;
                        limits[(int)ELimitType.Face] = false;
                        limits[(int)ELimitType.Skill] = false;
                        limits[(int)ELimitType.Attack] = false;
                        limits[(int)ELimitType.Emo] = false;

                        speeds[(int)ESpeedType.MoveSpeed] = 1.0f;
                        speeds[(int)ESpeedType.MotionSpeed] = 1.0f;
                    }
                    break;
                case BuffFlag.MDEF_DOWN:
                    {
                        DoDot = false;
                        limits[(int)ELimitType.Move] = false;
                        limits[(int)ELimitType.Dodge] = false;
                        limits[(int)ELimitType.Face] = false;
                        limits[(int)ELimitType.Skill] = false;
                        limits[(int)ELimitType.Attack] = false;
                        limits[(int)ELimitType.Emo] = false;

                        speeds[(int)ESpeedType.MoveSpeed] = 1.0f;
                        speeds[(int)ESpeedType.MotionSpeed] = 1.0f;
                    }
                    break;
                case BuffFlag.CONFUSE:
                    {
                        DoDot = false;
                        limits[(int)ELimitType.Move] = false;
                        limits[(int)ELimitType.Dodge] = false;
                        limits[(int)ELimitType.Face] = false;
                        limits[(int)ELimitType.Skill] = false;
                        limits[(int)ELimitType.Attack] = false;
                        limits[(int)ELimitType.Emo] = false;

                        speeds[(int)ESpeedType.MoveSpeed] = 1.0f;
                        speeds[(int)ESpeedType.MotionSpeed] = 1.0f;
                    }
                    break;
                case BuffFlag.SLOW:
                    {
                        DoDot = false;
                        limits[(int)ELimitType.Move] = false;
                        limits[(int)ELimitType.Dodge] = false;
                        limits[(int)ELimitType.Face] = false;
                        limits[(int)ELimitType.Skill] = false;
                        limits[(int)ELimitType.Attack] = false;
                        limits[(int)ELimitType.Emo] = false;

                        // Value is a percentage for both speeds: Value 40 gives 0.4, so the owner
                        // moves and animates at 40% speed.
                        speeds[(int)ESpeedType.MoveSpeed] = Value * 0.01f;
                        speeds[(int)ESpeedType.MotionSpeed] = Value * 0.01f;
                    }
                    break;
                case BuffFlag.DIZZY:
                    {
                        DoDot = false;
                        limits[(int)ELimitType.Move] = true;
                        limits[(int)ELimitType.Dodge] = true;
                        limits[(int)ELimitType.Face] = true;
                        limits[(int)ELimitType.Skill] = true;
                        limits[(int)ELimitType.Attack] = true;
                        limits[(int)ELimitType.Emo] = true;

                        speeds[(int)ESpeedType.MoveSpeed] = 0.0f;
                        speeds[(int)ESpeedType.MotionSpeed] = 1.0f;
                    }
                    break;
            }
        }

        private bool[] limits;
        private float[] speeds;
        
        private float ActiveTimeCounter; 
        /// <summary>
        /// The interval between damage-over-time ticks, in seconds of scaled time.
        /// </summary>
        private float ActiveTimeLimit = 1.0f;
    }

    // 状态转换Buff
    public class GutsBuff : Buff
    {
        public GutsBuff(FightEffect pFEffect, CharController pOwner)
            : base(pOwner, pFEffect, BuffFlag.NONE)
        {
            LifeTime = 0.0f;
            IsActived = false;
            HasBeenActived = false;
        }

        public override bool IsExpired
        {
            get { return false; }
        }

        public bool HasBeenActived { get; private set; }

        public override void Update()
        {
            if (IsActived)
            {
                LifeTime += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
                // The comparison is strict, so the buff turns off on the first frame after
                // LifeTime passes the limit. LifeTime is not reset here, so a later Active without
                // ResetBuff would be turned off again on the next Update.
                if (LifeTime > LifeTimeLimit)
                {
                    UnDo();
                }
            }
        }

		public override void UnDo()
		{
			base.UnDo();
			IsActived = false;
		}

		public override void Active(int iConValue)
		{
			base.Active(iConValue);
			IsActived = true;
            HasBeenActived = true;
		}

        /// <summary>
        /// Clears the timer and both activation flags, but only when there is an Owner. In StackUP,
        /// Active then sets both flags again straight away.
        /// </summary>
        public override void ResetBuff()
        {
            if (Owner != null)
            {
                LifeTime = 0.0f;
                IsActived = false;
                HasBeenActived = false;
            }
        }
    }

    /// <summary>
    /// Only shows the effect visuals and tracks duration while active; a zero LifeTimeLimit keeps
    /// it active indefinitely.
    /// </summary>
    public class ChangeAttackBuff : Buff
    {
        public ChangeAttackBuff(FightEffect pFEffect, CharController pOwner)
            : base(pOwner, pFEffect, BuffFlag.NONE)
        {}

        public override bool IsExpired
        {
            get { return (LifeTimeLimit == 0 ? false : LifeTime >= LifeTimeLimit); }
        }

        public override void Update()
        {
            if (IsActived)
            {
                LifeTime += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
            }
        }

		public override void UnDo()
		{
			base.UnDo();
			IsActived = false;
		}

		public override void Active(int iConValue)
		{
			base.Active(iConValue);
			IsActived = true;
		}
    }

    public class SpecialBuff : Buff
    {
        /// <summary>
        /// Keeps the FightEffect so UpdateActiveValue can read its condition values later.
        /// </summary>
        public SpecialBuff(FightEffect pFEffect, CharController pOwner, BuffFlag inFlag)
            : base(pOwner, pFEffect, inFlag)
        { this.FightEffect = pFEffect; }

        public FightEffect FightEffect { get; private set; }

        public override bool IsExpired
        {
            get { return (LifeTimeLimit == 0 ? false : LifeTime >= LifeTimeLimit); }
        }

        public override void Update()
        {
            if (IsActived)
            {
                LifeTime += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
            }
        }

        /// <summary>
        /// Counts one use and deactivates when the count reaches the condition value at iConIdx,
        /// provided that value is positive: with a condition of 3, the third call runs UnDo. A
        /// condition of 0 or less never deactivates it, and because the count is never reset, every
        /// later call runs UnDo again.
        /// </summary>
        public void UpdateActiveValue(int iConIdx)
        {
            CurActiveValue++;
            if (CurActiveValue >= FightEffect.GetConditionValue(iConIdx) && FightEffect.GetConditionValue(iConIdx) > 0)
            {
                UnDo();
            }
        }

        public override void UnDo()
        {
            base.UnDo();
            IsActived = false;
        }

        /// <summary>
        /// A zero iConValue shows row 0 through the base; any other value shows row 1 instead. The
        /// default of 0 applies only when called through a SpecialBuff reference.
        /// </summary>
        public override void Active(int iConValue = 0)
        {
            if (iConValue == 0)
            {
                base.Active(iConValue);
            }
            else
            {
                Display(m_SFXTable[1]);
            }
            IsActived = true;
        }
    }

    /// <summary>
    /// Waits LifeTimeLimit seconds of scaled time after activation and then asks the owner to
    /// revive, restoring HP and, if there is a follow-up effect, MP. It never reports expired.
    /// </summary>
    public class RevivalBuff : Buff
	{
		private FightEffect preCreateEffect;

		public RevivalBuff(FightEffect pFEffect, CharController pOwner)
            : base(pOwner, pFEffect, BuffFlag.NONE)
        {
			LifeTime = 0.0f;
			IsActived = false;
			HasBeenActived = false;

			// The follow-up effect is read from pFEffect, so this constructor also needs a
			// non-null FightEffect; a null follow-up just skips the MP restore.
			preCreateEffect = pFEffect.pPreCreateEffect;
        }

        public override bool IsExpired
        {
            get { return false; }
        }

        public bool HasBeenActived { get; private set; }

        public override void Update()
        {
            // Ticking stops once LifeTime passes the limit, so if DoRevive returns false on the
            // frame the limit is crossed, revival is not attempted again.
            if (IsActived && LifeTime <= LifeTimeLimit && Owner != null)
			{
				LifeTime += Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
				// Short-circuit evaluation means DoRevive is called only after the wait has run
				// out.
				if (LifeTime >= LifeTimeLimit && Owner.DoRevive())
				{
					IsActived = false;
					int iRevivalHP = 0;
					
					// HP is set to the formula result from Attr2 and Value, not added to the
					// current HP.
					FightingFomula.Compute101TypeValue(Attr2, Value, Owner.CharAttr, out iRevivalHP);
					Owner.SetHP(iRevivalHP);
					if (preCreateEffect != null)
					{
						// The same local is reused for the MP amount, computed from the follow-up
						// effect's own Attr1 and Value and added to current MP.
						FightingFomula.Compute101TypeValue(preCreateEffect.Attr1, preCreateEffect.Value, Owner.CharAttr, out iRevivalHP);
                        Owner.CharAttr.MP += iRevivalHP;
					}
				}
			}
        }

        public override void Active(int iConValue)
        {
			base.Active(iConValue);
            // LifeTime is not reset here, so a second activation after a revival starts with the
            // timer already past the limit, unless ResetBuff or StackUP has cleared it first.
            IsActived = true;
			HasBeenActived = true;
        }
    }
}
