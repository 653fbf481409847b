/*
 * Gives the PVP battle type a countdown that calls the main controller's PVPEnd when it runs out,
 * and binds the timer start, lobby and team-entry hooks straight to the main controller. Levels
 * without a time limit get no timer.
 */
namespace FightingBehavior
{
    public class PVP : Manager
    {

        /// <summary>
        /// 實作顯示 UI
        /// </summary>
        void _ShowUI()
        {
            if (haveTiming)
            {
                mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.haveTiming = haveTiming;
                mainCtrl.GameUI.ToggleHUDTimer(true, timeLimit, 4.01f, mainCtrl.PVPEnd, HUDLevelInfo.ETimeType.Countdown);
            }
        }

        /// <summary>
        /// 綁定方法
        /// </summary>
        protected override void BindMethods()
        {
            base.BindMethods();
            ShowUI = _ShowUI;
            StartTimer = mainCtrl.FightState.StartTimer;
            OnToLobbyScene = mainCtrl.OnToLobbyScene;
            PVPPlayerTeamEnterGame = mainCtrl.PVPPlayerTeamEnterGame;
            PVPEnemyEnterGame = mainCtrl.PVPEnemyEnterGame;
        }
    }
}
