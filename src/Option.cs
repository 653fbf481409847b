/*
 * Holds the game's settings as a singleton: a graphics model, power saving, volumes, per-mode
 * auto-battle switches and speeds, notification switches and a fighting-story switch. Awake loads
 * the device-wide values from PlayerPrefs, applies the frame rate, and picks a model from memory,
 * GPU support and core count when none was saved, then applies it to Unity's quality level.
 * Setters raise OnSettingChanged only on a change, and the model setter raises OnModelChanged.
 * Auto-battle values are stored per player and saved only after LoadAccountSetting has run;
 * SaveSettings writes both groups.
 */
using UnityEngine;

public class Option : Singleton<Option>
{
    /// <summary>
    /// Stored in PlayerPrefs as its int value; Count has no case in ApplyModelSettings.
    /// </summary>
    public enum Model
    {
        Undefined, // 未定义
        BestVision, // 最佳画质
        Balance, // 高画质
        Performance, // 流畅度
        Count,
    }

    /// <summary>
    /// Receives the previous model and the new one.
    /// </summary>
    public delegate void ModelCallback(Model oldModel, Model newModel);
    /// <summary>
    /// e is the setting name, the same as its property name, and value is the boxed new value.
    /// </summary>
    public delegate void SettingCallback(string e, object value);

    /// <summary>
    /// Raised by the currentModel setter after the new model's settings are applied.
    /// </summary>
    public ModelCallback OnModelChanged;
    public SettingCallback OnSettingChanged;

    /// <summary>
    /// Undefined until Awake, which loads the saved model or falls back to the device estimate.
    /// </summary>
    Model _currentModel = Model.Undefined;
    /// <summary>
    /// Recomputed from the device on every read; the result is not cached.
    /// </summary>
    public Model defaultModel
    {
        get
        {
            return EstimateDefaultModel();
        }
    }
    public Model currentModel
    {
        get
        {
            return _currentModel;
        }
        // Undefined is ignored and an equal value does nothing; otherwise the model is stored, its
        // flags and quality level applied, then listeners told.
        set
        {
            if (value == Model.Undefined)
            {
                return;
            }
            if (_currentModel != value)
            {
                Model old = _currentModel;
                _currentModel = value;
                ApplyModelSettings(value);
                if (OnModelChanged != null)
                {
                    OnModelChanged(old, value);
                }
            }
        }
    }

    /// <summary>
    /// Derived flags, written only by ApplyModelSettings and exposed read-only.
    /// </summary>
    bool _fastShader = true;
    int _textureResLevel = 1;
    bool _lightingEnabled = true;
    bool _sfxEnabled = true;

    public bool fastShader
    {
        get
        {
            return _fastShader;
        }
    }

    /// <summary>
    /// 1 for every model, since each case copies the same local value.
    /// </summary>
    public int textureResLevel
    {
        get { return _textureResLevel; }
    }

    public bool lightingEnabled
    {
        get { return _lightingEnabled; }
    }

    public bool sfxEnabled
    {
        get { return _sfxEnabled; }
    }

    bool _powerSaving = false;
    public bool powerSaving
    {
        get
        {
            return _powerSaving;
        }
        // The frame rate is applied on every assignment, even an unchanged one; only the event
        // depends on a change.
        set
        {
            bool old = _powerSaving;
            _powerSaving = value;
            SetPowerSaving(value);
            if (old != value)
            {
                OnSettingChanged("powerSaving", value);
            }
        }
    }


    /// <summary>
    /// Awake replaces this initializer with the saved value, or 0.5 when none was saved.
    /// </summary>
    float _bgmVolume = 0.5f;
    public float bgmVolume
    {
        get
        {
            return _bgmVolume;
        }
        // No clamping: any float is stored and reported.
        set
        {
            float old = _bgmVolume;
            _bgmVolume = value;
            if (old != value)
            {
                OnSettingChanged("bgmVolume", value);
            }
        }
    }

    /// <summary>
    /// After Awake an unsaved voice volume reads 0.75, the fallback in LoalSavedSettings, not this
    /// initializer.
    /// </summary>
    float _voiceVolume = 1.0f;
    public float voiceVolume
    {
        get
        {
            return _voiceVolume;
        }
        set
        {
            float old = _voiceVolume;
            _voiceVolume = value;
            if (old != value)
            {
                OnSettingChanged("voiceVolume", value);
            }
        }
    }

    float _seVolume = 0.75f;
    public float seVolume
    {
        get
        {
            return _seVolume;
        }
        set
        {
            float old = _seVolume;
            _seVolume = value;
            if (old != value)
            {
                OnSettingChanged("seVolume", value);
            }
        }
    }

    bool _autoFightingEnabled = false;
    public bool autoFightingEnabled
    {
        get
        {
            return _autoFightingEnabled;
        }
        set
        {
            bool old = _autoFightingEnabled;
            _autoFightingEnabled = value;
            if (old != value)
            {
                OnSettingChanged("autoFightingEnabled", value);
            }
        }
    }

    /// <summary>
    /// Any int is accepted; the initializer and the load fallback are both 1.
    /// </summary>
    int _autoFightingSpeed = 1;
    public int autoFightingSpeed
    {
        get
        {
            return _autoFightingSpeed;
        }
        set
        {
            int old = _autoFightingSpeed;
            _autoFightingSpeed = value;
            if (old != value)
            {
                OnSettingChanged("autoFightingSpeed", value);
            }
        }
    }

    /// <summary>
    /// From here the setters compare before assigning, so an equal value leaves the field untouched
    /// and raises nothing, the same result as the old/new pattern above.
    /// </summary>
    bool _autoAramEnabled = false;
    public bool autoAramEnabled
    {
        get { return _autoAramEnabled; }
        set
        {
            if (_autoAramEnabled != value)
            {
                _autoAramEnabled = value;
                OnSettingChanged("autoAramEnabled", value);
            }
        }
    }

    int _autoAramSpeed = 1;
    public int autoAramSpeed
    {
        get { return _autoAramSpeed; }
        set
        {
            if (_autoAramSpeed != value)
            {
                _autoAramSpeed = value;
                OnSettingChanged("autoAramSpeed", value);
            }
        }
    }

    bool _autoAramStoryEnabled = false;
    public bool autoAramStoryEnabled
    {
        get { return _autoAramStoryEnabled; }
        set
        {
            if (_autoAramStoryEnabled != value)
            {
                _autoAramStoryEnabled = value;
                OnSettingChanged("autoAramStoryEnabled", value);
            }
        }
    }

    int _autoAramStorySpeed = 1;
    public int autoAramStorySpeed
    {
        get { return _autoAramStorySpeed; }
        set
        {
            if (_autoAramStorySpeed != value)
            {
                _autoAramStorySpeed = value;
                OnSettingChanged("autoAramStorySpeed", value);
            }
        }
    }

    bool _autoWorldBossEnabled = false;
    public bool autoWorldBossEnabled
    {
        get { return _autoWorldBossEnabled; }
        set
        {
            if (_autoWorldBossEnabled != value)
            {
                _autoWorldBossEnabled = value;
                OnSettingChanged("autoWorldBossEnabled", value);
            }
        }
    }

    /// <summary>
    /// Saved under Option_WorldAutoSpeed plus the player label.
    /// </summary>
    int _autoWorldBossSpeed = 1;
    public int autoWorldBossSpeed
    {
        get { return _autoWorldBossSpeed; }
        set
        {
            if (_autoWorldBossSpeed != value)
            {
                _autoWorldBossSpeed = value;
                OnSettingChanged("autoWorldBossSpeed", value);
            }
        }
    }

    bool _autoRuneEnabled = false;
    public bool autoRuneEnabled
    {
        get { return _autoRuneEnabled; }
        set
        {
            if (_autoRuneEnabled != value)
            {
                _autoRuneEnabled = value;
                OnSettingChanged("autoRuneEnabled", value);
            }
        }
    }

    int _autoRuneSpeed = 1;
    public int autoRuneSpeed
    {
        get { return _autoRuneSpeed; }
        set
        {
            if (_autoRuneSpeed != value)
            {
                _autoRuneSpeed = value;
                OnSettingChanged("autoRuneSpeed", value);
            }
        }
    }

    /// <summary>
    /// Saved per player like the other auto-battle switches.
    /// </summary>
    bool _autoPVP4Enable = false;
    public bool autoPVP4Enable
    {
        get { return _autoPVP4Enable; }
        set
        {
            if (_autoPVP4Enable != value)
            {
                _autoPVP4Enable = value;
                OnSettingChanged("autoPVP4Enable", value);
            }
        }
    }

    int _autoPVP4Speed = 1;
    public int autoPVP4Speed
    {
        get { return _autoPVP4Speed; }
        set
        {
            if (_autoPVP4Speed != value)
            {
                _autoPVP4Speed = value;
                OnSettingChanged("autoPVP4Speed", value);
            }
        }
    }

    #region LocalNotificationSetting
    /// <summary>
    /// Notification switches default to on and are saved device-wide, not per player.
    /// </summary>
    bool _notifyStaminaGained = true;
    public bool notifyStaminaGained
    {
        get { return _notifyStaminaGained; }
        set
        {
            bool old = _notifyStaminaGained;
            _notifyStaminaGained = value;
            if (old != value)
            {
                OnSettingChanged("notifyStaminaGained", value);
            }
        }
    }
    bool _notifyStoreRefreshed = true;
    public bool notifyStoreRefreshed
    {
        get { return _notifyStoreRefreshed; }
        set
        {
            bool old = _notifyStoreRefreshed;
            _notifyStoreRefreshed = value;
            if (old != value)
            {
                OnSettingChanged("notifyStoreRefreshed", value);
            }
        }
    }
    bool _notifyStaminaFull = true;
    public bool notifyStaminaFull
    {
        get { return _notifyStaminaFull; }
        set
        {
            bool old = _notifyStaminaFull;
            _notifyStaminaFull = value;
            if (old != value)
            {
                OnSettingChanged("notifyStaminaFull", value);
            }
        }
    }
    bool _notifySkillPointFull = true;
    public bool notifySkillPointFull
    {
        get { return _notifySkillPointFull; }
        set
        {
            bool old = _notifySkillPointFull;
            _notifySkillPointFull = value;
            if (old != value)
            {
                OnSettingChanged("notifySkillPointFull", value);
            }
        }
    }
    #endregion

    /// <summary>
    /// Defaults to on and is saved device-wide under its own name.
    /// </summary>
    bool _EnableFightingStory = true;
    public bool EnableFightingStory
    {
        get { return _EnableFightingStory; }
        set
        {
            if (_EnableFightingStory != value)
            {
                _EnableFightingStory = value;
                OnSettingChanged("EnableFightingStory", value);
            }
        }
    }

    /// <summary>
    /// Saved values are loaded first so the frame rate and model reflect them. The model is applied
    /// directly, not through the setter, so OnModelChanged is not raised at startup.
    /// </summary>
    void Awake()
    {
        LoalSavedSettings();
        SetPowerSaving(_powerSaving);
        // No saved key, or a saved Undefined, falls back to the device estimate.
        if (_currentModel == Model.Undefined)
        {
            _currentModel = defaultModel;
        }
        ApplyModelSettings(_currentModel);
    }

    /// <summary>
    /// Memory comes from SystemInfo in MB. Examples: 3072 MB with GLES3 gives BestVision; 1024 MB
    /// with 4 cores gives Balance, since 1024 is not above 1024; 512 MB gives Performance whatever
    /// the core count. The initial 2048 and 4 are overwritten before use.
    /// </summary>
    Model EstimateDefaultModel()
    {
        int memory = 2048;
        bool opengles3 = true;
        int processCount = 4;
        memory = SystemInfo.systemMemorySize;
        // Only an Android device is asked; elsewhere GLES3 is taken as present.
        if (Application.platform == RuntimePlatform.Android)
        {
            opengles3 = AndroidCommonMethod.IsSupportOpenGLES3();
        }
        processCount = SystemInfo.processorCount;
        Model model = Model.Undefined;
        if (memory > 1024 && opengles3)
        {
            model = Model.BestVision;
        }
        else if (memory > 512 && processCount > 2)
        {
            model = Model.Balance;
        }
        else
        {
            model = Model.Performance;
        }
        return model;
    }

    /// <summary>
    /// Performance sets quality level 0 with lighting and effects off; Balance sets 2; BestVision
    /// sets 3 and turns fast shaders off. Any other value leaves the flags as they were and sets
    /// level 2. The level indexes the project's quality settings list.
    /// </summary>
    void ApplyModelSettings(Model value)
    {
        int textureResolutionLevel = 1;
        int qualitySettingLevel = 2;
        switch (value)
        {
            case Model.Performance:
                _fastShader = true;
                _textureResLevel = textureResolutionLevel;
                _lightingEnabled = false;
                _sfxEnabled = false;
                qualitySettingLevel = 0;
                break;
            case Model.Balance:
                _fastShader = true;
                _textureResLevel = textureResolutionLevel;
                _lightingEnabled = true;
                _sfxEnabled = true;
                qualitySettingLevel = 2;
                break;
            case Model.BestVision:
                _fastShader = false;
                _textureResLevel = textureResolutionLevel;
                _lightingEnabled = true;
                _sfxEnabled = true;
                qualitySettingLevel = 3;
                break;
        }
        QualitySettings.SetQualityLevel(qualitySettingLevel);
    }



    /// <summary>
    /// 30 fps with power saving, 60 without; called from Awake and from every powerSaving
    /// assignment.
    /// </summary>
    void SetPowerSaving(bool on)
    {
        if (on)
        {
            Application.targetFrameRate = 30;
        }
        else
        {
            Application.targetFrameRate = 60;
        }
    }

    /// <summary>
    /// Set by SetDPad and never cleared here; lets SaveSettings also save the DPad layout while an
    /// instance exists.
    /// </summary>
    bool hasDPad = false;
    public void SetDPad()
    {
        hasDPad = true;
    }

    /// <summary>
    /// Device-wide keys, used as they are.
    /// </summary>
    static readonly string BGMVolumeKey = "Option_BGM";
    static readonly string VoiceVolumeKey = "Option_Voice";
    static readonly string SEVolumeKey = "Option_SE";

    /// <summary>
    /// Auto-battle keys get PlayerUniqueLabel appended, giving one entry per player.
    /// </summary>
    static readonly string AutoFightingKey = "Option_AutoEnable";
    static readonly string AutoFightingSpeedKey = "Option_AutoSpeed";
    static readonly string AutoARAMKey = "Option_ARAMAutoEnable";
    static readonly string AutoARAMSpeedKey = "Option_ARAMAutoSpeed";
    static readonly string AutoARAMStoryKey = "Option_ARAMStoryAutoEnable";
    static readonly string AutoARAMStorySpeedKey = "Option_ARAMStoryAutoSpeed";
    static readonly string AutoRuneKey = "Option_RuneAutoEnable";
    static readonly string AutoWorldBossKey = "Option_WorldBossAutoEnable";
    static readonly string AutoWorldBossSpeedKey = "Option_WorldAutoSpeed";
    static readonly string AutoRuneSpeedKey = "Option_RuneAutoSpeed";

    static readonly string AutoPVP4Key = "Option_PVP4AutoEnable";
    static readonly string AutoPVP4SpeedKey = "Option_PVP4AutoSpeed";

    static readonly string ModelKey = "Option_ModelType";
    static readonly string PowerSavingKey = "Option_savePowerSet";
    static readonly string NotifyGettingStaminaKey = "getStaminaPush";
    static readonly string NotifyResettingStoreKey = "resetStorePush";
    static readonly string NotifyStaminaFullKey = "StaminaFullPush";
    static readonly string NotifySkillPointFullKey = "SkillPointFullPush";

    static readonly string EnableFightingStoryKey = "EnableFightingStory";


    public float detectFPS = 0;
    public int deviceMemory = 0;
    /// <summary>
    /// Until LoadAccountSetting has run the fields hold defaults, and saving them would overwrite
    /// the player's stored values.
    /// </summary>
    bool allreadyLoadAccountSetting = false;
    void SaveAccountSetting()
    {
        // Skips when the game server ID is null or empty, or when the account settings were never
        // loaded. Each bool is written as 1 or 0.
        if (string.IsNullOrEmpty(Singleton<Main>.Instance.GameServerID)) return;
        if (allreadyLoadAccountSetting == false)
        {
            return;
        }
        PlayerPrefs.SetInt(AutoFightingKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoFightingEnabled ? 1 : 0);
        PlayerPrefs.SetInt(AutoFightingSpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoFightingSpeed);

        PlayerPrefs.SetInt(AutoARAMKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoAramEnabled ? 1 : 0);
        PlayerPrefs.SetInt(AutoARAMSpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoAramSpeed);

        PlayerPrefs.SetInt(AutoARAMStoryKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoAramStoryEnabled ? 1 : 0);
        PlayerPrefs.SetInt(AutoARAMStorySpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoAramStorySpeed);

        PlayerPrefs.SetInt(AutoRuneKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoRuneEnabled ? 1 : 0);
        PlayerPrefs.SetInt(AutoRuneSpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoRuneSpeed);

        PlayerPrefs.SetInt(AutoWorldBossKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoWorldBossEnabled ? 1 : 0);
        PlayerPrefs.SetInt(AutoWorldBossSpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoWorldBossSpeed);

        PlayerPrefs.SetInt(AutoPVP4Key + Singleton<Main>.Instance.PlayerUniqueLabel, _autoPVP4Enable ? 1 : 0);
        PlayerPrefs.SetInt(AutoPVP4SpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, _autoPVP4Speed);
    }
    /// <summary>
    /// Reads straight into the fields, so no OnSettingChanged fires. Missing keys give off and
    /// speed 1, and any nonzero stored int reads as on. Until this runs, SaveSettings writes no
    /// per-player values.
    /// </summary>
    public void LoadAccountSetting()
    {
        _autoFightingEnabled = PlayerPrefs.GetInt(AutoFightingKey + Singleton<Main>.Instance.PlayerUniqueLabel, 0) == 0 ? false : true;
        _autoFightingSpeed = PlayerPrefs.GetInt(AutoFightingSpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, 1);

        _autoAramEnabled = PlayerPrefs.GetInt(AutoARAMKey + Singleton<Main>.Instance.PlayerUniqueLabel, 0) == 0 ? false : true;
        _autoAramSpeed = PlayerPrefs.GetInt(AutoARAMSpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, 1);

        _autoAramStoryEnabled = PlayerPrefs.GetInt(AutoARAMStoryKey + Singleton<Main>.Instance.PlayerUniqueLabel, 0) == 0 ? false : true;
        _autoAramStorySpeed = PlayerPrefs.GetInt(AutoARAMStorySpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, 1);

        _autoRuneEnabled = PlayerPrefs.GetInt(AutoRuneKey + Singleton<Main>.Instance.PlayerUniqueLabel, 0) == 0 ? false : true;
        _autoRuneSpeed = PlayerPrefs.GetInt(AutoRuneSpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, 1);

        _autoWorldBossEnabled = PlayerPrefs.GetInt(AutoWorldBossKey + Singleton<Main>.Instance.PlayerUniqueLabel, 0) == 0 ? false : true;
        _autoWorldBossSpeed = PlayerPrefs.GetInt(AutoWorldBossSpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, 1);

        _autoPVP4Enable = PlayerPrefs.GetInt(AutoPVP4Key + Singleton<Main>.Instance.PlayerUniqueLabel, 0) == 0 ? false : true;
        _autoPVP4Speed = PlayerPrefs.GetInt(AutoPVP4SpeedKey + Singleton<Main>.Instance.PlayerUniqueLabel, 1);

        allreadyLoadAccountSetting = true;
    }

    /// <summary>
    /// Device-wide values are written on every call; the per-player group depends on the checks in
    /// SaveAccountSetting.
    /// </summary>
    public void SaveSettings()
    {
        SaveAccountSetting();

        PlayerPrefs.SetFloat(BGMVolumeKey, _bgmVolume);
        PlayerPrefs.SetFloat(VoiceVolumeKey, _voiceVolume);
        PlayerPrefs.SetFloat(SEVolumeKey, _seVolume);
        // LoalSavedSettings casts this int back to Model.
        PlayerPrefs.SetInt(ModelKey, (int)_currentModel);
        PlayerPrefs.SetInt(PowerSavingKey, _powerSaving ? 1 : 0);
        PlayerPrefs.SetInt(NotifyGettingStaminaKey, _notifyStaminaGained ? 1 : 0);
        PlayerPrefs.SetInt(NotifyResettingStoreKey, _notifyStoreRefreshed ? 1 : 0);
        PlayerPrefs.SetInt(NotifyStaminaFullKey, _notifyStaminaFull ? 1 : 0);
        PlayerPrefs.SetInt(NotifySkillPointFullKey, _notifySkillPointFull ? 1 : 0);
        PlayerPrefs.SetInt(EnableFightingStoryKey, _EnableFightingStory ? 1 : 0);
        if (hasDPad && HUDGamepadButton.DPadInstance != null)
        {
            HUDGamepadButton.DPadInstance.SaveDPad();
        }
    }

    /// <summary>
    /// Fields are set directly, so no events fire and no frame rate or quality change happens;
    /// Awake applies those afterwards. Booleans are stored as ints, and Convert.ToInt32 turns the
    /// true and false defaults into 1 and 0.
    /// </summary>
    void LoalSavedSettings()
    {
        _bgmVolume = PlayerPrefs.GetFloat(BGMVolumeKey, 0.5f);
        _voiceVolume = PlayerPrefs.GetFloat(VoiceVolumeKey, 0.75f);
        _seVolume = PlayerPrefs.GetFloat(SEVolumeKey, 0.75f);
        // A missing key yields Undefined, which Awake replaces with the estimated model.
        _currentModel = (Model)PlayerPrefs.GetInt(ModelKey, (int)Model.Undefined);
        _powerSaving = PlayerPrefs.GetInt(PowerSavingKey, System.Convert.ToInt32(false)) != 0 ? true : false;
        _notifyStaminaGained = PlayerPrefs.GetInt(NotifyGettingStaminaKey, System.Convert.ToInt32(true)) != 0 ? true : false;
        _notifyStoreRefreshed = PlayerPrefs.GetInt(NotifyResettingStoreKey, System.Convert.ToInt32(true)) != 0 ? true : false;
        _notifyStaminaFull = PlayerPrefs.GetInt(NotifyStaminaFullKey, System.Convert.ToInt32(true)) != 0 ? true : false;
        _notifySkillPointFull = PlayerPrefs.GetInt(NotifySkillPointFullKey, System.Convert.ToInt32(true)) != 0 ? true : false;
        _EnableFightingStory = PlayerPrefs.GetInt(EnableFightingStoryKey, System.Convert.ToInt32(true)) != 0 ? true : false;
    }
}
