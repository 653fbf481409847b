/*
 * Runs the ranked ARAM lobby window. SettingUI shows the player's tier medal, rank, points, season
 * countdown and the top three ranking entries, and wires the side buttons; Initialize wires the
 * enter and cancel buttons and the two hero choice slots. Pressing enter starts a search whose
 * length SearchWaitTime draws from a day-and-hour table. Update then counts the search up each
 * frame and, once half that time has passed, sends one arena/enterAram request with the chosen
 * heroes. A successful answer stores the opponent, difficulties and points in BattleInfo, puts the
 * used heroes on cooldown and starts timestop, which enters the battle. The flags searchstate,
 * startwait, canEnter and cannotcancel carry the search state between Update, ResetSearch and
 * OnUndo.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIAramRank : CUIWindow
{
    public UIButton _reward_Btn;
    public UIButton _rule_Btn;
    public UIButton _rank_Btn;
    public UIButton _log_Btn;
    public UIButton _store_Btn;
    public UIButton _Enter_Fight_Btn;
    public UIButton _CanCel_Fight_Btn;

    public UILabel _time_Label;
    public UILabel _rank_Name1;
    public UILabel _rank_Name2;
    public UILabel _rank_Name3;
    public UILabel _rank_Level1;
    public UILabel _rank_Level2;
    public UILabel _rank_Level3;
    public UILabel _rank_Point1;
    public UILabel _rank_Point2;
    public UILabel _rank_Point3;
    public UILabel _my_Point;
    public UILabel _my_Rank;
    public UILabel _enemy_Level_Text;
    public UILabel _enemy_Name;
    public UILabel _enemy_Wait_Time;

    public UITexture _player_Icon1;
    public UITexture _player_Icon2;
    public UITexture _player_Icon3;
    public UITexture _enemy_Icon;
    public UIPanel _search_Panel;
    public UIPanel _hero_Panel1;
    public UIPanel _hero_Panel2;

    public ChainUISpriteLabel _chainlabel;

    public GameObject _onSearchUI;
    public GameObject _enemy_UI;
    public GameObject _search_Text;
    public GameObject _get_Ranking1;
    public GameObject _get_Ranking2;
    public GameObject _get_Ranking3;
    public GameObject _no_Ranking1;
    public GameObject _no_Ranking2;
    public GameObject _no_Ranking3;
    public GameObject _rankCopper;
    public GameObject _rankSilver;
    public GameObject _rankGold;
    public GameObject _rankDiamond;

    public UIAramChoiceHero _choice1;
    public UIAramChoiceHero _choice2;

    public Animation _open_Door;

    /// <summary>
    /// True while no match has been made; a successful enter answer clears it, and OnUndo closes
    /// the window only while it is true.
    /// </summary>
    private bool searchstate = true;
    private bool refreshtime = false;
    /// <summary>
    /// Turns on the per-frame wait display and the half-time check in Update; set by the enter
    /// button, cleared by ResetSearch or a match.
    /// </summary>
    private bool startwait = false;
    /// <summary>
    /// Latch so the enter request goes out once per search; ResetSearch clears it so the next
    /// search can send again.
    /// </summary>
    private bool canEnter = false;
    private bool playAnimation = false;
    /// <summary>
    /// Set as the enter request is sent; makes OnUndo keep the window open until ResetSearch clears
    /// it.
    /// </summary>
    private bool cannotcancel = false;

    private int Hero1 = 1;
    private int Hero2;
    /// <summary>
    /// Search length in seconds, drawn by SearchWaitTime each time enter is pressed.
    /// </summary>
    private int waittime;
    private int keeptime;
    private int enterAramTime;
    /// <summary>
    /// Season end in UTC, set by SettingUI when it receives a positive time.
    /// </summary>
    private System.DateTime endTime;
    /// <summary>
    /// Local clock time at which the current search began; Update measures elapsed search time from
    /// it.
    /// </summary>
    private System.DateTime startwaittime;
    /// <summary>
    /// Prefix for Resources.Load of hero card icons.
    /// </summary>
    private string resoursepath = "Texture/Icon/";

    /// <summary>
    /// Player's points from SettingUI, copied into BattleInfo when a match is made.
    /// </summary>
    public int mypoint;


    void Update()
    {
        // Rewrites the season countdown every frame from the Days, Hours and Minutes parts, so
        // seconds are dropped: 90061 seconds left shows 1 day, 1 hour, 1 minute.
        if (refreshtime)
        {
            System.TimeSpan span = endTime - System.DateTime.UtcNow;
            _time_Label.text = Localization.Get("UI20252")
                .Replace("%day", System.Convert.ToString(span.Days))
                .Replace("%hour", System.Convert.ToString(span.Hours))
                .Replace("%min", System.Convert.ToString(span.Minutes));
        }

        if (startwait)
        {
            // Formats the drawn search length as mm:ss, e.g. 75 seconds becomes "01:15", shown
            // beside the elapsed time.
            System.TimeSpan t = System.TimeSpan.FromSeconds(waittime);
            string answer = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);

            System.TimeSpan dif = System.DateTime.Now - startwaittime;
            string presenttime = string.Format("{0:D2}:{1:D2}", dif.Minutes, dif.Seconds);
            _enemy_Wait_Time.text = Localization.Get("UI20251").Replace("%search", presenttime).Replace("%mytime", answer);

            // Integer half of the wait: with waittime 75 the threshold is 37, so the request goes
            // out once 37 seconds have elapsed; canEnter stops it being sent again on later
            // frames.
            if (dif.TotalSeconds >= (waittime / 2) && canEnter == false)
            {
                canEnter = true;
                // The cancel button is hidden and cannotcancel set before the request goes out, so
                // the search cannot be undone while the answer is pending.
                _CanCel_Fight_Btn.gameObject.SetActiveSafe(false);
                cannotcancel = true;
                var acts = new Dictionary<string, object>();
                acts["hero1"] = _choice1.getHero();
                acts["name"] = CommonData.Instance.GetSystemName();
                // A mercenary in the second slot is sent under "merency" with hero2 as 0; an owned
                // hero goes under hero2 with "merency" as 0.
                if (_choice2.isMerceny == true)
                {
                    acts["hero2"] = 0;
                    acts["merency"] = _choice2.getHero();
                }
                else
                {
                    acts["hero2"] = _choice2.getHero();
                    acts["merency"] = 0;
                }



                CUIWebService.RequestWithConnectUI("arena/enterAram", MiniJSON.Json.Serialize(acts), false, true, (result) =>
                {
                    // On an error the message is shown and the search is reset so it can be started again.
                    if (result.jsonValue.Get<int>("errorcode") > 0)
                    {
                        Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"), null);
                        ResetSearch();
                        return;
                    }
                    Singleton<GameSoundManager>.Instance.StopSound("UI_AramRank_Search", "Sound/UI/", 0f);

                    // Clearing startwait stops Update from rewriting the wait label or re-checking
                    // the threshold; clearing searchstate means OnUndo no longer closes the
                    // window.
                    startwait = false;
                    searchstate = false;
                    BottonControl(true);
                    _search_Text.SetActiveSafe(false);
                    _enemy_UI.SetActiveSafe(true);
                    Dictionary<string, object> raw = result.jsonValue.GetMap();
                    int WinScore = Convert.ToInt32(raw["WinScore"]);
                    int LoseScore = Convert.ToInt32(raw["LoseScore"]);
                    int Level = Convert.ToInt32(raw["Level"]);
                    int Force = Convert.ToInt32(raw["Force"]);
                    string Name = Convert.ToString(raw["Name"]);
                    string GuildName = Convert.ToString(raw["GuildName"]);
                    string GuildIcon = Convert.ToString(raw["GuildIcon"]);
                    string GuildFrame = Convert.ToString(raw["GuildFrame"]);
                    // An empty opponent name falls back to the same system name sent in the
                    // request.
                    if (Name == string.Empty)
                        Name = CommonData.Instance.GetSystemName();
                    string Icon = Convert.ToString(raw["Icon"]);
                    // The first two entries of Team become the two opponent heroes.
                    List<object> Team = raw["Team"] as List<object>;
                    Hero enemyhero1 = new Hero(Team[0] as Dictionary<string, object>);
                    Hero enemyhero2 = new Hero(Team[1] as Dictionary<string, object>);

                    // Icon holds a hero ID; it is mapped to the card icon name through the hero
                    // table and loaded under resoursepath.
                    _enemy_Icon.mainTexture = Resources.Load(resoursepath + CommonData.Instance.mHeroTable.GetValue<string>(Convert.ToInt32(Icon), "HeroDataCardIconName")) as Texture;
                    _enemy_Level_Text.text = Localization.Get("UI20250").Replace("%level", Convert.ToString(Level));
                    _enemy_Name.text = Name;

                    Singleton<BattleInfo>.Instance._heroForce = Force;
                    if (enemyhero1.m_iNowskin != 0)
                        enemyhero1.ChangeSKin(enemyhero1.m_iNowskin);
                    if (enemyhero2.m_iNowskin != 0)
                        enemyhero2.ChangeSKin(enemyhero2.m_iNowskin);

                    // Cleared first so the opponent team holds only the two heroes added below.
                    Singleton<BattleInfo>.Instance.PVPOpponentTeam.Clear();
                    Singleton<BattleInfo>.Instance.SetPvPOtherAttr(raw["OthreAttr"] as Dictionary<string, object>);
                    Singleton<BattleInfo>.Instance.SetEnemyHeroOtherParameter(ref enemyhero1); 
                    Singleton<BattleInfo>.Instance.SetEnemyHeroOtherParameter(ref enemyhero2);
                    Singleton<BattleInfo>.Instance.PVPOpponentTeam.Add(enemyhero1);
                    Singleton<BattleInfo>.Instance.PVPOpponentTeam.Add(enemyhero2);
                    Singleton<BattleInfo>.Instance._guildIcon = GuildIcon;
                    Singleton<BattleInfo>.Instance._guildName = GuildName;
                    Singleton<BattleInfo>.Instance._guildFrame = GuildFrame;

                    _open_Door.enabled = true;
                    _enemy_Name.gameObject.SetActiveSafe(true);
                    _enemy_Wait_Time.gameObject.SetActiveSafe(false);
                    Singleton<BattleInfo>.Instance._enemyIcon = CommonData.Instance.mHeroTable.GetValue<string>(Convert.ToInt32(Icon), "HeroDataCardIconName");
                    Singleton<BattleInfo>.Instance._enemyName = Name;
                    Singleton<BattleInfo>.Instance._enemyLevel = Level;
                    Singleton<BattleInfo>.Instance._winPoint = WinScore;
                    Singleton<BattleInfo>.Instance._losePoint = LoseScore;
                    Singleton<BattleInfo>.Instance._aramType = 1;
                    Singleton<BattleInfo>.Instance._mypoint = mypoint;
                    // Picks the player's difficulty from the first ID, in the order GetIDList
                    // returns, that the player's level reaches; if none is reached the field keeps
                    // its earlier value.
                    foreach (int keys in CommonData.Instance.mAramDifficulty.GetIDList())
                    {
                        if (Singleton<MainPlayer>.Instance.Level >= keys)
                        {
                            Singleton<BattleInfo>.Instance.m_aramDifficulty = CommonData.Instance.mAramDifficulty.GetValue<int>(keys, "Difficulty");
                            break;
                        }

                    }

                    // Same lookup for the opponent, using the level from the server answer.
                    foreach (int keys in CommonData.Instance.mAramDifficulty.GetIDList())
                    {
                        if (Level >= keys)
                        {
                            Singleton<BattleInfo>.Instance.e_aramDifficulty = CommonData.Instance.mAramDifficulty.GetValue<int>(keys, "Difficulty");
                            break;
                        }

                    }


                    // Cooldown bookkeeping: a known hero gets its count raised by one, then
                    // UnLockTime is set to now (UTC) plus getTotalSeconds for the new count; an
                    // unknown hero gets a fresh entry built with the ARAMHeroCD setting.
                    if (Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict.ContainsKey(_choice1.getHero()))
                    {
                        int heroid = _choice1.getHero();
                        Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict[heroid].count += 1;
                        long timetotal = Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict[heroid].getTotalSeconds();
                        Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict[heroid].UnLockTime = System.DateTime.UtcNow.AddSeconds(timetotal);
                    }
                    else
                    {
                        int heroid = _choice1.getHero();
                        AramHero m = new AramHero(heroid, 0, 1, 1, int.Parse(CommonData.Instance.GetSetting("ARAMHeroCD")));
                        Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict.Add(heroid, m);
                    }
                    // A second slot hero of 0 means the slot is empty, so no cooldown is recorded
                    // for it.
                    if (_choice2.getHero() != 0)
                    {
                        if (Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict.ContainsKey(_choice2.getHero()))
                        {
                            int heroid = _choice2.getHero();
                            Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict[heroid].count += 1;
                            long timetotal = Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict[heroid].getTotalSeconds();
                            Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict[heroid].UnLockTime = System.DateTime.UtcNow.AddSeconds(timetotal);
                        }
                        else
                        {
                            int heroid = _choice2.getHero();
                            AramHero m = new AramHero(heroid, 0, 1, 1, int.Parse(CommonData.Instance.GetSetting("ARAMHeroCD")));
                            Singleton<MainPlayer>.Instance.aramManger.aramRankHeroDict.Add(heroid, m);
                        }
                    }
                    // Started by name so that OnUndo can stop it by the same name.
                    StartCoroutine("timestop");
                }, null);

            }
        }
    }

    /// <summary>
    /// 暫停時間
    /// </summary>
    /// <returns></returns>
    IEnumerator timestop()
    {
        // Waits 1.4 seconds after the match answer before setting the team group and entering the
        // ARAM battle.
        yield return new WaitForSeconds(1.4f);
        Singleton<BattleInfo>.Instance.teamGroupID = (int)Game.UseTeamIndex.RankARAM;
        Singleton<BattleInfo>.Instance.EnterARAM();
    }

    /// <summary>
    /// Refresh callback of the first choice slot: the first two heroes of its list are spread over
    /// both slots, and if the list has fewer than two the second slot falls back to its choice UI.
    /// </summary>
    void RefreshChoice1()
    {
        bool second = false;
        for (int i = 0; i < _choice1.m_HeroList.Count; i++)
        {
            if (i == 0)
            {
                _choice1.SetHero(_choice1.m_HeroList[0]);
            }
            if (i == 1)
            {
                second = true;
                _choice2.SetHero(_choice1.m_HeroList[1]);
            }
        }
        if (second == false)
        {
            _choice2.SetChoiceUI();
        }
    }
    /// <summary>
    /// Same as RefreshChoice1, but takes the heroes from the second slot's list.
    /// </summary>
    void RefreshChoice2()
    {
        bool second = false;
        for (int i = 0; i < _choice2.m_HeroList.Count; i++)
        {
            if (i == 0)
            {
                _choice1.SetHero(_choice2.m_HeroList[0]);
            }
            if (i == 1)
            {
                second = true;
                _choice2.SetHero(_choice2.m_HeroList[1]);
            }
        }
        if (second == false)
        {
            _choice2.SetChoiceUI();
        }
    }

    /// <summary>
    /// 介面按鈕控制
    /// </summary>
    /// <param name="state"></param>
    void BottonControl(bool state)
    {
        // Turns the five side buttons' colliders on or off together; the match callback calls this
        // with true.
        _reward_Btn.collider.enabled = state;
        _rule_Btn.collider.enabled = state;
        _rank_Btn.collider.enabled = state;
        _log_Btn.collider.enabled = state;
        _store_Btn.collider.enabled = state;
    }

    /// <summary>
    /// 設置UI數據
    /// </summary>
    /// <param name="r">Rank</param>
    /// <param name="p">Point</param>
    /// <param name="t">Time</param>
    /// <param name="log">Log</param>
    /// <param name="grounp">Grounp</param>
    public void SettingUI(int r, int p, int t, List<object> log, int grounp)
    {
        // Only the chosen medal is switched on, and the others are left as they are; any group
        // outside 0 to 3 shows the copper medal.
        switch (grounp)
        {
            case 0:
                _rankCopper.SetActiveSafe(true);
                break;
            case 1:
                _rankSilver.SetActiveSafe(true);
                break;
            case 2:
                _rankGold.SetActiveSafe(true);
                break;
            case 3:
                _rankDiamond.SetActiveSafe(true);
                break;
            default:
                _rankCopper.SetActiveSafe(true);
                break;
        }
        mypoint = p;
        // A rank of 0 means unranked: the chain label is cleared and the UI20255 text is shown
        // instead.
        if (r != 0)
        {
            _my_Rank.gameObject.SetActiveSafe(false);
            _chainlabel.SetText(Convert.ToString(r));
            // Ranks of six digits or more, from 100000 up, are shrunk to 85% so they fit.
            if (r > 99999)
                _chainlabel.gameObject.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
        }
        else
        {
            _chainlabel.SetText(string.Empty);
            _my_Rank.gameObject.SetActiveSafe(true);
            _my_Rank.text = Localization.Get("UI20255");
        }
        _my_Point.text = Localization.Get("UI20239").Replace("%point", Convert.ToString(p));
        setRanking();
        // t is the number of seconds left in the season; a positive value starts the Update
        // countdown, and otherwise the static UI20240 text is shown.
        if (t > 0)
        {
            refreshtime = true;
            endTime = System.DateTime.UtcNow.AddSeconds(Convert.ToInt32(t));
        }
        else
        {
            _time_Label.text = Localization.Get("UI20240");
        }

        // Each handler's closure keeps the log, grounp, p and r values passed to this call.
        _log_Btn.onClick.Add(new EventDelegate(() =>
        {
            var instance = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIPVPLog", true, false, false, false);
            if (instance != null)
            {
                var log1 = instance.GetComponent<UIPVPLog>();
                log1.Init(log, Localization.Get("UI20237"));
            }
        }));
        _reward_Btn.onClick.Add(new EventDelegate(() =>
        {
            var instance = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIAramReward", true, false, false, false);
            if (instance != null)
            {
                var reward = instance.GetComponent<UIAramReward>();
                reward.Init(UIAramReward.UIType.Single);
            }
        }));
        _rule_Btn.onClick.Add(new EventDelegate(() =>
        {
            var instance = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIAramRule", true, true, false, false);
            if (instance != null)
            {
                var instantiate = instance.GetComponent<UIAramRule>();
                instantiate.SettingUI(grounp, p, r);
            }
        }));
        _store_Btn.onClick.Add(new EventDelegate(() =>
        {
            var instance = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Shop/UIShop", true, true, false, false);
            if (instance != null)
            {
                var list = instance.GetComponent<UIShop>();
                list.Init(UIShop.SHOPINDEX.AramShop);
            }
        }));
        _rank_Btn.onClick.Add(new EventDelegate(() =>
        {
            // The ranking window opens only after GetRanking has finished and run its callback.
            Singleton<MainPlayer>.Instance.GetRanking(Ranking.Type.Pvp, true, true, () =>
            {
                var instance = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Ranking/UIRanking", true, true, false, false);
            });
        }));
    }
    public override void Initialize()
    {
        _enemy_UI.SetActiveSafe(false);
        _onSearchUI.SetActiveSafe(false);
        _open_Door.enabled = false;
        _enemy_Wait_Time.gameObject.SetActiveSafe(false);
        _enemy_Name.gameObject.SetActiveSafe(false);

        // The search panel is drawn above both hero panels, and both hero panels are drawn one
        // level above the window.
        _search_Panel.depth = Depth + 2;
        _hero_Panel1.depth = Depth + 1;
        _hero_Panel2.depth = Depth + 1;
        _Enter_Fight_Btn.onClick.Add(new EventDelegate(() =>
        {
            // A search starts only if the first choice slot passes CheckUseing; otherwise the
            // UI20253 alert is shown.
            if (_choice1.CheckUseing())
            {
                Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_AramRank_Search", 0f, true);
                Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_AramRank_Open", 0f, false);
                _onSearchUI.SetActiveSafe(true);
                // The wait is drawn once per press; startwaittime uses the local clock, which
                // Update compares against.
                waittime = SearchWaitTime();
                startwaittime = System.DateTime.Now;
                startwait = true;
                searchstate = true;

                _enemy_Wait_Time.gameObject.SetActiveSafe(true);
                // Hidden here and shown again by ResetSearch.
                Singleton<CUIManager>.Instance.HideTopZshift();
            }
            else
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(( Localization.Get("UI20253") ));
            }
        }));
        _CanCel_Fight_Btn.onClick.Add(new EventDelegate(ResetSearch));
        // Each slot gets the refresh callback that spreads its hero list over both slots, and both
        // use the RankARAM team index.
        _choice1.Init(RefreshChoice1, Game.UseTeamIndex.RankARAM);
        _choice2.Init(RefreshChoice2, Game.UseTeamIndex.RankARAM);
    }

    // Ends a search, from the cancel button or a refused enter request, so another can start.
    private void ResetSearch()
    {
        // Undoes the search state that the enter button and the enter request set, so the cancel
        // button, the sound and the top bar return to their idle state.
        Singleton<GameSoundManager>.Instance.StopSound("UI_AramRank_Search", "Sound/UI/", 0f);
        _onSearchUI.SetActiveSafe(false);
        _CanCel_Fight_Btn.gameObject.SetActiveSafe(true);
        Singleton<CUIManager>.Instance.ShowTopZshift();
        startwait = false;
        canEnter = false;
        cannotcancel = false;
        searchstate = true;
    }

    private int SearchWaitTime()
    {
        // DayOfWeek converts to 0 for Sunday through 6 for Saturday, which is compared with each
        // row's Day column.
        int iday = System.Convert.ToInt32(System.DateTime.Now.DayOfWeek);
        int ihour = System.DateTime.Now.Hour;
        // If no row matches the current day and hour, the search lasts 60 seconds.
        int time = 60;
        foreach (int key in CommonData.Instance.mAramWaitTable.GetIDList())
        {
            if (CommonData.Instance.mAramWaitTable.GetValue<int>(key, "Day") == iday)
            {
                // StartHour is inclusive and EndHour exclusive: a row with 18 and 22 covers 18:00
                // to 21:59.
                if (ihour >= CommonData.Instance.mAramWaitTable.GetValue<int>(key, "StartHour") && ihour < CommonData.Instance.mAramWaitTable.GetValue<int>(key, "EndHour"))
                {
                    int small = CommonData.Instance.mAramWaitTable.GetValue<int>(key, "MinSec");
                    int big = CommonData.Instance.mAramWaitTable.GetValue<int>(key, "MaxSec");
                    // Unity's integer Random.Range excludes the maximum, so MinSec 30 and MaxSec
                    // 60 give 30 to 59 seconds; the first matching row wins.
                    time = UnityEngine.Random.Range(small, big);
                    break;
                }
            }
        }
        return time;
    }
    /// <summary>
    /// Fills the three top-ranking slots from entries 0 to 2 of aramNormalRanking; a null entry
    /// shows that slot's no-ranking placeholder instead, and each icon ID is turned into an icon
    /// name by HeroIDtoIcon.
    /// </summary>
    private void setRanking()
    {
        //Player 1
        if (Singleton<MainPlayer>.Instance.aramManger.aramNormalRanking[0] != null)
        {
            // Only the first slot formats its level with the UI20250 text; slots two and three
            // show the raw value.
            var val = Singleton<MainPlayer>.Instance.aramManger.aramNormalRanking[0] as Dictionary<string, object>;
            _rank_Name1.text = Convert.ToString(Convert.ToString(val["Name"]));
            _rank_Level1.text = Localization.Get("UI20250").Replace("%level", Convert.ToString(Convert.ToString(val["Level"])));
            _rank_Point1.text = Convert.ToString(Convert.ToString(val["Score"]));
            _player_Icon1.mainTexture = Resources.Load(resoursepath + CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(val["Icon"]))) as Texture;
            _get_Ranking1.SetActiveSafe(true);
            _no_Ranking1.SetActiveSafe(false);

        }
        else
        {
            _get_Ranking1.SetActiveSafe(false);
            _no_Ranking1.SetActiveSafe(true);
        }

        //Player 2
        if (Singleton<MainPlayer>.Instance.aramManger.aramNormalRanking[1] != null)
        {
            var val = Singleton<MainPlayer>.Instance.aramManger.aramNormalRanking[1] as Dictionary<string, object>;
            _rank_Name2.text = Convert.ToString(Convert.ToString(val["Name"]));
            _rank_Level2.text = Convert.ToString(Convert.ToString(val["Level"]));
            _rank_Point2.text = Convert.ToString(Convert.ToString(val["Score"]));
            _player_Icon2.mainTexture = Resources.Load(resoursepath + CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(val["Icon"]))) as Texture;
            _get_Ranking2.SetActiveSafe(true);
            _no_Ranking2.SetActiveSafe(false);
        }
        else
        {
            _get_Ranking2.SetActiveSafe(false);
            _no_Ranking2.SetActiveSafe(true);
        }

        //Player 3
        if (Singleton<MainPlayer>.Instance.aramManger.aramNormalRanking[2] != null)
        {
            var val = Singleton<MainPlayer>.Instance.aramManger.aramNormalRanking[2] as Dictionary<string, object>;
            _rank_Name3.text = Convert.ToString(Convert.ToString(val["Name"]));
            _rank_Level3.text = Convert.ToString(Convert.ToString(val["Level"]));
            _rank_Point3.text = Convert.ToString(Convert.ToString(val["Score"]));
            _player_Icon3.mainTexture = Resources.Load(resoursepath + CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(val["Icon"]))) as Texture;
            _get_Ranking3.SetActiveSafe(true);
            _no_Ranking3.SetActiveSafe(false);
        }
        else
        {
            _get_Ranking3.SetActiveSafe(false);
            _no_Ranking3.SetActiveSafe(true);
        }
    }
    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIAramRank";
    }
    /// <summary>
    /// Always returns true. Once the enter request has gone out, the window stays open unless the
    /// server answers with an error. Otherwise it closes only while searchstate is true, which a
    /// successful match clears.
    /// </summary>
    public override bool OnUndo()
    {
        // The search loop sound is stopped first, whichever branch follows.
        Singleton<GameSoundManager>.Instance.StopSound("UI_AramRank_Search", "Sound/UI/", 0f);
        if (cannotcancel == true)
            return true;
        if (searchstate == true)
        {
            StopCoroutine("timestop");
            OnClose();
        }
        return true;
    }
}
