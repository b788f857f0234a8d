using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

// Graphics auto-optimisation: frame timings in (the host's fast or slow machine), vSync, MSAA and render scale out.
public class GraphicsTests : IDisposable
{
    private static string Ex() => string.Join("\n", EngineLoop.Exceptions);

    private static string SettingsFile => Path.Combine(Application.persistentDataPath, "settings");

    private static string State => UniversalRenderPipeline.asset.msaaSampleCount + "/" + UniversalRenderPipeline.asset.renderScale + "/" + QualitySettings.vSyncCount;

    // The host's machine: every frame takes this many milliseconds on the CPU and the GPU.
    private static void Machine(double? milliseconds)
    {
        FrameTimingManager.HostCpuFrameTime = milliseconds;
        FrameTimingManager.HostGpuFrameTime = milliseconds;
    }

    public void Dispose() => Machine(null);

    // From the usable main menu (a new game with the Pocket tutorial done) into a Pocket round.
    private static void StartPocketRound()
    {
        MainMenuStart menu = Boot.MainMenu;
        ShooterMaterialFunctions.UnlockShooter("DI3SO", true);
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.OpenArcadePlay();
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.StartPocket(true);
        GameHost.PressPlayOnLoadingScreen();
        Assert.True(EngineLoop.RunUntil(() => Persist.PocketGameplay.BallButton.activeInHierarchy, 3000), Ex());
    }

    // Starts a Pocket round and runs until the settings file is written; answers the distinct MSAA/render
    // scale/vSync states the frames went through.
    private static List<string> PocketRoundUntilSaved()
    {
        List<string> states = new List<string> { State };
        Action record = () =>
        {
            if (states.Last() != State)
            {
                states.Add(State);
            }
        };
        EngineLoop.FrameEnded += record;
        StartPocketRound();
        Assert.True(EngineLoop.RunUntil(() => File.Exists(SettingsFile), 2000), Ex());
        EngineLoop.FrameEnded -= record;
        return states;
    }

    [Fact]
    public void SlowFramesLowerQualityStepByStepAndTheNextStartAppliesItWithoutCollecting()
    {
        GameHost.Fresh("graphics-slow");
        Boot.Register();
        Assert.True(Boot.ToMainMenu(), Ex());
        Machine(40);

        // MSAA off, then render scale down to 0.7; still over 17 ms, so again from the top at vSync 2 (34 ms).
        Assert.Equal(new[] { "4/1/1", "8/1/1", "1/1/1", "1/0.9/1", "1/0.8/1", "1/0.7/1", "8/1/2", "1/1/2", "1/0.9/2", "1/0.8/2", "1/0.7/2" }, PocketRoundUntilSaved());
        Assert.Contains("VSync\t2", File.ReadAllLines(SettingsFile));
        Assert.Contains("MSAA\t1", File.ReadAllLines(SettingsFile));
        Assert.Contains("RenderScale\t0.7", File.ReadAllLines(SettingsFile));
        Assert.Contains("Frames: 55 GPU: 40 CPU: 40", Persist.GraphicsOptimizationInput.FPS.text);

        // The next start applies the saved values at the main menu, and its options panel shows them.
        GameHost.Restart();
        Boot.Register();
        Assert.True(Boot.ToMainMenu(), Ex());
        Assert.Equal("1/0.7/2", State);
        Assert.True(EngineLoop.RunUntil(() => Boot.MainMenu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        Boot.MainMenu.OpenOptionsPanel();
        Assert.Equal("No", Boot.MainMenu.SettingsInput.AntialiasingDisplay.text);
        Assert.Equal(0f, Boot.MainMenu.SettingsInput.AntialiasingSlider.value);
        Assert.True(Boot.MainMenu.SettingsInput.VSyncToggle.isOn);
        Boot.MainMenu.HideOptionsPanel();

        // The round does not collect again.
        StartPocketRound();
        EngineLoop.RunSeconds(5);
        Assert.Empty(EngineLoop.LiveObjects<GraphicsOptimizationDataCollector>());
        Assert.Equal("1/0.7/2", State);

        // The menu button held for over 3 s shows the frame data instead of the game menu.
        GameMenuControl gameMenu = Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.GameMenu;
        gameMenu.MarkBenchmarkPressStart();
        EngineLoop.RunSeconds(3.1f);
        gameMenu.OpenGameMenu();
        EngineLoop.RunFrames(10);
        Assert.False(gameMenu.gameObject.activeSelf);
        Text display = Persist.GraphicsOptimizationInput.FPS;
        Assert.True(display.gameObject.activeInHierarchy);
        Assert.EndsWith("CPU Frame Time: 40\nGPU Frame Time: 40", display.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FastFramesKeepFullQuality()
    {
        GameHost.Fresh("graphics-fast");
        Boot.Register();
        Assert.True(Boot.ToMainMenu(), Ex());
        Machine(10);

        Assert.Equal(new[] { "4/1/1", "8/1/1" }, PocketRoundUntilSaved());
        Assert.Contains("MSAA\t8", File.ReadAllLines(SettingsFile));
        Assert.Equal("VSync Target: 1\nFrames: 55 GPU: 10 CPU: 10", Persist.GraphicsOptimizationInput.FPS.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Saved low settings are applied at the main menu; a forced run from the main menu's options or from the game
    // menu in a round starts again from full quality, shows "calculating" until it ends and saves its own result.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AForcedRunIgnoresTheSavedSettings(bool fromGameMenu)
    {
        GameHost.Fresh("graphics-forced");
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllLines(SettingsFile, new[] { "VSync\t2", "MSAA\t1", "RenderScale\t0.7" });
        Boot.Register();
        Assert.True(Boot.ToMainMenu(), Ex());
        Assert.Equal("1/0.7/2", State);
        Machine(10);
        GameMenuControl options = Boot.MainMenu.SettingsInput;
        if (fromGameMenu)
        {
            StartPocketRound();
            Assert.Equal("1/0.7/2", State);
            options = Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.GameMenu;
            // The menu button, pressed and let go at once, opens the game menu.
            options.MarkBenchmarkPressStart();
            options.OpenGameMenu();
            Assert.True(options.gameObject.activeSelf);
            EngineLoop.RunSeconds(1);
            options.ToggleWindows(true);
            options.ForceGraphicsOptimization();
        }
        else
        {
            Assert.True(EngineLoop.RunUntil(() => Boot.MainMenu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
            Boot.MainMenu.TriggerForcedOptimization();
        }
        Assert.Equal("8/1/1", State);
        Assert.True(options.CalculatingNotification.activeSelf);
        EngineLoop.RunFrames(30);
        Assert.True(options.CalculatingNotification.activeSelf);
        Assert.Contains("MSAA\t1", File.ReadAllLines(SettingsFile));

        Assert.True(EngineLoop.RunUntil(() => !options.CalculatingNotification.activeSelf, 600), Ex());
        Assert.Equal("8/1/1", State);
        Assert.Contains("MSAA\t8", File.ReadAllLines(SettingsFile));
        Assert.Equal("x8", options.AntialiasingDisplay.text);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
