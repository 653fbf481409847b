/*
 * Draws one rank icon row, built by UIGuildRankIcon, in one of three states: locked with the level
 * that unlocks it, buyable with its price, or owned with a use button. The two buttons forward to
 * the _buy and _choice delegates, which the list assigns after calling SettingUI.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGuildRankIconChip : MonoBehaviour
{
    public UIButton _canBuy_Btn;
    public UIButton _use_Btn;
    public UILabel _haveBuy;
    public UILabel _canBuy_Text;
    public UILabel _canNotBuy_Text;
    public UILabel _use_Text;
    public UILabel _explain_Text;
    public UILabel _buy_Text;
    public UILabel _buy_Cost;
    public GameObject _canBuy;
    public GameObject _canNotBuy;
    public GameObject _use;
    public UISprite _icon;
    private string resoursepath = "Texture/Icon/";

    public Action _buy;
    public Action _choice;

    public Dictionary<string, object> _buyinfo;

    public string _iconname = string.Empty;




    /// <summary>
    /// Hides all three state panels so that only the one chosen by SettingUI shows, and resets the
    /// fixed labels.
    /// </summary>
    private void closeUI()
    {
       
        _use.SetActiveSafe(false);
        _canBuy.SetActiveSafe(false);
        _canNotBuy.SetActiveSafe(false);
        _canBuy_Text.text = Localization.Get("UI20697");
        _canNotBuy_Text.text = Localization.Get("UI20780");
        _buy_Text.text = Localization.Get("UI20779");
    }

    public void SettingUI(Dictionary<string, object> data)
    {
        _use_Text.text = Localization.Get("UI20787");
        // Keeps the entry so that the purchase panel can read its Key and IconID.
        _buyinfo = data;
        _iconname = Convert.ToString(data["IconID"]);
        closeUI();
        _icon.spriteName = _iconname;
        int cost = 0;
        cost =CommonData.Instance.mGuildRankTable.GetValue<int>(Convert.ToInt32(data["Key"]), "Condition1");
        _buy_Cost.text = Convert.ToString(cost);

        if (Convert.ToInt32(data["State"]) == (int)EguildRankIconState.canNotBuy)
        {
            _canNotBuy.SetActiveSafe(true);
            // Condition2 is the level ID that unlocks the icon; its LevelNameID is localized and
            // placed into the explanation.
            int levelid = CommonData.Instance.mGuildRankTable.GetValue<int>(Convert.ToInt32(data["Key"]), "Condition2");
            string leveln = CommonData.Instance.mLevelTable.GetValue<string>(levelid, "LevelNameID");
            _explain_Text.text = Localization.Get("UI20782").Replace("%name", Localization.Get(leveln));
        }
        else if (Convert.ToInt32(data["State"]) == (int)EguildRankIconState.canBuy)
        {           
            _canBuy.SetActiveSafe(true);          
        }
        else if (Convert.ToInt32(data["State"]) == (int)EguildRankIconState.have)
        {
            _use.SetActiveSafe(true);
            _haveBuy.text = Localization.Get("UI20781");
        }

        _canBuy_Btn.onClick.Clear();
        // The delegate fields are read at click time, so assigning _buy and _choice after
        // SettingUI still takes effect. A delegate left unassigned throws when its button is
        // clicked.
        _canBuy_Btn.onClick.Add(new EventDelegate(() =>
            {
                _buy();
            }));

        _use_Btn.onClick.Clear();
        _use_Btn.onClick.Add(new EventDelegate(() =>
            {
                _choice();
            }));


    }
}
