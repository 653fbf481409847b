/*
 * Top-bar HUD that shows the player's gem, coin and stamina counts, with buttons that open
 * purchase windows and a press-and-hold stamina tooltip. Start wires the buttons, registers
 * refreshUserInfo as the player's UI-update callback, gives CUIManager a delegate that shows or
 * hides the bar, and then starts hidden. Stamina is also redrawn about once a second from Update.
 */
using UnityEngine;

public class UITopFrame : MonoBehaviour {
    private float startTime = 0;
    public UILabel Coin;
    public UILabel Gem;
    public UILabel Stamina;
    public UIButton AddGemBtn;
    public UIButton AddCoinBtn;
    public UIButton AddStaminaBtn;

	private CUIWindow StaminaInfoWindow;
	public UIButton ShowStaminaInfoBtn;

    void Start () {
        AddCoinBtn.onClick.Add(new EventDelegate(OnGoldHandsClick));
        AddGemBtn.onClick.Add(new EventDelegate(OnIAPClick));
        AddStaminaBtn.onClick.Add(new EventDelegate(_buyStamina));
		ShowStaminaInfoBtn.onPress.Add(new EventDelegate(OnShowStaminaInfo));
		ShowStaminaInfoBtn.onPressOut.Add(new EventDelegate(OnCloseStaminaInfo));

        MainPlayer.Instance.fnUpdateUI = this.refreshUserInfo;
        refreshUserInfo();

        CUIManager.Instance.m_fnShowTopFrame = delegate(bool show, int depth)
        {
            // Unity's overloaded null check keeps the delegate from touching this object after it
            // is destroyed.
            if (this != null)
                this.gameObject.SetActiveSafe(show);
        };

        this.gameObject.SetActiveSafe(false);
    }

    private void Update()
    {
        startTime += Time.deltaTime;
        if (startTime >= 1)
        {
            // Resetting to zero instead of subtracting one drops any overshoot, so refreshes come
            // at least one second apart.
            startTime = 0;
            refreshStamina();
        }
    }

    private void OnGoldHandsClick()
    {
        CUIManager.Instance.ShowWindow("UILocal/Prefabs/UIGoldHands");
    }

    void OnIAPClick()
    {
        CUIManager.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore", true);
    }

    void _buyStamina()
    {
        CUIManager.Instance.ShowWindow("UILocal/Prefabs/UIBuyStaminaDialog");
    }



	void OnShowStaminaInfo()
	{
		if (StaminaInfoWindow == null)
		{
			// Created only on the first press and then kept, so later presses reuse the same
			// instance.
			StaminaInfoWindow = (GameObject.FindGameObjectWithTag("CUICamera").AddChild(Resources.Load("UILocal/Prefabs/NewStaminaInfo") as GameObject)).GetComponent<CUIWindow>();
		}
		
		if (StaminaInfoWindow != null)
		{
			StaminaInfoWindow.GetComponent<UIPanel>().depth = 600;
			
			StaminaInfoWindow.Initialize();
			StaminaInfoWindow.transform.position = new Vector3(AddStaminaBtn.transform.position.x, AddStaminaBtn.transform.position.y, 0 - 10000.0f);
			// The two-argument Vector3 sets local z to 0, which replaces the -10000 set just
			// above, and shifts the tooltip by -199, -150 from the button's position.
			StaminaInfoWindow.transform.localPosition = new Vector3(StaminaInfoWindow.transform.localPosition.x-199, StaminaInfoWindow.transform.localPosition.y - 150);
		}
	}

	void OnCloseStaminaInfo()
	{
		if (StaminaInfoWindow != null)
		{
			var window = StaminaInfoWindow.GetComponent<StaminaInfo>();
			if (window)
			{
				// Releasing only calls OnUndo and does not destroy the window, so the next press
				// finds it and initializes it again.
				window.OnUndo();
			}
		}
	}



    public void refreshUserInfo()
    {
        Gem.text = MainPlayer.Instance.Gem.ToString();
        Coin.text = MainPlayer.Instance.Coin.ToString();

        refreshStamina();
    }

    void refreshStamina()
    {
        uint stamina = MainPlayer.Instance.Stamina;
        int maxStamina = CommonData.Instance.mUserLevelTable.GetValue<int>((int)MainPlayer.Instance.Level, "MaxStamina");
        // The uint and int values are compared as long. For example, stamina 120 with a max of 100
        // takes this branch and gets the greenlb prefix.
        if (stamina >= maxStamina)
        {
            Stamina.text = CUIManager.Instance.greenlb + stamina.ToString() + "[-]/[FF8200]" + maxStamina + "[-]";
        }
        else
        {
            Stamina.text = "[FF8200]" + stamina.ToString() + "/" + maxStamina + "[-]";
        }
    }
}
