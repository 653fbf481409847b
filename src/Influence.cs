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

    public IController Revive()
    {
        throw new System.NotImplementedException();
    }

    public void UpdateInfluences()
    {
        // Each buff runs its time; those that have run out are undone and dropped.
        for (int i = m_DeBuffs.Count - 1; i >= 0; --i)
        {
            m_DeBuffs[i].Update();
            if (m_DeBuffs[i].IsExpired)
            {
                Game.DeBuff expired = m_DeBuffs[i];
                m_DeBuffs.RemoveAt(i);
                expired.UnDo();
            }
        }
        for (int i = m_Buffs.Count - 1; i >= 0; --i)
        {
            m_Buffs[i].Update();
            if (m_Buffs[i].IsExpired)
            {
                Game.Buff expired = m_Buffs[i];
                m_Buffs.RemoveAt(i);
                expired.UnDo();
            }
        }
    }

    public void AddBuff(CharController from, FightEffect effect)
    {
        throw new System.NotImplementedException();
    }

    public void PassiveAddBuff(FightEffect effect)
    {
        throw new System.NotImplementedException();
    }

    public void AddDoSkillSpecialBuff(int skillIndex)
    {
        throw new System.NotImplementedException();
    }

    public bool CheckBuff(int effectID)
    {
        return m_DeBuffs.Exists(b => b.EffectID == effectID) || m_Buffs.Exists(b => b.EffectID == effectID);
    }

    public bool CheckConditionExistDead()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Fires the special buffs of this kind due at this moment; true when one took effect.
    /// </summary>
    public bool DoActiveSpecialBuff(DoBuffTime time, Game.BuffFlag flag)
    {
        throw new System.NotImplementedException();
    }

    public void DoAllActiveSpecialBuff(DoBuffTime time)
    {
        throw new System.NotImplementedException();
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

    public static IController GetNearestTarget(TELRIRELMainController main, int type, IController iCtrl)
    {
        throw new System.NotImplementedException();
    }

    public bool ActiveGutsBuff()
    {
        throw new System.NotImplementedException();
    }

    public bool ActiveRevivalBuff()
    {
        throw new System.NotImplementedException();
    }

    public int ProcessShieldBuff(int damage)
    {
        throw new System.NotImplementedException();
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

    public void TransferBuff2B(Influence b)
    {
        throw new System.NotImplementedException();
    }

    public void UnRegisterMinion(NPCController minion)
    {
        throw new System.NotImplementedException();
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
        throw new System.NotImplementedException();
    }

    public void _OnEventSkillEffect(BscFrameData bscData)
    {
        throw new System.NotImplementedException();
    }

    public void __OnEventAttackPoint(BscFrameData bscData, FightSkill skill, Transform trans, IController target, CharacterAttribute attacker)
    {
        throw new System.NotImplementedException();
    }
}
