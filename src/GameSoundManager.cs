/*
 * Wraps the AudioController library for the game. Init registers six fixed categories and ties
 * their volumes to the Option settings. The Play, Stop and IsPlay methods turn a bare file name
 * plus a folder into an audio ID, and load and register the clip the first time it is used. In
 * battle, when TELRIRELMainController exists, that ID is the bare name and clips come from its
 * loader; elsewhere the ID is folder plus name and clips come from ReadAssetFile or the Main
 * loader. Update runs two per-frame fades, one on the current background music object and one on
 * the LoopBuffSE category. Playing a system voice starts a coroutine that lowers the other
 * categories while that voice plays.
 */
using System.Collections;
using MExtensions;
using UnityEngine;

public class GameSoundManager : Singleton<GameSoundManager>
{
    #region Const and Static
    /// <summary>
    /// Multiplier for the other categories while a system voice plays; for example a bgmVolume of
    /// 0.8 becomes 0.8 * 0.7 = 0.56.
    /// </summary>
    private const float fadeVol = 0.7f;
    /// <summary>
    /// State of the music fade run by Update: bFade marks it active, fTimeStamp counts elapsed
    /// seconds and fDuration is its length, all set by FadeMusic.
    /// </summary>
    private bool bFade;
    private float fTimeStamp;
    private float fDuration;
    /// <summary>
    /// reopenCoroutine asks a running _FadeNonSystemSound to exit at its next check;
    /// systemCoroutine is set when that coroutine starts and cleared only when it finishes
    /// normally.
    /// </summary>
    private bool reopenCoroutine;
    private bool systemCoroutine;
    public static readonly string BGMFolderPath = "Sound/bgm/";
    public static readonly string SEFolderPath = "Sound/SE/";
    public static readonly string UIFolderPath = "Sound/UI/";
    public static readonly string VoiceFolderPath = "Sound/voice/";
    /// <summary>
    /// Static, so the object from the last PlayMusicBGM call is shared by FadeMusic, PauseMusic,
    /// RePlayMusic, MusicVolume and Update.
    /// </summary>
    private static AudioObject MusicAudioObject = null;

    /// <summary>
    /// Category names created by Init; the volume setters, the fades and SetVolumeSave all address
    /// these same strings.
    /// </summary>
    public static readonly string[] DefaultCategories = new string[] { "Music", "voice", "system", "SE", "LoopBuffSE", "UI" };
    #endregion

    /// <summary>
    /// Categories are created first so the volume setters below have targets, then the Option
    /// listener is hooked so later setting changes keep the category volumes in step.
    /// </summary>
    public void Init()
    {
        for (int i = 0; i < DefaultCategories.Length; i++)
        {
            AudioController.NewCategory(DefaultCategories[i]);
        }

        Singleton<Option>.Instance.OnSettingChanged += new Option.SettingCallback(OnOptionSettingChanged);

        Singleton<GameSoundManager>.Instance.SetBGMVolume();
        Singleton<GameSoundManager>.Instance.SetVoiceVolume();
        Singleton<GameSoundManager>.Instance.SetSEVolume();
    }

    /// <summary>
    /// Maps the Option setting keys to the matching volume setter; any other key is ignored, and
    /// the value argument is not read because each setter reads Option directly.
    /// </summary>
    private void OnOptionSettingChanged(string e, object value)
    {
        if (e.Equals("bgmVolume"))
        {
            Singleton<GameSoundManager>.Instance.SetBGMVolume();
        }
        else if (e.Equals("voiceVolume"))
        {
            Singleton<GameSoundManager>.Instance.SetVoiceVolume();
        }
        else if (e.Equals("seVolume"))
        {
            Singleton<GameSoundManager>.Instance.SetSEVolume();
        }
    }

    void Update()
    {
        if (bFade)
        {
            // Linear move from fOriVolume to fMusicVolume over fDuration: from 1.0 to 0.2 over 2
            // s, after 0.5 s the volume is 1.0 - 0.8 * 0.5 / 2 = 0.8, and once 2 s have passed it
            // is set to exactly 0.2 and the fade ends.
            fTimeStamp += Time.deltaTime;
            if (fTimeStamp >= fDuration)
            {
                bFade = false;
                MusicAudioObject.volumeItem = fMusicVolume;
            }
            else
            {
                if (fOriVolume > fMusicVolume)
                {
                    MusicAudioObject.volumeItem = fOriVolume - Mathf.Abs(fOriVolume - fMusicVolume) * fTimeStamp / fDuration;
                }
                else
                {
                    MusicAudioObject.volumeItem = fOriVolume + Mathf.Abs(fOriVolume - fMusicVolume) * fTimeStamp / fDuration;
                }
            }
        }

        //处理Buff音效渐出
        if (fadeBuffSE)
        {
            // At 4 units per second a full swing between 0 and 1 takes 0.25 s; the value is
            // clamped to that range and the fade stops at whichever end it reaches.
            if (fadeBuffSEIn) {
                buffSEfadeVolum += Time.deltaTime * buffSEfadeSpeed;

                if (buffSEfadeVolum > 1f) {
                    buffSEfadeVolum = 1f;
                    fadeBuffSE = false;
                }
            }
            else
            {
                buffSEfadeVolum -= Time.deltaTime * buffSEfadeSpeed;

                if (buffSEfadeVolum < 0f) {
                    buffSEfadeVolum = 0f;
                    fadeBuffSE = false;
                }
            }

            // The SE setting scaled by the fade factor, the same product SetSEVolume and
            // ResetNonSystemSound use, so those calls keep the current fade level.
            AudioController.SetCategoryVolume("LoopBuffSE", Singleton<Option>.Instance.seVolume * buffSEfadeVolum);
        }
    }

    private void OnDestroy()
    {
        base.OnDestroy();

        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Stops every active item of the named category with the given fade-out; an unknown category
    /// does nothing.
    /// </summary>
    public void StopCategory(string categoryName, float fadeOutLength)
    {
        AudioCategory category = AudioController.GetCategory(categoryName);
        if (category == null) return;

        for (int i = 0, length = category.AudioItems.size; i < length; ++i)
        {
            AudioItem item = category.AudioItems.buffer[i];
            if (item == null) continue;
            if (item.Actived == false) continue;

            AudioController.Stop(item.Name, fadeOutLength);
        }
    }

    /// <summary>
    /// Registers the clip under audioFileName in the category, creating the category if needed,
    /// only the first time the ID is seen. For an already valid ID, or a missing clip (which is
    /// logged), it returns null, so callers apply settings to the item only at first registration.
    /// </summary>
    private AudioItem _CheckAudio(string categoryName, string audioFileName, string audioPath)
    {
        if (AudioController.IsValidAudioID(audioFileName) == false)
        {
            AudioClip clip = this._GetAudioClip(audioFileName, audioPath);
            if (clip == null)
            {
                Logger.LogError("<" + categoryName + "> Audio is not exist : " + audioFileName);
                return null;
            }

            AudioCategory voiceCategory = AudioController.GetCategory(categoryName);
            if (voiceCategory == null)
            {
                voiceCategory = AudioController.NewCategory(categoryName);
            }

            AudioItem item = AudioController.AddToCategory(voiceCategory, clip, audioFileName);
            return item;
        }

        return null;
    }

    /// <summary>
    /// Same as the overload above, except that the audio ID and the asset lookup both use the full
    /// path.
    /// </summary>
    private AudioItem _CheckAudio(string categoryName, string audioPath)
    {
        if (AudioController.IsValidAudioID(audioPath) == false)
        {
            AudioClip clip = this._GetAudioClip(audioPath);
            if (clip == null)
            {
                Logger.LogError("<" + categoryName + "> Audio is not exist : " + audioPath);
                return null;
            }

            AudioCategory voiceCategory = AudioController.GetCategory(categoryName);
            if (voiceCategory == null)
            {
                voiceCategory = AudioController.NewCategory(categoryName);
            }

            AudioItem item = AudioController.AddToCategory(voiceCategory, clip, audioPath);
            return item;
        }

        return null;
    }

    /// <summary>
    /// Replays by the remembered bare name, so PlayMusicBGM rebuilds the ID for the current battle
    /// state.
    /// </summary>
    public void ReplayBackgroundMusic()
    {
        PlayMusicBGM(currentBackgroundMusic);
    }
    /// <summary>
    /// currentBackgroundMusicPath holds the full-path ID set outside battle; currentBackgroundMusic
    /// holds the bare name, which is the ID in battle.
    /// </summary>
    private string currentBackgroundMusicPath = string.Empty;
    private string currentBackgroundMusic = string.Empty;

    public void PlayMusicBGM(string inSoundFileName, bool stopCurMusic = true, AudioItem.LoopMode inLoopMode = AudioItem.LoopMode.LoopSubitem, float fadeOutLength = 0f)
    {
        // Stops whichever ID is remembered, checking the full path first; when neither is set it
        // falls back to AudioController.StopMusic.
        if (stopCurMusic == true)
        {
            if (string.IsNullOrEmpty(currentBackgroundMusicPath) == false)
            {
                AudioController.Stop(currentBackgroundMusicPath, fadeOutLength);
                currentBackgroundMusicPath = string.Empty;
                currentBackgroundMusic = string.Empty;
            }
            else if (string.IsNullOrEmpty(currentBackgroundMusic) == false)
            {
                AudioController.Stop(currentBackgroundMusic, fadeOutLength);
                currentBackgroundMusic = string.Empty;
            }
            else
            {
                AudioController.StopMusic();
            }
        }

        if (string.IsNullOrEmpty(inSoundFileName) == false)
        {
            AudioItem item = null;

            currentBackgroundMusic = inSoundFileName;
            // In battle with TELRIRELMainController present the bare name is the ID; otherwise the
            // path form is stored so later stops can find it.
            if (Singleton<BattleInfo>.Instance.inBattle && TELRIRELMainController.Instance != null)
            {
                item = _CheckAudio("Music", inSoundFileName, BGMFolderPath);
            }
            else
            {
                currentBackgroundMusicPath = BGMFolderPath + inSoundFileName;
                item = _CheckAudio("Music", currentBackgroundMusicPath);
            }

            // The loop mode is set only when the item was just registered, because _CheckAudio
            // returns null for a known ID.
            if (item != null)
            {
                item.Loop = inLoopMode;
            }

            if (Singleton<BattleInfo>.Instance.inBattle && TELRIRELMainController.Instance != null)
            {
                // A track already playing under the same ID is left running rather than restarted;
                // a new music object is kept across scene loads and parented under this manager.
                if (!AudioController.IsPlaying(currentBackgroundMusic))
                {
                    MusicAudioObject = AudioController.PlayMusic(currentBackgroundMusic);
                    if (MusicAudioObject != null)
                    {
                        DontDestroyOnLoad(MusicAudioObject);
                        MusicAudioObject.transform.parent = this.transform;
                    }
                }
            }
            else if (!AudioController.IsPlaying(currentBackgroundMusicPath))
            {
                MusicAudioObject = AudioController.PlayMusic(currentBackgroundMusicPath);
                if (MusicAudioObject != null)
                {
                    DontDestroyOnLoad(MusicAudioObject);
                    MusicAudioObject.transform.parent = this.transform;
                }
            }
        }
    }

    /// <summary>
    /// Start and target volumes of the music fade, set by FadeMusic and read by Update.
    /// </summary>
    private float fOriVolume = 1f;
    private float fMusicVolume = 1f;
    /// <summary>
    /// During a fade this reports the target volume, not the current one; with no music object it
    /// reports 1.
    /// </summary>
    public float MusicVolume
    {
        get
        {
            if (null != MusicAudioObject)
            {
                if (bFade)
                    return fMusicVolume;
                else
                    return MusicAudioObject.volumeItem;
            }
            return 1.0f;
        }
    }
    /// <summary>
    /// A duration of zero or less sets the volume at once, so FadeMusic() with its defaults mutes
    /// the music immediately; otherwise Update moves it from the current volume to the target.
    /// </summary>
    public void FadeMusic(float duration = 0f, float volume = 0)
    {
        if (MusicAudioObject == null)
            return;

        if (duration <= 0.0f)
        {
            MusicAudioObject.volumeItem = volume;
        }
        else
        {
            bFade = true;
            fTimeStamp = 0.0f;
            fDuration = duration;
            fMusicVolume = volume;
            fOriVolume = MusicAudioObject.volumeItem;
        }
    }

    public void PauseMusic()
    {
        if (null != MusicAudioObject && MusicAudioObject.IsPlaying())
            MusicAudioObject.Pause();
    }

    public void RePlayMusic()
    {
        if (null != MusicAudioObject && !MusicAudioObject.IsPlaying())
            MusicAudioObject.Play(0.0f);
    }

    private bool IsSoundPlaying(string inSoundFileName, string path)
    {
        // The same audio ID that PlaySound used: the bare name in battle, else path plus file name.
        if (Singleton<BattleInfo>.Instance.inBattle && TELRIRELMainController.Instance != null)
        {
            return AudioController.IsPlaying(inSoundFileName);
        }
        return AudioController.IsPlaying(path + inSoundFileName);
    }

    public bool IsPlaySoundUI(string inSoundFileName)
    {
        return this.IsSoundPlaying(inSoundFileName, UIFolderPath);
    }

    public bool IsPlaySoundVoice(string inSoundFileName)
    {
        return IsSoundPlaying(inSoundFileName, VoiceFolderPath);
    }

    /// <summary>
    /// Always builds the SE path-form ID, whatever the battle state.
    /// </summary>
    public bool IsPlaySoundSE(string inSoundFileName)
    {
        string name = SEFolderPath + inSoundFileName;
        return AudioController.IsPlaying(name);
    }

    /// <summary>
    /// Shared play path for every sound kind: it resolves the ID, registers the clip on first use,
    /// then plays it at the given volume and delay and parents the returned object under this
    /// manager. An empty name returns null.
    /// </summary>
    public AudioObject PlaySound(string inSoundFileName, string path, string categoryName, float inDelay, bool loop, int maxInstanceCount, float volume)
    {
        if (string.IsNullOrEmpty(inSoundFileName))
        {
            return null;
        }

        AudioItem item = null;
        string filename = string.Empty;
        // In battle with TELRIRELMainController present, the audio ID is the bare file name. Otherwise
        // it is folder path plus file name, and play and stop calls must use the same form.
        if (Singleton<BattleInfo>.Instance.inBattle && TELRIRELMainController.Instance != null)
        {
            filename = inSoundFileName;
            item = this._CheckAudio(categoryName, filename, path);
        }
        else
        {
            // fullPathTemp is a reused buffer, so it is cleared before each path-form ID is built.
            fullPathTemp.Clear();
            fullPathTemp.Append(path);
            fullPathTemp.Append(inSoundFileName);
            filename = fullPathTemp.ToString();
            item = this._CheckAudio(categoryName, filename);
        }

        if (item != null)
        {
            // A count of zero or less keeps the item's current limit, which is what PlaySoundUI's
            // 0 does.
            if (maxInstanceCount > 0)
            {
                item.MaxInstanceCount = maxInstanceCount;
            }
            item.Loop = loop ? AudioItem.LoopMode.LoopSubitem : AudioItem.LoopMode.DoNotLoop;
        }

        AudioObject audioObject = AudioController.Play(filename, volume, inDelay, 0f);
        if (audioObject != null)
        {
            audioObject.transform.parent = this.transform;
        }
        return audioObject;
    }

    public AudioObject PlaySoundSE(string inSoundFileName, float inDelay, bool loop)
    {
        return this.PlaySound(inSoundFileName, SEFolderPath, "SE", inDelay, loop, 5, 1.0f);
    }

    public void PlaySoundSE(string inSoundFileName, float inDelay = 0)
    {
        this.PlaySound(inSoundFileName, SEFolderPath, "SE", inDelay, false, 5, 1.0f);
    }
    
    public void PlaySoundCrossSE(string inSoundFileName, float inDelay = 0)
    {
        this.PlaySound(inSoundFileName, SEFolderPath, "SE", inDelay, false, 5, 1.0f);
    }
    
    public AudioObject PlayVoice(string inSoundFileName, float inDelay = 0, bool loop = false)
    {
        return this.PlaySound(inSoundFileName, VoiceFolderPath, "voice", inDelay, loop, 5, 1.0f);
    }

    public AudioObject PlaySoundVoice(string inSoundFileName, float inDelay = 0)
    {
        return this.PlaySound(inSoundFileName, VoiceFolderPath, "voice", inDelay, false, 5, 1.0f);
    }

    public AudioObject PlaySoundUI(string inSoundFileName, float inDelay = 0, bool loop = false)
    {
        return this.PlaySound(inSoundFileName, UIFolderPath, "UI", inDelay, loop, 0, 1.0f);
    }
    
    /// <summary>
    /// Loads from the voice folder but plays in the "system" category, which follows voiceVolume
    /// and is the one category the fade below leaves untouched.
    /// </summary>
    public AudioObject PlaySoundSystemVoice(string inSoundFileName, float inDelay = 0)
    {
        AudioObject audioObject = this.PlaySound(inSoundFileName, VoiceFolderPath, "system", inDelay, false, 5, 1.0f);
        FadeNonSystemSound(inSoundFileName, inDelay);
        return audioObject;
    }

    /// <summary>
    /// If a fade coroutine is already running it is told to stop, and a fresh one is started for
    /// the new voice.
    /// </summary>
    void FadeNonSystemSound(string inSoundFileName, float inDelay = 0)
    {
        if(systemCoroutine) reopenCoroutine = true;
        StartCoroutine(_FadeNonSystemSound(inSoundFileName, inDelay));
    }

    void ResetNonSystemSound() {
        AudioController.SetCategoryVolume("Music", Singleton<Option>.Instance.bgmVolume);
        AudioController.SetCategoryVolume("voice", Singleton<Option>.Instance.voiceVolume);
        AudioController.SetCategoryVolume("SE", Singleton<Option>.Instance.seVolume);
        AudioController.SetCategoryVolume("LoopBuffSE", Singleton<Option>.Instance.seVolume * buffSEfadeVolum);
        AudioController.SetCategoryVolume("UI", Singleton<Option>.Instance.seVolume);
    }

    /// <summary>
    /// After the optional delay it scales Music, voice, SE, LoopBuffSE and UI by fadeVol, waits
    /// while the voice-folder ID of the named sound is still playing, then restores the Option
    /// volumes.
    /// </summary>
    IEnumerator _FadeNonSystemSound(string inSoundFileName, float inDelay = 0)
    {
        systemCoroutine = true;

        if (inDelay > 0)
        {
            // In battle the delay counts down scaled by PauseController's TimeFlowSpeed, so a
            // slowed battle stretches it; outside battle it uses plain frame time.
            float timer = inDelay;
            while (timer > 0)
            {
                if (Singleton<BattleInfo>.Instance.inBattle)
                    timer -= Time.deltaTime * PauseController.Instance.TimeFlowSpeed;
                else
                    timer -= Time.deltaTime;

                yield return null;

                // A newer call asked this one to end; nothing has been lowered yet during the
                // delay, so it exits without restoring.
                if (reopenCoroutine) {
                    reopenCoroutine = false;
                    yield break;
                }
            }
        }
        
        AudioController.SetCategoryVolume("Music", Singleton<Option>.Instance.bgmVolume * fadeVol);
        AudioController.SetCategoryVolume("voice", Singleton<Option>.Instance.voiceVolume * fadeVol);
        AudioController.SetCategoryVolume("SE", Singleton<Option>.Instance.seVolume * fadeVol);
        AudioController.SetCategoryVolume("LoopBuffSE", Singleton<Option>.Instance.seVolume * buffSEfadeVolum * fadeVol);
        AudioController.SetCategoryVolume("UI", Singleton<Option>.Instance.seVolume * fadeVol);

        while (IsPlaySoundVoice(inSoundFileName))
        {
            yield return null;
            // Exiting here restores the volumes first; the newer coroutine lowers them again when
            // its own delay ends.
            if (reopenCoroutine)
            {
                reopenCoroutine = false;
                ResetNonSystemSound();
                yield break;
            }
        }

        ResetNonSystemSound();
        systemCoroutine = false;
    }

    /// <summary>
    /// Uses the same ID form as PlaySound: the bare name in battle and path plus name elsewhere.
    /// </summary>
    public void StopSound(string inSoundFileName, string path, float fadeOutLength = 0)
    {
        if (string.IsNullOrEmpty(inSoundFileName))
        {
            return;
        }

        if (Singleton<BattleInfo>.Instance.inBattle && TELRIRELMainController.Instance)
        {
            // it seems that the name of the object stored and the name of the file is the same, so just keep it
            AudioController.Stop(inSoundFileName, fadeOutLength);
        }
        else
        {
            string s = path + inSoundFileName;
            AudioController.Stop(s, fadeOutLength);
        }
    }
    //渐出时间缺省=0，设为时间则渐出
    public void StopSE(string inSoundFileName, float fadeOutLength = 0)
    {
        if (string.IsNullOrEmpty(inSoundFileName))
        {
            return;
        }

        if (Singleton<BattleInfo>.Instance.inBattle && TELRIRELMainController.Instance)
        {
            // it seems that the name of the object stored and the name of the file is the same, so just keep it
            AudioController.Stop(inSoundFileName, fadeOutLength);
        }
        else
        {
            string s = SEFolderPath + inSoundFileName;
            AudioController.Stop(s, fadeOutLength);
        }
    }
    public void StopUI(string fileName, float fadeOutLength = 0f)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return;
        }

        StopSound(fileName, UIFolderPath, fadeOutLength);
    }

    /// <summary>
    /// Buffer reused by PlaySound to build the path-form audio ID.
    /// </summary>
    private MString fullPathTemp = new MString(64, 64);
    #region
    /// <summary>
    /// In battle the clip comes from TELRIRELMainController's loader, with name and folder passed
    /// separately; otherwise it is loaded by the joined path.
    /// </summary>
    AudioClip _GetAudioClip(string fileName, string path)
    {
        if ((Singleton<BattleInfo>.Instance.inBattle && TELRIRELMainController.Instance != null))
        {
            return TELRIRELMainController.Instance.loader.GetSoundAsset(fileName, path) as AudioClip;
        }

        return _GetAudioClip(path + fileName);
    }

    /// <summary>
    /// Tries ReadAssetFile first and falls back to the Main loader when that gives no AudioClip; it
    /// returns null if both fail.
    /// </summary>
    AudioClip _GetAudioClip(string fileName)
    {
        AudioClip clip = ReadAssetFile.Load(fileName) as AudioClip;
        if (clip == null)
        {
            clip = Singleton<Main>.Instance.Loader.GetAsset(fileName, true) as AudioClip;
        }
        return clip;
    }
    #endregion

    #region 音量设置

    public void SetBGMVolume()
    {
        AudioController.SetCategoryVolume("Music", Singleton<Option>.Instance.bgmVolume);
    }

    /// <summary>
    /// The "system" category also follows the voice setting, so system voices scale with
    /// voiceVolume.
    /// </summary>
    public void SetVoiceVolume()
    {
        AudioController.SetCategoryVolume("voice", Singleton<Option>.Instance.voiceVolume);
        AudioController.SetCategoryVolume("system", Singleton<Option>.Instance.voiceVolume);
    }

    public void SetSEVolume()
    {
        AudioController.SetCategoryVolume("SE", Singleton<Option>.Instance.seVolume);
        AudioController.SetCategoryVolume("LoopBuffSE", Singleton<Option>.Instance.seVolume * buffSEfadeVolum);
        AudioController.SetCategoryVolume("UI", Singleton<Option>.Instance.seVolume);
    }

    /// <summary>
    /// Sets all six default categories to 0 without changing the Option values; the setters above,
    /// or an Option change, bring them back.
    /// </summary>
    public void SetVolumeSave()
    {
        
        
        AudioController.SetCategoryVolume("Music", 0.0f);
        AudioController.SetCategoryVolume("voice", 0.0f);
        AudioController.SetCategoryVolume("system", 0.0f);
        AudioController.SetCategoryVolume("SE", 0.0f);
        AudioController.SetCategoryVolume("LoopBuffSE", 0f);
        AudioController.SetCategoryVolume("UI", 0.0f);
    }
    #endregion

    /// <summary>
    /// Removes every active item from every category registered with AudioController, music
    /// included.
    /// </summary>
    public void ReleaseAllAudio()
    {
        for (int i = 0, count =SingletonMonoBehaviour<AudioController>.Instance.AudioCategories.Length; i < count; i++)
        {
            AudioCategory category = SingletonMonoBehaviour<AudioController>.Instance.AudioCategories[i];
            this._ReleaseAudioByCategories(category);
        }
    }

    /// <summary>
    /// Same as ReleaseAllAudio, but skips the "Music" category so its items stay registered.
    /// </summary>
    public void ReleaseAudioNoMusic()
    {
        for (int i = 0, count = SingletonMonoBehaviour<AudioController>.Instance.AudioCategories.Length; i < count; i++)
        {
            AudioCategory category = SingletonMonoBehaviour<AudioController>.Instance.AudioCategories[i];
            if (category.Name != "Music")
            {
                this._ReleaseAudioByCategories(category);
            }
        }
    }

    private void _ReleaseAudioByCategories(AudioCategory category)
    {
        if (category.AudioItems == null)
        {
            return;
        }

        for (int i = 0; i < category.AudioItems.size; i++)
        {
            AudioItem item = category.AudioItems.buffer[i];
            if (item == null)
                continue;
            if (item.Actived == false)
                continue;

            // Passes the item together with its index in the buffer; a false result is only
            // logged.
            bool result = AudioController.RemoveAudioItem(item, i);
            if (result == false)
            {
                Debug.Log("Release Audio Error " + item.Name);
            }
        }
    }

    #region Fade Buff SE
    /// <summary>
    /// Fade factor for LoopBuffSE in the range 0 to 1, and its state flags, advanced by Update at
    /// buffSEfadeSpeed per second.
    /// </summary>
    private float buffSEfadeVolum = 1f;
    private bool fadeBuffSE;
    private bool fadeBuffSEIn;
    private const float buffSEfadeSpeed = 4f; //每秒渐变单位速度

    /// <summary>
    /// 请注意，渐出buffse
    /// </summary>
    /// <param name="value">true 更响亮一点 false 越来越小声</param>
    public void FadeBuffSE(bool value) {
        // Only starts the fade; Update then moves buffSEfadeVolum toward 1 for true or 0 for false
        // and clears the flag when it gets there.
        fadeBuffSE = true;
        fadeBuffSEIn = value;
    }
    #endregion
}
