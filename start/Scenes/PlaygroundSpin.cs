// Set-up of the "PlaygroundSpin" scene: the centre table and the rotating ring with its border and pockets, the nine
// numbered marbles, the shooter, the shot, wind-up and help controls, camera, canvas with the numerators, score
// notices and arrow pointer, the outcome screen, input window and game menu.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Events;
using UnityEngine.UI;

public static class PlaygroundSpin
{
    private const float BallScale = 0.127f;
    // The centre table and the ring share one surface, at the height the marbles are placed on.
    private const float SurfaceY = 0.0135f;
    private const float PocketRadius = 1.42f;

    public static void Setup()
    {
        GameObject root = new GameObject("SpinPlayground");
        SpinPlaygroundStart start = root.AddComponent<SpinPlaygroundStart>();

        // Camera on a pivot at the table's centre, looking down.
        SpinRotationControl rotation = new GameObject("RotationDome").AddComponent<SpinRotationControl>();
        rotation.PrimaryCameraPivot = new GameObject("CameraPivot").transform;
        rotation.PrimaryCamera = new GameObject("PrimaryCamera").AddComponent<Camera>();
        rotation.PrimaryCamera.transform.SetParent(rotation.PrimaryCameraPivot);
        rotation.PrimaryCamera.transform.SetPositionAndRotation(new Vector3(0f, 5f, 0f), Quaternion.Euler(90f, 0f, 0f));
        start.SpinRotationInput = rotation;
        start.SpinPlaycircleInput = new GameObject("Playcircle").AddComponent<SpinPlaycircleControl>();

        // The table: the still centre (a non-trigger box with its top face at SurfaceY) and the border that turns
        // with the ring. The stand-in has no walls, so the ring's surface reaches past the border: a ball driven
        // out onto the ring stays on it instead of falling.
        GameObject table = new GameObject("Table");
        Surface(table, 2.75f);
        Canvas canvas = new GameObject("PlaygroundCanvas").AddComponent<Canvas>();
        SpinGameplayControl gameplay = new GameObject("Gameplay").AddComponent<SpinGameplayControl>();
        gameplay.BorderTransform = new GameObject("Border").transform;
        gameplay.BorderTransform.SetParent(table.transform);
        Surface(gameplay.BorderTransform.gameObject, 8f);
        // The ring and its pockets lie on layer 8, which the wall sounds' downward ray reads (mask 256): the border
        // sounds over the ring, the rubber over a pocket. The wall's trigger reports marbles (layer "Marbles") leaving it.
        gameplay.BorderTransform.gameObject.layer = 8;
        gameplay.WallCollisionDetectors = new GameObject("WallCollisionDetectors");
        gameplay.WallCollisionDetectors.transform.SetParent(gameplay.BorderTransform);
        gameplay.WallCollisionDetectors.AddComponent<WallCollisionDetector>().GameType = "Spin";

        // Four pockets in the ring, each a trigger whose detector calls SpinGameplayControl.EvaluateCollision, as
        // the scene's persistent listener does.
        for (int i = 0; i < 4; i++)
        {
            GameObject pocket = new GameObject("Pocket" + i);
            pocket.transform.SetParent(gameplay.BorderTransform);
            pocket.layer = 8;
            float angle = (45f + 90f * i) * Mathf.Deg2Rad;
            pocket.transform.position = new Vector3(Mathf.Cos(angle) * PocketRadius, 0f, Mathf.Sin(angle) * PocketRadius);
            pocket.AddComponent<SphereCollider>().isTrigger = true;
            GenericDetector detector = pocket.AddComponent<GenericDetector>();
            detector.OnEnterAction = new UnityEvent();
            detector.OnEnterAction.AddListener(Persistent(gameplay, nameof(SpinGameplayControl.EvaluateCollision)));
        }

        gameplay.Break = 2f;
        gameplay.GameplayUI = Parts.Child(canvas.transform, "GameplayUI");
        gameplay.AimingHelper = new GameObject("AimingHelper").transform;
        gameplay.AngleControlInput = new GameObject("AngleControl").AddComponent<AngleControl>();
        gameplay.AngleControlInput.Arrow = Parts.Child(gameplay.GameplayUI.transform, "Arrow").transform;
        gameplay.RemainingShooters = Parts.Child(gameplay.GameplayUI.transform, "RemainingShooters").AddComponent<RemainingShootersControl>();
        gameplay.RemainingShooters.ShootersIndicators = Parts.Many<Image>("ShooterIndicator", 4);
        gameplay.ShortcutsControl = new GameObject("Shortcuts").AddComponent<ShortcutsWindowControl>();
        gameplay.ShortcutsControl.GameMode = "Spin";
        gameplay.ShortcutsControl.gameObject.SetActive(false);

        gameplay.BreakPowerButton = Parts.ShootButton(gameplay.GameplayUI.transform);

        gameplay.BallButton = Parts.BallButton(gameplay.GameplayUI.transform, gameplay.StartAiming);

        gameplay.ShooterContactPoint = Parts.Child(gameplay.GameplayUI.transform, "ContactPoint").AddComponent<ShooterContactPointControl>();
        gameplay.ShooterContactPoint.Holder = Parts.Child(gameplay.ShooterContactPoint.transform, "Holder").AddComponent<Image>();
        gameplay.ShooterContactPoint.MirrorHolder = Parts.Child(gameplay.ShooterContactPoint.transform, "MirrorHolder").AddComponent<Image>();

        // The numbers over the marbles, hidden until the help button is held.
        SpinMarbleNumerationHelper numeration = Parts.Child(canvas.transform, "NumerationHelper").AddComponent<SpinMarbleNumerationHelper>();
        start.NumerationHelper = numeration;

        // Wind-up and help: held buttons (down starts, up ends).
        gameplay.WindUpButton = HeldButton(gameplay.GameplayUI.transform, "WindUpButton", () => gameplay.WindUp(true), () => gameplay.WindUp(false));
        gameplay.HelpNotificatorsButton = HeldButton(gameplay.GameplayUI.transform, "HelpNotificatorsButton", () => numeration.ControlNumeratorsVisibility(true), () => numeration.ControlNumeratorsVisibility(false));

        gameplay.ArrowPointer = Parts.Child(canvas.transform, "ArrowPointer").AddComponent<ArrowPointerControl>();
        gameplay.ArrowPointer.ArrowPointerAnimator = gameplay.ArrowPointer.gameObject.AddComponent<Animator>();
        gameplay.ArrowPointer.ArrowRawImage = gameplay.ArrowPointer.gameObject.AddComponent<Image>();
        gameplay.ScoreControl = Score(gameplay.GameplayUI.transform);
        start.SpinGameplayInput = gameplay;

        // The shooter with its own capture camera.
        ShooterControl shooter = MainMenuScene.CreateShooter("ShooterMarble");
        shooter.transform.localScale = Vector3.one * BallScale;
        shooter.ShooterCaptureCamera = new GameObject("ShooterCaptureCamera").AddComponent<Camera>();
        start.ShooterInput = shooter;

        // The nine marbles, in sequence order, each with its number on the canvas.
        start.MarbleHolder = new GameObject("MarbleHolder");
        start.SpinMarblesInput = new List<SpinMarble>();
        numeration.NumeratorImages = new Image[9];
        for (int i = 0; i < 9; i++)
        {
            SpinMarble marble = Marble(i, start.MarbleHolder.transform, numeration.transform);
            numeration.NumeratorImages[i] = marble.NumerationHelperImage.GetComponent<Image>();
            start.SpinMarblesInput.Add(marble);
        }
        numeration.gameObject.SetActive(false);

        start.OutcomeControl = Outcome(canvas.transform);
        start.GameMenu = start.OutcomeControl.GameMenu;
        start.GameMenu.Shortcuts = gameplay.ShortcutsControl;
        start.CurrencyWindowControlInput = CurrencyWindow(canvas.transform, start.OutcomeControl.InputWindow);
        // The scene leaves the main menu references of its game menu and currency window empty.
        EngineLoop.LeaveEmpty(start.GameMenu, nameof(GameMenuControl.MainMenuControl));
        EngineLoop.LeaveEmpty(start.CurrencyWindowControlInput, nameof(CurrencyWindowControl.MainMenuStartControl));
        start.UnlockNotificationInput = MainMenuScene.CreateShooterNotification();
        // The interactive tutorial waits, switched off, for SpinTutorialControl.Initiate.
        start.TutorialControl = new GameObject("SpinTutorial").AddComponent<SpinTutorialControl>();
        start.TutorialControl.enabled = false;
        start.Transition = new GameObject("Transition").AddComponent<SceneTransitionControl>();
        start.Transition.TransitionDuration = 0.5f;
        Tutorials.AddSpin(start);
    }

    // A scene file's persistent listener: a call whose target is the component and whose method is the named one
    // (GenericDetector reads the target and the method's name and calls it itself).
    private static UnityAction Persistent(Component target, string method)
    {
        MethodInfo call = typeof(PlaygroundSpin).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static);
        return (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call);
    }

    // Stands for the listener's method in Persistent; the detector never calls it.
    private static void EvaluateCollision(Component target)
    {
    }

    private static void Surface(GameObject holder, float width)
    {
        BoxCollider top = holder.AddComponent<BoxCollider>();
        top.size = new Vector3(width, 0.2f, width);
        top.center = new Vector3(0f, SurfaceY - 0.1f, 0f);
    }

    private static MoustacheButton HeldButton(Transform parent, string name, UnityAction down, UnityAction up)
    {
        MoustacheButton button = Parts.Child(parent, name).AddComponent<MoustacheButton>();
        button.MoustacheImage = button.gameObject.AddComponent<Image>();
        button.DownActions = new UnityEvent();
        button.DownActions.AddListener(down);
        button.UpActions = new UnityEvent();
        button.UpActions.AddListener(up);
        return button;
    }

    // A marble: body, collider, renderer, shadow, and its number (an Image) under the numeration helper.
    private static SpinMarble Marble(int index, Transform holder, Transform numbers)
    {
        GameObject go = new GameObject("Marble" + index);
        go.transform.SetParent(holder);
        go.transform.localScale = Vector3.one * BallScale;
        go.layer = LayerMask.NameToLayer("Marbles");
        SpinMarble marble = go.AddComponent<SpinMarble>();
        marble.RigidbodyMarble = go.AddComponent<Rigidbody>();
        go.AddComponent<SphereCollider>();
        marble.MarbleMeshRenderer = go.AddComponent<MeshRenderer>();
        marble.SphereShadow = new GameObject("MarbleShadow" + index).AddComponent<SphereShadowControl>();
        marble.SphereShadow.transform.SetParent(holder);
        marble.SphereShadow.ShadowConstraint = marble.SphereShadow.gameObject.AddComponent<PositionConstraint>();
        marble.SphereShadow.ShadowConstraint.AddSource(new ConstraintSource { sourceTransform = go.transform, weight = 1f });
        marble.NumerationHelperImage = Parts.Child(numbers, "Numerator" + index);
        marble.NumerationHelperImage.AddComponent<Image>();
        return marble;
    }

    // The score counter and its four moving notices (each with its own text), off until a notice shows.
    private static SpinScoreControl Score(Transform parent)
    {
        SpinScoreControl score = Parts.Child(parent, "Score").AddComponent<SpinScoreControl>();
        score.ScoreIndicator = Parts.Child(score.transform, "ScoreIndicator").AddComponent<ScoreUpdateSpinning>();
        score.ScoreIndicator.ScoreText = score.ScoreIndicator.gameObject.AddComponent<Text>();
        score.ScoreHighlightRange = new Gradient();
        score.NotifierHolder = (RectTransform)Parts.Child(score.transform, "NotifierHolder").transform;
        score.Holder = new TextFadeawayMoving[4];
        for (int i = 0; i < score.Holder.Length; i++)
        {
            score.Holder[i] = Parts.Child(score.NotifierHolder, "Notifier" + i).AddComponent<TextFadeawayMoving>();
            score.Holder[i].MainText = score.Holder[i].gameObject.AddComponent<Text>();
            score.Holder[i].MoveHelper = (RectTransform)score.Holder[i].transform;
            score.Holder[i].gameObject.SetActive(false);
        }
        return score;
    }

    // The outcome window (closed) on its background, with its own counters, stars, rank, reward rows, progression
    // bar (four steps, each with its lock child), buttons, the input window and the game menu.
    private static SpinOutcomeControl Outcome(Transform canvas)
    {
        SpinOutcomeControl outcome = new GameObject("Outcome").AddComponent<SpinOutcomeControl>();
        outcome.OutcomeSelection = Parts.Child(canvas, "OutcomeSelection");
        outcome.OutcomeSelectionRectTransform = (RectTransform)outcome.OutcomeSelection.transform;
        Transform window = outcome.OutcomeSelection.transform;
        outcome.NextRankButton = Parts.Child(window, "NextRankButton");
        outcome.RestartButton = Parts.Child(window, "RestartButton");
        outcome.RewardButtonMenu = Parts.Child(window, "RewardButtonMenu");
        // The outcome's button: a tap ends the count-up, later taps switch between score and stats.
        outcome.ButtonControl = Parts.Button(window, "OutcomeButton", outcome.SkipTransitionCheck);
        outcome.ScoreScreen = Parts.Child(window, "ScoreScreen");
        outcome.StatsScreen = Parts.Child(window, "StatsScreen");
        Transform stats = outcome.StatsScreen.transform;
        outcome.Accuracy = Parts.Child<Text>(stats, "Accuracy");
        outcome.LongestStreak = Parts.Child<Text>(stats, "LongestStreak");
        outcome.BiggestMultishot = Parts.Child<Text>(stats, "BiggestMultishot");
        outcome.RicochetShots = Parts.Child<Text>(stats, "RicochetShots");
        outcome.ShooterErrors = Parts.Child<Text>(stats, "ShooterErrors");
        outcome.IndirectScore = Parts.Child<Text>(stats, "IndirectScore");
        outcome.Score = Counter(outcome.ScoreScreen.transform, "Score");
        outcome.ShootersBonus = Counter(outcome.ScoreScreen.transform, "ShootersBonus");
        outcome.WinBonus = Counter(outcome.ScoreScreen.transform, "WinBonus");
        outcome.TotalScore = Counter(outcome.ScoreScreen.transform, "TotalScore");
        outcome.OutcomeFlags = new[] { Parts.Child(window, "WinFlag").AddComponent<CanvasGroup>(), Parts.Child(window, "LossFlag").AddComponent<CanvasGroup>() };
        outcome.OutcomeHelpersHolderRectTransform = (RectTransform)Parts.Child(window, "OutcomeHelpers").transform;
        outcome.StarIndicatorsHolderRectTransform = (RectTransform)Parts.Child(outcome.OutcomeHelpersHolderRectTransform, "Stars").transform;
        outcome.StarIndicators = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            outcome.StarIndicators[i] = Parts.Child(outcome.StarIndicatorsHolderRectTransform, "Star" + i).AddComponent<Image>();
        }
        outcome.RankIndicator = Parts.Child(outcome.OutcomeHelpersHolderRectTransform, "RankIndicator").AddComponent<Text>();
        outcome.RankIndicatorImage = Parts.Child(Parts.Child(outcome.OutcomeHelpersHolderRectTransform, "Rank").transform, "RankImage").AddComponent<Image>();
        outcome.RankImages = Parts.Sprites("Rank", 7);
        outcome.CurrencyRewardsHolderRectTransform = (RectTransform)Parts.Child(outcome.OutcomeHelpersHolderRectTransform, "CurrencyRewards").transform;
        outcome.Currency1RewardHolderRectTransform = (RectTransform)Parts.Child(outcome.CurrencyRewardsHolderRectTransform, "Currency1Reward").transform;
        Transform currency2 = Parts.Child(outcome.CurrencyRewardsHolderRectTransform, "Currency2Reward").transform;
        outcome.CurrencyRewardIndicators = new[]
        {
            Parts.Child(outcome.Currency1RewardHolderRectTransform, "Currency1Text").AddComponent<Text>(),
            Parts.Child(currency2, "Currency2Text").AddComponent<Text>()
        };

        // The progression bar is filled before the window opens, so it stands beside the window.
        outcome.ProgressionIndicator = Parts.Child(canvas, "ProgressionIndicator").AddComponent<ProgressionIndicatorControl>();
        outcome.ProgressionIndicator.Steps = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            outcome.ProgressionIndicator.Steps[i] = Parts.Child(outcome.ProgressionIndicator.transform, "Step" + i).AddComponent<Image>();
            Parts.Child(outcome.ProgressionIndicator.Steps[i].transform, "Lock");
        }
        outcome.ProgressionIndicator.Filler = Parts.Child(outcome.ProgressionIndicator.transform, "Filler").AddComponent<Image>();
        outcome.ProgressionIndicator.HelperCanvasGroup = Parts.Child(outcome.ProgressionIndicator.transform, "Helper").AddComponent<CanvasGroup>();

        outcome.BackgroundControlInput = new GameObject("OutcomeBackground").AddComponent<BackgroundControl>();
        outcome.BackgroundControlInput.ImageRectTransform = (RectTransform)Parts.Child(canvas, "BackgroundImage").transform;
        outcome.BackgroundControlInput.ImageRectTransform.sizeDelta = new Vector2(2208f, 1686f);
        outcome.BackgroundControlInput.BackgroundMaterial = new Material(Shader.Find("Background"));
        outcome.InputWindow = MainMenuScene.CreateInputWindow();
        outcome.GameMenu = MainMenuScene.CreateGameMenu("Spin", null);
        outcome.GameMenu.OverallMixerInput = MainMenuScene.CreateMixer();
        outcome.GameMenu.gameObject.SetActive(false);
        outcome.OutcomeSelection.SetActive(false);
        return outcome;
    }

    private static ScoreUpdateSpinningPaused Counter(Transform parent, string name)
    {
        ScoreUpdateSpinningPaused counter = Parts.Child(parent, name).AddComponent<ScoreUpdateSpinningPaused>();
        counter.ScoreText = counter.gameObject.AddComponent<Text>();
        counter.ScoreLabel = Parts.Child(counter.transform, "Label").AddComponent<Text>();
        return counter;
    }

    // The playground's currency window: its own canvas and animator, yellow and red gem counters with their texts.
    private static CurrencyWindowControl CurrencyWindow(Transform canvas, InputWindowControl input)
    {
        CurrencyWindowControl window = Parts.Child(canvas, "CurrencyWindow").AddComponent<CurrencyWindowControl>();
        window.CurrencyWindowAnimator = window.gameObject.AddComponent<Animator>();
        window.HolderCanvas = window.gameObject.AddComponent<Canvas>();
        window.InputWindow = input;
        window.Currency1Indicator = Parts.Child(window.transform, "YellowGems").AddComponent<CurrencyUpdateSpinning>();
        window.Currency1Indicator.ValueText = Parts.Child(window.Currency1Indicator.transform, "Value").AddComponent<Text>();
        window.Currency2Indicator = Parts.Child(window.transform, "RedGems").AddComponent<CurrencyUpdateSpinning>();
        window.Currency2Indicator.ValueText = Parts.Child(window.Currency2Indicator.transform, "Value").AddComponent<Text>();
        return window;
    }
}
