/*
 * Holds every data table the game reads in one eagerly created singleton. It loads those tables,
 * builds lookup indexes from them and answers queries over them. LoadLocalTables fills the few
 * Resources tables. LoadDataFromCache loads the asset-bundle tables and the Bsc JSON side by side;
 * whichever finishes second finds both flags set in CheckCommonDataReady and raises
 * OnLoadTableFinish. GetVersionList fills the version flags that IsVersionEnable, the system-open
 * checks and MakeDropPlace consult, and MakeAssociation then builds the item, hero, drop and guild
 * dictionaries that lookups such as GetDropPlaceByItem and GetCanUseHero read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using MiniJSON;

/// <summary>
/// Coroutines are started on CommonDataBehavior.Instance, because StartCoroutine belongs to
/// MonoBehaviour. The single object is reached only through Instance.
/// </summary>
public class CommonData
{
    // CommonData is not Mono class.
    public int PerHeroSkillPower = 0;
    private LocalizationTable _tableLocalization = new LocalizationTable("TableLocalization");
    // *GUtTable - 固定路徑
    public GUtTableSetting mSettingTable = new GUtTableSetting("version_setting");
    /// <summary>
    /// Fallback read by GetSetting only when version_setting lacks a label. It loads from Resources
    /// with the other DefaultResourceTables, so it is filled before the asset-bundle tables are.
    /// </summary>
    public GUtTableSetting mLocalSettingTable = new GUtTableSetting("version_setting_local");
    /// <summary>
    /// Keyed by system language, then locale. GetLanguageMapping reads its Language column and
    /// falls back to the row keyed by en and an empty locale.
    /// </summary>
    public GUtTableKey2<string, string> mLanguageSetting = new GUtTableKey2<string, string>("LanguageSetting");
    public GUtTableKey1<string> mAtlasSetting = new GUtTableKey1<string>("AtlasSetting", false);
    /// <summary>
    /// Appears only in StartupTabels, which no loader in this class reads. GetLanguageProfile reads
    /// the Label and Sprite columns of a language's row.
    /// </summary>
    public GUtTableKey1<string> mLanguageProfile = new GUtTableKey1<string>("LanguageProfile", false);

    /// <summary>
    /// 课程字幕表
    /// </summary>
    public GUtTableKey1List<string> mSubtitle = new GUtTableKey1List<string>("Subtitle");

    // *Hero
    public GUtTableKey1<int> mPoseTable = new GUtTableKey1<int>("pose", false);
    /// <summary>
    /// MakeHeroCanUse uses HeroDataMainID here to skip any hero whose main ID differs from its own
    /// ID. HeroIDtoIcon and the quest texts also read this table.
    /// </summary>
    public GUtTableKey1<int> mHeroTable = new GUtTableKey1<int>("HeroData");
    public GUtTableKey2<int, int> mHeroAttributeTable = new GUtTableKey2<int, int>("HeroAttribute");
    public GUtTableKey1<int> mHeroWingAttribute = new GUtTableKey1<int>("HeroWingsAttribute", false);
    public GUtTableKey1List<int> mHeroSkinWing = new GUtTableKey1List<int>("HeroSkinWing");
    public GUtTableKey2<int, int> mHeroStarGrowTable = new GUtTableKey2<int, int>("HeroStarGrow");
    /// <summary>
    /// Keyed by hero ID, then level. Each row names up to six equipment items in HeroEQItemID_1 to
    /// HeroEQItemID_6, which MakeHeroCanUse turns into the item-to-hero index.
    /// </summary>
    public GUtTableKey2<int, int> mHeroEquipmentTable = new GUtTableKey2<int, int>("HeroEquipment");
    /// <summary>
    /// Each hero's data list holds accessory item IDs, which MakeHeroCanUse records against level 1
    /// of that hero.
    /// </summary>
    public GUtTableKey1<int> mHeroPartsTable = new GUtTableKey1<int>("HeroParts", false);
    public GUtTableKey1<int> mHeroExpTable = new GUtTableKey1<int>("HeroExp", false);
    public GUtTableKey1<int> mHeroVoiceTable = new GUtTableKey1<int>("HeroVoice", false);
    /// <summary>
    /// Holds the power rows this class reads: Per, ALL and the ATK, DEF and HEAL keys passed by
    /// GetChangePower. _GetPowerRate divides a row's column by the Per row's column.
    /// </summary>
    public GUtTableKey1<string> mHeroPowerTable = new GUtTableKey1<string>("HeroPower", false);
    public GUtTableKey1<int> mHeroCountPowerTable = new GUtTableKey1<int>("HeroCountPower", false);
    public GUtTableKey1List<int> mHeroAttrStarTable = new GUtTableKey1List<int>("HeroAttrStar");
    public GUtTableKey1<int> mHeroAbilityTable = new GUtTableKey1<int>("HeroAbility", false);
    public GUtTableKey1<int> mBuyExpSettingTable = new GUtTableKey1<int>("BuyExpSetting", false);
    public GUtTableKey1<int> mSkillCostTable = new GUtTableKey1<int>("skill_cost", false);
    // *Ultra Combo
    public GUtTableSetting mUltraComboTable = new GUtTableSetting("UC_setting");

    // *Level
    public GUtTableKey1<int> mUserLevelTable = new GUtTableKey1<int>("user", false);
    /// <summary>
    /// Keyed by system label, with Level, Stage and Version columns. IsSystemOpen and both
    /// GetSystemOpen overloads read it.
    /// </summary>
    public GUtTableKey1<string> mSystemOpenLevelTable = new GUtTableKey1<string>("system_open_level", false);
    public GUtTableKey1<int> mLevelGroupTable = new GUtTableKey1<int>("LevelGroup", false);
    /// <summary>
    /// Level rows keyed by level ID. Their LevelOrder, LevelTime, Version and name columns feed
    /// stage navigation, drop indexing and quest texts.
    /// </summary>
    public GUtTableKey1<int> mLevelTable = new GUtTableKey1<int>("Level", false);
    public GUtTableKey1<int> mGuildLevelTable = new GUtTableKey1<int>("GuildLevel", false);
    public GUtTableKey1<int> mEndlessLevelTable = new GUtTableKey1<int>("EndlessLevel", false);
    public GUtTableKey1<int> mEndlessBuyCountTable = new GUtTableKey1<int>("buy_endless", false);
    public GUtTableKey1<int> mEndlessRewardTable = new GUtTableKey1<int>("EndlessReward", false);
    public GUtTableKey1<int> mGachaMoneySure = new GUtTableKey1<int>("Money_OneDraw", false);
    /// <summary>
    /// Rows keyed by dungeon*100+n. getEnemyID walks n upward from 1 while a row exists.
    /// </summary>
    public GUtTableKey1<long> mRoundTable = new GUtTableKey1<long>("Round", false);
    /// <summary>
    /// Gives each level's BOSSDropID, which MakeDropPlace looks up in mDropTable.
    /// </summary>
    public GUtTableKey1<int> mLevelDrop = new GUtTableKey1<int>("LevelDrop", false);
    public GUtTableKey1List<int> mAramEnemyHeroTable = new GUtTableKey1List<int>("ARAMLevelEnemyHero");
    public GUtTableKey1List<int> mRoundRandomDataTable = new GUtTableKey1List<int>("RoundRandomData");
    public GUtTableKey1<int> mStarRewardTable = new GUtTableKey1<int>("StarReward", false);
    public GUtTableKey1<int> mFormationGiftControl = new GUtTableKey1<int>("formationgiftcontrol", false);
    /// <summary>
    /// Per formation type: two main-hero attributes and two support attributes, each with a rate in
    /// percent. GetFormationAttribute reads it.
    /// </summary>
    public GUtTableKey1<int> mFormationAttribute = new GUtTableKey1<int>("formationattribute", false);
    public GUtTableKey2<int, int> mFormationGiftData = new GUtTableKey2<int, int>("formationgiftdata");
    // *SceneObject
    public GUtTableKey1<int> mObjectLevelTable = new GUtTableKey1<int>("ObjectLevelTable", false);
    public SmallTableDictionary<int> mObjectTable = new SmallTableDictionary<int>("ObjectTable");
    public GUtTableKey1List<string> mDObjectSoundTable = new GUtTableKey1List<string>("DobjectSound");
    public GUtTableKey1<string> mDropSoundTable = new GUtTableKey1<string>("DropSound", false);
    public GUtTableKey1<string> mDoorSoundTable = new GUtTableKey1<string>("DoorSound", false);
    // *Skill
    public GUtTableKey1<int> mSkillTable = new GUtTableKey1<int>("Skill", false);
    public GUtTableKey1<int> mEffectTable = new GUtTableKey1<int>("Effect", false);
    /// <summary>
    /// Several rows per value ID. TryGetEffectValueIndexAndValue interpolates Value between
    /// neighbouring rows and assumes the rows come in ascending LevelInterval.
    /// </summary>
    public GUtTableKey1List<int> mEffectValueTable = new GUtTableKey1List<int>("EffectValue");
    public GUtTableKey1<int> mSFXTable = new GUtTableKey1<int>("SFXTable", false);
    public GUtTableKey1List<int> mPassiveSkillEffectTable = new GUtTableKey1List<int>("PassiveSkillEffect");
    /// <summary>
    /// A second effect list per skill. Its values fill the #n placeholders in GetSkillTip.
    /// </summary>
    public GUtTableKey1<int> mSkillToEffectTable = new GUtTableKey1<int>("skill_to_effect", false);
    public GUtTableKey1List<string> mEliteSkillTable = new GUtTableKey1List<string>("EliteSkill");
    // *Item
    public GUtTableKey1<int> mItemTable = new GUtTableKey1<int>("item");
    /// <summary>
    /// Keyed by item ID, then level. _ParseItemAttr reads one attribute column per call, with 0 as
    /// the fallback.
    /// </summary>
    public GUtTableKey2<int, int> mEquipmentTable = new GUtTableKey2<int, int>("equipment");
    public GUtTableKey1<int> mEquipTypeTable = new GUtTableKey1<int>("equipattr1", false);
    public GUtTableKey1<int> mEquipAttrTable = new GUtTableKey1<int>("equipattr2", false);
    /// <summary>
    /// Drop-source rows. An ID found here is a system source with OpenSystem, Version, Icon and
    /// Name columns; IsItemDropGuideOpen treats any ID not found here as a level ID.
    /// </summary>
    public GUtTableKey1<int> mItemGuideTable = new GUtTableKey1<int>("ItemGuide", false);
    public GUtTableKey1<int> mFakePlayerTable = new GUtTableKey1<int>("FakePlayer", false);
    public GUtTableKey1<int> mStaticAcivitySubTable = new GUtTableKey1<int>("StaticAcivitySub", false);
    public GUtTableKey1<int> mStaticAcivityTabTable = new GUtTableKey1<int>("StaticAcivityTab", false);
    public GUtTableKey1<int> mStaticActivityQuestTable = new GUtTableKey1<int>("StaticAcivityQuest", false);
    private List<GUtTable> m_LoadingTask = new List<GUtTable>();
    // *Enemy & Monster
    public GUtTableKey1List<long> mEnemyTable = new GUtTableKey1List<long>("Enemy");
    public GUtTableKey1<int> mMonsterTable = new GUtTableKey1<int>("MonsterTable2", false);
    public GUtTableKey1<int> mMonsterDifficultyTable = new GUtTableKey1<int>("MonsterDifficultyTable", false);
    public GUtTableKey1<int> mMonsterRaceTable = new GUtTableKey1<int>("MonsterRaceTable", false);
    public GUtTableKey1<int> mMonsterArtTable = new GUtTableKey1<int>("MonsterArtTable", false);
    public GUtTableKey1<int> mSkillGroupTable = new GUtTableKey1<int>("SkillGroup", false);
    public GUtTableKey1<int> mWingArtTable = new GUtTableKey1<int>("WingArtTable", false);
    public GUtTableKey1<int> mResumeChanceTable = new GUtTableKey1<int>("ResumeChance", false);
    public GUtTableKey1<int> mBuffItemTable = new GUtTableKey1<int>("BuffItem", false);
    // New Drop
    public Dictionary<int, List<int>> GetDrop = new Dictionary<int, List<int>>();
    /// <summary>
    /// Material item ID to every Equip or Rune item whose Item_Combinematerial columns name it, in
    /// item-table order. MakeItemAssociation fills it.
    /// </summary>
    public Dictionary<int, List<int>> _GetCombineEquipment = new Dictionary<int, List<int>>();
    /// <summary>
    /// EquipType, then item level, to the first NewEquip item ID seen for that pair. The
    /// GetHero*Item lookups search it.
    /// </summary>
    public Dictionary<int, Dictionary<int, int>> _ItemPartLevel = new Dictionary<int, Dictionary<int, int>>();
    /// <summary>
    /// Item ID to codes packed as heroID*100+level, meaning heroes (and hero levels) that can wear
    /// the item. MakeHeroCanUse fills it.
    /// </summary>
    public Dictionary<int, List<int>> _GetHeroCanUse = new Dictionary<int, List<int>>();
    /// <summary>
    /// Hero ID to the first HeroCard item in the item table that names that hero.
    /// </summary>
    public Dictionary<int, int> GetHeroItem = new Dictionary<int, int>();
    /// <summary>
    /// One entry per enchant experience value, sorted by experience descending after
    /// MakeItemAssociation.
    /// </summary>
    public List<ItemExpInfo> m_ItemExpInfo = new List<ItemExpInfo>();
    /// <summary>
    /// Cache for _GetPowerRate, keyed by power row ID and then attribute key.
    /// </summary>
    public Dictionary<string, Dictionary<string, float>> GetHeroPowerRate = new Dictionary<string, Dictionary<string, float>>();
    /// <summary>
    /// IDs of consumable items of subtype 2, sorted ascending by MakeItemAssociation.
    /// </summary>
    public List<int> m_StaminaItemList = new List<int>();
    /// <summary>
    /// Overwritten by MakeHeroPower with the ALL row's Skill value; 1 is only the value before that
    /// runs.
    /// </summary>
    public int AddHeroSkillPower = 1;
    // *Enchance
    public List<int> EquipIDList = new List<int>();
    public GUtTableKey1<int> mEnchance = new GUtTableKey1<int>("enchance", false);
    // *Other
    public GUtTableKey1<int> mRankTitleTable = new GUtTableKey1<int>("ranktitle", false);
    public GUtTableKey1List<int> mRewardTable = new GUtTableKey1List<int>("reward");
    public GUtTableKey1<int> mAITable = new GUtTableKey1<int>("ai", false);
    public GUtTableKey1<int> mAIBehaviorTable = new GUtTableKey1<int>("ai_behavior", false);
    public GUtTableKey1List<int> mAISkillBehavior = new GUtTableKey1List<int>("AISkillBehavior");
    public GUtTableKey1<int> mVIPTable = new GUtTableKey1<int>("vip", false);
    public GUtTableKey1<int> mVIPGiftPackTable = new GUtTableKey1<int>("vip_gift", false);
    public GUtTableKey1<string> mVipUnitTable = new GUtTableKey1<string>("vip_unit", false);    
    public GUtTableKey1<int> mLevelGiftTable = new GUtTableKey1<int>("level_gift", false);
    public GUtTableKey1<int> mBuyStaminaTable = new GUtTableKey1<int>("buy_stamina", false);
    public GUtTableKey1<int> mBuyDailyResetTable = new GUtTableKey1<int>("buy_dailyresetcost", false);
    // [0-Gold, 1-Diamond]
    public GUtTableKey1List<int> mBuyMoneyTable = new GUtTableKey1List<int>("buy_money");
    public GUtTableKey1List<int> mAVGTable2 = new GUtTableKey1List<int>("AVG2");
    public GUtTableKey1<int> mAVGModelSetting = new GUtTableKey1<int>("AVGModelSetting", false);
    public GUtTableKey1<int> mGoldHandsTable = new GUtTableKey1<int>("goldhands", false);
    public GUtTableKey1<int> mChessBoardTable = new GUtTableKey1<int>("ChessBoard", false);
    public GUtTableKey2<int, int> mChessBoardUpgradeTable = new GUtTableKey2<int, int>("ChessBoardUpgrade");
    public GUtTableKey1<int> mGuildIconTable = new GUtTableKey1<int>("guildicon", false);
    public GUtTableKey1<int> mGuildRankTable = new GUtTableKey1<int>("guildiconrank", false);
    //moba
    public GUtTableKey1<int> mAramWaitTable = new GUtTableKey1<int>("AramWaitTime", false);
    public GUtTableKey1<int> mAramDifficulty = new GUtTableKey1<int>("AramDifficulty", false);
    public GUtTableKey1<int> mAramRankCopperReward = new GUtTableKey1<int>("AramRankRewardCopper", false);
    public GUtTableKey1<int> mAramRankSilverReward = new GUtTableKey1<int>("AramRankRewardSilver", false);
    public GUtTableKey1<int> mAramRankGoldReward = new GUtTableKey1<int>("AramRankRewardGold", false);
    public GUtTableKey1<int> mAramRankDiamondReward = new GUtTableKey1<int>("AramRankRewardDiamond", false);
    public GUtTableKey1<int> mAramRankGuildReward = new GUtTableKey1<int>("AramRankRewardGuild", false);
    //boss
    public GUtTableKey1<int> mBossPlayerReward = new GUtTableKey1<int>("DamageBossReward", false);
    public GUtTableKey1<int> mBossGuildReward = new GUtTableKey1<int>("GuildRankReward", false);
    public GUtTableKey1<int> mBossFinalAttackReward = new GUtTableKey1<int>("FinalAttackReward", false);
    public GUtTableKey1List<int> mBossWorldBossSetting = new GUtTableKey1List<int>("WorldBossSetting");
    public GUtTableKey1<int> mWorldBossClinetSetting = new GUtTableKey1<int>("WorldBossClinetSetting", false);
    //Day focus
    public GUtTableKey3<int, int, int> mdailygiftTable = new GUtTableKey3<int, int, int>("dailygift");
    public GUtTableKey1<int> mnewguidegiftTable = new GUtTableKey1<int>("newguidegift", false);
    public GUtTableKey1<int> mSignPriceTable = new GUtTableKey1<int>("signinprice", false);
    /// <summary>
    /// Store products keyed by store ID, with Open, System, Version and ProductID columns.
    /// GetIAPProductList filters on the first three columns.
    /// </summary>
    public GUtTableKey1<int> mStoreTable = new GUtTableKey1<int>("store", false);
    public GUtTableKey1List<int> mVIPGiftTable = new GUtTableKey1List<int>("vip_store");
    public GUtTableKey1<int> mQuestTable = new GUtTableKey1<int>("quest", false);
    public GUtTableKey1<int> mFreeStaminaTable = new GUtTableKey1<int>("free_stamina", false);
    public GUtTableKey2<int, int> mShopTable = new GUtTableKey2<int, int>("Shop");
    public GUtTableKey1<int> mShopSettingTable = new GUtTableKey1<int>("ShopSetting", false);
    public GUtTableKey1<int> mBlackShopSettingTable = new GUtTableKey1<int>("BlackShopControl", false);
    public GUtTableKey1<int> mBlackShopRewardTable = new GUtTableKey1<int>("BlackShopReward", false);
    /// <summary>
    /// Drop lists keyed by drop ID. MakeDropPlace reads every Drop_ItemID of a list.
    /// </summary>
    public GUtTableKey1List<int> mDropTable = new GUtTableKey1List<int>("Drop");
    /// <summary>
    /// Keyed by guild level ID. MakeGuildGfit reads its Drop_ItemID values as text.
    /// </summary>
    public GUtTableKey1List<int> mTreasureListTable = new GUtTableKey1List<int>("TreasureList");
    /// <summary>
    /// Item ID, as text, to the guild level that lists it. When several levels list the same item,
    /// the level visited last wins.
    /// </summary>
    public Dictionary<string, int> m_guildgift = new Dictionary<string, int>();
    public GUtTableKey1List<int> mFTutorialTable = new GUtTableKey1List<int>("FTutorial");
    public GUtTableKey1List<int> mFContentTable = new GUtTableKey1List<int>("FContent");
    public GUtTableKey2<int, int> mNewGuideTypeTable = new GUtTableKey2<int, int>("NewGuideType");
    public GUtTableKey1List<int> mNewGuideConditionTable = new GUtTableKey1List<int>("NewGuideCondition");
    public GUtTableKey1<string> mNewGuideStepTable = new GUtTableKey1<string>("NewGuideStep", false);
    public GUtTableKey1List<int> mDungeonGroup = new GUtTableKey1List<int>("DungeonGroup");
    /// <summary>
    /// Keyed by ban-word length. CheckBanText masks each word listed under key n with n asterisks.
    /// </summary>
    public GUtTableKey1List<int> mBanTextTalk = new GUtTableKey1List<int>("bantexttalk");
    /// <summary>
    /// Only the keys are used: checkBanTextName treats each of them as a banned substring.
    /// </summary>
    public GUtTableSetting mBanTextName = new GUtTableSetting("bantextname");
    /// <summary>
    /// Rows of type 1 and type 2 supply the two parts that GetSystemName joins.
    /// </summary>
    public GUtTableKey1List<int> mSystemNameTable = new GUtTableKey1List<int>("system_name");
    public GUtTableKey1List<int> mActivityInfo = new GUtTableKey1List<int>("activityInfo");
    // *另類戰力
    // *經驗關卡
    public GUtTableKey0List mpvpPower = new GUtTableKey0List("pvpPower");
    // *金幣關卡 & 副本關卡
    public GUtTableKey0List mlevelPower = new GUtTableKey0List("levelPower");
    // 遠征戰力
    public GUtTableKey0List mexpeditionPower = new GUtTableKey0List("ExpeditionPower");
    // 個人戰力
    public GUtTableKey0List mPCTeamPower = new GUtTableKey0List("PCTeamPower");

    // Expedition
    public GUtTableKey0List mExpedition = new GUtTableKey0List("Expedition");
    public GUtTableKey1<int> mExpeditionContent = new GUtTableKey1<int>("ExpeditionContent", false);
    // Arena
    public GUtTableKey1<int> mArenaDailyReward = new GUtTableKey1<int>("arenadailyreward", false);
    /// <summary>
    /// Several score rows per level ID. TryGetArenaScoreTables wraps each row.
    /// </summary>
    public GUtTableKey1List<int> mArenaScore = new GUtTableKey1List<int>("ArenaScore");
    // Team Power
    public GUtTableKey1<int> mTeamPowerExp = new GUtTableKey1<int>("TeamPowerExp", false);
    public GUtTableKey1<int> mTeamPowerAttr = new GUtTableKey1<int>("TeamPowerAttr", false);
    // Grow Stamp
    public GUtTableKey1<int> mGrowStampMain = new GUtTableKey1<int>("DragonMain", false);
    public GUtTableKey1<int> mGrowStampEffect = new GUtTableKey1<int>("DragonEffect", false);
    public GUtTableKey1List<int> mGrowStampMaterial = new GUtTableKey1List<int>("DragonMaterial");
    // ArenaReward
    public GUtTableKey1<int> mArenaHistoryRankReward = new GUtTableKey1<int>("ArenaHistoryRankReward", false);
    // 追回獎勵
    public GUtTableKey1<int> mTraceBackGift = new GUtTableKey1<int>("TraceBackGift", false);
    public GUtTableKey1<int> mTraceBackBuy = new GUtTableKey1<int>("TraceBackBuy", false);
    public GUtTableKey1<int> mTraceBackLogin = new GUtTableKey1<int>("TraceBackLogin", false);
    public GUtTableKey1<int> mTraceBackCharge = new GUtTableKey1<int>("TraceBackCharge", false);
    // Relic
    public GUtTableKey1<int> mRelic = new GUtTableKey1<int>("RelicList", false);
    public GUtTableKey1List<int> mRelicLvAttr = new GUtTableKey1List<int>("RelicLvAttr");
    public GUtTableKey1List<int> mRelicStarAttr = new GUtTableKey1List<int>("RelicStarAttr");
    public GUtTableKey1List<int> mRelicResonanceAttr = new GUtTableKey1List<int>("Resonance");
    public GUtTableKey1List<int> mRelicBreakMat = new GUtTableKey1List<int>("BreakMat");
    // Fetter
    public GUtTableKey1List<int> mMainFetter = new GUtTableKey1List<int>("MainFetter");
    public GUtTableKey3<int, int, int> mFetterEffect = new GUtTableKey3<int, int, int>("FetterEffect");
    public GUtTableKey3<int, int, int> mFetterPower = new GUtTableKey3<int, int, int>("FetterPower");
    public GUtTableKey3<int, int, int> mFetterRankCondition = new GUtTableKey3<int, int, int>("FetterRankCondition");
    public GUtTableKey3<int, int, int> mFetterLevelCondition = new GUtTableKey3<int, int, int>("FetterLevelCondition");
    public GUtTableKey1List<int> mFetterMat = new GUtTableKey1List<int>("FetterMat");
    public GUtTableKey1<int> mMineDifficulty = new GUtTableKey1<int>("runes_difficulty", false);
    public GUtTableKey1<int> mMineTypeTable = new GUtTableKey1<int>("MineType", false);
    /// <summary>
    /// Rows with WeekDay and Hour columns. GetPeakArenaState converts them into hours counted from
    /// the start of the week.
    /// </summary>
    public GUtTableKey1<int> mPeakArenaTimeTable = new GUtTableKey1<int>("PeakArena", false);
    /// <summary>
    /// Its LevelGroupID column lists the stage groups whose daily clears getFetterUseCount adds up.
    /// </summary>
    public GUtTableKey1<int> mFetterLevelTable = new GUtTableKey1<int>("Fetterlevel", false);
    // Use Hero Tip
    public List<int> HeroSkillLevel = new List<int>();
    /// <summary>
    /// These lists are filled by MakeSetting from JSON array settings. _SetList only appends to
    /// them, so they hold values only after MakeAssociation has run, and the values repeat if it
    /// runs again.
    /// </summary>
    public List<int> HeroSkillColor = new List<int>();
    public List<int> HeroStarUpCost = new List<int>();
    public List<Store> StoreList = new List<Store>();
    // Version Control
    private Dictionary<int, bool> m_VersionDict = new Dictionary<int, bool>();
    // Formation PVP gifts: their type is the key of formationgiftdata, from 1; their level (from 0) and the
    // place's button (1 start, 2 the full price, 3 the countdown's price) as UIFormationPVPGiftDetail reads them.
    public enum GIFTTYPE { COPPER = 1, SILVER, GOLD, DIAMOND }
    public enum GIFTLEVEL { NORMAL, GOOD, GREAT, EPIC, PERFECT }
    public enum GIFTSTATUS { CLOSE, OPENING }
    public enum GIFTBUTTON { NONE, OPEN, OPEN24DIAMOND, OPEN12DIAMOND }
    // Formation team slots
    public enum FTTYPE { BLANK, NORMAL, FIGHTING, OTHER }
    /// <summary>
    /// Bsc解析記錄
    /// </summary>
    private BscDataParser _bscData = new BscDataParser();
    #region 事件處理
    public delegate void LoadTableCallBack();
    /// <summary>
    /// Raised by LoadLocalTables after the Resources tables load, and by CheckCommonDataReady once
    /// the asset-bundle tables and Bsc data are both in. A subscriber can therefore be called once
    /// for each phase.
    /// </summary>
    public Action OnLoadTableFinish = null;
    /// <summary>
    /// Receives the path of the table whose asset-bundle load failed. The handler only reports the
    /// failure; this class does not retry.
    /// </summary>
    public Action<string> OnLoadTableError = null;
    #endregion

    #region Data Accessing
    /// <summary>
    /// Private, so Instance is the only object. Every field initialiser, including all the table
    /// objects, runs once, when the static field is set.
    /// </summary>
    private CommonData()
    {
    }
    /// <summary>
    /// Created by the static initialiser, so the instance exists before the first read of Instance
    /// without any locking here.
    /// </summary>
    private static readonly CommonData _instance = new CommonData();
    public static CommonData Instance { get { return _instance; } }
    #endregion
    /// <summary>
    /// Parsed Bsc JSON. LoadBSC and ParseBSC fill it, and ResetAssetBundleTables clears its full
    /// data list.
    /// </summary>
    public BscDataParser BscData 
    {
        get { return _bscData; }
    }
    // *Data Checker
    #region >>>> Data Checker <<<<
    private bool _cachedDataLoaded = false;
    /// <summary>
    /// Set once the Bsc texts are parsed, even when no collector was found, and cleared by
    /// ResetAssetBundleTables.
    /// </summary>
    private bool _bscdataloaded = false;
    /// <summary>
    /// True only when both the asset-bundle tables and the Bsc data are loaded. The Resources
    /// tables are tracked separately by LocalTableLoaded.
    /// </summary>
    public bool CachedTableLoaded
    {
        get { return _cachedDataLoaded && _bscdataloaded; }
    }
    /// <summary>
    /// Set by LoadLocalTables, even when some Resources tables were missing.
    /// </summary>
    private bool _resourceDataLoaded = false;
    public bool LocalTableLoaded
    {
        get { return _resourceDataLoaded; }
        private set { _resourceDataLoaded = value; }
    }
    /// <summary>
    /// Uses localized text LS2006 as the message shown while connecting.
    /// </summary>
    public void GetVersionList(Action onFinished)
    {
        GetVersionList(Localization.Get("LS2006"), onFinished);
    }
    /// <summary>
    /// Posts an empty JSON object to table/versionlist. Each key of the reply map is a version ID;
    /// a value of 1 enables it and any other value disables it. Example: a reply {"12":1,"13":0}
    /// leaves 12 enabled and 13 disabled. onFinished runs after the flags are stored and DebugFight
    /// is set up.
    /// </summary>
    public void GetVersionList(string connectText, Action onFinished)
    {
        CUIWebService.RequestWithConnectUI("table/versionlist", "{}", true, connectText, true, result =>
            {
                Dictionary<string, System.Object> d = result.jsonValue.GetMap();
                foreach (var v in d)
                {
                    // Keys arrive as text, so Convert.ToInt32 throws on a non-numeric key, and the
                    // entries after it are not read.
                    int key = Convert.ToInt32(v.Key);
                    // Updating an existing key instead of adding it again lets GetVersionList run
                    // more than once without Add throwing.
                    if (m_VersionDict.ContainsKey(key))
                    {
                        m_VersionDict[key] = Convert.ToInt32(v.Value) == 1;
                    }
                    else
                    {
                        m_VersionDict.Add(key, Convert.ToInt32(v.Value) == 1);
                    }
                }
                // The fight log's level follows the server's DebugInfo flag.
                DebugFight.init();

                if (onFinished != null)
                {
                    onFinished();
                }
            });
    }
    public bool IsVersionEnable(VersionControl version)
    {
        return IsVersionEnable((int)version);
    }
    /// <summary>
    /// A null or empty ID means no version gate and returns true. Any other text goes through
    /// int.Parse, which throws on non-numeric input.
    /// </summary>
    public bool IsVersionEnable(string id)
    {
        if (String.IsNullOrEmpty(id))
        {
            return true;
        }

        return IsVersionEnable(int.Parse(id));
    }
    /// <summary>
    /// ID 0 is ungated. Any other ID the server has not reported counts as disabled, so every
    /// nonzero ID is off until GetVersionList completes.
    /// </summary>
    public bool IsVersionEnable(int id)
    {
        if (id == 0)
        {
            return true;
        }

        if (m_VersionDict.ContainsKey(id))
        {
            return m_VersionDict[id];
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Builds a new list on each access. These tables load from Resources in LoadLocalTables, not
    /// from asset bundles.
    /// </summary>
    public List<GUtTable> DefaultResourceTables
    {
        get
        {
            return new List<GUtTable> 
            {
                mLocalSettingTable,
                mLanguageSetting,
                mAtlasSetting,
                mSubtitle
            };
        }
    }

    /// <summary>
    /// Builds a new list on each access. No loader in this class reads it.
    /// </summary>
    public List<GUtTable> StartupTabels
    {
        get
        {
            return new List<GUtTable> 
            {
                mLanguageProfile
            };
        }
    }

    /// <summary>
    /// Builds a new list on each access. Its order fixes both the path list handed to ABAssetModel
    /// and the index that the error callbacks map back to a path. ResetAssetBundleTables resets
    /// exactly these tables.
    /// </summary>
    public List<GUtTable> DefaultAssetBundleTables
    {
        get
        {
            return new List<GUtTable> 
            {
                // *Hero
                mHeroTable, mHeroAttributeTable, mHeroWingAttribute,
                mHeroSkinWing, mHeroStarGrowTable, mHeroEquipmentTable,
                mHeroPartsTable, mHeroExpTable, mHeroVoiceTable, mHeroPowerTable,
                mHeroCountPowerTable, mHeroAttrStarTable,
                mHeroAbilityTable, mBuyExpSettingTable, mUltraComboTable,
                mSkillCostTable, mChessBoardTable, mChessBoardUpgradeTable,
                mPoseTable,
                // *Skill
                mSkillTable, mEffectTable, mEffectValueTable, mSFXTable,mSkillToEffectTable,
                mShopTable, mShopSettingTable, mBlackShopSettingTable, mBlackShopRewardTable,
                
                // *Item                
                mItemTable, mEquipmentTable, mEquipTypeTable, mEquipAttrTable,mItemGuideTable,
                mFakePlayerTable, 
                mEnchance, mRankTitleTable, mRewardTable,
                // *Scene Object
                mObjectTable, mDObjectSoundTable, mDropSoundTable, mDoorSoundTable,
                // *AI
                mAITable, mAIBehaviorTable, mAISkillBehavior,
                // *Level                
                mLevelGroupTable, mLevelTable, mGuildLevelTable, mEndlessLevelTable, mEndlessBuyCountTable, mEndlessRewardTable,
                mGachaMoneySure, mRoundTable, mObjectLevelTable,
                // *VIP
                mVIPTable, mVipUnitTable, mLevelGiftTable,
                mVIPGiftPackTable,
                mBuyStaminaTable,
                mBuyMoneyTable,
                // *AVG Model                
                mAVGTable2, mAVGModelSetting,
                mGoldHandsTable,
                mGuildIconTable, mGuildRankTable,
                // *moba                
                mAramWaitTable, mAramDifficulty,
                mdailygiftTable,
                mSignPriceTable,
                mnewguidegiftTable,
                mStoreTable,
                mVIPGiftTable,
                mQuestTable,
                mFreeStaminaTable,
                mSettingTable, 
                mSystemOpenLevelTable,
                mEliteSkillTable,
                mPassiveSkillEffectTable, 
                mDropTable,
                mTreasureListTable,
                mBuyDailyResetTable,
                mFTutorialTable,
                mFContentTable,
                mNewGuideTypeTable,
                mNewGuideConditionTable,
                mNewGuideStepTable,
                mRoundRandomDataTable,
                mLevelDrop,
                mDungeonGroup,
                mArenaDailyReward,
                mAramRankCopperReward, mAramRankSilverReward, mAramRankGoldReward, mAramRankDiamondReward, mAramRankGuildReward,
                mStarRewardTable,
                mBossPlayerReward, mBossGuildReward, mBossFinalAttackReward,
                mBossWorldBossSetting, mWorldBossClinetSetting,
                mFormationGiftControl, mFormationAttribute, mFormationGiftData,
                mSystemNameTable,
                mActivityInfo,
                mBanTextTalk,mBanTextName,
                mpvpPower,mlevelPower,mExpedition,mexpeditionPower,mPCTeamPower,mArenaScore,
                mAramEnemyHeroTable,mExpeditionContent,mUserLevelTable,
                mTeamPowerExp,mTeamPowerAttr,
                mStaticAcivitySubTable,mStaticAcivityTabTable,mStaticActivityQuestTable,
                mEnemyTable,mMonsterTable,mMonsterDifficultyTable,mMonsterRaceTable,mMonsterArtTable,mSkillGroupTable,
                mWingArtTable,
                mGrowStampMain,mGrowStampMaterial,mGrowStampEffect,
                mArenaHistoryRankReward,
                mResumeChanceTable,mBuffItemTable,
                mTraceBackGift, mTraceBackBuy, mTraceBackLogin, mTraceBackCharge,
                mRelic,mRelicLvAttr,mRelicStarAttr,mRelicResonanceAttr,mRelicBreakMat,
                mMineDifficulty,mMineTypeTable,
                mPeakArenaTimeTable,mFetterLevelTable,
                mMainFetter, mFetterEffect, mFetterPower, mFetterRankCondition, mFetterLevelCondition, mFetterMat
            };
        }
    }
    
    /// <summary>
    /// Empties every asset-bundle table and the parsed Bsc list, and clears both load flags, so
    /// CachedTableLoaded reads false until LoadDataFromCache finishes again. The dictionaries built
    /// by MakeAssociation are not cleared here.
    /// </summary>
    public void ResetAssetBundleTables()
    {
        foreach (GUtTable t in DefaultAssetBundleTables)
        {
            t.Reset();
        }
        BscData.mFullDataList.Clear();
        _cachedDataLoaded = false;
        _bscdataloaded = false;
    }
    #endregion
    #region >>>> AssetBundle 前置表格 <<<<
    /// <summary>
    /// 強制讀取本地所有表格
    /// </summary>
    public void LoadLocalTables()
    {
        Debug.Log ("ABCommonData::LoadDataFromResource");
        
        // Each path is Table/ followed by the table's path. A missing TextAsset is logged, its
        // table keeps its previous contents, and loading goes on with the next table.
        foreach (GUtTable t in DefaultResourceTables)
        {
            string path = GetCompleteTablePath("Table", t.m_sPath);
            TextAsset asset = Resources.Load(path) as TextAsset;
            if (asset != null)
            {
                t.SetTextAsset(asset);
            }
            else
            {
                Logger.Log("Failed to load table " + path);
            }
        }
        
        // Asks Unity to unload Resources assets that nothing references any more, once the text
        // has been passed to the tables.
        Resources.UnloadUnusedAssets();
        
        // Set before the callback, so a handler already sees LocalTableLoaded as true, even if
        // some tables failed.
        LocalTableLoaded = true;
        if (OnLoadTableFinish != null)
        {
            OnLoadTableFinish();
        }
    }
    #endregion
    #region >>>> AssetBundle 讀取 (暫時用靜態表) <<<<
    /// <summary>
    /// Paths handed to the running ABAssetModel task, in DefaultAssetBundleTables order. The error
    /// callbacks index into this list, and the completion callback clears it and sets it to null.
    /// </summary>
    private List<string> loadingTask;
    /// <summary>
    /// Model of the running table load. The completion step reads assets from it, then releases it
    /// and drops the reference.
    /// </summary>
    private ABAssetModel assetModelTable;    
    /// <summary>
    /// 從本地(AB)讀取表格表格。
    /// </summary>
    public void LoadDataFromCache(bool async = true)
    {
        Debug.Log ("CommonData::LoadDataFromCache");
        
        // Both loads start at once and neither waits for the other. CheckCommonDataReady raises
        // the finish event after the later one completes.
        if (async)
        {
            _StartLoadTableAsync();
            LoadBSCAsync(null);
        }        
        else
        {
            _StartLoadTable();
            LoadBSC(null);
        }        
    }
    /// <summary>
    /// 開始讀取表格
    /// </summary>
    private void _StartLoadTable()
    {
        // Builds one ABAssetModel task covering every asset-bundle table. The completion callback
        // hands over to _OnLoadTableCompletely, which fills the tables synchronously within one
        // call.
        assetModelTable = new ABAssetModel();
        ABAssetModel.Listener listener = new ABAssetModel.Listener();

        listener.onLoadComplete = delegate(int index) 
        {
            // 完成
            loadingTask.Clear();
            loadingTask = null;
            
            _OnLoadTableCompletely();
        };

        listener.onLoadError = delegate(int index, string error)
        {
            // The index that ABAssetModel reports is a position in loadingTask, which matches the
            // order in which the paths are added below.
            string errorPath = loadingTask[index];            
            if (OnLoadTableError != null)
            {
                OnLoadTableError(errorPath);
            }
        };

        // Each path is built the same way as in _OnLoadTableCompletely, so GetAsset later finds
        // every asset under the same string.
        loadingTask = new List<string>();
        var allCachedTables = DefaultAssetBundleTables;
        foreach (GUtTable t in allCachedTables)
        {
            string path = GetCompleteTablePath("Table", t.m_sPath);
            loadingTask.Add(path);
        }
        assetModelTable.InceptTask(loadingTask, listener);
    }
    /// <summary>
    /// 讀取完成
    /// </summary>
    private void _OnLoadTableCompletely()
    {
        // Hands each loaded TextAsset to its table. A table whose asset is missing is logged,
        // skipped, and keeps its previous contents.
        Debug.Log ("ABCommonData::_OnLoadTableCompletely");

        // When the tables are already marked as loaded, the assets are not applied again, but the
        // model is still released below.
        if (this._cachedDataLoaded == false)
        {
            List<UnityEngine.Object> FreeMemAssetList = new List<UnityEngine.Object>(m_LoadingTask.Count);
            var allCachedTables = DefaultAssetBundleTables;
            foreach (var t in allCachedTables)
            {
                string path = GetCompleteTablePath("Table", t.m_sPath);
                TextAsset asset = assetModelTable.GetAsset(path) as TextAsset;              
                if (asset == null)
                {
                    Debug.Log("Failed to load table " + t.m_sPath);
                    continue;
                }
                t.SetTextAsset(asset);
                FreeMemAssetList.Add(asset);             
            }
            this._cachedDataLoaded = true;
        }
        // 一次性釋出
        assetModelTable.ReleaseAssetMap(true);
        // Cleared so that the next load creates a new model.
        assetModelTable = null;

        _cachedDataLoaded = true;
        // Raises OnLoadTableFinish only if the Bsc load has also finished; if it has not, the Bsc
        // path raises it later.
        CheckCommonDataReady();
    }
    #endregion
    #region >>>> AssetBundle 讀取 (使用Coroutine) <<<<
    /// <summary>
    /// 開始讀取表格
    /// </summary>
    private void _StartLoadTableAsync()
    {
        // Same as _StartLoadTable, except that the completion callback starts
        // _OnLoadTableCompletelyAsync on CommonDataBehavior.
        assetModelTable = new ABAssetModel();
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        
        listener.onLoadComplete = delegate(int index) 
        {
            // 完成
            loadingTask.Clear();
            loadingTask = null;
            
            CommonDataBehavior.Instance.StartCoroutine( _OnLoadTableCompletelyAsync() );
        };
        
        listener.onLoadError = delegate(int index, string error)
        {
            string errorPath = loadingTask[index];            
            if (OnLoadTableError != null)
            {
                OnLoadTableError(errorPath);
            }
        };
        
        loadingTask = new List<string>();
        var allCachedTables = DefaultAssetBundleTables;
        foreach (GUtTable t in allCachedTables)
        {
            string path = GetCompleteTablePath("Table", t.m_sPath);
            loadingTask.Add(path);
        }
        assetModelTable.InceptTask(loadingTask, listener);
    }
    /// <summary>
    /// 讀取完成
    /// </summary>
    private IEnumerator _OnLoadTableCompletelyAsync()
    {
        // Coroutine form of _OnLoadTableCompletely. It yields one frame after each table it fills,
        // so N tables spread over at least N frames, and it releases the model with false instead
        // of true.
        Debug.Log ("ABCommonData::_OnLoadTableCompletely");

        if (this._cachedDataLoaded == false)
        {
            List<UnityEngine.Object> FreeMemAssetList = new List<UnityEngine.Object>(m_LoadingTask.Count);
            var allCachedTables = DefaultAssetBundleTables;
            foreach (var t in allCachedTables)
            {
                string path = GetCompleteTablePath("Table", t.m_sPath);
                TextAsset asset = assetModelTable.GetAsset(path) as TextAsset;              
                if (asset == null)
                {
                    Debug.Log("Failed to load table " + t.m_sPath);
                    continue;
                }
                t.SetTextAsset(asset);
                FreeMemAssetList.Add(asset);
                // Yields only after a table is filled; a missing table does not cost a frame.
                yield return null;             
            }
            this._cachedDataLoaded = true;
        }
        
        // 一次性釋出
        assetModelTable.ReleaseAssetMap(false);
        assetModelTable = null;

        _cachedDataLoaded = true;        
        CheckCommonDataReady();
    }
    #endregion>>>> AssetBundle End. <<<<
    /// <summary>
    /// Reached from both the table path and the Bsc path; whichever finishes second sees both flags
    /// and raises OnLoadTableFinish. Nothing here prevents a later pass, with both flags still set,
    /// from raising it again.
    /// </summary>
    private void CheckCommonDataReady()
    {
        if (_cachedDataLoaded && _bscdataloaded)
        {
            Debug.Log("CommonData is Ready.");
            if (OnLoadTableFinish != null)
            {
                OnLoadTableFinish();
            }
        }
    }

    
    #region >>>> ItemLevels / EquipmentsAttr <<<<
    /// <summary>
    /// Groups the items that give one enchant experience value. CompareTo sorts groups by m_iExp in
    /// descending order.
    /// </summary>
    public class ItemExpInfo : System.IComparable
    {
        public int m_iExp;
        public List<ExpItem> m_ItemList = new List<ExpItem>();
        public ItemExpInfo()
        {
        }
        public int CompareTo(object obj)
        {
            ItemExpInfo a = (ItemExpInfo)obj;
            if (m_iExp == a.m_iExp)
            {
                return 0;
            }
            else
            {
                // Subtracting this from the other value gives descending order: groups with 100
                // and 500 sort as 500, then 100.
                return a.m_iExp - m_iExp;
            }
        }
    }
    /// <summary>
    /// Wraps an Item for sorting. Higher Item Type values sort first, and items of the same type
    /// fall back to Item.CompareTo.
    /// </summary>
    public class ExpItem : System.IComparable
    {
        public Item m_Item;
        public ExpItem(Item item)
        {
            m_Item = item;
        }
        public int CompareTo(object obj)
        {
            ExpItem a = (ExpItem)obj;
            if (m_Item.Type == a.m_Item.Type)
            {
                return m_Item.CompareTo(a.m_Item);
            }
            else
            {
                return (int)a.m_Item.Type - (int)m_Item.Type;
            }
        }
    }
    /// <summary>
    /// Runs the builders in list order. All of them read tables, and MakeDropPlace also checks
    /// version flags, so the tables (and, for drop places, the version list) must be loaded first.
    /// The async path spreads the builders over frames; onFinish runs after the last one either
    /// way. The builders add to their dictionaries and lists without clearing them, so a second run
    /// duplicates entries in lists such as EquipIDList and m_ItemExpInfo.
    /// </summary>
    public void MakeAssociation(Action onFinish = null, bool async = true)
    {
        List<Action> list = new List<Action>()
        {
            MakeItemAssociation,
            MakeHeroCanUse,
            MakeDropPlace,
            MakeGuildGfit,
            MakeHeroPower,
            MakeSetting,
        };

        if (async)
        {
            CommonDataBehavior.Instance.StartCoroutine(_AsyncProcessAction(list, onFinish));
        }
        else
        {
            _ProcessAction(list, onFinish);
        }        
    }

    /// <summary>
    /// Yields after each non-null action, so the six builders finish on six separate frames before
    /// onFinish runs.
    /// </summary>
    private IEnumerator _AsyncProcessAction(List<Action> actionList, Action onFinish)
    {
        foreach(var act in actionList)
        {
            if (act != null)
            {
                act();
                yield return null;
            }
        }

        if (onFinish != null)
        {
            onFinish();
        }
    }

    /// <summary>
    /// Runs every action inline within the current frame, then onFinish.
    /// </summary>
    private void _ProcessAction(List<Action> actionList, Action onFinish)
    {
        foreach (var act in actionList)
        {
            if (act != null)
            {
                act();
            }
        }

        if (onFinish != null)
        {
            onFinish();
        }
    }

    /// <summary>
    /// Orders pairs by key alone; the values take no part in the comparison.
    /// </summary>
    private int CompareKeyValuePair<A, B>(KeyValuePair<A, B> a, KeyValuePair<A, B> b) where A : IComparable
    {
        return a.Key.CompareTo(b.Key);
    }

    /// <summary>
    /// Combines the parts with the platform separator, then turns backslashes into forward slashes,
    /// so Table and Hero/Data give Table/Hero/Data on every platform.
    /// </summary>
    public static string GetCompleteTablePath(string basePath, string filePath)
    {
        return System.IO.Path.Combine(basePath, filePath).Replace('\\', '/');
    }

    #region >>>> Bsc <<<<
    /// <summary>
    /// Loads Table/BscJsonContainer, a GameObject whose TextAssetCollector holds JSON texts. Each
    /// non-null text is parsed into _bscData under its asset name, all within one call. A missing
    /// collector only logs a warning; the Bsc flag is still set, so readiness is not blocked.
    /// </summary>
    public void LoadBSC(Action onLoaded)
    {
        ABAssetModel assetModel = new ABAssetModel();
        Action<UnityEngine.Object> onAsset = asset =>
        {
            TextAssetCollector collector = ((GameObject)asset).GetComponent<TextAssetCollector>();
            if (collector != null)
            {
                foreach (TextAsset textAsset in collector.textCollects)
                {
                    if (textAsset != null)
                    {
                        _bscData.ParseJson(textAsset.text, textAsset.name);
                    }
                }
            }
            else
            {
                Debug.LogWarning("Failed to load bsc!!!!");
            }
            assetModel = null;
            _bscdataloaded = true;
            CheckCommonDataReady();
            if (onLoaded != null)
            {
                onLoaded();
            }
        };
        assetModel.GetAsset("Table/BscJsonContainer", onAsset);
    }

    /// <summary>
    /// Same source as LoadBSC, but the parsing runs in the ParseBSC coroutine instead of within the
    /// callback.
    /// </summary>
    public void LoadBSCAsync(Action onLoaded)
    {
        ABAssetModel assetModel = new ABAssetModel();
        Action<UnityEngine.Object> onAsset = asset =>
        {
            CommonDataBehavior.Instance.StartCoroutine(ParseBSC(asset, onLoaded));
            assetModel = null;
        };
        assetModel.GetAsset("Table/BscJsonContainer", onAsset);
    }

    /// <summary>
    /// Parses the collector's texts, then sets the Bsc flag, checks readiness and calls onLoaded.
    /// These last steps run even when the collector is missing.
    /// </summary>
    private IEnumerator ParseBSC(UnityEngine.Object asset, Action onLoaded)
    {
        TextAssetCollector collector = ((GameObject)asset).GetComponent<TextAssetCollector>();
        if (collector != null)
        {
            foreach (TextAsset textAsset in collector.textCollects)
            {
                if (textAsset != null)
                {
                    _bscData.ParseJson(textAsset.text, textAsset.name);
                    // Spending one frame per parsed text keeps a large Bsc set from stalling a
                    // single frame.
                    yield return null;
                }
            }
        }
        else
        {
            Debug.LogWarning("Failed to load bsc!!!!");
        }
        _bscdataloaded = true;
        CheckCommonDataReady();
        if (onLoaded != null)
        {
            onLoaded();
        }
    }
    #endregion

    /// <summary>
    /// Maps each platform to its text ID string and keeps the input order.
    /// </summary>
    public List<string> PaymentToString(List<Platforms> _lisPayment)
    {
        List<string> list = new List<string>();
        foreach (Platforms payment in _lisPayment)
        {
            list.Add(PaymentToString(payment));
        }
        return list;
    }

    /// <summary>
    /// Returns the text ID as a string, not the localized text. A platform outside the four cases
    /// gets the iOS ID 5000671.
    /// </summary>
    public string PaymentToString(Platforms _ePayment)
    {
        int textID = 5000671;
        switch (_ePayment)
        {
            case Platforms.iOS:
                textID = 5000671;
                break;
            case Platforms.GooglePlay:
                textID = 5000672;
                break;
            case Platforms.Hami:
                textID = 5000673;
                break;
            case Platforms.TWM:
                textID = 5000674;
                break;
        }
        return textID.ToString();
    }

    /// <summary>
    /// Returns false and a null list when the pose ID has no row. Otherwise it adds one entry per
    /// label, in label order. The Skill3 entry takes Skill3_2's value when shortUlt is set, and the
    /// Skill3_2 label itself is skipped, so when that label exists the list has one entry fewer
    /// than there are labels.
    /// </summary>
    public bool TryGetPoseList(int poseID, bool shortUlt, bool exSkill1, bool exSkill2, bool exSkill3, out List<string> list)
    {
        list = null;
        if (!mPoseTable.HasKey(poseID))
        {
            DebugFight.LogError("poseId : " + poseID + " is not exist .");
            return false;
        }

        list = new List<string>();
        foreach (string label in mPoseTable.GetLabelList())
        {
            switch (label)
            {
                case "Skill3":
                    list.Add(mPoseTable.GetValue<string>(poseID, shortUlt ? "Skill3_2" : "Skill3"));
                    break;
                case "Skill3_2":
                    break;
                default:
                    list.Add(mPoseTable.GetValue<string>(poseID, label));
                    break;
            }
        }
        return true;
    }

    /// <summary>
    /// Builds a SkillTable from the skill's EffectID1 to EffectID5 columns.
    /// </summary>
    public SkillTable GetSkill(int id)
    {
        SkillTable skill = new SkillTable();
        skill.Init(id,
                   mSkillTable.GetValue<int>(id, "EffectID1"),
                   mSkillTable.GetValue<int>(id, "EffectID2"),
                   mSkillTable.GetValue<int>(id, "EffectID3"),
                   mSkillTable.GetValue<int>(id, "EffectID4"),
                   mSkillTable.GetValue<int>(id, "EffectID5"));
        return skill;
    }

    /// <summary>
    /// Interpolates linearly between the two rows around level. Row 0 is only a lower anchor: the
    /// loop starts at row 1 and stops at the first row whose LevelInterval is at least level.
    /// Example: rows (1, 100) and (10, 190) with level 5 give (190-100)/(10-1)*(5-1) = 40, plus 100
    /// = 140, index 1. A level past the last interval, or a one-row list, returns the last row's
    /// Value. It returns false with zeros when the ID is missing, level is below 1 or the list is
    /// empty.
    /// </summary>
    public bool TryGetEffectValueIndexAndValue(int skillEffectValueID, int level, out int index, out int value)
    {
        if (!mEffectValueTable.HasKey(skillEffectValueID))
        {
            index = 0;
            value = 0;
            return false;
        }
        if (level <= 0)
        {
            DebugFight.LogError("EffectValueTable Input Char Level is smaller than 1");
            index = 0;
            value = 0;
            return false;
        }

        int count = mEffectValueTable.GetIDCount(skillEffectValueID);
        if (count == 0)
        {
            DebugFight.LogError("List<EffectValueTable> is empty");
            index = 0;
            value = 0;
            return false;
        }

        for (int i = 1; i < count; i++)
        {
            int levelInterval = mEffectValueTable.GetValue<int>(skillEffectValueID, i, "LevelInterval");
            if (level <= levelInterval)
            {
                int prevInterval = mEffectValueTable.GetValue<int>(skillEffectValueID, i - 1, "LevelInterval");
                int curValue = mEffectValueTable.GetValue<int>(skillEffectValueID, i, "Value");
                int prevValue = mEffectValueTable.GetValue<int>(skillEffectValueID, i - 1, "Value");
                index = i;
                // The interpolated part is cut to an int before prevValue is added, so 13.9
                // becomes 13.
                value = (int)((float)(curValue - prevValue) / (float)(levelInterval - prevInterval) * (level - prevInterval)) + prevValue;
                return true;
            }
        }

        index = count - 1;
        value = mEffectValueTable.GetValue<int>(skillEffectValueID, index, "Value");
        return true;
    }

    /// <summary>
    /// Sizes the result by the number of non-negative IDs. An ID missing from the SFX table is
    /// logged and leaves an unused slot at the end as null. Example: [5, -1, 9] with 9 missing
    /// gives an array of length 2 holding SFX 5 and null.
    /// </summary>
    public Game.SkillSFXTable[] GetSkillSFXTable(int[] id)
    {
        int count = 0;
        for (int i = 0; i < id.Length; i++)
        {
            if (id[i] >= 0)
            {
                count++;
            }
        }

        int index = 0;
        Game.SkillSFXTable[] tables = new Game.SkillSFXTable[count];
        for (int i = 0; i < id.Length; i++)
        {
            if (id[i] < 0)
            {
                continue;
            }
            if (!mSFXTable.HasKey(id[i]))
            {
                DebugFight.LogError("SkillSFXTable id is not exist .");
            }
            else
            {
                tables[index] = new Game.SkillSFXTable(id[i]);
                index++;
            }
        }
        return tables;
    }

    /// <summary>
    /// Replaces %MaxSkillLevel in the skill tip with text UI80089, whose %level becomes
    /// h.MaxSkillLevel(slot), placed between the hero's ColorString and [-].
    /// </summary>
    public string GetHeroSkillTip(Hero h, int slot, int skillID, int skillLevel = 1, bool debug = true)
    {
        string maxLevelText = h.ColorString + Localization.Get("UI80089").Replace("%level", h.MaxSkillLevel(slot).ToString()) + "[-]";
        return GetSkillTip(skillID, skillLevel, debug).Replace("%MaxSkillLevel", maxLevelText);
    }

    /// <summary>
    /// Fills a skill's tip text in three passes: the column labels of the first effect's value row,
    /// then %n from the skill's own effects, then #n from skill_to_effect.
    /// </summary>
    private string GetSkillTip(int skillID, int skillLevel = 1, bool debug = true)
    {
        string tip = Localization.Get(mSkillTable.GetValue<string>(skillID, "SkillTip"));
        int firstEffectID = mSkillTable.GetValue<int>(skillID, "EffectID1");
        // %label placeholders take row 0 of the value list keyed directly by EffectID1, using
        // every column label of that table.
        if (mEffectValueTable.HasKey(firstEffectID))
        {
            foreach (string label in mEffectValueTable.GetLabelList())
            {
                tip = tip.Replace("%" + label, mEffectValueTable.GetValue<string>(firstEffectID, 0, label));
            }
        }

        // %1, %2 and so on take the interpolated values at skillLevel for EffectID1, EffectID2 and
        // so on. The walk stops at the first effect ID or ValueID of 0. Example: if EffectID1's
        // value is 140 at this level, %1 becomes 140.
        int index = 1;
        while (true)
        {
            int effectID = mSkillTable.GetValue<int>(skillID, "EffectID" + index);
            if (effectID == 0)
            {
                break;
            }
            int valueID = mEffectTable.GetValue<int>(effectID, "ValueID");
            if (valueID == 0)
            {
                break;
            }
            int valueIndex, value;
            // The bool result is not checked; a failed lookup writes 0 into the tip.
            TryGetEffectValueIndexAndValue(valueID, skillLevel, out valueIndex, out value);
            tip = tip.Replace("%" + index, value.ToString());
            index++;
        }

        // Same walk over the skill_to_effect table, filling #n placeholders instead of %n.
        index = 1;
        while (true)
        {
            int effectID = mSkillToEffectTable.GetValue<int>(skillID, "EffectID" + index);
            if (effectID == 0)
            {
                break;
            }
            int valueID = mEffectTable.GetValue<int>(effectID, "ValueID");
            if (valueID == 0)
            {
                break;
            }
            int valueIndex, value;
            TryGetEffectValueIndexAndValue(valueID, skillLevel, out valueIndex, out value);
            tip = tip.Replace("#" + index, value.ToString());
            index++;
        }
        return tip;
    }

    /// <summary>
    /// Appends one EnemyInfo per row of the group, in row order. A group with no rows adds nothing.
    /// </summary>
    public void AddEnemyInfos(long groupID, List<Game.EnemyInfo> enemyInfos)
    {
        for (int count = mEnemyTable.GetIDCount(groupID), i = 0; i < count; i++)
        {
            enemyInfos.Add(new Game.EnemyInfo(groupID, i));
        }
    }

    /// <summary>
    /// Returns the first column of the label's row, looking in version_setting first and
    /// version_setting_local second, or an empty string when neither has the label.
    /// </summary>
    public string GetSetting(string label)
    {
        if (mSettingTable.m_mapData.ContainsKey(label))
        {
            return mSettingTable.m_mapData[label][0];
        }
        if (mLocalSettingTable.m_mapData.ContainsKey(label))
        {
            return mLocalSettingTable.m_mapData[label][0];
        }
        return string.Empty;
    }

    /// <summary>
    /// Same first-column lookup on the UC_setting table, with no fallback table.
    /// </summary>
    public string GetUltraComboData(string label)
    {
        if (mUltraComboTable.m_mapData.ContainsKey(label))
        {
            return mUltraComboTable.m_mapData[label][0];
        }
        return string.Empty;
    }

    /// <summary>
    /// One RandomEliteSkillTable per row of the group, in row order.
    /// </summary>
    public List<RandomEliteSkillTable> GetEliteSkillGroup(string id)
    {
        List<RandomEliteSkillTable> list = new List<RandomEliteSkillTable>();
        for (int i = 0, imax = mEliteSkillTable.GetIDCount(id); i < imax; ++i)
        {
            list.Add(new RandomEliteSkillTable(id, i));
        }
        return list;
    }

    /// <summary>
    /// Returns false and a null list when the ID has no rows; otherwise one entry per row.
    /// </summary>
    public bool TryGetPassiveSkillEffectTableGroup(int id, out List<PassiveSkillEffectTable> list)
    {
        list = null;
        if (!mPassiveSkillEffectTable.HasKey(id))
        {
            return false;
        }

        list = new List<PassiveSkillEffectTable>();
        for (int i = 0, imax = mPassiveSkillEffectTable.GetIDCount(id); i < imax; ++i)
        {
            list.Add(new PassiveSkillEffectTable(id, i));
        }
        return true;
    }

    /// <summary>
    /// Scans every level in table order. LevelOrder is compared as text against order.ToString(),
    /// so a stored 01 would not match 1. Returns the first match, or 0 when none matches.
    /// </summary>
    public int GetLevelIDByOrder(int group, int order)
    {
        foreach (int id in mLevelTable.GetIDList())
        {
            if (BattleInfo.getStageID(id.ToString()) == group && mLevelTable.GetValue<string>(id, "LevelOrder") == order.ToString())
            {
                return id;
            }
        }
        return 0;
    }

    public int SystemOpenLevel(string systemLabel)
    {
        return mSystemOpenLevelTable.GetValue<int>(systemLabel, "Level");
    }

    public int SystemOpenStage(string systemLabel)
    {
        return mSystemOpenLevelTable.GetValue<int>(systemLabel, "Stage");
    }

    /// <summary>
    /// Maps a shop ID to its system-open label. ID 2 and any other unlisted ID fall back to Shop.
    /// </summary>
    public string GetShopSystemLabel(int id)
    {
        string label = "Shop";
        switch (id)
        {
            case 1:
                label = "Shop";
                break;
            case 3:
                label = "ARAM";
                break;
            case 4:
                label = "PVP";
                break;
            case 5:
                label = "Expedition";
                break;
            case 6:
                label = "Guild";
                break;
            case 7:
                label = "Gacha";
                break;
        }
        return label;
    }

    /// <summary>
    /// Checks the shop's system against the main player's current level.
    /// </summary>
    public bool IsShopOpen(int id)
    {
        return IsSystemOpen(Singleton<MainPlayer>.Instance.Level, GetShopSystemLabel(id));
    }

    /// <summary>
    /// GM accounts pass every check. For everyone else, a disabled Version closes the system. When
    /// Level and Stage are both above 0, both must be met; when only one is set, only that one must
    /// be met; when neither is set, the system is open. A stage counts as met when the player has a
    /// record for it. Example: Level 20, Stage 0 and player level 19 give false.
    /// </summary>
    public bool IsSystemOpen(int level, string systemLabel)
    {
        if (Singleton<MainPlayer>.Instance.IsGM())
        {
            return true;
        }

        string version = mSystemOpenLevelTable.GetValue<string>(systemLabel, "Version");
        if (!IsVersionEnable(version))
        {
            return false;
        }

        int openLevel = SystemOpenLevel(systemLabel);
        int openStage = SystemOpenStage(systemLabel);
        if (openLevel > 0 && openStage > 0)
        {
            return level >= openLevel && Singleton<MainPlayer>.Instance.GetStageRecord(openStage) != null;
        }
        if (openLevel > 0)
        {
            return level >= openLevel;
        }
        if (openStage > 0)
        {
            return Singleton<MainPlayer>.Instance.GetStageRecord(openStage) != null;
        }
        return true;
    }

    /// <summary>
    /// Returns, in table order, the labels whose Stage equals this stage and whose version is
    /// enabled. Stage 0 never matches.
    /// </summary>
    public List<string> GetSystemOpen(int stageID)
    {
        List<string> list = new List<string>();
        foreach (string label in mSystemOpenLevelTable.GetIDList())
        {
            string version = mSystemOpenLevelTable.GetValue<string>(label, "Version");
            if (!IsVersionEnable(version))
            {
                continue;
            }
            int stage = mSystemOpenLevelTable.GetValue<int>(label, "Stage");
            if (stage != 0 && stage == stageID)
            {
                list.Add(label);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns the labels whose open level lies in (oldLevel, newLevel]: an old level of 9 and a
    /// new level of 12 pick up open levels 10, 11 and 12, but not 9.
    /// </summary>
    public List<string> GetSystemOpen(int oldLevel, int newLevel)
    {
        List<string> list = new List<string>();
        foreach (string label in mSystemOpenLevelTable.GetIDList())
        {
            string version = mSystemOpenLevelTable.GetValue<string>(label, "Version");
            if (!IsVersionEnable(version))
            {
                continue;
            }
            int openLevel = mSystemOpenLevelTable.GetValue<int>(label, "Level");
            if (openLevel > oldLevel && openLevel <= newLevel)
            {
                list.Add(label);
            }
        }
        return list;
    }
    
    /// <summary>
    /// Walks the item table once and fills the enchant-experience groups, the NewEquip part and
    /// level index, EquipIDList, the hero-card map, the stamina list and the combine-material
    /// index. The sorting happens after the walk.
    /// </summary>
    public void MakeItemAssociation()
    {
        Dictionary<int, ItemExpInfo> ExpDict = new Dictionary<int, ItemExpInfo>();
        foreach (int ID in mItemTable.GetIDList())
        {
            // Items with Item_EnchanceExp above 0 are grouped by that value, and each item is
            // wrapped as an Item with count 1.
            int Exp = mItemTable.GetValue<int>(ID, "Item_EnchanceExp");
            if (Exp > 0)
            {
                if (!ExpDict.ContainsKey(Exp))
                {
                    ItemExpInfo tmpItemExpInfo = new ItemExpInfo();
                    tmpItemExpInfo.m_iExp = Exp;
                    ExpDict.Add(Exp, tmpItemExpInfo);
                }
                ExpDict[Exp].m_ItemList.Add(new ExpItem(new Item(ID, 1)));
            }

            ItemType eItemType = (ItemType)mItemTable.GetValue<int>(ID, "Item_Type");
            int subType = mItemTable.GetValue<int>(ID, "Item_SubType");

            // 新武器系統 
            // 整理同ItemPart,同等級 的 ItemID
            if (eItemType == ItemType.NewEquip)
            {
                // Keeps, for each EquipType and item level pair, the first item ID in table order;
                // later items with the same pair are ignored.
                int iType = mItemTable.GetValue<int>(ID, "EquipType");
                int iLv = mItemTable.GetValue<int>(ID, "Item_ItemLevel");               
                if (!_ItemPartLevel.ContainsKey(iType))
                {
                    _ItemPartLevel.Add(iType, new Dictionary<int, int>());
                }
                if (!_ItemPartLevel[iType].ContainsKey(iLv))
                {
                    _ItemPartLevel[iType].Add(iLv, ID);
                }
                
                // Items whose level is at most the MaxLevel setting also go into EquipIDList.
                // int.Parse throws if that setting is not a number.
                if (iLv <= int.Parse(this.GetSetting("MaxLevel")))
                {               
                    EquipIDList.Add(ID);
                }                               
            }
            else if (eItemType == ItemType.HeroCard)
            {
                // Maps the hero ID held in Item_ExtentionValue to its card item; the first card
                // seen for a hero wins.
                int heroID = mItemTable.GetValue<int>(ID, "Item_ExtentionValue");
                if (!this.GetHeroItem.ContainsKey(heroID))
                {
                    this.GetHeroItem.Add(heroID, ID);
                }
            }
            else if (eItemType == ItemType.Consumables && subType == 2)
            {
                // Consumables of subtype 2 go into the stamina list, which is sorted ascending at
                // the end.
                m_StaminaItemList.Add(ID);
            }
            // 裝備合成
            switch (eItemType)
            {
                case ItemType.Equip:
                case ItemType.Rune:
                    // 整理同MaterialID 的 ItemID
                    for (int i = 1; mItemTable.HasLabel("Item_Combinematerial" + i); i++)
                    {                 
                        // Reads Item_Combinematerial1, 2 and so on while the label exists,
                        // stopping at the first 0. Each material maps to every Equip or Rune item
                        // that uses it, in table order.
                        int iMatID = mItemTable.GetValue<int>(ID, "Item_Combinematerial" + i);
                        if (iMatID == 0)
                        {
                            break;
                        }
                        // 若已存在same mat key中則跳過
                        if (_GetCombineEquipment.ContainsKey(iMatID))
                        {
                            _GetCombineEquipment[iMatID].Add(ID);
                        }
                        else
                        {
                            List<int> equipment = new List<int>();
                            equipment.Add(ID);
                            _GetCombineEquipment[iMatID] = equipment;
                        }
                    }
                    break;
            }            
        }
        // Sort Exp Item
        foreach (ItemExpInfo info in ExpDict.Values)
        {
            // Items inside each group are sorted first; the groups themselves are then sorted by
            // experience, descending.
            info.m_ItemList.Sort();
            m_ItemExpInfo.Add(info);
        }
        m_ItemExpInfo.Sort();
        // The subtraction comparer sorts the stamina item IDs in ascending order.
        m_StaminaItemList.Sort(delegate(int x, int y)
        {
            return x - y;
        });
    }

    
    /// <summary>
    /// iItemID holds the smallest level key of the part, not an item ID, and the item stored at
    /// that level is returned. Example: levels {5, 1} give the item at level 1. An unknown part, or
    /// one with no levels, gives 0.
    /// </summary>
    public int GetHeroBasePartItem(int part)
    {
        int iItemID = -1;
        if (_ItemPartLevel.ContainsKey(part))
        {
            foreach (KeyValuePair<int, int> kp in _ItemPartLevel[part])
            {
                if (iItemID == -1)
                {
                    iItemID = kp.Key;
                }
            
                if (iItemID > kp.Key )
                {
                    iItemID = kp.Key;
                }
            }
            
            if (iItemID != -1 && _ItemPartLevel[part].ContainsKey(iItemID))
            {
                return _ItemPartLevel[part][iItemID];
            }
        }

        return 0;
    }
    
    /// <summary>
    /// Returns the item at the highest recorded level that does not exceed level. Example: levels
    /// 1, 10 and 20 with level 15 give the level 10 item. When no level fits, iMinLv stays 0, and
    /// the result is the level 0 item if one exists, otherwise 0.
    /// </summary>
    public int GetHeroPartItem(int part, int level)
    {
        int iMinLv = 0;
        
        if(_ItemPartLevel.ContainsKey(part) == true)
        {
            foreach (KeyValuePair<int, int> kp in _ItemPartLevel[part])
            {
                if (level >= kp.Key)
                {
                    if (kp.Key > iMinLv)
                    {
                        iMinLv = kp.Key;
                    }
                }
            }
            if (_ItemPartLevel[part].ContainsKey(iMinLv))
            {
                return _ItemPartLevel[part][iMinLv];
            }
        }                
        return 0;
    }

    /// <summary>
    /// Like GetHeroPartItem, but levels whose item has no open drop source are passed over. Each
    /// candidate costs an IsDropPlaceOpen check, which reads GetDrop, so MakeAssociation must have
    /// run first.
    /// </summary>
    public int GetHeroRecommandItem(int part, int level)
    {
        int iMinLv = 0;

        if (_ItemPartLevel.ContainsKey(part))
        {
            foreach (KeyValuePair<int, int> kp in _ItemPartLevel[part])
            {
                if (level < kp.Key)
                {
                    continue;
                }
                
                // skip 沒有取的飾品
                if (IsDropPlaceOpen(kp.Value) == false)
                {
                    continue;
                }
                
                if (kp.Key > iMinLv)
                {
                    iMinLv = kp.Key;
                }
            }
            if (_ItemPartLevel[part].ContainsKey(iMinLv))
            {
                return _ItemPartLevel[part][iMinLv];
            }
        }
        return 0;
    }
    #endregion
    #region >>>> Combine Equipment <<<<
    //裝備合成
    public List<int> GetCombineEquipment(int ItemID)
    {
        // Returns the stored list itself, so a caller that changes it changes the index. An
        // unknown material gets a new empty list.
        if (this._GetCombineEquipment.ContainsKey(ItemID))
        {
            return this._GetCombineEquipment[ItemID];
        }
        else
        {
            return new List<int>();
        }
    }
    #endregion
    /// <summary>
    /// Reads the MaxHeroSkillLevel, HeroSkillColor and StarUpCost settings as JSON arrays of ints
    /// into the hero tip lists.
    /// </summary>
    public void MakeSetting()
    {
        _SetList<int>(Instance.GetSetting("MaxHeroSkillLevel"), ref HeroSkillLevel);
        _SetList<int>(Instance.GetSetting("HeroSkillColor"), ref HeroSkillColor);
        _SetList<int>(Instance.GetSetting("StarUpCost"), ref HeroStarUpCost);
    }

    /// <summary>
    /// Parses setting as a JSON array and appends each element converted to T. Example: [5,10,15]
    /// appends 5, 10 and 15 as ints. Nothing is cleared first.
    /// </summary>
    private void _SetList<T>(string setting, ref List<T> reflist)
    {
        List<object> skillSetting = MiniJSON.Json.Deserialize(setting) as List<object>;
        for (int i = 0, imax = skillSetting.Count; i < imax; ++i)
        {
            // ChangeType converts whatever numeric type the parser produced into T.
            reflist.Add((T)System.Convert.ChangeType(skillSetting[i], typeof(T)));
        }
    }

    /// <summary>
    /// Stores the per-skill power from the Per row, with 1 as the fallback, and the ALL row's Skill
    /// value.
    /// </summary>
    public void MakeHeroPower()
    {
        PerHeroSkillPower = Instance.mHeroPowerTable.GetValue<int>("Per", "Skill", 1);
        AddHeroSkillPower = Instance.mHeroPowerTable.GetValue<int>("ALL", "Skill");
    }
    
    /// <summary>
    /// 製作英雄裝備/可穿裝備名單
    /// </summary>
    public void MakeHeroCanUse()
    {
        #region >>>> _GetHeroCanUse
        // *裝備可穿戴對照
        foreach (int ID in mHeroEquipmentTable.GetIDList())
        {
            // Only heroes whose HeroDataMainID equals their own ID are indexed; every other hero
            // is skipped, for both equipment and accessories.
            if (mHeroTable.GetValue<int>(ID, "HeroDataMainID") != ID)
                continue; // 非主英雄
            foreach (int Lv in mHeroEquipmentTable.GetID2List(ID))
            {
                // Packs hero and level into one code: hero 305 at level 3 becomes 30503.
                int ID2 = ID * 100 + Lv;
                // Checks the slots HeroEQItemID_1 to HeroEQItemID_6. An empty slot (0) is skipped,
                // and each hero-level code is listed at most once per item.
                for (int i = 1; i < 7; i++)
                {
                    string Label = "HeroEQItemID_" + i;
                    int Equipment = mHeroEquipmentTable.GetValue<int>(ID, Lv, Label);
                    if (Equipment == 0)
                    {
                        continue;
                    }
                    if (_GetHeroCanUse.ContainsKey(Equipment))
                    {
                        if(!_GetHeroCanUse[Equipment].Contains(ID2))
                        _GetHeroCanUse[Equipment].Add(ID2);
                    }
                    else
                    {
                        List<int> tmpList = new List<int>();
                        tmpList.Add(ID2);
                        _GetHeroCanUse[Equipment] = tmpList;
                    }
                }
            }
        }
        // *飾品可穿戴對照
        foreach (int ID in mHeroPartsTable.GetIDList())
        {
            if (mHeroTable.GetValue<int>(ID, "HeroDataMainID") != ID)
                continue; // 非主英雄
            // Accessories are recorded at level 1 only, so hero 305 gives code 30501.
            int ID2 = ID * 100 + 1;
            // A hero with a null data list adds nothing.
            List<object> tmpList = mHeroPartsTable.GetDataList(ID);
            if (tmpList != null)
            {
                for (int i = 0, imax = tmpList.Count; i < imax; ++i)
                {
                    int Parts = Convert.ToInt32(tmpList[i]);
                    if (_GetHeroCanUse.ContainsKey(Parts))
                    {
                        if (!_GetHeroCanUse[Parts].Contains(ID2))
                            _GetHeroCanUse[Parts].Add(ID2);
                    }
                    else
                    {
                        List<int> tmpList2 = new List<int>();
                        tmpList2.Add(ID2);
                        _GetHeroCanUse[Parts] = tmpList2;
                    }
                }
            }
        }
        #endregion
    }
    /// <summary>
    /// 可穿該物品之英雄
    /// </summary>
    /// <param name="ItemID"></param>
    /// <returns></returns>
    public List<int> GetCanUseHero(int ItemID)
    {
        // The list holds packed codes: hero = code / 100 and level = code % 100. An unknown item
        // gets a new empty list.
        if (_GetHeroCanUse.ContainsKey(ItemID))
        {
            return _GetHeroCanUse[ItemID];
        }
        else
        {
            return new List<int>();
        }
    }
    /// <summary>
    /// 整理道具掉落關卡
    /// </summary>
    public void MakeDropPlace()
    {
        // Indexes only Normal and Elite levels, and only those whose LevelTime is not negative and
        // whose Version is enabled. Every item in such a level's boss drop list gets that level
        // appended once.
        foreach (int levelID in mLevelTable.GetIDList())
        {
            switch (BattleInfo.getLevelBattleType(levelID))
            {
                case Game.BattleType.Normal:
                case Game.BattleType.Elite:
                {
                    int dropID = mLevelDrop.GetValue<int>(levelID, "BOSSDropID");
                    int version = Instance.mLevelTable.GetValue<int>(levelID, "Version");
                    if (mLevelTable.GetValue<int>(levelID, "LevelTime") < 0 || !Instance.IsVersionEnable(version))
                    {
                        break;
                    }
                    // Looks up the level's boss drop ID in the Drop table and reads the
                    // Drop_ItemID of every row.
                    List<int> itemList = mDropTable.GetValueList<int>(dropID, "Drop_ItemID");
                    for (int i = 0, imax = itemList.Count; i < imax; ++i)
                    {
                        int itemID = itemList[i];
                        if (GetDrop.ContainsKey(itemID))
                        {
                            if (!GetDrop[itemID].Contains(levelID))
                            {
                                GetDrop[itemID].Add(levelID);
                            }
                        }
                        else
                        {
                            List<int> levels = new List<int>();
                            levels.Add(levelID);
                            GetDrop[itemID] = levels;
                        }
                    }
                    break;
                }
            }
        }
    }
    /// <summary>
    /// True when the ID has no ItemGuide row, that is, when it is not a system drop source.
    /// </summary>
    public bool IsStageGuide(int stageID)
    {
        return !mItemGuideTable.HasKey(stageID);
    }
    /// <summary>
    /// 有設道具掉落方式
    /// </summary>
    /// <param name="ItemID"></param>
    /// <returns></returns>
    public bool IsDropPlaceOpen(int ItemID)
    {
        // True as soon as one source from GetDropPlaceByItem is open. An item with no sources
        // gives false.
        List<int> actList = GetDropPlaceByItem(ItemID);
        
        foreach (int iAct in actList)
        {
            bool bOpen = IsItemDropGuideOpen(iAct);
            if (bOpen)
            {
                return true;
            }
        }
        
        return false;
    }
    /// <summary>
    /// 掉落來源是否符合開啟條件  ItemGuide ID
    /// </summary>
    /// <param name="guide"></param>
    /// <returns></returns>
    public bool IsItemDropGuideOpen(int guide)
    {
        // For an ID with a guide row, an empty OpenSystem means the source is closed. Otherwise
        // the system must be open at the player's level, and guide 60 also needs the player to be
        // in a guild, meaning NowGuildID is not 0.
        if (mItemGuideTable.HasKey(guide))
        {
            string system = mItemGuideTable.GetValue<string>(guide, "OpenSystem");
            if (!string.IsNullOrEmpty(system))
            {
                if (guide == 60)
                {
                    return Singleton<MainPlayer>.Instance.NowGuildID() != 0 && IsSystemOpen(Singleton<MainPlayer>.Instance.Level, system);
                }
                else
                {
                    return IsSystemOpen(Singleton<MainPlayer>.Instance.Level, system);
                }
            }
        }
        else if (Singleton<MainPlayer>.Instance.IsLevelOpen(guide))
        {
            // IDs without a guide row are treated as level IDs and count as open when the player
            // has that level open.
            return true;
        }
        
        return false;
    }
    /// <summary>
    /// 是否符合版本
    /// </summary>
    /// <param name="guide"></param>
    /// <returns></returns>
    public bool IsItemDropGuideVersion(int guide)
    {
        // Only guide rows carry a version; any other ID returns false.
        if (mItemGuideTable.HasKey(guide))
        {
            return IsVersionEnable(mItemGuideTable.GetValue<int>(guide, "Version"));
        }
        return false;
    }
    /// <summary>
    /// 掉落所需Icon
    /// </summary>
    /// <param name="guide"></param>
    /// <returns></returns>
    public string GetItemDropGuideIcon(int guide)
    {
        if (mItemGuideTable.HasKey(guide))
        {
            return mItemGuideTable.GetValue<string>(guide, "Icon");
        }
        return string.Empty;
    }
    /// <summary>
    /// 掉落方式名稱
    /// </summary>
    /// <param name="guide"></param>
    /// <returns></returns>
    public string GetItemDropGuideName(int guide)
    {
        if (mItemGuideTable.HasKey(guide))
        {
            return Localization.Get(mItemGuideTable.GetValue<string>(guide, "Name"));
        }
        return string.Empty;
    }
    /// <summary>
    /// 道具可取得方式
    /// </summary>
    /// <param name="ItemID"></param>
    /// <returns></returns>
    public List<int> GetDropPlaceByItem(int ItemID)
    {
        // Sources listed in Item_DropInfo come first, split on ':'. Example: 5:7:60 gives [5, 7,
        // 60], which is returned at once because it holds more than two entries. A value of 0
        // means no listed sources. With two or fewer entries, levels from GetDrop are appended,
        // skipping repeats, until the list reaches three. int.Parse throws on a non-numeric part.
        List<int> tmpList = new List<int>();
        // When the item table has no Item_DropInfo column, only the GetDrop levels are used.
        if (mItemTable.HasLabel("Item_DropInfo") == true)
        {
            string dropString = mItemTable.GetValue<string>(ItemID, "Item_DropInfo");
            if (dropString != "0")
            {
                string[] DropList = dropString.Split(':');
                for (int i = 0; i < DropList.Length; ++i)
                {
                    tmpList.Add(int.Parse(DropList[i]));
                }
            }
            
        }

        if (tmpList.Count > 2)
        {
            return tmpList;
        }

        if (GetDrop.ContainsKey(ItemID))
        {
            foreach (int level in GetDrop[ItemID])
            {
                if (!tmpList.Contains(level))
                {
                    tmpList.Add(level);
                }
                if (tmpList.Count > 2)
                {
                    break;
                }
            }
        }
        return tmpList;
    }
    #region >>>> 道具屬性來源 <<<<
    /// <summary>
    /// 取得道具基礎屬性 by ItemID, vItemLevel
    /// </summary>
    /// <param name="itemID"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public Dictionary<ItemAttribute, int> GetItemAttr(int itemID, int level)
    {
        // Collects only the attributes whose value for this item and level is above 0. No
        // attribute can appear twice, since every call passes a different enum value.
        Dictionary<ItemAttribute, int> dict = new Dictionary<ItemAttribute, int>();
        _ParseItemAttr(itemID, level, "ItemDataGrowSTR", ItemAttribute.Str, ref dict);
        _ParseItemAttr(itemID, level, "ItemDataGrowDEX", ItemAttribute.Dex, ref dict);
        _ParseItemAttr(itemID, level, "ItemDataGrowINT", ItemAttribute.Int, ref dict);
        _ParseItemAttr(itemID, level, "ItemDataVITSTR", ItemAttribute.Vit, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrAD", ItemAttribute.AD, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrArP", ItemAttribute.AD_Penetrate, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrADCriD", ItemAttribute.AD_Crit_Damage, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrADLifeSteal", ItemAttribute.AD_Life_Steal, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrAP", ItemAttribute.AP, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrMP", ItemAttribute.AP_Penetrate, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrAPLifeSteal", ItemAttribute.AP_Life_Steal, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrAPCriD", ItemAttribute.AP_Crit_Damage, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrCri", ItemAttribute.Crit, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrAS", ItemAttribute.AS, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrAR", ItemAttribute.AR, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrMR", ItemAttribute.MR, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrRR", ItemAttribute.RR, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrHP", ItemAttribute.HP, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrMana", ItemAttribute.MP, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrHPR", ItemAttribute.HP_Restore, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrManaR", ItemAttribute.MP_Restore, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrCDR", ItemAttribute.CD_Reduce, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrKillHPR", ItemAttribute.R_HP_Per_Kill, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrKillManaR", ItemAttribute.R_MP_Per_Kill, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrBH", ItemAttribute.Buff_Heal, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrCostDown", ItemAttribute.Cost_Reduce, ref dict);
        _ParseItemAttr(itemID, level, "ItemAttrCR", ItemAttribute.CR, ref dict);        
        return dict;
    }
    private void _ParseItemAttr(int itemID, int level, string sAttr, ItemAttribute eAttr, ref Dictionary<ItemAttribute, int> dict)
    {
        // 0 is the fallback, so missing rows and columns drop out through the test for values
        // above 0.
        int value = mEquipmentTable.GetValue<int>(itemID, level, sAttr, 0);
        if (value > 0)
        {
            dict.Add(eAttr, value);  
        }
    }
    #endregion
    #region >>>> IAP <<<<
    /// <summary>
    /// 取得所有對應平台的Product Table 列表 ***
    /// </summary>
    /// <param name="_platform"></param>
    /// <param name="isHaveGift"></param>
    /// <returns></returns>
    public List<AppStore.Product> GetIAPProductList(Platforms _platform, bool isHaveGift = false)
    {
        // Keeps store rows whose Open is above 0, whose System equals the platform and whose
        // Version is 0 or enabled. When isHaveGift is set, every level gift row is added as well,
        // using GoogleID and Price_Real whatever platform was passed.
        List<AppStore.Product> list = new List<AppStore.Product>();

        // 一般商城
        foreach (int tmpID in mStoreTable.GetIDList())
        {
            if (mStoreTable.GetValue<int>(tmpID, "Open") <= 0)
                continue;

            if (mStoreTable.GetValue<int>(tmpID, "System") != (int)_platform)
                continue;

            if (mStoreTable.GetValue<int>(tmpID, "Version") != 0 &&
                !CommonData.Instance.IsVersionEnable(mStoreTable.GetValue<int>(tmpID, "Version")))
            {
                continue;
            }

            var store = new Store(tmpID);
            var product = new AppStore.Product(store.m_ProductID, store.Amount, 0, _platform, store.m_Icon);
            product.PriceString = store.Price_Real;
            list.Add(product);
        }

        // 限時禮包
        if (isHaveGift)
        {            
            foreach (int tmpID in CommonData.Instance.mLevelGiftTable.GetIDList())
            {
                // 目前限時禮包僅支援iOS與googleplay
                var levelGift = new LevelGift(tmpID);
                var product = new AppStore.Product(levelGift.GoogleID, 0, 0, _platform, string.Empty);
                product.PriceString = levelGift.Price_Real.ToString();
                list.Add(product);
            }
        }
        return list;
    }
    #endregion
    /// <summary>
    /// One Item per reward row, built from the row's ID as text and its Count.
    /// </summary>
    public List<Item> GetRewardList(int reward_id)
    {
        List<Item> rewardItems = new List<Item>();
        for (int i = 0, imax = mRewardTable.GetIDCount(reward_id); i < imax; ++i)
        {
            rewardItems.Add(new Item(mRewardTable.GetValue<string>(reward_id, i, "ID"),
                                     mRewardTable.GetValue<int>(reward_id, i, "Count")));
        }
        return rewardItems;
    }
    /// <summary>
    /// 購買資訊
    /// </summary>
    /// <param name="_type"></param>
    /// <param name="times"></param>
    /// <returns></returns>
    public BuyMoneyData GetBuyMoneyData(CurrencyType _type, int times)
    {
        // Reads row number times from the list keyed by _type; this method does not fix whether
        // the first purchase is row 0 or row 1.
        return new BuyMoneyData {
            TargetCoin = _type,
            TargetAmount = mBuyMoneyTable.GetValue<int>((int)_type, times, "Amount"),
            CostCoin = (CurrencyType)mBuyMoneyTable.GetValue<int>((int)_type, times, "MoneyTypeCost"),
            CostAmount = mBuyMoneyTable.GetValue<int>((int)_type, times, "Cost"),
        };
    }
    /// <summary>
    /// Any attribute without a case, such as None, gives the literal text ????.
    /// </summary>
    public string ItemAttrToString(ItemAttribute _attr)
    {
        switch (_attr)
        {
            case ItemAttribute.Str:                 return Localization.Get("IT_STR_Attr");
            case ItemAttribute.Dex:                 return Localization.Get("IT_DEX_Attr");
            case ItemAttribute.Int:                 return Localization.Get("IT_INT_Attr");
            case ItemAttribute.Vit:                 return Localization.Get("IT_VIT_Attr");
            case ItemAttribute.AD:                  return Localization.Get("IT_AD_Attr");
            case ItemAttribute.AD_Penetrate:        return Localization.Get("IT_ArP_Attr");
            case ItemAttribute.AD_Crit_Damage:      return Localization.Get("IT_ADCri_Attr");
            case ItemAttribute.AD_Life_Steal:       return Localization.Get("IT_ADLife_Attr");
            case ItemAttribute.AP:                  return Localization.Get("IT_AP_Attr");
            case ItemAttribute.AP_Penetrate:        return Localization.Get("IT_MP_Attr");
            case ItemAttribute.AP_Life_Steal:       return Localization.Get("IT_APLife_Attr");
            case ItemAttribute.AP_Crit_Damage:      return Localization.Get("IT_APCri_Attr");
            case ItemAttribute.Crit:                return Localization.Get("IT_Cri_Attr");
            case ItemAttribute.AS:                  return Localization.Get("IT_AS_Attr");
            case ItemAttribute.AR:                  return Localization.Get("IT_AR_Attr");
            case ItemAttribute.RR:                  return Localization.Get("IT_RR_Attr");
            case ItemAttribute.MR:                  return Localization.Get("IT_MR_Attr");
            case ItemAttribute.HP:                  return Localization.Get("IT_HP_Attr");
            case ItemAttribute.MP:                  return Localization.Get("IT_Mana_Attr");
            case ItemAttribute.HP_Restore:          return Localization.Get("IT_HPR_Attr");
            case ItemAttribute.MP_Restore:          return Localization.Get("IT_ManaR_Attr");
            case ItemAttribute.CD_Reduce:           return Localization.Get("IT_CDR_Attr");
            case ItemAttribute.R_HP_Per_Kill:       return Localization.Get("IT_KillHPR_Attr");
            case ItemAttribute.R_MP_Per_Kill:       return Localization.Get("IT_KillManaR_Attr");
            case ItemAttribute.Buff_Heal:           return Localization.Get("IT_BH_Attr");
            case ItemAttribute.Cost_Reduce:         return Localization.Get("IT_CostDown_Attr");
            case ItemAttribute.CR:				    return Localization.Get("IT_CR_Attr");
            default:                                return "????";
        }
    }
    /// <summary>
    /// One FTutorialTable per row of the ID, in row order. GetFContents does the same for FContent
    /// rows.
    /// </summary>
    public List<FTutorialTable> GetFTutorial(int id)
    {
        List<FTutorialTable> list = new List<FTutorialTable>();
        for (int i = 0, imax =mFTutorialTable.GetIDCount(id); i < imax; ++i)
        {
            list.Add(new FTutorialTable(id, i));
        }
        return list;
    }
    public List<FContentTable> GetFContents(int id)
    {
        List<FContentTable> list = new List<FContentTable>();
        for (int i = 0, imax = mFContentTable.GetIDCount(id); i < imax; ++i)
        {
            list.Add(new FContentTable(id, i));
        }
        return list;
    }
    /// <summary>
    /// A row count of zero is treated as absent and gives false with a null list.
    /// </summary>
    public bool TryGetRoundRandomDatas(int id, out List<RoundRandomData> roundRandomDatas)
    {
        int count = mRoundRandomDataTable.GetIDCount(id);
        if (count == 0)
        {
            roundRandomDatas = null;
            return false;
        }

        roundRandomDatas = new List<RoundRandomData>();
        for (int i = 0; i < count; ++i)
        {
            roundRandomDatas.Add(new RoundRandomData(id, i));
        }

        return true;
    }

    /// <summary>
    /// A missing level is logged and gets a default-constructed LevelFightData rather than null.
    /// </summary>
    public Game.LevelFightData GetLevelFightData(int levelID)
    {
        if (mLevelTable.HasKey(levelID))
        {
            return new Game.LevelFightData(levelID);
        }

        DebugFight.LogError(levelID + " is not exist .");
        return new Game.LevelFightData();
    }
    /// <summary>
    /// Maps each positive item ID in a guild level's treasure list to that level ID. When several
    /// levels list one item, the level visited last in GetIDList order wins. int.Parse throws on a
    /// non-numeric ID.
    /// </summary>
    public void MakeGuildGfit()
    {
        foreach (int id in mGuildLevelTable.GetIDList())
        {
            List<string> reward = mTreasureListTable.GetValueList<string>(id, "Drop_ItemID");
            for (int i = 0, imax = reward.Count; i < imax; ++i)
            {
                string Itemid = reward[i];
                if (int.Parse(Itemid) > 0)
                {
                    if (m_guildgift.ContainsKey(Itemid))
                    {
                        m_guildgift[Itemid] = id;
                    }
                    else
                    {
                        m_guildgift.Add(Itemid, id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares each label of the VIP row with the row one level below and returns only the labels
    /// whose value changed, with the new value. Example: if label X is 1 at vip 2 and 2 at vip 3,
    /// vip 3 gives {X: 2}.
    /// </summary>
    public Dictionary<string, int> GetVIPContent(int vip)
    {
        Dictionary<string, int> tmpdict = new Dictionary<string, int>();
        foreach (string tmpLabel in mVIPTable.GetLabelList())
        {
            int iLess = mVIPTable.GetValue<int>(vip - 1, tmpLabel);
            int iMore = mVIPTable.GetValue<int>(vip, tmpLabel);
            if (iLess != iMore)
            {
                tmpdict.Add(tmpLabel, iMore);
            }
        }     
        return tmpdict;
    }

    /// <summary>
    /// The integer form divides by 100 first, so 250 becomes 2.5 before weighting.
    /// </summary>
    public float GetPowerValue(ItemAttribute type, int v, ItemAttribute MainType, string powerID, string powerKey)
    {
        return GetPowerValue(type, v / 100f, MainType, powerID, powerKey);
    }

    /// <summary>
    /// Weights the value by the key's rate, and adds a MainAttr-rate share when the attribute is
    /// the hero's main attribute. Example: v 2.5, key rate 1.5 and MainAttr rate 0.2 on the main
    /// attribute give 3.75 + 0.5 = 4.25.
    /// </summary>
    public float GetPowerValue(ItemAttribute type, float v, ItemAttribute MainType, string powerID, string powerKey)
    {
        float addvalue = 0;
        if (type == MainType)
        {
            addvalue = v * _GetPowerRate(powerID, "MainAttr");
        }
        return v * _GetPowerRate(powerID, powerKey) + addvalue;
    }
    
    /// <summary>
    /// A rate is the powerID row's value divided by the Per row's value for the same key, with 1 as
    /// the fallback for Per, and it is cached in GetHeroPowerRate after the first read. Example:
    /// ATK AD 3 and Per AD 2 give 1.5. A Per value of 0 makes the float division return infinity or
    /// NaN.
    /// </summary>
    private float _GetPowerRate(string powerID, string powerKey)
    {
        if (GetHeroPowerRate.ContainsKey(powerID) && GetHeroPowerRate[powerID].ContainsKey(powerKey))
        {
            return GetHeroPowerRate[powerID][powerKey];
        }
        else
        {
            float value = mHeroPowerTable.GetValue<float>(powerID, powerKey) / mHeroPowerTable.GetValue<float>("Per", powerKey, 1f);
            if (!GetHeroPowerRate.ContainsKey(powerID))
            {
                GetHeroPowerRate.Add(powerID ,new Dictionary<string,float>());
            }
            if (!GetHeroPowerRate.ContainsKey(powerKey))
            {
                GetHeroPowerRate[powerID].Add(powerKey, value);
            }
            return value;
        }
    }

    /// <summary>
    /// The TutorialInitButtonType setting is a flat JSON list of level ID and button type pairs.
    /// The value right after the first matching ID is returned, or 0 when none matches. Example:
    /// [101,2,102,3] with level 102 gives 3.
    /// </summary>
    public int GetTutorialInitButtonType(int levelID)
    {        
        CJsonValue json = new CJsonValue(GetSetting("TutorialInitButtonType"));
        List<object> idList = json.GetList();
        int index = -1;
        for (int i = 0; i < idList.Count; i += 2)
        {
            if(Convert.ToInt32(idList[i]) == levelID)
            {
                index = i+1;
                break;
            }
        }
        return index < 0 ? 0 : Convert.ToInt32(idList[index]);
    }

    /// <summary>
    /// Joins the Content of a random type 1 row with that of a random type 2 row. With int bounds,
    /// Random.Range excludes cmax, so any row index from 0 to cmax-1 can be picked. A type with no
    /// rows contributes nothing.
    /// </summary>
    public string GetSystemName()
    {
        string nameString = string.Empty;
        int ntype = 1;
        if (Instance.mSystemNameTable.HasKey(ntype))
        {
            int cmax = Instance.mSystemNameTable.GetIDCount(ntype);
            if (cmax > 0)
            {
                nameString += Instance.mSystemNameTable.GetValue<string>(ntype, UnityEngine.Random.Range(0, cmax), "Content");
            }
        }
        ntype = 2;
        if (Instance.mSystemNameTable.HasKey(ntype))
        {
            int cmax = Instance.mSystemNameTable.GetIDCount(ntype);
            if (cmax > 0)
            {
                nameString += Instance.mSystemNameTable.GetValue<string>(ntype, UnityEngine.Random.Range(0, cmax), "Content");
            }
        }

        return nameString;
    }
    /// <summary>
    /// Rebuilds text without the characters %, double quote and backslash, and writes it back
    /// through ref. The return value is always false.
    /// </summary>
    public bool CheckSpecialText( ref string text)
    {
        string newText = string.Empty;
        Byte[] languageType = new Byte[4];
        
        for (int i = 0; i < text.Count(); i++)
        {
            char[] oneText = new char[1];
            oneText[0] = text[i];

            languageType = Encoding.Unicode.GetBytes(oneText);
            // *特殊符號：ASCII 或 繁體中文
            if (languageType.Count() < 3)
            {
                switch (oneText[0])
                {
                    case '%':
                        break;
                    case '\"':
                        break;
                    case '\\':
                        break;
                    default:
                        newText += (text[i]);
                        break;
                }
            }
        }
        text = newText;
        
        return false;
    }
    /// <summary>
    /// Returns false and null when the level has no score rows; otherwise one ArenaScoreTable per
    /// row.
    /// </summary>
    public bool TryGetArenaScoreTables(int levelID, out List<ArenaScoreTable> arenaScoreTables)
    {
        arenaScoreTables = null;

        if (!mArenaScore.HasKey(levelID))
        {
            return false;
        }

        arenaScoreTables = new List<ArenaScoreTable>();
        for (int i = 0, imax = mArenaScore.GetIDCount(levelID); i < imax; ++i)
        {
            arenaScoreTables.Add(new ArenaScoreTable(levelID, i));
        }
        return true;
    }
    /// <summary>
    /// When title is set, adds the UI20024 prefix for Elite levels and UI20023 for Normal levels;
    /// other battle types keep the bare name.
    /// </summary>
    public string getSimpleLevelName(int LevelID, bool title = false)
    {
        string tmpStr = Localization.Get(mLevelTable.GetValue<string>(LevelID, "LevelTipID"));
        if (title)
        {
            if (BattleInfo.getLevelBattleType(LevelID) == Game.BattleType.Elite)
            {
                tmpStr = Localization.Get("UI20024") + " " + tmpStr;
            }
            else if (BattleInfo.getLevelBattleType(LevelID) == Game.BattleType.Normal)
            {
                tmpStr = Localization.Get("UI20023") + " " + tmpStr;
            }
        }        
        return tmpStr;
    }
    /// <summary>
    /// Created on the first TryGetPowerRate call and reused after that.
    /// </summary>
    private PCTeamPowerManager mPCTeamPowerManager;
    public bool TryGetPowerRate(int heroPower, int levelPower, ref int atkRate, ref int defRate)
    {
        if (mPCTeamPowerManager == null)
        {
            mPCTeamPowerManager = new PCTeamPowerManager();
        }

        return mPCTeamPowerManager.TryGetPowerRate(heroPower, levelPower, ref atkRate, ref defRate);
    }
    /// <summary>
    /// 取得英雄等級顏色---22[2D1227][-]
    /// </summary>
    /// <param name="rank"></param>
    /// <returns></returns>
    public string GetHeroRankColorString(int rank)
    {
        // Ranks 1, 2-3, 4-6 and 7-11 map to white, green, blue and purple. Every other rank,
        // including 0 and anything above 11, is gold.
        string color = string.Empty;
        switch (rank)
        {
            case 1:
                color = "white";
                break;
            case 2:
            case 3:
                color = "green";
                break;
            case 4:
            case 5:
            case 6:
                color = "blue";
                break;
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
                color = "purple";
                break;
            default:
                color = "gold";
                break;
        }

        return color;
    }
    /// <summary>
    /// 取得英雄星級等級顏色---22[2D1227][-]
    /// </summary>
    /// <param name="star"></param>
    /// <returns></returns>
    public string GetHeroStarColorString(int star)
    {
        string color = string.Empty;
        // StarRank buckets the star count. Buckets 0 to 3 map to white through purple, and any
        // other bucket to gold.
        int rank = Hero.StarRank(star);
        switch (rank)
        {
            case 0:
                color = "white";
                break;
            case 1:
                color = "green";
                break;
            case 2:
                color = "blue";
                break;
            case 3:
                color = "purple";
                break;
            default:
                color = "gold";
                break;
        }

        return color;
    }
   /// <summary>
    /// 取得物品等級顏色---22[2D1227][-]
    /// </summary>
    /// <param name="rank"></param>
    /// <returns></returns>
    public string GetItemRankColorString(int rank)
    {
        // Ranks 1 to 6 map to white through red. Any other rank returns no name, which GetColorRGB
        // turns into black.
        string color = string.Empty;
        switch(rank)
        {
            case 1:
                color = "white";
                break;
            case 2:
                color = "green";
                break;
            case 3:
                color = "blue";
                break;
            case 4:
                color = "purple";
                break;
            case 5:
                color = "gold";
                break;
            case 6:
                color = "red";
                break;
        }

        return color;
    }

    /// <summary>
    /// Any name without a case gives 0, 0, 0.
    /// </summary>
    private void GetColorRGB(string color_name, ref int r, ref int g, ref int b)
    {
        switch (color_name)
        {
            case "white":
                r = 255;
                g = 255;
                b = 255;
                break;
            case "green":
                r = 0;
                g = 255;
                b = 0;
                break;
            case "blue":
                r = 0;
                g = 187;
                b = 255;
                break;
            case "purple":
                r = 204;
                g = 0;
                b = 255;
                break;
            case "gold":
                r = 255;
                g = 204;
                b = 34;
                break;
            case "red":
                r = 255;
                g = 0;
                b = 0;
                break;
            default:
                r = 0;
                g = 0;
                b = 0;
                break;
        }
    }

    /// <summary>
    /// Grc色碼
    /// </summary>
    /// <param name="color_name">色碼名</param>
    public Color GetColor(string color_name)
    {
        int r = 0;
        int g = 0;
        int b = 0;
        GetColorRGB(color_name, ref r, ref g, ref b);

        // Scales the 0-255 channels to Unity's 0-1 range; this Color constructor sets alpha to 1.
        return new Color((float)r / 255.0f, (float)g / 255.0f, (float)b / 255.0f);
    }

    /// <summary>
    /// 文字色碼
    /// </summary>
    /// <param name="color_name">色碼名</param>
    public string GetColorString(string color_name)
    {
        int r = 0;
        int g = 0;
        int b = 0;
        GetColorRGB(color_name, ref r, ref g, ref b);   
        // Builds a bracketed hex tag, so gold (255, 204, 34) gives [FFCC22].
        return "[" + r.ToString("X2") + g.ToString("X2") + b.ToString("X2") + "]";
    }

    /// <summary>
    /// Returns true when the name contains a banned key, a double quote or a comma. All three tests
    /// run inside the key loop and count only while a non-empty key is being visited.
    /// </summary>
    public bool checkBanTextName(string name)
    {
        foreach (string tmptext in mBanTextName.m_mapData.Keys) 
        {
            if (name.IndexOf(tmptext) != -1 ||
            name.IndexOf("\"") != -1 ||
            name.IndexOf(",") != -1)
            {
                if (tmptext != string.Empty)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 檢查關鍵字
    /// </summary>
    /// <param name="text">使用者文字</param>
    /// <returns>回傳替代關鍵字</returns>
    public string CheckBanText(string text)
    {
        // Walks word lengths from the text's length down to 1, so longer ban words are masked
        // before shorter words inside them. Each word listed under length i is replaced by i
        // asterisks; words that are empty or a single space are ignored. Example: ban word bc
        // under key 2 turns abcd into a**d.
        string temp = text;
  
        for (int i = text.Count(); i > 0; i--)
        {
            // If a set of XX length banword are exist
            if (mBanTextTalk.HasKey(i))
            {
                // Create a XX length string of '*' for replace
                string replaceString = string.Empty;
                for (int j = 0; j < i; j++)
                {
                    replaceString += "*";
                }

                for (int j = 0, jmax = mBanTextTalk.GetIDCount(i); j < jmax; ++j)
                {
                    string banWord = mBanTextTalk.GetValue<string>(i, j, "BanText");
                    if (banWord != string.Empty && banWord != " " && temp.Contains(banWord))
                    {
                        temp = temp.Replace(banWord, replaceString);
                    }
                }
            }
        }
        return temp;
    }

    /// <summary>
    /// Builds the localized text for one quest condition. Each type picks a text key and fills %min
    /// with the progress _pro and %max with the target m_iValue, plus fields of its own. Types with
    /// no case, or an empty case, give an empty string. Whatever a case sets, _progress is
    /// recomputed after the switch.
    /// </summary>
    public string GetSkinCondition(QuestData.Condition c, int _pro, ref bool _progress)
    {
        string str = string.Empty;
        switch (c.m_iType)
        {
            case 0:
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                str += Localization.Get("UI190017").Replace("%level", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));        
                break;
            case 4:
                str += Localization.Get("UI190096").Replace("%money", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 5:
                str += Localization.Get("UI190095").Replace("%day", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 6:
                str += Localization.Get("UI190016").Replace("%vip", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                if (_pro >= Singleton<MainPlayer>.Instance.VIP)
                    _progress = true;
                else
                    _progress = false;
                break;
            case 7:
                // Parameters 13 and 18 to 25 use a different text key; %type comes from the
                // _getFunction7String mapping either way.
                if (c.m_iParam == 13 || c.m_iParam == 18 || c.m_iParam == 19 || c.m_iParam == 20 || c.m_iParam == 21 || c.m_iParam == 22 || c.m_iParam == 23 || c.m_iParam == 24 || c.m_iParam == 25)
                    str += Localization.Get("UI190127").Replace("%type", _getFunction7String(c.m_iParam, c.m_iValue, _pro, ref _progress)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                else
                    str += Localization.Get("UI190014").Replace("%type", _getFunction7String(c.m_iParam, c.m_iValue, _pro, ref _progress)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 8:
                str += Localization.Get("UI190013").Replace("%levelname", Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(c.m_iParam, "LevelNameID"))).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 9:
                str += Localization.Get("UI190052").Replace("%type", _getFunction9String(c.m_iParam, c.m_iValue, _pro, ref _progress)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 10:
                str += Localization.Get("UI190060").Replace("%type", _getFunction10String(c.m_iParam, c.m_iValue, _pro, ref _progress)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 11:
                break;
            case 12:
                str += Localization.Get("UI190061").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 13:
                str += Localization.Get("UI190062").Replace("%type", _getFunction13String(c.m_iParam, c.m_iValue, _pro, ref _progress)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 14:
                str += Localization.Get("UI190100").Replace("%rank", System.Convert.ToString(c.m_iParam)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 15:
                // Elite and ARAMStory levels get their own type labels; every other battle type
                // uses UI190115.
                Game.BattleType levtype = BattleInfo.getLevelBattleType(c.m_iParam);
                if (levtype == Game.BattleType.Elite)
                {
                    str += Localization.Get("UI190013").Replace("%type", System.Convert.ToString(Localization.Get("UI190116"))).Replace("%levelname", Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(c.m_iParam, "LevelNameID"))).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (levtype == Game.BattleType.ARAMStory)
                {
                    str += Localization.Get("UI190134").Replace("%type", System.Convert.ToString(Localization.Get("UI190130"))).Replace("%levelname", Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(c.m_iParam, "LevelNameID"))).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else
                {
                    str += Localization.Get("UI190013").Replace("%type", System.Convert.ToString(Localization.Get("UI190115"))).Replace("%levelname", Localization.Get(CommonData.Instance.mLevelTable.GetValue<string>(c.m_iParam, "LevelNameID"))).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                break;
            case 16:
                str += Localization.Get("UI190052").Replace("%type", _getFunction9String(c.m_iParam, c.m_iValue, _pro, ref _progress)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 17:
                break;
            case 18:
                break;
            case 19:
                break;
            case 20:
                Hero h = Singleton<MainPlayer>.Instance.GetHeroByID(c.m_iParam);
                str += Localization.Get("UI190027").Replace("%hero", h.Name).Replace("%level", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 21:
                str += Localization.Get("UI190029").Replace("%type", _getFunction21String(c.m_iParam, c.m_iValue, _pro, ref _progress)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 22:
                if (_pro >= c.m_iValue)
                    _progress = true;
                else
                    _progress = false;
                // m_iParam packs a colour index and a star count: param / 5 is the colour index
                // and param % 5 the star. Example: 12 gives colour index 2 and star 2. This case
                // assigns str instead of appending to it.
                str = Localization.Get("UI190012").Replace("%color", _getFunction22String(c.m_iParam / 5, 0, 0, ref _progress)).Replace("%star", System.Convert.ToString(c.m_iParam % 5)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 23:
                // The target shown through %max is always 1 for this type.
                str = Localization.Get("UI190015").Replace("%heroname", Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(c.m_iParam, "HeroTitleID")) + Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(c.m_iParam, "HeroNameID"))).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(1));
                break;
            case 24:
                // _getFunction24String receives m_iValue as its type argument.
                str = Localization.Get("UI190030").Replace("%type", _getFunction24String(c.m_iValue, c.m_iValue, _pro, ref _progress));
                break;
            case 25:
                Item item25 = new Item(c.m_iParam, 1);
                str += Localization.Get("UI190031").Replace("%item", item25.Name).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 26:
                str += Localization.Get("UI190085").Replace("%rank", System.Convert.ToString(c.m_iParam)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 27:
                if (c.m_iParam != 0)
                {
                    Hero hero27 = Singleton<MainPlayer>.Instance.GetHeroByID(c.m_iParam);
                    str += Localization.Get("UI190086").Replace("%hero", hero27.Name).Replace("%power", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else
                {
                    str += Localization.Get("UI190022").Replace("%power", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                break;
            case 28:
                str += Localization.Get("UI190024").Replace("%rank", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 29:
                str += Localization.Get("UI190026").Replace("%level", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 30:
                Item item30 = new Item(c.m_iParam, 1);
                str += Localization.Get("UI190087").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%item", item30.Name).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 31:
                str += Localization.Get("UI190088").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 32:
                str += Localization.Get("UI190028").Replace("%money", _getFunction32String(c.m_iParam, c.m_iValue, _pro, ref _progress)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 33:
                if (c.m_iParam == 13 || c.m_iParam == 18 || c.m_iParam == 19 || c.m_iParam == 20 || c.m_iParam == 21 || c.m_iParam == 22 || c.m_iParam == 23 || c.m_iParam == 24 || c.m_iParam == 25)
                    str += Localization.Get("UI190128").Replace("%type", _getFunction7String(c.m_iParam, c.m_iValue, _pro, ref _progress)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                else
                    str += Localization.Get("UI190089").Replace("%type", _getFunction7String(c.m_iParam, c.m_iValue, _pro, ref _progress)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 34:
                Item item34 = new Item(c.m_iParam, 1);
                str += Localization.Get("UI190090").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%item", item34.Name).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 35:
                str += Localization.Get("UI190091").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 37:
                if (c.m_iParam == 0)
                {
                    str += Localization.Get("UI190112").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else
                {
                    str += Localization.Get("UI190113").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }                
                break;
            case 38:
                str += Localization.Get("UI190136").Replace("%type", _getFunction38String(c.m_iParam)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 39:
                str += Localization.Get("UI190141").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 40:
                str += Localization.Get("UI190142").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                break;
            case 41:
                if (c.m_iParam == 9)
                {
                    str += Localization.Get("UI190144").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else
                {
                    str += Localization.Get("UI190143").Replace("%type", _getFunction41String(c.m_iParam)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                break;
            case 42:
                if (c.m_iParam == 9)
                {
                    str += Localization.Get("UI190146").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else
                {
                    str += Localization.Get("UI190145").Replace("%type", _getFunction41String(c.m_iParam)).Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                break;
            case 43:
                if (c.m_iParam <= 8)
                {
                    // Parameters up to 8 name a relic source and take the colour from m_iValue.
                    // Higher parameters use m_iParam - 8 as the colour index, so 10 gives colour
                    // 2.
                    str += Localization.Get("UI190147").Replace("%type", _getFunction41String(c.m_iParam)).Replace("%color", _getFunction43String(c.m_iValue));                    
                }
                else
                {
                    str += Localization.Get("UI190148").Replace("%color", _getFunction43String(c.m_iParam - 8)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));                    
                }
                break;
            case 44:
                if (c.m_iParam == 0)
                {
                    str += Localization.Get("UI190149").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 1)
                {
                    str += Localization.Get("UI190150").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 2)
                {
                    str += Localization.Get("UI190151").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 3)
                {
                    str += Localization.Get("UI190152").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                break;
            case 45:
                if (c.m_iParam == 0)
                {
                    str += Localization.Get("UI190153").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 1)
                {
                    str += Localization.Get("UI190154").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 2)
                {
                    str += Localization.Get("UI190155").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 3)
                {
                    str += Localization.Get("UI190156").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                break;
            case 46:
                if (c.m_iParam == 0)
                {
                    str += Localization.Get("UI190157").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 1)
                {
                    str += Localization.Get("UI190158").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 2)
                {
                    str += Localization.Get("UI190159").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 3)
                {
                    str += Localization.Get("UI190160").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 4)
                {
                    str += Localization.Get("UI190161").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                else if (c.m_iParam == 5)
                {
                    str += Localization.Get("UI190162").Replace("%number", System.Convert.ToString(c.m_iValue)).Replace("%min", System.Convert.ToString(_pro)).Replace("%max", System.Convert.ToString(c.m_iValue));
                }
                break;
        }

        // Type 28 is met when _pro is not 0 and at most the target: target 10 with _pro 3 is met,
        // but _pro 0 is not. Every other type needs _pro >= m_iValue. This replaces any _progress
        // value set inside the switch.
        if (c.m_iType == 28)
        {
            if (_pro <= c.m_iValue && _pro != 0)
                _progress = true;
            else
                _progress = false;
        }
        else
        {
            if (_pro >= c.m_iValue)
                _progress = true;
            else
                _progress = false;
        }

        return str;
    }

    #region >>> Language <<<

    /// <summary>
    /// 取得對應系統語言碼
    /// </summary>
    /// <param name="systemLanguage"></param>
    /// <param name="systemLocale"></param>
    /// <returns></returns>
    public string GetLanguageMapping(string systemLanguage, string systemLocale)
    {
        // When the exact language and locale pair has no row, it falls back to the row keyed by en
        // and an empty locale. The result is that row's Language column.
        string language = "en";
        string locale = string.Empty;

        if (this.mLanguageSetting.HasKey(systemLanguage, systemLocale))
        {
            language = systemLanguage;
            locale = systemLocale;
        }

        return this.mLanguageSetting.GetValue<string>(language, locale, "Language");
    }

    /// <summary>
    /// 取得封面資訊
    /// </summary>
    /// <param name="language">語言</param>
    /// <param name="content">文字內容</param>
    /// <param name="spriteName">Sprite Resource Path</param>
    /// <returns></returns>
    public bool GetLanguageProfile(string language, out string content, out string spriteName)
    {
        // Both out values stay empty unless the language has a row.
        bool result = false;
        content = spriteName = string.Empty;
        if (this.mLanguageProfile.HasKey(language))
        {
            content = this.mLanguageProfile.GetValue<string>(language, "Label");
            spriteName = this.mLanguageProfile.GetValue<string>(language, "Sprite");
            result = true;
        }

        return result;
    }
    
    #endregion

    #region >>>> Shop <<<<
    /// <summary>
    /// Types 1 to 26 map to fixed text keys; 0 and anything else give an empty string.
    /// </summary>
    private string _getFunction7String(int type, int value, int _pro, ref bool _progress)
    {
        switch (type)
        {
            case 0:
                break;
            case 1:
                return Localization.Get("UI190035");
            case 2:
                return Localization.Get("UI190036");
            case 3:
                return Localization.Get("UI190037");
            case 4:
                return Localization.Get("UI190038");
            case 5:
                return Localization.Get("UI190039");
            case 6:
                return Localization.Get("UI190040");
            case 7:
                return Localization.Get("UI190041");
            case 8:
                return Localization.Get("UI190042");
            case 9:
                return Localization.Get("UI190043");
            case 10:
                return Localization.Get("UI190044");
            case 11:
                return Localization.Get("UI190045");
            case 12:
                return Localization.Get("UI190046");
            case 13:
                return Localization.Get("UI190047");
            case 14:
                return Localization.Get("UI190048");
            case 15:
                return Localization.Get("UI190049");
            case 16:
                return Localization.Get("UI190050");
            case 17:
                return Localization.Get("UI190051");
            case 18:
                return Localization.Get("UI190118");
            case 19:
                return Localization.Get("UI190119");
            case 20:
                return Localization.Get("UI190120");
            case 21:
                return Localization.Get("UI190121");
            case 22:
                return Localization.Get("UI190122");
            case 23:
                return Localization.Get("UI190123");
            case 24:
                return Localization.Get("UI190124");
            case 25:
                return Localization.Get("UI190125");
            case 26:
                return Localization.Get("UI190126");
        }
        return string.Empty;
    }
    private string _getFunction9String(int type, int value, int _pro, ref bool _progress)
    {
        switch (type)
        {
            case 10:
                return Localization.Get("UI190053");
            case 11:
                return Localization.Get("UI190054");
            case 1011:
                return Localization.Get("UI190055");
            case 20:
                return Localization.Get("UI190056");
            case 30:
                return Localization.Get("UI190057");
            case 40:
                return Localization.Get("UI190058");
            case 50:
                return Localization.Get("UI190059");
        }
        return string.Empty;
    }
    private string _getFunction10String(int type, int value, int _pro, ref bool _progress)
    {
        switch (type)
        {
            case 1:
                return Localization.Get("UI190053");
            case 2:
                return Localization.Get("UI190054");
        }
        return string.Empty;
    }
    private string _getFunction13String(int type, int value, int _pro, ref bool _progress)
    {
        switch (type)
        {
            case 0:
                return Localization.Get("UI190063");
            case 1:
                return Localization.Get("UI190064");
            case 2:
                return Localization.Get("UI190065");
            case 3:
                return Localization.Get("UI190066");
            case 4:
                return Localization.Get("UI190067");
        }
        return string.Empty;
    }
    /// <summary>
    /// Covers colour indices 0 to 4. _getFunction43String maps 1 to 5 onto the same keys.
    /// </summary>
    private string _getFunction22String(int type, int value, int _pro, ref bool _progress)
    {
        switch (type)
        {
            case 0:
                return Localization.Get("UI190068");
            case 1:
                return Localization.Get("UI190069");
            case 2:
                return Localization.Get("UI190071");
            case 3:
                return Localization.Get("UI190074");
            case 4:
                return Localization.Get("UI190078");
        }
        return string.Empty;
    }
    private string _getFunction21String(int type, int value, int _pro, ref bool _progress)
    {
        switch (type)
        {
            case 0:
                return Localization.Get("UI190079");
            case 1:
                return Localization.Get("UI190080");
        }
        return string.Empty;
    }
    private string _getFunction24String(int type, int value, int _pro, ref bool _progress)
    {
        switch (type)
        {
            case 1:
                return Localization.Get("UI190081");
            case 2:
                return Localization.Get("UI190082");
            case 3:
                return Localization.Get("UI190083");
            case 4:
                return Localization.Get("UI190084");
        }
        return string.Empty;
    }
    /// <summary>
    /// Reads the ProductID of the store row numbered value and maps known product IDs to a fixed
    /// number. Any other ID gives 0.
    /// </summary>
    private string _getFunction32String(int type, int value, int _pro, ref bool _progress)
    {
        string gid = CommonData.Instance.mStoreTable.GetValue<string>(value, "ProductID");
        int prize =0;
        switch (gid)
        {
            case "id10001":
                prize = 30;
                break;
            case "id10002":
                prize = 1;
                break;
            case "id10003":
                prize = 50;
                break;
            case "id10004":
                prize = 80;
                break;
            case "id10005":
                prize = 100;
                break;
            case "id10006":
                prize = 200;
                break;
            case "id10007":
                prize = 300;
                break;
        }       
        return System.Convert.ToString(prize);
    }
    private string _getFunction38String(int type)
    {
        switch (type)
        {
            case 0:
                return Localization.Get("UI190137");
            case 2001:
                return Localization.Get("UI190138");
            case 2002:
                return Localization.Get("UI190139");
            case 2003:
                return Localization.Get("UI190140");
        }
        return string.Empty;
    }
    /// <summary>
    /// RelicApproach is a JSON list of item IDs indexed from 1 by type, so type 2 reads the second
    /// entry and returns that item's localized name. Type 0, or a type past the end of the list,
    /// throws.
    /// </summary>
    private string _getFunction41String(int type)
    {
        List<object> list = MiniJSON.Json.Deserialize(CommonData.Instance.GetSetting("RelicApproach")) as List<object>;
        return Localization.Get(CommonData.Instance.mItemTable.GetValue<string>(System.Convert.ToInt32(list[type - 1]), "Item_Name"));
    }
    /// <summary>
    /// 1-based counterpart of _getFunction22String, with an extra case 6.
    /// </summary>
    private string _getFunction43String(int type)
    {
        switch (type)
        {
            case 1:
                return Localization.Get("UI190068");
            case 2:
                return Localization.Get("UI190069");
            case 3:
                return Localization.Get("UI190071");
            case 4:
                return Localization.Get("UI190074");
            case 5:
                return Localization.Get("UI190078");
            case 6:
                return Localization.Get("UI190148");
        }
        return string.Empty;
    }
    #endregion

    public string HeroIDtoIcon(int heroID)
    {
        return CommonData.Instance.mHeroTable.GetValue<string>(heroID, "HeroDataCardIconName");
    }

    /// <summary>
    /// Uses type 4 activities with param2 11. In the live list, a match on this stage sets the
    /// maximum. The DB list is read afterwards, and there both stage 0 rows and rows for this stage
    /// set it, so the last matching row wins. The player's VIP CaveTimes is then added. Example: DB
    /// value 3 with VIP 2 gives 5.
    /// </summary>
    public int getCaveMaxCount(int StageID)
    {
        int iMax = 0;
        for (int i = 0, imax = Singleton<Main>.Instance.ActivityManager.m_listActivity.Count; i < imax; ++i)
        {
            Activity tmpActivity = Singleton<Main>.Instance.ActivityManager.m_listActivity[i];
            if (tmpActivity.m_iType == 4 && tmpActivity.m_iParam2 == 11 && tmpActivity.m_iParam == StageID)
            {
                iMax = tmpActivity.m_iValue;
            }
        }       
        for (int i = 0, imax = Singleton<Main>.Instance.ActivityManager.m_listDBActivity.Count; i < imax; ++i)
        {
            Activity tmpActivity = Singleton<Main>.Instance.ActivityManager.m_listDBActivity[i];
            bool set = false;
            if (tmpActivity.m_iType == 4 && tmpActivity.m_iParam2 == 11)
            {
                if (tmpActivity.m_iParam == 0 && set == false)
                {
                    iMax = tmpActivity.m_iValue;
                }
                if (tmpActivity.m_iParam == StageID)
                {
                    set = true;
                    iMax = tmpActivity.m_iValue;
                }
            }
        }
        
        int vipTime = Singleton<MainPlayer>.Instance.GetVIPService<int>("CaveTimes");
        iMax += vipTime;

        return iMax;
    }
    /// <summary>
    /// Get Activity MaxCount
    /// </summary>
    /// <param name="StageID"></param>
    /// <returns></returns>
    public int getFestivalMaxCount(int StageID)
    {
        // Uses type 16 activities with param 0 and param2 equal to the stage. The last match
        // across the live list, then the DB list, wins; the result is 0 when nothing matches.
        int iMax = 0;
        for (int i = 0, imax = Singleton<Main>.Instance.ActivityManager.m_listActivity.Count; i < imax; ++i)
        {
            Activity tmpActivity = Singleton<Main>.Instance.ActivityManager.m_listActivity[i];
            if (tmpActivity.m_iType == 16 && tmpActivity.m_iParam == 0 && tmpActivity.m_iParam2 == StageID)
            {
                iMax = tmpActivity.m_iValue;
            }
        }       
        for (int i = 0, imax = Singleton<Main>.Instance.ActivityManager.m_listDBActivity.Count; i < imax; ++i)
        {
            Activity tmpActivity = Singleton<Main>.Instance.ActivityManager.m_listDBActivity[i];
            if (tmpActivity.m_iType == 16 && tmpActivity.m_iParam == 0 && tmpActivity.m_iParam2 == StageID)
            {
                iMax = tmpActivity.m_iValue;
            }
        }
        return iMax;
    }

    /// <summary>
    /// Adds DailyClear over the sub-levels stageID*100+1 to stageID*100+count, with count 0 meaning
    /// 10. Example: stage 12 reads 1201 to 1210.
    /// </summary>
    public int getCaveUseCount(int stageID, int count = 0)
    {
        int iCount = 0;
        if (count == 0)
        {
            count = 10;
        }
        for (int i = 0; i < count; i++)
        {
            int id = stageID * 100 + i + 1;
            iCount += Singleton<MainPlayer>.Instance.GetStageRecordData(id, "DailyClear");
        }
        
        return iCount;
    }

    /// <summary>
    /// Adds each fetter level group's daily clears over its ten sub-levels.
    /// </summary>
    public int getFetterUseCount(int count = 0)
    {
        int iCount = 0;
        foreach (int id in mFetterLevelTable.GetIDList())
        {
            int stageID = mFetterLevelTable.GetValue<int>(id, "LevelGroupID");
            iCount += getCaveUseCount(stageID, 0);
        }
        return iCount;
    }

    /// <summary>
    /// Same walk as getCaveUseCount, adding DailyRaids instead.
    /// </summary>
    public int getCaveRaidsCount(int stageID, int count = 0)
    {
        int iCount = 0;
        if (count == 0)
        {
            count = 10;
        }
        for (int i = 0; i < count; i++)
        {
            int id = stageID * 100 + i + 1;
            iCount += Singleton<MainPlayer>.Instance.GetStageRecordData(id, "DailyRaids");
        }

        return iCount;
    }

    /// <summary>
    /// Takes the largest DailyReset among the ten sub-levels, not their sum.
    /// </summary>
    public int getCaveDailyResetCount(int stageID)
    {
        int iCount = 0;
        for (int i = 0; i < 10; i++)
        {
            int id = stageID * 100 + i + 1;
            int Count = Singleton<MainPlayer>.Instance.GetStageRecordData(id, "DailyReset");
            iCount = Count > iCount ? Count : iCount;
        }

        return iCount;
    }

    /// <summary>
    /// Resets the daily record of all ten sub-levels, stageID*100+1 to stageID*100+10.
    /// </summary>
    public void resetCaveUseCount(int stageID)
    {
        for (int i = 0; i < 10; i++)
        {
            int id = stageID * 100 + i + 1;
            Singleton<MainPlayer>.Instance.ResetDailyStageRecord(id);
        }
        return;
    }

    public void GetSplitDict(string content, ref SortedDictionary<int, SplitInfo> SplitInfoDict)
    {

        // Records the positions of plain item names (Item_Type 0) and of newlines in the content.
        // Each search resumes after the previous match, and every key is a position counted from
        // the start of the content. Example:
        // "ab\nc\nd" gives newline keys 2 and 4. Two matches landing on the same key make Add
        // throw.
        foreach (int id in mItemTable.GetIDList())
        {
            if (mItemTable.GetValue<int>(id, "Item_Type", 0) == 0)
            {
                ItemName tmpName = new ItemName(id.ToString());
                _GetIconDict(content, id, tmpName.Name, ref SplitInfoDict);
            }
        }
        _GetChangeLineDict(content, "\n", ref SplitInfoDict);
    }
    
    /// <summary>
    /// Each match stores the name's length and the item's icon. The next search starts after the
    /// match, so overlapping repeats of a name are not found. An empty name returns at once,
    /// because IndexOf would match it at every position.
    /// </summary>
    private void _GetIconDict(string content, int itemID, string key, ref SortedDictionary<int, SplitInfo> SplitInfoDict)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        int index = content.IndexOf(key);
        while (index != -1)
        {
            SplitInfoDict.Add(index, new SplitInfo(key.Length, mItemTable.GetValue<string>(itemID, "Item_Icon")));
            index = content.IndexOf(key, index + key.Length);
        }
    }
    
    /// <summary>
    /// Marks each line break with the line flag and the key's length.
    /// </summary>
    private void _GetChangeLineDict(string content, string key, ref SortedDictionary<int, SplitInfo> SplitInfoDict)
    {
        if (string.IsNullOrEmpty(key))
        {
            return;
        }
        int index = content.IndexOf(key);
        while (-1 != index)
        {
            SplitInfoDict.Add(index, new SplitInfo(true, key.Length));
            index = content.IndexOf(key, index + key.Length);
        }
    }

    /// <summary>
    /// One dictionary per subtitle row, with StartTime, EndTime and ContentID kept as text. An
    /// unknown video gives an empty list.
    /// </summary>
    public List<Dictionary<string, string>> GetVideoSubtitle(string videoName)
    {
        List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
        if (Instance.mSubtitle.HasKey(videoName))
        {
            for (int i = 0; i < Instance.mSubtitle.GetIDCount(videoName); i++)
            {
                string startTime = Instance.mSubtitle.GetValue<string>(videoName, i, "StartTime");
                string endTime = Instance.mSubtitle.GetValue<string>(videoName, i, "EndTime");
                string contentID = Instance.mSubtitle.GetValue<string>(videoName, i, "ContentID");
                Dictionary<string, string> tmp = new Dictionary<string, string>() { { "StartTime", startTime }, { "EndTime", endTime }, { "ContentID", contentID } };
                result.Add(tmp);
            }
        }
        return result;
    }

    /// <summary>
    /// Cache key to expiry time for downloaded textures. loadLocalTextureData rebuilds it from
    /// PlayerPrefs and LoadWebTexture adds to it.
    /// </summary>
    public Dictionary<string,DateTime> localTexture = new Dictionary<string, DateTime>();
    /// <summary>
    /// The cache key is the URL with every '/', '.' and ':' removed, and the file is that key plus
    /// .png. A cached key is loaded from file at once. Otherwise the texture is downloaded, saved,
    /// recorded with endTime and the whole map written to PlayerPrefs under LocalTexture before
    /// OnFinish runs.
    /// </summary>
    public void LoadWebTexture(string url, DateTime endTime, Action<Texture> OnFinish)
    {        
        Texture t = null;
        string tmpurl = url.Replace("/", string.Empty);
        tmpurl = tmpurl.Replace(".", string.Empty);
        tmpurl = tmpurl.Replace(":", string.Empty);
        if(localTexture.ContainsKey(tmpurl))
        {
            t = TextureSave.LoadTextureFromFile(tmpurl+".png");
            if(OnFinish != null)
            {
                OnFinish(t);
            }
            return;
        }
        CUIWebService.RequestTexture(url, true, pic =>
            {
                t = pic;
                localTexture.Add(tmpurl, endTime);
                TextureSave.SaveTextureToFile(pic as Texture2D, tmpurl + ".png");                
                // Saving the map here lets loadLocalTextureData find the saved file on a later
                // run.
                PlayerPrefs.SetString("LocalTexture", Json.Serialize(localTexture));
                PlayerPrefs.Save();  
                if (OnFinish != null)
                {
                    OnFinish(t);
                }
            });
    }

    /// <summary>
    /// DestroyImmediate frees the texture at once rather than at the end of the frame.
    /// </summary>
    public void RemoveWebTexture(Texture t)
    {
        if (t != null)
        {
            UnityEngine.Object.DestroyImmediate(t);
        }
    }

    /// <summary>
    /// Rebuilds localTexture from PlayerPrefs. For every entry whose expiry is earlier than the
    /// server time, it deletes the file and drops the entry, then writes the trimmed map back. fn
    /// runs even when nothing was stored.
    /// </summary>
    public void loadLocalTextureData(Action fn)
    {
        localTexture.Clear();
        if (PlayerPrefs.HasKey("LocalTexture"))
        {
            Dictionary<string, object> ld = Json.Deserialize(PlayerPrefs.GetString("LocalTexture")) as Dictionary<string, object>;
            foreach (var v in ld)
            {
                string key = v.Key;
                string time = v.Value.ToString();
                // Convert.ToDateTime parses the stored text using the current culture.
                DateTime end = System.Convert.ToDateTime(time);
                if (Singleton<Main>.Instance.ServerTime > end)
                {
                    TextureSave.RemoveClinetFile(key+".png");
                    continue;
                }
                localTexture.Add(key, end);
            }
            PlayerPrefs.SetString("LocalTexture", Json.Serialize(localTexture));
            PlayerPrefs.Save();
        }
        if (fn != null)
        {
            fn();
        }
    }

    /// <summary>
    /// 取得解析多國語言的字串
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public string GetLanguageString(string data)
    {
        // Treats data as a JSON object of language code to text. It picks the current language,
        // then zh-TW, and otherwise returns data unchanged, which also covers plain text that is
        // not JSON.
        Dictionary<string, object> tmp = Json.Deserialize(data) as Dictionary<string, object>;
        if (tmp != null)
        {            
            if (tmp.ContainsKey(Localization.language))
            {
                return System.Convert.ToString(tmp[Localization.language]);
            }
            else if(tmp.ContainsKey("zh-TW"))
            {
                return System.Convert.ToString(tmp["zh-TW"]);
            }
        }
        return data;
    }

    /// <summary>
    /// 系統推薦上一關、下一關。第三個參數決定是否記錄已通過關卡，若是則回傳還沒通過的上一、下一關
    /// </summary>
    /// <param name="stageID"></param>
    /// <param name="record"></param>
    /// <returns></returns>
    public int GetNextStageID(int stageID, bool record = false)
    {
        // Only Normal and Elite levels can have a next stage; any other type gives 0. next is the
        // level in the same group with order+1, and next2 is the order-1 level of group+1. Without
        // record, next wins, then next2. With record, the walk goes upward from order+1 (or from
        // order 1 in group+1) and returns the first level with no Clear record; it stops at the
        // first later level whose LevelTime is not -1, which is returned if nothing uncleared came
        // before it.
        Game.BattleType btype = BattleInfo.getLevelBattleType(stageID);
        if (btype == Game.BattleType.Normal || btype == Game.BattleType.Elite)
        {
            int next = 0;

            string stageGroup = BattleInfo.getStageID(stageID).ToString();

            int nextPassID = 0;
            int nextOrder = 0;
            Dictionary<int, int> dict = new Dictionary<int, int>();

            int next2 = 0;
            // The following group is the current group's number plus one: group 12 leads to 13.
            string stageGroup2 = (int.Parse(stageGroup) + 1).ToString();

            int nextPassID2 = 0;
            int nextOrder2 = 0;
            Dictionary<int, int> dict2 = new Dictionary<int, int>();

            int order = mLevelTable.GetValue<int>(stageID, "LevelOrder");

            foreach (int id in mLevelTable.GetIDList())
            {
                string group = BattleInfo.getStageID(id).ToString();
                if (group == stageGroup)
                {
                    int tmporder = mLevelTable.GetValue<int>(id, "LevelOrder");
                    if (tmporder == order + 1)
                    {
                        next = id;
                    }
                    if (record && tmporder > order)
                    {
                        if (mLevelTable.GetValue<int>(id, "LevelTime") != -1)
                        {
                            if (nextOrder == 0 || tmporder < nextOrder)
                            {
                                nextOrder = tmporder;
                                nextPassID = id;
                            }
                        }
                        // Add throws if two later levels in this group share an order.
                        dict.Add(tmporder, id);
                    }
                }
                if (group == stageGroup2)
                {
                    int tmporder = mLevelTable.GetValue<int>(id, "LevelOrder");
                    if (tmporder == 1)
                    {
                        next2 = id;
                    }
                    if (record)
                    {
                        if (mLevelTable.GetValue<int>(id, "LevelTime") != -1)
                        {
                            if (nextOrder2 == 0 || tmporder < nextOrder2)
                            {
                                nextOrder2 = tmporder;
                                nextPassID2 = id;
                            }
                        }
                        if (!dict2.ContainsKey(tmporder))
                        {
                            dict2.Add(tmporder, id);
                        }
                    }
                }
            }

            if (!record)
            {
                if (next != 0)
                {
                    return next;
                }
                else if (next2 != 0)
                {
                    return next2;
                }
            }
            else
            {
                if (next != 0)
                {
                    if (next == nextPassID)
                    {
                        return next;
                    }
                    else
                    {
                        // Walks consecutive orders only, so a gap in the orders ends the walk.
                        for (int i = 1; dict.ContainsKey(order + i); i++)
                        {
                            int tmpID = dict[order + i];
                            if (nextPassID != 0 && tmpID == nextPassID)
                            {
                                break;
                            }
                            else
                            {
                                if (Singleton<MainPlayer>.Instance.GetStageRecordData(tmpID, "Clear") == 0)
                                {
                                    return tmpID;
                                }
                            }
                        }
                        if (nextPassID != 0)
                        {
                            return nextPassID;
                        }
                    }
                }
                
                if (next2 != 0)
                {
                    if (next2 == nextPassID2)
                    {
                        return next2;
                    }
                    else
                    {
                        for (int i = 1; dict2.ContainsKey(i); i++)
                        {
                            int tmpID = dict2[i];
                            if (nextPassID2 != 0 && tmpID == nextPassID2)
                            {
                                break;
                            }
                            else
                            {
                                if (Singleton<MainPlayer>.Instance.GetStageRecordData(tmpID, "Clear") == 0)
                                {
                                    return tmpID;
                                }
                            }
                        }
                        if (nextPassID2 != 0)
                        {
                            return nextPassID2;
                        }
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Builds a MonsterInfo from the monster, difficulty, race, art and skill-group tables;
    /// skillGroupID 0 is passed through unchanged.
    /// </summary>
    public Game.MonsterInfo GetMonsterInfo(int monsterID, int skillGroupID = 0)
    {
        return new Game.MonsterInfo(
                monsterID,
                this.mMonsterTable,
                this.mMonsterDifficultyTable,
                this.mMonsterRaceTable,
                this.mMonsterArtTable,
                skillGroupID,
                this.mSkillGroupTable);
    }

    /// <summary>
    /// Takes row 0 of the level's DungeonGroup as the dungeon. It collects the Group of rounds
    /// dungeon*100+1, +2 and so on until a round is missing, then looks for the enemy whose icon
    /// slot equals slot. Expedition levels compare MonsterIcon_expedition instead of MonsterIcon.
    /// MonName is ContentID with an M prefix. An empty result means no enemy uses that slot.
    /// </summary>
    public Dictionary<string, string> getEnemyID(int levelID, int slot)
    {
        Dictionary<string, string> tmpDict = new Dictionary<string, string>();
        int dungeon = mDungeonGroup.GetValue<int>(levelID, 0, "Dungeon");

        List<int> groupList = new List<int>();
        // Example: dungeon 12 reads rounds 1201 and 1202 and stops at the first missing ID.
        for (int i = 1; mRoundTable.HasKey(dungeon * 100 + i); i++)
        {
            groupList.Add(mRoundTable.GetValue<int>(dungeon * 100 + i, "Group"));            
        }

        for (int k = 0, kmax = groupList.Count; k < kmax; ++k)
        {
            int group = groupList[k];
            for (int i = 0, imax = mEnemyTable.GetIDCount(group); i < imax; ++i)
            {
                int Icon = 0;
                if (BattleInfo.getLevelBattleType(levelID) == Game.BattleType.Expedition)
                {
                    Icon = mEnemyTable.GetValue<int>(group, i, "MonsterIcon_expedition");
                }
                else
                {
                    Icon = mEnemyTable.GetValue<int>(group, i, "MonsterIcon");
                }
                if (Icon == slot)
                {
                    tmpDict.Add("MonID", mEnemyTable.GetValue<string>(group, i, "MonsterID"));
                    tmpDict.Add("MonName", "M" + mEnemyTable.GetValue<string>(group, i, "ContentID"));
                    tmpDict.Add("MonTip", mEnemyTable.GetValue<string>(group, i, "ContentTipID"));
                    // break leaves only the current group; the later groups are still searched.
                    break;
                }
            }
        }

        return tmpDict;
    }
    /// <summary>
    /// Adds up the weighted power of the 13 attributes it knows, each under its table column
    /// (AD_Penetrate reads ArP and AP_Penetrate reads MP). Absent attributes add nothing, and other
    /// attributes such as Str are not counted.
    /// </summary>
    public float GetPowerByKey(string key, Dictionary<ItemAttribute, int> dict, ItemAttribute mainattr)
    {
        float tmpValue = 0;
        if (dict.ContainsKey(ItemAttribute.HP))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.HP, dict[ItemAttribute.HP], mainattr, key, "HP");
        }
        if (dict.ContainsKey(ItemAttribute.AD))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.AD, dict[ItemAttribute.AD], mainattr, key, "AD");
        }
        if (dict.ContainsKey(ItemAttribute.AP))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.AP, dict[ItemAttribute.AP], mainattr, key, "AP");
        }
        if (dict.ContainsKey(ItemAttribute.AR))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.AR, dict[ItemAttribute.AR], mainattr, key, "AR");
        }
        if (dict.ContainsKey(ItemAttribute.MR))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.MR, dict[ItemAttribute.MR], mainattr, key, "MR");
        }
        if (dict.ContainsKey(ItemAttribute.AD_Penetrate))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.AD_Penetrate, dict[ItemAttribute.AD_Penetrate], mainattr, key, "ArP");
        }
        if (dict.ContainsKey(ItemAttribute.AP_Penetrate))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.AP_Penetrate, dict[ItemAttribute.AP_Penetrate], mainattr, key, "MP");
        }
        if (dict.ContainsKey(ItemAttribute.Crit))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.Crit, dict[ItemAttribute.Crit], mainattr, key, "Cri");
        }
        if (dict.ContainsKey(ItemAttribute.AD_Crit_Damage))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.AD_Crit_Damage, dict[ItemAttribute.AD_Crit_Damage], mainattr, key, "ADCri");
        }
        if (dict.ContainsKey(ItemAttribute.AP_Crit_Damage))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.AP_Crit_Damage, dict[ItemAttribute.AP_Crit_Damage], mainattr, key, "APCri");
        }
        if (dict.ContainsKey(ItemAttribute.HP_Restore))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.HP_Restore, dict[ItemAttribute.HP_Restore], mainattr, key, "HPR");
        }
        if (dict.ContainsKey(ItemAttribute.MP_Restore))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.MP_Restore, dict[ItemAttribute.MP_Restore], mainattr, key, "MPR");
        }
        if (dict.ContainsKey(ItemAttribute.CR))
        {
            tmpValue += CommonData.Instance.GetPowerValue(ItemAttribute.CR, dict[ItemAttribute.CR], mainattr, key, "CR");
        }
        return tmpValue;
    }

    /// <summary>
    /// Adds any missing Str, Dex, Int and Vit to the caller's dictionary as 0, then converts the
    /// derived attributes in place through CalculateAttr. The result is the sum of the ATK, DEF and
    /// HEAL power totals, each cut to an int first. The caller's dictionary is changed.
    /// </summary>
    public int GetChangePower(Dictionary<ItemAttribute, int> dict, ItemAttribute mainattr, HeroData.EMainAttr emainattr)
    {
        if(!dict.ContainsKey(ItemAttribute.Str))
        {
            dict.Add(ItemAttribute.Str, 0);
        }
        if (!dict.ContainsKey(ItemAttribute.Dex))
        {
            dict.Add(ItemAttribute.Dex, 0);
        }
        if (!dict.ContainsKey(ItemAttribute.Int))
        {
            dict.Add(ItemAttribute.Int, 0);
        }
        if (!dict.ContainsKey(ItemAttribute.Vit))
        {
            dict.Add(ItemAttribute.Vit, 0);
        }
        // The loop walks this copy, so every conversion reads the values from before conversion
        // while dict is written.
        Dictionary<ItemAttribute, int> tmpdict = new Dictionary<ItemAttribute, int>();
        foreach(var v in dict)
        {
            tmpdict.Add(v.Key,v.Value);
        }
        foreach (var v in tmpdict)
        {
            switch (v.Key)
            {
                case ItemAttribute.AD:
                    dict[v.Key] = CalculateAttr.CalculateAD(v.Value, emainattr, tmpdict[ItemAttribute.Str], tmpdict[ItemAttribute.Int], tmpdict[ItemAttribute.Dex], tmpdict[ItemAttribute.Vit]);
                    break;
                case ItemAttribute.AP:
                    dict[v.Key] = CalculateAttr.CalculateAP(v.Value, emainattr, tmpdict[ItemAttribute.Str], tmpdict[ItemAttribute.Int], tmpdict[ItemAttribute.Dex], tmpdict[ItemAttribute.Vit]);
                    break;
                case ItemAttribute.HP:
                    dict[v.Key] = CalculateAttr.CalculateHP(v.Value, emainattr, tmpdict[ItemAttribute.Str], tmpdict[ItemAttribute.Int], tmpdict[ItemAttribute.Dex], tmpdict[ItemAttribute.Vit]);
                    break;
                case ItemAttribute.AR:
                    dict[v.Key] = (int)CalculateAttr.CalculateAR(v.Value, tmpdict[ItemAttribute.Str], tmpdict[ItemAttribute.Vit], tmpdict[ItemAttribute.Dex]);
                    break;
                case ItemAttribute.MR:
                    dict[v.Key] = (int)CalculateAttr.CalculateMR(v.Value, tmpdict[ItemAttribute.Int], tmpdict[ItemAttribute.Str], tmpdict[ItemAttribute.Dex]);
                    break;
                case ItemAttribute.CR:
                    //需要智力，5民敏，100魅力。一個%CR減X%護穿
                    dict[v.Key] = CalculateAttr.CalculateCR(v.Value, tmpdict[ItemAttribute.Int], tmpdict[ItemAttribute.Dex], tmpdict[ItemAttribute.Vit]);
                    break;
                case ItemAttribute.AD_Penetrate:
                    //需要智力，350民敏，一個%ARP=X%護穿
                    dict[v.Key] = CalculateAttr.CalculateARP(v.Value, tmpdict[ItemAttribute.Dex], tmpdict[ItemAttribute.Str], tmpdict[ItemAttribute.Vit]);
                    break;
                case ItemAttribute.AP_Penetrate:
                    dict[v.Key] = CalculateAttr.CalculateMRP(v.Value, tmpdict[ItemAttribute.Dex], tmpdict[ItemAttribute.Int], tmpdict[ItemAttribute.Vit]);
                    break;
                case ItemAttribute.Crit:
                    // Crit reads Dex from dict, which still equals the copy's value because base
                    // stats are never converted.
                    dict[v.Key] = CalculateAttr.CalculateCRI(v.Value, dict[ItemAttribute.Dex]);
                    break;
            }
        }
        int atk = (int)GetPowerByKey("ATK", dict, mainattr);
        int def = (int)GetPowerByKey("DEF", dict, mainattr);
        int heal = (int)GetPowerByKey("HEAL", dict, mainattr);
        
        return (atk + def + heal);
    }

    /// <summary>
    /// Maps table attribute names to ItemAttribute. MP means AP_Penetrate, Mana means MP, and any
    /// unknown name gives None.
    /// </summary>
    public ItemAttribute GetAttrType(string attrtype)
    {
        switch (attrtype)
        {
            case "HP":
                return ItemAttribute.HP;
            case "AP":
                return ItemAttribute.AP;
            case "MR":
                return ItemAttribute.MR;
            case "Cri":
                return ItemAttribute.Crit;
            case "AD":
                return ItemAttribute.AD;
            case "MP":
                return ItemAttribute.AP_Penetrate;
            case "CR":
                return ItemAttribute.CR;
            case "ArP":
                return ItemAttribute.AD_Penetrate;
            case "AR":
                return ItemAttribute.AR;
            case "STR":
                return ItemAttribute.Str;
            case "DEX":
                return ItemAttribute.Dex;
            case "INT":
                return ItemAttribute.Int;
            case "VIT":
                return ItemAttribute.Vit;
            case "Mana":
                return ItemAttribute.MP;
            case "ADCriD":
                return ItemAttribute.AD_Crit_Damage;
            case "APCriD":
                return ItemAttribute.AP_Crit_Damage;
            case "HPR":
                return ItemAttribute.HP_Restore;
            case "ManaR":
                return ItemAttribute.MP_Restore;
            case "BH":
                return ItemAttribute.Buff_Heal;
            default:
                return ItemAttribute.None;
        }
    }

    /// <summary>
    /// Short labels for the attribute names GetAttrType knows, plus ADDPower. Any unknown name
    /// gives an empty string.
    /// </summary>
    public string ChangeAttributetoShortText(string type)
    {
        switch (type)
        {
            case "HP":
                return Localization.Get("UI262015");
            case "AP":
                return Localization.Get("UI262016");
            case "MR":
                return Localization.Get("UI262018");
            case "Cri":
                return Localization.Get("UI262019");
            case "AD":
                return Localization.Get("UI262017");
            case "MP":
                return Localization.Get("UI262020");
            case "CR":
                return Localization.Get("UI262021");
            case "ArP":
                return Localization.Get("UI262022");
            case "AR":
                return Localization.Get("UI262023");
            case "STR":
                return Localization.Get("UI262024");
            case "DEX":
                return Localization.Get("UI262025");
            case "INT":
                return Localization.Get("UI262026");
            case "VIT":
                return Localization.Get("UI262027");
            case "Mana":
                return Localization.Get("UI262028");
            case "ADCriD":
                return Localization.Get("UI262029");
            case "APCriD":
                return Localization.Get("UI262030");
            case "HPR":
                return Localization.Get("UI262031");
            case "ManaR":
                return Localization.Get("UI262032");
            case "BH":
                return Localization.Get("UI262033");
            case "ADDPower":
                return Localization.Get("UI262034");
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Enum counterpart of ChangeAttributetoShortText, using the same text keys.
    /// </summary>
    public string ChangeItemAttributetoShortText(ItemAttribute type)
    {
        switch (type)
        {
            case ItemAttribute.HP:
                return Localization.Get("UI262015");
            case ItemAttribute.AP:
                return Localization.Get("UI262016");
            case ItemAttribute.MR:
                return Localization.Get("UI262018");
            case ItemAttribute.Crit:
                return Localization.Get("UI262019");
            case ItemAttribute.AD:
                return Localization.Get("UI262017");
            case ItemAttribute.AP_Penetrate:
                return Localization.Get("UI262020");
            case ItemAttribute.CR:
                return Localization.Get("UI262021");
            case ItemAttribute.AD_Penetrate:
                return Localization.Get("UI262022");
            case ItemAttribute.AR:
                return Localization.Get("UI262023");
            case ItemAttribute.Str:
                return Localization.Get("UI262024");
            case ItemAttribute.Dex:
                return Localization.Get("UI262025");
            case ItemAttribute.Int:
                return Localization.Get("UI262026");
            case ItemAttribute.Vit:
                return Localization.Get("UI262027");
            case ItemAttribute.MP:
                return Localization.Get("UI262028");
            case ItemAttribute.AD_Crit_Damage:
                return Localization.Get("UI262029");
            case ItemAttribute.AP_Crit_Damage:
                return Localization.Get("UI262030");
            case ItemAttribute.HP_Restore:
                return Localization.Get("UI262031");
            case ItemAttribute.MP_Restore:
                return Localization.Get("UI262032");
            case ItemAttribute.Buff_Heal:
                return Localization.Get("UI262033");
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Long attribute names with every ':' removed. Any unlisted attribute gives an empty string.
    /// </summary>
    public string ChangeItemAttributetoText(ItemAttribute type)
    {
        string content = string.Empty;
        switch (type)
        {
            case ItemAttribute.HP:
                content = Localization.Get("UI80058");
                break;
            case ItemAttribute.AP:
                content = Localization.Get("UI80049");
                break;
            case ItemAttribute.MR:
                content = Localization.Get("UI80056");
                break;
            case ItemAttribute.Crit:
                content = Localization.Get("UI80053");
                break;
            case ItemAttribute.AD:
                content = Localization.Get("UI80045");
                break;
            case ItemAttribute.AP_Penetrate:
                content = Localization.Get("UI80050");
                break;
            case ItemAttribute.CR:
                content = Localization.Get("UI80085");
                break;
            case ItemAttribute.AD_Penetrate:
                content = Localization.Get("UI80046");
                break;
            case ItemAttribute.AR:
                content = Localization.Get("UI80055");
                break;
            case ItemAttribute.Str:
                content = Localization.Get("UI80037");
                break;
            case ItemAttribute.Dex:
                content = Localization.Get("UI80038");
                break;
            case ItemAttribute.Int:
                content = Localization.Get("UI80039");
                break;
            case ItemAttribute.Vit:
                content = Localization.Get("UI80040");
                break;
            case ItemAttribute.MP:
                content = Localization.Get("UI80059");
                break;
            case ItemAttribute.AD_Crit_Damage:
                content = Localization.Get("UI80047");
                break;
            case ItemAttribute.AP_Crit_Damage:
                content = Localization.Get("UI80051");
                break;
            case ItemAttribute.HP_Restore:
                content = Localization.Get("UI80060");
                break;
            case ItemAttribute.MP_Restore:
                content = Localization.Get("UI80061");
                break;
            case ItemAttribute.Buff_Heal:
                content = Localization.Get("UI80064");
                break;
        }
        content = content.Replace(":" ,string.Empty);
        return content;
    }
    
    /// <summary>
    /// Text-keyed counterpart of ChangeItemAttributetoText.
    /// </summary>
    public string ChangeAttributetoText(string type)
    {
        string content = string.Empty;
        switch (type)
        {
            case "HP":
                content = Localization.Get("UI80058");
                break;
            case "AP":
                content = Localization.Get("UI80049");
                break;
            case "MR":
                content = Localization.Get("UI80056");
                break;
            case "Cri":
                content = Localization.Get("UI80053");
                break;
            case "AD":
                content = Localization.Get("UI80045");
                break;
            case "MP":
                content = Localization.Get("UI80050");
                break;
            case "CR":
                content = Localization.Get("UI80085");
                break;
            case "ArP":
                content = Localization.Get("UI80046");
                break;
            case "AR":
                content = Localization.Get("UI80055");
                break;
            case "STR":
                content = Localization.Get("UI80037");
                break;
            case "DEX":
                content = Localization.Get("UI80038");
                break;
            case "INT":
                content = Localization.Get("UI80039");
                break;
            case "VIT":
                content = Localization.Get("UI80040");
                break;
            case "Mana":
                content = Localization.Get("UI80059");
                break;
            case "ADCriD":
                content = Localization.Get("UI80047");
                break;
            case "APCriD":
                content = Localization.Get("UI80051");
                break;
            case "HPR":
                content = Localization.Get("UI80060");
                break;
            case "ManaR":
                content = Localization.Get("UI80061");
                break;
            case "BH":
                content = Localization.Get("UI80057");
                break;
        }
        content = content.Replace(":", string.Empty);
        return content;
    }

    public int GetOtherPower()
    {
        return 0;
    }
    /// <summary>
    /// Builds the formation bonus for one type and stores it as the player's
    /// FormationPVPInfor.adddict. The main hero contributes MainAttribute1 and MainAttribute2 at
    /// MainRate1 and MainRate2 percent; both supports contribute the two Sup attributes at the Sup
    /// rates. For the player's own side, GetOtherAddAttrbute(false) runs on each present hero
    /// first. Entries naming the same attribute add together.
    /// </summary>
    public void GetFormationAttribute(Hero mainhero, Hero sup1, Hero sup2, int type,bool enemy)
    {
        Dictionary<ItemAttribute, int> tmpdict = new Dictionary<ItemAttribute, int>();

        ItemAttribute tmpIA = GetAttrType(CommonData.Instance.mFormationAttribute.GetValue<string>(type, "MainAttribute1"));
        int iRate = CommonData.Instance.mFormationAttribute.GetValue<int>(type, "MainRate1");
        ItemAttribute tmpIA2 = GetAttrType(CommonData.Instance.mFormationAttribute.GetValue<string>(type, "MainAttribute2"));
        int iRate2 = CommonData.Instance.mFormationAttribute.GetValue<int>(type, "MainRate2");
        
        if (!enemy)
        {
            mainhero.GetOtherAddAttrbute(false);
            if (sup1 != null)
                sup1.GetOtherAddAttrbute(false);
            if (sup2 != null)
                sup2.GetOtherAddAttrbute(false);
        }   

        // mainhero must not be null; either support may be null.
        CaculateFormationAttrOneHero(tmpIA, mainhero, iRate/100f, ref tmpdict);
        CaculateFormationAttrOneHero(tmpIA2, mainhero, iRate2 / 100f, ref tmpdict);

        ItemAttribute tmpIA3 = GetAttrType(CommonData.Instance.mFormationAttribute.GetValue<string>(type, "SupAttribute1"));
        int iRate3 = CommonData.Instance.mFormationAttribute.GetValue<int>(type, "SupRate1");
        ItemAttribute tmpIA4 = GetAttrType(CommonData.Instance.mFormationAttribute.GetValue<string>(type, "SupAttribute2"));
        int iRate4 = CommonData.Instance.mFormationAttribute.GetValue<int>(type, "SupRate2");        

        CaculateFormationAttrTwoHero(tmpIA3, sup1, sup2, iRate3 / 100f, ref tmpdict);
        CaculateFormationAttrTwoHero(tmpIA4, sup1, sup2, iRate4 / 100f, ref tmpdict);

        Singleton<MainPlayer>.Instance.FormationPVPInfor.adddict = tmpdict;
    }

    /// <summary>
    /// Scales the attribute by 100 and rounds, then applies the rate and rounds again;
    /// Convert.ToInt32 rounds halves to even. Example: 12.5 becomes 1250, and a rate of 0.2 gives
    /// 250.
    /// </summary>
    public void CaculateFormationAttrOneHero(ItemAttribute t, Hero h, float r, ref Dictionary<ItemAttribute, int> dict)
    {
        if (!dict.ContainsKey(t))
        {
            dict.Add(t, 0);
        }
        int addAttr = 0;
        addAttr += System.Convert.ToInt32(h.GetOneTypeHeroAttrbute(t, true) * 100f);
        dict[t] += System.Convert.ToInt32(addAttr * r);
    }

    /// <summary>
    /// Each present hero adds attribute*100*rate, rounded once, and a null hero adds 0. Example:
    /// 3.0 and 4.0 at rate 0.5 give 150 + 200 = 350.
    /// </summary>
    public void CaculateFormationAttrTwoHero(ItemAttribute t, Hero h1, Hero h2, float r, ref Dictionary<ItemAttribute, int> dict)
    {
        if (!dict.ContainsKey(t))
        {
            dict.Add(t, 0);
        }
        int addh1 = 0;
        int addh2 = 0;
        if (h1 != null)
        {            
            addh1 = System.Convert.ToInt32(h1.GetOneTypeHeroAttrbute(t, true) * 100f * r);
        }
        if (h2 != null)
        {
            addh2 = System.Convert.ToInt32(h2.GetOneTypeHeroAttrbute(t, true) * 100f * r);
        }
        dict[t] += (addh1 + addh2);
    }

    /// <summary>
    /// Adds the seconds to the Unix epoch, with DateTimeKind Unspecified and no time-zone shift;
    /// 86400 moves exactly one day past the epoch.
    /// </summary>
    public System.DateTime JustTimestampToDatetime(long timestamp)
    {
        System.DateTime start = new System.DateTime(1970, 1, 1, 0, 0, 0);
        start = start.AddSeconds(timestamp);
        return start;
    }

    /// <summary>
    /// Converts the server time and each row into hours from the start of the week (Sunday 0 h is
    /// 0) and returns the ID of the latest row at or before now. Before the first row, it wraps to
    /// the row with the largest time. Example: rows Monday 0 h (24, ID 1) and Wednesday 0 h (72, ID
    /// 2); Tuesday 10 h is 58 and gives ID 1, Sunday 5 h is 5 and gives ID 2. Two rows with the
    /// same time make Add throw.
    /// </summary>
    public int GetPeakArenaState()
    {
        Dictionary<int, int> dict = new Dictionary<int, int>();
        List<int> keys = new List<int>(mPeakArenaTimeTable.Count());

        System.DateTime time = Singleton<Main>.Instance.ServerTime;
        int iTime = (int)(time.DayOfWeek) * 24 + time.Hour;

        int firstID = 0;
        int endID = 0;
        foreach (int id in this.mPeakArenaTimeTable.GetIDList())
        {
            int stateTime = mPeakArenaTimeTable.GetValue<int>(id, "WeekDay") * 24 + mPeakArenaTimeTable.GetValue<int>(id, "Hour");
            dict.Add(stateTime, id);
            keys.Add(stateTime);
            
            // Tracks the row with the largest time. If every row is at Sunday 0 h, firstID stays
            // 0.
            if (stateTime > endID)
            {
                firstID = id;
                endID = stateTime;
            }
        }
        keys.Sort(delegate(int x, int y)
        {
            return x - y;
        });

        int state = -1;
        int start = 0;
        for (int i = 0, imax = keys.Count(); i < imax; ++i)
        {
            if (iTime >= start && iTime < keys[i])
            {
                if (state != -1)
                    return state;
                else
                    return firstID;
            }
            else
            {
                state = dict[keys[i]];
                start = keys[i];
            }
        }
        return firstID;
    }
}
