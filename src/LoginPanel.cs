using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoginPanel : MonoBehaviour {
    private Dictionary<string, string> AreaDict = new Dictionary<string, string>();
    string ServerID { get; set; }
    int Type { get; set; }
    string Username { get; set; }
    string Password { get; set; }

    public GameObject logo_eng;
    public GameObject logo_cht;
    private bool bSubUIShowed;
    public GameObject SubUI;
    public UIButton SelectButton;
    public UILabel ServerName;
    public UILabel Status;
    public UIButton EnterGame;
    public UIButton ISGameLogin;
    public UILabel AccountID;
    public GameObject enterGameObj;
    public UIButton virtual_Btn;
    
    public UIButton languageBtn;

    public GameObject GoogleLogin;
    public UIButton btn_googlelogin;
    public UISprite sp_googlelogin;
    public UILabel lb_googlelogin;
    public UIButton btn_fastlogin;
    public UILabel lb_fastlogin;

    private bool mWaitingForAuth = false;

    public GameObject LicenseObj;
    public UIButton LicenseButton;
    public UIButton PrivateButton;
    public UIButton AgreeButton;
    public GameObject AgreeSpriteObj;
    public UILabel AgreeLabel;
    public UIGrid BLGird;

    public UIButton QABtn;
    public UILabel version;

    private string tempuser = string.Empty;
    private string temppass = string.Empty;

    LoginKind logintype = LoginKind.Undefined;

    int trytime = 5;

    float btnReactionSec = 0.25f;

    bool m_NoServerFighting = false;

    private bool isCommonDataDone;
    private bool isLocalzicationDone;
    private List<string> failLoadingTable;
    private System.DateTime btnClickTime;
    private Dictionary<string, int> startupFlags;
    private System.Action onStartupFinish;
    private List<string> expiredAssets;
    private List<string> errorList;
    private ABAssetModel assetModel;

    int SavedLoginType
    {
        get
        {
            return PlayerPrefs.GetInt("ID_Select_LoginType", -1);
        }
        set
        {
            PlayerPrefs.SetInt("ID_Select_LoginType", value);
            PlayerPrefs.Save();
        }
    }
    string SavedUsername
    {
        get
        {
            return PlayerPrefs.GetString("ID_Select_Username", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("ID_Select_Username", value);
            PlayerPrefs.Save();
        }
    }
    string SavedPassword
    {
        get
        {
            return PlayerPrefs.GetString("ID_Select_Password", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("ID_Select_Password", value);
            PlayerPrefs.Save();
        }
    }
    string platform
    {
        get { return Localization.Get("LS2020"); }
    }

    List<string> LocalizationStartupTable
    {
        get
        {
            return new List<string>
            {
                "Table/Localization/LocalString"
            };
        }
    }
    List<string> CommonDataStartupTable
    {
        get
        {
            var collection = CommonData.Instance.StartupTabels.ConvertAll(x =>
            {
                return CommonData.GetCompleteTablePath("Table", x.m_sPath);
            });
            return collection;
        }
    }
    List<string> StartupTables
    {
        get
        {
            var list = new List<string>();
            list.AddRange(LocalizationStartupTable);
            list.AddRange(CommonDataStartupTable);
            return list;
        }
    }

    void Start()
    {
        _Init(() =>
            {
                _InitLogin();
                _InitEnter();
            });
    }

    void SetPortalURL(string url)
    {
        WebService.CWebService.m_sPortalURL = Singleton<Main>.Instance.SelectAreaInfo.m_url;
    }

    IEnumerator WaitFrame(System.Action callback)
    {
        yield return new WaitForEndOfFrame();
        if (callback != null)
        {
            callback();
        }
    }

    void _GetLanguageSetting(System.Action onFinished, System.Action onError)
    {
        CUIWebService.RequestTextUnicode(WebService.CWebService.m_sAreaURL + "LanguageSetting.txt", true, (text) =>
        {
            int tableStart = text.IndexOf("Table");
            if (tableStart != -1)
            {
                text = text.Substring(tableStart, text.Length - tableStart);
            }
            GUtTableKey2<string, string> table = new GUtTableKey2<string, string>(string.Empty);
            table.ParseText(text);

            Singleton<Main>.Instance.AutoSwitchLanguageFrom(table);
            Singleton<Main>.Instance.DetectLanguageRecord = true;
            if (onFinished != null)
            {
                onFinished();
            }
        }, (error) =>
        {
            Singleton<CUIManager>.Instance.CloseConnect("LoginPanel._GetLanguageSetting");

            if (onError != null)
            {
                onError();
            }
        }, Localization.Get("LS2002"));
    }

    void _GetAreaList(System.Action onFinished)
    {
        CUIWebService.RequestTextUnicode(WebService.CWebService.m_sAreaURL + "AreaVersionServer.txt", true, (text) =>
        {
            int tableStart = text.IndexOf("Table");
            if (tableStart != -1)
            {
                text = text.Substring(tableStart, text.Length - tableStart);
            }
            GUtTableKey1List<string> table = new GUtTableKey1List<string>(string.Empty);
            table.ParseText(text);

            // Zone List => By Version, Platform, Locale
            string area = "default";
            if (table.HasKey(ServerInterface.Version() + Singleton<Main>.Instance.Platform() + Localization.language))
            {
                area = ServerInterface.Version() + Singleton<Main>.Instance.Platform() + Localization.language;
            }
            else if (table.HasKey(ServerInterface.Version() + Singleton<Main>.Instance.Platform()))
            {
                area = ServerInterface.Version() + Singleton<Main>.Instance.Platform();
            }
            else if (table.HasKey(ServerInterface.Version()))
            {
                area = ServerInterface.Version();
            }

            var count = table.GetIDCount(area);
            for (int index = 0; index < count; index++)
            {
                var areaInfo = new AreaInfo();
                areaInfo.m_Key = table.GetValue<string>(area, index, "Server");
                areaInfo.m_Name = table.GetValue<string>(area, index, "Name");
                areaInfo.m_url = table.GetValue<string>(area, index, "url");
                if (!Singleton<Main>.Instance.AreaList.ContainsKey(areaInfo.m_Key))
                {
                    Singleton<Main>.Instance.AreaList.Add(areaInfo.m_Key, areaInfo);
                }
            }
            if (onFinished != null)
            {
                onFinished();
            }
        }, (error) =>
        {
            Singleton<CUIManager>.Instance.CloseConnect("LoginPanel._GetAreaList");
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("LS12"), new EventDelegate(() =>
            {
                Singleton<Main>.Instance.Logout();
            }));
        }, Localization.Get("LS2001"));
    }
    void _GetAreaInfo(System.Action onFinished)
    {
        _GetAreaList(() =>
            {
                bool valid = true;
                string select = Singleton<Main>.Instance.SelectArea;
                if (!string.IsNullOrEmpty(select))
                {
                    if (!Singleton<Main>.Instance.AreaList.ContainsKey(select))
                    {
                        valid = false;
                    }
                }
                else
                {
                    valid = false;
                }

                if (valid)
                {
                    SetPortalURL(Singleton<Main>.Instance.SelectAreaInfo.m_url);
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                }
                else
                {
                    CUIWebService.RequestTextUnicode(WebService.CWebService.m_sAreaURL + "AreaTimeSetting.txt", true, (t) =>
                    {
                        int tableStart = t.IndexOf("Table");
                        if (tableStart != -1)
                        {
                            t = t.Substring(tableStart, t.Length - tableStart);
                        }
                        string locale = ServerInterface.GetLocale().ToLower();
                        int timezone = Singleton<Main>.Instance.GetTimeZone();

                        string area = string.Empty;
                        GUtTableKey2<string, int> table = new GUtTableKey2<string, int>(string.Empty);
                        table.ParseText(t);
                        if (table.HasKey(locale, timezone))
                        {
                            area = table.GetValue<string>(locale, timezone, "Area");
                        }
                        else
                        {
                            area = table.GetValue<string>("default", timezone, "Area");
                        }
                        if (Singleton<Main>.Instance.AreaList.ContainsKey(area))
                        {
                            select = area;
                        }
                        else
                        {
                            foreach (var pair in Singleton<Main>.Instance.AreaList)
                            {
                                select = pair.Value.m_Key;
                                break;
                            }
                        }
                        Singleton<Main>.Instance.SelectArea = select;

                        SetPortalURL(Singleton<Main>.Instance.SelectAreaInfo.m_url);
                        if (onFinished != null)
                        {
                            onFinished();
                        }
                    }, (error) =>
                    {
                        Singleton<CUIManager>.Instance.CloseConnect("LoginPanel._GetAreaInfo");
                        Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("LS12"), new EventDelegate(() =>
                        {
                            Singleton<Main>.Instance.Logout();
                        }));
                    }, Localization.Get("LS2001"));
                }
            });
    }

    protected void _Init(System.Action onFinished)
    {
        CUIWebService.InitSendList();

        // Initialize the UI
        // Langauge Logo
        if (!Singleton<Main>.Instance.DetectLanguageRecord)
        {
            logo_eng.SetActive(false);
            logo_cht.SetActive(false);
        }
        else
        {
            SetupLanguageLogo();
        }

        Dictionary<string, object> livedata = new Dictionary<string, object>();
        GALVOTIXPlugin.Instance.AfTrackEvent("af_LoginInit", MiniJSON.Json.Serialize(livedata));

        version.text = string.Format(Localization.Get("LS25"), ServerInterface.Version());
        //Start the Audio..
        Singleton<GameSoundManager>.Instance.PlayMusicBGM("bgm_login", true, AudioItem.LoopMode.LoopSubitem);
        // Start the Movie...
        StartCoroutine(WaitFrame(() =>
        {
            if (Singleton<Main>.Instance.IsHDResolution)
            {
                Singleton<MovieManager>.Instance.PlayMovie("Comp_1.mp4", null, null, null, -1, true);
            }

            Dictionary<string, string> movieProperty = new Dictionary<string, string>();
            movieProperty.Add("Movie", "Comp_1.mp4");
            GALVOTIXPlugin.Instance.AfTrackEvent("af_MoviePlaying", MiniJSON.Json.Serialize(movieProperty));
            GALVOTIXPlugin.Instance.sendGATrackEvent("NewGuideLogin","2.MovieStart",null,0,false,false,0,null);
        }));
        
        SetLicenseState(false);

        virtual_Btn.gameObject.SetActiveSafe(false);

        SetupLanguageBtnState(false);
        SetupQABtnState(false);

        SetLicenseState(false);
        var option = Singleton<Option>.Instance;
        _GetAreaInfo(() =>
             {
                GameObjectExtensions.SetActiveSafe(SubUI, false);
                _RequestServerList(() =>
                        {
                            Singleton<Main>.Instance.WaitForCache(() =>
                                                                    {
                                                                    GetStartupData(() =>
                                                                                    {
                                                                                        SetupLanguageLogo();
                                                                                        SetupLanguageAvailable();
                                                                                        SetupLanguageBtnState(true);
                                                                                        SetupLanguageBtn();
                                                                                        if (onFinished != null)
                                                                                        {
                                                                                            onFinished();
                                                                                        }
                                                                                    });
                                                                    });
                        },  Localization.Get("LS2002"));
            });
    }

    protected void _RequestServerList(System.Action onFinished = null, string connectText = null)
    {
        if (Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].ServerList.Count == 0)
        {
            Singleton<Main>.Instance.RequestPortal(true, false, true, (json) =>
                {
                    _ParseJson(json);
                    ServerID = Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].m_DefaultServer;
                    _SetServer(Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].GetDefaultServerInfo());
                    if (onFinished != null)
                    {
                        onFinished();
                    }
                }, connectText);
        }
        else
        {
            ServerID = Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].m_DefaultServer;
            _SetServer(Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].GetDefaultServerInfo());
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
    void _SetServer(ServerInfo info)
    {
        ServerName.text = info.m_sName;
        Status.text = info.m_sStatus;
        WebService.CWebService.m_sBaseURL = info.m_sUrl;
    }
    void _ParseJson(CJsonValue json)
    {
        Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].ServerList.Clear();
        string areaDefault = string.Empty;

        List<object> collection = json.Get<List<object>>("ServerList");
        foreach (object _temp in collection)
        {
            ServerInfo server = new ServerInfo((_temp as Dictionary<string, object>));
            if (areaDefault == string.Empty)
            {
                areaDefault = server.m_sID.ToString();
            }
            Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].ServerList.Add(server.m_sID.ToString(), server);
        }

        string defaultServer = json.Get<string>("default_server", areaDefault);
        if (PlayerPrefs.HasKey("ID_Select_Server"))
        {
            string savedLogin = PlayerPrefs.GetString("ID_Select_Server");
            defaultServer = Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].ServerList.ContainsKey(savedLogin) ? savedLogin : defaultServer;
        }
        Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].m_DefaultServer = defaultServer;
        ServerID = defaultServer;

        _SetServer(Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].GetDefaultServerInfo());
    }
    protected void _InitLogin(CJsonValue jsonValue = null)
    {
        Type = 1;
        if (PlayerPrefs.HasKey("ID_Select_LoginType"))
        {
            Type = PlayerPrefs.GetInt("ID_Select_LoginType", 1);
        }

        Username = Password = string.Empty;
        if (PlayerPrefs.HasKey("ID_Select_Username"))
        {
            Username = PlayerPrefs.GetString("ID_Select_Username");
        }
        if (PlayerPrefs.HasKey("ID_Select_Password"))
        {
            Password = PlayerPrefs.GetString("ID_Select_Password");
        }

        SelectButton.onClick.Add(new EventDelegate(() =>
        {
            DisplayServerList();
        }));
        // The account login: EnterGame logs in with the account and password typed in LoginScreen.
        ISGameLogin.onClick.Add(new EventDelegate(() =>
        {
            DisplayLoginUI((user, pw) =>
            {
                tempuser = user;
                temppass = pw;
                logintype = LoginKind.Account;
            });
        }));

        btn_fastlogin.gameObject.SetActiveSafe(false);
        _PermissionCheck();
    }
    protected void _InitEnter()
    {
        SetLicenseState(true);

        AgreeSpriteObj.SetActiveSafe(true);

        if (LicenseButton != null)
        {
            LicenseButton.onClick.Add(new EventDelegate(() =>
            {
                string url = "https://portal.publisher.example/privacy/license/sdk.html?locale=en";

                string language = Localization.language;
                if (language == "zh-TW" || language == "zh-CN")
                {
                    url = "https://portal.publisher.example/privacy/license/sdk.html";
                }

                if (Application.platform == RuntimePlatform.Android)
                {
                    WebViewObject.OpenWebView(new Rect(0f, 0f, Screen.width, Screen.height), url);
                }
                else
                {
                    Application.OpenURL(url);
                }

            }));
        }

        if (PrivateButton != null)
        {
            PrivateButton.onClick.Add(new EventDelegate(() =>
            {
                string url = "https://portal.publisher.example/privacy/index/sdk.html?locale=en";

                string language = Localization.language;
                if (language == "zh-TW" || language == "zh-CN")
                {
                    url = "https://portal.publisher.example/privacy/index/sdk.html";
                }

                if (Application.platform == RuntimePlatform.Android)
                {
                    WebViewObject.OpenWebView(new Rect(0f, 0f, Screen.width, Screen.height), url);
                }
                else
                {
                    Application.OpenURL(url);
                }
            }));
        }

        bool isAgree = PlayerPrefs.GetInt("LicenseAgree", 0) == 1;

        if (AgreeSpriteObj != null)
        {
            AgreeSpriteObj.SetActiveSafe(isAgree);

        }

        if (AgreeButton != null)
        {
            AgreeButton.onClick.Add(new EventDelegate(() =>
            {
                bool newState = !AgreeSpriteObj.activeSelf;
                AgreeSpriteObj.SetActiveSafe(newState);
                PlayerPrefs.SetInt("LicenseAgree", newState ? 1 : 0);
                PlayerPrefs.Save();
            }));
        }

        EnterGame.onClick.Add(new EventDelegate(() =>
        {
            if (LicenseObj.activeSelf && !AgreeSpriteObj.activeSelf)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("LS29"));
                return;
            }

            SetLicenseState(false);

           System.Action Enter = () =>
                                                   {
                                                        if (IsLoadAsset())
                                                        {
                                                            AssetBundleProcess();
                                                        }
                                                   };
           if (Singleton<Main>.Instance.SelectAreaInfo.m_bMaintain)
            {
                Singleton<Main>.Instance.RequestPortal(false, true, true, (json) =>
                {
                    Enter();
                }, Localization.Get("LS2004"));
            }
            else
            {
                Enter();
            }            
        }));

        SetupLanguageLogo();
        SetupLanguageBtnState(true);
        SetupLanguageBtn();
        languageBtn.onClick.Clear();
        languageBtn.onClick.Add(new EventDelegate(OnLanguageButton));

        SetupQABtnState(true);
        SetupQABtn();
        QABtn.onClick.Clear();
        QABtn.onClick.Add(new EventDelegate(OnQABtn));

        SetLicenseState(true);

        Singleton<PushNotification>.Instance.RemoveBadgeNumber();
        Singleton<PushNotification>.Instance.CancelAllPushNotification();
        Singleton<PushNotification>.Instance.Init();

        Singleton<Main>.Instance.SwitchLanguage(Localization.language);
        OnVirtualButton();
    }

    protected bool IsLoadAsset()
    {
        if ((System.DateTime.Now - this.btnClickTime).TotalSeconds < btnReactionSec)
        {
            return false;
        }
        this.btnClickTime = System.DateTime.Now;
        return true;
    }
    protected virtual void OnVirtualButton()
    {
        if(m_NoServerFighting)
            return;
        sp_googlelogin.gameObject.SetActiveSafe(false);
        logintype = (LoginKind)SavedLoginType;
        if (logintype != LoginKind.Undefined)
        {

            if (logintype == LoginKind.Google || logintype == LoginKind.Google_Server)
            {


                StartGoogleLogin();

            }
            else
            {
                tempuser = SavedUsername;
                temppass = SavedPassword;

                SetSubUI(true);
            }
        }
        else
        {
            Singleton<MovieManager>.Instance.PauseAction(() =>
            {
                if (lb_googlelogin != null)
                {
                    lb_googlelogin.text = Localization.Get("LS131");
                }

                if (lb_fastlogin != null)
                {
                    lb_fastlogin.text = Localization.Get("LS130");
                }
            });

            
            if (GoogleLogin != null)
            {
                virtual_Btn.gameObject.SetActiveSafe(false);
                GoogleLogin.SetActiveSafe(true);
            }
        }
        
    }
    private void StartGoogleLogin()
    {
        Debug.Log("Google Play Start Login");
        Singleton<MovieManager>.Instance.Stop();

        if (!GooglePlayGames.PlayGamesPlatform.Instance.localUser.authenticated)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(SignInCallback);
            
        }
        else
        {
            int loginFail = PlayerPrefs.GetInt("IsLoginFail", 0);
            PlayerPrefs.SetInt("IsLoginFail", 0);
            Debug.Log("IsLoginFail = " + loginFail);

            if (loginFail > 0)
            {
                Debug.Log("Google Play Relogin");
                GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
                GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(SignInCallback);
            }
            else
            {


                Debug.Log("Google Play Already Login");
                Singleton<CUIManager>.Instance.UIConnect("Google_Token", 0, Localization.Get("LS2003"));
                tempuser = GooglePlayGames.PlayGamesPlatform.Instance.localUser.id + "@googlelogin";
                GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode(ContinueLogin);
                
            }
        }
        
    }

    public void SignInCallback(bool success)
    {
        if (success)
        {
            Debug.Log("(Lollygagger) Signed in!id : " + GooglePlayGames.PlayGamesPlatform.Instance.localUser.id + "name = " + GooglePlayGames.PlayGamesPlatform.Instance.localUser.userName);
            tempuser = UnityEngine.Social.localUser.id + "@googlelogin";
            Singleton<CUIManager>.Instance.UIConnect("Google_Token", 0, Localization.Get("LS2003"));
            GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode(ContinueLogin);
            
        } else {
            Debug.Log("(Lollygagger) Sign-in failed...");
            string msgID = "LS138";
            if (!CDaemon<PermissionCheckMediator>.Instance.m_isApkIntall)
            {
                msgID = "LS2023";
            }
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get(msgID),new EventDelegate(() => {
                PlayerPrefs.SetInt("IsLoginFail", 1);
                StartGoogleLogin();
            })  );
        }
    }

    public void ContinueLogin(GooglePlayGames.BasicApi.CommonStatusCodes code, string token)
    {
        Debug.Log("Google Server Code = " + code);

        string _temptoken = PlayerPrefs.GetString("Googletoken", string.Empty);

        if (_temptoken == token)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode(ContinueLogin);
        }
        else
        {
            PlayerPrefs.SetString("Googletoken", token);
        }
            Singleton<CUIManager>.Instance.CloseConnect("Google_Token");
            Singleton<MovieManager>.Instance.Play();
            temppass = token;
            SetSubUI(true);
    }

    private void OnLanguageButton()
    {
        Singleton<MovieManager>.Instance.Stop();
        UILanguageSelector languageSelector = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UILanguageSelector", true, true, true).GetComponent<UILanguageSelector>();
        languageSelector.onClose.Add(() =>
        {
            SetupLanguageLogo();
            SetupLanguageBtn();
            SetupQABtn();
            version.text = string.Format(Localization.Get("LS25"), ServerInterface.Version());
            Singleton<MovieManager>.Instance.Play();
        });
    }

    private void OnQABtn()
    {
        Debug.Log("OnQABtn");
        GALVOTIXPlugin.Instance.SaveLoginPlatform("nologin");

        GALVOTIXPlugin.Instance.SaveLoginUid("nologin");
        GALVOTIXPlugin.Instance.SaveLocalize(Localization.language);
        GALVOTIXPlugin.Instance.SaveGameVersion(ServerInterface.Version());
        GALVOTIXPlugin.Instance.SaveClientId("YOUR_CLIENT_ID");
        GALVOTIXPlugin.Instance.SaveGameUid("nonlogin");
        GALVOTIXPlugin.Instance.SaveNickname("nonlogin");
        GALVOTIXPlugin.Instance.SaveServerId("nonlogin");
        GALVOTIXPlugin.Instance.SaveServerName("nonlogin");
        GALVOTIXPlugin.Instance.SaveAreaId("nonlogin");
        GALVOTIXPlugin.Instance.SaveAreaName("nonlogin");

        GALVOTIXPlugin.Instance.ShowServiceReport("http://support.publisher.example/faq.html", string.Empty);
    }

    protected virtual void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    void LoginProcess()
    {
        if(m_NoServerFighting)
        {
            Application.LoadLevel("FightingScene");
            return;
        }
        string username = SavedUsername;
        string password = SavedPassword;
        if (username == string.Empty)
        {
            username = Singleton<Main>.Instance.GetMachineID();
            password = string.Empty;
        }
        tempuser = username;
        temppass = password;

        SetupLanguageBtnState(true);

        SetSubUI(true);

        StartCoroutine(WaitFrame(() =>
        {
            Singleton<MovieManager>.Instance.Play();
        }));
    }
    protected void AssetBundleProcess()
    {
        Singleton<Main>.Instance.LoadAssetBundle(() => 
        {
            CheckExpiredAsset();
        }, null);
    }
    void TableLoadingProcess()
    {
        // Load Tables
        Singleton<MovieManager>.Instance.PauseAction(() =>
        {
            enterGameObj.SetActiveSafe(false);
            SetupLanguageBtnState(false);
            SetupQABtnState(false);
            SetLicenseState(false);
            var obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITableLoading", false, true, true);
            if (obj == null)
            {
                return;
            }
            var win = obj.GetComponent<UITableLoading>();
            win.onClose.Insert(0, () =>
            {
                OnAssetFinished();
            });
        });

    }

    protected virtual void OnAssetFinished()
    {
        Debug.Log("OnAssetFinish");
        if (logintype == LoginKind.Account)
        {
            PortalLoginByAccount();
        }
        else
        {
            trytime--;
            if (logintype == LoginKind.Google || logintype == LoginKind.Google_Server)
            {
                PortalLoginByGoogle();
            }
            else if (logintype == LoginKind.Facebook)
            {
                PortalLoginByFacebook(FB.UserId, FB.AccessToken);
            }
            else
            {
                PortalLoginByGuest();
            }            
        }
    }

    void OnGameCenterLoginFail(int errorID)
    {
        string errorString = "LS138";
        if (errorID != 0)
        {
            errorString = ("LS" + errorID);
        }
        GameObject obj = Singleton<CUIManager>.Instance.ShowMessageNoTitle(string.Empty, Localization.Get(errorString), new EventDelegate(() =>
        {
            Application.Quit();
        }));
    }
    //error happen case. back to login ui.
    void OnGameCenterFail(int errorID)
    {
        string errorString = "LS1003";
        if (errorID != 0)
        {
            errorString = ("LS" + errorID);
        }
        if(errorID == 1004)
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, Localization.Get("LS129"), Localization.Get(errorString), new EventDelegate(() =>
            {
                logintype = LoginKind.Account;
                SetSubUI(true);
            }));
        }
        else
        {
            Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("LS10"), Localization.Get("LS22"), Localization.Get("LS129"), Localization.Get(errorString), new EventDelegate(() =>
            {
                Application.Quit();
            })
            , new EventDelegate(() =>
                {
                    logintype = LoginKind.Account;
                    SetSubUI(true);
                })
            , null);
        }
    }
    void PortalLoginByGoogle()
    {
        Debug.Log("PortalLoginByGoogle");
        if (logintype == LoginKind.Google)
        {
            logintype = LoginKind.Google_Server;
        }
        // Portal Login
        SavedLoginType = (int)logintype;
        Singleton<Main>.Instance.LoginToPortal((int)logintype, tempuser, temppass, null, (result) =>
            {
                Dictionary<string, object> json = result.jsonValue.GetMap();
                string newaccount = System.Convert.ToString(json["newaccount"]);
                string newpass = System.Convert.ToString(json["newpass"]);

                Save_Login(newaccount, newpass, (int)LoginKind.Account);

                PlayerPrefs.SetString("ID_Select_Server", ServerID);
                PlayerPrefs.Save();
                SelectGameServer(ServerID);
            }, Singleton<Main>.Instance.DisplayLoginFail);
    }

    void PortalLoginByGuest()
    {
        // Portal Login
        Singleton<Main>.Instance.LoginToPortal((int)LoginKind.Guest, tempuser, temppass, null, (result) =>
            {
                SavedLoginType = (int)LoginKind.Guest;
                SavedUsername = tempuser;
                SavedPassword = temppass;

                PlayerPrefs.SetString("ID_Select_Server", ServerID);
                PlayerPrefs.Save();
                SelectGameServer(ServerID);
            }, (errorID)=>
            {
                Singleton<Main>.Instance.Logout();
            });
    }

    void PortalLoginByAccount(bool isnewhand = false)
    {
        if (isnewhand)
        {
            temppass = string.Empty;
            tempuser = string.Empty;
        }
        bool firstlogin = (tempuser == string.Empty && temppass == string.Empty);
        // Portal Login
        Singleton<Main>.Instance.LoginToPortal((int)LoginKind.Account, tempuser, temppass, null, (result) =>
        {
            Dictionary<string, object> json = result.jsonValue.GetMap();
            if (json.ContainsKey("newaccount"))
            {
                string newaccount = System.Convert.ToString(json["newaccount"]);
                string newpass = System.Convert.ToString(json["newpass"]);

                Save_Login(newaccount, newpass, (int)LoginKind.Account);
            }
            if (!Singleton<Main>.Instance.HasAccountBind && !firstlogin)
            {
                Singleton<CUIManager>.Instance.ShowMessageNoTitle(string.Empty, Localization.Get("UI30030"), new EventDelegate(() =>
                {
                    PlayerPrefs.SetString("ID_Select_Server", ServerID);
                    PlayerPrefs.Save();
                    SelectGameServer(ServerID);
                }));
            }
            else
            {
                PlayerPrefs.SetString("ID_Select_Server", ServerID);
                PlayerPrefs.Save();
                SelectGameServer(ServerID);
            }
        }, (errorID) =>
            {
                Singleton<Main>.Instance.Logout();
            });
    }

    void StartFacebookLogin()
    {
        Singleton<Main>.Instance.FBLoginForGameLogin((login_state) =>
        {
            if (!login_state)
            {
                _OnFBLoginFail();
            }
            else
            {
                logintype = LoginKind.Facebook;
                SetSubUI(true);
            }
        });
    }
    void _OnFBLoginFail()
    {
        Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("LS10"), Localization.Get("LS22"), Localization.Get("LS129"), Localization.Get("LS1006"), new EventDelegate(() =>
        {
            StartFacebookLogin();
        })
            , new EventDelegate(() =>
            {
                logintype = LoginKind.Account;
                SetSubUI(true);
            })
            , null);
    }
    void PortalLoginByFacebook(string userId, string accessToken)
    {
        if (!string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(accessToken))
        {
            // Portal Login
            Singleton<Main>.Instance.LoginToPortal((int)LoginKind.Facebook, userId, accessToken, null, (result) =>
                {
                    Dictionary<string, object> json = result.jsonValue.GetMap();
                    string newaccount = System.Convert.ToString(json["newaccount"]);
                    string newpass = System.Convert.ToString(json["newpass"]);

                    Save_Login(newaccount, newpass, (int)LoginKind.Account);

                    PlayerPrefs.SetString("ID_Select_Server", ServerID);
                    PlayerPrefs.Save();
                    SelectGameServer(ServerID);
                }, (errorID) =>
                {
                    string errorString = "LS138";
                    if (errorID != 0)
                    {
                        errorString = ("LS" + errorID);
                    }
                    GameObject obj = Singleton<CUIManager>.Instance.ShowMessageNoTitle(string.Empty, Localization.Get(errorString), new EventDelegate(() =>
                    {
                        Application.Quit();
                    }));
                });
        }
        else
        {
            _OnFBLoginFail();
        }
    }

    void NoLoginTutorial()
    {
        Singleton<BattleInfo>.Instance.isLeaveToLogin = true;
        Singleton<BattleInfo>.Instance.DropInfo.Add("money", CommonData.Instance.mLevelDrop.GetValue<int>(100001, "Money", 100));
        Singleton<BattleInfo>.Instance.Enter(100001, 100001, null);
        Singleton<Main>.Instance.ToTutorial();
    }

    void SelectGameServer(string serverID)
    {
        Singleton<Main>.Instance.SelectServer(serverID, (code) =>
        {
            Singleton<Main>.Instance.LoginCode = code;

            if (Singleton<Main>.Instance.m_bNewGuideLogin && !PlayerPrefs.HasKey("NewGuideFightingEnd"))
            {
                if (PlayerPrefs.HasKey("GoToTutorial"))
                {
                    Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("LS21"), Localization.Get("LS22"), string.Empty, Localization.Get("LS20"), new EventDelegate(() =>
                    {
                        TELRIRELTutorialState.DeleteSave();
                        PlayerPrefs.Save();
                        NoLoginTutorial();
                    }), new EventDelegate(() =>
                    {
                        PlayerPrefs.DeleteKey("GoToTutorial");
                        PlayerPrefs.SetInt("NewGuideFightingEnd", 1);
                        PlayerPrefs.Save();
                        Singleton<Main>.Instance.LoginToGameServer(() =>
                        {
                            LoginFinished();
                        });
                    }), null);
                }
                else
                {
                    NoLoginTutorial();
                }
            }
            else
            {
                Singleton<Main>.Instance.LoginToGameServer(() =>
                {
                    LoginFinished();
                });
            }
        }, (errorID) =>
        {
            Singleton<Main>.Instance.Logout();
        });
    }
    void LoginFinished()
    {
        Debug.Log(Singleton<MainPlayer>.Instance.AccountID);
        Debug.Log(Singleton<MainPlayer>.Instance.Username);
        Debug.Log(Singleton<Main>.Instance.GameServerID);
        Debug.Log(Singleton<Main>.Instance.SelectArea);

        GALVOTIXPlugin.Instance.SaveGameVersion(ServerInterface.Version());
        GALVOTIXPlugin.Instance.SaveClientId("YOUR_CLIENT_ID");
        GALVOTIXPlugin.Instance.SaveGameUid(Singleton<MainPlayer>.Instance.AccountID.ToString());
        GALVOTIXPlugin.Instance.SaveNickname(Singleton<MainPlayer>.Instance.Username);
        GALVOTIXPlugin.Instance.SaveServerId(Singleton<Main>.Instance.GameServerID.ToString());
        GALVOTIXPlugin.Instance.SaveServerName(Singleton<Main>.Instance.GameServerID.ToString());
        GALVOTIXPlugin.Instance.SaveAreaId(Singleton<Main>.Instance.SelectArea);
        GALVOTIXPlugin.Instance.SaveAreaName(Singleton<Main>.Instance.SelectArea);

        if (Singleton<MainPlayer>.Instance.IsNewGuide == 1 && !PlayerPrefs.HasKey("NewGuideFightingEnd"))
        {
            if (CommonData.Instance.IsVersionEnable(VersionControl.SkipTutorial))
            {
                Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, Localization.Get("UI3007"), new EventDelegate(() =>
                {
                    Singleton<MainPlayer>.Instance.IsNewGuide = 0;

                    Dictionary<string, string> data = new Dictionary<string, string>();
                    data.Add("newGuide", Singleton<MainPlayer>.Instance.IsNewGuide.ToString());
                    CUIWebService.RequestWithConnectUI("player/newguidetype",
                    MiniJSON.Json.Serialize(data),
                    true, true,
                    (result) =>
                    {
                        NextPage();
                    });
                }), new EventDelegate(() =>
                {
                    Singleton<BattleInfo>.Instance.EnterInstance(100001, () =>
                    {
                        Singleton<Main>.Instance.ToTutorial();
                    }, true);
                }), null);
            }
            else
            {
                Singleton<BattleInfo>.Instance.EnterInstance(100001, () =>
                {
                    Singleton<Main>.Instance.ToTutorial();
                }, true);
            }
        }
        else
        {
            Singleton<MainPlayer>.Instance.IsHeroHint();
            Singleton<MainPlayer>.Instance.IsQuestHint();
            Singleton<BattleInfo>.Instance.CheckReStart(() =>
            {
                NextPage();
            });
        }
    }

    void CheckExpiredAsset()
    {
        Singleton<Main>.Instance.WaitForCache(() =>
        {
            if (ABAssetModel.GetExpiredAssets().Count > 0)
            {
                SetupAssetLoadingUI();
            }
            else
            {
                TableLoadingProcess();
            }
        });
    }

    void SetupAssetLoadingUI()
    {
        Singleton<MovieManager>.Instance.PauseAction(() =>
        {
            enterGameObj.SetActiveSafe(false);
            SetupLanguageBtnState(false);
            SetupQABtnState(false);
            SetLicenseState(false);

            var obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIAssetLoading", false, true, true);
            if (obj == null)
            {
                return;
            }
            UIAssetLoading win = obj.GetComponent<UIAssetLoading>();
            win.onClose.Insert(0, () =>
            {
                TableLoadingProcess();
            });
        });
    }

    void NextPage()
    {
        Singleton<GameSoundManager>.Instance.ReleaseAllAudio();
        Application.LoadLevel("LobbyScene3D");
    }
    void DisplayServerList()
    {
        Singleton<MovieManager>.Instance.Stop();

        var obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UISelectServer", true, true, true);
        var window = obj.GetComponent<UISelectServer>();
        window.Init(ServerID, _RequestServerList, (key) =>
            {
                ServerID = key;
                ServerInfo info = Singleton<Main>.Instance.AreaList[Singleton<Main>.Instance.SelectArea].ServerList[key];
                _SetServer(info);
            });
        window.onClose.Add(Singleton<MovieManager>.Instance.Play);
    }
    void DisplayLoginUI(System.Action<string, string> onFinished)
    {
        Singleton<MovieManager>.Instance.Stop();
        enterGameObj.SetActiveSafe(false);
        SetupLanguageBtnState(false);
        SetupQABtnState(false);
        SetLicenseState(false);

        var obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/LoginScreen", true, true, true);
        if (obj != null)
        {
            LoginScreen loginScreen = obj.GetComponent<LoginScreen>();
            loginScreen.Init(Username, Password, true, onFinished);
            // Confirmed or cancelled, the closed window gives the login panel back its buttons and the licence part.
            loginScreen.onClose.Add(() =>
            {
                enterGameObj.SetActiveSafe(true);
                SetupLanguageBtnState(true);
                SetupQABtnState(true);
                SetLicenseState(true);
            });
        }
    }
    void DisplayLoginStart()
    {
        SetSubUI(false);

        virtual_Btn.gameObject.SetActiveSafe(true);
        SetupLanguageBtnState(true);
        SetupQABtnState(true);
        SetLicenseState(true);
    }

    void SetupLanguageBtnState(bool enable)
    {
        Singleton<MovieManager>.Instance.StopAction(() =>
        {
            if (Singleton<Main>.Instance.LanguageList.Count <= 1)
            {
                languageBtn.gameObject.SetActiveSafe(false);
            }
            else
            {
                languageBtn.gameObject.SetActiveSafe(enable);
            }

            BLGird.enabled = true;
            BLGird.Reposition();            
            Singleton<Main>.Instance.SwitchLanguage(Localization.language);
        });
    }

    void SetupLanguageBtn()
    {
        Singleton<MovieManager>.Instance.StopAction(() =>
        {
            string language;
            string languageTranslation;
            CommonData.Instance.GetLanguageProfile(Localization.language, out language, out languageTranslation);

            UILabel label = languageBtn.gameObject.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = string.Format(Localization.Get("LS126"), language);
            }
            Singleton<Main>.Instance.SwitchLanguage(Localization.language);
        });
    }

    void SetupQABtnState(bool enable)
    {
        Singleton<MovieManager>.Instance.StopAction(() =>
        {
            QABtn.gameObject.SetActiveSafe(enable);
            BLGird.enabled = true;
            BLGird.Reposition();
            Singleton<Main>.Instance.SwitchLanguage(Localization.language);
        });
    }

    void SetupQABtn()
    {
        Singleton<MovieManager>.Instance.StopAction(() =>
        {
            UILabel label = QABtn.gameObject.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = string.Format(Localization.Get("LS132"));
            }

            if (lb_googlelogin != null)
            {
                lb_googlelogin.text = Localization.Get("LS131");
            }

            if (lb_fastlogin != null)
            {
                lb_fastlogin.text = Localization.Get("LS130");
            }
        });
    }

    void SetLicenseState(bool enabled)
    {
        Singleton<MovieManager>.Instance.StopAction(() =>
        {
            LicenseObj.SetActiveSafe(enabled);
            Singleton<Main>.Instance.SwitchLanguage(Localization.language);
        });
    }

    void SetSubUI(bool enabled)
    {
        if (bSubUIShowed)
            return;

        bSubUIShowed = true;
        Singleton<MovieManager>.Instance.StopAction(() =>
        {
            SubUI.SetActiveSafe(enabled);
            Singleton<Main>.Instance.SwitchLanguage(Localization.language);
        });
    }

    void IS_Login()
    {
    }

    public void ProcessAfterLogin(string code)
    {
    }

    public void Save_Login(string _tempuser, string _temppass, int logintype = 1)
    {
        SavedLoginType = logintype;
        if (SavedUsername != _tempuser)
        {
            SavedUsername = _tempuser;
            SavedPassword = _temppass;
        }
    }
    
    void OpenISNews()
    {
        SetupLanguageBtnState(true);
        SetupQABtnState(true);
        SetLicenseState(true);

        SetSubUI(false);

        Singleton<MovieManager>.Instance.Play();
    }
    void _PermissionCheck()
    {
        Singleton<MovieManager>.Instance.Stop();
        CDaemon<PermissionCheckMediator>.Instance.Initialize();

        CDaemon<PermissionCheckMediator>.Instance.Checkcallback = (_needcheck) => { _PermissionCheckCallBack(_needcheck); };

        CDaemon<PermissionCheckMediator>.Instance.callback = Google_Login;
        CDaemon<PermissionCheckMediator>.Instance.permissioncheck(true);
    }

    void _GoogleGameapkCheck()
    {
        Singleton<MovieManager>.Instance.Stop();
        CDaemon<PermissionCheckMediator>.Instance.checkapk(null, "com.google.android.play.games");
    }

    void _PermissionCheckCallBack(bool _needcheck)
    {
        if (_needcheck)
        {
            
            GameObject _dialog = Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("LS1000"), new EventDelegate(() =>
                        {
                            
                            CDaemon<PermissionCheckMediator>.Instance.getpermission();

                        }));
            WindowDialog dalog = _dialog.GetComponent<WindowDialog>();
            float _tempfloat = dalog.Title.transform.localPosition.y;
            if (Localization.language == "en-US")
            {
                _tempfloat = 100;
            }
            dalog.Text.transform.localPosition = new Vector3(dalog.Text.transform.localPosition.x, _tempfloat, dalog.Text.transform.localPosition.z);
        }
        else
        {

            Google_Login();
        }

    }

    void Google_Login()
    {
        Debug.Log("Google_Login");

        if (!CDaemon<PermissionCheckMediator>.Instance.m_isApkIntall)
        {
            Debug.Log("_GoogleGameapkCheck");
            _GoogleGameapkCheck();
        }
        Singleton<MovieManager>.Instance.Play();
        Debug.Log("Google Initialize");


        GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
        GooglePlayGames.PlayGamesPlatform.Activate();
#if GOOGLELOGIN_ENABLED
        Debug.Log("GOOGLELOGIN_ENABLED");
        if (btn_googlelogin != null)
        {
            btn_googlelogin.onClick.Add(new EventDelegate(() =>
            {
                Singleton<MovieManager>.Instance.Stop();
                if (GoogleLogin != null)
                {
                     GoogleLogin.SetActiveSafe(false);
                }

                System.Action _temp = new System.Action(() => {


                    logintype = LoginKind.Google_Server;
                    StartGoogleLogin(); });
                
                askingloginWithFB(_temp);
                Singleton<MovieManager>.Instance.Play();
            }));
        }
        else {

            Debug.Log("no btn_googlelogin");
        }

        if (btn_fastlogin != null)
        {
            btn_fastlogin.onClick.Add(new EventDelegate(() =>
                {
                    logintype = LoginKind.Guest;
                    LoginProcess();
                    if (GoogleLogin != null)
                    {
                        GoogleLogin.SetActiveSafe(false);
                    }
                }));
        }
#endif

    }

    public void askinglogin(System.Action _callback)
    {
        Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("LS10"),Localization.Get("LS11"),string.Empty, Localization.Get("LS1004").Replace("%platform",platform), new EventDelegate(() =>
        {
            _callback();
        }), new EventDelegate(() =>
        {
                WindowDialog.DialogSetting Setting = new WindowDialog.DialogSetting();
                Setting.ContentFontSize = 22;

                Singleton<CUIManager>.Instance.ShowDialogNoTitle(Localization.Get("LS2010").Replace("%platform", platform),
                Localization.Get("LS2011"),
                Localization.Get("LS2009").Replace("%platform", platform),

                new EventDelegate(() =>
                {
                    _callback();
                })
                , new EventDelegate(() =>
                    {
                        logintype = LoginKind.Account;
                        SetSubUI(true);
                    })
                , Setting);
        })
           , null);   
    }

    public void askingloginWithFB(System.Action _callback)
    {
        Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("LS10"), Localization.Get("LS11"), string.Empty, Localization.Get("LS2024").Replace("%platform", platform), new EventDelegate(() =>
        {
            askingBindType(_callback, StartFacebookLogin);
        }), new EventDelegate(() =>
        {
            WindowDialog.DialogSetting Setting = new WindowDialog.DialogSetting();
            Setting.ContentFontSize = 22;

            Singleton<CUIManager>.Instance.ShowDialogNoTitle(Localization.Get("LS2027"),
            Localization.Get("LS2011"),
            Localization.Get("LS2028"),

            new EventDelegate(() =>
            {
                askingBindType(_callback, StartFacebookLogin);
            })
            , new EventDelegate(() =>
            {
                logintype = LoginKind.Account;
                SetSubUI(true);
            })
            , Setting);
        })
           , null);
    }


    public void askingBindType(System.Action _platformBind,System.Action _FBBind)
    {
        Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("LS2010").Replace("%platform", platform), Localization.Get("LS2026"), string.Empty, Localization.Get("LS2025").Replace("%platform", platform), new EventDelegate(() =>
        {
            _platformBind();
        }), new EventDelegate(() =>
        {
            _FBBind();
        })
           , null);       
    }

    void GetStartupData(System.Action onFinish)
    {
        onStartupFinish = onFinish;
        startupFlags = new Dictionary<string, int>();

        if (Singleton<Main>.Instance.DetectLanguageRecord)
        {
            startupFlags.Add("_GetLanguageSetting", -1);
            _GetLanguageSetting(() =>
                {
                    OnStartupDownloadFinish("_GetLanguageSetting", true);
                }, () =>
                {
                    OnStartupDownloadFinish("_GetLanguageSetting", false);
                });
        }
        startupFlags.Add("GetStartupAssetbundles", -1);
        GetStartupAssetbundles(() =>
            {
                OnStartupDownloadFinish("GetStartupAssetbundles", true);
            }, () =>
            {
                OnStartupDownloadFinish("GetStartupAssetbundles", false);
            });
    }

    void GetStartupAssetbundles(System.Action onFinish = null, System.Action onError = null)
    {
        onFinish = onFinish != null ? onFinish : () => { };
        onError = onError != null ? onError : () => { };

        Singleton<Main>.Instance.LoadAssetBundle(() =>
        {
            errorList = new List<string>();
            var listener = new ABAssetModel.Listener();
            listener.onLoadError = (index, error) =>
            {
                errorList.Add(expiredAssets[index]);
            };
            listener.onLoadComplete = (index) =>
            {
                Debug.Log(string.Join(", ", errorList.ToArray()));
                if (errorList.Count > 0)
                {
                    onError();
                }
                else
                {
                    onFinish();
                }
            };

            expiredAssets = new List<string>(StartupTables);
            assetModel = new ABAssetModel();
            assetModel.InceptTask(expiredAssets, listener);
        }, onError);
    }

    void OnStartupDownloadFinish(string fnName, bool result)
    {
        if (startupFlags.ContainsKey(fnName))
        {
            startupFlags[fnName] = result ? 1 : 0;
        }

        if (startupFlags.ContainsValue(-1))
        {
            return;
        }

        if (startupFlags.ContainsValue(0))
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("LS12"), new EventDelegate(() =>
            {
                Singleton<Main>.Instance.Logout();
            }));
            return;
        }

        ParseCommonDataTable();
        ParseLocalizationTable();

        assetModel.ReleaseAssetMap(true);
        assetModel = null;
		
        if (onStartupFinish != null)
        {
            onStartupFinish();
        }
    }

    void ParseCommonDataTable()
    {
        foreach (var table in CommonData.Instance.StartupTabels)
        {
            string path = CommonData.GetCompleteTablePath("Table", table.m_sPath);

            var asset = assetModel.GetAsset(path) as TextAsset;
            if (asset == null)
            {
                Debug.Log("Failed to load table " + table.m_sPath);
            }
            else
            {
                table.SetTextAsset(asset);
            }
        }
    }
    void ParseLocalizationTable()
    {
        foreach (var table in LocalizationStartupTable)
        {
            var asset = assetModel.GetAsset(table) as TextAsset;
            if (asset == null)
            {
                Debug.Log("Failed to load table " + table);
            }
            else
            {
                LocalizationEx.SetResourceTable(table, asset.text);
            }
        }
    }

    void SetupLanguageAvailable()
    {
        List<string> languages = new List<string>();
        foreach (string key in CommonData.Instance.mLanguageProfile.GetIDList())
        {
            if (CommonData.Instance.mLanguageProfile.HasKey(key)
            && CommonData.Instance.mLanguageProfile.GetValue<int>(key, "Available", 0) == 1)
            {
                languages.Add(key);
            }
        }
        Singleton<Main>.Instance.LanguageList = new List<string>(languages);
    }

    void SetupLanguageLogo()
    {
        logo_cht.SetActive(false);
        logo_eng.SetActive(false);
        var logo = (Localization.language == "zh-TW" || Localization.language == "zh-CN") ? logo_cht : logo_eng;
        logo.SetActive(true);
    }


    
}
