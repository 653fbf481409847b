/*
 * Runs one touch quick-time event (a timed tap, repeated tap or directional slash) and exposes
 * whether it succeeded. The parent event object is attached through SetValue, and DoOnce then
 * starts the coroutine matching Type. Each coroutine waits Delay seconds, accepts input for
 * Duration seconds, clears eventPlaying and finally deactivates the GameObject. Press input is a
 * hit test of Began touches against a box around Pos2D. Slash input has SlashCheck record a drag
 * into shared fields (slashOrigin, slashEnd, slashFail, slashSucceed) and move the parent's slash
 * visuals; SlashCheckScore then consumes and resets those fields.
 */
using System.Collections;
using UnityEngine;
using MExtensions;

public class HUDQTE : MonoBehaviour
{
    public enum QTE_Type
    {
        SinglePress,
        MutiPress,
        Slash,
        Count
    }

    public HUDQTEEvent eventParent;
    public QTE_Type Type = QTE_Type.SinglePress;
    public float Duration, Delay;
    /// <summary>
    /// getTouchThisFrame is cleared at the start of every SlashCheck and PressCheck call, so it
    /// only reflects touches seen in the current frame.
    /// </summary>
    bool eventPlaying = false, isDelaying = false, getTouchThisFrame = false;
    public float checkHeight { get; private set; }
    public float checkWidth { get; private set; }

    public Vector3 Pos2D = Vector3.zero;

    public float TouchHeight = 100f;
    public float TouchWidth = 100f;
    /// <summary>
    /// Guards the division by UIScale so it happens once, whichever of Awake or SetValue runs
    /// first; with UIScale 2, TouchWidth 100 becomes 50 and checkWidth 25.
    /// </summary>
    bool touchScaled = false;

    public GameObject TouchHitPrefabs;
    public int Score { get; private set; }
    public int ScoreNeeded;
    public GameObject scoreSpriteObj;
    UITexture scoreSprite;

    public bool EventPlaying { get { return eventPlaying; } }

    /// <summary>
    /// Reads as false while the event is running. SinglePress and Slash need at least one point,
    /// MutiPress needs ScoreNeeded points, and Count or any other value never succeeds.
    /// </summary>
    public bool Succeed
    {
        get
        {
            switch (Type)
            {
                case QTE_Type.SinglePress:
                    return !EventPlaying && Score > 0;
                case QTE_Type.MutiPress:
                    return !EventPlaying && Score >= ScoreNeeded;
                case QTE_Type.Slash:
                    return !EventPlaying && Score > 0;
                default:
                    return false;
            }
        }
    }

    void Awake()
    {
        if (!touchScaled)
        {
            TouchHeight /= UIAutoResize.UIScale;
            TouchWidth /= UIAutoResize.UIScale;
            touchScaled = true;
        }
        checkHeight = TouchHeight * 0.5f;
        checkWidth = TouchWidth * 0.5f;
        // Provisional position from screen centre plus local offset; SetValue replaces it with the
        // camera projection.
        Pos2D = new Vector3(HUDQTEEvent.ScreenCentre.x, HUDQTEEvent.ScreenCentre.y) + transform.localPosition;
    }

    public bool SetValue(HUDQTEEvent qteevent)
    {
        eventParent = qteevent;
        // Without a parent the QTE hides itself and returns false, since both coroutines
        // dereference eventParent.
        if (eventParent == null)
        {
            DebugFight.LogError("HUDQTE Error: cannot find HUDQTEEvent!");
            enabled = false;
            gameObject.SetActive(false);
            return false;
        }

        if (!touchScaled)
        {
            TouchHeight /= UIAutoResize.UIScale;
            TouchWidth /= UIAutoResize.UIScale;
            touchScaled = true;
        }
        checkHeight = TouchHeight * 0.5f;
        checkWidth = TouchWidth * 0.5f;
        // Pos2D is kept in screen pixels so Intersect can compare it directly with touch.position;
        // UpdatePos must be called again if the object moves.
        Pos2D = eventParent.camera2D.WorldToScreenPoint(transform.position);

        return true;
    }

    public void UpdatePos(HUDQTEEvent qteevent)
    {
        Pos2D = qteevent.camera2D.WorldToScreenPoint(transform.position);
    }

    /// <summary>
    /// A second call while an event is running starts a coroutine that exits at once because of the
    /// eventPlaying check; Count starts nothing.
    /// </summary>
    public void DoOnce()
    {
        switch (Type)
        {
            case QTE_Type.SinglePress: StartCoroutine(_PressEvent()); break;
            case QTE_Type.MutiPress: StartCoroutine(_PressEvent()); break;
            case QTE_Type.Slash: StartCoroutine(_SlashEvent()); break;
        }
    }

    public GameObject SlashObject;
    public GameObject SlashEndObject;
    public GameObject SlashSucceedTweenObject;
    bool slashSucceed = false;
    public Vector3 SlashDirection = Vector3.zero;
    bool slashFail = false;
    Vector3 slashOrigin = Vector3.zero;
    Vector3 slashEnd = Vector3.zero;
    Vector3 slashCurrPos = Vector3.zero;
    /// <summary>
    /// OutScreenPos means no slash end marker is set, which disables the reach-the-end success test
    /// in SlashCheck.
    /// </summary>
    Vector3 endPosition = HUDGameUI.OutScreenPos;
    public bool SlashDelay;
    IEnumerator _SlashEvent()
    {
        if (eventPlaying)
            yield break;
        eventPlaying = true;
        Score = 0;

        yield return null;
        eventParent.SetSlashObject(SlashObject);
        eventParent.SetSlashSucceedTweenObject(SlashSucceedTweenObject);
        endPosition = eventParent.SetSlashEndObject(SlashEndObject);
        slashSucceed = false;

        float timer = Time.time + Delay;
        isDelaying = true;
        while (Time.time < timer)
        {
            yield return null;
        }
        isDelaying = false;

        timer = Time.time + Duration;
        // Clearing the stored drag means input from before the window cannot be scored.
        slashOrigin = slashEnd = Vector3.zero;
        Singleton<GameSoundManager>.Instance.PlaySoundSE("Monster11_dead02_01", 0f);
        while (Time.time < timer)
        {
            // A finished drag that fails the direction test leaves the loop running, so the player
            // may retry until the timer ends; the first passing drag gives Score 1 and stops.
            if (SlashCheck())
            {
                if (SlashCheckScore())
                {
                    ++Score;
                    break;
                }
            }
            else
            {
                // Each frame a touch is held or moved without finishing, the parent is asked to
                // move the slash visuals back to their origin.
                if (getTouchThisFrame)
                    eventParent.MoveBackToOrig();
            }

            yield return null;
        }
        eventPlaying = false;
        // SlashDelay can be set from outside to keep the object visible after the result is
        // decided.
        while (SlashDelay)
            yield return null;
        gameObject.SetActive(false);      
    }

    /// <summary>
    /// Consumes the stored drag: unless slashSucceed is already set, origin and end are reset
    /// before judging. Example: origin (100,100), end (200,110) gives a move of (100,10), about 5.7
    /// degrees from a SlashDirection of (1,0,0), which passes the 45 degree limit if its squared
    /// length reaches sqrSmallStep.
    /// </summary>
    bool SlashCheckScore()
    {
        if (slashSucceed)
            return true;

        Vector3 slashMove = slashEnd - slashOrigin;
        Vector3 Dir = slashMove.normalized;
        slashCurrPos = slashEnd = slashOrigin = Vector3.zero;

        if (slashFail)
            return false;
        if (Dir == Vector3.zero)
            return false;
        if (slashMove.sqrMagnitude < UIAutoResize.sqrSmallStep)
            return false;

        float angle = Vector3.Angle(Dir.normalized, SlashDirection.normalized);
        if (angle > 45f)
            return false;

        return true;
    }

    bool SlashCheck()
    {
        bool endTouch = false;
        Vector3 pos = Vector3.zero;
        bool draggingTouch = false;
        float dragSpeed = 0f;
        getTouchThisFrame = false;
        // Only the first touch with a handled phase counts each frame. A Stationary touch also
        // resets the origin, so pausing mid-drag restarts the slash from that point.
        foreach (var touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Stationary)
            {
                slashCurrPos = slashOrigin = touch.position;
                slashEnd = Vector3.zero;
                slashFail = false;
                getTouchThisFrame = true;
                draggingTouch = true;
                break;
            }
            if (touch.phase == TouchPhase.Moved)
            {
                slashCurrPos = touch.position;
                pos = (slashCurrPos - slashOrigin);
                dragSpeed = touch.deltaPosition.magnitude;
                getTouchThisFrame = true;
                draggingTouch = true;
                break;
            }
            if (touch.phase == TouchPhase.Ended)
            {
                slashCurrPos = slashEnd = touch.position;
                endTouch = true;
                draggingTouch = false;
                break;
            }
        }

        Vector3 Direction = SlashDirection.normalized;
        bool reverse = false;
        // Any moved frame more than 20 degrees off the required direction marks the drag failed;
        // beyond 90 degrees the visuals are driven in the reverse direction instead.
        if (pos != Vector3.zero)
        {
            float angle = Vector3.Angle(pos.normalized, Direction);
            if (angle > 20f)
                slashFail = true;

            if (angle > 90f)
            {
                Direction = -Direction;
                reverse = true;
            }
        }

        if (draggingTouch)
        {
            // The visual advances by this frame's touch delta length only, whatever its direction;
            // reaching within 0.1 units of the end marker counts as success and finishes the drag.
            Vector3 currPos = eventParent.SetSlashObjectPos(Direction * dragSpeed, reverse);
            if (endPosition != HUDGameUI.OutScreenPos)
            {
                float dis = Vector3.Distance(endPosition, currPos);
                
                if (dis < 0.1f)
                {
                    slashSucceed = true;
                    endTouch = true;
                }
            }
        }

        return endTouch;
    }

    IEnumerator _PressEvent()
    {
        if (eventPlaying)
            yield break;
        eventPlaying = true;
        Score = 0;

        // The hit effect lives on the parent and is created once for all its QTEs, parked off
        // screen with its particle systems cached.
        if (TouchHitPrefabs != null && eventParent.TouchHit == null)
        {
            var parent = eventParent.gameObject;
            eventParent.TouchHit = NGUITools.AddChild(parent, TouchHitPrefabs);
            eventParent.TouchHit.SetActive(true);
            eventParent.TouchHit.transform.localPosition = HUDGameUI.OutScreenPos;
            eventParent.touchParticles = eventParent.TouchHit.GetComponentsInChildren<ParticleSystem>(true);
        }

        if (scoreSpriteObj != null)
        {
            if (scoreSprite == null)
                scoreSprite = scoreSpriteObj.GetComponent<UITexture>();
            if (scoreSprite != null)
                scoreSprite.fillAmount = 0f;
        }

        float timer = Time.time + Delay;
        isDelaying = true;
        while (Time.time < timer)
        {
            // Tapping a SinglePress during the delay ends the event with Score 0 and leaves the
            // object active.
            if (Type == QTE_Type.SinglePress)
            {
                if (PressCheck())
                {
                    Score = 0;
                    eventPlaying = false;
                    isDelaying = false;
                    yield break;
                }
            }
            yield return null;
        }
        isDelaying = false;

        timer = Time.time + Duration;

        while (Time.time < timer)
        {
            if (PressCheck())
            {
                ++Score;
                if (scoreSprite != null)
                    scoreSprite.fillAmount = (float)Score / (float)ScoreNeeded;
                if (Type == QTE_Type.SinglePress || Score >= ScoreNeeded)
                    break;
            }
            yield return null;
        }
        eventPlaying = false;
        gameObject.SetActive(false);       
    }

    bool Intersect(Vector3/* actually this is Screen posistion*/ point)
    {
        eventParent.SetTouchHitPos(point);
        // Axis-aligned box test: with Pos2D.x 500 and checkWidth 50, hits need x between 450 and
        // 550. The hit effect is moved to the touch before the test, so it also appears on misses.
        return MCalculations.Abs(Pos2D.x - point.x) <= checkWidth
            && MCalculations.Abs(Pos2D.y - point.y) <= checkHeight;
    }

    bool PressCheck()
    {
        bool onTouchThisFrame = false;
        getTouchThisFrame = false;
        // Several new touches in one frame are each tested until one hits.
        foreach (var touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                onTouchThisFrame = Intersect(touch.position) || onTouchThisFrame;
                getTouchThisFrame = true;
                if (onTouchThisFrame)
                    break;
            }
        }
        return onTouchThisFrame;
    }
}
