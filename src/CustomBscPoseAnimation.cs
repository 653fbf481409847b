using UnityEngine;
using System;
using System.Collections.Generic;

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
    /// The pose's frame events in time order: when, which notification, and its frame data.
    /// </summary>
    readonly List<KeyValuePair<float, KeyValuePair<ENotifyType, BscFrameData>>> m_Events = new List<KeyValuePair<float, KeyValuePair<ENotifyType, BscFrameData>>>();
    float m_fLength;
    float m_fTime;
    int m_iNext;
    bool m_bPlaying;

    /// <summary>
    /// Loads the pose named poseName for the owner.
    /// </summary>
    public void Init(string poseName, CharController owner)
    {
        // The pose's hits (each with its pre-hit warning 0.2 s before, as a character's poses have)
        // and fly items; it lasts its take's length (CustomPoseLength, else UsingTime).
        m_Events.Clear();
        HitCount = 0;
        m_fLength = 0f;
        CustomBscPoseAnimeID = AnimationHandler.AnimationID.SKILL_01;
        BscFullData pose;
        if (!CommonData.Instance.BscData.mFullDataList.TryGetValue(poseName, out pose))
            return;
        m_fLength = pose.CustomPoseLength > 0f ? pose.CustomPoseLength : pose.UsingTime;
        foreach (BscData data in pose.mDataList)
        {
            foreach (BscFrameData frame in data.mFrameDataList)
            {
                if (data.mDataType == BscDataType.Hit)
                {
                    ++HitCount;
                    _AddEvent(Mathf.Max(0f, frame.Frame - 0.2f), ENotifyType.PreAttackPoint, frame);
                    _AddEvent(frame.Frame, ENotifyType.AttackPoint, frame);
                }
                else if (data.mDataType == BscDataType.FlyItem)
                {
                    _AddEvent(frame.Frame, ENotifyType.FlyItem, frame);
                }
            }
        }
        m_Events.Sort((a, b) => a.Key.CompareTo(b.Key));
    }

    void _AddEvent(float time, ENotifyType type, BscFrameData frame)
    {
        m_Events.Add(new KeyValuePair<float, KeyValuePair<ENotifyType, BscFrameData>>(time, new KeyValuePair<ENotifyType, BscFrameData>(type, frame)));
    }

    public void Play(AnimationHandler.AnimationID animationID, bool crossFade, AnimationHandler.EWrapMode wrapMode)
    {
        // The pose plays once from its start; its end is told to OnMotionEnd.
        m_fTime = 0f;
        m_iNext = 0;
        m_bPlaying = true;
    }

    public void Stop()
    {
        m_bPlaying = false;
    }

    void Update()
    {
        if (!m_bPlaying)
            return;
        m_fTime += Time.deltaTime * AnimationSpeed;
        while (m_bPlaying && m_iNext < m_Events.Count && m_Events[m_iNext].Key <= m_fTime)
        {
            KeyValuePair<ENotifyType, BscFrameData> e = m_Events[m_iNext++].Value;
            if (m_BscCallBacks[(int)e.Key] != null)
                m_BscCallBacks[(int)e.Key](e.Value);
        }
        if (m_bPlaying && m_fTime >= m_fLength)
        {
            m_bPlaying = false;
            if (OnMotionEnd != null)
                OnMotionEnd(CustomBscPoseAnimeID, AnimationHandler.AnimationID.NONE);
        }
    }
}
