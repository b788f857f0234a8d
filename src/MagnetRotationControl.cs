/*
 * Rotates the camera pivot about the vertical axis, either by a pointer drag around the screen
 * centre or by keyboard input. A pointer-down outside the UI sets Rotating and stops play-circle
 * rotation, and Update then turns the pivot each frame until pointer-up. Both paths refresh the
 * aiming helper while it is extending.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MagnetRotationControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float RotationSensitivity = 1;
    public Camera PrimaryCamera;
    public Transform PrimaryCameraPivot;
    private Vector2 OriginalMousePosition;
    public bool Rotating { get; set; }
    public bool Transition { get; set; }

    private void Update()
    {
        if (Rotating)
        {
            RotateCameraAngle();
        }
    }

    private void RotateCameraAngle()
    {
        Vector2 CurrentMousePosition = Input.mousePosition;
        // Signed angle from the current to the previous pointer direction about the screen centre.
        // A pointer moving 30° counterclockwise gives -30, which rotates the pivot by +30 ×
        // sensitivity.
        float SweptAngle = Vector2.SignedAngle((CurrentMousePosition - new Vector2(Screen.width / 2, Screen.height / 2)).normalized, (OriginalMousePosition - new Vector2(Screen.width / 2, Screen.height / 2)).normalized);
        // Jumps over 45° (for example, near the centre) only move the reference point, so the
        // camera does not snap.
        if(Mathf.Abs(SweptAngle) > 45)
        {
            OriginalMousePosition = CurrentMousePosition;
            return;
        }
        PrimaryCameraPivot.Rotate(new Vector3(0, -SweptAngle * RotationSensitivity, 0));
        OriginalMousePosition = CurrentMousePosition;
        if (Persist.MagnetGameplay.AngleControlInput.Extending)
        {
            Persist.MagnetGameplay.AngleControlInput.ExtendAngleHelper();
        }
    }

    /// <summary>
    /// Ignored while the component is disabled. Unlike the drag path, this path also repositions
    /// the color-blind indicators.
    /// </summary>
    public void RotateCameraAngleKeyboard(float AngleInput)
    {
        if (!enabled)
        {
            return;
        }
        PrimaryCameraPivot.Rotate(new Vector3(0, AngleInput, 0));
        if (Persist.MagnetGameplay.AngleControlInput.Extending)
        {
            Persist.MagnetGameplay.AngleControlInput.ExtendAngleHelper();
        }
        if (Persist.MagnetGameplay.MagnetPlaygroundStartControl.ColorBlind)
        {
            for (int a = 0; a < Persist.MagnetGameplay.ActiveMarblesList.Count; a++)
            {
                Persist.MagnetGameplay.ActiveMarblesList[a].PositionIndicator();
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.pointerEnter != null)
        {
            // Layer 5 is Unity's built-in UI layer, so a press on a UI element does not start
            // rotation.
            if (eventData.pointerEnter.layer == 5)
            {
                return;
            }
        }
        OriginalMousePosition = Input.mousePosition;
        Rotating = true;
        Persist.MagnetPlaycircle.RotatingPlaycircle = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Rotating = false;
    }
}
