/*
 * Ends a world boss fight by going to the lobby. When the whole team is dead, drop data is saved
 * or cleared first, while an enemy death goes to the lobby directly.
 */
using System;
using FightingBehavior;
using UnityEngine;

namespace FightingBehavior
{
    public class WorldBoss : Manager
    {
        protected override void BindMethods()
        {
            base.BindMethods();
            PVPPlayerTeamEnterGame = new Action(mainCtrl.PVPPlayerTeamEnterGame);
            OnPCAllDead = new DOnPCAllDead(_OnPCAllDead);
            // The lambda ignores all three arguments, so MakeTreasure is never invoked here.
            OnEnemyDead = new DOnEnemyDead((int monster_id, int score, Action MakeTreasure) => End());
        }

        void _OnPCAllDead(PCController PCtrl)
        {
            PCtrl.gameObject.SetActive(true);
            PCtrl.enabled = false;
            ReturnDataToServer();

            End();
        }

        void End()
        {
            Scene3D.GoToLobbyScene(2, false, false);
        }

        void ReturnDataToServer()
        {
            // In server mode the finished drop data is saved; otherwise all stored player prefs
            // are cleared.
            if (mainCtrl.DropDataManager.isUsingServer)
            {
                mainCtrl.DropDataManager.SaveFinishedData();
            }
            else
            {
                PlayerPrefController.ClearAllData();
            }
        }
    }

}
