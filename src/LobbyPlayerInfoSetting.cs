/*
 * Builds the player profile window. It shows name, level, experience, hero level cap, account ID
 * and guild data read from the MainPlayer singleton, and wires buttons for renaming, changing the
 * icon, joining or leaving a guild, options, the bulletin, account binding and a support report.
 * Initialize registers every handler and ends with RefreshPlayerInfo, which repaints the labels.
 * The icon picker, rename and guild-exit flows call RefreshPlayerInfo again when they finish.
 * Renaming runs in two steps: the input dialog's OK callback validates the text, then OnInputOK
 * asks for confirmation and checks gems before calling MainPlayer.Rename.
 */
using UnityEngine;


using System;



public class LobbyPlayerInfoSetting : CUIWindow
{
    static EventDelegate.Callback cbl = null, cbm = null;

    public UIButton CloseBtn, ChangeIconBtn, ChangeNameBtn, OptionBtn, InviteCodeBtn, LeaveGuideBtn;

    public UIButton PostBtn;
    public UILabel PlayerName, PlayerLevel, PlayerEXP, HeroMAXLevel, AccountID, GuildName, GuildID, GuildBtnLabel;
    public UISprite GuildBtnSprite;

    /// <summary>
    /// Invoked from OnDestroy with no null check, so whoever opens this window must assign it.
    /// </summary>
    public Action RefreshPlayer;

    string Iconresoursepath = "Texture/Icon/";
    public UITexture Icon;

    /// <summary>
    /// Button sprite while the player has no guild, when the guild button opens the guild window;
    /// lvBtn is used while in a guild, when the button leaves it.
    /// </summary>
    string opBtn = "ID_button_p01";
    string lvBtn = "ID_button_p02";

    public UIButton BindBtn;
    public UIButton ServiceBtn;

    GameObject inputdialog;

    public override void Initialize()
    {
        CloseBtn.onClick.Add(new EventDelegate(OnClose));
        ChangeIconBtn.onClick.Add(new EventDelegate(ShowChangeIconWindow));


        // A guildid of 0 means no guild. The label and all three button sprites switch together so
        // the hover and press states match the normal look.
        if ( Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid == 0 )
        {
            GuildBtnLabel.text = Localization.Get("UI20615");
            GuildBtnSprite.spriteName = opBtn;
            LeaveGuideBtn.hoverSprite = opBtn;
            LeaveGuideBtn.normalSprite = opBtn;
            LeaveGuideBtn.pressedSprite = opBtn;
        }
        else
        {
            GuildBtnLabel.text = Localization.Get("UI30009");
            GuildBtnSprite.spriteName = lvBtn;
            LeaveGuideBtn.hoverSprite = lvBtn;
            LeaveGuideBtn.normalSprite = lvBtn;
            LeaveGuideBtn.pressedSprite = lvBtn;
        }


        // Cleared before adding so only this handler remains, even if the prefab or an earlier
        // Initialize registered one.
        ChangeNameBtn.onClick.Clear();
        ChangeNameBtn.onClick.Add(new EventDelegate(()=> {
            // The OK callback validates first. A name over 16 characters or a banned name shows an
            // alert without closing the dialog; otherwise the dialog closes and OnInputOK takes
            // over.
            inputdialog = Singleton<CUIManager>.Instance.ShowInputDialog(string.Empty, string.Empty, Localization.Get("UI30012"), Singleton<MainPlayer>.Instance.Username, new EventDelegate(()=> {
                InputDialog settings = inputdialog.GetComponent<InputDialog>();
                if (settings.InputText.value.Length > 16)
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI30017")); 
                }
                else if (CommonData.Instance.checkBanTextName(settings.InputText.value))
                {
                    Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI30020"));
                }
                else
                {
                    settings.OnClose();
                    OnInputOK();
                }
            }));
            InputDialog dialog = inputdialog.GetComponent<InputDialog>();
            dialog.OKBtn.onClick.RemoveAt(0);
            // The field accepts up to 18 characters while the callback rejects more than 16, so a
            // 17 or 18 character name reaches the length alert.
            dialog.InputText.characterLimit = 18;
        }));

        LeaveGuideBtn.onClick.Clear();
        LeaveGuideBtn.onClick.Add(new EventDelegate(()=> { LeaveGuild();}));

        OptionBtn.onClick.Clear();
        OptionBtn.onClick.Add(new EventDelegate(showOption));

        // The bulletin button is only shown when its version flag is enabled. With zero posts the
        // click shows an alert instead of opening the post window.
        PostBtn.gameObject.SetActiveSafe(CommonData.Instance.IsVersionEnable(VersionControl.Bulletin));
        PostBtn.onClick.Clear();
        PostBtn.onClick.Add(new EventDelegate(() => {

            if (Singleton<MainPlayer>.Instance.GamePostCount() > 0)
            {
                GameObject win = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIGamePost", true, true, false, false);

                if (win != null)
                {
                    UIGamePost btl = win.GetComponent<UIGamePost>();
                    btl.SettingUI(null, false);
                }
            }
            else
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1015"));
            }


        }));


        // The label may be absent, so each use below except one checks it first.
        UILabel _BindLabel = BindBtn.gameObject.GetComponentInChildren<UILabel>();
        if (_BindLabel)
        {
            _BindLabel.text = Localization.Get("UI30019");
        }

        // Hidden when the binding feature flag is off or binding was cancelled.
        BindBtn.gameObject.SetActiveSafe(CommonData.Instance.IsVersionEnable(VersionControl.BindAccount) && !Singleton<Main>.Instance.CancelBind);
        BindBtn.onClick.Clear();

        // When every account is bound, the button keeps no click handler and a suffix is appended
        // to its label.
        if (Singleton<Main>.Instance.AllAccountBind)
        {
            BindBtn.onClick.Clear();
            if (_BindLabel)
            {
                _BindLabel.text += Localization.Get("UI30023");
            }
        }
        else
        {
            _BindLabel.text = Localization.Get("UI30019");
            // AllAccountBind is checked again at click time because binding can complete while
            // this window stays open. The binding window reports back through bindback.
            BindBtn.onClick.Add(new EventDelegate(() =>
            {
                if (!Singleton<Main>.Instance.AllAccountBind)
                {
                    GameObject bound = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIOption_Binding", true, true, false, false);

                    UIOption_Binding binding = bound.GetComponent<UIOption_Binding>();

                    binding.callback = bindback;
                }
                else
                {
                    Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI40006"), Localization.Get("UI30019"), Localization.Get("UI30026"), null);
                }
            }));
        }

        ServiceBtn.gameObject.SetActiveSafe(CommonData.Instance.IsVersionEnable(VersionControl.Service));
        ServiceBtn.onClick.Clear();
        ServiceBtn.onClick.Add(new EventDelegate(()=> {

            // Pushes locale, game version, login and server details into the support plugin before
            // the report page is opened.
            GALVOTIXPlugin.Instance.SaveLocalize(Localization.language);
            GALVOTIXPlugin.Instance.SaveGameVersion(ServerInterface.Version());
            GALVOTIXPlugin.Instance.SaveClientId("YOUR_CLIENT_ID");


            // Login kind and username come from PlayerPrefs. An unbound account is reported as
            // Guest, and Google_Server is reported as Google.
            LoginKind _kind = (LoginKind)PlayerPrefs.GetInt("ID_Select_LoginType");
            string _name = PlayerPrefs.GetString("ID_Select_Username");

            if(!Singleton<Main>.Instance.AllAccountBind)
            {
                _kind = LoginKind.Guest;
            }
            else if(_kind == LoginKind.Google_Server)
            {
                _kind = LoginKind.Google;
            }

            GALVOTIXPlugin.Instance.SaveLoginPlatform(_kind.ToString());
            GALVOTIXPlugin.Instance.SaveLoginUid(_name);
            GALVOTIXPlugin.Instance.SaveGameUid(Singleton<MainPlayer>.Instance.AccountID.ToString());
            GALVOTIXPlugin.Instance.SaveNickname(Singleton<MainPlayer>.Instance.Username);
            GALVOTIXPlugin.Instance.SaveServerId(Singleton<Main>.Instance.GameServerID.ToString());
            GALVOTIXPlugin.Instance.SaveServerName(Singleton<Main>.Instance.GameServerID.ToString());
            GALVOTIXPlugin.Instance.SaveAreaId(Singleton<Main>.Instance.SelectArea);
            GALVOTIXPlugin.Instance.SaveAreaName(Singleton<Main>.Instance.SelectArea);
            GALVOTIXPlugin.Instance.ShowServiceReport("http://support.example/faq.html", string.Empty);
        }));


        RefreshPlayerInfo();
    }

    /// <summary>
    /// Callback from the binding window. The _success flag is not read; the result comes from
    /// AllAccountBind, so a bound account gets the suffixed label and an unbound one hides the
    /// button.
    /// </summary>
    public void bindback(bool _success)
    {
        if (Singleton<Main>.Instance.AllAccountBind)
        {
            UILabel _BindLabel = BindBtn.gameObject.GetComponentInChildren<UILabel>();
            if (_BindLabel)
            {
                _BindLabel.text = Localization.Get("UI30019")+ Localization.Get("UI30023");
            }
        }
        else
        {
           BindBtn.gameObject.SetActiveSafe(false);
        }

    }

    public override string GetPath() { return "UILocal/Prefabs/PlayerInfoSetting"; }

    /// <summary>
    /// Back or undo closes the window and reports the event as handled.
    /// </summary>
    public override bool OnUndo()
    {
        OnClose();
        return true;
    }

    /// <summary>
    /// Lets the opener update its own view after this window goes away.
    /// </summary>
    public void OnDestroy()
    {
        RefreshPlayer();
        base.OnDestroy();
    }

    /// <summary>
    /// Hands RefreshPlayerInfo to the icon picker so a chosen icon repaints this window right away.
    /// </summary>
    void ShowChangeIconWindow()
    {
        GameObject win = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/SelectIcon", true, false, false, false);

        if (win != null)
        {
            LobbySelectIcon ctrl = win.GetComponent<LobbySelectIcon>();

            ctrl.Refresh = RefreshPlayerInfo;
        }
    }


    /// <summary>
    /// One button serves both join and leave. Below the unlock level it alerts; with no guild it
    /// opens the guild window; inside a guild it asks for confirmation, then sends the exit
    /// request.
    /// </summary>
    void LeaveGuild()
    {
        if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Guild"))
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Singleton<CUIManager>.Instance.GetSystemLockMessage("Guild"));
            return;
        }

        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid == 0)
        {
            Singleton<CUIManager>.Instance.ShowGuildWindow(null);
        }
        else
        {
            string conText = Localization.Get("UI30014");

            // A positive t means weekguild is still later than server time. Together with a
            // guildcount of 1, this picks the alternate confirmation text.
            TimeSpan t = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.weekguild - Singleton<Main>.Instance.ServerTime;
            if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildcount == 1 && t.TotalSeconds > 0)
            {
                conText = Localization.Get("UI30028");
            }

            Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, conText, new EventDelegate(() =>
            {
                // The request sends an empty JSON body. Only a State of "OK" clears local guild
                // data and flips the button back to the join sprites; any other reply changes
                // nothing.
                CUIWebService.RequestWithConnectUI("guild/exitguild", "{}", true, true, (WebService.CWebServiceResult result) =>
                {
                    var rmap = result.jsonValue.GetMap();
                    if (Convert.ToString(rmap["State"]) == "OK")
                    {
                        Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                        GuildBtnLabel.text = Localization.Get("UI20615");
                        GuildBtnSprite.spriteName = opBtn;
                        LeaveGuideBtn.hoverSprite = opBtn;
                        LeaveGuideBtn.normalSprite = opBtn;
                        LeaveGuideBtn.pressedSprite = opBtn;
                        RefreshPlayerInfo();
                    }
                });
            }), null, null);
        }
    }

    /// <summary>
    /// Runs only after validation. An empty name or an unchanged name does nothing and shows no
    /// dialog.
    /// </summary>
    void OnInputOK()
    {
        InputDialog settings = inputdialog.GetComponent<InputDialog>();

        string InputText = settings.InputText.value;
        string ConText = string.Empty;
        string cost = CommonData.Instance.GetSetting("ReNameCost");
        bool free = false;
        var oldname = Singleton<MainPlayer>.Instance.Username;
        if (InputText != string.Empty && InputText != oldname)
        {
            // A ReNameCount above zero makes this rename paid, and the ReNameCost setting replaces
            // %cost in the text. Otherwise the rename is free.
            if (Singleton<MainPlayer>.Instance.ReNameCount > 0)
            {
                ConText = Localization.Get("UI30015").Replace("%cost", cost);
            }
            else
            {
                free = true;
                ConText = Localization.Get("UI30016");
            }

            Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, ConText, new EventDelegate(() =>
            {
                // Gems are checked only on confirmation. For example, a cost of 100 with 80 gems
                // opens the no-gem dialog. Rename calls RefreshPlayerInfo when done.
                if(free || (Singleton<MainPlayer>.Instance.Gem >= int.Parse(cost)))
                {
                    Singleton<MainPlayer>.Instance.Rename(InputText, RefreshPlayerInfo);
                }
                else
                {
                    Singleton<CUIManager>.Instance.ShowNoGemDialog((System.Action)null);
                }  
    
            }), null, null);
        }
    }

    /// <summary>
    /// Reads every value fresh from MainPlayer, so it can be called again after any change.
    /// </summary>
    void RefreshPlayerInfo()
    {
        PlayerName.text = Singleton<MainPlayer>.Instance.Username;
        PlayerLevel.text = Singleton<MainPlayer>.Instance.Level.ToString();
        // The hero level cap is looked up in the user level table by the player's current level.
        HeroMAXLevel.text = CommonData.Instance.mUserLevelTable.GetValue<string>(Singleton<MainPlayer>.Instance.Level, "HeroMaxLevel", null);
        
        // Shown as current over maximum, for example 350/1000.
        PlayerEXP.text = Singleton<MainPlayer>.Instance.EXP.ToString("D") + '/' + Singleton<MainPlayer>.Instance.MaxEXP.ToString();
        AccountID.text = Singleton<MainPlayer>.Instance.AccountID.ToString();

        // Loads the texture from Resources at Texture/Icon/ plus the player's icon name. A missing
        // asset yields null and leaves the texture empty.
        Icon.mainTexture = Resources.Load(Iconresoursepath + Singleton<MainPlayer>.Instance.GetIcon()) as Texture;

        GuildName.text = Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildname;
        GuildID.text = Convert.ToString(Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid);
    }

    /// <summary>
    /// Opens the options window; nothing is passed to it.
    /// </summary>
    void showOption()
    {
        GameObject win = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIOption", true, false, false, false);
        if (win != null)
        {
            UIOption script = win.GetComponent<UIOption>();

        }
    }
}
