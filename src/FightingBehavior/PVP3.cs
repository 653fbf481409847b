/*
 * Runs a PVP mode where both teams bring characters in one slot at a time. After StartPopPC arms
 * the timer, Update counts down five seconds, scaled by the pause controller's time flow speed. It
 * then brings in the player and enemy characters at the current slot together and starts the HUD
 * countdown for the next slot. The index field is shared by the pop logic, the HUD countdowns and
 * CanChangePC.
 */
using UnityEngine;

namespace FightingBehavior
{
    public class PVP3 : Manager
    {
        /// <summary>
        /// Seconds between entries. It is also the length of each HUD slot countdown, so the bar
        /// runs out as that character enters.
        /// </summary>
        const float popDuration = 5f;

        /// <summary>
        /// A negative value means no countdown is running and Update returns at once. StartPopPC
        /// arms it.
        /// </summary>
        float popTime = -1f;
        /// <summary>
        /// The next slot PopPC brings in. It starts at 1, and every slot below it has already
        /// entered.
        /// </summary>
        int index = 1;

        public PVP3()
        {
        }

        void _ShowUI()
        {
            // Without a time limit no HUD timer is shown. Otherwise a countdown of timeLimit calls
            // PVPEnd when it ends.
            if (!haveTiming)
            {
                return;
            }
            mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.haveTiming = haveTiming;
            mainCtrl.GameUI.ToggleHUDTimer(true, timeLimit, 4.01f, mainCtrl.PVPEnd, HUDLevelInfo.ETimeType.Countdown);
        }

        void _PVPPlayerTeamEnterGame()
        {
            if (mainCtrl.iCtrlManager.PlayerTeam.Count > 0)
                (mainCtrl.iCtrlManager.PlayerTeam[0] as PCController).PCIn();
        }

        void _PVPEnemyEnterGame()
        {
            if (mainCtrl.iCtrlManager.EnemyTeam.Count > 0)
                (mainCtrl.iCtrlManager.EnemyTeam[0] as PCController).PCInForShow();
        }

        protected override void BindMethods()
        {
            base.BindMethods();
            ShowUI = _ShowUI;
            StartTimer = mainCtrl.FightState.StartTimer;
            OnToLobbyScene = mainCtrl.OnToLobbyScene;

            PVPPlayerTeamEnterGame = _PVPPlayerTeamEnterGame;
            PVPEnemyEnterGame = _PVPEnemyEnterGame;
        }

        void Update()
        {
            if (popTime < 0f)
                return;

            popTime -= Time.deltaTime * PauseController.Instance.TimeFlowSpeed;

            // PopPC runs only once the timer drops below zero. If neither team had a character at
            // that slot, popTime stays negative and later Updates return early, which ends the
            // cycle.
            if (popTime < 0f && PopPC())
            {
                popTime = popDuration;

                // index has already been incremented, so index - 1 is the slot just brought in.
                // The first pop enters slot 1, leaves index at 2 and focuses slot 1.
                if (mainCtrl.MainPC.IsDead)
                    mainCtrl.ChangePVPFocus(index - 1);
            }
        }

        void StartPrepareCharCD()
        {
            // 显示第2个角色即将进场
            if (index < mainCtrl.iCtrlManager.PCTeam.Count)
                mainCtrl.GameUI.m_ctrl.HUD_PlayerStats.character[index].StartDeadTimer(popDuration);
            if (index < mainCtrl.iCtrlManager.EnemyTeam.Count)
                mainCtrl.GameUI.m_ctrl.HUD_EnemyPlayerStats.character[index].StartDeadTimer(popDuration);
        }

        /// <summary>
        /// 弹出下一位角色
        /// </summary>
        /// <returns>是否弹出角色</returns>
        bool PopPC()
        {
            bool pop = false;
            if (index < mainCtrl.iCtrlManager.PCTeam.Count)
            {
                mainCtrl.GameUI.SetDead(index, false, PCController.TeamType.Player);
                mainCtrl.GameUI.EnterDisplay(index, true, PCController.TeamType.Player);
                (mainCtrl.iCtrlManager.PCTeam[index] as PCController).PCIn();
                pop = true;
            }

            if (index < mainCtrl.iCtrlManager.EnemyTeam.Count)
            {
                mainCtrl.GameUI.SetDead(index, false, PCController.TeamType.Enemy);
                mainCtrl.GameUI.EnterDisplay(index, true, PCController.TeamType.Enemy);
                (mainCtrl.iCtrlManager.EnemyTeam[index] as PCController).PCIn();
                pop = true;
            }

            index++;
            StartPrepareCharCD();
            return pop;
        }

        public void StartPopPC()
        {
            popTime = popDuration;
            StartPrepareCharCD();
        }

        public bool CanChangePC(int index)
        {
            // A slot can be selected once it has entered. With index at 3, slots 0 through 2 pass.
            return this.index - 1 >= index;
        }
    }
}
