/*
 * Sets up the magnet playground scene: Start registers the scene's components in the shared
 * Persist state, reads the color-blind preference and runs Generate, either at once or from a
 * coroutine once magnet packs have loaded. Generate picks the level (from the loader's scene
 * parameter, from the "LastMagnet" preference, or a fixed tutorial layout) and calls Organize.
 * Organize resets gameplay counters, places pooled marbles, bumpers and modification zones from
 * the level's spawn lists, sets the shooter count and shows scenario messages. When a loader is
 * present, scene objects stay disabled until FinishTransition runs from the loading callback, and
 * RestartPlayground reruns Organize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MagnetPlaygroundStart : MonoBehaviour
{
    public MagnetGameplayControl MagnetGameplayInput;
    public MagnetRotationControl MagnetRotationInput;
    public MagnetPlaycircleControl MagnetPlaycircleInput;
    public SceneTransitionControl Transition;
    public Text GraphicsDiagnosticsDisplay;
    public ShooterUnlockNotification UnlockNotificationInput;
    public MagnetOutcomeControl OutcomeControl;
    public Text LevelIndicator;
    /// <summary>
    /// Overwritten in Start from the "ColorBlind" PlayerPref (0 means off, any other value on), so
    /// an Inspector value does not survive; when on, marbles show their polarity indicators.
    /// </summary>
    public bool ColorBlind;
    /// <summary>
    /// Pool of marbles: PositionObjects uses entries 0 to N-1 for a level with N marble spawn
    /// setups, so the pool must hold at least as many marbles as any level places.
    /// </summary>
    public List<MagnetMarble> MagnetMarblesInput;
    /// <summary>
    /// Bumper pool, indexed in step with the level's bumper spawn setups, so it must be at least as
    /// long as the longest of those lists.
    /// </summary>
    public List<MagnetBumper> BumpersInput;
    /// <summary>
    /// Modification zone pool, indexed in step with the level's zone spawn setups, with the same
    /// length requirement as the bumper pool.
    /// </summary>
    public List<MagnetModificationZone> ModificationZonesInput;
    public MagnetLevel LoadedLevel { get; set; }
    public MagnetLevel NextLevel { get; set; }
    public ShooterControl ShooterInput;
    public GameObject MarbleHolder;
    public MagnetTutorialControl TutorialControl;
    public bool Tutorial { get; set; } = false;
    public GameObject ArrowPointerPolarizing;
    public string RestartContext { get; set; }
    public CurrencyWindowControl CurrencyWindowControlInput;

    private void Start()
    {
        SharedFunctions.GeneratePersistentComponents(OutcomeControl.GameMenu.OverallMixerInput);
        Persist.GraphicsOptimizationInput.AdjustOrthographicSize(new Vector3[] { new Vector3(1.85f, 0, 0), new Vector3(0, 0, 1.85f) }, MagnetRotationInput.PrimaryCamera);
        Persist.GraphicsOptimizationInput.FPS = GraphicsDiagnosticsDisplay;
        Persist.PlaygroundCanvas = MagnetGameplayInput.GameplayUI.transform.parent.GetComponent<Canvas>();
        Persist.MagnetGameplay = MagnetGameplayInput;
        Persist.MagnetGameplay.BreakPowerButton.ShootAction = new UnityAction(Persist.MagnetGameplay.ShootMarble);
        // Back reference that MagnetRotationControl reads to check ColorBlind during keyboard
        // rotation.
        Persist.MagnetGameplay.MagnetPlaygroundStartControl = this;
        Persist.MagnetRotationDome = MagnetRotationInput;
        Persist.MagnetPlaycircle = MagnetPlaycircleInput;
        Persist.ShooterContactPoint = Persist.MagnetGameplay.ShooterContactPoint;
        Persist.MagnetGameplay.AngleControlInput.AimingHelper = Persist.MagnetGameplay.AimingHelper;
        // SetUpMarbles and PositionObjects read the pool from Persist, so it is registered here
        // before Generate runs.
        Persist.MagnetMarbleCollection = new List<MagnetMarble>(MagnetMarblesInput);
        Persist.CurrencyWindow = CurrencyWindowControlInput;
        Persist.CurrencyWindow.InitiateCurrencyWindow();
        // Tutorial must be known before Generate, because InitiateShooter, the level choice and
        // the tutorial object's fate all branch on it.
        SetTutorialState();
        if (PlayerPrefs.GetInt("ColorBlind") == 0)
        {
            ColorBlind = false;
        }
        else
        {
            ColorBlind = true;
        }
        // Without loaded packs, Generate is handed to the delayed load as its callback and Start
        // returns, so Generate runs exactly once on either path.
        if (Persist.MagnetPacks == null)
        {
            StartCoroutine(MagnetModeSupportFunctions.DelayedMagnetPacksLoad(Generate));
            return;
        }
        Generate();
    }

    /// <summary>
    /// A loader whose Tutorial flag is false forces Tutorial on; with the flag true, or with no
    /// loader, the value comes from SharedFunctions.TutorialCheck("Magnet").
    /// </summary>
    private void SetTutorialState()
    {
        if(Persist.SceneLoad != null)
        {
            if (!Persist.SceneLoad.Tutorial)
            {
                Tutorial = true;
                return;
            }
            Tutorial = SharedFunctions.TutorialCheck("Magnet");
            return;
        }
        Tutorial = SharedFunctions.TutorialCheck("Magnet");
    }

    /// <summary>
    /// The shooter and marble physics are prepared before any level data is read, and Organize runs
    /// only after LoadedLevel has been chosen.
    /// </summary>
    private void Generate()
    {
        InitiateShooter();
        SetUpMarbles();
        // Entered through a loading scene: the level comes from the scene parameter, UI and main
        // scene objects are hidden, and FinishTransition re-enables them once the loading callback
        // fires.
        if (Persist.CurrentLoader != null)
        {
            LoadedLevel = MagnetModeSupportFunctions.LocateMagnetLevel(Persist.SceneLoad.SceneParameter);
            SharedFunctions.ControlUIVisibility(false);
            StartCoroutine(SharedFunctions.LoadingSceneCallback(() =>
            {
                FinishTransition();
            }));
            // This also disables this component, but the coroutine started just above keeps
            // running, because disabling a MonoBehaviour does not stop its coroutines.
            ControlMainSceneElements(false);
        }
        else
        {
            // Direct entry: audio starts now and the level key is read from the "LastMagnet"
            // PlayerPref.
            StartAudioElements();
            Persist.UnlockNotification = UnlockNotificationInput;
            LoadedLevel = MagnetModeSupportFunctions.LocateMagnetLevel(PlayerPrefs.GetString("LastMagnet"));
            Persist.MagnetGameplay.enabled = true;
        }

        // The tutorial replaces whatever level was located with six marbles at one start point,
        // alternating negative and positive polarity, and no bumpers or zones. The empty lists are
        // needed because PositionObjects iterates them.
        if (Tutorial)
        {
            LoadedLevel = new MagnetLevel();
            LoadedLevel.MarblesSpawnSetups = new List<MagnetMarbleSpawnSetup>();
            LoadedLevel.MarblesSpawnSetups.Add(new MagnetMarbleSpawnSetup { Position = new Vector3(0, 30, 0), NegativePolarity = true });
            LoadedLevel.MarblesSpawnSetups.Add(new MagnetMarbleSpawnSetup { Position = new Vector3(0, 30, 0), NegativePolarity = false });
            LoadedLevel.MarblesSpawnSetups.Add(new MagnetMarbleSpawnSetup { Position = new Vector3(0, 30, 0), NegativePolarity = true });
            LoadedLevel.MarblesSpawnSetups.Add(new MagnetMarbleSpawnSetup { Position = new Vector3(0, 30, 0), NegativePolarity = false });
            LoadedLevel.MarblesSpawnSetups.Add(new MagnetMarbleSpawnSetup { Position = new Vector3(0, 30, 0), NegativePolarity = true });
            LoadedLevel.MarblesSpawnSetups.Add(new MagnetMarbleSpawnSetup { Position = new Vector3(0, 30, 0), NegativePolarity = false });
            LoadedLevel.BumpersSpawnSetups = new List<MagnetBumperSpawnSetup>();
            LoadedLevel.ModificationZonesSpawnSetups = new List<MagnetModificationZoneSpawnSetup>();
        }
        Organize();
        Persist.GraphicsOptimizationInput.Collect(1);
        if (Tutorial)
        {
            TutorialControl.Initiate();
        }
        else
        {
            // Outside the tutorial the tutorial object is destroyed and the reference cleared;
            // RestartPlayground only touches it when Tutorial is true.
            Destroy(TutorialControl.gameObject);
            TutorialControl = null;
        }
    }

    /// <summary>
    /// Shows or hides the marble holder and the border's parent object, and switches the gameplay,
    /// rotation and this component together.
    /// </summary>
    private void ControlMainSceneElements(bool Active)
    {
        MarbleHolder.SetActive(Active);
        Persist.MagnetGameplay.BorderTransform.parent.gameObject.SetActive(Active);
        Persist.MagnetGameplay.enabled = Active;
        Persist.MagnetRotationDome.enabled = Active;
        enabled = Active;
    }

    /// <summary>
    /// When no music player exists, one is created by a coroutine and the music starts in its
    /// callback. Ball collision sounds are switched on only when the player already exists.
    /// Random.Range with int arguments excludes its upper bound, so it yields 0 or 1.
    /// </summary>
    private void StartAudioElements()
    {
        if (Persist.Music == null)
        {
            StartCoroutine(SharedFunctions.InstantiateAudioPlayerControls(() => { Persist.Music.StartPlaygroundMusic(new int[] { 2, 3 }, Random.Range(0, 2)); }));
        }
        else
        {
            Persist.PhysicsAudio.BallCollisionSoundsEnabled = true;
            Persist.Music.StartPlaygroundMusic(new int[] { 2, 3 }, Random.Range(0, 2));
        }
    }

    /// <summary>
    /// ControlMainSceneElements turns gameplay on, so in the tutorial it is switched off again
    /// right after.
    /// </summary>
    private void FinishTransition()
    {
        ControlMainSceneElements(true);
        if (Tutorial)
        {
            Persist.MagnetGameplay.enabled = false;
        }
        if (Transition.ColorFade)
        {
            Transition.StartTransition(true);
        }
        if (ColorBlind)
        {
            // In color-blind mode, marble indicators are repositioned when the loader's helper
            // finishes.
            Persist.CurrentLoader.HelperFinishAction = delegate
            {
                foreach (MagnetMarble MagnetMarbleReference in Persist.MagnetGameplay.ActiveMarblesList)
                {
                    MagnetMarbleReference.PositionIndicator();
                }
            };
        }
        StartAudioElements();
        SharedFunctions.ControlUIVisibility(true);
        Persist.UnlockNotification = UnlockNotificationInput;
    }

    /// <summary>
    /// Shared by Generate and RestartPlayground, so it must fully reset per-round state before
    /// placing objects again.
    /// </summary>
    public void Organize()
    {
        //Reset Values
        OutcomeControl.ResetRewardsCollected();
        Persist.MagnetGameplay.AimingStarted = false;
        Persist.MagnetGameplay.ShotsTaken = 0;
        Persist.MagnetGameplay.PolaritySwitchOnly = true;
        Persist.MagnetGameplay.NormalOnly = true;
        Persist.MagnetGameplay.OutsideGreenCircle = false;
        Persist.MagnetGameplay.DisablePassiveStillnessCheck();
        // Any exception while building the label is swallowed, which leaves the previous label
        // text in place.
        try
        {
            LevelIndicator.text = MagnetModeSupportFunctions.LocateMagnetPack(LoadedLevel.LevelPack).PackName + " - Level " + LoadedLevel.LevelIndex;
        }
        catch
        {

        }
        Persist.MagnetGameplay.ResetPolarizing();
        PositionObjects();
        // Passes StartingShooters minus the current count: with 5 starting and 2 remaining it
        // passes 3, and it passes a negative value when more remain than the level starts with.
        Persist.MagnetGameplay.RemainingShooters.IncrementShooters(LoadedLevel.StartingShooters - Persist.MagnetGameplay.RemainingShooters.ShootersCount);
        Persist.MagnetGameplay.ShootingElementsVisibility("Retrieving");
        ScenarioLoad();
    }

    /// <summary>
    /// Deactivates every pooled object first, so objects a smaller level does not use stay hidden
    /// after a restart.
    /// </summary>
    private void PositionObjects()
    {
        foreach (MagnetMarble MagnetMarbleReference in Persist.MagnetMarbleCollection)
        {
            MagnetMarbleReference.gameObject.SetActive(false);
        }
        foreach (MagnetBumper MagnetBumperReference in BumpersInput)
        {
            MagnetBumperReference.gameObject.SetActive(false);
        }
        foreach (MagnetModificationZone MagnetModificationZoneReference in ModificationZonesInput)
        {
            MagnetModificationZoneReference.gameObject.SetActive(false);
        }

        // Parks the shooter as a hidden, kinematic body at (0, -36, 0) until it is retrieved for a
        // shot.
        Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody.isKinematic = true;
        Persist.MagnetGameplay.CurrentShooter.transform.position = new Vector3(0, -36, 0);
        Persist.MagnetGameplay.CurrentShooter.MarkedForRetrieval = false;
        Persist.MagnetGameplay.CurrentShooter.ToggleShooter(false);

        //Prepare marbles for shooting
        Persist.MagnetGameplay.ActiveMarblesList = new List<MagnetMarble>();
        // Marble i of the pool takes spawn setup i. The list of active marbles is rebuilt from
        // just these entries.
        for (int a = 0; a < LoadedLevel.MarblesSpawnSetups.Count; a++)
        {
            
            Persist.MagnetMarbleCollection[a].RigidbodyMarble.Sleep();
            Persist.MagnetMarbleCollection[a].transform.position = LoadedLevel.MarblesSpawnSetups[a].Position;
            // Points each marble back toward the camera.
            Persist.MagnetMarbleCollection[a].transform.forward = -MagnetRotationInput.PrimaryCamera.transform.forward;
            Persist.MagnetMarbleCollection[a].NegativePolarity = LoadedLevel.MarblesSpawnSetups[a].NegativePolarity;
            // Clears per-round marble state: pair count, field on, modifier 1 and zone counter 0.
            Persist.MagnetMarbleCollection[a].Paired = 0;
            Persist.MagnetMarbleCollection[a].MagneticFieldActive = true;
            Persist.MagnetMarbleCollection[a].Modifier = 1f;
            Persist.MagnetMarbleCollection[a].FieldDisablingZones = 0;
            Persist.MagnetGameplay.ActiveMarblesList.Add(Persist.MagnetMarbleCollection[a]);
            Persist.MagnetMarbleCollection[a].gameObject.SetActive(true);
            // Runs after activation so the indicator matches the polarity just assigned.
            Persist.MagnetMarbleCollection[a].ChangePolarityIndicator();

            if (ColorBlind)
            {
                Persist.MagnetMarbleCollection[a].PolarityIndicator.gameObject.SetActive(true);
                Persist.MagnetMarbleCollection[a].PositionIndicator();
            }
        }
        //Position Bumpers
        for (int a = 0; a < LoadedLevel.BumpersSpawnSetups.Count; a++)
        {
            // Bumper i takes spawn setup i and is configured with size and outward force before
            // activation.
            BumpersInput[a].transform.position = LoadedLevel.BumpersSpawnSetups[a].Position;
            BumpersInput[a].InitiateBumper(LoadedLevel.BumpersSpawnSetups[a].Size, LoadedLevel.BumpersSpawnSetups[a].OutwardForceMultiplier);
            BumpersInput[a].gameObject.SetActive(true);
        }
        //Position Modification Zones
        for (int a = 0; a < LoadedLevel.ModificationZonesSpawnSetups.Count; a++)
        {
            // Zone i takes spawn setup i and is configured with coefficient and range before
            // activation.
            ModificationZonesInput[a].transform.position = LoadedLevel.ModificationZonesSpawnSetups[a].Position;
            ModificationZonesInput[a].InitiateModificationZone(LoadedLevel.ModificationZonesSpawnSetups[a].ModificationCoefficient, LoadedLevel.ModificationZonesSpawnSetups[a].ModificationZoneRange);
            ModificationZonesInput[a].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The shooter material loads asynchronously, and FinishShooterSpawn runs only in the load
    /// callback. The tutorial uses a fixed material identifier and then applies a tint.
    /// </summary>
    private void InitiateShooter()
    {
        Persist.MagnetGameplay.CurrentShooter = ShooterInput;
        Persist.MagnetGameplay.CurrentShooter.SphereShadow.InitiateSphereShadow();
        if (Tutorial)
        {
            StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(Persist.MagnetGameplay.CurrentShooter.ShooterRenderer, "567KT", delegate
            {
                ShooterInput.ShooterRenderer.sharedMaterial.SetColor("_Tint", new Color(2.0f, 0.2866f, 0, 0));
                FinishShooterSpawn();
            }));
        }
        else
        {
            StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(Persist.MagnetGameplay.CurrentShooter.ShooterRenderer, FinishShooterSpawn));
        }
    }

    /// <summary>
    /// The shooter is turned on only long enough for LoadShooterPicture, then hidden again.
    /// </summary>
    private void FinishShooterSpawn()
    {
        Persist.MagnetGameplay.CurrentShooter.ToggleShooter(true);
        Persist.MagnetGameplay.CurrentShooter.LoadShooterPicture();
        Persist.MagnetGameplay.CurrentShooter.ToggleShooter(false);
        SharedFunctions.SetShooterRigidbodyProperties(Persist.MagnetGameplay.CurrentShooter.ShooterRigidbody);
        Persist.MagnetGameplay.RemainingShooters.IncrementShooters(0);
        Persist.MagnetGameplay.RemainingShooters.gameObject.SetActive(true);

        // A material exposing "PolaritySwitch" marks the shooter as a polarity-switch shooter, and
        // the property starts at 0.
        if (Persist.MagnetGameplay.CurrentShooter.ShooterRenderer.sharedMaterial.HasProperty("PolaritySwitch"))
        {
            Persist.MagnetGameplay.CurrentShooter.ShooterRenderer.sharedMaterial.SetFloat("PolaritySwitch", 0);
            Persist.MagnetGameplay.PolaritySwitchShooter = true;
        }
    }

    /// <summary>
    /// Configures physics and shadows once for every pooled marble, including marbles the current
    /// level leaves inactive.
    /// </summary>
    private void SetUpMarbles()
    {
        for(int a = 0; a < Persist.MagnetMarbleCollection.Count; a++)
        {
            SharedFunctions.SetMarbleRigidbodyProperties(Persist.MagnetMarbleCollection[a].RigidbodyMarble);
            Persist.MagnetMarbleCollection[a].SphereShadow.InitiateSphereShadow();
        }
    }

    /// <summary>
    /// A restart not coming from the menu pauses first; the game is resumed after Organize either
    /// way, and the tutorial starts again.
    /// </summary>
    public void RestartPlayground(bool FromMenu)
    {
        if(FromMenu == false)
        {
            Persist.MagnetGameplay.PauseGame();
        }
        OutcomeControl.CloseOutcomeWindow();
        Organize();
        Persist.MagnetGameplay.ResumeGame();
        if (Tutorial)
        {
            TutorialControl.Initiate();
        }
    }

    /// <summary>
    /// The moustache image is re-enabled on every load and hidden only for "Goal" scenarios.
    /// Matching uses substrings, so one Scenario string can open several windows, in the order
    /// Goal, Polarizing, StarterUltimate.
    /// </summary>
    private void ScenarioLoad()
    {
        Persist.MagnetGameplay.PolarizingButton.MoustacheImage.enabled = true;
        if (!string.IsNullOrEmpty(LoadedLevel.Scenario))
        {
            if (LoadedLevel.Scenario.IndexOf("Goal") > -1)
            {
                OutcomeControl.InputWindow.InitiateInformation("The objective in Magnet mode is to pair each ball with another ball of the opposite magnetic pole.\n\nTake shots at the balls to ensure all of them end up with a partner.", new InputWindowButton { ButtonAction = null, ButtonColor = new Color(0.7490196f, 0.9372549f, 0, 1), ButtonText = "Understood!", CloseInputWindow = true });
                Persist.MagnetGameplay.PolarizingButton.MoustacheImage.enabled = false;
            }
            if (LoadedLevel.Scenario.IndexOf("Polarizing") > -1)
            {
                // The button shown here and the arrow are both hidden again when this window's
                // button is pressed.
                OutcomeControl.InputWindow.InitiateInformation("If you turn on the Polarizing mode, you can change the magnetic pole of balls by hitting them with the shooter.", new InputWindowButton { ButtonAction = delegate { ArrowPointerPolarizing.SetActive(false); Persist.MagnetGameplay.PolarizingButton.gameObject.SetActive(false); }, ButtonColor = new Color(0.7490196f, 0.9372549f, 0, 1), ButtonText = "Got it!", CloseInputWindow = true });
                ArrowPointerPolarizing.SetActive(true);
                Persist.MagnetGameplay.PolarizingButton.gameObject.SetActive(true);
            }
            if (LoadedLevel.Scenario.IndexOf("StarterUltimate") > -1)
            {
                OutcomeControl.InputWindow.InitiateInformation("You will have a limited number of shots to complete each level.\n\nThe fewer shots you take, the better star rating you will get for finishing the puzzle.", new InputWindowButton { ButtonAction = null, ButtonColor = new Color(0.7490196f, 0.9372549f, 0, 1), ButtonText = "Great!", CloseInputWindow = true });
            }
        }
    }

    /// <summary>
    /// Does nothing unless a currency window has been registered in Persist.
    /// </summary>
    public void TutorialReward()
    {
        if(Persist.CurrencyWindow != null)
        {
            StartCoroutine(YellowGemsReward());
        }
    }

    /// <summary>
    /// Records the currency change through CurrencyControl first, then shows the window, waits 1 s,
    /// animates the window's increment, waits 1.25 s and hides the window.
    /// </summary>
    private IEnumerator YellowGemsReward()
    {
        CurrencyControl.IncrementCurrency(new IncrementCurrencyInput[] { new IncrementCurrencyInput(100, 1, "TutorialRewardMagnet") });
        CurrencyControl.GetCurrencyValues();
        Persist.CurrencyWindow.ToggleCurrencyWindow(true);
        yield return new WaitForSeconds(1);
        Persist.CurrencyWindow.IncrementCurrency(1, false);
        yield return new WaitForSeconds(1.25f);
        Persist.CurrencyWindow.ToggleCurrencyWindow(false);
    }
}
