/*
 * Shows the game's announcement posts one at a time. Initialize copies the player's active posts,
 * and SettingUI reads that list to show the first one, wire the buttons and restore the
 * don't-show-again toggle from PlayerPrefs. setPost swaps in the post's web image and points the
 * view button at an external URL or at a game window named by the post. The arrows cycle through
 * posts with wrap-around. In first mode, closing instead steps through up to three posts with a
 * shrink-and-grow tween before the window really closes and the close callback runs.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

public class UIGamePost : CUIWindow
{
    public UIButton WebView_Btn;
    public UIButton Show_Btn;
    public UIButton Close_Btn;
    public GameObject confirm;
    public UITexture Post_Icon;

    /// <summary>
    /// Mirrors the per-player Firstlogin flag in PlayerPrefs; the confirm mark is shown while it is
    /// true.
    /// </summary>
    private bool show_bool = false;
    private Action callback;
    private GamePost post;

    public UIButton lBtn;
    public UIButton rBtn;

    /// <summary>
    /// Unbounded step counter; getIndex wraps it into the list.
    /// </summary>
    private int postindex = 0;
    private int postCount = 0; 

    /// <summary>
    /// In first mode the arrows are hidden and closing steps through posts through fakeClose.
    /// </summary>
    private bool first = false;

    /// <summary>
    /// Only posts active when Initialize ran are kept; this is a separate list from the player's.
    /// </summary>
    List<GamePost> gamePostList = new List<GamePost>();

    public override void Initialize()
    {
        if (Singleton<MainPlayer>.Instance.GamePostCount() > 0)
        {
            for (int i = 0; i < Singleton<MainPlayer>.Instance.gamePostList.Count; i++)
            {
                if (Singleton<MainPlayer>.Instance.gamePostList[i].IsActive())
                {
                    gamePostList.Add(Singleton<MainPlayer>.Instance.gamePostList[i]);
                }
            }
           
        }
    }

    private int getIndex()
    {
        int index = 0;
        // C# remainder keeps the dividend's sign, so negatives get postCount added: with 3 posts,
        // postindex -1 gives 2 and 4 gives 1. postCount must be nonzero here.
        index = Mathf.Abs(postindex % postCount >= 0 ? postindex % postCount : postindex % postCount + postCount);
        return index;
    }

    private void onLBtn()
    {
        postindex--;
        post = gamePostList[getIndex()];
        setPost();
    }

    private void onRBtn()
    {
        postindex++;
        post = gamePostList[getIndex()];
        setPost();
    }

    private void setPost()
    {
        // An empty image URL keeps the previous picture; otherwise the old web texture is released
        // and the icon hidden until the new one loads, then shown 0.1 seconds later.
        if (!string.IsNullOrEmpty(post.Text_Url))
        {
            CommonData.Instance.RemoveWebTexture(Post_Icon.mainTexture);
            Post_Icon.enabled = false;
            CommonData.Instance.LoadWebTexture(post.Text_Url, post.EndTime, (pic) =>
            {
                Post_Icon.mainTexture = pic;
                StartCoroutine(wait(() =>
                    {
                        Post_Icon.enabled = true;
                    }, 0.1f)); 
            });
        }
        // Cleared so each redraw leaves one handler bound to the current post.
        WebView_Btn.onClick.Clear();
        WebView_Btn.onClick.Add(new EventDelegate(() =>
        {
            // Every click logs an analytics event first; a URL containing http then opens
            // externally and skips the window lookup.
            GALVOTIXPlugin.Instance.sendGATrackEvent("GamePost", "14. GamePostClick", null, 0, false, false, 0, null);
            //========================= 網站連結 =========================
            if (post.Url.Contains("http"))
            {
                Application.OpenURL(post.Url);
                return;
            }
            //========================= 商店 ========================================
            UIWindowType type = UIWindowType.None;
            // Exact, case-sensitive names map to window types, checked in order.
            if (post.Url == "Store")
            {
                type = UIWindowType.Store;
            }
                //========================= 商店物品 =========================
            else if (post.Url == "Shop_Normal")
            {
                type = UIWindowType.Shop_Normal;
            }
            else if (post.Url == "Shop_PVP")
            {
                type = UIWindowType.Shop_PVP;
            }
            else if (post.Url == "Shop_Guild")
            {
                type = UIWindowType.Shop_Guild;
            }
            else if (post.Url == "Shop_Expedition")
            {
                type = UIWindowType.Shop_Expedition;
            }
            else if (post.Url == "Shop_Black")
            {
                type = UIWindowType.Shop_Black;
            }
            else if (post.Url == "Shop_Gacha")
            {
                type = UIWindowType.Shop_Gacha;
            }
                //========================= 抽卡 =========================
            else if (post.Url == "Gacha")
            {
                type = UIWindowType.Gacha;
            }
            else if (post.Url == "GoldHand")
            {
                type = UIWindowType.GoldHand;
            }
                //========================= 關卡 =========================
            else if (post.Url == "PVP")
            {
                type = UIWindowType.PVP;
            }
            else if (post.Url == "Cave")
            {
                type = UIWindowType.Cave;
            }
            else if (post.Url == "Battle")
            {
                type = UIWindowType.Battle;
            }
            else if (post.Url == "Battle_Elite")
            {
                type = UIWindowType.Battle_Elite;
            }
            else if (post.Url == "Expedition")
            {
                type = UIWindowType.Expedition;
            }
            else if (post.Url == "Guild")
            {
                type = UIWindowType.Guild;
            }
                //========================= 其他 =========================
            else if (post.Url == "Enchance")
            {
                type = UIWindowType.Enchance;
            }
            else if (post.Url == "AramRank")
            {
                type = UIWindowType.AramRank;
            }
            else if (post.Url == "AramGuild")
            {
                type = UIWindowType.AramGuild;
            }
            else if (post.Url == "FormationPVP")
            {
                type = UIWindowType.FormationPVP;
            }
            else if (post.Url == "RuneFight")
            {
                type = UIWindowType.RuneFight;
            }
            else if (post.Url == "Relic")
            {
                type = UIWindowType.Relic;
            }
            else if (post.Url == "Rune")
            {
                type = UIWindowType.Rune;
            }
            else if (post.Url == "Chessbaord")
            {
                type = UIWindowType.Chessbaord;
            }
            else if (!string.IsNullOrEmpty(post.Url))
                type = (UIWindowType)(int.Parse(post.Url));
            // Any other non-empty URL is parsed as the enum's integer value, so a non-numeric one
            // makes int.Parse throw; an empty URL opens type None.
            Singleton<CUIManager>.Instance.ShowWindowByType(type);
        }));
    }

    /// <summary>
    /// Opens the formation PVP window and hands it the log list if the window loaded.
    /// </summary>
    private void onPVP9(List<object> loglist)
    {
        GameObject _obj = Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/PVP/UIFormationPVP", true, true, true, false);
        if (_obj != null)
        {
            var view = _obj.GetComponent<UIFormationPVP>();
            view.SettingUI(loglist);
        }
    }

    /// <summary>
    /// fnClose runs whenever this window closes for real, including at once when there are no
    /// posts.
    /// </summary>
    public void SettingUI(System.Action fnClose, bool m_First = false)
    {
        first = m_First;
        callback = fnClose;
        Singleton<MainPlayer>.Instance.todayGamePost = true;
        // The key is per player; a stored 1 shows the confirm mark, any other number hides it, and
        // with no key the defaults stay.
        if (PlayerPrefs.HasKey("Firstlogin" + Singleton<Main>.Instance.PlayerUniqueLabel))
        {
            int firstlogin = System.Convert.ToInt32 (PlayerPrefs.GetString("Firstlogin" + Singleton<Main>.Instance.PlayerUniqueLabel));
            if (firstlogin == 1)
            {
                show_bool = true;
                confirm.SetActiveSafe(true);
            }
            else
            {
                show_bool = false;
                confirm.SetActiveSafe(false);
            }
            
        }

        if (Singleton<MainPlayer>.Instance.GamePostCount() > 0)
        {
            postCount = gamePostList.Count;
            post = gamePostList[0];
                setPost();
        }
        else
        {
            OnClose();
            if (callback != null)
            {
                callback();
            }
        }
        // With one post or in first mode the arrows are hidden.
        if (postCount == 1 || first)
        {
            lBtn.gameObject.SetActiveSafe(false);
            rBtn.gameObject.SetActiveSafe(false);
        }
        Show_Btn.onClick.Clear();
        Show_Btn.onClick.Add(new EventDelegate(() =>
        {
            // Each toggle rewrites and saves the per-player flag as 1 or 0.
            show_bool = !show_bool;
            confirm.SetActiveSafe(show_bool);

            if (show_bool)
                PlayerPrefs.SetString("Firstlogin" + Singleton<Main>.Instance.PlayerUniqueLabel, System.Convert.ToString(1));
            else
                PlayerPrefs.SetString("Firstlogin" + Singleton<Main>.Instance.PlayerUniqueLabel, System.Convert.ToString(0));

            PlayerPrefs.Save();
        }));
        Close_Btn.onClick.Clear();
        if (first)
        {
            Close_Btn.onClick.Add(new EventDelegate(fakeClose));
        }
        else
        {
            Close_Btn.onClick.Add(new EventDelegate(() =>
            {
                OnClose();
                if (callback != null)
                {
                    callback();
                }
            }));
        }

        lBtn.onClick.Add(new EventDelegate(onLBtn));
        rBtn.onClick.Add(new EventDelegate(onRBtn));
    }
    /// <summary>
    /// Closes for real once the current post is the last or postindex has reached 2; otherwise it
    /// shrinks the window to zero in 0.3 seconds, moves to the next post, and on finish grows it
    /// back and calls setPost. With 5 posts, indexes 0 and 1 step on and index 2 closes, so three
    /// posts are seen; with 2 posts, one step then close.
    /// </summary>
    private void fakeClose()
    {
        if (postindex + 1 >= postCount || postindex >= 2)
        {
            OnClose();
            if (callback != null)
            {
                callback();
            }
        }
        else
        {
            tweenScale.duration = 0.3f;
            tweenScale.from = this.gameObject.transform.localScale;
            tweenScale.onFinished.Clear();
            // The handler clears itself first, so the grow tween that follows finishes with no
            // handler attached.
            tweenScale.AddOnFinished(new EventDelegate(()=>
                {
                    tweenScale.onFinished.Clear();
                    tweenScale.from = this.gameObject.transform.localScale;
                    tweenScale.to = Vector3.one;
                    if (this.gameObject.transform.localScale != Vector3.one)
                    {
                        tweenScale.ResetToBeginning();
                        tweenScale.enabled = true;
                        setPost();
                    }
                }));
            tweenScale.to = Vector3.zero;
            tweenScale.ResetToBeginning();
            tweenScale.enabled = true;
            // The next post is chosen before the shrink runs; setPost only draws it when the grow
            // begins.
            postindex++;
            post = gamePostList[getIndex()];
        }
    }
    public override string GetPath()
    {
        return "UILocal/Prefabs/UIGamePost";
    }
    /// <summary>
    /// The back action behaves like the close button: fakeClose in first mode, otherwise close and
    /// callback.
    /// </summary>
    public override bool OnUndo()
    {
        if (first)
        {
            fakeClose();
        }
        else
        {
            OnClose();
            if (callback != null)
            {
                callback();
            }
        }
        return true;
    }
    /// <summary>
    /// Releases the loaded web texture through CommonData before the base teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        CommonData.Instance.RemoveWebTexture(Post_Icon.mainTexture);
        base.OnDestroy();
    }
    /// <summary>
    /// Runs action after wait seconds of scaled time; setPost uses it to delay showing the icon.
    /// </summary>
    private IEnumerator wait(Action action, float wait)
    {
       
        yield return new WaitForSeconds(wait);

        if (action != null)
        {
            action();
        }
    }
}
