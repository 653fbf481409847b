/*
 * Saves an in-progress dungeon fight to Unity PlayerPrefs and reads it back so the run can be
 * resumed. Saving starts from the fight controller passed to InitializeFightingController. SetData
 * snapshots the party and room-cache state, SaveFightingData writes the dungeon position keys, the
 * room-object writers store treasures, chests, dungeon objects and traps, and the drop data
 * manager is handed this controller to save drops and the collection. Loading runs as three
 * separately flagged steps (LoadDungeonInfo, LoadFightingDropData, LoadRoomCachesData) that read
 * the same key layouts back. Each collection is stored as a count key plus one JSON string per
 * element, and DeleteAllDatas walks those counts to remove every element key.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using Game;
using System;
using FightingBehavior;


/// <summary>
/// MonoBehaviour that owns the save state. Most save and load methods either return early or
/// dereference m_Fight, so InitializeFightingController has to run before them.
/// </summary>
public class PlayerPrefController : MonoBehaviour {

	/// <summary>
	/// Becomes true once a save is written. Awake also sets it when a DungeonID key is left over
	/// from an earlier session. ClearData resets it.
	/// </summary>
	public bool Saved = false;
	
	/// <summary>
	/// Snapshot of the party. SetData rebuilds it from the live team before saving,
	/// LoadCharacterData fills it from PlayerPrefs, and RestorePCs searches it by HeroID.
	/// </summary>
	private List <CharacterData> Characters = new List<CharacterData>();
    /// <summary>
    /// Within this class it is only ever cleared, in ClearData.
    /// </summary>
    private List<CharacterData> enemyCharacters = new List<CharacterData>();
	/// <summary>
	/// -1 means no team group has been captured yet. SaveFightingData skips the team key while it
	/// stays -1.
	/// </summary>
	public int TeamIndex = -1;

    /// <summary>
    /// Filled by LoadDungeonData. Each field keeps its current value when its key is absent.
    /// </summary>
    public string LoadedAccountID = string.Empty;
	public string LoadedDungeonID = string.Empty;
	public string LoadedRoomID = string.Empty;
	public string LoadedEntryExit = string.Empty;
	public string LoadedRoundID = string.Empty;

    /// <summary>
    /// These flags are static, so every instance shares them and they outlive any single
    /// controller. Each load step sets its own flag, and SaveData and ClearData reset all three.
    /// </summary>
    private static bool dungeonInfoLoaded = false;
    private static bool fightingDropLoaded = false;
    private static bool roomCachesLoaded = false;

    /// <summary>
    /// Reads true as soon as any one of the three load steps has run, not only when all have. For
    /// example, after LoadDungeonInfo alone it is already true.
    /// </summary>
    public bool Loaded
    {
        get 
        {
            bool value = dungeonInfoLoaded || fightingDropLoaded || roomCachesLoaded;
            return value;
        }
    }

    /// <summary>
    /// The fight controller that every save and load reads from. InitializeFightingController sets
    /// it, and ClearData nulls it when clearController is true.
    /// </summary>
    public TELRIRELMainController m_Fight;

    public bool IntoGoblinShowed = false;

    void Awake()
    {
        // Only the presence of the dungeon key is checked here; nothing is loaded yet.
        if (PlayerPrefs.HasKey(PlayerPrefsKey.DungeonID))
        {
            Saved = true;
        }
    }

    /// <summary>
    /// Runs on every OnChangeRoom event. Order matters: state is saved first, then the round ID is
    /// removed, so a resume after a room change finds no round. CanSave is turned off last, which
    /// makes OnApplicationQuitSave skip its full save until CanSave is set again.
    /// </summary>
    private void SaveOnChangeRoom()
    {
        // Full data is saved only for server fights outside PvP and ARAM modes.
        if (m_Fight.IsUsingServer && !m_Fight.IsPVPmode && !m_Fight.IsARAMmode)
        {
            SaveData();
        }

        // The timer is saved for every server fight, PvP and ARAM included.
        if (m_Fight.IsUsingServer)
        {
            SaveTime();
        }

        ClearRoundID();
        m_Fight.CanSave = false;
    }

    /// <summary>
    /// Each call adds another SaveOnChangeRoom handler to the event. Calling it twice with the same
    /// controller therefore saves twice per room change.
    /// </summary>
    public void InitializeFightingController(TELRIRELMainController controller)
    {
        m_Fight = controller;
        m_Fight.OnChangeRoom += SaveOnChangeRoom;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

	/// <summary>
	/// Returns true, and sets the static flag, only when the dungeon, room and entry/exit IDs all
	/// came back non-empty.
	/// </summary>
	public bool LoadDungeonInfo()
	{
        if (LoadDungeonData())
        {
            dungeonInfoLoaded = true;
            return true;
        }

        return false;
	}

    /// <summary>
    /// Without m_Fight it returns without setting the flag. Otherwise the flag is set after
    /// LoadPlayerPref returns, whatever that found in PlayerPrefs.
    /// </summary>
    public void LoadFightingDropData()
    {
        if (m_Fight == null) return;
        LoadPlayerPref();
        fightingDropLoaded = true;
    }

    /// <summary>
    /// Same guard as LoadFightingDropData. The flag is set once caches and room objects have been
    /// read.
    /// </summary>
    public void LoadRoomCachesData()
    {
        if (m_Fight == null) return;
        LoadRoomCaches();
        roomCachesLoaded = true;
    }

    /// <summary>
    /// Saves without the round ID and stores the object data of every room. Guild battles are never
    /// saved through this path.
    /// </summary>
    public void SaveData()
    {
        if (m_Fight == null) return;
        if (m_Fight.eBattleType == BattleType.Guild) return;

        SavePlayerPref(false);

        // All three static loaded flags are cleared after a save, so Loaded reads false until a
        // load step runs again.
        dungeonInfoLoaded = false;
        fightingDropLoaded = false;
        roomCachesLoaded = false;
    }

    /// <summary>
    /// The fuller save used by OnApplicationQuitSave. Unlike SaveData, it writes the round ID,
    /// stores only the current room's objects and also saves the timer.
    /// </summary>
    public void SaveFightingData()
    {
        if (m_Fight == null) return;
        // SetData runs first because SaveFightingData writes from Characters and TeamIndex, which
        // it fills.
        SetData();
        SaveFightingData(true);
        SaveCurrentRoomObjectDatas();
        SaveTime();
        if (m_Fight.IsUsingServer)
        {
            // For server fights the order is fixed: drop data, then room treasures, then the drop
            // collection.
            m_Fight.DropDataManager.SaveDropData(this);
            // The drops still queued in the room's treasure managers (taken out of its shares) go into the collection.
            m_Fight.Dungeon.CurrentRoom.SaveTreasures(true);
            m_Fight.DropDataManager.SaveDropCollection(this);
        }
        Saved = true;
    }

    /// <summary>
    /// Clears the saved run but keeps the round ID, the fight controller reference, the timer and
    /// the win flag.
    /// </summary>
    public static void ClearDataInFighting()
    {
        DeleteAllDatas(false, false);
    }

    /// <summary>
    /// Clears everything, including the round ID, timer and win flag, and also drops the fight
    /// controller reference.
    /// </summary>
    public static void ClearAllData()
    {
        DeleteAllDatas(true, true);
    }

    /// <summary>
    /// Copies saved HP, MP and UC onto the live party, but only for server fights. For each live PC
    /// it looks for the saved entry with the same HeroID. If there is none, or its position is not
    /// below pcs.Count, that PC is left as it is. Otherwise ChangePCAtInit receives the live index
    /// and the saved position before any stats are applied.
    /// </summary>
    public void RestorePCs(List<IController> pcs)
	{
		if (m_Fight == null || m_Fight.IsUsingServer == false) return;
		
		for (int i=0; i<pcs.Count; i++)
		{
			// -1 means no saved entry with a matching HeroID has been found yet.
			int index = -1;
			
			int HeroID = pcs[i].CharAttr.HeroID;
			for (int j=0; j<Characters.Count; j++)
			{
				if(HeroID == Characters[j].HeroID)
				{
					index = j;
					break;
				}
			}
			
			// Example: with 3 live PCs, a HeroID found at saved position 4 gives 4 ≥ 3, so this PC
			// is skipped.
			if (index < 0 || index >= pcs.Count) continue;
			
			m_Fight.ChangePCAtInit(i, index);
			CharacterData data = Characters[i];
			pcs[i].CharAttr.SetHP(data.HP);
			pcs[i].CharAttr.MP = data.MP;
			pcs[i].CharAttr.UC = data.UC;
			(pcs[i] as PCController).UpdateCurrentHUDStatus();
			
			if (pcs[i].IsDead) (pcs[i] as PCController).SetHUDDead(true);

            // SetData saves -1 for members that carry no mercenary count. Only entries that
            // carried one overwrite MercenaryUseCount, so the last such entry in the loop decides
            // the value.
            if (data.TimeLeft != -1)
            {
                BattleInfo.Instance.MercenaryUseCount = data.TimeLeft;
            }
        }
		
	}

    /// <summary>
    /// Stores the HUD's already-won flag as 1 or 0.
    /// </summary>
    void SaveResult()
    {
        PlayerPrefs.SetInt(PlayerPrefsKey.FAllreadyWin, m_Fight.GameUI.m_ctrl.HUD_LevelInfo.allreadyWin ? 1 : 0);
    }

	/// <summary>
	/// Does nothing unless the fight has a timer. The HUD's seconds value is stored as it is.
	/// </summary>
	public void SaveTime()
	{
		if (FightingBehavior.Manager.Instance.haveTiming == false) return;

        PlayerPrefs.SetInt(PlayerPrefsKey.FTiming, m_Fight.GameUI.m_ctrl.HUD_LevelInfo.Second);
	}

	/// <summary>
	/// Rebuilds Characters from the live PC team. Through SetRoomCaches it also writes room-cache
	/// state straight into PlayerPrefs, so calling it changes stored data, not only the in-memory
	/// snapshot.
	/// </summary>
	private void SetData()
	{
		if (m_Fight == null) return;
        // Clearing first means the snapshot always matches the current team size, never a longer
        // earlier list.
        Characters.Clear();
        for (int n = 0; n < m_Fight.iCtrlManager.PCTeam.Count; n++)
        {
            PCController pc = m_Fight.iCtrlManager.PCTeam[n] as PCController;
            CharacterAttribute attr = pc.CharAttr;
            // Only the first PlayerTeam.Count members get the mercenary use count; the rest keep
            // -1. Example: a PlayerTeam of 2 and a PCTeam of 3 gives counts [c, c, -1].
            int mercCount = -1;
            if (n < TELRIRELMainController.Instance.iCtrlManager.PlayerTeam.Count)
            {
                mercCount = BattleInfo.Instance.MercenaryUseCount;
            }
            // Arrow is saved as -1 for characters whose MaxArrow is 0 or less.
            Characters.Add(new CharacterData(attr.HeroID, attr.HP, attr.MP, attr.UC, attr.MaxArrow > 0 ? attr.Arrow : -1, mercCount));
        }

        // Captured here so that SaveFightingData can write the team key.
        TeamIndex = BattleInfo.Instance.teamGroupID;

        // The current room's wave-done state is passed in, so it is saved as one more cache entry
        // when its wave is finished.
        SetRoomCaches(m_Fight.Dungeon.RoomsCaches, m_Fight.Dungeon.CurrentRoom.RoomID, m_Fight.Dungeon.CurrentRoom.IsWaveDone);
	}

	/// <summary>
	/// Copies each key that is present into its Loaded field. Absent keys leave the field
	/// unchanged, so values from an earlier load remain until ClearData empties them.
	/// </summary>
	private bool LoadDungeonData()
	{
        if (PlayerPrefs.HasKey(PlayerPrefsKey.LastAccountID))
        {
            LoadedAccountID = PlayerPrefs.GetString(PlayerPrefsKey.LastAccountID);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.DungeonID))
        {
            LoadedDungeonID = PlayerPrefs.GetString(PlayerPrefsKey.DungeonID);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.DungeonRoom))
        {
            LoadedRoomID = PlayerPrefs.GetString(PlayerPrefsKey.DungeonRoom);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.EntryExitName))
        {
            LoadedEntryExit = PlayerPrefs.GetString(PlayerPrefsKey.EntryExitName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.RoundID))
        {
            LoadedRoundID = PlayerPrefs.GetString(PlayerPrefsKey.RoundID);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.IntoGoblinShowed))
        {
            IntoGoblinShowed = PlayerPrefs.GetInt(PlayerPrefsKey.IntoGoblinShowed) == 1 ? true : false;
        }

        // The dungeon, room and entry/exit IDs are required; the round and account IDs may be
        // missing. Inside a battle, a missing required ID goes to LoadingDataError, which clears
        // all saved data.
        if (string.IsNullOrEmpty(LoadedDungeonID) || string.IsNullOrEmpty(LoadedRoomID) || string.IsNullOrEmpty(LoadedEntryExit))
		{
            if (BattleInfo.Instance.inBattle)
            {
                LoadingDataError("Save Data Error!");
            }
			return false;
		}

        return true;
	}

    /// <summary>
    /// Clears both the loaded copy and the stored key, so a later LoadDungeonData finds no round.
    /// </summary>
    public void ClearRoundID()
    {
        LoadedRoundID = string.Empty;

        if (PlayerPrefs.HasKey(PlayerPrefsKey.RoundID))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.RoundID);
        }
    }

	/// <summary>
	/// The team group ID goes straight into BattleInfo rather than into TeamIndex. Characters is
	/// cleared only when a saved count exists, so with no saved party the previous list stays.
	/// </summary>
	private void LoadCharacterData()
	{
        if (PlayerPrefs.HasKey(PlayerPrefsKey.TeamName))
        {
            BattleInfo.Instance.teamGroupID = PlayerPrefs.GetInt(PlayerPrefsKey.TeamName);
        }

        int count = 0;
        if (PlayerPrefs.HasKey(PlayerPrefsKey.CharacterName + PlayerPrefsKey.ListCountName))
        {
            Characters.Clear();

            count = PlayerPrefs.GetInt(PlayerPrefsKey.CharacterName + PlayerPrefsKey.ListCountName);
            for (int i = 0; i < count; i++)
            {
                // Keys follow the pattern CharacterName+IndexName+i, which SaveFightingData
                // writes.
                string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.CharacterName + PlayerPrefsKey.IndexName + i);
                Dictionary<string, object> dict = StringToDict(jsonData);

                // Entries that fail to parse are skipped. The list can then be shorter than the
                // stored count, while each kept entry still gets its stored index i.
                if (dict != null)
                {
                    Characters.Add(new CharacterData(dict, i));
                }
            }
        }
	}

	/// <summary>
	/// Reads every drop category back into the fight's DropDataManager, using the same key layouts
	/// as SetDropData. A flat category is one JSON object keyed name+IndexName+i. A nested category
	/// has a count key name+ListCountName, one JSON object per inner list at name+ListCountName+i,
	/// and item keys name+IndexName+i+IndexName+j. It is only called for server fights.
	/// </summary>
	private void LoadDropData()
	{
        //load itemLeft
        if (PlayerPrefs.HasKey(PlayerPrefsKey.itemLeftName))
        {
            string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.itemLeftName);
            Dictionary<string, object> dict = StringToDict(jsonData);
            if (dict != null)
            {
                // The array is sized to the number of stored keys, and element i comes from key
                // itemLeftName+IndexName+i. Deserialized numbers come back boxed, so each is
                // turned to text and parsed as an int.
                m_Fight.DropDataManager.itemLeft = new int[dict.Count];
                for (int i = 0; i < dict.Count; i++)
                {
					m_Fight.DropDataManager.itemLeft[i] = int.Parse(dict[PlayerPrefsKey.itemLeftName + PlayerPrefsKey.IndexName + i].ToString());
                }
            }
        }

        //load moneyLeft
        if (PlayerPrefs.HasKey(PlayerPrefsKey.moneyLeftName))
        {
            string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.moneyLeftName);
            Dictionary<string, object> dict = StringToDict(jsonData);
            if (dict != null)
            {
                // Same layout and parsing as itemLeft.
                m_Fight.DropDataManager.moneyLeft = new int[dict.Count];
                for (int i = 0; i < dict.Count; i++)
                {
					m_Fight.DropDataManager.moneyLeft[i] = int.Parse(dict[PlayerPrefsKey.moneyLeftName + PlayerPrefsKey.IndexName + i].ToString());
                }
            }
        }

        //load stageDrop
        if (PlayerPrefs.HasKey(PlayerPrefsKey.stageDropName))
        {
            string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.stageDropName);
            Dictionary<string, object> dict = StringToDict(jsonData);
            if (dict != null)
            {
                // Indexes 0 to Count-1 are walked and each key is checked, so items are added in
                // index order and any missing index is skipped.
                for (int i = 0; i < dict.Count; i++)
                {
                    if (dict.ContainsKey(PlayerPrefsKey.stageDropName + PlayerPrefsKey.IndexName + i))
                    {
                        Dictionary<string, object> itemData = dict[PlayerPrefsKey.stageDropName + PlayerPrefsKey.IndexName + i] as Dictionary<string, object>;
                        if (itemData != null)
                        {
                            m_Fight.DropDataManager.AddDropByType(DropManager.DropType.stageDrop, itemData);
                        }
                    }
                }
            }
        }
        //load levelDrop
        if (PlayerPrefs.HasKey(PlayerPrefsKey.levelDropName))
        {
            string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.levelDropName);
            Dictionary<string, object> dict = StringToDict(jsonData);
            if (dict != null)
            {
                for (int i = 0; i < dict.Count; i++)
                {
                    if (dict.ContainsKey(PlayerPrefsKey.levelDropName + PlayerPrefsKey.IndexName + i))
                    {
                        Dictionary<string, object> itemData = dict[PlayerPrefsKey.levelDropName + PlayerPrefsKey.IndexName + i] as Dictionary<string, object>;
                        if (itemData != null)
                        {
                            m_Fight.DropDataManager.AddDropByType(DropManager.DropType.levelDrop, itemData);
                        }
                    }
                }
            }
        }
        // The stage's item count goes with its restored drops (the resumed instance carries none).
        m_Fight.DropDataManager.itemCount = m_Fight.DropDataManager.stageDrop.Count + m_Fight.DropDataManager.levelDrop.Count;
        //load objectDrop
        if (PlayerPrefs.HasKey(PlayerPrefsKey.objectDropName))
        {
            string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.objectDropName);
            Dictionary<string, object> dict = StringToDict(jsonData);
            if (dict != null)
            {
                for (int i = 0; i < dict.Count; i++)
                {
                    if (dict.ContainsKey(PlayerPrefsKey.objectDropName + PlayerPrefsKey.IndexName + i))
                    {
                        Dictionary<string, object> itemData = dict[PlayerPrefsKey.objectDropName + PlayerPrefsKey.IndexName + i] as Dictionary<string, object>;
                        if (itemData != null)
                        {
                            m_Fight.DropDataManager.AddDropByType(DropManager.DropType.objectDrop, itemData);
                        }

                    }
                }
            }
        }
        //load ChestDrop
        int count = 0;
        // Each saved chest is its own JSON object. A chest saved with no items comes back as an
        // empty object, which still registers a chest through AddEmptyChestDrop. Non-empty chests
        // pass chest index i along with every item.
        if (PlayerPrefs.HasKey(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.ListCountName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.ListCountName);
            for (int i = 0; i < count; i++)
            {
                string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.ListCountName + i);
                Dictionary<string, object> dict = StringToDict(jsonData);
                if (dict != null)
                {
                    if (dict.Count == 0)
                    {
                        m_Fight.DropDataManager.AddEmptyChestDrop();
                    }
                    for (int j = 0; j < dict.Count; j++)
                    {
                        // The inner key repeats the chest index, so the item keys of chest i
                        // cannot clash with those of any other chest.
                        if (dict.ContainsKey(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j))
                        {
                            Dictionary<string, object> itemData = dict[PlayerPrefsKey.ChestDropName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j] as Dictionary<string, object>;
                            if (itemData != null)
                            {
                                m_Fight.DropDataManager.AddDropByType(DropManager.DropType.ChestDrop, itemData, i);
                            }
                        }
                    }
                }
            }
        }

        //load EachChestData
        if (PlayerPrefs.HasKey(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.ListCountName))
        {
            // Same per-list layout as chest drops. AddEmptyEachChestDrop handles empty lists and
            // AddEachChestDrop handles items.
            count = PlayerPrefs.GetInt(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.ListCountName);
            for (int i = 0; i < count; i++)
            {
                string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.ListCountName + i);
                Dictionary<string, object> dict = StringToDict(jsonData);
                if (dict.Count == 0)
                {
                    m_Fight.DropDataManager.AddEmptyEachChestDrop();
                }
                else if (dict != null)
                {
                    for (int j = 0; j < dict.Count; j++)
                    {
                        if (dict.ContainsKey(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j))
                        {
                            Dictionary<string, object> itemData = dict[PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j] as Dictionary<string, object>;
                            if (itemData != null)
                            {
                                m_Fight.DropDataManager.AddEachChestDrop(itemData, i);
                            }
                        }
                    }
                }
            }
        }

        //load eliteDrop
        if (PlayerPrefs.HasKey(PlayerPrefsKey.eliteDropName))
        {
            string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.eliteDropName);
            Dictionary<string, object> dict = StringToDict(jsonData);
            if (dict != null)
            {
                for (int i = 0; i < dict.Count; i++)
                {
                    if (dict.ContainsKey(PlayerPrefsKey.eliteDropName + PlayerPrefsKey.IndexName + i))
                    {
                        Dictionary<string, object> itemData = dict[PlayerPrefsKey.eliteDropName + PlayerPrefsKey.IndexName + i] as Dictionary<string, object>;
                        if (itemData != null)
                        {
                            m_Fight.DropDataManager.AddDropByType(DropManager.DropType.eliteDrop, itemData);
                        }

                    }
                }
            }
        }
        //load bossDrop
        if (PlayerPrefs.HasKey(PlayerPrefsKey.bossDropName))
        {
            string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.bossDropName);
            Dictionary<string, object> dict = StringToDict(jsonData);
            if (dict != null)
            {
                for (int i = 0; i < dict.Count; i++)
                {
                    if (dict.ContainsKey(PlayerPrefsKey.bossDropName + PlayerPrefsKey.IndexName + i))
                    {
                        Dictionary<string, object> itemData = dict[PlayerPrefsKey.bossDropName + PlayerPrefsKey.IndexName + i] as Dictionary<string, object>;
                        if (itemData != null)
                        {
                            m_Fight.DropDataManager.AddDropByType(DropManager.DropType.bossDrop, itemData);
                        }

                    }
                }
            }
        }
        //load intoGoblinDrop
        if (PlayerPrefs.HasKey(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.ListCountName))
        {
            // Same per-list layout as chest drops, using the goblin drop keys and
            // AddEmptyIntoGoblinDrop.
            count = PlayerPrefs.GetInt(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.ListCountName);
            for (int i = 0; i < count; i++)
            {
                string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.ListCountName + i);
                Dictionary<string, object> dict = StringToDict(jsonData);
                if (dict.Count == 0)
                {
                    m_Fight.DropDataManager.AddEmptyIntoGoblinDrop();
                }
                else if (dict != null)
                {
                    for (int j = 0; j < dict.Count; j++)
                    {
                        if (dict.ContainsKey(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j))
                        {
                            Dictionary<string, object> itemData = dict[PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j] as Dictionary<string, object>;
                            if (itemData != null)
                            {
                                m_Fight.DropDataManager.AddDropByType(DropManager.DropType.intoGoblinDrop, itemData, i);
                            }
                        }
                    }
                }
            }
        }

        //load specChestDrop
        if (PlayerPrefs.HasKey(PlayerPrefsKey.specChestDropName))
        {
            string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.specChestDropName);
            Dictionary<string, object> dict = StringToDict(jsonData);
            if (dict != null)
            {
                for (int i = 0; i < dict.Count; i++)
                {
                    if (dict.ContainsKey(PlayerPrefsKey.specChestDropName + PlayerPrefsKey.IndexName + i))
                    {
                        Dictionary<string, object> itemData = dict[PlayerPrefsKey.specChestDropName + PlayerPrefsKey.IndexName + i] as Dictionary<string, object>;
                        if (itemData != null)
                        {
                            m_Fight.DropDataManager.AddDropByType(DropManager.DropType.specChestDrop, itemData);
                            // specChestIn is switched on once any special-chest item has been
                            // restored.
                            if (!m_Fight.DropDataManager.specChestIn)
                            {
                                m_Fight.DropDataManager.specChestIn = true;
                            }
                        }

                    }
                }
            }
        }

        //load eliteTempDrop
        if (PlayerPrefs.HasKey(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayCountName))
        {
            // Elite temp drops use ArrayCountName and ArrayName instead of ListCountName.
            // SetEliteTempDropLength receives the stored count before AddEliteTempDrop fills any
            // slot i.
            count = PlayerPrefs.GetInt(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayCountName);
            m_Fight.DropDataManager.SetEliteTempDropLength(count);
            for (int i = 0; i < count; i++)
            {
                string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayName + i);

                Dictionary<string, object> dict = StringToDict(jsonData);
                if (dict != null)
                {
                    for (int j = 0; j < dict.Count; j++)
                    {
                        if (dict.ContainsKey(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayName + i + PlayerPrefsKey.IndexName + j))
                        {
                            Dictionary<string, object> itemData = dict[PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayName + i + PlayerPrefsKey.IndexName + j] as Dictionary<string, object>;
                            if (itemData != null)
                            {
                                m_Fight.DropDataManager.AddEliteTempDrop(itemData, i);
                            }
                        }
                    }
                }
            }
        }

        //load guildDrop
        if (PlayerPrefs.HasKey(PlayerPrefsKey.guildDropName + PlayerPrefsKey.ListCountName))
        {
            // Same per-list layout as chest drops, using the guild drop keys and
            // AddEmptyGuildDrop.
            count = PlayerPrefs.GetInt(PlayerPrefsKey.guildDropName + PlayerPrefsKey.ListCountName);
            for (int i = 0; i < count; i++)
            {
                string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.guildDropName + PlayerPrefsKey.ListCountName + i);
                Dictionary<string, object> dict = StringToDict(jsonData);
                if (dict != null)
                {
                    if (dict.Count == 0)
                    {
                        m_Fight.DropDataManager.AddEmptyGuildDrop();
                    }
                    for (int j = 0; j < dict.Count; j++)
                    {
                        if (dict.ContainsKey(PlayerPrefsKey.guildDropName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j))
                        {
                            Dictionary<string, object> itemData = dict[PlayerPrefsKey.guildDropName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j] as Dictionary<string, object>;
                            if (itemData != null)
                            {
                                m_Fight.DropDataManager.AddDropByType(DropManager.DropType.guildDrop, itemData, i);
                            }
                        }
                    }
                }
            }
        }
	}

    /// <summary>
    /// Writes the dungeon position keys. A TeamIndex of -1 or an empty Characters list is skipped,
    /// which leaves any earlier stored values in place.
    /// </summary>
    private void SaveFightingData(bool saveRound)
    {
        if (TeamIndex != -1)
        {
            PlayerPrefs.SetInt(PlayerPrefsKey.TeamName, TeamIndex);
        }

        if (Characters.Count > 0)
        {
            // The count covers every character, even one whose JSON comes back empty and is not
            // written below.
            PlayerPrefs.SetInt(PlayerPrefsKey.CharacterName + PlayerPrefsKey.ListCountName, Characters.Count);
            for (int i = 0; i < Characters.Count; i++)
            {
                string jsonData = DictToString(Characters[i].ToData(i));
                if (!string.IsNullOrEmpty(jsonData))
                {
                    PlayerPrefs.SetString(PlayerPrefsKey.CharacterName + PlayerPrefsKey.IndexName + i, jsonData);
                }
            }
        }

        // The account label is stored only for server fights.
        if (m_Fight.IsUsingServer)
        {
            PlayerPrefs.SetString(PlayerPrefsKey.LastAccountID, Main.Instance.PlayerUniqueLabel);
        }

        PlayerPrefs.SetString(PlayerPrefsKey.DungeonID, m_Fight.Dungeon.DungeonID);
        PlayerPrefs.SetString(PlayerPrefsKey.DungeonRoom, m_Fight.Dungeon.CurrentRoom.RoomID);
        PlayerPrefs.SetString(PlayerPrefsKey.EntryExitName, m_Fight.entryExitID);
        // SaveData passes false here, so a room-change save never writes a round.
        if (saveRound)
        {
            PlayerPrefs.SetString(PlayerPrefsKey.RoundID, m_Fight.Round.ToString());
        }

        // Stored as 1 or 0; LoadDungeonData compares it against 1.
        PlayerPrefs.SetInt(PlayerPrefsKey.IntoGoblinShowed, m_Fight.Dungeon.IntoGoblineAlreadyShows ? 1 : 0);
    }

    /// <summary>
    /// Stores every treasure, chest and dungeon-object list the fight holds, each as a count key
    /// plus one JSON string per entry. Dungeon objects are lists of lists, so each inner list gets
    /// its own count key name+ListCountName+i and item keys name+IndexName+i+IndexName+j.
    /// </summary>
    private void SaveRoomObjectDatas()
    {
        List<DungeonRoomObjectData> treasureData = m_Fight.TreasureObjectData;
        int count = treasureData.Count;
        PlayerPrefs.SetInt(PlayerPrefsKey.RoomObjectDataTreasureName, count);
        for (int i = 0; i < count; i++)
        {
            string jsonData = DictToString(treasureData[i].ToData());
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.RoomObjectDataTreasureName + PlayerPrefsKey.ListCountName + i, jsonData);
            }
        }

        List<DungeonRoomObjectData> chestData = m_Fight.ChestData;
        count = chestData.Count;
        PlayerPrefs.SetInt(PlayerPrefsKey.RoomObjectDataChestName, count);
        for (int i = 0; i < count; i++)
        {
            string jsonData = DictToString(chestData[i].ToData());
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.RoomObjectDataChestName + PlayerPrefsKey.ListCountName + i, jsonData);
            }
        }

        List<List<DungeonRoomObjectData>> dObjectData = m_Fight.DObjectData;
        count = dObjectData.Count;
        PlayerPrefs.SetInt(PlayerPrefsKey.RoomObjectDataDobjectName, count);
        for (int i = 0; i < count; i++)
        {
            int subCount = dObjectData[i].Count;
            PlayerPrefs.SetInt(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.ListCountName + i, subCount);
            for (int j = 0; j < subCount; j++)
            {
                string jsonData = DictToString(dObjectData[i][j].ToData());
                if (!string.IsNullOrEmpty(jsonData))
                {
                    PlayerPrefs.SetString(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j, jsonData);
                }
            }
        }

        // Trap data is stored as a JSON array of strings, where each string is one trap's own JSON
        // object, so loading has to parse twice.
        List<string> datas = new List<string>();
        for (int i = 0; i < TELRIRELMainController.Instance.TrapData.Count; i++)
        {
            datas.Add(Json.Serialize(TELRIRELMainController.Instance.TrapData[i].ToData()));
        }

        PlayerPrefs.SetString(PlayerPrefsKey.TrapData, Json.Serialize(datas));
    }

    /// <summary>
    /// Stores the count of in-room and out-of-room objects together but writes only the in-room
    /// entries. Example: 2 treasures elsewhere and 3 here store a count of 5; i = 0 and 1 are
    /// skipped because pointer is negative, and i = 2 to 4 write this room's entries under suffixes
    /// 0 to 2.
    /// </summary>
    private void SaveCurrentRoomObjectDatas()
    {
        List<DungeonRoomObjectData> treasureData = m_Fight.GetTreasureObjectInThisRoom();
        List<DungeonRoomObjectData> treasureOtherData = m_Fight.GetTreasureObjectNotInThisRoom();
        int count = treasureData.Count;
        int countOther = treasureOtherData.Count;
        int pointer = 0;
        PlayerPrefs.SetInt(PlayerPrefsKey.RoomObjectDataTreasureName, count + countOther);
        for (int i = 0; i < count + countOther; i++)
        {
            // Pointer turns the combined index into an index into this room's list.
            pointer = i - countOther;
            if (pointer < 0) continue;
            string jsonData = DictToString(treasureData[pointer].ToData());
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.RoomObjectDataTreasureName + PlayerPrefsKey.ListCountName + pointer, jsonData);
            }
        }

        treasureData = m_Fight.GetChestDataInThisRoom();
        treasureOtherData = m_Fight.GetChestDataNotInThisRoom();
        count = treasureData.Count;
        countOther = treasureOtherData.Count;
        pointer = 0;
        PlayerPrefs.SetInt(PlayerPrefsKey.RoomObjectDataChestName, count + countOther);
        for (int i = 0; i < count + countOther; i++)
        {
            pointer = i - countOther;
            if (pointer < 0) continue;
            string jsonData = DictToString(treasureData[pointer].ToData());
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.RoomObjectDataChestName + PlayerPrefsKey.ListCountName + pointer, jsonData);
            }
        }

        List<List<DungeonRoomObjectData>> dObjectData = m_Fight.GetDObjectInThisRoom();
        List<List<DungeonRoomObjectData>> dObjectOtherData = m_Fight.GetDObjectNotInThisRoom();
        count = dObjectData.Count;
        countOther = dObjectOtherData.Count;
        pointer = 0;
        // Dungeon-object lists keep the outer index i in their keys, not pointer. Any index that
        // already has a stored inner count is left untouched.
        PlayerPrefs.SetInt(PlayerPrefsKey.RoomObjectDataDobjectName, count + countOther);
        for (int i = 0; i < count + countOther; i++)
        {
            // Example: 2 lists elsewhere, 1 here and no stored keys yet. i = 0 and 1 are skipped,
            // and i = 2 writes this room's list 0 under suffix 2.
            if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.ListCountName + i)) continue;
            pointer = i - countOther;
            if (pointer < 0) continue;
            int subCount = dObjectData[pointer].Count;
            PlayerPrefs.SetInt(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.ListCountName + i, subCount);
            for (int j = 0; j < subCount; j++)
            {
                string jsonData = DictToString(dObjectData[pointer][j].ToData());
                if (!string.IsNullOrEmpty(jsonData))
                {
                    PlayerPrefs.SetString(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j, jsonData);
                }
            }
        }

    }


    /// <summary>
    /// Appends to the fight's existing lists rather than replacing them. DObjectData is first grown
    /// with empty lists up to the stored count, so that every index i can receive entries.
    /// </summary>
    private void LoadRoomObjectDatas()
	{
        if (m_Fight == null) return;
        int count = 0;
        if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataTreasureName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.RoomObjectDataTreasureName);
            for (int i = 0; i < count; i++)
            {
                // Missing or empty entries are skipped, so the list can end up shorter than the
                // stored count.
                if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataTreasureName + PlayerPrefsKey.ListCountName + i))
                {
                    string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.RoomObjectDataTreasureName + PlayerPrefsKey.ListCountName + i);
                    if (!string.IsNullOrEmpty(jsonData))
                    {
                        DungeonRoomObjectData data = new DungeonRoomObjectData(StringToDict(jsonData));
                        m_Fight.TreasureObjectData.Add(data);
                    }
                }
            }
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataChestName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.RoomObjectDataChestName);
            for (int i = 0; i < count; i++)
            {
                if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataChestName + PlayerPrefsKey.ListCountName + i))
                {
                    string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.RoomObjectDataChestName + PlayerPrefsKey.ListCountName + i);
                    if (!string.IsNullOrEmpty(jsonData))
                    {
                        DungeonRoomObjectData data = new DungeonRoomObjectData(StringToDict(jsonData));
                        m_Fight.ChestData.Add(data);
                    }
                }
            }
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataDobjectName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.RoomObjectDataDobjectName);
            if (m_Fight.DObjectData.Count < count)
            {
                for (int i = m_Fight.DObjectData.Count; i < count; i++)
                {
                    m_Fight.DObjectData.Add(new List<DungeonRoomObjectData>());
                }
            }
            for (int i = 0; i < count; i++)
            {
                // PlayerPrefs.GetInt returns 0 for a missing key, so a list with no stored inner
                // count stays empty.
                int subCount = PlayerPrefs.GetInt(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.ListCountName + i);
                for (int j = 0; j < subCount; j++)
                {
                    if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j))
                    {
                        string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j);
                        if (!string.IsNullOrEmpty(jsonData))
                        {
                            DungeonRoomObjectData data = new DungeonRoomObjectData(StringToDict(jsonData));
                            m_Fight.DObjectData[i].Add(data);
                        }
                    }
                }
            }
        }

        // The stored value is a JSON array of strings; each string is parsed again into one trap.
        object list = Json.Deserialize(PlayerPrefs.GetString(PlayerPrefsKey.TrapData));
        if (list != null)
        {
            foreach (var item in list as IList)
            {
                m_Fight.TrapData.Add(new DungeonRoomObjectData(StringToDict(item.ToString())));
            }
        }
	}

    /// <summary>
    /// Hard cast: a null result passes through as null, while a parsed value that is not a
    /// dictionary throws InvalidCastException.
    /// </summary>
    private Dictionary<string, object> StringToDict(string jsonData)
    {
        return (Dictionary<string, object>)Json.Deserialize(jsonData);
    }

    private static int StringToDictCount(string jsonData)
    {
        Dictionary<string, object> dict = Json.Deserialize(jsonData) as Dictionary<string, object>;
        return dict.Count;
    }

    /// <summary>
    /// Keeps only values whose text parses as an int and drops the others silently. Null or
    /// non-object JSON gives an empty dictionary rather than null.
    /// </summary>
    private Dictionary<string, int> StringToDict_Str(string jsonData)
    {
        Dictionary<string, object> dict = Json.Deserialize(jsonData) as Dictionary<string, object>;
        Dictionary<string, int> data = new Dictionary<string, int>();
        if (dict == null)
        {
            return data;
        }
        int v = 0;
        foreach (var key in dict.Keys)
        {
            if (int.TryParse(dict[key].ToString(), out v))
            {
                data.Add(key, v);
            }
        }

        return data;
    }

    /// <summary>
    /// Serializes to JSON and encodes it with the platform default encoding. It then converts those
    /// bytes to UTF-16 and decodes them as UTF-16 to build the string that is stored.
    /// </summary>
    private string DictToString(Dictionary<string, object> data)
    {
        string jsonData = Json.Serialize(data);

        byte[] sourcebytes = System.Text.Encoding.Default.GetBytes(jsonData);
        byte[] desbytes = System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, sourcebytes);

        return System.Text.Encoding.Unicode.GetString(desbytes);
    }

    /// <summary>
    /// Same conversion as the object-valued overload, for int-valued collections.
    /// </summary>
    private string DictToString(Dictionary<string, int> data)
    {
        string jsonData = Json.Serialize(data);

        byte[] sourcebytes = System.Text.Encoding.Default.GetBytes(jsonData);
        byte[] desbytes = System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, sourcebytes);

        return System.Text.Encoding.Unicode.GetString(desbytes);
    }

    /// <summary>
    /// Stores one entry per room cache. Key RoomCachesWaveStateName+index+DictKeyName holds the
    /// room ID, and RoomCachesWaveStateName+IndexName+roomID holds 1 or 0 for its wave-done state.
    /// When waveDone is true, the current room is added as one more entry.
    /// </summary>
    private void SetRoomCaches(Dictionary<string, RoomCache> RoomsCaches, string currentRoomID, bool waveDone)
    {
        // Example: caches A and B with waveDone gives a count of 3, and index 2 holds the current
        // room ID with state 1.
        int count = RoomsCaches.Keys.Count + (waveDone ? 1 : 0);
        int index = 0;
        PlayerPrefs.SetInt(PlayerPrefsKey.RoomCachesName, count);
        foreach (string key in RoomsCaches.Keys)
        {
            RoomCache cache = RoomsCaches[key];
            PlayerPrefs.SetString(PlayerPrefsKey.RoomCachesWaveStateName + index.ToString() + PlayerPrefsKey.DictKeyName, key);
            PlayerPrefs.SetInt(PlayerPrefsKey.RoomCachesWaveStateName + PlayerPrefsKey.IndexName + key, cache.K3_Wave_Done ? 1 : 0);

            index++;
        }

        if (waveDone)
        {
            PlayerPrefs.SetString(PlayerPrefsKey.RoomCachesWaveStateName + index.ToString() + PlayerPrefsKey.DictKeyName, currentRoomID);
            // If the current room is already among the caches, this sets its state to 1, and the
            // loader ignores the repeated ID.
            PlayerPrefs.SetInt(PlayerPrefsKey.RoomCachesWaveStateName + PlayerPrefsKey.IndexName + currentRoomID, waveDone ? 1 : 0);
        }
    }

    /// <summary>
    /// Only IDs not already in the dictionary are added, so caches built before loading keep their
    /// own state.
    /// </summary>
    private void LoadRoomCaches(ref Dictionary<string, RoomCache> RoomsCaches)
    {
        if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomCachesName))
        {
            int count = PlayerPrefs.GetInt(PlayerPrefsKey.RoomCachesName);
            for (int i = 0; i < count; i++)
            {
                string id = PlayerPrefs.GetString(PlayerPrefsKey.RoomCachesWaveStateName + i.ToString() + PlayerPrefsKey.DictKeyName);
                // The wave-state key is named by the room ID, so the ID has to be read from its
                // index key first.
                bool state = PlayerPrefs.GetInt(PlayerPrefsKey.RoomCachesWaveStateName + PlayerPrefsKey.IndexName + id) == 1;
                if (!RoomsCaches.ContainsKey(id))
                {
                    RoomsCaches.Add(id, new RoomCache(state));
                }
            }
        }
    }

    /// <summary>
    /// Writes each drop category in the layouts LoadDropData reads back. The flat lists (stage,
    /// level, object, elite, boss, special chest) must be non-null and are written only when
    /// non-empty. Chest, each-chest and guild lists are written even when empty, so an empty inner
    /// list is stored as an empty object that the loader turns into an add-empty call.
    /// </summary>
    public void SetDropData(int[] itemLeft, int[] moneyLeft, List<DropManager.DropItem> stageDrop, List<DropManager.DropItem> levelDrop, List<DropManager.DropItem> objectDrop, 
        List<List<DropManager.DropItem>> ChestDrop, List<List<DropManager.DropItem>> eachChestData, List<DropManager.DropItem> eliteDrop, 
        List<DropManager.DropItem> bossDrop, List<List<DropManager.DropItem>> intoGoblinDrop, List<DropManager.DropItem> specChestDrop, List<DropManager.DropItem>[] eliteTempDrop,
        List<List<DropManager.DropItem>> guildDrop)
    {
        //save itemLeft
        if (itemLeft != null && itemLeft.Length > 0)
        {
            Dictionary<string, object> DataDict = new Dictionary<string, object>();
            for (int i = 0; i < itemLeft.Length; i++)
            {
                // Key i is the array index, so the loader can rebuild the array in order from
                // Count keys.
                DataDict.Add(PlayerPrefsKey.itemLeftName + PlayerPrefsKey.IndexName + i, itemLeft[i]);
            }
            string jsonData = DictToString(DataDict);
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.itemLeftName, jsonData);
            }
        }

        //save moneyLeft
        if (moneyLeft != null && moneyLeft.Length > 0)
        {
            Dictionary<string, object> DataDict = new Dictionary<string, object>();
            for (int i = 0; i < moneyLeft.Length; i++)
            {
                DataDict.Add(PlayerPrefsKey.moneyLeftName + PlayerPrefsKey.IndexName + i, moneyLeft[i]);
            }
            string jsonData = DictToString(DataDict);
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.moneyLeftName, jsonData);
            }
        }

        //save stageDrop
        if (stageDrop.Count > 0)
        {
            Dictionary<string, object> DataDict = new Dictionary<string, object>();
            for (int i = 0; i < stageDrop.Count; i++)
            {
                DataDict.Add(PlayerPrefsKey.stageDropName + PlayerPrefsKey.IndexName + i, stageDrop[i].ToData());
            }
            string jsonData = DictToString(DataDict);
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.stageDropName, jsonData);
            }
        }

        //save levelDrop
        if (levelDrop.Count > 0)
        {
            Dictionary<string, object> DataDict = new Dictionary<string, object>();
            for (int i = 0; i < levelDrop.Count; i++)
            {
                DataDict.Add(PlayerPrefsKey.levelDropName + PlayerPrefsKey.IndexName + i, levelDrop[i].ToData());
            }
            string jsonData = DictToString(DataDict);
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.levelDropName, jsonData);
            }
        }

        //save objectDrop
        if (objectDrop.Count > 0)
        {
            Dictionary<string, object> DataDict = new Dictionary<string, object>();
            for (int i = 0; i < objectDrop.Count; i++)
            {
                DataDict.Add(PlayerPrefsKey.objectDropName + PlayerPrefsKey.IndexName + i, objectDrop[i].ToData());
            }
            string jsonData = DictToString(DataDict);
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.objectDropName, jsonData);
            }
        }

        //save ChestDrop
        if (ChestDrop != null)
        {
            // The count is stored even when it is 0.
            PlayerPrefs.SetInt(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.ListCountName, ChestDrop.Count);
            for (int i = 0; i < ChestDrop.Count; i++)
            {
                Dictionary<string, object> DataDict = new Dictionary<string, object>();
                for (int j = 0; j < ChestDrop[i].Count; j++)
                {
                    // The item key carries both the chest index and the item index, matching what
                    // LoadDropData looks up.
                    DataDict.Add(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j, ChestDrop[i][j].ToData());
                }
                string jsonData = DictToString(DataDict);
                if (!string.IsNullOrEmpty(jsonData))
                {
                    PlayerPrefs.SetString(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.ListCountName + i, jsonData);
                }
            }
        }

        //save EachChestData
        if (eachChestData != null)
        {
            PlayerPrefs.SetInt(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.ListCountName, eachChestData.Count);
            for (int i = 0; i < eachChestData.Count; i++)
            {
                Dictionary<string, object> DataDict = new Dictionary<string, object>();
                for (int j = 0; j < eachChestData[i].Count; j++)
                {
                    DataDict.Add(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j, eachChestData[i][j].ToData());
                }
                string jsonData = DictToString(DataDict);
                if (!string.IsNullOrEmpty(jsonData))
                {
                    PlayerPrefs.SetString(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.ListCountName + i, jsonData);
                }
            }
        }

        //save eliteDrop
        if (eliteDrop.Count > 0)
        {
            Dictionary<string, object> DataDict = new Dictionary<string, object>();
            for (int i = 0; i < eliteDrop.Count; i++)
            {
                DataDict.Add(PlayerPrefsKey.eliteDropName + PlayerPrefsKey.IndexName + i, eliteDrop[i].ToData());
            }
            string jsonData = DictToString(DataDict);
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.eliteDropName, jsonData);
            }
        }

        //save bossDrop
        if (bossDrop.Count > 0)
        {
            Dictionary<string, object> DataDict = new Dictionary<string, object>();
            for (int i = 0; i < bossDrop.Count; i++)
            {
                DataDict.Add(PlayerPrefsKey.bossDropName + PlayerPrefsKey.IndexName + i, bossDrop[i].ToData());
            }
            string jsonData = DictToString(DataDict);
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.bossDropName, jsonData);
            }
        }

        //save intoGoblinDrop
        if (intoGoblinDrop.Count > 0)
        {
            // Unlike the chest list, goblin drops are written only when the outer list has
            // entries.
            PlayerPrefs.SetInt(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.ListCountName, intoGoblinDrop.Count);
            for (int i = 0; i < intoGoblinDrop.Count; i++)
            {
                Dictionary<string, object> DataDict = new Dictionary<string, object>();
                for (int j = 0; j < intoGoblinDrop[i].Count; j++)
                {
                    DataDict.Add(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j, intoGoblinDrop[i][j].ToData());
                }
                string jsonData = DictToString(DataDict);
                if (!string.IsNullOrEmpty(jsonData))
                {
                    PlayerPrefs.SetString(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.ListCountName + i, jsonData);
                }
            }
        }

        //save specChestDrop
        if (specChestDrop.Count > 0)
        {
            Dictionary<string, object> DataDict = new Dictionary<string, object>();
            for (int i = 0; i < specChestDrop.Count; i++)
            {
                DataDict.Add(PlayerPrefsKey.specChestDropName + PlayerPrefsKey.IndexName + i, specChestDrop[i].ToData());
            }
            string jsonData = DictToString(DataDict);
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.specChestDropName, jsonData);
            }
        }

        //save eliteTempDrop
        if (eliteTempDrop != null && eliteTempDrop.Length > 0)
        {
            // Keyed by array slot with ArrayName, matching the length passed to
            // SetEliteTempDropLength on load.
            PlayerPrefs.SetInt(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayCountName, eliteTempDrop.Length);
            for (int i = 0; i < eliteTempDrop.Length; i++)
            {
                Dictionary<string, object> DataDict = new Dictionary<string, object>();
                for (int j = 0; j < eliteTempDrop[i].Count; j++)
                {
                    DataDict.Add(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayName + i + PlayerPrefsKey.IndexName + j, eliteTempDrop[i][j].ToData());
                }
                string jsonData = DictToString(DataDict);
                if (!string.IsNullOrEmpty(jsonData))
                {
                    PlayerPrefs.SetString(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayName + i, jsonData);
                }
            }
        }

        //save guildDrop
        if (guildDrop != null)
        {
            PlayerPrefs.SetInt(PlayerPrefsKey.guildDropName + PlayerPrefsKey.ListCountName, guildDrop.Count);
            for (int i = 0; i < guildDrop.Count; i++)
            {
                Dictionary<string, object> DataDict = new Dictionary<string, object>();
                for (int j = 0; j < guildDrop[i].Count; j++)
                {
                    DataDict.Add(PlayerPrefsKey.guildDropName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j, guildDrop[i][j].ToData());
                }
                string jsonData = DictToString(DataDict);
                if (!string.IsNullOrEmpty(jsonData))
                {
                    PlayerPrefs.SetString(PlayerPrefsKey.guildDropName + PlayerPrefsKey.ListCountName + i, jsonData);
                }
            }
        }
    }

    /// <summary>
    /// Skipped for a null or empty collection, so any earlier stored collection stays.
    /// </summary>
    public void SetCurrentCollection(Dictionary<string, int> collection)
    {
        if (collection != null && collection.Count > 0)
        {
            string jsonData = DictToString(collection);
            if (!string.IsNullOrEmpty(jsonData))
            {
                PlayerPrefs.SetString(PlayerPrefsKey.currentDropDataName, jsonData);
            }
        }
    }

    /// <summary>
    /// Adds the stored entries into the caller's dictionary. Dictionary.Add throws on a key that is
    /// already present, so the caller must pass one that holds none of them. StringToDict_Str has
    /// already dropped any non-integer values.
    /// </summary>
    public void LoadCurrentCollection(ref Dictionary<string, int> collection)
    {
        if (PlayerPrefs.HasKey(PlayerPrefsKey.currentDropDataName))
        {
            string jsonData = PlayerPrefs.GetString(PlayerPrefsKey.currentDropDataName);
            Dictionary<string, int> dict = StringToDict_Str(jsonData);
            if (dict != null)
            {
                foreach (var item in dict.Keys)
                {
                    int value = dict[item];
                    collection.Add(item, value);
                }
            }
        }
    }

    /// <summary>
    /// Removes the keys that the save methods write. Element keys are found from their stored
    /// counts, so each count is read before its elements and deleted after them. clearController
    /// also removes the round ID and nulls the fight reference, and clearTiming also removes the
    /// timer and win flag.
    /// </summary>
    private static void DeleteAllDatas(bool clearController, bool clearTiming)
    {
        if (PlayerPrefs.HasKey(PlayerPrefsKey.TeamName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.TeamName);
        }

        int count = 0;
        if (PlayerPrefs.HasKey(PlayerPrefsKey.CharacterName + PlayerPrefsKey.ListCountName))
        {
            // BattleInfo's controller is touched only while the application is playing.
            if (Application.isPlaying)
            {
                BattleInfo.Instance.SaveController.Characters.Clear();
            }

            count = PlayerPrefs.GetInt(PlayerPrefsKey.CharacterName + PlayerPrefsKey.ListCountName);
            for (int i = 0; i < count; i++)
            {
                PlayerPrefs.DeleteKey(PlayerPrefsKey.CharacterName + PlayerPrefsKey.IndexName + i);
            }

            PlayerPrefs.DeleteKey(PlayerPrefsKey.CharacterName + PlayerPrefsKey.ListCountName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.LastAccountID))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.LastAccountID);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.DungeonID))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.DungeonID);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.DungeonRoom))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.DungeonRoom);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.EntryExitName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.EntryExitName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.IntoGoblinShowed))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.IntoGoblinShowed);
        }

        // ClearDataInFighting leaves the round key in place, so a round ID written earlier
        // survives that clear.
        if (clearController)
        {
            if (PlayerPrefs.HasKey(PlayerPrefsKey.RoundID))
            {
                PlayerPrefs.DeleteKey(PlayerPrefsKey.RoundID);
            }
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.itemLeftName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.itemLeftName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.moneyLeftName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.moneyLeftName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.stageDropName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.stageDropName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.levelDropName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.levelDropName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.objectDropName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.objectDropName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.ListCountName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.ListCountName);
            for (int i = 0; i < count; i++)
            {
                PlayerPrefs.DeleteKey(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.ListCountName + i);
            }
            PlayerPrefs.DeleteKey(PlayerPrefsKey.ChestDropName + PlayerPrefsKey.ListCountName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.ListCountName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.ListCountName);
            for (int i = 0; i < count; i++)
            {
                PlayerPrefs.DeleteKey(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.ListCountName + i);
            }

            PlayerPrefs.DeleteKey(PlayerPrefsKey.eachChestDataName + PlayerPrefsKey.ListCountName);
        }
        if (PlayerPrefs.HasKey(PlayerPrefsKey.eliteDropName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.eliteDropName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.bossDropName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.bossDropName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.ListCountName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.ListCountName);
            for (int i = 0; i < count; i++)
            {
                PlayerPrefs.DeleteKey(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.ListCountName + i);
            }

            PlayerPrefs.DeleteKey(PlayerPrefsKey.intoGoblinDropName + PlayerPrefsKey.ListCountName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.specChestDropName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.specChestDropName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayCountName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayCountName);
            for (int i = 0; i < count; i++)
            {
                PlayerPrefs.DeleteKey(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayName + i);
            }

            PlayerPrefs.DeleteKey(PlayerPrefsKey.eliteTempDropName + PlayerPrefsKey.ArrayCountName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.guildDropName + PlayerPrefsKey.ListCountName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.guildDropName + PlayerPrefsKey.ListCountName);
            for (int i = 0; i < count; i++)
            {
                PlayerPrefs.DeleteKey(PlayerPrefsKey.guildDropName + PlayerPrefsKey.ListCountName + i);
            }

            PlayerPrefs.DeleteKey(PlayerPrefsKey.guildDropName + PlayerPrefsKey.ListCountName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.currentDropDataName))
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.currentDropDataName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomCachesName))
        {
            int count2 = PlayerPrefs.GetInt(PlayerPrefsKey.RoomCachesName);
            for (int i = 0; i < count2; i++)
            {
                // The room ID is read before its index key is deleted, because the wave-state key
                // is named by that ID.
                string key = PlayerPrefs.GetString(PlayerPrefsKey.RoomCachesWaveStateName + i.ToString() + PlayerPrefsKey.DictKeyName);
                PlayerPrefs.DeleteKey(PlayerPrefsKey.RoomCachesWaveStateName + i.ToString() + PlayerPrefsKey.DictKeyName);
                PlayerPrefs.DeleteKey(PlayerPrefsKey.RoomCachesWaveStateName + PlayerPrefsKey.IndexName + key);
            }
            PlayerPrefs.DeleteKey(PlayerPrefsKey.RoomCachesName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataTreasureName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.RoomObjectDataTreasureName);
            for (int i = 0; i < count; i++)
            {
                if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataTreasureName + PlayerPrefsKey.ListCountName + i))
                {
                    PlayerPrefs.DeleteKey(PlayerPrefsKey.RoomObjectDataTreasureName + PlayerPrefsKey.ListCountName + i);
                }
            }

            PlayerPrefs.DeleteKey(PlayerPrefsKey.RoomObjectDataTreasureName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataChestName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.RoomObjectDataChestName);
            for (int i = 0; i < count; i++)
            {
                if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataChestName + PlayerPrefsKey.ListCountName + i))
                {
                    PlayerPrefs.DeleteKey(PlayerPrefsKey.RoomObjectDataChestName + PlayerPrefsKey.ListCountName + i);
                }
            }

            PlayerPrefs.DeleteKey(PlayerPrefsKey.RoomObjectDataChestName);
        }

        if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataDobjectName))
        {
            count = PlayerPrefs.GetInt(PlayerPrefsKey.RoomObjectDataDobjectName);
            for (int i = 0; i < count; i++)
            {
                // The inner count is read before the items so that each item key can be rebuilt;
                // the count key itself is deleted after them.
                int subCount = PlayerPrefs.GetInt(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.ListCountName + i);
                for (int j = 0; j < subCount; j++)
                {
                    if (PlayerPrefs.HasKey(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j))
                    {
                        PlayerPrefs.DeleteKey(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.IndexName + i + PlayerPrefsKey.IndexName + j);
                    }
                }
                PlayerPrefs.DeleteKey(PlayerPrefsKey.RoomObjectDataDobjectName + PlayerPrefsKey.ListCountName + i);
            }

            PlayerPrefs.DeleteKey(PlayerPrefsKey.RoomObjectDataDobjectName);
        }

        PlayerPrefs.DeleteKey(PlayerPrefsKey.TrapData);

        // Only ClearAllData passes true here, so the timer and win flag survive
        // ClearDataInFighting.
        if (clearTiming)
        {
            PlayerPrefs.DeleteKey(PlayerPrefsKey.FTiming);
            PlayerPrefs.DeleteKey(PlayerPrefsKey.FAllreadyWin);
        }

        // Finally resets the in-memory state of BattleInfo's save controller, so its fields match
        // the now-empty PlayerPrefs.
        if (Application.isPlaying)
        {
            BattleInfo.Instance.SaveController.ClearData(clearController);
        }
    }

    /// <summary>
    /// Resets the instance's in-memory save state and the shared static loaded flags. With
    /// clearController the fight reference is dropped too, and most methods then return early until
    /// InitializeFightingController runs again.
    /// </summary>
    public void ClearData(bool clearController)
    {
        Characters.Clear();
        enemyCharacters.Clear();

        if (clearController) m_Fight = null;

        dungeonInfoLoaded = false;
        fightingDropLoaded = false;
        roomCachesLoaded = false;

        LoadedDungeonID = string.Empty;
        LoadedRoundID = string.Empty;
        LoadedRoomID = string.Empty;
        LoadedEntryExit = string.Empty;
        Saved = false;
    }

    /// <summary>
    /// Logs the message if one is given. In the fighting scene it first leaves the instance on the
    /// server; from that callback it resets physics time and loads the lobby with ClearAllData
    /// passed along. Anywhere else the data is cleared at once.
    /// </summary>
    public static void LoadingDataError(object message)
    {
        if (message != null)
        {
            DebugFight.LogError(message);
        }

        if (Application.isPlaying && Application.loadedLevelName == "FightingScene")
        {
            BattleInfo.Instance.leaveInstanceToServer(() =>
            {
                PauseController.Instance.ResetPhysicsTime();
                BattleInfo.Instance.ToLobbyScene(ClearAllData, null);
            });
        }
        else
        {
            ClearAllData();
        }
    }

    /// <summary>
    /// SaveData's path: objects from all rooms rather than only the current one, no timer, and the
    /// round only when saveRound is true.
    /// </summary>
    void SavePlayerPref(bool saveRound)
    {
        SetData();
        SaveFightingData(saveRound);
        SaveRoomObjectDatas();

        // Server fights save drops and then the collection; unlike SaveFightingData, no room
        // treasures are saved in between.
        if (m_Fight.IsUsingServer)
        {
            m_Fight.DropDataManager.SaveDropData(this);
            m_Fight.DropDataManager.SaveDropCollection(this);
        }

        Saved = true;
    }

    /// <summary>
    /// Characters always load. Drops and the collection load only for server fights, matching what
    /// SavePlayerPref writes.
    /// </summary>
    void LoadPlayerPref()
    {
        LoadCharacterData();
        if (m_Fight.IsUsingServer)
        {
            LoadDropData();
            m_Fight.DropDataManager.LoadCollectionData(this);
        }
    }

    /// <summary>
    /// Room caches go into the dungeon's dictionary by reference before the room objects are
    /// appended.
    /// </summary>
    void LoadRoomCaches()
    {
        LoadRoomCaches(ref m_Fight.Dungeon.RoomsCaches);
        LoadRoomObjectDatas();
    }
    
    /// <summary>
    /// Does nothing until loading has finished. The full save runs only for server fights that
    /// allow saving, outside PvP and guild battles. The result flag is written for every server
    /// fight.
    /// </summary>
    public void OnApplicationQuitSave()
    {
        if (m_Fight == null || !m_Fight.isLoadingCompleted) return;
        if (m_Fight.IsUsingServer && m_Fight.CanSave &&  !m_Fight.IsPVPmode && m_Fight.eBattleType != BattleType.Guild)
        {
            SaveFightingData();
        }
        if (m_Fight.IsUsingServer)
        {
            SaveResult();
        }
    }
}
