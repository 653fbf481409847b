/*
 * Shows short on-screen messages in one of two layouts, a compact one using Label and a large one
 * using Label2, sharing a single background. Start adds a TweenAlpha to each widget at alpha 0,
 * and every show or hide plays those tweens in NGUI's reverse or forward direction. Each show
 * cancels any pending hide and schedules its own, so the newest message always gets its full time
 * on screen. ShowMessage and ShowMessage2 rely on Start having run and on Background, Label and
 * Label2 all being assigned, since they use the tweens without null checks.
 */
using UnityEngine;

public class HUDMessageBar : MonoBehaviour
{
    public UISprite Background;	// Reference to the message bar background widget
    public UILabel Label;		// Reference to the message bar label
    public UILabel Label2;

    private TweenAlpha m_pBGAlpha;	// Track alpha tween of the message bar background widget
    private TweenAlpha m_pLabelAlpha;	// Track alpha tween of the message bar label
    private TweenAlpha m_pLabel2Alpha;

    // Use this for initialization
    private void Start()
    {
        // Add hidden alpha tweens to the background and label widgets
        if (Background != null)
        {
            m_pBGAlpha = Background.gameObject.AddComponent<TweenAlpha>();

            // Duration 0 with value 0 means the widget starts fully transparent; Play(false) later
            // runs the tween backward from to (0) toward from (1), which fades it in.
            m_pBGAlpha.duration = 0.0f;
            m_pBGAlpha.from = 1.0f;
            m_pBGAlpha.to = 0.0f;
            m_pBGAlpha.style = UITweener.Style.Once;
            m_pBGAlpha.value = 0.0f;
        }

        if (Label != null)
        {
            m_pLabelAlpha = Label.gameObject.AddComponent<TweenAlpha>();

            m_pLabelAlpha.duration = 0.0f;
            m_pLabelAlpha.from = 1.0f;
            m_pLabelAlpha.to = 0.0f;
            m_pLabelAlpha.style = UITweener.Style.Once;
            m_pLabelAlpha.value = 0.0f;
        }

        if (Label2 != null)
        {
            m_pLabel2Alpha = Label2.gameObject.AddComponent<TweenAlpha>();

            m_pLabel2Alpha.duration = 0.0f;
            m_pLabel2Alpha.from = 1.0f;
            m_pLabel2Alpha.to = 0.0f;
            m_pLabel2Alpha.style = UITweener.Style.Once;
            m_pLabel2Alpha.value = 0.0f;
        }
    }

    private void OnDestroy()
    {
        CancelInvoke();
        MRelease.ClearAllObjectPoint(this);
    }

    // Am I visible?
    public bool IsShowing
    {
        // Only the background and Label are checked, so a Label2 message counts as showing through
        // its background alpha.
        get { return (m_pBGAlpha != null && m_pLabelAlpha != null) && (m_pBGAlpha.value > 0.0f || m_pLabelAlpha.value > 0.0f); }
    }

    // Show a message
    public void ShowMessage(string text, float fDuration, int iQuality, float maxDuration = 5.0f)
    {
        // Messages that are null, empty or a single space are ignored, and any message already on
        // screen stays as it is.
        if (text == null || text == string.Empty || text == " ") return;
        if (!Label.gameObject.activeSelf)
        {
            Label.gameObject.SetActive(true);
            Label2.gameObject.SetActive(false);
            // The compact layout is applied only when switching away from the Label2 layout, which
            // resizes the shared background.
            if (Background != null)
            {
                Background.width = 466;
                Background.height = 78;
            }
        }

        Label.text = text;

        if (iQuality >= 0)
        {
            // Quality 3 reads gradient index 2; a negative quality leaves the current gradient
            // unchanged.
            int index = iQuality - 1;
            Label.gradientTop = Scene3D.Scene3DInstance.GameUI.GetLabelTopColor(index);
            Label.gradientBottom = Scene3D.Scene3DInstance.GameUI.GetLabelBottomColor(index);
        }

        m_pBGAlpha.duration = 0.5f;
        m_pBGAlpha.Play(false);

        m_pLabelAlpha.duration = 0.5f;
        m_pLabelAlpha.Play(false);

        // For example, 0.3 becomes 1 second and 8 becomes 5 with the default maximum.
        fDuration = Mathf.Clamp(fDuration, 1.0f, maxDuration);

        // This also cancels a pending HideMessage2, so a compact message replaces a large one
        // without being faded out early.
        CancelInvoke();
        Invoke("HideMessage", fDuration);
    }

    // Show a message
    public void ShowMessage2(string text, float fDuration, int iQuality, float maxDuration = 5.0f)
    {
        if (text == null || text == string.Empty || text == " ") return;

        if (Background != null)
        {
            // The large size is set every time, because the compact layout may have shrunk the
            // shared background.
            Background.width = 731;
            Background.height = 122;
        }

        if (!Label2.gameObject.activeSelf)
        {
            Label2.gameObject.SetActive(true);
            Label.gameObject.SetActive(false);
        }
        Label2.text = text;

        if (iQuality >= 0)
        {
            int index = iQuality - 1;
            Label2.gradientTop = Scene3D.Scene3DInstance.GameUI.GetLabelTopColor(index);
            Label2.gradientBottom = Scene3D.Scene3DInstance.GameUI.GetLabelBottomColor(index);
        }

        m_pBGAlpha.duration = 0.5f;
        m_pBGAlpha.Play(false);

        m_pLabel2Alpha.duration = 0.5f;
        m_pLabel2Alpha.Play(false);
        fDuration = Mathf.Clamp(fDuration, 1.0f, maxDuration);

        CancelInvoke();
        Invoke("HideMessage2", fDuration);

    }

    // Hide any visible message
    private void HideMessage()
    {
        // Hiding plays forward from 1 to 0 over one second, which is twice as slow as the
        // half-second fade-in.
        m_pBGAlpha.duration = 1.0f;
        m_pBGAlpha.Play(true);

        m_pLabelAlpha.duration = 1.0f;
        m_pLabelAlpha.Play(true);
    }

    // Hide any visible message
    private void HideMessage2()
    {
        m_pBGAlpha.duration = 1.0f;
        m_pBGAlpha.Play(true);

        m_pLabel2Alpha.duration = 1.0f;
        m_pLabel2Alpha.Play(true);
    }
}
