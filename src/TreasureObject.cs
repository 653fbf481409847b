/*
 * Handles a dropped pickup (gold, an item or a heal ball) from spawn to pickup, then returns the
 * object to a pool for reuse. Init sets up components and either starts a fresh drop in Droping
 * or, when saved room data is passed, puts the object straight into Grounding. For a fresh drop,
 * Update calls Move each frame to slide the object toward targetPos, and _UpdateHeight lands it in
 * Grounding. A landed non-heal-ball treasure later starts the SFlyToMainPC coroutine, which moves
 * it to the main PC and then waits for InteractEnd before calling DestroyTreasure. Heal balls
 * never fly; once they can be interacted with, they bob in place. DestroyTreasure resets the
 * per-drop fields and returns the object to NewObjectPool, so every reuse needs a fresh Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreasureObject : IController
{
	/// <summary>
	/// Droping lasts while the drop moves toward targetPos. Grounding follows landing, Flying lasts
	/// while the object travels to the player, and InteractEnd follows pickup. DestroyTreasure sets
	/// None.
	/// </summary>
	public enum TreasureState
	{
		None,
		Droping,
		Grounding,
		Flying,
		InteractEnd,
	}
	public TreasureState state = TreasureState.None;
	/// <summary>
	/// This is an absolute Time.time value. When a non-heal-ball treasure lands, _UpdateHeight sets
	/// it to now plus 1 s for gold or 3 s otherwise, and the treasure flies once that time is
	/// reached.
	/// </summary>
	[SerializeField] private float groundingTimer = 0;
	const float groundingTime = 3;
	const float moneyGroundingTime = 1;
	const float idleTime = 3;
	const float skillHealBallDuration = 10;
	private float dropTime = 0;

	private CampType		_Camp;

	private CollisionShape shape;
	public Transform dropName;
	private Collider _collider;

	private bool isFadeOutSkillHealBall = false;
	private Animation m_pAni;

    /// <summary>
    /// pick item sfx
    /// </summary>
    public static string[] pickItemSFX = { "sfx_drop_money02", "sfx_drop_white02", "sfx_drop_green02", 
										"sfx_drop_blue02", "sfx_drop_purple02", "sfx_drop_gold02", "sfx_drop_red02" };

	public override bool TryGetScore(FightingBehavior.ARAM aram, IController acter, out int score)
	{
		score = 0;
		return false;
	}

	/// <summary>
	/// This becomes true once more than idleTime has passed since dropTime. For example, an object
	/// dropped at t=10 can be auto-picked after t=13.
	/// </summary>
	public bool CanAutoPick
	{
		get
		{
			return Time.time - dropTime > idleTime;
		}
	}
	/// <summary>
	/// Both path-finding queries ignore the origin and return the grid cell last stored by
	/// _UpdateHeight. Before the object lands, that value can be null.
	/// </summary>
	public override Grid GetPathFindRandomGrid(Grid from)
	{
		return grid;
	}
	public override Grid GetPathFindNearsetGrid(Grid from)
	{
		return grid;
	}
	public override Influence Influence
	{
		get
		{
			return null;
		}
	}
	public override void SetHP(int HP)
	{
	}
	public override bool IsDead
	{
		get
		{
			return false;
		}
	}
	public override CampType Camp
	{
		get
		{
			return _Camp;
		}
		set
		{
			_Camp = value;
		}
	}
	public override CollisionShape Shape
	{
		get
		{
			return shape;
		}
	}
	public override ShapeTypes ShapeType
	{
		get
		{
			if (shape != null)
				return shape.shapeType;
			return ShapeTypes.Circle;
		}
	}
	public override Vector3 BoxSize
	{
		get
		{
			if (_collider as BoxCollider != null)
				return (_collider as BoxCollider).size;
			return Vector3.zero;
		}
	}
	public override HUDPoolObject HUDObject
	{
		get
		{
			return null;
		}
		set
		{
		}
	}
	public override CharacterAttribute CharAttr
	{
		get
		{
			return null;
		}
	}
	public override Vector3 Position
	{
		get
		{
			return UnityTransform.position;
		}
		set
		{
			UnityTransform.position = value;
		}
	}
	public override Vector3 TargetPosition(IController charCtrl = null)
	{
		return UnityTransform.position;
	}
	public override Vector3 FindTargetPosition(IController charCtrl)
	{
		return UnityTransform.position;
	}
	public override Vector3 Face
	{
		get
		{
			return UnityTransform.forward;
		}
		set
		{
			UnityTransform.forward = value;
		}
	}
	public override float ColliderRadius
	{
		get
		{
			// This is the length of half the bounds diagonal. For example, extents (0.3, 0.4, 0)
			// give 0.5.
			return _collider != null ? _collider.bounds.extents.magnitude : 0f;
		}
	}
	public override bool CanInterAct
	{
		get;
		set;
	}

	public override void ResetToWait() { }
	public override void ResetAI() { }
	public override Transform TGP
	{
		get
		{
			return null;
		}
	}
	public override Transform BTGP
	{
		get;
		set;
	}
	public override void SetAIEnable(bool bEnable) { }

	/// <summary>
	/// Breaks the references to components, the room record and the HUD so the HUD no longer points
	/// back at this object.
	/// </summary>
	void OnDestroy()
	{
		dropName = null;
		shape = null;
		roomdata = null;
		_collider = null;
		if (TreasureInfo != null)
		{
			TreasureInfo.Owner = null;
		}
		TreasureInfo = null;
		MRelease.ClearAllObjectPoint(this);
	}
	/// <summary>
	/// Only an activer of the same camp ends the interaction. The method returns true in every
	/// case.
	/// </summary>
	public override bool InterAct(InterActiveInfo info)
	{
		if (info.m_Activer != null && info.m_Activer.Camp == Camp)           
			InterActEnd();
        
		return true;
	}

	/// <summary>
	/// Removes the object from the controller manager, the grid (a gridIndex of -1 means it was
	/// never added), the HUD and the room's treasure records. Both pickup and the heal-ball fade
	/// use this step.
	/// </summary>
	void _InterActEnd()
	{
		CanInterAct = false;
		TELRIRELMainController.Instance.iCtrlManager.RemoveController(this);
		if (gridIndex != -1)
			TELRIRELMainController.Instance.GridSystem.RemoveTreasure(gridIndex, this);
		TELRIRELMainController.Instance.GameUI.HideTreasureInfo(this);
		TELRIRELMainController.Instance.RemoveTreasureObject(roomdata);
	}
	/// <summary>
	/// Gold with AutoPickMoney on fades out and is destroyed 2 s later. Any other treasure that is
	/// not flying is destroyed at once. A flying treasure is left to SFlyToMainPC, which waits for
	/// InteractEnd.
	/// </summary>
	public void InterActEnd()
	{
		_InterActEnd();
        PlayGot();
		if (TELRIRELMainController.Instance.AutoPickMoney && gold > 0)
		{
			HideWall();
		}
		else if (state != TreasureState.Flying)
		{
			DestroyTreasure();
		}
		
		// When DestroyTreasure has already run, state is None, so it stays None here.
		if (state != TreasureState.None)
		{
			state = TreasureState.InteractEnd;
		}
	}

	/// <summary>
	/// Unregisters at once, then polls every frame until no particle system is still playing before
	/// destroying. Setting isFadeOutSkillHealBall keeps Update from starting this a second time.
	/// </summary>
	private IEnumerator FadeOutSkillHealBall()
	{
		isFadeOutSkillHealBall = true;
		_InterActEnd();
		for( int i = 0, max = particles.Count; i < max; i++)
		{
			particles[i].Stop();
		}
		while(true)
		{
			bool isPlaying = false;
			for( int i = 0, max = particles.Count; i < max; i++)
			{
				if(particles[i].isPlaying)
				{
					isPlaying = true;
					break;
				}
			}
			if(isPlaying)
				yield return null;
			else
				break;
		}
		DestroyTreasure();
	}

	/// <summary>
	/// Particle renderers stop emitting, and every other renderer gets a HideWall that fades it.
	/// The destroy is delayed through Invoke so that the SFlyToMainPC and Move checks of
	/// IsInvoking("DestroyTreasure") can see it is pending.
	/// </summary>
	private void HideWall()
	{
		Renderer[] models = gameObject.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < models.Length; ++i)
		{
			ParticleSystem fx = models[i].GetComponent<ParticleSystem>();
			if (fx)
			{
				fx.Stop();
			}
			else
			{
				HideWall hw = models[i].gameObject.AddComponent<HideWall>();
				hw.StartHide();
			}
		}
		
		Invoke("DestroyTreasure", 2f);

		if (gold > 0)
		{
			TELRIRELMainController.Instance.GameUI.ShowPickGold(this);
		}
	}

	/// <summary>
	/// Resets every per-drop field so the pooled object carries nothing into its next Init. It then
	/// disables the component, returns the object to the pool and leaves the manager.
	/// </summary>
	private void DestroyTreasure()
	{
		if (flySFX != null)
		{
			flySFX.StopNotImmediate();
			TELRIRELMainController.Instance.DestroyWhenChangeRoomFor(flySFX.gameObject);
			flySFX = null;
		}

		state = TreasureState.None;
		isFadeOutSkillHealBall = false;
		skillHealBallLifeTime = 0;
		fTime = 0;
		fSTime = 0;
		bAniMove = false;
		gold = 0;
		itemID = string.Empty;
		targetPos = Vector3.zero;
		dir = Vector3.zero;
		duration = 0;
		durationDivided = 0;
		originAniHeight = 0;
		flowSpeed = 0;
		m_IsGold = false;
		HealBallType = -1;
		healBallPercent = 0;
		itemQuality = -1;
		DropSound = string.Empty;
		QualitySound = string.Empty;
		PickSound = string.Empty;
		dropName = null;
		roomdata = null;
		if (TreasureInfo != null)
		{
			TreasureInfo.Owner = null;
		}
		TreasureInfo = null;
        
		// Restores the object's name, which the HUD shows, to the model name before the object
		// goes back to the pool.
		name = modelName;
		enabled = false;
		if (string.IsNullOrEmpty(sourceName))
		{
			sourceName = modelName;
		}
		NewObjectPool<TreasureObject>.Instance.Add(this);
		treasureManager.UnRegister(this);
	}

	public override void UpdateComponents()
	{
	}

	public int gold;
	/// <summary>
	/// Set itemID before Init: Init derives HealBallType from it, sets the gold flag when it is
	/// "100" and reads the heal percent of heal balls from the item table.
	/// </summary>
	public string itemID;
	public string modelName = string.Empty;
	public Vector3 targetPos;
	public Vector3 fromPos;
	string currAniClipName = string.Empty;
	/// <summary>
	/// A value of -1 means the object is not a heal ball, and IsHealBall tests for a value of at
	/// least 0.
	/// </summary>
	public int HealBallType = -1;
	public int itemQuality = -1;
	public bool IsGold
	{
		get { return m_IsGold; }
	}
	public bool IsHealBall
	{
		get { return HealBallType >= 0; }
	}

	Vector3 dir;
	/// <summary>
	/// duration is the length of the drop motion in seconds. durationDivided is its reciprocal, so
	/// Move can multiply by it instead of dividing.
	/// </summary>
	[SerializeField] float duration;
	[SerializeField] float durationDivided;
	/// <summary>
	/// This is the local height of the animated child, recorded at Init. Non-heal-ball drops start
	/// falling once the child dips below this height plus 0.12.
	/// </summary>
	[SerializeField] float originAniHeight;
	private float flowSpeed = 0;
	List<ParticleSystem> particles = new List<ParticleSystem>();
	List<MeshRenderer> meshes = new List<MeshRenderer>();

	private bool m_IsGold = false;
	private bool enableParticle = true;

	/// <summary>
	/// Caches the shape, collider, animation, the drop_name child, and particle and mesh lists
	/// once. The lists include inactive children, so Init can skip these lookups later.
	/// </summary>
	public void InitAtPrecreate()
	{
		if (shape == null)
		{
			shape = gameObject.GetComponent<CollisionShape>();
			if (shape == null)
			{
				shape = gameObject.AddComponent<CollisionShape>();
				shape.Init(this, ShapeTypes.Circle, GameObjectType.NoCollision);
			}
		}
		
		if (_collider == null)
		{
			_collider = collider;
		}

		if (m_pAni == null)
		{
			Animation[] anis = gameObject.GetComponentsInChildren<Animation>(true);
			if (anis != null && anis.Length > 0)
			{
				m_pAni = anis[0];
			}
		}

		if (dropName == null)
		{
			for (int i = 0; i < UnityTransform.childCount; ++i)
			{
				if (UnityTransform.GetChild(i).name == "drop_name")
				{
					dropName = UnityTransform.GetChild(i);
					break;
				}
			}
		}
		gameObject.GetComponentsInChildren(true, particles);
		gameObject.GetComponentsInChildren(true, meshes);

	}

	/// <summary>
	/// Changes emission only when the value changes. Init turns it off, and the next Update turns
	/// it back on.
	/// </summary>
	public void EnableParticle(bool yes)
	{
		if (enableParticle != yes)
		{
			enableParticle = yes;
			for (int i = 0, max = particles.Count; i < max; i++)
			{
				particles[i].enableEmission = yes;
			}
		}
	}

	public TreasureManager treasureManager;

	public void Init(TreasureManager treasureManager, CampType camp, DungeonRoomObjectData data = null)
	{
		if (shape == null)
		{
			shape = gameObject.GetComponent<CollisionShape>();
			if (shape == null)
			{
				shape = gameObject.AddComponent<CollisionShape>();
				shape.Init(this, ShapeTypes.Circle, GameObjectType.NoCollision);
			}
		}

		if (!enabled)
		{
			enabled = true;
		}

		CanInterAct = false;
		Camp = camp;
		eICtrlType = EICtrlType.Treasure;
		TELRIRELMainController.Instance.iCtrlManager.AddController(this);

		if (m_pAni == null)
		{
			m_pAni = gameObject.GetComponentInChildren<Animation>();
		}
		currAniClipName = m_pAni.clip.name;
		originAniHeight = m_pAni.transform.localPosition.y;
		if (dropName == null)
		{
			for (int i = 0; i < UnityTransform.childCount; ++i)
			{
				if (UnityTransform.GetChild(i).name == "drop_name")
				{
					dropName = UnityTransform.GetChild(i);
					break;
				}
			}
		}
		if (meshes.Count == 0)
			gameObject.GetComponentsInChildren(true, meshes);

		if (particles.Count == 0)
			gameObject.GetComponentsInChildren(true, particles);

		EnableMeshes();
		
		startTime = Time.time;
		fromPos = UnityTransform.position;
		// The direction is flattened to the horizontal so the object faces the target while
		// staying level. Heal balls later add their upward launch speed to dir.y.
		dir = targetPos - fromPos;
		dir.y = 0f;
		UnityTransform.forward = dir.normalized;
		reachTargetPos = false;
		DropSoundCheck = false;

		// 进入房间时有对象数据则表示已冒出过的对象 无则表示是刚冒出的对象
		bAniMove = data == null;

		EnableParticle(false);

		HealBallType = TELRIRELMainController.Instance.DropDataManager.GetHealBallTypeByItemID(itemID);

		TELRIRELMainController.ToggleParticleEffect(particles);

		this.treasureManager = treasureManager;
		this.treasureManager.Register(this);

		if(bAniMove == true)
		{
			UpdateMainData();
		}
		else
		{
			// A restored drop lands at once, with its sounds and heal percent taken from the saved
			// data. fTime is not set on this path, so it keeps its reset value of 0.
			state = TreasureState.Grounding;
			m_pAni[currAniClipName].enabled = false;
			roomdata = data;

			if (roomdata.objectType == "HealBall")
				healBallPercent = roomdata.healPercent;

			m_IsGold = itemID == "100";

			DropSound = data.DropSound;
			QualitySound = data.QualitySound;
			PickSound = data.PickSound;
			DropSoundTime = data.DropSoundTime;

			ShowTreasureInfo();
			return;
		}

		// Drop length depends on the kind of object. Gold uses the full clip length. A heal ball
		// uses a fixed 0.925 s, with its drop sound 0.6 s in. Any other item uses 70% of the clip
		// length, so a 1.5 s clip gives 1.05 s.
		state = TreasureState.Droping;
		if (itemID == "100")
		{
			m_IsGold = true;
			duration = m_pAni[currAniClipName].length;
			PlayDrop(false);
		}
		else if (IsHealBall)
		{
			m_IsGold = false;
			duration = 0.925f;
			Invoke("PlayHealBallDrop", 0.6f);

			// 根据物品 ID 获得血球的百分比
			int ID = int.Parse(itemID);
			string value = CommonData.Instance.mItemTable.GetValue<string>(ID, "Item_ExtentionValue", null);
			// int.Parse throws if the table value is not numeric.
			healBallPercent = int.Parse(value);
			if(roomdata != null)
				roomdata.healPercent = healBallPercent;

			// Launches the ball upward at 15 to 19.5 units/s, and the gravity in _UpdateHeight
			// pulls it back down.
			dir.y += Random.Range(15f, 19.5f);
			flowSpeed = Random.Range(0.1f, 0.3f);
		}
		else
		{
			m_IsGold = false;
			if (m_pAni != null && m_pAni.clip != null)
			{
				duration = m_pAni[currAniClipName].length;
				duration *= 0.7f;
			}
			else
			{
				duration = 0.925f;
				DebugFight.LogError("Drop item No Animation : " + name);
			}
		}

		// For example, a duration of 0.925 gives a durationDivided of about 1.081, and fTime ends
		// 0.925 s after the start.
		durationDivided = 1f / duration;
		fSTime = Time.time;
		fTime = fSTime + duration;

		dropTime = Time.time;
	}
	public float DropSoundTime = 0;
	bool DropSoundCheck = false;
	/// <summary>
	/// the hud info
	/// </summary>
	public HUDTreasureInfo TreasureInfo = null;

	// trail
    List<XMotionTrail> xmotions;

	GameSFX flySFX;
	void CreateFlySFX()
	{
        // Gold always uses the first effect, and other items pick one by itemQuality.
        string strSfx = pickItemSFX[itemQuality];
        if (IsGold)
        {
            strSfx = pickItemSFX[0];
        }
        

        GameSFX sfx = SFXPools.Instance.GetPoolSFX(strSfx, false, "SFX/BSC/");
		if (sfx != null)
		{
			sfx.ResetLayer();
			// Attaching the effect at the object's origin and removing its WorldToScreenPointLerp
			// keeps it moving with the object in world space. The meshes and particles are then
			// hidden so only the effect shows.
			sfx.gameObject.transform.parent = UnityTransform;
			sfx.gameObject.transform.localPosition = Vector3.zero;
			sfx.gameObject.transform.localScale = Vector3.one;
			WorldToScreenPointLerp wtlerp = sfx.GetComponent<WorldToScreenPointLerp>();
			if (wtlerp != null)
				Destroy(wtlerp);

			flySFX = sfx;	
			if (!Option.Instance.sfxEnabled)
			{
				DisableXMotionTails();
			}
			DisableMeshes();
		}
		
	}

	void DisableXMotionTails()
	{
		if (xmotions == null)
			xmotions = new List<XMotionTrail>();
		gameObject.GetComponentsInChildren(true, xmotions);
		for (int i = 0, j = xmotions.Count; i < j; i++)
		{
			XMotionTrail xm = xmotions[i];
			if (xm != null)
				xm.enabled = false;
		}
	}

	void DisableMeshes()
	{
		for (int i = 0, j = meshes.Count; i < j; i++)
		{
			if (meshes[i].enabled)
				meshes[i].enabled = false;
		}
		for (int i = 0, j = particles.Count; i < j; i++)
		{
			particles[i].Stop();
			if (particles[i].gameObject.activeSelf)
				particles[i].gameObject.SetActive(false);
		}
	}
	void EnableMeshes()
	{
		for (int i = 0, j = meshes.Count; i < j; i++)
		{
			if (!meshes[i].enabled)
				meshes[i].enabled = true;
		}
		for (int i = 0, j = particles.Count; i < j; i++)
		{
			if (!particles[i].gameObject.activeSelf)
				particles[i].gameObject.SetActive(true);
			particles[i].Play();
		}
	}


	void FlyToMainPC()
	{
		// This guard stops a second flight from starting while one is already running.
		if (state == TreasureState.Flying)
			return;
		
		state = TreasureState.Flying;
		if (TreasureInfo != null)
		{
			TreasureInfo.Disable();
		}
		
		CreateFlySFX();

		StartCoroutine(SFlyToMainPC());
	}
	/// <summary>
	/// Each frame, the object re-aims at the player's spine and moves at 7 units/s, rising to 14
	/// units/s after 0.5 s.
	/// </summary>
	IEnumerator SFlyToMainPC()
	{
		Vector3 checkPos = Position;
        Vector3 targetPos = TELRIRELMainController.Instance.MainPC.CharAnimation.Spine.position;
		Vector3 Dir = targetPos - checkPos;
		float speed = 7f;
		float speedup = 14f;
		// This is a squared distance, so the flight stops within 0.3 units of the target.
		float sqrdist = 0.09f;
		float checkLen = Dir.sqrMagnitude;

		Transform flySFXTrans = null;
		if (flySFX != null)
		{
			flySFXTrans = flySFX.transform;
		}

		float speedupTimer = Time.time + 0.5f;

		while (checkLen > sqrdist)
		{
			Vector3 eachStep = Dir.normalized * Time.deltaTime * speed;
			Vector3 pos = Position;
			// If the next step would overshoot the target, the loop ends without taking that step.
			if (eachStep.sqrMagnitude > checkLen)
				break;

			pos += eachStep;

			if (flySFXTrans != null)
			{
				Vector3 flyPos = pos;
				// With a fly effect attached, the object also climbs while the target is higher
				// than it.
				if (targetPos.y > flyPos.y)
				{
					flyPos.y += speed * Time.deltaTime;
				}
				pos = flyPos;
			}

			Position = pos;
            targetPos = TELRIRELMainController.Instance.MainPC.CharAnimation.Spine.position;
			checkPos = Position;
			Dir = targetPos - checkPos;
			checkLen = Dir.sqrMagnitude;

			if (Time.time > speedupTimer)
			{
                if (speed != speedup)
				    speed = speedup;
			}

			yield return null;
		}
        if (CanInterAct)
			(TELRIRELMainController.Instance.MainPC as PCController).PickOneTreasure(this);

		// Waits for InterActEnd to set InteractEnd. If HideWall has already scheduled the destroy,
		// the object is not destroyed here.
		while (state != TreasureState.InteractEnd)
		{
			yield return null;
		}
		
		if (!IsInvoking("DestroyTreasure"))
			DestroyTreasure();
	}

	float fWaitForPickUpTime = 0.5f;

	void Update()
	{
		if(!enableParticle)
			EnableParticle(true);
		// The object becomes interactable 0.5 s after the planned end of the drop, fTime, once it
		// is grounded.
		if(CanInterAct == false && Time.time > fTime + fWaitForPickUpTime && state == TreasureObject.TreasureState.Grounding)
			CanInterAct = true;
		if (!IsHealBall)
		{
			switch (state)
			{
				case TreasureState.Droping:
					Move();
					break;
				case TreasureState.Grounding:
					if (Time.time >= groundingTimer)
						FlyToMainPC();
					break;
				default:
					break;
			}
		}
		else
		{
			if (CanInterAct)
			{
				// Heal balls of type 3 fade out once they have been interactable for more than 10
				// s.
				if (HealBallType == 3)
				{
					skillHealBallLifeTime += Time.deltaTime;
					if (skillHealBallLifeTime > skillHealBallDuration && !isFadeOutSkillHealBall)
					{
						StartCoroutine(FadeOutSkillHealBall());
					}
				}
				HealBallFlow();
			}
			else
			{
				if (state == TreasureState.Droping)
					Move();
			}
		}
	}

	float skillHealBallLifeTime = 0;

	/// <summary>
	/// Bobs between 0.1 and 0.3 above fHeightOffset and turns around at each bound. For example, an
	/// offset of 1.1 gives a band from 1.2 to 1.4.
	/// </summary>
	void HealBallFlow()
	{
		Vector3 oPos = UnityTransform.position;
		if (oPos.y > 0.3f + fHeightOffset)
			dir.y = -flowSpeed;
		else if (oPos.y < 0.1f + fHeightOffset)
			dir.y = flowSpeed;

		oPos.y += dir.y * Time.deltaTime;
		UnityTransform.position = oPos;
	}

	private float fTime;
	private float fSTime;
	private float fHeightOffset;
	public int healBallPercent = 0;
	private bool isShowInfo;
	private void Move()
	{
		// normalizedTime is the elapsed fraction of the drop. For example, 0.5 s into a 1 s drop
		// gives 0.5.
		normalizedTime = (Time.time - startTime) * durationDivided;
		// The timed drop sound plays once, when the fraction first passes DropSoundTime. Gold is
		// skipped because it already played its sound in Init.
		if (!IsGold && DropSoundTime>0 && normalizedTime > DropSoundTime && !DropSoundCheck) 
		{
			DropSoundCheck = true;
			PlayDrop(true);
		}
		UpdatePosition();

		// Height updates stop while a delayed interaction end or destroy is pending.
		if (!IsInvoking("InterActEnd") && !IsInvoking("DestroyTreasure"))
			_UpdateHeight();
	}

	private bool IsShowInfo
	{
		get { return isShowInfo && TreasureInfo != null; }
	}
	
	bool bAniMove = false;
	[SerializeField] bool reachTargetPos = false;
	public string DropSound = string.Empty;
	public string QualitySound = string.Empty;
	public string PickSound = string.Empty;

	/// <summary>
	/// Only x and z are interpolated; y is left to _UpdateHeight. Mathf.Lerp clamps the fraction at
	/// 1, so the last call snaps to the target.
	/// </summary>
	void UpdatePosition()
	{
		if (reachTargetPos)
			return;

		if (normalizedTime >= 1)
		{
			reachTargetPos = true;
		}

		float x = Mathf.Lerp(fromPos.x, targetPos.x, normalizedTime);
		float z = Mathf.Lerp(fromPos.z, targetPos.z, normalizedTime);
		Vector3 pos = UnityTransform.position;
		Vector3 newPos = new Vector3(x, pos.y, z);
		UnityTransform.position = newPos;
	}

	[SerializeField] float normalizedTime;
	[SerializeField] float startTime;
	Grid grid;
	DungeonRoomObjectData roomdata;
	int gridIndex = -1;
	/// <summary>
	/// The cached grid is replaced only by empty cells. The floor height is the cell's height plus
	/// 0.1.
	/// </summary>
	void _UpdateHeight()
	{
		if (TELRIRELMainController.Instance.GridSystem != null)
		{
			Vector3 pos = UnityTransform.position;
			Grid tempGrid = TELRIRELMainController.Instance.GridSystem.GetGrid(pos);
			if (tempGrid != null && tempGrid.IsEmpty)
			{
				grid = tempGrid;
			}
			if (tempGrid != null)
				fHeightOffset = tempGrid.GridHeight + 0.1f;

			if (IsHealBall)
			{
 
				// Without a grid for the player or for the ball, the ball stops its drop motion
				// and does not move further here.
				if (TELRIRELMainController.Instance.MainPC.grid == null || grid == null)
				{
					bAniMove = false;
					return;
				}

				// heal ball fly to grid only when it is at curr zone
				if (grid.zone == 0 || !grid.IsCurrentZone)
				{
					dir.x = 0f;
					dir.z = 0f;
				}

				// gravity
				dir.y += -9.8f * Time.deltaTime * 3f;
				
				pos.y = Mathf.Clamp(pos.y + dir.y * Time.deltaTime, fHeightOffset, 15f);
				UnityTransform.position = pos;
				
				// The ball counts as landed when it is within 0.01 of the floor and has finished
				// its horizontal move.
				if (pos.y - fHeightOffset < 0.01f && reachTargetPos)
				{
					bAniMove = false;
					state = TreasureState.Grounding;
				}
			}
			else if (m_pAni != null && m_pAni.transform.localPosition.y < originAniHeight + 0.12f || reachTargetPos)
			{
				if (pos.y - fHeightOffset > 0.15f)
				{
                    // The clamp keeps the step from passing the floor. For example, with a gap of
                    // 0.2 and dt of 0.05, the step of -0.49 is clamped to -0.2.
                    pos.y += Mathf.Clamp(-9.8f * Time.deltaTime, fHeightOffset - pos.y, 15f);
					UnityTransform.position = pos;
				}
				else if (!IsShowInfo && reachTargetPos)
				{
					if (DropSoundTime == 0)
						PlayDrop(true);

					isShowInfo = true;
					bAniMove = false;

					state = TreasureState.Grounding;
					groundingTimer = Time.time + (IsGold ? moneyGroundingTime : groundingTime);

					ShowTreasureInfo();
					UpdateMainData();

					gridIndex = TELRIRELMainController.Instance.GridSystem.AddTreasure(this);
				}
			}
		}
	}

	private void ShowTreasureInfo()
	{
		if (!IsHealBall)
		{
			TELRIRELMainController.Instance.GameUI.ShowTreasureInfo(this, dropName, name);
		}
	}

	/// <summary>
	/// Creates the room record on first use and refreshes its saved transform on every call.
	/// </summary>
	private void UpdateMainData()
	{
		if(roomdata == null)
		{
			roomdata = new DungeonRoomObjectData(TELRIRELMainController.Instance.Dungeon.CurrentRoom.RoomID, itemID, this, IsHealBall, Camp);
			roomdata.itemQuality = itemQuality;
			TELRIRELMainController.Instance.TreasureObjectData.Add(roomdata);
		}
		roomdata.UpdateTransform(UnityTransform);
	}

	private void PlayHealBallDrop()
	{
		if (!string.IsNullOrEmpty(DropSound))
		{
			Singleton<GameSoundManager>.Instance.PlaySoundSE(DropSound);
		}
	}
	/// <summary>
	/// Passing false plays the quality sound as well, while passing true plays only the drop sound.
	/// </summary>
	private void PlayDrop(bool playQuality)
	{
		if (!string.IsNullOrEmpty(DropSound))
		{
            Singleton<GameSoundManager>.Instance.PlaySoundSE(DropSound);
		}
		if (!playQuality)
		{
			PlayQuality();
		}
    }

	private void PlayQuality()
	{
		if (!string.IsNullOrEmpty(QualitySound))
		{
            Singleton<GameSoundManager>.Instance.PlaySoundSE(QualitySound);
		}
    }

	private void PlayGot()
	{
		if (!string.IsNullOrEmpty(PickSound))
		{
            Singleton<GameSoundManager>.Instance.PlaySoundSE(PickSound);
		}
    }

	/// <summary>
	/// Clears the fade flag so a pooled object that is enabled again can fade out again.
	/// </summary>
	void OnDisable()
	{
		isFadeOutSkillHealBall = false;
	}
}
