using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Purchases through Taiwan Mobile's Android store plugin.
/// </summary>
public class TWMStoreIAP : CDaemon<TWMStoreIAP>
{
    AndroidCallBack _CallBackSet = new AndroidCallBack();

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

    /// <summary>
    /// No TWM store plugin is reachable off an Android device; as GooglePlayIAB's and HamiMarket's
    /// setup there, this only logs.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("TWMStoreIAP Initialize: no TWM store on " + Application.platform);
    }

    /// <summary>
    /// With no store the purchase fails at once: nothing is paid.
    /// </summary>
    public void PurchaseItem(string productID)
    {
        if (OnAndPurchaseFail != null)
        {
            OnAndPurchaseFail(Platforms.TWM, "5000615");
        }
    }

    /// <summary>
    /// As HamiMarket's query off a device: no prices, an empty answer after 2 seconds.
    /// </summary>
    public void QueryProduct(List<string> productIDs)
    {
        Invoke("FalseQuery", 2f);
    }

    void FalseQuery()
    {
        if (AndQueryCallback != null)
        {
            AndQueryCallback(Platforms.TWM, string.Empty);
        }
    }
}
