using System;
using System.Collections.Generic;
using UnityEngine;

// ======================================================================================================================
//|| Persist.cs ||

// Holds the references that live across the scripts and scenes: the controls of the loaded playground, the menu
// elements shared by all scenes, the persistent audio players, settings and the loaded game data.
// ======================================================================================================================

public static class Persist
{
    // Loading.
    public static LoadingScreenInitial InitialLoader;
    public static LoadingScreenControl CurrentLoader;
    public static SceneLoader SceneLoad;
    public static Exception ExceptionHolder;

    // Persistent components.
    public static MoustacheSettingsControl Settings;
    public static GraphicsOptimization GraphicsOptimizationInput;
    public static MoustacheMusicControl Music;
    public static MoustacheAudioSourceControl Sound;
    public static MoustachePhysicsAudioControl PhysicsAudio;

    // Game data.
    public static List<ShooterMaterial> ShooterMaterials;
    public static List<MagnetPack> MagnetPacks;

    // Shared scene elements.
    public static Canvas PlaygroundCanvas;
    public static CurrencyWindowControl CurrencyWindow;
    public static ShooterUnlockNotification UnlockNotification;
    public static ShooterContactPointControl ShooterContactPoint;

    // Pocket.
    public static PocketGameplayControl PocketGameplay;
    public static PocketRotationControl PocketRotationDome;
    public static PocketPlaycircleControl PocketPlaycircle;
    public static List<PocketMarble> PocketMarbleCollection;

    // Magnet.
    public static MagnetGameplayControl MagnetGameplay;
    public static MagnetRotationControl MagnetRotationDome;
    public static MagnetPlaycircleControl MagnetPlaycircle;
    public static List<MagnetMarble> MagnetMarbleCollection;

    // Spin.
    public static SpinGameplayControl SpinGameplay;
    public static SpinRotationControl SpinRotationDome;
    public static SpinPlaycircleControl SpinPlaycircle;
    public static List<SpinMarble> SpinMarbleCollection;
}
