// Set-up of the "TestRigs" scene: the physics test rigs and the small scene helpers, each on objects that hold what
// it reads, apart from one another on one floor (top face at y 0; marbles of scale 1 rest at y 0.5).
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;

public static class TestRigs
{
    public static void Setup()
    {
        GameObject floor = new GameObject("Floor");
        floor.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);
        floor.transform.position = new Vector3(0f, -0.5f, 0f);
        // The rigs' physics steps as in the menu, since the project's physics settings leave it to the game.
        floor.AddComponent<PhysicsUpdate>();

        // TestPusher: marbles around the world's Y axis (pushed outward or pulled inward), and the trigger marbles.
        TestPusher pusher = new GameObject("TestPusher").AddComponent<TestPusher>();
        pusher.PushMarbles = new[] { Marble("PushMarble0", 2f, 0f), Marble("PushMarble1", 0f, 2f), Marble("PushMarble2", -2f, -2f) };
        pusher.TriggerMarblesHolder = new GameObject("TriggerMarbles");
        Marble("TriggerMarble0", 5f, 0f).transform.SetParent(pusher.TriggerMarblesHolder.transform);
        Marble("TriggerMarble1", 0f, -5f).transform.SetParent(pusher.TriggerMarblesHolder.transform);
        pusher.CurrentShooter = Marble("PusherShooter", 0f, 8f);

        // TestLaunch: a shooter aimed at a marble, and the two spheres it pushes at its start.
        TestLaunch launch = new GameObject("TestLaunch").AddComponent<TestLaunch>();
        launch.TestShooter = Marble("LaunchShooter", 30f, 0f);
        launch.TestMarble = Marble("LaunchMarble", 30f, 3f);
        launch.Sphere1 = Marble("Sphere1", 34f, 0f);
        launch.Sphere2 = Marble("Sphere2", 36f, 0f);

        // HelpControl: a kinematic shooter that its start shoots once.
        HelpControl help = new GameObject("HelpControl").AddComponent<HelpControl>();
        help.Shooter1 = Marble("HelpShooter", -30f, 0f);
        help.Shooter1.isKinematic = true;

        TestSpriteMaterial sprites = new GameObject("TestSpriteMaterial").AddComponent<TestSpriteMaterial>();
        sprites.Image1 = new GameObject("Image1").AddComponent<Image>();
        sprites.Image2 = new GameObject("Image2").AddComponent<Image>();
        sprites.DiagnosticsDisplay = new GameObject("Diagnostics").AddComponent<Text>();
        sprites.DiagnosticsDisplay.gameObject.SetActive(false);

        // The helpers wait, off, for their methods.
        ImageFadeIn fade = new GameObject("ImageFadeIn").AddComponent<ImageFadeIn>();
        fade.FadeInImage = new GameObject("FadeInImage").AddComponent<Image>();
        fade.FadeInImage.enabled = false;
        fade.enabled = false;
        TextFadeaway text = new GameObject("TextFadeaway").AddComponent<TextFadeaway>();
        text.MainText = text.gameObject.AddComponent<Text>();
        text.gameObject.SetActive(false);

        // MainMenuShooterHelper and SphereShadowControl: a shooter with its shadow, which follows it.
        MainMenuShooterHelper mover = new GameObject("MainMenuShooterHelper").AddComponent<MainMenuShooterHelper>();
        mover.ShooterRigidbody = Marble("MovingShooter", -30f, -10f);
        mover.ShooterRenderer = mover.ShooterRigidbody.gameObject.AddComponent<MeshRenderer>();
        mover.SphereShadow = new GameObject("MovingShooterShadow").AddComponent<SphereShadowControl>();
        mover.SphereShadow.ShadowRenderer = mover.SphereShadow.gameObject.AddComponent<SpriteRenderer>();
        mover.SphereShadow.ShadowConstraint = mover.SphereShadow.gameObject.AddComponent<PositionConstraint>();
        mover.SphereShadow.ShadowConstraint.AddSource(new ConstraintSource { sourceTransform = mover.ShooterRigidbody.transform, weight = 1f });
        mover.SphereShadow.ShadowConstraint.constraintActive = true;
        mover.enabled = false;

        // MoustacheButton on its own: a button that shows a sprite for each state (normal, pressed, hover).
        MoustacheButton button = new GameObject("SpriteButton").AddComponent<MoustacheButton>();
        button.MoustacheImage = button.gameObject.AddComponent<Image>();
        button.SpriteChange = true;
        button.SpriteStates = Parts.Sprites("SpriteButton", 3);
        button.MoustacheImage.sprite = button.SpriteStates[0];

        // WaveformTexture on its own: the spectrum of a playing source drawn into a material's texture.
        WaveformTexture waveform = new GameObject("WaveformTexture").AddComponent<WaveformTexture>();
        waveform.WaveformMaterial = new Material(Shader.Find("Waveform"));
        waveform.AudioHelp = waveform.gameObject.AddComponent<AudioSource>();
        waveform.AudioHelp.clip = AudioClip.Create("WaveformClip", 10 * 44100, 2, 44100, false);
        waveform.AudioHelp.loop = true;
    }

    private static Rigidbody Marble(string name, float x, float z)
    {
        GameObject marble = new GameObject(name);
        marble.transform.position = new Vector3(x, 0.5f, z);
        marble.AddComponent<SphereCollider>();
        return marble.AddComponent<Rigidbody>();
    }
}
