/*
 * Provides small hooks for a menu animation: showing or hiding a pressed-state image, playing a
 * one-shot sound when Persist.Sound exists, running a one-time finish callback, prompting the
 * privacy and terms nudge, and starting the gallery shooter's material load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class AnimatedMenuHelper : MonoBehaviour
{
    public MainMenuStart MainMenuStartInput;
    public UnityAction FinishAction { get; set; }

    private void TriggerExtensionSound()
    {
        if(Persist.Sound != null)
        {
            Persist.Sound.AudioPlayOneShot(13, 0.2f);
        }
    }

    public void TriggerPressedState(Image PressedStateImage)
    {
        PressedStateImage.enabled = true;
    }

    public void TurnOffPressedState(Image PressedStateImage)
    {
        PressedStateImage.enabled = false;
    }

    private void FinishActionExecute()
    {
        if(FinishAction != null)
        {
            FinishAction();
            // Clearing the callback after the call makes each assigned callback run at most once.
            FinishAction = null;
        }
    }

    private void MainMenuLoadedActionsTrigger()
    {
        MainMenuStartInput.PrivacyPolicyAndTermsOfUseNudge();
    }

    private void AnimationFinishShooterMaterialLoad()
    {
        StartCoroutine(ShooterMaterialFunctions.LoadShooterMaterial(MainMenuStartInput.GalleryShooter.ShooterRenderer, null));
    }
}
