/*
 * Runs the animated how-to-play scene shown before a game mode starts. Initiate picks the mode
 * from the loaded scene's name, removes the other modes' table objects, mutes ball collision
 * sounds and schedules a fade-in. FixedUpdate then drives three time-based fades from the flags
 * and start times that the public methods set. The public step methods reset, reveal, aim and
 * shoot the demo shooter at the demo marble, and ChangeActionIndex numbers the steps. The final
 * fade-away calls Persist.CurrentLoader.FinishActivation and deactivates this object, which
 * restores the display material's alpha.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class TutorialControl : MonoBehaviour
{
    public ShooterControl Shooter;
    public PocketMarble Marble;
    public RawImage TutorialDisplay;
    public Image PlayButton;
    public GameObject SpinInstructions;
    public GameObject MagnetInstructions;
    public GameObject PocketInstructions;
    public Animator DisplayAnimator;
    public Text ActionIndex;
    public CanvasGroup HowToPlayCanvasGroup;
    public CanvasGroup GameModeRulesCanvasGroup;
    public LoadingTutorialPhysicsUpdate TutorialPhysics;
    public ShooterContactPointControl ShooterContactPointControlInput;
    public Material[] MarbleMaterials;
    public GameObject[] TableGameObjects;

    public Vector3 ShooterPosition;
    public Vector3 MarblePosition;
    public float ShootForce;
    public Transform AimingHelper;
    public Camera TutorialCamera;

    private float InitialFadeInStart;
    private float PlayButtonFadeInStart;
    /// <summary>
    /// Also used as the length of the closing fade-away.
    /// </summary>
    private float DurationInitialFadeIn = 1f;
    private float DurationPlayButtonFadeIn = 1f;
    private Color ColorPlayButtonFadeIn;
    private bool InitialFade;
    private bool PlayButtonFadeIn;
    private bool TutorialElementsFadeAway;
    private float TutorialElementsFadeAwayStart;
    /// <summary>
    /// Holds "Spin", "Magnet", "Pocket", or null when the scene name matches none of them; only
    /// "Spin" changes the step numbering.
    /// </summary>
    private string GameMode;
    /// <summary>
    /// Counts ChangeActionIndex calls within one numbering cycle.
    /// </summary>
    private int StepCount;

    public void Initiate()
    {
        Shooter.SphereShadow.InitiateSphereShadow();
        Marble.SphereShadow.InitiateSphereShadow();

        Shooter.gameObject.SetActive(false);
        TutorialDisplay.gameObject.SetActive(true);

        // Keeps the button's RGB, since the fades below change only its alpha.
        ColorPlayButtonFadeIn = PlayButton.color;

        // Children are switched on and both groups set fully transparent, so the fade-in starts
        // from invisible.
        HowToPlayCanvasGroup.transform.GetChild(0).gameObject.SetActive(true);
        HowToPlayCanvasGroup.alpha = 0f;
        GameModeRulesCanvasGroup.transform.GetChild(0).gameObject.SetActive(true);
        GameModeRulesCanvasGroup.alpha = 0f;

        PlayButton.gameObject.SetActive(false);

        SpinInstructions.SetActive(false);
        MagnetInstructions.SetActive(false);
        PocketInstructions.SetActive(false);

        Persist.ShooterContactPoint = ShooterContactPointControlInput;

        // Removing unused shooters and changing marble material if applicable.
        if (Persist.SceneLoad != null)
        {
            // Each mode keeps the table object and marble material at its own index: Spin uses 0,
            // Magnet 1 and Pocket 2.
            if (Persist.SceneLoad.SceneName == "PlaygroundSpin")
            {
                SpinInstructions.SetActive(true);
                GameMode = "Spin";
                DisplayAnimator.SetBool("SpinFlag", true);
                Destroy(TableGameObjects[1]);
                Destroy(TableGameObjects[2]);
                Marble.GetComponent<MeshRenderer>().sharedMaterial = MarbleMaterials[0];
            }
            if (Persist.SceneLoad.SceneName == "PlaygroundMagnet")
            {
                MagnetInstructions.SetActive(true);
                GameMode = "Magnet";
                Destroy(TableGameObjects[0]);
                Destroy(TableGameObjects[2]);
                Marble.GetComponent<MeshRenderer>().sharedMaterial = MarbleMaterials[1];

                // Magnet mode also recolours the aiming line to an opaque dark grey.
                LineRenderer AimingLine = AimingHelper.GetComponent<LineRenderer>();
                Gradient AimingGradient = new Gradient();
                AimingGradient.alphaKeys = new GradientAlphaKey[] { new GradientAlphaKey() { time = 0f, alpha = 1f }, new GradientAlphaKey() { time = 1f, alpha = 1f } };
                AimingGradient.colorKeys = new GradientColorKey[] { new GradientColorKey() { time = 0f, color = new Color(0.2f, 0.2f, 0.2f, 1f) }, new GradientColorKey() { time = 0f, color = new Color(0.2f, 0.2f, 0.2f, 1f) } };
                AimingLine.colorGradient = AimingGradient;
            }
            if (Persist.SceneLoad.SceneName == "PlaygroundPocket")
            {
                PocketInstructions.SetActive(true);
                GameMode = "Pocket";
                Destroy(TableGameObjects[0]);
                Destroy(TableGameObjects[1]);
                Marble.GetComponent<MeshRenderer>().sharedMaterial = MarbleMaterials[2];
            }
        }

        if (Persist.PhysicsAudio != null)
        {
            // WallCollisionDetector returns early while this flag is false, so the tutorial's
            // marbles report no wall hits.
            Persist.PhysicsAudio.BallCollisionSoundsEnabled = false;
        }

        SharedFunctions.SetShooterRigidbodyProperties(Shooter.ShooterRigidbody);

        TutorialPhysics.enabled = true;

        // Starting 0.5 s in the future makes TimeDiff negative at first, which the clamp turns
        // into alpha 0.
        InitialFadeInStart = Time.fixedTime + 0.5f;
        InitialFade = true;
    }

    /// <summary>
    /// Both bodies are put to sleep and moved back to their stored start poses; the shooter stays
    /// hidden until ShowShooter.
    /// </summary>
    public void ResetAnimation()
    {
        Shooter.ShooterRigidbody.Sleep();
        Shooter.transform.position = ShooterPosition;
        Shooter.transform.rotation = Quaternion.identity;
        Shooter.gameObject.SetActive(false);
        Shooter.SphereShadow.gameObject.SetActive(false);

        Marble.RigidbodyMarble.Sleep();
        Marble.transform.position = MarblePosition;
        Marble.transform.rotation = Quaternion.identity;
    }

    public void ShowShooter()
    {
        Shooter.gameObject.SetActive(true);
        Shooter.SphereShadow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Spin shows 1., 2., 3., then 3+. and restarts, while other modes count to 4. and show 4+. on
    /// the fifth call. For example, the fourth Spin call shows 3+. and the fifth shows 1. again.
    /// </summary>
    public void ChangeActionIndex()
    {
        StepCount++;

        if (GameMode == "Spin")
        {
            if (StepCount == 4)
            {
                ActionIndex.text = "3+.";
                StepCount = 0;
            }
            else
            {
                ActionIndex.text = StepCount.ToString() + ".";
            }
        }
        else
        {
            if (StepCount == 5)
            {
                ActionIndex.text = "4+.";
                StepCount = 0;
            }
            else
            {
                ActionIndex.text = StepCount.ToString() + ".";
            }
        }
    }

    private void FixedUpdate()
    {
        float TimeDiff = 0f;
        float Alpha;

        if (InitialFade)
        {
            TimeDiff = Time.fixedTime - InitialFadeInStart;
            Alpha = Mathf.Clamp(TimeDiff / DurationInitialFadeIn, 0f, 1f);
            HowToPlayCanvasGroup.alpha = Alpha;
            GameModeRulesCanvasGroup.alpha = Alpha;
            TutorialDisplay.material.SetFloat("_Alpha", Alpha);

            // Clamp returns exactly 1 once the fade is over, so the equality test ends the fade,
            // and the Animator is enabled only then.
            if (Alpha == 1f)
            {
                InitialFade = false;
                DisplayAnimator.enabled = true;
            }
        }

        if (PlayButtonFadeIn)
        {
            TimeDiff = Time.fixedTime - PlayButtonFadeInStart;
            Alpha = Mathf.Clamp(TimeDiff / DurationPlayButtonFadeIn, 0f, 1f);
            ColorPlayButtonFadeIn.a = Alpha;
            PlayButton.color = ColorPlayButtonFadeIn;

            // Compared with 1 s, the same value as DurationPlayButtonFadeIn.
            if (TimeDiff >= 1f)
            {
                PlayButtonFadeIn = false;
            }
        }

        if (TutorialElementsFadeAway)
        {
            TimeDiff = Time.fixedTime - TutorialElementsFadeAwayStart;
            // Reverses the fade-in over DurationInitialFadeIn and fades the play button along with
            // it.
            Alpha = 1f - Mathf.Clamp(TimeDiff / DurationInitialFadeIn, 0f, 1f);
            HowToPlayCanvasGroup.alpha = Alpha;
            GameModeRulesCanvasGroup.alpha = Alpha;
            TutorialDisplay.material.SetFloat("_Alpha", Alpha);
            ColorPlayButtonFadeIn.a = Alpha;
            PlayButton.color = ColorPlayButtonFadeIn;

            if (TimeDiff >= 1f)
            {
                // Deactivating the object also runs OnDisable below.
                Persist.CurrentLoader.FinishActivation();
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A value of 0 hides the aiming line, and any other value shows it.
    /// </summary>
    public void ToggleAimingHelper(int Visible)
    {
        if (Visible == 0)
        {
            AimingHelper.gameObject.SetActive(false);
        }
        else
        {
            AimingHelper.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The ray starts behind the shooter, half its scale back along the aim and scale/24 lower, and
    /// points forward, so it hits the shooter's back surface, where the impulse is applied. With
    /// scale 0.24 the start is 0.12 back and 0.01 down.
    /// </summary>
    public void Shoot()
    {
        RaycastHit HitRaycast;
        Physics.Raycast(Shooter.transform.position - AimingHelper.forward * Shooter.transform.localScale.x / 2f - new Vector3(0f, Shooter.transform.localScale.x / 24f, 0f), AimingHelper.forward, out HitRaycast);
        Shooter.ShooterRigidbody.AddForceAtPosition(AimingHelper.forward * ShootForce, HitRaycast.point, ForceMode.Impulse);
    }

    /// <summary>
    /// Works like Shoot but lowers the start by scale/4 (0.06 for scale 0.24), so the impulse lands
    /// further below the centre and adds rotation as well as speed.
    /// </summary>
    public void ShootWithSpin()
    {
        RaycastHit HitRaycast;
        Physics.Raycast(Shooter.transform.position - AimingHelper.forward * Shooter.transform.localScale.x / 2f - new Vector3(0f, Shooter.transform.localScale.x / 4f, 0f), AimingHelper.forward, out HitRaycast);
        Shooter.ShooterRigidbody.AddForceAtPosition(AimingHelper.forward * ShootForce, HitRaycast.point, ForceMode.Impulse);
    }

    private void AimCenter()
    {
        AimingHelper.LookAt(Marble.transform);
    }

    /// <summary>
    /// Setting enabled restarts FixedUpdate if this component was disabled.
    /// </summary>
    public void StartPlayButtonFadeIn()
    {
        enabled = true;
        PlayButton.gameObject.SetActive(true);
        PlayButtonFadeInStart = Time.fixedTime;
        PlayButtonFadeIn = true;
    }

    public void StartTutorialElementsFadeaway()
    {
        TutorialElementsFadeAway = true;
        TutorialElementsFadeAwayStart = Time.fixedTime;
        // The button's MoustacheButton is disabled so it cannot fire again during the fade.
        PlayButton.GetComponent<MoustacheButton>().enabled = false;
        enabled = true;
    }

    /// <summary>
    /// Restores the display material's alpha to 1 so it is not left faded after the object goes
    /// inactive.
    /// </summary>
    private void OnDisable()
    {
        TutorialDisplay.material.SetFloat("_Alpha", 1f);
    }
}
