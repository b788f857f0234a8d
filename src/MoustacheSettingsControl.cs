using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.Universal;

// Keeps the settings the options change (volumes, vSync, MSAA, render scale, resolution and full
// screen) in the settings file, one "Name<tab>Value" line each, separate from PlayerPrefs.
public class MoustacheSettingsControl
{
    public AudioMixer OverallMixer;

    string SettingsPath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, "settings");
        }
    }

    // Returns true when a settings file was found, so no graphics optimisation is needed. A forced
    // optimisation passes Force and gets false, so it runs and saves its own result. The saved
    // values are applied once; a later scene asking again keeps the values in use.
    public bool LoadSettings(bool Force)
    {
        if (Force || !File.Exists(SettingsPath))
        {
            return false;
        }
        if (!Persist.GraphicsOptimizationInput.SettingsLoaded)
        {
            int Width = Screen.width;
            int Height = Screen.height;
            bool FullScreen = Screen.fullScreen;
            foreach (string Line in File.ReadAllLines(SettingsPath))
            {
                string[] Entry = Line.Split('\t');
                switch (Entry[0])
                {
                    case "MusicVolume":
                    case "SFXVolume":
                        OverallMixer.SetFloat(Entry[0], float.Parse(Entry[1], CultureInfo.InvariantCulture));
                        break;
                    case "VSync":
                        QualitySettings.vSyncCount = int.Parse(Entry[1], CultureInfo.InvariantCulture);
                        break;
                    case "MSAA":
                        UniversalRenderPipeline.asset.msaaSampleCount = int.Parse(Entry[1], CultureInfo.InvariantCulture);
                        break;
                    case "RenderScale":
                        UniversalRenderPipeline.asset.renderScale = float.Parse(Entry[1], CultureInfo.InvariantCulture);
                        break;
                    case "Width":
                        Width = int.Parse(Entry[1], CultureInfo.InvariantCulture);
                        break;
                    case "Height":
                        Height = int.Parse(Entry[1], CultureInfo.InvariantCulture);
                        break;
                    case "FullScreen":
                        FullScreen = Entry[1] == "1";
                        break;
                }
            }
            Screen.SetResolution(Width, Height, FullScreen);
            Persist.GraphicsOptimizationInput.SettingsLoaded = true;
        }
        return true;
    }

    public void SaveSettings()
    {
        float MusicVolume;
        float SFXVolume;
        OverallMixer.GetFloat("MusicVolume", out MusicVolume);
        OverallMixer.GetFloat("SFXVolume", out SFXVolume);
        File.WriteAllLines(SettingsPath, new string[]
        {
            "MusicVolume\t" + MusicVolume.ToString(CultureInfo.InvariantCulture),
            "SFXVolume\t" + SFXVolume.ToString(CultureInfo.InvariantCulture),
            "VSync\t" + QualitySettings.vSyncCount.ToString(CultureInfo.InvariantCulture),
            "MSAA\t" + UniversalRenderPipeline.asset.msaaSampleCount.ToString(CultureInfo.InvariantCulture),
            "RenderScale\t" + UniversalRenderPipeline.asset.renderScale.ToString(CultureInfo.InvariantCulture),
            "Width\t" + Screen.width.ToString(CultureInfo.InvariantCulture),
            "Height\t" + Screen.height.ToString(CultureInfo.InvariantCulture),
            "FullScreen\t" + (Screen.fullScreen ? "1" : "0")
        });
    }
}
