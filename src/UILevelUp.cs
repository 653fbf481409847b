using UnityEngine;

/// <summary>
/// Player level-up window: old and new level and stamina. A tap closes it; onFinished runs when it
/// is destroyed.
/// </summary>
public class UILevelUp : CUIWindow
{
    public UILabel m_OldLevel;
    public UILabel m_NewLevel;
    public UILabel m_OldStamina;
    public UILabel m_NewStamina;

    public void Init(int oldLevel, int newLevel, uint oldStamina, uint newStamina, System.Action onFinished)
    {
        m_OldLevel.text = oldLevel.ToString();
        m_NewLevel.text = newLevel.ToString();
        m_OldStamina.text = oldStamina.ToString();
        m_NewStamina.text = newStamina.ToString();
        onDestroy.Add(onFinished);
    }

    public override void Initialize()
    {
        UIButton btn = GetComponent<UIButton>();
        btn.onClick.Add(new EventDelegate(OnClose));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UILevelUp0714";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
