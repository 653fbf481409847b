using UnityEngine;

/// <summary>
/// Hero skin window. EType is the page the skin list shows; SHINE is the skin page (slot type 0),
/// any other value the wing page.
/// </summary>
public class UIHeroSkin : MonoBehaviour
{
    public enum EType
    {
        SHINE = 0,
    }
}
