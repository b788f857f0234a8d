using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class MagnetTests
{
    private static PointerEventData Pointer() => new PointerEventData(EventSystem.current);

    private static string Ex() => string.Join("\n", EngineLoop.Exceptions.Select(e => e.GetType().Name + " " + e.StackTrace.Split('\n')[0]).Distinct());

    [Fact]
    public void Explore()
    {
        GameHost.Fresh("magnet");
        Boot.Register();
        Assert.True(Boot.ToMainMenu(), Ex());
        MainMenuStart menu = Boot.MainMenu;
        ShooterMaterialFunctions.UnlockShooter("SIQE7", true);
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.OpenMagnetLevelSelection();
        EngineLoop.RunFrames(60);
        MagnetLevelSelection selection = menu.MagnetLevelSelectionHolder;
        MagnetPackEntry[] packs = selection.PackContentTransform.GetComponentsInChildren<MagnetPackEntry>(true);
        Console.WriteLine("packs " + string.Join(" | ", packs.Select(p => p.PackTitle.text + " " + p.PackProgress.text + " lock " + p.Lock.activeSelf + " en " + p.enabled)) + " title " + selection.Title.text + " stars " + selection.StarsIndicator.text);
        packs[0].OnPointerDown(Pointer());
        packs[0].OnPointerUp(Pointer());
        MagnetLevelEntry[] levels = selection.LevelContentTransform.GetComponentsInChildren<MagnetLevelEntry>(true);
        Console.WriteLine("levels " + string.Join(" | ", levels.Select(l => l.LevelIndicator.text + " lock " + l.Lock.activeSelf)) + " title " + selection.Title.text);
        Console.WriteLine("ex: " + Ex());
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        levels[0].OnPointerDown(Pointer());
        levels[0].OnPointerUp(Pointer());
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.FindInScene<LoadingScreenControl>() != null, 2000), Ex());
        Console.WriteLine("loading; ex: " + Ex());
        EngineLoop.RunUntil(() => Persist.MagnetGameplay != null, 2000);
        LoadingScreenControl l0 = EngineLoop.FindInScene<LoadingScreenControl>();
        Console.WriteLine("scenes " + UnityEngine.SceneManagement.SceneManager.sceneCount + " loader " + (l0 != null) + " enabled " + l0?.enabled + " alpha " + l0?.LoadingElements.alpha + " sceneload " + Persist.SceneLoad?.SceneName);
        Assert.True(Persist.MagnetGameplay != null, Ex());
        Console.WriteLine("playground; ex: " + Ex());
        EngineLoop.RunFrames(300);
        LoadingScreenControl loader = EngineLoop.FindInScene<LoadingScreenControl>();
        loader?.ActivateSceneFromTutorial();
        Assert.True(EngineLoop.RunUntil(() => Persist.CurrentLoader == null, 2000), Ex());
        Console.WriteLine("started; ex: " + Ex());
        MagnetGameplayControl game = Persist.MagnetGameplay;
        Console.WriteLine("level " + game.MagnetPlaygroundStartControl.LoadedLevel.LevelId + " marbles " + game.ActiveMarblesList.Count + " shooters " + game.RemainingShooters.ShootersCount + " enabled " + game.enabled);
        foreach (MagnetMarble m in game.ActiveMarblesList)
        {
            Console.WriteLine(" marble " + m.transform.position + " neg " + m.NegativePolarity);
        }
        Play(game, 2, 3, 0.55f);
        Dump(game);
        Play(game, 0, 1, 0.64f);
        Dump(game);
        MagnetOutcomeControl outcome = game.MagnetPlaygroundStartControl.OutcomeControl;
        Console.WriteLine("outcome " + outcome.OutcomeWindow.activeSelf + " stars " + string.Join(",", outcome.OutcomeWindowStars.Select(st => st.color == Color.yellow)) + " next " + outcome.NextLevelButton.activeSelf + " gems " + string.Join(",", CurrencyControl.GetCurrencyValues()));
        EngineLoop.RunFrames(300);
        Dump(game);
        outcome.LoadNextLevel();
        EngineLoop.RunFrames(120);
        Console.WriteLine("next: level " + game.MagnetPlaygroundStartControl.LoadedLevel.LevelId + " outcome " + outcome.OutcomeWindow.activeSelf + " timescale " + Time.timeScale);
        Dump(game);
        outcome.GameMenu.ReturnToMainMenu();
        Assert.True(EngineLoop.RunUntil(() => Boot.MainMenuUsable, 5000), Ex());
        menu = Boot.MainMenu;
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.OpenMagnetLevelSelection();
        EngineLoop.RunFrames(60);
        selection = menu.MagnetLevelSelectionHolder;
        packs = selection.PackContentTransform.GetComponentsInChildren<MagnetPackEntry>(true);
        Console.WriteLine("packs " + string.Join(" | ", packs.Select(p => p.PackTitle.text + " " + p.PackProgress.text + " lock " + p.Lock.activeSelf + " en " + p.enabled)) + " title " + selection.Title.text + " stars " + selection.StarsIndicator.text);
        packs[0].OnPointerDown(Pointer());
        packs[0].OnPointerUp(Pointer());
        levels = selection.LevelContentTransform.GetComponentsInChildren<MagnetLevelEntry>(true);
        Console.WriteLine("levels " + string.Join(" | ", levels.Select(l => l.LevelIndicator.text + " lock " + l.Lock.activeSelf + " stars " + l.Stars.Count(x => x.activeSelf))) + " title " + selection.Title.text + " stars " + selection.StarsIndicator.text);
        Console.WriteLine("ex: " + Ex());
    }

    private static MagnetGameplayControl StartLevel(string levelId)
    {
        GameHost.Fresh("magnet-" + levelId);
        Boot.Register();
        Assert.True(Boot.ToMainMenu(), Ex());
        ShooterMaterialFunctions.UnlockShooter("SIQE7", true);
        Assert.True(EngineLoop.RunUntil(() => Boot.MainMenu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        Boot.MainMenu.MagnetLevelSelectionHolder.LoadMagnetLevel(levelId);
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.FindInScene<LoadingScreenControl>()?.TutorialControlInput.PlayButton.gameObject.activeSelf == true, 3000), Ex());
        EngineLoop.FindInScene<LoadingScreenControl>().ActivateSceneFromTutorial();
        Assert.True(EngineLoop.RunUntil(() => Persist.CurrentLoader == null && Persist.MagnetGameplay != null, 3000), Ex());
        return Persist.MagnetGameplay;
    }

    [Fact]
    public void ExploreDepleted()
    {
        MagnetGameplayControl game = StartLevel("SLR5P");
        MagnetOutcomeControl outcome = game.MagnetPlaygroundStartControl.OutcomeControl;
        for (int i = 0; i < 3; i++)
        {
            Play(game, 0, 2, 0.1f);
            Dump(game);
        }
        Console.WriteLine("outcome " + outcome.OutcomeWindow.activeSelf + " flags " + outcome.OutcomeFlags[0].gameObject.activeSelf + outcome.OutcomeFlags[1].gameObject.activeSelf + " input " + outcome.InputWindow.gameObject.activeSelf);
        EngineLoop.RunSeconds(3);
        Console.WriteLine("input " + outcome.InputWindow.gameObject.activeSelf + " " + outcome.InputWindow.MainText.text + " b1 " + outcome.InputWindow.Button1.MoustacheText.text);
        Press(outcome.InputWindow.Button1);
        EngineLoop.RunSeconds(1);
        Console.WriteLine("input " + outcome.InputWindow.gameObject.activeSelf + " " + outcome.InputWindow.MainText.text + " b1 " + outcome.InputWindow.Button1.MoustacheText.text + " b2 " + outcome.InputWindow.Button2.MoustacheText.text);
        Press(outcome.InputWindow.Button1);
        EngineLoop.RunSeconds(1);
        Console.WriteLine("input " + outcome.InputWindow.gameObject.activeSelf + " " + outcome.InputWindow.MainText.text + " b1 " + outcome.InputWindow.Button1.MoustacheText.text + " b2 " + outcome.InputWindow.Button2.MoustacheText.text);
        Press(outcome.InputWindow.Button1);
        EngineLoop.RunSeconds(1);
        Console.WriteLine("after buy: outcome " + outcome.OutcomeWindow.activeSelf + " gems " + string.Join(",", CurrencyControl.GetCurrencyValues()) + " left " + game.RemainingShooters.ShootersCount + " aiming " + game.AimingStarted + " timescale " + Time.timeScale);
        Play(game, 2, 3, 0.55f);
        Dump(game);
        Console.WriteLine("outcome " + outcome.OutcomeWindow.activeSelf + " flags " + outcome.OutcomeFlags[0].gameObject.activeSelf + outcome.OutcomeFlags[1].gameObject.activeSelf);
        Console.WriteLine("ex: " + Ex());
    }

    [Fact]
    public void ExploreBumper()
    {
        MagnetGameplayControl game = StartLevel("1VA7L");
        Dump(game);
        MagnetPlaygroundStart start = game.MagnetPlaygroundStartControl;
        Console.WriteLine("bumpers " + string.Join(",", start.BumpersInput.Select(b => b.gameObject.activeSelf + " " + b.transform.position + " " + b.transform.localScale.x)) + " zones " + string.Join(",", start.ModificationZonesInput.Select(b => b.gameObject.activeSelf + " " + b.transform.position + " " + b.transform.localScale.x)));
        game.StartAiming();
        EngineLoop.RunFrames(2);
        Press(game.PolarizingButton);
        Console.WriteLine("polarizing " + game.CurrentShooter.Polarizing + " sprite " + game.PolarizingButton.MoustacheImage.sprite.name);
        Play(game, 5, new Vector3(0.74f, 0f, 0.019f), 0.93f);
        Dump(game);
        Console.WriteLine("fields " + string.Join(",", game.ActiveMarblesList.Select(m => m.MagneticFieldActive)) + " polarizing " + game.CurrentShooter.Polarizing + " sprite " + game.PolarizingButton.MoustacheImage.sprite.name);
        Play(game, 1, new Vector3(-0.112f, 0f, -0.287f), 0.8f);
        Dump(game);
        Console.WriteLine("ex: " + Ex());
    }

    [Theory]
    [InlineData(0.66f)]
    [InlineData(0.7f)]
    [InlineData(0.76f)]
    public void ExploreOff(float charge)
    {
        MagnetGameplayControl game = StartLevel("SLR5P");
        MagnetOutcomeControl outcome = game.MagnetPlaygroundStartControl.OutcomeControl;
        Play(game, 1, game.ActiveMarblesList[1].transform.position * 2f, charge);
        Dump(game);
        Console.WriteLine("outcome " + outcome.OutcomeWindow.activeSelf + " flags " + outcome.OutcomeFlags[0].gameObject.activeSelf + outcome.OutcomeFlags[1].gameObject.activeSelf + " r " + new Vector2(game.ActiveMarblesList[1].transform.position.x, game.ActiveMarblesList[1].transform.position.z).magnitude);
        EngineLoop.RunSeconds(4);
        Console.WriteLine("input " + outcome.InputWindow.gameObject.activeSelf + " next " + outcome.NextLevelButton.activeSelf);
    }

    private static void Press(MoustacheButton button)
    {
        button.OnPointerDown(Pointer());
        button.OnPointerUp(Pointer());
    }

    private static void Dump(MagnetGameplayControl game)
    {
        foreach (MagnetMarble m in game.ActiveMarblesList)
        {
            Console.WriteLine(" marble " + m.transform.position + " neg " + m.NegativePolarity + " paired " + m.Paired + " sleep " + m.RigidbodyMarble.IsSleeping());
        }
        Console.WriteLine(" shooter " + game.CurrentShooter.transform.position + " left " + game.RemainingShooters.ShootersCount + " shots " + game.ShotsTaken + " aiming " + game.AimingStarted);
    }

    // Takes a shot at marble 'hit' so that it rolls toward marble 'toward': the table is turned (arrow keys) until the
    // shooter stands on the line through both, the marble is tapped to aim, and Space is held for the charge.
    private static void Play(MagnetGameplayControl game, int hit, int toward, float charge) => Play(game, hit, game.ActiveMarblesList[toward].transform.position, charge);

    private static void Play(MagnetGameplayControl game, int hit, Vector3 toward, float charge)
    {
        if (!game.AimingStarted)
        {
            game.StartAiming();
        }
        EngineLoop.RunFrames(2);
        Vector3 target = game.ActiveMarblesList[hit].transform.position;
        Vector3 line = target - toward;
        line.y = 0f;
        line.Normalize();
        Vector2 c = new Vector2(target.x, target.z);
        Vector2 u = new Vector2(line.x, line.z);
        float b = Vector2.Dot(c, u);
        float t = -b + Mathf.Sqrt(b * b - c.sqrMagnitude + 1.605f * 1.605f);
        Vector2 spot = c + u * t;
        float yaw = Mathf.Atan2(-spot.x, -spot.y) * Mathf.Rad2Deg;
        Transform pivot = Persist.MagnetRotationDome.PrimaryCameraPivot;
        KeyCode key = Mathf.DeltaAngle(pivot.eulerAngles.y, yaw) > 0 ? KeyCode.LeftArrow : KeyCode.RightArrow;
        Input.PressKey(key);
        Assert.True(EngineLoop.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(pivot.eulerAngles.y, yaw)) < 0.35f, 2000));
        Input.ReleaseKey(key);
        EngineLoop.RunFrames(1);
        PointerEventData tap = Pointer();
        tap.pointerPressRaycast = new RaycastResult { worldPosition = target };
        Persist.MagnetPlaycircle.OnPointerDown(tap);
        Persist.MagnetPlaycircle.OnPointerUp(tap);
        Input.PressKey(KeyCode.Space);
        EngineLoop.RunFrames(1);
        float from = game.BreakPowerButton.CurrentCharge;
        Assert.True(EngineLoop.RunUntil(() => game.BreakPowerButton.CurrentCharge >= charge, 200));
        Console.WriteLine("shot from " + game.CurrentShooter.transform.position + " yaw " + pivot.eulerAngles.y + " aim " + game.AimingHelper.forward + " charge " + game.BreakPowerButton.CurrentCharge);
        Input.ReleaseKey(KeyCode.Space);
        EngineLoop.RunFrames(2);
        Assert.True(EngineLoop.RunUntil(() => game.AimingStarted || game.MagnetPlaygroundStartControl.OutcomeControl.OutcomeWindow.activeSelf, 2000), Ex());
    }
}
