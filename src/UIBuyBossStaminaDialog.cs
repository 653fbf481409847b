/*
 * Confirmation dialog for buying boss stamina with gems. BossRefresh builds the price text from
 * settings and the VIP purchase allowance. It then rebinds the OK button, whose handler checks
 * stamina, the purchase limit and the gem balance in that order before sending the request. A
 * successful server call copies the returned stamina, count and gem values into MainPlayer and
 * fires the UI update callbacks. It then calls BossRefresh again so the text and the handler
 * reflect the new count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBuyBossStaminaDialog:CUIWindow
{
    public UISprite Background;
    public UILabel Text;
    public UIButton OKBtn;
    public UIButton CancelBtn;

    public UILabel OKText;
    public UILabel CancelText;

    /// <summary>
    /// Objects made by ParseContent for the current text; SetText destroys them before parsing new
    /// text.
    /// </summary>
    private List<GameObject> GameObjectList;

    public override void Initialize()
    {
        OKText.text = Localization.Get("LS7");
        CancelText.text = Localization.Get("LS8");
        CancelBtn.onClick.Add(new EventDelegate(OnClose));

        BossRefresh();
    }

    private void BossRefresh()
    {
        int count = Singleton<MainPlayer>.Instance.boss_stamina_recovery_count;
        int totalcount = CommonData.Instance.mVIPTable.GetValue<int>(Singleton<MainPlayer>.Instance.VIP, "BossStaminaRecoveryTime", 0);

        int buycount = count + 1;

        // int.Parse throws when a setting value is not a valid integer.
        int cost = int.Parse(CommonData.Instance.GetSetting("BuyBossStaminaCost"));
        int add_stamina = int.Parse(CommonData.Instance.GetSetting("BuyBossStaminaValue"));

        // Count and total are wrapped in a color tag closed by [-]: green while purchases remain,
        // red once the count reaches the allowance.
        string bluelabel = Singleton<CUIManager>.Instance.greenlb;
        if (count >= totalcount)
        {
            bluelabel = Singleton<CUIManager>.Instance.redlb;
        }

        string text = Localization.Get("UI321031")
                                .Replace("%money", cost.ToString()).Replace("%stamina", add_stamina.ToString())
                                .Replace("%count", bluelabel + count.ToString()).Replace("%total", totalcount.ToString() + "[-]");

        SetText(text);

        // Cleared first because BossRefresh runs again after each purchase and would otherwise add
        // a second handler.
        OKBtn.onClick.Clear();
        // The handler captures count, cost and add_stamina from this call; the rebinding in
        // BossRefresh is what gives later clicks fresh values.
        OKBtn.onClick.Add(new EventDelegate(() =>
        {
            // A false result shows UI321036 and stops before any other check runs.
            if (!Singleton<MainPlayer>.Instance.CheckBossStamina(add_stamina,false))
            {
                
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI321036"));
                    return;
                }
              
            }

            if (count >= totalcount)
            {
                Singleton<CUIManager>.Instance.ShowVIPDialog("BossStaminaRecoveryTime", string.Empty, true);
                return;
            }

            string error = string.Empty;


            if (count >= totalcount)
            {
                error = "UI1001";
            }

            // Gems are checked locally before the request; the server response then supplies the
            // new balance.
            if (cost > Singleton<MainPlayer>.Instance.Gem)
            {
                Singleton<CUIManager>.Instance.ShowNoGemDialog((System.Action)null);
                return;
            }

            if (error != string.Empty)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get(error));
                return;
            }

            Dictionary<string, string> param = new Dictionary<string, string>();

            // On success, shows the stamina gained and copies each field the server returned;
            // stamina is set only when both the value and its timer are present.
            CUIWebService.RequestWithConnectUI("player/buybossstamina", "{}", true, true, result =>
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI321040")
                    .Replace("%stamina", add_stamina.ToString()));

                var json = result.jsonValue.GetMap();
                if (json != null)
                {
                    if (json.ContainsKey("boss_stamina") && json.ContainsKey("boss_stamina_time"))
                    {
                        Singleton<MainPlayer>.Instance.SetBossStamina(Convert.ToUInt32(json["boss_stamina"]), Convert.ToInt32(json["boss_stamina_time"]));
                    }

                    if (json.ContainsKey("count"))
                    {
                        Singleton<MainPlayer>.Instance.boss_stamina_recovery_count = Convert.ToInt32(json["count"]);
                    }

                    if (json.ContainsKey("gem"))
                    {
                        Singleton<MainPlayer>.Instance.Gem = Convert.ToUInt32(json["gem"]);
                    }

                    if (Singleton<MainPlayer>.Instance.fnUpdateBossUI != null)
                    {
                        Singleton<MainPlayer>.Instance.fnUpdateBossUI();
                    }

                    if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                    {
                        Singleton<MainPlayer>.Instance.fnUpdateUI();
                    }
                }

                // Runs even when the response has no map, re-reading the player's purchase count
                // and rebinding OK.
                BossRefresh();

                Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_GetPower", 0, false);
            });
        }));
    }

    /// <summary>
    /// Text taller than 102 pixels grows the background by the excess, raises the window by half of
    /// it and lowers both buttons by all of it. A height of 130 gives an offset of 28: window up
    /// 14, buttons down 28. offset / 2 is integer division, so an offset of 27 raises the window by
    /// 13.
    /// </summary>
    void SetText(string text)
    {
        int offset = 0;
        Text.text = text;
        if (Text.height > 102)
        {
            offset = Text.height - 102;
        }
        Background.height += offset;
        transform.localPosition += new Vector3(0, offset / 2, 0);
        OKBtn.transform.localPosition -= new Vector3(0, offset, 0);
        CancelBtn.transform.localPosition -= new Vector3(0, offset, 0);

        if (GameObjectList != null)
        {
            for (int i = 0, icnt = GameObjectList.Count; i < icnt; i++)
            {
                GameObject.Destroy(GameObjectList[i]);
            }

            GameObjectList.Clear();
        }

        GameObjectList = Singleton<CUIManager>.Instance.ParseContent(Text,null);
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIBuyStaminaDialog";
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
