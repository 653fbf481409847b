/*
 * Singleton MonoBehaviour that wraps one Android Java SDK object and forwards profile data, news
 * and report screens, AppsFlyer, Google Analytics and Facebook calls to it by method name. Each
 * Save* setter first writes its value into GALVOTIXUserInfo and only then forwards it, so the
 * stored copy is kept even where the native object is absent. Every bridge call passes through
 * _CheckPlugin, which returns early while the object is null, so these methods do nothing natively
 * off Android. The private string-taking handlers are not called inside this class; Unity can
 * invoke them by name through messages sent to this GameObject, and they only log.
 */
using UnityEngine;

public class GALVOTIXPlugin : MonoBehaviour
{
	private AndroidJavaObject m_Plugin = null;
	/// <summary>
	/// Gates Log: output stays off until SetDebug(true) is called.
	/// </summary>
	private bool m_bEnableDebug = false;

	/// <summary>
	/// Makes Awake register the callback object name only once per component.
	/// </summary>
	private bool m_bIsSetCallback = false;

	private static GALVOTIXPlugin _inst = null;

	public static GALVOTIXPlugin Instance
	{
		get
		{
			// _inst is assigned only here and not in Awake, so a component placed in a scene by
			// hand is not found, and a new component is added to "#Daemon".
			if (_inst == null)
			{
				GameObject daemon = GameObject.Find("#Daemon");
				if (daemon == null)
				{
					daemon = new GameObject("#Daemon");
				}

				// AddComponent runs Awake at once on the new, active object, so m_Plugin is
				// created and the callback is registered before Instance returns.
				_inst = daemon.AddComponent<GALVOTIXPlugin>();
				DontDestroyOnLoad(daemon);
			}
			return _inst;
		}
	}	

	void OnDestroy()
	{
		// Flushes the PlayerPrefs values written by the Save* setters to disk.
		GALVOTIXUserInfo.Save();
	}
	
	void Awake()
	{
		// The native object exists only on an Android device; elsewhere m_Plugin stays null and
		// the _Check* methods skip each call.
		if(m_Plugin == null && Application.platform == RuntimePlatform.Android) {
			m_Plugin = new AndroidJavaObject("com.qualeza.sdk.unity_plugin_lite.ISGameLite");
		}
		if(!m_bIsSetCallback) {
			// base.name is the GameObject's name, "#Daemon" when the object was built through
			// Instance; the native side is given this name to address replies.
			SetCallback(base.name);
			m_bIsSetCallback = true;
		}
	}
	
	void Log(string msg)
	{
		if(m_bEnableDebug) {
			Debug.Log(msg);
		}
	}
	
	public void SetCallback( string objectName )
	{
		Log(string.Format("Set unity callback {0}", objectName));
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("SetRequestCallback", new object[] { objectName } );	
	}
	
	public void SaveGameVersion( string gameVersion )
	{
		Log("GALVOTIXPlugin: SaveGameVersion: "+ gameVersion);
		// The value is stored before the plugin check, so it is kept on every platform.
		GALVOTIXUserInfo.gameVersion 	= gameVersion;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveGameVersion", new object[] { gameVersion } );	
	}
	
	public void SaveGameBuild( string gameBuild )
	{
		Log("GALVOTIXPlugin: SaveGameBuild: "+ gameBuild);
		GALVOTIXUserInfo.gameBuild = gameBuild;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveGameBuild", new object[] { gameBuild } );	
	}	
	
	public void SaveClientId( string clientId )
	{
		Log("GALVOTIXPlugin: SaveClientId: "+ clientId);
		GALVOTIXUserInfo.clientId 	= clientId;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveClientId", new object[] { clientId } );	
	}
	
	public void SaveIsgameUid( string isgameUid )
	{
		Log("GALVOTIXPlugin: SaveIsgameUid: "+ isgameUid);
		GALVOTIXUserInfo.isgameUid	= isgameUid;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveISgameUid", new object[] { isgameUid } );	
	}
	
	public void SaveLoginPlatform( string loginPlatform )
	{
		Log("GALVOTIXPlugin: SaveLoginPlatform: "+ loginPlatform);
		GALVOTIXUserInfo.loginPlatform = loginPlatform;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveLoginPlatform", new object[] { loginPlatform } );	
	}
	
	public void SaveLoginUid( string loginUid )
	{
		Log("GALVOTIXPlugin: SaveLoginUid: "+ loginUid);
		GALVOTIXUserInfo.loginUid = loginUid;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveLoginUid", new object[] { loginUid } );	
	}
	
	public void SaveGameUid( string gameUid )
	{
		Log("GALVOTIXPlugin: SaveGameUid: "+ gameUid);
		GALVOTIXUserInfo.gameUid = gameUid;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveGameUid", new object[] { gameUid } );	
	}
	
	public void SaveNickname( string nickname )
	{
		Log("GALVOTIXPlugin: SaveNickname: "+ nickname);
		GALVOTIXUserInfo.nickname = nickname;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveNickname", new object[] { nickname } );	
	}
	
	public void SaveAreaId( string areaId )
	{
		Log("GALVOTIXPlugin: SaveAreaId: "+ areaId);
		GALVOTIXUserInfo.areaId = areaId;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveAreaId", new object[] { areaId } );	
	}
	
	public void SaveAreaName( string areaName )
	{
		Log("GALVOTIXPlugin: SaveAreaName: "+ areaName);
		GALVOTIXUserInfo.areaName = areaName;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveAreaName", new object[] { areaName } );	
	}
	
	public void SaveServerId( string serverId )
	{
		Log("GALVOTIXPlugin: SaveServerId: "+ serverId);
		GALVOTIXUserInfo.serverId = serverId;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveServerId", new object[] { serverId } );	
	}
	
	public void SaveServerName( string serverName )
	{
		Log("GALVOTIXPlugin: SaveServerName: "+ serverName);
		GALVOTIXUserInfo.serverName = serverName;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveServerName", new object[] { serverName } );	
	}
	
	/// <summary>
	/// Saves the locale.
	/// </summary>
	/// <param name="localize">Locale.</param>
	public void SaveLocalize( string localize )
	{
		Log("GALVOTIXPlugin: SaveLocalize: "+ localize);
		GALVOTIXUserInfo.localize = localize;
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("saveLocale", new object[] { localize } );	
	}
	
	/// <summary>
	/// Only logs; the flag is neither stored nor forwarded.
	/// </summary>
	public void SaveOrientation(bool portrait) {
		Log("GALVOTIXPlugin: SaveOrientation");
	}
	
	public void ShowGameNews( string url )
	{
		Log("GALVOTIXPlugin: ShowGameNews: "+ url);
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("showNews", new object[] { url } );	
	}
	
	public void ShowGameActivity( string url )
	{
		Log("GALVOTIXPlugin: ShowGameActivity: "+ url);
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("showActivity", new object[] { url } );	
	}
	
	public void ShowServiceReport( string url, string note )
	{
		Log("GALVOTIXPlugin: ShowServiceReport: "+ url);
		
		// &= evaluates every check without short-circuiting, so each missing field is logged. For
		// example, with nickname and serverId both empty, both messages appear, bCheck ends false,
		// and the report is not shown.
		bool bCheck = true;
		bCheck &= _CheckGameVersion();
		bCheck &= _CheckClientId();
		bCheck &= _CheckGameUid();
		bCheck &= _CheckNickname();
		bCheck &= _CheckAreaId();
		bCheck &= _CheckAreaName();
		bCheck &= _CheckServerId();
		bCheck &= _CheckServerName();
		
		// The report opens only when all eight checked fields are non-empty; gameBuild, loginUid,
		// loginPlatform, isgameUid and localize are not required.
		if(!bCheck) {
			return;
		}
		
		if(!_CheckPlugin()) {
			return;
		}

		m_Plugin.Call("showReport", new object[] { url, note } );	
	}
	
	/*========== Appsflyer API ==========*/
	
	public void AfInitial( )
	{
		Log("GALVOTIXPlugin: AfInitial");
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("init"); 
	}
	
	public void AfTrackEvent(string eventName, string values)
	{
		Log("GALVOTIXPlugin: AfTrackEvent: " + eventName);
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call( "AF_trackEvent", new object[] { eventName, values } );
	}
	
	public string AfGetConversionData()
	{
		Log ("GALVOTIXPlugin: AfGetConversionData");
		if(!_CheckPlugin()) {
			// Off Android the caller gets an empty string rather than null.
			return string.Empty;
		}
		
		return m_Plugin.Call<string>( "AF_getConversionData" );
	}	
	
	/***************************************************************************/
	/*** GA plugin				                                                    ***/
	/***************************************************************************/	
	public void initialGA(string trackingCode)
	{
		Log ("GALVOTIXPlugin: initialGA: "+ trackingCode);
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("initialGA", new object[] { trackingCode } );
	}	
	
	public void setGADefaultTrackingCode(string trackingCode)
	{
		Log ("GALVOTIXPlugin: setGADefaultTrackingCode: "+ trackingCode);
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("setGADefaultTrackingCode", new object[] { trackingCode } );
	}	
	
	public void addGATrackingCode(string trackingCode)
	{
		Log ("GALVOTIXPlugin: addGATrackingCode: "+ trackingCode);
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("addGATrackingCode", new object[] { trackingCode } );
	}		
	
	public void sendGATrackEvent(string category, string action, string label = null, long value = 0, 
									bool nonInteraction = false, bool openNewSession = false, long sessionTimeout = 0, string trackingCode = null)
	{
		Log ("GALVOTIXPlugin: sendGATrackEvent: "+ category);
		if(!_CheckPlugin()) {
			return;
		}
		
		// The array order must match the Java method's parameters; long values stay boxed as long,
		// and null label or trackingCode is passed through as null.
		m_Plugin.Call("sendGATrackEvent", 
			new object[] { category, action, label, value, nonInteraction, openNewSession, sessionTimeout, trackingCode } );
	}	
	
	public void sendGATrackScreen(string screenName, bool openNewSession, long sessionTimeout, string trackingCode)
	{
		Log ("GALVOTIXPlugin: sendGATrackScreen: "+ screenName);
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("sendGATrackScreen", 
			new object[] { screenName, openNewSession, sessionTimeout, trackingCode } );
	}	
	
	public void sendGATimeEvent(string category, string variable, long value, string label, 
									bool nonInteraction, bool openNewSession, long sessionTimeout, string trackingCode)
	{
		Log ("GALVOTIXPlugin: sendGATimeEvent: "+ category);
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("sendGATimeEvent", 
			new object[] { category, variable, value, label, nonInteraction, openNewSession, sessionTimeout, trackingCode} );
	}	
	
	public void sendGAException( bool isFatal, string description, bool openNewSession, long sessionTimeout, string trackingCode)
	{
		Log ("GALVOTIXPlugin: sendGAException");
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("sendGAException", 
			new object[] { isFatal, description, openNewSession, sessionTimeout, trackingCode } );
	}		
	
	/***************************************************************************/
	/*** FB plugin				                                                    ***/
	/***************************************************************************/	
	
	public void fbLogin()
	{
		Log ("GALVOTIXPlugin: fbLogin");
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("FB_Login");
	}
	
	public void Logout()
	{
		Log ("GALVOTIXPlugin: Logout");
		// Stored profile data is cleared before the plugin check, so logout wipes it on every
		// platform.
		GALVOTIXUserInfo.DeleteAll();
		
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("FB_Logout");
	}
	
	public void fbGetUserInfoList(string user_ids)
	{
		Log ("GALVOTIXPlugin: fbGetUserInfoList");
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("FB_GetUserInfoList", new object[] { user_ids } );
	}
	
	public void fbGetAuthFriendList(long limit)
	{
		Log ("GALVOTIXPlugin: fbGetAuthFriendList");
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("FB_GetAuthFriendList", new object[] { limit } );
	}
	
	public void fbGetInviteFriendList(long limit, string excluded_ids)
	{
		Log ("GALVOTIXPlugin: fbGetInviteFriendList");
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("FB_GetInviteFriendList", new object[] { limit, excluded_ids } );
	}
	
	public void fbSendInvite(string message, string invitable_tokens, bool autoSelect, long limit)
	{
		Log ("GALVOTIXPlugin: fbSendInvite");
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("FB_SendInvite", new object[] { message, invitable_tokens, autoSelect, limit } );
	}

	public void fbSendStory( string message, string objectId, string actionType, string user_ids )
	{
		Log ("GALVOTIXPlugin: fbSendStory");
		if(!_CheckPlugin()) {
			return;
		}

		m_Plugin.Call("FB_SendStory", new object[] { message, objectId, actionType, user_ids } );
	}
	
	public void fbShareLink(string link, string title, string picUrl, string message, bool autoSharing)
	{
		Log ("GALVOTIXPlugin: fbShareLink");
		if(!_CheckPlugin()) {
			return;
		}
		
		m_Plugin.Call("FB_ShareLink", new object[] { link, title, picUrl, message, autoSharing } );
	}
	
	public void SetDebug( bool debug )
	{
		// This line is logged with the old flag, so turning debug on does not print it.
		Log ("GALVOTIXPlugin: SetDebug");
		m_bEnableDebug 	= debug;
	}
	
	bool _CheckPlugin()
	{
		if( m_Plugin == null ) {
			Log("m_Plugin is null");
			return false;
		}
		
		return true;
	}
	
	bool _CheckGameVersion()
	{
		// PlayerPrefs returns string.Empty for a missing key, so a value that was never saved
		// fails this check.
		if(GALVOTIXUserInfo.gameVersion == string.Empty) {
			Log("gameVersion is null");
			return false;
		}
		
		return true;
	}
	
	bool _CheckClientId()
	{
		if(GALVOTIXUserInfo.clientId == string.Empty) {
			Log("clientId is null");
			return false;
		}
		
		return true;
	}
	
	bool _CheckIsgameUid()
	{
		if(GALVOTIXUserInfo.isgameUid == string.Empty) {
			Log("isgameUid is null");
			return false;
		}
		
		return true;
	}
	
	bool _CheckGameUid()
	{
		if(GALVOTIXUserInfo.gameUid == string.Empty) {
			Log("gameUid is null");
			return false;
		}
		
		return true;
	}
	
	bool _CheckNickname()
	{
		if(GALVOTIXUserInfo.nickname == string.Empty) {
			Log("nickname is null");
			return false;
		}
		
		return true;
	}
	
	bool _CheckAreaId()
	{
		if(GALVOTIXUserInfo.areaId == string.Empty) {
			Log("areaId is null");
			return false;
		}
		
		return true;
	}
	
	bool _CheckAreaName()
	{
		if(GALVOTIXUserInfo.areaName == string.Empty) {
			Log("areaName is null");
			return false;
		}
		
		return true;
	}
	
	bool _CheckServerId()
	{
		if(GALVOTIXUserInfo.serverId == string.Empty) {
			Log("serverId is null");
			return false;
		}
		
		return true;
	}
	
	bool _CheckServerName()
	{
		if(GALVOTIXUserInfo.serverName == string.Empty) {
			Log("serverName is null");
			return false;
		}
		
		return true;
	}
	
	void ISFBLoginSuccess(string token)
	{
		Log("Facebook Login Success");
	}
	
	void ISFBLoginCancel(string msg)
	{
		Log("Facebook Login Cancel: 使用者取消登錄或您的網路環境不允許FB連線。"+ msg);
	}
	
	void ISFBLoginError(string message)
	{
		Log("Facebook Login Error Message: "+ message);
	}
	
	void ISFBLogoutSuccess(string msg)
	{
		Log("Facebook Logout Success."+ msg);
	}
	
	void ISFBLogoutError(string message)
	{
		Log("Facebook Logout Error Message: "+ message);
	}
	
	void ISFBGetUserInfoListComplete(string data)
	{
		Log("Facebook GetUserInfoList Success data: "+ data);
	}
	
	void ISFBGetAuthFriendListComplete(string data)
	{
		Log("Facebook GetAuthFriendList Success data: "+ data);
	}
	
	void ISFBGetInviteFriendListComplete(string data)
	{
		Log("Facebook GetInviteFriendList Success data: "+ data);
	}

	void ISFBSendInviteComplete(string data)
	{
		Log("Facebook SendInvite Success data: "+ data);
	}

	void ISFBSendStoryComplete(string data)
	{
		Log("Facebook SendStory Success data: "+ data);
	}


	void ISFBShareLinkComplete(string msg)
	{
		Log("Facebook ShareLink Success."+ msg);
	}
	
	void ISFBShareCancel(string msg)
	{
		Log("Facebook Share Cancel: 使用者取消登錄或您的網路環境不允許FB連線。"+ msg);
	}
	
	void ISFBShareError(string message)
	{
		Log("Facebook Share Error Message: "+ message);
	}
	
	/*=== SDK Misc Interface ===*/

	public void DoCallSDKVer()
	{
		// Uses Debug.Log directly, so it prints whatever the debug flag is.
		Debug.Log("GALVOTIXPlugin: DoCallSDKVer");
	}

	public void setSDKCallBack()
	{
		Log("GALVOTIXPlugin: setSDKCallBack");
		if(_CheckPlugin()) {
			m_Plugin.Call("setSDKCallBack");
		}
	}
	
	void SDKLog( string message )
	{
		Log("SDKLog : " + message );
	}
}
