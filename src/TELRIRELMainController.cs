/*
 * Runs dungeon battle setup and in-battle bookkeeping for the scene controller. The enemy
 * pre-creation path starts at PreCreateEnemy. It feeds each round through _PreCreateRoundEnemy,
 * which clones missing pool instances into PreCreateMonsterList. PrepareCameraLoadedMonsterPool
 * then warms those instances up and adds them to the pool. The staged coroutines _InitDungeon,
 * _InitDungeon2 and _InitDungeon3 each call SetBarFillAmount and yield a frame between steps;
 * MainPC and leaderArrow, which later steps and nextExitPos use, are created in _InitDungeon. Room
 * changes, Pyramid signposts, AI toggles, team focus swaps and exchange groups in exchangeMap
 * share the controller's team lists in iCtrlManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TELRIRELMainController : Scene3D
{
    /// <summary>
    /// Walks one round's entries from last to first, adding to the caller's counters and topping up
    /// the pool for each model. An m_Boss of 0 or 1 adds m_Num to totalNumber, and 1 also flags an
    /// elite. An m_Boss of 3 flags a boss, and other values add to neither. Every entry adds m_Num
    /// to GameUI.CurrentHUDNeed. The counters are accumulated, not reset, so the caller must start
    /// them at zero, as PreCreateEnemy does.
    /// </summary>
    void _PreCreateRoundEnemy(Game.RoundInfo roundInfo, ref int totalNumber, ref bool hasBoss, ref bool hasEliteEnemy)
    {
        // Caps how many instances one entry may pre-create; a limit of zero or less means no cap
        // (see the target computed below).
        int EnemyLimit = FightState.GetEnemyLimit(roundInfo);
		for (int i = roundInfo.enemyInfos.Count - 1; i >= 0; --i)
        {
            Game.EnemyInfo enemy = roundInfo.enemyInfos[i];
            if (enemy.m_MonsterInfo.m_MaxResist != 0)
            {
                GameObject HUD_ResistBreak = GameUI.HUD_ResistBreak;
                HUD_ResistBreak.SetActive(false);
            }
            if (enemy.m_Boss < 2 && enemy.m_Boss > -1)
            {
                totalNumber += enemy.m_Num;
                if (enemy.m_Boss == 1)
                {
                    hasEliteEnemy = true;
                }
            }
            else if (enemy.m_Boss == 3)
            {
                hasBoss = true;
            }
            GameUI.CurrentHUDNeed += enemy.m_Num;
            // A model's source is created and registered only once; later entries with the same
            // m_ModelName reuse it.
            if (!NewObjectPool<NPCController>.Instance.IsContainsSource(enemy.m_MonsterInfo.m_ModelName))
            {
                NPCController loadedMonster = CharMaker.PreCreateMonster(enemy.m_MonsterInfo);
                NewObjectPool<NPCController>.Instance.AddSource(enemy.m_MonsterInfo.m_ModelName, loadedMonster);
            }
            // Only the shortfall is cloned, up to m_Num capped by EnemyLimit. With m_Num 8,
            // EnemyLimit 5 and count 2, the target is 5 and 3 clones are made. With EnemyLimit 0
            // the target is 8 and 6 are made. With count 6 the capped target 5 gives max -1, so
            // nothing is cloned.
            int count = NewObjectPool<NPCController>.Instance.GetPoolCount(enemy.m_MonsterInfo.m_ModelName);
            if (count < enemy.m_Num)
            {
                int number = enemy.m_Num > EnemyLimit && EnemyLimit > 0 ? EnemyLimit : enemy.m_Num;
                for (int j = 0, max = number - count; j < max; j++)
                {
                    // A null clone is skipped, so the pool can fall short of the target. Kept
                    // clones get GetRef and _Init and wait in PreCreateMonsterList until
                    // PrepareCameraLoadedMonsterPool adds them to the pool.
                    NPCController clone = NewObjectPool<NPCController>.Instance.CloneSource(enemy.m_MonsterInfo.m_ModelName);
                    if (clone != null)
                    {
                        clone.GetRef();
                        clone._Init();
                        PreCreateMonsterList.Add(clone);
                    }
                }
            }
        }
    }
    public int IntoGoblinAI
    {
        get { return intoGoblinAI; }
    }

    /// <summary>
    /// Pre-creates enemies for every round of the given room, plus a goblin and any pending
    /// minions, then prepares the room's treasure drops. Clearing PreCreateMonsterList first makes
    /// the warm-up coroutine see only the clones made by this call.
    /// </summary>
    public void PreCreateEnemy(string inRoomID)
    {
        PreCreateMonsterList.Clear();

        int totalMonsterNumber = 0;
        bool hasBoss = false;
        bool hasEliteEnemy = false;
        bool intoGoblin = false;

        int roundsCount = Dungeon.GetRoundsCount(inRoomID); //參照關卡顯示輪次和總波次數量
        // A room's rounds form a contiguous slice of Dungeon.roundInfos; a start index of 4 with 3
        // rounds visits entries 4, 5 and 6.
        int index = Dungeon.GetRountStartIndex(inRoomID);
        for (int i = index; i < index + roundsCount; i++)
        {
            _PreCreateRoundEnemy(Dungeon.roundInfos[i], ref totalMonsterNumber, ref hasBoss, ref hasEliteEnemy);
        }
        // The goblin adds one HUD slot on top of the round totals and sets the intoGoblin flag
        // passed to drop setup.
        if (Dungeon != null && Dungeon.intoGoblinChance)
        {
            _PreCreateOneEnemy(IntoGoblinID);
            intoGoblin = true;
            ++GameUI.CurrentHUDNeed;
        }
        // The minion IDs are consumed once: clearing the list after pre-creating them keeps a
        // later call from creating them again.
        if (CharMaker.minionIDs != null)
        {
            foreach (int id in CharMaker.minionIDs)
            {
                _PreCreateOneEnemy(id);
            }
            CharMaker.minionIDs = null;
        }

        // The warm-up coroutine starts only when this call produced clones.
        if (PreCreateMonsterList.Count > 0)
            StartCoroutine(PrepareCameraLoadedMonsterPool());

        // Drop setup receives the elite, boss and goblin flags gathered from the rounds.
        // Afterwards, every child of TreasurePool is passed through CombineMeshToSkinned.
        DropDataManager.InitMonsterTreasuresForEachRoom(Dungeon, inRoomID, hasEliteEnemy, hasBoss, intoGoblin);
        for (int i = 0; i < TreasurePool.transform.childCount; i++)
        {
            CombineMesh.CombineMeshToSkinned(TreasurePool.transform.GetChild(i).gameObject);
        }
    }

	/// <summary>
	/// For each pre-created NPC, plays the first non-null animation state and moves the NPC to
	/// MainPC's position. It then points the camera at MainPC, waits one frame and adds every
	/// listed clone to the pool. The frame between placement and pooling lets the clones exist at
	/// the spot the camera targets.
	/// </summary>
	IEnumerator PrepareCameraLoadedMonsterPool()
	{
		foreach (var npcCtrl in PreCreateMonsterList)
		{
			Animation tAnimation = npcCtrl.animation;
			// This skip also bypasses the position move below, but the NPC is still added to the
			// pool after the yield.
			if (tAnimation == null)
			{
				continue;
			}
			
			// Enumerating a legacy Animation yields its AnimationStates; the break after the first
			// Play starts only one clip per NPC.
			foreach (AnimationState animationState in tAnimation)
			{
				if (animationState == null)
				{
					continue;
				}
				npcCtrl.animation.Play(animationState.name);
				break;
			}
			npcCtrl.transform.position = MainPC.transform.position;
		}
		MainCameraCtrl.ChangeTarget( MainPC.transform , SmoothFollow.CameraState.NormalTargeting);
		yield return null;
		foreach ( var npcCtrl in PreCreateMonsterList ) {
			NewObjectPool<NPCController>.Instance.Add( npcCtrl );
		}
	}

    /// <summary>
    /// Maps an auto-fight speed option to a multiplier: up to 1 gives 1, above 1 up to 2 gives 1.5,
    /// and anything higher gives 2. For example, 2.5 gives 2 and 0 gives 1. Outside PVP, PVP2 and
    /// PVP3 the raw input is also stored in VIPspeed. In those three modes VIPspeed keeps its
    /// previous value.
    /// </summary>
    public float SetAutoSpeed(float inSpeed)
    {
        if (!GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3))
        {
            VIPspeed = inSpeed;
        }

        if (inSpeed <= 1)
        {
            return 1f;
        }
        else if (inSpeed <= 2)
        {
            return 1.5f;
        }
        else if (inSpeed <= 3)
        {
            return 2f;
        }
        return 2f;
    }

    /// <summary>
    /// First setup stage. It loads the lightmap scene additively when one is named, creates combo
    /// data and the fighting manager, and prepares HUD bars and drop data. It then creates the
    /// characters for the current mode, sets up ARAM or Mine info, restores saved character state,
    /// and builds the main signpost and the hide-wall effect.
    /// </summary>
    IEnumerator _InitDungeon()
    {
        if (!string.IsNullOrEmpty(LightMapScene))
        {
            Application.LoadLevelAdditive(LightMapScene);
        }

        UltraComboData = new UltraCombo();
        UltraComboData.Init();
		
        // The manager must be created before it is read; in ARAM mode the as-cast leaves
        // ARAMInstance null if the instance is not a FightingBehavior.ARAM.
        FightingBehavior.Manager.CreateInstance(this);
		manager = FightingBehavior.Manager.Instance;
        if (IsARAMmode) {
            ARAMInstance = FightingBehavior.Manager.Instance as FightingBehavior.ARAM;
        }
        if (IsARAMmode || IsPVPmode || (GameMode(Game.BattleType.Mine)))
        {
            GameUI.PrecreateHUDBars();
        }
		SetBarFillAmount();
        yield return null;

        Dungeon.InitDropData();
		SetBarFillAmount();
        yield return null;
		
        // With a network server present, this stage waits frame by frame until
        // AllOtherMemberCreated is true, with no timeout. Offline PVP, ARAM and Mine also create
        // enemy players, and any other mode creates only MainPC.
        if (NetworkServerMain.Instance != null)
        {
            while (!NetworkServerMain.Instance.AllOtherMemberCreated())
                yield return null;
            CreateMainPC();
            CreateNetworkingOpponentTeam();
        }
        else if (IsPVPmode || IsARAMmode || GameMode(Game.BattleType.Mine))
        {
            CreateMainPC();
            EXCreateEnemyPlayers();
        }
        else
        {
            CreateMainPC();
        }
		if (IsARAMmode)
		{
			GameUI.Add_ARAMInfo(HUDLevelInfo.ARAMPrefabsName);
		}
		else if (GameMode(Game.BattleType.Mine))
		{
			GameUI.Add_ARAMInfo(HUDLevelInfo.MinePrefabsName);
		}

		// Mine uses the same kill-info setup as ARAM, and it must run after the teams above exist.
		if (IsARAMmode || GameMode(Game.BattleType.Mine))
		{
			InitARAMInfo();
		}
		if (IsPVPmode || IsARAMmode)
		    VIPautoSkill = true;

        InitHUDCharacterState();

        // In PVP3, every slot after the first (index 1 and up) is marked dead on the HUD for both
        // teams, while index 0 is left as is.
        if (GameMode(Game.BattleType.PVP3))
        {
            {
                for (int i = 1; i < iCtrlManager.PlayerTeam.Count; ++i)
                {
                    GameUI.SetDead(i, true, PCController.TeamType.Player);
                }
            }
            {
                for (int i = 1; i < iCtrlManager.EnemyTeam.Count; ++i)
                {
                    GameUI.SetDead(i, true, PCController.TeamType.Enemy);
                }
            }
            GameUI.m_ctrl.HUD_PlayerStats.InstantiateEnterDisplay(loader.GetAsset(GameUI.m_ctrl.HUD_PlayerStats.enterDisplayPath, true));
            GameUI.m_ctrl.HUD_EnemyPlayerStats.InstantiateEnterDisplay(loader.GetAsset(GameUI.m_ctrl.HUD_PlayerStats.enterDisplayPath, true));

            GameUI.m_ctrl.HUD_PlayerStats.RefreshLabelRotation();
            GameUI.m_ctrl.HUD_EnemyPlayerStats.RefreshLabelRotation();
        }
        SetBarFillAmount();
        yield return null;

		// A loaded save takes precedence and then clears the in-fight preferences. Otherwise, on
		// an expedition server with a non-empty exHeroList, each player-team member is restored by
		// its team index.
		if (SaveController.Loaded)
		{
			SaveController.RestorePCs(iCtrlManager.PCTeam);
			PlayerPrefController.ClearDataInFighting();
		}
		else if (Singleton<BattleInfo>.Instance.Server && Singleton<BattleInfo>.Instance.exHeroList.Count > 0 && BattleInfo.getLevelBattleType(LevelID) == Game.BattleType.Expedition)
		{
			for (int i = 0; i < iCtrlManager.PlayerTeam.Count; ++i)
			{
				RestorePC(iCtrlManager.PlayerTeam[i], i);
			}
		}
		SetBarFillAmount();
		yield return null;
        
        // The signpost is wired to follow MainPC and then hidden. The field leaderArrow keeps it
        // so nextExitPos can set its target and ChangePVPFocus can repoint it later.
        GameObject signpost = GameUI.CreateSignpost();
        WorldToScreenTrans worldToScreenTrans = signpost.GetComponent<WorldToScreenTrans>();
        worldToScreenTrans.translateMethod = GameUI.CountWorld2ScreenLocal;
        leaderArrow = signpost.GetComponent<LeaderArrow>();
        leaderArrow.name = "LeaderArrow";
        leaderArrow.PC = MainPC.transform;
        worldToScreenTrans.enabled = true;
        leaderArrow.enabled = true;
        signpost.SetActive(false);
		SetBarFillAmount();
        yield return null;

        CreateHideWallEffect(MainPC.gameObject, CameraMain);
		SetBarFillAmount();
        yield return null;
    }
    
    /// <summary>
    /// Second setup stage. It enters the starting room, clears the stored room and exit IDs so they
    /// are not reused, clamps every auto-speed option to MaxAutoSpeed and picks the current mode's
    /// speed. For example, a stored autoFightingSpeed of 3 with MaxAutoSpeed 2 becomes 2, and
    /// SetAutoSpeed(2) gives VIPspeedReal 1.5.
    /// </summary>
    IEnumerator _InitDungeon2()
    {
        yield return StartCoroutine(FirstGoToRoom(Singleton<BattleInfo>.Instance.roomID, Singleton<BattleInfo>.Instance.exitID));	//還需要時間看Create後建立中心點
        Singleton<BattleInfo>.Instance.roomID = string.Empty;
        Singleton<BattleInfo>.Instance.exitID = string.Empty;

        if (Singleton<Option>.Instance.autoFightingSpeed > Singleton<BattleInfo>.Instance.MaxAutoSpeed)
        {
            Singleton<Option>.Instance.autoFightingSpeed = Singleton<BattleInfo>.Instance.MaxAutoSpeed;
        }
        if (Singleton<Option>.Instance.autoAramSpeed > Singleton<BattleInfo>.Instance.MaxAutoSpeed)
        {
            Singleton<Option>.Instance.autoAramSpeed = Singleton<BattleInfo>.Instance.MaxAutoSpeed;
        }
        if (Singleton<Option>.Instance.autoAramStorySpeed > Singleton<BattleInfo>.Instance.MaxAutoSpeed)
        {
            Singleton<Option>.Instance.autoAramStorySpeed = Singleton<BattleInfo>.Instance.MaxAutoSpeed;
        }
        if (Singleton<Option>.Instance.autoRuneSpeed > Singleton<BattleInfo>.Instance.MaxAutoSpeed)
        {
            Singleton<Option>.Instance.autoRuneSpeed = Singleton<BattleInfo>.Instance.MaxAutoSpeed;
        }
        if (Singleton<Option>.Instance.autoPVP4Speed > Singleton<BattleInfo>.Instance.MaxAutoSpeed)
        {
            Singleton<Option>.Instance.autoPVP4Speed = Singleton<BattleInfo>.Instance.MaxAutoSpeed;
        }
        if (Singleton<Option>.Instance.autoWorldBossSpeed > Singleton<BattleInfo>.Instance.MaxAutoSpeed)
        {
            Singleton<Option>.Instance.autoWorldBossSpeed = Singleton<BattleInfo>.Instance.MaxAutoSpeed;
        }
        
        // The first matching mode wins, and any mode not listed falls back to autoFightingSpeed.
        // The PVP modes always pass 1, so VIPspeedReal is 1 there and VIPspeed is untouched.
        if (GameMode(Game.BattleType.PVP, Game.BattleType.PVP2, Game.BattleType.PVP3))
        {
            VIPspeedReal = SetAutoSpeed(1);
        }
        else if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAM))	
        {
            VIPspeedReal = SetAutoSpeed(Singleton<Option>.Instance.autoAramSpeed);
        }
        else if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.ARAMStory))	
        {
            VIPspeedReal = SetAutoSpeed(Singleton<Option>.Instance.autoAramStorySpeed);
        }
        else if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.Mine))
        {
            VIPspeedReal = SetAutoSpeed(Singleton<Option>.Instance.autoRuneSpeed);
        }
        else if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.PVP4))
        {
            VIPspeedReal = SetAutoSpeed(Singleton<Option>.Instance.autoPVP4Speed);
        }
        else if (Scene3D.Scene3DInstance.GameMode(Game.BattleType.WorldBoss))
        {
            VIPspeedReal = SetAutoSpeed(Singleton<Option>.Instance.autoWorldBossSpeed);
        }
        else
        {
            VIPspeedReal = SetAutoSpeed(Singleton<Option>.Instance.autoFightingSpeed);
        }

        SetBarFillAmount();
        yield return null;
    }

    /// <summary>
    /// Third setup stage. It points the camera at MainPC, narrows the far clip plane in ARAM, sets
    /// MainPC's facing and prepares loaded assets. It then initialises the gamepad, the reward
    /// board, saved treasures, the button manager and, when needed, QTE events.
    /// </summary>
    IEnumerator _InitDungeon3()
    {
        MainCameraCtrl.ChangeTarget( MainPC.transform , SmoothFollow.CameraState.NormalTargeting);
        if (IsARAMmode)
        {
            m_fOriginCameraFarClipPlane = 70f;
            ResetCamera(false);
        }

        // Subtracting forward and right gives (-1, 0, -1). Normalised, that is about (-0.707, 0,
        // -0.707), so MainPC faces halfway between world -Z and -X.
        Vector3 pcForward = -Vector3.forward - Vector3.right;
        pcForward.Normalize();
        MainPC.transform.forward = pcForward;

        LoadState.PrepareLoadedAssets();
        SetBarFillAmount();
        yield return null;

        // The gamepad's buttons act on this controller; the reward board and the dropped
        // treasures' names get ready.
        GameUI.m_GamePad._HUDControllerActor = this;
        GameUI.m_GamePad.Init();
        GameUI.m_ctrl.HUD_Rewards.Init();
        // A resumed battle's board starts from the gold and items picked up before the quit.
        int items = 0;
        // Sums the quantities of every collected item except gold and heal balls. For example,
        // gold 500, item A 2 and item B 3 give an items count of 5, while gold is passed
        // separately through moneyCount.
        foreach (KeyValuePair<string, int> item in DropDataManager.collectedItems)
        {
            if (item.Key != DropManager.GoldID && !DropDataManager.HealBallsContains(item.Key))
                items += item.Value;
        }
        GameUI.m_ctrl.HUD_Rewards.LoadCurrentCount(DropDataManager.moneyCount, items);
        GameUI.m_base.HUD_Treasure.InitTreasureInfoManager();
        // The drops that a resumed battle had left on the room's ground (its TreasureObjectData) lie there again.
        List<DungeonRoomObjectData> treasures = GetTreasureObjectInThisRoom();
        // A treasure manager is created only when the room has saved treasure data; an empty list
        // creates nothing.
        if (treasures.Count > 0)
        {
            CharMaker.InitTreasure(new GameObject("New_TreasureManager")).Init(treasures);
        }
        GameUI.ResetGamePadIcon();
        SetBarFillAmount();
        yield return null;

        GameUI.InitButtonManager(this);
        SetBarFillAmount();
        yield return null;

        if (GameUI.NeedQTEEvent)
            GameUI.InitQTEEvent();

        SetBarFillAmount();
        yield return null;
    }

    /// <summary>
    /// Adds GridSystem to the movable of each CharController in every controller list. Entries that
    /// are not CharControllers, or that have no movable, are skipped. Tutorials also register their
    /// own grid afterwards.
    /// </summary>
    public override void SetGridSystem()
    {
        for (int i = 0, imax = iCtrlManager.m_Controllers.Length; i < imax; ++i)
        {
            var controllers = iCtrlManager.m_Controllers[i];          
           // two for loop to check all child's controllers
            for (int j = 0, jmax = controllers.Count; j < jmax; ++j)
            {
                CharController ctrl = controllers[j] as CharController;
                if (ctrl != null && ctrl.movable != null)
                {
                    ctrl.movable.AddGridSystem(GridSystem);
                }
            }      
        }
        if (IsTutorial)
        {
            TutorialState.SetGridSystem();
        }
    }

    /// <summary>
    /// Builds an extra Pyramid signpost. The first sprite with the matching name is swapped to
    /// another sprite, repositioned and rescaled. The local leaderArrow hides the field of the same
    /// name, so this arrow is separate from the one nextExitPos drives.
    /// </summary>
    void CreatePyramidSignpost()
    {
        GameObject signpost = GameUI.CreateSignpost();
        WorldToScreenTrans worldToScreenTrans = signpost.GetComponent<WorldToScreenTrans>();
        worldToScreenTrans.translateMethod = GameUI.CountWorld2ScreenLocal;
        List<UISprite> uiSprites = new List<UISprite>();
        signpost.GetComponentsInChildren<UISprite>(uiSprites);
        for (int i = 0, imax = uiSprites.Count; i < imax; ++i)
        {
            UISprite sprite = uiSprites[i];
            if (sprite.spriteName == "ID_UI_p116")
            {
                sprite.spriteName = "ID_UI_p74";
                sprite.transform.localPosition = new Vector3(0.5f, -1, 0f);
                sprite.transform.localScale = Vector3.one;
                break;
            }
        }
        LeaderArrow leaderArrow = signpost.GetComponent<LeaderArrow>();
        leaderArrow.name = "LeaderArrow_PyramidForChest";
        leaderArrow.PC = MainPC.transform;
        worldToScreenTrans.enabled = true;
        leaderArrow.enabled = true;

        // Only exits with a target that are neither the next exit nor the entry exit qualify. If
        // several qualify, the last one in Exits sets the target, and if none do, no target is set
        // here.
        foreach (var exit in Dungeon.CurrentRoom.Exits)
        {
            if (!exit.hasTarget) continue;
            if (exit.ExitID == nextExitID ) continue;
            if (exit.ExitID == entryExitID ) continue;
            Transform exitTransform = exit.transform;
            leaderArrow.target = exitTransform.position;
        }
        StartCoroutine(DestroyPyramidSignpost(leaderArrow));
    }

    /// <summary>
    /// Controls the Pyramid arrow's lifetime. It is hidden at first if the room's wave is not done,
    /// then waits for the FIGHTING state. Once the round has ended, the wave is done and all
    /// monsters are dead, the arrow is shown. While fighting it keeps following the current MainPC,
    /// and it is destroyed as soon as the state leaves FIGHTING. If FIGHTING is never reached, the
    /// coroutine waits indefinitely.
    /// </summary>
    IEnumerator DestroyPyramidSignpost(LeaderArrow _leaderArrow)
    {
        if ((!Dungeon.CurrentRoom.IsWaveDone))
        {
            _leaderArrow.gameObject.SetActive(false);
        }
        while (State != GameState.FIGHTING)
        {
            yield return null;
        }
        while (!IsRoundEnd() || !Dungeon.CurrentRoom.IsWaveDone || !IsAllMonstersDead)
        {
            yield return null;
        }
        _leaderArrow.gameObject.SetActive(true);
        while (State == GameState.FIGHTING)
        {
            yield return null;
            if (_leaderArrow.PC != MainPC.UnityTransform)
            {
                _leaderArrow.PC = MainPC.UnityTransform;
            }
        }
        UnityEngine.Object.Destroy(_leaderArrow.gameObject);
    }

    /// <summary>
    /// Restores HP, MP and UC from exHeroList percentages, scaled by 0.01 and truncated to int. For
    /// example, MaxHP 2000 with Hp 45 gives SetHP(900), and MaxMP 333 with Mp 50 gives 166. Heroes
    /// missing from the list keep their values, but a PCController still refreshes its HUD.
    /// </summary>
    public void RestorePC(IController iCtrl, int index)
    {
        CharacterAttribute charAttr = iCtrl.CharAttr;
        const float r100 = 0.01f;
        if (Singleton<BattleInfo>.Instance.exHeroList.ContainsKey(charAttr.HeroID))
        {
            iCtrl.SetHP((int)(charAttr.MaxHP * Singleton<BattleInfo>.Instance.exHeroList[charAttr.HeroID].Hp * r100));
            charAttr.MP = (int)(charAttr.MaxMP * Singleton<BattleInfo>.Instance.exHeroList[charAttr.HeroID].Mp * r100);
            charAttr.UC = (int)(charAttr.MaxUC * Singleton<BattleInfo>.Instance.exHeroList[charAttr.HeroID].Uc * r100);
        }
        if (iCtrl is PCController)
        {
            (iCtrl as PCController).UpdateCurrentHUDStatus();
        }
    }

    /// <summary>
    /// Gives each member of both teams a kill-info object. It is built from the member's own team
    /// list and the opposing team's count.
    /// </summary>
    void InitARAMInfo()
    {
        List<IController> enemy_list = iCtrlManager.EnemyTeam;        
        int max = enemy_list.Count;
        var _GameUI = GameUI;
        for (int i = 0; i < max; i++)
        {
            PCController npc = enemy_list[i] as PCController;
            npc.killInfo = new PCController.ARAM_Kill_Info(enemy_list, npc, npc.Camp, _GameUI, npc.AccountName, iCtrlManager.PlayerTeam.Count);
        }

        List<IController> player_list = iCtrlManager.PlayerTeam;
        max = player_list.Count;
        for (int i = 0; i < max; i++)
        {
            PCController npc = player_list[i] as PCController;
            npc.killInfo = new PCController.ARAM_Kill_Info(player_list, npc, npc.Camp, _GameUI, npc.AccountName, iCtrlManager.EnemyTeam.Count);
        }
    }
    public Vector3 nextExitPos       //箭頭的中心點
    {
		get
		{
			return _nextExitPos;
		}
		set
		{
	        // Before _InitDungeon creates leaderArrow, setting this only stores the position; the
	        // arrow reads the target only when it exists at set time.
	        if (leaderArrow != null)
	        {
	            leaderArrow.target = value;
	        }
	        _nextExitPos = value;
		}
    }

    public Transform nextExitTransform {get;set;}
    public string nextExitID { get; set; }
    public string entryExitID { get; set; }
    
    /// <summary>
    /// Enters the first room, then saves progress outside PVP and ARAM when a SaveController
    /// exists, and creates the Pyramid signpost. Outside PVP and ARAM, every PC is then activated
    /// for one frame and deactivated again, so the team ends this stage inactive.
    /// </summary>
    IEnumerator FirstGoToRoom(string RoomID, string ExitID)
    {
        yield return StartCoroutine(Dungeon.FirstGoToRoom(RoomID, ExitID));//會用到currentRoom，要在setup後執行

        if (SaveController != null && !IsPVPmode && !IsARAMmode)
        {
            SaveController.SaveData();
        }

        CreatePyramidSecondSignpost(true);//需要知道cuurrent room是誰
        SetBarFillAmount();
		yield return null;

        List<IController> pcTeam = iCtrlManager.PCTeam;
        if (pcTeam.Count > 0)
        {
            for (int i = 0; i < pcTeam.Count; ++i)
            {
                if (!IsPVPmode && !IsARAMmode)
                {
                    pcTeam[i].gameObject.SetActive(true);
                }
            }
            SetBarFillAmount();
            yield return null;
            for (int i = 0; i < pcTeam.Count; ++i)
            {
                if (!IsPVPmode && !IsARAMmode)
                {
                    pcTeam[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Finishes a room change. Unless IsOpeningDragon, it restarts fighting, shows the HUD when
    /// MainPC is not in a cutscene and unpauses thunder. In every case it undoes the
    /// world-to-screen and changing-room flags that ChangeRoom set.
    /// </summary>
    void AfterFadeOut()
    {
        if (!IsOpeningDragon)
        {
            StartCoroutine(FightingRestart(0f));
            if (!MainPC.cutscene)
                GameUI.ToggleHUD(true, true, true);

            if ((Dungeon.CurrentRoom.thunderCtrl != null))
                Dungeon.CurrentRoom.thunderCtrl.SetPause(false);
        }
        GameUI.CanCountWorld2ScreenLocal = true;
        GameUI.IsChangeRoom(false);
    }

    /// <summary>
    /// Switches rooms. It first freezes the scene: changing-room flag, LEAVEROOM state, buff
    /// update, black overlay, chest radars and HUD off, and world-to-screen off. The room load runs
    /// only when FadeIn invokes its callback, and the remaining steps run when GoToRoom invokes its
    /// own. Those later steps fire OnChangeRoom, restart fighting early for IsOpeningDragon, build
    /// the Pyramid signpost, and then call AfterFadeOut.
    /// </summary>
    public void ChangeRoom(string RoomID, string ExitID)
    {
        GameUI.IsChangeRoom(true);
        
        ChangeState(GameState.LEAVEROOM);

        BuffItemManager.Instance.ChangeRooms();

        HUDGameUI.PushUI(GameUI.m_black);

        ToggleOffAllChestRadar();
        GameUI.ToggleHUD(false, true, true);

        GameUI.CanCountWorld2ScreenLocal = false;
        Dungeon.State = Dungeon.RoomState.ChangingRoom;
        GameUI.FadeIn(() => {
            Dungeon.GoToRoom(RoomID, ExitID, () => {
                if (OnChangeRoom != null)
                {
                    OnChangeRoom();
                }
                
                if (IsOpeningDragon)
                {
                    StartCoroutine(FightingRestart(0f));

                    GameUI.ToggleHUD(false, false, true);
                }   
                
                CreatePyramidSecondSignpost(false);//需要知道cuurrent room是誰

                // Because of short-circuiting, RoomID is parsed only in tutorials; there it must
                // be an integer string or int.Parse throws. A tutorial FadeOut task skips the fade
                // and calls AfterFadeOut directly.
                if (IsTutorial && TutorialState.Contains(FContentTable.ETask.FadeOut, int.Parse(RoomID)))
                {
                    tutorialPopFadeOut = true;
                    AfterFadeOut();
                }
                else
                {
                    GameUI.FadeOut(() => {
                        AfterFadeOut();
                    });
                }
            });            
        });
    }
    
    public void CreatePyramidSecondSignpost(bool firstRoom)
    {
        if (eBattleType == Game.BattleType.Pyramid)
        {
            if (createPyramidSecondSignpost(firstRoom))
            {
                CreatePyramidSignpost();
            }
        }
    }

    /// <summary>
    /// Returns true only when the current room has exactly two exits with a target. For a room
    /// other than the first, IsFinalRoom returns false before counting. For example, three targeted
    /// exits give false, and the first room is counted even if it is final.
    /// </summary>
    bool createPyramidSecondSignpost(bool firstRoom)
    {
		if ((!firstRoom) && IsFinalRoom)
		{
			return false;//final boss room
		}
        int exitsHasTarget = 0;
        foreach (var exit in Dungeon.CurrentRoom.Exits)
        {
            if (exit.hasTarget)
            {
                exitsHasTarget++;
            }
        }
		
        return exitsHasTarget == 2;
    }

    /// <summary>
    /// Indexes the controller lists by the enum's integer value and applies the flag to every
    /// controller in that list.
    /// </summary>
    void SetAIEnable(EICtrlType eICtrlType, bool value)
    {
        List<IController> controllers = iCtrlManager.m_Controllers[(int)eICtrlType];
        for (int i = controllers.Count - 1; i >= 0; --i)
        {
            controllers[i].SetAIEnable(value);
        }
    }

    public void EnableNonePopMonsterAI()
    {
        SetAIEnable(EICtrlType.PCMonster, true);
        SetAIEnable(EICtrlType.Monster, true);
    }
    /// <summary>
    /// Overwrites the original camera angles first captured in _Init with the camera's current
    /// ones.
    /// </summary>
    public void UpdateCameraEulerAngle()
    {
        m_fOriginCameraEular = MainCameraCtrl.transform.localEulerAngles;
    }

    /// <summary>
    /// Each mode reads its own setting. int.TryParse leaves _chance at 0 when the setting is
    /// missing or not an integer, so dodgeChance becomes 0 in that case.
    /// </summary>
    void SetDodgeChance()
    {
        int _chance;
        switch (eBattleType)
        {
            case Game.BattleType.PVP:
            case Game.BattleType.PVP2:
            case Game.BattleType.PVP3:
            case Game.BattleType.PVP4:
                int.TryParse(CommonData.Instance.GetSetting("PVPDodgeChance"), out _chance);
                break;
            case Game.BattleType.ARAMStory:
            case Game.BattleType.ARAM:
                int.TryParse(CommonData.Instance.GetSetting("ARAMDodgeChance"), out _chance);
                break;
            default:
                int.TryParse(CommonData.Instance.GetSetting("DefaultDodgeChance"), out _chance);
                break;
        }
        dodgeChance = _chance;
    }

    /// <summary>
    /// Captures the camera's current distance, height, damping, field of view, angles and far clip
    /// as the originals, and fills the two boss camera sets with fixed values.
    /// </summary>
    public void _Init()
    {
        m_fOriginCameraDistance = MainCameraCtrl.distance;
        m_fOriginCameraHeight = MainCameraCtrl.height;
        m_fOriginCameraRotationSpeed = MainCameraCtrl.rotationDampingSpeed;
        m_fOriginCameraFieldOfView = CameraMain.fieldOfView;
        m_fOriginCameraEular = MainCameraCtrl.transform.localEulerAngles;
        m_fOriginCameraFarClipPlane = CameraMain.farClipPlane;

        m_fOriginCameraDistance_boss = 10f;
        m_fOriginCameraHeight_boss = 5f;
        m_fOriginCameraRotationSpeed_boss = 3f;


        CameraDistance_boss2 = 12.84f;
        CameraHeight_boss2 = 5f;
        CameraRotationSpeed_boss2 = 3f;
        CameraFarClipPlane_boss2 = 63f;

    }

    /// <summary>
    /// Swaps PlayerTeam slot 0 with slot index, resets both TeamIndex values and mirrors both slots
    /// into PCTeam. For example, with A in slot 0 and C in slot 2, index 2 leaves C in slot 0 and A
    /// in slot 2. The arrow, camera and HUD are then retargeted, reading MainPC after the swap. It
    /// always returns true.
    /// </summary>
    public bool ChangePVPFocus(int index)
    {
        IController tmp = iCtrlManager.PlayerTeam[0];
        iCtrlManager.PlayerTeam[0] = iCtrlManager.PlayerTeam[index];
        (iCtrlManager.PlayerTeam[0] as PCController).TeamIndex = 0;
        iCtrlManager.PCTeam[0] = iCtrlManager.PlayerTeam[index];
        iCtrlManager.PlayerTeam[index] = tmp;
        (iCtrlManager.PlayerTeam[index] as PCController).TeamIndex = index;
        iCtrlManager.PCTeam[index] = iCtrlManager.PlayerTeam[index];

        leaderArrow.PC = MainPC.transform;
        MainCameraCtrl.ChangeTarget(MainPC.transform  , SmoothFollow.CameraState.NormalTargeting);
        SetWallDetection();
        GameUI.ChangePC(index);
        return true;
    }
    
    /// <summary>
    /// Only while MainPC is dead, moves the camera to the teammate at index and returns true;
    /// otherwise returns false.
    /// </summary>
    public bool ChangeARAMFocus(int index)
    {
        if (!MainPC.IsDead) return false;
        
        cameraMover.MoveTo(iCtrlManager.PlayerTeam[index].UnityTransform);

        SetWallDetection();
        return true;
    }

    /// <summary>
    /// Any team type other than Friend or Enemy gets PlayerTeam.
    /// </summary>
    public List<IController> GetMyTeam(PCController pc)
    {
        switch (pc.teamType)
        {
            case PCController.TeamType.Friend:
                return iCtrlManager.FriendTeam;
            case PCController.TeamType.Enemy:
                return iCtrlManager.EnemyTeam;
            default:
                return iCtrlManager.PlayerTeam;
        }
    }

    /// <summary>
    /// When the friend is active, has an AutoCharAI and is not Out, its choice cycles: 0 becomes 1,
    /// 1 becomes 0, 2 stays 2, and above 2 becomes 0. A value of 2 sends the friend out only when
    /// CanPlayOut is true; otherwise nothing changes. Otherwise, if CanPlayIn is true and mercenary
    /// uses remain, the friend spends a use and enters near MainPC.
    /// </summary>
    void _ChangeAIChoose(int index)
    {
        PCController pc = iCtrlManager.FriendTeam[index] as PCController;
        AutoCharAI ai = pc.AI as AutoCharAI;
        if (iCtrlManager.FriendTeam[index].UnityTransform.gameObject.activeSelf && null != ai && ai.AIChooseNow != AutoCharAI.AIChooseType.Out)
        {
            int aiChoose = (int)ai.AIChooseNow;
            if (aiChoose == 0)//short to stay
            {
                aiChoose = 1;
            }
            else if (aiChoose == 1)//stay to short
            {
                aiChoose = 0;
            }

            if (aiChoose > 2)
            {
                aiChoose = 0;
            }

            if (aiChoose < 2)
            {
                ai.ChangeAIChoose((AutoCharAI.AIChooseType)aiChoose);
            }
            else if (aiChoose == 2 && pc.CharAnimation.CanPlayOut)
            {
                ai.ChangeAIChoose((AutoCharAI.AIChooseType)aiChoose);
                pc.SetAIEnable(false);
                pc.CharAnimation.ResetToWait();
                pc.PCOut();
            }
        }
        else if (pc.CharAnimation.CanPlayIn && Singleton<BattleInfo>.Instance.MercenaryUseCount < Singleton<BattleInfo>.Instance.maxMercenaryUseCount)
        {
            Singleton<BattleInfo>.Instance.MercenaryUseCount += 1;

			((iCtrlManager.FriendTeam[index] as CharController)).SetPosition(MainPC.Position);
            iCtrlManager.FriendTeam[index].Face = MainPC.Face;
            ChangePCRandomPosition(iCtrlManager.FriendTeam[index] as CharController ,3f);
            pc.PCIn();
            if (ai != null && ai.IsLongAttacker)
            {
                ai.ChangeAIChoose(AutoCharAI.AIChooseType.Ranged);
            }
            else if (ai != null)
            {
                ai.ChangeAIChoose(AutoCharAI.AIChooseType.Closed);
            }
            pc.SetAIEnable(true);
            SetWallDetection();
            Singleton<GameSoundManager>.Instance.PlaySoundVoice("Voice_reinforcement", 0f);
        }
    }

    /// <summary>
    /// Refuses dead friends and re-entrant calls. The flag is held only while _ChangeAIChoose runs,
    /// so a nested call returns false. Other calls return true even when _ChangeAIChoose changes
    /// nothing.
    /// </summary>
    public bool ChangeFriendAI(int index)
    {
        if (iCtrlManager.FriendTeam[index].IsDead)
            return false;

        if (IsChangingFriendAI)
            return false;

        IsChangingFriendAI = true;
        _ChangeAIChoose(index);
        IsChangingFriendAI = false;
        return true;
    }
    /// <summary>
    /// When the boss's shape overlaps MainPC's, moves MainPC to the centre of the closest grid in
    /// the current zone to the boss's position, using the combined collider radii. If no grid is
    /// found, it logs an error and leaves MainPC in place.
    /// </summary>
    void ViewModeHandle()
    {
        if (Boss == null || Boss.Shape == null) return;
        if (!Boss.Shape.intersection(MainPC.Shape)) return;
        Grid grid = GridSystem._GetClosestGridInCurrentZone(Boss.Position, MainPC.ColliderRadius + Boss.ColliderRadius);
        if (grid == null)
        {
            Debug.LogError("Can't find current grid.");
            return;
        }
        Vector3 position = grid.Bound.center;
        MainPC.SetPosition(position);
    }

    /// <summary>
    /// True when either the leader in slot 0 or the PC at index is mid-change.
    /// </summary>
    public bool IsChangingPC(int index)
    {
        if ((iCtrlManager.PlayerTeam[0] as PCController).IsChangingPC)
            return true;
        if ((iCtrlManager.PlayerTeam[index] as PCController).IsChangingPC)
            return true;
        return false;
    }
    
    /// <summary>
    /// Groups PCs into exchange lists. a joins the newest group already containing it, or a new
    /// group starting with a, and b is appended without a duplicate check. For example,
    /// SetExchange(A, B) then SetExchange(B, C) yields one group [A, B, C].
    /// </summary>
    public void SetExchange(PCController a, PCController b)
    {
        List<PCController> exchangeList = null;
        for (int i = exchangeMap.Count - 1; i >= 0; --i)
        {
            if (exchangeMap[i].Contains(a))
            {
                exchangeList = exchangeMap[i];
                break;
            }
        }
        if (exchangeList == null)
        {
            exchangeList = new List<PCController>();
            exchangeMap.Add(exchangeList);
            exchangeList.Add(a);
        }
        exchangeList.Add(b);
    }
    /// <summary>
    /// Replaces only the last occurrence of a with b; a list without a is left unchanged.
    /// </summary>
    void _Exchange(BetterList<int> list, int a, int b)
    {
        for (int i = list.size - 1; i >= 0; --i)
        {
            if (list[i] == a)
            {
                list[i] = b;
                break;
            }
        }
    }
    void _Exchange(List<IController> list, PCController a, PCController b)
    {
        for (int i = list.Count - 1; i >= 0; --i)
        {
            if (list[i] == a)
            {
                list[i] = b;
                break;
            }
        }
    }

    /// <summary>
    /// Reparents the first Projector under a, including inactive ones, to b. Only if a has none
    /// does it move the first Light instead.
    /// </summary>
    public static void ChangeLightOwner(PCController a, PCController b)
    {
        Projector[] projs = a.GetComponentsInChildren<Projector>(true);
        if (projs.Length > 0)
        {
            projs[0].transform.parent = b.transform;
        }
        else
        {
            Light[] lights = a.GetComponentsInChildren<Light>(true);
            if (lights.Length > 0)
            {
                lights[0].transform.parent = b.transform;
            }
        }
    }

    /// <summary>
    /// Returns a group containing a, or null. The break ends only the inner loop, so if a is in
    /// several groups, the lowest-index one is returned.
    /// </summary>
    List<PCController> GetExchangeList(CharController a)
    {
        List<PCController> exchangeList = null;
        for (int i = exchangeMap.Count - 1; i >= 0; --i)
        {
            for (int j = exchangeMap[i].Count - 1; j >= 0; --j)
            {
                if (exchangeMap[i][j] == a)
                {
                    exchangeList = exchangeMap[i];
                    break;
                }
            }
        }
        return exchangeList;
    }
    /// <summary>
    /// With no exchange group, only a's Influence is reset; otherwise every member of its group, a
    /// included, is reset.
    /// </summary>
    public void ResetInfluence(CharController a)
    {
        List<PCController> exchangeList = GetExchangeList(a);
        if (exchangeList == null)
        {
            a.Influence.Reset();
        }
        else
        {
            for (int i = exchangeList.Count - 1; i >= 0; --i)
            {
                exchangeList[i].Influence.Reset();
            }
        }
    }
}
