using UnityEngine;

/// <summary>
/// Scrolls the UVs of the materials it holds.
/// </summary>
public class sfx_UV_Scroller : MonoBehaviour
{
    public Material[] materials;
}
