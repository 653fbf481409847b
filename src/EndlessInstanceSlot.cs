/*
 * One entry in the endless-level list. SettingUI stores the level number, the callbacks and a
 * progress value (Clear), then SetType picks which child objects are visible from a kind (0
 * reward, 1 boss, 2 the _set_UI view) and Clear. A click goes through onMainButton, which either
 * shows an alert, offers the backpack when the bag is full, or invokes the stored fight or reward
 * callback. setActionLock and setAction let the owner turn the slot's collider, effect and hero
 * icon on or off.
 */
using System;
using UnityEngine;

public class EndlessInstanceSlot : MonoBehaviour {

	public UIButton main_Btn;
	public UILabel level_Text;
	public UITexture HeroIcon;
	public BoxCollider _collider;

	public GameObject rewardItem;
	public GameObject bossItem;
	public GameObject clearText;
	public GameObject lockItem;
	public GameObject heroGo;
	public GameObject enterFight;
	public GameObject getReward;

    public GameObject _hint;
    public GameObject _now_Sfx;
    public GameObject _data_UI;
    public GameObject _set_UI;
    public GameObject _check_UI;

	private System.Action<int> Callback;

    private System.Action<int> openReward;

    private System.Action BuyCount;

    private string Iconresoursepath = "Texture/Icon/";

    /// <summary>
    /// 0 for the reward entry (level ID 0) and 1 for any other positive or negative level except
    /// -1; onMainButton reads it to choose between Callback and openReward.
    /// </summary>
    private int Type;

	/// <summary>
	/// Progress value handled as 0, 1 or 2 in SetType and onMainButton; 0 is the only value that
	/// shows the hero icon and an action button.
	/// </summary>
	private int Clear;

	private int LevelID;

    private int Number;

    private bool rewardOpen = false;

    /// <summary>
    /// When true, SettingUI disables the collider and hides the effect and hero; it is set only
    /// through setActionLock and setAction.
    /// </summary>
    private bool actionlock;



	public void SettingUI(int _clear, int _levelID, System.Action<int> _callback,int _number,int d, System.Action<int> _openReward, System.Action _buycount)
	{

        // Every optional overlay is hidden first so a reused slot carries nothing over from an
        // earlier call.
        _check_UI.SetActiveSafe(false);
        _data_UI.SetActiveSafe(true);
        _set_UI.SetActiveSafe(false);
        _now_Sfx.SetActiveSafe(false);
        enterFight.SetActiveSafe(false);
        getReward.SetActiveSafe(false);
        _hint.SetActiveSafe(false);

        if (_levelID == 0)
		{
			Type = 0;
		}
		else if (_levelID == -1)
		{
			// Level ID -1 switches to the _set_UI view and returns before anything is stored, so
			// Type, Clear, LevelID, the callbacks and the click handler keep earlier values;
			// SetType's case 2 returns before it reads the clear argument.
			SetType(2,Clear);
			return;
		}
		else
		{
			Type = 1;
		}

 		// Clear and LevelID must be stored before SetType, because SetType reads the LevelID field
 		// to choose between getReward and enterFight.
 		Clear = _clear;

		LevelID = _levelID;
		
		SetType(Type,Clear);

		Callback = _callback;

        BuyCount = _buycount;

        openReward = _openReward;

        lockItem.SetActiveSafe(false);

        Number = _number;

        // Puts the slot number into the localized template; for example, Number 7 turns each
        // "%number" into "7".
        level_Text.text = ((Localization.Get("UI250001").Replace("%number", System.Convert.ToString(Number))));

        // The default of 0 means a row without RecordLevel leaves the check mark hidden.
        if (CommonData.Instance.mEndlessLevelTable.GetValue<int>(Number, "RecordLevel",0) == 1)
        {
            _check_UI.SetActiveSafe(true);
        }

		// Clearing first keeps exactly one handler when SettingUI runs again on the same slot.
		main_Btn.onClick.Clear();

		main_Btn.onClick.Add
        (
            new EventDelegate(() => { onMainButton(); })
        );

        // This runs last so it overrides what SetType showed; setActionLock must be called before
        // SettingUI to take effect here.
        if (actionlock)
        {
            _collider.enabled = false;
            _now_Sfx.SetActiveSafe(false);
            heroGo.gameObject.SetActiveSafe(false);
        }

    }



    public void setActionLock(bool state)
    {
        actionlock = state;
    }

    /// <summary>
    /// This applies at once. A true state re-enables clicks, but the effect and the hero come back
    /// only when Clear is 0.
    /// </summary>
    public void setAction(bool state)
    {
        actionlock = !state;

        _collider.enabled = state;

        if (Clear == 0)
        {
            _now_Sfx.SetActiveSafe(state);
            heroGo.gameObject.SetActiveSafe(state);
        }
        else 
        {
            _now_Sfx.SetActiveSafe(false);
            heroGo.gameObject.SetActiveSafe(false);
        }
        

    }

	private void onMainButton()
	{
        // Clear 2 ignores clicks. Clear 1 shows the same alert for both kinds. Otherwise, fight
        // entries check bag space before calling Callback with LevelID, and reward entries call
        // openReward with 0.
        if (Clear == 2)
            return;

        if (Type == 1)
        {
            if (Clear == 1)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI250006"));
                return;
            }

            if (!Singleton<MainPlayer>.Instance.IsNewEquipItemBagNotFull())
            {
                // With a full bag, the confirm action hides and reopens the backpack window
                // instead of starting the fight.
                Singleton<CUIManager>.Instance.ShowMessage(string.Empty, string.Empty, Localization.Get("UI50029"), new EventDelegate(delegate
                {
                    Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/BackPack/UIBackpack");
                    Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/BackPack/UIBackpack");
                }));
                return;
            }

            if (Callback != null)
                Callback(LevelID);
        }
        else
        {
            if (Clear == 1)
            {
                Singleton<CUIManager>.Instance.ShowAlertMessage(Localization.Get("UI250006"));
                return;
            }

                       
            if (openReward != null)
                openReward(0);
        }
	}

	/// <summary>
	/// The first switch picks reward or boss art, or for type 2 swaps to the set view and returns.
	/// The second switch sets the hero, effect and button state from clear. Values outside these
	/// cases leave those objects as they are.
	/// </summary>
	private void SetType(int type,int clear)
	{
		switch(type)
		{
			case 0:
                rewardItem.SetActiveSafe(true);
                bossItem.SetActiveSafe(false);
                break;
			case 1:
                rewardItem.SetActiveSafe(false);
                bossItem.SetActiveSafe(true);
                break;
            case 2:
                _data_UI.SetActiveSafe(false);
                _set_UI.SetActiveSafe(true);
                return;
		}
		
		switch(clear)
		{
			case 0:
                clearText.SetActiveSafe(false);
                heroGo.gameObject.SetActiveSafe(true);
                _now_Sfx.SetActiveSafe(true);
                // The icon path is the fixed folder prefix plus the player's icon name.
                HeroIcon.mainTexture = Resources.Load(Iconresoursepath + Singleton<MainPlayer>.Instance.GetIcon()) as Texture;
				if (LevelID == 0)
				{
                    getReward.SetActiveSafe(true);
				}
				else
				{
                    enterFight.SetActiveSafe(true);
				}
				break;
			case 1:
                clearText.SetActiveSafe(false);
                heroGo.gameObject.SetActiveSafe(false);
				break;
			case 2:
                clearText.SetActiveSafe(true);
                heroGo.gameObject.SetActiveSafe(false);
				break;
		}
	}
}
