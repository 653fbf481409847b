using UnityEngine;

/// <summary>
/// Keeps a UI particle effect drawn with the sprite it belongs to.
/// </summary>
public class ParticleCollector : MonoBehaviour
{
    public void SetParticleSprite(UISprite sprite, int depthOffset = 0)
    {
        throw new System.NotImplementedException();
    }
}
