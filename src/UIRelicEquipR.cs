/*
 * Scrolling grid of the player's relic items, four to a row, inside the relic window. Init wires
 * the one-click buttons once, rebuilds the flat RelicList from the inventory, re-initialises the
 * wrap content and springs the panel back to its first position. Tapping a slot opens the equip
 * popup for that item. That popup and the one-click actions call back into equip or Init to keep
 * the list current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRelicEquipR : MonoBehaviour
{
	public UIRelic m_UIRelic;

	private List<Item> RelicList = new List<Item>();

	private NewGuideButton newGuideOneClickEquip;

	public UIButton OneClickEquip;

	public UIButton OneClickBreak;

	public UIWrapContent r_Wrap;

	public UIPanel p;

	public UIPanel ButtonPanel;

	public bool first = true;

	private Vector3 topPos = Vector3.zero;

	private int rowmax = 4;

	public void Init()
	{
		// One-time setup: topPos is taken before any scrolling so later calls can spring back to
		// it, and the handlers are added once only.
		if (this.first)
		{
			this.topPos = this.p.transform.localPosition;
			this.first = false;
			this.OneClickBreak.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.onOneBreak)));
			this.newGuideOneClickEquip = NewGuideButton.AddNewGuideButton(this.OneClickEquip.gameObject, "Button", "UIRelicEquipR", "AutoEquip", null, false);
			this.OneClickEquip.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.onOneEquip)));
		}
		this.setData();
		this.setWrap();
		SpringPanel component = this.p.GetComponent<SpringPanel>();
		component.target = this.topPos;
		component.strength = 20f;
		component.enabled = true;
	}

	/// <summary>
	/// The list panel sits one above the given depth and the button panel, when present, two above.
	/// </summary>
	public void SetDepth(int depth)
	{
		this.p.depth = depth + 1;
		if (this.ButtonPanel != null)
		{
			this.ButtonPanel.depth = depth + 2;
		}
	}

	private void setWrap()
	{
		// Rows run from 0 downward. With 9 relics and rowmax 4, minIndex is -2, which gives rows
		// 0, -1 and -2.
		this.r_Wrap.minIndex = -(this.RelicList.Count / this.rowmax);
		this.r_Wrap.maxIndex = 0;
		this.r_Wrap.onInitializeItem = delegate(GameObject go, int Wrap, int index)
		{
			RelicWrapSlot component = go.GetComponent<RelicWrapSlot>();
			int i = 0;
			int count = component.Relics.Count;
			while (i < count)
			{
				// The row index is negative, so Mathf.Abs(index * rowmax) + i is the flat
				// position. Row -2, slot 0 maps to 8 and is shown; slot 1 maps to 9 and is hidden
				// when only 9 relics exist.
				if (this.RelicList.Count > Mathf.Abs(index * this.rowmax) + i)
				{
					int index2 = Mathf.Abs(index * this.rowmax) + i;
					component.Relics[i].gameObject.SetActiveSafe(true);
					Item item = this.RelicList[index2];
					component.Relics[i].SetItem(item, false, ItemSlotType.None, false);
					component.Relics[i].ItemAmount.gameObject.SetActiveSafe(false);
					NewGuideButton.AddNewGuideButton(component.Relics[i].gameObject, "Item", "UIRelic", item.ID, null, true);
					UIButton component2 = component.Relics[i].GetComponent<UIButton>();
					if (component2 != null)
					{
						EventDelegate.Add(component2.onClick, new EventDelegate.Callback(this.onClick));
					}
				}
				else
				{
					component.Relics[i].gameObject.SetActiveSafe(false);
				}
				i++;
			}
		};
		this.r_Wrap.Init();
	}

	private void setData()
	{
		this.RelicList.Clear();
		foreach (Item current in Singleton<MainPlayer>.Instance.GetItemLists())
		{
			if (current.Type == ItemType.Relic)
			{
				// Each copy in a stack becomes its own entry pointing at the same Item, so a stack
				// of 3 fills three slots.
				for (int i = 0; i < current.Amount; i++)
				{
					this.RelicList.Add(current);
				}
			}
		}
		// Highest rank comes first, with ties ordered by ascending equip type.
		this.RelicList.Sort((Item x, Item y) => (x.iRank != y.iRank) ? (y.iRank - x.iRank) : (x.iNewEquipType - y.iNewEquipType));
	}

	public void equip(Item i)
	{
		// List.Remove drops only the first matching entry, which is one copy of a stack.
		this.RelicList.Remove(i);
		this.p.GetComponent<UIScrollView>().ResetPosition();
		this.r_Wrap.ResetAll();
	}

	private void onClick()
	{
		GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicEquip", ShowWindowParam.eMask, null);
		if (gameObject != null)
		{
			// UIButton.current is the button whose click is being handled, so its ItemSlot yields
			// the tapped item.
			ItemSlot component = UIButton.current.GetComponent<ItemSlot>();
			UIRelicEquip component2 = gameObject.GetComponent<UIRelicEquip>();
			component2.Init(component.m_item);
			component2.m_UIRelic = this.m_UIRelic;
			component2.equipR = this;
		}
	}

	private void onOneBreak()
	{
		GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicBreak", ShowWindowParam.eMask, null);
		if (gameObject != null)
		{
			UIRelicBreak component = gameObject.GetComponent<UIRelicBreak>();
			component.equipR = this;
			component.m_UIRelic = this.m_UIRelic;
		}
	}

	private void onOneEquip()
	{
		int oldpower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
		// The callback rebuilds the list, advances the guide step tied to this button and shows
		// the power change.
		this.m_UIRelic.oneEquip(delegate
		{
			this.Init();
			if (this.newGuideOneClickEquip != null)
			{
				this.newGuideOneClickEquip.Next();
			}
			int newPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
			Singleton<CUIManager>.Instance.ShowChessboardPower(oldpower, newPower);
		});
	}
}
