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
        throw new System.NotImplementedException();
    }
}
