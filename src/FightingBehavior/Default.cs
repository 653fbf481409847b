/*
 * Handles the ordinary stage mode. A countdown from _ShowUI calls TimeOut, which sets a loss,
 * stops the time bar and reports leaving the instance; the final-show handler Win records a
 * victory and stops the same bar. Whichever runs first keeps its result. BindMethods fills the
 * base delegates, using the main controller's fight, drop and lobby services when one exists and
 * no-op handlers otherwise.
 */
using UnityEngine;

namespace FightingBehavior
{
    public class Default : Manager
    {
        void TimeOut()
        {
            if (eResult != EResult.Undefine)
                return;

            eResult = EResult.Lose;
            mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.TurnOnTimeBarTimer(false);
            LeaveInstanceToServer(true, false);
        }

        void _ShowUI()
        {
            if (!haveTiming)
                return;

            mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.haveTiming = true;
            mainCtrl.GameUI.ToggleHUDTimer(true, timeLimit, 0f, TimeOut, HUDLevelInfo.ETimeType.Countdown);
        }
        void Win()
        {
            if (eResult != EResult.Undefine)
                return;

            eResult = EResult.Win;
            mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.allreadyWin = true;
            mainCtrl.GameUI.m_ctrl.HUD_LevelInfo.TurnOnTimeBarTimer(false);
        }

        protected override void BindMethods()
        {
            base.BindMethods();

            if (mainCtrl != null)
            {
                // With a main controller, enemy deaths go to the fight state and the score
                // argument is unused; without one, only the treasure callback runs.
                OnEnemyDead = (monster_id, score, MakeTreasure) =>
                {
                    mainCtrl.FightState.OnEnemyDeadA(monster_id, MakeTreasure);
                };
            }
            else
            {
                OnEnemyDead = (monster_id, score, MakeTreasure) =>
                {
                    MakeTreasure.Invoke();
                };
            }

            // When all PCs die, the dead dialog opens and the main PC object stays active with its
            // controller disabled.
            OnPCAllDead = (arg) => {
                main.GameUI.TurnOnDeadDialog();

                main.MainPCCtrl.gameObject.SetActive(true);
                main.MainPCCtrl.enabled = false;
            };
            if (mainCtrl != null)
            {
                OnToLobbyScene = mainCtrl.OnToLobbyScene;
            }
            else
            {
                OnToLobbyScene = () => { };
            }
            if (mainCtrl != null)
            {
                GetDrops = mainCtrl.DropDataManager.GetItemsFromMonster;
            }
            else
            {
                GetDrops = Methods.Empty;
            }
            ShowUI = _ShowUI;
            // The lobby has no fight state; it keeps the base's empty timer.
            if (mainCtrl != null)
            {
                StartTimer = mainCtrl.FightState.StartTimer;
            }
            // Winning is driven by the final-show event rather than by enemy counts in this mode.
            OnFinalShowHandle = Win;
        }
    }
}
