using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A skill of a character in a fight: its effects, costs and cooldown. The first effect carries
/// the skill's power, costs and cooldown.
/// </summary>
public class FightSkill
{
    public enum ESkillType
    {
        Summon
    }

    public SkillTable Skill { get; private set; }
    public CharController Owner { get; private set; }
    public List<FightEffect> m_FEffects = new List<FightEffect>();

    float m_fLastCoolDownTime = float.MinValue;

    public FightSkill(SkillTable skill, CharController owner, int level, int skillIndex)
    {
        Skill = skill;
        Owner = owner;
        for (int i = 0; i < skill.EffectIDs.Length; ++i)
        {
            if (skill.EffectIDs[i] <= 0)
                continue;
            EffectTable effect = new EffectTable(skill.EffectIDs[i]);
            FightEffect fightEffect = new FightEffect(ref effect, owner);
            fightEffect.Init(level, skillIndex);
            m_FEffects.Add(fightEffect);
        }
    }

    FightEffect MainEffect
    {
        get { return m_FEffects[0]; }
    }

    public int Power { get { return MainEffect.Value; } }
    public float CoolDown { get { return MainEffect.CoolDown; } }
    public int MPCost { get { return MainEffect.MPCost; } }
    public int HPPercentCost { get { return MainEffect.HPPercentCost; } }
    public int ArrowCost { get { return MainEffect.ArrowCost; } }

    public float CurrentCoolDownLeft
    {
        get { return Mathf.Max(0f, m_fLastCoolDownTime + CoolDown - Time.time); }
    }

    public bool IsCoolDowning
    {
        get { return CurrentCoolDownLeft > 0f; }
    }

    /// <summary>
    /// Starts the cooldown now.
    /// </summary>
    public void AppointingCoolDownTime()
    {
        m_fLastCoolDownTime = Time.time;
    }

    /// <summary>
    /// Moves the cooldown's start; a negative amount shortens what is left.
    /// </summary>
    public void CutLastCoolDownTime(float seconds)
    {
        m_fLastCoolDownTime += seconds;
    }
}
