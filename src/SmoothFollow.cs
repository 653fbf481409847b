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

    /// <summary>
    /// Flies to focus and follows it from then on; onEnd once it is there.
    /// </summary>
    public void FocusOn(Transform focus, bool keepState, Action onEnd)
    {
        FocusOn(focus, null, null, onEnd, false, keepState);
    }

    /// <summary>
    /// Flies to focus, calls onArrive there, onStay while it holds, and onEnd on the way back.
    /// </summary>
    public void FocusOn(Transform focus, Action onArrive, Action onStay, Action onEnd, bool backToTarget = true, bool keepState = false, Action onStart = null)
    {
        StartCoroutine(_FocusOn(focus, onArrive, onStay, onEnd, backToTarget, keepState, onStart));
    }

    public void FocusOn(Transform focus, Action onArrive, Action onStay, Action onEnd, bool backToTarget, Action onStart)
    {
        FocusOn(focus, onArrive, onStay, onEnd, backToTarget, false, onStart);
    }

    /// <summary>
    /// How near the place it follows from the camera counts as arrived, and how long it holds there.
    /// </summary>
    const float FocusArriveDistance = 0.5f;
    const float FocusStayTime = 1f;

    System.Collections.IEnumerator _FocusOn(Transform focus, Action onArrive, Action onStay, Action onEnd, bool backToTarget, bool keepState, Action onStart)
    {
        Transform from = target;
        target = focus;
        if (!keepState)
        {
            currentState = CameraState.Focusing;
        }
        if (onStart != null)
        {
            onStart();
        }
        while (focus != null && (transform.position - _Wanted(focus)).sqrMagnitude > FocusArriveDistance * FocusArriveDistance)
        {
            yield return null;
        }
        if (onArrive != null)
        {
            onArrive();
        }
        if (backToTarget)
        {
            if (onStay != null)
            {
                onStay();
            }
            yield return new WaitForSeconds(FocusStayTime);
            target = from;
        }
        if (!keepState)
        {
            currentState = CameraState.NormalTargeting;
        }
        if (onEnd != null)
        {
            onEnd();
        }
    }

    Vector3 _Wanted(Transform followed)
    {
        Vector3 back = transform.forward;
        back.y = 0f;
        back.Normalize();
        return followed.position - back * distance + Vector3.up * height;
    }

    Vector3 m_vShake;
    Vector3 m_vPrevShake;

    /// <summary>
    /// The camera jolts count times, interval seconds apart, by strength fading out over duration;
    /// the monsters shake with it by enemyScale of that, the room's other objects by otherScale.
    /// </summary>
    public void DoShake(int count, float strength, float duration, float enemyScale, float otherScale, float interval)
    {
        StartCoroutine(_DoShake(count, strength, duration, interval));
        if (TELRIRELMainController.Instance != null)
        {
            ICtrlManager controllers = TELRIRELMainController.Instance.iCtrlManager;
            _ShakeObjects(controllers.Monster, strength * enemyScale, duration, 0, null);
            _ShakeObjects(controllers.DObjects, strength * otherScale, duration, 0, null);
        }
    }

    System.Collections.IEnumerator _DoShake(int count, float strength, float duration, float interval)
    {
        float start = Time.time;
        for (int i = 0; i < count; i++)
        {
            float fade = duration > 0f ? Mathf.Clamp01(1f - (Time.time - start) / duration) : 1f;
            m_vShake = UnityEngine.Random.insideUnitSphere * strength * fade;
            yield return new WaitForSeconds(interval);
        }
        m_vShake = Vector3.zero;
    }

    /// <summary>
    /// What stands in the box of size round the main PC shakes along the type's axes for duration:
    /// monsters by enemyScale (bosses by bossScale), destructible objects by dobjectScale, the
    /// others by otherScale; the effect plays at the main PC.
    /// </summary>
    public void ShakeEvent(int type, Vector3 size, float duration, float otherScale, float enemyScale, float bossScale, float dobjectScale, string effect)
    {
        TELRIRELMainController main = TELRIRELMainController.Instance;
        if (main == null || main.MainPC == null)
            return;
        Bounds area = new Bounds(main.MainPC.Position, size);
        ICtrlManager controllers = main.iCtrlManager;
        _ShakeObjects(controllers.Monster, enemyScale, duration, type, area, bossScale);
        _ShakeObjects(controllers.DObjects, dobjectScale, duration, type, area);
        _ShakeObjects(controllers.PlayerTeam, otherScale, duration, type, area);
        if (!string.IsNullOrEmpty(effect))
        {
            GameSFX sfx = SFXPools.Instance.GetPoolSFX(effect, false, "SFX/");
            if (sfx != null)
            {
                sfx.transform.position = main.MainPC.Position;
                sfx.Play();
            }
        }
    }

    static void _ShakeObjects(System.Collections.Generic.List<IController> list, float offset, float duration, int mode, Bounds? area, float bossOffset = -1f)
    {
        for (int i = 0; i < list.Count; i++)
        {
            IController ctrl = list[i];
            if (ctrl == null || ctrl.IsDead || (area.HasValue && !area.Value.Contains(new Vector3(ctrl.Position.x, area.Value.center.y, ctrl.Position.z))))
                continue;
            float scale = bossOffset >= 0f && ctrl.CharAttr != null && ctrl.CharAttr.Boss == 3 ? bossOffset : offset;
            if (scale <= 0f)
                continue;
            // A character's model shakes under it, so that where it stands and walks stays its own.
            CharController character = ctrl as CharController;
            Transform shaken = character != null && character.CharAnimation.Reference != null ? character.CharAnimation.Reference : ctrl.UnityTransform;
            ShakeGameObject shake = shaken.GetComponent<ShakeGameObject>();
            if (shake == null)
            {
                shake = shaken.gameObject.AddComponent<ShakeGameObject>();
            }
            shake.ShakeObject(false, true, mode, scale, duration);
        }
    }

    void LateUpdate()
    {
        if (target == null || Time.time < m_fWaitUntil)
            return;
        Vector3 wanted = _Wanted(target);
        transform.position = Vector3.Lerp(transform.position - m_vPrevShake, wanted, Mathf.Clamp01(Time.deltaTime * m_fMoveSpeed)) + m_vShake;
        m_vPrevShake = m_vShake;
    }
}
