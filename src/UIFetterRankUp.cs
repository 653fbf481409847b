/*
 * Shows the rank upgrade for one fetter of a main hero. Init finds the fetter record and table
 * rows, fills the labels with the current and next-rank attribute values, and builds the material
 * slots through setMat. setMat sets hasMat, and OnUp reads it: with enough materials it checks the
 * max rank and star condition and then requests the rank-up, otherwise it opens a material-source
 * window. After a rank-up, the callback reruns Init with the stored values. Initialize must run
 * before Init, because it loads the slot prefab that setMat instantiates.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class UIFetterRankUp : CUIWindow 
{
	public UILabel mfetterName;
	public UILabel mfetterContent;
	public UITexture mheroIcon;
	public UISprite mheroFrame;
	public UILabel mheroName;
	public UILabel mheroRank;
	public UILabel mattrName;
	public UILabel mOldAttr;
	public UILabel mNewAttr;
	public UIButton UPBtn;
	public UIGrid mgrid;
	public UIButton closeBtn;
	public Action fetterRefresh;

	public UIPanel contentPanel;

	private int mainID;
	private string mFetterName = string.Empty;
	private Fetter mfetter;
	private bool hasMat;
	/// <summary>
	/// Holds the ItemSlot prefab loaded in Initialize; setMat casts it to GameObject for each new
	/// slot.
	/// </summary>
	private object itemslot;
	private Hero h;
	private int MaxRank;

	private List<ItemSlot> slotList = new List<ItemSlot>();
	/// <summary>
	/// Materials needed for the fetter's current rank; OnUp passes the same list to RankUP or to
	/// the material-source window.
	/// </summary>
	private List<Item> il = new List<Item>();

	public override void Initialize()
    {
		UPBtn.onClick.Clear();
        UPBtn.onClick.Add(new EventDelegate(OnUp));

		closeBtn.onClick.Clear();
        closeBtn.onClick.Add(new EventDelegate(delegate() {
			OnUndo();
        }));

		itemslot = Resources.Load("UILocal/Prefabs/ItemSlot");

		// Puts the content panel one depth above the window so it draws on top.
		contentPanel.depth = Depth + 1;
	}

	public override string GetPath()
	{
		return ("UILocal/Prefabs/Hero/UIFetterRankUp");
	}

	public override bool OnUndo()
	{
		if (this.fetterRefresh != null)
			this.fetterRefresh ();
		
		this.OnClose();

		return true;
	}

	public void Init(int MainID, int fetterID, string fetterName, int maxRank)
	{
		mainID = MainID;
		this.MaxRank = maxRank;

		// Indexes FetterRecord by mainID directly, so that key must exist; if no entry matches
		// fetterID, mfetter keeps its previous value, which is null on the first call.
		int count = Singleton<MainPlayer>.Instance.fetterManager.FetterRecord[mainID].Count;
		for(int i = 0; i < count; ++i)
		{
			if(Singleton<MainPlayer>.Instance.fetterManager.FetterRecord[mainID][i].HeroID == fetterID)
			{
				mfetter = Singleton<MainPlayer>.Instance.fetterManager.FetterRecord[mainID][i];
				break;
			}
		}

		int count1 = CommonData.Instance.mMainFetter.GetIDCount(mainID);
		for(int i = 0; i < count1; ++i)
		{
			if(CommonData.Instance.mMainFetter.GetValue<int>(mainID, i, "FetterHero", 0) == fetterID)
			{
				mfetterContent.text = Localization.Get(CommonData.Instance.mMainFetter.GetValue<string>(mainID, i, "FetterContent", null));
				break;
			}
		}

		mFetterName = fetterName;
		// Prefixes the name with the colour string for the fetter's rank, or with nothing when
		// there is no record.
		mfetterName.text = (mfetter != null ? CommonData.Instance.GetColorString(CommonData.Instance.GetItemRankColorString(mfetter.Rank)) : string.Empty)  + mFetterName;

		mheroIcon.mainTexture = Resources.Load("Texture/Icon/" + CommonData.Instance.mHeroTable.GetValue<string>(fetterID, "HeroDataCardIconName", null), typeof(Texture)) as Texture;

		mheroName.text = Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(fetterID, "HeroNameID", null));

		h = Singleton<MainPlayer>.Instance.GetHeroByID(fetterID);
		if (h != null)
		{
			mheroFrame.spriteName = Hero.GetHeroStarTextureName(h.m_iStar);
			// Shows the rank offset by one, so an m_iRank of 3 displays "+2".
			mheroRank.text = String.Format("+{0}", h.m_iRank -1);
		}

		// Without a fetter record, the attribute labels and material slots are left as they were.
		if (mfetter == null)
			return;

		string fetterType = CommonData.Instance.mFetterEffect.GetValue<string>(mainID, fetterID, mfetter.Level, "FetterType", null);

		mattrName.text = CommonData.Instance.ChangeAttributetoText(fetterType);

		Singleton<MainPlayer>.Instance.GetHeroByID(mainID).m_HeroOtherAddAttribute.Clear();

		float attrNum = Singleton<MainPlayer>.Instance.GetHeroByID(mainID).GetOneTypeHeroAttrbute(CommonData.Instance.GetAttrType(fetterType), true);
		// Rates are stored in ten-thousandths: 1500 becomes 0.15, so an attrNum of 200 displays as
		// 230.00.
		float rankrate = CommonData.Instance.mFetterEffect.GetValue<float>(mainID, mfetter.HeroID,mfetter.Level, String.Format("FetterColor{0}", mfetter.Rank), 0.0f) / 10000.0f;
		float nextrankrate = CommonData.Instance.mFetterEffect.GetValue<float>(mainID, mfetter.HeroID,mfetter.Level, String.Format("FetterColor{0}", mfetter.Rank + 1), 0.0f) / 10000.0f;

		mOldAttr.text = String.Format("{0:F2}", attrNum + attrNum * rankrate);
		mNewAttr.text = String.Format("{0:F2}", attrNum + attrNum * nextrankrate);

		if(mfetter != null)
		{
			il = Singleton<MainPlayer>.Instance.fetterManager.getMatList(mainID, mfetter.HeroID, mfetter.Rank);

			setMat();
		}
	}

	private void OnUp()
	{
		if (hasMat)
		{
			// Runs only once hasMat is true, so a fetter at max rank still opens the material
			// window when materials are short.
			if (mfetter.Rank == MaxRank) {
				Singleton<CUIManager>.Instance.ShowAlertMessage (Localization.Get ("UI80136"));
				return;
			}

			int conditionRank = Singleton<MainPlayer>.Instance.fetterManager.getRankCondition (mainID, mfetter.HeroID, mfetter.Rank);
			if (h != null && h.m_iStar < conditionRank) {
				string tips = Localization.Get ("UI80139");
				string star = CommonData.Instance.GetColorString (CommonData.Instance.GetHeroStarColorString (conditionRank));
				// The star count is conditionRank modulo 5, so a condition of 7 shows the colour
				// string followed by 2.
				int num = conditionRank % 5;
				
				Singleton<CUIManager>.Instance.ShowAlertMessage (string.Format (tips, star + num));
				return;
			}

			Singleton<MainPlayer>.Instance.fetterManager.RankUP(mainID, mfetter.HeroID, il, delegate()
			{
				// Re-runs Init with the same ids, so the labels, rates and materials reflect the
				// new rank.
				Init(mainID, mfetter.HeroID, mFetterName, MaxRank);
			});
		}
		else
		{
			GameObject obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicMatApproach", ShowWindowParam.eMask, null);
			if (obj != null)
			{
				UIRelicMatApproach UIapproach = obj.GetComponent<UIRelicMatApproach>();
				UIapproach.Init(il);
			}
		}
	}

	private void setMat()
	{
		// Starts true, and any material the player lacks clears it.
		hasMat = true;
		
		// More materials than pooled slots: existing slots are reused by index and the rest are
		// created at 0.9 scale and added to the pool.
		if(il.Count > slotList.Count )
		{
			for(int i = 0 ; i < il.Count;i++)
			{
				bool itemCount = true;
				if(il[i].Type == ItemType.MONEY)
				{
					// The money value is cast through ulong to long before comparing it with the
					// required amount.
					if((long)(ulong)Singleton<MainPlayer>.Instance.GetMoney(MainPlayer.TabletoMoneyType(il[i].tableID)) < il[i].Amount)
					{
						itemCount = false;
					}
				}
				else if(Singleton<MainPlayer>.Instance.GetItemAmountByID(il[i].tableID) <il[i].Amount)
				{
					itemCount = false;
				}
				if( i<slotList.Count )
				{
					slotList[i].gameObject.SetActiveSafe(true);
					slotList[i].SetItem(il[i],true,ItemSlotType.None,true);
				}
				else
				{
					ItemSlot newslot = NGUITools.AddChild<ItemSlot>(mgrid.gameObject, itemslot as GameObject);
					newslot.gameObject.transform.localScale = new Vector3(0.9f,0.9f);
					newslot.SetItem(il[i],true,ItemSlotType.None,true);
					slotList.Add(newslot);
				}
				
				if(itemCount)
				{
					slotList[i].Gray(false);
					slotList[i].ItemAmount.text = slotList[i].ItemAmount.text;
				}
				else
				{
					slotList[i].Gray(true);
					// Prefixes the amount text with the red label to mark the shortfall alongside
					// the grey slot.
					slotList[i].ItemAmount.text = Singleton<CUIManager>.Instance.redlb + slotList[i].ItemAmount.text;
				}
				
				if(hasMat && !itemCount)
				{
					hasMat = false;
				}
			}
		}
		else
		{
			// Enough slots already: slots up to il.Count are refreshed and the surplus is hidden
			// rather than destroyed.
			for(int i = 0 ; i < slotList.Count;i++)
			{
				if( i<il.Count )
				{
					bool itemCount = true;
					if(il[i].Type == ItemType.MONEY)
					{
						if((long)(ulong)Singleton<MainPlayer>.Instance.GetMoney(MainPlayer.TabletoMoneyType(il[i].tableID)) < il[i].Amount)
						{
							itemCount = false;
						}
					}
					else if(Singleton<MainPlayer>.Instance.GetItemAmountByID(il[i].tableID) < il[i].Amount)
					{
						itemCount = false;
					}
					slotList[i].gameObject.SetActiveSafe(true);
					slotList[i].SetItem(il[i],true,ItemSlotType.None,true);
					if(itemCount)
					{
						slotList[i].Gray(false);
						slotList[i].ItemAmount.text = slotList[i].ItemAmount.text;
					}
					else
					{
						slotList[i].Gray(true);
						slotList[i].ItemAmount.text = Singleton<CUIManager>.Instance.redlb + slotList[i].ItemAmount.text;
					}
					if(hasMat && !itemCount)
					{
						hasMat = false;
					}
				}
				else
				{
					slotList[i].gameObject.SetActiveSafe(false);
				}
			}
		}
		// Re-lays out the grid after slots were added, shown or hidden.
		mgrid.Reposition();
	}
}
