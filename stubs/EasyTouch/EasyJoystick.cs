// Stand-in for EasyTouch's EasyJoystick: keeps its touch, area and size settings; no touch screen is read here.
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
    public Vector2 JoystickTouch;
    public bool RestrictArea;
    public float ZoneRadius;
    public float TouchSize;
    public float deadZone;
}
