/*
 * Opens and closes the shortcuts window. On open it pauses the game mode named by GameMode unless
 * time is already stopped, and on close it resumes only in that case. Update runs only while the
 * window is active, so releasing F1 or Escape closes an open window.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShortcutsWindowControl : MonoBehaviour
{
    public string GameMode;
    bool PausedInitially;

    public void OpenShortcutsWindow()
    {
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlayOneShot(7);
        }
        

        gameObject.SetActive(true);

        // A time scale of zero is taken to mean the game was already paused, so closing will not
        // resume it.
        if (Time.timeScale == 0)
        {
            PausedInitially = true;
        }
        else
        {
            PausedInitially = false;
            // GameMode must match "Pocket", "Magnet" or "Spin" exactly; any other value pauses
            // nothing.
            if (GameMode == "Pocket") { Persist.PocketGameplay.PauseGame(); }
            if (GameMode == "Magnet") { Persist.MagnetGameplay.PauseGame(); }
            if (GameMode == "Spin") { Persist.SpinGameplay.PauseGame(); }
        }

        
    }

    public void CloseShortcutsWindow()
    {
        if (PausedInitially == false)
        {
            if (GameMode == "Pocket") { Persist.PocketGameplay.ResumeGame(false); }
            if (GameMode == "Spin") { Persist.SpinGameplay.ResumeGame(); }
            if (GameMode == "Magnet") { Persist.MagnetGameplay.ResumeGame(); }
        }


        // Cleared so the next open starts fresh.
        PausedInitially = false;

        if (Persist.Sound != null)
        {
            Persist.Sound.AudioPlayOneShot(7);
        }
        
        gameObject.SetActive(false);
        
    }

    private void Update()
    {
        if(Input.GetKeyUp(KeyCode.F1) == true || Input.GetKeyUp(KeyCode.Escape) == true)
        {
            CloseShortcutsWindow();
        }
    }

}
