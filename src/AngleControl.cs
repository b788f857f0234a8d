/*
 * Handles aiming by drag, tap or keys. Dragging turns a 2D arrow and a 3D aiming transform by the
 * angle the pointer sweeps around a center, a tap turns the aim toward the tapped point, and keys
 * turn only the aiming transform. After each change, ExtendAngleHelper raycasts along the aim and
 * sets the helper line's length. OnPointerDown must run before AlterAngle, since it stores the
 * reference pointer position that each drag step is measured from.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AngleControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool Rotating { get; set; }

    public float RotationSensitivity = 1;

    public Transform Arrow;

    public bool Free;

    public bool Extending;
    public LineRenderer Helper;

    public float MaxExtend;
    public float MinExtend;

    public Transform AimingHelper { get; set; }

    private Vector2 OriginalMousePosition;

    private Vector3 StartingRotation;

    private float PointerDownTime;

    private int LayerMaskHelper = -577;

    public void OnPointerDown(PointerEventData eventData)
    {
        Rotating = true;
        OriginalMousePosition = Input.mousePosition;

        //Helps track user input in mobile.
        PointerDownTime = Time.unscaledTime;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Rotating = false;

        // A press shorter than 0.25 seconds counts as a tap. The tapped world point is flattened
        // to the helper's height so the aim turns only around the vertical axis.
        if (Time.unscaledTime - PointerDownTime < 0.25f)
        {

            //Code for if mouse hasn't moved.
            Vector3 AdjustedWorldPosition = eventData.pointerPressRaycast.worldPosition;
            AdjustedWorldPosition.y = AimingHelper.position.y;
            AimingHelper.LookAt(AdjustedWorldPosition);

            if (Extending)
            {
                ExtendAngleHelper();
            }
        }
    }

    public void AlterAngle (Vector2 CenterInput, float AngleMultiplier)
    {
        Vector2 CurrentMousePosition = Input.mousePosition;

        // The angle runs from the current direction back to the previous one, and the arrow is
        // rotated by its negative, so FutureAngle predicts the arrow's next z.
        float Angle = Vector2.SignedAngle((CurrentMousePosition - CenterInput).normalized, (OriginalMousePosition - CenterInput).normalized) * AngleMultiplier;

        float FutureAngle = Arrow.eulerAngles.z - Angle;

        // When not Free, z must stay outside 90 to 270, and a move into that range stops exactly
        // at the limit. For example, z=80 and Angle=-15 give FutureAngle 95, so Angle becomes -10
        // and z ends at 90.
        if (Free == false)
        {
            if (FutureAngle > 90 && FutureAngle < 270)
            {
                if (Angle < 0)
                {
                    Angle = Arrow.eulerAngles.z - 90;
                }

                else
                {
                    Angle = Arrow.eulerAngles.z - 270;
                }
            }
        }

        Arrow.Rotate(new Vector3(0, 0, -Angle));
        // The aim turns by the opposite sign around its own y, which keeps it in step with the
        // arrow's z rotation.
        AimingHelper.Rotate(new Vector3(0, Angle, 0), Space.Self);
        // Storing the current position makes the next call measure only new movement.
        OriginalMousePosition = CurrentMousePosition;

        ExtendAngleHelper();
    }

    /// <summary>
    /// Returns early when a mode's gameplay exists but its playcircle is disabled.
    /// </summary>
    public void AlterAngleKeyboard (float AngleInput)
    {
        //Validate if at least one playcircle is visible.
        if (Persist.MagnetGameplay != null)
        {
            if (Persist.MagnetPlaycircle.enabled == false)
            {
                //Break before continuing.
                return;
            }
        }

        if (Persist.PocketGameplay != null)
        {
            if (Persist.PocketPlaycircle.enabled == false)
            {
                //Break before continuing.
                return;
            }
        }

        if (Persist.SpinGameplay != null)
        {
            if (Persist.SpinPlaycircle.enabled == false)
            {
                //Break before continuing.
                return;
            }
        }

        AimingHelper.Rotate(new Vector3(0, AngleInput, 0), Space.Self);

        ExtendAngleHelper();
    }

    public void ExtendAngleHelper()
    {
        if (Extending && Helper.gameObject.activeSelf)
        {

            RaycastHit hit;

            Physics.Raycast(AimingHelper.position, AimingHelper.forward, out hit, MaxExtend, LayerMaskHelper);

            // With no hit, the collider is null and the line takes the full MaxExtend.
            if (hit.collider)
            {
                if (hit.collider.gameObject)
                {
                    // Hits on shooter marbles are ignored. Other hits are clamped, so a hit at 0.2
                    // with MinExtend 0.5 gives 0.5.
                    if (hit.collider.gameObject.name.Contains("ShooterMarble"))
                    {
                        Helper.SetPositions(new Vector3[] { Vector3.zero, new Vector3(0, 0, MaxExtend) });
                    }
                    else
                    {
                        Helper.SetPositions(new Vector3[] { Vector3.zero, new Vector3(0, 0, Mathf.Clamp(Vector3.Distance(AimingHelper.position, hit.point), MinExtend, MaxExtend)) });
                    }

                }
                else
                {
                    Helper.SetPositions(new Vector3[] { Vector3.zero, new Vector3(0, 0, MaxExtend) });
                }
            }
            else
            {
                Helper.SetPositions(new Vector3[] { Vector3.zero, new Vector3(0, 0, MaxExtend) });
            }

        }
    }

    public void ResetControl()
    {
        // Only the arrow is reset; AimingHelper keeps its rotation.
        Arrow.eulerAngles = Vector3.zero;
    }
}
