using UnityEngine;

/// <summary>
/// The login screen's language window: one button per available language (Main.LanguageList),
/// labelled from the LanguageProfile table. Choosing one switches the game to it and closes the
/// window; the back action closes it unchanged.
/// </summary>
public class UILanguageSelector : CUIWindow
{
    public UIGrid languageGrid;
    public GameObject languageBtnPrefab;
    public UIButton close_Btn;

    public override void Initialize()
    {
        close_Btn.onClick.Add(new EventDelegate(() => { OnClose(); }));

        foreach (string language in Singleton<Main>.Instance.LanguageList)
        {
            string chosen = language;
            UIButton button = NGUITools.AddChild<UIButton>(languageGrid.gameObject, languageBtnPrefab);
            button.name = language;
            string content;
            string spriteName;
            CommonData.Instance.GetLanguageProfile(language, out content, out spriteName);
            UILabel label = button.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = content;
            }
            button.onClick.Add(new EventDelegate(() => OnLanguage(chosen)));
        }
        languageGrid.Reposition();
    }

    private void OnLanguage(string language)
    {
        Singleton<Main>.Instance.SwitchLanguage(language);
        OnClose();
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UILanguageSelector";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
