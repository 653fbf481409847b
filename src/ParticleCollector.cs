using UnityEngine;

/// <summary>
/// Keeps a UI particle effect drawn with the sprite it belongs to.
/// </summary>
public class ParticleCollector : MonoBehaviour
{
    public void SetParticleSprite(UISprite sprite, int depthOffset = 0)
    {
        // Each particle system under it is drawn over the sprite.
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>(true))
        {
            SetParticleDepth depth = particle.GetComponent<SetParticleDepth>();
            if (depth == null)
            {
                depth = particle.gameObject.AddComponent<SetParticleDepth>();
            }
            depth.sprite = sprite;
            depth.Depth = depthOffset;
            depth.Init();
        }
    }
}
