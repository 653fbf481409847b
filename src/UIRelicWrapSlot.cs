/*
 * Shows one item in a relic slot. The icon texture is loaded from Resources under Texture/Icon,
 * and the frame sprite follows the item rank. RelicWrapSlot only holds a list of ItemSlot.
 */
using System.Collections.Generic;
using UnityEngine;

public class RelicSlot : MonoBehaviour{
	public UISprite Rank;
	public UITexture texture;
	public UIButton Btn;
	public Item m_item;
	public UISprite SelectLight;
	string rpath = "Texture/Icon/{0}";
	
	bool noChangeFrame = false;
	/// <summary>
	/// With _noChangeFrame, the frame keeps its current sprite. Unlike the id overload, this one
	/// leaves the selection light untouched.
	/// </summary>
	public void Init(Item item , bool _noChangeFrame = false)
	{
		texture.mainTexture = Resources.Load(string.Format(rpath, item.Icon)) as Texture;
		if(_noChangeFrame)
		{
			noChangeFrame = _noChangeFrame;
		}
		else
		{
			setRank(item.iRank);
		}
		m_item = item;
	}
	public void Init(int ItemID, bool _noChangeFrame = false)
	{
		// Id 0 shows the empty-slot icon and clears m_item. Other ids build new Item(ItemID, 1)
		// and read the icon and rank from mItemTable.
		if(ItemID == 0)
		{
			texture.mainTexture = Resources.Load(string.Format(rpath, "ID_UI_p84")) as Texture;
			m_item = null;
		}
		else
		{
			m_item = new Item(ItemID,1);
			string icon = CommonData.Instance.mItemTable.GetValue<string>(ItemID , "Item_Icon");
			int rank = CommonData.Instance.mItemTable.GetValue<int>(ItemID , "Item_Rank");
			texture.mainTexture = Resources.Load(string.Format(rpath, icon)) as Texture;
			if(_noChangeFrame)
			{
				noChangeFrame = _noChangeFrame;
			}
			else
			{
				setRank(rank);
			}
		}
		Selected(false);
	}
	public void setRank(int rank)
	{
		// Ranks 1 to 6 each have a frame sprite, set on both the sprite and the button's normal
		// state. Any other rank uses the rank 1 frame.
		switch(rank)
		{
			case 1 :
				Rank.spriteName = "ID_UI_p_s028";
				Btn.normalSprite = "ID_UI_p_s028";
				break;
			case 2 : 
				Rank.spriteName = "ID_UI_p_s029";
				Btn.normalSprite = "ID_UI_p_s029";
				break;
			case 3 :
				Rank.spriteName = "ID_UI_p_s030";
				Btn.normalSprite = "ID_UI_p_s030";
				break;
			case 4 :
				Rank.spriteName = "ID_UI_p_s031";
				Btn.normalSprite = "ID_UI_p_s031";
				break;
			case 5 :
				Rank.spriteName = "ID_UI_p_s032";
				Btn.normalSprite = "ID_UI_p_s032";
				break;
			case 6 :
				Rank.spriteName = "ID_UI_p_s032_2";
				Btn.normalSprite = "ID_UI_p_s032_2";
				break;
			default :
				Rank.spriteName = "ID_UI_p_s028";
				Btn.normalSprite = "ID_UI_p_s028";
				break;
		}
	}
	public void Selected(bool _select = true)
	{
		// SelectLight may be unset, in which case selection changes nothing.
		if(SelectLight != null)
		{
			SelectLight.gameObject.SetActiveSafe(_select);
		}
	}
}
public class RelicWrapSlot : MonoBehaviour
{
	public List<ItemSlot> Relics = new List<ItemSlot>();
}
