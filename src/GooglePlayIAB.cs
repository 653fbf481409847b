/*
 * Bridges Unity to an Android Java in-app-billing wrapper. Initialize builds the wrapper from the
 * public key and this GameObject's name. The wrapper's JSON replies reach the jcb* handlers by
 * method name, since nothing here calls them directly. A successful setup reply queries the
 * inventory and marks the component initialized, which queryProduct requires. Purchase, inventory
 * and product replies carry base64 payloads that are decoded and forwarded to the AndroidCallBack
 * delegates exposed as properties. Each purchase that is delivered is reported as a receipt and
 * then consumed through the wrapper.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayIAB : CDaemon<GooglePlayIAB>
{
	private AndroidJavaObject currentActivity;
	public Action onEventSetupFinished;

	// for android api region
	public delegate void cbFunc(object[] retarr);
	/// <summary>
	/// Set in Initialize to _setupResult. jcbOnIabSetupFinishedListener invokes it with a
	/// one-element array holding the setup outcome as a bool.
	/// </summary>
	cbFunc iabSetupCB;
	/// <summary>
	/// When set, jcbOnIabPurchaseFinished passes it {true, desc, sign} on success, or {false, "",
	/// ""} on failure.
	/// </summary>
	cbFunc iabPurchaseCB;
	/// <summary>
	/// Replaced on every Consume_InApp call. Only the latest caller's callback sees the consume
	/// reply, and the internal consumes pass null, which clears it.
	/// </summary>
	cbFunc iabConsumeCB;

	/// <summary>
	/// Null until Initialize constructs it and again after Dispose. Most wrapper calls check it,
	/// but queryProduct relies on _Initiailized instead.
	/// </summary>
	private AndroidJavaObject mIABHelperObj = null;
	
	/// <summary>
	/// Becomes true only when the setup reply reports success. Until then queryProduct logs and
	/// returns without calling Java.
	/// </summary>
	bool _Initiailized = false;
	bool _getInventoryCall = false;



    /// <summary>
    /// Static, so it is shared by every instance. It gates the verbose logging throughout,
    /// including payloads and signatures.
    /// </summary>
    static bool _PrintDebug = true;

    static string _publicKey = string.Empty;

    /// <summary>
    /// Write-only. Set it before Initialize: the key is passed to the wrapper's constructor, and a
    /// wrapper that already exists never sees a later value.
    /// </summary>
    public static string PublicKey { 
        set {
            _publicKey = value;
        }
    }

	/// <summary>
	/// Joined with _className and a dot in Initialize to form the fully qualified Java class of the
	/// wrapper.
	/// </summary>
	string _bundleName = "com.QualeZa.tools";
	string _className = "iabWrapper";

    Dictionary<string, string> _mapInventory = new Dictionary<string, string>();

    /// <summary>
    /// Turns the bytes from Convert.FromBase64String back into text as UTF-8 in the purchase,
    /// inventory and product handlers.
    /// </summary>
    System.Text.Encoding _Base64Encode = System.Text.Encoding.UTF8;

    /// <summary>
    /// Holds the listener delegates. The properties below only read and write its fields, so
    /// assigning a property is how a caller subscribes.
    /// </summary>
    AndroidCallBack _CallBackSet = new AndroidCallBack();

    public AndroidCallBack.AndPurchaseSucceed OnAndPurchaseSucceed {
        get { return _CallBackSet.OnAndPurchaseSucceed; }
        set { _CallBackSet.OnAndPurchaseSucceed = value; }
    }

    public AndroidCallBack.AndPurchaseFail OnAndPurchaseFail
    {
        get { return _CallBackSet.OnAndPurchaseFail; }
        set { _CallBackSet.OnAndPurchaseFail = value; }
    }

    public AndroidCallBack.AndQueryHanlder AndQueryCallback
    {
        get { return _CallBackSet.AndQueryCallback; }
        set { _CallBackSet.AndQueryCallback = value; }
    }

    public AndroidCallBack.AndQueryHanlder_Single AndQueryCallback_Single
    {
        get { return _CallBackSet.AndQueryCallback_Single; }
        set { _CallBackSet.AndQueryCallback_Single = value; }
    }

    #region monobehaviour function
	
	/// <summary>
	/// Caches the current Android activity from UnityPlayer's static field. The null check keeps
	/// this to a single lookup.
	/// </summary>
	void Awake() 
	{
        if (currentActivity == null)
        {
            AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            currentActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
        }
	}

	/// <summary>
	/// Reached through iabSetupCB, with args[0] holding the outcome. On true it first asks the
	/// wrapper for inventory (the reply lands in jcbOnQueryInventoryFinished), then sets
	/// _Initiailized and raises onEventSetupFinished. On false nothing changes, so product queries
	/// stay blocked.
	/// </summary>
	void _setupResult(object[] args)
	{
		Debug.Log("=== setup result ===");

		if ((bool)args[0]) {
			mIABHelperObj.Call("queryInventory");
			_Initiailized = true;
			if (onEventSetupFinished != null) {
				onEventSetupFinished();
			}
		}
	}
	
	public void queryProduct(string productID) 
	{
		if (!_Initiailized) {
			Debug.Log("GoogleIAB need setup");
			return;
		}
		if(_PrintDebug)
			Debug.Log("query product:" + productID);
		// One wrapper call per id. Results arrive asynchronously in jcbOnQueryProductFinished.
		mIABHelperObj.Call("queryProducts", productID); 
	}

	public void queryProduct(List<string> lstProductID) 
	{
        Debug.Log("GoogleIAB queryProduct test");
        Debug.LogWarning("GoogleIAB queryProduct test W");
		if (!_Initiailized) {
			Debug.Log("GoogleIAB need setup");
			return;
		}
		// The single-id overload repeats the initialization check for each id. An empty list sends
		// nothing.
		foreach (string productID in lstProductID) 
		{
			queryProduct(productID);
		}
	}

	/// <summary>
	/// Construction runs only while mIABHelperObj is null, so repeated calls do not rebuild the
	/// wrapper. If the Java constructor throws, the exception is logged, the field stays null and a
	/// later call can retry. Setup success is not known on return; it arrives later through
	/// jcbOnIabSetupFinishedListener.
	/// </summary>
	public void Initialize()
	{
		iabSetupCB = new cbFunc(_setupResult);
        Debug.Log("GooglePlayIAB Initialize");

		string targetName = this.gameObject.name;

        string fullClsName = _bundleName + "." + _className;
        
		if(mIABHelperObj == null)
        {
            try
            {
                mIABHelperObj = new AndroidJavaObject(
                    fullClsName,
                    _publicKey,
                    targetName);

            }
            catch(Exception exp)
            {
                Debug.Log(exp.ToString());
            }
		}
	}

	void Update()
	{
		if (null != mIABHelperObj && _Initiailized == true && _getInventoryCall == false) {
			_getInventoryCall = true;
		}

	}

	/// <summary>
	/// The Java-side "dispose" must be called before the JNI reference is released, because the
	/// call needs a live reference. Nulling the field afterwards lets Initialize build a fresh
	/// wrapper.
	/// </summary>
	void Dispose() 
	{
		if(mIABHelperObj != null)
		{
			mIABHelperObj.Call("dispose");
			mIABHelperObj.Dispose();
			mIABHelperObj = null;
		}
	}
	#endregion

	void PurchaseResult(string result) 
	{
	}



	/// <summary>
	/// Does nothing unless a success listener is subscribed. The receipt holds the purchase JSON
	/// re-encoded as base64 under "code", plus the signature. When both inputs are null or empty it
	/// still fires, but adds a "cancelpurchase" key so the listener can tell the cases apart.
	/// </summary>
	void PurchaseSuccessed_server(string purchase, string sign)
	{
        if (OnAndPurchaseSucceed != null)
        {
            if (_PrintDebug)
            {
                Debug.Log(string.Format("PurchaseSuccessed_server purchase : {0}; sign : {1}", purchase, sign));
            }


            Dictionary<string,string> receipt = new Dictionary<string,string>(){
                { "store", "googleplay" },
                { "code", System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(purchase)) },
                { "sign", sign }
            };

            if (string.IsNullOrEmpty(purchase) && string.IsNullOrEmpty(sign))
            {
                receipt.Add("cancelpurchase", string.Empty);
            }


            OnAndPurchaseSucceed(Platforms.GooglePlay, receipt);
        }

	}

    /// <summary>
    /// pid is only logged. Listeners always receive the same fixed code string, whatever the
    /// product.
    /// </summary>
    void PurchaseFailed(string pid) {
        if (_PrintDebug)
        {
            Debug.Log("PurchaseFailed OnAndPurchaseFail pid = : " + pid.ToString());
        }
		if(OnAndPurchaseFail != null) {
            OnAndPurchaseFail(Platforms.GooglePlay, "5000615");
		}
	}

	/// <summary>
	/// Silently does nothing before Initialize has created the wrapper. The outcome arrives later
	/// in jcbOnIabPurchaseFinished.
	/// </summary>
	public void PurchaseItem(String pid)
	{
		Debug.Log(" dd 1. PurchaseItem googleplayIAB = " + pid);
		if(mIABHelperObj != null)
		{
            string payload = "0";
            string oldSku = string.Empty;

			mIABHelperObj.Call("purchase", pid, payload.ToString() , oldSku);   

            Debug.Log("dd 2. purchase mIABHelperObj!= null ");

		}
	}

    public void Consume_InApp(string strPurchaseJsonInfo, string strSignature , cbFunc tmpIabConsumeCBFunc)
    {
        // Stored before the Java call so the consume reply can reach it. It is replaced even when
        // no wrapper exists and nothing is sent.
        iabConsumeCB = tmpIabConsumeCBFunc;

        if (mIABHelperObj != null)
        {
            mIABHelperObj.Call("consume", "inapp" , strPurchaseJsonInfo , strSignature );
        }

        if (_PrintDebug)
            Debug.Log("Consuming Purchase===");
    }

    /// <summary>
    /// Expects "ret" as the string "true" or "false". Any other value is only logged, and a missing
    /// key does nothing at all, so setup never completes and queries stay blocked.
    /// </summary>
    void jcbOnIabSetupFinishedListener(string msg)
    {
        Console.WriteLine("jcbOnIabSetupFinishedListener +++ " + msg);
        var ret = (Dictionary<string, object>)MiniJSON.Json.Deserialize(msg);
        if (ret.ContainsKey("ret"))
        {
            var rst = (string)ret["ret"];
            if (rst == "true")
            {
                if (iabSetupCB != null)
                    iabSetupCB(new object[] { true });
                
            }
            else if (rst == "false")
            {
                if (iabSetupCB != null)
                    iabSetupCB(new object[] { false });
            }
            else
            {
                if (_PrintDebug)
                    Debug.Log("Unity-iabWrapper :cannot parse cache[ret], code=1");
            }
        }
    }

    /// <summary>
    /// A decode failure forces ret to false. True delivers the purchase. False notifies
    /// iabPurchaseCB and PurchaseFailed, but a responseCode of ITEM_ALREADY_OWNED is still
    /// delivered. For example, ret false with that code and productID "p1" raises
    /// OnAndPurchaseFail, then OnAndPurchaseSucceed, then a consume.
    /// </summary>
    void jcbOnIabPurchaseFinished(string msg)
    {
        Console.WriteLine("jcbOnIabPurchaseFinished +++ " + msg);

        CJsonValue jsObj = new CJsonValue(msg);

		if(_PrintDebug)
        	Debug.Log("jcbOnIabPurchaseFinished Js:" + msg);

		bool isPurchaseOK = false;
		if(_PrintDebug) Debug.Log("jcbOnIabPurchaseFinished ====1"); 

        // A missing "ret" counts as failure.
        bool ret =
            jsObj.Get("ret", false);
        string sign = string.Empty;
        string purchase = string.Empty;

        try
        {
            // purchaseJs holds the purchase JSON in base64. A missing field or malformed base64
            // throws and lands in the catch below.
            purchase = _Base64Encode.GetString(Convert.FromBase64String((string)jsObj["purchaseJs"]));
            if (_PrintDebug) Debug.Log("jcbOnIabPurchaseFinished ====2");
            sign = (string)jsObj["sign"];
        }
        catch (Exception exp)
        {
            Debug.LogError(exp.ToString());
            // An undecodable payload is treated as a failed purchase, even if the wrapper reported
            // success.
            ret = false;
        }
        if (_PrintDebug)
        {
            Debug.Log("Purchase Result Js:" + purchase);
            Debug.Log("Purchase Result sign:" + sign);
        }

        if (_PrintDebug)
            Debug.Log("Purchase retval :" + ret);

        bool bGameOperation = false;
        if (ret == true)
        {
            if (iabPurchaseCB != null)
                iabPurchaseCB(new object[] { true, (string)jsObj["desc"], sign });

            bGameOperation = true;
        }
        else if (!ret)
        {
            if (iabPurchaseCB != null)
                iabPurchaseCB(new object[] { false, string.Empty, string.Empty });

            string strProductID = jsObj.Get<string>("productID", string.Empty);

            if (_PrintDebug) Debug.Log("Purchase Result productID:" + strProductID);

            if (strProductID != string.Empty)
            {
                PurchaseFailed(strProductID.ToString());
            }
            else
            {
                PurchaseFailed(string.Empty);
            }

            int nRetCode = jsObj.Get<int>("responseCode", 0);
            // An item the store already counts as owned is delivered and consumed here rather than
            // left pending.
            if (nRetCode == (int)ReturnCode.ITEM_ALREADY_OWNED)
            {
                bGameOperation = true;
            }
        }
        else
        {
            if (_PrintDebug)
                Debug.Log("Unity-iabWrapper  :cannot parse cache[ret], code=2");
        }

        if (_PrintDebug)
            Debug.Log("Purchase bGameOperation:" + bGameOperation);
        if(bGameOperation)
        {
            string strProductID = jsObj.Get<string>("productID", string.Empty);

            if (_PrintDebug) Debug.Log("Purchase productID:" + strProductID);
            
            // Without a product id nothing is reported or consumed, whichever branch set
            // bGameOperation.
            if(strProductID != string.Empty)
            {
                PurchaseSuccessed_server(purchase, sign);
                // Reporting comes before consuming. The null callback clears any iabConsumeCB
                // stored by an earlier caller.
                Consume_InApp(purchase, sign, null);
            }
        }
    }

    /// <summary>
    /// Same "ret" protocol as the setup handler. On "true" the reply's desc and sign are forwarded;
    /// on "false" empty strings are.
    /// </summary>
    void jcbOnConsumeFinishedListener(string msg ){

        if (_PrintDebug)
            Debug.Log("jcbOnConsumeFinishedListener +++"+ msg);

        var ret = (Dictionary<string, object>)MiniJSON.Json.Deserialize(msg);
        if (ret.ContainsKey("ret"))
        {
            var rst = (string)ret["ret"];
            if (rst == "true")
            {
                if (iabConsumeCB != null)
                    iabConsumeCB(new object[] { true, (string)ret["desc"], (string)ret["sign"] });

            }
            else if (rst == "false")
            {
                if (iabConsumeCB != null)
                    iabConsumeCB(new object[] { false, string.Empty, string.Empty });
            }
            else
            {
                if (_PrintDebug)
                    Debug.Log("Unity-iabWrapper :cannot parse cache[ret], code=3");
            }
        }	
    }

    /// <summary>
    /// Reply to the inventory query issued after setup. SKU entries are only decoded and logged.
    /// Each purchase entry is decoded and, if it has a productId, reported as a receipt. Every
    /// purchase entry is then consumed, so purchases left pending from earlier sessions are
    /// delivered at startup.
    /// </summary>
    void jcbOnQueryInventoryFinished(string msg)
    {
        if (_PrintDebug) 
            Debug.Log("Unity-iabWrapper : get Inventory.. " + msg);

        JSONObject obj = new JSONObject(msg);

        var u = new GLib.GUtJsSerializeRead(obj.GetField("inventory"));
        JSONObject sku = u.ReadObject("sku");
        JSONObject purchase = u.ReadObject("purchase");

        int cc = 0;
        foreach (JSONObject i in 
             sku.list)
        {
            JSONObject jskuObj = i.GetField("JsData");
            if (jskuObj && jskuObj.IsString)
            {
                String jsProperty = (String)_Base64Encode.GetString(Convert.FromBase64String(jskuObj.str));
                cc++;

                if (_PrintDebug)
                    Debug.Log(cc.ToString() + " :: " + jsProperty);

                JSONObject jsObj = new JSONObject(jsProperty);
            }
        }

        cc = 0;
        foreach (JSONObject i in 
             purchase.list)
        {
            var js = new GLib.GUtJsSerializeRead(i);
            string jsData = js.ReadString("JsData",  string.Empty);
            string sign = js.ReadString("sign", string.Empty);
            string itemType = js.ReadString("ItemType", string.Empty);

            // An entry without JsData skips decoding, so jsData stays empty when it is parsed
            // below.
            if (jsData != string.Empty)
            {               
                jsData = _Base64Encode.GetString(Convert.FromBase64String(jsData));
                cc++;

                if (_PrintDebug)
                    Debug.Log(cc.ToString() + " :: " + jsData);

                JSONObject jsObj = new JSONObject(jsData);
            }

            JSONObject joPurchaseInfo = new JSONObject(jsData);
            GLib.GUtJsSerializeRead uuji = new GLib.GUtJsSerializeRead(joPurchaseInfo);

            string joProduct = uuji.ReadString("productId", string.Empty);
            if (joProduct != string.Empty)
            {
                PurchaseSuccessed_server(jsData, sign);
            }

            // Runs for every purchase entry, including those that were not reported because they
            // had no productId.
            Consume_InApp(jsData, sign, null);
        }
    }

	/// <summary>
	/// Decodes each SKU entry and splits its display price into numeric characters and a currency
	/// part. It then hands "productId:price:currency:price_currency_code" to
	/// AndQueryCallback_Single, once per SKU. Purchase entries in this reply are read but not acted
	/// on.
	/// </summary>
	void jcbOnQueryProductFinished(string msg)
	{
		if(_PrintDebug)
			Debug.Log("Unity-iabWrapper : get Products.. " + msg);

        JSONObject jsonInfo = new JSONObject(msg);

        // inventory info
        JSONObject inventoryInfo = jsonInfo.GetField("inventory");

        var u = new GLib.GUtJsSerializeRead(inventoryInfo);
        JSONObject sku = u.ReadObject("sku");
        JSONObject purchase = u.ReadObject("purchase");

        // counter
        int cc = 0;
        foreach (JSONObject i in 
             sku.list)
        {
            JSONObject jskuObj = i.GetField("JsData");
            if (jskuObj && jskuObj.IsString)
            {
                string jsonSKUInfo = _Base64Encode.GetString(Convert.FromBase64String(jskuObj.str));
                cc++;

                if (_PrintDebug)
                    Debug.Log(cc.ToString() + " :: " + jsonSKUInfo);

                // sku js info
                JSONObject jsSkuObj = new JSONObject(jsonSKUInfo);
                GLib.GUtJsSerializeRead read = new GLib.GUtJsSerializeRead(jsSkuObj);

                string priceStr = read.ReadString("price", string.Empty);

                string localCurrencyCode = string.Empty;

                string localPriceStr = string.Empty;
                
                // Digits plus comma and dot count as the amount. Whitespace is dropped, and any
                // other character is collected as the currency part. For example, "NT$30.00" gives
                // "30.00" and "NT$".
                char[] neededNumChars = new char[]{'0', '1', '2', '3', '4', 
                    '5', '6', '7', '8','9', ',', '.'};
                foreach (char c in priceStr) 
                {
                    bool bNumber = false;
                    foreach(char n in neededNumChars)
                    {
                        if(n == c) 
                        {
                            bNumber = true;
                            break;
                        }
                    }

                    if(bNumber) 
                        localPriceStr += c;
                    else 
                    {
                        if(!Char.IsWhiteSpace(c))
                            localCurrencyCode += c;
                    }
                }
                
                string skuProdcutInfo = string.Empty;

                string productID = read.ReadString("productId", string.Empty);
                string price_currency_code = read.ReadString("price_currency_code", string.Empty);

                // The second field is the full original price string. For example, with price
                // "NT$30.00" and code "TWD": "p1:NT$30.00:NT$:TWD".
                skuProdcutInfo = string.Format("{0}:{1}:{2}:{3}", 
                    productID, priceStr, localCurrencyCode, price_currency_code);

                if(_PrintDebug)
                {
                    Debug.Log("jcbOnQueryProductFinished sItemInfo : " + skuProdcutInfo);
                }

                if(AndQueryCallback_Single != null ) {
                    AndQueryCallback_Single(Platforms.GooglePlay, skuProdcutInfo);
                }
            }
        }
    }


	
	
}
