/*
 * Lazily creates a persistent InMobiAD singleton and, on Android, initializes the InMobi SDK with
 * the current activity. Instance makes sure an "InMobiPrefab" object carrying InMobiADPlugin
 * exists. It then reuses or creates an "InMobiAD" GameObject that survives scene loads and
 * attaches the component there.
 */
using UnityEngine;

public class InMobiAD : MonoBehaviour {

	private static AndroidJavaClass _InMobi;
	private static InMobiAD m_Instance;
	private static GameObject m_ObjAttached;
	private static AndroidJavaObject currentActivity = null;

	public static InMobiAD Instance
	{
		get
		{
			if (m_Instance == null)
			{ 
				GameObject _objPrefab = GameObject.Find("InMobiPrefab");
				if(_objPrefab == null)
				{
					GameObject _PrefabInstance =  new GameObject ("InMobiPrefab");
					_PrefabInstance.AddComponent<InMobiADPlugin>();
					GameObject.DontDestroyOnLoad(_PrefabInstance);
				}

				if(m_ObjAttached == null)
				{
					GameObject _ObjGlobal = GameObject.Find("InMobiAD");
					if(_ObjGlobal != null)
					{
						m_ObjAttached = _ObjGlobal;
					}
					else
					{
						m_ObjAttached = new GameObject ("InMobiAD");
						GameObject.DontDestroyOnLoad(m_ObjAttached);
					}
				}

				Debug.Log("***** Create InMobiAD GameObject *****");
				// AddComponent runs Awake at once, so SDK initialization happens on the first
				// access to Instance.
				m_Instance = m_ObjAttached.AddComponent<InMobiAD>();
			}
			return m_Instance;
		}
	}

	public static void Initialize()
	{
		// Reading Instance does the work; the check only uses Unity's object truth test.
		if(Instance)
		{
			Debug.Log(" InMobi Initialize() ");
		}
	}





	void Awake()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			if(Application.platform == RuntimePlatform.Android)
			{
				// The current thread is attached to the JVM before the JNI calls below.
				AndroidJNI.AttachCurrentThread();
			}

			Debug.Log("Start UnityEngine.AndroidJNI.AttachCurrentThread(); InMobi");
			
			AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");

			//! Init InMobi Ads
			_InMobi = new AndroidJavaClass("com.inmobi.commons.InMobi");
			string accountID = "YOUR_INMOBI_ACCOUNT_ID";

			_InMobi.CallStatic("initialize", currentActivity, accountID);
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer){

		}
	}
	
	void Start()
	{

	}
}

class InMobiADPlugin : MonoBehaviour
{

}
