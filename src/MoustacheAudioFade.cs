/*
 * Fades a set of AudioSources linearly in or out over a duration measured in unscaled time, so a
 * zero time scale does not stall it. InitiateFade records each source's starting volume and
 * enables the component, and Update ramps the volumes every frame. Once the duration has passed,
 * the component disables itself. OnDisable then restores the recorded volumes and, after a
 * fade-out, stops the sources, all before the finish callback runs. PauseFade and ResumeFade shift
 * the start time so the elapsed time survives a pause.
 */
using UnityEngine;
using UnityEngine.Events;

public class MoustacheAudioFade : MonoBehaviour
{
	public AudioSource[] Audio;

	private UnityAction FinishAction;
	private bool FadeIn;
	private float[] OriginalVolumeLevel;
	private float FadeStart;
	private float FadeDuration;
	private bool Fading;
	private float ProgressHolder;

	public void InitiateFade(float DurationInput, bool FadeInInput, UnityAction FinishActionInput)
	{
		FadeDuration = DurationInput;
		FadeIn = FadeInInput;

		// Audio must keep this length until the fade ends, as Update and OnDisable index both
		// arrays together.
		OriginalVolumeLevel = new float[Audio.Length];

		for(int i = 0; i <= OriginalVolumeLevel.Length - 1; i++)
		{
			OriginalVolumeLevel[i] = Audio[i].volume;
			if (FadeIn)
			{
				Audio[i].volume = 0;
			}
		}

		FadeStart = Time.unscaledTime;
		FinishAction = FinishActionInput;
		enabled = true;
		Fading = true;
	}

	void Update()
    {
		if (!Fading)
			return;
		float PassedTime= Time.unscaledTime - FadeStart;
		if (PassedTime < FadeDuration)
		{
			for (int i = 0; i <= Audio.Length - 1; i++)
			{
				if (!FadeIn)
				{
					// Linear ramp: with an original volume of 0.8, a 2 s duration and 0.5 s
					// passed, a fade-out gives 0.8 × 0.75 = 0.6 and a fade-in gives 0.8 × 0.25 =
					// 0.2.
					Audio[i].volume = OriginalVolumeLevel[i] * (1 - (PassedTime / FadeDuration));
				}
				else
				{
					Audio[i].volume = OriginalVolumeLevel[i] * (PassedTime / FadeDuration);
				}
			}
		}
		else
		{
			// Disabling runs OnDisable at once, which puts back the recorded volumes the last ramp
			// frame may not have reached. The callback is cleared afterwards so it fires only once
			// per fade.
			enabled = false;
			if(FinishAction != null)
				FinishAction();
			FinishAction = null;
		}
    }
	
	private void OnDisable()
	{
		Fading = false;
		if (OriginalVolumeLevel == null)
			return;
		for (int i = 0; i <= OriginalVolumeLevel.Length - 1; i++)
		{
			Audio[i].volume = OriginalVolumeLevel[i];
			if (!FadeIn)
			{
				Audio[i].Stop();
			}
		}
	}

	void InitiateForAnimation(float Duration, int Type)
	{
		bool FadeInHolder;
		// Type 1 selects a fade-in and any other value a fade-out, both with no finish callback.
		if (Type == 1)
		{
			FadeInHolder = true;
		}
		else
		{
			FadeInHolder = false;
		}
		InitiateFade(Duration, FadeInHolder, null);
		enabled = true;
	}
	public void PauseFade()
	{
		Fading = false;
		// Update idles while Fading is false, but the component stays enabled and keeps the
		// elapsed time.
		ProgressHolder =  Time.unscaledTime - FadeStart;
	}
	public void ResumeFade()
	{
		Fading = true;
		// Backdating the start by the stored elapsed time resumes the ramp where it stopped:
		// paused at 1.5 s and resumed at time 10, FadeStart becomes 8.5.
		FadeStart =  Time.unscaledTime - ProgressHolder;
	}
}
