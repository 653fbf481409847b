using UnityEngine;

/// <summary>
/// One row of the player icon choice: four head icons.
/// </summary>
public class IconGridCtrl : MonoBehaviour
{
    public HeadIcon Icon1;
    public HeadIcon Icon2;
    public HeadIcon Icon3;
    public HeadIcon Icon4;
}
