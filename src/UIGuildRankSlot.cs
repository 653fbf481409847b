/*
 * Fills one row of a guild ranking from a server entry. It shows the hero head icon, name, level
 * and points against 1000 with a fill bar, marks the player's own row, and shows a medal or a
 * number for the rank.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIGuildRankSlot : MonoBehaviour
{
    public UILabel _name;
    public UILabel _level;
    public UILabel _point;
    public UILabel _rank1;
    public UILabel _rank2;
    public UISprite _bar;
    public GameObject _first;
    public GameObject _second;
    public GameObject _third;
    public GameObject _my_UI;
    public HeadIcon _heroicon;
    private int _eventID;
    public Dictionary<string, string> deldict = new Dictionary<string, string>();

    /// <summary>
    /// Clears the medals, the own-row marker and the rank numbers so that a reused row keeps
    /// nothing from its previous entry.
    /// </summary>
    private void init()
    {
        _first.SetActiveSafe(false);
        _second.SetActiveSafe(false);
        _third.SetActiveSafe(false);
        _my_UI.SetActiveSafe(false);
        _rank1.text = string.Empty;
        _rank2.text = string.Empty;
       
    }

    public void SettingUI(Dictionary<string, object> dict,int rank)
    {
        init();
        string path = CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(dict["Icon"]));       
        _heroicon.Init(path);

        if (Convert.ToInt32(dict["AccountID"]) == Singleton<MainPlayer>.Instance.AccountID)
        {                                                
            _my_UI.SetActiveSafe(true);                     
        }

        // Ranks 1 to 3 show a medal object. Any other rank, including 0 or a negative value, is
        // written into both rank labels.
        switch (rank)
        {
            case 1:
                _first.SetActiveSafe(true);
                break;
            case 2:
                _second.SetActiveSafe(true);
                break;
            case 3:
                _third.SetActiveSafe(true);
                break;
            default:
                _rank1.text = Convert.ToString(rank);
                _rank2.text = Convert.ToString(rank);
                break;
        }
        _name.text = Convert.ToString(dict["Name"]);
        _level.text = Convert.ToString(dict["Level"]);
        _point.text = Convert.ToString(dict["MaxPoint"]) + "/" + Convert.ToString(1000);
        // The fill is MaxPoint / 1000 in float division; for example, 250 points give 0.25.
        float num = Convert.ToInt32(dict["MaxPoint"]) / 1000f;
        _bar.fillAmount = num;  

    }
}
