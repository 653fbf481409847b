using System;
using UnityEngine;

/// <summary>
/// Follows the first finger on the screen and tells eventHandler every frame of a gesture:
/// where it started, where it is, its state, the direction it last moved in and, on release,
/// whether it was a swipe. Positions are in GUI coordinates (origin top left, y down) and angles
/// in degrees, so 90 points down the screen and -90 up.
/// </summary>
public class Swipe : CDaemon<Swipe>
{
    /// <summary>
    /// The values from touch_began to touch_stationary mean the finger is down.
    /// </summary>
    public enum states
    {
        none = 0,
        touch_began = 1,
        touch_moved = 2,
        touch_stationary = 3,
        touch_ended = 4
    }

    public event Action<Swipe> eventHandler;

    /// <summary>
    /// A release is a swipe when the finger went at least this far (pixels) ...
    /// </summary>
    public float minSwipeDistance = 50;

    /// <summary>
    /// ... within this many seconds of touching down.
    /// </summary>
    public float maxSwipeTime = 0.5f;

    public states state = states.none;
    public Vector2 startPosition;
    public Vector2 currentPosition;
    public float angle;
    public bool swiped;
    public float swipeAngle;

    private float startTime;

    void Update()
    {
        bool pressed = false;
        Vector2 position = Vector2.zero;
        if (Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];
            pressed = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
            position = new Vector2(touch.position.x, Screen.height - touch.position.y);
        }

        swiped = false;
        if (pressed)
        {
            if (state == states.none || state == states.touch_ended)
            {
                state = states.touch_began;
                startPosition = currentPosition = position;
                startTime = Time.realtimeSinceStartup;
            }
            else
            {
                Vector2 delta = position - currentPosition;
                if (delta.sqrMagnitude > 0)
                {
                    angle = (float)Math.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
                    state = states.touch_moved;
                }
                else
                {
                    state = states.touch_stationary;
                }
                currentPosition = position;
            }
        }
        else if (state >= states.touch_began && state <= states.touch_stationary)
        {
            state = states.touch_ended;
            Vector2 move = currentPosition - startPosition;
            swipeAngle = (float)Math.Atan2(move.y, move.x) * Mathf.Rad2Deg;
            swiped = move.magnitude >= minSwipeDistance && Time.realtimeSinceStartup - startTime <= maxSwipeTime;
        }
        else
        {
            state = states.none;
        }

        if (state != states.none && eventHandler != null)
        {
            eventHandler(this);
        }
    }
}
