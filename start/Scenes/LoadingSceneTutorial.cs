// Set-up of the "LoadingSceneTutorial" scene: the loading screen with its how-to-play demo.
using UnityEngine;

public static class LoadingSceneTutorial
{
    public static void Setup()
    {
        GameObject root = new GameObject("LoadingScreen");
        LoadingScreenControl loader = root.AddComponent<LoadingScreenControl>();
        loader.FadeInLoadingElementsDuration = 0.5f;
        loader.LoadingElements = root.AddComponent<CanvasGroup>();
        loader.TransitionControl = new GameObject("Transition").AddComponent<SceneTransitionControl>();
        loader.TransitionControl.TransitionDuration = 0.5f;
        // A sliding hider.
        loader.TransitionControl.ColorFade = false;
        loader.CameraControl = new GameObject("LoaderCamera").AddComponent<Camera>();
        loader.TutorialControlInput = Demo(loader);
        loader.TutorialControlInput.gameObject.SetActive(false);
        loader.ShooterUnlock = MainMenuScene.CreateShooterNotification();
    }

    // The how-to-play demo that TutorialControl.Initiate sets going: its shooter and marble with their shadows, play
    // button, the two panels (each showing its first child), the Spin, Magnet and Pocket tables with their marble
    // materials, and its own physics stepping, switched off until Initiate.
    private static TutorialControl Demo(LoadingScreenControl loader)
    {
        GameObject root = new GameObject("Tutorial");
        TutorialControl demo = root.AddComponent<TutorialControl>();
        demo.Shooter = MainMenuScene.CreateShooter("TutorialShooter");
        demo.Shooter.transform.SetParent(root.transform);
        GameObject marble = new GameObject("TutorialMarble");
        marble.transform.SetParent(root.transform);
        demo.Marble = marble.AddComponent<PocketMarble>();
        demo.Marble.RigidbodyMarble = marble.AddComponent<Rigidbody>();
        marble.AddComponent<MeshRenderer>();
        demo.Marble.SphereShadow = new GameObject("TutorialMarbleShadow").AddComponent<SphereShadowControl>();
        demo.Marble.SphereShadow.transform.SetParent(root.transform);
        demo.Marble.SphereShadow.ShadowConstraint = demo.Marble.SphereShadow.gameObject.AddComponent<UnityEngine.Animations.PositionConstraint>();
        demo.Marble.SphereShadow.ShadowConstraint.AddSource(new UnityEngine.Animations.ConstraintSource { sourceTransform = marble.transform, weight = 1f });
        demo.Marble.SphereShadow.ShadowConstraint.constraintActive = true;
        demo.PlayButton = new GameObject("PlayButton").AddComponent<UnityEngine.UI.Image>();
        // Hidden until the demo fades it in; its up action hands over to the loaded playground.
        MoustacheButton play = demo.PlayButton.gameObject.AddComponent<MoustacheButton>();
        play.UpActions = new UnityEngine.Events.UnityEvent();
        play.UpActions.AddListener(loader.ActivateSceneFromTutorial);
        demo.PlayButton.transform.SetParent(root.transform);
        demo.PlayButton.gameObject.SetActive(false);
        demo.HowToPlayCanvasGroup = new GameObject("HowToPlay").AddComponent<CanvasGroup>();
        demo.GameModeRulesCanvasGroup = new GameObject("GameModeRules").AddComponent<CanvasGroup>();
        foreach (CanvasGroup panel in new[] { demo.HowToPlayCanvasGroup, demo.GameModeRulesCanvasGroup })
        {
            panel.transform.SetParent(root.transform);
            new GameObject("Content").transform.SetParent(panel.transform);
        }
        demo.TableGameObjects = Parts.Objects("TutorialTable", 3);
        demo.MarbleMaterials = new Material[3];
        for (int i = 0; i < 3; i++)
        {
            demo.TableGameObjects[i].transform.SetParent(root.transform);
            demo.MarbleMaterials[i] = new Material(Shader.Find("TutorialMarble" + i));
        }
        demo.TutorialPhysics = root.AddComponent<LoadingTutorialPhysicsUpdate>();
        demo.TutorialPhysics.enabled = false;
        // The aiming line that the Magnet demo colours.
        demo.AimingHelper = new GameObject("TutorialAimingHelper").AddComponent<LineRenderer>().transform;
        demo.AimingHelper.SetParent(root.transform);
        // Its animator (off until the fade-in ends; AnimationEvents plays its looping state's events), the step
        // number, each table's top to roll on, and the balls' size; the demo stands apart from the loaded playground.
        demo.DisplayAnimator = root.AddComponent<Animator>();
        demo.DisplayAnimator.StateLength = 8f;
        demo.DisplayAnimator.enabled = false;
        demo.ActionIndex = new GameObject("ActionIndex").AddComponent<UnityEngine.UI.Text>();
        demo.ActionIndex.transform.SetParent(root.transform);
        foreach (GameObject table in demo.TableGameObjects)
        {
            BoxCollider top = table.AddComponent<BoxCollider>();
            top.size = new Vector3(3f, 0.2f, 3f);
            top.center = new Vector3(0f, -0.1f, 0f);
        }
        demo.Shooter.transform.localScale = marble.transform.localScale = Vector3.one * 0.127f;
        marble.AddComponent<SphereCollider>();
        root.transform.position = new Vector3(100f, 0f, 0f);
        // Where the shooter and the marble start, and the shot's strength.
        demo.ShooterPosition = new Vector3(100f, 0.0635f, -0.8f);
        demo.MarblePosition = new Vector3(100f, 0.0635f, 0f);
        demo.ShootForce = 0.8f;
        demo.AimingHelper.position = demo.ShooterPosition;
        return demo;
    }
}
