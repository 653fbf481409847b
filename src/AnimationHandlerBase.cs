/// <summary>
/// Base MonoBehaviour for animation handlers. Awake makes sure the object has a legacy Animation
/// component. Protected helpers pass play and stop requests to the GameSoundManager singleton, with
/// one helper per channel: SE, voice, UI and cross SE. Three private handlers turn animation events
/// into those calls: intParameter picks the channel, stringParameter names the sound and
/// floatParameter gives the delay or fade length. The playback members are virtual placeholders
/// with fixed defaults, and networkingIsMine tells whether this character is locally owned.
/// </summary>
public class AnimationHandlerBase : UnityEngine.MonoBehaviour {
    public const float m_fStepHeightMax = 0.75f;

    protected UnityEngine.Animation m_Animation;

    public bool DontNeedCollisionDetection;

    public NetworkRemoteCharacter networking;

    /// <summary>
    /// Reuses an existing Animation component or adds one, so m_Animation is non-null for
    /// subclasses once Awake has run. Overrides should call base.Awake() to keep this.
    /// </summary>
    protected virtual void Awake() {
        m_Animation = gameObject.GetComponent<UnityEngine.Animation>();
        if (m_Animation == null) {
            m_Animation = gameObject.AddComponent<UnityEngine.Animation>();
        }
    }

    protected void PlaySoundSE(string inSoundFileName, float inDelay = 0) {
        Singleton<GameSoundManager>.Instance.PlaySoundSE(inSoundFileName, inDelay);
    }

    protected void PlaySoundVoice(string inSoundFileName, float inDelay = 0) {
        Singleton<GameSoundManager>.Instance.PlaySoundVoice(inSoundFileName, inDelay);
    }

    protected void PlaySoundUI(string inSoundFileName, float inDelay = 0) {
        Singleton<GameSoundManager>.Instance.PlaySoundUI(inSoundFileName, inDelay, false);
    }

    protected void PlaySoundCrossSE(string inSoundFileName, float inDelay = 0) {
        Singleton<GameSoundManager>.Instance.PlaySoundCrossSE(inSoundFileName, inDelay);
    }

    protected void StopSoundSE(string inSoundFileName, float fadeOutLength = 0) {
        Singleton<GameSoundManager>.Instance.StopSound(inSoundFileName, GameSoundManager.SEFolderPath, fadeOutLength);
    }

    protected void StopSoundVoice(string inSoundFileName, float fadeOutLength = 0) {
        Singleton<GameSoundManager>.Instance.StopSound(inSoundFileName, GameSoundManager.VoiceFolderPath, fadeOutLength);
    }

    protected void StopSoundUI(string inSoundFileName, float fadeOutLength = 0) {
        Singleton<GameSoundManager>.Instance.StopSound(inSoundFileName, GameSoundManager.UIFolderPath, fadeOutLength);
    }

    /// <summary>
    /// Stops through GameSoundManager.SEFolderPath, the same path StopSoundSE uses.
    /// </summary>
    protected void StopSoundCrossSE(string inSoundFileName, float fadeOutLength = 0) {
        Singleton<GameSoundManager>.Instance.StopSound(inSoundFileName, GameSoundManager.SEFolderPath, fadeOutLength);
    }

    /// <summary>
    /// In this handler stringParameter is a JSON array of sound names. One name is picked at random
    /// and played on the channel given by intParameter (0 SE, 1 voice, 2 UI, 3 cross SE), with
    /// floatParameter as the delay. A string that is not a JSON array, or an empty array, plays
    /// nothing, and other intParameter values are ignored.
    /// </summary>
    private void __OnEventRandomSound(UnityEngine.AnimationEvent evt) {
        System.Collections.Generic.List<object> soundNames = MiniJSON.Json.Deserialize(evt.stringParameter) as System.Collections.Generic.List<object>;
        if (soundNames != null && soundNames.Count > 0) {
            // The int overload of Random.Range excludes its upper bound, so for three names the
            // index is 0, 1 or 2.
            string soundName = System.Convert.ToString(soundNames[UnityEngine.Random.Range(0, soundNames.Count)]);
            switch (evt.intParameter) {
            case 0:
                PlaySoundSE(soundName, evt.floatParameter);
                break;
            case 1:
                PlaySoundVoice(soundName, evt.floatParameter);
                break;
            case 2:
                PlaySoundUI(soundName, evt.floatParameter);
                break;
            case 3:
                PlaySoundCrossSE(soundName, evt.floatParameter);
                break;
            }
        }
    }

    /// <summary>
    /// Plays stringParameter directly as one sound name, with the same channel mapping as
    /// __OnEventRandomSound. Unknown channel numbers do nothing.
    /// </summary>
    private void __OnEventSound(UnityEngine.AnimationEvent evt) {
        switch (evt.intParameter) {
        case 0:
            PlaySoundSE(evt.stringParameter, evt.floatParameter);
            break;
        case 1:
            PlaySoundVoice(evt.stringParameter, evt.floatParameter);
            break;
        case 2:
            PlaySoundUI(evt.stringParameter, evt.floatParameter);
            break;
        case 3:
            PlaySoundCrossSE(evt.stringParameter, evt.floatParameter);
            break;
        }
    }

    /// <summary>
    /// Stops stringParameter on the channel picked by intParameter, reading floatParameter as the
    /// fade-out length rather than a delay.
    /// </summary>
    private void __OnEventStopSound(UnityEngine.AnimationEvent evt) {
        switch (evt.intParameter) {
        case 0:
            StopSoundSE(evt.stringParameter, evt.floatParameter);
            break;
        case 1:
            StopSoundVoice(evt.stringParameter, evt.floatParameter);
            break;
        case 2:
            StopSoundUI(evt.stringParameter, evt.floatParameter);
            break;
        case 3:
            StopSoundCrossSE(evt.stringParameter, evt.floatParameter);
            break;
        }
    }

    public virtual int GetPlayingAnimationID { get; private set; }

    public int PlayingAnimationWrapMode { get; protected set; }

    /// <summary>
    /// Without an override no bone is found and nothing reports as playing, while Play reports
    /// success without doing anything.
    /// </summary>
    public virtual UnityEngine.Transform FindBone(string boneName) {
        return null;
    }

    public virtual bool IsPlaying(int ID) {
        return false;
    }

    public virtual bool Play(int ID, int eWrapMode) {
        return true;
    }

    public virtual void _Init(int _MotionID) {
    }

    public virtual bool HoldEventMove { get; private set; }

    public virtual float HoldEventSpeed { get; private set; }

    /// <summary>
    /// True when no NetworkRemoteCharacter is assigned, so offline characters count as locally
    /// owned. Otherwise it follows OwnCharacterAttribute.
    /// </summary>
    public bool networkingIsMine {
        get {
            return networking == null || networking.OwnCharacterAttribute;
        }
    }
}
