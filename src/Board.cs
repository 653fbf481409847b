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

    /// <summary>
    /// Shows the board and plays its type's take (HUDDamage.animationName).
    /// </summary>
    public void PlayAnimation()
    {
        gameObject.SetActive(true);
        Animation anim = GetComponent<Animation>();
        if (anim != null)
        {
            anim.Play(HUDDamage.animationName[(int)m_eType]);
        }
    }

    /// <summary>
    /// Per-frame work of a shown board, run by HUDDamage: it keeps over a followed owner, and once
    /// its take has ended (or its owner is gone) it goes back to its pool.
    /// </summary>
    public void mUpdate()
    {
        if (m_bFollow && m_Owner != null)
        {
            transform.localPosition = Scene3D.Scene3DInstance.GameUI.CountWorld2ScreenLocal(m_Owner.position);
        }
        Animation anim = GetComponent<Animation>();
        if ((anim != null && anim.isPlaying) && !(m_bFollow && m_Owner == null))
        {
            return;
        }
        if (this is ScoreBoard)
        {
            NewObjectPool<ScoreBoard>.Instance.Add2D((ScoreBoard)this);
        }
        else
        {
            NewObjectPool<DamageBoard>.Instance.Add2D((DamageBoard)this);
        }
    }
}
