using UnityEngine;

/// <summary>
/// Joins EasyTouch's joystick, which reads the finger, to the two NGUI sprites the player sees:
/// the background ring and the thumb, which moves inside it by the joystick's push. The push is
/// the touch offset over the zone radius, 0 inside the dead zone and at most 1 at the rim.
/// </summary>
public class EasyJoystickAdapter : MonoBehaviour
{
    public EasyJoystick JoystickControl;
    public UISprite JoystickSprite;
    public UISprite JoystickSpriteBG;

    /// <summary>
    /// A push below this share of the full one is a little amount (walking rather than running).
    /// </summary>
    public float littleAmountLimit = 0.5f;

    private Vector2 m_vMove = Vector2.zero;

    /// <summary>
    /// The push read in the last Update, until ResetMove clears it.
    /// </summary>
    public Vector2 GetMove()
    {
        return m_vMove;
    }

    public bool getMoving
    {
        get { return m_vMove != Vector2.zero; }
    }

    public bool littleAmount
    {
        get { return m_vMove.magnitude < littleAmountLimit; }
    }

    public void ResetMove()
    {
        m_vMove = Vector2.zero;
    }

    /// <summary>
    /// Sizes the ring to the joystick's zone and the thumb to its touch size, and centres the thumb.
    /// </summary>
    public void SetupJoystick()
    {
        if (JoystickControl != null)
        {
            int zone = Mathf.RoundToInt(JoystickControl.ZoneRadius * 2);
            int touch = Mathf.RoundToInt(JoystickControl.TouchSize);
            if (zone > 0)
                JoystickSpriteBG.SetDimensions(zone, zone);
            if (touch > 0)
                JoystickSprite.SetDimensions(touch, touch);
        }
        ResetMove();
        JoystickSprite.transform.localPosition = JoystickSpriteBG.transform.localPosition;
    }

    public void SetJoystickAlpha(float alpha)
    {
        JoystickSprite.alpha = alpha;
        JoystickSpriteBG.alpha = alpha;
    }

    /// <summary>
    /// A disabled adapter reads no push and keeps none.
    /// </summary>
    public void SetEnable(bool enable)
    {
        enabled = enable;
        if (!enable)
            ResetMove();
    }

    void Update()
    {
        if (JoystickControl == null || JoystickControl.ZoneRadius <= 0)
            return;

        Vector2 touch = JoystickControl.JoystickTouch;
        if (touch.magnitude <= JoystickControl.deadZone)
            m_vMove = Vector2.zero;
        else
        {
            m_vMove = touch / JoystickControl.ZoneRadius;
            if (m_vMove.magnitude > 1f)
                m_vMove = m_vMove.normalized;
        }

        JoystickSprite.transform.localPosition = JoystickSpriteBG.transform.localPosition
            + new Vector3(m_vMove.x, m_vMove.y, 0f) * JoystickControl.ZoneRadius;
    }
}
