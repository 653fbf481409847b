/*
 * Holds the state of the battle being entered, fought or settled in one singleton, and wraps the
 * server calls that open, resume, leave and settle that battle. Each enter call fills levelID,
 * dungeonID, teamGroupID, BattleType and ForceRate, then ToFightingScene picks a loading path and
 * loads the fighting scene. After the fight, returnDataToServer or one of the PVP or ARAM clear
 * calls posts the result, updates MainPlayer records and sets OnServerReturn. ToLobbyScene or
 * another scene switch then clears the battle-only tables. CheckReStart resumes an unfinished
 * fight by comparing the server's reply with the local save that LoadSaveData reads. Static
 * helpers turn level and item ID strings into stage, battle type, chapter, power band and quality.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System.Linq;

public class BattleInfo : Singleton<BattleInfo>
{
    /// <summary>
    /// Default delay in seconds before the connect UI shows. returnDataToServer uses it when no
    /// delay is passed, and ClearPVP and ClearFormationPVP always use it.
    /// </summary>
    private const float connectUIWaitSeconds = 5f;

    /// <summary>
    /// Level of the current battle. getLevelBattleType(levelID) chooses the settle, leave and scene
    /// paths, so it must be set before ToFightingScene, returnDataToServer or leaveInstanceToServer
    /// run. It also feeds PowerData's NoLevelPowerCheck lookup.
    /// </summary>
    public int levelID;
    /// <summary>
    /// Dungeon of the running battle. It is set from the server's instance map, from the fixed IDs
    /// of the special entry calls, or from the local save, and CheckReStart compares it with the
    /// server's dungeon to decide whether the save can be resumed.
    /// </summary>
    public int dungeonID;
    /// <summary>
    /// Key into MainPlayer.HeroTeam.m_GroupList naming the fighting team. The PVP, networked ARAM,
    /// mine and world boss entries fix it to 2, 4, 8 and 9, and a resumed stage reads it from the
    /// level table's Team column.
    /// </summary>
    public int teamGroupID;
    /// <summary>
    /// The mercenary account and hero are sent with fighting/enterinstance. They are reset to 0
    /// after a successful leave and at the start of ClearAram.
    /// </summary>
    public int MercenaryHeroID;
    public int MercenaryAccountID;

    public bool isPlayerCreated;
    public bool isEnemyPlayerCreated;
    public bool inBattle;
    /// <summary>
    /// Times the mercenary has been used in this battle. It is reset to 0 on entry, copied from the
    /// expedition manager for expeditions, and sent back when a dead expedition is left.
    /// </summary>
    public int MercenaryUseCount;

    /// <summary>
    /// Room and exit where the battle resumes. Both are emptied on every entry and filled from the
    /// enterinstance reply only when it holds RoomID, or from the save by LoadSaveData.
    /// </summary>
    public string roomID = string.Empty;
    public string exitID = string.Empty;

    /// <summary>
    /// Highest auto-battle speed. It is taken from the VIP service value AutoSpeed on entry and
    /// forced to 1 for world boss battles.
    /// </summary>
    public int MaxAutoSpeed = 1;

    /// <summary>
    /// Instance map of the current battle. EnterInstance and the fresh-resume path replace the
    /// object rather than refilling it, so a reference taken before entry keeps pointing at the old
    /// map.
    /// </summary>
    public Dictionary<string, object> DropInfo = new Dictionary<string, object>();

    /// <summary>
    /// Fight result that returnDataToServer posts; leaveInstanceToServer also wraps it in its
    /// request. Any entry here makes IsShowBattleReward true. Expedition settles cast "Members" to
    /// List&lt;Dictionary&lt;string,int&gt;&gt;, and normal stages unbox "getRank" straight to int,
    /// so those keys must be stored with exactly those types.
    /// </summary>
    public Dictionary<string, object> ClearInfo = new Dictionary<string, object>();

    public List<Hero> team = new List<Hero>();
    /// <summary>
    /// Last reply map from clearinstance or leaveinstance. Each success replaces it instead of
    /// merging into it.
    /// </summary>
    public Dictionary<string, object> returnData = new Dictionary<string, object>();

    /// <summary>
    /// Expedition heroes copied from the expedition manager with Dictionary.Add. The list must be
    /// empty before the copy, or a repeated hero key throws; EnterInstance and the fresh-resume
    /// path clear it first.
    /// </summary>
    public Dictionary<int, ExpeditionHero> exHeroList = new Dictionary<int, ExpeditionHero>();

    /// <summary>
    /// Mercenary hero of this battle. EnterARAM and a dead-expedition leave read index 0 whenever
    /// MercenaryAccountID is non-zero, so the list must hold a hero in that case.
    /// </summary>
    public List<Hero> Mercenary = new List<Hero>();
    /// <summary>
    /// Cap on mercenary uses. Expeditions take it from the VIP service value
    /// ExpeditionMercenaryCount and other modes from FriendCount.
    /// </summary>
    public int maxMercenaryUseCount = 1;

    /// <summary>
    /// Set true after a successful clearinstance, clearpvp, clearAram or clearGuildAram reply. When
    /// the server returns an error code the method returns first, so the flag is left as it was.
    /// </summary>
    public bool OnServerReturn = false;

    /// <summary>
    /// Set true just before the fighting scene loads, and when CheckReStart resumes from the local
    /// save.
    /// </summary>
    public bool Server = false;
    /// <summary>
    /// True when MainPlayer has no stage record for the level being entered. ToNormalFighting
    /// passes it to UILoading.play.
    /// </summary>
    public bool IsNewGuide = false;

    //  戰力
    public int ForceRate = 100;

    /// <summary>
    /// Difficulty step used by CalcExDifficulty. A value of -1 or 0 leaves IDs unchanged, because
    /// CalcDifficulty returns oldID for any difficulty up to 0. Expedition and mine battles set it.
    /// </summary>
    public int exDifficulty = -1;
    // 前往下一關時確認星
    public int exForce = -1;

    public int mineDifficulty = -1;

    //  伺服端答案列表
    private Dictionary<string, object>      CRecord = new Dictionary<string,object>();
    /// <summary>
    /// Opponent relics keyed by relic id, rebuilt by every SetPvPOtherAttr call.
    /// </summary>
    private Dictionary<int, Relic>          relicMap = new Dictionary<int,Relic>();
    /// <summary>
    /// Opponent fetters grouped by the ID of the hero they belong to, rebuilt by every
    /// SetPvPOtherAttr call.
    /// </summary>
    private Dictionary<int, List<Fetter>>   FetterRecord = new Dictionary<int, List<Fetter>>();

    /// <summary>
    /// Opponent team level and chess power from SetPvPOtherAttr. SetEnemyHeroOtherParameter hands
    /// them to each enemy hero.
    /// </summary>
    private int eTeamLevel;
    private int eChessPower;

    public Hero SpecialHero;

    /// <summary>
    /// Kind of the current battle. Some checks read this field while others recompute the kind from
    /// levelID (ToFightingScene's ARAM test, returnDataToServer, IsShowBattleReward), so both
    /// values must agree.
    /// </summary>
    public Game.BattleType  BattleType;

    public Item RaidsTargetItem;
    public int RaidsTargetItemAmount;
    public int RaidsLevelID;
    /// <summary>
    /// Recommended power passed to PowerData as its power argument. Resume paths set it from
    /// getLevelPower. EnterPVP and EnterMineBattle use whatever value it already holds.
    /// </summary>
    public int LevelPower;

    /// <summary>
    /// When true, leaveInstanceToServer adds team, mercenary, room and exit data to the leave
    /// request. A successful leave clears it.
    /// </summary>
    public bool ExIsDead;

    //是否離開戰鬥
    public bool isLeave = false;

    //是否因挑戰該關卡失敗或死亡
    public bool isDead = false;

    //是否須離開戰鬥回到登入畫面
    public bool isLeaveToLogin = false;

    /// <summary>
    /// True when the stage of dungeonID is 2003. For example, dungeonID 200301 has six digits, so
    /// getStageID keeps "2003". A dungeonID of 0 returns false without parsing.
    /// </summary>
    public bool IsMoneyLevel
    {
        get {
            if( dungeonID != 0 ) {
                return getStageID(dungeonID) == 2003;
            }
            return false;
        }        
    }

    /// <summary>
    /// Posts ClearInfo to fighting/clearinstance and applies the reply to MainPlayer records, per
    /// battle type. Then it wipes the local battle save and runs onReturn. The battle type comes
    /// from levelID, not from the BattleType field.
    /// </summary>
    public void returnDataToServer(System.Action onReturn, float connectDelay = connectUIWaitSeconds)
    {
        // The game clock goes back to normal speed before the request, whatever speed or pause the
        // fight ended at.
        Time.timeScale = 1.0f;

        CUIWebService.RequestWithConnectUI("fighting/clearinstance", Json.Serialize(ClearInfo), connectDelay, true, (WebService.CWebServiceResult result) =>
        {
            // On a server error only the message is shown. OnServerReturn, the local save and
            // onReturn are all left untouched, so a caller waiting on onReturn gets no call.
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                return;
            }

            // A "cheaters" value of 0 applies the full settle and 1 only drops DropInfo. Any other
            // value skips both branches. The guild activity step, the flag and the callback below
            // still run in all three cases.
            if (result.jsonValue.Get<int>("cheaters") == 0)
            {
                Game.BattleType battleType = getLevelBattleType(levelID);

                if (battleType == Game.BattleType.Expedition)
                {
                    Singleton<MainPlayer>.Instance.ExpeditionRecord++;

                    Singleton<MainPlayer>.Instance.QuestAddRecord(29, 0,
                        Singleton<MainPlayer>.Instance.ExpeditionRecord);
                    Singleton<MainPlayer>.Instance.QuestAddRecord(35, 0,
                        Singleton<MainPlayer>.Instance.ExpeditionRecord);


                    // Throws if ClearInfo has no "Members" key. It yields null if the value is
                    // stored as any other type than List<Dictionary<string,int>>.
                    var Members = ClearInfo["Members"] as List<Dictionary<string, int>>;

                    Singleton<MainPlayer>.Instance.expeditionManager.updataexHeroList(Members);
                   
                }

                else if (battleType == Game.BattleType.Guild)
                {
                    if (result.jsonValue.Contains("guildinstancegift"))
                    {
                        Singleton<MainPlayer>.Instance.GuildInformation.GuildInstanceItem = result.jsonValue.Get<List<object>>("guildinstancegift");
                    }

                    if (result.jsonValue.Contains("guildinstanceAlreadyEnd"))
                    {
                        Singleton<MainPlayer>.Instance.GuildInformation.GuildInstaceState = true;
                    }

                    if (result.jsonValue.Contains("guildstate"))
                        Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();

                    if (result.jsonValue.Contains("guildpoint"))
                    {
                        // Damage is read from ClearInfo["Guild"] and defaults to 0 when the key is
                        // missing. Both quest records get the same amount.
                        int enemyDamege = 0;
                        if (ClearInfo.ContainsKey("Guild"))
                        {
                            enemyDamege = System.Convert.ToInt32(ClearInfo["Guild"]);
                        }
                        Singleton<MainPlayer>.Instance.QuestAddRecord(37, 0, enemyDamege);
                        Singleton<MainPlayer>.Instance.QuestAddRecord(37, 1, enemyDamege);

                        Singleton<MainPlayer>.Instance.GuildInformation.OldGuildPoint = result.jsonValue.Get<int>("guildpoint");

                        // Play count of this guild level, keyed by the level ID as a string: it
                        // adds 1 to an existing count or starts at 1. EnterInstance runs the same
                        // count on entry, so one entered and cleared guild level adds 2.
                        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist.ContainsKey(System.Convert.ToString(levelID)))
                            Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist[System.Convert.ToString(levelID)] =
                                System.Convert.ToInt32(Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist[System.Convert.ToString(levelID)]) + 1;
                        else 
                            Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist.Add(System.Convert.ToString(levelID), 1);

                    }
                } else if (battleType == Game.BattleType.Unlimited) {
                    // Each endless clear advances endlessLevel by one. bestendlesslevel is raised
                    // only when some endless table row has this LevelID and RecordLevel 1.
                    Singleton<MainPlayer>.Instance.endlessLevel = Singleton<MainPlayer>.Instance.endlessLevel + 1;
                    foreach (int id in CommonData.Instance.mEndlessLevelTable.GetIDList()) {
                        if (CommonData.Instance.mEndlessLevelTable.GetValue<int>(id, "LevelID", 0) == levelID &&
                            CommonData.Instance.mEndlessLevelTable.GetValue<int>(id, "RecordLevel", 0) == 1) {
                            Singleton<MainPlayer>.Instance.bestendlesslevel = Singleton<MainPlayer>.Instance.endlessLevel;
                        }
                    }
                    Singleton<MainPlayer>.Instance.AddStageRecord(levelID, 1);
                    Singleton<MainPlayer>.Instance.QuestAddRecord(46, 3, 1);
                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eEndlessLevel);
                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eExplore);
                }
                else
                {
                    // Normal stages record one clear and the rank the fight reported.
                    Singleton<MainPlayer>.Instance.AddStageRecord(levelID, 1);
                    Singleton<MainPlayer>.Instance.UpdateRank(levelID, (int)ClearInfo["getRank"]);
                }

                // pvptype must already hold the outcome before this call, or an ARAM story win is
                // not counted.
                if (battleType == Game.BattleType.ARAMStory && pvptype == BattleInfo.PVPtype.win)
                {
                    Singleton<MainPlayer>.Instance.QuestAddRecord(21, 1, 1);
                    Singleton<MainPlayer>.Instance.QuestAddRecord(31, 0, 1);
                }

                Singleton<MainPlayer>.Instance.QuestAddRecord(15, levelID, 1);

                // The stage's Type number from the level group table is the quest parameter. Guild
                // battles skip this record.
                if (battleType != Game.BattleType.Guild)
                {
                    Singleton<MainPlayer>.Instance.QuestAddRecord(16, getLevelBattleNumber(levelID), 1);
                }



                // The drops are emptied and the whole reply is kept in returnData for the reward
                // screens.
                DropInfo.Clear();
                //reward

                returnData = result.jsonValue.GetMap();
            }
            else if (result.jsonValue.Get<int>("cheaters") == 1)
            {
                DropInfo.Clear();
            }

            //Guild 
            if (CommonData.Instance.mLevelTable.GetValue<int>(levelID, "StaminaCost", 0) != 0 && Singleton<MainPlayer>.Instance.GuildInformation.GuildInfor.guildid != 0)
            {
                float AddActiveValue = System.Convert.ToSingle(CommonData.Instance.GetSetting("GuildAddActive"));
                Singleton<MainPlayer>.Instance.TodayGuildActive += (int)((CommonData.Instance.mLevelTable.GetValue<int>(levelID, "StaminaCost", 0) - 1) * AddActiveValue);
            }

            // Marks the reply as handled and wipes the battle save held by PlayerPrefController
            // before handing control back.
            OnServerReturn = true;
            PlayerPrefController.ClearAllData();
            if(onReturn != null)
                onReturn();
        });                   
    }


    /// <summary>
    /// Leaves the battle without a clear. It either goes straight to login, or builds a leave
    /// request from ClearInfo and death state. PVP, ARAM, formation PVP, mine and world boss leaves
    /// run action without a request. Other battles post fighting/leaveinstance and run action only
    /// on a non-error reply.
    /// </summary>
    public void leaveInstanceToServer(System.Action action)
    {
        // getLevelBattleType maps level 100001 to Opening. A death in any other level sets the
        // BadFightingEnd pref.
        if (levelID != 100001 && isDead)
        {
            PlayerPrefs.SetInt("BadFightingEnd", 1);
            PlayerPrefs.Save();
        }

        // The flag is reset before anything else, so the next leave takes the normal path. This
        // branch logs in again and goes to the lobby, sends no leaveinstance request, never runs
        // action and returns.
        if (isLeaveToLogin)
        {
            isLeaveToLogin = false;

            PlayerPrefs.SetInt("NewGuideFightingEnd", 1);
            PlayerPrefs.DeleteKey("GoToTutorial");
            PlayerPrefs.Save();

            Main.Instance.LoginToGameServer(() =>
            {
                ToLobbyScene(
                        () =>
                        {
                            // Before the scene switch the main character's AI is turned off,
                            // physics time is reset and the battle save is wiped. After it, the
                            // saved sound volumes are applied again.
                            TELRIRELMainController.Instance.MainPC.AI.enabled = false;
                            PauseController.Instance.ResetPhysicsTime();
                            PlayerPrefController.ClearAllData();
                        },
                        () =>
                        {
                            Singleton<GameSoundManager>.Instance.SetBGMVolume();
                            Singleton<GameSoundManager>.Instance.SetVoiceVolume();
                            Singleton<GameSoundManager>.Instance.SetSEVolume();
                        });
            });

            return;
        }

        // A plain leave empties ClearInfo before it is wrapped, so the server gets an empty result
        // and IsShowBattleReward no longer counts it.
        if (isLeave)
        {
            ClearInfo.Clear();
        }

        Dictionary<string, object> enterInfo = new Dictionary<string, object>();
        // enterInfo holds ClearInfo itself, not a copy. It is serialized when the request is
        // built, so the clear in the reply handler cannot change what was sent.
        enterInfo.Add("clearinfo", ClearInfo);

        // 進出流程

        if (ExIsDead)
        {
            // The dead expedition's mercenary state is stored in the expedition manager. This
            // reads Mercenary[0], so the list must hold a hero whenever the account ID is
            // non-zero.
            if (Singleton<BattleInfo>.Instance.MercenaryAccountID != 0)
            {
                Singleton<MainPlayer>.Instance.expeditionManager.exmercenary.Count = MercenaryUseCount;
                Singleton<MainPlayer>.Instance.expeditionManager.exmercenary.Account = MercenaryAccountID;
                Singleton<MainPlayer>.Instance.expeditionManager.exmercenary.hero = Mercenary[0];
            }
            
            List<Dictionary<string, int>> members = new List<Dictionary<string, int>>();
            Dictionary<string, int> member = null;


            // Every team member is reported with HP 100, MP 100 and UC 0, together with its hero
            // ID, whatever state it was in when the fight ended.
            for (int i = 0, imax = Singleton<MainPlayer>.Instance.GetTeamCount(teamGroupID); i < imax; ++i)
            {
                member = new Dictionary<string, int>();
                int hid = Singleton<MainPlayer>.Instance.GetTeamMember(teamGroupID, i).m_iHeroID;
                member.Add("HP", 100);
                member.Add("MP", 100);
                member.Add("UC", 0);
                member.Add("ID", hid);
                members.Add(member);
            }
           
            enterInfo.Add("MercenaryAccountID", MercenaryAccountID);
            enterInfo.Add("MercenaryCount", MercenaryUseCount);
            enterInfo.Add("MercenaryHeroID", MercenaryHeroID);
            enterInfo.Add("Members", members);
            // Room and exit come from the live dungeon controller, not from the roomID and exitID
            // fields.
            enterInfo.Add("RoomID", TELRIRELMainController.Instance.Dungeon.CurrentRoom.RoomID);
            enterInfo.Add("ExitID", TELRIRELMainController.Instance.entryExitID);
        }
        if (isDead)
        {
            // The death flag travels as the string "1".
            enterInfo.Add("IsDead", "1");
        }

        // These modes settle through their own clear calls, so leaving only runs action. ARAM and
        // PVP3 store a loss in pvptype, so the later clear call reports lose. ARAM is tested by
        // levelID and the rest by the BattleType field.
        if (IsPVP)
        {
            if (action != null)
                action();
        }
        else if (getLevelBattleType(levelID) == Game.BattleType.ARAM)
        {
            pvptype = BattleInfo.PVPtype.lose;
            if (action != null)
                action();
        }
        else if (BattleType == Game.BattleType.PVP3)
        {
            pvptype = BattleInfo.PVPtype.lose;
            if (action != null)
                action();
        }
        else if (BattleType == Game.BattleType.Mine)
        {
            if (action != null)
                action();
        }
        else if (BattleType == Game.BattleType.WorldBoss)
        {
            if (action != null)
                action();
        }
        else
        {
            CUIWebService.RequestWithConnectUI("fighting/leaveinstance", Json.Serialize(enterInfo), true, true, (WebService.CWebServiceResult result) =>
            {
                if (result.jsonValue.Get<int>("errorcode") > 0)
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                    return;
                }

                // The endless hint is refreshed as soon as the server accepts the leave, before
                // the reply map is checked.
                if (getLevelBattleType(levelID) == Game.BattleType.Unlimited)
                    Singleton<CUIManager>.Instance.UpdateHintUI(HintType.eEndlessLevel);

                // On a non-null reply the battle state is reset and action runs. The mercenary
                // fields are reset only after action, so action still sees the mercenary of the
                // battle just left.
                Dictionary<string, object> tmpReturnData = result.jsonValue.GetMap();
                if (tmpReturnData != null)
                {
                    ExIsDead = false;
                    DropInfo.Clear();
                    returnData.Clear();
                    ClearInfo.Clear();
                    DropInfo.Clear();

                    returnData = result.jsonValue.GetMap();
                    action();

                    Singleton<BattleInfo>.Instance.MercenaryAccountID = 0;
                    Singleton<BattleInfo>.Instance.MercenaryHeroID = 0;
                    Singleton<BattleInfo>.Instance.Mercenary.Clear();
                }
            });
        }
    }

    /// <summary>
    /// Asks the server for revive number ReviveCount + 1; EnterInstance resets the count, so the
    /// first revive of a battle sends 1. The local count only advances after success, so a refused
    /// revive can be retried with the same number.
    /// </summary>
    public void Revive(System.Action action)
    {
        Dictionary<string, string> reviveInfo = new Dictionary<string, string>();
        reviveInfo.Add("levelID", levelID.ToString());
        reviveInfo.Add("count", (Singleton<MainPlayer>.Instance.ReviveCount + 1).ToString());
        CUIWebService.RequestWithConnectUI("fighting/revive", Json.Serialize(reviveInfo), true, true, (WebService.CWebServiceResult result) =>
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                return;
            }

            Singleton<MainPlayer>.Instance.ReviveCount++;
            // The gem total is replaced by the server's value, or 0 when the reply lacks it.
            Singleton<MainPlayer>.Instance.Gem = result.jsonValue.Get<uint>("gem", 0);

            if (action != null)
                action();
        });
    }

    //請求進入關卡
    public void EnterInstance( int LevelID, System.Action action, bool bag = true)
    {
        // With bag true, a full new-equipment bag stops entry: a message opens the backpack
        // window, no request is sent, and action never runs. Passing bag false skips this check.
        if (bag && !Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
        {
            //背包滿了
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI50029"), new EventDelegate(() =>
            {
                Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack");
            }));
        }
        else
        {
            // Per-battle state is reset before the request, so even a refused entry clears the
            // previous battle's PVP flag, difficulty, expedition list, room, exit, mercenary use
            // count and revive count. MercenaryAccountID and MercenaryHeroID are kept because the
            // request sends them.
            IsPVP = false;
            IsNewGuide = false;
            exDifficulty = -1;
            exHeroList.Clear();

            roomID = string.Empty;
            exitID = string.Empty;

            MercenaryUseCount = 0;
            Singleton<MainPlayer>.Instance.ReviveCount = 0;

            // The allowed auto speed is read again from the VIP service on every entry.
            MaxAutoSpeed = Singleton<MainPlayer>.Instance.GetVIPService<int>("AutoSpeed");

            Dictionary<string, object> enterInfo = new Dictionary<string, object>();
            enterInfo.Add("levelID", LevelID);
            enterInfo.Add("accountID", MercenaryAccountID);
            enterInfo.Add("heroID", MercenaryHeroID);

            CUIWebService.RequestWithConnectUI("fighting/enterinstance", Json.Serialize(enterInfo), true, true, (WebService.CWebServiceResult result) =>
            {
                // Error 5 with the message "Can Not Play" shows an alert, and any other message
                // calls NotInGuild. Codes 8, 6 and 1013 have their own dialogs, and any other
                // positive code shows the server's message. Every error returns before any battle
                // state changes.
                if (result.jsonValue.Get<int>("errorcode") == 5)
                {
                    Dictionary<string, object> tmpMap = result.jsonValue.GetMap();
                    string temp = tmpMap["msg"] as string;
                    if (temp == "Can Not Play")
                    {
                        Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI20807"));
                    }
                    else
                    {
                        Singleton<MainPlayer>.Instance.GuildInformation.NotInGuild();
                    }
                    return;
                }

                if (result.jsonValue.Get<int>("errorcode") == 8)
                {
                    Singleton<CUIManager>.Instance.ShowMessage(Localization.Get("UI20698"), string.Empty, Localization.Get("UI20820"), new EventDelegate(() =>
                    {
                        Singleton<MainPlayer>.Instance.Mercenarys.LoadMercenary(string.Empty);
                    }));
                    return;
                }
                else if (result.jsonValue.Get<int>("errorcode") == 6)
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI130024"), new EventDelegate(() =>
                    {
                        Singleton<CUIManager>.Instance.CloseLastWindow();
                        Singleton<CUIManager>.Instance.CloseLastWindow();
                    }));
                    return;
                }
                else if (result.jsonValue.Get<int>("errorcode") == 1013)
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI1013"));
                    return;
                }
                else if (result.jsonValue.Get<int>("errorcode") > 0)
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                    return;
                }

                // Room and exit are replaced only when the reply carries RoomID, and then both
                // fall back to empty if their values are missing.
                if (result.jsonValue.Contains("RoomID"))
                {
                    roomID = result.jsonValue.Get<string>("RoomID", string.Empty);
                    exitID = result.jsonValue.Get<string>("ExitID", string.Empty);
                }

                Dictionary<string, object> tmpReturnData = result.jsonValue.GetMap();
                if (tmpReturnData != null)
                {
                    // BattleType comes from the requested LevelID, before the server's own level
                    // ID is read from the instance map.
                    BattleType = getLevelBattleType(LevelID);
                    DropInfo.Clear();
                    var encryString = CJsonValue.CreateFromObject(tmpReturnData["instance"]);
                    
                    // With a mercenary, an expedition takes the use count kept by the expedition
                    // manager. Other modes add the account to the use list for this battle type's
                    // mercenary category and add two quest records.
                    if (MercenaryAccountID != 0)
                    {
                        if (BattleType == Game.BattleType.Expedition)
                        {
							maxMercenaryUseCount = Singleton<MainPlayer>.Instance.GetVIPService<int>("ExpeditionMercenaryCount");
                            MercenaryUseCount = Singleton<MainPlayer>.Instance.expeditionManager.exmercenary.Count;
                        }
                        else
                        {
                            maxMercenaryUseCount = Singleton<MainPlayer>.Instance.GetVIPService<int>("FriendCount");

                            
                            var type = Singleton<MainPlayer>.Instance.Mercenarys.SwitchBattleTypetoMer(BattleType);
                            Singleton<MainPlayer>.Instance.Mercenarys.UseMercenaryList[type].Add(MercenaryAccountID);

                            Singleton<MainPlayer>.Instance.QuestAddRecord(7, 12, 1);
                            Singleton<MainPlayer>.Instance.QuestAddRecord(33, 12, 1);
                        }
                    }

                    // Guild levels are counted on entry the same way returnDataToServer counts
                    // them on clear.
                    if (BattleType == Game.BattleType.Guild)
                    {
                        if (Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist.ContainsKey(System.Convert.ToString(LevelID)))
                            Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist[System.Convert.ToString(LevelID)] =
                                    System.Convert.ToInt32(Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist[System.Convert.ToString(LevelID)]) + 1;
                        else
                            Singleton<MainPlayer>.Instance.GuildInformation.GuildInstancelist.Add(System.Convert.ToString(LevelID), 1);
                    }

                    if (BattleType == Game.BattleType.Unlimited) {
                        Singleton<MainPlayer>.Instance.QuestAddRecord(7, 26, 1);
                        Singleton<MainPlayer>.Instance.QuestAddRecord(33, 26, 1);
                        Singleton<MainPlayer>.Instance.QuestAddRecord(33, 26, 1);
                        Singleton<MainPlayer>.Instance.QuestAddRecord(46, 0, 1);
                    }

                    // A level with no stage record yet is treated as first play, which IsNewGuide
                    // passes on to the loading screen.
                    if (Singleton<MainPlayer>.Instance.GetStageRecord(LevelID) == null)
                        IsNewGuide = true;

                    // dungeonID and levelID come from the server's instance map, not from the
                    // LevelID argument, and DropInfo becomes that same map.
                    var tmpInstance = encryString.GetMap();
                    dungeonID = System.Convert.ToInt32(tmpInstance["dungeonID"]);
                    levelID = System.Convert.ToInt32(tmpInstance["levelID"]);
                    DropInfo = tmpInstance;

                    // Stamina and its timer are replaced by the server's values as soon as entry
                    // succeeds.
                    Singleton<MainPlayer>.Instance.SetStamina(System.Convert.ToUInt32(tmpReturnData["stamina"]), System.Convert.ToInt32(tmpReturnData["staminatimer"]));
                    
                    // Enter gets the requested ID for its type and power lookups, while the
                    // levelID field now holds the server's value.
                    Enter(LevelID, levelID, action);
                }
            });
          
        }
    }

    /// <summary>
    /// Sets up a battle the server has accepted: the battle type, expedition data or ARAM story
    /// opponents, ForceRate and each team hero's extra stats, then runs action. Type and ForceRate
    /// come from the LevelID argument, but PowerData's level table check reads the levelID field.
    /// </summary>
    public void Enter(int LevelID, int newLevelID, System.Action action)
    {
        // Hero force goes back to 100 at each entry; ClearAram does the same.
        _heroForce      = 100;
        BattleType      = getLevelBattleType(LevelID);

        if (BattleType == Game.BattleType.Expedition)
        {
            // Expedition difficulty and exForce are copied from the expedition manager. exForce is
            // read only while ExpeditionRecord indexes inside its list.
            exDifficulty = Singleton<MainPlayer>.Instance.expeditionManager.exDifficulty;

            if (Singleton<MainPlayer>.Instance.ExpeditionRecord < Singleton<MainPlayer>.Instance.expeditionManager.exForce.Count)
            {
                exForce = Singleton<MainPlayer>.Instance.expeditionManager.exForce[Singleton<MainPlayer>.Instance.ExpeditionRecord];
            }
                        
            // Uses Add, so exHeroList must be empty first; EnterInstance clears it before the
            // request.
            foreach (var role in Singleton<MainPlayer>.Instance.expeditionManager.exHeroDict)
            {
                exHeroList.Add(role.Key, role.Value);
            }

            // Every filled slot of the chosen team is passed to the expedition manager, so the
            // manager tracks those heroes for this run.
            if (Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.ContainsKey(teamGroupID)) {
                foreach (var role in Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[teamGroupID].m_Group)
                {
                    if (role.Value.m_iID != 0)
                    {
                        Singleton<MainPlayer>.Instance.expeditionManager.updataexHeroList(role.Value.m_iID);
                    }
                }
            }
        }

        // update Aram story record
        if(BattleType == Game.BattleType.ARAMStory)
        {
            Singleton<MainPlayer>.Instance.QuestAddRecord(21, 0, 1);


            // The opponent team is rebuilt from the ARAM enemy table, one hero per row for this
            // level, each at rank 1 and star 1. Rows CreateHero can't build are skipped. A level
            // missing from the table leaves PVPOpponentTeam as it was.
            if (CommonData.Instance.mAramEnemyHeroTable.HasKey(LevelID))
            {
                Singleton<BattleInfo>.Instance.PVPOpponentTeam.Clear();
                for (int i = 0, j = CommonData.Instance.mAramEnemyHeroTable.GetIDCount(LevelID); i < j; ++i)
                {
                    Hero hero = null;
                    if (CharMaker.CreateHero(CommonData.Instance.mAramEnemyHeroTable.GetValue<int>(LevelID, i, "HeroID", 0), out hero, false))
                    {
                        hero.m_iRank = 1;
                        hero.m_iStar = 1;
                        Singleton<BattleInfo>.Instance.PVPOpponentTeam.Add(hero);
                    }
                }
            }
        }

        // Guild battles fix ForceRate at 100. Other battles parse the Rate column of the band
        // PowerData picks, using whatever LevelPower holds at this point, since EnterInstance does
        // not set it.
        if (BattleType == Game.BattleType.Guild)
        {
            //不管是主角或隊友天賦戰力一律計算
            ForceRate = 100;
        }
        else
        {
            //不管是主角或隊友天賦戰力一律計算
            ForceRate = int.Parse(PowerData(getLevelBattleType(LevelID), LevelPower, teamGroupID)["Rate"]);
        }

        SetMyHeroOtherParameter();

        if(action != null)
            action();
    }

    /// <summary>
    /// For every slot of team teamGroupID with a non-zero hero ID, recomputes that hero's extra
    /// attributes (passing formation on) and its extra power. It does nothing when the group is
    /// missing. GetHeroByID must find each such ID.
    /// </summary>
    public void SetMyHeroOtherParameter(bool formation = false)
    {
        if (Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.ContainsKey(teamGroupID))
        {
            foreach (var member in Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[teamGroupID].m_Group)
            {
                if (member.Value.m_iID != 0)
                {
                    Singleton<MainPlayer>.Instance.GetHeroByID(member.Value.m_iID).GetOtherAddAttrbute(formation);
                    Singleton<MainPlayer>.Instance.GetHeroByID(member.Value.m_iID).GetOtherAddPower();
                }
            }
        }
    }

    /// <summary>
    /// Reads the opponent data stored by the last SetPvPOtherAttr call, so that call must come
    /// first for the same opponent, as EnterPVP does.
    /// </summary>
    public void SetEnemyHeroOtherParameter( ref Hero hero, bool formation = false)
    {
        //PVP專用
        hero.GetOtherAddAttrbute(eTeamLevel, CRecord, relicMap, FetterRecord, formation);
        hero.GetOtherAddPower( eTeamLevel, eChessPower, relicMap);
    }

    #region PVP
    /// <summary>
    /// Opponent heroes for PVP and ARAM story fights. The PVP and ARAM clear calls empty it after a
    /// successful reply.
    /// </summary>
    public List<Hero> PVPOpponentTeam = new List<Hero>();

    /// <summary>
    /// Only EnterPVP sets this true; every other entry path sets it false.
    /// </summary>
    public bool IsPVP;
    public int OpponentID;
    /// <summary>
    /// Cooldown in seconds from the last clearpvp reply. ClearPVP also saves its end time in
    /// PlayerPrefs.
    /// </summary>
    public int PvPCDtimer;
    public string PVPrank = string.Empty;
    public string OldPVPrank = string.Empty;
    public List<object> PVPOpponentData = new List<object>();
    public List<object> PVPLog = new List<object>();
    /// <summary>
    /// Outcome of the last PVP-like fight. The clear calls and returnDataToServer read it, so it
    /// must be set before them. Leaving ARAM or PVP3 early sets lose.
    /// </summary>
    public BattleInfo.PVPtype pvptype = BattleInfo.PVPtype.win;
    /// <summary>
    /// Sent with clearpvp, then emptied after a successful reply.
    /// </summary>
    public string RevengeTime = string.Empty;

    /// <summary>
    /// Formation score from before the last clear. ClearFormationPVP subtracts it from the new
    /// score to get the gain.
    /// </summary>
    public int OldFormationPVPScore;
    /// <summary>
    /// Formation group read just before the clear request is sent.
    /// </summary>
    public int OldFormationPVPGroup;
    /// <summary>
    /// True when the last formation clear reply held a non-zero GiftIndex. The rank is then in
    /// HasNewFormationCheatRank.
    /// </summary>
    public bool HasNewFormationCheat;
    public int HasNewFormationCheatRank;

    public List<Dictionary<string, Hero>> eAllHero = new List<Dictionary<string, Hero>>();
    public List<FormationType> eAllType = new List<FormationType>();

    /// <summary>
    /// ARAM difficulty for each camp. -1 leaves IDs unchanged, and ClearAram resets both to -1.
    /// </summary>
    public int m_aramDifficulty = -1;
    public int e_aramDifficulty = -1;

    /// <summary>
    /// Replaces all opponent extras from one server map. It needs the keys ChessAttr, TeamLevel,
    /// ChessPower, relicRecord and fetterRecord. The relic and fetter maps are cleared first, so
    /// nothing carries over from an earlier opponent.
    /// </summary>
    public void SetPvPOtherAttr(Dictionary<string, object> map)
    {
        relicMap.Clear();
        FetterRecord.Clear();

        CRecord      = map["ChessAttr"]   as Dictionary<string, object>;
        eTeamLevel   = System.Convert.ToInt32(map["TeamLevel"]);
        eChessPower  = System.Convert.ToInt32(map["ChessPower"]);
        
        // Each relic is loaded from its own map and keyed by its id. Two relics with the same id
        // make Add throw.
        foreach ( var tmp in map["relicRecord"] as Dictionary<string, object>)
        {
            Relic relic = new Relic();
            relic.Load( tmp.Value as Dictionary<string, object> );

            relicMap.Add(relic.id, relic);
        }

        var FetterTmp = map["fetterRecord"] as List<object>;
        Dictionary<string, object>  Json; 
        foreach (var tempMap in FetterTmp)
        {
            Json = tempMap as Dictionary<string, object>;
            // Equip goes through int before bool, so a boxed true becomes 1 and then true, and a 0
            // becomes false.
            bool equip = false; 
            int Value = System.Convert.ToInt32(Json["Equip"]);   // 不知道為什麼 有些會傳0 1  有些會 true false 
            equip = System.Convert.ToBoolean(Value);
            var record = new Fetter(
                                    System.Convert.ToInt32(Json["FetterHeroID"]),
                                    System.Convert.ToInt32(Json["Rank"]),
                                    System.Convert.ToInt32(Json["Level"]),
                                    equip);

            // Fetters are grouped by MainHeroID: the first one for a hero creates its list and
            // later ones are appended.
            if ( FetterRecord.ContainsKey(System.Convert.ToInt32(Json["MainHeroID"])))
            {
                FetterRecord[ System.Convert.ToInt32(Json["MainHeroID"]) ].Add(record);
            }
            else
            {
                List<Fetter> fetter = new List<Fetter>();
                fetter.Add(record);
                FetterRecord.Add(System.Convert.ToInt32(Json["MainHeroID"]), fetter);
            }
        }
    }

    /// <summary>
    /// Asks the server whether a fight was left unfinished, and dispatches on the reply's keys in
    /// the order Score, BossID, dungeonID. Formation PVP data just updates and continues, while a
    /// world boss or a dungeon offers a resume dialog. A reply with none of these keys runs action.
    /// An error reply shows its message and never runs action.
    /// </summary>
    public void CheckReStart(System.Action action)
    {
        // These two flags are captured by the dialog callbacks and set only inside them, once the
        // player has chosen to resume.
        bool SaveDataInit = false;
        bool clinetData = false;

        //連線ui 跟主畫面連線ui差異:是否重連後依舊顯示
        CUIWebService.RequestWithConnectUI("fighting/checkrestart", string.Empty, true, Localization.Get("LS2006"), true, (WebService.CWebServiceResult result) =>
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
            }
            else
            {
                // Formation PVP only needs the current score and group copied before action runs.
                if (result.jsonValue.Contains("Score"))
                {
                    Singleton<MainPlayer>.Instance.FormationPVPInfor.Score = System.Convert.ToInt32(result.jsonValue["Score"]);
                    Singleton<MainPlayer>.Instance.FormationPVPInfor.Group = System.Convert.ToInt32(result.jsonValue["Group"]);
                    if (action != null)
                        action();

                }
                else if (result.jsonValue.Contains("BossID"))
                {
                    var tmpReturnData = result.jsonValue.GetMap();
                    if (tmpReturnData != null)
                    {
                        // Boss data is fetched before deciding. A non-zero BossStage means the
                        // boss can't be resumed, so it is cleared with 0 damage and the flow moves
                        // on. Otherwise the player is asked whether to resume.
                        Singleton<MainPlayer>.Instance.worldBossManager.GetWorldBoss(() =>
                            {
                                levelID = System.Convert.ToInt32(tmpReturnData["BossID"]);
                                BattleType = getLevelBattleType(levelID);

                                if (Singleton<MainPlayer>.Instance.worldBossManager.BossData.BossStage != 0)
                                    Singleton<MainPlayer>.Instance.worldBossManager.ClearWorldBoss(0, false, () =>
                                    {
                                        if (action != null)
                                            action();
                                    });
                                else
                                {
                                    Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, Localization.Get("UI20027"), Localization.Get("UI20028"),
                                        new EventDelegate(() =>
                                        {
                                            // The local save is read only when the controller
                                            // reports one. Boss damage starts again from 0 either
                                            // way.
                                            if (SaveController.Saved)
                                            {
                                                SaveDataInit = LoadSaveData();
                                            }


                                            int tmpPower = 0;
                                            Singleton<MainPlayer>.Instance.worldBossManager.PlayerDamage = 0;
                                            // Saved data is used only when it loaded, belongs to
                                            // this player's PlayerUniqueLabel, and names the same
                                            // dungeon as BossID. LoadSaveData has just overwritten
                                            // dungeonID, so this compares the save with the
                                            // server.
                                            if (SaveDataInit)
                                            {
                                                int tmpDungeonId = System.Convert.ToInt32(tmpReturnData["BossID"]);
                                                Server = true;
                                                if (SaveController.LoadedAccountID == Singleton<Main>.Instance.PlayerUniqueLabel)
                                                {
                                                    if (tmpDungeonId == dungeonID)
                                                    {
                                                        clinetData = true;
                                                        BattleType = Game.BattleType.WorldBoss;
                                                        tmpPower = getLevelPower(levelID);
                                                        LevelPower = tmpPower;
                                                        MaxAutoSpeed = 1;

                                                        teamGroupID = teamGroupID = 9;//beacuse world boss battle use 9
                                                        ForceRate = 100;
                                                    }

                                                }
                                            }

                                            // Otherwise the boss fight starts fresh: the save is
                                            // wiped, per-battle state is reset, and the boss
                                            // becomes the dungeon with team 9 and ForceRate 100.
                                            if (!clinetData)
                                            {
                                                PlayerPrefController.ClearAllData();

                                                IsPVP = false;
                                                exDifficulty = -1;
                                                exHeroList.Clear();

                                                roomID = string.Empty;
                                                exitID = string.Empty;

                                                MercenaryUseCount = 0;

                                                
                                                tmpPower = getLevelPower(levelID);
                                                LevelPower = tmpPower;
                                                dungeonID = System.Convert.ToInt32(tmpReturnData["BossID"]);
                                                BattleType = Game.BattleType.WorldBoss;
                                                MaxAutoSpeed = 1;

                                                

                                                teamGroupID = teamGroupID = 9;//beacuse world boss battle use 9
                                                ForceRate = 100;

                                            }

                                            SetMyHeroOtherParameter();
                                            // StartCoroutine with a string finds timestop by name,
                                            // so renaming that method makes this call fail only at
                                            // run time.
                                            StartCoroutine( "timestop");

                                        }), new EventDelegate(() =>
                                        { 
                                            // Declining the resume clears the boss with 0 damage
                                            // before action runs.
                                            Singleton<MainPlayer>.Instance.worldBossManager.ClearWorldBoss(0, false, () =>
                                            {
                                                if (action != null)
                                                    action();
                                            });
                                        }));
                                }

                            });
                    }
                    else if (action != null)
                        action();

                }
                else if (result.jsonValue.Contains("dungeonID"))
                {
                    // The drops are emptied before either resume choice fills them again.
                    DropInfo.Clear();
                    var tmpReturnData = result.jsonValue.GetMap();
                    if (tmpReturnData != null)
                    {
                        levelID = System.Convert.ToInt32(tmpReturnData["levelID"]);
                        BattleType = getLevelBattleType(levelID);
                        // An ARAM story fight is never resumed: the save is wiped, levelID goes
                        // back to 0 and action runs without a dialog.
                        if (getLevelBattleType(levelID) == Game.BattleType.ARAMStory)
                        {
                            PlayerPrefController.ClearAllData();  
                            levelID = 0;
                            if(action != null)
                                action();
                            return;
                        }

                        Singleton<CUIManager>.Instance.ShowDialog(string.Empty, string.Empty, Localization.Get("UI20027"), Localization.Get("UI20028"),
                                      new EventDelegate(() =>
                                      {
                                          if (Singleton<MainPlayer>.Instance.GetStageRecord(levelID) == null)
                                              IsNewGuide = true;

                                          if (SaveController.Saved)
                                          {
                                              SaveDataInit = LoadSaveData();
                                          }
                                          int tmpPower = 0;
                                          // The same three checks as the boss path decide between
                                          // saved data and a fresh start: the save loaded, the
                                          // account matches, and the dungeon matches the server's.
                                          if (SaveDataInit)
                                          {
                                              int tmpDungeonId = System.Convert.ToInt32(tmpReturnData["dungeonID"]);
                                              Server = true;
                                              if (SaveController.LoadedAccountID == Singleton<Main>.Instance.PlayerUniqueLabel)
                                              {
                                                  if (tmpDungeonId == dungeonID)
                                                  {
                                                      clinetData = true;
                                                      // The save keeps the drops left, the instance the stage's gold.
                                                      DropInfo.Add("money", new CJsonValue(tmpReturnData["instance"] as string).GetMap()["money"]);

                                                      // A resumed expedition takes back its mercenary from
                                                      // the expedition manager when an account is stored,
                                                      // and refreshes exForce while the record indexes
                                                      // inside that list.
                                                      if (getLevelBattleType(levelID) == Game.BattleType.Expedition)
                                                      {
                                                          if (Singleton<MainPlayer>.Instance.expeditionManager.exmercenary.Account != 0)
                                                          {
                                                              Mercenary.Add(Singleton<MainPlayer>.Instance.expeditionManager.exmercenary.hero);
                                                              maxMercenaryUseCount = Singleton<MainPlayer>.Instance.GetVIPService<int>("ExpeditionMercenaryCount");
                                                              MercenaryUseCount = Singleton<MainPlayer>.Instance.expeditionManager.exmercenary.Count;
                                                          }

                                                          if (Singleton<MainPlayer>.Instance.ExpeditionRecord < Singleton<MainPlayer>.Instance.expeditionManager.exForce.Count)
                                                          {
                                                              exForce = Singleton<MainPlayer>.Instance.expeditionManager.exForce[Singleton<MainPlayer>.Instance.ExpeditionRecord];
                                                          }
                                                      }



                                                      // Power, team and ForceRate are rebuilt from the
                                                      // level table, because the save does not hold them.
                                                      tmpPower = getLevelPower(levelID);
                                                      LevelPower = tmpPower;

                                                      // A mercenary in the reply is rebuilt as a hero and
                                                      // capped by the VIP service value FriendCount.
                                                      if (result.jsonValue.Contains("mercenary"))
                                                      {
                                                          Mercenary.Add(new Hero( result.jsonValue.Get<Dictionary<string, object>>("mercenary")));
                                                          maxMercenaryUseCount = Singleton<MainPlayer>.Instance.GetVIPService<int>("FriendCount");
                                                      }

                                                      MaxAutoSpeed = Singleton<MainPlayer>.Instance.GetVIPService<int>("AutoSpeed");


                                                      teamGroupID = CommonData.Instance.mLevelTable.GetValue<int>(levelID, "Team", 0);
                                                      ForceRate = int.Parse(PowerData(getLevelBattleType(levelID), tmpPower, teamGroupID)["Rate"]);
                                                  }
                                              }
                                          }

                                          // The fresh path repeats EnterInstance's reset, prepares
                                          // expedition data, and makes DropInfo the server's
                                          // instance map.
                                          if (!clinetData)
                                          {
                                              PlayerPrefController.ClearAllData();

                                              IsPVP = false;
                                              exDifficulty = -1;
                                              exHeroList.Clear();

                                              roomID = string.Empty;
                                              exitID = string.Empty;

                                              MercenaryUseCount = 0;

                                              if (getLevelBattleType(levelID) == Game.BattleType.Expedition)
                                              {
                                                  exDifficulty = Singleton<MainPlayer>.Instance.expeditionManager.exDifficulty;

                                                  if (Singleton<MainPlayer>.Instance.ExpeditionRecord < Singleton<MainPlayer>.Instance.expeditionManager.exForce.Count)
                                                  {
                                                      exForce = Singleton<MainPlayer>.Instance.expeditionManager.exForce[Singleton<MainPlayer>.Instance.ExpeditionRecord];
                                                  }

                                                  foreach (var role in Singleton<MainPlayer>.Instance.expeditionManager.exHeroDict)
                                                  {
                                                      exHeroList.Add(role.Key, role.Value);
                                                  }

                                              }

                                              tmpPower = getLevelPower(levelID);
                                              LevelPower = tmpPower;
                                              dungeonID = System.Convert.ToInt32(tmpReturnData["dungeonID"]);
                                              MaxAutoSpeed = Singleton<MainPlayer>.Instance.GetVIPService<int>("AutoSpeed");


                                              teamGroupID = CommonData.Instance.mLevelTable.GetValue<int>(levelID, "Team", 0);
                                              ForceRate = int.Parse(PowerData(getLevelBattleType(levelID), tmpPower, teamGroupID)["Rate"]);
                                              // Here the instance is read as a JSON string, while
                                              // EnterInstance wraps the value as an object.
                                              var encryString = new CJsonValue(tmpReturnData["instance"] as string);
                                              Dictionary<string, object> tmpInstance = encryString.GetMap();
                                              DropInfo = tmpInstance;
                                          }
                                          SetMyHeroOtherParameter();
                                          StartCoroutine( "timestop");

                                      }), new EventDelegate(() =>
                                      {
                                          // Declining the resume leaves the dungeon through
                                          // leaveInstanceToServer. The save is wiped and action
                                          // runs inside its callback, so a refused leave request
                                          // never reaches action.
                                          leaveInstanceToServer(() =>
                                          {
                                              PlayerPrefController.ClearAllData();
                                              if (getLevelBattleType(levelID) == Game.BattleType.ARAMStory)
                                              {
                                                  levelID = 0;
                                              }
                                              if (action != null)
                                                  action();
                                          });
                                      }));

                    }
                    else if (action != null)
                        action();
                }
                else if (action != null)
                    action();
            }
        });
    }

    /// <summary>
    /// Waits until the end of the frame, refreshes the expedition difficulty, then loads the fight
    /// with deleteSaveData false, so the save used for the resume is kept.
    /// </summary>
    IEnumerator timestop()
    {
       
        yield return new WaitForEndOfFrame();
     
        if (getLevelBattleType(levelID) == Game.BattleType.Expedition) {
            exDifficulty = Singleton<MainPlayer>.Instance.expeditionManager.exDifficulty;
        }
        
        ToFightingScene(false);
    }

    /// <summary>
    /// Puts difficulty into the two digits above the lowest four of a seven-digit ID. For example,
    /// oldID 1020345 with difficulty 3 gives 345 + 30000 + 1000000 = 1030345. A difficulty up to 0
    /// returns oldID unchanged. An ID below 1000000 gives tCurIssue 0 and returns -1.
    /// </summary>
    public int CalcDifficulty(int oldID, int difficulty)
    {
        if (difficulty <= 0)
        {
            return oldID;
        }

        int newID = -1;
        int tCurISubVersion = (oldID / 10000);
        int tCurIssue = tCurISubVersion / 100;

        if (tCurIssue > 0)
        {
            // 算出的 ID 長度會與來源 ID 長度與本地端設定的 SubVersion 長度有關

            newID = (oldID % 10000) + (difficulty * 10000) + (tCurIssue * 1000000);
        }
        
        return newID;
    }

    public int CalcExDifficulty(int oldID)
    {
        return CalcDifficulty(oldID, exDifficulty);
    }
    /// <summary>
    /// The player camp uses m_aramDifficulty and the enemy camp e_aramDifficulty; any other camp
    /// gets oldID back.
    /// </summary>
    public int CalcARAMDifficulty(int oldID, CampType camp)
    {
        if (camp == CampType.PcCamp)
        {
            return CalcDifficulty(oldID, m_aramDifficulty);
        }
        else if (camp == CampType.EnemyCamp)
        {
            return CalcDifficulty(oldID, e_aramDifficulty);
        }

        else
            return oldID;
    }

    //同上一個函式，唯ID定義的位數不同
	private int _CalcDifficulty_NotCharacter(int oldID, int difficulty)
	{ 
        // For example, oldID 102345 with difficulty 3 gives 345 + 3000 + 100000 = 103345. A
        // difficulty up to 0 returns oldID, and an ID below 100000 returns -1.
        if (difficulty <= 0)
		    return oldID;	
        int newID = -1;
        int tCurISubVersion = (oldID / 1000);
        int tCurIssue = tCurISubVersion / 100;

        if (tCurIssue > 0)
        {
            // 算出的 ID 長度會與來源 ID 長度與本地端設定的 SubVersion 長度有關

            newID = (oldID % 1000) + (difficulty * 1000) + (tCurIssue * 100000);
        }
       
        return newID;
	}
	public int CalcExDifficulty_NotCharacter(int oldID)
	{
		return _CalcDifficulty_NotCharacter(oldID, exDifficulty);
	}
    /// <summary>
    /// The rule per camp is the same as in CalcARAMDifficulty, but with the shorter ID layout.
    /// </summary>
    public int CalcARAMDifficulty_NotCharacter(int oldID, CampType camp)
    {
        if (camp == CampType.PcCamp)
        {
            return _CalcDifficulty_NotCharacter(oldID, m_aramDifficulty);
        }
        else if (camp == CampType.EnemyCamp)
        {
            return _CalcDifficulty_NotCharacter(oldID, e_aramDifficulty);
        }

        else
            return oldID;
    }


    #endregion

    #region Utility

    //取得道具ID
    private static MExtensions.MString itemIDTemp = new MExtensions.MString(0, 32); 
    /// <summary>
    /// Cuts a base ID from an item string. More than 10 characters keep the first 6; exactly 5
    /// stays whole; 3 to 10 other than 5 lose the last two, so "1234503" gives "12345". Null, empty
    /// or up to 2 characters come back unchanged.
    /// </summary>
    public static string getItemID(string ItemDataID)
    {
        if (string.IsNullOrEmpty(ItemDataID)) return ItemDataID;
        if (ItemDataID.Length > 10)
        {
           return  ItemDataID.Substring(0, 6);
        }
        else if (ItemDataID.Length == 5)
        {
            return  ItemDataID;
        }
        else if (ItemDataID.Length > 2)
        {

            int end = ItemDataID.Length - 2;
            return ItemDataID.Substring(0, end);
        }
        else
            return ItemDataID;
    }

    //取得道具ID
    public static int getItemID_Int(string ItemDataID)
    {
        // Applies the same cut as getItemID but returns a number. It fills the shared static
        // buffer itemIDTemp, which every call overwrites. Empty input gives -1, and up to 2
        // characters parse whole.
        if (!string.IsNullOrEmpty(ItemDataID))
        {
            itemIDTemp.ClearAppend(ItemDataID);

            if (ItemDataID.Length > 10)
            {
                return itemIDTemp.SubInt(0, 6);
            }
            else if (ItemDataID.Length == 5)
            {
                return itemIDTemp.ToInt();
            }
            else if (ItemDataID.Length > 2)
            {
                int end = ItemDataID.Length - 2;
                return itemIDTemp.SubInt(0, end);
            }
            else
                return itemIDTemp.ToInt();
        }
        else
            return -1;
    }
    //取得道具ID
    public static int getItemID_Int(MExtensions.MString ItemDataID)
    {
        // Reads the given buffer in place without refilling it. Unlike the string overload, null
        // or a length up to 2 gives 0.
        if (ItemDataID != null)
        {
            if (ItemDataID.Length > 10)
            {
                return ItemDataID.SubInt(0, 6);
            }
            else if (ItemDataID.Length == 5)
            {
                return ItemDataID.ToInt();
            }
            else if (ItemDataID.Length > 2)
            {
                int end = ItemDataID.Length - 2;
                return ItemDataID.SubInt(0, end);
            }
        }
        return 0;
    }

    //取得道具階級
    public static int getQuality(string ItemDataID)
    {
        // Over 10 characters, the quality is the two digits at index 6 plus one. For 3 to 10
        // characters, the last two digits are used, plus one when the base item's EquipType is
        // positive. For example, "1234503" gives 3, or 4 for equipment. A suffix of 00 falls back
        // to Item_Rank (default 1) plus the same bonus. Anything shorter gives 1.
        if (!string.IsNullOrEmpty(ItemDataID))
        {                    
            itemIDTemp.ClearAppend(ItemDataID);
            int _length = itemIDTemp.Length;
            if (_length > 10)
            {
                return itemIDTemp.SubInt(6, 2) + 1;

            }
            else if (_length > 2)
            {
                int database_id = getItemID_Int(itemIDTemp);
                int num = CommonData.Instance.mItemTable.GetValue<int>(database_id, "EquipType", 0) > 0 ? 1 : 0;
                // This equals 2 for any length, so numid is always the last two digits.
                int tmptrim = _length - (_length - 2);
                int numid = itemIDTemp.SubInt(_length - 2, tmptrim);
                if (numid > 0)
                    return numid + num;
                else
                    return CommonData.Instance.mItemTable.GetValue<int>(database_id, "Item_Rank", 1) + num;
            }
        }
        return 1;
    }

    //取得關卡章節
    public static int getChapterID(int stageID)
    {
        // Reads the third and fourth digits. For example, 1203 gives "03" and so 3. An ID under
        // four digits makes Substring throw.
        return int.Parse(stageID.ToString().Substring(2, 2));
    }

    //取得一般關卡
    public static int getNormalLevelID(int EliteLevelID)
    {
        // Replaces the first two digits with "10". For example, 20105 becomes "10" + "105" =
        // 10105.
        string temp = EliteLevelID.ToString();
        return int.Parse(10.ToString() + temp.Substring(2, temp.Length - 2));
    }

	//取得組合物品ID value id + quality
	public static string combineItemDataID(string id,int q){
		// "100" stays as it is. Otherwise q is appended as two zero-padded digits, so "12345" with
		// 3 gives "1234503", which getItemID cuts back to "12345".
		if (id == "100") {
			return id;
		} else {
			return id + string.Format("{0, 2:d2}",q);
		}
    }
    #endregion

    #region Special

    /// <summary>
    /// lose is 0 and win is 1; ClearPVP, ClearFormationPVP and ClearAram send these ints to the
    /// server.
    /// </summary>
    public enum PVPtype
    {
        lose,win
    }
    #endregion

    #region Level
	public static int getStageID(int levelID)
	{
        return getStageID(levelID.ToString());
	}

    /// <summary>
    /// Seven digits keep the first five (1234567 gives 12345). Six digits keep the first four
    /// (200301 gives 2003). Any other length is parsed whole, and non-digits throw FormatException.
    /// </summary>
    public static int getStageID(string slevelID)
    {
        int tmpLength = slevelID.Length;
        if (tmpLength == 7)
        {
            return int.Parse(slevelID.ToString().Substring(0, 5));
        }
        else if (tmpLength == 6)
        {
            return int.Parse(slevelID.Substring(0, 4));
        }
        else
        {
            return int.Parse(slevelID);
        }
    }

    public static Game.BattleType getLevelBattleType( int levelID )
    {
        return getLevelBattleType(levelID.ToString());
    }

    /// <summary>
    /// Fixed IDs are matched as strings first; for example "90032" is PVP3 and "1000001" is
    /// WorldBoss. Any other level takes its stage's Type number from the level group table and
    /// casts it straight to the enum.
    /// </summary>
    public static Game.BattleType getLevelBattleType(string slevelID)
    {
        if(slevelID == "0")
        {
            return Game.BattleType.None;
        }
        else if(slevelID == "90021" || slevelID == "90022")
        {
            return Game.BattleType.ARAM;
        }
        else if(slevelID == "90013")
        {
            return Game.BattleType.PVP;
        }
        else if (slevelID == "90031")
        {
            return Game.BattleType.PVP2;
        }
        else if (slevelID == "90032")
        {
            return Game.BattleType.PVP3;
        }
        else if (slevelID == "90039")
        {
            return Game.BattleType.Mine;
        }
        else if(slevelID == "100001")
        {
            return Game.BattleType.Opening;
        }
        else if (slevelID == "90040")
        {
            return Game.BattleType.PVP4;
        }
        else if(slevelID == "1000001")
        {
            return Game.BattleType.WorldBoss;
        }

        int type = getLevelBattleNumber(slevelID);

        return (Game.BattleType)type;        
    }

    public static int getLevelBattleNumber(int levelID)
    {
        return getLevelBattleNumber(levelID.ToString());
    }

    public static int getLevelBattleNumber(string slevelID)
    {
        // Uses the stage ID from getStageID as the key and falls back to 0 when no Type value is
        // found. ToOtherScene empties mLevelGroupTable, so this lookup needs the table loaded
        // again first.
        return CommonData.Instance.mLevelGroupTable.GetValue<int>(getStageID(slevelID), "Type", 0);
    }

    /// <summary>
    /// An expedition adds powerAdd once for each recorded expedition: base 1000, add 200 and record
    /// 3 give 1600. Every other level reads LevelPower from the level table, defaulting to 0.
    /// </summary>
    public static int getLevelPower(int LevelID)
    {
        int returnValue = 0;
        Game.BattleType type = getLevelBattleType(LevelID);

        if (type == Game.BattleType.Expedition)
        {
            int powerbase = Singleton<MainPlayer>.Instance.expeditionManager.powerBase;
            int poweradd = Singleton<MainPlayer>.Instance.expeditionManager.powerAdd;
            returnValue = powerbase + (poweradd * Singleton<MainPlayer>.Instance.ExpeditionRecord);
        }
        else
            returnValue = CommonData.Instance.mLevelTable.GetValue<int>(LevelID, "LevelPower", 0);

        return returnValue;
    }

    /// <summary>
    /// Picks the loading path: ARAM and ARAM story by levelID, Opening with its movie, the PVP
    /// kinds by the BattleType field, and everything else through ToNormalFighting. With
    /// deleteSaveData false the local battle save survives the switch.
    /// </summary>
    public void ToFightingScene(bool deleteSaveData = true)
	{
        if (getLevelBattleType(levelID) == Game.BattleType.ARAM || getLevelBattleType(levelID) == Game.BattleType.ARAMStory)
        {

            // If the ARAM loading prefab can't be created, nothing else happens and the scene is
            // not loaded. The panel sits 298 above the UI manager's depth.
            GameObject go = (GameObject)NGUITools.AddChild(Singleton<CUIManager>.Instance.GetUICamera(), UnityEngine.Resources.Load("UILocal/Prefabs/PVP/UIAram_loading") as GameObject);

            if (go != null)
            {
                inBattle = true;
                isLeave = false;
                isDead = false;
                Singleton<MainPlayer>.Instance.fnUpdateUI = null;
                Singleton<UIAVGManager>.Instance.UseDestroy();
                UIAram_loading loading = go.GetComponent<UIAram_loading>();
                loading.GetComponent<UIPanel>().depth = Singleton<CUIManager>.Instance.mDepth + 298;
                // The battle save is wiped, audio and managed render data are released, and the
                // scene is loaded only once the opening animation ends.
                loading.play(UIAram_loading.PlayType.Begin, ()=> 
                {
                    if (deleteSaveData)
					{
						PlayerPrefController.ClearAllData();
					}
                    Singleton<BattleInfo>.Instance.Server = true;

                    Singleton<GameSoundManager>.Instance.ReleaseAllAudio();
                    Renderable.ClearStaticManagedData();
                    Application.LoadLevel("FightingScene");
                });
            }
        }
        else if (getLevelBattleType(levelID) == Game.BattleType.Opening)
        {
            Singleton<GameSoundManager>.Instance.PauseMusic();

            // The movie is drawn one depth above the highest camera, so it covers every view.
            float depth = Camera.allCameras.Max(camera => camera.depth);
            Singleton<MovieManager>.Instance.Close();            
            // The file name depends on the HD setting. When the movie finishes, music resumes and
            // the normal loading path runs.
            string movieFileName = Singleton<Main>.Instance.IsHDResolution ? "Bcopy_A.mp4" : "Bcopy_A_360p.mp4";

            Singleton<Main>.Instance.PlayMovieWithSubtitle(movieFileName, () =>
            {
                Singleton<GameSoundManager>.Instance.RePlayMusic();
                ToNormalFighting(deleteSaveData);
            }, () =>
            {
                // 跳過OP的話 不進入戰鬥並關掉開頭畫面
                Singleton<CUIManager>.Instance.ShowDialog(Localization.Get("LS10"), Localization.Get("LS11"), string.Empty, Localization.Get("LS128"),
                                                             new EventDelegate(() =>
                                                             {
                                                                 Singleton<MovieManager>.Instance.Close();
                                                             }),
                                                             new EventDelegate(() => { }), Singleton<MovieManager>.Instance.MovieUIPanel.gameObject);
            }, depth + 1, false, 0, 1, "Bcopy_A.mp4");
        }
        else if (BattleType == Game.BattleType.PVP ||
                 BattleType == Game.BattleType.PVP2||
                 BattleType == Game.BattleType.PVP3||
                 BattleType == Game.BattleType.PVP4)
        {
            // PVP kinds skip any loading animation and load the scene right away.
            inBattle = true;
            isLeave = false;
            isDead = false;
            Singleton<MainPlayer>.Instance.fnUpdateUI = null;
            Singleton<UIAVGManager>.Instance.UseDestroy();
            if (deleteSaveData)
            {                
                PlayerPrefController.ClearAllData();
            }
            Singleton<BattleInfo>.Instance.Server = true;

            Singleton<GameSoundManager>.Instance.ReleaseAllAudio();
            Renderable.ClearStaticManagedData();
            Application.LoadLevel("FightingScene");
        }
        else
            ToNormalFighting(deleteSaveData);
	}

    /// <summary>
    /// Goes to the reward scene when IsShowBattleReward holds. Otherwise it goes to the lobby and
    /// sets BattleRewardEnd. BeforeAction runs before ToOtherScene and AfterAction after it
    /// returns.
    /// </summary>
    public void ToLobbyScene(System.Action BeforeAction, System.Action AfterAction = null)
    {
        if (BeforeAction != null)
            BeforeAction();

        if (IsShowBattleReward())
        {
            ToOtherScene("BattleReward");
        }
        else
        {
            BattleRewardEnd = true;
            ToOtherScene("LobbyScene3D");
        }

        if (AfterAction != null)
            AfterAction();
    }

    public void WorldBossToLobbyScene(System.Action BeforeAction, System.Action AfterAction = null)
    {
        if (BeforeAction != null)
            BeforeAction();

        // World boss exits always skip the reward scene and set BattleRewardEnd.
        BattleRewardEnd = true;
        ToOtherScene("LobbyScene3D");
        

        if (AfterAction != null)
            AfterAction();
    }

    public void ToLoginScene(System.Action BeforeAction, System.Action AfterAction)
    {
        if (BeforeAction != null)
            BeforeAction();

        ToOtherScene("LoginScene");

        if (AfterAction != null)
            AfterAction();
    }

    /// <summary>
    /// Marks the battle over, clears managed render data, releases all audio except music, starts
    /// the scene load, then empties the battle-only tables.
    /// </summary>
    private void ToOtherScene(string scene)
    {
        inBattle = false;

        Renderable.ClearStaticManagedData();

        // 只清掉部份資源
        Singleton<GameSoundManager>.Instance.ReleaseAudioNoMusic();

        // 進場景
        Application.LoadLevel(scene);

        //戰鬥暫用資料在此處進行清空
        CommonData.Instance.mSkillTable.Clear();
        CommonData.Instance.mEffectTable.Clear();
        CommonData.Instance.mEffectValueTable.Clear();
        CommonData.Instance.mSFXTable.Clear();
        CommonData.Instance.mSkillToEffectTable.Clear();
        CommonData.Instance.mAITable.Clear();
        CommonData.Instance.mAIBehaviorTable.Clear();
        // getLevelBattleNumber reads this table, so table-driven battle types can't be resolved
        // until it is filled again.
        CommonData.Instance.mLevelGroupTable.Clear();
        CommonData.Instance.mDoorSoundTable.Clear();
        
    }

    /// <summary>
    /// Shows the door-closing loading screen and loads the fighting scene when it ends. If the
    /// prefab can't be created, the battle flags stay as they were and no scene loads.
    /// </summary>
    private void ToNormalFighting(bool deleteSaveData = true)
    {
        GameObject go = (GameObject)NGUITools.AddChild(Singleton<CUIManager>.Instance.GetUICamera(), UnityEngine.Resources.Load("UILocal/Prefabs/Battle/UILoading") as GameObject);

        if (go != null)
        {
            inBattle = true;
            isLeave = false;
            isDead = false;
            Singleton<MainPlayer>.Instance.fnUpdateUI = null;
            Singleton<UIAVGManager>.Instance.UseDestroy();
            UILoading loading = go.GetComponent<UILoading>();
            loading.GetComponent<UIPanel>().depth = Singleton<CUIManager>.Instance.mDepth + 298;
            loading.mask.gameObject.SetActiveSafe(true);
            // Coming from the opening movie, the mask starts fully opaque instead of fading in.
            if (getLevelBattleType(levelID) == Game.BattleType.Opening)
            {
                loading.mask.alpha = 1;
            }
            loading.play(UILoading.PlayType.CloseDoor, () =>
            {
                if (deleteSaveData)
                {
                    PlayerPrefController.ClearAllData();  
                }
                Singleton<BattleInfo>.Instance.Server = true;

                Singleton<GameSoundManager>.Instance.ReleaseAllAudio();
                Renderable.ClearStaticManagedData();
                Application.LoadLevel("FightingScene");

            },IsNewGuide);
        }
    }

    /// <summary>
    /// Does nothing unless this instance is a network client.
    /// </summary>
    public void ToNetworkingScene()
    {
        if (Network.isClient)
        {
            ToOtherScene(NetworkingScene);
        }
    }

    public static readonly string NetworkingScene = "NetworkingScene";

    /// <summary>
    /// The reward scene is shown when there is a clear result or the battle is a PVP, ARAM, ARAM
    /// story, mine, world boss or PVP3 fight. The type comes from levelID, except for the IsPVP
    /// flag.
    /// </summary>
    public bool IsShowBattleReward()
    {
        Game.BattleType battleType = getLevelBattleType(levelID);
        
        return ClearInfo.Count > 0
                || IsPVP 
                || battleType == Game.BattleType.ARAM 
                || battleType == Game.BattleType.ARAMStory
                || battleType == Game.BattleType.Mine 
                || battleType == Game.BattleType.WorldBoss 
                ||battleType == Game.BattleType.PVP3;
    }

    //取得戰力評分效果
    public System.Collections.Generic.Dictionary<string, string> PowerData(Game.BattleType type, int power, int teamID)
    {
        // The level flag is read from the levelID field, not from an argument, so levelID must
        // already name the battle. Flagged levels skip the power check and return their table rate
        // (default "100") with color FFFFFF.
        if (CommonData.Instance.mLevelTable.GetValue<int>(levelID, "NoLevelPowerCheck", 0) != 0)
        {
            return new System.Collections.Generic.Dictionary<string, string>() 
            { {"Rate", CommonData.Instance.mLevelTable.GetValue<string>(levelID, "LevelPowerRate", "100") } ,{"Color", "FFFFFF" }};
        }

        // Team power sums base power plus extra power for every slot whose hero is found. Missing
        // heroes add nothing.
        int teamPower = 0;
        if (Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList.ContainsKey(teamID))
        {
            foreach (var member in Singleton<MainPlayer>.Instance.HeroTeam.m_GroupList[teamID].m_Group)
            {
                Hero hero = Singleton<MainPlayer>.Instance.Heros.GetHero(member.Value.m_iID);
                if (hero != null)
                {
                    teamPower += hero.Power + hero.GetOtherAddPower();
                }
            }
        }

        int tempPower = power - teamPower;

        if (type == Game.BattleType.ARAM || type == Game.BattleType.ARAMStory || type == Game.BattleType.PVP || type == Game.BattleType.PVP2 || type == Game.BattleType.PVP3||type == Game.BattleType.PVP4 || type == Game.BattleType.Mine)
        {
            // PVP-like modes compare by ratio: power 1200 against team power 1000 gives 120. Other
            // modes use the difference, here 1200 - 1000 = 200.
            int temppower = (int)(((float)power / (float)teamPower) * 100f);

            return _PowerData(temppower, CommonData.Instance.mpvpPower);

        }
        else if (type == Game.BattleType.Expedition)
            return _PowerData(tempPower, CommonData.Instance.mexpeditionPower);
        else
            return _PowerData(tempPower, CommonData.Instance.mlevelPower);
    }

    /// <summary>
    /// Takes the first row, in table order, whose Power is below temppower, and copies every column
    /// of it as a string. When no row qualifies, the last row is used. For example, rows with Power
    /// 50, 0 and -50 and temppower 10 pick the row with 0.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> _PowerData(int temppower, GUtTableKey0List table)
    {
        System.Collections.Generic.Dictionary<string, string> powerData = new System.Collections.Generic.Dictionary<string, string>();

        for (int i = 0; i < table.Count(); i++)
        {
            if (temppower > table.GetValue<int>(i, "Power", 0))
            {
                foreach (string index in table.GetLabelList())
                {
                    if (powerData.ContainsKey(index))
                    {
                        powerData[index] = table.GetValue<string>(i, index, null);
                    }
                    else
                        powerData.Add(index, table.GetValue<string>(i, index, null));
                }
                break;
            }
        }

        if (powerData.Count == 0)
        {
            foreach (string i in table.GetLabelList())
            {
                if (powerData.ContainsKey(i))
                {
                    powerData[i] = table.GetValue<string>(table.Count() - 1, i, null);
                }
                else
                    powerData.Add(i, table.GetValue<string>(table.Count() - 1, i, null));
            }
        }

        return powerData;
    }
    #endregion Level

    #region LoadSaveData

    /// <summary>
    /// The PlayerPrefController component is added to this object on first access and reused after
    /// that.
    /// </summary>
    public PlayerPrefController SaveController
    {
        get
        {
            if (saveController == null)
            {
                saveController = gameObject.AddComponent<PlayerPrefController>();
            }
            return saveController;
        }
    }

    private PlayerPrefController saveController;

    /// <summary>
    /// Returns false when no dungeon info is stored, or when the saved dungeon ID is not a number;
    /// in both cases the fields are left untouched. On success it copies the dungeon, room and
    /// entry exit from the save.
    /// </summary>
    public bool LoadSaveData()
    {
        if (SaveController != null)
        {
            if (!SaveController.LoadDungeonInfo())
            {
                return false;
            }

            int result = -1;
            if (System.Int32.TryParse(SaveController.LoadedDungeonID, out result))
            {
                dungeonID = result;
                roomID = SaveController.LoadedRoomID;
                exitID = saveController.LoadedEntryExit;
                return true;
            }
        }
        return false;
    }

    #endregion LoadSaveData

    #region MainPalyerFucction

    //清除 pvp
    public void ClearPVP(BattleInfo.PVPtype type, System.Action action = null)
    {
        // The request carries the opponent, the outcome as 0 or 1, and the revenge time.
        Dictionary<string, object> Json = new Dictionary<string, object>();
        Json.Add("oppID", OpponentID);
        Json.Add("win", (int)type);
        Json.Add("RevengeTime", RevengeTime);

        CUIWebService.RequestWithConnectUI("arena/clearpvp", MiniJSON.Json.Serialize(Json), connectUIWaitSeconds, true, (WebService.CWebServiceResult result) =>
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                return;
            }

            PVPOpponentTeam.Clear();

            //set value 
            Singleton<MainPlayer>.Instance.PVPHighestRank = result.jsonValue.Get<int>("hightestRank");
            PVPrank      = result.jsonValue.Get<string>("rank", "0");
            OldPVPrank   = result.jsonValue.Get<string>("oldrank", "0");

            Singleton<MainPlayer>.Instance.QuestRefresh();

            PVPOpponentData = result.jsonValue.GetMap()["data"] as List<object>;
            PVPLog          = result.jsonValue.GetMap()["log"] as List<object>;


            //async state
            PvPCDtimer = result.jsonValue.Get<int>("timer");
            // The cooldown end is stored as Unix time (now plus the timer), keyed per player
            // label, so it can be checked without the server.
            PlayerPrefs.SetString("PVPCDTime" + Singleton<Main>.Instance.PlayerUniqueLabel, System.Convert.ToString(GLib.GUtTime.DataTimeToUnixTime(System.DateTime.Now.AddSeconds(PvPCDtimer))));
            PlayerPrefs.Save();

            Singleton<CUIManager>.Instance.UpdateHintUI(HintType.ePvP);  

            // 處理獎勵表
            foreach (int key in CommonData.Instance.mArenaDailyReward.GetIDList())
            {
                // Takes the first reward key, in ID list order, that the rank is at or under. Rank
                // 15 with keys 1, 10 and 50 picks 50. A missing rank in the reply parses as 0.
                if (int.Parse(PVPrank) <= key)
                {
                    int rewardID = CommonData.Instance.mArenaDailyReward.GetValue<int>(key, "Reward_ID", 0);
                    itemlist = CommonData.Instance.GetRewardList(rewardID);
                    break;
                }
            }

            RevengeTime = string.Empty;

            OnServerReturn = true;

            if (action != null)
                action();
        });

    }

    //enter pvp

    public void EnterPVP()
    {
        // Shows a random loading screen, then asks the server for the opponent. On success it
        // fixes the PVP level, team 2 and ForceRate, builds the opponent team with their extras,
        // prepares the player's heroes and loads the fight.
        Dictionary<string, object> Json = new Dictionary<string, object>();
        Json.Add("pvpCount", Singleton<MainPlayer>.Instance.PVPCount);
        Json.Add("oppID", OpponentID);

        // Random.Range with ints excludes the upper bound, so one of loading screens 1 to 3 is
        // picked.
        LobbyMain.PVPLoadIng = UnityEngine.Random.Range(1, 4);

        GameObject go = (GameObject)NGUITools.AddChild(Singleton<CUIManager>.Instance.GetUICamera(), UnityEngine.Resources.Load(LobbyMain.NewUILoadingPath + LobbyMain.PVPLoadIng) as GameObject);
        go.GetComponent<UIPanel>().depth = Singleton<CUIManager>.Instance.mDepth + 298;
        string hintCnt = Localization.Get("LoadingHint0");
        int _res = -1;
        // The hint count is the text of LoadingHint0. When it is not a number, the previously
        // chosen hint index is kept.
        if (int.TryParse(hintCnt, out _res))
        {
            LobbyMain.PVPLoadIngHint = UnityEngine.Random.Range(1, _res + 1);
        }
        Transform v_hintText = go.transform.FindChild("Tip");
        UILabel v_label = v_hintText.gameObject.GetComponent<UILabel>();
        v_label.text = Localization.Get("LoadingHint" + LobbyMain.PVPLoadIngHint);  // 這裡改為查表動態改字

        CUIWebService.RequestWithConnectUI("arena/enterpvp", MiniJSON.Json.Serialize(Json),2.0f, true, (WebService.CWebServiceResult result) =>
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                // The loading picture goes, so the message shows over the arena again.
                GameObject.Destroy(go);
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                return;
            }
			Singleton<MainPlayer>.Instance.QuestAddRecord(7, 9, 1);
			Singleton<MainPlayer>.Instance.QuestAddRecord(33, 9, 1);


            Singleton<MainPlayer>.Instance.PVPCount++;

            IsPVP = true;

            teamGroupID = 2;
            dungeonID = 90013;
            levelID = 90013;
            BattleType = Game.BattleType.PVP;               //戰鬥類型改列舉
            // ForceRate uses the PVP ratio rule with the current LevelPower, which this method
            // does not set.
            ForceRate = int.Parse(PowerData(Game.BattleType.PVP, LevelPower, teamGroupID)["Rate"]);

            Dictionary<string, object> tmpReturnData = result.jsonValue.GetMap();
            List<object> tmpTeam = tmpReturnData["Team"] as List<object>;

            // The opponent's extras must be stored before any hero is built, because
            // SetEnemyHeroOtherParameter reads them.
            SetPvPOtherAttr( tmpReturnData["OthreAttr"] as Dictionary<string, object>); 

            for (int i = 0, j = tmpTeam.Count; i < j; i++)
            {
                Dictionary<string, object> tempMap = tmpTeam[i] as Dictionary<string, object>;
                Hero tmpHero = new Hero(tempMap);
                // A hero with a skin set is switched to it before its extras are applied.
                if (tmpHero.m_iNowskin != 0)
                    tmpHero.ChangeSKin(tmpHero.m_iNowskin);

                SetEnemyHeroOtherParameter(ref tmpHero);   
                PVPOpponentTeam.Add(tmpHero);                    
            }
          
            SetMyHeroOtherParameter();
            ToFightingScene();
        });
    }

    //In-Coming
    //Enter formation pvp
    public void EnterFormationPVP()
    {
        // The lobby UI refresh runs first, if one is registered, and then the fight loads with
        // level 90032 and ForceRate 100.
        if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
            Singleton<MainPlayer>.Instance.fnUpdateUI();

        IsPVP = false;
        dungeonID = 90032;
        levelID = 90032;
        ForceRate = 100;        //不管是主角或隊友天賦戰力一律計算  //正常該PVP值會被動態生成  靜態值應該沒用到 所以多加這行
        BattleType = getLevelBattleType(levelID);
        ToFightingScene();
    }

    /// <summary>
    /// Fixed world boss level and team 9, with ForceRate 100. The team's extras are prepared before
    /// the scene loads.
    /// </summary>
    public void EnterWorldBoss()
    {
        IsPVP = false;
        dungeonID = 1000001;
        levelID = 1000001;
        teamGroupID = 9;//beacuse world boss battle use 9
        SetMyHeroOtherParameter();
        ForceRate = 100;        //不管是主角或隊友天賦戰力一律計算
        BattleType = getLevelBattleType(levelID);
        ToFightingScene();
        
    }

    /// <summary>
    /// Fixed mine level and team 8, with ForceRate from the PVP ratio rule and difficulty from the
    /// mine table.
    /// </summary>
    public void EnterMineBattle()
    {
        IsPVP = false;
        dungeonID = 90039;
        levelID = 90039;
        teamGroupID = 8;
        SetMyHeroOtherParameter();
        //不管是主角或隊友天賦戰力一律計算
        ForceRate = int.Parse(PowerData(Game.BattleType.Mine, LevelPower, teamGroupID)["Rate"]);

        foreach( int diff in CommonData.Instance.mMineDifficulty.GetIDList() )
        {
            // Uses the integer average of enemy and player level and takes the first table ID, in
            // list order, that it meets. Enemy 30 and player 41 give 35, so IDs 50, 30, 10 pick
            // 30. If none match, exDifficulty keeps its earlier value.
            if ((_enemyLevel + Singleton<MainPlayer>.Instance.Level) / 2 >= diff)
            {
                exDifficulty = CommonData.Instance.mMineDifficulty.GetValue<int>(diff, "Difficulty", 0);
                break;
            }

        }

        BattleType = getLevelBattleType(levelID);
        ToFightingScene();
    }

    //In-Coming
    //Clear Formation Pvp
    public void ClearFormationPVP(BattleInfo.PVPtype type, System.Action action = null)
    {
        // Only the outcome is sent. The group is saved before the request, and the score is saved
        // inside the reply handler just before it is replaced.
        Dictionary<string, object> Json = new Dictionary<string, object>();
        Json.Add("win", (int)type);

        OldFormationPVPGroup = Singleton<MainPlayer>.Instance.FormationPVPInfor.Group;
        CUIWebService.RequestWithConnectUI("arena/clearformationpvp", MiniJSON.Json.Serialize(Json), connectUIWaitSeconds, true, (WebService.CWebServiceResult result) =>
        {
            if (result.jsonValue.Get<int>("errorcode") > 0)
            {
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                return;
            }

            Dictionary<string, object> tmpReturnData = result.jsonValue.GetMap();
            PVPOpponentTeam.Clear();

            OldFormationPVPScore = Singleton<MainPlayer>.Instance.FormationPVPInfor.Score;
            Singleton<MainPlayer>.Instance.FormationPVPInfor.Score = System.Convert.ToInt32(tmpReturnData["Score"]);
            Singleton<MainPlayer>.Instance.FormationPVPInfor.Group = System.Convert.ToInt32(tmpReturnData["Group"]);

            // The gain can be negative: a score that goes from 1200 to 1250 gives 50, while a loss
            // that lowers it gives a negative gain. The win-only record gets it only on a win.
            int scoreDiff = Singleton<MainPlayer>.Instance.FormationPVPInfor.Score - OldFormationPVPScore;

            Singleton<MainPlayer>.Instance.QuestAddRecord(45, 0, scoreDiff);
            Singleton<MainPlayer>.Instance.QuestAddRecord(45, 3, 1);

            if (type == BattleInfo.PVPtype.win)
                Singleton<MainPlayer>.Instance.QuestAddRecord(45, 1, scoreDiff);

            // A gift is recorded only when GiftIndex is present and non-zero. GiftRank and Group
            // must then be present as well.
            HasNewFormationCheat = tmpReturnData.ContainsKey("GiftIndex") && System.Convert.ToInt32(tmpReturnData["GiftIndex"]) != 0;

            if( HasNewFormationCheat )
            {
                HasNewFormationCheatRank = System.Convert.ToInt32(tmpReturnData["GiftRank"]);
                Singleton<MainPlayer>.Instance.FormationPVPInfor.AddFormationGift(System.Convert.ToInt32(tmpReturnData["GiftIndex"]), HasNewFormationCheatRank, System.Convert.ToInt32(tmpReturnData["Group"]));
            
                Singleton<MainPlayer>.Instance.QuestAddRecord(45, 2, 1);
            }


            if (action != null)
                action();
        });

    }



    //In-Coming
    //Enter ARAM
    public void EnterARAM()
    {
        // With a mercenary, the account is added to the ARAM use list and its cost is taken from
        // local coins before the fight. For example, server power 500 with MercenaryBeUseRatePower
        // 2 costs 1000. This reads Mercenary[0].
        BattleType = Game.BattleType.ARAM;

        if (MercenaryAccountID != 0)
        {
            var type = Singleton<MainPlayer>.Instance.Mercenarys.SwitchBattleTypetoMer(BattleType);
            Singleton<MainPlayer>.Instance.Mercenarys.UseMercenaryList[type].Add(MercenaryAccountID);

            Hero tMercenary = Mercenary[0];

            int price = Singleton<MainPlayer>.Instance.Mercenarys.GetServerPower(MercenaryAccountID, tMercenary.m_iHeroID) * System.Convert.ToInt32(CommonData.Instance.GetSetting("MercenaryBeUseRatePower"));

            Singleton<MainPlayer>.Instance.Coin -= System.Convert.ToUInt32(price);
        }
		if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
            Singleton<MainPlayer>.Instance.fnUpdateUI();

        // Fixed ARAM level, ForceRate 100 and prepared team extras before the scene loads.
        dungeonID = 90021;
        levelID = 90021;
        ForceRate = 100;
        SetMyHeroOtherParameter();
		Singleton<MainPlayer>.Instance.QuestAddRecord(21, 0, 1);
		ToFightingScene();
    }

    //In-Coming
    //Networking ARAM
    public void Networking_EnterARAM_Server()
    {
        // The host fixes the ARAM room, exit and team 4, and loads the fight with the save kept.
        BattleType = Game.BattleType.ARAM;
        dungeonID = 90021;
        levelID = 90021;
        roomID = "900211";
        exitID = "Jail01door1";
        ForceRate = 100;
        teamGroupID = 4;
        isEnemyPlayerCreated = false;
        ToFightingScene(false);
    }

    /// <summary>
    /// A client sets team 4 and moves to the networking scene only when it is a network client.
    /// </summary>
    public void Networking_EnterARAM_Client()
    {
        teamGroupID = 4;
        ToNetworkingScene();
    }



    //In-Coming
    //Clear ARAM
    public void ClearAram(BattleInfo.PVPtype type, CUIWindow window, System.Action action = null)
    {
        // The mercenary is dropped before the request, so it is gone even if the server refuses
        // the clear.
        Singleton<BattleInfo>.Instance.MercenaryAccountID = 0;
        Singleton<BattleInfo>.Instance.MercenaryHeroID = 0;
        Singleton<BattleInfo>.Instance.Mercenary.Clear();

        Dictionary<string, object> Json = new Dictionary<string, object>();
        // Outcome and level are sent as JSON-serialized strings, while the revive counts below go
        // as ints.
        Json.Add("win", MiniJSON.Json.Serialize((int)type));
        Json.Add("name", _enemyName);
        Json.Add("icon", _enemyIcon);
        Json.Add("level", MiniJSON.Json.Serialize(_enemyLevel));

        // Revive counts come from PlayerPrefs and default to 0 when missing.
        // HUDQuickResume.DeleteSave runs only after a successful reply.
        int reviveCountItem = PlayerPrefs.HasKey(HUDQuickResume.ItemResumeCountKey) ? PlayerPrefs.GetInt(HUDQuickResume.ItemResumeCountKey) : 0;
        int reviveCountGem = PlayerPrefs.HasKey(HUDQuickResume.GemResumeCountKey) ? PlayerPrefs.GetInt(HUDQuickResume.GemResumeCountKey) : 0;
        Json.Add("reviveItem",reviveCountItem);
        Json.Add("reviveGem", reviveCountGem);

        m_aramDifficulty = -1;
        e_aramDifficulty = -1;
        _heroForce = 100;

        #region aram detail
        // _aramType 1 settles through clearAram and 2 through clearGuildAram. Any other value
        // sends nothing and never runs action.
        if (_aramType == 1)
        {
            CUIWebService.RequestWithConnectUI("arena/clearAram", MiniJSON.Json.Serialize(Json), 2f, true, (WebService.CWebServiceResult result) =>
            {
                if (result.jsonValue.Get<int>("errorcode") > 0)
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                    return;
                }

                PVPOpponentTeam.Clear();
                Singleton<BattleInfo>.Instance.MercenaryAccountID = 0;
                Singleton<BattleInfo>.Instance.MercenaryHeroID = 0;
                Singleton<BattleInfo>.Instance.Mercenary.Clear();

                OnServerReturn = true;
                HUDQuickResume.DeleteSave();

                List<Item> itemList = new List<Item>();
                Dictionary<string, object> getMap = result.jsonValue.GetMap();
                if (pvptype == BattleInfo.PVPtype.win)
                {
                    Singleton<MainPlayer>.Instance.QuestAddRecord(21, 1, 1);
                    Singleton<MainPlayer>.Instance.QuestAddRecord(21, 2, System.Convert.ToInt32(getMap["NewScore"]));
                }

                string sfxUrl = "UILocal/SFX/";
                // Groups 0 to 3 each pick a reward effect. The group plus one also goes into a
                // quest record.
                int groupId = System.Convert.ToInt32(getMap["Group"]);
                Singleton<MainPlayer>.Instance.QuestAddRecord(24, 0, groupId + 1);   // "小磨銳手"  的 param1 1:榮譽史1 2:榮譽史2 3:榮譽史3 4:榮譽史4 為 Group + 1
                if (groupId == 0)
                {
                    sfxUrl += "sfx_copperrReward";
                }
                else if (groupId == 1)
                {
                    sfxUrl += "sfx_sliverReward";
                }
                else if (groupId == 2)
                {
                    sfxUrl += "sfx_glodReward";
                }
                else if (groupId == 3)
                {
                    sfxUrl += "sfx_diamondReward";
                }

                // The effect is attached under window and drawn one depth above it. If it can't be
                // created, the reward dialog and action never run.
                GameObject go = (GameObject)NGUITools.AddChild(window.gameObject, UnityEngine.Resources.Load(sfxUrl) as GameObject);
                if (go != null)
                {
                    UIPanel panel = go.GetComponent<UIPanel>();
                    panel.depth = window.Depth + 1;

                    Animation animation = go.GetComponent<Animation>();

                    StartCoroutine(animation.PlayWithOptions("UI_battle_box", () =>
                                    {
                                        foreach (var temp in getMap["Reward"] as Dictionary<string, object>)
                                        {
                                            itemList.Add(new Item(temp.Key, System.Convert.ToInt32(temp.Value)));
                                        }
                                        Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, itemList, true, () =>
                                        {
                                            if (action != null)
                                                action();
                                        });
                                    }));
                }
            });
        }
        else if (_aramType == 2)
        {
            // Guild ARAM uses a single fixed effect and has no score record.
            CUIWebService.RequestWithConnectUI("arena/clearGuildAram", MiniJSON.Json.Serialize(Json), 2f, true, (WebService.CWebServiceResult result) =>
            {
                if (result.jsonValue.Get<int>("errorcode") > 0)
                {
                    Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, result.jsonValue.Get<string>("msg"));
                    return;
                }

                if (pvptype == BattleInfo.PVPtype.win)
                {
                    Singleton<MainPlayer>.Instance.QuestAddRecord(21, 1, 1);
                }

                PVPOpponentTeam.Clear();
                Singleton<BattleInfo>.Instance.MercenaryAccountID = 0;
                Singleton<BattleInfo>.Instance.MercenaryHeroID = 0;
                Singleton<BattleInfo>.Instance.Mercenary.Clear();

                OnServerReturn = true;
                HUDQuickResume.DeleteSave();

                List<Item> itemList = new List<Item>();
                Dictionary<string, object> getMap = result.jsonValue.GetMap();
                
                string sfxUrl = "UILocal/SFX/sfx_diamondReward";

                GameObject go = (GameObject)NGUITools.AddChild(window.gameObject, UnityEngine.Resources.Load(sfxUrl) as GameObject);
                if (go != null)
                {
                    UIPanel panel = go.GetComponent<UIPanel>();
                    panel.depth = window.Depth + 1;

                    Animation animation = go.GetComponent<Animation>();

                    StartCoroutine(animation.PlayWithOptions("UI_battle_box", () =>
                    {
                        foreach (var temp in getMap["Reward"] as Dictionary<string, object>)
                        {
                            itemList.Add(new Item(temp.Key, System.Convert.ToInt32(temp.Value)));
                        }
                        Singleton<CUIManager>.Instance.ShowRewardDialog(string.Empty, string.Empty, itemList, true, () =>
                        {
                            if (action != null)
                                action();
                        });
                    }));
                }
            });
        }
        
        #endregion
    }

    public void LoadToolScene()
    {
    }

	/// <summary>
	/// Reward items for the current arena rank, set by ClearPVP from the daily reward table.
	/// </summary>
	public List<Item> itemlist = new List<Item>();

    /// <summary>
    /// Set true whenever a scene switch skips the reward scene.
    /// </summary>
    public bool BattleRewardEnd = true;

   
    #endregion

    /// <summary>
    /// Opponent level for the ARAM and mine fights. EnterMineBattle averages it with the player's
    /// level, and ClearAram sends it.
    /// </summary>
    public int _enemyLevel = 0;
    public int _winPoint = 0;
    public int _losePoint = 0;
    /// <summary>
    /// Selects ClearAram's endpoint: 1 for clearAram, 2 for clearGuildAram.
    /// </summary>
    public int _aramType = 0;
    public int _mypoint = 0;
    /// <summary>
    /// Hero force of the current fight. Enter and ClearAram reset it to 100.
    /// </summary>
    public int _heroForce = 100;
    public string _guildName = string.Empty;
    public string _guildFrame = string.Empty;
    public string _guildIcon = string.Empty;
    public string _enemyName = string.Empty;
    public string _enemyIcon = string.Empty;
    public string _mercenaryAccountName = string.Empty;
    public UIARAMResult.Result aramresult;
    public UIARAMPlayerResult.ARAMPlayerRecord m_playerResult = null;
    public UIARAMPlayerResult.ARAMPlayerRecord e_playerResult = null;
}
