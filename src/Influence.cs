using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Everything that acts on a character in a fight: its skills, the buffs and debuffs on it, the
/// special buffs fired at given moments, and the records the effect conditions count.
/// </summary>
public class Influence : MonoBehaviour
{
    public enum RecordType
    {
        AttackStart,
        NormalHit,
        NormalDamage,
        NormalKill,
        SkillHit,
        SkillDamage,
        SkillKill,
        Hurt,
        Die,
        PCIn
    }

    /// <summary>
    /// Moments at which special buffs fire.
    /// </summary>
    public enum DoBuffTime
    {
        NORMAL_ATK,
        SKILL_ATK,
        SKILL_ATK_END,
        Hurt
    }

    public FightSkill[] m_Skills = new FightSkill[4];
    public List<Game.DeBuff> m_DeBuffs = new List<Game.DeBuff>();

    /// <summary>
    /// The other buffs on the character, and the passive effects of its skills that wait for
    /// their moment.
    /// </summary>
    public List<Game.Buff> m_Buffs = new List<Game.Buff>();
    public List<FightEffect> m_PassiveEffects = new List<FightEffect>();

    CharController m_CharController;

    public CharController CharController
    {
        get
        {
            if (m_CharController == null)
                m_CharController = GetComponent<CharController>();
            return m_CharController;
        }
    }

    public bool IsGutsActived { get; private set; }
    public bool IsRevivalActived { get; private set; }
    public bool IsChangeAtkActived { get; private set; }

    public bool HaveSkill(int index)
    {
        return index >= 0 && index < m_Skills.Length && m_Skills[index] != null;
    }

    /// <summary>
    /// The skill whose animation is playing, or null.
    /// </summary>
    public FightSkill GetFightSkill(AnimationHandler.AnimationID animationID)
    {
        int index = animationID - AnimationHandler.AnimationID.SKILL_01;
        if (index < 0 || index >= m_Skills.Length)
            return null;
        return m_Skills[index];
    }

    public void InitSkill(CharMaker.CharCreateData data)
    {
        // A hero's skills are at the hero's skill levels; a monster's at level 1.
        m_Skills = new FightSkill[4];
        m_PassiveEffects.Clear();
        if (data.skillIDs == null)
            return;
        for (int i = 0; i < data.skillIDs.Length && i < m_Skills.Length; ++i)
        {
            if (data.skillIDs[i] <= 0 || !CommonData.Instance.mSkillTable.HasKey(data.skillIDs[i]))
                continue;
            int level = data.Hero != null ? Mathf.Max(1, data.Hero.m_iSkillLevel[i]) : 1;
            m_Skills[i] = new FightSkill(CommonData.Instance.GetSkill(data.skillIDs[i]), CharController, level, i);
        }
    }

    public void Reset()
    {
        for (int i = m_DeBuffs.Count - 1; i >= 0; --i)
        {
            m_DeBuffs[i].UnDo();
        }
        m_DeBuffs.Clear();
        for (int i = m_Buffs.Count - 1; i >= 0; --i)
        {
            m_Buffs[i].UnDo();
        }
        m_Buffs.Clear();
        for (int i = 0; i < m_Skills.Length; ++i)
        {
            if (m_Skills[i] == null)
                continue;
            for (int j = 0; j < m_Skills[i].m_FEffects.Count; ++j)
            {
                m_Skills[i].m_FEffects[j].Reset();
            }
        }
        IsGutsActived = false;
        IsRevivalActived = false;
        IsChangeAtkActived = false;
    }

    /// <summary>
    /// The character comes back from death with nothing acting on it; the caller refills its HP
    /// and MP and returns it to the fight.
    /// </summary>
    public IController Revive()
    {
        Reset();
        return CharController;
    }

    public void UpdateInfluences()
    {
        _UpdateBuffs(m_DeBuffs);
        _UpdateBuffs(m_Buffs);
    }

    /// <summary>
    /// Each buff runs its time; those that have run out are undone and dropped.
    /// </summary>
    static void _UpdateBuffs<T>(List<T> buffs) where T : Game.Buff
    {
        for (int i = buffs.Count - 1; i >= 0; --i)
        {
            buffs[i].Update();
            if (buffs[i].IsExpired)
            {
                T expired = buffs[i];
                buffs.RemoveAt(i);
                expired.UnDo();
            }
        }
    }

    /// <summary>
    /// The buff an effect puts on its owner, by the effect's SkillType: 101 heals (EffectType 4 HP,
    /// 5 MP) or raises an attribute, 102 raises defence, 103 attack or move speed, 104 resists
    /// (its flag in Attr1), 105 guts, 107 revival, 108 changes the attack, 100 adds damage, 200 is
    /// a debuff (its flag in Attr1), 300 a special buff waiting for its moment (its flag in Attr1),
    /// 400 an exchange. Other effects (hits, summons of skills or poses) are no buff: null.
    /// </summary>
    public static Game.Buff CreateBuff(FightEffect effect, CharController owner)
    {
        switch (effect.SkillType)
        {
            case 100: return new Game.AdditionDamageBuff(effect, owner);
            case 101: return effect.EffectType == 4 || effect.EffectType == 5 ? (Game.Buff)new Game.HealBuff(effect, owner) : new Game.AttrBuff(effect, owner);
            case 102: return new Game.DefUpBuff(effect, owner);
            case 103: return new Game.AttackSpeedUpBuff(effect, owner);
            case 104: return new Game.Resistance(effect, owner);
            case 105: return new Game.GutsBuff(effect, owner);
            case 107: return new Game.RevivalBuff(effect, owner);
            case 108: return new Game.ChangeAttackBuff(effect, owner);
            case 200: return new Game.DeBuff(effect, owner);
            case 300: return new Game.SpecialBuff(effect, owner, (Game.BuffFlag)effect.Attr1);
            case 400: return new Game.ExchangeBuff(effect, owner);
            default: return null;
        }
    }

    /// <summary>
    /// Puts the effect's buff on this character (from is the one who gives it). A buff of the same
    /// effect already there stacks up to its limit instead. Guts, revival and special buffs wait
    /// for their moment; the others take effect at once.
    /// </summary>
    public void AddBuff(CharController from, FightEffect effect)
    {
        Game.Buff same = m_Buffs.Find(b => b.EffectID == effect.EffectID) ?? m_DeBuffs.Find(b => b.EffectID == effect.EffectID);
        if (same != null)
        {
            same.StackUP();
            return;
        }
        Game.Buff buff = CreateBuff(effect, CharController);
        if (buff == null)
            return;
        _Hold(buff);
        if (!(buff is Game.GutsBuff || buff is Game.RevivalBuff || buff is Game.SpecialBuff))
            buff.Active(0);
    }

    /// <summary>
    /// The buff joins this character's debuffs or buffs, by its kind.
    /// </summary>
    void _Hold(Game.Buff buff)
    {
        if (buff is Game.DeBuff)
            m_DeBuffs.Add((Game.DeBuff)buff);
        else
            m_Buffs.Add(buff);
    }

    /// <summary>
    /// The character gives itself the effect (its skill's, or a picked-up buff item's). Special
    /// buffs are left to the skill's start (AddDoSkillSpecialBuff).
    /// </summary>
    public void PassiveAddBuff(FightEffect effect)
    {
        if (effect.SkillType != 300)
            AddBuff(CharController, effect);
    }

    /// <summary>
    /// When a skill starts, its special buffs are put on the character, to fire at their moment.
    /// </summary>
    public void AddDoSkillSpecialBuff(int skillIndex)
    {
        if (!HaveSkill(skillIndex))
            return;
        List<FightEffect> effects = m_Skills[skillIndex].m_FEffects;
        for (int i = 0; i < effects.Count; ++i)
        {
            if (effects[i].SkillType == 300)
                AddBuff(CharController, effects[i]);
        }
    }

    public bool CheckBuff(int effectID)
    {
        return m_DeBuffs.Exists(b => b.EffectID == effectID) || m_Buffs.Exists(b => b.EffectID == effectID);
    }

    /// <summary>
    /// Whether an effect of the character's skills fires on its death (a Dead condition).
    /// </summary>
    public bool CheckConditionExistDead()
    {
        for (int i = 0; i < m_Skills.Length; ++i)
        {
            if (m_Skills[i] != null && m_Skills[i].m_FEffects.Exists(e => e.CheckConditionExistDead()))
                return true;
        }
        return m_PassiveEffects.Exists(e => e.CheckConditionExistDead());
    }

    /// <summary>
    /// Fires the special buffs of this kind due at this moment; true when one took effect.
    /// </summary>
    public bool DoActiveSpecialBuff(DoBuffTime time, Game.BuffFlag flag)
    {
        // The special buffs of this kind on the character take effect now.
        bool done = false;
        for (int i = 0; i < m_Buffs.Count; ++i)
        {
            Game.SpecialBuff special = m_Buffs[i] as Game.SpecialBuff;
            if (special != null && special.Flag == flag && !special.IsExpired)
            {
                special.Active(0);
                done = true;
            }
        }
        return done;
    }

    public void DoAllActiveSpecialBuff(DoBuffTime time)
    {
        for (int i = 0; i < m_Buffs.Count; ++i)
        {
            Game.SpecialBuff special = m_Buffs[i] as Game.SpecialBuff;
            if (special != null && !special.IsExpired)
                special.Active(0);
        }
    }

    public bool GetDebuffLimit(Game.DeBuff.ELimitType type)
    {
        for (int i = 0; i < m_DeBuffs.Count; ++i)
        {
            if (m_DeBuffs[i].GetLimit(type))
                return true;
        }
        return false;
    }

    public float GetDebuffSpeed(Game.DeBuff.ESpeedType type)
    {
        // The slowest debuff sets the pace.
        float speed = 1f;
        for (int i = 0; i < m_DeBuffs.Count; ++i)
        {
            speed = Mathf.Min(speed, m_DeBuffs[i].GetSpeed(type));
        }
        return speed;
    }

    /// <summary>
    /// The nearest living character to iCtrl: a foe for type 0, else one of its own camp.
    /// </summary>
    public static IController GetNearestTarget(TELRIRELMainController main, int type, IController iCtrl)
    {
        List<IController> group = main.iCtrlManager.GetGroupByCamp(iCtrl.Camp, type != 0);
        return group == null ? null : main.SelectNearestTarget(iCtrl, iCtrl.Position, false, group);
    }

    public bool ActiveGutsBuff()
    {
        Game.Buff guts = m_Buffs.Find(b => b is Game.GutsBuff && !b.IsActived);
        if (guts == null)
            return false;
        guts.Active(0);
        IsGutsActived = true;
        return true;
    }

    public bool ActiveRevivalBuff()
    {
        Game.Buff revival = m_Buffs.Find(b => b is Game.RevivalBuff && !b.IsActived);
        if (revival == null)
            return false;
        revival.Active(0);
        IsRevivalActived = true;
        return true;
    }

    public int ProcessShieldBuff(int damage)
    {
        // No buff of this version's kinds (Game.BuffFlag, the Buff classes) is a shield, so the
        // whole blow passes.
        return damage;
    }

    public void Record(RecordType type, int value)
    {
        for (int i = 0; i < m_Skills.Length; ++i)
        {
            if (m_Skills[i] == null)
                continue;
            for (int j = 0; j < m_Skills[i].m_FEffects.Count; ++j)
            {
                m_Skills[i].m_FEffects[j].Record(type, value);
            }
        }
    }

    /// <summary>
    /// The hero exchanged out hands its buffs and debuffs to the one coming in, as they stand.
    /// </summary>
    public void TransferBuff2B(Influence b)
    {
        List<Game.Buff> buffs = new List<Game.Buff>(m_Buffs);
        buffs.AddRange(m_DeBuffs.ConvertAll(d => (Game.Buff)d));
        m_Buffs.Clear();
        m_DeBuffs.Clear();
        for (int i = 0; i < buffs.Count; ++i)
        {
            Game.Buff buff = buffs[i];
            bool active = buff.IsActived;
            if (active)
                buff.UnDo();
            buff.Owner = b.CharController;
            b._Hold(buff);
            if (active)
                buff.Active(0);
        }
    }

    /// <summary>
    /// The minions this character has summoned and that still stand.
    /// </summary>
    public List<NPCController> m_Minions = new List<NPCController>();

    public void UnRegisterMinion(NPCController minion)
    {
        m_Minions.Remove(minion);
    }

    public void PlayLoopSEs()
    {
        m_DeBuffs.ForEach(b => b.PlayLoopSEs());
        m_Buffs.ForEach(b => b.PlayLoopSEs());
    }

    public void PauseLoopSEs()
    {
        m_DeBuffs.ForEach(b => b.PauseLoopSEs());
        m_Buffs.ForEach(b => b.PauseLoopSEs());
    }

    public void _OnEventAttackPoint(BscFrameData bscData)
    {
        // The attack's box in front of the character hits every foe on the field standing in it (a
        // building where the line to it meets its outline).
        CharController self = CharController;
        TELRIRELMainController main = TELRIRELMainController.Instance;
        FightSkill skill = GetFightSkill(self.CharAnimation.PlayingAnimationID);
        FightingFomula.HitShape shape = FightingFomula.CreateHitShape(self.Position, self.transform.forward, self.transform.right, self.CharAttr.BodySize, bscData, 1f, 1f);
        List<IController> foes = new List<IController>(main.iCtrlManager.GetGroupByCamp(self.Camp, false));
        foes.AddRange(main.iCtrlManager.DObjects);
        // The mine battle's runes take the hits of both sides.
        foes.AddRange(main.iCtrlManager.Mines);
        int hits = 0;
        for (int i = 0; i < foes.Count; ++i)
        {
            IController target = foes[i];
            if (target == null || target.IsDead || target.Camp == self.Camp || !target.gameObject.activeSelf || !shape.Contains(target.FindTargetPosition(self)))
                continue;
            __OnEventAttackPoint(bscData, skill, self.transform, target, self.CharAttr);
            ++hits;
        }
        if (hits > 0)
            Record(skill == null ? RecordType.NormalHit : RecordType.SkillHit, hits);
    }

    public void _OnEventSkillEffect(BscFrameData bscData)
    {
        // The skill playing now takes its effects on the character itself (its buffs).
        FightSkill skill = GetFightSkill(CharController.CharAnimation.PlayingAnimationID);
        if (skill == null)
            return;
        for (int i = 0; i < skill.m_FEffects.Count; ++i)
        {
            PassiveAddBuff(skill.m_FEffects[i]);
        }
    }

    public void __OnEventAttackPoint(BscFrameData bscData, FightSkill skill, Transform trans, IController target, CharacterAttribute attacker)
    {
        // The hit's damage (IP1 percent of the attack, raised by the skill's power percent) pushes
        // the target back along the blow (FP3).
        bool magic = attacker.m_eNormalAttackType != HeroData.ENormalAttackType.Normal;
        int percent = bscData.IP1 > 0 ? bscData.IP1 : 100;
        if (skill != null && skill.Power > 0)
            percent = percent * skill.Power / 100;
        bool critical = FightingFomula.IsCritical(attacker, target.CharAttr, Random.Range(0, 100));
        InterActiveInfo info = InterActiveInfo.Default;
        info.m_Type = InterActType.HIT;
        info.m_Activer = CharController;
        info.m_AnimationID = AnimationHandler.AnimationID.HIT_BACK;
        info.m_iDamage = TELRIRELMainController.Instance.invincible && target.Camp != CampType.PcCamp ? 0 : FightingFomula.Damage(attacker, target.CharAttr, percent, magic, critical);
        info.m_vForward = trans.forward;
        info.m_fDistance = bscData.FP3;
        info.m_eDamageType = magic ? EDamageType.Magic : EDamageType.Normal;
        info.m_bCritical = critical;
        info.m_bShowDamageBoard = true;
        bool killed = !target.IsDead && target.CharAttr.HP <= info.m_iDamage;
        target.InterAct(info);
        Record(skill == null ? RecordType.NormalDamage : RecordType.SkillDamage, info.m_iDamage);
        if (killed)
            Record(skill == null ? RecordType.NormalKill : RecordType.SkillKill, 1);
    }
}
