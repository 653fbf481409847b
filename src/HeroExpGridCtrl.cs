using UnityEngine;

/// <summary>
/// One row of the hero experience list: two hero blocks and their buttons.
/// </summary>
public class HeroExpGridCtrl : MonoBehaviour
{
    public UIBlock_HeroExp Item0;
    public UIBlock_HeroExp Item1;
    public UIButton button0;
    public UIButton button1;
}
