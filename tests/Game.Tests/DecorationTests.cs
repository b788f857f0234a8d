/*
 * Drives shooter decorations and the TestRigs scene's components through the engine loop.
 * Previewing a gallery shooter attaches its decoration, which advances a shader time and plays
 * audio until the shooter is clicked, and is destroyed and released when another shooter is
 * previewed. The other tests load TestRigs on a fresh host, take the first component of one type
 * and call it directly. Most tests end by asserting that the loop caught no exceptions.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using Xunit;

public class DecorationTests
{
    /// <summary>
    /// Sends a pointer click to the first tile whose Shooter equals the id.
    /// </summary>
    private static void Preview(GalleryControl gallery, string shooterId) =>
        gallery.GalleryTileCollection.Find(t => t.Shooter == shooterId).OnPointerClick(new PointerEventData(EventSystem.current));

    [Fact]
    public void PreviewedShooterShowsItsDecorationWhichRunsAnswersAClickAndGoesWithTheNextShooter()
    {
        GameHost.Fresh("decorations");
        Boot.Register();
        Assert.True(Boot.ToMainMenu());
        MainMenuStart menu = Boot.MainMenu;
        // Waits up to 600 frames for the menu animator's first layer to play its current state to
        // the end before the gallery is opened.
        Assert.True(EngineLoop.RunUntil(() => menu.MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1, 600));
        menu.OpenGalleryPanel();
        EngineLoop.RunFrames(10);
        ShooterControl shooter = menu.GalleryShooter;

        Preview(menu.GalleryHolder, "V1C6O");
        EngineLoop.RunFrames(5);
        GameObject decoration = shooter.AdditionalObject;
        // The decoration has to be active and parented directly to the previewed shooter.
        Assert.True(decoration != null && decoration.activeInHierarchy && decoration.transform.parent == shooter.transform);
        AudioSource snoring = decoration.GetComponent<AudioSource>();
        Material material = shooter.ShooterRenderer.sharedMaterial;
        // The shader time is sampled now and again 30 frames later; it has to have grown, which
        // shows the decoration is running.
        float shaderTime = material.GetFloat("_HelperTime");
        EngineLoop.RunFrames(30);
        Assert.True(material.GetFloat("_HelperTime") > shaderTime);
        Assert.True(snoring.isPlaying);

        // A click on the shooter: the shader time retracts, then the snoring stops.
        Input.mousePosition = menu.MainMenuCamera.WorldToScreenPoint(shooter.transform.position);
        // The pointer is held down for 2 frames, then the audio is given half a second to stop.
        Input.PressKey(KeyCode.Mouse0);
        EngineLoop.RunFrames(2);
        Input.ReleaseKey(KeyCode.Mouse0);
        EngineLoop.RunSeconds(0.5f);
        Assert.False(snoring.isPlaying);

        // Previewing another shooter deactivates the decoration at once and destroys it within 5
        // frames; over that span the Addressables release counter has to rise by exactly 2.
        int releases = Addressables.ReleaseCount;
        Preview(menu.GalleryHolder, "567KT");
        Assert.False(decoration.activeSelf);
        EngineLoop.RunFrames(5);
        Assert.True(decoration == null && shooter.AdditionalObject == null);
        Assert.Equal(releases + 2, Addressables.ReleaseCount);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Loads TestRigs on a fresh host, runs 2 frames so the scene's components start, and returns
    /// the first object of type T found in the scene.
    /// </summary>
    private static T InTestRigs<T>(string name) where T : Object
    {
        GameHost.Fresh(name);
        Boot.Register();
        EngineLoop.LoadFirstScene("TestRigs");
        EngineLoop.RunFrames(2);
        return EngineLoop.FindInScene<T>();
    }

    [Fact]
    public void LaunchShootsTheShooterAtTheMarbleAndResetPutsBothBack()
    {
        TestLaunch launch = InTestRigs<TestLaunch>("testlaunch");
        // The starting positions are kept so they can be compared after the shot and again after
        // the reset.
        Vector3 shooter = launch.TestShooter.position;
        Vector3 marble = launch.TestMarble.position;
        launch.Shoot();
        EngineLoop.RunFrames(10);
        // After 10 frames the shooter has to be at least 0.01 closer to the marble's start than it
        // was.
        Assert.True(Vector3.Distance(launch.TestShooter.position, marble) < Vector3.Distance(shooter, marble) - 0.01f);
        launch.ResetTest();
        EngineLoop.RunFrames(10);
        Assert.Equal(shooter, launch.TestShooter.position);
        Assert.Equal(marble, launch.TestMarble.position);
        // Moved aside since the last shot, the shooter is still struck on its back above its centre: topspin about
        // the level axis across the shot.
        launch.TestShooter.position = shooter + Vector3.right;
        launch.Shoot();
        // The expected axis is at right angles to both up and the line from shooter to marble; the
        // angular velocity must lie within 1 degree of it.
        Vector3 across = Vector3.Cross(Vector3.up, marble - launch.TestShooter.position);
        Assert.InRange(Vector3.Angle(across, launch.TestShooter.angularVelocity), 0f, 1f);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A pointer that hovers over a sprite-changing button and leaves without pressing takes the hover sprite away.
    [Fact]
    public void ButtonShowsItsHoverSpriteOnlyWhileThePointerIsOverIt()
    {
        MoustacheButton button = InTestRigs<MoustacheButton>("button");
        button.OnPointerEnter(new PointerEventData(EventSystem.current));
        // Index 2 of SpriteStates is taken as the hover sprite and index 0 as the resting one.
        Assert.Equal(button.SpriteStates[2], button.MoustacheImage.sprite);
        button.OnPointerExit(new PointerEventData(EventSystem.current));
        Assert.Equal(button.SpriteStates[0], button.MoustacheImage.sprite);
    }

    // The waveform disabled and enabled again: its material shows again the texture it draws into.
    [Fact]
    public void WaveformShowsItsTextureAgainWhenEnabledAgain()
    {
        WaveformTexture waveform = InTestRigs<WaveformTexture>("waveform");
        // The texture is read before the disable and enable; Assert.Same then requires that very
        // object afterwards, not a new texture.
        Texture drawn = waveform.WaveformMaterial.GetTexture("_WaveTexture");
        Assert.NotNull(drawn);
        waveform.enabled = false;
        waveform.enabled = true;
        EngineLoop.RunFrames(5);
        Assert.Same(drawn, waveform.WaveformMaterial.GetTexture("_WaveTexture"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // StartMovement moves the shooter to the destination and stops there (it used to add the destination each step).
    [Fact]
    public void ShooterHelperStopsAtTheDestination()
    {
        MainMenuShooterHelper helper = InTestRigs<MainMenuShooterHelper>("shooterhelper");
        // The destination is offset by (3, 0, -2) from the rigidbody; the helper disabling itself
        // marks arrival, and the 30 frames after that check the shooter stays there.
        Vector3 destination = helper.ShooterRigidbody.position + new Vector3(3f, 0f, -2f);
        helper.StartMovement(destination);
        Assert.True(EngineLoop.RunUntil(() => !helper.enabled, 300));
        EngineLoop.RunFrames(30);
        Assert.Equal(destination, helper.ShooterRigidbody.position);
    }
}
