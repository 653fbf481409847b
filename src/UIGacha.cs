/*
 * Runs a card-draw screen that offers coin, gem and VIP draws. setUI hands server settings to
 * resetUI and starts a half-second Timergo loop, which keeps the free-draw labels and the
 * _normalfree/_gemfree flags current. Each purchase method checks bag space and funds, blocks
 * input with card_Black and posts to a gacha endpoint. On success it stores the reply in _dict,
 * applies the cost, sets _usetype/_usenum and calls playaction, which builds one card per drawn
 * entry and starts the summon animation. After a delay, setEndButton reveals the cards one by one,
 * with each tween or hero dialog chaining to the next through _cardnum; a skip button instead
 * routes through Update into PlayBreakAction. The end and again buttons clear the cards in
 * endbuttonOnclick, which repeats the last purchase when again was pressed.
 */
using UnityEngine;
using GLib;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;

/// <summary>
/// Window for the draw screen, built on CUIWindow, which supplies Depth, TweenOpen, OnClose and the
/// overridden lifecycle hooks. Nearly all public object and widget fields are only read here, so
/// they must already be set on the prefab.
/// </summary>
public class UIGacha : CUIWindow
{
    /// <summary>
    /// Repositioned at the end of resetUI, after the VIP panel has been shown or hidden.
    /// </summary>
    public UIGrid _grid;
    /// <summary>
    /// The coin, gem and VIP texture triples are loaded in Initialize; SetNewUI copies them into
    /// the shared pop-up textures, using each L texture for both the L and R slots.
    /// </summary>
    public UITexture _coin_TextureL;
    public UITexture _coin_TextureR;
    public UITexture _coin_TextureS;
    public UITexture _gem_TextureL;
    public UITexture _gem_TextureR;
    public UITexture _gem_TextureS;
    public UITexture _vip_TextureL;
    public UITexture _vip_TextureR;
    public UITexture _vip_TextureS;
    /// <summary>
    /// Initialize wires the three check-down buttons to SetNewUI with types 1, 2 and 3
    /// respectively.
    /// </summary>
    public UIButton normal_CheckDown_Btn;
    public UIPanel uiUp;
    public UILabel normalone_Money1;
    /// <summary>
    /// Red-dot hints; Timergo clears both, then RefreshTimer sets them again when a free draw is
    /// available.
    /// </summary>
    public CUIHint normal_Check_Red;
    public CUIHint gem_Check_Red;
    public UIButton gem_CheckDown_Btn;
    public UILabel gemone_Money1;
    public UIButton vip_CheckDown_Btn;
    public UIButton end_Btn;
    public UIButton again_Btn;
    public UIButton _break_Btn;
    public UILabel vipuse_Money;
    public UILabel vipuse_Time;
    public UILabel vipuse_Tip;
    public UILabel normal_Timer1;
    public UILabel gem_Timer1;
    public UILabel again_Text;
    public UILabel again_Cost;
    /// <summary>
    /// card_Set hosts the slots for 1-card and 10-card draws, and vip_card_Set hosts the six slots
    /// of a VIP draw (see LoadCardSet).
    /// </summary>
    public GameObject card_Set;
    public GameObject vip_card_Set;
    private bool openall;
    /// <summary>
    /// Set by CreateAction to the looping particle child of the spawned summon prefab; KillSfx
    /// stops every particle system under it.
    /// </summary>
    public GameObject kill_loopsfxtemp;
    /// <summary>
    /// Placed at Depth + 5 by SetPanel so it sits above the lower card panels.
    /// </summary>
    public UIPanel black_Panel;
    public UIButton _Gacha_Shop_Btn;
    /// <summary>
    /// Card prefabs chosen by item rank in setcard: 1 white, 2 green, 3 blue, 4 purple, 5 gold, and
    /// any other rank white.
    /// </summary>
    public GameObject card_White;
    public GameObject card_Blue;
    public GameObject card_Green;
    public GameObject card_Purple;
    public GameObject card_Gold;
    public GameObject vip_UI;
    public GameObject window;
    /// <summary>
    /// Input blocker: ButtonControl(false) activates it while a request or reveal is running, and
    /// ButtonControl(true) hides it again.
    /// </summary>
    public GameObject card_Black;
    /// <summary>
    /// Shown by KillSfx once the last card has landed, and hidden again in endbuttonOnclick.
    /// </summary>
    public GameObject card_end_UI;
    public GameObject againcoin_Icon;
    public GameObject againgem_Icon;
    public GameObject _get_CardBlack;
    /// <summary>
    /// Skip overlay: breaktime shows it three seconds into a draw, and KillSfx, playaction and
    /// PlayBreakAction hide it.
    /// </summary>
    public GameObject _break_Black;
    /// <summary>
    /// Extra effect shown only when a 6-card VIP draw is skipped; the end and again buttons hide
    /// it.
    /// </summary>
    public GameObject _break_SoulSfx;
    /// <summary>
    /// Parent under which CreateAction instantiates the summon animation prefab.
    /// </summary>
    public GameObject _Action_Father;
    public GameObject show_Icon;
    public GameObject Bossgo;
    public UITexture Bossicon;
    /// <summary>
    /// Reply passed to setUI; resetUI reads element 0 as the VIP banner and timing settings and
    /// element 1 as the guarantee-item settings.
    /// </summary>
    public List<object> serverdata;
    /// <summary>
    /// True after a draw paid with an item; setEndButton then hides the again button, and
    /// endbuttonOnclick resets the flag.
    /// </summary>
    private bool useitem;
    public UILabel _EnsureTenItem;
    public UILabel _EnsureOneItem;
    private System.DateTime _clienttime;
    private System.DateTime _updatenormaltime;
    /// <summary>
    /// Start and end of the VIP banner period, built in resetUI as offsets from the server time and
    /// shown by SetVipTimeText.
    /// </summary>
    private System.DateTime _vipstarttime;
    private System.DateTime _vipendtime;
    /// <summary>
    /// Server-time deadline after which the pop-up's purchase handlers show a message and close the
    /// window instead of buying.
    /// </summary>
    private System.DateTime _settingend;
    /// <summary>
    /// Index taken from the server settings and sent as "index" with every VIP draw request; the
    /// server can answer "Index Error".
    /// </summary>
    private int _vip_index = 0;
    /// <summary>
    /// Set true by RefreshTimer when a free draw is available. The purchase methods and CheckError
    /// clear it after a free draw or a refusal.
    /// </summary>
    private bool _normalfree = false;
    private bool _gemfree = false;
    /// <summary>
    /// Set by the again button; endbuttonOnclick clears it and repeats the purchase that matches
    /// _usetype and _usenum.
    /// </summary>
    private bool _again;
    /// <summary>
    /// Set in PlayCardAction when a rank 4 or rank 5 card flips, and reset at the start of
    /// playaction.
    /// </summary>
    private bool _purplevoice;
    private bool _goldvoice;
    /// <summary>
    /// Set by RefreshVipHero; once true, both VIP purchase paths show a message and close the
    /// window instead of buying.
    /// </summary>
    private bool _reopenUI;
    /// <summary>
    /// Set by the skip button. Update then calls PlayBreakAction unless new-guide step 101 is
    /// active, and startcardaction ends early while it is set.
    /// </summary>
    private bool _breakanimation;
    /// <summary>
    /// Set at the end of resetUI so Update watches for a VIP level change; it is cleared once the
    /// VIP panel has been shown.
    /// </summary>
    private bool _openfinish;
    /// <summary>
    /// Price charged by the last coin or gem purchase. It is read again inside the response
    /// callback, so a second request started before the reply would overwrite it.
    /// </summary>
    private uint _cost;
    private int _oldhero1 = 0;
    private int _show1 = 0;
    private int _show2 = 0;
    private int _show3 = 0;
    private int _oldhero2 = 0;
    private int _oldhero3 = 0;
    /// <summary>
    /// Card index mapped to 1 for a skin-chip card and 0 for any other hero card. setcard fills it;
    /// HeroCardAction and BreakHeroCardAction remove entries as their dialogs are shown.
    /// </summary>
    private Dictionary<int, int> herolist = new Dictionary<int, int>();
    private int bighero;
    /// <summary>
    /// Currency of the last draw as set by the buy methods: 0 coin, 1 gem, 2 VIP.
    /// </summary>
    private int _usetype;
    /// <summary>
    /// Number of cards in the last draw (1, 10 or 6). It selects the card set, the layout slots and
    /// the again action.
    /// </summary>
    private int _usenum;
    /// <summary>
    /// Index into _cardlist of the card being revealed; each chained step increments it, and
    /// KillSfx also increments it after the last card.
    /// </summary>
    private int _cardnum;
    private int live2dcount;
    private int live2dtexture;
    /// <summary>
    /// Last server reply. Entries 0 to _usenum-1 are the drawn cards; getOtherItem reads the
    /// entries after them, and single draws read the final entry for the timer and free count.
    /// </summary>
    private List<object> _dict = new List<object>();
    public UILabel gemten_SureText_Again;
    public UILabel new_gem_Item_Amount;
    public UILabel new_vip_Item_Amount;
    /// <summary>
    /// VIP level captured in Initialize; Update compares it with the current level to detect an
    /// upgrade while the window is open.
    /// </summary>
    private int _openvip;
    public UIButton _show_Btn1;
    public UIButton _show_Btn2;
    public UIButton _show_Btn3;
    public UIButton _close_Btn1;
    /// <summary>
    /// Item-draw buttons of the pop-up; SetNewUI clears and rewires each one separately for the gem
    /// and VIP types.
    /// </summary>
    public UIButton _new_Gem_Btn;
    public UIButton _new_Vip_Btn;
    public GameObject new_UI;
    public GameObject new_NormalGemUI;
    public GameObject new_ThreeUI;
    public GameObject new_Vip_UI;
    public GameObject new_Normal_Sfx;
    public GameObject new_Gem_Sfx;
    public GameObject new_Vip_Sfx;
    public GameObject three_grid;
    /// <summary>
    /// Guarantee item amounts per draw from serverdata[1]; setEndButton multiplies them by 1 or 10
    /// for the guarantee label.
    /// </summary>
    int _gemActivityCount = 0;
    int _normalActivityCount = 0;

    /// <summary>
    /// Type of the open purchase pop-up (1 coin, 2 gem, 3 VIP), or 0 when it is closed; OnUndo and
    /// RefreshTimer branch on it.
    /// </summary>
    int _newUI_Type = 0;

    /// <summary>
    /// Summon prefab instance from CreateAction and its Animation; PlayBreakAction and
    /// endbuttonOnclick destroy the instance.
    /// </summary>
    private GameObject _action_temp;
    private Animation _animation_temp;

    /// <summary>
    /// One entry per card, built by setcard as [card GameObject, is-hero bool, rank int,
    /// is-skin-chip bool].
    /// </summary>
    private List<List<object>> _cardlist = new List<List<object>>();
    private List<ItemSlot> vipgiftlist = new List<ItemSlot>();

    /// <summary>
    /// Reassigned by SetNewUI each time the pop-up opens, using the guide keys for that draw type.
    /// </summary>
    public NewGuideButton _guideone_Btn;
    public NewGuideButton _guideten_Btn;

    public UITexture _new_TextureL;
    public UITexture _new_TextureR;
    public UITexture _new_TextureS;

    public UITexture _new_ThreeIcon;
    public UITexture _new_VIPIcon;

    public UIButton _newone_Btn;
    public UIButton _newten_Btn;
    public UIButton _newvipone_Btn;

    public UISprite _new_oneSp;
    public UISprite _new_manySp;
    public UISprite _new_ThreeSprite;
    public UISprite _new_VipSprite;

    public UILabel _new_oneInformation;
    public UILabel _new_tenInformation;
    public UILabel _new_time;

    public UILabel _new_onecost;
    public UILabel _new_manycost;
    public UILabel _newvip_cost;
    public UILabel _newvip_tip;

    /// <summary>
    /// Hint on the pop-up; RefreshTimer turns it on only while the open pop-up's free draw is
    /// available.
    /// </summary>
    public CUIHint new_Hint;

    /// <summary>
    /// Ends the reveal: hides the skip overlay, shows the end UI and stops the looping particles.
    /// The final _cardnum++ moves the counter past the last index, so later chain checks such as
    /// _cardnum &lt;= _usenum - 2 fail.
    /// </summary>
    private void KillSfx()
    {
        GameObjectExtensions.SetActiveSafe(_break_Black, false);
        GameObjectExtensions.SetActiveSafe(card_end_UI, true);
        List<ParticleSystem> par = new List<ParticleSystem>();
        if (kill_loopsfxtemp != null)
        {
            // Fills par in place with every ParticleSystem under the loop object, including
            // inactive children only if Unity's default for this overload includes them.
            kill_loopsfxtemp.GetComponentsInChildren<ParticleSystem>(par);
            for (int i = 0; i < par.Count; i++)
            {
                ParticleSystem pr = par[i];
                if (pr != null)
                {
                    pr.Stop();
                }
            }
        }
        _cardnum++;
    }

    /// <summary>
    /// Setting _newUI_Type back to 0 makes RefreshTimer hide the pop-up timer label and lets OnUndo
    /// close the whole window.
    /// </summary>
    private void SetNewUIClose()
    {
        GameObjectExtensions.SetActiveSafe(new_UI, false);
        _newUI_Type = 0;
    }

    /// <summary>
    /// Opens the purchase pop-up: 1 for coin, 2 for gem (with the item-draw panel), 3 for VIP. The
    /// buttons are cleared before new handlers go on, so reopening doesn't stack them.
    /// Purchase handlers refuse once server time reaches _settingend and close the window instead.
    /// </summary>
    private void SetNewUI(int _type)
    {
        GameObjectExtensions.SetActiveSafe(new_UI, true);
        _newone_Btn.onClick.Clear();
        _newten_Btn.onClick.Clear();

        // Stored before RefreshTimer runs below, so the pop-up's timer and cost labels are filled
        // for this type on the first frame.
        _newUI_Type = _type;

        // All three effect roots are switched off first so that only the one for the chosen type
        // stays on.
        GameObjectExtensions.SetActiveSafe(new_Normal_Sfx, false);
        GameObjectExtensions.SetActiveSafe(new_Gem_Sfx, false);
        GameObjectExtensions.SetActiveSafe(new_Vip_Sfx, false);

        switch (_type)
        {
            case 1:
                GameObjectExtensions.SetActiveSafe(new_Normal_Sfx, true);
                RefreshTimer();
                GameObjectExtensions.SetActiveSafe(new_NormalGemUI, true);
                GameObjectExtensions.SetActiveSafe(new_Vip_UI, false);
                GameObjectExtensions.SetActiveSafe(new_ThreeUI, false);
                // The coin layout stays centred; the gem layout below shifts it 120 units left to
                // make room for the item-draw panel new_ThreeUI.
                new_NormalGemUI.transform.localPosition = new Vector3(0f, 0f, 0f);
                _new_TextureL.mainTexture = _coin_TextureL.mainTexture;
                _new_TextureR.mainTexture = _coin_TextureL.mainTexture;
                _new_TextureS.mainTexture = _coin_TextureS.mainTexture;
                // Guide button wrappers are registered on the one and ten buttons under the coin
                // keys for this type.
                _guideone_Btn = NewGuideButton.AddNewGuideButton(_newone_Btn.gameObject, "Button", "UIGacha", "CoinOne");
                _guideten_Btn = NewGuideButton.AddNewGuideButton(_newten_Btn.gameObject, "Button", "UIGacha", "CoinTen");
                _new_oneSp.spriteName = "ID_top_p14";
                _new_manySp.spriteName = "ID_top_p14";
                // Coin draws show no per-one information line; the gem case turns it on with the
                // guarantee count.
                GameObjectExtensions.SetActiveSafe(_new_oneInformation.gameObject, false);
                _new_manycost.text = CommonData.Instance.GetColorString("gold") + CommonData.Instance.GetSetting("GachaNormalTen");
                // The deadline is checked when the button is clicked, not when the pop-up opens,
                // so a pop-up left open past _settingend still refuses.
                _newone_Btn.onClick.Add(new EventDelegate(delegate ()
                {
                    if (Singleton<Main>.Instance.ServerTime >= _settingend)
                    {
                        Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI90015"), string.Empty, Localization.Get("UI90036"), new EventDelegate(delegate ()
                        {
                            OnClose();
                        }));
                        return;
                    }
                    else
                    {
                        normal_buy_one();
                    }
                }));
                _newten_Btn.onClick.Add(new EventDelegate(delegate ()
                {
                    if (Singleton<Main>.Instance.ServerTime >= _settingend)
                    {
                        Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI90015"), string.Empty, Localization.Get("UI90036"), new EventDelegate(delegate ()
                        {
                            OnClose();
                        }));
                        return;
                    }
                    else
                    {
                        normal_buy_ten();
                    }
                }));
                break;
            case 2:
                GameObjectExtensions.SetActiveSafe(new_Gem_Sfx, true);
                GameObjectExtensions.SetActiveSafe(new_NormalGemUI, true);
                GameObjectExtensions.SetActiveSafe(new_ThreeUI, true);
                GameObjectExtensions.SetActiveSafe(new_Vip_UI, false);
                new_NormalGemUI.transform.localPosition = new Vector3(-120f, 0f, 0f);
                RefreshTimer();
                _new_TextureL.mainTexture = _gem_TextureL.mainTexture;
                _new_TextureR.mainTexture = _gem_TextureL.mainTexture;
                _new_TextureS.mainTexture = _gem_TextureS.mainTexture;
                _guideone_Btn = NewGuideButton.AddNewGuideButton(_newone_Btn.gameObject, "Button", "UIGacha", "GemOne");
                _guideten_Btn = NewGuideButton.AddNewGuideButton(_newten_Btn.gameObject, "Button", "UIGacha", "GemTen");
                _new_oneSp.spriteName = "ID_top_p12";
                _new_manySp.spriteName = "ID_top_p12";
                _new_manycost.text = CommonData.Instance.GetColorString("blue") + CommonData.Instance.GetSetting("GachaGemTen");
                _new_tenInformation.text = Localization.Get("UI90024");
                GameObjectExtensions.SetActiveSafe(_new_oneInformation.gameObject, true);
                // getSureCount gives the number of gem single draws left until the next guaranteed
                // draw; a value of 1 uses its own text.
                int tempnum = 0;
                tempnum = getSureCount();
                // The GemGachaItem setting is the id of the item that pays for an item draw; the
                // label shows how many the player owns, and gem_buy_item spends one.
                string _itemstr = CommonData.Instance.GetSetting("GemGachaItem");
                Item item = new Item(_itemstr, 1);
                // Icon path is "Texture/Icon/" plus the item's Icon, and the frame sprite name is
                // built from the item's Quality.
                _new_ThreeIcon.mainTexture = (Resources.Load("Texture/Icon/" + item.Icon) as Texture) as Texture;
                _new_ThreeSprite.spriteName = "iconframe_" + item.Quality;
                new_gem_Item_Amount.text = Convert.ToString(Singleton<MainPlayer>.Instance.GetItemAmountByID(_itemstr));
                if (tempnum == 1)
                {
                    _new_oneInformation.text = Localization.Get("UI90035");
                }
                else
                {
                    _new_oneInformation.text = Localization.Get("UI90034").Replace("%count", Convert.ToString(tempnum));
                }

                _newone_Btn.onClick.Add(new EventDelegate(delegate ()
                {
                    if (Singleton<Main>.Instance.ServerTime >= _settingend)
                    {
                        Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI90015"), string.Empty, Localization.Get("UI90036"), new EventDelegate(delegate ()
                        {
                            OnClose();
                        }));
                        return;
                    }
                    else
                    {
                        gem_buy_one();
                    }
                }));
                _newten_Btn.onClick.Add(new EventDelegate(delegate ()
                {
                    if (Singleton<Main>.Instance.ServerTime >= _settingend)
                    {
                        Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI90015"), string.Empty, Localization.Get("UI90036"), new EventDelegate(delegate ()
                        {
                            OnClose();
                        }));
                        return;
                    }
                    else
                    {
                        gem_buy_ten();
                    }
                }));
                // The top of SetNewUI clears only the one and ten buttons, so this button is
                // cleared here before its handler is added.
                _new_Gem_Btn.onClick.Clear();
                _new_Gem_Btn.onClick.Add(new EventDelegate(delegate ()
                {
                    if (Singleton<Main>.Instance.ServerTime >= _settingend)
                    {
                        Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI90015"), string.Empty, Localization.Get("UI90036"), new EventDelegate(delegate ()
                        {
                            OnClose();
                        }));
                        return;
                    }
                    else
                    {
                        gem_buy_item();
                    }
                }));
                break;
            case 3:
                GameObjectExtensions.SetActiveSafe(new_Vip_Sfx, true);
                GameObjectExtensions.SetActiveSafe(new_NormalGemUI, false);
                GameObjectExtensions.SetActiveSafe(new_Vip_UI, true);
                _new_TextureL.mainTexture = _vip_TextureL.mainTexture;
                _new_TextureR.mainTexture = _vip_TextureL.mainTexture;
                _new_TextureS.mainTexture = _vip_TextureS.mainTexture;
                // The VIP pop-up reuses the gem guide keys and sprites for the one and ten
                // buttons.
                _guideone_Btn = NewGuideButton.AddNewGuideButton(_newone_Btn.gameObject, "Button", "UIGacha", "GemOne");
                _guideten_Btn = NewGuideButton.AddNewGuideButton(_newten_Btn.gameObject, "Button", "UIGacha", "GemTen");
                _new_oneSp.spriteName = "ID_top_p12";
                _new_manySp.spriteName = "ID_top_p12";
                _newvip_cost.text = CommonData.Instance.GetSetting("GachaVip");
                // _vip_content comes from resetUI's BigContent field.
                _newvip_tip.text = _vip_content;
                string _vipstr = CommonData.Instance.GetSetting("VipGachaItem");
                Item vipitem = new Item(_vipstr, 1);
                _new_VIPIcon.mainTexture = (Resources.Load("Texture/Icon/" + vipitem.Icon) as Texture) as Texture;
                _new_VipSprite.spriteName = "iconframe_" + vipitem.Quality;
                new_vip_Item_Amount.text = Convert.ToString(Singleton<MainPlayer>.Instance.GetItemAmountByID(_vipstr));

                // Unlike the other pop-up handlers, this one calls vip_buy without a _settingend
                // check; vip_buy refuses through _reopenUI instead.
                _newvipone_Btn.onClick.Clear();
                _newvipone_Btn.onClick.Add(new EventDelegate(delegate ()
                {
                    vip_buy();
                }));

                _new_Vip_Btn.onClick.Clear();
                _new_Vip_Btn.onClick.Add(new EventDelegate(delegate ()
                {
                    if (Singleton<Main>.Instance.ServerTime >= _settingend)
                    {
                        Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI90015"), string.Empty, Localization.Get("UI90036"), new EventDelegate(delegate ()
                        {
                            OnClose();
                        }));
                        return;
                    }
                    else
                    {
                        vip_buy_item();
                    }
                }));
                break;

            // Any other type leaves new_UI open with every effect off and no handlers on the one
            // and ten buttons, because both were cleared above.
            default:
                break;
        }
    }


    /// <summary>
    /// Expects datalist to hold at least two dictionaries (see resetUI). It refreshes all settings,
    /// shows the main window and hides the end-of-draw controls.
    /// </summary>
    public void setUI(List<object> datalist)
    {

        serverdata = datalist;
        resetUI();

        GameObjectExtensions.SetActiveSafe(window, true);
        GameObjectExtensions.SetActiveSafe(end_Btn.gameObject, false);
        GameObjectExtensions.SetActiveSafe(again_Btn.gameObject, false);
        GameObjectExtensions.SetActiveSafe(_EnsureTenItem.gameObject, false);
        GameObjectExtensions.SetActiveSafe(_EnsureOneItem.gameObject, false);
        GameObjectExtensions.SetActiveSafe(_break_SoulSfx, false);
        // Timergo repeats every 0.5 s after a 0.5 s delay; resetUI already called it once, so the
        // labels are correct right away.
        InvokeRepeating("Timergo", 0.5f, 0.5f);
    }

    void Update()
    {
        // Runs only after resetUI has finished and only while the current VIP level differs from
        // the one captured in Initialize.
        if (_openfinish && _openvip != Singleton<MainPlayer>.Instance.VIP)
        {
            //show vip
            List<Activity> curActivityList = Singleton<Main>.Instance.ActivityManager.GetActivityList(14, 0, 0);
            // The VIP panel is visible when the player's VIP level reaches CanSeeVipGacha, banner
            // text exists and no new-guide flow is running; endbuttonOnclick and resetUI use the
            // same test.
            if (Singleton<MainPlayer>.Instance.VIP >= Convert.ToInt32(CommonData.Instance.GetSetting("CanSeeVipGacha")) && _vip_content != string.Empty && !Singleton<NewGuide>.Instance.IsNewGuide())
            {
                vip_UI.SetActive(true);
                SetBossIcon(false);
                three_grid.transform.localPosition = new Vector3(-92f, -78f, 0f);
                three_grid.transform.localScale = new Vector3(1f, 1f, 1f);
                // Clearing _openfinish stops this check after the panel has been shown. If the
                // condition still fails, the else branch lays out the grid again on each frame.
                _openfinish = false;
            }
            else
            {
                three_grid.transform.localPosition = new Vector3(-10f, -91f, 0f);
                three_grid.transform.localScale = new Vector3(1.08f, 1.08f, 1.08f);
            }
        }
        // The skip request is held while new-guide step 101 is active and is handled on the first
        // frame after that step ends.
        if (_breakanimation && !Singleton<NewGuide>.Instance.IsCurNewGuideType(101))
        {
            // PlayBreakAction always returns true, so Update returns as soon as a skip has been
            // handled.
            if (PlayBreakAction())
                return;
        }
    }

    /// <summary>
    /// Prepares the end-of-draw controls for the last purchase, then starts the card reveal. Both
    /// startcardaction and PlayBreakAction call it, and the coroutine is stopped by name so it does
    /// not run twice.
    /// </summary>
    void setEndButton()
    {
        string _itemname;
        // The branch is chosen by _usetype and _usenum. For example, a coin ten-draw picks the
        // second branch and shows the ten-draw price on the again button.
        if (_usetype == 0 && _usenum == 1)
        {
            _itemname = ensureitemnormal;
            GameObjectExtensions.SetActiveSafe(gemten_SureText_Again.gameObject, false);
            again_Cost.text = CommonData.Instance.GetSetting("GachaNormal");
            GameObjectExtensions.SetActiveSafe(_EnsureOneItem.gameObject, true);
            // The amount is the per-draw guarantee count times the number of draws; with
            // NormalCount 3, a single draw shows 3 and a ten-draw shows 30.
            _EnsureOneItem.text = Localization.Get("UI90027").Replace("%item", _itemname).Replace("%amount", Convert.ToString(_normalActivityCount * 1));
        }
        else if (_usetype == 0 && _usenum == 10)
        {
            _itemname = ensureitemnormal;
            GameObjectExtensions.SetActiveSafe(gemten_SureText_Again.gameObject, false);
            again_Cost.text = CommonData.Instance.GetSetting("GachaNormalTen");
            GameObjectExtensions.SetActiveSafe(_EnsureTenItem.gameObject, true);
            _EnsureTenItem.text = Localization.Get("UI90028").Replace("%item", _itemname).Replace("%amount", Convert.ToString(_normalActivityCount * 10));
        }
        else if (_usetype == 1 && _usenum == 1)
        {
            _itemname = ensureitemgem;
            GameObjectExtensions.SetActiveSafe(gemten_SureText_Again.gameObject, true);
            int sueretime = 0;
            // Gem single draws show how many draws remain to the next guarantee, computed from
            // MainPlayer.gachaone by getSureCount.
            sueretime = getSureCount();
            if (sueretime == 1)
            {
                gemten_SureText_Again.text = Localization.Get("UI90035");
            }
            else
            {
                gemten_SureText_Again.text = Localization.Get("UI90034").Replace("%count", Convert.ToString(sueretime));
            }
            GameObjectExtensions.SetActiveSafe(gemten_SureText_Again.gameObject, true);
            again_Cost.text = CommonData.Instance.GetSetting("GachaGem");
            GameObjectExtensions.SetActiveSafe(_EnsureOneItem.gameObject, true);
            _EnsureOneItem.text = Localization.Get("UI90027").Replace("%item", _itemname).Replace("%amount", Convert.ToString(_gemActivityCount * 1));
        }
        else if (_usetype == 1 && _usenum == 10)
        {
            _itemname = ensureitemgem;
            GameObjectExtensions.SetActiveSafe(gemten_SureText_Again.gameObject, false);
            again_Cost.text = CommonData.Instance.GetSetting("GachaGemTen");
            GameObjectExtensions.SetActiveSafe(_EnsureTenItem.gameObject, true);
            _EnsureTenItem.text = Localization.Get("UI90028").Replace("%item", _itemname).Replace("%amount", Convert.ToString(_gemActivityCount * 10));
        }
        else if (_usetype == 2)
        {
            GameObjectExtensions.SetActiveSafe(gemten_SureText_Again.gameObject, false);
            again_Cost.text = CommonData.Instance.GetSetting("GachaVip");
        }
        // _usenum is passed as the layout type, so 1, 10 and 6 select the matching slot tables in
        // CardAction, GoldCardAction and HeroCardAction.
        PlayCardAction(_usenum);
        // Hides the shared back button, top frame and menu while cards are on screen; the end and
        // again handlers show them again.
        Singleton<CUIManager>.Instance.m_fnShowBackButton(false, Depth);
        Singleton<CUIManager>.Instance.m_fnShowTopFrame(false, Depth);
        Singleton<CUIManager>.Instance.m_fnShowMenu(false, Depth - 30);
        GameObjectExtensions.SetActiveSafe(end_Btn.gameObject, true);
        // Draws paid with an item cannot be repeated from here, so the again button stays hidden
        // for them.
        if (useitem)
        {
            GameObjectExtensions.SetActiveSafe(again_Btn.gameObject, false);
        }
        else
        {
            GameObjectExtensions.SetActiveSafe(again_Btn.gameObject, true);
        }
        openall = false;
    }

    /// <summary>
    /// Waits 5.3 s for the summon animation, then starts the reveal. If the skip button was pressed
    /// meanwhile, PlayBreakAction handles the reveal instead.
    /// </summary>
    IEnumerator startcardaction()
    {
        yield return new WaitForSeconds(5.3f);
        if (_breakanimation)
        {
            yield break;
        }
        setEndButton();
    }

    /// <summary>
    /// After 3 s the skip overlay appears, except during new-guide step 101.
    /// </summary>
    IEnumerator breaktime()
    {
        yield return new WaitForSeconds(3f);
        if (Singleton<NewGuide>.Instance.IsCurNewGuideType(101))
        {
            yield break;
        }
        GameObjectExtensions.SetActiveSafe(_break_Black, true);
    }

    /// <summary>
    /// Instantiates a summon prefab from UILocal/Prefabs/Gacha/ under _Action_Father. The prefab
    /// must contain sfx_Flash/sfx_loop, because FindChild returning null would make .gameObject
    /// throw.
    /// </summary>
    private void CreateAction(string name)
    {
        _action_temp = NGUITools.AddChild(_Action_Father, Resources.Load("UILocal/Prefabs/Gacha/" + name) as GameObject);
        _animation_temp = _action_temp.GetComponent<Animation>();
        kill_loopsfxtemp = _action_temp.transform.FindChild("sfx_Flash/sfx_loop").gameObject;
    }

    /// <summary>
    /// Skips the animation: removes the summon prefab, cancels the delayed reveal and places every
    /// card face-up at its final slot. It then runs the end-of-draw setup and shows the hero
    /// dialogs still queued in herolist.
    /// </summary>
    private bool PlayBreakAction()
    {

        if (_action_temp != null)
            Destroy(_action_temp);

        GameObjectExtensions.SetActiveSafe(_break_Black, false);
        _breakanimation = false;
        // The string overload only stops coroutines started by name, which is how playaction
        // starts startcardaction.
        StopCoroutine("startcardaction");
        List<GameObject> cardlist1 = LoadCardSet(_usenum);
        // Relies on _cardlist holding at least _usenum entries, which playaction ensures by
        // building it with setcard(_usenum).
        for (int i = 0; i < _usenum; i++)
        {
            List<object> o = _cardlist[i];
            GameObject go = o[0] as GameObject;
            // Tweens and animations are disabled so nothing moves a card after it has been snapped
            // into place.
            TweenPosition tp = go.GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.enabled = false;
            }
            Animation anim = go.GetComponent<Animation>();
            if (anim != null)
            {
                anim.enabled = false;
            }
            // Rank 4 and 5 cards carry ItemSlot01 and ItemSlot02; resetting ItemSlot01 and hiding
            // ItemSlot02 leaves the card in the state GoldCardAction reaches after its flip.
            if (go.transform.FindChild("ItemSlot01") != null)
            {
                go.transform.FindChild("ItemSlot01").gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                go.transform.FindChild("ItemSlot01").gameObject.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
                go.transform.FindChild("ItemSlot01").gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            if (go.transform.FindChild("ItemSlot02") != null)
            {
                GameObjectExtensions.SetActiveSafe(go.transform.FindChild("ItemSlot02").gameObject, false);
            }
            // These slots match CardAction's targets for 10 and 6 draws; a single card goes to y
            // 45.
            if (_usenum == 1)
            {
                go.transform.localPosition = new Vector3(0f, 45f, 0f);
            }
            else
            {
                if (_usenum == 6)
                {
                    switch (i)
                    {
                        case 0:
                            go.transform.localPosition = new Vector3(5f, 270f, 0f);
                            break;
                        case 1:
                            go.transform.localPosition = new Vector3(-125f, 180f, 0f);
                            break;
                        case 2:
                            go.transform.localPosition = new Vector3(-125f, 40f, 0f);
                            break;
                        case 3:
                            go.transform.localPosition = new Vector3(5f, -35f, 0f);
                            break;
                        case 4:
                            go.transform.localPosition = new Vector3(140f, 40f, 0f);
                            break;
                        case 5:
                            go.transform.localPosition = new Vector3(140f, 180f, 0f);
                            break;
                        default:
                            break;
                    }
                    // The soul effect is shown only for 6-card VIP draws that are skipped.
                    GameObjectExtensions.SetActiveSafe(_break_SoulSfx, true);
                }
                else if (_usenum == 10)
                {
                    switch (i)
                    {

                        case 0:
                            go.transform.localPosition = new Vector3(-250f, 205f, 0f);
                            break;
                        case 1:
                            go.transform.localPosition = new Vector3(-125f, 205f, 0f);
                            break;
                        case 2:
                            go.transform.localPosition = new Vector3(0f, 205f, 0f);
                            break;
                        case 3:
                            go.transform.localPosition = new Vector3(125f, 205f, 0f);
                            break;
                        case 4:
                            go.transform.localPosition = new Vector3(250f, 205f, 0f);
                            break;
                        case 5:
                            go.transform.localPosition = new Vector3(-250f, 50f, 0f);
                            break;
                        case 6:
                            go.transform.localPosition = new Vector3(-125f, 50f, 0f);
                            break;
                        case 7:
                            go.transform.localPosition = new Vector3(0f, 50f, 0f);
                            break;
                        case 8:
                            go.transform.localPosition = new Vector3(125f, 50f, 0f);
                            break;
                        case 9:
                            go.transform.localPosition = new Vector3(250f, 50f, 0f);
                            break;
                        default:
                            break;
                    }
                }

            }
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            go.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
            Animation g = go.GetComponent<Animation>();
            if (g != null)
            {
                g.Stop();
            }
            GameObjectExtensions.SetActiveSafe(go, true);
        }
        // setEndButton runs first, so the end and again buttons and the reveal chain start from
        // the current _cardnum. KillSfx then shows the end UI, and the hero dialogs follow.
        setEndButton();
        KillSfx();
        // herolist still holds only the hero cards whose dialogs HeroCardAction has not yet shown,
        // so none is shown twice.
        BreakHeroCardAction(herolist);

        return true;
    }


    /// <summary>
    /// Starts the reveal sequence after a successful purchase. It resets per-draw state, builds the
    /// cards from _dict, chooses the card set and again text, hides the main window, spawns the
    /// summon prefab for the currency and starts the two timers.
    /// </summary>
    private void playaction()
    {
        GameObjectExtensions.SetActiveSafe(_break_Black, false);
        gem_Check_Red.SetActiveType(false);
        normal_Check_Red.SetActiveType(false);
        _breakanimation = false;
        _purplevoice = false;
        _goldvoice = false;
        Singleton<CUIManager>.Instance.m_fnShowMenu(false, Depth - 30);
        Singleton<CUIManager>.Instance.m_fnShowBackButton(false, Depth);
        Singleton<CUIManager>.Instance.m_fnShowTopFrame(false, Depth);
        SetBossIcon(false);
        // _ondo stays false until endbuttonOnclick, so OnUndo cannot close the window during a
        // draw.
        _ondo = false;
        _cardnum = 0;
        // setcard reads _dict[0] to _dict[_usenum-1], so _usenum must be set before this call, as
        // each buy callback does.
        _cardlist = setcard(_usenum);
        // Music is faded here and faded back by removecard with FadeMusic(1f, 1f).
        Singleton<GameSoundManager>.Instance.FadeMusic(1f, 0.3f);
        if (_usenum == 1)
        {
            GameObjectExtensions.SetActiveSafe(card_Set, true);
            GameObjectExtensions.SetActiveSafe(vip_card_Set, false);
            again_Text.text = Localization.Get("UI90018");
        }
        else if (_usenum == 10)
        {
            GameObjectExtensions.SetActiveSafe(card_Set, true);
            GameObjectExtensions.SetActiveSafe(vip_card_Set, false);
            again_Text.text = Localization.Get("UI90019");
        }
        else if (_usenum == 6)
        {
            GameObjectExtensions.SetActiveSafe(card_Set, false);
            GameObjectExtensions.SetActiveSafe(vip_card_Set, true);
            again_Text.text = Localization.Get("UI90018");
        }
        Animation anim = null;
        GameObjectExtensions.SetActiveSafe(window, false);
        // The summon prefab follows the currency: summon_sliver for coin, summon_gold for gem and
        // summon_Soul for VIP.
        if (_usetype == 0)
        {
            GameObjectExtensions.SetActiveSafe(againcoin_Icon, true);
            CreateAction("summon_sliver");
        }
        else if (_usetype == 1)
        {
            GameObjectExtensions.SetActiveSafe(againgem_Icon, true);
            CreateAction("summon_gold");
        }
        else if (_usetype == 2)
        {
            GameObjectExtensions.SetActiveSafe(againgem_Icon, true);
            CreateAction("summon_Soul");
        }
        // Both coroutines are started by name so PlayBreakAction can stop startcardaction with
        // StopCoroutine(string).
        StartCoroutine("startcardaction");
        StartCoroutine("breaktime");
    }

    /// <summary>
    /// Reveals the card at _cardnum. Hero cards go to HeroCardAction, lower-rank cards with an
    /// ItemSlot child go to CardAction, and rank 4 and 5 cards with ItemSlot02 play their flip
    /// animation before GoldCardAction.
    /// </summary>
    private void PlayCardAction(int type)
    {
        // Requires _cardnum to be below _cardlist.Count; the chain checks in the action methods
        // stop one step before that.
        List<object> o = _cardlist[_cardnum];
        GameObject go = o[0] as GameObject;
        bool state = Convert.ToBoolean(o[1]);
        if (state)
        {
            HeroCardAction(go, type, Convert.ToBoolean(o[3]));
        }
        else
        {
            if (go.transform.FindChild("ItemSlot") != null)
            {
                string playgoldvoice = string.Empty;
                int temprank = Convert.ToInt32(o[2]);
                switch (temprank)
                {
                    case 3:
                        Singleton<GameSoundManager>.Instance.PlaySoundSE("Drop_blue", 0f);
                        // For coin draws only, a rank 3 card also plays the rare voice line.
                        if (_usetype == 0)
                        {
                            playgoldvoice = "Voice_Gacha_Card_Rare";
                        }
                        break;
                }
                // A voice line is played only when a name was chosen and the same line is not
                // already playing.
                if (!Singleton<GameSoundManager>.Instance.IsPlaySoundVoice(playgoldvoice) && playgoldvoice != string.Empty)
                {
                    Singleton<GameSoundManager>.Instance.PlaySoundVoice(playgoldvoice, 0f);
                }
                CardAction(go, type, Convert.ToInt32(o[2]));
            }
            else if (go.transform.FindChild("ItemSlot02") != null)
            {

                string playgoldvoice = string.Empty;
                Singleton<GameSoundManager>.Instance.PlaySoundUI("Gacha_CardWhite", 0f, false);
                switch (Convert.ToInt32(o[2]))
                {
                    case 3:
                        Singleton<GameSoundManager>.Instance.PlaySoundSE("Drop_blue", 0f);
                        break;
                    case 4:
                        Singleton<GameSoundManager>.Instance.PlaySoundSE("Drop_purple", 0f);
                        playgoldvoice = "Voice_Gacha_Card_Epic";
                        _purplevoice = true;
                        break;
                    case 5:
                        Singleton<GameSoundManager>.Instance.PlaySoundSE("Drop_gold", 0f);
                        playgoldvoice = "Voice_Gacha_Card_Legendary";
                        _goldvoice = true;
                        break;
                }
                if (!Singleton<GameSoundManager>.Instance.IsPlaySoundVoice(playgoldvoice) && playgoldvoice != string.Empty)
                {
                    Singleton<GameSoundManager>.Instance.PlaySoundVoice(playgoldvoice, 0f);
                }
                GameObject tempslot = go.transform.FindChild("ItemSlot02").gameObject;
                if (_cardnum == 7)
                {
                }
                GameObjectExtensions.SetActiveSafe(go, true);
                Animation anim = go.GetComponent<Animation>();
                if (anim != null)
                {
                    // The animation runs as a coroutine; its callback hides ItemSlot02 and only
                    // then tweens the card into place with GoldCardAction.
                    StartCoroutine(anim.PlayWithGacha(anim.clip.name, delegate
                    {
                        GameObjectExtensions.SetActiveSafe(tempslot, false);
                        GoldCardAction(go, type, Convert.ToInt32(o[2]));
                    }));
                }
            }
        }
    }

    private void PlayOneCardAction(GameObject card)
    {
        TweenPosition tp = card.GetComponent<TweenPosition>();
        tp.to = new Vector3(0f, 45f, 0f);
        tp.AddOnFinished(delegate ()
        {
            KillSfx();
        });
    }

    /// <summary>
    /// Plays the card's animation and tweens it to its slot in 0.3 s. For the last card of the
    /// layout it adds KillSfx; for any earlier card it chains to the next card when the tween
    /// finishes.
    /// </summary>
    private void CardAction(GameObject card, int type, int rank)
    {
        Animation anim = card.GetComponent<Animation>();
        if (anim != null)
        {
            StartCoroutine(anim.PlayWithGacha(anim.clip.name, null));
        }
        TweenPosition tp = card.GetComponent<TweenPosition>();
        bool onefinish = false;
        // type is the draw size. A single card goes to (0, 47); a ten-draw uses a 5 × 2 grid at x
        // -250 to 250 and y 205 or 50, so card 6 lands at (-125, 50); a six-draw uses a ring of
        // fixed points.
        if (type == 1)
        {
            tp.to = new Vector3(0f, 47f, 0f);
            onefinish = true;
        }
        else if (type == 10)
        {
            switch (_cardnum)
            {
                case 0:
                    tp.to = new Vector3(-250f, 205f, 0f);
                    break;
                case 1:
                    tp.to = new Vector3(-125f, 205f, 0f);
                    break;
                case 2:
                    tp.to = new Vector3(0f, 205f, 0f);
                    break;
                case 3:
                    tp.to = new Vector3(125f, 205f, 0f);
                    break;
                case 4:
                    tp.to = new Vector3(250f, 205f, 0f);
                    break;
                case 5:
                    tp.to = new Vector3(-250f, 50f, 0f);
                    break;
                case 6:
                    tp.to = new Vector3(-125f, 50f, 0f);
                    break;
                case 7:
                    tp.to = new Vector3(0f, 50f, 0f);
                    break;
                case 8:
                    tp.to = new Vector3(125f, 50f, 0f);
                    break;
                case 9:
                    tp.to = new Vector3(250f, 50f, 0f);
                    onefinish = true;
                    break;
                default:
                    break;
            }
        }
        else if (type == 6)
        {
            switch (_cardnum)
            {
                case 0:
                    tp.to = new Vector3(5f, 270f, 0f);
                    break;
                case 1:
                    tp.to = new Vector3(-125f, 180f, 0f);
                    break;
                case 2:
                    tp.to = new Vector3(-125f, 40f, 0f);
                    break;
                case 3:
                    tp.to = new Vector3(5f, -35f, 0f);
                    break;
                case 4:
                    tp.to = new Vector3(140f, 40f, 0f);
                    break;
                case 5:
                    tp.to = new Vector3(140f, 180f, 0f);
                    onefinish = true;
                    break;
                default:
                    break;
            }
        }

        // Only the last slot of the layout (9 for ten draws, 5 for six draws, or the single card)
        // sets onefinish, so KillSfx runs once per draw.
        if (onefinish)
        {
            tp.AddOnFinished(new EventDelegate(delegate ()
            {
                KillSfx();
            }));
        }
        tp.duration = 0.3f;

        Singleton<GameSoundManager>.Instance.PlaySoundUI("Gacha_CardWhite", 0f, false);
        int tempint = rank;
        switch (tempint)
        {
            case 3:
                Singleton<GameSoundManager>.Instance.PlaySoundSE("Drop_blue", 0f);
                break;
        }


        // With ten draws, cards 0 to 8 each chain to the next one and card 9 does not. With one
        // draw, _usenum - 2 is -1, so nothing chains.
        if (_cardnum <= _usenum - 2)
        {
            tp.AddOnFinished(new EventDelegate(delegate ()
            {
                _cardnum++;
                PlayCardAction(type);
            }));
        }
        else if (_cardnum == _usenum - 1)
        {
        }
        if (_cardnum == 7)
        {
        }
        GameObjectExtensions.SetActiveSafe(card, true);
    }

    /// <summary>
    /// Same slot and chain logic as CardAction for rank 4 and 5 cards after their flip. Most
    /// targets are 90 units lower in y (100 for a single card), and the card also scales from 1.5
    /// down to 1 over 0.3 s.
    /// </summary>
    private void GoldCardAction(GameObject card, int type, int rank)
    {
        TweenPosition tp = card.GetComponent<TweenPosition>();
        bool onefinish = false;
        if (type == 1)
        {
            tp.to = new Vector3(0f, -53f, 0f);
            onefinish = true;
        }
        else if (type == 10)
        {
            switch (_cardnum)
            {
                case 0:
                    tp.to = new Vector3(-250f, 115f, 0f);
                    break;
                case 1:
                    tp.to = new Vector3(-125f, 115f, 0f);
                    break;
                case 2:
                    tp.to = new Vector3(0f, 115f, 0f);
                    break;
                case 3:
                    tp.to = new Vector3(125f, 115f, 0f);
                    break;
                case 4:
                    tp.to = new Vector3(250f, 115f, 0f);
                    break;
                case 5:
                    tp.to = new Vector3(-250f, -40f, 0f);
                    break;
                case 6:
                    tp.to = new Vector3(-125f, -40f, 0f);
                    break;
                case 7:
                    tp.to = new Vector3(0f, -40f, 0f);
                    break;
                case 8:
                    tp.to = new Vector3(125f, -40f, 0f);
                    break;
                case 9:
                    tp.to = new Vector3(250f, -40f, 0f);
                    onefinish = true;
                    break;
                default:
                    break;
            }
        }
        else if (type == 6)
        {
            switch (_cardnum)
            {
                case 0:
                    tp.to = new Vector3(5f, 180f, 0f);
                    break;
                case 1:
                    tp.to = new Vector3(-125f, 90f, 0f);
                    break;
                case 2:
                    tp.to = new Vector3(-125f, -50f, 0f);
                    break;
                case 3:
                    tp.to = new Vector3(5f, -125f, 0f);
                    break;
                case 4:
                    tp.to = new Vector3(140f, -50f, 0f);
                    break;
                case 5:
                    tp.to = new Vector3(140f, 90f, 0f);
                    onefinish = true;
                    break;
                default:
                    break;
            }
        }
        if (onefinish)
        {
            tp.AddOnFinished(new EventDelegate(delegate ()
            {
                KillSfx();
            }));
        }
        tp.duration = 0.3f;
        TweenScale ts = card.GetComponent<TweenScale>();
        ts.from = new Vector3(1.5f, 1.5f, 1.5f);
        ts.to = new Vector3(1f, 1f, 1f);
        ts.duration = 0.3f;
        ts.enabled = true;
        // Both tweens are enabled explicitly because this method runs from the flip callback
        // rather than on a fresh activation.
        tp.enabled = true;
        if (_cardnum == 7)
        {
        }
        if (_cardnum <= _usenum - 2)
        {
            tp.AddOnFinished(new EventDelegate(delegate ()
            {
                _cardnum++;
                PlayCardAction(type);
            }));
        }
        else if (_cardnum == _usenum - 1)
        {
        }
    }

    /// <summary>
    /// Shows the hero dialog for one card left in herolist, removes it, and calls itself from the
    /// dialog's close callback until the dictionary is empty.
    /// </summary>
    private void BreakHeroCardAction(Dictionary<int, int> herolist)
    {
        int indexa = 0;
        bool state = false;
        if (herolist.Count <= 0)
        {
            return;
        }
        // Only the first pair produced by enumeration is used because of the break; a value of 1
        // marks a skin chip and is passed on as the dialog's state flag.
        foreach (KeyValuePair<int, int> item in herolist)
        {
            indexa = item.Key;
            if (item.Value == 0)
            {
                state = false;
            }
            else
            {
                state = true;
            }
            break;
        }

        if (herolist.ContainsKey(indexa))
        {
            herolist.Remove(indexa);
        }
        List<object> o = _cardlist[indexa];
        GameObject go = o[0] as GameObject;

        ItemSlot tempslot = go.GetComponentInChildren<ItemSlot>();
        // The amount is parsed from the slot's amount label after dropping its first character, so
        // that label must be one character followed by digits.
        Item item2 = new Item(Convert.ToInt32(tempslot.ItemID), Convert.ToInt32(tempslot.ItemAmount.text.Substring(1)));
        int _hero = 0;
        int amount = 1;
        // For skins the hero comes from Item_SubType and the voice from the item's rank; other
        // items play the hero voice and search the hero table.
        if (item2.Type == ItemType.Skin)
        {
            _hero = item2.Item_SubType;
            string playgoldvoice2 = string.Empty;

            switch (item2.iRank)
            {
                case 3:
                    playgoldvoice2 = "Voice_Gacha_Card_Rare";
                    break;
                case 4:
                    playgoldvoice2 = "Voice_Gacha_Card_Epic";
                    break;
                case 5:
                    playgoldvoice2 = "Voice_Gacha_Card_Legendary";
                    break;
            }
            if (!Singleton<GameSoundManager>.Instance.IsPlaySoundVoice(playgoldvoice2) && playgoldvoice2 != string.Empty)
            {
                Singleton<GameSoundManager>.Instance.PlaySoundVoice(playgoldvoice2, 0f);
            }
        }
        else
        {
            string playgoldvoice = "Voice_Gacha_GetHero";
            if (!Singleton<GameSoundManager>.Instance.IsPlaySoundVoice(playgoldvoice))
                Singleton<GameSoundManager>.Instance.PlaySoundVoice(playgoldvoice, 0f);
            // Finds the hero whose HeroDataSoulItemID equals the card's item id; if several match,
            // the last one in the ID list wins.
            foreach (int heroId in CommonData.Instance.mHeroTable.GetIDList())
            {
                if (CommonData.Instance.mHeroTable.GetValue<int>(heroId, "HeroDataSoulItemID", 0) == Convert.ToInt32(tempslot.ItemID))
                {
                    _hero = heroId;
                }
            }
        }
        // When a hero was found, the item dialog is used; otherwise Item_ExtentionValue from the
        // item table is treated as the hero id for ShowGetHero.
        if (_hero != 0)
        {
            ItemType type = item2.Type;
            Singleton<CUIManager>.Instance.ShowGetHeroByItem(item2, delegate ()
            {
                Singleton<CUIManager>.Instance.m_fnShowBackButton(false, Depth);
                Singleton<CUIManager>.Instance.m_fnShowTopFrame(false, Depth);
                Singleton<CUIManager>.Instance.m_fnShowMenu(false, Depth - 30);
                BreakHeroCardAction(herolist);
            }, null, false, state);
        }
        else
        {
            _hero = Convert.ToInt32(CommonData.Instance.mItemTable.GetValue<int>(Convert.ToInt32(tempslot.ItemID), "Item_ExtentionValue", 0));
            amount = 0;
            Singleton<CUIManager>.Instance.ShowGetHero(_hero, delegate ()
            {
                Singleton<CUIManager>.Instance.m_fnShowBackButton(false, Depth);
                Singleton<CUIManager>.Instance.m_fnShowTopFrame(false, Depth);
                Singleton<CUIManager>.Instance.m_fnShowMenu(false, Depth - 30);
                BreakHeroCardAction(herolist);

            }, null, true);
        }
    }

    /// <summary>
    /// Reveals a hero card. It strips the card's animation and tweens, places it in its slot, hides
    /// it while the hero dialog is open and continues the reveal chain from the dialog's close
    /// callback.
    /// </summary>
    private void HeroCardAction(GameObject card, int type, bool skinstate)
    {
        bool orderDialog = false;
        GameObjectExtensions.SetActiveSafe(card, true);

        // Removing this index keeps BreakHeroCardAction from showing the same dialog again if the
        // player skips later.
        if (herolist.ContainsKey(_cardnum))
        {
            herolist.Remove(_cardnum);
        }
        // The animation components are destroyed rather than disabled, so the card stays static at
        // the position set below.
        Destroy(card.GetComponent<AnimationHandler>());
        Destroy(card.GetComponent<Animation>());
        if (card.transform.FindChild("ItemSlot01") != null)
        {
            GameObject effectgo = card.transform.FindChild("ItemSlot01").FindChild("flash_02_2").gameObject;
        }
        else if (card.transform.FindChild("ItemSlot") != null)
        {
            GameObject effectgo = card.transform.FindChild("flash_02_2").gameObject;
        }

        ItemSlot tempslot = card.GetComponentInChildren<ItemSlot>();
        Item item2 = new Item(Convert.ToInt32(tempslot.ItemID), Convert.ToInt32(tempslot.ItemAmount.text.Substring(1)));
        int _hero = 0;
        int amount = 1;
        if (item2.Type == ItemType.Skin)
        {
            _hero = item2.Item_SubType;
            string playgoldvoice2 = string.Empty;

            switch (item2.iRank)
            {
                case 3:
                    playgoldvoice2 = "Voice_Gacha_Card_Rare";
                    break;
                case 4:
                    playgoldvoice2 = "Voice_Gacha_Card_Epic";
                    break;
                case 5:
                    playgoldvoice2 = "Voice_Gacha_Card_Legendary";
                    break;
            }
            if (!Singleton<GameSoundManager>.Instance.IsPlaySoundVoice(playgoldvoice2) && playgoldvoice2 != string.Empty)
            {
                Singleton<GameSoundManager>.Instance.PlaySoundVoice(playgoldvoice2, 0f);
            }
        }
        else
        {
            string playgoldvoice = "Voice_Gacha_GetHero";
            if (!Singleton<GameSoundManager>.Instance.IsPlaySoundVoice(playgoldvoice))
            {
                Singleton<GameSoundManager>.Instance.PlaySoundVoice(playgoldvoice, 0f);
            }

            foreach (int heroId in CommonData.Instance.mHeroTable.GetIDList())
            {
                if (CommonData.Instance.mHeroTable.GetValue<int>(heroId, "HeroDataSoulItemID", 0) == Convert.ToInt32(tempslot.ItemID))
                {
                    _hero = heroId;
                }
            }
        }

        // The tweens are destroyed so they cannot move the card away from the slot assigned
        // directly below.
        TweenPosition tp = card.GetComponent<TweenPosition>();
        Destroy(tp);
        TweenScale ts = card.GetComponent<TweenScale>();
        Destroy(ts);
        GameObjectExtensions.SetActiveSafe(card, false);
        // Slot positions match CardAction's targets for the same draw size and index.
        if (type == 1)
        {
            card.transform.localPosition = new Vector3(0f, 45f, 0f);
            orderDialog = true;
        }
        else if (type == 10)
        {
            switch (_cardnum)
            {
                case 0:
                    card.transform.localPosition = new Vector3(-250f, 205f, 0f);
                    break;
                case 1:
                    card.transform.localPosition = new Vector3(-125f, 205f, 0f);
                    break;
                case 2:
                    card.transform.localPosition = new Vector3(0f, 205f, 0f);
                    break;
                case 3:
                    card.transform.localPosition = new Vector3(125f, 205f, 0f);
                    break;
                case 4:
                    card.transform.localPosition = new Vector3(250f, 205f, 0f);
                    break;
                case 5:
                    card.transform.localPosition = new Vector3(-250f, 50f, 0f);
                    break;
                case 6:
                    card.transform.localPosition = new Vector3(-125f, 50f, 0f);
                    break;
                case 7:
                    card.transform.localPosition = new Vector3(0f, 50f, 0f);
                    break;
                case 8:
                    card.transform.localPosition = new Vector3(125f, 50f, 0f);
                    break;
                case 9:
                    card.transform.localPosition = new Vector3(250f, 50f, 0f);
                    orderDialog = true;
                    break;
                default:
                    break;
            }
            if (_cardnum == 7)
            {
                if (card.transform.FindChild("ItemSlot01") != null)
                {
                }
                else if (card.transform.FindChild("ItemSlot") != null)
                {
                }
            }
        }
        else if (type == 6)
        {
            switch (_cardnum)
            {
                case 0:
                    card.transform.localPosition = new Vector3(5f, 270f, 0f);
                    break;
                case 1:
                    card.transform.localPosition = new Vector3(-125f, 180f, 0f);
                    break;
                case 2:
                    card.transform.localPosition = new Vector3(-125f, 40f, 0f);
                    break;
                case 3:
                    card.transform.localPosition = new Vector3(5f, -35f, 0f);
                    break;
                case 4:
                    card.transform.localPosition = new Vector3(140f, 40f, 0f);
                    break;
                case 5:
                    card.transform.localPosition = new Vector3(140f, 180f, 0f);
                    orderDialog = true;
                    break;
                default:

                    break;
            }

            if (item2 != null && item2.iRank <= 4)
            {
                card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, card.transform.localPosition.z);
            }
        }

        // KillSfx runs before the dialog for the last card and moves _cardnum to _usenum. For
        // example, with ten cards index 9 becomes 10, so the callback's test 10 <= 8 fails and the
        // chain ends.
        if (orderDialog)
        {
            KillSfx();
        }

        // The first callback continues the chain when the dialog closes; the second makes the card
        // visible again.
        if (_hero != 0)
        {
            ItemType itemType = item2.Type;

            Singleton<CUIManager>.Instance.ShowGetHeroByItem(item2, delegate ()
            {
                Singleton<CUIManager>.Instance.m_fnShowBackButton(false, Depth);
                Singleton<CUIManager>.Instance.m_fnShowTopFrame(false, Depth);
                Singleton<CUIManager>.Instance.m_fnShowMenu(false, Depth - 30);
                if (_cardnum <= _usenum - 2)
                {
                    _cardnum++;
                    PlayCardAction(type);
                }
                else if (_cardnum == _usenum - 1)
                {
                }
            }, delegate ()
            {
                GameObjectExtensions.SetActiveSafe(card, true);
            }, false, skinstate);
        }
        else
        {
            // On this path the shared chrome is hidden again only when another card follows.
            _hero = Convert.ToInt32(CommonData.Instance.mItemTable.GetValue<int>(Convert.ToInt32(tempslot.ItemID), "Item_ExtentionValue", 0));
            amount = 0;
            Singleton<CUIManager>.Instance.ShowGetHero(_hero, delegate ()
            {
                if (_cardnum <= _usenum - 2)
                {
                    Singleton<CUIManager>.Instance.m_fnShowBackButton(false, Depth);
                    Singleton<CUIManager>.Instance.m_fnShowTopFrame(false, Depth);
                    Singleton<CUIManager>.Instance.m_fnShowMenu(false, Depth - 30);

                    _cardnum++;
                    PlayCardAction(type);
                }
                else if (_cardnum == _usenum - 1)
                {
                }
            }, delegate ()
            {
                GameObjectExtensions.SetActiveSafe(card, true);
            }, true);
        }
    }

    /// <summary>
    /// Builds one card per drawn entry in _dict. For each entry it records hero cards in herolist,
    /// adds the item to the new-item list, instantiates the card prefab for its rank into the
    /// matching slot, fills its item slots and passes the item to ParseItem.
    /// </summary>
    private List<List<object>> setcard(int num)
    {
        List<GameObject> cardlist = LoadCardSet(num);
        Dictionary<string, object> data = new Dictionary<string, object>();
        List<List<object>> backlist = new List<List<object>>();

        List<GameObject> glist = new List<GameObject> { };
        GameObject tempgo = null;
        bool state;
        bool skinstate;
        int rank;
        for (int i = 0; i < num; i++)
        {
            state = false;
            //check hero
            data = _dict[i] as Dictionary<string, object>;
            // HeroChip, Hero and Skin entries are hero cards; SkinChip is also a hero card and is
            // additionally flagged as a skin chip.
            if (Convert.ToString(data["State"]) == "HeroChip" || Convert.ToString(data["State"]) == "Hero" || Convert.ToString(data["State"]) == "Skin")
            {
                state = true;
            }
            skinstate = false;
            if (Convert.ToString(data["State"]) == "SkinChip")
            {
                state = true;
                skinstate = true;

            }
            // herolist keeps 1 for skin chips and 0 for other hero cards; an existing key for the
            // same index is overwritten.
            if (state)
            {
                if (skinstate)
                {
                    if (herolist.ContainsKey(i))
                    {
                        herolist[i] = 1;
                    }
                    else
                    {
                        herolist.Add(i, 1);
                    }
                }
                else if (herolist.ContainsKey(i))
                {
                    herolist[i] = 0;
                }
                else
                {
                    herolist.Add(i, 0);
                }
            }
            Item itemdata = new Item(Convert.ToString(data["Item"]), Convert.ToInt32(data["Count"]));
            // Repeated item ids add to the existing entry's Amount instead of adding a second
            // entry.
            if (Singleton<MainPlayer>.Instance.m_newGotItemList.ContainsKey(itemdata.ID))
            {
                Singleton<MainPlayer>.Instance.m_newGotItemList[itemdata.ID].Amount += itemdata.Amount;
            }
            else
            {
                Singleton<MainPlayer>.Instance.m_newGotItemList.Add(itemdata.ID, itemdata);
            }
            rank = itemdata.iRank;
            switch (rank)
            {
                case 1:
                    tempgo = NGUITools.AddChild(cardlist[i].gameObject, card_White.gameObject);
                    break;
                case 2:
                    tempgo = NGUITools.AddChild(cardlist[i].gameObject, card_Green.gameObject);
                    break;
                case 3:
                    tempgo = NGUITools.AddChild(cardlist[i].gameObject, card_Blue.gameObject);
                    break;
                case 4:
                    tempgo = NGUITools.AddChild(cardlist[i].gameObject, card_Purple.gameObject);
                    break;
                case 5:
                    tempgo = NGUITools.AddChild(cardlist[i].gameObject, card_Gold.gameObject);
                    break;
                default:
                    tempgo = NGUITools.AddChild(cardlist[i].gameObject, card_White.gameObject);
                    break;
            }
            // Rank 4 and higher prefabs have two slots, and ItemSlot02 has its level, amount and
            // chip badges hidden; lower ranks have a single ItemSlot.
            if (itemdata.iRank >= 4)
            {
                ItemSlot tempslot = tempgo.transform.FindChild("ItemSlot01").GetComponent<ItemSlot>();
                tempslot.SetItem(itemdata, true, ItemSlotType.None);
                ItemSlot tempslot2 = tempgo.transform.FindChild("ItemSlot02").GetComponent<ItemSlot>();
                tempslot2.SetItem(itemdata, true, ItemSlotType.None);
                GameObjectExtensions.SetActiveSafe(tempslot2.S_LV.gameObject, false);
                GameObjectExtensions.SetActiveSafe(tempslot2.ItemLevel.gameObject, false);
                GameObjectExtensions.SetActiveSafe(tempslot2.ItemAmount.gameObject, false);
                GameObjectExtensions.SetActiveSafe(tempslot2.IsChip.gameObject, false);
            }
            else
            {
                ItemSlot tempslot = tempgo.transform.FindChild("ItemSlot").GetComponent<ItemSlot>();
                tempslot.SetItem(itemdata, true, ItemSlotType.None);
            }
            // The order here, [card, hero flag, rank, skin flag], is what PlayCardAction,
            // PlayBreakAction and removecard index into.
            List<object> card = new List<object>();
            card.Add(tempgo);
            card.Add(state);
            card.Add(rank);
            card.Add(skinstate);
            backlist.Add(card);
            int oldlevel = 0;
            bool finishall = false;
            bool finishany = false;
            bool oldskin = false;
            bool finishskin = false;
            // The ref outputs are discarded; only ParseItem's effect on the player data is used.
            Singleton<MainPlayer>.Instance.ParseItem(itemdata, ref oldlevel, ref finishall, ref finishany, ref oldskin, ref finishskin);

        }

        return backlist;
    }

    /// <summary>
    /// Orders panel depths relative to the window: the black panel at Depth + 5, card_Set's panels
    /// at Depth + 1, + 2 and so on in hierarchy order, and vip_card_Set's panels from Depth + 4
    /// upward.
    /// </summary>
    private void SetPanel()
    {
        black_Panel.depth = Depth + 5;
        int i = 1;
        foreach (UIPanel uip in card_Set.GetComponentsInChildren<UIPanel>(true))
        {
            uip.depth = Depth + i;
            i++;
        }
        i = 4;

        UIPanel[] uips = vip_card_Set.GetComponentsInChildren<UIPanel>(true);
        foreach (UIPanel uip in uips)
        {
            uip.depth = Depth + i;
            i++;
        }
    }

    /// <summary>
    /// Runs once when the window opens. It loads the banner textures, orders panel depths, resets
    /// the visible state, snapshots the VIP level and wires every fixed button.
    /// </summary>
    public override void Initialize()
    {
        _coin_TextureL.mainTexture = (Resources.Load(resoursepath + "ID_UI_t9") as Texture);
        _coin_TextureR.mainTexture = _coin_TextureL.mainTexture;
        _coin_TextureS.mainTexture = (Resources.Load(resoursepath + "ID_UI_t9_2") as Texture);
        _gem_TextureL.mainTexture = (Resources.Load(resoursepath + "ID_UI_t10") as Texture);
        _gem_TextureR.mainTexture = _gem_TextureL.mainTexture;
        _gem_TextureS.mainTexture = (Resources.Load(resoursepath + "ID_UI_t10_2") as Texture);
        _vip_TextureL.mainTexture = (Resources.Load(resoursepath + "ID_UI_t11") as Texture);
        _vip_TextureR.mainTexture = _vip_TextureL.mainTexture;
        _vip_TextureS.mainTexture = (Resources.Load(resoursepath + "ID_UI_t11_2") as Texture);


        SetPanel();

        GameObjectExtensions.SetActiveSafe(_get_CardBlack, false);
        GameObjectExtensions.SetActiveSafe(card_end_UI, false);
        SetNewUIClose();
        GameObjectExtensions.SetActiveSafe(window, true);
        GameObjectExtensions.SetActiveSafe(_break_Black, false);
        // The main screen shows the back button and top frame; each draw hides them and the end or
        // again buttons restore them.
        Singleton<CUIManager>.Instance.m_fnShowBackButton(true, Depth);
        Singleton<CUIManager>.Instance.m_fnShowTopFrame(true, Depth);
        Singleton<CUIManager>.Instance.m_fnShowMenu(false, Depth - 30);
        UISprite uisp = _break_Black.GetComponent<UISprite>();
        // The skip overlay sprite and uiUp sit one level above the window's base depth.
        uisp.depth = Depth + 1;
        uiUp.depth = Depth + 1;
        // Update compares this snapshot with the live VIP level.
        _openvip = Singleton<MainPlayer>.Instance.VIP;
        TweenOpen(delegate ()
        {
            List<SetParticleDepth> particles = new List<SetParticleDepth>();
            for (int i = 0; i < particles.Count; i++)
            {
                SetParticleDepth spd = particles[i];
                spd.Init();
            }
            for (int i = 0; i < particles.Count; i++)
            {
                SetParticleDepth spd = particles[i];
                spd.Init();
            }
        });

        // These buttons are cleared before wiring so the handlers are not added twice if
        // Initialize runs again; the buttons below are not cleared.
        normal_CheckDown_Btn.onClick.Clear();
        normal_CheckDown_Btn.onClick.Add(new EventDelegate(delegate ()
        {
            SetNewUI(1);
        }));
        gem_CheckDown_Btn.onClick.Clear();
        gem_CheckDown_Btn.onClick.Add(new EventDelegate(delegate ()
        {
            SetNewUI(2);
        }));
        vip_CheckDown_Btn.onClick.Clear();
        vip_CheckDown_Btn.onClick.Add(new EventDelegate(delegate ()
        {
            SetNewUI(3);
        }));

        _Gacha_Shop_Btn.onClick.Add(new EventDelegate(delegate ()
        {
            OnShopClick(7);
        }));

        // Ends the draw: restores the chrome and removes the cards from the set used by the last
        // draw size.
        end_Btn.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<CUIManager>.Instance.m_fnShowBackButton(true, Depth);
            Singleton<CUIManager>.Instance.m_fnShowTopFrame(true, Depth);
            Singleton<CUIManager>.Instance.m_fnShowMenu(false, Depth - 30);
            GameObjectExtensions.SetActiveSafe(_break_SoulSfx, false);
            GameObjectExtensions.SetActiveSafe(again_Btn.gameObject, true);
            if (_usenum == 1)
            {
                removecard(card_Set);
            }
            else if (_usenum == 10)
            {
                removecard(card_Set);
            }
            else if (_usenum == 6)
            {
                removecard(vip_card_Set);
            }
        }));

        // Same teardown as the end button, but _again makes endbuttonOnclick start the same
        // purchase again.
        again_Btn.onClick.Add(new EventDelegate(delegate ()
        {
            Singleton<CUIManager>.Instance.m_fnShowBackButton(true, Depth);
            Singleton<CUIManager>.Instance.m_fnShowTopFrame(true, Depth);
            Singleton<CUIManager>.Instance.m_fnShowMenu(false, Depth - 30);
            GameObjectExtensions.SetActiveSafe(_break_SoulSfx, false);
            _again = true;
            if (_usenum == 1)
            {
                removecard(card_Set);
            }
            else if (_usenum == 10)
            {
                removecard(card_Set);
            }
            else if (_usenum == 6)
            {
                removecard(vip_card_Set);
            }
        }));


        // Only sets a flag; Update does the actual skip on its next frame.
        _break_Btn.onClick.Add(new EventDelegate(delegate ()
        {
            _breakanimation = true;
        }));

    }

    private void checkshow()
    {
        if (_show1 >= 20 && _show2 >= 20)
        {
            _show1 = 0;
            _show2 = 0;
            _show3 = 0;
            if (show_Icon != null)
            {
                GameObjectExtensions.SetActiveSafe(show_Icon, true);
            }

        }
    }

    /// <summary>
    /// Opens the shop window and initialises it with the given shop number.
    /// </summary>
    private void OnShopClick(int ShopNum)
    {
        Debug.Log("Open Shop = " + ShopNum);
        GameObject goUI = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Shop/UIShop", true, true, false, false);

        if (goUI != null)
        {
            UIShop UIShopWindow = goUI.GetComponent<UIShop>();
            UIShopWindow.Init(ShopNum);
        }
    }

    /// <summary>
    /// Applies the extra rewards that follow the card entries: a "Sure" entry at index _usenum and
    /// an "Activity" entry at _usenum + 1. For a ten-draw these are indices 10 and 11.
    /// </summary>
    private void getOtherItem()
    {
        Dictionary<string, object> tempgetitem = new Dictionary<string, object>();
        int oldlevel = 0;
        bool finishall = false;
        bool finishany = false;
        bool oldskin = false;
        bool finishskin = false;

        if (_usenum < _dict.Count)
        {
            tempgetitem = _dict[_usenum] as Dictionary<string, object>;
            if (Convert.ToString(tempgetitem["State"]) == "Sure")
            {
                Item getitem = new Item(Convert.ToString(tempgetitem["Item"]), Convert.ToInt32(tempgetitem["Count"]));
                Singleton<MainPlayer>.Instance.ParseItem(getitem, ref oldlevel, ref finishall, ref finishany, ref oldskin, ref finishskin);
            }
            if (_usenum + 1 < _dict.Count)
            {
                tempgetitem = _dict[_usenum + 1] as Dictionary<string, object>;
                if (Convert.ToString(tempgetitem["State"]) == "Activity")
                {
                    Item getitem = new Item(Convert.ToString(tempgetitem["Item"]), Convert.ToInt32(tempgetitem["Count"]));
                    getitem = new Item(Convert.ToString(tempgetitem["Item"]), Convert.ToInt32(tempgetitem["Count"]));
                    Singleton<MainPlayer>.Instance.ParseItem(getitem, ref oldlevel, ref finishall, ref finishany, ref oldskin, ref finishskin);
                }
            }
        }
    }


    /// <summary>
    /// VIP draws only check index _usenum (6) for an "Activity" reward.
    /// </summary>
    private void getVIPOtherItem()
    {
        Dictionary<string, object> tempgetitem = new Dictionary<string, object>();
        int oldlevel = 0;
        bool finishall = false;
        bool finishany = false;
        bool oldskin = false;
        bool finishskin = false;

        if (_usenum < _dict.Count)
        {
            tempgetitem = _dict[_usenum] as Dictionary<string, object>;
            if (Convert.ToString(tempgetitem["State"]) == "Activity")
            {
                Item getitem = new Item(Convert.ToString(tempgetitem["Item"]), Convert.ToInt32(tempgetitem["Count"]));
                getitem = new Item(Convert.ToString(tempgetitem["Item"]), Convert.ToInt32(tempgetitem["Count"]));
                Singleton<MainPlayer>.Instance.ParseItem(getitem, ref oldlevel, ref finishall, ref finishany, ref oldskin, ref finishskin);
            }
        }
    }

    /// <summary>
    /// VIP gem draw. The guards run in order: bag space, VIP service, the _reopenUI block and
    /// funds. Only then is the request sent.
    /// </summary>
    private void vip_buy()
    {
        if (!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI50029"), new EventDelegate(delegate
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack", true, true, true, false);
            }));
            return;
        }

        // LegendGacha must equal 1 for this player; otherwise the VIP dialog for that service
        // opens instead.
        if (Singleton<MainPlayer>.Instance.GetVIPService<int>("LegendGacha") != 1)
        {
            Singleton<CUIManager>.Instance.ShowVIPDialog("LegendGacha", string.Empty, true);
            return;
        }
        if (_reopenUI)
        {
            Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI90015"), string.Empty, Localization.Get("UI90026"), new EventDelegate(delegate ()
            {
                OnClose();
            }));
            return;
        }
        // Input is blocked before the money check, so every early return after this point must
        // call ButtonControl(true).
        ButtonControl(false);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("count", "6");
        data.Add("state", "Normal");
        data.Add("index", Convert.ToString(_vip_index));
        // The request carries the client's current Unix time, not server time.
        data["time"] = GLib.GUtTime.DataTimeToUnixTime(System.DateTime.Now);
        _cost = Convert.ToUInt32(CommonData.Instance.GetSetting("GachaVip"));
        if (!CheckMoney(2, _cost))
        {
            Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
            ButtonControl(true);
            return;
        }
        CUIWebService.RequestWithConnectUI("gacha/usevipgacha", MiniJSON.Json.Serialize(data), true, true, delegate (WebService.CWebServiceResult result)
        {
            _dict = result.jsonValue.GetList();
            if (!CheckError(_dict[0] as Dictionary<string, object>))
            {
                ButtonControl(true);
                return;
            }
            // ChangeGem is called with the stored _cost only after CheckError passes, so a refused
            // request leaves the local balance unchanged.
            Singleton<MainPlayer>.Instance.ChangeGem(0, Convert.ToUInt32(_cost));
            // _usetype and _usenum must be set before getVIPOtherItem and playaction, which read
            // them.
            _usetype = 2;
            _usenum = 6;
            getVIPOtherItem();
            playaction();

            //Quest count 
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 17, 1);//Buy vip summon
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 17, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 15, 1);

            if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                Singleton<MainPlayer>.Instance.fnUpdateUI();
            return;
        }, null);
    }

    /// <summary>
    /// VIP draw paid with one VipGachaItem item instead of gems. The guards are the same as
    /// vip_buy; after success one item is removed and the count label is refreshed.
    /// </summary>
    private void vip_buy_item()
    {
        if (!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI50029"), new EventDelegate(delegate
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack", true, true, true, false);
            }));
            return;
        }

        if (Singleton<MainPlayer>.Instance.GetVIPService<int>("LegendGacha") != 1)
        {
            Singleton<CUIManager>.Instance.ShowVIPDialog("LegendGacha", string.Empty, true);
            return;
        }
        if (_reopenUI)
        {
            Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI90015"), string.Empty, Localization.Get("UI90026"), new EventDelegate(delegate ()
            {
                OnClose();
            }));
            return;
        }
        ButtonControl(false);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("count", "6");
        data.Add("state", "Item");
        data.Add("index", Convert.ToString(_vip_index));
        data["time"] = GLib.GUtTime.DataTimeToUnixTime(System.DateTime.Now);
        int tempcost = 0;
        tempcost = Convert.ToInt32(CommonData.Instance.GetSetting("VipGachaItem"));
        // Requires at least one of the item; with none, an alert shows and input is unblocked.
        if (Singleton<MainPlayer>.Instance.GetItemAmountByID(tempcost) <= 0)
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1003"));
            ButtonControl(true);
            return;
        }
        CUIWebService.RequestWithConnectUI("gacha/usevipgacha", MiniJSON.Json.Serialize(data), true, true, delegate (WebService.CWebServiceResult result)
        {
            _dict = result.jsonValue.GetList();
            if (!CheckError(_dict[0] as Dictionary<string, object>))
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1003"));
                ButtonControl(true);
                return;
            }
            Singleton<MainPlayer>.Instance.DeleteItem(tempcost, 1, true);
            new_vip_Item_Amount.text = Convert.ToString(Singleton<MainPlayer>.Instance.GetItemAmountByID(tempcost));
            // Marks this draw as item-paid so setEndButton hides the again button.
            useitem = true;
            _usetype = 2;
            _usenum = 6;

            getVIPOtherItem();
            playaction();

            //Quest count 
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 17, 1);//Buy vip summon
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 17, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 15, 1);

            if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                Singleton<MainPlayer>.Instance.fnUpdateUI();
            return;
        }, null);
    }

    /// <summary>
    /// Coin single draw. When RefreshTimer has flagged a free draw, the request is sent as "Free"
    /// with a cost of 0 and the coin check is skipped.
    /// </summary>
    private void normal_buy_one()
    {
        if (!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI50029"), new EventDelegate(delegate
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack", true, true, true, false);
            }));
            return;
        }
        ButtonControl(false);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("count", "1");
        data.Add("state", "Normal");
        // During the new-guide flow the current guide id is sent along with the request.
        if (Singleton<NewGuide>.Instance.IsNewGuide())
        {
            data.Add("id", Singleton<NewGuide>.Instance.GetCurTypeID());
        }
        data["time"] = GLib.GUtTime.DataTimeToUnixTime(System.DateTime.Now);
        _cost = Convert.ToUInt32(CommonData.Instance.GetSetting("GachaNormal"));
        if (_normalfree)
        {
            _cost = 0;
            data["state"] = "Free";
        }
        else if (!CheckMoney(1, _cost))
        {
            Singleton<CUIManager>.Instance.ShowNoCoinDialog(this);
            ButtonControl(true);
            return;
        }
        CUIWebService.RequestWithConnectUI("gacha/usenormalgacha", MiniJSON.Json.Serialize(data), true, true, delegate (WebService.CWebServiceResult result)
        {
            _dict = result.jsonValue.GetList();
            Dictionary<string, object> checkdata = new Dictionary<string, object>();
            if (!CheckError(_dict[0] as Dictionary<string, object>))
            {
                Singleton<CUIManager>.Instance.ShowNoCoinDialog(this);
                ButtonControl(true);
                return;
            }

            // Coins are subtracted locally after the server accepts; for a free draw _cost is 0,
            // so the balance is unchanged.
            Singleton<MainPlayer>.Instance.Coin = Singleton<MainPlayer>.Instance.Coin - _cost;
            // The last reply entry carries the new free-draw countdown ("Time") and the used free
            // count ("Free").
            checkdata = _dict[_dict.Count() - 1] as Dictionary<string, object>;
            Singleton<MainPlayer>.Instance.SetNormalGachaCountDown(Convert.ToInt32(checkdata["Time"]));
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGacha);
            Singleton<MainPlayer>.Instance.gachaFree = Convert.ToInt32(checkdata["Free"]);
            // RefreshTimer only ever sets _normalfree; it is cleared here after a free draw, and in
            // CheckError when the server refuses one. Timergo then recomputes it from the new countdown.
            if (_normalfree)
            {
                _normalfree = false;
                Timergo();
            }
            _usetype = 0;
            _usenum = 1;
            // The pop-up closes before the reveal starts, so OnUndo no longer treats it as open.
            SetNewUIClose();
            getOtherItem();
            playaction();
            if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                Singleton<MainPlayer>.Instance.fnUpdateUI();

            //Quest count 
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 1, 1);//Normal summon
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 3, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 15, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 3, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 1, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 15, 1);

            return;
        }, null);
    }

    /// <summary>
    /// Coin ten-draw. Unlike the single draw it has no free path, and the price is checked before
    /// the request body is built.
    /// </summary>
    private void normal_buy_ten()
    {
        if (!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI50029"), new EventDelegate(delegate
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack", true, true, true, false);
            }));
            return;
        }
        ButtonControl(false);
        _cost = Convert.ToUInt32(CommonData.Instance.GetSetting("GachaNormalTen"));
        if (!CheckMoney(1, _cost))
        {
            Singleton<CUIManager>.Instance.ShowNoCoinDialog(this);
            ButtonControl(true);
            return;
        }
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("count", "10");
        data.Add("state", "Normal");
        data["time"] = GLib.GUtTime.DataTimeToUnixTime(System.DateTime.Now);

        CUIWebService.RequestWithConnectUI("gacha/usenormalgacha", MiniJSON.Json.Serialize(data), true, true, delegate (WebService.CWebServiceResult result)
        {
            _dict = result.jsonValue.GetList();
            if (!CheckError(_dict[0] as Dictionary<string, object>))
            {
                Singleton<CUIManager>.Instance.ShowNoCoinDialog(this);
                ButtonControl(true);
                return;
            }
            Singleton<MainPlayer>.Instance.Coin = Singleton<MainPlayer>.Instance.Coin - _cost;
            _usetype = 0;
            _usenum = 10;
            SetNewUIClose();
            getOtherItem();

            playaction();
            if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                Singleton<MainPlayer>.Instance.fnUpdateUI();

            //Quest count 
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 1, 10);//Normal summon
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 3, 10);
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 15, 10);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 3, 10);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 1, 10);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 15, 10);

            return;
        }, null);
    }

    /// <summary>
    /// Gem single draw, with the same free-draw handling as normal_buy_one but driven by _gemfree
    /// and the gem countdown.
    /// </summary>
    private void gem_buy_one()
    {
        if (!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI50029"), new EventDelegate(delegate
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack", true, true, true, false);
            }));
            return;
        }
        ButtonControl(false);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("count", "1");
        data.Add("state", "Normal");
        data["time"] = GLib.GUtTime.DataTimeToUnixTime(System.DateTime.Now);
        _cost = Convert.ToUInt32(CommonData.Instance.GetSetting("GachaGem"));
        if (_gemfree)
        {
            _cost = 0;
            data["state"] = "Free";
        }
        else if (!CheckMoney(2, _cost))
        {
            Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
            ButtonControl(true);
            return;
        }

        CUIWebService.RequestWithConnectUI("gacha/usegemgacha", MiniJSON.Json.Serialize(data), true, true, delegate (WebService.CWebServiceResult result)
        {
            _dict = result.jsonValue.GetList();
            Dictionary<string, object> checkdata = new Dictionary<string, object>();
            if (!CheckError(_dict[0] as Dictionary<string, object>))
            {
                Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                ButtonControl(true);
                return;
            }
            Singleton<MainPlayer>.Instance.ChangeGem(0, Convert.ToUInt32(_cost));
            checkdata = _dict[_dict.Count() - 1] as Dictionary<string, object>;
            Singleton<MainPlayer>.Instance.SetGemGachaCountDown(Convert.ToInt32(checkdata["Time"]));
            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eGacha);
            Singleton<MainPlayer>.Instance.gachaFree = Convert.ToInt32(checkdata["Free"]);
            // As with _normalfree, the flag is cleared after a free draw succeeds or is refused.
            if (_gemfree)
            {
                _gemfree = false;
                Timergo();
            }
            // gachaone counts gem single draws, including free ones, and drives getSureCount's
            // guarantee countdown.
            Singleton<MainPlayer>.Instance.gachaone = Singleton<MainPlayer>.Instance.gachaone + 1;
            _usetype = 1;
            _usenum = 1;
            SetNewUIClose();
            getOtherItem();
            playaction();
            if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                Singleton<MainPlayer>.Instance.fnUpdateUI();

            //Quest count 
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 2, 1);//gem summon
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 3, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 15, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 3, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 2, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 15, 1);
            return;
        }, null);
    }

    /// <summary>
    /// Gem ten-draw. There is no free path and no change to gachaone.
    /// </summary>
    private void gem_buy_ten()
    {
        if (!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI50029"), new EventDelegate(delegate
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack", true, true, true, false);
            }));
            return;
        }
        ButtonControl(false);
        _cost = Convert.ToUInt32(CommonData.Instance.GetSetting("GachaGemTen"));
        if (!CheckMoney(2, _cost))
        {
            Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
            ButtonControl(true);
            return;
        }

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("count", "10");
        data.Add("state", "Normal");
        data["time"] = GLib.GUtTime.DataTimeToUnixTime(System.DateTime.Now);

        CUIWebService.RequestWithConnectUI("gacha/usegemgacha", MiniJSON.Json.Serialize(data), true, true, delegate (WebService.CWebServiceResult result)
        {
            _dict = result.jsonValue.GetList();
            if (!CheckError(_dict[0] as Dictionary<string, object>))
            {
                Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                ButtonControl(true);
                return;
            }
            Singleton<MainPlayer>.Instance.ChangeGem(0, Convert.ToUInt32(_cost));
            _usetype = 1;
            _usenum = 10;
            SetNewUIClose();
            getOtherItem();

            playaction();
            if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                Singleton<MainPlayer>.Instance.fnUpdateUI();

            //Quest count 
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 2, 10);//gem summon
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 3, 10);
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 15, 10);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 3, 10);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 2, 10);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 15, 10);

            return;
        }, null);
    }

    /// <summary>
    /// Gem draw paid with one GemGachaItem item. One item is removed after success and the again
    /// button is hidden at once.
    /// </summary>
    private void gem_buy_item()
    {
        if (!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI50029"), new EventDelegate(delegate
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack", true, true, true, false);
            }));
            return;
        }
        ButtonControl(false);
        int tempcost = 0;
        tempcost = Convert.ToInt32(CommonData.Instance.GetSetting("GemGachaItem"));
        if (Singleton<MainPlayer>.Instance.GetItemAmountByID(tempcost) <= 0)
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1003"));
            ButtonControl(true);
            return;
        }
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("count", "1");
        data.Add("state", "Item");
        data["time"] = GLib.GUtTime.DataTimeToUnixTime(System.DateTime.Now);

        CUIWebService.RequestWithConnectUI("gacha/usegemgacha", MiniJSON.Json.Serialize(data), true, true, delegate (WebService.CWebServiceResult result)
        {
            _dict = result.jsonValue.GetList();
            if (!CheckError(_dict[0] as Dictionary<string, object>))
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1003"));
                ButtonControl(true);
                return;
            }
            Singleton<MainPlayer>.Instance.DeleteItem(tempcost, 1, true);
            useitem = true;
            GameObjectExtensions.SetActiveSafe(again_Btn.gameObject, false);
            _usetype = 1;
            _usenum = 1;
            SetNewUIClose();
            getOtherItem();
            playaction();
            if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                Singleton<MainPlayer>.Instance.fnUpdateUI();

            //Quest count 
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 2, 1);//gem summon
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 3, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 15, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 3, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 2, 1);
            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 15, 1);
            return;
        }, null);
    }

    /// <summary>
    /// Reads the reply's first entry and returns false for each known refusal, after syncing any
    /// balance or timer it carries. Any other State, including the card states setcard expects,
    /// returns true. The entry must have a "State" key.
    /// </summary>
    private bool CheckError(Dictionary<string, object> titledata)
    {
        if (Convert.ToString(titledata["State"]) == "No Coin" || Convert.ToString(titledata["State"]) == "No Gem")
        {
            // When both balances are present only Coin is applied, because of the else-if.
            if (titledata.ContainsKey("Coin"))
            {
                Singleton<MainPlayer>.Instance.Coin = Convert.ToUInt32(titledata["Coin"]);
            }
            else if (titledata.ContainsKey("Gem"))
            {
                Singleton<MainPlayer>.Instance.Gem = Convert.ToUInt32(titledata["Gem"]);
            }
            if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                Singleton<MainPlayer>.Instance.fnUpdateUI();
            return false;
        }
        else if (Convert.ToString(titledata["State"]) == "FreeNormal Error")
        {
            // A refused free coin draw sets gachaFree to 5 and clears the free flag, so
            // RefreshTimer's comparison with GachaNormalFree decides what shows next.
            Singleton<MainPlayer>.Instance.gachaFree = 5;
            _normalfree = false;
            return false;
        }
        else if (Convert.ToString(titledata["State"]) == "FreeNormal TimeError")
        {
            _normalfree = false;
            if (titledata.ContainsKey("Timer"))
            {
                Singleton<MainPlayer>.Instance.SetNormalGachaCountDown(Convert.ToInt32(titledata["Timer"]));
            }
            return false;
        }
        else if (Convert.ToString(titledata["State"]) == "FreeGem TimeError")
        {
            _gemfree = false;
            if (titledata.ContainsKey("Timer"))
            {
                Singleton<MainPlayer>.Instance.SetGemGachaCountDown(Convert.ToInt32(titledata["Timer"]));
            }
            return false;
        }
        else if (Convert.ToString(titledata["State"]) == "A Big Error")
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20658"));
            return false;
        }

        else if (Convert.ToString(titledata["State"]) == "Not Open")
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI90032"));
            return false;
        }
        else if (Convert.ToString(titledata["State"]) == "Index Error")
        {
            Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI90017"), string.Empty, Localization.Get("UI90030"), new EventDelegate(delegate ()
            {
                OnClose();
            }));
            return false;
        }
        return true;
    }

    private void randitem()
    {
        Dictionary<string, object> temp = new Dictionary<string, object>();
        for (int i = 0; i < 10000; i++)
        {
            int a = UnityEngine.Random.Range(0, _dict.Count() - 2);
            int b = UnityEngine.Random.Range(0, _dict.Count() - 2);
            temp = _dict[a] as Dictionary<string, object>;
            _dict[a] = _dict[b];
            _dict[b] = temp;
        }
    }

    /// <summary>
    /// Hides the item tooltip on every card, then fades the music back in, removes the cards
    /// through endbuttonOnclick and hides the end-of-draw controls.
    /// </summary>
    private void removecard(GameObject cardset)
    {
        for (int i = 0; i < _cardlist.Count; i++)
        {
            List<object> o = _cardlist[i];
            GameObject go = o[0] as GameObject;
            GameObject itemgo = null;
            // When a card has both slot kinds, ItemSlot01 wins because it is checked second.
            if (go.transform.FindChild("ItemSlot") != null)
            {
                itemgo = go.transform.FindChild("ItemSlot").gameObject;
            }
            if (go.transform.FindChild("ItemSlot01") != null)
            {
                itemgo = go.transform.FindChild("ItemSlot01").gameObject;
            }
            closeTip(itemgo);
        }

        Singleton<GameSoundManager>.Instance.FadeMusic(1f, 1f);
        endbuttonOnclick();
        GameObjectExtensions.SetActiveSafe(again_Btn.gameObject, false);
        GameObjectExtensions.SetActiveSafe(end_Btn.gameObject, false);
        GameObjectExtensions.SetActiveSafe(_EnsureOneItem.gameObject, false);
        GameObjectExtensions.SetActiveSafe(_EnsureTenItem.gameObject, false);
    }

    /// <summary>
    /// ga must have an ItemSlot component; a card without either slot child would reach here with
    /// null.
    /// </summary>
    private void closeTip(GameObject ga)
    {
        ItemSlot tempslot = ga.GetComponent<ItemSlot>();
        tempslot.HideTip();
    }

    /// <summary>
    /// Destroys the card objects and the summon prefab, unblocks input and shows the main window.
    /// It lays out the grid for VIP visibility, repeats the last purchase when _again is set and
    /// finally re-enables closing through _ondo.
    /// </summary>
    private void endbuttonOnclick()
    {
        for (int i = 0; i < _cardlist.Count; i++)
        {
            List<object> o = _cardlist[i];
            GameObject go = o[0] as GameObject;
            Destroy(go);
        }
        GameObjectExtensions.SetActiveSafe(card_end_UI, false);
        GameObjectExtensions.SetActiveSafe(againcoin_Icon, false);
        GameObjectExtensions.SetActiveSafe(againgem_Icon, false);
        if (_action_temp != null)
            Destroy(_action_temp);

        ButtonControl(true);
        GameObjectExtensions.SetActiveSafe(window, true);
        // The TweenAlpha on card_end_UI is destroyed so it does not replay when the end UI is
        // shown for the next draw.
        TweenAlpha ta = card_end_UI.GetComponent<TweenAlpha>();
        Destroy(ta);
        List<Activity> curActivityList = Singleton<Main>.Instance.ActivityManager.GetActivityList(14, 0, 0);
        // Uses the same visibility test as resetUI and Update, so the grid position matches
        // whether the VIP panel is visible.
        if (Singleton<MainPlayer>.Instance.VIP >= Convert.ToInt32(CommonData.Instance.GetSetting("CanSeeVipGacha")) && _vip_content != string.Empty && !Singleton<NewGuide>.Instance.IsNewGuide())
        {
            SetBossIcon(false);
            three_grid.transform.localPosition = new Vector3(-92f, -78f, 0f);
            three_grid.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            three_grid.transform.localPosition = new Vector3(-10f, -91f, 0f);
            three_grid.transform.localScale = new Vector3(1.08f, 1.08f, 1.08f);
            SetBossIcon(true);
        }

        // Chooses the repeat from _usetype and _usenum. Item-paid gem draws map to gem_buy_one
        // here, but the again button is hidden for them, and VIP draws always map to vip_buy.
        if (_again)
        {
            _again = false;
            if (_usetype == 0 && _usenum == 1)
            {
                normal_buy_one();
            }
            else if (_usetype == 0 && _usenum == 10)
            {
                normal_buy_ten();
            }
            else if (_usetype == 1 && _usenum == 1)
            {
                gem_buy_one();
            }
            else if (_usetype == 1 && _usenum == 10)
            {
                gem_buy_ten();
            }
            else if (_usetype == 2)
            {
                vip_buy();
            }

        }
        // useitem is reset only here, after any repeat purchase has been started, so a repeated
        // draw starts with it cleared.
        _ondo = true;
        useitem = false;
    }

    /// <summary>
    /// true means interactive: the blocker card_Black is hidden; false shows it.
    /// </summary>
    private void ButtonControl(bool state)
    {
        GameObjectExtensions.SetActiveSafe(card_Black, !state);
    }

    /// <summary>
    /// Loads the server settings. From serverdata[0] it reads the VIP banner content and period,
    /// the VIP index, the boss icon and the purchase deadline; from serverdata[1] it reads the
    /// guarantee items and counts. It then refreshes prices, timers, the boss icon and the VIP
    /// panel layout.
    /// </summary>
    private void resetUI()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data = serverdata[0] as Dictionary<string, object>;
        _vip_big_Texture = Convert.ToString(data["BigIcon"]);
        _vip_small_Texture = Convert.ToString(data["SmallIcon"]);
        // Start, end and deadline are sent as second offsets from now; for example, BigEndTime
        // 86400 sets _vipendtime one day after the current server time.
        _vipstarttime = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt64(data["BigStartTime"]));
        _vipendtime = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt64(data["BigEndTime"]));
        _vip_content = Convert.ToString(data["BigContent"]);
        _vip_index = Convert.ToInt32(data["index"]);
        string _vipBossIcon = Convert.ToString(data["GachaSetting"]);
        _settingend = Singleton<Main>.Instance.ServerTime.AddSeconds(Convert.ToInt64(data["SettingEndTime"]));

        data = serverdata[1] as Dictionary<string, object>;

        Item g;
        Dictionary<string, object> m_data = serverdata[1] as Dictionary<string, object>;
        int _id = Convert.ToInt32(m_data["Normal"]);
        // An id of 0 leaves the guarantee item name unchanged, while the count below is always
        // overwritten.
        if (_id != 0)
        {
            g = new Item(_id, 0);
            ensureitemnormal = g.Name;
        }
        _normalActivityCount = Convert.ToInt32(m_data["NormalCount"]);
        _id = Convert.ToInt32(m_data["Gem"]);
        if (_id != 0)
        {
            g = new Item(_id, 0);
            ensureitemgem = g.Name;
        }
        _gemActivityCount = Convert.ToInt32(m_data["GemCount"]);
        normalone_Money1.text = CommonData.Instance.GetSetting("GachaNormal");
        gemone_Money1.text = CommonData.Instance.GetSetting("GachaGem");
        vipuse_Money.text = CommonData.Instance.GetSetting("GachaVip");
        Timergo();
        List<Activity> curActivityList = Singleton<Main>.Instance.ActivityManager.GetActivityList(14, 0, 0);


        // During new-guide steps 101 and 301 a local texture is used; otherwise the icon is loaded
        // from the web when GachaSetting is not empty.
        if (Singleton<NewGuide>.Instance.IsCurNewGuideType(101) || Singleton<NewGuide>.Instance.IsCurNewGuideType(301))
        {
            Bossicon.mainTexture = Resources.Load(resoursepath + "2D_light") as Texture;
        }
        else if (_vipBossIcon != string.Empty)
        {
            CommonData.Instance.LoadWebTexture(_vipBossIcon, _settingend, delegate (Texture pic2)
            {
                Bossicon.mainTexture = pic2 as Texture2D;
                Bossicon.fixedAspect = true;
            });
        }

        if (Singleton<MainPlayer>.Instance.VIP >= Convert.ToInt32(CommonData.Instance.GetSetting("CanSeeVipGacha")) && _vip_content != string.Empty && !Singleton<NewGuide>.Instance.IsNewGuide())
        {
            GameObjectExtensions.SetActiveSafe(vip_UI, true);
            SetBossIcon(false);

            // The tip and date range are filled only when a small banner texture name was sent.
            if (_vip_small_Texture != string.Empty)
            {
                vipuse_Tip.text = _vip_content;
                SetVipTimeText();
            }

            three_grid.transform.localPosition = new Vector3(-92f, -78f, 0f);
            three_grid.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            SetBossIcon(true);
            GameObjectExtensions.SetActiveSafe(vip_UI, false);
            three_grid.transform.localPosition = new Vector3(-10f, -91f, 0f);
            three_grid.transform.localScale = new Vector3(1.08f, 1.08f, 1.08f);
        }
        // Arms Update's VIP-level watch now that the initial layout is in place.
        _openfinish = true;
        _grid.Reposition();
    }

    /// <summary>
    /// Returns the number of gem single draws left before the next guaranteed one. It walks the
    /// interval table, subtracting each interval from gachaone, then repeats the last interval.
    /// With intervals [10, 20]: 15 draws give 15, 10 draws give 20 and 45 draws give 20 - (15 % 20)
    /// = 5.
    /// </summary>
    private int getSureCount()
    {
        int _cost = Singleton<MainPlayer>.Instance.gachaone;
        int lastnum = 0;
        foreach (int countid in CommonData.Instance.mGachaMoneySure.GetIDList())
        {
            // A count that lands exactly on an interval boundary returns the next interval in
            // full.
            if (_cost == 0)
            {
                return countid;
            }
            _cost = _cost - countid;
            lastnum = countid;
            if (_cost < 0)
            {
                return Mathf.Abs(_cost);
            }
        }
        // Past the end of the table, the remaining count cycles with the last interval.
        if (_cost >= 0)
        {
            _cost = _cost % lastnum;
            _cost = lastnum - _cost;
        }

        return _cost;
    }

    /// <summary>
    /// Guarantee item names are shown by setEndButton; they are filled by resetUI only when the
    /// server sends a non-zero id.
    /// </summary>
    string ensureitemgem = string.Empty;
    string ensureitemnormal = string.Empty;
    string _vip_content = string.Empty;
    string _vip_big_Texture = string.Empty;
    string _vip_small_Texture = string.Empty;
    /// <summary>
    /// true when the window may be closed through OnUndo; playaction clears it and endbuttonOnclick
    /// sets it again.
    /// </summary>
    bool _ondo = true;
    string resoursepath = "UILocal/Texture/";

    /// <summary>
    /// Fills the VIP period label with plain month and day numbers (no zero padding), for example 3
    /// and 7 for the seventh of March.
    /// </summary>
    private void SetVipTimeText()
    {
        string tempstr1 = Convert.ToString(_vipstarttime.Month);
        string tempstr2;
        string tempstr1day = Convert.ToString(_vipstarttime.Day);
        tempstr2 = Convert.ToString(_vipendtime.Month);
        string tempstr2day = Convert.ToString(_vipendtime.Day);

        vipuse_Time.text = Localization.Get("UI90031").Replace("%month1", tempstr1).Replace("%day1", tempstr1day).Replace("%month2", tempstr2).Replace("%day2", tempstr2day);


    }

    /// <summary>
    /// Called every half second and after each free draw. It clears both red hints, then
    /// RefreshTimer sets them again for any free draw that is available.
    /// </summary>
    private void Timergo()
    {
        gem_Check_Red.SetActiveType(false);
        normal_Check_Red.SetActiveType(false);
        _clienttime = System.DateTime.Now;
        TimeSpan hehe = _clienttime - _updatenormaltime;
        RefreshTimer();
    }

    /// <summary>
    /// Updates the main screen and the open pop-up from the free-draw countdowns and count. It sets
    /// _normalfree or _gemfree whenever a free draw is available; it never clears them.
    /// </summary>
    private void RefreshTimer()
    {
        int normaltimer = Singleton<MainPlayer>.Instance.NormalGachaCountDown();
        int gemtimer = Singleton<MainPlayer>.Instance.GemGachaCountDown();

        // The free coin draws are used up once gachaFree equals GachaNormalFree.
        if (Singleton<MainPlayer>.Instance.gachaFree == Convert.ToInt32(CommonData.Instance.GetSetting("GachaNormalFree")))
        {
            normal_Timer1.text = Singleton<CUIManager>.Instance.redlb + Localization.Get("UI90005");
            normalone_Money1.text = CommonData.Instance.GetSetting("GachaNormal");
        }
        else if (normaltimer <= 0 && Singleton<MainPlayer>.Instance.gachaFree < Convert.ToInt32(CommonData.Instance.GetSetting("GachaNormalFree")))
        {
            int tempnum = Convert.ToInt32(CommonData.Instance.GetSetting("GachaNormalFree")) - Singleton<MainPlayer>.Instance.gachaFree;
            normal_Timer1.text = Singleton<CUIManager>.Instance.greenlb + Localization.Get("UI90004").Replace("%playercount", Convert.ToString(tempnum)).Replace("%maxcount", Convert.ToString(CommonData.Instance.GetSetting("GachaNormalFree")));
            normalone_Money1.text = Localization.Get("UI90011");
            normal_Check_Red.SetActiveType(true);
            _normalfree = true;
        }
        else
        {
            // TimeSpan.Hours ranges 0 to 23, so the coin label shows only the hours within the
            // current day.
            TimeSpan normaltime = System.TimeSpan.FromSeconds(normaltimer);
            string normaltimes = string.Format("{0:D2}:{1:D2}:{2:D2}", normaltime.Hours, normaltime.Minutes, normaltime.Seconds);
            normal_Timer1.text = Localization.Get("UI90006").Replace("%time", normaltimes);
            normalone_Money1.text = CommonData.Instance.GetSetting("GachaNormal");
        }

        // The gem draw has no count limit; it is free whenever its countdown has run out.
        if (gemtimer <= 0)
        {
            gem_Timer1.text = Singleton<CUIManager>.Instance.greenlb + Localization.Get("UI90012");
            gemone_Money1.text = Localization.Get("UI90011");
            gem_Check_Red.SetActiveType(true);
            _gemfree = true;
        }
        else
        {
            // Whole days are folded into the hour count. For 93784 seconds (1 day, 2 h, 3 min, 4
            // s) the label gets hour 26 and time "03:04".
            TimeSpan gemtime = System.TimeSpan.FromSeconds(gemtimer);
            int hour1 = gemtime.Hours;
            if (gemtime.Days != 0)
            {
                hour1 += 24 * gemtime.Days;
            }
            string gemhour = Convert.ToString(hour1);
            string gemtimes = string.Format("{0:D2}:{1:D2}", gemtime.Minutes, gemtime.Seconds);
            gem_Timer1.text = Localization.Get("UI90007").Replace("%hour", gemhour).Replace("%time", gemtimes);
            gemone_Money1.text = CommonData.Instance.GetSetting("GachaGem");
        }
        // The pop-up repeats the same rules for the open type, with its own text and cost labels
        // and new_Hint.
        if (_newUI_Type == 1)
        {
            GameObjectExtensions.SetActiveSafe(_new_time.gameObject, true);
            if (Singleton<MainPlayer>.Instance.gachaFree == Convert.ToInt32(CommonData.Instance.GetSetting("GachaNormalFree")))
            {
                _new_time.text = Singleton<CUIManager>.Instance.redlb + Localization.Get("UI90005");
                new_Hint.SetActiveType(false);
                _new_onecost.text = CommonData.Instance.GetColorString("gold") + CommonData.Instance.GetSetting("GachaNormal");
            }
            else if (normaltimer <= 0 && Singleton<MainPlayer>.Instance.gachaFree < Convert.ToInt32(CommonData.Instance.GetSetting("GachaNormalFree")))
            {
                int tempnum = Convert.ToInt32(CommonData.Instance.GetSetting("GachaNormalFree")) - Singleton<MainPlayer>.Instance.gachaFree;
                _new_time.text = Singleton<CUIManager>.Instance.greenlb + Localization.Get("UI90037").Replace("%playercount", Convert.ToString(tempnum)).Replace("%maxcount", Convert.ToString(CommonData.Instance.GetSetting("GachaNormalFree")));
                _new_onecost.text = CommonData.Instance.GetColorString("gold") + Localization.Get("UI90011");
                normal_Check_Red.SetActiveType(true);
                new_Hint.SetActiveType(true);
                _normalfree = true;
            }
            else
            {
                TimeSpan normaltime = System.TimeSpan.FromSeconds(normaltimer);
                string normaltimes = string.Format("{0:D2}:{1:D2}:{2:D2}", normaltime.Hours, normaltime.Minutes, normaltime.Seconds);
                _new_time.text = Localization.Get("UI90006").Replace("%time", normaltimes);
                new_Hint.SetActiveType(false);
                _new_onecost.text = CommonData.Instance.GetColorString("gold") + CommonData.Instance.GetSetting("GachaNormal");
            }
        }
        else if (_newUI_Type == 2)
        {
            GameObjectExtensions.SetActiveSafe(_new_time.gameObject, true);
            if (gemtimer <= 0)
            {
                _new_time.text = Singleton<CUIManager>.Instance.greenlb + Localization.Get("UI90012");
                _new_onecost.text = CommonData.Instance.GetColorString("blue") + Localization.Get("UI90011");
                gem_Check_Red.SetActiveType(true);
                _gemfree = true;
                new_Hint.SetActiveType(true);

            }
            else
            {
                TimeSpan gemtime = System.TimeSpan.FromSeconds(gemtimer);
                int hour1 = gemtime.Hours;
                if (gemtime.Days != 0)
                {
                    hour1 += 24 * gemtime.Days;
                }
                string gemhour = Convert.ToString(hour1);
                string gemtimes = string.Format("{0:D2}:{1:D2}", gemtime.Minutes, gemtime.Seconds);
                _new_time.text = Localization.Get("UI90007").Replace("%hour", gemhour).Replace("%time", gemtimes);
                new_Hint.SetActiveType(false);
                _new_onecost.text = CommonData.Instance.GetColorString("blue") + CommonData.Instance.GetSetting("GachaGem");
            }
        }
        else
        {
            // The pop-up timer is hidden for the VIP type and when the pop-up is closed.
            GameObjectExtensions.SetActiveSafe(_new_time.gameObject, false);
        }
    }

    /// <summary>
    /// type 1 checks coins; any other value checks gems. The check passes when the balance equals
    /// the price.
    /// </summary>
    private bool CheckMoney(int type, uint money)
    {
        if (type == 1)
        {
            if (Singleton<MainPlayer>.Instance.Coin < money)
            {
                return false;
            }
        }
        else
        {
            if (Singleton<MainPlayer>.Instance.Gem < money)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the slot objects for a draw size: 10 or 1 from card_Set and 6 from vip_card_Set. Any
    /// other size yields an empty list, which would make setcard's index lookups fail.
    /// </summary>
    private List<GameObject> LoadCardSet(int type)
    {
        List<GameObject> cardlist = new List<GameObject>();
        if (type == 10)
        {
            UIGachaCardset ugsc = card_Set.GetComponent<UIGachaCardset>();
            cardlist.Add(ugsc.card1);
            cardlist.Add(ugsc.card2);
            cardlist.Add(ugsc.card3);
            cardlist.Add(ugsc.card4);
            cardlist.Add(ugsc.card5);
            cardlist.Add(ugsc.card6);
            cardlist.Add(ugsc.card7);
            cardlist.Add(ugsc.card8);
            cardlist.Add(ugsc.card9);
            cardlist.Add(ugsc.card10);
        }
        else if (type == 1)
        {
            UIGachaCardset ugsc = card_Set.GetComponent<UIGachaCardset>();
            cardlist.Add(ugsc.card1);
        }
        else if (type == 6)
        {
            UIGachaCardset ugsc = vip_card_Set.GetComponent<UIGachaCardset>();
            cardlist.Add(ugsc.card1);
            cardlist.Add(ugsc.card2);
            cardlist.Add(ugsc.card3);
            cardlist.Add(ugsc.card4);
            cardlist.Add(ugsc.card5);
            cardlist.Add(ugsc.card6);
        }
        return cardlist;
    }

    /// <summary>
    /// Called from outside this window; after it, both VIP purchase paths refuse and close the
    /// window.
    /// </summary>
    public void RefreshVipHero()
    {
        _reopenUI = true;
    }

    public override void Hide()
    {
        base.Hide();
    }
    public override void Show()
    {
        base.Show();
    }

    private void SetBossIcon(bool state)
    {
    }



    /// <summary>
    /// Prefab path for this window, relative to Resources.
    /// </summary>
    public override string GetPath()
    {
        return "UILocal/Prefabs/Gacha/UIGacha";
    }
    /// <summary>
    /// Back handling: an open pop-up is closed first. Otherwise the window closes and stops its
    /// background sound only when no draw is in progress. The method always reports the back action
    /// as handled.
    /// </summary>
    public override bool OnUndo()
    {
        if (_newUI_Type != 0)
        {
            SetNewUIClose();
            return true;
        }
        else
        {
            if (_ondo)
            {
                Singleton<GameSoundManager>.Instance.StopSound("UI_GachaBackground", "Sound/UI/", 0f);
                OnClose();
            }
            return true;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
