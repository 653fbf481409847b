/*
 * Runs a Unity legacy-networking session from one game object. It starts a server or joins one as
 * a client, publishes and lists hosts through WebService.MasterServer, and forwards game-flow RPCs
 * to the NetworkMain passed to StartNetworkMain. Unity's networking messages (OnServerInitialized,
 * OnConnectedToServer, OnFailedToConnect and the rest) clear guiHandler and raise the public
 * Action events. When test is set, OnGUI draws a debug lobby whose buttons use the same server and
 * connect paths. Modal prompts live in guiHandler and are drawn at the end of each OnGUI pass.
 * hostList and hostPing are rebuilt together so that entries at the same index belong to the same
 * host.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MiniJSON;

public partial class NetworkController : Singleton<NetworkController>
{ 
	/// <summary>
	/// True from Awake until OnDestroy, so static code can tell whether a controller exists.
	/// </summary>
	public static bool InstanceCreated = false;
	public static string gameType	= "ID_Networking";
	public static string defaultIp = "127.0.0.1";
	public static int defaultPort= 25000;
	public static float refreshTime = 30;
	/// <summary>
	/// Default text of the Join prompt; it is overwritten with whatever was last entered there.
	/// </summary>
	private static string address = defaultIp;
	
	public static string gameName = "New Game";
	public static StringLoggingExtensions.Colors ClientColor = StringLoggingExtensions.Colors.cyan;
	public static StringLoggingExtensions.Colors ServerColor = StringLoggingExtensions.Colors.magenta;	
	public Action OnNetworkingCreated;
	public Action OnClientJoin;
	public Action OnClientDisconnected;
	public Action OnJoin;
	public Action OnStartGame;
	
	private float lastUpdateTime = -refreshTime;
	/// <summary>
	/// AsReadOnly wraps the list instance current at the time of the call. OnMasterServerEvent
	/// replaces hostList, so a wrapper fetched earlier keeps showing the old list.
	/// </summary>
	public IList<HostData> hostDataList {
		get { 
			return hostList.AsReadOnly();
		}
	}
	
	/// <summary>
	/// The host of the last ConnectToServer call. OnFailedToConnect blanks its guid and comment to
	/// record which fallbacks it has already tried. It is reset on connect, on disconnect and once
	/// the fallbacks run out.
	/// </summary>
	private HostData lastHost;
	/// <summary>
	/// Static text buffer behind the prompt's text field, reset by each Prompt call.
	/// </summary>
	private static string input;
	private Rect windowRect = new Rect(10, 10, 300, 100);
	private Texture2D background;
	/// <summary>
	/// Draws at most one modal window (a prompt or "Connecting"). Null means none; closing a window
	/// sets it back to null.
	/// </summary>
	private Action guiHandler;
	public bool connecting { get; set; }
	private List<HostData> hostList = new List<HostData>();
	/// <summary>
	/// Parallel to hostList: entry i pings the first IP of hostList[i].
	/// </summary>
	private List<Ping> hostPing = new List<Ping>();
		
	/// <summary>
	/// Update consumes this flag once, then resets it.
	/// </summary>
	public bool LoadReturnScene=false;
	public string ReturnScene="LobbyScene3D";

	/// <summary>
	/// When false, a started server is not registered with the master server.
	/// </summary>
	public bool registerHost=true;
	public string accountID="";

	#region Server settings
	/// <summary>
	/// Holds the IP addresses of connected clients. The list is created in OnServerInitialized, so
	/// it exists only once a server has started.
	/// </summary>
	private List<string> players;
	public static bool debug;
	public static bool printHostList;
	public static bool detail;
	public static bool forceProxy;
	public static bool allowNat;
	public bool test;
	#endregion
	
	/// <summary>
	/// JSON text that is deserialized into the "option" entry of the next host registration, then
	/// set back to null.
	/// </summary>
	public static string registerHostOption;
	public Dictionary<string,object > ServerPost =  new Dictionary<string, object >();
	public NetworkMain m_Ctrl;


	private void Awake() {			
		InstanceCreated = true;
		
		// The NAT facilitator and proxy endpoints are set here, before any server or connection
		// starts.
		Network.natFacilitatorIP = "203.0.113.10";
		Network.natFacilitatorPort = 50005;
		Network.proxyIP = "203.0.113.10";
		Network.proxyPort = 10746;

		// A 1x1 black texture at 50% alpha, stretched over the screen behind the modal windows.
		background = new Texture2D(1, 1);
		background.SetPixel(0, 0, new Color(0, 0, 0, 0.5f));
		background.Apply();
		
		// Adds a NetworkView if the object lacks one and makes it observe this component, which
		// routes state sync through OnSerializeNetworkView. Unreliable sync sends every update
		// without guaranteed delivery.
		if (!networkView)
		{
			gameObject.AddComponent<NetworkView>().observed = this;
			networkView.stateSynchronization = NetworkStateSynchronization.Unreliable;
		}
	}
	
	/// <summary>
	/// Destroying the object unregisters the host, clears the host list and disconnects, so
	/// DestroyNetworkController is the full exit path.
	/// </summary>
	private void OnDestroy() {
		InstanceCreated = false;
		WebService.MasterServer.UnregisterHost();
		WebService.MasterServer.ClearHostList();
		Network.Disconnect();
	}
	
	public void DestroyNetworkController()
	{
		Destroy(gameObject);
	}
	
	void Update()
	{
		// The flag is cleared before loading, and the scene loads only if it is not already
		// active.
		if (LoadReturnScene)
		{
			LoadReturnScene=false;
			if (Application.loadedLevelName !=ReturnScene)
				Application.LoadLevel(ReturnScene);
			
		}
		
	}

	#region GUI and Prompts
	private void OnGUI() {
		if( test == false )
			return;
		
		if (Network.peerType == NetworkPeerType.Disconnected)
		{
			if (GUILayout.Button("Create a Game", GUILayout.Width(120)))	{
				// The entered name reaches InitializeServer one frame later, through Prompt's
				// deferred callback.
				Prompt("Enter your game name and type", gameName, input => {
					InitializeServer(input);
				});
			}
			
			if (GUILayout.Button("Join a Game", GUILayout.Width(120))) {
				Prompt("Enter IP address or GUID", address, input => {
					address = input;
					// Input containing a dot is read as an IP with an optional ":port". For
					// example, "a.b.c.d:26000" connects to port 26000, while "a.b.c.d" uses
					// defaultPort. Input without a dot is passed to Network.Connect as a GUID.
					if( input.Contains(".") ) {
						int port = input.Contains(":") ? Convert.ToInt32(input.Split(':')[1]) : defaultPort;
						Network.Connect(input.Split(':')[0], port);
					}
					else Network.Connect(input);
					guiHandler = null;
				});
			}
			
			if (GUILayout.Button("RefreshHost", GUILayout.Width(120))) {
				// Clearing first means the HostListReceived event will bring in a fresh list.
				WebService.MasterServer.ClearHostList();
				WebService.MasterServer.RequestHostList(gameType);
			}
			
			OnHostListGUI();
		}
		else {
			if( Network.isServer ) {
				GUILayout.BeginHorizontal();
				if( GUILayout.Button("Start Game!", GUILayout.Width(100)) ) {
					// Taking the game off the master server stops new clients from finding it once
					// play begins.
					WebService.MasterServer.UnregisterHost();
					if( OnStartGame != null )
						OnStartGame();
				}
				GUILayout.EndHorizontal();
			}
			
			GUILayout.BeginHorizontal();
			if( GUILayout.Button("Exit", GUILayout.Width(100)) ) {
				DestroyNetworkController();
			}
			
			if( GUILayout.Button(detail? "<< Less" : "More >>", GUILayout.Width(100)) ) {
				detail = !detail;
			}
			GUILayout.EndHorizontal();
			
			if( detail ) {
				GUILayout.BeginVertical("box");
				
				OnNetworkPlayerGUI(Network.player);
				foreach (NetworkPlayer player in Network.connections) {
					OnNetworkPlayerGUI(player);
				}
				
				GUILayout.EndVertical();
			}
		}
		
		// Runs last so the modal window is laid out after the rest of the lobby.
		if( guiHandler != null )
			guiHandler();
	}
	
	// Draw prompts
	private void Prompt(string title, string defaultValue, Action<string> callback, Action customGui = null) {
		// Resets the shared input, then installs a closure that redraws the modal window on every
		// OnGUI pass until guiHandler is cleared.
		input = defaultValue;			
		
		guiHandler = () => {
			windowRect = GUI.ModalWindow(0, windowRect, id => {				
				GUILayout.Space(10);
				input = GUILayout.TextField(input);
				
				if( customGui != null )
					customGui();
				
				GUILayout.Space(10);
				
				GUILayout.BeginHorizontal();
				// Return and Escape act on key release only, so one press triggers the action
				// once.
				bool keyReleased = Event.current.type == EventType.KeyUp;
				// OK or Return closes the window. The callback is handed to
				// CDaemon.CallAfterOneFrame with the current input, rather than being called
				// inside the GUI event.
				if (GUILayout.Button("OK") || keyReleased && Event.current.keyCode == KeyCode.Return) {
					guiHandler = null;
					if( callback != null )
						CDaemon.CallAfterOneFrame(()=>callback(input));
				}
				GUILayout.Space(20);
				if (GUILayout.Button("Cancel") || keyReleased && Event.current.keyCode == KeyCode.Escape) {
					guiHandler = null;
				}
				GUILayout.EndHorizontal();
				
				// On Repaint the window height is fitted to the last laid-out element plus a
				// 20-pixel margin.
				if (Event.current.type == EventType.Repaint)
					windowRect.yMax = GUILayoutUtility.GetLastRect().yMax+20;
				}, title);		

			// Resets the GUI transform, then dims the whole screen. GUI.ModalWindow draws its
			// window above ordinary GUI calls, so the prompt stays visible over the dimming.
			GUI.matrix = Matrix4x4.identity;
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
		};
	}
	
	/// <summary>
	/// Draws one row per player. It shows the address as ip:port, then either the GUID (on the
	/// server, or for yourself) or the external endpoint. Your own row shows your role. Other rows
	/// show the average ping, plus a Kick button on the server that closes that player's connection
	/// with a disconnect notice.
	/// </summary>
	private void OnNetworkPlayerGUI(NetworkPlayer player) {				
		GUILayout.BeginHorizontal();
		GUILayout.Space(5);
		
		GUILayout.Label(string.Format("{0}:{1}", player.ipAddress, player.port), GUILayout.Width(160));
		if( Network.isServer || player == Network.player )
			GUILayout.Label(string.Format("GUID: {0}", player.guid), GUILayout.Width(200));
		else
			GUILayout.Label(string.Format("{0}:{1}", player.externalIP, player.externalPort), GUILayout.Width(200));
		
		if( player == Network.player )
			GUILayout.Label( Network.isServer ? "Server" : "Client" , GUILayout.Width(60));
		else {
			GUILayout.Label(string.Format("{0} ms", Network.GetAveragePing(player)), GUILayout.Width(60));
			if( Network.isServer && GUILayout.Button("Kick", GUILayout.Width(60)) )
				Network.CloseConnection( player, true );
		}
		
		GUILayout.EndHorizontal();
	}

	/// <summary>
	/// Walks hostList and hostPing with a shared index, which relies on OnMasterServerEvent
	/// building both lists together.
	/// </summary>
	private void OnHostListGUI() {
		if( hostList.Count == 0 )
			return;		             
		
		GUILayout.BeginVertical("box");
		GUILayout.Space(5);
		
		int i = 0;
		foreach (HostData data in hostList) {
			Ping ping = hostPing[i++];
			GUILayout.BeginHorizontal();
			GUILayout.Space(10);
			GUILayout.FlexibleSpace();
			GUILayout.Label(string.Format("{0}", data.guid) , GUILayout.Width(160));
			GUILayout.Label(string.Format("{0}", data.gameName) , GUILayout.Width(160));
			// Shows "-" until the ping finishes and "<1 ms" for a time of 0. Otherwise it formats
			// the time, e.g. 42 becomes "42 ms".
			GUILayout.Label(ping.isDone ? ping.time < 1 ? "<1 ms":ping.time.ToString("# ms"):"-" , GUILayout.Width(50));
			// The host comment is parsed as JSON and its "proxy" value is split on ':'. An empty
			// value, which a non-proxy server registers, yields one part, so no Proxy button
			// appears for that host.
			var proxyIP = CJsonValue.Parse( data.comment ).Get<string>("proxy").Split(':');
			// Short-circuit evaluation means the Join and Proxy buttons are not drawn at all on a
			// server.
			bool joinButton = !Network.isServer && GUILayout.Button("Join", GUILayout.Width(60));
			bool proxyButton = !Network.isServer && proxyIP.Length == 2 && GUILayout.Button("Proxy", GUILayout.Width(60));

			if( joinButton || proxyButton ) {
				// Both paths connect directly, either through HostData or through the proxy's own
				// address, so Unity's proxy mode is turned off.
				Network.useProxy = false;
				Debug.Log( string.Format("Connecting via {0}...", joinButton ? "HostData" : "proxy") );
				if( joinButton )
					ConnectToServer(data);
				else Network.Connect(proxyIP[0], Convert.ToInt32(proxyIP[1]), Network.proxyPassword);
				
				// Replaces the lobby prompt with a "Connecting" window showing 0 to 3 dots, which
				// advance once per second ((int)seconds % 4). Cancel or Escape disconnects and
				// closes it. Otherwise, success or failure callbacks clear it.
				guiHandler = () => {
					string ellipsis = string.Empty.PadLeft((int)Time.realtimeSinceStartup%4, '.');
					GUI.ModalWindow(0, windowRect, id => {
						GUILayout.Label(string.Format("	Connecting {0}", ellipsis));
						var evt = Event.current;
						if (GUILayout.Button("Cancel") || evt.type == EventType.KeyUp && evt.keyCode == KeyCode.Escape) {
							Network.Disconnect();
							guiHandler = null;
						}
						
						if (evt.type == EventType.Repaint)
							windowRect.yMax = GUILayoutUtility.GetLastRect().yMax+20;
						}, string.Empty);		

					GUI.matrix = Matrix4x4.identity;
					GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
				};
			}
			
			GUILayout.EndHorizontal();			
			GUILayout.Space(5);
		}
		
		GUILayout.EndVertical();
	}
	#endregion
	
	#region Controlling multiplay
	public void InitializeServer(string gameName, int connections = 15, int port = 25000) {
		NetworkController.gameName = gameName;			
		// useProxy starts true when the machine has no public address or runs on mobile data.
		Network.useProxy = !Network.HavePublicAddress() || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
		// The assignment inside the argument runs before the call: useProxy becomes allowNat &&
		// (useProxy || forceProxy), and that same value is the NAT flag. With allowNat false it is
		// always false. OnServerInitialized later reads the result.
		Network.InitializeServer (connections, port, Network.useProxy = allowNat && (Network.useProxy || forceProxy) );

		Debug.Log( string.Format("Initialize server named \"{0}\"", gameName).Colored(ServerColor) );
	}
	
	public void ConnectToServer(HostData hostData) {
		// connecting stays true until OnConnectedToServer or OnFailedToConnect. lastHost keeps the
		// host for the fallback attempts.
		connecting = true;
		Network.Connect(lastHost = hostData);
	}
	
	/// <summary>
	/// Builds the registration record that is stored as the host comment. When no proxy is used,
	/// the format string is empty, so "proxy" is "" and the IP and port arguments are ignored.
	/// </summary>
	void OnServerInitialized(NetworkPlayer player) {
		guiHandler = null;					
		var serverPost = new Dictionary<string, object>()
		{
			{"proxy", string.Format(Network.useProxy ? "{0}:{1}" : string.Empty, player.ipAddress, player.port) },
			{"guid",  NetworkAdapter.guid.ToString()	},
			{"udpProxyIP",  NetworkAdapter.proxyIP		},
			{"udpProxyPort",NetworkAdapter.proxyPort	},
			{"option",  Json.Deserialize(registerHostOption) }
		};
		// Cleared so the option applies to one registration only.
		registerHostOption = null;
		
		if(registerHost)
		      WebService.MasterServer.RegisterHost(gameType, gameName, Json.Serialize(serverPost), false);
		players = new List<string>() {};
		if(OnNetworkingCreated != null)
			OnNetworkingCreated();
		
		Debug.Log( "Server initialised.".Colored(ServerColor) ); 
	}

	void OnConnectedToServer() {
		Debug.Log("Connected to server".Colored(ClientColor) );
		// Forgetting lastHost stops any later failure from retrying an old host.
		guiHandler = null; lastHost = null;

		connecting = false;
		if (OnNetworkingCreated != null)
			OnNetworkingCreated();
		if (OnJoin != null)
			OnJoin();
	}

	void OnDisconnectedFromServer(NetworkDisconnection info) {
		Debug.Log( string.Format("Disconnected from server: {0}", info).Colored(ClientColor) );
		guiHandler = null; lastHost = null;
	}
	
	/// <summary>
	/// Runs on the server only and adds the new client's IP to players.
	/// </summary>
	void OnPlayerConnected(NetworkPlayer player) {
		players.Add(player.ipAddress);
		if (OnClientJoin != null)
			OnClientJoin();
	}
	
	void OnPlayerDisconnected(NetworkPlayer player) {
		Debug.Log( string.Format("Clean up after player {0} disconnected", player).Colored(ServerColor) );
		// Removes the departed player's RPCs and network objects so clients joining later do not
		// receive them.
		Network.RemoveRPCs(player);
		Network.DestroyPlayerObjects(player);
		players.Remove(player.ipAddress);
		
		if (OnClientDisconnected != null)
			OnClientDisconnected();
	}
	
	/// <summary>
	/// Works through a fallback chain for a listed host: first the GUID through the facilitator,
	/// then the proxy address from its comment, then giving up. Blanking guid or comment records
	/// that a step has been used, so the next failure moves on to the next step.
	/// </summary>
	void OnFailedToConnect(NetworkConnectionError error) {
		Debug.Log( string.Format("NetworkConnectionError: {0}", error) );
		
		if( lastHost != null && error != NetworkConnectionError.NoError ) {
			var proxy = new CJsonValue( lastHost.comment ).Get<string>("proxy").Split(':');
			if( !string.IsNullOrEmpty(lastHost.guid) ) {
				Debug.Log("Connecting via GUID (facilitator)...");
				Network.Connect( lastHost.guid );
				lastHost.guid =  string.Empty;	
			}
			else if( proxy.Length == 2 ) {
				Debug.Log("Connecting via proxy...");
				Network.Connect(proxy[0],Convert.ToInt32(proxy[1]), Network.proxyPassword);
				lastHost.comment = string.Empty;
			}
			else {
				lastHost = null;
				guiHandler = null;
			}
		}
		else guiHandler = null;
		
		connecting = false;
	}
	
	void OnFailedToConnectToMasterServer(NetworkConnectionError error) {
		Debug.Log( string.Format("MasterServer NetworkConnectionError: {0}", error) );
	}

	void OnMasterServerEvent(MasterServerEvent msEvent) {
		if(debug) Debug.Log( string.Format("MasterServerEvent: {0}", msEvent) );
		
		// Copies the polled list and starts one Ping per host, keeping both lists aligned by
		// index.
		if(msEvent == MasterServerEvent.HostListReceived) {
			hostList = WebService.MasterServer.PollHostList().ToList();
			
			hostPing.Clear();
			foreach (HostData hostData in hostList) {
				hostPing.Add( new Ping(hostData.ip[0]) );
			}
			
			// One-shot report: the flag is cleared right away. CDaemon.DelayCall(2.0f, …) then
			// re-polls the list and prints it, showing "-" for any ping still running. The object
			// destroys itself afterwards if it is named "temp".
			if (printHostList) {
				printHostList = false;
				CDaemon.DelayCall(2.0f, () =>
				{
					int i = 0;
					StringBuilder hostString = new StringBuilder();
					foreach (HostData hostData in WebService.MasterServer.PollHostList())
					{
						Ping ping = hostPing[i++];
						hostString.AppendFormat("<b>{0}</b> ({6}) {1}/{2} [{3}]:{4} {5}\n",
						                        hostData.gameName, hostData.connectedPlayers, hostData.playerLimit
						                        , string.Join(", ", hostData.ip), hostData.port,
						                        ping.isDone ? ping.time < 1 ? "<1ms":ping.time.ToString("#ms") : "-", hostData.comment);
					}
					
					Debug.Log( hostString.Length == 0 ? "No game hosts found" : hostString.ToString() );
					
					if( name == "temp" )
						Destroy(gameObject);
				});
			}
		}
	}
	#endregion
		
	#region RPC calls
	/// <summary>
	/// Sets the receiver for the RPC handlers below. Each handler checks m_Ctrl for null and drops
	/// the message if it is unset.
	/// </summary>
	public void StartNetworkMain(NetworkMain ctrl)
	{
		m_Ctrl = ctrl;
	}

	[RPC]
	private void RPC_StartClientGame() {
		if (Network.isServer)
			return;

		if( OnStartGame != null )
			OnStartGame();
	}

	public void OnStartNetworkGame()
	{
		// OthersBuffered means clients that join later also receive the start. The server then
		// enters the game itself through the BattleInfo singleton.
		networkView.RPC("RPC_StartClientGame", RPCMode.OthersBuffered);
		Singleton<BattleInfo>.Instance.Networking_EnterARAM_Server();
	}
	
	/// <summary>
	/// Called from OnSerializeNetworkView each time the NetworkView serializes, with the stream and
	/// message info.
	/// </summary>
	public Action<BitStream, NetworkMessageInfo> OnSerializeNetworkViewAction;
	public void SendStartLoadGameData( int levelID, string dungeonID, string roomID, string exitID ) {
		if(debug) Debug.Log( "Sending start load game data...".Colored(ServerColor) );

		// Buffered so that late joiners also start loading the same level, dungeon, room and exit.
		networkView.RPC( "RPC_StartLoadGame", RPCMode.OthersBuffered, levelID, dungeonID, roomID, exitID );
	}
	
	[RPC]
	private void RPC_StartLoadGame( int levelID, string dungeonID, string roomID, string exitID ) {
		if(debug) Debug.Log( "Start load game...".Colored(ClientColor) );
		if( m_Ctrl != null )
			m_Ctrl.StartLoadGame(levelID, dungeonID, roomID, exitID);
	}
	
	[RPC]
	private void RPC_DungeonCreated(NetworkMessageInfo info) {
		if( m_Ctrl != null )
			m_Ctrl.OnOtherDungeonCreated(info);
	}

	public void SendStartFighting() {
		if(debug) Debug.Log( "Sending Start Fighting!".Colored(ServerColor) );
		networkView.RPC("RPC_StartFighting", RPCMode.OthersBuffered);
	}
	
	[RPC]
	private void RPC_StartFighting() {
		if(debug) Debug.Log( "Start Fighting!".Colored(ClientColor) );
		
		if( m_Ctrl != null )
			m_Ctrl.StartFighting();
	}

	public void SendDungeonCreatedToServer() {
		if(debug) Debug.Log( "Sending dungeon created to server".Colored(ClientColor) );
		// Sent to the server only. RPC_DungeonCreated there passes the sender's message info to
		// m_Ctrl.
		networkView.RPC("RPC_DungeonCreated", RPCMode.Server);
	}
	
	public void SendReleaseCamera()
	{
		if(debug) Debug.Log( "Release control of other camera.".Colored(ServerColor) );
		// Unbuffered, so only players connected right now release their camera wait.
		networkView.RPC("RPC_ReleaseCamera", RPCMode.Others);
	}
	
	[RPC]
	private void RPC_ReleaseCamera()
	{
		if( m_Ctrl !=null )
			m_Ctrl.WaitServerPlayBeforeFighting = true;
	}
	
	[RPC]
	private void RPC_GetOtherTeamMessage( string player1, string player2, string player3, NetworkMessageInfo info  )
	{
		if( m_Ctrl != null )
			m_Ctrl.GetOtherTeamMessage(player1, player2, player3, info);
	}
	
	public void SendTeamMessage(  string player1,string player2,string player3 )
	{
		// Only a client sends its team; the call does nothing on a server or when disconnected.
		if( !Network.isClient ) return;
		
		if( debug ) Debug.Log( string.Format("SendTeamMessage : player1 :{0}, player2 :{1}, player3 :{2}", player1, player2, player3).Colored(ServerColor));
		networkView.RPC("RPC_GetOtherTeamMessage", RPCMode.Server, player1,player2,player3);
	}
	
	private void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		if(OnSerializeNetworkViewAction != null)
			OnSerializeNetworkViewAction(stream, info);
	}
	
	[RPC]
	private void RPC_RemoteMessage( string json, NetworkMessageInfo info ) {
		if( m_Ctrl != null )
			m_Ctrl.RemoteMessage(json, info);
	}
	
	/// <summary>
	/// Sends the JSON to one player only.
	/// </summary>
	public void SendRemoteMessage( string json, NetworkPlayer target ) {
		if( debug ) Debug.Log( string.Format("SendRemoteMessage: {0}", json).Colored( Network.isClient? ClientColor : ServerColor));
		networkView.RPC("RPC_RemoteMessage", target, json);
	}
	
	/// <summary>
	/// Defaults to RPCMode.All, which also runs RPC_RemoteMessage on the sender.
	/// </summary>
	public void SendRemoteMessage( string json, RPCMode mode = RPCMode.All ) {
		if( debug ) Debug.Log( string.Format("SendRemoteMessage: {0}", json).Colored( Network.isClient? ClientColor : ServerColor));
		networkView.RPC("RPC_RemoteMessage", mode, json);
	}
	#endregion
}
