/*
 * Drives a character's motion state on top of AnimationHandler. It decides which motions may start
 * from the one playing, and it chains clips that have stopped back to wait or through the air-hit
 * sequence. It also reacts to animation-clip events whose BscFrameData steers movement, facing,
 * invincibility, camera, culling masks and enemy visibility. Gameplay code registers handlers in
 * m_BscCallBacks and OnMotionEnd and starts motions through the Play methods, and clip ends and
 * events report back through those handlers. Playback speed is the product of a pause factor, a
 * hit-slow factor, camera speed, the motion debuff and, for attacks, attack speed, applied through
 * RefreshSpeed. A nested BuildingState maps hit-point percentages to damage stages for building
 * characters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CharAnimation : AnimationHandler
{
	/// <summary>
	/// Fallback range for DObject targets when no enemy is found; aim types 1, 2 and 4 pass it to
	/// SelectNearestDObject.
	/// </summary>
	private const float DOBJECT_TARGET_RANGE = 7f;

	/// <summary>
	/// Invoked at the end of _OnMotionEnd with the ending PlayingAnimationID and the next ID; when
	/// null, nothing is notified.
	/// </summary>
	public FnOnMotionEnd OnMotionEnd;
	/// <summary>
	/// When true, returning to wait plays the clip chosen by buildingState.currentState instead of
	/// WAIT, so buildingState must be set before any motion ends.
	/// </summary>
	public bool IsBuilding;
	/// <summary>
	/// Set only by hold event type 2 with IP2 equal to 1, and cleared by hold type 1 and by every
	/// motion end; read through CanHoldEventMove and HoldEventMove.
	/// </summary>
	private bool HoldEventMoveEnable;
	/// <summary>
	/// Remaining HIT_AIR_STAY plays before HIT_AIR_DOWN. PlayHitMotion sets it to 1 for a fresh hit
	/// or 2 when already airborne, and it drops by one each time a HIT_AIR_STAY clip stops.
	/// </summary>
	public int _iHitRollCount;
	/// <summary>
	/// Camera position saved when camera event type 1 starts a skill shot and put back by type 2,
	/// so the two events must come in that order.
	/// </summary>
	private Vector3 cameraOriPos;
	/// <summary>
	/// True while sHideBlockMonsters runs; it blocks a second coroutine, and clearing it ends the
	/// running one.
	/// </summary>
	private bool isHideBlockMonsters;
	public Transform hitTrans;
	private bool isOnEventNormalHit;
	/// <summary>
	/// Time.time of the latest normal hit; the slow-down lasts hitSlowSpeedDuration thousandths of
	/// a second after it.
	/// </summary>
	private float OnEventNormalHitStartTime;
	public BuildingState buildingState;
	private Animation[] wingAnimation;
	/// <summary>
	/// One handler slot per CharCallBack value, indexed by the enum; event handlers skip empty
	/// slots.
	/// </summary>
	public FnOnAniEventCallBack[] m_BscCallBacks = new FnOnAniEventCallBack[(int)CharCallBack.Count];
	public float m_fPausingAnimationSpeed = 1f;
	/// <summary>
	/// Toggled by the IP2 of camera animation events: 1 clears it, 0 sets it, and other values
	/// leave it.
	/// </summary>
	private bool CameraFollowPC = true;
	/// <summary>
	/// Reused as the out parameter of the raycast in GetHitPosition.
	/// </summary>
	private RaycastHit hit;
	/// <summary>
	/// Hit-slow factor in RefreshSpeed's product: 1 normally, hitSlowSpeed thousandths during a
	/// normal-hit slow-down.
	/// </summary>
	private float normalHitSpeed = 1f;

	public bool Invincible { get; set; }

	public float HoldEventMoveSpeed { get; private set; }

	public float HoldEventMoveFollowRange { get; private set; }

	/// <summary>
	/// Turn rate from hold event type 4; it is -1 whenever no rate is given, that is after a motion
	/// reset or while facing is locked.
	/// </summary>
	public float RotateAnglePerSec { get; private set; }

	/// <summary>
	/// Motion-speed debuff factor from the controller's Influence, or 1 when there is no
	/// controller.
	/// </summary>
	public float BuffControlAnimationSpeed
	{
		get
		{
			if (CharController == null)
				return 1f;
			return CharController.Influence.GetDebuffSpeed(Game.DeBuff.ESpeedType.MotionSpeed);
		}
	}

	public float AnimationSpeed
	{
		get { return m_fAnimationSpeed; }
		// Stores value times the debuff factor, then applies it to the clips and wings, multiplied
		// again by AttackSpeed while an attack or dodge attack plays. Example: value 1, debuff 0.5
		// and AttackSpeed 1.2 during ATTACK_01 store 0.5 and play at 0.6, while the getter returns
		// 0.5.
		private set
		{
			m_fAnimationSpeed = value * BuffControlAnimationSpeed;
			float speed = (IsPlayingAttack || IsPlayingDodgeAttack)
				? CharController.CharAttr.AttackSpeed * m_fAnimationSpeed
				: m_fAnimationSpeed;
			ChangeAnimationSpeed(speed);
			ChangeWingSpeed(speed);
		}
	}

	public bool CanPlayOpenChest
	{
		get
		{
			return PlayingAnimationID == AnimationID.WAIT
				|| PlayingAnimationID == AnimationID.MOVE
				|| PlayingAnimationID == AnimationID.MOVE2;
		}
	}

	public bool CanPlayEndKill
	{
		get
		{
			return PlayingAnimationID == AnimationID.WAIT
				|| PlayingAnimationID == AnimationID.MOVE
				|| PlayingAnimationID == AnimationID.MOVE2;
		}
	}

	/// <summary>
	/// True unless a POP or OUT_01 motion is playing.
	/// </summary>
	public bool CanPlayChangePC
	{
		get
		{
			return !(PlayingAnimationID == AnimationID.POP_01
				|| PlayingAnimationID == AnimationID.POP_02
				|| PlayingAnimationID == AnimationID.OUT_01);
		}
	}

	/// <summary>
	/// Attacks may chain from wait, move or another attack, and may cut into POP and skill motions
	/// once their using time has passed. A dodge blocks them until its using time passes, and
	/// SkillCtrlPose always blocks them.
	/// </summary>
	public bool CanPlayAttack
	{
		get
		{
			return (IsPlayingWait
					|| (IsPlayingIn && IsOverUsingTime)
					|| IsPlayingMove
					|| IsPlayingAttack
					|| (IsPlayingSkill && IsOverUsingTime))
				&& (!IsPlayingDodge || IsOverUsingTime)
				&& !IsPlayingSkillCtrlPose;
		}
	}

	/// <summary>
	/// Same rule as CanPlayAttack, except that a skill may also interrupt HIT_BACK.
	/// </summary>
	public bool CanPlaySkill
	{
		get
		{
			return (IsPlayingWait
					|| (IsPlayingIn && IsOverUsingTime)
					|| IsPlayingMove
					|| PlayingAnimationID == AnimationID.HIT_BACK
					|| IsPlayingAttack
					|| (IsPlayingSkill && IsOverUsingTime))
				&& (!IsPlayingDodge || IsOverUsingTime)
				&& !IsPlayingSkillCtrlPose;
		}
	}

	/// <summary>
	/// MOVE may start from wait, MOVE2, a POP or an attack past its using time, but never from MOVE
	/// itself, and never during skills or dodges.
	/// </summary>
	public bool CanPlayMove01
	{
		get
		{
			return (PlayingAnimationID == AnimationID.WAIT
					|| (IsPlayingIn && IsOverUsingTime)
					|| PlayingAnimationID == AnimationID.MOVE2
					|| (IsPlayingAttack && IsOverUsingTime))
				&& !IsPlayingSkill && !IsPlayingDodge
				&& !IsPlayingSkillCtrlPose;
		}
	}

	/// <summary>
	/// Unlike CanPlayMove01, MOVE2 may start from MOVE or MOVE2 but not from a POP motion.
	/// </summary>
	public bool CanPlayMove02
	{
		get
		{
			return (PlayingAnimationID == AnimationID.WAIT
					|| PlayingAnimationID == AnimationID.MOVE
					|| PlayingAnimationID == AnimationID.MOVE2
					|| (IsPlayingAttack && IsOverUsingTime))
				&& !IsPlayingSkill && !IsPlayingDodge
				&& !IsPlayingSkillCtrlPose;
		}
	}

	/// <summary>
	/// Dodge has the widest set of sources. Beyond the attack sources, it may cut at any time into
	/// hits, chest opening, revive and the air-down motions, and only SkillCtrlPose blocks it.
	/// </summary>
	public bool CanPlayDodge
	{
		get
		{
			return (IsPlayingWait
					|| (IsPlayingIn && IsOverUsingTime)
					|| IsPlayingHit
					|| IsPlayingAttack
					|| (IsPlayingSkill && IsOverUsingTime)
					|| IsPlayingMove
					|| IsPlayingOpenChest
					|| IsPlayingRevive
					|| IsPlayingAirDownWait)
				&& !IsPlayingSkillCtrlPose;
		}
	}

	public bool CanPlayIn2
	{
		get { return IsPlayingWait || IsPlayingMove; }
	}

	public bool CanPlayIn
	{
		get { return IsPlayingWait || IsPlayingMove; }
	}

	public bool CanPlayOut
	{
		get { return IsPlayingWait || IsPlayingMove || IsPlayingAttack; }
	}

	public bool IsPlayingSkillCtrlPose
	{
		get { return PlayingAnimationID == AnimationID.SkillCtrlPose; }
	}

	public bool IsPlayingWait
	{
		get { return PlayingAnimationID == AnimationID.WAIT; }
	}

	public bool IsPlayingMove
	{
		get { return PlayingAnimationID == AnimationID.MOVE || PlayingAnimationID == AnimationID.MOVE2; }
	}

	public bool IsPlayingMove01
	{
		get { return PlayingAnimationID == AnimationID.MOVE; }
	}

	public bool IsPlayingMove02
	{
		get { return PlayingAnimationID == AnimationID.MOVE2; }
	}

	public bool CanGoblinMoveDrop
	{
		get
		{
			return PlayingAnimationID == AnimationID.MOVE
				|| PlayingAnimationID == AnimationID.EMO_01
				|| PlayingAnimationID == AnimationID.EMO_02;
		}
	}

	public bool IsPlayingEmo
	{
		get { return PlayingAnimationID == AnimationID.EMO_01 || PlayingAnimationID == AnimationID.EMO_02; }
	}

	public bool CanPlayWinning
	{
		get { return IsPlayingMove || IsPlayingWait; }
	}

	public bool CanHoldEventMove
	{
		get { return HoldEventMoveEnable; }
	}

	public override bool HoldEventMove
	{
		get { return CanHoldEventMove; }
	}

	public override float HoldEventSpeed
	{
		get { return CharController.MotionMoveSpeed; }
	}

	public bool CanCameraFollowPC
	{
		get { return CameraFollowPC; }
	}

	public bool IsPlayingExchangeIn
	{
		get { return PlayingAnimationID == AnimationID.EXCHANGE_IN; }
	}

	public bool IsPlayingExchangeOut
	{
		get { return PlayingAnimationID == AnimationID.EXCHANGE_OUT; }
	}

	public bool IsPlayingOut
	{
		get { return PlayingAnimationID == AnimationID.OUT_01; }
	}

	public bool IsPlayingIn
	{
		get { return PlayingAnimationID == AnimationID.POP_01 || PlayingAnimationID == AnimationID.POP_02; }
	}

	public bool IsPlayingBOSSIn
	{
		get { return PlayingAnimationID == AnimationID.BOSSIN; }
	}

	public bool IsPlayingRevive
	{
		get { return PlayingAnimationID == AnimationID.DEAD_REVIVE; }
	}

	public bool IsPlayingWinPose
	{
		get { return PlayingAnimationID == AnimationID.WINNINGPOSE; }
	}

	public bool IsPlayingAttack
	{
		get
		{
			return PlayingAnimationID == AnimationID.ATTACK_01
				|| PlayingAnimationID == AnimationID.ATTACK_02
				|| PlayingAnimationID == AnimationID.ATTACK_03
				|| PlayingAnimationID == AnimationID.ATTACK_04
				|| PlayingAnimationID == AnimationID.ATTACK_05
				|| PlayingAnimationID == AnimationID.ATTACK_06
				|| PlayingAnimationID == AnimationID.ATTACK_07
				|| PlayingAnimationID == AnimationID.ATTACK_08
				|| PlayingAnimationID == AnimationID.ATTACK_09
				|| PlayingAnimationID == AnimationID.ATTACK_10;
		}
	}

	/// <summary>
	/// Whether the playing clip has passed its using time, the point from which other motions may
	/// cut in. A missing state counts as over, and a using time of 0 never does. For a skill clip
	/// matching CurrentSkillID with a looping time above 0, the looping time is the threshold
	/// instead. Example: SKILL_02 with using time 1.2, looping time 2.5 and skill 2 active is over
	/// only after 2.5 seconds of clip time.
	/// </summary>
	public bool IsOverUsingTime
	{
		get
		{
			AnimationState state = animation[m_TakeNames[(int)PlayingAnimationID]];
			if (state == null)
				return true;

			float usingTime = m_AnimationUsingTimes[(int)PlayingAnimationID];
			if (usingTime == 0f)
				return false;

			float loopingTime = m_AnimationLoopingTimes[(int)PlayingAnimationID];
			if (IsPlayingSkill && loopingTime > 0f)
			{
				int skillID = CharController.CurrentSkillID;
				if ((skillID == 1 && PlayingAnimationID == AnimationID.SKILL_01)
					|| (skillID == 2 && PlayingAnimationID == AnimationID.SKILL_02)
					|| (skillID == 3 && PlayingAnimationID == AnimationID.SKILL_03)
					|| (skillID == 4 && PlayingAnimationID == AnimationID.SKILL_04))
				{
					return state.time > loopingTime;
				}
			}
			return state.time > usingTime;
		}
	}

	/// <summary>
	/// True once the playing clip's state time exceeds 0.15 seconds.
	/// </summary>
	public bool IsOverNextStartTime
	{
		get { return animation[m_TakeNames[(int)PlayingAnimationID]].time > 0.15f; }
	}

	/// <summary>
	/// Includes SkillCtrlPose, so the skill terms in the CanPlay properties also cover it.
	/// </summary>
	public bool IsPlayingSkill
	{
		get
		{
			return PlayingAnimationID == AnimationID.SKILL_01
				|| PlayingAnimationID == AnimationID.SKILL_02
				|| PlayingAnimationID == AnimationID.SKILL_03
				|| PlayingAnimationID == AnimationID.SKILL_04
				|| PlayingAnimationID == AnimationID.SkillCtrlPose;
		}
	}

	public bool IsPlayingDodge
	{
		get { return PlayingAnimationID == AnimationID.DODGE || PlayingAnimationID == AnimationID.SECOND_DODGE; }
	}

	public bool IsPlayingDodgeAttack
	{
		get { return PlayingAnimationID == AnimationID.DODGE_ATTACK; }
	}

	public bool IsPlayingHit
	{
		get { return PlayingAnimationID == AnimationID.HIT_BACK || PlayingAnimationID == AnimationID.HIT_AIR_UP; }
	}

	public bool IsPlayingAirMotion
	{
		get { return PlayingAnimationID == AnimationID.HIT_AIR_UP || PlayingAnimationID == AnimationID.HIT_AIR_STAY; }
	}

	public bool IsPlayingAirDownWait
	{
		get { return PlayingAnimationID == AnimationID.HIT_AIR_DOWN || PlayingAnimationID == AnimationID.HIT_AIR_DOWN_WAIT; }
	}

	public bool IsPlayingDead
	{
		get { return PlayingAnimationID == AnimationID.DEAD || PlayingAnimationID == AnimationID.DEAD_WAIT; }
	}

	public bool IsPlayingOpenChest
	{
		get { return PlayingAnimationID == AnimationID.OPEN_CHEST; }
	}

	/// <summary>
	/// base.Init receives the controller before RefreshSpeed reads its debuffs. The character then
	/// starts in looping WAIT with hold speed and turn rate reset.
	/// </summary>
	public override void Init(int poseID, CharController cCtrl)
	{
		base.Init(poseID, cCtrl);
		RefreshSpeed();
		HoldEventMoveSpeed = 0f;
		RotateAnglePerSec = -1f;
		PlayWait();
	}

	/// <summary>
	/// Acts only on a clip that has stopped. Nothing happens while speed is 0, while no motion is
	/// set, or while the clip is still playing or looping.
	/// </summary>
	protected override void CharAnimationUpdate()
	{
		if (AnimationSpeed == 0f || PlayingAnimationID == AnimationID.NONE)
			return;

		if (IsPlaying(PlayingAnimationID) || IsLoop(PlayingAnimationID))
			return;

		// Movement and wait clips restart. Air-hit clips step from UP to STAY, repeat STAY per
		// _iHitRollCount, then go to DOWN and DOWN_WAIT. The listed one-shot motions return to
		// wait. IDs not listed, such as DEAD, DEAD_WAIT and WINNINGPOSE, are left as they are.
		switch (PlayingAnimationID)
		{
		case AnimationID.WAIT:
		case AnimationID.MOVE:
		case AnimationID.MOVE2:
			CrossFade(PlayingAnimationID, false, EWrapMode.LoopLoop);
			break;
		case AnimationID.HIT_AIR_UP:
			Play(AnimationID.HIT_AIR_STAY, false, EWrapMode.ClampForeverOnce);
			break;
		case AnimationID.HIT_AIR_STAY:
			// Example: a fresh air hit sets the count to 1, so the first STAY end reaches 0 and
			// plays HIT_AIR_DOWN. A second hit while airborne sets it to 2 and adds one more STAY.
			_iHitRollCount--;
			if (_iHitRollCount == 0)
				Play(AnimationID.HIT_AIR_DOWN, false, EWrapMode.ClampForeverOnce);
			else
				Play(AnimationID.HIT_AIR_STAY, false, EWrapMode.ClampForeverOnce);
			break;
		case AnimationID.HIT_AIR_DOWN:
			Play(AnimationID.HIT_AIR_DOWN_WAIT, false, EWrapMode.ClampForeverOnce);
			break;
		case AnimationID.DEAD_REVIVE:
		case AnimationID.HIT_BACK:
		case AnimationID.HIT_AIR_DOWN_WAIT:
		case AnimationID.DODGE:
		case AnimationID.DODGE_ATTACK:
		case AnimationID.SECOND_DODGE:
		case AnimationID.ATTACK_01:
		case AnimationID.ATTACK_02:
		case AnimationID.ATTACK_03:
		case AnimationID.ATTACK_04:
		case AnimationID.ATTACK_05:
		case AnimationID.ATTACK_06:
		case AnimationID.ATTACK_07:
		case AnimationID.ATTACK_08:
		case AnimationID.ATTACK_09:
		case AnimationID.ATTACK_10:
		case AnimationID.SKILL_01:
		case AnimationID.SKILL_02:
		case AnimationID.SKILL_03:
		case AnimationID.SKILL_04:
		case AnimationID.POP_01:
		case AnimationID.POP_02:
		case AnimationID.OUT_01:
		case AnimationID.EMO_01:
		case AnimationID.EMO_02:
		case AnimationID.OPEN_CHEST:
		case AnimationID.BOSSIN:
		case AnimationID.SkillCtrlPose:
		case AnimationID.EXCHANGE_IN:
		case AnimationID.EXCHANGE_OUT:
			_BackToWaitMotion();
			break;
		}
	}

	/// <summary>
	/// Logs the motion message only for the player character while motion logging is on, then runs
	/// the shared end-of-motion handling.
	/// </summary>
	protected override void MotionEndProcess(AnimationID nextAnID, string msg)
	{
		if (CharController != null
			&& TELRIRELMainController.Instance != null
			&& TELRIRELMainController.Instance.IsMotionLog
			&& CharController.eICtrlType == EICtrlType.Player)
		{
			DebugFight.Log(name + "> " + msg);
		}
		_OnMotionEnd(nextAnID);
	}

	/// <summary>
	/// Public entry to the same reset and wait clip used when a one-shot ends.
	/// </summary>
	public void ResetToWait()
	{
		_BackToWaitMotion();
	}

	/// <summary>
	/// Clears the same movement state as _BackToWaitMotion without changing the playing clip.
	/// </summary>
	public void ResetMotion()
	{
		HoldEventMoveSpeed = 0f;
		RotateAnglePerSec = -1f;
		EnableMove = true;
		EnableFace = true;
	}

	/// <summary>
	/// Clears hold speed and turn rate and unlocks movement and facing before the wait clip starts.
	/// It then unpauses an enabled NPC AI, which PlayHitMotion pauses for HIT_AIR_UP.
	/// </summary>
	private void _BackToWaitMotion()
	{
		HoldEventMoveSpeed = 0f;
		RotateAnglePerSec = -1f;
		EnableMove = true;
		EnableFace = true;

		if (IsBuilding)
			_BackToWaitMotion_Building();
		else
			Play(AnimationID.WAIT, false, EWrapMode.LoopLoop);

		NPCController npc = CharController as NPCController;
		if (npc != null && npc.AI.enabled)
			npc.AI.SetPause(false);
	}

	/// <summary>
	/// Picks a building's idle clip from its damage stage: 100 plays WAIT, 50 plays MOVE and 0
	/// plays DEAD_WAIT. Any other stage starts no clip.
	/// </summary>
	private void _BackToWaitMotion_Building()
	{
		switch (buildingState.currentState)
		{
		case 100:
			Play(AnimationID.WAIT, false, EWrapMode.LoopLoop);
			break;
		case 50:
			Play(AnimationID.MOVE, false, EWrapMode.LoopLoop);
			break;
		case 0:
			Play(AnimationID.DEAD_WAIT, false, EWrapMode.LoopLoop);
			break;
		}
	}

	/// <summary>
	/// Invincibility and hold movement end with every motion, before the null check, so characters
	/// without a controller lose them too.
	/// </summary>
	private void _OnMotionEnd(AnimationID nextAnID)
	{
		Invincible = false;
		HoldEventMoveEnable = false;

		if (CharController == null)
			return;

		// Camera cleanup runs only when TCA has children, the winning pose is not playing and a
		// player is still alive. It resets the camera, restores the HUD if a camera event hid it,
		// and finishes a skill camera state.
		if (TELRIRELMainController.Instance != null
			&& TCA != null
			&& TCA.childCount > 0
			&& PlayingAnimationID != AnimationID.WINNINGPOSE
			&& !TELRIRELMainController.Instance.IsAllPlayersDead)
		{
			TELRIRELMainController.Instance.ResetCamera(false);
			if (CharController.resetHUDSpecialCase)
			{
				CharController.resetHUDSpecialCase = false;
				Scene3D.Scene3DInstance.GameUI.ToggleHUD(true, true, true);
			}
			if (TELRIRELMainController.Instance.MainCameraCtrl.currentState == SmoothFollow.CameraState.Skill)
				TELRIRELMainController.Instance.MainCameraCtrl.SetCameraStateFinished();
		}

		// Facing is rebuilt from APControl's local Euler angles applied to the transform's right
		// vector, with y and z swapped and z negated and offset. Traps and dead characters keep
		// their facing.
		if (!CharController.IsTrap && !CharController.IsDead)
		{
			Vector3 euler = APControl.localEulerAngles;
			CharController.Face = Quaternion.Euler(euler.x, -euler.z + 270f, euler.y) * transform.right;
		}

		if (OnMotionEnd != null)
			OnMotionEnd(PlayingAnimationID, nextAnID);
	}

	/// <summary>
	/// Unity animation event; runs only on the networking owner, and reads frame data only when a
	/// pre-attack handler is registered.
	/// </summary>
	private void OnPreEventAttackPoint(AnimationEvent evt)
	{
		if (!networkingIsMine)
			return;
		FnOnAniEventCallBack callBack = m_BscCallBacks[(int)CharCallBack.OnPreEventAttackPoint];
		if (callBack == null)
			return;
		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		callBack(data);
	}

	/// <summary>
	/// Same owner check, but here the frame data is read before the handler check.
	/// </summary>
	private void OnEventAttackPoint(AnimationEvent evt)
	{
		if (!networkingIsMine)
			return;
		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		FnOnAniEventCallBack callBack = m_BscCallBacks[(int)CharCallBack.OnEventAttackPoint];
		if (callBack != null)
			callBack(data);
	}

	/// <summary>
	/// No networkingIsMine check, so this runs whether or not this side owns the character.
	/// </summary>
	private void OnEventSkillEffect(AnimationEvent evt)
	{
		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		FnOnAniEventCallBack callBack = m_BscCallBacks[(int)CharCallBack.OnEventSkillEffect];
		if (callBack != null)
			callBack(data);
	}

	/// <summary>
	/// An IP1 of 1 turns invincibility on and any other value turns it off; _OnMotionEnd also
	/// clears it.
	/// </summary>
	private void OnEventInvincible(AnimationEvent evt)
	{
		if (!networkingIsMine)
			return;
		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		Invincible = data.IP1 == 1;
	}

	/// <summary>
	/// Picks a target for aim types 1 to 4 and returns null for other types or when nothing is
	/// found. A range of 0 or less means 999. Characters other than the main PC ignore atkRange for
	/// types 1 to 3 and take the nearest enemy within 999.
	/// </summary>
	public IController GetAimTarget(int inAimType, float inAngle = 15f, float atkRange = 999f)
	{
		if (atkRange <= 0f)
			atkRange = 999f;

		TELRIRELMainController main = TELRIRELMainController.Instance;
		IController target = null;

		switch (inAimType)
		{
		// Type 4 aims only for a PC that is not joystick-moving. Its DObject fallback also needs
		// AI control or a fly item on the playing clip.
		case 4:
			{
				PCController pc = CharController as PCController;
				if (pc != null && !pc.getJoystickMove)
				{
					target = main.SelectNearestEnemyCampTarget(CharController, false, atkRange);
					if (target == null && (CharController.AI.enabled || m_HasFlyItem[(int)PlayingAnimationID]))
						target = main.SelectNearestDObject(CharController, false, DOBJECT_TARGET_RANGE);
				}
			}
			break;
		case 1:
			if (CharController == main.MainPC)
			{
				target = main.SelectNearestEnemyCampTarget(CharController, false, atkRange);
				if (target == null)
					target = main.SelectNearestDObject(CharController, false, DOBJECT_TARGET_RANGE);
			}
			else
			{
				target = main.SelectNearestEnemyCampTarget(CharController, false, 999f);
			}
			break;
		// Type 2 first gathers candidates from Position and Face using inAngle and ShowAtkRange,
		// taken from monsters when any exist and otherwise from DObjects. With no candidate it
		// falls back as type 1 does, except for a joystick-moving PC.
		case 2:
			if (CharController == main.MainPC)
			{
				List<IController> candidates = null;
				if (main.iCtrlManager.Monster.Count > 0)
				{
					candidates = FightingFomula.CollectTargetByCircle(CharController.Position, CharController.Face,
						new Vector3(50f, 0f, 0f), inAngle, CharController.ShowAtkRange, false,
						new List<IController>[] { main.iCtrlManager.Monster });
				}
				else if (main.iCtrlManager.DObjects.Count > 0)
				{
					candidates = FightingFomula.CollectTargetByCircle(CharController.Position, CharController.Face,
						new Vector3(50f, 0f, 0f), inAngle, CharController.ShowAtkRange, false,
						new List<IController>[] { main.iCtrlManager.DObjects });
				}

				if (candidates != null && candidates.Count > 0)
				{
					target = main.SelectNearestTarget(CharController, CharController.Position, false,
						candidates.ToList(), atkRange, true, true, true, true);
				}
				else
				{
					PCController pc = CharController as PCController;
					if (pc == null || !pc.getJoystickMove)
					{
						target = main.SelectNearestEnemyCampTarget(CharController, false, atkRange);
						if (target == null)
							target = main.SelectNearestDObject(CharController, false, DOBJECT_TARGET_RANGE);
					}
				}
			}
			else
			{
				target = main.SelectNearestEnemyCampTarget(CharController, false, 999f);
			}
			break;
		// Type 3 takes a monster with Boss above 1 within atkRange, keeping the last match in list
		// order rather than the nearest. Failing that it takes a random monster; integer
		// Random.Range excludes its upper bound, so indexes 0 to Count-1 can come out. With no
		// monsters it asks for the nearest DObject with range 0.
		case 3:
			if (CharController == main.MainPC)
			{
				if (main.Monsters.Count > 0)
				{
					foreach (CharController monster in main.Monsters)
					{
						if (monster.CharAttr.Boss > 1
							&& Vector3.Distance(monster.transform.position, CharController.transform.position) < atkRange)
						{
							target = monster;
						}
					}
					if (target == null)
						target = main.Monsters[Random.Range(0, main.Monsters.Count)];
				}
				else
				{
					target = main.SelectNearestDObject(CharController, false, 0f);
				}
			}
			else
			{
				target = main.SelectNearestEnemyCampTarget(CharController, false, 999f);
			}
			break;
		}
		return target;
	}

	/// <summary>
	/// Hold events by IP1: 1 locks movement and stops hold movement, 2 unlocks movement with a
	/// speed, 3 locks facing, 4 unlocks facing with a turn rate, 5 forwards to the next-motion
	/// handler, and 7 changes game speed. LastEnableMove is written along with EnableMove, so an
	/// active hit slow-down restores the new value.
	/// </summary>
	private void OnEventHold(AnimationEvent evt)
	{
		if (!networkingIsMine)
			return;

		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		switch (data.IP1)
		{
		case 1:
			EnableMove = false;
			LastEnableMove = false;
			// Direction is reset only if hold movement was running, that is, enabled with a speed
			// above 0.
			if (HoldEventMoveEnable && HoldEventMoveSpeed > 0f)
				CharController.ResetDirectionVector();
			HoldEventMoveSpeed = 0f;
			HoldEventMoveEnable = false;
			break;
		case 2:
			EnableMove = true;
			LastEnableMove = true;
			// FP1 scales the base move speed, so FP1 0.5 with BaseMoveSpeed 4 gives 2. FP3 becomes
			// the follow range.
			HoldEventMoveSpeed = data.FP1 * CharController.BaseMoveSpeed;
			HoldEventMoveFollowRange = data.FP3;
			if (data.IP2 == 1)
				HoldEventMoveEnable = true;
			break;
		case 3:
			EnableFace = false;
			RotateAnglePerSec = -1f;
			break;
		case 4:
			EnableFace = true;
			RotateAnglePerSec = data.FP1;
			break;
		case 5:
			{
				FnOnAniEventCallBack callBack = m_BscCallBacks[(int)CharCallBack.OnEventNextMotion];
				if (callBack != null)
					callBack(data);
			}
			break;
		case 7:
			// Game speed changes only with a positive FP3 and while no resist-break action runs.
			if (TELRIRELMainController.Instance != null && !TELRIRELMainController.Instance.IsResistBreakActioning && data.FP3 > 0f)
				PauseController.Instance.ChangeGameSpeed_EventHold(data.FP1, data.FP3, CharController, data.FP2);
			break;
		}

		// Auto-aim applies only to a PC with its AI off and no joystick input, with FP4 as the
		// range. At frame 0 it turns toward the aim type 4 target if facing is unlocked and no
		// dodge plays. Later frames aim by IP3 when it is above 0.
		PCController pc = CharController as PCController;
		if (pc != null && pc.AI != null && !pc.AI.enabled && !pc.getJoystickMove)
		{
			if (data.Frame == 0f)
			{
				if (EnableFace)
				{
					IController target = GetAimTarget(4, 15f, data.FP4);
					if (target != null && !IsPlayingDodge)
						CharController.Face = target.UnityTransform.position - transform.position;
				}
			}
			else if (data.IP3 > 0)
			{
				IController target = GetAimTarget(data.IP3, 15f, data.FP4);
				if (target != null)
					CharController.Face = target.UnityTransform.position - transform.position;
			}
		}
	}

	/// <summary>
	/// Skill camera shots: IP1 1 starts one, 2 ends it, and IP2 then sets CameraFollowPC. Nothing
	/// happens while another camera is in use, for friend PCs, when the camera cannot enter Skill
	/// state, or for a tutorial actor outside the tutorial movie screen.
	/// </summary>
	private void OnEventCameraAnimation(AnimationEvent evt)
	{
		if (Scene3D.Scene3DInstance.MainCameraCtrl.IsUsingCamera)
			return;

		PCController pc = CharController as PCController;
		if (pc != null && pc.teamType == PCController.TeamType.Friend)
			return;

		SmoothFollow cameraCtrl = Scene3D.Scene3DInstance.MainCameraCtrl;
		if (!cameraCtrl.CanDoState(SmoothFollow.CameraState.Skill))
			return;

		TELRIRELMainController main = TELRIRELMainController.Instance;
		if (CharController.eICtrlType == EICtrlType.TutorialActor
			&& main != null && main.IsTutorial && !main.TutorialState.IsMovieScreen)
			return;

		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		switch (data.IP1)
		{
		case 1:
			// The start parents the camera under TCA and follows the main PC in Skill state. The
			// HUD is hidden, with other flags for the opening dragon boss. resetHUDSpecialCase
			// lets _OnMotionEnd show the HUD again unless the end event has already done so.
			cameraOriPos = Scene3D.Scene3DInstance.Camera3D.transform.position;
			cameraCtrl.enabled = false;
			cameraCtrl.transform.parent = TCA;
			cameraCtrl.ChangeTarget(Scene3D.Scene3DInstance.MainPCCtrl.UnityTransform, SmoothFollow.CameraState.Skill);

			if (!(main != null && main.IsTutorial && main.TutorialState.IsMovieScreen))
			{
				if (Scene3D.Scene3DInstance.GameUI != null)
				{
					if (main != null && main.IsOpeningDragon && CharController == main.Boss)
						Scene3D.Scene3DInstance.GameUI.ToggleHUD(false, false, true);
					else
						Scene3D.Scene3DInstance.GameUI.ToggleHUD(false, true, true);
				}
				CharController.resetHUDSpecialCase = true;
			}

			if (main != null && !(main.leaderArrow is LeaderArrow2))
				main.EnableLeaderArrow(TELRIRELMainController.EleaderArrowEenableType.Ult, false);
			break;
		case 2:
			if (main != null)
			{
				// For the opening dragon boss, the saved camera position and HUD are left alone,
				// and ResetCamera is wrapped in SetLastTCA and SetTCAZero.
				bool isOpeningDragonBoss = main.IsOpeningDragon && CharController == main.Boss;
				cameraCtrl.SetCameraStateFinished();

				if (!isOpeningDragonBoss)
				{
					main.CameraMain.transform.position = cameraOriPos;
					if (!(main.IsTutorial && main.TutorialState.IsMovieScreen))
					{
						if (main.GameUI != null)
							main.GameUI.ToggleHUD(true, true, true);
						CharController.resetHUDSpecialCase = false;
					}
				}

				if (!(main.leaderArrow is LeaderArrow2))
					main.EnableLeaderArrow(TELRIRELMainController.EleaderArrowEenableType.Ult, true);

				if (!main.IsAllPlayersDead)
				{
					if (isOpeningDragonBoss)
						SetLastTCA();
					main.ResetCamera(isOpeningDragonBoss);
					if (isOpeningDragonBoss)
						SetTCAZero();
				}
			}
			break;
		}

		switch (data.IP2)
		{
		case 1:
			CameraFollowPC = false;
			break;
		case 0:
			CameraFollowPC = true;
			break;
		}
	}

	/// <summary>
	/// Applies only when IP2 is 1. Players and tutorial actors get their own layer pairs, and other
	/// types keep the current mask.
	/// </summary>
	private void _OnEventCameraCullingMask(int IP2)
	{
		if (IP2 != 1)
			return;

		switch (CharController.eICtrlType)
		{
		case EICtrlType.Player:
			TELRIRELMainController.Instance.SetMainCameraCullingMask(LayerMask.GetMask("Player", "PlayerSFX"));
			break;
		case EICtrlType.TutorialActor:
			TELRIRELMainController.Instance.SetMainCameraCullingMask(LayerMask.GetMask("Actor", "ActorSFX"));
			break;
		}
	}

	/// <summary>
	/// IP1 1 narrows the main camera's culling mask and 2 undoes it. The guards match camera
	/// animation events except for the camera-state check.
	/// </summary>
	private void OnEventCameraCullingMask(AnimationEvent evt)
	{
		TELRIRELMainController main = TELRIRELMainController.Instance;
		if (main == null || main.MainCameraCtrl.IsUsingCamera)
			return;

		PCController pc = CharController as PCController;
		if (pc != null && pc.teamType == PCController.TeamType.Friend)
			return;

		if (CharController.eICtrlType == EICtrlType.TutorialActor && main.IsTutorial && !main.TutorialState.IsMovieScreen)
			return;

		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		switch (data.IP1)
		{
		case 1:
			_OnEventCameraCullingMask(data.IP2);
			break;
		case 2:
			main.UndoMainCameraCullingMask();
			break;
		}
	}

	/// <summary>
	/// IP1 1 sets the UI camera culling mask to 1 and 2 undoes it; unlike the main-camera events,
	/// there is no tutorial check.
	/// </summary>
	private void OnEventUICameraCullingMask(AnimationEvent evt)
	{
		TELRIRELMainController main = TELRIRELMainController.Instance;
		if (main == null || main.MainCameraCtrl.IsUsingCamera)
			return;

		PCController pc = CharController as PCController;
		if (pc != null && pc.teamType == PCController.TeamType.Friend)
			return;

		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		switch (data.IP1)
		{
		case 1:
			main.SetUICameraCullingMask(1);
			break;
		case 2:
			main.UndoUICameraCullingMask();
			break;
		}
	}

	/// <summary>
	/// IP1 1 hides enemies, either those at least as close to the camera as this character (IP2 1)
	/// or all of them (IP2 2). IP1 2 stops the blocker coroutine and shows every enemy.
	/// </summary>
	private void OnEventMonstersHide(AnimationEvent evt)
	{
		if (Scene3D.Scene3DInstance.MainCameraCtrl.IsUsingCamera)
			return;

		PCController pc = CharController as PCController;
		if (pc != null && pc.teamType == PCController.TeamType.Friend)
			return;

		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		switch (data.IP1)
		{
		case 1:
			if (data.IP2 == 1)
				HideBlockMonsters();
			else if (data.IP2 == 2)
				ShowMonsters(false);
			break;
		case 2:
			isHideBlockMonsters = false;
			ShowMonsters(true);
			break;
		}
	}

	/// <summary>
	/// The flag keeps a second coroutine from starting while one runs.
	/// </summary>
	private void HideBlockMonsters()
	{
		if (!isHideBlockMonsters)
			StartCoroutine(sHideBlockMonsters());
	}

	/// <summary>
	/// Hides blockers once at the start, then polls each frame until the playing animation changes
	/// or the flag is cleared, and finally shows all enemies. The flag is set before
	/// HideBlockMonster, which returns early without it.
	/// </summary>
	private IEnumerator sHideBlockMonsters()
	{
		isHideBlockMonsters = true;
		HideBlockMonster();
		int animationID = GetPlayingAnimationID;
		while (isHideBlockMonsters)
		{
			yield return null;
			int currAniID = GetPlayingAnimationID;
			if (animationID != currAniID)
				isHideBlockMonsters = false;
		}
		ShowMonsters(true);
	}

	/// <summary>
	/// Skips entries that are not CharController, and this character itself.
	/// </summary>
	private void ShowMonsters(bool inVisible)
	{
		List<IController> enemies = Scene3D.Scene3DInstance.iCtrlManager.EnemyCampGroup;
		for (int i = 0; i < enemies.Count; i++)
		{
			CharController enemy = enemies[i] as CharController;
			if (enemy == null)
				continue;
			if (enemies[i].UnityTransform.gameObject == gameObject)
				continue;
			enemy.SetVisible(inVisible);
		}
	}

	/// <summary>
	/// true freezes game speed, detaches this character from the NPC collector, deactivates the
	/// collector, and hides every enemy and every other PC. false reverses this, reparents the
	/// character under the collector and resets game speed.
	/// </summary>
	public void PauseAndHideAllOther(bool hideFlag)
	{
		List<IController> enemyTeam = Scene3D.Scene3DInstance.iCtrlManager.EnemyTeam;
		List<IController> pcTeam = Scene3D.Scene3DInstance.iCtrlManager.PCTeam;

		if (hideFlag)
		{
			PauseController.Instance.ChangeGameSpeed_EventHold(0f, 15f, CharController, 1f);
			CharController.transform.parent = null;
			if (TELRIRELMainController.Instance != null)
				TELRIRELMainController.Instance.NPCCollecter.SetActive(false);

			for (int i = 0; i < enemyTeam.Count; i++)
				(enemyTeam[i] as CharController).SetVisible(false);

			for (int i = 0; i < pcTeam.Count; i++)
			{
				if (pcTeam[i] != CharController)
					(pcTeam[i] as CharController).SetVisible(false);
			}
		}
		else
		{
			if (TELRIRELMainController.Instance != null)
				TELRIRELMainController.Instance.NPCCollecter.SetActive(true);

			for (int i = 0; i < enemyTeam.Count; i++)
				(enemyTeam[i] as CharController).SetVisible(true);

			for (int i = 0; i < pcTeam.Count; i++)
			{
				if (pcTeam[i] != CharController)
					(pcTeam[i] as CharController).SetVisible(true);
			}

			if (TELRIRELMainController.Instance != null)
				CharController.transform.parent = TELRIRELMainController.Instance.NPCCollecter.transform;

			PauseController.Instance.ResetGameSpeed();
		}
	}

	/// <summary>
	/// Hides each enemy no farther from the camera than this character is; squared lengths keep the
	/// same order without square roots. Only distances are compared, so an enemy beside the camera
	/// at that distance is hidden too.
	/// </summary>
	private void HideBlockMonster()
	{
		if (!isHideBlockMonsters)
			return;

		GameObject cameraObject = Scene3D.Scene3DInstance.Camera3D.gameObject;
		Vector3 toCamera = cameraObject.transform.position - gameObject.transform.position;

		List<IController> enemies = Scene3D.Scene3DInstance.iCtrlManager.EnemyCampGroup;
		for (int i = 0; i < enemies.Count; i++)
		{
			IController enemy = enemies[i];
			if (!(enemy is CharController))
				continue;
			if (enemy.UnityTransform.gameObject == gameObject)
				continue;
			if ((cameraObject.transform.position - enemy.UnityTransform.position).sqrMagnitude <= toCamera.sqrMagnitude)
				(enemy as CharController).SetVisible(false);
		}
	}

	private void OnEventFlyItem(AnimationEvent evt)
	{
		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		FnOnAniEventCallBack callBack = m_BscCallBacks[(int)CharCallBack.OnEventFlyItem];
		if (callBack != null)
			callBack(data);
	}

	private void OnEventCameraShake(AnimationEvent evt)
	{
		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		FnOnAniEventCallBack callBack = m_BscCallBacks[(int)CharCallBack.OnEventCameraShake];
		if (callBack != null)
			callBack(data);
	}

	private void OnEventCameraShake2(AnimationEvent evt)
	{
		BscFrameData data = CommonData.Instance.BscData.GetBscFrameData(evt);
		FnOnAniEventCallBack callBack = m_BscCallBacks[(int)CharCallBack.OnEventCameraShake2];
		if (callBack != null)
			callBack(data);
	}

	/// <summary>
	/// Gives a hit-effect position only for the boss during the opening dragon. Every other case
	/// returns Vector3.zero, which PlayHitEffect takes as the signal to use the normal character
	/// effect.
	/// </summary>
	public Vector3 GetHitPosition()
	{
		TELRIRELMainController main = TELRIRELMainController.Instance;
		if (main == null)
			return Vector3.zero;

		if (main.Boss == CharController && main.IsOpeningDragon)
		{
			// Starts 1 unit above the main PC's hips and picks from SettedColliders the collider
			// whose bounds center is nearest, within 100 units. The list is then cleared, so each
			// hit uses only colliders collected since the last one.
			Vector3 origin = main.MainPC.CharAnimation.Hips.position + Vector3.up * 1f;
			float nearestDistance = 100f;
			Collider nearest = null;
			foreach (Collider collider in CharController.SettedColliders)
			{
				float distance = Vector3.Distance(collider.bounds.center, origin);
				if (nearestDistance > distance)
				{
					nearestDistance = distance;
					nearest = collider;
					hitTrans = collider.transform;
				}
			}

			Vector3 direction = nearest != null ? nearest.bounds.center - origin : main.MainPC.Face;
			CharController.SettedColliders.Clear();

			// Casts up to 10 units on the Enemy layer. With a nearest collider the result equals
			// its bounds center, since hit.point minus (hit.point minus center) is the center.
			// Without one, the result is 1 unit past the hit point along the main PC's facing.
			// With no hit, it lies 3 units ahead of the main PC.
			if (Physics.Raycast(origin, direction, out hit, 10f, 1 << LayerMask.NameToLayer("Enemy")))
			{
				DebugFight.Log("[HitDragon Effect] hit = " + hit.collider.name + ", " + hit.point);
				if (nearest != null)
					return hit.point - (hit.point - nearest.bounds.center) * 1f;
				return hit.point + main.MainPC.Face * 1f;
			}
			return origin + main.MainPC.transform.forward * 3f;
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Stops the first child whose name contains SFXname and that has a GameSFX; matching children
	/// without one are logged and skipped.
	/// </summary>
	private void StopPlaySameSFX(string SFXname)
	{
		if (string.IsNullOrEmpty(SFXname))
			return;

		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!child.name.Contains(SFXname))
				continue;

			GameSFX sfx = child.gameObject.GetComponent<GameSFX>();
			if (sfx == null)
			{
				DebugFight.LogError(SFXname + " not found in " + child.name);
			}
			else
			{
				sfx.Stop();
				break;
			}
		}
	}

	/// <summary>
	/// Hit effects are skipped only when the main controller exists and has Flag_DoHitEffect off. A
	/// special position gets a pooled effect placed there and aimed at the main PC. Otherwise any
	/// playing copy is stopped and a new one is attached to the character.
	/// </summary>
	public void PlayHitEffect(InterActiveInfo info)
	{
		if (TELRIRELMainController.Instance != null && !TELRIRELMainController.Instance.Flag_DoHitEffect)
			return;

		Vector3 hitPosition = GetHitPosition();
		if (hitPosition != Vector3.zero)
		{
			GameSFX sfx = SFXPools.Instance.GetPoolSFX(info.m_sHitSFXName, true, "SFX/BSC/");
			if (sfx != null)
			{
				sfx.transform.position = hitPosition;
				sfx.transform.forward = Scene3D.Scene3DInstance.MainPCCtrl.Position - hitPosition;
			}
		}
		else
		{
			StopPlaySameSFX(info.m_sHitSFXName);
			CreateCharacterPoolSFX(info.m_sHitSFXName, Game.ETransformType.Parent, ESFXType.Other);
		}
	}

	/// <summary>
	/// Limits on-screen copies of the hit effect, plays it, then picks a hit motion; VOID means the
	/// effect only.
	/// </summary>
	public void PlayHitMotion(InterActiveInfo info)
	{
		SFXPools.Instance.StopOldForNew(info.m_sHitSFXName, SFXPools.Instance.MaxShowSFX);
		PlayHitEffect(info);

		if (info.m_AnimationID == AnimationID.VOID)
			return;

		// PCs react only to HIT_BACK, and not while HIT_AIR_UP plays.
		if (CharController is PCController)
		{
			if (info.m_AnimationID == AnimationID.HIT_BACK && PlayingAnimationID != AnimationID.HIT_AIR_UP)
				CrossFade(AnimationID.HIT_BACK, true, EWrapMode.ClampForeverOnce);
		}
		else if (CharController is NPCController)
		{
			// An airborne NPC only gets its roll count raised to 2, and during HIT_AIR_DOWN
			// nothing changes; other states start the new motion.
			switch (PlayingAnimationID)
			{
			case AnimationID.HIT_AIR_UP:
			case AnimationID.HIT_AIR_STAY:
				_iHitRollCount = 2;
				break;
			case AnimationID.HIT_AIR_DOWN:
				break;
			default:
				_iHitRollCount = 1;
				// HIT_MOVE stops the NPC and, if its AI runs, parents it to the attacker's TGP.
				// For a projectile hit it parents to the projectile's TGP or the fly-item
				// transform instead, and a missing or destroyed projectile ends it there.
				// HitCaughtProcess then takes over with the start position.
				if (info.m_AnimationID == AnimationID.HIT_MOVE)
				{
					Vector3 startPosition = CharController.Position;
					NPCController npc = GetComponent<NPCController>();
					npc.DoStopMove();
					if (!npc.AI.enabled)
						return;

					if (info.m_FlyItemTransform == null)
					{
						CharController.transform.parent = ((CharController)info.m_Activer).TGP;
					}
					else
					{
						ProjectileComponent projectile = info.m_FlyItemTransform.parent.GetComponent<ProjectileComponent>();
						if (projectile == null || projectile.bDestroy)
							return;

						if (projectile.TGP == null)
							CharController.transform.parent = info.m_FlyItemTransform;
						else
							CharController.transform.parent = projectile.TGP;
					}
					StartCoroutine(npc.HitCaughtProcess(startPosition, info));
				}
				else
				{
					NPCController npc = CharController as NPCController;
					// NPCs with AIID "-1" are knocked back instead of launched. Others pause an
					// enabled AI on HIT_AIR_UP until _BackToWaitMotion resumes it.
					if (npc.AIID == "-1"
						&& (info.m_AnimationID == AnimationID.HIT_AIR_UP || info.m_AnimationID == AnimationID.HIT_AIR_STAY))
					{
						CrossFade(AnimationID.HIT_BACK, true, EWrapMode.ClampForeverOnce);
					}
					else
					{
						if (npc.AI.enabled && info.m_AnimationID == AnimationID.HIT_AIR_UP)
							npc.AI.SetPause(true);
						CrossFade(info.m_AnimationID, true, EWrapMode.ClampForeverOnce);
					}
				}
				break;
			}
		}
	}

	private void PlayWait()
	{
		Play(AnimationID.WAIT, false, EWrapMode.LoopLoop);
	}

	/// <summary>
	/// Only a playing move eases into wait; other motions are left alone.
	/// </summary>
	public void CrossFadeWait()
	{
		if (IsPlayingMove)
			CrossFade(AnimationID.WAIT, false, EWrapMode.LoopLoop);
	}

	public void CrossFadeMove2()
	{
		CrossFade(AnimationID.MOVE2, false, EWrapMode.LoopLoop);
	}

	public void CrossFadeMove()
	{
		CrossFade(AnimationID.MOVE, false, EWrapMode.LoopLoop);
	}

	/// <summary>
	/// Guards against restarting death; effects and sounds are released before DEAD starts.
	/// </summary>
	public void PlayDead()
	{
		if (PlayingAnimationID != AnimationID.DEAD_WAIT && PlayingAnimationID != AnimationID.DEAD)
		{
			ReleaseSFXsOnPCOut();
			ReleaseSEs();
			Play(AnimationID.DEAD, false, EWrapMode.ClampForeverOnce);
		}
	}

	/// <summary>
	/// Attack IDs use Once and DODGE_ATTACK uses ClampForeverOnce, both passed AttackSpeed. Any
	/// other ID returns false without playing.
	/// </summary>
	public bool PlayAttack(AnimationID id, bool crossFade = false)
	{
		switch (id)
		{
		case AnimationID.ATTACK_01:
		case AnimationID.ATTACK_02:
		case AnimationID.ATTACK_03:
		case AnimationID.ATTACK_04:
		case AnimationID.ATTACK_05:
		case AnimationID.ATTACK_06:
		case AnimationID.ATTACK_07:
		case AnimationID.ATTACK_08:
		case AnimationID.ATTACK_09:
		case AnimationID.ATTACK_10:
			if (crossFade)
				return CrossFadeA(id, CharController.AttackSpeed, false, EWrapMode.Once);
			return PlayA(id, CharController.AttackSpeed, false, EWrapMode.Once);
		case AnimationID.DODGE_ATTACK:
			if (crossFade)
				return CrossFadeA(id, CharController.AttackSpeed, false, EWrapMode.ClampForeverOnce);
			return PlayA(id, CharController.AttackSpeed, false, EWrapMode.ClampForeverOnce);
		}
		return false;
	}

	/// <summary>
	/// Plays OPEN_CHEST only from wait or move and only when the chest accepts the InterAct
	/// request; true means the motion started.
	/// </summary>
	public bool PlayOpenChest(IController pChest)
	{
		if (CanPlayOpenChest && pChest != null && pChest.CanInterAct)
		{
			InterActiveInfo info = InterActiveInfo.Default;
			info.m_Type = InterActType.OPEN_CHEST;
			info.m_Activer = CharController;
			if (pChest.InterAct(info))
			{
				Play(AnimationID.OPEN_CHEST, true, EWrapMode.ClampForeverOnce);
				return true;
			}
		}
		return false;
	}

	public bool PlayDodge(AnimationID id)
	{
		switch (id)
		{
		case AnimationID.DODGE:
		case AnimationID.SECOND_DODGE:
			return Play(id, false, EWrapMode.ClampForeverOnce);
		}
		return false;
	}

	/// <summary>
	/// Skill 3 plays the ultracombo sound for the PC camp and makes PCs invincible, but only when
	/// Play succeeds. Invincibility lasts until an invincibility event or the motion end. Indexes
	/// outside 1 to 4 do nothing.
	/// </summary>
	public void PlaySkill(int index)
	{
		switch (index)
		{
		case 1:
			Play(AnimationID.SKILL_01, false, EWrapMode.ClampForeverOnce);
			break;
		case 2:
			Play(AnimationID.SKILL_02, false, EWrapMode.ClampForeverOnce);
			break;
		case 3:
			if (Play(AnimationID.SKILL_03, false, EWrapMode.ClampForeverOnce))
			{
				if (CharController.Camp == CampType.PcCamp)
				{
					TELRIRELMainController.Instance.PlayObjectSound(CharController, gameObject, "ultracombo",
						GameSoundManager.SEFolderPath, GameSoundManager.DefaultCategories[3], 0f, false);
				}
				if (CharController is PCController)
					Invincible = true;
			}
			break;
		case 4:
			Play(AnimationID.SKILL_04, false, EWrapMode.ClampForeverOnce);
			break;
		}
	}

	public void PlayWinningPose()
	{
		if (CanPlayWinning)
			Play(AnimationID.WINNINGPOSE, false, EWrapMode.ClampForeverOnce);
	}

	private void _UpdateNormalHitSpeed()
	{
		ResetNormalHitSpeed();
		isOnEventNormalHit = false;
	}

	/// <summary>
	/// Ends the slow-down once hitSlowSpeedDuration thousandths of a second have passed since the
	/// latest hit; a duration of 200 ends it 0.2 s after.
	/// </summary>
	private void UpdateNormalHitSpeed()
	{
		if (!isOnEventNormalHit)
			return;
		if (Time.time < OnEventNormalHitStartTime + CharController.CharAttr.hitSlowSpeedDuration * 0.001f)
			return;
		_UpdateNormalHitSpeed();
	}

	/// <summary>
	/// Base update first, then the hit-slow timer.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		UpdateNormalHitSpeed();
	}

	/// <summary>
	/// Only player characters with a non-zero slow duration are slowed. The first hit saves the
	/// movement flag and lowers speed, and later hits within the window only move its start,
	/// extending it.
	/// </summary>
	public void OnEventNormalHit(float HitFeedBack)
	{
		if (CharController.eICtrlType != EICtrlType.Player)
			return;
		if (CharController.CharAttr.hitSlowSpeedDuration == 0)
			return;

		if (!isOnEventNormalHit)
			SetNormalHitSpeed();
		isOnEventNormalHit = true;
		OnEventNormalHitStartTime = Time.time;
	}

	/// <summary>
	/// The product of the pause factor, hit-slow factor and camera speed; the AnimationSpeed setter
	/// then applies the debuff and attack speed. Example: 1 × 0.3 × 1 gives 0.3.
	/// </summary>
	public void RefreshSpeed()
	{
		AnimationSpeed = m_fPausingAnimationSpeed * normalHitSpeed * PauseController.Instance.CameraSpeed;
	}

	/// <summary>
	/// Same product without PauseController's camera speed.
	/// </summary>
	public void RefreshSpeedIgnoreCameraSpeed()
	{
		AnimationSpeed = m_fPausingAnimationSpeed * normalHitSpeed;
	}

	/// <summary>
	/// Restores the movement flag saved by SetNormalHitSpeed, or the one a hold event wrote since.
	/// </summary>
	private void ResetNormalHitSpeed()
	{
		normalHitSpeed = 1f;
		EnableMove = LastEnableMove;
		RefreshSpeed();
	}

	/// <summary>
	/// hitSlowSpeed is in thousandths, so 300 gives 0.3. Movement stays locked during the
	/// slow-down.
	/// </summary>
	private void SetNormalHitSpeed()
	{
		normalHitSpeed = CharController.CharAttr.hitSlowSpeed * 0.001f;
		LastEnableMove = EnableMove;
		EnableMove = false;
		RefreshSpeed();
	}

	/// <summary>
	/// Sets speed 1 on every state of each enabled child Animation other than this object's own,
	/// and only when this object's Animation exists and is enabled.
	/// </summary>
	private void _ResetCatchSFXSpeed()
	{
		Animation own = GetComponent<Animation>();
		if (own == null || !own.enabled)
			return;

		Animation[] animations = GetComponentsInChildren<Animation>();
		foreach (Animation anim in animations)
		{
			if (anim != own && anim != null && anim.enabled)
			{
				foreach (AnimationState state in anim)
					state.speed = 1f;
			}
		}
	}

	public bool IsDoAction
	{
		get
		{
			return PlayingAnimationID == AnimationID.HIT_BACK
				|| PlayingAnimationID == AnimationID.HIT_AIR_UP
				|| PlayingAnimationID == AnimationID.HIT_AIR_STAY
				|| PlayingAnimationID == AnimationID.HIT_AIR_DOWN
				|| PlayingAnimationID == AnimationID.DEAD
				|| PlayingAnimationID == AnimationID.DEAD_WAIT
				|| IsPlayingAttack
				|| PlayingAnimationID == AnimationID.SKILL_01
				|| PlayingAnimationID == AnimationID.SKILL_02
				|| PlayingAnimationID == AnimationID.SKILL_03
				|| PlayingAnimationID == AnimationID.SKILL_04
				|| PlayingAnimationID == AnimationID.DODGE
				|| PlayingAnimationID == AnimationID.SECOND_DODGE
				|| PlayingAnimationID == AnimationID.POP_01
				|| PlayingAnimationID == AnimationID.POP_02
				|| PlayingAnimationID == AnimationID.OUT_01
				|| PlayingAnimationID == AnimationID.SkillCtrlPose;
		}
	}

	public bool IsRecoil
	{
		get { return PlayingAnimationID == AnimationID.EMO_02; }
	}

	/// <summary>
	/// Integer Random.Range excludes its upper bound, so the +1 lets every ID from POP_01 through
	/// POP_02 come out.
	/// </summary>
	public AnimationID GetRandomPop()
	{
		return (AnimationID)Random.Range((int)AnimationID.POP_01, (int)AnimationID.POP_02 + 1);
	}

	/// <summary>
	/// AI stays off while the entry clip plays, and Invoke turns it back on after the clip's using
	/// time. Invoke finds _ReStartMonsterAI by its name string, so renaming that method stops the
	/// restart. With no clip, the AI restarts at once.
	/// </summary>
	public void PlayMonsterPoP(AnimationID animationID)
	{
		CharController.SetAIEnable(false);
		CharController.sceneEnablePersonalEffect = true;
		CharController.sceneEnablePersonalParticles = true;

		if (string.IsNullOrEmpty(GetAnimationName(animationID)))
		{
			_ReStartMonsterAI();
			DebugFight.LogError("No POP Animation to play Monster<" + CharController.name + "> :" + animationID.ToString());
			return;
		}

		if (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.IsMotionLog)
			DebugFight.Log("<" + CharController.name + "> play in : " + GetAnimationName(animationID));

		Play(animationID, false, EWrapMode.ClampForeverOnce);
		Invoke("_ReStartMonsterAI", m_AnimationUsingTimes[(int)animationID]);

		// In the opening dragon, collision detection is suspended for the main PC and this
		// character, and WaitToPCBack brings the main PC back.
		if (TELRIRELMainController.Instance != null && TELRIRELMainController.Instance.IsOpeningDragon)
		{
			TELRIRELMainController.Instance.MainPC.CharAnimation.DontNeedCollisionDetection = true;
			CharController.CharAnimation.DontNeedCollisionDetection = true;
			StartCoroutine(WaitToPCBack());
		}
	}

	/// <summary>
	/// Re-enables the camera if flagged, fades the HUD in, unpauses the room's thunder and hides
	/// the movie screen. It then waits for the fade and shows the HUD; only the main PC's collision
	/// flag is cleared here.
	/// </summary>
	private IEnumerator _WaitToPCBack()
	{
		TELRIRELMainController main = TELRIRELMainController.Instance;
		if (main.resetCameraSpecialCase)
		{
			main.MainCameraCtrl.enabled = true;
			main.resetCameraSpecialCase = false;
		}
		main.GameUI.FadeHUD(1f);
		if (main.Dungeon.CurrentRoom.thunderCtrl != null)
			main.Dungeon.CurrentRoom.thunderCtrl.SetPause(false);
		main.GameUI.pMovieScreen.Hide(null);

		while (main.GameUI.IsFading)
			yield return null;

		main.GameUI.ToggleHUD(true, false, true);
		main.MainPC.CharAnimation.DontNeedCollisionDetection = false;
	}

	/// <summary>
	/// Waits while the boss plays POP_01 with the camera unparented, then while it plays POP_01
	/// with the camera parented. It moves on once the clip ends or the camera has been attached and
	/// released again.
	/// </summary>
	private IEnumerator WaitToPCBack()
	{
		TELRIRELMainController main = TELRIRELMainController.Instance;
		while (main.Boss.CharAnimation.IsPlaying(AnimationID.POP_01) && main.MainCameraCtrl.transform.parent == null)
			yield return null;

		while (main.Boss.CharAnimation.IsPlaying(AnimationID.POP_01) && main.MainCameraCtrl.transform.parent != null)
			yield return null;

		// The main PC is detached, set to wait, turned opposite this character's facing, placed at
		// a fixed position and its grid updated. In a tutorial, _WaitToPCBack runs only from the
		// OpeningDragonIn tutorial callback.
		main.MainPC.transform.parent = null;
		main.MainPC.CharAnimation.ResetToWait();
		(main.MainPC as PCController).Face = -CharController.Face;
		main.MainPC.transform.position = new Vector3(1.25f, 0.1f, -4.61f);
		main.MainPC.UpdateGrid();

		if (main.IsTutorial)
		{
			main.TutorialState.TriggerTutorials(FTutorialTable.ETiming.OpeningDragonIn, null, () =>
			{
				StartCoroutine(_WaitToPCBack());
			});
		}
		else
		{
			StartCoroutine(_WaitToPCBack());
		}
	}

	private void _ReStartMonsterAI()
	{
		CharController.SetAIEnable(true);
	}

	/// <summary>
	/// Returns a random index, relative to ATTACK_01 or SKILL_01, among slots min to max-1 that
	/// have a take name; it returns -1 for other types or when none has one. It draws from min to
	/// min+count-1 and steps forward past empty names. Example: min 0 and max 4 with names at 0, 2
	/// and 3 give count 3, and a draw of 1 steps to 2.
	/// </summary>
	public int RandomAnimationIndex(int min, int max, EType eType)
	{
		int offset;
		switch (eType)
		{
		case EType.Attack:
			offset = (int)AnimationID.ATTACK_01;
			break;
		case EType.Skill:
			offset = (int)AnimationID.SKILL_01;
			break;
		default:
			return -1;
		}

		int count = 0;
		for (int i = min; i < max; i++)
		{
			if (!string.IsNullOrEmpty(m_TakeNames[offset + i]))
				count++;
		}
		if (count == 0)
			return -1;

		int index = Random.Range(min, min + count);
		while (string.IsNullOrEmpty(m_TakeNames[offset + index]))
			index++;
		return index;
	}

	public void SetWingAnimation(Animation[] wingAnimation)
	{
		this.wingAnimation = wingAnimation;
	}

	/// <summary>
	/// Sets each wing's own clip state to the speed, last to first; without SetWingAnimation
	/// nothing changes.
	/// </summary>
	public void ChangeWingSpeed(float speed)
	{
		if (wingAnimation == null)
			return;
		for (int i = wingAnimation.Length - 1; i >= 0; i--)
			wingAnimation[i][wingAnimation[i].clip.name].speed = speed;
	}

	/// <summary>
	/// Tracks a building's damage stage from its hit points against thresholds read from the
	/// ARAMTowerHitPoint setting.
	/// </summary>
	public class BuildingState
	{
		private IController buildingCtrl;
		private NetworkRemoteCharacter networkremoteCharacter;
		private List<int> eachState;
		private int lastState;
		public int currentState;
		private int lastPercent;

		/// <summary>
		/// The setting is parsed as a JSON list of integers and must have at least one entry, which
		/// becomes the starting stage.
		/// </summary>
		public BuildingState(IController building, NetworkRemoteCharacter networkRemoteCharacter = null)
		{
			buildingCtrl = building;
			networkremoteCharacter = networkRemoteCharacter;

			CJsonValue setting = new CJsonValue(CommonData.Instance.GetSetting("ARAMTowerHitPoint"));
			List<object> values = setting.GetList();
			eachState = new List<int>();
			for (int i = 0; i < values.Count; i++)
				eachState.Add(System.Convert.ToInt32(values[i]));

			lastState = eachState[0];
			currentState = eachState[0];
			lastPercent = 100;
		}

		public int StateCheck()
		{
			return _StateCheck();
		}

		/// <summary>
		/// Uses the local attribute when present, otherwise the networked character's HP, otherwise
		/// reports 0.
		/// </summary>
		private int _StateCheck()
		{
			CharacterAttribute attr = buildingCtrl.CharAttr;
			if (attr != null)
				return stateCheck(attr.MaxHP, attr.HP);

			if (networkremoteCharacter != null)
				return stateCheck(networkremoteCharacter.MaxHP, networkremoteCharacter.HP);

			return 0;
		}

		/// <summary>
		/// Returns 1 when the stage just changed to 50, 2 when it changed to 0, else 0, and only
		/// when the percent differs from the last call. The percent is truncated but stays at least
		/// 1 while HP is above 0. With the list 100, 50, 0: 70 percent stops at 50 and keeps stage
		/// 100, 50 gives 50, 30 gives 50, and 0 HP gives 0. A percent above the first entry leaves
		/// the stage unchanged.
		/// </summary>
		private int stateCheck(float max, float current)
		{
			int result = 0;
			int percent = (int)(current / max * 100f);
			if (percent == 0 && current > 0f)
				percent = 1;

			for (int i = 0; i < eachState.Count; i++)
			{
				if (percent > eachState[i])
				{
					if (i != 0)
						currentState = eachState[i - 1];
					break;
				}
				if (percent == eachState[i])
				{
					currentState = eachState[i];
					break;
				}
			}

			if (lastPercent != percent)
			{
				if (lastState != currentState)
				{
					if (currentState == 50)
						result = 1;
					else if (currentState == 0)
						result = 2;
					lastState = currentState;
				}
				lastPercent = percent;
			}
			return result;
		}
	}

	/// <summary>
	/// Count sizes m_BscCallBacks, so new values must go before it.
	/// </summary>
	public enum CharCallBack
	{
		OnEventAttackPoint,
		OnEventNextMotion,
		OnEventFlyItem,
		OnEventCameraShake,
		OnEventCameraShake2,
		OnEventSkillEffect,
		OnPreEventAttackPoint,
		Count,
	}

	public enum EType
	{
		Attack,
		Skill,
	}

	public delegate void FnOnAniEventCallBack(BscFrameData bscData);

	/// <summary>
	/// Receives the ending ID and the next ID from _OnMotionEnd.
	/// </summary>
	public delegate void FnOnMotionEnd(AnimationID id, AnimationID nextAnID);
}
