// Set-up of the first scene (build index 0): the initial loader, its transition, camera and loading bar.
using UnityEngine;

public static class FirstScene
{
    public static void Setup()
    {
        GameObject root = new GameObject("LoadingScreenInitial");
        LoadingScreenInitial loader = root.AddComponent<LoadingScreenInitial>();
        loader.FadeInLoadingElementsDuration = 0.5f;
        loader.LoadingElements = root.AddComponent<CanvasGroup>();
        loader.TransitionControl = new GameObject("Transition").AddComponent<SceneTransitionControl>();
        loader.TransitionControl.TransitionDuration = 0.5f;
        loader.CameraControl = new GameObject("LoaderCamera").AddComponent<Camera>();
    }
}
