/*
 * Runs the loading screen for a scene change: it fades its UI elements in, then loads the scene
 * named in Persist.SceneLoad and mirrors the load's progress on a fill image. When the load
 * completes, it merges the loading scene into the loaded one. SceneStarted, called from outside,
 * fades the elements out; afterwards either the tutorial's play button fades in or
 * FinishActivation runs. FinishActivation invokes the stored finish action and starts a closing
 * transition whose finish callback, FinishLoading, clears the Persist references and destroys this
 * object. The component's enabled flag gates FixedUpdate, which runs either the fade or the
 * progress polling.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class LoadingScreenControl : MonoBehaviour
{
    //the core loading element
    public Image LoadingProgress;
    public SceneTransitionControl TransitionControl;
    public TutorialControl TutorialControlInput;
    public GameObject BackgroundHolder;
    public Camera CameraControl;
    public CanvasGroup LoadingElements;
    public float FadeInLoadingElementsDuration;
    public ShooterUnlockNotification ShooterUnlock;
    public AudioListener LoadingSceneAudioListener;
    public EventSystem LoadingSceneEventSystem;

    private AsyncOperation LoadingOperation;
    private Scene LoadedScene;
    private Scene CurrentScene;

    private bool Tutorial;

    private float LoadingFadeStart;
    private bool LoadingFading;
    private bool LoadingFadeIn;

    private UnityAction FinishActionHolder;

    private bool FinishActionsStarted;
    public UnityAction HelperFinishAction { get; set; }

    void Start()
    {
        // The fade start is taken in fixed time because the fade advances in FixedUpdate.
        LoadingFadeStart = Time.fixedTime;
        LoadingElements.alpha = 0;
        LoadingFadeIn = true;

        if(ShooterUnlock != null)
        {
            Persist.UnlockNotification = ShooterUnlock;
        }

        if(TutorialControlInput != null)
        {
            TutorialControlInput.HowToPlayCanvasGroup.alpha = 0;
            TutorialControlInput.GameModeRulesCanvasGroup.alpha = 0;
        }
        // With a color fade, the loading fade waits: the component is disabled, stopping
        // FixedUpdate, until the transition's finish callback sets LoadingFading and re-enables
        // it.
        if(TransitionControl.ColorFade)
        {
            TransitionControl.TransitionFinishAction = () =>
            {
                LoadingFading = true;
                enabled = true;
            };
            TransitionControl.StartTransition(true);
            enabled = false;
        }
        else
        {
            LoadingFading = true;
        }
        if(Persist.SceneLoad != null)
        {
            Tutorial = Persist.SceneLoad.Tutorial;
        }

        // The tutorial object is shown only for a tutorial load that has a tutorial control
        // assigned.
        if(Tutorial && TutorialControlInput != null)
        {
            TutorialControlInput.gameObject.SetActive(true);
        }
    }

    void BeginLoad()
    {
        if (Persist.SceneLoad != null)
        {
            LoadingOperation = SceneManager.LoadSceneAsync(Persist.SceneLoad.SceneName, Persist.SceneLoad.LoadingMode);
            Persist.CurrentLoader = this;
            CurrentScene = SceneManager.GetActiveScene();
            // On completion SceneLoaded merges the scenes, while FixedUpdate keeps copying the
            // operation's progress to the bar.
            LoadingOperation.completed += (a) =>
            {
                SceneLoaded();
            };
            // Re-enabled so that FixedUpdate polls load progress now that LoadingFading is false.
            enabled = true;
        }

        if(Tutorial)
        {
            TutorialControlInput.Initiate();
        }
    }

    void FixedUpdate()
    {
        if(LoadingFading)
        {
            LoadingFadeProgress();
        }
        else
        {
            UpdateLoadingProgress();
        }
    }

    void FadeOutLoading()
    {
        LoadingProgress.fillAmount = 1;
        LoadingFadeIn = false;
        // The start is pushed half a second ahead, so the clamp keeps Progress at 0 and the full
        // bar stays visible first; with a duration of 1 and fixed time 10, alpha stays 1 until
        // 10.5 and reaches 0.5 at 11.0.
        LoadingFadeStart = Time.fixedTime + 0.5f;
        LoadingFading = true;
        enabled = true;
    }

    void LoadingFadeProgress()
    {
        // Clamped to 0..1 so the equality test below hits exactly 1 once the duration has passed.
        float Progress = Mathf.Clamp((Time.fixedTime - LoadingFadeStart)/ FadeInLoadingElementsDuration, 0f, 1f);
        if (LoadingFadeIn)
        {
            LoadingElements.alpha = Progress;
        }
        else
        {
            LoadingElements.alpha = 1 - Progress;
        }
        if (Progress == 1)
        {
            LoadingFading = false;
            if (LoadingFadeIn)
            {
                BeginLoad();
            }
            else
            {
                if (Tutorial)
                {
                    TutorialControlInput.StartPlayButtonFadeIn();
                }
                else
                {
                    FinishActivation();
                }
                // After fade-out nothing more needs a fixed update; after fade-in, LoadingFading
                // being false switches FixedUpdate to progress polling.
                enabled = false;
            }
        }
    }

    void UpdateLoadingProgress()
    {
        if(LoadingOperation != null)
        {
            LoadingProgress.fillAmount = LoadingOperation.progress;
        }
    }

    public void SceneStarted(UnityAction Finish)
    {
        FadeOutLoading();
        // Finish is only stored here and runs later in FinishActivation.
        FinishActionHolder = Finish;
    }

    public void FinishLoading()
    {
        Persist.CurrentLoader = null;
        Persist.SceneLoad = null;

        if(HelperFinishAction != null)
        {
            HelperFinishAction.Invoke();
        }

        if(TutorialControlInput != null)
        {
            // DestroyImmediate removes the tutorial object at once, before this object's deferred
            // Destroy.
            DestroyImmediate(TutorialControlInput.gameObject);
        }

        Destroy(gameObject);
    }

    void SceneLoaded()
    {
        // These are turned off before the merge, which moves them into the loaded scene alongside
        // that scene's own objects.
        LoadingSceneAudioListener.enabled = false;
        LoadingSceneEventSystem.enabled = false;

        LoadedScene = SceneManager.GetSceneByName(Persist.SceneLoad.SceneName);
        // MergeScenes moves every object of the loading scene, this one included, into the loaded
        // scene and unloads the loading scene.
        SceneManager.MergeScenes(CurrentScene, LoadedScene);
    }

    public void ActivateSceneFromTutorial()
    {
        if(TutorialControlInput != null)
        {
            TutorialControlInput.StartTutorialElementsFadeaway();
        }
        // Starts a fallback that finishes activation after 3 seconds if nothing else has.
        StartCoroutine(SceneBackupActivator());
    }

    public void FinishActivation()
    {
        if(FinishActionHolder != null)
        {
            FinishActionHolder.Invoke();
        }

        // The closing transition ends by calling FinishLoading, which destroys this loader.
        TransitionControl.TransitionFinishAction = FinishLoading;
        BackgroundHolder.SetActive(false);
        CameraControl.enabled = false;
        if(TutorialControlInput != null)
        {
            TutorialControlInput.gameObject.SetActive(false);
        }
        if(TransitionControl.ColorFade)
        {
            TransitionControl.StartTransition(false);
        }
        else
        {
            TransitionControl.StartTransition(true, 0.25f);
        }
        // Marks activation as done so the fallback coroutine does not run it a second time.
        FinishActionsStarted = true;
    }

    IEnumerator SceneBackupActivator()
    {
        yield return new WaitForSeconds(3.0f);
        if (!FinishActionsStarted)
        {
            FinishActivation();
        }
    }
}
