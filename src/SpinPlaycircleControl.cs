/*
 * Routes pointer input on the play circle. While aiming, presses and releases go to the angle
 * control, and while held the angle turns each frame around the current shooter's screen position.
 * Otherwise input goes to the rotation dome.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SpinPlaycircleControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public bool RotatingPlaycircle { get; set; }
    private Vector3 RotatingCenter;

    /// <summary>
    /// The shooter's screen position is captured once per press, and dome rotation is stopped so
    /// the view and the aim don't move together.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData) {
        if (Persist.SpinGameplay.AimingStarted) {
            Persist.SpinGameplay.AngleControlInput.OnPointerDown(eventData);
            RotatingPlaycircle = true;
            Persist.SpinRotationDome.Rotating = false;
            RotatingCenter = Persist.SpinRotationDome.PrimaryCamera.WorldToScreenPoint(Persist.SpinGameplay.CurrentShooter.transform.position);
        } else {
            Persist.SpinRotationDome.OnPointerDown(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (Persist.SpinGameplay.AimingStarted) {
            Persist.SpinGameplay.AngleControlInput.OnPointerUp(eventData);
            RotatingPlaycircle = false;
        }else  {
            Persist.SpinRotationDome.OnPointerUp(eventData);
        }
    }

    /// <summary>
    /// The angle changes only while both the angle control's Rotating flag and this press flag are
    /// set.
    /// </summary>
    void Update() {
        if(Persist.SpinGameplay.AngleControlInput.Rotating) {
            if(RotatingPlaycircle) {
                Persist.SpinGameplay.AngleControlInput.AlterAngle(RotatingCenter, Persist.SpinGameplay.AngleControlInput.RotationSensitivity);
            }
        }
    }
}
