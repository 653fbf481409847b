/*
 * Attack state for character AI: while there is a target, each Behavior call turns the character
 * toward it, clears its AI movement direction and issues a normal attack. The cooldown and random
 * fields are reset to defaults on every call, with shorter cooldowns for friendly characters. The
 * private helpers pick a usable skill slot from 1 to 3 by readiness and range.
 */
using UnityEngine;

namespace States
{
public class StateAttack : StateMachine.State
{
    CharAI data;
    private float lastDodgeTime;
    private float lastSkillTime;
    private float dodgeCoolDown = 5;
    private float skillCoolDown = 5;
    private float dodgeRandomValue = 0.5f;
    private float skillRandomValue = 0.5f;
    private Vector3 vDodgeFace = Vector3.zero;
    public System.Action End { get; private set; }
    public System.Action Condition { get; private set; }
    public StateAttack(System.Action Condition, CharAI data)
    {
        this.Condition = Condition;
        this.data = data;
    }

    void ResetRandomValues()
    {
        dodgeCoolDown = 5;
        skillCoolDown = 5;
        dodgeRandomValue = 0.5f;
        skillRandomValue = 0.5f;
        vDodgeFace = Vector3.zero;
    }
    public void Behavior()
    {
        if (data.Target == null) return;
        ResetRandomValues();

        if (data.m_CharControl.eICtrlType == EICtrlType.Friend)
        {
            dodgeCoolDown = 4;
            skillCoolDown = 2;
        }

        Vector3 dir = data.Target.UnityTransform.position - data.m_CharControl.UnityTransform.position;
        dir.Normalize();
        data.m_CharControl.AI_DirectionVector = UnityEngine.Vector3.zero;
        data.m_CharControl.LookTarget(dir);
        data.m_CharControl.DoAttack();
    }
    /// <summary>
    /// j is drawn from 0 to i-1 because the integer Random.Range excludes its upper bound, so each
    /// step swaps with a strictly earlier slot; for {1,2,3} the only results are {2,3,1} and
    /// {3,1,2}.
    /// </summary>
    private int[] RandomizeArray(int[] arr)
    {
        for (int i = arr.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i);
            int tmp = arr[i];
            arr[i] = arr[j];
            arr[j] = tmp;
        }
        return arr;
    }
    private int RandomSkill()
    {
        int validSkillCount = 0;
        float sqrDistanceToTarget = MathFormula.SqrMagnitude2D(data.Target.TargetPosition(data.m_CharControl), data.m_CharControl.Position);
        // A slot counts when its skill is ready and either fires a flying item or has the target
        // within its hit range plus 1, compared as squared distances.
        for (int i = 1; i < 4; ++i)
        {
            if (!data.m_CharControl.IsSkillReadyByIndex(i)) continue;
            if (data.m_CharControl.IsFlyItemBySkillIndex(i)) { }
            else
            {
                float range = data.m_CharControl.GetSkillHitRangeByIndex(i) + 1;
                if (sqrDistanceToTarget > range * range) continue;
            }
            ++validSkillCount;
        }
        if (validSkillCount == 0) return 0; // 使用普攻
        int result = UnityEngine.Random.Range(0, validSkillCount) + 1;
        // Scans upward from a random start in 1..count to the next valid slot; at most start-1
        // valid slots lie below the start, so the scan always finds one, and with slots 1 and 3
        // valid, a start of 2 skips slot 2 and returns 3.
        for (; result < 4; ++result)
        {
            if (!data.m_CharControl.IsSkillReadyByIndex(result)) continue;
            if (data.m_CharControl.IsFlyItemBySkillIndex(result)) { }
            else
            {
                float range = data.m_CharControl.GetSkillHitRangeByIndex(result) + 1;
                if (sqrDistanceToTarget > range * range) continue;
            }
            break;
        }
        return result;
    }
    private int RandomSkillReadyIndex()
    {
        int[] indcies = new int[]{
            1,2,3
        };
        indcies = RandomizeArray(indcies);
        for (int i = 0; i < 3; ++i)
        {
            if (IsTargetInSkillRange(indcies[i]))
            {
                return indcies[i];
            }
        }
        return 0;
    }
    private bool IsTargetInSkillRange(int index)
    {
        Vector3 dir = data.Target.TargetPosition(data.m_CharControl) - data.m_CharControl.Position;
        if (data.m_CharControl.IsSkillReadyByIndex(index))
        {
            float range = data.m_CharControl.GetSkillHitRangeByIndex(index);
            // Unlike RandomSkill, this uses the full 3D distance, the plain hit range and a strict
            // less-than; a ready flying-item skill passes at any distance.
            if (dir.sqrMagnitude < range * range || data.m_CharControl.IsFlyItemBySkillIndex(index)) return true;
        }
        return false;
    }

    public void Enter()
    {
    }

    public void Leave()
    {
    }
}
}
