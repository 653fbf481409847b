/*
 * Runs a PVP mode where enemy characters enter one after another. When an enemy finishes dying,
 * the first living enemy in team order is announced as the next round on the guild HUD. A
 * coroutine brings that enemy in three seconds later. Only the first enemy enters through the
 * enter-game hook.
 */
using System;
using System.Collections;
using UnityEngine;

namespace FightingBehavior
{
    public class PVP4 : Manager
    {
        public PVP4()
        {
        }

        IEnumerator DelayPop(Action callback)
        {
            yield return new WaitForSeconds(3);
            callback();
        }

        void _OnPCDeadEnd(PCController pCtrl)
        {
            if (pCtrl.Camp != CampType.EnemyCamp)
                return;

            for (int i = 0; i < mainCtrl.iCtrlManager.EnemyTeam.Count; i++)
            {
                // 弹出找到的一个未死亡的角色
                if (!mainCtrl.iCtrlManager.EnemyTeam[i].IsDead)
                {
                    mainCtrl.GameUI.pHUDGuildCopies.ShowRound(i);
                    StartCoroutine(DelayPop(() =>
                    {
                        (mainCtrl.iCtrlManager.EnemyTeam[i] as PCController).PCInForShow();
                    }));
                    // Breaking at once keeps the captured i at the found slot when the delayed
                    // callback reads it.
                    break;
                }
            }
        }

        void _PVPEnemyEnterGame()
        {
            if (mainCtrl.iCtrlManager.EnemyTeam.Count > 0)
                (mainCtrl.iCtrlManager.EnemyTeam[0] as PCController).PCInForShow();
        }

        protected override void BindMethods()
        {
            base.BindMethods();
            OnToLobbyScene = mainCtrl.OnToLobbyScene;

            PVPPlayerTeamEnterGame = mainCtrl.PVPPlayerTeamEnterGame;
            PVPEnemyEnterGame = _PVPEnemyEnterGame;
            OnPCDeadEnd = _OnPCDeadEnd;
        }
    }
}
