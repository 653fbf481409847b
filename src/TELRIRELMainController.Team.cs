/*
 * Manages which characters are on the field and controlled, where teams stand at battle start, a
 * slow-motion resist-break camera sequence, cut-in camera rotations, and gamepad buttons that act
 * on the main PC. Exchange swaps a character for the next member of its exchange group across
 * every team and camp list of iCtrlManager and hands over position, movement, HP/MP, buffs, HUD
 * and AI. ChangePC(int) either passes to a mode-specific focus change or swaps PlayerTeam slot 0
 * with another slot, and ChangePC(GameObject) retries it over each slot. The resist-break members
 * share _isResistBreakActioning, _StopResistBreak, _ResistIC and _ResistSFX, and
 * StopResistBreakAction raises the stop flag that the running coroutine polls each frame. Cut-in
 * rotations use fTimePlayed and bRuningRotat to skip overlapping non-forced requests.
 */
using UnityEngine;
using Game;
using System.Collections;
using FightingBehavior;
using System.Collections.Generic;
using System.Linq;
using System;

public partial class TELRIRELMainController : Scene3D, IHUDControllerActor
{
	/// <summary>
	/// The partner b is the entry after a in GetExchangeList(a), wrapping to the start: [x,a,y]
	/// gives y and [x,y,a] gives x. If the list is null or lacks a, null is returned. If a is the
	/// only entry, b is a itself.
	/// </summary>
	public PCController Exchange(PCController a)
	{
		// Read before the lists are rewritten, so the later branch knows a was the controlled
		// character.
		bool recover = MainPC == a;

		List<PCController> atkGroup = GetExchangeList(a);
		if (atkGroup == null) return null;

		PCController b = null;

		for (int i = atkGroup.Count - 1; i >= 0; i--)
		{
			if (atkGroup[i] == a)
			{
				b = (i + 1 == atkGroup.Count) ? atkGroup[0] : atkGroup[i + 1];
				break;
			}
		}

		if (b == null) return null;

		// Instance IDs and controllers are exchanged in the ID lists, both camp groups and all
		// four team lists together, so no grouping is left naming a in b's place.
		var aInstID = a.gameObject.GetInstanceID();
		var bInstID = b.gameObject.GetInstanceID();
		_Exchange(iCtrlManager.PcCampGroupInstanceIDs, aInstID, bInstID);
		_Exchange(iCtrlManager.EnemyCampGroupInstanceIDs, aInstID, bInstID);
		_Exchange(iCtrlManager.PcCampGroup, a, b);
		_Exchange(iCtrlManager.EnemyCampGroup, a, b);
		_Exchange(iCtrlManager.PCTeam, a, b);
		_Exchange(iCtrlManager.PlayerTeam, a, b);
		_Exchange(iCtrlManager.FriendTeam, a, b);
		_Exchange(iCtrlManager.EnemyTeam, a, b);

		// b takes over a's slot, team type, position, facing, grid and movement state so it
		// appears exactly where a stood. A grid system is attached only when b has none, before
		// a's movable state is cloned into it.
		b.TeamIndex = a.TeamIndex;
		b.teamType = a.teamType;
		b.SetPosition(a.transform.position);
		if (b.movable.gridSystem == null)
		{
			b.movable.AddGridSystem(Scene3DInstance.GridSystem);
		}
		b.movable.clone(a.movable);
		b.Face = a.transform.forward;
		b.grid = a.grid;

		FakeParentManager.Instance.ExChange(a.gameObject, b.gameObject);

		// In PVP, ARAM and Mine modes a's HUD is hidden and b's shown. b's HUD is built only on
		// first use, with a's account name, a black bar on the PC camp and red otherwise, and kill
		// info sized by the opposing team's count.
		if (IsPVPmode || IsARAMmode || GameMode(Game.BattleType.Mine))
		{
			if (a.HUDObject != null)
			{
				a.HUDObject.Toggle(false);
			}
			if (b.HUDObject == null)
			{
				b.AccountName = a.AccountName;
				b.BindHUD(b.Camp == CampType.PcCamp ? HUDHPBarSprite.BarColor.BLACK : HUDHPBarSprite.BarColor.RED);
				b.Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type.NORMAL);
				b.Update_ARAM_Type_Name(b.AccountName);
				b.Update_ARAM_Type_MaxHp();
				var hasRival = (b.Camp == CampType.PcCamp) ? iCtrlManager.PlayerTeam : iCtrlManager.EnemyTeam;
				b.killInfo = new PCController.ARAM_Kill_Info(hasRival, b, b.Camp, GameUI, b.AccountName, b.Camp == CampType.PcCamp ? iCtrlManager.EnemyTeam.Count : iCtrlManager.PlayerTeam.Count);
			}
			b.HUDObject.Toggle(true);
		}
		
		// HP and MP pass as percentages, so a at 50% leaves b at 50% of its own maximum even when
		// the maximums differ.
		b.CharAttr.SetHPPercentage(a.CharAttr.GetHPPercentage());
		b.UpdateHUDValue();

		b.CharAttr.SetMPPercentage(a.CharAttr.GetMPPercentage());

		a.Influence.TransferBuff2B(b.Influence);

		b.enabled = a.enabled;
		// The out/in transitions run only when a's object is active.
		if (a.gameObject.activeSelf)
		{
			a.ExchangeOut();
			b.ExchangeIn();
		}
		iCtrlManager.ClearAITarget(a);

		// When a was the controlled character, PVP, PVP2 and PVP3 turn b's AI on directly while
		// other modes let RefreshAutoAIEnable decide. The leader arrow, camera, light, view mode
		// and gamepad icon then follow b. A non-controlled b always gets its AI enabled and reset.
		if (recover)
		{
			if (GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3))
			{
				b.AI.enabled = true;
				b.AI.Reset();
			}
			else
			{
				RefreshAutoAIEnable();
			}
			leaderArrow.PC = b.transform;
			SetWallDetection();
			MainCameraCtrl.ChangeTarget(b.transform, SmoothFollow.CameraState.NormalTargeting);
			ChangeLightOwner(a, b);
			ViewModeHandle();
			GameUI.ResetGamePadIcon();
		}
		else
		{
			b.AI.enabled = true;
			b.AI.Reset();
		}

		// The head icon is set at b's inherited TeamIndex in the panel for its team type.
		switch (b.teamType)
		{
			case PCController.TeamType.Player:
				GameUI.SetPlayerIcon(b.TeamIndex, b.CharAttr.HeadTexture);
				break;
			case PCController.TeamType.Friend:
				GameUI.SetFriendIcon(b.TeamIndex, b.CharAttr.HeadTexture);
				break;
			case PCController.TeamType.Enemy:
				GameUI.SetEnemyIcon(b.TeamIndex, b.CharAttr.HeadTexture);
				break;
		}

		return b;
	}

	/// <summary>
	/// The search box has side length radius, so it reaches radius/2 from the character. With no
	/// grid found the call repeats with radius one larger (7.5, 8.5, 9.5 …). Otherwise a random
	/// grid is picked (the integer Range excludes Count) and the character is placed at its center.
	/// </summary>
	public static void ChangePCRandomPosition(CharController ch, float radius)
	{
		Bounds b = new Bounds(ch.Position, Vector3.one * radius);
		List<Grid> includeGrids = new List<Grid>();
		Scene3D.Scene3DInstance.GridSystem.GetCircleIncludeGridsInCurrentZone(b, includeGrids, null);
		if (includeGrids.Count == 0)
		{
			ChangePCRandomPosition(ch, ++radius);
		}
		else
		{
			Grid grid = includeGrids[UnityEngine.Random.Range(0, includeGrids.Count)];
			Vector3 randomPosition = grid.Bound.center;
			ch.SetPosition(randomPosition);
			ch.UpdateGrid();
		}
	}
	/// <summary>
	/// Acts only for the main PC outside ARAM and Mine modes. Slots are tried from 0 and the first
	/// successful ChangePC(i) stops the loop. After it, an unparented camera refocuses on the new
	/// main PC, a running resist break is stopped, and the PC may be moved up to 7.5 units away.
	/// </summary>
	public override void ChangePC(GameObject curr, bool ChangePos)
	{
		if (IsMainPC(curr) && !IsARAMmode && !GameMode(Game.BattleType.Mine))
		{
			// Use hp status to find out whether next character available
			for (int i = 0, imax = iCtrlManager.PlayerTeam.Count; i < imax; i++)
			{
				if (ChangePC(i))
				{
					if (MainCameraCtrl.transform.parent == null)
					{
						MainCameraCtrl.FocusOn(MainPC.transform, false, null);
						MainCameraCtrl.SetWaitingTerm(0.25f);
						MainCameraCtrl.SetCameraMoveSpeed(50f);
					}
					if (IsResistBreakActioning)
					{
						StopResistBreakAction();
					}
					if (ChangePos)
					{
						ChangePCRandomPosition(MainPC, 7.5f);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Guards run in order: both camera controllers disabled, index past the end, dead target,
	/// change already in progress. PVP3 asks its manager first. PVP, PVP2 and PVP4 only change
	/// focus. WorldBoss changes focus, enables AI and always returns true. ARAM and Mine use ARAM
	/// focus. Only the remaining modes swap slots here.
	/// </summary>
	public bool ChangePC(int index)
	{
		if (!MainCameraCtrl.enabled && cameraMover != null && !cameraMover.enabled)
		{
			return false;
		}
		if (index > iCtrlManager.PlayerTeam.Count - 1)
		{
			return false;
		}
		if (iCtrlManager.PlayerTeam[index].IsDead)
		{
			return false;
		}
		if (IsChangingPC(index))
		{
			return false;
		}
		if (Scene3D.Scene3DInstance.GameMode(BattleType.PVP3))
		{
			if (((FightingBehavior.Manager.Instance as PVP3).CanChangePC(index)))
			{
				return ChangePVPFocus(index);
			}
			return false;
		}
		if (Scene3D.Scene3DInstance.GameMode(BattleType.PVP, BattleType.PVP2, BattleType.PVP4))
		{
			return ChangePVPFocus(index);
		}
		if (Scene3D.Scene3DInstance.GameMode(BattleType.WorldBoss))
		{
			ChangePVPFocus(index);
			iCtrlManager.PlayerTeam[index].SetAIEnable(true);
			RefreshAutoAIEnable();
			(iCtrlManager.PlayerTeam[index] as PCController).CloseUserMovingController();
			return true;
		}
		if (IsARAMmode || GameMode(BattleType.Mine))
		{
			return ChangeARAMFocus(index);
		}
		// The leader must pass _CanChangePlayer. The UI's own check is skipped when the leader is
		// dead.
		if (!_CanChangePlayer(iCtrlManager.PlayerTeam[0] as PCController, iCtrlManager.PlayerTeam[0].IsDead))
		{
			return false;
		}

		if (!GameUI.CanChangePC(index) && !iCtrlManager.PlayerTeam[0].IsDead)
		{
			return false;
		}

		// The leader, its grid and movement state are kept before slot 0 is overwritten, so the
		// incoming character can take them over.
		IController tempIController = iCtrlManager.PlayerTeam[0];

		Grid tempGrid = (iCtrlManager.PlayerTeam[0] as CharController).grid;
		MovableCharacter tempMovable = (iCtrlManager.PlayerTeam[0] as CharController).movable;

		// PCTeam is kept in step with PlayerTeam at both slots.
		iCtrlManager.PlayerTeam[0] = iCtrlManager.PlayerTeam[index];
		iCtrlManager.PCTeam[0] = iCtrlManager.PlayerTeam[index];
		(iCtrlManager.PlayerTeam[0] as PCController).TeamIndex = 0;
		(iCtrlManager.PlayerTeam[0] as CharController).SetPosition(tempIController.Position);
		iCtrlManager.PlayerTeam[0].UnityTransform.forward = tempIController.UnityTransform.forward;
		(iCtrlManager.PlayerTeam[0] as CharController).grid = tempGrid;
		(iCtrlManager.PlayerTeam[0] as CharController).movable.clone(tempMovable);
		(iCtrlManager.PlayerTeam[0] as PCController).PCIn();
		(iCtrlManager.PlayerTeam[0] as PCController).StartUCBuffTimer();
		ChangeLightOwner(tempIController as PCController, iCtrlManager.PlayerTeam[0] as PCController);

		// The old leader goes to the vacated slot and plays its out transition.
		iCtrlManager.PlayerTeam[index] = tempIController;
		iCtrlManager.PCTeam[index] = iCtrlManager.PlayerTeam[index];
		(iCtrlManager.PlayerTeam[index] as PCController).TeamIndex = index;
		(iCtrlManager.PlayerTeam[index] as PCController).PCOut();

		// A dead old leader, now at index, takes the dead HUD marking from slot 0.
		if (iCtrlManager.PlayerTeam[index].IsDead)
		{
			(iCtrlManager.PlayerTeam[0] as PCController).SetHUDDead(false);
			(iCtrlManager.PlayerTeam[index] as PCController).SetHUDDead(true);
		}

		// AI, leader arrow, wall detection, camera, AI targets and UI are updated only after both
		// slots are final.
		RefreshAutoAIEnable();
		leaderArrow.PC = iCtrlManager.PlayerTeam[0].UnityTransform;
		SetWallDetection();
		MainCameraCtrl.ChangeTarget(iCtrlManager.PlayerTeam[0].UnityTransform, SmoothFollow.CameraState.NormalTargeting);
		iCtrlManager.ClearAITarget(tempIController);
		GameUI.ChangePC(index);
		ViewModeHandle();
		return true;
	}

	/// <summary>
	/// Swaps two slots before battle without the camera or AI handover of ChangePC. Only upper
	/// bounds are checked. Only the character moved into index1 is repositioned. The first
	/// Projector under the old index1 character, or else its first Light, is reparented to the new
	/// one so the effect stays with that slot.
	/// </summary>
	public bool ChangePCAtInit(int index1, int index2)
	{
		if (index1 >= iCtrlManager.PlayerTeam.Count || index2 >= iCtrlManager.PlayerTeam.Count)
		{
			return false;
		}
		IController tempIController = iCtrlManager.PlayerTeam[index1];
		iCtrlManager.PlayerTeam[index1] = iCtrlManager.PlayerTeam[index2];
		iCtrlManager.PCTeam[index1] = iCtrlManager.PlayerTeam[index2];
		(iCtrlManager.PlayerTeam[index1] as PCController).TeamIndex = index1;
		(iCtrlManager.PlayerTeam[index1] as CharController).SetPosition(tempIController.Position);
		iCtrlManager.PlayerTeam[index1].UnityTransform.forward = tempIController.UnityTransform.forward;
		if ((tempIController as PCController).GetComponentsInChildren<Projector>(true).Length > 0)
		{
			(tempIController as PCController).GetComponentsInChildren<Projector>(true)[0].transform.parent =
				(iCtrlManager.PlayerTeam[index1] as PCController).transform;
		}
		else if ((tempIController as PCController).GetComponentsInChildren<Light>(true).Length > 0)
		{
			(tempIController as PCController).GetComponentsInChildren<Light>(true)[0].transform.parent =
				(iCtrlManager.PlayerTeam[index1] as PCController).transform;
		}
		
		iCtrlManager.PlayerTeam[index2] = tempIController;
		(iCtrlManager.PlayerTeam[index2] as PCController).TeamIndex = index2;
		iCtrlManager.PCTeam[index2] = iCtrlManager.PlayerTeam[index2];
		// Checked after the swap, so this is the character that left index1.
		if (iCtrlManager.PlayerTeam[index2].IsDead)
		{
			(iCtrlManager.PlayerTeam[index1] as PCController).SetHUDDead(false);
			(iCtrlManager.PlayerTeam[index2] as PCController).SetHUDDead(true);
		}
		GameUI.ChangePCAtInit(index1, index2);
		return true;
	}

	/// <summary>
	/// Acts only when the state changes. The voice cooldown ends lazily, on the first change after
	/// its 5-second timer passes. The voice plays only at or below 20% of MaxHP (MaxHP 1000 means
	/// HP 200 or less), and only if the hero table gives a non-empty "Hplow" name.
	/// </summary>
	public void LowHPAction(bool yes)
	{
		if (lowHPAction != yes)
		{
			lowHPAction = yes;
			GameUI.ShowRedScreen(yes);
			if (lowHPSoundCD && lowHPSoundCDTimer < Time.time)
			{
				lowHPSoundCD = false;
			}
			if (MainPC.CharAttr.HP <= MainPC.CharAttr.MaxHP * 0.2f && !lowHPSoundCD)
			{
				lowHPSoundCD = true;
				lowHPSoundCDTimer = Time.time + 5f;
				string soName = CommonData.Instance.mHeroTable.GetValue<string>(MainPC.CharAttr.HeroID, "Hplow", null);
				if (!string.IsNullOrEmpty(soName))
				{
					Singleton<GameSoundManager>.Instance.PlaySoundVoice(soName);
				}
			}
		}
	}

	#region Resist break action
	public bool IsResistBreakActioning
	{
		get { return _isResistBreakActioning; }
	}

	/// <summary>
	/// A request made while a sequence runs is ignored. The coroutine starts with a 0.1 s lead-in.
	/// </summary>
	public void ResistBreakAction(IController ic)
	{
		if (_isResistBreakActioning)
		{
			return;
		}

		_StopResistBreak = false;
		_isResistBreakActioning = true;
		_ResistIC = ic;

		DebugFight.LogTemp("(Resist Start) _ResistBreakAction, hp=" + ic.CharAttr.HP);
		StartCoroutine(_ResistBreakAction(ic, 0.1f));
	}

	/// <summary>
	/// The flag makes the running coroutine exit at its next check, and cleanup runs at once rather
	/// than waiting for it.
	/// </summary>
	public void StopResistBreakAction()
	{
		_StopResistBreak = true;
		_ResistBreakActionEnd(_ResistIC, _ResistSFX);
	}

	/// <summary>
	/// The panel appears after comboShowingTime only if the flag is still set; cleanup clears it so
	/// a stopped sequence shows nothing late.
	/// </summary>
	IEnumerator SResistBreak()
	{
		yield return new WaitForSeconds(comboShowingTime);
		if (canShowResistBreak)
		{
			GameUI.HUD_ResistBreak.SetActive(true);
		}
	}

	/// <summary>
	/// On cancel, state is cleared here only when no stop was requested, because a stop has already
	/// cleaned up.
	/// </summary>
	private IEnumerator _ResistBreakAction(IController ic, float delayTime)
	{
		if (ic.IsDead || _StopResistBreak)
		{
			DebugFight.LogTemp("(Resist) Cancel _ResistBreakAction");
			if (!_StopResistBreak)
			{
				_isResistBreakActioning = false;
				_ResistIC = null;
			}
			yield break;
		}

		// The HUD stays visible only on a tutorial movie screen.
		if ((!IsTutorial || !TutorialState.IsMovieScreen))
		{
			GameUI.ToggleHUD(false, true, true);
		}

		Transform hitTrans = (ic as CharController).CharAnimation.hitTrans;
		// With a hit transform the effect sits there facing the camera; otherwise it sits on the
		// character with its facing.
		_ResistSFX = SFXPools.Instance.GetPoolSFX("sfx_monster_resist_blue", false, "SFX/");
		if (_ResistSFX != null)
		{
			if (hitTrans == null)
			{
				_ResistSFX.transform.position = ic.UnityTransform.position;
				_ResistSFX.transform.forward = ic.UnityTransform.forward;
			}
			else
			{
				_ResistSFX.transform.position = hitTrans.position;
				_ResistSFX.transform.forward = MainCameraCtrl.transform.position - hitTrans.position;
			}
		}

		canShowResistBreak = true;
		StartCoroutine(SResistBreak());
		Singleton<GameSoundManager>.Instance.PlaySoundSE("Resist_Break");
		// Real time is used so the wait is unaffected by game speed. The stop flag is polled every
		// frame.
		float _stopTime = delayTime + Time.realtimeSinceStartup;
		while (!_StopResistBreak && _stopTime > Time.realtimeSinceStartup)
		{
			yield return null;
		}

		if (_StopResistBreak)
		{
			yield break;
		}

		// Waits for the camera to accept the ResistBreak state, checking the stop flag after each
		// frame.
		while (!MainCameraCtrl.CanDoState(SmoothFollow.CameraState.ResistBreak))
		{
			yield return null;

			if (_StopResistBreak)
			{
				yield break;
			}
		}

		if (_StopResistBreak)
		{
			yield break;
		}

		// Slows the game and blocks character movement. A nonzero AI direction of the main PC is
		// scaled by the new time-flow speed.
		PauseController.Instance.ChangeGameSpeed(0.1f, 2f, true);
		GameUI.EnableCharacterMove = false;
		if(MainPC.AI_DirectionVector != Vector3.zero)
		{
			MainPC.AI_DirectionVector *= PauseController.Instance.TimeFlowSpeed;
		}		

		if (hitTrans == null)
		{
			MainCameraCtrl.ChangeTarget(ic.UnityTransform, SmoothFollow.CameraState.ResistBreak);
		}
		else
		{
			MainCameraCtrl.ChangeTarget(hitTrans, SmoothFollow.CameraState.ResistBreak);
		}

		// Holds the shot for 2 real seconds while the game runs slowed.
		_stopTime = 2f + Time.realtimeSinceStartup;
		while (!_StopResistBreak && _stopTime > Time.realtimeSinceStartup)
		{
			yield return null;
		}

		if (_StopResistBreak)
		{
			yield break;
		}

		(ic as CharController).CharAnimation.hitTrans = null;
		// The hit transform is cleared before shared cleanup; the tutorial trigger follows with an
		// empty callback.
		_ResistBreakActionEnd(ic, _ResistSFX);

		DebugFight.LogTemp("(Resist End) _ResistBreakAction, hp=" + ic.CharAttr.HP);

		// Trigger Tutorial
		TriggerTutorials(FTutorialTable.ETiming.BreakAction, ic.CharAttr.MonsterID, () => { });
	}

	/// <summary>
	/// Shared by the natural end and StopResistBreakAction. It restores game speed, camera (reset
	/// only when unparented), HUD, sound with a 0.5 s fade, the effect and movement, clears the
	/// running state, and targets the main PC again.
	/// </summary>
	private void _ResistBreakActionEnd(IController ic, GameSFX pSFX)
	{
		DebugFight.LogTemp("(Resist Stop) _ResistBreakAction");
		PauseController.Instance.ResetGameSpeed();
		if (MainCameraCtrl.transform.parent == null)
		{
			ResetCamera( false);
		}
		if ((!IsTutorial || !TutorialState.IsMovieScreen))
		{
			GameUI.ToggleHUD(true, true, true);
		}

		Singleton<GameSoundManager>.Instance.StopSE("Resist_Break", 0.5f);
		canShowResistBreak = false;
		GameUI.HUD_ResistBreak.SetActive(false);
		if (pSFX != null)
		{
			pSFX.Stop();
		}
		_isResistBreakActioning = false;
		_ResistIC = null;
		GameUI.EnableCharacterMove = true;
		MainCameraCtrl.SetCameraStateFinished();
		MainCameraCtrl.ChangeTarget(MainPC.UnityTransform, SmoothFollow.CameraState.NormalTargeting);
		MainCameraCtrl.SetCameraStateFinished();
	}

	#endregion
	/// <summary>
	/// Every member of the PC, friend and enemy teams is cast to PCController and its AI turned
	/// off.
	/// </summary>
	public void StopAllAI()
	{
		foreach (PCController p in iCtrlManager.PCTeam)
		{
			p.SetAIEnable(false);
		}
		foreach (PCController p in iCtrlManager.FriendTeam)
		{
			p.SetAIEnable(false);
		}
		foreach (PCController p in iCtrlManager.EnemyTeam)
		{
			p.SetAIEnable(false);
		}
	}

	/// <summary>
	/// Pauses or resumes the AI of every member of the three teams.
	/// </summary>
	public void PauseAllAI(bool yesno)
	{
		foreach (PCController p in iCtrlManager.PCTeam)
		{
			p.AI.SetPause(yesno);
		}
		foreach (PCController p in iCtrlManager.FriendTeam)
		{
			p.AI.SetPause(yesno);
		}
		foreach (PCController p in iCtrlManager.EnemyTeam)
		{
			p.AI.SetPause(yesno);
		}
	}

	/// <summary>
	/// A non-forced call is skipped while fTimePlayed is positive or a rotation runs. Non-positive
	/// seconds become 0.7. A zero center becomes 1.9 ahead of and 0.9 above the main PC, so the
	/// world origin cannot be requested as a center. The rotation runs without setting
	/// bRuningRotat.
	/// </summary>
	public void RotateCutinCamera(bool inForce, Vector3 inCenterPos, float inSeconds, float inSpeed = 0.2f)
	{
		if (!inForce)
		{
			if (fTimePlayed > 0.0f || bRuningRotat)
			{
				return;
			}
		}

		if (inSeconds <= 0.0f)
		{
			inSeconds = 0.7f;
		}
		if (inCenterPos == Vector3.zero)
		{
			inCenterPos = MainPC.Position + (MainPC.Face * 1.9f) + (Vector3.up * 0.9f);
		}

		GameObject theNewCam = new GameObject("Cutin Camera");
		StartCoroutine(_RotateCamera(inCenterPos, theNewCam, inSeconds, inSpeed));
	}

	/// <summary>
	/// Stops the boss's AI and hides the HUD, waits for one rotation around a point 1.9 above the
	/// boss, then hides the boss UI and restores the HUD.
	/// </summary>
	public IEnumerator RotateCutinCameraBOSS(bool inForce,
			CharController inBOSS,
			float inSeconds,
			float inSpeed = 0.8f,
			float inAngle = 10f,
			float inDistance = 2f,
			float inHeight = 1.5f)
	{
		if (!inForce)
		{
			if (fTimePlayed > 0.0f || bRuningRotat)
			{
				yield break;
			}
		}

		if (inSeconds <= 0.0f)
		{
			inSeconds = 3.0f;
		}
		(inBOSS as NPCController).StopAI();
		GameUI.ToggleHUD(false, false, true);
		GameObject theNewCam1 = new GameObject("BOSS Camera1");
		yield return StartCoroutine(_RotateCamera(inBOSS.Position + (Vector3.up * 1.9f), theNewCam1, 0.8f, 1.0f, inAngle, inDistance, inHeight, true, inBOSS, true));
		GameUI.SetBossUI(false, string.Empty);
		GameUI.ToggleHUD(true, false, true);
	}

	/// <summary>
	/// Runs three rotations one after another with bRuningRotat set throughout, so non-forced
	/// cut-ins are skipped meanwhile.
	/// </summary>
	public IEnumerator RotateCutinCamera3Times(bool inForce, Vector3 inCenterPos)
	{
		if (!inForce)
		{
			if (fTimePlayed > 0.0f || bRuningRotat)
			{
				yield break;
			}
		}

		bRuningRotat = true;
		if (inCenterPos == Vector3.zero)
		{
			inCenterPos = MainPC.Position + (MainPC.Face * 1.9f) + (Vector3.up * 0.9f);
		}

		GameObject theNewCam1 = new GameObject("Finish Camera1");
		yield return StartCoroutine(_RotateCamera(inCenterPos, theNewCam1, 0.75f, 0.01f, 5f));

		GameObject theNewCam2 = new GameObject("Finish Camera2");
		yield return StartCoroutine(_RotateCamera(inCenterPos, theNewCam2, 0.75f, 0.01f, 5f));

		GameObject theNewCam3 = new GameObject("Finish Camera3");
		yield return StartCoroutine(_RotateCamera(inCenterPos, theNewCam3, 1.2f, 0.1f, 45f));

		bRuningRotat = false;
	}

	/// <summary>
	/// Returns the current index, then advances it and wraps at the array length: a length of 3
	/// gives 0, 1, 2, 0.
	/// </summary>
	private static int GetRunePlayerPosIndex()
	{
		if (RunePlayerPosIndex == minePCPos.Length) RunePlayerPosIndex = 0;
		return RunePlayerPosIndex++;
	}
	private static int GetRuneEnemyIndex()
	{
		if (RuneEnemyPosIndex == mineEnemyPos.Length) RuneEnemyPosIndex = 0;
		return RuneEnemyPosIndex++;
	}

	/// <summary>
	/// Members past the end of positions use the defaults. Each faces its target position, so
	/// targetPositions must cover every index used in positions.
	/// </summary>
	private void SetPVPPos(List<IController> team, Vector3[] positions, Vector3[] targetPositions, Vector3 defaultPos, Vector3 defaultTargetPos)
	{
		for (var i = team.Count - 1; i >= 0; --i)
		{
			Vector3 pos = defaultPos;
			Vector3 tarpos = defaultTargetPos;
			if (i < positions.Length)
			{
				pos = positions[i];
				tarpos = targetPositions[i];
			}
			var pc = team[i] as PCController;
			pc.SetPosition(pos);
			pc.UpdateGrid();
			pc.Face = tarpos - pos;
		}
	}
	/// <summary>
	/// Each member needs its own worldBossPos entry and is turned to face the world origin.
	/// </summary>
	public void SetWorldBossPlayerPos()
	{
		for (var i = iCtrlManager.PCTeam.Count - 1; i >= 0; --i)
		{
			var pc = iCtrlManager.PCTeam[i] as PCController;
			pc.SetPosition(worldBossPos[i]);
			pc.UpdateGrid();
			pc.Face = Vector3.zero - worldBossPos[i];
		}
	}
	/// <summary>
	/// PVP4 falls back to its own first slots. PVP3 and the other modes fall back to the shared
	/// extra positions.
	/// </summary>
	public void SetPVPPlayerPos()
	{
		if (GameMode(BattleType.PVP4))
		{
			SetPVPPos(iCtrlManager.PCTeam, pvp4PCPos, pvp4EnemyPos, pvp4PCPos[0], pvp4EnemyPos[0]);
		}
		else if (GameMode(BattleType.PVP3))
		{
			SetPVPPos(iCtrlManager.PCTeam, pvp3PCPos, pvp3EnemyPos, pvpPCOtherPos, pvpEnemyOtherPos);
		}
		else
		{
			SetPVPPos(iCtrlManager.PCTeam, pvpPCPos, pvpEnemyPos, pvpPCOtherPos, pvpEnemyOtherPos);
		}
	}

	public void SetPVPEnemyPos()
	{
		if (GameMode(BattleType.PVP4))
		{
			SetPVPPos(iCtrlManager.EnemyTeam, pvp4EnemyPos, pvp4PCPos, pvp4EnemyPos[0], pvp4PCPos[0]);
		}
		else if (GameMode(BattleType.PVP3))
		{
			SetPVPPos(iCtrlManager.EnemyTeam, pvp3EnemyPos, pvp3PCPos, pvpEnemyOtherPos, pvpPCOtherPos);
		}
		else
		{
			SetPVPPos(iCtrlManager.EnemyTeam, pvpEnemyPos, pvpPCPos, pvpEnemyOtherPos, pvpPCOtherPos);
		}
	}

	/// <summary>
	/// Spots come from the supplied counter, so a team larger than the array wraps around and
	/// reuses them.
	/// </summary>
	private void _SetRunePos(List<IController> team, Vector3[] positions, Vector3[] targetPositions, Func<int> GetIndex)
	{
		for (var i = 0; i < team.Count; ++i)
		{
			var positionIndex = GetIndex();
			var pos = positions[positionIndex];
			var tarpos = targetPositions[positionIndex];
			var pc = team[i] as PCController;
			pc.SetPosition(pos);
			pc.UpdateGrid();
			pc.Face = tarpos - pos;
		}
	}

	/// <summary>
	/// The counter is reset so each placement starts at the first spot.
	/// </summary>
	void SetMinePlayerPos()
	{
		RunePlayerPosIndex = 0;
		_SetRunePos(iCtrlManager.PCTeam, minePCPos, mineEnemyPos, GetRunePlayerPosIndex);
	}

	void SetMineEnemyPos()
	{
		RuneEnemyPosIndex = 0;
		_SetRunePos(iCtrlManager.EnemyTeam, mineEnemyPos, minePCPos, GetRuneEnemyIndex);
	}

	/// <summary>
	/// Enemy i and player i target each other only when both exist and live. Unpaired indexes keep
	/// their targets.
	/// </summary>
	void SetDefaultTarget()
	{
		for (int i = 0; i < iCtrlManager.EnemyTeam.Count; i++)
		{
			if (i < iCtrlManager.PlayerTeam.Count && iCtrlManager.EnemyTeam[i] != null && !iCtrlManager.EnemyTeam[i].IsDead &&
				iCtrlManager.PlayerTeam[i] != null && !iCtrlManager.PlayerTeam[i].IsDead)
			{
				((iCtrlManager.EnemyTeam[i] as PCController).AI as CharAI).DefaultTarget = iCtrlManager.PlayerTeam[i];
				((iCtrlManager.PlayerTeam[i] as PCController).AI as CharAI).DefaultTarget = iCtrlManager.EnemyTeam[i];
			}
		}
	}

	/// <summary>
	/// The player team enters 0.2 s after the first rotation starts.
	/// </summary>
	IEnumerator IEPVPPlayerTeamEnterGame()
	{
		yield return new WaitForSeconds(0.2f);
		FightingBehavior.Manager.Instance.PVPPlayerTeamEnterGame();
	}

	/// <summary>
	/// After the player and enemy entrance rotations and the HUD fade, PVP4 starts AI without the
	/// main PC and may press the auto button once. Other modes enable auto attack and start all AI.
	/// bRuningRotat is cleared before PVP3's pop-in and the fight start.
	/// </summary>
	public IEnumerator RotateCutinCameraPVPStart(float speed, float inSlowSeconds, Vector3 pos1, Vector3 pos2)
	{
		GameUI.ToggleHUD(false, false, true);
		if (fTimePlayed > 0.000f || bRuningRotat)
		{
			yield break;
		}
		bRuningRotat = true;
		GameObject theNewCam1 = new GameObject("PVP Camera1");
		StartCoroutine(IEPVPPlayerTeamEnterGame());
		yield return StartCoroutine(
			_RotateCamera(
				pos1,
				theNewCam1,
				inSlowSeconds,
				speed,
				10,
				intoGoblinRetreatTime,
				8f,
				true,
				null,
				false));
		GameObject theNewCam2 = new GameObject("PVP Camera2");
		FightingBehavior.Manager.Instance.PVPEnemyEnterGame();
		yield return StartCoroutine(
			_RotateCamera(
				pos2,
				theNewCam2,
				inSlowSeconds,
				speed,
				10,
				intoGoblinRetreatTime,
				8f,
				true,
				null,
				false));

		// start battle
		GameUI.IsBeforeShowAnimationPlayed = true;
		// Waits each frame until the HUD fade ends before AI starts.
		GameUI.FadeHUD(1);
		while (GameUI.IsFading)
		{
			yield return null;
		}
		if (GameMode(BattleType.PVP4))
		{
			StartAllAINoMainPC();
			if (Singleton<Option>.Instance.autoPVP4Enable)
			{
				GameUI.m_ctrl.HUD_LevelOption.AutoBtn.SendOnce();
			}
		}
		else
		{
			GameUI.m_ctrl.HUD_LevelOption.SetAutoAttackObjectEnable(true);
			StartAllAI();
		}
		bRuningRotat = false;
		if (GameMode(BattleType.PVP3)) 
		{
			(FightingBehavior.Manager.Instance as PVP3).StartPopPC();
		}
		GameUI.ToggleHUD(true, false, true);
		PlayStartFight();
	}

	#region HUD controller
	// The gamepad's buttons (HUDGamepadButton.Init): attack, dodge, the three skills, then the
	// gamepad keys for auto, pause and the first two team members after the main PC.
	public void OnHCButton1()
	{
		MainPC.DoAttack();
	}

	public void OnHCButton2()
	{
		MainPC.DoDodge();
	}

	public void OnHCButton3()
	{
		MainPC.DoSkill(1);
	}

	public void OnHCButton4()
	{
		MainPC.DoSkill(2);
	}

	public void OnHCButton5()
	{
		MainPC.DoSkill(3);
	}

	public void OnHCButton6()
	{
		GameUI.m_ctrl.HUD_LevelOption.OnAutoButtonClick();
	}

	public void OnHCButton7()
	{
		GameUI.m_ctrl.HUD_LevelOption.OnPauseButtonClick();
	}

	/// <summary>
	/// Buttons 8 and 9 go through ChangePC(int), so all its guards and mode rules apply.
	/// </summary>
	public void OnHCButton8()
	{
		ChangePC(1);
	}

	public void OnHCButton9()
	{
		ChangePC(2);
	}
	#endregion
}
