using UnityEngine;
using System;

/// <summary>
/// The fighting camera: follows its target from behind at a distance and height, and hosts the
/// camera actions (skills, resist breaks, sweeps, focus shots) one at a time.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    public enum CameraState
    {
        NormalTargeting,
        Focusing,
        Skill,
        ResistBreak,
        Rotating
    }

    public Transform target;
    public float distance = 10f;
    public float height = 5f;
    public float rotationDampingSpeed = 3f;
    public CameraState currentState = CameraState.NormalTargeting;

    float m_fMoveSpeed = 10f;
    float m_fWaitUntil;

    public CameraState UsingState
    {
        get { return currentState; }
    }

    /// <summary>
    /// True while a camera action other than plain following runs.
    /// </summary>
    public bool IsUsingCamera
    {
        get { return currentState != CameraState.NormalTargeting; }
    }

    public bool CanDoState(CameraState state)
    {
        return !IsUsingCamera || currentState == state;
    }

    public bool CanDoTutorial
    {
        get { return !IsUsingCamera; }
    }

    public void ChangeTarget(Transform target, CameraState state)
    {
        this.target = target;
        currentState = state;
    }

    public void SetCameraStateFinished()
    {
        currentState = CameraState.NormalTargeting;
    }

    public void SetCameraMoveSpeed(float speed)
    {
        m_fMoveSpeed = speed;
    }

    /// <summary>
    /// The camera holds still for the given seconds before following again.
    /// </summary>
    public void SetWaitingTerm(float seconds)
    {
        m_fWaitUntil = Time.time + seconds;
    }

    public void SetPosition(Vector3 position)
    {
        transform.position = position;
    }

    public void FocusOn(Transform focus, bool keepState, Action onEnd)
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Flies to focus, calls onArrive there, onStay while it holds, and onEnd on the way back.
    /// </summary>
    public void FocusOn(Transform focus, Action onArrive, Action onStay, Action onEnd, bool backToTarget = true, bool keepState = false, Action onStart = null)
    {
        throw new System.NotImplementedException();
    }

    public void FocusOn(Transform focus, Action onArrive, Action onStay, Action onEnd, bool backToTarget, Action onStart)
    {
        FocusOn(focus, onArrive, onStay, onEnd, backToTarget, false, onStart);
    }

    public void DoShake(int count, float strength, float duration, float enemyScale, float otherScale, float interval)
    {
        throw new System.NotImplementedException();
    }

    public void ShakeEvent(int type, Vector3 size, float duration, float otherScale, float enemyScale, float bossScale, float dobjectScale, string effect)
    {
        throw new System.NotImplementedException();
    }

    void LateUpdate()
    {
        if (target == null || Time.time < m_fWaitUntil)
            return;
        Vector3 back = transform.forward;
        back.y = 0f;
        back.Normalize();
        Vector3 wanted = target.position - back * distance + Vector3.up * height;
        transform.position = Vector3.Lerp(transform.position, wanted, Mathf.Clamp01(Time.deltaTime * m_fMoveSpeed));
    }
}
