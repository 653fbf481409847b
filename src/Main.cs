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
        m_bInitialized = true;
    }

    public string Platform()
    {
        return BuildPlatform.ToString();
    }

    /// <summary>
    /// The device's unique id (SystemInfo.deviceUniqueIdentifier, which the engine stand-in lacks
    /// yet).
    /// </summary>
    public string GetMachineID()
    {
        throw new NotImplementedException();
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
    /// The server's offset from UTC in hours.
    /// </summary>
    public int ServerUTCHour()
    {
        throw new NotImplementedException();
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
        throw new NotImplementedException();
    }

    public List<int> GetActiveHeroList()
    {
        throw new NotImplementedException();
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
    /// Builds the game's data from the parsed tables.
    /// </summary>
    public void ParseTableDatas()
    {
        throw new NotImplementedException();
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

    public void RequestPortal(bool bServerList, bool bMaintain, bool bShowConnect, Action<CJsonValue> onFinished, string connectText)
    {
        throw new NotImplementedException();
    }

    public void LoginToPortal(int loginKind, string username, string password, Dictionary<string, string> extra, Action<WebService.CWebServiceResult> onSuccess, Action<int> onError)
    {
        throw new NotImplementedException();
    }

    public void SelectServer(string serverID, Action<string> onSuccess, Action<int> onError)
    {
        throw new NotImplementedException();
    }

    public void LoginToGameServer(Action onFinished)
    {
        throw new NotImplementedException();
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
        Singleton<BattleInfo>.Instance.ToFightingScene(true);
    }

    public void FBLoginForGameLogin(Action<bool> onResult)
    {
        throw new NotImplementedException();
    }

    public void FBLoginForShare(Action<bool> onResult)
    {
        throw new NotImplementedException();
    }

    public void ShareFBPhoto(byte[] textureFile, Action<bool> onResult = null)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// The text id of the share button.
    /// </summary>
    public string GetShareButtonID()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Plays a story movie with its subtitles over every camera (depth); onFailed runs when it
    /// cannot play.
    /// </summary>
    public void PlayMovieWithSubtitle(string fileName, Action onFinished, Action onFailed, float depth, bool bLoop, float fStartTime, float fVolume, string subtitleName)
    {
        throw new NotImplementedException();
    }
}
