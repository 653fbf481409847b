/*
 * Sets the battle rules for festival stages. By default, losing every player character is a loss.
 * Stage 9002 replaces the death and round handlers instead. There, losing all player characters,
 * or the death of the player-camp object, ends the battle by destroying that object and focusing
 * the camera on it. The code then waits for its explosion, shows the lose panel and returns to the
 * lobby.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using FightingBehavior;

namespace FightingBehavior
{
    public class Festival : Default
    {
        public Festival()
            : base()
        {

        }

        protected override void BindMethods()
        {
            base.BindMethods();
            // The default is set first, so the stage 9002 branch below overrides it. That branch
            // is skipped when mainCtrl is null.
            OnPCAllDead = new DOnPCAllDead(Lose);
            if (mainCtrl != null && BattleInfo.getStageID(mainCtrl.LevelID) == 9002)
            {
                OnPCAllDead = new DOnPCAllDead(onPCAllDead);
                OnICtrlDead = new DOnICtrlDead(onICtrlDead);
                ShowRound = new DShowRound(showRound);
            }
        }

        private void onICtrlDead(IController acter, IController beActer)
        {
            switch (beActer.eICtrlType)
            {
                case EICtrlType.DObjects:
                    // Only a player-camp DObject ends the battle here; other camps and controller
                    // types are ignored.
                    switch (beActer.Camp)
                    {
                        case CampType.PcCamp:
                            mainCtrl.StopSomeGameLogic();
                            eResult = EResult.Lose;

                            NexusCameraDisplay(acter, beActer as DObjectController);
                            break;
                    }
                    break;
            }
        }

        private void NexusCameraDisplay(IController Other, DObjectController nexus)
        {
            if (nexus.CharAttr.HP != 0)
            {
                // Dealing HP + 1 always exceeds the remaining health; for example, HP 30 takes 31.
                nexus.EmptyHit(Other, nexus.CharAttr.HP + 1);
            }
            main.GameUI.PopBlackPage();
            main.GameUI.ToggleHUD(false, false, true);
            main.GameUI.NeverCanToggle();
            // Temporary focus target two units above the object. It is destroyed in the final
            // focus callback, which also re-enables world-to-screen updates.
            GameObject tmp = new GameObject("Focus");
            tmp.transform.position = nexus.UnityTransform.position + Vector3.up * 2;
            TELRIRELMainController.Instance.GameUI.CanCountWorld2ScreenLocal = false;
            main.MainCameraCtrl.FocusOn(tmp.transform, () => { }, () => { }, () =>
            {
                StartCoroutine(IELose(nexus));
                UnityEngine.Object.Destroy(tmp);
                TELRIRELMainController.Instance.GameUI.CanCountWorld2ScreenLocal = true;
            }, false, false);
            TELRIRELMainController.Instance.MainCameraCtrl.SetWaitingTerm(1);
            TELRIRELMainController.Instance.MainCameraCtrl.SetCameraMoveSpeed(50);
            if (!main.MainCameraCtrl.enabled)
            {
                // The mover is turned off so it does not drive the camera alongside the
                // controller.
                main.cameraMover.enabled = false;
                main.MainCameraCtrl.enabled = true;
            }
        }

        private void onPCAllDead(PCController pc)
        {
            // Uses the first DObject as the target, so the manager must hold at least one.
            onICtrlDead(pc, TELRIRELMainController.Instance.iCtrlManager.DObjects[0]);
        }

        private IEnumerator IELose(DObjectController dCtrl)
        {
            // Polls once per frame until the explosion finishes.
            while (dCtrl.IsExploding)
                yield return null;
            if (eResult != EResult.Lose)
            {
                eResult = EResult.Win;
            }
            GameObject pLose = this.main.GameUI.pLose;
            pLose.SetActive(true);
            Scene3D.GoToLobbyScene(4f);
        }

        private void showRound()
        {
            // Displays the dungeon's index for the current round.
            mainCtrl.GameUI.pHUDGuildCopies.ShowRound(mainCtrl.Dungeon.GetRoundIndex(mainCtrl.Round));
        }
    }
}
