/*
 * Rules window whose prefab path depends on m_eRuleType: the rune layout for RuleEnum.Rune, the
 * relic layout otherwise.
 */
using UnityEngine;

public class UIRelicRule : CUIWindow
{
    public UIButton backBtn;
    public override string GetPath()
    {
        if (m_eRuleType == RuleEnum.Rune)
        {
            return "UILocal/Prefabs/Relic/UIRuneRule";
        }
        return "UILocal/Prefabs/Relic/UIRelicRule";
    }

    public RuleEnum m_eRuleType;
    public override void Initialize()
    {
        backBtn.onClick.Add(new EventDelegate(()=>{
            OnUndo();
        }));
    }

    /// <summary>
    /// The back button and undo both close the window and report it handled.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void SetType(RuleEnum _type)
    {
        m_eRuleType = _type;
    }
}
