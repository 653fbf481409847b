using UnityEngine;

/// <summary>
/// Short keys of a room object's record. Saved data uses these exact strings, so changing one stops
/// existing records from loading.
/// </summary>
public struct DungeonRoomObjectDataKey
{
    public static readonly string BelongToRoomID = "BRID";
    public static readonly string objectType = "Otp";
    public static readonly string ObjectID = "OID";
    public static readonly string Position = "Pos";
    public static readonly string Rotation = "Rot";
    public static readonly string Scale = "sca";
    public static readonly string GoldAmount = "GA";
    public static readonly string HealPercent = "HP";
    public static readonly string IsOpened = "Opd";
    public static readonly string IsInGame = "IG";
    public static readonly string IsCanInterAct = "CI";
    public static readonly string Camp = "CAMP";
    public static readonly string DropSoundName = "DSN";
    public static readonly string QualitySoundName = "QSN";
    public static readonly string PickSoundName = "PSN";

    public static readonly Quaternion DefaultRot = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Matches the zero default of scale, so an unset scale is left out on save.
    /// </summary>
    public static readonly Vector3 DefaultSca = Vector3.zero;
}

public struct DungeonTrapDataKey
{
    /// <summary>
    /// Saved records use these strings exactly as written.
    /// </summary>
    public static readonly string CanBeAttackIndex = "CanBeAttackaIndex";
    public static readonly string CanBeAttack = "CanBeAttacka";

    public static readonly string MonsterID = "MonsterID";
    public static readonly string Camp = "Camp";
    public static readonly string AttackMode = "AttackMode";
    public static readonly string DelayTime = "DelayTime";
    public static readonly string AtkCount = "atkCount";
    public static readonly string perTime = "PerTime";
    public static readonly string BoxColliderCenter = "BoxColliderCenter";
    public static readonly string BoxColliderSize = "BoxColliderSize";
}

/// <summary>
/// The dungeon of the current scene: its rooms, the room the party is in, the rounds of enemies
/// each room holds, and the moves between rooms.
/// </summary>
public class Dungeon : MonoBehaviour
{
    public enum RoomState
    {
        NONE,
        Waiting,
        ChangingRoom
    }

    public enum BGM
    {
        Win
    }

    public string DungeonID;
    public string EndRoomID;
    public string EndExitID;
    public string StartRoomID;
    public string StartExitID;
    public DungeonRoom CurrentRoom;
    public RoomState State;
    public CutsceneObject.EType eCutsceneType;
    public bool intoGoblinChance;
    public bool IntoGoblineAlreadyShows;
    public bool intoGoblinNow;

    /// <summary>
    /// The exit of the current room that leads on.
    /// </summary>
    public DungeonRoomExit NextExit;
    public System.Collections.Generic.List<Game.RoundInfo> roundInfos = new System.Collections.Generic.List<Game.RoundInfo>();
    public System.Collections.Generic.Dictionary<string, RoomCache> RoomsCaches = new System.Collections.Generic.Dictionary<string, RoomCache>();

    /// <summary>
    /// The room of each round in roundInfos, by index.
    /// </summary>
    private System.Collections.Generic.List<string> roundRoomIDs = new System.Collections.Generic.List<string>();

    private System.Collections.Generic.Dictionary<string, DungeonRoom> m_Rooms = new System.Collections.Generic.Dictionary<string, DungeonRoom>();
    private System.Collections.Generic.Dictionary<string, object> m_DungeonData;

    /// <summary>
    /// Builds the dungeon from its saved layout: its ID, end room and exit, and each room of
    /// "Rooms" placed at its "Pos", facing its "Forward", sized by its "Scale", with its grid.
    /// The rooms wait hidden until the party goes into one.
    /// </summary>
    public void Init(System.Collections.Generic.Dictionary<string, object> dungeonData, bool fightingScene)
    {
        DungeonID = System.Convert.ToString(dungeonData[DungeonDataKey.DungeonID]);
        name = "Dungeon " + DungeonID;
        m_DungeonData = dungeonData;
        EndRoomID = dungeonData.ContainsKey(DungeonDataKey.EndRoom) ? System.Convert.ToString(dungeonData[DungeonDataKey.EndRoom]) : string.Empty;
        EndExitID = dungeonData.ContainsKey(DungeonDataKey.EndExitID) ? System.Convert.ToString(dungeonData[DungeonDataKey.EndExitID]) : string.Empty;
        State = RoomState.NONE;

        StartRoomID = dungeonData.ContainsKey(DungeonDataKey.StartRoom) ? System.Convert.ToString(dungeonData[DungeonDataKey.StartRoom]) : string.Empty;
        StartExitID = dungeonData.ContainsKey(DungeonDataKey.StartExitID) ? System.Convert.ToString(dungeonData[DungeonDataKey.StartExitID]) : string.Empty;

        // "Rounds" names, in order, the room each round of the level is fought in: round n of the
        // level (Round table row RoundInfo.MakeID(level, n)) belongs to the n-th entry.
        roundRoomIDs.Clear();
        roundInfos.Clear();
        System.Collections.Generic.List<object> rounds = dungeonData.ContainsKey(DungeonDataKey.Rounds) ? dungeonData[DungeonDataKey.Rounds] as System.Collections.Generic.List<object> : null;
        if (rounds != null && fightingScene)
        {
            System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<RoundRandomData>> randomGroups = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<RoundRandomData>>();
            int levelID = Singleton<BattleInfo>.Instance.levelID;
            for (int i = 0; i < rounds.Count; i++)
            {
                Game.RoundInfo round = new Game.RoundInfo(Game.RoundInfo.MakeID(levelID, i + 1));
                round.Init(randomGroups);
                roundInfos.Add(round);
                roundRoomIDs.Add(System.Convert.ToString(rounds[i]));
            }
        }

        System.Collections.Generic.Dictionary<string, object> rooms = dungeonData[DungeonDataKey.Rooms] as System.Collections.Generic.Dictionary<string, object>;
        GridSystem grid = null;
        foreach (System.Collections.Generic.KeyValuePair<string, object> pair in rooms)
        {
            System.Collections.Generic.Dictionary<string, object> roomData = pair.Value as System.Collections.Generic.Dictionary<string, object>;
            GameObject go = new GameObject(pair.Key);
            go.transform.parent = transform;
            go.transform.position = _ReadVector(roomData, DungeonDataKey.Pos, Vector3.zero);
            Vector3 forward = _ReadVector(roomData, DungeonDataKey.Forward, Vector3.forward);
            go.transform.forward = forward;
            go.transform.localScale = _ReadVector(roomData, DungeonDataKey.Scale, Vector3.one);

            DungeonRoom room = go.AddComponent<DungeonRoom>();
            room.RoomID = pair.Key;
            room.DungeonAngle = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
            // The rooms of a dungeon stand on one grid (Scene3D keeps the grid it is first given), laid
            // out by the first room.
            if (grid == null)
            {
                grid = go.AddComponent<GridSystem>();
                // The grid's edges, which the room's art places: the blank room is its Scale wide and deep.
                Vector3 half = go.transform.localScale * 0.5f;
                grid.Left = _AddMarker(go, "Left", new Vector3(-half.x, 0f, 0f));
                grid.Right = _AddMarker(go, "Right", new Vector3(half.x, 0f, 0f));
                grid.Botton = _AddMarker(go, "Botton", new Vector3(0f, 0f, -half.z));
                grid.Top = _AddMarker(go, "Top", new Vector3(0f, 0f, half.z));
                // The room art's animated scene (its motions, such as the opening fight's) is a blank one.
                grid.SceneMotion = _AddMarker(go, "SceneMotion", Vector3.zero).transform;
                grid.SceneMotion.gameObject.AddComponent<Animation>();
            }
            room.GridSystem = grid;
            // The room's exits as the layout places them ("Exits"), each joined to the room and exit
            // it leads to when it names them.
            System.Collections.Generic.List<object> exits = roomData.ContainsKey(DungeonDataKey.Exits) ? roomData[DungeonDataKey.Exits] as System.Collections.Generic.List<object> : new System.Collections.Generic.List<object>();
            room.Exits = new DungeonRoomExit[exits.Count];
            for (int i = 0; i < exits.Count; i++)
            {
                System.Collections.Generic.Dictionary<string, object> exitData = exits[i] as System.Collections.Generic.Dictionary<string, object>;
                GameObject exitObject = new GameObject();
                exitObject.transform.parent = go.transform;
                room.Exits[i] = exitObject.AddComponent<DungeonRoomExit>();
                room.Exits[i].InitExit(exitData);
                if (exitData.ContainsKey(RoomExitDataKey.TargetRoomID) && exitData.ContainsKey(RoomExitDataKey.TargetExitID))
                {
                    room.Exits[i].ConnectExit(exitData);
                }
            }
            go.SetActive(false);
            m_Rooms[pair.Key] = room;
        }
    }

    private static GameObject _AddMarker(GameObject room, string markerName, Vector3 localPosition)
    {
        GameObject marker = new GameObject(markerName);
        marker.transform.parent = room.transform;
        marker.transform.localPosition = localPosition;
        return marker;
    }

    private static Vector3 _ReadVector(System.Collections.Generic.Dictionary<string, object> data, string key, Vector3 df)
    {
        System.Collections.Generic.Dictionary<string, object> v = data.ContainsKey(key) ? data[key] as System.Collections.Generic.Dictionary<string, object> : null;
        if (v == null)
        {
            return df;
        }
        return new Vector3(System.Convert.ToSingle(v["x"]), System.Convert.ToSingle(v["y"]), System.Convert.ToSingle(v["z"]));
    }

    public void InitDropData()
    {
        DropManager drops = TELRIRELMainController.Instance.DropDataManager;
        drops.Init(Singleton<BattleInfo>.Instance.DropInfo, m_Rooms.Count);
        // A resumed battle takes the drops, the pick-ups and the team's state it was saved with,
        // the rooms it had cleared and their objects, and the round it was in where that round is
        // one of its room's: the fight goes on there (a loaded game, TELRIRELFightingState). A later
        // room's round (a quit after the room's last round, before the next was explained) leaves
        // the room cleared.
        PlayerPrefController save = TELRIRELMainController.Instance.SaveController;
        if (save.Loaded)
        {
            save.LoadFightingDropData();
            save.LoadRoomCachesData();
            int round;
            int index = int.TryParse(save.LoadedRoundID, out round) ? GetRoundIndex(round) : -1;
            int start = GetRountStartIndex(save.LoadedRoomID);
            if (index >= 0 && roundRoomIDs[index] == save.LoadedRoomID)
            {
                TELRIRELMainController.Instance.Round = round;
                TELRIRELMainController.Instance.FightState._bLoadGame = true;
            }
            else if (start >= 0 && index > start)
            {
                RoomsCaches[save.LoadedRoomID] = new RoomCache(true);
            }
        }
    }

    public System.Collections.IEnumerator FirstGoToRoom(string roomID, string exitID)
    {
        // A resumed battle names its room; a new one starts in the layout's start room.
        if (string.IsNullOrEmpty(roomID) || !m_Rooms.ContainsKey(roomID))
        {
            roomID = StartRoomID;
            exitID = StartExitID;
        }
        TELRIRELMainController main = TELRIRELMainController.Instance;
        yield return main.StartCoroutine(GoToDungeonRoom(roomID, exitID, null, DungeonRoom.SceneDefaultType.ARAM, main.MainCameraCtrl, main.hideWallEffect, main.MainPC.gameObject, null));
        _CreateRoomObjects(CurrentRoom);
        // The team starts where the entry exit stood, or else in the room's middle, on its grid.
        main.PCStartPos = System.Array.Exists(CurrentRoom.Exits, exit => exit != null && exit.name == exitID) ? main.MainPC.Position : CurrentRoom.transform.position;
        _PlaceTeam(main.PCStartPos);
        // In ARAM both teams stand on the field from the start, each at its camp's base, named.
        if (main.IsARAMmode)
        {
            _PlaceARAMTeam(main.iCtrlManager.PlayerTeam, TELRIRELMainController.aramPCPos);
            _PlaceARAMTeam(main.iCtrlManager.EnemyTeam, TELRIRELMainController.aramEnemyPos);
            main.PCStartPos = TELRIRELMainController.aramPCPos[0];
        }
        main.entryExitID = exitID;
        _ApplyRoomCache(roomID);
        main.PreCreateEnemy(roomID);
    }

    /// <summary>
    /// A room that the battle had cleared (its RoomsCaches, a resumed battle's too) stays cleared:
    /// its exits open.
    /// </summary>
    void _ApplyRoomCache(string roomID)
    {
        RoomCache cache;
        if (RoomsCaches.TryGetValue(roomID, out cache) && cache.K3_Wave_Done)
        {
            CurrentRoom.SetWaveDone();
        }
    }

    static void _PlaceTeam(Vector3 position)
    {
        foreach (IController pc in TELRIRELMainController.Instance.iCtrlManager.PlayerTeam)
        {
            CharController character = pc as CharController;
            character.SetPosition(position);
            character.UpdateGrid();
        }
    }

    static void _PlaceARAMTeam(System.Collections.Generic.List<IController> team, Vector3[] bases)
    {
        for (int i = 0; i < team.Count; i++)
        {
            PCController pc = team[i] as PCController;
            pc.gameObject.SetActive(true);
            pc.SetPosition(bases[i % bases.Length]);
            pc.UpdateGrid();
            TELRIRELMainController.SetARAMName(pc);
        }
    }

    /// <summary>
    /// Goes into the room: the room left is hidden, the new one shown, the main PC stands at the
    /// exit it came in by (when the room has it) and the camera follows the main PC; then onArrived.
    /// </summary>
    public System.Collections.IEnumerator GoToDungeonRoom(string roomID, string exitID, System.Action onArrived, DungeonRoom.SceneDefaultType initType, SmoothFollow cameraCtrl, HideWallEffect hideWallEffect, GameObject mainPC, System.Action fillBarAmount)
    {
        State = RoomState.ChangingRoom;
        if (CurrentRoom != null)
        {
            CurrentRoom.gameObject.SetActive(false);
        }
        CurrentRoom = m_Rooms[roomID];
        CurrentRoom.gameObject.SetActive(true);
        // The room's grid is built on the first entry; then the scene's characters walk on it.
        if (!CurrentRoom.GridSystem.Initialized)
        {
            CurrentRoom.GridSystem.Init();
        }
        // The lobby's service characters stand in the scene (LobbyMain's MotionCharacterCollecter)
        // and join the lobby as its town is entered, before the characters are put on the grid.
        if (initType == DungeonRoom.SceneDefaultType.Lobby && LobbyMain.Instance != null && LobbyMain.Instance.MotionCharacterCollecter != null)
        {
            LobbyCharacter[] npcs = LobbyMain.Instance.MotionCharacterCollecter.GetComponentsInChildren<LobbyCharacter>(true);
            for (int i = 0; i < npcs.Length; i++)
            {
                if (!LobbyMain.Instance.MotionCharacters.Contains(npcs[i]))
                {
                    npcs[i].Initialize(null);
                }
            }
        }
        Scene3D.Scene3DInstance.SetGridSystem();
        // The room's exits stand on the grid from the first entry; their cells are the doors that
        // part the room's zones.
        System.Collections.Generic.List<Grid> doorGrids = new System.Collections.Generic.List<Grid>();
        foreach (DungeonRoomExit exit in CurrentRoom.Exits)
        {
            if (exit.Shape == null)
            {
                exit.InitRoomDefault(CurrentRoom.GridSystem, doorGrids);
            }
            else
            {
                doorGrids.AddRange(exit.Shape.GridsInShape);
            }
        }
        CurrentRoom.doorOpenEnd = false;
        if (fillBarAmount != null)
        {
            fillBarAmount();
        }
        yield return null;

        if (mainPC != null)
        {
            foreach (DungeonRoomExit exit in CurrentRoom.Exits)
            {
                if (exit != null && exit.name == exitID)
                {
                    mainPC.transform.position = exit.GetEntryPos();
                }
            }
            // The zone the main PC stands in is where the room's fight and drops take place; a room
            // with no doors is the one zone he stands in.
            System.Collections.Generic.List<Grid> zoneGrids = doorGrids.Count > 0 ? doorGrids : new System.Collections.Generic.List<Grid> { CurrentRoom.GridSystem.GetGrid(mainPC.transform.position) };
            CurrentRoom.GridSystem.UpdateZoneBaseOnDoor(zoneGrids);
            CurrentRoom.GridSystem.UpdateCurrentZone(doorGrids, CurrentRoom.Exits, mainPC.transform.position, true);
            if (cameraCtrl != null)
            {
                cameraCtrl.ChangeTarget(mainPC.transform, SmoothFollow.CameraState.NormalTargeting);
            }
        }
        State = RoomState.Waiting;
        if (onArrived != null)
        {
            onArrived();
        }
    }

    public void GoToRoom(string roomID, string exitID, System.Action onArrived)
    {
        TELRIRELMainController main = TELRIRELMainController.Instance;
        if (CurrentRoom != null)
        {
            RoomsCaches[CurrentRoom.RoomID] = new RoomCache(CurrentRoom.IsWaveDone);
        }
        main.StartCoroutine(GoToDungeonRoom(roomID, exitID, () =>
        {
            // The team comes in where the main PC entered.
            _PlaceTeam(main.MainPC.Position);
            main.entryExitID = exitID;
            _ApplyRoomCache(roomID);
            main.PreCreateEnemy(roomID);
            if (onArrived != null)
            {
                onArrived();
            }
        }, DungeonRoom.SceneDefaultType.ARAM, main.MainCameraCtrl, main.hideWallEffect, main.MainPC.gameObject, null));
    }

    public void PlayBGM(BGM bgm)
    {
        Singleton<GameSoundManager>.Instance.PlayMusicBGM("bgm_" + bgm.ToString().ToLower(), true, AudioItem.LoopMode.DoNotLoop, 0f);
    }

    /// <summary>
    /// Index in roundInfos of the room's first round.
    /// </summary>
    public int GetRountStartIndex(string roomID)
    {
        return roundRoomIDs.IndexOf(roomID);
    }

    public int GetRoundsCount(string roomID)
    {
        return roundRoomIDs.FindAll(id => id == roomID).Count;
    }

    /// <summary>
    /// Index in roundInfos of the round with this ID, or -1.
    /// </summary>
    public int GetRoundIndex(int roundID)
    {
        return roundInfos.FindIndex(r => r.m_ID == roundID);
    }

    /// <summary>
    /// The round with this ID, or null.
    /// </summary>
    public Game.RoundInfo GetRoundInfo(int roundID)
    {
        int index = GetRoundIndex(roundID);
        return index < 0 ? null : roundInfos[index];
    }

    /// <summary>
    /// The room's buildings as its layout places them ("Objects", room object records whose type
    /// names the model, Model/Dobject/&lt;type&gt;): a mine battle's rune (the model's RuneSetting
    /// names its monster and conversion rate), or an ARAM tower (TrapController, its tier in
    /// "CanBeAttackaIndex") or core of its camp, with the numbers of its "MonsterID". The first tier
    /// of towers can be attacked at once, the rest and the cores once the tier before them falls.
    /// </summary>
    void _CreateRoomObjects(DungeonRoom room)
    {
        System.Collections.Generic.Dictionary<string, object> roomData = (m_DungeonData[DungeonDataKey.Rooms] as System.Collections.Generic.Dictionary<string, object>)[room.RoomID] as System.Collections.Generic.Dictionary<string, object>;
        System.Collections.Generic.List<object> objects = roomData.ContainsKey(DungeonDataKey.Objects) ? roomData[DungeonDataKey.Objects] as System.Collections.Generic.List<object> : null;
        if (objects == null)
            return;
        Scene3D scene = Scene3D.Scene3DInstance;
        foreach (object one in objects)
        {
            System.Collections.Generic.Dictionary<string, object> data = one as System.Collections.Generic.Dictionary<string, object>;
            DungeonRoomObjectData objectData = new DungeonRoomObjectData(data);
            GameObject go = Instantiate(scene.loader.GetAsset("Model/Dobject/" + objectData.objectType)) as GameObject;
            go.name = objectData.objectType;
            go.transform.parent = room.transform;
            go.transform.position = objectData.position;
            RuneSetting rune = go.GetComponent<RuneSetting>();
            int monsterID = rune != null ? rune.monsterID : System.Convert.ToInt32(data[DungeonTrapDataKey.MonsterID]);
            CharMaker.CharCreateData create = new CharMaker.CharCreateData();
            create.EnemyInfo = new Game.EnemyInfo(0, 0) { m_MonsterID = monsterID, m_MonsterInfo = CommonData.Instance.GetMonsterInfo(monsterID), m_Camp = objectData.Camp };
            if (rune != null)
            {
                MineController mine = go.AddComponent<MineController>();
                mine.eICtrlType = EICtrlType.Mine;
                mine.Init(create, rune.conversionRate);
                scene.iCtrlManager.AddController(mine);
                continue;
            }
            DObjectController building = go.GetComponent<DObjectController>();
            building.Camp = objectData.Camp;
            building.Init(create, objectData.objectType);
            // The layout's buildings are all attackable ("CI"): the model's copy is the one registered.
            building.SetRoomObjectData(objectData);
            DObjectController model = scene.iCtrlManager.DObjects[scene.iCtrlManager.DObjects.Count - 1] as DObjectController;
            model.Camp = objectData.Camp;
            TrapController tower = model as TrapController;
            if (tower == null)
            {
                // A core waits for the last tier of its camp's towers.
                model.ToggleInterAct(false);
                continue;
            }
            tower.canBeAttackIndex = System.Convert.ToInt32(data[DungeonTrapDataKey.CanBeAttackIndex]);
            scene.iCtrlManager.RemoveController(tower);
            tower.eICtrlType = EICtrlType.CanBeAttackTrap;
            scene.iCtrlManager.AddController(tower);
            (tower.Camp == CampType.PcCamp ? room.PlayerTowers : room.EnemyTowers).Add(tower);
            tower.ToggleInterAct(tower.canBeAttackIndex == 1);
        }
        // The buildings stand on the room's cells: its zones are worked out again, their cells in
        // none, so that a path is searched round them.
        room.GridSystem.UpdateStaticObjectData();
    }
}
