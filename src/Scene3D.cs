using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Scene3D is a abstract class for FightingScene and LobbyScene
/// It implements functions for creating and setting Dungeon
/// and PC in scene.
/// 
/// Developers need to implement the abstract methods for creating
/// different type of Pcs and set relationship between PC and view
/// in the two scene.
/// </summary>
public abstract class Scene3D : MonoBehaviour
{
    #region Instance
    /// <summary>
    /// Set by Awake and cleared by OnDestroy, so it refers to the most recently awakened Scene3D
    /// until that one is destroyed.
    /// </summary>
    private static Scene3D scene3DInstance;
    public ICtrlManager iCtrlManager;
    [HideInInspector]
    public FightingBehavior.Manager manager;
    [HideInInspector]
    public bool isLoadingCompleted = false;

    /// <summary>
    /// this is the access point for every scripts to get the scene3D instance at any time
    /// </summary>
    public static Scene3D Scene3DInstance
    {
        get
        {
            // Covers access before this object's Awake has run. The getter calls Awake on the
            // Scene3D found on the object tagged "main_control". It returns null if no such object
            // or component exists.
            if (scene3DInstance == null)
            {
                GameObject obj = GameObject.FindGameObjectWithTag("main_control");
                if (obj != null)
                {
                    Scene3D script = obj.GetComponent<Scene3D>();
                    if (script != null)
                    {
                        script.Awake();
                    }
                }
            }

            return scene3DInstance;
        }
    }

    /// <summary>
    /// when the instance is set, do nothing else
    /// </summary>
    protected virtual void Awake()
    {
        Scene3D.scene3DInstance = this;
    }

    private static readonly string joystickPrefabsPath = "UILocal/Prefabs/HUD_EasyJoystick";

    /// <summary>
    /// The game UI access point.
    /// When the instance is saved in the runtime, this property can be used in every where.
    /// </summary>
    public HUDGameUI GameUI
    {
        get;
        protected set;
    }

    private ABAssetModel m_pAssetmodel;
    
    public ABAssetModel AssetModelObj 
    {
        get {
            // Built on first access with 5 workers. Setting WorkerCount afterwards elsewhere is
            // not undone here.
            if (m_pAssetmodel == null)
            {
                m_pAssetmodel = new ABAssetModel();
                m_pAssetmodel.WorkerCount = 5;
            }

            return m_pAssetmodel;
        }
    }

    /// <summary>
    /// resource loader access point
    /// </summary>
    protected ResourcesLoader _loader;
    public ResourcesLoader loader
    {
        get
        {
            // Adds a ResourcesLoader to this game object on first access.
            if (_loader == null)
            {
                _loader = gameObject.AddComponent<ResourcesLoader>();
            }

            return _loader;
        }
    }

    [HideInInspector]
    public bool DungeonCreated = false;
    [HideInInspector]
    public bool AllDungeonCreated = false;
    public System.Action OnDungeonCreated;
    #endregion

    #region Dungeon

    /// <summary>
    /// current dungeon, dungeon is a script for managing current
    /// room of this level. You can get rooms, trap slots, scene 
    /// setting and monster setting by it. 
    /// </summary>
    [HideInInspector]
    public Dungeon Dungeon;	// current dungeon

    private GridSystem _gridSystem;
    public GridSystem GridSystem 
    {
        get {
            // Cached once non-null, and stays null until a dungeon with a current room exists.
            // After that, the cached value is returned even if Dungeon.CurrentRoom changes.
            if (_gridSystem == null)
            {
                _gridSystem =(this.Dungeon != null && this.Dungeon.CurrentRoom != null) ? this.Dungeon.CurrentRoom.GridSystem : null;
            }
            return _gridSystem;
        }
    }

    public Grid PCStartGrid {
        get; set; }

    private Vector3 _PCStartPos;
    /// <summary>
    /// the position map from Tiled, for PC spawn
    /// </summary>
    public Vector3 PCStartPos {
        get {
            return _PCStartPos; }
        set {
            // Needs GridSystem to be non-null, meaning a dungeon and a current room must already
            // exist. Otherwise the setter throws before the position is stored.
            this.PCStartGrid  = this.GridSystem.GetGrid(value);
            _PCStartPos = value; } }
    #endregion

    /// <summary>
    /// The camera anchor for showing objects on every camera.
    /// Some 2D objects should be created in the Camera2D.
    /// </summary>
    public abstract Camera Camera3D { get; }
    public abstract Camera Camera2D { get; }

    /// <summary>
    /// camera controller, for the smooth focus and blur video effects
    /// </summary>
    [HideInInspector]
    public HideWallEffect hideWallEffect;
    [HideInInspector]
    public SmoothFollow MainCameraCtrl;
    [HideInInspector]
    public RoamingCamera cameraMover;

    #region InactivatedObjects
    private GameObject _InactivatedObjects;
    /// <summary>
    /// The game object that is kept inactive to stop all the scripts under it.
    /// When the pannel is show, some scripts need to be disabled use this object.
    /// </summary>
    public GameObject InactivatedObjects
    {
        get
        {
            // CreateInactivatedObjects does nothing after OnDestroy, so this getter can return
            // null once the scene is destroyed.
            if (_InactivatedObjects == null)
            {
                this.CreateInactivatedObjects();
            }

            return _InactivatedObjects;
        }
    }
    
    #endregion
    
    #region View and Character

    /// <summary>
    /// This view is a game object in 3D scene, which is the representation
    /// of this PC
    /// </summary>
    [HideInInspector]
    public GameObject MainCharacterNetworkView;

    #region ABSTRACT!! Difference in different scene

    // Joystick prefab and ViewController access point
    protected abstract GameObject _joystickPrefab { get; set; }
    protected abstract EasyJoystick _easyJoystick { get; }
    public abstract EasyJoystickAdapter JoystickAdapter { get; set; }

    private bool destroyed = false;

    public abstract PCController MainPCCtrl { get; }
    public abstract IController MainPC_ICtrl { get; }

    public abstract Material EliteMaterial { get; }
    public abstract Material DeadMaterial { get; }

    public abstract bool Networking { get; }
    #endregion
    #endregion

    /// <summary>
    /// The root type of the game, for example, DAILY, PVP, Mine and so on
    /// </summary>
    public abstract Game.BattleType eBattleType { get; }

    #region ABSTRACT!! PC initialize

    /// <summary>
    /// called by InitDungeon. creates the Main PC.
    /// this method called after the dungeon is created
    /// </summary>
    protected abstract GameObject CreateMainPC();
    #endregion

    #region PC MANAGEMENT
    /// <summary>
    /// Called by the dungeon at the begining.
    /// Check Grid.grass for detail
    /// </summary>
    public abstract void SetGridSystem();

    public abstract bool IsMainPC(GameObject go);
    /// <summary>
    /// Change PC 
    /// </summary>
    /// <param name="curr">Curr.</param>
    /// <param name="changePos">If set to <c>true</c> change position.</param>
    public abstract void ChangePC(GameObject curr, bool changePos);

    public abstract void OnPCDead(PCController pc, PCController who);

    public abstract void CheckPCAllDead(PCController pc);

    public abstract void OnPCDeadEnd(PCController pc);

    public abstract void ReviveAll();
    #endregion

    public abstract UltraCombo GetUltraComboData();

    protected virtual void OnDestroy()
    {
        // Sets destroyed so CreateInactivatedObjects cannot recreate the holder object during
        // teardown.
        MRelease.ClearAllObjectPoint(this);

        destroyed = true;
        Scene3D.scene3DInstance = null;
    }

    private void DestoryScriptObject(MonoBehaviour mono)
    {
        if (mono != null)
        {
            GameObject.Destroy(mono);
        }
    }

    private void DestoryGameObject(MonoBehaviour mono)
    {
        if (mono != null)
        {
            GameObject.Destroy(mono.gameObject);
        }
    }

    private void DestoryGameObject(GameObject gObject)
    {
        if (gObject != null)
        {
            GameObject.Destroy(gObject);
        }
    }

    #region DUNGEON

    /// <summary>
    /// Creates the dungeon. This method will first create a new object and add a dungeon sciprt
    /// on it, then init the dungeon by DungeonData. Also you can not do all the dungeon's initializatioin
    /// here because the parameters are all from the calling context.
    /// </summary>
    /// <param name="DungeonData">Dungeon data.</param>
    /// <param name="FightingScene">If set to <c>true</c> fighting scene.</param>
    public virtual void CreateDungeon(Dictionary<string, object> DungeonData, bool FightingScene = true)
    {
        var dungeonObject = new GameObject();
        this.Dungeon = dungeonObject.AddComponent<Dungeon>();
        this.Dungeon.Init(DungeonData, FightingScene);
    }
    /// <summary>
    /// Creates the hide wall effect. This effect is used to make all the walls between
    /// player and the camera to be hide like a real x-ray machine.
    /// </summary>
    /// <param name="MainPC">Main PC.</param>
    /// <param name="camera">Camera.</param>
    public virtual void CreateHideWallEffect(GameObject MainPC, Camera camera)
    {
        GameObject go = new GameObject("HideWallEffect");

        this.hideWallEffect = go.AddComponent<HideWallEffect>();
        this.hideWallEffect.source = MainPC.transform;
        this.hideWallEffect.mCamera = camera.transform;
        // Single-bit mask for the "HideWall" layer, e.g. layer 9 gives 1 << 9 = 512. NameToLayer
        // returns -1 for an undefined name, and C# masks the shift count, so 1 << -1 sets bit 31.
        this.hideWallEffect.layerMask = 1 << LayerMask.NameToLayer("HideWall");
        // Created disabled, so no wall is hidden until something enables the component. Both
        // MainPC and camera must be non-null.
        this.hideWallEffect.enabled = false;
    }

    /// <summary>
    /// Inits the dungeon. This method creates the fighting manager and the dungeon,
    /// creates the player in it and goes to the start room.
    /// </summary>
    /// <param name="fillBarAmount">Fill bar amount.</param>
    /// <param name="mainCamera">Main camera.</param>
    /// <param name="RoomID">Room I.</param>
    /// <param name="ExitID">Exit I.</param>
    /// <param name="initType">Init type.</param>
    /// <param name="DungeonData">Dungeon data.</param>
    /// <param name="FightingScene">If set to <c>true</c> fighting scene.</param>
    protected IEnumerator InitDungeon(System.Action fillBarAmount, Camera mainCamera, string RoomID, string ExitID, DungeonRoom.SceneDefaultType initType, Dictionary<string, object> DungeonData = null, bool FightingScene = true)
    {
        // Story mode never gets a manager here, so manager stays null in that mode. Each step
        // reports progress once and then yields a frame, spreading the loading work over several
        // frames.
        if (this.manager == null && this.eBattleType != Game.BattleType.Story)
		{
            FightingBehavior.Manager.CreateInstance(this);
            this.manager = FightingBehavior.Manager.Instance;
			if (fillBarAmount != null) {
				fillBarAmount();
			}
            yield return null;
        }


        // With null DungeonData, the steps below rely on a Dungeon that already exists. When
        // Dungeon is null, the room step is skipped.
        if ((DungeonData != null) && (this.Dungeon == null))
        {

            CreateDungeon(DungeonData, FightingScene);
            if (fillBarAmount != null) {
                fillBarAmount();
            }
            yield return null;
        }





        // Runs after the dungeon step because the main PC is placed into the created dungeon. It
        // is called on every pass, even when earlier steps were skipped.
        var MainPC = CreateMainPC();

        if (fillBarAmount != null) {
            fillBarAmount();
        }
        yield return null;

        if ((this.hideWallEffect == null) && (MainPC != null))
		{
            CreateHideWallEffect(MainPC, mainCamera);
            if (fillBarAmount != null) {
                fillBarAmount();
            }
            yield return null;
        }
        
        // The coroutine waits until the room transition finishes. MainCameraCtrl and
        // hideWallEffect are passed as they are, and either may still be null.
        if ((this.Dungeon != null) && (this.Dungeon.CurrentRoom == null))
		{
            yield return StartCoroutine(this.Dungeon.GoToDungeonRoom(RoomID, ExitID, () => { }, initType, MainCameraCtrl, hideWallEffect,MainPC, fillBarAmount));
		}

        if (this.InactivatedObjects == null)
		{
            if (fillBarAmount != null) {
                fillBarAmount();
            }
            yield return null;
            this.CreateInactivatedObjects();
        }
    }
    #endregion

	public void CreateInactivatedObjects()
	{
        // No-op after OnDestroy or when the holder already exists.
        if(!this.destroyed && _InactivatedObjects == null)
        {
            _InactivatedObjects = new GameObject("InactivatedObjects");
            // Kept inactive so that scripts on objects parented under it stop running.
            _InactivatedObjects.SetActive(false);
        }
	}

    #region JOYSTICK METHODS

    public void ResizeEasyJoystick(float value)
    {
        if (_easyJoystick == null)
        {
            return;
        }

        // Scales the current values rather than a base size, so calls compound. For example, a
        // radius of 100 after two calls with 1.2 becomes 144.
        _easyJoystick.ZoneRadius = _easyJoystick.ZoneRadius * value;
        _easyJoystick.TouchSize = _easyJoystick.TouchSize * value;
    }

    /// <summary>
    /// create joystick adapter from prefab
    /// check joystick for detail
    /// </summary>
    public void CreateJoystick()
    {
        if (_joystickPrefab == null)
        {
            // Fallback when the subclass supplies no prefab. The loaded prefab is stored through
            // the abstract setter.
            this._joystickPrefab = Resources.Load(joystickPrefabsPath) as GameObject;
        }

        if (_joystickPrefab != null)
        {
            // Needs Camera2D. The joystick is added as a child of the 2D camera object.
            var go = NGUITools.AddChild(Camera2D.gameObject, this._joystickPrefab);
            if (go != null)
            {
                // The prefab must carry an EasyJoystickAdapter. Otherwise JoystickAdapter is null
                // and the next line throws.
                this.JoystickAdapter = go.GetComponent<EasyJoystickAdapter>();
                this.JoystickAdapter.JoystickControl = this._easyJoystick;
            }
        }

        // Also sets up an adapter that was assigned earlier, even when no prefab could be loaded.
        if (this.JoystickAdapter != null)
        {
            this.JoystickAdapter.SetupJoystick();
            this.JoystickAdapter.SetJoystickAlpha(1);
        }
	}
    
	public virtual void EnableJoystick(bool enable)
	{
		if (_easyJoystick != null)
        {
            _easyJoystick.gameObject.SetActive(enable);
			if (JoystickAdapter != null)
            {
				Color color = (enable) ? Color.white : Color.gray;
				JoystickAdapter.JoystickSprite.color = color;
				JoystickAdapter.JoystickSprite.color = color;
                JoystickAdapter.SetEnable(enable);
			}
			if (!enable)
			{
				// Clears the last touch vector so no stale direction remains while the joystick is
				// inactive.
				this._easyJoystick.JoystickTouch = Vector2.zero;	// stop the joytick of each control
			}
        }
	}
	#endregion

    protected virtual GameObject CreateLoadingPrefab(GameObject Parent) {
        // The three flags are ARAM or ARAMStory, PVP, PVP2 or PVP4, and PVP3.
        return HUDFrontPage.PushUILoading(null, Parent, GameMode(Game.BattleType.ARAM ,
            Game.BattleType.ARAMStory), GameMode(Game.BattleType.PVP,
            Game.BattleType.PVP2, Game.BattleType.PVP4), GameMode(Game.BattleType.PVP3));
    }

    protected void WaitForMainInitialized(Action Initialize) {
        waitForMainInitialized(this, Initialize);
    }

    protected static bool IsTableLoaded
    {
        get {
            // True only when both the local and the cached tables are loaded.
            return CommonData.Instance.LocalTableLoaded && CommonData.Instance.CachedTableLoaded;
        }
    }

    public static void waitForMainInitialized(MonoBehaviour script, Action Initialize) {
        if (Initialize == null)
        {
            return;
        }
        // If Main is already initialized, Initialize runs synchronously. Otherwise the wait polls
        // once per frame on the given script.
        if (Main.Instance.IsInitialized)
        {
            Initialize();
        }
        else
        {
            script.StartCoroutine(WaitForMain(() => {
                if (!IsTableLoaded)
                {
                    // Replaces any earlier handler. Initialize is invoked on this path only from
                    // this callback, and only when both table sets are loaded and not yet parsed.
                    CommonData.Instance.OnLoadTableFinish = () =>
                    {
                        if (IsTableLoaded && !Main.Instance.IsTableDataParsed)
                        {
                            Main.Instance.ParseTableDatas();
                            Initialize();
                        }
                    };
                    CommonData.Instance.LoadLocalTables();
                    CommonData.Instance.LoadDataFromCache(true);
                }
                else
                {
                    if (!Main.Instance.IsTableDataParsed)
                    {
                        Main.Instance.ParseTableDatas();
                    }
                    Initialize();
                }
                // Localization loading and MakeAssociation start right after the table loads are
                // requested, without waiting for them to finish.
                LocalizationEx.LoadResourceTable(string.Empty, false);
                LocalizationEx.LoadAssetBundleTable((bool done) => {
                    LocalizationEx.ReloadTableFiles();
                }, true);
                CommonData.Instance.MakeAssociation();
            }));
        }
    }
    private IEnumerator WaitForOtherNetworkMember(Action calllback)
    {
        // Marks this client's dungeon as created before notifying listeners.
        this.DungeonCreated = true;

        if (OnDungeonCreated != null)
        {
            OnDungeonCreated();
        }

        // Polls every frame until something sets AllDungeonCreated. There is no timeout.
        while (!this.AllDungeonCreated)
        {
            yield return null;
        }

        calllback();
    }

    private static IEnumerator WaitForMain(Action callback) {
        while (!Main.Instance.IsInitialized) {
            yield return null;
        }
        callback();
    }

    public void OnInitCompleted(System.Action callback)
    {
        // Without networking, the callback runs synchronously inside this call.
        if (this.Networking)
        {
            StartCoroutine(this.WaitForOtherNetworkMember(callback));
        }
        else
        {
            callback();
        }
    }

    /// <summary>
    /// True when the current battle type equals any of the given types.
    /// </summary>
    public bool GameMode(Game.BattleType isThisType)
    {
        return eBattleType == isThisType;
    }

    public bool GameMode(Game.BattleType isThisType, Game.BattleType orThisType)
    {
        return eBattleType == isThisType || eBattleType == orThisType;
    }

    public bool GameMode(Game.BattleType isThisType, Game.BattleType orThisType, Game.BattleType orThatType)
    {
        return eBattleType == isThisType || eBattleType == orThisType || eBattleType == orThatType;
    }

    public bool GameMode(Game.BattleType isThisType, Game.BattleType orThisType, Game.BattleType orThatType, Game.BattleType orThatType2)
    {
        return eBattleType == isThisType || eBattleType == orThisType || eBattleType == orThatType || eBattleType == orThatType2;
    }

    public bool GameMode(Game.BattleType isThisType, Game.BattleType orThisType, Game.BattleType orThatType, Game.BattleType orThatType2, Game.BattleType orThatType3)
    {
        return eBattleType == isThisType || eBattleType == orThisType || eBattleType == orThatType || eBattleType == orThatType2 || eBattleType == orThatType3;
    }

    public bool GameMode(Game.BattleType isThisType, Game.BattleType orThisType, Game.BattleType orThatType, Game.BattleType orThatType2, Game.BattleType orThatType3, Game.BattleType orThatType4)
    {
        return eBattleType == isThisType || eBattleType == orThisType || eBattleType == orThatType || eBattleType == orThatType2 || eBattleType == orThatType3 || eBattleType == orThatType4;
    }

    public bool GameMode(Game.BattleType isThisType, Game.BattleType orThisType, Game.BattleType orThatType, Game.BattleType orThatType2, Game.BattleType orThatType3, Game.BattleType orThatType4, Game.BattleType orThatType5)
    {
        return eBattleType == isThisType || eBattleType == orThisType || eBattleType == orThatType || eBattleType == orThatType2 || eBattleType == orThatType3 || eBattleType == orThatType4 || eBattleType == orThatType5;
    }

    public bool GameMode(Game.BattleType isThisType, Game.BattleType orThisType, Game.BattleType orThatType, Game.BattleType orThatType2, Game.BattleType orThatType3, Game.BattleType orThatType4, Game.BattleType orThatType5, Game.BattleType orThatType6)
    {
        return eBattleType == isThisType || eBattleType == orThisType || eBattleType == orThatType || eBattleType == orThatType2 || eBattleType == orThatType3 || eBattleType == orThatType4 || eBattleType == orThatType5 || eBattleType == orThatType6;
    }

    public bool GameMode(params Game.BattleType[] types)
    {
        return Array.IndexOf(types, eBattleType) >= 0;
    }

	public static void GoToLobbyScene(float time = 0, bool useTimeOut = false, bool timeOut = false)
	{
		// Needs a current Scene3D instance, because the coroutine runs on it.
		Scene3DInstance.StartCoroutine(SGoToLobbyScene(time, useTimeOut, timeOut));
	}

	private static IEnumerator SGoToLobbyScene(float time, bool useTimeOut, bool timeOut)
	{
		// When useTimeOut is true, timeOut selects between two paths. One makes the main
		// controller invincible and toggles HUD index 5. The other hides the HUD and sets the game
		// speed to 0.
		if (useTimeOut)
		{
			if (timeOut)
			{
				if(TELRIRELMainController.Instance)
				{
					TELRIRELMainController.Instance.invincible = true;
				}
				Scene3DInstance.GameUI.ToggleHUDByIndex(5 ,false, true);
			}
			else
			{
				Scene3DInstance.GameUI.ToggleHUD(false , false, true);
				PauseController.Instance.ChangeGameSpeed(0);
			}
		}
		// WaitForSeconds uses scaled time. A time of 0 still waits for a frame.
		yield return new WaitForSeconds(time);
		Scene3DInstance.GameUI.ToggleHUD(false, false, true);
		HUDGameUI.PushUI(Scene3DInstance.GameUI.m_black);
		Scene3DInstance.GameUI.FadeIn();
		// Leaves only after the black page has fully faded in.
		while(Scene3DInstance.GameUI.IsFadingBlackPage)
		{
			yield return null;
		}

		BattleInfo.Instance.ToLobbyScene(() =>
		{
			// Across the PVP modes, a win requires every enemy player to be dead. Any other state,
			// including a missing controller, counts as a loss.
			if (Scene3DInstance.GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4))
			{
				if (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.IsAllEnemyPlayersDead)
				{
					BattleInfo.Instance.pvptype = BattleInfo.PVPtype.win;
				}
				else
				{
		                    BattleInfo.Instance.pvptype = BattleInfo.PVPtype.lose;
				}
		            }
		            else if (Scene3DInstance.GameMode(Game.BattleType.ARAM, Game.BattleType.ARAMStory))
		            {
		                if(Scene3DInstance.manager)
		                {
		                    // Results other than Win or Lose leave pvptype unchanged. The cast
		                    // requires the manager instance to be a FightingBehavior.ARAM.
		                    switch (Scene3DInstance.manager.eResult)
		                    {
		                        case FightingBehavior.Manager.EResult.Win:
		                            BattleInfo.Instance.pvptype = BattleInfo.PVPtype.win;
		                            break;
		                        case FightingBehavior.Manager.EResult.Lose:
		                            BattleInfo.Instance.pvptype = BattleInfo.PVPtype.lose;
		                            break;
		                    }
		                    ((FightingBehavior.ARAM)FightingBehavior.Manager.Instance).SetDataToServer();
		                }
		            }
		            else if (Scene3DInstance.GameMode(Game.BattleType.Mine))
		            {
		                switch (Scene3DInstance.manager.eResult)
		                {
		                    case FightingBehavior.Manager.EResult.Win:
		                        BattleInfo.Instance.pvptype = BattleInfo.PVPtype.win;
		                        break;
		                    case FightingBehavior.Manager.EResult.Lose:
		                        BattleInfo.Instance.pvptype = BattleInfo.PVPtype.lose;
		                        break;
		                }
		            }
		            else if (Scene3DInstance.GameMode(Game.BattleType.Festival))
		            {
		                switch (Scene3DInstance.manager.eResult)
		                {
		                    case FightingBehavior.Manager.EResult.Lose:
		                        // In Festival mode, only a loss triggers leaving the instance, and
		                        // pvptype is not set.
		                        Scene3DInstance.manager.LeaveInstanceToServer(true , true);
		                        break;
		                }
		            }
		            else
		            {
		            }

					// Runs for every result except Lose, in any mode that has a manager.
					if (Scene3DInstance.manager != null && Scene3DInstance.manager.eResult != FightingBehavior.Manager.EResult.Lose)
		            {
		                Scene3DInstance.manager.OnToLobbyScene.Invoke();
		            }

		            // Game speed, physics time and the tutorial save are reset on every return to
		            // the lobby, whatever the mode.
		            PauseController.Instance.ResetGameSpeed();
		            PauseController.Instance.ResetPhysicsTime();

		            TELRIRELTutorialState.DeleteSave();
		        });
	}
    private void CreateErrorText()
    {
        // Without Camera2D, ErrorText stays null, and SetErrorText then throws when it assigns the
        // text.
        if (Camera2D != null)
        {
            GameObject panel = new GameObject("panel");
            // The panel is placed on the GUI layer so the 2D camera draws it.
            panel.layer = LayerMask.NameToLayer("GUI");
            panel.transform.parent = Camera2D.transform;
            panel.transform.localPosition = Vector3.zero;
            panel.transform.localScale = Vector3.one;
            panel.transform.localRotation = Quaternion.identity;
            UIPanel panelCom = panel.AddComponent<UIPanel>();
            panelCom.alpha = 1;
            panelCom.sortingOrder = 7;
            // Copies the first UILabel under Camera2D, including inactive ones, so the copy
            // inherits its font. At least one label must exist, or the index throws.
            UILabel label = Camera2D.gameObject.GetComponentsInChildren<UILabel>(true)[0];
            GameObject LabelToCopy = Instantiate(label.gameObject) as GameObject;
            LabelToCopy.transform.parent = panel.transform;
            LabelToCopy.transform.localPosition = new Vector3(-370, 175, 0);
            LabelToCopy.transform.localScale = Vector3.one;
            LabelToCopy.transform.localRotation = Quaternion.identity;
            ErrorText = LabelToCopy.GetComponent<UILabel>();
            // Binds the copy to the new panel so it draws with that panel's sortingOrder of 7
            // rather than its source's panel.
            ErrorText.SetDirectParent(panelCom);
            ErrorText.color = Color.white;
            ErrorText.effectStyle = UILabel.Effect.Shadow;
            ErrorText.alignment = NGUIText.Alignment.Left;
            // Together with a width of 335, text wraps at that width and the label grows downward
            // from (-370, 175).
            ErrorText.overflowMethod = UILabel.Overflow.ResizeHeight;
            ErrorText.width = 335;
            ErrorText.enabled = true;
        }
    }

    public void SetErrorText(string text)
    {
        if (ErrorText == null)
        {
            // Created lazily on the first message and reused afterwards.
            CreateErrorText();
        }
        ErrorText.text = text;
    }

    private UILabel ErrorText;
}
