using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : IDisposable
{
    // The engine's settings outlive GameHost.Restart, where a new process would start from the
    // project's values: put them back around each test and at each restart.
    public SettingsTests() => ResetEngineSettings();

    public void Dispose() => ResetEngineSettings();

    private static void ResetEngineSettings()
    {
        QualitySettings.vSyncCount = 1;
        UniversalRenderPipeline.asset.msaaSampleCount = 4;
        UniversalRenderPipeline.asset.renderScale = 1f;
        Screen.SetResolution(1920, 1080, true);
    }

    // Boots to the usable main menu and opens its options panel.
    private static GameMenuControl BootAndOpenOptions()
    {
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        EngineLoop.RunSeconds(1.5f);
        Boot.MainMenu.OpenOptionsPanel();
        EngineLoop.RunSeconds(1.5f);
        return Boot.MainMenu.SettingsInput;
    }

    private static void CloseOptionsAndRestart()
    {
        Boot.MainMenu.HideOptionsPanel();
        GameHost.Restart();
        ResetEngineSettings();
    }

    [Fact]
    public void OptionsChangedInTheMainMenuAreAppliedAtTheNextBoot()
    {
        GameHost.Fresh("settings-options");
        GameMenuControl options = BootAndOpenOptions();
        Assert.Equal(1f, options.MusicSlider.value);
        Assert.True(options.VSyncToggle.isOn);

        options.MusicSlider.value = 0.5f;
        options.SFXSlider.value = 0.25f;
        options.VSyncToggle.isOn = false;
        CloseOptionsAndRestart();
        options = BootAndOpenOptions();

        Assert.Equal(0.5f, options.MusicSlider.value, 3);
        Assert.Equal(0.25f, options.SFXSlider.value, 3);
        Assert.False(options.VSyncToggle.isOn);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A new game shows no "calculating" notice; Esc with the options panel open closes it (the main menu has no help
    // window to leave the key to).
    [Fact]
    public void ANewGameShowsNoCalculatingNoticeAndEscClosesTheOptions()
    {
        GameHost.Fresh("settings-esc");
        GameMenuControl options = BootAndOpenOptions();
        Assert.False(options.CalculatingNotification.activeInHierarchy);
        Assert.True(options.gameObject.activeSelf);
        Key(KeyCode.Escape);
        Assert.True(EngineLoop.RunUntil(() => !options.gameObject.activeSelf, 600));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AVolumeBelowMinus40DecibelsSwitchesItsPlayerOffThenAndAtTheNextBoot(bool music)
    {
        GameHost.Fresh("settings-mute");
        GameMenuControl options = BootAndOpenOptions();
        Slider slider = music ? options.MusicSlider : options.SFXSlider;
        Func<GameObject> player = () => music ? Persist.Music.gameObject : Persist.Sound.gameObject;

        slider.value = 0.009f;
        Assert.False(player().activeSelf);
        slider.value = 0.011f;
        Assert.True(player().activeSelf);
        slider.value = 0.005f;
        CloseOptionsAndRestart();
        BootAndOpenOptions();

        Assert.False(player().activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheCloudToggleMovesProgressBetweenTheCloudAndTheLocalFile()
    {
        string root = GameHost.Fresh("settings-cloud");
        GameMenuControl options = BootAndOpenOptions();
        string local = Path.Combine(Application.persistentDataPath, "progress");
        string cloud = Path.Combine(root, "steam", "remote", "progress.bin");
        Assert.True(options.CloudSavesToggle.isOn);

        foreach (bool on in new[] { false, true })
        {
            File.Delete(local);
            File.Delete(cloud);
            options.CloudSavesToggle.isOn = on;

            Assert.Equal(on, CloudSaveHelperFunctions.CloudSavedProgressEnabled);
            Assert.Equal(on, Steamworks.SteamRemoteStorage.IsCloudEnabledForApp);
            Assert.Equal(SharedFunctions.GetAggregatedProgressFile(), File.ReadAllBytes(on ? cloud : local));
            Assert.False(File.Exists(on ? local : cloud));
            Assert.False(options.CloudSavesToggle.enabled);
            EngineLoop.RunSeconds(3.1f);
            Assert.True(options.CloudSavesToggle.enabled);
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LoadSettingsAppliesASavedFileOnceAndNeitherWithoutOneNorWhenForced()
    {
        GameHost.Fresh("settings-load");
        BootAndOpenOptions();
        Assert.False(Persist.Settings.LoadSettings(false));

        QualitySettings.vSyncCount = 0;
        UniversalRenderPipeline.asset.renderScale = 0.8f;
        Screen.SetResolution(1280, 720, false);
        Persist.Settings.SaveSettings();
        ResetEngineSettings();

        Assert.False(Persist.Settings.LoadSettings(true));
        Assert.Equal(1, QualitySettings.vSyncCount);
        Assert.True(Persist.Settings.LoadSettings(false));
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(0.8f, UniversalRenderPipeline.asset.renderScale);
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
        // Asked again from another scene, the values in use are kept.
        QualitySettings.vSyncCount = 1;
        Assert.True(Persist.Settings.LoadSettings(false));
        Assert.Equal(1, QualitySettings.vSyncCount);
    }

    // The host's key press: down, frames, up (the frame the game reads it), frames.
    private static void Key(KeyCode key)
    {
        Input.PressKey(key);
        EngineLoop.RunFrames(2);
        Input.ReleaseKey(key);
        EngineLoop.RunFrames(2);
    }

    // In a Pocket round started from the main menu (the Pocket tutorial's reward shooter unlocked, so no tutorial),
    // aiming: Esc opens the game menu and F1 the shortcuts window, each pausing the round (time and timer stopped,
    // physics sounds off) until the same key closes it; a full-screen change made in the menu is applied on the
    // mouse's release and saved at the close, and the cloud saves toggle, locked by a switch, is usable again when the
    // menu reopens. From the menu, a restart begins the round anew and the return goes through the loading scene to a
    // usable main menu.
    [Fact]
    public void InARoundTheGameMenuAndShortcutsPauseTheRoundAndTheMenuRestartsOrReturnsToTheMainMenu()
    {
        GameHost.Fresh("settings-round");
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        MainMenuStart main = Boot.MainMenu;
        ShooterMaterialFunctions.UnlockShooter("DI3SO", true);
        Func<bool> still = () => main.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
        Assert.True(EngineLoop.RunUntil(still, 600));
        main.OpenArcadePlay();
        Assert.True(EngineLoop.RunUntil(still, 600));
        main.StartPocket(true);
        GameHost.PressPlayOnLoadingScreen();
        PocketGameplayControl game = Persist.PocketGameplay;
        GameMenuControl menu = game.PlaygroundStartControl.OutcomeControl.GameMenu;
        Assert.True(EngineLoop.RunUntil(() => game.BallButton.activeInHierarchy, 3000));
        game.StartAiming();
        EngineLoop.RunSeconds(1);
        List<(AudioClip clip, float volumeScale)> sounds = Persist.PhysicsAudio.PhysicsAudioSource.OneShots;
        AudioSource loop = Persist.PhysicsAudio.LoopAudioSource;

        foreach (KeyCode key in new[] { KeyCode.Escape, KeyCode.F1 })
        {
            GameObject window = key == KeyCode.Escape ? menu.gameObject : game.ShortcutsControl.gameObject;
            Key(key);
            (int, double) before = (sounds.Count, game.RemainingTime.TotalSeconds);
            Persist.PhysicsAudio.BorderHit(1f);
            EngineLoop.RunSeconds(1);
            Assert.Equal((true, 0f, false, before), (window.activeSelf, Time.timeScale, loop.isPlaying, (sounds.Count, game.RemainingTime.TotalSeconds)));
            if (key == KeyCode.Escape)
            {
                menu.ToggleWindows(true);
                menu.FullScreenToggle.isOn = false;
                Key(KeyCode.Mouse0);
                menu.CloudSavesToggle.isOn = false;
                Assert.False(menu.CloudSavesToggle.enabled);
            }
            Key(key);
            Assert.True(EngineLoop.RunUntil(() => !window.activeSelf && Time.timeScale == 1f && loop.isPlaying, 600));
            int count = sounds.Count;
            Persist.PhysicsAudio.BorderHit(1f);
            Assert.Equal(count + 1, sounds.Count);
        }
        Assert.False(Screen.fullScreen);
        Assert.Contains("FullScreen\t0", File.ReadAllText(Path.Combine(Application.persistentDataPath, "settings")));

        // The menu's restart button: the round restarts (as from a menu) and the menu closes.
        Key(KeyCode.Escape);
        Assert.True(menu.CloudSavesToggle.enabled);
        game.PlaygroundStartControl.RestartPlayground(true);
        menu.CloseGameMenu();
        Assert.True(EngineLoop.RunUntil(() => game.BallButton.activeInHierarchy && !menu.gameObject.activeSelf, 1200));
        Assert.Equal((false, false, 45.0, 1f), (game.AimingStarted, game.TimerRunning, game.RemainingTime.TotalSeconds, Time.timeScale));

        Key(KeyCode.Escape);
        menu.ReturnToMainMenu();
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.FindInScene<LoadingScreenControl>() != null, 600));
        Assert.True(EngineLoop.RunUntil(() => Boot.MainMenuUsable, 3000));
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Twice, a Pocket round is played and the game menu returns to the main menu: the boot's music, UI and physics
    // players are the only ones, the round's track crossfades to the menu's, and the loading screen finishes.
    [Fact]
    public void ReturningFromARoundKeepsOneSetOfAudioPlayersAndCrossfadesToTheMenuTrack()
    {
        GameHost.Fresh("settings-return");
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        ShooterMaterialFunctions.UnlockShooter("DI3SO", true);
        MoustacheMusicControl music = Persist.Music;
        for (int round = 0; round < 2; round++)
        {
            Assert.True(EngineLoop.RunUntil(() => Boot.MainMenu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
            Boot.MainMenu.StartPocket(true);
            GameHost.PressPlayOnLoadingScreen();
            Assert.True(EngineLoop.RunUntil(() => music.MusicAudioSource.clip?.name != "MusicTrack0", 1200));
            Key(KeyCode.Escape);
            Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.GameMenu.ReturnToMainMenu();
            Assert.True(EngineLoop.RunUntil(() => Persist.CurrentLoader != null, 600));
            Assert.True(EngineLoop.RunUntil(() => music.MusicAudioSource.clip.name == "MusicTrack0", 1200));
            Assert.True(EngineLoop.RunUntil(() => Boot.MainMenuUsable && Persist.CurrentLoader == null, 3000));
            EngineLoop.RunSeconds(3);
            Assert.Equal((1, 1, 1, 1f), (EngineLoop.LiveObjects<MoustacheMusicControl>().Count(), EngineLoop.LiveObjects<MoustacheAudioSourceControl>().Count(), EngineLoop.LiveObjects<MoustachePhysicsAudioControl>().Count(), music.MusicAudioSource.volume));
        }
        Assert.Empty(EngineLoop.Exceptions);
    }
}
