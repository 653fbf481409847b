/*
 * Runs a PVP battle played in rounds. OnPCDead gives a point to the side whose opponents are all
 * dead, and the first side to two points decides eResult. When a hero's death ends, _OnPCDeadEnd
 * fades the screen in, and if a new point was scored and no result is set, DAndC tears down both
 * teams and builds the next round. count tracks the rounds rebuilt so far, so a death that scores
 * no point starts nothing.
 */
using UnityEngine;

namespace FightingBehavior
{
    public class PVP2 : Manager
    {
        /// <summary>
        /// Rounds rebuilt so far. DAndC raises it and then passes it to CreatePVP2Char.
        /// </summary>
        int count;
        int enemyPoint;
        int playerPoint;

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
            OnPCDeadEnd = _OnPCDeadEnd;
        }

        public void OnPCDead()
        {
            // If both teams are down at once, the player side is checked first and takes the
            // point. invincible stays on until DAndC clears it for the next round.
            if (mainCtrl.IsAllEnemyPlayersDead)
            {
                playerPoint++;
                mainCtrl.invincible = true;
            }
            else if (mainCtrl.IsAllPlayersDead)
            {
                enemyPoint++;
                mainCtrl.invincible = true;
            }

            // Two points decide the match. Points only rise by one at a time, so checking for
            // exactly 2 is enough.
            if (enemyPoint == 2)
            {
                eResult = EResult.Lose;
            }
            else if (playerPoint == 2)
            {
                eResult = EResult.Win;
            }
        }

        System.Collections.IEnumerator DAndC()
        {
            mainCtrl.ChangeState(TELRIRELMainController.GameState.PreparePVP2);
            // Both teams are removed and destroyed from the end of their lists (each hero is taken
            // before RemoveController drops it from its list).
            for (int i = mainCtrl.iCtrlManager.PlayerTeam.Count - 1; i >= 0; --i)
            {
                CharController pc = mainCtrl.iCtrlManager.PlayerTeam[i] as CharController;
                mainCtrl.iCtrlManager.RemoveController(pc);
                pc.CharAnimation.ReleaseSFXs();
                Destroy(pc.gameObject);
            }

            for (int i = mainCtrl.iCtrlManager.EnemyTeam.Count - 1; i >= 0; --i)
            {
                CharController pc = mainCtrl.iCtrlManager.EnemyTeam[i] as CharController;
                mainCtrl.iCtrlManager.RemoveController(pc);
                pc.CharAnimation.ReleaseSFXs();
                Destroy(pc.gameObject);
            }

            // What the loops left (the fallen, already removed) and the instance ID sets are
            // cleared after them.
            mainCtrl.iCtrlManager.PlayerTeam.Clear();
            mainCtrl.iCtrlManager.m_ControllerInstanceIDs[(int)Game.ControllerTag.PcController].Clear();
            mainCtrl.iCtrlManager.EnemyTeam.Clear();
            mainCtrl.iCtrlManager.m_ControllerInstanceIDs[(int)Game.ControllerTag.EnemyController].Clear();
            mainCtrl.iCtrlManager.RemovePCTeam();

            mainCtrl.ClearArrowsList();
            mainCtrl.DestroyHUDCharacters();

            // Waiting one frame lets Unity carry out the Destroy calls, which take effect at the
            // end of the frame, before new heroes are created.
            yield return null;

            // count is raised before the heroes are created, so the first rebuild passes 1.
            ++count;
            mainCtrl.CreatePVP2Char(count);
            mainCtrl.InitHUDCharacterState();
            mainCtrl.PVP2CharIn();
            mainCtrl.ChangeState(TELRIRELMainController.GameState.FIGHTING);
            mainCtrl.invincible = false;
            // This fade-out reverses the fade-in started in _OnPCDeadEnd.
            mainCtrl.GameUI.FadeOut(() => { });
        }

        void _OnPCDeadEnd(PCController pCtrl)
        {
            if (eResult != EResult.None) return;
            // After a round-ending death, points exceed count by one until DAndC raises count.
            // When they are equal, no new point has been scored since the last rebuild, so nothing
            // happens.
            if (enemyPoint + playerPoint == count) return;

            // UI 淡入淡出
            mainCtrl.GameUI.FadeIn(() =>
            {
                StartCoroutine(DAndC());
            });
        }
    }
}
