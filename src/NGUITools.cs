/*
 * Two rune popup windows that send relic rune requests to a web service and then apply the
 * server's answer to the local player state. UIRuneOnClick either takes a rune out of a relic slot
 * or combines a stack of runes into another item; SetItem picks the endpoint and labels for the
 * chosen mode. UIRuneOnCompare shows an equipped rune beside a candidate and swaps them. SetItem
 * must run before the action button is pressed, because the click handlers read the item, relic id
 * and slot id it stores. After a successful request, each window shows the change in hero 10101's
 * added power and closes through OnUndo, which runs callback before OnClose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class UIRuneOnClick : CUIWindow
{
	public System.Action callback;

	private Item m_item;
	public RelicSlot m_MainSlot;
	public UILabel ItemName;
	public UILabel Level;
	public UILabel data;
	public UILabel Amount;

	public UILabel Lb_Hint;
	public UISprite broad;
	public UILabel Lb_OnClick;
	public UIButton Btn_OnClick;
	public UIButton Btn_Close;

	/// <summary>
	/// Relic and slot indexes stored by SetItem; they default to -1 when the caller leaves them
	/// out. UnEquip sends them to the server and uses them to index the local relic record.
	/// </summary>
	private int m_iRelicID = -1;
	private int m_iSlotID = -1;

	private RuneType mode = RuneType.Combine;
	/// <summary>
	/// The button's original local position, saved on the first Combine setup so that later SetItem
	/// calls offset from it instead of moving the button another 57 units each time.
	/// </summary>
	private Vector3 m_vBtnBasePos;
	private bool m_bBtnBasePosSet = false;
	/// <summary>
	/// Endpoint chosen by SetItem for the current mode; it stays empty until SetItem has run.
	/// </summary>
	string Url = string.Empty;

	public override void Initialize()
	{
		Btn_OnClick.onClick.Clear();
		Btn_OnClick.onClick.Add(new EventDelegate(()=>{
			if( m_item != null )
			{
				Dictionary<string, string> mArguments = new Dictionary<string, string>();

				// Power is read before the request so the response handler can show the before and
				// after values.
				int oldPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
				if( mode == RuneType.UnEquip)
				{
					mArguments.Add("RuneID" , m_iRelicID.ToString());
					mArguments.Add("SlotID" , m_iSlotID.ToString());
				}
				else if( mode == RuneType.Combine )
				{
					// The first entry of the combine list is the result item, and its
					// Item_MaterialCount1 is how many of this rune it needs. For example, a cost
					// of 3 with Amount 2 shows a message and sends nothing.
					List<int> ComposeItemIDs = CommonData.Instance.GetCombineEquipment(Convert.ToInt32(m_item.ID));

					if( ComposeItemIDs.Count > 0 )
					{
						int iCostCombineItemNum = CommonData.Instance.mItemTable.GetValue<int>(ComposeItemIDs[0],"Item_MaterialCount1",0);
						if( iCostCombineItemNum > m_item.Amount )
						{
							Singleton<CUIManager>.Instance.ShowMessage(string.Empty,string.Empty,Localization.Get("UI300007"));
							return;
						}
					}
					else
					{
						Singleton<CUIManager>.Instance.ShowMessage(string.Empty,string.Empty,Localization.Get("UI300009"));
						return;
					}

					mArguments.Add("RuneID" , m_item.ID.ToString());
					// In Combine mode the SlotID argument carries the result item's ID, not a slot
					// index.
					mArguments.Add("SlotID" , ComposeItemIDs[0].ToString());
				}

				CUIWebService.RequestWithConnectUI(Url,MiniJSON.Json.Serialize(mArguments),0f,true,(WebService.CWebServiceResult result)=>{
					if(!result.jsonValue.Get<bool>("result"))
					{
						string strErrorMsg = result.jsonValue.Get<string>("msg");
						Debug.Log ("Error Msg = " + strErrorMsg);
						return;
					}

					if( mode == RuneType.UnEquip )
					{
						string RuneID = result.jsonValue.Get<string>("ItemID");
						Singleton<MainPlayer>.Instance.AddItem(RuneID,1,false);
						// The slot is cleared locally only after the server confirms, with 0
						// marking an empty slot.
						Singleton<MainPlayer>.Instance.relicRecord.record[m_iRelicID].Slot[m_iSlotID] = 0;
					}
					else if( mode == RuneType.Combine )
					{
						string ItemID = result.jsonValue.Get<string>("ItemID");
						Singleton<MainPlayer>.Instance.AddItem(ItemID,1,false);

						List<int> ComposeItemIDs = CommonData.Instance.GetCombineEquipment(Convert.ToInt32(ItemID));
						// The material and count to remove are read from the new item's table row,
						// so the local deduction follows the result item's recipe.
						string Item_Combinematerial1 = CommonData.Instance.mItemTable.GetValue<string>(Convert.ToInt32(ItemID),"Item_Combinematerial1",null);
						int Item_MaterialCount1 = CommonData.Instance.mItemTable.GetValue<int>(Convert.ToInt32(ItemID),"Item_MaterialCount1",0);

						Singleton<MainPlayer>.Instance.DeleteItem(Item_Combinematerial1 , Item_MaterialCount1 , false);
						Singleton<MainPlayer>.Instance.QuestAddRecord(47, 0, 1);
					}

					int newPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
					Singleton<CUIManager>.Instance.ShowChessboardPower(oldPower , newPower);

					OnUndo();
				});
			}
		}));

		Btn_Close.onClick.Clear();
		Btn_Close.onClick.Add(new EventDelegate(()=>{
			OnUndo();
		}));
	}

	public void SetItem(Item _item , RuneType _type ,int _relicid = -1 ,int _slotid = -1)
	{
		m_item = _item;
		mode = _type;
		m_iRelicID = _relicid;m_iSlotID = _slotid;
		// A null item shows a placeholder icon and text and hides the action button, so no request
		// can be sent without an item.
		if( _item != null )
		{
			m_MainSlot.Init(_item);
			ItemName.text = _item.Name;
			data.text =  _item.AttrString();
			Btn_OnClick.gameObject.SetActiveSafe(true);
		}
		else
		{
			m_MainSlot.texture.mainTexture = Resources.Load(string.Format("Texture/Icon/{0}","ID_UI_p84")) as Texture;

			ItemName.text = Localization.Get("UI290044");
			Level.text = "0";
			Amount.text = string.Empty;
			data.text = string.Empty;

			Btn_OnClick.gameObject.SetActiveSafe(false);
		}

		switch( _type )
		{
		case RuneType.UnEquip:
			Lb_OnClick.text = Localization.Get("UI300006");
			// The UnEquip layout is shorter (350) than the Combine layout (410) because the hint
			// label is hidden in UnEquip mode and shown in Combine mode.
			broad.height = 350;
			Amount.text = string.Empty;
			Lb_Hint.gameObject.SetActiveSafe(false);
			Url = "relic/runeunequip";
			break;
		case RuneType.Combine:
			List<int> ComposeItemIDs = CommonData.Instance.GetCombineEquipment(Convert.ToInt32(m_item.ID));
			if( ComposeItemIDs.Count > 0 )
			{
				int iCostCombineItemNum = CommonData.Instance.mItemTable.GetValue<int>(ComposeItemIDs[0],"Item_MaterialCount1",0);
				// The hint repeats the same material count the click handler checks, with the
				// count put in place of %amount.
				Lb_Hint.text = Localization.Get("UI300003").Replace("%amount" , iCostCombineItemNum.ToString());
			}
			else
			{
				Lb_Hint.text = Localization.Get("UI300004");
			}


			Lb_OnClick.text = Localization.Get("UI80024");
			Amount.text ="x" + _item.Amount.ToString();
			broad.height = 410;
			Lb_Hint.gameObject.SetActiveSafe(true);
			Url = "relic/runecombine";

			if( !m_bBtnBasePosSet )
			{
				m_vBtnBasePos = ((Component)Btn_OnClick).transform.localPosition;
				m_bBtnBasePosSet = true;
			}
			((Component)Btn_OnClick).transform.localPosition = new Vector3(m_vBtnBasePos.x ,m_vBtnBasePos.y - 57);
			break;
		}
	}

	public override string GetPath ()
	{
		return "UILocal/Prefabs/Relic/UIRuneOnClick";
	}

	/// <summary>
	/// Runs the caller's callback before closing, so the caller can refresh after a request
	/// succeeds or after the window is dismissed.
	/// </summary>
	public override bool OnUndo()
	{
		if( callback != null )
			callback();

		OnClose();
		return true;
	}
}
public class UIRuneOnCompare : CUIWindow
{
	public System.Action callback;

	private Item m_itemleft;
	public RelicSlot m_LeftSlot;
	public UILabel Left_Condition;
	public UILabel Left_ItemName;
	public UILabel Left_data;

	private Item m_itemright;
	public RelicSlot m_RightSlot;
	public UILabel Right_ItemName;
	public UILabel Right_data;
	public UILabel Lb_OnClick;
	public UIButton Btn_OnClick;
	public UIButton Btn_Close;
	public UIButton Btn_Close2;
	public UILabel Lb_Close2;
	public List<UISprite> Sp_UpDown = new List<UISprite>();
	string Url = string.Empty;

	private int m_iRelicID = -1;
	private int m_iSlotID = -1;

	public override void Initialize()
	{
		Left_Condition.text = Localization.Get("UI190097");
		Lb_OnClick.text = Localization.Get("UI290002");
		Lb_Close2.text = Localization.Get("UI20678");

		Btn_OnClick.onClick.Clear();
		Btn_OnClick.onClick.Add(new EventDelegate(()=>{
			// The allowed rune type for a slot is read from the relic table column "Rune" plus the
			// slot number counted from one, so slot 0 reads "Rune1". A candidate whose subtype
			// differs gets a message and no request.
			Relic phRelic = Singleton<MainPlayer>.Instance.relicRecord.record[m_iRelicID];

			int iRuneType = CommonData.Instance.mRelic.GetValue<int>( phRelic.itemID , "Rune" + (m_iSlotID + 1).ToString(), 0);

			if( iRuneType != m_itemright.Item_SubType )
			{
				Singleton<CUIManager>.Instance.ShowMessage(string.Empty,string.Empty,Localization.Get("UI300002"));
				return;
			}

			int oldPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();

			Dictionary<string, string> mArguments = new Dictionary<string, string>();
			mArguments.Add("RelicID" , m_iRelicID.ToString());
			mArguments.Add("SlotID" , m_iSlotID.ToString());
			mArguments.Add("ItemID" , m_itemright.ID.ToString());

			CUIWebService.RequestWithConnectUI("relic/runeswitch",MiniJSON.Json.Serialize(mArguments),0f,true,(WebService.CWebServiceResult result)=>{
				if(!result.jsonValue.Get<bool>("result"))
				{
					string strErrorMsg = result.jsonValue.Get<string>("msg");
					Debug.Log ("Error Msg = " + strErrorMsg);
					return;
				}


				string RuneID = result.jsonValue.Get<string>("ItemID");
				// The slot now holds the candidate's ID. The candidate leaves the inventory, and
				// the rune returned by the server as ItemID is added back.
				Singleton<MainPlayer>.Instance.relicRecord.record[m_iRelicID].Slot[m_iSlotID] = Convert.ToInt32(m_itemright.ID);

				Singleton<MainPlayer>.Instance.DeleteItem(m_itemright.ID , 1 , false);
				Singleton<MainPlayer>.Instance.AddItem(RuneID,1,false);

				int newPower = Singleton<MainPlayer>.Instance.Heros.GetHero(10101).GetOtherAddPower();
				Singleton<CUIManager>.Instance.ShowChessboardPower(oldPower , newPower);
				OnUndo();
			});
		}));

		Btn_Close.onClick.Clear();
		Btn_Close.onClick.Add(new EventDelegate(()=>{
			OnUndo();
		}));

		Btn_Close2.onClick.Clear();
		Btn_Close2.onClick.Add(new EventDelegate(()=>{
			OnUndo();
		}));
	}

	public void SetItem(Item _item1 , Item _item2 , int _relicid ,int _slotid)
	{
		m_iRelicID = _relicid;
		m_iSlotID = _slotid;

		int iRuneType = 0;

		if(_item1 != null)
		{
			m_itemleft = _item1;
			m_LeftSlot.Init(_item1);
			Left_ItemName.text = _item1.Name;
			Left_data.text = _item1.AttrString();
			iRuneType = _item1.Item_SubType;
			// Subtype sets the icon rank: 101 gives 6, 201 gives 2, 301 gives 3 and 401 gives 5.
			// No other subtype calls setRank.
			if(iRuneType == 101 )
			{
				m_LeftSlot.setRank(6);
			}
			if(iRuneType == 201 )
			{
				m_LeftSlot.setRank(2);
			}
			if(iRuneType == 301 )
			{
				m_LeftSlot.setRank(3);
			}
			if(iRuneType == 401 )
			{
				m_LeftSlot.setRank(5);
			}
		}
		else
		{
			m_LeftSlot.texture.mainTexture = Resources.Load(string.Format("Texture/Icon/{0}","ID_UI_p84")) as Texture;
			Left_ItemName.text = Localization.Get("UI290044");
			Left_data.text = string.Empty;
		}

		// The right item is used without a null check, so callers must pass a candidate.
		m_itemright = _item2;
		m_RightSlot.Init(_item2);
		Right_ItemName.text = _item2.Name;
		Right_data.text = _item2.AttrString();

		iRuneType = _item2.Item_SubType;
		if(iRuneType == 101 )
		{
			m_RightSlot.setRank(6);
		}
		if(iRuneType == 201 )
		{
			m_RightSlot.setRank(2);
		}
		if(iRuneType == 301 )
		{
			m_RightSlot.setRank(3);
		}
		if(iRuneType == 401 )
		{
			m_RightSlot.setRank(5);
		}

		// All arrows are hidden first so that results from an earlier comparison do not stay
		// visible.
		foreach(UISprite ui in Sp_UpDown)
			ui.gameObject.SetActiveSafe(false);

		// With no equipped rune the left map stays empty, so every attribute of the candidate
		// shows an up arrow.
		Dictionary<ItemAttribute , int> dic_left = new Dictionary<ItemAttribute, int>();
		if(_item1 != null)
		{
			dic_left = _item1.GetAttr();
		}

		Dictionary<ItemAttribute , int> dic_right = _item2.GetAttr();
		int i =0;
		// The position i in the right item's attribute order picks the sprite: index i is the up
		// arrow and i + 3 the down arrow. An attribute missing on the left counts as an increase,
		// and equal values show no arrow.
		foreach(KeyValuePair<ItemAttribute , int> kvp in dic_right)
		{
			if(dic_left.ContainsKey(kvp.Key))
			{
				if(kvp.Value > dic_left[kvp.Key])
				{
					Sp_UpDown[i].gameObject.SetActiveSafe(true);
				}
				else if(kvp.Value < dic_left[kvp.Key])
				{
					Sp_UpDown[i + 3].gameObject.SetActiveSafe(true);
				}
			}
			else
			{
				Sp_UpDown[i].gameObject.SetActiveSafe(true);
			}
			i++;
		}
	}

	public override string GetPath ()
	{
		return "UILocal/Prefabs/Relic/UIRuneOnCompare";
	}

	public override bool OnUndo()
	{
		if( callback != null )
			callback();

		OnClose();
		return true;
	}
}
