/*
 * Routes on-screen HUD buttons and physical gamepad input to the same controller-actor callbacks.
 * Init builds one HUDPadRapidFire per ButtonName from the serialized buttons, gives each an actor
 * callback and a repeat interval, sets up the chest and cutscene buttons, and records each child
 * particle's starting tint alpha. mUpdate is not a Unity message, so it must be called from
 * outside each frame. It polls input and drives the same rapid-fire slots through SendOnce and
 * StopRapidFire when a mapped pad is present, and it keeps the chest button and its arrow in step
 * with the selected chest. The DPad mapping is static and shared; when it cannot be loaded, a
 * coroutine asks for each pad button in turn and mUpdate is suspended until it finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDGamepadButton : MonoBehaviour {
	/// <summary>
	/// Init wires its OnHCButton1 to OnHCButton5 as click actions without a null check, so it must
	/// be set before Init; mUpdate checks it for null before the remaining calls.
	/// </summary>
	public IHUDControllerActor _HUDControllerActor;

	/// <summary>
	/// Each value is both an index into _pButtonsRapidFire and the id passed to that button's
	/// Initialize. COUNT sizes the array, so a new button must go before COUNT.
	/// </summary>
	public enum ButtonName
	{
		NORMAL=0,
		SKILL1,
		SKILL2,
		SKILL3,
		DODGE,
		COUNT,
	}

	[SerializeField] UIButton		_pDodgeBtn;
	[SerializeField] UIButton		_pSkillBtn;
	[SerializeField] UIButton		_pSkill2Btn;
	[SerializeField] UIButton		_pSkill3Btn;
	/// <summary>
	/// Fills the NORMAL slot and repeats every 0.1 s, faster than the 0.15 s used by the other four
	/// buttons.
	/// </summary>
	[SerializeField] UIButton		_pMusoBtn;

	public HUDFightingButton OpenChestBtn;

	public UIButton cutSceneBtn;
	public HUDFightingButton CutsceneBtn;
	public WorldToScreenPoint cutsceneBtnPosCtrl;

	public System.Action OnOpenChest;
	/// <summary>
	/// Set by ToggleCutsceneButton and invoked by OnCutsceneBtn, whose return value is this
	/// delegate's result.
	/// </summary>
	public System.Func<bool> OnCutsceneObjectTouched;

	/// <summary>
	/// Holds the last flag passed to ToggleButton or ToggleButtonVisable.
	/// </summary>
	public bool _bChangeEnabled = true;

	public HUDPadRapidFire[] _pButtonsRapidFire;

    [SerializeField]
    private UIPanel Panel;
    public UIPanel GetPanel() { return Panel; }
    /// <summary>
    /// Filled in Init with child particle systems, inactive ones included. arrowMaxEffectAlphas
    /// runs parallel to it, index for index, and holds each system's tint alpha as first read,
    /// which serves as its full-opacity value.
    /// </summary>
    private ParticleSystem[] particles;
	private float[] arrowMaxEffectAlphas;

    /// <summary>
    /// Particles are shown or hidden through the alpha of their material's _TintColor, because
    /// disabling the panel alone does not affect them. Each alpha is set to its recorded value or
    /// to 0. Because this writes sharedMaterial, the change reaches every renderer that uses the
    /// same material.
    /// </summary>
    public void SetPanelEnable(bool yes)
	{
		Panel.enabled = yes;
		if (particles != null)
		{
			for (int i = 0, max = particles.Length; i < max; i++)
			{
				if (particles[i].renderer != null &&
					particles[i].renderer.sharedMaterial != null &&
					particles[i].renderer.sharedMaterial.HasProperty("_TintColor"))
				{
					Color targetColor = particles[i].renderer.sharedMaterial.GetColor("_TintColor");
					targetColor.a = yes ? arrowMaxEffectAlphas[i]: 0f;
					particles[i].renderer.sharedMaterial.SetColor("_TintColor", targetColor);
				}
			}
		}
    }

	/// <summary>
	/// Turns the panel back on if needed, then scales the panel and each particle tint by alpha.
	/// Alpha is scaled from the recorded maximum rather than the current value, so repeated calls
	/// do not compound. For example, a recorded alpha of 0.8 with alpha 0.5 gives 0.4.
	/// </summary>
	public void SetGamePadAlpha(float alpha)
	{
		if (!Panel.enabled)
        {
			Panel.enabled = true;
        }

		Panel.alpha = alpha;
		if (particles != null)
		{
			for (int i = 0, max = particles.Length; i < max; i++)
			{
				if (particles[i].renderer != null &&
					particles[i].renderer.sharedMaterial != null &&
					particles[i].renderer.sharedMaterial.HasProperty("_TintColor"))
				{
					Color targetColor = particles[i].renderer.sharedMaterial.GetColor("_TintColor");
					targetColor.a = arrowMaxEffectAlphas[i] * alpha;
					particles[i].renderer.sharedMaterial.SetColor("_TintColor", targetColor);
				}
			}
		}
	}

	/// <summary>
	/// Forwards the flag to every non-null slot, so buttons left unassigned are skipped.
	/// </summary>
	public void ToggleButton(bool yes)
	{
		for (int i = 0; i < _pButtonsRapidFire.Length; ++i)
		{
			if (_pButtonsRapidFire[i] != null)
				_pButtonsRapidFire[i].SceneToggleButtonEnabled(yes);
		}
		_bChangeEnabled = yes;
	}

	public void ToggleButtonVisable(bool yes)
	{
		for (int i = 0; i < _pButtonsRapidFire.Length; ++i)
		{
			if (_pButtonsRapidFire[i] != null)
				_pButtonsRapidFire[i].SceneToggleButtonVisable(yes);
		}
		_bChangeEnabled = yes;
	}

	void OnDestroy()
	{
		// Puts each shared-material tint alpha back to its recorded value, since the material
		// outlives this object.
		SetPanelEnable(true);
		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// Does nothing if GameUI is missing. In that case the slots, particles and alphas stay unset,
	/// and the later methods that index them would fail.
	/// </summary>
	public void Init()
	{
		if (Scene3D.Scene3DInstance.GameUI == null)
        {
			return;
        }

		// One slot per ButtonName, indexed by the enum value. A slot stays null when its
		// serialized button is unassigned, and some loops that walk this array do not skip nulls.
		_pButtonsRapidFire = new HUDPadRapidFire[(int)ButtonName.COUNT];

		// Each button present repeats the same four steps: take its HUDPadRapidFire, initialise it
		// with the shared panel and its enum index, add the actor callback, and set the repeat
		// interval. The mapping is NORMAL to OnHCButton1, DODGE to OnHCButton2, SKILL1 to
		// OnHCButton3, SKILL2 to OnHCButton4 and SKILL3 to OnHCButton5.
		if (_pMusoBtn != null)
		{
			_pButtonsRapidFire[(int)ButtonName.NORMAL] = _pMusoBtn.GetComponent<HUDPadRapidFire>();
			_pButtonsRapidFire[(int)ButtonName.NORMAL].Initialize(Panel, (int)ButtonName.NORMAL);
            _pButtonsRapidFire[(int)ButtonName.NORMAL].AddOnClickAction(_HUDControllerActor.OnHCButton1);
            _pButtonsRapidFire[(int)ButtonName.NORMAL].AddRapidFire(0.1f);
		}

		if (_pSkillBtn != null)
		{
			_pButtonsRapidFire[(int)ButtonName.SKILL1] = _pSkillBtn.GetComponent<HUDPadRapidFire>();
			_pButtonsRapidFire[(int)ButtonName.SKILL1].Initialize(Panel, (int)ButtonName.SKILL1);
			_pButtonsRapidFire[(int)ButtonName.SKILL1].AddOnClickAction(_HUDControllerActor.OnHCButton3);
			_pButtonsRapidFire[(int)ButtonName.SKILL1].AddRapidFire(0.15f);
		}

		if (_pSkill2Btn != null)
		{
			_pButtonsRapidFire[(int)ButtonName.SKILL2] = _pSkill2Btn.GetComponent<HUDPadRapidFire>();
			_pButtonsRapidFire[(int)ButtonName.SKILL2].Initialize(Panel, (int)ButtonName.SKILL2);
			_pButtonsRapidFire[(int)ButtonName.SKILL2].AddOnClickAction(_HUDControllerActor.OnHCButton4);
			_pButtonsRapidFire[(int)ButtonName.SKILL2].AddRapidFire(0.15f);
		}

		if (_pSkill3Btn != null)
		{
			_pButtonsRapidFire[(int)ButtonName.SKILL3] = _pSkill3Btn.GetComponent<HUDPadRapidFire>();
			_pButtonsRapidFire[(int)ButtonName.SKILL3].Initialize(Panel, (int)ButtonName.SKILL3);
			_pButtonsRapidFire[(int)ButtonName.SKILL3].AddOnClickAction(_HUDControllerActor.OnHCButton5);
			_pButtonsRapidFire[(int)ButtonName.SKILL3].AddRapidFire(0.15f);
		}

		if (_pDodgeBtn != null) 
		{
			_pButtonsRapidFire[(int)ButtonName.DODGE] = _pDodgeBtn.GetComponent<HUDPadRapidFire>();
			_pButtonsRapidFire[(int)ButtonName.DODGE].Initialize(Panel, (int)ButtonName.DODGE);
			_pButtonsRapidFire[(int)ButtonName.DODGE].AddOnClickAction(_HUDControllerActor.OnHCButton2);
			_pButtonsRapidFire[(int)ButtonName.DODGE].AddRapidFire(0.15f);
		}
        if (OpenChestBtn != null)
        {
            OpenChestBtn.Initialize(Panel);
            OpenChestBtn.AddOnClickAction(OnKeySelected);
        }

		// Converts the cutscene target's world point through GameUI into local screen space.
		// offset2 is set relative to this object's own local position.
		cutsceneBtnPosCtrl.translateMethod = Scene3D.Scene3DInstance.GameUI.CountWorld2ScreenLocal;
		cutsceneBtnPosCtrl.offset2 = -transform.localPosition;

		// When no HUDFightingButton is assigned, it is taken from cutSceneBtn, which must then be
		// assigned.
		if (CutsceneBtn == null)
        {
			CutsceneBtn = cutSceneBtn.gameObject.GetComponent<HUDFightingButton>();
        }
		if (CutsceneBtn != null)
        {
			CutsceneBtn.Initialize(Panel);
			// The wrapper discards OnCutsceneBtn's bool result, because click actions here take no
			// return value.
			CutsceneBtn.AddOnClickAction(delegate () { OnCutsceneBtn(); });
        }

        // The pad is set up when there is no main controller, or when the controller already asks
        // for the D-pad, and only if DPad.DPadCheck passes.
        if (TELRIRELMainController.Instance == null || TELRIRELMainController.Instance.Use_D_Pad)
        {
			if (DPad.DPadCheck())
            {
				InitDPad();
            }
        }

		// Alphas are captured only while the array is null. Running Init a second time therefore
		// keeps the original maxima, even after SetPanelEnable(false) has zeroed the materials. A
		// system without a renderer, material or _TintColor records 0.
		if (particles == null || particles.Length == 0)
		{
			particles = gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}
		if (particles != null && arrowMaxEffectAlphas == null)
		{
			int particleCount = particles.Length;
			arrowMaxEffectAlphas = new float[particleCount];
			for (int i = 0; i < particleCount; ++i)
			{
				if (particles[i].renderer != null &&
					particles[i].renderer.sharedMaterial != null &&
					particles[i].renderer.sharedMaterial.HasProperty("_TintColor"))
				{
					arrowMaxEffectAlphas[i] = particles[i].renderer.sharedMaterial.GetColor("_TintColor").a;
				}
				else
				{
					arrowMaxEffectAlphas[i] = 0f;
				}
			}
		}
	}
	/// <summary>
	/// Skipped while GameUI is missing or while an existing main controller has not finished
	/// loading. Otherwise it stops every slot's repeat and recentres the joystick: movement
	/// cleared, touch vector zeroed, and the sprite moved back onto its background.
	/// </summary>
	void ResetAllRapidButton()
	{
		if (Scene3D.Scene3DInstance.GameUI == null || (TELRIRELMainController.Instance != null && !TELRIRELMainController.Instance.isLoadingCompleted))
        {
			return;
        }
		for (int i = 0; i < _pButtonsRapidFire.Length; ++i)
		{
			if (_pButtonsRapidFire[i] != null)
				_pButtonsRapidFire[i].StopRapidFire();
		}

		Scene3D.Scene3DInstance.GameUI.Joystick.ResetMove();
		Scene3D.Scene3DInstance.GameUI.Joystick.JoystickControl.JoystickTouch = Vector2.zero;
		Scene3D.Scene3DInstance.GameUI.Joystick.JoystickSprite.transform.localPosition = Scene3D.Scene3DInstance.GameUI.m_ctrl.joystickAdapter.JoystickSpriteBG.transform.localPosition;
	}

	/// <summary>
	/// Unity calls this on both pause and resume. Either way, held buttons are released so that no
	/// repeat carries across the pause.
	/// </summary>
	void OnApplicationPause()
	{
		ResetAllRapidButton();
	}

    /// <summary>
    /// Recomputed at the start of each mUpdate that is not suspended by pad mapping.
    /// </summary>
    public bool TouchThisFrame = false;

    /// <summary>
    /// Static, so the mapping is shared by every instance and exposed through DPadInstance. The two
    /// flags below, however, belong to each instance.
    /// </summary>
    private static DPad m_pad = null;
    private bool m_padInitialized = false;
    private bool m_padInitializing = false;

    public void mUpdate()
    {
        // While mapping runs, presses are being recorded as bindings and must not also fire
        // actions.
        if (m_padInitializing)
        {
            return;
        }

        // Any held mouse button, touch or key counts as input. With none at all, every held button
        // is released on each such frame.
        TouchThisFrame = Input.GetMouseButton(0) || Input.touchCount > 0 || Input.anyKey || Input.anyKeyDown;
        if (!TouchThisFrame)
        {
            ResetAllRapidButton();
        }
        

        // For the five ButtonName slots, a press sends once and a release stops the repeat. Auto,
        // pause and the two member-change inputs act on release only. Slots are indexed here
        // without a null check, so a mapped input needs its button assigned.
        if (TELRIRELMainController.Instance == null || TELRIRELMainController.Instance.Use_D_Pad)
        {
            bool KeyTouched = false;
            if (m_pad != null && m_padInitialized)
            {
                if (!string.IsNullOrEmpty(m_pad.attackName))
                {
                    if (Input.GetButtonDown(m_pad.attackName))
                    {
                        _pButtonsRapidFire[(int)ButtonName.NORMAL].SendOnce();
                        KeyTouched = true;
                    }
                    else if (Input.GetButtonUp(m_pad.attackName))
                    {
                        _pButtonsRapidFire[(int)ButtonName.NORMAL].StopRapidFire();
                    }
                }
            
                // The name check is repeated in both conditions. It behaves the same as the nested
                // form used for the other buttons.
                if (!string.IsNullOrEmpty(m_pad.dodgeName) && Input.GetButtonDown(m_pad.dodgeName))
                {
                    _pButtonsRapidFire[(int)ButtonName.DODGE].SendOnce();
                    KeyTouched = true;
                }
                else if (!string.IsNullOrEmpty(m_pad.dodgeName) && Input.GetButtonUp(m_pad.dodgeName))
                {
                    _pButtonsRapidFire[(int)ButtonName.DODGE].StopRapidFire();
                }
                if (!string.IsNullOrEmpty(m_pad.skill1Name))
                {
                    if (Input.GetButtonDown(m_pad.skill1Name))
                    {
                        _pButtonsRapidFire[(int)ButtonName.SKILL1].SendOnce();
                        KeyTouched = true;
                    }
                    else if (Input.GetButtonUp(m_pad.skill1Name))
                    {
                        _pButtonsRapidFire[(int)ButtonName.SKILL1].StopRapidFire();
                    }
                }
                if (!string.IsNullOrEmpty(m_pad.skill2Name))
                {
                    if (Input.GetButtonDown(m_pad.skill2Name))
                    {
                        _pButtonsRapidFire[(int)ButtonName.SKILL2].SendOnce();
                        KeyTouched = true;
                    }
                    else if (Input.GetButtonUp(m_pad.skill2Name))
                    {
                        _pButtonsRapidFire[(int)ButtonName.SKILL2].StopRapidFire();
                    }
                }
                if (!string.IsNullOrEmpty(m_pad.skill3Name))
                {
                    if (Input.GetButtonDown(m_pad.skill3Name))
                    {
                        _pButtonsRapidFire[(int)ButtonName.SKILL3].SendOnce();
                        KeyTouched = true;
                    }
                    else if (Input.GetButtonUp(m_pad.skill3Name))
                    {
                        _pButtonsRapidFire[(int)ButtonName.SKILL3].StopRapidFire();
                    }
                }

                // Acting on release means a held input triggers the action only once.
                if (!string.IsNullOrEmpty(m_pad.autoName) && Input.GetButtonUp(m_pad.autoName))
                {
                    if (_HUDControllerActor != null)
                    {
                        _HUDControllerActor.OnHCButton6();
                    }
                    KeyTouched = true;
                }
                if (!string.IsNullOrEmpty(m_pad.pauseName) && Input.GetButtonUp(m_pad.pauseName))
                {
                    if (_HUDControllerActor != null)
                    {
                        _HUDControllerActor.OnHCButton7();
                    }
                    KeyTouched = true;
                }
                if (!string.IsNullOrEmpty(m_pad.changeMember1Name) && Input.GetButtonUp(m_pad.changeMember1Name))
                {
                    if (_HUDControllerActor != null)
                    {
                        _HUDControllerActor.OnHCButton8();
                    }
                    KeyTouched = true;
                }
                if (!string.IsNullOrEmpty(m_pad.changeMember2Name) && Input.GetButtonUp(m_pad.changeMember2Name))
                {
                    if (_HUDControllerActor != null)
                    {
                        _HUDControllerActor.OnHCButton9();
                    }
                    KeyTouched = true;
                }
            }
        }
        else
        {
            // Without the pad, dodge is the only button read here, using the GameInput.Dodge axis.
            if (Input.GetButtonDown(GameInput.Dodge))
            {
                _pButtonsRapidFire[(int)ButtonName.DODGE].SendOnce();
            }
            else if (Input.GetButtonUp(GameInput.Dodge))
            {
                _pButtonsRapidFire[(int)ButtonName.DODGE].StopRapidFire();
            }
        }

        // While the chest button is visible, it follows the selected chest's radar position, or
        // hides itself once no chest is selected. Its arrow is shown only in the first case;
        // otherwise it is hidden at KeyBtn priority.
        if (TELRIRELMainController.Instance != null)
        {
            if (OpenChestBtn != null &&
                TELRIRELMainController.Instance.SelectedChest != null &&
                OpenChestBtn.Visable)
            {
                OpenChestBtn.SetPosition(TELRIRELMainController.Instance.SelectedChest.Radar2DPosition);
            }
            else if (OpenChestBtn != null &&
                     TELRIRELMainController.Instance.SelectedChest == null &&
                     OpenChestBtn.Visable)
            {
                ToggleKeyDialogButton(false);
            }
            if (TELRIRELMainController.Instance.GameUI.buttonManager != null)
            {
                if (TELRIRELMainController.Instance.SelectedChest != null &&
                    OpenChestBtn != null && OpenChestBtn.Visable)
                {
                    TELRIRELMainController.Instance.GameUI.buttonManager.ShowBtnArrow(EButton.KeyBtn, EDirection.Down);
                }
                else
                {
                    TELRIRELMainController.Instance.GameUI.buttonManager.HideBtnArrow(ButtonManager.EArrowPriority.KeyBtn);
                }
            }
            // The GameInput.Pause axis is handled whenever a main controller exists, independently
            // of the pad's own pause binding.
            if (Input.GetButtonUp(GameInput.Pause))
            {
                if (_HUDControllerActor != null)
                {
                    _HUDControllerActor.OnHCButton7();
                }
            }
        }
    }

	public string PauseButtonName
    {
        // Null until mapping has completed, and null again while a remap is running.
        get { return (m_pad == null || !m_padInitialized || m_padInitializing) ? null : m_pad.pauseName; }
    }

	public static DPad DPadInstance
    {
        get { return m_pad; }
    }

    /// <summary>
    /// If the new DPad has a null name, it is discarded and no pad is used. A successful LoadDPad
    /// makes the pad ready at once; otherwise the interactive SetDPad mapping starts. Both paths
    /// that succeed turn on Use_D_Pad.
    /// </summary>
    public void InitDPad()
    {
        m_pad = new DPad();
        if (m_pad.name != null)
        {
            if (m_pad.LoadDPad())
            {
                m_padInitialized = true;
                if (TELRIRELMainController.Instance != null)
                    TELRIRELMainController.Instance.Use_D_Pad = true;
            }
            else
            {
                StartCoroutine(SetDPad());
            }
        }
        else
        {
            m_pad = null;
        }
    }

    /// <summary>
    /// Remaps into the existing m_pad, which must already exist because InputCheck adds to it.
    /// </summary>
    public void ResetDPad()
    {
        m_padInitialized = false;
        StartCoroutine(SetDPad());
    }

    /// <summary>
    /// Steps through pad button types from ATTACK up to NONE. Each step advances when InputCheck
    /// records a press, or after 5 s of real time, so an unpressed type is skipped. The timer uses
    /// realtimeSinceStartup, which Time.timeScale does not affect. At the end the pad is marked
    /// ready, Use_D_Pad is set and Option is told to store the mapping.
    /// </summary>
    IEnumerator SetDPad()
    {
        int index = 0;
        float timer = Time.realtimeSinceStartup;
        m_padInitializing = true;

        Debug.Log("Please Press Any Key For: " + DPad.PadButtonType.ATTACK.ToString());
        while ((int)DPad.PadButtonType.ATTACK + index != (int)DPad.PadButtonType.NONE)
        {
            if (InputCheck((DPad.PadButtonType)(index)) ||
                timer + 5f < Time.realtimeSinceStartup)
            {
                index++;
                if (index == (int)DPad.PadButtonType.NONE)
                {
                    break;
                }
                timer = Time.realtimeSinceStartup;
                Debug.Log("Please Press Any Key For: " + ((DPad.PadButtonType)(DPad.PadButtonType.ATTACK + index)).ToString());
                yield return new WaitForSeconds(0.2f);
            }
            yield return null;
        }
        Debug.Log("Completed!");

        m_padInitialized = true;
        m_padInitializing = false;
        if (TELRIRELMainController.Instance != null)
            TELRIRELMainController.Instance.Use_D_Pad = true;

        Singleton<Option>.Instance.SetDPad();
    }

    /// <summary>
    /// Tests a fixed list of input names in order and binds only the first one pressed this frame
    /// to the given type. It returns false when none was pressed. Each name must exist in Unity's
    /// Input Manager, or GetButtonDown throws.
    /// </summary>
    private bool InputCheck(DPad.PadButtonType type)
    {
        if (Input.GetButtonDown("JoyFire1"))
        {
            m_pad.Add(type, "JoyFire1");
            return true;
        }
        else if (Input.GetButtonDown("JoyFire2"))
        {
            m_pad.Add(type, "JoyFire2");
            return true;
        }
        else if (Input.GetButtonDown("JoyFire3"))
        {
            m_pad.Add(type, "JoyFire3");
            return true;
        }
        else if (Input.GetButtonDown("JoyJump"))
        {
            m_pad.Add(type, "JoyJump");
            return true;
        }
        else if (Input.GetButtonDown("JoyFire4"))
        {
            m_pad.Add(type, "JoyFire4");
            return true;
        }
        else if (Input.GetButtonDown("Joy5"))
        {
            m_pad.Add(type, "Joy5");
            return true;
        }
        else if (Input.GetButtonDown("NV_Shield_leftTop"))
        {
            m_pad.Add(type, "NV_Shield_leftTop");
            return true;
        }
        else if (Input.GetButtonDown("L1"))
        {
            m_pad.Add(type, "L1");
            return true;
        }
        else if (Input.GetButtonDown("R1"))
        {
            m_pad.Add(type, "R1");
            return true;
        }
        else if (Input.GetButtonDown("iosR1"))
        {
            m_pad.Add(type, "iosR1");
            return true;
        }
        else if (Input.GetButtonDown("Joy10"))
        {
            m_pad.Add(type, "Joy10");
            return true;
        }
        else if (Input.GetButtonDown("Joy11"))
        {
            m_pad.Add(type, "Joy11");
            return true;
        }
        else if (Input.GetButtonDown("iosY"))
        {
            m_pad.Add(type, "iosY");
            return true;
        }
        else if (Input.GetButtonDown("iosB"))
        {
            m_pad.Add(type, "iosB");
            return true;
        }
        else if (Input.GetButtonDown("iosA"))
        {
            m_pad.Add(type, "iosA");
            return true;
        }
        else if (Input.GetButtonDown("iosX"))
        {
            m_pad.Add(type, "iosX");
            return true;
        }
        else
        {
            return false;
        }
    }

	#region CutsceneBtn
	/// <summary>
	/// Places, shows or hides the cutscene button and replaces its callback. Passing a null action
	/// makes OnCutsceneBtn return false.
	/// </summary>
	public void ToggleCutsceneButton(bool yes, System.Func<bool> action, Vector3 conveyPosition)
    {
		cutsceneBtnPosCtrl.worldPoint = conveyPosition;
		cutSceneBtn.gameObject.SetActive(yes);
		OnCutsceneObjectTouched = action;
    }

    /// <summary>
    /// Returns false while the UI is paused, while the button is disabled, or when no callback is
    /// set.
    /// </summary>
    public bool OnCutsceneBtn()
    {
        if (PauseController.Instance.UIPause)
            return false;
        if (!CutsceneBtn.Enable)
        {
            return false;
        }
        if (OnCutsceneObjectTouched != null)
        {
			return OnCutsceneObjectTouched();
        }
		return false;
    }
	#endregion

	#region KeyDialog
	/// <summary>
	/// The GameObject is toggled only when its state differs, but the button's own SetActive always
	/// runs. The button is then moved onto the selected chest, if any. OpenChestBtn is used without
	/// a null check.
	/// </summary>
	public void ToggleKeyDialogButton(bool yes)
	{
		if (TELRIRELMainController.Instance == null)
		{
			return;
		}
		if (OpenChestBtn.gameObject.activeSelf != yes)
		{
			OpenChestBtn.gameObject.SetActive(yes);
		}
		OpenChestBtn.SetActive(yes);

		if (TELRIRELMainController.Instance.SelectedChest != null)
		{
			OpenChestBtn.SetPosition(TELRIRELMainController.Instance.SelectedChest.Radar2DPosition);
		}
	}
    /// <summary>
    /// Asks the main PC, which must be a PCController, to open the chest. A visible button stays
    /// active only if opening failed.
    /// </summary>
    public bool AttackOpenChest()
    {
        if (PauseController.Instance.UIPause)
            return false;
        if (TELRIRELMainController.Instance == null)
        {
            return false;
        }

        bool bRtn = (TELRIRELMainController.Instance.MainPC as PCController).DoOpenChest();
        if (OpenChestBtn.Visable)
        {
            OpenChestBtn.SetActive(!bRtn);
        }
        return bRtn;
    }
    public void OnKeySelected()
    {
        AttackOpenChest();
    }
	#endregion

	/// <summary>
	/// The first pass looks through skills 0 to 2 and stops at the first effect with SkillType 700.
	/// The second pass hands that flag to the slots, pairing slot i with skill i-1. For example,
	/// i=2 gives skill index 1 and the SKILL2 slot. Null skills are skipped in both passes.
	/// </summary>
	public void ResetGamePadIcon()
	{
		if (Scene3D.Scene3DInstance.MainPCCtrl == null || Scene3D.Scene3DInstance.MainPCCtrl.Influence == null)
        {
			return;
        }

		bool infernalExplode = false;
		for (int i = 1; i < 4; ++i)
		{
			FightSkill skill = Scene3D.Scene3DInstance.MainPCCtrl.Influence.m_Skills[i - 1];
			if (skill == null)
            {
				continue;
            }
			for (int j = 0, max = skill.m_FEffects.Count; j < max; ++j)
			{
				FightEffect effect = skill.m_FEffects[j];
				if (effect.SkillType == 700)
                {
					infernalExplode = true;
					break;
                }
			}
			if (infernalExplode)
            {
				break;
            }
		}

		for (int i = 1; i < 4; ++i)
		{
			if (Scene3D.Scene3DInstance.MainPCCtrl.Influence.m_Skills[i - 1] == null)
            {
				continue;
            }
			_pButtonsRapidFire[i].ResetSkillIcon(Scene3D.Scene3DInstance.MainPCCtrl.Influence.m_Skills[i - 1], Scene3D.Scene3DInstance.MainPCCtrl, infernalExplode);
		}
	}
}
