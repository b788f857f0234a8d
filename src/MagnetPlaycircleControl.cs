/*
 * Routes pointer presses on the play circle. While aiming, presses go to the angle control, and
 * Update keeps changing the aim angle around the press point; otherwise they go to the rotation
 * dome.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MagnetPlaycircleControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool RotatingPlaycircle { get; set; }
	Vector3 RotatingCenter;

	public void OnPointerDown(PointerEventData eventData)
	{
		if ( Persist.MagnetGameplay.AimingStarted == true )
		{
			Persist.MagnetGameplay.AngleControlInput.OnPointerDown(eventData);
			RotatingPlaycircle = true;
			// The press point is stored with y shifted down by half the screen height, and dome
			// rotation is stopped so the two do not turn together.
			RotatingCenter = new Vector2(eventData.position.x,  eventData.position.y - Screen.height / 2);
			Persist.MagnetRotationDome.Rotating = false;
		} else {
			Persist.MagnetRotationDome.OnPointerDown(eventData);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if ( Persist.MagnetGameplay.AimingStarted == true )
		{
			Persist.MagnetGameplay.AngleControlInput.OnPointerUp(eventData);
			RotatingPlaycircle = false;
		} else {
			Persist.MagnetRotationDome.OnPointerUp(eventData);
		}
	}

	void Update()
	{
		if ( Persist.MagnetGameplay.AngleControlInput.Rotating == true && RotatingPlaycircle == true )
		{
			Persist.MagnetGameplay.AngleControlInput.AlterAngle(RotatingCenter, Persist.MagnetGameplay.AngleControlInput.RotationSensitivity);
		}
	}
}
