/*
 * Runs a catch-up phase after the app returns from the background. Pausing hides the HUD and sets
 * the forward speed to zero. Resuming adds the time spent away to a countdown and sets both speeds
 * to 10. Update restores the HUD and speeds once the countdown runs out. Init must run first,
 * since main is used without a null check.
 */
using System;
using UnityEngine;

namespace FightingBehavior
{
    public class SpecialPauseCtrl : MonoBehaviour
    {
        private const float forwardSpeed = 10;
        float VIPspeedReal;
        Scene3D main;
        TELRIRELMainController mainCtrl;
        double pauseDuration;
        DateTime pauseTime;

        public void Init(TELRIRELMainController mainCtrl)
        {
            main = mainCtrl;
            this.mainCtrl = mainCtrl;
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if(pauseStatus)
            {
                pauseTime = DateTime.Now;
                main.GameUI.ToggleHUD(false, true, false);
                PauseController.Instance.ARAMFsatForwardSpeed = 0;
            }
            else
            {
                // A resume with no recorded pause is ignored, so the countdown only grows from
                // real pauses.
                if(pauseTime == default(DateTime))
                    return;
                bool catchingUp = pauseDuration > 0d;
                pauseDuration += (DateTime.Now - pauseTime).TotalSeconds;
                pauseTime = default(DateTime);
                if(mainCtrl != null)
                {
                    // Only the first resume of a catch-up saves the speed; a second pause before
                    // the countdown ends would otherwise save the boosted 10 and later restore it.
                    if(!catchingUp)
                        VIPspeedReal = mainCtrl.VIPspeedReal;
                    mainCtrl.VIPspeedReal = forwardSpeed;
                }

                PauseController.Instance.ARAMFsatForwardSpeed = forwardSpeed;
            }
        }

        void Update()
        {
            if(pauseDuration <= 0d)
                return;

            // For example, 30 seconds away at 60 frames per second lasts about 1800 frames at
            // speed 10.
            pauseDuration -= Time.deltaTime;
            if(pauseDuration <= 0d)
            {
                pauseDuration = 0d;
                if(mainCtrl != null)
                {
                    mainCtrl.VIPspeedReal = VIPspeedReal;
                }

                PauseController.Instance.ARAMFsatForwardSpeed = 1;
                main.GameUI.ToggleHUD(true, true, true);
            }
        }
    }

}
