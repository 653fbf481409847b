/*
 * Keeps a stack of UI pages with a root page at the bottom that wraps the given root panel. Pages
 * are loaded by name from Resources under uiPath, or registered from existing objects by
 * GameObject name, and cached so each is initialized once. Pushing shows a page over the one below
 * it and puts its panel depth 50 above that page's panel. Popping hides the top page and shows the
 * new top over its neighbour. Initialize must run before any push because the stack starts with
 * the root page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPageManager : MonoBehaviour {
	
	/// <summary>
	/// Contract for pages the manager shows and hides; Show is given the page or object that sits
	/// beneath it.
	/// </summary>
	public abstract class UIPage: MonoBehaviour {
		public abstract string Name { get; }
		
		public abstract UIPanel PagePanel { get; }
		// Called from UIPageManager
		public abstract void Show(UIPage topPage);
        public abstract void Show(GameObject topPage);
		// Called from UIPageManager
		public abstract void Hide();
		
		public abstract void Initialize(UIPageManager manager);

        //暂时隐藏
        public abstract void FakeHiding();

        private void OnDestroy() {
            MRelease.ClearAllObjectPoint(this);
        }
	}

    RootPage rootPage;
    public string          uiPath      = "UILocal/Prefabs/";

	Dictionary<string, UIPage> pageMap     = new Dictionary<string, UIPage>();
	/// <summary>
	/// Index 0 is always the root page; the last entry is the visible top.
	/// </summary>
	List<UIPage> pageStack  = new List<UIPage>();
	
	/// <summary>
	/// Preloads the named pages into the cache before creating the root page.
	/// </summary>
	public void Initialize(IEnumerable<string> pages, UIPanel rootPanel){
        if (pages != null)
        {
            foreach (string da in pages)
                GetPage(da);
        }


        rootPage = new GameObject("_ROOT_").AddComponent<RootPage>();
        rootPage.rootPanel = rootPanel;
		pageStack.Add(rootPage);
	}


    /// <summary>
    /// 将窗口压入堆栈
    /// </summary>
    /// <param name="pageName"></param>
    /// <returns></returns>
	public UIPage PushPage(string pageName) {

		UIPage page = GetPage(pageName);
		pageStack.Add(page);
		page.Show(pageStack[pageStack.Count - 2]);
        // Each pushed page's panel sits 50 depth units above the page beneath it, so a page pushed
        // over the root gets the root depth plus 50.
        page.PagePanel.depth = pageStack[pageStack.Count - 2].PagePanel.depth + 50;
		return page;
	}

    public UIPage PushPageToFront(string pageName)
    {
        UIPage page = GetPage(pageName);
        pageStack.Add(page);
        // Shows the page over the main controller's front page and takes its depth from that page
        // rather than from the stack top.
        var topPanel = TELRIRELMainController.Instance.GameUI.m_front;

        page.Show(topPanel);
        page.PagePanel.depth = topPanel.PagePanel.depth + 50;

        return page;
    }

    public UIPage PushPage(UIPage pageObject)
    {
        UIPage page = GetPage(pageObject);
        pageStack.Add(page);
        page.Show(pageStack[pageStack.Count - 2]);
        page.PagePanel.depth = pageStack[pageStack.Count - 2].PagePanel.depth + 50;
        return page;
    }

	public void PopPage() {
		// The root page is never popped; only the root remaining counts as empty.
		if (pageStack.Count <= 1)
			throw new System.InvalidOperationException("Page stack empty.");
		pageStack[pageStack.Count - 1].Hide();
		pageStack.RemoveAt(pageStack.Count - 1);
		// can be empty during animation!
		if (pageStack.Count > 1)
			pageStack[pageStack.Count - 1].Show(
					pageStack[pageStack.Count - 2]);
	}

    public void PopPagesTo(int to)
    {
        // Pops until to + 2 entries remain, keeping indices 0 to to + 1; with to = 0 only the root
        // and one page stay. At least two entries must remain for the final Show.
        while (pageStack.Count > to + 1 + 1)
        {
            pageStack[pageStack.Count - 1].Hide();
            pageStack.RemoveAt(pageStack.Count - 1);
        }
        pageStack[pageStack.Count - 1].Show(pageStack[pageStack.Count - 2]);

    }

    public void PopPagesTo(string name)
    {
        // Pops until the named page is on top, so that page has to be on the stack above the root.
        while (pageStack[pageStack.Count - 1].Name != name)
        {
            pageStack[pageStack.Count - 1].Hide();
            pageStack.RemoveAt(pageStack.Count - 1);
        }

        pageStack[pageStack.Count - 1].Show(pageStack[pageStack.Count - 2]);

    }

	public UIPage Peek() {
		if (pageStack.Count == 0)
			return null;
		return pageStack[pageStack.Count - 1];
	}
	
	UIPage GetPage(string name) {
		if (!pageMap.ContainsKey(name)) {
			// The prefab at uiPath + name is instantiated and must carry a UIPage component.
			pageMap.Add(name, (MonoBehaviour.Instantiate (Resources.Load (uiPath + name)) as GameObject).GetComponent<UIPage>());
            pageMap[name].Initialize(this);
		}

		return pageMap[name];
	}


    UIPage GetPage(UIPage Object)
    {
        // Keyed by GameObject name; if that name is already cached, the cached page is returned
        // instead of the argument.
        string tName = Object.gameObject.name;
        if (!pageMap.ContainsKey(tName))
        {
            pageMap.Add(tName, Object);
            pageMap[tName].Initialize(this);
        }

        return pageMap[tName];
    }
}
