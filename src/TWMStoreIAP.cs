using System.Collections.Generic;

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

    public void Initialize()
    {
        throw new System.NotImplementedException();
    }

    public void PurchaseItem(string productID)
    {
        throw new System.NotImplementedException();
    }

    public void QueryProduct(List<string> productIDs)
    {
        throw new System.NotImplementedException();
    }
}
