/*
 * Plays a loading screen's door animation in four stages, with play choosing one named clip on the
 * shared Animation according to the PlayType. Closing the door calls PlayMusicBGM with an empty
 * name. Outside the new-player guide it also plays one of three loading voice lines at random. The
 * full stage shows the LoadFinished object with a sound, and the open stage hides it and shows the
 * opening door. Each clip runs as a coroutine on this component and then calls onFinish, so the
 * callback is where a caller can start the next stage.
 */
using System;
using UnityEngine;

public class UILoading : MonoBehaviour
{
    public Animation ani;

    public UISprite LoadingBar;

    public GameObject LoadFinished;

    public GameObject OpeningDoor;

    public UISprite mask;

    public enum PlayType
    {
        CloseDoor,
        Loop,
        FullLoop,
        OpenDoor
    }

    /// <summary>
    /// Clip names used by play, one for each PlayType value.
    /// </summary>
    private string ColseDoor = "ID_UI_door_in";

    private string Loop = "ID_UI_door_loop";

    private string FullLoop = "ID_UI_door_100";

    private string OpenDoor = "ID_UI_door_out";

    public void play(PlayType type, Action onFinish = null, bool newguide = false)
    {
        switch (type)
        {
            case PlayType.CloseDoor:
                Singleton<GameSoundManager>.Instance.PlayMusicBGM(string.Empty, true, AudioItem.LoopMode.DoNotLoop, 5f);
                // The voice line plays only when the player's IsNewGuide is 0 and the caller did
                // not pass newguide as true.
                if (Singleton<MainPlayer>.Instance.IsNewGuide == 0 && !newguide)
                {
                    string[] array = new string[3] { "Voice_UILoading_01", "Voice_UILoading_02", "Voice_UILoading_03" };
                    // The integer Random.Range excludes its upper bound, so the index is 0, 1 or
                    // 2.
                    string text = array[UnityEngine.Random.Range(0, array.Length)];
                    Singleton<GameSoundManager>.Instance.PlaySoundVoice(text, 0f);
                }
                StartCoroutine(ani.PlayWithOptions(ColseDoor, delegate
                {
                    // onFinish is optional, so a null callback lets the clip finish silently.
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }));
                break;
            case PlayType.Loop:
                StartCoroutine(ani.PlayWithOptions(Loop, delegate
                {
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }));
                break;
            case PlayType.FullLoop:
                LoadFinished.SetActiveSafe(true);
                Singleton<GameSoundManager>.Instance.PlaySoundUI("UI_Door_Done", 0f, false);
                StartCoroutine(ani.PlayWithOptions(FullLoop, delegate
                {
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }));
                break;
            case PlayType.OpenDoor:
                LoadFinished.SetActiveSafe(false);
                OpeningDoor.SetActiveSafe(true);
                StartCoroutine(ani.PlayWithOptions(OpenDoor, delegate
                {
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }));
                break;
        }
    }

    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
