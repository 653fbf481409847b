using UnityEngine;

/// <summary>
/// Draws the particles or mesh of its object at a depth among the widgets of a panel (or above a
/// sprite), so effects sort with the UI; Depth is the offset.
/// </summary>
public class SetParticleDepth : MonoBehaviour
{
    public int Depth = 0;
    public UIPanel panel;
    public UISprite sprite;

    public void Init()
    {
        // Sorted by the panel's order, then the widget depth: over the sprite in the sprite's panel,
        // else at the panel's depth, with the offset on top.
        UIPanel target = sprite != null ? sprite.panel : panel;
        if (renderer == null || target == null)
        {
            return;
        }
        renderer.sortingOrder = target.sortingOrder + (sprite != null ? sprite.depth + 1 : target.depth) + Depth;
    }
}
