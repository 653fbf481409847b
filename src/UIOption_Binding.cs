using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Account binding window; callback gets whether the binding succeeded. The guest account is
/// bound to the Google account that signs in, through the portal.
/// </summary>
public class UIOption_Binding : CUIWindow
{
    public System.Action<bool> callback;
    public UIButton CloseBtn;
    public UIButton GoogleBtn;

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIOption_Binding";
    }

    public override void Initialize()
    {
        CloseBtn.onClick.Add(new EventDelegate(() =>
        {
            OnUndo();
        }));
        GoogleBtn.onClick.Add(new EventDelegate(() =>
        {
            GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(_OnSignIn);
        }));
    }

    // Signed in, the portal binds the Google account to the one logged in; else the sign-in's
    // failure is said as the login screen says it (LS138).
    private void _OnSignIn(bool success)
    {
        if (!success)
        {
            Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("LS138"), null);
            _Done(false);
            return;
        }
        Dictionary<string, string> post = new Dictionary<string, string>
        {
            { "type", ((int)LoginKind.Google).ToString() },
            { "username", GooglePlayGames.PlayGamesPlatform.Instance.localUser.id + "@googlelogin" },
        };
        CUIWebService.RequestWithConnectUI("bindaccount", MiniJSON.Json.Serialize(post), true, true, (result) =>
        {
            Singleton<Main>.Instance.HasAccountBind = result.jsonValue.Get<bool>("HasAccountBind", false);
            Singleton<Main>.Instance.AllAccountBind = result.jsonValue.Get<bool>("AllAccountBind", false);
            _Done(Singleton<Main>.Instance.HasAccountBind);
        }, (error) => _Done(false), WebService.CWebService.Option.Portal);
    }

    private void _Done(bool success)
    {
        if (callback != null)
        {
            callback(success);
        }
    }

    public override bool OnUndo()
    {
        OnClose();
        return true;
    }
}
