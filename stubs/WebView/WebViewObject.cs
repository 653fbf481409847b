// Stand-in for the web-view kit's WebViewObject: no web view is shown here; the request is only logged.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public static void OpenWebView(Rect rect, string url)
    {
        Debug.Log("WebViewObject: no web view here to show " + url);
    }
}
