/*
 * Fills one shop tile's labels, icon and VIP marker from a Store entry. One SetItem overload
 * builds the Store from a table ID and picks the purchase-limit layout from the caller's type. The
 * other takes a ready Store, prefers the platform store's price string and picks the limit layout
 * from the entry's LimitCase. Both clear the first-purchase text once the player's Storecontent
 * already holds the product ID.
 */
using UnityEngine;

public class UIBlock_Store : MonoBehaviour {

    /// <summary>名稱</summary>
    public UILabel Lb_Name;
    /// <summary>圖片</summary>
    public UITexture m_MainTexture;
    /// <summary>價錢</summary>
    public UILabel Lb_Price;
    /// <summary>真實價錢</summary>
    public UILabel Lb_RealPrice;
    /// <summary>初始值</summary>
    public UILabel Lb_FirstReturn;
    /// <summary>限購文字</summary>
    public UILabel Lb_LimitUI;
    /// <summary>限購值</summary>
    public UILabel Lb_LimitTimes;
    /// <summary>牽線Icon</summary>
    public UISprite Sp_Daimon;


    /// <summary>
    /// Lb_Name is not touched here, and the limit labels show only when _type is IAP_LIMIT,
    /// whatever the entry's own LimitCase is.
    /// </summary>
    public void SetItem(int _StoreID, StoreType _type = StoreType.IAP)
    {
        Store _store = new Store(_StoreID);

        // Icons are looked up under Texture/Icon in Resources by the m_Icon value; a missing asset
        // gives a null texture.
        m_MainTexture.mainTexture = Resources.Load("Texture/Icon/" + _store.m_Icon) as Texture;
        Lb_Price.text = _store.Price;

        Lb_RealPrice.text = _store.Price_Real;
        if (Singleton<MainPlayer>.Instance.Storecontent.Contains(_store.m_ProductID))
        {
            Lb_FirstReturn.text = string.Empty;
        }
        else
        {
            Lb_FirstReturn.text = _store.First_Return;
        }

        GameObjectExtensions.SetActiveSafe(Sp_Daimon.gameObject, (_store.VipID > 0));
        if (_type == StoreType.IAP_LIMIT)
        {
            GameObjectExtensions.SetActiveSafe(Lb_FirstReturn.gameObject, false);
            GameObjectExtensions.SetActiveSafe(Lb_LimitTimes.gameObject, true);
            GameObjectExtensions.SetActiveSafe(Lb_LimitUI.gameObject, true);
            Lb_LimitTimes.text = Localization.Get("UI261023").Replace("%amount", _store.m_iLimitCase.ToString());
            Lb_LimitUI.text = Localization.Get(_store.m_sLimitUI);
        }
        else
        {
            GameObjectExtensions.SetActiveSafe(Lb_LimitTimes.gameObject, false);
            GameObjectExtensions.SetActiveSafe(Lb_LimitUI.gameObject, false);
        }
    }

    public void SetItem(Store _store)
    {
        
        Lb_Name.text = _store.Name;
        m_MainTexture.mainTexture = Resources.Load("Texture/Icon/" + _store.m_Icon) as Texture;

        // A product found through AppStoreManager supplies its own price string; otherwise the
        // table's Price_Real text is shown.
        AppStore.Product _product = AppStoreManager.Instance.GetProductByProductID(_store.m_ProductID);
        if ( _product != null)
        {
            Lb_RealPrice.text = _product.PriceString;
        }
        else
        {
            Lb_RealPrice.text = _store.Price_Real;
        }

        if (Singleton<MainPlayer>.Instance.Storecontent.Contains(_store.m_ProductID))
        {
            Lb_FirstReturn.text = string.Empty;
        }
        else if (_store.First_Return != string.Empty)
        {
            GameObjectExtensions.SetActiveSafe(Lb_FirstReturn.gameObject, true);
            Lb_FirstReturn.text = _store.First_Return;
        }
        else
        {
            GameObjectExtensions.SetActiveSafe(Lb_FirstReturn.gameObject, false);
        }

        GameObjectExtensions.SetActiveSafe(Sp_Daimon.gameObject, (_store.VipID > 0));
        // A positive LimitCase switches to the limit layout and hides the first-purchase label
        // even if the branch above showed it; LimitCase 3 puts 3 into the UI261023 template's
        // %amount.
        if(_store.m_iLimitCase > 0)
        {
            GameObjectExtensions.SetActiveSafe(Lb_FirstReturn.gameObject, false);
            GameObjectExtensions.SetActiveSafe(Lb_LimitTimes.gameObject, true);
            GameObjectExtensions.SetActiveSafe(Lb_LimitUI.gameObject, true);
            Lb_LimitTimes.text = Localization.Get("UI261023").Replace("%amount", _store.m_iLimitCase.ToString());
            Lb_LimitUI.text = Localization.Get(_store.m_sLimitUI);
        }
        else
        {
            GameObjectExtensions.SetActiveSafe(Lb_LimitTimes.gameObject, false);
            GameObjectExtensions.SetActiveSafe(Lb_LimitUI.gameObject, false);
        }
    }

}
