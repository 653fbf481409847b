/// <summary>
/// Assigns numeric codes, spaced by ten, to item sources; StageID_Start and StageID_End bound a
/// separate range far above them.
/// </summary>
public enum ItemDropGuide
{
	Gacha = 10,
	Shop = 20,
	ExpeditionShop = 30,
	ArenaShop = 40,
	GuildShop = 50,
	GuildInstance = 60,
	ARAMShop = 70,
	BlackShop = 80,
	SoulItemShop = 90,
	Store = 100,
	First7Login = 110,
	Gift = 120,
	Combine = 130,
	ARAM = 140,
	Endless = 150,
	FirstCharge = 160,
	VIPList = 170,
	StageID_Start = 100001,
	StageID_End = 999999
}
