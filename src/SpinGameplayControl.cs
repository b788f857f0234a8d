/*
 * Runs one turn-based marble game on a spinning table. When automatic physics is off, Update steps
 * the physics itself, turning the border ring before each step and moving shooter and marbles onto
 * or off the ring by their distance from the centre. A shot flows from StartShooterPlacement
 * through ShootMarble to a polled stillness check that calls PrepareShot. PrepareShot
 * fast-forwards leftover motion silently, then EvaluateSpinPlayground charges lost shooters and
 * picks the next target or opens the outcome window. Collision callbacks feed MarkHit and
 * EvaluateCollision, which fill the per-shot hit list and pocket flags that scoring and evaluation
 * read. Keyboard handlers press and release the same buttons the pointer uses.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections.Generic;

public class SpinGameplayControl : MonoBehaviour
{

    public ShooterContactPointControl      ShooterContactPoint;

    public float RotationSensitivity = 1;

    /// <summary>
    /// Scales the power button's charge into shot impulse in ShootMarble, on top of a fixed 0.05
    /// minimum.
    /// </summary>
    public float                           Break;
    /// <summary>
    /// Its forward axis is the shot direction; it is moved to the shooter and turned toward the
    /// target marble before each shot.
    /// </summary>
    public Transform                       AimingHelper;
    public ShootButtonControl              BreakPowerButton;
    public AngleControl                    AngleControlInput;
    public GameObject                      BallButton;
    public ShooterControl                  CurrentShooter { get; set; }
    public Transform                       PlaycircleTransform;
    public RemainingShootersControl        RemainingShooters;
    public ArrowPointerControl             ArrowPointer;
    public Transform                       BorderTransform;
    /// <summary>
    /// True from shooter placement until the shot is fired or the shooter is pocketed; several
    /// checks read it as the player currently aiming.
    /// </summary>
    public bool                            AimingStarted { get; set; }
    public bool                            AdjustingContactPoint { get; set; }
    public SpinPlaygroundStart             SpinPlaygroundStartControl { get; set; }
    public MoustacheButton                 WindUpButton;
    public MoustacheButton                 HelpNotificatorsButton;
    public SpinScoreControl                ScoreControl;
    public Transform                       MarbleRetrievalPocket;
    public GameObject                      GameplayUI;
    public GameObject                      WallCollisionDetectors;
    public ShortcutsWindowControl          ShortcutsControl;
    /// <summary>
    /// Degrees the border turns per simulation step; set by ResetRotation and multiplied by 1.2 for
    /// each pocketed marble.
    /// </summary>
    private float                          RotationIncrement;
    private bool                           Spinning = true;
    /// <summary>
    /// Per-shot record of collisions as (struck marble index, striking marble index or -1 for the
    /// shooter) in arrival order, so entry 0 holds the first marble struck; replaced by a new list
    /// at each shot.
    /// </summary>
    private List<KeyValuePair<int, int>>   HitList = new List<KeyValuePair<int, int>>();
    /// <summary>
    /// Layer mask for the downward raycasts that tell border surfaces from pocket surfaces under a
    /// colliding body.
    /// </summary>
    private int                            LayerMaskHelper = 256;
    /// <summary>
    /// Set once a shot has been fired or the shooter pocketed while aiming, so evaluation and the
    /// retrieval sound treat play as under way.
    /// </summary>
    public bool                            ShooterEntered { get; set; }
    /// <summary>
    /// Poll state for the stillness check run from FixedUpdate: enabled by
    /// StartPassiveStillnessCheck and cleared by PrepareShot; the tick is the Time.time after which
    /// the next poll may run.
    /// </summary>
    private bool                           PassiveStillnessCheckActivated;
    private float                          PassiveStillnessCheckTick;
    /// <summary>
    /// Shooter count captured when the last shot was fired, compared later to tell whether that
    /// shot cost a shooter.
    /// </summary>
    public float                           RemainingShootersHolder { get; set; }
    /// <summary>
    /// Carries leftover frame time between Update calls so manual stepping keeps the fixed rate.
    /// </summary>
    private float                          SimulationTimer;
    /// <summary>
    /// Whether any marble was pocketed during the current shot; gates the ShotsScored count and the
    /// no-pocket penalty.
    /// </summary>
    private bool                           SpinMarblePocketed;
    private bool                           WindingUp;
    /// <summary>
    /// Marbles pocketed since the shooter was last placed, passed to IncrementScore with each
    /// pocket.
    /// </summary>
    private int                            PocketedCount;
    /// <summary>
    /// Factor applied to the ring's turn rate per pocketed marble, so the table speeds up as it
    /// empties: 0.72 becomes 0.864 after one pocket and about 1.037 after two.
    /// </summary>
    private float                          PocketedMarbleSpeedUp = 1.2f;
    private float                          KeyboardInputSensitivity = 4f;
    /// <summary>
    /// Speed below which a body counts as still, both for allowing a shot and for stillness checks.
    /// </summary>
    private const float                    StillnessCeiling = 0.005f;
    private const float                    WindingUpMultiplier = 1f;
    public bool                            WindUpButtonUsed { get; set; }
    /// <summary>
    /// Index of the marble the player must hit next, or -2 once none remain; starts at its default
    /// of 0 before the first evaluation.
    /// </summary>
    private int                            NextInSequence {get;set;}
    /// <summary>
    /// Set when the shooter drops into a pocket; lets StillnessCheck ignore the shooter's motion
    /// and stops the pocket sound repeating.
    /// </summary>
    public bool                            ShooterPocketed { get; set; }


    // MOVING TO NON PHYSICS UPDATES TO AVOID CHANGING TIME.FIXEDDELTA TIME
    void Update()
    {
        // With automatic simulation on, Unity steps physics itself and this loop must not step it
        // a second time.
        if (Physics.autoSimulation == true)
        {
            return;
        }

        // Accumulator: with a 0.05 s frame and a 0.02 s fixed step, two steps run and 0.01 s
        // carries into the next frame.
        SimulationTimer += Time.deltaTime;
        while (SimulationTimer >= Time.fixedDeltaTime)
        {

            SimulationTimer -= Time.fixedDeltaTime;
            // The ring turns once per simulated step, so its speed follows simulated time rather
            // than frame rate.
            RotateBorder();
            Physics.Simulate(Time.fixedDeltaTime);
            // Held-key input is applied per simulated step, so aim and camera changes also follow
            // simulated time.
            KeyboardInputDiscrete();
        }

        if (Persist.Music != null)
        {
            Persist.Music.LoopUpdate();
        }

        // Press and release events are only reported for the frame they happen in, so they are
        // read once per frame, outside the step loop.
        KeyboardInputContinuous();
    }

    private bool SpaceDown = false;
    private bool LeftAltDown= false;
    private bool BackspaceDown = false;
    /// <summary>
    /// Space and Escape return on the first action taken, so later handlers in this method wait for
    /// the next frame.
    /// </summary>
    public void KeyboardInputContinuous()
    {
        // Shot Trigger
        if (Input.GetKeyUp(KeyCode.Space) == true)
        {
            // Any Space release clears the press guard; then the first matching state wins:
            // outcome screen, a keyboard-charged shot, or the ball button.
            SpaceDown = false;
            if (SpinPlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf == true)
            {
                SpinPlaygroundStartControl.OutcomeControl.SkipScoreAccumulationMenuButton();
                return;
            }
            else if (BreakPowerButton.gameObject.activeSelf == true && BreakPowerButton.ButtonImage.enabled == true && AimingStarted == true && BreakPowerButton.KeyboardCharge == true)
            {
                // Releasing the power button fires the shot through the button's own pointer path.
                BreakPowerButton.OnPointerUp(null);
                return;
            }
            else if (BallButton.activeSelf == true && BallButton.GetComponent<Image>().enabled == true)
            {
                StartAiming();
                return;
            }
        }
        // SpaceDown makes sure only one charge starts per press and release pair.
        if (Input.GetKeyDown(KeyCode.Space) == true && BreakPowerButton.gameObject.activeSelf == true && BreakPowerButton.ButtonImage.enabled == true && SpaceDown == false)
        {
            BreakPowerButton.OnPointerDown(null);
            SpaceDown = true;
            return;
        }

        // Toggles Menu
        if (Input.GetKeyUp(KeyCode.Escape) == true)
        {
            // While the outcome screen is up, Escape skips its score accumulation instead of
            // opening the menu.
            if (SpinPlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf == true)
            {
                SpinPlaygroundStartControl.OutcomeControl.SkipScoreAccumulationMenuButton();
                return;
            }
            else
            {
                if (SpinPlaygroundStartControl.OutcomeControl.GameMenu.gameObject.activeSelf == false)
                {
                    if (Persist.Sound != null)
                    {
                        Persist.Sound.AudioPlayOneShot(7);
                    }

                    SpinPlaygroundStartControl.OutcomeControl.GameMenu.MarkBenchmarkPressStart();
                    SpinPlaygroundStartControl.OutcomeControl.GameMenu.OpenGameMenu();
                    return;
                }
            }
        }

        // Notifications
        if (Input.GetKeyDown(KeyCode.LeftAlt) == true && LeftAltDown == false && HelpNotificatorsButton.gameObject.activeSelf == true)
        {
            LeftAltDown = true;
            HelpNotificatorsButton.OnPointerDown(null);
        }
        if (Input.GetKeyUp(KeyCode.LeftAlt) == true && LeftAltDown == true && HelpNotificatorsButton.gameObject.activeSelf == true)
        {
            LeftAltDown = false;
            HelpNotificatorsButton.OnPointerUp(null);
        }

        // Windup
        if (Input.GetKeyDown(KeyCode.Backspace) == true && BackspaceDown == false && WindUpButton.gameObject.activeSelf == true)
        {
            BackspaceDown = true;
            WindUpButton.OnPointerDown(null);
        }
        if (Input.GetKeyUp(KeyCode.Backspace) == true && BackspaceDown == true)
        {
            // The release clears the flag even when the shot has hidden the button meanwhile.
            BackspaceDown = false;
            if (WindUpButton.gameObject.activeSelf == true)
            {
                WindUpButton.OnPointerUp(null);
            }
        }

        // Shortcuts Window
        if (Input.GetKeyUp(KeyCode.F1) == true && ShortcutsControl.gameObject.activeSelf == false)
        {
            ShortcutsControl.OpenShortcutsWindow();
        }
    }

    /// <summary>
    /// Runs once per simulated step while keys are held. Shift plus an arrow turns the aim angle
    /// and returns so the same arrow does not also turn the camera; Control hands adjustment to the
    /// contact point; bare arrows turn the camera. Left is positive and right negative, 0.6 per
    /// step at sensitivity 4.
    /// </summary>
    public void KeyboardInputDiscrete()
    {
        // Angle adjustment while Left Shift is held
        if (Input.GetKey(KeyCode.LeftShift) == true)
        {
            if (Input.GetKey(KeyCode.LeftArrow) == true)
            {
                AngleControlInput.AlterAngleKeyboard(KeyboardInputSensitivity * 0.15f);
                return;
            }
            else if (Input.GetKey(KeyCode.RightArrow) == true)
            {
                AngleControlInput.AlterAngleKeyboard(KeyboardInputSensitivity * -0.15f);
                return;
            }
        }

        if (Input.GetKey(KeyCode.LeftControl) == true)
        {
            ShooterContactPoint.KeyboardAdjust(KeyboardInputSensitivity);
        }
        else if (Input.GetKey(KeyCode.LeftArrow) == true)
        {
            Persist.SpinRotationDome.RotateCameraAngleKeyboard(KeyboardInputSensitivity * 0.15f);
        }
        else if (Input.GetKey(KeyCode.RightArrow) == true)
        {
            Persist.SpinRotationDome.RotateCameraAngleKeyboard(KeyboardInputSensitivity * -0.15f);
        }
    }

    /// <summary>
    /// Mirrors PauseGame: restores global time state, the gameplay UI and ring rotation, and shows
    /// tutorial instructions only when a tutorial controller exists.
    /// </summary>
    public void ResumeGame()
    {
        SharedFunctions.ResumeGame();
        GameplayUI.SetActive(true);
        ToggleRotation(true);

        if (SpinPlaygroundStartControl.TutorialControl != null)
        {
            SharedFunctions.TutorialInstructionVisibility(true, SpinPlaygroundStartControl.OutcomeControl.InputWindow);
        }
    }
    public void PauseGame()
    {
        SharedFunctions.PauseGame();
        GameplayUI.SetActive(false);
        ToggleRotation(false);

        if (SpinPlaygroundStartControl.TutorialControl != null)
        {
            SharedFunctions.TutorialInstructionVisibility(false, SpinPlaygroundStartControl.OutcomeControl.InputWindow);
        }
    }

    /// <summary>
    /// The stillness poll runs first, so a shot prepared there already has aiming enabled when the
    /// aim helper update runs in the same call.
    /// </summary>
    void FixedUpdate()
    {
        PassiveStillnessCheck();
        SphereShadowsOffset();

        AimingHelperFixedUpdate();

        // Audio Loop Clean UP
        if (Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.CleanUp();
        }
    }

    /// <summary>
    /// Restarts the ring at the level's base speed. RotationLength / 0.02 is the number of 0.02 s
    /// steps per turn, so a length of 10 gives 500 steps and 0.72 degrees per step. Gravity returns
    /// to its standard value, which also undoes any wind-up tripling.
    /// </summary>
    public void ResetRotation()
    {
        WindingUp = false;
        RotationIncrement = 360f / (SpinPlaygroundStartControl.CurrentLevel.RotationLength / 0.02f);

        Physics.gravity = new Vector3(0, -9.81f, 0);
    }

    public void ToggleRotation(bool Active)
    {
        if (Active == true)
        {
            Spinning = true;
        }
        else
        {
            Spinning = false;
        }
    }

    /// <summary>
    /// Called once per simulated step from both the frame loop and the fast-forward loops. Wind-up
    /// turns the ring a flat 1 degree per step regardless of level speed; surface bookkeeping runs
    /// only while spinning, so a stopped ring leaves parents unchanged.
    /// </summary>
    private void RotateBorder()
    {
        // Rotation Engine
        if (Spinning == true)
        {
            if (WindingUp == true)
            {
                BorderTransform.Rotate(new Vector3(0, 1, 0));
            }
            else
            {
                BorderTransform.Rotate(new Vector3(0, RotationIncrement, 0));
            }

            RotatingSurfaceEffect();
        }

    }

    /// <summary>
    /// Uses horizontal distance from the world origin, height ignored, against a ring radius of
    /// 1.375: beyond it a body is parented to the border so it turns with the ring; inside it
    /// returns to its normal parent. SetParent keeps world position, and parents change only on
    /// crossing, not every step.
    /// </summary>
    private void RotatingSurfaceEffect()
    {
        Vector3 ObjectPosition = CurrentShooter.ShooterRigidbody.position;
        float DistanceFromCentre = Vector3.Distance(new Vector3(ObjectPosition.x, 0, ObjectPosition.z), Vector3.zero);
        // Rebuilt each spin step: set when, while aiming, the shooter's distance plus the helper's
        // longest reach crosses onto the ring, e.g. 1.0 + 0.5 = 1.5 > 1.375, so the helper is
        // recast as the ring moves.
        RecastAimingHelperFlag = false;
        if (DistanceFromCentre + AngleControlInput.MaxExtend > 1.375f && AimingStarted == true)
        {
            RecastAimingHelperFlag = true;
        }

        // A shooter out on the ring is also marked for retrieval, which evaluation counts as a
        // lost shooter and ShooterPreparation uses to recentre it.
        if (DistanceFromCentre > 1.375f)
        {
            if (CurrentShooter.MarkedForRetrieval == false)
            {
                CurrentShooter.transform.SetParent(BorderTransform, true);
            }
            CurrentShooter.MarkedForRetrieval = true;
        }
        else
        {
            if (CurrentShooter.MarkedForRetrieval == true)
            {
                CurrentShooter.transform.SetParent(this.transform.parent, true);
            }
            CurrentShooter.MarkedForRetrieval = false;
        }

        for (int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
        {
            ObjectPosition = Persist.SpinMarbleCollection[i].RigidbodyMarble.position;
            DistanceFromCentre = Vector3.Distance(new Vector3(ObjectPosition.x, 0, ObjectPosition.z), Vector3.zero);
            if (DistanceFromCentre > 1.375f)
            {
                if (Persist.SpinMarbleCollection[i].OnRotatingRing == false)
                {
                    Persist.SpinMarbleCollection[i].transform.SetParent(BorderTransform, true);
                    Persist.SpinMarbleCollection[i].OnRotatingRing = true;
                }

                // Marbles on the ring move every step, so their number labels are repositioned
                // each step while labels are shown.
                if (SpinPlaygroundStartControl.NumerationHelper.gameObject.activeSelf == true)
                {
                    SpinPlaygroundStartControl.NumerationHelper.RepositionSingleNumerator(Persist.SpinMarbleCollection[i]);
                }
            }
            else
            {
                if (Persist.SpinMarbleCollection[i].OnRotatingRing == true)
                {
                    Persist.SpinMarbleCollection[i].transform.SetParent(SpinPlaygroundStartControl.MarbleHolder.transform, true);
                    Persist.SpinMarbleCollection[i].OnRotatingRing = false;
                }
            }
        }

    }

    private void WallCollisionDetection()
    {
        if (AimingStarted == false)
        {
            Vector3 ObjectPosition;
            float DistanceFromCentre;

            // SHOOTER
            if (CurrentShooter.gameObject.activeSelf == true && CurrentShooter.MarkedForRetrieval == true)
            {
                ObjectPosition = CurrentShooter.ShooterRigidbody.position;
                DistanceFromCentre = Vector3.Distance(ObjectPosition, new Vector3(0, ObjectPosition.y, 0));

                if (DistanceFromCentre >= 1.405 )
                {
                    if (CurrentShooter.InWallCollision == false)
                    {
                        CurrentShooter.InWallCollision = true;
                        float ImpactVelocity = CurrentShooter.ShooterRigidbody.velocity.magnitude;

                        if (ImpactVelocity >= 0.05f)
                        {
                            RaycastHit      SurfaceInfo;
                            Physics.Raycast(CurrentShooter.ShooterRigidbody.position, Vector3.down, out SurfaceInfo, 3f, LayerMaskHelper);
                            if (SurfaceInfo.transform != null && SurfaceInfo.transform.name.Contains("Pocket") == false)
                            {
                                Persist.PhysicsAudio.BorderHit(ImpactVelocity);
                            }
                        }
                    }
                }
                else
                {
                    CurrentShooter.InWallCollision = false;
                }
            }

            // MARBLES
            for (int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
            {
                SpinMarble MarbleScript = Persist.SpinMarbleCollection[i];

                if (MarbleScript.gameObject.activeSelf == true && MarbleScript.OnRotatingRing == true)
                {
                    ObjectPosition = MarbleScript.RigidbodyMarble.position;
                    DistanceFromCentre = Vector3.Distance(new Vector3(ObjectPosition.x, 0, ObjectPosition.z), Vector3.zero);

                    if (DistanceFromCentre >= 1.41 )
                    {
                        if (MarbleScript.InWallCollision == false)
                        {
                            MarbleScript.InWallCollision = true;
                            float ImpactVelocity = MarbleScript.RigidbodyMarble.velocity.magnitude;

                            if (ImpactVelocity >= 0.05f)
                            {
                                RaycastHit SurfaceInfo;
                                Physics.Raycast(MarbleScript.RigidbodyMarble.position, Vector3.down, out SurfaceInfo, 3f, LayerMaskHelper);

                                if (SurfaceInfo.transform != null && SurfaceInfo.transform.name.Contains("Pocket") == false)
                                {
                                    Persist.PhysicsAudio.BorderHit(ImpactVelocity);
                                }
                            }
                        }
                    }
                    else
                    {
                        MarbleScript.InWallCollision = false;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Sound for a body touching a boundary: the 0.05 speed floor silences slow touches, and a
    /// downward ray of up to 3 units picks the sound from the surface below, pocket rubber when its
    /// name contains "Pocket", border otherwise; no sound when the ray hits nothing.
    /// </summary>
    public void WallCollisionSphere(Rigidbody ExitingObject)
    {
        // Boundary Collision
        float ImpactVelocity = ExitingObject.velocity.magnitude;

        if (ImpactVelocity >= 0.05f)
        {
            RaycastHit      SurfaceInfo;
            Physics.Raycast(ExitingObject.position, Vector3.down, out SurfaceInfo, 3f, LayerMaskHelper);
            if (SurfaceInfo.transform != null)
            {
                // Collider Over The Border Detected
                if (SurfaceInfo.transform.name.Contains("Pocket") == false)
                {
                    Persist.PhysicsAudio.BorderHit(ImpactVelocity);
                }

                // Collider Over Pocket Hole Detected
                else
                {
                    Persist.PhysicsAudio.PocketRubberHit(ImpactVelocity);
                }
            }
        }
    }

    /// <summary>
    /// Pressing triples gravity and speeds up the audio loop; releasing divides gravity by 3 again.
    /// The WindingUp guard keeps repeated presses or releases from compounding, so -9.81 goes to
    /// -29.43 and back. Any call, even a release, marks the wind-up button as used.
    /// </summary>
    public void WindUp(bool Toggled)
    {
        WindUpButtonUsed = true;
        if (Toggled == true)
        {
            if (WindingUp == false)
            {
                Persist.PhysicsAudio.SpeedUpLoop(2f);
                Persist.Sound.AudioPlayOneShot(9);
                WindingUp = true;

                Physics.gravity *= 3;

                // Tutorial Connection
                if (SpinPlaygroundStartControl.Tutorial == true)
                {
                    SpinPlaygroundStartControl.TutorialControl.WindingUp = true;
                }
            }
            return;
        }

        if (WindingUp == true)
        {
            Persist.PhysicsAudio.RevertLoopPitch();
            Persist.Sound.AudioPlayOneShot(10);
            WindingUp = false;

            Physics.gravity /= 3;

            // Tutorial Connection
            if (SpinPlaygroundStartControl.Tutorial == true)
            {
                SpinPlaygroundStartControl.TutorialControl.WindingUp = false;
            }
        }
    }

    /// <summary>
    /// Polls at most every 0.3 s. When everything is still it prepares the next shot; PrepareShot
    /// clears the activation flag, so polling stops until StartPassiveStillnessCheck is called
    /// again.
    /// </summary>
    private void PassiveStillnessCheck()
    {
        if (PassiveStillnessCheckActivated == true && Time.time > PassiveStillnessCheckTick)
        {
            if (StillnessCheck() == true)
            {
                PrepareShot();
                BallRetrieveSoundPlay();
                
                return;
            }

            PassiveStillnessCheckTick = Time.time + 0.3f;
        }
    }

    private void SphereShadowsOffset()
    {   // Usually activated on if condition but during sleeping part of physics does not accumulate and code does not run - moved here to remedy that

        for (int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
        {
            Persist.SpinMarbleCollection[i].SphereShadow.OffsetShadowSize();
        }

        CurrentShooter.SphereShadow.OffsetShadowSize();
    }

    /// <summary>
    /// Written only while the ring spins, so it keeps its last value while rotation is stopped.
    /// </summary>
    private bool RecastAimingHelperFlag = false;
    private void AimingHelperFixedUpdate()
    {
        if (AimingStarted == true)
        {
            // A sleeping shooter has not moved, so the helper is re-positioned only while the body
            // is awake.
            if (CurrentShooter.ShooterRigidbody.IsSleeping() == false)
            {
                AimingHelper.transform.position = CurrentShooter.ShooterRigidbody.position;
            }

            if (RecastAimingHelperFlag == true)
            {
                AngleControlInput.ExtendAngleHelper();
            }
        }
    }

    /// <summary>
    /// Prepares the shot only when not already aiming, but plays the retrieval sound on every call.
    /// </summary>
    public void StartAiming()
    {
        if (AimingStarted == false)
        {
            PrepareShot();
        }

        BallRetrieveSoundPlay();
    }

    /// <summary>
    /// Silent on the outcome screen or while the menu is exiting. Sound 3 plays when the shooter
    /// count has dropped since the last shot was fired, or before any shot; sound 4 otherwise.
    /// </summary>
    private void BallRetrieveSoundPlay()
    {
        if (SpinPlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf == false && SpinPlaygroundStartControl.OutcomeControl.GameMenu.Exiting == false)
        {
            if (RemainingShooters.ShootersCount < RemainingShootersHolder || ShooterEntered == false)
            {
                if (Persist.Sound != null)
                {
                    Persist.Sound.AudioPlayOneShot(3);
                }
            }
            else
            {
                if (Persist.Sound != null)
                {
                    Persist.Sound.AudioPlayOneShot(4);
                }
            }
        }
    }

    public void StopAiming()
    {
        AimingStarted = false;
    }

    /// <summary>
    /// The UI arrow turns about z while the helper turns about world y, so the angle is carried
    /// across with its sign flipped.
    /// </summary>
    public void Aiming()
    {
        AimingHelper.eulerAngles = new Vector3(0, -AngleControlInput.Arrow.eulerAngles.z, 0);
    }

    /// <summary>
    /// Delay is in seconds from now; the first poll waits for it, later polls follow every 0.3 s.
    /// </summary>
    public void StartPassiveStillnessCheck(float Delay)
    {
        PassiveStillnessCheckActivated = true;
        PassiveStillnessCheckTick = Time.time + Delay;
    }

    public void DisablePassiveStillnessCheck()
    {
        PassiveStillnessCheckActivated = false;
    }

    /// <summary>
    /// Stops polling so it cannot re-enter, fast-forwards leftover motion silently so evaluation
    /// sees a settled table, refreshes the number labels, then places the shooter unless evaluation
    /// ended the game.
    /// </summary>
    private void PrepareShot()
    {
        PassiveStillnessCheckActivated = false;

        // Stops Both Controllers, Do NOT Allow Interaction With Balls On Screen
        if (StillnessCheck() == false)
        {
            AdvancePhysics();
        }

        SpinPlaygroundStartControl.NumerationHelper.RepositionNumerators();

        if (EvaluateSpinPlayground() == false)
        { 
            StartShooterPlacement();
        }
    }

    /// <summary>
    /// The shooter is enabled and positioned before aiming is flagged and the aiming UI shown, and
    /// is reparented off the ring last so it does not turn with the border while the player aims.
    /// </summary>
    public void StartShooterPlacement()
    {
        CurrentShooter.ToggleShooter(true);

        ShooterPreparation();
        AimingStarted = true;
        ShootingElementsVisibility("Aiming");
        AngleControlInput.ResetControl();
        
        if (AngleControlInput.Extending == true)
        {
            AngleControlInput.ExtendAngleHelper();
        }

        CurrentShooter.transform.SetParent(this.transform.parent, true);
    }

    private void ShooterPreparation()
    { // Shooter Placement

        // Resets the per-shot pocket count used in scoring.
        PocketedCount = 0;
        CurrentShooter.ShooterRigidbody.Sleep();
        // Kinematic holds the shooter in place while aiming; ShootMarble clears it before applying
        // the impulse.
        CurrentShooter.ShooterRigidbody.isKinematic = true;
        if (CurrentShooter.MarkedForRetrieval == true)
        {
            // Only a shooter that left the field is moved, to the table centre at half its scale
            // height plus 0.0135: a scale of 0.05 gives 0.025 + 0.0135 = 0.0385.
            CurrentShooter.ShooterRigidbody.transform.position = new Vector3(0, CurrentShooter.ShooterRigidbody.transform.localScale.y / 2 + 0.0135f, 0);
            CurrentShooter.MarkedForRetrieval = false;
            CurrentShooter.SphereShadow.gameObject.SetActive(true);
        }

        AimingHelper.transform.position = CurrentShooter.transform.position;
        AimingHelper.eulerAngles = Vector3.zero;

        // Negative values mean no target (-2 when all are pocketed), so the helper keeps its zero
        // rotation. The look point uses the shooter's height so the helper stays level.
        if (NextInSequence > -1)
        {
            Vector3 TargetPosition = Persist.SpinMarbleCollection[NextInSequence].transform.position;
            AimingHelper.LookAt(new Vector3(TargetPosition.x, CurrentShooter.ShooterRigidbody.transform.localScale.y / 2 + 0.0135f, TargetPosition.z));
        }

        if (AngleControlInput.Extending == true)
        {
            AngleControlInput.ExtendAngleHelper();
        }
    }

    /// <summary>
    /// Fires only when the shooter is nearly still. Power example: charge 0.5 with Break 2 gives
    /// 0.05 + 1.0 = 1.05 impulse along the helper's forward axis, applied at the contact point so
    /// an off-centre hit adds spin.
    /// </summary>
    public void ShootMarble()
    {
        if (CurrentShooter.ShooterRigidbody.velocity.magnitude < StillnessCeiling)
        {
            float BreakPower = 0.05f + (BreakPowerButton.CurrentCharge * Break);
            Vector3 ContactPoint = CurrentShooter.GetContactPoint(AimingHelper.forward);


            // Both held buttons are released through their pointer path so neither stays pressed
            // after the shot.
            WindUpButton.OnPointerUp(new PointerEventData(EventSystem.current));
            HelpNotificatorsButton.OnPointerUp(new PointerEventData(EventSystem.current));


            // The body must be non-kinematic for the impulse to act.
            CurrentShooter.ShooterRigidbody.isKinematic = false;
            CurrentShooter.ShooterRigidbody.AddForceAtPosition(AimingHelper.forward * BreakPower, ContactPoint, ForceMode.Impulse);
            CurrentShooter.MarkedForRetrieval = false;

            ArrowPointer.ToggleArrowPointer(false, 0);

            // Per-shot state resets here; evaluation later compares against this shooter count
            // snapshot and the fresh hit list.
            ShooterEntered = true;
            ShooterPocketed = false;
            SpinMarblePocketed = false;
            RemainingShootersHolder = RemainingShooters.ShootersCount;
            HitList = new List<KeyValuePair<int, int>>();
            ScoreControl.ShotsTaken += 1;

            AimingStarted = false;

            ShootingElementsVisibility("Retrieving");

            // After 3 s the stillness poll begins and eventually calls PrepareShot.
            StartPassiveStillnessCheck(3f);

            if (SpinPlaygroundStartControl.TutorialControl != null)
            {
                SpinPlaygroundStartControl.TutorialControl.StartPassiveStillnessCheck(3f);
            }
        }
    }

    /// <summary>
    /// Only the exact strings "Aiming" and "Retrieving" have any effect. The wind-up button appears
    /// only when the ring has a nonzero turn rate.
    /// </summary>
    public void ShootingElementsVisibility(string ElementsState)
    {
        if (ElementsState == "Aiming")
        {
            ShooterContactPoint.gameObject.SetActive(true);
            BreakPowerButton.ButtonVisibility(true);
            AimingHelper.gameObject.SetActive(true);
            BallButton.gameObject.SetActive(false);
            if (Mathf.Abs(RotationIncrement) > 0.0f)
            {
                WindUpButton.gameObject.SetActive(true);
            }
            HelpNotificatorsButton.gameObject.SetActive(true);
        }

        if (ElementsState == "Retrieving")
        {
            ShooterContactPoint.gameObject.SetActive(false);
            BreakPowerButton.ButtonVisibility(false);
            AimingHelper.gameObject.SetActive(false);
            BallButton.gameObject.SetActive(true);
            WindUpButton.gameObject.SetActive(false);
            HelpNotificatorsButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns true when the game has ended (outcome window opened), false when play continues;
    /// tutorials skip it. A fired shot costs a shooter if the shooter left the field, also counted
    /// as an error, or if the target stays unpocketed after a first hit on another marble or no
    /// pocket at all. Example: target 2, hit list starting (3, -1): unless marble 2 was pocketed,
    /// one shooter is lost.
    /// </summary>
    public bool EvaluateSpinPlayground()
    {
        if (SpinPlaygroundStartControl.Tutorial == true)
        {
            return false;
        }

        #region Shooter Evaluation

        if (ShooterEntered == true)
        {
            if (CurrentShooter.MarkedForRetrieval == true)
            {
                RemainingShooters.IncrementShooters(-1);

                ScoreControl.ResetStreak(false);
                ScoreControl.ShooterErrors += 1;
            }
            else if (NextInSequence != ((HitList.Count > 0) ? HitList[0].Key : -1) || SpinMarblePocketed == false)
            {
                if (Persist.SpinMarbleCollection[NextInSequence].Pocketed == false)
                {
                    RemainingShooters.IncrementShooters(-1);

                    ScoreControl.ResetStreak(false);
                }
            }
            #endregion
        }

        if (SpinPlaygroundStartControl.Tutorial == false)
        {
            AchievementControl.Unlock0QP8A();
        }
        // The arrow is hidden first, then shown on the new target only if play continues.
        NextInSequence = CalculateNextInSequence();
        ArrowPointer.ToggleArrowPointer(false, NextInSequence);

        // Running out of shooters ends the game as a loss, yet the shooter is still placed for
        // aiming.
        if (RemainingShooters.ShootersCount <= 0)
        {
            SpinPlaygroundStartControl.OutcomeControl.OpenOutcomeWindow(false);
            StartShooterPlacement();
            return true;
        }

        if (NextInSequence != -2)
        {
            ArrowPointer.ToggleArrowPointer(true, NextInSequence);
            return false;
        }
        else
        {
            SpinPlaygroundStartControl.OutcomeControl.OpenOutcomeWindow(true);
            return true;
        }
    }

    /// <summary>
    /// Appends (struck index, striker index), using -1 for the striker when the caller's name
    /// contains "Shooter".
    /// </summary>
    public void MarkHit(SpinMarble Hit, GameObject Caller)
    {
        KeyValuePair<int, int>  HitEntry;

        int MarbleIndex = Persist.SpinMarbleCollection.IndexOf(Hit);
        if (Caller.name.Contains("Shooter") == false)
        {
            HitEntry = new KeyValuePair<int, int>(MarbleIndex, Persist.SpinMarbleCollection.IndexOf(Caller.GetComponent<SpinMarble>()));
        }
        else
        {
            HitEntry = new KeyValuePair<int, int>(MarbleIndex, -1);
        }

        HitList.Add(HitEntry);
    }

    /// <summary>
    /// Lowest index that is active and unpocketed, so marbles must be sunk in collection order; -2
    /// when none remain, kept apart from the -1 used for the shooter in hit entries.
    /// </summary>
    public int CalculateNextInSequence()
    {
        for (int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
        {
            if (Persist.SpinMarbleCollection[i].gameObject.activeSelf == true && Persist.SpinMarbleCollection[i].Pocketed == false)
            {
                return i;
            }
        }

        return -2;
    }

    /// <summary>
    /// Fast-forwards up to 1000 steps of 0.02 s (20 simulated seconds), turning the ring each step,
    /// and stops as soon as everything is still. Collision sounds are muted through each body's
    /// AdvancePhysics flag and restored on both the early and the final exit.
    /// </summary>
    public void AdvancePhysics()
    {
        // Disable Audio
        ToggleAudioForCollisions(false);


        // SHOULD STOP ON STILLNESSCHECK IN A FEW MILLISECONDS QUICK
        for (int i = 0; i < 1000; i++)
        {
            RotateBorder();
            Physics.Simulate(0.02f);
            if (StillnessCheck() == true)
            {
                // Enable Audio
                ToggleAudioForCollisions(true);
                return;
            }
        }

        // Enable Audio
        ToggleAudioForCollisions(true);
    }

    /// <summary>
    /// Like the parameterless version but capped at MillisecondsInput / 2 steps of 0.02 s each, so
    /// 100 gives 50 steps or 1 simulated second; integer division drops an odd remainder.
    /// </summary>
    public void AdvancePhysics( int MillisecondsInput)
    {
        
        // Disable Audio
        ToggleAudioForCollisions(false);

        for (int i = 0; i < MillisecondsInput / 2; i++)
        {
            RotateBorder();
            Physics.Simulate(0.02f);
            if (StillnessCheck() == true)
            {
                // Enable Audio
                ToggleAudioForCollisions(true);
                return;
            }
        }

        // Enable Audio
        ToggleAudioForCollisions(true);

    }

    /// <summary>
    /// The flag is inverted: sounds enabled means AdvancePhysics false on the shooter and every
    /// marble.
    /// </summary>
    private void ToggleAudioForCollisions(bool SoundsEnabled)
    {
        CurrentShooter.AdvancePhysics = !SoundsEnabled;
        
        for (int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
        {
            Persist.SpinMarbleCollection[i].AdvancePhysics = !SoundsEnabled;
        }
    }

    /// <summary>
    /// Returns false on the first moving body, so marbles after it are not visited; a moving
    /// shooter counts only while not pocketed. It also has side effects: a marble more than 2 units
    /// from y = 0 is put to sleep, moved to the retrieval pocket and treated as pocketed, and
    /// pocketed marbles at rest become kinematic so they stay put.
    /// </summary>
    private bool StillnessCheck()
    {
        if (CurrentShooter.ShooterRigidbody.velocity.magnitude > StillnessCeiling && ShooterPocketed == false)
        {
            return false;
        }
        bool Stillness;

        for (int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
        {
            SpinMarble MarbleScript = Persist.SpinMarbleCollection[i];

            // This check comes before the active check, so it applies to inactive marbles too.
            if (Mathf.Abs(MarbleScript.transform.position.y) > 2)
            {
                MarbleScript.RigidbodyMarble.Sleep();
                MarbleScript.transform.position = MarbleRetrievalPocket.position;

                AchievementControl.UnlockR3ZFK();

                EvaluateCollision(new DetectionEventInformation() { DetectedGameObject = MarbleScript.gameObject });
            }
            else if (MarbleScript.gameObject.activeSelf == true)
            {
                Stillness = MarbleScript.RigidbodyMarble.velocity.magnitude < StillnessCeiling;

                // Pocketed marbles still moving do not block stillness.
                if (Stillness == false && MarbleScript.Pocketed == false)
                {
                    return false;
                }
                else if (MarbleScript.Pocketed == true && Stillness == true)
                {
                    MarbleScript.RigidbodyMarble.isKinematic = true;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Called when a body reaches a pocket and by StillnessCheck for fallen marbles. Marble and
    /// shooter are handled by component, so an object with neither is ignored.
    /// </summary>
    public void EvaluateCollision(DetectionEventInformation Notification)
    {
        SpinMarble PocketedMarble = Notification.DetectedGameObject.GetComponent<SpinMarble>();
        if (PocketedMarble != null)
        {
            // The thud plays only on a marble's first pocketing; PocketedMarblesIncrement then
            // sets Pocketed.
            if (Persist.PhysicsAudio != null && PocketedMarble.Pocketed == false)
            {
                Persist.PhysicsAudio.PocketBottomHit(0);
            }

            PocketedMarble.SphereShadow.gameObject.SetActive(false);
            PocketedMarblesIncrement(PocketedMarble);


            // While aiming, the ring can carry the target into a pocket; the target then moves to
            // the next active unpocketed marble and the helper turns to it. If the scan reaches
            // the last index on an inactive marble without finding one, the game is won, except in
            // tutorials.
            if (AimingStarted == true && Persist.SpinMarbleCollection.IndexOf(PocketedMarble) == NextInSequence)
            {
                for (int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
                {
                    if (Persist.SpinMarbleCollection[i].gameObject.activeSelf == false)
                    {
                        // If Last
                        if (i == (Persist.SpinMarbleCollection.Count - 1))
                        {
                            if (SpinPlaygroundStartControl.Tutorial == true)
                            {
                                return;
                            }
                            SpinPlaygroundStartControl.OutcomeControl.OpenOutcomeWindow(true);
                            return;
                        }
                    }
                    else if (Persist.SpinMarbleCollection[i].Pocketed == false)
                    {
                        NextInSequence = i;
                        ArrowPointer.ToggleArrowPointer(true, i);

                        Vector3 TargetPosition = Persist.SpinMarbleCollection[i].transform.position;
                        AimingHelper.LookAt(new Vector3(TargetPosition.x, CurrentShooter.transform.localScale.y / 2 + 0.0135f, TargetPosition.z));
                        AngleControlInput.ExtendAngleHelper();
                        return;
                    }
                }
            }
        }

        ShooterControl PocketedShooter = Notification.DetectedGameObject.GetComponent<ShooterControl>();
        if (PocketedShooter != null)
        {
            // ShooterPocketed makes the thud play once per shot and lets StillnessCheck ignore the
            // shooter.
            if (Persist.PhysicsAudio != null && ShooterPocketed == false)
            {
                Persist.PhysicsAudio.PocketBottomHit(0);
            }

            PocketedShooter.SphereShadow.gameObject.SetActive(false);

            ShooterPocketed = true;

            // Marked for retrieval so evaluation counts it as lost and ShooterPreparation
            // recentres it.
            PocketedShooter.MarkedForRetrieval = true;

            // A shooter pocketed during aiming is treated as a fired shot: per-shot state is reset
            // and PrepareShot runs evaluation at once.
            if (AimingStarted == true)
            {
                ArrowPointer.ToggleArrowPointer(false, 0);
                ShooterEntered = true;
                SpinMarblePocketed = false;
                HitList = new List<KeyValuePair<int, int>>();

                AimingStarted = false;

                PocketedShooter.ShooterRigidbody.Sleep();
                PrepareShot();
            }
        }
    }

    /// <summary>
    /// Acts only on a marble's first pocketing. Each pocket multiplies ring speed by 1.2, sets the
    /// audio loop speed to 1 + increment, hides the marble, counts a scored shot once per shot, and
    /// adds to the shot's pocket count and the streak.
    /// </summary>
    public void PocketedMarblesIncrement(SpinMarble PocketedMarble)
    {
        int MarbleIndex = Persist.SpinMarbleCollection.IndexOf(PocketedMarble);

        if (PocketedMarble.Pocketed == false)
        {
            PocketedMarble.Pocketed = true;
            RotationIncrement *= PocketedMarbleSpeedUp;

            if (SpinPlaygroundStartControl.Tutorial == true)
            {
                SpinPlaygroundStartControl.TutorialControl.RotationIncrement *= PocketedMarbleSpeedUp;
            }


            Persist.PhysicsAudio.SpeedUpLoop(1f + RotationIncrement);

            PocketedMarble.gameObject.SetActive(false);

            if (SpinMarblePocketed == false)
            {
                ScoreControl.ShotsScored += 1;
                SpinMarblePocketed = true;
            }

            PocketedCount++;
            ScoreControl.Streak += 1;
            AchievementControl.Unlock4FGTJ(ScoreControl.Streak);

            // Update Score
            if (HitList.Count > 0)
            {
                if (MarbleIndex == HitList[0].Key)
                {
                    bool RicochetFlag = false;
                    for (int i = 0; i < HitList.Count; i++)
                    {
                        if (HitList[i].Value == MarbleIndex)
                        {
                            RicochetFlag = true;
                        }
                    }
                    if (RicochetFlag == true)
                    {
                        ScoreControl.IncrementScore("PocketedMarbleRicochet", PocketedCount);
                    }
                    else
                    {
                        ScoreControl.IncrementScore("PocketedMarble", PocketedCount);
                    }
                    
                }
                else
                {
                    ScoreControl.IncrementScore("PocketedMarbleRicochet", PocketedCount);
                }
            }
        }
    }
}
