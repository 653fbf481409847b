/*
 * Renders a camera into a RenderTexture that a UITexture displays. Start creates the texture at
 * screen size, or at m_vTextureSize, with a 16-bit depth buffer. LateUpdate draws into it by hand
 * each frame, and OnDestroy frees it.
 */
using UnityEngine;

//RenderTexture录制UI
public class CUIRenderTexture : MonoBehaviour
{
    public Camera	m_RenderCamera;
    public UITexture m_uiTexture;
    private RenderTexture m_renderTexture;
	public bool m_AutoTextureSize = true;
	public Vector2 m_vTextureSize = Vector2.zero;
    

	void Start ()
    {
		if (m_AutoTextureSize)
		{
	        m_renderTexture = new RenderTexture(Screen.width, Screen.height, 16);
		}
		else
		{
			m_renderTexture = new RenderTexture((int)m_vTextureSize.x, (int)m_vTextureSize.y, 16);
		}
        m_uiTexture.mainTexture = m_renderTexture;
    }
	
	void LateUpdate ()
    {
        m_renderTexture.DiscardContents();

        if (m_RenderCamera == null)
        {
            m_RenderCamera = GetComponent<Camera>();
        }

        if (m_RenderCamera != null)
        {
            m_RenderCamera.targetTexture = m_renderTexture;
            m_RenderCamera.Render();
            // The camera is switched off after its manual Render, so Unity does not also draw it
            // on its own; each frame's image comes only from this call.
            m_RenderCamera.enabled = false;
        }
	}

    void OnDestroy()
    {
        Destroy(m_renderTexture);
        m_renderTexture = null;
    }
}
