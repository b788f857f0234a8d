/*
 * Drives a rake that lifts and drops marbles as a timed state machine: Ejection pushes it up, Drop
 * lets it fall, and ControlActivation restores play. InitiateEjection or InitiateTutorialEjection
 * set the first stage and free the marbles. Update then moves through PeakHalt, Complete and
 * ActivateControls, and each of these sets the next stage and a 2 s wait in StageTransitionPeriod.
 * SetPositions must run first so the start and turn-around points exist. Marbles that end up out
 * of bounds are moved to random free spots.
 */
using System;
using UnityEngine;

public class RakeControl : MonoBehaviour
{
	public Rigidbody Rigid;
	public BoxCollider PocketDetector;
	public ConstantForce PushForce;
	/// <summary>
	/// Current stage name; an empty string means idle.
	/// </summary>
	private string Stage;
	private Vector3 StartingPosition;
	private Vector3 ReversePosition;
	/// <summary>
	/// Time.time after which Update acts on the current stage.
	/// </summary>
	private float StageTransitionPeriod;
	public bool InitialDone { get; set; }
	public TimeSpan EjectionCycle { get; set; }
	public int RakeEjectionsCount { get; set; }
	/// <summary>
	/// Starts true so the first ejection counts toward RakeEjectionsCount.
	/// </summary>
	public bool MarblePocketed { get; set; } = true;
	public void SetPositions()
	{
		StartingPosition = transform.position;
		// Height at which the rising rake turns around; with a y scale of 1 it is 0.0264703.
		ReversePosition = new Vector3(0, transform.localScale.y * 0.1f - 0.0735297f, 0);
	}
	public void InitiateEjection(float SecondOffset)
	{
		// A positive offset delays the push, since Update waits until Time.time passes this value.
		StageTransitionPeriod = Time.time + SecondOffset;
		enabled = true;
		Rigid.isKinematic = false;
		PocketDetector.enabled = false;
		Stage = "Ejection";

		Persist.PocketGameplay.ScoreControl.AchievementStreak = 0;

		Persist.PocketPlaycircle.ShooterEntered = false;

		Persist.PocketGameplay.TimerDisplay.color = Color.white;
		Persist.PocketGameplay.TimerDisplayAnimator.enabled = false;

		if (Persist.PhysicsAudio != null)
		{
			Persist.PhysicsAudio.LoopAudioSource.volume = 0;
		}

		if (Persist.PocketMarbleCollection.Count > 0)
		{
			// Expects the collection to hold at least the level's marble count.
			for (int i = 0; i < Persist.PocketGameplay.PlaygroundStartControl.CurrentLevel.Marbles; i++)
			{
				PocketMarble CurrentMarble = Persist.PocketMarbleCollection[i];
				CurrentMarble.RigidbodyMarble.isKinematic = false;
				if (CurrentMarble.Pocketed)
				{
					CurrentMarble.Ejected = true;
					CurrentMarble.Entered = true;
				}
				CurrentMarble.SphereShadow.gameObject.SetActive(true);
			}
		}

		Persist.PocketGameplay.ScoreControl.EjectionsCount++;

		// The first ejection resets the count and skips the border light.
		if (InitialDone == false)
		{
			RakeEjectionsCount = 0;
		}
		else
		{
			Persist.PocketRotationDome.LightControl.BorderLightUp(3);
		}

		// The count grows only if a marble was pocketed since the last ejection, and the flag is
		// cleared for the next cycle.
		if (MarblePocketed == true)
		{
			RakeEjectionsCount++;
		}
		MarblePocketed = false;

		AchievementControl.UnlockOMP7F(RakeEjectionsCount);
	}
	public void InitiateTutorialEjection()
	{
		StageTransitionPeriod = Time.time;
		enabled = true;
		Rigid.isKinematic = false;
		PocketDetector.enabled = false;
		Stage = "Ejection";

		Persist.PocketPlaycircle.ShooterEntered = false;

		if (Persist.PocketMarbleCollection.Count > 0)
		{
			// The tutorial always frees the first five marbles and, unlike a normal ejection,
			// leaves the score and timer alone.
			for (int i = 0; i < 5; i++)
			{
				PocketMarble CurrentMarble = Persist.PocketMarbleCollection[i];
				CurrentMarble.RigidbodyMarble.isKinematic = false;
				if (CurrentMarble.Pocketed)
				{
					CurrentMarble.Ejected = true;
					CurrentMarble.Entered = true;
				}
				if (CurrentMarble.gameObject.activeSelf)
				{
					CurrentMarble.SphereShadow.gameObject.SetActive(true);
				}
			}
		}
		Persist.PocketRotationDome.LightControl.BorderLightUp(3);
		MarblePocketed = false;
	}
	public void ResetRake()
	{
		enabled = false;
		transform.position = StartingPosition;
		Rigid.isKinematic = true;
		PocketDetector.enabled = true;
		PushForce.enabled = false;
		Stage = "";
	}
	private void Complete()
	{
		transform.position = StartingPosition;
		Rigid.isKinematic = true;
		PocketDetector.enabled = true;
		StageTransitionPeriod = Time.time + 2f;
		Stage = "ControlActivation";
		Persist.PocketRotationDome.LightControl.BorderLightingTurnOff();
		// Only scores an ejection after the first one, and only once some score exists.
		if (InitialDone == true && Persist.PocketGameplay.ScoreControl.Score > 0)
		{
			Persist.PocketGameplay.ScoreControl.IncrementScore("Ejection", 0);
		}

	}
	private void PeakHalt()
	{
		// Snapped to the turn-around point and frozen for 2 s before the drop; all marbles are
		// unpocketed here.
		transform.position = ReversePosition;
		Stage = "Drop";
		Rigid.isKinematic = true;
		PushForce.enabled = false;
		StageTransitionPeriod = Time.time + 2f;

		if (Persist.PhysicsAudio != null)
		{
			Persist.PhysicsAudio.BallCollisionSoundsEnabled = true;
			Persist.PhysicsAudio.PhysicsAudioSource.PlayOneShot(Persist.PhysicsAudio.OtherClips[0].Clip);
		}
		if (Persist.PocketMarbleCollection.Count > 0)
		{
			foreach (PocketMarble CurrentMarble in Persist.PocketMarbleCollection)
			{
				CurrentMarble.Pocketed = false;
			}
		}
	}
	private void ActivateControls()
	{
		enabled = false;
		Persist.PocketGameplay.IncrementTime(EjectionCycle);
		Persist.PocketGameplay.TimerDisplay.text = "";
		RetrieveLostMarbles();
		// When play has not started yet, the timer is restarted but marked not running.
		Persist.PocketGameplay.RestartTimer();
		if (InitialDone == false)
		{
			Persist.PocketGameplay.ShootingElementsVisibility("Retrieving");
			Persist.PocketGameplay.TimerRunning = false;
		}

		if (Persist.PhysicsAudio != null)
		{
			Persist.PhysicsAudio.StartLoopBackgroundSound(1);
			Persist.PhysicsAudio.LoopAudioSource.volume = 0;
		}
	}
	private void Update()
	{
		//rake movement
		if (Time.time > StageTransitionPeriod)
		{
			if (Stage == "Ejection")
			{
				// Once the rake rises past the turn-around height, the stage ends this frame.
				if (transform.position.y > ReversePosition.y)
				{
					PeakHalt();
					return;
				}
				else
				{
					if (PushForce.enabled == false)
					{
						Rigid.isKinematic = false;
						PushForce.enabled = true;
					}
					// Caps upward speed at 2.45 so the constant force does not keep accelerating
					// the rake.
					if (Rigid.velocity.y > 2.45f)
					{
						Rigid.velocity = new Vector3(0, 2.45f, 0);
					}
				}
			}
			if (Stage == "Drop")
			{
				// Switches the rake back to physics so it falls under gravity; it completes once
				// below the collection hole.
				if (Rigid.isKinematic == true)
				{
					Rigid.isKinematic = false;
				}
				if (transform.position.y < Persist.PocketGameplay.CollectionHole.y)
				{
					Complete();
					return;
				}
			}
			if (Stage == "ControlActivation")
			{
				ActivateControls();
			}
		}
	}
	private void RetrieveLostMarbles()
	{
		foreach (PocketMarble CurrentMarble in Persist.PocketMarbleCollection)
		{
			// The && binds tighter than ||, so a height beyond 1 always counts as lost, but a flat
			// distance beyond 1.475 counts only before InitialDone. Only ejected marbles are
			// moved.
			if (Mathf.Abs(CurrentMarble.transform.position.y) > 1 || Vector3.Distance(new Vector2(CurrentMarble.RigidbodyMarble.position.x, CurrentMarble.RigidbodyMarble.position.z), Vector2.zero) > 1.475 && InitialDone == false)
			{
				if (CurrentMarble.Ejected == true)
				{
					RandomPositionBall(CurrentMarble);
				}
			}
		}
	}
	private Vector3 CalculateMarblePosition()
	{
		Vector3 PositionValue = new Vector3();
		bool Success = false;
		// Keeps drawing random points until none lies within 0.25 of any marble.
		while (Success == false)
		{
			Success = true;
			PositionValue = GenerateRandomPosition();
			foreach (PocketMarble CurrentMarble in Persist.PocketMarbleCollection)
			{
				if (Vector3.Distance(CurrentMarble.transform.position, PositionValue) <= 0.25)
				{
					Success = false;
					break;
				}
			}
		}
		return PositionValue;
	}
	private Vector3 GenerateRandomPosition()
	{
		float MagnitudeValue = UnityEngine.Random.Range(0.3f,1.5f);
		float AngleValue = UnityEngine.Random.Range(0f, 360f);
		// Normalizing after adding a fixed y makes the height grow with distance: at magnitude
		// 1.5, y is about 0.095.
		return new Vector3(Mathf.Sin(AngleValue * Mathf.Deg2Rad), 0.0635f, Mathf.Cos(AngleValue * Mathf.Deg2Rad)).normalized * MagnitudeValue;
	}
	public void RandomPositionBall(PocketMarble InputMarble)
	{
		InputMarble.transform.position = CalculateMarblePosition();
		// Sleeping the body keeps it from carrying speed into the new spot.
		InputMarble.RigidbodyMarble.Sleep();
		InputMarble.MarkedForRetrieval = false;
		InputMarble.Pocketed = false;
		InputMarble.Entered = true;
	}
}
