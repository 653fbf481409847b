using UnityEngine;

/// <summary>
/// Hides the walls on the HideWall layer that stand between the camera and the source.
/// </summary>
public class HideWallEffect : MonoBehaviour
{
    public Transform source;
    public Transform mCamera;
    public int layerMask;
}
