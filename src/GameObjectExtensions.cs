using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// Sets the active state only when it changes, and does nothing on a null object.
    /// </summary>
    public static void SetActiveSafe(this GameObject go, bool isActived)
    {
        if (go != null && go.activeSelf != isActived)
        {
            go.SetActive(isActived);
        }
    }
}
