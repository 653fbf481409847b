/*
 * Shows charge activities in a window with a tab strip of groups (SubWrap) and a list of the
 * selected group's activities (QuestWrap), plus a countdown to that group's end time. Initialize
 * runs Init, then builds activityDict from the activity manager, then hooks the tab wrap through
 * makeSub. The first tab item the wrap fills selects its group through OnSub, which highlights
 * tabs, sets content and end time, and builds the quest list with makeQuest. refresh rebuilds all
 * of it when the player's quest data changes, and Update re-renders the countdown about once a
 * second until expiry closes the window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIChargePlus : CUIWindow
{
	public UIButton CloseBtn;
	public UILabel MainContent;
	public UILabel Content1;
	public UILabel Content2;
	public UIWrapContent SubWrap;
	public SpringPanel Subspring;
	public UIPanel SubPanel;
	public UIGrid SubGrid;

	public UIPanel QuestPanel;
	public UIWrapContent QuestWrap;
	public SpringPanel questSpring;

	/// <summary>
	/// Latch for expiry: once set, updateTime returns at once, so the expiry message appears only
	/// once and the countdown stops changing.
	/// </summary>
	private bool showMessage = false;
	private float startTime;
	private int panelPosY = 89;
	private int panelSizeY = 350;
	private int subPosY = 136;
	private string Iconresoursepath = "UILocal/Texture/";
	private string FullIconresoursepath = "UILocal/Prefabs/ActivityQuest/";
	private List<UIChargePlusSubBtn> SubBtnList = new List<UIChargePlusSubBtn>();
	private List<ChargePlusSlot> QuestSlotList = new List<ChargePlusSlot>();
	private DateTime EndTime = new DateTime();
	/// <summary>
	/// Each entry is a dictionary with exactly one key, a group id, mapped to that group's activity
	/// indices. Tab positions index into this list in the order groups first appear.
	/// </summary>
	private List<Dictionary<int, List<int>>> activityDict = new List<Dictionary<int, List<int>>>();
	private Vector3 QuestTop = Vector3.zero;
	/// <summary>
	/// Lets the first tab item filled by the wrap auto-select its group, one time only.
	/// </summary>
	private bool first = true;
	/// <summary>
	/// -1 means nothing is selected yet. OnSub skips re-selecting the same group unless forced.
	/// </summary>
	private int nowGroup = -1;
	private float updatetime = 1;
	public override void Initialize()
	{
		Init();
		setActivityDict();
		// All pooled tab sprites start hidden. The wrap callback turns on only those that map to a
		// group.
		foreach (var q in SubBtnList)
		{
			q.m_sprite.gameObject.SetActiveSafe(false);
		}
		makeSub();
	}

	private void Init()
	{
		// Lets the player's quest data call back into this window. OnUndo clears it again.
		Singleton<MainPlayer>.Instance.staticactivituquest.RefreshUI = refresh;
		Singleton<MainPlayer>.Instance.QuestRefresh();
		SubPanel.depth = Depth + 1;
		QuestPanel.depth = Depth + 1;
		CloseBtn.onClick.Add(new EventDelegate(() => { OnUndo(); }));

		// Collects the pooled item components already under each wrap. OnSub walks SubBtnList to
		// set tab highlights.
		QuestWrap.transform.GetComponentsInChildren<ChargePlusSlot>(QuestSlotList);
		SubWrap.transform.GetComponentsInChildren<UIChargePlusSubBtn>(SubBtnList);
		// When a child window opened from here closes, such as the store in setSlot, this window
		// is shown again and rebuilt.
		onSubDestroy.Add(() => 
		{
			Show();
			refresh();
		});
		Singleton<CUIManager>.Instance.SetSoftClipSfx(SubPanel, this);
		// Stored so makeQuest can spring the list back to its starting position on every group
		// change.
		QuestTop = QuestPanel.transform.localPosition;
	}

	private void setActivityDict()
	{
		activityDict.Clear();
		for (int i = 0, max = Singleton<Main>.Instance.ActivityManager.m_listChargeActivity.Count; i < max; i++)
		{
			bool add = false;
			var it = Singleton<Main>.Instance.ActivityManager.m_listChargeActivity[i];

			// Activities of type 15 and inactive ones never appear.
			if (it.m_iType == 15 || !it.IsActive)
			{
				continue;
			}

			int idx = 0;
			// Linear search for an entry already holding this group. Keys are unique, so at most
			// one entry matches. Example: (group 3, index 10), (group 5, 11), (group 3, 12) gives
			// [{3:[10,12]}, {5:[11]}].
			for (int j = 0, jmax = activityDict.Count; j < jmax; j++)
			{
				if (activityDict[j].ContainsKey(it.m_iGroup))
				{
					add = true;
					idx = j;
				}
			}

			if (add)
			{
				activityDict[idx][it.m_iGroup].Add(it.m_iIndex);
			}
			else
			{
				activityDict.Add(new Dictionary<int, List<int>>() { { it.m_iGroup, new List<int>() { it.m_iIndex } } });
			}
		}
		sortQuest();
	}
	private void makeSub()
	{
		SubWrap.maxIndex = 0;
		// The wrap counts from 0 down to -(Count-1), so Mathf.Abs(index) is the position in
		// activityDict. For example, 3 groups gives minIndex -2.
		SubWrap.minIndex = -activityDict.Count + 1;
		SubWrap.onInitializeItem = delegate(GameObject go, int Wrap, int index)
		{
			var a = go.GetComponent<UIChargePlusSubBtn>();
			if (Mathf.Abs(index) < activityDict.Count)
			{
				a.m_sprite.gameObject.SetActiveSafe(true);
				int Group = getGroup(activityDict[Mathf.Abs(index)]);
				a.m_label.text = Singleton<Main>.Instance.ActivityManager.m_dictChargeGroup[Group]["Title"];
				a.Gorup = Group;

				a.m_btn.normalSprite = a.spriteOFF;
				a.m_sprite.spriteName = a.spriteOFF;

				if (first)
				{
					OnSub(Group);
					first = false;
				}
				a.m_btn.onClick.Clear();
				a.m_btn.onClick.Add(new EventDelegate(() =>
				{
					// The group is read from the clicked item's component at click time. Pooled
					// items are reused for different positions, so it is not taken from the
					// surrounding variables.
					var tar = UIButton.current.transform.parent.GetComponent<UIChargePlusSubBtn>();
					OnSub(tar.Gorup);
				}));
			}
			else
			{
				a.m_sprite.gameObject.SetActiveSafe(false);
			}
		};
	}

	private void OnSub(int Group, bool refresh = false)
	{
		if(Group == nowGroup && !refresh)
		{
			return;
		}

		nowGroup = Group;
		foreach (var q in SubBtnList)
		{
			if(q.Gorup == Group)
			{
				q.m_btn.normalSprite = q.spriteON;
				q.m_sprite.spriteName = q.spriteON;
			}
			else
			{
				q.m_btn.normalSprite = q.spriteOFF;
				q.m_sprite.spriteName = q.spriteOFF;
			}
		}
		Content2.text = Singleton<Main>.Instance.ActivityManager.m_dictChargeGroup[Group]["Content"];
		// The end time comes from the first activity in the group's list as ordered by sortQuest:
		// unfinished ones first, then by lowest index.
		EndTime = Singleton<Main>.Instance.ActivityManager.GetChargeActivityByID(activityDict[getGroupIdx(Group)][Group][0]).m_tEndTime;
		updateTime();
		makeQuest(Group);
	}

	private void makeQuest(int Group)
	{
		int idx = getGroupIdx(Group);
		QuestWrap.maxIndex = 0;
		// Uses the same negative indexing as makeSub, over this group's activity list.
		QuestWrap.minIndex = -activityDict[idx][Group].Count + 1;
		QuestWrap.onInitializeItem = delegate(GameObject go, int Wrap, int index)
		{
			var a = go.GetComponent<ChargePlusSlot>();
			if (Mathf.Abs(index) < activityDict[idx][Group].Count)
			{
				a.showgo.SetActiveSafe(true);
				a.ChargeID = activityDict[idx][Group][Mathf.Abs(index)];
				var ChargeActObj = Singleton<Main>.Instance.ActivityManager.GetChargeActivityByID(a.ChargeID);
				setSlot(ChargeActObj, a);
				setQuestReward(ChargeActObj.m_ItemList, a);
			}
			else
			{
				a.showgo.SetActiveSafe(false);
			}
		};
		// Springs the list back to the position recorded in Init so a newly selected group starts
		// at the top.
		questSpring.target = QuestTop;
		questSpring.strength = 10;
		questSpring.enabled = true;
		QuestWrap.Init();
	}

	public override string GetPath(){return "UILocal/Prefabs/Activity/UIChargePlus";}
	public override bool OnUndo()
	{
		OnClose();
		Singleton<MainPlayer>.Instance.staticactivituquest.RefreshUI = null;
		return true;
	}

	private void setQuestReward(List<Item> rewardList,ChargePlusSlot slot)
	{
		// When the slot has more item views than rewards, the first views are filled and the rest
		// hidden. Otherwise existing views are filled and new ones are created at 0.8 scale for
		// the extra rewards and kept in m_itemSoltList for reuse. Example: 2 views and 4 rewards
		// fills 2, creates 2 and leaves 4 views.
		if (slot.m_itemSoltList.Count > rewardList.Count)
		{
			int max = rewardList.Count;
			for (int i = 0, imax = slot.m_itemSoltList.Count; i < imax; i++)
			{
				if (i < max)
				{
					slot.m_itemSoltList[i].SetItem(rewardList[i], true, ItemSlotType.None, true);
					slot.m_itemSoltList[i].gameObject.SetActiveSafe(true);
					// The amount label is hidden for a single wing-of-life item.
					if (rewardList[i].Type == ItemType.ITEM_WINGOFLIFE && rewardList[i].Amount == 1)
					{
						slot.m_itemSoltList[i].ItemAmount.gameObject.SetActiveSafe(false);
					}
					else
					{
						slot.m_itemSoltList[i].ItemAmount.gameObject.SetActiveSafe(true);
					}
				}
				else
				{
					slot.m_itemSoltList[i].gameObject.SetActiveSafe(false);
				}
			}
		}
		else
		{
			int max = slot.m_itemSoltList.Count;
			for (int i = 0, imax = rewardList.Count; i < imax; i++)
			{
				if (i < max)
				{
					slot.m_itemSoltList[i].SetItem(rewardList[i], true, ItemSlotType.None, true);
					slot.m_itemSoltList[i].gameObject.SetActiveSafe(true);
					if (rewardList[i].Type == ItemType.ITEM_WINGOFLIFE && rewardList[i].Amount == 1)
					{
						slot.m_itemSoltList[i].ItemAmount.gameObject.SetActiveSafe(false);
					}
					else
					{
						slot.m_itemSoltList[i].ItemAmount.gameObject.SetActiveSafe(true);
					}
				}
				else
				{
					GameObject go = NGUITools.AddChild(slot.m_grid.gameObject, slot.itemPrefab);
					if (go != null)
					{
						go.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
						ItemSlot Slot = go.GetComponent<ItemSlot>();
						Slot.SetItem(rewardList[i], true, ItemSlotType.None, true);
						if (rewardList[i].Type == ItemType.ITEM_WINGOFLIFE && rewardList[i].Amount == 1)
						{
							Slot.ItemAmount.gameObject.SetActiveSafe(false);
						}
						slot.m_itemSoltList.Add(Slot);
					}
				}
			}
			slot.m_grid.Reposition();
		}
	}

	private void Update()
	{
		// The timer resets to zero rather than subtracting, so ticks land at least one second
		// apart.
		startTime += Time.deltaTime;
		if (startTime >= updatetime)
		{
			startTime = 0.0f;
			updateTime();
		}
	}

	private void updateTime()
	{
		if (showMessage)
		{
			return;
		}
		
		Content1.gameObject.SetActiveSafe(true);
		// Compared with local time, so EndTime is treated as local.
		TimeSpan span = EndTime - DateTime.Now;
		if (span.TotalSeconds <= 0)
		{
			// On expiry the label shows zeros, and confirming the message refreshes the lobby and
			// closes this window.
			Content1.text = Localization.Get("UI220001") + Singleton<CUIManager>.Instance.redlb + "00:00:00";
			if (!showMessage)
			{
				showMessage = true;
				Singleton<CUIManager>.Instance.ShowMessage("", "", Localization.Get("UI220017"), new EventDelegate(
				delegate()
				{
					//到時間直接refresh
					if (UILobby.Instance != null)
					{
						UILobby.Instance.RefreshLobbyButton();
					}
					OnUndo();
				}
				));
			}
		}
		else
		{
			// With a day or more left, only the day count is shown. Otherwise it shows hours,
			// minutes and seconds, e.g. 5h 3m 9s becomes "05:03:09".
			if (span.Days > 0)
			{
				Content1.text = Localization.Get("UI220001") + span.Days.ToString() + Localization.Get("UI160008");
			}
			else
			{
				Content1.text = Localization.Get("UI220001") + string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
			}
		}
	}

	private void refresh()
	{
		setActivityDict();
		makeSub();
		// Keeps the current group if it still exists, otherwise selects the first group. With no
		// groups left, nothing is re-selected.
		if (getGroupIdx(nowGroup) >= 0)
		{
			OnSub(nowGroup, true);
		}
		else if (activityDict.Count > 0)
		{
			OnSub(getGroup(activityDict[0]), true);
		}
		if (UILobby.Instance != null)
		{
			UILobby.Instance.MissionDirect(true);
		}
	}
	
	/// <summary>
	/// Returns the single key of an activityDict entry, or 0 for an empty dictionary.
	/// </summary>
	private int getGroup(Dictionary<int, List<int>> d)
	{
		foreach (var q in d.Keys)
		{
			return q;
		}
		return 0;
	}

	/// <summary>
	/// Returns -1 when the group is not in activityDict.
	/// </summary>
	private int getGroupIdx(int Group)
	{
		for (int i = 0, j = activityDict.Count; i < j; i++)
		{
			if(getGroup(activityDict[i]) == Group)
			{
				return i;
			}
		}
		return -1;
	}

	private void setSlot(ChargeActivity a, ChargePlusSlot slot)
	{
		slot.m_content.text = a.m_sTip;
		// Progress such as "300/1000" is shown only when the activity has a positive target.
		if (a.m_iHeap > 0)
		{
			slot.m_value.gameObject.SetActiveSafe(true);
			slot.m_value.text = a.m_iHeapValue + "/" + a.m_iHeap;
		}
		else
		{
			slot.m_value.gameObject.SetActiveSafe(false);
		}
		// The claim count is shown only for activities that can complete more than once.
		if (a.m_iMaxCount > 1)
		{
			slot.m_max.gameObject.SetActiveSafe(true);
			slot.m_max.text = string.Format(Localization.Get("UI220040"), a.m_iCount, a.m_iMaxCount);
		}
		else
		{
			slot.m_max.gameObject.SetActiveSafe(false);
		}
		// A count equal to the maximum marks the activity done: the button is hidden and the
		// closed-state label is shown.
		if (a.m_iMaxCount == a.m_iCount)
		{
			slot.m_btn.gameObject.SetActiveSafe(false);
			slot.notBtnLabel.gameObject.SetActiveSafe(true);
			slot.notBtnLabel.color = slot.m_closeColor;
			slot.notBtnLabel.text = Localization.Get("UI220003");
		}
		else
		{
			slot.m_btn.gameObject.SetActiveSafe(true);
			slot.notBtnLabel.gameObject.SetActiveSafe(false);
			slot.m_btn.normalSprite = slot.goBtnSprite;
			slot.m_btnSprite.spriteName = slot.goBtnSprite;
			slot.m_btnLabel.text = Localization.Get("UI220005");
		}

		// Cleared first because slots are reused across groups, and handlers would otherwise stack
		// on each click.
		slot.m_btn.onClick.Clear();
		slot.m_btn.onClick.Add(new EventDelegate(
			delegate()
			{
				Singleton<CUIManager>.Instance.ShowWindowByType(UIWindowType.Store, () =>
				{
					Hide();
				});
			}));
	}
	/// <summary>
	/// Within each group, activities whose count equals their maximum sort after the rest, and ties
	/// sort by ascending index. Example: 4 (done), 2, 7 becomes 2, 7, 4.
	/// </summary>
	private void sortQuest()
	{
		for(int i = 0, j = activityDict.Count; i < j; i++)
		{
			int Group = getGroup(activityDict[i]);
			activityDict[i][Group].Sort(
				(x, y) =>
				{
					var a = Singleton<Main>.Instance.ActivityManager.GetChargeActivityByID(x);
					var b = Singleton<Main>.Instance.ActivityManager.GetChargeActivityByID(y);
					if (((a.m_iCount == a.m_iMaxCount) != (b.m_iCount == b.m_iMaxCount)))
					{
						int aa = ((a.m_iCount == a.m_iMaxCount) ? 1 : 0);
						int bb = ((b.m_iCount == b.m_iMaxCount) ? 1 : 0);
						return (aa - bb);
					}
					else
					{
						return x - y;
					}
				});
		}
	}
}

/// <summary>
/// One tab item in the group strip. makeSub assigns Gorup, and OnSub swaps between the two sprite
/// names to highlight the selected group.
/// </summary>
public class UIChargePlusSubBtn : MonoBehaviour
{
	public UISprite m_sprite;
	public UILabel m_label;
	public UIButton m_btn;
	public GameObject Notify;
	[HideInInspector]
	public int Gorup = -1;
	[HideInInspector]
	public string spriteON = "ID_button_p08a_1";
	[HideInInspector]
	public string spriteOFF = "ID_button_p08a";
}
