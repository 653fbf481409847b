using UnityEngine;

/// <summary>
/// Back button of a screen outside the window stack; a tap calls onClick.
/// </summary>
public class UIBackButton : MonoBehaviour
{
    public System.Action onClick;

    void OnClick()
    {
        if (onClick != null)
        {
            onClick();
        }
    }
}
