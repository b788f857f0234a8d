/*
 * Runs a scripted, step-by-step tutorial for the pocket game. It takes over the shared gameplay
 * objects reached through Persist, hides most of their UI, places five marbles at fixed spots and
 * walks the player through numbered instructions until it hands control back to normal play.
 * Initiate resets the scene and enables the component. FixedUpdate then either advances the step
 * machine in PocketInstructionStageCheck or, once StartPassiveStillnessCheck has been called for a
 * shot, polls until every ball is still. Each PocketInstructionN method sets InstructionIndex,
 * restarts the delay clock and stages the UI, and the stage check moves on once that step's
 * condition holds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using static SharedFunctions;

public class PocketTutorialControl : MonoBehaviour
{
	/// <summary>
	/// Window that shows every instruction text and button prompt; its BackgroundControlInput is
	/// also told to skip sounds when a step starts or a shot is released.
	/// </summary>
	public InputWindowControl InstructionText;
	/// <summary>
	/// Pointer graphic moved next to whichever control the current step wants pressed; steps 11, 21
	/// and 22 also set its rotation.
	/// </summary>
	public RectTransform InstructionPushPointer;
	/// <summary>
	/// Marker placed at target spots; its scale is divided by the canvas scale in the first
	/// Initiate only.
	/// </summary>
	public GameObject PositionIndicator;
	/// <summary>
	/// Animated hand whose integer parameter Stage is set to 0, 1 or 2 by the placement and angle
	/// steps.
	/// </summary>
	public Animator DragHandHolder;
	/// <summary>
	/// Colour of this material is switched between red and green by the power hint and set back to
	/// yellow in OnDisable.
	/// </summary>
	public Material TutorialNotifierMaterial;
	/// <summary>
	/// Holder image and text of the power hint; the code always enables and disables them together.
	/// </summary>
	public Image TutorialNotifierHolder;
	public Text TutorialNotifierText;

	/// <summary>
	/// Current step, -1 until Initiate runs PocketInstruction0, then 0 to 25. The stage check
	/// compares it against fixed numbers, so renumbering a step means changing both the step method
	/// and its check.
	/// </summary>
	private int InstructionIndex = -1;
	/// <summary>
	/// Accumulates frame time in Update so physics is stepped in whole fixed-size steps.
	/// </summary>
	private float SimulationTimer = 0.0f;
	/// <summary>
	/// With DelayDuration, this forms a per-step hold: the stage check treats a step as ready only
	/// once Time.fixedTime is more than DelayDuration past DelayStart. With a duration of 0, the
	/// step can advance on the next fixed step.
	/// </summary>
	private float DelayStart = 0.0f;
	private float DelayDuration =0.0f;
	/// <summary>
	/// Start positions and Euler rotations for marbles 0 to 4, matched by index; steps 0, 14 and 20
	/// put marbles back at these.
	/// </summary>
	private readonly Vector3[] StartingPocketPositions = { new Vector3(0.477f, 0.0635f, -0.317f), new Vector3(-0.313f, 0.0635f, 0.435f), new Vector3(0.53f, 0.0635f, 0.2f), new Vector3(-0.108f, 0.0635f, -0.634f), new Vector3(0.348f, 0.0635f, -0.819f) };
	private readonly Vector3[] StartingPocketRotations = { new Vector3(357, 221, 144), new Vector3(343, 344, 307), new Vector3(304, 118, 228), new Vector3(336, 43, 139), new Vector3(66, 272, 281) };
	/// <summary>
	/// Reused by each step. In placement steps it is the point the shooter's shadow must come
	/// within Tolerance of. In the angle step it is the aim point that sets the yaw target and is
	/// later passed to AimingHelper.LookAt.
	/// </summary>
	private Vector3 DestinationPositionHolder = new Vector3();
	/// <summary>
	/// Position of the target marble, taken when a placement step begins and written back when its
	/// shot step starts or restarts, so a retry sees the same layout.
	/// </summary>
	private Vector3 MarblePositionHolder = new Vector3();
	/// <summary>
	/// True while a shot is being watched; PassiveStillnessCheck only tests the balls once
	/// Time.time passes PassiveStillnessCheckTick.
	/// </summary>
	private bool PassiveStillnessCheckActivated = false;
	private float PassiveStillnessCheckTick = 0.0f;
	/// <summary>
	/// Largest distance, in world units, between the shooter's shadow and DestinationPositionHolder
	/// at which a placement step counts as done.
	/// </summary>
	private float Tolerance = 0.02f;
	/// <summary>
	/// Set when a shooting step begins and cleared by StartPassiveStillnessCheck; the shot steps
	/// wait for it to be false before judging the result.
	/// </summary>
	private bool AimingStarted = false;
	/// <summary>
	/// True from a released shot until all balls are still; while it is set, FixedUpdate skips the
	/// step machine.
	/// </summary>
	private bool ShotReleased = false;
	/// <summary>
	/// Absolute yaw in degrees that the aiming helper must match, within 0.5, to finish step 6.
	/// </summary>
	private float RotationAngleHolder = 0.0f;
	/// <summary>
	/// TimerUpdate drives the countdown, SetPauseTimer allows exactly one ejection when it runs
	/// out, and PauseTimerAfterEjection waits for the rake to finish before the countdown stops.
	/// </summary>
	private bool TimerUpdate = false;
	private bool SetPauseTimer = false;
	private bool PauseTimerAfterEjection = false;
	/// <summary>
	/// Set by the Got it, Okay and Understood buttons; steps that wait on a message clear it on
	/// entry and advance once it is true again.
	/// </summary>
	private bool CloseInformationFlag = false;
	/// <summary>
	/// Light index returned by FindLight in step 17.
	/// </summary>
	private int TargetSectorHolder = 0;
	/// <summary>
	/// Keeps the indicator rescale in Initiate from being applied more than once.
	/// </summary>
	private bool InitialDone = false;
	/// <summary>
	/// Whether the power hint is active for the current shot; cleared once the shot is released or
	/// step 13 begins.
	/// </summary>
	private bool ShootingPowerNotifier = false;
	/// <summary>
	/// Charge window, inclusive on both ends, in which the hint says Release!; each shot step sets
	/// it.
	/// </summary>
	private float ShootingPowerReleaseValueLower;
	private float ShootingPowerReleaseValueHigher;
	/// <summary>
	/// Records which hint state is showing, so the text and colour are written only when the charge
	/// crosses a window edge.
	/// </summary>
	private bool ReleaseFlag = false;
	/// <summary>
	/// Number of entries into step 20 since step 19 reset it. From 2 on, the second ball is taken
	/// off the table, and at 5 step 21 is reached whatever the result.
	/// </summary>
	private int HelperCount = 0;
	private bool HelperFlag = false;
	/// <summary>
	/// True when the player chose to skip the basic training; it is sent with the finish event.
	/// </summary>
	private bool SkipDone = false;
	/// <summary>
	/// Highest step recorded before the last restart; analytics events fire only while the current
	/// step is at or above it.
	/// </summary>
	private int MaxStepReached = 0;
	/// <summary>
	/// Result of TutorialCheck for "Pocket", cached in Initiate; it gates every analytics event
	/// together with MaxStepReached.
	/// </summary>
	private bool TutorialUnfinished = false;

	/// <summary>
	/// Restores the hint material's colour, because the power hint leaves it red or green.
	/// </summary>
	private void OnDisable()
	{
		TutorialNotifierMaterial.SetColor("_Color", Color.yellow);
	}

	/// <summary>
	/// Resets the scene to step 0 and enables the component so Update and FixedUpdate start
	/// running; calling it again restarts the tutorial.
	/// </summary>
	public void Initiate()
	{
		InitiatePocketTutorial();
		// Example: with a canvas scale of 0.5, the indicator scale is doubled once; later restarts
		// skip this, so the scale does not compound.
		if (!InitialDone)
			PositionIndicator.transform.localScale /= Persist.PlaygroundCanvas.transform.localScale.x;
		PositionIndicator.SetActive(false);
		DragHandHolder.gameObject.SetActive(false);
		InstructionPushPointer.gameObject.SetActive(false);
		InitialDone = true;
		SkipDone = false;
		// Read once per start, so analytics gating does not change while the tutorial runs.
		TutorialUnfinished = TutorialCheck("Pocket");
		enabled = true;
	}

	/// <summary>
	/// Steps physics by hand when automatic simulation is off, and polls keyboard input.
	/// </summary>
	private void Update()
	{
		// With automatic simulation on, physics advances on its own, and this manual stepping and
		// keyboard polling are skipped.
		if (Physics.autoSimulation)
			return;

		SimulationTimer += Time.deltaTime;

		// Example: with deltaTime 0.05 and fixedDeltaTime 0.02, this runs two steps and leaves
		// 0.01 for the next frame.
		while (SimulationTimer >= Time.fixedDeltaTime)
		{
			SimulationTimer -= Time.fixedDeltaTime;
			Physics.Simulate(Time.fixedDeltaTime);
			// Discrete keyboard input is read once per physics step, so it lines up with simulated
			// motion.
			Persist.PocketGameplay.KeyboardInputDiscrete();
		}
		if (Persist.Music != null)
			Persist.Music.LoopUpdate();
		Persist.PocketGameplay.KeyboardInputContinuous();
	}

	/// <summary>
	/// Runs the tutorial logic at the fixed rate; Time.fixedTime and Time.deltaTime here follow the
	/// fixed step.
	/// </summary>
	private void FixedUpdate()
	{
		if (Persist.PhysicsAudio != null)
			Persist.PhysicsAudio.CleanUp();

		SphereShadowOffset();

		// After a release, only stillness is polled; the step machine and power hint resume once
		// every ball has stopped.
		if (ShotReleased)
		{
			PassiveStillnessCheck();
			// Hides the power hint once per shot and turns it off until StartTutorialNotifier runs
			// again.
			if (ShootingPowerNotifier)
			{
				TutorialNotifierHolder.enabled = false;
				TutorialNotifierText.enabled = false;
				ShootingPowerNotifier = false;
			}
		}
		else
		{
			PocketInstructionStageCheck();
			TutorialNotifierUpdate();
		}
	}

	/// <summary>
	/// Indexes marbles 0 to 4 directly, so the collection must hold at least five marbles, and
	/// CurrentShooter must be set.
	/// </summary>
	private void SphereShadowOffset()
	{
		for (int i = 0; i <= 4; i++)
			Persist.PocketMarbleCollection[i].SphereShadow.OffsetShadowSize();
		Persist.PocketGameplay.CurrentShooter.SphereShadow.OffsetShadowSize();
	}

	/// <summary>
	/// Takes over the scene: it disables gameplay input and most HUD parts, stops the dome and play
	/// circle, resets the rake, places the marbles through PocketInstruction0, then activates only
	/// the first five marbles.
	/// </summary>
	private void InitiatePocketTutorial()
	{

		Persist.PocketGameplay.enabled = false;
		Persist.PocketGameplay.TimerDisplay.enabled = false;
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = false;
		Persist.PocketGameplay.BreakPowerButton.ButtonImage.enabled = false;
		Persist.PocketGameplay.BreakPowerButton.PowerHaloImage.enabled = false;
		Persist.PocketGameplay.ShooterContactPoint.Holder.enabled = false;
		Persist.PocketGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = false;

		TutorialNotifierHolder.enabled = false;
		TutorialNotifierText.enabled = false;
		// Puts the hint 250 canvas units above the shoot button, scaled to world space; at a
		// canvas scale of 0.5 that is 125 units.
		TutorialNotifierHolder.transform.position = Persist.PocketGameplay.BreakPowerButton.transform.position + (Persist.PlaygroundCanvas.transform.localScale.x * new Vector3(0, 250, 0));
		TutorialNotifierHolder.gameObject.SetActive(true);
		Persist.PocketGameplay.RemainingShooters.ShootersIndicators[0].enabled = false;
		Persist.PocketGameplay.RemainingShooters.ShootersIndicators[1].enabled = false;
		Persist.PocketGameplay.RemainingShooters.ShootersIndicators[2].enabled = false;
		Persist.PocketGameplay.RemainingShooters.ShootersIndicators[3].enabled = false;
		Persist.PocketGameplay.ScoreControl.ScoreIndicator.transform.parent.gameObject.SetActive(false);
		Persist.PocketGameplay.ScoreControl.Holder[0].transform.parent.gameObject.SetActive(false);
		Persist.PocketPlaycircle.enabled = false;
		Persist.PocketGameplay.Rake.ResetRake();
		Persist.PocketGameplay.Rake.enabled = false;
		Persist.PocketRotationDome.enabled = false;
		Persist.PocketPlaycircle.enabled = false;
		Persist.PocketRotationDome.Rotating = false;
		Persist.PocketPlaycircle.RotatingPlaycircle = false;
		// Marbles are positioned here, before the loop below activates and wakes them.
		PocketInstruction0();

		// Marbles 0 to 4 are made active, unpocketed and physical, then put to sleep so they stay
		// put until hit; any further marbles are hidden with their shadows.
		for (int i = 0; i < Persist.PocketMarbleCollection.Count; ++i)
		{
			if (i < 5)
			{
				Persist.PocketMarbleCollection[i].gameObject.SetActive(true);
				Persist.PocketMarbleCollection[i].SphereShadow.gameObject.SetActive(true);
				Persist.PocketMarbleCollection[i].Pocketed = false;
				Persist.PocketMarbleCollection[i].RigidbodyMarble.isKinematic = false;
				Persist.PocketMarbleCollection[i].RigidbodyMarble.Sleep();
			}
			else
			{
				Persist.PocketMarbleCollection[i].gameObject.SetActive(false);
				Persist.PocketMarbleCollection[i].SphereShadow.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Counts RemainingTime down by the fixed step and triggers the rake ejection once after the
	/// time passes zero.
	/// </summary>
	private void PocketUpdateTimer()
	{
		if (TimerUpdate)
		{
			Persist.PocketGameplay.RemainingTime = Persist.PocketGameplay.RemainingTime.Subtract(TimeSpan.FromSeconds(Time.deltaTime));
			TimerTextUpdate();
			// SetPauseTimer is cleared at once, so a negative time in later ticks does not start a
			// second ejection.
			if (Persist.PocketGameplay.RemainingTime.TotalMilliseconds < 0 && InstructionIndex > 20 && SetPauseTimer)
			{
				Persist.PocketGameplay.ResetTimer();
				Persist.PocketGameplay.Rake.InitiateTutorialEjection();
				PauseTimerAfterEjection = true;
				SetPauseTimer = false;
			}
		}
	}

	/// <summary>
	/// Writes RemainingTime as minutes and seconds, for example 6 seconds as 00:06.
	/// </summary>
	private void TimerTextUpdate()
	{
		Persist.PocketGameplay.TimerDisplay.text = Persist.PocketGameplay.RemainingTime.ToString(@"mm\:ss");
		// Once the ejection has run and the rake has disabled itself, the countdown stops and the
		// display shows 01:00.
		if (PauseTimerAfterEjection && !Persist.PocketGameplay.Rake.enabled)
		{
			TimerUpdate = false;
			PauseTimerAfterEjection = false;
			Persist.PocketGameplay.TimerDisplay.text = new TimeSpan(0, 0, 60).ToString(@"mm\:ss");
			Persist.PocketGameplay.TimerDisplay.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Advances the step machine. There are three separate if-chains, so one call can move up to
	/// three steps. For example, 8 to 9 in the first chain, then 9 to 10 in the second if the
	/// shooter is already kinematic.
	/// </summary>
	private void PocketInstructionStageCheck()
	{
		// Strictly greater, so with DelayDuration 0 the step must wait for the fixed time to
		// advance at least once.
		bool DelayFinished = Time.fixedTime - DelayStart > DelayDuration;
		if (Persist.PocketGameplay.BreakPowerButton.Charging)
			InstructionPushPointer.gameObject.SetActive(false);
		if (TimerUpdate)
			PocketUpdateTimer();
		// Steps 0 to 8: the welcome, placing the shooter, the first shot at marble 0, retrieving,
		// placing and aiming at marble 1, and the second shot.
		if (InstructionIndex == 0 && DelayFinished) PocketInstruction1();
		else if (InstructionIndex == 1 && DelayFinished && Persist.PocketGameplay.CurrentShooter.gameObject.activeSelf) PocketInstruction2();
		else if (InstructionIndex == 2 && DelayFinished && Vector3.Distance(DestinationPositionHolder, Persist.PocketGameplay.CurrentShooter.SphereShadow.transform.position) < Tolerance) PocketInstruction3(false);
		else if (InstructionIndex == 3 && DelayFinished && !AimingStarted)
		{
			// Step 3 result: marble 0 pocketed moves on to the retrieval step; anything else
			// restarts step 3 as a retry.
			if (Persist.PocketMarbleCollection[0].Pocketed)
				PocketInstruction4();
			else
				PocketInstruction3(true);
		}
		else if (InstructionIndex == 4 && DelayFinished && Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.isKinematic) PocketInstruction5();
		else if (InstructionIndex == 5 && DelayFinished && Vector3.Distance(DestinationPositionHolder, Persist.PocketGameplay.CurrentShooter.SphereShadow.transform.position) < Tolerance) PocketInstruction6();
		else if (InstructionIndex == 6 && DelayFinished)
		{
			// Folds the helper yaw into 0 to 180, for example 350 to 10, to match the absolute
			// angle stored in RotationAngleHolder.
			float HelperYaw = Persist.PocketGameplay.AimingHelper.localEulerAngles.y;
			if (HelperYaw > 180.0f) HelperYaw = 360.0f - HelperYaw;
			if (HelperYaw > RotationAngleHolder - 0.5f && HelperYaw < RotationAngleHolder + 0.5f) PocketInstruction7(false);
		}
		else if (InstructionIndex == 7 && DelayFinished && !AimingStarted)
		{
			// Step 7 result: marble 1 pocketed moves on; otherwise the shot is retried.
			if (Persist.PocketMarbleCollection[1].Pocketed)
				PocketInstruction8();
			else
				PocketInstruction7(true);
		}
		else if (InstructionIndex == 8 && DelayFinished && CloseInformationFlag) PocketInstruction9();
		// Steps 9 to 20: a new if-chain, so a step reached in the chain above is checked again in
		// this same call.
		if (InstructionIndex == 9 && DelayFinished && Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.isKinematic) PocketInstruction10();
		else if (InstructionIndex == 10 && DelayFinished && Vector3.Distance(DestinationPositionHolder, Persist.PocketGameplay.CurrentShooter.SphereShadow.transform.position) < Tolerance) PocketInstruction11();
		else if (InstructionIndex == 11 && DelayFinished && Persist.PocketGameplay.ShooterContactPoint.Target.localPosition.y <= -42.5f) PocketInstruction12(false);
		else if (InstructionIndex == 12 && DelayFinished && !AimingStarted)
		{
			// The spin shot counts only if marble 2 went in and the cue ball did not.
			if (Persist.PocketMarbleCollection[2].Pocketed && !Persist.PocketGameplay.CurrentShooter.Pocketed)
				PocketInstruction13(true);
			else
				PocketInstruction12(true);
		}
		else if (InstructionIndex == 13 && DelayFinished && CloseInformationFlag) PocketInstruction14(false);
		else if (InstructionIndex == 14 && DelayFinished && Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.isKinematic) PocketInstruction15();
		else if (InstructionIndex == 15 && DelayFinished && !AimingStarted)
		{
			// Either remaining ball pocketed counts, as long as PocketStillnessTriggers has not
			// marked the shooter for retrieval by leaving it outside 1.475 from the centre.
			if ((Persist.PocketMarbleCollection[3].Pocketed || Persist.PocketMarbleCollection[4].Pocketed) && !Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval)
				PocketInstruction16();
			else
				PocketInstruction14(true);
		}
		else if (InstructionIndex == 16 && DelayFinished && !Persist.PocketRotationDome.TransitionRotate) PocketInstruction17();
		else if (InstructionIndex == 17 && !Persist.PocketRotationDome.TransitionMoveOut && !Persist.PocketRotationDome.TransitionFadeOut && Persist.PocketRotationDome.FinalPlacement) PocketInstruction18();
		else if (InstructionIndex == 18 && !AimingStarted) PocketInstruction19();
		else if (InstructionIndex == 19 && CloseInformationFlag) PocketInstruction20(false);
		else if (InstructionIndex == 20 && !AimingStarted && DelayFinished)
		{
			// Success needs a pocketed ball with the shooter still in range, and then both balls
			// down. One ball down only waits, because PocketStillnessTriggers starts another aim
			// for that case. On the fifth entry, HelperCount 5 forces step 21.
			if ((!Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval && Persist.PocketGameplay.MarblePocketed) || HelperCount == 5)
			{
				if ((Persist.PocketMarbleCollection[3].Pocketed && Persist.PocketMarbleCollection[4].Pocketed) || HelperCount == 5)
					PocketInstruction21();
			}
			else
				PocketInstruction20(true);

		}
		// Steps 21 to 24 are message pages that advance when their button sets
		// CloseInformationFlag; step 21 also waits out its 10-second delay.
		if (InstructionIndex == 21 && DelayFinished && CloseInformationFlag)
			PocketInstruction22();
		else if (InstructionIndex == 22 && DelayFinished && CloseInformationFlag)
			PocketInstruction23();
		else if (InstructionIndex == 23 && DelayFinished && CloseInformationFlag)
			PocketInstruction24();
		else if (InstructionIndex == 24 && DelayFinished && CloseInformationFlag)
			PocketInstruction25();
	}

	/// <summary>
	/// Resets marble 0's flags and puts marbles 0 to 4 at their start positions; it is also the
	/// target of every restart.
	/// </summary>
	private void PocketInstruction0()
	{
		PocketMarble currentMarble = Persist.PocketMarbleCollection[0];
		currentMarble.RigidbodyMarble.Sleep();
		currentMarble.MarkedForRetrieval = false;
		currentMarble.Entered = false;
		currentMarble.Pocketed = false;
		currentMarble.Ejected = true;
		currentMarble.transform.SetPositionAndRotation(StartingPocketPositions[0], Quaternion.Euler(StartingPocketRotations[0]));
		Persist.PocketMarbleCollection[1].transform.SetPositionAndRotation(StartingPocketPositions[1], Quaternion.Euler(StartingPocketRotations[1]));
		Persist.PocketMarbleCollection[2].transform.SetPositionAndRotation(StartingPocketPositions[2], Quaternion.Euler(StartingPocketRotations[2]));
		Persist.PocketMarbleCollection[3].transform.SetPositionAndRotation(StartingPocketPositions[3], Quaternion.Euler(StartingPocketRotations[3]));
		Persist.PocketMarbleCollection[4].transform.SetPositionAndRotation(StartingPocketPositions[4], Quaternion.Euler(StartingPocketRotations[4]));

		// Records the step reached before a restart; for example, after finishing, MaxStepReached
		// becomes 25, so replaying sends no more analytics.
		if (InstructionIndex > MaxStepReached)
			MaxStepReached = InstructionIndex;
		InstructionIndex = 0;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		Persist.PocketGameplay.BallButton.gameObject.SetActive(true);
		InstructionPushPointer.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the welcome and arms the ball button; the step advances once the current shooter
	/// becomes active.
	/// </summary>
	private void PocketInstruction1()
	{
		InstructionIndex = 1;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		// Analytics fire only on a first pass through this step of an unfinished tutorial.
		if (InstructionIndex >= MaxStepReached && TutorialUnfinished)
			AnalyticsComponent.SendTutorialStartEvent("Arcade");
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = true;
		Persist.PocketRotationDome.enabled = false;
		Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.isKinematic = false;
		InstructionText.BackgroundControlInput.InitiateSoundSkip = true;
		Persist.PocketGameplay.BreakPowerButton.ButtonImage.enabled = false;
		InstructionPushPointer.transform.eulerAngles = Vector3.zero;
		InstructionPushPointer.position = Persist.PocketGameplay.BallButton.transform.position + new Vector3(Persist.PlaygroundCanvas.transform.localScale.x * 150, 0);
		// When TutorialCheck("") is true, the plain welcome is shown. Otherwise the player is
		// offered a skip: Yes jumps straight to step 13 and marks SkipDone, and No starts aiming
		// and shows the ball button and pointer.
		if (TutorialCheck(""))
		{
			InstructionPushPointer.gameObject.SetActive(true);
			Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = true;
			InstructionText.InitiateTutorialInstruction("Welcome to the Arcade mode tutorial!\n\nPress the ball button to start.");
		}
		else
		{
			InstructionPushPointer.gameObject.SetActive(false);
			Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = false;
			InstructionText.InitiateBooleanChoice("Welcome to the Arcade mode tutorial!\n\nIt seems you have already played a tutorial for one of the other game modes.\n\nWould you like to skip the basic shooting training?",
				1,
				new InputWindowButton
				{
					ButtonText = "Yes, please!",
					ButtonColor = Color.yellow,
					ButtonAction = new UnityAction(() => { SkipDone = true; PocketInstruction13(false); })
				},
				new InputWindowButton
				{
					ButtonText = "No, teach me!",
					ButtonColor = Color.red,
					ButtonAction = new UnityAction(() =>
					{
						Persist.PocketGameplay.StartAiming();
						Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = true;
						InstructionPushPointer.gameObject.SetActive(true);
					})
				});
		}
	}

	/// <summary>
	/// Asks the player to drag the cue ball to a spot on the same ray from the table centre as
	/// marble 0's shadow.
	/// </summary>
	private void PocketInstruction2()
	{
		InstructionIndex = 2;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		if (Persist.PhysicsAudio != null) Persist.PhysicsAudio.BallCollisionSoundsEnabled = true;
		InstructionPushPointer.gameObject.SetActive(false);
		InstructionText.InitiateTutorialInstruction("Move the cue ball to this position by dragging outside of the pink circle.");
		// Example: a shadow at x 0.6, z 0.8 gives the unit direction (0.6, 0.8). The marker goes
		// at radius 1.305, about (0.783, 1.044), and the checked target at radius 1.605, about
		// (0.963, 1.284).
		Vector2 Destination = (new Vector2(Persist.PocketMarbleCollection[0].SphereShadow.transform.position.x, Persist.PocketMarbleCollection[0].SphereShadow.transform.position.z) - Vector2.zero).normalized * 1.305f;
		Vector3 PositionIndicatorEnd = new Vector3(Destination.x, Persist.PocketMarbleCollection[0].SphereShadow.transform.position.y, Destination.y);
		PositionIndicator.transform.position = PositionIndicatorEnd;
		Destination = (new Vector2(Persist.PocketMarbleCollection[0].SphereShadow.transform.position.x, Persist.PocketMarbleCollection[0].SphereShadow.transform.position.z) - Vector2.zero).normalized * 1.605f;
		PositionIndicatorEnd = new Vector3(Destination.x, Persist.PocketMarbleCollection[0].SphereShadow.transform.position.y, Destination.y);
		DestinationPositionHolder = PositionIndicatorEnd;
		// The marker is turned to face the target and then tipped 90 degrees about its X axis.
		PositionIndicator.transform.LookAt(PositionIndicatorEnd);
		PositionIndicator.transform.Rotate(new Vector3(90, 0, 0));
		PositionIndicator.SetActive(true);
		// Saved so step 3 can put marble 0 back if a retry follows.
		MarblePositionHolder = Persist.PocketMarbleCollection[0].RigidbodyMarble.position;
		DragHandHolder.gameObject.SetActive(true);
		DragHandHolder.SetInteger("Stage", 0);
		Persist.PocketRotationDome.Rotating = false;
		Persist.PocketRotationDome.enabled = true;
	}

	/// <summary>
	/// Arms the first shot, or a retry when Reset is true. Marble 0 is put back to its saved spot,
	/// the shooter is placed again, and the power hint window is 0.4 to 1.0.
	/// </summary>
	private void PocketInstruction3(bool Reset)
	{
		Persist.PocketMarbleCollection[0].RigidbodyMarble.Sleep();
		Persist.PocketMarbleCollection[0].RigidbodyMarble.position = MarblePositionHolder;
		Persist.PocketGameplay.StartShooterPlacement();
		InstructionIndex = 3;
		DelayStart = Time.fixedTime;
		// The shot result is not judged until 3 seconds after this step starts, even if the balls
		// stop sooner.
		DelayDuration = 3.0f;
		Persist.PocketRotationDome.enabled = false;
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = false;
		Persist.PocketGameplay.BreakPowerButton.ButtonImage.enabled = true;
		Persist.PocketGameplay.BreakPowerButton.PowerHaloImage.enabled = true;
		if (Reset)
			InstructionText.InitiateTutorialInstruction("No worries, try again!\n\nPress the shoot button and hold it.\n\nFollow the text cues to get the right amount of power.");
		else
			InstructionText.InitiateTutorialInstruction("Press the shoot button and hold.\n\nRelease when you have generated enough power.");
		PositionIndicator.SetActive(false);
		DragHandHolder.gameObject.SetActive(false);
		InstructionPushPointer.gameObject.SetActive(true);
		// Starting true means the first hint update with the charge outside the window rewrites
		// the Hold! state and clears the flag.
		ReleaseFlag = true;
		// The stillness checks can change this flag for the shooter, so it is set again before
		// each shot.
		Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval = true;

		StartTutorialNotifier();
		ShootingPowerReleaseValueLower = 0.4f;
		ShootingPowerReleaseValueHigher = 1.0f;
		AimingStarted = true;
	}

	/// <summary>
	/// Follows a pocketed marble 0: it asks for the cue ball to be retrieved with the ball button
	/// and waits for the shooter's rigidbody to become kinematic.
	/// </summary>
	private void PocketInstruction4()
	{
		InstructionIndex = 4;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = true;
		Persist.PocketGameplay.BreakPowerButton.ButtonImage.enabled = false;
		Persist.PocketGameplay.BreakPowerButton.PowerHaloImage.enabled = false;
		InstructionPushPointer.gameObject.SetActive(true);
		// The message differs only by whether the cue ball itself was pocketed.
		if (Persist.PocketGameplay.CurrentShooter.Pocketed)
			InstructionText.InitiateTutorialInstruction("Great, but the cue ball went in! Pocketing the cue ball will result in a penalty.\n\nLet's try something else - retrieve the cue ball by pressing the ball button.");
		else
			InstructionText.InitiateTutorialInstruction("Great, but the cue ball almost went in! Pocketing the cue ball will result in a penalty.\n\nLet's try something else - retrieve the cue ball by pressing the ball button.");
		Persist.PocketRotationDome.enabled = false;

	}

	/// <summary>
	/// Placement step for marble 1; DelayStart is not reset, so the zero delay set by step 4 still
	/// applies.
	/// </summary>
	private void PocketInstruction5()
	{
		InstructionIndex = 5;
		InstructionPushPointer.gameObject.SetActive(false);
		InstructionText.InitiateTutorialInstruction("Now move the cue ball to this position.", 1);
		Persist.PocketGameplay.StartShooterPlacement();
		// Same ray method as step 2, but the direction is rotated 20 degrees in the x-z plane; for
		// example, the unit direction (1, 0) becomes about (0.940, 0.342) before scaling.
		Vector2 Destination = (Vector2)(Quaternion.Euler(new Vector3(0, 0, 20)) * ((new Vector2(Persist.PocketMarbleCollection[1].SphereShadow.transform.position.x, Persist.PocketMarbleCollection[1].SphereShadow.transform.position.z) - Vector2.zero).normalized * 1.305f));
		Vector3 PositionIndicatorEnd = new Vector3(Destination.x, Persist.PocketMarbleCollection[1].SphereShadow.transform.position.y, Destination.y);
		PositionIndicator.transform.position = PositionIndicatorEnd;
		Destination = (Vector2)(Quaternion.Euler(new Vector3(0, 0, 20)) * (new Vector2(Persist.PocketMarbleCollection[1].SphereShadow.transform.position.x, Persist.PocketMarbleCollection[1].SphereShadow.transform.position.z) - Vector2.zero).normalized * 1.605f);
		PositionIndicatorEnd = new Vector3(Destination.x, Persist.PocketMarbleCollection[1].SphereShadow.transform.position.y, Destination.y);
		DestinationPositionHolder = PositionIndicatorEnd;
		PositionIndicator.transform.LookAt(PositionIndicatorEnd);
		PositionIndicator.transform.Rotate(new Vector3(90, 0, 0));
		PositionIndicator.SetActive(true);
		MarblePositionHolder = Persist.PocketMarbleCollection[1].RigidbodyMarble.position;
		Persist.PocketRotationDome.enabled = true;
		Persist.PocketRotationDome.Rotating = false;
		DragHandHolder.gameObject.SetActive(true);
	}

	/// <summary>
	/// Angle step: it works out where the aim must point to hit marble 1 and waits for the aiming
	/// helper's yaw to match.
	/// </summary>
	private void PocketInstruction6()
	{
		Persist.PocketGameplay.StartShooterPlacement();
		InstructionIndex = 6;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		Persist.PocketRotationDome.enabled = false;
		Persist.PocketPlaycircle.RotatingPlaycircle = false;
		Persist.PocketPlaycircle.enabled = true;
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = false;
		InstructionText.InitiateTutorialInstruction("Hitting from an angle is a great way to avoid pocketing the cue ball.\n\nDrag on the pink circle to get a good angle!");
		// Unit direction from the shooter to marble 1 in the x-z plane, turned by 2.9 degrees.
		Vector2 AimDirection = (Vector2)(Quaternion.Euler(0, 0, 2.9f) * (new Vector2(Persist.PocketMarbleCollection[1].RigidbodyMarble.position.x, Persist.PocketMarbleCollection[1].RigidbodyMarble.position.z) - new Vector2(Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.position.x, Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.position.z)).normalized);
		// Aim point at the angle control's full reach along that direction.
		DestinationPositionHolder = Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.position + new Vector3(AimDirection.x, 0, AimDirection.y) * Persist.PocketGameplay.AngleControlInput.MaxExtend;
		// The marker is offset 0.11 to the side of the aim point, along the cross product of the
		// aim direction and up.
		PositionIndicator.transform.position = (DestinationPositionHolder) + Vector3.Cross(new Vector3(AimDirection.x, 0, AimDirection.y), Vector3.up) * 0.11f;
		PositionIndicator.transform.LookAt(DestinationPositionHolder);
		PositionIndicator.transform.Rotate(new Vector3(90, 0, 0));
		PositionIndicator.SetActive(true);
		// Unsigned angle around up between the line from the shooter to the table's vertical axis
		// and the line from the shooter to the aim point; step 6 compares the helper's folded yaw
		// with this value.
		RotationAngleHolder = Mathf.Abs(Vector3.SignedAngle(new Vector3(0, DestinationPositionHolder.y, 0) - Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.position, DestinationPositionHolder - Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.position, Vector3.up));
		DragHandHolder.gameObject.SetActive(true);
		DragHandHolder.SetInteger("Stage", 1);
	}

	/// <summary>
	/// Shot step for marble 1: it restores the marble and shooter, points the aiming helper at the
	/// stored aim point and arms the power hint.
	/// </summary>
	private void PocketInstruction7(bool Reset)
	{
		InstructionIndex = 7;
		Persist.PocketMarbleCollection[1].RigidbodyMarble.Sleep();
		Persist.PocketMarbleCollection[1].RigidbodyMarble.position = MarblePositionHolder;
		Persist.PocketGameplay.StartShooterPlacement();
		Vector2 AimDirection = (Vector2)(Quaternion.Euler(0, 0, 2.9f) * (new Vector2(Persist.PocketMarbleCollection[1].RigidbodyMarble.position.x, Persist.PocketMarbleCollection[1].RigidbodyMarble.position.z) - new Vector2(Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.position.x, Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.position.z)).normalized);
		// On a retry, DestinationPositionHolder keeps the aim point from the first pass instead of
		// being recomputed.
		if (Reset)
			InstructionText.InitiateTutorialInstruction("No worries, try shooting again!");
		else
		{
			DestinationPositionHolder = Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.position + new Vector3(AimDirection.x, 0, AimDirection.y) * Persist.PocketGameplay.AngleControlInput.MaxExtend;
			InstructionText.InitiateTutorialInstruction("Now shoot!");
		}
		DragHandHolder.gameObject.SetActive(false);
		PositionIndicator.SetActive(false);
		Persist.PocketRotationDome.enabled = false;
		Persist.PocketPlaycircle.enabled = false;

		Persist.PocketGameplay.BreakPowerButton.ButtonImage.enabled = true;
		Persist.PocketGameplay.BreakPowerButton.PowerHaloImage.enabled = true;
		Persist.PocketGameplay.AimingHelper.LookAt(DestinationPositionHolder);
		Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval = true;
		StartTutorialNotifier();
		ShootingPowerReleaseValueLower = 0.4f;
		ShootingPowerReleaseValueHigher = 1.0f;
		InstructionPushPointer.gameObject.SetActive(true);
		AimingStarted = true;
	}

	/// <summary>
	/// Recap message; step 9 follows once Got it is pressed.
	/// </summary>
	private void PocketInstruction8()
	{
		InstructionIndex = 8;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		CloseInformationFlag = false;
		InstructionText.InitiateTutorialInstruction("Excellent shot! Just remember:\n\n- Dragging outside the pink circle changes the cue ball's position\n\n- Dragging inside the pink circle changes the shooting direction", 0,
			new InputWindowButton
			{
				ButtonText = "Got it!",
				ButtonAction = new UnityAction(() => { CloseInformationFlag = true; })
			});
	}

	/// <summary>
	/// Introduces spin shots and waits, as step 4 does, for the shooter to be retrieved.
	/// </summary>
	private void PocketInstruction9()
	{
		InstructionIndex = 9;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = true;
		Persist.PocketGameplay.BreakPowerButton.ButtonImage.enabled = false;
		Persist.PocketGameplay.BreakPowerButton.PowerHaloImage.enabled = false;
		InstructionPushPointer.gameObject.SetActive(true);
		InstructionText.InitiateTutorialInstruction("Another important technique in this game are spin shots.\n\nSpin shots are an excellent way to control the cue ball's final resting position and avoid fouls.\n\nRetrieve the ball and let's try it!");
		Persist.PocketRotationDome.enabled = false;

	}

	/// <summary>
	/// Placement step for marble 2, using the same ray method as step 2 and hand stage 2.
	/// </summary>
	private void PocketInstruction10()
	{
		InstructionIndex = 10;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		InstructionPushPointer.gameObject.SetActive(false);
		InstructionText.InitiateTutorialInstruction("Move the cue ball to this position by dragging outside of the pink circle.");
		Vector2 Destination = (new Vector2(Persist.PocketMarbleCollection[2].SphereShadow.transform.position.x, Persist.PocketMarbleCollection[2].SphereShadow.transform.position.z) - Vector2.zero).normalized * 1.305f;
		Vector3 PositionIndicatorEnd = new Vector3(Destination.x, Persist.PocketMarbleCollection[2].SphereShadow.transform.position.y, Destination.y);
		PositionIndicator.transform.position = PositionIndicatorEnd;
		Destination = (new Vector2(Persist.PocketMarbleCollection[2].SphereShadow.transform.position.x, Persist.PocketMarbleCollection[2].SphereShadow.transform.position.z) - Vector2.zero).normalized * 1.605f;
		PositionIndicatorEnd = new Vector3(Destination.x, Persist.PocketMarbleCollection[2].SphereShadow.transform.position.y, Destination.y);
		DestinationPositionHolder = PositionIndicatorEnd;
		PositionIndicator.transform.LookAt(PositionIndicatorEnd);
		PositionIndicator.transform.Rotate(new Vector3(90, 0, 0));
		PositionIndicator.SetActive(true);
		MarblePositionHolder = Persist.PocketMarbleCollection[2].RigidbodyMarble.position;
		DragHandHolder.gameObject.SetActive(true);
		DragHandHolder.SetInteger("Stage", 2);
		Persist.PocketRotationDome.enabled = true;
	}

	/// <summary>
	/// Shows the spin control and waits until its red dot is dragged to a local y of -42.5 or
	/// lower.
	/// </summary>
	private void PocketInstruction11()
	{
		// Only used as a Quaternion holder; its Euler angles are overwritten below.
		Quaternion TiltRotation = InstructionPushPointer.rotation;

		InstructionIndex = 11;
		Persist.PocketMarbleCollection[2].RigidbodyMarble.Sleep();
		Persist.PocketMarbleCollection[2].RigidbodyMarble.position = MarblePositionHolder;
		Persist.PocketGameplay.StartShooterPlacement();
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		Persist.PocketRotationDome.enabled = false;
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = false;
		Persist.PocketGameplay.BreakPowerButton.ButtonImage.enabled = false;
		Persist.PocketGameplay.BreakPowerButton.PowerHaloImage.enabled = false;
		InstructionText.InitiateTutorialInstruction("Here you can adjust the type of spin you give to the cue ball by moving the red dot.\n\nGive your next shot a backward spin by dragging the red dot to the white hexagon's lower part.");
		PositionIndicator.SetActive(false);
		DragHandHolder.gameObject.SetActive(false);
		Persist.PocketGameplay.ShooterContactPoint.Holder.enabled = true;
		Persist.PocketGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = true;
		TiltRotation.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
		InstructionPushPointer.gameObject.SetActive(true);
		// The pointer sits left of the spin control, by its width plus 35 canvas units, scaled to
		// world space; for example, a width of 100 at scale 0.5 gives 67.5.
		InstructionPushPointer.SetPositionAndRotation(Persist.PocketGameplay.ShooterContactPoint.Holder.transform.position + (new Vector3(-Persist.PocketGameplay.ShooterContactPoint.Holder.rectTransform.sizeDelta.x - 35, 0, 0) * Persist.PlaygroundCanvas.transform.localScale.x), TiltRotation);
	}

	/// <summary>
	/// Spin shot step: it restores marble 2 fully, snaps the dot into the lower band and sets a
	/// power window that depends on how far the dot sits from x -100.
	/// </summary>
	private void PocketInstruction12(bool Reset)
	{
		InstructionIndex = 12;
		// Read before the marble and shooter reset, so the player's dot position can be written
		// back and clamped below.
		Vector3 TargetPosition = Persist.PocketGameplay.ShooterContactPoint.Target.localPosition;
		Persist.PocketMarbleCollection[2].RigidbodyMarble.Sleep();
		Persist.PocketMarbleCollection[2].RigidbodyMarble.position = MarblePositionHolder;
		Persist.PocketMarbleCollection[2].RigidbodyMarble.isKinematic = false;
		Persist.PocketMarbleCollection[2].SphereShadow.gameObject.SetActive(true);
		Persist.PocketMarbleCollection[2].Pocketed = false;
		Persist.PocketGameplay.StartShooterPlacement();
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		if (Reset)
			InstructionText.InitiateTutorialInstruction("No worries, try shooting again!");
		else
			InstructionText.InitiateTutorialInstruction("Now shoot!");
		DragHandHolder.gameObject.SetActive(false);
		PositionIndicator.SetActive(false);
		InstructionPushPointer.gameObject.SetActive(false);
		Persist.PocketRotationDome.enabled = false;
		Persist.PocketPlaycircle.enabled = false;

		Persist.PocketGameplay.BreakPowerButton.ButtonImage.enabled = true;
		Persist.PocketGameplay.BreakPowerButton.PowerHaloImage.enabled = true;
		Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval = true;
		Persist.PocketGameplay.ShooterContactPoint.Target.localPosition = TargetPosition;
		TutorialNotifierHolder.enabled = true;
		TutorialNotifierText.enabled = true;
		// Keeps the dot between x -140 and -60; on a retry it goes to -100 instead.
		float TargetPositionXClamped = Mathf.Clamp(TargetPosition.x, -140.0f, -60.0f);
		if (!Reset)
			Persist.PocketGameplay.ShooterContactPoint.Target.localPosition = new Vector3(TargetPositionXClamped, -42.5f, TargetPosition.z);
		else
			Persist.PocketGameplay.ShooterContactPoint.Target.localPosition = new Vector3(-100, -42.5f, TargetPosition.z);
		ShootingPowerReleaseValueLower = 0.65f;
		ShootingPowerReleaseValueHigher = 0.90f;
		// Example: x -130 or a clamped -60 lies outside -120 to -80, so the window widens to 0.65
		// to 0.95; x -100 keeps 0.65 to 0.90. Retries always use 0.90.
		if ((TargetPositionXClamped < -120.0f) || (TargetPositionXClamped > -80.0f))
			if (!Reset)
				ShootingPowerReleaseValueHigher = 0.95f;

		StartTutorialNotifier();
		AimingStarted = true;
	}

	/// <summary>
	/// Reached after a successful spin shot, or from the skip choice in step 1 with Normal false.
	/// It shows the foul rules, and step 14 waits for their Okay button.
	/// </summary>
	private void PocketInstruction13(bool Normal)
	{
		// Cleared before either message goes up, so only the final Okay button lets the step
		// advance.
		CloseInformationFlag = false;
		Persist.PocketGameplay.BreakPowerButton.ButtonImage.enabled = true;
		Persist.PocketGameplay.ShooterContactPoint.Holder.enabled = true;
		Persist.PocketGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = true;
		ShootingPowerNotifier = false;
		// The normal path shows a tip page first, whose button opens the same rules page the skip
		// path shows directly.
		if (Normal)
		{
			InstructionText.InitiateTutorialInstruction("Well done!\n\nExpert Tip - you can also specify shooting power by dragging outside the shoot Button.\n\nYou can also check out the keyboard shortcuts by pressing F1.", 0,
			new InputWindowButton
			{
				ButtonText = "Got it!",
				ButtonAction = new UnityAction(() => { PocketInstruction13Helper(); })
			});
		}
		else
			PocketInstruction13Helper();
		// Set after the window calls, so on the skip path the index moves from 1 straight to 13.
		InstructionIndex = 13;
		if (Persist.PhysicsAudio != null) Persist.PhysicsAudio.BallCollisionSoundsEnabled = true;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
	}

	/// <summary>
	/// Opens the rules page whose Okay button sets CloseInformationFlag.
	/// </summary>
	private void PocketInstruction13Helper()
	{
		InstructionText.InitiateTutorialInstruction("The cue ball's final resting position after a shot is very important in Arcade mode.\n\nIf the cue ball ends up in the pocket or outside the pink circle, this is a serious foul.\n\nThe cue ball's final position also determines the range from which you can take your next shot.", 0,
		new InputWindowButton
		{
			ButtonText = "Okay",
			ButtonAction = new UnityAction(() => { CloseInformationFlag = true; })
		});
	}

	/// <summary>
	/// Free practice step: it resets marbles 3 and 4, gives three shooters, hides the shooter and
	/// points at the ball button.
	/// </summary>
	private void PocketInstruction14(bool Reset)
	{
		InstructionIndex = 14;
		CloseInformationFlag = false;
		if (Reset)
		{
			InstructionText.InitiateTutorialInstruction("No worries, try again!");
			HelperFlag = true;
		}
		else
		{
			InstructionText.InitiateTutorialInstruction("Let's see how this works in practice.\n\nUsing what you learned so far, try pocketing one of the two balls still on the table.\n\nMake sure the cue ball ends up within the pink circle!");
			HelperFlag = false;
		}
		// The shooter count is reset on every entry, including retries.
		Persist.PocketGameplay.RemainingShooters.ShootersCount = 3;
		Persist.PocketRotationDome.Rotating = false;
		// On the skip path, marble 0 was never pocketed, so marbles 0 to 2 are marked pocketed and
		// hidden here to clear the table; later retries skip this because marble 0 is then
		// pocketed.
		if (!Persist.PocketMarbleCollection[0].Pocketed)
		{
			for (int i = 0; i <= 2; i++)
			{
				Persist.PocketMarbleCollection[i].Pocketed = true;
				Persist.PocketMarbleCollection[i].gameObject.SetActive(false);
			}
		}
		Persist.PocketMarbleCollection[3].transform.SetPositionAndRotation(StartingPocketPositions[3], Quaternion.Euler(StartingPocketRotations[3]));
		Persist.PocketMarbleCollection[3].RigidbodyMarble.Sleep();
		Persist.PocketMarbleCollection[3].SphereShadow.gameObject.SetActive(true);
		Persist.PocketMarbleCollection[3].RigidbodyMarble.isKinematic = false;
		Persist.PocketMarbleCollection[3].Pocketed = false;
		Persist.PocketMarbleCollection[4].transform.SetPositionAndRotation(StartingPocketPositions[4], Quaternion.Euler(StartingPocketRotations[4]));
		Persist.PocketMarbleCollection[4].RigidbodyMarble.Sleep();
		Persist.PocketMarbleCollection[4].SphereShadow.gameObject.SetActive(true);
		Persist.PocketMarbleCollection[4].RigidbodyMarble.isKinematic = false;
		Persist.PocketMarbleCollection[4].Pocketed = false;
		// The shooter is hidden until the ball button brings it back, which step 14's kinematic
		// check waits for.
		Persist.PocketGameplay.CurrentShooter.gameObject.SetActive(false);
		Persist.PocketRotationDome.FreeShot = true;
		InstructionPushPointer.gameObject.SetActive(true);
		InstructionPushPointer.transform.eulerAngles = Vector3.zero;
		InstructionPushPointer.position = Persist.PocketGameplay.BallButton.transform.position + new Vector3(Persist.PlaygroundCanvas.transform.localScale.x * 150, 0);
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = true;
	}

	/// <summary>
	/// Closes the message, enables moving the shooter, and waits for a shot to be released and come
	/// to rest.
	/// </summary>
	private void PocketInstruction15()
	{
		InstructionIndex = 15;
		InstructionText.CloseInputWindow();
		InstructionPushPointer.gameObject.SetActive(false);
		Persist.PocketPlaycircle.enabled = true;
		Persist.PocketRotationDome.enabled = true;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = false;
		AimingStarted = true;
		// Cleared so only this shot's stillness check can mark the shooter for retrieval.
		Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval = false;
	}

	/// <summary>
	/// Starts aiming and turns off the lights, then waits until the dome is no longer in
	/// TransitionRotate.
	/// </summary>
	private void PocketInstruction16()
	{
		InstructionIndex = 16;
		Persist.PocketPlaycircle.enabled = false;
		Persist.PocketGameplay.StartAiming();
		Persist.PocketRotationDome.LightControl.ForceTurnOffLights();
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
	}

	/// <summary>
	/// Explains where the next shot is taken from. It lights the target sector, marks it and pauses
	/// the dome until the Okay button lets the transition run.
	/// </summary>
	private void PocketInstruction17()
	{
		InstructionIndex = 17;
		TargetSectorHolder = Persist.PocketRotationDome.LightControl.FindLight(Persist.PocketRotationDome.SectorToLightUp);
		Vector3 TargetPosition = Persist.PocketRotationDome.LightControl.CircleLightsHolder.transform.GetChild(TargetSectorHolder).position;
		// Unit vector from the lit light towards the table's vertical axis at the same height.
		Vector3 MarkerDirection = (new Vector3(0, TargetPosition.y, 0) - TargetPosition).normalized;
		InstructionText.InitiateTutorialInstruction("After a successful shot the cue ball will be moved to the ring sector opposite to the cue ball's final resting position.", 0,
			new InputWindowButton
			{
				ButtonText = "Okay",
				ButtonAction = new UnityAction(() => { Persist.PocketRotationDome.Transition = true; PositionIndicator.gameObject.SetActive(false); Persist.PocketRotationDome.enabled = true; }),
				CloseInputWindow = true
			});
		Persist.PocketRotationDome.Transition = false;
		Persist.PocketRotationDome.enabled = false;
		Persist.PocketRotationDome.LightControl.TriggerLightOn(TargetSectorHolder);
		// Marker placed 0.3 towards the centre from the light, scaled by the canvas.
		PositionIndicator.transform.position = TargetPosition + (MarkerDirection * 0.3f * Persist.PlaygroundCanvas.transform.localScale.x);
		PositionIndicator.transform.LookAt(TargetPosition);
		PositionIndicator.transform.Rotate(new Vector3(90, 0, 0));
		PositionIndicator.gameObject.SetActive(true);
	}

	/// <summary>
	/// Runs once the dome has finished moving and fading out; it completes the transition and
	/// lights only the allowed sector for the next shot.
	/// </summary>
	private void PocketInstruction18()
	{
		InstructionIndex = 18;
		CloseInformationFlag = false;
		InstructionText.InitiateTutorialInstruction("For your next shot you will only be allowed to move the cue ball within the lighted area.\n\nTry moving the ball before shooting and see for yourself!");
		PositionIndicator.gameObject.SetActive(false);
		Persist.PocketPlaycircle.enabled = true;
		Persist.PocketRotationDome.TransitionFinish();
		Persist.PocketRotationDome.LightControl.ForceTurnOffLights();
		Persist.PocketRotationDome.LightControl.LightUpSector(Persist.PocketRotationDome.SectorToLightUp);
		AimingStarted = true;
	}

	/// <summary>
	/// Rules message that follows the restricted shot; HelperCount is reset so step 20 starts
	/// counting from zero.
	/// </summary>
	private void PocketInstruction19()
	{
		InstructionIndex = 19;
		CloseInformationFlag = false;
		InstructionText.InitiateTutorialInstruction("Unrestricted movement of the cue ball before a shot is only allowed:\n\n- at the start of the game\n\n- after committing a serious foul on your last shot\n\nIn any other scenario your shooting position will be limited.", 0,
			new InputWindowButton
			{
				ButtonText = "Understood!",
				ButtonAction = new UnityAction(() => { CloseInformationFlag = true; })
			});
		HelperCount = 0;
	}

	/// <summary>
	/// Final practice: marbles 3 and 4 are put back and three shooters are given. Each entry counts
	/// an attempt in HelperCount.
	/// </summary>
	private void PocketInstruction20(bool Reset)
	{
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		// The test start event is sent only on the first entry, not on retries.
		if (!Reset && InstructionIndex >= MaxStepReached && TutorialUnfinished)
			AnalyticsComponent.SendTutorialTestStartedEvent("Arcade");
		InstructionIndex = 20;
		CloseInformationFlag = false;
		if (Reset)
			InstructionText.InitiateTutorialInstruction("No worries, try again!");
		else
			InstructionText.InitiateTutorialInstruction("Let's practice a little bit more! Try pocketing the two balls again.\n\nBe mindful of where the cue ball will come to rest after you shoot.\n\nIn any case, keep it within the pink circle!");

		Persist.PocketMarbleCollection[3].transform.SetPositionAndRotation(StartingPocketPositions[3], Quaternion.Euler(StartingPocketRotations[3]));
		Persist.PocketMarbleCollection[3].RigidbodyMarble.Sleep();
		Persist.PocketMarbleCollection[3].SphereShadow.gameObject.SetActive(true);
		Persist.PocketMarbleCollection[3].RigidbodyMarble.isKinematic = false;
		Persist.PocketMarbleCollection[3].Pocketed = false;
		// Example: entries with HelperCount 0 or 1 put both balls back; from 2 on, marble 4 is
		// hidden and marked pocketed, so only marble 3 is needed.
		if (HelperCount < 2)
		{
			Persist.PocketMarbleCollection[4].transform.SetPositionAndRotation(StartingPocketPositions[4], Quaternion.Euler(StartingPocketRotations[4]));
			Persist.PocketMarbleCollection[4].RigidbodyMarble.Sleep();
			Persist.PocketMarbleCollection[4].SphereShadow.gameObject.SetActive(true);
			Persist.PocketMarbleCollection[4].RigidbodyMarble.isKinematic = false;
			Persist.PocketMarbleCollection[4].Pocketed = false;
		}
		else
		{
			Persist.PocketMarbleCollection[4].SphereShadow.gameObject.SetActive(false);
			Persist.PocketMarbleCollection[4].gameObject.SetActive(false);
			Persist.PocketMarbleCollection[4].Pocketed = true;
		}

		Persist.PocketRotationDome.FreeShot = true;
		// Ends any dome transition left running from the previous shot before this free shot.
		if (Persist.PocketRotationDome.Transition)
			Persist.PocketRotationDome.TransitionFinish();
		// Hides the shooter unless gameplay aiming is already under way.
		if (!Persist.PocketGameplay.AimingStarted)
			Persist.PocketGameplay.CurrentShooter.gameObject.SetActive(false);
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = true;
		AimingStarted = true;
		Persist.PocketGameplay.RemainingShooters.ShootersCount = 3;
		Persist.PocketGameplay.RemainingShooters.IncrementShooters(0);
		Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval = false;
		// Step 20's success test reads this together with MarkedForRetrieval.
		Persist.PocketGameplay.MarblePocketed = true;
		HelperCount++;
	}

	/// <summary>
	/// Explains the timer: it starts a 6-second countdown that ejects the pocketed balls, and it
	/// points at the timer display.
	/// </summary>
	private void PocketInstruction21()
	{
		Quaternion TiltRotation = InstructionPushPointer.rotation;
		if (InstructionIndex >= MaxStepReached && TutorialUnfinished)
			AnalyticsComponent.SendTutorialTestPassedEvent("Arcade", 1, HelperCount);
		InstructionIndex = 21;
		InstructionText.InitiateTutorialInstruction("You win in Arcade mode when you pocket all balls before the timer runs out.\n\nWhen the timer runs out, the piston will eject all the pocketed balls back onto the table.", 1,
			new InputWindowButton
			{
				ButtonText = "Got it!",
				ButtonAction = new UnityAction(() => { CloseInformationFlag = true; })
			});
		DelayStart = Time.fixedTime;
		// Got it alone is not enough; the step waits at least 10 seconds, longer than the 6-second
		// countdown.
		DelayDuration = 10.0f;
		Persist.PocketGameplay.TimerDisplayAnimator.enabled = false;
		Persist.PocketGameplay.TimerDisplay.color = Color.white;
		Persist.PocketGameplay.TimerDisplay.enabled = true;
		Persist.PocketGameplay.RemainingTime = new TimeSpan(0, 0, 6);
		TiltRotation.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
		Persist.PocketGameplay.TimerDisplay.gameObject.SetActive(true);
		InstructionPushPointer.gameObject.SetActive(true);
		// Example: for a 200 by 60 display at scale 0.5, the pointer goes 50 left and 17.5 below
		// its centre.
		InstructionPushPointer.SetPositionAndRotation(Persist.PocketGameplay.TimerDisplay.transform.position + (new Vector3(-Persist.PocketGameplay.TimerDisplay.rectTransform.sizeDelta.x / 2.0f, -Persist.PocketGameplay.TimerDisplay.rectTransform.sizeDelta.y / 2.0f - 5.0f, 0) * Persist.PlaygroundCanvas.transform.localScale.x), TiltRotation);
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = false;
		TimerUpdate = true;
		SetPauseTimer = true;
	}

	/// <summary>
	/// Shows the lives panel and score, and points at the last lives indicator.
	/// </summary>
	private void PocketInstruction22()
	{
		Quaternion TiltRotation = InstructionPushPointer.rotation;
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		InstructionIndex = 22;
		CloseInformationFlag = false;
		Persist.PocketGameplay.RemainingShooters.ShootersCount = 3;
		Persist.PocketGameplay.RemainingShooters.IncrementShooters(0);
		Persist.PocketGameplay.RemainingShooters.ShootersIndicators[0].enabled = true;
		Persist.PocketGameplay.RemainingShooters.ShootersIndicators[1].enabled = true;
		Persist.PocketGameplay.RemainingShooters.ShootersIndicators[2].enabled = true;
		Persist.PocketGameplay.RemainingShooters.ShootersIndicators[3].enabled = true;
		Persist.PocketGameplay.ScoreControl.ScoreIndicator.transform.parent.gameObject.SetActive(true);
		Persist.PocketGameplay.ScoreControl.Holder[0].transform.parent.gameObject.SetActive(true);
		// Score is reset through the score control and then written as 0 to both the score field
		// and its display.
		Persist.PocketGameplay.ScoreControl.IncrementScore("Reset", 3);
		Persist.PocketGameplay.ScoreControl.Score = 0;
		Persist.PocketGameplay.ScoreControl.ScoreIndicator.UpdateScore(0);
		InstructionText.InitiateTutorialInstruction("This panel shows the amount of cue balls (lives) you have left.\n\nEvery foul you commit will reduce your cue balls.\n\nWhen you run out of cue balls, you will lose.", 0,
			new InputWindowButton
			{
				ButtonText = "Okay",
				ButtonAction = new UnityAction(() => { CloseInformationFlag = true; })
			});
		TiltRotation.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		InstructionPushPointer.gameObject.SetActive(true);
		// The pointer sits at the left edge of indicator 3.
		InstructionPushPointer.SetPositionAndRotation(Persist.PocketGameplay.RemainingShooters.ShootersIndicators[3].transform.position + (new Vector3(-Persist.PocketGameplay.RemainingShooters.ShootersIndicators[3].rectTransform.sizeDelta.x / 2.0f, 0, 0) * Persist.PlaygroundCanvas.transform.localScale.x), TiltRotation);
	}

	/// <summary>
	/// Lists which outcomes cost a full or half cue ball.
	/// </summary>
	private void PocketInstruction23()
	{
		DelayDuration = 0.0f;
		DelayStart = Time.fixedTime;
		InstructionIndex = 23;
		CloseInformationFlag = false;
		InstructionPushPointer.gameObject.SetActive(false);
		InstructionText.InitiateTutorialInstruction("You will lose 1 cue ball:\n\n- if you pocket the cue ball\n\n- if the cue ball or a normal ball ends up outside the pink circle.\n\nIf neither happened, but you still failed to pocket a ball with your shot, you will lose half a cue ball.", 0,
			new InputWindowButton
			{
				ButtonText = "Understood!",
				ButtonAction = new UnityAction(() => { CloseInformationFlag = true; })
			});
	}

	/// <summary>
	/// Shows the gem rewards, with the currency window opened while it is read.
	/// </summary>
	private void PocketInstruction24()
	{
		DelayStart = Time.fixedTime;
		DelayDuration = 0.0f;
		CloseInformationFlag = false;
		InstructionIndex = 24;
		if (Persist.CurrencyWindow != null)
			Persist.CurrencyWindow.ToggleCurrencyWindow(true);
		InstructionText.InitiateTutorialInstruction("One final thing - you will be rewarded with yellow gems for every win in Pocket mode.\n\nIf you manage to win without using extra cue balls, you will also receive red gems.", 0,
			new InputWindowButton
			{
				ButtonText = "Got it!",
				ButtonAction = new UnityAction(() => { CloseInformationFlag = true; }),
				CloseInputWindow = true
			});
	}

	/// <summary>
	/// Last page; its button starts normal play through ProceedToGame.
	/// </summary>
	private void PocketInstruction25()
	{
		DelayDuration = 0.0f;
		DelayStart = Time.fixedTime;
		InstructionIndex = 25;
		CloseInformationFlag = false;
		if (Persist.CurrencyWindow != null)
			Persist.CurrencyWindow.ToggleCurrencyWindow(false);
		InstructionText.InitiateTutorialInstruction("Congratulations, this is the end of the tutorial!\n\nIf you are still confused, you can restart the tutorial via the button in the top right.\n\nThere are also tutorial posters in the loading screens, if you need a refresher course.", 3,
			new InputWindowButton
			{
				ButtonText = "Let's play!",
				ButtonAction = new UnityAction(() => { ProceedToGame(); }),
				CloseInputWindow = true
			});
	}

	/// <summary>
	/// Called when a shot is released. It closes the instruction window and waits Delay seconds
	/// before the first stillness test, pausing the step machine until then.
	/// </summary>
	public void StartPassiveStillnessCheck(float Delay)
	{
		PassiveStillnessCheckActivated = true;
		PassiveStillnessCheckTick = Time.time + Delay;
		InstructionText.BackgroundControlInput.InitiateSoundSkip = true;
		InstructionText.CloseInputWindow();
		ShotReleased = true;
		// Cleared here so the waiting shot step can judge the result once the balls have stopped.
		AimingStarted = false;
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = false;
	}

	/// <summary>
	/// Tests stillness when the due time has passed; on success, it re-enables the step machine and
	/// runs the stillness reactions, and otherwise it tries again 0.3 seconds later.
	/// </summary>
	private void PassiveStillnessCheck()
	{
		if (PassiveStillnessCheckActivated && Time.time > PassiveStillnessCheckTick)
		{
			if (StillnessCheck())
			{
				PassiveStillnessCheckActivated = false;
				ShotReleased = false;
				PocketStillnessTriggers();
			}
			else
				PassiveStillnessCheckTick = Time.time + 0.3f;
		}
	}

	/// <summary>
	/// True when the shooter and every marble have stopped or are pocketed.
	/// </summary>
	private bool StillnessCheck()
	{
		// The shooter counts as still if it is sleeping, moving slower than 0.0005, or pocketed.
		if (!Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.IsSleeping() && !(Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.velocity.magnitude < 0.0005f) && !Persist.PocketGameplay.CurrentShooter.Pocketed)
			return false;
		for (int i = 0; i < Persist.PocketMarbleCollection.Count; ++i)
		{
			PocketMarble currentMarble = Persist.PocketMarbleCollection[i];

			// Same test for each marble; a pocketed marble is skipped for movement, and once it is
			// still it is made kinematic.
			bool Stillness = currentMarble.RigidbodyMarble.IsSleeping() || currentMarble.RigidbodyMarble.velocity.magnitude < 0.0005f;
			if (!Stillness && !currentMarble.Pocketed)
				return false;
			else if (currentMarble.Pocketed && Stillness)
				currentMarble.RigidbodyMarble.isKinematic = true;
		}
		return true;
	}

	/// <summary>
	/// Reactions applied once a shot has come to rest, before the next stage check.
	/// </summary>
	private void PocketStillnessTriggers()
	{
		if (InstructionIndex == 22 && Persist.PocketGameplay.CurrentShooter.Pocketed)
		{
			// The lives count is lowered only while it still reads 3, so during step 22 a pocketed
			// cue ball costs one life at most.
			if (Persist.PocketGameplay.RemainingShooters.ShootersCount == 3) Persist.PocketGameplay.RemainingShooters.IncrementShooters(-1);
			InstructionPushPointer.gameObject.SetActive(false);
		}
		// In step 20, with only one ball down and the shooter still in range, aiming restarts at
		// once for another shot instead of a retry.
		if (InstructionIndex == 20 && (!Persist.PocketMarbleCollection[3].Pocketed || !Persist.PocketMarbleCollection[4].Pocketed) && (!Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval && Persist.PocketGameplay.MarblePocketed))
		{
			Persist.PocketGameplay.StartAiming();
			PocketInstructionStageCheck();
			AimingStarted = true;
		}
		// Example: a shooter at x 1.2, z 0.9 is 1.5 from the vertical axis, which is beyond 1.475,
		// so it is marked for retrieval.
		if (Vector3.Distance(Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.position, new Vector3(0, Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.position.y, 0)) > 1.475f)
			Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval = true;
	}

	/// <summary>
	/// Hands the scene back to normal play, grants the reward where TutorialCheck allows it, and
	/// destroys this object once the shooter material has loaded.
	/// </summary>
	private void ProceedToGame()
	{
		// Stops Update and FixedUpdate from this component; the coroutine below still runs.
		enabled = false;
		Persist.PocketGameplay.enabled = true;
		Persist.PocketPlaycircle.enabled = true;
		Persist.PocketRotationDome.enabled = true;
		Persist.PocketGameplay.PlaygroundStartControl.Tutorial = false;
		Persist.PocketGameplay.BallButton.GetComponent<Image>().enabled = true;
		for (int i = 0; i < Persist.PocketMarbleCollection.Count; ++i)
			Persist.PocketMarbleCollection[i].gameObject.SetActive(true);
		Persist.PocketGameplay.PlaygroundStartControl.RestartPlayground(false);
		Persist.PocketGameplay.PlaygroundStartControl.TutorialControl = null;
		Persist.PocketGameplay.AimingStarted = false;
		if (TutorialCheck("Pocket"))
		{
			AchievementControl.UnlockDI3SO();
			Persist.PocketGameplay.PlaygroundStartControl.TutorialReward();
		}
		// The shooter is moved away, toggled to load its picture, then placed on the table and
		// hidden before this object is destroyed.
		StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(Persist.PocketGameplay.CurrentShooter.ShooterRenderer,
			new UnityAction(() =>
		  {
			  Persist.PocketGameplay.CurrentShooter.transform.position = new Vector3(0, 30, 0);
			  Persist.PocketGameplay.CurrentShooter.transform.rotation = Quaternion.Euler(0, 0, 0);
			  Persist.PocketGameplay.CurrentShooter.ToggleShooter(true);
			  Persist.PocketGameplay.CurrentShooter.LoadShooterPicture();
			  Persist.PocketGameplay.CurrentShooter.ToggleShooter(false);
			  // Shooter height is half its x scale plus 0.0135; for example, a scale of 0.05 gives
			  // 0.0385.
			  Persist.PocketGameplay.CurrentShooter.transform.localPosition = new Vector3(0, ((Persist.PocketGameplay.CurrentShooter.transform.localScale.x) / 2) + 0.0135f, -1.605f);
			  Persist.PocketGameplay.RemainingShooters.IncrementShooters(0);
			  Persist.PocketGameplay.CurrentShooter.gameObject.SetActive(false);
			  Destroy(gameObject);
		  })));
		// Sent right after the load starts, without waiting for it to finish.
		if (InstructionIndex >= MaxStepReached && TutorialUnfinished)
			AnalyticsComponent.SendTutorialFinishEvent("Arcade", SkipDone);
	}

	/// <summary>
	/// While charging, shows Hold! in red or Release! in green depending on whether CurrentCharge
	/// lies inside the window. The hint is hidden when not charging.
	/// </summary>
	private void TutorialNotifierUpdate()
	{
		if (Persist.PocketGameplay.BreakPowerButton.Charging)
		{
			if (ShootingPowerNotifier)
			{
				if (!TutorialNotifierHolder.enabled)
				{
					TutorialNotifierHolder.enabled = true;
					TutorialNotifierText.enabled = true;
				}
				// Example: with the window 0.4 to 1.0, a charge of 0.3 shows Hold! and 0.5 shows
				// Release!.
				if (Persist.PocketGameplay.BreakPowerButton.CurrentCharge >= ShootingPowerReleaseValueLower && Persist.PocketGameplay.BreakPowerButton.CurrentCharge <= ShootingPowerReleaseValueHigher)
				{
					if (!ReleaseFlag)
					{
						ReleaseFlag = true;
						TutorialNotifierText.text = "Release!";
						TutorialNotifierMaterial.SetColor("_Color", new Color(0, 0.36f, 0, 1));
					}
				}
				else
				{
					if (ReleaseFlag)
					{
						ReleaseFlag = false;
						TutorialNotifierText.text = "Hold!";
						TutorialNotifierMaterial.SetColor("_Color", Color.red);
					}
				}
			}
		}
		else if (TutorialNotifierHolder.enabled)
		{
			// When charging stops, the hint is hidden, but ShootingPowerNotifier stays set so it
			// reappears if charging starts again.
			TutorialNotifierHolder.enabled = false;
			TutorialNotifierText.enabled = false;
		}
	}

	/// <summary>
	/// Arms the hint for the next shot in its Hold! state; the shot step sets the window bounds
	/// next.
	/// </summary>
	private void StartTutorialNotifier()
	{
		ShootingPowerNotifier = true;
		TutorialNotifierText.text = "Hold!";
		TutorialNotifierMaterial.SetColor("_Color", Color.red);
	}
}
