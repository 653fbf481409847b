using UnityEngine;

/// <summary>
/// Battle HUD arrow that points from the leading character (PC) to target, such as the next
/// exit.
/// </summary>
public abstract class LeaderArrow : MonoBehaviour
{
    public Vector3 target;

    protected Transform _PC;

    public abstract Transform PC { get; set; }

    public abstract void Update();
}
