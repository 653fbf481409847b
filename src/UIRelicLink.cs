/*
 * Popup describing relic resonance for levels or for stars, chosen by the string given to Init;
 * any other string changes nothing. For the chosen kind it reads the threshold from settings and
 * asks the relic record for the current tier's attributes. If a next tier exists, it also reads
 * that tier's attributes. setattr writes each set into its grid. attrDict and the one flag are
 * shared between the two passes, so the second pass clears the dictionary and resets the flag
 * first.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRelicLink : CUIWindow
{
	public UIButton CloseBtn;

	public UILabel Title;

	public UILabel NowLevel;

	public UILabel NowAttr;

	public UIGrid NowGrid;

	public UILabel NewLevel;

	public UILabel NewAttr;

	public UIGrid NewGrid;

	public UILabel nextLevel;

	private Dictionary<ItemAttribute, int> attrDict = new Dictionary<ItemAttribute, int>();

	/// <summary>
	/// NGUI colour tags: the attribute name is shown in yellow, the value in white.
	/// </summary>
	private string attrS = "[FFE300]{0}[-][FFFFFF]{1}[-] ";

	/// <summary>
	/// Stays true until setattr writes its first attribute into the template label. Later
	/// attributes go into cloned labels.
	/// </summary>
	private bool one = true;

	public override void Initialize()
	{
		this.CloseBtn.onClick.Add(new EventDelegate(delegate()
		{
			this.OnUndo();
		}));
	}

	public void Init(string type)
	{
		if (type == "level")
		{
			this.Title.text = Localization.Get("UI290027");
			// int.Parse throws if the setting is not an integer.
			int minLvForResonance = int.Parse(CommonData.Instance.GetSetting("RelicLvResonance"));
			int levelResonanc = Singleton<MainPlayer>.Instance.relicRecord.getLevelResonanc();
			this.attrDict.Clear();
			Singleton<MainPlayer>.Instance.relicRecord.updateResonanceAttr(ref this.attrDict, Singleton<MainPlayer>.Instance.relicRecord.miniLevel, minLvForResonance);
			this.setattr(this.NowGrid, this.NowAttr);
			this.NowLevel.text = string.Format(Localization.Get("UI290028"), levelResonanc);
			// When the current tier already equals the next, the new-tier labels keep whatever
			// text they had.
			if (Singleton<MainPlayer>.Instance.relicRecord.LevelResonanc != Singleton<MainPlayer>.Instance.relicRecord.getNextLevelResonanc())
			{
				this.attrDict.Clear();
				this.one = true;
				Singleton<MainPlayer>.Instance.relicRecord.updateResonanceAttr(ref this.attrDict, Singleton<MainPlayer>.Instance.relicRecord.getNextLevelResonanc(), minLvForResonance);
				this.setattr(this.NewGrid, this.NewAttr);
				this.NewLevel.text = string.Format(Localization.Get("UI290029"), levelResonanc + 1);
			}
			this.nextLevel.text = string.Format(Localization.Get("UI290030"), Singleton<MainPlayer>.Instance.relicRecord.getNextLevelResonanc());
		}
		else if (type == "star")
		{
			this.Title.text = Localization.Get("UI290026");
			// This is the same flow as the level branch, but it uses the star threshold, miniStar
			// and the star resonance tiers.
			int minStarForResonance = int.Parse(CommonData.Instance.GetSetting("RelicStarResonance"));
			this.attrDict.Clear();
			int starResonanc = Singleton<MainPlayer>.Instance.relicRecord.getStarResonanc();
			Singleton<MainPlayer>.Instance.relicRecord.updateResonanceAttr(ref this.attrDict, Singleton<MainPlayer>.Instance.relicRecord.miniStar, minStarForResonance);
			this.setattr(this.NowGrid, this.NowAttr);
			this.NowLevel.text = string.Format(Localization.Get("UI290028"), starResonanc);
			if (Singleton<MainPlayer>.Instance.relicRecord.StarResonanc != Singleton<MainPlayer>.Instance.relicRecord.getNextStarResonanc())
			{
				this.attrDict.Clear();
				this.one = true;
				Singleton<MainPlayer>.Instance.relicRecord.updateResonanceAttr(ref this.attrDict, Singleton<MainPlayer>.Instance.relicRecord.getNextStarResonanc(), minStarForResonance);
				this.setattr(this.NewGrid, this.NewAttr);
				this.NewLevel.text = string.Format(Localization.Get("UI290029"), starResonanc + 1);
			}
			this.nextLevel.text = string.Format(Localization.Get("UI290031"), Singleton<MainPlayer>.Instance.relicRecord.getNextStarResonanc());
		}
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Relic/UIRelicLink";
	}

	public override bool OnUndo()
	{
		this.OnClose();
		return true;
	}

	/// <summary>
	/// The first positive attribute goes into lb itself. Each later one is added under grid as a
	/// clone of lb, and Reposition lays the grid out. Values are scaled by 0.01, so 350 shows as
	/// 3.5. Zero and negative entries are skipped.
	/// </summary>
	private void setattr(UIGrid grid, UILabel lb)
	{
		foreach (KeyValuePair<ItemAttribute, int> current in this.attrDict)
		{
			if (current.Value > 0)
			{
				if (this.one)
				{
					lb.text = string.Format(this.attrS, CommonData.Instance.ItemAttrToString(current.Key), (float)current.Value * 0.01f);
					this.one = false;
				}
				else
				{
					GameObject gameObject = NGUITools.AddChild(grid.gameObject, lb.gameObject);
					if (gameObject != null)
					{
						UILabel component = gameObject.GetComponent<UILabel>();
						component.text = string.Format(this.attrS, CommonData.Instance.ItemAttrToString(current.Key), (float)current.Value * 0.01f);
					}
				}
			}
		}
		grid.Reposition();
	}
}
