/*
 * Bundles what one scene load request needs: the scene name, the load mode, a tutorial flag and
 * one string parameter.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Analytics;

public class SceneLoader
{
    public string SceneName { get; set; }
    /// <summary>
    /// Single closes the open scenes before loading, and Additive loads the new scene alongside
    /// them.
    /// </summary>
    public LoadSceneMode LoadingMode { get; set; }
    public bool Tutorial { get; set; }
    public string SceneParameter { get; set; }
}
