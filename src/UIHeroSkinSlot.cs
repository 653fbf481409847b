/*
 * Drives one slot in a hero skin or wing picker. SettingUI loads the slot's data from the hero
 * table or the wing attribute table, then calls SetSkinType or SetWingType. Those choose the
 * locked, buyable or owned look and install the click handler on the main button. Clicking a slot
 * that is not selected reports its position through the direction callback. Clicking the selected
 * slot, if it is unowned and buyable, either claims a finished quest reward for free or asks the
 * player to confirm a gem price. Purchases go to the web service and, on success, update the
 * player's heroes, quests and gems before the owner's buy callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIHeroSkinSlot : MonoBehaviour {
    public NewGuideButton newBtn;
    public UIDragScrollView ds1;
    public UIDragScrollView ds2;

    public GameObject now_Object;    //当前皮肤物体
    public GameObject _red_Point;
    public GameObject _skin_Icon;
    public GameObject _canBuy_UI;    //遮罩层可购买
    public GameObject _buy_Back;     //购买层
    public GameObject _lock_UI;      //遮罩层
    public GameObject _lock_Icon;    //遮罩icon
    public UILabel _canBuy_Text;
    public UILabel _limitBuy_Text;    //可购买
    public UILabel _title_name;    //皮肤名称
    public UILabel _cancelwing;
    public UILabel _using_Text;
    public UIPanel pa1;
    public UIPanel pa2;
    public UITexture texture1;
    public UIButton main_Btn;
    /// <summary>
    /// Slot position in the picker. ResetUI and the depth switches treat 1 as the centre (current)
    /// slot; it is also the value passed to the direction callback.
    /// </summary>
    public int number;
    public int type;
    public UIPanel _main_Panel;
    public BoxCollider _boxcollider;
    public BoxCollider _boxcollider2;
    private string resoursepath = "Texture/icon/";

    private string resoursepathhero = "UILocal/Prefabs/HeroTexture/";
    public Hero _hero;
    private System.Action _buySkin;
    System.Action<bool> _setResetCheck;
    System.Action<int> _dircallback;

    /// <summary>
    /// Whether the player already owns this skin or wing. It blocks purchase clicks and is the only
    /// case where the in-use label may show.
    /// </summary>
    public bool _hadskin;
    public int _heroID;

    /// <summary>
    /// Quest whose reward is this skin. It is sent with the skin purchase and closed afterwards,
    /// and it keeps its old value when no quest matches.
    /// </summary>
    private int _questID;
    private int _basedepth;
    /// <summary>
    /// True only when the item is unowned and can be bought now: either its quest is finished or
    /// the VIP limit is met. Click handlers bail out when it is false.
    /// </summary>
    private bool buyState;
    /// <summary>
    /// Main data ID of the base hero this skin belongs to. After purchase, the skin ID is appended
    /// to that hero's skin list.
    /// </summary>
    private int _orheroID;
    private int _limitvip;
    /// <summary>
    /// Set when the quest that rewards this skin is finished and the skin is not owned. A click
    /// then claims the skin for free instead of charging gems.
    /// </summary>
    public bool conditionfinish = false;
    /// <summary>
    /// Gem price: SkinCost for skins, Cost for wings. It is reset to 0 on each SettingUI, so an
    /// empty slot, or a table row without the value, costs 0.
    /// </summary>
    public int _cost;
    private GameObject _hero_Icon;
    /// <summary>
    /// Copied from setActive. Handlers use it so the first click selects a slot and only a click on
    /// the selected slot buys.
    /// </summary>
    private bool _select;
    bool _typetwo;
    /// <summary>
    /// 0 for a skin slot, any other value for a wing slot. It picks the setup path and the dialog
    /// branch in ResetUI.
    /// </summary>
    int _type;

    /// <summary>
    /// 0 marks an empty slot; -1 marks the entry that takes a wing off; other values are rows of
    /// the wing attribute table.
    /// </summary>
    public int _wingID;

    /// <summary>
    /// Toggles the guide button and the second collider together, so input is enabled or blocked
    /// for both at once.
    /// </summary>
    public void setCollider(bool state) {
        newBtn.SetActive(state);
        _boxcollider2.enabled = state;
    }

    /// <summary>
    /// The selection marker follows state, but the in-use label appears only if the item is also
    /// owned. Selecting an unowned slot shows the marker without the label.
    /// </summary>
    public void setActive(bool state) {
        now_Object.SetActiveSafe(state);
        if(_hadskin) {
            _using_Text.gameObject.SetActiveSafe(state);
        } else {
            _using_Text.gameObject.SetActiveSafe(false);
        }
        _select = state;
    }
    /// <summary>
    /// Clears old handlers first so the one added below does not stack up on repeated calls.
    /// Toggling the object off and on makes Unity run its components' OnDisable and OnEnable.
    /// </summary>
    void ResetUI() {
        main_Btn.onClick.Clear();
        this.gameObject.SetActiveSafe(false);
        this.gameObject.SetActiveSafe(true);
        _red_Point.SetActiveSafe(conditionfinish);
        // Slots other than the centre one lose the marker and the in-use label and get a different
        // tint; only the centre slot gets a click handler here.
        if(number != 1) { //不是当前的设置成隐藏
            now_Object.SetActiveSafe(false);
            _using_Text.gameObject.SetActiveSafe(false);
            Color colorr4 = new Color(180f, 180f, 180f, 100f);
            texture1.color = colorr4;
        } else if(number == 1) {
            now_Object.SetActiveSafe(true);
            if(_hadskin) {
                _using_Text.gameObject.SetActiveSafe(true);
            }
            Color colorr1 = new Color(255f, 255f, 255f, 255f);
            texture1.color = colorr1;


            // Checks run in a fixed order: not buyable, then free quest claim, then a price dialog
            // for a skin (_type 0) or a wing (_type 1).
            main_Btn.onClick.Add(new EventDelegate(() => {
                if(!buyState) {
                    // A player at VIP 0 is sent to the store window. Any other unbuyable case just
                    // ignores the click.
                    if(Singleton<MainPlayer>.Instance.VIP == 0 && _wingID != -1) {
                        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore", true, true, false, false);
                    }
                    return;
                }
                if(conditionfinish) {
                    conditionfinish = false;
                    MyBuySkin(0);
                    return;
                }
                if(_type == 0) {
                    Singleton<CUIManager>.Instance.ShowDialog(
                   Localization.Get("UI20635"),
                   Localization.Get("UI20678"),
                   string.Empty,
                   Localization.Get("UI190007").Replace("%cost", Convert.ToString(_cost)).Replace("%wing", Localization.Get(_hero.m_Title) + _hero.Name),
                   new EventDelegate(() => {
                       // Gems are checked when the player confirms, not when the dialog opens. A
                       // shortfall shows the no-gem dialog and tells the owner false.
                       if(Singleton<MainPlayer>.Instance.Gem < Convert.ToUInt32(_cost)) {
                           Singleton<CUIManager>.Instance.ShowNoGemDialog(() => {
                               _setResetCheck(false);
                           });
                           return;
                       }
                       MyBuySkin(Convert.ToUInt32(_cost));
                   }), null, null);
                    // Runs right after the dialog is shown, before the player answers it.
                    _setResetCheck(true);
                } else if(_type == 1) {
                    Singleton<CUIManager>.Instance.ShowDialog(
   Localization.Get("UI20635"),
   Localization.Get("UI20678"),
   string.Empty,
   Localization.Get("UI190007").Replace("%cost", Convert.ToString(_cost)).Replace("%wing", Localization.Get(CommonData.Instance.mHeroWingAttribute.GetValue<string>(_wingID, "HeroWingName"))),
   new EventDelegate(() => {
       if(Singleton<MainPlayer>.Instance.Gem < Convert.ToUInt32(_cost)) {
           Singleton<CUIManager>.Instance.ShowNoGemDialog(() => {
               _setResetCheck(false);
           });
           return;
       }
       Buy_Wings();
   }), null, null);

                    _setResetCheck(true);

                }
            }));
        }
    }

    //type0:皮肤 1：翅膀
    public void SettingUI(System.Action BuySkin, int heroID, int d, int n, bool hadskin, int type, bool _typetwo, int wingID, System.Action<bool> resetcheck, System.Action<int> dircallback) {
        // Removes the icon made by a previous setup, so reusing the slot does not stack icons
        // under _skin_Icon.
        if(_hero_Icon != null)
            GameObject.Destroy(_hero_Icon);
        _dircallback = dircallback;
        _setResetCheck = resetcheck;
        _type = type;
        _typetwo = true;
        // Hides every state indicator and shows the buy layer, so a reused slot keeps nothing from
        // its previous content; the type-specific setup turns the right ones back on.
        _red_Point.SetActiveSafe(false);
        _canBuy_UI.gameObject.SetActiveSafe(false);
        _canBuy_Text.gameObject.SetActiveSafe(false);
        _limitBuy_Text.gameObject.SetActiveSafe(false);
        _buy_Back.SetActiveSafe(true);
        _heroID = heroID;
        _basedepth = d;
        _cost = 0;
        number = n;
        _hadskin = hadskin;
        _buySkin = BuySkin;
        // Default depths put the panel one above the base and the inner panel one above that.
        _main_Panel.depth = d + 1;
        pa1.depth = d + 2;
        _wingID = wingID;
        // The hero path runs only when no wing is given. A skin ID of 0 with wing 0 falls through
        // to the empty title.
        if(heroID != 0 && wingID == 0) {
            // Builds a Hero from the skin ID just to read its main ID, display name and title; the
            // skin cost comes from the same table row.
            _hero = new Hero(heroID, 1, 1, 1);
            _orheroID = _hero.m_HeroData.m_iDataMainID;
            _cost = CommonData.Instance.mHeroTable.GetValue<int>(heroID, "SkinCost", 0);
            _title_name.text = Localization.Get(_hero.Name);

        } else if(wingID != 0) {
            _title_name.text = Localization.Get(CommonData.Instance.mHeroWingAttribute.GetValue<string>(wingID, "HeroWingName"));
        } else {
            _title_name.text = string.Empty;
        }
        // Restores the marker from the last setActive call, since the reset above does not touch
        // _select.
        if(_select) {
            now_Object.SetActiveSafe(true);
            if(_hadskin) {
                _using_Text.gameObject.SetActiveSafe(true);
            } else {
                _using_Text.gameObject.SetActiveSafe(false);
            }
        } else {
            now_Object.SetActiveSafe(false);
            _using_Text.gameObject.SetActiveSafe(false);
        }

        if(type == 0) {
            SetSkinType();
        } else {
            SetWingType();
        }
    }

    void SetSkinType() {
        _cancelwing.gameObject.SetActiveSafe(false);
        _title_name.gameObject.SetActiveSafe(true);
        // The VIP limit is read before the player null check, so it is set even when the method
        // returns early.
        _limitvip = CommonData.Instance.mHeroTable.GetValue<int>(_heroID, "VipSkinLimit", 0);
        // Without a player instance, the quest scan, icon and click handler are skipped and the
        // button keeps whatever handlers it had.
        if(Singleton<MainPlayer>.Instance == null) {
            return;
        }
        conditionfinish = false;
        // Stops at the first quest whose reward ID equals this skin ID. For example, reward 1002
        // matches skin 1002, even if that quest is unfinished.
        foreach(Quest quest_just in Singleton<MainPlayer>.Instance.questrecord.GetQuestLists()) {
            if(quest_just.m_QuestData.m_iRewardID == _heroID) {//通过武将ID找到任务ID
                _questID = quest_just.m_iID;
                if(quest_just.IsQuestFinish() && _hadskin == false && _heroID != 0) {
                    conditionfinish = true;
                }
                break;
            }
        }

        _red_Point.SetActiveSafe(conditionfinish);
        // When _typetwo is false, the centre slot (number 1) sits one depth above the others,
        // which all use the base depth.
        if(!_typetwo) {
            if(number == 0) {
                _main_Panel.depth = _basedepth;
                pa1.depth = _basedepth + 1;
            } else if(number == 1) {
                _main_Panel.depth = _basedepth + 1;
                pa1.depth = _basedepth + 2;
            } else if(number == 2) {
                _main_Panel.depth = _basedepth;
                pa1.depth = _basedepth + 1;
            } else {
                _main_Panel.depth = _basedepth;
                pa1.depth = _basedepth + 1;
            }
        }

        // A skin ID of 0 is an empty slot. It hides the buy layer and uses the alternate
        // background, and its click handler returns at once.
        if(_heroID != 0) {
            newBtn = NewGuideButton.AddNewGuideButton(_boxcollider.gameObject, "HeroSkin", string.Empty, Convert.ToString(_heroID), pa1, false);
            texture1.mainTexture = Resources.Load(resoursepath + "ID_UI_p237_t0") as Texture;
            // The icon prefab is "<heroID>_skin" under the hero texture folder. Its own local
            // position is reapplied because AddChild places the child at the parent's origin.
            var hero_Icon_Prefab = Resources.Load(resoursepathhero + Convert.ToString(_hero.m_iHeroID) + "_skin") as GameObject;
            if(hero_Icon_Prefab != null) {
                var localpos = hero_Icon_Prefab.gameObject.transform.localPosition;
                _hero_Icon = NGUITools.AddChild(_skin_Icon, hero_Icon_Prefab);
                _hero_Icon.transform.localPosition = localpos;
            } else {
                // A missing prefab returns before the lock state and click handler are set, so the
                // previous handlers stay on the button.
                return;
            }

            if(_hadskin == true) {
                _lock_UI.gameObject.SetActiveSafe(false);
                buyState = false;
                _limitBuy_Text.gameObject.SetActiveSafe(true);
                // An owned skin whose main ID equals its own ID is the hero's base form, so it
                // gets a different owned label from an alternate skin.
                if(_hero.m_HeroData.m_iDataMainID == _heroID) {
                    _limitBuy_Text.text = "[00c8ff]" + Localization.Get("UI190093") + "[-]";
                } else
                    _limitBuy_Text.text = "[00c8ff]" + Localization.Get("UI190003") + "[-]";
            } else {//未拥有
                _lock_UI.gameObject.SetActiveSafe(true);
                // Order of precedence: a finished quest makes it free and buyable; otherwise an
                // unmet VIP limit blocks; otherwise it can be bought with gems.
                if(conditionfinish == true) {
                    _limitBuy_Text.gameObject.SetActiveSafe(true);
                    _limitBuy_Text.text = "[00ff00]" + Localization.Get("UI190092") + "[-]";
                    buyState = true;
                } else if(CheckLimit()) {
                    _limitBuy_Text.gameObject.SetActiveSafe(true);
                    buyState = false;
                } else {
                    _canBuy_UI.gameObject.SetActiveSafe(true);
                    buyState = true;
                }
            }
        } else {
            _buy_Back.SetActiveSafe(false);
            texture1.mainTexture = Resources.Load(resoursepath + "ID_UI_p237_t0-2") as Texture;
        }

        main_Btn.onClick.Clear();

        // Empty slot: ignore. Unselected: ask the owner to move to this slot. Owned: ignore. Not
        // buyable: maybe open the store. Then either the free claim or the price dialog.
        main_Btn.onClick.Add(new EventDelegate(() => {
            if(_heroID == 0) {
                return;
            }
            if(!_select) {
                _dircallback(number);
                return;
            }
            if(_hadskin) {
                return;
            }
            if(!buyState) {
                if(Singleton<MainPlayer>.Instance.VIP == 0 && _wingID != -1) {
                    Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore", true, true, false, false);
                }
                return;
            }
            if(conditionfinish) {
                conditionfinish = false;
                MyBuySkin(0);
            } else {
                Singleton<CUIManager>.Instance.ShowDialog(
                          Localization.Get("UI20635"),
                          Localization.Get("UI20678"),
                          string.Empty,
                          Localization.Get("UI190007").Replace("%cost", Convert.ToString(_cost)).Replace("%wing", Localization.Get(_hero.m_Title) + _hero.Name),
                          new EventDelegate(() => {
                              if(Singleton<MainPlayer>.Instance.Gem < Convert.ToUInt32(_cost)) {
                                  Singleton<CUIManager>.Instance.ShowNoGemDialog(() => {
                                      _setResetCheck(false);
                                  });
                                  return;
                              }
                              MyBuySkin(Convert.ToUInt32(_cost));
                          }), null, null);
                _setResetCheck(true);
            }
        }));
    }

    void SetWingType() {
        // Limit and price are read before the player null check, so they are set even when the
        // method returns early.
        _limitvip = CommonData.Instance.mHeroWingAttribute.GetValue<int>(_wingID, "WingVIPLimit", 0);
        _cost = CommonData.Instance.mHeroWingAttribute.GetValue<int>(_wingID, "Cost", 0);
        conditionfinish = false;
        _cancelwing.gameObject.SetActiveSafe(false);
        _title_name.gameObject.SetActiveSafe(true);
        if(Singleton<MainPlayer>.Instance == null) {
            return;
        }
        if(!_typetwo) {
            if(number == 0) {
                _main_Panel.depth = _basedepth;
                pa1.depth = _basedepth + 1;
            } else if(number == 1) {
                _main_Panel.depth = _basedepth + 1;
                pa1.depth = _basedepth + 2;
            } else if(number == 2) {
                _main_Panel.depth = _basedepth;
                pa1.depth = _basedepth + 1;
            } else {
                _main_Panel.depth = _basedepth;
                pa1.depth = _basedepth + 1;
            }
        }
        // Unlike the skin path, the guide button is registered for every wing ID, including 0 and
        // -1.
        newBtn = NewGuideButton.AddNewGuideButton(_boxcollider.gameObject, "HeroWing", string.Empty, _wingID.ToString(), pa1, false);
        newBtn.EnableButton(true);
        if(_wingID != 0) {
            texture1.mainTexture = Resources.Load(resoursepath + "ID_UI_p237_t0") as Texture;
            // Every wing slot instantiates the same fixed skin prefab and then replaces its
            // texture with the wing's icon.
            var hero_Icon_Prefab = Resources.Load(resoursepathhero + Convert.ToString(10101) + "_skin") as GameObject;
            if(hero_Icon_Prefab != null) {
                _hero_Icon = NGUITools.AddChild(_skin_Icon, hero_Icon_Prefab);
                UITexture _tex = _hero_Icon.GetComponent<UITexture>();
                string _icon = CommonData.Instance.mHeroWingAttribute.GetValue<string>(_wingID, "HeroWingIcon");
                // The take-off entry has no row of its own, so it borrows the icon (and, below,
                // the name) of wing row 0.
                if(_wingID == -1) {
                    _icon = CommonData.Instance.mHeroWingAttribute.GetValue<string>(0, "HeroWingIcon");
                }
                _tex.mainTexture = Resources.Load(resoursepath + _icon) as Texture;
            } else {
                return;
            }
            // Owned wings and the take-off entry both count as not buyable. The take-off entry
            // swaps the title for the cancel label.
            if(_hadskin || _wingID == -1) {
                _lock_UI.gameObject.SetActiveSafe(false);
                buyState = false;
                if(_wingID == -1) {
                    _limitBuy_Text.gameObject.SetActiveSafe(false);
                    _title_name.gameObject.SetActiveSafe(false);
                    _cancelwing.gameObject.SetActiveSafe(true);
                    _cancelwing.text = Localization.Get(CommonData.Instance.mHeroWingAttribute.GetValue<string>(0, "HeroWingName"));
                } else {
                    _title_name.gameObject.SetActiveSafe(true);
                    _limitBuy_Text.gameObject.SetActiveSafe(true);
                    _limitBuy_Text.text = "[00c8ff]" + Localization.Get("UI190003") + "[-]";
                }
            } else {//未拥有
                _lock_UI.gameObject.SetActiveSafe(true);
                // Unowned wings have no quest path, so conditionfinish stays false and only the
                // VIP limit decides.
                if(CheckLimit()) {
                    _limitBuy_Text.gameObject.SetActiveSafe(true);
                    buyState = false;
                } else {
                    _canBuy_UI.gameObject.SetActiveSafe(true);
                    buyState = true;
                }
            }
        } else {
            _buy_Back.SetActiveSafe(false);
            texture1.mainTexture = Resources.Load(resoursepath + "ID_UI_p237_t0-2") as Texture;
        }

        main_Btn.onClick.Clear();

        main_Btn.onClick.Add(new EventDelegate(() => {
            if(_wingID == 0) {
                return;
            }
            if(!_select) {
                _dircallback(number);
                return;
            }
            // The take-off entry is ignored once selected; choosing it happens through the
            // direction callback on the first click.
            if(_wingID == -1) {//下装翅膀 去掉取消按钮
                return;
            }
            if(_hadskin) {
                return;
            }
            if(!buyState) {
                if(Singleton<MainPlayer>.Instance.VIP == 0 && _wingID != -1) {
                    Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore", true, true, false, false);
                }
                return;
            }
            if(conditionfinish) {
                conditionfinish = false;
                MyBuySkin(0);
            } else {
                string str = Localization.Get("UI190007").Replace("%cost", Convert.ToString(_cost)).Replace("%wing", Localization.Get(CommonData.Instance.mHeroWingAttribute.GetValue<string>(_wingID, "HeroWingName")));
                // A price of 0 skips the dialog and buys at once. The gem check in Buy_Wings
                // cannot fail then, because an unsigned gem count is never below 0.
                if(Convert.ToUInt32(_cost) == 0) {
                    Buy_Wings();
                    _setResetCheck(true);
                } else {

                    Singleton<CUIManager>.Instance.ShowDialog(
                     Localization.Get("UI20635"),
                     Localization.Get("UI20678"),
                     string.Empty,
                          str
                     , new EventDelegate(() => {
                         if(Singleton<MainPlayer>.Instance.Gem < Convert.ToUInt32(_cost)) {
                             Singleton<CUIManager>.Instance.ShowNoGemDialog(() => {
                                 _setResetCheck(false);
                             });
                             return;
                         }
                         Buy_Wings();
                     }), null, null);
                    _setResetCheck(true);

                }

            }
        }));
    }

    /// <summary>
    /// Returns true and writes the red requirement text when the player's VIP is below the limit.
    /// For example, VIP 3 with limit 5 gives true and "%vip" becomes 5; limit 5 with VIP 5 gives
    /// false.
    /// </summary>
    bool CheckLimit() {
        if(Singleton<MainPlayer>.Instance.VIP < _limitvip) {
            _limitBuy_Text.text = "[FF0000]" + Localization.Get("UI190001").Replace("%vip", Convert.ToString(_limitvip)) + "[-]";
            return true;
        }
        return false;
    }

    void MyBuySkin(uint cost) {
        // The request carries the quest ID and the current Unix time, not the price; the price
        // only decides the Buy or Free state.
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["QuestID"] = _questID;
        dict["time"] = GLib.GUtTime.DataTimeToUnixTime(DateTime.Now);

        dict["State"] = "Buy";
        if(cost == 0)
            dict["State"] = "Free";//魂印直接购买送的

        // Only the "OK" state updates anything. Any other reply shows a generic alert, and
        // conditionfinish stays false from the click, so a failed free claim needs a new SettingUI
        // to retry.
        CUIWebService.RequestWithConnectUI("hero/buyheroskin", MiniJSON.Json.Serialize(dict), true, true, result => {
            Dictionary<string, object> dictResult = result.jsonValue.GetMap();
            if(Convert.ToString(dictResult["State"]) == "OK") {

                // The skin is recorded as a hero of its own and also appended to the base hero's
                // skin list below, after which the base hero's power is recomputed.
                Singleton<MainPlayer>.Instance.Heros.AddHero(new Hero(_heroID, 1, 1, 1));
                Shader unlitShader = Shader.Find("Unlit/Transparent Colored");
                // Only the icon created by SetSkinType gets the unlit shader; this depends on
                // _hero_Icon having been made by the prefab load.
                UITexture ut = _hero_Icon.GetComponent<UITexture>();
                if(ut != null) {
                    ut.shader = unlitShader;
                }
                _buySkin();
                _hadskin = true;
                // 将皮肤ID添加到武将的皮肤数组里，并更新战力
                Hero _tmphero = Singleton<MainPlayer>.Instance.Heros.GetHero(_orheroID);
                _tmphero.m_iSkinState.Add(_heroID);
                _tmphero.RefreshPower();
                Singleton<MainPlayer>.Instance.QuestAddRecord((int)QuestType.LevelUp, _hero.m_iHeroID, _hero.Power);
                Singleton<MainPlayer>.Instance.questrecord.CheckHeroPower(_hero.Power);
                Singleton<MainPlayer>.Instance.questrecord.CloseSkinQuest(_questID);
                buyState = false;
                // A free claim deducts, on the client, what the quest's UseItem targets asked for,
                // for example param 4 with value 50 takes 50 arena coins.
                if(cost == 0) {
                    foreach(Quest quest_just in Singleton<MainPlayer>.Instance.questrecord.GetQuestLists()) {
                        if(quest_just.m_QuestData.m_iRewardID == _heroID) {//通过武将ID找到任务ID
                            for(int j = 0; j < quest_just.m_QuestData.m_Target.Count; j++) {

                                QuestData.Condition qc = quest_just.m_QuestData.m_Target[j];

                                if(qc.m_iType == Convert.ToInt32(QuestType.UseItem)) {
                                    UseCurrency(qc.m_iParam, qc.m_iValue);
                                }

                            }

                            break;
                        }
                    }
                }
               
                Singleton<MainPlayer>.Instance.ChangeGem(0, cost);

                // The slot switches to the owned, selected look in place, without a new SettingUI.
                _canBuy_UI.gameObject.SetActiveSafe(false);
                _canBuy_Text.gameObject.SetActiveSafe(false);
                _limitBuy_Text.gameObject.SetActiveSafe(true);
                _limitBuy_Text.text = "[00c8ff]" + Localization.Get("UI190003") + "[-]";//已拥有
                now_Object.SetActiveSafe(true);
                _red_Point.SetActiveSafe(false);
                _lock_UI.gameObject.SetActiveSafe(false);
                if(Singleton<MainPlayer>.Instance.fnUpdateUI != null) {
                    Singleton<MainPlayer>.Instance.fnUpdateUI();
                }
            } else {
                Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
            }
        });
    }

    void Buy_Wings() {
        // Checked again here because the zero-cost path calls this method without the dialog's
        // check.
        if (Singleton<MainPlayer>.Instance.Gem < Convert.ToUInt32(_cost))
        {
            Singleton<CUIManager>.Instance.ShowNoGemDialog(() =>
            {
                _setResetCheck(false);
            });
            return;
        }

        Dictionary<string, object> dict = new Dictionary<string, object>();//发请求
        // The wing purchase sends the wing ID under "type" together with the owning hero's ID.
        dict["type"] = _wingID;
        dict["HeroID"] = _heroID;
        dict["time"] = GLib.GUtTime.DataTimeToUnixTime(DateTime.Now);
        CUIWebService.RequestWithConnectUI("hero/buyherowings", MiniJSON.Json.Serialize(dict), true, true, result => {
            Dictionary<string, object> dictResult = result.jsonValue.GetMap();
            // "OK" and "Already" both make sure the wing is in the hero's list exactly once and
            // refresh power. Only "OK" runs the owner's buy callback.
            if(Convert.ToString(dictResult["State"]) == "OK") {
                Hero tmphero = Singleton<MainPlayer>.Instance.GetHeroByID(_heroID);
                if(!tmphero.m_iWing.Contains(_wingID)) {
                    tmphero.m_iWing.Add(_wingID);
                }
                tmphero.RefreshPower();
                _canBuy_UI.gameObject.SetActiveSafe(false);
                _canBuy_Text.gameObject.SetActiveSafe(false);
                _limitBuy_Text.gameObject.SetActiveSafe(true);
                _limitBuy_Text.text = "[00c8ff]" + Localization.Get("UI190003") + "[-]";//已拥有
                now_Object.SetActiveSafe(true);
                _red_Point.SetActiveSafe(false);

                Singleton<MainPlayer>.Instance.QuestAddRecord((int)QuestType.LevelUp, tmphero.m_iHeroID, tmphero.Power);
                Singleton<MainPlayer>.Instance.questrecord.CheckHeroPower(tmphero.Power);
                Singleton<MainPlayer>.Instance.ChangeGem(0, Convert.ToUInt32(_cost));
                _buySkin();
                _lock_UI.SetActiveSafe(false);
                if(Singleton<MainPlayer>.Instance.fnUpdateUI != null) {
                    Singleton<MainPlayer>.Instance.fnUpdateUI();
                }
            }
            else if (Convert.ToString(dictResult["State"]) == "Already")
            {
                Hero tmphero = Singleton<MainPlayer>.Instance.GetHeroByID(_heroID);
                if (!tmphero.m_iWing.Contains(_wingID))
                {
                    tmphero.m_iWing.Add(_wingID);
                }
                tmphero.RefreshPower();
                Singleton<MainPlayer>.Instance.ChangeGem(0, Convert.ToUInt32(_cost));
                _canBuy_UI.gameObject.SetActiveSafe(false);
                _canBuy_Text.gameObject.SetActiveSafe(false);
                _limitBuy_Text.gameObject.SetActiveSafe(true);
                _limitBuy_Text.text = "[00c8ff]" + Localization.Get("UI190003") + "[-]";//已拥有
                now_Object.SetActiveSafe(true);
                _red_Point.SetActiveSafe(false);
                _lock_UI.SetActiveSafe(false);
                Singleton<MainPlayer>.Instance.QuestAddRecord((int)QuestType.LevelUp, tmphero.m_iHeroID, tmphero.Power);
                Singleton<MainPlayer>.Instance.questrecord.CheckHeroPower(tmphero.Power);
            }
            else if (Convert.ToString(dictResult["State"]) == "No Gem")
            {
                Singleton<CUIManager>.Instance.ShowNoGemDialog(() =>
                {
                    _setResetCheck(false);
                });
            }
            else {
                Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
            }
        });
    }

    /// <summary>
    /// Subtracts a quest's item cost from the matching currency field. Item 2 changes nothing, and
    /// any unlisted ID is removed from the inventory instead. Convert.ToUInt32 throws
    /// OverflowException on a negative count.
    /// </summary>
    void UseCurrency(int itemID, int count) {
        switch(itemID) {
            case 1: Singleton<MainPlayer>.Instance.Coin -= Convert.ToUInt32(count); break;
            case 2:
                break;
            case 4: Singleton<MainPlayer>.Instance.ArenaCoin -= Convert.ToUInt32(count); break;
            case 5:
                Singleton<MainPlayer>.Instance.ExpeditionCoin -= Convert.ToUInt32(count);
                break;
            case 6:
                Singleton<MainPlayer>.Instance.GuildCoin -= Convert.ToUInt32(count);
                break;
            case 8:
                Singleton<MainPlayer>.Instance.AramCoin -= Convert.ToUInt32(count);
                break;
            case 9: Singleton<MainPlayer>.Instance.BlackCoin -= Convert.ToUInt32(count); break;
            case 10: Singleton<MainPlayer>.Instance.GachaCoin -= Convert.ToUInt32(count); break;
            default:
                Singleton<MainPlayer>.Instance.DeleteItem(itemID, count, true);
                break;
        }
    }
}
