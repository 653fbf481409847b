/*
 * Game-wide codes as enums, plus two interfaces, a currency-exchange struct and one string
 * constant. Several enums have explicit values, gaps, negative members or aliases that share a
 * number, so read values from the declarations rather than by position. Several end in a Count,
 * Max or eNum member whose value is one past the last real member.
 */
using UnityEngine;

public enum GameObjectType
{
	/// <summary>
	/// Invalid is -1, and the opened-door and no-collision kinds start at 10, so values 5 to 9 name
	/// no member.
	/// </summary>
	SceneObjects = 0,
	ClosedDoor = 1,
	Character = 2,
	DObject = 3,
	Trap = 4,
	Invalid = -1,

    DObjectNoCollision = 10,
    OpenedDoor = 11,
    CharacterNoCollision = 12,
    NoCollision = 13,
}

public enum CampType
{
    None    = 0,
    PcCamp = 1,
    EnemyCamp   = 2,
}

internal enum GameStage 
{
    Normal, 
    Quick, 
    High, 
    Slow,
    Get,
    Stop,
}

public enum BscDataType
{
	None,
	Hit,
	Sound,
	SFX,
	CameraShake,
	CameraShake2,
    Hold,
    Invincible,
    Muso,
	Take,
    FlyItem,
	/// <summary>
	/// Count is 11 and sits mid-list. Weapon through SkillEffect run from 12 to 24, and Drag's
	/// explicit 14 equals the value counting would give it anyway.
	/// </summary>
	Count,
    Weapon,
    Trail,
	Drag = 14,
    Pause,
    GhostEffect,
    Twinkle,
    Speed,
    Event,
    CameraAnimation,
    MonstersHide,
    CameraCullingMask,
    UICameraCullingMask,
    SkillEffect,
}

public enum ItemType
{
    None = 0,
    Equip,
    Scroll,
    Orb,
    Chip,
    Consumables,
    OnSell,
    HeroCard,
    NewEquip,
    Ore,
    Skin,
    Wing,
    Relic,
	Rune,
	TreasureBox,
	Fetter,
	BP,
	/// <summary>
	/// These aliases share numbers: Unknown, Currency and MONEY all equal None (0), UsingItem
	/// equals Consumables, and ITEM_WINGOFLIFE equals Wing, so a stored value cannot tell them
	/// apart.
	/// </summary>
	Unknown = None,
	Currency = None,
	MONEY = None,
	UsingItem = Consumables,
	ITEM_WINGOFLIFE = Wing,
}

public enum ChessType
{
	None = 0,
	SetHero,
	NoSet,
	Lock,
	Unlock,
	Count,
}

public enum LevelType
{
	Line = -2,
	CP = -1,
	/// <summary>
	/// Level takes 0, the value after CP's -1.
	/// </summary>
	Level,
}

public enum FormationType
{
	None = 0,
	HP,
	ATK,
	DEF,
}

public enum EButton
{
    None = 0,
    CharBtn1,
    CharBtn2,
    CharBtn3,
    AttackBtn,
    DodgeBtn,
    SkillBtn1,
    SkillBtn2,
    SkillBtn3,
    PauseBtn,
    AutoBtn,
    KeyBtn,
    CutsceneBtn,
    /// <summary>
    /// Count is 13, one past CutsceneBtn at 12, and Max holds the same value.
    /// </summary>
    Count,
    Max = Count,
}

public enum EQuality
{
	White,
	Green,
	Blue,
	Purple,
	Gold,
}

public enum ItemSlotType 
{
    None = 0,
    Info,
    Black,
    Add,
}

internal enum ItemDetailType
{
    Item = 0,
    Hero,
    Place,
}

public enum HintType
{
	/// <summary>
	/// Every member has an explicit value, running from 0 to 40 with no gaps.
	/// </summary>
	eNone                 = 0,
	eMenu				  = 1,
	eHero				  = 2,
	eQeust				  = 3,
	eGacha                = 4,
	eMail				  = 5,
	ePvP				  = 6,
	eHeroEquip			  = 7,
	eDailyLoginGift		  = 8,
	eCustom				  = 9,
	eAram				  = 10,
	eGuildTalk			  = 11,
	eBlackshop			  = 12,
	eEnchance			  = 13,
	eSkin				  = 14,
	ePvpAndAram			  = 15,
	eExplore			  = 16,
	eCave			  	  = 17,
	eExpedition = 18,
	eGuildInstance = 19,
	eGuildMercenary = 20,
	eGuideStevenGift = 21,
	eFreeStamina = 22,
	eGuildBegging = 23,
	eEndlessLevel = 24,
	eWorldTalk = 25,
	eTalk = 26,
	eSpecialGift = 27,
	ePrivilege = 28,
	ePrivilegeLobby = 29,
    eSubTopContronl = 30,
    eSubBotContronl = 31,
    eAllShop = 32,
    eLegion = 33,
    eTraceBack = 34,
    eGuild = 35,
    eIAP = 36,
	eArena = 37,
	eMinePerson = 38,
	eActivityShop = 39,
	eFetterStage = 40
}

public enum HelpType
{
    none = 0,
    Lose,
    PowerNotEnough,
}

public enum ItemAttribute
{
    None = 0,
    Str,
    Dex,
    Int,
    Vit,
    AD,
    AD_Penetrate,
    AD_Crit_Damage,
    AD_Life_Steal,
    AP,
    AP_Penetrate,
    AP_Life_Steal,
    AP_Crit_Damage,
    Crit,
    AS,
    AR,
    MR,
    RR,
    HP,
    MP,
    HP_Restore,
    MP_Restore,
    CD_Reduce,
    R_HP_Per_Kill,
    R_MP_Per_Kill,
    Buff_Heal,
    Cost_Reduce,
    CR,
    /// <summary>
    /// Max is 28, one past CR at 27, and MAX holds the same value.
    /// </summary>
    Max,
    MAX = Max,
}

public enum CurrencyType
{
	None = 0,
    Coin = 1,
    Gem = 2,
	/// <summary>
	/// The numbers 3 and 7 are skipped, so casting either of those integers yields no named member.
	/// </summary>
	PVPCoin = 4,
	ExpeditionCoin = 5,
	GuildCoin = 6,
	AramCoin = 8,
	BlackCoin = 9,
	GachaCoin = 10,
}

public enum EICtrlType
{
    /// <summary>
    /// Because None is -1, Monster starts at 0, and Count is 17, one past Mine at 16.
    /// </summary>
    None = -1,
    Monster,
    MonsterMinion,
    DObjects,
    Chest,
    Treasure,
    Trap,
    CanBeAttackTrap,
    PCMonster,
    PCMonsterMinion,
    Player,
    PCMinion,
    Friend,
    FriendMinion,
    Enemy,
    EnemyMinion,
    TutorialActor,
    Mine,
    Count,
}

public enum InterActType
{
    NONE = 0,
    HIT,
    OPEN_CHEST,
    HEAL,
}

public enum EDirection
{
    Down,
    Left,
    Up,
    Right,
}

public interface IHUDControllerActor
{
    void OnHCButton1();
    void OnHCButton2();
    void OnHCButton3();
    void OnHCButton4();
    void OnHCButton5();
    void OnHCButton6();
    void OnHCButton7();
    void OnHCButton8();
    void OnHCButton9();
}

public interface AntiCheatProofParent
{
    void ResetArray();
    void ReassetArray();
}

/// <summary>
/// This value type pairs the currency and amount received with the currency and amount paid, and
/// assignment copies all four fields.
/// </summary>
public struct BuyMoneyData
{
    public CurrencyType TargetCoin;
    public int TargetAmount;
    public CurrencyType CostCoin;
    public int CostAmount;
}


public enum EDamageType
{
    Normal = 0,
    Fixed = 1,
    Magic = 2,
}

public enum FullScreenType
{
    eByWidth,
    eByHeight,
    eFull,
    eMaximum,
    eFixedFull,
}

public enum EPushNotification
{
	eStaminaFull,
	e1200Stamina,
	e1800Stamina,
	e2100Stamina,
	e0900Store,
	e1200Store,
	e1800Store,
	e2100Store,
	eExStore,
	eSkillPointFull,
	eBadgeNumber,
	eGuild,
	eAramRankHero,
	eAramGuildHero,
    eExpeditionHero,
	/// <summary>
	/// eNum is 15; the aliases below reuse 11 to 15, so eGuildInviteExpired equals eGuild (11) and
	/// eMaxNotify equals eNum.
	/// </summary>
	eNum,
	eGuildInviteExpired = eGuild,
	eRankCantUpStar = eAramRankHero,
	eGuildCantUpStar = eAramGuildHero,
	eCantUpStar = eExpeditionHero,
	eMaxNotify = eNum,
}

public enum EAreaPath
{
	Dev,
	IDDemo,
	Testflight,
	Release,
	CNDemo,
	IDTest,
}

public enum EPortalPath
{
    Dev,
    QA,
    CNDemo,
    IDDemo,
    BetaTest,
    Boss,
    FGT,
}

public static class GPGSIds
{
    public const string leaderboard_test = "LEADERBOARD_ID_PLACEHOLDER";
}
