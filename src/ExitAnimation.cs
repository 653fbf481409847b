/*
 * Drives an exit door through four animation states: DEAD_WAIT is the start state and the open
 * hold, DEAD opens, DEAD_REVIVE closes and WAIT is the closed hold. OpenDoor and CloseDoor start
 * the opening and closing clips. CharAnimationUpdate then moves to the matching hold state once a
 * clip has finished.
 */
using UnityEngine;
using System.Collections;

public class ExitAnimation : AnimationHandler
{
    public DungeonRoomExit dungeonRoomExit;

    public override void Init(int poseID, CharController cCtrl)
    {
        base.Init(poseID, cCtrl);
        // Starts in the hold state that OpenDoor treats as already open, so a first OpenDoor call
        // does nothing until CloseDoor has run.
        Play(AnimationID.DEAD_WAIT, false, EWrapMode.ClampForeverOnce);
    }

    protected override void OnEventSound(AnimationEvent evt)
    {
        // Opening sounds play only on the exit whose parent name matches nextExitID, and closing
        // sounds only on the one matching entryExitID; other clips play no event sound here.
        switch (PlayingAnimationID)
        {
            case AnimationID.DEAD:
                if (TELRIRELMainController.Instance.nextExitID == transform.parent.name)
                {
                    base.OnEventSound(evt);
                }
                break;
            case AnimationID.DEAD_REVIVE:
                if (TELRIRELMainController.Instance.entryExitID == transform.parent.name)
                {
                    base.OnEventSound(evt);
                }
                break;
        }
    }

    protected override void MotionEndProcess(AnimationID nextAnID, string msg) { }

    protected override void CharAnimationUpdate()
    {
        // Acts only after a non-looping clip has stopped, so each transition below fires once when
        // its clip ends.
        if (IsPlaying(PlayingAnimationID)) return;

        if (IsLoop(PlayingAnimationID)) return;

        switch (PlayingAnimationID)
        {
            case AnimationHandler.AnimationID.WAIT:
                break;
            case AnimationHandler.AnimationID.DEAD:
                CrossFade(AnimationHandler.AnimationID.DEAD_WAIT, false, AnimationHandler.EWrapMode.ClampForeverOnce);
                break;
            case AnimationHandler.AnimationID.DEAD_WAIT:
                break;
            case AnimationHandler.AnimationID.DEAD_REVIVE:
                CrossFade(AnimationHandler.AnimationID.WAIT, false, AnimationHandler.EWrapMode.ClampForeverOnce);
                break;
        }
    }

    public IEnumerator OpenDoor()
    {
        if (PlayingAnimationID == AnimationHandler.AnimationID.DEAD) yield break;
        if (PlayingAnimationID == AnimationHandler.AnimationID.DEAD_WAIT) yield break;

        // AlwaysAnimate keeps the clip running while the exit is off screen.
        animation.cullingType = AnimationCullingType.AlwaysAnimate;

        Play(AnimationHandler.AnimationID.DEAD, false, AnimationHandler.EWrapMode.ClampForeverOnce);

        // Resumes the caller one second before the clip ends, e.g. a 2.5 s clip resumes it after
        // 1.5 s.
        yield return new WaitForSeconds(GetAnimationClip(AnimationHandler.AnimationID.DEAD).length - 1);
    }

    public void CloseDoor()
    {
        if (PlayingAnimationID == AnimationHandler.AnimationID.DEAD_REVIVE) return;

        if (PlayingAnimationID == AnimationHandler.AnimationID.WAIT) return;

        Play(AnimationHandler.AnimationID.DEAD_REVIVE, false, AnimationHandler.EWrapMode.ClampForeverOnce);
        // Exits that hold a portal are not queued for the grid's dynamic scan.
        if (TELRIRELMainController.Instance.GridSystem != null && !dungeonRoomExit.containsPortal)
            TELRIRELMainController.Instance.GridSystem.DynamicScanListAdd(dungeonRoomExit.Shape);
    }

    protected override void ProcessArtMove() { }
}
