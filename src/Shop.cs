/*
 * Builds one shop's settings from the shop setting table row keyed by its id. The constructor
 * stores the id and then calls _Init, which reads the header, icon, localized name, sounds, talk
 * lines, level and VIP requirements, auto-refresh times and refresh prices, then picks the
 * currency from the id. Goods are added afterwards through AddShopItem, and each one is wrapped in
 * a ShopBlock tied to this shop's id.
 */
using System;
using System.Collections.Generic;


public class Shop
{

    public int ShopID;
    public int SubType;
	public string ShopName;
	public string ShopHead;
    public string CoinIcon;
	public CurrencyType CoinType;
	public string ShopSound;
    public string ShopBackgroundSound;
    public string ShopOpenSound;
	public float ShopBGM;
	/// <summary>
	/// 最後更新時間
	/// </summary>
	public System.Int64 m_LastUpdateTime;
	/// <summary>
	/// 商店等級需求
	/// </summary>
    public int RequireLV;
	/// <summary>
	/// 商店VIP需求
	/// </summary>
	public int DesireVip;
	public int VipLevel;
	/// <summary>
	/// 商店刷新功能
	/// </summary>
	public int RefreshTimes;
    public int RewardTime;
	/// <summary>
	/// 商品交談內容
	/// </summary>
	public List<string> ShopTalk = new List<string>(); 
	/// <summary>
	/// 商店刷新價錢
	/// </summary>
	public List<int> Refresh_Price = new List<int>();
	/// <summary>
	/// 商店商品列表。數字為ShopTable的id
	/// </summary>
	public List<ShopBlock> shopitemlist = new List<ShopBlock>();
	/// <summary>
	/// 刷新時間
	/// </summary>
	public List<int> refresh_time =new List<int>();

	public int RewardID=1;

	public Shop(int shopid)
	{
		ShopID = shopid;
		_Init();
	}

	protected void _Init()
	{
        // With no row for this id, every table-derived field keeps its default and SetCoinType is
        // never reached, so CoinType also stays at its default.
        if (!CommonData.Instance.mShopSettingTable.HasKey(ShopID)) 
			return;
		
        ShopHead = CommonData.Instance.mShopSettingTable.GetValue<string>(ShopID, "ShopHead");
        CoinIcon = CommonData.Instance.mShopSettingTable.GetValue<string>(ShopID, "Icon");
        ShopName = Localization.Get(CommonData.Instance.mShopSettingTable.GetValue<string>(ShopID, "ShopName"));
        ShopSound = CommonData.Instance.mShopSettingTable.GetValue<string>(ShopID, "UISound");
        // Removes ".wav" wherever it appears, e.g. "click.wav" becomes "click".
        ShopSound = ShopSound.Replace(".wav", string.Empty);
		// Re-created here so a repeated _Init does not append to earlier talk lines.
		ShopTalk = new List<string>();
        ShopBackgroundSound = CommonData.Instance.mShopSettingTable.GetValue<string>(ShopID, "UIBackgroundSound");
        ShopBGM = CommonData.Instance.mShopSettingTable.GetValue<float>(ShopID, "BGMVolume");
        ShopOpenSound = CommonData.Instance.mShopSettingTable.GetValue<string>(ShopID, "ShopVoice");
        // Talk keys are colon-separated and each is localized on its own, so "A:B" yields two
        // lines.
        string[] tok = CommonData.Instance.mShopSettingTable.GetValue<string>(ShopID, "ShopTalk").Split(':');
		foreach (string t in tok)
			ShopTalk.Add(Localization.Get(t));

        RequireLV = CommonData.Instance.mShopSettingTable.GetValue<int>(ShopID, "RequireLV");
        DesireVip = CommonData.Instance.mShopSettingTable.GetValue<int>(ShopID, "DesireVip");



		// Reads columns AutoRefreshTime1 to AutoRefreshTime5, and a value of "0" marks an unused
		// slot.
		for (int i = 1; i < 6; i++)
        {
            string time = CommonData.Instance.mShopSettingTable.GetValue<string>(ShopID, "AutoRefreshTime" + i.ToString());
			if (time != "0") {
				string[] t = time.Split (':');
				// Converts "HH:MM" to minutes after midnight, e.g. "21:30" gives 21*60+30 = 1290,
				// and the later Sort puts the earliest time first.
				int value = int.Parse (t [0]) * 60 + int.Parse (t [1]);
				refresh_time.Add (value);
			}
		}
		refresh_time.Sort ();
		// Columns "1" to "10" hold refresh prices; zeros are skipped, so later prices shift down
		// and a list index need not match the column number.
		for (int i = 1; i < 11; i++)
        {
            int Price = CommonData.Instance.mShopSettingTable.GetValue<int>(ShopID, i.ToString());
			if (Price != 0)
				Refresh_Price.Add (Price);
		}

		shopitemlist = new List<ShopBlock> ();
		SetCoinType ();
    }

	/// <summary>
	/// uid becomes the ShopBlock's shop-table row id, and blackshopid is stored only when it is
	/// positive, which UIBlock_Shop treats as a limited-time entry.
	/// </summary>
	public void AddShopItem(int uid, string itemid, int amount, int blackshopid = 0)
    {
        ShopBlock temps = new ShopBlock(ShopID, uid, itemid, amount);
		if (blackshopid > 0)
			temps.m_isBlack = blackshopid;
		shopitemlist.Add (temps);
	}
	/// <summary>
	/// The currency comes only from ShopID, not from the table: ids 1 to 7 map to their own
	/// currencies and any other id falls back to Coin.
	/// </summary>
	public void SetCoinType(){
		switch (ShopID) {
		case 1: 
			CoinType = CurrencyType.Gem;
			break;
		case 2: 
			CoinType = CurrencyType.BlackCoin;
			break;
		case 3: 
			CoinType = CurrencyType.AramCoin;
			break;
        case 4:
            CoinType = CurrencyType.PVPCoin;
            break;
		case 5: 
			CoinType = CurrencyType.ExpeditionCoin;
			break;
        case 6:
            CoinType = CurrencyType.GuildCoin;
            break;
        case 7:
            CoinType = CurrencyType.GachaCoin;
            break;
		default: 
			CoinType = CurrencyType.Coin;
			break;
		}
	}
}
