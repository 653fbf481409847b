/*
 * Static store for session and profile values. Each property reads or writes PlayerPrefs directly
 * under its own key, and a key that was never set reads as an empty string. Nothing is cached in
 * memory, so every get queries PlayerPrefs again and every set replaces the stored value at once.
 * Save flushes to disk; DeleteAll removes all thirteen keys and then flushes.
 */
using UnityEngine;

public class GALVOTIXUserInfo
{
	/****************************************
	 ***************** Set ******************
	 ****************************************/
	public static string gameVersion
	{
		// The string.Empty default is what the plugin's _Check* methods treat as missing.
		get { return PlayerPrefs.GetString("ISGame_GameVersion", string.Empty); }
		// Setting does not flush; the value reaches disk when Save runs or when Unity writes prefs
		// on quit.
		set { PlayerPrefs.SetString("ISGame_GameVersion", value); }
	}

	public static string gameBuild
	{
		get { return PlayerPrefs.GetString("ISGame_GameBuild", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_GameBuild", value); }
	}
	
	public static string clientId
	{
		get { return PlayerPrefs.GetString("ISGame_ClientId", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_ClientId", value); }
	}
	
	public static string isgameUid
	{
		get { return PlayerPrefs.GetString("ISGame_IsgameUid", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_IsgameUid", value); }
	}
	
	public static string loginPlatform
	{
		get { return PlayerPrefs.GetString("ISGame_LoginPlatform", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_LoginPlatform", value); }
	}
	
	public static string loginUid
	{
		get { return PlayerPrefs.GetString("ISGame_LoginUid", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_LoginUid", value); }
	}
	
	public static string gameUid
	{
		get { return PlayerPrefs.GetString("ISGame_GameUid", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_GameUid", value); }
	}
	
	public static string nickname
	{
		get { return PlayerPrefs.GetString("ISGame_Nickname", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_Nickname", value); }
	}
	
	public static string areaId
	{
		get { return PlayerPrefs.GetString("ISGame_AreaId", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_AreaId", value); }
	}
	
	public static string areaName
	{
		get { return PlayerPrefs.GetString("ISGame_AreaName", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_AreaName", value); }
	}
	
	public static string serverId
	{
		get { return PlayerPrefs.GetString("ISGame_ServerId", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_ServerId", value); }
	}
	
	public static string serverName
	{
		get { return PlayerPrefs.GetString("ISGame_ServerName", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_ServerName", value); }
	}
	
	public static string localize
	{
		get { return PlayerPrefs.GetString("ISGame_Localize", string.Empty); }
		set { PlayerPrefs.SetString("ISGame_Localize", value); }
	}

	/****************************************
	 *************** Function ***************
	 ****************************************/	

	public static void Save()
	{
		// Writes every pending PlayerPrefs change to disk, not only the keys of this class.
		PlayerPrefs.Save();
	}
	
	public static void DeleteAll()
	{
		// Each key here must match its property's key exactly; a new property needs its key added
		// here, or it survives DeleteAll.
		PlayerPrefs.DeleteKey("ISGame_GameVersion");
		PlayerPrefs.DeleteKey("ISGame_GameBuild");
		PlayerPrefs.DeleteKey("ISGame_ClientId");
		PlayerPrefs.DeleteKey("ISGame_IsgameUid");
		PlayerPrefs.DeleteKey("ISGame_LoginPlatform");
		PlayerPrefs.DeleteKey("ISGame_LoginUid");		
		PlayerPrefs.DeleteKey("ISGame_GameUid");
		PlayerPrefs.DeleteKey("ISGame_Nickname");
		PlayerPrefs.DeleteKey("ISGame_AreaId");
		PlayerPrefs.DeleteKey("ISGame_AreaName");
		PlayerPrefs.DeleteKey("ISGame_ServerId");
		PlayerPrefs.DeleteKey("ISGame_ServerName");
		PlayerPrefs.DeleteKey("ISGame_Localize"); 

		// Flushes the deletions so they persist even if the app is killed before quitting.
		Save();
	}
}
