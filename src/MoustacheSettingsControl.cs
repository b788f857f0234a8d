using UnityEngine.Audio;

// Keeps the player's settings (skeleton: its behaviour comes with its own issue).
public class MoustacheSettingsControl
{
    public AudioMixer OverallMixer;

    public bool LoadSettings(bool Force)
    {
        return false;
    }

    public void SaveSettings()
    {
    }
}
