/*
 * A simple window with a cancel button and a choice grid. Initialize wires cancel to OnClose, and
 * ESC closes the window too. Start gives the scroll panel the window panel's depth.
 */
using UnityEngine;

public class UISelectLevel : CUIWindow
{
    public UIButton CancelBtn;
    public UIGrid Chose;
    public UIPanel scrollPanel;
    private void Start()
    {
        scrollPanel.depth = this.GetComponent<UIPanel>().depth;       
    }
    /// <summary>
    /// 窗口初始化
    /// </summary>
    public override void Initialize()
    {
        CancelBtn.onClick.Add(new EventDelegate(OnClose));//退出按键

    }

    /// <summary>
    /// prefab路径
    /// </summary>
    public override string GetPath()
    {
        return "UILocal/Prefabs/Battle/UISelectLevel";
    }
    /// <summary>
    /// ESC处理函数
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
