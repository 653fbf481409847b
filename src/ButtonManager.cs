/*
 * Collects the HUD's buttons into one array indexed by EButton, then lets game code enable them,
 * refresh their cooldowns, attach click callbacks and point one shared guide arrow at them. The
 * constructor fills the button and rapid-fire arrays from the player-stats, gamepad and
 * level-option HUD parts, leaving a slot null when its part or button is absent. Every method that
 * reads a slot checks for null first, except GetButton, which returns it as is.
 * currentEArrowPriority decides which show request owns the arrow, and HideBtnArrow hands
 * ownership back to None.
 */
using System.Collections.Generic;
using UnityEngine;

public class ButtonManager
{
	/// <summary>
	/// Declaration order is the ranking: a show call is ignored while the current value is greater
	/// than its own, so later members win over earlier ones; no show method here asks for Force,
	/// but HideBtnArrow(Force) clears any arrow.
	/// </summary>
	public enum EArrowPriority
	{
		None,
		KeyBtn,
		CutsceneBtn,
		CommonBtn,
		Joystick,
		DOdbject,
		Force,
	}

	public const int DefaultCharacterBtnCount = 3;	// 默认可見的角色按鈕（其餘是備用的）

	private TELRIRELMainController mainCtrl;
	/// <summary>
	/// Indexed by (int)EButton and sized to EButton.Max; a slot stays null when its HUD button is
	/// missing.
	/// </summary>
	private HUDButton[] buttons;
    /// <summary>
    /// Holds the same objects as the matching buttons slots for attack, the three skills and dodge,
    /// plus the auto button's component.
    /// </summary>
    private HUDPadRapidFire[] rapidFire;    // 連發的按鈕

	private GameObject _BtnArrow;
	/// <summary>
	/// Priority of the current arrow owner; it starts as None, the enum's default, which any show
	/// request may take over.
	/// </summary>
	private EArrowPriority currentEArrowPriority;

	public ButtonManager(TELRIRELMainController mainCtrl)
	{
		this.mainCtrl = mainCtrl;
		this.buttons = new HUDButton[(int)EButton.Max];
        this.rapidFire = new HUDPadRapidFire[(int)EButton.Max];

		// Unity object truthiness: with no HUD controller nothing is wired and every slot stays
		// null, yet IsEnableAllButton still starts true.
		if (this.mainCtrl.GameUI.m_ctrl)
		{
			InitPlayerState(this.mainCtrl.GameUI.m_ctrl.HUD_PlayerStats);
			InitGamePadButton(this.mainCtrl.GameUI.m_ctrl.HUD_GamePadButton);
			InitLevelOption(this.mainCtrl.GameUI.m_ctrl.HUD_LevelOption);
		}

		this.IsEnableAllButton = true;
	}
	public bool IsEnableAllButton { get; private set; }

	private void InitPlayerState(HUDCharacterState characterState)
	{
		if (characterState == null)
		{
			return;
		}

		List<HUDCharacter> charList = characterState.character;
		int charCount = charList.Count;
		// Caps the count so only slots CharBtn1 + 0..2 are filled; with five characters the last
		// two are ignored.
		charCount = Mathf.Min(charCount, DefaultCharacterBtnCount);
		for (int i = 0; i < charCount; i++)
		{
			// Skipping keeps the index, so slot CharBtn1 + i always matches character[i], the
			// mapping RefreshCD reverses.
			if (charList[i].buttonIndex == -1)
			{
				continue;
			}
			HUDButton btn = charList[i];
			this.buttons[(int)EButton.CharBtn1 + i] = btn;
		}
	}
	private void InitGamePadButton(HUDGamepadButton gamepadButton)
	{
		if (gamepadButton == null)
		{
			return;
		}

		// 技能/攻擊按鈕
		this.buttons[(int)EButton.AttackBtn] = (HUDButton)gamepadButton._pButtonsRapidFire[0];
		this.buttons[(int)EButton.SkillBtn1] = (HUDButton)gamepadButton._pButtonsRapidFire[1];
		this.buttons[(int)EButton.SkillBtn2] = (HUDButton)gamepadButton._pButtonsRapidFire[2];
		this.buttons[(int)EButton.SkillBtn3] = (HUDButton)gamepadButton._pButtonsRapidFire[3];
		this.buttons[(int)EButton.DodgeBtn] = (HUDButton)gamepadButton._pButtonsRapidFire[4];

        // Same five objects as above, without the cast, so rapid fire can be toggled on them; the
        // list needs at least five entries in the order attack, skill 1 to 3, dodge.
        this.rapidFire[(int)EButton.AttackBtn] = gamepadButton._pButtonsRapidFire[0];
        this.rapidFire[(int)EButton.SkillBtn1] = gamepadButton._pButtonsRapidFire[1];
        this.rapidFire[(int)EButton.SkillBtn2] = gamepadButton._pButtonsRapidFire[2];
        this.rapidFire[(int)EButton.SkillBtn3] = gamepadButton._pButtonsRapidFire[3];
        this.rapidFire[(int)EButton.DodgeBtn] = gamepadButton._pButtonsRapidFire[4];

		// 開寶箱/劇情跳過
		this.buttons[(int)EButton.KeyBtn] = gamepadButton.OpenChestBtn;
		this.buttons[(int)EButton.CutsceneBtn] = gamepadButton.CutsceneBtn;
	}
	private void InitLevelOption(HUDLevelOption levelOption)
	{
		if (levelOption == null)
		{
			return;
		}
		this.buttons[(int)EButton.PauseBtn] = levelOption.PauseBtn;
		this.buttons[(int)EButton.AutoBtn] = levelOption.AutoBtn;

		// GetComponent returns null when the auto button has no HUDPadRapidFire, leaving that slot
		// empty.
		this.rapidFire[(int)EButton.AutoBtn] = levelOption.AutoBtn.GetComponent<HUDPadRapidFire>();
	}

	private void _AddAction(HUDButton button, System.Action OnButtonClick)
	{
		if (button == null)
		{
			return;
		}
		button.AddOnClickAction(OnButtonClick);
	}
	/// <summary>
	/// Attaches the same callback to every filled slot, so one handler hears clicks from all
	/// buttons.
	/// </summary>
	public void AddAction(System.Action OnButtonClick)
	{
		foreach (var iter in this.buttons)
		{
			this._AddAction(iter, OnButtonClick);
		}
	}
	public void RefreshCD(EButton eButton)
	{
		int i = (int)eButton;
		if (this.buttons[i] == null)
		{
			return;
		}
		// Slots map back by offset: CharBtn2 resets character[1], and SkillBtn3 passes the negated
		// CoolDown of the main PC's skill 2 to CutLastCoolDownTime; any other button does nothing.
		switch (eButton)
		{
		case EButton.CharBtn1:
		case EButton.CharBtn2:
		case EButton.CharBtn3:
			this.mainCtrl.GameUI.m_ctrl.HUD_PlayerStats.character[i-(int)EButton.CharBtn1].ResetCD();
			break;
		case EButton.SkillBtn1:
		case EButton.SkillBtn2:
		case EButton.SkillBtn3:
			{
				int iSkillIndex = i-(int)EButton.SkillBtn1;
				FightSkill skill = this.mainCtrl.MainPC.Influence.m_Skills[iSkillIndex];
				skill.CutLastCoolDownTime(-skill.CoolDown);
			}
			break;
		}
	}
	public void EnableButton(EButton eButton, bool value)
	{
		int i = (int)eButton;
		if (this.buttons[i] == null)
		{
			return;
		}

		// Only enabling touches visibility; disabling leaves the object active and just calls
		// SetEnable(false).
		if (value)
		{
			switch (eButton)
			{
			case EButton.AutoBtn:
				{
					// The auto button reappears only when the level option allows auto; KeyBtn and
					// CutsceneBtn are enabled but never activated here.
					if (this.mainCtrl.GameUI.m_ctrl.HUD_LevelOption.buttonAutoEnable_auto)
					{
						this.buttons[i].SetActive(value);
					}
				}
				break;
			case EButton.KeyBtn:
			case EButton.CutsceneBtn:
				break;
			default:
				this.buttons[i].SetActive(value);
				break;
			}
		}

		this.buttons[i].SetEnable(value);
	}
	public void EnableAllButton(bool value)
	{
		// The flag is stored before the loop, so it holds the requested value even when some slots
		// are null and skipped.
		this.IsEnableAllButton = value;
		for (int i = 0; i < (int)EButton.Max; i++)
		{
			this.EnableButton((EButton)i, value);
		}
	}
	public void EnableButtonRapidFire(EButton eButton, bool value)
	{
        // Only AttackBtn, SkillBtn1 and SkillBtn2 are toggled; any other value is ignored.
        switch (eButton)
        {
            case EButton.AttackBtn:
            case EButton.SkillBtn1:
            case EButton.SkillBtn2:
                if (this.rapidFire[(int)eButton] != null)
                    this.rapidFire[(int)eButton].SetRapidFire(value);
                break;
        }
	}

	public HUDButton GetButton(EButton eButton)
	{
		return this.buttons[(int)eButton];
	}
	public GameObject GetButtonGameObject(EButton eButton)
	{
		if (this.buttons[(int)eButton] == null)
			return null;

		return this.buttons[(int)eButton].gameObject;
	}

	#region 箭號
	private GameObject BtnArrow
	{
		get
		{
			// Created on first use; Unity's null check also builds a new one if the object was
			// destroyed.
			if (this._BtnArrow == null)
				this._BtnArrow = mainCtrl.GameUI.CreateBtnArrow();
			return this._BtnArrow;
		}
	}
	public void ShowBtnArrow(EButton eButton, EDirection eDirection)
	{
		EArrowPriority eArrowPriority = EArrowPriority.None;
		// Key and cutscene requests return at once when they already own the arrow, so repeats
		// don't move it; every other button maps to CommonBtn and is placed again on each call.
		switch (eButton)
		{
		case EButton.KeyBtn:
			eArrowPriority = EArrowPriority.KeyBtn;
			if (this.currentEArrowPriority == eArrowPriority)
			{
				return;
			}
			break;
		case EButton.CutsceneBtn:
			eArrowPriority = EArrowPriority.CutsceneBtn;
			if (this.currentEArrowPriority == eArrowPriority)
			{
				return;
			}
			break;
		default:
			eArrowPriority = EArrowPriority.CommonBtn;
			break;
		}

		if (this.currentEArrowPriority > eArrowPriority)
		{
			return;
		}
		// Priority is taken before the null-button check, so a missing button still blocks lower
		// requests though the arrow stays where it was.
		currentEArrowPriority = eArrowPriority;

		HUDButton button = this.buttons[(int)eButton];
		if (button == null)
		{
			return;
		}
		this.BtnArrow.transform.position = button.Position;
		// Rotation is reset before turning about the z axis by 90 degrees per EDirection step,
		// e.g. a value of 2 gives 180, so repeated calls don't add up.
		this.BtnArrow.transform.rotation = Quaternion.identity;
		this.BtnArrow.transform.Rotate(Vector3.forward, (float)eDirection * 90f);
	}
	public void ShowDOdbjectArrow(int monsterID)
	{
		EArrowPriority _currentEArrowPriority = EArrowPriority.DOdbject;
		if (this.currentEArrowPriority > _currentEArrowPriority)
		{
			return;
		}
		this.currentEArrowPriority = _currentEArrowPriority;

		// Places the arrow 2 units above the first DObject with this MonsterID, converted to
		// HUD-local coordinates; with no match the priority is still taken and the arrow does not
		// move.
		foreach (IController iter in this.mainCtrl.iCtrlManager.DObjects)
		{
			if (iter.CharAttr.MonsterID != monsterID)
			{
				continue;
			}

			this.BtnArrow.transform.localPosition = this.mainCtrl.GameUI.CountWorld2ScreenLocal(iter.UnityTransform.position + Vector3.up * 2.0f);
			break;
		}
	}
	public void ShowJoystickBtnArrow()
	{
		EArrowPriority _currentEArrowPriority = EArrowPriority.Joystick;
		if (this.currentEArrowPriority > _currentEArrowPriority)
		{
			return;
		}
		this.currentEArrowPriority = _currentEArrowPriority;

		// JoystickBtn
		this.BtnArrow.transform.position = this.mainCtrl.GameUI.m_ctrl.joystickAdapter.JoystickSpriteBG.transform.position;
	}
	/// <summary>
	/// The argument is the caller's level: the arrow clears only when its owner ranks at or below
	/// it, e.g. HideBtnArrow(KeyBtn) leaves a Joystick arrow alone.
	/// </summary>
	public void HideBtnArrow(EArrowPriority eArrowPriority)
	{
		if (this.currentEArrowPriority == EArrowPriority.None)
		{
			return;
		}
		if (this.currentEArrowPriority > eArrowPriority)
		{
			return;
		}
		currentEArrowPriority = EArrowPriority.None;

		// Parked off screen, not destroyed, so the next show call reuses the same object.
		this.BtnArrow.transform.localPosition = HUDGameUI.OutScreenPos;
	}

	// 更新箭頭位置
	public void UpdateArrowPosition()
	{
		// Only key and cutscene arrows follow their buttons on each call; other owners keep their
		// last position.
		switch (this.currentEArrowPriority)
		{
		case EArrowPriority.KeyBtn:
			if (this.buttons[(int)EButton.KeyBtn] != null)
				this.BtnArrow.transform.position = this.buttons[(int)EButton.KeyBtn].transform.position;
			break;
		case EArrowPriority.CutsceneBtn:
			if (this.buttons[(int)EButton.CutsceneBtn] != null)
				this.BtnArrow.transform.position = this.buttons[(int)EButton.CutsceneBtn].transform.position;
			break;
		}
	}
	#endregion
}
