/*
 * Fills one row of the world-mine battle log. It shows the opponent's name, level and hero-card
 * icon, the mine number, a win or lose marker, and the fight time shifted by the offset between
 * server time and local UTC.
 */
using UnityEngine;
using System;

/// <summary>
/// 類別 : UIRunesWorldLogSlot
/// 說明 :  世界戰挖礦的Log Slot的Script
/// 開啟者 : RunesWar
/// </summary>

public class UIRunesWorldLogSlot : MonoBehaviour 
{	
	//宣告--------------------------
	/* 贏了的icon
	 * 贏了的名字
	 * 贏了的文字
	 * 贏了的礦號碼
	 * 贏了的等級Level Icon 
	 * 贏了的玩家Icon */
	
	public UILabel enemyName;
	public GameObject winObject;
	public GameObject loseObject;

	public UILabel timeLabel;
	public UILabel mineNum;
	public UILabel enemyLevel;
	public UITexture enemyIcon;
	//宣告--------------------------
	
	//初始化slot
	public void Init(string name, bool isWin, DateTime time ,int mineID, int icon, int level)
	{
		enemyName.text = name;
		if(isWin)
		{
			winObject.SetActiveSafe(true);
			loseObject.SetActiveSafe(false);
		}
		else
		{
			winObject.SetActiveSafe(false);
			loseObject.SetActiveSafe(true);
		}

        var serverTime = Singleton<Main>.Instance.ServerTime;
        var utcTime = DateTime.UtcNow;

        // Offset of the server clock from this device's UTC clock. For example, a server 30 s
        // ahead gives diff = +30 s, which is added to the logged time before display.
        var diff = serverTime - utcTime;

        var utcResultTime = time.AddSeconds(diff.TotalSeconds);
		timeLabel.text = utcResultTime.ToString();
		mineNum.text = mineID.ToString();
		enemyLevel.text = "LV." + level.ToString();
		
		
		string path = "Texture/Icon/";
        // icon is used as a row key in the hero table. Its HeroDataCardIconName column names the
        // texture loaded from Texture/Icon/.
        string iconName = CommonData.Instance.mHeroTable.GetValue<string>(icon, "HeroDataCardIconName", null); 
		Texture enemyTexture	=  Resources.Load(path + iconName) as Texture;
		enemyIcon.mainTexture = enemyTexture;
	}
}
