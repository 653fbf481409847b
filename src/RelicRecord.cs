/*
 * Keeps the client's copy of the player's relics, changes them through server requests under
 * relic/, and works out their combat power and stat totals from the relic config tables. Each
 * request method sends its arguments as JSON. On a reply with errorcode above 0 it shows the
 * server message. Otherwise it updates record, the inventory or Dust, refreshes the UI and then
 * runs the callback. Resonance applies only when record holds 8 or more relics: the level and star
 * of the first relic after SortList orders them are checked against ResLV thresholds from
 * mRelicResonanceAttr. The resonance getters read threshold lists that only LoadRelic builds, so
 * LoadRelic has to run before them.
 */
using System;
using System.Collections.Generic;
using Algorithms;

public class RelicRecord
{

 /// <summary>
 /// Relics keyed by relic id. LoadRelic keys each one by the id the server sends, while ChangeRelic
 /// and EquipAllRelic key by the id argument. Its count reaching 8 is what turns resonance on
 /// everywhere in this class.
 /// </summary>
 public Dictionary<int, Relic> record = new Dictionary<int, Relic>();
 /// <summary>
 /// ResLV thresholds of the level-resonance rows, stored in reverse table order because each one is
 /// inserted at the front. Only LoadRelic rebuilds this list.
 /// </summary>
 public List<int> LevelResonancLv = new List<int>();
 /// <summary>
 /// Star counterpart of LevelResonancLv, with the same reverse table order, also rebuilt only by
 /// LoadRelic.
 /// </summary>
 public List<int> StarResonancLV = new List<int>();
 /// <summary>
 /// Level of the first relic after SortList orders a copy of record by level. It is only updated
 /// while record holds 8 or more relics, so until then it keeps its previous value (0 at start).
 /// </summary>
 public int miniLevel;
 public int miniStar;
 /// <summary>
 /// Level-resonance threshold reached, stored as a ResLV value and not as a row index; 0 means
 /// none. LoadRelic, setMiniLevel and getResonanceAttr all write it.
 /// </summary>
 public int LevelResonanc;
 public int StarResonanc;

 /// <summary>
 /// Replaces record with the server's relic list, then rebuilds both threshold lists and fills in
 /// any resonance value that is still 0. fn runs only when the request succeeds.
 /// </summary>
 public void LoadRelic(System.Action fn)
 {
  // Cleared before the request goes out, so record stays empty until the reply arrives.
  record.Clear();
  CUIWebService.RequestWithConnectUI("relic/loadRelic", string.Empty, true, Localization.Get("LS2006"), true,
         (result) =>
         {
          Dictionary<string, object> jsonValue = result.jsonValue.GetMap();
          Dictionary<string, object> jsonRecord = jsonValue["record"] as Dictionary<string, object>;
          // One entry per relic. A repeated relic id would make Dictionary.Add throw
          // ArgumentException.
          foreach (KeyValuePair<string, object> p in jsonRecord)
          {
           Relic relic = new Relic();
           relic.Load(p.Value as Dictionary<string, object>);
           record.Add(relic.id, relic);
          }
          if (record.Count >= 8)
          {
           // These run before the threshold lists are rebuilt below, so the getNext*Resonanc calls
           // inside them see the lists from any earlier load, or empty lists on the first load.
           setMiniLevel();
           setMiniStar();
          }

          // The setting holds the resonance group id as text; int.Parse throws FormatException if
          // it is not numeric.
          int id = int.Parse(CommonData.Instance.GetSetting("RelicLvResonance"));
          int tmplevel;
          LevelResonancLv.Clear();
          for (int r = 0, cnt = CommonData.Instance.mRelicResonanceAttr.GetIDCount(id); r < cnt; r++)
          {
           tmplevel = CommonData.Instance.mRelicResonanceAttr.GetValue<int>(id, r, "ResLV");
           // Takes the first row, in table order, whose ResLV is at most miniLevel, and does so
           // only while LevelResonanc is still 0.
           if (LevelResonanc == 0 && miniLevel >= tmplevel)
           {
            LevelResonanc = tmplevel;
           }
           // Inserting at index 0 reverses the order. For example, table rows 30,20,10 produce the
           // list [10,20,30].
           LevelResonancLv.Insert(0, tmplevel);
          }

          id = int.Parse(CommonData.Instance.GetSetting("RelicStarResonance"));
          int tmpstar;
          StarResonancLV.Clear();
          for (int r = 0, cnt = CommonData.Instance.mRelicResonanceAttr.GetIDCount(id); r < cnt; r++)
          {
           tmpstar = CommonData.Instance.mRelicResonanceAttr.GetValue<int>(id, r, "ResLV");
           if (StarResonanc == 0 && miniStar >= tmpstar)
           {
            StarResonanc = tmpstar;
           }
           StarResonancLV.Insert(0, tmpstar);
          }
          if(fn != null)
           fn();
         },
         null);
 }
 /// <summary>
 /// Asks the server to raise a relic's level count times. On success it copies back the new level,
 /// the break flag and the coin balance, then lets level resonance advance.
 /// </summary>
 public void UpgradeRelicLevel(int id, int count, System.Action fn)
 {
  int prevPower = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
  Dictionary<string, object> param = new Dictionary<string, object>();
  param.Add("RelicID", id);
  param.Add("Count", count);
  CUIWebService.RequestWithConnectUI("relic/upgradeRelicLevel", MiniJSON.Json.Serialize(param), true, true,
          (result) =>
          {
           // When errorcode is above 0, only the message is shown and fn is not called.
           if (result.jsonValue.Get<int>("errorcode") > 0)
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
           else
           {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            if (map.ContainsKey("level"))
            {

             if (record.ContainsKey(id))
             {
              record[id].level = Convert.ToInt32(map["level"]);
              Singleton<MainPlayer>.Instance.Dust = Convert.ToUInt32(map["coin"]);
              // The server reports needBreak. levelBreak stores its negation.
              record[id].levelBreak = !Convert.ToBoolean(map["needBreak"]);
              // Must follow the level update, so the new level can move LevelResonanc up by one
              // step.
              setMiniLevel();

              int p = Singleton<MainPlayer>.Instance.GetHeroByID(10101).GetOtherAddPower();
              // Quest progress is credited with the icount value from the reply.
              Singleton<MainPlayer>.Instance.QuestAddRecord(QuestData.CEvent.Relics_levelup, 10, Convert.ToInt32(map["icount"]));
              Singleton<MainPlayer>.Instance.fnUpdateUI();

             }
            }

            if (fn != null)
             fn();
           }
          },
          null);
 }

 /// <summary>
 /// Star counterpart of UpgradeRelicLevel. The server returns the new star in the same "level" key,
 /// and the reply updates starBreak and Dust.
 /// </summary>
 public void UpgradeRelicStar(int id, int count, System.Action fn)
 {
  Dictionary<string, object> param = new Dictionary<string, object>();
  param.Add("RelicID", id);
  param.Add("Count", count);
  CUIWebService.RequestWithConnectUI("relic/upgradeRelicStar", MiniJSON.Json.Serialize(param), true, true,
          (result) =>
          {
           if (result.jsonValue.Get<int>("errorcode") > 0)
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
           else
           {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            if (map.ContainsKey("level"))
            {

             if (record.ContainsKey(id))
             {
              // The new star value arrives under the "level" key.
              record[id].star = Convert.ToInt32(map["level"]);
              record[id].starBreak = !Convert.ToBoolean(map["needBreak"]);
              Singleton<MainPlayer>.Instance.Dust = Convert.ToUInt32(map["coin"]);

              Singleton<MainPlayer>.Instance.QuestAddRecord(QuestData.CEvent.Relics_starup, 10, Convert.ToInt32(map["icount"]));
              setMiniStar();
              Singleton<MainPlayer>.Instance.fnUpdateUI();

             }
            }

            if (fn != null)
             fn();
            }
          },
          null);
 }

 /// <summary>
 /// Rank-up replaces the relic's item with the server's newItem and removes the materials the old
 /// item needed from the local inventory.
 /// </summary>
 public void UpgradeRelicRank(int id, System.Action fn)
 {
  Dictionary<string, object> param = new Dictionary<string, object>();
  param.Add("RelicID", id);
  CUIWebService.RequestWithConnectUI("relic/upgradeRelicRank", MiniJSON.Json.Serialize(param), true, true,
          (result) =>
          {
           if (result.jsonValue.Get<int>("errorcode") > 0)
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
           else
           {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            if (record.ContainsKey(id))
            {
             List<Item> mats = Singleton<MainPlayer>.Instance.relicRecord.getRankUPMat(id);
             foreach (Item item in mats)
              Singleton<MainPlayer>.Instance.DeleteItem(item.tableID, item.Amount);
             Singleton<MainPlayer>.Instance.fnUpdateUI();
             record[id].itemID = Convert.ToInt32(map["newItem"]);
            }

            // The hint refresh and fn run on every success, even when id is not in record.
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eLegion);
            if (fn != null)
             fn();
           }
          },
          null);
 }

 /// <summary>
 /// Puts itemid into relic slot id, creating the Relic if the slot is new. It then recomputes both
 /// resonance minimums, because the set or its size may have changed.
 /// </summary>
 public void ChangeRelic(int id, int itemid, System.Action fn)
 {
  Dictionary<string, object> param = new Dictionary<string, object>();
  param.Add("RelicID", id);
  param.Add("ItemID", itemid);
  CUIWebService.RequestWithConnectUI("relic/changeRelic", MiniJSON.Json.Serialize(param), true, true,
          (result) =>
          {
           if (result.jsonValue.Get<int>("errorcode") > 0)
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
           else
           {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            if (record.ContainsKey(id))
            {
             record[id].itemID = itemid;

            }
            else
            {
             Relic tmp = new Relic();
             tmp.Init(id, itemid);
             record.Add(id, tmp);
            }
            // Called after the record change, so a change that brings the count to 8 sets
            // miniLevel and miniStar here.
            setMiniLevel();
            setMiniStar();
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eLegion);
            Singleton<MainPlayer>.Instance.fnUpdateUI();
            if (fn != null)
             fn();
           }
          },
          null);
 }

 /// <summary>
 /// Marks a level break as done on the relic and raises its levelBreakLv by one. First it removes
 /// the break materials from the local inventory.
 /// </summary>
 public void RelicLevelBreak(int id, Action fn)
 {
  Dictionary<string, object> param = new Dictionary<string, object>();
  param.Add("RelicID", id);
  CUIWebService.RequestWithConnectUI("relic/relicLvBreak", MiniJSON.Json.Serialize(param), true, true,
          (result) =>
          {
           if (result.jsonValue.Get<int>("errorcode") > 0)
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
           else
           {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            if (record.ContainsKey(id))
            {
             // A mid of 0 means this break has no material list, so nothing is deducted.
             if (record[id].getLevelBreakMid() != 0)
             {
              List<Item> mark = getBreakMatList(record[id].getLevelBreakMid());
              foreach (Item m in mark)
               Singleton<MainPlayer>.Instance.DeleteItem(m.ID, m.Amount);
             }
             record[id].levelBreak = true;
             // The increment comes after the materials are deducted.
             record[id].levelBreakLv += 1;
            }
            Singleton<MainPlayer>.Instance.fnUpdateUI();
            if (fn != null)
             fn();
           }
          },
          null);
 }

 /// <summary>
 /// Star counterpart of RelicLevelBreak, using getStarBreakMid, starBreakLv and starBreak.
 /// </summary>
 public void RelicStarBreak(int id, System.Action fn)
 {
  Dictionary<string, object> param = new Dictionary<string, object>();
  param.Add("RelicID", id);
  CUIWebService.RequestWithConnectUI("relic/relicStarBreak", MiniJSON.Json.Serialize(param), true, true,
          (result) =>
          {
           if (result.jsonValue.Get<int>("errorcode") > 0)
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
           else
           {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            if (record.ContainsKey(id))
            {
             if (record[id].getStarBreakMid() != 0)
             {
              List<Item> mark = getBreakMatList(record[id].getStarBreakMid());
              foreach (Item m in mark)
               Singleton<MainPlayer>.Instance.DeleteItem(m.ID, m.Amount);
             }
             record[id].starBreakLv += 1;
             record[id].starBreak = true;
            }
            Singleton<MainPlayer>.Instance.fnUpdateUI();
            if (fn != null)
             fn();
           }
          },
          null);
 }

 /// <summary>
 /// Dismantles one relic item for dust and shows the amount gained in a result window. fn is called
 /// only when that window closes, so it never runs if the reply has no "dust" key or the window
 /// fails to open.
 /// </summary>
 public void BreakRelic(int itemid, Action fn)
 {
  Dictionary<string, object> param = new Dictionary<string, object>();
  param.Add("ItemID", itemid);
  CUIWebService.RequestWithConnectUI("relic/breakRelic", MiniJSON.Json.Serialize(param), true, true,
          (result) =>
          {
           if (result.jsonValue.Get<int>("errorcode") > 0)
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
           else
           {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            if (map.ContainsKey("dust"))
            {
             int sum = Convert.ToInt32(map["dust"]) - (int)Singleton<MainPlayer>.Instance.Dust;
             var go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicBreakResult", ShowWindowParam.eMask);
             if (go != null)
             {
              var control = go.GetComponent<UIRelicBreakResult>();
              control.init(sum);
              // fn is deferred until the result window closes instead of being called right away.
              control.onClose.Add(() =>
              {
               if (fn != null)
                fn();
              });
             }
             Singleton<MainPlayer>.Instance.Dust = Convert.ToUInt32(map["dust"]);
            }
            Singleton<MainPlayer>.Instance.fnUpdateUI();
           }
          },
          null);
 }

 /// <summary>
 /// Dismantles every relic whose rank is listed in types. Locally it deletes the whole held amount
 /// of each matching item in Items, then shows the dust gained as BreakRelic does.
 /// </summary>
 public void BreakAllRelic(List<int> types, List<Item> Items, Action fn)
 {
  Dictionary<string, object> param = new Dictionary<string, object>();
  // Only the rank list goes to the server. Items is used only for the local inventory update.
  param.Add("Types", types);
  CUIWebService.RequestWithConnectUI("relic/breakAllRelic", MiniJSON.Json.Serialize(param), true, true,
          (result) =>
          {
           if (result.jsonValue.Get<int>("errorcode") > 0)
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
           else
           {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            if (map.ContainsKey("dust"))
            {
             string tmp = string.Empty;
             for (int i = 0, cnt = Items.Count; i < cnt; i++)
             {
              // tmp holds the previous entry's ID, so a run of adjacent entries with the same ID
              // is handled once.
              if (tmp != Items[i].ID)
              {
               tmp = Items[i].ID;
               if (types.Contains(Items[i].iRank))
               {
                // The full amount held is deleted, not the amount in the Items entry.
                int amount = Singleton<MainPlayer>.Instance.GetItemAmountByID(tmp);
                Singleton<MainPlayer>.Instance.DeleteItem(tmp, amount);
               }
              }
             }
             // Same before-and-after difference as in BreakRelic, so it has to come before the
             // Dust assignment.
             int sum = Convert.ToInt32(map["dust"]) - (int)Singleton<MainPlayer>.Instance.Dust;
             var go = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Relic/UIRelicBreakResult", ShowWindowParam.eMask);
             if (go != null)
             {
              var control = go.GetComponent<UIRelicBreakResult>();
              control.init(sum);
              control.onClose.Add(() =>
              {
               if (fn != null)
                fn();
              });
             }
             Singleton<MainPlayer>.Instance.Dust = Convert.ToUInt32(map["dust"]);
            }
            Singleton<MainPlayer>.Instance.fnUpdateUI();
           }
          },
          null);
 }

 /// <summary>
 /// Equips several relics at once. Equips maps relic id to item id; each slot is set or created,
 /// and one of each equipped item is removed from the inventory.
 /// </summary>
 public void EquipAllRelic(Dictionary<int, int> Equips, Action fn)
 {
  Dictionary<string, object> param = new Dictionary<string, object>();
  param.Add("equips", Equips);
  CUIWebService.RequestWithConnectUI("relic/equipAllRelic", MiniJSON.Json.Serialize(param), true, true,
          (result) =>
          {
           if (result.jsonValue.Get<int>("errorcode") > 0)
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
           else
           {
            Dictionary<string, object> map = result.jsonValue.GetMap();
            foreach (KeyValuePair<int, int> kv in Equips)
            {
             if (record.ContainsKey(kv.Key))
             {
              record[kv.Key].itemID = kv.Value;
             }
             else
             {
              Relic tmp = new Relic();
              tmp.Init(kv.Key, kv.Value);
              record.Add(kv.Key, tmp);
             }
             Singleton<MainPlayer>.Instance.DeleteItem(kv.Value, 1);
            }
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eLegion);
            if (fn != null)
             fn();
           }
          },
          null);
 }

 /// <summary>
 /// Total power of this record: the sum of getPower for each relic, plus resonance power when there
 /// are 8 or more relics.
 /// </summary>
 public int getAllPower(HeroData.EMainAttr Mainattr)
 {
  int total = 0;
  foreach (Relic relic in record.Values)
  {
   total += getPower(relic, Mainattr);
  }
  if (record.Count >= 8)
  {
   // The copy is sorted by getResonancPower, which leaves the dictionary's values untouched.
   List<Relic> tmp = new List<Relic>(record.Values);
   total += getResonancPower(tmp);
  }
  return total;
 }

 /// <summary>
 /// Same as the overload above, but for a relic set passed in (Erecord) instead of this record.
 /// </summary>
 public int getAllPower(Dictionary<int, Relic> Erecord, HeroData.EMainAttr Mainattr)
 {
  int total = 0;
  foreach (Relic relic in Erecord.Values)
  {
   total += getPower(relic, Mainattr);
  }
  if (Erecord.Count >= 8)
  {
   List<Relic> tmp = new List<Relic>(Erecord.Values);
   total += getResonancPower(tmp);
  }
  return total;
 }

 /// <summary>
 /// Power of one relic: the base ADDPower, plus the level, star and both break rows, plus each rune
 /// in a non-zero slot. The sum is scaled by the relic's TransPower percentage. It returns 0 when
 /// the item has no relic row or the relic has no attribute id.
 /// </summary>
 public int getPower(Relic relic, HeroData.EMainAttr Mainattr)
 {
  int power = 0;
  int rid = getRelicTableID(relic.itemID);
  if (rid == 0)
   return power;
  int attrid = getAttrID(rid);
  if (attrid == 0)
   return power;
  int mbrid = getLevelBreakID(rid);
  int sbrid = getStarBreakID(rid);
  // TransPower is a percentage with a default of 100. For example, 150 gives a rate of 1.5.
  float rate = CommonData.Instance.mRelic.GetValue<float>(rid, "TransPower", 100) * 0.01f;
  rate += 0.000001f;//多一點點浮點數誤差
  power += CommonData.Instance.mRelic.GetValue<int>(rid, "ADDPower");

  // Level and star are 1-based, while table rows are 0-based, so level 1 reads row 0.
  power += CommonData.Instance.mRelicLvAttr.GetValue<int>(attrid, relic.level - 1, "ADDPower");
  power += CommonData.Instance.mRelicStarAttr.GetValue<int>(attrid, relic.star - 1, "ADDPower");
  power += CommonData.Instance.mRelicResonanceAttr.GetValue<int>(mbrid, relic.levelBreakLv - 1, "ADDPower");
  power += CommonData.Instance.mRelicResonanceAttr.GetValue<int>(sbrid, relic.starBreakLv - 1, "ADDPower");
  for (int i = 0, cnt = relic.Slot.Count; i < cnt; ++i)
  {
   if (relic.Slot[i] != 0)
    power += CommonData.Instance.GetChangePower(CommonData.Instance.GetItemAttr(relic.Slot[i], 0), ItemAttribute.None, HeroData.EMainAttr.None);
  }

  // The cast truncates. For example, power 1000 with TransPower 100 gives 1000 × 1.000001, which
  // truncates to 1000.
  return (int)(power * rate);
 }

 /// <summary>
 /// Resonance power for a set of relics. It adds the ADDPower of the first level-resonance row
 /// whose ResLV is at most the level minimum, plus the same for stars. The list must not be empty,
 /// because relics[0] is read, and the callers pass only sets of 8 or more.
 /// </summary>
 public int getResonancPower(List<Relic> relics)
 {
  int power = 0;
  int miniLevel = 0;
  int miniStar = 0;
  // Sorts the caller's list in place. The local miniLevel and miniStar hide the fields, which stay
  // unchanged here.
  SortList.Sort(relics, (Relic x) =>
  {
   return x.level;
  });
  miniLevel = relics[0].level;
  SortList.Sort(relics, (Relic x) =>
  {
   return x.star;
  });
  miniStar = relics[0].star;

  int lvid = int.Parse(CommonData.Instance.GetSetting("RelicLvResonance"));
  // Only the first matching row in table order counts, and the break stops the loop there.
  for (int i = 0, cnt = CommonData.Instance.mRelicResonanceAttr.GetIDCount(lvid); i < cnt; ++i)
  {
   if (miniLevel >= CommonData.Instance.mRelicResonanceAttr.GetValue<int>(lvid, i, "ResLV"))
   {
    power += CommonData.Instance.mRelicResonanceAttr.GetValue<int>(lvid, i, "ADDPower");
    break;
   }
  }
  lvid = int.Parse(CommonData.Instance.GetSetting("RelicStarResonance"));
  for (int i = 0, cnt = CommonData.Instance.mRelicResonanceAttr.GetIDCount(lvid); i < cnt; ++i)
  {
   if (miniStar >= CommonData.Instance.mRelicResonanceAttr.GetValue<int>(lvid, i, "ResLV"))
   {
    power += CommonData.Instance.mRelicResonanceAttr.GetValue<int>(lvid, i, "ADDPower");
    break;
   }
  }
  return power;
 }

 /// <summary>
 /// Adds the stats of every relic in record into Dict. With 8 or more relics it also adds resonance
 /// stats, which updates LevelResonanc and StarResonanc as a side effect.
 /// </summary>
 public void getAllAttr(ref Dictionary<ItemAttribute, int> Dict, HeroData.EMainAttr MainAttr)
 {
  foreach (Relic relic in record.Values)
  {
   getRelicAttr(ref Dict, relic, MainAttr);
  }
  if (record.Count >= 8)
  {
   List<Relic> tmp = new List<Relic>(record.Values);
   // getResonanceAttr writes this object's LevelResonanc and StarResonanc.
   getResonanceAttr(ref Dict, tmp);
  }
 }

 /// <summary>
 /// Stat totals for a relic set passed in. Resonance still writes this object's LevelResonanc and
 /// StarResonanc fields, even though the set belongs to Erecord.
 /// </summary>
 public void getAllAttr(ref Dictionary<ItemAttribute, int> Dict, HeroData.EMainAttr MainAttr, Dictionary<int, Relic> Erecord)
 {
  foreach (Relic relic in Erecord.Values)
  {
   getRelicAttr(ref Dict, relic, MainAttr);
  }
  if (Erecord.Count >= 8)
  {
   List<Relic> tmp = new List<Relic>(Erecord.Values);
   getResonanceAttr(ref Dict, tmp);
  }
 }

 /// <summary>
 /// 1-based position of LevelResonanc in LevelResonancLv, or 0 when it is not in the list (for
 /// example before any resonance or before LoadRelic).
 /// </summary>
 public int getLevelResonanc()
 {
  if (LevelResonancLv.Contains(LevelResonanc))
   return LevelResonancLv.IndexOf(LevelResonanc) + 1;
  return 0;
 }

 public int getStarResonanc()
 {
  if (StarResonancLV.Contains(StarResonanc))
   return StarResonancLV.IndexOf(StarResonanc) + 1;
  return 0;
 }

 /// <summary>
 /// Returns the list entry right after the current one, or the current value when at the end. For
 /// example, with [10,20,30] and LevelResonanc 20, getLevelResonanc gives 2, so the result is 30;
 /// with 30 it stays 30.
 /// </summary>
 public int getNextLevelResonanc()
 {
  int reslv = LevelResonanc;
  if (getLevelResonanc() < LevelResonancLv.Count)
   reslv = LevelResonancLv[getLevelResonanc()];
  return reslv;
 }

 /// <summary>
 /// Star counterpart of getNextLevelResonanc, working on StarResonancLV.
 /// </summary>
 public int getNextStarResonanc()
 {
  int reslv = StarResonanc;
  if (getStarResonanc() < StarResonancLV.Count)
   reslv = StarResonancLV[getStarResonanc()];
  return reslv;
 }

 /// <summary>
 /// Adds the stats of the matched level- and star-resonance rows into Dict and stores the reached
 /// thresholds in LevelResonanc and StarResonanc. The list is sorted in place and must not be
 /// empty.
 /// </summary>
 public void getResonanceAttr(ref Dictionary<ItemAttribute, int> Dict, List<Relic> relics)
 {
  int miniLevel = 0;
  int miniStar = 0;
  SortList.Sort(relics, (Relic x) =>
  {
   return x.level;
  });
  miniLevel = relics[0].level;
  SortList.Sort(relics, (Relic x) =>
  {
   return x.star;
  });
  miniStar = relics[0].star;

  int lvid = int.Parse(CommonData.Instance.GetSetting("RelicLvResonance"));
  // updateResonanceAttr returns the matched ResLV value, or 0 when no row matches, so
  // LevelResonanc can drop back to 0 here.
  LevelResonanc = updateResonanceAttr(ref Dict, miniLevel, lvid);

  lvid = int.Parse(CommonData.Instance.GetSetting("RelicStarResonance"));
  StarResonanc = updateResonanceAttr(ref Dict, miniStar, lvid);
 }

 /// <summary>
 /// Builds the material list for a break from every mRelicBreakMat row under mid. Each row gives a
 /// string item id (Mat) and an amount (MatCount).
 /// </summary>
 public List<Item> getBreakMatList(int mid)
 {
  List<Item> items = new List<Item>();
  for (int i = 0, cnt = CommonData.Instance.mRelicBreakMat.GetIDCount(mid); i < cnt; i++)
  {
   items.Add(new Item(CommonData.Instance.mRelicBreakMat.GetValue<string>(mid, i, "Mat")
    , CommonData.Instance.mRelicBreakMat.GetValue<int>(mid, i, "MatCount")));
  }
  return items;
 }

 /// <summary>
 /// Rank-up cost of the item now in slot id: up to four combine materials from the item table, each
 /// included only when its id is non-zero. id must be in record, or the indexer throws
 /// KeyNotFoundException.
 /// </summary>
 public List<Item> getRankUPMat(int id)
 {
  List<Item> items = new List<Item>();
  int itemid = record[id].itemID;
  int ItemM1 = CommonData.Instance.mItemTable.GetValue<int>(itemid, "Item_Combinematerial1");
  if (ItemM1 != 0)
   items.Add(new Item(ItemM1, CommonData.Instance.mItemTable.GetValue<int>(itemid, "Item_MaterialCount1")));
  int ItemM2 = CommonData.Instance.mItemTable.GetValue<int>(itemid, "Item_Combinematerial2");
  if (ItemM2 != 0)
   items.Add(new Item(ItemM2, CommonData.Instance.mItemTable.GetValue<int>(itemid, "Item_MaterialCount2")));
  int ItemM3 = CommonData.Instance.mItemTable.GetValue<int>(itemid, "Item_Combinematerial3");
  if (ItemM3 != 0)
   items.Add(new Item(ItemM3, CommonData.Instance.mItemTable.GetValue<int>(itemid, "Item_MaterialCount3")));
  int ItemM4 = CommonData.Instance.mItemTable.GetValue<int>(itemid, "Item_Combinematerial4");
  if (ItemM4 != 0)
   items.Add(new Item(ItemM4, CommonData.Instance.mItemTable.GetValue<int>(itemid, "Item_MaterialCount4")));
  // The coin price is always added, even when it is 0.
  items.Add(new Item(MainPlayer.MoneyTypetoTable(MainPlayer.EMoney.eCoin), CommonData.Instance.mItemTable.GetValue<int>(itemid, "Item_CombinePrice")));
  return items;
 }

 /// <summary>
 /// Adds one relic's stats into attr: the base row, level and star rows scaled by rate, break rows
 /// unscaled, and runes scaled by rate unless checkRune is false. It returns without changes when
 /// the item has no relic row or attribute id.
 /// </summary>
 public void getRelicAttr(ref Dictionary<ItemAttribute, int> attr, Relic relic, HeroData.EMainAttr MainAttr = HeroData.EMainAttr.None, bool checkRune = true)
 {
  int rid = getRelicTableID(relic.itemID);
  if (rid == 0)
   return;
  int attrid = getAttrID(rid);
  if (attrid == 0)
   return;
  int mbrid = getLevelBreakID(rid);
  int sbrid = getStarBreakID(rid);
  float rate = CommonData.Instance.mRelic.GetValue<float>(rid, "TransPower", 100) * 0.01f;
  // A matching main attribute doubles the rate. For example, TransPower 80 gives 0.8, and 1.6 on a
  // match.
  if (MainAttr == relic.mainAttr)
   rate *= 2.0f;
  rate += 0.000001f;//多一點點浮點數誤差
  updateRelicMainAttr(ref attr, rid, rate);
  updateOtherMainAttr(ref attr, attrid, relic.level, rate, CommonData.Instance.mRelicLvAttr);
  updateOtherMainAttr(ref attr, attrid, relic.star, rate, CommonData.Instance.mRelicStarAttr);
  updateBreakAttr(ref attr, relic.levelBreakLv, mbrid);
  updateBreakAttr(ref attr, relic.starBreakLv, sbrid);
  // Pass false to leave rune stats out.
  if (checkRune)
   updateAllRuneAttr(ref attr, relic, rate);
 }

 /// <summary>
 /// Adds the stats of every non-zero rune slot, each scaled by rate.
 /// </summary>
 public void updateAllRuneAttr(ref Dictionary<ItemAttribute, int> attr, Relic relic, float rate = 1f)
 {
  for (int i = 0, cnt = relic.Slot.Count; i < cnt; ++i)
  {
   if (relic.Slot[i] != 0)
    updateRuneAttr(ref attr, relic.Slot[i], rate);
  }
 }

 /// <summary>
 /// Builds a one-count Item for the rune and adds each of its stats, truncated after scaling.
 /// </summary>
 public void updateRuneAttr(ref Dictionary<ItemAttribute, int> attr, int itemID, float rate)
 {
  Item item = new Item(itemID, 1);
  foreach (KeyValuePair<ItemAttribute, int> kv in item.GetAttr(0, false))
  {
   int val = (int)(kv.Value * rate);
   setAttr(kv.Key, val, ref attr);
  }
 }

 /// <summary>
 /// Reads each stat column of the relic row, scales it by rate and adds it into attr. Enum values
 /// from Str to MAX that have no case are skipped. Missing columns read as 0, but setAttr still
 /// adds a key for them.
 /// </summary>
 public void updateRelicMainAttr(ref Dictionary<ItemAttribute, int> attr, int rid, float rate)
 {
  int val = 0;
  for (int i = (int)ItemAttribute.Str, connt = (int)ItemAttribute.MAX; i < connt; i++)
  {

   switch ((ItemAttribute)i)
   {
             case ItemAttribute.HP:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "HP", 0) * rate);
        setAttr(ItemAttribute.HP, val, ref attr);
       }
      break;
             case ItemAttribute.AD:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "AD", 0) * rate);
        setAttr(ItemAttribute.AD, val, ref attr);
       }
      break;
             case ItemAttribute.AR:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "AR", 0) * rate);
        setAttr(ItemAttribute.AR, val, ref attr);
       }
      break;
             // Column names differ from the enum here: AD_Penetrate reads ArP and AP_Penetrate
             // reads MP. updateOtherMainAttr, updateResonanceAttr and updateBreakAttr map them the
             // same way.
             case ItemAttribute.AD_Penetrate:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "ArP", 0) * rate);
        setAttr(ItemAttribute.AD_Penetrate, val, ref attr);
       }
      break;
             case ItemAttribute.AD_Crit_Damage:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "ADCriD", 0) * rate);
        setAttr(ItemAttribute.AD_Crit_Damage, val, ref attr);
       }
      break;
     case ItemAttribute.AP:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "AP", 0) * rate);
        setAttr(ItemAttribute.AP, val, ref attr);
       }
      break;
             case ItemAttribute.MR:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "MR", 0) * rate);
        setAttr(ItemAttribute.MR, val, ref attr);
       }
      break;
             case ItemAttribute.AP_Penetrate:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "MP", 0) * rate);
        setAttr(ItemAttribute.AP_Penetrate, val, ref attr);
       }
      break;
             case ItemAttribute.AP_Crit_Damage:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "APCriD", 0) * rate);
        setAttr(ItemAttribute.AP_Crit_Damage, val, ref attr);
       }
      break;
             case ItemAttribute.Crit:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "Cri", 0) * rate);
        setAttr(ItemAttribute.Crit, val, ref attr);
       }
      break;
             case ItemAttribute.CR:
       {
        val = (int)(CommonData.Instance.mRelic.GetValue<float>(rid, "CR", 0) * rate);
        setAttr(ItemAttribute.CR, val, ref attr);
       }
      break;
   }
  }
 }

 /// <summary>
 /// Same stat walk as updateRelicMainAttr, but it reads row mlv-1 of a keyed table (level or star)
 /// under attribute id rid and scales each value by rate.
 /// </summary>
 private void updateOtherMainAttr(ref Dictionary<ItemAttribute, int> attr, int rid, int mlv, float rate, GUtTableKey1List<int> Table)
 {
  int val = 0;
  // Converts the 1-based level or star into a 0-based row.
  int tid = mlv - 1;
  for (int i = (int)ItemAttribute.Str, connt = (int)ItemAttribute.MAX; i < connt; i++)
  {
   switch ((ItemAttribute)i)
   {
             case ItemAttribute.HP:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "HP", 0) * rate);
        setAttr(ItemAttribute.HP, val, ref attr);
       }
      break;
             case ItemAttribute.AD:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "AD", 0) * rate);
        setAttr(ItemAttribute.AD, val, ref attr);
       }
      break;
             case ItemAttribute.AR:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "AR", 0) * rate);
        setAttr(ItemAttribute.AR, val, ref attr);
       }
      break;
             case ItemAttribute.AD_Penetrate:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "ArP", 0) * rate);
        setAttr(ItemAttribute.AD_Penetrate, val, ref attr);
       }
      break;
             case ItemAttribute.AD_Crit_Damage:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "ADCriD", 0) * rate);
        setAttr(ItemAttribute.AD_Crit_Damage, val, ref attr);
       }
      break;
     case ItemAttribute.AP:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "AP", 0) * rate);
        setAttr(ItemAttribute.AP, val, ref attr);
       }
      break;
             case ItemAttribute.MR:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "MR", 0) * rate);
        setAttr(ItemAttribute.MR, val, ref attr);
       }
      break;
             case ItemAttribute.AP_Penetrate:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "MP", 0) * rate);
        setAttr(ItemAttribute.AP_Penetrate, val, ref attr);
       }
      break;
             case ItemAttribute.AP_Crit_Damage:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "APCriD", 0) * rate);
        setAttr(ItemAttribute.AP_Crit_Damage, val, ref attr);
       }
      break;
             case ItemAttribute.Crit:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "Cri", 0) * rate);
        setAttr(ItemAttribute.Crit, val, ref attr);
       }
      break;
             case ItemAttribute.CR:
       {
        val = (int)(Table.GetValue<float>(rid, tid, "CR", 0) * rate);
        setAttr(ItemAttribute.CR, val, ref attr);
       }
      break;
   }
  }
 }

 /// <summary>
 /// Adds the stats of the first row, in table order, whose ResLV is at most mlv, without scaling.
 /// It returns that row's ResLV, or 0 if none matches. For example, rows 30,20,10 with mlv 25 add
 /// row 1 and return 20.
 /// </summary>
 public int updateResonanceAttr(ref Dictionary<ItemAttribute, int> attr, int mlv, int ResonanceID)
 {
  int val = 0;
  int id = 0;
  for (int i = 0, cnt = CommonData.Instance.mRelicResonanceAttr.GetIDCount(ResonanceID); i < cnt; i++)
  {
   int lv = CommonData.Instance.mRelicResonanceAttr.GetValue<int>(ResonanceID, i, "ResLV");
   if (mlv >= lv)
   {
    id = i;
    for (int j = (int)ItemAttribute.Str, connt = (int)ItemAttribute.MAX; j < connt; j++)
    {

     switch ((ItemAttribute)j)
     {
                       case ItemAttribute.HP:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "HP", 0));
          setAttr(ItemAttribute.HP, val, ref attr);
         }
        break;
                       case ItemAttribute.AD:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "AD", 0));
          setAttr(ItemAttribute.AD, val, ref attr);
         }
        break;
                       case ItemAttribute.AR:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "AR", 0));
          setAttr(ItemAttribute.AR, val, ref attr);
         }
        break;
                       case ItemAttribute.AD_Penetrate:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "ArP", 0));
          setAttr(ItemAttribute.AD_Penetrate, val, ref attr);
         }
        break;
                       case ItemAttribute.AD_Crit_Damage:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "ADCriD", 0));
          setAttr(ItemAttribute.AD_Crit_Damage, val, ref attr);
         }
        break;
      case ItemAttribute.AP:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "AP", 0));
          setAttr(ItemAttribute.AP, val, ref attr);
         }
        break;
                       case ItemAttribute.MR:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "MR", 0));
          setAttr(ItemAttribute.MR, val, ref attr);
         }
        break;
                       case ItemAttribute.AP_Penetrate:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "MP", 0));
          setAttr(ItemAttribute.AP_Penetrate, val, ref attr);
         }
        break;
                       case ItemAttribute.AP_Crit_Damage:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "APCriD", 0));
          setAttr(ItemAttribute.AP_Crit_Damage, val, ref attr);
         }
        break;
                       case ItemAttribute.Crit:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "Cri", 0));
          setAttr(ItemAttribute.Crit, val, ref attr);
         }
        break;
                       case ItemAttribute.CR:
         {
          val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(ResonanceID, id, "CR", 0));
          setAttr(ItemAttribute.CR, val, ref attr);
         }
        break;
     }
    }
    // Returns the threshold value rather than the row index, which matches what LevelResonancLv
    // stores.
    id = lv;
    break;
   }
  }
  return id;
 }

 /// <summary>
 /// Adds the stats of break row mlv-1 from mRelicResonanceAttr, unscaled. When mlv is 0 nothing is
 /// added.
 /// </summary>
 private void updateBreakAttr(ref Dictionary<ItemAttribute, int> attr, int mlv, int BreakID)
 {
  if (mlv == 0)
   return;
  int val = 0;
  int id = mlv - 1;
  for (int i = (int)ItemAttribute.Str, connt = (int)ItemAttribute.MAX; i < connt; i++)
  {
   switch ((ItemAttribute)i)
   {
             case ItemAttribute.HP:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "HP", 0));
        setAttr(ItemAttribute.HP, val, ref attr);
       }
      break;
             case ItemAttribute.AD:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "AD", 0));
        setAttr(ItemAttribute.AD, val, ref attr);
       }
      break;
             case ItemAttribute.AR:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "AR", 0));
        setAttr(ItemAttribute.AR, val, ref attr);
       }
      break;
             case ItemAttribute.AD_Penetrate:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "ArP", 0));
        setAttr(ItemAttribute.AD_Penetrate, val, ref attr);
       }
      break;
             case ItemAttribute.AD_Crit_Damage:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "ADCriD", 0));
        setAttr(ItemAttribute.AD_Crit_Damage, val, ref attr);
       }
      break;
      case ItemAttribute.AP:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "AP", 0));
        setAttr(ItemAttribute.AP, val, ref attr);
       }
      break;
             case ItemAttribute.MR:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "MR", 0));
        setAttr(ItemAttribute.MR, val, ref attr);
       }
      break;
             case ItemAttribute.AP_Penetrate:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "MP", 0));
        setAttr(ItemAttribute.AP_Penetrate, val, ref attr);
       }
      break;
             case ItemAttribute.AP_Crit_Damage:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "APCriD", 0));
        setAttr(ItemAttribute.AP_Crit_Damage, val, ref attr);
       }
      break;
             case ItemAttribute.Crit:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "Cri", 0));
        setAttr(ItemAttribute.Crit, val, ref attr);
       }
      break;
             case ItemAttribute.CR:
       {
        val = (int)(CommonData.Instance.mRelicResonanceAttr.GetValue<float>(BreakID, id, "CR", 0));
        setAttr(ItemAttribute.CR, val, ref attr);
       }
      break;
   }
  }
 }

 /// <summary>
 /// Adds to an existing key or inserts a new one, so a value of 0 still creates an entry.
 /// </summary>
 void setAttr(ItemAttribute attr, int value, ref Dictionary<ItemAttribute, int> Attr)
 {
  if (Attr.ContainsKey(attr))
   Attr[attr] += value;
  else
   Attr.Add(attr, value);
 }

 /// <summary>
 /// Refreshes miniLevel when there are 8 or more relics, then advances LevelResonanc by at most one
 /// step. For example, with [10,20,30], LevelResonanc 10 and miniLevel 35, it becomes 20, and a
 /// second call moves it to 30.
 /// </summary>
 void setMiniLevel()
 {
  if (record.Count >= 8)
  {
   List<Relic> tmp = new List<Relic>(record.Values);
   SortList.Sort(tmp, (Relic x) =>
   {
    return x.level;
   });
   miniLevel = tmp[0].level;
  }
  // This runs even with fewer than 8 relics, in which case it compares against the previous
  // miniLevel.
  int nextlvdep = getNextLevelResonanc();
  if (miniLevel >= nextlvdep)
   LevelResonanc = nextlvdep;
 }
 /// <summary>
 /// Star counterpart of setMiniLevel, refreshing miniStar and StarResonanc.
 /// </summary>
 void setMiniStar()
 {
  if (record.Count >= 8)
  {
   List<Relic> tmp = new List<Relic>(record.Values);
   SortList.Sort(tmp, (Relic x) =>
   {
    return x.star;
   });
   miniStar = tmp[0].star;
  }
  int nextstardep = getNextStarResonanc();
  if (miniStar >= nextstardep)
   StarResonanc = nextstardep;
 }

 /// <summary>
 /// Builds display text for each stat with a positive value, one per line, and drops the trailing
 /// newline. Zero and negative stats are left out.
 /// </summary>
 public string getAttrString(Dictionary<ItemAttribute, int> attrDict, bool hasTitle = true)
 {
  string res = string.Empty;
  foreach (KeyValuePair<ItemAttribute, int> attr in attrDict)
  {
   if (attr.Value > 0)
    res += _attrString(CommonData.Instance.ItemAttrToString(attr.Key), attr.Value, hasTitle);
  }
  // Each entry ends with "\n", so this removes the last newline. An empty result stays empty.
  if (res.Length > 1)
   res = res.Substring(0, res.Length - 1);

  return res;
 }
 /// <summary>
 /// Formats one stat line with bracketed colour codes. The stat name is added only when hasTitle is
 /// true.
 /// </summary>
 private string _attrString(string key, int v, bool hasTitle = true)
 {
  string res = string.Empty;
  // Stored values are hundredths. For example, 1234 is shown as 12.34.
  float value = v / 100.0f;
  string valueString = string.Empty;
  if (hasTitle)
   valueString = "[FFE300]" + key + "[FFFFFF] " + value.ToString("0.00");
  else
   valueString = "[FFFFFF] " + value.ToString("0.00");
  res += valueString;
  res += "\n";
  return res;
 }

 /// <summary>
 /// Relic config id stored on the item row. Callers treat 0 as no relic row.
 /// </summary>
 public int getRelicTableID(int itemID)
 {
  return CommonData.Instance.mItemTable.GetValue<int>(itemID, "Item_ExtentionValue");
 }

 /// <summary>
 /// Attribute id that keys the level and star tables; 0 makes getPower and getRelicAttr skip the
 /// relic.
 /// </summary>
 public int getAttrID(int rid)
 {
  return CommonData.Instance.mRelic.GetValue<int>(rid, "RelicAttr");
 }

 /// <summary>
 /// Group id in mRelicResonanceAttr for the level break rows, used with levelBreakLv-1.
 /// </summary>
 public int getLevelBreakID(int rid)
 {
  return CommonData.Instance.mRelic.GetValue<int>(rid, "LvBreak");
 }

 /// <summary>
 /// Group id in mRelicResonanceAttr for the star break rows, used with starBreakLv-1.
 /// </summary>
 public int getStarBreakID(int rid)
 {
  return CommonData.Instance.mRelic.GetValue<int>(rid, "StarBreak");
 }
}
