/*
 * Breaks, in one request, every relic stack whose rank is ticked on the four toggles. onBreak maps
 * the toggles to ranks 1 to 4 and gathers the matching relic items from the inventory. It sends
 * them to the relic record, and the callback rebuilds the relic list, refreshes the relic window
 * and closes this popup. equipR and m_UIRelic are assigned by UIRelicEquipR when it opens this
 * window.
 */
using System;
using System.Collections.Generic;

public class UIRelicBreak : CUIWindow
{
	public UIButton closeBtn;

	public UIButton oneBreak;

	public UIToggle whiteT;

	public UIToggle greenT;

	public UIToggle blueT;

	public UIToggle purple;

	public UIRelic m_UIRelic;

	public UIRelicEquipR equipR;

	public override void Initialize()
	{
		this.closeBtn.onClick.Add(new EventDelegate(delegate()
		{
			this.OnUndo();
		}));
		this.oneBreak.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.onBreak)));
	}

	private void onBreak()
	{
		MainPlayer instance = Singleton<MainPlayer>.Instance;
		List<int> breakRank = new List<int>();
		List<Item> breakRelicList = new List<Item>();
		if (this.whiteT.value)
		{
			breakRank.Add(1);
		}
		if (this.greenT.value)
		{
			breakRank.Add(2);
		}
		if (this.blueT.value)
		{
			breakRank.Add(3);
		}
		if (this.purple.value)
		{
			breakRank.Add(4);
		}
		// No request is sent when no toggle is ticked.
		if (breakRank.Count == 0)
		{
			return;
		}
		int num = 0;
		foreach (Item current in instance.GetItemLists())
		{
			if (current.Type == ItemType.Relic && breakRank.Contains(current.iRank))
			{
				breakRelicList.Add(current);
				// num adds up stack amounts rather than stacks, so the request is skipped when the
				// matching stacks hold no relics.
				num += current.Amount;
			}
		}
		if (num == 0)
		{
			return;
		}
		instance.relicRecord.BreakAllRelic(breakRank, breakRelicList, delegate
		{
			this.equipR.Init();
			this.m_UIRelic.Refresh();
			this.OnUndo();
		});
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Relic/UIRelicBreak";
	}

	public override bool OnUndo()
	{
		this.OnClose();
		return true;
	}
}
