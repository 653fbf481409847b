/*
 * Runs the two-camp arena mode, in which every hero, tower or core death passes through
 * _OnICtrlDead. That handler records kills, deaths and damage per controller, adds score-table
 * points to the opposing camp, counts fallen towers and opens the next tier of buildings. A fight
 * ends when a camp's core object dies, when the countdown set up by _ShowUI runs out (TimeOut
 * compares points, then damage), or by Surrender. Each ending sets eResult once, stops game logic
 * and runs NexusCameraDisplay, which moves the camera to the losing core and then starts IEWin or
 * IELose. BindMethods hooks these methods into the base Manager's delegates, and UpdateDialogData
 * and SetDataToServer read the same scores and records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;


namespace FightingBehavior
{
    public class ARAM : Manager
    {
        /// <summary>
        /// Points earned by the enemy camp, held in a one-slot array; index 0 is the only slot read
        /// or written.
        /// </summary>
        public AntiCheat_IntArray enemyScore = new AntiCheat_IntArray(new int[1] { 0 });
        /// <summary>
        /// Points earned by the player camp, with the same one-slot layout as enemyScore.
        /// </summary>
        public AntiCheat_IntArray pcScore = new AntiCheat_IntArray(new int[1] { 0 });

        /// <summary>
        /// Added to tower counts and to nexusesID to form enemy-side tutorial trigger IDs, keeping
        /// them apart from player-side ones: the enemy core's trigger is 104, and an enemy tower's
        /// is 100 plus the count.
        /// </summary>
        const int enemyIDOffset = 100;
        /// <summary>
        /// Tutorial trigger ID used when the player's core falls; the enemy core uses this plus
        /// enemyIDOffset.
        /// </summary>
        const int nexusesID = 4;

        /// <summary>
        /// Number of player-camp towers destroyed so far. ChangeBuildingCanInterAct raises it on
        /// every tower death, whether or not that tower's tier is cleared.
        /// </summary>
        int pcTowerIndex;
        /// <summary>
        /// Number of enemy-camp towers destroyed so far, counted the same way as pcTowerIndex.
        /// </summary>
        int enemyTowerIndex;

        /// <summary>
        /// Score rules loaded in Init; TryGetScore treats a null list as giving no points.
        /// </summary>
        List<ArenaScoreTable> ArenaScoreTables;

        /// <summary>
        /// Scoreboard set through SetDialogData; while it is null, UpdateDialogData does nothing.
        /// </summary>
        HUDARAMDialog _dialog = null;

        /// <summary>
        /// Kill, death and damage records per controller, created on first use by GetRecordData;
        /// CalculateSameScoreResult reads Keys[i] and Values[i] as the same entry.
        /// </summary>
        MExtensions.MDictionary<IController, ARAMRecordData> map = new MExtensions.MDictionary<IController, ARAMRecordData>();
        /// <summary>
        /// Returns the controller's record, adding an empty one the first time it is asked for, so
        /// callers get an object to update even for controllers that never scored.
        /// </summary>
        ARAMRecordData GetRecordData(IController acter)
        {
            ARAMRecordData result;
            if (!map.TryGetValue(acter, out result))
            {
                result = new ARAMRecordData();
                map.Add(acter, ref result);
            }
            return result;
        }

        /// <summary>
        /// Defeat ending, started from NexusCameraDisplay's camera callback with the player's core.
        /// </summary>
        System.Collections.IEnumerator IELose(DObjectController dCtrl)
        {
            if (PauseController.Instance.UIPause)
            {
                PauseController.Instance.UIPause = false;
                PauseController.Instance.ResetTimeScale();
            }
            // Waits frame by frame until the core's explosion finishes before the defeat panel
            // appears.
            while (dCtrl.IsExploding)
                yield return null;

            var pLose = main.GameUI.pLose;
            pLose.SetActive(true);

            Singleton<GameSoundManager>.Instance.PlaySoundSystemVoice("ARAM_Defeat");

            // In a tutorial, waits 4 seconds and triggers the tutorial step with ID nexusesID (4),
            // leaving for the lobby only from its completion callback; otherwise the lobby load
            // gets the same 4f value.
            if (mainCtrl != null && mainCtrl.IsTutorial)
            {
                yield return new WaitForSeconds(4f);
                mainCtrl.TutorialState.TriggerTutorials(FTutorialTable.ETiming.ARAM,
                                                        nexusesID,
                                                        () => { Scene3D.GoToLobbyScene(); });
            }
            else
            {
                Scene3D.GoToLobbyScene(4f);
            }
            yield break;
        }

        /// <summary>
        /// Tie-breaker for equal points: sums Damage by the camp of each record's owner, ignoring
        /// other camps. The player also wins a damage tie, so 800 against 800 gives Win and 799
        /// against 800 gives Lose.
        /// </summary>
        EResult CalculateSameScoreResult()
        {
            int pcDamage = 0;
            int enemyDamage = 0;
            for (int i = 0; i < map.Count; i++)
            {
                switch (map.Keys[i].Camp)
                {
                    case CampType.PcCamp:
                        pcDamage += map.Values[i].Damage;
                        break;
                    case CampType.EnemyCamp:
                        enemyDamage += map.Values[i].Damage;
                        break;
                }
            }
            DebugFight.Log("pcDamage: " + pcDamage);
            DebugFight.Log("enemyDamage: " + enemyDamage);
            return (pcDamage >= enemyDamage) ? EResult.Win : EResult.Lose;
        }
        /// <summary>
        /// The higher score wins: 12 against 9 gives Win, 9 against 12 gives Lose, and 10 against
        /// 10 falls through to the damage comparison.
        /// </summary>
        EResult CalculateResult()
        {
            DebugFight.Log("leftScore" + enemyScore);
            DebugFight.Log("rightScore" + pcScore);
            if (pcScore[0] > enemyScore[0])
            {
                return EResult.Win;
            }
            else if (pcScore[0] < enemyScore[0])
            {
                return EResult.Lose;
            }
            else
            {
                return CalculateSameScoreResult();
            }
        }

        /// <summary>
        /// Countdown callback from _ShowUI. It is ignored when a core death or Surrender has
        /// already set eResult, so the first ending keeps its result.
        /// </summary>
        void TimeOut()
        {
            if (eResult != EResult.Undefine)
                return;

            // The HUD is hidden first, so the timer and controls disappear during the 2-second
            // wait before the explosion.
            main.GameUI.ToggleHUD(false, true);

            if (PauseController.Instance.UIPause)
            {
                PauseController.Instance.UIPause = false;
                PauseController.Instance.ResetTimeScale();
            }
            // Tags the ending as decided by score; core deaths and Surrender use Destroy instead.
            Singleton<BattleInfo>.Instance.aramresult = UIARAMResult.Result.Score;

            // The result is fixed now, but the losing core explodes 2 seconds later through
            // Invoke, which finds the method by its name string; renaming ExplodeNexusByResult
            // breaks this call without a compile error.
            eResult = CalculateResult();
            mainCtrl.StopSomeGameLogic();
            Invoke("ExplodeNexusByResult", 2f);
        }

        /// <summary>
        /// The player surrenders (the pause's recheck): the fight ends as lost, the player's core
        /// falls as at a time-out's loss. A result already set stays.
        /// </summary>
        public void Surrender()
        {
            if (eResult != EResult.Undefine)
                return;

            // Unlike TimeOut, the core explodes at once instead of after 2 seconds, and the ending
            // is tagged as a destruction.
            Singleton<BattleInfo>.Instance.aramresult = UIARAMResult.Result.Destroy;
            eResult = EResult.Lose;
            mainCtrl.StopSomeGameLogic();
            ExplodeNexusByResult();
        }

        /// <summary>
        /// Counterpart of IELose for the victory panel and voice; its tutorial step uses ID 104
        /// (nexusesID + enemyIDOffset).
        /// </summary>
        System.Collections.IEnumerator IEWin(DObjectController dCtrl)
        {
            if (PauseController.Instance.UIPause)
            {
                PauseController.Instance.UIPause = false;
                PauseController.Instance.ResetTimeScale();
            }

            while(dCtrl.IsExploding)
                yield return null;

            var pVictory = main.GameUI.pVictory;
            pVictory.SetActive(true);

            Singleton<GameSoundManager>.Instance.PlaySoundSystemVoice("ARAM_Victory");

            if (mainCtrl != null && mainCtrl.IsTutorial)
            {
                yield return new WaitForSeconds(4f);
                mainCtrl.TutorialState.TriggerTutorials(FTutorialTable.ETiming.ARAM,
                                                        nexusesID + enemyIDOffset,
                                                        () => { Scene3D.GoToLobbyScene(); });
            }
            else
            {
                Scene3D.GoToLobbyScene(4f);
            }
            yield break;
        }

        /// <summary>
        /// Asks the dead controller for the points its killer earns; if there are none, nothing
        /// changes and the dialog is not refreshed. A player-camp death scores for the enemy
        /// (right-hand HUD figure), and an enemy-camp death scores for the player (left-hand).
        /// Deaths in other camps add no points but still show the popup and refresh the dialog.
        /// </summary>
        void CalculateScore(IController acter, IController beActer)
        {
            int score;
            if (!beActer.TryGetScore(this, acter, out score))
                return;

            switch (beActer.Camp)
            {
                case CampType.PcCamp:
                    enemyScore[0] += score;
                    main.GameUI.ARAM_SetScoreRight(enemyScore[0]);
                    break;
                case CampType.EnemyCamp:
                    pcScore[0] += score;
                    main.GameUI.ARAM_SetScoreLeft(pcScore[0]);
                    break;
            }

            // The floating score popup appears only when the killer is the main PC.
            if (main.IsMainPC(acter.gameObject))
                main.GameUI.AddScore(score, acter.transform);

            UpdateDialogData();
        }

        /// <summary>
        /// Example: two same-camp towers share index 1. When the first dies this returns false
        /// because the other still matches; when the second dies it returns true, so the next tier
        /// opens.
        /// </summary>
        bool CanAddTowerIndex(TrapController beActer)
        {
            var index = beActer.canBeAttackIndex;

            // 看 team 裡的 index 有沒有跟現在的 index 相同的，如果有不能加

            var team = main.iCtrlManager.CanBeAttackTrap;
            for (var i = 0; i < team.Count; ++i)
            {
                var ctrl = team[i];
                if (ctrl == beActer)
                    continue;
                if (ctrl.Camp != beActer.Camp)
                    continue;
                if ((ctrl as TrapController).canBeAttackIndex == index)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the tier after the destroyed one: every same-camp trap with canBeAttackIndex one
        /// higher becomes interactable and gets a tower HP bar. If no trap has that index, the
        /// destroyed tier was the last, so every same-camp object in DObjects becomes interactable
        /// instead. Example: when tier 0 falls, tier 1 opens; when tier 2 falls and there is no
        /// tier 3, the core opens.
        /// </summary>
        void _ChangeBuildingCanInterAct(TrapController beActer)
        {
            bool isTower = true;
            var index = beActer.canBeAttackIndex + 1;
            var team = main.iCtrlManager.CanBeAttackTrap;
            for (var i = 0; i < team.Count; ++i)
            {
                var ctrl = team[i];
                if (ctrl.Camp != beActer.Camp)
                    continue;
                var trap = ctrl as TrapController;
                if (trap.canBeAttackIndex == index)
                {
                    trap.CanInterAct = true;
                    trap.Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type.TOWER);
                    trap.Update_ARAM_Type_MaxHp();
                    isTower = false;
                }
            }

            if (!isTower)
                return;

            var doController = main.iCtrlManager.DObjects;
            for (int i = 0; i < doController.Count; i++)
            {
                var ctrl = doController[i];
                if (ctrl.Camp != beActer.Camp)
                    continue;
                (ctrl as DObjectController).ToggleInterAct(true);
                (ctrl as DObjectController).Add_ARAM_Type_Bar(HUDHPBarSprite.ARAM_Bar_Type.DOBJECT);
                (ctrl as DObjectController).Update_ARAM_Type_MaxHp();
            }
        }
        /// <summary>
        /// Only tower deaths advance the camp's tower count and may open the next tier; the dialog
        /// is refreshed after any death.
        /// </summary>
        void ChangeBuildingCanInterAct(IController beActer)
        {
            switch (beActer.eICtrlType)
            {
                case EICtrlType.CanBeAttackTrap:
                    switch (beActer.Camp)
                    {
                        case CampType.PcCamp:
                            // The count rises before the tier check, so it counts every fallen
                            // tower rather than cleared tiers.
                            ++pcTowerIndex;
                            break;
                        case CampType.EnemyCamp:
                            ++enemyTowerIndex;
                            break;
                    }
                    
                    var trap = beActer as TrapController;
                    if (!CanAddTowerIndex(trap))
                        break;

                    _ChangeBuildingCanInterAct(trap);
                    break;
            }
            UpdateDialogData();
        }

        /// <summary>
        /// Tutorial hook that runs before the shared death handling, so the trigger ID uses the
        /// tower count from before this death: the first player tower gives 0, the first enemy
        /// tower 100 and the second enemy tower 101.
        /// </summary>
        void _OnICtrlDead(IController acter, IController beActer)
        {
            if (mainCtrl != null && mainCtrl.IsTutorial)
            {
                switch (beActer.eICtrlType)
                {
                    case EICtrlType.CanBeAttackTrap:
                        switch (beActer.Camp)
                        {
                            case CampType.PcCamp:
                                mainCtrl.TutorialState.TriggerTutorials(FTutorialTable.ETiming.ARAM,
                                                                        pcTowerIndex,
                                                                        () => { });
                                break;
                            case CampType.EnemyCamp:
                                mainCtrl.TutorialState.TriggerTutorials(FTutorialTable.ETiming.ARAM,
                                                                        enemyIDOffset + enemyTowerIndex,
                                                                        () => { });
                                break;
                        }
                        break;
                }
            }
            __OnICtrlDead(acter, beActer);
        }

        /// <summary>
        /// Picks the losing camp's core: the first enemy-camp object in DObjects on a win, or the
        /// first player-camp one on a loss. Returns null while eResult is undefined or when no such
        /// object exists.
        /// </summary>
        IController GetExplodeNexusByResult()
        {
            var doController = main.iCtrlManager.DObjects;
            for (int i = 0; i < doController.Count; i++)
            {
                var ctrl = doController[i];
                switch (eResult)
                {
                    case EResult.Win:
                        if (ctrl.Camp == CampType.EnemyCamp)
                            return ctrl;
                        break;
                    case EResult.Lose:
                        if (ctrl.Camp == CampType.PcCamp)
                            return ctrl;
                        break;
                    default:
                        break;
                }
            }
            return null;
        }
        /// <summary>
        /// Reached from TimeOut after its delay and from Surrender; when no core is found, nothing
        /// happens and no result screen starts.
        /// </summary>
        void ExplodeNexusByResult()
        {
            var nexus = GetExplodeNexusByResult() as DObjectController;

            if (nexus == null)
                return;

            nexus._Explode(InterActiveInfo.Default);
            NexusCameraDisplay(nexus);
            main.GameUI.m_ctrl.HUD_LevelInfo.CloseCountdownSFX();
        }

        /// <summary>
        /// Ending presentation shared by every way the fight ends. It hides the HUD for good, then
        /// moves the camera to a temporary point 2 units above the core. The camera's last callback
        /// starts the result coroutine, removes that point and turns screen-position updates back
        /// on. Only a win changes the music here.
        /// </summary>
        void NexusCameraDisplay(DObjectController nexus)
        {
            if (eResult == EResult.Win)
            {
                Scene3D.Scene3DInstance.Dungeon.PlayBGM(Dungeon.BGM.Win);
            }

            main.GameUI.PopBlackPage();
            main.GameUI.ToggleHUD(false, false);
            main.GameUI.NeverCanToggle();

            var grp = new GameObject("Focus");
            grp.transform.position = nexus.UnityTransform.position + Vector3.up * 2f;

            // World-to-screen updates stay off while the camera travels and are restored in the
            // completion callback.
            TELRIRELMainController.Instance.GameUI.CanCountWorld2ScreenLocal = false;
            main.MainCameraCtrl.FocusOn(grp.transform,
                () => { },
                () => { },
                () => {
                    switch (eResult)
                    {
                        case EResult.Lose:
                            StartCoroutine(IELose(nexus));
                            break;
                        case EResult.Win:
                            StartCoroutine(IEWin(nexus));
                            break;
                    }
                    Destroy(grp);
                    TELRIRELMainController.Instance.GameUI.CanCountWorld2ScreenLocal = true;
                });
            TELRIRELMainController.Instance.MainCameraCtrl.SetWaitingTerm(1f);
            TELRIRELMainController.Instance.MainCameraCtrl.SetCameraMoveSpeed(50f);
            // If the main PC's death handling switched the view to cameraMover, the main camera
            // controller is turned back on so the focus can run.
            if (!main.MainCameraCtrl.enabled)
            {
                main.cameraMover.enabled = false;
                main.MainCameraCtrl.enabled = true;
            }
        }

        /// <summary>
        /// Shared death handling in a fixed order: records, then score, then tower tiers, then the
        /// ending check. This order puts the last kill's points and counts in place before a result
        /// is set.
        /// </summary>
        void __OnICtrlDead(IController acter, IController beActer)
        {
            GetRecordData(acter).AddKill(beActer);
            GetRecordData(beActer).AddDead();
            CalculateScore(acter, beActer);

            ChangeBuildingCanInterAct(beActer);

            switch (beActer.eICtrlType)
            {
                case EICtrlType.DObjects:
                    // A core that dies after another ending has set eResult changes nothing.
                    if (eResult != EResult.Undefine)
                        break;

                    Singleton<BattleInfo>.Instance.aramresult = UIARAMResult.Result.Destroy;
                    switch (beActer.Camp)
                    {
                        case CampType.PcCamp:
                            eResult = EResult.Lose;
                            mainCtrl.StopSomeGameLogic();
                            NexusCameraDisplay(beActer as DObjectController);
                            break;
                        case CampType.EnemyCamp:
                            eResult = EResult.Win;
                            mainCtrl.StopSomeGameLogic();
                            NexusCameraDisplay(beActer as DObjectController);
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Adds dealt damage to the attacker's record; these totals decide a points tie in
        /// CalculateSameScoreResult.
        /// </summary>
        void _RecordDamage(IController acter, IController beActer, int damage)
        {
            GetRecordData(acter).AddDamage(beActer, damage);
        }

        /// <summary>
        /// Checks each entry of condition against the entry at the same index in conValue and fails
        /// on the first unmet one; IDs other than 101 pass. For 101, the opposing camp's
        /// fallen-tower count must reach the value: a player-camp controller with conValue 2 passes
        /// once 2 enemy towers are down. Controllers in other camps pass.
        /// </summary>
        bool _Condition(IController iCtrl, int[] condition, int[] conValue)
        {
            for (var index = 0; index < condition.Length; ++index)
            {
                var targetId = condition[index];
                switch (targetId)
                {
                    case 101:
                        switch (iCtrl.Camp)
                        {
                            case CampType.PcCamp:
                                if (enemyTowerIndex < conValue[index])
                                    return false;
                                break;
                            case CampType.EnemyCamp:
                                if (pcTowerIndex < conValue[index])
                                    return false;
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first entry that matches the type, the argument and the acter's eligibility,
        /// so list order decides which entry applies when several fit. score is 0 whenever false is
        /// returned.
        /// </summary>
        public bool TryGetScore(ArenaScoreTable.EType eType, int typeArg, IController acter, out int score)
        {
            score = 0;
            if (ArenaScoreTables == null)
                return false;

            for (int i = 0; i < ArenaScoreTables.Count; ++i)
            {
                var scoreTable = ArenaScoreTables[i];
                if (scoreTable.Type != eType)
                    continue;
                if (scoreTable.TypeArg != typeArg)
                    continue;
                if (!scoreTable.CanGetSorce(acter))
                    continue;

                score = scoreTable.Score;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The level ID comes from BattleInfo unless a main controller provides its own; if no
        /// score tables exist for it, the tables for a fixed fallback ID are loaded instead.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            
            int ID = Singleton<BattleInfo>.Instance.levelID;
            if (mainCtrl != null)
            {
                ID = mainCtrl.LevelID;
            }
            if (!CommonData.Instance.TryGetArenaScoreTables(ID, out ArenaScoreTables))
            {
                CommonData.Instance.TryGetArenaScoreTables(90021, out ArenaScoreTables);
            }

            // The special pause controller is added only in ARAM mode with a main controller
            // present.
            if (mainCtrl != null && mainCtrl.GameMode(Game.BattleType.ARAM))
            {
                var ctrl = gameObject.AddComponent<SpecialPauseCtrl>();
                ctrl.Init(mainCtrl);
            }
        }

        /// <summary>
        /// Resuming is allowed only while the score gap is below the ResumeScoreCondition setting:
        /// with a setting of 10, 30 to 25 allows it and 30 to 20 does not. int.Parse throws if the
        /// setting is not an integer string.
        /// </summary>
        bool _ResumeCondition()
        {
            return (Mathf.Abs(pcScore[0] - enemyScore[0]) < int.Parse(CommonData.Instance.GetSetting("ResumeScoreCondition")));
        }

        /// <summary>
        /// Acts only in ARAM mode. The quick-resume control's usability follows value; its panel
        /// follows value only when visable is false, and otherwise stays shown.
        /// </summary>
        void _ToggleHUD(bool value, bool visable)
        {
            if (mainCtrl.GameMode(Game.BattleType.ARAM))
            {
                mainCtrl.GameUI.HUDQuickResume.SetUseable(value);
                if (!visable)
                {
                    mainCtrl.GameUI.HUDQuickResume.panel.enabled = value;
                }
                else
                {
                    mainCtrl.GameUI.HUDQuickResume.panel.enabled = true;
                }
            }
        }

        /// <summary>
        /// Without a time limit no countdown is shown and TimeOut is never passed on, so only a
        /// core death or Surrender ends the fight.
        /// </summary>
        void _ShowUI()
        {
            if (!haveTiming)
                return;

            mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.haveTiming = haveTiming;
            mainCtrl.GameUI.ToggleHUDTimer(true, timeLimit, 0f, TimeOut, HUDLevelInfo.ETimeType.Countdown);
        }

        /// <summary>
        /// A fallen hero comes back at its base after a wait that grows by 5 seconds with each of its
        /// deaths (5, 10, 15 ...), as in the networked fight; its portrait counts the wait down, and
        /// the main PC's shows on the dead message while the camera roams.
        /// </summary>
        void _OnPCDeadEnd(PCController pc)
        {
            // The count is raised before the wait is computed, so the first death already counts
            // as 1.
            pc.aramDeadCount++;
            float reviveTime = 5f + (pc.aramDeadCount - 1) * 5;
            // Enemy portraits are indexed by TeamIndex, and player portraits by PCTeamIndex.
            if (pc.Camp == CampType.EnemyCamp)
                main.GameUI.m_ctrl.HUD_EnemyPlayerStats.character[pc.TeamIndex].StartDeadTimer(reviveTime);
            else
                main.GameUI.m_ctrl.HUD_PlayerStats.character[pc.PCTeamIndex].StartDeadTimer(reviveTime);
            TELRIRELMainController.ReviveAHero(pc, reviveTime);
            // For the main PC only, this shows the dead message and hands the camera to
            // cameraMover when one exists. It also pushes the black page that NexusCameraDisplay
            // pops if the fight ends.
            if (main.IsMainPC(pc.gameObject))
            {
                main.GameUI.ARAM_ShowDeadMessage(reviveTime);
                if (main.cameraMover != null)
                {
                    main.cameraMover.enabled = true;
                    main.MainCameraCtrl.enabled = false;
                }
                main.GameUI.PushBlackPage();
            }
        }

        /// <summary>
        /// Timer start, lobby transition and death handling are bound only when a main controller
        /// exists, so without one, deaths never reach scoring or tower progression.
        /// </summary>
        protected override void BindMethods()
        {
            base.BindMethods();
            ShowUI = _ShowUI;
            OnPCDeadEnd = _OnPCDeadEnd;
            if (mainCtrl != null)
            {
                StartTimer = mainCtrl.FightState.StartTimer;
                OnToLobbyScene = mainCtrl.OnToLobbyScene;
                OnICtrlDead = _OnICtrlDead;
            }
            RecordDamage = _RecordDamage;
            Condition = _Condition;
            ResumeCondition = _ResumeCondition;
            ToggleHUD = _ToggleHUD;
        }

        /// <summary>
        /// Pushes scores, tower counts, and kill and death counts for the first two controllers of
        /// each team to the dialog; a missing slot shows zeros. Reading a record creates it if it
        /// is absent.
        /// </summary>
        public void UpdateDialogData()
        {
            if (_dialog == null)
                return;

            _dialog.SetScore(pcScore[0], enemyScore[0], enemyTowerIndex, pcTowerIndex);

            ARAMRecordData team0pc0 = null;
            ARAMRecordData team0pc1 = null;
            ARAMRecordData team0enemy0 = null;
            ARAMRecordData team0enemy1 = null;

            if (main.iCtrlManager.PCTeam.Count > 0)
                team0pc0 = GetRecordData(main.iCtrlManager.PCTeam[0]);
            if (main.iCtrlManager.PCTeam.Count > 1)
                team0pc1 = GetRecordData(main.iCtrlManager.PCTeam[1]);

            if (main.iCtrlManager.EnemyTeam.Count > 0)
                team0enemy0 = GetRecordData(main.iCtrlManager.EnemyTeam[0]);
            if (main.iCtrlManager.EnemyTeam.Count > 1)
                team0enemy1 = GetRecordData(main.iCtrlManager.EnemyTeam[1]);

            int team0pc0Kill = 0;
            int team0pc0Dead = 0;
            if (team0pc0 != null)
            {
                // Each side's kills are counted with its own camp passed in, the same way
                // SetDataToServer counts them.
                team0pc0Kill = team0pc0.HeroKillCount(CampType.PcCamp);
                team0pc0Dead = team0pc0.Dead;
            }
            int team0pc1Kill = 0;
            int team0pc1Dead = 0;
            if (team0pc1 != null)
            {
                team0pc1Kill = team0pc1.HeroKillCount(CampType.PcCamp);
                team0pc1Dead = team0pc1.Dead;
            }
            int team0enemy0Kill = 0;
            int team0enemy0Dead = 0;
            if (team0enemy0 != null)
            {
                team0enemy0Kill = team0enemy0.HeroKillCount(CampType.EnemyCamp);
                team0enemy0Dead = team0enemy0.Dead;
            }
            int team0enemy1Kill = 0;
            int team0enemy1Dead = 0;
            if (team0enemy1 != null)
            {
                team0enemy1Kill = team0enemy1.HeroKillCount(CampType.EnemyCamp);
                team0enemy1Dead = team0enemy1.Dead;
            }

            _dialog.SetKillDeadCount(team0pc0Kill, team0pc0Dead
                                    , team0pc1Kill, team0pc1Dead
                                    , team0enemy0Kill, team0enemy0Dead
                                    , team0enemy1Kill, team0enemy1Dead);
        }

        /// <summary>
        /// Stores the dialog and fills it at once, so it shows current figures before the next
        /// death refreshes it.
        /// </summary>
        public void SetDialogData(HUDARAMDialog dialog)
        {
            _dialog = dialog;

            UpdateDialogData();
        }

        /// <summary>
        /// Builds end-of-fight records in four slots: 0 and 1 for the player team, 2 and 3 for the
        /// opponent. Heroes come from BattleInfo and records from the controller manager, paired by
        /// index. A slot with no controller gets 0 kills and 0 deaths, and a slot with no hero
        /// passes null.
        /// </summary>
        public override void SetDataToServer()
        {
            Hero[] heroes = new Hero[4];
            for (int i = 0; i < Singleton<BattleInfo>.Instance.team.Count && i < 2 && i < heroes.Length; ++i)
            {
                heroes[i] = Singleton<BattleInfo>.Instance.team[i];
            }
            for (int i = 0; i < Singleton<BattleInfo>.Instance.PVPOpponentTeam.Count && i + 2 < heroes.Length; ++i)
            {
                heroes[i + 2] = Singleton<BattleInfo>.Instance.PVPOpponentTeam[i];
            }

            ARAMRecordData[] datas = new ARAMRecordData[4];
            for (int i = 0; i < main.iCtrlManager.PCTeam.Count && i < 2; ++i)
            {
                datas[i] = GetRecordData(main.iCtrlManager.PCTeam[i]);
            }
            for (int i = 0; i < main.iCtrlManager.EnemyTeam.Count && i + 2 < heroes.Length; ++i)
            {
                datas[i + 2] = GetRecordData(main.iCtrlManager.EnemyTeam[i]);
            }

            Singleton<BattleInfo>.Instance.m_playerResult = new UIARAMPlayerResult.ARAMPlayerRecord(
                new UIARAMCharScore.ARAMRecord(heroes[0],
                                               datas[0] == null ? 0 : datas[0].HeroKillCount(CampType.PcCamp),
                                               datas[0] == null ? 0 : datas[0].Dead),
                new UIARAMCharScore.ARAMRecord(heroes[1],
                                               datas[1] == null ? 0 : datas[1].HeroKillCount(CampType.PcCamp),
                                               datas[1] == null ? 0 : datas[1].Dead),
                pcScore[0]
            );

            Singleton<BattleInfo>.Instance.e_playerResult = new UIARAMPlayerResult.ARAMPlayerRecord(
                new UIARAMCharScore.ARAMRecord(heroes[2],
                                               datas[2] == null ? 0 : datas[2].HeroKillCount(CampType.EnemyCamp),
                                               datas[2] == null ? 0 : datas[2].Dead),
                new UIARAMCharScore.ARAMRecord(heroes[3],
                                               datas[3] == null ? 0 : datas[3].HeroKillCount(CampType.EnemyCamp),
                                               datas[3] == null ? 0 : datas[3].Dead),
                enemyScore[0]
            );
        }

        /// <summary>
        /// True when the camp has lost more towers than its opponent: 2 against 1 is true for the
        /// player camp, equal counts are false for both camps, and other camps get false.
        /// </summary>
        public bool TowerLose(CampType camp)
        {
            switch (camp)
            {
                case CampType.PcCamp:
                    return (pcTowerIndex > enemyTowerIndex);
                case CampType.EnemyCamp:
                    return (enemyTowerIndex > pcTowerIndex);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Finds the camp's current defence point: the first interactable tower in the trap list,
        /// otherwise the first interactable core object. pos is left unchanged when neither exists.
        /// </summary>
        public void GetDefPos(CampType camp, ref Vector3 pos)
        {
            var team = main.iCtrlManager.CanBeAttackTrap;
            for (var i = 0; i < team.Count; ++i)
            {
                var ctrl = team[i];
                if (ctrl.Camp != camp)
                    continue;
                if (ctrl.CanInterAct)
                {
                    pos = ctrl.Position;
                    return;
                }
            }

            var doController = main.iCtrlManager.DObjects;
            for (var i = 0; i < doController.Count; i++)
            {
                var ctrl = doController[i];
                if (ctrl.Camp != camp)
                    continue;
                if (ctrl.CanInterAct)
                {
                    pos = ctrl.Position;
                    return;
                }
            }
        }
    }
}
