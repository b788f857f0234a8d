// Set-up of the "LoadingSceneTutorial" scene: the loading screen with its how-to-play demo.
using UnityEngine;

public static class LoadingSceneTutorial
{
    public static void Setup()
    {
        GameObject root = new GameObject("LoadingScreen");
        LoadingScreenControl loader = root.AddComponent<LoadingScreenControl>();
        loader.FadeInLoadingElementsDuration = 0.5f;
        loader.LoadingElements = root.AddComponent<CanvasGroup>();
        loader.TransitionControl = new GameObject("Transition").AddComponent<SceneTransitionControl>();
        loader.TransitionControl.TransitionDuration = 0.5f;
        loader.CameraControl = new GameObject("LoaderCamera").AddComponent<Camera>();
        loader.TutorialControlInput = new GameObject("Tutorial").AddComponent<TutorialControl>();
        loader.TutorialControlInput.gameObject.SetActive(false);
    }
}
