/*
 * Queues voice clips in four channels and plays them one at a time. Each SetSound call keeps only
 * the highest pending value of its channel and enables the component. Update waits while the last
 * clip plays, then plays the first pending channel in the order 1, 2, 3, 4 and clears some lower
 * channels as it goes. It disables itself once nothing is pending.
 */
using UnityEngine;

public class LoLSound : MonoBehaviour
{

    private AudioObject audioObject;

    private ESound1 eSound1 = ESound1.None;

    private ESound2 eSound2 = ESound2.None;

    private ESound3 eSound3 = ESound3.None;

    private ESound4 eSound4 = ESound4.None;

    /// <summary>
    /// Indexed by the channel's enum value; entry 0 matches None, which Update checks before any
    /// lookup, so it is never played.
    /// </summary>
    private string[] sound1FileName = new string[]
    {
        string.Empty, 
        "ARAM_DoubleKill", 
        "ARAM_TripleKill"
    };

    private string[] sound2FileName = new string[]
    {
        string.Empty, 
        "ARAM_ACE"
    };

    private string[] sound3FileName = new string[]
    {
        string.Empty, 
        "ARAM_Godlike", 
        "ARAM_Dominating", 
        "ARAM_Legendary"
    };

    private string[] sound4FileName = new string[]
    {
        string.Empty, 
        "ARAM_AnAllySlain", 
        "ARAM_EnemyHasSlain", 
        "ARAM_YourHeroSlain", 
        "ARAM_YouSlainEnemy"
    };

    /// <summary>
    /// A higher value replaces a lower one: DoubleKill then TripleKill keeps TripleKill, and a
    /// later DoubleKill is ignored until the channel has played.
    /// </summary>
    public void SetSound1(ESound1 eSound1)
    {
        if (eSound1 > this.eSound1)
        {
            this.eSound1 = eSound1;
            enabled = true;
        }
    }

    public void SetSound2(ESound2 eSound2)
    {
        if (eSound2 > this.eSound2)
        {
            this.eSound2 = eSound2;
            enabled = true;
        }
    }

    public void SetSound3(ESound3 eSound3)
    {
        if (eSound3 > this.eSound3)
        {
            this.eSound3 = eSound3;
            enabled = true;
        }
    }

    public void SetSound4(ESound4 eSound4)
    {
        if (eSound4 > this.eSound4)
        {
            this.eSound4 = eSound4;
            enabled = true;
        }
    }

    private void Update()
    {
        // Pending values wait here while a clip plays; the component stays enabled so Update keeps
        // polling.
        if (audioObject != null && audioObject.IsPlaying())
        {
            return;
        }

        if (eSound1 != ESound1.None)
        {
            // Playing channel 1 drops any pending channel 4 clip but keeps channels 2 and 3 for
            // later turns.
            audioObject = GameSoundManager.Instance.PlaySoundSystemVoice(this.sound1FileName[(int)eSound1], 0f);
            eSound1 = ESound1.None;
            eSound4 = ESound4.None;
            return;
        }

        if (eSound2 != ESound2.None)
        {
            // Channel 2 drops pending channels 3 and 4.
            audioObject = GameSoundManager.Instance.PlaySoundSystemVoice(this.sound2FileName[(int)eSound2], 0f);
            eSound2 = ESound2.None;
            eSound3 = ESound3.None;
            eSound4 = ESound4.None;
            return;
        }

        if (eSound3 != ESound3.None)
        {
            audioObject = GameSoundManager.Instance.PlaySoundSystemVoice(this.sound3FileName[(int)eSound3], 0f);
            eSound3 = ESound3.None;
            eSound4 = ESound4.None;
            return;
        }

        if (eSound4 != ESound4.None)
        {
            audioObject = GameSoundManager.Instance.PlaySoundSystemVoice(this.sound4FileName[(int)eSound4], 0f);
            eSound4 = ESound4.None;
            return;
        }

        // With nothing pending, Update stops running until the next SetSound call enables the
        // component again.
        enabled = false;
    }

    public enum ESound1
    {
        None,
        DoubleKill,
        TripleKill
    }

    public enum ESound2
    {
        None,
        Ace
    }

    public enum ESound3
    {
        None,
        Godlike,
        Dominating,
        Legendary
    }

    public enum ESound4
    {
        None,
        AnAllySlain,
        EnemyHasSlain,
        YourHeroSlain,
        YouSlainEnemy
    }
}
