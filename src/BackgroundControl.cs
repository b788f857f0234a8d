using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

// Handles background transition effect.
public class BackgroundControl : MonoBehaviour
{
    // Main Screen
    public Material BackgroundMaterial; // Main material for the background effect.
    public RectTransform ImageRectTransform;
    public CanvasGroup TransitionElementsOverall; // Holds elements that are revealed with animation.
    public CanvasGroup TransitionElementsWithoutTitle;
    public RectTransform OutcomeFlagsRectTransform;

    private Vector2 CurrentDimensions; // Holds current values of scale on X and Y axis.
    private float TransitionDuration; // Store transition duration.
    private float TransitionStart; // Store starting time for game screen transition.
    private bool TransitionIn; // Store transition direction.
    public bool Transitioning { get; set; } // Is transition initiated?
    private bool SecondTransitionStage;
    private bool RegularTransition; // Is regular transition taking place?

    // Outcome (end of game) Screen
    private Vector2 OutcomeTransitionDimensions;
    private float OutcomeTransitionTargetWidth;
    private float OutcomeTransitionStart; // Store starting time for outcome screen transition.
    private float OutcomeTransitionDurationStage1 = 0.5f;
    private float OutcomeTransitionDurationStage2 = 0.5f;
    private float OutcomeTransitionDurationStage3 = 0.5f;
    private bool OutcomeTransitionStage1;
    private bool OutcomeTransitionStage2;
    private bool OutcomeTransitionStage3;
    private bool ExtensionSoundPlayed;
    public UnityAction OutcomeTransitionStage1FinishAction { get; set; }
    public bool InitiateSoundSkip { get; set; }
    public UnityAction FinishAction { get; set; }

    // Resets values of the background material as well.
    private void OnDisable()
    {
        // Disabling the component does not restore the material, so its values are reset here.
        // TransitionInitiate later reads _Width and _Height back as the size to animate to.
        BackgroundMaterial.SetFloat("_Width", 0.5f);
        BackgroundMaterial.SetFloat("_Height", 0.5f);
        BackgroundMaterial.SetTextureOffset("_MainTex", Vector2.zero);
    }

    /* Initiates Transition Effect.
     * Transition Direction In: If True, will hide the screen. If False, will show the screen.
     * Duration: Accepts transition duration as an input.
     * FinishActionInput: Stores the function to be called after transition is finished.
     */
    public void TransitionInitiate(bool TransitionInInput, float Duration, UnityAction FinishActionInput)
    {
        // Timing uses unscaled time, so the transition still runs while Time.timeScale is zero.
        TransitionStart = Time.unscaledTime;
        TransitionIn = TransitionInInput;
        // The current size is read before the zeroing below, because it is the target the
        // background grows back to or shrinks from. A show started while a transition still runs
        // keeps the size read before, as the material is then part way.
        if (!Transitioning || !TransitionIn)
        {
            CurrentDimensions = new Vector2(BackgroundMaterial.GetFloat("_Width"), BackgroundMaterial.GetFloat("_Height"));
        }
        Transitioning = true;
        TransitionDuration = Duration;
        // A new transition starts at its first stage, even when the previous one was in its second.
        SecondTransitionStage = false;

        // If the transition goes in. Set the current values to 0 and 0 (In case the call is made before the previous transition has fully finished).
        if (TransitionIn)
        {
            BackgroundMaterial.SetFloat("_Width", 0);
            BackgroundMaterial.SetFloat("_Height", 0);
            TransitionElementsOverall.alpha = 0;
        }

        RegularTransition = true;
        FinishAction = FinishActionInput;

        // InitiateSoundSkip mutes only this one call and is cleared here. It is also cleared when
        // no sound player exists.
        if (Persist.Sound != null && !InitiateSoundSkip)
        {
            Persist.Sound.AudioPlayOneShot(9);
        }
        else
        {
            InitiateSoundSkip = false;
        }

    }

    // Initiates Outcome Transition Process.
    public void OutcomeTransitionInitiate(Vector2 OutcomeTransitionDimensionsInput, UnityAction FinishActionInput)
    {
        // x is the starting height and y the final height. The texture offset is kept at height
        // minus y, so it reaches zero when the height reaches y. For example, x 0.2 and y 0.8
        // start the offset at -0.6.
        OutcomeTransitionDimensions = OutcomeTransitionDimensionsInput;
        // The current width becomes the target for stage 1 before the width is set to zero.
        OutcomeTransitionTargetWidth = BackgroundMaterial.GetFloat("_Width");
        OutcomeTransitionStart = Time.unscaledTime;
        Transitioning = true;
        // The flags bar keeps a height of 235 and grows from zero to 1104 wide during stage 1.
        OutcomeFlagsRectTransform.sizeDelta = new Vector2(0, 235);

        BackgroundMaterial.SetFloat("_Width", 0);
        BackgroundMaterial.SetFloat("_Height", OutcomeTransitionDimensions.x);
        BackgroundMaterial.SetTextureOffset("_MainTex", new Vector2(0, -OutcomeTransitionDimensions.y + OutcomeTransitionDimensions.x));
        TransitionElementsWithoutTitle.alpha = 0;
        TransitionElementsOverall.alpha = 1;

        // With this false, Update runs OutcomeTransitionUpdate instead of the regular transition.
        RegularTransition = false;

        OutcomeTransitionStage2 = false;
        OutcomeTransitionStage3 = false;
        OutcomeTransitionStage1 = true;
        TransitionIn = true;

        FinishAction = FinishActionInput;
        OutcomeTransitionStage1FinishAction = null;
    }


    void Update()
    {
        if (Transitioning)
        {
            // Selects the appropriate update function based on the selected transition.
            if (RegularTransition)
            {
                RegularTransitionUpdate();
            }
            else
            {
                OutcomeTransitionUpdate();
            }
        }
    }

    void RegularTransitionUpdate() // Update function for regular transition.
    {
        // Each of the two stages lasts half the duration. A duration of 1 gives two stages of 0.5
        // s. Clamping makes the exact t == 1 test pass once the stage time is over.
        float t = Mathf.Clamp(((Time.unscaledTime - TransitionStart) / (TransitionDuration / 2)), 0f, 1f);

        // This transition is done in two stages.
        if (TransitionIn)
        {
            if (!SecondTransitionStage)
            {
                Vector2 Lerped = Vector2.Lerp(new Vector2(0, 0), CurrentDimensions, t); // Interpolate between the current width and height values.
                BackgroundMaterial.SetFloat("_Width", Lerped.x);
                BackgroundMaterial.SetFloat("_Height", Lerped.y);
                if (t == 1)
                {
                    SecondTransitionStage = true;
                    // Resetting the start time makes t for the second stage begin again at 0.
                    TransitionStart = Time.unscaledTime;
                }
            }
            else
            {
                TransitionElementsOverall.alpha = t;
                if (t == 1)
                {
                    FinishTransition();
                }
            }
        }
        else
        {
            // Hiding runs in reverse order: the elements fade out first, then the background
            // shrinks.
            if (!SecondTransitionStage)
            {
                TransitionElementsOverall.alpha = 1 - t;
                if (t == 1)
                {
                    SecondTransitionStage = true;
                    TransitionStart = Time.unscaledTime;
                }
            }
            else
            {
                Vector2 Lerped = Vector2.Lerp(CurrentDimensions, new Vector2(0, 0), t);
                BackgroundMaterial.SetFloat("_Width", Lerped.x);
                BackgroundMaterial.SetFloat("_Height", Lerped.y);
                if (t == 1)
                {
                    FinishTransition();
                }
            }
        }

    }

    void OutcomeTransitionUpdate() // Update function for the outcome transition.
    {
        // This is negative while a start time set in the future has not yet come, and the clamp
        // holds t at 0 during that wait.
        float CurrentTime = Time.unscaledTime - OutcomeTransitionStart;
        float t;

        if (OutcomeTransitionStage1)
        {
            t = Mathf.Clamp((CurrentTime / OutcomeTransitionDurationStage1), 0f, 1f);
            float Lerped = Mathf.Lerp(0, OutcomeTransitionTargetWidth, t);
            BackgroundMaterial.SetFloat("_Width", Lerped);

            OutcomeFlagsRectTransform.sizeDelta = Vector2.Lerp(new Vector2(0, 235), new Vector2(1104, 235), t);

            if (t == 1)
            {
                OutcomeTransitionStage1 = false;
                OutcomeTransitionStage2 = true;
                // Stage 2 begins 1.5 s after stage 1 ends. The return stops stage 2 from using
                // this frame's elapsed time.
                OutcomeTransitionStart = Time.unscaledTime + 1.5f;
                return;
            }
        }

        if (OutcomeTransitionStage2)
        {
            // Once the wait has passed, a stage 1 finish action pauses the animation and runs
            // once. StartOutcomeTransitionStage2 later resumes it. On the resumed pass the action
            // is null, so the sound plays just once.
            if (CurrentTime > 0 && !ExtensionSoundPlayed)
            {
                if (OutcomeTransitionStage1FinishAction != null)
                {
                    Transitioning = false;
                    OutcomeTransitionStage1FinishAction();
                    OutcomeTransitionStage1FinishAction = null;
                    return;
                }
                else
                {
                    ExtensionSoundPlayed = true;

                    if (Persist.Sound != null)
                    {
                        Persist.Sound.AudioPlayOneShot(13);
                    }

                }
            }


            t = Mathf.Clamp((CurrentTime / OutcomeTransitionDurationStage2), 0f, 1f);
            float Lerped = Mathf.Lerp(OutcomeTransitionDimensions.x, OutcomeTransitionDimensions.y, t);
            BackgroundMaterial.SetFloat("_Height", Lerped);
            BackgroundMaterial.SetTextureOffset("_MainTex", new Vector2(0, -OutcomeTransitionDimensions.y + Lerped));

            if (t == 1)
            {
                OutcomeTransitionStage2 = false;
                OutcomeTransitionStage3 = true;
                // Stage 3 waits 0.5 s. Zeroing CurrentTime stops stage 3 from using stage 2's
                // elapsed time in this same frame.
                OutcomeTransitionStart = Time.unscaledTime + 0.5f;
                CurrentTime = 0;
            }
        }

        if (OutcomeTransitionStage3)
        {
            t = Mathf.Clamp((CurrentTime / OutcomeTransitionDurationStage3), 0f, 1f);
            TransitionElementsWithoutTitle.alpha = t;
            if (t == 1)
            {
                FinishTransition();
            }
        }

    }

    // Start outcome transition stage 2 externally.
    public void StartOutcomeTransitionStage2(float TransitionPeriod)
    {
        Transitioning = true;
        // A positive period delays stage 2 by that many seconds of unscaled time.
        OutcomeTransitionStart = Time.unscaledTime + TransitionPeriod;
    }

    private void FinishTransition()
    {
        // All state is cleared before FinishAction runs, so the action can start a new transition
        // without it being reset afterwards.
        Transitioning = false;
        SecondTransitionStage = false;
        OutcomeTransitionStage1 = false;
        OutcomeTransitionStage2 = false;
        OutcomeTransitionStage3 = false;
        ExtensionSoundPlayed = false;

        // Trigger the assigned finish action.
        if (FinishAction != null)
        {
            FinishAction();
        }


    }
}
