/*
 * Registers an Android device for server push notifications and then reports the registration to a
 * backend. One instance persists across scenes: Instance finds an existing one or creates one, and
 * Awake keeps the first and destroys later copies. Register tells the Java plugin which object and
 * method to call back. When the id arrives, it is stored and the Upload coroutine posts it with
 * app and device details to NOTI_SERVER_HOST, then logs the outcome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RemoteNotification : MonoBehaviour
{
    const string SERVER_NOTIFICATION_REGISTRATION_CLASS_NAME = "com.QualeZa.UnityPlugin.ServerPushNotification.ISGCMRegistration";

    public string AppName = "com.QualeZa.M2Hero";
    public string APPLICATION_SENDER_ID = "YOUR_GCM_SENDER_ID";
    public string NOTI_SERVER_HOST = "http://push-backend.example/android/register.php";

    string m_Regid = string.Empty;
    string m_appid = "InfinityDungeon";
    public string Host = "game-server.example";

    private static RemoteNotification mInstance = null;
    /// <summary>
    /// Unlike Instance, reading this never creates an object.
    /// </summary>
    public static bool isActive
    {
        get { return mInstance != null; }
    }
    public static RemoteNotification Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(RemoteNotification)) as RemoteNotification;
                if (mInstance == null)
                {
                    GameObject go = new GameObject("__RemoteNotification__");
                    DontDestroyOnLoad(go);
                    mInstance = go.AddComponent<RemoteNotification>();
                }
            }
            return mInstance;
        }
    }

    void Awake()
    {
        if (mInstance == null)
        {
            mInstance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            // Destroys the duplicate's whole GameObject, along with any other components on it.
            Destroy(this.gameObject);
        }
    }

    void OnEnable()
    {
        if (mInstance == null)
        {
            mInstance = this;
        }
    }

    void OnDestroy()
    {
        // Only the registered instance clears the slot, so destroying a duplicate leaves the kept
        // instance in place.
        if (mInstance == this)
        {
            mInstance = null;
        }
    }

    public void Register()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaObject plugin = new AndroidJavaObject(SERVER_NOTIFICATION_REGISTRATION_CLASS_NAME);
            // The plugin sends the registration id back by object name and method name.
            plugin.Set<string>("sUnityCallBackObjectName", gameObject.name);
            plugin.Set<string>("sFnOnFinishRegName", "OnReceiveRegistrationID");

            Debug.Log("Send Registration");
            plugin.Call("Registar", new object[] { APPLICATION_SENDER_ID });
        }
    }

    IEnumerator Upload()
    {
        WWWForm form = new WWWForm();

        form.AddField("task", "register");
        form.AddField("appid", m_appid);
        form.AddField("appname", AppName);
        form.AddField("appversion", ServerInterface.Version());
        form.AddField("regid", m_Regid);
        form.AddField("deviceuid", Main.Instance.GetMachineID());
        form.AddField("devicename", SystemInfo.deviceName);
        form.AddField("deviceversion", SystemInfo.operatingSystem);
        form.AddField("language", ServerInterface.GetLanguage());
        form.AddField("pushalert", "1");

        WWW web = new WWW(NOTI_SERVER_HOST, form);

        // Polls every two seconds, so completion can be noticed up to two seconds late.
        while (!web.isDone)
        {
            yield return new WaitForSeconds(2f);
        }
        // A null or empty error counts as success.
        var result = string.IsNullOrEmpty(web.error) ? ("RemoteNotification Send Register Success : " + web.text) : ("RemoteNotification Send Register Error :" + web.error);

        Debug.Log(result);
    }

    void OnReceiveRegistrationID(string sRegistrationID)
    {
        Debug.Log("Receive Registration ID: " + sRegistrationID);
        m_Regid = sRegistrationID;
        // Starts the coroutine by name; Upload reads the m_Regid value set just before.
        StartCoroutine("Upload");
    }
}
