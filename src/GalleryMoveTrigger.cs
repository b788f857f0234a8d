/*
 * Gates tap pushes on the gallery shooter. StartActivation turns pushing off and restarts a timer.
 * FixedUpdate turns pushing on and shows the pen once the delay has passed and the rigidbody
 * sleeps. Clicks are then forwarded to GalleryControl.TriggerGalleryMove. A saved flag keeps the
 * tap cue showing only until the first push.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GalleryMoveTrigger : MonoBehaviour, IPointerClickHandler
{
    public GalleryControl GalleryControlInput;
    private float ActivationStart;
    private float ActivationDelay;
    public bool PusherEnabled { get; set; }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (PusherEnabled)
        {
            GalleryControlInput.TriggerGalleryMove(eventData);
            // The first push sets the cue to state 2 and saves the flag at once, so later
            // activations never show the cue again.
            if (PlayerPrefs.GetInt("TapCueShown", 0) == 0)
            {
                GalleryControlInput.TapCueAnimator.SetInteger("State", 2);
                PlayerPrefs.SetInt("TapCueShown", 1);
                PlayerPrefs.Save();
            }
        }
    }

    public void StartActivation(float ActivationDelayInput)
    {
        PusherEnabled = false;
        ActivationStart = Time.fixedTime;
        ActivationDelay = ActivationDelayInput;
        this.enabled = true;
    }

    private void FixedUpdate()
    {
        if (!PusherEnabled)
        {
            // The delay is measured in fixed time and checked only while pushing is off.
            // Activation also waits for the rigidbody to sleep, so a moving shooter stays locked
            // past the delay.
            if(Time.fixedTime - ActivationStart > ActivationDelay)
            {
                if (GalleryControlInput.ShooterRigidbody.IsSleeping())
                {
                    if (PlayerPrefs.GetInt("TapCueShown", 0) == 0)
                    {
                        GalleryControlInput.TapCueAnimator.SetInteger("State", 1);
                    }
                    PusherEnabled = true;
                    GalleryControlInput.GalleryShooterPen.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Turning the component off stops FixedUpdate. PusherEnabled is left as it was.
    /// </summary>
    public void DeactiveDetector()
    {
        GalleryControlInput.GalleryShooterPen.SetActive(false);
        GalleryControlInput.TapCueAnimator.SetInteger("State", 0);
        this.enabled = false;
    }
}
