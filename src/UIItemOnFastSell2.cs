/*
 * Confirmation dialog for a bulk equipment sale. SetData receives the chosen rarities and level
 * cap, shows them, and totals the sale price of matching inventory items. SellItems posts the same
 * choices to the player/sellitems request. On success it removes the matching items locally,
 * credits the precomputed total as coins and closes. OnUndo tells the callback whether the sale
 * went through.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class UIItemOnFastSell2 : CUIWindow
{
    public Action<bool> callback;

    public UILabel Label_Title1;
    public UILabel Label_SellType;
    public UILabel Label_Title2;

    public UILabel Label_White;
    public UILabel Label_Green;
    public UILabel Label_Blue;
    public UILabel Label_Purple;

    public UILabel Label_Level;

    public UILabel Label_Title3;
    public UILabel Label_Price;

    public UILabel Label_OK;
    public UIButton Btn_OK;

    public UILabel Label_Cancel;
    public UIButton Btn_Cancel;

    int baseselllevel = 5;
    bool haswhite = true;
    bool hasgreen = true;
    bool hasblue = true;
    bool haspurple = true;
    int totalprice;
    /// <summary>
    /// Set only after a confirmed sale; OnUndo passes it to callback.
    /// </summary>
    bool issold;
    public override void Initialize()
    {
        Label_Title1.text = Localization.Get("UI50037");
        Label_Title2.text = Localization.Get("UI50038");
        Label_Title3.text = Localization.Get("UI50039");
        Label_SellType.text = Localization.Get("UI50019");

        Label_White.text = Localization.Get("UI50031");
        Label_Green.text = Localization.Get("UI50032");
        Label_Blue.text = Localization.Get("UI50033");
        Label_Purple.text = Localization.Get("UI50034");

        Label_Level.text = Localization.Get("UI50035").Replace("%level", baseselllevel.ToString());

        Label_OK.text = Localization.Get("UI50036");
        Label_Cancel.text = Localization.Get("UI70016");
        Btn_Cancel.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));
        Btn_OK.onClick.Add(new EventDelegate(() =>
        {

            SellItems();

        }));
    }

    public void SetData(bool _haswhite, bool _hasgreen, bool _hasblue, bool _haspurple, int level)
    {

        // Each chosen color name is wrapped in an NGUI color tag; an unchosen one is blanked.
        if (_haswhite)
        {
            Label_White.text = "[28FF00]" + Localization.Get("UI50031") + "[-]";
        }
        else
        {
            Label_White.text = string.Empty;
        }
        if (_hasgreen)
        {
            Label_Green.text = "[005DFF]" + Localization.Get("UI50032") + "[-]";
        }
        else
        {
            Label_Green.text = string.Empty;
        }
        if (_hasblue)
        {
            Label_Blue.text = "[C700FF]" + Localization.Get("UI50033") + "[-]";
        }
        else
        {
            Label_Blue.text = string.Empty;
        }
        if (_haspurple)
        {
            Label_Purple.text = "[FFC700]" + Localization.Get("UI50034") + "[-]";
        }
        else
        {
            Label_Purple.text = string.Empty;
        }


        // Places each label 10 units to the right of the previous one.
        Label_Green.gameObject.transform.localPosition = Label_White.gameObject.transform.localPosition + new Vector3(10, 0);
        Label_Blue.gameObject.transform.localPosition = Label_Green.gameObject.transform.localPosition + new Vector3(10, 0);
        Label_Purple.gameObject.transform.localPosition = Label_Blue.gameObject.transform.localPosition + new Vector3(10, 0);

        Label_Level.text = Localization.Get("UI50035").Replace("%level", level.ToString());


		// Prepends in reverse order so the text reads white, green, blue, purple, then the level
		// text. With only green and blue chosen it is green, then blue, then the level text.
		if(_haspurple)Label_Level.text = Label_Purple.text + Label_Level.text;
		if(_hasblue)Label_Level.text = Label_Blue.text + Label_Level.text;
		if(_hasgreen)Label_Level.text = Label_Green.text + Label_Level.text;
		if(_haswhite)Label_Level.text = Label_White.text + Label_Level.text;
	
        haspurple = _haspurple;
        hasblue = _hasblue;
        hasgreen = _hasgreen;
        haswhite = _haswhite;
        baseselllevel = level;


        // Sums price × amount over equipment items in stock whose use level is within the cap.
        // iRank 2 to 5 map to white, green, blue and purple; other ranks are skipped. With green
        // chosen, two rank-3 items at price 10 and amount 4 add 2 × 40 = 80.
        totalprice = 0;
        foreach (var item in Singleton<MainPlayer>.Instance.GetItemLists())
        {
            if (item.Type != ItemType.NewEquip) continue;
            if (item.Amount <= 0) continue;
            if (item.UseLevel > baseselllevel) continue;


            switch (item.iRank)
            {
                case 2: if (haswhite) totalprice += item.Price * item.Amount; break;
                case 3: if (hasgreen) totalprice += item.Price * item.Amount; break;
                case 4: if (hasblue) totalprice += item.Price * item.Amount; break;
                case 5: if (haspurple) totalprice += item.Price * item.Amount; break;
                default: break;
            }
        }

        Label_Price.text = totalprice.ToString();
    }
    public void SellItems()
    {
        // No matching items, so a notice is shown and no request is sent; this also holds before
        // SetData has run.
        if (totalprice == 0)
        {
            string ok = Localization.Get("UI1003");
            Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI20635"),
                ok,
                ok);
            return;
        }

        // The flags go as "1"/"0" strings along with the cap, for example level 15, white 1, green
        // 1, blue 0, purple 0.
        Dictionary<string, string> send = new Dictionary<string, string>();
        send.Add("level", baseselllevel.ToString());
        send.Add("white", (haswhite ? 1 : 0).ToString());
        send.Add("green", (hasgreen ? 1 : 0).ToString());
        send.Add("blue", (hasblue ? 1 : 0).ToString());
        send.Add("purple", (haspurple ? 1 : 0).ToString());


        CUIWebService.RequestWithConnectUI("player/sellitems", Json.Serialize(send), true, true, result =>
        {
            // A false result shows a relogin notice and leaves inventory, coins and the window
            // unchanged.
            if (!result.jsonValue.Get<bool>("result"))
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty,
                     string.Empty,
                      "Error Please relogin");
                return;
            }

            // Repeats SetData's filter with the same fields. IDs are gathered first and deleted in
            // a second loop, so the item list is not changed while it is being enumerated.
            Dictionary<string, int> deleteitem = new Dictionary<string, int>();
            foreach (var item in Singleton<MainPlayer>.Instance.GetItemLists())
            {
                if (item.Type != ItemType.NewEquip) continue;
                if (item.Amount <= 0) continue;
                if (item.UseLevel > baseselllevel) continue;
                switch (item.iRank)
                {
                    case 2: if (haswhite) deleteitem.Add(item.ID, item.Amount); break;
                    case 3: if (hasgreen) deleteitem.Add(item.ID, item.Amount); break;
                    case 4: if (hasblue) deleteitem.Add(item.ID, item.Amount); break;
                    case 5: if (haspurple) deleteitem.Add(item.ID, item.Amount); break;
                    default: break;
                }
            }

            foreach (var d in deleteitem)
                Singleton<MainPlayer>.Instance.DeleteItem(d.Key, d.Value, true);

            // Credits the total computed in SetData, not a figure from the response.
            Singleton<MainPlayer>.Instance.Coin += Convert.ToUInt32(totalprice);
            Singleton<MainPlayer>.Instance.fnUpdateUI();

            Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_ShopSell");

            issold = true;
            OnUndo();
        });
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/BackPack/UIItemOnFastSell2";
    }

    /// <summary>
    /// Removes and closes the window before reporting issold, so the callback runs after the dialog
    /// is gone.
    /// </summary>
    public override bool OnUndo()
    {
        Singleton<CUIManager>.Instance.RemoveWindow(this);
        OnClose();
        if (callback != null)
            callback(issold);

        return true;
    }
}
