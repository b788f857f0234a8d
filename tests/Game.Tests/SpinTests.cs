using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

public class SpinTests
{
    private readonly ITestOutputHelper log;
    public SpinTests(ITestOutputHelper log) { this.log = log; }
    private static string Ex() => string.Join("\n", EngineLoop.Exceptions);

    [Fact]
    public void Explore()
    {
        GameHost.Fresh("spin");
        Boot.Register();
        Assert.True(Boot.ToMainMenu(), Ex());
        MainMenuStart menu = Boot.MainMenu;
        ShooterMaterialFunctions.UnlockShooter("P82OG", true);
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.OpenSpinPlay();
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        log.WriteLine("after open: ex " + Ex());
        menu.StartSpin(true);
        for (int i = 0; i < 400; i++) { EngineLoop.Step(); var st = EngineLoop.FindInScene<SpinPlaygroundStart>(); if (st != null || i % 50 == 0) log.WriteLine(i + " start " + (st != null) + " sg " + (Persist.SpinGameplay != null) + " ex " + EngineLoop.Exceptions.Count); if (Persist.SpinGameplay != null || st != null) break; }
        EngineLoop.Step(); foreach (var e in EngineLoop.Exceptions) log.WriteLine(e.ToString());
        Assert.True(EngineLoop.RunUntil(() => Persist.SpinGameplay != null, 3000), string.Join("\n", EngineLoop.Exceptions.Select(e => e.GetType().Name + ": " + e.Message + " @ " + e.StackTrace.Split("\n")[0]).Distinct()));
        log.WriteLine("playground; ex: " + Ex());
        EngineLoop.RunFrames(300);
        LoadingScreenControl loader = EngineLoop.FindInScene<LoadingScreenControl>();
        loader?.ActivateSceneFromTutorial();
        Assert.True(EngineLoop.RunUntil(() => Persist.CurrentLoader == null, 2000), Ex());
        log.WriteLine("started; ex: " + Ex());
        SpinGameplayControl game = Persist.SpinGameplay;
        EngineLoop.RunUntil(() => game.BallButton.activeInHierarchy, 2000);
        log.WriteLine("ball button " + game.BallButton.activeInHierarchy + " tut " + game.SpinPlaygroundStartControl.Tutorial + " ex " + Ex());
        foreach (SpinMarble m in Persist.SpinMarbleCollection) log.WriteLine(m.name + " " + m.transform.position + " act " + m.gameObject.activeInHierarchy);
        log.WriteLine("border " + game.BorderTransform.eulerAngles + " shooter " + game.CurrentShooter.transform.position + " count " + game.RemainingShooters.ShootersCount);
    }
}
