/*
 * Drives an in-game settings menu. It builds a list of display resolutions that match the
 * monitor's aspect ratio, then maps sliders and toggles onto vsync, MSAA, resolution, fullscreen,
 * mixer volumes, colour-blind indicators and cloud saves. It also pauses and resumes whichever
 * game mode GameType names as the menu opens and closes. Resolution and fullscreen choices are
 * only stored by their setters; Update applies them at the next left mouse-button release. Setters
 * raise SettingsChanged, which OnDisable checks before saving, and the Populate methods copy
 * current engine and mixer state into the controls without firing their callbacks. GenericDetector
 * reflects over a UnityEvent's inspector-set listeners and calls each with a
 * DetectionEventInformation when a collider enters its trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering.Universal;
using UnityEngine.Audio;
using UnityEngine.Events;
public class GameMenuControl : MonoBehaviour
{
    public Slider ResolutionScaleSlider;
    public Text ResolutionScaleDisplay;
    public Toggle VSyncToggle;
    public Slider AntialiasingSlider;
    public Text AntialiasingDisplay;
    public Slider MusicSlider;
    public Slider SFXSlider;
    public RectTransform GeneralWindow, GraphicsWindow;
    /// <summary>
    /// Compared against "Pocket", "Magnet" and "Spin" to choose which gameplay object to pause,
    /// resume or exit; any other value skips those steps, and an empty value still shows the
    /// colour-blind option.
    /// </summary>
    public string GameType;
    public GameObject CalculatingNotification;
    public Toggle ColorBlindToggle;
    public AudioMixer OverallMixerInput;
    public RectTransform GeneralElements, GraphicsElements;
    public BackgroundControl BackgroundControlInput;
    public VerticalLayoutGroup GeneralVerticalLayoutGroup;
    public ContentSizeFitter GeneralContentSizeFitter;
    public MainMenuStart MainMenuControl;
    public Toggle FullScreenToggle;
    public Toggle CloudSavesToggle;
    /// <summary>
    /// Set to true by ReturnToMainMenu once leaving has begun; nothing in this class reads it.
    /// </summary>
    public bool Exiting
    {
        get;
        set;
    }
    Vector2Int UnsafeArea = new Vector2Int(-1, -1);
    public ShortcutsWindowControl Shortcuts;
    /// <summary>
    /// Raised by the vsync, resolution, antialiasing, volume and fullscreen setters, cleared each
    /// time the menu opens, and checked in OnDisable so settings are saved only after a real change
    /// during that session.
    /// </summary>
    bool SettingsChanged;
    /// <summary>
    /// Time.time recorded by MarkBenchmarkPressStart; OpenGameMenu subtracts it from the current
    /// time, and a gap of three seconds or more opens the diagnostics display instead of the menu.
    /// </summary>
    float BenchmarkPressStart;
    /// <summary>
    /// Distinct width/height pairs, in Screen.resolutions order, that share the current display's
    /// aspect ratio; the resolution slider's value is an index into this list.
    /// </summary>
    List<KeyValuePair<int, int>> ResolutionsHolder;
    /// <summary>
    /// Pending flag polled by Update; while true, the next left mouse-button release applies
    /// ChangedResolution and FullScreen.
    /// </summary>
    bool ResolutionChanged;
    /// <summary>
    /// Resolution waiting to be applied; reset to the current window size by
    /// PopulateGraphicsSliders, so a fullscreen change alone keeps the same size.
    /// </summary>
    KeyValuePair<int, int> ChangedResolution;
    bool FullScreen;
    /// <summary>
    /// Whether the currency window was already toggled on when the menu opened, so CloseGameMenu
    /// can restore that state instead of always hiding it.
    /// </summary>
    bool CurrencyWindowOpenFlag;
    void Start ()
    {
        //When the script wakes, find the optimal resolutions for the display
        Resolution[] AllResolutions = Screen.resolutions;
        // Ratios are compared in decimal, rounded to two places, so near-equal sizes group
        // together: 1920x1080 and 1280x720 both give 1.78 and are kept, while 1920x1200 gives 1.60
        // and is dropped.
        decimal PreferredRatio = System.Math.Round((decimal)Screen.currentResolution.width / Screen.currentResolution.height, 2);
        ResolutionsHolder = new List<KeyValuePair<int, int>>();
        KeyValuePair<int,int> ResolutionPair;
        for (int ResolutionCounter = 0; ResolutionCounter < AllResolutions.Length; ResolutionCounter++)
        {
            //If the ratio equals the preferred ratio, save the resolution
            if (System.Math.Round((decimal)AllResolutions[ResolutionCounter].width / AllResolutions[ResolutionCounter].height, 2) == PreferredRatio)
            {
                ResolutionPair = new KeyValuePair<int, int>(AllResolutions[ResolutionCounter].width, AllResolutions[ResolutionCounter].height);
                // The same size can appear several times in Screen.resolutions, so a pair already
                // in the list is not added again.
                if (ResolutionsHolder.IndexOf(ResolutionPair) < 0)
                {
                    ResolutionsHolder.Add(ResolutionPair);
                }
            }
        }
        ResolutionScaleSlider.minValue = 0;
        // The slider's range covers exactly the list's indices, from 0 to Count - 1.
        ResolutionScaleSlider.maxValue = ResolutionsHolder.Count - 1;
        ResolutionChanged = false;
    }
    void Update()
    {  
        // Applying on mouse release means dragging the resolution slider changes the screen once,
        // when the button is let go, rather than at every step.
        if (ResolutionChanged && Input.GetMouseButtonUp(0))
        {
            Screen.SetResolution(ChangedResolution.Key, ChangedResolution.Value, FullScreen);
            ResolutionChanged = false;
        }
        if (Input.GetKeyUp(KeyCode.Escape) && gameObject.activeSelf)
        {
            // While the shortcuts window is open, Escape is left to that window and the menu stays
            // open.
            if (Shortcuts != null && Shortcuts.gameObject.activeSelf)
            {
                return;
            }
            //Sound
            if (Persist.Sound != null)
            {
                Persist.Sound.AudioPlayOneShot(7);
            }
            CloseGameMenu();
        }
    }
    public void SetVSync()
    {
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlay(8);
        }
        //0=DISABLED, 1=ENABLED FOR NATIVE FRAME RATE, 2=ENABLED AT HALF FRAME RATE
        if (VSyncToggle.isOn)
        {
            // Only 0 and 1 are ever written; PopulateGraphicsSliders treats any value of 1 or more
            // as on.
            QualitySettings.vSyncCount = 1;
        }   
        else
        {
            QualitySettings.vSyncCount = 0; 
        }
        SettingsChanged = true;
    }
    public void SetResolutionScale()
    {
        //Get the KVP from the filtered resolutions based on the slider current value
        ChangedResolution = ResolutionsHolder[Mathf.CeilToInt(ResolutionScaleSlider.value)];
        //Set the display
        ResolutionScaleDisplay.text = ChangedResolution.Key.ToString() + " x " + ChangedResolution.Value.ToString();
        //Sound
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlay(8);
        }
        //Start polling
        ResolutionChanged = true;
        SettingsChanged = true;
    }
    public void SetAntialiasingScale()
    {
        // The slider holds a power of two: 0 gives 1 sample (shown as "No"), 1 gives x2, 2 gives
        // x4, 3 gives x8.
        int NewAntialiasing = Mathf.FloorToInt(Mathf.Pow(2, AntialiasingSlider.value));
        if (NewAntialiasing == 1)
        {
            AntialiasingDisplay.text = "No";
        }
        else
        {
            AntialiasingDisplay.text = "x" + NewAntialiasing.ToString();
        }
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlay(8);
        }
        // Written straight to the active URP asset, so the change applies at once;
        // PopulateGraphicsSliders reads it back with a base-2 logarithm.
        UniversalRenderPipeline.asset.msaaSampleCount = NewAntialiasing;
        SettingsChanged = true;
    }
    public void SetMusicLevel()
    {
        // Converts the linear slider value to decibels with 20·log10(v): 1 gives 0 dB, 0.5 about
        // -6 dB, and 0.01 exactly -40 dB.
        float Decibels = Mathf.Log10(MusicSlider.value) * 20;
        // Only values below 0.01 (under -40 dB) switch the music object off; it is switched back
        // on once the slider rises again.
        if (Decibels < -40)
        {
            Persist.Music.gameObject.SetActive(false);
        }
        else if (!Persist.Music.gameObject.activeSelf)
        {
            Persist.Music.gameObject.SetActive(true);
        }
        // Writes to the mixer held in Persist.Settings, not to the OverallMixerInput field of this
        // class.
        Persist.Settings.OverallMixer.SetFloat("MusicVolume", Decibels);
        SettingsChanged = true;
    }
    public void SetSFXLevel()
    {
        // Uses the same decibel conversion and -40 dB cut-off as SetMusicLevel, but applies them
        // to the sound-effects object.
        float Decibels = Mathf.Log10(SFXSlider.value) * 20;
        if (Decibels < -40)
        {
            Persist.Sound.gameObject.SetActive(false);
        }
        else
        {
            if (!Persist.Sound.gameObject.activeSelf)
            {
                Persist.Sound.gameObject.SetActive(true);
            }
            //Set audio
            Persist.Sound.AudioPlayIfNotPlaying(3);
        }
        Persist.Settings.OverallMixer.SetFloat("SFXVolume", Decibels);
        SettingsChanged = true;
    }
    public void SetColorBlindMode()
    {
        if (ColorBlindToggle.isOn)
        {
            // Stored as 1 or 0; PopulateColorBlindOption treats any nonzero value as on, and
            // CloseGameMenu writes PlayerPrefs to disk.
            PlayerPrefs.SetInt("ColorBlind", 1);
        }
        else
        {
            PlayerPrefs.SetInt("ColorBlind", 0);
        }
        // Marbles are updated only when magnet gameplay exists, and inactive marbles are skipped
        // in both branches.
        if (Persist.MagnetGameplay != null)
        {
            Persist.MagnetGameplay.MagnetPlaygroundStartControl.ColorBlind = ColorBlindToggle.isOn;
            if (ColorBlindToggle.isOn)
            {
                foreach (MagnetMarble ActiveMarble in Persist.MagnetMarbleCollection)
                {
                    if (ActiveMarble.gameObject.activeSelf)
                    {
                        // When the mode turns on, each active marble's indicator is refreshed to
                        // its polarity, shown, and then placed.
                        ActiveMarble.ChangePolarityIndicator();
                        ActiveMarble.PolarityIndicator.gameObject.SetActive(true);
                        ActiveMarble.PositionIndicator();
                    }
                }
            }
            else
            {
                foreach (MagnetMarble ActiveMarble in Persist.MagnetMarbleCollection)
                {
                    if (ActiveMarble.gameObject.activeSelf)
                    {
                        ActiveMarble.PolarityIndicator.gameObject.SetActive(false);
                    }
                }
            }
        }
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlayOneShot(8);
        }
    }
    public void ForceGraphicsOptimization()
    {
        //Back up from completion
        Persist.GraphicsOptimizationInput.CompletionAction =
            delegate ()
            {
                OpenGraphicsWindow();
                BackgroundControlInput.ImageRectTransform.GetComponent<Image>().enabled = true;
            };
        //Canvases
        GraphicsWindow.GetComponentInParent<Canvas>().enabled = false;
        BackgroundControlInput.ImageRectTransform.GetComponent<Image>().enabled = false;
        Persist.GraphicsOptimizationInput.TriggerForcedOptimization();
        CalculatingNotification.SetActive(true);
    }
    public void MainMenuForceGraphicsOptimization()
    {
        //Back up
        Persist.GraphicsOptimizationInput.CompletionAction =
            delegate ()
            {
                //Normal optimization activities
                PopulateGraphicsSliders();
                CalculatingNotification.SetActive(false);
                MainMenuControl.DynamicMainMenuCanvas.enabled = true;
                MainMenuControl.DynamicOptionsCanvas.enabled = true;
                MainMenuControl.CurrencyWindowInput.HolderCanvas.enabled = true;
            };
        //Canvases
        MainMenuControl.DynamicMainMenuCanvas.enabled = false;
        MainMenuControl.DynamicOptionsCanvas.enabled = false;
        MainMenuControl.CurrencyWindowInput.HolderCanvas.enabled = false;
        Persist.GraphicsOptimizationInput.TriggerForcedOptimization();
        CalculatingNotification.SetActive(true);
    }
    public void MarkBenchmarkPressStart()
    {
        // Meant to be called when the menu button is pressed, so that OpenGameMenu, on release,
        // can tell a long press from a short one.
        BenchmarkPressStart = Time.time;
    }
    public void CloseGameMenu()
    {
        // Writes pending PlayerPrefs, such as the colour-blind choice, to disk before the menu
        // fades out.
        PlayerPrefs.Save();
        //Toggle currency window
        if (!CurrencyWindowOpenFlag)
        {
            Persist.CurrencyWindow.ToggleCurrencyWindow(false);
        }
        //Close game menu
        BackgroundControlInput.TransitionInitiate(false, 0.5f, delegate ()
        {
            //Close
            gameObject.SetActive(false);
            //Wake game type main script
            if (GameType == "Pocket")
            {
                Persist.PocketGameplay.ResumeGame(false);
            }
            if (GameType == "Magnet")
            {
                Persist.MagnetGameplay.ResumeGame();
            }
            if (GameType == "Spin")
            {
                Persist.SpinGameplay.ResumeGame();
            }
        });
    }
    public void OpenGameMenu()
    {
        //Don't do anything if the shortcuts window is active
        if (Shortcuts != null)
        {
            if (Shortcuts.gameObject.activeSelf)
            {
                return;
            }
        }
        // A press held three seconds or more opens the graphics diagnostics display, and the menu
        // does not open.
        if (Time.time - BenchmarkPressStart >= 3)
        {
            //Open optimization window
            Persist.GraphicsOptimizationInput.StartDiagnosticsDataDisplay();
            return;
        }
        //Make sure settings changes are registered
        gameObject.SetActive(true);
        // Cleared after activation, so only changes made during this menu session cause OnDisable
        // to save.
        SettingsChanged = false;
        //Pause logic
        if (GameType == "Pocket")
        {
            Persist.PocketGameplay.PauseGame();
        }
        if (GameType == "Magnet")
        {
            Persist.MagnetGameplay.PauseGame();
        }
        if (GameType == "Spin")
        {
            Persist.SpinGameplay.PauseGame();
        }
        //Toggle windows
        ToggleWindows(false);
        //Open game menu
        BackgroundControlInput.TransitionInitiate(true, 0.5f, null);
        //Open currency window if it was toggled off
        CurrencyWindowOpenFlag = Persist.CurrencyWindow.Toggled;
        Persist.CurrencyWindow.ToggleCurrencyWindow(true);
    }
    public void ReturnToMainMenu()
    {
        // Stores a request for an additive MainMenu load in Persist.SceneLoad before any
        // transition begins; the scene actually loaded below is LoadingSceneTutorial, in Single
        // mode.
        Persist.SceneLoad = new SceneLoader
        {
            SceneName = "MainMenu",
            LoadingMode = LoadSceneMode.Additive,
            Tutorial = false,
        };
        Exiting = true;
        //Per game scene type logic
        if (GameType == "Pocket")
        {
            //Check if skipping is allowed
            if (Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.SkipScoreAccumulationMenuButton())
            {
                Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.QuitAction = 
                delegate()
                {
                    // The game is resumed from its pause before the transition starts.
                    SharedFunctions.ResumeGame();
                    // The finish action is assigned before StartTransition, so the loading scene
                    // replaces the current scenes only when the transition ends.
                    Persist.PocketGameplay.PlaygroundStartControl.Transition.TransitionFinishAction = delegate ()
                    {
                        SceneManager.LoadSceneAsync("LoadingSceneTutorial", LoadSceneMode.Single);
                    };
                    Persist.PocketGameplay.PlaygroundStartControl.Transition.StartTransition(false);
                    if (Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf)
                    {
                        Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.CloseOutcomeWindow();
                    }
                    //Music fade
                    if (Persist.PhysicsAudio != null)
                    {
                        // Music fades out over 0.75 s, and the looping clip is cleared once the
                        // fade completes.
                        Persist.PhysicsAudio.FadeControl.InitiateFade(0.75f, false, delegate()
                        {
                            Persist.PhysicsAudio.LoopAudioSource.clip = null;
                        });
                    }
                };
            }
            else
            {
                SharedFunctions.ResumeGame();
                Persist.PocketGameplay.PlaygroundStartControl.Transition.TransitionFinishAction = delegate ()
                {
                    SceneManager.LoadSceneAsync("LoadingSceneTutorial", LoadSceneMode.Single);
                };
                Persist.PocketGameplay.PlaygroundStartControl.Transition.StartTransition(false);
                if (Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf)
                {
                    Persist.PocketGameplay.PlaygroundStartControl.OutcomeControl.CloseOutcomeWindow();
                }
                //Music fade
                if (Persist.PhysicsAudio != null)
                {
                    Persist.PhysicsAudio.FadeControl.InitiateFade(0.75f, false, delegate ()
                    {
                        Persist.PhysicsAudio.LoopAudioSource.clip = null;
                    });
                }
            }
        }
        // The magnet mode exits at once, with no skip check and no music fade, and checks
        // OutcomeWindow rather than OutcomeSelection.
        if (GameType == "Magnet")
        {
            SharedFunctions.ResumeGame();
            Persist.MagnetGameplay.MagnetPlaygroundStartControl.Transition.TransitionFinishAction = delegate ()
            {
                SceneManager.LoadSceneAsync("LoadingSceneTutorial", LoadSceneMode.Single);
            };
            Persist.MagnetGameplay.MagnetPlaygroundStartControl.Transition.StartTransition(false);
            if (Persist.MagnetGameplay.MagnetPlaygroundStartControl.OutcomeControl.OutcomeWindow.activeSelf)
            {
                Persist.MagnetGameplay.MagnetPlaygroundStartControl.OutcomeControl.CloseOutcomeWindow();
            }
        }
        if (GameType == "Spin")
        {
            //Check if skipping is allowed
            if (Persist.SpinGameplay.SpinPlaygroundStartControl.OutcomeControl.SkipScoreAccumulationMenuButton())
            {
                Persist.SpinGameplay.SpinPlaygroundStartControl.OutcomeControl.QuitAction =
                delegate ()
                {
                    SharedFunctions.ResumeGame();
                    Persist.SpinGameplay.SpinPlaygroundStartControl.Transition.TransitionFinishAction = delegate ()
                    {
                        SceneManager.LoadSceneAsync("LoadingSceneTutorial", LoadSceneMode.Single);
                    };
                    Persist.SpinGameplay.SpinPlaygroundStartControl.Transition.StartTransition(false);
                    if (Persist.SpinGameplay.SpinPlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf)
                    {
                        Persist.SpinGameplay.SpinPlaygroundStartControl.OutcomeControl.CloseOutcomeWindow();
                    }
                    //Music fade
                    if (Persist.PhysicsAudio != null)
                    {
                        Persist.PhysicsAudio.FadeControl.InitiateFade(0.75f, false, delegate ()
                        {
                            Persist.PhysicsAudio.LoopAudioSource.clip = null;
                        });
                    }
                };
            }
            else
            {
                SharedFunctions.ResumeGame();
                Persist.SpinGameplay.SpinPlaygroundStartControl.Transition.TransitionFinishAction = delegate ()
                {
                    SceneManager.LoadSceneAsync("LoadingSceneTutorial", LoadSceneMode.Single);
                };
                Persist.SpinGameplay.SpinPlaygroundStartControl.Transition.StartTransition(false);
                if (Persist.SpinGameplay.SpinPlaygroundStartControl.OutcomeControl.OutcomeSelection.activeSelf)
                {
                    Persist.SpinGameplay.SpinPlaygroundStartControl.OutcomeControl.CloseOutcomeWindow();
                }
                //Music fade
                if (Persist.PhysicsAudio != null)
                {
                    Persist.PhysicsAudio.FadeControl.InitiateFade(0.75f, false, delegate ()
                    {
                        Persist.PhysicsAudio.LoopAudioSource.clip = null;
                    });
                }
            }
        }
        // Runs in every case, so the menu fades out and deactivates, which triggers OnDisable,
        // even when the game's own exit has been stored as QuitAction.
        BackgroundControlInput.TransitionInitiate(false, 0.5f, delegate ()
        {
            gameObject.SetActive(false);
        });
    }
    /// <summary>
    /// True opens the graphics window and false the general window; each of these switches the
    /// other window's canvas off.
    /// </summary>
    public void ToggleWindows(bool Graphics)
    {
        if (Graphics)
        {
            OpenGraphicsWindow();
        }
        else
        {
            OpenGeneralWindow();
        }
    }
    public void PopulateAudioSliders()
    {
        //Music
        float BaseVolume;
        Persist.Settings.OverallMixer.GetFloat("MusicVolume", out BaseVolume);
        // Inverts the decibel conversion with 10^(dB/20), e.g. -6.02 dB becomes about 0.5;
        // SetValueWithoutNotify stops the setters from playing sounds or raising SettingsChanged.
        BaseVolume = Mathf.Pow(10, BaseVolume / 20);
        MusicSlider.SetValueWithoutNotify(BaseVolume);
        //SFX
        Persist.Settings.OverallMixer.GetFloat("SFXVolume", out BaseVolume);
        BaseVolume = Mathf.Pow(10, BaseVolume / 20);
        SFXSlider.SetValueWithoutNotify(BaseVolume);
    }
    public void PopulateGraphicsSliders()
    {
        //Set resolution slider index
        ResolutionScaleDisplay.text = Screen.width.ToString() + " x " + Screen.height.ToString();
        // IndexOf returns -1 when the current window size is not in the filtered list, while the
        // label still shows the real size.
        ResolutionScaleSlider.SetValueWithoutNotify(ResolutionsHolder.IndexOf(new KeyValuePair<int, int>(Screen.width, Screen.height)));
        //Fullscreen mode
        FullScreen = Screen.fullScreen;
        FullScreenToggle.SetIsOnWithoutNotify(FullScreen);
        //VSync
        VSyncToggle.SetIsOnWithoutNotify(QualitySettings.vSyncCount >= 1);
        //Change params
        ChangedResolution = new KeyValuePair<int, int>(Screen.width, Screen.height);
        //Set antialiasing slider index
        float MSAAValue = UniversalRenderPipeline.asset.msaaSampleCount;
        //Cloud saves
        if (CloudSavesToggle != null)
        {
            CloudSavesToggle.SetIsOnWithoutNotify(CloudSaveHelperFunctions.CloudSavedProgressEnabled);
        }
        if (MSAAValue == 1)
        {
            //Antialiasing
            AntialiasingDisplay.text = "No";
        }
        else
        {
            AntialiasingDisplay.text = "x" + MSAAValue.ToString();
        }
        // Turns the sample count back into the slider's exponent, e.g. 4 samples becomes 2 and 1
        // sample becomes 0.
        MSAAValue = (int)Mathf.Log(MSAAValue, 2);
        AntialiasingSlider.SetValueWithoutNotify(MSAAValue);
    }
    public void PopulateColorBlindOption()
    {
        //Only for the magnet game type or if GameType is not set
        if (GameType == "Magnet" || GameType.Equals(string.Empty))
        {
            // A missing key reads as 0, so the option starts off until it has been set once.
            int ColorBlindSet = PlayerPrefs.GetInt("ColorBlind");
            ColorBlindToggle.transform.parent.gameObject.SetActive(true);
            if (ColorBlindSet == 0)
            {
                ColorBlindToggle.SetIsOnWithoutNotify(false);
            }
            else
            {
                ColorBlindToggle.SetIsOnWithoutNotify(true);
            }
        }
        else
        {
            ColorBlindToggle.transform.parent.gameObject.SetActive(false);
        }
    }
    void OpenGraphicsWindow()
    {
        //Disable the general window
        GeneralWindow.GetComponentInParent<Canvas>().enabled = false;
        //Disable calculation notification
        CalculatingNotification.SetActive(false);
        //Open graphics window
        PopulateGraphicsSliders();
        //Include logic for AspectRatioFitter
        GraphicsWindow.GetComponentInParent<Canvas>().enabled = true;
        // The window is resized to its content, and that size is passed to the background material
        // as a fraction of the background image, e.g. a 600x400 window over a 1200x800 image gives
        // 0.5 and 0.5.
        GraphicsWindow.sizeDelta = GraphicsElements.rect.size;
        Vector2 GraphicsRelativeSize = GraphicsWindow.sizeDelta / BackgroundControlInput.ImageRectTransform.sizeDelta;
        BackgroundControlInput.BackgroundMaterial.SetFloat("_Width", GraphicsRelativeSize.x);
        BackgroundControlInput.BackgroundMaterial.SetFloat("_Height", GraphicsRelativeSize.y);
    }
    void OpenGeneralWindow()
    {
        //Enable the general window
        GeneralWindow.GetComponentInParent<Canvas>().enabled = true;
        //Populate general window
        PopulateAudioSliders();
        PopulateColorBlindOption();
        //Include logic for AspectRatioFitter
        GraphicsWindow.GetComponentInParent<Canvas>().enabled = false;
        // The layout group and size fitter are enabled only for one forced rebuild, so
        // GeneralElements gets an up-to-date size; they are then turned off again, leaving that
        // size in place for the measurement below.
        GeneralContentSizeFitter.enabled = true;
        GeneralVerticalLayoutGroup.enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(GeneralElements);
        GeneralContentSizeFitter.enabled = false;
        GeneralVerticalLayoutGroup.enabled = false;
        // As in OpenGraphicsWindow, the measured size is passed to the background material as a
        // fraction of the background image.
        GeneralWindow.sizeDelta = GeneralElements.rect.size;
        Vector2 GeneralRelativeSize = GeneralWindow.sizeDelta / BackgroundControlInput.ImageRectTransform.sizeDelta;
        BackgroundControlInput.BackgroundMaterial.SetFloat("_Width", GeneralRelativeSize.x);
        BackgroundControlInput.BackgroundMaterial.SetFloat("_Height", GeneralRelativeSize.y);
    }
    public void SetFullScreen()
    {
        if (FullScreenToggle.isOn)
        {
            FullScreen = true;
        }
        else
        {
            FullScreen = false;
        }
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlayOneShot(8);
        }
        //Start polling
        ResolutionChanged = true;
        SettingsChanged = true;
    }
    public void SetCloudSaves()
    {
        CloudSaveHelperFunctions.SwitchCloudSaves();
        // The toggle stays locked for three seconds after a switch, or until the menu closes, so
        // repeated clicks cannot start overlapping switches.
        CloudSavesToggle.enabled = false;
        StartCoroutine(ReactivateCloudSaveToggle());
    }
    IEnumerator ReactivateCloudSaveToggle()
    {
        yield return new WaitForSeconds(3);
        //To prevent null exception
        try
        {
            // Restores the toggle to this component's own enabled state; any exception is logged
            // and not rethrown.
            CloudSavesToggle.enabled = enabled;
        }
        catch (System.Exception CaughtException)
        {
            Debug.Log(CaughtException.ToString());
        }
    }
    /// <summary>
    /// Only plays a click sound; no analytics state is changed here.
    /// </summary>
    public void SetAnalyticsState()
    {
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlayOneShot(8);
        }
    }
    /// <summary>
    /// Plays clip 7, the same sound Update plays when Escape closes the menu.
    /// </summary>
    public void HelperSound()
    {
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlayOneShot(7);
        }
    }
    private void OnDisable()
    {
        // Saves settings only when a setter ran during this menu session; the flag is cleared
        // again the next time the menu opens.
        if (SettingsChanged)
        {
            Persist.Settings.SaveSettings();
        }
        // Closing the menu stops the coroutine that would unlock the cloud saves toggle, so the
        // lock ends here.
        if (CloudSavesToggle != null)
        {
            CloudSavesToggle.enabled = true;
        }
    }
}
public class GenericDetector : MonoBehaviour
{
    /// <summary>
    /// Only the persistent (inspector-set) listeners are called, through reflection, and each
    /// receives a DetectionEventInformation, whatever argument the inspector sets.
    /// </summary>
    public UnityEngine.Events.UnityEvent OnEnterAction;
    /// <summary>
    /// Copied into every DetectionEventInformation, so a listener shared by several detectors can
    /// tell which one fired.
    /// </summary>
    public string Identifier;
    /// <summary>
    /// Overwritten for each listener on every trigger entry; it holds only the last method looked
    /// up.
    /// </summary>
    System.Reflection.MethodInfo ListenerMethod;
    private void OnTriggerEnter(Collider Other)
    {
        //If the object that entered is not null
        if (Other.gameObject)
        {
            //If the event holds at least 1 method
            int MethodCount = OnEnterAction.GetPersistentEventCount();
            if (MethodCount > 0)
            {
                for (int MethodIndex = 0; MethodIndex < MethodCount; MethodIndex++)
                {
                    //Get the target
                    Object TargetObject = OnEnterAction.GetPersistentTarget(MethodIndex);
                    //Get the corresponding method
                    ListenerMethod = TargetObject.GetType().GetMethod(OnEnterAction.GetPersistentMethodName(MethodIndex));
                    //Invoke the method, with the detected object's game object as a parameter
                    ListenerMethod.Invoke(TargetObject, new System.Object[] { new DetectionEventInformation
                    {
                        DetectedGameObject = Other.gameObject,
                        DetectorIdentifier = Identifier
                    } });
                }
            }
        }
    }
}
