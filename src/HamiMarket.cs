/*
 * Wraps an Android Java mediator for a carrier app market. Initialize builds the mediator from
 * this GameObject's name and immediately checks whether the market app needs updating. Purchases
 * go to the mediator with product ids prefixed by PreProductKey. Mediator replies, plus locally
 * built error messages, arrive as JSON at msgReceiver, which dispatches on "tag" to the purchase
 * and product-list parsers that feed the AndroidCallBack delegates. Product queries here never
 * reach the mediator; they report an empty result after two seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HamiMarket : CDaemon<HamiMarket>
{
	const string _targetObjectName = "AppStore";
	AndroidJavaObject _mHami = null;

	static Dictionary<string /* ProductID */ , int /* <product price> */ > m_PricingSet;

	/// <summary>
	/// -1 means not yet checked. Any nonzero value makes checkUpdate ask the mediator again, while
	/// 0 stays cached for the life of the object.
	/// </summary>
	int _iHamiAppResult = -1;

    /// <summary>
    /// Set this before any purchase or parsing, because both id conversions depend on its length
    /// and text.
    /// </summary>
    public static string PreProductKey = string.Empty;
    static bool _PrintDebug = true;

	//Sandbox Mode
    bool SandBoxMode {
        // Always false, so every receipt carries sandbox "0".
        get { return false; }
    }

    AndroidCallBack _CallBackSet = new AndroidCallBack();

    #region member variable
    public AndroidCallBack.AndPurchaseSucceed OnAndPurchaseSucceed
    {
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

    public AndroidCallBack.AndQueryFail AndQueryFailCallback
    {
        get { return _CallBackSet.AndQueryFailCallback; }
        set { _CallBackSet.AndQueryFailCallback = value; }
    }
    #endregion 
	//Entry Point for Initialize Before using Hami Mobile iap plugin

    public void Initialize()
	{
		string className = "com.QualeZa.tools.hamiMarketMediator";
		
		string byHamiObjectName = this.gameObject.name;
		
		// A mediator is built only once. If construction throws, the exception is logged, _mHami
		// stays null and a later Initialize retries.
		if(_mHami == null)
		{
            try
            {
                _mHami = new AndroidJavaObject(className, byHamiObjectName);
				
				// The update check runs inside the same try, so its exceptions are logged too. The
				// mediator is already assigned at that point, though, so a later Initialize will
				// not retry.
				checkUpdate();
			}
			catch(Exception execpt)
			{
				Debug.Log(execpt.ToString());
			}
		}
	}

    /// <summary>
    /// For example, PreProductKey "pk" and id "gem" give "pk.gem".
    /// </summary>
    public string toOperatorProductID(string _productID)
    {
        return string.Format("{0}.{1}", HamiMarket.PreProductKey, _productID);
    }

    /// <summary>
    /// Strips the prefix and its dot by length only, without comparing the text. "pk.gem" becomes
    /// "gem", and an id no longer than the prefix comes back unchanged.
    /// </summary>
    public string toGameProductID(string _operatorProductID)
    {
        if (_operatorProductID.Length > PreProductKey.Length)
        {
            return _operatorProductID.Substring((PreProductKey.Length + 1));
        }
        return _operatorProductID;
    }


	//-----------------------------------------------------
	// methods equal native-api : api_name(argument..., callback)
    public int HamiAppCheckResult
    {
		get { return _iHamiAppResult; }
        private set { _iHamiAppResult = value; }
	}

	/// <summary>
	/// Checks the update.
	/// but need to call it after Initialize
	/// 0 is update no problem
	/// 1 is your app need hami app update
	/// 2 is your hamiapp need to update from market
	/// </summary>
	/// <returns>The update.</returns>
	public int checkUpdate()
	{
		if(HamiAppCheckResult != 0) {
            HamiAppCheckResult = _mHami.Call<int>("checkUpdate");
		}
		
		return HamiAppCheckResult;
	}
	
	
	public void openHamiUpdate(bool bUpdatePage)
	{
		_mHami.Call("showHamiInMarket", bUpdatePage);
	}

    /// <summary>
    /// Purchase item function..
    /// </summary>
    /// <param name="_productID">a product id , and reference to your hami technical manual.</param>
    public void PurchaseItem(string _productID)
	{
        // Each else-if calls checkUpdate again, and while the result is nonzero every call asks
        // the mediator anew. A value outside 0 to 2 matches no branch, so nothing is sent or
        // reported.
        if (checkUpdate() == 0)
		{
			string productID = toOperatorProductID(_productID);
			
			if(_PrintDebug) {
                Debug.Log("HamiMarket PurchaseItem : prodcutID = " + productID);
            }
			
			_mHami.Call("purchaseItem", productID);
		}
		else if(checkUpdate() == 1)
		{
			// Codes "2" and "3" travel through msgReceiver like a mediator reply, so
			// _ParsePurchase maps them to the update-needed tip. The market page is opened
			// afterwards.
			insideErrorHandle("purchase", "2");
			openHamiUpdate(false);
		}
		else if(checkUpdate() == 2)
		{
			insideErrorHandle("purchase", "3");
			openHamiUpdate(true);
		}
	}

	/// <summary>
	/// Querys the product purchase item function..
	/// just use when hami on only part of purchasing , ex billing page.
	/// </summary>
	/// <param name="_prodcutID">a product id , and reference to your hami technical manual.</param>
	public void QueryProduct(string _prodcutID)
	{
        string productID = toOperatorProductID(_prodcutID);
		
		if(_PrintDebug) {
            Debug.Log("HamiMarket QueryProduct : prodcutID = " + productID);
        }
		
		// Invoke looks FalseQuery up by name after two seconds. The id itself is only logged.
		Invoke("FalseQuery", 2f);
	}
	
	public void QueryProduct(List<String> _lstProductID)
	{
		Invoke("FalseQuery", 2f);
		
	}


	void FalseQuery()
	{            
        if (AndQueryCallback != null) {
            AndQueryCallback(Platforms.Hami, string.Empty);
        }
	}

	/// <summary>
	/// Shows the update market function
	/// use when want to direct link to hami app market.
	/// </summary>
	public void showUpdateMarket()
	{		
		_mHami.Call("showHamiInMarket");
	}

	/// <summary>
	/// Restores the request function
	/// 
	/// when need to restore the purchase item not conumsibly , call the func.
	/// </summary>
	public void restoreRequest()
	{
		_mHami.Call("restoreRequest");
	}

	/// <summary>
	/// Builds JSON shaped like a mediator reply with ret "false". Locally detected errors therefore
	/// go through the same parsing and listeners as real ones.
	/// </summary>
	void insideErrorHandle(string sTag, string sError)
	{
		JSONObject mockInfoJs = new JSONObject();
		mockInfoJs.AddField("ret", "false");
		mockInfoJs.AddField("code", sError);
		mockInfoJs.AddField("tag", sTag);
		
		this.msgReceiver(mockInfoJs.ToString());
	}


	//-----------------------------------------------------
	// methods callback : msgReceiver(data)
	public void msgReceiver(string sJs)
	{
		if(_PrintDebug) {
			Debug.Log("HamiMarket msgReceiver : sJs = " + sJs);
        }

		JSONObject jsObj = new JSONObject(sJs);
		var u = new GLib.GUtJsSerializeRead(jsObj);
		
		string tag = u.ReadString("tag",  string.Empty);
		// "transtat", "restore" and unknown tags are accepted and ignored.
		switch(tag)
		{
		case "transtat":
			break;
		case "productlist":
			_QueryProductFinished(u);
			break;
		case "restore":
			break;
		case "purchase":
			_ParsePurchase(u);
			break;
		default: break;
		}
	}
	
	/// <summary>
	/// A failure reaches OnAndPurchaseFail as a tip number; codes "2" and "3" map to the update
	/// tip. A success builds a receipt with the game-side product id, transaction id and receipt
	/// text for OnAndPurchaseSucceed.
	/// </summary>
	void _ParsePurchase(GLib.GUtJsSerializeRead reader)
	{
		string pid = toGameProductID( reader.ReadString("productID", string.Empty) );
		string tranID = reader.ReadString("tid", string.Empty);
		
		string rec = reader.ReadString("receipt", string.Empty);
		string purchaseDate = reader.ReadString("date", string.Empty);
		
		String ret = reader.ReadString("ret", "false");
		
		if(ret != "true")
		{
			int errorTip = 5000615; // 預設購買失敗
			// A missing code defaults to "0", which keeps the default tip.
			string errorCode = reader.ReadString("code", "0");
			if(errorCode == "2" || errorCode == "3") errorTip = 5000680; //尚未完成系統更新


            if (_PrintDebug)
            {
                Debug.Log("HamiMarket _ParsePurchase : Code = " + errorCode);
            }

            if (OnAndPurchaseFail != null)
            {
                OnAndPurchaseFail(Platforms.Hami, errorTip.ToString());
            }
		}
		else
		{
			if(pid != null)
			{
				if(OnAndPurchaseSucceed != null)
				{
                    Dictionary<string, string> args = new Dictionary<string, string>(){
                        { "store", "cht" },
                        { "trans_id", tranID },
                        { "productID", pid },
                        { "authReceipt", rec },
                        { "sandbox", (SandBoxMode ? "1" : "0")}
                    };

                    if (_PrintDebug)
                    {
                        Debug.Log(string.Format("HamiMarket _ParsePurchase : (productID = {0}) : (sandbox = {1}) ", pid, args["sandbox"]));
                    }

                    
                    OnAndPurchaseSucceed(Platforms.Hami, args);
				}
			}
		}
	}


	/// <summary>
	/// A failure sends "hamiCode:errorCode" to AndQueryFailCallback; for example, code 3 gives
	/// "3:5000680" and code 7 gives "7:5000075". On success each data item is reported separately.
	/// For example, id "pk.gem" with price 30 becomes "gem:NT.30:".
	/// </summary>
	void _QueryProductFinished(GLib.GUtJsSerializeRead reader)
	{
		String ret = reader.ReadString("ret", "false");
		
		if(ret != "true")
		{
			if(AndQueryFailCallback != null) {
                int iErrorCode = 5000075, iHamiCode = reader.ReadInteger("code", 0);
                if (iHamiCode == 2 || iHamiCode == 3) iErrorCode = 5000680;

                string fCode = string.Format("{0}:{1}", iHamiCode, iErrorCode);
				AndQueryFailCallback(Platforms.Hami, fCode);
			}
		}
		else
		{
			JSONObject dataObj = reader.ReadObject("data");
			
			foreach(JSONObject item in dataObj.list)
			{
				var itemobj = new GLib.GUtJsSerializeRead(item);

                string productId = toGameProductID(  itemobj.ReadString("id", string.Empty) );
                string itemTitle = itemobj.ReadString("title", string.Empty);
                float fItemPrice = itemobj.ReadFloat("price", 0f);

                // The format string has no placeholder, so the result is always "NT".
                string isoCountryCode = string.Format("NT", productId);
                
                string itemPrice = string.Format("{0}.{1}", isoCountryCode, fItemPrice);
                string skuProdcutInfo = string.Format("{0}:{1}:{2}", productId, itemPrice, (string.Empty));
								
                if(_PrintDebug) {
                    Debug.Log("HamiMarket _QueryProductFinished : sItemInfo = " + skuProdcutInfo);
                }
								
				//-- original callback --//
				if(AndQueryCallback_Single != null) {
                    AndQueryCallback_Single(Platforms.Hami, skuProdcutInfo);
				}
			}
		}
	}
}
