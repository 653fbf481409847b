/*
 * Drives a computer-controlled character by running a named state machine each frame and choosing
 * which state to enter from its target, its danger level and its skill roll. Init builds every
 * state and hands each one a condition callback: wait, escape, track, focus, attack and findobject
 * use WaitCondition, while kite, dodge and exAttack have their own. WaitCondition is the central
 * decision. It picks a target through GetTarget, rolls a skill through SelectSkill, then moves to
 * dodge, track, kite, exAttack, attack, focus or the object-seeking states. Shared fields such as
 * seekPoint, vRoute, skillIndex and kiteTime carry data between these callbacks and the states.
 * Friend characters also count down a timer that switches them to the Out choice.
 */
using FightingBehavior;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

public class AutoCharAI : CharAI
{
	public AutoCharAI()
	{
	}

	/// <summary>
	/// Needs Init to have run first, because stateMachine is only created there. Clears the
	/// priority scene object and its timer, and drops any chosen skill so the next WaitCondition
	/// rolls again.
	/// </summary>
	public override void Reset()
	{
		base.Reset();
		PrioritySceneObject = null;
		SelectNearestTargetTimer = -1f;
		stateMachine.Reset();
		ResetSelectSkill();
	}

	/// <summary>
	/// Every state is built before it is registered, and the machine starts in "wait". The three
	/// route-following states and dodge share vRoute and tempLong. seekDynamic and seekDobject are
	/// the same class but take different position providers. Dodge and kite both read seekPoint
	/// through GetSeekPoint.
	/// </summary>
	public override void Init()
	{
		base.Init();
		AttackRange = m_CharControl.CharAttr.AtkRange;
		stateMachine = new StateMachine();
		seekStatic = new States.StateSeekStatic(WaitCondition, this, GetExitPosition, vRoute, tempLong);
		seekDynamic = new States.StateSeekDynamic(WaitCondition, this, GetTargetPosition, vRoute, tempLong);
		seekDobject = new States.StateSeekDynamic(WaitCondition, this, GetDobjectPosition, vRoute, tempLong);
		focus = new States.StateFocus(WaitCondition, this, GetFocusPosition);
		attack = new States.StateAttack(WaitCondition, this);
		wait = new States.StateWait(WaitCondition, this);
		dodge = new States.StatDodge(DodgeCondition, this, GetSeekPoint, vRoute, tempLong);
		kite = new States.StateSeekStatic(KiteCondition, this, GetSeekPoint, vRoute, tempLong);
		exAttack = new States.StateEXAttack(EXAttackCondition, this);
		stateMachine.Add("escape", seekStatic);
		stateMachine.Add("track", seekDynamic);
		stateMachine.Add("findobject", seekDobject);
		stateMachine.Add("focus", focus);
		stateMachine.Add("attack", attack);
		stateMachine.Add("wait", wait);
		stateMachine.Add("dodge", dodge);
		stateMachine.Add("kite", kite);
		stateMachine.Add("exAttack", exAttack);
		stateMachine.InitState("wait");
	}

	private void Update()
	{
		// The direction is cleared before any early return, so a frame that skips the state
		// machine leaves the character with no AI movement.
		this.SetAIDirectionVec(Vector3.zero);
		if ((TELRIRELMainController.Instance.State == TELRIRELMainController.GameState.LEAVEROOM) || (TELRIRELMainController.Instance.State == TELRIRELMainController.GameState.ENTERROOM))
		{
			return;
		}
		if ((TELRIRELMainController.Instance.IsTutorial && TELRIRELMainController.Instance.TutorialState.IsMovieScreen))
		{
			return;
		}
		if (TELRIRELMainController.Instance.IsResistBreakActioning)
		{
			return;
		}
		if ((TELRIRELMainController.Instance.MainCameraCtrl.currentState == SmoothFollow.CameraState.Skill))
		{
			return;
		}
		if (this._bPause)
		{
			return;
		}
		if (this.IsWaitingPCOut)
		{
			return;
		}
		if ((this.pc && this.pc.getJoystickMove))
		{
			return;
		}
		this.stateMachine.Update();
		this.AIAction = this.stateMachine.Action;
		if (this.IsFriend)
		{
			this.UpdateAIChoose();
		}
		// Attacking or casting raises kiteTime by twice the frame time, up to 2. At a deltaTime of
		// 0.02, one second of attacking adds 2, which reaches the cap. KiteCondition lowers it
		// again by one frame time per frame, down to -2, and kiting is only allowed while it is
		// above 0.
		if (this.m_CharControl.CharAnimation.IsPlayingAttack || this.m_CharControl.CharAnimation.IsPlayingSkill)
		{
			this.kiteTime = Mathf.Min(this.kiteTime + Time.deltaTime * 2f, 2f);
		}
	}

	/// <summary>
	/// Position provider for the "escape" state. The first branch applies only outside PVP, when pc
	/// exists and the choice is neither Closed nor Ranged, which means Out. Otherwise the character
	/// copies the main PC's facing and targets its own position, so it stays in place.
	/// </summary>
	private Vector3 GetExitPosition(ref Grid outGrid)
	{
		if ((!TELRIRELMainController.Instance.IsPVPmode && this.pc && this._AIChoose != AutoCharAI.AIChooseType.Closed) && this._AIChoose != AutoCharAI.AIChooseType.Ranged)
		{
			if ((TELRIRELMainController.Instance.IsTutorial && TELRIRELMainController.Instance.TutorialState.SFX))
			{
				// onUnitSphere adds a random offset of length 1, so the target point changes on
				// each call.
				return TELRIRELMainController.Instance.TutorialState.SFX.gameObject.transform.position + UnityEngine.Random.onUnitSphere;
			}
			if (!TELRIRELMainController.Instance.Dungeon.CurrentRoom.doorOpenEnd)
			{
				// Until the room's door has finished opening, the character targets its own
				// position and does not move.
				return this.m_CharControl.transform.position;
			}
			this.exitPos = TELRIRELMainController.Instance.Dungeon.NextExit.TargetPosition;
			return this.exitPos;
		}
		else
		{
			this.m_CharControl.Face = TELRIRELMainController.Instance.MainPC.Face;
			return this.m_CharControl.Position;
		}
	}

	/// <summary>
	/// Kiting ends in "wait" when a skill is playing that pins the character in place, or when the
	/// route is empty or less than 0.2 units from its last point (0.04 squared).
	/// </summary>
	private void KiteCondition()
	{
		bool isPlayingSkill = this.m_CharControl.CharAnimation.IsPlayingSkill && !this.m_CharControl.CharAnimation.IsOverUsingTime;
		if (isPlayingSkill && !this.m_CharControl.EnabledMove)
		{
			this.stateMachine.ChangeState("wait");
			return;
		}
		this.kiteTime = Mathf.Max(this.kiteTime - Time.deltaTime, -2f);
		if (this.vRoute.size == 0 || MathFormula.SqrMagnitude2D(this.m_CharControl.Position, this.vRoute[this.vRoute.size - 1]) < 0.04f)
		{
			this.stateMachine.ChangeState("wait");
			return;
		}
		// The escalation to dodge uses the same test as WaitCondition. With MaxHP 1000, a warning
		// value above 50 triggers it if the character can dodge.
		if (this.warning.Value(this.m_CharControl.Position) > this.m_CharControl.CharAttr.MaxHP * 0.05f && this.m_CharControl.CanDodge)
		{
			this.stateMachine.ChangeState("dodge");
			return;
		}
	}

	private void DodgeCondition()
	{
		if (dodge.done)
		{
			stateMachine.ChangeState("wait");
			return;
		}
	}

	/// <summary>
	/// Clearing skillIndex before returning to "wait" makes the next WaitCondition roll a fresh
	/// skill. That happens as soon as the EX attack has started, or when the chosen skill stops
	/// being ready.
	/// </summary>
	private void EXAttackCondition()
	{
		if (exAttack.start)
		{
			skillIndex = -1;
			stateMachine.ChangeState("wait");
			return;
		}
		if (!m_CharControl.IsSkillReadyByIndex(skillIndex))
		{
			skillIndex = -1;
			stateMachine.ChangeState("wait");
			return;
		}
	}

	/// <summary>
	/// Counts characters in range of a point, using the group returned for this character's camp
	/// with the false flag. A null group gives 0, which blocks kiting in WaitCondition.
	/// </summary>
	private int SelectRangeTargetCount(Vector3 point, float sqrMagnitude)
	{
		List<IController> groupByCamp = TELRIRELMainController.Instance.iCtrlManager.GetGroupByCamp(this.m_CharControl.Camp, false);
		if (groupByCamp == null)
		{
			return 0;
		}
		return TELRIRELMainController.Instance.SelectRangeTargetCount(point, this.m_CharControl.Camp, false, groupByCamp, sqrMagnitude, true, true);
	}

	[Conditional("UNITY_EDITOR")]
	private void ShowLog(string state, int loop)
	{
	}

	/// <summary>
	/// Slot 0 is the basic attack and always reads skill table row 6. Slots 1 to 3 read the rows
	/// named by skillIDs[0..2], so skillIDs needs at least three entries. Slot 0 is marked ready
	/// here, and SelectSkill never refreshes it.
	/// </summary>
	public void InitSkillBehavior(int[] skillIDs)
	{

		skillsBehaviorID[0] = CommonData.Instance.mSkillTable.GetValue<int>(6, "AISkillBehaviorID");

		//skill1
		int n = skillIDs[0];
		skillsBehaviorID[1] = CommonData.Instance.mSkillTable.GetValue<int>(n, "AISkillBehaviorID");

		//skill2
		n = skillIDs[1];
		skillsBehaviorID[2] = CommonData.Instance.mSkillTable.GetValue<int>(n, "AISkillBehaviorID");

		//skill3
		n = skillIDs[2];
		skillsBehaviorID[3] = CommonData.Instance.mSkillTable.GetValue<int>(n, "AISkillBehaviorID");

		skillsReady[0] = true;
	}

	/// <summary>
	/// Scans the behaviour rows for id in order. The first row whose condition passes supplies
	/// Chance and OutOfRange for the slot, and the loop stops there. Rows with an unlisted
	/// condition always pass. If no row passes, the slot keeps the zero chance that SelectSkill
	/// assigned before the call.
	/// </summary>
	private void SetSkillParam(int id, int index)
	{
		int sbCount = CommonData.Instance.mAISkillBehavior.GetIDCount(id);
		for (int j = 0; j < sbCount; j++)
		{
			SkillBehaviorCondition condition = (SkillBehaviorCondition)CommonData.Instance.mAISkillBehavior.GetValue<int>(id, j, "Condition");
			int conditionValue = CommonData.Instance.mAISkillBehavior.GetValue<int>(id, j, "ConditionValue");

			switch (condition)
			{
				case SkillBehaviorCondition.ArrowMoreThan:
					if (m_CharControl.CharAttr.Arrow <= conditionValue)
						continue;
					break;
				case SkillBehaviorCondition.HaveBuff:
					if (!m_CharControl.Influence.CheckBuff(conditionValue))
						continue;
					break;
				default:
					break;
			}

			skillsChance[index] = CommonData.Instance.mAISkillBehavior.GetValue<int>(id, j, "Chance");
			skillsOutOfRange[index] = (CommonData.Instance.mAISkillBehavior.GetValue<int>(id, j, "OutOfRange") == 0 ? false : true);

			break;
		}
	}

	/// <summary>
	/// Weighted random pick among the ready slots. For example, chances [10,0,30,0] give a total of
	/// 40. A roll of 25 passes slot 0 (25 is not below 10, leaving 15) and slot 1 (15 is not below
	/// 0). It then lands on slot 2 because 15 is below 30. When the total is 0, Random.Range(0,0)
	/// returns 0 and no slot matches, so target stays 0, the basic attack.
	/// </summary>
	private int SelectSkill()
	{
		int totalChance = 0;
		// The loop starts at 1 because slot 0 keeps the readiness set in InitSkillBehavior.
		for (int index = 1; index < skillsChance.Length; index++)
		{
			skillsReady[index] = m_CharControl.IsSkillReadyByIndex(index);
		}

		for (int index = 0; index < skillsChance.Length; index++)
		{
			skillsChance[index] = 0;

			if (!skillsReady[index])
				continue;

			SetSkillParam(skillsBehaviorID[index], index);

			totalChance += skillsChance[index];
		}

		int temp = UnityEngine.Random.Range(0, totalChance);
		int target = 0;

		for (int i = 0; i < skillsChance.Length; i++)
		{
			if (temp < skillsChance[i])
			{
				target = i;
				break;
			}

			temp -= skillsChance[i];
		}

		// For a skill slot without the OutOfRange flag, AttackRange is narrowed to that skill's
		// reach. The slot maps to an animation as SKILL1 + (slot − 1), so slot 1 maps to SKILL1.
		// Projectile skills use a fixed range of 5. ResetSelectSkill restores the attribute range
		// afterwards.
		if (target > 0 && !skillsOutOfRange[target])
		{
			bool isFlyItem = m_CharControl.CharAnimation.IsFlyItemByAnimationID(AnimationHandler.AnimationID.SKILL1 + (target - 1));

			AttackRange = isFlyItem ? 5 : m_CharControl.CharAnimation.GetHitMaxRangeByAnimationID(AnimationHandler.AnimationID.SKILL1 + (target - 1));
		}

		return target;
	}

	/// <summary>
	/// Rolls a new skill at each next-motion event while the component is enabled. When
	/// VIPautoSkill is off, only the basic attack (0) is used.
	/// </summary>
	public override void OnEventNextMotion()
	{
		if (!enabled)
			return;

		ResetSelectSkill();

		skillIndex = (TELRIRELMainController.Instance.VIPautoSkill) ? SelectSkill() : 0;
	}

	/// <summary>
	/// Decision order: get a target; with no target, go to wait or escape; seek objects once
	/// monsters are dead or the target is a trap or DObject; roll a skill if none is pending; dodge
	/// on danger; track when out of range; kite; and finally attack, exAttack or focus according to
	/// skillIndex.
	/// </summary>
	private void WaitCondition()
	{
		GetTarget();

		if ((Target == null || Target.UnityTransform == null))
		{
			if ((pc == null || pc.TeamIndex < 0))
			{
				stateMachine.ChangeState("wait");//In PVP team, hero will be remove before AI update
			}
			else
			{
				stateMachine.ChangeState("escape");
				// Only the main PC, when it has no target, may trigger a cutscene-object
				// interaction. In a tutorial this also requires the tutorial to be done and not to
				// hold that first-interaction timing.
				if ((m_CharControl == TELRIRELMainController.Instance.MainPC))
				{
					if (!TELRIRELMainController.Instance.IsTutorial || (TELRIRELMainController.Instance.TutorialState.Done && !TELRIRELMainController.Instance.TutorialState.Contains(FTutorialTable.ETiming.FirstCanInterActCutsceneObject)))
					{
						TELRIRELMainController.Instance.InterActCutsceneObject(m_CharControl);
					}
				}
			}
		}
		else
		{
			if (!TELRIRELMainController.Instance.IsPVPmode && IsAnyObjectTarget)
			{
				if (TELRIRELMainController.Instance.IsAllMonstersDead
					|| Target.eICtrlType == EICtrlType.CanBeAttackTrap || Target.eICtrlType == EICtrlType.DObjects)
				{
					//從怪物死光等後往物件移動

					ResetSelectSkill();

					FindObject();
					return;
				}
			}

			// A skill counts as playing only until its using time has run out. After that the
			// character is treated as free to choose again.
			bool isPlayingSkill = this.m_CharControl.CharAnimation.IsPlayingSkill && !this.m_CharControl.CharAnimation.IsOverUsingTime;

			//尚未容許技能
			if (!isPlayingSkill && skillIndex == -1)
			{
				ResetSelectSkill();

				skillIndex = (TELRIRELMainController.Instance.VIPautoSkill) ? SelectSkill() : 0;
			}


			float safeValue = warning.Value(m_CharControl.Position);
			// TryGetKitePoint runs last, so a dodge point is only computed when the danger and
			// CanDodge checks already pass. On failure it sets seekPoint to zero.
			if (safeValue > m_CharControl.CharAttr.MaxHP * 0.05f
				&& m_CharControl.CanDodge
				&& TryGetKitePoint(out seekPoint))
			{
				stateMachine.ChangeState("dodge");
				return;
			}

			Vector3 offset = this.Target.TargetPosition(this.m_CharControl) - this.m_CharControl.Position;
			offset.y = 0f;

			//可以移動則是普通攻擊
			//否則是招架中(可以使用技能)
			if (!isPlayingSkill || this.m_CharControl.EnabledMove)
			{
				float sqrMag = offset.sqrMagnitude;

				// The range is compared squared and scaled by _AttackRangeExt. With AttackRange 4
				// and extension 1 the limit is 16, which is above sqrKiteRangeC (9), so kiting is
				// possible. With AttackRange 3 it is 9, which is not above 9, so the character
				// never kites.
				float attackRange = AttackRange * AttackRange * _AttackRangeExt;
				if (sqrMag > attackRange)
				{
					stateMachine.ChangeState("track");
					return;
				}

				int targetCount = SelectRangeTargetCount(m_CharControl.Position, sqrKiteRangeC);

				// Kiting needs all of the following: a long attacker outside PVP, positive
				// kiteTime, at least one counted target near the character, and a usable kite
				// point.
				if (attackRange > sqrKiteRangeC && kiteTime > 0f && !TELRIRELMainController.Instance.IsPVPmode &&  IsLongAttacker && targetCount > 0
					&& TryGetKitePoint(out seekPoint))
				{
					stateMachine.ChangeState("kite");
					return;
				}
			}

			if (skillIndex > 0)
			{
				// Skill slots 1 to 3 become attack types 2 to 4. For example, skillIndex 2 gives
				// type 3.
				exAttack.eAttackType = (States.StateEXAttack.EAttackType)(1 + skillIndex);
				stateMachine.ChangeState("exAttack");
			}
			else if (skillIndex == 0)
			{
				stateMachine.ChangeState("attack");
			}
			else
			{
				stateMachine.ChangeState("focus");
			}
		}
	}

	/// <summary>
	/// 尋找寶非的狀態
	/// </summary>
	private void FindObject()
	{
		// Does nothing while the main camera has a parent. Otherwise it clears any selected chest,
		// then either approaches the target object or acts on it once within its type-specific
		// reach.
		if (TELRIRELMainController.Instance.MainCameraCtrl.transform.parent != null)
		{
			return;
		}
		if (TELRIRELMainController.Instance.SelectedChest != null)
		{
			TELRIRELMainController.Instance.SelectedChest = null;
		}
		Vector3 offset = this.Target.FindTargetPosition(this.m_CharControl) - this.m_CharControl.Position;
		offset.y = 0f;
		float sqrMag = offset.sqrMagnitude;
		float attackRange = 0f;
		// The reach depends on the type. DObjects and attackable traps use at least 2 (AttackRange
		// 1.5 gives 2, compared against 4 squared). Treasure and chests use the pc's pick and open
		// distances. Anything else uses 0.1.
		if (this.Target.eICtrlType == EICtrlType.DObjects || this.Target.eICtrlType == EICtrlType.CanBeAttackTrap)
		{
			attackRange = Mathf.Max(2f, AttackRange);
		}
		else if (this.Target.eICtrlType == EICtrlType.Treasure)
		{
			attackRange = pc.GetTreasurePickRange;
		}
		else if (this.Target.eICtrlType == EICtrlType.Chest)
		{
			attackRange = pc.AIOpenChestDistance;
		}
		else
		{
			attackRange = 0.1f;
		}
		// A long attacker flagged with an obstacle keeps approaching even when already within
		// reach.
		if ((sqrMag > attackRange * attackRange || haveObstacle && IsLongAttacker))
		{
			//若與目標物件的水平距離大於攻擊距離 則靠近 否則執行對應動作
			stateMachine.ChangeState("findobject");
		}
		else
		{
			offset = this.Target.UnityTransform.position - this.m_CharControl.Position;
			offset.y = 0f;
			// Attacking a DObject or trap needs the character facing it within 1 degree, while
			// opening a chest allows 45 degrees. A zero offset passes either test. A chest that is
			// in reach but not faced gets no state change here.
			if ((this.Target.eICtrlType == EICtrlType.DObjects || this.Target.eICtrlType == EICtrlType.CanBeAttackTrap) && (Vector3.Angle(this.m_CharControl.Face, offset) < 1f || offset == Vector3.zero))
			{
				stateMachine.ChangeState("attack");
			}
			else if (this.Target.eICtrlType == EICtrlType.Treasure)
			{
				this.pc.PickTreasure();
				stateMachine.ChangeState("focus");
			}
			else if ((this.Target.eICtrlType == EICtrlType.Chest && (45f > Vector3.Angle(this.m_CharControl.Face, offset) || offset == Vector3.zero)))
			{
				TELRIRELMainController.Instance.SelectedChest = this.Target as ChestController;
				this.pc.DoOpenChest();
			}
			else
			{
				stateMachine.ChangeState("focus");
			}
		}
	}

	/// <summary>
	/// True when any treasure, DObject, attackable trap or chest is registered.
	/// </summary>
	private bool IsAnyObjectTarget
	{
		get
		{
			return TELRIRELMainController.Instance.iCtrlManager.Treasure.Count + TELRIRELMainController.Instance.iCtrlManager.DObjects.Count + TELRIRELMainController.Instance.iCtrlManager.CanBeAttackTrap.Count + TELRIRELMainController.Instance.iCtrlManager.Chest.Count > 0;
		}
	}

	/// <summary>
	/// Picks the target in this order: a live DefaultTarget, then the nearest enemy while monsters
	/// remain, then scene items when VIPautoPickItem is on. A picked item is stored as
	/// PrioritySceneObject and kept for 3 seconds (SelectNearestTargetTimer) before the nearest one
	/// is chosen again.
	/// </summary>
	private void GetTarget()
	{
		if (TELRIRELMainController.Instance.IsTutorial && TELRIRELMainController.Instance.TutorialState.WaitTaskWalk)
		{
			this.Target = null;
			return;
		}
		if (DefaultTarget != null && !DefaultTarget.IsDead)
		{
			Target = DefaultTarget;
		}
		else if (!TELRIRELMainController.Instance.IsAllMonstersDead)
		{
			float defRadius = 999f;

			List<IController> enemys = TELRIRELMainController.Instance.iCtrlManager.GetGroupByCamp(this.m_CharControl.Camp, false);

			Vector3 refPos = m_CharControl.Position;
			// In ARAM mode, once this camp's tower is lost, enemies are measured from the camp's
			// defence position instead of from the character.
			if (TELRIRELMainController.Instance.IsARAMmode)
			{
				ARAM m = Manager.Instance as ARAM;
				if (m.TowerLose(m_CharControl.Camp)) m.GetDefPos(m_CharControl.Camp, ref refPos);
			}


			Target = TELRIRELMainController.Instance.SelectNearestTarget(m_CharControl, refPos, false, enemys, defRadius, true, true, !IsLongAttacker, !IsLongAttacker);
		}
		else
		{
			this.Target = null;
		}
		// Characters without a pc or with a negative TeamIndex stop here, before the shared
		// Temporary list is filled.
		if ((this.pc == null || this.pc.TeamIndex < 0))
		{
			return;
		}
		// An empty route forgets the priority object, its timer and the obstacle flag. Otherwise
		// the priority object fills in when no enemy was found.
		if (this.vRoute.size == 0)
		{
			this.PrioritySceneObject = null;
			this.SelectNearestTargetTimer = -1f;
			this.haveObstacle = false;
		}
		else if ((this.Target == null && this.PrioritySceneObject != null))
		{
			this.Target = this.PrioritySceneObject;
		}
		// Heal balls for this camp and chests are gathered into the shared Temporary list. It is
		// cleared at the end so the next call starts empty.
		TELRIRELMainController.Instance.iCtrlManager.AddHealBall(TELRIRELMainController.Instance.iCtrlManager.Temporary, this.m_CharControl.Camp);
		TELRIRELMainController.Instance.iCtrlManager.AddChest(TELRIRELMainController.Instance.iCtrlManager.Temporary);
		// A long attacker without a target, or one blocked by an obstacle, prefers the nearest
		// visible item. If none is visible while blocked, it falls back to the stored priority
		// object.
		if (this.IsLongAttacker)
		{
			if ((this.Target == null || this.haveObstacle))
			{
				if (TELRIRELMainController.Instance.VIPautoPickItem)
				{
					this.Target = TELRIRELMainController.Instance.GetNearestSee(this.m_CharControl, TELRIRELMainController.Instance.iCtrlManager.Temporary);
					if ((this.Target != null))
					{
						this.haveObstacle = false;
						this.PrioritySceneObject = this.Target;
						this.SelectNearestTargetTimer = Time.time + 3f;
					}
					else if ((this.haveObstacle && this.PrioritySceneObject != null))
					{
						this.Target = this.PrioritySceneObject;
					}
				}
			}
		}
		if ((this.Target == null && TELRIRELMainController.Instance.VIPautoPickItem))
		{
			if ((this.PrioritySceneObject == null || this.SelectNearestTargetTimer < Time.time))
			{
				this.Target = TELRIRELMainController.Instance.GetNearest(this.m_CharControl, TELRIRELMainController.Instance.iCtrlManager.Temporary);
				// A long attacker whose nearest item is a DObject marks an obstacle, which makes
				// FindObject keep approaching it.
				if ((this.IsLongAttacker && this.Target != null && this.Target.eICtrlType == EICtrlType.DObjects))
				{
					this.haveObstacle = true;
				}
				else
				{
					this.haveObstacle = false;
				}
				if ((this.Target != null))
				{
					this.PrioritySceneObject = this.Target;
					this.SelectNearestTargetTimer = Time.time + 3f;
				}
			}
		}
		TELRIRELMainController.Instance.iCtrlManager.Temporary.Clear();
	}

	/// <summary>
	/// Returns the items of theList1 that are absent from theList2, in their original order and
	/// keeping any duplicates from theList1.
	/// </summary>
	private List<IController> ListExcept(List<IController> theList1, List<IController> theList2)
	{
		List<IController> list3 = new List<IController>();
		foreach (IController theList in theList1)
		{
			if (!theList2.Contains(theList))
			{
				list3.Add(theList);
			}
		}
		return list3;
	}

	/// <summary>
	/// A DObject block while a route exists sends the character to dodge toward the first route
	/// point. Any other block is passed on only when the current state is a StateSeekStatic, which
	/// is the escape or kite state.
	/// </summary>
	public override void BlockHandle(iAI.BlockHandleType type)
	{
		if ((this.vRoute.size > 0 && type == iAI.BlockHandleType.DObject))
		{
			this.seekPoint = this.vRoute[0];
			this.stateMachine.ChangeState("dodge");
		}
		else
		{
			StateMachine.State currentState = this.stateMachine.GetCurrentState();
			if (currentState is States.StateSeekStatic)
			{
				(currentState as States.StateSeekStatic).BlockHandle();
			}
		}
	}

	public override void AddWarningData(ref AIWarning.Data warningData)
	{
		this.warning.Add(ref warningData);
	}

	private Vector3 GetSeekPoint(ref Grid ourGrid)
	{
		return this.seekPoint;
	}

	/// <summary>
	/// Fills sol with a position to move to, or with zero and false when no candidate remains.
	/// Bounds takes full sizes, so with AttackRange 3 the outer box spans ±3 around the target and
	/// the inner box ±1.5, both 10 units tall and limited to the current grid zone.
	/// </summary>
	private bool TryGetKitePoint(out Vector3 sol)
	{
		Bounds totalArea = new Bounds(Target.Position, new Vector3(AttackRange * 2f, 10, AttackRange * 2f));
		Bounds innerArea = new Bounds(Target.Position, new Vector3(AttackRange * 1f, 10, AttackRange * 1f));
		List<Vector3> positions = TELRIRELMainController.Instance.GridSystem.GetCubeIncludePositionsInCurrentZone(totalArea, innerArea, m_CharControl.grid.zone);
		if (positions.Count == 0)
		{
			sol = Vector3.zero;
			return false;
		}

		if (TELRIRELMainController.Instance.IsPVPmode)
		{
			// In PVP, a long attacker looks for a point away from the target and any other
			// character looks for one toward it. Outside PVP the direction points away from the
			// enemies' centre.
			Vector3 dir = IsLongAttacker ? m_CharControl.Position - Target.Position : Target.Position - m_CharControl.Position;
			dir.y = 0;
			return TELRIRELMainController.Instance.TryGetKitePosition(positions, Target.Position, dir, out sol);
		}

		List<IController> enemy = TELRIRELMainController.Instance.iCtrlManager.GetGroupByCamp(m_CharControl.Camp, false);
		if (enemy == null)
		{
			sol = Vector3.zero;
			return false;
		}
		Vector3 enemyCenter = TELRIRELMainController.Instance.iCtrlManager.GetCenter(enemy);
		Vector3 dir2 = m_CharControl.Position - enemyCenter;
		dir2.y = 0;

		// Long attackers first drop candidates near enemies, using sqrKiteRangeF. If that removes
		// every candidate, there is no kite point.
		if (IsLongAttacker && enemy.Count > 0)
		{
			TELRIRELMainController.Instance.IgnoreNear(positions, enemy, sqrKiteRangeF);
			if (positions.Count == 0)
			{
				sol = Vector3.zero;
				return false;
			}
		}

		return TELRIRELMainController.Instance.TryGetKitePosition(positions, enemyCenter, dir2, out sol);
	}

	/// <summary>
	/// -1 means no skill is chosen, which makes WaitCondition roll a new one. The range returns to
	/// the attribute value that SelectSkill may have narrowed.
	/// </summary>
	private void ResetSelectSkill()
	{
		skillIndex = -1;
		AttackRange = m_CharControl.CharAttr.AtkRange;
	}

	public enum AIChooseType
	{
		Ranged,
		Closed,
		Out,
	}
	private enum SkillBehaviorCondition
	{
		None,
		ArrowMoreThan,
		HaveBuff,

	}
	private enum SkillBehaviorType
	{
		None,
		Skill1,
		Skill2,
		Skill3,

		Count
	}
	const float sqrKiteRangeC = 9f;
	const float sqrKiteRangeF = 16f;
	const float SelectNearestTargetTime = 3f;

	private States.StateSeekStatic seekStatic;
	private States.StateSeekDynamic seekDynamic;
	private States.StateSeekDynamic seekDobject;
	private States.StateFocus focus;
	private States.StateAttack attack;
	private States.StateWait wait;
	private States.StatDodge dodge;
	private States.StateSeekStatic kite;
	private States.StateEXAttack exAttack;

	private StateMachine stateMachine;

	/// <summary>
	/// Clamped between -2 and 2 by Update and KiteCondition. Kiting is allowed only while it is
	/// positive.
	/// </summary>
	float kiteTime = 0f;
	float _AttackRangeExt = 1f;
	const float cDefaultDuration = 30f;
	const float maxKiteTime = 2f;
	const float minKiteTime = -2f;

	/// <summary>
	/// Set while the Out coroutine waits, and Update skips all AI during that time.
	/// </summary>
	private bool IsWaitingPCOut;
	private AnimationHandler.AnimationID animateID;
	private RaycastHit hit;
	private Ray theRay;
	private Vector3 targetPos;
	private Vector3 seekPoint;

	private bool IsFriend
	{
		get
		{
			return pc && pc.teamType == PCController.TeamType.Friend;
		}
	}
	/// <summary>
	/// Starts as Out. UpdateAIChoose only counts down while it is Ranged or Closed.
	/// </summary>
	[UnityEngine.SerializeField]
	private AIChooseType _AIChoose = AIChooseType.Out;
	public AIChooseType AIChooseNow
	{
		get
		{
			return _AIChoose;
		}
	}
	public float AIChooseDuration = cDefaultDuration;
	public string AIAction = string.Empty;
	public Vector3 exitPos = Vector3.zero;
	private AIWarning warning = new AIWarning();

	private bool haveObstacle;

	private float SelectNearestTargetTimer = -1f;

	void ResetAIChoose()
	{
		AIChooseDuration = cDefaultDuration;
	}

	/// <summary>
	/// Waits frame by frame until the pc can play its out animation, calls MercenaryCallOut, then
	/// releases the Update block.
	/// </summary>
	IEnumerator NextFrameCallPCOut()
	{
		IsWaitingPCOut = true;
		while (pc && !pc.CharAnimation.CanPlayOut)
		{
			yield return null;
		}

		pc.MercenaryCallOut();

		IsWaitingPCOut = false;
	}

	/// <summary>
	/// Runs only for friends. For example, with TimeFlowSpeed 1 the default 30 seconds run out
	/// after 30 real seconds. If the pc cannot play out and is not attacking at that moment, the
	/// check repeats every frame.
	/// </summary>
	void UpdateAIChoose()
	{
		if (_AIChoose == AIChooseType.Out)
			return;

		AIChooseDuration = AIChooseDuration - PauseController.Instance.TimeFlowSpeed * Time.deltaTime;
		if (AIChooseDuration <= 0f)
		{
			if (pc)
			{
				if (pc.CharAnimation.CanPlayOut || pc.CharAnimation.IsPlayingAttack)
				{
					ChangeAIChoose(AutoCharAI.AIChooseType.Out);
					StartCoroutine(NextFrameCallPCOut());
				}
			}
		}
	}

	/// <summary>
	/// Ignored for non-friend characters. Choosing Out refills AIChooseDuration to 30.
	/// </summary>
	public void ChangeAIChoose(AIChooseType inType = AIChooseType.Ranged)
	{
		if (!IsFriend)
			return;

		_AIChoose = inType;
		if (inType == AIChooseType.Out)
			ResetAIChoose();
	}

	/// <summary>
	/// -1 means no skill is chosen, 0 is the basic attack and 1 to 3 are skill slots.
	/// </summary>
	private int skillIndex = -1;

	/// <summary>
	/// Indexed by skill slot 0 to 3, matching skillIndex.
	/// </summary>
	private int[] skillsChance = new int[4];
	private int[] skillsBehaviorID = new int[4];
	private bool[] skillsOutOfRange = new bool[4];
	private bool[] skillsReady = new bool[4];
}
