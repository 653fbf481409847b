using UnityEngine;

/// <summary>
/// Bottom page of a UIPageManager: the panel under all pages. It is never pushed or popped, so it
/// has nothing of its own to show or hide.
/// </summary>
public class RootPage : UIPageManager.UIPage
{
    public UIPanel rootPanel;

    public override string Name
    {
        get { return "_ROOT_"; }
    }

    public override UIPanel PagePanel
    {
        get { return rootPanel; }
    }

    public override void Show(UIPageManager.UIPage topPage)
    {
        // The root page stays as it is under the pages pushed over it.
    }

    public override void Show(GameObject topPage)
    {
        // The root page stays as it is under the pages pushed over it.
    }

    public override void Hide()
    {
        // The root page is never popped, so it is never hidden.
    }

    public override void Initialize(UIPageManager manager)
    {
        // Made by UIPageManager.Initialize, which sets rootPanel.
    }

    public override void FakeHiding()
    {
        // The root page is never hidden.
    }
}
