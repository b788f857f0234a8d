/*
 * Runs a marble-shooting round: it steps physics manually each frame, reads the keyboard, counts
 * down a shot timer and moves the shooter through aiming, shooting and waiting for the table to
 * stop. ShootMarble releases the shooter and starts a polled stillness check; once everything is
 * still, PrepareShot either finishes a camera transition or calls StartShooterPlacement to aim
 * again. Pockets and hits report back through MarkHit and PocketedMarblesIncrement, which score
 * using the per-shot HitList, PocketedCount and MarblePocketed, while EvaluateAvailableShooters
 * and RetrieveMarkedMarbles charge shooters for misses and lost marbles and end the round with Win
 * or Defeat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PocketGameplayControl : MonoBehaviour
{
    public float RotationSensitivity = 1f;
    public Light OverallSceneLight;
    public ShooterContactPointControl ShooterContactPoint;
    /// <summary>
    /// Scales the charge from BreakPowerButton into shot impulse in ShootMarble, on top of a fixed
    /// 0.05 base.
    /// </summary>
    public float Break;

    public ShooterControl CurrentShooter
    {
        get;
        set;
    }

    public Transform AimingHelper;

    public ShootButtonControl BreakPowerButton;

    public AngleControl AngleControlInput;

    public GameObject BallButton;

    public GameObject GameplayUI;

    public Transform PlaycircleTransform;
    public Transform BorderTransform;

    public bool AimingStarted
    {
        get;
        set;
    }

    public bool AdjustingContactPoint
    {
        get;
        set;
    }

    /// <summary>
    /// World position that marbles found outside the circle are moved to in RetrieveMarkedMarbles.
    /// </summary>
    public Vector3 CollectionHole = new Vector3(0, -0.715f, 0f);

    /// <summary>
    /// Set false at each shot and true by that shot's first pocketed marble; decides streak resets
    /// and shooter penalties in EvaluateAvailableShooters.
    /// </summary>
    public bool MarblePocketed
    {
        get;
        set;
    }

    public PocketPlaygroundStart PlaygroundStartControl
    {
        get;
        set;
    }

    public RemainingShootersControl RemainingShooters;

    /// <summary>
    /// Shooter count snapshotted at each shot; BallRetrieveSoundPlay compares against it to tell
    /// whether the shot cost shooters.
    /// </summary>
    public float RemainingShootersHolder
    {
        get;
        set;
    }

    public Text TimerDisplay;

    public Animator TimerDisplayAnimator;

    public RakeControl Rake;

    /// <summary>
    /// The countdown advances only while this and AimingStarted are both true.
    /// </summary>
    public bool TimerRunning
    {
        get;
        set;
    }

    public PocketScoreControl ScoreControl;
    public Image[] HelperButtons;
    public ShortcutsWindowControl ShortcutsControl;
    /// <summary>
    /// Hits of the current shot as (hit marble index, caller marble index or -1 for the shooter);
    /// rebuilt empty on each shot and read by PocketedMarblesIncrement.
    /// </summary>
    List<KeyValuePair<int, int>> HitList = new List<KeyValuePair<int, int>>() { };
    /// <summary>
    /// While true, PassiveStillnessCheck polls for rest once Time.time passes
    /// PassiveStillnessCheckTick.
    /// </summary>
    private bool PassiveStillnessCheckActivated;
    private float PassiveStillnessCheckTick;
    /// <summary>
    /// Multiplied by 0.15 for angle and camera keys, giving 0.6 per physics step.
    /// </summary>
    private float KeyboardInputSensitivity = 4f;
    /// <summary>
    /// Unsimulated time carried between frames so physics advances in whole fixedDeltaTime steps.
    /// </summary>
    private float SimulationTimer;
    /// <summary>
    /// Marbles pocketed since the shooter was last placed; passed to IncrementScore with each
    /// pocket.
    /// </summary>
    private int PocketedCount;

    /// <summary>
    /// Runs only when automatic simulation is off. With fixedDeltaTime 0.02 and a 0.05 s frame, two
    /// steps run and 0.01 s carries over. Discrete keys are read once per step, so held keys act at
    /// physics rate rather than frame rate.
    /// </summary>
    private void Update()
    {
        if (Physics.autoSimulation)
        {
            return;
        }

        SimulationTimer += Time.deltaTime;

        while (SimulationTimer >= Time.fixedDeltaTime)
        {
            SimulationTimer -= Time.fixedDeltaTime;

            Physics.Simulate(Time.fixedDeltaTime);

            KeyboardInputDiscrete();
        }

        if (Persist.Music != null)
        {
            Persist.Music.LoopUpdate();
        }

        KeyboardInputContinuous();
    }

    /// <summary>
    /// Set when Space starts a charge and cleared on release, so one press starts only one charge.
    /// </summary>
    private bool SpaceDown;

    /// <summary>
    /// A Space release is tried in order: skip the outcome screen, release a keyboard charge, then
    /// start aiming; the first that applies returns.
    /// </summary>
    public void KeyboardInputContinuous()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            SpaceDown = false;

            if (PlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf)
            {
                PlaygroundStartControl.OutcomeControl.SkipScoreAccumulationMenuButton();
                return;
            }
            else if (BreakPowerButton.gameObject.activeSelf && BreakPowerButton.ButtonImage.enabled && AimingStarted && BreakPowerButton.KeyboardCharge)
            {
                BreakPowerButton.OnPointerUp(null);
                return;
            }
            else if (BallButton.activeSelf && BallButton.GetComponent<Image>().enabled)
            {
                StartAiming();
                return;
            }
        }

        // Starts a charge only while the power button is shown and Space is not already held.
        if (Input.GetKeyDown(KeyCode.Space) && BreakPowerButton.gameObject.activeSelf && BreakPowerButton.ButtonImage.enabled && !SpaceDown)
        {
            BreakPowerButton.OnPointerDown(null);
            SpaceDown = true;
            return;
        }

        // Escape skips the outcome screen if shown, otherwise opens the game menu when it is not
        // already open, playing a sound first.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (PlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf)
            {
                PlaygroundStartControl.OutcomeControl.SkipScoreAccumulationMenuButton();
                return;
            }
            else if (!PlaygroundStartControl.OutcomeControl.GameMenu.gameObject.activeSelf)
            {
                if (Persist.Sound != null)
                {
                    Persist.Sound.AudioPlayOneShot(7);
                }

                PlaygroundStartControl.OutcomeControl.GameMenu.MarkBenchmarkPressStart();

                PlaygroundStartControl.OutcomeControl.GameMenu.OpenGameMenu();
                return;
            }
        }

        if (Input.GetKeyUp(KeyCode.F1) && !ShortcutsControl.gameObject.activeSelf)
        {
            ShortcutsControl.OpenShortcutsWindow();
        }
    }

    /// <summary>
    /// Shift with an arrow turns the aim angle and returns so the camera stays put; Left Control
    /// hands input to the contact point; bare arrows rotate the camera, left positive and right
    /// negative.
    /// </summary>
    public void KeyboardInputDiscrete()
    {
        if (Input.GetKey(KeyCode.LeftShift))
        {
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                AngleControlInput.AlterAngleKeyboard(KeyboardInputSensitivity * -0.15f);
                return;
            }
            else if (Input.GetKey(KeyCode.RightArrow))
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
            Persist.PocketRotationDome.RotateCameraAngleKeyboard(KeyboardInputSensitivity * 0.15f);
        }
        else if (Input.GetKey(KeyCode.RightArrow))
        {
            Persist.PocketRotationDome.RotateCameraAngleKeyboard(KeyboardInputSensitivity * -0.15f);
        }
    }

    public void PauseGame()
    {
        SharedFunctions.PauseGame();

        Persist.PhysicsAudio.LoopAudioSource.Pause();

        GameplayUI.SetActive(false);
        if (PlaygroundStartControl.TutorialControl != null)
        {
            SharedFunctions.TutorialInstructionVisibility(false, PlaygroundStartControl.OutcomeControl.InputWindow);
        }
    }

    /// <summary>
    /// With NewTimer false the remaining time is kept and the countdown resumes; with true the
    /// timer is cleared, stopped and hidden.
    /// </summary>
    public void ResumeGame(bool NewTimer)
    {
        SharedFunctions.ResumeGame();

        GameplayUI.SetActive(true);

        if (!NewTimer)
        {
            Persist.PocketGameplay.RestartTimer();
        }
        else
        {
            Persist.PocketGameplay.ResetTimer();
        }

        if (PlaygroundStartControl.TutorialControl != null)
        {
            SharedFunctions.TutorialInstructionVisibility(true, PlaygroundStartControl.OutcomeControl.InputWindow);
        }
    }

    /// <summary>
    /// Per physics tick: count down the timer, poll for stillness, resize marble shadows and let
    /// physics audio clean up.
    /// </summary>
    private void FixedUpdate()
    {
        UpdateTimer();

        PassiveStillnessCheck();

        SphereShadowsOffset();

        if (Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.CleanUp();
        }
    }

    /// <summary>
    /// After the delay given to StartPassiveStillnessCheck, checks every 0.3 s; once all is still
    /// it prepares the next shot without rechecking and plays the retrieve sound.
    /// </summary>
    private void PassiveStillnessCheck()
    {
        if (PassiveStillnessCheckActivated && Time.time > PassiveStillnessCheckTick)
        {
            if (StillnessCheck())
            {
                PrepareShot(true);
                BallRetrieveSoundPlay(false);
            }
            else
            {
                PassiveStillnessCheckTick = Time.time + 0.3f;
            }
        }
    }

    /// <summary>
    /// Includes the current shooter, so CurrentShooter must be set before physics ticks start.
    /// </summary>
    private void SphereShadowsOffset()
    {
        for (int MarbleIndex = 0; MarbleIndex < Persist.PocketMarbleCollection.Count; MarbleIndex++)
        {
            Persist.PocketMarbleCollection[MarbleIndex].SphereShadow.OffsetShadowSize();
        }

        CurrentShooter.SphereShadow.OffsetShadowSize();
    }

    private void WallCollisionDetection()
    {
        if (!AimingStarted)
        {
            Vector3 ObjectPosition = CurrentShooter.ShooterRigidbody.position;

            if (Vector3.Distance(ObjectPosition, new Vector3(0f, ObjectPosition.y, 0f)) >= 1.595)
            {
                if (!CurrentShooter.InWallCollision)
                {
                    CurrentShooter.InWallCollision = true;

                    float VelocityMagnitude = CurrentShooter.ShooterRigidbody.velocity.magnitude;

                    if (VelocityMagnitude >= 0.05)
                    {
                        Persist.PhysicsAudio.BorderHit(VelocityMagnitude);
                    }
                }
            }
            else
            {
                CurrentShooter.InWallCollision = false;
            }

            for (int MarbleIndex = 0; MarbleIndex < Persist.PocketMarbleCollection.Count; MarbleIndex++)
            {
                PocketMarble MarbleScript = Persist.PocketMarbleCollection[MarbleIndex];

                if (!MarbleScript.Pocketed && MarbleScript.gameObject.activeSelf)
                {
                    ObjectPosition = MarbleScript.RigidbodyMarble.position;

                    if (Vector3.Distance(ObjectPosition, new Vector3(0f, ObjectPosition.y, 0f)) >= 1.605)
                    {
                        if (!MarbleScript.InWallCollision)
                        {
                            MarbleScript.InWallCollision = true;

                            float VelocityMagnitude = MarbleScript.RigidbodyMarble.velocity.magnitude;

                            if (VelocityMagnitude >= 0.05)
                            {
                                Persist.PhysicsAudio.BorderHit(VelocityMagnitude);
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
    /// Plays a border hit only for speeds of at least 0.05, passing the speed on.
    /// </summary>
    public void WallCollisionSphere(Rigidbody ExitingObject)
    {
        float VelocityMagnitude = ExitingObject.velocity.magnitude;

        if (VelocityMagnitude >= 0.05)
        {
            Persist.PhysicsAudio.BorderHit(VelocityMagnitude);
        }
    }

    public TimeSpan RemainingTime;

    /// <summary>
    /// Shows the timer and adds time but does not start the countdown.
    /// </summary>
    public void IncrementTime(TimeSpan Increment)
    {
        TimerDisplay.gameObject.SetActive(true);
        RemainingTime = RemainingTime.Add(Increment);
    }

    /// <summary>
    /// Counts down by the tick's delta only while running and aiming.
    /// </summary>
    public void UpdateTimer()
    {
        if (TimerRunning && AimingStarted)
        {
            RemainingTime = RemainingTime.Subtract(TimeSpan.FromSeconds(Time.deltaTime));

            // At 10 s or less TimerDisplayAnimator is on; above that it is turned off and the text
            // reset to white.
            if (RemainingTime.TotalSeconds <= 10)
            {
                if (!TimerDisplayAnimator.enabled)
                {
                    TimerDisplayAnimator.enabled = true;
                }
            }
            else if (TimerDisplayAnimator.enabled)
            {
                TimerDisplayAnimator.enabled = false;

                TimerDisplay.color = Color.white;
            }

            TimerTextUpdate();

            // In the last 20 s the loop volume rises toward its clip volume: at 5 s left it is 1 -
            // 5/20 = 0.75 of it.
            if (RemainingTime.TotalSeconds <= 20 && Persist.PhysicsAudio != null)
            {
                Persist.PhysicsAudio.LoopAudioSource.volume = Mathf.Clamp((float)(1d - RemainingTime.TotalSeconds / 20d), 0, 1) * Persist.PhysicsAudio.LoopClips[1].Volume;
            }

            // Once time drops below zero the timer is cleared, the rake starts an ejection and the
            // loop audio stops.
            if (RemainingTime.TotalMilliseconds < 0f)
            {
                ResetTimer();
                Rake.InitiateEjection(0.25f);

                if (Persist.PhysicsAudio != null)
                {
                    Persist.PhysicsAudio.StopLoop();
                }
            }
        }
    }

    private void TimerTextUpdate()
    {
        // Minutes and seconds only; 75 s shows as 01:15.
        TimerDisplay.text = RemainingTime.ToString(@"mm\:ss");
    }

    public void ResetTimer()
    {
        TimerDisplay.gameObject.SetActive(false);
        RemainingTime = new TimeSpan(0, 0, 0);
        TimerRunning = false;
    }

    public void RestartTimer()
    {
        TimerDisplay.gameObject.SetActive(true);
        TimerRunning = true;
    }

    /// <summary>
    /// The first call starts the countdown. A shot is prepared only when not already aiming and the
    /// rake is inactive. The transition flag is read first because PrepareShot may finish the
    /// transition before the sound decision.
    /// </summary>
    public void StartAiming()
    {
        bool TransitioningFlag = Persist.PocketRotationDome.Transition;

        if (!Rake.InitialDone)
        {
            TimerRunning = true;
            Rake.InitialDone = true;
        }

        if (!AimingStarted && !Rake.enabled)
        {
            PrepareShot(false);
        }

        BallRetrieveSoundPlay(TransitioningFlag);
    }

    /// <summary>
    /// Silent during the outcome screen, a camera transition or menu exit. Sound 3 plays when the
    /// last shot cost shooters or the shooter never entered the circle, otherwise sound 4.
    /// </summary>
    private void BallRetrieveSoundPlay(bool TransitionFlag)
    {
        if (PlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf || TransitionFlag || PlaygroundStartControl.OutcomeControl.GameMenu.Exiting)
        {
            return;
        }

        if (RemainingShooters.ShootersCount < RemainingShootersHolder || !Persist.PocketPlaycircle.ShooterEntered)
        {
            if (Persist.Sound != null)
            {
                Persist.Sound.AudioPlayOneShot(3);
            }
        }
        else if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlayOneShot(4);
        }
    }

    public void StopAiming()
    {
        AimingStarted = false;
    }

    public void Aiming()
    {
        // Sets the helper's yaw to the negated Z rotation of AngleControlInput's arrow.
        AimingHelper.eulerAngles = new Vector3(0, -AngleControlInput.Arrow.eulerAngles.z, 0f);
    }

    /// <summary>
    /// Ignored while aiming; the first check comes Delay seconds from now.
    /// </summary>
    public void StartPassiveStillnessCheck(float Delay)
    {
        if (!AimingStarted)
        {
            PassiveStillnessCheckActivated = true;
            PassiveStillnessCheckTick = Time.time + Delay;
        }
    }

    public void DisablePassiveStillnessCheck()
    {
        PassiveStillnessCheckActivated = false;
    }

    /// <summary>
    /// Polling is turned off first, so even an early return stops it. When the table is not known
    /// to be still, physics is fast-forwarded until it is. A pending camera transition is finished;
    /// otherwise placement starts only if EvaluatePosition returns true.
    /// </summary>
    private void PrepareShot(bool SkipStillnessCheck)
    {
        PassiveStillnessCheckActivated = false;

        if (PlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf)
        {
            return;
        }

        if (!SkipStillnessCheck)
        {
            if (!StillnessCheck())
            {
                AdvancePhysics();
            }
        }

        if (Persist.PocketRotationDome.Transition)
        {
            Persist.PocketRotationDome.TransitionFinish();
        }
        else if (Persist.PocketRotationDome.EvaluatePosition())
        {
            StartShooterPlacement();
        }
    }

    /// <summary>
    /// Marbles pushed out in RetrieveMarkedMarbles already cost a shooter each, so the miss
    /// penalties below apply only when none left. A shot that entered the circle but pocketed
    /// nothing costs 0.5; an active shooter that never entered costs an error plus 1, or 0.5 if
    /// something was pocketed; a shooter marked for retrieval costs 1 and resets the streak.
    /// </summary>
    public void EvaluateAvailableShooters()
    {
        bool MarblesExited = RetrieveMarkedMarbles();

        if (!MarblePocketed)
        {
            ScoreControl.ResetStreak(false);
        }

        if (!CurrentShooter.MarkedForRetrieval)
        {
            if (!MarblePocketed && Persist.PocketPlaycircle.ShooterEntered && !MarblesExited)
            {
                RemainingShooters.IncrementShooters(-0.5f);
                Persist.PocketRotationDome.LightControl.BorderLightUp(2);
            }

            if (CurrentShooter.gameObject.activeSelf && !Persist.PocketPlaycircle.ShooterEntered)
            {
                ScoreControl.ShooterErrors += 1;

                if (!MarblePocketed)
                {
                    if (!MarblesExited)
                    {
                        RemainingShooters.IncrementShooters(-1f);
                        Persist.PocketRotationDome.LightControl.BorderLightUp(2);
                    }
                }
                else
                {
                    if (!MarblesExited)
                    {
                        RemainingShooters.IncrementShooters(-0.5f);
                        Persist.PocketRotationDome.LightControl.BorderLightUp(2);
                    }
                }
            }
        }
        else
        {
            if (!MarblesExited)
            {
                RemainingShooters.IncrementShooters(-1f);
            }

            ScoreControl.ResetStreak(false);
        }

        // At zero or fewer shooters the round is lost; otherwise a full check for all marbles
        // pocketed may win it.
        if (RemainingShooters.ShootersCount <= 0)
        {
            Defeat();
        }
        else
        {
            Persist.PocketGameplay.PocketedMarblesCount(true);
        }
    }

    /// <summary>
    /// Ejected marbles are not recorded. A caller whose name contains Shooter is stored as -1; any
    /// other is looked up as a marble, and IndexOf gives -1 for one not in the collection.
    /// </summary>
    public void MarkHit(PocketMarble Hit, GameObject Caller)
    {
        if (Hit.Ejected)
        {
            return;
        }

        KeyValuePair<int, int> HitPair;

        int MarbleIndex = Persist.PocketMarbleCollection.IndexOf(Hit);

        if (!Caller.name.Contains("Shooter"))
        {
            HitPair = new KeyValuePair<int, int>(MarbleIndex, Persist.PocketMarbleCollection.IndexOf(Caller.GetComponent<PocketMarble>()));
        }
        else
        {
            HitPair = new KeyValuePair<int, int>(MarbleIndex, -1);
        }

        HitList.Add(HitPair);
    }

    /// <summary>
    /// Inactive marbles count as done, so an empty collection counts as all pocketed. With Still
    /// false a full clear only stops the timer; with Still true it calls Win and returns true.
    /// </summary>
    public bool PocketedMarblesCount(bool Still)
    {
        bool FoundAllPocketed = true;

        for (int MarbleIndex = 0; MarbleIndex < Persist.PocketMarbleCollection.Count; MarbleIndex++)
        {
            PocketMarble MarbleScript = Persist.PocketMarbleCollection[MarbleIndex];

            if (!MarbleScript.Pocketed && MarbleScript.gameObject.activeSelf)
            {
                FoundAllPocketed = false;
                break;
            }
        }

        if (FoundAllPocketed && !Still)
        {
            TimerRunning = false;
        }
        else if (FoundAllPocketed)
        {
            Win();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only counts a marble not already pocketed or ejected, so callers must set Pocketed after
    /// this call. ShotsScored rises once per shot, on its first pocket.
    /// </summary>
    public void PocketedMarblesIncrement(PocketMarble PocketedMarble)
    {
        int MarbleIndex = Persist.PocketMarbleCollection.IndexOf(PocketedMarble);

        if (!PocketedMarble.Pocketed && !PocketedMarble.Ejected)
        {
            PocketedCount++;

            ScoreControl.IncrementStreak();

            if (!MarblePocketed)
            {
                ScoreControl.ShotsScored += 1;
            }

            MarblePocketed = true;

            // With no recorded hits the pocket extends the streak but adds no score. Otherwise a
            // marble other than the first hit scores as a ricochet, and the first hit marble is a
            // ricochet only if it also appears as a caller. With entries (2,-1),(5,2), pocketing 5
            // or 2 is a ricochet; with only (2,-1), pocketing 2 scores PocketedMarble.
            if (HitList.Count > 0)
            {
                if (MarbleIndex != HitList[0].Key)
                {
                    ScoreControl.IncrementScore("PocketedMarbleRicochet", PocketedCount);
                }
                else
                {
                    bool RicochetFlag = false;

                    for (int ListIndex = 0; ListIndex < HitList.Count; ListIndex++)
                    {
                        if (HitList[ListIndex].Value == MarbleIndex)
                        {
                            RicochetFlag = true;
                        }
                    }

                    if (RicochetFlag)
                    {
                        ScoreControl.IncrementScore("PocketedMarbleRicochet", PocketedCount);
                    }
                    else
                    {
                        ScoreControl.IncrementScore("PocketedMarble", PocketedCount);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Defeat and Win differ only in the flag passed to the outcome window; both freeze the timer
    /// text and stop polling.
    /// </summary>
    private void Defeat()
    {
        TimerTextUpdate();
        TimerRunning = false;
        ScoreControl.ResetStreak(true);
        DisablePassiveStillnessCheck();
        PlaygroundStartControl.OutcomeControl.OpenOutcomeWindow(false);
    }

    private void Win()
    {
        TimerTextUpdate();
        TimerRunning = false;
        ScoreControl.ResetStreak(true);
        DisablePassiveStillnessCheck();
        PlaygroundStartControl.OutcomeControl.OpenOutcomeWindow(true);
    }

    /// <summary>
    /// The helper is parented to the camera pivot before being moved onto the shooter, and the
    /// shooter is activated and placed before its position is read. The helper then faces the table
    /// centre at the shooter's height. PocketedCount restarts here, so it covers one shot.
    /// </summary>
    public void StartShooterPlacement()
    {
        if (Persist.PocketRotationDome.Transition)
        {
            Persist.PocketRotationDome.TransitionFinish();
        }

        AimingHelper.SetParent(Persist.PocketRotationDome.PrimaryCameraPivot);

        if (!CurrentShooter.gameObject.activeSelf)
        {
            CurrentShooter.ToggleShooter(true);
        }

        ShooterPreparation();

        AimingHelper.position = CurrentShooter.ShooterRigidbody.transform.position;

        if (!PlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf)
        {
            Persist.PhysicsAudio.LoopAudioSource.UnPause();
        }

        AimingStarted = true;
        ShootingElementsVisibility("Aiming");
        PocketedCount = 0;

        AimingHelper.LookAt(new Vector3(0, CurrentShooter.transform.position.y, 0));
        AngleControlInput.ResetControl();

        if (AngleControlInput.Extending)
        {
            AngleControlInput.ExtendAngleHelper();
        }
    }

    /// <summary>
    /// Kinematic keeps physics from moving the shooter while it sits on the camera pivot at the
    /// rim, local z -1.605, raised by half its scale plus 0.0135.
    /// </summary>
    private void ShooterPreparation()
    {
        CurrentShooter.ShooterRigidbody.isKinematic = true;
        CurrentShooter.ShooterRigidbody.transform.SetParent(Persist.PocketRotationDome.PrimaryCameraPivot, true);
        CurrentShooter.ShooterRigidbody.transform.localPosition = new Vector3(0f, CurrentShooter.ShooterRigidbody.transform.localScale.y / 2 + 0.0135f, -1.605f);

        if (CurrentShooter.Pocketed)
        {
            CurrentShooter.Pocketed = false;
        }

        CurrentShooter.SphereShadow.gameObject.SetActive(true);

        if (AngleControlInput.Extending)
        {
            AngleControlInput.ExtendAngleHelper();
        }
    }

    /// <summary>
    /// Does nothing unless the shooter is kinematic, that is, still placed. Force is 0.05 plus
    /// charge times Break; charge 0.5 with Break 2 gives an impulse of 1.05 along the aim. The
    /// contact point is taken before release, then the shooter is freed and moved to this object's
    /// parent.
    /// </summary>
    public void ShootMarble()
    {
        if (CurrentShooter.ShooterRigidbody.isKinematic)
        {
            float ForceApplied = 0.05f + BreakPowerButton.CurrentCharge * Break;
            Vector3 ContactPointApplied = CurrentShooter.GetContactPoint(AimingHelper.forward);
            CurrentShooter.ShooterRigidbody.isKinematic = false;

            CurrentShooter.ShooterRigidbody.AddForceAtPosition(AimingHelper.forward * ForceApplied, ContactPointApplied, ForceMode.Impulse);
            CurrentShooter.ShooterRigidbody.transform.SetParent(transform.parent);
            MarblePocketed = false;
            Persist.PocketPlaycircle.ShooterEntered = true;
            Persist.PocketRotationDome.LightControl.PowerDownLights();
            // Per-shot state reset here: shooter snapshot, hit list and, above, MarblePocketed.
            RemainingShootersHolder = RemainingShooters.ShootersCount;
            ScoreControl.IncrementShotsTaken();
            HitList = new List<KeyValuePair<int, int>>() { };
            Persist.PocketRotationDome.LimitForward = Vector3.up;

            AimingStarted = false;

            Persist.PhysicsAudio.LoopAudioSource.Pause();
            TimerDisplayAnimator.enabled = false;
            ShootingElementsVisibility("Retrieving");
            // AimingStarted is cleared first because StartPassiveStillnessCheck ignores calls
            // while aiming; polling begins 3 s after the shot.
            StartPassiveStillnessCheck(3);

            if (PlaygroundStartControl.TutorialControl != null)
            {
                PlaygroundStartControl.TutorialControl.StartPassiveStillnessCheck(3f);
            }
        }
    }

    /// <summary>
    /// An unrecognised state string changes nothing.
    /// </summary>
    public void ShootingElementsVisibility(string ElementsState)
    {
        if (ElementsState == "Aiming")
        {
            ShooterContactPoint.gameObject.SetActive(true);
            BreakPowerButton.ButtonVisibility(true);
            AimingHelper.gameObject.SetActive(true);
            BallButton.gameObject.SetActive(false);
        }

        if (ElementsState == "Retrieving")
        {
            ShooterContactPoint.gameObject.SetActive(false);
            BreakPowerButton.ButtonVisibility(false);
            AimingHelper.gameObject.SetActive(false);
            BallButton.gameObject.SetActive(true);
        }

        if (ElementsState == "Ejecting")
        {
            ShooterContactPoint.gameObject.SetActive(false);
            BreakPowerButton.ButtonVisibility(false);
            AimingHelper.gameObject.SetActive(false);
            BallButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Up to 1000 steps of 0.02 s, at most 20 simulated seconds, ending at the first successful
    /// stillness check.
    /// </summary>
    public void AdvancePhysics()
    {
        for (int Repeat = 0; Repeat < 1000; Repeat++)
        {
            Physics.Simulate(0.02f);

            if (StillnessCheck())
            {
                return;
            }
        }
    }

    /// <summary>
    /// Runs MillisecondsInput / 2 steps with integer division, each 0.02 s; for 100 that is 50
    /// steps, 1 s of simulation, unless stillness ends it sooner.
    /// </summary>
    public void AdvancePhysics(int MillisecondsInput)
    {
        for (int Repeat = 0; Repeat < MillisecondsInput / 2; Repeat++)
        {
            Physics.Simulate(0.02f);

            if (StillnessCheck())
            {
                return;
            }
        }
    }

    /// <summary>
    /// The shooter counts as still if sleeping, slower than 0.0005 or pocketed. A moving unpocketed
    /// marble returns false at once; a still pocketed marble is frozen as kinematic unless the rake
    /// is active, so marbles after the first moving one are not frozen on that call.
    /// </summary>
    private bool StillnessCheck()
    {
        if (!CurrentShooter.ShooterRigidbody.IsSleeping())
        {
            if (CurrentShooter.ShooterRigidbody.velocity.magnitude >= 0.0005f && !CurrentShooter.Pocketed)
            {
                return false;
            }
        }

        for (int MarbleIndex = 0; MarbleIndex < Persist.PocketMarbleCollection.Count; MarbleIndex++)
        {
            PocketMarble MarbleScript = Persist.PocketMarbleCollection[MarbleIndex];
            bool Stillness = false;

            if (MarbleScript.RigidbodyMarble.IsSleeping() || MarbleScript.RigidbodyMarble.velocity.magnitude < 0.0005f)
            {
                Stillness = true;
            }

            if (!Stillness && !MarbleScript.Pocketed)
            {
                return false;
            }
            else if (MarbleScript.Pocketed && Stillness)
            {
                if (!Rake.enabled)
                {
                    MarbleScript.RigidbodyMarble.isKinematic = true;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// After a shot that entered the circle, marbles beyond radius 1.475 in the XZ plane are marked
    /// pocketed and moved to CollectionHole; the result is true if any were, which
    /// EvaluateAvailableShooters reads as marbles exited. Before the shooter enters, only ejected
    /// marbles outside are repositioned by the rake.
    /// </summary>
    public bool RetrieveMarkedMarbles()
    {
        bool ShooterErrored = false;

        for (int MarbleIndex = 0; MarbleIndex < Persist.PocketMarbleCollection.Count; MarbleIndex++)
        {
            PocketMarble MarbleScript = Persist.PocketMarbleCollection[MarbleIndex];

            if (Vector2.Distance(new Vector2(MarbleScript.RigidbodyMarble.position.x, MarbleScript.RigidbodyMarble.position.z), Vector2.zero) > 1.475)
            {
                if (Persist.PocketPlaycircle.ShooterEntered)
                {
                    ShooterErrored = true;
                    MarbleScript.Pocketed = true;
                    MarbleScript.MarkedForRetrieval = false;

                    MarbleScript.RigidbodyMarble.Sleep();
                    MarbleScript.transform.position = CollectionHole;

                    if (Mathf.Abs(MarbleScript.transform.position.y) > 2f)
                    {
                        PocketedMarblesIncrement(MarbleScript);
                        PocketedMarblesCount(false);
                    }
                    else
                    {
                        RemainingShooters.IncrementShooters(-1f);
                        ScoreControl.MarblesExited += 1;
                    }
                }
                else if (MarbleScript.Ejected)
                {
                    Rake.RandomPositionBall(MarbleScript);
                }
            }

            // Every marble's Ejected flag is cleared here, whether or not it was outside.
            if (MarbleScript.Ejected)
            {
                MarbleScript.Ejected = false;
            }
        }

        // A shooter outside the same radius is marked for retrieval and counted as an error.
        if (Vector2.Distance(new Vector2(CurrentShooter.ShooterRigidbody.position.x, CurrentShooter.ShooterRigidbody.position.z), Vector2.zero) > 1.475f)
        {
            CurrentShooter.MarkedForRetrieval = true;
            ScoreControl.ShooterErrors += 1;
        }

        return ShooterErrored;
    }
}
