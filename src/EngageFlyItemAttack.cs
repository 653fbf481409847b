/*
 * Passes the OnEventAttackPoint animation event to whatever AttackPoint delegate is subscribed, if
 * any.
 */
using UnityEngine;

public class EngageFlyItemAttack : MonoBehaviour
{
    void OnEventAttackPoint(AnimationEvent evt)
    {
        if (AttackPoint != null)
            AttackPoint(evt);
    }
    public delegate void FnAttackPoint(AnimationEvent evt);
    public FnAttackPoint AttackPoint;

}
