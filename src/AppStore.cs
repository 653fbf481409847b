/*
 * Runs in-app product price queries and purchases through one persistent component, sending
 * requests to ServerInterface on iPhone and simulating timed replies elsewhere. QueryProducts
 * loads the product list and waits for QueryProductSuccess or QueryProductFailed, which parse
 * prices and fire the query callback. PurchaseItem marks one product as in progress until
 * PurchaseSuccessful or PurchaseFailed reports the outcome. Both callbacks are one-shot: each
 * result path invokes the callback and then clears it, so callers must set it again before every
 * request. VersionCheck, in the same file, polls a pending web request each frame and reports true
 * or false to a callback once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class AppStore : MonoBehaviour, IAppStore
{
    /// <summary>
    /// One purchase that reached PurchaseSuccessful: the runtime platform, the UTC time it was
    /// recorded, the product that was in progress and the code string passed to PurchaseSuccessful.
    /// </summary>
    public class TransactionRecord
    {
        public Platforms platform;
        public DateTime time;
        public Product product;
        public string data;
    }

    /// <summary>
    /// Store item keyed by ID. The constructor takes the price as an int and stores it in a float.
    /// QueryProductSuccess later replaces Price and PriceString with the values the store reports.
    /// The constructor does not set PriceType, so it stays empty until assigned.
    /// </summary>
    public class Product
    {
        public Product(string id, int num, int price, Platforms ePayment, string icon)
        {
            _ID = id;
            _Num = num;
            _Price = price;
            _PaymentType = ePayment;
            _Icon = icon;
        }

        string _ID = string.Empty;
        public string ID { get { return _ID; } } // key of product

        int _Num;
        public int Num { get { return _Num; } }

        float _Price;
        public float Price { get { return _Price; } set { _Price = value; } } // unit

        string _PriceType = string.Empty;
        public string PriceType { get { return _PriceType; } set { _PriceType = value; } } // dollar w0n t00..

        string _Icon = string.Empty;
        public string Icon { get { return _Icon; } }


        string _PriceString = string.Empty;
        public string PriceString { get { return _PriceString; } set { _PriceString = value; } } // $10.02

        Platforms _PaymentType;
        public Platforms PaymentType { get { return _PaymentType; } set { _PaymentType = value; } }
    }

    /// <summary>
    /// Completed purchases recorded by PurchaseSuccessful. The list is created on the first
    /// success, and this class only appends to it.
    /// </summary>
    List<TransactionRecord> nonVerifiedTransactions; // in case of network problem
    /// <summary>
    /// The product of the purchase in progress. While it is non-null, further PurchaseItem calls
    /// are refused until PurchaseFailed or PurchaseSuccessful resets it to null.
    /// </summary>
    Product transactingProduct;
    /// <summary>
    /// Set true once a query has finished with a product list, either after parsing store prices or
    /// when the list is empty. QueryProductFailed leaves it unchanged.
    /// </summary>
    public bool ProductQueried;

    /// <summary>
    /// Holds both callbacks; the two properties below only forward to it.
    /// </summary>
    AppStoreCallBack _CallBackSet = new AppStoreCallBack();
    public AppStoreCallBack.PurchaseHanlder PurchaseCallback
    {
        get { return _CallBackSet.PurchaseCallback; }
        set { _CallBackSet.PurchaseCallback = value; }
    }

    public AppStoreCallBack.QueryHanlder QueryCallback
    {
        get { return _CallBackSet.QueryCallback; }
        set { _CallBackSet.QueryCallback = value; }
    }

    List<Product> _ProductList = new List<Product>();
    public List<Product> ProductList
    {
        get { return _ProductList; }
        set { _ProductList = value; }
    }

    private List<TransactionRecord> NonVerifiedTransactions
    {
        get { return nonVerifiedTransactions; }
        set { nonVerifiedTransactions = value; }
    }

    /////////////////////////////////////////////////
    // Singleton
    /////////////////////////////////////////////////
    static AppStore mInstance = null;

    public static bool isActive
    {
        get
        {
            return mInstance != null;
        }
    }

    /// <summary>
    /// Returns the registered instance if there is one. Otherwise it uses any AppStore found in the
    /// loaded scenes, and failing that adds one to a new GameObject that persists across scene
    /// loads, so callers need not place the component in a scene.
    /// </summary>
    public static AppStore Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(AppStore)) as AppStore;
                if (mInstance == null)
                {
                    GameObject go = new GameObject("__AppStore__");
                    // to prevent the game object from being destroyed every time the scene loaded.
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<AppStore>();

                }
            }
            return mInstance;
        }
    }

    void Awake()
    { // call asap..this is to make sure this script object is unique
        // The first AppStore to wake claims the singleton and survives scene loads. Any later one
        // destroys its whole GameObject, so nothing else should live on that object.
        if (mInstance == null)
        {
            mInstance = this;
            // to prevent the game object from being destroyed every time the scene loaded.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Re-claims the empty slot when this component is enabled again after the instance was
    /// cleared.
    /// </summary>
    void OnEnable()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    /// <summary>
    /// Clears the slot only if it belongs to this object, so destroying a rejected duplicate does
    /// not drop the live instance.
    /// </summary>
    void OnDestroy()
    {
        if (mInstance == this)
            mInstance = null;
    }
    /////////////////////////////////////////////////
    // end of Singleton
    /////////////////////////////////////////////////





    /////////////////////////////////////////////////
    // Client-side interactions
    /////////////////////////////////////////////////
    public void DownloadProducts()
    {
    }

    // query store and cache the whole product list.
    public void QueryProducts()
    {
        //cache local product list
        AppStoreManager.Instance.ProductList = CommonData.Instance.GetIAPProductList(Singleton<Main>.Instance.BuildPlatform, true);

        if (ProductList.Count > 0)
        {
            // The dialog opened here is closed by QueryProductSuccess or QueryProductFailed.
            AppStoreManager.Instance.ShowConnectingDialog(true, "appStore/queryPrice");

            // Outside iPhone, FakingQueryProduct simulates the reply two seconds later, invoked by
            // name.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // IDs are joined with '@', e.g. two products a and b give "a@b".
                // QueryProductSuccess splits replies on the same separator.
                var formatString = new System.Text.StringBuilder();

                for (int i = 0; i < ProductList.Count; ++i)
                {
                    if (i > 0)
                        formatString.Append('@');
                    formatString.Append(ProductList[i].ID);
                }

                ServerInterface.QueryProduct(formatString.ToString());
            }
            else
                Invoke("FakingQueryProduct", 2f);
        }
        else
        {
            // With no products nothing is sent. The query callback fires at once with an empty
            // error string, the same value used for success.
            Debug.LogWarning("Empty product list");
            if (QueryCallback != null)
            {
                QueryCallback(string.Empty);
                QueryCallback = null;
            }
            ProductQueried = true;
        }
    }

    /// <summary>
    /// The Conditional attribute removes only direct call sites in non-editor builds. The method
    /// itself stays compiled, so the Invoke by name in QueryProducts still reaches it.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void FakingQueryProduct()
    {
        var formatString = new System.Text.StringBuilder();
        for (int i = 0; i < ProductList.Count; ++i)
        {
            if (i > 0)
                formatString.Append('@');
            // Each entry is ID, price text and price type joined by ':'. For example, ID "gem10"
            // with Price 30 gives "gem10:NT30.00:NT", which is the shape QueryProductSuccess
            // parses.
            formatString.AppendFormat("{0}:NT{1:0.00}:NT", ProductList[i].ID, ProductList[i].Price);
        }
        Debug.Log(formatString.ToString());
        QueryProductSuccess(formatString.ToString());
    }

    public void PurchaseItem(string itemID)
    {
        // Only one purchase may be in progress. A second request gets the error callback while the
        // first stays pending.
        if (transactingProduct != null)
        {
            UnityEngine.Debug.LogWarning(string.Format("The transaction already existed"));
            if (PurchaseCallback != null)
            {
                PurchaseCallback(new Dictionary<string, string>(), "5000615");
                PurchaseCallback = null;
            }
        }
        else
        {
            // Matches by exact ID, and the first product with that ID wins.
            transactingProduct = ProductList.FirstOrDefault(x => x.ID == itemID);
            if (transactingProduct != null)
            {
                AppStoreManager.Instance.ShowConnectingDialog(true, "appStore/purchase");

                // On iPhone the outcome arrives later through PurchaseSuccessful or
                // PurchaseFailed. Elsewhere FakingPurchase schedules a failure.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    ServerInterface.PurchaseItem(itemID);
                }
                else
                    FakingPurchase(itemID);
            }
            else
            {
                // An unknown ID leaves transactingProduct null, so the next PurchaseItem is not
                // blocked.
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
    /// Only closes the purchase dialog; it does not touch transactingProduct or the callback.
    /// </summary>
    public void OnPurchaseVerifyFinish()
    {
        Debug.LogWarning("OnPurchaseVerifyFinish");
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/purchase");
    }

    // this will fail purchasing
    public void FakingPurchase(string itemID)
    {
        // Every purchase outside iPhone ends in PurchaseFailed after 1.5 seconds.
        Invoke("PurchaseFailed", 1.5f);
    }
    // being a stub when tr authorize fail.
    public void PurchaseFailed()
    {
        Debug.LogWarning("Failed to purchase");
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/purchase");
        if (PurchaseCallback != null)
        {
            PurchaseCallback(new Dictionary<string, string>(), "5000615");
            PurchaseCallback = null;
        }
        // Reset only after the callback returns, so a PurchaseItem issued from inside the callback
        // is refused as already in progress.
        transactingProduct = null;
    }
    // after verification, process store the item.
    // this will process when purchase is success.
    public void PurchaseSuccessful(string code)
    {
        Debug.Log("base4 reciept received");
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/purchase");
        TransactionRecord transaction = new TransactionRecord();
        // Records iOS only when running on iPhone; any other runtime records Platforms.None.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            transaction.platform = Platforms.iOS;
        else
            transaction.platform = Platforms.None;
        transaction.time = DateTime.UtcNow;
        transaction.product = transactingProduct;
        transaction.data = code;
        if (nonVerifiedTransactions == null)
            nonVerifiedTransactions = new List<TransactionRecord>();
        nonVerifiedTransactions.Add(transaction);

        if (PurchaseCallback != null)
        {
            // On success the caller receives the store name and the code string, with an empty
            // error.
            Dictionary<string, string> purchaseResult = new Dictionary<string, string>()
                { { "store", "applestore" }, { "code", code } };

            PurchaseCallback(purchaseResult, string.Empty);
            PurchaseCallback = null;
        }

        // Cleared after the callback, so a purchase started from within the callback is refused.
        transactingProduct = null;
    }

    // cache product lsit
    public void QueryProductSuccess(string data)
    {
        Debug.Log("QueryProductSuccess : " + data);
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/queryPrice");
        // The reply holds entries separated by '@', each "ID:priceText:priceType". Entries with
        // fewer than three ':' parts are skipped, and IDs not in ProductList are ignored.
        string[] tempProducts = data.Split('@');
        foreach (var item in tempProducts)
        {
            string[] splitList = item.Split(':');
            if (splitList.Length < 3)
                continue;

            Product tempItem = ProductList.FirstOrDefault(x => x.ID == splitList[0]);
            if (tempItem != null)
            {
                // Starts from the current price, so a failed parse keeps it.
                double value = tempItem.Price;
                System.Globalization.NumberStyles styles = System.Globalization.NumberStyles.Number | System.Globalization.NumberStyles.AllowCurrencySymbol | System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowParentheses;

                // Strips a prefix as long as the price type from the price text. For example,
                // "NT30.00" with type "NT" leaves "30.00", which parses to 30.
                string strTemp = splitList[1].Substring(splitList[2].Length);
                try
                {
                    value = double.Parse(strTemp, styles);
                }
                catch (FormatException)
                {
                    UnityEngine.Debug.LogWarning(string.Format("Unable to parse '{0}' with styles {1}.", strTemp, styles.ToString()));
                }

                tempItem.Price = (float)value;
                // PriceString keeps the full text, prefix included, e.g. "NT30.00".
                tempItem.PriceString = splitList[1];
            }
        }

        // Set even when no entry matched, so it marks the query as finished, not that prices
        // changed.
        ProductQueried = true;
        if (QueryCallback != null)
        {
            QueryCallback(string.Empty);
            QueryCallback = null;
        }
    }

    /// <summary>
    /// Closes the dialog and reports a non-empty error code to the query callback; ProductQueried
    /// keeps its value.
    /// </summary>
    public void QueryProductFailed(string data)
    {
        Debug.Log("AppStore QueryProductFailed : " + data);
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/queryPrice");
        if (QueryCallback != null)
        {
            QueryCallback("5000617");
            QueryCallback = null;
        }
    }
}

#region VersionCheck
/// <summary>
/// Polls a pending WWW request in Update and reports the outcome once through m_fnOnInactivated.
/// </summary>
public class VersionCheck : MonoBehaviour
{
    static VersionCheck m_Instance;

    static GameObject m_ObjAttached;

    WWW m_pWWW;
    float m_fStartTime;
    static float m_fTimeout = 30f;

    /// <summary>
    /// Adds the component on first use to a persistent "VersionCheck" object. The object is held in
    /// a static field, so if the component is removed a new one is added to the same object.
    /// </summary>
    public static VersionCheck Instance
    {
        get
        {
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("VersionCheck");
                    DontDestroyOnLoad(m_ObjAttached);
                }

                m_Instance = m_ObjAttached.AddComponent<VersionCheck>();
            }

            return m_Instance;
        }
    }

    void Update()
    {
        if (m_pWWW == null)
            return;

        // Success means the JSON has a non-empty "results" list. The "version" of the first entry
        // is only logged.
        if (m_pWWW.isDone)
        {
            var contents = MiniJSON.Json.Deserialize(m_pWWW.text) as Dictionary<string, object>;
            if (contents == null || !contents.ContainsKey("results"))
            {
                Result(false);
                Clear();
                return;
            }

            var results = contents["results"] as List<object>;

            if (results.Count > 0)
            {
                var lastContents = results[0] as Dictionary<string, object>;
                if (lastContents.ContainsKey("version"))
                {
                    string strLastVersion = (string)lastContents["version"];
                    Debug.Log("Last Version: " + strLastVersion);
                }
                Result(true);
                Clear();
            }
            else
            {
                Result(false);
                Clear();
            }
        }
        else
        {
            // While the request is still pending, more than 30 seconds of real time since
            // m_fStartTime counts as failure.
            if (Time.realtimeSinceStartup - m_fStartTime > m_fTimeout)
            {
                Result(false);
                Clear();
            }
        }
    }

    /// <summary>
    /// Dropping both the request and the callback after any result stops the polling and keeps the
    /// callback from firing twice.
    /// </summary>
    void Clear()
    {
        m_pWWW = null;

        m_fnOnInactivated = null;
    }

    void Result(bool result)
    {
        if (m_fnOnInactivated != null)
            m_fnOnInactivated(result);
    }

    void PopDialog()
    {
    }

    void OnClick(bool result)
    {
    }

    string m_sCurrentVersion = string.Empty;

    Action<bool> m_fnOnInactivated = null;

    public void CheckVersion(Action<bool> fnCallback)
    {
    }
}
#endregion
