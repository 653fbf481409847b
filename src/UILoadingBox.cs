using UnityEngine;

/// <summary>
/// The "connecting" indicator that CUIManager shows while a request is open; its child "Label"
/// holds the text.
/// </summary>
public class UILoadingBox : MonoBehaviour
{
}
