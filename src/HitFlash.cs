using UnityEngine;

/// <summary>
/// Flashes a character's materials when it is hit.
/// </summary>
public class HitFlash : MonoBehaviour
{
    public void Init(Renderable renderable, CharController owner, Renderable wingRenderable)
    {
        throw new System.NotImplementedException();
    }

    public void Flash()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Returns true when this component restored the materials itself.
    /// </summary>
    public bool ResetHitFlash()
    {
        throw new System.NotImplementedException();
    }

    public static void ClearStaticManagedData()
    {
        throw new System.NotImplementedException();
    }
}
