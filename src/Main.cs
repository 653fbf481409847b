using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's own lasting object: the build's platform, the area and server chosen at login,
/// the language, the server clock, and the login steps the login screen runs.
/// </summary>
public class Main : Singleton<Main>
{
    private const string SelectAreaKey = "ID_Select_Area";

    public bool m_bNewGuideLogin;

    private Dictionary<string, AreaInfo> m_AreaList = new Dictionary<string, AreaInfo>();
    private List<string> m_LanguageList = new List<string>();
    private ActivityList m_ActivityManager = new ActivityList();
    private ResourcesLoader m_Loader;
    private bool m_bInitialized;
    private bool m_bTableDataParsed;

    public bool DetectLanguageRecord = true;
    public string GameServerID = string.Empty;
    public string LoginCode = string.Empty;
    public bool HasAccountBind;
    public bool AllAccountBind;
    public bool CancelBind;

    public Platforms BuildPlatform
    {
        get { return Platforms.None; }
    }

    public Operator BuildOperator
    {
        get { return Operator.None; }
    }

    /// <summary>
    /// No build here reads asset bundles: assets come from Resources.
    /// </summary>
    public bool IsAssetBundleEnabled
    {
        get { return false; }
    }

    /// <summary>
    /// A screen 720 pixels high or more.
    /// </summary>
    public bool IsHDResolution
    {
        get { return Mathf.Min(Screen.width, Screen.height) >= 720; }
    }

    public bool IsInitialized
    {
        get { return m_bInitialized; }
    }

    public bool IsTableDataParsed
    {
        get { return m_bTableDataParsed; }
    }

    public ActivityList ActivityManager
    {
        get { return m_ActivityManager; }
    }

    public ResourcesLoader Loader
    {
        get
        {
            if (m_Loader == null)
            {
                m_Loader = gameObject.GetComponent<ResourcesLoader>();
                if (m_Loader == null)
                {
                    m_Loader = gameObject.AddComponent<ResourcesLoader>();
                }
            }
            return m_Loader;
        }
    }

    public Dictionary<string, AreaInfo> AreaList
    {
        get { return m_AreaList; }
    }

    /// <summary>
    /// The key of the chosen area, kept across runs.
    /// </summary>
    public string SelectArea
    {
        get { return PlayerPrefs.GetString(SelectAreaKey, string.Empty); }
        set
        {
            PlayerPrefs.SetString(SelectAreaKey, value);
            PlayerPrefs.Save();
        }
    }

    public AreaInfo SelectAreaInfo
    {
        get { return m_AreaList[SelectArea]; }
    }

    public List<string> LanguageList
    {
        get { return m_LanguageList; }
        set { m_LanguageList = value; }
    }

    /// <summary>
    /// Names a player's own saved settings: the game server and the account.
    /// </summary>
    public string PlayerUniqueLabel
    {
        get { return GameServerID + "_" + Singleton<MainPlayer>.Instance.AccountID; }
    }

    /// <summary>
    /// The server's clock once a reply has set it, else the device's.
    /// </summary>
    public DateTime ServerTime
    {
        get { return WebService.CWebService.isTimeSynced ? WebService.CWebService.serverTime : DateTime.Now; }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The texts shipped in Resources, so that the login reads in words (its version label, its
        // connecting texts) before its startup data brings the tables again.
        LocalizationEx.LoadResourceTable(string.Empty, true);
        // The sound's categories, at Option's volumes and following them.
        Singleton<GameSoundManager>.Instance.Init();
        m_bInitialized = true;
    }

    /// <summary>
    /// Once the lobby has loaded, the tutorial goes on with the first type the player has still to do.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        GameObject main = GameObject.FindGameObjectWithTag("main_control");
        if (Application.loadedLevelName == "LobbyScene3D" && main != null && main.GetComponent<LobbyMain>() != null)
        {
            main.GetComponent<LobbyMain>().InitializeEnd += () => Singleton<NewGuide>.Instance.CheckType();
        }
    }

    /// <summary>
    /// Keeps the options, the auto-battle ones too, for the next start.
    /// </summary>
    private void OnApplicationQuit()
    {
        Singleton<Option>.Instance.SaveSettings();
    }

    public string Platform()
    {
        return BuildPlatform.ToString();
    }

    /// <summary>
    /// The device's unique id.
    /// </summary>
    public string GetMachineID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// The device's offset from UTC in whole hours.
    /// </summary>
    public int GetTimeZone()
    {
        return TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).Hours;
    }

    /// <summary>
    /// How far the server's clock runs ahead of the device's.
    /// </summary>
    public TimeSpan ServerNowDiff()
    {
        return ServerTime - DateTime.Now;
    }

    /// <summary>
    /// The server's offset from UTC in whole hours, cut as GetTimeZone cuts the device's.
    /// </summary>
    public int ServerUTCHour()
    {
        // The server's clock reaches here through its replies' Date header and is kept in the
        // device's zone (CWebService.serverTime), so its offset is that zone's at the server's time.
        return TimeZoneInfo.Local.GetUtcOffset(ServerTime).Hours;
    }

    /// <summary>
    /// An hour of the server's day as a UTC hour.
    /// </summary>
    public int HourToServerUTCHour(int hour)
    {
        return ((hour - ServerUTCHour()) % 24 + 24) % 24;
    }

    /// <summary>
    /// A UTC hour as an hour of the device's day.
    /// </summary>
    public int UTCHourToHour(int hour)
    {
        return ((hour + GetTimeZone()) % 24 + 24) % 24;
    }

    /// <summary>
    /// The free-stamina rows open now (ID) and next (NextID); 0 where there is none.
    /// </summary>
    public void GetFreeStamina(ref int ID, ref int NextID)
    {
        // A row is open from its StartHour to its EndHour of the server's day and is taken once
        // (MainPlayer.FreeStaminaRecord); the next is the first row to start later that day, else
        // the day's first row, which opens tomorrow.
        ID = 0;
        NextID = 0;
        GUtTableKey1<int> table = CommonData.Instance.mFreeStaminaTable;
        int hour = ServerTime.Hour;
        int nextStart = int.MaxValue;
        int firstStart = int.MaxValue;
        int firstID = 0;
        foreach (int id in table.GetIDList())
        {
            int start = table.GetValue<int>(id, "StartHour");
            int end = table.GetValue<int>(id, "EndHour");
            if (start <= hour && hour < end)
            {
                if (!Singleton<MainPlayer>.Instance.FreeStaminaRecord.Contains(id))
                {
                    ID = id;
                }
            }
            else if (start > hour && start < nextStart)
            {
                nextStart = start;
                NextID = id;
            }
            if (start < firstStart)
            {
                firstStart = start;
                firstID = id;
            }
        }
        if (NextID == 0)
        {
            NextID = firstID;
        }
    }

    /// <summary>
    /// The ids of the heroes the game offers: the HeroData rows that are their own main hero, shown
    /// in the hero window (InHeroUI 1) and in a version that is on.
    /// </summary>
    public List<int> GetActiveHeroList()
    {
        List<int> list = new List<int>();
        GUtTableKey1<int> table = CommonData.Instance.mHeroTable;
        foreach (int id in table.GetIDList())
        {
            if (table.GetValue<int>(id, "HeroDataMainID", 0) == id && table.GetValue<int>(id, "InHeroUI", 0) == 1
                && CommonData.Instance.IsVersionEnable(table.GetValue<int>(id, "Version", 0)))
            {
                list.Add(id);
            }
        }
        list.Sort();
        return list;
    }

    /// <summary>
    /// Takes the language the table names for the device's language and locale, or the one of
    /// ("en", "") when it names none.
    /// </summary>
    public void AutoSwitchLanguageFrom(GUtTableKey2<string, string> table)
    {
        string[] languageWithLocale = ServerInterface.GetLanguageWithLocale();
        string language = "en";
        string locale = string.Empty;
        if (table.HasKey(languageWithLocale[0], languageWithLocale[1]))
        {
            language = languageWithLocale[0];
            locale = languageWithLocale[1];
        }
        SwitchLanguage(table.GetValue<string>(language, locale, "Language"));
    }

    /// <summary>
    /// Sets the language and rebuilds the texts from the localization tables.
    /// </summary>
    public void SwitchLanguage(string language)
    {
        Localization.language = language;
        LocalizationEx.ReloadTableFiles();
    }

    /// <summary>
    /// Marks the game's data as built from the tables: each table reads its rows as its text is set,
    /// and CommonData.MakeAssociation has built the lookups across them; the windows waiting on
    /// IsTableDataParsed go on.
    /// </summary>
    public void ParseTableDatas()
    {
        m_bTableDataParsed = true;
        // The tutorial's types are read from their table once.
        Singleton<NewGuide>.Instance.Initialize();
    }

    /// <summary>
    /// Asset bundles are not used: there is nothing to load, and onFinish runs at once.
    /// </summary>
    public void LoadAssetBundle(Action onFinish, Action onError)
    {
        if (onFinish != null)
        {
            onFinish();
        }
    }

    /// <summary>
    /// Runs fn once the asset cache can be used; without asset bundles it always can.
    /// </summary>
    public void WaitForCache(Action fn)
    {
        fn();
    }

    /// <summary>
    /// Asks the chosen area's portal for its state: the server list ("ServerList", "default_server")
    /// when bServerList, and whether the area is under maintenance ("Maintain", with
    /// "MaintainContent", "MaintainTime", "MaintainURL" and "UpdateURL"). When bMaintain and the
    /// area is under maintenance, its message is shown instead of going on; else onFinished gets
    /// the reply.
    /// </summary>
    public void RequestPortal(bool bServerList, bool bMaintain, bool bShowConnect, Action<CJsonValue> onFinished, string connectText)
    {
        Dictionary<string, string> post = new Dictionary<string, string>
        {
            { "serverlist", bServerList ? "1" : "0" },
            { "platform", Platform() },
            { "version", ServerInterface.Version() },
            { "language", Localization.language },
        };
        CUIWebService.RequestWithConnectUI("serverlist", MiniJSON.Json.Serialize(post), bShowConnect, connectText, true, (result) =>
        {
            AreaInfo area = SelectAreaInfo;
            CJsonValue json = result.jsonValue;
            area.m_bMaintain = json.Get<bool>("Maintain", false);
            area.m_bMaintainContent = json.Get<string>("MaintainContent", string.Empty);
            area.m_bMaintainTime = json.Get<string>("MaintainTime", string.Empty);
            area.m_bMaintainURL = json.Get<string>("MaintainURL", string.Empty);
            area.m_UpdataURL = json.Get<string>("UpdateURL", string.Empty);
            if (bMaintain && area.m_bMaintain)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, area.m_bMaintainTime, area.m_bMaintainContent, null);
                return;
            }
            if (onFinished != null)
            {
                onFinished(json);
            }
        }, null, WebService.CWebService.Option.Portal);
    }

    /// <summary>
    /// Logs in to the portal as loginKind (a LoginKind) with the name and password, and the extra
    /// fields. A guest with no name logs in by this device's id. The reply says whether the
    /// account is bound ("HasAccountBind", "AllAccountBind"); a new account comes back as
    /// "newaccount" and "newpass". A refusal's error code goes to onError.
    /// </summary>
    public void LoginToPortal(int loginKind, string username, string password, Dictionary<string, string> extra, Action<WebService.CWebServiceResult> onSuccess, Action<int> onError)
    {
        if (loginKind == (int)LoginKind.Guest && string.IsNullOrEmpty(username))
        {
            username = GetMachineID();
        }
        Dictionary<string, string> post = new Dictionary<string, string>
        {
            { "type", loginKind.ToString() },
            { "username", username },
            { "password", password },
        };
        if (extra != null)
        {
            foreach (KeyValuePair<string, string> pair in extra)
            {
                post[pair.Key] = pair.Value;
            }
        }
        CUIWebService.RequestWithConnectUI("login", MiniJSON.Json.Serialize(post), true, Localization.Get("LS2003"), true, (result) =>
        {
            HasAccountBind = result.jsonValue.Get<bool>("HasAccountBind", false);
            AllAccountBind = result.jsonValue.Get<bool>("AllAccountBind", false);
            if (onSuccess != null)
            {
                onSuccess(result);
            }
        }, onError, WebService.CWebService.Option.Portal);
    }

    /// <summary>
    /// Asks the portal into the game server serverID; onSuccess gets the login code ("code") that
    /// the game server's login takes.
    /// </summary>
    public void SelectServer(string serverID, Action<string> onSuccess, Action<int> onError)
    {
        Dictionary<string, string> post = new Dictionary<string, string>
        {
            { "server_id", serverID },
        };
        CUIWebService.RequestWithConnectUI("selectserver", MiniJSON.Json.Serialize(post), true, true, (result) =>
        {
            GameServerID = serverID;
            if (onSuccess != null)
            {
                onSuccess(result.jsonValue.Get<string>("code", string.Empty));
            }
        }, onError, WebService.CWebService.Option.Portal);
    }

    /// <summary>
    /// Logs in to the chosen game server with the portal's login code; MainPlayer reads the
    /// player's data from the reply, then onFinished runs.
    /// </summary>
    public void LoginToGameServer(Action onFinished)
    {
        Dictionary<string, string> post = new Dictionary<string, string>
        {
            { "code", LoginCode },
            { "server_id", GameServerID },
        };
        CUIWebService.RequestWithConnectUI("login/login", MiniJSON.Json.Serialize(post), true, true, (result) =>
        {
            Singleton<MainPlayer>.Instance.ParseLoginData(result.jsonValue.GetMap());
            // The player is known: read back the player's own options (the auto-battle ones).
            Singleton<Option>.Instance.LoadAccountSetting();
            // The features this server turns on (IsVersionEnable), the relics, the chess board, the mail box,
            // the quests and the heroes' fetters are known before the lobby opens, and the tutorial types the player has
            // finished, kept here and on the server; then the gift packs on sale (GiftsManager), the
            // level gifts' progress (PlayerLevelGift), which the gift windows and the IAP tabs count, and
            // the running activities (ActivityList), among them the activity shops and the charge activities, and the
            // static activities' progress (StaticActivityQuest), which the top-up window's quest refresh reads, and
            // the activity quests (ActivityQuestRecord), whose table part reads that progress, and the growing stamps.
            CommonData.Instance.GetVersionList(() => Singleton<MainPlayer>.Instance.relicRecord.LoadRelic(() =>
                Singleton<MainPlayer>.Instance.ChessBoardList.LoadChessBoard(() =>
                Singleton<MainPlayer>.Instance.LoadMailBox(() =>
                Singleton<MainPlayer>.Instance.questrecord.LoadQuestList(() =>
                Singleton<MainPlayer>.Instance.fetterManager.Load(() =>
                {
                    Singleton<NewGuide>.Instance.LoadRecord();
                    Singleton<NewGuide>.Instance.LoadCheckPoint(() => Singleton<MainPlayer>.Instance.giftManager.LoadGift(
                        () => Singleton<MainPlayer>.Instance.PlayerLevelGiftData.GetGiftQuest(
                        () => ActivityManager.LoadActivity(() => Singleton<MainPlayer>.Instance.staticactivituquest.LoadStaticActivityQuest(
                        () => Singleton<MainPlayer>.Instance.activityQuestRecord.loadActivityQuest(
                        () => Singleton<MainPlayer>.Instance.growingStampRecord.load(onFinished)))))));
                }))))));
        }, (errorID) =>
        {
            DisplayLoginFail(errorID);
        });
    }

    /// <summary>
    /// Shows why the portal refused the login: the text "LS" + the error id, or LS138 for id 0.
    /// </summary>
    public void DisplayLoginFail(int errorID)
    {
        string errorString = errorID != 0 ? "LS" + errorID : "LS138";
        Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get(errorString), new EventDelegate(() =>
        {
            Logout();
        }));
    }

    /// <summary>
    /// Goes back to the login scene.
    /// </summary>
    public void Logout()
    {
        Singleton<BattleInfo>.Instance.ToLoginScene(null, null);
    }

    /// <summary>
    /// Starts the tutorial battle that BattleInfo has been entered for.
    /// </summary>
    public void ToTutorial()
    {
        // No team window comes before the tutorial fight: its team is the level's (Level's Team),
        // as for a resumed battle.
        BattleInfo battle = Singleton<BattleInfo>.Instance;
        battle.teamGroupID = CommonData.Instance.mLevelTable.GetValue<int>(battle.levelID, "Team", 0);
        battle.ToFightingScene(true);
    }

    /// <summary>
    /// onResult is told whether the Facebook SDK has a signed-in user with a token for the
    /// portal login (PortalLoginByFacebook).
    /// </summary>
    public void FBLoginForGameLogin(Action<bool> onResult)
    {
        onResult(!string.IsNullOrEmpty(FB.UserId) && !string.IsNullOrEmpty(FB.AccessToken));
    }

    public void FBLoginForShare(Action<bool> onResult)
    {
        FBLoginForGameLogin(onResult);
    }

    /// <summary>
    /// Posts the picture to the signed-in user's photos; onResult is told whether it was posted.
    /// </summary>
    public void ShareFBPhoto(byte[] textureFile, Action<bool> onResult = null)
    {
        WWWForm form = new WWWForm();
        form.AddBinaryData("image", textureFile);
        FB.API("me/photos", Facebook.HttpMethod.POST, result =>
        {
            if (onResult != null)
            {
                onResult(string.IsNullOrEmpty(result.Error));
            }
        }, form);
    }

    /// <summary>
    /// The text id of the share button: share once signed in to Facebook, else sign in first.
    /// </summary>
    public string GetShareButtonID()
    {
        return FacebookManager.IsLoggedIn ? "FBShare" : "FBShareLogin";
    }

    /// <summary>
    /// Plays a story movie with its subtitles over every camera (depth); onFailed runs when it
    /// cannot play.
    /// </summary>
    public void PlayMovieWithSubtitle(string fileName, Action onFinished, Action onFailed, float depth, bool bLoop, float fStartTime, float fVolume, string subtitleName)
    {
        // The subtitles are the Subtitle table's rows for subtitleName, one text a line; a skip
        // of the movie counts as its failing to play.
        List<string> lines = new List<string>();
        foreach (Dictionary<string, string> row in CommonData.Instance.GetVideoSubtitle(subtitleName))
        {
            lines.Add(Localization.Get(row["ContentID"]));
        }
        Singleton<MovieManager>.Instance.PlayMovie(fileName, onFinished, onFailed, string.Join("\n", lines.ToArray()), depth, bLoop);
    }
}
