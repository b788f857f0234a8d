/*
 * Runs the end-of-level panel for the magnet mode: it pauses play, sizes the panel and the
 * background shader, and fills the progression indicator. On a solved level it grades stars,
 * records the result, pays currency rewards and unlocks achievements. When the cue balls run out,
 * it can offer up to two extra cue balls for gems; a purchase closes the panel and resumes play.
 * Control moves through background transition callbacks: the stage-1 finish action either shows a
 * prompt or starts stage 2. RewardPlayer fills CurrencyUpdates, and the transition callback fires
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MagnetOutcomeControl : MonoBehaviour
{
	public GameMenuControl GameMenu;
	public GameObject OutcomeWindow;
	public RectTransform OutcomeSelectionRectTransform;
	public Image[] OutcomeWindowStars;
	public GameObject NextLevelButton;
	public GameObject RewardButton;
	public CanvasGroup[] OutcomeFlags;
	public MagnetPlaygroundStart PlaygroundStart;
	public BackgroundControl BackgroundControlInput;
	public InputWindowControl InputWindow;
	public RectTransform OutcomeHelpersHolderRectTransform;
	public RectTransform CurrencyRewardsHolderRectTransform;
	public Text[] CurrencyRewardIndicators;
	public RectTransform Currency1RewardHolderRectTransform;
	public RectTransform Currency2RewardHolderRectTransform;
	public Text MagnetPackIndicator;
	public Text MagnetLevelIndicator;
	public ProgressionIndicatorControl ProgressionIndicator;

	private int CollectedRewardsInSession { get; set; }
	private MagnetPack CurrentMagnetPack;
	/// <summary>
	/// Set to null on every opening and rebuilt by RewardPlayer only when a reward is paid, so the
	/// transition callback animates only the currencies granted this time.
	/// </summary>
	private UnityEvent CurrencyUpdates;
	/// <summary>
	/// Counts extra cue balls bought during the current run. It limits the offer to two and changes
	/// victory rewards. Opening the panel does not reset it; only ResetRewardsCollected does.
	/// </summary>
	private int RewardsCollected = 0;
	/// <summary>
	/// Both flags are recomputed by FlagExtraCueBallsOptions on each opening, before the stage-1
	/// action is chosen.
	/// </summary>
	private bool CurrencyRewardPossible;
	private bool AdRewardPossible;

	/// <summary>
	/// Outcome is compared with "Solved" and "ShootersDepleted"; any other string takes the failure
	/// path without an extra-ball offer.
	/// </summary>
	public void OpenOutcomeWindow(string Outcome)
	{
		// Exit here if game is being closed but level has been completed.
		if ( GameMenu.Exiting )
			return;

		// Default panel size for a failure; the solved branch raises the height to 768 to make
		// room for stars and rewards.
		Vector2 OutcomeWindowDimensions = new Vector2(1104f, 483f);
		CurrencyUpdates = null;
		
		Persist.MagnetGameplay.PauseGame();
		
		OutcomeWindow.SetActive(true);
		// Stars, buttons and the solved flag are hidden first so nothing from an earlier opening
		// stays visible; CalculateResult shows the stars again.
		OutcomeWindowStars[0].transform.parent.gameObject.SetActive(false);
		NextLevelButton.gameObject.SetActive(false);
		RewardButton.gameObject.SetActive(false);
		OutcomeFlags[0].gameObject.SetActive(false);
		
		CurrentMagnetPack = MagnetModeSupportFunctions.LocateMagnetPack(PlaygroundStart.LoadedLevel.LevelPack);

		// The failure flag is the default target of the progression indicator; the solved branch
		// moves it to flag 0.
		OutcomeFlags[1].gameObject.SetActive(true);
		ProgressionIndicator.OutcomeElementCanvasGroup = OutcomeFlags[1];
		ProgressionIndicator.PopulateProgressionIndicator("Magnet", CurrentMagnetPack, MagnetModeSupportFunctions.GetMagnetPackProgress(CurrentMagnetPack));

		// Stops board rotation while the panel is up; CloseOutcomeWindow turns it back on.
		Persist.MagnetRotationDome.enabled = false;
		
		if ( Outcome == "Solved" )
		{
			OutcomeFlags[0].gameObject.SetActive(true);
			OutcomeFlags[1].gameObject.SetActive(false);
			ProgressionIndicator.OutcomeElementCanvasGroup = OutcomeFlags[0];
			OutcomeWindowDimensions.y = 768f;
			
			// CalculateResult runs first because it shows the stars; RecordResult also sets
			// NextLevel, which the button check below reads.
			RecordResult(CalculateResult());
			if ( Persist.Sound != null )
				Persist.Sound.AudioPlayOneShot(11);

		} else {
			// Allow the next level if this one was cleared before.
			if ( PlaygroundStart.LoadedLevel.ClearedBestResult > 0 )
				PlaygroundStart.NextLevel = MagnetModeSupportFunctions.GetNextLevel(PlaygroundStart.LoadedLevel);

			if ( Persist.Sound != null )
				Persist.Sound.AudioPlayOneShot(12);
		}

		// The button shows whenever NextLevel is set, either by RecordResult, by the failure
		// branch for a level cleared before, or by a value still held from earlier.
		if ( PlaygroundStart.NextLevel == null )
			NextLevelButton.SetActive(false);

		else
			NextLevelButton.SetActive(true);

		OutcomeSelectionRectTransform.sizeDelta = OutcomeWindowDimensions;
		// Turns the panel size into a fraction of the background image, so the shader gets
		// relative sizes; for example, 1104 over a 2208-wide image gives 0.5.
		OutcomeWindowDimensions /= BackgroundControlInput.ImageRectTransform.sizeDelta;
		BackgroundControlInput.BackgroundMaterial.SetFloat("_Width", OutcomeWindowDimensions.x);
		BackgroundControlInput.BackgroundMaterial.SetFloat("_Height", OutcomeWindowDimensions.y);

		
		// The first value is 315 pixels as a fraction of the image height and the second is the
		// normalized panel height; the callback flashes the indicator and then fires any currency
		// updates queued by RewardPlayer.
		BackgroundControlInput.OutcomeTransitionInitiate
		(
			new Vector2(315f / BackgroundControlInput.ImageRectTransform.sizeDelta.y, OutcomeWindowDimensions.y), 
			() =>
			{
				ProgressionIndicator.TriggerFlashing();

				if ( CurrencyUpdates != null )
					CurrencyUpdates.Invoke();
			}
		);


		// Must run before the branch below, which reads both flags.
		FlagExtraCueBallsOptions();

		// Once two extras have been bought, the else branch runs, so the panel finishes at once
		// and logs a failure because the outcome is not "Solved".
		if ( Outcome == "ShootersDepleted" && RewardsCollected < 2 )
		{
			if ( ( AdRewardPossible == true || CurrencyRewardPossible == true ) )
			{
				// Replaces the stage-1 finish action, so the prompt appears only when stage 1
				// ends; "Stop" starts stage 2 and logs a failure with result 0.
				BackgroundControlInput.OutcomeTransitionStage1FinishAction = () =>
				{
					InputWindow.InitiateBooleanChoice("Would you like to get 1 more cue ball and continue playing?", 0, new InputWindowButton() { ButtonColor = Color.yellow, ButtonText = "Play On", ButtonAction = StartRewardProcess, CloseInputWindow = false }, new InputWindowButton() { ButtonColor = Color.red, ButtonText = "Stop", ButtonAction = () => { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(0, false); }, CloseInputWindow = true } );
					// Moves the input window to a fixed offset over the panel; every prompt below
					// uses the same position.
					InputWindow.Holder.anchoredPosition = new Vector2(0, -277.33f);
				};
			} else {
				BackgroundControlInput.OutcomeTransitionStage1FinishAction = () =>
				{
					BackgroundControlInput.StartOutcomeTransitionStage2(0);
					SendOutcomeAnalyticsEvent(0, false);
				};
			}
		} else {
			BackgroundControlInput.OutcomeTransitionStage1FinishAction = () =>
			{
				BackgroundControlInput.StartOutcomeTransitionStage2(0f);
				
				// Solved levels are logged in RecordResult, and only when ResolvedFlags[2] is set;
				// every other outcome is logged here with result 0.
				if ( Outcome != "Solved" )
					SendOutcomeAnalyticsEvent(0, false);
			};
		}
			

		// Runs after RecordResult so the progress shown includes this level's result.
		ProgressionIndicator.SetProgressionIndicators(MagnetModeSupportFunctions.GetMagnetPackProgress(CurrentMagnetPack));
	}
	
	/// <summary>
	/// Shows the currency window and picks a prompt from the two possibility flags. Back and Cancel
	/// buttons in the sub-dialogs come back here, and each Cancel here ends the panel with stage 2
	/// and a failure event.
	/// </summary>
	public void StartRewardProcess()
	{
		if ( Persist.CurrencyWindow != null )
			Persist.CurrencyWindow.ToggleCurrencyWindow(true);
		
		if ( AdRewardPossible == true && CurrencyRewardPossible == true )
		{
			InputWindow.InitiateTripleChoice(
				"Would you like to watch an ad or spend some gems?", 0, new InputWindowButton { ButtonText = "Watch Ad", ButtonColor = Color.yellow, ButtonAction = TriggerRewardedAd }, new InputWindowButton { ButtonText = "Use gems", ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = CurrencyChoiceInputWindow }, new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = () => { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(0, false); }, CloseInputWindow = true } );
			
			InputWindow.Holder.anchoredPosition = new Vector2(0, -277.33f);
		} else if ( AdRewardPossible == true ) {
			InputWindow.InitiateBooleanChoice("Would you like to watch an ad for an extra cue ball?", 0, new InputWindowButton { ButtonText = "Watch Ad", ButtonColor = Color.yellow, ButtonAction = TriggerRewardedAd }, new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = () => { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(0, false); }, CloseInputWindow = true } );
			
			InputWindow.Holder.anchoredPosition = new Vector2(0, -277.33f);
		} else {
			InputWindow.InitiateBooleanChoice("Would you like to spend some gems for an extra cue ball?", 0, new InputWindowButton { ButtonText = "Use gems", ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = CurrencyChoiceInputWindow }, new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = () => { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(0, false); }, CloseInputWindow = true });
			
			InputWindow.Holder.anchoredPosition = new Vector2(0, -277.33f);
		}
	}
	
	void TriggerRewardedAd()
	{
	}
	
	void CurrencyChoiceInputWindow()
	{
		// Index 0 is the yellow (type 1) price and index 1 the red (type 2) price; the buttons
		// pass the 1-based type to ConfirmBuyPossibility.
		float[] ExtraCueBallsMultiplierPrices = MagnetModeSupportFunctions.GetExtraCueBallsPricesForLevel(PlaygroundStart.LoadedLevel);
		
		InputWindow.ShowCurrencyFlags();
		
		InputWindow.InitiateTripleChoice("Would you like to spend yellow gems or red gems?", 0, new InputWindowButton { ButtonText = ExtraCueBallsMultiplierPrices[0].ToString(), ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = () => { ConfirmBuyPossibility(1); } }, new InputWindowButton { ButtonText = ExtraCueBallsMultiplierPrices[1].ToString(), ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = () => { ConfirmBuyPossibility(2); } }, new InputWindowButton{ ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = () => { StartRewardProcess(); } } );
		
		InputWindow.Holder.anchoredPosition = new Vector2(0, -277.33f);
	}
	
	void ConfirmBuyPossibility(int CurrencyTypeInput)
	{
		float[] ExtraCueBallsMultiplierPrices = MagnetModeSupportFunctions.GetExtraCueBallsPricesForLevel(PlaygroundStart.LoadedLevel);
		
		// The currency type is 1-based, so it is reduced by one to index the prices.
		if ( Persist.CurrencyWindow.CheckCurrencyAvailability(ExtraCueBallsMultiplierPrices[CurrencyTypeInput - 1], CurrencyTypeInput) )
		{
			SpendInGameCurrency(CurrencyTypeInput);
		} else {
			InputWindow.InitiateBooleanChoice
			(
				"You do not have enough " + ((CurrencyTypeInput == 1) ? "yellow" : "red") + " gems to get an extra cue ball.", 0, new InputWindowButton { ButtonText = "Back", ButtonColor = Color.yellow, ButtonAction = CurrencyChoiceInputWindow }, new InputWindowButton { ButtonText = "Cancel", ButtonColor = Color.red, ButtonAction = StartRewardProcess }
			);
			
			InputWindow.Holder.anchoredPosition = new Vector2(0, -277.33f);
		}
	}
	
	void SpendInGameCurrency(int CurrencyTypeBeingSpent)
	{
		float[] ExtraCueBallsMultiplierPrices = MagnetModeSupportFunctions.GetExtraCueBallsPricesForLevel(PlaygroundStart.LoadedLevel);
		float[] CurrencyValues = CurrencyControl.GetCurrencyValues();
		bool PurchaseSuccessful = false;
		
		// Checks the raw currency values again and rejects a price of zero or less; for example, a
		// yellow price of 5 with 3 held fails and shows the error prompt.
		if ( ExtraCueBallsMultiplierPrices[CurrencyTypeBeingSpent - 1] > 0 && CurrencyValues[CurrencyTypeBeingSpent - 1] >= ExtraCueBallsMultiplierPrices[CurrencyTypeBeingSpent - 1] )
			PurchaseSuccessful = true;
		
		if ( PurchaseSuccessful == true )
		{
			// A negative increment takes away the price; if the call returns false, the flag is
			// cleared and the error prompt below appears.
			if ( CurrencyControl.IncrementCurrency(new IncrementCurrencyInput[] { new IncrementCurrencyInput(-1f * ExtraCueBallsMultiplierPrices[CurrencyTypeBeingSpent - 1], CurrencyTypeBeingSpent, "Extra Cue Ball") }) == true )
			{
				CurrencyValues = CurrencyControl.GetCurrencyValues();
				
				if ( Persist.CurrencyWindow != null )
					Persist.CurrencyWindow.IncrementCurrency(CurrencyTypeBeingSpent, false);
				
				// Adds one shooter and counts the purchase toward the limit of two before closing
				// the panel and resuming play.
				Persist.MagnetGameplay.RemainingShooters.IncrementShooters(1f);
				
				RewardsCollected++;
				
				CloseOutcomeWindow();
				Persist.MagnetGameplay.ResumeGame();
				InputWindow.CloseInputWindow();
			} else {
				PurchaseSuccessful = false;
			}
		}
		
		if ( PurchaseSuccessful == false )
		{
			InputWindow.InitiateInformation("Something went wrong, try again later.", new InputWindowButton { ButtonColor = Color.red, ButtonText = "Okay", ButtonAction = StartRewardProcess } );
			
			InputWindow.Holder.anchoredPosition = new Vector2(0, -277.33f);
		}
	}
	
	/// <summary>
	/// Clears both flags, then sets the currency flag if either gem type covers its price, checking
	/// yellow first and returning early. Without a currency window, both flags stay false and no
	/// offer is made.
	/// </summary>
	void FlagExtraCueBallsOptions()
	{
		float[] ExtraCueBallsMultiplierPrices = MagnetModeSupportFunctions.GetExtraCueBallsPricesForLevel(PlaygroundStart.LoadedLevel);
		
		AdRewardPossible = false;
		CurrencyRewardPossible = false;
		
		CurrencyControl.GetCurrencyValues();
		
		if ( Persist.CurrencyWindow != null )
		{
			if ( Persist.CurrencyWindow.CheckCurrencyAvailability(ExtraCueBallsMultiplierPrices[0], 1) )
			{
				CurrencyRewardPossible = true;
				return;
			} else if ( Persist.CurrencyWindow.CheckCurrencyAvailability(ExtraCueBallsMultiplierPrices[1], 2) )
			{
				CurrencyRewardPossible = true;
				return;
			}
		}
	}
	
	void SetUpRewardButton()
	{
		InputWindow.Button1.gameObject.SetActive(true);
	}
	
	void HideRewardButtons()
	{
		InputWindow.Button1.gameObject.SetActive(false);
	}
	
	void CollectedRewardsIncrement()
	{
		CollectedRewardsInSession++;
	}

	/// <summary>
	/// Re-enables board rotation, hides the currency window, and deactivates the panel in the
	/// callback once the background transition finishes. Cleanup is told whether the game is
	/// exiting.
	/// </summary>
	public void CloseOutcomeWindow()
	{
		Persist.MagnetRotationDome.enabled = true;

		if ( Persist.CurrencyWindow != null )
			Persist.CurrencyWindow.ToggleCurrencyWindow(false);
		
		BackgroundControlInput.TransitionInitiate(false, 0.5f, () => 
		{
			OutcomeWindow.SetActive(false);
		});

		ProgressionIndicator.CleanUpProgressionIndicator(GameMenu.Exiting);
	}
	
	/// <summary>
	/// Three stars if ShotsTaken is at most MaximumScoreAt, two if at most the larger of
	/// MaximumScoreAt and StartingShooters, otherwise one. For example, with 3 and 5, four shots
	/// give two stars and six shots give one, which can happen after buying extra balls.
	/// </summary>
	int CalculateResult()
	{
		int Result;

		OutcomeWindowStars[0].transform.parent.gameObject.SetActive(true);

		if ( Persist.MagnetGameplay.ShotsTaken <= PlaygroundStart.LoadedLevel.MaximumScoreAt )
		{
			OutcomeWindowStars[0].color = Color.yellow;
			OutcomeWindowStars[1].color = Color.yellow;
			OutcomeWindowStars[2].color = Color.yellow;
			Result = 3;
		} else if ( Persist.MagnetGameplay.ShotsTaken <= Mathf.Max(PlaygroundStart.LoadedLevel.MaximumScoreAt, PlaygroundStart.LoadedLevel.StartingShooters) )
		{
			OutcomeWindowStars[0].color = Color.yellow;
			OutcomeWindowStars[1].color = Color.yellow;
			OutcomeWindowStars[2].color = Color.gray;
			Result = 2;
		} else {
			OutcomeWindowStars[0].color = Color.yellow;
			OutcomeWindowStars[1].color = Color.gray;
			OutcomeWindowStars[2].color = Color.gray;
			Result = 1;
		}

		return Result;
	}

	/// <summary>
	/// ResolveOutcome returns flags: indexes 0 and 1 allow the two currency rewards and index 2
	/// allows the success analytics event. NextLevel is set here so the Next Level button can
	/// appear.
	/// </summary>
	void RecordResult(int Result)
	{
		bool[] ResolvedFlags = MagnetModeSupportFunctions.ResolveOutcome(PlaygroundStart.LoadedLevel, Result);

		PlaygroundStart.NextLevel = MagnetModeSupportFunctions.GetNextLevel(PlaygroundStart.LoadedLevel);

		RewardPlayer(ResolvedFlags);

		if ( ResolvedFlags[2] )
			SendOutcomeAnalyticsEvent(Result, true);

		// Achievement tracking.
		if ( Persist.MagnetGameplay.PolaritySwitchOnly == true )
			AchievementControl.UnlockM9Q1J(PlaygroundStart.LoadedLevel.LevelId);

		if ( Persist.MagnetGameplay.NormalOnly == true )
			AchievementControl.UnlockL6NII(PlaygroundStart.LoadedLevel.LevelId);

		if ( Persist.MagnetGameplay.OutsideGreenCircle == false )
			AchievementControl.Unlock7Z11I(PlaygroundStart.LoadedLevel.LevelId);

		AchievementControl.UnlockNF3LV ();
		AchievementControl.UnlockJTWBF();
		AchievementControl.UnlockILT89 ();
		AchievementControl.UnlockHK7LE ();
		AchievementControl.UnlockUYQWP();
		AchievementControl.Unlock6TZNT();
	}

	/// <summary>
	/// Reward amounts depend on RewardsCollected, so they can differ after extra balls were bought.
	/// The red reward is paid only when its amount is positive. If no flag is set, the whole reward
	/// holder is hidden.
	/// </summary>
	void RewardPlayer(bool[] RewardFlags)
	{
		float[] CurrencyRewards = MagnetModeSupportFunctions.GetVictoryRewardsForLevel(PlaygroundStart.LoadedLevel, RewardsCollected);

		Currency1RewardHolderRectTransform.transform.parent.gameObject.SetActive(true);

		CurrencyRewardIndicators[0].transform.parent.gameObject.SetActive(false);
		CurrencyRewardIndicators[1].transform.parent.gameObject.SetActive(false);

		if ( RewardFlags[0] == true || RewardFlags[1] == true )
		{
			List<IncrementCurrencyInput> CurrencySendOutInput = new List<IncrementCurrencyInput>();

			Persist.CurrencyWindow.ToggleCurrencyWindow(true);
			// Filled with one listener per paid currency and invoked from the transition callback
			// in OpenOutcomeWindow.
			CurrencyUpdates = new UnityEvent();

			if ( RewardFlags[0] == true )
			{
				CurrencyRewardIndicators[0].transform.parent.gameObject.SetActive(true);
				CurrencyRewardIndicators[0].text = "+" + CurrencyRewards[0].ToString();
				CurrencySendOutInput.Add(new IncrementCurrencyInput(CurrencyRewards[0], 1, "WinLevel" + PlaygroundStart.LoadedLevel.LevelId));
				CurrencyUpdates.AddListener(() => {
					Persist.CurrencyWindow.IncrementCurrency(1, false);
				});
			}

			if ( RewardFlags[1] == true && CurrencyRewards[1] > 0 )
			{
				CurrencyRewardIndicators[1].transform.parent.gameObject.SetActive(true);
				CurrencyRewardIndicators[1].text = "+" + CurrencyRewards[1].ToString();
				CurrencySendOutInput.Add(new IncrementCurrencyInput(CurrencyRewards[1], 2, "WinLevel" + PlaygroundStart.LoadedLevel.LevelId));
				CurrencyUpdates.AddListener(() => {
					Persist.CurrencyWindow.IncrementCurrency(2, false);
				});
			}

			// Two rewards are stacked above and below the centre; a single reward is centred.
			if ( RewardFlags[0] == true && RewardFlags[1] == true && CurrencyRewards[1] > 0 )
			{
				Currency1RewardHolderRectTransform.anchoredPosition = new Vector3(0, 19.5f, 0);
				Currency2RewardHolderRectTransform.anchoredPosition = new Vector3(0, -20, 0);
			} else if ( RewardFlags[0] == true ) {
				Currency1RewardHolderRectTransform.anchoredPosition = Vector3.zero;
			} else if ( RewardFlags[1] == true ) {
				Currency2RewardHolderRectTransform.anchoredPosition = Vector3.zero;
			}

			// Sends all rewards in one call after the indicators are set up.
			CurrencyControl.IncrementCurrency(CurrencySendOutInput.ToArray());
		} else {
			Currency1RewardHolderRectTransform.transform.parent.gameObject.SetActive(false);
		}

		UpdateOutcomeHelpers(RewardFlags);
	}
	
	/// <summary>
	/// Lays out the pack name, level label and reward holder from left to right, each sized to its
	/// text. For example, a 200-wide name and a 100-wide label put the label at 234; rewards add 64
	/// to place the holder at 398 and 135 more, for a width of 533; without rewards, the width is
	/// 334.
	/// </summary>
	void UpdateOutcomeHelpers(bool[] RewardFlagsInput)
	{
		float OffsetPosX = 0;
		
		MagnetPackIndicator.text = CurrentMagnetPack.PackName;
		MagnetLevelIndicator.text = "Level " + PlaygroundStart.LoadedLevel.LevelIndex;
		
		MagnetPackIndicator.rectTransform.sizeDelta = new Vector2(MagnetPackIndicator.preferredWidth, 65);
		MagnetLevelIndicator.rectTransform.sizeDelta = new Vector2(MagnetLevelIndicator.preferredWidth, 65);
		
		OffsetPosX = MagnetPackIndicator.preferredWidth + 34;
		
		MagnetLevelIndicator.rectTransform.anchoredPosition = new Vector2(OffsetPosX, 0);
		OffsetPosX += MagnetLevelIndicator.preferredWidth;
		
		if ( RewardFlagsInput[0] == true || RewardFlagsInput[1] == true )
		{
			OffsetPosX += 64;
			
			CurrencyRewardsHolderRectTransform.anchoredPosition = new Vector2(OffsetPosX, -7);
			
			OffsetPosX += 135;
		}
		
		OutcomeHelpersHolderRectTransform.sizeDelta = new Vector2(OffsetPosX, 65);
	}
	
	/// <summary>
	/// Restores the limit of two extra balls; nothing in this class calls it.
	/// </summary>
	public void ResetRewardsCollected()
	{
		RewardsCollected = 0;
	}

	/// <summary>
	/// With no next level, it returns to the main menu instead of restarting.
	/// </summary>
	public void LoadNextLevel()
	{
		if ( PlaygroundStart.NextLevel == null )
		{
			GameMenu.ReturnToMainMenu();
			return;
		}

		PlaygroundStart.LoadedLevel = PlaygroundStart.NextLevel;

		// Saves a hashed id of the new level under "LastMagnet".
		PlayerPrefs.SetString("LastMagnet", SharedFunctions.GetHashedString(PlaygroundStart.LoadedLevel.LevelId));

		// Cleared so a later failure on the new level does not show a Next Level button for a
		// stale level.
		PlaygroundStart.NextLevel = null;

		PlaygroundStart.RestartContext = "Next Level";
		PlaygroundStart.RestartPlayground(false);
	}

	void SendOutcomeAnalyticsEvent(int Result, bool Outcome)
	{
		// Reads the level through MagnetGameplay's playground start reference rather than the
		// PlaygroundStart field.
		AnalyticsComponent.SendProgressEvent("Magnet", Persist.MagnetGameplay.MagnetPlaygroundStartControl.LoadedLevel.LevelId, Result, Outcome);
	}
}
