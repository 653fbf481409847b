// Stand-in for NGUI's UICamera: the camera that UI events go through; no input device is read here.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    // The camera of the last UI camera that became active.
    public static Camera currentCamera;

    protected void Awake()
    {
        Camera cam = GetComponent<Camera>();
        if (cam != null)
        {
            currentCamera = cam;
        }
    }
}
