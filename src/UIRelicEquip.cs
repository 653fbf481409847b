/*
 * Detail popup for one relic item in the list, opened by UIRelicEquipR, which calls Init and then
 * sets m_UIRelic and equipR. It shows the item, its main-attribute bonus text and whether that
 * relic slot is filled, and it offers equip or break. Both actions go through the relic record.
 * Their callbacks refresh the relic window, delete one copy from the inventory, drop one copy from
 * the list and close the popup.
 */
using System.Collections.Generic;

public class UIRelicEquip : CUIWindow
{
	public UIRelic m_UIRelic;

	public UIButton CloseBtn;

	public ItemSlot slot;

	public UILabel effect;

	public UIButton equipBtn;

	public UIButton breakBtn;

	public UIRelicEquipR equipR;

	public UILabel equiplb;

	public UILabel relic_name;

	private Item m_item;

	public override void Initialize()
	{
		this.CloseBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnClose)));
		this.equipBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.onEquip)));
		this.breakBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.onBreak)));
	}

	public void Init(Item i)
	{
		MainPlayer instance = Singleton<MainPlayer>.Instance;
		this.slot.SetItem(i, false, ItemSlotType.None, false);
		this.slot.ItemAmount.gameObject.SetActiveSafe(false);
		this.m_item = i;
		// If the item's equip type already holds a relic, equipping stays enabled only when this
		// item's rank is strictly above the equipped item's Item_Rank. For example, a rank 3 item
		// over an equipped rank 3 disables the button.
		if (instance.relicRecord.record.ContainsKey(i.iNewEquipType))
		{
			int itemID = instance.relicRecord.record[i.iNewEquipType].itemID;
			if (i.iRank <= CommonData.Instance.mItemTable.GetValue<int>(itemID, "Item_Rank", 0))
			{
				this.equipBtn.isEnabled = false;
			}
			this.equiplb.text = Localization.Get("UI290041");
		}
		else
		{
			this.equiplb.text = Localization.Get("UI290002");
		}
		this.effect.text = this.getAttrString(true);
		this.relic_name.text = this.m_item.Name;
	}

	private void onEquip()
	{
		// Power is read before the swap so the callback can show the difference once the record
		// confirms the change.
		int oldpower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
		Singleton<MainPlayer>.Instance.relicRecord.ChangeRelic(this.m_item.iNewEquipType, this.m_item.tableID, delegate
		{
			this.m_UIRelic.Refresh();
			Singleton<MainPlayer>.Instance.DeleteItem(this.m_item.tableID, 1, true);
			this.equipR.equip(this.m_item);
			int newPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
			Singleton<CUIManager>.Instance.ShowChessboardPower(oldpower, newPower);
			this.OnClose();
		});
	}

	private void onBreak()
	{
		Singleton<MainPlayer>.Instance.relicRecord.BreakRelic(this.m_item.tableID, delegate
		{
			this.m_UIRelic.Refresh();
			Singleton<MainPlayer>.Instance.DeleteItem(this.m_item.tableID, 1, true);
			this.equipR.equip(this.m_item);
			this.OnClose();
		});
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Relic/UIRelicEquip";
	}

	public override bool OnUndo()
	{
		this.OnClose();
		return true;
	}

	/// <summary>
	/// Item_ExtentionValue gives the relic row, and its TransPower is scaled by 0.01 (the default
	/// 100 gives 1.0, 150 gives 1.5). Both go to updateRelicMainAttr, and each positive attribute
	/// becomes one line.
	/// </summary>
	public string getAttrString(bool hasTitle = true)
	{
		string text = string.Empty;
		int value = CommonData.Instance.mItemTable.GetValue<int>(this.m_item.tableID, "Item_ExtentionValue", 0);
		float newValue = CommonData.Instance.mRelic.GetValue<float>(value, "TransPower", 100f) * 0.01f;
		Dictionary<ItemAttribute, int> dictionary = new Dictionary<ItemAttribute, int>();
		Singleton<MainPlayer>.Instance.relicRecord.updateRelicMainAttr(ref dictionary, value, newValue);
		foreach (KeyValuePair<ItemAttribute, int> current in dictionary)
		{
			if (current.Value > 0)
			{
				text += this._attrString(CommonData.Instance.ItemAttrToString(current.Key), current.Value, hasTitle);
			}
		}
		return text;
	}

	/// <summary>
	/// Scales v by 0.01, so 250 reads 2.5. With hasTitle, the key comes first in a yellow NGUI
	/// colour tag. Every line ends with a newline.
	/// </summary>
	private string _attrString(string key, int v, bool hasTitle = true)
	{
		string text = string.Empty;
		float num = (float)v * 0.01f;
		string text2 = string.Empty;
		if (hasTitle)
		{
			text2 = string.Concat(new string[]
			{
				"[FFE300]",
				key,
				"[FFFFFF] ",
				num.ToString()
			});
		}
		else
		{
			text2 = "[FFFFFF] " + num.ToString();
		}
		text += text2;
		return text + "\n";
	}
}
