/*
 * Routes pointer input on the play circle. While aiming, presses and releases go to the angle
 * control and the angle follows the pointer each frame. During a dome transition a press starts
 * aiming; otherwise events go to the rotation dome.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PocketPlaycircleControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool RotatingPlaycircle { get; set; }
    Vector3 RotatingCenter;

    public bool ShooterEntered { get; set; }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Persist.PocketGameplay.AimingStarted)
        {
            Persist.PocketGameplay.AngleControlInput.OnPointerDown(eventData);
            RotatingPlaycircle = true;

            // The center keeps the press x but measures y from the vertical middle of the screen.
            RotatingCenter = new Vector2(eventData.position.x, eventData.position.y - Screen.height / 2);
            Persist.PocketRotationDome.Rotating = false;
        }
        else if (Persist.PocketRotationDome.Transition)
        {
            Persist.PocketGameplay.StartAiming();
        }
        else
        {
            Persist.PocketRotationDome.OnPointerDown(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (Persist.PocketGameplay.AimingStarted)
        {
            Persist.PocketGameplay.AngleControlInput.OnPointerUp(eventData);
            RotatingPlaycircle = false;
        }
        else
        {
            Persist.PocketRotationDome.OnPointerUp(eventData);
        }
    }

    void Update()
    {
        // The angle changes only while the angle control is rotating and a press began during
        // aiming.
        if (Persist.PocketGameplay.AngleControlInput.Rotating && RotatingPlaycircle)
        {
            Persist.PocketGameplay.AngleControlInput.AlterAngle(RotatingCenter, Persist.PocketGameplay.AngleControlInput.RotationSensitivity);
        }
    }
}
