/*
 * Shows one item for a slot on a hero and acts on it through a main panel and a sub panel that
 * slides in beside it. Init fills the main panel and calls RefreshMainButton, which works out the
 * slot's equipment type and gives the main button its action: close, equip over the network, warn,
 * or open the sub panel. The sub panel shows a chain of items in m_SubItemList. Clicking a
 * material adds it to the chain, and clicking an earlier icon cuts the chain back to it. The last
 * item in the chain shows either its combine recipe or its ways to obtain it. Initialize must run
 * before Init and the slide methods, because it caches the two tweens they use.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHeroEquip : CUIWindow {
	private int m_HeroID;
	private bool m_Demo;
	private bool m_Combine;
	private int m_Index;
	private Item m_Item;
	
	public UIButton CloseButton;
	
	public UIPanel MainPanel;
	private TweenPosition MainTween;
	/// <summary>
	/// The main panel sits at x=218 until the sub panel opens, then slides to x=-38. HideSubWindow
	/// plays the same slide in reverse.
	/// </summary>
	private Vector3 m_vMainFrom = new Vector3(218, 0, 0);
	private Vector3 m_vMainTo = new Vector3(-38, 0, 0);
	
	public UILoadCommon m_ItemLoader;
	private ItemSlot m_ItemIcon;
	public UILabel m_ItemName;
	public UILabel m_ItemAmount;
	public UILabel m_ItemAttr;
	public UILabel m_Tip;
	
	public UIButton m_MainButton;
	public NewGuideButton m_MainNewGuideButton;
	public UILabel m_MainButtonText;
	/// <summary>
	/// Fetches the button's UIButtonScale the first time it is needed and keeps it. The sub-window
	/// methods turn it off while the sub panel is open and back on when it closes.
	/// </summary>
	private UIButtonScale MainButtonScale {
		get {
			if (m_MainButtonScale == null) {
				m_MainButtonScale = m_MainButton.gameObject.GetComponent<UIButtonScale>();
			}
			return m_MainButtonScale;
		}
	}
	private UIButtonScale m_MainButtonScale;
	
	/// <summary>
	/// Uses the parent window's depth when there is one, so this window stacks with its parent.
	/// </summary>
	public override int GetUIDepth()
	{
		if (m_Parent!=null) return m_Parent.GetUIDepth();
		return Depth;
	}

	/// <summary>
	/// Puts the mask one step under this window's own Depth, even when GetUIDepth returns the
	/// parent's depth.
	/// </summary>
	public override int GetMaskDepth() {
		return Depth - 1;
	}
	
	/// <summary>
	/// Shows or hides the parent together with this window, so the two appear and disappear as one.
	/// </summary>
	public override void Show()
	{
		base.Show();
		if (m_Parent!=null) m_Parent.Show();
	}
	
	public override void Hide()
	{
		base.Hide();
		if (m_Parent!=null) m_Parent.Hide();
	}
	
	/// <summary>
	/// Becomes true only when the slide-in tween finishes and false when the slide-out tween
	/// finishes. OnUndo reads it to decide whether Back steps through the chain or closes the
	/// window.
	/// </summary>
	private bool IsShowSubWindow;
	
	public UIPanel SubPanel;
	private TweenPosition SubTween;
	/// <summary>
	/// The sub panel enters from x=-295 and stops at x=-35. When it hides, it slides to x=-218 and
	/// is then deactivated.
	/// </summary>
	private Vector3 m_vSubFrom = new Vector3(-295, 0, 0);
	private Vector3 m_vSubTo = new Vector3(-35, 0, 0);
	private Vector3 m_vSubHide = new Vector3(-218, 0, 0);
	
	public GameObject[] SubItemIcons;
	public GameObject[] SubArrow;
	public UILabel SubItemName;
	
	public UIButton SubCombineButton;
	public UILabel SubCombineLabel;
	public UIButton SubBackButton;
	
	public GameObject ApproachObj;
    public UIHeroApproach UIApproach;
	
	public GameObject CombineObj;
	public GameObject ItemMaterial;
	public UIGrid Grid;
	public UITexture MainIcon;
	public UISprite MainFrame;
	public UISprite MainChip;
	public UISprite Line;
	public UILabel CombineCost;
	
	private UIEquipment.EType m_Type;
	
	/// <summary>
	/// The breadcrumb chain of items. Index 0 is the item passed to Init, and each later entry is a
	/// material of the entry before it.
	/// </summary>
	private List<Item> m_SubItemList = new List<Item>();

	private System.Action m_fnOnEquiped;
	
	/// <summary>
	/// Updates the "owned/required" text on each material cell in the grid. It depends on
	/// ShowCombine having built the cells in the same order as m_SubItem.CombineMaterial, because
	/// cell i is matched with the i-th recipe entry.
	/// </summary>
	public void Refresh() {
		if (CombineObj.activeSelf) {
			int index = 0;
			foreach(KeyValuePair<int, int> kv in m_SubItem.CombineMaterial) {
				Transform t = Grid.transform.GetChild(index);
				UILabel l = t.Find("Amount").GetComponent<UILabel>();
				l.text = Singleton<MainPlayer>.Instance.GetItemAmountByID(kv.Key).ToString() + "/" + kv.Value.ToString();
				++index;
			}
		}
	}
	
	/// <summary>
	/// demoType 1 sets demo mode and 2 sets combine mode. Any other value leaves both off, so the
	/// main button then follows the slot's equipment type.
	/// </summary>
	public void Init(int HeroID, int demoType, int index, Item item, System.Action onEquiped) {
		// Puts both panels back at their start positions, so a reused window opens with the sub
		// panel closed.
		MainPanel.transform.localPosition = m_vMainFrom;
		SubPanel.transform.localPosition = m_vSubFrom;
		m_HeroID = HeroID;
		m_Demo = (demoType == 1);
		m_Combine = (demoType == 2);
		m_Index = index;
		m_Item = item;
		m_fnOnEquiped = onEquiped;
		
		m_ItemIcon = m_ItemLoader.goUI.GetComponent<ItemSlot>();
		m_ItemIcon.SetItem(item, false, ItemSlotType.None, false);
		m_ItemIcon.ItemAmount.enabled = false;
		m_ItemName.text = item.ColorName;
		m_ItemAttr.text = item.AttrString("[ffdfad]","[ff8328]",string.Empty, false);
		
		Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(HeroID);
		
		m_SubItemList.Add(m_Item);
		// RefreshMainButton sets m_Type, so it must run before the tip text below reads m_Type.
		RefreshItemIcon();
		RefreshAmount();
		RefreshMainButton();
		// When the slot can be equipped normally, the tip shows the item's use level. Otherwise a
		// hero whose level meets UseLevel gets message UI80018, and a lower-level hero gets the
		// level requirement in red. With no hero, the tip is empty.
		if (m_Type == UIEquipment.EType.eNormal) {
			m_Tip.text = "[99FF99]" + Localization.Get("UI80017") + item.UseLevel.ToString();
		} else {
			if (hero != null) {
				if (hero.m_iLevel >= item.UseLevel) m_Tip.text = "[FF9999]" + Localization.Get("UI80018"); 
				else m_Tip.text = Singleton<CUIManager>.Instance.redlb + Localization.Get("UI80017") + item.UseLevel.ToString();
			} else {
				m_Tip.text = string.Empty;
			}
		}
		// Puts both panels above the window's own panel, with the main panel on top. For example,
		// a window depth of 10 gives the main panel 12 and the sub panel 11.
		int depth = this.gameObject.GetComponent<UIPanel>().depth;
		MainPanel.depth = depth + 2;
		SubPanel.depth = depth + 1;
	}
	
	private void RefreshAmount() {
		m_ItemAmount.text = Localization.Get("UI80016").Replace("%amount", Singleton<MainPlayer>.Instance.GetItemAmountByID(m_Item.ID).ToString());
	}
	
	private void RefreshMainButton() {
		// Removes the old handlers first. This method runs again from HideSubWindow, and without
		// the clear each call would stack another action on the button.
		m_MainButton.onClick.Clear();
		m_MainNewGuideButton = NewGuideButton.AddNewGuideButton(m_MainButton.gameObject, "Button", "UIHeroEquip", "Equip", this.gameObject.GetComponent<UIPanel>(), false);
		// New guide step 304 forces the no-item type, so the button opens the sub panel.
		m_Type = Singleton<MainPlayer>.Instance.GetHeroEquipmentType(Singleton<MainPlayer>.Instance.GetHeroByID(m_HeroID), m_Index, m_Demo);
		
		if (Singleton<NewGuide>.Instance.IsCurNewGuideType(304))
		{
			m_Type = UIEquipment.EType.eNoItem;
		}

		NewGuideButton.AddNewGuideButton(gameObject, "Button", "UIHeroEquip", "Close", GetComponent<UIPanel>(), true);
		
		if (m_Demo) {
			m_MainButtonText.text = Localization.Get("UI80019");
			m_MainButton.onClick.Add(new EventDelegate(delegate() {
				OnClose();
			}));
		}
		else if (m_Combine) {
			m_MainButtonText.text = Localization.Get("UI80021");
			m_MainButton.onClick.Add(new EventDelegate(delegate() {
				if (!IsShowSubWindow) {
					ShowSubWindow();
				}
			}));
		}
		else {
			// Each type sets the button label and a click action. Normal closes the window.
			// Level-limit shows alert UI80028. Has-item checks the connection, runs the equip
			// callback and closes. No-item and both combine types open the sub panel.
			switch(m_Type) {
			
				case UIEquipment.EType.eNormal:
					m_MainButtonText.text = Localization.Get("UI80019");
					m_MainButton.onClick.Add(new EventDelegate(delegate() {
						OnClose();
					}));
					break;
				case UIEquipment.EType.eLevelLimit:
					m_MainButtonText.text = Localization.Get("UI80020");
					m_MainButton.onClick.Add(new EventDelegate(delegate() {
						Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80028"));
					}));
					break;
				case UIEquipment.EType.eHasItem:
					m_MainButtonText.text = Localization.Get("UI80020");
					m_MainButton.onClick.Add(new EventDelegate(delegate() {
						// 需要联网
						CUIWebService.CheckConnect(delegate() {
							if (m_fnOnEquiped != null)
								m_fnOnEquiped();
							OnClose();
						});
					}));
					break;
				case UIEquipment.EType.eNoItem:
					m_MainButtonText.text = Localization.Get("UI80021");
					m_MainButton.onClick.Add(new EventDelegate(delegate() {
						// 不需要联网
						if (!IsShowSubWindow) {
							ShowSubWindow();
						}
					}));
					break;
				case UIEquipment.EType.eCombineLevelLimit:
				case UIEquipment.EType.eCombine:
					m_MainButtonText.text = Localization.Get("UI80022");
					m_MainButton.onClick.Add(new EventDelegate(delegate() {
						// 不需要联网
						if (!IsShowSubWindow) {
							ShowSubWindow();
						}
					}));
					break;
			}
		}
	}
	
	private void RefreshItemIcon() {
		// Shows one icon per chain entry, and arrow i-1 joins icon i-1 to icon i. For example,
		// with 3 entries and 5 icon slots, icons 0–2 and arrows 0–1 are shown, and icons 3–4 and
		// arrows 2–3 are hidden. An icon that is already active is not rebuilt.
		for (int i = 0; i < this.SubItemIcons.Length; ++i) {
			if (i < m_SubItemList.Count) {
				if (!this.SubItemIcons[i].activeSelf) {
					SetItemIcon(i, this.SubItemIcons[i]);
				}
				if (i > 0) {
					this.SubArrow[i - 1].SetActiveSafe(true);
				}
			} else {
				this.SubItemIcons[i].SetActiveSafe(false);
				if (i > 0) {
					this.SubArrow[i - 1].SetActiveSafe(false);
				}
			}
		}
			
		// The content of the sub panel always follows the last entry in the chain, even when the
		// chain is longer than the number of icon slots.
		if (m_SubItemList.Count > 0) {
			Item item = m_SubItemList[m_SubItemList.Count-1];
			if (item.IsNeedCombine()) {
				ShowCombine(item);
			} else {
				ShowApproach(item);
			}
		}
	}
	
	private void SetItemIcon(int index, GameObject go) {
		Item item = m_SubItemList[index];
		go.SetActiveSafe(true);
		go.transform.Find("Icon").GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/" + item.Icon, typeof(Texture)) as Texture;
		go.transform.Find("Frame").GetComponent<UISprite>().spriteName = "iconframe_" + item.Quality;
		go.transform.Find("IsChip").gameObject.SetActiveSafe(item.Type == ItemType.Chip);
		NewGuideButton.AddNewGuideButton(go, "Item", item.ID, "ItemIcon", this.SubPanel, true);
		UIButton btn = go.GetComponent<UIButton>();
		btn.onClick.Clear();
		// Cuts the chain back to this icon. For example, clicking icon 1 of [A,B,C] leaves [A,B],
		// and B's recipe or ways to obtain it are shown.
		btn.onClick.Add(new EventDelegate(delegate() {
			List <Item> temp = new List<Item>();
			for(int i = 0; i <= index; ++i)
				temp.Add(m_SubItemList[i]);
			m_SubItemList = temp;
			RefreshItemIcon();
		}));
	}
	
	private Item m_SubItem;
	
	private void ShowApproach(Item item) {
		m_SubItem = item;
		this.SubItemName.text = item.ColorName;
		
		this.CombineObj.SetActiveSafe(false);
		this.ApproachObj.SetActiveSafe(true);
		// Hide is passed as the callback, so this whole window hides through UIApproach.
		this.UIApproach.Init(item, this.Hide);
		
		this.SubCombineButton.gameObject.SetActiveSafe(false);
		this.SubBackButton.gameObject.SetActiveSafe(true);
		this.SubBackButton.onClick.Clear();
		this.SubBackButton.onClick.Add(new EventDelegate(delegate() {
			OnUndo();
		}));
	}
	
	private void ShowCombine(Item item) {
		m_SubItem = item;
		this.SubItemName.text = item.ColorName;
		this.ApproachObj.SetActiveSafe(false);
		this.CombineObj.SetActiveSafe(true);
		this.MainIcon.mainTexture = Resources.Load("Texture/Icon/" + item.Icon) as Texture;
		this.MainFrame.spriteName = "iconframe_" + item.Quality;
		this.MainChip.gameObject.SetActiveSafe(m_SubItem.Type == ItemType.Chip);
		
		// Destroyed objects only disappear at the end of the frame. DetachChildren removes them
		// from the grid right away, so Reposition and childCount below count only the new cells.
		foreach(Transform t in this.Grid.transform) {
			GameObject.Destroy(t.gameObject);
		}
		
		this.Grid.transform.DetachChildren();
		
		foreach(KeyValuePair<int, int> kv in item.CombineMaterial) {
			Item subItem = new Item(kv.Key, kv.Value);
			SetCombineMaterial(subItem);
		}
		
		this.Grid.Reposition();
		
		if (this.Grid.transform.childCount > 0) {
			// The connecting line runs from the first cell centre to the last. For example, 3
			// materials with a cellWidth of 100 give a width of 200.
			this.Line.width = (int)(this.Grid.cellWidth * (this.Grid.transform.childCount - 1));
		} else {
			this.Line.width = 0;
		}
		
		Dictionary<string, int> itemDict = new Dictionary<string, int>();
		long cost = 0;
		// Fills itemDict and cost. Quick combine is used only when this call succeeds and the
		// dictionary holds more than one entry.
		bool IsItemCombineDictCost = Singleton<MainPlayer>.Instance.IsItemCombineDictCost(item.ID, 1, m_HeroID != 0, ref itemDict, ref cost);
		bool quick_combine = IsItemCombineDictCost && itemDict.Count > 1;
		
		this.SubBackButton.gameObject.SetActiveSafe(false);
		this.SubCombineButton.gameObject.SetActiveSafe(true);
		this.SubCombineButton.onClick.Clear();
		this.SubCombineButton.onClick.Add(new EventDelegate(delegate() {
			// Checks coins against cost as filled by IsItemCombineDictCost, then checks whether
			// the item can be combined. If not, it shows UI80027 unless the slot type is eCombine,
			// in which case it shows UI80029.
			if (Singleton<MainPlayer>.Instance.Coin < cost)
			{
				Singleton<CUIManager>.Instance.ShowNoCoinDialog(this);
			}
			else if (Singleton<MainPlayer>.Instance.IsItemCombine(item.ID, 1, false))
			{
				// 尝试连网
				CUIWebService.CheckConnect(delegate()
				{
					Singleton<NewGuide>.Instance.LockAll();
						
					// The server request and the animation run at the same time. OnEnd unlocks the
					// guide, clears Connecting and returns to the previous level of the chain only
					// after both flags are false.
					Connecting = true;
					bool connect = true;
					bool animate = true;
					string connectLabel = string.Empty;
					System.Action OnEnd = delegate()
					{
						if (!connect && !animate)
						{
							Singleton<NewGuide>.Instance.UnlockAll();
							Connecting = false;
							Singleton<CUIManager>.Instance.CloseConnect(connectLabel);
							this.OnUndo();
						}
					};

					if (quick_combine) {
						connectLabel = "player/combineitemdict";
						QuickCombine(connectLabel, itemDict, 
						delegate() {
							// Only a finished request calls OnEnd. A timeout just clears the flag
							// and leaves the retry path to the combine method.
							connect = false;
							OnEnd();
						}, delegate() {
							connect = false;
						});
					} else {
						connectLabel = "player/combineitem";
						NormalCombine(connectLabel, item.tableID, delegate() {
							connect = false;
							OnEnd();
						}, delegate() {
							connect = false;
						});
					}
					ShowCombineAnimation(delegate() {
						animate = false;
						// If the animation finishes before the server replies, the connecting
						// indicator appears until the request ends.
						if (connect)
							Singleton<CUIManager>.Instance.UIConnect(connectLabel);
						OnEnd();
					});
				});
			}
			else if (m_Type != UIEquipment.EType.eCombine)
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80027"));
			}
			else
			{
				Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI80029"));
			}
        }));
		if (quick_combine) {
			if (Singleton<MainPlayer>.Instance.Coin < cost) {
				CombineCost.text = Localization.Get("UI80023") + Singleton<CUIManager>.Instance.redlb + cost.ToString();
			} else {
				CombineCost.text = Localization.Get("UI80023") + cost.ToString();
			}
			SubCombineLabel.text = Localization.Get("UI80096");
			
		} else {
			if (Singleton<MainPlayer>.Instance.Coin < item.Price_Combine) {
				CombineCost.text = Localization.Get("UI80023") + Singleton<CUIManager>.Instance.redlb + item.Price_Combine.ToString();
			} else {
				CombineCost.text = Localization.Get("UI80023") + item.Price_Combine.ToString();
			}
			SubCombineLabel.text = Localization.Get("UI80024");
		}
	}
	
	private void QuickCombine(string connectLabel, Dictionary<string, int> itemDict, System.Action onFinished, System.Action onTimeOut) {
		// The success flag is ignored, so onFinished runs on any reply. On timeout, the method
		// closes the indicator and offers a reconnect. The retry reopens the indicator and passes
		// null for onTimeOut, so a later timeout does not run the caller's timeout handler again.
		Singleton<MainPlayer>.Instance.CombineItemDict(itemDict, delegate(bool combined) {
			if (onFinished != null)
				onFinished();
		}, delegate() {
			if (onTimeOut != null)
				onTimeOut();
			Singleton<CUIManager>.Instance.CloseConnect(connectLabel);
      		Singleton<CUIManager>.Instance.UIReconnect(delegate() {
        		Singleton<CUIManager>.Instance.UIConnect(connectLabel);
        		QuickCombine(connectLabel, itemDict, onFinished, null);
      		});
    	}, false);
	}
	
	/// <summary>
	/// Works the same way as QuickCombine but sends a single item table ID.
	/// </summary>
	private void NormalCombine(string connectLabel, int itemID, System.Action onFinished, System.Action onTimeOut) {
		Singleton<MainPlayer>.Instance.CombineItem(itemID, delegate(bool combined) {
			if (onFinished != null)
				onFinished();
		}, delegate() {
			if (onTimeOut != null)
				onTimeOut();
			Singleton<CUIManager>.Instance.CloseConnect(connectLabel);
      		Singleton<CUIManager>.Instance.UIReconnect(delegate() {
        		Singleton<CUIManager>.Instance.UIConnect(connectLabel);
        		NormalCombine(connectLabel, itemID, onFinished, null);
      		});
    	}, false);
	}
	
	private void ShowCombineAnimation(System.Action onFinished) {
		// The number of materials picks both the effect and the animation. For example, 3 cells
		// load "sfx_combine_03" and play "icon_combine_big03". The grid must already be filled.
		int amount = this.Grid.transform.childCount;
		
		string sfx_str = "sfx_combine_0" + amount.ToString();
		GameObject sfx_go = (GameObject)Resources.Load ("UILocal/SFX/" + sfx_str, typeof(GameObject));
		
		GameObject sfx = NGUITools.AddChild(this.CombineObj, sfx_go);
		if (sfx != null)
		{
			sfx.name = sfx_str;
			sfx.transform.localPosition = sfx_go.transform.localPosition;
			var colletor = sfx.GetComponent<ParticleCollector>();
			if (colletor != null)
			{
				colletor.SetParticleSprite(this.MainFrame, 1);
			}
		}
		
		Animation anim = this.CombineObj.GetComponent<Animation>();
		string anim_str = "icon_combine_big0"+amount.ToString();
		// The effect is destroyed only when the animation ends, and only then is onFinished
		// called.
		StartCoroutine(anim.PlayWithOptions(anim_str, delegate() {
			// 移除特效
			GameObject.Destroy(sfx);
			if (onFinished != null)
				onFinished();
		}));
	}
	
	private void SetCombineMaterial(Item subItem) {
		GameObject go = NGUITools.AddChild(this.Grid.gameObject, ItemMaterial);
		go.SetActiveSafe(true);
		go.transform.Find("Icon").GetComponent<UITexture>().mainTexture = Resources.Load("Texture/Icon/" + subItem.Icon) as Texture;
		go.transform.Find("Frame").GetComponent<UISprite>().spriteName = "iconframe_" + subItem.Quality;
		go.transform.Find("IsChip").gameObject.SetActiveSafe(subItem.Type == ItemType.Chip);
		NewGuideButton.AddNewGuideButton(go, "Item", subItem.ID, "ItemIcon", this.SubPanel, true);
		
		int amount = Singleton<MainPlayer>.Instance.GetItemAmountByID(subItem.ID);
		string strAmount = string.Empty;
		// Shows the owned count in red when it is below the required count. For example, owning 2
		// of 5 gives redlb + "2[EDCFA0]/5".
		if (amount < subItem.Amount) {
			strAmount += Singleton<CUIManager>.Instance.redlb;
		} else {
			strAmount += "[EDCFA0]";
		}
		strAmount = strAmount + amount + "[EDCFA0]/" + subItem.Amount.ToString();
		go.transform.Find("Amount").GetComponent<UILabel>().text = strAmount;
		go.GetComponent<UIButtonSoundPlayer>().Reset();
		// Clicking a material adds it to the chain, so its own recipe or ways to obtain it are
		// shown next.
		go.GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate(){
			m_SubItemList.Add(subItem);
			RefreshItemIcon();
		}));
	}
	
	private void ShowSubWindow() {
		this.SubPanel.gameObject.SetActiveSafe(true);
		this.SubPanel.Refresh();
		
		SubTween.enabled = true;
		SubTween.ResetToBeginning();
		SubTween.from = m_vSubFrom;
		SubTween.to = m_vSubTo;
		SubTween.onFinished.Clear();
        SubTween.AddOnFinished(new EventDelegate(delegate()
		{
			IsShowSubWindow = true;
		}));
		SubTween.PlayForward();
		
		MainTween.enabled = true;
		MainTween.ResetToBeginning();
		MainTween.from = m_vMainFrom;
		MainTween.to = m_vMainTo;
		MainTween.PlayForward();
		
		// In normal mode, the main label switches to UI80020 while the sub panel is open.
		if (!m_Demo && !m_Combine) {
			m_MainButtonText.text = Localization.Get("UI80020");
		}
		m_MainButton.normalSprite = "ID_button_p03a";
		// Moves the new guide on by one step. It relies on m_MainNewGuideButton, which
		// RefreshMainButton sets.
		m_MainNewGuideButton.Next();
		MainButtonScale.enabled = false;
		RefreshItemIcon();
	}
	
	private void HideSubWindow() {
		SubTween.enabled = true;
		SubTween.ResetToBeginning();
		SubTween.from = m_vSubTo;
		SubTween.to = m_vSubHide;
		SubTween.onFinished.Clear();
        SubTween.AddOnFinished(delegate() {
			IsShowSubWindow = false;
			if (this.SubPanel != null) {
				this.SubPanel.gameObject.SetActiveSafe(false);
			}
		} );
		SubTween.PlayForward();
		
		MainTween.enabled = true;
		MainTween.ResetToBeginning();
		MainTween.from = m_vMainTo;
		MainTween.to = m_vMainFrom;
		MainTween.PlayForward();
		
		MainButtonScale.enabled = true;
		m_MainButton.normalSprite = "ID_button_p01";
		RefreshAmount();
		// Works out the button type again, since a combine done in the sub panel can change what
		// the slot allows.
		RefreshMainButton();
	}
	

	// Use this for initialization
	public override void Initialize () {
		// Caches the tweens and hides the sub panel and every icon, so RefreshItemIcon later
		// rebuilds each icon it shows.
		CloseButton.onClick.Add(new EventDelegate(OnClose));
		this.MainPanel.gameObject.SetActiveSafe(true);
		this.SubPanel.gameObject.SetActiveSafe(false);
		for (int i = 0; i < this.SubItemIcons.Length; ++i) {
			this.SubItemIcons[i].SetActiveSafe(false);
		}
		this.MainTween = this.MainPanel.gameObject.GetComponent<TweenPosition>();
		this.SubTween = this.SubPanel.gameObject.GetComponent<TweenPosition>();
	}
	
	public override string GetPath() {
		return "UILocal/Prefabs/UIHeroEquip";
	}
	
	/// <summary>
	/// Returns false when it handled Back inside the window or ignored it during a combine request.
	/// It returns true only after closing the window.
	/// </summary>
	public override bool OnUndo()
	{
		if (Connecting)
			return false;

		if (IsShowSubWindow)
		{
			// Steps back one level of the chain. When only the first item is left, it slides the
			// sub panel closed instead.
			if (m_SubItemList.Count > 1)
			{
				m_SubItemList.Remove(m_SubItemList[m_SubItemList.Count-1]);
				RefreshItemIcon();
			}
			else
			{
				// hide more window;
				this.HideSubWindow();
			}
			return false;
		}
		else
		{
			this.OnClose();
			return true;
		}
	}
}
