/*
 * Rotates the camera pivot around the vertical axis, either by pointer drags or by a given angle
 * from RotateCameraAngleKeyboard. Rotating is set by pointer down and cleared by pointer up. While
 * it is set, each frame turns the pivot by the signed angle the pointer swept around the screen
 * centre since the previous frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SpinRotationControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float RotationSensitivity = 1f;
    public Camera PrimaryCamera;
    public Transform PrimaryCameraPivot;
    public bool Rotating { get; set; }
    public bool Transition { get; set; }
    
    private Vector2 OriginalMousePosition;

    void Update()
    {
        if(Rotating)
        {
            RotateCameraAngle();
        }
    }

    void RotateCameraAngle()
    {
        Vector2 CurrentMousePosition = Input.mousePosition;
        // Example: a pointer moving 10 degrees counterclockwise around the centre gives
        // AngleDifference -10, so the pivot turns +10 times RotationSensitivity.
        float AngleDifference = Vector2.SignedAngle((CurrentMousePosition - new Vector2(Screen.width/2, Screen.height/2)).normalized, (OriginalMousePosition - new Vector2(Screen.width/2, Screen.height/2)).normalized);

        // A jump above 45 degrees in one frame, such as passing close to the centre, only resets
        // the baseline without rotating.
        if(Mathf.Abs(AngleDifference) > 45)
        {
            OriginalMousePosition = CurrentMousePosition;
            return;
        }

        PrimaryCameraPivot.Rotate(new Vector3(0, -AngleDifference * RotationSensitivity, 0));

        OriginalMousePosition = CurrentMousePosition;
    }

    public void RotateCameraAngleKeyboard(float AngleInput)
    {
        if(!this.enabled)
        {
            return;
        }

        PrimaryCameraPivot.Rotate(new Vector3(0, AngleInput, 0));

        // Number labels are repositioned after a keyboard turn, but only while the helper object
        // is active.
        if(Persist.SpinGameplay.SpinPlaygroundStartControl.NumerationHelper.gameObject.activeSelf)
        {
            Persist.SpinGameplay.SpinPlaygroundStartControl.NumerationHelper.RepositionNumerators();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses on layer 5, Unity's UI layer, start no drag; a drag that does start stops any
        // playcircle rotation.
        if(eventData.pointerEnter != null && eventData.pointerEnter.layer == 5)
        {
            return;
        }

        OriginalMousePosition = Input.mousePosition;
        Rotating = true;
        Persist.SpinPlaycircle.RotatingPlaycircle = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Rotating = false;
    }
}
