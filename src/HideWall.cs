using UnityEngine;

/// <summary>
/// Hides the renderer it is added to.
/// </summary>
public class HideWall : MonoBehaviour
{
    public void StartHide()
    {
        Renderer render = GetComponent<Renderer>();
        if (render != null)
        {
            render.enabled = false;
        }
    }
}
