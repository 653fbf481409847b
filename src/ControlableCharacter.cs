/*
 * Turns joystick input into a horizontal movement direction relative to the camera. The camera,
 * controller and joystick adapter are set by the constructor or Init. When the controller is a
 * PCController it is also kept in its own field, so it can block movement and receive the look
 * direction. CanUpdateControlMovement should be checked before reading UpdateControlMovement,
 * which uses joystick and camera directly.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

[System.Serializable]
public class ControlableCharacter {
    public Vector2 joystickMove;
    [SerializeField] Camera camera3D;
	[SerializeField] IController iCtrl;
	[SerializeField] PCController PCCtrl;
	[SerializeField] EasyJoystickAdapter joystick;
    public bool lastMove;

	public ControlableCharacter(IController control, Camera Camera3D, EasyJoystickAdapter Joystick) {
        Init(control, Camera3D, Joystick);
    }

    public bool isNull {
        get{
            // The interface is cast to UnityEngine.Object so the comparison uses Unity's null
            // check, which also treats destroyed objects as null.
            return camera3D == null || (UnityEngine.Object)iCtrl == null || joystick == null;
        }
    }

    public void Init(IController control, Camera Camera3D, EasyJoystickAdapter Joystick) {
        iCtrl = control;
		PCCtrl = iCtrl as PCController;
        camera3D = Camera3D;
        joystick = Joystick;
    }

    public void SetCamera(Camera Camera3D) {
			camera3D = Camera3D;
    }

    public void SetJoystick(EasyJoystickAdapter Joystick) {
			joystick = Joystick;
    }

    public bool CanUpdateControlMovement {
        get {
            if (camera3D == null || joystick == null) return false;
            if (PCCtrl != null) return PCCtrl.CanUpdateControlMovement();
            return true;
        }
    }

	public Vector3 UpdateControlMovement {
        get {
            // Records whether the previous read produced movement before joystickMove is cleared
            // for this read.
            lastMove = (joystickMove != Vector2.zero);
            joystickMove = Vector2.zero;
            if (joystick.getMoving) {
                joystickMove = joystick.GetMove();
                Vector3 rot = camera3D.transform.TransformDirection(new Vector3(joystickMove.x, 0f, joystickMove.y));
                // Dropping y keeps the direction flat when the camera is pitched. Normalizing
                // gives unit length whatever the stick deflection: stick (0, 0.5) under a level
                // forward-facing camera gives (0, 0, 1).
                rot.y = 0f;
                if (PCCtrl != null) PCCtrl.LookTarget(rot);
                return rot.normalized;
            }
            return Vector3.zero;
        }
    }
}
