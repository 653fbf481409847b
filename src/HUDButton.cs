/*
 * Init must run first: it creates the button's own enabling part, which also joins the per-frame
 * part list, applies the starting state and hooks OnButtonClick to the UIButton's onClick. OnPress
 * and SendOnce arm a countdown that Update lowers by the frame time. Each time the countdown
 * expires, Update calls OnButtonClick, which checks Enable on every call. Destroy, also reached
 * through OnDestroy, clears each part's actions and both lists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the battle HUD buttons. A tap runs the click actions while the button is enabled;
/// with rapid fire on, holding it repeats them every rapid-fire interval. Parts added with
/// AddCD, AddArrow and AddNewEnablingCtrl run their actions every frame.
/// </summary>
public class HUDButton : MonoBehaviour
{
    public UIButton uiButton;
    public UITexture foregroundTexture;
    public UITexture backgroundTexture;
    public UISprite foregroundSprite;
    public UISprite backgroundSprite;
    public UISprite maskSprite;

    /// <summary>
    /// The button's own enabling state; Enable and SetEnable go through it.
    /// </summary>
    public HUDButtonComponents EnablingCtrl = null;

    protected UIPanel m_ParentPanel = null;

    private List<HUDButtonComponents> m_Components = new List<HUDButtonComponents>();
    private List<System.Action> m_ClickActions = new List<System.Action>();
    /// <summary>
    /// When this is set, SetEnable tints the foreground white when enabled and gray when not.
    /// </summary>
    private bool m_bChangeColorWhenEnabling = false;

    /// <summary>
    /// Seconds between repeats; at 0 or below, holding the button never repeats, even with rapid
    /// fire on.
    /// </summary>
    private float m_fRapidFireInterval = 0f;
    private bool m_bRapidFire = false;
    /// <summary>
    /// m_bPressed arms the repeat in Update, and m_fRapidFireTimer counts the seconds left until
    /// the next one.
    /// </summary>
    private bool m_bPressed = false;
    private float m_fRapidFireTimer = 0f;

    public bool Enable
    {
        // With no enabling part, as before Init, the button counts as enabled.
        get { return EnablingCtrl == null || EnablingCtrl.Enable; }
    }

    public bool Visable
    {
        get { return gameObject.activeSelf; }
    }

    public Vector3 Position
    {
        get { return transform.position; }
    }

    public void Init(UIPanel parentPanel, bool changeColorWhenEnabling, bool enable)
    {
        m_ParentPanel = parentPanel;
        m_bChangeColorWhenEnabling = changeColorWhenEnabling;
        // EnablingCtrl must exist before SetEnable runs, or the starting state would not be
        // recorded.
        EnablingCtrl = AddNewEnablingCtrl();
        SetEnable(enable);

        // A uiButton set in the inspector is used; otherwise one on the same GameObject is looked
        // up, and with none, taps run nothing.
        if (uiButton == null)
        {
            uiButton = GetComponent<UIButton>();
        }
        if (uiButton != null)
        {
            // Each Init call adds another handler, so a second call makes every tap run the
            // actions twice.
            uiButton.onClick.Add(new EventDelegate(OnButtonClick));
        }
    }

    public HUDButtonComponents AddNewEnablingCtrl()
    {
        HUDButtonComponents ctrl = new HUDButtonComponents();
        m_Components.Add(ctrl);
        return ctrl;
    }

    public HUDButtonCD AddCD(UISlider slider, UILabel label, UITexture fgTexture, UITexture bgTexture, UISprite fgSprite, UISprite bgSprite, UISprite mask)
    {
        // The part joins the per-frame list, so Update runs its actions from then on.
        HUDButtonCD cd = new HUDButtonCD(slider, label);
        m_Components.Add(cd);
        return cd;
    }

    public HUDButtonNumber AddArrow(UILabel label)
    {
        // A null label adds no part and returns null, so callers must check the result.
        if (label == null)
        {
            return null;
        }
        HUDButtonNumber number = new HUDButtonNumber(label);
        m_Components.Add(number);
        return number;
    }

    public void AddOnClickAction(System.Action action)
    {
        m_ClickActions.Add(action);
    }

    public void RemoveClickAction(System.Action action)
    {
        // List.Remove drops only the first matching entry, so an action added twice remains once.
        m_ClickActions.Remove(action);
    }

    /// <summary>
    /// Turns rapid fire on with the given repeat interval in seconds.
    /// </summary>
    public void AddRapidFire(float interval)
    {
        // This only sets the interval and the flag; repeating starts with the next press or
        // SendOnce.
        m_fRapidFireInterval = interval;
        m_bRapidFire = true;
    }

    public void SetRapidFire(bool rapidFire)
    {
        m_bRapidFire = rapidFire;
        // Turning rapid fire off also stops a repeat already running; turning it on does not start
        // one.
        if (!rapidFire)
        {
            StopRapidFire();
        }
    }

    /// <summary>
    /// Runs the click actions once, as a tap does, and starts repeating them while rapid fire is
    /// on, until StopRapidFire.
    /// </summary>
    public void SendOnce()
    {
        OnButtonClick();
        // The repeat is armed only with rapid fire on and a positive interval, and it first fires
        // one full interval after this click. Example: with 0.2 the next click comes about 0.2 s
        // later, then every 0.2 s.
        m_bPressed = m_bRapidFire && m_fRapidFireInterval > 0f;
        m_fRapidFireTimer = m_fRapidFireInterval;
    }

    public void StopRapidFire()
    {
        m_bPressed = false;
        m_fRapidFireTimer = 0f;
    }

    public void SetEnable(bool enable)
    {
        if (EnablingCtrl != null)
        {
            EnablingCtrl.SetEnable(enable);
        }
        // The enabling state is recorded either way; only the colour depends on this flag.
        if (m_bChangeColorWhenEnabling)
        {
            SetForegroundColor(enable ? Color.white : Color.gray);
        }
    }

    public void SetChangeColorWhenEnabling(bool change)
    {
        m_bChangeColorWhenEnabling = change;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActiveSafe(active);
    }

    public void SetPosition(Vector3 localPosition)
    {
        transform.localPosition = localPosition;
    }

    public void SetForegroundColor(Color color)
    {
        if (foregroundTexture != null)
        {
            foregroundTexture.color = color;
        }
        if (foregroundSprite != null)
        {
            foregroundSprite.color = color;
        }
    }

    void OnButtonClick()
    {
        // Enable is checked on every call, so a repeat still running does nothing while the button
        // is disabled.
        if (!Enable)
        {
            return;
        }
        // Count is read on every pass, so an action added during the loop also runs this time.
        for (int i = 0; i < m_ClickActions.Count; i++)
        {
            m_ClickActions[i]();
        }
    }

    void OnPress(bool pressed)
    {
        // Release always stops the repeat, whether or not rapid fire is on.
        if (!pressed)
        {
            StopRapidFire();
        }
        else if (m_bRapidFire && m_fRapidFireInterval > 0f)
        {
            m_bPressed = true;
            m_fRapidFireTimer = m_fRapidFireInterval;
        }
    }

    protected virtual void Update()
    {
        // imax is fixed at the start, so a part added during the loop first runs on the next
        // frame.
        for (int i = 0, imax = m_Components.Count; i < imax; i++)
        {
            HUDButtonComponents component = m_Components[i];
            // A part runs while it is either enabled or visible; a part that is both disabled and
            // hidden is skipped.
            if (component.Enable || component.Visable)
            {
                component.RunActions();
            }
        }

        if (m_bPressed)
        {
            m_fRapidFireTimer -= Time.deltaTime;
            if (m_fRapidFireTimer <= 0f)
            {
                // Adding the interval instead of resetting the timer carries over the overshoot:
                // interval 0.2 with the timer at -0.05 leaves 0.15 until the next click. A single
                // long frame still fires only once.
                m_fRapidFireTimer += m_fRapidFireInterval;
                OnButtonClick();
            }
        }
    }

    /// <summary>
    /// Drops the parts and click actions.
    /// </summary>
    public void Destroy()
    {
        // EnablingCtrl itself is not reset, so Enable still reports its last state after Destroy.
        for (int i = 0, imax = m_Components.Count; i < imax; i++)
        {
            m_Components[i].ClearActions();
        }
        m_Components.Clear();
        m_ClickActions.Clear();
    }

    protected virtual void OnDestroy()
    {
        Destroy();
    }
}
