using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FightingBehavior;

/// <summary>
/// Main part of the fighting scene controller: the instance, its fields and states, Scene3D's
/// abstract members, and the helpers the other parts call.
/// </summary>
public partial class TELRIRELMainController : Scene3D
{
    #region Types
    public enum GameState
    {
        ENTERROOM,
        FIGHTING,
        LEAVEROOM,
        PreparePVP2
    }

    public enum CameraMode
    {
        Idle,
        normal,
        boss,
        boss2,
        WorldBoss
    }

    /// <summary>
    /// Each source keeps its own vote; the main PC's auto AI runs while any source asks for it.
    /// </summary>
    public enum EAutoAIEnable
    {
        AutoBtn,
        Tutorial,
        Cutscene,
        Max
    }

    public enum EleaderArrowEenableType
    {
        Ult,
        Max
    }

    public enum ParticleLevel
    {
        OFF
    }

    /// <summary>
    /// Hero IDs chosen in the editor; the value is cast to the hero ID.
    /// </summary>
    public enum HeroNumber
    {
    }
    #endregion

    #region Instance
    public static TELRIRELMainController Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
        // The battle's save lives on BattleInfo, across the scenes.
        SaveController = Singleton<BattleInfo>.Instance.SaveController;
        SaveController.InitializeFightingController(this);
        OnChangeRoom += DestroyObjectsOfRoom;
    }

    /// <summary>
    /// Quitting mid-stage keeps the battle (PlayerPrefController) for the next start to resume.
    /// </summary>
    void OnApplicationQuit()
    {
        SaveController.OnApplicationQuitSave();
    }

    protected override void OnDestroy()
    {
        OnChangeRoom -= DestroyObjectsOfRoom;
        if (Instance == this)
        {
            Instance = null;
        }
        base.OnDestroy();
    }
    #endregion

    #region Start
    Dictionary<string, object> DungeonData;

    void Start()
    {
        WaitForMainInitialized(Initialize);
    }

    /// <summary>
    /// The stage's dungeon layout (ScenePageData/DungeonData/&lt;dungeonID&gt; of the entered
    /// instance), then the scene is built.
    /// </summary>
    void Initialize()
    {
        AssetModelObj.GetAsset("ScenePageData/DungeonData/" + Singleton<BattleInfo>.Instance.dungeonID, OnDungeonDataLoaded);
        StartCoroutine(_InitializeScene());
    }

    void OnDungeonDataLoaded(UnityEngine.Object asset)
    {
        TextAsset text = (TextAsset)asset;
        if (text != null)
        {
            DungeonData = MiniJSON.Json.Deserialize(text.text) as Dictionary<string, object>;
            Resources.UnloadAsset(text);
        }
        else
        {
            Debug.LogWarning("TELRIRELMainController : Failed to load dungeon data " + Singleton<BattleInfo>.Instance.dungeonID);
        }
    }

    /// <summary>
    /// The HUD, the dungeon, the team and the first room, step by step over frames; then the
    /// loading page closes and the fight starts.
    /// </summary>
    IEnumerator _InitializeScene()
    {
        InitHUD();
        iCtrlManager = new ICtrlManager(this);
        DropDataManager = new DropManager();
        DropDataManager.isUsingServer = IsUsingServer;
        _Init();
        SetDodgeChance();
        if (Dungeon == null)
        {
            CreateDungeon(DungeonData);
        }
        SetBarFillAmount();
        yield return null;

        yield return StartCoroutine(_InitDungeon());
        yield return StartCoroutine(_InitDungeon2());
        yield return StartCoroutine(_InitDungeon3());

        // A level with fighting tutorials (its FTutorial rows) plays them; the opening fight, a new
        // player's first, starts with the buttons that its steps teach hidden.
        List<FTutorialTable> tutorials = CommonData.Instance.GetFTutorial(LevelID);
        if (tutorials.Count > 0)
        {
            TutorialState = TELRIRELTutorialState.CreateInstance(this, tutorials, IsOpeningDragon ? 1 : 0);
        }

        OnInitCompleted(OnInitComplete);
    }

    void InitHUD()
    {
        CreateJoystick();
        GameObject go = Instantiate(loader.GetAsset("UILocal/Prefabs/HUD_BasePagePanel")) as GameObject;
        go.transform.parent = Camera2D.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        GameUI = go.GetComponent<HUDGameUI>();
        GameUI.SetupScreen();
        GameUI.SetControll(easyJoystick);
        joystickAdapter = GameUI.Joystick;
        GameUI.SetFront();
        GameUI.SetBlack();
        GameUI.SetupFightingState();
        GameUI.gameObject.AddComponent<HUDPoolObjectPool>();
        GameUI.m_ctrl.HUD_LevelOption.Initialize(this);
        FightState.SetupUI(GameUI.m_ctrl.HUD_Bottom, GameUI.m_ctrl.HUD_LevelInfo);
    }

    /// <summary>
    /// Once a room's rounds are fought: after the final room's the won stage returns to the lobby
    /// by way of its reward; in another room the main PC goes on through the exit it walks into.
    /// </summary>
    void Update()
    {
        if (!isLoadingCompleted || State != GameState.FIGHTING || !FightState.CanQuitGame())
            return;
        if (IsFinalRoom)
        {
            // The endless, expedition and pyramid modes set no result of their own: theirs is won
            // once the final room's rounds are fought.
            if (manager.eResult == FightingBehavior.Manager.EResult.Win || (manager.eResult == FightingBehavior.Manager.EResult.None
                && GameMode(Game.BattleType.Unlimited, Game.BattleType.Expedition, Game.BattleType.Pyramid)))
            {
                ChangeState(GameState.LEAVEROOM);
                Scene3D.GoToLobbyScene(2f);
            }
            return;
        }
        DungeonRoomExit[] exits = Dungeon.CurrentRoom.Exits;
        for (int i = 0; i < exits.Length; ++i)
        {
            if (exits[i].NeedMoveAndOpenDoorCheck(MainPC) && exits[i].CheckExit(MainPC))
            {
                ChangeRoom(exits[i].TargetRoomID, exits[i].TargetExitID);
                return;
            }
        }
    }

    void OnInitComplete()
    {
        isLoadingCompleted = true;
        GameUI.m_loading.OnClick = IsPVPmode || GameMode(Game.BattleType.Mine) ? (Action)StartPVPFight : PlayStartFight;
        GameUI.m_loading.OnInitComplete();
        if (manager != null)
        {
            manager.ShowUI();
        }
    }
    #endregion

    #region Scene3D
    [SerializeField]
    Camera camera2D;
    GameObject JoystickPrefabs;
    [SerializeField]
    EasyJoystick easyJoystick;
    [HideInInspector]
    public EasyJoystickAdapter joystickAdapter;

    public override Camera Camera3D { get { return CameraMain; } }
    public override Camera Camera2D { get { return camera2D != null ? camera2D : UICamera.currentCamera; } }
    protected override GameObject _joystickPrefab { get { return JoystickPrefabs; } set { JoystickPrefabs = value; } }
    protected override EasyJoystick _easyJoystick { get { return easyJoystick; } }
    public override EasyJoystickAdapter JoystickAdapter { get { return joystickAdapter; } set { joystickAdapter = value; } }

    public override PCController MainPCCtrl { get { return MainPC; } }
    public override IController MainPC_ICtrl { get { return MainPC; } }

    Material mDeadMaterial;
    public override Material DeadMaterial
    {
        get
        {
            if (mDeadMaterial == null)
                mDeadMaterial = loader.GetAsset("Material/dissolver") as Material;
            return mDeadMaterial;
        }
    }

    Material mEliteMaterial;
    public override Material EliteMaterial
    {
        get
        {
            if (mEliteMaterial == null)
                mEliteMaterial = loader.GetAsset("Material/Elite") as Material;
            return mEliteMaterial;
        }
    }

    public override bool Networking { get { return NetworkServerMain.Instance != null; } }

    Game.BattleType _eBattleType = Game.BattleType.Normal;
    public override Game.BattleType eBattleType
    {
        get
        {
            // As in the networked scene: a non-Normal type in BattleInfo wins over the level's own.
            if (LevelID <= 0)
                return Game.BattleType.Normal;
            if (Singleton<BattleInfo>.Instance.BattleType != Game.BattleType.Normal)
                return Singleton<BattleInfo>.Instance.BattleType;
            if (_eBattleType == Game.BattleType.Normal)
                _eBattleType = BattleInfo.getLevelBattleType(LevelID);
            return _eBattleType;
        }
    }

    public UltraCombo UltraComboData { get; private set; }
    public override UltraCombo GetUltraComboData()
    {
        return UltraComboData;
    }

    public override bool IsMainPC(GameObject go)
    {
        if (MainPC == null || go == null)
            return false;
        return MainPC.gameObject.GetInstanceID() == go.GetInstanceID();
    }

    /// <summary>
    /// Builds the player team from BattleInfo's heroes. Slot 0 becomes the main PC.
    /// </summary>
    protected override GameObject CreateMainPC()
    {
        BattleInfo battle = Singleton<BattleInfo>.Instance;
        MainPlayer player = Singleton<MainPlayer>.Instance;
        battle.team.Clear();
        for (int i = 0, imax = player.GetTeamCount(battle.teamGroupID); i < imax; ++i)
        {
            Hero member = player.GetTeamMember(battle.teamGroupID, i);
            if (member == null)
                continue;
            Hero hero = new Hero(member);
            GameObject go = CharMaker.CreateCharacter(hero, EICtrlType.Player, CampType.PcCamp);
            PCController pc = go.GetComponent<PCController>();
            pc.TeamIndex = iCtrlManager.PlayerTeam.Count;
            iCtrlManager.AddController(pc);
            battle.team.Add(hero);
            if (pc != MainPC)
            {
                pc.gameObject.SetActive(false);
            }
        }
        return MainPC != null ? MainPC.gameObject : null;
    }

    /// <summary>
    /// A hero has died; the killer is counted by the fighting behaviour's OnICtrlDead, so here
    /// only the end of the team is checked.
    /// </summary>
    public override void OnPCDead(PCController pc, PCController who)
    {
        // In PVP a fallen side ends the fight (FinalShowHandle); in the best of three a fallen side
        // gives the round to the other, and the second round won ends it.
        if (GameMode(Game.BattleType.PVP2))
        {
            (manager as PVP2).OnPCDead();
            if (manager.eResult != FightingBehavior.Manager.EResult.None)
                FightState.PVPFinish(pc.Position);
        }
        else if (IsPVPmode)
        {
            FightState.FinalShowHandle(pc.Position, true);
        }
        CheckPCAllDead(pc);
    }

    /// <summary>
    /// When the last hero of the player's team has died, the fighting behaviour decides the
    /// outcome.
    /// </summary>
    public override void CheckPCAllDead(PCController pc)
    {
        if (manager != null && IsAllPlayersDead)
        {
            manager.OnPCAllDead(pc);
        }
    }

    public override void OnPCDeadEnd(PCController pc)
    {
        if (manager != null)
        {
            manager.OnPCDeadEnd(pc);
        }
    }
    #endregion

    #region State
    public GameState State { get; private set; }

    public void ChangeState(GameState state)
    {
        State = state;
    }

    public TELRIRELFightingState FightState
    {
        get
        {
            if (_FightState == null)
            {
                _FightState = GetComponent<TELRIRELFightingState>();
            }
            return _FightState;
        }
    }
    TELRIRELFightingState _FightState;

    public TELRIRELTutorialState TutorialState;
    public bool IsTutorial { get { return TutorialState != null; } }

    public void TriggerTutorials(FTutorialTable.ETiming eTiming, long? timingArg, Action callback)
    {
        if (IsTutorial)
        {
            TutorialState.TriggerTutorials(eTiming, timingArg, callback);
        }
        else if (callback != null)
        {
            callback();
        }
    }

    public FightingBehavior.ARAM ARAMInstance;
    public PlayerPrefController SaveController;
    public bool CanSave = true;
    public bool RankEqualZero;
    [HideInInspector]
    public bool invincible;
    public bool tutorialPopFadeOut;
    public bool IsChangingFriendAI;
    public string LightMapScene;
    public int IntoGoblinID;
    [SerializeField]
    int intoGoblinAI;
    public static float intoGoblinRetreatTime;

    public int LevelID { get { return Singleton<BattleInfo>.Instance.levelID; } }
    public bool IsUsingServer { get { return Singleton<BattleInfo>.Instance.Server; } }
    public bool IsPVPmode { get { return GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4); } }
    public bool IsARAMmode { get { return GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory); } }
    public bool IsARAMStorymode { get { return GameMode(Game.BattleType.ARAMStory); } }
    public bool IsOpeningDragon { get { return GameMode(Game.BattleType.Opening); } }

    public bool IsFinalRoom
    {
        get { return Dungeon != null && Dungeon.CurrentRoom != null && Dungeon.CurrentRoom.RoomID == Dungeon.EndRoomID; }
    }

    public event Action OnChangeRoom;

    public void OnToLobbyScene()
    {
        // The fight stops and its result (stars and what was picked up) becomes BattleInfo.ClearInfo.
        StopSomeGameLogic();
        DropDataManager.SaveFinishedData();
    }

    public void StopSomeGameLogic()
    {
        StopAllAI();
        invincible = true;
        FightState.ReadyQuitFighting();
        FightState.CancelInvoke();
    }

    IEnumerator FightingRestart(float delay)
    {
        // The room's fight begins: its first round, the AI of all but the main PC (which follows
        // the auto button), and the fight state's rounds.
        yield return new WaitForSeconds(delay);
        ChangeState(GameState.FIGHTING);
        // A loaded game goes on at the round it was saved in (Dungeon.InitDropData).
        if (!Dungeon.CurrentRoom.IsWaveDone && !FightState._bLoadGame)
        {
            Round = StartRound();
        }
        // A quit saves the room's fight again (PlayerPrefController.SaveOnChangeRoom stops it while
        // the room changes).
        CanSave = true;
        StartAllAINoMainPC();
        FightState.RestartRound();
    }

    public void PlayStartFight()
    {
        GameUI.FadeOut();
        GameUI.ToggleHUD(true, true, true);
        GameUI.ShowFightStart();
        PauseController.Instance.ResetGameSpeed();
        ResumeMainPC();
        StartCoroutine(FightingRestart(0f));
    }
    #endregion

    #region Rounds
    public int Round;

    public int StartRound()
    {
        int index = Dungeon.GetRountStartIndex(Dungeon.CurrentRoom.RoomID);
        return index < 0 ? 0 : (int)Dungeon.roundInfos[index].m_ID;
    }

    public void NextRound()
    {
        // A level's rounds are numbered one after another (RoundInfo.MakeID).
        ++Round;
    }

    public bool IsFinalRound()
    {
        // Past the level's last round.
        return Dungeon.GetRoundIndex(Round) < 0;
    }

    public bool IsRoundEnd()
    {
        // Past the current room's last round.
        int start = Dungeon.GetRountStartIndex(Dungeon.CurrentRoom.RoomID);
        int index = Dungeon.GetRoundIndex(Round);
        return start < 0 || index < start || index >= start + Dungeon.GetRoundsCount(Dungeon.CurrentRoom.RoomID);
    }

    public int edEnemyLimit;
    public int edMaxEnemyLimit;
    public EliteSkillManager[] eliteSkillManagers = new EliteSkillManager[] { new EliteSkillManager(), new EliteSkillManager() };
    readonly List<NPCController> PreCreateMonsterList = new List<NPCController>();

    void _PreCreateOneEnemy(int monsterID)
    {
        // One more of this monster waits in the pool (a goblin or a minion the room may call).
        Game.MonsterInfo info = CommonData.Instance.GetMonsterInfo(monsterID);
        if (!NewObjectPool<NPCController>.Instance.IsContainsSource(info.m_ModelName))
        {
            NewObjectPool<NPCController>.Instance.AddSource(info.m_ModelName, CharMaker.PreCreateMonster(info));
        }
        NPCController clone = NewObjectPool<NPCController>.Instance.CloneSource(info.m_ModelName);
        if (clone != null)
        {
            clone.GetRef();
            clone._Init();
            PreCreateMonsterList.Add(clone);
        }
    }
    #endregion

    #region Characters
    /// <summary>
    /// The hero in the team's first slot, the one the player commands (ChangePC swaps him in).
    /// </summary>
    public PCController MainPC { get { return iCtrlManager != null && iCtrlManager.PlayerTeam.Count > 0 ? iCtrlManager.PlayerTeam[0] as PCController : null; } }
    public PCController Friend;
    public ChestController SelectedChest;
    public FormationType[] pFormationType = new FormationType[3];
    public FormationType[] eFormationType = new FormationType[3];

    /// <summary>
    /// The boss (m_Boss 3) among the monsters, also once it is down (the opening dragon's end reads it), or null.
    /// </summary>
    public CharController Boss
    {
        get
        {
            List<IController> monsters = iCtrlManager.Monster;
            for (int i = 0; i < monsters.Count; ++i)
            {
                if (monsters[i].CharAttr.Boss == 3)
                    return monsters[i] as CharController;
            }
            return null;
        }
    }

    public List<CharController> Monsters
    {
        get
        {
            List<CharController> monsters = new List<CharController>();
            List<IController> list = iCtrlManager.Monster;
            for (int i = 0; i < list.Count; ++i)
            {
                CharController ctrl = list[i] as CharController;
                if (ctrl != null)
                    monsters.Add(ctrl);
            }
            return monsters;
        }
    }

    public List<CharController> MonstersStillAlive
    {
        get
        {
            List<CharController> monsters = Monsters;
            monsters.RemoveAll(m => m.IsDead);
            return monsters;
        }
    }

    public int CurrentMonsterCount()
    {
        return MonstersStillAlive.Count;
    }

    static bool AllDead(List<IController> list)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && !list[i].IsDead)
                return false;
        }
        return true;
    }

    // In ARAM the fight's enemies are the whole enemy camp: its heroes, lane armies and buildings.
    public bool IsAllMonstersDead { get { return AllDead(IsARAMmode ? iCtrlManager.EnemyCampGroup : iCtrlManager.Monster); } }
    public bool IsAllMinionsDead { get { return AllDead(iCtrlManager.MonsterMinion); } }
    public bool IsAllPlayersDead { get { return AllDead(iCtrlManager.PlayerTeam); } }
    public bool IsAllEnemyPlayersDead { get { return AllDead(iCtrlManager.EnemyTeam); } }

    public int dodgeChance;
    public bool VIPautoSkill;
    public bool VIPautoPickItem;
    public bool VIPAutoOpenChest;
    public bool AutoPickMoney;
    public float VIPspeed = 1f;
    float _VIPspeedReal = 1f;
    /// <summary>
    /// The auto-battle's real speed (SetAutoSpeed): the fight runs at it while auto-battle is on
    /// (PauseController.ResetTimeScale).
    /// </summary>
    public float VIPspeedReal { get { return _VIPspeedReal; } set { _VIPspeedReal = value; PauseController.Instance.ResetTimeScale(); } }
    public bool IsAutoBattle { get { return autoAIEnable[(int)EAutoAIEnable.AutoBtn]; } }

    bool[] autoAIEnable = new bool[(int)EAutoAIEnable.Max];

    public void SetAutoAIEnable(EAutoAIEnable eAutoAIEnable, bool value)
    {
        autoAIEnable[(int)eAutoAIEnable] = value;
        RefreshAutoAIEnable();
        PauseController.Instance.ResetTimeScale();
    }

    /// <summary>
    /// The main PC's AI runs while any source asks for it, and always in PVP but the sequence (no
    /// joystick drives the hero there).
    /// </summary>
    void RefreshAutoAIEnable()
    {
        if (MainPC == null)
            return;
        bool enable = GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3);
        for (int i = 0; i < autoAIEnable.Length; ++i)
        {
            enable |= autoAIEnable[i];
        }
        MainPC.SetAIEnable(enable);
    }

    public void StartAllAI()
    {
        SetTeamAIEnable(iCtrlManager.PCTeam, true);
        SetTeamAIEnable(iCtrlManager.FriendTeam, true);
        SetTeamAIEnable(iCtrlManager.EnemyTeam, true);
    }

    public void StartAllAINoMainPC()
    {
        StartAllAI();
        RefreshAutoAIEnable();
    }

    static void SetTeamAIEnable(List<IController> team, bool value)
    {
        for (int i = team.Count - 1; i >= 0; --i)
        {
            team[i].SetAIEnable(value);
        }
    }

    /// <summary>
    /// The main PC comes onto the field (the team waits hidden while the room is entered): shown,
    /// on the grid, followed by the camera, its AI as the auto button has it.
    /// </summary>
    public void ResumeMainPC()
    {
        MainPC.gameObject.SetActive(true);
        MainPC.SetVisible(true);
        MainPC.UpdateGrid();
        MainCameraCtrl.ChangeTarget(MainPC.transform, SmoothFollow.CameraState.NormalTargeting);
        RefreshAutoAIEnable();
    }

    /// <summary>
    /// The team's portraits: tapping one changes the main PC to it (in PVP the camera's focus).
    /// </summary>
    public void InitHUDCharacterState()
    {
        if (IsPVPmode)
            GameUI.InitPlayerState(iCtrlManager.PlayerTeam, ChangePVPFocus);
        else
            GameUI.InitPlayerState(iCtrlManager.PlayerTeam, ChangePC);
    }

    public void DestroyHUDCharacters()
    {
        GameUI.m_ctrl.HUD_PlayerStats.DestroyHUDCharacters();
        GameUI.m_ctrl.HUD_EnemyPlayerStats.DestroyHUDCharacters();
    }

    /// <summary>
    /// In a networked fight the opponents are the other members' characters, made as they join
    /// (NetworkRemoteCharacter); here they get the enemy's portraits.
    /// </summary>
    void CreateNetworkingOpponentTeam()
    {
        GameUI.m_ctrl.HUD_EnemyPlayerStats.PVPInit();
    }

    /// <summary>
    /// The opponent's team (BattleInfo.PVPOpponentTeam), made hidden as the enemy's heroes, each
    /// with its red bar and its portrait; they come in with PVPEnemyEnterGame.
    /// </summary>
    void EXCreateEnemyPlayers()
    {
        List<Hero> enemies = new List<Hero>();
        CreateTeamMemberData(enemies, true);
        for (int i = 0; i < enemies.Count; ++i)
        {
            GameObject go = CharMaker.CreateCharacter(enemies[i], EICtrlType.Enemy, CampType.EnemyCamp);
            PCController pc = go.GetComponent<PCController>();
            pc.teamType = PCController.TeamType.Enemy;
            pc.TeamIndex = i;
            iCtrlManager.AddController(pc);
            pc.BindHUD(HUDHPBarSprite.BarColor.Red);
            pc.gameObject.SetActive(false);
        }
        GameUI.m_ctrl.HUD_EnemyPlayerStats.PVPInit();
    }

    /// <summary>
    /// A PVP fight opens with the teams in their places, each hero facing its opponent, and their
    /// entrance (RotateCutinCameraPVPStart), which then starts the fight.
    /// </summary>
    void StartPVPFight()
    {
        SetPVPPlayerPos();
        SetPVPEnemyPos();
        SetDefaultTarget();
        Vector3[] pcPos = GameMode(Game.BattleType.PVP4) ? pvp4PCPos : GameMode(Game.BattleType.PVP3) ? pvp3PCPos : pvpPCPos;
        Vector3[] enemyPos = GameMode(Game.BattleType.PVP4) ? pvp4EnemyPos : GameMode(Game.BattleType.PVP3) ? pvp3EnemyPos : pvpEnemyPos;
        StartCoroutine(RotateCutinCameraPVPStart(0.5f, 1f, pcPos[0], enemyPos[0]));
    }

    /// <summary>
    /// The next round of the best of three (count is the rounds begun before it; every round is
    /// fought by the same teams): both teams made again, whole, in their places, hidden until
    /// PVP2CharIn.
    /// </summary>
    public void CreatePVP2Char(int count)
    {
        CreateMainPC();
        EXCreateEnemyPlayers();
        SetPVPPlayerPos();
        SetPVPEnemyPos();
    }

    /// <summary>
    /// The round's teams come in and fight, the main hero followed by the camera.
    /// </summary>
    public void PVP2CharIn()
    {
        PVPPlayerTeamEnterGame();
        PVPEnemyEnterGame();
        MainCameraCtrl.ChangeTarget(MainPC.transform, SmoothFollow.CameraState.NormalTargeting);
        leaderArrow.PC = MainPC.transform;
        SetDefaultTarget();
        StartAllAI();
    }

    /// <summary>
    /// The time is up: the fight ends where it stands, a win only if the opponent's team has
    /// fallen (Scene3D.GoToLobbyScene decides).
    /// </summary>
    public void PVPEnd()
    {
        FightState.PVPFinish(MainPC.Position);
    }

    /// <summary>
    /// The player's team comes onto the field: in its places in the world boss and the mine (the
    /// PVP places are set before the entrance), each hero entering.
    /// </summary>
    public void PVPPlayerTeamEnterGame()
    {
        if (GameMode(Game.BattleType.WorldBoss))
            SetWorldBossPlayerPos();
        else if (GameMode(Game.BattleType.Mine))
            SetMinePlayerPos();
        for (int i = 0; i < iCtrlManager.PCTeam.Count; ++i)
        {
            (iCtrlManager.PCTeam[i] as PCController).PCIn();
        }
    }

    /// <summary>
    /// The opponent's team comes onto the field (in the mine, to its places), each hero shown
    /// entering.
    /// </summary>
    public void PVPEnemyEnterGame()
    {
        if (GameMode(Game.BattleType.Mine))
            SetMineEnemyPos();
        for (int i = 0; i < iCtrlManager.EnemyTeam.Count; ++i)
        {
            (iCtrlManager.EnemyTeam[i] as PCController).PCInForShow();
        }
    }

    /// <summary>
    /// A side's heroes for the fight: the opponent's as the server sent them
    /// (BattleInfo.PVPOpponentTeam), the player's copied from the battle's team group.
    /// </summary>
    public static void CreateTeamMemberData(List<Hero> team, bool isEnemy)
    {
        BattleInfo battle = Singleton<BattleInfo>.Instance;
        team.Clear();
        if (isEnemy)
        {
            team.AddRange(battle.PVPOpponentTeam);
            return;
        }
        MainPlayer player = Singleton<MainPlayer>.Instance;
        for (int i = 0, imax = player.GetTeamCount(battle.teamGroupID); i < imax; ++i)
        {
            Hero member = player.GetTeamMember(battle.teamGroupID, i);
            if (member != null)
                team.Add(new Hero(member));
        }
    }

    /// <summary>
    /// In ARAM a hero's bar carries its player's name: the player's own for the player's camp, the
    /// opponent's (BattleInfo._enemyName) for the enemy's.
    /// </summary>
    public static void SetARAMName(PCController pc)
    {
        pc.AccountName = pc.Camp == CampType.PcCamp ? Singleton<MainPlayer>.Instance.Username : Singleton<BattleInfo>.Instance._enemyName;
        pc.Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type.NORMAL);
        pc.Update_ARAM_Type_Name(pc.AccountName);
        pc.Update_ARAM_Type_MaxHp();
    }

    public static bool ARAM_FirstKill = true;

    /// <summary>
    /// The first kill of an ARAM fight is announced once.
    /// </summary>
    public static void SetFirstKill()
    {
        ARAM_FirstKill = false;
    }

    /// <summary>
    /// Gives each character the shaders of the options now set.
    /// </summary>
    public static void RefrashCharacterList(List<IController> characters)
    {
        foreach (IController character in characters)
        {
            if (character != null)
            {
                character.ChangeShaderForOption();
            }
        }
    }

    public IController SelectNearestTarget(IController self, Vector3 position, bool includeDead, List<IController> targets, float radius = 999f, bool checkVisible = true, bool checkZone = true, bool checkObstacle = false, bool checkPath = false)
    {
        // The nearest of the targets within the radius of the position, leaving out the dead (unless
        // asked), the hidden, those in another zone or room, and those behind an obstacle.
        IController nearest = null;
        float nearestSqr = radius * radius;
        for (int i = 0; i < targets.Count; ++i)
        {
            IController target = targets[i];
            if (!_CanSelect(self, target, includeDead, checkVisible, checkZone))
                continue;
            float sqr = MathFormula.SqrMagnitude2D(position, target.Position);
            if (sqr > nearestSqr)
                continue;
            if ((checkObstacle || checkPath) && GridSystem != null && GridSystem.HaveObstacle(position, target.Position))
                continue;
            nearestSqr = sqr;
            nearest = target;
        }
        return nearest;
    }

    public IController SelectNearestEnemyCampTarget(IController self, bool includeDObject = false, float radius = 999f)
    {
        IController target = SelectNearestTarget(self, self.Position, false, iCtrlManager.GetGroupByCamp(self.Camp, false), radius);
        if (target == null && includeDObject)
            target = SelectNearestDObject(self, false, radius);
        return target;
    }

    public IController SelectNearestDObject(IController self, bool includeDead, float radius)
    {
        return SelectNearestTarget(self, self.Position, includeDead, iCtrlManager.DObjects, radius);
    }

    public int SelectRangeDiffCampTargetCount(IController self, float range, bool includeTower = true, bool includeDObject = false)
    {
        List<IController> targets = new List<IController>(iCtrlManager.GetGroupByCamp(self.Camp, false));
        if (includeDObject)
            targets.AddRange(iCtrlManager.DObjects);
        int count = 0;
        for (int i = 0; i < targets.Count; ++i)
        {
            if (!includeTower && targets[i] is TrapController)
                continue;
            if (_CanSelect(self, targets[i], false, true, true) && MathFormula.SqrMagnitude2D(self.Position, targets[i].Position) <= range * range)
                ++count;
        }
        return count;
    }

    public int SelectRangeTargetCount(Vector3 point, CampType camp, bool includeDead, List<IController> targets, float sqrMagnitude, bool checkVisible, bool checkZone)
    {
        int count = 0;
        for (int i = 0; i < targets.Count; ++i)
        {
            IController target = targets[i];
            if (target == null || target.Camp == camp || !_CanSelect(null, target, includeDead, checkVisible, checkZone))
                continue;
            if (MathFormula.SqrMagnitude2D(point, target.Position) <= sqrMagnitude)
                ++count;
        }
        return count;
    }

    /// <summary>
    /// The target nearest to self on the ground plane, or null for an empty list.
    /// </summary>
    public IController GetNearest(IController self, List<IController> targets)
    {
        return _GetNearest(self, targets, false);
    }

    /// <summary>
    /// As GetNearest, but only among targets with no obstacle between them and self.
    /// </summary>
    public IController GetNearestSee(IController self, List<IController> targets)
    {
        return _GetNearest(self, targets, true);
    }

    IController _GetNearest(IController self, List<IController> targets, bool mustSee)
    {
        IController nearest = null;
        float nearestSqr = float.MaxValue;
        for (int i = 0; i < targets.Count; ++i)
        {
            IController target = targets[i];
            if (target == null || target == self)
                continue;
            if (mustSee && GridSystem.HaveObstacle(self.Position, target.Position))
                continue;
            float sqr = MathFormula.SqrMagnitude2D(self.Position, target.Position);
            if (sqr < nearestSqr)
            {
                nearestSqr = sqr;
                nearest = target;
            }
        }
        return nearest;
    }

    public bool CheckInOtherRoomByHeight(Vector3 target, Vector3 self)
    {
        // Floors more than a storey apart are other rooms.
        return Mathf.Abs(target.y - self.y) > OtherRoomHeight;
    }

    /// <summary>
    /// Paths are searched on the current room's grid once it is built.
    /// </summary>
    public bool CanDoPathfind
    {
        get { return GridSystem != null && GridSystem.Initialized && Dungeon.State == Dungeon.RoomState.Waiting; }
    }

    /// <summary>
    /// The height between two floors that makes them other rooms.
    /// </summary>
    const float OtherRoomHeight = 3f;

    /// <summary>
    /// Whether the target may be chosen: present, not self, alive unless the dead are asked for,
    /// seen, and in the same zone and room.
    /// </summary>
    bool _CanSelect(IController self, IController target, bool includeDead, bool checkVisible, bool checkZone)
    {
        if (target == null || target == self || !target.gameObject.activeInHierarchy)
            return false;
        if (!includeDead && target.IsDead)
            return false;
        CharController charTarget = target as CharController;
        if (checkVisible && charTarget != null && !charTarget.Visible)
            return false;
        if (checkZone && self != null && CheckInOtherRoomByHeight(target.Position, self.Position))
            return false;
        return true;
    }

    readonly CutsceneObjectManager cutsceneObjectManager = new CutsceneObjectManager();

    /// <summary>
    /// The room's cutscene object of the kind the dungeon waits on (an elevator) takes the
    /// character in.
    /// </summary>
    public void InterActCutsceneObject(IController ctrl)
    {
        if (Dungeon.eCutsceneType == CutsceneObject.EType.None)
            return;
        cutsceneObjectManager.Init(Dungeon.CurrentRoom.GetComponentsInChildren<CutsceneObject>());
        cutsceneObjectManager.PlayIn(ctrl as CharController, Dungeon.eCutsceneType);
    }

    public void InterActCutsceneObjectByMainPC()
    {
        InterActCutsceneObject(MainPC);
    }

    public AudioObject PlayObjectSound(IController owner, GameObject go, string soundName, string path, string category, float delay, bool loop)
    {
        AudioObject audio = Singleton<GameSoundManager>.Instance.PlaySound(soundName, path, category, delay, loop, 5, 1f);
        if (audio != null && go != null)
        {
            audio.transform.parent = go.transform;
            audio.transform.localPosition = Vector3.zero;
        }
        return audio;
    }

    public LoLSound lolSound;
    public string ReconnectingStr;
    public float C_ARAMLongAttackMaxRange;
    public bool ClickToStartFighting;
    public bool Use_D_Pad;
    public bool ForceAnimation { get { return IsTutorial && TutorialState.ForceAnimation; } }
    public bool IsMotionLog;
    public bool IsAutoAILog;
    public bool Flag_DieRagdoll = true;
    public bool Flag_DoHitEffect = true;
    public bool ToggleShowMonsterShadow;
    public bool ShortUlt;
    #endregion

    #region Loading bar
    const int LoadingSteps = 14;
    int m_iLoadingStep;

    void SetBarFillAmount()
    {
        ++m_iLoadingStep;
        GameUI.SetBarFillAmount(Mathf.Min(100, m_iLoadingStep * 100 / LoadingSteps));
    }
    #endregion

    #region Collectors
    GameObject Collecter(ref GameObject holder, string name)
    {
        if (holder == null)
        {
            holder = new GameObject(name);
        }
        return holder;
    }

    GameObject _NPCCollecter, _DObjectCollecter, _PoolCollecter, _SFXCollecter, _TreasureManagerCollecter, _TreasurePool;
    public GameObject NPCCollecter { get { return Collecter(ref _NPCCollecter, "NPCCollecter"); } }
    public GameObject DObjectCollecter { get { return Collecter(ref _DObjectCollecter, "DObjectCollecter"); } }
    public GameObject PoolCollecter { get { return Collecter(ref _PoolCollecter, "PoolCollecter"); } }
    public GameObject SFXCollecter { get { return Collecter(ref _SFXCollecter, "SFXCollecter"); } }
    public GameObject TreasureManagerCollecter { get { return Collecter(ref _TreasureManagerCollecter, "TreasureManagerCollecter"); } }
    public GameObject TreasurePool { get { return Collecter(ref _TreasurePool, "TreasurePool"); } }

    readonly List<GameObject> destroyOnChangeRoom = new List<GameObject>();

    public void DestroyWhenChangeRoomFor(GameObject go)
    {
        destroyOnChangeRoom.Add(go);
    }

    void DestroyObjectsOfRoom()
    {
        for (int i = destroyOnChangeRoom.Count - 1; i >= 0; --i)
        {
            if (destroyOnChangeRoom[i] != null)
                Destroy(destroyOnChangeRoom[i]);
        }
        destroyOnChangeRoom.Clear();
    }

    /// <summary>
    /// The particles emit unless the options ask for speed over looks (Performance).
    /// </summary>
    public static void ToggleParticleEffect(IList<ParticleSystem> particles)
    {
        bool emit = Singleton<Option>.Instance.currentModel != Option.Model.Performance;
        for (int i = 0; i < particles.Count; i++)
        {
            if (particles[i] != null)
            {
                particles[i].enableEmission = emit;
            }
        }
    }

    /// <summary>
    /// The particles under go, as the options ask.
    /// </summary>
    public static void ToggleParticleEffect(GameObject go, ParticleLevel level = ParticleLevel.OFF, float delay = 0f)
    {
        ToggleParticleEffect(go.GetComponentsInChildren<ParticleSystem>(true));
    }
    #endregion

    #region Room objects
    public DropManager DropDataManager;
    public List<DungeonRoomObjectData> ChestData = new List<DungeonRoomObjectData>();
    public List<List<DungeonRoomObjectData>> DObjectData = new List<List<DungeonRoomObjectData>>();
    public List<DungeonRoomObjectData> TreasureObjectData = new List<DungeonRoomObjectData>();
    public List<DungeonRoomObjectData> TrapData = new List<DungeonRoomObjectData>();

    bool InThisRoom(DungeonRoomObjectData data)
    {
        return data.belongToRoomID == Dungeon.CurrentRoom.RoomID;
    }

    List<DungeonRoomObjectData> Filter(List<DungeonRoomObjectData> list, bool inThisRoom)
    {
        return list.FindAll(d => InThisRoom(d) == inThisRoom);
    }

    List<List<DungeonRoomObjectData>> Filter(List<List<DungeonRoomObjectData>> groups, bool inThisRoom)
    {
        List<List<DungeonRoomObjectData>> result = new List<List<DungeonRoomObjectData>>();
        for (int i = 0; i < groups.Count; ++i)
        {
            List<DungeonRoomObjectData> group = Filter(groups[i], inThisRoom);
            if (group.Count > 0)
                result.Add(group);
        }
        return result;
    }

    public List<DungeonRoomObjectData> GetChestDataInThisRoom()
    {
        return Filter(ChestData, true);
    }

    public List<DungeonRoomObjectData> GetChestDataNotInThisRoom()
    {
        return Filter(ChestData, false);
    }

    public List<List<DungeonRoomObjectData>> GetDObjectInThisRoom()
    {
        return Filter(DObjectData, true);
    }

    public List<List<DungeonRoomObjectData>> GetDObjectNotInThisRoom()
    {
        return Filter(DObjectData, false);
    }

    public List<DungeonRoomObjectData> GetTreasureObjectInThisRoom()
    {
        return Filter(TreasureObjectData, true);
    }

    public List<DungeonRoomObjectData> GetTreasureObjectNotInThisRoom()
    {
        return Filter(TreasureObjectData, false);
    }

    public int GetTreasureObjectCountInThisRoom { get { return GetTreasureObjectInThisRoom().Count; } }
    public int ThisRoomChestCount { get { return iCtrlManager.Chest.Count; } }

    public void RemoveTreasureObject(DungeonRoomObjectData data)
    {
        TreasureObjectData.Remove(data);
    }

    public void PickOneTreasure(TreasureObject treasure, PCController pc)
    {
        // What is picked up joins the stage's collection (gold by its amount) and the treasure is done.
        DropDataManager.AddItemToCurrentCollection(treasure.itemID, treasure.gold);
        treasure.InterActEnd();
    }

    public void ToggleOffAllChestRadar()
    {
        List<IController> chests = iCtrlManager.Chest;
        for (int i = 0; i < chests.Count; ++i)
        {
            CharController chest = chests[i] as CharController;
            if (chest != null && chest.HUDObject != null)
                chest.ToggleRadar(false);
        }
    }
    #endregion

    #region Camera
    public Camera CameraMain { get { return Camera.main; } }
    public CameraMode CurrentCameraMode;
    public bool resetCameraSpecialCase;
    public Rect Boundary;
    public float m_fOriginCameraDistance;
    public float m_fOriginCameraHeight;
    public float m_fOriginCameraRotationSpeed;
    public float m_fOriginCameraFieldOfView;
    public Vector3 m_fOriginCameraEular;
    public float m_fOriginCameraFarClipPlane;
    public float m_fOriginCameraDistance_boss;
    public float m_fOriginCameraHeight_boss;
    public float m_fOriginCameraRotationSpeed_boss;
    public float CameraDistance_boss2;
    public float CameraHeight_boss2;
    public float CameraRotationSpeed_boss2;
    public float CameraFarClipPlane_boss2;
    float fAngle;
    float fAngle2;
    float fTimePlayed;
    bool bRuningRotat;
    int mainCameraCullingMask = -1;
    int uiCameraCullingMask = -1;

    public void SetMainCameraCullingMask(int mask)
    {
        if (mainCameraCullingMask == -1)
            mainCameraCullingMask = CameraMain.cullingMask;
        CameraMain.cullingMask = mask;
    }

    public void UndoMainCameraCullingMask()
    {
        if (mainCameraCullingMask != -1)
        {
            CameraMain.cullingMask = mainCameraCullingMask;
            mainCameraCullingMask = -1;
        }
    }

    public void SetUICameraCullingMask(int mask)
    {
        if (uiCameraCullingMask == -1)
            uiCameraCullingMask = Camera2D.cullingMask;
        Camera2D.cullingMask = mask;
    }

    public void UndoUICameraCullingMask()
    {
        if (uiCameraCullingMask != -1)
        {
            Camera2D.cullingMask = uiCameraCullingMask;
            uiCameraCullingMask = -1;
        }
    }
    #endregion

    #region Arrows
    public LeaderArrow leaderArrow;
    Vector3 _nextExitPos;
    bool[] enableLeaderArrow = new bool[] { true };
    readonly List<LeaderArrow> PCArrows = new List<LeaderArrow>();

    public void DisableAllPCArrow()
    {
        foreach (var Arrow in PCArrows)
        {
            if (Arrow != null && Arrow.gameObject != null)
            {
                Destroy(Arrow.gameObject);
            }
        }
    }

    public void ClearArrowsList()
    {
        DisableAllPCArrow();
        PCArrows.Clear();
    }

    void ReplacePCArrow(Transform pc, string assetPath)
    {
        for (int i = 0; i < PCArrows.Count; i++)
        {
            if (PCArrows[i] == null || PCArrows[i].PC != pc)
                continue;
            string name = PCArrows[i].name;
            Destroy(PCArrows[i].gameObject);
            var ArrowObj = Instantiate(loader.GetAsset(assetPath)) as GameObject;
            var Arrow = ArrowObj.GetComponent<LeaderArrow>();
            Arrow.name = name;
            Arrow.PC = pc;
            PCArrows[i] = Arrow;
            PCArrows[i].transform.parent = pc;
        }
    }

    public void OpenPCSkillArrow(Transform pc)
    {
        ReplacePCArrow(pc, "SFX/IP_P01_yellow");
    }

    public void ClosePCSkillArrow(Transform pc)
    {
        ReplacePCArrow(pc, "SFX/IP_P01_green");
    }
    #endregion

    #region Resist break, low HP, exchange
    bool _isResistBreakActioning;
    bool _StopResistBreak;
    bool canShowResistBreak;
    IController _ResistIC;
    GameSFX _ResistSFX;
    public float comboShowingTime;
    bool lowHPAction;
    bool lowHPSoundCD;
    float lowHPSoundCDTimer;
    bool _canChangePC = true;
    float _Force = -1f;
    ResumeManager _ResumeManager;
    DungeonRoomExit fromExit;
    GameObject fromDoor;
    Grid fromDoorGrid;
    readonly List<List<PCController>> exchangeMap = new List<List<PCController>>();

    public BossViewHandler BossViewHandler = new BossViewHandler();
    public BossHPHandler BossHPHandler = new BossHPHandler(null);
    #endregion

    #region Spawn positions
    public static Vector3[] aramPCPos;
    public static Vector3[] aramEnemyPos;
    public static Vector3[] aramArmyPos;
    public static Vector3[] minePCPos;
    public static Vector3[] mineEnemyPos;
    static int RunePlayerPosIndex;
    static int RuneEnemyPosIndex;
    public Vector3[] pvpPCPos;
    public Vector3[] pvpEnemyPos;
    public Vector3[] pvp3PCPos;
    public Vector3[] pvp3EnemyPos;
    public Vector3[] pvp4PCPos;
    public Vector3[] pvp4EnemyPos;
    public Vector3 pvpPCOtherPos;
    public Vector3 pvpEnemyOtherPos;
    public Vector3[] worldBossPos;
    public static readonly Vector3 OutPosition = new Vector3(-9999f, -9999f, -9999f);
    #endregion
}
