/*
 * Drives a full-screen overlay page whose contents prefab is faded by one TweenAlpha component
 * kept in hideTween. Show creates the panel under the top page if there is none and loads the
 * contents once. FakeHiding destroys the contents, so the next Show loads them again. FadeIn,
 * FadeOut and SetAlpha each destroy the previous tween and add a new one to the contents, so they
 * need Show to have run first. currentAlpha records where a finished tween ended, so SetAlpha can
 * start from it. SetAlpha can also move the page, and it stores a closure that ResetAlpha runs
 * once to fade the page out and put it back.
 */
using System;
using UnityEngine;

public class HUDBlackPage : UIPageManager.UIPage
{
    public GameObject panel;

    public GameObject contents;

    private UIPageManager manager;

    public bool IsFading;

    public TweenAlpha hideTween;

    /// <summary>
    /// Set only in tween finish callbacks, so it holds the end value of the last tween that
    /// completed.
    /// </summary>
    private float currentAlpha;

    /// <summary>
    /// The undo step built by SetAlpha and used by ResetAlpha. A second SetAlpha replaces it, so
    /// the restore uses the parent, depth and order captured at the latest call.
    /// </summary>
    private Action resetAlpha;

    public override string Name
    {
        get
        {
            return "HUDBlackPage";
        }
    }

    public override UIPanel PagePanel
    {
        get
        {
            return this.panel.GetComponent<UIPanel>();
        }
    }

    public override void Show(GameObject topPage)
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }
        // The panel is created on the first Show that has a top page; later calls reuse it.
        if (this.panel == null && topPage != null)
        {
            this.panel = NGUITools.AddChild(topPage);
            this.panel.name = "HUDBlackPagePanel";
            this.panel.AddComponent<UIPanel>();
        }
        // The contents load only once; FakeHiding clears this field so the next Show loads a fresh
        // copy.
        if (this.contents != null)
        {
            return;
        }
        this.contents = NGUITools.AddChild(this.panel, Resources.Load("UILocal/Prefabs/HUDBlackPageContents") as GameObject);
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        this.Show(topPage.gameObject);
    }

    public override void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public override void FakeHiding()
    {
        UnityEngine.Object.Destroy(this.contents);
        this.contents = null;
    }

    public void FadeIn(Action fadeIn)
    {
        if (this.hideTween)
        {
            UnityEngine.Object.Destroy(this.hideTween);
        }
        // Needs the contents created by Show; after FakeHiding the field is null.
        this.hideTween = this.contents.AddComponent<TweenAlpha>();
        this.hideTween.duration = 0.5f;
        this.hideTween.from = 0f;
        this.hideTween.to = 1f;
        this.IsFading = true;
        // IsFading stays true until this callback, which runs the caller's action before clearing
        // the flag.
        this.hideTween.SetOnFinished(delegate
        {
            if (fadeIn != null)
            {
                fadeIn();
            }
            this.IsFading = false;
            this.currentAlpha = 1f;
        });
        this.hideTween.PlayForward();
    }

    public void FadeOut(Action fadeOut)
    {
        if (this.hideTween)
        {
            UnityEngine.Object.Destroy(this.hideTween);
        }
        this.hideTween = this.contents.AddComponent<TweenAlpha>();
        this.hideTween.duration = 1f;
        this.hideTween.from = 1f;
        this.hideTween.to = 0f;
        this.hideTween.enabled = true;
        this.IsFading = true;
        this.hideTween.SetOnFinished(delegate
        {
            if (fadeOut != null)
            {
                fadeOut();
            }
            this.IsFading = false;
            this.currentAlpha = 0f;
        });
        this.hideTween.PlayForward();
    }

    private void managerPopPage()
    {
        this.manager.PopPage();
    }

    /// <summary>
    /// Runs the stored undo once and then clears it; if SetAlpha was never called, this does
    /// nothing.
    /// </summary>
    public void ResetAlpha()
    {
        if (this.resetAlpha != null)
        {
            this.resetAlpha();
            this.resetAlpha = null;
        }
    }

    /// <summary>
    /// A depth of -1 or a SortOrder of 5 keeps the panel's current value, so this call cannot force
    /// the sorting order to 5.
    /// </summary>
    public void SetAlpha(float alpha, Transform newParent = null, int depth = -1, int SortOrder = 5)
    {
        // These are captured before anything changes, so the reset closure can restore them.
        Transform origParnet = base.transform.parent;
        int origDepth = this.PagePanel.depth;
        int origSortorder = this.PagePanel.sortingOrder;
        // Fades from the current alpha to zero over 0.1s, then restores the parent, the local
        // transform, the depth and the sorting order.
        this.resetAlpha = delegate
        {
            if (this.hideTween)
            {
                UnityEngine.Object.Destroy(this.hideTween);
            }
            this.hideTween = this.contents.AddComponent<TweenAlpha>();
            this.hideTween.duration = 0.1f;
            this.hideTween.from = this.currentAlpha;
            this.hideTween.to = 0f;
            this.IsFading = true;
            this.hideTween.SetOnFinished(delegate
            {
                this.IsFading = false;
                this.currentAlpha = alpha;
                base.transform.parent = origParnet;
                base.transform.localPosition = Vector3.zero;
                base.transform.localRotation = Quaternion.identity;
                base.transform.localScale = Vector3.one;
                this.PagePanel.depth = origDepth;
                this.PagePanel.sortingOrder = origSortorder;
            });
            this.hideTween.PlayForward();
        };
        if (newParent != null)
        {
            base.transform.parent = newParent;
            base.transform.localPosition = Vector3.zero;
            base.transform.localRotation = Quaternion.identity;
            base.transform.localScale = Vector3.one;
        }
        if (depth != -1)
        {
            this.PagePanel.depth = depth;
        }
        if (SortOrder != 5)
        {
            this.PagePanel.sortingOrder = SortOrder;
        }
        if (this.hideTween)
        {
            UnityEngine.Object.Destroy(this.hideTween);
        }
        // Example: with currentAlpha 0 and alpha 0.6, the page fades from 0 to 0.6 over 0.1s and
        // records 0.6 when done.
        this.hideTween = this.contents.AddComponent<TweenAlpha>();
        this.hideTween.duration = 0.1f;
        this.hideTween.from = this.currentAlpha;
        this.hideTween.to = alpha;
        this.IsFading = true;
        this.hideTween.SetOnFinished(delegate
        {
            this.IsFading = false;
            this.currentAlpha = alpha;
        });
        this.hideTween.PlayForward();
    }
}
