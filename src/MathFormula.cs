using UnityEngine;

/// <summary>
/// Distances on the ground plane: x and z count, height does not.
/// </summary>
public static class MathFormula
{
    public static float SqrMagnitude2D(Vector3 a, Vector3 b)
    {
        float dx = a.x - b.x;
        float dz = a.z - b.z;
        return dx * dx + dz * dz;
    }

    public static float Magnitude2D(Vector3 a, Vector3 b)
    {
        return Mathf.Sqrt(SqrMagnitude2D(a, b));
    }
}
