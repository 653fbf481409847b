/*
 * Runs the networked client side of an ARAM/PVP battle scene on top of Scene3D. It registers
 * itself with the NetworkController singleton and then works through a chain of coroutines. Start
 * waits for the networking scene. Initialize then waits until StartLoadGame receives the level and
 * dungeon ids, serializes and sends the local team, and builds the scene one step per frame while
 * advancing a loading bar. After init it holds the fight until WaitServerPlayBeforeFighting is
 * set. PCTeam is shared state: slot 0 is always MainPC, and swaps, deaths and revives all rewrite
 * that list in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetworkClientMain : Scene3D, NetworkMain
{
    public NetworkController netCtrl;

    #region Unity Inspector
    [SerializeField]
    Camera camera3D;
    [SerializeField]
    Camera camera2D;

    GameObject JoystickPrefabs;
    [SerializeField]
    EasyJoystick easyJoystick;
    [HideInInspector]
    public EasyJoystickAdapter joystickAdapter;

    GameObject _NetworkCharacterCollector;

    public Camera otherCamera;
    [HideInInspector]
    public GameObject InactivatedObjects;
    #endregion

    #region Properties
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened client main; it is null before
    /// then.
    /// </summary>
    static NetworkClientMain m_Instance = null;
    public static NetworkClientMain Instance { get { return m_Instance; } }

    public override bool Networking { get { return true; } }
    /// <summary>
    /// Both cameras come from the live scene at call time, not from the serialized
    /// camera3D/camera2D fields.
    /// </summary>
    public override Camera Camera2D { get { return UICamera.currentCamera; } }
    public override Camera Camera3D { get { return Camera.main; } }

    protected override GameObject _joystickPrefab { get { return JoystickPrefabs; } set { JoystickPrefabs = value; } }
    protected override EasyJoystick _easyJoystick { get { return easyJoystick; } }
    public override EasyJoystickAdapter JoystickAdapter { get { return joystickAdapter; } set { joystickAdapter = value; } }

    /// <summary>
    /// Lazily creates an empty root object on first access, and creates it again if the old one has
    /// been destroyed.
    /// </summary>
    public GameObject NetworkCharacterCollector
    {
        get
        {
            if (_NetworkCharacterCollector == null)
            {
                _NetworkCharacterCollector = new GameObject("NetworkCharacterCollector");
            }

            return _NetworkCharacterCollector;
        }
    }

    public List<Hero> team = new List<Hero>();
    public List<PCController> PCTeam = new List<PCController>();
    /// <summary>
    /// Leader arrows for the own team. OpenPCSkillArrow and ClosePCSkillArrow replace entries by
    /// index, so each slot keeps matching the PC whose Transform it holds.
    /// </summary>
    List<LeaderArrow> PCArrows = new List<LeaderArrow>();

    [SerializeField]
    Game.BattleType _eBattleType = Game.BattleType.Normal;
    /// <summary>
    /// Battle type resolution: a LevelID of 0 or less gives Normal; otherwise a non-Normal type set
    /// in BattleInfo wins. Failing that, the level's type is looked up once and cached in
    /// _eBattleType.
    /// </summary>
    public override Game.BattleType eBattleType
    {
        get
        {
            if (LevelID <= 0)
                return Game.BattleType.Normal;
            else
            {
                if (Singleton<BattleInfo>.Instance.BattleType != Game.BattleType.Normal)
                    return Singleton<BattleInfo>.Instance.BattleType;

                if (_eBattleType == Game.BattleType.Normal)
                    _eBattleType = BattleInfo.getLevelBattleType(LevelID);

                return _eBattleType;
            }
        }
    }

    #region Lifecycle / Change PC / Dead / Revive
    protected override void Awake()
    {
        // Awake still registers with the controller after logging, so NetworkController must exist
        // before this scene object awakes.
        if (!NetworkController.InstanceCreated)
        {
            Debug.LogError("NetworkController Not Created!");
            enabled = false;
        }

        base.Awake();

        m_Instance = this;

        // When the base scene finishes building its dungeon, this callback reports that to the
        // server.
        OnDungeonCreated = SendDungeonCreatedToServer;

        netCtrl = Singleton<NetworkController>.Instance;
        netCtrl.StartNetworkMain(this);
        // Incoming network-view serialization is routed to OnNetworkViewAction, which ignores it
        // until StartTimer is set.
        netCtrl.OnSerializeNetworkViewAction = OnNetworkViewAction;

        // Paired with the unsubscribe in OnDestroy so a static event does not keep calling into a
        // destroyed scene.
        CharMaker.onPlayerCreated += NetworkRemoteCharacter.SyncLocalPlayer;
    }

    protected override void OnDestroy()
    {
        // Iterates over a copy, so the loop is not disturbed if the list changes while its objects
        // are destroyed.
        foreach (GameObject viewObj in new List<GameObject>(NetworkRemoteCharacter.pvpNetworkViewList))
        {
            Destroy(viewObj);
        }

        // Drops buffered RPCs that were registered under this object's network view.
        Network.RemoveRPCs(networkView.viewID);

        CharMaker.onPlayerCreated -= NetworkRemoteCharacter.SyncLocalPlayer;

        base.OnDestroy();
    }

    /// <summary>
    /// Builds a hidden enemy-side character with a red HUD bar and a red arrow. Unlike
    /// CreateClientPlayer, it adds the result to no team list.
    /// </summary>
    GameObject CreateMember(Hero hero)
    {
        if (hero == null)
        {
            DebugFight.LogError("hero == null");
            return null;
        }

        GameObject player = CharMaker.CreateCharacter(hero, EICtrlType.Enemy, CampType.EnemyCamp);
        if (player == null)
        {
            DebugFight.LogError("player == null");
            return null;
        }

        PCController pc = player.GetComponent<PCController>();
        pc.teamType = PCController.TeamType.Enemy;
        pc.SetVisible(false);

        pc.BindHUD(HUDHPBarSprite.BarColor.Red);
        pc.Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type.NORMAL);
        pc.Update_ARAM_Type_MaxHp();

        var ArrowObj = Instantiate(loader.GetAsset("SFX/IP_Aram_red")) as GameObject;
        var Arrow = ArrowObj.GetComponent<LeaderArrow>();
        Arrow.PC = pc.UnityTransform;
        Arrow.transform.parent = pc.UnityTransform;

        return player;
    }

    public override bool IsMainPC(GameObject go)
    {
        if (MainPC == null)
            return false;

        // Compares Unity instance IDs, so only the exact same GameObject counts as the main PC.
        return MainPC.gameObject.GetInstanceID() == go.GetInstanceID();
    }

    /// <summary>
    /// Only acts when curr is the main PC. It takes the first team slot for which ChangePC(int)
    /// succeeds, then refocuses the camera if it is not parented and can scatter the new main PC
    /// within 7.5 units.
    /// </summary>
    public override void ChangePC(GameObject curr, bool changePos)
    {
        if (IsMainPC(curr))
        {
            for (int i = 0, iMax = PCTeam.Count; i < iMax; ++i)
            {
                if (ChangePC(i))
                {
                    if (MainCameraCtrl.transform.parent == null)
                    {
                        MainCameraCtrl.FocusOn(MainPC.transform, false, null);
                        MainCameraCtrl.SetWaitingTerm(0.25f);
                        MainCameraCtrl.SetCameraMoveSpeed(50f);
                    }

                    if (changePos)
                        TELRIRELMainController.ChangePCRandomPosition(MainPC, 7.5f);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Swaps PCTeam[index] into slot 0. For example, with [A,B,C] and index 2, the team becomes
    /// [C,B,A]. C takes A's position, facing, grid and light and becomes MainPC; A is sent out with
    /// TeamIndex 2. It fails while the camera controller is disabled, for an index beyond the list,
    /// for a dead target, or while either PC is mid-change.
    /// </summary>
    public bool ChangePC(int index)
    {
        if (!MainCameraCtrl.enabled)
            return false;

        if (index > PCTeam.Count - 1)
            return false;

        if (PCTeam[index].IsDead)
            return false;

        if (IsChangingPC(index))
            return false;

        // The outgoing PC's position, facing and grid are read before slot 0 is overwritten,
        // because afterwards the old reference only survives in oldPC.
        PCController oldPC = PCTeam[0];
        Grid oldGrid = PCTeam[0].grid;

        PCTeam[0] = PCTeam[index];
        PCTeam[0].TeamIndex = 0;
        PCTeam[0].SetPosition(oldPC.Position);
        PCTeam[0].UnityTransform.forward = oldPC.UnityTransform.forward;
        PCTeam[0].grid = oldGrid;
        PCTeam[0].PCIn();
        PCTeam[0].StartUCBuffTimer();
        TELRIRELMainController.ChangeLightOwner(oldPC, PCTeam[0]);

        PCTeam[index] = oldPC;
        PCTeam[index].TeamIndex = index;
        PCTeam[index].PCOut();

        // After the swap, slot index holds the old main PC; if it was dead, the HUD dead marks are
        // moved with it.
        if (PCTeam[index].IsDead)
        {
            PCTeam[0].SetHUDDead(false);
            PCTeam[index].SetHUDDead(true);
        }

        hideWallEffect.source = PCTeam[0].transform;
        MainCameraCtrl.ChangeTarget(PCTeam[0].UnityTransform, SmoothFollow.CameraState.NormalTargeting);
        MainPC = PCTeam[0];

        return true;
    }

    public bool IsChangingPC(int index)
    {
        if (PCTeam[0].IsChangingPC)
            return true;

        if (PCTeam[index].IsChangingPC)
            return true;

        return false;
    }

    /// <summary>
    /// True for an empty team as well, since the loop then never finds a living member.
    /// </summary>
    public bool IsAllPlayersDead
    {
        get
        {
            for (int i = 0, iMax = PCTeam.Count; i < iMax; ++i)
            {
                if (!PCTeam[i].IsDead)
                    return false;
            }

            return true;
        }
    }

    public override void CheckPCAllDead(PCController pc)
    {
    }

    public override void OnPCDead(PCController pc, PCController who)
    {
    }

    public override void OnPCDeadEnd(PCController pc)
    {
        switch (eBattleType)
        {
            case Game.BattleType.ARAMStory:
            case Game.BattleType.ARAM:
                pc.aramDeadCount++;
                // Revive delay grows by 5 seconds per death: the first death gives 5s, the second
                // 10s, the third 15s.
                float reviveTime = 5f + (pc.aramDeadCount - 1) * 5;

                // Enemy-team characters use the enemy stats panel, indexed by TeamIndex. Own-team
                // characters use the player panel, indexed by PCTeamIndex.
                HUDCharacterState playerStats = GameUI.m_ctrl.HUD_PlayerStats;
                int statsIndex = pc.PCTeamIndex;
                if (pc.teamType == PCController.TeamType.Enemy)
                {
                    playerStats = GameUI.m_ctrl.HUD_EnemyPlayerStats;
                    statsIndex = pc.TeamIndex;
                }

                playerStats.character[statsIndex].StartDeadTimer(reviveTime);
                TELRIRELMainController.ReviveAHero(pc, reviveTime);

                // When the main PC dies, camera control moves from the follow controller to the
                // free cameraMover and a black page is pushed over the view.
                if (IsMainPC(pc.gameObject))
                {
                    GameUI.ARAM_ShowDeadMessage(reviveTime);
                    cameraMover.enabled = true;
                    MainCameraCtrl.enabled = false;
                    GameUI.PushBlackPage();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs Influence.Revive from last slot to first, then restores full HP and MP on every
    /// non-null PC. Only slot 0 plays the revive animation and regains interaction; the others idle
    /// on a looping wait animation.
    /// </summary>
    public override void ReviveAll()
    {
        for (int i = PCTeam.Count - 1; i >= 0; --i)
        {
            PCTeam[i].Influence.Revive();
        }

        for (int i = 0; i < PCTeam.Count; ++i)
        {
            PCController pc = PCTeam[i];
            if (pc == null)
                continue;

            pc.SetHP(pc.CharAttr.MaxHP);
            pc.CharAttr.MP = pc.CharAttr.MaxMP;

            if (i == 0)
            {
                pc.CharAnimation.Play(AnimationHandler.AnimationID.DEAD_REVIVE, true, AnimationHandler.EWrapMode.ClampForeverOnce);
                pc.TurnOnInterAct();
            }
            else
            {
                pc.CharAnimation.Play(AnimationHandler.AnimationID.WAIT, true, AnimationHandler.EWrapMode.LoopLoop);
            }

            pc.SetHUDDead(false);
            pc.UpdateCurrentHUDStatus();
        }

        // Assumes MainPC is set; it is re-enabled and reactivated after the whole team is
        // restored.
        MainPC.enabled = true;
        MainPC.gameObject.SetActive(true);
    }
    #endregion

    #region ARAM
    #region M-View
    /// <summary>
    /// Loaded from the loader on first use and cached; it is loaded again only if the cached
    /// reference is null.
    /// </summary>
    public override Material DeadMaterial
    {
        get
        {
            if (mDeadMaterial == null)
                mDeadMaterial = loader.GetAsset("Material/dissolver") as Material;

            return mDeadMaterial;
        }
    }

    Material mDeadMaterial;

    public override Material EliteMaterial
    {
        get
        {
            if (mEliteMaterial == null)
                mEliteMaterial = loader.GetAsset("Material/Elite") as Material;

            return mEliteMaterial;
        }
    }

    Material mEliteMaterial;
    #endregion

    #region UltraCombo
    public UltraCombo UltraComboData { get; private set; }
    public override UltraCombo GetUltraComboData() { return UltraComboData; }
    #endregion

    #region PC Controller
    public override IController MainPC_ICtrl { get { return MainPC; } }

    public override PCController MainPCCtrl { get { return MainPC; } }
    public PCController MainPC;
    public GameObject MainCharacter;
    GameObject ProjectorLight;

    /// <summary>
    /// Fills the team list through the controller and then spawns characters from teamMember, a
    /// separate list that CreateTeamMemberData filled earlier.
    /// </summary>
    void CreateTeamMembers()
    {
        TELRIRELMainController.CreateTeamMemberData(team, false);
        CreateTeamMember();
    }

    /// <summary>
    /// Spawns one own-team character and registers it in PCTeam, the controller manager and
    /// BattleInfo's team, in that order. It starts hidden with a blue bar. Returns null when the
    /// hero or the created character is null, and in that case nothing is registered.
    /// </summary>
    PCController CreateClientPlayer(Hero hero)
    {
        if (hero == null)
        {
            DebugFight.LogError("hero == null");
            return null;
        }

        GameObject player = CharMaker.CreateCharacter(hero, EICtrlType.Enemy, CampType.EnemyCamp);
        if (player == null)
        {
            DebugFight.LogError("player == null");
            return null;
        }

        PCController pc = player.GetComponent<PCController>();

        PCTeam.Add(pc);

        iCtrlManager.AddController(pc);

        Singleton<BattleInfo>.Instance.team.Add(hero);

        pc.BindHUD(HUDHPBarSprite.BarColor.Blue);
        pc.Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type.NORMAL);
        pc.Update_ARAM_Type_MaxHp();

        pc.SetVisible(false);

        var ArrowObj = Instantiate(loader.GetAsset("SFX/IP_P01_green")) as GameObject;
        var Arrow = ArrowObj.GetComponent<LeaderArrow>();
        Arrow.PC = pc.UnityTransform;

        ArrowObj.transform.parent = pc.UnityTransform;
        PCArrows.Add(Arrow);

        // The green arrow just added is at once swapped for a fresh green one, through the same
        // path that skill-arrow toggling uses.
        ClosePCSkillArrow(Arrow.PC);

        return pc;
    }

    /// <summary>
    /// Destroys each arrow object but leaves the entries in PCArrows; the null check in
    /// ClosePCSkillArrow then skips them, because Unity treats destroyed objects as null.
    /// </summary>
    public void DisableAllPCArrow()
    {
        foreach (var Arrow in PCArrows)
        {
            if (Arrow.gameObject != null)
            {
                Destroy(Arrow.gameObject);
            }
        }
    }

    /// <summary>
    /// Swaps the arrow of the matching PC for a yellow one and keeps the old object's name and list
    /// slot. Entries are not null-checked here, unlike in ClosePCSkillArrow.
    /// </summary>
    public void OpenPCSkillArrow(Transform pc)
    {
        for (int i = 0; i < PCArrows.Count; i++)
        {
            if (PCArrows[i].PC == pc)
            {
                string name = PCArrows[i].name;
                Destroy(PCArrows[i].gameObject);

                var ArrowObj = Instantiate(loader.GetAsset("SFX/IP_P01_yellow")) as GameObject;
                var Arrow = ArrowObj.GetComponent<LeaderArrow>();
                Arrow.name = name;
                Arrow.PC = pc;

                PCArrows[i] = Arrow;


                PCArrows[i].transform.parent = pc;
            }
        }
    }

    /// <summary>
    /// Swaps the matching PC's arrow back to the green one, keeping its name and list slot.
    /// </summary>
    public void ClosePCSkillArrow(Transform pc)
    {
        for (int i = 0; i < PCArrows.Count; i++)
        {
            if (PCArrows[i] == null)
                continue;

            if (PCArrows[i].PC == pc)
            {
                string name = PCArrows[i].name;
                Destroy(PCArrows[i].gameObject);

                var ArrowObj = Instantiate(loader.GetAsset("SFX/IP_P01_green")) as GameObject;
                var Arrow = ArrowObj.GetComponent<LeaderArrow>();
                Arrow.name = name;
                Arrow.PC = pc;

                PCArrows[i] = Arrow;
                PCArrows[i].transform.parent = pc;
            }
        }
    }

    public List<Hero> teamMember = new List<Hero>();

    void CreateTeamMember()
    {
        for (int i = 0; i < teamMember.Count; ++i)
        {
            PCController pc = CreateClientPlayer(teamMember[i]);

            if (pc != null)
            {
                pc.AddMoveController();

                // In ARAM and PVP modes members stay active but hidden; in any other mode the
                // whole object is deactivated.
                if (GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory, Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
                    pc.SetVisible(false);
                else
                    pc.gameObject.SetActive(false);

                // TeamIndex is the position in teamMember; this equals the PCTeam position only
                // when every earlier member was created.
                pc.TeamIndex = i;
            }
        }
    }

    /// <summary>
    /// 設定GridSystem
    /// </summary>
    public override void SetGridSystem()
    {
        // Each PC with a movable component gets the scene's GridSystem, then its height is
        // refreshed against it; null entries are skipped.
        List<PCController> pcList = PCTeam;
        for (int i = 0, iMax = pcList.Count; i < iMax; ++i)
        {
            PCController pc = pcList[i];
            if (pc != null && pc.movable != null)
            {
                pc.movable.AddGridSystem(GridSystem);
                pc.movable.UpdateHeight();
            }
        }
    }
    #endregion
    #endregion

    /// <summary>
    /// The first PC created becomes MainPC and carries the light projector. GameUI receives
    /// ChangePC(int) so its buttons can swap characters. Returns null when no PC was created.
    /// </summary>
    protected override GameObject CreateMainPC()
    {
        CreateTeamMembers();

        if (PCTeam.Count > 0)
        {
            MainPC = PCTeam[0];
            MainCharacter = MainPC.gameObject;
            ProjectorLight = Instantiate(loader.GetAsset("Model/LightProjector")) as GameObject;
            ProjectorLight.transform.parent = MainPC.transform;
        }

        if (GameUI != null)
        {
            GameUI.InitPlayerState(iCtrlManager.EnemyTeam, ChangePC);
        }

        return MainCharacter;
    }

    protected override GameObject CreateLoadingPrefab(GameObject Parent)
    {
        return base.CreateLoadingPrefab(Parent);
    }

    void SetupARAM()
    {
        // Only for ARAM modes. aramEnemyPos and aramPCPos must each hold at least PCTeam.Count
        // entries, or indexing them throws.
        if (GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory))
        {
            TELRIRELMainController.SetARAMName(MainPC);

            for (int i = 0, iMax = PCTeam.Count; i < iMax; ++i)
            {
                PCTeam[i].SetPosition(TELRIRELMainController.aramEnemyPos[i]);
                // Each member faces from its own spawn point toward the matching point on the
                // opposite side.
                PCTeam[i].LookTarget((TELRIRELMainController.aramPCPos[i] - TELRIRELMainController.aramEnemyPos[i]).normalized);
                PCTeam[i].SetVisible(false);
            }

            PCStartPos = TELRIRELMainController.aramEnemyPos[0];

            // Field of view is fixed at 70, and the pause controller is barred from changing it
            // afterwards.
            PauseController.Instance.canSetFieldOfView = false;
            Camera3D.fieldOfView = 70;
        }
    }
    #endregion

    #region PVP

    #region PVP Property
    int _LevelID = 10000;
    public int LevelID
    {
        get { return _LevelID; }
        set { _LevelID = value; }
    }

    string _DungeonID = "90021";
    public string DungeonID
    {
        get { return _DungeonID; }
        set { _DungeonID = value; }
    }

    string _RoomID = "900211";
    public string RoomID
    {
        get { return _RoomID; }
        set { _RoomID = value; }
    }

    string _ExitID = "Jail01door1";
    public string ExitID
    {
        get { return _ExitID; }
        set { _ExitID = value; }
    }
    #endregion

    /// <summary>
    /// Each PlusBarAmount call adds this much fill; for example, 11 calls give 11/22 = 0.5.
    /// </summary>
    float UIloadingBarTotalAmount = 1.0f / 22;

    #region PVP GameStart
    public Dictionary<string, object> DungeonData;

    /// <summary>
    /// The dungeon asset request uses the DungeonID current at call time. BattleInfo's ids are
    /// copied in afterwards, and its room and exit ids are cleared so they are consumed only once.
    /// </summary>
    void GetDungeonData()
    {
        AssetModelObj.GetAsset("ScenePageData/DungeonData/" + DungeonID, OnDungeonDataLoaded);
       
        if (Singleton<BattleInfo>.Instance != null)
        {
            if (Singleton<BattleInfo>.Instance.dungeonID > 0)
            {
                DungeonID = Singleton<BattleInfo>.Instance.dungeonID.ToString();
            }

            // Room and exit are taken only as a pair; if either is empty, both keep their current
            // values.
            if (!string.IsNullOrEmpty(Singleton<BattleInfo>.Instance.roomID) && !string.IsNullOrEmpty(Singleton<BattleInfo>.Instance.exitID))
            {
                RoomID = Singleton<BattleInfo>.Instance.roomID;
                ExitID = Singleton<BattleInfo>.Instance.exitID;
            }

            Singleton<BattleInfo>.Instance.roomID = string.Empty;
            Singleton<BattleInfo>.Instance.exitID = string.Empty;
        }
    }

    /// <summary>
    /// Parses the JSON into DungeonData and unloads the text asset. On failure DungeonData stays as
    /// it was and only a warning is logged.
    /// </summary>
    void OnDungeonDataLoaded(Object asset)
    {
        TextAsset textAsset = (TextAsset)asset;
        if (textAsset != null)
        {
            DungeonData = MiniJSON.Json.Deserialize(textAsset.text) as Dictionary<string, object>;
            Resources.UnloadAsset(textAsset);
        }
        else
        {
            Debug.LogWarning("LobbyMainError : Failed to load dungeon data!!!!".Colored(NetworkController.ClientColor));
        }

    }

    int UILoadingBarAmountCount = 0;

    void PlusBarAmount()
    {
        UILoadingBarAmountCount++;
    }

    private UISprite uiLoading;
    /// <summary>
    /// Keeps the loading bar sprite only when the loading prefab and its UILoading child both
    /// exist; otherwise sSetBarAmount falls back to GameUI.
    /// </summary>
    void CreateLoadingPrefab()
    {
        var loadprefab = CreateLoadingPrefab(Camera2D.gameObject);

        if (loadprefab != null)
        {
            var uiLoad = loadprefab.GetComponentInChildren<UILoading>();
            if (uiLoad != null)
            {
                uiLoading = uiLoad.LoadingBar;
            }
        }
    }

    /// <summary>
    /// Serializes up to three team members to JSON strings and sends them; missing or null slots
    /// are sent as empty strings.
    /// </summary>
    void CreateTeamMemberData()
    {
        TELRIRELMainController.CreateTeamMemberData(teamMember, false);

        string player1 = string.Empty;
        string player2 = string.Empty;
        string player3 = string.Empty;

        if (teamMember.Count > 2 && teamMember[2] != null)
        {
            player3 = MiniJSON.Json.Serialize(teamMember[2].ToData());
        }
        if (teamMember.Count > 1 && teamMember[1] != null)
        {
            player2 = MiniJSON.Json.Serialize(teamMember[1].ToData());
        }
        if (teamMember.Count > 0 && teamMember[0] != null)
        {
            player1 = MiniJSON.Json.Serialize(teamMember[0].ToData());
        }

        SendTeamMessage(player1, player2, player3);
    }

    bool networkingInitialized;

    void Initialize()
    {
        networkingInitialized = false;

        GetDungeonData();

        // Initialization continues only after StartLoadGame sets networkingInitialized.
        StartCoroutine(WaitForNetworkingInitialized());
    }

    /// <summary>
    /// Polls once per frame until the server's load message arrives, then sends the team and starts
    /// the scene build.
    /// </summary>
    IEnumerator WaitForNetworkingInitialized()
    {
        while (!networkingInitialized)
        {
            yield return null;
        }

        CreateTeamMemberData();

        StartCoroutine(_InitializeScene());
    }

    public bool Initialized = false;

    /// <summary>
    /// Each frame until Initialized, it writes the step count times 1/22 to whichever bar exists.
    /// It stops at once when there is no sprite and GameUI exists without a loading page.
    /// </summary>
    IEnumerator sSetBarAmount()
    {
        if (uiLoading == null && GameUI != null && GameUI.m_loading == null)
            yield break;

        while (!Initialized)
        {
            if (uiLoading != null)
                uiLoading.fillAmount = UILoadingBarAmountCount * UIloadingBarTotalAmount;
            else
                GameUI.SetBarFillAmount((int)(UILoadingBarAmountCount * UIloadingBarTotalAmount));

            yield return null;
        }
    }

    /// <summary>
    /// Marks loading done, notifies the loading page and shows the manager UI, then waits for the
    /// server's go signal before the fight starts.
    /// </summary>
    void OnInitComplete()
    {
        Initialized = true;

        isLoadingCompleted = true;

        GameUI.m_loading.OnInitComplete();

        if (manager != null)
        {
            manager.ShowUI();
        }

        StartCoroutine(WaitServerPlayStartGame());
    }

    public bool WaitServerPlayBeforeFighting { get { return _WaitServerPlayBeforeFighting; } set { _WaitServerPlayBeforeFighting = value; } }
    bool _WaitServerPlayBeforeFighting = false;

    /// <summary>
    /// During the pre-fight show, the camera controller is off and the HUD is hidden. The loop
    /// blocks until something sets WaitServerPlayBeforeFighting, then fades the HUD back in, plays
    /// the fight start and gives the camera back to MainPC.
    /// </summary>
    IEnumerator WaitServerPlayStartGame()
    {
        MainCameraCtrl.enabled = false;
        GameUI.FadeOut(() =>
        {

        });

        GameUI.PopBeforeShow();
        GameUI.ToggleHUD(false,false,true);
        GameUI.ToggleHUDByIndex(1, false,false,true);
        GameUI.IsBeforeShowAnimationPlayed = true;

        while (!WaitServerPlayBeforeFighting)
        {
            yield return null;
        }

        GameUI.FadeHUD(0.3f);
        GameUI.ToggleHUD(true,true,false);
        GameUI.ToggleHUDByIndex(1, true, false,true);

        PlayStartFight();

        MainCameraCtrl.enabled = true;
        MainCameraCtrl.ChangeTarget(MainPC.transform, SmoothFollow.CameraState.NormalTargeting);
    }

    void PlayStartFight()
    {
        Singleton<GameSoundManager>.Instance.PlaySoundSE("PVP_Fight");
        GameUI.ShowFightStart();

        PauseController.Instance.ResetGameSpeed();
    }

    IEnumerator sStart()
    {
        // Polls each frame until Unity reports the networking scene as loaded.
        while (Application.loadedLevelName != BattleInfo.NetworkingScene)
        {
            yield return null;
        }

        GameObject joystickObj = GameObject.Find("EasyJoystick");
        if (joystickObj != null)
        {
            easyJoystick = joystickObj.GetComponent<EasyJoystick>();
        }

        // Initialize is deferred until the base scene reports it is ready.
        WaitForMainInitialized(Initialize);
    }

    void Start()
    {
        StartCoroutine(sStart());
    }

    #region PVP Init
    void InitHUD()
    {
        #region Camera
        camera3D = Camera.main;
        camera2D = UICamera.currentCamera;
        #endregion

        #region joystick
        // Assumes an object named EasyJoystick exists; Find returns null otherwise and the
        // GetComponent call throws.
        easyJoystick = GameObject.Find("EasyJoystick").GetComponent<EasyJoystick>();
        easyJoystick.RestrictArea = true;
        easyJoystick.deadZone = 1f;

        #endregion

        var gameUIProto = loader.GetAsset("UILocal/Prefabs/HUD_BasePagePanel");
        GameObject go = Instantiate(gameUIProto) as GameObject;

        // The prefab's local transform is saved and restored because assigning a parent keeps
        // world values, which would otherwise change the local layout under the UI camera.
        Quaternion uiLocalRotation = go.transform.localRotation;
        Vector3 uiLocalPosition = go.transform.localPosition;
        Vector3 uiLocalScale = go.transform.localScale;

        go.transform.parent = Camera2D.transform;
        go.transform.localPosition = uiLocalPosition;
        go.transform.localScale = uiLocalScale;
        go.transform.localRotation = uiLocalRotation;

        GameUI = go.GetComponent<HUDGameUI>();
        GameUI.SetupScreen();
        GameUI.SetControll(easyJoystick);
        joystickAdapter = GameUI.Joystick;
        GameUI.SetFront();
        GameUI.SetBlack();

        GameUI.SetupFightingState();

        GameUI.gameObject.AddComponent<HUDPoolObjectPool>();

        #region Click Function Test

        GameUI.m_loading.OnClick = () =>
        {

        };

        StartCoroutine(SInitGameUI());

        #endregion
    }

    IEnumerator SInitGameUI()
    {
        // Waits a fixed 2 seconds before setting up level options and starting the loading-bar
        // updater.
        yield return new WaitForSeconds(2);

        GameUI.m_ctrl.HUD_LevelOption.Initialize(this);

        GameUI.m_ctrl.HUD_LevelOption.AutoBtn.SetActive(false);
        GameUI.m_ctrl.HUD_LevelOption.PauseBtn.SetActive(false);

        if (GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
        {
            GameUI.ToggleHUDByIndex(8, false, false, true);
        }

        StartCoroutine(sSetBarAmount());
    }

    #region PVP ER
    /// <summary>
    /// Builds the scene one step per frame in this order: HUD, pre-created bars, controller
    /// manager, dungeon, ARAM placement, camera, ultra combo, gamepad icons and heights. Each step
    /// advances the bar. The dungeon step receives PlusBarAmount so it can advance the bar itself.
    /// </summary>
    IEnumerator _InitializeScene()
    {
        PlusBarAmount();

        yield return null;                // no.0

        #region HUD
        InitHUD();
        #endregion
                                            // no.1 
        PlusBarAmount();
        
        yield return null;

        GameUI.PrecreateHUDBars();          // no.1
        PlusBarAmount();
        
        yield return null;

        if (GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory))
        {
            GameUI.Add_ARAMInfo(HUDLevelInfo.ARAMPrefabsName);
        }

        #region ICtrlManager Init
        // The controller manager must exist before InitDungeon, which creates the PCs that
        // CreateClientPlayer registers with it.
        iCtrlManager = new ICtrlManager(this);
        #endregion
                                            // no.2
        PlusBarAmount();
        
        yield return null;

        #region Dungeon Init
        yield return StartCoroutine(InitDungeon(PlusBarAmount, Camera3D, RoomID, ExitID, DungeonRoom.SceneDefaultType.ARAM, DungeonData));
        #endregion
                                           // no.3 
        PlusBarAmount();
        
        yield return null;

        #region ARAM
        // Runs after the dungeon step, which is where CreateMainPC fills PCTeam, so the team
        // positions can be set.
        SetupARAM();
        #endregion

        #region MainCameraCtrl
        MainCameraCtrl.distance = 10;
        MainCameraCtrl.height = 10;
        if (MainCharacter != null)
        {
            MainCameraCtrl.ChangeTarget(MainCharacter.transform, SmoothFollow.CameraState.NormalTargeting);
        }
        #endregion
                                                // no.4
        PlusBarAmount();
        
        yield return null;

        #region UltraCombo
        UltraComboData = new UltraCombo();
        UltraComboData.Init();
        #endregion
                                               // no.5
        PlusBarAmount();
        
        yield return null;

        #region GamePad
        GameUI.ResetGamePadIcon();
        #endregion

        #region Height
        UpdateAllMemberHeight();
        #endregion
                                                 // no.6
        PlusBarAmount();
        
        yield return null;

        OnInitCompleted(OnInitComplete);
    }


    void UpdateAllMemberHeight()
    {
        for (int i = 0, iMax = PCTeam.Count; i < iMax; ++i)
        {
            if (PCTeam[i].movable != null)
            {
                PCTeam[i].movable.UpdateHeight();
            }
        }
    }
    #endregion
    #endregion

    public bool debug;

    bool disconnected;

    /// <summary>
    /// Time is restored only when a disconnect stopped it, so a first connection leaves timeScale
    /// unchanged.
    /// </summary>
    void OnConnectedToServer()
    {
        if (disconnected)
        {
            disconnected = false;
            Time.timeScale = 1;
        }
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        if (debug) Debug.Log("Reload scene after disconnected from server".Colored(NetworkController.ClientColor));

        disconnected = true;
        // Freezes the game while disconnected; OnConnectedToServer undoes this.
        Time.timeScale = 0;
    }

    /// <summary>
    /// The game timer starts when the HUD next toggles, which in turn enables timer sync from the
    /// network.
    /// </summary>
    public void StartFighting()
    {
        AllDungeonCreated = true;
        Scene3DInstance.GameUI.OnToggleHUDTimer = StartGameTimer;
    }

    void SendDungeonCreatedToServer()
    {
        netCtrl.SendDungeonCreatedToServer();
    }

    public void OnOtherDungeonCreated(NetworkMessageInfo info)
    {

    }

    #region NetworkMain
    /// <summary>
    /// Server entry point: it stores the ids in BattleInfo and locally and fixes the battle type
    /// from the level. It then releases WaitForNetworkingInitialized. dungeonID must be integer
    /// text, because int.Parse throws otherwise.
    /// </summary>
    public void StartLoadGame(int levelID, string dungeonID, string roomID, string exitID)
    {
        if (Singleton<BattleInfo>.Instance)
        {
            Singleton<BattleInfo>.Instance.levelID = levelID;
            Singleton<BattleInfo>.Instance.dungeonID = int.Parse(dungeonID);
            Singleton<BattleInfo>.Instance.roomID = roomID;
            Singleton<BattleInfo>.Instance.exitID = exitID;
        }

        LevelID = levelID;
        DungeonID = dungeonID.ToString();
        RoomID = roomID;
        ExitID = exitID;

        // The cached battle type and BattleInfo are both set here, so eBattleType then returns
        // this value.
        _eBattleType = Singleton<BattleInfo>.Instance.BattleType = BattleInfo.getLevelBattleType(levelID);

        networkingInitialized = true;
    }

    public void GetOtherTeamMessage(string player1, string player2, string player3, NetworkMessageInfo info)
    {

    }

    public void SendTeamMessage(string player1, string player2, string player3)
    {
        netCtrl.SendTeamMessage(player1, player2, player3);
    }
    #endregion

    #region SyncTimer
    public bool StartTimer = false;
    void StartGameTimer()
    {
        StartTimer = true;
    }

    /// <summary>
    /// Timer state from the network is applied only after StartGameTimer has run; earlier packets
    /// are ignored.
    /// </summary>
    void OnNetworkViewAction(BitStream stream, NetworkMessageInfo info)
    {
        if (StartTimer)
        {
            Scene3DInstance.GameUI.m_ctrl.HUD_LevelInfo.SyncTimer(stream, info);
        }
    }
    #endregion

    #region RemoteMessage
    /// <summary>
    /// Incoming remote messages are only logged, and only when debug is set.
    /// </summary>
    public void RemoteMessage(string json, NetworkMessageInfo info)
    {
        if (debug) Debug.Log(string.Format("RemoteMessage: {0}".Colored(NetworkController.ClientColor), json));
    }

    public void SendRemoteMessage(string json, NetworkPlayer target)
    {
        netCtrl.SendRemoteMessage(json, target);
    }

    public void SendRemoteMessage(string json, RPCMode mode = RPCMode.All)
    {
        netCtrl.SendRemoteMessage(json, mode);
    }
    #endregion
    #endregion
    #endregion
}
