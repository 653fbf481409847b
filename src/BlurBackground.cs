/*
 * Shows a blurred snapshot of the main and UI camera views on this object's renderer. Start finds
 * or creates a shared offscreen camera and builds the three materials. It also puts this object on
 * the blurplane layer and adds layer 0 to the UI camera's mask. Blur renders both cameras into a
 * full-screen texture, blurs a 320x240 copy and shows the result through mat. OnDestroy restores
 * the UI mask and frees the materials and the kept texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlurBackground : MonoBehaviour
{
    private Material matV;
    private Material matH;
    private Material mat;
    /// <summary>
    /// This is the number of vertical-then-horizontal pass pairs: 3 means six blurring blits, and 0
    /// leaves only the downscale and upscale.
    /// </summary>
    public int times = 3;
    private Camera _cam;
    /// <summary>
    /// This full-screen capture is what mat samples after Blur, so it stays allocated until the
    /// next Blur or OnDestroy releases it.
    /// </summary>
    private RenderTexture rt1;
    private Camera _mainCam;
    private Camera _uiCam;
    private Texture2D tex;
    private bool bDirty;
    private bool bInit;
    private int oriUICameraLayer;
    public static int alpha = 200;

    public List<string> UnvisibleMask = new List<string>();

    private bool bNameCamera;
    private bool bModelCamera;
    void Start()
    {
        // Without a Pro license the component removes itself with bInit still false, so OnEnable
        // and OnDestroy return early.
        if (!Application.HasProLicense())
        {
            Destroy(this);
            return;
        }

        // The offscreen camera is found by object name and shared across instances; it is created
        // hidden and unsaved only when absent.
        GameObject g = GameObject.Find("ShaderCameraObject");
        if (g == null)
        {
            g = new GameObject("ShaderCameraObject");
            _cam = g.AddComponent<Camera>();
            g.hideFlags = HideFlags.HideAndDontSave;
        }
        else
        {
            _cam = g.camera;
        }
        // It is kept disabled so it draws only through the explicit Render calls in Blur.
        _cam.enabled = false;
        matV = new Material(Shader.Find("IS/GaussianBlurV"));
        matH = new Material(Shader.Find("IS/GaussianBlurH"));
        mat = new Material(Shader.Find("IS/CamShader"));

        gameObject.layer = LayerMask.NameToLayer("blurplane");

        renderer.sharedMaterial = mat;

        renderer.enabled = false;

        Camera[] cameras = Camera.allCameras;
        foreach (var cam in cameras)
        {
            if (cam.tag == "MainCamera")
            {
                _mainCam = cam;
                Debug.Log("find main camera");
            }
            else if (cam.tag == "UICamera")
            {
                _uiCam = cam;
                // The original mask is saved so that OnDestroy can remove the added layer-0 bit
                // again.
                oriUICameraLayer = _uiCam.cullingMask;
                _uiCam.cullingMask |= 1;
                Debug.Log("find ui camera");
            }
            else
            {
            }
        }

        if(!UnvisibleMask.Contains("blurplane"))
            UnvisibleMask.Add("blurplane");

        bInit = true;
    }

    void OnEnable()
    {
        if (!bInit)
            return;

        bDirty = true;
    }

    void OnDestroy()
    {
        if (!bInit)
            return;

        _uiCam.cullingMask = oriUICameraLayer;
        renderer.sharedMaterial = null;
        Destroy(mat);
        Destroy(matV);
        Destroy(matH);
        mat = null;
        matV = null;
        matH = null;
        if (rt1 != null)
            RenderTexture.ReleaseTemporary(rt1);

        MRelease.ClearAllObjectPoint(this);
    }

    public void Blur()
    {
        // Blur may be called before Start has run, so it initializes first.
        if (!bInit)
            Start();

        if (rt1 != null)
        {
            RenderTexture.ReleaseTemporary(rt1);
            rt1 = null;
        }

        rt1 = RenderTexture.GetTemporary(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);

        RenderTexture rt0 = RenderTexture.GetTemporary(320, 240, 0, RenderTextureFormat.ARGB32);
        RenderTexture rt2 = RenderTexture.GetTemporary(320, 240, 0, RenderTextureFormat.ARGB32);
        if (_mainCam)
        {
            _cam.CopyFrom(_mainCam);
            // XOR with 0xFFFF keeps layers 0 to 15 except blurplane: with blurplane as layer 8,
            // 0x100 ^ 0xFFFF = 0xFEFF, and layers 16 to 31 stay off.
            _cam.cullingMask = ((1 << LayerMask.NameToLayer("blurplane"))) ^ 0xFFFF;
            _cam.targetTexture = rt1;
            _cam.Render();
        }
        if (_uiCam)
        {
            _cam.CopyFrom(_uiCam);
            _cam.cullingMask = ((1 << LayerMask.NameToLayer("blurplane"))) ^ 0xFFFF;
            _cam.targetTexture = rt1;
            // When the main view is already in rt1, the UI pass skips clearing so it draws on top
            // of that view.
            if (_mainCam)
                _cam.clearFlags = CameraClearFlags.Nothing;
            _cam.Render();
        }
        // Both blur shaders receive the 320x240 size of the buffers they sample.
        matV.SetFloat("_RT_W", rt0.width);
        matV.SetFloat("_RT_H", rt0.height);
        matH.SetFloat("_RT_W", rt0.width);
        matH.SetFloat("_RT_H", rt0.height);

        Graphics.Blit(rt1, rt0);

        for (int i = 0; i < times; ++i)
        {
            rt2.DiscardContents();
            Graphics.Blit(rt0, rt2, matV);

            rt0.DiscardContents();
            Graphics.Blit(rt2, rt0, matH);
        }

        rt1.DiscardContents();

        // The blurred result is upscaled back into rt1, which stays bound to mat while rt0 and rt2
        // go back to the pool.
        Graphics.Blit(rt0, rt1);

        RenderTexture.ReleaseTemporary(rt2);
        RenderTexture.ReleaseTemporary(rt0);

        mat.SetTexture("_MainTex", rt1);
        renderer.enabled = true;
        renderer.sharedMaterial = mat;
    }
}
