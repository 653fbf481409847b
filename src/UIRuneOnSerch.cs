/*
 * Offers two buttons that open the rune gathering and rune fight windows, plus a close button.
 * GetPath returns the same prefab path that UIRuneOnRune's add cell opens.
 */
using UnityEngine;


using Object = UnityEngine.Object;

public class UIRuneOnSerch : CUIWindow
{
    public UIButton m_btnRuneFram;
    public UIButton m_btnRuneFight;
    public UIPanel m_pMain;
    public UIButton m_BtnClose;



    /// 初始化
	public override void Initialize()
	{
        // Opening the gather or fight window leaves this one open; only the close button calls
        // OnUndo.
        m_btnRuneFram.onClick.Clear();
        m_btnRuneFram.onClick.Add(new EventDelegate(() =>
        {
            Singleton<CUIManager>.Instance.ShowWindowByType(UIWindowType.RuneGather);
        }));

        m_btnRuneFight.onClick.Clear();
        m_btnRuneFight.onClick.Add(new EventDelegate(() =>
        {
            Singleton<CUIManager>.Instance.ShowWindowByType(UIWindowType.RuneFight);
        }));
     
        // Main panel sits one depth above the window's own panel.
        m_pMain.depth = this.GetComponent<UIPanel>().depth +1;
        m_BtnClose.onClick.Clear();
        m_BtnClose.onClick.Add(new EventDelegate( () =>
        {
            OnUndo();

        }));

	}
     
    // 获取prefab路径
    public override string GetPath()
    {
        return "UILocal/Prefabs/Relic/UIRuneOnSerch";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

	
}
