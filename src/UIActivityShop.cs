/*
 * Shows the player's activity shops as buttons and lists the selected shop's items in a recycled
 * scroll list. Refresh matches the button grid to the shop list on MainPlayer, restores the
 * selection and calls ChangeShop. ChangeShop loads that shop's items and fills rows through the
 * wrap content's initialize callback. Update keeps the countdown current and runs Refresh again
 * once the selected shop has ended. BuyItem checks every price against the player's holdings
 * before buying.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIActivityShop : CUIWindow {
	/// <summary>
	/// Items per wrap row, used when ChangeShop turns the item count into a row count.
	/// </summary>
	const int column = 1;

	int m_iIndex;
	public UILabel m_Title;
	public UIGrid m_Grid;
	public UnityEngine.GameObject m_ShopButton;

	public UIScrollView m_Scroll;
	public UIWrapContent m_Wrap;

	public SpringPanel m_SpringPanel;
	/// <summary>
	/// The scroll view's resting position, captured in Initialize; clicking another shop springs
	/// the list back here before switching.
	/// </summary>
	Vector3 m_ScrollPos = Vector3.zero;

	List<UIButton> m_ButtonList = new List<UIButton> ();
	Activity m_Activity;

	public UILabel m_CountDown;

	/// <summary>
	/// A negative EndSeconds means the selected shop has ended, so Refresh prunes the list and
	/// picks a new selection.
	/// </summary>
	void Update () {
		if(m_Activity != null) {
			int sec = m_Activity.EndSeconds();
			if(sec < 0) {
				Refresh();
			} else {
				SetCountDown(m_Activity.EndSeconds());
			}
		}
	}

	void SetCountDown(int seconds) {
		// Example: 90061 seconds gives 1 day, then 3661 left gives 1 hour, and 61 left gives 1
		// minute and 1 second, shown as day 1 and time "01:01:01".
		int day = seconds / (24 * 60 * 60);
		seconds %= (24 * 60 * 60);
		int hour = seconds / (60 * 60);
		seconds %= (60 * 60);
		int minutes = seconds / 60;
		seconds %= 60;
		string time = hour.ToString ("00") + ":" + minutes.ToString ("00") + ":" + seconds.ToString ("00");
		m_CountDown.text = Localization.Get ("UI3016").Replace ("%day", day.ToString ()).Replace ("%time", time);
	}

	public override void Initialize() {
		m_Scroll.panel.depth = Depth + 1;
		m_Wrap.Init ();
		Refresh ();	
		m_ScrollPos = m_Scroll.transform.localPosition;
	}

	void Refresh () {
		// CheckShopID runs first so the count below reflects the pruned list; with no shops left
		// the window closes.
		Singleton<MainPlayer>.Instance.m_ActivityShop.CheckShopID ();
		
		if ( Singleton<MainPlayer> .Instance .m_ActivityShop.m_ActivityShopList.Count == 0 ) {
			OnClose();
			return;
		}
		
		// The template button itself is entry 0 of m_ButtonList, and clones are appended in the
		// order they are added to the grid.
		if ( m_ButtonList .Count == 0 ) {
			m_ButtonList .Add (m_ShopButton .GetComponent <UIButton >());
		}

		int activityCount = Singleton<MainPlayer>.Instance.m_ActivityShop.m_ActivityShopList.Count;
		// Buttons are only added, never removed, so surplus grid children stay and SetButton hides
		// them.
		if (m_Grid.transform.childCount < activityCount) {
			for (int i = m_Grid.transform.childCount; i < activityCount; i++) {
				GameObject go = NGUITools.AddChild (m_Grid.gameObject, m_ShopButton);
				m_ButtonList .Add (go .GetComponent <UIButton >());
			}
			m_Grid.Reposition();
		}

		// m_iIndex keeps the previous selection, and is pulled back to the last shop if pruning
		// left it past the end.
		m_ButtonList [m_iIndex].normalSprite = "ID_button_p08a";
		if (m_iIndex >= activityCount) {
			m_iIndex = activityCount - 1;
		}
		ChangeShop (m_iIndex);
		
		for ( int iCount = 0; iCount < m_Grid.transform .childCount; iCount++ ) {
			Transform trButton = m_Grid.transform .GetChild ( iCount );

			SetButton ( iCount, m_ButtonList[iCount], iCount < activityCount );
			
			if ( iCount < activityCount ) {
				int shopID = Singleton<MainPlayer>.Instance.m_ActivityShop.m_ActivityShopList[iCount].m_iParam;
				UILabel lblName = trButton.Find ("Label").GetComponent<UILabel> ();
				lblName.text = Singleton<MainPlayer>.Instance.m_ActivityShop.GetShopName (shopID);

				CUIHint hint = trButton.Find ("Notify").GetComponent<CUIHint> ();
				hint.SetActiveType (Singleton<MainPlayer>.Instance.m_ActivityShop.IsActivityShopHint (shopID));
			}
		}
	}

	/// <summary>
	/// Indexes the shop list only for buttons that have a matching shop; surplus buttons stay
	/// hidden.
	/// </summary>
	void RefreshButtonHint() {
		for(int i = 0, l = Mathf.Min (m_ButtonList.Count, Singleton<MainPlayer>.Instance.m_ActivityShop.m_ActivityShopList.Count); i < l; i++) {
			int shopID = Singleton<MainPlayer>.Instance.m_ActivityShop.m_ActivityShopList[i].m_iParam;
			CUIHint hint = m_ButtonList[i].transform.Find ("Notify").GetComponent<CUIHint> ();
			hint.SetActiveType (Singleton<MainPlayer>.Instance.m_ActivityShop.IsActivityShopHint (shopID));
		}
	}

	void SetButton (int i, UIButton button, bool active) {
		if ( button == null ) {
			return;
		}
		button .onClick .Add (new EventDelegate (delegate() {
			// Clicks on the current shop, or while the list is still scrolling, are ignored.
			if ( m_iIndex != i && m_Scroll .isMoving == false ) {
				m_ButtonList [m_iIndex ].normalSprite = "ID_button_p08a";
				m_iIndex = i;
				m_SpringPanel .target = m_ScrollPos;
				m_SpringPanel.strength = 100;
				// The shop switch waits until the spring has moved the list back to m_ScrollPos,
				// so the new items are laid out from the stored position.
				m_SpringPanel.onFinished = delegate() { ChangeShop (m_iIndex); };
				m_SpringPanel.enabled = true;	
			}
		}));

		button.gameObject.SetActiveSafe (i < Singleton<MainPlayer>.Instance.m_ActivityShop.m_ActivityShopList.Count);
	}

	void ChangeShop(int iIndex) {
		m_iIndex = iIndex;
		m_ButtonList [m_iIndex].normalSprite = "ID_button_p08a_1";
		m_Activity = Singleton<MainPlayer>.Instance.m_ActivityShop.m_ActivityShopList [m_iIndex];
		// An ended shop triggers Refresh, which prunes it and chooses again instead of loading its
		// items.
		if(m_Activity.EndSeconds() < 0) {
			Refresh();
			return;
		}

		List<ActivityShopData> ItemList = Singleton<MainPlayer>.Instance.m_ActivityShop.m_ShopData[m_Activity.m_iParam];
		m_Title.text = Singleton<MainPlayer>.Instance.m_ActivityShop.GetShopName (m_Activity.m_iParam);
		SetCountDown(m_Activity.EndSeconds());

		// Scrolling is on only when there are more than six items.
		m_Scroll.enabled = ItemList.Count > 6;
		
		m_Wrap.maxIndex = 0;
		// Wrap indices run from 0 downward; with column 1 and 5 items, minIndex is -(5 + 0 - 1) =
		// -4, giving five rows from 0 to -4.
		m_Wrap.minIndex = -(ItemList.Count / column + (ItemList.Count % column > 0 ? 1 : 0) - 1);
		
		m_Wrap.onInitializeItem = delegate (GameObject go, int WrapIndex, int index) {
			UIActivityShopItem itemShop = go.transform.GetChild (0).GetComponent< UIActivityShopItem > ();
			
			// Negative wrap indices map back to item positions by absolute value, and rows past
			// the end hide their content.
			int realIndex = Mathf.Abs (index);
			if (realIndex < ItemList.Count) {
				itemShop.transform.GetChild (0).gameObject.SetActiveSafe (true);
				ActivityShopData data = ItemList [realIndex];
				itemShop .Init (data, Singleton<MainPlayer>.Instance.m_ActivityShop.GetShopItemAmount (data.m_iShopID, data.m_iIndex),  delegate {BuyItem (data );} );
			} else {
				itemShop .transform.GetChild (0).gameObject.SetActiveSafe (false);
			}
		};
		m_Wrap.Reset ();
		m_Wrap.Init ();	
	}


    void ShowItemData(ActivityShopData data) {
		if (Singleton<MainPlayer>.Instance.m_ActivityShop.IsBuyed (data.m_iShopID, data.m_iIndex)) {
			return;
		}

		GameObject uiShopOnBuy = Singleton<CUIManager>.Instance.ShowWindow ("UILocal/Prefabs/Shop/UIShopOnBuy", true, false, false);
		if (uiShopOnBuy != null) {
			UIShopOnBuyItem uiShopOnBuyItem = uiShopOnBuy.GetComponent<UIShopOnBuyItem> ();
			if (uiShopOnBuyItem != null) {
                string type = string.Empty;
                int price = 0;
                // Only the first price entry is shown in the dialog.
                foreach (KeyValuePair<string, int> pair in data.m_Price) {
                    type = pair.Key;
                    price = pair.Value;
                    break;
                }

                uiShopOnBuyItem.SetItem (data .m_Item, type, price, 0);
                uiShopOnBuyItem.fnOnBuy = delegate () {
					// The dialog closes only after the purchase callback runs.
					BuyItem (data, delegate () {
						uiShopOnBuyItem.OnClose ();
					});
				};
			}
		}
	}

	void BuyItem (ActivityShopData data, Action onFinished = null) {
		if ( Singleton<MainPlayer>.Instance.m_ActivityShop.IsBuyed (data.m_iShopID, data.m_iIndex) ) {
			return;
		}
		
		bool isEnough = true;
		MainPlayer.EMoney mType = MainPlayer.EMoney.eCount;

        // Every price entry must be covered. A currency type is resolved only when the price has a
        // single entry, so a price with several entries falls back to the generic message.
        foreach (KeyValuePair<string, int> pair in data.m_Price) {
            if (data.m_Price.Count == 1) {
                mType = MainPlayer.TabletoMoneyType(new ItemName(pair.Key).tableID);
            }
            if (Singleton<MainPlayer>.Instance.GetItemAmountByID(pair.Key) < pair.Value) {
				isEnough = false;
				break;
			}		
		}
		
		if (isEnough) {
			// After the purchase completes, button hints and all visible rows are refreshed so the
			// stock and affordability shown stay current.
			Singleton<MainPlayer>.Instance.m_ActivityShop.BuyActivityShop (data, delegate() {
				RefreshButtonHint ();
				m_Wrap.ResetAll ();
				if (onFinished != null) {
					onFinished ();
				}
			});
		} else {
			if (mType != MainPlayer.EMoney.eCount) {
				Singleton<CUIManager>.Instance.ShowNoMoneyDialog (null, mType);
			} else {
				Singleton<CUIManager>.Instance.ShowMessage (string.Empty, string.Empty, Localization.Get ("UI1002"), null);
			}
		}
	}

	public override string GetPath() {
		return "UILocal/Prefabs/Shop/UIActivityShop";
	}

	/// <summary>
	/// The back action closes the window and reports it as handled.
	/// </summary>
	public override bool	OnUndo()	{
		OnClose ();
		return true;
	}
}
