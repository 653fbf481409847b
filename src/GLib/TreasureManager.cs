/*
 * Turns a list of drop entries into treasure objects that pop out one at a time around an owner,
 * and tracks them until each has unregistered. The first Init flattens dropInfos into a queue of
 * item IDs plus gold amounts, registers with the current room and picks landing spots on the grid;
 * Update then takes one ID per interval and builds its object. CreateTreasure only takes objects
 * from NewObjectPool by model name and skips the drop if none comes back, so a source for that
 * name is set up beforehand by PrecreateTreasure or CreateLoadedTreasure. When the last registered
 * object leaves after the queue is drained, the manager leaves the room's list and goes back to
 * the room's pool; SaveAllTreasure and the list Init carry undropped items across as
 * DungeonRoomObjectData. The GLib namespace also holds a small parser that splits a line into
 * plain arguments and separator-led commands.
 */
using UnityEngine;
using System.Collections.Generic;
using GLib;

public class TreasureManager : MonoBehaviour {
    /// <summary>
    /// Chooses the drop-area shape in GetTreasureAreaBounds: CHEST shifts the area in front of the
    /// owner, SKILL doubles its extents, NORMAL keeps a 5 by 5 square around the center.
    /// </summary>
    public enum TreasureManagerType
    {
        NORMAL = 0,
        CHEST = 1,
        SKILL = 2,    
        COUNT,
    }
    
    /// <summary>
    /// Seconds between two pops in Update; when the next queued item has Item_Rank above 3, the
    /// wait before it is three intervals (0.15 + 0.30 = 0.45s with the default).
    /// </summary>
    public float m_Interval = 0.15f;

    /// <summary>
    /// When true, each created or loaded treasure object is parented under this manager's
    /// transform.
    /// </summary>
    public bool bParent = true;
    /// <summary>
    /// Checked in UnRegister: only when true does the last unregistration settle pending chest
    /// flags and return this manager to the room's pool.
    /// </summary>
    public bool bNeedDestroy = true;
    /// <summary>
    /// Set from Init; cleared by SetDropFinished, which Update schedules once the queue is drained
    /// and the main camera has no parent, or which Init and UnRegister call directly.
    /// </summary>
    public bool delayChestIn { get; private set; }
    /// <summary>
    /// Owner whose position and facing place the drop area; when null, GetTreasureAreaBounds uses
    /// this transform instead. A ChestController owner also has its own shape grids kept out of the
    /// landing spots.
    /// </summary>
    public IController m_Owner;
    
    /// <summary>
    /// Set by the Init overloads; CalcTreasurePosition reads it to pick the area shape, so it must
    /// be set before that call.
    /// </summary>
    public TreasureManagerType m_Type;
	/// <summary>
	/// delay drop time after manager initialized (for chest)
	/// </summary>
	public float delayStartDrop = 0f;

    /// <summary>
    /// Camp passed to TreasureObject.Init for freshly popped drops; loaded drops use the camp
    /// stored in their own data.
    /// </summary>
    CampType Camp;
    /// <summary>
    /// Read cursor into m_qTreasureID: entries before it have been popped or saved, so Update,
    /// SaveAllTreasure and UnRegister all compare it with the queue size.
    /// </summary>
    int treasureIDCount;
    /// <summary>
    /// Read cursor into m_qTreasureGoldAmount, advanced only when a "100" or "500" entry is
    /// consumed.
    /// </summary>
    int goldAmountIDCount;
    /// <summary>
    /// Time.time at or after which Update may pop the next item.
    /// </summary>
    float m_PopTime;
    /// <summary>
    /// Pending request to tell FightState the chest drop is done; cleared as soon as Update
    /// schedules that call.
    /// </summary>
    bool delayFinalOpenDoor;

    /// <summary>
    /// Effect this manager was built from by the FightEffect Init overload.
    /// </summary>
    public FightEffect pFEffect;
    /// <summary>
    /// Flattened pop order: one entry per dropped object, except that a "100" or "500" entry
    /// appears only once per dropInfos pair.
    /// </summary>
    BetterList<string> m_qTreasureID = new BetterList<string>(16);
    /// <summary>
    /// Gold amounts for the "100"/"500" entries, in the same order those IDs sit in m_qTreasureID.
    /// </summary>
    BetterList<int> m_qTreasureGoldAmount = new BetterList<int>(16);
    // drop infos
    public List<KeyValuePair<string, int>> dropInfos = new List<KeyValuePair<string, int>>();
    /// <summary>
    /// Landing spots chosen by CalcTreasurePosition; _InitTreasure hands them out in turn using
    /// TargetPosCount.
    /// </summary>
    BetterList<Vector3> TargetPositions = new BetterList<Vector3>(32);
    int TargetPosCount;
    /// <summary>
    /// Objects that registered with this manager; PickAllTreasure walks it and UnRegister finishes
    /// the manager once it is empty.
    /// </summary>
    private List<TreasureObject> treasureObjects = new List<TreasureObject>();

    /// <summary>
    /// Model-name suffixes indexed by quality; GetQuality searches from index 1, while
    /// ContainQualityName also tests the entry at index 0.
    /// </summary>
    public static readonly string[] qualityName = {
        "Count",
        "_white",
        "_green",
        "_blue",
        "_purple",
        "_gold",
        "_red",
    };

    void OnDestroy()
    {
        // Hands this component to MRelease.ClearAllObjectPoint when Unity destroys it.
        MRelease.ClearAllObjectPoint(this);
    }

    void DestroyThisAtChangingRoom()
    {
        // Returns the manager to the current room's treasure-manager pool rather than destroying
        // the GameObject.
        TELRIRELMainController.Instance.Dungeon.CurrentRoom.AddTreasureManagerToPool(this);
    }

    /// <summary>
    /// Main entry for a fresh drop: with no dropInfos it only settles the requested chest flags and
    /// returns itself to the pool; otherwise it builds the queue, registers with the room,
    /// reparents under the collector and picks landing spots. m_Type is assigned before
    /// CalcTreasurePosition because that call reads it.
    /// </summary>
    public void Init(bool DelayingFinalOpenDoor = false, bool DelayChestIn = false, CampType camp = CampType.PcCamp, TreasureManagerType type = TreasureManagerType.NORMAL)
    {
        // Empty drop list: Update would never reach its finish branches, so the finish signals are
        // sent here at once.
        if (dropInfos.Count == 0)
        {
            if (DelayingFinalOpenDoor)
            {
                SetChestDropFinished();
            }

            if (DelayChestIn)
            {
                SetDropFinished();
            }
			
			DestroyThisAtChangingRoom();
            return;
        }

        // Clears queues left from an earlier Init so only the current dropInfos is queued.
        m_qTreasureID.Clear();
        m_qTreasureGoldAmount.Clear();

        // Example: [("X",3),("100",250)] queues "X","X","X","100" and stores 250 as the gold
        // amount; the break makes a gold ID queue once whatever its count.
        for (int i = 0, icnt = dropInfos.Count; i < icnt; ++i)
        {
            string ItemID = dropInfos[i].Key;
            
            for(int j = 0, jcnt = dropInfos[i].Value; j < jcnt; ++j)
            {
                m_qTreasureID.Add(ItemID);
                
                if (ItemID == "100" || ItemID == "500")
                {
                    m_qTreasureGoldAmount.Add(dropInfos[i].Value);
                    break;
                }
            }
        }
        
        // Landing spots are handed out from the first one again.
        TargetPosCount = 0;
        TELRIRELMainController.Instance.Dungeon.CurrentRoom.RegisterTreasureManagers(this);
        transform.parent = TELRIRELMainController.Instance.TreasureManagerCollecter.transform;
        
        // These flags are acted on later, by Update once the queue is drained or by UnRegister.
        delayFinalOpenDoor = DelayingFinalOpenDoor;
        delayChestIn = DelayChestIn;

        this.Camp = camp;
        this.m_Type = type;
        
        // Needs the filled queue, because the number of landing spots follows m_qTreasureID.size.
        CalcTreasurePosition();
        // Cursors reset last, so Update starts with the first queued ID and the first gold amount.
        treasureIDCount = 0;
        goldAmountIDCount = 0;
    }

    /// <summary>
    /// Rebuilds saved drops straight away: each entry becomes a placed object through LoadTeasure,
    /// and no queue or landing spots are made. Camp and m_Type are set after the objects exist;
    /// loaded objects take their camp from their own data.
    /// </summary>
    public void Init(List<DungeonRoomObjectData> list, CampType camp = CampType.PcCamp, TreasureManagerType type = TreasureManagerType.NORMAL)
    {
        for (int i = 0; i < list.Count; i++)
        {
            LoadTeasure(list[i]);
        }
        TELRIRELMainController.Instance.Dungeon.CurrentRoom.RegisterTreasureManagers(this);
        transform.parent = TELRIRELMainController.Instance.TreasureManagerCollecter.transform;
        this.Camp = camp;
        this.m_Type = type;
    }

    public void Init(FightEffect pFEffect, CampType camp, TreasureManagerType type = TreasureManagerType.SKILL)
    {
        this.pFEffect = pFEffect;

        // StringAttr1 is the item ID and StringAttr2 the count; a count that does not parse stays
        // 0, leaving dropInfos empty so the main Init only returns the manager to the pool.
        string iID = pFEffect.StringAttr1;
        int cnt = 0;
        int.TryParse(pFEffect.StringAttr2, out cnt);
        dropInfos.Clear();
        
        // Each unit is its own pair with count 1, so for "100" or "500" this yields cnt objects of
        // gold amount 1 each.
        for (int i = 0; i < cnt; i++)
        {
            dropInfos.Add(new KeyValuePair<string, int>(iID, 1));
        }
        Init(false, false, camp, type);
    }

    /// <summary>
    /// quality smaller, treasure popup delay larger, in order to avoid the advance open door problem
    /// </summary>
    public static void SortListByItemQuality(List<KeyValuePair<string, int>> list)
    {
        // Ascending by BattleInfo.getQuality, so lower-quality IDs come first; List.Sort is not
        // stable, so IDs of equal quality may swap places.
        list.Sort(
            delegate(KeyValuePair<string, int> x, KeyValuePair<string, int> y)
        {
            int xValue = BattleInfo.getQuality(x.Key);
            int yValue = BattleInfo.getQuality(y.Key);

            return xValue.CompareTo(yValue);
        }
        );
    }

    /// <summary>
    /// Pops at most one item per frame. While items remain only popping happens; once drained, the
    /// door request is scheduled once, and otherwise SetDropFinished is scheduled every frame until
    /// the first scheduled call clears delayChestIn.
    /// </summary>
    void Update()
    {
        // Holds every drop until CtrlTime reaches delayStartDrop; this also keeps the finish
        // branches below from firing early.
        if (delayStartDrop > 0f && PauseController.Instance.CtrlTime < delayStartDrop)
        {
            return;
        }
        
        // m_PopTime sets the pace: at Time.time 10.0 with interval 0.15 the next pop is allowed
        // from 10.15 on.
        if (treasureIDCount < m_qTreasureID.size && m_PopTime <= Time.time)
        {
            m_PopTime = Time.time + m_Interval;
            MakeTeasure(m_qTreasureID[treasureIDCount]);
            treasureIDCount++;

            // Looks ahead at the next queued ID: if its Item_Rank exceeds 3, two extra intervals
            // are added so it appears after a longer pause.
            if (treasureIDCount < m_qTreasureID.size)
            {
                string ItemID = m_qTreasureID[treasureIDCount];
                int id = BattleInfo.getItemID_Int(ItemID);

                if (CommonData.Instance.mItemTable.GetValue<int>(id, "Item_Rank", 0) > 3)
                {
                    m_PopTime += m_Interval * 2f;
                }
            }
        }
        else if (treasureIDCount >= m_qTreasureID.size && delayFinalOpenDoor == true)
        {
            // Invoked by name after 2.5s; the flag is cleared right away so only one call is
            // queued.
            Invoke("SetChestDropFinished", 2.5f);
            delayFinalOpenDoor = false;
        }
        else if (treasureIDCount >= m_qTreasureID.size && delayChestIn && TELRIRELMainController.Instance.MainCameraCtrl.transform.parent == null)
        {
            Invoke("SetDropFinished", 1.5f);
        }
    }
    
    void SetChestDropFinished()
    {
       // Reports to FightState that the chest drop is done; reached from Update (delayed), Init
       // (empty list) or UnRegister.
       TELRIRELMainController.Instance.FightState.SetChestDropFinished();
    }

    void SetDropFinished()
    {
        // Clearing this also stops Update from scheduling further calls.
        delayChestIn = false;
    }
    
    int RandomQuality()
    {
        // Maps a roll in [0,100) to a quality: below 1 gives 5 (1%), 1 to 5 gives 4 (4%), 5 to 14
        // gives 3 (9%), 14 to 40 gives 2 (26%), the rest gives 1 (60%); a roll of 12.3 returns 3.
        float per = UnityEngine.Random.value * 100f;

        if(per < 1f)
        {
            return 5;
        } 
        else if(per < 5f)
        {
            return 4;
        }
        else if (per < 14f)
        {
            return 3;
        }
        else if(per < 40f)
        {
            return 2;
        } 
        else 
        {
            return 1;
        }
    }

    void MakeTeasure(string iID)
    {
        // HealBallsContains decides how CreateTreasure reads quality and item ID for this entry.
        bool isHealBall = TELRIRELMainController.Instance.DropDataManager.HealBallsContains(iID);
        CreateTreasure(iID, isHealBall);
    }

    public void PickAllTreasure()
    {
        // Walks from the end, so if picking removes the current entry from treasureObjects the
        // remaining indices stay valid; heal balls and objects still dropping are left alone.
        for (int i = treasureObjects.Count - 1; i >= 0; i--)
        {
            if (treasureObjects[i].IsHealBall == true)
            {
                continue;
            }

            if (treasureObjects[i].state == TreasureObject.TreasureState.Droping)
            {
                continue;
            }
            
            // Made interactable before it is handed to the main PC to pick.
            treasureObjects[i].CanInterAct = true;
            (TELRIRELMainController.Instance.MainPC as PCController).PickOneTreasure(treasureObjects[i]);
        }
    }

    public void SaveAllTreasure(bool treasureFly)
    {
        // Consumes the rest of the queue from treasureIDCount without spawning: with treasureFly
        // each item goes into DropDataManager's current collection, otherwise it becomes
        // DungeonRoomObjectData at this transform for the list Init. Moving treasureIDCount also
        // keeps Update from popping these items.
        for (int i = 0; i < m_qTreasureID.size; ++i)
        {
            // The loop index only bounds the loop; the real cursor is treasureIDCount, so items
            // already popped are skipped.
            if(treasureIDCount >= m_qTreasureID.size)
            {
                break;
            }
            string iID = m_qTreasureID[treasureIDCount];
            treasureIDCount++;

            int gold = 0;
            int percent = 0;
            // Gold IDs take the next stored amount, in the order Init stored them.
            if (iID == "100" || iID == "500")
            {
                gold = m_qTreasureGoldAmount[goldAmountIDCount];
                goldAmountIDCount++;
            }

            // Here heal balls are found by a non-negative heal-ball type, and their heal percent
            // is read from Item_ExtentionValue, which must parse as an int.
            bool isHealBall = TELRIRELMainController.Instance.DropDataManager.GetHealBallTypeByItemID(iID) >= 0;
            if (isHealBall)
            {
                int normalizedItemID = int.Parse(iID);
                string tableHealPercent = CommonData.Instance.mItemTable.GetValue<string>(normalizedItemID, "Item_ExtentionValue", null);
                percent = int.Parse(tableHealPercent);
            }

            int iQuality = isHealBall ? CommonData.Instance.mItemTable.GetValue<int>(int.Parse(iID), "Item_Rank", 0) : BattleInfo.getQuality(iID);
            // A quality of 0 is raised to 1, the same floor the object creators use.
            if (iQuality == 0)
            {
                iQuality = 1;
            }
            if (treasureFly)
            {
                TELRIRELMainController.Instance.DropDataManager.AddItemToCurrentCollection(iID, gold);
            }
            else
            {
                // Saved drops always use PcCamp and the current room's ID, with position taken
                // from this manager's transform.
                DungeonRoomObjectData data = new DungeonRoomObjectData(TELRIRELMainController.Instance.Dungeon.CurrentRoom.RoomID, iID, transform, isHealBall, CampType.PcCamp);
                data.goldAmount = gold;
                data.healPercent = percent;
                data.UpdateTransform(transform);
                TELRIRELMainController.Instance.TreasureObjectData.Add(data);
            }
        }
    }

    void LoadTeasure(DungeonRoomObjectData data)
    {
        string iID = data.ObjectID;
        // iID is already a string, so ToString returns the same text.
        bool isHealBall = TELRIRELMainController.Instance.DropDataManager.HealBallsContains(iID.ToString());
        
        CreateLoadedTreasure(iID, isHealBall, data);
    }
    
    void CreateLoadedTreasure(string iID, bool isHealBall, DungeonRoomObjectData data)
    {  
        // Builds a saved drop's object. If the pool has no source for the model name it
        // instantiates the resource as the source, then clones once, adds the clone and takes an
        // object out; with a source present it still clones one new object first. _LoadTreasure
        // then applies the saved transform.
        GameObject pObj = null;
        // Heal balls use the raw ID as table key; other IDs go through BattleInfo to get item ID
        // and quality.
        string ItemID = isHealBall ? iID : BattleInfo.getItemID(iID);
        int ItemQuality = isHealBall ? CommonData.Instance.mItemTable.GetValue<int>(int.Parse(iID), "Item_Rank", 0) : BattleInfo.getQuality(iID);
        int ItemIDInt = isHealBall? int.Parse(iID) : BattleInfo.getItemID_Int(iID);

        // Unknown item IDs are logged and skipped.
        if (!CommonData.Instance.mItemTable.HasKey(ItemIDInt)) {
            Debug.LogWarning("Cannot find item model with id :" + ItemID);
            return;
        }

        string ModelName = CommonData.Instance.mItemTable.GetValue<string>(ItemIDInt, "Item_DropModel", null);

        string ItemName = CommonData.Instance.mItemTable.GetValue<string>(ItemIDInt, "Item_Name", null);
        string ItemRealName = Localization.Get(ItemName);

        TreasureObject tObj = null;
        
        if(isHealBall)
        {
            Object obj = null;
			// Heal-ball models are loaded from SFX/.
			obj = Resources.Load("SFX/" + ModelName);
            if(NewObjectPool<TreasureObject>.Instance.IsContainsSource(ModelName) == false)
            {
                GameObject pSource = Instantiate(obj) as GameObject;
                pSource.name = ModelName;
                tObj = pSource.AddComponent<TreasureObject>();
                tObj.InitAtPrecreate();
                NewObjectPool<TreasureObject>.Instance.AddSource(ModelName, tObj);
                
                tObj = NewObjectPool<TreasureObject>.Instance.CloneSource(ModelName);
                tObj.InitAtPrecreate();
                NewObjectPool<TreasureObject>.Instance.Add(tObj);
                tObj = NewObjectPool<TreasureObject>.Instance.Get(ModelName);
            }
            else
            {
                tObj = NewObjectPool<TreasureObject>.Instance.CloneSource(ModelName);
                tObj.InitAtPrecreate();
                NewObjectPool<TreasureObject>.Instance.Add(tObj);
                tObj = NewObjectPool<TreasureObject>.Instance.Get(ModelName);
            }
            
            if(tObj != null)
            {
                pObj = tObj.gameObject;
            }
        }
        else 
        {
            // Drops other than "100" with a quality get its suffix appended, e.g. "box" at quality
            // 3 becomes "box_blue", unless the name already holds a suffix; quality must index
            // qualityName. Quality 0 is raised to 1 with the name unchanged.
            if(iID != "100" && ItemQuality > 0 && !ContainQualityName(ModelName))
            {
                ModelName = ModelName + qualityName[ItemQuality];
            }
            else if(ItemQuality == 0)
            {
                ItemQuality = 1;
            }

            // "100" uses the _loop variant of its model and never takes a quality suffix.
            if(iID == "100")
            {
                ModelName = ModelName + "_loop";
            }

            Object obj = null;
            obj = Resources.Load("Model/drop/" + ModelName);

            if(NewObjectPool<TreasureObject>.Instance.IsContainsSource(ModelName) == false)
            {
                GameObject pSource = Instantiate(obj) as GameObject;
                pSource.name = ModelName;
                tObj = pSource.AddComponent<TreasureObject>();
				tObj.InitAtPrecreate();
                NewObjectPool<TreasureObject>.Instance.AddSource(ModelName, tObj);
                
                tObj = NewObjectPool<TreasureObject>.Instance.CloneSource(ModelName);
                tObj.InitAtPrecreate();
                NewObjectPool<TreasureObject>.Instance.Add(tObj);
                tObj = NewObjectPool<TreasureObject>.Instance.Get(ModelName);
            }
            else
            {
                tObj = NewObjectPool<TreasureObject>.Instance.CloneSource(ModelName);
                tObj.InitAtPrecreate();
                NewObjectPool<TreasureObject>.Instance.Add(tObj);
                tObj = NewObjectPool<TreasureObject>.Instance.Get(ModelName);
            }
            
            if(tObj != null)
            {
                pObj = tObj.gameObject;
            }
        }
        
        // Without an object from the pool the saved drop is skipped.
        if(pObj == null || tObj == null)
        {
            return;
        }
        // Gold drops show their saved amount in the object name, as "Name(250)".
        if (iID == "100" || iID == "500")
        {
            pObj.name = ItemRealName + "(" + data.goldAmount + ")";
        }
        else
        {
            pObj.name = ItemRealName;
        }
        
        _LoadTreasure(pObj, data, ItemQuality, ModelName);
    }


    void CreateTreasure(string iID, bool isHealBall)
    {  
        // Builds one popped item: it resolves the model name as PrecreateTreasure does and asks
        // NewObjectPool.Get for an object, skipping the item if none comes back. The gold cursor
        // moves only here and in SaveAllTreasure, so both consume gold IDs in queue order.
        GameObject pObj = null;
        TreasureObject tObj = null;
        string ItemID = isHealBall ? iID : BattleInfo.getItemID(iID);
        int ItemQuality = isHealBall ? CommonData.Instance.mItemTable.GetValue<int>(int.Parse(iID), "Item_Rank", 0) : BattleInfo.getQuality(iID);
        int ItemIDInt = isHealBall ? int.Parse(iID) : BattleInfo.getItemID_Int(iID);

        if (!CommonData.Instance.mItemTable.HasKey(ItemIDInt))
        {
            Debug.LogWarning("Cannot find item model with id :" + ItemID);
            return;
        }

        string ModelName = CommonData.Instance.mItemTable.GetValue<string>(ItemIDInt, "Item_DropModel", null);

        string ItemName = CommonData.Instance.mItemTable.GetValue<string>(ItemIDInt, "Item_Name", null);
        string ItemRealName = Localization.Get(ItemName);

        if (isHealBall)
        {
            // Heal balls are fetched by their bare model name, with no quality suffix.
            TreasureObject temp = NewObjectPool<TreasureObject>.Instance.Get(ModelName);
            if (temp != null)
            {
                pObj = temp.gameObject;
                tObj = temp;
            }
        }
        else
        {
            if (iID != "100" && ItemQuality > 0 && !ContainQualityName(ModelName))
            {
                ModelName = ModelName + qualityName[ItemQuality];
            }
            else if (ItemQuality == 0)
            {
                ItemQuality = 1;
            }

            TreasureObject temp = NewObjectPool<TreasureObject>.Instance.Get(ModelName);
            if (temp != null)
            {
                pObj = temp.gameObject;
                tObj = temp;
            }
        }
        // With no pooled object nothing is built, though Update still counts the item as popped.
        if (pObj == null)
        {
            return;
        }
        if (iID == "100" || iID == "500")
        {
            int gold = 0;
            // A gold ID with an empty gold queue gets 0; otherwise the next stored amount is used.
            if (m_qTreasureGoldAmount.size > 0)
            {
                gold = m_qTreasureGoldAmount[goldAmountIDCount];
                goldAmountIDCount++;
            }
            pObj.name = string.Format("{0}({1})", ItemRealName, gold);
            _InitTreasure(pObj, tObj, iID, ItemID, ModelName, ItemQuality, isHealBall, gold);
        }
        else
        {
            pObj.name = ItemRealName;
            _InitTreasure(pObj, tObj, iID, ItemID, ModelName, ItemQuality, isHealBall);
        }
    }

    /// <summary>
    /// The pool's source of a drop's model (Model/drop/, a heal ball's SFX/), named as
    /// CreateTreasure asks the pool for it, made once.
    /// </summary>
    public static void PrecreateTreasure(string iID)
    {
        bool isHealBall = TELRIRELMainController.Instance.DropDataManager.HealBallsContains(iID);
        int ItemIDInt = isHealBall ? int.Parse(iID) : BattleInfo.getItemID_Int(iID);
        if (!CommonData.Instance.mItemTable.HasKey(ItemIDInt))
        {
            return;
        }
        string ModelName = CommonData.Instance.mItemTable.GetValue<string>(ItemIDInt, "Item_DropModel", null);
        // Heal balls never take a suffix, matching CreateTreasure, which looks them up by the bare
        // model name.
        int ItemQuality = isHealBall ? 0 : BattleInfo.getQuality(iID);
        // Same naming rule as CreateTreasure, so the source is stored under the exact key Get will
        // use later.
        if (!isHealBall && iID != "100" && ItemQuality > 0 && !ContainQualityName(ModelName))
        {
            ModelName = ModelName + qualityName[ItemQuality];
        }
        // One source per model name: an existing source ends the call.
        if (NewObjectPool<TreasureObject>.Instance.IsContainsSource(ModelName))
        {
            return;
        }
        // Loads from SFX/ for heal balls and Model/drop/ otherwise; the instance becomes the pool
        // source after InitAtPrecreate.
        GameObject pSource = Instantiate(Resources.Load((isHealBall ? "SFX/" : "Model/drop/") + ModelName)) as GameObject;
        pSource.name = ModelName;
        TreasureObject tObj = pSource.AddComponent<TreasureObject>();
        tObj.InitAtPrecreate();
        NewObjectPool<TreasureObject>.Instance.AddSource(ModelName, tObj);
    }

    public static int GetQuality(string modelName)
    {
        // Returns the first quality index whose suffix occurs in the name, or -1 if none;
        // "box_purple" gives 4. Matching is by substring, so the lowest matching index wins.
        for (int i = 1; i < qualityName.Length; i++)
        {
            if(modelName.Contains(qualityName[i]))
            {
                return i;
            }
        }

        return -1;
    }

    public static bool ContainQualityName(string modelName)
    {
        // True if any entry, index 0 included, is a substring of the name; the creators use it to
        // avoid appending a second suffix.
        for (int i = 0; i < qualityName.Length; i++)
        {
            if(modelName.Contains(qualityName[i]))
            {
                return true;
            }
        }

        return false;
    }
    
    void CreateClientTreasure(string iID, DungeonRoomObjectData data = null)
    {
    }

    void _InitTreasure(GameObject pObj, TreasureObject tObj, string iIDFull, string iID, string modelName, int iQuality, bool isHealBall, int gold = 0)
    {
        // Sets up a pooled object for popping: next landing spot, gold, ID and quality, sounds,
        // spawn point near the manager, then TreasureObject.Init with this manager and Camp.
        if (pObj != null)
        {
            TreasureObject nTObj = tObj;
            string nModelName = modelName;

            if (nTObj == null)
            {
                nTObj = pObj.AddComponent<TreasureObject>();
            }

            if (nTObj != null)
            {
                // TargetPositions must be non-empty here; the index wraps to 0 after the last
                // spot, so 3 spots and 5 items use spots 0,1,2,0,1, each shifted by up to 0.5 on x
                // and z.
                nTObj.targetPos = TargetPositions[TargetPosCount] + new Vector3(Random.Range(-0.5f, 0.5f), 0f, Random.Range(-0.5f, 0.5f));

                if(TargetPosCount >= TargetPositions.size - 1)
                {
                    TargetPosCount = 0;
                }
                else 
                {
                    TargetPosCount++;
                }

                nTObj.gold = gold;
                
                // Heal balls store the short ID, other drops the full ID.
                nTObj.itemID = isHealBall ? iID : iIDFull;
                nTObj.itemQuality = iQuality;

                if (isHealBall)
                {
                    int healType = TELRIRELMainController.Instance.DropDataManager.GetHealBallTypeByItemID(iID);

                    // Types 0 to 2 look up sounds under a key built by GetHealBallSoundName
                    // instead of the model name.
                    if (healType < 3)
                    {
                        nModelName = GetHealBallSoundName(healType, iID);
                    }
                }

                // First tries the sound table with the name as given: the suffixed model name or
                // the heal-ball key.
                if (CommonData.Instance.mDropSoundTable != null && CommonData.Instance.mDropSoundTable.HasKey(nModelName))
                {
                    nTObj.DropSound = CommonData.Instance.mDropSoundTable.GetValue<string>(nModelName, "DropSound");
                    nTObj.PickSound = CommonData.Instance.mDropSoundTable.GetValue<string>(nModelName, "GetSound");
                    nTObj.QualitySound = CommonData.Instance.mDropSoundTable.GetValue<string>(nModelName, "LevelSound");
                    nTObj.DropSoundTime = CommonData.Instance.mDropSoundTable.GetValue<float>(nModelName, "DropTime");
                }

                else
                {
                    // Fallback: retries with the passed model name plus the quality suffix.
                    if (iQuality > 0)
                    {
                        nModelName = modelName + qualityName[iQuality];
                    }

                    if (CommonData.Instance.mDropSoundTable != null && CommonData.Instance.mDropSoundTable.HasKey(nModelName))
                    {
                        nTObj.DropSound = CommonData.Instance.mDropSoundTable.GetValue<string>(nModelName, "DropSound");
                        nTObj.PickSound = CommonData.Instance.mDropSoundTable.GetValue<string>(nModelName, "GetSound");
                        nTObj.QualitySound = CommonData.Instance.mDropSoundTable.GetValue<string>(nModelName, "LevelSound");
                        nTObj.DropSoundTime = CommonData.Instance.mDropSoundTable.GetValue<float>(nModelName, "DropTime");
                    }

                    else
                    {
                        // With no sound entry the three sound names are emptied, and DropSoundTime
                        // changes only if a DropTime string for that key parses as a float.
                        DebugFight.LogWarning("Cannot find treasure object \"" + nModelName + "\"'s sound files. Please check the DropSound table's model name.");

                        nTObj.DropSound = string.Empty;
                        nTObj.PickSound = string.Empty;
                        nTObj.QualitySound = string.Empty;
                        string dropTimeStr = CommonData.Instance.mDropSoundTable.GetValue<string>(nModelName, "DropTime");
                        if (!string.IsNullOrEmpty(dropTimeStr))
                        {
                            float dropTimeValue = 0f;
                            if (float.TryParse(dropTimeStr, out dropTimeValue))
                            {
                                nTObj.DropSoundTime = dropTimeValue;
                            }
                        } 
                    }
                }

                if (isHealBall)
                {
                    // Heal balls get the model name back so the sound key is not stored as
                    // modelName.
                    nModelName = modelName;
                }
            }

            if (bParent == true)
            {
                pObj.transform.parent = this.transform;
            }

            float r = 0.5f;
            // Spawn point lies up to 0.5 from the manager on x and z; targetPos, set above, holds
            // where it should land.
            pObj.transform.position = new Vector3(Random.Range(-r, r), 0, Random.Range(-r, r)) + this.transform.position;

            nTObj.modelName = nModelName;
            // Called last, after targetPos, sounds and modelName are set.
            nTObj.Init(this, Camp, null);
        }
    }

    /// <param name="HealBallType">0=HP,1=MP,2=SP</param>
    private string GetHealBallSoundName(int HealBallType, string itemID)
    {
        // Builds a key such as "HPball_S": the type picks prefix and offset, and the ID modulo
        // (900 + offset) picks the size letter, 1 for S, 2 for M, 3 or anything else L. Type 1
        // with ID "912" gives 912 % 910 = 2, so "MPball_M"; type 3 returns the drop model, any
        // other type an empty string.
        string sPath = string.Empty;
        int offset = -1;

        switch (HealBallType)
        {
            case 0:
                sPath += "HPball_";
                offset = 0;
                break;
            case 1:
                sPath += "MPball_";
                offset = 10;
                break;
            case 2:
                sPath += "SPball_";
                offset = 20;
                break;
            case 3:
                return CommonData.Instance.mItemTable.GetValue<string>(int.Parse(itemID), "Item_DropModel", string.Empty);
            default:
                return string.Empty;
        }

        int val = int.Parse(itemID);
        int remainder = val % (900 + offset);

        switch (remainder)
        {
            case 1:
                sPath += "S";
                offset = 0;
                break;
            case 2:
                sPath += "M";
                offset = 10;
                break;
            case 3:
                sPath += "L";
                offset = 20;
                break;
            default:
                sPath += "L";
                break;
        }

        return sPath;
    }

    void _LoadTreasure(GameObject pObj, DungeonRoomObjectData data, int iQuality, string modelName)
    {
        // Fills a loaded drop from its saved data: gold, full ID and quality, then the saved
        // position, rotation and scale, and Init with the data's camp and the data itself; no
        // landing spot or sounds are set.
        if (pObj != null)
        {
            TreasureObject tObj = pObj.GetComponent<TreasureObject>();

            if (tObj == null)
            {
                tObj = pObj.AddComponent<TreasureObject>();
            }

            if (tObj != null)
            {
                tObj.gold = data.goldAmount;
                tObj.itemID = data.ObjectID;
                tObj.itemQuality = iQuality;
            }

            if (bParent == true)
            {
                pObj.transform.parent = this.transform;
            }

            pObj.transform.position = data.position;
            pObj.transform.rotation = data.rotation;
            pObj.transform.localScale = data.scale;

            tObj.modelName = modelName;
            tObj.Init(this, data.Camp, data);
        }
    }
    #region calc treasure bounds
    public static Bounds GetTreasureAreaBounds(TreasureManagerType type, IController ic, Transform tran = null)
    {
        // A 5 by 5 square (extents 2.5) on the xz plane with zero height around the owner or, with
        // no owner, tran. CHEST moves the center forward by 2.5 plus the collider radius, so it
        // needs an owner; SKILL doubles the extents to 5. An owner at the origin facing (0,0,1)
        // with radius 1 gives a CHEST center of (0,0,3.5).
        Vector3 center;
        if (ic == null)
        {
            center = tran.position;
        }
        else
        {
            center = ic.Position;
        }
        Bounds bound = new Bounds(center, new Vector3(5f, 0f, 5f));
        if (type ==TreasureManagerType.CHEST)
        {
            Vector3 forward = ic.Face;
            bound.center += forward * (2.5f + ic.ColliderRadius);
        }
        else if (type == TreasureManagerType.SKILL)
        {
            bound.extents *= 2;
        }
        return bound;
    }

    void CalcTreasurePosition()
    {
        // Fills TargetPositions for the queued items. It first draws from the area grids of the
        // grid under the bound center, or of its first neighbour that has them; if that gives
        // nothing it falls back to positions from GridSystem inside the bound.
        int treasureNum = m_qTreasureID.size;
        TargetPositions.Clear();

        Bounds bound = GetTreasureAreaBounds(m_Type, m_Owner, transform);

        Grid centerGrid = TELRIRELMainController.Instance.GridSystem.GetGrid(bound.center);

        if (centerGrid != null)
        {
            List<Grid> gs = null;
            // A center grid without area data borrows the area grids of the first valid neighbour
            // that has them; with none, gs stays null and only the fallback runs.
            if (!centerGrid.hasAreaSearch)
            {
                bool hasGrid = false;

                for (int i = 0, iCnt = centerGrid.Neighbours.Length; i < iCnt; ++i)
                {
                    if (centerGrid.NeighboursIndex[i] != -1 && centerGrid.Neighbours[i].hasAreaSearch)
                    {
                        centerGrid = centerGrid.Neighbours[i];
                        hasGrid = true;
                        break;
                    }
                }

                if (hasGrid)
                {
                    gs = centerGrid.m_areaGrids;
                }
            }
            else
            {
                gs = centerGrid.m_areaGrids;
            }

            if (gs != null)
            {
                // Scratch list of indices into gs to skip; a ChestController owner adds every grid
                // of its own shape.
                removeListStatic.Clear();
                if (m_Owner != null && m_Owner is ChestController)
                {
                    List<Grid> gridsInShape = m_Owner.Shape.GridsInShape;

                    for (int i = 0, iCnt = gs.Count; i < iCnt; ++i)
                    {
                        int index = gs[i].Index;

                        for (int j = 0, jCnt = gridsInShape.Count; j < jCnt; ++j)
                        {
                            Grid tempGrid = gridsInShape[j];
                            if (index == tempGrid.Index)
                            {
                                removeListStatic.Add(i);
                                break;
                            }
                        }
                    }
                }

                if (gs != null && gs.Count > 0)
                {
                    Vector3 center = bound.center;
                    // Radius is the length of the extents vector, so the circle reaches the
                    // square's corners: extents (2.5,0,2.5) give a squared radius of 12.5.
                    float radiusSqr = bound.extents.sqrMagnitude;

                    // Makes as many random draws as there are grids; draws that hit an excluded
                    // grid or fall outside the radius add nothing, the same grid may be drawn
                    // twice, and the loop stops once the list holds more than the item count.
                    for (int i = 0, iCnt = gs.Count; i < iCnt; ++i)
                    {
                        int selectIndex = UnityEngine.Random.Range(0, iCnt);

                        if (removeListStatic.size > 0)
                        {
                            bool isRepeat = false;
                            for (int j = removeListStatic.size - 1; j >= 0; --j)
                            {
                                if (selectIndex == removeListStatic.buffer[j])
                                {
                                    isRepeat = true;
                                    break;
                                }
                            }
                            if(isRepeat){
                                continue;
                            }
                        }
                        Vector3 pos = gs[selectIndex].PathFindPos;
                        if ((pos - center).sqrMagnitude > radiusSqr)
                        {
                            continue;
                        }
                        TargetPositions.Add(pos);
                        if (TargetPositions.size > treasureNum)
                        {
                            break;
                        }
                    }
                    // Any position at all is enough to skip the fallback.
                    if (TargetPositions.size != 0)
                        return;
                }
            }
        }

        List<Vector3> resGs;
        // Fallback: positions inside the bound in the current zone, passing the room's exits to
        // GridSystem.
        resGs = TELRIRELMainController.Instance.GridSystem.GetCircleIncludePositionsInCurrentZone(bound, TELRIRELMainController.Instance.Dungeon.CurrentRoom.Exits);
        removeListStatic.Clear();
        if (m_Owner != null && m_Owner is ChestController)
        {
            List<Grid> gridsInShape = m_Owner.Shape.GridsInShape;
            for (int i = 0, iCnt = resGs.Count; i < iCnt; ++i)
            {
                Vector3 gP =  resGs[i];
                for (int j = 0, jCnt = gridsInShape.Count; j < jCnt; ++j)
                {
                    Grid tempGrid = gridsInShape[j];
                    if (gP == tempGrid.Bound.center )
                    {
                        removeListStatic.Add(i);
                        break;
                    }
                }
            }
        }

        // Removes from the highest recorded index down, since indices were recorded ascending and
        // removing low ones first would shift the later ones.
        if (removeListStatic.size > 0)
        {
            for (int i = removeListStatic.size - 1; i >= 0; --i)
            {
                int index = removeListStatic.buffer[i];
                resGs.RemoveAt(index);
            }
        }

        // Too few spots: the area is doubled and the item count is drawn with replacement, so
        // spots may repeat and the chest-shape exclusion is not applied to this new list; if even
        // that yields nothing, TargetPositions stays empty.
        if (resGs.Count < treasureNum)
        {
            bound.extents *= 2;
            resGs = TELRIRELMainController.Instance.GridSystem.GetCircleIncludePositionsInCurrentZone(bound, TELRIRELMainController.Instance.Dungeon.CurrentRoom.Exits);
            if (resGs != null && resGs.Count > 0)
            {
                for (int i = 0; i < treasureNum; ++i)
                {
                    Vector3 pos = resGs[UnityEngine.Random.Range(0, resGs.Count)];
                    TargetPositions.Add(pos);
                }
            }
        }
        else
        {
            // Enough spots: each draw removes its pick, so every landing spot is distinct.
            for (int i = 0; i < treasureNum; ++i)
            {
                int selectIndex = UnityEngine.Random.Range(0, resGs.Count);
                Vector3 pos = resGs[selectIndex];
                resGs.RemoveAt(selectIndex);
                TargetPositions.Add(pos);

            }
        }
    }

    #endregion


    public void Register(TreasureObject treasureObject)
    {
        // Each TreasureObject adds itself here and is then seen by PickAllTreasure and the finish
        // check.
        treasureObjects.Add(treasureObject);
    }

    public void UnRegister(TreasureObject treasureObject)
    {
        // The manager finishes only when no object is left and the whole queue has been popped or
        // saved; then it leaves the room's list and, if bNeedDestroy, settles pending chest flags
        // and returns to the pool.
        treasureObjects.Remove(treasureObject);

        if (treasureObjects.Count != 0)
        {
            return;
        }

        if (treasureIDCount < m_qTreasureID.size)
        {
            return;
        }

        TELRIRELMainController.Instance.Dungeon.CurrentRoom.UnRegisterTreasureManagers(this);

        if (bNeedDestroy)
        {
            if (delayFinalOpenDoor == true)
            {
                SetChestDropFinished();
            }

            if (delayChestIn)
            {
                SetDropFinished();
            }

            DestroyThisAtChangingRoom();
        }
    }
    /// <summary>
    /// Scratch index list shared by all managers; each use in CalcTreasurePosition clears it first.
    /// </summary>
    static BetterList<int> removeListStatic = new BetterList<int>(32);
}

namespace GLib
{
    /// <summary>
    /// Tool: 명형령어 Parser
    /// </summary>
    public class GUtCmdLineParser
    {
        /// <summary>
        ///  명령어 인수 Class, 
        /// </summary>
        public class CCommand
        {
            #region Properties
            /// <summary>
            /// Command name: the first token of a separator-led segment.
            /// </summary>
            public string			m_sCommand = string.Empty;
            /// <summary>
            /// Tokens after the name, in order.
            /// </summary>
            public List<string>	m_arArgs = new List<string>();
            #endregion

            #region Method
            public CCommand() {}

            /// <summary>
            /// bstrArg: 찾을 인수의 str
            /// </summary>
            bool FindArgument(string arg)
            {
                int idx = 0;
                return FindArgument(arg, ref idx);
            }

            /// <summary>
            /// bstrArg: 찾을 인수의 str
            /// piIdx: out, 인수의 index
            /// </summary>
            bool FindArgument(string arg, ref int pIdx)
            {
                // Case-insensitive match by lowering both sides; returns the first hit and leaves
                // pIdx untouched when nothing matches.
                for(int i = 0; i < m_arArgs.Count; ++i)
                {
                    if(m_arArgs[i].ToLower() == arg.ToLower())
                    {
                        pIdx = i;
                        return true;
                    }
                }

                return false;
            }

            public string ToLine()
            {
                // Rebuilds "name arg1 arg2"; arguments that came from quotes are written without
                // their quotes.
                string sRet = m_sCommand;

                for(int i = 0; i < m_arArgs.Count; ++i)
                {
                    sRet += " ";
                    sRet += m_arArgs[i];
                }

                return sRet;
            }
            #endregion
        }

        #region Properties
        /// <summary>
        /// Plain arguments found outside any command segment.
        /// </summary>
        public List<string>			m_sArgs		= new List<string>();
        /// <summary>
        /// Commands in parse order.
        /// </summary>
        public List<CCommand>	m_sCmds		= new List<CCommand>();
        /// <summary>
        /// Holds the line last given to Parse, or the last segment once _ParseCommand has run.
        /// </summary>
        public string				m_sOrgString	= string.Empty;
        /// <summary>
        /// Separator ToLine writes before each command; both Parse overloads set it.
        /// </summary>
        public char				m_cSpChar		= '-';
        #endregion
        public GUtCmdLineParser() { }


        /// <summary>
        /// sLine: 분석할 명령어 str
        /// cCmdsp: (Default: '-') Command 인식 구분자
        /// </summary>
        public void Parse(string sLine, char cCmdsp)
        {
            // Null is read as an empty line; results are appended to m_sArgs and m_sCmds, which
            // are never cleared, so repeated calls add up.
            if(sLine == null) sLine = string.Empty;

            m_cSpChar = cCmdsp;
            m_sOrgString = sLine;
            string sBuf = string.Empty;
            int i = 0;

            while(i < sLine.Length)
            {
                char c = sLine[i];

                if(c == '"')
                {
                    int nIdx = 0;
                    // Double-quoted text becomes one argument; StringReadUntil reports where it
                    // stopped in nIdx and scanning resumes one past that. Empty quotes add
                    // nothing.
                    string sString = Utility.StringReadUntil(sLine, i+1, '"', ref nIdx);
                    if(sString != string.Empty)
                    {
                        m_sArgs.Add(sString);
                    }
                    i = nIdx;
                    ++i;				
                }
                else if(c == '\'')
                {			
                    int nIdx = 0;
                    // Single quotes use StringReadUntilEx instead; an empty result is dropped the
                    // same way.
                    string sString = Utility.StringReadUntilEx(sLine, i+1, '\'', ref nIdx);
                    if (sString != string.Empty)
                    {
                        m_sArgs.Add(sString);
                    }
                    i = nIdx;
                    ++i;
                }
                else if(c == cCmdsp && sBuf == string.Empty)
                {
                    int nIdx = 0;
                    // A separator at the start of a token opens a command read up to the next
                    // separator; i moves to the index StringReadUntil reports, without the extra
                    // step the quote branches take.
                    string sString = Utility.StringReadUntil(sLine, i+1, cCmdsp, ref nIdx);
                    if (sString != string.Empty)
                    {
                        _ParseCommand(sString);
                    }
                    i = nIdx;
                }
                else if(c == ' ')
                {
                    // A space ends the token even when it is empty, so two spaces in a row, or a
                    // space right after a closing quote, add an empty argument.
                    m_sArgs.Add(sBuf);
                    sBuf = string.Empty;
                    ++i;
                }
                else
                {
                    sBuf += c;
                    ++i;
                }
            }
            // A trailing token with no space after it is kept.
            if (sBuf != string.Empty)
            {
                m_sArgs.Add(sBuf);
            }
        }
        /// <summary>
        /// iArgc: argc param, C#에서는 args[].Length를 사용해도 됨
        /// cArgv: argv param
        /// cCmdsp: (Default: '-') Command 인식 구분자
        /// </summary>
        public void Parse(int iArgc, string[] cArgv, char cCmdsp)
        {
            // Rebuilds one line: entries starting with the separator are appended as they are,
            // others wrapped in double quotes, with nothing in between, so {"-x","a"} becomes
            // -x"a"; the string Parse then splits it.
            if(iArgc <= 0) return;

            m_cSpChar = cCmdsp;

            string str = string.Empty;
            // make util string
            for(int i = 0; i < iArgc; i++)
            {
                if(cArgv[i][0] == cCmdsp)
                {
                    str += cArgv[i];
                }
                else
                {
                    str += '"';
                    str += cArgv[i];
                    str += '"';
                }
            }
            Parse(str, cCmdsp);
        }

        public string ToLine()
        {
            // Plain arguments first, then each command prefixed by m_cSpChar, every piece followed
            // by a space, so a non-empty result ends in a space.
            string sRet = string.Empty;

            for(int i = 0; i < m_sArgs.Count; ++i)
            {
                sRet += m_sArgs[i];
                sRet += " ";
            }
            for(int i = 0; i < m_sCmds.Count; ++i)
            {
                sRet += m_cSpChar;
                sRet += m_sCmds[i].ToLine();
                sRet += " ";
            }

            return sRet;
        }

        /// <summary>
        /// indexOf와 근사함, 명령어에 대한 index가 필요한 경우..
        /// sCmd: 찾을 속성값 ex> -x
        /// </summary>
        public CCommand FindCommand(string sCmd)
        {
            // Case-sensitive match on the stored name, which Parse reads from after the separator;
            // the first hit is returned, null if none.
            for(int i = 0; i < m_sCmds.Count; ++i)
            {
                if(m_sCmds[i].m_sCommand == sCmd)
                {
                    return m_sCmds[i];
                }
            }

            return null;
        }
        void _ParseCommand(string sLine)
        {
            // Splits one command segment: the first token closed by a space or comma is the name,
            // later tokens are arguments, and quoted text always becomes an argument, even before
            // a name is set.
            CCommand cmd = new CCommand();

            m_sOrgString = sLine;
            string sBuf = string.Empty;
            int i = 0;
            bool bEmptyCmd = true;

            for(; i < sLine.Length; ++i)
            {
                char c = sLine[i];
                if(c == '"')
                {
                    int nIdx = 0;
                    string sString = Utility.StringReadUntil(sLine, i+1, '"', ref nIdx);
                    if(sString != string.Empty)
                    {
                        cmd.m_arArgs.Add(sString);
                    }
                    i = nIdx;
                    ++i;				
                }
                else if(c == '\'')
                {			
                    int nIdx = 0;
                    string sString = Utility.StringReadUntil(sLine, i+1, '\'', ref nIdx);
                    if (sString != string.Empty)
                    {
                        cmd.m_arArgs.Add(sString);
                    }
                    i = nIdx;
                    ++i;
                }
                else if(c == ' ' || c == ',')
                {
                    // The first closed token becomes the name even if empty; "x,1 2" gives name x
                    // with arguments 1 and 2.
                    if(bEmptyCmd == true)
                    {
                        cmd.m_sCommand = sBuf;
                        bEmptyCmd = false;
                    }
                    else
                    {
                        cmd.m_arArgs.Add(sBuf);
                    }
                    sBuf = string.Empty;
                }
                else
                {
                    sBuf += c;
                }
            }

            // The last token becomes the name if none was set yet, otherwise it is kept as an
            // argument.
            if(sBuf != string.Empty)
            {
                if(bEmptyCmd == true)
                {
                    cmd.m_sCommand = sBuf;
                }
                else
                {
                    cmd.m_arArgs.Add(sBuf);
                }
            }

            // Every call adds exactly one command, even one with an empty name.
            m_sCmds.Add(cmd);
        }
    }
}
