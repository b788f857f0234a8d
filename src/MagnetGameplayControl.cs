/*
 * Runs the manually stepped magnet-marble physics and the shooting turn cycle. When automatic
 * physics is off, Update steps the simulation in fixed slices, applying pairwise magnetic forces
 * before each step and reading held keys after it. A shot is placed, aimed and fired, and then a
 * polled stillness check waits for all motion to settle. After that, PrepareShot fast-forwards any
 * leftover motion, checks for a solved or lost game and places the next shooter. AimingStarted is
 * the shared flag that separates the aiming phase from the retrieving phase, and it gates
 * keyboard, indicator and wall-sound work.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MagnetGameplayControl : MonoBehaviour
{
    public Light OverallSceneLight;

    #region Shooter
    public ShooterControl CurrentShooter { get; set; }
    public ShooterContactPointControl ShooterContactPoint;
    public float Break; //Shooter Fire   
    public Transform AimingHelper;
    public ShootButtonControl BreakPowerButton;
    public AngleControl AngleControlInput;
    public GameObject BallButton;
    #endregion

    public GameObject GameplayUI;

    public bool AimingStarted { get; set; }
    public bool AdjustingContactPoint { get; set; }
    public MagnetPlaygroundStart MagnetPlaygroundStartControl { get; set; }
    public Transform PlaycircleTransform;
    public Transform BorderTransform;
    public RemainingShootersControl RemainingShooters;
    public int ShotsTaken { get; set; }
    /// <summary>
    /// Compared against the modifier-scaled distance in CalculateMagneticFieldsForces, not the raw
    /// distance between marbles.
    /// </summary>
    public float MagneticForceRange;
    /// <summary>
    /// Used twice per pair, first as the upper clamp on the falloff term and then as a multiplier
    /// on it.
    /// </summary>
    public float MagneticForce;
    /// <summary>
    /// Each marble in this list both emits and receives magnetic force, and is scanned for shadows,
    /// indicators, stillness and the outcome.
    /// </summary>
    public List<MagnetMarble> ActiveMarblesList { get; set; }
    public MoustacheButton PolarizingButton;
    public Material[] PolarityMaterials;
    public bool PolaritySwitchShooter { get; set; }
    /// <summary>
    /// Cleared by ShootMarble on any non-polarizing shot, so it stays true only if every shot so
    /// far was polarizing; NormalOnly is the mirror case.
    /// </summary>
    public bool PolaritySwitchOnly { get; set; }
    public bool NormalOnly { get; set; }
    /// <summary>
    /// Latches true the first time a placed shooter lies more than 1.475 from the vertical centre
    /// axis, and nothing in this class resets it.
    /// </summary>
    public bool OutsideGreenCircle { get; set; }
    private bool PassiveStillnessCheckActivated;
    /// <summary>
    /// Time.time after which the next stillness poll may run.
    /// </summary>
    private float PassiveStillnessCheckTick;
    public float RotationSensitivity = 1f;
    public ShortcutsWindowControl ShortcutsControl;
    /// <summary>
    /// Each simulation step with an arrow held changes the angle or camera by 4 × 0.15 = 0.6.
    /// </summary>
    private float KeyboardInputSensitivity = 4f;
    /// <summary>
    /// Accumulates frame time so that a whole number of fixed steps runs per frame, and the
    /// remainder carries into the next frame.
    /// </summary>
    private float SimulationTimer;
    /// <summary>
    /// These flags stop a held key from re-sending a press while it stays down.
    /// </summary>
    private bool SpaceDown;
    private bool LeftAltDown;
    private bool BackspaceDown;

    private void Update()
    {
        // The manual stepping below runs only when Unity's automatic simulation is off, so physics
        // is never stepped twice.
        if (Physics.autoSimulation)
            return;

        SimulationTimer += Time.deltaTime;
        // With a fixedDeltaTime of 0.02 and a 0.05 s frame, two steps run and 0.01 carries over.
        // Discrete keys are read once per step, so held-key speed follows simulated time rather
        // than frame rate.
        while (SimulationTimer >= Time.fixedDeltaTime)
        {
            SimulationTimer -= Time.fixedDeltaTime;
            // Forces must be added before Simulate so that they act in this step.
            CalculateMagneticFieldsForces();
            Physics.Simulate(Time.fixedDeltaTime);
            KeyboardInputDiscrete();
        }

        KeyboardInputContinuous();
        RepositionColorBlindIndicators();

        if (Persist.Music != null)
            Persist.Music.LoopUpdate();

    }

    #region Keyboard Functionality

    /// <summary>
    /// Handles one-shot key events each frame; every branch that acts returns, so at most one such
    /// action happens per frame.
    /// </summary>
    public void KeyboardInputContinuous()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            SpaceDown = false;

            // Releasing Space fires the charged shot only if the charge was started from the
            // keyboard. Otherwise the release falls through to retrieving the ball when the ball
            // button is showing.
            if (BreakPowerButton.gameObject.activeSelf && BreakPowerButton.ButtonImage.enabled && AimingStarted && BreakPowerButton.KeyboardCharge)
            {
                BreakPowerButton.OnPointerUp(null);
                return;
            }

            if (BallButton.activeSelf && BallButton.GetComponent<Image>().enabled)
            {
                StartAiming();
                return;
            }
        }

        // The SpaceDown flag keeps the press from restarting the charge until the key has been
        // released.
        if (Input.GetKeyDown(KeyCode.Space) && BreakPowerButton.gameObject.activeSelf && BreakPowerButton.ButtonImage.enabled && !SpaceDown)
        {
            BreakPowerButton.OnPointerDown(null);
            SpaceDown = true;
            return;
        }

        // Escape does nothing while the menu is already open.
        if (Input.GetKeyUp(KeyCode.Escape) && !MagnetPlaygroundStartControl.OutcomeControl.GameMenu.gameObject.activeSelf)
        {
            if (Persist.Sound != null)
                Persist.Sound.AudioPlayOneShot(7);

            MagnetPlaygroundStartControl.OutcomeControl.GameMenu.MarkBenchmarkPressStart();
            MagnetPlaygroundStartControl.OutcomeControl.GameMenu.OpenGameMenu();
            return;
        }

        if (Input.GetKeyDown(KeyCode.Backspace) && !BackspaceDown)
        {
            if (PolarizingButton.gameObject.activeSelf)
            {
                // In the tutorial, the polarizing key is ignored while the button's image is
                // hidden.
                if (MagnetPlaygroundStartControl.Tutorial && !PolarizingButton.MoustacheImage.enabled)
                    return;

                BackspaceDown = true;
                PolarizingButton.OnPointerDown(null);
            }
        }

        if (Input.GetKeyUp(KeyCode.Backspace) && BackspaceDown)
        {
            // The release clears the flag even when the shot has hidden the button meanwhile.
            BackspaceDown = false;
            if (PolarizingButton.gameObject.activeSelf)
            {
                PolarizingButton.OnPointerUp(null);
            }
        }

        if (Input.GetKeyUp(KeyCode.F1))
        {
            if (!ShortcutsControl.gameObject.activeSelf)
                ShortcutsControl.OpenShortcutsWindow();
        }
    }

    /// <summary>
    /// Checks held keys in order of precedence. Shift plus an arrow turns the aim angle, Control
    /// adjusts the contact point, and a bare arrow rotates the camera. Only the first match acts in
    /// each step.
    /// </summary>
    public void KeyboardInputDiscrete()
    {
        if (Input.GetKey(KeyCode.LeftShift))
        {

            if (Input.GetKey(KeyCode.LeftArrow))
            {
                // Left lowers the aim angle here but raises the camera angle below, so the two
                // controls run in opposite senses.
                AngleControlInput.AlterAngleKeyboard(KeyboardInputSensitivity * -0.15f);
                return;
            }

            if (Input.GetKey(KeyCode.RightArrow))
            {
                AngleControlInput.AlterAngleKeyboard(KeyboardInputSensitivity * 0.15f);
                return;
            }
        }

        if (Input.GetKey(KeyCode.LeftControl))
        {
            ShooterContactPoint.KeyboardAdjust(KeyboardInputSensitivity);
            return;
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            Persist.MagnetRotationDome.RotateCameraAngleKeyboard(KeyboardInputSensitivity * 0.15f);
            return;
        }

        if (Input.GetKey(KeyCode.RightArrow))
        {
            Persist.MagnetRotationDome.RotateCameraAngleKeyboard(KeyboardInputSensitivity * -0.15f);
            return;
        }
    }


    #endregion

    #region Physics & Magnetism

    /// <summary>
    /// For each emitting marble i with its field active and component enabled, pushes or pulls
    /// every other field-active marble o. Positions are copied first, so all forces in one pass use
    /// the same snapshot. Distance is divided by i's Modifier, clamped to 0.0635–10. For example,
    /// Modifier 2 turns a real distance of 0.4 into 0.2, and the falloff 0.01/0.2² = 0.25 is capped
    /// at MagneticForce and then multiplied by it. Equal polarities push o away from i and opposite
    /// ones pull it toward i. Coincident marbles give a zero direction and so no force.
    /// </summary>
    private void CalculateMagneticFieldsForces()
    {
        Vector3[] MarblePositions = new Vector3[ActiveMarblesList.Count];

        float InstanceDistance;
        float FallOffForce;

        for (int p = 0; p < MarblePositions.Length; p++)
            MarblePositions[p] = ActiveMarblesList[p].RigidbodyMarble.position;

        for (int i = 0; i < MarblePositions.Length; i++)
        {
            if (ActiveMarblesList[i].MagneticFieldActive && ActiveMarblesList[i].enabled)
            {
                for (int o = 0; o < MarblePositions.Length; o++)
                {
                    if (i != o)
                    {
                        InstanceDistance = Vector3.Distance(MarblePositions[o], MarblePositions[i]) * (1 / Mathf.Clamp(ActiveMarblesList[i].Modifier, 0.0635f, 10f));

                        if (InstanceDistance <= MagneticForceRange && ActiveMarblesList[o].MagneticFieldActive)
                        {
                            FallOffForce = Mathf.Clamp(0.01f / Mathf.Pow(InstanceDistance, 2), 0, MagneticForce);

                            if (ActiveMarblesList[o].NegativePolarity == ActiveMarblesList[i].NegativePolarity)
                                ActiveMarblesList[o].RigidbodyMarble.AddForce((MarblePositions[o] - MarblePositions[i]).normalized * FallOffForce * MagneticForce, ForceMode.Force);
                            else
                                ActiveMarblesList[o].RigidbodyMarble.AddForce((MarblePositions[i] - MarblePositions[o]).normalized * FallOffForce * MagneticForce, ForceMode.Force);
                        }
                    }
                }
            }
        }
    }

    private void RepositionColorBlindIndicators()
    {
        // Indicators move only while no shot is being aimed, or while the view is being rotated.
        if (!AimingStarted || MagnetPlaygroundStartControl.MagnetRotationInput.Rotating)
        {
            if (MagnetPlaygroundStartControl.ColorBlind)
            {
                for (int i = 0; i < ActiveMarblesList.Count; i++)
                {
                    MagnetMarble InstanceMarble = ActiveMarblesList[i];

                    // During rotation every indicator is moved, because the view changes;
                    // otherwise only marbles whose bodies are awake can have moved.
                    if (MagnetPlaygroundStartControl.MagnetRotationInput.Rotating)
                        InstanceMarble.PositionIndicator();
                    else if (!InstanceMarble.RigidbodyMarble.IsSleeping())
                        InstanceMarble.PositionIndicator();
                }
            }
        }
    }

    public void ResumeGame()
    {
        SharedFunctions.ResumeGame();
        // Re-enabling fields goes through ControlMagneticFields, so marbles held off by a
        // field-disabling zone stay off.
        ControlMagneticFields(true);
        GameplayUI.SetActive(true);

        if (MagnetPlaygroundStartControl.TutorialControl != null)
            SharedFunctions.TutorialInstructionVisibility(true, MagnetPlaygroundStartControl.OutcomeControl.InputWindow);
    }

    public void PauseGame()
    {
        SharedFunctions.PauseGame();
        ControlMagneticFields(false);
        GameplayUI.SetActive(false);

        if (MagnetPlaygroundStartControl.TutorialControl != null)
            SharedFunctions.TutorialInstructionVisibility(false, MagnetPlaygroundStartControl.OutcomeControl.InputWindow);
    }

    public void ControlMagneticFields(bool On)
    {
        // A marble inside a field-disabling zone keeps its field off when the fields come back on.
        for (int i = 0; i < ActiveMarblesList.Count; i++)
            ActiveMarblesList[i].MagneticFieldActive = On && ActiveMarblesList[i].FieldDisablingZones == 0;
    }

    #endregion

    #region Post Physics loop

    private void FixedUpdate()
    {
        PassiveStillnessCheck();
        SphereShadowsOffset();

        if (Persist.PhysicsAudio != null)
            Persist.PhysicsAudio.CleanUp();
    }

    /// <summary>
    /// Polls every 0.3 s after the delay given to StartPassiveStillnessCheck until nothing moves,
    /// then starts the next turn and plays the retrieve sound.
    /// </summary>
    private void PassiveStillnessCheck() //Used to start processes after the magnets have finished their current movements
    {
        if (PassiveStillnessCheckActivated && Time.time > PassiveStillnessCheckTick)
        {
            if (StillnessCheck())
            {
                PrepareShot();
                BallRetrieveSoundPlay();
            }
            else
                PassiveStillnessCheckTick = Time.time + 0.3f;
        }
    }

    private void SphereShadowsOffset()
    {
        for (int i = 0; i < ActiveMarblesList.Count; i++)
        {
            ActiveMarblesList[i].SphereShadow.OffsetShadowSize();
            // Done here as well so that the polarity-switch countdown advances once per fixed step
            // for every marble.
            ProcessPolaritySwitchEffect(ActiveMarblesList[i]);
        }
        
        CurrentShooter.SphereShadow.OffsetShadowSize();
    }

    /// <summary>
    /// Counts the transition timer down by one fixed step. When it reaches zero, all material slots
    /// except the first are dropped and the timer is pinned to 0, so this runs only once per
    /// switch.
    /// </summary>
    public void ProcessPolaritySwitchEffect(MagnetMarble MarbleInput)
    {
        if (MarbleInput.PolaritySwitchTransition > 0)
        {
            MarbleInput.PolaritySwitchTransition -= Time.fixedDeltaTime;

            if (MarbleInput.PolaritySwitchTransition <= 0f)
            {
                MarbleInput.MarbleRenderer.materials = new Material[] { MarbleInput.MarbleRenderer.materials[0] };
                MarbleInput.PolaritySwitchTransition = 0f;
            }
        }
    }

    /// <summary>
    /// Plays a border sound once for each entry into the wall band. The InWallCollision flag blocks
    /// repeats until the body moves back inside. The shooter's band starts at a horizontal radius
    /// of 1.595 and each marble's at 1.605, and this runs only while not aiming.
    /// </summary>
    private void WallCollisionDetection() //Will produce noise only for the very first collision with any wall
    {
        if (!AimingStarted)
        {
            Vector3 CoordinatesInstance = CurrentShooter.ShooterRigidbody.position;

            if (Vector3.Distance(CoordinatesInstance, new Vector3(0f, CoordinatesInstance.y, 0f)) >= 1.595)
            {
                if (!CurrentShooter.InWallCollision)
                {
                    CurrentShooter.InWallCollision = true;
                    float VelocityMagnitude = CurrentShooter.ShooterRigidbody.velocity.magnitude;

                    // Contacts slower than 0.05 set the flag silently, so a slow touch still takes
                    // up that wall entry.
                    if (VelocityMagnitude >= 0.05)
                        Persist.PhysicsAudio.BorderHit(VelocityMagnitude);
                }
            }
            else
                CurrentShooter.InWallCollision = false;

            for (int i = 0; i < ActiveMarblesList.Count; i++)
            {
                MagnetMarble InstanceMarble = ActiveMarblesList[i];

                CoordinatesInstance = InstanceMarble.RigidbodyMarble.position;

                if (Vector3.Distance(CoordinatesInstance, new Vector3(0f, CoordinatesInstance.y, 0f)) >= 1.605)
                {
                    if (!InstanceMarble.InWallCollision)
                    {
                        InstanceMarble.InWallCollision = true;
                        float VelocityMagnitude = InstanceMarble.RigidbodyMarble.velocity.magnitude;

                        if (VelocityMagnitude >= 0.05)
                            Persist.PhysicsAudio.BorderHit(VelocityMagnitude);
                    }
                }
                else
                    InstanceMarble.InWallCollision = false;
            }
        }
    }

    /// <summary>
    /// Plays the border sound for a body handed in by a caller, using the same 0.05 speed
    /// threshold.
    /// </summary>
    public void WallCollisionSphere(Rigidbody ExitingObject)
    {
        float VelocityMagnitude = ExitingObject.velocity.magnitude;

        if (VelocityMagnitude >= 0.05)
            Persist.PhysicsAudio.BorderHit(VelocityMagnitude);
    }
    #endregion

    #region Shooter Methods
    public void StartAiming()
    {
        // Pressing the ball button during aiming only replays the sound, without placing the
        // shooter again.
        if (!AimingStarted)
            PrepareShot();

        BallRetrieveSoundPlay();
    }

    private void BallRetrieveSoundPlay()
    {
        // Stays silent while the outcome window is open or the menu is exiting.
        if (MagnetPlaygroundStartControl.OutcomeControl.OutcomeWindow.activeSelf || MagnetPlaygroundStartControl.OutcomeControl.GameMenu.Exiting)
            return;

        if (Persist.Sound != null)
            Persist.Sound.AudioPlayOneShot(3);
    }

    public void StopAiming() { AimingStarted = false; }

    public void Aiming()
    {
        // Converts the 2D arrow's z rotation into a yaw around the world up axis, negated so that
        // both turn in the same on-screen direction.
        AimingHelper.eulerAngles = new Vector3(0f, -AngleControlInput.Arrow.eulerAngles.z, 0f);
    }

    public void StartPassiveStillnessCheck(float Delay)
    {
        PassiveStillnessCheckActivated = true;
        PassiveStillnessCheckTick = Time.time + Delay;
    }

    public void DisablePassiveStillnessCheck() { PassiveStillnessCheckActivated = false; }

    /// <summary>
    /// Clears the poll first so that a direct call from StartAiming stops the pending check. If
    /// things are still moving, physics is fast-forwarded to rest before the outcome is judged, so
    /// the board is not evaluated mid-motion.
    /// </summary>
    private void PrepareShot()
    {
        PassiveStillnessCheckActivated = false;

        if (!StillnessCheck())
            AdvancePhysics();

        EvaluateOutcome();
        StartShooterPlacement();
    }

    public void StartShooterPlacement()
    {
        // Out-of-circle marbles are counted before the shooter is moved back onto the rim, so the
        // shooter's last resting spot is what gets tested for OutsideGreenCircle.
        RetrieveMarkedMarbles();

        // Parenting to the camera pivot makes the aiming helper follow the dome's rotation.
        AimingHelper.SetParent(Persist.MagnetRotationDome.PrimaryCameraPivot);

        if (!CurrentShooter.gameObject.activeSelf)
            CurrentShooter.ToggleShooter(true);

        ShooterPreparation();

        AimingHelper.position = CurrentShooter.ShooterRigidbody.transform.position;

        AimingStarted = true;

        ShootingElementsVisibility("Aiming");
        // Looking at the centre at the shooter's own height keeps the helper's forward flat and
        // pointed inward, which is the default shot direction.
        AimingHelper.LookAt(new Vector3(0, CurrentShooter.transform.position.y, 0));

        AngleControlInput.ResetControl();

        if(AngleControlInput.Extending)
            AngleControlInput.ExtendAngleHelper();
    }

    /// <summary>
    /// Makes the shooter kinematic and parents it to the camera pivot, so it rides the rotation
    /// instead of being simulated. Its local z of -1.605 puts it on the rim, and half its height
    /// plus 0.0135 lifts its bottom just above the floor.
    /// </summary>
    private void ShooterPreparation()
    {
        CurrentShooter.ShooterRigidbody.isKinematic = true;
        CurrentShooter.ShooterRigidbody.transform.SetParent(Persist.MagnetRotationDome.PrimaryCameraPivot);
        CurrentShooter.ShooterRigidbody.transform.localPosition = new Vector3(0, (CurrentShooter.ShooterRigidbody.transform.localScale.y / 2) + 0.0135f, -1.605f);

        if (AngleControlInput.Extending)
            AngleControlInput.ExtendAngleHelper();
    }

    public void ShootMarble()
    {
        // The kinematic flag marks a placed, unfired shooter, so repeated calls fire only once per
        // placement.
        if (CurrentShooter.ShooterRigidbody.isKinematic)
        {
            // With a charge of 0.5 and Break 2, the impulse is 0.05 + 1 = 1.05; a zero charge
            // still gives the 0.05 minimum.
            float Force = 0.05f + (BreakPowerButton.CurrentCharge * Break);

            // The contact point is read before the body is released and unparented, while it still
            // sits in its aimed pose.
            Vector3 ContactPoint = CurrentShooter.GetContactPoint(AimingHelper.forward);

            CurrentShooter.ShooterRigidbody.isKinematic = false;

            CurrentShooter.ShooterRigidbody.AddForceAtPosition(AimingHelper.forward * Force, ContactPoint, ForceMode.Impulse);

            // Moving it to this object's parent detaches it from the rotating camera pivot, so the
            // view no longer carries it.
            CurrentShooter.ShooterRigidbody.transform.SetParent(transform.parent);
            RemainingShooters.IncrementShooters(-1f);
            ShotsTaken += 1;

            AimingStarted = false;

            ShootingElementsVisibility("Retrieving");
            // The first stillness poll waits 3 s so the shot has time to develop.
            StartPassiveStillnessCheck(3f);

            if (CurrentShooter.Polarizing)
                NormalOnly = false;
            else
                PolaritySwitchOnly = false;

            if (MagnetPlaygroundStartControl.TutorialControl != null)
                MagnetPlaygroundStartControl.TutorialControl.StartPassiveStillnessCheck(2f);
        }
    }

    /// <summary>
    /// Only the strings "Aiming" and "Retrieving" are recognised; any other value changes nothing.
    /// </summary>
    public void ShootingElementsVisibility(string ElementsState)
    {
        if (ElementsState == "Aiming")
        {
            ShooterContactPoint.gameObject.SetActive(true);
            BreakPowerButton.ButtonVisibility(true);
            AimingHelper.gameObject.SetActive(true);
            PolarizingButton.gameObject.SetActive(true);
            BallButton.gameObject.SetActive(false);
        }

        if (ElementsState == "Retrieving")
        {
            ShooterContactPoint.gameObject.SetActive(false);
            BreakPowerButton.ButtonVisibility(false);
            AimingHelper.gameObject.SetActive(false);
            PolarizingButton.gameObject.SetActive(false);
            BallButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Skipped in the tutorial. Solved is tested before depletion, so a last shot that pairs
    /// everything counts as a win. Inactive marbles are ignored, and an empty list counts as
    /// solved.
    /// </summary>
    private void EvaluateOutcome()
    {
        if (MagnetPlaygroundStartControl.Tutorial)
            return;

        bool AllMarblesPaired = true;

        for (int i = 0; i < ActiveMarblesList.Count; i++)
        {
            MagnetMarble InstanceMarble = ActiveMarblesList[i];
            if (InstanceMarble.gameObject.activeSelf && InstanceMarble.Paired <= 0)
            {
                AllMarblesPaired = false;
                break;
            }
        }

        if (AllMarblesPaired)
        {
            MagnetPlaygroundStartControl.OutcomeControl.OpenOutcomeWindow("Solved");
            return;
        }

        if (RemainingShooters.ShootersCount <= 0)
        {
            MagnetPlaygroundStartControl.OutcomeControl.OpenOutcomeWindow("ShootersDepleted");
            return;
        }
    }

    public void TogglePolarizing()
    {
        CurrentShooter.Polarizing = !CurrentShooter.Polarizing;

        if (CurrentShooter.Polarizing)
        {
            Persist.Sound.AudioPlay(5);
            if (PolaritySwitchShooter)
            {
                // The material is shared, so setting this property changes every renderer that
                // uses it, not only this shooter.
                CurrentShooter.ShooterRenderer.sharedMaterial.SetFloat("PolaritySwitch", 1f);
            }
        }
        else
        {
            Persist.Sound.AudioPlay(6);
            if (PolaritySwitchShooter)
            {
                CurrentShooter.ShooterRenderer.sharedMaterial.SetFloat("PolaritySwitch", 0f);
            }
        }
    }

    public void ResetPolarizing()
    {
        CurrentShooter.Polarizing = false;

        if (PolaritySwitchShooter)
        {
            CurrentShooter.ShooterRenderer.sharedMaterial.SetFloat("PolaritySwitch", 0f);
        }

        // The button is toggled only while it shows its first state sprite; otherwise it is left
        // as is.
        if (PolarizingButton.MoustacheImage.sprite == PolarizingButton.ToggleStates[0])
            PolarizingButton.Toggle();
    }

    #endregion

    /// <summary>
    /// Fast-forwards up to 1000 steps of 0.02 s, stopping as soon as everything is still.
    /// Indicators are refreshed whether or not rest was reached.
    /// </summary>
    public void AdvancePhysics()
    {
        for (int i = 0; i < 1000; i++)
        {
            CalculateMagneticFieldsForces();
            Physics.Simulate(0.02f);

            if (StillnessCheck())
            {
                RepositionColorBlindIndicators();
                return;
            }
        }

        RepositionColorBlindIndicators();
    }

    /// <summary>
    /// Runs MillisecondsInput / 2 steps using integer division; for example, 100 gives 50 steps of
    /// 0.02 s. Values below 2 run no steps and only refresh the indicators.
    /// </summary>
    public void AdvancePhysics(int MillisecondsInput)
    {
        for (int i = 0; i < MillisecondsInput / 2; i++)
        {
            CalculateMagneticFieldsForces();
            Physics.Simulate(0.02f);

            if (StillnessCheck())
            {
                RepositionColorBlindIndicators();
                return;
            }
        }

        RepositionColorBlindIndicators();
    }

    private bool StillnessCheck()
    {
        // A body counts as still if it is asleep or moving slower than 0.0005, so one that is
        // awake but creeping does not block.
        if (!CurrentShooter.ShooterRigidbody.IsSleeping() && CurrentShooter.ShooterRigidbody.velocity.magnitude >= 0.0005f)
            return false;

        for (int i = 0; i < ActiveMarblesList.Count; i++)
        {
            MagnetMarble InstanceMarble = ActiveMarblesList[i];

            if (InstanceMarble.gameObject.activeSelf)
            {
                // Paired and inactive marbles never block stillness, however they move.
                if (!InstanceMarble.RigidbodyMarble.IsSleeping() && InstanceMarble.RigidbodyMarble.velocity.magnitude >= 0.0005f && InstanceMarble.Paired <= 0)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Counts marbles beyond a horizontal radius of 1.475 and opens the outcome window if there are
    /// any. The achievement receives the count even when it is zero. In the tutorial the first such
    /// marble returns at once, which skips the window, the achievement and the shooter check.
    /// </summary>
    public void RetrieveMarkedMarbles()
    {
        int MarkedCount = 0;

        for (int i = 0; i < ActiveMarblesList.Count; i++)
        {
            MagnetMarble InstanceMarble = ActiveMarblesList[i];

            // The Vector2 converts to a Vector3 with z = 0, so this is the distance in the x–z
            // plane from the centre.
            if (Vector3.Distance(new Vector2(InstanceMarble.transform.position.x, InstanceMarble.transform.position.z), Vector2.zero) > 1.475)
            {
                if (MagnetPlaygroundStartControl.Tutorial)
                    return;

                MarkedCount++;
            }
        }

        if(MarkedCount > 0)
            MagnetPlaygroundStartControl.OutcomeControl.OpenOutcomeWindow(string.Empty);

        AchievementControl.Unlock2UJRN(MarkedCount);

        if (!OutsideGreenCircle && Vector3.Distance(new Vector2(CurrentShooter.ShooterRigidbody.position.x, CurrentShooter.ShooterRigidbody.position.z), Vector2.zero) > 1.475)
            OutsideGreenCircle = true;
    }

}
