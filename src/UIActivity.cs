/*
 * Shows a window listing the player's activities: a left column of slots built from the activity
 * manager's list, and a right pane that details the chosen slot. Initialize binds the list and the
 * buttons and builds the slots. Each later show destroys the old slots, refreshes the list and
 * rebuilds, or closes the window if the list is empty. Picking a slot runs setUI, which fills the
 * title, time, text, reward grid and charge labels, then rewires the Go button to one of the OnGo
 * overloads. OnGo routes by activity type to other windows and gates some of them behind the
 * player's level, while building the list also clears the lobby's activity red-dot flag in
 * PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using MiniJSON;

public class UIActivity : CUIWindow
{
    /// <summary>
    /// Numbered from 1, so BattleNormal is 2, FirstCharge is 15 and FestivalScenes is 18. OnGo
    /// casts m_iType to this enum and setUI compares against it, so inserting or reordering members
    /// changes which window a stored type opens.
    /// </summary>
    public enum ActivityType
    {
        /// <summary>
        /// 金币抽卡
        /// </summary>
        Gacha = 1,
        /// <summary>
        /// 普通关卡
        /// </summary>
        BattleNormal,
        /// <summary>
        /// 精英关卡
        /// </summary>
        BattleElite,
        /// <summary>
        /// 地下城
        /// </summary>
        BattleCave,
        /// <summary>
        /// 远征
        /// </summary>
        BattleExpedition,
        /// <summary>
        /// 商店
        /// </summary>
        Store,
        /// <summary>
        /// 竞技场
        /// </summary>
        PVP,
        /// <summary>
        /// 公会
        /// </summary>
        Guild,
        /// <summary>
        /// 强殖物
        /// </summary>
        Enchance,
        /// <summary>
        /// 体力
        /// </summary>
        Stamina,
        /// <summary>
        /// 充值
        /// </summary>
        Charge,
        /// <summary>
        /// 等级突破
        /// </summary>
        LevelUP,
        /// <summary>
        /// 关卡突破
        /// </summary>
        PassStage,
        /// <summary>
        /// 钻石抽卡
        /// </summary>
        VipGacha,
        /// <summary>
        /// 首充
        /// </summary>
        FirstCharge,
        /// <summary>
        /// 限时活动
        /// </summary>
        Festival,
        /// <summary>
        /// 活动商店
        /// </summary>
        FestivalShop,
        /// <summary>
        /// 活动剧情
        /// </summary>
        FestivalScenes
    }
    enum GachaType
    {
        Gold = 1,
        Gem = 2,
        Soul = 3,
    }
    /// <summary>
    /// These values match activity.m_iParam for Store activities. OnGo maps each one to a
    /// UIShop.Init argument that differs from the enum value: PVP (2) opens 4 and Guild (4) opens
    /// 6.
    /// </summary>
    enum StoreType
    {
        Normal = 1,
        PVP = 2,
        Expedition =3,
        Guild = 4,
        Black=5,
    }


    public UILabel Title;

    public UILabel ActivityTimeContent;

    public UILabel ActivityContent;

    public GameObject ActivityReward;

    public UIGrid RewardGrid;

    public UISprite RewardBG;
    public UIGrid grid;
    public UIPanel Rscroll;
    public UIPanel Lscroll;

    public UIButton CloseBtn;
    public UIButton GoBtn;
    public UILabel GoLabel;

    /// <summary>
    /// Chargelb and ChargeValue are shown for charge activities and hidden for activities with
    /// rewards.
    /// </summary>
    public UILabel Chargelb;
    public UILabel ChargeValue;

    /// <summary>
    /// Holds the list object owned by the activity manager. onShow reads the reference again after
    /// setActivityInfo, so the slots follow whatever list the manager holds at that moment.
    /// </summary>
    private List<ActivityInfo> activityInfoList = new List<ActivityInfo>();
    /// <summary>
    /// Prefix for slot icons, so an Icon of "x" loads the Resources path Texture/Icon/x.
    /// </summary>
    private string resoursepath = "Texture/Icon/";

    /// <summary>
    /// Runs setup once. The onShow delegate registered here repeats the refresh on every later
    /// show, while the direct Init call at the end builds the first set of slots.
    /// </summary>
    public override void Initialize()
    {
		activityInfoList = Singleton<Main>.Instance.ActivityManager.m_ActivityInfoList; 
       
        onShow.Add(new Action(() =>
        {

            UIActivitySlot[] temp = grid.GetComponentsInChildren<UIActivitySlot>();
            foreach (UIActivitySlot slot in temp)
            {
                // Old slots are removed before Init runs, so the rebuilt list does not show
                // duplicates beside the new slots.
                MRelease.ClearAllObjectPoint(slot);
                Destroy(slot.gameObject);
            }
            Singleton<Main>.Instance.ActivityManager.setActivityInfo();
            activityInfoList = Singleton<Main>.Instance.ActivityManager.m_ActivityInfoList; 
            // With no activities, the window closes itself through OnUndo instead of showing an
            // empty list.
            if (activityInfoList.Count == 0)
            {
                OnUndo();
                return;
            }
            //先关闭活动的红点
			Init();
            
        }));

        // Both scroll panels sit one depth above the window's panel, so NGUI draws them over it.
        Rscroll.depth = Depth + 1;
        Lscroll.depth = Depth + 1;
        CloseBtn.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));
       
        Init();

    }
    /// <summary>
    /// Builds one UIActivitySlot per ActivityInfo from the prefab and gives each a click handler
    /// that shows its details. It also shows the first entry at once; num only guards that single
    /// setUI call.
    /// </summary>
    private void Init()
    {
        // Called on every build, so opening or reshowing the window always clears the red-dot
        // flag.
        closeUIActivityRedNotify();
        UnityEngine.Object tempObject = Resources.Load("UILocal/Prefabs/Activity/UIActivitySlot");
        int num= 0;
        foreach (ActivityInfo item in activityInfoList)
        {
            UIActivitySlot slot = NGUITools.AddChild<UIActivitySlot>(grid.gameObject, tempObject as GameObject);
            slot.Title.text = item.Title;
            slot.Icon.mainTexture = Resources.Load(resoursepath + item.Icon) as Texture;
            slot.Info = item;
            slot.setTime();

            // UIButton.current is the button being clicked, so one handler body serves every slot.
            // It reads the slot from that button's GameObject, so SlotBtn must sit on the same
            // object as the UIActivitySlot; otherwise GetComponent returns null.
            slot.SlotBtn.onClick.Add(new EventDelegate(() =>
            {
                UIActivitySlot tempslot = UIButton.current.GetComponent<UIActivitySlot>();
                setUI(tempslot.Info);
            }));
            if (num == 0)
            {
                setUI(item);
                num++;
            }

        }
        // Enabling the grid lets it lay out the new children. The scroll reset is delayed by 0.1 s
        // through Invoke so that it runs after that layout has had frames to happen.
        grid.enabled = true;
		Invoke("resetRightPanel",0.1f);
    }
    public override string GetPath()
    {
        return  "UILocal/Prefabs/Activity/UIActivity";
    }
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// Reached only through Invoke by its string name in Init, so renaming the method breaks the
    /// call without a compile error.
    /// </summary>
    private void resetRightPanel()
    {
        Rscroll.GetComponent<UIScrollView>().ResetPosition(); 
    }

    /// <summary>
    /// Picks a destination from the activity's m_iType. Most branches Hide this window before
    /// showing the target. Stamina and Festival show theirs without hiding, and PVP hands Hide to
    /// ShowPVP as a delegate. Cave, Expedition, Guild, Enchance and PVP first check the player's
    /// level with IsSystemOpen and show the required level when the system is locked. Types with no
    /// case here (Charge, LevelUP, PassStage, FirstCharge, FestivalShop, FestivalScenes) do
    /// nothing.
    /// </summary>
    private void OnGo(Activity activity)
    {
        GameObject ui;
        Dictionary<string, object> param = new Dictionary<string, object>();
        switch ((ActivityType)activity.m_iType)
        {
            case ActivityType.Gacha:
                param.Add("Language", Localization.language);
                // The window is hidden only inside the server callback, so it stays visible while
                // the request runs. The result's JSON list is handed to UIGacha.setUI.
                CUIWebService.RequestWithConnectUI("gacha/checkdailyhero", MiniJSON.Json.Serialize(param), true, true, (WebService.CWebServiceResult result) =>
                 {
                     Hide();

                     ui = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Gacha/UIGacha", true, true, true, true);
                     if (ui != null)
                     {
                         UIGacha item = ui.GetComponent<UIGacha>();
                         item.setUI(result.jsonValue.GetList());
                     }
                 }, null);
                break;
            case ActivityType.BattleNormal:
                Hide();
                ui = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UIBattle", true, true, true, false);
                if (ui != null)
                {
                    UIBattleSetting item = ui.GetComponent<UIBattleSetting>();
                    item.OpenNormalBattleUI();
                }
                break;
            case ActivityType.BattleElite:
                Hide();
                ui = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UIBattle", true, true, true, false);
                if (ui != null)
                {
                    UIBattleSetting item = ui.GetComponent<UIBattleSetting>();
                    item.OpenEliteBattleUI();
                }
                break;
            case ActivityType.BattleCave:
                if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Cave"))
                {
                    Hide();
                    Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UICaveInstance", true, true, true, false);
                }
                else
                {
                    _ShowSystemAlertMessge("Cave");
                }
                break;
            case ActivityType.BattleExpedition:
                if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Expedition"))
                {
                    Hide();
					Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Expedition/UIExpedition", true, true, false, true);
                }
                else
                {
					_ShowSystemAlertMessge("Expedition");
                }
                break;
            case ActivityType.Guild:
                if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Guild"))
                {
                    Hide();
                    Singleton<CUIManager>.Instance.ShowGuildWindow(null);
                }
                else
                {
					_ShowSystemAlertMessge("Guild");
                }
                break;
            case ActivityType.Store:
                Hide();
                ui = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Shop/UIShop", true, true, true, false);
                UIShop shop = ui.GetComponent<UIShop>();
                // Maps m_iParam to a UIShop.Init argument; for example, a param of 3 (Expedition)
                // calls Init(5). A param outside 1 to 5 leaves the shop as ShowWindow opened it.
                switch ((StoreType)activity.m_iParam)
                {
                    case StoreType.Normal:
                        shop.Init(1);
                        break;
                    case StoreType.PVP:
                        shop.Init(4);
                        break;
                    case StoreType.Guild:
                        shop.Init(6);
                        break;
                    case StoreType.Expedition:
                        shop.Init(5);
                        break;
                    case StoreType.Black:
                        shop.Init(2);
                        break;
                    default:
                        break;
                }
                break;
            case ActivityType.Stamina:
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/UIQuest");//调用该方法Quest不会create
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIQuest", true, true, true, false);//调用该方法Quest会create
                break;
            case ActivityType.Enchance:
                if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Enchance"))
                {
                    Hide();
                    Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIEnchance", true, true, false, false);
                }
                else
                {
					_ShowSystemAlertMessge("Enchance");
                }
                break;
            case ActivityType.PVP:
                if (CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "PVP"))
                {
                    Singleton<CUIManager>.Instance.ShowPVP(Hide, true);
                }
                else
                {
                    _ShowSystemAlertMessge("PVP");
                }
                break;
            case ActivityType.VipGacha:
                //Webservice
                param.Add("Language", Localization.language);
                // Sends the same request and opens the same window as the Gacha case.
                CUIWebService.RequestWithConnectUI("gacha/checkdailyhero", MiniJSON.Json.Serialize(param), true, true, (WebService.CWebServiceResult result) =>
                {
                    Hide();

                    ui = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Gacha/UIGacha", true, true, true, true);
                    if (ui != null)
                    {
                        UIGacha item = ui.GetComponent<UIGacha>();
                        item.setUI(result.jsonValue.GetList());
                    }
                }, null);
                break;

            case ActivityType.Festival:
                // Only an active festival opens the difficulty picker, which is shown with
                // SHOW_WITH_KEEP and given m_iParam2 and m_iValue. Otherwise UI1013 appears as an
                // alert.
                if (activity.IsActive())
                {
                    ui = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Battle/UISelectDifficult", ShowWindowParam.SHOW_WITH_KEEP, null);
                    if (ui != null)
                    {
                        UISelectDifficult UIDifficult = ui.GetComponent<UISelectDifficult>();
                        if (UIDifficult != null)
                        {
                            UIDifficult.Init(activity.m_iParam2, activity.m_iValue);
                        }
                    }
                }
                else
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1013"));
                }
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// The overload is chosen at compile time from the argument type, so every charge activity
    /// opens the store window, whatever its own type.
    /// </summary>
    private void OnGo(ChargeActivity activity)
    {
        Hide();
        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore", true, true, true, false);
    }

    private void _ShowSystemAlertMessge(string label)
    {
		// Puts the level that SystemOpenLevel gives for the label in place of %level in the UI1007
		// text; for example, "Cave" with level 20 shows the template with 20.
		Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1007").Replace("%level", CommonData.Instance.SystemOpenLevel(label).ToString()));
    }
    /// <summary>
    /// Reuses the ItemSlots already under RewardGrid, including inactive ones because
    /// GetComponentsInChildren is passed true. New slots are added only when there are more items
    /// than slots. With 3 slots and 5 items, slots 0 to 2 are reactivated and filled, and two new
    /// slots are created at 0.8 scale. With 5 slots and 3 items, slots 3 and 4 are deactivated.
    /// </summary>
    private void setActivityReward(List<Item> itemlist)
    {
        ItemSlot[] itemslots = RewardGrid.GetComponentsInChildren<ItemSlot>(true);
        UnityEngine.Object tempobject = Resources.Load("UILocal/Prefabs/ItemSlot");
        if (itemlist.Count > itemslots.Length)
        {
            for (int i = 0; i < itemlist.Count; i++)
            {
                if (i < itemslots.Length)
                {
                    itemslots[i].gameObject.SetActiveSafe(true);
                    itemslots[i].SetItem(itemlist[i],true,ItemSlotType.None,true);
                }
                else
                {
                    ItemSlot tempslot = NGUITools.AddChild<ItemSlot>(RewardGrid.gameObject, tempobject as GameObject);
                    tempslot.gameObject.transform.localScale = new Vector3(0.8f, 0.8f);
                    tempslot.SetItem(itemlist[i],true,ItemSlotType.None,true);
                }
            }
        }
        else
        {
            for (int i = 0; i < itemslots.Length; i++)
            {
                if (i < itemlist.Count)
                {
                    itemslots[i].gameObject.SetActiveSafe(true);
                    itemslots[i].SetItem(itemlist[i],true,ItemSlotType.None,true);
                }
                else
                {
                    itemslots[i].gameObject.SetActiveSafe(false);
                }
            }
        }
        // The row count is a ceiling division. With 7 items and maxPerLine 5, 7/5 gives 1 and the
        // remainder 2 adds one more, so the background is 2 × cellHeight. With 10 items the result
        // is exactly 2 rows.
        int hingt = 0;
        hingt =(int)( ((float)itemlist.Count) / RewardGrid.maxPerLine);
        if ( ((float)itemlist.Count) % RewardGrid.maxPerLine != 0)
        {
            hingt++;
        }
        RewardBG.height = (int)(hingt * RewardGrid.cellHeight);
        RewardGrid.Reposition();
    }

    /// <summary>
    /// Builds the charge description text. Type 15, the value of ActivityType.FirstCharge, takes
    /// its content key from CommonData's activity table. Other types choose a template by which of
    /// m_iLimit and m_iHeap are positive; for example, limit 100 with heap 0 gives UI174001 with
    /// %Value 100. If both are zero, the text stays empty before any extra lines.
    /// </summary>
    private string getChargeContent(ChargeActivity a)
    {
        string temp = string.Empty;
        if (a.m_iType == 15)
        {
            temp = Localization.Get(CommonData.Instance.mActivityInfo.GetValue<string>(a.m_iType, 0, "Content"));
        }
        else
        {
            if (a.m_iLimit > 0 && a.m_iHeap > 0)
            { 
                temp = Localization.Get("UI174003").Replace("%Value",a.m_iLimit.ToString()).Replace("%Gem",a.m_iHeap.ToString());
            }
            else if(a.m_iLimit > 0)
            {
                temp = Localization.Get("UI174001").Replace("%Value",a.m_iLimit.ToString());
            }
            else if (a.m_iHeap > 0)
            {
                temp = Localization.Get("UI174002").Replace("%Value",a.m_iHeap.ToString());
            }
            // A positive rate appends its own line. When limit and heap are both zero, the text
            // then starts with a newline.
            if (a.m_iRate > 0)
            {
                temp += "\n" + Localization.Get("UI174005").Replace("%Value", a.m_iRate.ToString());
            }
            

        }
        // A positive cap appends two lines, UI174004 with m_iMaxCount and UI174008 with m_iCount.
        // This step runs for type 15 as well.
        if (a.m_iMaxCount > 0)
        {
            temp += "\n" + Localization.Get("UI174004").Replace("%Value",a.m_iMaxCount.ToString()) ;
            temp += "\n" + Localization.Get("UI174008").Replace("%Value", a.m_iCount.ToString());
        }
        return temp;
    }

    /// <summary>
    /// Fills the right pane for one entry through exclusive branches: an activity with rewards, an
    /// activity without rewards, or a charge activity. The activity is checked first, so an info
    /// holding both is shown as an activity. Start and end times are printed as yyyy/MM/dd/HH:mm:ss
    /// on two lines.
    /// </summary>
    private void setUI(ActivityInfo info)
    {
        Title.text = info.Title;
        ActivityContent.text = info.Content;
		Lscroll.GetComponent<UIScrollView>().ResetPosition ();
        if (info.activity != null && info.activity.m_RewardList.Count > 0)
        {
            GoLabel.text = Localization.Get("UI100005");
            ActivityTimeContent.text = (string.Format("{0:yyyy/MM/dd/HH:mm:ss}", info.StartTime) + "  ~\n" + string.Format("{0:yyyy/MM/dd/HH:mm:ss}", info.EndTime));
            Chargelb.gameObject.SetActiveSafe(false);
            ChargeValue.gameObject.SetActiveSafe(false);
            ActivityReward.SetActiveSafe(true);

            setActivityReward(info.activity.m_RewardList);
        }
        else if (info.activity != null)
        {
            ActivityReward.SetActiveSafe(false);
			ActivityTimeContent.text = (string.Format("{0:yyyy/MM/dd/HH:mm:ss}", info.StartTime) + "  ~\n" + string.Format("{0:yyyy/MM/dd/HH:mm:ss}", info.EndTime));
            GoLabel.text = Localization.Get("UI100005");
        }
        else if (info.chargeActivity != null)
        {
            // The reward grid is visible only when m_iRate is 0, though setActivityReward
            // refreshes its contents in every case.
            ActivityReward.SetActiveSafe(info.chargeActivity.m_iRate == 0);
            setActivityReward(info.chargeActivity.m_ItemList);
            ActivityContent.text = getChargeContent(info.chargeActivity);
            // A heap of 0 replaces the amount template UI174006 with the fixed UI174009 text.
            if (info.chargeActivity.m_iHeap != 0)
            {
                Chargelb.text = Localization.Get("UI174006").Replace("%Value", info.chargeActivity.m_iHeap.ToString());
            }
            else
            {
                Chargelb.text = Localization.Get("UI174009");
            }
            // Type 15 shows the fixed UI175005 text instead of a date range, which is the same
            // text the slot list shows for it.
            if (info.chargeActivity.m_iType == 15)
            {
                ActivityTimeContent.text = Localization.Get("UI175005");
            }
            else
            {
				ActivityTimeContent.text = (string.Format("{0:yyyy/MM/dd/HH:mm:ss}", info.StartTime) + "  ~\n" + string.Format("{0:yyyy/MM/dd/HH:mm:ss}", info.EndTime));
            }
            
            Chargelb.gameObject.SetActiveSafe(true);
            ChargeValue.gameObject.SetActiveSafe(true);
            ChargeValue.text = Localization.Get("UI174007").Replace("%Value",info.chargeActivity.m_iHeapValue.ToString());
            GoLabel.text = Localization.Get("UI170005");

        }
        // Group entries, and LevelUP or PassStage activities, get no Go button. Those two types
        // also have no case in OnGo.
        if (info.IsGroup || (info.activity != null && (info.activity.m_iType == (int)ActivityType.LevelUP || info.activity.m_iType == (int)ActivityType.PassStage)))
        {
            GoBtn.gameObject.SetActiveSafe(false);
        }
        else if (info.activity != null || info.chargeActivity != null)
        {
            GoBtn.gameObject.SetActiveSafe(true);
            // Cleared first because setUI runs on every slot click; without it, handlers from
            // earlier selections would pile up and all fire. The lambda captures this call's info,
            // so the button acts on the entry currently shown.
            GoBtn.onClick.Clear();
            GoBtn.onClick.Add(new EventDelegate(() =>
            {
                if (info.activity != null)
                {
                    OnGo(info.activity);
                }
                else if (info.chargeActivity != null)
                {
                    OnGo(info.chargeActivity);
                }
            }));
        }
    }
    /// <summary>
    /// The flag key is per player: "UIActivityRedNotify" plus PlayerUniqueLabel. A stored 1 is set
    /// to 0, saved, and the lobby is told to refresh. A missing key is created as 0 with the same
    /// save and refresh. Any other stored value is left alone, with no refresh.
    /// </summary>
    private void closeUIActivityRedNotify()
    {
        if (PlayerPrefs.HasKey("UIActivityRedNotify"+Singleton<Main>.Instance.PlayerUniqueLabel))
        {
            int temp = PlayerPrefs.GetInt("UIActivityRedNotify" + Singleton<Main>.Instance.PlayerUniqueLabel);
            if (temp == 1)
            {
                PlayerPrefs.SetInt("UIActivityRedNotify" + Singleton<Main>.Instance.PlayerUniqueLabel, 0);
                PlayerPrefs.Save();
                if (UILobby.Instance != null)
                {
                    UILobby.Instance.SetIActivityRedNotifyNotify();
                }
                
            }
        }
        else
        {
            PlayerPrefs.SetInt("UIActivityRedNotify" + Singleton<Main>.Instance.PlayerUniqueLabel, 0);
            PlayerPrefs.Save();
            if (UILobby.Instance != null)
            {
                UILobby.Instance.SetIActivityRedNotifyNotify();
            }
           
        }
    }
}
