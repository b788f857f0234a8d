/*
 * Runs a scripted, step-by-step tutorial for the magnet game mode. It takes over from the normal
 * gameplay component, steps the physics itself, applies pairwise magnetic forces between the
 * active marbles, and advances through numbered steps 0 to 22 as the player meets each goal.
 * Update advances physics in fixed steps and applies magnetic forces before each one. FixedUpdate
 * either waits for the table to come to rest after a shot or checks the gate of the current step.
 * Each MagnetInstructionN method sets InstructionIndex, restarts the delay window, configures UI
 * and marbles and shows its text, and the stage check then watches for that step's condition.
 * Initiate starts the sequence, and ProceedToGame hands control back to normal play and destroys
 * the tutorial object.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using static ShooterMaterialFunctions;
using UnityEngine;
using UnityEngine.Events;

public class MagnetTutorialControl : MonoBehaviour
{ 
	public InputWindowControl InstructionText;
	public RectTransform InstructionPushPointer;
	public GameObject PositionIndicator;
	public Animator DragHandHolder;
	public Text TutorialNotifierText;
	public Material TutorialNotifierMaterial;
	public Image TutorialNotifierHolder;
	public Image DragHandImage;
	/// <summary>
	/// Index 0 is the drag hand used for position drags; index 1 is swapped in only for the
	/// rotation drag of step 6, and step 7 switches back to 0.
	/// </summary>
	public Sprite[] DragHandImageSprites;
	/// <summary>
	/// Holds frame time not yet consumed by fixed physics steps; the leftover below one fixed step
	/// carries over to the next frame.
	/// </summary>
	float SimulationTimer;
	/// <summary>
	/// Starts at -1 so that the first MagnetInstruction0 leaves MaxStepReached at 0; from then on
	/// it holds the current step number 0..22.
	/// </summary>
	int InstructionIndex = -1;
	
	/// <summary>
	/// Start positions for the six marbles, indexed like Persist.MagnetMarbleCollection. All share
	/// y 0.0635, the same height used for every other marble placement in this class. Retry steps
	/// 3, 7, 11 and 12 move marbles back to these positions.
	/// </summary>
	Vector3[] StartingMagnetPositions =
	{
	new Vector3(0.577f, 0.0635f, -0.33f),
	new Vector3(-0.335f, 0.0635f, -0.712f),
	new Vector3(-0.101f, 0.0635f, -0.765f),
	new Vector3(-0.253f, 0.0635f, 0.154f),
	new Vector3(0.925f, 0.0635f, -0.012f),
	new Vector3(0.62f, 0.0635f, 0.71f)
	};
	
	/// <summary>
	/// Euler angles in degrees. They are applied only in MagnetInstruction0; later resets move
	/// rigidbody positions and leave rotation as it is.
	/// </summary>
	Vector3[] StartingMagnetRotations =
	{
	new Vector3(357f, 221f, 144f),
	new Vector3(343f,344f, 307),
	new Vector3(304f,118f, 228f),
	new Vector3(336f,43f,139f),
	new Vector3(66f,272f,281f),
	new Vector3(122,30,21)
	};

	/// <summary>
	/// A step's gate passes only once Time.fixedTime is more than DelayDuration seconds past
	/// DelayStart. Only MagnetInstruction3 sets a nonzero duration (3 s); the other steps set 0 or
	/// keep the previous values.
	/// </summary>
	float DelayStart;
	float DelayDuration;
	/// <summary>
	/// Largest allowed distance, in world units, between the shooter's shadow and
	/// DestinationPositionHolder in placement steps 2, 5 and 10.
	/// </summary>
	float Tolerance = 0.02f;
	/// <summary>
	/// Target point shared between steps: the placement steps write the spot the shooter must
	/// reach, and steps 6 and 7 reuse it as the point the aim must face.
	/// </summary>
	Vector3 DestinationPositionHolder;
	Vector3 MarblePositionHolder;
	/// <summary>
	/// Armed by StartPassiveStillnessCheck; PassiveStillnessCheckTick is the Time.time at which the
	/// next stillness poll may run.
	/// </summary>
	bool PassiveStillnessCheckActivated;
	float PassiveStillnessCheckTick;
	/// <summary>
	/// Set true when a shooting step arms a shot and cleared by StartPassiveStillnessCheck. The
	/// result gates of steps 3, 7, 12, 17 and 19 wait for false, so they judge the table only after
	/// a shot.
	/// </summary>
	bool AimingStarted;
	/// <summary>
	/// While true, FixedUpdate polls for stillness instead of running stage checks, so no step
	/// advances while balls are moving.
	/// </summary>
	bool ShotReleased;
	/// <summary>
	/// Target aim angle in degrees, 0 to 180, that step 6 compares against the aiming helper's
	/// folded yaw.
	/// </summary>
	float RotationAngleHolder;
	/// <summary>
	/// Set only by the buttons on information cards; steps that show such a card clear it first, so
	/// the following gate waits for a fresh click.
	/// </summary>
	bool CloseInformationFlag;
	
	
	bool InitialDone;
	/// <summary>
	/// True while the Hold/Release hint is armed for a shot; FixedUpdate clears it and hides the
	/// hint once the shot has been released.
	/// </summary>
	bool ShootingPowerNotifier;
	/// <summary>
	/// Bounds on BreakPowerButton.CurrentCharge inside which the hint reads "Release!"; outside
	/// them it reads "Hold!".
	/// </summary>
	float ShootingPowerReleaseValueLower;
	float ShootingPowerReleaseValueHigher;
	/// <summary>
	/// Remembers which hint text is showing, so the text and material colour are rewritten only
	/// when the charge crosses into or out of the release window.
	/// </summary>
	bool ReleaseFlag;
	/// <summary>
	/// Marbles currently taking part in magnetism and stillness checks, in the order they were
	/// activated; ToggleMagnetMarble keeps it free of duplicates.
	/// </summary>
	List<MagnetMarble> ActiveMarblesList;
	/// <summary>
	/// Number of times the pairing test of step 17 has been set up; reset to 0 in step 16.
	/// </summary>
	int HelperCount;
	/// <summary>
	/// Set by StillnessCheck when an active marble rests farther than 1.475 from the table centre;
	/// cleared when step 17 sets up again.
	/// </summary>
	bool MarbleMarkedForRetrieval;
	/// <summary>
	/// Records whether the player took the skip option in step 1; it is reported with the finish
	/// analytics event.
	/// </summary>
	bool SkipDone;
	/// <summary>
	/// Captured once in Initiate; together with MaxStepReached it gates every analytics event.
	/// </summary>
	bool TutorialUnfinished;
	/// <summary>
	/// Furthest step reached before the last restart, taken in MagnetInstruction0. Analytics events
	/// fire only when the current step is at or past it, so a replay does not resend them.
	/// </summary>
	int MaxStepReached;


	/// <summary>
	/// The notifier logic recolours this material red or green; disabling restores yellow, so the
	/// next user of the material does not inherit a leftover hint colour.
	/// </summary>
	void OnDisable()
	{
		TutorialNotifierMaterial.SetColor("_Color", Color.yellow);
	}

	/// <summary>
	/// Entry point: resets the whole tutorial to step 0 and enables this component so Update and
	/// FixedUpdate start running. It can be called again to restart.
	/// </summary>
	public void Initiate()
	{
		InitiateMagnetTutorial();
		// Divides the indicator scale by the canvas scale only on the first call; without
		// InitialDone each restart would shrink it again. For example, a canvas scale of 0.5
		// doubles the indicator once.
		if(!InitialDone) PositionIndicator.transform.localScale /= Persist.PlaygroundCanvas.transform.localScale.x;
		PositionIndicator.SetActive(false);
		DragHandHolder.gameObject.SetActive(false);
		InstructionPushPointer.gameObject.SetActive(false);

		InitialDone = true;
		SkipDone = false;

		// Evaluated before any step runs, so later progress in this session does not change which
		// analytics events are allowed.
		TutorialUnfinished = SharedFunctions.TutorialCheck("Magnet");

		this.enabled = true;
	}
	
	/// <summary>
	/// Steps physics manually at a fixed rate so magnetic forces can be injected before every step;
	/// nothing happens while Unity's automatic simulation is on.
	/// </summary>
	void Update()
	{		
		if (Physics.autoSimulation == true)
		{
			return;
		}

		SimulationTimer += Time.deltaTime;

		// Example: with deltaTime 0.05 and fixedDeltaTime 0.02, two simulation steps run and 0.01
		// carries over to the next frame.
		while (SimulationTimer >= Time.fixedDeltaTime)
		{
			SimulationTimer -= Time.fixedDeltaTime;
			
			// Forces are added before Simulate, so they act in this step; the discrete keyboard
			// input then runs once per simulated step rather than once per frame.
			CalculateMagneticFieldsForces();
			
			Physics.Simulate(Time.fixedDeltaTime);

			Persist.MagnetGameplay.KeyboardInputDiscrete();
		}

		// Continuous input, colour-blind indicators and music run once per rendered frame, outside
		// the step loop.
		Persist.MagnetGameplay.KeyboardInputContinuous();

		RepositionColorBlindIndicators();
		if (Persist.Music != null) Persist.Music.LoopUpdate();
	}

	/// <summary>
	/// For every ordered pair of active marbles (source, receiver), adds an attracting or repelling
	/// force to the receiver when both have their field active and the scaled distance is within
	/// range.
	/// </summary>
	void CalculateMagneticFieldsForces()
	{
		// Positions are copied first, so every force in one step uses the same snapshot regardless
		// of the order in which marbles are processed. The two arrays share indices with
		// ActiveMarblesList.
		Vector3[] MarblesCurrentSpatialPositions = new Vector3[ActiveMarblesList.Count];
		float CurrentMarbleDistance;
		float AppliedMagneticForce;
		
		for (int MagneticPositionRefreshCounter = 0; MagneticPositionRefreshCounter < MarblesCurrentSpatialPositions.Length; MagneticPositionRefreshCounter++)
		{
			MarblesCurrentSpatialPositions[MagneticPositionRefreshCounter] = ActiveMarblesList[MagneticPositionRefreshCounter].RigidbodyMarble.position;
		}

		for (int MagnetMarbleCounter = 0; MagnetMarbleCounter < MarblesCurrentSpatialPositions.Length; MagnetMarbleCounter++)
		{
			// Only an enabled marble with an active field acts as a source; the receiver check
			// comes below.
			if (ActiveMarblesList[MagnetMarbleCounter].MagneticFieldActive == true  && ActiveMarblesList[MagnetMarbleCounter].enabled == true)
			{
				for (int AffectedMagnetMarbleCounter = 0; AffectedMagnetMarbleCounter < MarblesCurrentSpatialPositions.Length; AffectedMagnetMarbleCounter++)
				{
					if (MagnetMarbleCounter != AffectedMagnetMarbleCounter)
					{
						// The distance is divided by the source's Modifier, clamped to 0.0635..10.
						// A larger Modifier makes the source reach farther; for example, 0.4 apart
						// with Modifier 2 counts as 0.2.
						CurrentMarbleDistance = (Vector3.Distance(MarblesCurrentSpatialPositions[AffectedMagnetMarbleCounter], MarblesCurrentSpatialPositions[MagnetMarbleCounter]) * (1f / Mathf.Clamp(ActiveMarblesList[MagnetMarbleCounter].Modifier,0.0635f,10f)));

						if (CurrentMarbleDistance <= Persist.MagnetGameplay.MagneticForceRange && ActiveMarblesList[AffectedMagnetMarbleCounter].MagneticFieldActive == true)
						{
							// Inverse-square strength capped at MagneticForce, then multiplied by
							// MagneticForce again when applied. Example: a scaled distance of 0.2
							// gives 0.01 / 0.04 = 0.25; with MagneticForce 2 that stays 0.25 and
							// the applied force is 0.5.
							AppliedMagneticForce = Mathf.Clamp(((0.01f / Mathf.Pow(CurrentMarbleDistance, 2f))), 0f, Persist.MagnetGameplay.MagneticForce);
							
							// Equal polarity pushes the receiver away from the source; otherwise
							// the else branch pulls it toward the source.
							if (ActiveMarblesList[AffectedMagnetMarbleCounter].NegativePolarity == ActiveMarblesList[MagnetMarbleCounter].NegativePolarity)
							{
								ActiveMarblesList[AffectedMagnetMarbleCounter].RigidbodyMarble.AddForce((MarblesCurrentSpatialPositions[AffectedMagnetMarbleCounter] - MarblesCurrentSpatialPositions[MagnetMarbleCounter]).normalized * AppliedMagneticForce * Persist.MagnetGameplay.MagneticForce, ForceMode.Force);
							}
							else
							{
								ActiveMarblesList[AffectedMagnetMarbleCounter].RigidbodyMarble.AddForce((MarblesCurrentSpatialPositions[MagnetMarbleCounter] - MarblesCurrentSpatialPositions[AffectedMagnetMarbleCounter]).normalized * AppliedMagneticForce * Persist.MagnetGameplay.MagneticForce, ForceMode.Force);
							}
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// In colour-blind mode, moves the polarity indicators to follow marbles. While the table
	/// rotates every marble updates; while not aiming only marbles that are awake update, and
	/// nothing updates during aiming unless rotating.
	/// </summary>
	void RepositionColorBlindIndicators()
	{
		if (AimingStarted == false || Persist.MagnetGameplay.MagnetPlaygroundStartControl.MagnetRotationInput.Rotating == true)
		{
			if (Persist.MagnetGameplay.MagnetPlaygroundStartControl.ColorBlind == true)
			{
				for (int MagnetMarbleCounter = 0; MagnetMarbleCounter < ActiveMarblesList.Count; MagnetMarbleCounter++)
				{
					MagnetMarble CurrentMarble = ActiveMarblesList[MagnetMarbleCounter];

					if (Persist.MagnetGameplay.MagnetPlaygroundStartControl.MagnetRotationInput.Rotating == true)
					{
						CurrentMarble.PositionIndicator();
					}
					else
					{
						if (CurrentMarble.RigidbodyMarble.IsSleeping() == false)
						{
							CurrentMarble.PositionIndicator();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs the per-tick tutorial logic on Unity's fixed loop, separate from the manual physics
	/// stepping in Update.
	/// </summary>
	void FixedUpdate()
	{
		if (Persist.PhysicsAudio != null) Persist.PhysicsAudio.CleanUp();
		
		SphereShadowOffset();

		// After a shot, only the stillness poll runs; step gates resume once
		// MagnetStillnessTriggers has cleared ShotReleased.
		if (ShotReleased == true)
		{
			PassiveStillnessCheck();
			
			// Hides the shooting-power hint once per shot, right after release.
			if (ShootingPowerNotifier == true)
			{
				TutorialNotifierHolder.enabled = false;
				TutorialNotifierText.enabled = false;
				ShootingPowerNotifier = false;
			}
		}
		else
		{
			
			MagnetInstructionStageCheck();
			TutorialNotifierUpdate();
		}
	}

	/// <summary>
	/// Updates shadow size and the polarity switch effect for all six marbles, active or not, and
	/// then for the current shooter.
	/// </summary>
	void SphereShadowOffset()
	{
		for (int MagnetMarbleCounter = 0; MagnetMarbleCounter <= 5; MagnetMarbleCounter++)
		{
			MagnetMarble CurrentMarble = Persist.MagnetMarbleCollection[MagnetMarbleCounter];

			CurrentMarble.SphereShadow.OffsetShadowSize();
			
			Persist.MagnetGameplay.ProcessPolaritySwitchEffect(CurrentMarble);
		}
		
		Persist.MagnetGameplay.CurrentShooter.SphereShadow.OffsetShadowSize();
	}
	
	/// <summary>
	/// Each tick, tests the gate of the current step and calls the next step's method when it
	/// passes. The blocks run top to bottom without else, so a block without a return can let the
	/// next step's block run in the same call, using the delay result computed at the top. The
	/// information steps clear CloseInformationFlag to prevent that.
	/// </summary>
	void MagnetInstructionStageCheck()
	{
		// Computed once per call from the previous step's window. Example: step 3 sets DelayStart
		// to 10.0 and DelayDuration to 3, so this is true only once fixedTime exceeds 13.0.
		bool InstructionDelayPass = (Time.fixedTime - DelayStart) > DelayDuration;	
	
		// Hides the pointer while the player holds the shoot button.
		if (Persist.MagnetGameplay.BreakPowerButton.Charging == true)
		{
			InstructionPushPointer.gameObject.SetActive(false);
		}
		
		#region Instruction 0

		if (InstructionIndex == 0)
		{
			if (InstructionDelayPass == true)
			{
				MagnetInstruction1();
				return;
			}
		}

		#endregion

		#region Instruction 1

		if (InstructionIndex == 1)
		{
			// Waits until the shooter object is active before asking the player to place it.
			if (InstructionDelayPass == true && Persist.MagnetGameplay.CurrentShooter.gameObject.activeSelf == true)
			{
				MagnetInstruction2();
				return;
			}
		}

		#endregion

		#region Instruction 2

		if (InstructionIndex == 2)
		{
			// Passes when the shooter's shadow is within Tolerance (0.02) of the destination set
			// in MagnetInstruction2.
			if (InstructionDelayPass == true && Vector3.Distance(DestinationPositionHolder, Persist.MagnetGameplay.CurrentShooter.SphereShadow.transform.position) < Tolerance)
			{
				MagnetInstruction3(false);
				return;
			}
		}

		#endregion

		#region Instruction 3

		if (InstructionIndex == 3)
		{
			if (InstructionDelayPass == true && AimingStarted == false)
			{
				// Success needs both marbles of this exercise, 0 and 3, to be paired; otherwise
				// the exercise is set up again with the retry text.
				if (Persist.MagnetMarbleCollection[0].Paired > 0 && Persist.MagnetMarbleCollection[3].Paired > 0)
				{
					MagnetInstruction4();
					return;
				}
				else
				{
					MagnetInstruction3(true);
					return;
				}
			}
		}

		if (InstructionIndex == 4)
		{
			// Waits until the shooter's rigidbody has become kinematic before starting placement
			// step 5.
			if (InstructionDelayPass == true && Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.isKinematic == true)
			{
				MagnetInstruction5();
				return;
			}
		}

		#endregion

		#region Instruction 5

		if (InstructionIndex == 5)
		{
			if (InstructionDelayPass == true && Vector3.Distance(DestinationPositionHolder, Persist.MagnetGameplay.CurrentShooter.SphereShadow.transform.position) < Tolerance)
			{
				MagnetInstruction6();
				return;
			}
		}

		if (InstructionIndex == 6)
		{
			if (InstructionDelayPass == true)
			{
				// The helper's local yaw is folded into 0..180 so turning either way compares
				// equally. Example: 350 becomes 10 and 170 stays 170.
				float RotationDifference = Persist.MagnetGameplay.AimingHelper.localEulerAngles.y;
				
				if (RotationDifference > 180f)
				{
					RotationDifference = 360f - RotationDifference;
				}
				
				// Accepts a yaw within half a degree either side of the stored target; for a
				// target of 10, values between 9.5 and 10.5 pass.
				if (RotationDifference > (RotationAngleHolder - 0.5f) && RotationDifference < (RotationAngleHolder + 0.5f))
				{
					MagnetInstruction7(false);
					return;
				}
			}
		}

		#endregion

		#region Instruction 7

		if (InstructionIndex == 7)
		{
			if (InstructionDelayPass == true && AimingStarted == false)
			{
				// The angled shot succeeds when marbles 1 and 4 are both paired.
				if (Persist.MagnetMarbleCollection[1].Paired > 0 && Persist.MagnetMarbleCollection[4].Paired > 0)
				{
					MagnetInstruction8();
					return;
				}
				else
				{
					MagnetInstruction7(true);
					return;
				}
			}
		}

		#endregion

		#region Instruction 8

		if (InstructionIndex == 8)
		{
			// No return follows, so the step 9 block below can run in this same call if the
			// shooter is already kinematic.
			if (InstructionDelayPass == true && CloseInformationFlag == true)
			{
				MagnetInstruction9();
			}
		}

		if (InstructionIndex == 9)
		{
			if (InstructionDelayPass == true && Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.isKinematic == true)
			{
				MagnetInstruction10();
				return;
			}
		}

		if (InstructionIndex == 10)
		{
			if (InstructionDelayPass == true && Vector3.Distance(DestinationPositionHolder, Persist.MagnetGameplay.CurrentShooter.SphereShadow.transform.position) < Tolerance)
			{
				MagnetInstruction11();
				return;
			}
		}

		if (InstructionIndex == 11)
		{
			// Passes once the spin dot's local y has been dragged to -42.5 or below, the lower
			// part of the spin control.
			if (InstructionDelayPass == true && Persist.MagnetGameplay.ShooterContactPoint.Target.localPosition.y <= -42.5f)
			{
				MagnetInstruction12(false);
				return;
			}
		}

		#endregion

		#region Instruction 12

		if (InstructionIndex == 12)
		{
			if (InstructionDelayPass == true && AimingStarted == false)
			{
				// The spin shot succeeds when marbles 2 and 5 are both paired; success calls step
				// 13 with its normal, tip-showing path.
				if (Persist.MagnetMarbleCollection[2].Paired > 0 && Persist.MagnetMarbleCollection[5].Paired > 0)
				{
					MagnetInstruction13(true);
					return;
				}
				else
				{
					MagnetInstruction12(true);
					return;
				}
			}
		}

		if (InstructionIndex == 13)
		{
			if (InstructionDelayPass == true && CloseInformationFlag == true)
			{
				MagnetInstruction14();
			}
		}

		if (InstructionIndex == 14)
		{
			if (InstructionDelayPass == true && CloseInformationFlag == true)
			{
				MagnetInstruction15();
			}
		}
		
		if (InstructionIndex == 15)
		{
			if (InstructionDelayPass == true && CloseInformationFlag == true)
			{
				MagnetInstruction16();
			}
		}

		#endregion

		#region Instruction 16

		if (InstructionIndex == 16)
		{
			if (InstructionDelayPass == true && CloseInformationFlag == true)
			{
				MagnetInstruction17(false);
			}
		}
		
		if (InstructionIndex == 17)
		{
			if (InstructionDelayPass == true && AimingStarted == false)
			{
				// From the fourth setup on (HelperCount is incremented after each setup), the next
				// judgement passes regardless of the result. Otherwise marbles 0 to 3 must all be
				// paired.
				if (HelperCount >= 4 || (Persist.MagnetMarbleCollection[0].Paired > 0 && Persist.MagnetMarbleCollection[1].Paired > 0 && Persist.MagnetMarbleCollection[2].Paired > 0 && Persist.MagnetMarbleCollection[3].Paired > 0))
				{
					MagnetInstruction18();
					return;
				}
				else if (Persist.MagnetGameplay.RemainingShooters.ShootersCount == 0 || MarbleMarkedForRetrieval == true)
				{
					MagnetInstruction17(true);
					return;
				}
			}
		}
		
		if (InstructionIndex == 18)
		{
			// Has no delay gate and advances as soon as the player turns polarizing on with the
			// button shown in step 18.
			if (Persist.MagnetGameplay.CurrentShooter.Polarizing == true)
			{
				MagnetInstruction19(false);
			}
		}
		
		if (InstructionIndex == 19)
		{
			if (InstructionDelayPass == true && AimingStarted == false)
			{
				// Passes when either marble 4 or marble 5 is no longer negative after the shot.
				if (Persist.MagnetMarbleCollection[4].NegativePolarity == false || Persist.MagnetMarbleCollection[5].NegativePolarity == false)
				{
					MagnetInstruction20();
				}
				else
				{
					MagnetInstruction19(true);
				}
			}
		}
		
		if (InstructionIndex == 20)
		{
			if (InstructionDelayPass == true && CloseInformationFlag == true)
			{
				MagnetInstruction21();
			}
		}
		if (InstructionIndex == 21)
		{
			if (InstructionDelayPass == true && CloseInformationFlag == true)
			{
				MagnetInstruction22();
			}
		}
		
		#endregion
	}

	/// <summary>
	/// Puts the scene into tutorial state: disables normal gameplay, hides the UI the steps reveal
	/// one by one, deactivates all six marbles and starts step 0.
	/// </summary>
	void InitiateMagnetTutorial()
	{
		ActiveMarblesList = new List<MagnetMarble>();

		// Disabling the gameplay component leaves this component in sole charge of the physics and
		// input calls made in Update.
		Persist.MagnetGameplay.enabled = false;
		
		Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = false;
		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = false;
		Persist.MagnetGameplay.BreakPowerButton.PowerHaloImage.enabled = false;
		Persist.MagnetGameplay.ShooterContactPoint.Holder.enabled = false;
		Persist.MagnetGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = false;
		TutorialNotifierHolder.enabled = false;
		TutorialNotifierText.enabled = false;
		// Places the hint 250 canvas units above the shoot button, scaled by the canvas scale so
		// the offset matches the on-screen size.
		TutorialNotifierHolder.transform.position = Persist.MagnetGameplay.BreakPowerButton.transform.position + Persist.PlaygroundCanvas.transform.localScale.x * new Vector3(0f,250f);
		TutorialNotifierHolder.gameObject.SetActive(true);

		Persist.MagnetGameplay.RemainingShooters.ShootersIndicators[0].enabled = false;
		Persist.MagnetGameplay.RemainingShooters.ShootersIndicators[1].enabled = false;
		Persist.MagnetGameplay.RemainingShooters.ShootersIndicators[2].enabled = false;
		Persist.MagnetGameplay.RemainingShooters.ShootersIndicators[3].enabled = false;
		Persist.MagnetGameplay.MagnetPlaygroundStartControl.LevelIndicator.enabled = false;

		Persist.MagnetGameplay.PolarizingButton.MoustacheImage.enabled = false;
		
		Persist.MagnetPlaycircle.enabled = false;
		Persist.MagnetRotationDome.enabled = false;
		Persist.MagnetPlaycircle.RotatingPlaycircle = false;
		Persist.MagnetGameplay.CurrentShooter.Polarizing = false;
		Persist.MagnetGameplay.PolarizingButton.Toggle(false);

		
		
		DragHandImage.sprite = DragHandImageSprites[0];

		for (int MagnetMarbleCounter = 0; MagnetMarbleCounter <= 5; MagnetMarbleCounter++)
		{
			ToggleMagnetMarble(MagnetMarbleCounter, false);
		}
		
		MagnetInstruction0();
	}
	
	/// <summary>
	/// Restores marble placements and activates the first pair. It is also the point where
	/// MaxStepReached records how far the previous run got.
	/// </summary>
	void MagnetInstruction0()
	{
		MagnetMarble FirstMarble = Persist.MagnetMarbleCollection[0];

		FirstMarble.RigidbodyMarble.Sleep();
		
		FirstMarble.transform.SetPositionAndRotation(StartingMagnetPositions[0], Quaternion.Euler(StartingMagnetRotations[0]));
		Persist.MagnetMarbleCollection[1].transform.SetPositionAndRotation(StartingMagnetPositions[1], Quaternion.Euler(StartingMagnetRotations[1]));
		Persist.MagnetMarbleCollection[2].transform.SetPositionAndRotation(StartingMagnetPositions[2], Quaternion.Euler(StartingMagnetRotations[2]));
		Persist.MagnetMarbleCollection[3].transform.SetPositionAndRotation(StartingMagnetPositions[3], Quaternion.Euler(StartingMagnetRotations[3]));
		Persist.MagnetMarbleCollection[4].transform.SetPositionAndRotation(StartingMagnetPositions[4], Quaternion.Euler(StartingMagnetRotations[4]));
		Persist.MagnetMarbleCollection[5].transform.SetPositionAndRotation(StartingMagnetPositions[5], Quaternion.Euler(StartingMagnetRotations[5]));

		// Runs before InstructionIndex is overwritten, so a restart from step 17 stores 17, and
		// step events up to 17 are not sent again.
		if (InstructionIndex > MaxStepReached) MaxStepReached = InstructionIndex;
		
		InstructionIndex = 0;
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
		
		Persist.MagnetGameplay.BallButton.gameObject.SetActive(true);
		InstructionPushPointer.gameObject.SetActive(false);
		
		ToggleMagnetMarble(0, true);
		ToggleMagnetMarble(3, true);
	}
	
	void MagnetInstruction1()
	{
		InstructionIndex = 1;

		// Step 1's start event fires only on a first pass through an unfinished tutorial, using
		// the MaxStepReached rule.
		if (InstructionIndex >= MaxStepReached && TutorialUnfinished == true) 
		{
			AnalyticsComponent.SendTutorialStartEvent("Magnet");
		}
		
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;

		Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = true;

		Persist.MagnetRotationDome.enabled = false;
		Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.isKinematic = false;
		InstructionText.BackgroundControlInput.InitiateSoundSkip = true;

		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = false;
		InstructionPushPointer.transform.eulerAngles = Vector3.zero;
		// Places the pointer 150 canvas units to the right of the ball button, scaled by the
		// canvas scale.
		InstructionPushPointer.position = Persist.MagnetGameplay.BallButton.transform.position + new Vector3(Persist.PlaygroundCanvas.transform.localScale.x * 150f, 0f);
		
		// Either a simple prompt with the pointer, or a yes/no card. "Yes" jumps straight to step
		// 13 without its tip; "No" starts aiming and reveals the ball button and pointer.
		if (SharedFunctions.TutorialCheck("") == true)
		{
			InstructionPushPointer.gameObject.SetActive(true);
			Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = true;
			
			InstructionText.InitiateTutorialInstruction("Welcome to the Magnet mode tutorial!\n\nPress the ball button to start.", 0);
		}
		else
		{
			InstructionPushPointer.gameObject.SetActive(false);
			Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = false;
			InstructionText.InitiateBooleanChoice("Welcome to the Magnet mode tutorial!\n\nIt seems that you have already played a tutorial for one of the other game modes.\n\nWould you like to skip the basic shooting training?", 1,
				new InputWindowButton() {ButtonText = "Yes, skip!", ButtonColor = Color.yellow, ButtonAction = () => { SkipDone = true; MagnetInstruction13(false); } },
				new InputWindowButton() {ButtonText = "No, teach me!", ButtonColor = Color.red, ButtonAction = () => { Persist.MagnetGameplay.StartAiming(); Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = true; InstructionPushPointer.gameObject.SetActive(true); } }
			);
		}
	}
	
	/// <summary>
	/// Asks the player to drag the shooter to a spot on the line from the table centre through
	/// marble 0, and shows the arrow indicator with the drag-hand animation.
	/// </summary>
	void MagnetInstruction2()
	{
		InstructionIndex = 2;
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;

		if (Persist.PhysicsAudio != null) Persist.PhysicsAudio.BallCollisionSoundsEnabled = true;

		InstructionPushPointer.gameObject.SetActive(false);
		InstructionText.InitiateTutorialInstruction("Let's start with shooting basics!\n\nMove the cue ball to this position by dragging outside of the green circle.", 0);
		
		Vector2 TempMarbleSpawnPosition = new Vector2(Persist.MagnetMarbleCollection[0].SphereShadow.transform.position.x, Persist.MagnetMarbleCollection[0].SphereShadow.transform.position.z);
		// Direction from the table centre to marble 0's shadow in the XZ plane. The indicator sits
		// at radius 1.305 and the target at 1.605. Example: a shadow at x 0.577, z -0.33 gives the
		// target at about x 1.393, z -0.797.
		Vector2 TempTargetMarblePositonRotated = ((TempMarbleSpawnPosition - Vector2.zero).normalized * 1.305f);

		Vector3 TempPositionHolder = new Vector3(TempTargetMarblePositonRotated.x, Persist.MagnetMarbleCollection[0].SphereShadow.transform.position.y, TempTargetMarblePositonRotated.y);
		PositionIndicator.transform.position = TempPositionHolder;

		TempTargetMarblePositonRotated = ((TempMarbleSpawnPosition - Vector2.zero).normalized * 1.605f);
		TempPositionHolder = new Vector3(TempTargetMarblePositonRotated.x, Persist.MagnetMarbleCollection[0].SphereShadow.transform.position.y, TempTargetMarblePositonRotated.y);
		DestinationPositionHolder = TempPositionHolder;
		// LookAt aims the indicator at the target, and the extra 90° about local X turns it to lie
		// along the table toward that point.
		PositionIndicator.transform.LookAt(TempPositionHolder);
		PositionIndicator.transform.Rotate(new Vector3(90f, 0f, 0f),Space.Self);

		PositionIndicator.SetActive(true);
		DragHandHolder.gameObject.SetActive(true);
		DragHandHolder.SetInteger("Stage", 0);

		Persist.MagnetRotationDome.enabled = true;
		Persist.MagnetRotationDome.Rotating = false;
	}
	
	/// <summary>
	/// Arms the first power shot; Reset only changes the wording. Marbles 0 and 3 go back to their
	/// start positions, so a retry starts from the same layout.
	/// </summary>
	void MagnetInstruction3(bool Reset)
	{
		Persist.MagnetMarbleCollection[0].RigidbodyMarble.Sleep();
		Persist.MagnetMarbleCollection[0].RigidbodyMarble.position = StartingMagnetPositions[0];
		Persist.MagnetMarbleCollection[3].RigidbodyMarble.Sleep();
		Persist.MagnetMarbleCollection[3].RigidbodyMarble.position = StartingMagnetPositions[3];
		
		Persist.MagnetGameplay.StartShooterPlacement();
		InstructionIndex = 3;
		
		DelayStart = Time.fixedTime;
		// The three-second window stops the result gate of step 3 from judging before the shot has
		// had time to settle.
		DelayDuration = 3f;
		
		Persist.MagnetRotationDome.enabled = false;
		Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = false;

		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = true;
		Persist.MagnetGameplay.BreakPowerButton.PowerHaloImage.enabled = true;

		if (Reset == true)
		{
			InstructionText.InitiateTutorialInstruction("No worries, try again!\n\nPress the shoot button and hold it.\n\nFollow the text cues to get the right amount of power.", 0);
		}
		else
		{
			InstructionText.InitiateTutorialInstruction("Press the shoot button and hold.\n\nRelease when you have generated enough power to send the blue ball near the red ball.", 0);
		}

		PositionIndicator.SetActive(false);
		DragHandHolder.gameObject.SetActive(false);
		InstructionPushPointer.gameObject.SetActive(true);
		
		// Starting true lets the first hint update rewrite "Hold!" when the charge is still below
		// the window.
		ReleaseFlag = true;
		Persist.MagnetGameplay.CurrentShooter.MarkedForRetrieval = true;
		
		StartTutorialNotifier();
		
		// The hint reads "Release!" while the charge is between 0.4 and 1.
		ShootingPowerReleaseValueLower = 0.4f;
		ShootingPowerReleaseValueHigher = 1f;

		AimingStarted = true;
	}
	
	/// <summary>
	/// Reveals the ball button so the shooter can be retrieved, and adds marbles 1 and 4 for the
	/// angled shot.
	/// </summary>
	void MagnetInstruction4()
	{
		InstructionIndex = 4;
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
		
		Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = true;

		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = false;
		Persist.MagnetGameplay.BreakPowerButton.PowerHaloImage.enabled = false;
		InstructionPushPointer.gameObject.SetActive(true);
		InstructionText.InitiateTutorialInstruction("Great shot! Let's try shooting at an angle for the next one.\n\nRetrieve the cue ball by pressing the ball button.", 0);
		
		Persist.MagnetRotationDome.enabled = false;

		ToggleMagnetMarble(1, true);
		ToggleMagnetMarble(4, true);
	}
	
	/// <summary>
	/// Sets a placement target like step 2, but for marble 1 and with the direction turned by -20
	/// degrees. It keeps the delay window from step 4.
	/// </summary>
	void MagnetInstruction5()
	{
		InstructionIndex = 5;

		InstructionPushPointer.gameObject.SetActive(false);
		InstructionText.InitiateTutorialInstruction("Now move the cue ball to this position.", 0);

		Persist.MagnetGameplay.StartShooterPlacement();

		Vector2 TempMarbleSpawnPosition = new Vector2(Persist.MagnetMarbleCollection[1].SphereShadow.transform.position.x, Persist.MagnetMarbleCollection[1].SphereShadow.transform.position.z);
		// Euler (0, 0, -20) rotates the 2D direction 20 degrees clockwise in the XZ plane; the
		// Vector2 is widened to a Vector3 for the rotation and narrowed back.
		Vector2 TempTargetMarblePositonRotated = Quaternion.Euler(new Vector3(0, 0, -20)) * ((TempMarbleSpawnPosition - Vector2.zero).normalized * 1.305f);
		Vector3 TempPositionHolder = new Vector3(TempTargetMarblePositonRotated.x, Persist.MagnetMarbleCollection[1].SphereShadow.transform.position.y, TempTargetMarblePositonRotated.y);
		PositionIndicator.transform.position = TempPositionHolder;

		TempTargetMarblePositonRotated = Quaternion.Euler(new Vector3(0, 0, -20)) * ((TempMarbleSpawnPosition - Vector2.zero).normalized * 1.605f);
		TempPositionHolder = new Vector3(TempTargetMarblePositonRotated.x, Persist.MagnetMarbleCollection[1].SphereShadow.transform.position.y, TempTargetMarblePositonRotated.y);
		DestinationPositionHolder = TempPositionHolder;
		PositionIndicator.transform.LookAt(TempPositionHolder);
		PositionIndicator.transform.Rotate(new Vector3(90f, 0f, 0f),Space.Self);
		PositionIndicator.SetActive(true);

		MarblePositionHolder = Persist.MagnetMarbleCollection[1].RigidbodyMarble.position;
		
		Persist.MagnetRotationDome.enabled = true;
		Persist.MagnetRotationDome.Rotating = false;
		DragHandHolder.gameObject.SetActive(true);
		DragHandHolder.SetInteger("Stage",2);
	}
	
	/// <summary>
	/// Teaches aiming: stores as DestinationPositionHolder a point MaxExtend along the line from
	/// the shooter toward marble 1, and derives the yaw that step 6 must match.
	/// </summary>
	void MagnetInstruction6()
	{
		Persist.MagnetGameplay.StartShooterPlacement();
		InstructionIndex = 6;
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
		
		Persist.MagnetRotationDome.enabled = false;
		
		Persist.MagnetPlaycircle.RotatingPlaycircle = false;
		Persist.MagnetPlaycircle.enabled = true;
		
		Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = false;

		DragHandImage.sprite = DragHandImageSprites[1];
		
		InstructionText.InitiateTutorialInstruction("The gray line in front of the cue ball shows the shooting direction.\n\nDrag on the green circle until the gray line points at the red ball.", 0);

		Vector2 TempVectorHolder = (new Vector2(Persist.MagnetMarbleCollection[1].RigidbodyMarble.position.x, Persist.MagnetMarbleCollection[1].RigidbodyMarble.position.z) - new Vector2(Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.position.x, Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.position.z)).normalized;
		DestinationPositionHolder = Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.position + new Vector3(TempVectorHolder.x, 0, TempVectorHolder.y) * Persist.MagnetGameplay.AngleControlInput.MaxExtend;
		// The indicator is shifted sideways by 0.11 along the perpendicular of the aim line and
		// nudged by a fixed offset, so it sits beside the target point rather than on it.
		PositionIndicator.transform.position = DestinationPositionHolder + Vector3.Cross(new Vector3(TempVectorHolder.x, 0, TempVectorHolder.y), Vector3.up) * -0.11f - new Vector3(0.05f, 0, 0.03f);
		PositionIndicator.transform.LookAt(DestinationPositionHolder);
		PositionIndicator.transform.Rotate(new Vector3(90f, 0f, 0f),Space.Self);
		PositionIndicator.SetActive(true);

		// Unsigned angle between the line from the shooter to the table centre and the line to the
		// target. The step 6 gate compares the helper's folded yaw against it.
		RotationAngleHolder = Mathf.Abs(Vector3.SignedAngle(new Vector3(0, DestinationPositionHolder.y, 0) - Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.position,DestinationPositionHolder - Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.position, Vector3.up));
		DragHandHolder.gameObject.SetActive(true);
		DragHandHolder.SetInteger("Stage",3);
	}
	
	/// <summary>
	/// Arms the angled shot. On a retry the destination from step 6 is kept; the first time it is
	/// recomputed from marble 1's start position. The aiming helper is then turned to face it.
	/// </summary>
	void MagnetInstruction7(bool Reset)
	{
		InstructionIndex = 7;
		
		Persist.MagnetMarbleCollection[1].RigidbodyMarble.Sleep();
		Persist.MagnetMarbleCollection[1].RigidbodyMarble.position = StartingMagnetPositions[1];
		Persist.MagnetMarbleCollection[4].RigidbodyMarble.Sleep();
		Persist.MagnetMarbleCollection[4].RigidbodyMarble.position = StartingMagnetPositions[4];

		Persist.MagnetGameplay.StartShooterPlacement();
		DragHandImage.sprite = DragHandImageSprites[0];
		
		Vector2 TempVectorHolder = (new Vector2(Persist.MagnetMarbleCollection[1].RigidbodyMarble.position.x, Persist.MagnetMarbleCollection[1].RigidbodyMarble.position.z) - new Vector2(Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.position.x, Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.position.z)).normalized;

		if (Reset == true)
		{
			InstructionText.InitiateTutorialInstruction("No worries, try shooting again!", 0);
		}
		else
		{
			DestinationPositionHolder = Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.position + new Vector3(TempVectorHolder.x, 0, TempVectorHolder.y) * Persist.MagnetGameplay.AngleControlInput.MaxExtend;
			
			InstructionText.InitiateTutorialInstruction("Now shoot to send the red ball near the blue one!", 0);
		}

		DragHandHolder.gameObject.SetActive(false);
		PositionIndicator.SetActive(false);
		
		Persist.MagnetRotationDome.enabled = false;
		Persist.MagnetPlaycircle.enabled = false;

		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = true;
		Persist.MagnetGameplay.BreakPowerButton.PowerHaloImage.enabled = true;
		
		// Turning the helper directly puts the aim back on the target after a failed shot, without
		// repeating step 6.
		Persist.MagnetGameplay.AimingHelper.LookAt(DestinationPositionHolder);
		Persist.MagnetGameplay.CurrentShooter.MarkedForRetrieval = true;
		
		StartTutorialNotifier();
		
		// The release window for this shot is 0.45 to 1.
		ShootingPowerReleaseValueLower = 0.45f;
		ShootingPowerReleaseValueHigher = 1f;

		InstructionPushPointer.gameObject.SetActive(true);
		AimingStarted = true;
	}
	
	/// <summary>
	/// Information card only; the Got it button sets the flag that the step 8 gate waits for.
	/// </summary>
	void MagnetInstruction8()
	{
		InstructionIndex = 8;
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
		CloseInformationFlag = false;

		InstructionText.InitiateTutorialInstruction("Excellent shot! Just remember:\n\n- Drag outside the green circle to change the cue ball's position\n\n- Drag inside the green circle to change the shooting direction", 0, new InputWindowButton() { ButtonText = "Got it!", ButtonAction = () =>
		{
			CloseInformationFlag = true;
		}});
	}
	
	/// <summary>
	/// Reveals the ball button for retrieval and adds marbles 2 and 5 for the spin-shot exercise.
	/// </summary>
	void MagnetInstruction9()
	{
		InstructionIndex = 9;
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
		
		Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = true;

		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = false;
		Persist.MagnetGameplay.BreakPowerButton.PowerHaloImage.enabled = false;
		InstructionPushPointer.gameObject.SetActive(true);
		
		InstructionText.InitiateTutorialInstruction("Another important shooting technique in this game are spin shots.\n\nSpin shots are an excellent way to control the cue ball's final resting position and avoid fouls.\n\nRetrieve the ball and let's try it!", 0);
		
		Persist.MagnetRotationDome.enabled = false;

		ToggleMagnetMarble(2, true);
		ToggleMagnetMarble(5, true);
	}
	
	void MagnetInstruction10()
	{
		InstructionIndex = 10;

		DelayStart = Time.fixedTime;
		DelayDuration = 0f;

		InstructionPushPointer.gameObject.SetActive(false);
		InstructionText.InitiateTutorialInstruction("Move the cue ball to this position by dragging outside of the green circle.", 0);

		Vector2 TempMarbleSpawnPosition = new Vector2(Persist.MagnetMarbleCollection[2].SphereShadow.transform.position.x,Persist.MagnetMarbleCollection[2].SphereShadow.transform.position.z);
		// Same construction as step 2, but for marble 2 and turned by -1 degree, so the target is
		// just off the straight line from the centre.
		Vector2 TempTargetMarblePositonRotated = (Quaternion.Euler(0, 0, -1) * ((TempMarbleSpawnPosition - Vector2.zero).normalized * 1.305f));
		Vector3 TempPositionHolder = new Vector3(TempTargetMarblePositonRotated.x, Persist.MagnetMarbleCollection[2].SphereShadow.transform.position.y, TempTargetMarblePositonRotated.y);
		PositionIndicator.transform.position = TempPositionHolder;

		TempTargetMarblePositonRotated = (Quaternion.Euler(0, 0, -1) * ((TempMarbleSpawnPosition - Vector2.zero).normalized * 1.605f));
		TempPositionHolder = new Vector3(TempTargetMarblePositonRotated.x, Persist.MagnetMarbleCollection[2].SphereShadow.transform.position.y, TempTargetMarblePositonRotated.y);
		DestinationPositionHolder = TempPositionHolder;
		PositionIndicator.transform.LookAt(TempPositionHolder);
		PositionIndicator.transform.Rotate(new Vector3(90f, 0f, 0f), Space.Self);
		PositionIndicator.SetActive(true);

		MarblePositionHolder = Persist.MagnetMarbleCollection[2].RigidbodyMarble.position;
		DragHandHolder.gameObject.SetActive(true);
		DragHandHolder.SetInteger("Stage", 0);
		
		Persist.MagnetRotationDome.enabled = true;
	}
	
	/// <summary>
	/// Shows the spin control and points at it. Marbles 2 and 5 go back to their start positions,
	/// and the shoot button stays hidden until spin has been set.
	/// </summary>
	void MagnetInstruction11()
	{
		Quaternion InstructionPushPointerOrientation = InstructionPushPointer.transform.rotation;
		
		InstructionIndex = 11;
		
		Persist.MagnetMarbleCollection[2].RigidbodyMarble.Sleep();
		Persist.MagnetMarbleCollection[2].RigidbodyMarble.position = StartingMagnetPositions[2];
		Persist.MagnetMarbleCollection[5].RigidbodyMarble.Sleep();
		Persist.MagnetMarbleCollection[5].RigidbodyMarble.position = StartingMagnetPositions[5];
		
		Persist.MagnetGameplay.StartShooterPlacement();
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
		
		Persist.MagnetRotationDome.enabled = false;
		Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = false;

		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = false;
		Persist.MagnetGameplay.BreakPowerButton.PowerHaloImage.enabled = false;

		InstructionText.InitiateTutorialInstruction("Here you can adjust the type of spin you give to the cue ball by moving the red dot.\n\nGive your next shot a backward spin by dragging the red dot to the white hexagon's lower part.", 0);
		
		
		PositionIndicator.SetActive(false);
		DragHandHolder.gameObject.SetActive(false);
			
		Persist.MagnetGameplay.ShooterContactPoint.Holder.enabled = true;
		Persist.MagnetGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = true;
		InstructionPushPointerOrientation.eulerAngles = new Vector3(0, 180f, 0);
		InstructionPushPointer.gameObject.SetActive(true);
		// The pointer is placed left of the spin control by its width plus 35 units, and turned
		// 180° about Y to face right.
		InstructionPushPointer.SetPositionAndRotation(Persist.MagnetGameplay.ShooterContactPoint.Holder.transform.position + (new Vector3(-Persist.MagnetGameplay.ShooterContactPoint.Holder.rectTransform.sizeDelta.x - 35f, 0,0) * Persist.PlaygroundCanvas.transform.localScale.x),InstructionPushPointerOrientation);
	}
	
	/// <summary>
	/// Arms the spin shot. The spin dot is forced to y -42.5; on the first pass x keeps the
	/// player's value, clamped to -140..-60, and on a retry it is centred at -100.
	/// </summary>
	void MagnetInstruction12(bool Reset)
	{
		InstructionIndex = 12;
		float ClampedLocalXPosition;
		// Read before any change so the player's own spin dot position can be reused below.
		Vector3 LocalPositionHolder = Persist.MagnetGameplay.ShooterContactPoint.Target.localPosition;

		Persist.MagnetMarbleCollection[2].RigidbodyMarble.Sleep();
		Persist.MagnetMarbleCollection[2].RigidbodyMarble.position = StartingMagnetPositions[2];
		Persist.MagnetMarbleCollection[2].RigidbodyMarble.isKinematic = false;
		Persist.MagnetMarbleCollection[2].SphereShadow.gameObject.SetActive(true);
		Persist.MagnetMarbleCollection[5].RigidbodyMarble.Sleep();
		Persist.MagnetMarbleCollection[5].RigidbodyMarble.position = StartingMagnetPositions[5];
		Persist.MagnetMarbleCollection[5].RigidbodyMarble.isKinematic = false;
		Persist.MagnetMarbleCollection[5].SphereShadow.gameObject.SetActive(true);

		Persist.MagnetGameplay.StartShooterPlacement();
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;

		if (Reset == true)
		{
			InstructionText.InitiateTutorialInstruction("No worries, try shooting again!", 0);
		}
		else
		{
			InstructionText.InitiateTutorialInstruction("Now shoot!", 0);
		}

		DragHandHolder.gameObject.SetActive(false);
		PositionIndicator.SetActive(false);

		InstructionPushPointer.gameObject.SetActive(false);
		
		Persist.MagnetRotationDome.enabled = false;
		Persist.MagnetPlaycircle.enabled = false;

		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = true;
		Persist.MagnetGameplay.BreakPowerButton.PowerHaloImage.enabled = true;

		Persist.MagnetGameplay.CurrentShooter.MarkedForRetrieval = true;

		Persist.MagnetGameplay.ShooterContactPoint.Target.localPosition = LocalPositionHolder;
		
		TutorialNotifierHolder.enabled = true;
		TutorialNotifierText.enabled = true;
		
		ClampedLocalXPosition = Mathf.Clamp(LocalPositionHolder.x, -140f, -60f);

		if (Reset == false)
		{
			Persist.MagnetGameplay.ShooterContactPoint.Target.localPosition = new Vector3(ClampedLocalXPosition, -42.5f, LocalPositionHolder.z);
		}
		else
		{
			Persist.MagnetGameplay.ShooterContactPoint.Target.localPosition = new Vector3(-100f, -42.5f, LocalPositionHolder.z);
		}
		
		ShootingPowerReleaseValueLower = 0.7f;
		ShootingPowerReleaseValueHigher = 1f;
		
		// A dot far from -100 narrows the release window. Example: x -130 clamps to -130, which is
		// below -120, so the upper bound becomes 0.95 on the first pass only.
		if (ClampedLocalXPosition < -120f || ClampedLocalXPosition > -80f)
		{
			if (Reset == false)
			{
				ShootingPowerReleaseValueHigher = 0.95f;
			}
		}
		
		StartTutorialNotifier();
		
		AimingStarted = true;
	}
	
	/// <summary>
	/// Normal shows the expert tip, which leads to the magnetism card when closed. The skip path
	/// from step 1 passes false and goes straight to the magnetism card.
	/// </summary>
	void MagnetInstruction13(bool Normal)
	{
		CloseInformationFlag = false;
		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = true;
		Persist.MagnetGameplay.ShooterContactPoint.Holder.enabled = true;
		Persist.MagnetGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = true;
		ShootingPowerNotifier = false;

		if (Normal == true)
		{
			InstructionText.InitiateTutorialInstruction("Well done!\n\nExpert Tip - you can also specify shooting power by dragging outside the shoot Button.\n\nYou can also check out the keyboard shortcuts by pressing F1.", 0, new InputWindowButton() { ButtonText = "Got it!", ButtonAction = () =>
			{
				MagnetInstruction13Helper();
			}});
		}
		else
		{
			MagnetInstruction13Helper();
		}
		
		// Set after the card is shown; the flag stays false until the magnetism card's Okay button
		// is pressed.
		InstructionIndex = 13;

		if (Persist.PhysicsAudio != null) Persist.PhysicsAudio.BallCollisionSoundsEnabled = true;
		
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
	}

	void MagnetInstruction13Helper()
	{
		InstructionText.InitiateTutorialInstruction("The balls in this game mode have magnetic properties.\n\nThe red balls have positive polarity, while the blues balls have a negative polarity.\n\nBalls of the same polarity repel each other, while opposites attract.", 0, new InputWindowButton() { ButtonText = "Okay", ButtonAction = () =>
		{
			CloseInformationFlag = true;
		}});
	}

	/// <summary>
	/// Explains the win condition; its button sets the flag that the step 14 gate waits for.
	/// </summary>
	void MagnetInstruction14()
	{
		CloseInformationFlag = false;
		InstructionIndex = 14;
		
		InstructionText.InitiateTutorialInstruction("You win in Magnet mode when each ball ends up paired with a ball of the opposite polarity.\n\nTo achieve this, you have to take shots to displace the balls so that all of them get coupled.", 0, new InputWindowButton() { ButtonText = "Understood", ButtonAction = () =>
		{
			CloseInformationFlag = true;
		}});
		
		if (Persist.PhysicsAudio != null) Persist.PhysicsAudio.BallCollisionSoundsEnabled = true;

		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
	}
	
	/// <summary>
	/// Explains shot limits. The count is set to 2 and refreshed with a zero increment before the
	/// four indicators are shown.
	/// </summary>
	void MagnetInstruction15()
	{
		Quaternion InstructionPushPointerOrientation = InstructionPushPointer.transform.rotation;
		
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
		CloseInformationFlag = false;
		
		InstructionIndex = 15;
		Persist.MagnetGameplay.RemainingShooters.ShootersCount = 2f;
		Persist.MagnetGameplay.RemainingShooters.IncrementShooters(0f);
		Persist.MagnetGameplay.RemainingShooters.ShootersIndicators[0].enabled = true;
		Persist.MagnetGameplay.RemainingShooters.ShootersIndicators[1].enabled = true;
		Persist.MagnetGameplay.RemainingShooters.ShootersIndicators[2].enabled = true;
		Persist.MagnetGameplay.RemainingShooters.ShootersIndicators[3].enabled = true;
		
		
		InstructionText.InitiateTutorialInstruction("You can only take a limited number shots to achieve victory.\n\nThis indicator shows how many shots you have left.\n\nIf you took all your shots, but failed to pair all balls, you lose.", 0, new InputWindowButton() { ButtonText = "Got it!", ButtonAction = () =>
		{
			CloseInformationFlag = true;
		}});

		InstructionPushPointerOrientation.eulerAngles = new Vector3(0, 0, 0);
		InstructionPushPointer.gameObject.SetActive(true);
		// Points at indicator 2 from its left edge, half its width away, scaled to canvas size.
		InstructionPushPointer.SetPositionAndRotation(Persist.MagnetGameplay.RemainingShooters.ShootersIndicators[2].transform.position + (new Vector3(-Persist.MagnetGameplay.RemainingShooters.ShootersIndicators[2].rectTransform.sizeDelta.x / 2f, 0,0) * Persist.PlaygroundCanvas.transform.localScale.x),InstructionPushPointerOrientation);

		if (Persist.PhysicsAudio != null) Persist.PhysicsAudio.BallCollisionSoundsEnabled = true;
	}
	
	/// <summary>
	/// Resets HelperCount before the first pairing attempt, so the step 17 retry logic counts from
	/// zero.
	/// </summary>
	void MagnetInstruction16()
	{
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
		
		InstructionIndex = 16;
		HelperCount = 0;
		CloseInformationFlag = false;

		InstructionText.InitiateTutorialInstruction("Beware: if a magnet ball ends up outside the green circle, you will lose immediately!\n\nEnough talk - let's shoot some balls to see how it works in practice!", 0, new InputWindowButton() { ButtonText = "Let's do it!", ButtonAction = () =>
		{
			CloseInformationFlag = true;
		}});

		InstructionPushPointer.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Sets up the pairing test with marbles 0 to 3. The first two setups give two shots; from the
	/// third setup on, marble 3 is placed near marble 2 and only one shot is given.
	/// </summary>
	void MagnetInstruction17(bool Reset)
	{
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
		
		
		// Sent only on the first setup, not on retries, and only on a first pass through an
		// unfinished tutorial.
		if (Reset == false && InstructionIndex >= MaxStepReached && TutorialUnfinished == true) 
		{
			AnalyticsComponent.SendTutorialTestStartedEvent("Magnet");
		}
		
		InstructionIndex = 17;
		AimingStarted = true;
		CloseInformationFlag = false;

		Persist.MagnetGameplay.StartAiming();

		if (Reset == true)
		{
			InstructionText.InitiateTutorialInstruction("No worries, try again!", 0);
		}
		else
		{
			InstructionText.InitiateTutorialInstruction("Try to pair each magnet ball on the table with one or more balls of the opposite polarity.\n\nYou will have two shots to achieve this.", 0);
		}
		
		ToggleMagnetMarble(0, true);
		Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = true;
		Persist.MagnetMarbleCollection[0].RigidbodyMarble.position = new Vector3(-0.016f, 0.0635f, 0.047f);
		Persist.MagnetMarbleCollection[0].NegativePolarity = true;
		Persist.MagnetMarbleCollection[0].ChangePolarityIndicator();

		ToggleMagnetMarble(1, true);
		Persist.MagnetMarbleCollection[1].RigidbodyMarble.position = new Vector3(0.555f, 0.0635f, -0.677f);
		Persist.MagnetMarbleCollection[1].NegativePolarity = false;
		Persist.MagnetMarbleCollection[1].ChangePolarityIndicator();

		ToggleMagnetMarble(2, true);
		Persist.MagnetMarbleCollection[2].NegativePolarity = false;
		Persist.MagnetMarbleCollection[2].ChangePolarityIndicator();

		ToggleMagnetMarble(3, true);
		Persist.MagnetMarbleCollection[3].NegativePolarity = true;
		Persist.MagnetMarbleCollection[3].ChangePolarityIndicator();

		// HelperCount is read before the increment at the end, so setups one and two (counts 0 and
		// 1) use the harder layout.
		if (HelperCount < 2)
		{
			Persist.MagnetMarbleCollection[2].RigidbodyMarble.position = new Vector3(-0.684f, 0.0635f, -0.01f);
			Persist.MagnetMarbleCollection[3].RigidbodyMarble.position = new Vector3(-0.098f, 0.0635f, -0.754f);
			Persist.MagnetGameplay.RemainingShooters.ShootersCount = 2;
		}
		else
		{
			Persist.MagnetMarbleCollection[2].RigidbodyMarble.position = new Vector3(-0.684f, 0.0635f, -0.01f);
			Persist.MagnetMarbleCollection[3].RigidbodyMarble.position = new Vector3(-0.5f, 0.0635f, -0.02f);
			Persist.MagnetGameplay.RemainingShooters.ShootersCount = 1f;
		}

		ToggleMagnetMarble(4, false);
		ToggleMagnetMarble(5, false);
		
		// Applies the shot count set just above.
		Persist.MagnetGameplay.RemainingShooters.IncrementShooters(0f);

		Persist.MagnetPlaycircle.RotatingPlaycircle = false;
		Persist.MagnetRotationDome.Rotating = false;

		Persist.MagnetPlaycircle.enabled = true;
		Persist.MagnetRotationDome.enabled = true;
		
		// Cleared so that a marble that left the table in a previous attempt does not trigger an
		// immediate retry.
		MarbleMarkedForRetrieval = false;

		HelperCount++;
	}
	
	/// <summary>
	/// Passes the test, reporting HelperCount as the number of setups. It then introduces the
	/// polarity switch, moving to marbles 4 and 5 and deactivating 0 to 3.
	/// </summary>
	void MagnetInstruction18()
	{
		Quaternion InstructionPushPointerOrientation = InstructionPushPointer.transform.rotation;
		
		Persist.MagnetGameplay.StartAiming();
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;

		if (InstructionIndex >= MaxStepReached && TutorialUnfinished == true) 
		{
			AnalyticsComponent.SendTutorialTestPassedEvent("Magnet", 1, HelperCount);
		}

		InstructionIndex = 18;
		InstructionText.InitiateTutorialInstruction("Well done! One final thing you need to know about is the Polarity Switch button.\n\nIf activated, every ball hit by the cue ball will revert its polarity.\n\nPress the Polarity Switch button and let's try it!", 0);
		CloseInformationFlag = false;

		InstructionPushPointerOrientation.eulerAngles = new Vector3(0, 180f, 0);

		Persist.MagnetGameplay.PolarizingButton.enabled = true;
		Persist.MagnetGameplay.PolarizingButton.MoustacheImage.enabled = true;
		InstructionPushPointer.gameObject.SetActive(true);
		// The pointer sits left of the switch button by half its image width plus 55 units, facing
		// right.
		InstructionPushPointer.transform.SetPositionAndRotation(Persist.MagnetGameplay.PolarizingButton.transform.position - (new Vector3(Persist.MagnetGameplay.PolarizingButton.MoustacheImage.rectTransform.sizeDelta.x / 2f + 55f, 0, 0) * Persist.PlaygroundCanvas.transform.localScale.x), InstructionPushPointerOrientation);

		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = false;
		Persist.MagnetGameplay.ShooterContactPoint.Holder.enabled = false;
		Persist.MagnetGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = false;

		ToggleMagnetMarble(4, true);
		Persist.MagnetMarbleCollection[4].RigidbodyMarble.position = new Vector3(-0.225f, 0.0635f, -0.92f);
		ToggleMagnetMarble(5, true);
		Persist.MagnetMarbleCollection[5].RigidbodyMarble.position = new Vector3(-0.706f, 0.0635f, -0.35f);
		Persist.MagnetMarbleCollection[5].NegativePolarity = true;
		Persist.MagnetMarbleCollection[5].ChangePolarityIndicator();

		ToggleMagnetMarble(0, false);
		ToggleMagnetMarble(1, false);
		ToggleMagnetMarble(2, false);
		ToggleMagnetMarble(3, false);
	}

	/// <summary>
	/// Forces polarizing on and disables the switch so it cannot be turned off, then arms a shot;
	/// Reset only changes the wording.
	/// </summary>
	void MagnetInstruction19(bool Reset)
	{
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;

		InstructionIndex = 19;
		AimingStarted = true;
		if (Reset == true)
		{
			InstructionText.InitiateTutorialInstruction("No worries, try again!", 0);
		}
		else
		{
			InstructionText.InitiateTutorialInstruction("Hit one of the balls to switch its polarity", 0);
		}


		Persist.MagnetGameplay.StartAiming();

		Persist.MagnetGameplay.BreakPowerButton.ButtonImage.enabled = true;
		Persist.MagnetGameplay.ShooterContactPoint.Holder.enabled = true;
		Persist.MagnetGameplay.ShooterContactPoint.Target.GetComponent<Image>().enabled = true;

		Persist.MagnetGameplay.CurrentShooter.Polarizing = true;
		Persist.MagnetGameplay.PolarizingButton.Toggle(true);
		Persist.MagnetGameplay.PolarizingButton.enabled = false;

		InstructionPushPointer.gameObject.SetActive(false);
		CloseInformationFlag = false;
		AimingStarted = true;
	}
	
	/// <summary>
	/// Information card; the flag it clears is the gate for step 21.
	/// </summary>
	void MagnetInstruction20()
	{
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;

		InstructionIndex = 20;
		CloseInformationFlag = false;
		InstructionText.InitiateTutorialInstruction("You can use the Polarity Switch button whenever you want and as many times as you want.\n\nSometimes you will need it, sometimes not - there are many paths to victory.\n\nThe fewer shots you use to complete a level, the higher star rating you will get.", 0, new InputWindowButton() { ButtonText = "Got it!", ButtonAction = () =>
		{
			CloseInformationFlag = true;
		}});
	}
	
	/// <summary>
	/// Shows the currency window alongside the reward card; the card's button closes the input
	/// window.
	/// </summary>
	void MagnetInstruction21()
	{
		DelayStart = Time.fixedTime;
		DelayDuration = 0f;
		CloseInformationFlag = false;
		
		InstructionIndex = 21;
		
		if (Persist.CurrencyWindow != null) Persist.CurrencyWindow.ToggleCurrencyWindow(true);

		InstructionText.InitiateTutorialInstruction("For every level you clear you will receive a one-time yellow gem reward.\n\nFor every level completed with a 3-star rating you will also receive red gems.", 0, new InputWindowButton() { ButtonText = "Got it!", ButtonAction = () =>
		{
			CloseInformationFlag = true;
		}, CloseInputWindow = true});
	}
	
	/// <summary>
	/// Final card; its button, at priority 3, calls ProceedToGame.
	/// </summary>
	void MagnetInstruction22()
	{
		DelayDuration = 0f;

		if (Persist.CurrencyWindow != null) Persist.CurrencyWindow.ToggleCurrencyWindow(false);

		DelayStart = Time.fixedTime;
		InstructionIndex = 22;
		CloseInformationFlag = false;
		InstructionText.InitiateTutorialInstruction("Congratulations, this is the end of the tutorial!\n\nIf you are still confused, you can restart the tutorial via the button in the top right.\n\nThere are also tutorial posters in the loading screens, if you need a refresher course.", 3, new InputWindowButton() { ButtonText = "Let's play!", ButtonAction = () =>
		{
			ProceedToGame();
		}, CloseInputWindow = true });
	}

	/// <summary>
	/// Marks a shot as released: stage checks pause, aiming ends, the ball button hides, and the
	/// first stillness poll is scheduled Delay seconds later.
	/// </summary>
	public void StartPassiveStillnessCheck(float Delay)
	{
		PassiveStillnessCheckActivated = true;
		PassiveStillnessCheckTick = Time.time + Delay;
		
		InstructionText.BackgroundControlInput.InitiateSoundSkip = true;
		InstructionText.CloseInputWindow();
		
		ShotReleased = true;
		AimingStarted = false;
		Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = false;
	}

	/// <summary>
	/// Polls stillness once the deadline passes. While anything still moves, it retries every 0.3
	/// seconds of Time.time; once all is still, it resumes stage checks and runs the post-shot
	/// trigger.
	/// </summary>
	void PassiveStillnessCheck()
	{
		if (PassiveStillnessCheckActivated == true)
		{
			if (Time.time > PassiveStillnessCheckTick)
			{
				if (StillnessCheck() == true)
				{
					PassiveStillnessCheckActivated = false;
					ShotReleased = false;
					MagnetStillnessTriggers();
				}
				else
				{
					PassiveStillnessCheckTick = Time.time + 0.3f;
				}
			}
		}
	}

	/// <summary>
	/// Reports whether the table has settled, and marks a retry when a marble has left the play
	/// area.
	/// </summary>
	bool StillnessCheck()
	{
		// A body counts as moving only if it is awake and at 0.0005 or faster; an awake body below
		// that speed is treated as still.
		if (Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.IsSleeping() == false && Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.velocity.magnitude >= 0.0005f)
		{
			return false;
		}
	
		for (int ActiveMarbleCounter = 0; ActiveMarbleCounter < ActiveMarblesList.Count; ActiveMarbleCounter++)
		{
			MagnetMarble CurrentMarble = ActiveMarblesList[ActiveMarbleCounter];
			
			if (CurrentMarble.gameObject.activeSelf == true)
			{
				if (CurrentMarble.RigidbodyMarble.IsSleeping() == false && CurrentMarble.RigidbodyMarble.velocity.magnitude >= 0.0005f)
				{
					// Moving marbles that are already paired do not delay the result, so the
					// tutorial can continue while paired marbles drift.
					if (CurrentMarble.Paired <= 0)
					{
						return false;
					}
				}
				
				// Measures XZ distance from the table centre. Beyond 1.475 sets the retry mark,
				// but only for marbles reached before an early return in this loop.
				if (Vector3.Distance(Vector3.zero, new Vector3(CurrentMarble.RigidbodyMarble.position.x, 0f, CurrentMarble.RigidbodyMarble.position.z)) > 1.475f)
				{
					MarbleMarkedForRetrieval = true;
				}
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// After a settled shot in step 17, starts aiming again when shots remain and no marble left
	/// the table; otherwise the step 17 gate handles retry or success.
	/// </summary>
	void MagnetStillnessTriggers()
	{
		#region Magnet Tutorial Triggers

		if (InstructionIndex == 17)
		{
			if (Persist.MagnetGameplay.RemainingShooters.ShootersCount == 0 || MarbleMarkedForRetrieval == true)
			{
				return;
			}
			
			Persist.MagnetGameplay.StartAiming();
			AimingStarted = true;
		}
		#endregion
	}

	/// <summary>
	/// Returns to normal play: disables this component, re-enables gameplay objects, loads and
	/// restarts a level, grants rewards if applicable, and reloads the shooter before destroying
	/// the tutorial object.
	/// </summary>
	void ProceedToGame()
	{
		// Disabling stops Update and FixedUpdate but not coroutines, so the LoadShooterMaterial
		// coroutine started below still runs to its callback.
		this.enabled = false;
		Persist.MagnetGameplay.enabled = true;
		Persist.MagnetPlaycircle.enabled = true;
		Persist.MagnetRotationDome.enabled = true;
		
		Persist.MagnetGameplay.MagnetPlaygroundStartControl.Tutorial = false;
		
		Persist.MagnetGameplay.BallButton.GetComponent<Image>().enabled = true;
		Persist.MagnetGameplay.PolarizingButton.enabled = true;
		Persist.MagnetGameplay.PolarizingButton.Toggle(false);
		Persist.MagnetGameplay.CurrentShooter.Polarizing = false;
	
		Persist.MagnetGameplay.MagnetPlaygroundStartControl.LevelIndicator.enabled = true;
		Persist.MagnetGameplay.MagnetPlaygroundStartControl.LoadedLevel = MagnetModeSupportFunctions.LocateMagnetLevel(SharedFunctions.GetHashedString("SLR5P"));
		Persist.MagnetGameplay.MagnetPlaygroundStartControl.RestartPlayground(false);
		// Clearing this reference detaches the playground from this tutorial before the object is
		// destroyed.
		Persist.MagnetGameplay.MagnetPlaygroundStartControl.TutorialControl = null;
		
		Persist.MagnetGameplay.AimingStarted = false;
		
		// Checked again here rather than using TutorialUnfinished, so it reflects the state at the
		// end of the tutorial.
		if (SharedFunctions.TutorialCheck("Magnet") == true)
		{
			AchievementControl.UnlockSIQE7();

			Persist.MagnetGameplay.MagnetPlaygroundStartControl.TutorialReward();
		}

		// The callback runs after the shooter material has loaded. It toggles the shooter on to
		// take its picture, then parks it at radius 1.605 on the table rim and destroys this
		// object.
		StartCoroutine(LoadShooterMaterial(Persist.MagnetGameplay.CurrentShooter.ShooterRenderer, () =>
		{
			Persist.MagnetGameplay.CurrentShooter.transform.position = new Vector3(0f,30f,0f);
			Persist.MagnetGameplay.CurrentShooter.transform.rotation = Quaternion.Euler(0, 0, 0);
			Persist.MagnetGameplay.CurrentShooter.ToggleShooter(true);
			Persist.MagnetGameplay.CurrentShooter.LoadShooterPicture();
			Persist.MagnetGameplay.CurrentShooter.ToggleShooter(false);
			// Height is half the shooter's scale plus 0.0135, resting it on the surface; z -1.605
			// matches the radius used by the placement targets.
			Persist.MagnetGameplay.CurrentShooter.transform.localPosition = new Vector3(0f, Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.transform.localScale.y / 2f + 0.0135f, -1.605f);
			Persist.MagnetGameplay.RemainingShooters.IncrementShooters(0f);
			Destroy(this.gameObject);
		}));

		// Runs right after the coroutine starts, not after its callback, and reports whether the
		// skip was taken.
		if (InstructionIndex >= MaxStepReached && TutorialUnfinished == true) 
		{
			AnalyticsComponent.SendTutorialFinishEvent("Magnet", SkipDone);
		}
	}

	/// <summary>
	/// While the shoot button charges, shows the hint and switches between "Release!" in green and
	/// "Hold!" in red as the charge enters or leaves the window. When not charging, it hides the
	/// hint.
	/// </summary>
	void TutorialNotifierUpdate()
	{
		if (Persist.MagnetGameplay.BreakPowerButton.Charging == true)
		{
			if (ShootingPowerNotifier == true)
			{
				if (TutorialNotifierHolder.enabled == false)
				{
					TutorialNotifierHolder.enabled = true;
					TutorialNotifierText.enabled = true;
				}
				
				// Both bounds are inclusive. Example: with a window of 0.4 to 1, a charge of 0.4
				// shows "Release!" and 0.39 shows "Hold!".
				if (Persist.MagnetGameplay.BreakPowerButton.CurrentCharge >= ShootingPowerReleaseValueLower && Persist.MagnetGameplay.BreakPowerButton.CurrentCharge <= ShootingPowerReleaseValueHigher)
				{
					if (ReleaseFlag == false)
					{
						ReleaseFlag = true;
						TutorialNotifierText.text = "Release!";
						TutorialNotifierMaterial.SetColor("_Color", new Color(0f, 0.36f, 0f));
					}
				}
				else
				{
					if (ReleaseFlag == true)
					{
						ReleaseFlag = false;
						TutorialNotifierText.text = "Hold!";
						TutorialNotifierMaterial.SetColor("_Color",Color.red);
					}
				}
			}
		}
		else
		{
			if (TutorialNotifierHolder.enabled == true)
			{
				TutorialNotifierHolder.enabled = false;
				TutorialNotifierText.enabled = false;

			}
		}
	}
	
	/// <summary>
	/// Arms the hint for the next shot with its starting text and colour; the hint becomes visible
	/// on the first tick of charging.
	/// </summary>
	void StartTutorialNotifier()
	{
		ShootingPowerNotifier = true;
		TutorialNotifierText.text = "Hold!";
		TutorialNotifierMaterial.SetColor("_Color",Color.red);
	}
	
	/// <summary>
	/// Activates or deactivates one marble and keeps ActiveMarblesList in step with it. Pairing is
	/// reset either way, so stale pair counts never carry into a new exercise.
	/// </summary>
	void ToggleMagnetMarble(int MarbleToToggle, bool Active)
	{
		// The colour-blind polarity indicator follows the marble's state only in colour-blind
		// mode; otherwise it is left untouched.
		if (Persist.MagnetGameplay.MagnetPlaygroundStartControl.ColorBlind == true)
		{
			Persist.MagnetMarbleCollection[MarbleToToggle].PolarityIndicator.gameObject.SetActive(Active);
		}

		if (Active == true)
		{
			Persist.MagnetMarbleCollection[MarbleToToggle].gameObject.SetActive(true);
			Persist.MagnetMarbleCollection[MarbleToToggle].SphereShadow.gameObject.SetActive(true);
			Persist.MagnetMarbleCollection[MarbleToToggle].RigidbodyMarble.isKinematic = false;
			Persist.MagnetMarbleCollection[MarbleToToggle].RigidbodyMarble.Sleep();
			// Faces the marble's front away from the camera's view direction, which sets a
			// consistent orientation when a marble appears.
			Persist.MagnetMarbleCollection[MarbleToToggle].transform.forward = -Camera.main.transform.forward;
			Persist.MagnetMarbleCollection[MarbleToToggle].MagneticFieldActive = true;
			Persist.MagnetMarbleCollection[MarbleToToggle].Paired = 0;
			// The membership check prevents duplicates, which would make
			// CalculateMagneticFieldsForces apply a marble's force twice.
			if (ActiveMarblesList.IndexOf(Persist.MagnetMarbleCollection[MarbleToToggle]) < 0)
			{
				ActiveMarblesList.Add(Persist.MagnetMarbleCollection[MarbleToToggle]);
			}
		}
		else
		{
			Persist.MagnetMarbleCollection[MarbleToToggle].gameObject.SetActive(false);
			Persist.MagnetMarbleCollection[MarbleToToggle].SphereShadow.gameObject.SetActive(false);
			Persist.MagnetMarbleCollection[MarbleToToggle].MagneticFieldActive = false;
			Persist.MagnetMarbleCollection[MarbleToToggle].Paired = 0;
			// Removing the marble also drops it from the force and stillness loops, which read
			// only this list.
			if (ActiveMarblesList.IndexOf(Persist.MagnetMarbleCollection[MarbleToToggle]) > -1)
			{
				ActiveMarblesList.Remove(Persist.MagnetMarbleCollection[MarbleToToggle]);
			}
		}
	}
}
