using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The table's sounds: hits played as one-shots on PhysicsAudioSource, scaled by the impact, and
/// the table's background loop on LoopAudioSource, faded through FadeControl.
/// </summary>
public class MoustachePhysicsAudioControl : MonoBehaviour
{
	public AudioSource PhysicsAudioSource;
	public AudioSource LoopAudioSource;
	public MoustacheAudioFade FadeControl;
	// 0: Spin ring, 1: Pocket rake and timer (its volume is raised by PocketGameplayControl as
	// time runs out).
	public List<MoustacheAudioSourceControl.MoustacheAudioClip> LoopClips = new List<MoustacheAudioSourceControl.MoustacheAudioClip>();
	// 0: rake drop (played by RakeControl itself), 1: ball hit, 2: border hit, 3: pocket bottom,
	// 4: pocket rubber, 5: polarity switch.
	public List<MoustacheAudioSourceControl.MoustacheAudioClip> OtherClips = new List<MoustacheAudioSourceControl.MoustacheAudioClip>();
	public bool BallCollisionSoundsEnabled { get; set; }
	public int PocketRubberHitsCount { get; set; }

	// Speed of impact that plays a clip at its full volume; slower impacts are quieter, down to
	// the floor, e.g. a 0.5 hit plays at half volume and Spin's pocket (0) at 0.2.
	private const float FullVolumeVelocity = 1f;
	private const float MinimumVolumeScale = 0.2f;
	private const float StopLoopFadeDuration = 0.5f;

	// Both bodies of a pair report the collision; the records of the current physics step let
	// only the first report play.
	private List<CollisionInformation> Collisions = new List<CollisionInformation>();
	private bool PhysicsSoundsPaused = false;
	private bool LoopPlayingBeforePause = false;

	public void MarkAsPersistent()
	{
		DontDestroyOnLoad(gameObject);
	}
	/// <summary>
	/// True on pause: the loop and any fade stop where they are and no hit plays. False resumes
	/// the loop only if it was playing at the pause, as Pocket keeps it paused while marbles roll.
	/// </summary>
	public void TogglePhysicsSounds(bool Paused)
	{
		// Only a change acts, so a repeated pause keeps what was playing at the first.
		if (Paused && !PhysicsSoundsPaused)
		{
			LoopPlayingBeforePause = LoopAudioSource.isPlaying;
			LoopAudioSource.Pause();
			FadeControl.PauseFade();
		}
		else if (!Paused && PhysicsSoundsPaused)
		{
			if (LoopPlayingBeforePause)
				LoopAudioSource.UnPause();
			FadeControl.ResumeFade();
		}
		PhysicsSoundsPaused = Paused;
	}
	public void RegisterCollision(Collision CollisionInput)
	{
		if (!BallCollisionSoundsEnabled)
			return;
		Collider ThisCollider = CollisionInput.GetContact(0).thisCollider;
		// The second report of a pair has the two colliders the other way round.
		foreach (CollisionInformation Record in Collisions)
		{
			if (!Record.CollisionHandled && Record.Object1Collider == CollisionInput.collider && Record.Object2Collider == ThisCollider)
			{
				Record.CollisionHandled = true;
				return;
			}
		}
		CollisionInformation NewRecord = new CollisionInformation
		{
			CollisionMagnitude = CollisionInput.relativeVelocity.magnitude,
			Object1Collider = ThisCollider,
			Object2Collider = CollisionInput.collider,
		};
		Collisions.Add(NewRecord);
		PlayScaled(1, NewRecord.CollisionMagnitude);
	}
	public void BorderHit(float Velocity)
	{
		PlayScaled(2, Velocity);
	}
	public void PocketBottomHit(float Velocity)
	{
		PlayScaled(3, Velocity);
	}
	/// <summary>
	/// Counts the round's rubber hits (Spin's Organize resets the count) for the TPR1O shooter.
	/// </summary>
	public void PocketRubberHit(float Velocity)
	{
		PlayScaled(4, Velocity);
		PocketRubberHitsCount++;
		AchievementControl.UnlockTPR1O(PocketRubberHitsCount);
	}
	public void PolaritySwitchShooterCollision()
	{
		PlayScaled(5, FullVolumeVelocity);
	}
	/// <summary>
	/// Called every fixed step, before the step's collisions are reported.
	/// </summary>
	public void CleanUp()
	{
		Collisions.Clear();
	}
	public void StartLoopBackgroundSound(int LoopIndex)
	{
		// Ends a fade-out still running, which would otherwise stop the new loop when it ends.
		FadeControl.enabled = false;
		LoopAudioSource.clip = LoopClips[LoopIndex].Clip;
		LoopAudioSource.volume = LoopClips[LoopIndex].Volume;
		LoopAudioSource.pitch = 1;
		LoopAudioSource.loop = true;
		LoopAudioSource.Play();
	}
	public void StopLoop()
	{
		// The fade stops the loop when it ends and restores its volume.
		FadeControl.InitiateFade(StopLoopFadeDuration, false, null);
	}
	/// <summary>
	/// Sets the loop's pitch: 2 while the ring winds up, 1 + the ring's step after a pocket.
	/// </summary>
	public void SpeedUpLoop(float Multiplier)
	{
		LoopAudioSource.pitch = Multiplier;
	}
	public void RevertLoopPitch()
	{
		LoopAudioSource.pitch = 1;
	}
	void PlayScaled(int ClipIndex, float Velocity)
	{
		if (PhysicsSoundsPaused)
			return;
		MoustacheAudioSourceControl.MoustacheAudioClip ClipHolder = OtherClips[ClipIndex];
		PhysicsAudioSource.PlayOneShot(ClipHolder.Clip, ClipHolder.Volume * Mathf.Clamp(Velocity / FullVolumeVelocity, MinimumVolumeScale, 1));
	}
}
