/*
 * Shows a notice built from the system-open table row for an id, with an optional icon whose size,
 * scale and position come from that row, plus localized text. Without an icon, the background,
 * title and text move to x = 0 and the icon effects are hidden. Clicking the window or undoing
 * closes it.
 */
using UnityEngine;

public class UISystemOpen : CUIWindow
{
    public UITexture m_Icon;
    public UISprite m_Background;
    public UILabel m_Title;
    public UILabel m_Text;
    public GameObject[] m_IconSFXs;

    public void Init(string id, System.Action fnFinished)
    {
        // Both lookups default to null, and C# concatenates null as empty, so a row with neither
        // column yields an empty path and takes the no-icon branch.
        string iconPath = CommonData.Instance.mSystemOpenLevelTable.GetValue<string>(id, "IconPath", null) + CommonData.Instance.mSystemOpenLevelTable.GetValue<string>(id, "Icon", null);
        if (iconPath != string.Empty)
        {
            Texture t = (Texture)Resources.Load(iconPath, typeof(Texture));
            m_Icon.mainTexture = t;
            // The icon is resized to the texture only when the load returns one; otherwise
            // mainTexture becomes null and the previous size stays.
            if (t != null)
            {
                m_Icon.width = t.width;
                m_Icon.height = t.height;
            }
            float scale = CommonData.Instance.mSystemOpenLevelTable.GetValue<float>(id, "Scale", 0);
            m_Icon.transform.localScale = new Vector3(scale, scale, scale);
        }
        else
        {
            m_Background.transform.localPosition = new Vector3(0, m_Background.transform.localPosition.y, m_Background.transform.localPosition.z);
            m_Title.transform.localPosition = new Vector3(0, m_Title.transform.localPosition.y, m_Title.transform.localPosition.z);
            m_Text.transform.localPosition = new Vector3(0, m_Text.transform.localPosition.y, m_Text.transform.localPosition.z);
            if (m_IconSFXs != null)
            {
                foreach (var icon in m_IconSFXs)
                {
                    icon.SetActiveSafe(false);
                }
            }
        }
        m_Icon.transform.localPosition = new Vector3(CommonData.Instance.mSystemOpenLevelTable.GetValue<float>(id, "X", 0), CommonData.Instance.mSystemOpenLevelTable.GetValue<float>(id, "Y", 0), 0f);
        m_Text.text = Localization.Get(CommonData.Instance.mSystemOpenLevelTable.GetValue<string>(id, "Text", null));
        // fnFinished is registered on onDestroy instead of being called here, which ties it to the
        // window's teardown.
        onDestroy.Add(fnFinished);
    }

    public override void Initialize()
    {
        UIButton btn = GetComponent<UIButton>();
        btn.onClick.Add(new EventDelegate(OnClose));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UISystemOpen";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
