/*
 * Runs the gift-pack window: a wrapped scroll list of the player's gifts and, for the selected
 * gift, its contents, remaining count, countdown and buy button. Initialize may first add a
 * tutorial gift, and then SetVIPGift wires the wrap callback, which lays out each recycled button
 * and selects a gift on its first call. A selection runs ChangeServerLocal, ClickGift and
 * ChangeTexture in that order. ClickGift stores the gift in the gift field, which the buy handler,
 * the texture loader and the per-second timer read. After a purchase, BuyOK removes a sold-out
 * gift and then rebuilds the list or closes the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VIPGift : CUIWindow
{
	//Only one prefab - MainItem
	//No special design for grid
	public Item mainItem;
	public UIGrid packGrid;
	public UIGrid VIPGiftBuyGrid;

	public UIWrapContent _wrap;
	public UIButton btn_Buy;

	public UIButton btn_BuyServer;
	public UIButton btn_BuyLocal;

	//新手輪看新手按鈕需不需要出現
	NewGuideButton BuyButton;

	/// <summary>
	/// Ten list buttons reused by the wrap content; CheckCount and ClossAllSelectLight index slots
	/// 0 to 9, so the array needs at least ten entries.
	/// </summary>
	public UnityEngine.GameObject[] packGridSlot = new UnityEngine.GameObject[10];
	//購買狀態
	string open = "ID_button_p01";
	string close = "ID_button_p03a";

	string AmountString;
	string AmountStringLocal;
	string AmountStringServer;

	//可用次數
	public UILabel AmountLabelLocal;
	public UILabel AmountLabelServer;


	public UILabel TimeLabelServer;

	public UIScrollView scrollView;
	Vector3 scrollViewPos;

	public ItemSlot itemSlotA;
	public ItemSlot itemSlotB;
	public ItemSlot itemSlotC;

	public GameObject localPack;
	public GameObject serverPack;

	int selectingIndex = 0;

	/// <summary>
	/// The selected gift, set in SetVIPBuy; updatetimer dereferences it, so it must be assigned
	/// before the timer first refreshes.
	/// </summary>
	Gift gift ;

	bool Amount = false;

	public UILabel Times;

	public UITexture m_Texture;

	/// <summary>
	/// Stays false until the wrap callback has auto-selected a gift; BuyOK resets it so that a
	/// rebuilt list selects again.
	/// </summary>
	bool isFirstTimeOpen = false;
	bool isLocal = false;

	bool isNewGuid = false;


	//倒數計時時，更新顯示用，可用秒數
	float updatetime = 1.0f;
	float startTime = 0f;

    public override void Initialize()
	{
        // Runs first so that the tutorial gift is already in GiftList when the checks below read
        // GiftCount.
        IsNewGuid();
		scrollView.panel.depth = gameObject.GetComponent<UIPanel>().depth + 1;
		isFirstTimeOpen = false;
        
		if(Singleton<MainPlayer>.Instance.giftManager.GiftCount<4)
			scrollView.enabled = false;
        
		if(Singleton<MainPlayer>.Instance.giftManager.GiftCount > 0)
		{
        	SetVIPGift();
        }
        else
        {
        	Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI230024"));
        	OnUndo();
        }
	}

    void IsNewGuid()
    {
        if (Singleton<NewGuide>.Instance.IsCurNewGuideType(151))
        {
            // The tutorial gift is built here with Index -1 and one purchase and is put at list
            // position 0. Its record entry for -1, with 0 bought, lets the wrap callback look up
            // its bought count.
            isNewGuid = true;
            Gift _gift = new Gift();
            _gift.NewGuide = true;
            _gift.Index = -1;
            _gift.Name = "新手禮包";
            _gift.Price = int.Parse(CommonData.Instance.GetSetting("NewGuideGiftCost"));
            _gift.iconTexture_load = Resources.Load("Texture/Icon/ID_icon_item9_a") as Texture;
            _gift.Amount = 1;
            _gift.HasAmount = 0;
            _gift.ItemList = new List<Item>();
            _gift.ItemList.Add(new Item(CommonData.Instance.GetSetting("NewGuideGiftReward"), 1));
            Singleton<MainPlayer>.Instance.giftManager.Gift_record.Add(_gift.Index, (int)_gift.HasAmount);
            Singleton<MainPlayer>.Instance.giftManager.GiftList.Insert(0,_gift);
            // Hooks the tutorial step onto btn_Buy as assigned before any selection;
            // BuyButton.Next advances the step after the purchase completes.
            BuyButton = NewGuideButton.AddNewGuideButton(btn_Buy.gameObject,"Button","UIGift","BuyBtn",gameObject.GetComponent<UIPanel>(), false);
            return;
        }
    }


    //增加或減少禮包按鈕數目
	void CheckCount(int _Count)
    {
        // Hides every slot first and then shows slots 0 to _Count inclusive. SetVIPGift passes
        // GiftCount - 1, so 3 gifts show slots 0, 1 and 2, and 10 or more show all ten.
        for (int i = 0; i < 10; i++)
        {
			GameObjectExtensions.SetActiveSafe(packGridSlot[i], false);
        }

        for (int i = 0; i < 10; i++)
        {
            if ( _Count >= i )
            {
                GameObjectExtensions.SetActiveSafe(packGridSlot[i], true);
            }
        }
    }

    #region 介面顯示相關
	void SetVIPGift()
	{
        // Wrap indices run from -(GiftCount - 1) up to 0, so each index the callback gets is zero
        // or negative and its absolute value is the GiftList position. For example, 5 gifts give
        // -4 to 0, and index -3 shows GiftList[3].
        int wrapCount = Singleton<MainPlayer>.Instance.giftManager.GiftCount - 1;
		_wrap.minIndex = (-wrapCount);
		_wrap.maxIndex = 0;
		_wrap.onInitializeItem = delegate(GameObject go, int wrapindex, int index){
        	wrapCount = Singleton<MainPlayer>.Instance.giftManager.GiftCount -1;
			//重整下標數戶，加快捲動速度
			_wrap.minIndex = (-wrapCount);
			_wrap.maxIndex = 0;
            //重整新禮包按鈕數目
            CheckCount(wrapCount);
            UIButton btn = go.GetComponent<UIButton>();
			UILabel lb_ItemName = go.transform.FindChild("Lb_ItemName").GetComponent<UILabel>();
			UITexture iconTexture = go.transform.FindChild("Texture").GetComponent<UITexture>();
			UISprite Sprite = go.GetComponent<UISprite>();
			UIButton PanelButton = go.GetComponent<UIButton>();
            int nowIndex = Mathf.Abs (index);
            if(nowIndex>wrapCount)
            {
            	nowIndex = wrapCount;
            }
			int tempGiftIndex = Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].Index;
			int tempGiftAmount = (int)Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].Amount;
			int tempHasAmount = Singleton<MainPlayer>.Instance.giftManager.Gift_record[tempGiftIndex];
            
			lb_ItemName.text = Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].Name;
			iconTexture.mainTexture = Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].iconTexture_load;
			CheckSelectLight(nowIndex, go);
            NewGuideButton.AddNewGuideButton(go,"Button","UIGift", nowIndex.ToString(), scrollView.panel, true);
            // Only the first item laid out becomes the initial selection; after that, items change
            // the selection only when clicked.
            if (!isFirstTimeOpen)
            {
				AmountString = Localization.Get("UI230026").Replace("%num", (tempGiftAmount- tempHasAmount).ToString());
				ChangeServerLocal(nowIndex);
                ClickGift(nowIndex);
                ChangeTexture(nowIndex);
                wrapCount = Singleton<MainPlayer>.Instance.giftManager.GiftCount -1;
				_wrap.minIndex = (-wrapCount);
				_wrap.maxIndex = 0;
				CheckCount(wrapCount);
				Sprite.spriteName = "ID_button_p07a_1";
				PanelButton.normalSprite = "ID_button_p07a_1";
                updatetimer();
                isFirstTimeOpen = true;
            }
            // Clearing first matters because the wrap content reuses buttons; without it, a
            // recycled button would also fire the handlers bound to gifts it showed before.
            btn.onClick.Clear();
            // The remaining count here uses the amounts read when this button was last laid out,
            // not values read again at click time.
            btn.onClick.Add(new EventDelegate(()=>{
				AmountString = Localization.Get("UI230026").Replace("%num", (tempGiftAmount - tempHasAmount).ToString());
				ChangeServerLocal(nowIndex);
                ClickGift(nowIndex);
                ChangeTexture(nowIndex);
					
				Sprite.spriteName = "ID_button_p07a_1";
				PanelButton.normalSprite = "ID_button_p07a_1";
			}));			
		};
		_wrap.Init();
	}

	void ChangeServerLocal(int nowIndex)
	{
		// Picks the local or server panel and points btn_Buy at its button, so ClickGift must run
		// after this for OnBuyBtn to bind to the button that is shown.
		if(Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].Index>0 )
		{
			isLocal = false;
		}
		else
		{
			isLocal = true;
		}

		if(isNewGuid)
		{
			isLocal = false;
		}

		if(isLocal)
		{
			GameObjectExtensions.SetActiveSafe(localPack, true);
			GameObjectExtensions.SetActiveSafe(serverPack, false);
			btn_Buy = btn_BuyLocal;
			AmountLabelLocal.text = AmountString;
		}
		else
		{
			GameObjectExtensions.SetActiveSafe(localPack, false);
			GameObjectExtensions.SetActiveSafe(serverPack, true);
			btn_Buy = btn_BuyServer;
			AmountLabelServer.text = AmountString;
		}

		if(isNewGuid)
		{
			GameObjectExtensions.SetActiveSafe(TimeLabelServer.gameObject, false);
		}
	}

	void CheckSelectLight(int nowIndex, GameObject go)
	{
		// When the selected position and this button's position differ by exactly the slot count
		// of 10, for example selected 2 and nowIndex 12, all highlights are cleared before the
		// match test.
		if(selectingIndex == nowIndex + packGridSlot.Length || selectingIndex == nowIndex - packGridSlot.Length)
		{
			ClossAllSelectLight();
		}
		if(selectingIndex==nowIndex)
		{
			string open = "ID_button_p07a_1";
			go.GetComponent<UISprite>().spriteName = open;
			go.GetComponent<UIButton>().normalSprite = open;
		}
	}

	void ClossAllSelectLight()
	{
		for (int i = 0; i < 10; i++)
        {
            packGridSlot[i].GetComponent<UISprite>().spriteName = "ID_button_p07a";
            packGridSlot[i].GetComponent<UIButton>().normalSprite = "ID_button_p07a";
        }
	}

	void ChangeTexture(int nowIndex)
	{
		string name = Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].Name;
		int index = Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].Index;
		// 只從 Index >= 0與新手禮包抓取 Texture
		// 用 UIBlock_Store.SetItem 方式載入就不需要這麼麻煩
		if(index >= 0 || index == -1)
		{
		if(index != -1)
		CommonData.Instance.RemoveWebTexture(m_Texture.mainTexture);

			gift.CheckTexture((Texture pic)=>{
				m_Texture.mainTexture = pic;
			});
		}
		else
		{
			m_Texture.mainTexture = Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].texture_loadLocal;
		}

		ClossAllSelectLight();
	}

    void ClickGift(int nowIndex)
	{
        // SetVIPBuy stores the gift before OnBuyBtn wires the buy button, and the grid is
        // repositioned at the end of the frame, after the item slots have changed visibility.
        SetVIPBuy(nowIndex);
		selectingIndex = nowIndex;
		OnBuyBtn(nowIndex);
		StartCoroutine(setGrid(VIPGiftBuyGrid));
    }
    #endregion

    #region 購買後處理相關
    /// <summary>
    /// Recomputes what is left after a purchase, which Gift.BuyGift has added to the record. For
    /// example, Amount 3 with 3 bought leaves 0, so the gift is removed.
    /// </summary>
    public void BuyOK(int nowIndex)
    {
    	int tempIndex = Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].Index;

        int tempGiftAmount = (int)Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].Amount;
        
		int tempHasAmount = Singleton<MainPlayer>.Instance.giftManager.Gift_record[tempIndex];

		
		AmountString = Localization.Get("UI230026").Replace("%num", (tempGiftAmount - tempHasAmount).ToString());

	    // Removing at nowIndex shifts the later gifts down, so the wrap is reset and laid out
	    // again; if no gifts remain, the window closes.
	    if((tempGiftAmount - tempHasAmount)<= 0)
		{
		    Singleton<MainPlayer>.Instance.giftManager.GiftList.RemoveAt(nowIndex);
		    if(Singleton<MainPlayer>.Instance.giftManager.GiftCount>0)
		    {
		    	isFirstTimeOpen = false;
				_wrap.Reset();
				scrollView.ResetPosition();
			}
			else
			{
				OnUndo();
			}
		}
		else
		{
			ChangeServerLocal(nowIndex);
		}
    }

    void SetVIPBuy(int nowIndex)
    {
    	//禮包內容物顯示
		GameObjectExtensions.SetActiveSafe(itemSlotA.gameObject, false);
		GameObjectExtensions.SetActiveSafe(itemSlotB.gameObject, false);
    	GameObjectExtensions.SetActiveSafe(itemSlotC.gameObject, false);
		if(Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].ItemList.Count >= 1){
			itemSlotA.SetItem(Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].ItemList[0], true, ItemSlotType.None, false);
			GameObjectExtensions.SetActiveSafe(itemSlotA.gameObject, true);
		}
		if(Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].ItemList.Count >= 2){
			itemSlotB.SetItem(Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].ItemList[1], true, ItemSlotType.None, false);
			GameObjectExtensions.SetActiveSafe(itemSlotB.gameObject, true);
		}
		if(Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].ItemList.Count >= 3){
			itemSlotC.SetItem(Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].ItemList[2], true, ItemSlotType.None, false);
			GameObjectExtensions.SetActiveSafe(itemSlotC.gameObject, true);
		}
		gift = Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex];
		updatetimer();
    }

    void OnBuyBtn(int nowIndex)
	{
		btn_Buy.onClick.Clear();
		btn_Buy.onClick.Add(new EventDelegate(() => {
			OnBuyBtnClick(nowIndex);
		}));
	}

	void OnBuyBtnClick(int nowIndex)
	{
        //禮包可否購買檢查
    	if(Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].Index > 0)
		{
			isLocal = false;
		}
		else
		{
			isLocal = true;
		}

        if (isNewGuid == true)
        {
            isLocal = false;
        }
    
		if(gift != null)
		{
			if(!isLocal)
			{
				//下面判斷為了檢測必須要在時間內才給訂
				//時間主要控制在Service上
				if(gift.Amount > 0)
				{
					Amount = true;
				}
				// Server gifts other than the tutorial one are refused with an alert while
				// ADStartTimer or ADTimer is positive, or once EndTimer has reached 0.
				if(!gift.NewGuide)
				{
	                if (gift.ADStartTimer > 0)
	                {
	                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI160005"));
	                    return;
	                }
	                if (gift.ADTimer > 0)
	                {
	                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI160003"));
	                    return;
	                }

	                if (0 >= gift.EndTimer)
	                {
	                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI160005"));
	                    return;
	                }
	            }
	            else
	            {
	            	Debug.Log("can buy");
	            }
			}

			

			// With check_price true, the purchase stops at a VIP or gem dialog when the player's
			// VIP is below the gift's VipRequest or the player's gems are below its price; the
			// tutorial path skips both checks.
			Action<bool, Action> BuyGift = (bool check_price, Action onFinished) => {
				if(check_price)
				{
					if(Singleton<MainPlayer>.Instance.giftManager.GiftList[nowIndex].VipRequest > Singleton<MainPlayer>.Instance.VIP)
					{
						Singleton<CUIManager>.Instance.ShowNoVIPDialog(this);
						return;
					}

					if(Singleton<MainPlayer>.Instance.Gem < (uint)gift.Price)
					{
						Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
						return;
					}

				}
				// gift.Price goes through ChangeGem and the UI refresh before gift.BuyGift is
				// called. The reward dialog appears only in BuyGift's completion callback, which
				// also calls BuyOK when that dialog closes.
				Singleton<MainPlayer>.Instance.ChangeGem(0, (uint)gift.Price);
				if(Singleton<MainPlayer>.Instance.fnUpdateUI != null)
					Singleton<MainPlayer>.Instance.fnUpdateUI();

				gift.BuyGift(()=>{
					if(onFinished != null) onFinished();
					Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, gift.buyItemList, true, ()=>{
						BuyOK(nowIndex);
					});
					//檢查是否為新獲得的新手引導禮包
					if (BuyButton != null)
					{
						BuyButton.Next();
					}
					Debug.Log("Is Buying " + (nowIndex+1).ToString());
					updatetimer();
				}, isLocal);
			};

			// The tutorial gift is bought at once, without confirmation, and then shows 0 left.
			// Other gifts ask for confirmation first, with the price placed into the UI160007
			// template's %cost.
			if(isNewGuid)
			{
				BuyGift(false, ()=>{
					gift.Amount = 0;
					Times.text = gift.Amount.ToString();
				});
			}
			else
			{
				Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, Localization.Get("UI160007").Replace("%cost", gift.Price.ToString()), new EventDelegate(() => {
					BuyGift(true,null);
				}), null, null);
			}
			updatetimer();
		}
	}

    #endregion

	void Update()
	{
		// With updatetime at 1, the countdown text refreshes about once per second, whatever the
		// frame rate.
		startTime += Time.deltaTime;
		if( startTime >= updatetime)
		{
			startTime = 0;
			updatetimer();
		}
	}

	void updatetimer()
	{
		if(gift.NewGuide)
		{
			Times.text = gift.Amount.ToString();
		}
		else
		{
			// Shows the days, the UI160008 text, then zero-padded hours, minutes and seconds: 1
			// day 2 h 3 min 4 s gives 1, that text, then 02:03:04. A running ADTimer counts toward
			// ADTime; otherwise the countdown runs to EndTime.
			TimeSpan ts = new TimeSpan();
			if(gift.ADTimer>0)
			{
				ts = (gift.ADTime - DateTime.Now);
				Times.text = ts.Days.ToString()+Localization.Get("UI160008")+ string.Format("{0:D2}:{1:D2}:{2:D2}",ts.Hours,ts.Minutes,ts.Seconds);
            }
			else
			{
				if(gift.EndTimer<=0)
				{
					if(!isLocal)
					{
						Times.text = Localization.Get("UI160005");
					}
				}
				else
				{
					updatetime = 1;
					ts = (gift.EndTime - DateTime.Now);
					Times.text = ts.Days.ToString()+Localization.Get("UI160008")+ string.Format("{0:D2}:{1:D2}:{2:D2}",ts.Hours,ts.Minutes,ts.Seconds);
                }
			}

            TimeLabelServer.text = Localization.Get("UI230025").Replace("%num", Times.text);
        }
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Shop/UIGift";
	}

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    System.Collections.IEnumerator setGrid(UIGrid grid)
    {
        yield return new WaitForEndOfFrame();
        grid.Reposition();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unloads assets that are no longer referenced, such as icon textures this window loaded,
        // then forces a garbage collection.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}
