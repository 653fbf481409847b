/*
 * Runs the fight flow of each round in a dungeon room. RestartRound calls _ExplainMission, which
 * loads the round's RoundInfo, shows its text, starts a preload and then calls _StartMission.
 * _StartMission sets _iFightingFlow to 1 and fills the spawn queues. While the flow is 1, Update
 * pops queued enemies within the enemy limit, fires the round tutorial, times the goblin spawn,
 * refreshes mission progress and handles timeouts. Kill callbacks count progress and call
 * _MissionCompleted, which clears the queues, advances the round, may start the chest sequence and
 * schedules RestartRound, so rounds chain through the shared queues, m_pRoundInfo and
 * _iFightingFlow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using static SmoothFollow;
using FightingBehavior;

/// <summary>
/// class for creating Mission myqueue
/// </summary>
public class TELRIRELFightingState : MonoBehaviour
{
	/// <summary>
	/// Spawn entries for the PcCamp side, filled by StartAddMissionEnemyQueue; only
	/// _PopRoundEnemyARAM dequeues them.
	/// </summary>
	Queue<CreateEnemyInfo> _pArmyQueue = new Queue<CreateEnemyInfo>();
	/// <summary>
	/// Enemy-camp entries with m_ForceAppearing 0, popped at most one per tick while the monster
	/// count is below the enemy limit.
	/// </summary>
	Queue<CreateEnemyInfo> _pEnemyQueue = new Queue<CreateEnemyInfo>();
	/// <summary>
	/// Entries with m_ForceAppearing 1, spawned ahead of the queue and without checking the limit;
	/// mission-target monsters are inserted at index 0 so they come first.
	/// </summary>
	List<CreateEnemyInfo> _listForceEnemy = new List<CreateEnemyInfo>();
	/// <summary>
	/// Base delay for round pacing: mission texts show for this minus 0.5, _StartMission is invoked
	/// after this minus 1.5, and RestartRound after the full value, so the default 3 gives 2.5, 1.5
	/// and 3 seconds.
	/// </summary>
	public float _fMissionWait = 3f;

	TELRIRELMainController m_pMainController = null;
	HUDMissionInfo m_pHUDMession;
	public HUDLevelInfo m_pHUDLevelInfo;
	RoundInfo m_pRoundInfo;

	GameObject _pMainCamera = null;

	public bool _bLoadGame = false;
	/// <summary>
	/// 0:idle 1:Wait/FIghting 2:Mission 3:Completed 4:MissionOvertime
	/// </summary>
	public int _iFightingFlow = 0;
	int _iMusoPlayer = -1;
	int _iKillCount = 0;
	int _iRoundKillCount = 0;
	int _iKillTarget = 0;
	float _fDisplayMissionTime = 0;
	List<string> _liPreload = new List<string>();
	/// <summary>
	/// Set by the preload listener; _StartMission queues enemies only when it is true.
	/// </summary>
	bool _bLoadCompleted = false;
	ABAssetModel.Listener _pLoadingListener = new ABAssetModel.Listener();
	ABAssetModel.Listener _pEnemyLoadListener = new ABAssetModel.Listener();
	public int DestroyedDObjectCount = 0;
	public int CurrRoomDestroyedDObjectCount = 0;

	void Awake()
	{
		// Prefers a controller on the same GameObject and falls back to the singleton.
		m_pMainController = GetComponent<TELRIRELMainController>();
		if( m_pMainController == null ){
			m_pMainController = TELRIRELMainController.Instance;
		}
		_pMainCamera = GameObject.FindGameObjectWithTag("MainCamera");

		_pLoadingListener.onLoadError = new ABAssetModel.Listener.FnErrorHandler(_onPreloadError);
		_pLoadingListener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(_onPreloadComplete);

		_pEnemyLoadListener.onLoadError = new ABAssetModel.Listener.FnErrorHandler(_onNextRoundPreloadError);
		_pEnemyLoadListener.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(_onNextRoundPreloadComplete);
	}

	void OnDestroy(){
		_pArmyQueue.Clear();
		_pEnemyQueue.Clear();
		_listForceEnemy.Clear();
		_liPreload.Clear();

		// Cancels pending string Invokes such as _StartMission, RestartRound, _ShowNonMissionMsg
		// and ShowPVPFinish so they cannot fire on a destroyed component.
		CancelInvoke();
		MRelease.ClearAllObjectPoint( this );
	}

	//每當關卡被破, 就重開一個新關卡
	public void RestartRound()
	{
		// Cleared so TutorialHandle can fire the RoundStart tutorial once in the new round.
		isTutorialTrigger = false;
		_ExplainMission();

		if (m_pMainController.IsARAMmode)
		{
			// In ARAM mode the round also advances on a 30 second timer, independent of kills.
			StartCoroutine(TimeCallNextRound(30f));
		}
	}

	/// <summary>
	/// Waits the given time, then until the enemy queue is empty, advances the round (wrapping to
	/// StartRound after the final one) and restarts, which schedules the next timer, so ARAM rounds
	/// keep cycling.
	/// </summary>
	IEnumerator TimeCallNextRound(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		while (_pEnemyQueue.Count > 0)
			yield return null;
		m_pMainController.NextRound();
		if (m_pMainController.IsFinalRound())
		{
			m_pMainController.Round = m_pMainController.StartRound();
		}
		RestartRound();
	}

	public event System.Action onEnemyPopEnd;

	public int KillCount { 
		get { return _iKillCount; }
		set { _iKillCount = value; } 
	}
	public int RoundKillCount { 
		get { return _iRoundKillCount; } 
	}
	public int KillTarget { 
		get { return _iKillTarget; } 
		set { _iKillTarget = value; } 
	}
	/// <summary>
	/// m_MissionParams[1] holds the target monster ID (-1 means any monster); 0 is returned before
	/// any round is loaded.
	/// </summary>
	public int MissionTargetID {
		get {
			return m_pRoundInfo != null ? m_pRoundInfo.m_MissionParams[1] : 0;
		}
	}
	#region UI Setup

	public void SetupUI(HUDMissionInfo HUDMissionInfo, HUDLevelInfo HUDLevelInfo)
	{
		m_pHUDMession = HUDMissionInfo;
		m_pHUDLevelInfo = HUDLevelInfo;
	}
	#endregion
	#region Game Control

	public void ReadyQuitFighting()
	{
		// Flow 3 is what CanQuitGame and IsCompleted test for.
		_iFightingFlow = 3;
	}
	public bool CanQuitGame()
	{
		if( _iFightingFlow == 3)
			return true;
		else
			return false;
	}
	private void _onPreloadError(int index, string error)
	{
		// The index refers to a position in _liPreload, the list passed to InceptTask.
		Debug.LogWarning( string.Format("Loading State Preload Error: {0}, {1}", _liPreload[index], error) );
	}
	private void _onPreloadComplete(int index)
	{
		_bLoadCompleted = true;
	}
	private void _onNextRoundPreloadError(int index, string error)
	{
	}
	private void _onNextRoundPreloadComplete(int index)
	{
	}
	#endregion

	/// <summary>
	/// True when no monster is still playing its pop-in animation; an empty monster list also gives
	/// true.
	/// </summary>
	private bool AllEnemyPop
	{
		get
		{
			foreach (CharController mon in m_pMainController.iCtrlManager.Monster)
			{
				if (mon.CharAnimation.IsPlayingIn)
					return false;
			}
			return true;
		}
	}
	private bool isTutorialTrigger;
	/// <summary>
	/// Fires the RoundStart tutorial once per round, only in tutorial mode after every spawn
	/// animation finishes; during the opening dragon it also waits for the boss, for the PC to be
	/// unparented and for the UI fade to end.
	/// </summary>
	private void TutorialHandle()
	{
		if (!m_pMainController.IsTutorial)
			return;
		if (isTutorialTrigger)
			return;
		if (!AllEnemyPop)
			return;
		if (m_pMainController.IsOpeningDragon)
		{
			if (m_pMainController.Boss == null)
				return;
			if (m_pMainController.MainPC.transform.parent != null)
				return;
			if (m_pMainController.GameUI.IsFading)
				return;
		}
		// PrePop clears this flag once the opening spawns are done, and Update calls PrePop first,
		// so the tutorial can fire in the same frame.
		if (m_pMainController.tutorialPopFadeOut)
			return;
		m_pMainController.TutorialState.TriggerTutorials(FTutorialTable.ETiming.RoundStart, m_pRoundInfo.m_ID, ()=>{});
		isTutorialTrigger = true;
	}
	/// <summary>
	/// While tutorialPopFadeOut is set, waits until the forced list is empty and the queue is
	/// either empty or at the limit, then clears the flag and raises onEnemyPopEnd once.
	/// </summary>
	private void PrePop()
	{
		if (!m_pMainController.tutorialPopFadeOut)
			return;
		if ((_listForceEnemy.Count == 0 && 
			 (_pEnemyQueue.Count == 0 || m_pMainController.CurrentMonsterCount() >= GetEnemyLimit(m_pRoundInfo))))
		{
			m_pMainController.tutorialPopFadeOut = false;
			if (onEnemyPopEnd != null)
				onEnemyPopEnd();
		}
	}

	/// <summary>
	/// For each touch that began this frame, tests every treasure's screen position against a pixel
	/// radius of pick range times 40; with a pick range of 2, touches within 80 pixels pick it.
	/// </summary>
	private void PickTreasures()
	{
		if (!TELRIRELMainController.Instance.MainPC.CanInterAct)
			return;
		if (TELRIRELMainController.Instance.IsTutorial)
		{
			if (TELRIRELMainController.Instance.TutorialState.IsMovieScreen || !TELRIRELMainController.Instance.GameUI.buttonManager.IsEnableAllButton)
				return;
		}
		// A zero timeScale means the game is paused, so no picking happens.
		if (Time.timeScale == 0f || !TELRIRELMainController.Instance.GameUI.CanCountWorld2ScreenLocal)
			return;
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				Vector2 touchPos = touch.position;
				List<IController> treasureObjs = TELRIRELMainController.Instance.iCtrlManager.Treasure;
				int treasureCount = treasureObjs.Count;
				PCController pcController = TELRIRELMainController.Instance.MainPC as PCController;
				for (int index = 0; index < treasureCount; index++)
				{
					TreasureObject treasure = treasureObjs[index] as TreasureObject;
					Vector2 t2SPos = Camera.main.WorldToScreenPoint(treasure.Position);
					if (Vector2.Distance(touchPos, t2SPos) < (pcController.GetTreasurePickRange * 40f))
					{
						if (pcController.PickOneTreasure(treasure))
						{
							// Stepping back re-reads the same index with a smaller count, which
							// keeps the loop aligned when a successful pick removes that entry
							// from the Treasure list.
							index--; // decrease index
							treasureCount--;
						}
					}
				}
			}
		}
	}

	private bool _chestDropFinished = false;

	// 不要在这里为某一类东东做判断，最好的方法就是让具体的类自己去做处理

	void Update()
	{
		// From flow 2 onward, _ShowNonMissionMsg is scheduled 5 seconds ahead whenever no call is
		// pending, so it repeats about every 5 seconds.
		if(_iFightingFlow > 1 && !IsInvoking("_ShowNonMissionMsg") )
			Invoke("_ShowNonMissionMsg", 5f);

		// A tutorial can hold back all spawning and round processing by disabling EnablePopEnemy.
		if (m_pMainController.IsTutorial && !m_pMainController.TutorialState.EnablePopEnemy)
			return;

		if (_iFightingFlow == 1)
		{
			if(m_pMainController.IsARAMmode)
			{
				_PopRoundEnemyARAM();
			}
			else
			{
				_PopRoundEnemy();
			}
			PrePop();
			TutorialHandle();
			_PopIntoGoblin();

			// Progress is refreshed every frame when the round has a time limit, so the countdown
			// stays current; otherwise at most once per 5 seconds and not in flow 4.
			if((_fDisplayMissionTime + 5f) < Time.time && _iFightingFlow != 4 ||
			   (m_pRoundInfo.m_LimitedTime > 0) )
			{
				_fDisplayMissionTime = Time.time;
				_DisplayMissionProgress();
			}
			// When a timed round runs out, mission type 2 counts as survived and completes; any
			// other type kills the player through OnKillOneself, which no receiver is required to
			// handle.
			if( m_pRoundInfo.m_LimitedTime != 0 && m_pHUDLevelInfo.GetCurrentTime() <= 0){
				if( m_pRoundInfo.m_MissionParams[0] == 2 ){
					_MissionCompleted();
				}
				else{
					m_pMainController.MainPC.SendMessage("OnKillOneself", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		else if(_iFightingFlow == 3)
		{
			_PopIntoGoblin();
		}
	}

	/// <summary>
	/// Expands each EnemyInfo into m_Num entries with the current Force; for example m_Num 3,
	/// m_ForceAppearing 0 and the enemy camp add three entries to _pEnemyQueue. Other
	/// m_ForceAppearing values add nothing.
	/// </summary>
	void StartAddMissionEnemyQueue()
	{
		int iTargetMonsterID = m_pRoundInfo.m_MissionParams[1];
		List<EnemyInfo> infos = m_pRoundInfo.enemyInfos;
		if (infos.Count == 0) return;
		float force = m_pMainController.Force;
		foreach (EnemyInfo info in infos)
		{
			if (info.m_ForceAppearing == 0)
			{
				for (int count = 0; count < info.m_Num; count++)
				{
					CreateEnemyInfo newInfo = new CreateEnemyInfo(info, force);
					if (info.m_Camp == CampType.PcCamp)
						_pArmyQueue.Enqueue(newInfo);
					else
						_pEnemyQueue.Enqueue(newInfo);
				}
			}
			else if (info.m_ForceAppearing == 1)
			{
				for (int count = 0; count < info.m_Num; count++)
				{
					CreateEnemyInfo newInfo = new CreateEnemyInfo(info, force);
					if (info.m_MonsterID == iTargetMonsterID) 
						_listForceEnemy.Insert(0, newInfo);
					else
						_listForceEnemy.Add(newInfo);
				}
			}
		}
		// Mission type 1 places a MissionPoint object in the scene.
		if (m_pRoundInfo.m_MissionParams[0] == 1)
		{
			GameObject item = Object.Instantiate(m_pMainController.AssetModelObj.GetAsset("MissionPoint")) as GameObject;
			item.name = "MissionPoint";
		}
	}

	/// <summary>
	/// Spawns the head of the forced list and removes it only after CreateEnemy succeeds, so a
	/// failed spawn is retried on the next tick.
	/// </summary>
	void CreateForceEnemy()
	{
		CreateEnemyInfo info = _listForceEnemy[0];
		int iTargetMonsterID = m_pRoundInfo.m_MissionParams[1];
		if (info._pEnemyInfo != null)
		{
			bool is_main_target = (info._pEnemyInfo.m_MonsterID == iTargetMonsterID);
			// With target -1, every entry whose m_SceneObjType is 0 is treated as a main target.
			if (iTargetMonsterID == -1 && info._pEnemyInfo.m_SceneObjType == 0)
				is_main_target = true;
			CharController ctrl = m_pMainController.CreateEnemy(info._pEnemyInfo, is_main_target, info._fAttrRate);
			if (ctrl == null) 
				return;
			_listForceEnemy.RemoveAt(0);
		}
	}

	#region Create Enemy Method
	/// <summary>
	/// Queue has no push-front, so this builds a new queue with obj first followed by the old
	/// contents; callers must assign the result back to their field.
	/// </summary>
	Queue<CreateEnemyInfo> EnQueueAtBegin(Queue<CreateEnemyInfo> myqueue, CreateEnemyInfo obj)
	{
		Queue<CreateEnemyInfo> newqueue = new Queue<CreateEnemyInfo>();
		newqueue.Enqueue(obj);
		foreach (CreateEnemyInfo newobj in myqueue)
		{
			newqueue.Enqueue(newobj);
		}
		return newqueue;
	}
	#endregion
	#region 敵人數量上限

	/// <summary>
	/// Limit cache keyed by round ID, so the table lookups run once per round.
	/// </summary>
	int cachedLimit;
	long lastRoundID;
	/// <summary>
	/// In ARAM mode returns edMaxEnemyLimit as is. Otherwise takes the smallest positive value
	/// among edMaxEnemyLimit, the level's MaxEnemy and the round's m_MaxEnemy, and mirrors it into
	/// edEnemyLimit; for example 20, 12 and 0 give 12.
	/// </summary>
	public int GetEnemyLimit(RoundInfo roundInfo)
	{
		if (m_pMainController.IsARAMmode)
		{
			return m_pMainController.edMaxEnemyLimit;
		}
		long roundID = roundInfo.m_ID;
		if (roundID == lastRoundID) return cachedLimit;
		cachedLimit = m_pMainController.edMaxEnemyLimit;

		/*
		 * Levels_tbl.MaxEnemy
		 * 關卡內最大敵人數量, 0表示無限制, 負數表示視為0
		 */
		int maxEnemyInLevel = CommonData.Instance.mLevelTable.GetValue<int>(roundInfo.LevelID, "MaxEnemy", 0);
		if (maxEnemyInLevel > 0 && maxEnemyInLevel < cachedLimit) cachedLimit = maxEnemyInLevel;
		if (roundInfo.m_MaxEnemy > 0 && roundInfo.m_MaxEnemy < cachedLimit) cachedLimit = roundInfo.m_MaxEnemy;

		m_pMainController.edEnemyLimit = cachedLimit;
		lastRoundID = roundID;
		return cachedLimit;
	}

	#endregion

	/// <summary>
	/// Set on mission completion and cleared in _ExplainMission; _ShowNonMissionMsg shows the idle
	/// hint only while it is set.
	/// </summary>
	bool isNeedShowNonMissionMsg;
	bool intoGoblin;
	int _iMissionEnemyCreateCount = 0;

	/// <summary>
	/// Each frame waits for the FIGHTING state and a player grid, then spawns the goblin near the
	/// player, closes the room door, marks it as a mission enemy with a visible HP bar and plays a
	/// random pop animation. It cancels if the room changes or, in a room with rounds, the round
	/// ends.
	/// </summary>
	IEnumerator SPopIntoGoblin()
	{
		string currentRoomID = m_pMainController.Dungeon.CurrentRoom.RoomID;
		isPopingIntoGoblin = true;
		IntoGoblinCanceled = false;
		NPCController enemy_control = null;
		// Rooms without rounds never report a round end, so only a room change cancels there.
		bool noRound = m_pMainController.Dungeon.GetRoundsCount(m_pMainController.Dungeon.CurrentRoom.RoomID) == 0;
		while (!intoGoblinPoped)
		{
			yield return null;
			// 检查到没有机会踹进洞了，退出
			if(currentRoomID != m_pMainController.Dungeon.CurrentRoom.RoomID || (!noRound && m_pMainController.IsRoundEnd()))
			{
				IntoGoblinCanceled = true;
				break;
			}
			// 检查到popEnemy条件都满足了
			if (m_pMainController.State == TELRIRELMainController.GameState.FIGHTING 
			     && m_pMainController.MainPC.grid != null)
			{
				EnemyInfo enemyInfo = new EnemyInfo(0, 0);
				enemyInfo.m_MonsterID = m_pMainController.IntoGoblinID;
				enemyInfo.m_AI = m_pMainController.IntoGoblinAI;
				enemyInfo.m_Boss = 4;
				enemyInfo.m_Camp = CampType.EnemyCamp;
				MonsterInfo monsterInfo = CommonData.Instance.GetMonsterInfo(enemyInfo.m_MonsterID, enemyInfo.m_SkillGroup);
				enemyInfo.m_MonsterInfo = monsterInfo;
				float attr_rate = m_pMainController.Force;
				bool is_main_target = false;
				enemy_control = m_pMainController.CreateEnemy(enemyInfo, is_main_target, attr_rate) as NPCController;
				if (enemy_control == null)
				{
					IntoGoblinCanceled = true;
					break;
				}
				enemy_control.SetPosition(enemy_control.movable.ComputeHeight(m_pMainController.CountMonsterPostion(7, 5, m_pMainController.MainPC)));
				enemy_control.UpdateGrid();
				m_pMainController.Dungeon.CurrentRoom.CloseDoor();
				enemy_control.HUDObject.HUDHPBarPosControl.SetToBecomeMissionEnemy(true);
				enemy_control.HUDObject.HUDHPBarPosControl.ShowBar(true, true);
				intoGoblinPoped = true;
				TELRIRELMainController.Instance.Dungeon.IntoGoblineAlreadyShows = true;
				enemy_control.CharAnimation.PlayMonsterPoP(enemy_control.CharAnimation.GetRandomPop());
				m_pHUDMession.SetGoblinMission(true);
			}
		}
		isPopingIntoGoblin = false;
		// On cancel, every goblin flag and the dungeon's chance are reset, so this room gets no
		// further goblin attempt; intoGoblinPoped is reset only here.
		if (IntoGoblinCanceled)
		{
			intoGoblin = false;
			m_pMainController.Dungeon.intoGoblinChance = false;
			intoGoblinPoped = false;
			isPopingIntoGoblin = false;
			TELRIRELMainController.Instance.Dungeon.IntoGoblineAlreadyShows = false;
		}
		// Uses Unity's object-to-bool check, so a destroyed controller counts as absent.
		if (enemy_control && TELRIRELMainController.Instance.IsTutorial)
		{
			TELRIRELMainController.Instance.TriggerTutorials(FTutorialTable.ETiming.GoblinIn, null, ()=>{});
		}
	}

	public void GoblinPopOut()
	{
		m_pHUDMession.SetGoblinMission(false);
	}

	/// <summary>
	/// Goblin timing state: the timer holds the arming time, and -1 means not armed.
	/// </summary>
	float IntoGoblinDelayTime = 3f;
	float IntoGoblinDelayTimer = -1f;
	public bool IntoGoblinCanceled = false;
	bool intoGoblinPoped;
	public bool isPopingIntoGoblin;
	
	/// <summary>
	/// When the dungeon grants a goblin chance, arms a random delay once; after it elapses the
	/// spawn coroutine starts and the timer returns to -1 so it starts only once. A cancel from the
	/// coroutine is consumed here on the next call.
	/// </summary>
	void _PopIntoGoblin()
	{
		if (IntoGoblinCanceled)
		{
			IntoGoblinDelayTimer = -1f;
			intoGoblin = false;
			m_pMainController.Dungeon.intoGoblinChance = false;
			IntoGoblinCanceled = false;
		}
		if (m_pMainController.Dungeon.intoGoblinChance && !intoGoblin)
		{
			intoGoblin = true;
			IntoGoblinDelayTimer = Time.time;
			CJsonValue jsonValue = new CJsonValue(CommonData.Instance.GetSetting("IntoGoblinTime"));
			List<object> timeList = jsonValue.GetList();
			int start = System.Convert.ToInt32(timeList[0]), end = System.Convert.ToInt32(timeList[1]);
			// The int overload of Random.Range excludes the end, so a setting of [10,20] gives a
			// delay of 10 to 19 seconds.
			IntoGoblinDelayTime = Random.Range(start, end);
		}
		if (IntoGoblinDelayTimer > 0 && IntoGoblinDelayTimer + IntoGoblinDelayTime < Time.time)
		{
			IntoGoblinDelayTimer = -1;
			StartCoroutine(SPopIntoGoblin());
		}
	}

	float _lastPopEnemyTime;
	float _popEnemyPeriodSecond = 0.5f;

	/// <summary>
	/// Throttled to one tick per 0.5 seconds divided by TimeFlowSpeed, so a speed of 2 gives 0.25
	/// seconds; the first pop is not throttled because _lastPopEnemyTime starts at 0.
	/// </summary>
	void _PopRoundEnemyARAM()
	{
		if(_lastPopEnemyTime > 0 
		   && _lastPopEnemyTime + (_popEnemyPeriodSecond / PauseController.Instance.TimeFlowSpeed) > Time.time)
			return;

		// Counts the children under NPCCollecter and allows up to twice the enemy limit.
		int currentMonsterCount = m_pMainController.NPCCollecter.transform.childCount;
		int limit = GetEnemyLimit(m_pRoundInfo);
		if (currentMonsterCount < limit * 2)
		{
			if( _pEnemyQueue.Count > 0 ){
				// Each tick may pop one enemy and one army entry; every spawn here is flagged as a
				// main target.
				if( PopEnemyQueueCheck(_pEnemyQueue) == false)
					return;
				CreateEnemyInfo info = _pEnemyQueue.Dequeue();
				NPCController ctrl = m_pMainController.CreateEnemy(info._pEnemyInfo, true, info._fAttrRate);
				if (ctrl == null)
				{
					// A failed spawn goes back to the head of the queue and the tick ends, to be
					// retried later.
					_pEnemyQueue = EnQueueAtBegin(_pEnemyQueue, info);
					return;
				}
				_lastPopEnemyTime = Time.time;
			}
			if( _pArmyQueue.Count > 0 ){
				if( PopEnemyQueueCheck(_pArmyQueue) == false)
					return;
				CreateEnemyInfo info = _pArmyQueue.Dequeue();
				NPCController ctrl = m_pMainController.CreateEnemy(info._pEnemyInfo, true, info._fAttrRate);
				if (ctrl == null)
				{
					_pArmyQueue = EnQueueAtBegin(_pArmyQueue, info);
					return;
				}
				_lastPopEnemyTime = Time.time;
			}
		}
	}
	/// <summary>
	/// Callers check Count first because Peek throws on an empty queue; an incomplete entry is left
	/// at the head and stops popping from that queue.
	/// </summary>
	bool PopEnemyQueueCheck(Queue<CreateEnemyInfo> queue)
	{
		CreateEnemyInfo createEnemyInfo = queue.Peek();
		if (createEnemyInfo == null) return false;
		if (createEnemyInfo._pEnemyInfo == null) return false;
		if (createEnemyInfo._pEnemyInfo.m_MonsterInfo == null) return false;
		return true;
	}
	/// <summary>
	/// At most one spawn per frame: forced entries take priority and ignore the limit, then one
	/// queued enemy is spawned if the count is below the limit.
	/// </summary>
	void _PopRoundEnemy()
	{
		int currentMonsterCount = m_pMainController.CurrentMonsterCount();
		int limit = GetEnemyLimit(m_pRoundInfo);
		int targetMonsterID = m_pRoundInfo.m_MissionParams[1];

		if (_listForceEnemy.Count > 0)
		{
			CreateForceEnemy();
		}
		else if (currentMonsterCount < limit && _pEnemyQueue.Count > 0)
		{
			if( PopEnemyQueueCheck(_pEnemyQueue) == false)
				return;
			CreateEnemyInfo info = _pEnemyQueue.Dequeue();
			bool is_main_target = (info._pEnemyInfo.m_MonsterID == targetMonsterID);
			if (targetMonsterID == -1 && info._pEnemyInfo.m_SceneObjType == 0) 
				is_main_target = true;
			NPCController ctrl = m_pMainController.CreateEnemy(info._pEnemyInfo, is_main_target, info._fAttrRate);
			if( ctrl == null )
			{
				_pEnemyQueue = EnQueueAtBegin(_pEnemyQueue, info);
				return;
			} 
			else
			{
				// Main targets get the mission-enemy HP bar and are counted in
				// _iMissionEnemyCreateCount.
				if (is_main_target)
				{
					if(ctrl.HUDObject != null && ctrl.HUDObject.HUDHPBarPosControl != null)
					{
						ctrl.HUDObject.HUDHPBarPosControl.SetToBecomeMissionEnemy(true);
						ctrl.HUDObject.HUDHPBarPosControl.ShowBar(true, true);
					}
					_iMissionEnemyCreateCount++;
				}
			}
		}
	}

	bool alreadyPVPFinish = false;

	bool doShow = false;
	
	void ShowPVPFinish()
	{	
		Scene3D.GoToLobbyScene(0f, false, false);
	}
	
	/// <summary>
	/// Runs at most once, makes the player invincible, stops AI and minions, starts the final
	/// camera show and returns to the lobby after 2.5 seconds.
	/// </summary>
	public void PVPFinish(Vector3 inDeadPos)
	{
		if (alreadyPVPFinish) return;
		alreadyPVPFinish = true;
		m_pMainController.invincible = true;
		m_pMainController.StopAllAI();
		m_pMainController.RemoveAllMinions();
		m_pMainController.DisableAllPCArrow();
		StartCoroutine(_FinalShow(inDeadPos));
		Invoke("ShowPVPFinish", 2.5f);
	}

	void _FinalShowHandle(Vector3 inDeadPos)
	{
		// The win show plays only when the final round is reached and every monster is dead.
		if(!m_pMainController.IsFinalRound()) return;
		if(!m_pMainController.IsAllMonstersDead) return;
		m_pMainController.invincible = true;
		Manager.Instance.OnFinalShowHandle();
		StartCoroutine(_FinalShow(inDeadPos));
	}

	/// <summary>
	/// In PVP modes the match ends when either side is wiped; in other modes only a non-PC death
	/// can start the final show.
	/// </summary>
	public void FinalShowHandle(Vector3 inDeadPos, bool inIsPC)
	{
		if( Scene3D.Scene3DInstance.GameMode(BattleType.PVP, BattleType.PVP3, BattleType.PVP4) == true){
			if(m_pMainController.IsAllEnemyPlayersDead || m_pMainController.IsAllPlayersDead)
			{
				PVPFinish(inDeadPos);
			}
		}
		else if(inIsPC == false)
		{
			_FinalShowHandle(inDeadPos);
		}
	}

	public void AddKillCount()
	{
		// Both counters are clamped to 0 to 9999 for the HUD.
		_iKillCount = Mathf.Clamp(_iKillCount + 1, 0, 9999);
		_iRoundKillCount = Mathf.Clamp(_iRoundKillCount + 1, 0, 9999);
		if(m_pHUDLevelInfo)
			m_pHUDLevelInfo.Kill(_iKillCount);
	}

	/// <summary>
	/// Applies only to mission type 0. Kills of the target ID, or of any monster when the target is
	/// -1, raise _iKillTarget and drop treasure; for example with target 5 and m_MissionParams[2]
	/// of 10, the tenth kill of monster 5 completes the mission.
	/// </summary>
	public void OnEnemyDeadA(int monster_id, System.Action MakeTreasure)
	{
		int mission = m_pRoundInfo.m_MissionParams[0];
		if (mission != 0) return;
		if (m_pRoundInfo.m_MissionParams[1] == monster_id 
		    || m_pRoundInfo.m_MissionParams[1] == -1)    // m_MissionParams[1] == -1 means every monster counts
		{
			_iKillTarget++;
			MakeTreasure();
			if (_iKillTarget >= m_pRoundInfo.m_MissionParams[2])
				_MissionCompleted();
			else
				_DisplayMissionProgress();
		}
	}

	/// <summary>
	/// Counts any kill with treasure up to m_MissionParams[2], then completes once no queued or
	/// forced spawns remain and all monsters are dead.
	/// </summary>
	public void OnEnemyDeadB(int monster_id, System.Action MakeTreasure)
	{
		if (_iKillTarget < m_pRoundInfo.m_MissionParams[2])
		{
			_iKillTarget++;
			MakeTreasure();
		}
		if (_pEnemyQueue.Count == 0 && _listForceEnemy.Count == 0 && m_pMainController.IsAllMonstersDead)
		{
			_MissionCompleted();
		}
	}

	/// <summary>
	/// If the round has already ended, marks the wave done and moves to flow 3. Otherwise loads the
	/// round, initialises the elite skill managers, shows the opening text, starts the preload and
	/// resets the kill target unless a saved game is being resumed.
	/// </summary>
	void _ExplainMission()
	{
		if (m_pMainController.IsRoundEnd())
		{
			// 如果把最后一個怪打死前的瞬間剛好TimeOut，就會走到這裡，導致一輪戰鬥無法結算
			m_pMainController.Dungeon.CurrentRoom.SetWaveDone();
			ReadyQuitFighting();
			return;
		}
		isNeedShowNonMissionMsg = false;

		m_pRoundInfo = m_pMainController.Dungeon.GetRoundInfo( m_pMainController.Round );
		if(m_pRoundInfo == null) {
			DebugFight.LogError("m_pRoundInfo == null");
			return;
		}

		// Reads the round's elite arrays by manager index, so they need at least as many entries
		// as eliteSkillManagers.
		for (int i = 0; i < m_pMainController.eliteSkillManagers.Length; ++i)
		{
			string skillGroup = m_pRoundInfo.m_EliteSkillGroupIDs[i];
			m_pMainController.eliteSkillManagers[i].Init(CommonData.Instance, skillGroup, m_pRoundInfo.m_eEliteSkillTypes[i]);
		}

		// 一開始
		string missionString0 = m_pRoundInfo.m_DescriptionIDs[0].Trim();
		{
			// Texts that are empty or a single space are not shown.
			if (string.IsNullOrEmpty(missionString0) == false && missionString0 != string.Empty && missionString0 != " ")
				m_pHUDMession.ShowMission(Localization.Get(missionString0), _fMissionWait - 0.5f,0,false,false,false);
		}

		_bLoadCompleted = false;
		// Completion flags are reset before the task starts so a finished earlier load is not
		// counted.
		_liPreload.Clear();
		
		m_pMainController.AssetModelObj.InceptTask(_liPreload, _pLoadingListener);

		if (!_bLoadGame)
		{
			KillTarget = 0;
			_iMissionEnemyCreateCount = 0;
		}
		else
		{
			_bLoadGame = false;
		}

		// The opening dragon and the tutorial fade start the mission at once; otherwise it waits
		// _fMissionWait minus 1.5 seconds.
		if (m_pMainController.IsOpeningDragon)
		{
			_StartMission();
		}
		else if (m_pMainController.tutorialPopFadeOut)
		{
			_StartMission();
		}
		else
		{
			Invoke("_StartMission", _fMissionWait - 1.5f);
		}
		Manager.Instance.StartTimer();
	}

    /// <summary>
    /// Sets flow 1 first, so Update starts running even if the round table lookup fails; if the
    /// preload has not completed by now, no enemies are queued for this round.
    /// </summary>
    void _StartMission()
	{
		_iFightingFlow = 1;

		if (CommonData.Instance.mRoundTable.HasKey( m_pMainController.Round) == false)
		{
			Debug.LogError("Round Table Not Found: " + m_pMainController.Round );
			return;
		}
		if( _bLoadCompleted ) StartAddMissionEnemyQueue();

		if (m_pRoundInfo.m_LimitedTime > 0 && m_pHUDLevelInfo)
		{
			m_pHUDLevelInfo.TurnOnTimeBarTimer(true);
		}
		_fDisplayMissionTime = Time.time;

		string text2 = m_pRoundInfo.m_DescriptionIDs[1];
		// 戰鬥中
		if (string.IsNullOrEmpty(text2) == false && text2 != string.Empty && text2 != " ")
			m_pHUDMession.ShowMission( Localization.Get(text2), _fMissionWait - 0.5f,0,false,false,false);
		Manager.Instance.ShowRound();
		if (m_pMainController.IsTutorial)
		{
			m_pMainController.TutorialState.TriggerTutorials(FTutorialTable.ETiming.RoundPrepare, m_pRoundInfo.m_ID, ()=>{});
		}
	}


	/// <summary>
	/// Index 3 is the idle text. It is shown with a 9999 second duration once the mission is
	/// complete while monsters remain, and shown again with 0 duration, clearing doShow, when the
	/// field empties.
	/// </summary>
	void _ShowNonMissionMsg()
	{
		if( m_pRoundInfo == null)
			return;
		// 場上清完
		string text4 = m_pRoundInfo.m_DescriptionIDs[3].Trim();
		if(doShow && m_pMainController.Monsters.Count == 0)
		{
			m_pHUDMession.ShowMission(Localization.Get(text4), 0,0,false,true,false);
			doShow = false;
		}

		if(!isNeedShowNonMissionMsg || (m_pMainController.Monsters != null && m_pMainController.Monsters.Count == 0)) 
			return;
		if (string.IsNullOrEmpty(text4) == false && text4 != string.Empty && text4 != " " && !doShow)
		{
			doShow = true;
			m_pHUDMession.ShowMission(Localization.Get(text4), 9999f,0,false,true,false);
		}
	}
	private bool IsFinalMissionComplete;
	/// <summary>
	/// Charges the team, fires the RoundComplete tutorial, sets flow 2, shows the completion text,
	/// drops pending enemy spawns, advances the round and schedules RestartRound after
	/// _fMissionWait.
	/// </summary>
	void _MissionCompleted( )
	{
		bool meet = true;
		if (!m_pMainController.IsOpeningDragon)
		ChargingUC();
		m_pMainController.TriggerTutorials(FTutorialTable.ETiming.RoundComplete, m_pRoundInfo.m_ID, ()=>
		{});
		_iFightingFlow = 2;

		string text3 = m_pRoundInfo.m_DescriptionIDs[4].Trim();
		// 完成
		if (string.IsNullOrEmpty(text3) == false && text3 != string.Empty && text3 != " " )
		{
			text3 = Localization.Get(text3);
			m_pHUDMession.ShowMission(text3, _fMissionWait - 0.5f,0,false,false,true);
		}
		
		_pEnemyQueue.Clear();
		_listForceEnemy.Clear();

		isNeedShowNonMissionMsg = true;
		_iRoundKillCount = 0;

		m_pMainController.NextRound();
		// After the final round ARAM wraps to StartRound; other modes only set
		// IsFinalMissionComplete.
		if (m_pMainController.IsFinalRound())
		{
			if (m_pMainController.IsARAMmode)
			{
				m_pMainController.Round = m_pMainController.StartRound();
			}
			else
			{
				IsFinalMissionComplete = true;
			}
		}
		if (!TELRIRELMainController.Instance.IsUsingServer)
			m_pMainController.DropDataManager.specChestIn |= meet;

		// The chest sequence starts at most once while chestIn is false.
		if (m_pMainController.Dungeon.CurrentRoom.chestInCtrl != null && chestIn == false)
		{
			StartCoroutine(ChestIn());
		}
		// 非ARAM把怪设成已清除状态
		if (!m_pMainController.IsARAMmode)
		{
			// Outside ARAM, surviving monsters lose the mission-enemy marking.
			List<CharController> monsterList = m_pMainController.MonstersStillAlive;
			for (int i = 0; i < monsterList.Count; i++)
			{
				NPCController monster = monsterList[i] as NPCController;
				monster.HUDObject.HUDHPBarPosControl.SetToBecomeMissionEnemy(false);
			}
		}
		
		//每關的穿小鬼機會是獨立的, 每進入一個新關, 就要重新設定是否有機會穿小鬼
		intoGoblin = false;
		m_pMainController.Dungeon.intoGoblinChance = false;
		
		Invoke("RestartRound", _fMissionWait);
	}

	/// <summary>
	/// Charges every PC team member with the MissionCompleted type and refreshes its HUD.
	/// </summary>
	void ChargingUC()
	{
		for(int i=0; i<m_pMainController.iCtrlManager.PCTeam.Count; i++)
		{
			int value = 0;
			(m_pMainController.iCtrlManager.PCTeam[i] as PCController).ChargingUC(UltraComboChargingType.MissionCompleted, 0, out value);
			(m_pMainController.iCtrlManager.PCTeam[i] as PCController).UpdateCurrentHUDStatus();
		}
	}

	/// <summary>
	/// Runs once per room ID; the coroutine waits for the round to end, then charges MP and starts
	/// the charging effect.
	/// </summary>
	void RoomDone()
	{
		if (roomID == m_pMainController.Dungeon.CurrentRoom.RoomID) return;
		roomID = m_pMainController.Dungeon.CurrentRoom.RoomID;
		StartCoroutine(_RoomDone());
	}

	string roomID;
	IEnumerator _RoomDone() 
	{
		while (!m_pMainController.IsRoundEnd()) yield return null;
		ChargingMP();
		StartUCChargingEffect();
	}

	void ChargingMP()
	{
		if(m_pMainController.IsRoundEnd())
		{
			for(int i=0; i<TELRIRELMainController.Instance.iCtrlManager.PCTeam.Count; i++)
			{
				int value = 0;
				(m_pMainController.iCtrlManager.PCTeam[i] as PCController).ChargingMP(UltraComboChargingType.ClearRoomChargingMP, 0, out value);
				(m_pMainController.iCtrlManager.PCTeam[i] as PCController).UpdateCurrentHUDStatus();
			}
		}
	}

	void StartUCChargingEffect()
	{
		// Starts from index 1, so the team entry at index 0 is not given the effect.
		for(int i=1; i<TELRIRELMainController.Instance.iCtrlManager.PCTeam.Count; i++)
		{
			(m_pMainController.iCtrlManager.PCTeam[i] as PCController).StartUCChargingEffect();
		}
	}

	public void SetChestDropFinished()
	{
		_chestDropFinished = true;
	}

	public bool ChestDropFinished
	{
		get
		{
			return _chestDropFinished;
		}
	}

	/// <summary>
	/// Goblin kills only drop treasure and skip mission counting; other kills are forwarded to
	/// Manager only while the flow is 1.
	/// </summary>
	public void EnemyDead(int monster_id, int score, System.Action MakeTreasure, bool isGoblin)
	{
		if (TELRIRELMainController.Instance.IsTutorial)
		{
			TELRIRELMainController.Instance.TutorialState.TriggerTutorials(FTutorialTable.ETiming.EnemyDead, monster_id, ()=>{});
		}
		if (_pEnemyQueue.Count == 0 && _listForceEnemy.Count == 0 && m_pMainController.IsAllMonstersDead)
		{ // 遊戲中所有怪死光了
			RoomDone();
		}
		if (isGoblin)
		{
			MakeTreasure();
			return;
		}
		if (_iFightingFlow != 1)
			return;
		Manager.Instance.OnEnemyDead(monster_id, score, MakeTreasure);
	}

	/// <summary>
	/// Expedition mode always allows the chest. Otherwise every player team member needs HP percent
	/// at least the ChestInPercent setting; for example with 50, a member at 40 blocks it. A
	/// missing or unparsable setting gives false.
	/// </summary>
	private bool ChestInChance
	{
		get
		{
            if (Scene3D.Scene3DInstance.GameMode(BattleType.Expedition))
                return true;//討伐關卡開箱子機率100%
			int chestPercent = 0;
			List<string> list;
			if (CommonData.Instance.mSettingTable.m_mapData.TryGetValue("ChestInPercent", out list) && int.TryParse(list[0], out chestPercent))
			{
				for (int i = 0, j = m_pMainController.iCtrlManager.PlayerTeam.Count; i < j; ++i)
				{
					if (m_pMainController.iCtrlManager.PlayerTeam[i].CharAttr.HPPersent < chestPercent)
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				return false;
			}
		}
	}

	private bool chestIn;

	/// <summary>
	/// Runs once per chestIn cycle. If the chance fails it marks the drop finished and clears
	/// specChestIn; otherwise it waits until treasure delays end, all monsters and minions are
	/// dead, the camera is unparented, the round has ended and the camera can focus, then waits 2
	/// seconds.
	/// </summary>
	IEnumerator ChestIn()
	{
		if (chestIn) yield break;
		chestIn = true;

		//隨機取出/決定本次關卡是否有開寶箱的機會,
		if (!ChestInChance)
		{
			SetChestDropFinished();
			TELRIRELMainController.Instance.DropDataManager.specChestIn = false;
			yield break;
		}

		_chestDropFinished = false;

		// 最後全部清空的情況下會有些特殊表現要保證process先跑完
		// 現在只有換地圖這個表現會妨礙寶箱掉出來,其他的表現然妖都會更早完成
		// 關於換地圖這個流程修改完畢之前都會先暫時遵循這個作法
		while (DelayChestIn || !m_pMainController.IsAllMonstersDead || !m_pMainController.IsAllMinionsDead || m_pMainController.CameraMain.transform.parent != null 
		       || !(TELRIRELMainController.Instance.IsRoundEnd()) || !(m_pMainController.MainCameraCtrl.CanDoState(CameraState.Focusing)))
		{ yield return null; }
		yield return new WaitForSeconds(2f);
		// No chest in this room resets chestIn so a later completion can try again.
		if (m_pMainController.Dungeon.CurrentRoom.hasChestIn == false)
		{
			chestIn = false;
			yield break;
		}
		//開出寶箱
		if (m_pMainController.Dungeon.CurrentRoom.chestInCtrl != null && m_pMainController.Dungeon.CurrentRoom.chestInCtrl.ChestType == "-1")
		{
			m_pMainController.Dungeon.CurrentRoom.chestInCtrl.gameObject.SetActive(true);
			m_pMainController.Dungeon.CurrentRoom.chestInCtrl.ChestIn();
		}
	}

	/// <summary>
	/// Setting chestIn makes ChestIn exit at once and stops _MissionCompleted from starting it.
	/// </summary>
	public void ResetChestIn()
	{
		chestIn = true;
	}

	/// <summary>
	/// True while any treasure manager in the current room still holds the chest back.
	/// </summary>
	private bool DelayChestIn
	{
		get
		{
			BetterList<TreasureManager> list = TELRIRELMainController.Instance.Dungeon.CurrentRoom.treasureManagers;
			for (int i = 0; i < list.size; i++)
			{
				if (list[i] == null) continue;
				if (list[i].delayChestIn) return true;
			}
			return false;
		}
	}

	bool _isFinalShowing = false;

	/// <summary>
	/// Guarded against overlap. Plays the win BGM unless it is PVP with enemies still alive, waits
	/// for the camera to go idle, then runs the cut-in rotation, centred on the death position in
	/// PVP2 and on the origin otherwise.
	/// </summary>
	IEnumerator _FinalShow(Vector3 inDeadPos)
	{
		if (_isFinalShowing) yield break;
		_isFinalShowing = true;

		if (!TELRIRELMainController.Instance.IsPVPmode
		    || TELRIRELMainController.Instance.IsPVPmode && TELRIRELMainController.Instance.IsAllEnemyPlayersDead)
			Scene3D.Scene3DInstance.Dungeon.PlayBGM(Dungeon.BGM.Win);

		while (TELRIRELMainController.Instance.CurrentCameraMode != TELRIRELMainController.CameraMode.Idle) yield return null;
		if (Scene3D.Scene3DInstance.GameMode(BattleType.PVP2) == true)
		{
			yield return StartCoroutine(m_pMainController.RotateCutinCamera3Times(true, inDeadPos));
		}
		else
		{
			yield return StartCoroutine(m_pMainController.RotateCutinCamera3Times(true, new Vector3(0f,0f,0f)));
		}
		_isFinalShowing = false;
	}

	/// <summary>
	/// Index 2 is the progress text, with &lt;$t&gt; replaced by the kill count, so "Killed
	/// &lt;$t&gt;" with 4 kills shows "Killed 4". Timed rounds prefix the remaining seconds.
	/// </summary>
	void _DisplayMissionProgress()
	{
		string missionTime = string.Empty;
		if (m_pRoundInfo.m_LimitedTime > 0)
		{
			missionTime = UIGeneral.FormatString(800000002);
			if (m_pHUDLevelInfo)
				missionTime = string.Format(missionTime, m_pHUDLevelInfo.Second.ToString());
		}

		string text = m_pRoundInfo.m_DescriptionIDs[2].Trim();
		if (string.IsNullOrEmpty(text) == false && text != string.Empty && text != " " )
		{
			string progress = Localization.Get(text);
			progress = progress.Replace("<$t>", _iKillTarget.ToString());
			m_pHUDMession.ShowMission(missionTime + progress, 1f,2,false,true,true);
		}
		_fDisplayMissionTime = Time.time;
	}


	#region PageController Utility Method

	public bool IsCompleted
	{
		get
		{
			return _iFightingFlow == 3;
		}
	}

	public void StartTimer()
	{
		if( m_pHUDLevelInfo)
			m_pHUDLevelInfo.TurnOnTimeBarTimer(true);
	}
	#endregion
}
