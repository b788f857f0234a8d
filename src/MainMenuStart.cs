using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.UI;
using UnityEngine.Audio;
using System;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MainMenuStart : MonoBehaviour
{
    #region Variables
    // Below are the overall menu-wide variables, controlling the key menu objects as well as some global variables

    // Scene Transition Control Object
    public SceneTransitionControl TransitionControl;

    // Main Menu Canvas Object
    public Canvas MainMenuCanvas;

    // Gallery Holder
    public GalleryControl GalleryHolder;

    // Magnet Level Selection Holder
    public MagnetLevelSelection MagnetLevelSelectionHolder;

    // Arcade Play Control Holder
    public ArcadePlayControl ArcadePlayControlHolder;

    // Spin Play Control Holder
    public SpinPlayControl SpinPlayControlHolder;

    // Letters object parent
    public GameObject Letters;

    // Main Menu Camera
    public Camera MainMenuCamera;

    // Diagnostics Text
    public Text GraphicsDiagnosticsDisplay;

    // Holder of all ages Array
    public GameObject MarblesHolder;

    // Audio Mixer for the scene
    public AudioMixer OverallMixer;

    // Animator for the main menu
    public Animator MainMenuAnimator;

    // Has the main menu fully loaded?
    public bool MainMenuButtonsActivated { get; set; }
    public AnimatedMenuHelper AnimatorActionControl;

    // Game settings object
    public GameMenuControl SettingsInput;

    //Dynamic Canvas
    public Canvas DynamicMainMenuCanvas;
    public Canvas DynamicOptionsCanvas;

    //Physics Clean Up (Used here for the main menu shooter but not for the marbles)
    public PhysicsUpdate PhysicsUpdateControl;

    //Version Number
    public Text VersionLabel;

    //Shooter
    public ShooterControl GalleryShooter;

    //Unlock Notification Controller
    public ShooterUnlockNotification ShooterNotification;

    //Currency Window Controller
    public CurrencyWindowControl CurrencyWindowInput;

    // New Moustache Button
    public MoustacheButton ConsentButton;

    // Shop Control Holder
    public ShopControl ShopControlHolder;

    // Simulation Timer Value for Each Section
    private float SimulationTimer;

    // Starting time animation sequence
    private float StartTyping;

    // Timer flag: Delay main menu buttons
    private float MainMenuButtonsAnimationDelay;

    // Prevent the sound effect from playing more than once
    private bool TypingSoundPlayed;

    // Store the starting position and rotation of the title effect marbles for reuse
    private Quaternion[] MarblesStartingRotations;
    private Vector3[] MarblesStartingPositions;

    // Values for the Gallery Shooter
    private Quaternion ShooterStartingRotation;
    private Vector3 ShooterStart;
    private Vector3 ShooterEnd;

    // Skip the next typing sound (already played alongside the window slide)
    private bool SkipMainMenuTypingSound;
    #endregion

    [Serializable()]
    public class MarbleConfiguration
    {
        [ColorUsageAttribute(true, true)]
        public Color MarbleColor;
        public int TextureSlice;
        public int Stripe;
    }

    private void Start()
    {
        // Instantiate the persisting game objects (not destroyed on load)
        SharedFunctions.GeneratePersistentComponents(OverallMixer);

        // Load the game settings (not applied over if called from another scene)
        Persist.Settings.LoadSettings(false);

        // Destroy Persist objects that belong in the main game that were generated from the intro scene
        SharedFunctions.PurgePersistElements();

        // Adjust camera zoom based upon screen dimensions
        Persist.GraphicsOptimizationInput.AdjustOrthographicSize
        (
            new Vector3[]
            {
                new Vector3(0.75f, 0f, 0f),
                new Vector3(0f, 0f, 0.75f)
            },
            MainMenuCamera
        );

        #region Graphics Diagnostic
        //Diagnose if graphics appear blurry
        Persist.GraphicsOptimizationInput.FPS = GraphicsDiagnosticsDisplay;
        #endregion

        //Register Menu Canvas
        Persist.PlaygroundCanvas = MainMenuCanvas;

        //Register Unlock Notification
        Persist.UnlockNotification = ShooterNotification;

        // Register Currency Window Control
        Persist.CurrencyWindow = CurrencyWindowInput;

        // Initiate Currency Window Control
        Persist.CurrencyWindow.InitiateCurrencyWindow();

        // Buttons start as inactive
        MainMenuButtonsActivated = false;

        // Get Version Number
        VersionLabel.text = Application.version;

        // Hide Version Label
        VersionLabel.enabled = false;

        // Deactivate Update Method Until Fully Loaded
        this.enabled = false;

        // Load AssetReferenceT<T>s for certain Addressables
        LoadAddressableData();

        // Get the shooter positions for panning in and off the main menu screen
        SetGalleryShooterPositions();

        // Check if game has previously loaded settings file and at least one song was queued from the previous scene
        // This will determine if the audio needs to load from scratch or can just fade in from the previous scene
        if (Persist.InitialLoader == null && Persist.CurrentLoader == null)
        {
            // Audio Player Controls within Persist.cs Instantiated
            StartCoroutine
            (
                SharedFunctions.InstantiateAudioPlayerControls
                (
                    () => ActivateMainMenu()
                )
            );
        }
        else
        {
            // Persist.cs queued up at least one song
            if (Persist.Music == null)
            {
                // Audio Player Controls within Persist.cs Instantiated
                StartCoroutine
                (
                    SharedFunctions.InstantiateAudioPlayerControls
                    (
                        () =>
                        {
                            StartCoroutine
                            (
                                SharedFunctions.LoadingSceneInitialCallback(() => ActivateMainMenu())
                            );
                        }
                    )
                );
            }
            else
            {
                // Wait for Style Choice Assembly to finish (if it ran beforehand)
                StartCoroutine
                (
                    SharedFunctions.LoadingSceneCallback
                    (
                        () =>
                        {
                            StartCoroutine(DelayedMainMenuActivation());
                        }
                    )
                );
            }
        }
    }
    /// <summary>
    /// This coroutine is used when music is already playing from the previous scene.
    /// </summary>
    IEnumerator DelayedMainMenuActivation()
    {
        // Wait so that the marbles cease their flight
        yield return new WaitForSeconds(0.5f * 3f); //3f comes from a fixed set time scale
        // The wait is 1.5 seconds of real scaled time, which matches 0.5 seconds of simulation at
        // a time scale of 3.
        ActivateMainMenu();
    }

    // Initial Load of Assets and some settings
    private void LoadAddressableData()
    {
        // Load General Appearance Data
        GalleryHolder.FullMaterialLoadInitial();

        // Load Level Selection Magnet Tile Data
        MagnetLevelSelectionHolder.Initiate();

        // Load Arcade Play Control
        ArcadePlayControlHolder.Initiate();

        // Load Spin Play Control
        SpinPlayControlHolder.Initiate();

        // Initiate Purchasing
        ShopControlHolder.InitiatePurchasing();
    }

    private void Update()
    {
        // Update only runs after TypeTitle enables it. Once the typing delay since StartTyping has
        // passed, it turns itself off again, so this block runs once per title animation. Example:
        // at a simulation speed of 1 the delay is 5.605 + 1.25 = 6.855 seconds after the marbles
        // are pushed.
        if (StartTyping + MainMenuButtonsAnimationDelay < Time.fixedTime)
        {
            this.enabled = false;

            // Both main panels are only slid in (state 2) from their resting state 0. If a panel
            // has already been moved, for example by a button press during the intro, its state is
            // left alone.
            if (MainMenuAnimator.GetInteger("MainMenuLeftState") == 0 && MainMenuAnimator.GetInteger("MainMenuRightState") == 0)
            {
                MainMenuAnimator.SetInteger("MainMenuLeftState", 2);
                MainMenuAnimator.SetInteger("MainMenuRightState", 2);
            }

            // The toggle check keeps the currency window from being toggled a second time when the
            // title replays after the gallery closes.
            if (!Persist.CurrencyWindow.Toggled)
            {
                Persist.CurrencyWindow.ToggleCurrencyWindow(true);
            }
        }

        // Time when the marbles hit the wall
        if (StartTyping + MainMenuButtonsAnimationDelay - 1f < Time.fixedTime && !TypingSoundPlayed)
        {
            if (Persist.Sound != null)
            {
                // The roll sound only plays on the first title sequence of the scene. Later
                // sequences get their sound from PlayMainMenuTypeTitleSound instead.
                if (Initial)
                {
                    // Normal Roll Sound
                    Persist.Sound.AudioPlayOneShot(16);
                }
            }
            // The flag is set even when no sound plays, so this block cannot fire again on later
            // frames. Nothing in this file resets it to false, so it fires only once while this
            // component exists.
            TypingSoundPlayed = true;
            // Initial is cleared here, about one second before the buttons appear. After that,
            // TypeTitle and PlayMainMenuTypeTitleSound use their repeat-visit branches.
            Initial = false;
        }
    }
    /// <summary>
    /// Pushes every title letter marble towards the vertical axis through the origin, so the
    /// letters fly in and spell the title. It also records StartTyping, which is the reference time
    /// Update uses for the button delay.
    /// </summary>
    private void TypeTitle()
    {
        //Get all letter marbles and add wind force to push them from their starting off screen locations
        Rigidbody[] CurrentMarbles = Letters.GetComponentsInChildren<Rigidbody>();

        //Boolean to check if initial resetting of the marble positions are complete so there are no duplicate correction instances
        bool InitialCorrection = false;

        //Instantiate starting locations arrays if they don't exist yet
        if (MarblesStartingPositions == null)
        {
            // Both arrays are sized from the first call's child count. Later calls index them with
            // that count, so the number of letter rigidbodies must not change between calls.
            MarblesStartingRotations = new Quaternion[CurrentMarbles.Length];
            MarblesStartingPositions = new Vector3[CurrentMarbles.Length];
        }
        else
        {
            // On every call after the first, the marbles are snapped back to the poses captured
            // the first time before they are pushed again.
            InitialCorrection = true;
        }

        for (int CurrentMarble = 0; CurrentMarble < CurrentMarbles.Length; CurrentMarble++)
        {
            //Check if the initial correction is needed
            if (InitialCorrection)
            {
                //Return marbles to starting positions
                CurrentMarbles[CurrentMarble].rotation = MarblesStartingRotations[CurrentMarble];
                // Sleep clears the velocity left over from the previous push, so each replay
                // starts from rest.
                CurrentMarbles[CurrentMarble].position = MarblesStartingPositions[CurrentMarble];

                //Reset the rigidbody of the specified marble
                CurrentMarbles[CurrentMarble].Sleep();
            }
            else
            {
                //Grab the current rotation and position of the marbles
                MarblesStartingRotations[CurrentMarble] = CurrentMarbles[CurrentMarble].rotation;
                MarblesStartingPositions[CurrentMarble] = CurrentMarbles[CurrentMarble].position;
            }

            // The direction is taken at the start pose after any reset, so each marble gets the
            // same 0.12 impulse towards the centre every time.
            Vector3 MarblePosition = CurrentMarbles[CurrentMarble].position;

            //Normalize off the marble position to calculate the change needed to head back to the middle of the wall
            Vector3 ForceVector = (new Vector3(0f, MarblePosition.y, 0f) - MarblePosition).normalized * 0.12f;

            //Add force
            CurrentMarbles[CurrentMarble].AddForce(ForceVector, ForceMode.Impulse);
        }

        // Set Starting Position
        StartTyping = Time.fixedTime;

        // Play Hmm Sound
        PlayMainMenuTypeTitleSound();

        // If this is the first time this scene has loaded in a game session instance, fade in rudimentary background music
        if (Initial)
        {
            // Check if no clip is playing
            if (Persist.CurrentLoader == null)
            {
                // Fade In Rudimentary and Demo-Reel Background Music
                Persist.Music.SwitchAudioClip
                (
                    0,
                    false,
                    0f,
                    true,
                    5.65f / PhysicsUpdateControl.SimulationSpeed, true
                );
            }
            else
            {
                // Check if the current music track is not the main menu track from the loading screen
                if (Persist.Music.CurrentTrack.TrackIndex != 0)
                {
                    // Start Crossfade to the Default Music Track
                    Persist.Music.SwitchAudioClip
                    (
                        0,
                        true,
                        1.5f / PhysicsUpdateControl.SimulationSpeed, true,
                        3f / PhysicsUpdateControl.SimulationSpeed, true
                    );
                }
            }
        }

        // Activate Update Method
        this.enabled = true;

        // Activate PhysicsUpdateControl
        PhysicsUpdateControl.enabled = true;
    }

    // Get Shooter Left and Right Screen Position Based Upon Main Menu Canvas Dimensions
    private void SetGalleryShooterPositions()
    {
        // The ray goes through screen x = 306 times the canvas parent's scale, at half the screen
        // height. Where it hits gives the on-screen rest point of the gallery shooter. If nothing
        // is hit, HitInfo.point stays at its default of zero.
        RaycastHit HitInfo;

        // Ray Cast and Find the Endpoint to Travel to
        Physics.Raycast
        (
            MainMenuCamera.ScreenPointToRay
            (
                new Vector3
                (
                    306f * MainMenuCanvas.transform.parent.localScale.x,
                    Screen.height / 2
                )
            ),
            out HitInfo
        );

        // Starting Position
        ShooterStartingRotation = GalleryShooter.ShooterRigidbody.rotation;
        // The shooter keeps its own height and takes only the x and z of the hit, so later
        // impulses move it in the horizontal plane.
        ShooterEnd = HitInfo.point;
        ShooterEnd = new Vector3(ShooterEnd.x, GalleryShooter.ShooterRigidbody.position.y, ShooterEnd.z);

        // Store End Position in Gallery Control
        GalleryHolder.ShooterEndPosition = ShooterEnd;

        // Push the shooter off screen
        PushQuickShooter(false, false);

        // The shooter's off-screen resting point is found by stepping physics by hand in
        // 0.02-second steps until the rigidbody sleeps. The loop is capped at 500 steps, which is
        // 10 simulated seconds. Physics.Simulate advances the whole scene, not only the shooter.
        for (int Frame = 0; Frame < 500; Frame++)
        {
            if (GalleryShooter.ShooterRigidbody.IsSleeping())
            {
                // End Simulation
                break;
            }
            //Run Physics
            Physics.Simulate(0.02f);
        }

        // Calculate the Furthest Point
        ShooterStart = GalleryShooter.ShooterRigidbody.position;

        // End
        GalleryShooter.SphereShadow.InitiateSphereShadow();
        // The pen is placed at the on-screen end point so the shooter settles there when it is
        // pushed in.
        GalleryHolder.GalleryShooterPen.transform.position = ShooterEnd;
    }

    // Play Sound to Accompany Typing Animation
    private void PlayMainMenuTypeTitleSound()
    {
        // Check for skip flag (from canceling the input window prompt)
        if (SkipMainMenuTypingSound)
        {
            // This skip is used once. It swallows exactly the one call that follows the out-push
            // of PushQuickShooter, which already played the sound alongside the window slide.
            SkipMainMenuTypingSound = false;
            return;
        }

        //Sound "blarble"
        if (Persist.Sound != null)
        {
            //Check if this is the begin of the game (Initial)
            if (Initial)
            {
                //Hard Bump
                Persist.Sound.AudioPlay(21);
            }
            else
            {
                // On repeat visits one of sound indices 0, 18, 19 or 20 is picked at random.
                // Random.Range with int arguments excludes the upper bound, so the index is 0 to
                // 3.
                List<int> PotentialSounds = new List<int>();
                PotentialSounds.Add(0);
                PotentialSounds.Add(18);
                PotentialSounds.Add(19);
                PotentialSounds.Add(20);

                int RandomIndex = UnityEngine.Random.Range(0, PotentialSounds.Count);

                Persist.Sound.AudioPlay(PotentialSounds[RandomIndex]);
            }
        }
    }

    // Move Quickly on Menu Selection
    private void PushQuickTitleMarbles()
    {
        //Get all letter marbles and add wind force to push them a bit off screen
        Rigidbody[] CurrentMarbles = Letters.GetComponentsInChildren<Rigidbody>();

        // Shooter Behavior: Switch to Out Motion
        PushQuickShooter(true, true);

        // This is the reverse of TypeTitle. The impulse points away from the centre, and x is
        // forced positive, so every letter leaves towards the right.
        for (int CurrentMarble = 0; CurrentMarble < CurrentMarbles.Length; CurrentMarble++)
        {
            //Grab marble position
            Vector3 MarblePosition = CurrentMarbles[CurrentMarble].transform.position;

            //Normalize off the marble position to calculate the change needed to head back to the middle of the wall
            Vector3 ForceVector = (MarblePosition - new Vector3(0f, MarblePosition.y, 0f)).normalized * 0.2f;

            //Force Vector Normalize to the Right Alone
            ForceVector.x = Mathf.Abs(ForceVector.x);

            //Add force
            CurrentMarbles[CurrentMarble].AddForce(ForceVector, ForceMode.Impulse);
        }

        // Play Clack Sound
        PlayMainMenuTypeTitleSound();
    }

    // Make the gallery shooter push in or out of view
    private void PushQuickShooter(bool In, bool LoadMaterial)
    {
        // Sleep zeroes any existing velocity so the new impulse alone decides the motion.
        GalleryShooter.ShooterRigidbody.Sleep();

        // Move in Opposite of each other so they have to pass by each other such as the labels
        if (In)
        {
            // Correct rotation
            GalleryShooter.ShooterRigidbody.rotation = ShooterStartingRotation;

            // Correct position
            GalleryShooter.ShooterRigidbody.position = ShooterStart;

            // Force
            GalleryShooter.ShooterRigidbody.AddForce
            (
                (new Vector3(0f, ShooterEnd.y, 0f) - new Vector3(0f, 0f, 0.3f) - ShooterEnd).normalized * 0.2f,
                ForceMode.Impulse
            );
        }
        else
        {
            // Correct position
            GalleryShooter.ShooterRigidbody.position = ShooterEnd;

            // Force
            GalleryShooter.ShooterRigidbody.AddForce
            (
                (ShooterEnd - new Vector3(0f, ShooterEnd.y, 0f) + new Vector3(0f, 0f, 0.3f)).normalized * 0.2f,
                ForceMode.Impulse
            );

            // After the first time hearing the sound, begin playing it alongside the window slide
            if (!Initial)
            {
                // Play Clack Sound
                PlayMainMenuTypeTitleSound();

                // Stop sound from playing again with the marble push
                SkipMainMenuTypingSound = true;
            }

            // The material is only reloaded on the way out, so the appearance changes while the
            // shooter is off screen.
            if (LoadMaterial)
            {
                // Apply latest unlock or default shooter appearance when entering the main menu from another scene
                StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(GalleryShooter.ShooterRenderer, null));
            }
        }

        // Check if the shooter has a snoring sound effect
        AudioSource_V1C6O SnoreLoopSound;

        // Only the first child is checked for the snore component. If the shooter has no children,
        // or that child has no such component, snoring is not toggled.
        if (GalleryShooter.transform.childCount > 0)
        {
            SnoreLoopSound = GalleryShooter.transform.GetChild(0).GetComponent<AudioSource_V1C6O>();

            if (SnoreLoopSound != null)
            {
                // Check if moving off screen to for desensitizing
                SnoreLoopSound.ToggleSnoring(In);
            }
        }
    }

    // Main Menu Button Activation (Game Start)
    private void ActivateMainMenu()
    {
        // Add extra delay to call the buttons appearing after the window
        MainMenuButtonsAnimationDelay = 5.605f / PhysicsUpdateControl.SimulationSpeed + 1.25f;
        // Buttons appear 1.25 seconds after the window, whose timing scales with simulation speed.
        // Example: at speed 2 the delay is 5.605 / 2 + 1.25 = 4.0525 seconds.
        TypeTitle();
    }

    // Animation Button Calls (See AnimatedMenuHelper for Descriptions)
    public void StartPocket(bool TutorialInput)
    {
        // Each button handler only acts when layer 0's current animation has finished
        // (normalizedTime of 1 or more). Presses made during a transition are dropped rather than
        // queued.
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            // The scene load is deferred to AnimatedMenuHelper's FinishAction, so it runs after
            // the panel animations triggered below have finished.
            AnimatorActionControl.FinishAction = () =>
            {
                GalleryHolder.ReleaseShooterThumbnailSprites();
                // The pocket game scene is recorded for a later additive load. The loading scene
                // is what gets loaded directly.
                Persist.SceneLoad = new SceneLoader() { SceneName = "PlaygroundPocket", LoadingMode = LoadSceneMode.Additive, Tutorial = TutorialInput };


                TransitionControl.TransitionFinishAction = () => SceneManager.LoadSceneAsync("LoadingSceneTutorial");
                TransitionControl.StartTransition(false, 1.5f, false);
            };

            // If the left main panel is still showing, only it is sent away. Otherwise the pocket
            // side panel that is in front is closed instead.
            if (MainMenuAnimator.GetInteger("MainMenuLeftState") != 1)
            {
                MainMenuAnimator.SetInteger("MainMenuLeftState", 1);
            }
            else
            {
                MainMenuAnimator.SetInteger("SideMenusLeftState", 3);
            }

            if (MainMenuAnimator.GetInteger("MainMenuRightState") != 1)
            {
                MainMenuAnimator.SetInteger("MainMenuRightState", 1);
            }

            // An open options panel (state 1) or shop panel (state 5) on the right gets its
            // matching close state.
            if (MainMenuAnimator.GetInteger("SideMenusRightState") == 1)
            {
                MainMenuAnimator.SetInteger("SideMenusRightState", 2);
            }

            if (MainMenuAnimator.GetInteger("SideMenusRightState") == 5)
            {
                MainMenuAnimator.SetInteger("SideMenusRightState", 6);
            }
        }
    }
    public void StartMagnet(string LevelID, bool TutorialInput)
    {
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            AnimatorActionControl.FinishAction = () =>
            {
                GalleryHolder.ReleaseShooterThumbnailSprites();
                Persist.SceneLoad = new SceneLoader { SceneName = "PlaygroundMagnet", LoadingMode = LoadSceneMode.Additive, Tutorial = TutorialInput, SceneParameter = LevelID };

                TransitionControl.TransitionFinishAction = () => SceneManager.LoadSceneAsync("LoadingSceneTutorial");
                TransitionControl.StartTransition(false, 1.5f, false);
            };

            if (MainMenuAnimator.GetInteger("MainMenuLeftState") != 1)
            {
                MainMenuAnimator.SetInteger("MainMenuLeftState", 1);
            }
            else
            {
                // Side state 1 closes the magnet level selection panel, which
                // OpenMagnetLevelSelection opened with state 2.
                MainMenuAnimator.SetInteger("SideMenusLeftState", 1);
            }

            if (MainMenuAnimator.GetInteger("MainMenuRightState") != 1)
            {
                MainMenuAnimator.SetInteger("MainMenuRightState", 1);
            }

            if (MainMenuAnimator.GetInteger("SideMenusRightState") == 1)
            {
                MainMenuAnimator.SetInteger("SideMenusRightState", 2);
            }

            if (MainMenuAnimator.GetInteger("SideMenusRightState") == 5)
            {
                MainMenuAnimator.SetInteger("SideMenusRightState", 6);
            }
        }
    }
    public void StartSpin(bool TutorialInput)
    {
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            AnimatorActionControl.FinishAction = () =>
            {
                GalleryHolder.ReleaseShooterThumbnailSprites();
                Persist.SceneLoad = new SceneLoader { SceneName = "PlaygroundSpin", LoadingMode = LoadSceneMode.Additive, Tutorial = TutorialInput };

                TransitionControl.TransitionFinishAction = () => SceneManager.LoadSceneAsync("LoadingSceneTutorial");
                TransitionControl.StartTransition(false, 1.5f, false);
            };

            if (MainMenuAnimator.GetInteger("MainMenuLeftState") != 1)
            {
                MainMenuAnimator.SetInteger("MainMenuLeftState", 1);
            }
            else
            {
                // Side state 5 closes the spin panel, which OpenSpinPlay opened with state 6.
                MainMenuAnimator.SetInteger("SideMenusLeftState", 5);
            }

            if (MainMenuAnimator.GetInteger("MainMenuRightState") != 1)
            {
                MainMenuAnimator.SetInteger("MainMenuRightState", 1);
            }

            if (MainMenuAnimator.GetInteger("SideMenusRightState") == 1)
            {
                MainMenuAnimator.SetInteger("SideMenusRightState", 2);
            }

            if (MainMenuAnimator.GetInteger("SideMenusRightState") == 5)
            {
                MainMenuAnimator.SetInteger("SideMenusRightState", 6);
            }
        }
    }
    public void ExitGame()
    {
        SharedFunctions.ExitGame();
    }
    public void OpenGalleryPanel()
    {
        // Nothing opens until UnlockMainMenuButtons has run, which happens only through
        // PrivacyPolicyAndTermsOfUseNudge.
        if (!MainMenuButtonsActivated)
        {
            return;
        }

        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            //Check what is behind the gallery before the animation
            int BackTransition = MainMenuAnimator.GetInteger("SideMenusLeftState");

            //Enable Script
            PhysicsUpdateControl.enabled = true;

            //Load default
            if (GalleryHolder.CurrentDefaultTile != null)
            {
                // If no default tile is set, the first gallery tile is used. This assumes the
                // collection is not empty.
                GalleryHolder.CurrentDefaultTile.LoadShooter(false, false);
            }
            else
            {
                GalleryHolder.GalleryTileCollection[0].LoadShooter(false, false);
            }

            // Remove the new unlock cue in the shooter materials
            if (PlayerPrefs.HasKey("NewShooterCue"))
            {
                // The pending unlock string is applied to the tiles and then removed, so the
                // new-unlock cue shows only once.
                GalleryHolder.FlagUnlockedShooters(PlayerPrefs.GetString("NewShooterCue"));
                ShooterMaterialFunctions.RemoveNewShooterCueValue();
            }

            // Start Shooter Relocation Detection to Main Screen
            GalleryHolder.GalleryMoveTriggerControl.StartActivation(5f / PhysicsUpdateControl.SimulationSpeed);

            // Shooter Action
            PushQuickTitleMarbles();

            //Switch behind screens
            if (BackTransition == 2 || BackTransition == 4 || BackTransition == 6)
            {
                //Depending on what screen we have behind us, return to the main screen first so that there is only one option back to title
                if (BackTransition == 2)
                {
                    // Each open side panel (2, 4 or 6) is closed with its paired state (1, 3 or
                    // 5), leaving one path back to the title.
                    MainMenuAnimator.SetInteger("SideMenusLeftState", 1);
                }

                if (BackTransition == 4)
                {
                    MainMenuAnimator.SetInteger("SideMenusLeftState", 3);
                }

                if (BackTransition == 6)
                {
                    MainMenuAnimator.SetInteger("SideMenusLeftState", 5);
                }
            }
            else
            {
                MainMenuAnimator.SetInteger("MainMenuLeftState", 1);
            }

            //Switch right screens
            MainMenuAnimator.SetInteger("MainMenuRightState", 1);
            // Right main state 1 and side state 3 slide the gallery panel in. HideGalleryPanel
            // reverses this with state 4.
            MainMenuAnimator.SetInteger("SideMenusRightState", 3);
        }
    }
    public void HideGalleryPanel()
    {
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            // Change Cue Appearance
            ShooterMaterialFunctions.EditDefaultShooter();

            // Check for the New Cue Ball Text
            ToggleNewCueBallCue(false);

            // Any motion left in the shooter is settled first, using the same 500-step,
            // 0.02-second loop as the setup, before the shooter is moved back.
            for (int Frame = 0; Frame < 500; Frame++)
            {
                if (GalleryShooter.ShooterRigidbody.IsSleeping())
                {
                    // End Simulation
                    break;
                }
                //Run Physics
                Physics.Simulate(0.02f);
            }

            // Deactive New Shooter Unlock Flag
            GalleryHolder.DeactiveNewShooterUnlockFlag();

            //Enable title marble script for mechanisms
            PhysicsUpdateControl.enabled = true;

            //Destroy relocation detection
            GalleryHolder.GalleryMoveTriggerControl.DeactiveDetector();

            //Shooter Action and Audio
            PushQuickShooter(false, false);

            // State 4 on all three parameters brings back the title layout. The letters are then
            // retyped only once the animation reports it has finished.
            MainMenuAnimator.SetInteger("SideMenusRightState", 4);
            MainMenuAnimator.SetInteger("MainMenuLeftState", 4);

            MainMenuAnimator.SetInteger("MainMenuRightState", 4);

            // Delay until old options menu leaves
            AnimatorActionControl.FinishAction = () => TypeTitle();
        }
    }

    public void OpenMagnetLevelSelection()
    {
        if (!MainMenuButtonsActivated)
        {
            return;
        }

        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            // Players whose tutorial check returns true skip the level selection panel and go
            // straight into the magnet game. They get an empty level ID and the tutorial flag set
            // to false.
            if (!SharedFunctions.TutorialCheck("Magnet"))
            {
                MainMenuAnimator.SetInteger("SideMenusLeftState", 2);
                MainMenuAnimator.SetInteger("MainMenuLeftState", 1);

                // Refresh Magnet Level Completion
                MagnetLevelSelectionHolder.ToggleMagnetLevelSelectionState(true);
            }
            else
            {
                // The empty string is passed through as SceneParameter.
                StartMagnet("", false);
            }
        }
    }
    public void HideMagnetLevelSelection()
    {
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            MainMenuAnimator.SetInteger("SideMenusLeftState", 1);
            MainMenuAnimator.SetInteger("MainMenuLeftState", 3);
        }
    }

    public void OpenArcadePlay()
    {
        if (!MainMenuButtonsActivated)
        {
            return;
        }

        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            // This uses the same rule as magnet mode, with "Pocket" as the tutorial key for arcade
            // play.
            if (!SharedFunctions.TutorialCheck("Pocket"))
            {
                MainMenuAnimator.SetInteger("SideMenusLeftState", 4);
                MainMenuAnimator.SetInteger("MainMenuLeftState", 1);
            }
            else
            {
                StartPocket(false);
            }
        }
    }
    public void HideArcadePlay()
    {
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            MainMenuAnimator.SetInteger("SideMenusLeftState", 3);
            MainMenuAnimator.SetInteger("MainMenuLeftState", 3);
        }
    }

    public void OpenSpinPlay()
    {
        if (!MainMenuButtonsActivated)
        {
            return;
        }

        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            if (!SharedFunctions.TutorialCheck("Spin"))
            {
                MainMenuAnimator.SetInteger("SideMenusLeftState", 6);
                MainMenuAnimator.SetInteger("MainMenuLeftState", 1);
            }
            else
            {
                StartSpin(false);
            }
        }
    }
    public void HideSpinPlay()
    {
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            MainMenuAnimator.SetInteger("SideMenusLeftState", 5);
            MainMenuAnimator.SetInteger("MainMenuLeftState", 3);
        }
    }

    public void OpenShopControl()
    {
        if (!MainMenuButtonsActivated)
        {
            return;
        }

        // Initialized Check
        if (ShopControlHolder.ShopInitialized)
        { 
            // The shop opens only after ShopControl reports it has initialized. Until then the
            // press is ignored.
            if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                MainMenuAnimator.SetInteger("MainMenuRightState", 1);
                MainMenuAnimator.SetInteger("SideMenusRightState", 5);
            }
        }
    }
    public void HideShopControl()
    {
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            MainMenuAnimator.SetInteger("MainMenuRightState", 3);
            MainMenuAnimator.SetInteger("SideMenusRightState", 6);
        }
    }

    public void OpenOptionsPanel()
    {
        if (!MainMenuButtonsActivated)
        {
            return;
        }

        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            // Initial Options Screen: Data Management
            ToggleDataAndPrivacyOptions(false);

            //Options are loaded from the writing established on the control script
            SettingsInput.PopulateAudioSliders();
            // The color blind option and graphics sliders are refreshed every time the panel
            // opens.
            SettingsInput.PopulateColorBlindOption();
            SettingsInput.PopulateGraphicsSliders();

            MainMenuAnimator.SetInteger("MainMenuRightState", 1);
            MainMenuAnimator.SetInteger("SideMenusRightState", 1);
        }
    }
    public void HideOptionsPanel()
    {
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            // PlayerPrefs is written to disk before the settings file is saved, so values changed
            // in the options panel are kept.
            PlayerPrefs.Save();

            Persist.Settings.SaveSettings();

            //Switch right screens back to title
            MainMenuAnimator.SetInteger("MainMenuRightState", 3);
            MainMenuAnimator.SetInteger("SideMenusRightState", 2);
        }
    }
    public void TriggerForcedOptimization()
    {
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            SettingsInput.MainMenuForceGraphicsOptimization();
        }
    }
    public void StartTutorial(string GameMode)
    {
        //Confirm main menu is settled first
        if (MainMenuAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            //Start the game and enable the tutorial
            UnityAction ChoiceMade = null;

            // Only "Magnet", "Arcade" and "Spin" set an action. With any other value, "Yes" gets a
            // null ButtonAction.
            if (GameMode == "Magnet")
            {
                ChoiceMade = () => StartMagnet("", false);
            }

            if (GameMode == "Arcade")
            {
                ChoiceMade = () => StartPocket(false);
            }

            if (GameMode == "Spin")
            {
                ChoiceMade = () => StartSpin(false);
            }

            //String Choice Input Window
            GalleryHolder.InputWindow.InitiateBooleanChoice
            (
                //Message
                "Would you like to replay the " + GameMode + " tutorial?",

                0,

                //Buttons
                new InputWindowButton()
                {
                    ButtonText = "Yes",
                    ButtonAction = ChoiceMade,
                    ButtonColor = Color.yellow,
                    CloseInputWindow = true
                },
                new InputWindowButton()
                {
                    ButtonText = "No",
                    ButtonColor = Color.red,
                    ButtonAction = () => {},
                    CloseInputWindow = true
                }
            );
        }
    }

    /// <summary>
    /// Stops audio and game effects if window moves off screen or game is minimized
    /// </summary>
    static void OnHideUnity(bool isGameShown)
    {
        // OnHideUnity pauses the game while it is hidden and resumes it when it is shown again.
        if (isGameShown == false)
        {
            SharedFunctions.PauseGame();
        }
        else
        {
            SharedFunctions.ResumeGame();
        }
    }

    /// <summary>
    /// This is true until Update's first sound check clears it. It selects first-entry sounds and
    /// music behaviour.
    /// </summary>
    bool Initial = true;

    // Privacy Policy and Terms of Use
    public void PrivacyPolicyAndTermsOfUseNudge()
    {
        // Activate VersionLabel, which has the main assembly version number on it
        VersionLabel.enabled = true;

        // Deactivate button
        ConsentButton.gameObject.SetActive(false);

        // Unlock Main Menu Buttons
        UnlockMainMenuButtons();
    }

    public void OpenPrivacyPolicyAndTermsOfUseURL()
    {
        // Open Steam EULA URL
        Application.OpenURL("https://store.steampowered.com/eula/1854510_eula_0");
    }

    /// <summary>
    /// Unlock the main menu buttons
    /// </summary>
    private void UnlockMainMenuButtons()
    {
        // Buttons can activate
        MainMenuButtonsActivated = true;

        // Check for new cue status
        if (PlayerPrefs.GetString("NewShooterCue") != "")
        {
            // Enable New Cue Ball Cue
            ToggleNewCueBallCue(true);
        }
    }

    // Observe if the user is not signed into the Steam client with a network connection
    private void OfflineSignInWarning()
    {
        // Modify Input Window Control Data
        GalleryHolder.InputWindow.InitiateInformation
        (
            // Message
            "You are signed in as " + CloudSaveHelperFunctions.PlayerName + ", but you appear to be offline.\n\n" +
            "Your progress will still be recorded and will be synced with the cloud once come back online.",

            // Input and/or Choice Buttons
            new InputWindowButton()
            {
                ButtonText = "Okay!",
                CloseInputWindow = true,
                ButtonAction = () => { }
            }
        );
    }

    /// <summary>
    /// Call this method to move between the options page screens
    /// </summary>
    public void ToggleDataAndPrivacyOptions(bool Visible)
    {
        // Options
        SettingsInput.GeneralElements.GetComponent<Canvas>().enabled = !Visible;
    }

    /// <summary>
    /// Both animator states use the same value: 1 shows the new-cue star and text, and 0 hides
    /// them.
    /// </summary>
    public void ToggleNewCueBallCue(bool Enabled)
    {
        // Flash the star animation
        GalleryHolder.NewCueBallCueAnimator.SetInteger("StarFlashState", (Enabled ? 1 : 0));

        // Make the flashing text cue visible
        GalleryHolder.NewCueBallCueAnimator.SetInteger("TextCueState", (Enabled ? 1 : 0));
    }

    /// <summary>
    /// Call this method to delete cloud save data during runtime of the main menu so it calls a new save data file on the next application restart
    /// </summary>
    public void CloudSaveDeleteDebug()
    {
        // Delete main saved data file
        SteamController.DebugDelete();
    }

    /// <summary>
    /// Add Redeem Item for testing
    /// </summary>
    public void AddPatron()
    {
        // This is a test hook for the store account, as are the gem and ticket methods below.
        SteamController.GoldenTicketTest();
    }

    public void AddGems()
    {
        SteamController.RedGemsTest();
    }
    public void GoldenTicketConsume()
    {
        SteamController.GoldenTicketConsume();
    }
}
