/*
 * Draws elite skill sets by weighted chance from a group fetched through commonData. Init must run
 * before GetSkills; it picks one of two machines that share the weighted draw in the base class.
 * The Same machine draws once when built and returns that set on every call, while the Different
 * machine draws anew each call and removes the drawn entry while more than one remains. GetSkills
 * returns four zeros when no set is drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EliteSkillManager
{
    public enum EType
    {
        Same,
        Different
    }

    EliteMachine iEliteMachine;
    public EliteSkillManager() { }

    public void Init(CommonData commonData, string EliteSkillGroupID, EType eType)
    {
        var eliteSkillGroup = commonData.GetEliteSkillGroup(EliteSkillGroupID);
        switch (eType)
        {
            case EType.Same:
                iEliteMachine = new SameEliteMachine(eliteSkillGroup);
                break;
            case EType.Different:
                iEliteMachine = new RandomEliteMachine(eliteSkillGroup);
                break;
        }
    }

    public int[] GetSkills()
    {
        int[] skills = iEliteMachine.GetSkills();
        if (skills == null)
        {
            // Happens when the draw finds no entry, such as with an empty group.
            skills = new int[4];
        }

        return skills;
    }
}

abstract class EliteMachine
{
    protected List<RandomEliteSkillTable> eliteSkillGroup;
    /// <summary>
    /// Running total of Chances over the entries still in the list; the draw depends on it matching
    /// the list.
    /// </summary>
    protected int sumChances;
    public EliteMachine(List<RandomEliteSkillTable> eliteSkillGroup)
    {
        this.eliteSkillGroup = eliteSkillGroup;
        foreach (var eliteSkillTable in eliteSkillGroup)
        {
            sumChances += eliteSkillTable.Chances;
        }
    }


    public abstract int[] GetSkills();

    /// <summary>
    /// 随机获取一个技能
    /// </summary>
    /// <returns>技能index</returns>
    protected int GetRandomSkillIndex()
    {
        int index = -1;
        // Example: chances 2, 3, 5 sum to 10; rnd 4 fails 4<2, drops to 2, then 2<3 picks index 1.
        int rnd = UnityEngine.Random.Range(0, sumChances);

        for (int i = 0; i < eliteSkillGroup.Count; i++)
        {
            var eliteSkillTable = eliteSkillGroup[i];
            if (rnd < eliteSkillTable.Chances)
            {
                index = i;
                break;
            }
            else
            {
                rnd -= eliteSkillTable.Chances;
            }
        }

        return index;
    }
}

class RandomEliteMachine : EliteMachine
{
    public RandomEliteMachine(List<RandomEliteSkillTable> eliteSkillGroup) : base(eliteSkillGroup)
    {
        
    }


    public override int[] GetSkills()
    {
        int index = GetRandomSkillIndex();
        if (index == -1)
        {
            return null;
        }

        var ret = eliteSkillGroup[index];
        if (eliteSkillGroup.Count > 1)
        {
            // Keeps the total in step with the shrunken list; the last entry is never removed, so
            // later calls keep returning it.
            sumChances -= ret.Chances;
            eliteSkillGroup.RemoveAt(index);
        }

        return ret.skillIDs;
    }
}

class SameEliteMachine : EliteMachine
{
    RandomEliteSkillTable sol; 
    public SameEliteMachine(List<RandomEliteSkillTable> eliteSkillGroup) : base(eliteSkillGroup)
    {
        int index = GetRandomSkillIndex();
        sol = index == -1 ? null : eliteSkillGroup[index];
    }

    public override int[] GetSkills()
    {
        return sol == null? null: sol.skillIDs;
    }
}
