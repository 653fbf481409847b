/*
 * Shows the player's relics in a bottom carousel, the chosen relic's four rune slots and summed
 * rune attributes on the left, and a grid of owned runes on the right. Initialize wires the
 * buttons and calls RefreshAll. RefreshAll rebuilds the carousel (MakeDownBottum), selects a relic
 * (DownslotClick → SetMainItem → MakeLeftSlot / SetMainAttr) and rebuilds the rune grid
 * (MakeRightBorder → _MakeRightBorder → MakeRightButton). FullSlot and CombineAll ask the server
 * to act, and on success replay the same change on the local MainPlayer inventory before
 * refreshing. The methods share _tempRelic, _tempRune, m_iNowRelicIndex and m_NowPage, so the
 * order of calls in RefreshAll matters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRelicOnRune : CUIWindow
{
	/// <summary>
	/// Entries 0-3 are the selected relic's rune slots on the left; SelectMiddle and DownslotClick
	/// treat entries 4-8 as the five bottom carousel slots.
	/// </summary>
	public List<RelicSlot> _RelicSlot = new List<RelicSlot>();

	public UIRelicSlot MainRelic;

	public UILabel Lb_MainRelic;

	public UIPanel scrollviewpanel;

	private UIWrapContent WrapContent;

	public UIScrollView scrollviewer;

	public UIRelicEquipR RightScroll;

	public List<Item> _RelicList = new List<Item>();

	private List<Relic> _tempRelic = new List<Relic>();

	private List<Item> _tempRune = new List<Item>();

	public UIPanel scrollviewpaneldown;

	public UIWrapContent WrapContentdown;

	public UIScrollView scrollviewerdown;

	public UIButton Btn_DownRight;

	public UIButton Btn_DownLeft;

	public List<UISprite> Sp_slotlock = new List<UISprite>();

	public List<UILabel> Lb_slotlock = new List<UILabel>();

	/// <summary>
	/// Distance the carousel arrows move the bottom panel; the transform and the clip offset move
	/// by the same amount in opposite directions.
	/// </summary>
	private float m_fShiftValue = 80f;

	private NewGuideButton newGuideBtn;

	public UIButton Btn_FullSlot;

	public UIButton Btn_CombineAll;

	public UIButton Btn_Where;

	public UILabel Lb_FullSlot;

	public UILabel Lb_Combine;

	public UILabel Lb_Where;

	private int m_iNowDownRelic;

	private int m_iNowDownRelicSelected;

	/// <summary>
	/// Key into relicRecord.record of the relic on display, set by DownslotClick and read by
	/// FullSlot and _MakeRightBorder.
	/// </summary>
	private int m_iNowRelicIndex;

	public List<UIButton> Btn_Menu = new List<UIButton>();

	/// <summary>
	/// Starts at -1 and SetMainItem resets it to -1; RefreshAll passes it to MakeRightBorder, where
	/// -1 means no left slot, so the grid is not narrowed to one slot's rune type.
	/// </summary>
	private int m_iNowLeftRune = -1;

	private int m_iNowRightRune = -1;

	public UIButton ChessBtn;

	public UIButton RuneBtn;

	public UIButton RelicBtn;

	public UILabel Lb_Chess;

	public UILabel Lb_Rune;

	public UILabel Lb_Relic;

	/// <summary>
	/// Counts carousel items the wrap content has initialised since MakeDownBottum reset it; from
	/// the fifth onward each initialisation reselects the centred relic.
	/// </summary>
	public int m_Downslot;

	/// <summary>
	/// Slot number of the last grid MakeRightBorder built, so a repeat request is skipped unless a
	/// refresh is forced.
	/// </summary>
	private int m_NowPage = -1;

	public UILabel Lb_RelicName;

	public UILabel Lb_Relictitle;

	public List<UILabel> Lb_RelicAttr;

	/// <summary>
	/// NGUI colour markup: attribute name in yellow, then its value in white.
	/// </summary>
	private string attrS = "[FFE300]{0}[-][FFFFFF]{1}[-] ";

	public GameObject my_Hint;

	public GameObject Relic_Hint;

	public UIButton Btn_Help;

	private List<float> SlotXlist = new List<float>();

	/// <summary>
	/// Rest position of the right scroll panel, captured in Initialize as the spring target for
	/// ResetscrollPanel.
	/// </summary>
	private Vector3 RscrollviewTop = Vector3.zero;

	public override void Initialize()
	{
		my_Hint.SetActiveSafe(Singleton<MainPlayer>.Instance.IsChessBoardHint());
		Relic_Hint.SetActiveSafe(Singleton<MainPlayer>.Instance.IsRelicHint());
		// Nested panels are stacked above this window's depth (grid +1, its scroll view +2,
		// carousel +3) so each draws over the one below it.
		scrollviewpanel.depth = GetComponent<UIPanel>().depth + 1;
		RscrollviewTop = RightScroll.p.transform.localPosition;
		scrollviewer.GetComponent<UIPanel>().depth = GetComponent<UIPanel>().depth + 2;
		scrollviewpaneldown.depth = GetComponent<UIPanel>().depth + 3;
		WrapContentdown.scaleRate = 1.5f;
		WrapContentdown.onlyMiddleScale = true;
		// Must be assigned before RefreshAll below, because _MakeRightBorder configures this wrap
		// content.
		WrapContent = RightScroll.r_Wrap;
		Lb_Combine.text = Localization.Get("UI80096");
		if (CommonData.Instance.IsVersionEnable(VersionControl.ChessBoard))
		{
			ChessBtn.gameObject.SetActiveSafe(true);
			ChessBtn.onClick.Add(new EventDelegate(delegate
			{
				OnClose();
				GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/ChessBoard/UIChessBoard");
			}));
		}
		else
		{
			ChessBtn.gameObject.SetActiveSafe(false);
		}
		if (CommonData.Instance.IsVersionEnable(VersionControl.Relic))
		{
			RelicBtn.gameObject.SetActiveSafe(true);
			RelicBtn.onClick.Add(new EventDelegate(delegate
			{
				OnClose();
				GameObject gameObject2 = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelic");
			}));
		}
		else
		{
			RelicBtn.gameObject.SetActiveSafe(false);
		}
		// FullSlot advances this guide step after a successful auto-equip.
		newGuideBtn = NewGuideButton.AddNewGuideButton(Btn_FullSlot.gameObject, "Button", "UIRelicOnRune", "AutoEquip");
		// Clearing first leaves exactly one handler on the button.
		Btn_FullSlot.onClick.Clear();
		Btn_FullSlot.onClick.Add(new EventDelegate(delegate
		{
			FullSlot();
		}));
		Btn_CombineAll.onClick.Clear();
		Btn_CombineAll.onClick.Add(new EventDelegate(delegate
		{
			CombineAll();
		}));
		Btn_Help.onClick.Clear();
		Btn_Help.onClick.Add(new EventDelegate(delegate
		{
			Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRuneRule", ShowWindowParam.LoadNow | ShowWindowParam.HideMainWindow | ShowWindowParam.DisableCollider);
		}));
		_tempRelic.Clear();
		// Values are copied in dictionary enumeration order, which fixes which carousel index
		// shows which relic.
		Dictionary<int, Relic> record = Singleton<MainPlayer>.Instance.relicRecord.record;
		foreach (KeyValuePair<int, Relic> item in record)
		{
			_tempRelic.Add(item.Value);
		}
		RefreshAll();
		// Each menu button's list index becomes its rune-type filter in makerightmenubtn.
		for (int num = 0; num < Btn_Menu.Count; num++)
		{
			makerightmenubtn(Btn_Menu[num], num);
		}
	}

	private void makerightmenubtn(UIButton _btn, int _num)
	{
		// Maps menu index to a rune sub-type: 0 or an unknown index gives 0 (no filter), 1-4 give
		// 101, 201, 301 and 401. _num is a parameter, so each closure keeps its own index.
		_btn.onClick.Add(new EventDelegate(delegate
		{
			int num = _num;
			int num2 = 0;
			switch (num)
			{
			case 0:
				num2 = 0;
				break;
			case 1:
				num2 = 101;
				break;
			case 2:
				num2 = 201;
				break;
			case 3:
				num2 = 301;
				break;
			case 4:
				num2 = 401;
				break;
			default:
				num2 = 0;
				break;
			}
			// Slot -1 means only the sub-type chooses which runes are listed first.
			_MakeRightBorder(-1, num2);
		}));
	}

	private void rightmenulight(int slottype)
	{
		// Integer division turns a sub-type into a menu index, e.g. 301 / 100 = 3 lights button 3,
		// and 0 (no filter) lights button 0.
		int num = slottype / 100;
		for (int i = 0; i < Btn_Menu.Count; i++)
		{
			UILightControl component = Btn_Menu[i].gameObject.GetComponent<UILightControl>();
			if (component != null)
			{
				component.setLight(i == num);
			}
		}
	}

	/// <summary>
	/// Finds a replacement for the rune id in a slot of the given sub-type. tableID % 100 is
	/// treated as the level: a higher level beats the running best, and at equal level the lower id
	/// wins. Example: old 10105, inventory holding 10107 returns 10107. It returns 0 when nothing
	/// beats olditemid, including when only copies of the same id are owned.
	/// </summary>
	public int FindSlot(int type, int olditemid)
	{
		int num = olditemid;
		foreach (Item itemList in Singleton<MainPlayer>.Instance.GetItemLists())
		{
			if (itemList.Amount <= 0)
			{
				continue;
			}
			if (itemList.Type == ItemType.Rune && itemList.Item_SubType == type)
			{
				if (itemList.tableID % 100 > num % 100)
				{
					num = itemList.tableID;
				}
				else if (num > itemList.tableID && num % 100 == itemList.tableID % 100)
				{
					num = itemList.tableID;
				}
			}
		}
		if (num == olditemid)
		{
			return 0;
		}
		return num;
	}

	public void FullSlot()
	{
		// The server is told which relic to fill, using the record key.
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("RelicID", m_iNowRelicIndex.ToString());
		// Power is read before the request so the popup can show the change after the local
		// update.
		int oldPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
		CUIWebService.RequestWithConnectUI("relic/runeequipall", MiniJSON.Json.Serialize(dictionary), 0f, true, delegate(WebService.CWebServiceResult result)
		{
			// On failure only the message is logged; local slots and inventory are left as they
			// were.
			if (!result.jsonValue.Get<bool>("result"))
			{
				string text = result.jsonValue.Get<string>("msg");
				Debug.Log("Error Msg = " + text);
			}
			else
			{
				int num = 0;
				int num2 = 0;
				Relic relic = Singleton<MainPlayer>.Instance.relicRecord.record[m_iNowRelicIndex];
				// Four slots, matching the Rune1-Rune4 and Rune1LV-Rune4LV columns; slots above
				// the player's level are skipped, as the server is expected to do.
				for (int i = 0; i < 4; i++)
				{
					int value = CommonData.Instance.mRelic.GetValue<int>(relic.itemID, "Rune" + (i + 1) + "LV", 0);
					if (Singleton<MainPlayer>.Instance.Level < value)
					{
						continue;
					}
					num = relic.Slot[i];
					num2 = CommonData.Instance.mRelic.GetValue<int>(relic.itemID, "Rune" + (i + 1), 0);
					// The slot's current rune is the baseline, so a slot is changed only when a
					// better rune is owned.
					int num3 = FindSlot(num2, num);
					Debug.Log("Find " + i + " slot ==> " + num3);
					if (num3 > 0)
					{
						Singleton<MainPlayer>.Instance.relicRecord.record[m_iNowRelicIndex].Slot[i] = num3;
						Singleton<MainPlayer>.Instance.DeleteItem(num3, 1);
						// A slot value of 0 is empty, so nothing goes back to the inventory.
						if (num > 0)
						{
							Singleton<MainPlayer>.Instance.AddItem(num, 1);
						}
					}
				}
				RefreshAll();
				int otherAddPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
				Singleton<CUIManager>.Instance.ShowChessboardPower(oldPower, otherAddPower);
				if (newGuideBtn != null)
				{
					newGuideBtn.Next();
				}
			}
		});
	}

	public void CombineAll()
	{
		Debug.Log("Combine all");
		CUIWebService.RequestWithConnectUI("relic/runecombineall", "{}", 0f, true, delegate(WebService.CWebServiceResult result)
		{
			if (!result.jsonValue.Get<bool>("result"))
			{
				string text = result.jsonValue.Get<string>("msg");
				Debug.Log("Error Msg = " + text);
			}
			else
			{
				// Loops over a snapshot taken before recurRune changes any amounts.
				List<Item> list = new List<Item>(Singleton<MainPlayer>.Instance.GetItemLists());
				foreach (Item item in list)
				{
					if (item.Amount <= 0)
					{
						continue;
					}
					if (!CommonData.Instance.mItemTable.HasKey(item.tableID))
					{
						continue;
					}
					if (item.Type == ItemType.Rune)
					{
						recurRune(item.tableID);
					}
				}
				// The quest count added is the one the server returns, not one counted here.
				Singleton<MainPlayer>.Instance.QuestAddRecord(47, 0, result.jsonValue.Get<int>("questcount"));
				RefreshAll();
			}
		});
	}

	/// <summary>
	/// Mirrors combining on the local inventory. Amount / count of ItemID becomes the first combine
	/// target and only the remainder stays, then the target is tried in turn, so combines chain.
	/// Example: 7 owned with count 3 leaves 1 and adds 2 to the target. It stops when there is no
	/// target, the target is not in the item table, its first material is not ItemID, or too few
	/// are owned.
	/// </summary>
	private void recurRune(int ItemID)
	{
		List<int> combineEquipment = CommonData.Instance.GetCombineEquipment(ItemID);
		if (combineEquipment.Count <= 0)
		{
			return;
		}
		int itemAmountByID = Singleton<MainPlayer>.Instance.GetItemAmountByID(ItemID);
		if (!CommonData.Instance.mItemTable.HasKey(combineEquipment[0]))
		{
			return;
		}
		int value = CommonData.Instance.mItemTable.GetValue<int>(combineEquipment[0], "Item_Combinematerial1", 0);
		if (value == ItemID)
		{
			int value2 = CommonData.Instance.mItemTable.GetValue<int>(combineEquipment[0], "Item_MaterialCount1", 0);
			int itemAmountByID2 = Singleton<MainPlayer>.Instance.GetItemAmountByID(combineEquipment[0]);
			if (itemAmountByID >= value2)
			{
				Singleton<MainPlayer>.Instance.SetItem(ItemID.ToString(), itemAmountByID % value2);
				Singleton<MainPlayer>.Instance.SetItem(combineEquipment[0].ToString(), itemAmountByID2 + itemAmountByID / value2);
				recurRune(combineEquipment[0]);
			}
		}
	}

	public void ResetscrollPanel()
	{
		// Springs the right grid back to the position saved in Initialize with strength 10.
		SpringPanel component = RightScroll.p.GetComponent<SpringPanel>();
		if (component != null)
		{
			component.target = RscrollviewTop;
			component.strength = 10f;
			component.enabled = true;
		}
	}

	/// <summary>
	/// The grid is rebuilt only when the scroll view is still: a one-shot onStoppedMoving callback
	/// builds the grid and then removes itself. If the view is moving, SetDragAmount(0, 0) sends it
	/// back to the start, and the build runs when it stops.
	/// </summary>
	public void MakeRightBorder(int _slotnum = 0, bool _refresh = false)
	{
		if (_slotnum == m_NowPage && !_refresh)
		{
			Debug.Log("Same Page");
			return;
		}
		m_NowPage = _slotnum;
		scrollviewer.onStoppedMoving = delegate
		{
			_MakeRightBorder(_slotnum);
			scrollviewer.onStoppedMoving = null;
		};
		if (!scrollviewer.isMoving)
		{
			scrollviewer.onStoppedMoving();
		}
		else
		{
			scrollviewer.SetDragAmount(0f, 0f, false);
		}
	}

	/// <summary>
	/// Builds _tempRune for the grid. The filter sub-type comes from the relic's Rune{n} column for
	/// _slotnum, but any _slottype &gt; 0 replaces it. With a filter, matching runes come first and
	/// all other runes follow; with no filter, every rune is listed in inventory order. Items with
	/// no amount or no item-table row are left out.
	/// </summary>
	public void _MakeRightBorder(int _slotnum, int _slottype = 0)
	{
		int num = 0;
		if (_slotnum > -1)
		{
			num = CommonData.Instance.mRelic.GetValue<int>(Singleton<MainPlayer>.Instance.relicRecord.record[m_iNowRelicIndex].itemID, "Rune" + (_slotnum + 1));
		}
		if (_slottype > 0)
		{
			num = _slottype;
		}
		_tempRune.Clear();
		foreach (Item itemList in Singleton<MainPlayer>.Instance.GetItemLists())
		{
			if (itemList.Amount <= 0)
			{
				continue;
			}
			if (!CommonData.Instance.mItemTable.HasKey(itemList.tableID))
			{
				continue;
			}
			if (num > 0)
			{
				if (itemList.Type == ItemType.Rune && itemList.Item_SubType == num)
				{
					_tempRune.Add(itemList);
				}
			}
			else if (itemList.Type == ItemType.Rune)
			{
				_tempRune.Add(itemList);
			}
		}
		Debug.Log("slottype = " + num);
		if (num > 0)
		{
			foreach (Item itemList2 in Singleton<MainPlayer>.Instance.GetItemLists())
			{
				if (itemList2.Amount <= 0)
				{
					continue;
				}
				if (!CommonData.Instance.mItemTable.HasKey(itemList2.tableID))
				{
					continue;
				}
				if (num > 0 && itemList2.Type == ItemType.Rune && itemList2.Item_SubType != num)
				{
					_tempRune.Add(itemList2);
				}
			}
		}
		// An Item with ID "-1" is added at the end as the add tile; MakeRightButton shows it as an
		// Add slot that opens the rune search window.
		_tempRune.Add(new Item(-1, 1));
		rightmenulight(num);
		int num2 = _tempRune.Count;
		Debug.Log("ItemAmount = " + num2);
		// Rows hold three entries and take indices 0 down to minIndex, e.g. 10 entries gives -(10
		// / 3 + 1) = -4, five rows; unused cells are hidden in onInitializeItem.
		WrapContent.minIndex = Convert.ToInt32(-1 * (num2 / 3 + 1));
		WrapContent.maxIndex = 0;
		WrapContent.itemSize = 94;
		// Up to nine entries (three rows) are shown without scrolling.
		if (num2 <= 9)
		{
			scrollviewer.enabled = false;
		}
		else
		{
			scrollviewer.enabled = true;
		}
		WrapContent.onInitializeItem = delegate(GameObject go, int Wrap, int index)
		{
			RelicWrapSlot component = go.GetComponent<RelicWrapSlot>();
			// Row indices are 0 or negative, so |index| * 3 is the row's first entry, e.g. index
			// -2 covers entries 6, 7 and 8.
			int num3 = Mathf.Abs(index) * 3;
			if (num3 < _tempRune.Count)
			{
				UIButton component2 = component.Relics[0].GetComponent<UIButton>();
				if (component2 != null)
				{
					MakeRightButton(component.Relics[0], component2, num3);
				}
			}
			else
			{
				component.Relics[0].gameObject.SetActiveSafe(false);
			}
			if (num3 + 1 < _tempRune.Count)
			{
				UIButton component3 = component.Relics[1].GetComponent<UIButton>();
				if (component3 != null)
				{
					MakeRightButton(component.Relics[1], component3, num3 + 1);
				}
			}
			else
			{
				component.Relics[1].gameObject.SetActiveSafe(false);
			}
			if (num3 + 2 < _tempRune.Count)
			{
				UIButton component4 = component.Relics[2].GetComponent<UIButton>();
				if (component4 != null)
				{
					MakeRightButton(component.Relics[2], component4, num3 + 2);
				}
			}
			else
			{
				component.Relics[2].gameObject.SetActiveSafe(false);
			}
		};
		WrapContent.Init();
	}

	public void MakeRightButton(ItemSlot _itemslot, UIButton _btn, int _index)
	{
		_itemslot.gameObject.SetActiveSafe(true);
		// ID "-1" marks the add tile appended by _MakeRightBorder.
		if (_tempRune[_index].ID == "-1")
		{
			_itemslot.SetItem(null, false, ItemSlotType.Add, false);
		}
		else
		{
			_itemslot.SetItem(_tempRune[_index]);
		}
		_btn.onClick.Clear();
		_btn.onClick.Add(new EventDelegate(delegate
		{
			// _tempRune is read at click time, so the entry clicked is whatever the current list
			// holds at _index.
			if (_tempRune[_index].ID == "-1")
			{
				Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRuneOnSerch");
				return;
			}
			UIRuneOnClick component = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRuneOnClick").GetComponent<UIRuneOnClick>();
			component.SetItem(_itemslot.m_item, RuneType.Combine);
			// The grid and relic view rebuild when the rune popup reports back.
			component.callback = RefreshAll;
		}));
	}

	public void RefreshAll()
	{
		// The relic list must be filled before MakeDownBottum, whose item callback indexes into
		// it.
		_tempRelic.Clear();
		Dictionary<int, Relic> record = Singleton<MainPlayer>.Instance.relicRecord.record;
		foreach (KeyValuePair<int, Relic> item in record)
		{
			_tempRelic.Add(item.Value);
		}
		MakeDownBottum();
		// A relic is selected, setting m_iNowRelicIndex, before the grid is rebuilt; _refresh =
		// true forces the rebuild even if the page number is unchanged.
		DownslotClick(2, _RelicSlot[0]);
		MakeRightBorder(m_iNowLeftRune, true);
		ResetscrollPanel();
	}

	public void SetMainItem(Relic _relic)
	{
		// Clears per-relic selection state, so no left slot starts out selected.
		m_iNowLeftRune = -1;
		m_NowPage = -1;
		MainRelic.Init(_relic);
		Lb_MainRelic.text = _relic.RelicName;
		for (int i = 0; i < 4; i++)
		{
			int value = CommonData.Instance.mRelic.GetValue<int>(_relic.itemID, "Rune" + (i + 1) + "LV");
			// A slot unlocks once the player's level reaches the relic's Rune{n}LV value; a locked
			// slot shows the unlock level in place of %level and loses its texture and click
			// handlers.
			if (Singleton<MainPlayer>.Instance.Level >= value)
			{
				Sp_slotlock[i].gameObject.SetActiveSafe(false);
				MakeLeftSlot(i, _relic, _RelicSlot[i]);
			}
			else
			{
				Sp_slotlock[i].gameObject.SetActiveSafe(true);
				Lb_slotlock[i].text = Localization.Get("UI262013").Replace("%level", value.ToString());
				_RelicSlot[i].texture.mainTexture = null;
				_RelicSlot[i].Btn.onClick.Clear();
			}
			int value2 = CommonData.Instance.mRelic.GetValue<int>(_relic.itemID, "Rune" + (i + 1));
			// Sub-types 101, 201, 301 and 401 set slot ranks 6, 2, 3 and 5; any other sub-type
			// leaves the rank as it was.
			if (value2 == 101)
			{
				_RelicSlot[i].setRank(6);
			}
			if (value2 == 201)
			{
				_RelicSlot[i].setRank(2);
			}
			if (value2 == 301)
			{
				_RelicSlot[i].setRank(3);
			}
			if (value2 == 401)
			{
				_RelicSlot[i].setRank(5);
			}
			_RelicSlot[i].Selected(i == m_iNowLeftRune);
		}
		SetMainAttr(_relic);
	}

	public void SetMainAttr(Relic _relic)
	{
		Lb_RelicName.text = _relic.RelicName;
		Dictionary<ItemAttribute, int> dictionary = new Dictionary<ItemAttribute, int>();
		// updateAllRuneAttr fills the dictionary with the relic's summed rune attributes.
		Singleton<MainPlayer>.Instance.relicRecord.updateAllRuneAttr(ref dictionary, _relic);
		int num = 0;
		if (dictionary.Count > 0)
		{
			foreach (KeyValuePair<ItemAttribute, int> item in dictionary)
			{
				if (item.Value != 0)
				{
					// Values are shown divided by 100, e.g. 250 shows as 2.5; zero-valued
					// attributes are skipped and take no label.
					Lb_RelicAttr[num].text = string.Format(attrS, CommonData.Instance.ItemAttrToString(item.Key), (float)item.Value * 0.01f);
					num++;
				}
			}
		}
		// Labels left over after the filled ones, up to the sixth, are blanked.
		for (int i = num; i < 6; i++)
		{
			Lb_RelicAttr[i].text = string.Empty;
		}
	}

	public void MakeLeftSlot(int slotid, Relic _relic, RelicSlot _slot)
	{
		_slot.Init(_relic.Slot[slotid]);
		if (_relic.Slot[slotid] > 0)
		{
			// The level shown is the rune id modulo 100, e.g. 10307 shows "LV: 7".
			Lb_slotlock[slotid].text = "LV: " + _relic.Slot[slotid] % 100;
		}
		else
		{
			Lb_slotlock[slotid].text = string.Empty;
		}
		_slot.Btn.onClick.Clear();
		_slot.Btn.onClick.Add(new EventDelegate(delegate
		{
			// Opens the rune-on-rune window for this slot, passing the slot index, relic and
			// record key, and refreshes this window when it calls back.
			GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRuneOnRune");
			UIRuneOnRune component = gameObject.GetComponent<UIRuneOnRune>();
			component.SetLeftTop(_slot.m_item);
			component._MakeRightBorder(slotid, _relic, m_iNowRelicIndex);
			component.callback = RefreshAll;
		}));
	}

	public void MakeDownBottum()
	{
		int ItemAmount = _tempRelic.Count;
		// With a single relic both arrows are hidden and keep no click handlers.
		if (ItemAmount == 1)
		{
			Btn_DownRight.gameObject.SetActive(false);
		}
		else
		{
			Btn_DownRight.gameObject.SetActive(true);
			Btn_DownRight.onClick.Clear();
			Btn_DownRight.onClick.Add(new EventDelegate(delegate
			{
				downbroadright();
			}));
		}
		if (ItemAmount == 1)
		{
			Btn_DownLeft.gameObject.SetActive(false);
		}
		else
		{
			Btn_DownLeft.gameObject.SetActive(true);
			Btn_DownLeft.onClick.Clear();
			Btn_DownLeft.onClick.Add(new EventDelegate(delegate
			{
				downbroadleft();
			}));
		}
		// Equal min and max tell NGUI's UIWrapContent not to limit indices, so the carousel wraps
		// endlessly.
		WrapContentdown.minIndex = 0;
		WrapContentdown.maxIndex = 0;
		m_Downslot = 0;
		WrapContentdown.onInitializeItem = delegate(GameObject go, int Wrap, int index)
		{
			RelicSlot component = go.GetComponent<RelicSlot>();
			// Shifts the index by 2 and adds 8 until it is non-negative, then takes it modulo the
			// relic count. Example with three relics: index 0 → -2 → 6 → relic 0, and index 3 → 1
			// → relic 1.
			int num = index - 2;
			while (num < 0)
			{
				num += 8;
			}
			int num2 = num % ItemAmount;
			// With one relic only the item whose shifted index is 0 shows it, and dragging is
			// disabled; other items are hidden. With two relics the clip region is narrowed.
			if (ItemAmount != 1)
			{
				if (ItemAmount == 2)
				{
					scrollviewpaneldown.baseClipRegion = new Vector4(scrollviewpaneldown.baseClipRegion.x, scrollviewpaneldown.baseClipRegion.y, 232.23f, 150f);
				}
				_makedownbuttom(num2, component);
			}
			else if (num == 0)
			{
				scrollviewerdown.enabled = false;
				_makedownbuttom(num2, component);
			}
			else
			{
				component.gameObject.SetActiveSafe(false);
			}
			// The first four initialisations only count; from the fifth on, each one selects the
			// centred slot.
			if (m_Downslot >= 5)
			{
				SelectMiddle();
			}
			else if (m_Downslot == 4)
			{
				m_Downslot++;
				SelectMiddle();
			}
			else
			{
				m_Downslot++;
			}
		};
		WrapContentdown.ResetAll();
	}

	/// <summary>
	/// Finds the carousel slot (entries 4-8) with the median x position, which is the centred one.
	/// Its GameObject name is parsed as an integer and brought into 0-4, e.g. "-3" becomes 2,
	/// before DownslotClick selects it. Each carousel object's name must therefore be an integer
	/// string.
	/// </summary>
	private void SelectMiddle()
	{
		SlotXlist.Clear();
		for (int i = 0; i < 5; i++)
		{
			SlotXlist.Add(_RelicSlot[i + 4].transform.localPosition.x);
		}
		SlotXlist.Sort();
		for (int i = 0; i < 5; i++)
		{
			if (SlotXlist[2] == _RelicSlot[i + 4].transform.localPosition.x)
			{
				int num = Convert.ToInt32(_RelicSlot[i + 4].gameObject.name);
				while (num < 0)
				{
					num += 5;
				}
				num %= 5;
				DownslotClick(num, _RelicSlot[i + 4]);
				break;
			}
		}
	}

	public void _makedownbuttom(int slotid, RelicSlot _slot)
	{
		// Shows the relic at index slotid of _tempRelic in this carousel slot.
		_slot.Init(_tempRelic[slotid].itemID, false);
		_slot.Btn.onClick.Clear();
		_slot.Btn.onClick.Add(new EventDelegate(delegate
		{
			// Clicking the relic already selected through a click does nothing; otherwise the
			// slot's carousel position (list index minus 4) is passed on.
			if (m_iNowDownRelicSelected != slotid)
			{
				m_iNowDownRelicSelected = slotid;
				DownslotClick(_RelicSlot.IndexOf(_slot) - 4, _slot);
			}
		}));
	}

	public void downbroadright()
	{
		// Moving the panel left while the clip offset moves right by the same amount keeps the
		// clip window in place and scrolls its contents.
		scrollviewpaneldown.transform.localPosition = new Vector3(scrollviewpaneldown.transform.localPosition.x - m_fShiftValue, scrollviewpaneldown.transform.localPosition.y);
		scrollviewpaneldown.clipOffset = new Vector2(scrollviewpaneldown.clipOffset.x + m_fShiftValue, scrollviewpaneldown.clipOffset.y);
	}

	public void downbroadleft()
	{
		scrollviewpaneldown.transform.localPosition = new Vector3(scrollviewpaneldown.transform.localPosition.x + m_fShiftValue, scrollviewpaneldown.transform.localPosition.y);
		scrollviewpaneldown.clipOffset = new Vector2(scrollviewpaneldown.clipOffset.x - m_fShiftValue, scrollviewpaneldown.clipOffset.y);
	}

	/// <summary>
	/// slotnum is only logged. The relic is found through the item id the slot holds; the first
	/// record with that itemID becomes the main relic and its key is stored. With no match the main
	/// view is left unchanged.
	/// </summary>
	public void DownslotClick(int slotnum, RelicSlot _slot)
	{
		Debug.Log("Now Down Click = " + slotnum);
		int num = 0;
		if (_slot.m_item != null)
		{
			// The slot's item ID is a string and is parsed to compare it with relic item ids.
			num = Convert.ToInt32(_slot.m_item.ID);
		}
		// Only the five carousel slots are cleared before this slot is marked selected.
		for (int i = 0; i < 5; i++)
		{
			_RelicSlot[i + 4].Selected(false);
		}
		_slot.Selected(true);
		foreach (KeyValuePair<int, Relic> item in Singleton<MainPlayer>.Instance.relicRecord.record)
		{
			if (item.Value.itemID == num)
			{
				SetMainItem(item.Value);
				m_iNowRelicIndex = item.Key;
				break;
			}
		}
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Relic/UIRelicOnRune";
	}

	/// <summary>
	/// Back/undo closes the window and reports the action handled.
	/// </summary>
	public override bool OnUndo()
	{
		OnClose();
		return true;
	}
}
