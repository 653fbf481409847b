using UnityEngine;

/// <summary>
/// Debug helper on the main camera that NPC AIs look up to draw their paths.
/// </summary>
public class CameraLineMaker : MonoBehaviour
{
}
