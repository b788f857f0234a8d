using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The three interactive tutorials ("Arcade" = Pocket, Spin, Magnet) and the loading screen's how-to-play demo. The
// test plays the player: the instruction window's buttons, the ball button, dragging the cue ball round the rim,
// aiming at the marked point, moving the spin dot, charging and releasing, wind-up and help numbers, the polarity
// switch. Magnet's shots run on the host's contacts between balls; for Arcade and Spin the test plays the host's
// part: when the cue ball reaches the ball it was sent at they meet head on (the cue ball stops) and the ball drops
// into a pocket.
public class TutorialTests
{
    private static string Ex() => string.Join("\n", EngineLoop.Exceptions);

    private static PointerEventData Pointer() => new PointerEventData(EventSystem.current);

    private static void Press(MoustacheButton button)
    {
        button.OnPointerDown(Pointer());
        button.OnPointerUp(Pointer());
    }

    private static MainMenuStart Menu()
    {
        Assert.True(Boot.ToMainMenu(), Ex());
        Assert.True(EngineLoop.RunUntil(() => Boot.MainMenu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        return Boot.MainMenu;
    }

    private static void Open(MainMenuStart menu, string mode)
    {
        if (mode == "Arcade")
        {
            menu.OpenArcadePlay();
        }
        else if (mode == "Spin")
        {
            menu.OpenSpinPlay();
        }
        else
        {
            menu.OpenMagnetLevelSelection();
        }
    }

    // The mode's gameplay control: each mode's has the same members (ball button, shoot button, contact point...).
    private static dynamic Game(string mode) => mode == "Arcade" ? Persist.PocketGameplay : mode == "Spin" ? (dynamic)Persist.SpinGameplay : Persist.MagnetGameplay;

    private static MonoBehaviour Running() => new MonoBehaviour[] { EngineLoop.LiveObjects<PocketTutorialControl>().FirstOrDefault(), EngineLoop.LiveObjects<SpinTutorialControl>().FirstOrDefault(), EngineLoop.LiveObjects<MagnetTutorialControl>().FirstOrDefault() }.FirstOrDefault(t => t != null && t.enabled);

    // What the player reads off the screen: the tutorial's step, and the point its marker shows.
    private static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

    private static int Step(MonoBehaviour tutorial) => Field<int>(tutorial, "InstructionIndex");

    // Per mode, the steps that wait for: the cue ball dragged into place, the aim at the marked point, the spin dot
    // moved down, a shot.
    private static readonly Dictionary<string, (int[] Place, int Aim, int Dot, int[] Shots)> Steps = new Dictionary<string, (int[], int, int, int[])>
    {
        ["Arcade"] = (new[] { 2, 5, 10 }, 6, 11, new[] { 3, 7, 12, 15, 18, 20 }),
        ["Spin"] = (new int[0], 4, 8, new[] { 2, 5, 9, 14, 15, 16 }),
        ["Magnet"] = (new[] { 2, 5, 10 }, 6, 11, new[] { 3, 7, 12, 17, 19 })
    };

    // The ball each Arcade and Spin shot is meant to sink.
    private static Rigidbody Target(string mode, int step)
    {
        if (mode == "Arcade")
        {
            return Persist.PocketMarbleCollection[step < 7 ? 0 : step < 12 ? 1 : step < 14 ? 2 : Persist.PocketMarbleCollection[3].Pocketed ? 4 : 3].RigidbodyMarble;
        }
        return mode == "Spin" ? Persist.SpinMarbleCollection[step == 2 || step == 14 ? 0 : step == 5 || step == 15 ? 1 : 2].RigidbodyMarble : null;
    }

    // The instruction window's first button, once for each instruction shown.
    private static string answered;

    private static bool Answer(InputWindowControl window)
    {
        if (!window.gameObject.activeSelf || !window.Button1.gameObject.activeSelf || window.MainText.text == answered)
        {
            return false;
        }
        answered = window.MainText.text;
        Press(window.Button1);
        return true;
    }

    // The action the tutorial's current step waits for.
    private static void Play(string mode, MonoBehaviour tutorial)
    {
        dynamic game = Game(mode);
        int step = Step(tutorial);
        MonoBehaviour playcircle = mode == "Arcade" ? Persist.PocketPlaycircle : mode == "Spin" ? (MonoBehaviour)Persist.SpinPlaycircle : Persist.MagnetPlaycircle;
        GameObject ball = game.BallButton;
        ShootButtonControl shoot = game.BreakPowerButton;
        ShooterContactPointControl dot = game.ShooterContactPoint;
        if (Answer(((dynamic)tutorial).InstructionText))
        {
            return;
        }
        if (Steps[mode].Place.Contains(step))
        {
            dynamic dome = mode == "Arcade" ? Persist.PocketRotationDome : (dynamic)Persist.MagnetRotationDome;
            Place(dome.PrimaryCameraPivot, dome, Field<Vector3>(tutorial, "DestinationPositionHolder"));
        }
        else if (step == Steps[mode].Aim)
        {
            Aim(playcircle, Field<Vector3>(tutorial, "DestinationPositionHolder"));
        }
        else if (step == Steps[mode].Dot)
        {
            dot.OnPointerDown(Pointer());
            Input.mousePosition = dot.Holder.rectTransform.position + new Vector3(0f, -48f, 0f);
            EngineLoop.RunFrames(2);
            dot.OnPointerUp(Pointer());
        }
        else if (mode == "Magnet" && step == 18)
        {
            Press(Persist.MagnetGameplay.PolarizingButton);
        }
        else if (ball.activeInHierarchy && ball.GetComponent<UnityEngine.UI.Image>().enabled && !game.AimingStarted)
        {
            Press(ball.GetComponent<MoustacheButton>());
        }
        else if (Steps[mode].Shots.Contains(step) && game.AimingStarted && shoot.ButtonImage.enabled && shoot.gameObject.activeInHierarchy)
        {
            // On the turning table the shoot button works only in the step's window ("Press!"): till then the
            // player holds the help numbers and the wind-up.
            if (!shoot.enabled)
            {
                Persist.SpinGameplay.HelpNotificatorsButton.OnPointerDown(Pointer());
                Persist.SpinGameplay.WindUpButton.OnPointerDown(Pointer());
                Assert.True(EngineLoop.RunUntil(() => shoot.enabled, 3000), Ex());
                Persist.SpinGameplay.WindUpButton.OnPointerUp(Pointer());
                Persist.SpinGameplay.HelpNotificatorsButton.OnPointerUp(Pointer());
            }
            Rigidbody target = Target(mode, step);
            if (target != null || step == 19)
            {
                Aim(playcircle, (target ?? Persist.MagnetMarbleCollection[4].RigidbodyMarble).position);
            }
            Charge(shoot, 0.95f);
            if (target != null)
            {
                Component pocket = mode == "Arcade" ? EngineLoop.LiveObjects<PocketDetection>().First() : (Component)EngineLoop.LiveObjects<GenericDetector>().First();
                Meet(game.CurrentShooter.ShooterRigidbody, target, pocket, mode == "Arcade" ? Persist.PocketGameplay.CollectionHole : pocket.transform.position);
            }
        }
    }

    // A drag outside the play circle turns the camera pivot, carrying the cue ball round the rim, until the ball lies
    // on the ray from the centre through the given point.
    private static void Place(Transform pivot, MonoBehaviour dome, Vector3 target)
    {
        float turn = Vector3.SignedAngle(pivot.forward, -new Vector3(target.x, 0f, target.z), Vector3.up);
        Vector3 centre = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
        Input.mousePosition = centre + new Vector3(300f, 0f, 0f);
        dome.SendMessage("OnPointerDown", Pointer());
        for (float swept = 0f; Mathf.Abs(swept) < Mathf.Abs(turn);)
        {
            swept += Mathf.Clamp(turn - swept, -40f, 40f);
            Input.mousePosition = centre + Quaternion.Euler(0f, 0f, swept) * new Vector3(300f, 0f, 0f);
            EngineLoop.Step();
        }
        dome.SendMessage("OnPointerUp", Pointer());
    }

    // A tap on the play circle aims at the tapped point.
    private static void Aim(MonoBehaviour playcircle, Vector3 target)
    {
        PointerEventData tap = Pointer();
        tap.pointerPressRaycast = new RaycastResult { worldPosition = target };
        playcircle.SendMessage("OnPointerDown", tap);
        playcircle.SendMessage("OnPointerUp", tap);
    }

    // The shoot button held until the charge reaches the given power, and let go.
    private static void Charge(ShootButtonControl button, float power)
    {
        Input.mousePosition = button.ButtonImage.rectTransform.position + new Vector3(50f, 0f, 0f);
        button.OnPointerDown(Pointer());
        Assert.True(EngineLoop.RunUntil(() => button.CurrentCharge >= power, 300), Ex());
        button.OnPointerUp(Pointer());
    }

    // The host's part for a shot at a ball: when the rolling cue ball reaches it, they meet head on (the cue ball
    // stops) and the ball rolls into a pocket: its trigger fires and the ball lies in it.
    private static void Meet(Rigidbody cue, Rigidbody ball, Component pocket, Vector3 inPocket)
    {
        Assert.True(EngineLoop.RunUntil(() => Vector3.Distance(cue.position, ball.position) < 0.14f, 600), "the cue ball missed\n" + Ex());
        cue.SendMessage("OnCollisionEnter", new Collision(ball.GetComponent<Collider>(), cue.position, cue.velocity));
        ball.SendMessage("OnCollisionEnter", new Collision(cue.GetComponent<Collider>(), ball.position, -cue.velocity));
        cue.velocity = Vector3.zero;
        pocket.SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
        ball.position = inPocket;
        ball.velocity = Vector3.zero;
    }

    // From the tutorial's start (once the loading screen has handed over) to its "Let's play!": normal play begins.
    private static void RunTutorial(string mode)
    {
        Assert.True(EngineLoop.RunUntil(() => Running() != null && Persist.CurrentLoader == null, 3000), Ex());
        MonoBehaviour tutorial = Running();
        answered = null;
        for (int actions = 0; tutorial.enabled; actions++)
        {
            Assert.True(actions < 400, "stuck at step " + Step(tutorial) + "\n" + Ex());
            Play(mode, tutorial);
            EngineLoop.RunFrames(10);
        }
        EngineLoop.RunFrames(30);
        Assert.Null(Running());
        Assert.True(Game(mode).enabled);
        if (mode == "Magnet")
        {
            Assert.Equal("SLR5P", Persist.MagnetGameplay.MagnetPlaygroundStartControl.LoadedLevel.LevelId);
            // The polarizing button that the tutorial switched on keeps its label's scale (its text doesn't shrink).
            Assert.Equal(Vector3.one, Persist.MagnetGameplay.PolarizingButton.MoustacheText.rectTransform.localScale);
        }
        Assert.Empty(EngineLoop.Exceptions);
    }

    private static readonly Dictionary<string, string> Reward = new Dictionary<string, string> { ["Arcade"] = "DI3SO", ["Spin"] = "P82OG", ["Magnet"] = "SIQE7" };

    // A new game's first visit to a mode plays its tutorial to the end: its reward shooter is unlocked and 100 yellow
    // gems credited (150 to start with), both saved.
    [Theory]
    [InlineData("Arcade")]
    [InlineData("Spin")]
    [InlineData("Magnet")]
    public void ANewGamesFirstVisitPlaysTheTutorialToItsReward(string mode)
    {
        GameHost.Fresh("tutorial-" + mode);
        Boot.Register();
        Open(Menu(), mode);
        RunTutorial(mode);
        Assert.False(ShooterMaterialFunctions.CheckShooterLockedState(Reward[mode]));
        Assert.Equal(new[] { 250f, 0f }, CurrencyControl.GetCurrencyValues());

        GameHost.Restart();
        Boot.Register();
        Menu();
        Assert.False(ShooterMaterialFunctions.CheckShooterLockedState(Reward[mode]));
        Assert.Equal(new[] { 250f, 0f }, CurrencyControl.GetCurrencyValues());
    }

    // A visit goes into the mode's tutorial while the mode's own reward shooter is locked, whatever the other modes'
    // are; once it is unlocked, the mode's panel opens instead.
    [Theory]
    [InlineData("Arcade", "PlaygroundPocket", 4)]
    [InlineData("Spin", "PlaygroundSpin", 6)]
    [InlineData("Magnet", "PlaygroundMagnet", 2)]
    public void AVisitGoesIntoTheTutorialUntilItsRewardShooterIsUnlocked(string mode, string scene, int panel)
    {
        GameHost.Fresh("tutorial-check");
        Boot.Register();
        MainMenuStart menu = Menu();
        foreach (string other in new[] { "DI3SO", "P82OG", "SIQE7" }.Where(id => id != Reward[mode]))
        {
            ShooterMaterialFunctions.UnlockShooter(other, true);
        }
        Open(menu, mode);
        Assert.True(EngineLoop.RunUntil(() => Persist.SceneLoad != null, 600), Ex());
        Assert.Equal(scene, Persist.SceneLoad.SceneName);
        Assert.False(Persist.SceneLoad.Tutorial);

        GameHost.Restart();
        Boot.Register();
        menu = Menu();
        ShooterMaterialFunctions.UnlockShooter(Reward[mode], true);
        Open(menu, mode);
        EngineLoop.RunFrames(60);
        Assert.Null(Persist.SceneLoad);
        Assert.Equal(panel, menu.MainMenuAnimator.GetInteger("SideMenusLeftState"));
    }

    // The main menu's replay question: "No" leaves the menu be; "Yes" plays the tutorial again, which (another
    // mode's tutorial not done) offers to skip the basic shooting, and its end grants nothing again.
    [Theory]
    [InlineData("Arcade")]
    [InlineData("Spin")]
    [InlineData("Magnet")]
    public void AReplayedTutorialGrantsNothingAgain(string mode)
    {
        GameHost.Fresh("tutorial-replay");
        Boot.Register();
        MainMenuStart menu = Menu();
        ShooterMaterialFunctions.UnlockShooter(Reward[mode], true);
        InputWindowControl window = menu.GalleryHolder.InputWindow;
        menu.StartTutorial(mode);
        Press(window.Button2);
        EngineLoop.RunFrames(120);
        Assert.Null(Persist.SceneLoad);
        Assert.False(window.gameObject.activeSelf);

        menu.StartTutorial(mode);
        Press(window.Button1);
        Assert.True(EngineLoop.RunUntil(() => Running() != null && Persist.CurrentLoader == null, 3000), Ex());
        EngineLoop.RunFrames(10);
        InputWindowControl instructions = ((dynamic)Running()).InstructionText;
        Assert.Contains("skip the basic shooting training", instructions.MainText.text);
        RunTutorial(mode);
        Assert.Equal(new[] { 150f, 0f }, CurrencyControl.GetCurrencyValues());
    }

    // The loading screen of a round shows the mode's how-to-play demo: its animator's events show and shoot the
    // shooter and number the steps (Spin three, the others four), the shadows follow the balls; its Play button hands
    // over to the loaded playground.
    [Theory]
    [InlineData("Arcade", "4+.")]
    [InlineData("Spin", "3+.")]
    public void TheLoadingScreensDemoPlaysAndPlayHandsOver(string mode, string lastStep)
    {
        GameHost.Fresh("tutorial-demo");
        Boot.Register();
        MainMenuStart menu = Menu();
        ShooterMaterialFunctions.UnlockShooter(Reward[mode], true);
        if (mode == "Spin")
        {
            menu.StartSpin(true);
        }
        else
        {
            menu.StartPocket(true);
        }
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.FindInScene<TutorialControl>()?.DisplayAnimator.enabled == true, 3000), Ex());
        TutorialControl demo = EngineLoop.FindInScene<TutorialControl>();
        Assert.True(EngineLoop.RunUntil(() => demo.ActionIndex.text == lastStep, 3000), Ex());
        Assert.True(demo.Shooter.gameObject.activeSelf);
        Assert.False(demo.AimingHelper.gameObject.activeSelf);
        Assert.InRange(demo.Shooter.transform.position.z - demo.ShooterPosition.z, 0.1f, 2f);
        // The balls' shadows follow the balls.
        foreach ((Transform ball, SphereShadowControl shadow) in new[] { (demo.Shooter.transform, demo.Shooter.SphereShadow), (demo.Marble.transform, demo.Marble.SphereShadow) })
        {
            Assert.True(Vector3.Distance(ball.position, shadow.transform.position) < 0.01f, ball.name + " " + ball.position + " shadow " + shadow.transform.position);
        }
        GameHost.PressPlayOnLoadingScreen();
        EngineLoop.RunSeconds(3.5f);
        Assert.Null(EngineLoop.FindInScene<TutorialControl>());
        Assert.True(Game(mode).enabled);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A loading screen whose transition is a colour fade fades its elements in once the transition ends, loads the
    // round and hands over.
    [Fact]
    public void ALoadingScreenWithAColourFadeLoadsTheRound()
    {
        GameHost.Fresh("tutorial-colour-fade");
        Boot.Register();
        EngineLoop.RegisterScene("LoadingSceneTutorial", () =>
        {
            LoadingSceneTutorial.Setup();
            EngineLoop.FindInScene<LoadingScreenControl>().TransitionControl.ColorFade = true;
        });
        MainMenuStart menu = Menu();
        ShooterMaterialFunctions.UnlockShooter(Reward["Arcade"], true);
        menu.StartPocket(true);
        GameHost.PressPlayOnLoadingScreen();
        Assert.True(EngineLoop.RunUntil(() => Persist.PocketGameplay.BallButton.activeInHierarchy, 3000), Ex());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
