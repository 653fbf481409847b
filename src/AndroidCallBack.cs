/*
 * Holds one public delegate field per store outcome: a purchase that succeeded, with its receipt
 * as string pairs; a purchase that failed, with an error id; a query's data, in two handler kinds;
 * and a failed query, with its code. Each field stays null until assigned, and every callback
 * names the Platforms it came from.
 */
using System.Collections.Generic;

/// <summary>
/// The callbacks an Android store plugin reports purchases and product queries through.
/// </summary>
public class AndroidCallBack
{
    public delegate void AndPurchaseSucceed(Platforms payment, Dictionary<string, string> receipt);
    public delegate void AndPurchaseFail(Platforms payment, string errorID);
    public delegate void AndQueryHanlder(Platforms payment, string data);
    public delegate void AndQueryHanlder_Single(Platforms payment, string data);
    public delegate void AndQueryFail(Platforms payment, string errorCode);

    public AndPurchaseSucceed OnAndPurchaseSucceed;
    public AndPurchaseFail OnAndPurchaseFail;
    public AndQueryHanlder AndQueryCallback;
    public AndQueryHanlder_Single AndQueryCallback_Single;
    public AndQueryFail AndQueryFailCallback;
}
