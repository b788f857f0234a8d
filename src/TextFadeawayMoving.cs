/*
 * Slides a text block up by one height of MoveHelper, and then or on its own fades the text out
 * and runs FinishAction. InitiateMove and InitiateFade set the start times and flags that
 * FixedUpdate reads in unscaled time. A move started with WithFade begins the fade when the slide
 * ends. TurnOff cuts both short and snaps to the end of the slide.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TextFadeawayMoving : MonoBehaviour
{
    public Text MainText;
    public RectTransform MoveHelper;

    public float FadeAwayDuration = 0.5f;
    public float FadeAwayDelay = 0.25f;
    public float MoveDuration = 0.25f;
    public UnityAction FinishAction;

    private float FadeAwayStart;
    private Color TextColor;
    private bool StartFade;

    private Vector2 TargetPosition;
    private Vector2 StartPosition;
    private float MoveStart;
    private bool StartMove;
    private bool ImmediateFade;

    public void InitiateFade()
    {
        if (MainText == null)
        {
            MainText = GetComponent<Text>();
        }

        TextColor = MainText.color;
        FadeAwayStart = Time.unscaledTime;
        StartFade = true;
    }

    public void InitiateMove(bool WithFade)
    {
        StartPosition = MoveHelper.position;
        // The rect's height is scaled by the canvas's x scale to get a world distance: a height of
        // 40 at scale 0.5 moves the block 20 units.
        TargetPosition = StartPosition + new Vector2(0f, MoveHelper.rect.height * Persist.PlaygroundCanvas.transform.localScale.x);
        MoveStart = Time.unscaledTime;
        StartMove = true;

        if (WithFade)
        {
            ImmediateFade = true;
        }
        else
        {
            ImmediateFade = false;
        }
    }

    private void FixedUpdate()
    {
        float TimeDifference;

        if (StartMove)
        {
            TimeDifference = Time.unscaledTime - MoveStart;

            if (TimeDifference > MoveDuration)
            {
                MoveHelper.position = TargetPosition;
                StartMove = false;

                if (ImmediateFade)
                {
                    // The fade's delay counts from here, the end of the slide, not from
                    // InitiateMove.
                    InitiateFade();
                }
            }
            else
            {
                MoveHelper.position = Vector3.Lerp(StartPosition, TargetPosition, TimeDifference / MoveDuration);
            }
        }


        if (StartFade)
        {
            TimeDifference = Time.unscaledTime - FadeAwayStart;
            if (TimeDifference >= FadeAwayDelay)
            {
                TimeDifference -= FadeAwayDelay;

                // Once FadeAwayDelay plus FadeAwayDuration has passed (0.75 s with the defaults),
                // FinishAction runs before the object is deactivated.
                if (TimeDifference > FadeAwayDuration)
                {
                    FinishAction.Invoke();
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

    public void TurnOff()
    {
        StartFade = false;
        StartMove = false;
        MoveHelper.position = TargetPosition;
        TextColor.a = 0f;
        MainText.color = TextColor;
        gameObject.SetActive(false);
        // The callback is cleared, so a cut-short fade does not run it.
        FinishAction = null;
    }
}
