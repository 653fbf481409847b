/*
 * Shows the window that reveals a newly obtained hero. Initialize wires the confirm and share
 * buttons and creates the guide button, which SettingUI enables when its intro clip callback
 * fires. SettingUI picks star sprites and the intro clip from the hero's star value, instantiates
 * the hero's texture prefab, fills the name line and starts delayed voice and share-button
 * coroutines. Confirm closes the window and queues the caller's two callbacks on onDestroy. In
 * battle, sUnscale plays the clip and particles by unscaled time, and SettingUIHeroUI offers a
 * bare view of the hero with only a close button.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIGachaHero : CUIWindow 
{
    public UIButton _confirm_Btn;
    public UIButton _share_Btn;
    public UIButton _heroUI_Close_Btn;

    public UIPanel _icon_up;
    public UIPanel _icon_up2;
    public UIPanel _icon_up3;
    public UIPanel _icon_up4;

    /// <summary>
    /// Created disabled in Initialize; SettingUI enables it in the intro clip callback.
    /// </summary>
    private NewGuideButton confirmNewGuideButton = null;

    public UILabel _hero_Name;
    public UISprite _hero_Sprite;
    public UISprite _hero_Shing;
    public UITexture _hero_Icon;

    public UISprite _star_Icon1;
    public UISprite _star_Icon2;
    public UISprite _star_Icon3;
    public UISprite _star_Icon4;
    public UISprite _star_Icon5;

    public GameObject _hero;
    public GameObject _left_card;
    public GameObject _right_card;
    public GameObject[] _heroUIHide;

    public Animation _use_animation;
    public TweenAlpha _share_ta;

    /// <summary>
    /// Both callbacks come from SettingUI and run from onDestroy after confirm, the confirm one
    /// first.
    /// </summary>
    public Action _open_card;
    public Action _confirm_Click;
 
    /// <summary>
    /// When SettingUI sets this, confirm also hides the back button, top frame and menu.
    /// </summary>
    private bool _closeTopFrame;

    private string hero_Title;
    private string hero_Name;
    /// <summary>
    /// Hero texture prefabs are named A followed by the hero id under this path.
    /// </summary>
    private string resoursepathhero = "UILocal/Prefabs/HeroTexture/";

    /// <summary>
    /// Waits 1.8 seconds of scaled time, plays the hero's voice unless that voice is already
    /// playing, then clears the whole voice table.
    /// </summary>
    private IEnumerator timestop(int heroid)
    {
        yield return new WaitForSeconds(1.8F);
        string voice = CommonData.Instance.mHeroVoiceTable.GetValue<string>(heroid, "Voice");
        if (!Singleton<GameSoundManager>.Instance.IsPlaySoundVoice(voice))
        {
            Singleton<GameSoundManager>.Instance.PlaySoundVoice(voice);
        }
        CommonData.Instance.mHeroVoiceTable.Clear();
    }

    /// <summary>
    /// After two seconds, shows the share button with its localized label and starts its fade, but
    /// only when the share feature is enabled.
    /// </summary>
    private IEnumerator sharestop()
    {
        yield return new WaitForSeconds(2F);
        if (CommonData.Instance.IsVersionEnable(VersionControl.FBShare))
        {
            _share_Btn.gameObject.SetActive(true);
            _share_Btn.GetComponentInChildren<UILabel>().text = Localization.Get(Singleton<Main>.Instance.GetShareButtonID());
            _share_ta.enabled = true;
        }
    }

    public override void Initialize()
    {
        // Clearing first keeps handlers from stacking if Initialize runs again on the same window.
        _confirm_Btn.onClick.Clear();
        _share_Btn.onClick.Clear();
        _share_Btn.gameObject.SetActive(false);
        // The icon panels sit one and two levels above the window's depth so they draw over it.
        _icon_up.depth = Depth + 1;
        _icon_up2.depth = Depth + 2;
        confirmNewGuideButton = NewGuideButton.AddNewGuideButton(_confirm_Btn.gameObject, "Button", "UIGachaHero", "Confirm", GetComponent<UIPanel>(), false);
        confirmNewGuideButton.EnableButton(false);

        _confirm_Btn.onClick.Add(new EventDelegate(() =>
        {
            OnClose();

            if (_closeTopFrame)
            {
                Singleton<CUIManager>.Instance.m_fnShowBackButton(false, Depth);
                Singleton<CUIManager>.Instance.m_fnShowTopFrame(false, Depth - 15);
                Singleton<CUIManager>.Instance.m_fnShowMenu(false, Depth);
            }

            // The callbacks are queued on onDestroy rather than called here, in this order: guide
            // skip, confirm callback, open-card callback.
            onDestroy.Add(() =>
            {
                if (confirmNewGuideButton != null)
                    confirmNewGuideButton.Skip();
                if (_confirm_Click != null)
                    _confirm_Click();
                if (_open_card != null)
                    _open_card();
            });
        }));

        _share_Btn.onClick.Add(new EventDelegate(() =>
        {
            // Without a login this click only logs in and refreshes the button label; a later
            // click shares.
            if (!FacebookManager.IsLoggedIn)
            {
                Singleton<Main>.Instance.FBLoginForShare((result) =>
                {
                    _share_Btn.GetComponentInChildren<UILabel>().text = Localization.Get(Singleton<Main>.Instance.GetShareButtonID());
                });
            }
            else
            {
                // Both buttons are hidden so they are left out of the capture, then restored in
                // its callback before the picture is shared.
                _confirm_Btn.gameObject.SetActive(false);
                _share_Btn.gameObject.SetActive(false);

                Singleton<ScreenShot>.Instance.Capture(info =>
                {
                    Debug.Log(info.TexturePath);
                  
                    _confirm_Btn.gameObject.SetActive(true);
                    _share_Btn.gameObject.SetActive(true);
                    Singleton<Main>.Instance.ShareFBPhoto(info.TextureFile);
                }, null, true);
            }
        }));
    }

    /// <summary>
    /// heroid selects table rows and the prefab; type 1 shows an amount message, otherwise togem
    /// chooses between the hero title line with a share button and a gem message built from amount.
    /// </summary>
    public void SettingUI(int heroid, int amount, int type, System.Action a1, System.Action a2, bool closeTopFrame = false, bool togem = false)
    {
        Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_GetHero");
        _closeTopFrame = closeTopFrame;

        int _uiStar = 1;
        // HeroDataStar packs tier and stars: the remainder by 5 is the star count and the quotient
        // the tier colour. For 7, stars are 2 and tier 1, giving the g sprites and the 2-star
        // clip; for 10, stars are 0, so the 1-star clip stays, on the b01 sprites.
        _uiStar = CommonData.Instance.mHeroTable.GetValue<int>(heroid, "HeroDataStar") % 5;
        int _uiBack = CommonData.Instance.mHeroTable.GetValue<int>(heroid, "HeroDataStar") / 5;

        // Tiers above 4 fall to default and leave the sprites as the prefab set them.
        switch (_uiBack)
        {
            case 0:
                _star_Icon1.spriteName = "ID_UI_p08_w";
                _star_Icon2.spriteName = "ID_UI_p08_w";
                _star_Icon3.spriteName = "ID_UI_p08_w";
                _star_Icon4.spriteName = "ID_UI_p08_w";
                _star_Icon5.spriteName = "ID_UI_p08_w";
                break;
            case 1:
                _star_Icon1.spriteName = "ID_UI_p08_g";
                _star_Icon2.spriteName = "ID_UI_p08_g";
                _star_Icon3.spriteName = "ID_UI_p08_g";
                _star_Icon4.spriteName = "ID_UI_p08_g";
                _star_Icon5.spriteName = "ID_UI_p08_g";
                break;
            case 2:
                _star_Icon1.spriteName = "ID_UI_p08_b01";
                _star_Icon2.spriteName = "ID_UI_p08_b01";
                _star_Icon3.spriteName = "ID_UI_p08_b01";
                _star_Icon4.spriteName = "ID_UI_p08_b01";
                _star_Icon5.spriteName = "ID_UI_p08_b01";
                break;
            case 3:
                _star_Icon1.spriteName = "ID_UI_p08_p";
                _star_Icon2.spriteName = "ID_UI_p08_p";
                _star_Icon3.spriteName = "ID_UI_p08_p";
                _star_Icon4.spriteName = "ID_UI_p08_p";
                _star_Icon5.spriteName = "ID_UI_p08_p";
                break;
            case 4:
                _star_Icon1.spriteName = "ID_UI_p08";
                _star_Icon2.spriteName = "ID_UI_p08";
                _star_Icon3.spriteName = "ID_UI_p08";
                _star_Icon4.spriteName = "ID_UI_p08";
                _star_Icon5.spriteName = "ID_UI_p08";
                break;
            default:
                break;
        }

        // The 1-star clip is the fallback and is also used when the remainder is 0.
        string hide = "UI_card_Hero_1star_in";
        if (_uiStar == 1)
            hide = "UI_card_Hero_1star_in";
        else if (_uiStar == 2)
            hide = "UI_card_Hero_2star_in";
        else if (_uiStar == 3)
            hide = "UI_card_Hero_3star_in";
        else if (_uiStar == 4)
            hide = "UI_card_Hero_4star_in";
        else if (_uiStar == 5)
            hide = "UI_card_Hero_5star_in";


        _confirm_Click = a1;
        _open_card = a2;
        // The clip runs as a coroutine, and its callback enables the guide button if one was
        // created.
        StartCoroutine(_use_animation.PlayWithOptions(hide, () =>
            {
                if (null != confirmNewGuideButton)
                    confirmNewGuideButton.EnableButton(true);
            }));

        hero_Name = Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(heroid, "HeroNameID"));
        hero_Title = Localization.Get(CommonData.Instance.mHeroTable.GetValue<string>(heroid, "HeroTitleID"));

        // For hero 12 this loads UILocal/Prefabs/HeroTexture/A12.
        string UIWeaponName = "A" + Convert.ToString(heroid);
        GameObject _hero_prefab = Resources.Load(resoursepathhero + UIWeaponName) as GameObject;
        if (_hero_prefab != null)
        {
            // The clone is moved to the prefab's own local position, since NGUITools.AddChild
            // resets the child's transform.
            Vector3 _v = new Vector3(_hero_prefab.transform.localPosition.x, _hero_prefab.transform.localPosition.y, _hero_prefab.transform.localPosition.z);
            GameObject _hero_obj = NGUITools.AddChild(_hero, _hero_prefab) as GameObject;
            _hero_obj.transform.localPosition = _v;
            _hero_prefab.SetActiveSafe(true);
            _hero_Icon = _hero_obj.GetComponent<UITexture>();

            // type 1 wins over togem; only the title branch schedules the share button, and only
            // the gem branch refreshes the player UI.
            if (type == 1)
            {
                _hero_Name.text = Localization.Get("UI20731").Replace("%num", Convert.ToString(amount));
            }
            else if (togem == false)
            {
                _hero_Name.text = hero_Title + "-" + hero_Name + "-";
                StartCoroutine(sharestop());
            }
            else
            {
                _hero_Name.text = Localization.Get("UI90033").Replace("%gem", Convert.ToString(amount)) ;
                if (Singleton<MainPlayer>.Instance.fnUpdateUI != null)
                {
                    Singleton<MainPlayer>.Instance.fnUpdateUI();
                }
            }
                
        }
        else
        {
           // A missing prefab shows an error text; with togem the text also carries the prefab
           // name and amount.
           if(togem == false)
            _hero_Name.text = Localization.Get("Error Prefab:heros");
            else
                _hero_Name.text = Localization.Get("Error Prefab:" + UIWeaponName + ":" + Convert.ToString(amount));
        }
        // The close button stays hidden in this view; only SettingUIHeroUI wires it.
        _heroUI_Close_Btn.gameObject.SetActiveSafe(false);
        StartCoroutine(timestop(heroid));

        // In battle, with the controller present, sUnscale also drives the clip and particles by
        // unscaled time.
        if (Singleton<BattleInfo>.Instance != null && Singleton<BattleInfo>.Instance.inBattle)
        {
            if (TELRIRELMainController.Instance != null)
            {
                StartCoroutine(sUnscale(gameObject, hide, _use_animation));
            }
        }
    }

    /// <summary>
    /// Plays the named clip, or the component's default clip when the name is null, together with
    /// the object's particle systems, step by step using unscaled delta time so they advance
    /// regardless of Time.timeScale. Each particle system is picked up once its object becomes
    /// active and simulated by hand until its lifetime ends. With a clip, the loop ends as soon as
    /// the clip reaches its end, whatever particles still run.
    /// </summary>
    public static IEnumerator sUnscale(GameObject gameObject, string UnscaleClipName, Animation _use_animation)
	{
        AnimationState state = null;
        if (_use_animation != null)
        {
            if (null == UnscaleClipName)
                UnscaleClipName = _use_animation.clip.name;
            //  Assume only one animation now
            state = _use_animation[UnscaleClipName];
        }
		ParticleSystem[] particles = gameObject.GetComponentsInChildren<ParticleSystem>(true);
		List<ParticleSystem> activePS = new List<ParticleSystem>();
        List<float> activePSTime = new List<float>();
        
        while (state == null || state.normalizedTime < 1F)
		{
            if (state != null && !string.IsNullOrEmpty(UnscaleClipName))
            {
                // If the state was never enabled, enabling it and calling Play starts it; from
                // then on its time is pushed by hand.
                if (!state.enabled)
                {
                    state.enabled = true;
                    _use_animation.Play(UnscaleClipName);
                }
                // Advance the clip by unscaled time so it plays while the game time is scaled
                state.time += Time.unscaledDeltaTime;

                // This prevents to animation from looping....
                if (state.normalizedTime >= 1f)
                    UnscaleClipName = null;
            }
        
			// count tracks systems still inactive and waiting; when it reaches 0 the array is
			// dropped so later frames skip the scan.
			int count = 0;
			if(particles != null)
			{
				//  Start active particles...
				for(int i = 0, max = particles.Length; i < max; i++)
				{
					// Newly active systems move into activePS with elapsed time 0 and are nulled
					// in the array so each is adopted once.
					if(particles[i] != null && particles[i].gameObject.activeSelf && !MExtensions.MCalculations.Contains(activePS, particles[i]))
					{
						activePS.Add(particles[i]);
                        activePSTime.Add(0F);
						particles[i] = null;
					}
					if(particles[i] != null) count++;
				}
				//  Clear unused particles...
				if(count == 0) particles = null;
			}
            
			//  Update active particles...
			for (int i = activePS.Count - 1; i >= 0; i--)
			{
				ParticleSystem p = activePS[i];
                
				if (p == null || p.gameObject.activeSelf == false)
				{
					// activePS and activePSTime are parallel lists, so every removal hits both at
					// the same index; iterating backwards keeps the remaining indexes valid.
					activePS.RemoveAt(i);
                    activePSTime.RemoveAt(i);
				}
				else
				{
                    //  Use sorting order component instead of simple renderQueue (for UI's)
                    p.renderer.sortingOrder = 7;
                    
					//  Because this only calculates a single particle system please use the one that last the longest...
					float lifeTime = p.startLifetime;
					// A system runs for the longer of its start lifetime and its delay plus
					// duration: lifetime 2, delay 0.5 and duration 1 gives 2.
					float tmp = p.startDelay + p.duration;
					if(lifeTime < tmp) lifeTime = tmp;
                        
                    //  Simulate only if time is valid...
                    float _time = activePSTime[i] + Time.unscaledDeltaTime;
                    if (_time <= lifeTime)
                    {
                        activePSTime[i] = _time;
					    p.Simulate(Time.unscaledDeltaTime, false, false);//  All particles...
                    }
                    else
                    {
                        // Looping systems restart their elapsed time at zero; others are disabled,
                        // not destroyed, and dropped from both lists.
                        if (p.loop)
                        {
                            //  Reset starting time frame for looping animations.....
                            _time = 0F;
                            activePSTime[i] = _time;
                            p.Simulate(Time.unscaledDeltaTime, false, false);//  All particles...
                        }
                        else
                        {
                            //  Because we don't want to destroy the prefab we are only going to disable the game object...
                            p.gameObject.SetActiveSafe(false);

                            activePS.RemoveAt(i);
                            activePSTime.RemoveAt(i);
                        }
                    }
				}
			}

			// With no clip to play, ends once nothing is active and nothing is left waiting.
			if (state == null && activePS.Count == 0 && count == 0)
				break;

			// Yields one frame; the next frame's unscaled delta time drives the next step.
			yield return null;
        }
    }

	/// <summary>
	/// Shows only the hero art: disables the intro animation, hides every _heroUIHide object, adds
	/// the prefab under _hero and routes the close button to OnClose; with no prefab the window
	/// closes at once.
	/// </summary>
	public void SettingUIHeroUI(int heroid)
    {
        _use_animation.enabled = false;
        HideHeroUI();

        string UIWeaponName = "A" + Convert.ToString(heroid);
        GameObject _hero_prefab = Resources.Load(resoursepathhero + UIWeaponName) as GameObject;

        if (_hero_prefab == null)
        {
            OnClose();
            return;
        }

        Vector3 _v = new Vector3(_hero_prefab.transform.localPosition.x, _hero_prefab.transform.localPosition.y, _hero_prefab.transform.localPosition.z);
        GameObject _hero_obj = NGUITools.AddChild(_hero, _hero_prefab) as GameObject;
        // Unlike SettingUI, the prefab's local position is applied to the _hero container, not to
        // the new child.
        _hero.transform.localPosition = _v;
        _hero_prefab.SetActiveSafe(true);

        _hero_Icon = _hero_obj.GetComponent<UITexture>();

        // Cleared first so repeated calls leave one close handler.
        _heroUI_Close_Btn.onClick.Clear();
        _heroUI_Close_Btn.onClick.Add(new EventDelegate(() =>
            {
                OnClose();
            }));
    }

    private void HideHeroUI()
    {
        for (int i = 0; i < _heroUIHide.Length; i++)
        {
            _heroUIHide[i].SetActiveSafe(false);
        }
    }

    public override string GetPath()
    {
        return "UILocal/Prefabs/UIGachaHero";
    }
    /// <summary>
    /// Returns true and does nothing else; the window stays open.
    /// </summary>
    public override bool OnUndo()
    {
        return true;
    }
}
