using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

public class SoundTests
{
    private static string Ex() => string.Join("\n", EngineLoop.Exceptions);

    private static void Boot(List<float> musicVolumes = null)
    {
        GameHost.Fresh("sound");
        global::Boot.Register();
        EngineLoop.FrameEnded += () =>
        {
            if (musicVolumes != null && Persist.Music != null && Persist.Music.MusicAudioSource.isPlaying)
                musicVolumes.Add(Persist.Music.MusicAudioSource.volume);
        };
        Assert.True(global::Boot.ToMainMenu(), Ex());
    }

    // What the engine sends for one contact: each body gets the other's collider and its own relative velocity.
    private static void Collide(Component a, Component b, float speed)
    {
        Vector3 point = (a.transform.position + b.transform.position) / 2;
        a.SendMessage("OnCollisionEnter", new Collision(b.GetComponent<Collider>(), point, Vector3.forward * speed));
        b.SendMessage("OnCollisionEnter", new Collision(a.GetComponent<Collider>(), point, Vector3.back * speed));
    }

    // The host's key press: down, frames, up (the frame the game reads it), frames.
    private static void Key(KeyCode key)
    {
        Input.PressKey(key);
        EngineLoop.RunFrames(2);
        Input.ReleaseKey(key);
        EngineLoop.RunFrames(2);
    }

    // A Spin round from the main menu: the Spin tutorial's reward shooter unlocked (so no tutorial), Play pressed on
    // the loading screen.
    private static void StartSpinRound()
    {
        Boot();
        MainMenuStart menu = global::Boot.MainMenu;
        ShooterMaterialFunctions.UnlockShooter("P82OG", true);
        Func<bool> still = () => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
        Assert.True(EngineLoop.RunUntil(still, 600));
        menu.OpenSpinPlay();
        Assert.True(EngineLoop.RunUntil(still, 600));
        menu.StartSpin(true);
        GameHost.PressPlayOnLoadingScreen();
    }

    [Fact]
    public void InARoundACollisionPairPlaysOneHitNoneWhilePausedAndSixRubberHitsUnlockTPR1O()
    {
        StartSpinRound();
        MoustachePhysicsAudioControl physics = Persist.PhysicsAudio;
        List<(AudioClip clip, float volumeScale)> played = physics.PhysicsAudioSource.OneShots;
        SpinMarble a = Persist.SpinMarbleCollection[0], b = Persist.SpinMarbleCollection[1];
        int count = played.Count;

        Collide(a, b, 0.5f);
        Assert.Equal((physics.OtherClips[1].Clip, physics.OtherClips[1].Volume * 0.5f), Assert.Single(played.Skip(count)));

        // Esc opens the game menu, which pauses the round; Esc again closes it and the round resumes.
        Key(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Collide(a, b, 0.5f);
        Assert.Equal(count + 1, played.Count);
        Key(KeyCode.Escape);
        Assert.True(EngineLoop.RunUntil(() => Time.timeScale == 1f, 600), Ex());
        // As during a playground's set-up and the tutorials.
        physics.BallCollisionSoundsEnabled = false;
        Collide(a, b, 0.5f);
        Assert.Equal(count + 1, played.Count);
        physics.BallCollisionSoundsEnabled = true;

        // A marble leaves the wall's trigger over a pocket's rubber: the host sends the trigger's OnTriggerExit.
        WallCollisionDetector wall = EngineLoop.LiveObjects<WallCollisionDetector>().Single();
        a.transform.position = EngineLoop.LiveObjects<GenericDetector>().First().transform.position + Vector3.up * 0.6f;
        a.RigidbodyMarble.velocity = Vector3.forward * 0.3f;
        for (int i = 0; i < 6; i++)
        {
            Assert.True(ShooterMaterialFunctions.CheckShooterLockedState("TPR1O"));
            wall.SendMessage("OnTriggerExit", a.GetComponent<Collider>());
        }
        Assert.False(ShooterMaterialFunctions.CheckShooterLockedState("TPR1O"));
        Assert.Equal((physics.OtherClips[4].Clip, physics.OtherClips[4].Volume * 0.3f), played[played.Count - 1]);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LoopRestartedDuringAStopFadeKeepsPlayingAndALoopPausedBeforeAPauseStaysPaused()
    {
        Boot();
        MoustachePhysicsAudioControl physics = Persist.PhysicsAudio;
        AudioSource loop = physics.LoopAudioSource;
        physics.StartLoopBackgroundSound(1);
        physics.SpeedUpLoop(2f);
        Assert.Equal((physics.LoopClips[1].Clip, physics.LoopClips[1].Volume, 2f), (loop.clip, loop.volume, loop.pitch));
        physics.RevertLoopPitch();
        physics.StopLoop();
        EngineLoop.RunSeconds(1);
        Assert.Equal((false, physics.LoopClips[1].Volume, 1f), (loop.isPlaying, loop.volume, loop.pitch));

        physics.StartLoopBackgroundSound(1);
        physics.StopLoop();
        EngineLoop.RunSeconds(0.2f);
        physics.StartLoopBackgroundSound(0);
        EngineLoop.RunSeconds(1);
        Assert.True(loop.isPlaying);

        // Pocket pauses its loop while the marbles roll; a pause and resume then leave it paused.
        loop.Pause();
        SharedFunctions.PauseGame();
        SharedFunctions.ResumeGame();
        Assert.False(loop.isPlaying);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BootFadesTheMenuTrackInAndAPlaygroundSwitchesAndAlternatesPlaylist()
    {
        List<float> volumes = new List<float>();
        Boot(volumes);
        AudioSource music = Persist.Music.MusicAudioSource;
        Assert.Equal("MusicTrack0", music.clip.name);
        Assert.True(volumes[0] < 0.1f && volumes[volumes.Count / 2] < 0.9f);
        Assert.Equal(Persist.Music.Tracks[0].Volume, volumes[volumes.Count - 1]);

        // As the Pocket playground starts its music: the menu track fades out, the playlist's track fades in.
        int released = Addressables.ReleaseCount;
        Persist.Music.StartPlaygroundMusic(new[] { 4, 5 }, 1);
        EngineLoop.RunSeconds(2.5f);
        Assert.Equal("MusicTrack0", music.clip.name);
        Assert.InRange(music.volume, 0.4f, 0.6f);
        EngineLoop.RunSeconds(3);
        Assert.Equal(("MusicTrack5", true, released + 1), (music.clip.name, music.isPlaying, Addressables.ReleaseCount));

        // The gameplay's LoopUpdate as the track plays on: it plays through once, then the other track follows.
        foreach (float time in new[] { 10f, 116f, 10f, 116f })
        {
            music.time = time;
            Persist.Music.LoopUpdate();
        }
        Assert.Equal("MusicTrack5", music.clip.name);
        EngineLoop.RunSeconds(6);
        Assert.Equal(("MusicTrack4", released + 2), (music.clip.name, Addressables.ReleaseCount));
        Assert.Empty(EngineLoop.Exceptions);
    }
}
