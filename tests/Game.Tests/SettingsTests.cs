using System;
using System.IO;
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

    [Fact]
    public void TheMenuClosesWhilePausedAndSavesItsChangesThenTheGameResumes()
    {
        GameHost.Fresh("settings-pause");
        GameMenuControl menu = BootAndOpenOptions();
        string settings = Path.Combine(Application.persistentDataPath, "settings");

        Persist.PhysicsAudio.StartLoopBackgroundSound(0);
        SharedFunctions.PauseGame();
        Assert.False(Persist.PhysicsAudio.LoopAudioSource.isPlaying);
        menu.MarkBenchmarkPressStart();
        menu.OpenGameMenu();
        menu.SFXSlider.value = 0.5f;
        menu.CloseGameMenu();
        float pausedAt = Time.time;
        EngineLoop.RunSeconds(1);

        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(pausedAt, Time.time);
        Assert.False(menu.gameObject.activeSelf);
        Assert.Contains("SFXVolume\t" + (20 * Mathf.Log10(0.5f)).ToString(System.Globalization.CultureInfo.InvariantCulture), File.ReadAllText(settings));
        SharedFunctions.ResumeGame();
        EngineLoop.RunSeconds(1);
        Assert.True(Time.time > pausedAt);
        Assert.True(Persist.PhysicsAudio.LoopAudioSource.isPlaying);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
