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
        throw new System.NotImplementedException();
    }

    public void Reset()
    {
        throw new System.NotImplementedException();
    }

    public IController Revive()
    {
        throw new System.NotImplementedException();
    }

    public void UpdateInfluences()
    {
        throw new System.NotImplementedException();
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
        throw new System.NotImplementedException();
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
        throw new System.NotImplementedException();
    }

    public float GetDebuffSpeed(Game.DeBuff.ESpeedType type)
    {
        throw new System.NotImplementedException();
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
        throw new System.NotImplementedException();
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
        throw new System.NotImplementedException();
    }

    public void PauseLoopSEs()
    {
        throw new System.NotImplementedException();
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
