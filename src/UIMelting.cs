/*
 * Drives the melting window: it fills a fixed set of slots with the player's meltable items, one
 * slot per unit, and sends them to the server for melting currency. RefreshIcon filters the
 * inventory by the colour flags, sorts it and lays units into slots, and each slot's ItemID is
 * what the confirm button reads back. Confirm counts units per ID, then runs the request and a
 * three-second effect side by side. OnEnd does the cleanup only after both finish: it removes the
 * melted items, shows any reward and animates the currency counter. The filter dialog and the
 * per-slot picker window both write back into the slots.
 */
using ASUI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIMelting : CUIWindow {
    /// <summary>
    /// Filtered, sorted candidates from the last RefreshIcon; each entry fills as many slots as its
    /// Amount, and the same list is handed to the picker window.
    /// </summary>
    private List<Item> m_EquipList = new List<Item>();
    /// <summary>
    /// Colour filter flags for ranks 1 to 4; they are saved to PlayerPrefs and their current values
    /// serve as defaults when nothing is saved yet.
    /// </summary>
    private bool m_bWhite = true;
    private bool m_bGreen;
    private bool m_bBlue;
    private bool m_bPurple;

    private int m_iSelectLevel = 5;
    /// <summary>
    /// Item ID to number of units, rebuilt on each confirm; it is serialized into the request and
    /// used to delete the melted units after success.
    /// </summary>
    private Dictionary<string, int> m_SelectItems = new Dictionary<string, int>();
    /// <summary>
    /// Server reply map; reset to null before each request, so OnEnd treats a non-null value as a
    /// successful reply.
    /// </summary>
    private Dictionary<string, object> m_MeltingResultDict;

    public UIButton m_FilterButton;
    public UIButton m_ShopButton;
    public UIButton m_ConfirmButton;
    public UILoadCommon[] m_IconParents;
    /// <summary>
    /// One slot per entry of m_IconParents, in the same order; a slot's ItemID is empty when it
    /// holds nothing.
    /// </summary>
    private List<ItemSlot> m_Icons;

    public UILoadCommon m_TargetParent;
    private ItemSlot m_TargetIcon;

    public UINumberAnimation m_MoneyAnimation;


    public override void Initialize()
    {
        // Reserve Icon list
        m_Icons = new List<ItemSlot>(m_IconParents.Length);
        foreach (UILoadCommon IconParent in m_IconParents) {
            m_Icons.Add(IconParent.GetComponentInChildren<ItemSlot>());
        }
        // Set Melt icon
        m_TargetIcon = m_TargetParent.GetComponentInChildren<ItemSlot>();
        // The target icon always shows the melting currency; its amount text is cleared and its
        // parent stays hidden.
        m_TargetIcon.SetItem(new Item(MainPlayer.MoneyTypetoTable(MainPlayer.EMoney.eMelting), 1), false, ItemSlotType.None, true);
        m_TargetIcon.ItemAmount.text = string.Empty;
        m_TargetParent.gameObject.SetActiveSafe(false);

        // Default Setting
        m_bWhite    = PlayerPrefs.GetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "MeltingWhite", m_bWhite ? 1 : 0) == 1;
        m_bGreen    = PlayerPrefs.GetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "MeltingGreen", m_bGreen ? 1 : 0) == 1;
        m_bBlue     = PlayerPrefs.GetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "MeltingBlue", m_bBlue ? 1 : 0) == 1;
        m_bPurple   = PlayerPrefs.GetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "MeltingPurple", m_bPurple ? 1 : 0) == 1;

        m_iSelectLevel = PlayerPrefs.GetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "MeltingLevel", m_iSelectLevel);

        RefreshIcon();

        // A zero duration makes Play write the current balance at once instead of counting up.
        m_MoneyAnimation.Play(0, (int)Singleton<MainPlayer>.Instance.MeltingMoney, 0, null);

        // Set Filter button
        m_FilterButton.onClick.Add(new EventDelegate(() => {
            // The fast-sell filter dialog is reused here; it opens preset with the current colour
            // flags and -1 as the level.
            UIItemOnFastSell OnSell = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnFastSell").GetComponent<UIItemOnFastSell>();
            OnSell.SetSetting(m_bWhite, m_bGreen, m_bBlue, m_bPurple, -1);
            OnSell.SetSelectLabel();

            // The colour arrives as bit flags, so each rank flag is on when its bit is set; for
            // example, white|blue turns on m_bWhite and m_bBlue only.
            OnSell.m_fnConfirm = (UIItemOnFastSell.ItemColor color, int baseselllevel) => {
                m_bWhite    = (color & UIItemOnFastSell.ItemColor.white) == UIItemOnFastSell.ItemColor.white;
                m_bGreen    = (color & UIItemOnFastSell.ItemColor.green) == UIItemOnFastSell.ItemColor.green;
                m_bBlue     = (color & UIItemOnFastSell.ItemColor.blue) == UIItemOnFastSell.ItemColor.blue;
                m_bPurple   = (color & UIItemOnFastSell.ItemColor.purple) == UIItemOnFastSell.ItemColor.purple;

                m_iSelectLevel = baseselllevel;

                // Saved right away so the choice survives a restart, then the slots are rebuilt
                // with the new filter.
                PlayerPrefs.SetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "MeltingWhite", m_bWhite ? 1:0);
                PlayerPrefs.SetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "MeltingGreen", m_bGreen ? 1:0);
                PlayerPrefs.SetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "MeltingBlue", m_bBlue ? 1:0);
                PlayerPrefs.SetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "MeltingPurple", m_bPurple ? 1:0);

                PlayerPrefs.SetInt(Singleton<Main>.Instance.PlayerUniqueLabel + "MeltingLevel", m_iSelectLevel);
                PlayerPrefs.Save();

                RefreshIcon();
                OnSell.OnClose();
            };
        }));

        // Set Shop button
        m_ShopButton.onClick.Add(new EventDelegate(() => {
        }));

        // Set Confirm button
        m_ConfirmButton.onClick.Add(new EventDelegate(() => {
            // Connecting stays true from the request until OnEnd's cleanup, so repeated presses
            // cannot send a second melt.
            if (Connecting) {
                return;
            }
            m_SelectItems.Clear();
            // Every slot must hold an item; one empty slot shows the alert and cancels the whole
            // melt. Two slots holding the same ID become a single entry with a count of 2.
            for (int i = 0; i < m_Icons.Count; ++i) {
                if (!string.IsNullOrEmpty(m_Icons[i].ItemID)) {
                    if (!m_SelectItems.ContainsKey(m_Icons[i].ItemID)) {
                        m_SelectItems.Add(m_Icons[i].ItemID, 0);
                    }
                    ++(m_SelectItems[m_Icons[i].ItemID]);
                } else {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI43004"));
                    return;
                }
            }
            // With all slots filled this is empty only when the window has no slots.
            if (m_SelectItems.Count > 0) {
                CUIWebService.CheckConnect(() => {
                    Singleton<NewGuide>.Instance.LockAll();
                    Connecting = true;
                    m_MeltingResultDict = null;
                    // connect clears when the reply arrives and animate clears when the effect
                    // ends; OnEnd does its work only once both are false, whichever comes last.
                    bool connect    = true;
                    bool animate    = true;
                    string connectLabel = "item/meltingitem";
                    // The guide is unlocked and the connect indicator closed here, and by then the
                    // reply is known, so items are removed and the balance updated only after the
                    // effect has finished.
                    Action OnEnd = () => {
                        if (!connect && !animate) {
                            Singleton<NewGuide>.Instance.UnlockAll();
                            Connecting = false;
                            Singleton<CUIManager>.Instance.CloseConnect(connectLabel);
                            if (m_MeltingResultDict != null) {
                                Action action = () => {
                                    // Counts the label from the stored balance up to the new one
                                    // over one second, stopping the sound when the count ends,
                                    // then stores the new balance.
                                    uint newMeltingMoney = Convert.ToUInt32(m_MeltingResultDict["meltingMoney"]);
                                    AudioObject audio = Singleton<GameSoundManager>.Instance.PlaySoundUI("ui_Exp");
                                    m_MoneyAnimation.Play(
                                        (int)Singleton<MainPlayer>.Instance.MeltingMoney, 
                                        (int)newMeltingMoney, 
                                        1.0f, 
                                        () => { if (audio != null) { audio.Stop(); audio = null; } }
                                    );
                                    Singleton<MainPlayer>.Instance.MeltingMoney = newMeltingMoney;
                                };
                                // Melted units are removed locally with the same per-ID counts
                                // that were sent.
                                foreach (KeyValuePair<string, int> item in m_SelectItems) {
                                    Singleton<MainPlayer>.Instance.DeleteItem(item.Key, item.Value, true);
                                }
                                // The reward item is optional and its amount defaults to 1; with a
                                // reward the counter animation waits until the reward dialog calls
                                // back, otherwise it runs at once.
                                string itemID    = m_MeltingResultDict.ContainsKey("itemID") ? Convert.ToString(m_MeltingResultDict["itemID"]) : string.Empty;
                                int itemAmount  = m_MeltingResultDict.ContainsKey("amount") ? Convert.ToInt32(m_MeltingResultDict["amount"]) : 1;
                                if (itemID != string.Empty) {
                                    List<Item> itemList = new List<Item>(1);
                                    itemList.Add(new Item(itemID, itemAmount));
                                    Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, itemList, true, action);
                                } else {
                                    action();
                                }
                                // Runs after the deletions so the slots refill from what is left
                                // in the inventory.
                                RefreshIcon();
                            }

                            m_TargetParent.gameObject.SetActiveSafe(false);
                        }
                    };
                    
                    SendMeltingItem(() => {
                        connect = false;
                        OnEnd();
                    }, () => {
                        // On timeout the flag stays set, so OnEnd waits for a reply. The reconnect
                        // prompt in SendMeltingItem may resend with these same callbacks.
                        connect = true;
                    });

                    // If the effect ends before the reply, the connect indicator is shown under
                    // the same label that OnEnd later closes.
                    StartCoroutine(ShowSFX(() => {
                        animate = false;
                        if (connect) {
                            Singleton<CUIManager>.Instance.UIConnect(connectLabel, 0);
                        }
                        OnEnd();
                    }));
                    // The window animation is rewound and stopped before playing so each melt
                    // starts it from the beginning.
                    Animation ani   = gameObject.GetComponent<Animation>();
                    string aniName  = "UIMelting_motion";
                    ani[aniName].time   = 0.0f;
                    ani.Stop(aniName);
                    // For Restart Animation
                    ani.wrapMode        = WrapMode.Once;
                    StartCoroutine(ani.PlayWithOptions(aniName));
                });
            }
        }));
    }

    /// <summary>
    /// Sends the selected items and stores the reply map before calling onFinished. On the error
    /// path it calls onTimeOut, closes the connect indicator and shows a reconnect prompt that
    /// resends with the same callbacks.
    /// </summary>
    private void SendMeltingItem(Action onFinished, Action onTimeOut) {
        string url = "item/meltingitem";
        Dictionary<string, string> jsonContext = new Dictionary<string, string>();
        // The item map is serialized on its own and nested as a string value, so the body looks
        // like {"items":"{\"id\":2}"}.
        jsonContext.Add("items", MiniJSON.Json.Serialize(m_SelectItems));

        CUIWebService.RequestWithConnectUI(url, MiniJSON.Json.Serialize(jsonContext), 3.0f, ReconnectType.ReconnectWithUI, (result) => {
            m_MeltingResultDict = result.jsonValue.GetMap();
            if (onFinished != null) {
                onFinished();
            }
        }, null, () => {
            if (onTimeOut != null) {
                onTimeOut();
            }
            Singleton<CUIManager>.Instance.CloseConnect(url);
            Singleton<CUIManager>.Instance.UIReconnect(() => {
                SendMeltingItem(onFinished, onTimeOut);
            });
        });
    }

    /// <summary>
    /// Adds the melting effect under this window, waits three seconds, reports completion, then
    /// destroys the effect unless Unity has already destroyed it.
    /// </summary>
    private IEnumerator ShowSFX(Action onFinished) {
        GameObject sfx   = NGUITools.AddChild(gameObject, Resources.Load("UILocal/SFX/UIMeltingSFX", typeof(GameObject)) as GameObject);
        sfx.name         = "UIMeltingSFX";

        yield return new WaitForSeconds(3.0f);
        if (onFinished != null) {
            onFinished();
        }
        if (sfx != null) {
            UnityEngine.Object.Destroy(sfx);
        }
    }

    /// <summary>
    /// Keeps items with a non-zero melting value whose rank matches an enabled flag (1 white, 2
    /// green, 3 blue, 4 purple), sorts them and fills slots one unit at a time.
    /// </summary>
    private void RefreshIcon() {
        m_EquipList.Clear();

        foreach (Item item in Singleton<MainPlayer>.Instance.GetItemLists()) {
            if (item.MeltingMoney == 0) {
            } else if ((m_bWhite && (item.iRank == 1)) ||
                       (m_bGreen && (item.iRank == 2)) ||
                       (m_bBlue && (item.iRank == 3)) ||
                       (m_bPurple && (item.iRank == 4))) {
                m_EquipList.Add(item);
            }
        }
        // Ascending by rank, then UseLevel, then tableID, so the lowest-ranked, lowest-level items
        // take the first slots.
        m_EquipList.Sort((x, y) => {
            if (x.iRank == y.iRank) {
                if (x.UseLevel == y.UseLevel) {
                    return x.tableID - y.tableID;
                }
                return x.UseLevel - y.UseLevel;
            }
            return x.iRank - y.iRank;
        });
        // Each unit gets its own slot until the slots run out; with 5 slots, item A with 3 units
        // and item B with 4 give A, A, A, B, B.
        int index   = 0;
        for (int i = 0; i < m_EquipList.Count; ++i) {
            if (index >= m_IconParents.Length) {
                break;
            }
            for (int j = 0; j < m_EquipList[i].Amount; ++j) {
                SetEquipmentIcon(index, m_EquipList[i]);
                ++index;
                if (index >= m_IconParents.Length) {
                    break;
                }
            }
        }
        // Leftover slots are cleared so their ItemID is empty, which makes confirm refuse to melt.
        for (; index < m_IconParents.Length; ++index) {
            SetEquipmentIcon(index, null);
        }
    }

    /// <summary>
    /// Shows the item in a slot and rebinds its click to open the picker, or hides the slot for
    /// null; the slot's ItemID is set either way.
    /// </summary>
    private void SetEquipmentIcon(int index, Item item) {
        string itemID    = string.Empty;
        int itemLevel    = 0;
        if (item != null) {
            itemLevel = item.UseLevel;
            itemID = item.ID;
            m_Icons[index].SetItem(item, true, ItemSlotType.None, false);

            UIButton button = m_Icons[index].GetComponent<UIButton>();
            // Cleared first because slots are refilled on every refresh and handlers would
            // otherwise stack up.
            button.onClick.Clear();
            button.onClick.Add(new EventDelegate(() => {
                Hide();
                GameObject ItemWindow = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIMeltingSelect", ShowWindowParam.PushStack, null);
                if (ItemWindow != null) {
                    UIMeltingSelect itemSelect = ItemWindow.GetComponent<UIMeltingSelect>();
                    // The picker receives one entry per slot, looked up from each slot's current
                    // ItemID.
                    List<Item> equips = new List<Item>(m_Icons.Count);
                    for (int i = 0; i < m_Icons.Count; ++i) {
                        equips.Add(Singleton<MainPlayer>.Instance.GetItemByID(m_Icons[i].ItemID));
                    }
                    // The picker returns its edited slot list, and each entry is written back into
                    // the slot at the same index.
                    itemSelect.Init(m_EquipList, equips, (list) => {
                        for (int i = 0; i < list.Count; ++i) {
                            SetEquipmentIcon(i, list[i]);
                        }
                    });
                }
            }));
            m_Icons[index].Show();
            // One slot always stands for one unit, so the amount label is hidden.
            m_Icons[index].ItemAmount.gameObject.SetActiveSafe(false);
        } else {
            m_Icons[index].Hide();
        }
        m_Icons[index].ItemID = itemID;
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIMelting";
    }

    /// <summary>
    /// Going back closes the window and reports the undo as handled.
    /// </summary>
    public override bool OnUndo() {
        OnClose();
        return true;
    }
}
