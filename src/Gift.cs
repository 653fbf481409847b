/*
 * Models one purchasable gift pack. It is filled either from a server dictionary or field by field
 * from a local table by GiftsManager. Its times are stored as absolute server-clock values and
 * read back as remaining seconds, which drive IsActive. BuyGift posts a purchase and, on success,
 * refills buyItemList and bumps the player's shared purchase count, which FakeAmount subtracts
 * from Amount. CheckTexture hands back the banner texture through a callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MiniJSON;
using GLib;

public class Gift
{
    public bool NewGuide = false;
    public int Index;
    public string Name = string.Empty;
    public string Url = string.Empty;
    public int Price = 0;
    public int OriginPrice = 0;
    public DateTime ADStart;
    public DateTime ADTime;
    public DateTime EndTime;
    public long TotalTime;
    public float Amount;
    public float VipRequest;
    public Texture texture_load;
    public Texture texture_loadLocal;
    public float HasAmount;
    public string TextureUrl;
    public string IconUrl;
    public Texture iconTexture_load;
    public List<Item> ItemList = new List<Item>();

    public bool IsBought = false;
    private int buyCount;
    /// <summary>
    /// Items granted by the last successful purchase, refilled only when the reply carries an
    /// ItemDic.
    /// </summary>
    public List<Item> buyItemList = new List<Item>();


    public List<object> datalist = new List<object>();
    public Gift()
    {
    

    }

    /// <summary>
    /// Every key read here must be present, because the dictionary indexer throws on a missing one.
    /// Only Item may hold null, which leaves ItemList empty.
    /// </summary>
    public Gift(Dictionary<string, object> obj)
    {
        Index = Convert.ToInt32(obj["Index"]);
        Name = obj["Name"].ToString();
        Url = obj["Url"].ToString();
        Price = Convert.ToInt32(obj["Price"]);
        // The three times arrive as second offsets added to the current server time, so an ADTimer
        // of 3600 puts ADTime one hour ahead.
        ADStart = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt32(obj["ADStart"]));
        ADTime = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt32(obj["ADTimer"]));
        EndTime = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt32(obj["ItemTimer"]));
        TotalTime = Convert.ToInt32(obj["TotalTimer"]);
        Amount = Convert.ToInt32(obj["Amount"]);
        VipRequest= Convert.ToInt32(obj["VipRequest"]);
        IconUrl = obj["Icon"].ToString();
        // The icon comes from bundled resources, and a missing asset leaves the field null.
        iconTexture_load = Resources.Load("Texture/Icon/" + IconUrl) as Texture;
      
        if (obj["Item"] != null)
        {
            datalist = obj["Item"] as List<object>;
            for (int i = 0, datalistCount = datalist.Count; i < datalistCount; i++)
            {
                object _data = datalist[i];
                var _newdata = _data as Dictionary<string, object>;
                Item item = new Item(_newdata["AttachmentID"].ToString(), Convert.ToInt32(_newdata["Amount"]));
                ItemList.Add(item);
            }
        }
    }

    /// <summary>
    /// Gives the seconds left until EndTime on the server clock, truncated toward zero and negative
    /// once EndTime has passed. With 90.7 seconds left it reads 90.
    /// </summary>
    public int EndTimer
    {
        get
        {
			return (int)(EndTime - Singleton<Main>.Instance.ServerTime).TotalSeconds;
        }
    }

    public int ADTimer
    {
        get
        {
            return (int)(ADTime - Singleton<Main>.Instance.ServerTime).TotalSeconds;
        }
    }

    public int ADStartTimer
    {
        get
        {
            return (int)(ADStart - Singleton<Main>.Instance.ServerTime).TotalSeconds;
        }
    }

    /// <summary>
    /// Gives the remaining stock as Amount minus the recorded purchase count for this Index. Amount
    /// 5 with 2 recorded returns 3, and with no record the full Amount is returned.
    /// </summary>
    public int FakeAmount
    {
        get
        {
            if(Singleton<MainPlayer>.Instance.giftManager.Gift_record.ContainsKey(Index))
            {
                return (int)Amount - Singleton<MainPlayer>.Instance.giftManager.Gift_record[Index];
            }else
            {
                return (int)Amount;
            }
            
        }
    }

    /// <summary>
    /// A gift is active from ADStart until EndTime. With under one second left, EndTimer truncates
    /// to 0, so the gift already reads inactive.
    /// </summary>
    public bool IsActive
    {
        get
        {
            return ADStartTimer <= 0 && EndTimer > 0;
        }
    }

    /// <summary>
    /// isLocal only picks the endpoint, and both branches send the same index payload and handle
    /// the reply alike. A positive errorcode shows the server message and returns without calling
    /// OnFinish or touching the purchase record.
    /// </summary>
    public void BuyGift(Action OnFinish,bool isLocal = false)
    {
        if (isLocal)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("index", Index.ToString());
            Debug.Log(Index);
            CUIWebService.RequestWithConnectUI("gifts/buygiftLocal", Json.Serialize(dict), true, true, delegate (WebService.CWebServiceResult result) {
                if (result.jsonValue.Get<int>("errorcode") > 0)
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                    return;
                }

                Dictionary<string, object> obj = result.jsonValue.GetMap();
                if (obj.ContainsKey("ItemDic"))
                {
                    // The list is cleared only inside this check, so a reply without ItemDic keeps
                    // the previous purchase's items.
                    buyItemList.Clear();
                    foreach (KeyValuePair<string, object> kv in obj["ItemDic"] as Dictionary<string, object>)
                    {
                        buyItemList.Add(new Item(kv.Key, Convert.ToInt32(kv.Value)));
                    }
                }
                // Counts the purchase locally so FakeAmount drops by one without a reload.
                // LoadGift later replaces this record with the server's.
                if (Singleton<MainPlayer>.Instance.giftManager.Gift_record.ContainsKey(Index))
                {
                    Singleton<MainPlayer>.Instance.giftManager.Gift_record[Index]++;
                }
                else
                {
                    Singleton<MainPlayer>.Instance.giftManager.Gift_record.Add(Index, 1);
                }
                if (OnFinish != null)
                {
                    OnFinish();
                }
            });
        }
        else
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("index", Index.ToString());
            CUIWebService.RequestWithConnectUI("gifts/buygift", Json.Serialize(dict), true, true, delegate (WebService.CWebServiceResult result) {
                if (result.jsonValue.Get<int>("errorcode") > 0)
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                    return;
                }

                Dictionary<string, object> obj = result.jsonValue.GetMap();
                if (obj.ContainsKey("ItemDic"))
                {
                    buyItemList.Clear();
                    foreach (KeyValuePair<string, object> kv in obj["ItemDic"] as Dictionary<string, object>)
                    {
                        buyItemList.Add(new Item(kv.Key, Convert.ToInt32(kv.Value)));
                    }
                }
                if (Singleton<MainPlayer>.Instance.giftManager.Gift_record.ContainsKey(Index))
                {
                    Singleton<MainPlayer>.Instance.giftManager.Gift_record[Index]++;
                }
                else
                {
                    Singleton<MainPlayer>.Instance.giftManager.Gift_record.Add(Index, 1);
                }
                if (OnFinish != null)
                {
                    OnFinish();
                }
            });
        }
    }

    private string saveFileName;
    /// <summary>
    /// Index -1 marks the bundled gift, whose texture loads synchronously and reaches OnFinish at
    /// once. Any other gift goes through LoadWebTexture, and OnFinish runs only when that call
    /// invokes its callback.
    /// </summary>
    public void CheckTexture(Action<Texture> OnFinish)
    {
        Texture post = null;
        if (Index == -1)
        {
            // The setting value is a resource path prefix; the language code is appended for every
            // language except zh-TW, which uses the bare path.
            if (Localization.language != "zh-TW")
            {
                post = (Texture)Resources.Load(CommonData.Instance.GetSetting("NewGuideGiftTexture") + Localization.language, typeof(Texture));
            }
            else
            {
                post = (Texture)Resources.Load(CommonData.Instance.GetSetting("NewGuideGiftTexture"), typeof(Texture));
            }
            if (OnFinish != null)
            {
                OnFinish(post);
            }
            return;
        }
        CommonData.Instance.LoadWebTexture(Url, EndTime, delegate (Texture pic)
        {
            post = pic;
            if (OnFinish != null)
            {
                OnFinish(post);
            }
        });


    }
}
