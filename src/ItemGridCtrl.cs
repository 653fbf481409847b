using UnityEngine;

/// <summary>
/// One row of the backpack list: three item slots and their buttons.
/// </summary>
public class ItemGridCtrl : MonoBehaviour
{
    public ItemSlot Item0;
    public ItemSlot Item1;
    public ItemSlot Item2;
    public UIButton button0;
    public UIButton button1;
    public UIButton button2;
}
