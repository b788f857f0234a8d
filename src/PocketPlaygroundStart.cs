/*
 * Sets up the Pocket playground when the scene starts and rebuilds it on restart. Start registers
 * the scene's components in the shared Persist holder, then runs Generate, either at once or after
 * the arcade levels finish loading. Generate reads the current level, loads the shooter material
 * in a coroutine, prepares the marbles and calls Organize. Organize places the shooter and
 * marbles, restores three shooters, clears the score and sets the ejection cycle from the level.
 * With a loader present, the scene stays disabled until the loading callback runs
 * FinishTransition, which re-enables it and defers the first rake ejection to the loader's finish
 * action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Rendering.Universal;

// Attached to the "PocketPlaygroundStart" GameObject Component within the Pocket scene. This controls the execution of all logic by triggering
// actions according to the current context of the game.

public class PocketPlaygroundStart : MonoBehaviour
{
    #region Declarations

    /// <summary>
    /// Set once by SetTutorialState in Start. When true, no rake ejection is started here, the
    /// tutorial shooter material is loaded, and gameplay stays disabled after a loading transition.
    /// </summary>
    [HideInInspector] public bool Tutorial {get; set;}

    public PocketGameplayControl GameplayInput;
    public PocketRotationControl RotationDomeInput;
    public PocketPlaycircleControl PlaycircleInput;
    public PocketOutcomeControl OutcomeControl;
    public SceneTransitionControl Transition;
    public Text GraphicsDiagnosticsDisplay;
    public ShooterUnlockNotification UnlockNotificationInput;
    /// <summary>
    /// Copied into a new list for Persist.PocketMarbleCollection. PositionMarbles enables only the
    /// first CurrentLevel.Marbles entries, so the order of this list decides which marbles play.
    /// </summary>
    public List<PocketMarble> PocketMarblesInput;
    public ShooterControl ShooterInput;
    public GameObject MarbleHolder;
    public PocketTutorialControl TutorialControl;
    public CurrencyWindowControl CurrencyWindowControlInput;

    public string RestartContext {get; set;}

    /// <summary>
    /// Ejection argument used when play begins after a loading transition; Organize passes 0.3
    /// instead when it starts ejection itself.
    /// </summary>
    const float MarbleSpawnDistance = 0.1f;

    #endregion

    #region Functions

    void Start()
    {
        SharedFunctions.GeneratePersistentComponents(OutcomeControl.GameMenu.OverallMixerInput);

        // Persist Competencies.
        Persist.GraphicsOptimizationInput.AdjustOrthographicSize(new Vector3[]{new Vector3(1.85f,0,0),new Vector3(0,0,1.85f)},RotationDomeInput.PrimaryCamera);
        Persist.GraphicsOptimizationInput.FPS = GraphicsDiagnosticsDisplay;
        
        // Registers this scene's controls in Persist. Generate, Organize and the other controllers
        // reach them only through Persist, so these assignments must come before Generate.
        Persist.PocketGameplay = GameplayInput;
        Persist.PocketGameplay.PlaygroundStartControl = this;
        // Pressing the break power button calls ShootMarble on the gameplay control.
        Persist.PocketGameplay.BreakPowerButton.ShootAction = Persist.PocketGameplay.ShootMarble;
        Persist.PocketRotationDome = RotationDomeInput;
        Persist.PlaygroundCanvas = GameplayInput.GameplayUI.transform.parent.GetComponent<Canvas>();
        Persist.PocketPlaycircle = PlaycircleInput;
        Persist.ShooterContactPoint = Persist.PocketGameplay.ShooterContactPoint;
        Persist.PocketGameplay.AngleControlInput.AimingHelper = Persist.PocketGameplay.AimingHelper;
        Persist.PocketMarbleCollection = new List<PocketMarble>(PocketMarblesInput);

        // Currency Window.
        Persist.CurrencyWindow = CurrencyWindowControlInput;
        Persist.CurrencyWindow.InitiateCurrencyWindow();

        SetTutorialState();

        // Generate needs level data through GetCurrentLevel. If the arcade files are not parsed
        // yet, gameplay is disabled and Generate runs from the load coroutine's callback instead
        // of now.
        if(!ArcadeHelperFunctions.ArcadeFilesParsed)
        {
            Persist.PocketGameplay.enabled = false;
            StartCoroutine(ArcadeHelperFunctions.DelayedArcadeLevelsLoad(() => {
                Persist.PocketGameplay.enabled = true;
                Generate();
            }));
        }
        else
        {
            Generate();
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    void SetTutorialState()
    {
        // With a scene-load record whose Tutorial flag is false, the tutorial is forced on;
        // otherwise, or with no record at all, TutorialCheck for "Pocket" decides.
        if(Persist.SceneLoad != null)
        {
            if(!Persist.SceneLoad.Tutorial)
            {
                Tutorial = true;
            }
            else
            {
                Tutorial = SharedFunctions.TutorialCheck("Pocket");
            }
        }
        else
        {
            Tutorial = SharedFunctions.TutorialCheck("Pocket");
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    public ArcadeLevel CurrentLevel {get; set;}

    void Generate()
    {
        // Read first because Organize uses CurrentLevel.Seconds for the ejection cycle and
        // PositionMarbles uses CurrentLevel.Marbles.
        CurrentLevel = ArcadeHelperFunctions.GetCurrentLevel();

        // Rake Generation.
        Persist.PocketGameplay.Rake.SetPositions();

        // Sets CurrentShooter, which PositionShooter inside Organize needs. The material loads in
        // a coroutine, and FinishShooterSpawn completes the shooter when that load calls back.
        InitiateShooter();
        SetUpMarbles();

        // With an active loader, the board is organized without ejection and the main elements and
        // UI stay hidden until LoadingSceneCallback calls FinishTransition. Without a loader, play
        // starts at once with automatic ejection and music.
        if(Persist.CurrentLoader != null)
        {
            Organize(false);
            SharedFunctions.ControlUIVisibility(false);
            StartCoroutine(SharedFunctions.LoadingSceneCallback(() => {
                FinishTransition();
            }));
            ControlMainSceneElements(false);
        }
        else
        {
            Organize(true);
            StartAudioElements();
            Persist.UnlockNotification = UnlockNotificationInput;
        }

        // Garbage Collection
        Persist.GraphicsOptimizationInput.Collect(1);

        // Tutorial
        if(Tutorial)
        {
            TutorialControl.Initiate();
        }
        else
        {
            // Without the tutorial, its object is destroyed and the reference cleared;
            // RestartSequence calls Initiate only while Tutorial is true.
            Destroy(TutorialControl.gameObject);
            TutorialControl = null;
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    void ControlMainSceneElements(bool Active)
    {
        // Toggles the marbles, the border's parent object, the gameplay and rotation components,
        // and this component together.
        MarbleHolder.SetActive(Active);
        Persist.PocketGameplay.BorderTransform.parent.gameObject.SetActive(Active);
        Persist.PocketGameplay.enabled = Active;
        Persist.PocketRotationDome.enabled = Active;
        enabled = Active;
    }

    // ------------------------------------------------------------------------------------------------------------------

    void StartAudioElements()
    {
        // Music will play from the main menu so that any audio fade-in settings takes effect.
        if(Persist.Music == null)
        {
            // With no music player yet, the players are created first and the music starts in
            // their callback. Either way StartPlaygroundMusic gets {4,5} and a random 0 or 1,
            // because the integer Random.Range excludes its upper bound.
            StartCoroutine(SharedFunctions.InstantiateAudioPlayerControls(() => {
                Persist.PhysicsAudio.BallCollisionSoundsEnabled = false;
                Persist.Music.StartPlaygroundMusic(new int[]{4,5},Random.Range(0,2));
            }));
        }
        else
        {
            Persist.Music.StartPlaygroundMusic(new int[]{4,5},Random.Range(0,2));
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    void FinishTransition()
    {
        // Re-enables everything hidden in Generate; in a tutorial, gameplay input is switched off
        // again right after.
        ControlMainSceneElements(true);
        if(Tutorial)
        {
            Persist.PocketGameplay.enabled = false;
        }
        if(Transition.ColorFade)
        {
            Transition.StartTransition(true);
        }
        StartAudioElements();
        SharedFunctions.ControlUIVisibility(true);
        // The first ejection waits for the loader's finish action and uses MarbleSpawnDistance; it
        // is skipped in a tutorial.
        if(Persist.CurrentLoader != null)
        {
            Persist.CurrentLoader.HelperFinishAction = () => {
                if(!Tutorial)
                {
                    Persist.PocketGameplay.Rake.InitiateEjection(MarbleSpawnDistance);
                }
            };
        }
        Persist.UnlockNotification = UnlockNotificationInput;
    }

    // ------------------------------------------------------------------------------------------------------------------

    void Organize(bool AutomaticEjection)
    {
        if(Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.BallCollisionSoundsEnabled = false;    // Temporarily disable sound until initialization is complete.
        }
        // Generate and ResetMarblesAndShooter both call Organize, so it rebuilds the full starting
        // state of a round.
        PositionShooter();
        PositionMarbles();
        // Zeroes the count before adding three, so each round starts from zero instead of adding
        // to the previous round's count; RemainingShootersHolder holds the same 3.
        Persist.PocketGameplay.RemainingShooters.ShootersCount = 0;
        Persist.PocketGameplay.RemainingShooters.IncrementShooters(3);
        Persist.PocketGameplay.RemainingShootersHolder = 3;
        // Clears the score, counters and notifiers. Streak is already 0 after this, so the
        // ResetStreak call adds no bonus and only clears AchievementStreak.
        Persist.PocketGameplay.ScoreControl.IncrementScore("Reset",0);
        Persist.PocketGameplay.ScoreControl.ResetStreak(true);
        Persist.PocketGameplay.ShootingElementsVisibility("Ejecting");
        // The level's Seconds become a whole-second cycle; for example, 45 gives 0:00:45.
        Persist.PocketGameplay.Rake.EjectionCycle = new System.TimeSpan(0,0,CurrentLevel.Seconds);
        Persist.PocketGameplay.Rake.InitialDone = false;
        Persist.PocketGameplay.AdvancePhysics(5000);
        Persist.PocketGameplay.ResetTimer();
        Persist.PocketGameplay.DisablePassiveStillnessCheck();
        if(AutomaticEjection && !Tutorial)
        {
            Persist.PocketGameplay.Rake.InitiateEjection(0.3f);
        }

        // Vector3.up means no limit: PocketRotationControl skips its AreaBound clamp while
        // LimitForward equals it.
        Persist.PocketRotationDome.LimitForward = Vector3.up;
    }

    // ------------------------------------------------------------------------------------------------------------------

    void InitiateShooter()
    {
        Persist.PocketGameplay.CurrentShooter = ShooterInput;
        Persist.PocketGameplay.CurrentShooter.GameType = "Pocket";
        Persist.PocketGameplay.CurrentShooter.SphereShadow.InitiateSphereShadow();
        if(Tutorial)
        {
            // The tutorial loads a fixed material key, and other play uses the overload without a
            // key; both pass FinishShooterSpawn as the callback.
            StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(Persist.PocketGameplay.CurrentShooter.ShooterRenderer,"567KT",FinishShooterSpawn));
        }
        else
        {
            StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(Persist.PocketGameplay.CurrentShooter.ShooterRenderer,FinishShooterSpawn));
        }
    }

    void FinishShooterSpawn()
    {
        // The shooter is shown only while its picture loads, then hidden again.
        Persist.PocketGameplay.CurrentShooter.ToggleShooter(true);
        Persist.PocketGameplay.CurrentShooter.LoadShooterPicture();
        Persist.PocketGameplay.CurrentShooter.ToggleShooter(false);
        SharedFunctions.SetShooterRigidbodyProperties(Persist.PocketGameplay.CurrentShooter.ShooterRigidbody);
        Persist.PocketGameplay.RemainingShooters.IncrementShooters(0);
        Persist.PocketGameplay.RemainingShooters.gameObject.SetActive(true);
    }

    // ------------------------------------------------------------------------------------------------------------------

    void SetUpMarbles()
    {
        for (int Counter = 0; Counter < Persist.PocketMarbleCollection.Count;Counter++)
        {
            Persist.PocketMarbleCollection[Counter].SphereShadow.InitiateSphereShadow();
            SharedFunctions.SetMarbleRigidbodyProperties(Persist.PocketMarbleCollection[Counter].RigidbodyMarble);
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    void PositionShooter()
    {
        // Parks the shooter as kinematic and hidden, far below the board at y -36, and clears its
        // retrieval and pocketed flags.
        Persist.PocketGameplay.CurrentShooter.ShooterRigidbody.isKinematic = true;
        Persist.PocketGameplay.CurrentShooter.ShooterCollider.enabled = true;
        Persist.PocketGameplay.CurrentShooter.transform.position = new Vector3(0,-36,0);
        Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval = false;
        Persist.PocketGameplay.CurrentShooter.Pocketed = false;
        Persist.PocketGameplay.CurrentShooter.ToggleShooter(false);
    }

    // ------------------------------------------------------------------------------------------------------------------

    void PositionMarbles()
    {
        for (int Counter = 0; Counter < Persist.PocketMarbleCollection.Count;Counter++)
        {
            var CurrentMarble = Persist.PocketMarbleCollection[Counter];
            // Marbles beyond the level's count are disabled along with their shadows; with Marbles
            // 8, indices 0 to 7 play and the rest stay off.
            if(Counter >= CurrentLevel.Marbles)
            {
                CurrentMarble.SphereShadow.gameObject.SetActive(false);
                CurrentMarble.gameObject.SetActive(false);
                continue;
            }

            CurrentMarble.MarkedForRetrieval = false;
            CurrentMarble.Entered = false;
            CurrentMarble.Pocketed = false;
            // Each active marble starts flagged as ejected and not entered, pocketed or marked for
            // retrieval.
            CurrentMarble.Ejected = true;

            // Spawns in a small cylinder at the collection hole: a random horizontal direction, up
            // to 0.05 away and up to 0.45 above or below. For Angle 90 and Radius 0.04 the
            // horizontal offset is (0.04, 0, 0), since sin 90 is 1 and cos 90 is 0.
            float Angle = Random.Range(0f,360f);
            float Radius = Random.Range(0f,0.05f);
            float SpawnHeight = Random.Range(-0.45f,0.45f);
            CurrentMarble.transform.position = Persist.PocketGameplay.CollectionHole + new Vector3(Mathf.Sin(Angle * Mathf.Deg2Rad),0,Mathf.Cos(Angle * Mathf.Deg2Rad)).normalized * Radius + new Vector3(0,SpawnHeight,0);
            CurrentMarble.SphereShadow.gameObject.SetActive(true);
            CurrentMarble.gameObject.SetActive(true);
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    void ResetMarblesAndShooter()
    {
        // Clears aiming, the camera transition, the lights, the playcircle entry, the rake and the
        // collected rewards before Organize(true) rebuilds the round with automatic ejection.
        Persist.PocketGameplay.AimingStarted = false;
        Persist.PocketGameplay.ShootingElementsVisibility("Ejecting");
        Persist.PocketRotationDome.Transition = false;
        Persist.PocketRotationDome.LightControl.BorderLightingTurnOff();
        Persist.PocketRotationDome.LightControl.ForceTurnOffLights();
        Persist.PocketGameplay.CurrentShooter.MarkedForRetrieval = false;
        Persist.PocketPlaycircle.ShooterEntered = false;        
        Persist.PocketGameplay.Rake.ResetRake();
        OutcomeControl.ResetRewardsCollected();
        Organize(true);
    }

    public void RestartPlayground(bool FromMenu)
    {
        // A restart from play pauses first. From the menu, if SkipScoreAccumulationMenuButton
        // returns true, the restart is stored as OutcomeControl's QuitAction instead of running
        // now.
        if(!FromMenu)
        {
            SharedFunctions.PauseGame();
            RestartSequence();
        }
        else
        {
            if(Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.SkipScoreAccumulationMenuButton())
            {
                Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.QuitAction = RestartSequence;
            }
            else
            {
                RestartSequence();
            }
        }
    }

    void RestartSequence()
    {
        // The rank is read again here, so the outcome of a won rank still shows that rank's bonuses.
        CurrentLevel = ArcadeHelperFunctions.GetCurrentLevel();
        Persist.PocketGameplay.TimerDisplay.gameObject.SetActive(false);
        // Runs after the level is read again, because Organize inside it uses the level's Seconds
        // and Marbles.
        ResetMarblesAndShooter();
        OutcomeControl.CloseOutcomeWindow();
        Persist.PocketGameplay.ResumeGame(true);
        // Stops the physics audio loop only when that component exists.
        if(Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.StopLoop();
        }
        // Tutorial Start
        if(Tutorial)
        {
            TutorialControl.Initiate();
        }
        // Tutorial End
    }

    // ------------------------------------------------------------------------------------------------------------------

    public void TutorialReward()
    {
        // The reward runs only when Start registered a currency window.
        if(Persist.CurrencyWindow != null)
        {
            StartCoroutine(YellowGemsReward());
        }
    }

    IEnumerator YellowGemsReward()
    {
        // Records the reward through CurrencyControl, shows the window, runs its increment after
        // one second and hides it 1.25 seconds later, about 2.25 seconds in all.
        CurrencyControl.IncrementCurrency(new IncrementCurrencyInput[]{new IncrementCurrencyInput(100,1,"TutorialRewardPocket")});
        CurrencyControl.GetCurrencyValues();
        Persist.CurrencyWindow.ToggleCurrencyWindow(true);
        yield return new WaitForSeconds(1.0f);
        Persist.CurrencyWindow.IncrementCurrency(1,false);
        yield return new WaitForSeconds(1.25f);
        Persist.CurrencyWindow.ToggleCurrencyWindow(false);
    }

    #endregion
}
