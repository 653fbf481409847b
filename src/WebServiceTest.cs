/*
 * Draws a debug panel for the web service. On first wake it logs in with a test account, retrying
 * until an account id arrives or the user cancels. It then draws an IMGUI form to choose the HTTP
 * implementation, enter an API path and post fields or raw JSON, and shows the pretty-printed
 * reply. Login state lives in static fields, so all instances share it and it persists across
 * scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Web;
using WebService;
using WebProtocol;

public class WebServiceTest : MonoBehaviour
{

	public bool m_bFastLogin = false;

	/// <summary>
	/// Serializable so Unity can show and edit the key/value list in the inspector.
	/// </summary>
	[System.Serializable]
	public class PostField
	{
		public string key = string.Empty;
		public string value = string.Empty;
	}


	/// <summary>
	/// The HTTP implementation type is stored on CWebService rather than in this component, so the
	/// choice outlives the panel.
	/// </summary>
	private System.Type httpImpType
	{
		get {
			return CWebService.httpImpType;
		}
		set {
			CWebService.httpImpType = value;
		}
	}

	public string account = "test";
	public string webAPI = "login/test";
	public List<PostField> postData = new List<PostField>();
	public string postJSON = string.Empty;

	private bool postJsonFlag = false;

	private Vector2 scrollPosition = new Vector2();
	private string output = string.Empty;

	private static string acct;
	private static int accountID = 0;
	private static bool isLoggedIn = false;
	private static bool isLoginCanceled = false;

	private void Awake()
	{
		// JSON mode starts on when postJSON already holds text from the inspector.
		postJsonFlag = !string.IsNullOrEmpty(postJSON);

		// Only the first instance logs in. acct stays non-null afterwards, even when account was
		// empty, so later instances skip this.
		if( acct == null )
		{
			if( !string.IsNullOrEmpty(acct= account) )
			{
				_Login();
			}
		}
	}

	static int type = 1;
	private void _Login()
	{
		// Fast login replaces the account name with the machine ID.
		if (m_bFastLogin)
		{
			acct = Singleton<Main>.Instance.GetMachineID();
			type = 1;
		}

		string url = "login/login";
		var post = new Dictionary<string, object>
		{ 
			{ "type", type.ToString() }, 
			{ "username", acct }, 
			{ "password", string.Empty }
		};
		CWebService.Request( url, post, System.Guid.NewGuid().ToString(), delegate(CWebServiceResult result){
			// A missing, zero or negative account_id counts as failure, and the login is retried every 3 seconds.
			// Cancel is checked only when a reply arrives, so a retry already waiting still sends
			// once more.
			if( (accountID = result.jsonValue.Get<int>("account_id")) > 0 )
			{
				isLoggedIn = true;
			}
			else if( !isLoginCanceled )
			{
				StartCoroutine( _WaitAndLogin(3) );
			}
		});

	}

	/// <summary>
	/// Waits the given seconds, then sends a fresh login request.
	/// </summary>
	IEnumerator _WaitAndLogin( int secs )
	{
		yield return new WaitForSeconds( secs );	

		_Login();
	}

	void OnGUI()
	{
		GUILayout.BeginArea( new Rect( 20, 20, Screen.width - 60, Screen.height - 40 ) );

		// Until login succeeds or is canceled, only this waiting screen is drawn.
		if( !isLoggedIn && !isLoginCanceled )
		{
			GUILayout.Space(15);
			// Shows 0 to 3 dots: whole seconds since startup modulo 4, e.g. 6.7 s gives 6 % 4 = 2
			// dots.
			string dots = string.Empty.PadLeft( (int)Time.realtimeSinceStartup % 4, '.' );
			GUILayout.Label( string.Format( "Trying to login as \"{0}\"{1}", acct, dots ) );
			GUILayout.Label( "Please make sure your server and account are ready." );
			GUILayout.Space(10);
			if( GUILayout.Button("Cancel", GUILayout.Width(120) ) )
			{
				// After cancel the full panel is drawn without an account. The account label
				// appears only once isLoggedIn is true.
				isLoginCanceled = true;
			}
			GUILayout.EndArea();
			return;
		}

		GUIStyle grayStyle = new GUIStyle(GUI.skin.box);
		grayStyle.alignment = TextAnchor.UpperLeft;
		grayStyle.wordWrap = true;
		GUIStyle whiteStyle = new GUIStyle();
		whiteStyle.normal.textColor = Color.white;
		GUIStyle placeholderStyle = new GUIStyle(GUI.skin.label);
		placeholderStyle.normal.textColor = Color.gray;

		GUILayout.Space(10);
		GUILayout.BeginHorizontal();
		GUILayout.Label( "[ WEB SERVICE TEST ]" );
		GUILayout.FlexibleSpace();
		if( isLoggedIn )
		{
			GUILayout.Label( string.Format( "Account: [ {0}, \"{1}\" ]", accountID, acct ) );
		}
		GUILayout.EndHorizontal();

		GUILayout.Space(10);
		GUILayout.Label( "Server Time: " + (CWebService.isTimeSynced ? CWebService.serverTime.ToString() : "N/A") );

		GUILayout.BeginHorizontal( GUILayout.MinWidth(300.0f) );
		// The three toggles act as radio buttons. Each one is checked when its type is current,
		// and clicking an unchecked one selects it; clicking the checked one changes nothing.
		if( GUILayout.Toggle( httpImpType == typeof(CHttpImp_WWW), " WWW" ) )
		{
			httpImpType = typeof(CHttpImp_WWW);
		}
		if( GUILayout.Toggle( httpImpType == typeof(CHttpImp_HttpWebRequest), " HttpWebRequest" ) )
		{
			httpImpType = typeof(CHttpImp_HttpWebRequest);
		}
		if( GUILayout.Toggle( httpImpType == typeof(CHttpImp_Browser), " Browser" ) )
		{
			httpImpType = typeof(CHttpImp_Browser);
		}
		GUILayout.EndHorizontal();

		GUILayout.Space(5);
		GUILayout.BeginHorizontal();
		var root = new GUIContent( CWebService.m_sBaseURL );
		GUILayout.Label( root, GUILayout.Width( GUI.skin.GetStyle("Label").CalcSize(root).x ) );
		GUI.SetNextControlName ("input");
		webAPI = GUILayout.TextField( webAPI );
		if( GUILayout.Button("Submit", GUILayout.Width(100)) )
		{
			Go();
		}
		GUILayout.EndHorizontal();

		// Releasing Enter while the API field has focus submits just like the button.
		bool enterKeyComplete = (GUI.GetNameOfFocusedControl () == "input") && _EnterKey();
		if( enterKeyComplete )
		{
			Go();
		}

		GUILayout.Space(5);
		// The toggle's state is written back into postJsonFlag in the same expression, which then
		// picks the JSON area or the field list.
		if( postJsonFlag = GUILayout.Toggle( postJsonFlag, " Post In JSON" ) )
		{
			GUI.SetNextControlName ("postJson");
			postJSON = GUILayout.TextArea( postJSON );
			// Draws a gray hint over the empty text area while it is not focused.
			if( GUI.GetNameOfFocusedControl() != "postJson" && postJSON == string.Empty )
			{
				GUI.Label (GUILayoutUtility.GetLastRect(), " Type JSON here...", placeholderStyle);
			}
		}
		else
		{
			int n=0;
			foreach( var field in this.postData )
			{
				GUILayout.BeginHorizontal();
				field.key = GUILayout.TextField( field.key, GUILayout.Width( 200.0f ) );
				field.value = GUILayout.TextField( field.value );
				if( GUILayout.Button("x", GUILayout.Width(20) ) )
				{
					// The loop exits right after RemoveAt, since continuing a foreach over a
					// changed List throws.
					this.postData.RemoveAt(n);
					break;
				}
				GUILayout.EndHorizontal();
				++n;
			}
			GUILayout.Space(5);
			if( GUILayout.Button("Add a field", GUILayout.Width(120) ) )
			{
				this.postData.Add(new PostField());
			}
		}


		GUILayout.Space(10);
		GUILayout.Label( "Result:" );
		scrollPosition = GUILayout.BeginScrollView( scrollPosition, grayStyle, GUILayout.MinHeight(100.0f), GUILayout.MaxHeight(440.0f) );
		GUILayout.TextArea( output, whiteStyle );
		GUILayout.EndScrollView();

		GUILayout.Space(10);
		if( GUILayout.Button("Clear", GUILayout.Width(120) ) )
		{
			output = string.Empty;
		}
		GUILayout.EndArea();
	}

	private bool _EnterKey()
	{
		Event e = Event.current;
		return e != null && e.keyCode == KeyCode.Return && e.type == EventType.KeyUp;
	}

	void Go()
	{
		if( postJsonFlag )
		{
			// post in json
			CWebService.Request(webAPI,
				postJSON,
				System.Guid.NewGuid().ToString(),
                delegate(CWebServiceResult result)
                {
					// Replaces the previous output with the reply as pretty-printed JSON.
					output = result.jsonValue.PrettyPrint();
				});
		}
		else
		{
			// post in normal
			var post = new Dictionary<string, object>();
			// Empty keys are sent too, and a repeated key keeps its last value.
			postData.ForEach( delegate(PostField field){
				post[field.key] = field.value;
			});
			CWebService.Request(webAPI,
				post,
				System.Guid.NewGuid().ToString(),
				delegate(CWebServiceResult result){
					output = result.jsonValue.PrettyPrint();
				});
		}
	}

}
