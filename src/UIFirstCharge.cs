using UnityEngine;

/// <summary>
/// First charge gift window, offered while the player has never charged.
/// </summary>
public class UIFirstCharge : CUIWindow
{
    public UILabel Lb_Content;
    public UIButton Btn_Charge;

    private bool m_bFromMenu;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIFirstCharge";
    }

    public override void Initialize()
    {
        Btn_Charge.onClick.Clear();
        Btn_Charge.onClick.Add(new EventDelegate(() =>
        {
            // Opened from the menu the store comes over it; offered on its own it gives way.
            if (!m_bFromMenu)
            {
                OnUndo();
            }
            Singleton<CUIManager>.Instance.ShowWindowByType(UIWindowType.Store);
        }));
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// Lists the store's first-purchase bonuses (Store.First_Return) of the products on sale.
    /// </summary>
    public void Init(bool fromMenu)
    {
        m_bFromMenu = fromMenu;
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        foreach (AppStore.Product product in CommonData.Instance.GetIAPProductList(Singleton<Main>.Instance.BuildPlatform))
        {
            foreach (int id in CommonData.Instance.mStoreTable.GetIDList())
            {
                Store store = new Store(id);
                if (store.m_ProductID == product.ID && store.Amount_Fitst > 0)
                {
                    text.AppendLine(store.Name + " " + store.First_Return);
                }
            }
        }
        Lb_Content.text = text.ToString().TrimEnd();
    }
}
