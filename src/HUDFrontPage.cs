/*
 * UI page that lazily builds a panel and a contents container under the top page, and hosts
 * overlays instantiated from Resources inside contents. The overlays are a mode-specific loading
 * screen, a quit-confirmation dialog and finish text. The Push and Init methods parent new objects
 * under contents, which Show creates. FakeHiding destroys contents and forgets FinishUIs, so the
 * next Show and push build fresh ones. The static PushUILoading picks a prefab from the mode flags
 * and wires the new instance's components into a HUDLoadingPage.
 */
using UnityEngine;

public class HUDFrontPage : UIPageManager.UIPage
{
    /// <summary>
    /// Index 0 is the default loading screen, 1 is ARAM and 2 is formation; PVP builds its path
    /// from LobbyMain fields instead.
    /// </summary>
    private static string[] loadingPrefabsPath = new string[] {
		"UILocal/Prefabs/Battle/UILoading"
		, "UILocal/Prefabs/PVP/UIAram_loading"
		, "UILocal/Prefabs/PVP/UIFormationLoading"
	};

	public GameObject panel;
    public GameObject contents;
	
	public HUDRecheckQuitGame finalDialog;
	
	public GameObject[] FinishUIs = null;
	
	private UIPageManager manager;
	
	public override string Name { get { return "HUDFrontPage"; } }
	/// <summary>
	/// Fetched from panel on every access, so panel must already exist.
	/// </summary>
	public override UIPanel PagePanel { get { return panel.GetComponent<UIPanel>(); } }

	/// <summary>
	/// Panel and contents are each created once; later calls reactivate the page and reuse them.
	/// </summary>
	public override void Show(GameObject topPage)
	{
		if (gameObject.activeSelf == false)
			gameObject.SetActive(true);

		if (panel == null)
		{
			panel = NGUITools.AddChild(topPage);
			panel.name = "HUDFrontPagePanel";
			panel.AddComponent<UIPanel>();
		}

		if (contents != null)
			return;

		contents = NGUITools.AddChild(panel);
		contents.name = "HUDFrontPageContents";
	}

	public override void Show(UIPageManager.UIPage topPage)
	{
		Show(topPage.gameObject);
	}
	
	public override void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public override void Initialize(UIPageManager manager)
	{
		this.manager = manager;
	}
	
	/// <summary>
	/// Contents is destroyed while the page itself stays active. FinishUIs lived under contents, so
	/// it is cleared to force InitFinishUI to rebuild it.
	/// </summary>
	public override void FakeHiding()
	{
		Destroy(contents);
		contents = null;
		FinishUIs = null;
	}

    public void PushUILoading(HUDLoadingPage loading)
	{
		// The three mode flags come from the current Scene3D battle type.
		PushUILoading( loading, contents, Scene3D.Scene3DInstance.GameMode( Game.BattleType.ARAM, Game.BattleType.ARAMStory ), Scene3D.Scene3DInstance.GameMode( Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP4 ), Scene3D.Scene3DInstance.GameMode( Game.BattleType.PVP3 ) );
	}

    public static GameObject PushUILoading(HUDLoadingPage loading, GameObject contents, bool isARAMMode, bool isPVPMode, bool isFormation)
    {
        // Flags are tested in priority order ARAM, PVP, formation; if both ARAM and PVP are true,
        // the ARAM prefab is used.
        string loading_path = loadingPrefabsPath[0];
        if (isARAMMode)
            loading_path = loadingPrefabsPath[1];
        else if( isPVPMode )
			loading_path = LobbyMain.NewUILoadingPath + LobbyMain.PVPLoadIng;
		else if( isFormation )
			loading_path = loadingPrefabsPath[2];
        #region PushUIloading

		GameObject inst = NGUITools.AddChild(contents, Resources.Load(loading_path) as GameObject);

		if (inst != null)
        {
            var panel = inst.GetComponent<UIPanel>();

            if (panel == null)
                panel = inst.AddComponent<UIPanel>();

            // The same sorting order is applied to the panel and to every particle renderer,
            // inactive ones included, so particles sort with the panel.
            panel.sortingOrder = 5;

            var particleSystems = inst.GetComponentsInChildren<ParticleSystem>(true);
            
            for (int i = 0 ; i < particleSystems.Length ; i++)
            {
                particleSystems[i].renderer.sortingOrder = 5;
            }
            panel.depth = 600;

            // ARAM expects UIAram_loading on the root and starts it in Loading mode, whether or
            // not a loading page was passed.
            if ( isARAMMode == true )
            {
                UIAram_loading aram_loading = inst.GetComponent<UIAram_loading>();

                aram_loading.play(UIAram_loading.PlayType.Loading);

                if (loading != null)
                    loading.uiARAMLoading = aram_loading;
            }
            else if( isPVPMode == true )
			{
				// PVP wiring happens only with a loading page. It stores the first UISlider found
				// and the first Filled sprite among the active sprites as the progress bar.
				if( loading != null )
				{
					loading.LobbyUILoadingObject = inst;

					UISlider uiSlider = inst.GetComponentInChildren<UISlider>();
					loading.LobbyUILoadingSlider = uiSlider;

					UISprite[] uiSpriteArray = inst.GetComponentsInChildren<UISprite>();
					
					for( int i = 0, n = uiSpriteArray.Length ; i < n ; ++i )
					{
						var uiSprite = uiSpriteArray[ i ];

						if( uiSprite.type == UIBasicSprite.Type.Filled )
						{
							loading.LobbyUILoadingBar = uiSprite;
							break;
						}
					}
					
					// The hint is set only once; it comes from the child named "Tip" and a key
					// built from LobbyMain.PVPLoadIngHint.
					if (loading.loadingHint == null)
					{
						var textAid = inst.transform.FindChild( "Tip" );
						loading.loadingHint = textAid.gameObject.GetComponent< UILabel >();
						loading.loadingHint.text = Localization.Get( "LoadingHint"+LobbyMain.PVPLoadIngHint );
					}
				}
			}
            else if (isFormation == true)
            {
                UIFormationLoading uiFormationLoading = inst.GetComponent<UIFormationLoading>();

                if (loading != null)
                    loading.UIFormationLoading = uiFormationLoading;
            }
            else
            {
                // The default screen loops and starts with an empty bar.
                UILoading uiloading = inst.GetComponent<UILoading>();

                uiloading.play(UILoading.PlayType.Loop);
                uiloading.LoadingBar.fillAmount = 0f;

                if (loading != null)
                    loading.uiLoading = uiloading;
            }
        }
        #endregion

        return inst;
    }

    /// <summary>
    /// Instantiates the dialog under contents once and caches it.
    /// </summary>
    public void InitFinalDialog()
    {
        if (finalDialog == null)
		{
			GameObject temp_finalDialog = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/FinalDialog") as GameObject);
			finalDialog = temp_finalDialog.GetComponent<HUDRecheckQuitGame>();
		}
    }

    public void PopFinalDialog()
    {
        if (finalDialog == null)
            InitFinalDialog();

		// The flag prevents repeat calls from toggling the HUD again while the dialog is already
		// up.
		if (finalDialog.EnablingFinalDoorDialog == false)
		{
			Scene3D.Scene3DInstance.GameUI.ToggleHUDByIndex(5, false, false, true);
			finalDialog.EnablingFinalDoorDialog = true;
			finalDialog.gameObject.SetActive(true);
		}
    }

    /// <summary>
    /// Caches the first four children of the FinishText prefab, so that prefab needs at least four
    /// children.
    /// </summary>
    private void InitFinishUI()
    {
        if (FinishUIs == null || FinishUIs.Length == 0)
        {
			FinishUIs = new GameObject[ 4 ];

			GameObject temp_finishUI = NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/FinishText") as GameObject);
			temp_finishUI.SetActive(true);

			FinishUIs[0] = temp_finishUI.transform.GetChild(0).gameObject;
			FinishUIs[1] = temp_finishUI.transform.GetChild(1).gameObject;
			FinishUIs[2] = temp_finishUI.transform.GetChild(2).gameObject;
			FinishUIs[3] = temp_finishUI.transform.GetChild(3).gameObject;
        }
    }
    /// <summary>
    /// Shows the child at index, expected to be 0 to 3, together with the shared root that holds
    /// it.
    /// </summary>
    public void PushFinishUI(int index)
    {
        if (FinishUIs == null || FinishUIs.Length == 0)
            InitFinishUI();

        if (FinishUIs != null && FinishUIs[index] != null)
        {
            FinishUIs[index].SetActive(true);
            FinishUIs[index].transform.parent.gameObject.SetActive(true);
        }
    }


    public void SetFinishUILabel()
    {
        if (FinishUIs == null || FinishUIs.Length == 0)
            InitFinishUI();

        // Only the fourth cached child is shown.
        if (FinishUIs != null && FinishUIs.Length > 0)
        {
            FinishUIs[3].SetActive(true);
        }
    }
    public void PopFinishUI()
    {
        // Hides every cached child and then their shared root.
        if (FinishUIs != null && FinishUIs.Length > 0)
        {
            for (int i = 0; i < FinishUIs.Length; ++i)
            {
                FinishUIs[i].SetActive(false);
            }
            FinishUIs[0].transform.parent.gameObject.SetActive(false);
            FinishUIs[3].SetActive(false);
        }
    }

}
