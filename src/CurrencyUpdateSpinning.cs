/*
 * Animates a Text value counting from what it currently shows to a new target over UpdateDuration
 * seconds, using the component's enabled flag as the "count running" switch so Update only does
 * work during a count. UpdateScore starts a count from the value currently on screen, so a new
 * target set mid-count carries on from the part-way number. InstantUpdateScore and ResetScore stop
 * any count and write the text directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyUpdateSpinning : MonoBehaviour // Handles the spinning animation for each currency.
{
    // UI ELements
    public Text ValueText;

    // Control variables
    public float UpdateDuration = 0.5f;
    /// <summary>
    /// Any other value is passed to Math.Round as a number of decimal digits, e.g. precision 1
    /// shows 12.46 as 12.5.
    /// </summary>
    public int FloatValuePrecision = -1; // -1 signifies a normal display of the currency value without any float precision.
    /// <summary>
    /// Prefix added in front of every displayed value, including the "0" written by ResetScore.
    /// </summary>
    public string AdditionalSignFront;
    private float UpdateStart;
    private float StartingValue;
    private float FinalValue;
    private float CurrentValue;

    void Start()
    {
        if (ValueText == null)
        {
            ValueText = GetComponent<Text>();
        }
    }

    private void Update()
    {
        // Unscaled time keeps the count moving while Time.timeScale is 0.
        float AnimationTimePassed = Time.unscaledTime - UpdateStart;

        // Once the duration has passed, the text snaps to the exact final value and the component
        // disables itself. With UpdateDuration 0, this happens on the first frame.
        if (AnimationTimePassed >= UpdateDuration)
        {
            enabled = false;
            CurrentValue = FinalValue;

            if (FloatValuePrecision == -1)
            {
                ValueText.text = AdditionalSignFront + Mathf.FloorToInt(FinalValue).ToString();
            }
            else
            {
                ValueText.text = AdditionalSignFront + System.Math.Round(FinalValue, FloatValuePrecision).ToString();
            }

            return;
        }

        // Progressively update the text display for animation.
        CurrentValue = Mathf.Lerp(StartingValue, FinalValue, AnimationTimePassed / UpdateDuration);

        if (FloatValuePrecision == -1)
        {
            // Flooring means 9.99 shows as 9, so the last integer only appears in the finishing
            // branch above.
            ValueText.text = AdditionalSignFront + Mathf.FloorToInt(CurrentValue).ToString();
        }
        else
        {
            ValueText.text = AdditionalSignFront + System.Math.Round(CurrentValue, FloatValuePrecision).ToString();
        }

    }

    // Initiate value counting process via a new value that needs portraying.
    public bool UpdateScore(float NewFinalValue)
    {
        FinalValue = NewFinalValue;
        // Starting from CurrentValue rather than the previous FinalValue makes an interrupted
        // count continue from the number on screen.
        StartingValue = CurrentValue;
        UpdateStart = Time.unscaledTime;
        enabled = true;

        // Did the value increase?
        if (NewFinalValue > CurrentValue)
        {
            // True only for a rise over the shown value, so an equal or lower target returns
            // false. CurrencyWindowControl uses this result to decide whether to play its sound.
            return true;
        }
        else
        {
            return false;
        }
    }

    public void InstantUpdateScore(float NewFinalValue)
    {
        // Disabling first stops a running count from overwriting the text on the next frame.
        enabled = false;
        CurrentValue = NewFinalValue;
        FinalValue = NewFinalValue;

        if (FloatValuePrecision == -1)
        {
            ValueText.text = AdditionalSignFront + Mathf.FloorToInt(FinalValue).ToString();
        }
        else
        {
            ValueText.text = AdditionalSignFront + System.Math.Round(FinalValue, FloatValuePrecision).ToString();
        }

    }

    public void ResetScore()
    {
        // FinalValue is left as is, so the next UpdateScore counts up from 0.
        CurrentValue = 0;
        ValueText.text = AdditionalSignFront + "0";
        enabled = false;
    }
}
