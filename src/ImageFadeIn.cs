/*
 * Fades an Image from transparent to opaque white over a duration measured in unscaled time. The
 * component disables its own Update once the fade is done.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageFadeIn : MonoBehaviour
{
    public Image FadeInImage;
    private float Duration;

    private float FadeInStart;

    public void StartFadeIn(float DurationInput)
    {
        FadeInImage.color = new Color(0, 0, 0, 0);
        FadeInStart = Time.unscaledTime;
        Duration = DurationInput;

        FadeInImage.enabled = true;
        enabled = true;
    }

    private void Update()
    {
        // For example, with Duration 2, alpha is 0.5 one second in. The clamp holds it at 1
        // afterwards, so the check below ends the fade.
        float Alpha = Mathf.Clamp((Time.unscaledTime - FadeInStart) / Duration, 0, 1);

        FadeInImage.color = new Color(1, 1, 1, Alpha);

        if (Alpha == 1)
        {
            enabled = false;
        }
    }

    public void DisableFadeIn()
    {
        FadeInImage.enabled = false;
        enabled = false;
    }
}
