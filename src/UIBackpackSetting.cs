/*
 * Backpack window that filters the player's item list by category into a pooled grid of three-slot
 * rows on the right, and shows the selected item's details and action buttons on the left.
 * Initialize wires the category tabs to MakeRightBorder, which waits for the scroll view to stop
 * before calling _MakeRightBorder. That method rebuilds the shared _tempList, fills the rows and
 * the wrap-content callback, then passes the first or remembered item to MakeLeftBorder. The use,
 * combine, sell and fast-sell sub-windows call back into MakeRightBorder with refresh set, so the
 * list is rebuilt from the updated player data. m_NowPage and m_nowItem carry the current tab and
 * selected index between these rebuilds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBackpackSetting : CUIWindow {
    public UIButton Btn_All;
    public UIButton Btn_Equip;            
    public UIButton Btn_Scroll;
    public UIButton Btn_Orb;
    public UIButton Btn_Consum;
	public UIButton Btn_Chip;
	public UIButton Btn_FastSell;

    public UIButton ItemSellButton;
    public UIButton ItemDetailBtn;
	public UILabel  ItemName;
	public UILabel	ItemNumber;
	public UILabel	ItemLevel;
    public UILabel  ItemCombineNumber;
    public UILabel  ItemSellString;
	public UIGrid	ItemDetail;
	public UILabel	ItemSellPrice;
	public UITexture ItemSellIcon;
	public UISprite  ItemSellgrade;
	public UISprite AttrBroader;
	public UILabel  Lb_Sell;
    public UILabel Lb_Detail;

    public UILabel Lb_All;
    public UILabel Lb_Equip;
    public UILabel Lb_Scroll;
    public UILabel Lb_Orb;
    public UILabel Lb_Comsumable;
	public UILabel Lb_Chip;
    public UILabel Lb_Describe;
    public UILabel Lb_Describe2;
	public UILabel Lb_FastSell;
	public UISprite Sp_BackpackAmount;
	public UILabel Lb_BackpackAmount;
	public UIPanel BackpackAmount;


	public List<UILabel> ItemAttr;
	public UIPanel scrollviewpanel;
	public UIPanel leftscrollviewpanel;

	public UIWrapContent WrapContent;
	public SpringPanel m_Springpanel;
	public UIScrollView scrollviewer;
	public UIScrollBar scrollbar;
	public List<ItemGridCtrl> ItemGridCtrls;
	public List<UIButton> MenuList;
	public GameObject redpoint;

	/// <summary>
	/// Folder prefix for icon textures loaded from Resources in MakeLeftBorder; the item's Icon
	/// value is appended to it.
	/// </summary>
	static private string resoursepath = "Texture/Icon/";

	/// <summary>
	/// Current tab. MakeRightBorder compares against it and returns early when the same page is
	/// requested without refresh.
	/// </summary>
	private ItemType m_NowPage;
	/// <summary>
	/// Index into _tempList of the last clicked item; a refresh rebuild reselects it while it is
	/// still within the new list's length.
	/// </summary>
	private int m_nowItem;


	public GameObject left;
	/// <summary>
	/// Created lazily from the ItemSlot prefab on the first MakeLeftBorder call, then reused for
	/// every selection.
	/// </summary>
	private ItemSlot leftItemSlot;
	/// <summary>
	/// Filtered, sorted items for the current tab. Button handlers from MakeButton index into it
	/// when clicked, so they always read the current contents, not those present when they were
	/// wired.
	/// </summary>
	private List<Item> _tempList = new List<Item>();

	public void setItemNumber(string _number) {
		// The localized template's %amount placeholder is replaced with the given count.
		ItemNumber.text = Localization.Get ("UI50005").Replace ("%amount", _number);
	}

	public void setItemNumber(int _number) {
		setItemNumber (_number.ToString ());
	}
	
	/// <summary>
	/// Inits the content.
	/// </summary>
	public int setItemDetial(Dictionary<ItemAttribute, int> _attr) {
		// ItemAttr labels are used in pairs: a name label, then a value label moved to the right
		// of the name by its width. Only attributes with a positive value are shown. Labels up to
		// index 12 that were not used are cleared. A null dictionary clears all twelve.
		int attrIndex = 0;
		if (_attr != null) {
			foreach (KeyValuePair<ItemAttribute, int> pair in _attr) {
				if(pair.Value > 0)
				{
					ItemAttr[attrIndex].text = CommonData.Instance.ItemAttrToString(pair.Key);
					// The position is taken from the name label before attrIndex advances, so the
					// value label lands just past the name's width.
					Vector3 newpos = ItemAttr[attrIndex].transform.localPosition + new Vector3(0f+ItemAttr[attrIndex].width, 0);
					attrIndex += 1;
					// Values are stored scaled by 100 and shown as a signed decimal, e.g. 250
					// becomes "+2.5".
					ItemAttr[attrIndex].text = "+" + (pair.Value / 100f).ToString ();
					ItemAttr[attrIndex].transform.localPosition = newpos;
					attrIndex += 1;
				}
			}
		}
		for (int i = attrIndex; i < 12; i++) {
			ItemAttr[i].text = string.Empty;
		}

		// Returns the number of pairs written; three positive attributes leave attrIndex at 6 and
		// return 3. MakeLeftBorder sizes the attribute border from this.
		return attrIndex / 2;
	}
	
	public override void Initialize ()
	{
		// Panels are stacked above this window's own panel: grid +1, bag-amount bar +2, left panel
		// +3, so later ones draw over earlier ones.
		scrollviewpanel.depth = GetComponent<UIPanel> ().depth + 1;
		BackpackAmount.depth = GetComponent<UIPanel> ().depth + 2;
		leftscrollviewpanel.depth = GetComponent<UIPanel>().depth + 3;
		m_NowPage = ItemType.OnSell;
		MakeRightBorder ();

		// Handlers are cleared before being added so that running Initialize again does not stack
		// duplicate tab callbacks.
		Btn_All.onClick.Clear ();
		Btn_Equip.onClick.Clear ();
		Btn_Scroll.onClick.Clear ();
		Btn_Orb.onClick.Clear ();
		Btn_Consum.onClick.Clear ();
		Btn_Chip.onClick.Clear ();
		Btn_All.onClick.Add (new EventDelegate (
			() => {
				// The "All" tab maps to NewEquip. Refresh is false, so clicking the already open
				// tab only re-highlights it.
				MakeRightBorder(ItemType.NewEquip, false);
			}
			));
		Btn_Equip.onClick.Add (new EventDelegate (
			() => {
				MakeRightBorder(ItemType.Equip, false);
			}
			));
		Btn_Scroll.onClick.Add (new EventDelegate (
			() => {
				MakeRightBorder(ItemType.Scroll, false);
			}
			));
		Btn_Orb.onClick.Add (new EventDelegate (
			() => {
				MakeRightBorder(ItemType.Orb, false);
			}
			));
		Btn_Consum.onClick.Add (new EventDelegate (
			() => {
				MakeRightBorder(ItemType.Consumables, false);
			}
			));
		Btn_Chip.onClick.Add (new EventDelegate (
			() => {
				MakeRightBorder(ItemType.Chip, false);
			}
			));
		Btn_FastSell.onClick.Add (new EventDelegate (
			() => {
				SellItems();
			}
			));


		Lb_Sell.text = Localization.Get ("UI50018");
		Lb_Detail.text = Localization.Get ("UI50016");
		
		Lb_All.text = Localization.Get ("UI50019");
		Lb_Equip.text = Localization.Get ("UI50020");
		Lb_Scroll.text = Localization.Get ("UI50021");
		Lb_Orb.text = Localization.Get ("UI50022");
		Lb_Comsumable.text = Localization.Get ("UI50023");
		Lb_Chip.text = Localization.Get ("UI50024");
        
		Lb_FastSell.text = Localization.Get ("UI50036");
        
		// On each show, the current page is rebuilt at once with refresh on and without
		// ResetPanel, skipping the scroll-stop wait used by MakeRightBorder.
		onShow.Add (
			() => {
				_MakeRightBorder(m_NowPage, true, false);
				WrapContent.Reset();
			}
		);
	}

    /// <summary>
    /// 設定資料路徑
    /// </summary>
    /// <returns>The path.</returns>
    public override string GetPath()
    {
		return "UILocal/Prefabs/BackPack/UIBackpack";
    }

    /// <summary>
    /// 視窗關閉調用
    /// </summary>
    public override bool OnUndo()
    {	
		// Closes the window and returns true to report the undo as handled.
		OnClose();
		return true;
    }
	
	public void MakeLeftBorder(Item _item)
	{
		// A null item clears every left-side field and removes the sell and detail actions,
		// leaving an empty selection with nothing to click.
		if (_item == null) {
			ItemName.text = string.Empty;
			setItemNumber (0);
			if(leftItemSlot == null)
			{
				// The slot prefab is instantiated under left at a fixed position the first time
				// either branch runs.
				GameObject go = NGUITools.AddChild(left, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
				if(go != null)
				{
					go.transform.localPosition = new Vector3(-379.7f, 209.4f);
					leftItemSlot = go.GetComponent<ItemSlot>();
				}
			}
			leftItemSlot.SetItem(null, false, ItemSlotType.Black, false);
			leftItemSlot.ItemAmount.text = string.Empty;
			ItemSellIcon.mainTexture = null;
			ItemCombineNumber.text = string.Empty;
			Lb_Describe.text = string.Empty;
			Lb_Describe2.text = string.Empty;
			ItemSellPrice.text = "0";
			// Null selection uses the default frame sprite; real items use "iconframe_" plus their
			// Quality, e.g. quality 3 gives "iconframe_3".
			ItemSellgrade.spriteName = "iconframe_1_1";
			setItemDetial(null);
			// 300 is also the border height used for items without attributes.
			AttrBroader.height = 300;
			leftItemSlot.IsChip.gameObject.SetActiveSafe(false);
			ItemSellButton.onClick.Clear ();
			ItemDetailBtn.onClick.Clear ();
			
		} else {
			ItemName.text = _item.TitleName + "\n" + _item.ColorName;
			setItemNumber (_item.Amount);
			if(leftItemSlot == null)
			{
				GameObject go = NGUITools.AddChild(left, Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
				if(go != null)
				{
					go.transform.localPosition = new Vector3(-379.7f, 209.4f);
					leftItemSlot = go.GetComponent<ItemSlot>();
				}
			}

			// Item Slot icon frame
			if (_item.Type == ItemType.Equip || _item.Type == ItemType.NewEquip)
			{
				leftItemSlot.SetItem(_item, false, ItemSlotType.Info, false);
			}
			else
			{
				leftItemSlot.SetItem(_item, false, ItemSlotType.None, false);
			}
			
			leftItemSlot.ItemAmount.text = string.Empty;

			if (_item.Type == ItemType.Chip)
			{
				// For chips, the value of the first entry enumerated from CombineMaterial is shown
				// with the UI50007 template; zero or less shows nothing.
				Dictionary<int, int>.Enumerator Enum = _item.CombineMaterial.GetEnumerator();
				Enum.MoveNext();
				int chi_Amount = Enum.Current.Value;
				if(chi_Amount > 0)
				{
					ItemCombineNumber.text = Localization.Get ("UI50007").Replace ("%amount", chi_Amount.ToString());
				}else{
					ItemCombineNumber.text = string.Empty;
				}
				
			}else{
				ItemCombineNumber.text = string.Empty;
			}
			ItemSellPrice.text = _item.Price.ToString();
			ItemSellIcon.mainTexture =  Resources.Load(resoursepath + _item.Icon) as Texture;
			ItemSellgrade.spriteName = "iconframe_" + _item.Quality;
			Dictionary<ItemAttribute, int>	_attr = _item.GetAttr();

			// 装备 && 结晶 一下这么写显得判断比较清晰
			if (_attr != null) {
				int count = setItemDetial(_attr);
				AttrBroader.height = 60 + count*60;
				Lb_Describe.transform.localPosition = AttrBroader.transform.localPosition + new Vector3(34, -13-AttrBroader.height/2);
				Lb_Describe.color = Color.white;
				Lb_Describe.effectStyle = UILabel.Effect.Shadow;
				Lb_Describe.fontSize = 20;
				if(_item.Descript != string.Empty)
				{
					Lb_Describe.text = _item.Descript;
				}else{
					Lb_Describe.text = string.Empty;
				}
				
				Lb_Describe2.text = string.Empty;
			}else{
			// 道具
				setItemDetial(null);
				AttrBroader.height = 300;
				Lb_Describe.transform.localPosition = new Vector3(-409, 130);
				Lb_Describe.color = new Color(56/255f, 35/255f, 0/255f);
				Lb_Describe.effectStyle = UILabel.Effect.None;
				Lb_Describe.fontSize = 20;
				if(_item.EffectInfo != string.Empty)
				{
					Lb_Describe.text = _item.EffectInfo;
				}else{
					Lb_Describe.text = string.Empty;
				}
			
				Lb_Describe2.transform.localPosition = AttrBroader.transform.localPosition + new Vector3(34, -13-AttrBroader.height/2);
				Lb_Describe2.color = Color.white;
				Lb_Describe2.effectStyle = UILabel.Effect.Shadow;
				Lb_Describe2.fontSize = 20;
				if(_item.Descript != string.Empty)
				{
					Lb_Describe2.text = _item.Descript;
				}else{
					Lb_Describe2.text = string.Empty;
				}
			}
			// Both action buttons are cleared and rewired on each selection so they act only on
			// this item, which the lambdas capture.
			ItemSellButton.onClick.Clear ();
			ItemDetailBtn.onClick.Clear ();
			ItemSellButton.onClick.Add (new EventDelegate (
				() => {
					SellItem(_item);
				}
			));
			// Chooses the detail button's label and action: Equip shows details, Chip opens
			// combining, TreasureBox uses it, Consumables use it when Item_SubType is positive or
			// else show details, and other types show details.
			switch(_item.Type)
			{
			case ItemType.Equip:// Equip
				Lb_Detail.text = Localization.Get ("UI50016");
				ItemDetailBtn.onClick.Add (new EventDelegate (
					() => {
						DetailItem(_item);
					}
					));
				break;
			case ItemType.Chip:// chip
				Lb_Detail.text = Localization.Get ("UI50017");
				ItemDetailBtn.onClick.Add (new EventDelegate (
					() => {
						CombineItem(_item);
					}
					));
				break;
			case ItemType.TreasureBox:// Consumables
				Lb_Detail.text = Localization.Get ("UI50015");
				ItemDetailBtn.onClick.Add (new EventDelegate (
					() => {
						UseItem(_item);
					}
					));
				break;
			case ItemType.Consumables:
				if(_item.Item_SubType > 0)
				{
					Lb_Detail.text = Localization.Get ("UI50015");
					ItemDetailBtn.onClick.Add (new EventDelegate (
						() => {
							UseItem(_item);
						}
						));
				}else{
					Lb_Detail.text = Localization.Get ("UI50016");
					ItemDetailBtn.onClick.Add (new EventDelegate (
						() => {
							DetailItem(_item);
						}
						));
				}
				break;
			default:
				Lb_Detail.text = Localization.Get ("UI50016");
				ItemDetailBtn.onClick.Add (new EventDelegate (
					() => {
						DetailItem(_item);
					}
					));
				break;
			}
		}
	}
	
	/// <summary>
	/// Shows the item at _index in the slot and makes the button select it. The handler reads
	/// _tempList when clicked and records the index in m_nowItem for later refreshes.
	/// </summary>
	public void MakeButton(ItemSlot _itemslot, UIButton _btn, int _index)
	{

		_itemslot.gameObject.SetActiveSafe(true);
		_itemslot.SetItem(_tempList[_index], false, ItemSlotType.None, false);
		
		_btn.onClick.Clear();
		_btn.onClick.Add(
			new EventDelegate(
			        delegate(){
						MakeLeftBorder(_tempList[_index]);
						m_nowItem = _index;
					}
				)
			);
	}
	
	public void MakeRightBorder()
	{
		MakeRightBorder(ItemType.NewEquip, false);
	}

	public void MakeRightBorder(ItemType _itemtype, bool _refresh = false)
	{
		// Tab highlighting only runs during a button click. All menu buttons are reset to the
		// normal sprite at depth 15, then the one for this type gets the "_1" sprite at depth 19.
		// Chip uses Btn_Chip directly rather than a MenuList entry.
		if(UIButton.current != null)
		{
			foreach(UIButton _btn in MenuList)
			{
				_btn.normalSprite = "ID_button_p07a";
				UISprite _sp = _btn.GetComponent<UISprite>();
				if (_sp)
				{
					_sp.depth = 15;
				}
			}
			
			UIButton _nowButton = null;
			if(_itemtype == ItemType.NewEquip){
				_nowButton = MenuList[0];
			}
			if(_itemtype == ItemType.Equip){
				_nowButton = MenuList[1];
			}
			if(_itemtype == ItemType.Scroll){
				_nowButton = MenuList[2];
			}
			if(_itemtype == ItemType.Orb){
				_nowButton = MenuList[3];
			}
			if(_itemtype == ItemType.Consumables){
				_nowButton = MenuList[4];
			}
			if(_itemtype == ItemType.Chip){
				_nowButton = Btn_Chip;
			}
			_nowButton.normalSprite = "ID_button_p07a_1";
			
			UISprite _nowsp = _nowButton.GetComponent<UISprite>();
			if (_nowsp)
			{
				_nowsp.depth = 19;
			}
		}

		Debug.Log("ItemType = " + _itemtype.ToString());
		// Selecting the current tab again without refresh stops here, after the highlight but
		// before any rebuild.
		if(_itemtype == m_NowPage && !_refresh)
		{
			Debug.Log("Same Page");
			return;
		}
		m_NowPage = _itemtype;

		// The rebuild is deferred until the scroll view stops. The handler clears itself so it
		// runs once per request.
		scrollviewer.onStoppedMoving = () => {
			_MakeRightBorder(_itemtype, _refresh);
			scrollviewer.onStoppedMoving = null;
		};
		// If the view is still, the rebuild runs immediately. Otherwise it is snapped to drag
		// amount 0 and the rebuild waits for the stop event.
		if (!scrollviewer.isMoving)
			scrollviewer.onStoppedMoving();
		else
			scrollviewer.SetDragAmount(0, 0, false);
	}
	
	public void _MakeRightBorder(ItemType _itemtype, bool _refresh = false, bool _resetPanel = true)
	{
		// Items with no amount, or whose table ID is missing from the item table, are skipped. A
		// type value of 0 takes everything except hero cards. The Consumables tab also collects
		// OnSell, TreasureBox and Fetter items, and the Scroll tab also collects Ore and Chip
		// items.
		_tempList.Clear();
		
		//Sort by Type, and ID
		foreach(Item _item in Singleton<MainPlayer>.Instance.GetItemLists())
		{
			if(_item.Amount <= 0)
				continue;
			if (!CommonData.Instance.mItemTable.HasKey(_item.tableID))
				continue;
			
			// Type = equip
			if(_item.Type == _itemtype || (_itemtype == 0 && _item.Type != ItemType.HeroCard)){
				_tempList.Add(_item);
			}
			// Type = onsell, treasurebox, fetter
			if(_item.Type == ItemType.OnSell || _item.Type == ItemType.TreasureBox || _item.Type == ItemType.Fetter)
			{
				if(_itemtype == ItemType.Consumables)
				{
					_tempList.Add(_item);
				}
			}
			// Type = ore
			if(_item.Type == ItemType.Ore && _itemtype == ItemType.Scroll){
				_tempList.Add(_item);
			}
			if(_item.Type == ItemType.Chip && _itemtype == ItemType.Scroll){
				_tempList.Add(_item);
			}
		}
		if(_itemtype == ItemType.NewEquip)
		{
			// NewEquip uses Item's own comparison. Equip sorts by ID descending; Scroll, Orb and
			// Consumables sort by ID ascending. Other types keep the player list's order.
			_tempList.Sort();
		}else if(_itemtype == ItemType.Equip)
		{
			_tempList.Sort(delegate( Item x, Item y ) { return y.ID.CompareTo(x.ID); } );	
		}else if(_itemtype == ItemType.Scroll)
		{
			_tempList.Sort(delegate( Item x, Item y ) { return x.ID.CompareTo(y.ID); } );	
		}else if(_itemtype == ItemType.Orb)
		{
			_tempList.Sort(delegate( Item x, Item y ) { return x.ID.CompareTo(y.ID); } );
		}else if(_itemtype == ItemType.Consumables)
		{
			_tempList.Sort(delegate( Item x, Item y ) { return x.ID.CompareTo(y.ID); } );	
		}
		
		// set panel
		double  _amount = _tempList.Count * 1d;
		// _layer is the running slot index across all pooled rows. At each row start it is 0, 3,
		// 6..., so r = _layer / -3 gives 0, -1, -2. Rows are named by r and placed 114 units
		// further down each time, matching the negative wrap indices used below.
		int _layer = 0;
		foreach(ItemGridCtrl itemgrid in ItemGridCtrls)
		{
			int r = _layer / -3;
			itemgrid.name = r.ToString();
			itemgrid.gameObject.transform.localPosition = new Vector3(0, r * 114);
			// Toggling off then on makes each row go through disable and enable again during the
			// rebuild.
			itemgrid.gameObject.SetActiveSafe(false);
			itemgrid.gameObject.SetActiveSafe(true);
			if(_layer < _amount)
			{
				MakeButton(itemgrid.Item0, itemgrid.button0, _layer);
			}
			// The post-increment moves to the next slot; a slot is left active only while its
			// index is below the item count.
			itemgrid.Item0.gameObject.SetActiveSafe(false);
			itemgrid.Item0.gameObject.SetActiveSafe(_layer++ < _amount);
			if(_layer < _amount)
			{
				MakeButton(itemgrid.Item1, itemgrid.button1, _layer);
			}
			itemgrid.Item1.gameObject.SetActiveSafe(false);
			itemgrid.Item1.gameObject.SetActiveSafe(_layer++ < _amount);
			if(_layer < _amount)
			{
				MakeButton(itemgrid.Item2, itemgrid.button2, _layer);
			}
			itemgrid.Item2.gameObject.SetActiveSafe(false);
			itemgrid.Item2.gameObject.SetActiveSafe(_layer++ < _amount);
		}
		
		// An empty list clears the left side and skips the wrap-content setup.
		if(_amount == 0)
		{
			MakeLeftBorder(null);
			if(_resetPanel)
			{
				ResetPanel(_itemtype);
			}

			return;
		}
		MakeLeftBorder(_tempList[0]);
		
		// Item的行數
		double iLineCount = _amount / 3;
		// 滾動視窗範圍
		WrapContent.minIndex = Convert.ToInt32(-1 * (Math.Ceiling(iLineCount) - 1));
		WrapContent.maxIndex = 0;
		WrapContent.itemSize = 114;
		// Called when the wrap content recycles a row. The absolute row index times 3 is the row's
		// first item, e.g. index -2 shows items 6, 7 and 8. Slots past the list's end are hidden.
		WrapContent.onInitializeItem = (GameObject go, int Wrap, int index) => {
			ItemGridCtrl grid = go.GetComponent<ItemGridCtrl>();
			
			Debug.Log("Wrap = " + Wrap.ToString() + " index = " + index.ToString());
			
			int itemindex = Mathf.Abs(index) * 3;
			if(itemindex < _tempList.Count)
			{
				MakeButton(grid.Item0, grid.button0, itemindex);
			}else{
				grid.Item0.gameObject.SetActiveSafe(false);
			}
			if(itemindex + 1 < _tempList.Count)
			{
				MakeButton(grid.Item1, grid.button1, itemindex + 1);
			}else{
				grid.Item1.gameObject.SetActiveSafe(false);
			}
			if(itemindex + 2 < _tempList.Count)
			{
				MakeButton(grid.Item2, grid.button2, itemindex + 2);
			}else{
				grid.Item2.gameObject.SetActiveSafe(false);
			}
		};
		
		
		// A refresh reselects the previously clicked index if it still exists; otherwise the first
		// item is shown.
		if(_refresh && _tempList.Count > m_nowItem)
		{
			MakeLeftBorder(_tempList[m_nowItem]);
		}else{
			MakeLeftBorder(_tempList[0]);
		}
		
		if(_resetPanel)
		{
			ResetPanel(_itemtype);
		}
		WrapContent.Reset();
		WrapContent.WrapContent();
		// 小于13个item时不可拖动
		if(_tempList.Count < 13)
		{
			scrollviewer.enabled = false;
		}else{
			scrollviewer.enabled = true;
		}
	}
	
	/// <summary>
	/// Sets the layout for the grid's tab. The NewEquip tab shows the "current/max" bag count, a
	/// shorter clip region above the amount bar, the fast-sell button, and the red point when the
	/// bag is full. Other tabs use a taller clip region and hide all three.
	/// </summary>
	public void ResetPanel(ItemType _itemtype)
	{
		if(_itemtype == ItemType.NewEquip)
		{
			Lb_BackpackAmount.text = Singleton<MainPlayer>.Instance.GetEquipItemBagNow().ToString() + "/" + Singleton<MainPlayer>.Instance.GetEquipItemBagMax();
			scrollviewpanel.baseClipRegion = new Vector4(-47.8f, 27.1f, 380.1f, 474.3f);
			scrollviewpanel.gameObject.transform.localPosition = new Vector3(218.5f, -28.9f);
			scrollviewpanel.clipOffset = new Vector2(0, -5);
			BackpackAmount.gameObject.SetActiveSafe(true);
			Btn_FastSell.gameObject.SetActiveSafe(true);
			
			if(!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
			{
				redpoint.gameObject.SetActiveSafe(true);
			}else{
				redpoint.gameObject.SetActiveSafe(false);
			}
		}else{
			scrollviewpanel.baseClipRegion = new Vector4(-47.8f, 0f, 380.1f, 515f);
			scrollviewpanel.gameObject.transform.localPosition = new Vector3(218.5f, -28.9f);
			scrollviewpanel.clipOffset = new Vector2(0, -5);
			BackpackAmount.gameObject.SetActiveSafe(false);
			Btn_FastSell.gameObject.SetActiveSafe(false);
			redpoint.gameObject.SetActiveSafe(false);
		}
	}
	
	public void UseItem(Item _Item)
	{
		Debug.Log("UseItem");
		// Dispatches on Item_SubType. Subtype 1 opens the experience window, subtype 2 restores
		// stamina, and other subtypes only act on treasure boxes.
		switch(_Item.Item_SubType)
		{
		case 1:
			UIItemOnExp _window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnExp", true, true, false, false).GetComponent<UIItemOnExp>();
			_window.SetMainItem(_Item);
			_window.callback =
				() => {
					// Each sub-window callback rebuilds the current page with refresh on, so
					// changed amounts show and the selection is kept where possible.
					MakeRightBorder(m_NowPage, true);
				};
			break;
			
		case 2:// stamina
			// When the stamina check fails, no request is sent.
			if (!Singleton<MainPlayer>.Instance.CheckStamina(_Item.ExtentionValue, true))
			{
                return;
            }
			
			Dictionary<string, string> dc2 = new Dictionary<string, string>();
			dc2.Add("item_id", _Item.ID.ToString());
			dc2.Add("item_amount", "1");
			dc2.Add("hero_id", "0");
			
			// Uses one item for no hero. On success the response's stamina values are stored, one
			// item is removed locally and the page is rebuilt.
			CUIWebService.RequestWithConnectUI("player/useitem", MiniJSON.Json.Serialize(dc2), 2.0f, true,
				(result) => {
					if ( !result.jsonValue.Get<bool>("result") )
						return;
					
					uint _stamina = result.jsonValue.Get<uint>("stamina");
					int _staminatime = result.jsonValue.Get<int>("staminatime");
					Singleton<MainPlayer>.Instance.SetStamina(_stamina, _staminatime);
					Singleton<MainPlayer>.Instance.fnUpdateUI();
					
					// The local count is reduced only after the server reports success.
					Singleton<MainPlayer>.Instance.DeleteItem(_Item.ID, 1);

					Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI10002"), string.Empty, Localization.Get("UI10004").Replace("%stamina", _Item.ExtentionValue.ToString()), null);
					MakeRightBorder(m_NowPage, true);
				});
			break;
			
		default:
			if(_Item.Type == ItemType.TreasureBox)
			{
				Dictionary<string, string> dc = new Dictionary<string, string>();
				dc.Add("item_id", _Item.ID.ToString());
				dc.Add("item_amount", "1");
				dc.Add("hero_id", "0");
				
				// Opens one box on the server, removes it locally, and shows the drops in a reward
				// dialog before rebuilding the page.
				CUIWebService.RequestWithConnectUI("player/useitem", MiniJSON.Json.Serialize(dc), 1.0f, true,
				(result) => {
					if( !result.jsonValue.Get<bool>( "result" ) )
					{
						Debug.Log("UseItem Error");
						return;	
					}

					Singleton<MainPlayer>.Instance.DeleteItem(_Item.ID, 1);
					
					Dictionary<string, object> data = result.jsonValue.GetMap();
					Dictionary<string, object> _droplist = data["droplist"] as Dictionary<string, object>;
					List<Item> _rewarditems = new List<Item>();
					// Each droplist entry becomes an Item built from its key string and its value
					// converted to an int.
					foreach(KeyValuePair<string, object> pair in _droplist) {
						Item item = new Item(Convert.ToString(pair.Key), Convert.ToInt32(pair.Value));

						_rewarditems.Add(item);
					}
					Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, Localization.Get("UI3010"), _rewarditems, true);

                    MakeRightBorder(m_NowPage, true);
				});
            }
            else
            {
				Debug.Log("No function on Subtype = " + _Item.Item_SubType);
            }
			break;
		}
	}

	public void CombineItem(Item _Item)
	{
		Debug.Log("CombineItem");
		// A null item opens nothing. Otherwise the combine window opens and rebuilds the page when
		// it calls back.
		if(_Item == null)
		{
			return;
		}
		UIItemOnCombine _window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnCombine", true, true, true, false).GetComponent<UIItemOnCombine>();
		_window.SetMainItem(_Item);
		_window.callback =
			() => {
				MakeRightBorder(m_NowPage, true);
			};
	}
	
	public void DetailItem(Item _Item)
	{
		Debug.Log("DetailItem");
		if(_Item == null)
		{
			return;
		}
		// No callback is set here, so the list is not rebuilt after the detail window closes.
		UIItemOnDetail _window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnDetail", true, true, true, false).GetComponent<UIItemOnDetail>();
		_window.SetMainItem(_Item);
	}
	
	public void SellItem(Item _Item)
	{
		Debug.Log("SellItem");
		if(_Item == null)
		{
			return;
		}
		// The sell window rebuilds the page through its callback after it finishes.
		UIItemOnSell _window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnSell", true, false, true, false).GetComponent<UIItemOnSell>();
		_window.SetItem(_Item);
		_window.callback =
			() => {
				MakeRightBorder(m_NowPage, true);
			};
	}

	public void SellItems()
	{
		// Fast selling takes two steps: the first window returns the chosen colors and a base sell
		// level, and the second receives them.
		UIItemOnFastSell OnSell = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnFastSell", true, false, true, false).GetComponent<UIItemOnFastSell>();
		OnSell.m_fnConfirm = (color, baseselllevel) => {
			// The colors are bit flags, each tested on its own; white|blue sets _white and _blue
			// and leaves the others false.
			bool _white = (color & UIItemOnFastSell.ItemColor.white) == UIItemOnFastSell.ItemColor.white;
			bool _green = (color & UIItemOnFastSell.ItemColor.green) == UIItemOnFastSell.ItemColor.green;
			bool _blue = (color & UIItemOnFastSell.ItemColor.blue) == UIItemOnFastSell.ItemColor.blue;
			bool _purple = (color & UIItemOnFastSell.ItemColor.purple) == UIItemOnFastSell.ItemColor.purple;
		
			UIItemOnFastSell2 OnSell2 = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIItemOnFastSell2", true, false, true, false).GetComponent<UIItemOnFastSell2>();
			if (OnSell2)
			{
				OnSell2.SetData(_white, _green, _blue, _purple, baseselllevel);
				// The list is rebuilt only when something was sold, but the first window is closed
				// in either case.
				OnSell2.callback = (issold) => {
					if(issold)
					{
						MakeRightBorder(m_NowPage, true);
					}
				                    OnSell.OnClose();};
			}
		};
	}
}
