/*
 * Runs the first loading screen. It starts the cloud save platform, fades the loading elements in,
 * then waits for progress file retrieval before loading "MainMenu" additively. The bar eases
 * toward a target that begins at ProgressHolder and fills the remaining range with load progress.
 * Once the bar is full and SceneStarted has disabled the camera, the elements fade out and the
 * closing transition starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class LoadingScreenInitial : MonoBehaviour
{
    //holder of progress
    public float ProgressHolder { get; set; } = 0.2f;
    private float AchievedProgress { get; set; }

    //the core loading element
    public Image LoadingProgress;
    public SceneTransitionControl TransitionControl;
    public GameObject Background;
    public Camera CameraControl;
    public CanvasGroup LoadingElements;
    public Transform Helper;
    public float FadeInLoadingElementsDuration;

    private Scene LoadedScene;
    private Scene CurrentScene;


    private AsyncOperation LoadingOperation;

    private float LoadingFadeStart;
    private bool LoadingFading;
    private bool LoadingFadeIn;

    void Start()
    {
        CloudSaveHelperFunctions.InitiatePlatform();
        MainMenuStartLoad();
    }

    void MainMenuStartLoad()
    {
        Persist.InitialLoader = this;
        CurrentScene = SceneManager.GetActiveScene();
        LoadingFadeStart = Time.fixedTime;
        LoadingElements.alpha = 0;
        LoadingFadeIn = true;
        LoadingFading = true;
    }

    void BeginLoad()
    {
        LoadingOperation = SceneManager.LoadSceneAsync("MainMenu", LoadSceneMode.Additive);
        // Snapshots the progress at load start so the scene load fills only what remains.
        AchievedProgress = ProgressHolder;
        LoadingOperation.completed += (a) =>
        {
            SceneLoaded();
        };
    }

    void FixedUpdate()
    {
        if (LoadingFading)
        {
            LoadingFadeProgress();
        }
        else
        {
            UpdateLoadingProgress();
        }
    }

    public void SceneStarted(UnityAction Finish)
    {
        CameraControl.enabled = false;
        // Disabling the camera also signals UpdateLoadingProgress that the fade-out may begin.
        TransitionControl.TransitionFinishAction = Finish;
    }

    void StartLoadingFadeOut()
    {
        LoadingFading = true;
        LoadingFadeStart = Time.fixedTime;
        LoadingFadeIn = false;
    }

    public void FinishLoading()
    {
        Persist.InitialLoader = null;
        Destroy(gameObject);
    }

    void SceneLoaded()
    {
        LoadedScene = SceneManager.GetSceneByName("MainMenu");
        SceneManager.MergeScenes(CurrentScene, LoadedScene);
    }

    void UpdateLoadingProgress()
    {
        if(LoadingOperation != null)
        {
            // With AchievedProgress 0.2 and load progress 0.5, the target is 0.2 + 0.8 × 0.5 =
            // 0.6.
            ProgressHolder = AchievedProgress + (1-AchievedProgress) * LoadingOperation.progress;
        }
        if(LoadingProgress.fillAmount < ProgressHolder && ProgressHolder > 0)
        {
            // The bar moves by at most 0.01 per fixed update and never passes the target, so a
            // full fill from 0 needs at least 100 calls.
            LoadingProgress.fillAmount = Mathf.Clamp(LoadingProgress.fillAmount + 0.01f, 0, ProgressHolder);
        }
        if(LoadingProgress.fillAmount == 1 && !CameraControl.enabled)
        {
            StartLoadingFadeOut();
        }
    }

    void LoadingFadeProgress()
    {
        float Progress = Mathf.Clamp((Time.fixedTime - LoadingFadeStart) / FadeInLoadingElementsDuration, 0f, 1f);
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
                // BeginLoad is handed over as a callback, so the scene load starts only when that
                // retrieval invokes it.
                CloudSaveHelperFunctions.StartProgressFileRetrieval(BeginLoad);
            }
            else
            {
                Background.SetActive(false);
                TransitionControl.StartTransition(true, 0.25f);
                Helper.SetParent(TransitionControl.TransitionHider.transform);
                enabled = false;
            }
        }
    }
}
