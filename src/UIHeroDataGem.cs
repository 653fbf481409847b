/*
 * Runs a hero's gem panel. It fills one UIEquipment per slot from the hero's equipment item IDs,
 * and clicking a slot opens a UIHeroEquip window; confirming there sends an equip request, then
 * plays a slot animation and refreshes the parent UIHeroData. RefreshRankUpButton decides what the
 * shared button does. It offers rank-up when every equipment entry is equipped and the equipment
 * table has a row for the next rank. Otherwise it builds a quick-equip plan that uses spare gems
 * or combines new ones within the player's coin. RankUpButtonOnClick acts on whatever the last
 * refresh chose, so the refresh must follow any hero or inventory change. MainUI.Connecting is a
 * busy flag shared with the parent: it stays set while a request is pending and makes the rank-up
 * button ignore clicks. In demo mode neither action is offered.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class UIHeroDataGem : MonoBehaviour
{
    /// <summary>
    /// Slot containers. Init takes the UIEquipment under each one, so Equipments[i],
    /// LoadEquipments[i] and the hero's item ID i all refer to the same slot.
    /// </summary>
    public UILoadCommon[] LoadEquipments;

    private List<UIEquipment> Equipments = new List<UIEquipment>();

    public UnityEngine.GameObject EquipRankUpSFX;
    public UnityEngine.GameObject[] EquipRankUpSFXParent;
    /// <summary>
    /// Effect objects spawned by a rank-up. DestroySFXObject destroys them but never empties the
    /// list.
    /// </summary>
    private List<GameObject> DestroySFXList = new List<GameObject>();

    [HideInInspector]
    public UIButton RankUpButton;

    public UILabel RankUpButtonLabel;
    public UnityEngine.GameObject RankUpButtonSFX;
    public UILabel EquipATK;
    public UILabel EquipDEF;
    public UILabel EquipHEAL;
    public UnityEngine.GameObject EquipBackgroundIcon;
    public UnityEngine.GameObject EquipBackgroundCenter;
    /// <summary>
    /// Indexed by slot. RefreshRankUpButton reads entry i for every hero equipment entry, so this
    /// array needs at least as many elements as m_listEquipment.
    /// </summary>
    public UnityEngine.GameObject[] EquipBackgroundCircle;
    /// <summary>
    /// Children are named by two slot indexes joined together, e.g. "02" links slots 0 and 2. A
    /// link is shown only when both of its slots are equipped.
    /// </summary>
    public UnityEngine.GameObject EquipBackgroundLineParent;

    NewGuideButton RankUpNewGuideButton;
    UIHeroData MainUI;
    Hero m_Hero;

    bool m_bDemo;
    /// <summary>
    /// Set by RefreshRankUpButton. It is true only when the next rank exists, every equipment entry
    /// is equipped, and the panel is not in demo mode.
    /// </summary>
    bool CanRankUp = false;
    bool CanQuickEquip { get { return QuickEquipDict.Count > 0; } }
    /// <summary>
    /// Coin total of all combines in the current plan. Each new combine is accepted only if the
    /// player's coin covers this total plus its own cost.
    /// </summary>
    int QuickCombineCost = 0;

    /// <summary>
    /// Quick-equip plan mapping slot index to the item ID placed there. RefreshRankUpButton fills
    /// it and the quick-equip click sends it.
    /// </summary>
    Dictionary<int, int> QuickEquipDict = new Dictionary<int, int>();
    /// <summary>
    /// Items to combine for the plan, keyed by item ID string, with the count to make. The click
    /// sends this as itemlist and replays it locally on success.
    /// </summary>
    Dictionary<string, int> NeedCombineItemDict = new Dictionary<string, int>();

    /// <summary>
    /// Must run before the refresh methods, because it sets the hero and demo flag they read and
    /// builds Equipments. Each call adds another click handler to RankUpButton.
    /// </summary>
    public void Init(UIHeroData main, Hero hero, bool demo)
    {
        MainUI = main;
        m_Hero = hero;
        m_bDemo = demo;

        Equipments.Clear();
        for (int i = 0; i < LoadEquipments.Length; ++i)
        {
            Equipments.Add(LoadEquipments[i].GetComponentInChildren<UIEquipment>());
        }

        // The guide handle is created before RefreshRankUpButton so that the refresh can enable or
        // disable it.
        RankUpNewGuideButton = NewGuideButton.AddNewGuideButton(RankUpButton.gameObject, GuideTipsTable.Type.Button.ToString(), "UIHeroData", "RankUp", GetComponent<UIPanel>());

        RefreshRankUpButton();

        RankUpButton.onClick.Add(new EventDelegate(RankUpButtonOnClick));
    }

    public void RefreshPower(int atk, int def, int heal)
    {
        EquipATK.text = atk.ToString();
        EquipDEF.text = def.ToString();
        EquipHEAL.text = heal.ToString();
    }

    /// <summary>
    /// Rebinds every slot to the given hero. Each slot shows a single unit of the item ID the
    /// hero's equipment data holds for that index.
    /// </summary>
    public void RefreshGem(Hero hero)
    {
        m_Hero = hero;

        for (int i = 0; i < Equipments.Count; ++i)
        {
            var type = Singleton<MainPlayer>.Instance.GetHeroEquipmentType(hero, i, m_bDemo);
            var ItemId = hero.m_HeroEquipment.m_iItemID[i];
            Item item = new Item(ItemId, 1);
            SetEquipment(i, item, hero, type);
        }


    }

    /// <summary>
    /// Binds one slot and its click chain: open the window, send the request on confirm, then
    /// animate and refresh. oldPower is read before the request so ShowHeroForce can show the
    /// change. target is read at confirm time, so the guide advances only if this button was its
    /// current target.
    /// </summary>
    void SetEquipment(int index, Item item, Hero h, UIEquipment.EType type)
    {
        UIHeroEquip uiEquip = null;
        NewGuideButton EquipButton = null;
        bool target = false;
        var equipment = Equipments[index];
        equipment.SetEquipment(item, h.m_iLevel, new EventDelegate(delegate ()
        {
            // EquipButton is passed by ref so the captured local receives the window's guide
            // button. If the window cannot be created the callback is never handed to it, so the
            // confirm path never runs.
            uiEquip = ShowUIHeroEquip(h.m_iHeroID, index, item, ref EquipButton, delegate ()
            {
                int oldPower = h.Power;
                target = EquipButton.IsTarget();
                EquipItem(uiEquip, h.m_iHeroID, index, delegate ()
                {
                    ShowEquipmentAnimation(index, delegate ()
                    {
                        if (target) Singleton<NewGuide>.Instance.NextStep();
                    });
                    Singleton<CUIManager>.Instance.ShowHeroForce(oldPower, h.m_iHeroID);
                    Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_HeroData_EquipGem");
                    MainUI.Refresh();
                });
            });
        }));
        equipment.ShowExtendStatus();
        equipment.SetType(type);

        // Registers one guide handle per slot, named by the hero ID and the slot index.
        NewGuideButton.AddNewGuideButton(equipment.gameObject, "GemSlot", m_Hero.m_iHeroID.ToString(), index.ToString(), GetComponent<UIPanel>(), true);
    }

    /// <summary>
    /// Calls onFinished only after both the server has replied (equip) and the window has been
    /// destroyed (destroy), in either order. With no window, the destroy half counts as done at
    /// once. Connecting stays true until then.
    /// </summary>
    void EquipItem(UIHeroEquip ui, int id, int index, System.Action onFinished)
    {
        bool connect = true, equip = false, destroy = false;
        string connectLabel = "hero/equipitem";
        MainUI.Connecting = true;
        System.Action onEnd = delegate ()
        {
            if (equip && destroy)
            {
                MainUI.Connecting = false;
                if (onFinished != null)
                {
                    onFinished();
                }
            }
        };
        SendEquipItem(connectLabel, id, index, delegate ()
        {
            connect = false;
            Singleton<CUIManager>.Instance.CloseConnect(connectLabel);
            equip = true;
            onEnd();
        }, delegate ()
        {
            // Clearing connect means closing the window after a timeout shows no connecting
            // indicator; SendEquipItem shows the reconnect prompt instead.
            connect = false;
        });
        if (ui == null)
        {
            destroy = true;
            onEnd();
            return;
        }
        // If the window closes while the request is still pending, a connecting indicator under
        // the same label is shown; the success handler closes it.
        ui.onDestroy.Add(delegate ()
        {
            if (connect)
            {
                Singleton<CUIManager>.Instance.UIConnect(connectLabel, 0, null);
            }
            destroy = true;
            onEnd();
        });
    }

    /// <summary>
    /// The success callback runs onFinished for any reply, whatever the bool result. On timeout it
    /// closes the indicator and offers a reconnect that resends the same request with the same
    /// callbacks, so the request can repeat any number of times.
    /// </summary>
    void SendEquipItem(string connectLabel, int heroID, int index, System.Action onFinished, System.Action onTimeOut)
    {
        Singleton<MainPlayer>.Instance.EquipItem(heroID, index, new System.Action<bool>(delegate (bool result)
            {
                if (onFinished != null)
                {
                    onFinished();
                }
            }), new System.Action(delegate ()
            {
                if (onTimeOut != null)
                {
                    onTimeOut();
                }
                Singleton<CUIManager>.Instance.CloseConnect(connectLabel);
                Singleton<CUIManager>.Instance.UIReconnect(delegate ()
                {
                    SendEquipItem(connectLabel, heroID, index, onFinished, onTimeOut);
                });
            }));
    }

    /// <summary>
    /// Returns null when the prefab or its UIHeroEquip component is missing. Closing the window
    /// refreshes the button and every slot, so the plan and icons follow any change made inside it.
    /// The demo flag is passed as 1 or 0.
    /// </summary>
    UIHeroEquip ShowUIHeroEquip(int id, int index, Item item, ref NewGuideButton button, System.Action onFinished)
    {
        GameObject go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroEquip");
        if (go != null)
        {
            UIHeroEquip ui = go.GetComponent<UIHeroEquip>();
            if (ui != null)
            {
                ui.Init(id, m_bDemo ? 1 : 0, index, item, onFinished);
                ui.onClose.Add(RefreshRankUpButton);
                ui.onClose.Add(delegate ()
                {
                    RefreshGem(m_Hero);
                });
                button = ui.m_MainNewGuideButton;
                return ui;
            }
        }
        return null;
    }

    /// <summary>
    /// Plays the equip effect for one slot. The gem's Item_Rank picks the effect color: ranks 1 to
    /// 5 map to white, green, blue, purple and gold, and any other rank uses gold.
    /// </summary>
    void ShowEquipmentAnimation(int index, System.Action onFinished = null)
    {
        int Rank = CommonData.Instance.mItemTable.GetValue<int>(m_Hero.m_HeroEquipment.m_iItemID[index], "Item_Rank");
        string str = "gold";
        if (Rank == 1)
        {
            str = "white";
        }
        else if (Rank == 2)
        {
            str = "green";
        }
        else if (Rank == 3)
        {
            str = "blue";
        }
        else if (Rank == 4)
        {
            str = "purple";
        }
        else if (Rank == 5)
        {
            str = "gold";
        }
        GameObject go = NGUITools.AddChild(LoadEquipments[index].gameObject, Resources.Load("UILocal/SFX/sfx_lobby_eq_" + str + "_small") as GameObject);
        if (go != null)
        {
            ParticleCollector pc = go.GetComponent<ParticleCollector>();
            if (pc != null) pc.SetParticleSprite(Equipments[index].Frame);
            // The effect object removes itself one second after it is spawned.
            Destroy(go, 1.0f);
        }

        // onFinished is attached to the slot's TweenScale. If the slot has no TweenScale,
        // onFinished never runs.
        TweenScale tk = LoadEquipments[index].GetComponent<TweenScale>();
        if (tk != null)
        {
            tk.ResetToBeginning();
            // Clearing first stops callbacks from an earlier play from firing again.
            tk.onFinished.Clear();
            if (onFinished != null)
                tk.AddOnFinished(new EventDelegate(delegate ()
                {
                    onFinished();
                }));
            tk.PlayForward();
        }

    }

    /// <summary>
    /// Rebuilds the button state from scratch by walking the hero's equipment entries in order. An
    /// equipped slot lights its circle and links. An unequipped slot clears CanRankUp; if the
    /// hero's level reaches the gem's Item_ItemLevel, the slot joins the quick-equip plan when a
    /// gem is spare or can be combined within the remaining coin.
    /// </summary>
    public void RefreshRankUpButton()
    {
        CanRankUp = CommonData.Instance.mHeroEquipmentTable.HasKey(m_Hero.m_iHeroID, m_Hero.m_iRank + 1);

        QuickCombineCost = 0;
        QuickEquipDict.Clear();
        NeedCombineItemDict.Clear();
        Dictionary<string, int> NeedCombineDict = new Dictionary<string, int>();

        //显示已装备的宝石  EquipBackgroundCircle  EquipBackgroundLine
        if (EquipBackgroundLineParent != null)
        {
            // All links start hidden; only links from an equipped slot are switched back on below.
            foreach (Transform child in EquipBackgroundLineParent.transform)
            {
                child.gameObject.SetActiveSafe(false);
            }
        }
        for (int i = 0; i < m_Hero.m_listEquipment.Count; ++i)
        {
            if (i < m_Hero.m_listEquipment.Count)
            {
                if (m_Hero.m_listEquipment[i].m_bEquip)
                {
                    if (EquipBackgroundCircle[i] != null)
                    {
                        EquipBackgroundCircle[i].SetActiveSafe(true);
                    }
                    // Each link is handled from its lower-index slot, so the pair (i, j) is only
                    // looked up with i < j.
                    for (int j = i + 1; j < m_Hero.m_listEquipment.Count; ++j)
                    {
                        if (EquipBackgroundLineParent != null)
                        {
                            Transform EquipBackgroundLine = EquipBackgroundLineParent.transform.Find(i.ToString() + j.ToString());
                            if (EquipBackgroundLine != null)
                            {
                                if (j < m_Hero.m_listEquipment.Count && m_Hero.m_listEquipment[j].m_bEquip)
                                {
                                    EquipBackgroundLine.gameObject.SetActiveSafe(true);
                                }
                                else
                                {
                                    EquipBackgroundLine.gameObject.SetActiveSafe(false);
                                }
                            }
                        }
                    }
                }
                else
                {
                    int itemId = m_Hero.m_HeroEquipment.m_iItemID[i];
                    string str = itemId.ToString();
                    if (m_Hero.m_iLevel >= CommonData.Instance.mItemTable.GetValue<int>(itemId, "Item_ItemLevel"))
                    {
                        //未装备的宝石
                        Dictionary<string, int> ItemDic = new Dictionary<string, int>();

                        // Spare amount per item is the owned count, minus materials already
                        // claimed by planned combines, minus one for each earlier plan slot that
                        // takes this same gem. Example: with two of this gem owned and one earlier
                        // slot planned for it, 1 is spare, so this slot gets it too. A third such
                        // slot sees 0 and must combine.
                        foreach (Item item in Singleton<MainPlayer>.Instance.GetItemLists())
                        {
                            int amount = item.Amount;
                            if (NeedCombineDict.ContainsKey(item.ID))
                            {
                                amount -= NeedCombineDict[item.ID];
                            }
                            foreach(var i2 in QuickEquipDict.Values)
                            {
                                if (i2 == itemId && item.ID == str) amount -= 1;
                            }
                            if (amount > 0)
                            {
                                ItemDic.Add(item.ID, amount);
                            }
                        }

                        // A spare gem is reserved directly and costs no coin.
                        if (ItemDic.ContainsKey(str) && ItemDic[str] > 0)
                        {
                            QuickEquipDict.Add(i, itemId);
                        }
                        else
                        {
                            Dictionary<string, int> needItemDict = new Dictionary<string, int>();
                            int needCost = 0;
                            // Asks the player data whether one of this gem can be combined from
                            // the spare items in ItemDic, receiving the items to combine and the
                            // coin cost.
                            if (Singleton<MainPlayer>.Instance.IsItemCombineDictCost(str, 1, false, ref needItemDict, ref needCost, ref ItemDic))
                            {
                                // Accepted only if coin covers all earlier planned combines plus
                                // this one; otherwise the slot stays out of the plan. Example:
                                // with coin 500, 300 already planned and needCost 250, the total
                                // is 550 and the slot is skipped.
                                if (Singleton<MainPlayer>.Instance.Coin >= (uint)(QuickCombineCost + needCost))
                                {
                                    QuickCombineCost += needCost;

                                    // Merges this combine into the running totals and records each
                                    // combined item's materials in NeedCombineDict, so later slots
                                    // do not count those materials as spare.
                                    foreach (KeyValuePair<string, int> ItemObjCollage in needItemDict)
                                    {
                                        if (NeedCombineItemDict.ContainsKey(ItemObjCollage.Key))
                                        {
                                            NeedCombineItemDict[ItemObjCollage.Key] += ItemObjCollage.Value;
                                        }
                                        else
                                        {
                                            NeedCombineItemDict.Add(ItemObjCollage.Key, ItemObjCollage.Value);
                                        }

                                        var tec = new Item(ItemObjCollage.Key, ItemObjCollage.Value);
                                        foreach (var kv in tec.CombineMaterial)
                                        {
                                            var key = kv.Key.ToString();
                                            if (NeedCombineDict.ContainsKey(key))
                                            {
                                                NeedCombineDict[key] += kv.Value;
                                            }
                                            else
                                            {
                                                NeedCombineDict.Add(key, kv.Value);
                                            }
                                        }
                                    }
                                    QuickEquipDict.Add(i, itemId);
                                }
                            }
                        }
                    }

                    // Runs for every unequipped slot, whether or not it joined the plan.
                    if (EquipBackgroundCircle[i] != null) EquipBackgroundCircle[i].SetActiveSafe(false);
                    CanRankUp = false;
                }
            }
        }

        // These center graphics show rank-up readiness as it stands before the demo override
        // below.
        if (EquipBackgroundIcon != null) EquipBackgroundIcon.SetActiveSafe(CanRankUp);
        if (EquipBackgroundCenter != null) EquipBackgroundCenter.SetActiveSafe(CanRankUp);

        // Demo mode offers neither action; the icons above have already been set.
        if (m_bDemo)
        {
            CanRankUp = false;
            QuickEquipDict.Clear();
            NeedCombineItemDict.Clear();
        }

        RankUpButtonSFX.SetActiveSafe(CanRankUp);
        if (RankUpNewGuideButton != null)
        {
            // The guide handle is enabled when either action is available.
            RankUpNewGuideButton.EnableButton(CanRankUp || CanQuickEquip);
        }
        RankUpButton.GetComponent<TweenScale>().enabled = CanRankUp;

        // Rank-up takes precedence over quick equip. Both use the highlighted sprite, and only the
        // label key tells them apart.
        if (CanRankUp)
        {
            RankUpButton.normalSprite = "ID_button_p07a_1";
            RankUpButtonLabel.text = Localization.Get("UI80003");
        }
        else if (CanQuickEquip)
        {
            RankUpButton.normalSprite = "ID_button_p07a_1";
            RankUpButtonLabel.text = Localization.Get("UI80086");
        }
        else
        {
            RankUpButton.normalSprite = "ID_button_p07a";
            RankUpButtonLabel.text = Localization.Get("UI80003");
        }
    }

    /// <summary>
    /// Acts on the state from the last RefreshRankUpButton. The guide button is disabled before the
    /// busy check, so even an ignored click turns it off.
    /// </summary>
    void RankUpButtonOnClick()
    {
        if (RankUpNewGuideButton != null)
        {
            RankUpNewGuideButton.EnableButton(false);
        }
        if (MainUI.Connecting) return;
        if (CanRankUp)
        {
            MainUI.Connecting = true;
            RankUpButtonSFX.SetActiveSafe(false);

            // Outside the guide, all guide input is locked for the rank-up sequence and unlocked
            // when the result window opens.
            if (!Singleton<NewGuide>.Instance.IsNewGuide())
            {
                Singleton<NewGuide>.Instance.LockAll();
            }
            //宝石的随机动态
            for (int i = 0; i < EquipRankUpSFXParent.Length; ++i)
            {
                // The third character of the slot's item ID picks the star effect color, and
                // characters outside 1 to 7 keep white. The ID string needs at least three
                // characters or Substring throws. EquipRankUpSFXParent must not have more entries
                // than there are item IDs.
                string id = m_Hero.m_HeroEquipment.m_iItemID[i].ToString();
                string str = "white";
                switch (id.Substring(2, 1)) {
                    case "1":
                        str = "red";
                        break;
                    case "2":
                        str = "green";
                        break;
                    case "3":
                        str = "blue";
                        break;
                    case "4":
                        str = "yellow";
                        break;
                    case "5":
                        str = "purple";
                        break;
                    case "6":
                        str = "gr_yellow";
                        break;
                    case "7":
                        str = "white";
                        break;
                }
                DestroySFXList.Add(NGUITools.AddChild(EquipRankUpSFXParent[i], Resources.Load("UILocal/SFX/sfx_UI_star" + str) as GameObject));
            }

            {
                // The full-panel effect uses the color of the rank being reached and is tinted to
                // the hero card frame.
                GameObject go = NGUITools.AddChild(gameObject, Resources.Load("UILocal/SFX/sfx_hero_rankup_" + CommonData.Instance.GetHeroRankColorString(m_Hero.m_iRank + 1)) as GameObject);
                if (go != null)
                {
                    ParticleCollector pc = go.GetComponent<ParticleCollector>();
                    if (pc != null) pc.SetParticleSprite(MainUI.HeroCardUI.HeroCardFrame);
                    DestroySFXList.Add(go);
                }
            }

            EquipRankUpSFX.SetActiveSafe(true);

            bool playingAnimation = true;
            // Built before the request and passed to the result window as the before state, with
            // its power computed now.
            Hero old = new Hero(m_Hero);
            old.RefreshPower();
            // Called from both the server reply and the animation end. It proceeds only when both
            // have finished, so whichever comes second opens the window. It then reloads the hero
            // from the player data, since the rank has changed.
            System.Action ShowRankUpWindow = delegate ()
            {
                if (!playingAnimation && !MainUI.Connecting)
                {
                    EquipRankUpSFX.SetActiveSafe(false);

                    if (!Singleton<NewGuide>.Instance.IsNewGuide())
                    {
                        Singleton<NewGuide>.Instance.UnlockAll();
                    }
                    RankUpNewGuideButton.Skip();
                    UIHeroRankUp wd = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroRankUp", true, false).GetComponent<UIHeroRankUp>();
                    m_Hero = Singleton<MainPlayer>.Instance.GetHeroByID(m_Hero.m_iHeroID);
                    m_Hero.RefreshPower();
                    wd.Init(old, m_Hero);
                    DestroySFXObject();
                    MainUI.Refresh();
                }
            };
            Singleton<MainPlayer>.Instance.Heros.HeroRankUp(m_Hero.m_iHeroID, m_Hero.m_iRank + 1, delegate ()
            {
                MainUI.Connecting = false;
                ShowRankUpWindow();
            });

            // The animation is rewound and stopped so that every rank-up plays it from the start.
            Animation ani = MainUI.GetComponent<Animation>();
            ani.enabled = true;
            ani["UI_hero_rankup"].time = 0f;
            ani.Stop("UI_hero_rankup");
            StartCoroutine(ani.PlayWithOptions("UI_hero_rankup", delegate ()
            {
                playingAnimation = false;
                ShowRankUpWindow();
            }));
        }
        else if (CanQuickEquip)
        {
            //点击一键合成
            MainUI.Connecting = true;
            RankUpButtonSFX.SetActiveSafe(false);

            // The request body holds the hero id, Indexs as a JSON list of slot indexes, itemlist
            // as a JSON list of one-entry maps from item ID to count, and newguide set to 1 only
            // during guide type 401.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("id", m_Hero.m_iHeroID.ToString());

            List<int> l = new List<int>();
            foreach (int heroIndex in QuickEquipDict.Keys)
            {
                l.Add(heroIndex);
            }
            dic.Add("Indexs", Json.Serialize(l));

            List<Dictionary<string, int>> ItemLists = new List<Dictionary<string, int>>(NeedCombineItemDict.Count);
            foreach (KeyValuePair<string, int> kv in NeedCombineItemDict)
            {
                Dictionary<string, int> dicitem = new Dictionary<string, int>();

                dicitem.Add(kv.Key, kv.Value);

                ItemLists.Add(dicitem);
            }
            dic.Add("itemlist", Json.Serialize(ItemLists));
            bool newguide = Singleton<NewGuide>.Instance.IsCurNewGuideType(401);
            if(newguide)
                dic.Add("newguide", "1");
            int oldPower = m_Hero.Power;
            CUIWebService.RequestWithConnectUI("hero/quickcombineequip", Json.Serialize(dic), true, true,
            delegate (WebService.CWebServiceResult result)
            {
                MainUI.Connecting = false;
                Dictionary<string, System.Object> dict = result.jsonValue.GetMap();
                // When the reply has a coin value, it replaces the local one and the player UI is
                // updated.
                if (dict.ContainsKey("coin")) { Singleton<MainPlayer>.Instance.Coin = System.Convert.ToUInt32(dict["coin"]); if (null != Singleton<MainPlayer>.Instance.fnUpdateUI) Singleton<MainPlayer>.Instance.fnUpdateUI(); }
                foreach (KeyValuePair<string, int> kv in NeedCombineItemDict)
                {
                    //合成
                    Item item = new Item(kv.Key, 1);
                    // Replays each planned combine locally by removing count times each material
                    // amount and adding the combined items. Example: combining 2 of an item whose
                    // material list holds 3 of one material removes 6 of that material and adds 2.
                    foreach(var mk in item.CombineMaterial)
                    {
                        Singleton<MainPlayer>.Instance.DeleteItem(mk.Key, mk.Value * kv.Value, true);
                    }
                    Singleton<MainPlayer>.Instance.AddItem(kv.Key, kv.Value, true);
                }
                foreach (KeyValuePair<int, int> kv in QuickEquipDict)
                {
                    // Each planned slot is marked equipped, and one of its gem is removed from the
                    // inventory.
                    Singleton<MainPlayer>.Instance.GetHeroByID(m_Hero.m_iHeroID).m_listEquipment[kv.Key].m_bEquip = true;
                    Singleton<MainPlayer>.Instance.DeleteItem(kv.Value, 1, true);
                    //播放发光
                    ShowEquipmentAnimation(kv.Key, delegate ()
                    {
                        RankUpNewGuideButton.Skip();
                    });
                }
                // During that guide step, for hero 10101 at rank 1, every slot up to
                // EQUIPMENT_COUNT is marked equipped, not only the planned ones.
                if (newguide && m_Hero.m_iHeroID == 10101 && m_Hero.m_iRank == 1)
                {
                    for (int i = 0; i < HeroEquipment.EQUIPMENT_COUNT; ++i)
                    {
                        Singleton<MainPlayer>.Instance.GetHeroByID(m_Hero.m_iHeroID).m_listEquipment[i].m_bEquip = true;
                    }
                }
                Singleton<CUIManager>.Instance.UpdateHint(UpdateHintType.eHeroAttr);
                Singleton<CUIManager>.Instance.ShowHeroForce(oldPower, m_Hero.m_iHeroID);
                Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_HeroData_EquipGem");
                MainUI.Refresh();
            },
            delegate (int error_id)
            {
                // On error only the busy flag is cleared; the plan and the local inventory stay
                // unchanged.
                MainUI.Connecting = false;
            });


        }

    }

    /// <summary>
    /// Destroys each listed effect that still exists; Unity's null check skips objects already
    /// destroyed. The list itself is not cleared.
    /// </summary>
    public void DestroySFXObject()
    {
        for (int i = 0; i < DestroySFXList.Count; ++i)
        {
            if (DestroySFXList[i] != null)
                Destroy(DestroySFXList[i]);
        }
    }
}
