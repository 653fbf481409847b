/*
 * Shows a stamina refill dialog that offers a gem purchase, priced and sized from a table row
 * picked by the player's purchase count, plus one slot per stamina item listed in shared data.
 * Initialize localizes the buttons and calls Refresh, which rebuilds the text, the item slots and
 * the OK handler. Each successful server request updates the player's state and then calls Refresh
 * again, so the shown count, cost and click handlers stay current. SetText resizes the layout to
 * fit the text, and m_iNeedStamina decides whether a stamina gain closes the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyStaminaDialog : CUIWindow
{
	public UISprite Background;
	public UILabel Text;
	public UIButton OKBtn;
	public UIButton CancelBtn;
	public UILabel OKText;
	public UILabel CancelText;
    private List<GameObject> GameObjectList;
    /// <summary>
    /// Extra height already added to the layout; SetText applies only the change from this value,
    /// so repeated calls do not pile up growth.
    /// </summary>
    private int m_iAppliedExtraHeight = 0;
    public UIGrid StaminaItemGrid;
    public ItemSlot[] StaminaItems;

	/// <summary>
	/// -1 means no target was set, and ShowGetStamina then only shows an alert and leaves the
	/// dialog open.
	/// </summary>
	private int m_iNeedStamina = -1;
	public void SetNeedStamina(int stamina){
		m_iNeedStamina = stamina;
	}

	public override void Initialize()
	{
		OKText.text = Localization.Get("LS7");
		CancelText.text = Localization.Get("LS8");
		
		CancelBtn.onClick.Add( new EventDelegate( OnClose ) );

        StaminaItemGrid.Reposition();

		Refresh();
	}

    private void SetItemSlot(int i)
    {
        // Slot i shows entry i of m_StaminaItemList; Refresh calls this only for indices inside
        // that list.
        int item_id = CommonData.Instance.m_StaminaItemList[i];
        Item item = new Item(item_id, 1);
        // The closure below keeps this count from the time of the refresh, and Refresh after each
        // use rebuilds the slot with the new count.
        int amount = Singleton<MainPlayer>.Instance.GetItemAmountByID(item_id);
        StaminaItems[i].SetItem(item, false, ItemSlotType.None, false);
        StaminaItems[i].ItemAmount.text = "x" + amount.ToString();
        StaminaItems[i].Gray(amount <= 0);
        UIButton slotBtn = StaminaItems[i].gameObject.GetComponent<UIButton>();
        if (slotBtn != null)
        {
            // Clearing first keeps repeated Refresh calls from stacking handlers that would send
            // several requests per click.
            slotBtn.onClick.Clear();
            slotBtn.onClick.Add(
                new EventDelegate(() =>
                {
                    if (Singleton<MainPlayer>.Instance.CheckStamina(item.ExtentionValue,true) == false)
                        return;

                    if (amount <= 0)
                        return;

                    Dictionary<string, string> param = new Dictionary<string, string>();
                    param.Add("item_id", item.ID.ToString());
                    param.Add("item_amount", "1");
                    param.Add("hero_id", "0");
                    CUIWebService.RequestWithConnectUI("player/useitem", MiniJSON.Json.Serialize(param), true, true, (WebService.CWebServiceResult result) =>
                    {
                        if (result.jsonValue.Get<bool>("result"))
                        {
                            uint stamina = result.jsonValue.Get<uint>("stamina");
                            int stamina_time = result.jsonValue.Get<int>("staminatime");
                            Singleton<MainPlayer>.Instance.SetStamina(stamina, stamina_time);
                            Singleton<MainPlayer>.Instance.fnUpdateUI();
                            // The local inventory drops by one only after the server reports
                            // success, and Refresh then redraws the counts.
                            Singleton<MainPlayer>.Instance.DeleteItem(item.ID, 1);
                            Refresh();
                            ShowGetStamina(item.ExtentionValue);
                        }
                    }, null);
                }
            ));
        }
    }

	private void ShowGetStamina(int add_stamina){
		if(m_iNeedStamina == -1)
			Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI10004").Replace("%stamina",add_stamina.ToString()));
		else{
			Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI10002"),
			                                           string.Empty, Localization.Get("UI10004").Replace("%stamina",add_stamina.ToString()) , new EventDelegate(()=>{
				// Closes only when stamina is strictly above the needed amount; an equal amount
				// leaves the dialog open.
				if(Singleton<MainPlayer>.Instance.Stamina > m_iNeedStamina){
					OnClose();
				}
			}));
		}
	}

	private void Refresh(){
		int count = Singleton<MainPlayer>.Instance.stamina_recovery_count;
		int totalcount = CommonData.Instance.mVIPTable.GetValue<int>(Singleton<MainPlayer>.Instance.VIP,"StaminaRecoveryTime",0);
		// Clamps the count so the row key is at most one past the table, e.g. 10 rows and a count
		// of 12 give count 10 and row 11.
		if(count > CommonData.Instance.mBuyStaminaTable.Count())
			count = CommonData.Instance.mBuyStaminaTable.Count();
		int buy_stamina_time = count+1;
		int cost = CommonData.Instance.mBuyStaminaTable.GetValue<int>(buy_stamina_time,"Cost",0);
		int add_stamina = CommonData.Instance.mBuyStaminaTable.GetValue<int>(buy_stamina_time,"Stamina",0);
		// A row with zero cost and zero stamina, such as row 11 in that example, falls back to the
		// previous row, row 10.
		if(cost == 0 && add_stamina == 0){
			cost = CommonData.Instance.mBuyStaminaTable.GetValue<int>(buy_stamina_time-1,"Cost",0);
			add_stamina = CommonData.Instance.mBuyStaminaTable.GetValue<int>(buy_stamina_time-1,"Stamina",0);
		}
		string countcolor = Singleton<CUIManager>.Instance.greenlb;
		// Red marks that the purchases used have reached the VIP tier's limit.
		if(count >= totalcount)
			countcolor = Singleton<CUIManager>.Instance.redlb;
		
		// The colour tag opens before the count and "[-]" closes it after the total, so both
		// numbers take the colour.
		string context = Localization.Get("UI10001").Replace("%money",cost.ToString()).Replace("%stamina",add_stamina.ToString()).Replace("%count",countcolor + count.ToString()).Replace("%total",totalcount.ToString() + "[-]");
		
		SetText(context);

        for (int i = 0; i < StaminaItems.Length; i++)
        {
            if (i < CommonData.Instance.m_StaminaItemList.Count)
            {
                StaminaItems[i].gameObject.SetActiveSafe(true);
                SetItemSlot(i);
            }
            else
                StaminaItems[i].gameObject.SetActiveSafe(false);
        }

		OKBtn.onClick.Clear();
		OKBtn.onClick.Add(
			new EventDelegate(()=>{
			// Checks run in this order: stamina check, then the purchase limit (which opens the
			// VIP dialog), then gems.
			if(Singleton<MainPlayer>.Instance.CheckStamina(add_stamina,false) == false){
			    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1010"));
				return;
			}
			if(count >= totalcount){
				Singleton<CUIManager>.Instance.ShowVIPDialog("StaminaRecoveryTime");
				return;
			}
			string alertmessage = string.Empty;
			if(count >= totalcount)//用完次数了
				alertmessage = "UI1001";
			// Widens cost to long before comparing it with the gem balance.
			if((long)cost > Singleton<MainPlayer>.Instance.Gem){
				Singleton<CUIManager>.Instance.ShowNoGemDialog((System.Action)null);
				return;
			}
			if(alertmessage != string.Empty){
				Singleton<CUIManager>.Instance.ShowMessage(string.Empty,string.Empty, Localization.Get(alertmessage),null);
				return;
			}
			Dictionary<string,string> param = new Dictionary<string, string>();
			// The server is sent the same row number that priced this purchase.
			param.Add("times",buy_stamina_time.ToString());

			CUIWebService.RequestWithConnectUI("player/buystamina",MiniJSON.Json.Serialize(param),true,true,(WebService.CWebServiceResult result) => {
				Dictionary<string,object> map = result.jsonValue.GetMap();
				// Each field is applied only when present, while Refresh, the sound and the gain
				// message run even if the map is null.
				if(map != null) {
					if(map.ContainsKey("stamina") && map.ContainsKey("staminaTime"))
						Singleton<MainPlayer>.Instance.SetStamina(System.Convert.ToUInt32(map["stamina"]),System.Convert.ToInt32(map["staminaTime"]));
					if(map.ContainsKey("count"))
						Singleton<MainPlayer>.Instance.stamina_recovery_count = System.Convert.ToInt32(map["count"]);
					if(map.ContainsKey("gem"))
						Singleton<MainPlayer>.Instance.Gem = System.Convert.ToUInt32(map["gem"]);

					if(Singleton<MainPlayer>.Instance.fnUpdateUI != null)
						Singleton<MainPlayer>.Instance.fnUpdateUI();
                    
                    Singleton<MainPlayer>.Instance.QuestAddRecord(Database.eQuestInfo.eStamina, 5, 1);
                    Singleton<MainPlayer>.Instance.QuestAddRecord(Database.eQuestInfo.eStamina5, 5, 1);
				}
				// Rebuilding after the server updates the count makes the next OK click use the
				// next table row.
				Refresh();
				Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_GetPower");
				ShowGetStamina(add_stamina);
			});
		}));
	}
	
	private void SetText(string text){
		int extraHeight = 0;
		Text.text = text;
		// Only text taller than 102 grows the layout; e.g. height 150 gives an extra height of 48.
		if(Text.height > 102)
			extraHeight = Text.height - 102;

		// With 20 already applied, 48 gives a change of 28: the background grows by 28 and the
		// buttons move down by 28.
		int deltaHeight = extraHeight - m_iAppliedExtraHeight;
		Background.height += deltaHeight;
		// The window moves up by half of each height, 24 - 10 = 14 in that example, with integer
		// division on each term.
		this.transform.localPosition += new Vector3(0, extraHeight/2 - m_iAppliedExtraHeight/2, 0);
		OKBtn.transform.localPosition -= new Vector3(0,deltaHeight,0);
		CancelBtn.transform.localPosition -= new Vector3(0,deltaHeight,0);
		m_iAppliedExtraHeight = extraHeight;
		
		// Objects made by the previous ParseContent call are destroyed before the new text is
		// parsed, so old ones do not stay behind.
		if (GameObjectList != null) {
			for(int i=0,icnt=GameObjectList.Count; i<icnt; ++i)
				GameObject.Destroy(GameObjectList[i]);
				
			GameObjectList.Clear();
		}
		
		GameObjectList = Singleton<CUIManager>.Instance.ParseContent(Text, null);
	}
	
	public override string GetPath ()
	{
		return "UILocal/Prefabs/UIBuyStaminaDialog";
	}

	public override bool OnUndo ()
	{
		// The back action closes the dialog and reports it as handled.
		OnClose();
		return true;
	}
}
