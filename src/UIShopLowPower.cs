/*
 * Runs a 16-slot prize wheel shop window. SetShopID parses the cached shop JSON into two tables,
 * display slot to Item and draw order to Item, builds the ring of slots, and points itemgive at
 * the next prize. Pressing start checks that prize with the server, plays a coin animation, then
 * StartBtnClick sets GameStageNow to Quick and calls BuyItem. Update steps counters that rotate
 * the lights and move a highlight round the ring, while every fifth frame a state machine speeds
 * it up, holds it fast, slows it onto itemgive and blinks in Get before showing the reward.
 * NextItem then marks the prize won and picks the next one, while UpdateShop and RefreshTimer keep
 * shop data, free-spin countdown and price labels current.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIShopLowPower : CUIWindow {

	/// <summary>
	/// Stages of one spin, advanced by the switch in Update: Normal idles, Quick shortens the step
	/// intervals, High runs at full speed, Slow stretches them to land on itemgive, Get plays the
	/// landing blink and Stop freezes the lights until the next spin.
	/// </summary>
	enum GameStage
	{
		Normal,
		Quick,
		High,
		Slow,
		Get,
		Stop
	}

	public Action<bool> callback;
	public GameObject _self;
	public bool _debug = false;
	public int BlackShopID;
	public GameObject m_Light;
	public GameObject m_MiddleStarLight;
	public GameObject m_ItemBroad;
	public UILightControl[] surroundlight;
	public UILightControl[] middlestar;
	
	public UIButton m_btnStart;
	public UIButton Btn_Refrash;
	
	/// <summary>
	/// Frame intervals between steps of the outer light chase; StartBtnClick resets the *now values
	/// of this and the groups below to 30, 20, 20 and 30 before each spin, and Quick lowers them
	/// toward the *min values.
	/// </summary>
	public int surroundnow = 30;
	public int surroundmax = 30;
	public int surroundmin = 3;
	
	public List<UILightControlManager> startlight = new List<UILightControlManager>(); 
	public int startmax = 20;
	public int startmin = 3;
	public int startnow = 20;
	/// <summary>
	/// Index of the single lit start light, wrapping at startlight.Count.
	/// </summary>
	private int startislight = 0;
	
	public int starmax = 20;
	public int starmin = 3;
	public int starnow = 20;
	
	/// <summary>
	/// Index of the highlighted slot; -1 before the first spin, which ItemSwitch treats as
	/// leave-as-is. It advances only outside Normal and wraps at SlpiList.Count.
	/// </summary>
	private int itemlight = -1;
	
	public int itemmax = 30;
	public int itemmin = 1;
	public int itemnow = 30;
	
	/// <summary>
	/// giveItemNum is the realItemList key of the next prize and equals the number already won;
	/// itemgive is the ring slot holding that prize; hightime is the minimum number of High ticks
	/// before Slow may start.
	/// </summary>
	public int giveItemNum = 0;
	public int itemgive = 0;
	public int hightime = 0;
	
	/// <summary>
	/// Remaining ticks of the Get blink; StartBtnClick resets it to 14, so Get lasts 14 ticks of
	/// five frames.
	/// </summary>
	private int getlight = 14;
	
	/// <summary>
	/// Lit Get ticks during which the slot before the prize stays highlighted; Slow sets it to 2, 3
	/// or 4.
	/// </summary>
	private int stoping_conter = 5;
	
	private int price = 80;
	private int MoneyType = 2;
	
	/// <summary>
	/// counter drives the outer chase, counter2 gates the stage logic to every fifth frame,
	/// counter3 counts High ticks.
	/// </summary>
	private int counter;
	private int counter2;
	private int counter3;
	
	private int startcounter;
	
	private int starcounter;
	
	private int itemcounter;
	
	/// <summary>
	/// Forward distance in slots, 1 to 3, at which Slow starts braking toward the prize.
	/// </summary>
	private int slowmoveamount;

	/// <summary>
	/// Highlight steps to skip the tick sound for; nothing here resets it, so just the first step
	/// after the window is created is silent.
	/// </summary>
	private int nosound = 1;
	
	/// <summary>
	/// True once Slow has begun the final braking; Get clears it after playing the end sound.
	/// </summary>
	private bool stoping;
	public bool isClick;
	
	/// <summary>
	/// itemList maps ring slot 0..15 to its Item after SortShowList (before that it is keyed by
	/// uid); realItemList maps draw order (oid-1) to the same Item objects, so an Amount change
	/// shows in both.
	/// </summary>
	public Dictionary<int,Item> itemList = new Dictionary<int, Item>();
	public Dictionary<int,Item> realItemList = new Dictionary<int, Item>();
	
	/// <summary>
	/// Spin cost per draw index; lookups past the end use the last entry.
	/// </summary>
	private List<int> costs = new List<int>();
	
	private List<UIShopLowPowerItem> SlpiList = new List<UIShopLowPowerItem>();

	private GameStage GameStageNow = GameStage.Normal;

	public GameObject finger;

	public Animation Ani_coin;
	public SetParticleDepth Depth_AniCoin;
	
	public GameObject talk;
	public UILabel NPC_Talk;
	
	public UILabel  m_LbFreePrice;
	public UILabel  m_LbFreeTime;
	public UILabel	m_LbNowMoney;
	
	private Shop MainShop;

	/// <summary>
	/// Set when UpdateShop asks the server for fresh shop data; nothing in this class clears it, so
	/// UpdateShop makes at most one such request per window instance.
	/// </summary>
	private bool bUpdating = false;
	public CUIHint m_Redpoint;

	public UIButton Btn_BuyMoney;
	public UISprite Sp_BuyMoney;
	public UIButton Btn_Reward;
	public UILabel Lb_Reward;
	public UISprite Sp_Reward;
	public UILabel Lb_Reward3;

	public ItemSlot Is_Reward;

	public TweenRotation shack;

 	void Awake ()
	{
		// LightSwitch and StarSwitch rotate the light states in this child order.
		surroundlight = m_Light.GetComponentsInChildren<UILightControl>();	
		middlestar = m_MiddleStarLight.GetComponentsInChildren<UILightControl>();
	}
	
	void Update ()
	{
		counter++;	
		counter2++;
		// Get and Stop freeze every light, so in Get only the stage logic below moves the slot
		// highlight.
		if(GameStageNow != GameStage.Stop && GameStageNow != GameStage.Get)
		{
			if(counter >= surroundnow)
			{
				LightSwitch();
				counter = 0;	
			}
			startcounter++;
			if(startcounter >= startnow)
			{
				StartSwitch(startislight);
				startcounter = 0;
				startislight++;
				if(startislight == startlight.Count)
				{
					startislight = 0;	
				}
			}
			starcounter++;
			if(starcounter >= starnow)
			{
				StarSwitch();
				starcounter = 0;	
			}
			itemcounter++;
			if(itemcounter >= itemnow)
			{
				// In Normal the index is not advanced, so the same slot, or none while itemlight
				// is -1, stays lit.
				ItemSwitch(itemlight);
				itemcounter = 0;
				if(GameStageNow != GameStage.Normal)
				{
					if(nosound > 0)
						nosound--;
					else
						Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_Slots_Target");
					itemlight ++;
				}
				if(itemlight == SlpiList.Count)
				{
					itemlight = 0;	
				}
			}
		}
		// Runs once per five frames, since counter2 is reset at the bottom of this block.
		if(counter2 > 4)
		{
			switch(GameStageNow)
			{
			case GameStage.Quick:
			{	
				// Each tick trims all intervals by 4 and clamps them to their minimums. With
				// itemnow 30 and itemmin 1 the path is 26, 22, ..., 2, then -2 clamps to 1 on the
				// eighth tick (40 frames) and the stage becomes High.
				if(surroundnow > surroundmin)
				{
					surroundnow -= 4;
					if(surroundnow < surroundmin)
					{
						surroundnow = surroundmin;	
					}
				}
				if(startnow > startmin)
				{
					startnow-=4;
					if(startnow < startmin)
					{
						startnow = startmin;
					}
				}
				if(starnow > starmin)
				{
					starnow -= 4;
					if(starnow < starmin)
					{
						starnow = starmin;	
					}
				}
				if(itemnow >= itemmin)
				{
					itemnow -= 4;
					if(itemnow < itemmin)
					{
						itemnow = itemmin;
						counter3 = 0;
						GameStageNow = GameStage.High;
					}
				}
				break;
			}
			case GameStage.High:
			{
				// Stays fast for at least hightime ticks, then enters Slow on the first tick the
				// highlight sits on itemgive, picking a braking distance of 1 to 3.
				counter3++;
				if(hightime <= counter3)
				{
					if(Mathf.Abs((int)(itemgive-itemlight)) == 0)
					{
						slowmoveamount = UnityEngine.Random.Range(1,4);
						GameStageNow = GameStage.Slow;
					}
				}
				break;
			}
			case GameStage.Slow:
			{
				if(!stoping)
				{
					// First all intervals grow by 2 per tick until itemnow exceeds itemmax/2; from
					// 1 that takes 8 ticks (1, 3, ..., 17).
					if(itemnow <= itemmax/2)
					{	
						surroundnow += 2;
						startnow += 2;
						starnow += 2;
						itemnow += 2;
					}	
					else if(itemgive <= itemlight)
					{
						// Forward distance from the highlight to itemgive wraps round the ring:
						// itemgive 2, itemlight 14 and 16 slots give 2+16-14 = 4. Braking starts
						// when it equals slowmoveamount.
						if(((itemgive + SlpiList.Count) - itemlight) == slowmoveamount)
						{
							stoping = true;	
						}
					}
					else if((itemgive - itemlight) == slowmoveamount)
					{
						stoping = true;	
					}
				}
				else
				{
					// Braking lengthens the highlight interval by 4 per tick up to itemmax*2, and
					// the spin moves to Get once the highlight reaches the prize.
					itemnow += 4;
						if(itemnow >= itemmax * 2)
						{
							itemnow = itemmax * 2;
						}
					if(itemlight == itemgive)
					{
						stoping_conter = UnityEngine.Random.Range(2,5);
						GameStageNow = GameStage.Get;
					}
				}
				break;
			}
			case GameStage.Get:
			{	
				// getlight counts 14 down to 1; ticks where getlight % 3 is 2 (14, 11, 8, 5, 2)
				// skip these highlight changes. On the others the slot before the prize stays lit
				// for stoping_conter ticks, then the prize slot lights with the end sound.
				if((getlight%3) < 2)
				{
					if(stoping_conter > 0)
					{
						if(itemlight > 0)
						{
							ItemSwitch(itemlight -1);
						}
						else
						{
							// Slot 0 has no lower index; SlpiList.Count matches no slot, so every
							// slot goes dark.
							ItemSwitch(SlpiList.Count);	
						}
						stoping_conter--;
					}
					else
					{
						if(stoping)
						Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_Slots_End");
						stoping = false;
						ItemSwitch(itemlight);
					}
				}
				else if(stoping_conter <= 0 && !stoping)
				{
					// -1 makes ItemSwitch return at once, leaving the prize slot lit.
					ItemSwitch(-1);	
				}
				getlight--;
				if(getlight == 0)
				{
					GameStageNow = GameStage.Stop;
						
					// The prize Amount is multiplied in place by the run of multipliers won just
					// before it; this Item object is shared by itemList and realItemList.
					Item tmpitem = realItemList[giveItemNum];
					tmpitem.Amount = tmpitem.Amount * getNowBouns(giveItemNum);
					SendReward(tmpitem);
				}

				break;
			}
			}
			counter2 = 0;

		}
		UpdateShop ();
	}

	void UpdateShop()
	{
		// Nothing to compare until SetShopID has loaded a shop with a last-update timestamp.
		if(MainShop == null || MainShop.m_LastUpdateTime == 0)
			return;
		if (MainShop != null && bUpdating == false) 
		{
			System.DateTime serverNow = Singleton<Main>.Instance.ServerTime;

			System.DateTime shopTime = GLib.GUtTime.TimeStampToLocalTime(MainShop.m_LastUpdateTime);

			// Both times become minutes since midnight and refresh_time is compared as minute
			// marks; each list number ends as one past the last mark its time has reached, i.e.
			// the refresh window the time falls in.
			int serverTime = serverNow.Hour *60 + serverNow.Minute;
			int shopnowTime = shopTime.Hour *60 + shopTime.Minute;

			int serverListnum = 0;
			int shopListnum = 0;
			for(int i =0;i < MainShop.refresh_time.Count;i++)
			{
				if(serverTime >= MainShop.refresh_time[i])
				{
					serverListnum = i+1;
				}

				if(shopnowTime >= MainShop.refresh_time[i])
				{
					shopListnum = i+1;
				}
			}

			// Example with marks [0, 720]: shop updated at 08:00 (480, window 1) and server now
			// 13:00 the same day (780, window 2) differ, so the shop reloads. ts.Days counts whole
			// 24-hour spans, so a day change under 24 hours is caught by the Day test, which needs
			// more than one mark.
			System.TimeSpan ts = serverNow - shopTime;
			int dayDiff = System.Math.Abs(ts.Days);
			if(dayDiff==0)
			{
				if(serverListnum != shopListnum)
				{
					bUpdating = true;
					Singleton<MainPlayer>.Instance.GetBlackShop(string.Empty,refreshblackshop);
				}else if(serverNow.Day != shopTime.Day&&MainShop.refresh_time.Count>1)
				{
					bUpdating = true;
					Singleton<MainPlayer>.Instance.GetBlackShop(string.Empty,refreshblackshop);
				}
			}else if(dayDiff==1)
			{
				// One full day apart: reload unless the shop sat in the last window and the server
				// has not yet reached the first mark.
				if(shopListnum!=MainShop.refresh_time.Count||serverListnum!=0)
				{
					bUpdating = true;
					Singleton<MainPlayer>.Instance.GetBlackShop(string.Empty,refreshblackshop);
				}
			}else
			{
				// Two or more days apart: reload without further checks.
				bUpdating = true;
				Singleton<MainPlayer>.Instance.GetBlackShop(string.Empty,refreshblackshop);
			}
		}
	}

	public override void Initialize()
	{
		_self.transform.localPosition = new Vector3 (0.0f, -50.0f);
		GameStageNow = GameStage.Normal;
		m_LbNowMoney.text = Singleton<MainPlayer>.Instance.BlackCoin.ToString ();
		m_btnStart.onClick.Clear();
		m_btnStart.onClick.Add(new EventDelegate(delegate() {
			// All 16 prizes are won once giveItemNum reaches 16.
			if(giveItemNum >= 16)	return;
			setbuttom(false);	
			Ani_coin.gameObject.SetActiveSafe(false);
			// Spins if the player can pay this draw's cost (clamped to the last costs entry) or a
			// free spin is due: free uses below BlackShipNormalFree and the cooldown at zero.
			// checkItem confirms the prize with the server before StartBtnClick runs.
			if(Singleton<MainPlayer>.Instance.BlackCoin >= costs[Math.Min(giveItemNum, costs.Count-1)] || (Singleton<MainPlayer>.Instance.blackshipFree < int.Parse(CommonData.Instance.GetSetting("BlackShipNormalFree")) && Singleton<MainPlayer>.Instance.BlackshipCountDown() <= 0))
			{
				checkItem(StartBtnClick);
			}
			else
			{
				// Not enough coin: offer to buy more and re-enable the buttons.
				buymoney();
				setbuttom(true);
			}
		}));
		Depth_AniCoin.Depth = -1;
		Ani_coin.gameObject.SetActiveSafe(false);
		
		// Restores the free-spin cooldown from the stored time of the last free spin: stored time
		// minus now is minus the elapsed seconds, plus the cooldown setting. A 600 s cooldown and
		// a spin 200 s ago resume at 400.
		if(PlayerPrefs.HasKey("BlackshipTimeStamp"))
		{
			TimeSpan span = Convert.ToDateTime(PlayerPrefs.GetString("BlackshipTimeStamp")) - DateTime.Now;
			int timeDiff = Convert.ToInt32(span.TotalSeconds) + int.Parse(CommonData.Instance.GetSetting("BlackShipNormalColddown"));
			Singleton<MainPlayer>.Instance.SetBlackshipCountDown( timeDiff );
		}

		Btn_Refrash.onClick.Clear ();
		Btn_Refrash.onClick.Add (new EventDelegate (delegate() {
			PayToRefresh ();
		}));

		// Fills the labels once; SetShopID schedules the repeats.
		RefreshTimer ();

		Lb_Reward.text = Localization.Get ("UI61020");

		// Starts at 10, MakeReward's default; MakeReward writes the real remaining count once the
		// shop loads.
		Lb_Reward3.text = Localization.Get ("UI61019").Replace ("%amount","10");
	}

	public void GetReward()
	{
		// Claims the milestone reward; returns at once if RewardTime has not reached the Require
		// column (default 10) of row RewardID.
		if (CommonData.Instance.mBlackShopRewardTable.GetValue<int> (MainShop.RewardID, "Require", 10) > MainShop.RewardTime) 
			return;
		setbuttom(false);
		Dictionary<string, string> dicParam = new Dictionary<string, string>
		{
			{"shop_id", BlackShopID.ToString()}
		};
		CUIWebService.RequestWithConnectUI("blackshop/getreward", MiniJSON.Json.Serialize(dicParam),0.5f,true,result =>
		{
			// On success an effect plays over the window, then the reward dialog; on failure the
			// shop data is reloaded.
			if(result.jsonValue.Get<bool>("bResult"))
			{
				string path = "UILocal/SFX/sfx_diamondReward";
				GameObject Fx = NGUITools.AddChild(_self, Resources.Load(path) as GameObject);
				if(Fx != null)
				{
					UIPanel fp = Fx.GetComponent<UIPanel>();
					fp.depth = Depth + 1;
					Animation ani = Fx.GetComponent<Animation> ();
					StartCoroutine(ani.PlayWithOptions("UI_battle_box",delegate(){
						List<Item> itemlist = new List<Item>();
						Item item = new Item(result.jsonValue.Get<string>("itemid"),result.jsonValue.Get<int>("amount"));
						itemlist.Add(item);
						Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty,string.Empty,itemlist,true,delegate(){
							// Advance to the next reward row, wrapping to row 1 when the table has
							// no higher ID, and restart the spin count.
							if(CommonData.Instance.mBlackShopRewardTable.HasKey(MainShop.RewardID+1))
							{
								MainShop.RewardID++;
							}
							else
							{
								MainShop.RewardID = 1;
							}

							MainShop.RewardTime = 0;
							MakeReward();
							setbuttom(true);
							Singleton<MainPlayer>.Instance.fnUpdateUI();

						});

					}));
				}
			}else
			{
				Singleton<MainPlayer>.Instance.GetBlackShop(string.Empty,refreshblackshop);
				setbuttom(true);
			}

		});
	}

	public void setbuttom(bool active)
	{
		// The four buttons are toggled together so no other action can start while a spin or
		// request is running.
		Connecting = !active;
		m_btnStart.isEnabled = active;
		Btn_Reward.isEnabled = active;
		Btn_Refrash.isEnabled = active;
		Btn_BuyMoney.isEnabled = active;
	}

	/// <summary>
	/// Callback of the buy-coin dialog; refreshes the coin label after a purchase.
	/// </summary>
	public void BuyMoneyBack(bool result) {
		if(result)
		{
			if(_debug) Debug.Log("BuyOk");
			m_LbNowMoney.text = Singleton<MainPlayer>.Instance.BlackCoin.ToString();
			Singleton<MainPlayer>.Instance.fnUpdateUI();
		}
	}

	/// <summary>
	/// Shows progress toward the milestone reward of row RewardID: needtime is Require minus
	/// RewardTime, floored at 0, so Require 10 after 7 spins leaves 3. A missing row logs an error
	/// and changes nothing.
	/// </summary>
	public void MakeReward(bool onlychangetime = false)
	{
		int needtime = 10;
		int item = 1;
		int amount = 0;
		if (CommonData.Instance.mBlackShopRewardTable.HasKey (MainShop.RewardID)) {
			needtime = CommonData.Instance.mBlackShopRewardTable.GetValue<int> (MainShop.RewardID, "Require", 0) - MainShop.RewardTime;
			item = CommonData.Instance.mBlackShopRewardTable.GetValue<int> (MainShop.RewardID, "ItemID", 0);
			amount = CommonData.Instance.mBlackShopRewardTable.GetValue<int> (MainShop.RewardID, "Amount", 0);
			if (needtime < 0)
				needtime = 0;
		} else {		
			Debug.LogError("Error BlackShop Reward" + MainShop.RewardID.ToString());
			return;
		} 

		Lb_Reward3.text = Localization.Get ("UI61019").Replace ("%amount",needtime.ToString());

		// With onlychangetime, as BuyItem uses after each spin, just the count label changes
		// unless the reward has just become claimable.
		if (onlychangetime && needtime != 0) {
			return;
		}

		Is_Reward.SetItem (new Item (item, amount));

		// Claimable: show the button and run the shake tween; otherwise hide the button, reset the
		// rotation and show the count.
		if (needtime == 0) {
			Btn_Reward.gameObject.SetActiveSafe(true);
			Lb_Reward3.gameObject.SetActiveSafe(false);
			shack.enabled = true;			
		}else
		{
			Btn_Reward.gameObject.SetActiveSafe(false);
			Sp_Reward.spriteName = "ID_UI_p250_a_1";
			Lb_Reward3.gameObject.SetActiveSafe(true);
			shack.enabled = false;
			shack.transform.localRotation = new Quaternion(0,0,0,0);
		}

		// The claim handler is registered only for rows with a positive Amount.
		if (amount > 0) {
			Btn_Reward.onClick.Clear ();
			Btn_Reward.onClick.Add (new EventDelegate (delegate() {
				GetReward ();
			}));
		}
	}

	/// <summary>
	/// Runs after checkItem succeeds. On the coin animation's end the intervals and Get counters
	/// are reset, the spin starts in Quick and BuyItem is sent, so the wheel turns while its
	/// request is pending.
	/// </summary>
	public void StartBtnClick()
	{
		finger.SetActiveSafe (false);
		// Ignored while the coin animation is still playing.
		if (!Ani_coin.isPlaying) {
			Ani_coin.gameObject.SetActiveSafe(true);
			Ani_coin.Play("UIshop_show",PlayMode.StopAll);
			Depth_AniCoin.Depth = 7;
			StartCoroutine(Ani_coin.PlayWithOptions("UIshop_show",delegate(){
				Depth_AniCoin.Depth = -1;
				surroundnow = 30;
				startnow = 20;
				starnow = 20;
				itemnow = 30;
				stoping = false;
				stoping_conter = 5;
				getlight = 14;
				GameStageNow = GameStage.Quick;
				// Free spin: count it, start the cooldown and store the current local time as text
				// for Initialize to read back.
				if(Singleton<MainPlayer>.Instance.blackshipFree < int.Parse(CommonData.Instance.GetSetting("BlackShipNormalFree")) && Singleton<MainPlayer>.Instance.BlackshipCountDown() <= 0)
				{
					Singleton<MainPlayer>.Instance.blackshipFree ++;
					Singleton<MainPlayer>.Instance.SetBlackshipCountDown( int.Parse(CommonData.Instance.GetSetting("BlackShipNormalColddown")) );
					
					PlayerPrefs.SetString("BlackshipTimeStamp", DateTime.Now.ToString());
					PlayerPrefs.Save();
					BuyItem(true);
				}
				else
					BuyItem();
			}));
		}
	}

	public void refreshblackshop()
	{
		// Callback of GetBlackShop: reloads the window as shop 2 with price 1 and money type 3.
		SetShopID (2,1,3);
	}

	/// <summary>
	/// Loads shop shopid from the JSON cached in MainPlayer.Shopcontent; if it is not cached yet it
	/// requests it and returns, and the reply re-enters through refreshblackshop.
	/// </summary>
	public void SetShopID(int shopid, int _price = 1, int _MoneyType = 3)
	{
		if(_self == null)
			return;
		
		if (!Singleton<MainPlayer>.Instance.Shopcontent.ContainsKey (shopid)) 
		{
			Singleton<MainPlayer>.Instance.GetBlackShop(string.Empty,refreshblackshop);
			return;
		}
		
		MainShop = new Shop (shopid);

		MakeTalk ();
		
		BlackShopID = shopid;
		
		price = _price;
		MoneyType = _MoneyType;
		
		CJsonValue json = CJsonValue.Parse(Singleton<MainPlayer>.Instance.Shopcontent[shopid]);
		Dictionary<string, string> map = new Dictionary<string, string>();
		foreach(KeyValuePair<string, object> i in json.GetMap())
			map.Add(i.Key, i.Value.ToString());


		MainShop.SubType = int.Parse(map["TypeID"]);
		MainShop.RefreshTimes = int.Parse(map["manualupdate"]);

		MainShop.m_LastUpdateTime = long.Parse(map["lastupdatetime"]);
		MainShop.RewardID = int.Parse (map ["rewardid"]);
		MainShop.RewardTime = int.Parse (map ["rewardtime"]);

		MakeReward ();
		// 把商品填進顯示的東西
		itemList = new Dictionary<int, Item>();
		realItemList = new Dictionary<int, Item>();
		int complete = 0;
		// Reads slots 1..16 and skips those with oid 0. itemList is keyed by uid for SortShowList,
		// realItemList by oid-1, the order prizes are handed out, and both hold the same Item.
		for(int i=1; i<17; i++)
		{
			if(int.Parse(map["oid" + i.ToString()]) > 0 )
			{
				int oid = int.Parse(map["oid"+i.ToString()]);
				int uid = int.Parse(map["uid" + i.ToString()]);
				Item item = new Item(map["itemID" + i.ToString()], int.Parse(map["amount" + i.ToString()]));
				itemList.Add(uid, item);
				realItemList.Add(oid-1, item);
				// A zero Amount marks a prize already won, so giveItemNum becomes the count won
				// and is then used as the realItemList key of the next prize.
				if(item.Amount == 0)
					complete++;
			}
		}

		giveItemNum = complete;

		// BlackShopCost is a JSON list of costs per draw, indexed by giveItemNum.
		CJsonValue CostList = new CJsonValue (CommonData.Instance.GetSetting ("BlackShopCost"));
		List<object> CostValue = CostList.GetList ();
		for (int i = 0; i < CostValue.Count; i++)
		{
			costs.Add (Convert.ToInt32(CostValue[i]));
		}
		
		// 將商品分類排序成"顯示"需要的陣列格式
		SortShowList();
		
		// 拿出玩家要獲得的道具，並把它取代掉
		pickItem();
		
		// 依序先把顯示九宮格的道具圖做出來
		MakeBlock();

		if(Sp_BuyMoney != null)
		{
			// The buy button shows only when VIP level 15 allows any purchases of this coin type.
			Sp_BuyMoney.gameObject.SetActiveSafe(CommonData.Instance.mVIPTable.GetValue<int>(15, "CoinRecoveryTime"+((int)MainShop.CoinType).ToString(),0)>0);
			Btn_BuyMoney.onClick.Clear();
			Btn_BuyMoney.onClick.Add(new EventDelegate(delegate() {
				buymoney();
			}));
		}

		// Keeps the free-spin and price labels current every half second.
		InvokeRepeating("RefreshTimer",0.5f,0.5f);
	}	

	/// <summary>
	/// Asks the server how many coin purchases were made. At or above the player's VIP allowance it
	/// shows the VIP dialog if that allowance already matches level 15's, or else a dialog that
	/// opens the store; below it the buy-coin dialog opens and reports to BuyMoneyBack.
	/// </summary>
	public void buymoney(){
		Dictionary<string, string> dicParam = new Dictionary<string, string>
		{
			{"buytype", ((int)MainShop.CoinType).ToString()}
		};
		CUIWebService.RequestWithConnectUI("player/checkBuyMoney", MiniJSON.Json.Serialize(dicParam), true,true,new Action<WebService.CWebServiceResult>((result) =>
		{
			int times = result.jsonValue.Get<int>("times");
			if(times >= CommonData.Instance.mVIPTable.GetValue<int>(Singleton<MainPlayer>.Instance.VIP, "CoinRecoveryTime"+((int)MainShop.CoinType).ToString(),0))
			{
				if(CommonData.Instance.mVIPTable.GetValue<int>(Singleton<MainPlayer>.Instance.VIP, "CoinRecoveryTime"+((int)MainShop.CoinType).ToString(),0)>=CommonData.Instance.mVIPTable.GetValue<int>(15, "CoinRecoveryTime"+((int)MainShop.CoinType).ToString(),0))
				{
					Singleton<CUIManager>.Instance.ShowVIPDialog("CoinRecoveryTime"+((int)MainShop.CoinType).ToString());
				}
				else
				{
					Singleton<CUIManager>.Instance.ShowDialog (Localization.Get ("UI10006"), Localization.Get("UI20678"), string.Empty,Localization.Get ("UI10005"), new EventDelegate (delegate ()
					{
						Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore",true);
					}), null );
				}
			}
			else
			{
				Singleton<CUIManager>.Instance.ShowBuyCoinDialog(times, MainShop.CoinType, BuyMoneyBack);
			}
		}));
	}
	
	/// <summary>
	/// Re-keys itemList from uid to ring slot: columns Group0..Group15 of row SubType in the
	/// setting table give the uid shown in each slot.
	/// </summary>
	private void SortShowList()
	{
		Dictionary<int , Item> itemTmp = new Dictionary<int, Item>();
		foreach(KeyValuePair< int, Item> i in itemList)
		{
			itemTmp.Add(i.Key, i.Value);
		}
		itemList.Clear();
		for(int i = 0; i < 16; i++)
		{
			int uid = CommonData.Instance.mBlackShopSettingTable.GetValue<int>(MainShop.SubType, "Group"+i.ToString(), 0); 
			if(uid == 0)
			{
				Debug.LogError("Error Black Shop Data");
			}
			itemList.Add(i,itemTmp[uid]);
		}
	}

	/// <summary>
	/// Finds itemgive, the ring slot holding realItemList[giveItemNum], and sets the price label
	/// and NPC line; once giveItemNum reaches 16 it shows only the all-won line.
	/// </summary>
	private void pickItem()
	{
		if(giveItemNum >= 16)
		{
			NPC_Talk.text = Localization.Get("UI61015");
		}
		else
		{
			for(int i = 0;i < itemList.Count;i++)
			{

				// SetShopID put the same Item objects in both dictionaries, so this comparison
				// finds the slot showing the prize.
				if(itemList[i] == realItemList[giveItemNum])
				{
					itemgive = i;
					break;
				}
			}
			if(costs.Count<=giveItemNum)
			{
				m_LbFreePrice.text = Localization.Get("UI61016").Replace("%amount", costs [costs.Count-1].ToString());
			}
			else
			{
				m_LbFreePrice.text = Localization.Get("UI61016").Replace("%amount", costs [giveItemNum].ToString());
			}

			if(giveItemNum > 0)
			{
				// Integer Random.Range excludes the upper bound, so this picks UI61012 or UI61013.
				int tmpIndex = 61010 + UnityEngine.Random.Range(2,4);
				// After a multiplier prize the line names the multiplier that applies to the
				// coming prize.
				if(realItemList[giveItemNum-1].ID == "500301" || realItemList[giveItemNum-1].ID == "500302")
				{
					NPC_Talk.text = Localization.Get("UI"+tmpIndex).Replace("%double",getNowBouns(giveItemNum).ToString());
				}else
				{
					MakeTalk();
				}
			}
		}
	}

	/// <summary>
	/// Multiplies the run of multiplier prizes directly before draw _giveItemNum: 500301 doubles,
	/// 500302 multiplies by 5, and the first other item ends the run. If draws 3 and 4 were 500302
	/// and 500301, draw 5 gets 2*5 = 10; with none it stays 1.
	/// </summary>
	private int getNowBouns(int _giveItemNum)
	{
		int nowbouns = 1;

		for(int i=_giveItemNum;i>0;i--)
		{
			if(_debug) Debug.Log("I = "+i);
			if(realItemList[i-1].ID == "500301")
			{
				nowbouns = nowbouns*2;
			}else if(realItemList[i-1].ID == "500302")
			{
				nowbouns = nowbouns*5;
			}else
			{
				break;
			}
		}
	
		return nowbouns;
	}
	
	
	
	private void SendReward(Item _item)
	{
		List<Item> list = new List<Item>();
		list.Add(_item);
		// Closing the reward dialog calls NextItem.
		Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, list, false,NextItem);
	}
	
	/// <summary>
	/// Zeroes the won prize so SetShopID counts it as won, redraws its slot, shows the finger hint
	/// and moves on to the next prize.
	/// </summary>
	private void NextItem()
	{
		realItemList[giveItemNum].Amount = 0;
		SlpiList[itemgive].setItem(realItemList[giveItemNum]);
		finger.SetActiveSafe (true);
		if(giveItemNum < SlpiList.Count)
		{
			giveItemNum++;
			pickItem();
			setbuttom(true);
		}
	}
	
	private void RewardOK()
	{
		OnUndo();
		
		giveItemNum++;
		pickItem();
	}
	
	/// <summary>
	/// Places the 16 slots clockwise on the border of a 5-by-5 grid at 100-unit spacing: 0-4 across
	/// the top from (65,201) to (465,201), 5-8 down the right to (465,-199), 9-12 back along the
	/// bottom to (65,-199), 13-15 up the left to (65,101). Slots are created on the first call and
	/// reused later.
	/// </summary>
	private void MakeBlock()
	{
		Vector3 StartPos = new Vector3(65,201);
		Vector3 RightMove = new Vector3(100,0);
		Vector3 DownMove =  new Vector3(0,-100);
		
		for(int i = 0 ;i < 16; i++)
		{
			if(SlpiList.Count <= i)
			{
				GameObject tmpItem = NGUITools.AddChild(m_ItemBroad,Resources.Load("UILocal/Prefabs/Shop/UIShopLowPowerItem") as GameObject);
				if(tmpItem != null)
				{
					UIShopLowPowerItem tmpItemRs = tmpItem.GetComponent<UIShopLowPowerItem>();
					Vector3 tmpPos = StartPos;
					if(i <= 4)
					{
						tmpPos += RightMove*i;
					}else if(i <= 8)
					{
						tmpPos = tmpPos + (RightMove*4) + DownMove*(i-4);	
					}else if(i <= 12)
					{
						tmpPos = tmpPos + (RightMove*(12-i)) + DownMove*4;	
					}else
					{
						tmpPos = tmpPos + (DownMove*(16-i));	
					}
					tmpItemRs.transform.localPosition = tmpPos;
					tmpItemRs.setItem(itemList[i]);
					SlpiList.Add(tmpItemRs);
				}
			}
			else
			{
				SlpiList[i].setItem(itemList[i]);	
			}
		}
	}
	
	/// <summary>
	/// Rotates the on/off pattern one step: each light takes the next one's state and the last
	/// takes the first's saved state, so the pattern moves toward index 0.
	/// </summary>
	private void LightSwitch()
	{
		bool tmp = false;
		for(int i = 0;i< surroundlight.Length;i++)
		{
			if(i == 0)
			{
				tmp = surroundlight[i].isLight();
			}
			if(i+1>= surroundlight.Length)
			{
				surroundlight[i].setLight(tmp);
					
			}
			else
			{
				surroundlight[i].setLight(surroundlight[i+1].isLight());
			}
		}
	}
	
	/// <summary>
	/// Lights the start light at _light and turns the rest off.
	/// </summary>
	private void StartSwitch(int _light = 0)
	{
		for(int i =0 ; i < startlight.Count ; i++)
		{
			if(_light == i)
			{
				startlight[i].setLight(true);
			}
			else
			{
				startlight[i].setLight(false);
			}
		}
	}
	
	/// <summary>
	/// Same one-step rotation as LightSwitch, for the middle stars.
	/// </summary>
	private void StarSwitch()
	{
		bool tmp = false;
		for(int i = 0;i< middlestar.Length;i++)
		{
			if(i == 0)
			{
				tmp = middlestar[i].isLight();
			}
			if(i+1>= middlestar.Length)
			{
				middlestar[i].setLight(tmp);
					
			}
			else
			{
				middlestar[i].setLight(middlestar[i+1].isLight());
			}
		}
	}
	
	/// <summary>
	/// Lights slot _light and turns the rest off; -1 leaves every slot as it is, and an index
	/// outside the list turns all slots off.
	/// </summary>
	private void ItemSwitch(int _light = 0)
	{
		if(_light == -1)
		{
			return;
		}
		for(int i =0 ; i < SlpiList.Count ; i++)
		{
			if(_light == i)
			{
				SlpiList[i].setLight(true);
			}
			else
			{
				SlpiList[i].setLight(false);
			}
		}
	}
	
	/// <summary>
	/// Asks the server to confirm the next prize (oid is giveItemNum+1, the key SetShopID read it
	/// from); on refusal the shop reloads and the buttons return, otherwise fn runs.
	/// </summary>
	public void checkItem(Action fn = null)
	{
		Dictionary<string, string> dicParam = new Dictionary<string, string>
		{
			{"shop_id", BlackShopID.ToString()},
			{"oid", (giveItemNum+1).ToString()},
			{"itemid", realItemList[giveItemNum].ID.ToString()},
			{"amount", realItemList[giveItemNum].Amount.ToString()}
		};
		CUIWebService.RequestWithConnectUI("blackshop/checkitem", MiniJSON.Json.Serialize(dicParam),0.5f,true,result =>
		{
			if(!result.jsonValue.Get<bool>("bResult"))
			{
				Singleton<MainPlayer>.Instance.GetBlackShop(string.Empty,refreshblackshop);
				setbuttom(true);
			}else
			{
				if(fn != null) fn();
			}
		});
	}	
	
	/// <summary>
	/// Records the spin's purchase. On the reply it counts a spin toward the milestone reward, adds
	/// the prize times its multiplier to the inventory (multiplier items are not added), logs quest
	/// progress and, for a paid spin, deducts the clamped cost from BlackCoin.
	/// </summary>
	public void BuyItem(bool isfree = false)
	{
		Dictionary<string, string> dicParam = new Dictionary<string, string>
		{
			{"shop_id", BlackShopID.ToString()},
			{"oid", (giveItemNum+1).ToString()},
			{"itemid", realItemList[giveItemNum].ID.ToString()},
			{"amount", realItemList[giveItemNum].Amount.ToString()},
			{"time", GLib.GUtTime.DataTimeToUnixTime(DateTime.Now).ToString()},
		};
		if(isfree)
			dicParam.Add("isfree","1");
		
		CUIWebService.RequestWithConnectUI("blackshop/buyitem", MiniJSON.Json.Serialize(dicParam),0.5f,true,result=>
		{
			if(!result.jsonValue.Get<bool>("bResult"))
			{
				Singleton<Main>.Instance.Logout();
			}

			MainShop.RewardTime ++;
			MakeReward(true);

			int n = getNowBouns(giveItemNum);
			if(realItemList[giveItemNum].ID != "500301" && realItemList[giveItemNum].ID != "500302")
			{
				Singleton<MainPlayer>.Instance.AddItem(realItemList[giveItemNum].ID, realItemList[giveItemNum].Amount*n);
			}
			Singleton<MainPlayer>.Instance.QuestAddRecord(7, 10, 1);
			Singleton<MainPlayer>.Instance.QuestAddRecord(33, 10, 1);
			// Passed to callback by OnUndo to report that a draw was bought.
			isClick = true;
			if(isfree) return;
			if(!isfree)
			{
				Singleton<MainPlayer>.Instance.BlackCoin -= (uint)(costs[Math.Min(giveItemNum, costs.Count-1)]);
				m_LbNowMoney.text = Singleton<MainPlayer>.Instance.BlackCoin.ToString();
			}
		});
	}

	public void PayToRefresh()
	{
		if(_debug)	Debug.Log(GameStageNow.ToString());
		if(_debug)	Debug.Log("Ani_coin.isPlaying = "+Ani_coin.isPlaying.ToString());
		// Allowed only while idle in Normal or Stop with the coin animation stopped.
		if (GameStageNow != GameStage.Normal && GameStageNow != GameStage.Stop || Ani_coin.isPlaying)
						return;


		// The price is read from row ShopID of the shop setting table at column RefreshTimes
		// capped at 10, falling back to lower columns until a non-zero value; RefreshTimes 12
		// reads column 10 first. With RefreshTimes 0 no column is read and PayMoney stays 0.
		int tmpstage = MainShop.RefreshTimes;
		int PayMoney = 0;
		if (tmpstage > 10)
			tmpstage = 10;
		
		for (int i=tmpstage; i>0; i--)
		{
			PayMoney = CommonData.Instance.mShopSettingTable.GetValue<int>(MainShop.ShopID, i.ToString(), 0);
			if(PayMoney != 0)
				break;
		}
		
		// A positive price is charged in gems; otherwise the dialog shows the negated value and
		// uses ShopID as the currency argument.
		if(PayMoney > 0)
		{
			Singleton<CUIManager>.Instance.ShowSpendCoinDialog(string.Empty, string.Empty,Localization.Get ("UI60030"),
			                                                   Localization.Get ("UI60031").Replace("%amount",PayMoney.ToString()),new EventDelegate(delegate() {
				RefreshShop(PayMoney);
			}),null,(int)RssType.GEM,0);
		}
		else
		{
			Singleton<CUIManager>.Instance.ShowSpendCoinDialog(string.Empty, string.Empty,Localization.Get ("UI60030"),
			                                                   Localization.Get ("UI60031").Replace ("%amount", (-1*PayMoney).ToString ()),new EventDelegate(delegate() {
				RefreshShop(PayMoney);
			}),null,MainShop.ShopID,0);
		}
	}

	/// <summary>
	/// Deducts the price locally before asking the server: a positive pay needs Gem at least pay,
	/// zero or negative pay needs Gem strictly above its absolute value, and a shortfall opens the
	/// no-money dialog.
	/// </summary>
	public void RefreshShop(int pay = 0)
	{
		Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_ShopRefresh");
		bool status = true;
		int moneytype = (int)RssType.GEM;
		if (pay != 0 && pay > 0) 
		{
			if(Singleton<MainPlayer>.Instance.Gem >= Convert.ToUInt32(pay))
			{
				Singleton<MainPlayer>.Instance.ChangeGem(0, Convert.ToUInt32(pay));
				Singleton<MainPlayer>.Instance.fnUpdateUI();
			}
			else
			{
				status = false;	
				moneytype = (int)RssType.GEM;
			}	
		}
		else
		{
			moneytype = (int)RssType.GEM;
			uint _price = Convert.ToUInt32(Math.Abs (pay));
			if(Singleton<MainPlayer>.Instance.Gem > _price)
			{
				Singleton<MainPlayer>.Instance.ChangeGem(0, _price);
			}
			else
			{
				status = false;	
			}
		}
		
		
		if (!status)
		{
			Singleton<CUIManager>.Instance.ShowNoMoneyDialog(null, moneytype);
		}
		else
		{



			// The server refresh is requested only for shop 2; each shopN key in the reply
			// replaces or adds the cached JSON for shop N, then the window reloads from it.
			if(MainShop.ShopID == 2)
			{

				Dictionary<string, string> dicParam = new Dictionary<string, string>
				{
					{"shop_id", "0"},
					{"doupdate", "1"},
					{"refreshtime", MainShop.m_LastUpdateTime.ToString()}
				};
				CUIWebService.RequestWithConnectUI("blackshop/RefreshBlackShop", MiniJSON.Json.Serialize(dicParam), true,true,new Action<WebService.CWebServiceResult>((result) =>
				{
					if (result.IsTimeout || result.IsError)
						return;
					Dictionary<string, object> jsonMap = result.jsonValue.GetMap();
					foreach (KeyValuePair<string, object> i in jsonMap)
					{
						string value = i.Value.ToString();
						int key = int.Parse(i.Key.Replace("shop", string.Empty));
						if(_debug)	Debug.Log("shopkey = "+key.ToString());
						if (Singleton<MainPlayer>.Instance.Shopcontent.ContainsKey(key))
						{
							Singleton<MainPlayer>.Instance.Shopcontent[key] = value;
						}
						else
						{
							Singleton<MainPlayer>.Instance.Shopcontent.Add(key, value);
						}
					}
					Singleton<MainPlayer>.Instance.QuestAddRecord(7, 14, 1);
					Singleton<MainPlayer>.Instance.QuestAddRecord(33, 14, 1);
					
					SetShopID(2,1,3);
				}));

			}
		}
	}

	/// <summary>
	/// Free-spin label: empty when no free spins are configured, red when all are used, green with
	/// the remaining count and the red point when one is ready, otherwise the cooldown as HH:MM:SS.
	/// </summary>
	private void RefreshTimer()
	{

		int tmpsec = Singleton<MainPlayer>.Instance.BlackshipCountDown ();
		int FreeTimes = int.Parse(CommonData.Instance.GetSetting("BlackShipNormalFree"));
		bool ShowNumber = false;
		if (FreeTimes == 0)
		{
			m_LbFreeTime.text = string.Empty;
		}
		else if (Singleton<MainPlayer>.Instance.blackshipFree == FreeTimes)
		{
			m_LbFreeTime.text = Singleton<CUIManager>.Instance.redlb + Localization.Get ("UI90005");
			m_Redpoint.SetActiveType(false);
		}
		else if (tmpsec <= 0 && Singleton<MainPlayer>.Instance.blackshipFree < FreeTimes)
		{
			int restFree = FreeTimes - Singleton<MainPlayer>.Instance.blackshipFree;
			m_LbFreeTime.text = Singleton<CUIManager>.Instance.greenlb + Localization.Get ("UI90037").Replace ("%playercount", Convert.ToString(restFree)).Replace ("%maxcount", Convert.ToString(CommonData.Instance.GetSetting("BlackShipNormalFree")));
			m_Redpoint.SetActiveType(true);
			ShowNumber = true;
		}else
		{
			TimeSpan tmpts = TimeSpan.FromSeconds(tmpsec);
			string answer = string.Format("{0:D2}:{1:D2}:{2:D2}", 
			                              tmpts.Hours, 
			                              tmpts.Minutes, 
			                              tmpts.Seconds);
			m_LbFreeTime.text = Singleton<CUIManager>.Instance.greenlb + Localization.Get("UI90006").Replace("%time",answer);
			m_Redpoint.SetActiveType(false);
		}

		// While a free spin is ready the price label shows the free text instead of the draw cost.
		if (costs.Count > 0) {
			if (!ShowNumber) {
				if(costs.Count <= giveItemNum)
				{
					m_LbFreePrice.text = Localization.Get ("UI61016").Replace ("%amount",  costs [costs.Count-1].ToString ());
				}else
				{
					m_LbFreePrice.text = Localization.Get ("UI61016").Replace ("%amount",costs [giveItemNum].ToString ());
				}
			} else {
				m_LbFreePrice.text = Localization.Get ("UI90011");
			}
		}

		Singleton<CUIManager>.Instance.UpdateHintUI (HintType.eBlackshop);
		
	}

	/// <summary>
	/// Picks a random line from the shop's talk list, or an empty string when it has none.
	/// </summary>
	private string GetTalk()
	{
		List<string> tlist = MainShop.ShopTalk;

		if (tlist.Count == 0)
			return string.Empty;
		System.Random r = new System.Random();
		
		return tlist [r.Next(0,tlist.Count)];
	}

	public void MakeTalk()
	{
		NPC_Talk.text = GetTalk ();
	}

	/// <summary>
	/// Writes the shop's item list back to Shopcontent as JSON: 24 numbered uid/itemID/amount
	/// triples, zero-filled past the list's end, plus the manual refresh count and last update
	/// time.
	/// </summary>
	public void ShopItemToData()
	{
		Dictionary<string, string> map = new Dictionary<string, string> ();
		
		for (int i=1; i<25; i++)
		{
			if (MainShop.shopitemlist.Count >= i)
			{
				map.Add ("uid" + i.ToString (), MainShop.shopitemlist [i-1].m_iShopItemID.ToString ());
				map.Add ("itemID" + i.ToString (), MainShop.shopitemlist [i-1].m_iItemid.ToString ());
				map.Add ("amount" + i.ToString (), MainShop.shopitemlist [i-1].m_iAmount.ToString ());
			}	
			else
			{
				map.Add ("uid" + i.ToString (), "0");
				map.Add ("itemID" + i.ToString (), "0");
				map.Add ("amount" + i.ToString (), "0");
			}
		}
		map.Add("manualupdate", MainShop.RefreshTimes.ToString());
		map.Add("lastupdatetime", MainShop.m_LastUpdateTime.ToString());
		
		string str = MiniJSON.Json.Serialize (map);
		
		Singleton<MainPlayer>.Instance.Shopcontent[MainShop.ShopID] = str;
	}
	
	public override string GetPath()
	{
		return "UILocal/Prefabs/Shop/UIShopLowPower";
	}

	/// <summary>
	/// Refuses to close mid-spin (any stage other than Normal and Stop) and returns false.
	/// Otherwise it requests fresh shop data without a callback, tells callback whether a draw was
	/// bought, and closes.
	/// </summary>
	public override bool OnUndo()
	{		
		Singleton<CUIManager>.Instance.UpdateHintUI (HintType.eBlackshop);
		if (GameStageNow != GameStage.Stop && GameStageNow != GameStage.Normal)
			return false;	
		else
		{
			Singleton<MainPlayer>.Instance.GetBlackShop(string.Empty,null);
			if (callback != null)
				callback(isClick);
		}

		OnClose ();

		return true;
	}
}
