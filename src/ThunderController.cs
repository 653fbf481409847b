using UnityEngine;

/// <summary>
/// A room's thunder effect: strikes now and then, can be paused, or struck once on demand.
/// </summary>
public class ThunderController : MonoBehaviour
{
    public void SetPause(bool pause)
    {
        throw new System.NotImplementedException();
    }

    public void DoOnce()
    {
        throw new System.NotImplementedException();
    }
}
