/*
 * A tab window with three sub-windows: gifts, limited gift and store. Tab visibility depends on
 * guide progress, player level and version flags. A gem counter stays in sync with the player
 * through the update event.
 */
using UnityEngine;

public class UIIAP : CUITabWindow
{
    public UILabel m_Gem;
    public UIButton m_AddGemButton;

    protected override bool CanShowSubWindow(int index)
    {
        switch (index)
        {
            // During guide step 1502 the gifts tab is always shown. Otherwise it needs the Gifts
            // system to be open at the player's level, plus either at least one gift or a guide in
            // progress.
            case 0:
                if (Singleton<NewGuide>.Instance.IsCurNewGuideType(1502))
                    return true;

                if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Gifts") == false)
                    return false;

                if (Singleton<MainPlayer>.Instance.giftManager.GiftCount <= 0 && !Singleton<NewGuide>.Instance.IsNewGuide())
                    return false;
                break;
            case 1:
                if (CommonData.Instance.IsVersionEnable(VersionControl.SpecialGift) && Singleton<MainPlayer>.Instance.PlayerLevelGiftData.IsShowSpecialGiftBtn())
                    return true;
                return false;
            case 2:
                return true;
        }
        return true;
    }

    protected override void SubWindowError(int index)
    {
        switch (index)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
        }
    }

    //初始化
    public override void Initialize()
    {
        // The prefab paths match the tab indices checked in CanShowSubWindow.
        m_UIName = new string[3];
        m_UIName[0] = "UILocal/Prefabs/UIGifts";
        m_UIName[1] = "UILocal/Prefabs/UILimitGift";
        m_UIName[2] = "UILocal/Prefabs/Store/UIStore";
        m_sEnableSprite = "ID_UI_p328";
        m_sDisableSprite = "ID_UI_p327";

        base.Initialize();

        SetGem();
        // Unsubscribing on destroy stops the player singleton from calling SetGem on a destroyed
        // window.
        Singleton<MainPlayer>.Instance.fnUpdateUI += SetGem;
        onDestroy.Add(() =>
        {
            Singleton<MainPlayer>.Instance.fnUpdateUI -= SetGem;
        });
        m_AddGemButton.onClick.Add(new EventDelegate(() =>
        {
            Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore", true, true, true);
        }));
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIIAP";
    }

    void SetGem()
    {
        m_Gem.text = Singleton<MainPlayer>.Instance.Gem.ToString();
    }
}
