using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Behaviour that stays across scene loads and runs calls later: after one frame, at the end of
/// the frame, or after a delay. Every daemon sits on the one game object "#Daemon", which the
/// browser's messages are sent to.
/// </summary>
public class CDaemon : MonoBehaviour
{
    public const string DaemonName = "#Daemon";

    private static GameObject s_DaemonObject;
    private static CDaemon s_Runner;
    private static Action s_OnGUIOnce;

    /// <summary>
    /// Runs once, at the next OnGUI of the daemon object.
    /// </summary>
    public static Action onGUIOnce
    {
        get { return s_OnGUIOnce; }
        set
        {
            s_OnGUIOnce = value;
            if (value != null && s_Runner == null)
            {
                s_Runner = DaemonObject.AddComponent<CDaemon>();
            }
        }
    }

    protected static GameObject DaemonObject
    {
        get
        {
            if (s_DaemonObject == null)
            {
                s_DaemonObject = new GameObject(DaemonName);
                DontDestroyOnLoad(s_DaemonObject);
            }
            return s_DaemonObject;
        }
    }

    private static CDaemon Runner
    {
        get
        {
            if (s_Runner == null)
            {
                s_Runner = DaemonObject.AddComponent<CDaemon>();
            }
            return s_Runner;
        }
    }

    public static void CallAfterOneFrame(Action fn)
    {
        Runner.StartCoroutine(_AfterOneFrame(fn));
    }

    public static void CallOnFrameEnd(Action fn)
    {
        Runner.StartCoroutine(_OnFrameEnd(fn));
    }

    public static void DelayCall(float seconds, Action fn)
    {
        Runner.StartCoroutine(_AfterDelay(seconds, fn));
    }

    private static IEnumerator _AfterOneFrame(Action fn)
    {
        yield return null;
        fn();
    }

    private static IEnumerator _OnFrameEnd(Action fn)
    {
        yield return new WaitForEndOfFrame();
        fn();
    }

    private static IEnumerator _AfterDelay(float seconds, Action fn)
    {
        yield return new WaitForSeconds(seconds);
        fn();
    }

    private void OnGUI()
    {
        // Daemons of other types have this OnGUI too, or one of their own; only the runner fires.
        if (this == s_Runner && s_OnGUIOnce != null)
        {
            Action fn = s_OnGUIOnce;
            s_OnGUIOnce = null;
            fn();
        }
    }
}

/// <summary>
/// The one daemon of type T, added to "#Daemon" on first use.
/// </summary>
public class CDaemon<T> : CDaemon where T : MonoBehaviour
{
    private static T s_Instance;

    public static T Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = DaemonObject.GetComponent<T>();
                if (s_Instance == null)
                {
                    s_Instance = DaemonObject.AddComponent<T>();
                }
            }
            return s_Instance;
        }
    }

    public static T Create()
    {
        return Instance;
    }
}
