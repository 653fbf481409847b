/*
 * Drives a pooled visual effect made of child particle systems, legacy Animations, Animators and
 * renderers. Init fills the component arrays the other methods iterate, then works out a default
 * duration and a loop flag. Play starts every component and arms a countdown, which Update
 * decrements scaled by PlaySpeed. When a non-looping effect runs out, it either stops at once or
 * lets visible particles finish. It then detaches from its owner and FakeParentManager, and is
 * destroyed or deactivated and handed to SFXPools. OnDisable and OnEnable together resume playback
 * when a playing effect is hidden through a parent.
 */
using UnityEngine;

public class GameSFX : MonoBehaviour {
	private enum EState : int {
		None,
		Playing,
		Stop,
		StopNotImmediate
	}
	
	private EState _eState = EState.None;
	/// <summary>
	/// Every state change clears continuePlay, so Play, Stop, StopNotImmediate or Detach cancels
	/// any resume that OnDisable had armed.
	/// </summary>
	private EState eState
	{
		get { return _eState; }
		set { continuePlay = false; _eState = value; }
	}
	
	/// <summary>
	/// When true, an expired countdown calls Stop instead of StopNotImmediate.
	/// </summary>
	public bool cantStopNotImmediate;

	private AnimationHandler _Owner;
    /// <summary>
    /// Assigning a non-null owner while one is already held only logs an error; the new owner still
    /// replaces the old one.
    /// </summary>
    public AnimationHandler Owner
    {
        get { return _Owner; }
        set
        {
            if (_Owner != null && value != null) Debug.LogError("Other owner want to use GameSFX that already having Owner");
            _Owner = value;
        }
    }

	/// <summary>
	/// Lets Detach restore the Default layer only when Setlayer actually changed it; ResetLayer
	/// leaves this flag set.
	/// </summary>
	private bool setLayer = false;
    private void _Setlayer(int layer)
    {
        foreach (Renderer renderer in m_Renderers)
        {
            if (renderer == null) continue;
            renderer.gameObject.layer = layer;
        }
    }
    /// <summary>
    /// Only Player and TutorialActor change layers; any other control type leaves the renderers and
    /// setLayer untouched.
    /// </summary>
    public void Setlayer(EICtrlType eICtrlType)
    {
        switch (eICtrlType)
        {
            case EICtrlType.Player:
                _Setlayer(LayerMask.NameToLayer("PlayerSFX"));
				setLayer = true;
                break;
            case EICtrlType.TutorialActor:
                _Setlayer(LayerMask.NameToLayer("ActorSFX"));
				setLayer = true;
                break;
        }
    }
    public void ResetLayer()
    {
        _Setlayer(LayerMask.NameToLayer("Default"));
    }

    /// <summary>
    /// For a legacy Animation, only the state named after its default clip gets the new speed.
    /// </summary>
    private void ResetPlaySpeed(float speed)
    {
        foreach (ParticleSystem particle in m_ParticleSystems)
        {
            if (particle == null) continue;
            particle.playbackSpeed = speed;
        }
        foreach (Animation anim in m_Animations)
        {
            if (anim == null) continue;
            if (anim.clip == null) continue;
            if (anim[anim.clip.name] == null) continue;
            anim[anim.clip.name].speed = speed;
        }
        foreach (Animator anim in m_Animators)
        {
            if (anim == null) continue;
            anim.speed = speed;
        }
    }

    public bool m_DestoryWhenStop = false;
    [SerializeField]
    private ParticleSystem[] m_ParticleSystems = null;
    [SerializeField]
    private Animation[] m_Animations = null;
    [SerializeField]
    private Animator[] m_Animators = null;
    [SerializeField]
    private Renderer[] m_Renderers = null;
    /// <summary>
    /// lifeTime is the duration computed by Init; m_LifeTime below is the countdown that Play
    /// reloads from it and that LifeTime reports.
    /// </summary>
    [SerializeField]
    private float lifeTime = 0f;
    public bool loop = false;
    [SerializeField]
    private float m_LifeTime = 1f;
    private float _PlaySpeed = 1f;
    public float PlaySpeed
    {
        get { return _PlaySpeed; }
        set
        {
            // Negative values become 0, which freezes playback and also the countdown in Update.
            _PlaySpeed = (value < 0) ? 0 : value;
            ResetPlaySpeed(_PlaySpeed);
        }
    }

	/// <summary>
	/// One looping component is enough to make the whole effect loop, so Update never counts down
	/// and it must be stopped explicitly.
	/// </summary>
	private bool CheckLoop()
    {
        foreach (ParticleSystem particle in m_ParticleSystems)
        {
            if (particle == null) continue;
            if (particle.loop) return true;
        }
        foreach (Animation anim in m_Animations)
        {
            if (anim == null) continue;
            if (anim.clip == null) continue;
            if (anim.clip.wrapMode == WrapMode.Loop) return true;
        }
        foreach (Animator anim in m_Animators)
        {
            if (anim == null) continue;
            // Reads the wrap mode of an Animation component on the Animator's object, not of the
            // Animator's own states.
            if (anim.animation == null) continue;
            if (anim.animation.wrapMode == WrapMode.Loop) return true;
        }
        return false;
    }

	/// <summary>
	/// Takes the longest span of any child. For example, a particle with delay 0.5 and duration 2
	/// beside a 1.8 s clip gives 2.5. With no usable children the result is 0, so a non-looping
	/// effect ends on its first playing Update.
	/// </summary>
	private float CalculateLifeTime()
    {
        float ret = 0;
        foreach (ParticleSystem particle in m_ParticleSystems)
        {
            if (particle == null) continue;
            float span = particle.startDelay + particle.duration;
            if (ret < span) ret = span;
        }
        foreach (Animation anim in m_Animations)
        {
            if (anim == null) continue;
            if (anim.clip == null) continue;
            if (anim[anim.clip.name] == null) continue;
            float span = anim[anim.clip.name].length;
            if (ret < span) ret = span;
        }
        foreach (Animator anim in m_Animators)
        {
            if (anim == null) continue;
            if (anim.animation == null) continue;
            // Uses layer 0's state as it is when Init runs.
            float span = anim.GetCurrentAnimatorStateInfo(0).length;
            if (ret < span) ret = span;
        }
        return ret;
    }

    public ParticleSystem[] GetParticles()
    {
        return m_ParticleSystems;
    }
    public float LifeTime {
        get { return m_LifeTime; }
    }

	/// <summary>
	/// Includes inactive children. Turning off playOnAwake keeps pool reactivation from starting
	/// particles before Play.
	/// </summary>
	public void Init ()
    {
        m_ParticleSystems = GetComponentsInChildren<ParticleSystem>(true);
        m_Animations = GetComponentsInChildren<Animation>(true);
        m_Animators = GetComponentsInChildren<Animator>(true);
        m_Renderers = GetComponentsInChildren<Renderer>(true);
        lifeTime = CalculateLifeTime();
        loop = CheckLoop();
        foreach (ParticleSystem particle in m_ParticleSystems)
        {
            if (particle == null) continue;
            particle.playOnAwake = false;
        }
    }

    private void Update()
    {
        switch (eState)
        {
            case EState.Playing:
                if (loop) break;
                // The countdown is scaled by speed, so at PlaySpeed 2 a 2.5 s effect expires after
                // 1.25 s of real time.
                m_LifeTime -= Time.deltaTime * PlaySpeed;
                if (m_LifeTime <= 0)
                {
                    if (cantStopNotImmediate)
                        Stop();
                    else
                        StopNotImmediate();
                }
                break;
            case EState.StopNotImmediate:
                // Stays in this state while any particle system is still playing and visible to a
                // camera; otherwise the effect is released on this frame.
                bool cantStop = false;
                foreach (ParticleSystem particle in m_ParticleSystems)
                {
                    if (particle == null) continue;
                    if (particle.isPlaying && particle.renderer.isVisible)
                    {
                        cantStop = true;
                        break;
                    }
                }
                if (cantStop) break;
                _StopSFX();
                break;
        }

    }

    private void _Play()
    {
        foreach (ParticleSystem particle in m_ParticleSystems)
        {
            if (particle == null) continue;
            // Clear discards particles left from a previous run so a replay starts empty.
            particle.Clear(false);
            particle.Play(false);
        }
        foreach (Animation anim in m_Animations)
        {
            if (anim == null) continue;
            anim.Play();
        }
        foreach (Animator anim in m_Animators)
        {
            if (anim == null) continue;
            anim.enabled = true;
            anim.Play(0);
        }
    }
	/// <summary>
	/// The object is activated before the components play, speed is reapplied to every component,
	/// and the countdown restarts from the computed lifetime.
	/// </summary>
	public void Play() {
        eState = EState.Playing;
        gameObject.SetActive(true);
        ResetPlaySpeed(PlaySpeed);
        _Play();
        m_LifeTime = lifeTime;
    }

    private bool continuePlay = false;
    /// <summary>
    /// Restarts the components without touching the countdown, and only while Playing.
    /// </summary>
    public void ContinuePlay()
    {
        if (eState == EState.Playing)
            _Play();
    }

    private void _Stop()
    {
        foreach (ParticleSystem particle in m_ParticleSystems)
        {
            if (particle == null) continue;
            particle.Stop(false);
        }
        foreach (Animation anim in m_Animations)
        {
            if (anim == null) continue;
            anim.Stop();
        }
        foreach (Animator anim in m_Animators)
        {
            if (anim == null) continue;
            anim.enabled = false;
        }
    }
    /// <summary>
    /// Allowed from Playing or StopNotImmediate, so a pending soft stop can be forced to finish at
    /// once.
    /// </summary>
    public void Stop()
    {
        if (!CanStop) return;
        eState = EState.Stop;
        _Stop();
        _StopSFX();
    }
    /// <summary>
    /// Only from Playing. It halts emission and animation but keeps the object active, so Update
    /// can wait for the remaining particles.
    /// </summary>
    public void StopNotImmediate()
    {
        if (!CanStopNotImmediate) return;
        eState = EState.StopNotImmediate;
        _Stop();
    }

    /// <summary>
    /// Setting None makes later Stop and StopNotImmediate calls return early. The owner is told
    /// through ReleaseSFX before the reference is cleared.
    /// </summary>
    public void Detach()
    {
        eState = EState.None;
        FakeParentManager.Instance.Remove(this);
        if(Owner != null)
        {
            Owner.ReleaseSFX(this);
            Owner = null;
        }
        if (setLayer)
        {
            _Setlayer(LayerMask.NameToLayer("Default"));
            setLayer = false;
        }
    }

    private void _StopSFX()
    {
        // Detach runs first, so the owner and the manager drop this effect before it is destroyed
        // or pooled.
        Detach();
        if (m_DestoryWhenStop)
        {
            Destroy(gameObject);
            return;
        }
        gameObject.SetActive(false);
        SFXPools.Instance.ParentToFolder(this);
    }

    private bool CanStop
    {
        get { return eState == EState.Playing || eState == EState.StopNotImmediate; }
    }

    private bool CanStopNotImmediate
    {
        get { return eState == EState.Playing; }
    }

    private void OnEnable()
    {
        if (!continuePlay) return;
        continuePlay = false;
        _Play();
    }

    /// <summary>
    /// Arms a resume only when this object is still activeSelf, that is, hidden through a parent,
    /// and still Playing. Deactivating it directly, as _StopSFX does, arms nothing.
    /// </summary>
    private void OnDisable()
    {
        if (!gameObject.activeSelf) return;
        if (eState != EState.Playing) return;
        continuePlay = true;
    }


}
