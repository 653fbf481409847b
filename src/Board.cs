using UnityEngine;
using System.Text;

/// <summary>
/// Pooled number board of HUDDamage (damage, heal, score): the text is built with Append and
/// shown on numLabel by Enter; InitPosUI places it over its owner.
/// </summary>
public class Board : PoolUnit
{
    public UILabel numLabel;

    protected HUDDamage.Type m_eType;
    protected Transform m_Owner = null;
    protected bool m_bFollow = false;

    private StringBuilder m_Text = new StringBuilder();

    public void Reset(HUDDamage.Type type)
    {
        m_eType = type;
        m_Text.Length = 0;
        numLabel.text = string.Empty;
    }

    public void Append(string text)
    {
        m_Text.Append(text);
    }

    public void Append(int number)
    {
        m_Text.Append(number);
    }

    /// <summary>
    /// Shows the text appended so far.
    /// </summary>
    public void Enter()
    {
        numLabel.text = m_Text.ToString();
    }

    /// <summary>
    /// Places the board over owner; with follow it keeps following it in mUpdate.
    /// </summary>
    public void InitPosUI(Transform owner, bool follow)
    {
        m_Owner = owner;
        m_bFollow = follow;
        transform.localPosition = Scene3D.Scene3DInstance.GameUI.CountWorld2ScreenLocal(owner.position);
    }

    public void PlayAnimation()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Per-frame work of a shown board, run by HUDDamage.
    /// </summary>
    public void mUpdate()
    {
        throw new System.NotImplementedException();
    }
}
