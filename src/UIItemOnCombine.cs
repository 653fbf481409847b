/*
 * Window that turns a stack of one item into another item. SetMainItem reads the first
 * CombineMaterial entry as the target id and the required count, fills the labels and binds the OK
 * button. OnCombine checks the player's coins against the target's combine price and the held
 * amount, then asks MainPlayer to combine and plays a rising success banner, or plays an error
 * banner. Initialize must run before SetMainItem, because it clears the OK button's handlers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIItemOnCombine : CUIWindow
{
    /// <summary>
    /// Run by OnUndo just before the window closes; may be null.
    /// </summary>
    public Action callback;
    public UIButton Btn_Close;
    public UIButton Btn_Ok;
    public UILabel Label_Ok;
    public UILabel Label_NeedMoney;
    public UILabel Label_Price;
    public UILabel Label_ItemName;
    public UILabel Label_TargetName;
    public UILabel Label_Amount;
    public UILabel Label_Error;
    public ItemSlot Item_Main;
    public ItemSlot Item_Target;
    public UISprite Combine_Success; 
    public UILabel Msg_Success;
    public UISprite Combine_Error;
    public UILabel Msg_Error;

    /// <summary>
    /// Set by SetMainItem. Have_Amount starts at the item's amount and drops by Need_Amount after
    /// each success, only for the count label.
    /// </summary>
    private int ItemID_Target;
    private int Need_Amount;
    private int Have_Amount;

    public override void Initialize()
    {
        Item_Main.ItemAmount.text = string.Empty;
        Item_Target.ItemAmount.text = string.Empty;
        Label_Ok.text = Localization.Get("UI50011");
        Label_NeedMoney.text = Localization.Get("UI50012");
        Label_Error.text = Localization.Get("UI50013");
        Msg_Error.text = Localization.Get("UI50013");
        Msg_Success.text = Localization.Get("UI50014");
        Label_Error.gameObject.SetActiveSafe(false);
        Btn_Close.onClick.Clear();
        Btn_Close.onClick.Add(new EventDelegate(delegate { OnUndo(); }));
        Btn_Ok.onClick.Clear();
    }

    public void SetMainItem(Item _item)
    {
        Item_Main.SetItem(_item);
        Item_Main.ItemAmount.text = string.Empty;
        Label_ItemName.text = _item.Name;
        if (_item.CombineMaterial.Count > 0)
        {
            // Only the first enumerated pair is used: {500: 10} makes item 500 the target and 10
            // the required count.
            Dictionary<int, int>.Enumerator it = _item.CombineMaterial.GetEnumerator();
            it.MoveNext();
            ItemID_Target = it.Current.Key;
            Item item_Target = new Item(ItemID_Target, 0);
            Need_Amount = it.Current.Value;
            Have_Amount = _item.Amount;
            // With 25 held and 10 needed, the label reads 25/10.
            Label_Amount.text = _item.Amount.ToString() + '/' + Need_Amount.ToString();
            Item_Target.SetItem(item_Target);
            // Holding too few only shows the error text. OK stays bound, and OnCombine checks the
            // amount again.
            if (_item.Amount < Need_Amount)
            {
                Label_Error.gameObject.SetActiveSafe(true);
            }
            Label_TargetName.text = item_Target.Name;
        }
        else
        {
            Label_Amount.text = "Target Item Error";
        }       
        // The coins taken are the target's combine price (MainPlayer.CombineItem), not the chip's.
        Label_Price.text = new Item(ItemID_Target, 0).Price_Combine.ToString();
        Btn_Ok.onClick.Clear();
        // The closure keeps this Item, so OnCombine checks that object's Amount and not
        // Have_Amount.
        Btn_Ok.onClick.Add(new EventDelegate(delegate { OnCombine(_item); }));
    }
    
    public void OnCombine(Item _item)
    {
        // Coins are checked first. With too few coins the no-coin dialog opens and nothing else
        // changes.
        if (Singleton<MainPlayer>.Instance.Coin < new Item(ItemID_Target, 0).Price_Combine)
        {
            Singleton<CUIManager>.Instance.ShowNoCoinDialog(this);
            return;
        }

        if (_item.CombineMaterial.Count > 0 && _item.Amount >= Need_Amount)
        {
            Label_Error.gameObject.SetActiveSafe(false);
            // The success banner and the count update follow CombineItem straight away, in the
            // same call.
            SendToServer();
            ShowSuccess();
        }
        else
        {
            Label_Error.gameObject.SetActiveSafe(true);
            ShowError();
        }
    }

    public void SendToServer()
    {
        Singleton<MainPlayer>.Instance.CombineItem(ItemID_Target);
    }

    public void ShowSuccess()
    {
        Combine_Success.gameObject.SetActiveSafe(true);
        GameObject go = Combine_Success.gameObject;
        // Each call adds a new TweenPosition that lifts the banner 40 units over 1.5 seconds. When
        // it finishes, the banner is hidden and moved back down 40 to where the tween started.
        TweenPosition tw = go.AddComponent<TweenPosition>();
        tw.from = new Vector3(0, 0, 0);
        tw.to = new Vector3(0, 40, 0);
        tw.duration = 1.5f;
        tw.method = UITweener.Method.EaseOut;
        tw.onFinished.Add(new EventDelegate(delegate 
        {
            if (go != null)
            {
                go.SetActiveSafe(false);
                Combine_Success.transform.localPosition += new Vector3(0, -40);
            }
        }));
        tw.PlayForward();

        // With 25 held and 10 needed, one success shows 15/10. A second shows 5/10 and also shows
        // the error text.
        Have_Amount -= Need_Amount;
        Label_Amount.text = Have_Amount.ToString() + '/' + Need_Amount.ToString();
        if (Have_Amount < Need_Amount)
        {
            Label_Error.gameObject.SetActiveSafe(true);
        }
    }

    public void ShowError()
    {
        // Plays the same rising banner as ShowSuccess, but leaves the counts unchanged.
        Combine_Error.gameObject.SetActiveSafe(true);
        GameObject go = Combine_Error.gameObject;
        TweenPosition tw = go.AddComponent<TweenPosition>();
        tw.from = new Vector3(0, 0, 0);
        tw.to = new Vector3(0, 40, 0);
        tw.duration = 1.5f;
        tw.method = UITweener.Method.EaseOut;
        tw.onFinished.Add(new EventDelegate(delegate 
        {
            if (go != null)
            {
                go.SetActiveSafe(false);
                Combine_Error.transform.localPosition += new Vector3(0, -40);
            }            
        }));
        tw.PlayForward();
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/BackPack/UIItemOnCombine";
    }

    public override bool OnUndo()
    {
        // The callback runs before OnClose, and OnUndo then returns true.
        if (callback != null)
        {
            callback();
        }
        OnClose();
        return true;
    }
}
