/*
 * Keeps the player's quest list keyed by quest id and works out progress on each quest's targets.
 * LoadQuestList rebuilds the list from the server's "quest/getquestlist" reply. Refresh then adds
 * table quests whose appear conditions are met and pulls target values from ConditionValue.
 * AddRecord, CheckHeroPower, CheckexpeditionLevel and UseItemRecord push progress from game
 * events. CloseQuest and CloseSkinQuest raise the finish counters and set every progress slot to
 * -1, and DailyReset drops quests whose reset type is daily. Most changes end with a quest hint
 * update on CUIManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WebService;

public class QuestRecord
{
    /// <summary>
    /// Quests by table id. LoadQuestList, Refresh and DailyReset change this map; the other methods
    /// only change the Quest objects inside it.
    /// </summary>
    private Dictionary<int, Quest> m_Quest = new Dictionary<int, Quest>();

    public QuestRecord()
    {
    }

    /// <summary>
    /// Returns the dictionary's live value view, so it reflects later adds and removes, and
    /// changing the map while a caller is enumerating it makes that enumeration throw.
    /// </summary>
    public Dictionary<int, Quest>.ValueCollection GetQuestLists()
    {
        return m_Quest.Values;
    }

    /// <summary>
    /// An id that is not in the list counts as not cleared, just like a quest that is present but
    /// not closed.
    /// </summary>
    public bool IsQuestClear(int id)
    {
        if (m_Quest.ContainsKey(id))
            return m_Quest[id].IsQuestClose();
        else
            return false;
    }

    /// <summary>
    /// The request is asynchronous. Only inside the callback is the list replaced and onLoaded
    /// invoked, so callers must put follow-up work in onLoaded rather than after this call.
    /// </summary>
    public void LoadQuestList(Action onLoaded)
    {
        CUIWebService.RequestWithConnectUI("quest/getquestlist", "{}", true, Localization.Get("LS2006"), true, ((result) =>
        {
            // Clearing happens only once a reply arrives, so if no reply map or no "record" key
            // comes back, the list stays empty.
            m_Quest.Clear();

            var ret = result.jsonValue.GetMap();
            if (ret != null && ret.ContainsKey("record"))
            {
                var record = ret["record"] as Dictionary<string, object>;
                foreach (var pair in record)
                {
                    var dict = pair.Value as Dictionary<string, object>;
                    // A record without "id" gets id 0, and it is kept only if the quest table has
                    // a key 0.
                    var id = dict.ContainsKey("id") ? Convert.ToInt32(dict["id"]) : 0;
                    var tableid = id;
                    if (CommonData.Instance.mQuestTable.HasKey(id))
                    {
                        var progress = new List<int>();
                        if (dict.ContainsKey("progress"))
                        {
                            // Progress arrives as a JSON text that has its own list inside it, so
                            // it is parsed a second time with MiniJSON and each element is
                            // converted to an int.
                            var lst = MiniJSON.Json.Deserialize(Convert.ToString(dict["progress"])) as List<object>;
                            foreach (var p in lst)
                            {
                                progress.Add(Convert.ToInt32(p));
                            }
                        }
                        var finish = dict.ContainsKey("finishTimes") ? Convert.ToInt32(dict["finishTimes"]) : 0;
                        var daily = dict.ContainsKey("dailyFinish") ? Convert.ToInt32(dict["dailyFinish"]) : 0;
                        // Dictionary.Add throws when a key is already present, so two records with
                        // the same id in one reply would stop the load at that point.
                        m_Quest.Add(tableid, new Quest(id, progress, finish, daily));
                    }
                }
            }

            // The hint update and the onLoaded call run even when the reply had no records.
            Singleton<CUIManager>.Instance.UpdateHint(UpdateHintType.eQuest);
            if (onLoaded != null)
                onLoaded();
        }));
    }

    /// <summary>
    /// Gives the player's current value for one condition type and param; Refresh compares it
    /// against target progress and IsQuestAppear compares it against appear values. Every case that
    /// breaks instead of returning, and every type with no case, gives 0. Those types only move
    /// forward through AddRecord.
    /// </summary>
    public int ConditionValue(int type, int param = 0)
    {
        if (type >= 48) { return 0; }

        int num = 0;
        switch ((QuestType)type)
        {
            case QuestType.QuestFinished:
                if (m_Quest.ContainsKey(param))
                    return m_Quest[param].m_iFinishTime;
                break;
            case QuestType.QuestOver:
                break;
            case QuestType.PlayerLevel:
                return Singleton<MainPlayer>.Instance.Level;
            case QuestType.ChargeMoney:
                // Only param 0 reads the charged total; param 1 and every other param give 0.
                if (param == 0)
                    return Singleton<MainPlayer>.Instance.ChargeMoney;
                else if (param == 1)
                    return 0;
                break;
            case QuestType.PlayedDays:
                break;
            case QuestType.VIPLevel:
                return Singleton<MainPlayer>.Instance.VIP;
            case QuestType.UseSystem:
                break;
            case QuestType.StageRecord:
                return Singleton<MainPlayer>.Instance.GetStageRecordData(param, "Clear");
            case QuestType.StageTypeRecord:
                {
                    // The param's decimal digits are read as two-character stage-type codes and
                    // their clear counts are added together. For example, 1213 sums the types "12"
                    // and "13". With 12134, the odd last digit "4" is skipped by the length check.
                    var strs = param.ToString();
                    num = 0;
                    for (var i = 0; i < strs.Length; i += 2)
                    {
                        if (i + 2 > strs.Length) { break; }

                        num += Singleton<MainPlayer>.Instance.GetStageClearCountByType(strs.Substring(i, 2));
                    }
                    return num;
                }
            case QuestType.FullStarStageCount:

                // Only params 1 and 2 give a count, each using a different rank key on story
                // stages. Any other param breaks out and gives 0.
                if (param == 1)
                    return Singleton<MainPlayer>.Instance.GetStageRankCountByType((int)Game.BattleType.Story, "10");
                else if (param == 2)
                    return Singleton<MainPlayer>.Instance.GetStageRankCountByType((int)Game.BattleType.Story, "11");
                break;
            case QuestType.DamageRecord:
                break;
            case QuestType.CharacterMainAttrCount:
                // Param 0 counts all active heroes. Any other param counts the active heroes whose
                // main attribute enum value equals the param.
                if (param == 0)
                {
                    return Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists().Count;
                }
                else
                {
                    num = 0;
                    foreach (var item in Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists())
                    {
                        if ((int)item.m_HeroData.m_eMainAttr == param)
                        {
                            num++;
                        }
                    }
                    return num;
                }
            case QuestType.CharacterRankCount:
                {
                    num = 0;
                    // Unlike the main attribute case, this counts every hero in GetHeroLists, not
                    // only the active ones, whose rank is at least the param.
                    foreach (var item in Singleton<MainPlayer>.Instance.Heros.GetHeroLists())
                    {
                        if (item.m_iRank >= param)
                        {
                            num++;
                        }
                    }
                }
                return num;
            case QuestType.Stage:
                break;
            case QuestType.StageType:
                break;
            case QuestType.CharacterLevel:
                {
                    // An unknown hero id breaks out and gives 0.
                    var hero = Singleton<MainPlayer>.Instance.GetHeroByID(param);
                    if (hero != null) return hero.m_iLevel;
                }
                break;
            case QuestType.HadHero:
                {
                    if (Singleton<MainPlayer>.Instance.Heros.GetHero(param) == null)
                        return 0;
                    else
                        return 1;
                }
            case QuestType.GetItem:
                return Singleton<MainPlayer>.Instance.GetItemAmountByID(param);
            case QuestType.ArenaBestRank:
                return Singleton<MainPlayer>.Instance.PVPHighestRank;
            case QuestType.ExpeditionLevel:
                return Singleton<MainPlayer>.Instance.ExpeditionRecord;
            case QuestType.UseItem:
                return Singleton<MainPlayer>.Instance.GetItemAmountByID(param);
            case QuestType.resetElite:
                return 0;
            case QuestType.TeamPowerLevel:
                return Singleton<MainPlayer>.Instance.teamPowerLevel;
            case QuestType.getRelicDust:
                return 0;
            case QuestType.relicLevel:
           
                 // A param below 9 is a key into the relic record and gives that relic's level, or
                 // 0 if there is no such relic. A param of exactly 9 gives miniLevel, and anything
                 // above gives 0. relicStar below follows the same split.
                 if (param < 9)
                 {
                      if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(param))
                     {
                        return Singleton<MainPlayer>.Instance.relicRecord.record[param].level;
                    }
                 }
                else if (param == 9)
                {
                     return Singleton<MainPlayer>.Instance.relicRecord.miniLevel;
                }
                return 0;
            case QuestType.relicStar:
                if (param < 9)
                {
                    if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(param))
                    {
                        return Singleton<MainPlayer>.Instance.relicRecord.record[param].star;
                    }
                }
                 else if (param == 9)
                {
                   return Singleton<MainPlayer>.Instance.relicRecord.miniStar;
                }
                return 0;
            case QuestType.relicRank:
                  // A param below 9 gives the Item_Rank of that relic's item. Params 9 to 14 count
                  // the relics whose Item_Rank is at least param-8; for example, param 12 counts
                  // relics of rank 4 or more. Params of 15 and above give 0.
                  if (param < 9)
                   {
                    if (Singleton<MainPlayer>.Instance.relicRecord.record.ContainsKey(param))
                    {
                        int itemID = Singleton<MainPlayer>.Instance.relicRecord.record[param].itemID;
                        return  CommonData.Instance.mItemTable.GetValue<int>(itemID, "Item_Rank", 0);
                      }
                 }
                else if (param < 15)
                 {
                      int number = 0;
                      foreach (var relic in Singleton<MainPlayer>.Instance.relicRecord.record.Values) {
                   if (CommonData.Instance.mItemTable.GetValue<int>(relic.itemID, "Item_Rank", 0) >= param-8)
                   {
                    number++;
                }
                  }
                    return number;  
                  }
                return 0;
            case QuestType.mineWar:
                return 0;
            case QuestType.formationPvP:
                return 0;
            case QuestType.endlessDungeon:
                // Only param 2 reads endlessLevel; every other param gives 0.
                if (param == 2)return Singleton<MainPlayer>.Instance.endlessLevel;
                return 0;
            case QuestType.rune:
                return 0;
            default:
                break;
        }

        return 0;
    }

    /// <summary>
    /// A quest appears only when every appear condition's current value reaches its required value.
    /// An empty condition list therefore always appears.
    /// </summary>
    private bool IsQuestAppear(Quest q)
    {
        foreach (var item in q.m_QuestData.m_Appear)
        {
            if (ConditionValue(item.m_iType, item.m_iParam) < item.m_iValue)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Fills in quests from the table and brings open quests' progress up to the player's current
    /// values. Progress slots are appended by target index, which AddRecord, CheckHeroPower,
    /// CheckexpeditionLevel and UseItemRecord rely on when they index m_Progress[i].
    /// </summary>
    public void Refresh()
    {
        // Adding to m_Quest here is allowed because the loop walks the table's id list, not the
        // dictionary. Quests already held, including ones loaded from the server, are not touched.
        foreach (var hid in CommonData.Instance.mQuestTable.GetIDList())
        {
            var hidTemp = hid;
            if (!m_Quest.ContainsKey(hidTemp))
            {
                var q = new Quest(hidTemp, new List<int>(), 0, 0);
                if (IsQuestAppear(q))
                    m_Quest.Add(hidTemp, q);
            }
        }

        // This loop changes only the Quest objects and not the dictionary, so enumerating Values
        // is safe. Closed quests are skipped, which leaves their slots at -1.
        foreach (var item in m_Quest.Values)
        {
            if (item.IsQuestClose()) { continue; }

            for (int i = 0; i < item.m_QuestData.m_Target.Count; i++)
            {
                int cur = ConditionValue(item.m_QuestData.m_Target[i].m_iType, item.m_QuestData.m_Target[i].m_iParam);
                // For Stage targets the smallest non-zero value is kept. For example, stored 5 and
                // current 3 gives 3, stored 0 and current 7 gives 7, and a current value of 0
                // never overwrites.
                if (item.m_QuestData.m_Target[i].m_iType == (int)QuestType.Stage)
                {
                    if (i >= item.m_Progress.Count)
                        item.m_Progress.Add(cur);
                    else
                    {
                        if (cur != 0 && (item.m_Progress[i] > cur || item.m_Progress[i] == 0))
                            item.m_Progress[i] = cur;
                    }
                }
                else
                {
                    // For all other targets progress only rises. A missing slot is appended with
                    // the current value, so the count of slots grows to match the count of
                    // targets.
                    if (i >= item.m_Progress.Count)
                        item.m_Progress.Add(cur);
                    else
                    {
                        if (item.m_Progress[i] < cur)
                            item.m_Progress[i] = cur;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies one game event of the given type to every open quest's targets of that type. How
    /// value and param are used depends on the type, as each branch below shows. The quest hint is
    /// updated at the end even when nothing matched.
    /// </summary>
    public void AddRecord(int type, int param = 0, int value = 1)
    {
        foreach (var item in m_Quest.Values)
        {
            if (item.IsQuestClose()) { continue; }

            for (int i = 0; i < item.m_QuestData.m_Target.Count; i++)
            {
                var condition = item.m_QuestData.m_Target[i];

                if (condition.m_iType == type)
                {
                    if (condition.m_iType == (int)QuestType.StageTypeRecord)
                    {
                        var strs = condition.m_iParam.ToString();
                        // The target's param is split into two-digit stage-type codes, as in
                        // ConditionValue, and value is added once for each code equal to the event
                        // param. For example, target param 1213 with event param 13 adds value
                        // once.
                        for (int j = 0; j < strs.Length; j += 2)//判断是否是对应关卡类型之一
                        {
                            if (j + 2 > strs.Length) { break; }
                            if (int.Parse(strs.Substring(j, 2)) == param)
                            {
                                item.m_Progress[i] += value;
                            }
                        }
                    }
                    else if (condition.m_iType == (int)QuestType.CharacterRankCount)
                    {
                        var count = 0;
                        foreach (var hero in Singleton<MainPlayer>.Instance.Heros.GetHeroLists())
                        {
                            // Heroes are counted by rank at least the param, as ConditionValue
                            // counts them, and progress is only raised.
                            if (hero.m_iRank >= condition.m_iParam)
                                count += 1;
                        }
                        if (item.m_Progress[i] < count)
                            item.m_Progress[i] = count;
                    }
                    else if (condition.m_iType == (int)QuestType.TeamPower)
                    {
                        // Target param 0 takes the highest Power among active heroes. Any other
                        // param takes the Power of the active hero with that hero id. Either way,
                        // progress is only raised.
                        if (condition.m_iParam == 0)
                        {
                            foreach (var hero in Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists())
                            {
                                if (hero.Power > item.m_Progress[i])
                                {
                                    item.m_Progress[i] = hero.Power;
                                }
                            }
                        }
                        else
                        {
                            foreach (var hero in Singleton<MainPlayer>.Instance.Heros.GetActiveHeroLists())
                            {
                                if (condition.m_iParam == hero.m_iHeroID)
                                {
                                    if (hero.Power > item.m_Progress[i])
                                        item.m_Progress[i] = hero.Power;
                                    break;
                                }
                            }
                        }
                    }
                    else if (condition.m_iType == (int)QuestType.Pack)
                    {

                        // For Pack, the event value itself is the measure, and progress keeps the
                        // largest value seen.
                        if (value > item.m_Progress[i])
                            item.m_Progress[i] = value;
                    }
                    else if (condition.m_iType == (int)QuestType.ExpeditionLevel)
                    {
                        // ExpeditionLevel and ARAMStoryRecord overwrite progress with the player's
                        // current figure, so progress can fall as well as rise.
                        item.m_Progress[i] = Singleton<MainPlayer>.Instance.ExpeditionRecord;

                    }
                    else if (condition.m_iType == (int)QuestType.ARAMStoryRecord)
                    {
                        item.m_Progress[i] = Singleton<MainPlayer>.Instance.GetStagePassCountByType(Game.BattleType.ARAMStory);

                    }
                    else if (condition.m_iType == (int)QuestType.relicLevel)
                    {
                        // Passes the event value to CheckexpeditionLevel, which raises only the
                        // first relicLevel slot of this quest that is below the value.
                        CheckexpeditionLevel(item, value);

                    }
                    else if (condition.m_iParam == param)
                    {
                        // For any other type, value is added only when the target param matches
                        // the event param exactly, so a target with param 0 counts only events
                        // sent with param 0.
                        item.m_Progress[i] += value;
                    }
                }
            }
        }

        Singleton<CUIManager>.Instance.UpdateHint(UpdateHintType.eQuest);
    }

    /// <summary>
    /// Counts one more total and daily finish, then sets each progress slot to -1. If the id is
    /// unknown, only the hint is refreshed.
    /// </summary>
    public void CloseQuest(int id)
    {
        if (m_Quest.ContainsKey(id))
        {
            m_Quest[id].m_iFinishTime++;
            m_Quest[id].m_iDailyFinishTime++;
            for (int i = 0; i < m_Quest[id].m_Progress.Count; i++)
            {
                if (i < m_Quest[id].m_QuestData.m_Target.Count)
                {
                    var condition = m_Quest[id].m_QuestData.m_Target[i];
                    // ItemChange targets take their required item amount from the player on close,
                    // and only when the player holds at least that amount. Slots beyond the target
                    // count are still set to -1.
                    if (condition.m_iType == (int)QuestType.ItemChange)
                        if (Singleton<MainPlayer>.Instance.GetItemAmountByID(condition.m_iParam) >= condition.m_iValue)
                            Singleton<MainPlayer>.Instance.DeleteItem(condition.m_iParam, condition.m_iValue, true);
                }
                m_Quest[id].m_Progress[i] = -1;
            }
        }

        Singleton<CUIManager>.Instance.UpdateHint(UpdateHintType.eQuest);
    }

    //不需扣道具
    public void CloseSkinQuest(int id)
    {
        // Same counter and -1 marking as CloseQuest, without the ItemChange item removal.
        if (m_Quest.ContainsKey(id))
        {
            m_Quest[id].m_iFinishTime++;
            m_Quest[id].m_iDailyFinishTime++;
            for (int i = 0; i < m_Quest[id].m_Progress.Count; i++)
            {
                m_Quest[id].m_Progress[i] = -1;
            }
        }

        Singleton<CUIManager>.Instance.UpdateHint(UpdateHintType.eQuest);
    }

    /// <summary>
    /// Keys are gathered first because removing from a dictionary while enumerating it throws.
    /// Removed daily quests come back with empty progress on the next Refresh, if their appear
    /// conditions are still met.
    /// </summary>
    public void DailyReset()
    {
        var removeList = new List<int>();
        foreach (var item in m_Quest)
        {
            if (item.Value.m_QuestData.m_iResetType == (int)eDailyResetType.Daily)
                removeList.Add(item.Key);
        }
        foreach (var item in removeList)
        {
            m_Quest.Remove(item);
        }
    }

    /// <summary>
    /// Walks the quest list held by the MainPlayer singleton instead of m_Quest directly. It sets
    /// progress to cpower on a TeamPower target with param 0 whose required value is below cpower.
    /// </summary>
    public void CheckHeroPower(int cpower = 0)
    {
        foreach (var item in Singleton<MainPlayer>.Instance.questrecord.GetQuestLists())
        {
            if (item.IsQuestClose()) { continue; }

            for (int i = 0; i < item.m_QuestData.m_Target.Count; i++)
            {
                var condition = item.m_QuestData.m_Target[i];

                // The method returns after the first match, so at most one slot, in one quest,
                // changes per call.
                if (condition.m_iType == (int)QuestType.TeamPower && condition.m_iParam == 0 && condition.m_iValue < cpower)
                {
                    item.m_Progress[i] = cpower;
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Raises the first relicLevel slot of q that is below level and then returns. A closed quest,
    /// or a quest with no such slot, is left unchanged.
    /// </summary>
    public void CheckexpeditionLevel(Quest q, int level = 0)
    {
         if (q.IsQuestClose()) { return; }

            for (int i = 0; i < q.m_QuestData.m_Target.Count; i++)
            {
                var condition = q.m_QuestData.m_Target[i];
                if (condition.m_iType == (int)QuestType.relicLevel && q.m_Progress[i] < level)
                {
                    q.m_Progress[i] = level;
                    return;
                }
            }
    }

    /// <summary>
    /// Adds amount to the first UseItem target found among open quests and then returns, so only
    /// one quest's slot grows per call.
    /// </summary>
    public void UseItemRecord(int amount = 0)
    {
        foreach (var item in Singleton<MainPlayer>.Instance.questrecord.GetQuestLists())
        {
            if (item.IsQuestClose()) { continue; }

            for (int i = 0; i < item.m_QuestData.m_Target.Count; i++)
            {
                var condition = item.m_QuestData.m_Target[i];

                if (condition.m_iType == (int)QuestType.UseItem)
                {
                    item.m_Progress[i] += amount;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Maps a quest's guide to a window and opens it with guideValue, with HideUI passed along.
    /// Only GoldHand and BuyStamina also pass the Refresh callback as the window action.
    /// </summary>
    public void gotoGuide(QuestData.Guide type, int guideValue, Action HideUI, Action Refresh)
    {
        UIWindowType windowType = UIWindowType.None;
        Action action = null;
        switch (type)
        {
            case QuestData.Guide.Gacha:
                windowType = UIWindowType.Gacha;
                break;
            case QuestData.Guide.GoldHand:
                windowType = UIWindowType.GoldHand;
                action = Refresh;
                break;
            case QuestData.Guide.Stage:
                windowType = UIWindowType.Battle;
                break;
            case QuestData.Guide.Arena:
                windowType = UIWindowType.PVP;
                break;
            case QuestData.Guide.Hero:
                windowType = UIWindowType.Hero;
                break;
            case QuestData.Guide.Enchance:
                windowType = UIWindowType.Enchance;
                break;
            case QuestData.Guide.BuyStamina:
                windowType = UIWindowType.BuyStamina;
                action = Refresh;
                break;
            case QuestData.Guide.EliteStage:
                windowType = UIWindowType.Battle_Elite;
                break;
            case QuestData.Guide.Cave:
                windowType = UIWindowType.Cave;
                break;
            case QuestData.Guide.Trial:

                // Trial sets no window, so it opens UIWindowType.None.
                break;
            case QuestData.Guide.Expedition:
                windowType = UIWindowType.Expedition;
                break;
            case QuestData.Guide.Guild:
                windowType = UIWindowType.Guild;
                break;
            case QuestData.Guide.ARAMStory:
                windowType = UIWindowType.Aram;
                break;
            case QuestData.Guide.Charge:
                windowType = UIWindowType.Store;
                break;
            case QuestData.Guide.Endless:
                windowType = UIWindowType.Endless;
                break;
            case QuestData.Guide.ActivityQuest:
                windowType = UIWindowType.ActivityQuest;
                break;
            case QuestData.Guide.Gift:
                windowType = UIWindowType.Gift;
                break;
            case QuestData.Guide.BlackShop:
                windowType = UIWindowType.Shop_Black;
                break;
            default:
                // Any guide without its own case is cast straight to a window type, so the two
                // enums' numeric values must line up for these guides.
                windowType = (UIWindowType)type;
                break;
        }

        Singleton<CUIManager>.Instance.ShowWindowByType(windowType, HideUI, guideValue, false, ShowWindowParam.eNone, action);
    }
}
