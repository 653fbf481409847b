using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A number drawn with one sprite per character, such as the win streak: character c shows the
/// sprite m_SpritePrefix + c, each m_Space to the right of the one before; m_Sprite is the
/// template the characters are copied from.
/// </summary>
public class ChainUISpriteLabel : MonoBehaviour
{
    public UISprite m_Sprite;
    public string m_SpritePrefix = string.Empty;
    public float m_Space = 20f;

    private List<UISprite> m_Chars = new List<UISprite>();

    public void SetText(string text)
    {
        m_Sprite.gameObject.SetActiveSafe(false);
        for (int i = 0; i < text.Length; ++i)
        {
            if (i == m_Chars.Count)
            {
                m_Chars.Add(NGUITools.AddChild(gameObject, m_Sprite.gameObject).GetComponent<UISprite>());
            }
            m_Chars[i].gameObject.SetActiveSafe(true);
            m_Chars[i].spriteName = m_SpritePrefix + text[i];
            m_Chars[i].transform.localPosition = new Vector3(i * m_Space, 0f, 0f);
        }
        for (int i = text.Length; i < m_Chars.Count; ++i)
        {
            m_Chars[i].gameObject.SetActiveSafe(false);
        }
    }
}
