/*
 * Fills the mine reward window in one of two views. initWorld lays out three world-mine slots:
 * robbed mines list stolen items and coins, own or finished mines show coins and items earned so
 * far, and the rest are hidden. Slot heights are tracked in pos and adjusted as each mine is
 * processed, so extra item rows or hidden slots move the slots after it. initSingle shows the
 * personal mine's earnings instead. Coins and item count both scale by the share of mining time
 * already elapsed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRunesWorldWarReward : CUIWindow
{
	public GameObject _scrowview;
	
	public UILabel singleCoinLabel;
	public GameObject singleWinObject;
	public GameObject singleStillObject;
	public GameObject worldObject;
	public GameObject singleObject;
	public UIGrid singleGrid;
	public UISprite singleBackGroundSprite;
	public UILabel[] worldCoinLabel;
    public GameObject[] isShowObject;
    public GameObject[] isRobObject;
    public GameObject[] rewardSlot;
	public UILabel[] mineStateLabel;
	public UISprite[] backGroundSprite;
	public UIGrid[] itemGrid;
	private int _Hight;
	
	enum state{
		show = 1,notShow = 2,rob = 3
	}
	private state _State = state.show;
	/// <summary>
	/// Y positions of the reward slots, 175 apart; entry i is where slot i is placed, and earlier
	/// mines shift later entries before those slots are placed.
	/// </summary>
	private int[] pos = new int[5];
	
	public void initWorld(UIRunesWorldWar.MineState[] _MineState){
		worldObject.SetActiveSafe(true);
		singleObject.SetActiveSafe(false);
		pos[0] = 0;
		pos[1] = -175;//第一格跟背景差
		pos[2] = -350;
		pos[3] = -525;
		pos[4] = -700;
		// Mines run in order 0 to 2 against world entries 1 to 3, so _MineState and the per-mine
		// arrays need three entries.
		for(int i = 0; i < 3 ; i++){
			MineWorld _MineWorld = Singleton<MainPlayer>.Instance. mineManager.m_MineWorld[i+1];
			if(_MineState[i] == UIRunesWorldWar.MineState.eRobed){
				_State = state.rob;
				ShowObject(i,_State);
				SetRobRecord(i);
				Debug.Log("Mine" + i + "isRobed");
			} else if(_MineState[i] == UIRunesWorldWar.MineState.eEmpty){
				rewardSlot[i].SetActiveSafe(false);
				// A hidden slot raises the next two stored positions by 175; e.g. mine 0 empty
				// leaves pos[1] at 0 and pos[2] at -175.
				pos[i+1] += 175;
				pos[i+2] += 175;
				Destroy(rewardSlot[i]);
				Debug.Log("Mine" + i + "isEmpty");
			} else if(_MineState[i] == UIRunesWorldWar.MineState.eEnd){
				_State = state.show;
				SetRecord(_MineWorld,i);
				ShowObject(i,_State);
				mineStateLabel[i].text = Localization.Get("UI320012");//結束
				Debug.Log("Mine" + i + "isEnd");
			} else if(_MineState[i] == UIRunesWorldWar.MineState.eMy){
				_State = state.show;
				SetRecord(_MineWorld,i);
				ShowObject(i,_State);
				mineStateLabel[i].text = Localization.Get("UI320013");//挖採中
				Debug.Log("Mine" + i + "isMy");
			} else {
				rewardSlot[i].SetActiveSafe(false);
				pos[i+1] += 175;
				pos[i+2] += 175;
				Debug.Log("Mine" + i + "isOthersMine");
			}
		}
	}
	
	private void SetRecord(MineWorld _MineWorld,int i){
		// Example: a 3600 s max time gives 60 minutes, and times a money rate of 0.5 and team
		// power 1000 that gives 30000 coins in full.
		int iTotalTime = int.Parse(CommonData.Instance.GetSetting("MineMaxTime"));
        float rate = float.Parse(CommonData.Instance.GetSetting("MineReduceRate"));
        float iMaxMineTime = iTotalTime / 60.0f;
        float iSceneMoneyCoefficient = float.Parse(CommonData.Instance.GetSetting("MineMoneyRate"));

        int iTeamPower = _MineWorld.TeamPower();
        // Team power shortens the mining time by rate times power seconds, capped by the
        // configured maximum reduction.
        int reduceTime = (int)(rate * iTeamPower);
        int leftTime = _MineWorld.MineTimeCountDown();
        int iMaxReduce = int.Parse(CommonData.Instance.GetSetting("MineMaxReduce"));
        if (reduceTime > iMaxReduce)
        {
            reduceTime = iMaxReduce;
        }
        
        int all_Coin = (int)(iMaxMineTime * iSceneMoneyCoefficient * iTeamPower);
        int mineTimemax = iTotalTime - reduceTime;    //秒数 //挖礦速度
        if (all_Coin < 0)
        {
            all_Coin *= -1;
        }
        // Share of the shortened time already elapsed; e.g. 3500 s total with 1750 left gives 0.5,
        // so 15000 of 30000 coins.
        double wonCoin_Rate = (double)(mineTimemax - leftTime) / (double)mineTimemax;
        int wonCoin = (int)(all_Coin * wonCoin_Rate); // 挖獲  
		worldCoinLabel[i].text = wonCoin.ToString();
		
		//items
		int wonItemAmount = (int)(((float)_MineWorld.m_ItemList.Count) * wonCoin_Rate); // 裝備數量
		
		Dictionary<string, int> itemCotainer = new Dictionary<string, int>();
		
		List<Item> items = new List<Item>(wonItemAmount);
		
        for (int i2 = 0; i2 < wonItemAmount; ++i2)
        {
			items.Add(new Item(_MineWorld.m_ItemList[i2], _MineWorld.GetItemAmount(i2)));
        }
	
		items.Sort(delegate(Item x, Item y)
		{
			return y.UseLevel - x.UseLevel;
		});
		
		foreach (Item tmpItem in items)
		{
			// Counts the entries sharing an ID; that count, not each entry's own amount, becomes
			// the slot amount.
			if(itemCotainer.ContainsKey(tmpItem.ID)){
				itemCotainer[tmpItem.ID]++;
			} else {
				itemCotainer.Add(tmpItem.ID,1);
			}
		}
		
		foreach(KeyValuePair<string, int> keyValue in itemCotainer){
			SetItemSlot(i,Convert.ToInt32(keyValue.Key),itemCotainer[keyValue.Key],itemCotainer.Count);
		}
		
		// Each threshold passed (more than 5, 10, 15, 20 distinct items) adds a 124-tall row to
		// this background and moves every later slot down 125; e.g. 12 items add two rows.
		if(itemCotainer.Count > 5){
			backGroundSprite[i].height += 124;
			for(int a = i; a < 3; a++){
				pos[a+1] -= 125;
			}
			// Only this mine's slot is repositioned; later slots take their shifted positions when
			// their own mine is processed.
			rewardSlot[i].transform.localPosition =  new Vector3(0,pos[i],rewardSlot[i].transform.localPosition.z);
			
		}
		if(itemCotainer.Count > 10){
			backGroundSprite[i].height += 124;
			for(int a = i; a < 3; a++){
				pos[a+1] -= 125;
			}
			rewardSlot[i].transform.localPosition =  new Vector3(0,pos[i],rewardSlot[i].transform.localPosition.z);
		}
		if(itemCotainer.Count > 15){
			backGroundSprite[i].height += 124;
			for(int a = i; a < 3; a++){
				pos[a+1] -= 125;
			}
			rewardSlot[i].transform.localPosition =  new Vector3(0,pos[i],rewardSlot[i].transform.localPosition.z);
		}
		if(itemCotainer.Count > 20){
			backGroundSprite[i].height += 124;
			for(int a = i; a < 3; a++){
				pos[a+1] -= 125;
			}
			rewardSlot[i].transform.localPosition =  new Vector3(0,pos[i],rewardSlot[i].transform.localPosition.z);
		} else {
			rewardSlot[i].transform.localPosition =  new Vector3(0,pos[i],rewardSlot[i].transform.localPosition.z);
		}
	}
	
	/// <summary>
	/// Shows the normal panel for show and the robbed panel for any other state.
	/// </summary>
	private void ShowObject(int i,state _State){
		if(_State == state.show){
			isShowObject[i].SetActiveSafe(true);
			isRobObject[i].SetActiveSafe(false);
		} else {
			isShowObject[i].SetActiveSafe(false);
			isRobObject[i].SetActiveSafe(true);
		}
	}
	
	/// <summary>
	/// Adds one ItemSlot prefab instance under this mine's grid for the item ID and amount.
	/// </summary>
	private void SetItemSlot(int i,int itemID, int amount,int itemCount)
    {
        ItemSlot slot = null;
        Item item = new Item(itemID, amount);
        if (slot == null)
        {
            GameObject go = NGUITools.AddChild(itemGrid[i].gameObject,Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
            slot = go.GetComponent<ItemSlot>();
        }
        slot.SetItem(item);
    }
	
	private void SetRobRecord(int i){
		// Robbed items are grouped by ID with occurrence counts and then laid out with the same
		// row thresholds as SetRecord.
		if(Singleton<MainPlayer>.Instance.mineManager.m_RobItems.ContainsKey(i)){
			List<Item> _Items = Singleton<MainPlayer>.Instance.mineManager.m_RobItems[i];
		
			Dictionary<string, int> item = new Dictionary<string, int>();
		
			foreach (Item itm in _Items)
			{
				if(item.ContainsKey(itm.ID)){
					item[itm.ID]++;
				} else {
					item.Add(itm.ID,1);
				}
			}
			
			foreach(KeyValuePair<string, int> keyValue in item){
				ItemSlot slot = null;
				if (slot == null)
				{
					GameObject go = NGUITools.AddChild(itemGrid[i].gameObject,Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
					slot = go.GetComponent<ItemSlot>();
				}
				Item itm = new Item(keyValue.Key,keyValue.Value);
				slot.SetItem(itm);
			}
			if(item.Count > 5){
				backGroundSprite[i].height += 124;
				for(int a = i; a < 3; a++){
					pos[a+1] -= 125;
				}
				rewardSlot[i].transform.localPosition =  new Vector3(0,pos[i],rewardSlot[i].transform.localPosition.z);
			}
			if(item.Count > 10){
				backGroundSprite[i].height += 124;
				for(int a = i; a < 3; a++){
					pos[a+1] -= 125;
				}
				rewardSlot[i].transform.localPosition =  new Vector3(0,pos[i],rewardSlot[i].transform.localPosition.z);
			}
			if(item.Count > 15){
				backGroundSprite[i].height += 124;
				for(int a = i; a < 3; a++){
					pos[a+1] -= 125;
				}
				rewardSlot[i].transform.localPosition =  new Vector3(0,pos[i],rewardSlot[i].transform.localPosition.z);
			}
			if(item.Count > 20){
				backGroundSprite[i].height += 124;
				for(int a = i; a < 3; a++){
					pos[a+1] -= 125;
				}
				rewardSlot[i].transform.localPosition =  new Vector3(0,pos[i],rewardSlot[i].transform.localPosition.z);
			} else {
				rewardSlot[i].transform.localPosition =  new Vector3(0,pos[i],rewardSlot[i].transform.localPosition.z);
			}
		}
		// 礦戰報酬
		if(Singleton<MainPlayer>.Instance.mineManager.m_RobCoin.ContainsKey(i)){
			// Stolen coins come from the mine manager's map for this mine, with placeholder text
			// when there is no entry.
			worldCoinLabel[i].text = Singleton<MainPlayer>.Instance.mineManager.m_RobCoin[i].ToString();
		} else {
			worldCoinLabel[i].text = "No Key";
		}
	}
	
	public void initSingle(){
		worldObject.SetActiveSafe(false);
		singleObject.SetActiveSafe(true);

        MinePerson _MinePerson = Singleton<MainPlayer>.Instance.mineManager.m_MinePerson;

        if (_MinePerson.m_bUsing)
        {
            int iTotalTime = int.Parse(CommonData.Instance.GetSetting("MineMaxTime"));
            float rate = float.Parse(CommonData.Instance.GetSetting("MineReduceRate"));
            float iMaxMineTime = iTotalTime / 60.0f;
            float iSceneMoneyCoefficient = float.Parse(CommonData.Instance.GetSetting("MineMoneyRate"));

            int iTeamPower = Singleton<MainPlayer>.Instance.mineManager.m_MinePerson.TeamPower();
            int leftTime = Singleton<MainPlayer>.Instance.mineManager.m_MinePerson.MineTimeCountDown();

            int mCoin = (int)(iMaxMineTime * iSceneMoneyCoefficient * iTeamPower);
			// Unlike world mines, the full duration comes from the personal mine's own time for
			// the team power.
			int mineTimemax = Singleton<MainPlayer>.Instance.mineManager.m_MinePerson.MineTime(iTeamPower);    //秒數
            if (mCoin < 0)
            {
                mCoin *= -1;
            }
			
            double wonCoin_Rate = (double)(mineTimemax - leftTime) / (double)mineTimemax;
            int wonCoin = (int)(mCoin * wonCoin_Rate);
            singleCoinLabel.text = wonCoin.ToString();

            // Time still left shows the in-progress marker; none left shows the won marker.
            if (leftTime > 0)
            {
                singleWinObject.SetActiveSafe(false);
                singleStillObject.SetActiveSafe(true);
            }
            else
            {
                singleWinObject.SetActiveSafe(true);
                singleStillObject.SetActiveSafe(false);
            }
            int wonItemAmount = (int)(((float)_MinePerson.m_ItemList.Count) * wonCoin_Rate); // 裝備數量

            Dictionary<string, int> item = new Dictionary<string, int>();

            for (int i = 0; i < wonItemAmount; ++i)
            {
                string id = _MinePerson.m_ItemList[i];
                int amount = _MinePerson.GetItemAmount(i);

                // Here amounts with the same ID are summed rather than counted.
                if (item.ContainsKey(id))
                {
                    item[id] += amount;
                }
                else
                {
                    item.Add(id, amount);
                }
            }

			foreach(KeyValuePair<string, int> keyValue in item){
				ItemSlot slot = null;
				Item itm = new Item(Convert.ToInt32 (keyValue.Key),item[keyValue.Key]);
				if (slot == null)
				{
					GameObject go = NGUITools.AddChild(singleGrid.gameObject,Resources.Load("UILocal/Prefabs/ItemSlot") as GameObject);
					slot = go.GetComponent<ItemSlot>();
					slot.SetItem(itm);
				}
			}

			// The background grows 124 per threshold passed, as for world mines, but no slot
			// positions move since there is one panel.
			if(item.Count > 5){
				singleBackGroundSprite.height += 124;
			}
			if(item.Count > 10){
				singleBackGroundSprite.height += 124;
			}
			if(item.Count > 15){
				singleBackGroundSprite.height += 124;
			}
			if(item.Count > 20){
				singleBackGroundSprite.height += 124;
			}
        }
        else
        {
            // With no active personal mine the coin label shows 0 and both status markers are
            // hidden.
            singleCoinLabel.text = "0";
            singleWinObject.SetActiveSafe(false);
            singleStillObject.SetActiveSafe(false);
        }
	}
	
	#region implemented abstract members of CUIModal

	public override void Initialize ()
	{
		
	}
	
	public override string GetPath ()
	{
		return "UILocal/Prefabs/Runes/UIRunesWorldWarLog";
	}

	#endregion
	
	public override bool OnUndo ()
	{
		// The back action closes the window and reports true to the caller.
		OnClose();
		return true;
	}
}
