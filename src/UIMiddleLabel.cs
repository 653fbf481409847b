/*
 * Keeps the label horizontally centred on its local origin: whenever the text changes it measures
 * the printed width and sets local x to minus half of it, so text 120 wide gives x = -60.
 */
using UnityEngine;

/// <summary>
/// Center label.
/// </summary>
public class UIMiddleLabel : MonoBehaviour
{
    private UILabel m_Label;
    private string m_sText      = string.Empty;
    void Start()
    {
        if (m_Label == null) {
            m_Label = GetComponent<UILabel>();
        }
        Update();
    }
    
    void Update()
    {
        if (m_Label == null) {
            return;
        }
        // Measuring happens only when the text differs from the cached copy, and UpdateNGUIText
        // runs first so the size uses this label's settings.
        if (m_sText != m_Label.text) {
            m_sText = m_Label.text;
            m_Label.UpdateNGUIText();
            Vector2 size    = NGUIText.CalculatePrintedSize(m_sText);
            transform.localPosition = new Vector3(-size.x * 0.5f, 
                                                  transform.localPosition.y, 
                                                  transform.localPosition.z);
        }
    }

    private void OnDestroy() {
        MRelease.ClearAllObjectPoint(this);
    }
}
