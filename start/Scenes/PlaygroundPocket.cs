// Set-up of the "PlaygroundPocket" scene: the pocket table (a box to roll on with its top face at y 0, the
// collection hole under its centre, six pockets with PocketDetection triggers, the rake), nine marbles and the
// shooter, the camera pivot with its ring of 32 lights, the canvas with the shot controls, score, timer and
// notifiers, the outcome screen, input window, currency window and game menu; and the host's part for the rake.
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;

/// <summary>
/// Registered by Boot as the set-up of the "PlaygroundPocket" scene; every part it builds is handed
/// to the single PocketPlaygroundStart on the root, so the start component is the one place the
/// scene's references meet.
/// </summary>
public static class PlaygroundPocket
{
    /// <summary>
    /// Shared by the shooter and the nine marbles. With a sphere collider's default radius of 0.5,
    /// a ball's radius is 0.0635, which is the height RakeLift gives a marble so that it rests on
    /// the top face at y 0.
    /// </summary>
    public const float BallScale = 0.127f;

    /// <summary>
    /// The order matters where one part reads another: gameplay and its shortcuts window exist
    /// before the outcome's game menu takes them, and the outcome exists before the currency window
    /// borrows its input window.
    /// </summary>
    public static void Setup()
    {
        GameObject root = new GameObject("PocketPlayground");
        PocketPlaygroundStart start = root.AddComponent<PocketPlaygroundStart>();

        // The table carries the border; the collection hole's floor lies under its centre, the pockets near its rim.
        GameObject table = new GameObject("Table");
        BoxCollider top = table.AddComponent<BoxCollider>();
        // 3.4 wide and deep, so the rim is 1.7 from the centre, leaving room for the pockets at
        // 1.35 and the lights at 1.7.
        top.size = new Vector3(3.4f, 0.2f, 3.4f);
        // The box spans y -0.2 to 0, so its top face is at y 0, the height every other part is
        // measured from.
        top.center = new Vector3(0f, -0.1f, 0f);
        BoxCollider floor = Parts.Child(table.transform, "CollectionHoleFloor").AddComponent<BoxCollider>();
        floor.size = new Vector3(0.3f, 0.4f, 0.3f);
        // Spans y -1.2 to -0.8 and 0.3 across, so anything resting on it lies within 0.15 of the
        // centre axis, inside RakeLift's 0.2 test.
        floor.center = new Vector3(0f, -1f, 0f);
        for (int i = 0; i < 6; i++)
        {
            GameObject pocket = Parts.Child(table.transform, "Pocket" + i);
            // Six pockets evenly spaced at 60 degrees on a circle of 1.35; for example, pocket 1
            // turns forward by 60 degrees to about (1.169, 0, 0.675).
            pocket.transform.position = Quaternion.Euler(0f, i * 60f, 0f) * new Vector3(0f, 0f, 1.35f);
            // A trigger gives no collision response, so a marble passes into the pocket and only
            // the overlap is reported.
            pocket.AddComponent<SphereCollider>().isTrigger = true;
            pocket.AddComponent<PocketDetection>();
        }

        // Camera on a pivot at the table's centre; the lights ring the table, light i facing the centre along sector i.
        PocketRotationControl rotation = new GameObject("RotationDome").AddComponent<PocketRotationControl>();
        rotation.PrimaryCameraPivot = new GameObject("CameraPivot").transform;
        rotation.PrimaryCamera = new GameObject("PrimaryCamera").AddComponent<Camera>();
        rotation.PrimaryCamera.transform.SetParent(rotation.PrimaryCameraPivot);
        rotation.PrimaryCamera.transform.position = new Vector3(0f, 3f, -2.5f);
        // The camera is a child of the pivot, so turning the pivot orbits the camera round the
        // table while it keeps looking at the centre.
        rotation.PrimaryCamera.transform.LookAt(Vector3.zero);
        rotation.AreaBound = 60f;
        // The chained assignment gives all four transitions the same 0.25.
        rotation.RotationTransition = rotation.MoveOutTransition = rotation.FadeOutTransition = rotation.FinalPlacementTransition = 0.25f;
        rotation.LightControl = new GameObject("Lights").AddComponent<PocketLightControl>();
        rotation.LightControl.CircleLightsHolder = Parts.Child(rotation.LightControl.transform, "CircleLights");
        for (int i = 0; i < 32; i++)
        {
            GameObject circleLight = Parts.Child(rotation.LightControl.CircleLightsHolder.transform, "CircleLight" + i);
            // 32 lights at 11.25 degrees make a full 360-degree ring at the rim's distance of 1.7;
            // light 8, for example, sits at (1.7, 0, 0).
            circleLight.transform.position = Quaternion.Euler(0f, i * 11.25f, 0f) * new Vector3(0f, 0f, 1.7f);
            circleLight.AddComponent<SpriteRenderer>();
        }
        rotation.LightControl.CircleLightsStates = Parts.Sprites("CircleLight", 2);
        start.RotationDomeInput = rotation;
        start.PlaycircleInput = new GameObject("Playcircle").AddComponent<PocketPlaycircleControl>();

        Canvas canvas = new GameObject("PlaygroundCanvas").AddComponent<Canvas>();
        start.GraphicsDiagnosticsDisplay = Parts.Child(canvas.transform, "GraphicsDiagnosticsDisplay").AddComponent<Text>();
        PocketGameplayControl gameplay = new GameObject("Gameplay").AddComponent<PocketGameplayControl>();
        gameplay.Break = 1.5f;
        gameplay.GameplayUI = Parts.Child(canvas.transform, "GameplayUI");
        gameplay.BorderTransform = Parts.Child(table.transform, "Border").transform;
        gameplay.AimingHelper = new GameObject("AimingHelper").transform;
        gameplay.AngleControlInput = new GameObject("AngleControl").AddComponent<AngleControl>();
        gameplay.AngleControlInput.Arrow = Parts.Child(gameplay.GameplayUI.transform, "Arrow").transform;
        gameplay.RemainingShooters = Parts.Child(gameplay.GameplayUI.transform, "RemainingShooters").AddComponent<RemainingShootersControl>();
        gameplay.RemainingShooters.ShootersIndicators = Parts.Many<Image>("ShooterIndicator", 4);
        gameplay.TimerDisplay = Parts.Child(gameplay.GameplayUI.transform, "Timer").AddComponent<Text>();
        gameplay.TimerDisplayAnimator = gameplay.TimerDisplay.gameObject.AddComponent<Animator>();
        gameplay.ShortcutsControl = new GameObject("Shortcuts").AddComponent<ShortcutsWindowControl>();
        gameplay.ShortcutsControl.GameMode = "Pocket";
        // Hidden until opened; the outcome's game menu is given this same object as its shortcuts.
        gameplay.ShortcutsControl.gameObject.SetActive(false);

        gameplay.BreakPowerButton = Parts.ShootButton(gameplay.GameplayUI.transform);

        // Pressing the ball button calls gameplay's StartAiming.
        gameplay.BallButton = Parts.BallButton(gameplay.GameplayUI.transform, gameplay.StartAiming);

        gameplay.ShooterContactPoint = Parts.Child(gameplay.GameplayUI.transform, "ContactPoint").AddComponent<ShooterContactPointControl>();
        gameplay.ShooterContactPoint.Holder = Parts.Child(gameplay.ShooterContactPoint.transform, "Holder").AddComponent<Image>();
        gameplay.ShooterContactPoint.Target = (RectTransform)Parts.Child(gameplay.ShooterContactPoint.Holder.transform, "Target").AddComponent<Image>().transform;
        gameplay.ShooterContactPoint.MirrorHolder = Parts.Child(gameplay.ShooterContactPoint.transform, "MirrorHolder").AddComponent<Image>();
        gameplay.ShooterContactPoint.MirrorTarget = (RectTransform)Parts.Child(gameplay.ShooterContactPoint.MirrorHolder.transform, "MirrorTarget").AddComponent<Image>().transform;
        // The contact point has two holders, each with a target inside it: the plain one and its
        // mirror.
        gameplay.ShooterContactPoint.ContactPointSelectorSensitivity = 1f;

        // Score with its own text, and five notifiers for the score events.
        PocketScoreControl score = Parts.Child(gameplay.GameplayUI.transform, "Score").AddComponent<PocketScoreControl>();
        score.ScoreIndicator = Parts.Child(score.transform, "ScoreIndicator").AddComponent<ScoreUpdateSpinning>();
        score.ScoreIndicator.ScoreText = score.ScoreIndicator.gameObject.AddComponent<Text>();
        score.ScoreHighlightRange = new Gradient();
        score.NotifierHolder = (RectTransform)Parts.Child(score.transform, "Notifiers").AddComponent<Image>().transform;
        score.Holder = new TextFadeawayMoving[5];
        // Each of the five notifiers moves its own RectTransform and stays hidden until a score
        // event shows it.
        for (int i = 0; i < score.Holder.Length; i++)
        {
            score.Holder[i] = Parts.Child(score.NotifierHolder, "Notifier" + i).AddComponent<TextFadeawayMoving>();
            score.Holder[i].MainText = score.Holder[i].gameObject.AddComponent<Text>();
            score.Holder[i].MoveHelper = (RectTransform)score.Holder[i].transform;
            score.Holder[i].gameObject.SetActive(false);
        }
        gameplay.ScoreControl = score;

        // The rake rises from below the collection hole, pushed by its ConstantForce.
        GameObject rakeObject = new GameObject("Rake");
        // The rake starts at -0.75, just above the hole floor's top at -0.8 and well below the top
        // face.
        rakeObject.transform.position = new Vector3(0f, -0.75f, 0f);
        RakeControl rake = rakeObject.AddComponent<RakeControl>();
        rake.Rigid = rakeObject.AddComponent<Rigidbody>();
        // While kinematic, the rake ignores its ConstantForce and RakeLift does nothing, so it
        // stays still until it is made dynamic.
        rake.Rigid.isKinematic = true;
        rake.PocketDetector = rakeObject.AddComponent<BoxCollider>();
        rake.PocketDetector.isTrigger = true;
        rake.PushForce = rakeObject.AddComponent<ConstantForce>();
        // A steady upward push of 15 on y, off until enabled.
        rake.PushForce.force = new Vector3(0f, 15f, 0f);
        rake.PushForce.enabled = false;
        rake.enabled = false;
        // RakeLift only reads the rake's body to see how far and which way it is moving.
        rakeObject.AddComponent<RakeLift>().Rake = rake.Rigid;
        gameplay.Rake = rake;
        start.GameplayInput = gameplay;

        // The shooter with its own capture camera, and the nine marbles (the last rank's count).
        ShooterControl shooter = MainMenuScene.CreateShooter("ShooterMarble");
        // Scaled like the marbles, so the shooter and the marbles have the same size.
        shooter.transform.localScale = Vector3.one * BallScale;
        shooter.ShooterCaptureCamera = new GameObject("ShooterCaptureCamera").AddComponent<Camera>();
        start.ShooterInput = shooter;
        start.MarbleHolder = new GameObject("MarbleHolder");
        start.PocketMarblesInput = new System.Collections.Generic.List<PocketMarble>();
        // Named Marble0 to Marble8 under the shared holder.
        for (int i = 0; i < 9; i++)
        {
            start.PocketMarblesInput.Add(Marble(i, start.MarbleHolder.transform));
        }

        // The scene leaves its main menu references empty (a MainMenuStart here would purge Persist when it starts).
        start.CurrencyWindowControlInput = CurrencyWindow();
        EngineLoop.LeaveEmpty(start.CurrencyWindowControlInput, nameof(CurrencyWindowControl.MainMenuStartControl));
        start.OutcomeControl = Outcome(canvas.transform);
        // Borrows the outcome's input window, so it must follow Outcome; both show their prompts
        // in that one window.
        start.CurrencyWindowControlInput.InputWindow = start.OutcomeControl.InputWindow;
        start.UnlockNotificationInput = MainMenuScene.CreateShooterNotification();
        // The same shortcuts window that gameplay holds, so either one opens the same object.
        start.OutcomeControl.GameMenu.Shortcuts = gameplay.ShortcutsControl;
        EngineLoop.LeaveEmpty(start.OutcomeControl.GameMenu, nameof(GameMenuControl.MainMenuControl));
        // The interactive tutorial waits, switched off, for PocketTutorialControl.Initiate.
        start.TutorialControl = new GameObject("PocketTutorial").AddComponent<PocketTutorialControl>();
        start.TutorialControl.enabled = false;
        start.Transition = new GameObject("Transition").AddComponent<SceneTransitionControl>();
        start.Transition.TransitionDuration = 0.5f;
        // Runs last, once every reference on start has been set.
        Tutorials.AddPocket(start);
    }

    /// <summary>
    /// Builds one marble; its shadow is a sibling under the holder rather than a child, and it
    /// follows the marble through a PositionConstraint with a weight of 1.
    /// </summary>
    private static PocketMarble Marble(int index, Transform holder)
    {
        GameObject go = new GameObject("Marble" + index);
        go.transform.SetParent(holder);
        go.transform.localScale = Vector3.one * BallScale;
        PocketMarble marble = go.AddComponent<PocketMarble>();
        marble.RigidbodyMarble = go.AddComponent<Rigidbody>();
        // Gives the ball its collider; at BallScale the radius is 0.0635.
        go.AddComponent<SphereCollider>();
        go.AddComponent<MeshRenderer>();
        marble.SphereShadow = Parts.Child(holder, "MarbleShadow" + index).AddComponent<SphereShadowControl>();
        marble.SphereShadow.ShadowConstraint = marble.SphereShadow.gameObject.AddComponent<PositionConstraint>();
        marble.SphereShadow.ShadowConstraint.AddSource(new ConstraintSource { sourceTransform = go.transform, weight = 1f });
        return marble;
    }

    // The playground's currency window: yellow and red gem counters, each with its own text.
    private static CurrencyWindowControl CurrencyWindow()
    {
        CurrencyWindowControl window = new GameObject("CurrencyWindow").AddComponent<CurrencyWindowControl>();
        // The window carries its own animator and its own canvas on its root object.
        window.CurrencyWindowAnimator = window.gameObject.AddComponent<Animator>();
        window.HolderCanvas = window.gameObject.AddComponent<Canvas>();
        window.Currency1Indicator = Parts.Child(window.transform, "YellowGems").AddComponent<CurrencyUpdateSpinning>();
        window.Currency1Indicator.ValueText = window.Currency1Indicator.gameObject.AddComponent<Text>();
        window.Currency2Indicator = Parts.Child(window.transform, "RedGems").AddComponent<CurrencyUpdateSpinning>();
        window.Currency2Indicator.ValueText = window.Currency2Indicator.gameObject.AddComponent<Text>();
        return window;
    }

    // The outcome screen over its own background: score rows, the stats screen's own texts, rank and stars, gem
    // rewards, progression steps, the button that skips the count and switches screens; with the input window and the
    // game menu.
    private static PocketOutcomeControl Outcome(Transform canvas)
    {
        PocketOutcomeControl outcome = new GameObject("Outcome").AddComponent<PocketOutcomeControl>();
        outcome.OutcomeSelection = Parts.Child(canvas, "OutcomeSelection");
        // Hidden until the round ends; the panel's buttons and screens all sit under it.
        outcome.OutcomeSelection.SetActive(false);
        Transform panel = outcome.OutcomeSelection.transform;
        outcome.OutcomeSelectionRectTransform = (RectTransform)Parts.Child(panel, "Panel").AddComponent<Image>().transform;
        outcome.NextRankButton = Parts.Child(panel, "NextRankButton");
        outcome.RewardButtonMenu = Parts.Child(panel, "RewardButtonMenu");
        outcome.RestartButton = Parts.Child(panel, "RestartButton");
        outcome.StatsScreen = Parts.Child(panel, "StatsScreen");
        outcome.ScoreScreen = Parts.Child(panel, "ScoreScreen");
        Transform stats = outcome.StatsScreen.transform;
        outcome.Accuracy = Parts.Child<Text>(stats, "Accuracy");
        outcome.LongestStreak = Parts.Child<Text>(stats, "LongestStreak");
        outcome.BiggestMultishot = Parts.Child<Text>(stats, "BiggestMultishot");
        outcome.RicochetShots = Parts.Child<Text>(stats, "RicochetShots");
        outcome.Ejections = Parts.Child<Text>(stats, "Ejections");
        outcome.ShooterErrors = Parts.Child<Text>(stats, "ShooterErrors");
        outcome.MarblesLost = Parts.Child<Text>(stats, "MarblesLost");
        outcome.Time = Parts.Child<Text>(stats, "Time");
        // Five count-up rows built by Row, each starting with its text and label hidden.
        outcome.Score = Row(panel, "Score");
        outcome.ShootersBonus = Row(panel, "ShootersBonus");
        outcome.TimeBonus = Row(panel, "TimeBonus");
        outcome.WinBonus = Row(panel, "WinBonus");
        outcome.TotalScore = Row(panel, "TotalScore");
        // Two flags on the outcome screen.
        outcome.OutcomeFlags = Parts.Many<CanvasGroup>("OutcomeFlag", 2);
        outcome.RankIndicatorImage = Parts.Child(Parts.Child(panel, "Rank").transform, "RankImage").AddComponent<Image>();
        // Seven rank sprites and three stars for the rank image and star display.
        outcome.RankImages = Parts.Sprites("Rank", 7);
        outcome.StarIndicators = Parts.Many<Image>("OutcomeStar", 3);
        GameObject rewards = Parts.Child(panel, "CurrencyRewards");
        outcome.Currency1RewardHolderRectTransform = (RectTransform)Parts.Child(rewards.transform, "Currency1Reward").AddComponent<Image>().transform;
        // Currency1's text sits inside the Currency1Reward holder, whose RectTransform is kept;
        // Currency2's text sits under its own holder.
        outcome.CurrencyRewardIndicators = new[]
        {
            Parts.Child(outcome.Currency1RewardHolderRectTransform, "Currency1Text").AddComponent<Text>(),
            Parts.Child(Parts.Child(rewards.transform, "Currency2Reward").transform, "Currency2Text").AddComponent<Text>()
        };

        outcome.BackgroundControlInput = new GameObject("OutcomeBackground").AddComponent<BackgroundControl>();
        outcome.BackgroundControlInput.ImageRectTransform = (RectTransform)Parts.Child(canvas, "BackgroundImage").AddComponent<Image>().transform;
        outcome.BackgroundControlInput.ImageRectTransform.sizeDelta = new Vector2(2208f, 1242f);
        outcome.BackgroundControlInput.TransitionElementsOverall = outcome.BackgroundControlInput.gameObject.AddComponent<CanvasGroup>();
        // The same CanvasGroup serves both the "overall" and the "without title" elements, so
        // either transition fades the same objects.
        outcome.BackgroundControlInput.TransitionElementsWithoutTitle = outcome.BackgroundControlInput.TransitionElementsOverall;
        // The outcome's button: a tap ends the count-up, later taps switch between score and stats.
        outcome.ButtonControl = Parts.Button(panel, "MenuButton", outcome.SkipTransitionCheck);
        // The input window is built by the main menu scene's builder and then shared with the
        // currency window.
        outcome.InputWindow = MainMenuScene.CreateInputWindow();

        outcome.ProgressionIndicator = new GameObject("ProgressionIndicator").AddComponent<ProgressionIndicatorControl>();
        outcome.ProgressionIndicator.Steps = Parts.Many<Image>("ProgressionStep", 4);
        foreach (Image step in outcome.ProgressionIndicator.Steps)
        {
            // Each of the four progression steps gets a Lock child.
            Parts.Child(step.transform, "Lock");
        }
        outcome.ProgressionIndicator.HelperCanvasGroup = Parts.Child(panel, "ProgressionHelper").AddComponent<CanvasGroup>();

        outcome.GameMenu = MainMenuScene.CreateGameMenu("Pocket", null);
        // The game menu gets its own mixer, because the scene builds no main menu to take one
        // from.
        outcome.GameMenu.OverallMixerInput = MainMenuScene.CreateMixer();
        // The game menu is built for mode "Pocket" and hidden until opened.
        outcome.GameMenu.gameObject.SetActive(false);
        return outcome;
    }

    // A summary row that counts up: its number and its label, hidden until revealed.
    private static ScoreUpdateSpinningPaused Row(Transform panel, string name)
    {
        // A Row is the same count-up component in every row, with the number on the row itself and
        // the label as a child.
        ScoreUpdateSpinningPaused row = Parts.Child(panel, name).AddComponent<ScoreUpdateSpinningPaused>();
        row.ScoreText = row.gameObject.AddComponent<Text>();
        row.ScoreLabel = Parts.Child(row.transform, "Label").AddComponent<Text>();
        // Only the texts are disabled; the row objects stay active.
        row.ScoreText.enabled = row.ScoreLabel.enabled = false;
        return row;
    }

    // The host's part for the rake: in Unity the rising rake lifts the marbles lying in the collection hole up onto
    // the table, where they roll apart. The stand-in has no contacts between bodies, so while the rake rises the
    // marbles in the hole are set on the table at its mouth, rolling outwards.
    public class RakeLift : MonoBehaviour
    {
        /// <summary>
        /// The rake's body is read each physics step and is never changed here.
        /// </summary>
        public Rigidbody Rake;

        private void FixedUpdate()
        {
            // Acts only while the rake is dynamic, moving up, and at y -0.2 or above; starting at
            // -0.75, it must climb 0.55 before any marble is moved.
            if (Rake.isKinematic || Rake.velocity.y <= 0f || Rake.position.y < -0.2f)
            {
                return;
            }
            foreach (PocketMarble marble in EngineLoop.LiveObjects<PocketMarble>())
            {
                Vector3 position = marble.transform.position;
                // A marble counts as in the hole when it is below the top face and within 0.2 of
                // the vertical centre axis; inactive marbles are skipped.
                if (marble.gameObject.activeInHierarchy && position.y < 0f && new Vector2(position.x, position.z).magnitude < 0.2f)
                {
                    // A random direction on the level plane, so marbles leave the mouth spread
                    // round it.
                    Vector3 outwards = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f) * Vector3.forward;
                    // Placed 0.2 out, resting on the top face at 0.0635; with y no longer below 0,
                    // the next step does not move it again.
                    marble.transform.position = outwards * 0.2f + Vector3.up * (BallScale / 2f);
                    // Gives the marble a speed from 0.3 to 0.9 along the same outward direction,
                    // so it rolls away from the mouth.
                    marble.RigidbodyMarble.velocity = outwards * Random.Range(0.3f, 0.9f);
                }
            }
        }
    }
}
