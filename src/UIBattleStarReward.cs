/*
 * Shows a stage's star-reward boxes. Init sums the per-level stars from the given dictionary, sets
 * up each box whose Star and RewardID columns exist, and fills a progress bar and a total label.
 * Clicking a box toggles the shared UIBattleStarRewardDialog, whose callback refreshes that box,
 * the main box and the hint after a claim.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class UIBattleStarReward : MonoBehaviour
{
	private int StageID;
	private int GotStar;
	/// <summary>
	/// Stars per level; its values are summed into GotStar and passed on to the dialog.
	/// </summary>
	private Dictionary<int, int> LevelStarDict;

	public UIPanel MainPanel;
	public UIButton MainBoxButton;
	public UILabel MainButtonLabel;
	public GameObject Progress;
	public UISprite ProgressBar;
	public UIButton[] BoxButtons;
	public UIBattleStarRewardDialog RewardDialog;
	public CUIHint Hint;

	public void Init(int stageID, Dictionary<int, int> dict, int depth)
	{
		StageID = stageID;
		LevelStarDict = dict;
		MainPanel.depth = depth;
		RewardDialog.gameObject.SetActiveSafe(false);
		Progress.SetActiveSafe(false);

		GotStar = 0;
		foreach(int s in LevelStarDict.Values) {
			GotStar += s;
		}

		int gotStarBoxCount = 0;
		int maxStar = 0;
		// Boxes are keyed 1-based: button i reads columns Star{i+1} and RewardID{i+1}, and a
		// button without both columns is hidden.
		for(int i = 0; i < BoxButtons.Length; i++) {
			UIButton button = BoxButtons[i];
			string key = (i + 1).ToString();
			if(CommonData.Instance.mStarRewardTable.HasLabel("Star" + key) && CommonData.Instance.mStarRewardTable.HasLabel("RewardID" + key)) {
				int star = CommonData.Instance.mStarRewardTable.GetValue<int>(stageID, "Star" + key, 0);
				int rewardID = CommonData.Instance.mStarRewardTable.GetValue<int>(stageID, "RewardID" + key, 0);
				SetBox(i + 1, button, star, rewardID);

				if(maxStar < star) {
					maxStar = star;
				}
				if(GotStar >= star) {
					gotStarBoxCount++;
				}
			}
			else {
				button.gameObject.SetActiveSafe(false);
			}
		}

		// Each reached box adds a third; with all three reached the bar shows 0.99.
		ProgressBar.fillAmount = 0.33f * gotStarBoxCount;
		// Two-digit counts: for example, 7 of 15 stars reads 07/15.
		MainButtonLabel.text = GotStar.ToString("00") + "/" + maxStar.ToString("00");
		MainBoxButton.onClick.Add(new EventDelegate(delegate() {
			Progress.SetActiveSafe(!Progress.activeSelf);
		}));

		Hint.SetActiveType(IsAnyReward());
		RefreshMainBox();
	}

	/// <summary>
	/// True when some configured box among 1 to 3 has its threshold reached but no claim recorded.
	/// </summary>
	private bool IsAnyReward()
	{
		for(int boxIndex = 1; boxIndex <= 3; boxIndex++) {
			if(!CommonData.Instance.mStarRewardTable.HasLabel("Star" + boxIndex.ToString()) || !CommonData.Instance.mStarRewardTable.HasLabel("RewardID" + boxIndex.ToString())) {
				continue;
			}
			int star = CommonData.Instance.mStarRewardTable.GetValue<int>(StageID, "Star" + boxIndex.ToString(), 0);
			if(GotStar >= star && !Singleton<MainPlayer>.Instance.IsStageStarRecord(StageID, boxIndex)) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// index is 1-based; an out-of-range index changes nothing.
	/// </summary>
	private void RefreshBox(int index)
	{
		bool get = Singleton<MainPlayer>.Instance.IsStageStarRecord(StageID, index);
		int buttonIndex = index - 1;
		if(buttonIndex >= 0 && buttonIndex < BoxButtons.Length) {
			UIButton button = BoxButtons[buttonIndex];
			button.transform.Find("Open").gameObject.SetActiveSafe(get);
			button.transform.Find("Sprite").gameObject.SetActiveSafe(!get);
		}
	}

	/// <summary>
	/// The main box shows open only when every configured box among 1 to 3 has been claimed; with
	/// none configured it also shows open.
	/// </summary>
	private void RefreshMainBox()
	{
		bool get = true;

		for(int boxIndex = 1; boxIndex <= 3; boxIndex++) {
			if(!CommonData.Instance.mStarRewardTable.HasLabel("Star" + boxIndex.ToString()) || !CommonData.Instance.mStarRewardTable.HasLabel("RewardID" + boxIndex.ToString())) {
				continue;
			}
			if(!Singleton<MainPlayer>.Instance.IsStageStarRecord(StageID, boxIndex)) {
				get = false;
				break;
			}
		}

		MainBoxButton.transform.Find("Open").gameObject.SetActiveSafe(get);
		MainBoxButton.transform.Find("Sprite").gameObject.SetActiveSafe(!get);
	}

	/// <summary>
	/// The click handler captures index, star and rewardID, so the dialog always opens for this
	/// particular box.
	/// </summary>
	private void SetBox(int index, UIButton button, int star, int rewardID)
	{
		RefreshBox(index);
		button.transform.Find("Label").GetComponent<UILabel>().text = star.ToString();
		button.onClick.Add(new EventDelegate(delegate() {
			RewardDialog.gameObject.SetActiveSafe(!RewardDialog.gameObject.activeSelf);
			if(RewardDialog.gameObject.activeSelf) {
				RewardDialog.Init(index, star, rewardID, StageID, LevelStarDict, delegate(int i) {
					RefreshBox(i);
					RefreshMainBox();
					Hint.SetActiveType(IsAnyReward());
				});
			}
		}));
	}
}
