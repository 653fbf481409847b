/*
 * Manages the chess-board positions, each holding one hero, keyed by PosID and loaded from
 * "chess_board/loadchessboard". HeroID 0 marks an empty position. The server record can be edited
 * locally by level, opening and hero setters. GetEquipPostData builds a PosID-string to HeroID map
 * that fills empty positions with the strongest free heroes, and EquipAll applies such a map. The
 * attribute and power methods turn each occupied position into a percentage of its hero's
 * attribute from mChessBoardTable, gated by VersionControl.ChessBoard.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Algorithms;
using WebService;

public class ChessBoardManager
{
    public Dictionary<int, ChessBoard> ChessBoardData = new Dictionary<int, ChessBoard>();
    public int EnemyAddPower = 0;//敌方棋盘加成
    public void LoadChessBoard(Action onLoaded)//登录向服务器请求阵营数据
    {
        CUIWebService.RequestWithConnectUI("chess_board/loadchessboard", "{}", true, Localization.Get("LS2006"), true, delegate (CWebServiceResult result)
        {
            var cur = result.jsonValue.GetMap();
            // The dictionary is cleared only after the response arrives, so a failed request
            // leaves the old data in place.
            ChessBoardData.Clear();
            //读取棋盘数据
            if (cur.ContainsKey("record"))
            {
                foreach (var item in cur["record"] as Dictionary<string, object>)
                {
                    var itemdict = item.Value as Dictionary<string, object>;
                    ChessBoard chessBoard = new ChessBoard(Convert.ToInt32(itemdict["PosID"]),
                        Convert.ToInt32(itemdict["Level"]),
                        Convert.ToInt32(itemdict["HeroID"]));
                    // A PosID that repeats in the record makes Add throw, and onLoaded is then not
                    // called.
                    ChessBoardData.Add(Convert.ToInt32(itemdict["PosID"]), chessBoard);
                }
            }

            if (onLoaded != null)
            {
                onLoaded();
            }
        });
    }

    public void ReleasAll()//取消上阵的一系列武将
    {
        foreach (KeyValuePair<int, ChessBoard> pair in ChessBoardData)
        {
            var board = pair.Value;
            board.HeroID = 0;
        }
    }
    public Dictionary<string, object> GetEquipPostData()//获得一系列的上阵武将并上传服务器保存
    {
        var data = new Dictionary<string, object>();
        List<ChessBoard> dict = new List<ChessBoard>();
        List<int> herolist = new List<int>();
        // Only owned heroes whose HeroDataMainID equals their own ID are candidates; with the
        // table default 0, a hero without that entry is left out.
        foreach (int id in Singleton<MainPlayer>.Instance.Heros.GetHeroIDLists())//取出所有拥有的武将ID
        {
            var conid = CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataMainID", 0);
            if (id == conid)
            {
                herolist.Add(id);
            }
        }
        foreach (KeyValuePair<int, ChessBoard> pair in ChessBoardData)//添加武将
        {
            dict.Add(pair.Value);
            ChessBoard board = pair.Value;
            // Positions that already hold a hero keep it, and that hero is taken out of the free
            // pool.
            if (board.HeroID != 0)
            {
                data.Add(Convert.ToString(board.PosID), board.HeroID);
                herolist.Remove(board.HeroID);
            }
        }
        // Positions are ordered by the table's Setpriority before filling, so when heroes run
        // short the earlier positions in this order get them.
        SortList.Sort<ChessBoard, int>(dict, x => CommonData.Instance.mChessBoardTable.GetValue<int>(x.PosID, "Setpriority", 0));
        for (int i = 0, cout = dict.Count; i < cout; i++)
        {
            if (herolist.Count <= 0) break;
            if (data.ContainsKey(Convert.ToString(dict[i].PosID)))
            {
                continue;
            }
            ChessBoard board = dict[i];
            // Picks the free hero with the highest value in this position's attribute, then
            // removes it so no hero fills two positions.
            int hero = board.GetGreatHero(herolist, CommonData.Instance.mChessBoardTable.GetValue<string>(board.PosID, "Attribute", null));
            data.Add(Convert.ToString(board.PosID), hero);
            herolist.Remove(hero);
        }
        return data;
    }

    public void EquipAll(Dictionary<string, object> data)//把武将拴到棋盘
    {
        foreach (KeyValuePair<string, object> pair in data)
        {
            foreach (KeyValuePair<int, ChessBoard> chess in ChessBoardData)
            {
                var value = chess.Value;
                // Keys are PosID strings as built by GetEquipPostData. A key with no matching
                // position is ignored; a non-numeric key makes Convert.ToInt32 throw.
                if (value.PosID == Convert.ToInt32(pair.Key))
                {
                    value.HeroID = Convert.ToInt32(pair.Value);
                    break;
                }
            }
        }
    }
    public void LevelUp(int posID)//单个棋盘升级
    {
        // Throws KeyNotFoundException if posID is not open.
        ChessBoardData[posID].Level += 1;
    }

    public void OpenPos(int posID)//开启阵容位
    {
        // Opens at level 1 with no hero; opening an existing posID makes Add throw.
        ChessBoard ChessBoardData = new ChessBoard(posID, 1, 0);
        this.ChessBoardData.Add(posID, ChessBoardData);
    }
    public void SetLevel(int posID, int Level)//设置阵容等级
    {
        ChessBoardData[posID].Level = Level;
    }
    public void SetHero(int posID, int HeroID)//设置英雄上阵
    {
        foreach (KeyValuePair<int, ChessBoard> pair in ChessBoardData)
        {
            // Clears the hero from any other position it held, so a hero sits on at most one
            // position. Only fields of existing entries change, so enumeration stays valid.
            if (pair.Value.HeroID == HeroID && pair.Value.PosID != posID)//把之前上阵的给替换掉了
            {
                ChessBoardData[pair.Value.PosID].HeroID = 0;
            }
            // If posID is not open, the hero is only removed from other positions.
            if (pair.Value.PosID == posID && pair.Value.HeroID != HeroID)
            {
                ChessBoardData[posID].HeroID = HeroID;
            }
        }
    }
    //1.计算所有棋盘提升武将的点出属性
    public void getChessBoardAttr(Dictionary<int, ChessBoard> Record, ref Dictionary<ItemAttribute, int> attr)
    {
        // With the feature disabled, attr is returned unchanged.
        if (!CommonData.Instance.IsVersionEnable(VersionControl.ChessBoard))
        {
            return;
        }
        foreach (KeyValuePair<int, ChessBoard> pair in Record)
        {
            float baifen = 0;
            float affecthero = 0;
            ItemAttribute item = ItemAttribute.None;
            if (pair.Value.HeroID != 0 && pair.Value.Level != 0)//判断是否为空
            {

                //从表里读基础百分比和百分比成长数值
                baifen = CommonData.Instance.mChessBoardTable.GetValue<float>(pair.Value.PosID, "OriginPer", 0) +
                    (pair.Value.Level - 1) * CommonData.Instance.mChessBoardTable.GetValue<float>(pair.Value.PosID,"GrowingPer",0);
                // The table values are percentages. For example, OriginPer 5, GrowingPer 1 and
                // Level 3 give 5 + 2*1 = 7, which is 0.07 here; a hero attribute of 1000 then adds
                // 70.
                baifen = baifen / 100.0f;
                item = CommonData.Instance.GetAttrType(CommonData.Instance.mChessBoardTable.GetValue<string>(pair.Value.PosID,"Attribute"));
                if (item == ItemAttribute.None)//没有这个属性
                {
                    continue;
                }
                affecthero = GetHeroOneAttr(item,Singleton<MainPlayer>.Instance.GetHeroByID(pair.Value.HeroID));
                if (attr.ContainsKey(item))
                {
                    // Positions sharing an attribute add their truncated bonuses together.
                    attr[item] += (int)(affecthero * baifen);
                }
                else
                {
                    attr.Add(item, (int)(affecthero * baifen));
                }
            }
        }
    }
    //2.计算武将属性加成
    public float GetHeroOneAttr(ItemAttribute attrtype, Hero h)
    {
        // A missing hero contributes 0 instead of throwing.
        if (h == null) return 0;
        float value = h.GetOneTypeHeroAttrbute(attrtype, false);
        return value;
    }
    public int getChessBoardPower(bool isMy, ItemAttribute mainattr, HeroData.EMainAttr emainattr)
    {
        if (!CommonData.Instance.IsVersionEnable(VersionControl.ChessBoard))
        {
            return 0;
        }
        if (isMy)//我方要算出棋盘加成
        {
            Dictionary<ItemAttribute, int> result = new Dictionary<ItemAttribute, int>();
            // The own-side bonus always reads the MainPlayer's board, not this instance's data.
            getChessBoardAttr(Singleton<MainPlayer>.Instance.ChessBoardList.ChessBoardData, ref result);
            return CommonData.Instance.GetChangePower(result, mainattr, emainattr);
        }
        else//敌方战力
        {
            // The enemy bonus is whatever was stored in EnemyAddPower.
            return EnemyAddPower;
        }
    }
    public List<Dictionary<string, int>> GetChoiceHeroList(int posID, int level)
    {
        float baifen = 0;
        float affecthero = 0;
        var heroList = Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists();
        List<Dictionary<string, int>> list = new List<Dictionary<string, int>>();
        foreach (var hero in heroList)//因为英雄拥有棋盘属性,所以需要计算,通用这个计算可以
        {
            Dictionary<string, int> dict = new Dictionary<string, int>();
            ////获得阵营属性加成
            ////从表里读基础百分比和百分比成长数值
            baifen = CommonData.Instance.mChessBoardTable.GetValue<float>(posID, "OriginPer", 0) +
                (level - 1) * CommonData.Instance.mChessBoardTable.GetValue<float>(posID, "GrowingPer", 0);
            baifen = baifen / 100;//最终加成比
            // The same percentage rule as getChessBoardAttr, but with the level passed in, so
            // callers can preview a level the position does not have yet.
            affecthero = Singleton<MainPlayer>.Instance.ChessBoardList.GetHeroOneAttr(CommonData.Instance.GetAttrType
                (CommonData.Instance.mChessBoardTable.GetValue<string>(posID, "Attribute")), hero);
            dict.Add("HeroID", hero.m_iHeroID);
            dict.Add("Power", (int)(affecthero * baifen));
            // Pos is the position the hero sits on now, or -1 if it sits on none.
            dict.Add("Pos", Singleton<MainPlayer>.Instance.
                ChessBoardList.GetChessBoardHeroPos(hero.m_iHeroID));
            list.Add(dict);
        }
        // The strongest candidates for this position come first.
        SortList.SortDescending(list, x => x["Power"]);
        return list;
    }
    public int GetChessBoardLevel(int posID)//获得棋盘等级
    {
        if (ChessBoardData.ContainsKey(posID))
        {
            return ChessBoardData[posID].Level;
        }
        return 0;
    }
    public int GetChessBoardHeroPos(int heroID)//获得武将所在棋盘位置
    {
        foreach (KeyValuePair<int, ChessBoard> pair in ChessBoardData)
        {
            if (pair.Value.HeroID == heroID)
            {
                return pair.Value.PosID;
            }
        }
        return -1;
    }
    public int GetChessBoardPosHero(int PosID)//获得棋盘上的武将
    {
        if (ChessBoardData.ContainsKey(PosID))
        {
            return ChessBoardData[PosID].HeroID;
        }
        return 0;
    }

    /// <summary>
    /// Returns true as soon as the player's level reaches the OpenLevel for the next level of an
    /// open position. It also returns true if the level reaches the level-1 OpenLevel of a position
    /// in mChessBoardTable that is not open yet.
    /// </summary>
    public bool GetChessBoardHint()//保密阵容升级功能检测
    {
        List<int> Pos = new List<int>();
        foreach (KeyValuePair<int, ChessBoard> pair in ChessBoardData)
        {
            Pos.Add(pair.Value.PosID);
            if (Singleton<MainPlayer>.Instance.Level >= CommonData.Instance.mChessBoardUpgradeTable.
                GetValue<int>(pair.Value.PosID, pair.Value.Level + 1, "OpenLevel", 0))
            {
                return true;
            }
        }
        foreach (int id in CommonData.Instance.mChessBoardTable.GetIDList())
        {
            if (!Pos.Contains(id))//开放阵容的检测
            {
                if (Singleton<MainPlayer>.Instance.Level >= CommonData.Instance.mChessBoardUpgradeTable.
                    GetValue<int>(id, 1, "OpenLevel", 0))
                {
                    return true;
                }
            }
        }
        return false;
    }
}

public class ChessBoard//棋盘类
{
    public int PosID;
    public int Level;
    public int HeroID;
    //构造函数
    public ChessBoard(int posID, int lv, int heroID)
    {
        PosID = posID;
        Level = lv;
        HeroID = heroID;
    }
    public int GetGreatHero(List<int> herolist, string Key)//给棋盘拴最强武将（数值）,优先级不用在这了
    {
        float maxvalue = 0;
        int heroid = herolist[0];
        for (int i = 0, cout = herolist.Count; i < cout; i++)
        {
            var hero = Singleton<MainPlayer>.Instance.GetHeroByID(herolist[i]);
            var value = hero.GetOneTypeHeroAttrbute(CommonData.Instance.GetAttrType(Key), false);
            if (value > maxvalue)
            {
                maxvalue = value;
                heroid = hero.m_iHeroID;
            }
        }
        return heroid;
    }
}
