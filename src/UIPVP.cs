/*
 * Drives the arena screen. It shows the defending team and its total power, the opponents filled
 * from server data, the remaining attempts, the cooldown before the next fight and a countdown to
 * the daily end hour. Update keeps a small mode in the type field that decides what the single
 * ResetBtn does: refresh opponents, pay to clear the cooldown, or pay for more attempts.
 * FunctionBtn dispatches on that mode. Each purchase goes through a confirm dialog, a gem check
 * and a server request. On success it updates the MainPlayer counters, the next price and the
 * local cooldown. Initialize builds the hero icons, price lists and end time that the other
 * methods rely on.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPVP : CUIWindow
{
    /// <summary>
    /// Holds the three icons created in Initialize, indexed by defending-team slot; refreshDefTeam
    /// reads indices 0 to 2, so they must exist first.
    /// </summary>
    public List<UIHeroIcon> DefHeroTeam = new List<UIHeroIcon>();
    public UIButton RuluBtn;
    public UIButton RankBtn;
    public UIButton TeamBtn;
    public UIButton LogBtn;
    public UIButton ShopBtn;
    public UIButton RewardBtn;
    public GameObject Hint;
    public UIButton ResetBtn;
    public UILabel Resetlb;
    public UILabel Times;
    public UILabel PVPCDTime;
    public UILabel Ranklb;
    public UILabel Powerlb;
    public UILabel Costlb;
    public UILabel EndTimelb;
    public UIPanel BGtexture;
    public UIPanel window;
    /// <summary>
    /// Must hold at least as many entries as the opponent array the server returns, since
    /// setOpponentData indexes it by array position.
    /// </summary>
    public List<PVPOpponent> OpponentList = new List<PVPOpponent>();
    /// <summary>
    /// Passed unchanged to the log window when OnLogBtn opens it.
    /// </summary>
    public List<object> Loglist = new List<object>();
    /// <summary>
    /// Reward items handed to the rules window by OnRuluBtn.
    /// </summary>
    public List<Item> getItem = new List<Item>();
    /// <summary>
    /// Cooldown length in seconds last given to setCdTime, zero when no cooldown is set.
    /// </summary>
    public int second;
    /// <summary>
    /// Gem price of the next attempt purchase, taken from buyTimesCostlist at index pvpResetCount
    /// and clamped to the last entry.
    /// </summary>
    private int buyTimesCost;
    /// <summary>
    /// Gem price of the next cooldown clear, taken from resetCDCostlist at index pvpResetCDCount
    /// and clamped to the last entry.
    /// </summary>
    private int buyResetCDCost;
    private List<object> buyTimesCostlist = new List<object>();
    private List<object> resetCDCostlist = new List<object>();
    /// <summary>
    /// Local clock moment when the fight cooldown ends; timer holds its distance from now.
    /// </summary>
    private DateTime CDTime = new DateTime();
    /// <summary>
    /// Remaining cooldown. Update only recomputes it while it is positive, so setCdTime must seed
    /// it before a new countdown can show.
    /// </summary>
    private TimeSpan timer = new TimeSpan();
    /// <summary>
    /// Next arena end time in server time; Update moves it forward a day each time it is reached.
    /// </summary>
    private DateTime EndTime = new DateTime();
    private TimeSpan endTimer = new TimeSpan();
    /// <summary>
    /// Current mode of ResetBtn, set by Update and read by the click handler at click time.
    /// </summary>
    private Btntype type;
    /// <summary>
    /// False while a fight cooldown runs; OnBattleBtn then offers a cooldown purchase instead of a
    /// fight.
    /// </summary>
    private bool IsOpen = true;
    /// <summary>
    /// Remaining attempts, clamped to zero by setTimes.
    /// </summary>
    private int usetimes;
    private string resetOpponentText = string.Empty;
    private string resetCDTimeText = string.Empty;
    private string resetCountText = string.Empty;

    /// <summary>
    /// Chooses the ResetBtn mode in priority order: out of attempts, then cooldown running, then
    /// idle. The first and last branches write labels only when the mode changes, while the
    /// cooldown branch rewrites them every frame.
    /// </summary>
    private void Update()
    {
        // Having no attempts left outranks any cooldown, so in this branch the button sells
        // attempts whatever timer holds.
        if (this.usetimes <= 0)
        {
            if (this.type != Btntype.resetTimes)
            {
                this.type = Btntype.resetTimes;
                this.Costlb.transform.parent.gameObject.SetActiveSafe(true);
                this.Costlb.text = this.buyTimesCost.ToString();
                this.PVPCDTime.text = "00:00";
                this.Resetlb.text = this.resetCountText;
            }
        }
        else if (timer.TotalMilliseconds > 0.0)
        {
            this.IsOpen = false;
            // Example: CDTime 90 seconds ahead shows 01:30. Once CDTime passes, timer drops to
            // zero or below, and the next frame takes the idle branch.
            this.timer = CDTime - DateTime.Now;
            this.PVPCDTime.text = string.Format("{0:D2}:{1:D2}", timer.Minutes, timer.Seconds);
            // When the PVPNoCDTime VIP service returns 1, the button sells a cooldown clear and
            // shows its cost. Otherwise the cost is hidden and the button refreshes opponents.
            if (Singleton<MainPlayer>.Instance.GetVIPService<int>("PVPNoCDTime") == 1)
            {
                this.type = Btntype.resetCDtime;
                this.Costlb.transform.parent.gameObject.SetActiveSafe(true);
                this.Costlb.text = this.buyResetCDCost.ToString();
                this.Resetlb.text = this.resetCDTimeText;
            }
            else
            {
                this.Costlb.transform.parent.gameObject.SetActiveSafe(false);
                this.type = Btntype.refreshOpponent;
                this.Resetlb.text = this.resetOpponentText;
            }
        }
        else
        {
            this.IsOpen = true;
            if (this.type != Btntype.refreshOpponent)
            {
                this.PVPCDTime.text = "00:00";
                this.Costlb.transform.parent.gameObject.SetActiveSafe(false);
                this.type = Btntype.refreshOpponent;
                this.Resetlb.text = this.resetOpponentText;
            }
        }
        // The end countdown uses server time, unlike the cooldown, which uses the local clock.
        endTimer = EndTime - Singleton<Main>.Instance.ServerTime;
        this.EndTimelb.text = string.Format("{0:D2}:{1:D2}:{2:D2}", endTimer.Hours, endTimer.Minutes, endTimer.Seconds);
        // Moving EndTime forward once it is reached keeps the countdown positive and restarts it
        // at about 24 hours.
        if (Singleton<Main>.Instance.ServerTime >= EndTime)
        {
            EndTime = EndTime.AddDays(1.0);
        }
    }

    public override void Initialize()
    {
        GameObject gameObject1 = base.gameObject.transform.FindChild("Center/Top/Team").gameObject;
        // Creates three hero icons under Center/Top/Team before refreshDefTeam fills them, then
        // asks the grid to lay them out again.
        for (int index = 0; index < 3; ++index)
        {
            GameObject child = NGUITools.AddChild(gameObject1, Resources.Load("UILocal/Common/HeroIcon") as GameObject);
            this.DefHeroTeam.Add(child.GetComponent<UIHeroIcon>());
        }
        gameObject1.GetComponent<UIGrid>().repositionNow = true;
        this.refreshDefTeam();
        this.Hint.SetActiveSafe(Singleton<MainPlayer>.Instance.ShowPvPHint);
        this.TeamBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.onTeamBtn)));
        this.RuluBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnRuluBtn)));
        this.RewardBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnRewardBtn)));
        this.RankBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnRankBtn)));
        this.LogBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnLogBtn)));
        this.ShopBtn.onClick.Clear();
        this.ShopBtn.onClick.Add(new EventDelegate((EventDelegate.Callback)(() =>
        {
            this.Hide();
            this.OnShopClick(4);
        })));
        int depth = this.GetComponent<UIPanel>().depth;
        // Both settings are read as lists of prices, indexed by how many of that purchase were
        // already made.
        CJsonValue cjsonValue = new CJsonValue(CommonData.Instance.GetSetting("PVPResetCountCost"));
        this.buyTimesCostlist = cjsonValue.GetList();
        cjsonValue = new CJsonValue(CommonData.Instance.GetSetting("PVPResetCDCost"));
        this.resetCDCostlist = cjsonValue.GetList();
        // Picks the price of the next purchase: the index is the count already bought, clamped to
        // the last entry. Example: a list of 10, 20, 50 with 5 bought gives 50. An empty list, or
        // a price outside the Int16 range, throws here.
        if (Singleton<MainPlayer>.Instance.pvpResetCDCount >= this.resetCDCostlist.Count)
            this.buyResetCDCost = Convert.ToInt16(this.resetCDCostlist[this.resetCDCostlist.Count - 1]);
        else
            this.buyResetCDCost = Convert.ToInt16(this.resetCDCostlist[Singleton<MainPlayer>.Instance.pvpResetCDCount]);
        if (Singleton<MainPlayer>.Instance.pvpResetCount >= this.buyTimesCostlist.Count)
            this.buyTimesCost = Convert.ToInt16(this.buyTimesCostlist[this.buyTimesCostlist.Count - 1]);
        else
            this.buyTimesCost = Convert.ToInt16(this.buyTimesCostlist[Singleton<MainPlayer>.Instance.pvpResetCount]);
        this.resetOpponentText = Localization.Get("UI20218");
        this.resetCDTimeText = Localization.Get("UI20225");
        this.resetCountText = Localization.Get("UI20226");
        // The lambda reads this.type when clicked, not when registered, so the button follows the
        // mode Update last chose.
        this.ResetBtn.onClick.Add(new EventDelegate((EventDelegate.Callback)(() => this.FunctionBtn(this.type))));
        // The background and window panels sit one and two steps above this panel's depth, so they
        // draw over it.
        this.BGtexture.depth = depth + 1;
        this.window.depth = depth + 2;
        this.setTimes();
        // PVPEndTime is an hour of the day. Example: setting 22 at server time 23:30 gives today
        // 22:00, which has already passed, so EndTime moves to tomorrow 22:00 and endTimer starts
        // at 22:30:00.
        TimeSpan timeSpan = new TimeSpan(int.Parse(CommonData.Instance.GetSetting("PVPEndTime")), 0, 0);
        this.EndTime = new DateTime(Singleton<Main>.Instance.ServerTime.Year, Singleton<Main>.Instance.ServerTime.Month, Singleton<Main>.Instance.ServerTime.Day, int.Parse(CommonData.Instance.GetSetting("PVPEndTime")), 0, 0);
        if (Singleton<Main>.Instance.ServerTime.TimeOfDay > timeSpan)
            EndTime = EndTime.AddDays(1.0);
        endTimer = EndTime - Singleton<Main>.Instance.ServerTime;
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/PVP/UIPVP";
    }

    /// <summary>
    /// Closes the window and reports the back action as handled.
    /// </summary>
    public override bool OnUndo()
    {
        this.OnClose();
        return true;
    }

    /// <summary>
    /// Hides this window and opens the team editor in set-group mode, with refreshDefTeam as the
    /// callback so the icons and power update after editing.
    /// </summary>
    private void onTeamBtn()
    {
        this.Hide();
        GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITeam", true, true, false, false);
        if (gameObject == null)
            return;
        UITeam component = gameObject.GetComponent<UITeam>();
        component.levelID = 90013;
        component.m_bFadeOutBGM = false;
        component.Init(1, 0, (Action)(() => this.refreshDefTeam()), UITeam.UIType.SetGroup, null);
    }

    /// <summary>
    /// Fills the three icons from team 1 of MainPlayer and hides empty slots. Power is the sum of
    /// Power plus GetOtherAddPower over the heroes present. Example: heroes of 1000+50 and 800+0
    /// give 1850.
    /// </summary>
    private void refreshDefTeam()
    {
        int num1 = 0;
        int num2 = 0;
        for (int index = 0; index < 3; ++index)
        {
            if (Singleton<MainPlayer>.Instance.GetTeamMember(1, index) != null)
            {
                Hero teamMember = Singleton<MainPlayer>.Instance.GetTeamMember(1, index);
                this.DefHeroTeam[index].Init(teamMember, (Action)null, UIHeroIcon.Type.eNormal);
                num2 += teamMember.Power + teamMember.GetOtherAddPower();
            }
            else
            {
                ++num1;
                this.DefHeroTeam[index].SetType(UIHeroIcon.Type.eHide);
            }
        }
        this.Powerlb.text = num2.ToString();
        // Only a fully empty team triggers the prompt; one hero is enough to skip it.
        if (num1 != 3)
            return;
        this.fristTimeSetDefTeam();
    }

    /// <summary>
    /// Shows a message whose confirm action hides this window and opens the team editor, again with
    /// refreshDefTeam as callback, so a team chosen there is shown on return.
    /// </summary>
    private void fristTimeSetDefTeam()
    {
        Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI20229"), new EventDelegate((EventDelegate.Callback)(() =>
        {
            this.Hide();
            GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITeam", true, false, false, false);
            if (window == null)
                return;
            UITeam component = window.GetComponent<UITeam>();
            component.levelID = 90013;
            component.Init(1, 0, (Action)(() => this.refreshDefTeam()), UITeam.UIType.SetGroup, null);
        })));
    }

    /// <summary>
    /// Set as the start action of every shown opponent. With no attempts it offers the attempt
    /// purchase, and during a cooldown it offers the cooldown purchase. Otherwise it opens the team
    /// editor in arena mode, whose callback enters the PVP battle.
    /// </summary>
    private void OnBattleBtn()
    {
        if (this.usetimes <= 0)
        {
            this.resetCount(null);
        }
        else
        {
            if (this.IsOpen)
            {
                this.Hide();
                GameObject gameObject = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UITeam", true, true, false, false);
                if (gameObject == null)
                    return;
                gameObject.GetComponent<UITeam>().levelID = 90013;
                gameObject.GetComponent<UITeam>().Init(2, 0, (Action)(() => Singleton<BattleInfo>.Instance.EnterPVP()), UITeam.UIType.Arena, null);
            }
            else
                this.resetCDtime(null);
        }
    }

    /// <summary>
    /// Opens the rules window with the reward items, the highest rank held by MainPlayer, and the
    /// current rank copied from Ranklb into the %rank placeholder.
    /// </summary>
    private void OnRuluBtn()
    {
        GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/PVPExplain", true, false, false, false);
        if (window == null)
            return;
        UIPVPExplain component = window.GetComponent<UIPVPExplain>();
        component.Init(this.getItem);
        component.historyRanklb.text = Singleton<MainPlayer>.Instance.PVPHighestRank.ToString();
        component.nowRanklb.text = Localization.Get("UI20201").Replace("%rank", this.Ranklb.text);
    }

    /// <summary>
    /// Opens the reward window in its PVP mode.
    /// </summary>
    private void OnRewardBtn()
    {
        GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIAramReward", true, false, false, false);
        if (window == null)
            return;
        UIAramReward component = window.GetComponent<UIAramReward>();
        component.Init(UIAramReward.UIType.PVP);
    }

    public void resetOpponent()
    {
        // The collider is turned off so the button cannot send a second request while one is
        // pending. It is turned back on once the request completes.
        this.ResetBtn.collider.enabled = false;
        // An errorcode above zero shows the server msg and leaves the current opponents as they
        // are. Otherwise the data array replaces them through setOpponentData. The
        // connection-failure callback also restores the collider.
        CUIWebService.RequestWithConnectUI("arena/getopponent", string.Empty, true, true, (Action<WebService.CWebServiceResult>)(result =>
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                this.ResetBtn.collider.enabled = true;
            }
            else
            {
                List<object> data = result.jsonValue.GetMap()["data"] as List<object>;
                this.setOpponentData(data);
                this.ResetBtn.collider.enabled = true;
            }
        }), (Action<int>)(code => this.ResetBtn.collider.enabled = true), new object[0]);
    }

    /// <summary>
    /// Maps the server array onto OpponentList by position. A null entry hides that slot. Any other
    /// entry rewrites the slot's team, power, name, icon and text fields, calls Init and sets
    /// OnBattleBtn as its start action. Slots past the array's end are left untouched.
    /// </summary>
    public void setOpponentData(List<object> in_data)
    {
        for (int index = 0; index < in_data.Count; ++index)
        {
            if (in_data[index] != null)
            {
                this.OpponentList[index].gameObject.SetActiveSafe(true);
                Dictionary<string, object> dictionary = in_data[index] as Dictionary<string, object>;
                // When team is null, the slot keeps the team and power from earlier data.
                if (dictionary["team"] != null)
                {
                    this.OpponentList[index].team.Clear();
                    List<object> in_data1 = dictionary["team"] as List<object>;
                    this.OpponentList[index].power = 0;
                    // At most three heroes are read; extra team entries are ignored.
                    for (int index1 = 0; index1 < 3; ++index1)
                    {
                        if (index1 < in_data1.Count)
                        {
                            Dictionary<string, object> dictionary1 = in_data1[index1] as Dictionary<string, object>;
                            Hero hero = new Hero(Convert.ToInt32(dictionary1["id"]), Convert.ToInt32(dictionary1["rk"]), Convert.ToInt32(dictionary1["level"]), Convert.ToInt32(dictionary1["star"]));
                            hero.m_iNowskin = Convert.ToInt32(dictionary1["nowskin"]);
                            // Each hero read adds its own power, its team-level bonus, and the
                            // opponent-wide ChessBoardPower and relicPower, so those two are
                            // counted once per hero. Example: heroes of 500 and 600, bonuses 0,
                            // ChessBoardPower 100, relicPower 50 give 650 + 750 = 1400.
                            this.OpponentList[index].power += Convert.ToInt32(dictionary1["power"]);
                            this.OpponentList[index].power += hero.GetLevelTeamAddPower(Convert.ToInt32(dictionary["teamLevel"]));
                            this.OpponentList[index].power += Convert.ToInt32(dictionary["ChessBoardPower"]);
                            this.OpponentList[index].power += Convert.ToInt32(dictionary["relicPower"]);
                            this.OpponentList[index].team.Add(hero);
                        }
                    }
                }
                this.OpponentList[index].opponentID = Convert.ToInt32(dictionary["opponentID"]);
                // A negative opponentID marks an entry whose name is a localization key; other
                // entries carry the name as is.
                if (this.OpponentList[index].opponentID < 0)
                {
                    this.OpponentList[index].m_name = Localization.Get(dictionary["name"].ToString());
                }
                else
                {
                    this.OpponentList[index].m_name = dictionary["name"].ToString();
                }
                this.OpponentList[index].iconName = CommonData.Instance.HeroIDtoIcon(Convert.ToInt32(dictionary["iconName"]));
                this.OpponentList[index].pvpRank = dictionary["pvpRank"].ToString();
                this.OpponentList[index].rank = dictionary["rank"].ToString();
                this.OpponentList[index].guildName = dictionary["guildName"].ToString();
                this.OpponentList[index].winCount = dictionary["winCount"].ToString();
                this.OpponentList[index].Init();
                this.OpponentList[index].start = new Action(this.OnBattleBtn);
            }
            else
                this.OpponentList[index].gameObject.SetActiveSafe(false);
        }
    }

    /// <summary>
    /// Opens the ranking window from GetRanking's completion callback, not directly on click.
    /// </summary>
    private void OnRankBtn()
    {
        Singleton<MainPlayer>.Instance.GetRanking(1, true, true, (Action)(() =>
        {
            GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Ranking/UIRanking", true, true, false, false);
        }), string.Empty);
    }

    /// <summary>
    /// Sends arena/updatelog, and when errorcode is not above zero opens the log window filled from
    /// Loglist rather than from this response. The window gets resetCDtime and resetCount so it can
    /// run the same purchases. Opening it also clears the PvP hint flag and its indicator.
    /// </summary>
    private void OnLogBtn()
    {
        CUIWebService.RequestWithConnectUI("arena/updatelog", string.Empty, true, true, (Action<WebService.CWebServiceResult>)(result =>
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
            }
            else
            {
                GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIPVPLog", true, false, false, false);
                if (window == null)
                    return;
                UIPVPLog component = window.GetComponent<UIPVPLog>();
                component.IsPVP = true;
                component.Init(this.Loglist, string.Empty);
                component.resetCDtime = new Action<Action>(this.resetCDtime);
                component.resetCount = new Action<Action>(this.resetCount);
                Singleton<MainPlayer>.Instance.ShowPvPHint = false;
                this.Hint.SetActiveSafe(Singleton<MainPlayer>.Instance.ShowPvPHint);
                Singleton<CUIManager>.Instance.UpdateHintUI(HintType.ePvP);
            }
        }), (Action<int>)null, new object[0]);
    }

    /// <summary>
    /// Opens the shop window and initializes it with the given shop number; the shop button hides
    /// this window and passes 4.
    /// </summary>
    private void OnShopClick(int ShopNum)
    {
        Debug.Log((object)("Open Shop = " + ShopNum.ToString()));
        GameObject window = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Shop/UIShop", true, true, false, false);
        if (window == null)
            return;
        UIShop component = window.GetComponent<UIShop>();
        component.Init(ShopNum);
    }

    /// <summary>
    /// Starts or ends the fight cooldown on the local clock. A positive count sets CDTime and timer
    /// and blocks fighting, so Update shows the countdown. Example: 90 gives 01:30. Zero or less
    /// sets CDTime to now and hides the cost but leaves timer as is. The next Update then
    /// recomputes timer to zero or below, and the cooldown ends the frame after.
    /// </summary>
    public void setCdTime(int second)
    {
        if (second <= 0)
        {
            this.second = 0;
            this.Costlb.transform.parent.gameObject.SetActiveSafe(false);
            this.CDTime = DateTime.Now;
        }
        else
        {
            this.second = second;
            this.CDTime = DateTime.Now.AddSeconds((double)this.second);
            this.timer = CDTime - DateTime.Now;
            this.IsOpen = false;
        }
    }

    /// <summary>
    /// Runs the action for the given mode; ResetBtn passes the current type.
    /// </summary>
    public void FunctionBtn(Btntype type)
    {
        switch (type)
        {
            case Btntype.refreshOpponent:
                this.resetOpponent();
                break;
            case Btntype.resetCDtime:
                this.resetCDtime(null);
                break;
            case Btntype.resetTimes:
                this.resetCount(null);
                break;
        }
    }

    /// <summary>
    /// Sells a cooldown clear for buyResetCDCost gems. Without the VIP service it shows the VIP
    /// dialog instead. Otherwise a confirm dialog leads to a gem check, then to arena/resetCD with
    /// count set to one more than the clears already bought.
    /// </summary>
    private void resetCDtime(Action callBack = null)
    {
        string text = string.Format(Localization.Get("UI20228"), (object)this.buyResetCDCost.ToString());
        if (Singleton<MainPlayer>.Instance.GetVIPService<int>("PVPNoCDTime") == 0)
        {
            Singleton<CUIManager>.Instance.ShowVIPDialog("PVPNoCDTime", Localization.Get("UI100006"), true);
        }
        else
        {
            Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, text, new EventDelegate((EventDelegate.Callback)(() =>
            {
                if (Singleton<MainPlayer>.Instance.Gem < (ulong)this.buyResetCDCost)
                {
                    Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                }
                else
                {
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("count", (Singleton<MainPlayer>.Instance.pvpResetCDCount + 1).ToString());
                    string url = "arena/resetCD";
                    string data = Json.Serialize(dictionary);
                    CUIWebService.RequestWithConnectUI(url, data, true, true, (Action<WebService.CWebServiceResult>)(result =>
                    {
                        if (result.jsonValue.Get<int>("errorcode") > 0)
                        {
                            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                        }
                        else
                        {
                            // On success the local count, gems and next price are updated, the
                            // cooldown ends, and callBack runs last, only after success.
                            ++Singleton<MainPlayer>.Instance.pvpResetCDCount;
                            Singleton<MainPlayer>.Instance.ChangeGem(0, Convert.ToUInt32(this.buyResetCDCost));
                            // The next price uses the new count, clamped to the last list entry as
                            // in Initialize.
                            this.buyResetCDCost = Convert.ToInt16(this.resetCDCostlist[Math.Min(Singleton<MainPlayer>.Instance.pvpResetCDCount, this.resetCDCostlist.Count - 1)]);
                            Singleton<MainPlayer>.Instance.fnUpdateUI();
                            this.setCdTime(0);
                            // Stores the current time as the saved cooldown end, under a key
                            // unique to the player.
                            PlayerPrefs.SetString("PVPCDTime" + Singleton<Main>.Instance.PlayerUniqueLabel, Convert.ToString(GLib.GUtTime.DataTimeToUnixTime(DateTime.Now.AddSeconds(0.0))));
                            PlayerPrefs.Save();
                            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.ePvP);
                            if (callBack == null)
                                return;
                            callBack();
                        }
                    }), (Action<int>)null, new object[0]);
                }
            })), null, null);
        }
    }

    /// <summary>
    /// Sells a fresh set of attempts for buyTimesCost gems. Once the purchases already made reach
    /// the VIP PVPCount limit, it shows the VIP dialog. Otherwise the confirm text shows the price
    /// and the purchases made against that limit. The gem check and the arena/resetCount request
    /// then follow the same path as resetCDtime.
    /// </summary>
    private void resetCount(Action callBack = null)
    {
        if (Singleton<MainPlayer>.Instance.pvpResetCount >= Singleton<MainPlayer>.Instance.GetVIPService<int>("PVPCount"))
        {
            Singleton<CUIManager>.Instance.ShowVIPDialog("PVPCount", string.Empty, true);
        }
        else
        {
            string str = Singleton<CUIManager>.Instance.greenlb;
            if (Singleton<MainPlayer>.Instance.pvpResetCount >= Singleton<MainPlayer>.Instance.GetVIPService<int>("PVPCount"))
                str = Singleton<CUIManager>.Instance.redlb;
            string text = string.Format(Localization.Get("UI20227"), (object)this.buyTimesCost.ToString(), (object)(str + Singleton<MainPlayer>.Instance.pvpResetCount.ToString()), (object)(Singleton<MainPlayer>.Instance.GetVIPService<string>("PVPCount") + "[-]"));
            Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, string.Empty, text, new EventDelegate((EventDelegate.Callback)(() =>
            {
                if (Singleton<MainPlayer>.Instance.Gem < (ulong)this.buyTimesCost)
                {
                    Singleton<CUIManager>.Instance.ShowNoGemDialog(this);
                }
                else
                {
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("count", (Singleton<MainPlayer>.Instance.pvpResetCount + 1).ToString());
                    string url = "arena/resetCount";
                    string data = Json.Serialize(dictionary);
                    CUIWebService.RequestWithConnectUI(url, data, true, true, (Action<WebService.CWebServiceResult>)(result =>
                    {
                        if (result.jsonValue.Get<int>("errorcode") > 0)
                        {
                            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                        }
                        else
                        {
                            // Success sets MainPlayer.PVPCount to zero, so setTimes shows full
                            // attempts again, and it also ends any cooldown.
                            ++Singleton<MainPlayer>.Instance.pvpResetCount;
                            Singleton<MainPlayer>.Instance.PVPCount = 0;
                            Singleton<MainPlayer>.Instance.ChangeGem(0, Convert.ToUInt32(this.buyTimesCost));
                            this.buyTimesCost = Convert.ToInt16(this.buyTimesCostlist[Math.Min(Singleton<MainPlayer>.Instance.pvpResetCount, this.buyTimesCostlist.Count - 1)]);
                            Singleton<MainPlayer>.Instance.fnUpdateUI();
                            this.setCdTime(0);
                            this.setTimes();
                            PlayerPrefs.SetString("PVPCDTime" + Singleton<Main>.Instance.PlayerUniqueLabel, Convert.ToString(GLib.GUtTime.DataTimeToUnixTime(DateTime.Now.AddSeconds(0.0))));
                            PlayerPrefs.Save();
                            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.ePvP);
                            if (callBack == null)
                                return;
                            callBack();
                        }
                    }), (Action<int>)null, new object[0]);
                }
            })), null, null);
        }
    }

    /// <summary>
    /// Remaining attempts are the PVPCount setting minus MainPlayer.PVPCount, clamped to zero. They
    /// are shown as remaining / total with a green tag, or with a red tag and red outline at zero.
    /// Example: a setting of 5 with 2 used shows 3 / 5, and 7 used shows 0 / 5.
    /// </summary>
    private void setTimes()
    {
        int num1 = int.Parse(CommonData.Instance.GetSetting("PVPCount"));
        this.usetimes = num1 - Singleton<MainPlayer>.Instance.PVPCount;
        string greenlb = Singleton<CUIManager>.Instance.greenlb;
        float num2 = 0.09765625f;
        Color color = new Color(0.0f, num2, 0.0f);
        if (this.usetimes <= 0)
        {
            this.usetimes = 0;
            greenlb = Singleton<CUIManager>.Instance.redlb;
            color = new Color(num2, 0.0f, 0.0f);
        }
        this.Times.text = greenlb + usetimes.ToString() + " / " + num1.ToString();
        this.Times.effectColor = color;
    }

    /// <summary>
    /// Modes of ResetBtn, chosen by Update and dispatched by FunctionBtn.
    /// </summary>
    public enum Btntype
    {
        refreshOpponent,
        resetCDtime,
        resetTimes,
    }
}
