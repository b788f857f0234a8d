/*
 * Tunes URP render quality from measured frame times and writes a diagnostics readout into a Text
 * element. Collect resets MSAA to 8 and render scale to 1, sets the VSync count, and turns on a
 * helper GameObject whose collector component calls GraphicsOptimizationRepeater every frame. Once
 * CurrentCollect has passed, one FrameTiming sample is added per frame. At 60 samples,
 * OptimizeGraphics filters and averages them, then either lowers one quality setting and samples
 * again, or finishes, runs the completion callback, hides the helper and saves settings.
 * Diagnostics mode uses the same sample list and helper object, and starting one mode switches the
 * other off.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class GraphicsOptimization
{
    public UnityAction CompletionAction { get; set; }
    public Rect HolderResolution { get; set; }
    public bool SettingsLoaded { get; set; } = false;
    public bool ForceOptimization { get; set; } = false;
    public int OptimizationCycles;
    public float OptimizationStep;
    public Text FPS;

    private List<FrameTiming> FrameDataCollection = new List<FrameTiming>();
    private int OptimizationAttempts;
    /// <summary>
    /// Number of samples per measuring stage. FilteredAverageFrameTimes drops the first five, so
    /// this must stay above five.
    /// </summary>
    private int OptimizationStageFrameCount = 60;

    private long LastOptimizationCheck;
    private bool OptimizationFinished;
    private bool DiagnosticsDataDisplayStarted;
    /// <summary>
    /// Unscaled time after which sampling begins. Collect can set it one second ahead.
    /// </summary>
    private float CurrentCollect;
    private GameObject Repeater;

    public void AdjustOrthographicSize(Vector3[] Bounds, Camera PrimaryCamera)
    {
        bool InBounds;

        // Viewport limit derived from the holder's aspect ratio. At 16:9 (1.7778) this is 1.0625 -
        // 0.4444 * 0.14931 ≈ 0.9961, and at an aspect of 2.2222 it is exactly 1.0625.
        float Threshold = 1.0625f - (2.2222223f - Persist.GraphicsOptimizationInput.HolderResolution.width / Persist.GraphicsOptimizationInput.HolderResolution.height) * 0.14931f; //Ratio between two best detected results

        // Each pass grows the camera by 0.05 until every bound's viewport x and y magnitude is
        // within the threshold, giving up after 61 passes (at most +3.05).
        for (int i = 0; i <= 60; i++)
        {
            InBounds = true;
            for (int j = 0; j < Bounds.Length; j++)
            {
                Vector3 BoundInViewport = PrimaryCamera.WorldToViewportPoint(Bounds[j]);

                if (Mathf.Abs(BoundInViewport.x) > Threshold || Mathf.Abs(BoundInViewport.y) > Threshold)
                {
                    InBounds = false;
                    break;
                }
            }

            if (!InBounds)
            {
                PrimaryCamera.orthographicSize += 0.05f;
            }
            else
            {
                break;
            }
        }
    }
    public void GraphicsOptimizationRepeater()
    {
        if (DiagnosticsDataDisplayStarted)
        {
            DiagnosticsDataDisplay();
        }

        // Once optimization has finished, only the diagnostics branch above still runs each frame.
        if (!OptimizationFinished && Time.unscaledTime > CurrentCollect)
        {
            CollectData();
        }
    }
    private void CollectData()
    {
        var DataContainer = new FrameTiming[1];
        FrameTimingManager.CaptureFrameTimings();
        FrameTimingManager.GetLatestTimings(1, DataContainer);
        FrameDataCollection.Add(DataContainer[0]);

        if (FrameDataCollection.Count >= OptimizationStageFrameCount)
        {
            OptimizeGraphics();
        }
    }
    private void OptimizeGraphics()
    {
        double[] Stats = FilteredAverageFrameTimes();

        // Uses the slower of the GPU and CPU averages, in milliseconds, because that one limits
        // the frame.
        double FrameTime = Math.Round(Math.Max(Stats[0], Stats[1]), 2);
        int VSyncCount = QualitySettings.vSyncCount;

        FPS.text = FPS.text + "\nFrames: " + FrameDataCollection.Count.ToString() + " GPU: " + Math.Round(Stats[0], 2).ToString() + " CPU: " + Math.Round(Stats[1], 2).ToString();

        FrameDataCollection = new List<FrameTiming>();
        // The budget is 17 ms per VSync interval: 17 at VSync 1, 34 at VSync 2. At VSync 0 the
        // budget is 0, so any positive frame time counts as too slow.
        if (FrameTime > 17 * VSyncCount)
        {
            if (ReduceGraphicsLoad())
            {
                // Sampling restarts on the next frame with no one-second delay, because the
                // reduced settings have no startup zeros to skip.
                CurrentCollect = Time.unscaledTime;
                return;
            }
            else
            {
                // At VSync 1 with nothing left to lower, a forced run restarts at VSync 2 with
                // full quality. The method returns whatever Collect reports.
                if (VSyncCount == 1)
                {
                    ForceOptimization = true;
                    Collect(2);
                    return;
                }
            }
        }
        // Reached when frames fit the budget, or when nothing is left to lower at any VSync count
        // other than 1.
        OptimizationFinished = true;
        ForceOptimization = false;

        StopOptimization();

        Persist.Settings.SaveSettings();
    }
    private bool ReduceGraphicsLoad()
    {
        // Lowers one thing per call: first MSAA to 1, then render scale by 0.1 while it is above
        // 0.7. Starting from 1 this gives four reductions: MSAA, then 0.9, 0.8 and 0.7. Rounding
        // keeps the last step at 0.7, so the comparison then stops it.
        if (UniversalRenderPipeline.asset.msaaSampleCount > 1)
        {
            UniversalRenderPipeline.asset.msaaSampleCount = 1;
            return true;
        }

        if (UniversalRenderPipeline.asset.renderScale > 0.7f)
        {
            UniversalRenderPipeline.asset.renderScale = (float)Math.Round(UniversalRenderPipeline.asset.renderScale - 0.1f, 2);
            return true;
        }

        return false;
    }
    private void StopOptimization() //should be only used by the graphics optimization function, not outside of it
    {
        if (CompletionAction != null)
        {
            // The callback fires once and is cleared, so a later run calls it only if it is set
            // again.
            CompletionAction();
            CompletionAction = null;
        }

        // Unity's object test is false for a destroyed helper as well as for a missing one.
        if (Repeater)
        {
            Repeater.SetActive(false);
        }
    }
    /// <summary>
    /// Returns {GPU, CPU} averages. It mutates FrameDataCollection by dropping the first five
    /// samples, then removes every sample where either time exceeds its mean plus two population
    /// standard deviations, and averages what is left. With 60 samples, 55 are measured. Only slow
    /// outliers are removed.
    /// </summary>
    private double[] FilteredAverageFrameTimes()
    {
        double[] Timings = new double[2];
        double[] Averages = new double[2];
        double[] StDs = new double[2];

        FrameDataCollection.RemoveRange(0, 5); //Sometimes timings returned are 0, so the first few values must be excluded to produce a valid result, testing was done using 1-min window

        for (int i = 0; i < FrameDataCollection.Count; i++)
        {
            FrameTiming Data = FrameDataCollection[i];

            Timings[0] = Timings[0] + Data.gpuFrameTime;
            Timings[1] = Timings[1] + Data.cpuFrameTime;
        }

        Averages[0] = Timings[0] / FrameDataCollection.Count;
        Averages[1] = Timings[1] / FrameDataCollection.Count;

        Timings[0] = 0;
        Timings[1] = 0;

        for (int i = 0; i < FrameDataCollection.Count; i++)
        {
            FrameTiming Data = FrameDataCollection[i];
            Timings[0] = Timings[0] + Math.Pow(Data.gpuFrameTime - Averages[0], 2);
            Timings[1] = Timings[1] + Math.Pow(Data.cpuFrameTime - Averages[1], 2);
        }
        StDs[0] = Math.Sqrt(Timings[0] / FrameDataCollection.Count);
        StDs[1] = Math.Sqrt(Timings[1] / FrameDataCollection.Count);

        // Walks backwards so that RemoveAt does not shift indices not yet visited.
        for (int i = FrameDataCollection.Count - 1; i >= 0; i--)
        {
            if (FrameDataCollection[i].gpuFrameTime > Averages[0] + 2 * StDs[0] || FrameDataCollection[i].cpuFrameTime > Averages[1] + 2 * StDs[1])
            {
                FrameDataCollection.RemoveAt(i);
            }
        }

        Timings[0] = 0;
        Timings[1] = 0;

        for (int i = 0; i < FrameDataCollection.Count; i++)
        {
            FrameTiming Data = FrameDataCollection[i];

            Timings[0] = Timings[0] + Data.gpuFrameTime;
            Timings[1] = Timings[1] + Data.cpuFrameTime;
        }

        Averages[0] = Timings[0] / FrameDataCollection.Count;
        Averages[1] = Timings[1] / FrameDataCollection.Count;

        return Averages;
    }
    /// <summary>
    /// Toggles the readout. Setting OptimizationFinished stops any running optimization, so the
    /// helper only drives the display.
    /// </summary>
    public void StartDiagnosticsDataDisplay()
    {
        if (!DiagnosticsDataDisplayStarted)
        {
            FPS.gameObject.SetActive(true);
            DiagnosticsDataDisplayStarted = true;
            OptimizationFinished = true;
            FrameDataCollection = new List<FrameTiming>();

            if (Repeater)
            {
                Repeater.SetActive(true);
            }
            else
            {
                Repeater = new GameObject();
                Repeater.name = "OptimizationRepeater";
                Repeater.AddComponent<GraphicsOptimizationDataCollector>();
            }
        }
        else
        {
            FPS.gameObject.SetActive(false);
            DiagnosticsDataDisplayStarted = false;

            if (Repeater)
            {
                Repeater.SetActive(false);
            }
        }
    }
    private void DiagnosticsDataDisplay()
    {
        double CPUFrameTimeSum = 0;
        double GPUFrameTimeSum = 0;

        // For example, a delta of 0.016667 s shows "FPS: 60.0".
        FPS.text = "FPS: " + Math.Round(1 / Time.unscaledDeltaTime, 1).ToString();

        FrameTiming[] Timings = new FrameTiming[1];
        FrameTimingManager.CaptureFrameTimings();
        FrameTimingManager.GetLatestTimings(1, Timings);

        FrameDataCollection.Add(Timings[0]);

        // Keeps a rolling window of the latest 1000 samples. The averages are recomputed over the
        // whole window every frame.
        if (FrameDataCollection.Count > 1000)
        {
            FrameDataCollection.RemoveAt(0);
        }

        for (int i = 0; i < FrameDataCollection.Count; i++)
        {
            CPUFrameTimeSum += FrameDataCollection[i].cpuFrameTime;
            GPUFrameTimeSum += FrameDataCollection[i].gpuFrameTime;
        }

        if (FPS)
        {
            FPS.text = FPS.text + "\nCPU Frame Time: " + Math.Round(CPUFrameTimeSum / FrameDataCollection.Count, 2).ToString() + "\nGPU Frame Time: " + Math.Round(GPUFrameTimeSum / FrameDataCollection.Count, 2).ToString();
        }
    }
    /// <summary>
    /// Starts a sampling run only when settings are not yet loaded or optimization is forced, and
    /// LoadSettings returns false. It returns true only when a run was started.
    /// </summary>
    public bool Collect(int VSyncTarget)
    {
        if (!SettingsLoaded || ForceOptimization)
        {
            if (Persist.Settings.LoadSettings(ForceOptimization))
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        DiagnosticsDataDisplayStarted = false;

        FrameDataCollection = new List<FrameTiming>();
        FPS.text = "VSync Target: " + VSyncTarget.ToString();
        OptimizationFinished = false;
        QualitySettings.vSyncCount = VSyncTarget;
        // Every run starts from the highest quality, and ReduceGraphicsLoad steps down from there.
        UniversalRenderPipeline.asset.msaaSampleCount = 8;
        UniversalRenderPipeline.asset.renderScale = 1;
        CurrentCollect = Time.unscaledTime;

        if (!ForceOptimization)
        {
            CurrentCollect++; //First few entries are almost always 0, so delay first poll to get valid data sooner
        }

        if (Repeater)
        {
            Repeater.SetActive(true);
        }
        else
        {
            Repeater = new GameObject();
            Repeater.name = "OptimizationRepeater";
            Repeater.AddComponent<GraphicsOptimizationDataCollector>();
        }

        return true;
    }
    /// <summary>
    /// Forcing skips the SettingsLoaded check and restarts measurement at VSync 1.
    /// </summary>
    public void TriggerForcedOptimization()
    {
        ForceOptimization = true;
        Collect(1);
    }
}
