using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using WebService;

/// <summary>
/// Game-server requests with the connecting indicator of CUIManager. A request whose connection
/// fails, when asked to reconnect, waits in the send list and is sent again when the reconnect
/// dialog closes.
/// </summary>
public static class CUIWebService
{
    private class SendInfo
    {
        public string url;
        public string json;
        public bool showConnect;
        public float connectDelay;
        public string connectText;
        public bool reconnect;
        public Action<CWebServiceResult> callback;
        public Action<int> onError;
        public Action onTimeout;
        public object[] userData;
    }

    private static List<SendInfo> s_SendList = new List<SendInfo>();

    /// <summary>
    /// Forgets the requests waiting to be sent again.
    /// </summary>
    public static void InitSendList()
    {
        s_SendList.Clear();
    }

    /// <summary>
    /// isLockScreen shows the connecting indicator at once; isCheckSum checks the connection, and a
    /// failed one opens the reconnect dialog, which sends again. A reply whose "error" is not 0
    /// goes to onError, when given, instead of callback.
    /// </summary>
    public static void RequestWithConnectUI(string url, string json, bool isLockScreen, bool isCheckSum, Action<CWebServiceResult> callback = null, Action<int> onError = null, params object[] userData)
    {
        _Send(new SendInfo { url = url, json = json, showConnect = isLockScreen, reconnect = isCheckSum, callback = callback, onError = onError, userData = userData });
    }

    /// <summary>
    /// As above, with the indicator's text.
    /// </summary>
    public static void RequestWithConnectUI(string url, string json, bool isLockScreen, string connectText, bool isCheckSum, Action<CWebServiceResult> callback = null, Action<int> onError = null, params object[] userData)
    {
        _Send(new SendInfo { url = url, json = json, showConnect = isLockScreen, connectText = connectText, reconnect = isCheckSum, callback = callback, onError = onError, userData = userData });
    }

    /// <summary>
    /// The connecting indicator shows after connectDelay seconds, unless the reply came first;
    /// connect checks the connection as isCheckSum does.
    /// </summary>
    public static void RequestWithConnectUI(string url, string json, float connectDelay = 0f, bool connect = true, Action<CWebServiceResult> callback = null, Action<int> onError = null, params object[] userData)
    {
        _Send(new SendInfo { url = url, json = json, showConnect = true, connectDelay = connectDelay, reconnect = connect, callback = callback, onError = onError, userData = userData });
    }

    /// <summary>
    /// A failed connection calls onTimeout when given, which then closes the indicator itself.
    /// </summary>
    public static void RequestWithConnectUI(string url, string json, float connectDelay, ReconnectType reconnect, Action<CWebServiceResult> callback, Action<int> onError, Action onTimeout)
    {
        _Send(new SendInfo { url = url, json = json, showConnect = true, connectDelay = connectDelay, reconnect = reconnect == ReconnectType.ReconnectWithUI, callback = callback, onError = onError, onTimeout = onTimeout });
    }

    private static void _Send(SendInfo info)
    {
        if (info.showConnect)
        {
            Singleton<CUIManager>.Instance.UIConnect(info.url, info.connectDelay, info.connectText);
        }
        CWebService.Request(info.url, info.json, Guid.NewGuid().ToString(), result => _OnResult(info, result), info.userData);
    }

    private static void _OnResult(SendInfo info, CWebServiceResult result)
    {
        if (result.IsError)
        {
            if (info.onTimeout != null)
            {
                info.onTimeout();
                return;
            }
            if (info.showConnect)
            {
                Singleton<CUIManager>.Instance.CloseConnect(info.url);
            }
            if (info.reconnect)
            {
                s_SendList.Add(info);
                Singleton<CUIManager>.Instance.UIReconnect(_SendAgain);
                return;
            }
        }
        else if (info.showConnect)
        {
            Singleton<CUIManager>.Instance.CloseConnect(info.url);
        }

        if (!result.IsError && result.ResultCode != 0 && info.onError != null)
        {
            info.onError(result.ResultCode);
            return;
        }
        if (info.callback != null)
        {
            info.callback(result);
        }
    }

    private static void _SendAgain()
    {
        List<SendInfo> list = new List<SendInfo>(s_SendList);
        s_SendList.Clear();
        foreach (SendInfo info in list)
        {
            _Send(info);
        }
    }

    /// <summary>
    /// Runs fn when the device has a connection, else opens the reconnect dialog and checks again
    /// when it closes.
    /// </summary>
    public static void CheckConnect(Action fn)
    {
        if (CWebCommon.IsConnectedToInternet)
        {
            fn();
        }
        else
        {
            Singleton<CUIManager>.Instance.UIReconnect(() => CheckConnect(fn));
        }
    }

    /// <summary>
    /// Fetches a text file. Its bytes are read as UTF-16 unless a byte order mark says otherwise.
    /// </summary>
    public static void RequestTextUnicode(string url, bool showConnect, Action<string> onText, Action<string> onError = null, string connectText = null)
    {
        _Get(url, showConnect, connectText, http =>
        {
            using (StreamReader reader = new StreamReader(new MemoryStream(http.ResponseBytes), Encoding.Unicode, true))
            {
                onText(reader.ReadToEnd());
            }
        }, onError);
    }

    /// <summary>
    /// Fetches a picture; one that cannot be read is an error.
    /// </summary>
    public static void RequestTexture(string url, bool showConnect, Action<Texture> onTexture, Action<string> onError = null)
    {
        _Get(url, showConnect, null, http =>
        {
            Texture2D texture = new Texture2D(2, 2);
            if (texture.LoadImage(http.ResponseBytes))
            {
                onTexture(texture);
            }
            else if (onError != null)
            {
                onError("Not a picture: " + url);
            }
        }, onError);
    }

    private static void _Get(string url, bool showConnect, string connectText, Action<Web.BaseHttp> onLoaded, Action<string> onError)
    {
        if (showConnect)
        {
            Singleton<CUIManager>.Instance.UIConnect(url, 0f, connectText);
        }
        Web.Http.Request(typeof(Web.WWWHttp), "GET", url, new Dictionary<string, object>(), string.Empty, true, http =>
        {
            if (showConnect)
            {
                Singleton<CUIManager>.Instance.CloseConnect(url);
            }
            if (http.exception != null || http.ResponseBytes == null)
            {
                if (onError != null)
                {
                    onError(http.exception != null ? http.exception.Message : "No response");
                }
                return;
            }
            onLoaded(http);
        }, null);
    }
}
