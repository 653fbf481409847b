/*
 * Connects Unity to an Android Java plugin that checks and requests runtime permissions and checks
 * whether a package is installed. Requests go out through m_Plugin, and answers come back as
 * "key|value" strings to returnCode, which routes them to the check, request or package handlers.
 * permissioncheck sends one check per entry in permissionlist, and checkresult counts the answers.
 * Once every answer is in, checkresult either fires callback, reports through Checkcallback, or
 * starts asking for permissions in list order through getpermission and getpermissionreturn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PermissionCheckMediator : CDaemon<PermissionCheckMediator>
{
    /// <summary>
    /// Number of check answers received in the current round; checkresult compares it with
    /// permissionlist.Count to know when the round is complete.
    /// </summary>
    private int checknum;
    /// <summary>
    /// Index into permissionlist of the permission being requested; it advances only when a request
    /// is granted.
    /// </summary>
    private int requestnum;
    /// <summary>
    /// Set to true when any check answer in the round is false.
    /// </summary>
    private bool needrequest;
    private AndroidJavaObject m_Plugin = null;

    private List<string> permissionlist = new List<string>() { "android.permission.WRITE_EXTERNAL_STORAGE", "android.permission.GET_ACCOUNTS" };
    private Action<bool> _Checkcallback;
    /// <summary>
    /// In check-only mode, checkresult fires this only when some permission is missing, so it
    /// always receives true.
    /// </summary>
    public Action<bool> Checkcallback;
    private Action<bool> _Requestcallback;
    private Action<bool> _checkapkcallback;

    private bool _debug = true;

    public Action callback;

    public bool m_isApkIntall;

    /// <summary>
    /// Request attempts shared by all permissions and all rounds; each CallPermission uses one, and
    /// it is never refilled.
    /// </summary>
    private int checktime = 5;

    #region Interface
    /// <summary>
    /// Must run before any other call here, because CallPermission, CheckPermission and checkapk
    /// use m_Plugin, which only an Android device has. The callbacks are wired after the plugin block, so they
    /// are set even if plugin creation throws.
    /// </summary>
    public void Initialize()
    {
        string targetPlugin = "com.QualeZa.ExtendUtils.PermissionCheck";
        string sUnityCallBackObjectName = gameObject.name;

        if (m_Plugin == null && Application.platform == RuntimePlatform.Android)
        {
            try
            {
                m_Plugin = new AndroidJavaObject(targetPlugin);
                if (m_Plugin != null)
                {
                    Log("=> Initialize Success");

                    // Gives the plugin this object's name and the method name returnCode as the
                    // target for its answers.
                    m_Plugin.Call("SetRequestCallBack", new object[2] { sUnityCallBackObjectName, "returnCode" });
                }
                else
                    Log("=> Fail to Initialize");
            }
            catch (Exception e)
            {
                Log(e.ToString());
            }
        }
        _Checkcallback = new Action<bool>(checkresult);
        _Requestcallback = new Action<bool>(getpermissionreturn);
    }
    public void returnCode(string msg)
    {
        // Splits at the first "|", so "1|true" gives key "1" and val "true"; any later "|" stays
        // in val.
        int index = msg.IndexOf("|");
        if (index == -1)
        {
            // Parse Error
            Log("Parse Error => " + msg);
            return;
        }

        string key = msg.Substring(0, index);
        string val = msg.Substring(index + 1);

        if (key == "0")
            Log("SDK Set CallBack Success");
        if (key == "1")
        {
            // Only an exact "true" or "false" reaches the handler; any other value is ignored.
            if (val == "true")
            {
                if (_Checkcallback != null)
                    _Checkcallback(true);
            }
            else if (val == "false")
            {
                if (_Checkcallback != null)
                    _Checkcallback(false);
            }
        }
        if (key == "2")
        {
            // Convert.ToBoolean accepts "true" or "false" in any case and throws FormatException
            // for other text.
            var _resultBool = Convert.ToBoolean(val);
            if (_resultBool)
            {
                if (_Requestcallback != null)
                    _Requestcallback(true);
            }
            else
            {
                if (_Requestcallback != null)
                    _Requestcallback(false);
            }
        }

        if (key == "99")
        {
            Log("context = " + val);
            var _resultBool = Convert.ToBoolean(val);
            // Stored before the callback runs, so the callback can read m_isApkIntall.
            m_isApkIntall = _resultBool;
            if (_checkapkcallback != null)
                _checkapkcallback(_resultBool);
        }
    }
    public void CallPermission(string permission)
    {
        m_Plugin.Call("OnCall", permission);
    }
    public void CheckPermission(string permission)
    {
        // Only Android asks for permissions at run time; elsewhere each is held.
        if (Application.platform != RuntimePlatform.Android)
        {
            // Answers synchronously, so checkresult runs inside this call.
            _Checkcallback(true);
            return;
        }
        m_Plugin.Call("OnCheck", permission);
    }

    public void Log(string _Log)
    {
        if (_debug)
            Debug.Log(_Log);
    }

    /// <summary>
    /// 檢查 permissionlist 中所有權限，如未獲得則請求訪問
    /// </summary>
    public void permissioncheck(bool onlycheck = false)
    {

        // An empty list with no callback falls through, and the loop then sends nothing.
        if (permissionlist.Count == 0 && callback != null)
        {
            callback();
            return;
        }
        checkonly = onlycheck;
        checknum = 0;
        needrequest = false;
        foreach (string permission in permissionlist)
        {
            // Each check produces exactly one call to checkresult through returnCode or the
            // synchronous path.
            PermissionCheckMediator.Instance.CheckPermission(permission);
        }
    }

    bool checkonly = false;

    /// <summary>
    /// With two permissions answered true and then false, checknum becomes 2 and needrequest is
    /// true; a full run then requests index 0, and a check-only run calls Checkcallback(true).
    /// </summary>
    public void checkresult(bool _bool)
    {
        if (!_bool)
        {
            needrequest = true;
        }
        checknum++;
        if (checknum >= permissionlist.Count)
        {
            if (needrequest)
            {
                if (!checkonly)
                {
                    requestnum = 0;
                    getpermission();
                }else
                {
                    if (Checkcallback != null)
                        Checkcallback(needrequest);
                }
            }
            else
            {
                if (callback != null)
                    callback();
            }
        }
    }


    public void getpermission()
    {
        // Starting from 5, at most five requests are sent before this gives up and fires callback.
        if (checktime > 0)
        {
            checktime--;
            PermissionCheckMediator.Instance.CallPermission(permissionlist[requestnum]);
        }
        else
        {
            if (callback != null)
                callback();
        }
    }

    /// <summary>
    /// A refusal retries the same permission because requestnum does not change; a grant moves on.
    /// With two permissions granted in turn, requestnum goes 0 to 1, which requests the second,
    /// then 1 to 2, which fires callback.
    /// </summary>
    public void getpermissionreturn(bool _bool)
    {
        if (!_bool)
        {
            getpermission();
        }
        else
        {
            requestnum++;
            if (requestnum < permissionlist.Count)
            {
                this.getpermission();
            }
        }
        if (requestnum >= permissionlist.Count)
        {
            if (callback != null)
                callback();
        }
    }

    public void checkapk(Action<bool> _callback, string packagename = "com.google.android.play.games")
    {
        Log("check apk => " + packagename);
        _checkapkcallback = _callback;
        // Android apps are installed only on an Android device.
        if (Application.platform != RuntimePlatform.Android)
        {
            // Sends a made-up "99|false" through returnCode so that the stored flag and the
            // callback follow the same path as a real answer.
            returnCode("99|false");
            return;
        }
        m_Plugin.Call("OnCheckapk", packagename);
    }
    #endregion
}
