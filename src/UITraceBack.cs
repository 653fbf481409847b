/*
 * Drives the trace-back event window, which has three tabs in a wrap on the left: a reward page, a
 * login quest list and a charge quest list. Initialize builds the tabs and the countdown, and
 * fills the free and paid reward item lists from the gift and buy tables, picked by the player's
 * level. Each tab has a hint callback kept in m_LeftHint, and RefreshLeftHint reruns these after
 * each server reply that changes player state. Quest lists are sorted by record state and drawn
 * into pooled rows. The three Send methods post to the server and update MainPlayer flags and
 * records before redrawing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITraceBack : CUIWindow
{
	public UIButton CloseButton;

	public UIScrollView m_LeftScrollView;
	public UIWrapContent m_LeftWrap;
	/// <summary>
	/// Index of the highlighted left tab; 0 matches the reward tab that Initialize shows first.
	/// </summary>
	int m_iSelectIndex = 0;
	/// <summary>
	/// Seconds gathered since the last countdown redraw; Update resets it once it reaches one
	/// second.
	/// </summary>
	float m_fTimer = 0;
	public UILabel m_CountDown;
	/// <summary>
	/// Event end time: the trace-back start time plus the TraceBackDurationDay setting, in days.
	/// </summary>
	DateTime m_EndDay = new DateTime();

	public UILabel m_Tip;

	// 奖励
	public GameObject m_Reward;
	public UILoadCommon[] m_RewardItemParent;
	List<ItemSlot> m_RewardItem;
	public GameObject m_RewardReceive;
	/// <summary>
	/// Cached gift table row for the free reward; 0 means GetRewardReceiveLevel has not looked it
	/// up yet.
	/// </summary>
	int m_iRewardReceiveLevel = 0;
	public UIButton m_RewardReceiveButton;
	public GameObject m_RewardBuy;
	/// <summary>
	/// Cached buy table row for the paid pack; 0 means GetRewardBuyLevel has not looked it up yet.
	/// </summary>
	int m_iRewardBuyLevel = 0;
	public UILabel m_RewardBuyFakePrice;
	public UILabel m_RewardBuyPrice;
	public UIButton m_RewardBuyButton;
	public UILabel m_RewardBuyButtonLabel;

	TraceBackType m_eCurType;
	// 任务
	public GameObject m_Quest;
	public UIPanel m_QuestPanel;
	public UIScrollView m_QuestScroll;
	public UIWrapContent m_QuestWrap;
	public SpringPanel m_QuestSpring;
	/// <summary>
	/// Starting local position of the quest scroll, stored by the first ShowQuest; Vector3.zero
	/// means it is not stored yet.
	/// </summary>
	Vector3 m_QuestScrollPos = Vector3.zero;

	/// <summary>
	/// Makes the event-ended message and lobby refresh happen once, while SetCountDown keeps
	/// running every second.
	/// </summary>
	bool m_bShowEnd = false;

	/// <summary>
	/// Loads the ItemSlot prefab on first use and keeps it in m_ItemSlot.
	/// </summary>
	GameObject goItemSlot
	{
		get
		{
			if (m_ItemSlot == null)
			{
				m_ItemSlot = (GameObject)Resources.Load("UILocal/Prefabs/ItemSlot", typeof(GameObject));
			}
			return m_ItemSlot;
		}
	}
	GameObject m_ItemSlot = null;


	/// <summary>
	/// Maps each tab's notify hint to the callback that decides whether it is lit. It is keyed by
	/// the hint, so a wrap item that is initialized again replaces its entry instead of adding one.
	/// </summary>
	Dictionary<CUIHint, System.Action<CUIHint>> m_LeftHint = new Dictionary<CUIHint, Action<CUIHint>>();

	List<Item> m_RewardReceiveItemList = new List<Item>();
	List<Item> m_RewardBuyItemList = new List<Item>();

	public override void Initialize()
	{
		m_LeftScrollView.enabled = false;

		// With maxIndex 0 and minIndex -2 the wrap holds three tabs at positions 0, -1 and -2,
		// which Mathf.Abs below turns into indices 0, 1 and 2.
		m_LeftWrap.maxIndex = 0;
		m_LeftWrap.minIndex = -2;
		m_LeftWrap.onInitializeItem = (go, wrapindex, pos) =>
		{
			System.Action click = null;
			string text = string.Empty;
			int index = Mathf.Abs(pos);
			System.Action<CUIHint> hint = null;
			switch (index)
			{
				case 0:
					click = ShowReward;
					text = Localization.Get("UI270002");
					hint = (ui) =>
					{
						// Lit while the free reward has not been taken or the paid pack has not
						// been bought.
						ui.SetActiveType(!Singleton<MainPlayer>.Instance.traceBackReceive || !Singleton<MainPlayer>.Instance.traceBackBuy);
					};
					break;
				case 1:
					click = ShowLoginQuest;
					text = Localization.Get("UI270003");
					hint = (ui) =>
					{
						bool yes = false;
						// The tab index is used as the record key, which lines up with
						// TraceBackType.Login (1) here and with Charge (2) below. The hint is lit
						// when any stored login value equals 1.
						if (Singleton<MainPlayer>.Instance.traceBackRecord.m_Record.ContainsKey(index))
						{
							foreach (int value in Singleton<MainPlayer>.Instance.traceBackRecord.m_Record[index].Values)
							{
								if (value == 1)
								{
									yes = true;
									break;
								}
							}
						}
						ui.SetActiveType(yes);
					};
					break;
				case 2:
					click = ShowChargeQuest;
					text = Localization.Get("UI270004");
					hint = (ui) =>
					{
						bool yes = false;
						foreach (var id in CommonData.Instance.mTraceBackCharge.GetIDList())
						{
							// Received quests are skipped. Any other quest whose Charge threshold
							// is covered by money charged since the event baseline (ChargeMoney
							// minus traceBackCharge) lights the hint: ChargeMoney 300,
							// traceBackCharge 200 and a threshold of 100 give 100 ≥ 100, so it is
							// lit.
							if (Singleton<MainPlayer>.Instance.traceBackRecord.m_Record.ContainsKey(index)
								&& Singleton<MainPlayer>.Instance.traceBackRecord.m_Record[index].ContainsKey(id)
								&& Singleton<MainPlayer>.Instance.traceBackRecord.m_Record[index][id] == (int)TraceBackRecord.Result.Received)
							{
								continue;
							}
							int value = CommonData.Instance.mTraceBackCharge.GetValue<int>(id, "Charge");
							if (Singleton<MainPlayer>.Instance.ChargeMoney - Singleton<MainPlayer>.Instance.traceBackCharge >= value)
							{
								yes = true;
								break;
							}
						}
						ui.SetActiveType(yes);
					};
					break;
			}
			UIButton button = go.GetComponent<UIButton>();
			button.onClick.Clear();
			button.onClick.Add(new EventDelegate(() =>
			{
				// Clicking the current tab does nothing. Otherwise every tab gets the normal
				// sprite and this one the selected sprite before its page is shown.
				if (m_iSelectIndex != index)
				{
					m_iSelectIndex = index;
					for (int i = 0; i < m_LeftWrap.transform.childCount; i++)
					{
						m_LeftWrap.transform.GetChild(i).GetComponent<UIButton>().normalSprite = "ID_button_p08a";
					}
					button.normalSprite = "ID_button_p08a_1";

					if (click != null)
					{
						click();
					}
				}
			}));
			go.transform.Find("Label").GetComponent<UILabel>().text = text;
			var ui = go.transform.Find("Notify").GetComponent<CUIHint>();
			if (m_LeftHint.ContainsKey(ui))
			{
				m_LeftHint[ui] = hint;
			}
			else
			{
				m_LeftHint.Add(ui, hint);
			}
			// The hint is evaluated at once, so a freshly laid-out tab shows its state without
			// waiting for RefreshLeftHint.
			if (hint != null)
			{
				hint(ui);
			}
		};
		m_LeftWrap.Init();
		// Marks the first tab as selected, to match m_iSelectIndex 0 and the reward page shown
		// below.
		for (int i = 0; i < m_LeftWrap.transform.childCount; i++)
		{
			m_LeftWrap.transform.GetChild(i).GetComponent<UIButton>().normalSprite = i == 0 ? "ID_button_p08a_1" : "ID_button_p08a";
		}

		int iDeadlineDay = int.Parse(CommonData.Instance.GetSetting("TraceBackDurationDay"));
		m_EndDay = Singleton<MainPlayer>.Instance.traceBackStartTime.AddDays(iDeadlineDay);
		SetCountDown();

		// One ItemSlot per reward parent; ShowItemIcon fills these from either the receive list or
		// the buy list.
		m_RewardItem = new List<ItemSlot>(m_RewardItemParent.Length);
		for (int i = 0; i < m_RewardItemParent.Length; i++)
		{
			m_RewardItem.Add(m_RewardItemParent[i].transform.Find("ItemSlot").GetComponent<ItemSlot>());
		}

		// Both item lists must be filled before ShowItemIcon runs near the end of this method.
		SetRewardReceive();
		SetRewardBuy();
		RefreshRewardUI();

		m_RewardReceiveButton.onClick.Clear();
		m_RewardReceiveButton.onClick.Add(new EventDelegate(() =>
		{
			if (!Singleton<MainPlayer>.Instance.traceBackReceive)
			{
				SendReceiveReward();
			}
		}));
		m_RewardBuyButton.onClick.Clear();
		m_RewardBuyButton.onClick.Add(new EventDelegate(() =>
		{
			if (!Singleton<MainPlayer>.Instance.traceBackBuy)
			{
				SendBuyReward();
			}
		}));

		ShowReward();
		// Until the free reward is taken its items are shown; after that the paid pack's items are
		// shown.
		ShowItemIcon(!Singleton<MainPlayer>.Instance.traceBackReceive);

		// Puts the scrolled panels one depth above the window so they draw over it.
		m_LeftScrollView.panel.depth = Depth + 1;
		m_QuestPanel.depth = Depth + 1;

		CloseButton.onClick.Add(new EventDelegate(OnClose));

		// When the window is shown again while the charge tab is open, for instance after
		// returning from the store, hints and charge quests are recomputed so new charges appear.
		onShow.Add(() =>
		{
			if (m_eCurType == TraceBackType.Charge)
			{
				RefreshLeftHint();
				ShowQuest(m_eCurType);
			}
		});
	}
	
	/// <summary>
	/// Reruns each tab's hint callback; called after each server reply that changes reward or quest
	/// state.
	/// </summary>
	void RefreshLeftHint()
	{
		foreach (var kv in m_LeftHint)
		{
			if (kv.Value != null)
			{
				kv.Value(kv.Key);
			}
		}
	}

	void RefreshRewardUI()
	{
		// Before the free reward is claimed, only the claim panel shows. Afterwards the paid panel
		// shows with its prices, and once the pack is bought its button is disabled, greyed and
		// stops scaling.
		if (!Singleton<MainPlayer>.Instance.traceBackReceive)
		{
			m_RewardReceive.SetActiveSafe(true);
			m_RewardBuy.SetActiveSafe(false);
		}
		else
		{
			int iLevel = GetRewardBuyLevel();
			m_RewardBuyFakePrice.text = CommonData.Instance.mTraceBackBuy.GetValue<string>(iLevel, "FakePrice");
			m_RewardBuyPrice.text = CommonData.Instance.mTraceBackBuy.GetValue<string>(iLevel, "Price");

			m_RewardReceive.SetActiveSafe(false);
			m_RewardBuy.SetActiveSafe(true);

			if (Singleton<MainPlayer>.Instance.traceBackBuy)
			{
				m_RewardBuyButtonLabel.text = Localization.Get("UI270011");
				m_RewardBuyButton.enabled = false;
				m_RewardBuyButton.normalSprite = "ID_button_p03a";
				m_RewardBuyButton.GetComponent<UIButtonScale>().enabled = false;
			}
			else
			{
				m_RewardBuyButtonLabel.text = Localization.Get("UI270010");
				m_RewardBuyButton.enabled = true;
				m_RewardBuyButton.normalSprite = "ID_button_p01";
				m_RewardBuyButton.GetComponent<UIButtonScale>().enabled = true;
			}
		}
	}

	/// <summary>
	/// Finds the largest gift table id not above the trace-back level, or the player level when
	/// traceBackLevel is 0 or less, starting from 1, and caches it. For example, ids 1, 10 and 20
	/// with level 15 give 10, and ids 5 and 10 with level 3 leave it at 1.
	/// </summary>
	int GetRewardReceiveLevel()
	{
		if (m_iRewardReceiveLevel == 0)
		{
			int iCurLevel = Singleton<MainPlayer>.Instance.traceBackLevel > 0 ? Singleton<MainPlayer>.Instance.traceBackLevel : Singleton<MainPlayer>.Instance.Level;
			m_iRewardReceiveLevel = 1;
			foreach (var id in CommonData.Instance.mTraceBackGift.GetIDList())
			{
				if (id <= iCurLevel && id > m_iRewardReceiveLevel)
				{
					m_iRewardReceiveLevel = id;
				}
			}
		}
		return m_iRewardReceiveLevel;
	}

	void SetRewardReceive()
	{
		int iLevel = GetRewardReceiveLevel();
		if (CommonData.Instance.mTraceBackGift.HasKey(iLevel))
		{
			int iDeadline = CommonData.Instance.mTraceBackGift.GetValue<int>(iLevel, "Deadline");
			// The days counted are capped at traceBackDay, and each item amount is Value times
			// those days: Value 50, Deadline 7 and traceBackDay 3 give 150.
			if (iDeadline > Singleton<MainPlayer>.Instance.traceBackDay)
			{
				iDeadline = Singleton<MainPlayer>.Instance.traceBackDay;
			}
			// Reads ItemID1/Value1, ItemID2/Value2 and so on until the table lacks either column;
			// empty ids and values of 0 or less are skipped.
			for (int i = 1; CommonData.Instance.mTraceBackGift.HasLabel("ItemID" + i) && CommonData.Instance.mTraceBackGift.HasLabel("Value" + i); i++)
			{
				string sItemID = CommonData.Instance.mTraceBackGift.GetValue<string>(iLevel, "ItemID" + i);
				int iValue = CommonData.Instance.mTraceBackGift.GetValue<int>(iLevel, "Value" + i);
				if (!string.IsNullOrEmpty(sItemID) && iValue > 0)
				{
					m_RewardReceiveItemList.Add(new Item(sItemID, iValue * iDeadline));
				}
			}
		}
	}

	/// <summary>
	/// Same lookup as GetRewardReceiveLevel, run against the buy table and cached separately.
	/// </summary>
	int GetRewardBuyLevel()
	{
		if (m_iRewardBuyLevel == 0)
		{
			int iCurLevel = Singleton<MainPlayer>.Instance.traceBackLevel > 0 ? Singleton<MainPlayer>.Instance.traceBackLevel : Singleton<MainPlayer>.Instance.Level;
			m_iRewardBuyLevel = 1;
			foreach (var id in CommonData.Instance.mTraceBackBuy.GetIDList())
			{
				if (id <= iCurLevel && id > m_iRewardBuyLevel)
				{
					m_iRewardBuyLevel = id;
				}
			}
		}
		return m_iRewardBuyLevel;
	}

	/// <summary>
	/// Builds the paid pack's items in the same way as SetRewardReceive, from the buy table.
	/// </summary>
	void SetRewardBuy()
	{
		int iLevel = GetRewardBuyLevel();
		if (CommonData.Instance.mTraceBackBuy.HasKey(iLevel))
		{
			int iDeadline = CommonData.Instance.mTraceBackBuy.GetValue<int>(iLevel, "Deadline");
			if (iDeadline > Singleton<MainPlayer>.Instance.traceBackDay)
			{
				iDeadline = Singleton<MainPlayer>.Instance.traceBackDay;
			}
			for (int i = 1; CommonData.Instance.mTraceBackBuy.HasLabel("ItemID" + i) && CommonData.Instance.mTraceBackBuy.HasLabel("Value" + i); i++)
			{
				string sItemID = CommonData.Instance.mTraceBackBuy.GetValue<string>(iLevel, "ItemID" + i);
				int iValue = CommonData.Instance.mTraceBackBuy.GetValue<int>(iLevel, "Value" + i);
				if (!string.IsNullOrEmpty(sItemID) && iValue > 0)
				{
					m_RewardBuyItemList.Add(new Item(sItemID, iValue * iDeadline));
				}
			}
		}
	}

	
	void ShowItemIcon(bool show_receive)
	{
		List<Item> itemList = null;
		if (show_receive)
		{
			itemList = m_RewardReceiveItemList;
		}
		else
		{
			itemList = m_RewardBuyItemList;
		}

		// Slots beyond the list's length are hidden, so a short list leaves the trailing slots
		// empty.
		for (int i = 0, imax = m_RewardItem.Count; i < imax; i++)
		{
			var slot = m_RewardItem[i];
			if (i < itemList.Count)
			{
				m_RewardItem[i].SetItem(itemList[i]);
			}
			else
			{
				m_RewardItem[i].Hide();
			}
		}
	}

	void Update()
	{
		m_fTimer += Time.deltaTime;
		if (m_fTimer >= 1.0f)
		{
			m_fTimer = 0;
			SetCountDown();
		}
	}

	/// <summary>
	/// Hours include whole days, so 1 day, 2 hours, 3 minutes and 4 seconds show as 26:03:04.
	/// </summary>
	void SetCountDown()
	{
		TimeSpan ts = m_EndDay - DateTime.Now;
		
		string time = (ts.Days * 24 + ts.Hours) + ":"
			+ ts.Minutes.ToString("00") + ":"
			+ ts.Seconds.ToString("00");

		m_CountDown.text = Localization.Get("UI270005").Replace("%time", time);
		// Once the end has passed, the text is pinned to zero, the event is closed for the player,
		// the lobby buttons are refreshed, and a message is shown whose confirm closes this
		// window.
		if (ts.TotalSeconds < 0.0f)//End
		{
			m_CountDown.text = Localization.Get("UI270005").Replace("%time", "0:00:00");

			if (!m_bShowEnd)
			{
				m_bShowEnd = true;

				Singleton<MainPlayer>.Instance.traceBackOpen = false;
				if (UILobby.Instance)
				{
					UILobby.Instance.RefreshLobbyButton();
				}

				Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI1025"),
					new EventDelegate(() =>
				  {
					  OnClose();
				  }));
			}
		}
	}

	/// <summary>
	/// The page tip comes from the free reward row's Tip column, even while the paid panel is
	/// showing.
	/// </summary>
	void ShowReward()
	{
		m_eCurType = TraceBackType.Gift;
		int iLevel = GetRewardReceiveLevel();
		m_Tip.text = Localization.Get(CommonData.Instance.mTraceBackGift.GetValue<string>(iLevel, "Tip"));

		m_Reward.SetActiveSafe(true);
		m_Quest.SetActiveSafe(false);
	}

	void ShowLoginQuest()
	{
		ShowQuest(TraceBackType.Login);
	}

	void ShowChargeQuest()
	{
		ShowQuest(TraceBackType.Charge);
	}

	/// <summary>
	/// Shows the login or charge quest list; any other type returns before anything changes. The
	/// tip comes from the first row the table yields.
	/// </summary>
	void ShowQuest(TraceBackType type)
	{
		m_eCurType = type;

		GUtTableKey1<int> table = null;
		if (type == TraceBackType.Login)
		{
			table = CommonData.Instance.mTraceBackLogin;
		}
		else if (type == TraceBackType.Charge)
		{
			table = CommonData.Instance.mTraceBackCharge;
		}
		else
			return;

		foreach (var id in table.GetIDList())
		{
			m_Tip.text = Localization.Get(table.GetValue<string>(id, "Tip"));
			break;
		}

		// When the player has a record for this type, it is the same dictionary held by
		// MainPlayer, so the charge step below writes CanReceive into it. Otherwise a new
		// dictionary is used for this call only.
		Dictionary<int, int> record = null;
		if (Singleton<MainPlayer>.Instance.traceBackRecord.m_Record.ContainsKey((int)type))
		{
			record = Singleton<MainPlayer>.Instance.traceBackRecord.m_Record[(int)type];
		}
		if (type == TraceBackType.Charge)
		{
			foreach (var id in table.GetIDList())
			{
				int iCharge = table.GetValue<int>(id, "Charge");
				// A Received quest stays Received; any other quest whose threshold is met by
				// charges since the baseline becomes CanReceive.
				if (Singleton<MainPlayer>.Instance.ChargeMoney - Singleton<MainPlayer>.Instance.traceBackCharge >= iCharge)
				{
					if (record == null)
					{
						record = new Dictionary<int, int>();
					}
					if (record.ContainsKey(id))
					{
						if (record[id] != (int)TraceBackRecord.Result.Received)
						{
							record[id] = (int)TraceBackRecord.Result.CanReceive;
						}
					}
					else
					{
						record.Add(id, (int)TraceBackRecord.Result.CanReceive);
					}
				}
			}
		}

		m_Reward.SetActiveSafe(false);
		m_Quest.SetActiveSafe(true);

		// The first call remembers where the scroll starts; later calls spring the list back to
		// that position.
		if (m_QuestScrollPos == Vector3.zero)
		{
			m_QuestScrollPos = m_QuestScroll.transform.localPosition;
		}
		else
		{
			m_QuestSpring.target = m_QuestScrollPos;
			m_QuestSpring.strength = 1000;
			m_QuestSpring.enabled = true;
		}

		List<int> list = new List<int>(table.Count());
		foreach (var id in table.GetIDList())
		{
			list.Add(id);
		}
		// Orders CanReceive first, then quests with no record, then the rest, with equal states
		// sorted by ascending id. For example, 3 as CanReceive, 1 as Received and 2 with no record
		// sort as 3, 2, 1.
		list.Sort((x, y) =>
		{
			TraceBackRecord.Result xResult = TraceBackRecord.Result.NoRecord;
			TraceBackRecord.Result yResult = TraceBackRecord.Result.NoRecord;
			if (record != null)
			{
				if (record.ContainsKey(x))
				{
					xResult = (TraceBackRecord.Result)record[x];
				}
				if (record.ContainsKey(y))
				{
					yResult = (TraceBackRecord.Result)record[y];
				}
			}
			if (xResult != yResult)
			{
				if (xResult == TraceBackRecord.Result.CanReceive)
				{
					return -1;
				}
				else if (yResult == TraceBackRecord.Result.CanReceive)
				{
					return 1;
				}
				else if (xResult == TraceBackRecord.Result.NoRecord)
				{
					return -1;
				}
				else if (yResult == TraceBackRecord.Result.NoRecord)
				{
					return 1;
				}
				else
					return x - y;
			}
			else
				return x - y;
		});

		m_QuestWrap.maxIndex = 0;
		// The wrap spans positions 0 down to -(count-1), and scrolling is enabled only for more
		// than two rows.
		m_QuestWrap.minIndex = -(list.Count - 1);
		m_QuestScroll.enabled = list.Count > 2;

		for (int i = 0, imax = list.Count; i < imax; i++)
		{
			GameObject go = null;
			// Existing rows are reused, and extra rows are cloned from the first child and placed
			// itemSize apart going down. Rows past the list's end are hidden in the loop below.
			if (i < m_QuestWrap.transform.childCount)
			{
				go = m_QuestWrap.transform.GetChild(i).gameObject;
			}
			else
			{
				go = NGUITools.AddChild(m_QuestWrap.gameObject, m_QuestWrap.transform.GetChild(0).gameObject);
				go.transform.localPosition = new Vector3(0, -i * m_QuestWrap.itemSize, 0);
			}
			SetQuest(go, i, list, record, table);
		}
		for (int i = list.Count, imax = m_QuestWrap.transform.childCount; i < imax; i++)
		{
			m_QuestWrap.transform.GetChild(i).gameObject.SetActiveSafe(false);
		}
	}

	void SetQuest(GameObject go, int index, List<int> list, Dictionary<int, int> record, GUtTableKey1<int> table)
	{
		// index is a row position from ShowQuest, not an id; it is mapped through the sorted list
		// to the quest id.
		int id = Mathf.Abs(index);
		if (id >= list.Count)
		{
			go.SetActiveSafe(false);
			return;
		}

		go.SetActiveSafe(true);
		id = list[id];

		// Both flags stay false when the quest has no record.
		bool bReceived = false;
		if (record != null && record.ContainsKey(id))
		{
			bReceived = record[id] == (int)TraceBackRecord.Result.Received;
		}
		bool bFinished = false;
		if (record != null && record.ContainsKey(id))
		{
			bFinished = (TraceBackRecord.Result)record[id] == TraceBackRecord.Result.CanReceive;
		}

		go.transform.Find("Name").GetComponent<UILabel>().text = Localization.Get(table.GetValue<string>(id, "TitleID"));
		Transform trans = go.transform.Find("Grid");
		GameObject goItemSlot = (GameObject)Resources.Load("UILocal/Prefabs/ItemSlot", typeof(GameObject));
		int iRewardID = table.GetValue<int>(id, "RewardID");
		List<Item> rewardList = CommonData.Instance.GetRewardList(iRewardID);
		// Reward slots under Grid are pooled the same way as quest rows, with new ones cloned from
		// the ItemSlot prefab at 0.9 scale, and the grid is repositioned once all are set.
		for (int i = 0, imax = rewardList.Count; i < imax; i++)
		{
			GameObject gos = null;
			if (i < trans.childCount)
			{
				gos = trans.GetChild(i).gameObject;
			}
			else
			{
				gos = NGUITools.AddChild(trans.gameObject, goItemSlot);
				gos.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
			}
			gos.GetComponent<ItemSlot>().SetItem(rewardList[i]);
			gos.SetActiveSafe(true);
		}
		for (int i = rewardList.Count, imax = trans.childCount; i < imax; i++)
		{
			GameObject gos = trans.GetChild(i).gameObject;
			gos.SetActiveSafe(false);
		}
		trans.GetComponent<UIGrid>().Reposition();

		UIButton button = go.transform.Find("Button").GetComponent<UIButton>();
		// The button is hidden once the quest is received; the login case below overrides this and
		// shows it only when the quest is claimable.
		button.gameObject.SetActiveSafe(!bReceived);
		button.onClick.Clear();
		button.onClick.Add(new EventDelegate(() =>
		{
			// bFinished is captured when the row is drawn, so a click claims only if the quest was
			// claimable then. An unfinished charge quest opens the store instead, and an
			// unfinished login quest does nothing.
			if (bFinished)
			{
				SendRecevieQuest((int)m_eCurType, id);
			}
			else
			{
				switch (m_eCurType)
				{
					case TraceBackType.Login:
						break;
					case TraceBackType.Charge:
						Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore");
						break;
				}
			}
		}));

		UILabel stateLabel = go.transform.Find("State").GetComponent<UILabel>();
		string strButtonLabel = string.Empty;
		switch (m_eCurType)
		{
			case TraceBackType.Login:
				// The label shows while a quest is unfinished or received. For a received quest
				// both branches below run, and the received text and red colour win.
				stateLabel.gameObject.SetActiveSafe(!bFinished || bReceived);
				if (!bFinished)
				{
					stateLabel.text = Localization.Get("UI270012");
					stateLabel.color = new Color(0, 234.0f / 255.0f, 1);
				}
				if (bReceived)
				{
					stateLabel.text = Localization.Get("UI270013");
					stateLabel.color = Color.red;
				}

				button.gameObject.SetActiveSafe(bFinished);
				go.transform.Find("Button/Label").GetComponent<UILabel>().text = Localization.Get("UI270007");
				go.transform.Find("Progress").GetComponent<UILabel>().text = string.Empty;
				break;
			case TraceBackType.Charge:
				stateLabel.gameObject.SetActiveSafe(bReceived);
				if (bReceived)
				{
					stateLabel.text = Localization.Get("UI270013");
					stateLabel.color = Color.red;
				}

				if (bFinished)
				{
					go.transform.Find("Button/Label").GetComponent<UILabel>().text = Localization.Get("UI270007");
				}
				else
				{
					go.transform.Find("Button/Label").GetComponent<UILabel>().text = Localization.Get("UI270014");
				}

				// Progress is the money charged since the baseline, clamped to the range from 0 to
				// the target: ChargeMoney 350, traceBackCharge 200 and target 100 show (100/100).
				int iCur = Singleton<MainPlayer>.Instance.ChargeMoney - Singleton<MainPlayer>.Instance.traceBackCharge;
				int iTarget = table.GetValue<int>(id, "Charge");
				if (iCur < 0)
					iCur = 0;
				if (iCur > iTarget)
					iCur = iTarget;
				go.transform.Find("Progress").GetComponent<UILabel>().text = "(" + iCur + "/" + iTarget + ")";
				break;
		}
	}

	/// <summary>
	/// On success the reward dialog shows the prepared free items and the receive flag is set. The
	/// panel then switches to the paid pack, whose items ShowItemIcon(false) shows.
	/// </summary>
	void SendReceiveReward()
	{
		CUIWebService.RequestWithConnectUI("player/tracebackreward", "{}", true, true, result =>
		{
			Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, m_RewardReceiveItemList, true);
			Singleton<MainPlayer>.Instance.traceBackReceive = true;
			RefreshRewardUI();
			RefreshLeftHint();
			ShowItemIcon(!Singleton<MainPlayer>.Instance.traceBackReceive);
		}, null);
	}

	void SendBuyReward()
	{
		int iLevel = GetRewardBuyLevel();
		int iValue = CommonData.Instance.mTraceBackBuy.GetValue<int>(iLevel, "Price");
		// The gem balance is checked against the Price column before any request. On success, the
		// balance is taken from the reply's gem field when that field is present.
		if (Singleton<MainPlayer>.Instance.Gem < iValue)
		{
			Singleton<CUIManager>.Instance.ShowNoGemDialog((System.Action)null);
			return;
		}

		CUIWebService.RequestWithConnectUI("player/tracebackbuy", "{}", true, true, result =>
		{
			Dictionary<string, object> map = result.jsonValue.GetMap();
			if (map != null)
			{
				if (map.ContainsKey("gem"))
				{
					Singleton<MainPlayer>.Instance.Gem = Convert.ToUInt32(map["gem"]);
				}
				if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
				{
					Singleton<MainPlayer>.Instance.fnUpdateUI();
				}
			}
			Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, m_RewardBuyItemList, true);
			Singleton<MainPlayer>.Instance.traceBackBuy = true;
			RefreshRewardUI();
			RefreshLeftHint();
		}, null);
	}

	/// <summary>
	/// type is a TraceBackType value, 1 for login or 2 for charge, and is sent with the quest id.
	/// On success the quest is marked Received in the player's record, creating that type's
	/// dictionary if needed, and the list and hints are redrawn.
	/// </summary>
	void SendRecevieQuest(int type, int id)
	{
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("type", type.ToString());
		param.Add("id", id.ToString());
		CUIWebService.RequestWithConnectUI("player/tracebackquest", MiniJSON.Json.Serialize(param), true, true, result =>
		{
			int iRewardID = 0;
			switch (type)
			{
				case 1:
					iRewardID = CommonData.Instance.mTraceBackLogin.GetValue<int>(id, "RewardID");
					break;
				case 2:
					iRewardID = CommonData.Instance.mTraceBackCharge.GetValue<int>(id, "RewardID");
					break;
			}
			Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, CommonData.Instance.GetRewardList(iRewardID), true);

			if (!Singleton<MainPlayer>.Instance.traceBackRecord.m_Record.ContainsKey(type))
			{
				Singleton<MainPlayer>.Instance.traceBackRecord.m_Record.Add(type, new Dictionary<int, int>());
			}
			if (Singleton<MainPlayer>.Instance.traceBackRecord.m_Record[type].ContainsKey(id))
			{
				Singleton<MainPlayer>.Instance.traceBackRecord.m_Record[type][id] = (int)TraceBackRecord.Result.Received;
			}
			else
			{
				Singleton<MainPlayer>.Instance.traceBackRecord.m_Record[type].Add(id, (int)TraceBackRecord.Result.Received);
			}

			ShowQuest((TraceBackType)type);
			RefreshLeftHint();
		}, null);
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/UITraceBack";
	}

	public override bool OnUndo()
	{
		OnClose();
		return true;
	}

	/// <summary>
	/// Gift, Login and Charge take the values 0, 1 and 2, which match the tab indices and the keys
	/// used in traceBackRecord.
	/// </summary>
	public enum TraceBackType
	{
		Gift,
		Login,
		Charge,
	}
}
