using UnityEngine;

/// <summary>
/// Colours a part of a mine's effect by how far its capture has gone (0 to 1): the renderer's
/// colour property m_ColorName goes from m_From at 0 to m_To at 1.
/// </summary>
public class MineColorControl : MonoBehaviour
{
    public Color m_From = Color.red;
    public Color m_To = new Color(0f, 0f, 1f);
    public string m_ColorName = "_TintColor";

    public void ColorControl(float displayRate)
    {
        Renderer render = GetComponent<Renderer>();
        if (render != null)
        {
            render.material.SetColor(m_ColorName, Color.Lerp(m_From, m_To, displayRate));
        }
    }
}
