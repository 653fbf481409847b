/*
 * Scene root that holds the UI root panel; CreatePageManager builds a new UIPageManager object,
 * initialises it with page names and that panel, and returns it.
 */
using UnityEngine;

public class SceneEntry : MonoBehaviour
{
    public UIPanel rootPanel;

    protected UIPageManager pageManager;
    public UIPageManager PageManager { get { return this.pageManager; } }

    protected UIPageManager CreatePageManager(System.Collections.Generic.IEnumerable<string> pages)
    {
        var manager = new GameObject("UIPageManager").AddComponent<UIPageManager>();
        manager.Initialize(pages, this.rootPanel);
        return manager;
    }

    void OnApplicationQuit()
    {
    }
}
