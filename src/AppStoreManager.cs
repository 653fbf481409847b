/*
 * Picks payment channels from the build settings and forwards product list, callbacks, queries and
 * purchases to AndroidStoreManger. Creating the instance runs Initialize, which fills PaymentSet
 * and sets up each channel through _InitMode. AppStoreCallBack holds the purchase and query
 * delegates that both store classes expose.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Purchase callbacks receive a result map and an error string. The AppStore paths pass an empty
/// string on success and an error code on failure.
/// </summary>
public class AppStoreCallBack
{
	public delegate void PurchaseHanlder(Dictionary<string, string> mapParam, string error);
	public delegate void QueryHanlder(string error);

	private PurchaseHanlder mPurchaseCallback=null;
	private QueryHanlder 	mQueryCallback = null;

	public PurchaseHanlder PurchaseCallback 
	{
		set { mPurchaseCallback = value; }
		get { return mPurchaseCallback; }
	}

	public QueryHanlder QueryCallback 
	{
		set { mQueryCallback = value; }
		get { return mQueryCallback; }
	}
}

public class AppStoreManager 
{
	private static AppStoreManager mInstance = null;
	
	public static bool isActive { get { return mInstance != null; } }
	/// <summary>
	/// Plain lazy singleton, not a component. The first access builds it and runs Initialize.
	/// </summary>
	public static AppStoreManager Instance 
	{ 
		get
		{
		    if(mInstance==null) 
				mInstance = new AppStoreManager();
			
			return mInstance; 
		}
	}

	public List<Platforms> PaymentSet
	{ 
		get; 
		private set; 
	}

	public Dictionary<Platforms, List<AppStore.Product>> ServerProductListSet
	{ 
		get; 
		private set; 
	}
	
	private AppStoreManager() { Initialize(); }
	
	public void ShowConnectingDialog(bool show, string id)
	{
	}

	public List<AppStore.Product> ProductList
	{
		get { return AndroidStoreManger.Instance.ProductList; }
		set { AndroidStoreManger.Instance.ProductList = value; }
	}

	public AppStoreCallBack.PurchaseHanlder PurchaseCallback 
	{
		get { return AndroidStoreManger.Instance.PurchaseCallback; }
		set { AndroidStoreManger.Instance.PurchaseCallback = value; }
	}

	public AppStoreCallBack.QueryHanlder QueryCallback 
	{
		get { return AndroidStoreManger.Instance.QueryCallback; }
		set { AndroidStoreManger.Instance.QueryCallback = value; }
	}
	
	/// <summary>
	/// An Apple operator build uses iOS only; any other build uses its BuildPlatform.
	/// </summary>
	public void Initialize()
	{
		PaymentSet = new List<Platforms>();
		if (Singleton<Main>.Instance.BuildOperator == Operator.Apple) 
		{
			PaymentSet.Add (Platforms.iOS);
		} 
		else 
		{
			PaymentSet.Add (Singleton<Main>.Instance.BuildPlatform);
		}
		foreach (var payment in PaymentSet) 
		{
			_InitMode (payment);
		}
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	void DebugPayment()
	{
		var paymentNames = new string[PaymentSet.Count];
		for( int i=0; i<paymentNames.Length; ++i )
		{
			paymentNames[i] = PaymentSet[i].ToString();
		}
		Debug.Log( "AppStoreManager.Init payments = " + string.Join(", ", paymentNames) );
	}

	void _InitMode( Platforms payment )
	{
		Debug.Log( string.Format( "AppStoreManager._InitMode mode = {0}", payment ) );
		
		// Only GooglePlay, Hami and TWM have a case. Any other value, iOS included, is just
		// logged.
		switch( payment )
		{
		case Platforms.GooglePlay:
			AndroidStoreManger.Instance.PaymentMethod[ Platforms.GooglePlay ] = true;
			GooglePlayIAB.PublicKey = GooglePlay.PublicKey;
			AndroidStoreManger.Instance.SetPaymentMethod( Platforms.GooglePlay );
			// GooglePlay passes AndroidStoreManger's QueryProducts to Initialize; Hami and TWM
			// pass null.
			AndroidStoreManger.Instance.Initialize(	AndroidStoreManger.Instance.QueryProducts );
			break;
		case Platforms.Hami:
			AndroidStoreManger.Instance.PaymentMethod[ Platforms.Hami ] = true;
			HamiMarket.PreProductKey = "com.Hami.AceWarriors";
			AndroidStoreManger.Instance.SetPaymentMethod( Platforms.Hami );
			AndroidStoreManger.Instance.Initialize(	null );
			break;
		case Platforms.TWM:
			AndroidStoreManger.Instance.PaymentMethod[ Platforms.TWM ] = true;
			AndroidStoreManger.Instance.SetPaymentMethod( Platforms.TWM );
			AndroidStoreManger.Instance.Initialize( null );
			break;
		}
	}

	public void DownloadProducts()
	{
	}

	public void SetPaymentMethod(Platforms kind)
	{
		AndroidStoreManger.Instance.SetPaymentMethod(kind);
	}

	public void QueryProducts()
	{	
		AndroidStoreManger.Instance.QueryProducts();
	}
	
	/// <summary>
	/// Sends an af_purchase tracking event with an empty JSON object before the purchase request.
	/// </summary>
	public void  PurchaseItem(string itemID)
	{
		Debug.Log("[AF] af_purchase!");
		Dictionary<string , object> eventValue = new Dictionary<string, object>();
		GALVOTIXPlugin.Instance.AfTrackEvent("af_purchase",MiniJSON.Json.Serialize(eventValue));
		AndroidStoreManger.Instance.PurchaseItem( itemID );
	}	

	public void OnPurchaseVerifyFinish() 
	{
		AndroidStoreManger.Instance.OnPurchaseVerifyFinish();
	}

	/// <summary>
	/// Fills the list if it is null, then returns the first product with the exact ID. It returns
	/// null when the list is empty or nothing matches.
	/// </summary>
	public AppStore.Product GetProductByProductID( string _productid )
	{
		MakeProductList();

		int num = ProductList.Count;
		if( num == 0 )
		{
			return null;
		}
		Debug.Log( "GetProductByProductID num = " + num.ToString() );
		foreach (var item in ProductList) 
		{
			if( item.ID == _productid )
			{
				return item;
			}
		}
		Debug.Log( "didn't find any same product as \"" + _productid + "\"" );
		return null;
	}
	
	public void MakeProductList()
	{
		// Loads only when the list is null; an empty list is kept and not reloaded.
		if( this.ProductList == null )
		{	
			this.ProductList = CommonData.Instance.GetIAPProductList( Singleton<Main>.Instance.BuildPlatform, true );
        }
	}
}
