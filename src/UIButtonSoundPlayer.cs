using UnityEngine;

/// <summary>
/// Plays a UI sound when its UIButton is clicked, while enabled. Reset hooks the sound again
/// after the button's onClick list was cleared.
/// </summary>
public class UIButtonSoundPlayer : MonoBehaviour
{
    public string clipName = "UI_agree";

    private UIButton button;
    private EventDelegate soundEvent;

    void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        if (button == null)
        {
            button = gameObject.GetComponent<UIButton>();
        }

        if (button != null)
        {
            if (soundEvent == null)
            {
                soundEvent = new EventDelegate(OnSound);
            }

            if (!button.onClick.Contains(soundEvent))
            {
                button.onClick.Add(soundEvent);
            }
        }
    }

    void OnSound()
    {
        if (enabled && clipName != string.Empty)
        {
            Singleton<GameSoundManager>.Instance.PlaySoundUI(clipName);
        }
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
