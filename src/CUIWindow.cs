/*
 * Base for NGUI windows. A window opens through TweenOpen: _OnUIOpen starts its UI sound and
 * background sound at once, and when the scale tween ends, _OnUITweenEnd plays its voices and runs
 * the onOpen actions. OnClose runs the onClose actions, then TweenClose shrinks the window, stops
 * its sounds and destroys the GameObject when the tween ends. Hide turns off enabled widgets and
 * active particle and mesh objects and records them, and Show turns back on just those. While a
 * background sound plays, music is faded to BGMVolume, and the earlier level kept in m_fVolume is
 * restored on hide or close.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class CUIWindow : MonoBehaviour
{
    [HideInInspector]
    public CUIWindow m_Parent = null;

    [HideInInspector]
    public UIPanel m_Panel = null;

    [HideInInspector]
    public int Depth = 0;

    /// <summary>
    /// While true, OnClose returns at once, so the window does not close.
    /// </summary>
    [HideInInspector]
    public bool Connecting = false;

    public bool RemoveOnClose = false;

    // UI属性
    public bool TweenAnimation = true;
    /// <summary>
    /// Sound names passed to GameSoundManager; an empty string means none is played.
    /// </summary>
    public string UISound = string.Empty;
    public string UIBackgroundSound = string.Empty;
    public string UIVoice = string.Empty;
    /// <summary>
    /// Set when UISound or UIVoice first plays and never cleared, so each plays at most once per
    /// window instance.
    /// </summary>
    private bool PlayedSound = false;
    private bool PlayedVoice = false;
    /// <summary>
    /// Music volume read before this window's background sound faded music to BGMVolume; Hide and
    /// _OnUIClose fade back to it.
    /// </summary>
    private float m_fVolume = 1.0f;
    [UnityEngine.Range(0f, 1f)]
    public float BGMVolume = 1.0f;

    public bool StopParentBackgroundSound = false;

    private AudioObject UISoundPlayer = null;
    private AudioObject m_BackgroundSoundPlayer = null;
    private AudioObject UIVoicePlayer = null;
    public string[] UIRandomVoice;
    private AudioObject UIRandomVoicePlayer = null;

    [HideInInspector]
    public bool ShowMask = true;

    [HideInInspector]
    public bool ShowBackButton = true;

    [HideInInspector]
    public bool ShowTopFrame = true;

    [HideInInspector]
    public bool Has3DObject = false;

    [HideInInspector]
    public bool ShowMenu = true;

    /// <summary>
    /// Items that Hide switched off, kept so Show switches back on only those; items that were
    /// already off stay off.
    /// </summary>
    private List<UIWidget> m_uiList = new List<UIWidget>(50);
    private List<ParticleSystem> m_particleList = new List<ParticleSystem>(50);
    private List<MeshRenderer> m_meshleList = new List<MeshRenderer>(30);

    // UI开启                     
    public List<Action> onShow = new List<Action>(5);

    public List<Action> onNewWindow = new List<Action>(5);

    // UI隐藏
    public List<Action> onHide = new List<Action>(5);

    // UI创建
    public List<Action> onCreate = new List<Action>(5);

    // UI打开
    public List<Action> onOpen = new List<Action>(5);

    // UI关闭
    public List<Action> onClose = new List<Action>(5);

    // UI销毁
    public List<Action> onDestroy = new List<Action>(5);

    //UI 子窗口销毁
    public List<Action> onSubDestroy = new List<Action>(5);

    private bool m_bClosing = false;

    private ShakeController m_Shake = null;

    public bool Closing
    {
        get { return m_bClosing; }
    }

    protected void DoShake(int iMode = 3, float fFadeIn = 0.0f, float fDuration = 0.30f, float fFadeOut = 0.0f, float fAmp = 0.01f, float fFreq = 0.01f)
    {
        // The ShakeController is added on first use and then reused by all three shake helpers.
        if (m_Shake == null)
        {
            m_Shake = this.gameObject.AddComponent<ShakeController>();
        }

        m_Shake.DoShake(iMode, fFadeIn, fDuration, fFadeOut, fAmp, fFreq);
    }

    protected void ShakeLoop(int iMode = 3, float fFadeIn = 0.0f, float fDuration = 0.30f, float fFadeOut = 0.0f, float fAmp = 0.01f, float fFreq = 0.01f)
    {
        if (m_Shake == null)
        {
            m_Shake = this.gameObject.AddComponent<ShakeController>();
        }

        // DoShakeLoop takes no duration, so fDuration has no effect here.
        m_Shake.DoShakeLoop(iMode, fFadeIn, fFadeOut, fAmp, fFreq);
    }

    protected void StopShake()
    {
        if (m_Shake == null)
        {
            m_Shake = this.gameObject.AddComponent<ShakeController>();
        }

        m_Shake.StopShake();
        // The window is put back at its local origin so no shake offset remains.
        this.transform.localPosition = Vector3.zero;
    }

    public abstract void Initialize();

    public abstract string GetPath();

    public abstract bool OnUndo();

    /// <summary>
    /// Gives the repeat rhythm for a held button from a counter that grows while it is pressed. It
    /// returns false up to 100, then true on multiples of 15 (to 200), 10 (to 300), 7 (to 400), 3
    /// (to 500) and 2 (to 600), and on every count above 600. For example, 210 gives true and 200
    /// gives false, since 200 % 15 is 5.
    /// </summary>
    protected bool IsPressTimer(int counter)
    {
        if (counter > 100 && counter <= 200)
        {
            if (counter % 15 == 0)
            {
                return true;
            }
        }
        else if (counter > 200 && counter <= 300)
        {
            if (counter % 10 == 0)
            {
                return true;
            }
        }
        else if (counter > 300 && counter <= 400)
        {
            if (counter % 7 == 0)
            {
                return true;
            }
        }
        else if (counter > 400 && counter <= 500)
        {
            if (counter % 3 == 0)
            {
                return true;
            }
        }
        else if (counter > 500 && counter <= 600)
        {
            if (counter % 2 == 0)
            {
                return true;
            }
        }
        else if (counter > 600)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Coroutine to run with StartCoroutine; it checks once per frame and calls onFinished on the
    /// first frame the animation is no longer playing.
    /// </summary>
    protected IEnumerator WaitForAnimation(Animation animation, Action onFinished)
    {
        while (animation.isPlaying)
        {
            yield return null;
        }

        if (onFinished != null)
        {
            onFinished();
        }
    }
        
    private bool isTweenOpen = false;

    public bool IsTweenOpen
    {
        get { return isTweenOpen; }
        set { isTweenOpen = value; }
    }

    private bool isTweenClose = false;

    public bool IsTweenClose
    {
        get { return isTweenClose; }
        set { isTweenClose = value; }
    }

    /// <summary>
    /// True while an open or close scale tween runs; EndTweenScale acts only then.
    /// </summary>
    public bool IsTween
    {
        get { return isTweenOpen || isTweenClose; }
    }

    public virtual int GetUIDepth()
    {
        return Depth;
    }

    public virtual int GetMaskDepth()
    {
        // One below the window's depth, so a mask at this depth is drawn just under the window.
        return GetUIDepth() - 1;
    }

    public virtual void RefreshUI()
    {

    }   

    /// <summary>
    /// Runs the onShow actions first, then undoes the last Hide by turning the recorded widgets and
    /// objects back on and emptying the records; entries destroyed since then fail the Unity null
    /// checks and are skipped.
    /// </summary>
    public virtual void Show()
    {
        for (int i = 0, imax = onShow.Count; i < imax; i++)
        {
            Action RunAction = onShow[i];

            if (RunAction != null)
            {
                RunAction();
            }
        }

        for (int i = 0, imax = m_uiList.Count; i < imax; i++)
        {
            UIWidget uiWidget = m_uiList[i];

            if (uiWidget != null)
            {
                uiWidget.enabled = true;
            }
        }
        m_uiList.Clear();

        for (int i = 0, imax = m_meshleList.Count; i < imax; i++)
        {
            MeshRenderer meshRenderer = m_meshleList[i];

            if (meshRenderer != null)
            {
                meshRenderer.gameObject.SetActiveSafe(true);
            }
        }
        m_meshleList.Clear();

        for (int i = 0, imax = m_particleList.Count; i < imax; i++)
        {
            ParticleSystem particleSystem = m_particleList[i];

            if (particleSystem != null)
            {
                particleSystem.gameObject.SetActiveSafe(true);
            }
        }
        m_particleList.Clear();

        // The background sound is started again only when the sound manager is not already playing
        // it, and music is faded to BGMVolume either way.
        if (UIBackgroundSound != string.Empty)
        {
            GameSoundManager gsMgr = Singleton<GameSoundManager>.Instance;

            if (!gsMgr.IsPlaySoundUI(UIBackgroundSound))
            {
                m_BackgroundSoundPlayer = gsMgr.PlaySoundUI(UIBackgroundSound, 0.0f, true);
            }

            gsMgr.FadeMusic(1.0f, BGMVolume);
        }
    }

    /// <summary>
    /// Calls should alternate with Show: a second Hide empties the records and finds the items
    /// already off, so the next Show would restore nothing.
    /// </summary>
    public virtual void Hide()
    {
        for (int i = 0, imax = onHide.Count; i < imax; i++)
        {
            Action RunAction = onHide[i];

            if (RunAction != null)
            {
                RunAction();
            }
        }
      
        m_uiList.Clear();
        m_particleList.Clear();
        m_meshleList.Clear();

        List<ParticleSystem> particleSystemList = new List<ParticleSystem>();
        // These overloads return components on active objects only.
        this.gameObject.GetComponentsInChildren<ParticleSystem>(particleSystemList);

        List<MeshRenderer> meshRendererList = new List<MeshRenderer>();
        this.gameObject.GetComponentsInChildren<MeshRenderer>(meshRendererList);

        List<UIWidget> uiWidgetList = new List<UIWidget>();
        this.gameObject.GetComponentsInChildren<UIWidget>(uiWidgetList);
        
        for (int i = 0, imax = uiWidgetList.Count; i < imax; i++)
        {
            UIWidget uiWidget = uiWidgetList[i];

            if (uiWidget.enabled)
            {
                uiWidget.enabled = false;

                m_uiList.Add(uiWidget);
            }
        }

        // Particle objects are switched off before mesh objects. A mesh renderer under a particle
        // object switched off here is no longer active in the hierarchy, so it is not recorded,
        // and it returns when its parent is switched on.
        for (int i = 0, imax = particleSystemList.Count; i < imax; i++)
        {
            ParticleSystem particleSystem = particleSystemList[i];

            if (particleSystem.gameObject.activeInHierarchy)
            {
                particleSystem.gameObject.SetActiveSafe(false);

                m_particleList.Add(particleSystem);
            }
        }

        for (int i = 0, imax = meshRendererList.Count; i < imax; i++)
        {
            MeshRenderer meshRenderer = meshRendererList[i];

            if (meshRenderer.gameObject.activeInHierarchy)
            {
                meshRenderer.gameObject.SetActiveSafe(false);

                m_meshleList.Add(meshRenderer);
            }
        }

        if (m_BackgroundSoundPlayer != null)
        {
            m_BackgroundSoundPlayer.Stop();
            m_BackgroundSoundPlayer = null;

            // Music returns to the level saved before the background sound changed it.
            Singleton<GameSoundManager>.Instance.FadeMusic(1.0f, m_fVolume);
        }

        if (UISoundPlayer != null)
        {
            UISoundPlayer.Stop();
            UISoundPlayer = null;
        }
        
        if (UIVoicePlayer != null)
        {
            UIVoicePlayer.Stop();
            UIVoicePlayer = null;
        }

        if (UIRandomVoicePlayer != null)
        {
            UIRandomVoicePlayer.Stop();
            UIRandomVoicePlayer = null;
        }
    }

    public virtual void OnSubWindowDestroy()
    {
        if (onSubDestroy != null)
        {
            for (int i = 0, imax = onSubDestroy.Count; i < imax; i++)
            {
                Action RunAction = onSubDestroy[i];

                if (RunAction != null)
                {
                    RunAction();
                }
            }
        }
    }

    protected virtual void OnDestroy()
    {
        if (m_BackgroundSoundPlayer != null && m_BackgroundSoundPlayer.IsPlaying())
        {
            m_BackgroundSoundPlayer.Stop();
            m_BackgroundSoundPlayer = null;
        }

        for (int i = 0, imax = onDestroy.Count; i < imax; i++)
        {
            Action RunAction = onDestroy[i];

            if (RunAction != null)
            {
                RunAction();
            }
        }

        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Closing sets m_bClosing, deactivates active particle objects at once so they do not show
    /// during the shrink tween, runs the onClose actions and leaves destroying the GameObject to
    /// the end of TweenClose.
    /// </summary>
    public virtual void OnClose()
    {
        if (Connecting)
        {
            return;
        }

        m_bClosing = true;

        if (RemoveOnClose)
        {
            Singleton<CUIManager>.Instance.RemoveWindow(this);
        }

        ParticleSystem[] particleSystems = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);

        for (int i = 0, imax = particleSystems.Length; i < imax; i++)
        {
            ParticleSystem particleSystem = particleSystems[i];

            if (particleSystem.gameObject.activeInHierarchy)
            {
                particleSystem.gameObject.SetActiveSafe(false);
            }
        }

        for (int i = 0, imax = onClose.Count; i < imax; i++)
        {
            Action RunAction = onClose[i];

            if (RunAction != null)
            {
                RunAction();
            }
        }

        // When CUIManager reports no windows left and the lobby flag on MainPlayer is set, the
        // lobby joystick is unlocked and LobbyMain is called with Hide3DObject(false).
        if (Singleton<CUIManager>.Instance.getWindowCount() == 0 && Singleton<MainPlayer>.Instance._newLobbyTempControl && UILobby.Instance != null)
        {
            UILobby.Instance.UnLockJoyStick();

            if (LobbyMain.Instance != null)
            {
                LobbyMain.Instance.Hide3DObject(false);
            }
        }

        TweenClose(() =>
        {
            // Without TweenAnimation this runs at once, inside OnClose; Unity destroys the object
            // at the end of the frame.
            Destroy(this.gameObject);
        });
    }

    /// <summary>
    /// Gets or adds a TweenScale. Both tweens destroy it when they finish, so each tween starts on
    /// a fresh component without earlier finish callbacks; a finished one, destroyed at the frame's
    /// end, is not taken again.
    /// </summary>
    protected TweenScale tweenScale
    {
        get
        {
            TweenScale ts = this.gameObject.GetComponent<TweenScale>();

            if (ts == null || !ts.enabled)
            {
                ts = this.gameObject.AddComponent<TweenScale>();
            }

            return ts;
        }
    }

    /// <summary>
    /// Replays a running tween from its start with zero duration so it jumps to its end; its finish
    /// callback then clears the tween flag, runs its action and destroys the component.
    /// </summary>
    public void EndTweenScale()
    {
        if (IsTween)
        {
            TweenScale ts = this.gameObject.GetComponent<TweenScale>();

            if (ts != null)
            {
                ts.ResetToBeginning();

                ts.duration = 0.0f;
                ts.PlayForward();
            }
        }
    }

    /// <summary>
    /// Scales the window from 0 to 1 over 0.3 seconds. _OnUIOpen runs right away in both branches,
    /// so the UI and background sounds start with the tween while the voices and onOpen wait for
    /// its end.
    /// </summary>
    public void TweenOpen(Action onTweenEnd = null)
    {
        if (TweenAnimation)
        {
            isTweenOpen = true;

            var ts = tweenScale;
            ts.from = new Vector3(0, 0, 0);
            ts.to = new Vector3(1, 1, 1);
            ts.duration = 0.3f;
            ts.AddOnFinished(new EventDelegate(() =>
            {
                isTweenOpen = false;

                if (onTweenEnd != null)
                {
                    onTweenEnd();
                }

                this._OnUITweenEnd();

                Destroy(ts);
            }));
            ts.PlayForward();
        }
        else
        {
            if (onTweenEnd != null)
            {
                onTweenEnd();
            }

            this._OnUITweenEnd();
        }

        this._OnUIOpen();
    }

    public void StopBackgroundSound()
    {
        if (m_BackgroundSoundPlayer != null && m_BackgroundSoundPlayer.IsPlaying())
        {
            m_BackgroundSoundPlayer.Stop();
            m_BackgroundSoundPlayer = null;
        }
    }

    private void _OnUIOpen()
    {
        this._PlayUISound();
    }

    /// <summary>
    /// Empty arguments keep the current names, and bgm_volume is clamped to 0..1, so 1.5 becomes 1.
    /// A new UISound plays only if this window has not played one yet. Pass save_volume as false
    /// when this window has already changed the music, or m_fVolume would store that level and
    /// closing would restore to it.
    /// </summary>
    public void PlayUISound(string sound, string background_sound, string voice, float bgm_volume, bool save_volume = true)
    {
        if (sound != string.Empty)
        {
            UISound = sound;
        }

        if (background_sound != string.Empty)
        {
            UIBackgroundSound = background_sound;
        }

        if (voice != string.Empty)
        {
            UIVoice = voice;
        }

        BGMVolume = Mathf.Clamp01(bgm_volume);

        this._PlayUISound(save_volume);
    }

    /// <summary>
    /// The background sound starts only when no player is held, and the music volume is saved
    /// before FadeMusic changes it to BGMVolume.
    /// </summary>
    private void _PlayUISound(bool save_volume = true)
    {
        if (!PlayedSound && UISound != string.Empty) // 音效至播放一次
        {
            PlayedSound = true;

            GameSoundManager gsMgr = Singleton<GameSoundManager>.Instance;

            // Skipped when the sound manager already plays this sound, yet PlayedSound stays set,
            // so it is not retried.
            if (!gsMgr.IsPlaySoundUI(UISound))
            {
                UISoundPlayer = gsMgr.PlaySoundUI(UISound, 0.0f, false);
            }
        }

        if (UIBackgroundSound != string.Empty)
        {
            GameSoundManager gsMgr = Singleton<GameSoundManager>.Instance;

            if (m_BackgroundSoundPlayer == null)
            {
                m_BackgroundSoundPlayer = gsMgr.PlaySoundUI(UIBackgroundSound, 0.0f, true);
            }

            if (save_volume)
            {
                m_fVolume = gsMgr.MusicVolume;
            }

            gsMgr.FadeMusic(1.0f, BGMVolume);
        }
    }

    private void _OnUITweenEnd()
    {
        if (!PlayedVoice && UIVoice != string.Empty) // 语音至播放一次
        {
            PlayedVoice = true;

            GameSoundManager gsMgr = Singleton<GameSoundManager>.Instance;

            if (!gsMgr.IsPlaySoundVoice(UIVoice))
            {
                UIVoicePlayer = gsMgr.PlayVoice(UIVoice, 0.0f, false);
            }
        }

        // 随机语音，上次播放和下次播放会有阻断
        if (UIRandomVoice != null && UIRandomVoice.Length > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so with three names the index
            // is 0, 1 or 2; unlike UIVoice, a random voice is picked on every tween end.
            string voice = UIRandomVoice[UnityEngine.Random.Range(0, UIRandomVoice.Length)];

            GameSoundManager gsMgr = Singleton<GameSoundManager>.Instance;

            if (!gsMgr.IsPlaySoundVoice(voice))
            {
                UIRandomVoicePlayer = gsMgr.PlayVoice(voice, 0.0f, false);
            }
        }

        for (int i = 0, imax = onOpen.Count; i < imax; i++)
        {
            Action RunAction = onOpen[i];

            if (RunAction != null)
            {
                RunAction();
            }
        }
    }

    /// <summary>
    /// Scales from 1 to 0 over 0.3 seconds and runs onTweenEnd at the end, or at once without
    /// TweenAnimation; _OnUIClose runs right away, so sounds stop as the shrink begins.
    /// </summary>
    public void TweenClose(Action onTweenEnd)
    {
        if (TweenAnimation)
        {
            isTweenClose = true;

            var ts = tweenScale;
            ts.from = new Vector3(1, 1, 1);
            ts.to = new Vector3(0, 0, 0);
            ts.duration = 0.3f;
            ts.AddOnFinished(new EventDelegate(() =>
            {
                isTweenClose = false;

                if (onTweenEnd != null)
                {
                    onTweenEnd();
                }

                Destroy(ts);
            }));
            ts.PlayForward();
        }
        else
        {
            if (onTweenEnd != null)
            {
                onTweenEnd();
            }
        }

        this._OnUIClose();
    }

    private void _OnUIClose()
    {
        GameSoundManager gsMgr = Singleton<GameSoundManager>.Instance;

        // Each player is stopped only when its audioID equals "Sound/UI/" plus the window's
        // current name field, so a player started under a name that PlayUISound later replaced is
        // left playing; the random voice player is stopped without that test.
        if (UISoundPlayer != null && UISoundPlayer.audioID == ("Sound/UI/" + UISound))
        {
            UISoundPlayer.Stop();
            UISoundPlayer = null;
        }

        if (m_BackgroundSoundPlayer != null && m_BackgroundSoundPlayer.audioID == ("Sound/UI/" + UIBackgroundSound))
        {
            m_BackgroundSoundPlayer.Stop();
            m_BackgroundSoundPlayer = null;

            // Fading back to m_fVolume undoes the BGMVolume fade from _PlayUISound or Show.
            gsMgr.FadeMusic(1.0f, m_fVolume);
        }

        if (UIVoicePlayer != null && UIVoicePlayer.audioID == ("Sound/UI/" + UIVoice))
        {
            UIVoicePlayer.Stop();
            UIVoicePlayer = null;
        }

        if (UIRandomVoicePlayer != null)
        {
            UIRandomVoicePlayer.Stop();
            UIRandomVoicePlayer = null;
        }
    }
}
