/*
 * Scene object for an elevator, trap hole or secret way that a character can ride or pass through.
 * Awake spawns a hidden convey marker under conveyPoint. Check tests whether a position lies
 * inside the trigger box. PlayIn plays the entry clip and fires a callback once the clip's length
 * has passed. PlayOut shakes the camera, shows the exit effect and plays the exit clip, while
 * Attach parents a character to mainPCRef so it moves with the animation.
 */
using UnityEngine;

public class CutsceneObject : MonoBehaviour
{
    public enum EType
    {
        None = 0,
        Elevator = 1,
        TrapHole = 2,
        SecretWay = 3,
    }

    public GameObject conveyPoint;
    public GameObject conveyPrefab;

    public EType eType;
    public BoxCollider boxCollider;
    public AnimationClip animationInClip;
    public AnimationClip animationOutClip;
    public GameObject outSFX;
    public GameObject mainPCRef;
    [HideInInspector]
    public GameObject convey;
    public string conveySound;
    public GameObject[] path;       //secretWay 的路徑

    System.Action playIncallback;


    void Awake()
    {
        // The marker is instantiated under conveyPoint and stays hidden until the manager shows
        // it.
        convey = NGUITools.AddChild(conveyPoint, conveyPrefab);
        convey.SetActive(false);
    }

    public bool Check(Vector3 position)
    {
        // Collider.bounds is a world-space axis-aligned box, so a rotated collider covers a larger
        // area than its shape.
        return boxCollider.bounds.Contains(position);
    }

    void PlayIncallback()
    {
        if (playIncallback == null)
            return;
        playIncallback();
    }

    public void PlayIn(System.Action callback)
    {
        // A second PlayIn before the first callback fires replaces the stored callback, and both
        // scheduled invokes then run the newer one.
        playIncallback = callback;

        animation.Play(animationInClip.name);
        // Invoke looks the method up by name, so renaming PlayIncallback silently stops the
        // callback.
        Invoke("PlayIncallback", animationInClip.length);
    }

    void PlayOutShake()
    {
        // Every type uses the same shake values; EType.None gets no shake.
        switch (eType)
        {
            case EType.Elevator:
                TELRIRELMainController.Instance.MainCameraCtrl.DoShake(6
					                                  , 0.3f
					                                  , 0.5f
					                                  , 0.2f
					                                  , 0.16f
					                                  , 0.02f);
                break;
            case EType.TrapHole:
                TELRIRELMainController.Instance.MainCameraCtrl.DoShake(6
					                                  , 0.3f
					                                  , 0.5f
					                                  , 0.2f
					                                  , 0.16f
					                                  , 0.02f);

                break;
            case EType.SecretWay:
                TELRIRELMainController.Instance.MainCameraCtrl.DoShake(6
					                                  , 0.3f
					                                  , 0.5f
					                                  , 0.2f
					                                  , 0.16f
					                                  , 0.02f);
                break;
        }
    }

    void PlayOutSFX()
    {
        if (outSFX == null)
            return;

        outSFX.SetActive(true);
    }

    public void PlayOut()
    {
        PlayOutShake();
        PlayOutSFX();

        animation.Play(animationOutClip.name);
    }

    public void Attach(GameObject mainPC)
    {
        // Only local position is zeroed; the character keeps its own local rotation.
        mainPC.transform.parent = mainPCRef.transform;
        mainPC.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Static version of the entry shake, with the camera passed in by the caller.
    /// </summary>
    public static void PlayInShake(SmoothFollow cameraCtrl, EType eType)
    {
        switch (eType)
        {
            case EType.Elevator:
                cameraCtrl.DoShake(6
					                                  , 0.3f
					                                  , 0.5f
					                                  , 0.2f
					                                  , 0.16f
					                                  , 0.02f);
                break;
            case EType.TrapHole:
                cameraCtrl.DoShake(6
					                                  , 0.3f
					                                  , 0.5f
					                                  , 0.2f
					                                  , 0.16f
					                                  , 0.02f);

                break;
            case EType.SecretWay:
                cameraCtrl.DoShake(6
					                                  , 0.3f
					                                  , 0.5f
					                                  , 0.2f
					                                  , 0.16f
					                                  , 0.02f);
                break;
        }
    }

    public void PlayConveySound()
    {
        // An empty or null sound name plays nothing.
        if (string.IsNullOrEmpty(conveySound))
            return;
        Singleton<GameSoundManager>.Instance.PlaySoundSE(conveySound, 0f);
    }
}
