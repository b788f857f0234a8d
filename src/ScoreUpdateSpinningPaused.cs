/*
 * Counts a UI Text up from 0 to a target value over UpdateDuration seconds, after Delay seconds.
 * It uses unscaled time, so the count runs even when time scale is zero. UpdateScore and
 * UpdateScoreCustom reset the display and enable the component. On the first frame after the
 * delay, Update reveals the label and text, plays sound 7, and schedules looping sound 15. Update
 * then eases the displayed number. When the time is up it writes the exact final value, stops the
 * sound, disables itself and calls FinishAction. InstantFinish jumps straight to that end state
 * but skips FinishAction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class ScoreUpdateSpinningPaused : MonoBehaviour
{
    /// <summary>
    /// Seconds spent counting, measured after Delay.
    /// </summary>
    public float UpdateDuration = 0.5f;
    public Text ScoreText;
    public Text ScoreLabel;
    /// <summary>
    /// Text put before every displayed number.
    /// </summary>
    public string AdditionalSignFront;
    public float Delay;
    /// <summary>
    /// -1 shows the floored integer; any other value is the digit count passed to Math.Round, which
    /// rounds halves to even and throws outside 0–15.
    /// </summary>
    public int FloatScorePrecision = -1;
    /// <summary>
    /// Called once when counting runs to the end in Update; InstantFinish does not call it.
    /// </summary>
    public UnityAction FinishAction;

    /// <summary>
    /// Unscaled time at which the current count was started.
    /// </summary>
    float UpdateStart;
    float StartingValue;
    float FinalValue;
    float CurrentValue;

    /// <summary>
    /// True from the reveal until the looping sound has been started at LoopStart.
    /// </summary>
    bool LoopSound;
    float LoopStart;

    void Start ()
    {
        if (ScoreText == null)
        {
            ScoreText = GetComponent <Text> ();
        }
    }

    void Update ()	
    {
        // Seconds since the count was armed, unaffected by pause or time scale.
        float Timer = Time.unscaledTime - UpdateStart;
        if (LoopSound)
        {
            if (LoopStart < Time.unscaledTime)
            {
                Persist.Sound.AudioPlayLoop (15);
                LoopSound = false;
            }
        }
        if (Timer > Delay)
        {
            if (ScoreLabel != null)
            {
                // A disabled label doubles as the "not yet revealed" marker; with no ScoreLabel
                // there is no reveal, no sound 7 and no loop.
                if (ScoreLabel.enabled == false)
                {
                    ScoreLabel.enabled = true;
                    ScoreText.enabled = true;
                    if (Persist.Sound != null)
                    {
                        Persist.Sound.AudioPlay (7);
                    }
                    // A zero target skips the counting loop, leaving only the reveal sound; without
                    // a sound object there is no loop either.
                    if (FinalValue > 0 && Persist.Sound != null)
                    {
                        LoopSound = true;
                        // The loop starts 0.15 s before sound 7 ends. For example, a 1.0 s clip
                        // starts the loop 0.85 s after the reveal.
                        LoopStart = Time.unscaledTime + Persist.Sound.Clips[7].Clip.length - 0.15f;
                    }
                }
            }
            // From here Timer measures the counting time only.
            Timer -= Delay;
            if (Timer >= UpdateDuration)
            {
                enabled = false;
                if (FloatScorePrecision == -1)
                {
                    ScoreText.text = AdditionalSignFront + Mathf.FloorToInt (FinalValue).ToString ();
                }
                else
                {
                    ScoreText.text = AdditionalSignFront + Math.Round (FinalValue, FloatScorePrecision).ToString ();
                }
                StopLoopSound ();
                if (FinishAction != null)
                {
                    FinishAction.Invoke ();
                }
            }
            else
            {
                // Linear progress. For example, with a target of 200, a duration of 0.5 s and 0.2
                // s elapsed, the ratio is 0.4 and the display reads 80.
                CurrentValue = Mathf.Lerp (StartingValue, FinalValue, Timer / UpdateDuration);
                if (FloatScorePrecision == -1)
                {
                    ScoreText.text = AdditionalSignFront + Mathf.FloorToInt (CurrentValue).ToString ();
                }
                else
                {
                    ScoreText.text = AdditionalSignFront + Math.Round (CurrentValue, FloatScorePrecision).ToString ();
                }
            }
        }
    }

    /// <summary>
    /// Ends the count at once, showing the final value and both texts, and stops any sound.
    /// </summary>
    public void InstantFinish ()
    {
        enabled = false;
        if (FloatScorePrecision == -1)
        {
            ScoreText.text = AdditionalSignFront + Mathf.FloorToInt (FinalValue).ToString ();
        }
        else
        {
            ScoreText.text = AdditionalSignFront + Math.Round (FinalValue, FloatScorePrecision).ToString ();
        }
        if (ScoreLabel != null)
        {
            ScoreLabel.enabled = true;
        }
        ScoreText.enabled = true;
        StopLoopSound ();
    }

    void StopLoopSound ()
    {
        if (Persist.Sound != null)
        {
            Persist.Sound.AudioStop ();
        }
    }

    /// <summary>
    /// Restarts from 0 with the target as the only change; Delay, UpdateDuration and FinishAction
    /// keep their previous values. The text stays empty until the count runs.
    /// </summary>
    public void UpdateScore (float NewFinalValue)
    {
        CurrentValue = 0;
        ScoreText.text = "";
        FinalValue = NewFinalValue;
        StartingValue = CurrentValue;
        UpdateStart = Time.unscaledTime;
        LoopSound = false;
        enabled = true;
    }

    /// <summary>
    /// Unlike the overload below, this one clears any earlier FinishAction.
    /// </summary>
    public void UpdateScoreCustom (float NewFinalValue, float DelayInput, float DurationInput)
    {
        CurrentValue = 0;
        ScoreText.text = "";
        UpdateDuration = DurationInput;
        Delay = DelayInput;
        FinalValue = NewFinalValue;
        StartingValue = CurrentValue;
        UpdateStart = Time.unscaledTime;
        LoopSound = false;
        enabled = true;
        FinishAction = null;
    }

    public void UpdateScoreCustom (float NewFinalValue, float DelayInput, float DurationInput, UnityAction FinishActionInput)
    {
        CurrentValue = 0;
        ScoreText.text = "";
        UpdateDuration = DurationInput;
        Delay = DelayInput;
        FinalValue = NewFinalValue;
        StartingValue = CurrentValue;
        UpdateStart = Time.unscaledTime;
        FinishAction = FinishActionInput;
        LoopSound = false;
        enabled = true;
    }

    /// <summary>
    /// Shows the prefix and "0" and stops counting; it does not stop a playing sound.
    /// </summary>
    public void ResetScore ()
    {
        CurrentValue = 0;
        ScoreText.text = AdditionalSignFront + "0";
        enabled = false;
    }
}
