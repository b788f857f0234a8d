/*
 * Fades a Text's alpha from 1 to 0 after a delay, measured in unscaled time, then deactivates its
 * GameObject. Initiate starts the fade and falls back to this object's own Text.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TextFadeaway : MonoBehaviour
{
    public Text MainText;
    public float FadeAwayDuration = 0.5f;
    public float FadeAwayDelay = 0.25f;

    private float FadeAwayStart;
    private Color TextColor;
    private bool StartFade;

    public void Initiate()
    {
        if (MainText == null)
        {
            MainText = GetComponent<Text>();
        }

        TextColor = MainText.color;
        FadeAwayStart = Time.unscaledTime;
        StartFade = true;
        gameObject.SetActive(true);
    }

    private void FixedUpdate()
    {
        float TimeDifference;

        if (StartFade)
        {
            TimeDifference = Time.unscaledTime - FadeAwayStart;
            // With the defaults, at 0.5 s elapsed the fade is halfway (alpha 0.5), and after 0.75
            // s the object is hidden.
            if (TimeDifference >= FadeAwayDelay)
            {
                TimeDifference -= FadeAwayDelay;

                if (TimeDifference > FadeAwayDuration)
                {
                    gameObject.SetActive(false);
                    StartFade = false;
                }
                else
                {
                    TextColor.a = Mathf.Lerp(1f, 0f, TimeDifference / FadeAwayDuration);
                }

                MainText.color = TextColor;
            }
        }
    }
}
