/*
 * Marks a UI button as a step target for the NewGuide singleton and controls how it behaves while
 * a guide runs. Register, called from Start or the static AddNewGuideButton, files the button with
 * NewGuide under a type/param/value key, moves it when the key changes, and re-wires click
 * handlers when the key is unchanged and this is the current target. LockButton and UnlockButton
 * disable or restore the BoxCollider and hint, and TargetButton unlocks the button, spawns an
 * arrow and hooks click handlers. A click then removes the arrow and, through Next, advances the
 * guide. The remembered collider state and m_bLock are shared by lock, unlock and EnableButton.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewGuideButton : MonoBehaviour 
{
    /// <summary>
    /// With m_sParam and m_sValue this forms the key under which NewGuide stores and looks up this
    /// button; set in the inspector or overwritten by Register.
    /// </summary>
    public string m_sType = string.Empty;
    public string m_sParam = string.Empty;
    public string m_sValue = string.Empty;

    /// <summary>
    /// Collider state to restore on unlock. LockButton captures it only when not already locked, so
    /// a second lock does not record the disabled state; EnableButton overwrites it.
    /// </summary>
    bool m_bButtonEnable = true;
    /// <summary>
    /// When true, LockButton leaves the collider enabled while still hiding the hint and marking
    /// the button locked.
    /// </summary>
    public bool m_bUnLockCollider = false;
    BoxCollider m_ButtonCollider = null;

    /// <summary>
    /// Invoked at the end of each completed targeting, after the arrow and click handlers are in
    /// place.
    /// </summary>
    public System.Action m_fnOnTarget;
    /// <summary>
    /// Asked by TargetButton before targeting; it answers through its callback whether this button
    /// is hidden, in which case m_BeforeButton is targeted first.
    /// </summary>
    public System.Action<System.Action<bool>> m_fnCheckHide;

    public CUIHint m_cuiHint;

    public UIPanel m_ParentPanel;
    public NewGuideButton m_BeforeButton;

    /// <summary>
    /// When false, targeting adds no click handler that calls Next, so the guide must be advanced
    /// some other way, such as Skip or a direct Next call.
    /// </summary>
    bool m_bAddEvent = true;

    /// <summary>
    /// Active state to restore in Next; TargetButton records gameObject.activeSelf here before
    /// forcing the object active.
    /// </summary>
    bool m_bSelfActive = true;

    /// <summary>
    /// The flag makes the GetComponent lookup run at most once, so a missing UIDragScrollView is
    /// not searched for again.
    /// </summary>
    private bool _DragScrollViewChecked = false;
    private UIDragScrollView _DragScrollView = null;
    UIDragScrollView m_DragScrollView
    {
        get
        {
            if (!_DragScrollViewChecked)
            {
                _DragScrollViewChecked = true;
                _DragScrollView = gameObject.GetComponent<UIDragScrollView>();
            }
            return _DragScrollView;
        }
    }

    /// <summary>
    /// Reuses an existing component rather than adding a second one, and sets the event flag before
    /// registering so Register sees it. A null panel makes Register search from the parent
    /// transform.
    /// </summary>
    public static NewGuideButton AddNewGuideButton(GameObject go, string type, string param, string va, UIPanel panel = null, bool addEvent = true)
    {
        NewGuideButton btn = go.GetComponent<NewGuideButton>();
        if (btn == null)
        {
            btn = go.AddComponent<NewGuideButton>();
        }

        btn.m_bAddEvent = addEvent;

        btn.Register(type, param, va, panel);

        return btn;
    }

    /// <summary>
    /// Set by the first Register. It makes Start's later call, with the same key, take the same-key
    /// branch instead of adding the button twice, and it tells OnDestroy whether to unregister.
    /// </summary>
    bool m_bRegister = false;
    void Start()
    {
        Register();
    }

    public void Register()
    {
        Register(m_sType, m_sParam, m_sValue, m_ParentPanel);
    }

    /// <summary>
    /// First call: adds the button to NewGuide and uses the panel argument, which later calls
    /// ignore. Changed key: drops the arrow and handlers of the old key, removes it and adds the
    /// new one. Same key: re-wires click handlers only when this is the current target.
    /// </summary>
    public void Register(string type, string param, string va, UIPanel panel)
    {
        if (!m_bRegister)
        {
            m_bRegister = true;

            m_sType = type;
            m_sParam = param;
            m_sValue = va;

            m_ParentPanel = panel;
            if (m_ParentPanel == null)
            {
                m_ParentPanel = UIPanel.Find(transform.parent);
            }

            Singleton<NewGuide>.Instance.AddButton(m_sType, m_sParam, m_sValue, this);
        }
        else if (m_sType != type || m_sParam != param || m_sValue != va)
        {
            if (IsTarget())
            {
                // Passing false removes the arrow without calling NewGuide.CheckAVG.
                DestroyArrow(false);
            }

            ClearNext();
            ClearDestroyArrow();

            Singleton<NewGuide>.Instance.RemoveButton(m_sType, m_sParam, m_sValue, this);

            m_sType = type;
            m_sParam = param;
            m_sValue = va;
            Singleton<NewGuide>.Instance.AddButton(m_sType, m_sParam, m_sValue, this);
        }
        else
        {
            if (IsTarget())
            {
                // Removing before adding keeps repeated calls from stacking duplicate entries; the
                // cached EventDelegates let Remove match what was added.
                ClearNext();
                ClearDestroyArrow();
                
                if (m_Button == null)
                {
                    m_Button = gameObject.GetComponent<UIButton>();
                }
                if (m_Button != null)
                {
                    m_Button.onClick.Add(OnDestroyArrow);

                    if (m_bAddEvent)
                    {
                        m_Button.onClick.Add(OnNext);
                    }
                }
            }
        }
    }

    public void CancelAutoEvent()
    {
        m_bAddEvent = false;
    }

    public void LockButton()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so calls
        // reaching it after destruction return early.
        if (this == null)
        {
            return;
        }

        if (m_ButtonCollider == null)
        {
            m_ButtonCollider = gameObject.GetComponent<BoxCollider>();
        }
        // Hint hiding and m_bLock change only when a BoxCollider exists; without one, only the
        // Back handling and the visual state run.
        if (m_ButtonCollider != null)
        {
            if (!m_bLock)
            {
                m_bButtonEnable = m_ButtonCollider.enabled;
            }
            if (!m_bUnLockCollider)
            {
                m_ButtonCollider.enabled = false;
            }

            if (m_cuiHint == null)
            {
                m_cuiHint = gameObject.GetComponentInChildren<CUIHint>();
            }
            if (m_cuiHint != null)
            {
                m_cuiHint.SetHide(true, true);
            }

            m_bLock = true;
        }

        // A Back button also clears CUIManager's m_bUndo while locked; UnlockButton sets it again.
        if (m_sType == "Back" && Singleton<CUIManager>.Instance != null)
        {
            Singleton<CUIManager>.Instance.m_bUndo = false;
        }

        SetButtonState();
    }

    /// <summary>
    /// target=true forces the collider on and turns drag scrolling off so the tap reaches the
    /// button; false restores the state saved at lock. Either way the arrow is destroyed and, if
    /// this is the target, CheckAVG runs.
    /// </summary>
    public void UnlockButton(bool target = false)
    {
        if (this == null)
        {
            return;
        }

        if (m_ButtonCollider == null)
        {
            m_ButtonCollider = gameObject.GetComponent<BoxCollider>();
        }
        if (m_ButtonCollider != null)
        {
            if (target)
            {
                m_ButtonCollider.enabled = true;
            }
            else
            {
                m_ButtonCollider.enabled = m_bButtonEnable;
            }

            if (m_DragScrollView != null)
            {
                m_DragScrollView.enabled = !target;
            }

            if (m_cuiHint == null)
            {
                m_cuiHint = gameObject.GetComponentInChildren<CUIHint>();
            }
            if (m_cuiHint != null)
            {
                m_cuiHint.SetHide(false, true);
            }

            m_bLock = false;
        }

        if (m_sType == "Back" && Singleton<CUIManager>.Instance != null)
        {
            Singleton<CUIManager>.Instance.m_bUndo = true;
        }

        DestroyArrow();
        SetButtonState();
    }

    public void SetHint(CUIHint hint)
    {
        // A newly supplied hint is shown or hidden at once to match the current lock state.
        m_cuiHint = hint;
        if (m_cuiHint != null)
        {
            m_cuiHint.SetHide(m_bLock, true);
        }
    }

    /// <summary>
    /// While locked, only the remembered state changes, to be applied at the next unlock. The
    /// arrow's visibility follows the new state either way.
    /// </summary>
    public void EnableButton(bool enable)
    {
        m_bButtonEnable = enable;
        if (!m_bLock)
        {
            if (m_ButtonCollider == null)
            {
                m_ButtonCollider = gameObject.GetComponent<BoxCollider>();
            }
            if (m_ButtonCollider != null)
            {
                m_ButtonCollider.enabled = m_bButtonEnable;

                if (m_DragScrollView != null)
                {
                    m_DragScrollView.enabled = true;
                }
            }
        }

        if (m_Arrow != null)
        {
            m_Arrow.gameObject.SetActiveSafe(m_bButtonEnable);
        }

        SetButtonState();
    }

    /// <summary>
    /// Copies the collider state to the UIButton look: enabled shows Normal, disabled shows
    /// Disabled. Nothing changes if either component is missing.
    /// </summary>
    void SetButtonState()
    {
        if (m_ButtonCollider == null)
        {
            m_ButtonCollider = gameObject.GetComponent<BoxCollider>();
        }
        if (m_ButtonCollider != null)
        {
            if (m_Button == null)
            {
                m_Button = gameObject.GetComponent<UIButton>();
            }
            if (m_Button != null)
            {
                if (m_ButtonCollider.enabled)
                {
                    m_Button.state = UIButtonColor.State.Normal;
                }
                else
                {
                    m_Button.state = UIButtonColor.State.Disabled;
                }
            }
        }
    }

    public void SetActive(bool active)
    {
        m_bSelfActive = active;
    }

    /// <summary>
    /// With check set and both m_fnCheckHide and m_BeforeButton present, the hide check runs first.
    /// If it reports hidden, m_BeforeButton is targeted with an action that locks it again and
    /// retargets this button without checking, so a chain of hidden buttons is followed back to a
    /// visible one.
    /// </summary>
    public void TargetButton(bool check = true, System.Action onClick = null)
    {
        if (this == null)
        {
            return;
        }

        System.Action target = () => {
            UnlockButton(true);

            m_bSelfActive = gameObject.activeSelf;
            gameObject.SetActiveSafe(true);

            if (m_Button == null)
            {
                m_Button = gameObject.GetComponent<UIButton>();
            }
            if (m_Button != null)
            {
                if (Singleton<NewGuide>.Instance != null)
                {
                    m_Arrow = Singleton<NewGuide>.Instance.AddArrow(m_Button);
                    if (m_Arrow != null && m_ParentPanel != null)
                    {
                        UIPanel arrowPanel = m_Arrow.GetComponent<UIPanel>();
                        if (arrowPanel == null)
                        {
                            arrowPanel = m_Arrow.AddComponent<UIPanel>();
                        }
                        // Five above the parent panel's depth draws the arrow over the button's
                        // panel.
                        arrowPanel.depth = m_ParentPanel.depth + 5;
                    }
                }

                m_Button.onClick.Add(OnDestroyArrow);

                if (onClick != null)
                {
                    // The lambda clears its captured onClick after the first run, so the action
                    // fires at most once even though the delegate stays in the list.
                    m_Button.onClick.Add(new EventDelegate(() => {
                        if (onClick != null)
                        {
                            onClick();
                            onClick = null;
                        }
                    }));
                }
                else if (m_bAddEvent)
                {
                    // A supplied onClick takes the place of the automatic Next; OnNext is added
                    // only without one.
                    m_Button.onClick.Add(OnNext);
                }
            }

            if (m_fnOnTarget != null)
            {
                m_fnOnTarget();
            }
        };

        if (check && m_fnCheckHide != null && m_BeforeButton != null)
        {
            m_fnCheckHide((hide) => {
                if (hide)
                {
                    m_BeforeButton.TargetButton(true, () => {
                        m_BeforeButton.LockButton();
                        TargetButton(false);
                    });
                }
                else
                {
                    target();
                }
            });
        }
        else
        {
            target();
        }
    }

    /// <summary>
    /// True from LockButton until the next UnlockButton, for buttons that have a BoxCollider.
    /// </summary>
    bool m_bLock = false;
    public bool IsLock()
    {
        return m_bLock;
    }

    public bool IsTarget()
    {
        // False when NewGuide has no instance; otherwise NewGuide decides whether this key belongs
        // to the current step.
        if (Singleton<NewGuide>.Instance != null)
        {
            return Singleton<NewGuide>.Instance.IsCurTargetButton(m_sType, m_sParam, m_sValue);
        }
        return false;
    }

    public void Skip()
    {
        // Acts like a click: the arrow is removed, then Next, which acts only while this button is
        // the target.
        DestroyArrow();
        Next();
    }

    UIButton m_Button;
    EventDelegate m_fnNext;
    /// <summary>
    /// Created once and reused so onClick.Remove finds the same delegate that was added.
    /// </summary>
    EventDelegate OnNext
    {
        get
        {
            if (m_fnNext == null)
            {
                m_fnNext = new EventDelegate(Next);
            }
            return m_fnNext;
        }
    }
    public void Next()
    {
        // Advances NewGuide, detaches the Next handler and restores the active state recorded by
        // TargetButton; ignored when this is not the target.
        if (IsTarget())
        {
            Singleton<NewGuide>.Instance.NextStep();

            ClearNext();

            gameObject.SetActiveSafe(m_bSelfActive);
        }
    }

    void ClearNext()
    {
        if (m_Button != null)
        {
            m_Button.onClick.Remove(OnNext);
        }
    }

    GameObject m_Arrow;
    /// <summary>
    /// Same as the parameterless overload except that avg=false skips CheckAVG.
    /// </summary>
    void DestroyArrow(bool avg)
    {
        if (m_Arrow != null)
        {
            Destroy(m_Arrow);
        }

        if (avg && IsTarget())
        {
            Singleton<NewGuide>.Instance.CheckAVG();
        }

        ClearDestroyArrow();
    }

    EventDelegate m_fnDestroyArrow;
    EventDelegate OnDestroyArrow
    {
        get
        {
            if (m_fnDestroyArrow == null)
            {
                m_fnDestroyArrow = new EventDelegate(() => {
                    DestroyArrow();
                });
            }
            return m_fnDestroyArrow;
        }
    }
    /// <summary>
    /// Destroys the arrow, runs CheckAVG while still the target, and detaches OnDestroyArrow so it
    /// runs once per targeting.
    /// </summary>
    void DestroyArrow()
    {
        if (m_Arrow != null)
        {
            Destroy(m_Arrow);
        }

        if (IsTarget())
        {
            Singleton<NewGuide>.Instance.CheckAVG();
        }

        ClearDestroyArrow();
    }

    void ClearDestroyArrow()
    {
        if (m_Button != null)
        {
            m_Button.onClick.Remove(OnDestroyArrow);
        }
    }

    void OnDestroy()
    {
        if (this == null)
        {
            return;
        }

        // Unregisters only a button that Register added, and only while NewGuide still has an
        // instance.
        if (m_bRegister && Singleton<NewGuide>.Instance != null)
        {
            Singleton<NewGuide>.Instance.RemoveButton(m_sType, m_sParam, m_sValue, this);
        }
    }
}
