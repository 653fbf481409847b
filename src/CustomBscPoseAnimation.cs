using UnityEngine;
using System;

/// <summary>
/// Plays a skill's custom pose animation (a BSC pose) on an effect object and raises its frame
/// events.
/// </summary>
public class CustomBscPoseAnimation : MonoBehaviour
{
    public enum ENotifyType
    {
        PreAttackPoint,
        AttackPoint,
        FlyItem,
        Count
    }

    public CharAnimation.FnOnAniEventCallBack[] m_BscCallBacks = new CharAnimation.FnOnAniEventCallBack[(int)ENotifyType.Count];
    public Action<AnimationHandler.AnimationID, AnimationHandler.AnimationID> OnMotionEnd;
    public AnimationHandler.AnimationID CustomBscPoseAnimeID;
    public int HitCount;
    public float AnimationSpeed = 1f;

    /// <summary>
    /// Loads the pose named poseName for the owner.
    /// </summary>
    public void Init(string poseName, CharController owner)
    {
        throw new System.NotImplementedException();
    }

    public void Play(AnimationHandler.AnimationID animationID, bool crossFade, AnimationHandler.EWrapMode wrapMode)
    {
        throw new System.NotImplementedException();
    }

    public void Stop()
    {
        throw new System.NotImplementedException();
    }
}
