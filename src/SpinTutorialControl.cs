using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SpinTutorialControl : MonoBehaviour
{
    //control variables
    private int InstructionIndex = -1;
    public bool WindingUp { get; set; } // Flag for winding up
    public bool Spinning { get; set; } = true; // Flag for spinning

    //editor fields
    public InputWindowControl InstructionText;
    public RectTransform InstructionPushPointer;
    public GameObject PositionIndicator;
    public Animator DragHandHolder;
    public Text TutorialNotifierText;
    public Material TutorialNotifierMaterial;
    public Image TutorialNotifierHolder;
    public Image DragHandImage;
    public Sprite[] DragHandImageSprites;
    public GameObject[] HelperButtonsElements;

    //time measurement
    private float SimulationTimer; // Timer for simulation
    private float DelayStart; // Start time for delay
    private float DelayDuration; // Duration of delay

    //shooting execution actors
    private Vector3 DestinationPositionHolder; // Destination position holder
    private Vector3 ShooterPositionHolder; // Shooter position holder
    private bool PassiveStillnessCheckActivated; // Flag to activate passive stillness check
    private float PassiveStillnessCheckTick; // Tick for passive stillness check
    private const float StillnessCeiling = 0.005f; // Stillness ceiling
    private bool AimingStarted; // Flag for aiming start
    private bool ShotReleased; // Flag for shot release

    //instructions
    private float RotationAngleHolder; // Rotation angle holder
    public float RotationIncrement { get; set; } = 0.075f; // Rotation increment
    private bool CloseInformationFlag; // Flag to close information
    private bool InitialDone; // Flag for initial done
    private const float WindingUpMultiplier = 1f; // Multiplier for winding up

    //shooting power/timing
    private bool ShootingPowerNotifier; // Flag for shooting power notifier
    private float ShootingPowerReleaseValueLower; // Lower threshold for releasing shooting power
    private float ShootingPowerReleaseValueHigher; // Higher threshold for releasing shooting power
    private bool ReleaseFlag; // Flag for releasing

    //table control
    private float StartingRotation; // Starting rotation
    private float MaxExtendHolder; // Holder for maximum extension

    //ball position holders
    private float ShooterVerticalCoordinateHelper; // Helper for shooter vertical coordinate
    private Vector3[] StartingSpinPositions = new Vector3[] { new Vector3(0.486f, 0.0635f, -0.878f), new Vector3(-0.877f, 0.0635f, -0.21f), new Vector3(0.486f, 0.0635f, -0.878f), new Vector3(-0.1f, 0.0635f, -0.904f) }; // Starting spin positions
    private Vector3[] StartingSpinRotations = new Vector3[] { new Vector3(357f, 221f, 144f), new Vector3(343f, 344f, 307f), new Vector3(304f, 118f, 228f) }; // Starting spin rotations

    //delayed notifier
    private bool DelayedTutorialNotifierActivated; // Flag for activating delayed tutorial notifier
    private float DelayedTutorialNotifierStartAngle; // Start angle for delayed tutorial notifier
    private float DelayedTutorialNotifierEndAngle; // End angle for delayed tutorial notifier

    //table helper
    private int HelperCount; // Count for helper

    //skip tutorial and analytics
    private bool SkipDone; // Flag for skip done
    private int MaxStepReached; // Max step reached
    private bool TutorialUnfinished; // Flag for not done

    private void OnDisable()
    {
        //reset the color of the tutorial notifier
        TutorialNotifierMaterial.SetColor("_Color", Color.yellow);
    }

    public void Initiate()
    {
        //start the tutorial
        InitiateSpinTutorial(); // Initiate spin tutorial

        if (!InitialDone)
        {
            //shrink the position indicator relative to parent Canvas scale
            PositionIndicator.transform.localScale /= Persist.PlaygroundCanvas.transform.localScale.x;
        }

        //save the maximum extend defined in editor
        MaxExtendHolder = Persist.SpinGameplay.AngleControlInput.MaxExtend;

        //set default camera angle
        Persist.SpinRotationDome.PrimaryCameraPivot.eulerAngles = new Vector3(0f, 22.5f, 0f);

        //inactivate certain elements that might be active from the playground before
        PositionIndicator.SetActive(false);
        DragHandHolder.gameObject.SetActive(false);
        InstructionPushPointer.gameObject.SetActive(false);

        InitialDone = true;
        SkipDone = false;
        TutorialUnfinished = SharedFunctions.TutorialCheck("Spin"); // Check if tutorial is unfinished

        enabled = true; // Enable script

        //stop table spinning for the tutorial start
        Spinning = false; // Stop spinning

        //helper variable represents the cue ball's height with half the ball size subtracted
        //also, a ball offset from the table of 0.0035f is considered
        ShooterVerticalCoordinateHelper = Persist.SpinGameplay.CurrentShooter.transform.localScale.x / 2 + 0.0135f;

        //stop ball loop audio from spinplayground initiation
        if(Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.LoopAudioSource.Pause();
        }
    }

    private void Update()
    {
        //main gameplay loop
        if (Physics.autoSimulation)
        {
            // This loop only steps physics by hand. If automatic simulation is on, stepping it
            // here as well would advance the world twice, so the whole frame's work is skipped.
            return;
        }

        //define current simulation timer from previous loop time and current frame time
        SimulationTimer += Time.deltaTime; // Increment simulation timer

        // Runs as many fixed-size physics steps as the time banked since the last frame allows.
        // The remainder carries over, so the step rate stays tied to Time.fixedDeltaTime whatever
        // the frame rate. Example: with a 0.02 s step and a 0.05 s frame, two steps run and 0.01 s
        // carries over.
        while (SimulationTimer >= Time.fixedDeltaTime) // If simulation timer exceeds fixed delta time
        {
            SimulationTimer -= Time.fixedDeltaTime; // Decrease simulation timer by fixed delta time

            //rotate the table
            RotateBorder(); // Rotate border

            //process physics
            Physics.Simulate(Time.fixedDeltaTime); // Simulate physics

            //discrete control inputs
            Persist.SpinGameplay.KeyboardInputDiscrete(); // Process keyboard input discretely
        }

        //update background music
        if(Persist.Music != null)
        {
            Persist.Music.LoopUpdate();
        }

        //control inputs
        Persist.SpinGameplay.KeyboardInputContinuous(); // Process keyboard input continuously
    }

    private void RotateBorder()
    {
        //rotate the table if the spinning flag is set
        if (Spinning)
        {
            //rotate at different rate if the winding up flag is set
            if (WindingUp)
            {
                // During windup the table turns a fixed 1 degree per physics step times
                // WindingUpMultiplier. Otherwise it turns by RotationIncrement degrees per step.
                // Both are per step, not per second, so changing fixedDeltaTime changes the real
                // speed.
                Persist.SpinGameplay.BorderTransform.Rotate(new Vector3(0, 1 * WindingUpMultiplier, 0f)); // Rotate border for windup
            }
            else
            {
                Persist.SpinGameplay.BorderTransform.Rotate(new Vector3(0, RotationIncrement, 0f)); // Rotate border
            }

            //activate the pull effect when the cue ball and marbles are positioned off the rotation center
            RotatingSurfaceEffect();
        }
    }

    /// <summary>
    /// Any ball whose horizontal distance from the table center is beyond 1.375 is parented to the
    /// rotating border, so it turns with the ring. When it comes back inside, it is handed back to
    /// a static parent. The flags (MarkedForRetrieval, OnRotatingRing) make sure SetParent is only
    /// called when that state changes.
    /// </summary>
    private void RotatingSurfaceEffect()
    {
        Vector3 TempVector = Persist.SpinGameplay.CurrentShooter.ShooterRigidbody.position; // Get temporary vector

        //shooter pull, parenting the cue ball to a pocket prefab
        if (Vector3.Distance(new Vector3(TempVector.x, 0f, TempVector.z), Vector3.zero) > 1.375f)
        {
            if (!Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval)
            {
                // The true argument keeps the world position, so re-parenting does not make the
                // ball jump.
                Persist.SpinGameplay.CurrentShooter.transform.SetParent(Persist.SpinGameplay.BorderTransform, true); // Set parent to border
            }

            // MarkedForRetrieval is used later as the rule for whether the cue ball has ended on
            // the ring. The instruction checks and the stillness triggers read it.
            Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval = true;
        }
        else
        {
            if (Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval)
            {
                Persist.SpinGameplay.CurrentShooter.transform.SetParent(transform.parent, true); // Set parent to playground script holder
            }

            Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval = false;
        }

        //marble pull
        for (int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
        {
            //rotation surface check
            SpinMarble TempSpinMarble = Persist.SpinMarbleCollection[i]; // Get spin marble
            TempVector = TempSpinMarble.RigidbodyMarble.position; // Get position of rigidbody marble
            if (Vector3.Distance(new Vector3(TempVector.x, 0f, TempVector.z), Vector3.zero) > 1.375f)
            {
                //set to rotating surface
                if (!TempSpinMarble.OnRotatingRing)
                {
                    TempSpinMarble.transform.SetParent(Persist.SpinGameplay.BorderTransform, true); // Set parent to border

                    TempSpinMarble.OnRotatingRing = true; // Set on rotating ring flag
                }

                // Number labels are only moved for balls on the ring, because those are the only
                // ones moving along with the table.
                if (Persist.SpinGameplay.SpinPlaygroundStartControl.NumerationHelper.gameObject.activeSelf)
                {
                    Persist.SpinGameplay.SpinPlaygroundStartControl.NumerationHelper.RepositionSingleNumerator(TempSpinMarble); // Reposition single numerator
                }
            }
            else
            {
                if (TempSpinMarble.OnRotatingRing)
                {
                    TempSpinMarble.transform.SetParent(Persist.SpinGameplay.SpinPlaygroundStartControl.MarbleHolder.transform, true); // Set parent to marble holder

                    TempSpinMarble.OnRotatingRing = false; // Reset on rotating ring flag
                }
            }
        }
    }

    private void FixedUpdate()
    {
        // Check if physics audio is not null
        if (Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.CleanUp(); // Perform cleanup
        }

        SphereShadowOffset(); // Calculate offset of ball shadows

        //either stillness check or instruction updates
        if (ShotReleased)
        {
            PassiveStillnessCheck(); // Perform passive stillness check

            //deactivate the tutorial notifier after releasing shot
            if (ShootingPowerNotifier)
            {
                TutorialNotifierHolder.enabled = false; // Disable tutorial notifier holder
                TutorialNotifierText.enabled = false; // Disable tutorial notifier text

                ShootingPowerNotifier = false; // Disable shooting power notifier
            }
        }
        else
        {
            SpinInstructionStageCheck(); // Check spin instruction stage

            TutorialNotifierUpdate(); // Update tutorial notifier

            DelayedTutorialNotifier(); // Perform delayed tutorial notifier
        }
    }

    private void SphereShadowOffset()
    {
        //offset the marble shadows
        for (int i = 0; i <= 4; i++)
        {
            Persist.SpinMarbleCollection[i].SphereShadow.OffsetShadowSize(); // Offset size of sphere shadow
        }

        Persist.SpinGameplay.CurrentShooter.SphereShadow.OffsetShadowSize(); // Offset size of current shooter's sphere shadow
    }

    private void SpinInstructionStageCheck()
    {
        // Check delay and instruction index to proceed through the tutorial
        bool DelayComplete = Time.fixedTime - DelayStart > DelayDuration; // Check if delay complete

        // Once the player starts charging, the pointer arrow at the shoot button is no longer
        // needed.
        if (Persist.SpinGameplay.BreakPowerButton.Charging)
        {
            InstructionPushPointer.gameObject.SetActive(false); // Deactivate instruction push pointer
        }

        if (InstructionIndex == 0)
        {
            if (DelayComplete)
            {
                SpinInstruction1(); // Proceed to instruction 1
            }
        }

        else if (InstructionIndex == 1)
        {
            if (DelayComplete && Persist.SpinGameplay.CurrentShooter.gameObject.activeSelf)
            {
                SpinInstruction2(false); // Proceed to instruction 2
            }
        }

        else if (InstructionIndex == 2)
        {
            // AimingStarted is cleared by StartPassiveStillnessCheck when a shot is released. So
            // this branch decides success or retry only after a shot has been fired. The Pocketed
            // flag of the target marble picks between moving on and repeating the step with Reset.
            if (DelayComplete && !AimingStarted)
            {
                if (Persist.SpinMarbleCollection[0].Pocketed)
                {
                    SpinInstruction3(); // Proceed to instruction 3
                }

                else
                {
                    SpinInstruction2(true); // Proceed back to instruction 2
                }
            }
        }

        else if (InstructionIndex == 3)
        {
            if (DelayComplete && Persist.SpinGameplay.AimingStarted)
            {
                SpinInstruction4(); // Proceed to instruction 4
            }
        }

        // This is a separate if, not else-if. A step that has just moved to 4 in this call is
        // tested again right away. The same holds for the checks on 7 and 8.
        if (InstructionIndex == 4)
        {
            //adjust table for better marble circle to shooter adjustments
            if (DelayComplete)
            {
                float AngleCheck = Persist.SpinGameplay.AimingHelper.localEulerAngles.y; // Get aiming helper local euler angle
                
                // localEulerAngles.y is returned in 0..360. Folding values above 180 back down
                // gives an absolute angle in 0..180. That can be compared with
                // RotationAngleHolder, which is also an absolute angle.
                if (AngleCheck > 180f)
                {
                    AngleCheck = 360f - AngleCheck; // If angle (formerly negative) is at 180 angles or more, flip it
                }

                // The player must bring the aim within plus or minus 0.5 degrees of the target.
                // Example: a target of 150.3 accepts anything strictly between 149.8 and 150.8.
                if ( (AngleCheck > RotationAngleHolder - 0.5f) && (AngleCheck < RotationAngleHolder + 0.5f) ) // If angle is within half a degree of the correct aim
                {
                    SpinInstruction5(false); // Proceed to instruction 5
                }
            }
        }

        else if (InstructionIndex == 5)
        {
            if (DelayComplete && !AimingStarted)
            {
                if (Persist.SpinMarbleCollection[1].Pocketed)
                {
                    SpinInstruction6(); // Proceed to instruction 6
                }

                else
                {
                    SpinInstruction5(true); // Proceed back to instruction 5
                }
            }
        }

        else if (InstructionIndex == 6)
        {
            if (DelayComplete && CloseInformationFlag)
            {
                SpinInstruction7(); // Proceed to instruction 7
            }
        }

        if (InstructionIndex == 7)
        {
            if (DelayComplete && Persist.SpinGameplay.AimingStarted)
            {
                SpinInstruction8(); // Proceed to instruction 8
            }
        }

        if (InstructionIndex == 8)
        {
            // based on movement of drag point upwards
            if (DelayComplete && Persist.SpinGameplay.ShooterContactPoint.Target.localPosition.y <= -42.5f)
            {
                SpinInstruction9(false); // Proceed to instruction 9
            }
        }

        else if (InstructionIndex == 9)
        {
            if (DelayComplete && !AimingStarted)
            {
                // The shot counts only if the red ball was pocketed and the cue ball did not
                // finish on the ring. That is how this step checks that the backward spin was
                // used.
                if (Persist.SpinMarbleCollection[2].Pocketed && !Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval)
                {
                    SpinInstruction10(); // Proceed to instruction 10
                }

                else
                {
                    SpinInstruction9(true); // Proceed back to instruction 9
                }
            }
        }

        else if (InstructionIndex == 10)
        {
            if (DelayComplete && CloseInformationFlag)
            {
                SpinInstruction11(true); // Proceed to instruction 11
            }
        }

        else if (InstructionIndex == 11)
        {
            if (DelayComplete && CloseInformationFlag)
            {
                SpinInstruction12(); // Proceed to instruction 12
            }
        }

        else if (InstructionIndex == 12)
        {
            if (DelayComplete && CloseInformationFlag)
            {
                SpinInstruction13(); // Proceed to instruction 13
            }
        }

        else if (InstructionIndex == 13)
        {
            if (DelayComplete && CloseInformationFlag)
            {
                SpinInstruction14(false); // Proceed to instruction 14
            }
        }

        else if (InstructionIndex == 14)
        {
            if (DelayComplete && !AimingStarted)
            {
                // Steps 14 to 16 use the same success rule: the numbered target must be pocketed
                // and the cue ball must stay off the ring. Otherwise the step restarts with Reset
                // true.
                if (Persist.SpinMarbleCollection[0].Pocketed && !Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval)
                {
                    SpinInstruction15(false); // Proceed to instruction 15
                }

                else
                {
                    SpinInstruction14(true); // Proceed back to instruction 14
                }
            }
        }

        else if (InstructionIndex == 15)
        {
            if (DelayComplete && !AimingStarted)
            {
                if (Persist.SpinMarbleCollection[1].Pocketed && !Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval)
                {
                    SpinInstruction16(false); // Proceed to instruction 16
                }

                else
                {
                    SpinInstruction15(true); // Proceed back to instruction 15
                }
            }
        }

        else if (InstructionIndex == 16)
        {
            if (DelayComplete && !AimingStarted)
            {
                if (Persist.SpinMarbleCollection[2].Pocketed && !Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval)
                {
                    SpinInstruction17(); // Proceed to instruction 17
                }

                else
                {
                    SpinInstruction16(true); // Proceed back to instruction 16
                }
            }
        }

        else if (InstructionIndex == 17)
        {
            if (DelayComplete && CloseInformationFlag)
            {
                SpinInstruction18(); // Proceed to instruction 18
            }
        }

        else if (InstructionIndex == 18)
        {
            if (DelayComplete && CloseInformationFlag)
            {
                SpinInstruction19(); // Proceed to instruction 19
            }
        }

        else if (InstructionIndex == 19)
        {
            if (DelayComplete && CloseInformationFlag)
            {
                SpinInstruction20(); // Proceed to instruction 20
            }
        }

        else if (InstructionIndex == 20)
        {
            if (DelayComplete && CloseInformationFlag)
            {
                SpinInstruction21(); // Proceed to instruction 21
            }
        }

    }

    /// <summary>
    /// Shows or hides one marble by index. When shown, it is re-parented, woken into non-kinematic
    /// physics, and put to sleep so it starts at rest. It is turned to face the camera and both
    /// helper flags are cleared. When hidden, it is flagged as pocketed, so instruction checks and
    /// StillnessCheck treat it as done.
    /// </summary>
    private void ToggleSpinMarble(int MarbleToToggle, bool Active)
    {
        //function to toggle a marble
        if (Active)
        {
            Persist.SpinMarbleCollection[MarbleToToggle].gameObject.SetActive(true); // Activate marble

            //re-parent to marbleholder
            Persist.SpinMarbleCollection[MarbleToToggle].transform.SetParent(Persist.SpinGameplay.SpinPlaygroundStartControl.MarbleHolder.transform); // Re-parent marble to marble holder

            //activate shadow
            Persist.SpinMarbleCollection[MarbleToToggle].SphereShadow.gameObject.SetActive(true); // Activate shadow

            //activate physics
            Persist.SpinMarbleCollection[MarbleToToggle].RigidbodyMarble.isKinematic = false; // Make marble rigidbody non-kinematic
            // Sleep comes right after isKinematic is turned off, so the marble starts at rest
            // instead of picking up leftover motion.
            Persist.SpinMarbleCollection[MarbleToToggle].RigidbodyMarble.Sleep(); // Put marble into sleep mode

            //rotation setup
            Persist.SpinMarbleCollection[MarbleToToggle].transform.forward = -Camera.main.transform.forward; // Set rotation of marble to parallel to the camera facing
            // The marble is first faced away from the camera and then turned 90 degrees about its
            // own up axis. This gives every placed marble the same view-relative orientation.
            Persist.SpinMarbleCollection[MarbleToToggle].transform.Rotate(Vector3.up, 90f, Space.Self); // Rotate marble
            
            //reset helper bools
            Persist.SpinMarbleCollection[MarbleToToggle].OnRotatingRing = false; // Reset on rotating ring flag

            // This must be cleared, or the instruction checks would read a freshly placed marble
            // as already sunk.
            Persist.SpinMarbleCollection[MarbleToToggle].Pocketed = false; // Unset pocketed flag
        }
        else
        {
            Persist.SpinMarbleCollection[MarbleToToggle].Pocketed = true;
            Persist.SpinMarbleCollection[MarbleToToggle].gameObject.SetActive(false);
            Persist.SpinMarbleCollection[MarbleToToggle].SphereShadow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same as the two-argument overload, but it can give the marble a fully random orientation
    /// instead of the fixed camera-relative one.
    /// </summary>
    private void ToggleSpinMarble(int MarbleToToggle, bool Active, bool RandomRotation)
    {
        //function to toggle a marble
        if (Active)
        {
            Persist.SpinMarbleCollection[MarbleToToggle].gameObject.SetActive(true); // Activate marble

            //re-parent to marbleholder
            Persist.SpinMarbleCollection[MarbleToToggle].transform.SetParent(Persist.SpinGameplay.SpinPlaygroundStartControl.MarbleHolder.transform); // Re-parent marble to marble holder

            //activate shadow
            Persist.SpinMarbleCollection[MarbleToToggle].SphereShadow.gameObject.SetActive(true); // Activate shadow

            //activate physics
            Persist.SpinMarbleCollection[MarbleToToggle].RigidbodyMarble.isKinematic = false; // Make marble rigidbody non-kinematic
            Persist.SpinMarbleCollection[MarbleToToggle].RigidbodyMarble.Sleep(); // Put marble into sleep mode

            //rotation setup
            Persist.SpinMarbleCollection[MarbleToToggle].transform.forward = -Camera.main.transform.forward; // Set rotation of marble to parallel to the camera facing
            if (RandomRotation)
            {
                Persist.SpinMarbleCollection[MarbleToToggle].transform.Rotate(Random.Range(0f, 360f), Random.Range(0f, 360f), Random.Range(0f, 360f), Space.Self); // Rotate marble in full random
            }
            else //lock forward rotation
            {
                Persist.SpinMarbleCollection[MarbleToToggle].transform.Rotate(Vector3.up, 90f, Space.Self); // Rotate marble
            }

            //reset helper bools
            Persist.SpinMarbleCollection[MarbleToToggle].OnRotatingRing = false; // Reset on rotating ring flag

            Persist.SpinMarbleCollection[MarbleToToggle].Pocketed = false; // Unset pocketed flag
        }
        else
        {
            Persist.SpinMarbleCollection[MarbleToToggle].Pocketed = true;
            Persist.SpinMarbleCollection[MarbleToToggle].gameObject.SetActive(false);
            Persist.SpinMarbleCollection[MarbleToToggle].SphereShadow.gameObject.SetActive(false);
        }
    }

    private void AdjustAimingHelper(int MarbleInput)
    {
        //point the aiming helper at a starting marble position at cue ball height
        Vector3 MarblePosition = StartingSpinPositions[MarbleInput];
        // The target keeps the marble's x/z but uses the cue ball height. This keeps the aiming
        // helper level instead of tilting it toward the marble's centre height.
        Persist.SpinGameplay.AimingHelper.LookAt(new Vector3(MarblePosition.x, ShooterVerticalCoordinateHelper, MarblePosition.z));
    }

    //instructions
    private void InitiateSpinTutorial()
    {
        //deactivate functions that would enable disruptive user input
        Persist.SpinGameplay.enabled = false;
        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = false;
        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = false;
        Persist.SpinGameplay.BreakPowerButton.PowerHaloImage.enabled = false;
        Persist.SpinGameplay.ShooterContactPoint.Holder.enabled = false;
        Persist.SpinGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = false;

        //reset table rotation (remnant of the 9 ball playground)
        Persist.SpinGameplay.BorderTransform.eulerAngles = Vector3.zero;

        //hide helper buttons
        HelperButtonsElements[0].SetActive(false);
        HelperButtonsElements[1].SetActive(false);

        //hide the tutorial notifier, so it doesn't stay active from last normal play mode
        TutorialNotifierHolder.enabled = false;
        TutorialNotifierText.enabled = false;

        //adjust the parent of the notifier - old object position + placement + distance to text x scale
        TutorialNotifierHolder.transform.position = Persist.SpinGameplay.BreakPowerButton.transform.position + Persist.PlaygroundCanvas.transform.localScale.x * new Vector3(0f, 250 ,0f);

        //make sure tutorial notifier is active
        TutorialNotifierHolder.gameObject.SetActive(true);

        //inactivate shooter indicators
        Persist.SpinGameplay.RemainingShooters.ShootersIndicators[0].enabled = false;
        Persist.SpinGameplay.RemainingShooters.ShootersIndicators[1].enabled = false;
        Persist.SpinGameplay.RemainingShooters.ShootersIndicators[2].enabled = false;
        Persist.SpinGameplay.RemainingShooters.ShootersIndicators[3].enabled = false;
        Persist.SpinGameplay.ScoreControl.ScoreIndicator.transform.parent.gameObject.SetActive(false);
        Persist.SpinGameplay.ScoreControl.Holder[0].transform.parent.gameObject.SetActive(false);

        //inactivate the playcircle
        Persist.SpinPlaycircle.enabled = false;
        Persist.SpinRotationDome.Rotating = false;
        Persist.SpinPlaycircle.RotatingPlaycircle = false;

        //inactivate windup button
        Persist.SpinGameplay.WindUpButton.transform.parent.gameObject.SetActive(false);

        //inactivate number helper
        Persist.SpinGameplay.SpinPlaygroundStartControl.NumerationHelper.gameObject.SetActive(false);

        //(re-)set 9-ball helpers
        Persist.SpinGameplay.ArrowPointer.Block = true;
        // Repetitions 4 is the normal setting. Step 13 raises it to 700 to keep the arrow going
        // while the rules are explained.
        Persist.SpinGameplay.ArrowPointer.Repetitions = 4;
        Persist.SpinGameplay.SpinPlaygroundStartControl.NumerationHelper.WhiteArrowHide = false;
        Persist.SpinGameplay.ShooterContactPoint.ForceBackwardSpin = false;

        {
            //tutorial fixes
            Persist.SpinGameplay.BreakPowerButton.enabled = true;
            Persist.SpinRotationDome.enabled = false;
            DragHandImage.sprite = DragHandImageSprites[0];
            DelayedTutorialNotifierActivated = false;
        }

        //hide all marbles
        for (int i = 0; i <= 8; i++)
        {
            ToggleSpinMarble(i, false); // Toggle marble inactive
        }

        SpinInstruction0(); // Proceed to spin instruction 0
    }

    /// <summary>
    /// Places the first three marbles at their starting spots and starts the tutorial at index 0,
    /// with the cue ball hidden.
    /// </summary>
    private void SpinInstruction0()
    {
        //reposition marbles
        SpinMarble FirstMarble = Persist.SpinMarbleCollection[0]; // Get first marble
        FirstMarble.RigidbodyMarble.Sleep(); // Put first marble into sleep mode
        // Entries 0 and 2 of StartingSpinPositions are the same point. Marbles 0 and 2 are
        // therefore placed on one spot here. That is safe only because marble 2 stays hidden until
        // step 7.
        FirstMarble.transform.SetPositionAndRotation(StartingSpinPositions[0], Quaternion.Euler(StartingSpinRotations[0])); // Set position and rotation of first marble
        Persist.SpinMarbleCollection[1].transform.SetPositionAndRotation(StartingSpinPositions[1], Quaternion.Euler(StartingSpinRotations[1])); // Set position and rotation of second marble
        Persist.SpinMarbleCollection[2].transform.SetPositionAndRotation(StartingSpinPositions[2], Quaternion.Euler(StartingSpinRotations[2])); // Set position and rotation of third marble

        // MaxStepReached records the furthest step seen before a restart. Analytics events are
        // sent only when the current step has reached or passed it, so replaying earlier steps
        // does not send them again.
        if (InstructionIndex > MaxStepReached)
        {
            MaxStepReached = InstructionIndex; // Update max step reached
        }

        InstructionIndex = 0; // Reset instruction index

        DelayStart = Time.fixedTime; // Set delay start time
        Persist.SpinRotationDome.enabled = false; // Disable rotation dome
        DelayDuration = 0f; // Set delay duration

        Persist.SpinGameplay.CurrentShooter.gameObject.SetActive(false); // Deactivate current shooter
        Persist.SpinGameplay.CurrentShooter.SphereShadow.gameObject.SetActive(false); // Deactivate current shooter's sphere shadow
        Persist.SpinRotationDome.enabled = false; // Disable rotation dome
        InstructionPushPointer.gameObject.SetActive(false); // Deactivate instruction push pointer
    }

    private void SpinInstruction1()
    {
        //the basics of shooting
        InstructionIndex = 1; // Set instruction index to 1
        // This is sent only on the first pass through this step, and only while the "Spin"
        // tutorial is still recorded as unfinished.
        if (InstructionIndex >= MaxStepReached && TutorialUnfinished) // If current step is beyond max step reached and tutorial is unfinished
        {
            AnalyticsComponent.SendTutorialStartEvent("Spin"); // Send tutorial start event via analytics component
        }

        //delay
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        //start- activate ball shooting
        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = true; // Activate ball button image

        //shooter control
        Persist.SpinGameplay.CurrentShooter.ShooterRigidbody.isKinematic = false; // Enable physics on shooter to work in tutorial

        //instructions start
        InstructionText.BackgroundControlInput.InitiateSoundSkip = true; // Enable sound skip

        //deactivate shooting buttons
        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = false; // Disable break power button image
        Persist.SpinRotationDome.enabled = false; // Disable rotation dome

        InstructionPushPointer.transform.eulerAngles = Vector3.zero; // Reset instruction push pointer rotation
        InstructionPushPointer.position = Persist.SpinGameplay.BallButton.transform.position + new Vector3(Persist.PlaygroundCanvas.transform.localScale.x * 150f, 0f); // Set instruction push pointer position

        //check if tutorial is fresh
        if (SharedFunctions.TutorialCheck(""))
        {
            //activate ball shooting button and guidance arrow
            InstructionPushPointer.gameObject.SetActive(true); // Activate instruction push pointer
            Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = true; // Activate ball button image
            InstructionText.InitiateTutorialInstruction("Welcome to the Spin mode tutorial!\n\nPress the ball button to start.", 0, null); // Initiate tutorial instruction
        }
        else
        {
            //deactivate ball shooting button and guidance arrow
            InstructionPushPointer.gameObject.SetActive(false); // Deactivate instruction push pointer
            Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = false; // Disable ball button image

            //display skip question
            InstructionText.InitiateBooleanChoice("Welcome to the Spin mode tutorial!\n\nIt seems that you have already played a tutorial for one of the other game modes.\n\nWould you like to skip the basic shooting training?", 1, new InputWindowButton()
            {
                ButtonText = "Yes, skip!",
                ButtonColor = Color.yellow,
                ButtonAction = () =>
                {
                    SkipDone = true; // The finish event reports the skipped training
                    SpinInstruction11(false); // Proceed to spin instruction 11
                },
            },
            new InputWindowButton()
            {
                ButtonText = "No, teach me!",
                ButtonColor = Color.red,
                ButtonAction = () =>
                {
                    Persist.SpinGameplay.StartAiming(); // Start aiming
                    Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = true; // Activate ball button image
                    InstructionPushPointer.gameObject.SetActive(true); // Activate instruction push pointer
                },
            });
        }

        //activate first marble, other marbles stay inactive for shooting tutorial
        ToggleSpinMarble(0, true); // Toggle first marble active
    }

    /// <summary>
    /// Step 2 is the first shot. It resets marble 0 and centres the cue ball. Shooting is enabled
    /// with a "Release!" window for charges from 0.4 to 1. The cue ball is pre-marked as on the
    /// ring until the shot settles. With Reset set, only the retry text differs.
    /// </summary>
    private void SpinInstruction2(bool Reset)
    {

        //first shooting
        //activate cue ball only
        ToggleSpinMarble(0, true); // Toggle first marble active

        //reposition first marble in case of reset
        Persist.SpinMarbleCollection[0].RigidbodyMarble.position = StartingSpinPositions[0]; // Set position of first marble

        //reset cue ball in playing field
        Persist.SpinGameplay.CurrentShooter.transform.position = new Vector3(0f, ShooterVerticalCoordinateHelper, 0f); // Set position of current shooter

        //shooter setup- adjust shooter height and border rotation
        Persist.SpinGameplay.StartShooterPlacement(); // Start shooter placement

        InstructionIndex = 2; // Set instruction index to 2

        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        //instructions
        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = false; // Disable ball button image

        //activate shooting buttons
        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = true; // Activate break power button image
        Persist.SpinGameplay.BreakPowerButton.PowerHaloImage.enabled = true; // Activate break power halo image

        //disable player inputs
        Persist.SpinRotationDome.enabled = false; // Disable rotation dome

        if (Reset)
        {
            InstructionText.InitiateTutorialInstruction("No worries, try again!\n\nPress the shoot button and hold it.\n\nFollow the text cues to get the right amount of power.", 0, null); // Initiate tutorial instruction
        }
        else
        {
            InstructionText.InitiateTutorialInstruction("Press the shoot button and hold it!\n\nRelease when you have generated enough power.", 0, null); // Initiate tutorial instruction
        }

        //hide position indicator
        PositionIndicator.SetActive(false); // Deactivate position indicator
        DragHandHolder.gameObject.SetActive(false); // Deactivate drag hand holder

        //push pointer
        InstructionPushPointer.gameObject.SetActive(true); // Activate instruction push pointer

        //initiate fake 9-ball rules
        Persist.SpinGameplay.RemainingShooters.ShootersCount = 4f; // Set shooters count
        // This is set in advance so the fake rules see the cue ball as needing to be brought back
        // unless it ends up inside the ring.
        Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval = true; // Mark shooter for retrieval

        //tutorial notifier
        StartTutorialNotifier(); // Start tutorial notifier
        ShootingPowerReleaseValueLower = 0.4f; // Set lower limit of shooting power release
        ShootingPowerReleaseValueHigher = 1f; // Set higher limit of shooting power release

        // Step 2 reads this flag. It stays true until StartPassiveStillnessCheck clears it when
        // the shot is fired.
        AimingStarted = true; // Set aiming started flag
    }

    private void SpinInstruction3()
    {
        //aiming tutorial
        InstructionIndex = 3; // Set instruction index to 3

        //delay
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        //new instructions
        //activate ball shooting
        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = true; // Activate ball button image

        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = false; // Disable break power button image
        Persist.SpinGameplay.BreakPowerButton.PowerHaloImage.enabled = false; // Disable break power halo image

        InstructionPushPointer.gameObject.SetActive(true); // Activate instruction push pointer
        InstructionText.InitiateTutorialInstruction("Great shot!\n\nSometimes you will need to hit at an angle to sink a difficult ball.\n\nPress the Ball button and let's see how you can do that.", 0, null); // Initiate tutorial instruction

        //disable player inputs
        Persist.SpinRotationDome.enabled = false; // Disable rotation dome

        //activate second ball
        ToggleSpinMarble(1, true); // Toggle second marble active
    }

    /// <summary>
    /// Step 4 teaches angle aiming. It finds a point about 4.2 degrees to the side of the straight
    /// line to marble 1, at MaxExtend from the table centre. The player then has to drag the aim
    /// there to within half a degree.
    /// </summary>
    private void SpinInstruction4()
    {
        //angle aiming tutorial
        //help variables
        Vector2 AimDirection;
        Vector3 SimplifiedPosition = new Vector3(0f, ShooterVerticalCoordinateHelper, 0f);

        //new shooter and timing
        ToggleSpinMarble(1, true); // Toggle second marble active
        Persist.SpinGameplay.CurrentShooter.transform.position = SimplifiedPosition; // Set position of current shooter

        //shooter setup- adjust shooter height and border rotation
        Persist.SpinGameplay.StartShooterPlacement(); // Start shooter placement

        //delete push pointer
        InstructionPushPointer.gameObject.SetActive(false); // Deactivate instruction push pointer

        //aiming helper positioning
        Persist.SpinGameplay.AimingHelper.SetPositionAndRotation(SimplifiedPosition, Quaternion.Euler(new Vector3(0f, 210f, 0f))); // Set aiming helper position and rotation

        InstructionIndex = 4; // Set instruction index to 4

        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        Persist.SpinPlaycircle.RotatingPlaycircle = false; // Disable playcircle rotation
        Persist.SpinPlaycircle.enabled = true; // Enable playcircle

        DragHandImage.sprite = DragHandImageSprites[0]; // Set drag hand image sprite

        InstructionText.InitiateTutorialInstruction("The white line in front of the cue ball shows the shooting direction.\n\nDrag on the blue circle until you reach the white arrow's tip.", 0, null); // Initiate tutorial instruction

        //get aiming destination for the player

        AimDirection = (Vector2)(Quaternion.Euler(0f, 0f, 4.2f) * (Vector3)(
            new Vector2(Persist.SpinMarbleCollection[1].RigidbodyMarble.position.x, Persist.SpinMarbleCollection[1].RigidbodyMarble.position.z) - new Vector2(SimplifiedPosition.x, SimplifiedPosition.z) // Vector2 FROM positions
        ).normalized); // Normalize and rotate vector2

        DestinationPositionHolder = SimplifiedPosition + new Vector3(AimDirection.x, 0, AimDirection.y) * Persist.SpinGameplay.AngleControlInput.MaxExtend; // Set destination position holder

        // The marker is moved 0.11 to the side of the destination, at right angles to the aim
        // direction, so it sits beside the aim point rather than on top of it.
        PositionIndicator.transform.position = DestinationPositionHolder + Vector3.Cross(new Vector3(AimDirection.x, 0, AimDirection.y), Vector3.up) * -0.11f; // Set position indicator position

        PositionIndicator.transform.LookAt(DestinationPositionHolder); // Make position indicator look at destination
        PositionIndicator.transform.Rotate(new Vector3(90f, 0f, 0f), Space.Self); // Rotate position indicator
        PositionIndicator.SetActive(true); // Activate position indicator

        // This is an unsigned angle from world forward to the target direction. It matches the
        // folded 0..180 value compared in SpinInstructionStageCheck.
        RotationAngleHolder = Mathf.Abs(Vector3.SignedAngle(Vector3.forward, DestinationPositionHolder - SimplifiedPosition, Vector3.up)); // Calculate rotation angle holder

        DragHandHolder.gameObject.SetActive(true); // Activate drag hand holder
        DragHandHolder.SetInteger("Stage", 1); // Set animator stage
    }

    private void SpinInstruction5(bool Reset)
    {
        //shooting tutorial with angle
        Vector3 SimplifiedPosition = new Vector3(0f, ShooterVerticalCoordinateHelper, 0f);

        InstructionIndex = 5; // Set instruction index to 5

        //delay
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        //adjust shooter position and length of aiming trasnform
        ToggleSpinMarble(1, true); // Toggle second marble active
        Persist.SpinMarbleCollection[1].RigidbodyMarble.Sleep(); // Put second marble into sleep mode
        Persist.SpinMarbleCollection[1].RigidbodyMarble.position = StartingSpinPositions[1]; // Reset second marble position

        //shooter setup- adjust cue ball position
        Persist.SpinGameplay.CurrentShooter.transform.position = SimplifiedPosition; // Set position of current shooter

        //shooter setup- adjust shooter height and border rotation
        Persist.SpinGameplay.StartShooterPlacement(); // Start shooter placement

        DragHandImage.sprite = DragHandImageSprites[0]; // Set drag hand image sprite

        //instructions
        if (Reset)
        {
            InstructionText.InitiateTutorialInstruction("No worries, try shooting again!", 0, null); // Initiate tutorial instruction
        }
        else
        {
            InstructionText.InitiateTutorialInstruction("Now shoot!", 0, null); // Initiate tutorial instruction
        }

        DragHandHolder.gameObject.SetActive(false); // Deactivate drag hand holder
        PositionIndicator.SetActive(false); // Deactivate position indicator

        //activate shooting buttons
        Persist.SpinGameplay.RemainingShooters.ShootersCount = 4f; // Set shooters count
        Persist.SpinRotationDome.enabled = false; // Disable rotation dome
        Persist.SpinPlaycircle.enabled = false; // Disable playcircle
        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = true; // Enable break power button image
        Persist.SpinGameplay.BreakPowerButton.PowerHaloImage.enabled = true; // Enable break power halo image

        // This reuses the destination from step 4, so a retry fires along the same taught angle.
        Persist.SpinGameplay.AimingHelper.LookAt(DestinationPositionHolder); // Make aiming helper look at destination

        //initiate fake 9-ball rules
        Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval = true; // Mark shooter for retrieval

        //tutorial notifier
        StartTutorialNotifier(); // Start tutorial notifier
        // The release window is made slightly stricter than in step 2 (0.45 instead of 0.4).
        ShootingPowerReleaseValueLower = 0.45f; // Set lower limit of shooting power release
        ShootingPowerReleaseValueHigher = 1f; // Set higher limit of shooting power release

        InstructionPushPointer.gameObject.SetActive(true); // Activate instruction push pointer

        AimingStarted = true; // Set aiming started flag
    }

    private void SpinInstruction6()
    {
        InstructionIndex = 6; // Set instruction index to 6

        //delay
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        //talk about rules
        CloseInformationFlag = false; // Disable close information flag

        // The message only changes based on whether the cue ball ended on the red ring.
        if (!Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval)
        {
            InstructionText.InitiateTutorialInstruction("Excellent shot!\n\nHowever, the cue ball almost ended up in the red ring, which would normally result in a penalty.\n\nYou can avoid that by using spin shots - let's see how to do them! ", 0, new InputWindowButton() // Initiate tutorial instruction
            {
                ButtonText = "Teach me!",
                ButtonAction = () =>
                {
                    CloseInformationFlag = true; // Set close information flag
                },
            });
        }
        else
        {
            InstructionText.InitiateTutorialInstruction("Excellent shot!\n\nHowever, the cue ball ended up in the red ring, which would normally result in a penalty.\n\nYou can avoid that by using spin shots - let's see how to do them! ", 0, new InputWindowButton() // Initiate tutorial instruction
            {
                ButtonText = "Teach me!",
                ButtonAction = () =>
                {
                    CloseInformationFlag = true; // Set close information flag
                },
            });
        }
    }

    private void SpinInstruction7()
    {
        InstructionIndex = 7; // Set instruction index to 7

        //delay
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = true; // Activate ball button image

        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = false; // Deactivate break power button image
        Persist.SpinGameplay.BreakPowerButton.PowerHaloImage.enabled = false; // Deactivate break power halo image

        InstructionPushPointer.gameObject.SetActive(true); // Activate instruction push pointer
        InstructionText.InitiateTutorialInstruction("Retrieve the cue ball and let's pocket the red ball!", 0, null); // Initiate tutorial instruction

        ToggleSpinMarble(2, true); // Toggle third marble active
    }

    private void SpinInstruction8()
    {
        //backward spin instruction
        Quaternion PointerRotation = InstructionPushPointer.rotation;

        InstructionIndex = 8; // Set instruction index to 8

        //delay
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        //disable player inputs
        Persist.SpinRotationDome.enabled = false; // Disable rotation dome

        //disable shoot buttons
        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = false; // Deactivate ball button image

        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = false; // Deactivate break power button image
        Persist.SpinGameplay.BreakPowerButton.PowerHaloImage.enabled = false; // Deactivate break power halo image

        InstructionText.InitiateTutorialInstruction("Here you can adjust the type of spin you give to the cue ball by moving the red dot.\n\nGive your next shot a backward spin by dragging the red dot to the white hexagon's lower part.", 0, null); // Initiate tutorial instruction

        //push pointer
        PositionIndicator.SetActive(false); // Deactivate position indicator
        DragHandHolder.gameObject.SetActive(false); // Deactivate drag hand holder

        Persist.SpinGameplay.ShooterContactPoint.Holder.enabled = true; // Enable shooter contact point holder
        Persist.SpinGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = true; // Enable shooter contact point target

        // The pointer is flipped 180 degrees around y so it points the other way, toward the
        // contact point panel.
        PointerRotation.eulerAngles = new Vector3(0f, 180f, 0f); // Set pointer rotation

        InstructionPushPointer.gameObject.SetActive(true); // Activate instruction push pointer
        // This places the pointer one panel width plus 35 units to the left of the contact panel,
        // scaled by the canvas scale.
        InstructionPushPointer.SetPositionAndRotation(Persist.SpinGameplay.ShooterContactPoint.Holder.transform.position + new Vector3(-Persist.SpinGameplay.ShooterContactPoint.Holder.rectTransform.sizeDelta.x - 35f, 0f, 0f) * Persist.PlaygroundCanvas.transform.localScale.x, PointerRotation); // Set instruction push pointer position and rotation

        //shooter setup- adjust shooter height and border rotation
        Persist.SpinGameplay.StartShooterPlacement(); // Start shooter placement

        //adjust aiming transformation
        Persist.SpinGameplay.AimingHelper.LookAt(new Vector3(StartingSpinPositions[2].x, ShooterVerticalCoordinateHelper, StartingSpinPositions[2].z)); // Make aiming helper look at starting spin position
    }

    /// <summary>
    /// Step 9 is the backward spin shot at marble 2. The contact dot is kept on the lower line (y
    /// -42.5). On the first attempt its x is taken from where the player left it, clamped to
    /// -140..-60. On a retry it is re-centred at x -100.
    /// </summary>
    private void SpinInstruction9(bool Reset)
    {
        //spin shots - backward spin and aiming
        Vector3 ContactPointLocalPosition = Persist.SpinGameplay.ShooterContactPoint.Target.localPosition; // Store local position of shooter contact point target

        //new shooter
        ToggleSpinMarble(2, true); // Toggle third marble active
        Persist.SpinMarbleCollection[2].RigidbodyMarble.Sleep(); // Put third marble into sleep mode
        Persist.SpinMarbleCollection[2].transform.position = StartingSpinPositions[2]; // Reset third marble position
        Persist.SpinMarbleCollection[2].SphereShadow.gameObject.SetActive(true); // Activate shadow of third marble

        //shooter setup- adjust cue ball position
        Persist.SpinGameplay.CurrentShooter.transform.position = new Vector3(0f, ShooterVerticalCoordinateHelper, 0f); // Set position of current shooter

        //shooter setup- adjust shooter height and border rotation
        Persist.SpinGameplay.StartShooterPlacement(); // Start shooter placement

        InstructionIndex = 9; // Set instruction index to 9

        //delay
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        //instruction text
        if (Reset)
        {
            InstructionText.InitiateTutorialInstruction("No worries, try shooting again!", 0, null); // Initiate tutorial instruction
        }
        else
        {
            InstructionText.InitiateTutorialInstruction("Now shoot!", 0, null); // Initiate tutorial instruction
        }


        DragHandHolder.gameObject.SetActive(false); // Deactivate drag hand holder
        PositionIndicator.SetActive(false); // Deactivate position indicator

        InstructionPushPointer.gameObject.SetActive(false); // Deactivate instruction push pointer

        //disable inputs
        Persist.SpinRotationDome.enabled = false; // Disable rotation dome
        Persist.SpinPlaycircle.enabled = false; // Disable playcircle

        //activate shooting button
        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = true; // Enable break power button image
        Persist.SpinGameplay.BreakPowerButton.PowerHaloImage.enabled = true; // Enable break power halo image

        //(re)activate mark for retrieval (deactivates during break shot)
        Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval = true; // Mark current shooter for retrieval

        Persist.SpinGameplay.ShooterContactPoint.Target.localPosition = ContactPointLocalPosition; // Set local position of shooter contact point target

        TutorialNotifierHolder.enabled = true; // Enable tutorial notifier holder
        TutorialNotifierText.enabled = true; // Enable tutorial notifier text

        //float for power limit
        float ContactPointX = Mathf.Clamp(ContactPointLocalPosition.x, -140f, -60f);

        if (!Reset) //read out the last shooting position and pre-place shooting dot accordingly
        {
            Persist.SpinGameplay.ShooterContactPoint.Target.localPosition = new Vector3(ContactPointX, -42.5f, ContactPointLocalPosition.z);
        }
        else //place the shooting dot in the middle
        {
            Persist.SpinGameplay.ShooterContactPoint.Target.localPosition = new Vector3(-100f, -42.5f, ContactPointLocalPosition.z);
        }

        // This window is stricter again (0.55), because this shot must also carry backward spin.
        ShootingPowerReleaseValueLower = 0.55f; // Set lower limit of shooting power release
        ShootingPowerReleaseValueHigher = 1f; // Set higher limit of shooting power release

        //tutorial notifier
        StartTutorialNotifier(); // Start tutorial notifier

        Persist.SpinGameplay.AimingHelper.LookAt(new Vector3(StartingSpinPositions[2].x, ShooterVerticalCoordinateHelper, StartingSpinPositions[2].z)); // Make aiming helper look at starting spin position

        AimingStarted = true; // Set aiming started flag
    }

    private void SpinInstruction10()
    {
        //recap to see effect
        CloseInformationFlag = false; // Disable close information flag

        InstructionIndex = 10; // Set instruction index to 10

        //delay
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration
        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = true; // Enable break power button image
        Persist.SpinGameplay.ShooterContactPoint.Holder.enabled = true; // Enable shooter contact point holder
        Persist.SpinGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = true; // Enable shooter contact point target

        InstructionText.InitiateTutorialInstruction("Nice! The backward spin shot is very important in Spin mode for two reasons: \n\n - it keeps the cue ball away from the red ring foul zone\n\n - it moves the cue ball back to the table's center, making your next shot easier", 0, new InputWindowButton()
        {
            ButtonText = "Got it!",
            ButtonAction = () =>
            {
                SpinInstruction10a(); // Proceed to spin instruction 10a
            },
        });

        if (Persist.PhysicsAudio != null) // If physics audio is not null
        {
            Persist.PhysicsAudio.BallCollisionSoundsEnabled = true; // Enable ball collision sounds
        }
    }

    private void SpinInstruction10a()
    {
        //expert tip
        InstructionText.InitiateTutorialInstruction("Expert tip:\n\nWhen shooting, you can also specify power by dragging outside the Shoot button while holding it.\n\nWith this technique, you won't have to worry about timing your charge-up!\n\nYou can also check out the keyboard shortcuts by pressing F1.", 0, new InputWindowButton()
        {
            ButtonText = "Okay!",
            ButtonAction = () =>
            {
                CloseInformationFlag = true;
            },
        });
    }

    /// <summary>
    /// Step 11 resets the field and introduces the spin feature. It can be reached from the normal
    /// flow, or from the "skip" choice with Normal false. Normal is not read here, so both paths do
    /// the same thing.
    /// </summary>
    private void SpinInstruction11(bool Normal)
    {
        CloseInformationFlag = false; // Disable close information flag

        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = true; // Enable break power button image
        Persist.SpinGameplay.ShooterContactPoint.Holder.enabled = true; // Enable shooter contact point holder
        Persist.SpinGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = true; // Enable shooter contact point target

        ShootingPowerNotifier = false; // Disable shooting power notifier

        InstructionIndex = 11; // Set instruction index to 11
        Persist.SpinRotationDome.enabled = false; // Disable rotation dome

        InstructionText.InitiateTutorialInstruction("Now that the basics are out of the way, let's introduce the special feature of Spin mode.", 0, new InputWindowButton()
        {
            ButtonText = "Spin it!",
            ButtonAction = () =>
            {
                CloseInformationFlag = true; // Set close information flag
            },
        });

        if (Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.BallCollisionSoundsEnabled = true; // Enable ball collision sounds
        }

        //reset the playfield
        Vector3[] StartingPositions = new Vector3[]
        {
                new Vector3(0.7f, 0.0635f, 0.23f),
                new Vector3(0.232f, 0.0635f, 0.0926f),
                new Vector3(0.221f, 0.0635f, -0.311f),
                new Vector3(0.76f, 0.0635f, 0.895f),
                new Vector3(0.828f, 0.0635f, -0.632f),
                new Vector3(-0.173f, 0.0635f, 0.622f),
                new Vector3(-0.514f, 0.0635f, 0.0108f),
                new Vector3(-0.1f, 0.0635f, -0.904f),
                new Vector3(-1.111f, 0.0635f, -0.685f),
        };

        //turn balls inactive
        for (int i = 0; i < 9; i++)
        {
            // The positions are set before the marbles are hidden. Step 12 shows them again at
            // these spots, with random rotations.
            Persist.SpinMarbleCollection[i].Pocketed = false;
            Persist.SpinMarbleCollection[i].transform.position = StartingPositions[i];
            ToggleSpinMarble(i, false);
        }

        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration
    }

    private void SpinInstruction12()
    {
        //introduce the numeration system
        if(Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.LoopAudioSource.pitch = 1f;
            Persist.PhysicsAudio.LoopAudioSource.UnPause();
        }
        
        //respawn the balls
        for (int i = 0; i < 9; i++)
        {
            ToggleSpinMarble(i, true, true);
        }

        Persist.SpinGameplay.SpinPlaygroundStartControl.NumerationHelper.gameObject.SetActive(true); // Activate game object
        Persist.SpinGameplay.SpinPlaygroundStartControl.NumerationHelper.RepositionNumerators(); // Reposition numerators

        CloseInformationFlag = false; // Disable close information flag

        InstructionIndex = 12; // Set instruction index to 12

        InstructionText.InitiateTutorialInstruction("Spin mode is based on the rules of 9-ball billiards.\n\nTo win, you need to pocket the balls in a numerical order.\n\nSinking a ball out of order will incur a penalty.", 1, new InputWindowButton()
        {
            ButtonText = "Understood!",
            ButtonAction = () =>
            {
                CloseInformationFlag = true; // Set close information flag
            },
        });

        if (Persist.PhysicsAudio != null) // If physics audio is not null
        {
            Persist.PhysicsAudio.BallCollisionSoundsEnabled = true; // Enable ball collision sounds
        }

        //deactivate cue ball for illustration purpose and reset rotation
        Persist.SpinGameplay.CurrentShooter.gameObject.SetActive(false); // Deactivate current shooter
        // The table now turns 0.05 degrees per physics step during the demonstration, slower than
        // the 0.075 default.
        RotationIncrement = 0.05f;
        Spinning = true; // Start spinning

        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration
    }

    private void SpinInstruction13()
    {
        //go through shop elements
        Persist.SpinGameplay.ShooterContactPoint.ForceBackwardSpin = true; // Force backward spin

        //hide number helper
        Persist.SpinGameplay.SpinPlaygroundStartControl.NumerationHelper.gameObject.SetActive(false); // Deactivate game object

        //shooter setup- adjust shooter height and border rotation
        Persist.SpinGameplay.StartShooterPlacement(); // Start shooter placement

        //deactivate cue ball
        Persist.SpinGameplay.CurrentShooter.gameObject.SetActive(false); // Deactivate current shooter

        //deactivate shooting buttons
        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = false; // Disable break power button image

        //deactivate aiming transform
        Persist.SpinGameplay.AimingHelper.gameObject.SetActive(false); // Deactivate game object

        //activate arrow pointer for tutorial
        Persist.SpinGameplay.ArrowPointer.Repetitions = 700;
        Persist.SpinGameplay.ArrowPointer.Block = false;
        Persist.SpinGameplay.ArrowPointer.ToggleArrowPointer(true, 0);

        Persist.SpinGameplay.ShooterContactPoint.Holder.gameObject.SetActive(false); // Deactivate game object
        Persist.SpinGameplay.ShooterContactPoint.Target.gameObject.SetActive(false); // Deactivate game object

        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        CloseInformationFlag = false; // Disable close information flag

        InstructionIndex = 13; // Set instruction index to 13

        Persist.SpinGameplay.WindUpButton.transform.parent.gameObject.SetActive(true); // Enable game object
        Persist.SpinGameplay.SpinPlaygroundStartControl.NumerationHelper.WhiteArrowHide = true;
        HelperButtonsElements[0].SetActive(true);
        HelperButtonsElements[1].SetActive(true);

        InstructionText.InitiateTutorialInstruction("Before shooting, a white arrow will point to the next ball in the sequence.\n\nYou can turn on the number labels by pressing and holding the purple Help button.\n\nYou can speed up the table's rotation speed by pressing and holding the red Windup button.", 1, new InputWindowButton()
        {
            ButtonText = "Got it!",
            ButtonAction = () =>
            {
                CloseInformationFlag = true; // Set close information flag
            },
        });

        InstructionText.BackgroundControlInput.InitiateSoundSkip = true; // Enable sound skip
    }

    /// <summary>
    /// Step 14 is the practice round for ball 1, starting with the cue ball centred and the table
    /// at 83 degrees. The shoot button stays disabled until DelayedTutorialNotifier sees the table
    /// inside the 115..120 degree window. HelperCount counts attempts. On the third try (count 2 or
    /// more) the ball is pocketed automatically and the tutorial moves to step 15.
    /// </summary>
    private void SpinInstruction14(bool Reset)
    {
        //spin tutorial playground
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        {
            //track events
            if (!Reset && InstructionIndex >= MaxStepReached && TutorialUnfinished)
            {
                AnalyticsComponent.SendTutorialTestStartedEvent("Spin"); // Send event for tutorial test started
            }
        }

        InstructionIndex = 14; // Set instruction index to 14

        //activate pointer arrow for first ball
        Persist.SpinGameplay.ArrowPointer.Repetitions = 4;
        Persist.SpinGameplay.ArrowPointer.gameObject.SetActive(true);
        Persist.SpinGameplay.ArrowPointer.ToggleArrowPointer(true, 0);

        //shooter setup - unassess cue ball
        Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval = false;
        Persist.SpinGameplay.CurrentShooter.ToggleShooter(true);

        //activate shooting buttons
        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = true;
        Persist.SpinGameplay.ShooterContactPoint.Holder.gameObject.SetActive(true);
        Persist.SpinGameplay.ShooterContactPoint.Target.gameObject.SetActive(true);

        //restart aiming
        Persist.SpinGameplay.StartAiming();

        Persist.SpinGameplay.RemainingShooters.ShootersCount = 3f; // Set shooters count
        Persist.SpinPlaycircle.enabled = false; // Disable playcircle
        Persist.SpinGameplay.AimingHelper.gameObject.SetActive(true); // Activate game object
        ShootingPowerReleaseValueLower = 0.6f; // Set lower limit of shooting power release
        ShootingPowerReleaseValueHigher = 1f; // Set higher limit of shooting power release

        StartTutorialNotifier(); // Start tutorial notifier

        AimingStarted = true; // Set aiming started flag

        //additional instructions
        HelperButtonsElements[0].SetActive(true);
        HelperButtonsElements[1].SetActive(false);

        CloseInformationFlag = false; // Disable close information flag

        if (Reset)
        {
            InstructionText.InitiateTutorialInstruction("No worries, try again! Follow the text cues to hit the right timing!", 0, null); // Initiate tutorial instruction
        }
        else
        {
            InstructionText.InitiateTutorialInstruction("Let's practice! Try pocketing the yellow number 1 ball.\n\nFollow the text cues above the shoot button to get the right timing and power!", 0, null); // Initiate tutorial instruction
            HelperCount = 0;
        }

        //new marble setup - number 4 is preparation only
        Persist.SpinMarbleCollection[2].transform.position = StartingSpinPositions[3];

        //hide marbles
        for (int i = 2; i < 9; i++)
        {
            ToggleSpinMarble(i, false);
        }

        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = true;

        //show marble 1 and 2
        ToggleSpinMarble(0, true);
        Persist.SpinMarbleCollection[0].transform.position = StartingSpinPositions[0];
        ToggleSpinMarble(1, true);
        Persist.SpinMarbleCollection[1].transform.position = StartingSpinPositions[1];

        // After two failed attempts, the cue ball is set on marble 1's spot and that marble is
        // marked pocketed, so the player is not stuck.
        if (HelperCount >= 2)
        {
            Persist.SpinGameplay.CurrentShooter.transform.position = StartingSpinPositions[0];
            Persist.SpinMarbleCollection[0].gameObject.SetActive(false);
            Persist.SpinMarbleCollection[0].Pocketed = true;
            SpinInstruction15(false);
        }
        else
        {
            //shooter setup- adjust cue ball position
            Persist.SpinGameplay.CurrentShooter.transform.position = new Vector3(0f, ShooterVerticalCoordinateHelper, 0f); // Set position of current shooter

            Persist.SpinGameplay.StartShooterPlacement(); // Start shooter placement

            // The button stays off here. The delayed notifier turns it on only inside the angle
            // window, which enforces the timing.
            Persist.SpinGameplay.BreakPowerButton.enabled = false; // Disable break power button

            //shooter setup - redo border rotation
            Persist.SpinGameplay.BorderTransform.eulerAngles = new Vector3(0f, 83f, 0f); // Set border rotation

            Persist.SpinGameplay.AimingHelper.LookAt(new Vector3(StartingSpinPositions[0].x, ShooterVerticalCoordinateHelper, StartingSpinPositions[0].z)); // Look at starting spin position
            Persist.SpinGameplay.AngleControlInput.ExtendAngleHelper(); //auto-extend to the correct angle at the start

            DelayedTutorialNotifierActivated = true; // Enable delayed tutorial notifier

            DelayedTutorialNotifierStartAngle = 115f; // Set start angle for delayed tutorial notifier
            DelayedTutorialNotifierEndAngle = 120f; // Set end angle for delayed tutorial notifier

            HelperCount += 1;
        }
    }

    /// <summary>
    /// Step 15 targets ball 2 from wherever the cue ball stopped. The "Press!" window depends on
    /// how far the cue ball is from the centre. Once HelperCount reaches 2, the cue ball is
    /// re-centred and a fixed 95..105 degree window is used. At 3, the ball is pocketed
    /// automatically.
    /// </summary>
    private void SpinInstruction15(bool Reset)
    {
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        //track events
        if (!Reset && InstructionIndex >= MaxStepReached && TutorialUnfinished)
        {
            // HelperCount is reported before it is reset, so the event carries the number of tries
            // the previous ball took.
            AnalyticsComponent.SendTutorialTestPassedEvent("Spin", 1, HelperCount); // Send event for tutorial test passed
        }

        InstructionIndex = 15; // Set instruction index to 15

        Persist.SpinGameplay.CurrentShooter.ToggleShooter(true);
        Persist.SpinGameplay.StartAiming();

        //additional helper
        HelperButtonsElements[0].SetActive(true);

        Persist.SpinGameplay.RemainingShooters.ShootersCount = 3f; // Set shooters count

        Persist.SpinGameplay.AimingHelper.gameObject.SetActive(true); // Activate game object

        AimingStarted = true; // Set aiming started flag

        CloseInformationFlag = false; // Disable close information flag

        if (Reset)
        {
            InstructionText.InitiateTutorialInstruction("No worries, try again! Follow the text cues to hit the right timing!", 0, null); // Initiate tutorial instruction
        }
        else
        {
            ShooterPositionHolder = Persist.SpinGameplay.CurrentShooter.transform.position; // Store current shooter position

            InstructionText.InitiateTutorialInstruction("Great shot! You will notice that the table is now spinning faster.\n\nThe table's spin will get quicker the more balls you pocket.\n\nNow try to pocket the blue number 2 ball - no shooting power text cues this time!", 0, null); // Initiate tutorial instruction

            HelperCount = 0;
        }

        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = true; // Enable ball button image

        //reset next marble
        Persist.SpinMarbleCollection[1].transform.position = StartingSpinPositions[1]; // Set position of marble

        ToggleSpinMarble(1, true);

        ShootingPowerNotifier = false; // Disable shooting power notifier

        DelayedTutorialNotifierActivated = true; // Enable delayed tutorial notifier

        if (HelperCount >= 2)
        {
            DelayedTutorialNotifierStartAngle = 95f; // Set start angle for delayed tutorial notifier
            DelayedTutorialNotifierEndAngle = 105f; // Set end angle for delayed tutorial notifier

            ShooterPositionHolder = new Vector3(0f, ShooterVerticalCoordinateHelper, 0f); // Set shooter position holder
        }
        else
        {
            // The window opens between 102.5 degrees (cue ball centred) and 115 degrees (cue ball
            // on the ring edge at 1.375). It is lerped unclamped, so positions past the edge push
            // it further. Example: a distance of 0.6875 gives 108.75 to 118.75.
            DelayedTutorialNotifierStartAngle = Mathf.LerpUnclamped(102.5f, 115f, (Vector3.Distance(ShooterPositionHolder, new Vector3(0f, ShooterVerticalCoordinateHelper, 0f)) / 1.375f)); // lerp the start angle by cue ball distance from center
            DelayedTutorialNotifierEndAngle = DelayedTutorialNotifierStartAngle + 10f;
        }
        
        //auto-pocket the cue ball if skip
        if (HelperCount >= 3)
        {
            Persist.SpinGameplay.CurrentShooter.transform.position = StartingSpinPositions[1];
            Persist.SpinMarbleCollection[1].gameObject.SetActive(false);
            Persist.SpinMarbleCollection[1].Pocketed = true;
            SpinInstruction16(false);
        }
        else
        {
            //shooter setup- adjust cue ball position
            Persist.SpinGameplay.CurrentShooter.transform.position = ShooterPositionHolder;

            Persist.SpinGameplay.ArrowPointer.ToggleArrowPointer(true, 1);

            //shooter setup- adjust shooter height and border rotation
            Persist.SpinGameplay.StartShooterPlacement(); // Start shooter placement

            Persist.SpinGameplay.BreakPowerButton.enabled = false;

            //shooter setup - redo border rotation
            Persist.SpinGameplay.BorderTransform.eulerAngles = new Vector3(0f, 50f, 0f);

            //adjust aiming transformation
            Persist.SpinGameplay.AimingHelper.LookAt(new Vector3(StartingSpinPositions[1].x, ShooterVerticalCoordinateHelper, StartingSpinPositions[1].z)); // Look at marble position
            Persist.SpinGameplay.AngleControlInput.ExtendAngleHelper(); //auto-extend to the correct angle at the start

            HelperCount += 1;
        }

    }

    /// <summary>
    /// Step 16 is the unassisted shot at ball 3 (marble 2). The timing notifier is off and the
    /// shoot button is on. Rotating the playcircle and dome are re-enabled, like normal play.
    /// Auto-pocketing after two failures works as in step 15.
    /// </summary>
    private void SpinInstruction16(bool Reset)
    {
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        //track event
        if (!Reset && InstructionIndex >= MaxStepReached && TutorialUnfinished)
        {
            AnalyticsComponent.SendTutorialTestPassedEvent("Spin", 2, HelperCount); // Send event for tutorial test passed
        }

        InstructionIndex = 16; // Set instruction index to 16

        //shooter setup- adjust cue ball position
        Persist.SpinGameplay.CurrentShooter.ToggleShooter(true);

        Persist.SpinGameplay.StartAiming();

        Persist.SpinGameplay.RemainingShooters.ShootersCount = 3f; // Set shooters count

        Persist.SpinGameplay.AimingHelper.gameObject.SetActive(true); // Activate game object

        AimingStarted = true; // Set aiming started flag

        CloseInformationFlag = false; // Disable close information flag

        if (Reset)
        {
            InstructionText.InitiateTutorialInstruction("No worries, try again!", 0, null); // Initiate tutorial instruction
        }
        else
        {
            ShooterPositionHolder = Persist.SpinGameplay.CurrentShooter.transform.position; // Store current shooter position

            InstructionText.InitiateTutorialInstruction("Good! One more to go - try to pocket the red number 3.\n\nNo text hints at all this time.", 0, null); // Initiate tutorial instruction

            HelperCount = 0;
        }

        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = true;

        //reposition last ball & set up aiming adjustments
        Persist.SpinMarbleCollection[2].transform.position = StartingSpinPositions[3];

        //additional helper info
        {
            HelperButtonsElements[0].SetActive(true);
            ToggleSpinMarble(2, true);
            ShootingPowerNotifier = false; // Disable shooting power notifier
            DelayedTutorialNotifierActivated = false; // Disable delayed tutorial notifier

            if (HelperCount >= 2)
            {
                ShooterPositionHolder = new Vector3(0f, ShooterVerticalCoordinateHelper, 0f); // Set shooter position holder
            }
        }

        //auto-pocket the cue ball if skip
        if (HelperCount >= 3)
        {
            Persist.SpinGameplay.CurrentShooter.transform.position = StartingSpinPositions[3];
            Persist.SpinMarbleCollection[2].gameObject.SetActive(false);
            Persist.SpinMarbleCollection[2].Pocketed = true;
            SpinInstruction17();
        }
        else
        {
            //shooter setup- adjust cue ball position
            Persist.SpinGameplay.CurrentShooter.transform.position = ShooterPositionHolder;

            Persist.SpinGameplay.ArrowPointer.ToggleArrowPointer(true, 2);

            //shooter setup- adjust shooter height and border rotation
            Persist.SpinGameplay.StartShooterPlacement(); // Start shooter placement

            //adjust aiming transformation
            Persist.SpinGameplay.AimingHelper.LookAt(new Vector3(StartingSpinPositions[3].x, ShooterVerticalCoordinateHelper, StartingSpinPositions[3].z)); // Look at marble position

            Persist.SpinGameplay.BreakPowerButton.enabled = true;
            // The aim line is drawn from the cue ball's distance to the target, clamped to the
            // input's MinExtend..MaxExtend range.
            Persist.SpinGameplay.AngleControlInput.Helper.SetPositions(new Vector3[]
            {
                    Vector3.zero,
                    new Vector3(0f, 0f, Mathf.Clamp(Vector3.Distance(ShooterPositionHolder, new Vector3(StartingSpinPositions[3].x, ShooterVerticalCoordinateHelper, StartingSpinPositions[3].z)), Persist.SpinGameplay.AngleControlInput.MinExtend, Persist.SpinGameplay.AngleControlInput.MaxExtend)),
            });

            Persist.SpinPlaycircle.enabled = true;
            Persist.SpinPlaycircle.RotatingPlaycircle = false;

            Persist.SpinRotationDome.enabled = true;
            Persist.SpinRotationDome.Rotating = false;

            HelperCount += 1;
        }

    }

    private void SpinInstruction17()
    {
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        CloseInformationFlag = false; // Disable close information flag

        if (InstructionIndex >= MaxStepReached && TutorialUnfinished)
        {
            AnalyticsComponent.SendTutorialTestPassedEvent("Spin", 3, HelperCount); // Send event for tutorial test passed
        }

        InstructionIndex = 17; // Set instruction index to 17

        Persist.SpinGameplay.ShootingElementsVisibility("Retrieving"); // Set visibility of shooting elements to "Retrieving"
        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = false; // Disable ball button image

        //deactivate every helper
        HelperButtonsElements[0].SetActive(false);

        //instructions
        InstructionText.InitiateTutorialInstruction("It's not easy, but practice makes perfect. You will be a king of the table in no time!\n\nRemember - you can use the Windup button to get the table in a good position faster.\n\nYou can also cancel shots by dragging outside and then inside the Shoot button.", 0, new InputWindowButton()
        {
            ButtonText = "Got it!",
            ButtonAction = () =>
            {
                CloseInformationFlag = true; // Set close information flag
            },
        });
    }
    private void SpinInstruction18()
    {
        Quaternion PointerRotation = InstructionPushPointer.rotation;

        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        CloseInformationFlag = false; // Disable close information flag

        InstructionIndex = 18; // Set instruction index to 18

        Persist.SpinGameplay.RemainingShooters.ShootersCount = 3f; // Set shooters count
        // An increment of 0 is passed to refresh the lives display after the count has been forced
        // to 3.
        Persist.SpinGameplay.RemainingShooters.IncrementShooters(0f); // Increment shooters

        Persist.SpinGameplay.RemainingShooters.ShootersIndicators[0].enabled = true; // Enable shooters indicator
        Persist.SpinGameplay.RemainingShooters.ShootersIndicators[1].enabled = true; // Enable shooters indicator
        Persist.SpinGameplay.RemainingShooters.ShootersIndicators[2].enabled = true; // Enable shooters indicator
        Persist.SpinGameplay.RemainingShooters.ShootersIndicators[3].enabled = true; // Enable shooters indicator

        InstructionText.InitiateTutorialInstruction("This panel shows the amount of cue balls (lives) you have left.\n\nEvery foul you commit will reduce your cue balls.\n\nWhen you run out of cue balls, you will lose.", 0, new InputWindowButton()
        {
            ButtonText = "Okay!",
            ButtonAction = () =>
            {
                CloseInformationFlag = true; // Set close information flag
            },
        });

        PointerRotation.eulerAngles = new Vector3(0f, 0f, 0f); // Set pointer rotation

        InstructionPushPointer.gameObject.SetActive(true); // Activate instruction push pointer
        // The pointer is placed half an indicator width to the left of the last lives indicator,
        // scaled by the canvas scale.
        InstructionPushPointer.SetPositionAndRotation(Persist.SpinGameplay.RemainingShooters.ShootersIndicators[3].transform.position + new Vector3(-Persist.SpinGameplay.RemainingShooters.ShootersIndicators[3].rectTransform.sizeDelta.x / 2, 0f, 0f) 
            * Persist.PlaygroundCanvas.transform.localScale.x, PointerRotation); // Set instruction push pointer position and rotation
    }

    private void SpinInstruction19()
    {
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        CloseInformationFlag = false; // Disable close information flag

        InstructionIndex = 19; // Set instruction index to 19

        Persist.SpinGameplay.RemainingShooters.ShootersCount = 3f; // Set shooters count

        //pointing arrow
        InstructionPushPointer.gameObject.SetActive(false); // Deactivate instruction push pointer

        //some text
        InstructionText.InitiateTutorialInstruction("You will lose 1 cue ball and shoot from the center for your next shot:\n\n-when the cue ball ends up in a pocket or on the red ring\n\n-when you fail to pocket the correct ball with your shot\n\nAlways think about where the cue ball will come to rest after shooting!", 0, new InputWindowButton()
        {
            ButtonText = "Understood!",
            ButtonAction = () =>
            {
                CloseInformationFlag = true; // Set close information flag
            },
        });
    }
    private void SpinInstruction20()
    {
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        CloseInformationFlag = false; // Disable close information flag

        InstructionIndex = 20; // Set instruction index to 20

        if (Persist.CurrencyWindow != null)
        {
            Persist.CurrencyWindow.ToggleCurrencyWindow(true); // Toggle currency window
        }

        //first win, spin starting from center
        InstructionText.InitiateTutorialInstruction("One final thing - you will be rewarded with yellow gems for every win in Spin mode.\n\nIf you manage to win without using extra cue balls, you will also receive red gems.", 0, new InputWindowButton()
        {
            ButtonText = "Got it!",
            ButtonAction = () =>
            {
                CloseInformationFlag = true; // Set close information flag
            },
            CloseInputWindow = true,
        });
    }

    private void SpinInstruction21()
    {
        DelayStart = Time.fixedTime; // Set delay start time
        DelayDuration = 0f; // Set delay duration

        CloseInformationFlag = false; // Disable close information flag

        InstructionIndex = 21; // Set instruction index to 21

        InstructionText.InitiateTutorialInstruction("Congratulations, this is the end of the tutorial!\n\nIf you are still confused, you can restart the tutorial via the button in the top right.\n\nThere are also tutorial posters in the loading screens, if you need a refresher course.", 3, new InputWindowButton()
        {
            ButtonText = "Let's play!",
            ButtonAction = () =>
            {
                ProceedToGame(); // Proceed to game
            },
            CloseInputWindow = true,
        });

        if (Persist.CurrencyWindow != null) // Check if Persist.CurrencyWindow is not null
        {
            Persist.CurrencyWindow.ToggleCurrencyWindow(false); // Toggle currency window to false
        }
    }

    /// <summary>
    /// Called when a shot is released. After the delay, PassiveStillnessCheck starts polling every
    /// 0.3 s until everything is at rest. Clearing AimingStarted here is what lets the stage checks
    /// judge the shot.
    /// </summary>
    public void StartPassiveStillnessCheck(float Delay)
    {
        //wait to check for one ball left
        PassiveStillnessCheckActivated = true;

        // Time.time is used here, not fixed time, so the delay is in real game time whatever the
        // physics steps are doing.
        PassiveStillnessCheckTick = Time.time + Delay;

        InstructionText.BackgroundControlInput.InitiateSoundSkip = true; // Enable sound skip
        InstructionText.CloseInputWindow(); // Close input window

        ShotReleased = true; // Set shot released flag
        AimingStarted = false; // Reset aiming started flag

        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = false; // Disable ball button image
        DelayedTutorialNotifierActivated = false; // Disable delayed tutorial notifier
        HelperButtonsElements[0].SetActive(false);
    }

    private void PassiveStillnessCheck()
    {
        if (PassiveStillnessCheckActivated && Time.time > PassiveStillnessCheckTick)
        {
            if (StillnessCheck())
            {
                //stop checking
                PassiveStillnessCheckActivated = false;
                ShotReleased = false;
                
                //start the new turn
                SpinStillnessTriggers();
            }
            else //check again in a few ticks
            {
                PassiveStillnessCheckTick = Time.time + 0.3f;
            }
        }
    }

    private bool StillnessCheck()
    {
        //check cue ball velocity until it reaches the stillness range or is pocketed
        if ( (Persist.SpinGameplay.CurrentShooter.ShooterRigidbody.velocity.magnitude > StillnessCeiling) && (!Persist.SpinGameplay.ShooterPocketed) ) { return false; }

        bool Stillness;

        for (int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
        {
            //fell of the table
            SpinMarble TempMarble = Persist.SpinMarbleCollection[i];
            // Anything more than 2 units above or below the table is treated as having left it. It
            // is put to sleep, moved to the retrieval pocket, and passed on as a pocketing event.
            if (Mathf.Abs(TempMarble.transform.position.y) > 2f)
            {
                //reset marble to pool
                TempMarble.RigidbodyMarble.Sleep();
                TempMarble.transform.position = Persist.SpinGameplay.MarbleRetrievalPocket.position;

                //earn achievement
                AchievementControl.UnlockR3ZFK();

                //evaluate collision
                Persist.SpinGameplay.EvaluateCollision(new DetectionEventInformation()
                {
                    DetectedGameObject = TempMarble.gameObject,
                });
            }
            else if (TempMarble.gameObject.activeSelf) //for all other marbles
            {
                //cache
                Stillness = TempMarble.RigidbodyMarble.velocity.magnitude < StillnessCeiling;

                //marble check for 9-ball state roll on
                if ( (!Stillness) && (!TempMarble.Pocketed) ) { return false; }

                //reset velocity after pocketed
                if(TempMarble.Pocketed && Stillness)
                {
                    // Making settled pocketed marbles kinematic freezes them, so they cannot
                    // disturb later shots.
                    TempMarble.RigidbodyMarble.isKinematic = true;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// When everything is at rest, a cue ball outside the 1.375 centre radius is marked for
    /// retrieval. This is the same rule that RotatingSurfaceEffect uses.
    /// </summary>
    private void SpinStillnessTriggers()
    {
        //retrieve cue ball if near center
        Vector3 TempVector = Persist.SpinGameplay.CurrentShooter.ShooterRigidbody.position;
        if (Vector3.Distance(new Vector3(TempVector.x, 0f, TempVector.z), Vector3.zero) > 1.375f)
        {
            Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval = true;
        }
    }

    /// <summary>
    /// Hands over to normal play. It disables this component and restores the gameplay controllers
    /// and UI. It asks for a fresh playground and detaches itself as the tutorial. The reward is
    /// given only if the "Spin" tutorial is still flagged as unfinished. This object is destroyed
    /// once the shooter material has loaded.
    /// </summary>
    private void ProceedToGame()
    {
        //deactivate tutorial
        enabled = false;

        //re-activate gameplay
        Persist.SpinGameplay.enabled = true;
        Persist.SpinPlaycircle.enabled = true;
        Persist.SpinPlaycircle.RotatingPlaycircle = false;
        Persist.SpinRotationDome.enabled = true;
        Persist.SpinRotationDome.Rotating = false;
        Persist.SpinGameplay.SpinPlaygroundStartControl.Tutorial = false;
        Persist.SpinGameplay.BallButton.GetComponent<Image>().enabled = true;
        Persist.SpinGameplay.BreakPowerButton.ButtonImage.enabled = true;
        Persist.SpinGameplay.ScoreControl.ScoreIndicator.transform.parent.gameObject.SetActive(true);
        Persist.SpinGameplay.ScoreControl.Holder[0].transform.parent.gameObject.SetActive(true);

        //request a new playground
        Persist.SpinGameplay.SpinPlaygroundStartControl.RestartPlayground(false);
        Persist.SpinGameplay.SpinPlaygroundStartControl.TutorialControl = null;

        //reset
        Persist.SpinGameplay.AimingStarted = false;

        //deliver tutorial reward
        if (SharedFunctions.TutorialCheck("Spin"))
        {
            AchievementControl.UnlockP82OG();
            Persist.SpinGameplay.SpinPlaygroundStartControl.TutorialReward();
        }

        //initiation
        StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(Persist.SpinGameplay.CurrentShooter.ShooterRenderer, () =>
        {
            /*
             * Tutorial Special Shooter Initiation
             */

            Persist.SpinGameplay.CurrentShooter.transform.position = new Vector3(0f, 30f, 0f);
            Persist.SpinGameplay.CurrentShooter.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
            Persist.SpinGameplay.CurrentShooter.ToggleShooter(true);
            Persist.SpinGameplay.CurrentShooter.LoadShooterPicture();
            Persist.SpinGameplay.CurrentShooter.ToggleShooter(false);
            Persist.SpinGameplay.CurrentShooter.transform.position = new Vector3(0f, ShooterVerticalCoordinateHelper, 0f);

            Persist.SpinGameplay.RemainingShooters.IncrementShooters(0f);

            //delete
            Destroy(gameObject);
        }));

        // This runs right after the coroutine starts, before the object is destroyed, so the
        // finish event is still sent from this instance.
        if (InstructionIndex >= MaxStepReached && TutorialUnfinished)
        {
            AnalyticsComponent.SendTutorialFinishEvent("Spin", SkipDone); // Send event for tutorial finish via analytics component
        }
    }

    /// <summary>
    /// Runs the "Press!"/"Wait" timing cue from the table angle, and enables the shoot button only
    /// inside the window. While the player is charging and no power notifier is active, the cue is
    /// hidden.
    /// </summary>
    private void DelayedTutorialNotifier()
    {
        //function to deal with spick target circle in conjunction with turn window

        //base condition
        if (Persist.SpinGameplay.BreakPowerButton.Charging)
        {
            if (!ShootingPowerNotifier)
            {

                TutorialNotifierHolder.enabled = false; // Disable tutorial notifier holder
                TutorialNotifierText.enabled = false; // Disable tutorial notifier text
            }
        }
        else
        {
            if (DelayedTutorialNotifierActivated) // If DelayedTutorialNotifierActivated is true
            {
                //doing math corrections to allow turning if target sticks into the marker
                //since only the difference between yellow circle and start of playing field matters, logic is similar to one ball tutorial
                float TableAngle = Persist.SpinGameplay.BorderTransform.eulerAngles.y - Mathf.Clamp(DelayedTutorialNotifierEndAngle - 120f, 0f, 120f); // Calculate table angle

                //keep the value within 0..120 degrees
                TableAngle = TableAngle - Mathf.FloorToInt(TableAngle / 120f) * 120f;

                if (!TutorialNotifierHolder.enabled)
                {
                    TutorialNotifierHolder.enabled = true; // Enable tutorial notifier holder
                    TutorialNotifierText.enabled = true; // Enable tutorial notifier text
                }

                if (TableAngle >= DelayedTutorialNotifierStartAngle && TableAngle <= DelayedTutorialNotifierEndAngle) // Check if TableAngle is within the range
                {
                    // The text and colour are only changed when the state flips, so the material
                    // is not written every fixed step.
                    if (TutorialNotifierText.text != "Press!")
                    {
                        TutorialNotifierText.text = "Press!"; // Set tutorial notifier text
                        TutorialNotifierMaterial.SetColor("_Color", new Color(0.7f, 0.15f, 0f, 1f)); // Set Material Color
                        Persist.SpinGameplay.BreakPowerButton.enabled = true;
                    }
                }
                else
                {
                    if (TutorialNotifierText.text != "Wait")
                    {
                        TutorialNotifierText.text = "Wait"; // Set tutorial notifier text
                        TutorialNotifierMaterial.SetColor("_Color", Color.blue); // Set Material Color
                        Persist.SpinGameplay.BreakPowerButton.enabled = false;
                    }
                }

                // This is set so that a charge starting inside TutorialNotifierUpdate shows
                // "Hold!" on its first frame below the window.
                ReleaseFlag = true;
            }
        }
    }

    /// <summary>
    /// While charging with the power notifier on, it shows "Release!" when the charge is inside the
    /// current window and "Hold!" outside it. ReleaseFlag makes sure the text is only rewritten on
    /// a change.
    /// </summary>
    private void TutorialNotifierUpdate()
    {
        //function to toggle tutorial notifier depending on if at least one charge has finished

        if (Persist.SpinGameplay.BreakPowerButton.Charging)
        {
            if (ShootingPowerNotifier)
            {
                //active
                if (!TutorialNotifierHolder.enabled)
                {
                    TutorialNotifierHolder.enabled = true; // Enable tutorial notifier holder
                    TutorialNotifierText.enabled = true; // Enable tutorial notifier text
                }

                //text display check
                float CurrentCharge = Persist.SpinGameplay.BreakPowerButton.CurrentCharge; // Get current charge

                if ((CurrentCharge >= ShootingPowerReleaseValueLower) && (CurrentCharge <= ShootingPowerReleaseValueHigher))
                {
                    if (!ReleaseFlag) // If ReleaseFlag is false
                    {
                        ReleaseFlag = true; // Set ReleaseFlag to true

                        TutorialNotifierText.text = "Release!";
                        TutorialNotifierMaterial.SetColor("_Color", new Color(0f, 0.36f, 0f, 1f)); // Set Material Color
                    }
                }
                else
                {
                    if (ReleaseFlag) // If ReleaseFlag is true
                    {
                        ReleaseFlag = false; // Set ReleaseFlag to false


                        TutorialNotifierText.text = "Hold!";
                        TutorialNotifierMaterial.SetColor("_Color", Color.red); // Set Material Color
                    }
                }
            }
        }
        else //fulfill condition of delayed notifier and deny this function when true to avoid concurrency mishaps
        {
            // When the timing cue is active, this function leaves the notifier alone, so the two
            // do not fight over it.
            if (DelayedTutorialNotifierActivated)
            {
                return;
            }

            //inactive
            if (TutorialNotifierHolder.enabled)
            {
                TutorialNotifierHolder.enabled = false; // Disable tutorial notifier holder
                TutorialNotifierText.enabled = false; // Disable tutorial notifier text
            }
        }
    }

    /// <summary>
    /// Resets the notifier to "Hold!". ReleaseFlag is left as it was, so the first in-window charge
    /// may not switch the text if the flag is already set.
    /// </summary>
    private void StartTutorialNotifier()
    {
        ShootingPowerNotifier = true; // Set ShootingPowerNotifier to true

        //text display check
        TutorialNotifierText.text = "Hold!";
        TutorialNotifierMaterial.SetColor("_Color", Color.red); // Set Material Color
    }
}
