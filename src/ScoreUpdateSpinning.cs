/*
 * Rolls a numeric label from its shown value to a new target over UpdateDuration of unscaled time.
 * The component enables itself to animate and disables itself when done. A precision of -1 prints
 * a floored integer, and any other value rounds to that many decimals.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScoreUpdateSpinning : MonoBehaviour
{
	public Text ScoreText;
	public string AdditionalSignFront;
	public float UpdateDuration = 0.5f;
	public int FloatScorePrecision = -1;
	private float UpdateStart;
	private float StartingValue;
	private float FinalValue;
	private float CurrentValue;
	private void Start()
	{
		if (ScoreText == null)
		{
			ScoreText=GetComponent<Text>();
		}
	}
	private void FixedUpdate()
	{
		// Unscaled time keeps the roll moving while the game's time scale is changed.
		float DeltaValue = Time.unscaledTime - UpdateStart;
		if (DeltaValue >= UpdateDuration)
		{
			enabled = false;
			// The next roll starts from the final value that is now shown.
			CurrentValue = FinalValue;
			if (FloatScorePrecision == -1)
			{
				ScoreText.text = AdditionalSignFront + Mathf.FloorToInt(FinalValue).ToString();
			}
			else
			{	
				ScoreText.text = AdditionalSignFront + Math.Round(FinalValue, FloatScorePrecision).ToString();
			}
		}
		else
		{
			// For example, rolling from 100 to 200 over 0.5 s shows 150 at 0.25 s.
			CurrentValue = Mathf.Lerp(StartingValue, FinalValue, DeltaValue / UpdateDuration);
			if (FloatScorePrecision == -1)
			{
				ScoreText.text = AdditionalSignFront + Mathf.FloorToInt(CurrentValue).ToString();
			}
			else
			{	
				ScoreText.text = AdditionalSignFront + Math.Round(CurrentValue, FloatScorePrecision).ToString();
			}
		}
	}
	public void UpdateScore(float NewFinalValue)
	{
		FinalValue = NewFinalValue;
		// Starting from the shown value lets an interrupted roll continue smoothly toward the new
		// target.
		StartingValue = CurrentValue;
		UpdateStart = Time.unscaledTime;
		enabled = true;
	}
	public void InstantUpdateScore(float NewFinalValue)
	{
		enabled = false;
		CurrentValue = NewFinalValue;
		FinalValue = NewFinalValue;
		if (FloatScorePrecision == -1)
		{
			ScoreText.text = AdditionalSignFront + Mathf.FloorToInt(FinalValue).ToString();
		}
		else
		{	
			ScoreText.text = AdditionalSignFront + Math.Round(FinalValue, FloatScorePrecision).ToString();
		}
	}
	public void ResetScore()
	{
		// FinalValue is left as is, but the next UpdateScore rolls from 0.
		CurrentValue = 0;
		ScoreText.text = AdditionalSignFront + "0";
		enabled = false;
	}
}
