using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gold hand: buys gold with gems (buy_money's Coin rows), as many times a day as the VIP
/// level's CoinRecoveryTime1 allows. The server counts the purchases (player/checkBuyMoney).
/// </summary>
public class UIGoldHands : CUIWindow
{
    public UIButton CloseBtn;
    public UIButton BuyBtn;
    public UILabel TimesLabel;

    private int m_iTimes;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIGoldHands";
    }

    public override void Initialize()
    {
        CloseBtn.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));
        BuyBtn.onClick.Add(new EventDelegate(_Buy));
        _CheckTimes(null);
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    private static int _MaxTimes()
    {
        return Singleton<MainPlayer>.Instance.GetVIPService<int>("CoinRecoveryTime" + ((int)CurrencyType.Coin).ToString());
    }

    // Asks the server how many times gold was bought today and shows it with the day's limit.
    private void _CheckTimes(System.Action onChecked)
    {
        Dictionary<string, string> param = new Dictionary<string, string>
        {
            { "buytype", ((int)CurrencyType.Coin).ToString() },
        };
        CUIWebService.RequestWithConnectUI("player/checkBuyMoney", MiniJSON.Json.Serialize(param), true, true, (result) =>
        {
            m_iTimes = result.jsonValue.Get<int>("times");
            TimesLabel.text = m_iTimes.ToString() + " / " + _MaxTimes().ToString();
            if (onChecked != null)
            {
                onChecked();
            }
        });
    }

    // At the day's limit the VIP dialog says which level buys more; else the purchase dialog
    // (CUIManager.ShowBuyCoinDialog) checks the gems and buys.
    private void _Buy()
    {
        _CheckTimes(() =>
        {
            if (m_iTimes >= _MaxTimes())
            {
                Singleton<CUIManager>.Instance.ShowVIPDialog("CoinRecoveryTime" + ((int)CurrencyType.Coin).ToString());
                return;
            }
            Singleton<CUIManager>.Instance.ShowBuyCoinDialog(m_iTimes, CurrencyType.Coin, (bought) =>
            {
                if (bought)
                {
                    if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                    {
                        Singleton<MainPlayer>.Instance.fnUpdateUI();
                    }
                    _CheckTimes(null);
                }
            });
        });
    }
}
