/*
 * Routes Android in-app purchases through one of three store back ends (Google Play, Hami, TWM),
 * chosen by PayWith and bound by SetPaymentMethod. SetPaymentMethod points the query delegates at
 * the chosen back end and hands it this object's result handlers. A price query runs
 * QueryProducts, then QueryProductSuccess, QueryProductSuccess_Single or QueryProductFail. A
 * purchase runs PurchaseItem, then AndPurchaseSuccessful or AndPurchaseFailed. Product lists and
 * pending-reply counts are stored per platform and always read through the current PayWith, so a
 * back end must be selected before querying. QueryCallback and PurchaseCallback are cleared right
 * after they fire, so callers set them again before each request.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One shared instance, reached through Instance; the private constructor stops other code from
/// creating more.
/// </summary>
public class AndroidStoreManger {

    public delegate void FnSearchItem(string ProductID);

    public FnSearchItem SearchItem;  //請各付費平台,在這變量中實作查詢該付費平台的道具的實作

    public delegate void FnSearchItemByList(List<string> lstProductID);

    /// <summary>
    /// QueryProducts sends its requests through this delegate. Each of the three SetPaymentMethod
    /// branches assigns it, while SearchItem is assigned only for Google Play and Hami.
    /// </summary>
    public FnSearchItemByList SearhcItemByList;

    public delegate void FnSetup(Dictionary<string, object> sParam);   //初始化實作

    public FnSetup Setup;

    /// <summary>
    /// A platform counts as enabled only when its key is present and its value is true. Initialize
    /// tests Google Play and then Hami, so if both are enabled PayWith ends up as Hami.
    /// </summary>
    public Dictionary<Platforms, bool> PaymentMethod = new Dictionary<Platforms, bool>();

    public string ProductPrefix = string.Empty;

    /// <summary>
    /// A single flag shared by all platforms: only the first QueryProducts call reloads the list
    /// from CommonData, and later calls reuse what is stored, even after PayWith changes.
    /// </summary>
    public bool firsttimeget = true;

    /// <summary>
    /// Maps game product ID (key) to store product ID (value); GetGameProductID looks it up in
    /// reverse.
    /// </summary>
    public Dictionary<string, string> ProductMapping = new Dictionary<string, string>();

    #region +++ Singlenton +++
    /// <summary>
    /// Created lazily by Instance; isActive reports whether it exists without creating it.
    /// </summary>
    private static AndroidStoreManger mInstance = null;

    public static bool isActive
    {
        get
        {
            return (mInstance != null) ? true : false;
        }
    }

    //===============================================
    // 提供給遊戲呼叫的singlenton實例
    //-----------------------------------------------

    public static AndroidStoreManger Instance {
        get {
            if (mInstance == null) {
                mInstance = new AndroidStoreManger();
            }
            return mInstance;
        }
    }
    #endregion

    private AndroidStoreManger()
    {

    }

    /// <summary>
    /// Selects which entry of the per-platform dictionaries is used and which daemon receives
    /// purchases. SetPaymentMethod overwrites it.
    /// </summary>
    public Platforms PayWith = Platforms.GooglePlay;
    /// <summary>
    /// Non-null while a purchase is pending, which blocks new purchases. Both purchase result
    /// handlers reset it to null.
    /// </summary>
    private AppStore.Product transactingProduct = null;
    /// <summary>
    /// Created on the first successful purchase; each success appends one record.
    /// </summary>
    private List<AppStore.TransactionRecord> nonVerifiedTransactions = null;

    #region UnityAppStore Callback

    #region Set    

    // 購買結果Hanlder
    private AppStoreCallBack _CallBackSet = new AppStoreCallBack();

    /// <summary>
    /// Forwards to _CallBackSet. Every handler that invokes it sets it to null afterwards, so each
    /// assignment serves one purchase result.
    /// </summary>
    public AppStoreCallBack.PurchaseHanlder PurchaseCallback
    {
        get { return _CallBackSet.PurchaseCallback; }
        set
        {
            _CallBackSet.PurchaseCallback = value;
        }
    }

    /// <summary>
    /// Receives string.Empty on success or an error text on failure, and is cleared after one call.
    /// </summary>
    public AppStoreCallBack.QueryHanlder QueryCallback
    {
        get { return _CallBackSet.QueryCallback; }
        set
        {
            _CallBackSet.QueryCallback = value;
        }
    }

    #endregion
    #endregion

    /// <summary>
    /// Number of per-item price replies still expected. QueryProducts sets it to the list size and
    /// each single reply decrements it; for example, with 3 products the callback fires on the
    /// third reply (3→2→1→0).
    /// </summary>
    private Dictionary<Platforms, int> _QueryCount = new Dictionary<Platforms, int>();

    /// <summary>
    /// Product entries are updated in place by the query handlers, so anyone holding ProductList
    /// sees the new prices.
    /// </summary>
    private Dictionary<Platforms, List<AppStore.Product>> _ProductListSet = new Dictionary<Platforms, List<AppStore.Product>>();

    /// <summary>
    /// Reads and writes go to the entry for the current PayWith, so changing PayWith switches which
    /// list is seen.
    /// </summary>
    public List<AppStore.Product> ProductList
    {
        get
        {
            if (_ProductListSet.ContainsKey(PayWith))
            {
                return _ProductListSet[PayWith];
            }
            else
            {
                _ProductListSet.Add(PayWith, new List<AppStore.Product>());
                return new List<AppStore.Product>();
            }
        }
        set
        {
            if (_ProductListSet.ContainsKey(PayWith))
            {
                _ProductListSet[PayWith] = value;
            }
            else
            {
                _ProductListSet.Add(PayWith, value);
            }
        }
    }

    /// <summary>
    /// Set PayWith and QueryCallback before calling. An empty product list completes at once with
    /// QueryCallback(string.Empty) and shows no dialog.
    /// </summary>
    public void QueryProducts()
    {
        if (firsttimeget)
        {
            if (_ProductListSet.ContainsKey(PayWith))
            {
                _ProductListSet[PayWith] = CommonData.Instance.GetIAPProductList(PayWith, true);
            }
            else
            {
                _ProductListSet.Add(PayWith, CommonData.Instance.GetIAPProductList(PayWith, true));
            }

            firsttimeget = false;
        }

        if (!_QueryCount.ContainsKey(PayWith))
        {
            _QueryCount.Add(PayWith, 0);
        }

        // Overwrites any count left over from an earlier query.
        _QueryCount[PayWith] = ProductList.Count;

        if (0 < ProductList.Count)
        {
            string sOperationName = PayWith.ToString() + " " + "android/queryPrice";

            Debug.Log(string.Format("QueryProducts ({0})", sOperationName));

            AppStoreManager.Instance.ShowConnectingDialog(true, sOperationName);

            // The connecting dialog opens on every platform, but the ID list is sent only on an
            // Android device.
            if (Application.platform == RuntimePlatform.Android)
            {
                List<string> lstProducts = new List<string>();

                foreach (AppStore.Product productData in ProductList)
                {
                    lstProducts.Add(productData.ID);
                }

                // If no back end has been bound, nothing is sent.
                if (SearhcItemByList != null)
                {
                    SearhcItemByList(lstProducts);
                }
            }
        }
        else
        {
            Debug.LogWarning("Empty product list android" + PayWith.ToString());

            if (QueryCallback != null)
            {
                QueryCallback(string.Empty);
                QueryCallback = null;
            }
        }
    }

    public void PurchaseItem(string itemID)
    {
        // Only one purchase may run at a time. A second request fails immediately with the same
        // error code string used for an unknown item.
        if (transactingProduct != null)
        {
            Debug.LogWarning(string.Format("The transaction already existed"));

            if (PurchaseCallback != null)
            {
                PurchaseCallback(new Dictionary<string, string>(), "5000615");
                PurchaseCallback = null;
            }
        }
        else
        {
            if (ProductList == null)
            {
                ProductList = CommonData.Instance.GetIAPProductList(PayWith, true);
            }

            // Find returns null when no ID matches. transactingProduct then stays null, so a later
            // purchase is still allowed.
            transactingProduct = ProductList.Find(x => x.ID == itemID);
            if (transactingProduct != null)
            {
                string sOperationName = PayWith.ToString() + "android/purchase";

                AppStoreManager.Instance.ShowConnectingDialog(true, sOperationName);

                // On a device, the purchase goes to the daemon for PayWith. Elsewhere,
                // FakingPurchase reports a failure at once.
                if (Application.platform == RuntimePlatform.Android)
                {
                    switch (PayWith)
                    {
                        case Platforms.GooglePlay: CDaemon<GooglePlayIAB>.Instance.PurchaseItem(itemID); break;
                        case Platforms.Hami: CDaemon<HamiMarket>.Instance.PurchaseItem(itemID); break;
                        case Platforms.TWM: CDaemon<TWMStoreIAP>.Instance.PurchaseItem(itemID); break;
                    }
                }
                else
                {
                    FakingPurchase(itemID);
                }
            }
            else
            {
                Debug.LogWarning(string.Format("{0} does not exist!!!", itemID));

                if (PurchaseCallback != null)
                {
                    PurchaseCallback(new Dictionary<string, string>(), "5000615");
                    PurchaseCallback = null;
                }
            }
        }
    }

    /// <summary>
    /// The success branch of AndPurchaseSuccessful leaves the purchase dialog open; this method
    /// closes it.
    /// </summary>
    public void OnPurchaseVerifyFinish()
    {
        Debug.LogWarning("OnPurchaseVerifyFinish");

        string sOperationName = PayWith.ToString() + "android/purchase";

        AppStoreManager.Instance.ShowConnectingDialog(false, sOperationName);
    }

    /// <summary>
    /// Passes the item ID as the error ID, so PurchaseCallback receives the item ID as its error
    /// string.
    /// </summary>
    public void FakingPurchase(string itemID)
    {
        AndPurchaseFailed(PayWith, itemID);
    }

    #region Android Play Callback
    /// <summary>
    /// Expects data shaped like "code:message" and passes only the second field, e.g. "E:timeout"
    /// gives "timeout". Without a colon the callback is skipped but still cleared. Only the Hami
    /// branch of SetPaymentMethod registers this handler.
    /// </summary>
    public void QueryProductFail(Platforms payment, string data)
    {
        string sOperationName = payment.ToString() + "android/queryPrice";

        Debug.Log(string.Format("QueryProductFail ({0}): {1} : {2}", payment, data, sOperationName));

        AppStoreManager.Instance.ShowConnectingDialog(false, sOperationName);

        if (QueryCallback != null)
        {
            string[] splitData = data.Split(':');
            if (1 < splitData.Length) {
                QueryCallback(splitData[1]);
            }

            QueryCallback = null;
        }
    }

    /// <summary>
    /// Handles one price reply shaped "id:priceString:prefix[:priceType]". The price is parsed from
    /// priceString after dropping prefix.Length leading characters; for example, "gem:$1.99:$"
    /// yields "1.99", so Price is 1.99.
    /// </summary>
    public void QueryProductSuccess_Single(Platforms payment, string data)
    {
        Debug.Log(string.Format("QueryProductSuccess_Single ({0}): {1}", payment, data));

        // Decremented before matching, so a reply for an ID not in the list still counts toward
        // completion.
        _QueryCount[payment]--;

        string[] splitData = data.Split(':');
        for (int index = 0; index < _ProductListSet[payment].Count; index++)
        {
            if (_ProductListSet[payment][index].ID == splitData[0])
            {
                float fPrice = _ProductListSet[payment][index].Price;
                System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Currency;

                string nougid = splitData[1].Substring(splitData[2].Length);
                try
                {
                    // On a FormatException the product keeps its previous Price.
                    fPrice = float.Parse(nougid, style);
                }
                catch (System.FormatException)
                {
                    Debug.LogWarning(string.Format(
                        "Unable to parse '{0}' with styles {1}.",
                        nougid, style.ToString()));
                }

                _ProductListSet[payment][index].Price = fPrice;
                // PriceString keeps the full display text, including the prefix.
                _ProductListSet[payment][index].PriceString = splitData[1];    //根據google不處理貨幣類型

                // Only Google Play stores the fourth field as PriceType.
                if (payment == Platforms.GooglePlay)
                {
                    try
                    {
                        _ProductListSet[payment][index].PriceType = splitData[3];
                        Debug.Log("PriceType = " + splitData[3]);
                    }
                    catch (System.FormatException)
                    {
                        Debug.LogWarning("GooglePlay Unable to get {3} PriceType.");
                    }
                }

                Debug.Log("ID = " + _ProductListSet[payment][index].ID + " Price = " + _ProductListSet[payment][index].PriceString);

                break;
            }
        }

        // Uses <= 0, so replies arriving after the count reaches zero also close the dialog and
        // fire any callback that was set again.
        if (0 >= _QueryCount[payment])
        {
            string sOperationName = payment.ToString() + "android/queryPrice";

            Debug.Log(string.Format("QueryProductSuccess ({0}): {1} : {2}", payment, data, sOperationName));

            AppStoreManager.Instance.ShowConnectingDialog(false, sOperationName);

            if (QueryCallback != null)
            {
                QueryCallback(string.Empty);
                QueryCallback = null;
            }
        }
    }

    public void QueryProductSuccess(Platforms payment, string data)
    {
        string sOperationName = payment.ToString() + "android/queryPrice";

        Debug.Log(string.Format("QueryProductSuccess ({0}): {1} : {2}", payment, data, sOperationName));

        AppStoreManager.Instance.ShowConnectingDialog(false, sOperationName);

        string[] stringSeparators = new string[] { "@" };
        // RemoveEmptyEntries keeps a trailing or doubled "@" from producing an empty entry.
        string[] split = data.Split(stringSeparators, System.StringSplitOptions.RemoveEmptyEntries);

        foreach (string retString in split)
        {
            string[] splitData = retString.Split(':');

            // Entries with fewer than three fields are skipped, because the prefix length in field
            // three is needed to cut the price.
            if (3 > splitData.Length)
                continue;

            for (int index = 0 ; index < _ProductListSet[payment].Count ; index++)
            {
                if (_ProductListSet[payment][index].ID == splitData[0])
                {
                    double fPrice = _ProductListSet[payment][index].Price;
                    System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Currency;

                    string nougid = splitData[1].Substring(splitData[2].Length);
                    try
                    {
                        // Parsed as a double and narrowed to float when stored.
                        fPrice = double.Parse(nougid, style);
                    }
                    catch (System.FormatException)
                    {
                        Debug.LogWarning(string.Format(
                            "Unable to parse '{0}' with styles {1}.",
                            nougid, style.ToString()));
                    }

                    _ProductListSet[payment][index].Price = (float)fPrice;
                    _ProductListSet[payment][index].PriceString = splitData[1];    //根據google不處理貨幣類型

                    Debug.Log("ID = " + _ProductListSet[payment][index].ID + " Price = " + _ProductListSet[payment][index].PriceString);

                    break;
                }
            }
        }
        
        if (QueryCallback != null)
        {
            QueryCallback(string.Empty);
            QueryCallback = null;
        }
    }

    /// <summary>
    /// Closes the purchase dialog and forwards errorID unchanged. Clearing transactingProduct lets
    /// the next PurchaseItem proceed.
    /// </summary>
    public void AndPurchaseFailed(Platforms payment, string errorID)
    {
        Debug.LogWarning("Failed to errorID : " + errorID);

        string sOperationName = payment.ToString() + "android/purchase";

        AppStoreManager.Instance.ShowConnectingDialog(false, sOperationName);

        if (PurchaseCallback != null)
        {
            PurchaseCallback(new Dictionary<string, string>(), errorID);
            PurchaseCallback = null;
        }

        transactingProduct = null;
    }

    /// <summary>
    /// A "cancelpurchase" key marks a cancellation: the dialog closes, no record is kept, and
    /// PurchaseCallback is neither invoked nor cleared. Otherwise a record is built with the
    /// pending product, and the callback receives mapParam with an empty error.
    /// </summary>
    public void AndPurchaseSuccessful(Platforms payment, Dictionary<string, string> mapParam)
    {
        Debug.Log("AndPurchaseSuccessful : mapParam " + mapParam.ToString());

        if (!mapParam.ContainsKey("cancelpurchase"))
        {
            AppStore.TransactionRecord transaction = new AppStore.TransactionRecord();
            transaction.platform = payment;
            transaction.time = System.DateTime.UtcNow;
            // Captured here because transactingProduct is cleared at the end of this method.
            transaction.product = transactingProduct;
            transaction.data = string.Empty;

            if (nonVerifiedTransactions == null)
            {
                nonVerifiedTransactions = new List<AppStore.TransactionRecord>();
            }

            nonVerifiedTransactions.Add(transaction);

            if (PurchaseCallback != null)
            {
                PurchaseCallback(mapParam, string.Empty);
                PurchaseCallback = null;
            }
        }
        else
        {
            Debug.Log("AndPurchaseSuccessful : cancelpurchase");

            string sOperationName = payment.ToString() + "android/purchase";
            AppStoreManager.Instance.ShowConnectingDialog(false, sOperationName);
        }

        // Reset in both branches so another purchase can start.
        transactingProduct = null;
    }

    #endregion

    /// <summary>
    /// Besides testing the flag, this switches the active back end when the platform is enabled.
    /// </summary>
    private bool _TestPayment(Platforms payment)
    {
        if (PaymentMethod.ContainsKey(payment) && PaymentMethod[payment])
        {
            SetPaymentMethod(payment);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Only Google Play receives act as its setup-finished callback, and it is assigned before
    /// Initialize runs. Hami is initialized inside SetPaymentMethod, and TWM is not tested here.
    /// </summary>
    public void Initialize(System.Action act)
    {
        if (_TestPayment(Platforms.GooglePlay))
        {
            CDaemon<GooglePlayIAB>.Instance.onEventSetupFinished = act;
            CDaemon<GooglePlayIAB>.Instance.Initialize();
        }

        if (_TestPayment(Platforms.Hami))
        { }

        if (ProductMapping != null && ProductMapping.Count == 0)
        { }
    }

    /// <summary>
    /// Binds the query delegates, result handlers and PayWith to one back end. A platform that
    /// matches no branch leaves everything unchanged. Hami and TWM are initialized here, while
    /// Google Play is initialized by Initialize.
    /// </summary>
    public void SetPaymentMethod(Platforms ePayment)
    {
        if (ePayment == Platforms.GooglePlay)
        {
            Debug.Log("AndroidStoreManager: pay with google billing");

            // The same method group is bound to both delegate types, so the daemon must provide
            // one overload for a single ID and one for a list.
            SearchItem = CDaemon<GooglePlayIAB>.Instance.queryProduct;
            SearhcItemByList = CDaemon<GooglePlayIAB>.Instance.queryProduct;


            CDaemon<GooglePlayIAB>.Instance.OnAndPurchaseSucceed = AndPurchaseSuccessful;
            CDaemon<GooglePlayIAB>.Instance.OnAndPurchaseFail = AndPurchaseFailed;
     
            CDaemon<GooglePlayIAB>.Instance.AndQueryCallback = QueryProductSuccess;
            CDaemon<GooglePlayIAB>.Instance.AndQueryCallback_Single = QueryProductSuccess_Single;

            PayWith = Platforms.GooglePlay;
        }
        else if (ePayment == Platforms.Hami) {

            Debug.Log("AndroidStoreManager: pay with CHT billing");

            CDaemon<HamiMarket>.Instance.Initialize();

            SearchItem = CDaemon<HamiMarket>.Instance.QueryProduct;
            SearhcItemByList = CDaemon<HamiMarket>.Instance.QueryProduct;


            CDaemon<HamiMarket>.Instance.OnAndPurchaseSucceed = AndPurchaseSuccessful;
            CDaemon<HamiMarket>.Instance.OnAndPurchaseFail = AndPurchaseFailed;

            CDaemon<HamiMarket>.Instance.AndQueryCallback = QueryProductSuccess;
            CDaemon<HamiMarket>.Instance.AndQueryCallback_Single = QueryProductSuccess_Single;

            // The Hami branch is the only one that wires a query-failure handler.
            CDaemon<HamiMarket>.Instance.AndQueryFailCallback = QueryProductFail;

            PayWith = Platforms.Hami;
        }
        else if (ePayment == Platforms.TWM) {

            Debug.Log("AndroidStoreManager: pay with TWM billing");

            CDaemon<TWMStoreIAP>.Instance.Initialize();

            // SearchItem is not reassigned here, so it keeps whichever back end was bound before,
            // or null.
            SearhcItemByList = CDaemon<TWMStoreIAP>.Instance.QueryProduct;

            CDaemon<TWMStoreIAP>.Instance.OnAndPurchaseSucceed = AndPurchaseSuccessful;
            CDaemon<TWMStoreIAP>.Instance.OnAndPurchaseFail = AndPurchaseFailed;

            CDaemon<TWMStoreIAP>.Instance.AndQueryCallback = QueryProductSuccess;
            CDaemon<TWMStoreIAP>.Instance.AndQueryCallback_Single = QueryProductSuccess_Single;

            PayWith = Platforms.TWM;
        }
    }

    /// <summary>
    /// Does nothing when SearchItem is unset.
    /// </summary>
    public void CallSearchItem(string sProductID)
    {
        string strProductID = sProductID;        

        if (SearchItem != null)
        {
            SearchItem(strProductID);
        }
    }

    public void CallSearchItem(List<string> lstProductID)
    {
        if (SearhcItemByList != null)
        {
            SearhcItemByList(lstProductID);
        }
    }

    /// <summary>
    /// Reverse lookup through ProductMapping, applied only to IDs starting with ProductPrefix
    /// (ordinal compare). For example, with prefix "p." and mapping {"gem": "p.gem"}, "p.gem"
    /// returns "gem". An ID with no matching value is returned unchanged.
    /// </summary>
    public string GetGameProductID(string sProductID)
    {
        string strProductID = sProductID;

        if (strProductID.StartsWith(ProductPrefix, System.StringComparison.Ordinal))
        {
            foreach (KeyValuePair<string, string> item in ProductMapping)
            {
                if (strProductID == item.Value)
                {
                    strProductID = item.Key;
                    break;
                }
            }
        }

        Debug.Log("GetGameProductID = " + strProductID);

        return strProductID;
    }

}
