using UnityEngine;

/// <summary>
/// Ticker near the bottom of the lobby screen that scrolls the server's marquee messages.
/// </summary>
public class UIMarquee : MonoBehaviour
{
    public void Init()
    {
        throw new System.NotImplementedException();
    }
}
