/*
 * Runs the rune occupation battle. A single occupyValue, moved by ChangeOccupyValue within ± the
 * last threshold, is tracked by a displayed bar that drifts toward it each frame. Update turns the
 * bar into scoring: past the first threshold one side earns points each second, and at the last
 * threshold every rune changes colour and the bar resets to the middle over three seconds.
 * Thresholds and points per threshold come from two settings read in Init. The first side whose
 * shown score reaches 100 decides eResult. After that Update stops working, and EndDisplay focuses
 * the camera on a random rune and leaves for the lobby.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FightingBehavior
{
    public class Mine : Manager
    {
        const int maxScore = 100;

        /// <summary>
        /// toZeroing marks the three-second reset to neutral, and toZeroTime counts its progress.
        /// </summary>
        bool toZeroing = false;
        float toZeroTime = 0;

        /// <summary>
        /// Bar drift per second as a fraction of the full range. At 0.1, crossing the whole bar
        /// takes at least ten seconds.
        /// </summary>
        float shiftSpeed = 0.1f;
        /// <summary>
        /// Bar position from 0 (enemy end) to 1 (player end), with 0.5 as neutral.
        /// </summary>
        float displayRate = 0.5f;
        /// <summary>
        /// Thresholds from RuneOccupyValue, read as ascending, since the last one sets the bar
        /// limits. addScore holds the points per second for each threshold, by index.
        /// </summary>
        int[] onOccupyValue;
        int[] addScore;

        /// <summary>
        /// occupyValue is the real value. displayValue is the bar position mapped back onto that
        /// scale, and it is the value scoring reads.
        /// </summary>
        int occupyValue = 0;
        int displayValue = 0;
        /// <summary>
        /// Init replaces these with ± the last threshold.
        /// </summary>
        int minOccupyValue = -1000;
        int maxOccupyValue = 1000;

        /// <summary>
        /// Each side keeps a target score and a shown score that climbs toward it one point at a
        /// time. The shown score is the one that ends the match.
        /// </summary>
        int playerScore = 0;
        int enemyScore = 0;
        float currentPlayerScoreTime;
        float addPlayerScoreTime;
        int displayPlayerScore = 0;
        float currentEnemyScoreTime;
        float addEnemyScoreTime;
        int displayEnemyScore = 0;
        /// <summary>
        /// Shared one-second accumulator for whichever side is currently scoring.
        /// </summary>
        float addScoreTime;
        bool startAddEnemyScore = false;
        bool startAddPlayerScore = false;

        System.Collections.IEnumerator IEWin()
        {
            // The panel and voice follow one second after the camera reaches the rune, and the
            // lobby load is given a 4-second delay.
            yield return new WaitForSeconds(1.0f);
            var victory = main.GameUI.pVictory;
            victory.SetActive(true);
            Singleton<GameSoundManager>.Instance.PlaySoundSystemVoice("ARAM_Victory");
            Scene3D.GoToLobbyScene(4.0f, false);
        }

        System.Collections.IEnumerator IELose()
        {
            yield return new WaitForSeconds(1.0f);
            var lose = main.GameUI.pLose;
            lose.SetActive(true);
            Singleton<GameSoundManager>.Instance.PlaySoundSystemVoice("ARAM_Defeat");
            Scene3D.GoToLobbyScene(4.0f, false);
        }

        void EndDisplay()
        {
            mainCtrl.GameUI.ARAM_RedScoreAddSFXActive(false);
            mainCtrl.GameUI.ARAM_BlueScoreAddSFXActive(false);

            main.GameUI.PopBlackPage();
            main.GameUI.ToggleHUD(false, false, true);
            main.GameUI.NeverCanToggle();
            // Needs at least one mine in the list. A random one becomes the final focus.
            MineController rune = mainCtrl.iCtrlManager.Mines[UnityEngine.Random.Range(0, mainCtrl.iCtrlManager.Mines.Count)] as MineController;
            mainCtrl.MainCameraCtrl.FocusOn(rune.transform, () => { }, () => { }, () =>
            {
                // Runs from the third FocusOn callback. The rune colour and the win or lose
                // sequence follow eResult, which is set before EndDisplay is called.
                switch (eResult)
                {
                    case EResult.Lose:
                        rune.ShowRuneRed();
                        StartCoroutine(IELose());
                        break;
                    case EResult.Win:
                        rune.ShowRuneBlue();
                        StartCoroutine(IEWin());
                        break;
                }
            }, false, false, null);
            TELRIRELMainController.Instance.MainCameraCtrl.SetWaitingTerm(1.0f);
            TELRIRELMainController.Instance.MainCameraCtrl.SetCameraMoveSpeed(50.0f);
            if (!main.MainCameraCtrl.enabled)
            {
                main.cameraMover.enabled = false;
                main.MainCameraCtrl.enabled = true;
            }
        }

        void SetGapTime(int score, int displayscore, ref float time)
        {
            // The interval per shown point is 1/gap seconds, which spreads a rise over about one
            // second: a gap of 4 gives 0.25 s per point. A gap of 0 gives float infinity, which
            // only happens when there is nothing left to show.
            var gap = score - displayscore;
            time = 1.0f / gap;
        }

        void Update()
        {
            if (eResult != EResult.None) return;

            // Both checks use the shown score reaching exactly 100, which the Min caps below make
            // reachable. The enemy is checked first, so if both reach 100 in one frame the result
            // is Lose.
            if (displayEnemyScore == maxScore)
            {
                eResult = EResult.Lose;
                mainCtrl.StopSomeGameLogic();
                EndDisplay();
                return;
            }

            if (displayPlayerScore == maxScore)
            {
                eResult = EResult.Win;
                Scene3D.Scene3DInstance.Dungeon.PlayBGM(Dungeon.BGM.Win);
                mainCtrl.StopSomeGameLogic();
                EndDisplay();
                return;
            }

            if (startAddEnemyScore)
            {
                // After one second of flow-speed-scaled time, the shown score snaps to the last
                // target, the target grows by the current threshold's points, and the first new
                // point shows at once. For example, enemy 40 with 5 points gives target 45 and gap
                // 5; 41 shows immediately, then one more point every 0.2 s.
                addScoreTime += PauseController.Instance.TimeFlowSpeed * Time.deltaTime;
                if (addScoreTime > 1.0f)
                {
                    displayEnemyScore = enemyScore;
                    enemyScore = Mathf.Min(enemyScore + CalculateScore(), maxScore);
                    SetGapTime(enemyScore, displayEnemyScore, ref addEnemyScoreTime);
                    if (displayEnemyScore < enemyScore)
                    {
                        displayEnemyScore++;
                        currentEnemyScoreTime = 0;
                        mainCtrl.GameUI.ARAM_SetScoreRight(displayEnemyScore);
                    }
                    // Subtracting 1 rather than zeroing keeps the leftover time for the next
                    // second.
                    addScoreTime -= 1;
                }
            }
            else if (startAddPlayerScore)
            {
                addScoreTime += PauseController.Instance.TimeFlowSpeed * Time.deltaTime;
                if (addScoreTime > 1.0f)
                {
                    displayPlayerScore = playerScore;
                    playerScore = Mathf.Min(playerScore + CalculateScore(), maxScore);
                    SetGapTime(playerScore, displayPlayerScore, ref addPlayerScoreTime);
                    if (displayPlayerScore < playerScore)
                    {
                        displayPlayerScore++;
                        currentPlayerScoreTime = 0;
                        mainCtrl.GameUI.ARAM_SetScoreLeft(displayPlayerScore);
                    }
                    addScoreTime -= 1;
                }
            }

            // Each frame, every shown score rises by one when its interval has passed, and the
            // remainder carries over.
            if (displayEnemyScore < enemyScore)
            {
                currentEnemyScoreTime += PauseController.Instance.TimeFlowSpeed * Time.deltaTime;
                if (currentEnemyScoreTime > addEnemyScoreTime)
                {
                    displayEnemyScore++;
                    currentEnemyScoreTime -= addEnemyScoreTime;
                    mainCtrl.GameUI.ARAM_SetScoreRight(displayEnemyScore);
                }
            }

            if (displayPlayerScore < playerScore)
            {
                currentPlayerScoreTime += PauseController.Instance.TimeFlowSpeed * Time.deltaTime;
                if (currentPlayerScoreTime > addPlayerScoreTime)
                {
                    displayPlayerScore++;
                    currentPlayerScoreTime -= addPlayerScoreTime;
                    mainCtrl.GameUI.ARAM_SetScoreLeft(displayPlayerScore);
                }
            }

            // During the reset the bar blends linearly from the captured displayRate to 0.5 over
            // three seconds; at 1.5 s it sits halfway between them. The return skips bar drift and
            // threshold checks, but the scoring above keeps running on the last displayValue.
            if (toZeroing)
            {
                toZeroTime += PauseController.Instance.TimeFlowSpeed * Time.deltaTime;
                mainCtrl.GameUI.ARAM_SetBar(((3 - toZeroTime) * displayRate + 0.5f * toZeroTime) / 3);
                if (toZeroTime > 3.0f)
                {
                    // The real value returns to neutral only after the blend finishes.
                    occupyValue = 0;
                    displayRate = 0.5f;
                    toZeroing = false;
                }
                return;
            }

            // Maps occupyValue onto 0..1. With limits -1000 and 1000, a value of 500 gives 0.75.
            float rate = (float)(occupyValue - minOccupyValue) / (maxOccupyValue - minOccupyValue);
            if (rate > displayRate)
            {
                // The bar moves toward the real rate by at most shiftSpeed per second and never
                // passes it.
                displayRate = Mathf.Min(displayRate + shiftSpeed * Time.deltaTime, rate);
            }
            else
            {
                displayRate = Mathf.Max(displayRate - shiftSpeed * Time.deltaTime, rate);
            }

            // Maps the bar back onto the value scale: 0.75 gives 0.75 × 2000 − 1000 = 500.
            displayValue = (int)(displayRate * (maxOccupyValue - minOccupyValue) + minOccupyValue);

            // Past minus the first threshold the enemy side scores. The accumulator resets only
            // when the scoring side changes.
            if (displayValue <= -onOccupyValue[0])
            {
                if (!startAddEnemyScore)
                {
                    mainCtrl.GameUI.ARAM_BlueScoreAddSFXActive(false);
                    mainCtrl.GameUI.ARAM_RedScoreAddSFXActive(true);
                    startAddPlayerScore = false;
                    startAddEnemyScore = true;
                    addScoreTime = 0;
                }

                // Minus the last threshold equals the lower limit, so the bar is full here. Every
                // rune turns red and the reset to neutral begins.
                if (displayValue <= -onOccupyValue[onOccupyValue.Length - 1])
                {
                    for (int i = mainCtrl.iCtrlManager.Mines.Count - 1; i >= 0; --i)
                    {
                        (mainCtrl.iCtrlManager.Mines[i] as MineController).ShowRuneRed();
                    }
                    toZeroTime = 0;
                    toZeroing = true;
                    mainCtrl.GameUI.ARAM_ShowRedFullSFX();
                    mainCtrl.GameUI.ARAM_ShowRuneFullInfo(CampType.EnemyCamp);
                }
            }
            else if (displayValue >= onOccupyValue[0])
            {
                if (!startAddPlayerScore)
                {
                    mainCtrl.GameUI.ARAM_RedScoreAddSFXActive(false);
                    mainCtrl.GameUI.ARAM_BlueScoreAddSFXActive(true);
                    startAddEnemyScore = false;
                    startAddPlayerScore = true;
                    addScoreTime = 0;
                }

                if (displayValue >= onOccupyValue[onOccupyValue.Length - 1])
                {
                    for (int i = mainCtrl.iCtrlManager.Mines.Count - 1; i >= 0; --i)
                    {
                        (mainCtrl.iCtrlManager.Mines[i] as MineController).ShowRuneBlue();
                    }
                    toZeroTime = 0;
                    toZeroing = true;
                    mainCtrl.GameUI.ARAM_ShowBlueFullSFX();
                    mainCtrl.GameUI.ARAM_ShowRuneFullInfo(CampType.PcCamp);
                }
            }
            else
            {
                // Between the first thresholds neither side scores. addScoreTime is reset when a
                // side next starts scoring.
                mainCtrl.GameUI.ARAM_RedScoreAddSFXActive(false);
                mainCtrl.GameUI.ARAM_BlueScoreAddSFXActive(false);
                startAddEnemyScore = false;
                startAddPlayerScore = false;
            }

            // Each frame, the bar and every mine's colour follow displayRate.
            mainCtrl.GameUI.ARAM_SetBar(displayRate);
            for (int i = mainCtrl.iCtrlManager.Mines.Count - 1; i >= 0; --i)
            {
                (mainCtrl.iCtrlManager.Mines[i] as MineController).ColorControl(displayRate);
            }
        }

        /// <summary>
        /// Returns the points for the highest threshold that |displayValue| reaches, scanning from
        /// the top. With thresholds 200, 600, 1000 and points 1, 2, 5, a value of -700 gives 2, and
        /// anything below 200 gives 0.
        /// </summary>
        int CalculateScore()
        {
            var v = Mathf.Abs(displayValue);
            for (int i = onOccupyValue.Length - 1; i >= 0; --i)
            {
                if (v >= onOccupyValue[i])
                {
                    return addScore[i];
                }
            }
            return 0;
        }

        /// <summary>
        /// changes the occupy value of ARAM mode.
        /// positive value means light camp.
        /// negative value means dark camp.
        /// </summary>
        /// <param name="value"></param>
        public void ChangeOccupyValue(int value)
        {
            // Clamped to the bar limits, so any push beyond a full bar is dropped.
            occupyValue = Mathf.Clamp(occupyValue + value, minOccupyValue, maxOccupyValue);
        }

        protected override void Init()
        {
            base.Init();
            // Both settings are JSON lists read by index. addScore needs at least as many entries
            // as onOccupyValue, because CalculateScore indexes both with the same i.
            var aramSettingValue = new CJsonValue(CommonData.Instance.GetSetting("RuneOccupyValue"));
            var aramSettings = aramSettingValue.GetList();
            onOccupyValue = new int[aramSettings.Count];
            for (var iSetting = aramSettings.Count - 1; iSetting >= 0; --iSetting)
            {
                onOccupyValue[iSetting] = Convert.ToInt32(aramSettings[iSetting]);
            }
            aramSettingValue = new CJsonValue(CommonData.Instance.GetSetting("RuneAddScore"));
            aramSettings = aramSettingValue.GetList();
            addScore = new int[aramSettings.Count];
            for (var iSetting = aramSettings.Count - 1; iSetting >= 0; --iSetting)
            {
                addScore[iSetting] = Convert.ToInt32(aramSettings[iSetting]);
            }
            // The limits come from the last threshold, so an empty list throws here.
            minOccupyValue = -onOccupyValue[onOccupyValue.Length - 1];
            maxOccupyValue = onOccupyValue[onOccupyValue.Length - 1];
            var specialPauseCtrl = gameObject.AddComponent<SpecialPauseCtrl>();
            specialPauseCtrl.Init(mainCtrl);
        }

        /// <summary>
        /// 計時結束
        /// </summary>
        void TimeOut()
        {
            // A timeout after a decided result does nothing. Otherwise it is a loss that leaves
            // without the end display.
            if (eResult != EResult.None) return;

            eResult = EResult.Lose;
            mainCtrl.StopSomeGameLogic();
            Scene3D.GoToLobbyScene(2.0f, true, true);   // 時間到 返回大廳
        }

        /// <summary>
        /// 實作顯示 UI
        /// </summary>
        void _ShowUI()
        {
            if (haveTiming)
            {
                mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.haveTiming = haveTiming;
                mainCtrl.GameUI.ToggleHUDTimer(true, timeLimit, 0.0f, TimeOut, HUDLevelInfo.ETimeType.Countdown);
            }
        }

        /// <summary>
        /// 綁定方法
        /// </summary>
        protected override void BindMethods()
        {
            base.BindMethods();
            ShowUI = _ShowUI;
            // Unlike the guild battle, the lobby and team-entry hooks go straight to the main
            // controller.
            StartTimer = mainCtrl.FightState.StartTimer;
            OnToLobbyScene = mainCtrl.OnToLobbyScene;
            PVPPlayerTeamEnterGame = mainCtrl.PVPPlayerTeamEnterGame;
            PVPEnemyEnterGame = mainCtrl.PVPEnemyEnterGame;
        }
    }
}
