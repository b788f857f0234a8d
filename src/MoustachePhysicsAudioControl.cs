using System.Collections.Generic;
using UnityEngine;

// The physics sound player (skeleton: its behaviour comes with its own issue).
public class MoustachePhysicsAudioControl : MonoBehaviour
{
    public AudioSource PhysicsAudioSource;
    public AudioSource LoopAudioSource;
    public MoustacheAudioFade FadeControl;
    public List<MoustacheAudioSourceControl.MoustacheAudioClip> LoopClips = new List<MoustacheAudioSourceControl.MoustacheAudioClip>();
    public List<MoustacheAudioSourceControl.MoustacheAudioClip> OtherClips = new List<MoustacheAudioSourceControl.MoustacheAudioClip>();
    public bool BallCollisionSoundsEnabled { get; set; }
    public int PocketRubberHitsCount { get; set; }

    public void MarkAsPersistent() { }
    public void TogglePhysicsSounds(bool Paused) { }
    public void RegisterCollision(Collision CollisionInput) { }
    public void BorderHit(float Velocity) { }
    public void PocketBottomHit(float Velocity) { }
    public void PocketRubberHit(float Velocity) { }
    public void PolaritySwitchShooterCollision() { }
    public void CleanUp() { }
    public void StartLoopBackgroundSound(int LoopIndex) { }
    public void StopLoop() { }
    public void SpeedUpLoop(float Multiplier) { }
    public void RevertLoopPitch() { }
}
