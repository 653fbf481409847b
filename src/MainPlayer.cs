using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The signed-in player: account, level, VIP, money, stamina, items, heroes and teams, stage
/// records, and the managers of each game system. ParseLoginData fills it from the game server's
/// login reply; the systems' windows then read and change it.
/// </summary>
public class MainPlayer : Singleton<MainPlayer>
{
    /// <summary>
    /// Money kinds; each number is the money's item table ID (see MoneyTypetoTable).
    /// </summary>
    public enum EMoney
    {
        eCoin = 1,
        eGem = 2,
        eArenaCoin = 4,
        eExpeditionCoin = 5,
        eGuildCoin = 6,
        eAramCoin = 8,
        eBlackCoin = 9,
        eGachaCoin = 10,
        eDust = 12,
        eMelting = 13,
        /// <summary>
        /// Not a money: the count of kinds, and what TabletoMoneyType gives for other items.
        /// </summary>
        eCount,
    }

    #region Account
    public int AccountID;
    public string Username = string.Empty;
    public string IconHero = string.Empty;
    public int Level = 1;
    public int EXP;
    public int VIP;
    public int ChargeMoney;
    public int IsNewGuide;
    public int FirstLogin;
    public int ReNameCount;
    private bool m_bGM;
    public bool DailyGiftError;
    public bool _newLobbyTempControl;
    public Action fnUpdateUI;
    public Action fnUpdateBossUI;
    #endregion

    #region Money
    public uint Coin;
    public uint Gem;
    public uint ArenaCoin;
    public uint ExpeditionCoin;
    public uint GuildCoin;
    public uint AramCoin;
    public uint BlackCoin;
    public uint GachaCoin;
    public uint Dust;
    public uint MeltingMoney;
    #endregion

    #region Stamina and timers
    private uint m_Stamina;
    public int stamina_recovery_count;
    public uint noUpdateBossStamina;
    public int boss_stamina_recovery_count;
    public int SkillPoint = -1;
    public DateTime SkillPointTime = DateTime.UtcNow;
    public List<int> FreeStaminaRecord = new List<int>();

    private DateTime m_StaminaTime = DateTime.UtcNow;
    private DateTime m_BossStaminaTime = DateTime.UtcNow;
    private DateTime m_BlackshipTime = DateTime.UtcNow;
    private DateTime m_NormalGachaTime = DateTime.UtcNow;
    private DateTime m_GemGachaTime = DateTime.UtcNow;
    #endregion

    #region Counters of the day
    public int PVPCount;
    public int PVPHighestRank;
    public int pvpResetCount;
    public int pvpResetCDCount;
    public bool ShowPvPHint;
    public int ResetExpeditionCount;
    public int ExpeditionRecord;
    public int Respect;
    public int ReviveCount;
    public int TodayGuildActive;
    public int OldGuildID;
    public int usedFreeTalk;
    public int guildChipGiveCount;
    public int guildgiftcount;
    public int guildgiftassgin;
    public string guildgiftitem = "0";
    public bool _guildbegnotify;
    public int gachaFree;
    public int gachaone;
    public int blackshipFree;
    public int endlessLevel;
    public int endlessoldLevel;
    public int bestendlesslevel;
    public int endlesscount;
    public int endlessbuycount;
    public int teamPowerLevel;
    public int maxTeamPower;
    public int HeroCountTeamPower;
    public int GuideGiftCount;
    public int guidegiftcount;
    public int guidegiftstate;
    public string newguidepic1 = string.Empty;
    public string newguidepic2 = string.Empty;
    public bool todayGamePost;
    public bool isPrivilegeHint;
    public int m_iQuestResetType;
    #endregion

    #region Trace back event
    public bool traceBackOpen;
    public bool traceBackBuy;
    public bool traceBackReceive;
    public int traceBackCharge;
    public int traceBackDay;
    public int traceBackLevel;
    public DateTime traceBackStartTime = DateTime.UtcNow;
    public TraceBackRecord traceBackRecord = new TraceBackRecord();
    #endregion

    #region Items, heroes, teams
    private Dictionary<string, Item> m_ItemList = new Dictionary<string, Item>();
    public Dictionary<string, Item> m_newGotItemList = new Dictionary<string, Item>();
    public HeroManager Heros = new HeroManager();
    public TeamManager HeroTeam = new TeamManager();
    public List<Hero> HeroNewGuideList = new List<Hero>();
    public List<Hero> HeroShowList = new List<Hero>();
    public MercenaryManager Mercenarys = new MercenaryManager();
    #endregion

    #region Stages
    /// <summary>
    /// Level ID to its record: "Clear", "DailyClear", "DailyReset" (today's bought resets) and "Rank".
    /// </summary>
    private Dictionary<int, Dictionary<string, int>> m_StageRecord = new Dictionary<int, Dictionary<string, int>>();
    /// <summary>
    /// The cleared level IDs of each battle type; every type has a list, empty before its first clear.
    /// </summary>
    public Dictionary<Game.BattleType, List<int>> stageindex = _NewStageIndex();
    public Dictionary<int, Dictionary<int, bool>> stagestarrecord = new Dictionary<int, Dictionary<int, bool>>();
    #endregion

    #region Shops, mail, rankings
    public Dictionary<int, string> Shopcontent = new Dictionary<int, string>();
    public List<string> Storecontent = new List<string>();
    public Dictionary<string, int> Storehistory = new Dictionary<string, int>();
    public List<Mail> MailList = new List<Mail>();
    /// <summary>
    /// Whether this login's notices (the bulletin) were shown.
    /// </summary>
    public bool m_bBulletinShown = false;
    public List<GamePost> gamePostList = new List<GamePost>();
    public Dictionary<int, VipDailyInfo> VipDailyGift = new Dictionary<int, VipDailyInfo>();
    public Dictionary<string, Dictionary<int, RankBlock>> RankList = new Dictionary<string, Dictionary<int, RankBlock>>();
    public Dictionary<int, Dictionary<string, string>> Rankcontent = new Dictionary<int, Dictionary<string, string>>();
    #endregion

    #region Systems
    public GuildManager GuildInformation = new GuildManager();
    public TalkManager TalkInformation = new TalkManager();
    public QuestRecord questrecord = new QuestRecord();
    public ActivityQuestRecord activityQuestRecord = new ActivityQuestRecord();
    public StaticActivityQuest staticactivituquest = new StaticActivityQuest();
    public ActivityShop m_ActivityShop = new ActivityShop();
    public PlayerLevelGift PlayerLevelGiftData = new PlayerLevelGift();
    public GiftsManager giftManager = new GiftsManager();
    public GrowingStampRecord growingStampRecord = new GrowingStampRecord();
    public RelicRecord relicRecord = new RelicRecord();
    public ChessBoardManager ChessBoardList = new ChessBoardManager();
    public FetterManager fetterManager = new FetterManager();
    public AramManger aramManger = new AramManger();
    public ExpeditionManager expeditionManager = new ExpeditionManager();
    public FormationPVPManager FormationPVPInfor = new FormationPVPManager();
    public MineManager mineManager = new MineManager();
    public WorldBossManager worldBossManager = new WorldBossManager();
    #endregion

    #region Login reply
    /// <summary>
    /// Reads the game server's login reply. Keys absent from the reply leave their value as it
    /// is. Read: "AccountID", "Name", "Icon", "Level", "EXP", "VIP", "ChargeMoney", "NewGuide",
    /// "FirstLogin", "ReNameCount", the beginner gift's pictures "NewGuidePic1" (today's) and "NewGuidePic2"
    /// (the next one's), "GM" (1 for a game master account), the money keys "Coin", "Gem", "ArenaCoin", "ExpeditionCoin",
    /// "GuildCoin", "AramCoin", "BlackCoin", "GachaCoin", "Dust", "MeltingMoney", "Stamina" with
    /// "Staminatimer", "SkillPoint" with "SkillPointTimer", "PVPCount", "PVPHighestRank",
    /// "ExpeditionRecord", the expedition's levels "ExpeditionLevel" (a list, three a map) and its
    /// "ExpeditionDifficulty", "TeamPowerLevel", "Items" (list of {"itemID", "amount"}), "Heros"
    /// (list of hero maps, see Hero), "Teams" (map of team group ID to a list of hero IDs by
    /// slot), "Stages" (map of level ID to {"Clear", "DailyClear", "DailyReset", "Rank"}), "GamePost" (list of
    /// post maps, see GamePost, shown in their "Order") and, for a returning player, "TraceBack" (the
    /// trace back event: "Open", "Receive" and "Buy" as 0 or 1, the "Charge" baseline, the "Day"s away,
    /// the "Level" at leaving, the seconds since its start "Elapsed", and its "Record", tab to reward
    /// ID to TraceBackRecord.Result).
    /// </summary>
    public void ParseLoginData(Dictionary<string, object> data)
    {
        // A login starts with no guild known: the guild window asks the server (guild/getguildlist); its
        // notices are still to be shown.
        GuildInformation = new GuildManager();
        m_bBulletinShown = false;
        _Read(data, "AccountID", ref AccountID);
        _Read(data, "Name", ref Username);
        _Read(data, "Icon", ref IconHero);
        _Read(data, "Level", ref Level);
        _Read(data, "EXP", ref EXP);
        _Read(data, "VIP", ref VIP);
        _Read(data, "ChargeMoney", ref ChargeMoney);
        _Read(data, "NewGuide", ref IsNewGuide);
        _Read(data, "FirstLogin", ref FirstLogin);
        _Read(data, "ReNameCount", ref ReNameCount);
        _Read(data, "NewGuidePic1", ref newguidepic1);
        _Read(data, "NewGuidePic2", ref newguidepic2);
        if (data.ContainsKey("GM"))
        {
            m_bGM = Convert.ToInt32(data["GM"]) == 1;
        }
        _Read(data, "Coin", ref Coin);
        _Read(data, "Gem", ref Gem);
        _Read(data, "ArenaCoin", ref ArenaCoin);
        _Read(data, "ExpeditionCoin", ref ExpeditionCoin);
        _Read(data, "GuildCoin", ref GuildCoin);
        _Read(data, "AramCoin", ref AramCoin);
        _Read(data, "BlackCoin", ref BlackCoin);
        _Read(data, "GachaCoin", ref GachaCoin);
        _Read(data, "Dust", ref Dust);
        _Read(data, "MeltingMoney", ref MeltingMoney);
        _Read(data, "PVPCount", ref PVPCount);
        _Read(data, "PVPHighestRank", ref PVPHighestRank);
        _Read(data, "ExpeditionRecord", ref ExpeditionRecord);
        _Read(data, "TeamPowerLevel", ref teamPowerLevel);
        // The expedition's levels and their force, as the expedition's reset reply gives them (UIExpedition.RestCount).
        _Read(data, "ExpeditionLevel", expeditionManager.exLevel);
        _Read(data, "ExpeditionDifficulty", ref expeditionManager.exDifficulty);
        _Read(data, "Force", expeditionManager.exForce);
        _Read(data, "FirstLevelPower", ref expeditionManager.powerBase);
        _Read(data, "PowerAdd", ref expeditionManager.powerAdd);
        if (data.ContainsKey("Stamina"))
        {
            int timer = data.ContainsKey("Staminatimer") ? Convert.ToInt32(data["Staminatimer"]) : 0;
            SetStamina(Convert.ToUInt32(data["Stamina"]), timer);
        }
        if (data.ContainsKey("SkillPoint"))
        {
            SkillPoint = Convert.ToInt32(data["SkillPoint"]);
            int timer = data.ContainsKey("SkillPointTimer") ? Convert.ToInt32(data["SkillPointTimer"]) : 0;
            SkillPointTime = DateTime.UtcNow.AddSeconds(timer);
        }

        List<object> items = data.ContainsKey("Items") ? data["Items"] as List<object> : null;
        if (items != null)
        {
            m_ItemList.Clear();
            foreach (object o in items)
            {
                Item item = new Item(o as Dictionary<string, object>);
                if (item.Amount > 0)
                {
                    m_ItemList[item.ID] = item;
                }
            }
        }

        List<object> heros = data.ContainsKey("Heros") ? data["Heros"] as List<object> : null;
        if (heros != null)
        {
            Heros.Clear();
            foreach (object o in heros)
            {
                Heros.AddHero(new Hero(o as Dictionary<string, object>));
            }
        }

        Dictionary<string, object> teams = data.ContainsKey("Teams") ? data["Teams"] as Dictionary<string, object> : null;
        if (teams != null)
        {
            HeroTeam.m_GroupList.Clear();
            foreach (KeyValuePair<string, object> pair in teams)
            {
                int groupID = Convert.ToInt32(pair.Key);
                HeroGroup group = new HeroGroup(groupID);
                List<object> ids = pair.Value as List<object>;
                for (int i = 0; ids != null && i < ids.Count; ++i)
                {
                    group.m_Group[i] = new GroupInfo(Convert.ToInt32(ids[i]));
                }
                HeroTeam.m_GroupList[groupID] = group;
            }
        }

        Dictionary<string, object> stages = data.ContainsKey("Stages") ? data["Stages"] as Dictionary<string, object> : null;
        if (stages != null)
        {
            m_StageRecord.Clear();
            stageindex = _NewStageIndex();
            foreach (KeyValuePair<string, object> pair in stages)
            {
                Dictionary<string, int> record = new Dictionary<string, int> { { "DailyReset", 0 } };
                foreach (KeyValuePair<string, object> value in pair.Value as Dictionary<string, object>)
                {
                    record[value.Key] = Convert.ToInt32(value.Value);
                }
                int levelID = Convert.ToInt32(pair.Key);
                m_StageRecord[levelID] = record;
                _AddStageIndex(levelID);
            }
        }

        List<object> posts = data.ContainsKey("GamePost") ? data["GamePost"] as List<object> : null;
        if (posts != null)
        {
            gamePostList.Clear();
            foreach (object o in posts)
            {
                gamePostList.Add(new GamePost(o as Dictionary<string, object>));
            }
            gamePostList.Sort((x, y) => x.Order.CompareTo(y.Order));
        }

        Dictionary<string, object> traceBack = data.ContainsKey("TraceBack") ? data["TraceBack"] as Dictionary<string, object> : null;
        if (traceBack != null)
        {
            int flag = 0;
            _Read(traceBack, "Open", ref flag);
            traceBackOpen = flag == 1;
            flag = 0;
            _Read(traceBack, "Receive", ref flag);
            traceBackReceive = flag == 1;
            flag = 0;
            _Read(traceBack, "Buy", ref flag);
            traceBackBuy = flag == 1;
            _Read(traceBack, "Charge", ref traceBackCharge);
            _Read(traceBack, "Day", ref traceBackDay);
            _Read(traceBack, "Level", ref traceBackLevel);
            int elapsed = 0;
            _Read(traceBack, "Elapsed", ref elapsed);
            traceBackStartTime = DateTime.Now.AddSeconds(-elapsed);
            traceBackRecord.m_Record.Clear();
            Dictionary<string, object> tabs = traceBack.ContainsKey("Record") ? traceBack["Record"] as Dictionary<string, object> : null;
            foreach (KeyValuePair<string, object> tab in tabs ?? new Dictionary<string, object>())
            {
                Dictionary<int, int> results = new Dictionary<int, int>();
                foreach (KeyValuePair<string, object> result in tab.Value as Dictionary<string, object>)
                {
                    results[Convert.ToInt32(result.Key)] = Convert.ToInt32(result.Value);
                }
                traceBackRecord.m_Record[Convert.ToInt32(tab.Key)] = results;
            }
        }
    }

    private static void _Read(Dictionary<string, object> data, string key, ref int value)
    {
        if (data.ContainsKey(key))
        {
            value = Convert.ToInt32(data[key]);
        }
    }

    private static void _Read(Dictionary<string, object> data, string key, ref uint value)
    {
        if (data.ContainsKey(key))
        {
            value = Convert.ToUInt32(data[key]);
        }
    }

    private static void _Read(Dictionary<string, object> data, string key, ref string value)
    {
        if (data.ContainsKey(key))
        {
            value = Convert.ToString(data[key]);
        }
    }

    // A list of whole numbers, in place of the one held.
    private static void _Read(Dictionary<string, object> data, string key, List<int> values)
    {
        if (data.ContainsKey(key))
        {
            values.Clear();
            foreach (object value in data[key] as List<object>)
            {
                values.Add(Convert.ToInt32(value));
            }
        }
    }
    #endregion

    #region Account
    public int MaxEXP
    {
        get { return CommonData.Instance.mUserLevelTable.GetValue<int>(Level, "EXP"); }
    }

    public int MaxVIPLevel
    {
        get
        {
            int max = 0;
            foreach (int level in CommonData.Instance.mVIPTable.GetIDList())
            {
                max = Math.Max(max, level);
            }
            return max;
        }
    }

    public bool IsMaxVIP
    {
        get { return VIP >= MaxVIPLevel; }
    }

    /// <summary>
    /// Adds player exp, levelling up while it fills the level's exp. Each level gained gives the
    /// stamina of the user table's StaminaRecovery for the level left (see CUIManager.ShowLevelUp).
    /// </summary>
    public void AddExp(int exp)
    {
        EXP += exp;
        while (MaxEXP > 0 && EXP >= MaxEXP)
        {
            EXP -= MaxEXP;
            Stamina += CommonData.Instance.mUserLevelTable.GetValue<uint>(Level, "StaminaRecovery");
            ++Level;
        }
    }

    public int IcontoInt()
    {
        int heroID;
        int.TryParse(IconHero, out heroID);
        return heroID;
    }

    public string GetIcon()
    {
        return CommonData.Instance.HeroIDtoIcon(IcontoInt());
    }

    /// <summary>
    /// Sends the chosen icon to the server.
    /// </summary>
    public void SaveIcon()
    {
        Dictionary<string, string> param = new Dictionary<string, string>
        {
            { "icon", IconHero },
        };
        CUIWebService.RequestWithConnectUI("player/saveicon", MiniJSON.Json.Serialize(param), true, true);
    }

    /// <summary>
    /// Asks the server to rename the player, then calls onFinished.
    /// </summary>
    public void Rename(string name, Action onFinished)
    {
        // The first rename is free, each later one costs ReNameCost gems (LobbyPlayerInfoSetting
        // says so before asking).
        Dictionary<string, string> param = new Dictionary<string, string>
        {
            { "name", name },
        };
        CUIWebService.RequestWithConnectUI("player/rename", MiniJSON.Json.Serialize(param), true, true, (result) =>
        {
            Username = name;
            if (ReNameCount > 0)
            {
                ChangeGem(0, uint.Parse(CommonData.Instance.GetSetting("ReNameCost")));
            }
            ++ReNameCount;
            if (onFinished != null)
            {
                onFinished();
            }
        });
    }

    public bool IsGM()
    {
        return m_bGM;
    }

    public int NowGuildID()
    {
        return GuildInformation.GuildInfor.guildid;
    }

    /// <summary>
    /// The VIP table's value of the service at the player's VIP level.
    /// </summary>
    public T GetVIPService<T>(string service)
    {
        return CommonData.Instance.mVIPTable.GetValue<T>(VIP, service);
    }

    /// <summary>
    /// The lowest VIP level whose service value is over value, or -1 when none is.
    /// </summary>
    public int GetVIPServiceLevel(string service, int value)
    {
        List<int> levels = CommonData.Instance.mVIPTable.GetIDList();
        levels.Sort();
        foreach (int level in levels)
        {
            if (CommonData.Instance.mVIPTable.GetValue<int>(level, service) > value)
            {
                return level;
            }
        }
        return -1;
    }

    /// <summary>
    /// Whether the service is already at the value of the highest VIP level.
    /// </summary>
    public bool IsMaxVIPService(string service)
    {
        return GetVIPService<int>(service) >= CommonData.Instance.mVIPTable.GetValue<int>(MaxVIPLevel, service);
    }

    public int HeroMaxLevel()
    {
        return CommonData.Instance.mUserLevelTable.GetValue<int>(Level, "HeroMaxLevel");
    }

    /// <summary>
    /// Asks the server to raise the team power level, then calls onFinished.
    /// </summary>
    public void TeamPowerLevelUp(int power, Action onFinished)
    {
        Dictionary<string, object> post = new Dictionary<string, object> { { "power", power }, { "level", teamPowerLevel + 1 } };
        CUIWebService.RequestWithConnectUI("player/teampowerlevelup", MiniJSON.Json.Serialize(post), true, true, result =>
        {
            ++teamPowerLevel;
            if (onFinished != null)
            {
                onFinished();
            }
        });
    }
    #endregion

    #region Money
    public static int MoneyTypetoTable(EMoney money)
    {
        return (int)money;
    }

    /// <summary>
    /// The money of an item table ID, or eCount when the item is no money.
    /// </summary>
    public static EMoney TabletoMoneyType(int tableID)
    {
        if (tableID != (int)EMoney.eCount && Enum.IsDefined(typeof(EMoney), tableID))
        {
            return (EMoney)tableID;
        }
        return EMoney.eCount;
    }

    public uint GetMoney(EMoney money)
    {
        switch (money)
        {
            case EMoney.eCoin: return Coin;
            case EMoney.eGem: return Gem;
            case EMoney.eArenaCoin: return ArenaCoin;
            case EMoney.eExpeditionCoin: return ExpeditionCoin;
            case EMoney.eGuildCoin: return GuildCoin;
            case EMoney.eAramCoin: return AramCoin;
            case EMoney.eBlackCoin: return BlackCoin;
            case EMoney.eGachaCoin: return GachaCoin;
            case EMoney.eDust: return Dust;
            case EMoney.eMelting: return MeltingMoney;
            default: return 0;
        }
    }

    public void SetMoney(EMoney money, uint value)
    {
        switch (money)
        {
            case EMoney.eCoin: Coin = value; break;
            case EMoney.eGem: Gem = value; break;
            case EMoney.eArenaCoin: ArenaCoin = value; break;
            case EMoney.eExpeditionCoin: ExpeditionCoin = value; break;
            case EMoney.eGuildCoin: GuildCoin = value; break;
            case EMoney.eAramCoin: AramCoin = value; break;
            case EMoney.eBlackCoin: BlackCoin = value; break;
            case EMoney.eGachaCoin: GachaCoin = value; break;
            case EMoney.eDust: Dust = value; break;
            case EMoney.eMelting: MeltingMoney = value; break;
        }
        if (fnUpdateUI != null)
        {
            fnUpdateUI();
        }
    }

    /// <summary>
    /// Adds add gems and takes sub, then refreshes the UI.
    /// </summary>
    public void ChangeGem(uint add, uint sub)
    {
        Gem = Gem + add - sub;
        if (fnUpdateUI != null)
        {
            fnUpdateUI();
        }
    }
    #endregion

    #region Stamina and timers
    private static int _SecondsTo(DateTime time)
    {
        return Math.Max(0, (int)(time - DateTime.UtcNow).TotalSeconds);
    }

    /// <summary>
    /// Sets the stamina and the seconds until its next point.
    /// </summary>
    public void SetStamina(uint stamina, int timer)
    {
        Stamina = stamina;
        m_StaminaTime = DateTime.UtcNow.AddSeconds(timer);
        if (fnUpdateUI != null)
        {
            fnUpdateUI();
        }
    }

    /// <summary>
    /// The stamina, with the points whose time has come (see StaminaCountDown).
    /// </summary>
    public uint Stamina
    {
        get
        {
            StaminaCountDown();
            return m_Stamina;
        }
        set { m_Stamina = value; }
    }

    /// <summary>
    /// Seconds until the next point (0 at full stamina, when none is on its way). A point whose time
    /// has passed is added while the stamina is below the level's MaxStamina, and the next one falls
    /// StaminaRecoveryTime seconds later.
    /// </summary>
    public int StaminaCountDown()
    {
        int max = CommonData.Instance.mUserLevelTable.GetValue<int>(Level, "MaxStamina");
        while (m_StaminaTime <= DateTime.UtcNow && m_Stamina < max)
        {
            m_Stamina++;
            m_StaminaTime = m_StaminaTime.AddSeconds(int.Parse(CommonData.Instance.GetSetting("StaminaRecoveryTime")));
        }
        return m_Stamina < max ? _SecondsTo(m_StaminaTime) : 0;
    }

    /// <summary>
    /// Seconds until the stamina is full.
    /// </summary>
    public int AllStaminaCountDown()
    {
        // The point in progress comes at its timer, then one each StaminaRecoveryTime seconds up
        // to the level's MaxStamina, as the skill points fill by SkillPointRecoveryTime.
        int max = CommonData.Instance.mUserLevelTable.GetValue<int>(Level, "MaxStamina");
        if (Stamina >= max)
        {
            return 0;
        }
        int time = int.Parse(CommonData.Instance.GetSetting("StaminaRecoveryTime"));
        return (max - (int)Stamina - 1) * time + StaminaCountDown();
    }

    /// <summary>
    /// Seconds until each of the day's free stamina gifts.
    /// </summary>
    public List<int> AllFreeStaminaCountDown()
    {
        // Each gift row opens at its StartHour of the server's day; those still ahead count.
        List<int> list = new List<int>();
        DateTime now = Singleton<Main>.Instance.ServerTime;
        foreach (int id in CommonData.Instance.mFreeStaminaTable.GetIDList())
        {
            DateTime start = now.Date.AddHours(CommonData.Instance.mFreeStaminaTable.GetValue<int>(id, "StartHour"));
            if (start > now)
            {
                list.Add((int)(start - now).TotalSeconds);
            }
        }
        return list;
    }

    /// <summary>
    /// Whether a free stamina gift is open now and not yet taken.
    /// </summary>
    public bool IsFreeStamina()
    {
        int id = 0;
        int nextID = 0;
        Singleton<Main>.Instance.GetFreeStamina(ref id, ref nextID);
        return id != 0;
    }

    /// <summary>
    /// Whether add more stamina stays within the stamina limit; when not and showMessage is set,
    /// says so.
    /// </summary>
    public bool CheckStamina(int add, bool showMessage = false)
    {
        // The level's MaxStamina (user table) only stops the recovery; bought, used and given
        // stamina go over it up to the MaxStamina setting, as the boss stamina goes up to
        // MaxWorldBossStamina. The alert is the one the stamina purchase shows (UI1010).
        int max = int.Parse(CommonData.Instance.GetSetting("MaxStamina"));
        if (Stamina + add <= max)
        {
            return true;
        }
        if (showMessage)
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI1010"));
        }
        return false;
    }

    public void SetBossStamina(uint stamina, int timer)
    {
        noUpdateBossStamina = stamina;
        m_BossStaminaTime = DateTime.UtcNow.AddSeconds(timer);
        if (fnUpdateBossUI != null)
        {
            fnUpdateBossUI();
        }
    }

    public int BossStaminaCountDown()
    {
        return _SecondsTo(m_BossStaminaTime);
    }

    /// <summary>
    /// Seconds until the boss stamina is full: the point in progress comes at its timer, then one
    /// each BossStaminaRecoveryTime (BossManager's) seconds up to the MaxWorldBossStamina setting.
    /// </summary>
    public int AllBossStaminaCountDown()
    {
        int max = int.Parse(CommonData.Instance.GetSetting("MaxWorldBossStamina"));
        if (noUpdateBossStamina >= max)
        {
            return 0;
        }
        return (max - (int)noUpdateBossStamina - 1) * new BossManager().BossStaminaRecoveryTime + BossStaminaCountDown();
    }

    /// <summary>
    /// Whether add more boss stamina stays within the maximum (MaxWorldBossStamina); when not and
    /// showMessage is set, says so (UI321036, as the boss stamina purchase does).
    /// </summary>
    public bool CheckBossStamina(int add, bool showMessage)
    {
        if (noUpdateBossStamina + add <= int.Parse(CommonData.Instance.GetSetting("MaxWorldBossStamina")))
        {
            return true;
        }
        if (showMessage)
        {
            Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI321036"));
        }
        return false;
    }

    public void SetBlackshipCountDown(int seconds)
    {
        m_BlackshipTime = DateTime.UtcNow.AddSeconds(seconds);
    }

    public int BlackshipCountDown()
    {
        return _SecondsTo(m_BlackshipTime);
    }

    public void SetNormalGachaCountDown(int seconds)
    {
        m_NormalGachaTime = DateTime.UtcNow.AddSeconds(seconds);
    }

    public int NormalGachaCountDown()
    {
        return _SecondsTo(m_NormalGachaTime);
    }

    public void SetGemGachaCountDown(int seconds)
    {
        m_GemGachaTime = DateTime.UtcNow.AddSeconds(seconds);
    }

    public int GemGachaCountDown()
    {
        return _SecondsTo(m_GemGachaTime);
    }
    #endregion

    #region Items
    public List<Item> GetItemLists()
    {
        return new List<Item>(m_ItemList.Values);
    }

    public Item GetItemByID(string id)
    {
        Item item;
        m_ItemList.TryGetValue(id, out item);
        return item;
    }

    public Item GetItemByID(int id)
    {
        return GetItemByID(id.ToString());
    }

    /// <summary>
    /// The amount held of the item, or of the money when the ID is a money's.
    /// </summary>
    public int GetItemAmountByID(string id)
    {
        Item item = GetItemByID(id);
        if (item != null)
        {
            return item.Amount;
        }
        int tableID;
        if (int.TryParse(id, out tableID))
        {
            EMoney money = TabletoMoneyType(tableID);
            if (money != EMoney.eCount)
            {
                return (int)GetMoney(money);
            }
        }
        return 0;
    }

    public int GetItemAmountByID(int id)
    {
        return GetItemAmountByID(id.ToString());
    }

    /// <summary>
    /// The amount held of every item of the table row, whatever its rank.
    /// </summary>
    public int GetItemAmountByTableID(Item target)
    {
        int amount = 0;
        foreach (Item item in m_ItemList.Values)
        {
            if (item.tableID == target.tableID)
            {
                amount += item.Amount;
            }
        }
        return amount;
    }

    public int GetSoulItemAmount(int heroID)
    {
        return GetItemAmountByID(new HeroData(heroID).m_iSoulItemID);
    }

    /// <summary>
    /// Sets the amount held of the item (or money); 0 removes the item.
    /// </summary>
    public void SetItem(string id, int amount)
    {
        int tableID;
        if (int.TryParse(id, out tableID) && TabletoMoneyType(tableID) != EMoney.eCount)
        {
            SetMoney(TabletoMoneyType(tableID), (uint)Math.Max(0, amount));
            return;
        }
        Item item = GetItemByID(id);
        if (amount <= 0)
        {
            // A window holding the item reads it used up.
            if (item != null)
            {
                item.Amount = 0;
            }
            m_ItemList.Remove(id);
            return;
        }
        if (item == null)
        {
            item = new Item(id, amount);
            m_ItemList.Add(id, item);
        }
        item.Amount = amount;
    }

    /// <summary>
    /// Adds amount of the item (or money); updateHint refreshes the item hints.
    /// </summary>
    public void AddItem(string id, int amount, bool updateHint = false)
    {
        SetItem(id, GetItemAmountByID(id) + amount);
        if (updateHint)
        {
            Singleton<CUIManager>.Instance.UpdateHint(UpdateHintType.eItem);
        }
    }

    public void AddItem(int id, int amount, bool updateHint = false)
    {
        AddItem(id.ToString(), amount, updateHint);
    }

    /// <summary>
    /// Takes amount of the item (or money), never below 0; updateHint refreshes the item hints.
    /// </summary>
    public void DeleteItem(string id, int amount, bool updateHint = false)
    {
        SetItem(id, Math.Max(0, GetItemAmountByID(id) - amount));
        if (updateHint)
        {
            Singleton<CUIManager>.Instance.UpdateHint(UpdateHintType.eItem);
        }
    }

    public void DeleteItem(int id, int amount, bool updateHint = false)
    {
        DeleteItem(id.ToString(), amount, updateHint);
    }

    /// <summary>
    /// Whether every listed item is held in its amount.
    /// </summary>
    public bool checkItemList(List<Item> items)
    {
        foreach (Item item in items)
        {
            if (GetItemAmountByID(item.ID) < item.Amount)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The number of new equipment items in the bag.
    /// </summary>
    public int GetEquipItemBagNow()
    {
        int count = 0;
        foreach (Item item in m_ItemList.Values)
        {
            if (item.Type == ItemType.NewEquip)
            {
                count += item.Amount;
            }
        }
        return count;
    }

    /// <summary>
    /// The bag's room for new equipment: the EquipItemBagMax setting.
    /// </summary>
    public int GetEquipItemBagMax()
    {
        int max;
        int.TryParse(CommonData.Instance.GetSetting("EquipItemBagMax"), out max);
        return max;
    }

    public bool IsNewEquipItemBagNotFull()
    {
        return GetEquipItemBagNow() < GetEquipItemBagMax();
    }

    /// <summary>
    /// Puts a reward item into the player's hands and reports how it was turned (hero, hero chips).
    /// A hero card gives value its hero: one not owned yet joins the player (flag1, his
    /// other copies turning into his chips: flag2), for an owned one all copies turn into chips
    /// (flag4); the callers list the chips. Any other item (a stamina potion too) or money is added as
    /// it is, value 0; no item here is turned into gems (flag3).
    /// </summary>
    public void ParseItem(Item item, ref int value, ref bool flag1, ref bool flag2, ref bool flag3, ref bool flag4)
    {
        value = 0;
        flag1 = flag2 = flag3 = flag4 = false;
        if (item.Type == ItemType.HeroCard)
        {
            item.ToHeroID(ref value);
            if (GetHeroByID(value) == null)
            {
                Heros.AddHero(new Hero(value));
                flag1 = true;
                flag2 = item.Amount > 1;
            }
            else
            {
                flag4 = true;
            }
        }
        else
        {
            AddItem(item.ID, item.Amount, true);
        }
    }

    public bool IsItemCombine(string id, int amount = 1, bool forHero = false)
    {
        Dictionary<string, int> needItems = new Dictionary<string, int>();
        long cost = 0;
        return IsItemCombineDictCost(id, amount, forHero, ref needItems, ref cost) && (forHero || Coin >= cost);
    }

    /// <summary>
    /// IsItemCombineDictCost over the items the player holds.
    /// </summary>
    public bool IsItemCombineDictCost(string id, int amount, bool forHero, ref Dictionary<string, int> needItems, ref long cost)
    {
        Dictionary<string, int> planned = new Dictionary<string, int>();
        foreach (Item item in m_ItemList.Values)
        {
            planned[item.ID] = item.Amount;
        }
        int intCost = 0;
        bool ok = IsItemCombineDictCost(id, amount, forHero, ref needItems, ref intCost, ref planned);
        cost += intCost;
        return ok;
    }

    /// <summary>
    /// Whether amount of the item can be combined from the items of planned (ID to amount still
    /// free, used up as materials are taken): each material (Item.CombineMaterial, its count a
    /// combine) is taken from planned, what is missing combined in turn. needItems gets each item
    /// to combine with its number, materials before what they make; cost the coins
    /// (Price_Combine a combine). An item without materials can't be combined, nor can a chip,
    /// whose material columns name what it makes (UIItemOnCombine).
    /// </summary>
    public bool IsItemCombineDictCost(string id, int amount, bool forHero, ref Dictionary<string, int> needItems, ref int cost,
        ref Dictionary<string, int> planned)
    {
        Item item = new Item(id, 1);
        if (item.Type == ItemType.Chip || !item.IsNeedCombine())
        {
            return false;
        }
        foreach (KeyValuePair<int, int> material in item.CombineMaterial)
        {
            string materialID = material.Key.ToString();
            int need = material.Value * amount;
            int have;
            planned.TryGetValue(materialID, out have);
            int use = Math.Min(have, need);
            planned[materialID] = have - use;
            if (need > use && !IsItemCombineDictCost(materialID, need - use, forHero, ref needItems, ref cost, ref planned))
            {
                return false;
            }
        }
        int combined;
        needItems.TryGetValue(id, out combined);
        needItems[id] = combined + amount;
        cost += item.Price_Combine * amount;
        return true;
    }

    /// <summary>
    /// Asks the server to combine one of the item (player/combineitem), then takes its materials
    /// and coins and adds it, and calls onFinished with whether it was combined, or onTimeOut when
    /// the server does not answer. Without the materials nothing is sent and onFinished gets false.
    /// </summary>
    public void CombineItem(int id, Action<bool> onFinished = null, Action onTimeOut = null, bool showConnect = true)
    {
        CombineItemDict(new Dictionary<string, int> { { id.ToString(), 1 } }, onFinished, onTimeOut, showConnect, "player/combineitem");
    }

    /// <summary>
    /// CombineItem of several items at once (item ID to the number of combines, materials first),
    /// as player/combineitemdict.
    /// </summary>
    public void CombineItemDict(Dictionary<string, int> items, Action<bool> onFinished, Action onTimeOut = null, bool showConnect = true)
    {
        CombineItemDict(items, onFinished, onTimeOut, showConnect, "player/combineitemdict");
    }

    private void CombineItemDict(Dictionary<string, int> items, Action<bool> onFinished, Action onTimeOut, bool showConnect, string action)
    {
        Dictionary<string, int> planned = new Dictionary<string, int>();
        foreach (Item item in m_ItemList.Values)
        {
            planned[item.ID] = item.Amount;
        }
        long cost = 0;
        foreach (KeyValuePair<string, int> kv in items)
        {
            Item item = new Item(kv.Key, 1);
            foreach (KeyValuePair<int, int> material in item.CombineMaterial)
            {
                int have;
                planned.TryGetValue(material.Key.ToString(), out have);
                planned[material.Key.ToString()] = have - material.Value * kv.Value;
            }
            int made;
            planned.TryGetValue(kv.Key, out made);
            planned[kv.Key] = made + kv.Value;
            cost += (long)item.Price_Combine * kv.Value;
        }
        foreach (int left in planned.Values)
        {
            if (left < 0 || Coin < cost)
            {
                if (onFinished != null)
                {
                    onFinished(false);
                }
                return;
            }
        }
        Dictionary<string, object> post = new Dictionary<string, object>();
        foreach (KeyValuePair<string, int> kv in items)
        {
            post.Add(kv.Key, kv.Value);
        }
        if (items.Count == 1)
        {
            foreach (string key in items.Keys)
            {
                post["id"] = key;
            }
        }
        Action<WebService.CWebServiceResult> onReply = result =>
        {
            foreach (KeyValuePair<string, int> kv in items)
            {
                foreach (KeyValuePair<int, int> material in new Item(kv.Key, 1).CombineMaterial)
                {
                    DeleteItem(material.Key, material.Value * kv.Value, true);
                }
                AddItem(kv.Key, kv.Value, true);
            }
            Coin -= (uint)cost;
            if (fnUpdateUI != null)
            {
                fnUpdateUI();
            }
            if (onFinished != null)
            {
                onFinished(true);
            }
        };
        if (onTimeOut != null)
        {
            CUIWebService.RequestWithConnectUI(action, MiniJSON.Json.Serialize(post), 0f, ReconnectType.None, onReply, null, onTimeOut);
        }
        else
        {
            CUIWebService.RequestWithConnectUI(action, MiniJSON.Json.Serialize(post), showConnect, true, onReply);
        }
    }

    /// <summary>
    /// Uses the exp items (item ID to amount) on the hero.
    /// </summary>
    public void UseEXPItemDictbyHero(string heroItemID, Dictionary<int, int> items)
    {
        if (items.Count == 0)
        {
            return;
        }
        // The items are already taken and the exp given, one at a time as the player fed them
        // (UIItemOnExp); the server hears the tally of each hero.
        Dictionary<string, object> heros = new Dictionary<string, object>();
        foreach (KeyValuePair<int, int> kv in items)
        {
            heros.Add(kv.Key.ToString(), kv.Value);
        }
        Dictionary<string, object> post = new Dictionary<string, object> { { "id", heroItemID }, { "heros", heros } };
        CUIWebService.RequestWithConnectUI("player/useitem", MiniJSON.Json.Serialize(post), false, true);
    }

    public bool isItemBatterThenHave(Item item)
    {
        return ListItemBatterThenHave(item).Count > 0;
    }

    /// <summary>
    /// The heroes for whom the item is better than what they wear.
    /// </summary>
    public List<Hero> ListItemBatterThenHave(Item item)
    {
        List<Hero> list = new List<Hero>();
        if (item.Type != ItemType.NewEquip)
        {
            return list;
        }
        foreach (Hero hero in Heros.GetActiveHeroLists())
        {
            foreach (KeyValuePair<int, List<int>> part in hero.m_HeroParts.m_dictParts)
            {
                if (part.Value.Contains(item.iNewEquipType))
                {
                    Item worn = hero.GetPart(part.Key);
                    if (worn == null || item.GetPowerValue(hero.MainItemAttr()) > worn.GetPowerValue(hero.MainItemAttr()))
                    {
                        list.Add(hero);
                        break;
                    }
                }
            }
        }
        return list;
    }
    #endregion

    #region Heroes and teams
    public Hero GetHeroByID(int heroID)
    {
        return Heros.GetHero(heroID);
    }

    /// <summary>
    /// The number of heroes in the team group.
    /// </summary>
    public int GetTeamCount(int groupID)
    {
        HeroGroup group;
        if (!HeroTeam.m_GroupList.TryGetValue(groupID, out group))
        {
            return 0;
        }
        int count = 0;
        foreach (GroupInfo info in group.m_Group.Values)
        {
            if (info.m_iID != 0)
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// The index-th hero of the team group, or null.
    /// </summary>
    public Hero GetTeamMember(int groupID, int index)
    {
        HeroGroup group;
        if (!HeroTeam.m_GroupList.TryGetValue(groupID, out group))
        {
            return null;
        }
        int n = 0;
        for (int slot = 0; slot < HeroGroup.GROUP_SIZE; ++slot)
        {
            GroupInfo info;
            if (group.m_Group.TryGetValue(slot, out info) && info.m_iID != 0)
            {
                if (n == index)
                {
                    return GetHeroByID(info.m_iID);
                }
                ++n;
            }
        }
        return null;
    }

    public bool HasHeroWing(int heroID)
    {
        Hero hero = GetHeroByID(heroID);
        return hero != null && hero.m_iWing.Count > 0;
    }

    /// <summary>
    /// Whether the hero has skins: other rows of the hero table whose HeroDataMainID is the hero,
    /// of an enabled version.
    /// </summary>
    public bool IsHeroSkinOpen(Hero hero)
    {
        return GetHeroSkinList(hero.m_iHeroID).Count > 0;
    }

    public List<int> GetHeroSkinList(int heroID)
    {
        List<int> skins = new List<int>();
        foreach (int id in CommonData.Instance.mHeroTable.GetIDList())
        {
            if (id != heroID && CommonData.Instance.mHeroTable.GetValue<int>(id, "HeroDataMainID", 0) == heroID
                && CommonData.Instance.IsVersionEnable(CommonData.Instance.mHeroTable.GetValue<int>(id, "Version", 0)))
            {
                skins.Add(id);
            }
        }
        return skins;
    }

    /// <summary>
    /// Whether the hero can wear wings: the HeroSkinWing table lists wings (WingID) for it.
    /// </summary>
    public bool IsHeroWingOpen(Hero hero)
    {
        return CommonData.Instance.mHeroSkinWing.HasKey(hero.m_iHeroID);
    }

    public bool IsAnyHeroSkinOpen()
    {
        foreach (Hero hero in Heros.GetHeroLists())
        {
            if (IsHeroSkinOpen(hero))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The look of the hero's equipment slot: worn (eNormal), empty for a hero shown only
    /// (demo), held in the bag (eHasItem, eLevelLimit below its use level), combinable (eCombine,
    /// eCombineLevelLimit) or neither (eNoItem).
    /// </summary>
    public UIEquipment.EType GetHeroEquipmentType(Hero hero, int index, bool demo)
    {
        if (hero != null && hero.m_listEquipment[index].m_bEquip)
        {
            return UIEquipment.EType.eNormal;
        }
        if (demo || hero == null)
        {
            return UIEquipment.EType.eEmpty;
        }
        int itemID = hero.m_HeroEquipment.m_iItemID[index];
        bool levelOK = hero.m_iLevel >= new Item(itemID, 1).UseLevel;
        if (GetItemAmountByID(itemID) > 0)
        {
            return levelOK ? UIEquipment.EType.eHasItem : UIEquipment.EType.eLevelLimit;
        }
        if (IsItemCombine(itemID.ToString(), 1, true))
        {
            return levelOK ? UIEquipment.EType.eCombine : UIEquipment.EType.eCombineLevelLimit;
        }
        return UIEquipment.EType.eNoItem;
    }

    /// <summary>
    /// The held new equipment items whose equip type fits the hero's part (HeroParts).
    /// </summary>
    public List<Item> GetPartEquipList(int heroID, int part)
    {
        Hero hero = GetHeroByID(heroID) ?? new Hero(heroID);
        List<int> equipTypes = hero.m_HeroParts.m_dictParts[part];
        List<Item> list = new List<Item>();
        foreach (Item item in m_ItemList.Values)
        {
            if (item.Type == ItemType.NewEquip && item.Amount > 0 && equipTypes.Contains(item.iNewEquipType))
            {
                list.Add(item);
            }
        }
        return list;
    }

    /// <summary>
    /// Asks the server to put the item on the hero's equipment slot, then calls onFinished, or
    /// onTimeOut when the server does not answer.
    /// </summary>
    public void EquipItem(int heroID, int index, Action<bool> onFinished, Action onTimeOut)
    {
        Hero hero = GetHeroByID(heroID);
        int itemID = hero.m_HeroEquipment.m_iItemID[index];
        if (hero.m_listEquipment[index].m_bEquip || GetItemAmountByID(itemID) <= 0 || hero.m_iLevel < new Item(itemID, 1).UseLevel)
        {
            onFinished(false);
            return;
        }
        Dictionary<string, object> post = new Dictionary<string, object> { { "id", heroID }, { "index", index } };
        CUIWebService.RequestWithConnectUI("hero/equipitem", MiniJSON.Json.Serialize(post), 0f, ReconnectType.None, result =>
        {
            DeleteItem(itemID, 1, true);
            hero.m_listEquipment[index].m_bEquip = true;
            onFinished(true);
        }, null, onTimeOut);
    }

    /// <summary>
    /// Asks the server to put the item on the hero's part, then calls onFinished; oldPower and
    /// oldStar are the hero's before the change, for the power change shown.
    /// </summary>
    public void HeroEquipPart(int heroID, int part, string itemID, Action onFinished, int oldPower, int oldStar)
    {
        Hero hero = GetHeroByID(heroID);
        Dictionary<string, object> post = new Dictionary<string, object> { { "id", heroID }, { "part", part }, { "itemid", itemID } };
        CUIWebService.RequestWithConnectUI("hero/equipitem", MiniJSON.Json.Serialize(post), true, true, result =>
        {
            Hero.Part slot = hero.m_listParts[part];
            if (slot.IsEquiped())
            {
                AddItem(slot.ID, 1, true);
            }
            Item item = GetItemByID(itemID);
            slot.ID = itemID;
            slot.m_iLevel = item != null ? item.EnchanceLevel : 0;
            DeleteItem(itemID, 1, true);
            Singleton<CUIManager>.Instance.ShowHeroForce(oldPower, heroID);
            if (onFinished != null)
            {
                onFinished();
            }
        });
    }
    #endregion

    #region Hints
    /// <summary>
    /// Whether the hero (any owned hero for 0) has a skill below its cap while skill points are
    /// left to raise it; UIHero's hint is refreshed as the skill points change.
    /// </summary>
    public bool IsHeroHint(int heroID = 0)
    {
        if (SkillPoint <= 0)
        {
            return false;
        }
        foreach (Hero hero in Heros.GetActiveHeroLists())
        {
            if (heroID != 0 && hero.m_iHeroID != heroID)
            {
                continue;
            }
            for (int slot = 0; slot < hero.m_iSkillLevel.Length; ++slot)
            {
                if (hero.m_iSkillLevel[slot] < hero.MaxSkillLevel(slot))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the owned hero has a skin not bought yet whose VIP level the player has and whose
    /// gems (SkinCost) he holds.
    /// </summary>
    public bool IsHeroSkinHint(int heroID)
    {
        Hero hero = GetHeroByID(heroID);
        if (hero == null)
        {
            return false;
        }
        foreach (int skin in GetHeroSkinList(heroID))
        {
            if (!hero.m_iSkinState.Contains(skin) && VIP >= CommonData.Instance.mHeroTable.GetValue<int>(skin, "VipSkinLimit", 0)
                && Gem >= CommonData.Instance.mHeroTable.GetValue<int>(skin, "SkinCost", 0))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether a held part item fitting the hero's part has more power than the one it wears.
    /// </summary>
    public bool IsHeroEquipRecommandHint(int heroID, int part)
    {
        Hero hero = GetHeroByID(heroID);
        if (hero == null)
        {
            return false;
        }
        Item worn = hero.GetPart(part);
        int power = worn != null ? worn.GetPowerValue(hero.MainItemAttr()) : 0;
        foreach (Item item in GetPartEquipList(heroID, part))
        {
            if (hero.m_iLevel >= item.UseLevel && item.GetPowerValue(hero.MainItemAttr()) > power)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether any part the hero wears can be enchanced.
    /// </summary>
    public bool IsEnchanceHint(int heroID)
    {
        Hero hero = GetHeroByID(heroID);
        if (hero == null)
        {
            return false;
        }
        for (int i = 0; i < hero.m_listParts.Count; ++i)
        {
            if (IsEnchanceHint(hero, i))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the part worn in the slot is below the enchance table's top level while the player
    /// holds an item that gives enchance exp (Item_EnchanceExp).
    /// </summary>
    public bool IsEnchanceHint(Hero hero, int index)
    {
        Hero.Part part = hero.m_listParts[index];
        if (!part.IsEquiped() || part.m_iLevel >= CommonData.Instance.mEnchance.Count())
        {
            return false;
        }
        foreach (Item item in m_ItemList.Values)
        {
            if (item.Amount > 0 && CommonData.Instance.mItemTable.GetValue<int>(item.tableID, "Item_EnchanceExp", 0) > 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsChessBoardHint()
    {
        return ChessBoardList.GetChessBoardHint();
    }

    /// <summary>
    /// Whether a relic can be levelled up now: below its top level, needing no break, and its
    /// level's cost within the player's dust.
    /// </summary>
    public bool IsRelicHint()
    {
        foreach (Relic relic in relicRecord.record.Values)
        {
            if (relic.level < relic.getMaxLevel() && !relic.IsNeedLvBreak() && Dust >= relic.getLevelCost())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether the guild's leader has today's gifts still to assign (guildgiftassgin is set once
    /// they are).
    /// </summary>
    public bool IsGuildGift()
    {
        return GuildInformation.GuildInfor.guildid != 0 && GuildInformation.FindState() == 0 && guildgiftassgin == 0;
    }

    /// <summary>
    /// Whether a guild instance level open now has its hint (GuildManager.CheckHint).
    /// </summary>
    public bool IsGuildInstance()
    {
        foreach (string levelID in GuildInformation.GuildInstanceschedule.Keys)
        {
            if (GuildInformation.CheckHint(Convert.ToInt32(levelID)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Whether a quest of the reset type is finished and not yet closed; checkVersion skips
    /// quests of versions not enabled.
    /// </summary>
    private bool _IsQuestHint(int resetType, bool checkVersion)
    {
        foreach (Quest quest in questrecord.GetQuestLists())
        {
            if (quest.m_QuestData.m_iResetType != resetType || quest.IsQuestClose())
            {
                continue;
            }
            if (checkVersion && !CommonData.Instance.IsVersionEnable(quest.m_QuestData.m_sVersion))
            {
                continue;
            }
            if (quest.IsQuestFinish())
            {
                return true;
            }
        }
        return false;
    }

    public bool IsNormalQuestHint(bool checkVersion)
    {
        return _IsQuestHint((int)eDailyResetType.None, checkVersion);
    }

    public bool IsDailyQuestHint(bool checkVersion)
    {
        return _IsQuestHint((int)eDailyResetType.Daily, checkVersion);
    }

    public bool IsQuestHint()
    {
        return IsNormalQuestHint(true) || IsDailyQuestHint(true);
    }
    #endregion

    #region Quests
    public void QuestAddRecord(int type, int param, int value)
    {
        questrecord.AddRecord(type, param, value);
        activityQuestRecord.AddRecord(type, param, value);
    }

    public void QuestRefresh()
    {
        questrecord.Refresh();
        activityQuestRecord.Refresh();
    }
    #endregion

    #region Stages
    /// <summary>
    /// The record of the level, or null when it was never cleared.
    /// </summary>
    public Dictionary<string, int> GetStageRecord(int levelID)
    {
        Dictionary<string, int> record;
        m_StageRecord.TryGetValue(levelID, out record);
        return record;
    }

    private static Dictionary<Game.BattleType, List<int>> _NewStageIndex()
    {
        Dictionary<Game.BattleType, List<int>> index = new Dictionary<Game.BattleType, List<int>>();
        foreach (Game.BattleType type in Enum.GetValues(typeof(Game.BattleType)))
        {
            index[type] = new List<int>();
        }
        return index;
    }

    private void _AddStageIndex(int levelID)
    {
        List<int> levels = stageindex[BattleInfo.getLevelBattleType(levelID)];
        if (!levels.Contains(levelID))
        {
            levels.Add(levelID);
        }
    }

    public int GetStageRecordData(int levelID, string key)
    {
        Dictionary<string, int> record = GetStageRecord(levelID);
        int value;
        if (record != null && record.TryGetValue(key, out value))
        {
            return value;
        }
        return 0;
    }

    /// <summary>
    /// Counts count more clears, in all and today; isRaids tells they come from raiding a level
    /// cleared before, which also counts them in the day's raids (DailyRaids, priced by CaveRaidsCost).
    /// </summary>
    public void AddStageRecord(int levelID, int count, bool isRaids = false)
    {
        Dictionary<string, int> record = GetStageRecord(levelID);
        if (record == null)
        {
            record = new Dictionary<string, int> { { "DailyReset", 0 } };
            m_StageRecord.Add(levelID, record);
        }
        record["Clear"] = GetStageRecordData(levelID, "Clear") + count;
        record["DailyClear"] = GetStageRecordData(levelID, "DailyClear") + count;
        if (isRaids)
        {
            record["DailyRaids"] = GetStageRecordData(levelID, "DailyRaids") + count;
        }
        _AddStageIndex(levelID);
    }

    /// <summary>
    /// Keeps the best rank of the level.
    /// </summary>
    public void UpdateRank(int levelID, int rank)
    {
        Dictionary<string, int> record = GetStageRecord(levelID);
        if (record == null)
        {
            record = new Dictionary<string, int> { { "DailyReset", 0 } };
            m_StageRecord.Add(levelID, record);
        }
        record["Rank"] = Math.Max(GetStageRecordData(levelID, "Rank"), rank);
    }

    /// <summary>
    /// A bought reset of the level's tries: today's clears start again and the reset counts in "DailyReset".
    /// </summary>
    public void ResetDailyStageRecord(int levelID)
    {
        Dictionary<string, int> record = GetStageRecord(levelID);
        if (record != null)
        {
            record["DailyClear"] = 0;
            record["DailyReset"] += 1;
        }
    }

    /// <summary>
    /// The number of cleared levels of the battle type.
    /// </summary>
    public int GetStagePassCountByType(Game.BattleType battleType)
    {
        int count = 0;
        foreach (KeyValuePair<int, Dictionary<string, int>> pair in m_StageRecord)
        {
            if (BattleInfo.getLevelBattleType(pair.Key) == battleType && GetStageRecordData(pair.Key, "Clear") > 0)
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// The clears summed over the levels of the battle number (the level group's Type, as
    /// BattleInfo.getLevelBattleNumber gives it), written in decimal.
    /// </summary>
    public int GetStageClearCountByType(string battleNumber)
    {
        int count = 0;
        foreach (int levelID in m_StageRecord.Keys)
        {
            if (BattleInfo.getLevelBattleNumber(levelID).ToString() == battleNumber)
            {
                count += GetStageRecordData(levelID, "Clear");
            }
        }
        return count;
    }

    /// <summary>
    /// The number of levels of the battle type and battle number cleared with full rank (3 stars).
    /// </summary>
    public int GetStageRankCountByType(int battleType, string battleNumber)
    {
        int count = 0;
        foreach (int levelID in m_StageRecord.Keys)
        {
            if ((int)BattleInfo.getLevelBattleType(levelID) == battleType
                && BattleInfo.getLevelBattleNumber(levelID).ToString() == battleNumber
                && GetStageRecordData(levelID, "Rank") >= 3)
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// A level is open once cleared, or when the player's level reaches its TeamLevel and the
    /// level its OpenLevelSet names is cleared (or it names none).
    /// </summary>
    public bool IsLevelOpen(int levelID)
    {
        if (GetStageRecord(levelID) != null)
        {
            return true;
        }
        int openLevel = CommonData.Instance.mLevelTable.GetValue<int>(levelID, "OpenLevelSet", 0);
        return Level >= CommonData.Instance.mLevelTable.GetValue<int>(levelID, "TeamLevel", 0) && (openLevel == 0 || GetStageRecord(openLevel) != null);
    }

    public bool IsStageStarRecord(int stageID, int index)
    {
        Dictionary<int, bool> record;
        return stagestarrecord.TryGetValue(stageID, out record) && record.ContainsKey(index) && record[index];
    }
    #endregion

    #region Shops, mail, rankings, posts
    /// <summary>
    /// Asks the server for the black market goods, then calls onLoaded.
    /// </summary>
    public void GetBlackShop(string connectText, Action onLoaded)
    {
        // The same action as the paid refresh (UIShopLowPower.RefreshShop), without doupdate: the
        // reply holds each shop's goods as a JSON text under "shop" + its number.
        Dictionary<string, string> fields = new Dictionary<string, string>
        {
            { "shop_id", "0" },
            { "doupdate", "0" },
        };
        CUIWebService.RequestWithConnectUI("blackshop/RefreshBlackShop", MiniJSON.Json.Serialize(fields), true, connectText, true, result =>
        {
            if (result.IsTimeout || result.IsError)
            {
                return;
            }
            foreach (KeyValuePair<string, object> shop in result.jsonValue.GetMap())
            {
                Shopcontent[int.Parse(shop.Key.Replace("shop", string.Empty))] = shop.Value.ToString();
            }
            if (onLoaded != null)
            {
                onLoaded();
            }
        });
    }

    /// <summary>
    /// Asks the server for the mail box (mail/loadmail: "mailList", the mails as Mail reads them),
    /// then calls onLoaded.
    /// </summary>
    public void LoadMailBox(Action onLoaded)
    {
        CUIWebService.RequestWithConnectUI("mail/loadmail", "{}", true, true, (result) =>
        {
            MailList.Clear();
            List<object> mails = result.jsonValue.Get<List<object>>("mailList", null);
            if (mails != null)
            {
                foreach (object mail in mails)
                {
                    MailList.Add(new Mail(mail as Dictionary<string, object>));
                }
            }
            if (onLoaded != null)
            {
                onLoaded();
            }
        });
    }

    /// <summary>
    /// Unread mails first, then the newest first.
    /// </summary>
    public List<Mail> sortMail(List<Mail> mails)
    {
        List<Mail> list = new List<Mail>(mails);
        list.Sort((x, y) =>
        {
            if (x.isRead != y.isRead)
            {
                return x.isRead ? 1 : -1;
            }
            return y.SendTime.CompareTo(x.SendTime);
        });
        return list;
    }

    /// <summary>
    /// Asks the server for the ranking of the kind, unless isCareCache and it is cached, then
    /// calls onLoaded.
    /// </summary>
    public void GetRanking(int type, bool isCareCache = false, bool showBlockScreen = false, Action onLoaded = null,
        string connectText = "")
    {
        if (isCareCache && IsRankingCached(type))
        {
            if (onLoaded != null)
            {
                onLoaded();
            }
            return;
        }
        Dictionary<string, object> post = new Dictionary<string, object> { { "type", type } };
        CUIWebService.RequestWithConnectUI("rank/getranking", MiniJSON.Json.Serialize(post), showBlockScreen, connectText, true, result =>
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                return;
            }
            // The menu: kind k's row under k, its sub rows under k * 10 + j, each naming its list (Data).
            Dictionary<string, object> map = result.jsonValue.GetMap();
            foreach (KeyValuePair<string, object> row in map["content"] as Dictionary<string, object>)
            {
                Dictionary<string, string> content = new Dictionary<string, string>();
                foreach (KeyValuePair<string, object> field in row.Value as Dictionary<string, object>)
                {
                    content[field.Key] = Convert.ToString(field.Value);
                }
                Rankcontent[int.Parse(row.Key)] = content;
            }
            // The lists by name, in rank order; the first row may be the player's own (self).
            foreach (KeyValuePair<string, object> list in map["list"] as Dictionary<string, object>)
            {
                Dictionary<int, RankBlock> blocks = new Dictionary<int, RankBlock>();
                foreach (object o in list.Value as List<object>)
                {
                    Dictionary<string, object> row = o as Dictionary<string, object>;
                    RankBlock block = new RankBlock(Convert.ToInt32(row["rank"]), Convert.ToString(row["name"]), Convert.ToInt32(row["level"]),
                        Convert.ToInt32(row["score"]), Convert.ToString(row["icon"]), row.ContainsKey("fake") && Convert.ToBoolean(row["fake"]),
                        row.ContainsKey("self") && Convert.ToBoolean(row["self"]));
                    block.GuildName = row.ContainsKey("guild") ? Convert.ToString(row["guild"]) : string.Empty;
                    block.CompareValue = row.ContainsKey("compare") ? Convert.ToInt32(row["compare"]) : 0;
                    if (row.ContainsKey("heros"))
                    {
                        foreach (object hero in row["heros"] as List<object>)
                        {
                            block.AddHero(new Hero(hero as Dictionary<string, object>));
                        }
                    }
                    blocks.Add(blocks.Count, block);
                }
                RankList[list.Key] = blocks;
            }
            if (onLoaded != null)
            {
                onLoaded();
            }
        });
    }

    /// <summary>
    /// Whether the kind's menu row and every list its sub rows name are cached.
    /// </summary>
    private bool IsRankingCached(int type)
    {
        if (!Rankcontent.ContainsKey(type))
        {
            return false;
        }
        for (int j = 0; j < 10; ++j)
        {
            Dictionary<string, string> sub;
            if (Rankcontent.TryGetValue(type * 10 + j, out sub) && !RankList.ContainsKey(sub["Data"]))
            {
                return false;
            }
        }
        return true;
    }

    public void GetRanking(Ranking.Type type, bool isCareCache, bool showBlockScreen, Action onLoaded, string connectText = "")
    {
        GetRanking((int)type, isCareCache, showBlockScreen, onLoaded, connectText);
    }

    /// <summary>
    /// The number of active game posts.
    /// </summary>
    public int GamePostCount()
    {
        int count = 0;
        foreach (GamePost post in gamePostList)
        {
            if (post.IsActive())
            {
                ++count;
            }
        }
        return count;
    }
    #endregion
}
