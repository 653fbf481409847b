/*
 * Dialog for one star-reward box. Init shows the box's stars against its threshold and its reward
 * items, and wires the close and action buttons. Once enough stars are gathered, the action button
 * asks the web service for the reward, shows the returned items, records the claim on MainPlayer
 * and calls back so the box list can refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class UIBattleStarRewardDialog : MonoBehaviour
{
	private int StageID;
	private int Index;
	private int CheckStar;
	private int GotStar;
	private List<Item> ItemList;
	private Dictionary<int, int> LevelStarDict;

	public UIButton CloseButton;
	public UILabel StarAmount;
	public UIGrid ItemGrid;
	public ItemSlot[] ItemIcons;
	public UIButton Button;
	public UILabel ButtonLabel;
	
	/// <summary>
	/// Three states: claimed (button disabled), not enough stars, or claimable.
	/// </summary>
	private void RefreshButton()
	{
		if(Singleton<MainPlayer>.Instance.IsStageStarRecord(StageID, Index)) {
			Button.normalSprite = "ID_button_p03a";
			Button.collider.enabled = false;
			ButtonLabel.text = Localization.Get("UI280004");
		}
		else if(GotStar < CheckStar) {
			Button.normalSprite = "ID_button_p02";
			Button.collider.enabled = true;
			ButtonLabel.text = Localization.Get("UI280003");
		}
		else {
			Button.normalSprite = "ID_button_p01";
			Button.collider.enabled = true;
			ButtonLabel.text = Localization.Get("UI280002");
		}
	}

	public void Init(int index, int star, int rewardID, int stageID, Dictionary<int, int> dict, System.Action<int> refresh)
	{
		StageID = stageID;
		Index = index;
		CheckStar = star;
		LevelStarDict = dict;

		GotStar = 0;
		foreach(int s in LevelStarDict.Values) {
			GotStar += s;
		}
		// Clamped so the label never exceeds the threshold: 20 stars against a threshold of 15
		// shows 15/15.
		if(GotStar > CheckStar) {
			GotStar = CheckStar;
		}

		ItemList = CommonData.Instance.GetRewardList(rewardID);

		// Slots beyond the length of the reward list are hidden.
		for(int j = 0, max2 = ItemIcons.Length; j < max2; ++j)
		{
			if (j < ItemList.Count)
			{
				ItemIcons[j].SetItem(ItemList[j], true, ItemSlotType.None, true);
				ItemIcons[j].gameObject.SetActiveSafe(true);
			}
			else
			{
				ItemIcons[j].gameObject.SetActiveSafe(false);
			}
		}

		ItemGrid.Reposition();
		StarAmount.text = GotStar.ToString("00") + "/" + CheckStar.ToString("00");

		// The dialog is opened again for each box: its handlers replace the last box's.
		CloseButton.onClick.Clear();
		CloseButton.onClick.Add(new EventDelegate(delegate() {
			this.gameObject.SetActiveSafe(false);
		}));

		RefreshButton();
		Button.onClick.Clear();
		Button.onClick.Add(new EventDelegate(delegate() {
			// GotStar is clamped to CheckStar, so this holds exactly when the threshold is met;
			// otherwise the button just closes the dialog.
			if(GotStar >= CheckStar) {
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("stageID", StageID.ToString());
				// The star parameter carries the box index, not the threshold.
				parameters.Add("star", Index.ToString());
				parameters.Add("levelDict", Json.Serialize(LevelStarDict));
				CUIWebService.RequestWithConnectUI("player/stagestarreward", Json.Serialize(parameters), true, true, delegate(WebService.CWebServiceResult result) {
					List<Item> list = null;

					// Items come from rewardList entries that have both AttachmentID and Amount;
					// other entries are dropped.
					Dictionary<string,object> dict = result.jsonValue.GetMap();
					if(dict != null) {
						if(dict.ContainsKey("rewardList")) {
							list = new List<Item>();

							List<object> rewardListJson = dict["rewardList"] as List<object>;
							foreach(object v in rewardListJson) {
								var vdict = v as Dictionary<string,object>;
								if(vdict.ContainsKey("AttachmentID") && vdict.ContainsKey("Amount")) {
									string attachmentID = System.Convert.ToString(vdict["AttachmentID"]);
									int amount = System.Convert.ToInt32(vdict["Amount"]);
									list.Add(new Item(attachmentID, amount));
								}
							}
						}
					}
					
					if(list != null) {
						Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, list, true, null);
					}
					else {
						// When the reply has no rewardList, the configured reward list is shown
						// instead.
						Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, ItemList, true, null);
					}

					// The claim is stored locally under stage and box index, so RefreshButton and
					// the box list see it without a reload.
					if(!Singleton<MainPlayer>.Instance.stagestarrecord.ContainsKey(StageID)) {
						Singleton<MainPlayer>.Instance.stagestarrecord.Add(StageID, new Dictionary<int, bool>());
					}
					Singleton<MainPlayer>.Instance.stagestarrecord[StageID].Add(Index, true);

					RefreshButton();

					if(refresh != null) {
						refresh(Index);
					}
				});
			}
			else {
				this.gameObject.SetActiveSafe(false);
			}
		}));
	}
}
