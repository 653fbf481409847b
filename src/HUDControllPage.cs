/*
 * Builds the battle HUD under a top page. Show creates a holder panel once, then a contents
 * object, and instantiates each HUD prefab from Resources into it, keeping a typed reference to
 * each. The contents are built only while contents is null, so after FakeHiding destroys them the
 * next Show rebuilds them. SetJoystickPanelEnable turns the virtual joystick panel on and off, and
 * keeps the joystick object inactive in the PVP modes.
 */
using static Scene3D;
using UnityEngine;

public class HUDControllPage : UIPageManager.UIPage
{
	public override string Name
	{
		get { return "HUDControllPage"; }
	}

	public override UIPanel PagePanel
	{
		// Resolved through panel, so Show must already have created it or it must be assigned.
		get { return panel.GetComponentInParent<UIPanel>(); }
	}

	public GameObject panel, contents;
	private UIPageManager manager;
	public HUDGamepadButton HUD_GamePadButton;
	public HUDCharacterState HUD_PlayerStats;
	public HUDCharacterState HUD_EnemyPlayerStats;
	public HUDLevelInfo HUD_LevelInfo;
	public HUDMissionInfo HUD_Bottom;
	public HUDPlayerRewards HUD_Rewards;
	public HUDLevelOption HUD_LevelOption;
	public GameObject HUD_Joystick;
	public EasyJoystickAdapter joystickAdapter;

    [SerializeField]
	private UIPanel JoyStickPanel;

	public override void Show(GameObject topPage)
	{
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}

		// The holder survives FakeHiding; only contents gets recreated.
		if (panel == null)
		{
			panel = NGUITools.AddChild(topPage);
			panel.name = "HUDControllPagePanel";
		}

		if (contents != null)
		{
			return;
		}

		contents = NGUITools.AddChild(panel);
		contents.name = "HUDControllPageContents";
		HUD_GamePadButton =
			(NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/HUD_GamePadButton") as GameObject)
			                     .GetComponent<HUDGamepadButton>());
		HUD_PlayerStats =
			(NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/HUD_PlayerStats") as GameObject)
			                     .GetComponent<HUDCharacterState>());
		HUD_EnemyPlayerStats =
			(NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/HUD_EnemyPlayerStats") as GameObject)
			                     .GetComponent<HUDCharacterState>());
		HUD_LevelInfo =
			(NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/HUD_LevelInfo") as GameObject)
			                     .GetComponent<HUDLevelInfo>());
		HUD_Bottom =
			(NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/HUD_Bottom") as GameObject)
			                     .GetComponent<HUDMissionInfo>());
		HUD_Rewards =
			(NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/HUD_Rewards") as GameObject)
			                     .GetComponent<HUDPlayerRewards>());
		// Rewards are linked to their own object and to the bottom mission HUD, which must
		// therefore be created first.
		HUD_Rewards.HUDScreenFront = HUD_Rewards.gameObject;
		HUD_Rewards.pHUDMissionMessage = HUD_Bottom.gameObject;
		HUD_LevelOption =
			(NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/HUD_LevelOption") as GameObject)
			                     .GetComponent<HUDLevelOption>());
		HUD_Joystick =
			NGUITools.AddChild(contents, Resources.Load("UILocal/Prefabs/HUD_EasyJoystick") as GameObject);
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

	public override void FakeHiding()
	{
		Destroy(contents);
		contents = null;
	}

	public void SetupJoystick(EasyJoystickAdapter JoystickAdapter)
	{
		JoystickAdapter.SetupJoystick();
	}

	public void SetJoystickPanelEnable(bool yes)
	{
		if (yes)
		{
			// 雙人PVP不能用虛擬搖桿
			if (!Scene3DInstance.GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3, Game.BattleType.PVP4) &&
			    !HUD_Joystick.activeSelf)
			{
				// 在關卡才需要加入ITouch      PVP裡面不該執行 這會和PVP的touch複寫
				HUD_Joystick.SetActive(yes);
			}

			// 聽說UIPanel關掉後改變就不生效了，用這個重置
			joystickAdapter.JoystickSprite.SetDirectParent(JoyStickPanel);
			// Both joystick sprites are reattached to JoyStickPanel every time the panel is
			// enabled.
			joystickAdapter.JoystickSpriteBG.SetDirectParent(JoyStickPanel);
		}

		// Disabling turns off only the panel; the joystick object stays active.
		JoyStickPanel.enabled = yes;
	}

	public void SetJoystickAlpha(float alpha)
	{
		joystickAdapter.SetJoystickAlpha(alpha);
	}
}
