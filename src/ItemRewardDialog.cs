/*
 * Shows a popup listing reward items. The OK button closes it, and the caller's callback runs
 * through onClose. Init sets the button and title text. It then chooses a static grid for fewer
 * than five items or a recycling wrap content for five or more, and fills each RewardItem slot
 * from the list. When the game is paused with timeScale 0, it also starts an unscaled coroutine on
 * the window object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ItemRewardDialog : CUIWindow {
	public UIButton OKBtn;
	public UILabel OKText,Title;
	public UIPanel scrollpanel;
	public TweenScale Window;

	// for wrapcontent
	public UIGrid WrapContent_S;
	public UIWrapContent WrapContent_B;


#region for scroll effect
	float posx;
	SpringPanel sp;
#endregion

public override void Initialize()
	{	
		OKBtn.onClick.Add(new EventDelegate(delegate {
			OnClose();
		}));
	}

	public override string GetPath()
	{
        return "UILocal/Prefabs/ItemRewardDialog";
	}
	public override bool OnUndo()
	{
		OnClose();
		return true;
	}
	public void Init(string ok, string title,List<Item> itemlist,Action onOK)
	{
		onClose.Add(onOK);

		// A null or empty label falls back to the localized key "LS7".
		if (String.IsNullOrEmpty(ok)){
			OKText.text = Localization.Get("LS7");
		}else{
			OKText.text = ok;
		}

		// Only an exactly empty title takes the localized default.
		if(title == string.Empty){
			Title.text = Localization.Get("UI3010");
		}else {
			Title.text = title;
		}

		// With a callback, the click list is reduced to a single OnClose handler. The callback
		// itself still fires through onClose.
		if(onOK != null){
			OKBtn.onClick.Clear();
			OKBtn.onClick.Add(new EventDelegate(delegate {
				OnClose();
			}));
		}
		//raise scrollpanel deep
		scrollpanel.depth =  GetComponent<UIPanel>().depth +1;

		// For example, 4 items use the static grid and 5 items switch to the wrap content.
		if(itemlist.Count < 5){
			GameObject SmallObject = WrapContent_S.gameObject; 
			SmallObject.SetActiveSafe(true);
			GameObject BigObject = WrapContent_B.gameObject; 
			BigObject.SetActiveSafe(false);

			SetSmallData(itemlist);
		}else {
			GameObject SmallObject = WrapContent_S.gameObject; 
			SmallObject.SetActiveSafe(false);
			GameObject BigObject = WrapContent_B.gameObject; 
			BigObject.SetActiveSafe(true);


			List<RewardItem> WrapList = new List<RewardItem>();
			WrapContent_B.gameObject.GetComponentsInChildren<RewardItem>(WrapList);
			// The bounds limit scrolling to real entries; 7 items give indices 0 to 6.
			WrapContent_B.maxIndex = itemlist.Count -1;
			WrapContent_B.minIndex = 0 ;
			// Called each time the wrap content repositions a child. Mathf.Abs folds negative
			// indices onto list positions, and anything past the end hides the slot.
			WrapContent_B.onInitializeItem =  delegate(GameObject go, int Wrap, int index) {
				RewardItem _itemslot = go.transform.GetComponentInChildren<RewardItem>();
				if(_itemslot != null){
					if(Mathf.Abs(index) >= itemlist.Count){
						_itemslot.gameObject.SetActiveSafe(false);
					}else{
						_itemslot.gameObject.SetActiveSafe(true);
						_itemslot.init(itemlist[Mathf.Abs(index)]);
					}
				}
			};
			WrapContent_B.Init();
			WrapContent_B.Reset();
		}
		// Only while paused, start UIGachaHero.sUnscale on this window.
		if(Time.timeScale == 0)
			StartCoroutine(UIGachaHero.sUnscale (this.gameObject ,null,null));
	}
	
	/// <summary>
	/// Fills the prebuilt RewardItem children in hierarchy order and hides the surplus. For
	/// example, 3 items with 4 slots hides the fourth. Reposition then re-lays out the grid after
	/// the visibility changes.
	/// </summary>
	void SetSmallData(List<Item> itemlist){
		List<RewardItem> WrapList = new List<RewardItem>();
		WrapContent_S.gameObject.GetComponentsInChildren<RewardItem>(WrapList);

		for(int i=0 ; i < WrapList.Count ;i++){
			if(i < itemlist.Count){
				WrapList[i].init(itemlist[i]);
			}else{
				WrapList[i].gameObject.SetActiveSafe(false);
			}

		}
		WrapContent_S.Reposition() ;

	}

	void CheckDataCount(List<Item> itemlist){
	}

	/// <summary>
	/// Waits for the end of the frame, then centers the scroll content and turns scrolling off.
	/// </summary>
	IEnumerator timestop(){
		yield return new WaitForEndOfFrame();
		UIScrollView ui = scrollpanel.GetComponent<UIScrollView>();
		ui.contentPivot = UIWidget.Pivot.Center;
		scrollpanel.GetComponent<UIScrollView>().ResetPosition();
		scrollpanel.GetComponent<UIScrollView>().enabled = false;
	}
	/// <summary>
	/// Plays the open sound 0.2 seconds after starting.
	/// </summary>
	IEnumerator timestop3(){
		yield return new WaitForSeconds(0.2f);
		Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_ItemRewardDialogOpen");
	}
}
