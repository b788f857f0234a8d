// Set-up of the "PlaygroundMagnet" scene: the Magnet table with its pools of marbles, bumpers and zones, the
// shooter, the shot and polarizing controls, camera, canvas, outcome screen, input window and game menu; and the
// host's part for the table (contacts between bodies, bumper hits, zone triggers).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;

/// <summary>
/// Contacts reads the table state through Persist.MagnetGameplay, so the gameplay control built
/// here is what it acts on once play begins.
/// </summary>
public static class PlaygroundMagnet
{
    /// <summary>
    /// Every ball's localScale is one times this. With Radius taking half the x world scale, a ball
    /// under an unscaled parent has radius 0.5 × 0.127 = 0.0635.
    /// </summary>
    public const float BallScale = 0.127f;

    public static void Setup()
    {
        GameObject root = new GameObject("MagnetPlayground");
        MagnetPlaygroundStart start = root.AddComponent<MagnetPlaygroundStart>();
        // Contacts is added first on the root; its Awake empties the shared contact set that a
        // previous scene may have left filled.
        root.AddComponent<Contacts>();
        // The random level generator, run from the editor, with the one default entry per setup list of its Reset.
        MagnetLevelGenerator generator = root.AddComponent<MagnetLevelGenerator>();
        generator.Restart = start;
        generator.MarbleSetup.Add(new MagnetLevelGenerator.MagnetMarbleSetup());
        generator.BumperSetup.Add(new MagnetLevelGenerator.MagnetBumperSetup());
        generator.ModificationZoneSetup.Add(new MagnetLevelGenerator.MagnetModificationZoneSetup());

        // Camera on a pivot at the table's centre, looking down.
        MagnetRotationControl rotation = new GameObject("RotationDome").AddComponent<MagnetRotationControl>();
        rotation.PrimaryCameraPivot = new GameObject("CameraPivot").transform;
        rotation.PrimaryCamera = new GameObject("PrimaryCamera").AddComponent<Camera>();
        // The camera is parented before it is placed, so the position and angles set next are
        // world values: 5 above the origin, looking straight down.
        rotation.PrimaryCamera.transform.SetParent(rotation.PrimaryCameraPivot);
        rotation.PrimaryCamera.transform.position = new Vector3(0f, 5f, 0f);
        rotation.PrimaryCamera.transform.eulerAngles = new Vector3(90f, 0f, 0f);
        start.MagnetRotationInput = rotation;

        // The table (a non-trigger box whose top face is at y 0) carries the border.
        GameObject table = new GameObject("Table");
        BoxCollider top = table.AddComponent<BoxCollider>();
        // The box is 0.2 thick with its centre at -0.1, so its top is at -0.1 + 0.1 = 0. Its half
        // width of 1.7 lies just beyond the border radius Contacts.Wall (1.67).
        top.size = new Vector3(3.4f, 0.2f, 3.4f);
        top.center = new Vector3(0f, -0.1f, 0f);

        Canvas canvas = new GameObject("PlaygroundCanvas").AddComponent<Canvas>();
        start.LevelIndicator = Parts.Child(canvas.transform, "LevelIndicator").AddComponent<Text>();
        MagnetGameplayControl gameplay = new GameObject("Gameplay").AddComponent<MagnetGameplayControl>();
        gameplay.MagneticForce = 4f;
        gameplay.MagneticForceRange = 0.5f;
        gameplay.Break = 2f;
        gameplay.GameplayUI = Parts.Child(canvas.transform, "GameplayUI");
        gameplay.BorderTransform = new GameObject("Border").transform;
        gameplay.BorderTransform.SetParent(table.transform);
        // Index 0 is the negative material and index 1 the positive.
        gameplay.PolarityMaterials = new[] { new Material(Shader.Find("Negative")), new Material(Shader.Find("Positive")) };
        gameplay.AimingHelper = new GameObject("AimingHelper").transform;
        gameplay.AngleControlInput = new GameObject("AngleControl").AddComponent<AngleControl>();
        gameplay.AngleControlInput.Arrow = Parts.Child(gameplay.GameplayUI.transform, "Arrow").transform;
        gameplay.RemainingShooters = new GameObject("RemainingShooters").AddComponent<RemainingShootersControl>();
        gameplay.RemainingShooters.ShootersIndicators = Parts.Many<Image>("ShooterIndicator", 4);

        // The break button's charge settings come from Parts.ShootButton.
        gameplay.BreakPowerButton = Parts.ShootButton(gameplay.GameplayUI.transform);

        // Releasing the ball button calls gameplay.StartAiming.
        gameplay.BallButton = Parts.BallButton(gameplay.GameplayUI.transform, gameplay.StartAiming);

        // The polarizing button toggles between its two sprites (0 on, 1 off).
        gameplay.PolarizingButton = Parts.Button(gameplay.GameplayUI.transform, "PolarizingButton", gameplay.TogglePolarizing);
        gameplay.PolarizingButton.MoustacheImage = gameplay.PolarizingButton.gameObject.AddComponent<Image>();
        gameplay.PolarizingButton.ToggleButton = true;
        gameplay.PolarizingButton.ToggleStates = Parts.Sprites("Polarizing", 2);
        // The button starts on sprite 1, its off state.
        gameplay.PolarizingButton.MoustacheImage.sprite = gameplay.PolarizingButton.ToggleStates[1];
        // The arrow pointing at the polarizing button, hidden until a level introduces the button.
        start.ArrowPointerPolarizing = Parts.Child(gameplay.GameplayUI.transform, "ArrowPointerPolarizing");
        start.ArrowPointerPolarizing.SetActive(false);

        gameplay.ShooterContactPoint = Parts.Child(gameplay.GameplayUI.transform, "ContactPoint").AddComponent<ShooterContactPointControl>();
        // Holder and MirrorHolder are two separate Image children of the contact point.
        gameplay.ShooterContactPoint.Holder = Parts.Child(gameplay.ShooterContactPoint.transform, "Holder").AddComponent<Image>();
        gameplay.ShooterContactPoint.MirrorHolder = Parts.Child(gameplay.ShooterContactPoint.transform, "MirrorHolder").AddComponent<Image>();
        start.MagnetGameplayInput = gameplay;
        start.MagnetPlaycircleInput = new GameObject("Playcircle").AddComponent<MagnetPlaycircleControl>();

        // The shooter with its own capture camera.
        ShooterControl shooter = MainMenuScene.CreateShooter("ShooterMarble");
        shooter.gameObject.AddComponent<Ball>();
        // The same scale as the marbles, so Contacts gives the shooter the same radius.
        shooter.transform.localScale = Vector3.one * BallScale;
        shooter.ShooterCaptureCamera = new GameObject("ShooterCaptureCamera").AddComponent<Camera>();
        start.ShooterInput = shooter;

        // The pools: ten marbles (the generator makes up to nine), three bumpers and three zones.
        start.MarbleHolder = new GameObject("MarbleHolder");
        start.MagnetMarblesInput = new List<MagnetMarble>();
        // Marbles Marble0 to Marble9, all under MarbleHolder, each with its indicator on the
        // canvas.
        for (int i = 0; i < 10; i++)
        {
            start.MagnetMarblesInput.Add(Marble(i, start.MarbleHolder.transform, canvas.transform));
        }
        start.BumpersInput = new List<MagnetBumper>();
        start.ModificationZonesInput = new List<MagnetModificationZone>();
        for (int i = 0; i < 3; i++)
        {
            // Bumpers are solid spheres and zones are trigger spheres. Contacts tests both by
            // distance rather than through their colliders.
            GameObject bumper = new GameObject("Bumper" + i);
            bumper.transform.SetParent(start.MarbleHolder.transform);
            bumper.AddComponent<SphereCollider>();
            start.BumpersInput.Add(bumper.AddComponent<MagnetBumper>());
            GameObject zone = new GameObject("ModificationZone" + i);
            zone.transform.SetParent(start.MarbleHolder.transform);
            zone.AddComponent<SphereCollider>().isTrigger = true;
            start.ModificationZonesInput.Add(zone.AddComponent<MagnetModificationZone>());
        }

        // The outcome screen over its background, with the game menu and the input window.
        MagnetOutcomeControl outcome = new GameObject("Outcome").AddComponent<MagnetOutcomeControl>();
        outcome.PlaygroundStart = start;
        outcome.OutcomeWindow = Parts.Child(canvas.transform, "OutcomeWindow");
        // The window starts hidden.
        outcome.OutcomeWindow.SetActive(false);
        outcome.OutcomeWindowStars = Parts.Many<Image>("OutcomeStar", 3);
        GameObject stars = Parts.Child(outcome.OutcomeWindow.transform, "Stars");
        // The stars are built as top-level objects and then moved under the window's Stars object.
        foreach (Image star in outcome.OutcomeWindowStars)
        {
            star.transform.SetParent(stars.transform);
        }
        outcome.OutcomeFlags = Parts.Many<CanvasGroup>("OutcomeFlag", 2);
        GameObject rewards = Parts.Child(outcome.OutcomeWindow.transform, "CurrencyRewards");
        outcome.Currency1RewardHolderRectTransform = (RectTransform)Parts.Child(rewards.transform, "Currency1Reward").transform;
        outcome.Currency2RewardHolderRectTransform = (RectTransform)Parts.Child(rewards.transform, "Currency2Reward").transform;
        // Index 0 is the Currency1 text and index 1 the Currency2 text, each under its own holder.
        outcome.CurrencyRewardIndicators = new[]
        {
            Parts.Child(outcome.Currency1RewardHolderRectTransform, "Currency1Text").AddComponent<Text>(),
            Parts.Child(outcome.Currency2RewardHolderRectTransform, "Currency2Text").AddComponent<Text>()
        };
        outcome.MagnetPackIndicator = Parts.Child(outcome.OutcomeWindow.transform, "PackIndicator").AddComponent<Text>();
        outcome.MagnetLevelIndicator = Parts.Child(outcome.OutcomeWindow.transform, "LevelIndicator").AddComponent<Text>();
        outcome.BackgroundControlInput = new GameObject("OutcomeBackground").AddComponent<BackgroundControl>();
        outcome.BackgroundControlInput.ImageRectTransform = (RectTransform)Parts.Child(canvas.transform, "BackgroundImage").transform;
        outcome.BackgroundControlInput.ImageRectTransform.sizeDelta = new Vector2(2208f, 1242f);
        outcome.BackgroundControlInput.BackgroundMaterial = new Material(Shader.Find("Background"));
        // The playground has its own input window, built by the main menu's builder.
        outcome.InputWindow = MainMenuScene.CreateInputWindow();
        outcome.ProgressionIndicator = new GameObject("ProgressionIndicator").AddComponent<ProgressionIndicatorControl>();
        outcome.ProgressionIndicator.Steps = Parts.Many<Image>("ProgressionStep", 4);
        // Each progression step gets a StepLock child.
        foreach (Image step in outcome.ProgressionIndicator.Steps)
        {
            Parts.Child(step.transform, "StepLock");
        }
        // The playground leaves the main menu references of its game menu and currency window empty.
        outcome.GameMenu = MainMenuScene.CreateGameMenu("Magnet", null);
        EngineLoop.LeaveEmpty(outcome.GameMenu, nameof(GameMenuControl.MainMenuControl));
        outcome.GameMenu.OverallMixerInput = MainMenuScene.CreateMixer();
        // A chained assignment: the game menu and the gameplay hold the same shortcuts window,
        // which starts inactive.
        outcome.GameMenu.Shortcuts = gameplay.ShortcutsControl = new GameObject("Shortcuts").AddComponent<ShortcutsWindowControl>();
        gameplay.ShortcutsControl.GameMode = "Magnet";
        gameplay.ShortcutsControl.gameObject.SetActive(false);
        start.CurrencyWindowControlInput = new GameObject("CurrencyWindow").AddComponent<CurrencyWindowControl>();
        EngineLoop.LeaveEmpty(start.CurrencyWindowControlInput, nameof(CurrencyWindowControl.MainMenuStartControl));
        // The currency window reuses the outcome's input window.
        start.CurrencyWindowControlInput.InputWindow = outcome.InputWindow;
        start.UnlockNotificationInput = MainMenuScene.CreateShooterNotification();
        // The game menu is hidden only after all its references are set.
        outcome.GameMenu.gameObject.SetActive(false);
        start.OutcomeControl = outcome;
        // The interactive tutorial waits, switched off, for MagnetTutorialControl.Initiate.
        start.TutorialControl = new GameObject("MagnetTutorial").AddComponent<MagnetTutorialControl>();
        start.TutorialControl.enabled = false;
        // The same duration as the main menu's transition.
        start.Transition = new GameObject("Transition").AddComponent<SceneTransitionControl>();
        start.Transition.TransitionDuration = 0.5f;
        Tutorials.AddMagnet(start);
    }

    // A marble of the pool: body, collider, renderer, shadow and its colour-blind indicator (children: negative,
    // positive) on the canvas.
    private static MagnetMarble Marble(int index, Transform holder, Transform canvas)
    {
        // The marble is parented before it is scaled, so the scale is local to MarbleHolder.
        GameObject go = new GameObject("Marble" + index);
        go.transform.SetParent(holder);
        go.transform.localScale = Vector3.one * BallScale;
        go.layer = 8;
        MagnetMarble marble = go.AddComponent<MagnetMarble>();
        marble.RigidbodyMarble = go.AddComponent<Rigidbody>();
        go.AddComponent<Ball>();
        go.AddComponent<SphereCollider>();
        marble.MarbleRenderer = go.AddComponent<MeshRenderer>();
        // The shadow is a sibling under the holder, and its position constraint follows the
        // marble.
        marble.SphereShadow = new GameObject("MarbleShadow" + index).AddComponent<SphereShadowControl>();
        marble.SphereShadow.transform.SetParent(holder);
        marble.SphereShadow.ShadowConstraint = marble.SphereShadow.gameObject.AddComponent<PositionConstraint>();
        marble.SphereShadow.ShadowConstraint.AddSource(new ConstraintSource { sourceTransform = go.transform, weight = 1f });
        // The indicator lives on the canvas, not on the marble. Its children are made in the order
        // Negative, then Positive, and it starts inactive.
        marble.PolarityIndicator = Parts.Child(canvas, "PolarityIndicator" + index).transform;
        Parts.Child(marble.PolarityIndicator, "Negative");
        Parts.Child(marble.PolarityIndicator, "Positive");
        marble.PolarityIndicator.gameObject.SetActive(false);
        return marble;
    }

    // Marks a ball for the host's part: a ball switched off loses its contacts without OnCollisionExit, as in the engine.
    public class Ball : MonoBehaviour
    {
        /// <summary>
        /// Any pair that includes this body is dropped, with no exit message, so a ball switched on
        /// again gets a fresh OnCollisionEnter on its next touch.
        /// </summary>
        private void OnDisable()
        {
            Rigidbody body = GetComponent<Rigidbody>();
            Contacts.Touching.RemoveWhere(pair => pair.Item1 == body || pair.Item2 == body);
        }
    }

    // The host's part on the table, after each frame's physics: balls that touch bounce off each other (restitution
    // Bounce) and get OnCollisionEnter, and OnCollisionExit once apart; a ball reaching a bumper bounces and the bumper
    // gets OnCollisionEnter; a ball that comes to overlap a zone, or leaves it, sends the zone OnTriggerEnter/Exit; the round
    // border (inner radius Wall) sends balls back.
    public class Contacts : MonoBehaviour
    {
        /// <summary>
        /// The restitution used for ball pairs, bumpers and the border. 0.5 sends a ball back at
        /// half its closing speed.
        /// </summary>
        public const float Bounce = 0.5f;
        /// <summary>
        /// Closing speeds slower than this get no bounce; opposite-pole marble pairs slower than
        /// this are put to sleep.
        /// </summary>
        public const float RestingSpeed = 0.1f;
        /// <summary>
        /// The border's inner radius, measured flat from the vertical axis through the origin.
        /// </summary>
        public const float Wall = 1.67f;
        /// <summary>
        /// Each key holds a ball first and then the ball, bumper or zone it touches. Being static,
        /// the set outlives any one Contacts.
        /// </summary>
        internal static readonly HashSet<(Component, Component)> Touching = new HashSet<(Component, Component)>();

        /// <summary>
        /// Stale pairs from a previous scene are cleared here, so no exit is sent for them.
        /// </summary>
        private void Awake() => Touching.Clear();

        private void LateUpdate()
        {
            // Nothing runs until a gameplay with a marble list is registered.
            if (Persist.MagnetGameplay == null || Persist.MagnetGameplay.ActiveMarblesList == null)
            {
                return;
            }
            List<Rigidbody> balls = new List<Rigidbody>();
            // The shooter, if any, comes first and the active marbles follow. Inactive balls are
            // then dropped.
            if (Persist.MagnetGameplay.CurrentShooter != null)
            {
                balls.Add(Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody);
            }
            foreach (MagnetMarble marble in Persist.MagnetGameplay.ActiveMarblesList)
            {
                balls.Add(marble.RigidbodyMarble);
            }
            balls.RemoveAll(b => !b.gameObject.activeInHierarchy);
            // Each ball is checked against the border, every later ball (so each pair is handled
            // once, with the earlier ball as a), every bumper and every zone.
            for (int i = 0; i < balls.Count; i++)
            {
                Border(balls[i]);
                for (int j = i + 1; j < balls.Count; j++)
                {
                    Touch(balls[i], balls[j]);
                }
                // Bumpers and zones come from EngineLoop.LiveObjects.
                foreach (MagnetBumper bumper in EngineLoop.LiveObjects<MagnetBumper>())
                {
                    Touch(balls[i], bumper);
                }
                foreach (MagnetModificationZone zone in EngineLoop.LiveObjects<MagnetModificationZone>())
                {
                    Trigger(balls[i], zone);
                }
            }
        }

        /// <summary>
        /// Half the x world scale, as for a sphere of diameter 1 before scaling. For a marble this
        /// is 0.5 × 0.127 = 0.0635.
        /// </summary>
        private static float Radius(Component c) => 0.5f * c.transform.lossyScale.x;

        /// <summary>
        /// b is either a later ball's Rigidbody or a bumper. For a bumper, height is ignored, so
        /// the distance is measured flat. Two marbles 0.12 apart have a gap of 0.12 − 0.0635 −
        /// 0.0635 = −0.007, which means they overlap by 0.007.
        /// </summary>
        private void Touch(Rigidbody a, Component b)
        {
            Rigidbody other = b as Rigidbody;
            bool active = b.gameObject.activeInHierarchy;
            Vector3 apart = b.transform.position - a.transform.position;
            if (other == null)
            {
                apart.y = 0f;
            }
            float gap = apart.magnitude - Radius(a) - Radius(b);
            // The 0.001 tolerance keeps a resting pair counted as touching. An exit pair is sent
            // only if the pair had been touching, with a's position as the point and zero relative
            // velocity.
            if (!active || gap > 0.001f)
            {
                if (Touching.Remove((a, b)))
                {
                    Send(a.gameObject, "OnCollisionExit", b, a.position, Vector3.zero);
                    Send(b.gameObject, "OnCollisionExit", a, a.position, Vector3.zero);
                }
                return;
            }
            // The normal points from a to b. A negative closing speed means the two are
            // approaching: a moving +x at 1 toward a still b along +x gives relative −1 and
            // closing −1.
            Vector3 normal = apart.normalized;
            Vector3 relative = (other != null ? other.velocity : Vector3.zero) - a.velocity;
            float closing = Vector3.Dot(relative, normal);
            // A kinematic body or a bumper has zero inverse mass, which acts as infinite mass. If
            // both are zero, nothing is moved.
            float inverseA = a.isKinematic ? 0f : 1f / a.mass;
            float inverseB = other == null || other.isKinematic ? 0f : 1f / other.mass;
            if (inverseA + inverseB > 0f)
            {
                // The overlap is split by inverse mass: equal masses each move half of it, and a
                // ball against a bumper moves all of it.
                float overlap = Mathf.Max(0f, -gap);
                a.position -= normal * (overlap * inverseA / (inverseA + inverseB));
                if (other != null)
                {
                    other.position += normal * (overlap * inverseB / (inverseA + inverseB));
                }
                if (closing < 0f)
                {
                    // Resting contacts (slow closing) don't bounce.
                    float impulse = -(1f + (closing < -RestingSpeed ? Bounce : 0f)) * closing / (inverseA + inverseB);
                    a.velocity -= normal * (impulse * inverseA);
                    if (other != null)
                    {
                        other.velocity += normal * (impulse * inverseB);
                    }
                }
            }
            // A slow pair that the magnets hold together (opposite poles) comes to rest, as on a real table.
            MagnetMarble first = a.GetComponent<MagnetMarble>(), second = b.GetComponent<MagnetMarble>();
            // Both sides are marbles here, so b is a marble's Rigidbody and other is set.
            if (first != null && second != null && first.NegativePolarity != second.NegativePolarity && a.velocity.magnitude < RestingSpeed && other.velocity.magnitude < RestingSpeed)
            {
                a.Sleep();
                other.Sleep();
            }
            // HashSet.Add is false for a pair already present, so Enter is sent only on the first
            // touching frame. The point lies on a's surface toward b.
            if (Touching.Add((a, b)))
            {
                Vector3 point = a.position + normal * Radius(a);
                Send(a.gameObject, "OnCollisionEnter", b, point, relative);
                Send(b.gameObject, "OnCollisionEnter", a, point, -relative);
            }
        }

        /// <summary>
        /// A ball whose flat distance from the centre goes past Wall minus its radius is set back
        /// onto that limit. For a marble the limit is 1.67 − 0.0635 = 1.6065. Kinematic balls are
        /// skipped, and no message is sent.
        /// </summary>
        private static void Border(Rigidbody ball)
        {
            Vector3 flat = new Vector3(ball.position.x, 0f, ball.position.z);
            float limit = Wall - Radius(ball);
            if (ball.isKinematic || flat.magnitude <= limit)
            {
                return;
            }
            Vector3 outward = flat.normalized;
            ball.position -= outward * (flat.magnitude - limit);
            // Only outward motion is reflected, scaled by Bounce: an outward speed of 2 loses 1.5
            // × 2 = 3 and becomes −1.
            float speed = Vector3.Dot(ball.velocity, outward);
            if (speed > 0f)
            {
                ball.velocity -= outward * ((1f + Bounce) * speed);
            }
        }

        /// <summary>
        /// Enter and Exit fire only when the inside state changes. An inactive zone counts as
        /// outside, so deactivating a zone sends Exit to every ball that was inside it.
        /// </summary>
        private void Trigger(Rigidbody ball, MagnetModificationZone zone)
        {
            Vector3 apart = zone.transform.position - ball.position;
            apart.y = 0f;
            bool inside = zone.gameObject.activeInHierarchy && apart.magnitude < Radius(zone) + Radius(ball);
            // Each zone is told which collider entered.
            if (inside && Touching.Add((ball, zone)))
            {
                zone.gameObject.SendMessage("OnTriggerEnter", ball.GetComponent<Collider>());
            }
            else if (!inside && Touching.Remove((ball, zone)))
            {
                zone.gameObject.SendMessage("OnTriggerExit", ball.GetComponent<Collider>());
            }
        }

        /// <summary>
        /// Builds a Collision from the sender's collider, the point and the relative velocity, and
        /// delivers it by SendMessage to every script on the receiver that has a method of that
        /// name.
        /// </summary>
        private static void Send(GameObject receiver, string message, Component from, Vector3 point, Vector3 relative)
        {
            receiver.SendMessage(message, new Collision(from.GetComponent<Collider>(), point, relative));
        }
    }
}
