/*
 * Draws one formation PVP team card: the main hero's prefab portrait, up to two support hero
 * icons, power labels and the formation-type title and icon, or an empty state with a choose
 * button. Setting reads the player's own hero group by number, and SettingEnemy takes Hero objects
 * directly for the battle-start screen. Both raise the card's panel depths when given a non-zero
 * base, then pick the empty or filled layout. Clicking either layout opens the team editor for
 * this card's group, and the stored callback runs when that editor finishes.
 */
using System;
using UnityEngine;

public class UIFormationPVPHero : MonoBehaviour
{
    #region Parameters
    public UIButton _Hero_Btn;
    public UIButton _Choice_Btn;
    public UISprite _Main_Icon;
    public UILabel _Title;
    public UILabel _Main_Level;
    public UILabel _Main_Name;
    public UILabel _Main_Power;
    public UILabel _Sup_Power1;
    public UILabel _Sup_Power2;

    public UIPanel Up;
    public UIPanel Up2;

    public UITexture Left_t;
    public UITexture Right_t;

    public GameObject NoHero_UI;
    public GameObject Hero_UI;

    public GameObject NoHeroL;
    public GameObject NoHeroR;

    /// <summary>
    /// Instance of the main hero portrait prefab. It is destroyed and replaced on every fill, so
    /// only one exists under Hero_UI.
    /// </summary>
    private GameObject ui;
    //主控英雄ID
    public int mainheroID;

    //辅助英雄ID1
    public int supportheroID1;
    //辅助英雄ID2
    public int supportheroID2;

    /// <summary>
    /// Group number passed by Setting. ChoiceHero hands it to the team editor.
    /// </summary>
    public int herogroup;

    public FormationType type;

    public GameObject SelectBG;

    public GameObject CantSelect;

    /// <summary>
    /// Callback forwarded to the team editor. Setting only replaces it when a non-null callback is
    /// given, so an earlier one survives later calls.
    /// </summary>
    private System.Action Refresh;

    /// <summary>
    /// Declared but never assigned or read in this class.
    /// </summary>
    private GameObject inputdialog;
    private GameObject inputdialog2;
    private GameObject inputdialog3;
    private GameObject inputdialog4;
    #endregion

    #region Methods
    /// <summary>
    /// g is the player's hero group number, d is a base panel depth, and callback is the optional
    /// refresh hook.
    /// </summary>
    public void Setting(int g,int d,System.Action callback=null)
    {
        if (callback!=null)
        {
            Refresh = callback;
        }
        herogroup = g;
        // A zero depth leaves the prefab's depths alone. Otherwise d = 10 puts Up at 11 and Up2 at
        // 12, keeping Up2 drawn above Up.
        if (d != 0)
        {
            d = d + 1;
            Up.depth = d;
            Up2.depth = d + 1;
        }
        var _data = Singleton<MainPlayer>.Instance.FormationPVPInfor.GetHeroGroup(g);

        // A missing group or a main hero id of 0 both count as an empty slot.
        if (_data==null || _data.MainHeroID==0)
        {
            setNoHero();
        }
        else
        {
            setHero(_data);
        }
    }
    /// <summary>
    /// 发起战斗界面
    /// </summary>
    public void SettingEnemy( int d, Hero h, Hero sup1, Hero sup2, int t)
    {
        if (d != 0)
        {
            d = d + 1;
            Up.depth = d;
            Up2.depth = d + 1;
        }
        if (h == null)
        {
            setNoHero();
        }
        else
        {
            // The int t is cast straight to FormationType. Values outside the enum fall to the HP
            // look in setHero.
            setHero( h, sup1, sup2, (FormationType)t);
        }

    }

    /// <summary>
    /// 设置没有英雄UI
    /// </summary>
    public void setNoHero()
    {
        // Toggles the two layouts and rewires the choose button, clearing first so that repeated
        // calls do not stack handlers.
        NoHero_UI.gameObject.SetActiveSafe(true);
        Hero_UI.gameObject.SetActiveSafe(false);
        if (_Choice_Btn!=null)
        {
            _Choice_Btn.onClick.Clear();
            _Choice_Btn.onClick.Add(new EventDelegate(() =>
            {
                ChoiceHero();
            }));
        }
    }

    /// <summary>
    /// Fills the card from given Hero objects. Support ids hold SkinID values here, and are used
    /// directly as hero table keys for the icon names.
    /// </summary>
    private void setHero(Hero h,Hero sup1, Hero sup2, FormationType t)
    {
        NoHero_UI.gameObject.SetActiveSafe(false);
        Hero_UI.gameObject.SetActiveSafe(true);
        mainheroID = h.m_iHeroID;
        if (sup1 != null)
        {
            supportheroID1 = sup1.SkinID;
        }
        if (sup2 != null)
        {
            supportheroID2 = sup2.SkinID;
        }
        type = t;
        // Removes the previous portrait before loading a new one, so refilling does not pile up
        // instances.
        if (ui!=null)
        {
            var a = ui;
            Destroy(a);
        }
        // The portrait prefab is named by skin: SkinID 1203 loads
        // UILocal/Prefabs/HeroTexture/1203_B.
        var p = Convert.ToString(h.SkinID) + "_B";
        GameObject btnPrefab = Resources.Load("UILocal/Prefabs/HeroTexture/" + p) as GameObject;
        ui = NGUITools.AddChild(Hero_UI, btnPrefab);
        // NGUITools.AddChild places the new child at its parent's origin, so the prefab's own
        // local position is copied back to keep its authored offset.
        ui.transform.localPosition = btnPrefab.transform.localPosition;

        // Each support slot shows its icon when its id is non-zero, and otherwise shows the
        // optional empty marker instead.
        if (supportheroID1!=0)
        {
            Left_t.gameObject.SetActiveSafe(true);
            if (NoHeroL!=null)
            {
                NoHeroL.SetActiveSafe(false);
            }
            Left_t.mainTexture = (Texture)Resources.Load("Texture/Icon/" + CommonData.Instance.mHeroTable.GetValue<string>(supportheroID1, "HeroDataCardIconName", null), typeof(Texture));
        }
        else
        {
            if (NoHeroL!=null)
            {
                NoHeroL.SetActiveSafe(true);
            }
            Left_t.gameObject.SetActiveSafe(false);
        }
        if (supportheroID2 != 0)
        {
            Right_t.gameObject.SetActiveSafe(true);
            if (NoHeroR!=null)
            {
                NoHeroR.SetActiveSafe(false);
            }
            Right_t.mainTexture = (Texture)Resources.Load("Texture/Icon/" + CommonData.Instance.mHeroTable.GetValue<string>(supportheroID2, "HeroDataCardIconName", null), typeof(Texture));
        }
        else
        {
            if (NoHeroR!=null)
            {
                NoHeroR.SetActiveSafe(true);
            }
            Right_t.gameObject.SetActiveSafe(false);
        }
        // Power is recomputed before it is read. The label adds m_OtherAddPower on top of Power.
        h.RefreshPower();
        _Main_Level.text = Localization.Get("UI20250").Replace("%level", Convert.ToString(h.m_iLevel));
        if (_Main_Name != null)
        {
            _Main_Name.text = h.ColorNamePlus();
        }
        _Main_Power.text = Localization.Get("UI310013").Replace("%power", Convert.ToString(h.Power + h.m_OtherAddPower));
        // None blanks both title and icon. HP, ATK and DEF each have their own pair, and any other
        // value reuses the HP pair.
        switch (type)
        {
            case FormationType.None:
                _Title.text = string.Empty;
                _Main_Icon.spriteName = string.Empty;
                break;
            case FormationType.HP:
                _Title.text = Localization.Get("UI310003");
                _Main_Icon.spriteName ="ID_UI_p400";
                break;
            case FormationType.ATK:
                _Title.text = Localization.Get("UI310004");
                _Main_Icon.spriteName = "ID_UI_p399";
                break;
            case FormationType.DEF:
                _Title.text = Localization.Get("UI310005");
                _Main_Icon.spriteName = "ID_UI_p398";
                break;
            default:
                _Title.text = Localization.Get("UI310003");
                _Main_Icon.spriteName = "ID_UI_p400";
                break;
        }
        if (_Hero_Btn!=null)
        {
            _Hero_Btn.onClick.Clear();
            _Hero_Btn.onClick.Add(new EventDelegate(() =>
            {
                ChoiceHero();
            }));
        }
    }
    /// <summary>
    /// Fills the card from the player's saved group. Every id is resolved through GetHeroByID, so
    /// the main and any non-zero support ids must belong to heroes the player owns.
    /// </summary>
    private void setHero(FormationPVPHero h)
    {
        NoHero_UI.gameObject.SetActiveSafe(false);
        Hero_UI.gameObject.SetActiveSafe(true);
        mainheroID = h.MainHeroID;
        supportheroID1 = h.SupHeroID1;
        supportheroID2 = h.SupHeroID2;
        type = h.TeamType;
        if (ui != null)
        {
            var a = ui;
            Destroy(a);
        }
        // Here the main id is a hero id, and its SkinID is looked up to name the portrait prefab.
        var p = Convert.ToString( Singleton<MainPlayer>.Instance.GetHeroByID(mainheroID).SkinID) + "_B";
        GameObject btnPrefab = Resources.Load("UILocal/Prefabs/HeroTexture/" + p) as GameObject;
        ui = NGUITools.AddChild(Hero_UI, btnPrefab);
        ui.transform.localPosition = btnPrefab.transform.localPosition;

        if (supportheroID1 != 0)
        {
            Left_t.gameObject.SetActiveSafe(true);
            if (NoHeroL != null)
            {
                NoHeroL.SetActiveSafe(false);
            }
            if (_Sup_Power1 != null)
            {
                _Sup_Power1.gameObject.SetActiveSafe(true);
            }
            // The icon name is keyed by the support hero's SkinID, looked up from its hero id.
            Left_t.mainTexture = (Texture)Resources.Load("Texture/Icon/" + CommonData.Instance.mHeroTable.GetValue<string>(Singleton<MainPlayer>.Instance.GetHeroByID(h.SupHeroID1).SkinID, "HeroDataCardIconName", null), typeof(Texture));
            // Refreshes the support hero's power before it is shown. The label adds
            // GetOtherAddPower() to Power.
            Singleton<MainPlayer>.Instance.GetHeroByID(supportheroID1).RefreshPower();
            if (_Sup_Power1 != null)
            {
                _Sup_Power1.text = Localization.Get("UI310014").Replace("%power", Convert.ToString(Singleton<MainPlayer>.Instance.GetHeroByID(supportheroID1).Power+ Singleton<MainPlayer>.Instance.GetHeroByID(supportheroID1).GetOtherAddPower()));
            }
        }
        else
        {
            Left_t.gameObject.SetActiveSafe(false);
            if (NoHeroL != null)
            {
                NoHeroL.SetActiveSafe(true);
            }
            if (_Sup_Power1 != null)
            {
                _Sup_Power1.gameObject.SetActiveSafe(false);
            }
        }
        if (supportheroID2 != 0)
        {
            Right_t.gameObject.SetActiveSafe(true);
            if (NoHeroR != null)
            {
                NoHeroR.SetActiveSafe(false);
            }
            if (_Sup_Power2 != null)
            {
                _Sup_Power2.gameObject.SetActiveSafe(true);
            }
            Right_t.mainTexture = (Texture)Resources.Load("Texture/Icon/" + CommonData.Instance.mHeroTable.GetValue<string>(Singleton<MainPlayer>.Instance.GetHeroByID(h.SupHeroID2).SkinID, "HeroDataCardIconName", null), typeof(Texture));
            Singleton<MainPlayer>.Instance.GetHeroByID(supportheroID2).RefreshPower();
            if (_Sup_Power2 != null)
            {
                _Sup_Power2.text = Localization.Get("UI310014").Replace("%power", Convert.ToString(Singleton<MainPlayer>.Instance.GetHeroByID(supportheroID2).Power + Singleton<MainPlayer>.Instance.GetHeroByID(supportheroID2).GetOtherAddPower()));
            }
        }
        else
        {
            Right_t.gameObject.SetActiveSafe(false);
            if (NoHeroR != null)
            {
                NoHeroR.SetActiveSafe(true);
            }
            if (_Sup_Power2 != null)
            {
                _Sup_Power2.gameObject.SetActiveSafe(false);
            }
        }
        // Same power rule for the main hero: refresh, then Power plus GetOtherAddPower().
        Singleton<MainPlayer>.Instance.GetHeroByID(mainheroID).RefreshPower();
        _Main_Level.text = Localization.Get("UI20250").Replace("%level", Convert.ToString(Singleton<MainPlayer>.Instance.GetHeroByID(mainheroID).m_iLevel));
        if (_Main_Name != null)
        {
            _Main_Name.text = Singleton<MainPlayer>.Instance.GetHeroByID(mainheroID).ColorNamePlus();
        }
        _Main_Power.text = Localization.Get("UI310013").Replace("%power", Convert.ToString(Singleton<MainPlayer>.Instance.GetHeroByID(mainheroID).Power + Singleton<MainPlayer>.Instance.GetHeroByID(mainheroID).GetOtherAddPower()));
        switch (type)
        {
            case FormationType.None:
                _Title.text = string.Empty;
                _Main_Icon.spriteName = string.Empty;
                break;
            case FormationType.HP:
                _Title.text = Localization.Get("UI310003");
                _Main_Icon.spriteName = "ID_UI_p400";
                break;
            case FormationType.ATK:
                _Title.text = Localization.Get("UI310004");
                _Main_Icon.spriteName = "ID_UI_p399";
                break;
            case FormationType.DEF:
                _Title.text = Localization.Get("UI310005");
                _Main_Icon.spriteName = "ID_UI_p398";
                break;
            default:
                _Title.text = Localization.Get("UI310003");
                _Main_Icon.spriteName = "ID_UI_p400";
                break;
        }
        if (_Hero_Btn != null)
        {
            _Hero_Btn.onClick.Clear();
            _Hero_Btn.onClick.Add(new EventDelegate(() =>
            {
                ChoiceHero();
            }));
        }
    }

    /// <summary>
    /// Opens the team editor as a window. When ShowWindow returns null, the click does nothing.
    /// </summary>
    private void ChoiceHero()
    {
        var _window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIFormationTeam", true, true, false);
        if (_window!=null)
        {
            var _ui = _window.GetComponent<UIFormationTeam>();
            // Passes this card's group and runs Refresh, when set, from the editor's completion
            // callback.
            _ui.Init(herogroup, () => {
                if (Refresh != null)
                {
                    Refresh();
                }
                });
        }
    }

    /// <summary>
    /// activeInHierarchy is also false when any parent is inactive, so a card hidden as a whole
    /// reports true here.
    /// </summary>
    public bool HasData()
    {
        return !NoHero_UI.activeInHierarchy;
    }
    #endregion
}
