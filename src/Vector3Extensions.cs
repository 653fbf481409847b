using UnityEngine;

public static class Vector3Extensions
{
    /// <summary>
    /// Component-wise product, e.g. a collider's size by its transform's scale.
    /// </summary>
    public static Vector3 MulVector3(this Vector3 a, Vector3 b)
    {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }
}
