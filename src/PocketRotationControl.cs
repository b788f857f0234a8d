using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Gives the player the capability to rotate the angle of the playground camera.

public class PocketRotationControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region Declarations
    public float RotationSensitivity = 1;
    public Camera PrimaryCamera;
    public Transform PrimaryCameraPivot;
    /// <summary>
    /// Maximum horizontal angle in degrees that the camera pivot may turn away from LimitForward.
    /// </summary>
    public float AreaBound;  
    public PocketLightControl LightControl;

    public float RotationTransition;
    public float MoveOutTransition;
    public float FadeOutTransition;
    public float FinalPlacementTransition;

    public bool Rotating {get; set;}
    public bool RetrievedShooter {get; set;}
    public bool Transition {get; set;}
    /// <summary>
    /// Vector3.up means no rotation limit. Any horizontal vector is the centre of the allowed arc.
    /// </summary>
    public Vector3 LimitForward {get; set;}
    public bool FreeShot {get; set;}
    public int SectorToLightUp {get; set;}
    Vector2 OriginalMousePosition;
    float TransitionAngle;
    float TransitionTime;
    Vector3 OriginalAngles;
    Vector3 OriginalShooterPosition;
    Vector3 TargetShooterPosition;

    public bool TransitionRotate {get;set;}
    public bool TransitionMoveOut {get;set;}
    public bool TransitionFadeOut {get;set;}
    public bool FinalPlacement {get;set;}

    #endregion

    #region Functions

    void Update()
    {
        if(Rotating)
        {
            RotateCameraAngle();
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    // The following is for movement of the marble when transition is called for. 
    //
    // --. 3 Phases
    //        1. The camera will rotate so that it is directly facing the contact point of the marble.
    //        2. The marble will be moved away from the center of the playground to allow for aiming and prevent intersection.
    //        3. The marble will be assigned a newer position that is not directly on top of the playground borders.
    //
    //  --. Implementation.
    //        1. Calculate the angle of rotation from the current angle rotation that will center everything up.
    //        2. Save the previous play position.
    //        3. Shift from point 2 to a near distance along the axis the camera is looking from
    //        4. Shift from point 3 to a further away distance along the axis the camera is looking from.

    void FixedUpdate()
    {
        if(Transition)
        {
            Rotating = false;
            if(TransitionRotate)
            {
                // Phase 1: the pivot is re-rotated from OriginalAngles each step, so the turn
                // reaches exactly TransitionAngle with no drift.
                TransitionTime += Time.deltaTime;
                float LerpValue = Mathf.Clamp(TransitionTime / RotationTransition,0,1);
                PrimaryCameraPivot.eulerAngles = OriginalAngles;
                PrimaryCameraPivot.Rotate(new Vector3(0,TransitionAngle * LerpValue,0));
                // Each phase ends only when the clamped lerp reaches 1, then returns, so the next
                // phase starts on the following physics step.
                if(LerpValue == 1)
                {
                    TransitionRotate = false;
                    TransitionTime = 0;
                    // The collider is off while the shooter slides out, so it can't push marbles
                    // on the way.
                    Persist.PocketGameplay.CurrentShooter.ShooterCollider.enabled = false;
                    TransitionMoveOut = true;
                    return;
                }
            }
            if(TransitionMoveOut)
            {
                TransitionTime += Time.deltaTime;
                float LerpValue = Mathf.Clamp(TransitionTime / MoveOutTransition,0,1);
                Persist.PocketGameplay.CurrentShooter.transform.position = Vector3.Lerp(OriginalShooterPosition,TargetShooterPosition,LerpValue);
                if(LerpValue == 1)
                {
                    TransitionMoveOut = false;
                    TransitionTime = 0;
                    Persist.PocketGameplay.CurrentShooter.transform.position = TargetShooterPosition;
                    Persist.PocketGameplay.CurrentShooter.ShooterCollider.enabled = true;
                    TransitionFadeOut = true;                    
                    return;
                }
            }
            // The fade-out and final-placement phases only wait out their durations. They move
            // nothing.
            if(TransitionFadeOut)
            {
                TransitionTime += Time.deltaTime;
                float LerpValue = Mathf.Clamp(TransitionTime / FadeOutTransition,0,1);
                if(LerpValue == 1)
                {
                    TransitionFadeOut = false;
                    TransitionTime = 0;
                    FinalPlacement = true;
                    return;
                }
            }

            if(FinalPlacement)
            {
                TransitionTime += Time.deltaTime;
                float LerpValue = Mathf.Clamp(TransitionTime / FinalPlacementTransition,0,1);
                if(LerpValue == 1)
                {
                    FinalPlacement = false;
                    Transition = false;
                    Persist.PocketGameplay.StartShooterPlacement();
                }
            }

        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    // Triggered when an event state has been expected. Will call for other areas of code according to individual contexts.

    public bool EvaluatePosition()
    {
        Persist.PocketGameplay.EvaluateAvailableShooters();
        // The transition starts only when the shooter has entered the playcircle, isn't marked for
        // retrieval, the shot isn't free, and aiming hasn't begun. Every other case clears the
        // limit and returns true.
        if(!Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval && Persist.PocketPlaycircle.ShooterEntered && !FreeShot && !Persist.PocketGameplay.AimingStarted)
        {
            // Direction from the vertical centre axis out to the shooter, flattened to the
            // horizontal plane.
            Vector3 CurrentShooterProjectedHorizontalForwardVector = (Persist.PocketGameplay.CurrentShooter.transform.position - new Vector3(0,Persist.PocketGameplay.CurrentShooter.transform.position.y,0)).normalized;
            Vector3 PrimaryCameraProjectedHorizontalForwardVector = (PrimaryCamera.transform.position - new Vector3(0,PrimaryCamera.transform.position.y,0)).normalized;

            OriginalAngles = PrimaryCameraPivot.eulerAngles;
            TransitionRotate = true;
            TransitionTime = 0;
            OriginalShooterPosition = Persist.PocketGameplay.CurrentShooter.transform.position;
            // LimitForward points from the shooter toward the centre. CalculateLimitForward then
            // snaps it to a lit sector.
            LimitForward = CurrentShooterProjectedHorizontalForwardVector * -1;
            CalculateLimitForward(LimitForward);
            // The signed yaw that turns the camera so it looks along the snapped LimitForward.
            // FixedUpdate spreads it over RotationTransition.
            TransitionAngle = -Vector3.SignedAngle(-LimitForward,PrimaryCameraProjectedHorizontalForwardVector,Vector3.up);
            Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.isKinematic = true;
            Transition = true;

            return false;
        }
        else
        {
            Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval = false;
            LimitForward = Vector3.up;
            FreeShot = false;
            return true;
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    // Skips the remaining transition phases and places the shooter at its final orientation.

    public void TransitionFinish()
    {
        Transition = false;
        TransitionRotate = false;
        TransitionMoveOut = false;
        TransitionFadeOut = false;
        FinalPlacement = false;
        // Applies the full TransitionAngle at once from the saved angles, matching where phase 1
        // would end.
        PrimaryCameraPivot.eulerAngles = OriginalAngles;
        PrimaryCameraPivot.Rotate(new Vector3(0,TransitionAngle,0));
        Persist.PocketGameplay.CurrentShooter.ShooterCollider.enabled = true;
        Persist.PocketGameplay.StartShooterPlacement();
    }

    // ------------------------------------------------------------------------------------------------------------------

    // Click and hold and the camera will rotate up to specific point in the area (around the arena). Calculate the next position and the rotating will reset.

    void  RotateCameraAngle()
    {
        Vector2 CurrentMousePosition = Input.mousePosition;
        Vector2 MouseCenterVectorCurrent = CurrentMousePosition - new Vector2(Screen.width / 2,Screen.height / 2);
        Vector2 MouseCenterVectorOriginal = OriginalMousePosition - new Vector2(Screen.width / 2,Screen.height / 2);
        // The rotation is the angle swept around the screen centre between the previous and
        // current pointer positions.
        float AngleOfRotation = Vector2.SignedAngle(MouseCenterVectorCurrent.normalized,MouseCenterVectorOriginal.normalized);

        // -------
        
        float AngularDistanceThreshold = 45;
        float AbsoluteAngle = Mathf.Abs(AngleOfRotation);

        // Jumps over 45 degrees are treated as a discontinuity, for example when passing near the
        // centre. The reference resets with no rotation.
        if (AbsoluteAngle > AngularDistanceThreshold)
        {
            OriginalMousePosition = CurrentMousePosition;
            return;
        }
        
        PrimaryCameraPivot.Rotate(new Vector3(0,-AngleOfRotation * RotationSensitivity,0));

        //Limit area of visibility.
        if(LimitForward != Vector3.up)
        {
            Vector3 Forward = PrimaryCameraPivot.forward;
            float HorizontalAngleBetween = Vector3.SignedAngle(LimitForward,Forward,Vector3.up);
            if(Mathf.Abs(HorizontalAngleBetween) > AreaBound)
            {
                // Rotates back by the overshoot, with the sign of the offset. For example, 70
                // degrees with AreaBound 60 rotates by -10.
                float Angle = -((Mathf.Abs(HorizontalAngleBetween) - AreaBound) * (HorizontalAngleBetween / Mathf.Abs(HorizontalAngleBetween)));
                PrimaryCameraPivot.Rotate(new Vector3(0,Angle,0));
            }
        }

        // -------

        OriginalMousePosition = CurrentMousePosition;

        if(Persist.PocketGameplay.AngleControlInput.Extending)
        {
            Persist.PocketGameplay.AngleControlInput.ExtendAngleHelper();
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    // Calculate the angle that the arena and the playcircle are facing.

    void CalculateLimitForward(Vector3 LimitForwardInput)
    {
        // 32 sectors of 11.25 degrees. The 180 shift makes the angle run from 0 to 360, and the
        // 5.625 half-sector centres each bin. For example, a signed angle of 0 gives 174.375 /
        // 11.25 = 15.5, which rounds up to sector 16.
        float HorizontalAngleFromForwardToLimitForward = Vector3.SignedAngle(Vector3.forward,LimitForwardInput,Vector3.up) + 180 - 5.625f;
        SectorToLightUp = Mathf.CeilToInt(HorizontalAngleFromForwardToLimitForward / 11.25f);
        LightControl.LightUpSector(SectorToLightUp);
        LimitForward = LightControl.GetCorrectForwardVector(SectorToLightUp);
        // The shooter target sits 1.605 units out from the centre, opposite the snapped
        // LimitForward, at its current height.
        TargetShooterPosition = -LimitForward * 1.605f + new Vector3(0,Persist.PocketGameplay.CurrentShooter.transform.position.y,0);
    }

    // ------------------------------------------------------------------------------------------------------------------

    // Logic to allow for specific aiming-game input (for mobile device, the click and hold action would activate rotating).

    public void RotateCameraAngleKeyboard(float AngleInput)
    {
        // Checks enabled explicitly because this is called from outside, and a disabled
        // MonoBehaviour still accepts direct calls.
        if(!enabled)
        {
            return;
        }
        PrimaryCameraPivot.Rotate(new Vector3(0,AngleInput,0));

        //Limit area of visibility.
        if(LimitForward != Vector3.up)
        {
            Vector3 Forward = PrimaryCameraPivot.forward;
            float HorizontalAngleBetween = Vector3.SignedAngle(LimitForward,Forward,Vector3.up);
            if(Mathf.Abs(HorizontalAngleBetween) > AreaBound)
            {
                float Angle = -((Mathf.Abs(HorizontalAngleBetween) - AreaBound) * (HorizontalAngleBetween / Mathf.Abs(HorizontalAngleBetween)));
                PrimaryCameraPivot.Rotate(new Vector3(0,Angle,0));
            }
        }

        if(Persist.PocketGameplay.AngleControlInput.Extending)
        {
            Persist.PocketGameplay.AngleControlInput.ExtendAngleHelper();
        }
    }
    #endregion

    #region IPointerDownHandler and IPointerUpHandler

    public void OnPointerDown(PointerEventData eventData)
    {
        // Rotation cannot occur on UI elements.
        if(eventData.pointerEnter != null && eventData.pointerEnter.layer == 5)
        {
            return;
        }

        OriginalMousePosition = Input.mousePosition;
        Rotating = true;
        Persist.PocketPlaycircle.RotatingPlaycircle = false;

    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Rotating = false;
    }

    #endregion
}
