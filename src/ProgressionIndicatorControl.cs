/*
 * Shows a row of step icons with a filler bar for a mode's progress, and swaps between an outcome
 * panel and a helper panel. PopulateProgressionIndicator picks the step count and starts
 * Addressables loads of thumbnail sprites. SetProgressionIndicators then sizes the filler and
 * tints the steps, and it records the progress value that TriggerFlashing compares against the
 * value saved at populate time. A triggered flash is run frame by frame in Update.
 * SwitchProgressionIndicator toggles the panels by hand, and once it has run, TriggerFlashing does
 * nothing until the next populate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System;

public class ProgressionIndicatorControl : MonoBehaviour
{
	public Image[] Steps;
	public Image Filler;
	/// <summary>
	/// Assigned from outside; Update, TriggerFlashing's timeline and SwitchProgressionIndicator use
	/// it without a null check, so it must be set before flashing or switching.
	/// </summary>
	public CanvasGroup OutcomeElementCanvasGroup { get; set; }
	public CanvasGroup HelperCanvasGroup;
	/// <summary>
	/// Handles are kept so the sprites can be released later; handles still loading stay here until
	/// a later release call finds them done.
	/// </summary>
	private List<AsyncOperationHandle<Sprite>> ThumbnailAsyncOperationHandles = new List<AsyncOperationHandle<Sprite>>();
	private int ProgressionSteps;
	/// <summary>
	/// Seconds of unscaled time before the flash timeline starts fading anything.
	/// </summary>
	private float FlashingDelay = 0.5f;
	private float InitialProgressHolder;
	private float CurrentProgressHolder;
	private bool SwitchDone;
	private bool Flashing;
	private float FlashingTime;
	/// <summary>
	/// Mode and pack of the last populate, starting as an empty mode with no pack; a repeat with
	/// the same pair keeps the loaded thumbnails.
	/// </summary>
	private KeyValuePair<string, MagnetPack> PreviousPopulate = new KeyValuePair<string, MagnetPack>("", null);
	public void PopulateProgressionIndicator(string GameModeInput, MagnetPack MagnetPackInput, float InitialProgressHolderInput)
	{
		// These resets run even when the pair repeats, so each populate re-arms flashing for a new
		// progress comparison.
		InitialProgressHolder = InitialProgressHolderInput;
		HelperCanvasGroup.gameObject.SetActive(false);
		SwitchDone = false;
		if (PreviousPopulate.Key == GameModeInput && PreviousPopulate.Value == MagnetPackInput)
		{
			return;
		}
		ReleaseAsyncOperationHandles();
		if (GameModeInput == "Arcade")
		{
			ProgressionSteps = 4;
			StartCoroutine(LoadShooterThumbnails(new string[]{"Z66Z1","08WIJ","25WYT","V1C6O"}));
		}
		if (GameModeInput == "Spin")
		{
			ProgressionSteps = 4;
			StartCoroutine(LoadShooterThumbnails(new string[]{"ZLVXV","OEA4A","R9CLI","E18TN"}));
		}
		// A pack overrides any mode branch above and sets one step; a pack ID with no match loads
		// nothing.
		if (MagnetPackInput != null)
		{
			ProgressionSteps = 1;
			if (MagnetPackInput.PackID == "4VFJO")
			{
				StartCoroutine(LoadShooterThumbnails(new string[]{"ILT89"}));
			}
			if (MagnetPackInput.PackID == "4TL5S")
			{
				StartCoroutine(LoadShooterThumbnails(new string[]{"HK7LE"}));
			}
			if (MagnetPackInput.PackID == "KI47J")
			{
				StartCoroutine(LoadShooterThumbnails(new string[]{"UYQWP"}));
			}
			if (MagnetPackInput.PackID == "XXK3A")
			{
				StartCoroutine(LoadShooterThumbnails(new string[]{"6TZNT"}));
			}
		}
		PreviousPopulate = new KeyValuePair<string, MagnetPack>(GameModeInput, MagnetPackInput);
	}
	/// <summary>
	/// The flash timeline, with the 0.5 s delay: the outcome fades out over 0.5–1.5 s, the helper
	/// fades in over 1.5–2.5 s, and both hold. The helper fades out over 6.5–7.5 s, the outcome
	/// fades back in over 7.5–8.5 s, and then the helper is hidden.
	/// </summary>
	private void Update()
	{
		if (Flashing)
		{
			FlashingTime += Time.unscaledDeltaTime;
			if (FlashingTime >= FlashingDelay && FlashingTime < FlashingDelay + 1f)
			{
				OutcomeElementCanvasGroup.alpha = 1f - Mathf.Clamp((FlashingTime - FlashingDelay) / 1f, 0f, 1f);
			}
			if (FlashingTime >= FlashingDelay + 1f && FlashingTime < FlashingDelay + 2f)
			{
				HelperCanvasGroup.alpha = Mathf.Clamp((FlashingTime - (FlashingDelay + 1f)) / 1f, 0f, 1f);
			}
			// Snaps both alphas to their end values in case the per-frame steps skipped past the
			// exact ends of the fades.
			if (FlashingTime > FlashingDelay + 2f && FlashingTime < FlashingDelay + 3.6f)
			{
				if (HelperCanvasGroup.alpha < 1f)
				{
					HelperCanvasGroup.alpha = 1f;
				}
				if (OutcomeElementCanvasGroup.alpha > 0f)
				{
					OutcomeElementCanvasGroup.alpha = 0f;
				}
			}
			if (FlashingTime >= FlashingDelay + 6f && FlashingTime < FlashingDelay + 7f)
			{
				HelperCanvasGroup.alpha = 1f - Mathf.Clamp((FlashingTime - (FlashingDelay + 6f)) / 1f, 0f, 1f);
			}
			if (FlashingTime >= FlashingDelay + 7f && FlashingTime < FlashingDelay + 8f)
			{
				OutcomeElementCanvasGroup.alpha = Mathf.Clamp((FlashingTime - (FlashingDelay + 7f)) / 1f, 0f, 1f);
			}
			if (FlashingTime >= FlashingDelay + 8f)
			{
				Flashing = false;
				OutcomeElementCanvasGroup.alpha = 1f;
				HelperCanvasGroup.gameObject.SetActive(false);
			}
		}	
	}
	private IEnumerator LoadShooterThumbnails(string[] ShooterIDs)
	{
		// This call's own handles: the shared list may still hold earlier handles that are loading.
		List<AsyncOperationHandle<Sprite>> Handles = new List<AsyncOperationHandle<Sprite>>();
		for (int i = 0; i < ShooterIDs.Length; i++)
		{
			Handles.Add(Addressables.LoadAssetAsync<Sprite>(ShooterIDs[i] + "_thumbnail"));
		}
		ThumbnailAsyncOperationHandles.AddRange(Handles);
		// Each loaded handle is awaited in step order, and a step is shown only if its sprite
		// loaded; steps past ProgressionSteps are hidden at once. Index i into Handles assumes the
		// ID count equals ProgressionSteps.
		for (int i = 0; i < Steps.Length; i++)
		{
			if (i < ProgressionSteps)
			{
				yield return Handles[i];
				if (Handles[i].Status == AsyncOperationStatus.Succeeded)
				{
					Steps[i].gameObject.SetActive(true);
					Steps[i].sprite = Handles[i].Result;
				}
			}
			else
			{
				Steps[i].gameObject.SetActive(false);
			}
		}
	}
	public void CleanUpProgressionIndicator(bool ExitingInput)
	{
		try
		{
			// When not exiting, the thumbnails are kept so a repeat populate of the same pair can
			// reuse them.
			if (ExitingInput == true)
			{
				ReleaseAsyncOperationHandles();
			}
			Flashing = false;
			if (OutcomeElementCanvasGroup != null)
			{
				OutcomeElementCanvasGroup.alpha = 1f;
			}
			if (HelperCanvasGroup != null)
			{
				HelperCanvasGroup.alpha = 0f;
			}
		}
		catch (Exception e)
		{
			Debug.Log(e.ToString());
		}
	}
	private void ReleaseAsyncOperationHandles()
	{
		if (ThumbnailAsyncOperationHandles.Count > 0)
		{
			// Walks backwards so RemoveAt does not shift entries not yet visited.
			for (int i = ThumbnailAsyncOperationHandles.Count - 1; i >= 0; i--)
			{
				if (ThumbnailAsyncOperationHandles[i].IsDone)
				{
					Addressables.Release(ThumbnailAsyncOperationHandles[i]);
					ThumbnailAsyncOperationHandles.RemoveAt(i);
				}
			}
		}
	}
	/// <summary>
	/// The width is whole steps times (85 + connector) plus a fraction of one connector. With 4
	/// steps and progress 0.6: ratio 0.25, connector (515 − 255) / 4 = 65, base 0.5, and the
	/// fraction is 0.4. The width is 2 × 150 + 65 × 0.4 = 326.
	/// </summary>
	private void SetFillerSize(float ProgressValue)
	{
		float StepRatio = 1f / ProgressionSteps;
		float BaseValue = Mathf.FloorToInt(ProgressValue/StepRatio)*StepRatio;
		float DiffValue = (ProgressValue-BaseValue)/StepRatio;
		float ConnectorValue = (515f - 85f*(ProgressionSteps-1))/ProgressionSteps;
		Filler.rectTransform.sizeDelta = new Vector2((BaseValue / StepRatio) * (85f + ConnectorValue) + ConnectorValue * DiffValue, 20f);
	}
	public void SetProgressionIndicators(float ProgressInput)
	{
		SetFillerSize(ProgressInput);
		for (int i = 0; i < ProgressionSteps; i++)
		{
			// A step counts as reached once progress hits its share; with 4 steps, step 2 needs at
			// least 0.5.
			if (ProgressInput >= (1f / ProgressionSteps) * (i + 1))
			{
				Steps[i].color = Color.white;
				Steps[i].transform.GetChild(0).gameObject.SetActive(false);				
			}
			else
			{
				Steps[i].color = new UnityEngine.Color(0.75f, 0.75f, 0.75f, 1f);
				Steps[i].transform.GetChild(0).gameObject.SetActive(true);
			}
		}
		CurrentProgressHolder = ProgressInput;
	}
	public void TriggerFlashing()
	{
		// Flashes only if progress changed since populate and the user has not switched panels by
		// hand.
		if (InitialProgressHolder != CurrentProgressHolder && SwitchDone == false)
		{
			FlashingTime = 0;
			Flashing = true;
			HelperCanvasGroup.alpha = 0;
			HelperCanvasGroup.gameObject.SetActive(true);
		}
	}
	public void SwitchProgressionIndicator()
	{
		// Cutting a flash short keeps whichever panel is more visible. If the outcome alpha is
		// still above 0.03 it is deactivated here, so the toggle below turns it back on; otherwise
		// the toggle shows the helper.
		if (Flashing)
		{
			Flashing = false;
			if (OutcomeElementCanvasGroup.alpha > 0.03f)
			{
				OutcomeElementCanvasGroup.gameObject.SetActive(false);
			}
		}
		SwitchDone = true;
		OutcomeElementCanvasGroup.alpha = 1f;
		HelperCanvasGroup.alpha = 1f;
		if (OutcomeElementCanvasGroup.gameObject.activeSelf)
		{
			OutcomeElementCanvasGroup.gameObject.SetActive(false);
			HelperCanvasGroup.gameObject.SetActive(true);
		} else 
		{
			OutcomeElementCanvasGroup.gameObject.SetActive(true);
			HelperCanvasGroup.gameObject.SetActive(false);
		}
	}
}
