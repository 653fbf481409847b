/*
 * One-shot attack state for character AI. eAttackType, set by the owner before use, chooses
 * nothing, a normal attack or skill 1 to 3. Behavior retries until that action is available, then
 * faces the target and starts it; later calls wait until no attack or skill animation plays and
 * then mark the state done. Enter clears both flags so the state can be used again.
 */
using UnityEngine;

namespace States
{
    public class StateEXAttack : StateMachine.State
    {
        public enum EAttackType
        {
            None,
            NormalAttack,
            Skill1,
            Skill2,
            SKill3
        }
        public EAttackType eAttackType;
        CharAI data;
        public System.Action End { get; private set; }
        public System.Action Condition { get; private set; }
        public StateEXAttack(System.Action Condition, CharAI data)
        {
            this.Condition = Condition;
            this.data = data;
        }

        public bool done { get; private set; }
        public bool start { get; private set; }
        void StartAttack()
        {
            switch(eAttackType)
            {
                case EAttackType.None:
                    break;
                case EAttackType.NormalAttack:
                    // An unavailable action returns before start is set, so Behavior tries again
                    // on its next call.
                    if (!data.m_CharControl.CanAttack) return;
                    break;
                case EAttackType.Skill1:
                case EAttackType.Skill2:
                case EAttackType.SKill3:
                    // Skill1 maps to slot 1, Skill2 to 2 and SKill3 to 3.
                    if (!data.m_CharControl.IsSkillReadyByIndex((int)eAttackType - (int)EAttackType.Skill1 + 1))
                        return;
                    break;
            }
            Vector3 dir = data.Target.FindTargetPosition(data.m_CharControl) - data.m_CharControl.UnityTransform.position;
            data.SetAIDirectionVec(Vector3.zero);
            data.m_CharControl.LookTarget(dir);
            switch(eAttackType)
            {
                // None still turns the character toward the target and sets start, so the state
                // finishes once no attack or skill animation is playing.
                case EAttackType.None:
                    break;
                case EAttackType.NormalAttack:
                    data.m_CharControl.DoAttack();
                    break;
                case EAttackType.Skill1:
                case EAttackType.Skill2:
                case EAttackType.SKill3:
                    data.m_CharControl.DoSkill((int)eAttackType - (int)EAttackType.Skill1 + 1);
                    break;
            }
            start = true;
        }
        public void Behavior()
        {
            if (done) return;
            if (start)
            {
                if (!data.m_CharControl.CharAnimation.IsPlayingAttack && !data.m_CharControl.CharAnimation.IsPlayingSkill)
                {
                    done = true;
                }
                return;
            }
            StartAttack();
        }

        public void Enter()
        {
            start = false;
            done = false;
        }

        public void Leave()
        {
        }
    }
}
