/*
 * Sets up the Spin playground scene. Start registers the scene's controls in the shared Persist
 * state and decides tutorial mode. It then runs Generate, at once if the spin level files are
 * parsed or, if not, after a coroutine loads them. Generate reads the current level and starts the
 * shooter's asynchronous material load. It then either starts audio directly or hides the scene
 * until a loading-scene callback runs FinishTransition. Organize resets flags, score and shooters
 * and scatters the marbles, and RestartSequence reuses it, while Initial and ShooterSpawned carry
 * state across the asynchronous steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class SpinPlaygroundStart : MonoBehaviour
{
    public GameMenuControl GameMenu;
    public SpinGameplayControl SpinGameplayInput;
    public SpinRotationControl SpinRotationInput;
    public SpinPlaycircleControl SpinPlaycircleInput;
    public SpinOutcomeControl OutcomeControl;
    public SceneTransitionControl Transition;
    public Material[] MarbleMaterials;
    public SpinMarbleNumerationHelper NumerationHelper;
    public Text GraphicsDiagnosticsDisplay;
    public ShooterUnlockNotification UnlockNotificationInput;
    public List<SpinMarble> SpinMarblesInput;
    public ShooterControl ShooterInput;
    public GameObject MarbleHolder;
    public SpinTutorialControl TutorialControl;
    public CurrencyWindowControl CurrencyWindowControlInput;
    public bool Tutorial { get; set; }
    public SpinLevel CurrentLevel { get; set; }
    public string RestartContext { get; set; }

    /// <summary>
    /// Set only when FinishShooterSpawn runs after the shooter material loads; until then
    /// PositionMarblesAndShooter parks the shooter below the table.
    /// </summary>
    private bool ShooterSpawned;
    /// <summary>
    /// True only while ControlMainSceneElements has hidden the scene for a loader, which keeps
    /// Organize from starting the loop sound; FinishTransition clears it and starts the sound
    /// itself.
    /// </summary>
    private bool Initial;

    void Start ()
    {
        SharedFunctions.GeneratePersistentComponents(OutcomeControl.GameMenu.OverallMixerInput);
        Persist.GraphicsOptimizationInput.AdjustOrthographicSize(new Vector3[]{new Vector3(1.85f, 0f, 0f), new Vector3(0f, 0f, 1.85f)}, SpinRotationInput.PrimaryCamera);
        Persist.GraphicsOptimizationInput.FPS = GraphicsDiagnosticsDisplay;
        Persist.PlaygroundCanvas = SpinGameplayInput.GameplayUI.transform.parent.GetComponent<Canvas>();
        Persist.SpinGameplay = SpinGameplayInput;
        // The break-power button fires ShootMarble on the same gameplay control registered just
        // above.
        Persist.SpinGameplay.BreakPowerButton.ShootAction = new UnityAction(Persist.SpinGameplay.ShootMarble);
        Persist.SpinGameplay.SpinPlaygroundStartControl = this;
        Persist.SpinRotationDome = SpinRotationInput;
        Persist.SpinPlaycircle = SpinPlaycircleInput;
        Persist.ShooterContactPoint = Persist.SpinGameplay.ShooterContactPoint;
        Persist.SpinGameplay.AngleControlInput.AimingHelper = Persist.SpinGameplay.AimingHelper;
        Persist.SpinMarbleCollection = SpinMarblesInput;
        Persist.CurrencyWindow = CurrencyWindowControlInput;
        Persist.CurrencyWindow.InitiateCurrencyWindow();
        
        SetTutorialState();
        
        // While level files are unparsed, gameplay stays disabled until the delayed load calls
        // back, so it does not update before Generate has a level.
        if(!SpinHelperFunctions.SpinFilesParsed)
        {
            Persist.SpinGameplay.enabled = false;
            StartCoroutine(SpinHelperFunctions.DelayedSpinLevelsLoad(new UnityAction(()=>
            {
                Persist.SpinGameplay.enabled = true;
                Generate();
            })));
        }
        else
        {
            Generate();
        }
    }

    /// <summary>
    /// With a scene loader present whose Tutorial flag is false, tutorial mode is forced on; in
    /// every other case TutorialCheck for "Spin" decides.
    /// </summary>
    void SetTutorialState()
    {
        if(Persist.SceneLoad != null)
        {
            if(!Persist.SceneLoad.Tutorial)
            {
                Tutorial = true;
            }
            else
            {
                Tutorial = SharedFunctions.TutorialCheck("Spin");
            }
        }
        else
        {
            Tutorial = SharedFunctions.TutorialCheck("Spin");
        }
    }

    /// <summary>
    /// Order matters: CurrentLevel must be read and CurrentShooter assigned before Organize, which
    /// places that many marbles and moves that shooter. With no loader the scene starts at once;
    /// with a loader the UI and main elements stay hidden until the loading scene's callback runs
    /// FinishTransition.
    /// </summary>
    void Generate()
    {
        CurrentLevel = SpinHelperFunctions.GetCurrentLevel();
        InitiateShooter();
        SetUpMarbles();
        NumerationHelper.InitiateSpinMarbleNumerationHelper();

        if(Persist.CurrentLoader == null)
        {
            StartAudioElements();
            Persist.UnlockNotification = UnlockNotificationInput;
        }
        else
        {
            SharedFunctions.ControlUIVisibility(false);
            StartCoroutine(SharedFunctions.LoadingSceneCallback(new UnityAction(()=>
            {
                FinishTransition();
            })));
            ControlMainSceneElements(false);
        }

        Organize();
        // The number labels are repositioned through the optimizer's completion action, which is
        // set before Collect(1) starts.
        Persist.GraphicsOptimizationInput.CompletionAction = new UnityAction(()=>
        {
            NumerationHelper.RepositionNumerators();
        });
        Persist.GraphicsOptimizationInput.Collect(1);

        if(Tutorial)
        {
            TutorialControl.Initiate();
        }
        else
        {
            // Outside tutorial mode the tutorial object is destroyed and the field cleared;
            // RestartSequence only calls Initiate when Tutorial is true.
            Destroy(TutorialControl.gameObject);
            TutorialControl = null;
        }
    }

    /// <summary>
    /// Shows or hides the marbles, the border's parent and this component together; Initial is the
    /// inverse of Active, so it is true only while the scene is hidden.
    /// </summary>
    void ControlMainSceneElements(bool Active)
    {
        MarbleHolder.SetActive(Active);
        Persist.SpinGameplay.BorderTransform.parent.gameObject.SetActive(Active);
        Persist.SpinGameplay.enabled = Active;
        Persist.SpinRotationDome.enabled = Active;
        this.enabled = Active;
        Initial = !Active;
    }
    
    /// <summary>
    /// With no music player yet, a coroutine creates the audio players and music and loop sound
    /// start in its callback; otherwise music restarts on the existing players and collision sounds
    /// are re-enabled. Either way the loop source is paused in tutorial mode.
    /// </summary>
    void StartAudioElements()
    {
        if(Persist.Music == null)
        {
            StartCoroutine(SharedFunctions.InstantiateAudioPlayerControls(new UnityAction(()=>
            {
                Persist.Music.StartPlaygroundMusic(new int[]{0, 1}, 1);
                Persist.PhysicsAudio.StartLoopBackgroundSound(0);
                if(Tutorial)
                {
                    Persist.PhysicsAudio.LoopAudioSource.Pause();
                }
            })));
        }
        else
        {
            if(Tutorial)
            {
                Persist.PhysicsAudio.LoopAudioSource.Pause();
            }

            Persist.PhysicsAudio.BallCollisionSoundsEnabled = true;
            Persist.Music.StartPlaygroundMusic(new int[]{0, 1}, 1);
        }
    }

    /// <summary>
    /// Runs from the loading scene's callback. It reactivates the scene (clearing Initial) and
    /// turns rotation and gameplay off again in tutorial mode. It fades in when the transition uses
    /// a colour fade and starts the loop sound that Organize skipped while Initial was true.
    /// </summary>
    void FinishTransition()
    {
        ControlMainSceneElements(true);

        if(Tutorial)
        {
            Persist.SpinRotationDome.enabled = false;
            Persist.SpinGameplay.enabled = false;
        }

        if(Transition.ColorFade)
        {
            Transition.StartTransition(true);
        }

        if(Persist.PhysicsAudio != null && !Initial)
        {
            Persist.PhysicsAudio.StartLoopBackgroundSound(0);
        }

        StartAudioElements();
        SharedFunctions.ControlUIVisibility(true);
        Persist.UnlockNotification = UnlockNotificationInput;
    }

    void Organize()
    {
        if(Persist.PhysicsAudio != null && !Initial)
        {
            Persist.PhysicsAudio.StartLoopBackgroundSound(0);
        }

        Persist.SpinGameplay.ShooterEntered = false;
        Persist.SpinGameplay.AimingStarted = false;
        OutcomeControl.ResetRewardsCollected();
        PositionMarblesAndShooter();
        Persist.SpinGameplay.ArrowPointer.ToggleArrowPointer(false, 0);
        Persist.SpinGameplay.ScoreControl.IncrementScore("Reset", 0);
        // Passing three minus the current count lets IncrementShooters bring the count back to
        // three, e.g. one left passes 2.
        Persist.SpinGameplay.RemainingShooters.IncrementShooters(3f - Persist.SpinGameplay.RemainingShooters.ShootersCount);
        Persist.SpinGameplay.RemainingShootersHolder = 3f;
        Persist.SpinGameplay.ShootingElementsVisibility("Retrieving");
        Persist.SpinGameplay.ResetRotation();
        Persist.SpinGameplay.WindUpButtonUsed = false;
        Persist.SpinGameplay.DisablePassiveStillnessCheck();
        if(Persist.PhysicsAudio != null)
        {
            Persist.PhysicsAudio.PocketRubberHitsCount = 0;
        }
    }

    /// <summary>
    /// Gives each marble its own angular range, with a SpaceAlloc gap between ranges, and its own
    /// ring radius growing from 0.25 by RadiusStep. With 9 marbles: width (360-90)/9 = 30, so
    /// ranges 0–30, 40–70 … 320–350; RadiusStep 1.188/9 = 0.132, so radii run 0.25 to 1.306. Each
    /// Vector3 holds min angle in x, max angle in y and, after the second loop, radius in z.
    /// </summary>
    void PositionMarblesAndShooter()
    {
        float Radius = 0.25f;
        float RadiusStep = 1.188f / CurrentLevel.Marbles;
        float Shift = 0;
        float SpaceAlloc = 10f;
        float RandomRangeWidth = (360 - CurrentLevel.Marbles * SpaceAlloc)/CurrentLevel.Marbles;
        List<Vector3> RangeInfo = new List<Vector3>();
        List<Vector3> MarblePositions = new List<Vector3>();

        for(int i = 0; i < CurrentLevel.Marbles; i++)
        {
            RangeInfo.Add(new Vector3(Shift, Shift + RandomRangeWidth));
            Shift += SpaceAlloc + RandomRangeWidth;
        }

        // Pairs a random remaining range with each radius in turn, so no two marbles share a range
        // or a ring.
        for(int i = 0; i < CurrentLevel.Marbles; i++)
        {
            int Index = Random.Range(0, RangeInfo.Count);
            Vector3 VectorChosen = RangeInfo[Index];
            VectorChosen.z = Radius;
            MarblePositions.Add(VectorChosen);
            RangeInfo.RemoveAt(Index);
            Radius += RadiusStep;
        }

        // Each marble takes a random remaining pair and a random angle inside its range; the
        // Rigidbody is put to sleep before the teleport, and the height is half the marble's scale
        // plus a small offset.
        for(int i = 0; i < CurrentLevel.Marbles; i++)
        {
            int Index = Random.Range(0, MarblePositions.Count);
            float Angle = Random.Range(MarblePositions[Index].x, MarblePositions[Index].y);
            Quaternion Rotations = new Quaternion();
            Rotations.eulerAngles = new Vector3(Random.Range(0, 180), Random.Range(0, 180), Random.Range(0, 180));
            Persist.SpinMarbleCollection[i].RigidbodyMarble.Sleep();
            Persist.SpinMarbleCollection[i].transform.position = new Vector3(Mathf.Cos(Angle*Mathf.Deg2Rad) * MarblePositions[Index].z, Persist.SpinMarbleCollection[i].RigidbodyMarble.transform.localScale.y/2 + 0.0135f, Mathf.Sin(Angle*Mathf.Deg2Rad) * MarblePositions[Index].z);
            Persist.SpinMarbleCollection[i].transform.rotation = Rotations;
            MarblePositions.RemoveAt(Index);
        }

        // Marbles past the level's count are hidden with their shadows; the first Marbles ones
        // come back unpocketed and non-kinematic.
        for(int i = 0; i < Persist.SpinMarbleCollection.Count; i++)
        {
            SpinMarble MarbleObject = Persist.SpinMarbleCollection[i];

            if(i < CurrentLevel.Marbles)
            {
                MarbleObject.RigidbodyMarble.isKinematic = false;
                MarbleObject.Pocketed = false;
                MarbleObject.gameObject.SetActive(true);
                MarbleObject.SphereShadow.gameObject.SetActive(true);
            }
            else
            {
                MarbleObject.gameObject.SetActive(false);
                MarbleObject.SphereShadow.gameObject.SetActive(false);
            }
        }

        // Until the shooter's material has loaded it is parked far below the table;
        // FinishShooterSpawn later moves it to the centre.
        if(ShooterSpawned)
        {
            Persist.SpinGameplay.CurrentShooter.transform.position = new Vector3(0, Persist.SpinGameplay.CurrentShooter.transform.localScale.x/2 + 0.0135f, 0);
        }
        else
        {
            Persist.SpinGameplay.CurrentShooter.transform.position = new Vector3(0, -36, 0);
        }
        
        Persist.SpinGameplay.CurrentShooter.ShooterRigidbody.isKinematic = true;
        Persist.SpinGameplay.CurrentShooter.MarkedForRetrieval = true;
    }
    
    /// <summary>
    /// Loads the shooter material asynchronously, in tutorial mode with a fixed material id and a
    /// fixed tint, and runs FinishShooterSpawn only from the coroutine callback.
    /// </summary>
    void InitiateShooter()
    {
        Persist.SpinGameplay.CurrentShooter = ShooterInput;
        Persist.SpinGameplay.CurrentShooter.GameType = "Spin";
        Persist.SpinGameplay.CurrentShooter.SphereShadow.InitiateSphereShadow();

        if(Tutorial)
        {
            StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(Persist.SpinGameplay.CurrentShooter.ShooterRenderer, "567KT", new UnityAction(()=>
            {
                ShooterInput.ShooterRenderer.sharedMaterial.SetColor("_Tint", new Color(0.0357f, 0.485f, 0.0416f, 1));
                FinishShooterSpawn();
            })));
        }
        else
        {
            StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(Persist.SpinGameplay.CurrentShooter.ShooterRenderer, new UnityAction(()=>
            {
                FinishShooterSpawn();
            })));
        }
    }

    /// <summary>
    /// Turns the shooter on just long enough to load its picture, then off again, and sets
    /// ShooterSpawned so later Organize calls place it at the centre.
    /// </summary>
    void FinishShooterSpawn()
    {
        Persist.SpinGameplay.CurrentShooter.ToggleShooter(true);
        Persist.SpinGameplay.CurrentShooter.LoadShooterPicture();
        Persist.SpinGameplay.CurrentShooter.ToggleShooter(false);
        SharedFunctions.SetShooterRigidbodyProperties(Persist.SpinGameplay.CurrentShooter.ShooterRigidbody);
        Persist.SpinGameplay.RemainingShooters.IncrementShooters(0f);
        Persist.SpinGameplay.RemainingShooters.gameObject.SetActive(true);
        Persist.SpinGameplay.CurrentShooter.transform.position = new Vector3(0, Persist.SpinGameplay.CurrentShooter.transform.localScale.x/2 + 0.0135f, 0);
        ShooterSpawned = true;
    }

    /// <summary>
    /// Prepares rigidbody properties and shadows for the first nine marbles of the collection,
    /// whatever the level's marble count.
    /// </summary>
    void SetUpMarbles()
    {
        for(int i = 0; i < 9; i++)
        {
            SharedFunctions.SetMarbleRigidbodyProperties(Persist.SpinMarbleCollection[i].RigidbodyMarble);
            Persist.SpinMarbleCollection[i].SphereShadow.InitiateSphereShadow();
        }
    }

    /// <summary>
    /// From the menu, when SkipScoreAccumulationMenuButton returns true the restart is stored as
    /// the outcome window's QuitAction instead of running now; otherwise, and for non-menu restarts
    /// after pausing, RestartSequence runs at once.
    /// </summary>
    public void RestartPlayground(bool FromMenu)
    {
        if(!FromMenu)
        {
            Persist.SpinGameplay.PauseGame();
            RestartSequence();
        }
        else
        {
            if(Persist.SpinGameplay.SpinPlaygroundStartControl.OutcomeControl.SkipScoreAccumulationMenuButton())
            {
                Persist.SpinGameplay.SpinPlaygroundStartControl.OutcomeControl.QuitAction = new UnityAction(RestartSequence);
            }
            else
            {
                RestartSequence();
            }
        }
    }

    /// <summary>
    /// Closes the outcome window, resets the round through Organize and resumes the game paused by
    /// RestartPlayground; tutorial mode restarts the tutorial as well.
    /// </summary>
    void RestartSequence()
    {
        // The rank is read again here, so the outcome of a won rank still shows that rank's bonuses.
        CurrentLevel = SpinHelperFunctions.GetCurrentLevel();
        OutcomeControl.CloseOutcomeWindow();
        Organize();
        Persist.SpinGameplay.ResumeGame();

        if(Tutorial)
        {
            TutorialControl.Initiate();
        }
    }

    public void TutorialReward()
    {
        // The reward runs only when a currency window has been registered.
        if(Persist.CurrencyWindow != null)
        {
            StartCoroutine(YellowGemsReward());
        }
    }

    /// <summary>
    /// Adds 100 of currency type 1 to the stored values first, then shows the window, animates the
    /// increment after one second and hides the window 1.25 seconds later.
    /// </summary>
    IEnumerator YellowGemsReward()
    {
        CurrencyControl.IncrementCurrency(new IncrementCurrencyInput[]{new IncrementCurrencyInput(100f, 1, "TutorialRewardSpin")});
        CurrencyControl.GetCurrencyValues();
        Persist.CurrencyWindow.ToggleCurrencyWindow(true);
        yield return new WaitForSeconds(1f);
        Persist.CurrencyWindow.IncrementCurrency(1, false);
        yield return new WaitForSeconds(1.25f);
        Persist.CurrencyWindow.ToggleCurrencyWindow(false);
    }
}
