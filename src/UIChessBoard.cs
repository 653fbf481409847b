/*
 * Main chess-board window. Initialize wires the release-all, equip-all, rule, total-bonus, relic
 * and rune buttons, then SetAllUI configures each ChessObject in objectlist and refreshes the hint
 * marker. Squares receive SetAllUI and SetMyHint as callbacks, so a change in one square can
 * redraw the whole board. ReleaseAll and EquipAll each send one request and, on reply, update
 * ChessBoardList locally, redraw, and show the power before and after.
 */
using System.Collections.Generic;
using MiniJSON;
using System;
using UnityEngine;
public class UIChessBoard : CUIWindow
{
    //遺物
    public UIButton Relic_Btn;
    //符文
    public UIButton Rune_Btn;
    //全撤
    public UIButton _releaseAll_Btn;
    //全裝
    public UIButton _equipAll_Btn;
    //規則
    public UIButton _rule_Btn;
    //目前盤面加成
    public UIButton _total_Btn;
    public GameObject my_Hint;
    //遺物提示
    public GameObject RelicHint;    
    private bool ruleOpen;
    /// <summary>
    /// Order matters here, because element i is bound to position i+1.
    /// </summary>
    public List<ChessObject> objectlist = new List<ChessObject>();
    public override void Initialize()
    {
        _releaseAll_Btn.onClick.Add(new EventDelegate(() => { ReleaseAll(); }));
        _equipAll_Btn.onClick.Add(new EventDelegate(() => { EquipAll(); })); 
        _rule_Btn.onClick.Clear();
        _rule_Btn.onClick.Add(new EventDelegate(() =>
        { 
            Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/ChessBoard/UIChessRule",
            true,true,false,false);
        }));       
        _total_Btn.onClick.Clear();
        _total_Btn.onClick.Add(new EventDelegate(()
            => 
        {  
            Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/ChessBoard/UIChessBoardAdd",
            true,true,false,false);
        }));
        //遺物
        if(CommonData.Instance.IsVersionEnable(VersionControl.Relic) && 
            CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level,"Relic"))
        {
            Relic_Btn.onClick.Add(new EventDelegate(() =>
            {  
                OnClose();
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelic",
                true,true,true,false);
            }));      
        }else
        {
            Relic_Btn.gameObject.SetActiveSafe(false);
        }
        //符文
        if(CommonData.Instance.IsVersionEnable(VersionControl.Rune) && 
            CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level,"Rune"))
        {
            Rune_Btn.onClick.Add(new EventDelegate(() =>
            { 
                // The rune window opens only when at least one relic record exists. With none, a
                // message is shown and the board stays open.
                int count = Singleton<MainPlayer>.Instance.relicRecord.record.Count; 
                if(count > 0)
                { 
                    OnClose();
                    GameObject runeWindow = 
                        Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicOnRune",
                                            true,true,true,false); 
                }else
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty,Localization.Get("UI300008"), null);
                }

            }));      
        }else
        {
            Rune_Btn.gameObject.SetActiveSafe(false);
        }

        // Runs after the buttons are wired, on every Initialize.
        SetAllUI();  
        RelicHint.gameObject.SetActiveSafe(Singleton<MainPlayer>.Instance.IsRelicHint());
        //檢查英雄是否遺物影響
        foreach(var value in Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists())
        {
            value.GetOtherAddAttrbute(false);
        }
    }
    
    public void SetAllUI()
    {        
        // Positions are 1-based, so objectlist[0] shows position 1.
        for(int i=0 ,imax = objectlist.Count ; i < imax ; i++ )
        {
            objectlist[i].SettingUI(i+1,SetAllUI,SetMyHint);
        }
        SetMyHint();
    }
    /// <summary>
    /// 全撤
    /// </summary>
    public void ReleaseAll()
    {
        // With no opened positions, no request is sent.
        if(Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData.Count == 0)
        {
            return;
        }
        // The reply is not inspected; the local release and redraw run on any callback.
        CUIWebService.RequestWithConnectUI("chess_board/releaseallhero","{}",
			true,true,(result) =>
			{
				var PowerValue = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
				Singleton<MainPlayer>.Instance.ChessBoardList.ReleasAll();
				SetAllUI();								
				var PowerValueNow = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
				Singleton<CUIManager>.Instance.ShowChessboardPower(PowerValue,PowerValueNow);
			});
    }
    /// <summary>
    /// 全裝
    /// </summary>
    public void EquipAll()
    {
        if(Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData.Count == 0)
        {
            return;
        }
        var itemData = new Dictionary<string, object>();   
        // The same dictionary is sent and, on OK, passed to the local EquipAll, so server and
        // client apply one set of assignments.
        itemData = Singleton<MainPlayer>.Instance.ChessBoardList.GetEquipPostData();
        
        CUIWebService.RequestWithConnectUI("chess_board/equipallhero",Json.Serialize(itemData),
			true,true,(result) =>
			{
                var dictionaryData = result.jsonValue.GetMap();
				if(dictionaryData.ContainsKey("State"))
                {
                    // A State other than OK leaves the board unchanged and shows no message.
                    if(Convert.ToString(dictionaryData["State"]) == "OK")
                    {
                        var PowerValue = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
                        Singleton<MainPlayer>.Instance.ChessBoardList.EquipAll(itemData); 
                        SetAllUI();								
                        var PowerValueNow = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
                        Singleton<CUIManager>.Instance.ShowChessboardPower(PowerValue,PowerValueNow);
                    }
                }else
				{
					Singleton<CUIManager>.Instance.ShowAlertMessage("Error");
				} 
			});
    }
    private void SetMyHint()
    {
        my_Hint.SetActiveSafe(Singleton<MainPlayer>.Instance.IsChessBoardHint());
    }
    public override string GetPath()
    {
        return "UILocal/Prefabs/ChessBoard/UIChessBoard";
    }
    /// <summary>
    /// Undo closes the window and reports the event as handled.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }    
}
