/*
 * Helper window that points the player to ways of getting stronger. Initialize fills every label
 * from localization and wires the buttons: grade, star and skill open the hero view, equip opens
 * the enhance window, VIP opens the store, and Go runs nextAction if one is set. The skill and
 * enhance buttons are greyed with an "_a" sprite suffix while the system is locked at the player's
 * level, and clicking them then shows a lock message instead. The check box toggles a flag and
 * stores it as a time string under PlayerPrefs "ShowTip". SetType changes the layout only for
 * HelpType.Lose.
 */
using UnityEngine;
using System;
using GLib;

public class UIHelper : CUIWindow
{

	public System.Action nextAction;

	public UIButton btn_GradeUp, btn_StarUp, btn_SkillUp, btn_EquipUp, btn_VIPUp;

	public UILabel Lb_GradeUp, Lb_StarUp, Lb_SkillUp, Lb_EquipUp, Lb_VIPUp;

	public UIButton Btn_Close, Btn_Go;


	public UILabel Lb_Go;

	public UIButton Btn_Check;

	public UISprite Sp_Check;

	public UILabel Lb_Check;

	bool ShowCheck = false;

	public UILabel Lb_NotEnough;

	public UILabel Lb_Title;

	public override void Initialize()
	{
		Lb_GradeUp.text = Localization.Get("UI200003");
		Lb_StarUp.text = Localization.Get("UI200004");
		Lb_SkillUp.text = Localization.Get("UI200005");
		Lb_EquipUp.text = Localization.Get("UI200006");
		Lb_VIPUp.text = Localization.Get("UI200007");

		Lb_Go.text = Localization.Get("UI200009");
		Lb_Check.text = Localization.Get("UI200008");
		Lb_NotEnough.text = Localization.Get("UI200002");
		Lb_Title.text = Localization.Get("UI200001");

		


		//英雄系統
		btn_GradeUp.onClick.Clear();
		btn_GradeUp.onClick.Add(new EventDelegate(delegate
		{
			OnHeroeBtn();
		}));

		btn_StarUp.onClick.Clear();
		btn_StarUp.onClick.Add(new EventDelegate(delegate
		{
			OnHeroeBtn();
		}));


		//技能系統
		if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Skill"))
		{
			// Every child sprite gets "_a" appended once here, based on the player's level when
			// the window opens.
			var sprite = btn_SkillUp.GetComponentsInChildren<UISprite>();
			foreach (var s in sprite)
			{
				s.spriteName = s.spriteName + "_a";

			}
		}
		btn_SkillUp.onClick.Clear();
		btn_SkillUp.onClick.Add(new EventDelegate(delegate
		{
			// The lock is checked again on click because the level can change while the window is
			// open.
			if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Skill"))
			{
				Singleton<CUIManager>.Instance.ShowSystemLock("Skill");
				return;
			}

			OnHeroeBtn();
		}));


		//強化系統
		if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Enchance"))
		{
			var sprite = btn_EquipUp.GetComponentsInChildren<UISprite>();
			foreach (var s in sprite)
			{
				s.spriteName = s.spriteName + "_a";

			}
		}
		btn_EquipUp.onClick.Clear();
		btn_EquipUp.onClick.Add(new EventDelegate(delegate
		{
			if (!CommonData.Instance.IsSystemOpen(Singleton<MainPlayer>.Instance.Level, "Enchance"))
			{
				// The enhance lock uses an alert built from GetSystemLockMessage, while the skill
				// lock uses ShowSystemLock.
				Singleton<CUIManager>.Instance.ShowAlertMessage(getAlertString("Enchance"));
				return;
			}


			Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIEnchance", true, true, false, false);
		}));


		//VIP系統
		btn_VIPUp.onClick.Clear();
		btn_VIPUp.onClick.Add(new EventDelegate(delegate
		{
			Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/Store/UIStore", true, true, true, false);

		}));


		Btn_Close.onClick.Clear();
		Btn_Close.onClick.Add(new EventDelegate(delegate
		{
			OnUndo();

		}));

		Btn_Go.onClick.Clear();
		Btn_Go.onClick.Add(new EventDelegate(delegate
		{
			if (nextAction != null)
				nextAction();
		}));

		Btn_Check.onClick.Clear();
		Btn_Check.onClick.Add(new EventDelegate(delegate
		{
			// Checking stores the current time under "ShowTip", unchecking stores
			// DateTime.MinValue, and Save writes it at once.
			ShowCheck = !ShowCheck;
			Sp_Check.gameObject.SetActiveSafe(ShowCheck);

			if (ShowCheck)
				PlayerPrefs.SetString("ShowTip", DateTime.Now.ToString());
			else
				PlayerPrefs.SetString("ShowTip", DateTime.MinValue.ToString());
			PlayerPrefs.Save();



		}));

		// The check mark always starts from ShowCheck, which is false, and is not read back from
		// PlayerPrefs.
		Sp_Check.gameObject.SetActiveSafe(ShowCheck);
	}

	public void SetType(HelpType _type)
	{
		// Lose hides the Go button and the not-enough label and moves the check button; other
		// types keep the defaults set in Initialize.
		if (_type == HelpType.Lose)
		{
			
			Lb_Go.text = Localization.Get("UI200010");
			Btn_Go.gameObject.SetActiveSafe(false);
			Btn_Check.gameObject.transform.localPosition = new Vector3(101, -177.8f);
			Lb_NotEnough.gameObject.SetActiveSafe(false);
		}
	}

	void OnHeroeBtn()
	{
		// Any earlier hero view is hidden before a new one is shown and added to the window stack.
		Singleton<CUIManager>.Instance.HideLastWindow("UILocal/Prefabs/UIHeroView");
		Singleton<CUIManager>.Instance.ShowWindow("UILocal/Prefabs/UIHeroView",
			ShowWindowParam.AddStackUI | ShowWindowParam.ShowLastUINow, null);
	}

	private string getAlertString(string tableName)
	{
		return Singleton<CUIManager>.Instance.GetSystemLockMessage(tableName);
	}

	public override string GetPath()
	{
		return "UILocal/Prefabs/Helper/UIHelper";
	}

	/// <summary>
	/// Close and back both end here, closing the window and reporting the undo as handled.
	/// </summary>
	public override bool OnUndo()
	{
		OnClose();
		return true;
	}
}
