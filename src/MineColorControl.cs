using UnityEngine;

/// <summary>
/// Colours a part of a mine's effect by how far its capture has gone (0 to 1).
/// </summary>
public class MineColorControl : MonoBehaviour
{
    public void ColorControl(float displayRate)
    {
        throw new System.NotImplementedException();
    }
}
