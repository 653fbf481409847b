/*
 * Runs the lobby scene: it shows a loading screen, builds the lobby dungeon and its characters,
 * then ticks them every frame until the scene is handed to a networked game. Start builds the
 * loading UI and defers Initialize to the base class, which loads dungeon data, runs the
 * _InitializeScene coroutine and drives the progress bar from a step counter. _InitializeScene
 * moves the counter forward after each stage and finally calls OnInitComplete, which removes the
 * loading UI and sets Initialized, the flag that Update and the bar coroutine watch. The network
 * handlers subscribe to NetworkController events, and ClearScene unsubscribes them when a client
 * or server game starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LobbyMain : Scene3D
{
    /// <summary>
    /// Scales automatic movement; _InitializeScene overwrites it from the "LobbySpeed" setting, so
    /// the 1.0 here only holds until that step runs.
    /// </summary>
    public static float AutoMoveSpeedMultiple = 1.0f;
    /// <summary>
    /// Progress added per PlusBarAmount call; after 10 calls the bar reads 10 * 0.03846154 ≈ 0.385.
    /// </summary>
    private const float LobbyUILoadingBarTotalAmount = 0.03846154f;
    private static LobbyMain m_Instance;
    /// <summary>
    /// Assigned in Awake, so it is null before this component wakes, and a later LobbyMain replaces
    /// it.
    /// </summary>
    public static LobbyMain Instance { get { return m_Instance; } }
    public static readonly string UILoadingPath = "UILocal/Prefabs/LobbyUILoading";
    /// <summary>
    /// CreateNewUILoading appends a random 4 or 5, giving "LobbyUILoading04" or "LobbyUILoading05".
    /// </summary>
    public static readonly string NewUILoadingPath = "UILocal/Prefabs/LobbyUILoading0";
    public static int PVPLoadIng = 1;
    public static int PVPLoadIngHint = 1;
    
    [SerializeField]
    private Camera camera3D;
    public override Camera Camera3D { get { return camera3D; } }

    [SerializeField]
    private Camera camera2D;
    public override Camera Camera2D { get { return camera2D; } }

    public UILobby UIlobby;

    [SerializeField]
    private GameObject JoystickPrefabs;
    protected override GameObject _joystickPrefab { get { return JoystickPrefabs; } set { JoystickPrefabs = value; } }

    [SerializeField]
    private EasyJoystick easyJoystick;
    protected override EasyJoystick _easyJoystick { get { return easyJoystick; } }

    [HideInInspector]
    public EasyJoystickAdapter joystickAdapter;
    public override EasyJoystickAdapter JoystickAdapter { get { return joystickAdapter; } set { joystickAdapter = value; } }

    /// <summary>
    /// The lobby itself is never a networked battle, even while createNetworking is setting up a
    /// session.
    /// </summary>
    public override bool Networking { get { return false; } }
    public override Game.BattleType eBattleType { get { return Game.BattleType.None; } }

    public int RemoteLimitCount = 7;
    /// <summary>
    /// Each entry is cast to LobbyCharacter when heights, grids or shadows are set up.
    /// </summary>
    public List<IController> RemoteCharacters = new List<IController>();

    /// <summary>
    /// Must be ordered by lobbyType: GetPosition indexes this list by the enum value, and
    /// SortMotionCharacters restores that order.
    /// </summary>
    public List<IController> MotionCharacters = new List<IController>();

    [HeroNumberEditor("Editor Test Create MainCharacter")]
    public TELRIRELMainController.HeroNumber HeroID;
    public LobbyCharacter MainCharacter;
    public GameObject MainCharacterWing;

    public override IController MainPC_ICtrl { get { return MainCharacter; } }
    public override PCController MainPCCtrl { get { return null; } }

    public GameObject MotionCharacterCollecter;

    public bool ShowMainCharacterName;
    public bool CreateHUDNameForMotionCharacters = true;
    public int NPCFontSize = 20;

    /// <summary>
    /// Passes the account ID to the UI so that it removes that person's entry; does nothing when no
    /// UILobby is attached.
    /// </summary>
    public void RemoteLimitHitAction(int accountID)
    {
        if (UIlobby != null)
            UIlobby.PeopleDestory(accountID);
    }

    public void RemoteWhenCharacterHided()
    {
        if (UIlobby != null)
            UIlobby.PeopleHide();
    }

    /// <summary>
    /// 目前被點擊的 NPC
    /// </summary>
    private LobbyCharacter _currentSelectedNPC;
    
    /// <summary>
    /// The setter fires a callback on every assignment, even when the same NPC is set again:
    /// WhenNPCisNull for null, WhenGetNPC otherwise.
    /// </summary>
    public LobbyCharacter currentSelectedNPC
    {
        get
        {
            return _currentSelectedNPC;
        }
        set
        {
            _currentSelectedNPC = value;
            if (_currentSelectedNPC == null)
            {
                if (WhenNPCisNull != null)
                    WhenNPCisNull();
            }
            else
            {
                if (WhenGetNPC != null)
                {
                    WhenGetNPC();
                }
            }
        }
    }

    public System.Action WhenGetNPC;
    public System.Action WhenNPCisNull;


    /// <summary>
    /// Vertical offset for NPC labels, loaded from "LobbyNPCFontOffsetY" during scene setup.
    /// </summary>
    public float NPCFontOffsetY = 0;
    protected override void Awake()
    {
        // The base Awake runs before the singleton is set.
        base.Awake();

        // Register the singleton
        m_Instance = this;
    }

    /// <summary>
    /// 生成 UI Loading 畫面
    /// </summary>
    public GameObject LobbyUILoadingObject;
    public UISlider LobbyUILoadingSlider;
    public UISprite LobbyUILoadingBar;
    /// <summary>
    /// Count of finished loading stages; sSetBarAmount multiplies it by
    /// LobbyUILoadingBarTotalAmount to get the bar value.
    /// </summary>
    int LobbyUILoadingBarAmountCount = 0;

    /// <summary>
    /// Loading 背景圖點陣圖的處理
    /// </summary>
    private UILabel loadingHint;

    /// <summary>
    /// When false, CreateLoadingPrefab returns at once, so no loading UI is created and the lobby
    /// BGM is not started there, and OnInitComplete skips UIlobby.SettingUI.
    /// </summary>
    public bool UseLoadingPage = true;

    // Use this for initialization
    void Start()
    {
        // The loading UI must exist before Initialize runs, because GetLoadingHint and
        // sSetBarAmount only act when its label, slider or bar was found.
        CreateLoadingPrefab();
        // Initialize runs through the base class callback rather than right away.
        WaitForMainInitialized(Initialize);
    }

    public GameObject CreateNewUILoading()
    {

        // Random.Range on ints excludes the upper bound, so the suffix is 4 or 5.
        GameObject uiLoading = Resources.Load(NewUILoadingPath + Random.Range(4, 6)) as GameObject;
        if (uiLoading == null)
            return null;

        // Parents the instantiated prefab under the 2D camera so that NGUI renders it.
        return NGUITools.AddChild(Camera2D.gameObject, uiLoading);

    }

    public GameObject CreateUILoading()
    {

        GameObject uiLoading = Resources.Load(UILoadingPath) as GameObject;
        if (uiLoading == null)
            return null;

        return NGUITools.AddChild(Camera2D.gameObject, uiLoading);

    }

    /// <summary>
    /// Builds the loading page only once: an existing LobbyUILoadingObject is reused, and the
    /// slider, the first Filled sprite and the "Tip" label are cached from its children.
    /// </summary>
    void CreateLoadingPrefab()
    {
        if (!UseLoadingPage)
            return;

        if (LobbyUILoadingObject == null)
        {
            LobbyUILoadingObject = CreateNewUILoading();
        }

        if (LobbyUILoadingObject != null)
        {
            // A slider, if one is found, takes precedence over the filled sprite in sSetBarAmount.
            UISlider newUISlider = LobbyUILoadingObject.GetComponentInChildren<UISlider>();
            if (newUISlider != null)
            {
                LobbyUILoadingSlider = newUISlider;
            }

            foreach (UISprite uiSprite in LobbyUILoadingObject.GetComponentsInChildren<UISprite>())
            {
                // Only a Filled sprite can show progress through fillAmount, so the first such
                // child becomes the bar.
                if (uiSprite.type == UISprite.Type.Filled)
                {
                    LobbyUILoadingBar = uiSprite;
                    break;
                }                
            }

            if (loadingHint == null)
            {
                Transform tip = LobbyUILoadingObject.transform.FindChild("Tip");
                loadingHint = tip.gameObject.GetComponent<UILabel>();
                // Cleared here and filled later by GetLoadingHint once Initialize runs.
                loadingHint.text = string.Empty;
            }

        }

        // Reached only when UseLoadingPage is true.
        Singleton<GameSoundManager>.Instance.PlayMusicBGM("bgm_Lobby", true, AudioItem.LoopMode.LoopSubitem, 0);
    }

    /// <summary>
    /// Base-class hook; it reuses the lobby's own loading page and ignores Parent.
    /// </summary>
    protected override GameObject CreateLoadingPrefab(GameObject Parent)
    {
        CreateLoadingPrefab();
        return LobbyUILoadingObject;
    }

    /// <summary>
    /// "LoadingHint0" holds the number of hints. For "5", Random.Range(1, 6) picks 1–5 and returns
    /// "LoadingHint1" to "LoadingHint5". If the text is not an integer, hint 1 is used.
    /// </summary>
    string GetRandomHint()
    {
        string hintPos0 = Localization.Get("LoadingHint0");

        int hintPos0int = -1;
        int randomHitID = 1;
        if (int.TryParse(hintPos0, out hintPos0int))
        {
            randomHitID = Random.Range(1, hintPos0int + 1);
        }

        return Localization.Get("LoadingHint" + randomHitID);
    }

    void GetLoadingHint()
    {
        if (LobbyUILoadingObject != null && loadingHint != null)
        {
            loadingHint.text = GetRandomHint();
        }
    }

    /// <summary>
    /// Requests dungeon data before starting the scene coroutine, and runs the bar coroutine beside
    /// it so that the bar updates while the scene builds.
    /// </summary>
    void Initialize()
    {
        GetLoadingHint();
        GetDungeonData();
        StartCoroutine(_InitializeScene());
        StartCoroutine(sSetBarAmount());
    }

    void InitHUD()
    {
        // The joystick is created first so that the UI can disable it when it has no joystick
        // option.
        CreateJoystick();
        if (UIlobby == null && UILobby.Instance != null)
        {
            UIlobby = UILobby.Instance;
        }
        if (UIlobby != null)
        {
            if (!UIlobby.joystick)
            {
                EnableJoystick(false);
            }
            // The UI is bound to this scene before its own Initialize runs.
            UIlobby.InitLobbyMain(this);
            UIlobby.Initialize();            
        }
    }

    /// <summary>
    /// Called through OnInitCompleted at the end of _InitializeScene. It removes the loading UI,
    /// sets character heights, marks the scene initialized and fires InitializeEnd once.
    /// </summary>
    void OnInitComplete()
    {
        if(LobbyUILoadingObject != null)
        {
            Destroy(LobbyUILoadingObject);
            LobbyUILoadingObject = null;
            // The references are cleared together with the destroyed object because sSetBarAmount
            // reads them until Initialized is set.
            LobbyUILoadingBar = null;
            LobbyUILoadingSlider = null;
        }

        InitializeCharactersHeight();

        // Setting Initialized lets Update start ticking characters and ends the sSetBarAmount
        // loop.
        Initialized = true;

        if (InitializeEnd != null)
        {
            InitializeEnd();
            // Cleared after invoking, so listeners run only once per initialization.
            InitializeEnd = null;
        }

        if (UseLoadingPage && UIlobby != null)
        {
            UIlobby.SettingUI();
        }

        isLoadingCompleted = true;
    }

    void InitializeCharactersHeight()
    {
        for (int i = 0, listLength = MotionCharacters.Count; i < listLength; i++)
        {
            (MotionCharacters[i] as LobbyCharacter).InitializeHeight();
        }

        for (int i = 0, listLength = RemoteCharacters.Count; i < listLength; i++)
        {
            (RemoteCharacters[i] as LobbyCharacter).InitializeHeight();
        }
    }

    /// <summary>
    /// Empties both character lists and detaches the network handlers that OnNetworkCreated added,
    /// so that they do not fire again after the game starts.
    /// </summary>
    void ClearScene()
    {
        RemoteCharacters.Clear();
        MotionCharacters.Clear();

        hideWallEffect.enabled = false;
        EnableJoystick(false);

        if (NetworkController.InstanceCreated)
        {
            Singleton<NetworkController>.Instance.OnNetworkingCreated -= OnNetworkCreated;
            Singleton<NetworkController>.Instance.OnJoin -= SyncMainCharacterToOther;
            Singleton<NetworkController>.Instance.OnClientJoin -= SyncMainCharacterToOther;
            // OnStartGame is a plain assignment, so it is set to null rather than unsubscribed.
            Singleton<NetworkController>.Instance.OnStartGame = null;
        }
    }

    /// <summary>
    /// Assigned to OnStartGame on clients. On a server it returns at once. Otherwise it removes the
    /// networked copy of the main character and the lobby state, then adds NetworkClientMain.
    /// </summary>
    public void StartClientGame()
    {
        if (Network.isServer) return;

        Network.Destroy(MainCharacterNetworkView);
        ClearScene();
        Singleton<BattleInfo>.Instance.Networking_EnterARAM_Client();
        Singleton<NetworkController>.Instance.gameObject.AddComponent<NetworkClientMain>();
        Singleton<NetworkController>.Instance.test = false;
    }

    public void StartServerGame()
    {
        // Removes the main character's network object before the lobby lists are cleared.
        Network.Destroy(MainCharacterNetworkView);
        ClearScene();
        Singleton<NetworkController>.Instance.OnStartNetworkGame();
        Singleton<NetworkController>.Instance.test = false;
    }

    /// <summary>
    /// Puts the network controller into test mode, mirrors that into the static debug flag, and
    /// waits for OnNetworkingCreated to wire the role-specific handlers.
    /// </summary>
    public void createNetworking()
    {
        if (Singleton<NetworkController>.Instance)
        {
            Singleton<NetworkController>.Instance.test = true;
            NetworkController.debug = Singleton<NetworkController>.Instance.test;
            Singleton<NetworkController>.Instance.OnNetworkingCreated += OnNetworkCreated;
        }
    }

    /// <summary>
    /// Clients sync their character when they join and start through StartClientGame. Servers
    /// resync whenever a client joins and start through StartServerGame.
    /// </summary>
    void OnNetworkCreated()
    {
        if (Network.isClient)
        {
            Singleton<NetworkController>.Instance.OnJoin += SyncMainCharacterToOther;
            Singleton<NetworkController>.Instance.OnStartGame = StartClientGame;
        }
        else
        {
            Singleton<NetworkController>.Instance.OnStartGame = StartServerGame;
            Singleton<NetworkController>.Instance.OnClientJoin += SyncMainCharacterToOther;
        }
    }

    /// <summary>
    /// Syncs at once when not connecting; otherwise it waits through WaitFor until the connection
    /// finishes.
    /// </summary>
    public void SyncMainCharacterToOther()
    {
        if (!Singleton<NetworkController>.Instance.connecting)
        {
            SyncMainCharacter();
        }
        else StartCoroutine(WaitFor(SyncMainCharacter));
    }

    /// <summary>
    /// Polls once per frame; the callback runs only after connecting becomes false.
    /// </summary>
    IEnumerator WaitFor(System.Action callback)
    {
        while (Singleton<NetworkController>.Instance.connecting)
            yield return null;
        callback();
    }

    /// <summary>
    /// Sends the main character's model, pose, left wing and active flag to the network. wingID is
    /// always 0, and iLeftWing stays -1 unless the icon hero is found.
    /// </summary>
    public void SyncMainCharacter()
    {
        string modelName = MainCharacter.modelName;
        int poseID = MainCharacter.PoseID;
        int wingID = 0;

        int iLeftWing = -1;
        if (!string.IsNullOrEmpty(Singleton<MainPlayer>.Instance.IconHero))
        {
            Hero hero = Singleton<MainPlayer>.Instance.GetHeroByID(Singleton<MainPlayer>.Instance.IcontoInt());
            if (hero != null)
                iLeftWing = hero.m_iNowWing;
        }

        // Sent as an int: 1 when the main character's object is active, 0 otherwise.
        int active = MainCharacter.gameObject.activeSelf ? 1 : 0;
        NetworkRemoteCharacter remotePC =
            NetworkRemoteCharacter.SyncLocalPlayer(
                MainCharacter, modelName, poseID, wingID, iLeftWing, active, 
                EICtrlType.None, CampType.None);
        
        if (remotePC != null)
        {
            // Kept so that StartClientGame and StartServerGame can Network.Destroy this object.
            MainCharacterNetworkView = remotePC.gameObject;
            NetworkRemoteCharacter.ResetLocalNpc(remotePC, MainCharacter.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Characters are not ticked until OnInitComplete runs, or while 3D objects are hidden;
        // disabled characters are skipped.
        if (!Initialized) return;

        if (!hide3DObjectState)
        {
            for (int i = 0, listLength = MotionCharacters.Count; i < listLength; i++)
            {
                if (MotionCharacters[i].enabled)
                    MotionCharacters[i].UpdateComponents();
            }

            for (int i = 0, listLength = RemoteCharacters.Count; i < listLength; i++)
            {
                if (RemoteCharacters[i].enabled)
                    RemoteCharacters[i].UpdateComponents();
            }
        }
    }

    private bool MotionCharacterShadowEnabled;
    private bool RemoteCharacterShadowEnabled;
    /// <summary>
    /// 開關MainCharacter以外移動角色的影子
    /// </summary>
    /// <param name="toggle"></param>
    public void ToggleMotionCharacterShadow(bool toggle)
    {
        MotionCharacterShadowEnabled = toggle;
        for (int i = 0, listLength = MotionCharacters.Count; i < listLength; i++)
        {
            LobbyCharacter lobbyChar = MotionCharacters[i] as LobbyCharacter;
            if (lobbyChar.IsMainPC) continue;

            lobbyChar.SetShadow(toggle);
        }
    }

    /// <summary>
    /// 開關其他玩家角色的影子
    /// </summary>
    /// <param name="toggle"></param>
    public void ToggleRemoteCharacterShadow(bool toggle)
    {
        RemoteCharacterShadowEnabled = toggle;
        for (int i = 0, listLength = RemoteCharacters.Count; i < listLength; i++)
        {
            LobbyCharacter lobbyChar = RemoteCharacters[i] as LobbyCharacter;
            if (lobbyChar.IsMainPC) continue;

            lobbyChar.SetShadow(toggle);
        }
    }

	/// <summary>
	/// 此旗標控制著Update()是否執行，目的在於加強效能狀態下，TOWN會隱藏所有3D人物、牆面。
	/// </summary>
	public bool hide3DObjectState = false;
    
	/// <summary>
	/// Acts only when the state changes. It turns off the 3D camera and the UI's 3D-to-2D
	/// projection when hiding. Every character is updated once, whether enabled or not, because
	/// Update stops ticking them while hidden.
	/// </summary>
	public void Hide3DObject(bool yes)
    {
        if (hide3DObjectState != yes)
        {
            hide3DObjectState = yes;

            if (UIlobby != null)
                UIlobby.EnableSet3DTo2D = !hide3DObjectState;

            Camera3D.enabled = !hide3DObjectState;

            for (int i = 0, listLength = RemoteCharacters.Count; i < listLength; i++)
            {
                RemoteCharacters[i].UpdateComponents();
            }
            for (int i = 0, listLength = MotionCharacters.Count; i < listLength; i++)
            {
                MotionCharacters[i].UpdateComponents();
            }
        }
    }

    public System.Action InitializeEnd;
    
    /// <summary>
    /// Parsed JSON from OnDungeonDataLoaded; stays null if loading fails. It is passed to
    /// InitDungeon.
    /// </summary>
    public Dictionary<string, object> DungeonData;

    /// <summary>
    /// Exit ID that InitDungeon receives together with startRoomID.
    /// </summary>
    public readonly string startExitID = "door1";

    public void CancelMainCharacterAI()
    {
        MainCharacter.CancelAICurrentAction();
    }


    /// <summary>
    /// Reapplies graphics options to particles, previews, every character and the current room. The
    /// shadow distance is always reset to 23.5.
    /// </summary>
    public void RefrashOptionSettings()
    {
        //粒子效果
        ParticleOptionControl.OnOptionChanged();

        //Preview Infomation
        Renderable.OnOptionModelChanged();

        //重新整理所有角色
        RefrashAllCharactersForOption();

        // A room exists only after InitDungeon has run, so calls made before then skip the room
        // step.
        if (Dungeon != null && Dungeon.CurrentRoom != null)
        {
            Dungeon.CurrentRoom.ResetShader(hideWallEffect);

            //  根據設定檔開關是否打開粒子效果
            TELRIRELMainController.ToggleParticleEffect(Dungeon.CurrentRoom.gameObject);
        }
        QualitySettings.shadowDistance = 23.5f;
    }

    void RefrashAllCharactersForOption()
    {
        TELRIRELMainController.RefrashCharacterList(MotionCharacters);
        TELRIRELMainController.RefrashCharacterList(RemoteCharacters);
    }
    
    /// <summary>
    /// Compares Unity instance IDs. It returns false when there is no main character; a null go
    /// still throws.
    /// </summary>
    public override bool IsMainPC(GameObject go)
    {
        if (MainCharacter == null)
            return false;
        return MainCharacter.gameObject.GetInstanceID() == go.GetInstanceID();
    }

    /// <summary>
    /// The lobby has one fixed main character, so switching PCs does nothing here.
    /// </summary>
    public override void ChangePC(GameObject curr, bool chagnePos = true) { }

    public bool Initialized { get; private set; }
    
    /// <summary>
    /// Defaults to dungeon "90025" and room "9002501". If activity list 18 has entries, one is
    /// picked at random and its two parameters become the dungeon and start room IDs. The data file
    /// is then requested by dungeon ID.
    /// </summary>
    private void GetDungeonData()
    {
        DungeonID = "90025";
        startRoomID = "9002501";

        List<Activity> list = Singleton<Main>.Instance.ActivityManager.GetActivityList(18, 0, 0);
        if (list.Count > 0)
        {
            // The int overload excludes the upper bound, so every index from 0 to Count-1 can be
            // chosen.
            int _index = UnityEngine.Random.Range(0, list.Count);
            DungeonID = list[_index].m_iParam.ToString();
            startRoomID = list[_index].m_iParam2.ToString();
        }

        AssetModelObj.GetAsset("ScenePageData/DungeonData/" + DungeonID, OnDungeonDataLoaded);
    }

    /// <summary>
    /// Callback for the asset request. It deserializes the JSON into DungeonData and unloads the
    /// TextAsset. A null asset leaves DungeonData unchanged and logs a warning.
    /// </summary>
    private void OnDungeonDataLoaded(Object asset)
    {
        TextAsset text = (TextAsset)asset;

        if (text != null)
        {
            DungeonData = MiniJSON.Json.Deserialize(text.text) as Dictionary<string, object>;
            Resources.UnloadAsset(text);
        }
        else
        {
            Debug.LogWarning("LobbyMainError : Failed to load dungeon data!!!!");
        }
    }

    /// <summary>
    /// Ends at once if neither a slider nor a filled bar was found. Otherwise it rewrites the
    /// progress every frame, preferring the slider, until OnInitComplete sets Initialized.
    /// </summary>
    private IEnumerator sSetBarAmount()
    {
        if (LobbyUILoadingBar == null && LobbyUILoadingSlider == null)    
            yield break; 
        
        while (!Initialized)
        {
            if(LobbyUILoadingSlider != null)
            {
                LobbyUILoadingSlider.value = LobbyUILoadingBarAmountCount * LobbyUILoadingBarTotalAmount;
            }
            else
            {
            LobbyUILoadingBar.fillAmount = LobbyUILoadingBarAmountCount * LobbyUILoadingBarTotalAmount;
            }
            yield return null;
        }
    }

    void PlusBarAmount()
    {
        LobbyUILoadingBarAmountCount++;
    }
    
    /// <summary>
    /// Min/max style pairs read by the AI; initAIData overwrites them from settings.
    /// </summary>
    public float[] lobbyChangeBehaviorTime = new float[] { 3.5f, 60f };
    public float[] lobbyStayTime = new float[] { 3f, 80f };
    public float[] lobbyChangeSceneWaitTime = new float[] { 3f, 80f };
    public float[] lobbyChangeRandomBehavior = new float[] { 0.8f, 0.7f, 0.5f, 0.4f };
    public float lobbyChangeScene = 0.4f;

    /// <summary>
    /// Each setting is a JSON list copied into the fixed arrays by index. A list longer than its
    /// array (2, 2, 2 or 4 slots) throws IndexOutOfRangeException, and a shorter one keeps the
    /// remaining defaults. float.Parse throws on text that is not a number.
    /// </summary>
    void initAIData()
    {
        List<string> arr = MExtensions.MString.ParseJsonToList(CommonData.Instance.GetSetting("LobbyChangeBehaviorTime"));

        for (int i = 0, listlength = arr.Count; i < listlength; i++)
        {
            lobbyChangeBehaviorTime[i] = float.Parse(arr[i]);
        }

        arr = MExtensions.MString.ParseJsonToList(CommonData.Instance.GetSetting("LobbyStayTime"));

        for (int i = 0, listlength = arr.Count; i < listlength; i++)
        {
            lobbyStayTime[i] = float.Parse(arr[i]);
        }

        arr = MExtensions.MString.ParseJsonToList(CommonData.Instance.GetSetting("LobbyChangeSceneWaitTime"));

        for (int i = 0, listlength = arr.Count; i < listlength; i++)
        {
            lobbyChangeSceneWaitTime[i] = float.Parse(arr[i]);
        }

        arr = MExtensions.MString.ParseJsonToList(CommonData.Instance.GetSetting("LobbyChangeRandomBehavior"));

        for (int i = 0, listlength = arr.Count; i < listlength; i++)
        {
            lobbyChangeRandomBehavior[i] = float.Parse(arr[i]);
        }

        lobbyChangeScene = float.Parse(CommonData.Instance.GetSetting("LobbyChangeScene"));
    }

    public string DungeonID = "90025";
    public string startRoomID = "9002501";
    /// <summary>
    /// Builds the scene in stages. Each stage calls PlusBarAmount and yields a frame so the bar can
    /// redraw: HUD, dungeon (which also receives PlusBarAmount as its progress callback), option
    /// refresh, settings, camera, motion character layout, then main character placement.
    /// </summary>
    private IEnumerator _InitializeScene()
    {
        InitHUD();

        PlusBarAmount();
        yield return null;

        // Waits for the whole dungeon build. Motion characters exist only after it, and
        // GetPosition depends on them.
        yield return StartCoroutine(InitDungeon(PlusBarAmount, Camera3D, startRoomID, startExitID,
            DungeonRoom.SceneDefaultType.Lobby, DungeonData, false));

        PlusBarAmount();
        yield return null;

        RefrashOptionSettings();

        PlusBarAmount();
        yield return null;

        AutoMoveSpeedMultiple = float.Parse(CommonData.Instance.GetSetting("LobbySpeed"));

        initAIData();

        NPCFontSize = int.Parse(CommonData.Instance.GetSetting("LobbyNPCFontSize"));
        NPCFontOffsetY = float.Parse(CommonData.Instance.GetSetting("LobbyNPCFontOffsetY"));

        PlusBarAmount();
        yield return null;

        if (MainCharacter != null)
        {
            MainCameraCtrl.ChangeTarget(MainCharacter.transform, SmoothFollow.CameraState.NormalTargeting);
        }
        // With distance 13 the camera's y becomes 13 + 2 = 15 before the first follow update.
        MainCameraCtrl.distance = 13;
        MainCameraCtrl.height = 13;
        Vector3 camPos = MainCameraCtrl.transform.position;
        camPos.y = MainCameraCtrl.distance + 2;
        MainCameraCtrl.SetPosition(camPos);

        PlusBarAmount();
        yield return null;

        SetMotionCharactersPosition();

        PlusBarAmount();
        yield return null;

        // Places the main character at the slot named by characterInitPos and records that
        // position as the scene's PC start.
        MainCharacter.SetPosition(GetPosition(characterInitPos));

        Scene3D.Scene3DInstance.PCStartPos = MainCharacter.Position;
        MainCharacter.grid = Scene3D.Scene3DInstance.PCStartGrid;

        PlusBarAmount();
        yield return null;

        Camera3D.enabled = true;
        hide3DObjectState = false;

        // A short pause after enabling the 3D camera before handing control to OnInitComplete.
        yield return new WaitForSeconds(0.1f);

        OnInitCompleted(OnInitComplete);
    }

    /// <summary>
    /// Rotates every child of the collector about the world origin in XZ by the room's angle, and
    /// its facing with it. Collision shapes are then moved to the new positions.
    /// </summary>
    private void SetMotionCharactersPosition()
    {
        if (MotionCharacterCollecter != null && Dungeon.CurrentRoom != null)
        {
            Matrix2x2 rotate = new Matrix2x2(Dungeon.CurrentRoom.DungeonAngle, true);

            for (int i = 0; i < MotionCharacterCollecter.transform.childCount; i++)
            {
                Transform child = MotionCharacterCollecter.transform.GetChild(i);
                child.transform.position = rotate.RotateXZ(child.transform.position);
                child.transform.forward = rotate.RotateXZ(child.transform.forward);

                CollisionShape obsCol = child.gameObject.GetComponent<CollisionShape>();
                if (obsCol != null)
                {
                    obsCol.UpdateShape(child.transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Returns the position of the motion character whose list index equals the type's int value,
    /// with y snapped to the grid height under it. It needs at least 14 motion characters and
    /// returns Vector3.zero otherwise. The default value, OtherPlayer and COUNT fall back to
    /// Battle.
    /// </summary>
    Vector3 GetPosition(LobbyCharacterType type)
    {
        //確保MotionCharacters已被建立
        //MotionCharacters在dungeon建立完成時才會被建立
        if(MotionCharacters.Count < 14)
        {
            Debug.LogError("LobbyMain GetPosition Error : MotionCharcters are not yet created!");
            return Vector3.zero;
        }

        if (type == default(LobbyCharacterType) || type == LobbyCharacterType.OtherPlayer || type == LobbyCharacterType.COUNT)
        {
            Debug.LogWarning("LobbyMain GetPosition Warning: input type is not currect (" + type.ToString() + "), set to default type Battle.");
            type = LobbyCharacterType.Battle;
        }

        int mcType = (int)type;

        IController lc = MotionCharacters[mcType];
        Vector3 pos = lc.Position;

        Grid grid = GridSystem.GetGrid(pos);
        // Outside the grid the character's own y is kept.
        if(grid != null)
		{
            pos.y = grid.GridHeight;
        }
        
        return pos;
    }

    public LobbyCharacterType characterInitPos = LobbyCharacterType.Battle;
    /// <summary>
    /// Prefers the player's icon hero. A skin (m_iNowskin != 0) copies the skin hero's model name
    /// and pose ID onto the hero data before the model is built, and a wing is added if one is
    /// equipped. Without an icon hero, HeroID is built through CharMaker.CreateHero. Returns null
    /// if neither path yields a character.
    /// </summary>
    protected override GameObject CreateMainPC()
    {
		Hero hero = null;
        if (!string.IsNullOrEmpty(Singleton<MainPlayer>.Instance.IconHero))
        {
			hero = Singleton<MainPlayer>.Instance.GetHeroByID(Singleton<MainPlayer>.Instance.IcontoInt());
            if (hero != null)
            {
                if (hero.m_iNowskin != 0)
                {
                    hero.m_HeroData.m_sModelName = Singleton<MainPlayer>.Instance.GetHeroByID(hero.m_iNowskin).m_HeroData.m_sModelName;
                    hero.m_HeroData.m_iPoseID = Singleton<MainPlayer>.Instance.GetHeroByID(hero.m_iNowskin).m_HeroData.m_iPoseID;
                }

			    // LobbyCharacterType.MainPlayer marks this character as the local player.
			    GameObject go = CharMaker.CreateLobbyCharacter(hero, EICtrlType.Player, LobbyCharacterType.MainPlayer);
			
			    MainCharacter = go.gameObject.GetComponent<LobbyCharacter>();

                MainCharacter.SetMainCharacter(Camera3D, joystickAdapter);
                MainCharacter.SetAccountName(Singleton<MainPlayer>.Instance.Username, false);
                MainCharacter.SetVIP(Singleton<MainPlayer>.Instance.VIP);
                MainCharacter.UpdateComponents();

                if (Singleton<MainPlayer>.Instance.Heros.GetHero(hero.m_HeroData.m_iDataMainID).m_iNowWing != 0)
                {
                    CreateWingFor(MainCharacter, Singleton<MainPlayer>.Instance.Heros.GetHero(hero.m_HeroData.m_iDataMainID).m_iNowWing);
                }

                return go;
            }
        }

        if (hero == null)
        {
            if (CharMaker.CreateHero((int)HeroID, out hero, false))
            {
                GameObject go = CharMaker.CreateLobbyCharacter(hero, EICtrlType.Player, LobbyCharacterType.MainPlayer);

                MainCharacter = go.gameObject.GetComponent<LobbyCharacter>();

                MainCharacter.SetMainCharacter(Camera3D, joystickAdapter);
                MainCharacter.UpdateComponents();

                return go;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Create Remote Player
    /// </summary>
    /// <param name="hero"></param>
    /// <param name="initPos"></param>
    /// <param name="userName"></param>
    public void CreateRemotePlayer(Hero hero, LobbyCharacterType initPos, string userName, int VIP, int accountID)
    {
        if (hero != null)
        {
            LobbyCharacter player = CreatePlayer(hero, LobbyCharacterType.OtherPlayer);
            if (player != null)
            {
                player.Position = GetPosition(initPos);

                player.InitializeGridSystem(GridSystem);

                player.SetAIEnable(true);

                player.SetAccountName(userName, false);

                player.SetVIP(VIP);

                player.accountID = accountID;

                player.UpdateComponents();

                if (hero.m_iNowWing != 0)
                {
                    CreateWingFor(player, hero.m_iNowWing);
                }
            }
        }
    }

    /// <summary>
    /// Swaps the main character model in place. It keeps the old position, removes the old
    /// character from MotionCharacters and destroys it. The new one is set up as the main PC, and
    /// wall fading and the camera are retargeted to it. The list is re-sorted so that GetPosition's
    /// index lookup still matches.
    /// </summary>
    public void ReplaceMainCharacter(Hero hero)
    {
        if (hero != null)
        {
            LobbyCharacter player = CreatePlayer(hero, LobbyCharacterType.MainPlayer);
            if (player != null)
            {
                Vector3 position = MainCharacter.Position;

                MotionCharacters.Remove(MainCharacter);
                Destroy(MainCharacter.gameObject);
                MainCharacter = player;

                MainCharacter.SetMainCharacter(Camera3D, joystickAdapter);
                MainCharacter.InitializeGridSystem(GridSystem);
                MainCharacter.SetAccountName(Singleton<MainPlayer>.Instance.Username, false);
                MainCharacter.SetVIP(Singleton<MainPlayer>.Instance.VIP);
                MainCharacter.UpdateComponents();
                ReplaceMainCharacterWing(Singleton<MainPlayer>.Instance.Heros.GetHero(hero.m_HeroData.m_iDataMainID).m_iNowWing);
                
                hideWallEffect.source = MainCharacter.transform;
                MainCharacter.SetPosition(position);
                MainCameraCtrl.ChangeTarget(MainCharacter.transform, SmoothFollow.CameraState.NormalTargeting);
                SortMotionCharacters();
            }
        }
    }

    /// <summary>
    /// A positive ID adds a wing. Zero or less destroys the current wing if there is one.
    /// </summary>
    public void ReplaceMainCharacterWing(int wingID)
    {
        if (wingID > 0)
        {
            MainCharacterWing = CreateWingFor(MainCharacter, wingID);
        }
        else if (MainCharacterWing != null)
        {
            Destroy(MainCharacterWing);
            MainCharacterWing = null;
        }
    }

    /// <summary>
    /// If the model is not ready yet, only the wing ID is stored on the character and null is
    /// returned, so callers get no wing object in that case.
    /// </summary>
    public GameObject CreateWingFor(LobbyCharacter character, int wingID)
    {
        if (!character.modelInitialized)
        {
            character.wingID = wingID;
            return null;
        }

        return CharMaker.CreateWingFor(character.CharacterModel, wingID);
    }

    /// <summary>
    /// Creates a character of the given lobby type from the hero; logs an error and returns null
    /// for a null hero.
    /// </summary>
    public LobbyCharacter CreatePlayer(Hero hero, LobbyCharacterType type)
    {
        if (hero != null)
        {
			GameObject go = CharMaker.CreateLobbyCharacter(hero, EICtrlType.Player, type);
			LobbyCharacter newCharacter = go.gameObject.GetComponent<LobbyCharacter>();

            return newCharacter;
        }
		Debug.LogError("CreatePlayer Error: hero is null!");
        return null;
    }

    /// <summary>
    /// Orders ascending by lobbyType, so index matches enum value when each type appears once.
    /// Pairs involving a non-LobbyCharacter compare as -1.
    /// </summary>
    void SortMotionCharacters()
    {
        MotionCharacters.Sort((IController x, IController y) =>
        {
            LobbyCharacter befor = x as LobbyCharacter;
            LobbyCharacter after = y as LobbyCharacter;
            if (befor == null || after == null) return -1;

            return (int)(x as LobbyCharacter).lobbyType - (int)(y as LobbyCharacter).lobbyType;
        }
        );
    }

    /// <summary>
    /// Sorts first so that the index order GetPosition relies on is in place, then gives every
    /// motion and remote character the grid system.
    /// </summary>
    public override void SetGridSystem()
    {
        SortMotionCharacters();

        for (int i = 0, listLength = MotionCharacters.Count; i < listLength; i++)
        {
            (MotionCharacters[i] as LobbyCharacter).InitializeGridSystem(GridSystem);
        }

        for (int i = 0, listLength = RemoteCharacters.Count; i < listLength; i++)
        {
            (RemoteCharacters[i] as LobbyCharacter).InitializeGridSystem(GridSystem);
        }
    }
    /// <summary>
    /// Death, revive, combo and material hooks are battle features; the lobby leaves them empty or
    /// returns null.
    /// </summary>
    public override void CheckPCAllDead(PCController pc) { }
    public override void OnPCDead(PCController pc, PCController who) { }
    public override void OnPCDeadEnd(PCController pc) { }
    public override void ReviveAll() { }
    public override UltraCombo GetUltraComboData() { return null; }
    public override Material DeadMaterial { get { return null; } }
    public override Material EliteMaterial { get { return null; } }
}
