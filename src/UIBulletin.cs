using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bulletin window: the list of notices of the bulletin/bulletin answer. Each notice ({"title",
/// "content"}) gets a tab under TitleGrid; Content shows the chosen one's text, the first at
/// first. CloseButton closes the window.
/// </summary>
public class UIBulletin : CUIWindow
{
    public UIGrid TitleGrid;
    public UILabel Title;
    public UILabel Content;
    public UIButton CloseButton;

    private List<object> m_List = new List<object>();

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIBulletin";
    }

    public override void Initialize()
    {
        CloseButton.onClick.Add(new EventDelegate(() => OnUndo()));
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    public void Init(List<object> list)
    {
        m_List = list;
        for (int i = 0; i < list.Count; i++)
        {
            int index = i;
            GameObject tab = NGUITools.AddChild(TitleGrid.gameObject);
            tab.name = "Notice" + i;
            tab.AddComponent<BoxCollider>();
            UILabel label = NGUITools.AddChild(tab).AddComponent<UILabel>();
            label.name = "Label";
            label.text = _Get(i, "title");
            tab.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => _Show(index)));
        }
        TitleGrid.Reposition();
        _Show(0);
    }

    private void _Show(int index)
    {
        Title.text = _Get(index, "title");
        Content.text = _Get(index, "content");
    }

    private string _Get(int index, string key)
    {
        Dictionary<string, object> notice = m_List[index] as Dictionary<string, object>;
        return notice != null && notice.ContainsKey(key) ? System.Convert.ToString(notice[key]) : string.Empty;
    }
}
