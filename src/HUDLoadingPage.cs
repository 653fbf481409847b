using UnityEngine;
using System;


public class HUDLoadingPage : UIPageManager.UIPage
{
    public GameObject panel;
    public GameObject contents;
    private UIPageManager manager;
    public override string Name { get { return "HUDLoadingPage"; } }
    public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

    public UILoading uiLoading = null;
    public UIAram_loading uiARAMLoading = null;
    public UIFormationLoading UIFormationLoading;

    //lobbyui 专用
    public GameObject LobbyUILoadingObject = null;
    public UISlider LobbyUILoadingSlider = null;
    public UISprite LobbyUILoadingBar = null;

    //loading界面提示
    public UILabel loadingHint = null;

    public Action OnLoadingEnd = null;
    public Action OnClick = null;

    private bool click = false;
    public override void Show(GameObject topPage)
    {
        // core/page manager activate/deactivate logic
        if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);

        if (panel == null && topPage != null)
        {
            // create our local panel to derive from the given topPanel
            panel = NGUITools.AddChild(topPage);
            panel.name = "HUDLoadingPagePanel";
            panel.AddComponent<UIPanel>();
        }
        if (contents == null)
        {
            contents = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/HUDLoadingPageContents") as GameObject);
            contents.name = "HUDLoadingPageContents";
        }
    }
    public override void Show(UIPageManager.UIPage topPage)
    {  // core/page manager activate/deactivate logic
        Show(topPage.gameObject);
    }
    void Start()
    {
        if (!this.gameObject.activeSelf) this.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public override void Hide()
    {
        DestroyImmediate(panel);
        panel = null;
        contents = null;
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    public override void FakeHiding()
    {

        Destroy(contents);
        contents = null;
    }

    public void onLoadProgress(int progress, int count)
    {
        if (uiLoading != null)
        {
            uiLoading.LoadingBar.fillAmount = 0.8f * progress / count;
        }
        else if (uiARAMLoading != null)
        {
            uiARAMLoading.onLoadProgress((int)(progress * 0.8f), count);
        }
        else if (LobbyUILoadingSlider != null)
        {
            LobbyUILoadingSlider.value = 0.8f * progress / count;
        }
        else if (LobbyUILoadingBar != null)
        {
            LobbyUILoadingBar.fillAmount = 0.8f * progress / count;
        }
        else if (UIFormationLoading != null)
        {
            UIFormationLoading.onLoadProgress((int)(progress * 0.8f), count);
        }
    }


    private void onInitComplete()
    {
        Scene3D.Scene3DInstance.GameUI.m_ctrl.HUD_Bottom.gameObject.SetActive(true);
        Scene3D.Scene3DInstance.GameUI.m_ctrl.HUD_LevelInfo.gameObject.SetActive(true);
        Scene3D.Scene3DInstance.GameUI.ActiveHUDControlls();

        Scene3D.Scene3DInstance.GameUI.m_base.HUD_Combo.Enable = true;

        if (uiLoading != null)
        {
            uiLoading.LoadingBar.fillAmount = 1;

            uiLoading.play(UILoading.PlayType.FullLoop);
            
            BoxCollider bc = uiLoading.gameObject.GetComponentInChildren<BoxCollider>();

            if (bc != null)
            {
                bc.enabled = false;
            }
        }
        else if (uiARAMLoading != null)
        {
            BoxCollider bc = uiARAMLoading.gameObject.GetComponentInChildren<BoxCollider>();
            if (bc != null)
            {
                bc.enabled = false;
            }
        }

        bool ifinvoke = true;
        if (TELRIRELMainController.Instance != null)
        {
            if (TELRIRELMainController.Instance.ClickToStartFighting)
            {
                UIButton btn = Scene3D.Scene3DInstance.GameUI.m_black.gameObject.GetComponentInChildren<UIButton>();
                if (btn != null)
                {
                    btn.enabled = true;
                    btn.onClick.Add(new EventDelegate(() =>
                    {
                        btn.enabled = false;
                        StartFighting();
                    }));
                    ifinvoke = false;
                }
            }
        }

        //清理掉loading界面
        if (ifinvoke)
        {
            StartFighting();
        }
    }

    void StartFighting()
    {
        if (uiLoading != null)
        {
            UILoadingPlayOpenDoor();
        }
        else if (uiARAMLoading != null)
        {
            Destroy(uiARAMLoading.gameObject);
            uiARAMLoading = null;
            Destroy(gameObject);
            Scene3D.Scene3DInstance.GameUI.m_loading = null;
            OnClick();
        }
        else if (LobbyUILoadingObject != null)
        {
#if UNITY_ANDROID || UNITY_IOS
            Invoke("DestroyLobbyUI", 0.4f);
#else
            Invoke("DestroyLobbyUI", 1f);
#endif          
        }
        else if (UIFormationLoading != null)
        {
            Destroy(UIFormationLoading.gameObject);
            UIFormationLoading = null;
            Destroy(gameObject);
            Scene3D.Scene3DInstance.GameUI.m_loading = null;
            OnClick();
        }
    }

    void DestroyLobbyUI()
    {
        Destroy(LobbyUILoadingObject.gameObject);
        LobbyUILoadingObject = null;
        Destroy(gameObject);
        Scene3D.Scene3DInstance.GameUI.m_loading = null;
        OnClick();
    }

    void UILoadingPlayOpenDoor()
    {
        uiLoading.play(UILoading.PlayType.OpenDoor, () =>
        {
            Destroy(uiLoading.gameObject);
            uiLoading = null;
            Destroy(gameObject);
            Scene3D.Scene3DInstance.GameUI.m_loading = null;
            OnClick();
        }
        );
    }

    public void OnInitComplete()
    {
        Scene3D.Scene3DInstance.OnInitCompleted(onInitComplete);
    }

    public void SetBarFillAmount(int amount)
    {
        if (uiLoading != null)
        {
            uiLoading.LoadingBar.fillAmount = amount * 0.01f;
        }
        else if (uiARAMLoading != null)
        {
            uiARAMLoading.onLoadProgress(amount, 100);
        }
        else if (LobbyUILoadingSlider != null)
        {
            LobbyUILoadingSlider.value = amount * 0.01f;
        }
        else if (LobbyUILoadingBar != null)
        {
            LobbyUILoadingBar.fillAmount = amount * 0.01f;
        }
        else if (UIFormationLoading != null)
        {
            UIFormationLoading.onLoadProgress(amount, 100);
        }
    }

    public string GetRandomHint()
    {
        string randomCountStr = Localization.Get("PVPLoadingHint0");
        int randomCount = -1;
        int random = 1;
        if (int.TryParse(randomCountStr, out randomCount))
            random = UnityEngine.Random.Range(1, randomCount + 1);

        return Localization.Get("PVPLoadingHint" + random);
    }
}
