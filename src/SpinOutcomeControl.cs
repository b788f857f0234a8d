/*
 * Runs the end-of-round screen for the spin mode. When a round ends it pauses gameplay, records
 * progress and currency rewards, and sizes the panel's background material. After the opening
 * transition it animates four score counters one after another and fills the detail stats. On a
 * loss it can offer an extra cue ball paid for with gems. A successful purchase adds a shooter and
 * either resumes play or reopens the window as a win. OutcomeHolder, CurrentProgress,
 * RewardsCollected and the Outcome flag are shared across these steps, and OpenOutcomeWindow must
 * run first because it fills CurrentProgress, which every price and reward lookup indexes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class SpinOutcomeControl : MonoBehaviour {

	#region Variables & Load
	/// <summary>
	/// Its Exiting flag makes OpenOutcomeWindow return at once, and it is passed on to the
	/// progression cleanup when the window closes.
	/// </summary>
	public GameMenuControl GameMenu;

	//OUTCOME HOLDER -> 0 == SCORE, 1 == SHOOTERS, 2 == WIN_BONUS, 3 == SHOT_SCORED, 4 == SHOT_TOTAL, 5 == STREAK, 6 == MULTISHOT, 7 == RICOCHET, 8 == ERRORS, 9 == INDIRECT
    //10 == WON, 19 == TOTAL SCORE
    private float[] OutcomeHolder;

    //Input Buttons
    public GameObject OutcomeSelection;
    /// <summary>
    /// Its sizeDelta divided by the background image's sizeDelta gives the _Width and _Height
    /// material values, and ToggleScreen rewrites it for each screen.
    /// </summary>
    public RectTransform OutcomeSelectionRectTransform;

    //Reward grids
    public GameObject NextRankButton;

	public GameObject RewardButtonMenu;
    public GameObject RestartButton;

    //PointsCounters
    public ScoreUpdateSpinningPaused Score;
    /// <summary>
    /// GenerateOutcome animates these four counters back to back, the skip methods force them to
    /// finish, and CloseOutcomeWindow hides their text and labels.
    /// </summary>
    public ScoreUpdateSpinningPaused ShootersBonus;
	public ScoreUpdateSpinningPaused WinBonus;
	public ScoreUpdateSpinningPaused TotalScore;
    private bool SpinningOutcome = false; //Used to indicate the player can skip to the stats
	/// <summary>
	/// True for a victory. OpenOutcomeWindow sets it, and rewards, the rank layout and
	/// HighscoreInsert read it.
	/// </summary>
	private bool Outcome;

    //Stat Texts
    public Text Accuracy;
    public Text LongestStreak;
    public Text BiggestMultishot;
    public Text RicochetShots;
    public Text ShooterErrors;
    public Text IndirectScore;

    public GameObject StatsScreen;
    public GameObject ScoreScreen;
    /// <summary>
    /// Index 0 is shown on a win and index 1 on a loss, and the shown one is handed to the
    /// progression indicator.
    /// </summary>
    public CanvasGroup[] OutcomeFlags;
    public InputWindowControl InputWindow;

    public BackgroundControl BackgroundControlInput;
    public MoustacheButton ButtonControl;

    //Extra stuff
    public GameObject HighscoreToken;

    /// <summary>
    /// InputFinish invokes it once and then clears it, and CloseOutcomeWindow also clears it.
    /// </summary>
    public UnityAction QuitAction { get; set; }

    //Stars & Rank
    public Image[] StarIndicators;
    /// <summary>
    /// Shows the rank as CurrentProgress[0] + 1, so a stored rank index of 0 reads "1".
    /// </summary>
    public Text RankIndicator;
    public Image RankIndicatorImage;
    public Sprite[] RankImages;

    /// <summary>
    /// Sized in UpdateRankIndicators to 64 units per visible star.
    /// </summary>
    public RectTransform StarIndicatorsHolderRectTransform;
    public RectTransform OutcomeHelpersHolderRectTransform;
    public RectTransform CurrencyRewardsHolderRectTransform;
    public Text[] CurrencyRewardIndicators;
    public RectTransform Currency1RewardHolderRectTransform;

    public ProgressionIndicatorControl ProgressionIndicator;

    //Rewards
    private UnityEvent CurrencyUpdates;
    /// <summary>
    /// Counts extra cue balls bought in this run. The continue offer appears only while it is below
    /// 2, it feeds the victory reward lookup, and only ResetRewardsCollected sets it back to zero.
    /// </summary>
    private int RewardsCollected;

    /// <summary>
    /// Filled from TranslateSpinString. Index 0 plus one is the rank used for display, prices and
    /// rewards; index 1 is how many stars turn yellow; index 2 is how many stars are visible.
    /// </summary>
    int[] CurrentProgress;

    //Currency & Ads
    private bool CurrencyRewardPossible;
    private bool AdRewardPossible;
    #endregion

    #region Outcome Screen & Data Population
    /// <summary>
    /// Order matters here: CurrentProgress is read before UpdateSpinProgress, RewardPlayer,
    /// UpdateRankIndicators and FlagExtraCueBallsOptions, which all index it. UpdateSpinProgress
    /// also runs before UpdateRankIndicators, so a newly earned star is already coloured.
    /// </summary>
    public void OpenOutcomeWindow(bool Victory) {
        if (GameMenu.Exiting) {
            return;
        }
        
        // Drops the listeners left from an earlier win, so a later loss's HighscoreInsert has
        // nothing to replay. RewardPlayer rebuilds the event only on a win.
        CurrencyUpdates = null;

        ButtonControl.SecondarySound = false;
        ButtonControl.PrimarySound = false;
        Outcome = Victory;

        // Keeps SkipScoreAccumulationMenuButton from opening the name prompt unless something
        // later raises this above -1.
        HighscoreRecordPositionHolder = -1;

        RestartButton.SetActive(true);
        NextRankButton.SetActive(false);
        CurrentProgress = SpinHelperFunctions.TranslateSpinString();

        ProgressionIndicator.PopulateProgressionIndicator("Spin", null, SpinHelperFunctions.SpinModeProgress);

        // The dome stays disabled while the window is up, and CloseOutcomeWindow re-enables it.
        Persist.SpinRotationDome.enabled = false;

        if (Outcome) {
            OutcomeFlags[0].gameObject.SetActive(true);
            OutcomeFlags[1].gameObject.SetActive(false);
            SendOutcomeAnalyticsEvent(true);
            ProgressionIndicator.OutcomeElementCanvasGroup = OutcomeFlags[0];
            Persist.Sound?.AudioPlayOneShot(11);

            // Progress is updated only when the won level matches the stored rank. For example, a
            // level with Index 3 counts only when slot 0 of the progress string is 2.
            if (Persist.SpinGameplay.SpinPlaygroundStartControl.CurrentLevel.Index - 1 == SpinHelperFunctions.TranslateSpinString()[0]) {
                UpdateSpinProgress();
            }

            //Achievements
            AchievementControl.UnlockAYT8E(Persist.SpinGameplay.WindUpButtonUsed);
        } else {
            OutcomeFlags[0].gameObject.SetActive(false);
            OutcomeFlags[1].gameObject.SetActive(true);
            ProgressionIndicator.OutcomeElementCanvasGroup = OutcomeFlags[1];
            Persist.Sound?.AudioPlayOneShot(12);
        }

        // RewardPlayer must run before UpdateRankIndicators, because the rank layout reserves
        // reward space only when Outcome is true.
        RewardPlayer();
        UpdateRankIndicators();
		
		Persist.SpinGameplay.PauseGame();
		RewardButtonMenu.SetActive(false);

		//Update Score
		Persist.SpinGameplay.ScoreControl.ScoreIndicator.ScoreText.text = Persist.SpinGameplay.ScoreControl.Score.ToString();

        Persist.SpinGameplay.ScoreControl.ResetNotifiers();

		// Starts on the score screen, which sets the panel to 1104 by 843 before the multiplier
		// below is taken from it.
		ToggleScreen(false);

        //Resize
        Vector2 BackgroundMaterialMultiplier = OutcomeSelectionRectTransform.sizeDelta / BackgroundControlInput.ImageRectTransform.sizeDelta;

        // For example, a 1104 by 843 panel over a 2208 by 1686 image gives 0.5 and 0.5.
        BackgroundControlInput.BackgroundMaterial.SetFloat("_Width", BackgroundMaterialMultiplier.x);
        BackgroundControlInput.BackgroundMaterial.SetFloat("_Height", BackgroundMaterialMultiplier.y);

        OutcomeSelection.SetActive(true);
        // Must run before the check below, which reads the two reward flags it sets.
        FlagExtraCueBallsOptions();
        // GenerateOutcome is passed as the completion callback, so the counters start only after
        // the opening transition finishes.
        BackgroundControlInput.OutcomeTransitionInitiate(new Vector2(315f / BackgroundControlInput.ImageRectTransform.sizeDelta.y, BackgroundMaterialMultiplier.y), () => {
            GenerateOutcome(Victory);
        });

        // Offers a continue only on a loss, with fewer than two purchases so far and at least one
        // way to pay. With RewardsCollected at 2, the else branch runs instead. "Play On" leaves
        // the input window open so StartRewardProcess can replace its content.
        if (!Outcome && RewardsCollected < 2 && (AdRewardPossible || CurrencyRewardPossible)) {
            BackgroundControlInput.OutcomeTransitionStage1FinishAction = () => {
                InputWindow.InitiateBooleanChoice("Would you like to get 1 more cue ball and continue playing?", 0, new InputWindowButton { ButtonColor = Color.yellow, ButtonText = "Play On", ButtonAction = StartRewardProcess, CloseInputWindow = false }, new InputWindowButton { ButtonColor = Color.red, ButtonText = "Stop", ButtonAction = () => { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(false); }, CloseInputWindow = true });
                InputWindow.Holder.anchoredPosition = new Vector2(0f, -122.3299f);
            };
        } else {
            // With no offer to make, stage 2 starts with no delay. Only a loss is reported here,
            // because a win was already reported when the window opened.
            BackgroundControlInput.OutcomeTransitionStage1FinishAction = () => { 
                BackgroundControlInput.StartOutcomeTransitionStage2(0f); 
                if (!Outcome) {
                    SendOutcomeAnalyticsEvent(false);
                }
            };
        }

        HighscoreToken.SetActive(false);

        ProgressionIndicator.SetProgressionIndicators(SpinHelperFunctions.SpinModeProgress);
    }

    /// <summary>
    /// Ignores taps while the background is still transitioning. Otherwise the first tap finishes
    /// the counters and later taps switch screens.
    /// </summary>
    public void SkipTransitionCheck() {
        if (!BackgroundControlInput.Transitioning) {
            SkipScoreAccumulation();
        }
    }

    /// <summary>
    /// The counters are hidden only inside the close transition's callback, while QuitAction,
    /// progression cleanup, the currency window and the dome are handled at once.
    /// </summary>
    public void CloseOutcomeWindow() {
        RecordHighscoreName();
        BackgroundControlInput.TransitionInitiate(false, 0.5f, () => { 
            OutcomeSelection.gameObject.SetActive(false); 
            Score.ScoreText.enabled = false;
            Score.ScoreLabel.enabled = false;

            ShootersBonus.ScoreText.enabled = false;
            ShootersBonus.ScoreLabel.enabled = false;

            WinBonus.ScoreText.enabled = false;
            WinBonus.ScoreLabel.enabled = false;

            TotalScore.ScoreText.enabled = false;
            TotalScore.ScoreLabel.enabled = false;
        });

        QuitAction = null;

        ProgressionIndicator.CleanUpProgressionIndicator(GameMenu.Exiting);

        if (Persist.CurrencyWindow != null) {
            Persist.CurrencyWindow.ToggleCurrencyWindow(false);
        }

        Persist.SpinRotationDome.enabled = true;
    }
	#endregion

	#region Reward Methods

	#region Rewarded Ad
	/// <summary>
	/// Builds the payment dialog from the two reward flags. It is also the Cancel or Back target of
	/// the gem dialogs, so going back rebuilds it. Each Cancel starts stage 2 after 0.5 seconds and
	/// reports the loss.
	/// </summary>
	public void StartRewardProcess() {
        if (Persist.CurrencyWindow != null) {
            Persist.CurrencyWindow.ToggleCurrencyWindow(true);
        }

        HighscoreRecordPositionHolder = -1;

        if (AdRewardPossible && CurrencyRewardPossible) {
            InputWindow.InitiateTripleChoice("Would you like to watch an ad or spend some gems?", 0, new InputWindowButton { ButtonText = "Watch Ad", ButtonColor = Color.yellow, ButtonAction = TriggerRewardedAd }, new InputWindowButton { ButtonText = "Use gems", ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = CurrencyChoiceInputWindow }, new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = () => { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(false); }, CloseInputWindow = true });
            InputWindow.Holder.anchoredPosition = new Vector2(0f, -122.3299f);
        } else if (AdRewardPossible) {
            InputWindow.InitiateBooleanChoice("Would you like to watch an ad for an extra cue ball?", 0, new InputWindowButton { ButtonText = "Watch Ad", ButtonColor = Color.yellow, ButtonAction = TriggerRewardedAd }, new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = () => { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(false); }, CloseInputWindow = true });
            InputWindow.Holder.anchoredPosition = new Vector2(0f, -122.3299f);
        } else {
            InputWindow.InitiateBooleanChoice("Would you like to spend some gems for an extra cue ball?", 0, new InputWindowButton { ButtonText = "Use gems", ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = CurrencyChoiceInputWindow }, new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = () => { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(false); }, CloseInputWindow = true });
            InputWindow.Holder.anchoredPosition = new Vector2(0f, -122.3299f);
        }
    }

    private void TriggerRewardedAd() {
        
    }
    #endregion

    #region Reward Currency
    /// <summary>
    /// Prices come from rank CurrentProgress[0] + 1, so a stored index of 2 looks up rank 3. The
    /// first button pays with currency 1 (price index 0) and the second with currency 2 (price
    /// index 1).
    /// </summary>
    private void CurrencyChoiceInputWindow() {
        float[] ExtraCueBallCosts = SpinHelperFunctions.GetExtraCueBallsPricesForRank(CurrentProgress[0] + 1);
        InputWindow.ShowCurrencyFlags();
        InputWindow.InitiateTripleChoice("Would you like to spend yellow gems or red gems?", 0, new InputWindowButton { ButtonText = ExtraCueBallCosts[0].ToString(), ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = () => { ConfirmBuyPossibility(1); } }, new InputWindowButton { ButtonText = ExtraCueBallCosts[1].ToString(), ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = () => { ConfirmBuyPossibility(2); } }, new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = StartRewardProcess });
        InputWindow.Holder.anchoredPosition = new Vector2(0f, -122.3299f);
    }

    /// <summary>
    /// CurrencyTypeInput is 1 or 2 and maps to price index CurrencyTypeInput - 1. Without enough
    /// balance, the player can go back to the currency choice or restart the payment choice.
    /// </summary>
    private void ConfirmBuyPossibility(int CurrencyTypeInput) {
        float[] ExtraCueBallCosts = SpinHelperFunctions.GetExtraCueBallsPricesForRank(CurrentProgress[0] + 1);
        if (Persist.CurrencyWindow.CheckCurrencyAvailability(ExtraCueBallCosts[CurrencyTypeInput - 1], CurrencyTypeInput)) {
            SpendInGameCurrency(CurrencyTypeInput);
        } else {
            InputWindow.InitiateBooleanChoice("You do not have enough " + (CurrencyTypeInput == 1 ? "yellow gems" : "red gems") + " to get an extra cue ball.", 0, new InputWindowButton { ButtonText = "Back", ButtonColor = Color.yellow, ButtonAction = CurrencyChoiceInputWindow }, new InputWindowButton { ButtonText = "Cancel", ButtonColor = Color.red, ButtonAction = StartRewardProcess });
            InputWindow.Holder.anchoredPosition = new Vector2(0f, -122.3299f);
        }
    }

    /// <summary>
    /// Checks again that the price is above zero and that the stored balance covers it, then
    /// charges by adding the negated price. For example, a price of 50 with a balance of 80 gives
    /// an increment of -50. A zero price or a failed increment leads to the error message instead.
    /// </summary>
    private void SpendInGameCurrency(int CurrencyTypeBeingSpent) {
        float[] ExtraCueBallCosts = SpinHelperFunctions.GetExtraCueBallsPricesForRank(CurrentProgress[0] + 1);
        float[] CurrencyHolder = CurrencyControl.GetCurrencyValues();
        bool CurrencyGiftSuccess = false;
        if (ExtraCueBallCosts[CurrencyTypeBeingSpent - 1] > 0 && CurrencyHolder[CurrencyTypeBeingSpent - 1] >= ExtraCueBallCosts[CurrencyTypeBeingSpent - 1]) {
            IncrementCurrencyInput[] CurrencyValues;
            CurrencyValues = new IncrementCurrencyInput[] { new IncrementCurrencyInput(-1f * ExtraCueBallCosts[CurrencyTypeBeingSpent - 1], CurrencyTypeBeingSpent, "Extra Cue Ball") };
            if (CurrencyControl.IncrementCurrency(CurrencyValues)) { //Changes the currency value. Returns true if successfully completed
                CurrencyControl.GetCurrencyValues();
                if (Persist.CurrencyWindow != null) {
                    Persist.CurrencyWindow.IncrementCurrency(CurrencyTypeBeingSpent, false);
                }
                // One shooter is added and the purchase counted before resuming, so a reopened
                // window sees the new count.
                Persist.SpinGameplay.RemainingShooters.IncrementShooters(1);
                RewardsCollected++;
                HighscoreRecordPositionHolder = -1;
                ResumeIfNotWon();
                CurrencyGiftSuccess = true;
            }
        }

        if (!CurrencyGiftSuccess) {
            InputWindow.InitiateInformation("Something went wrong, try again later.", new InputWindowButton { ButtonColor = Color.red, ButtonText = "Okay", ButtonAction = StartRewardProcess });
            InputWindow.Holder.anchoredPosition = new Vector2(0f, -122.3299f);
        }
    }
    #endregion

    #region Reward Methods

    /// <summary>
    /// Resets both flags, then marks a gem purchase possible when either currency covers its price.
    /// Without a currency window, no gem option is offered.
    /// </summary>
    private void FlagExtraCueBallsOptions() {
        float[] ExtraCueBallCosts = SpinHelperFunctions.GetExtraCueBallsPricesForRank(CurrentProgress[0] + 1);
        AdRewardPossible = false;
        CurrencyRewardPossible = false;
        float[] CurrencyHolder = CurrencyControl.GetCurrencyValues();
        if (Persist.CurrencyWindow != null) {
            if (Persist.CurrencyWindow.CheckCurrencyAvailability(ExtraCueBallCosts[0], 1)) {
                CurrencyRewardPossible = true;
            } else if (Persist.CurrencyWindow.CheckCurrencyAvailability(ExtraCueBallCosts[1], 2)) {
                CurrencyRewardPossible = true;
            }
        }
    }

    private void SetUpRewardButton() {
        InputWindow.Button1.gameObject.SetActive(true);
    }
    #endregion

    #region Scores
    /// <summary>
    /// Called when the total counter finishes or when the counters are skipped. On a win it plays
    /// the queued currency window updates from RewardPlayer, and it reads the total stored in
    /// OutcomeHolder[19].
    /// </summary>
    private bool HighscoreInsert() {
        ButtonControl.SecondarySound = true;
        SpinningOutcome = false;

        if (Outcome && Persist.CurrencyWindow != null && CurrencyUpdates != null) {
            CurrencyUpdates.Invoke();
        }

        AchievementControl.UnlockKXNH9(OutcomeHolder[19]);

        //Flash score
        ProgressionIndicator.TriggerFlashing();

        return false;
    }
    #endregion

    /// <summary>
    /// Closes the dialog. If the sequence still yields an entry above -1, play resumes and the
    /// window closes. Otherwise the window reopens as a win, which recomputes rewards with the new
    /// RewardsCollected.
    /// </summary>
    private void ResumeIfNotWon() {
        InputWindow.CloseInputWindow();

        if (Persist.SpinGameplay.CalculateNextInSequence() > -1) {
            HideRewardButtons();
            Persist.SpinGameplay.ResumeGame();

            CloseOutcomeWindow();
        } else {
            //Outcome Won
            OpenOutcomeWindow(true);
        }
    }

    private void HideRewardButtons() {
        InputWindow.Button1.gameObject.SetActive(false);
    }

    /// <summary>
    /// The stats screen is 52 units taller (895 against 843), and the material multipliers are
    /// recomputed so the background matches the new panel size.
    /// </summary>
    public void ToggleScreen(bool ShowStats) {
        //Adjust the outcome helpers
        if (ShowStats) {
            StatsScreen.SetActive(true);
            ScoreScreen.SetActive(false);
            OutcomeSelectionRectTransform.sizeDelta = new Vector2(1104f, 895f);
            Vector2 BackgroundMaterialMultiplier = OutcomeSelectionRectTransform.sizeDelta / BackgroundControlInput.ImageRectTransform.sizeDelta;
            BackgroundControlInput.BackgroundMaterial.SetFloat("_Width", BackgroundMaterialMultiplier.x);
            BackgroundControlInput.BackgroundMaterial.SetFloat("_Height", BackgroundMaterialMultiplier.y);
        } else {
            ScoreScreen.SetActive(true);
            StatsScreen.SetActive(false);
            OutcomeSelectionRectTransform.sizeDelta = new Vector2(1104f, 843f);
            Vector2 BackgroundMaterialMultiplier = OutcomeSelectionRectTransform.sizeDelta / BackgroundControlInput.ImageRectTransform.sizeDelta;
            BackgroundControlInput.BackgroundMaterial.SetFloat("_Width", BackgroundMaterialMultiplier.x);
            BackgroundControlInput.BackgroundMaterial.SetFloat("_Height", BackgroundMaterialMultiplier.y);
        }
    }

    /// <summary>
    /// Clearing QuitAction after the call makes it run only once.
    /// </summary>
    private void InputFinish() {
        if (QuitAction != null) {
            QuitAction();
            QuitAction = null;
        }
        HighscoreRecordPositionHolder = -1;
    }

    private int HighscoreRecordPositionHolder = -1;

    private void RecordHighscoreName() {
    }

    /// <summary>
    /// The counters are chained by StartTime, and each duration is its value divided by 1500,
    /// clamped to 0.5 to 2 seconds. For example, a score of 900 takes 0.6 s from 0.5; shooters at 0
    /// take 0.5 s from 1.1; a win bonus of 4500 is clamped to 2 s from 1.6; the total of 5400 takes
    /// 2 s from 3.6.
    /// </summary>
    private void GenerateOutcome(bool WinInput) {
        float StartTime = 0.5f;
        float Duration = 0f;
        float ScorePerSecond = 1500;
        float MinDuration = 0.5f;
        float MaxDuration = 2f;
        OutcomeHolder = new float[20];

        OutcomeHolder[0] = Persist.SpinGameplay.ScoreControl.GetSummaryData("Score");
        OutcomeHolder[1] = Persist.SpinGameplay.ScoreControl.GetSummaryData("ShootersLeft");
        OutcomeHolder[2] = Persist.SpinGameplay.ScoreControl.GetSummaryData("WinBonus");
        OutcomeHolder[3] = Persist.SpinGameplay.ScoreControl.GetSummaryData("ShotsScored");
        OutcomeHolder[4] = Persist.SpinGameplay.ScoreControl.GetSummaryData("ShotsTaken");
        OutcomeHolder[5] = Persist.SpinGameplay.ScoreControl.GetSummaryData("HighestStreak");
        OutcomeHolder[6] = Persist.SpinGameplay.ScoreControl.GetSummaryData("Multishot");
        OutcomeHolder[7] = Persist.SpinGameplay.ScoreControl.GetSummaryData("Ricochet");
        OutcomeHolder[8] = Persist.SpinGameplay.ScoreControl.GetSummaryData("ShooterErrors");
        OutcomeHolder[9] = Persist.SpinGameplay.ScoreControl.GetSummaryData("IndirectScoreCount");
        Duration = Mathf.Clamp(OutcomeHolder[0] / ScorePerSecond, MinDuration, MaxDuration);
        Score.UpdateScoreCustom(OutcomeHolder[0], StartTime, Duration);
        StartTime += Duration;

        Duration = Mathf.Clamp(OutcomeHolder[1] / ScorePerSecond, MinDuration, MaxDuration);
        ShootersBonus.UpdateScoreCustom(OutcomeHolder[1], StartTime, Duration);
        StartTime += Duration;

        // On a loss the win bonus is zeroed before its counter and the total are computed, so it
        // adds nothing to either.
        if (WinInput) {
            OutcomeHolder[10] = 1;
        } else {
            OutcomeHolder[10] = 0;
            OutcomeHolder[2] = 0;
        }
        Duration = Mathf.Clamp(OutcomeHolder[2] / ScorePerSecond, MinDuration, MaxDuration);
        WinBonus.UpdateScoreCustom(OutcomeHolder[2], StartTime, Duration);
        StartTime += Duration;
        

        Duration = Mathf.Clamp((OutcomeHolder[0] + OutcomeHolder[1] + OutcomeHolder[2]) / ScorePerSecond, MinDuration, MaxDuration);
        // When the total counter completes it calls HighscoreInsert.
        TotalScore.UpdateScoreCustom(OutcomeHolder[0] + OutcomeHolder[1] + OutcomeHolder[2], StartTime, Duration, () => {
            HighscoreInsert();
        });

        // Set after all four counters are scheduled, so a skip can finish every one of them.
        SpinningOutcome = true;

        //Detail Stats
        // With no shot taken the accuracy shows 0%, not the NaN of 0 / 0.
        Accuracy.text = System.Math.Round(OutcomeHolder[4] > 0 ? OutcomeHolder[3] / OutcomeHolder[4] * 100 : 0, 1).ToString() + "%";
        LongestStreak.text = System.Math.Round(OutcomeHolder[5]).ToString();
        BiggestMultishot.text = System.Math.Round(OutcomeHolder[6]).ToString();
        RicochetShots.text = System.Math.Round(OutcomeHolder[7]).ToString();
        ShooterErrors.text = System.Math.Round(OutcomeHolder[8]).ToString();
        IndirectScore.text = System.Math.Round(OutcomeHolder[9]).ToString();

        // Holds the same sum the total counter shows, and HighscoreInsert reads it for the
        // achievement check.
        OutcomeHolder[19] = OutcomeHolder[0] + OutcomeHolder[1] + OutcomeHolder[2];
    }

    /// <summary>
    /// While the counters run, this finishes them and applies HighscoreInsert. After that, each
    /// call flips between the stats and score screens.
    /// </summary>
    private void SkipScoreAccumulation() {
        if (SpinningOutcome) {
            Score.InstantFinish();
            ShootersBonus.InstantFinish();
            WinBonus.InstantFinish();
            TotalScore.InstantFinish();
            SpinningOutcome = false;
            HighscoreInsert();
        } else {
            if (StatsScreen.activeSelf == true) {
                ToggleScreen(false);
            } else {
                ToggleScreen(true);
            }
        }
    }

    /// <summary>
    /// Returns whether the highscore name prompt was opened. The prompt is prefilled with the
    /// "Player" entry from PlayerPrefs, and saving runs InputFinish.
    /// </summary>
    public bool SkipScoreAccumulationMenuButton() {
        bool GoToHighscoreMenu = HighscoreRecordPositionHolder > -1;

        if(SpinningOutcome) {
            Score.InstantFinish();
            ShootersBonus.InstantFinish();
            WinBonus.InstantFinish();
            TotalScore.InstantFinish();
            SpinningOutcome = false;
            GoToHighscoreMenu = HighscoreInsert();
        }

        if (GoToHighscoreMenu) {
            InputWindow.Initiate("You achieved a new highscore!\n\nEnter your name below:", "", PlayerPrefs.GetString("Player"), "Confirm Only", 15, new InputWindowButton { ButtonAction = InputFinish, ButtonColor = new Color(0.7490196f, 0.9372549f, 0.1921569f, 1f), ButtonText = "Save" }, new InputWindowButton { ButtonAction = null, ButtonColor = new Color(1f, 0.1830188f, 0.1830188f, 1f), ButtonText = "Cancel" });
        }
        return GoToHighscoreMenu;
    }

    #endregion

    #region Progression & Rewards

    /// <summary>
    /// Any nonzero change adds a star to the local CurrentProgress[1] copy, so the star indicators
    /// match without reading the progress string again. A change of 2 swaps the Restart button for
    /// Next Rank.
    /// </summary>
    private void UpdateSpinProgress() {
        int ProgressChange = SpinHelperFunctions.UpdateSpinProgress();
        if (ProgressChange != 0) {
            CurrentProgress[1]++;
        }

        if (ProgressChange == 2) { //Level up
            NextRankButton.SetActive(true);
            RestartButton.SetActive(false);
        }
    }

    /// <summary>
    /// The restart context is set before RestartPlayground so the restart runs in the next-level
    /// context.
    /// </summary>
    public void LoadNextRank() {
        Persist.SpinGameplay.SpinPlaygroundStartControl.RestartContext = "Next Level";
        Persist.SpinGameplay.SpinPlaygroundStartControl.RestartPlayground(true);
    }

    /// <summary>
    /// Balances change right away through a single IncrementCurrency call. The currency window
    /// updates are queued in CurrencyUpdates until HighscoreInsert. The second currency row is
    /// shown only when its reward is nonzero, and the first row then moves up 19.5 units to make
    /// room.
    /// </summary>
    private void RewardPlayer() {
        if (Outcome) {
            float[] RewardsHolder = SpinHelperFunctions.GetVictoryRewardsForRank(CurrentProgress[0] + 1, RewardsCollected);

            //Program is primarily setup for up to two currency types but this can be adjusted easily by expanding the lists
            List<IncrementCurrencyInput> CurrencyValues = new List<IncrementCurrencyInput>();

            Currency1RewardHolderRectTransform.transform.parent.gameObject.SetActive(true);

            Persist.CurrencyWindow.ToggleCurrencyWindow(true);

            CurrencyRewardIndicators[0].text = "+" + RewardsHolder[0].ToString();
            CurrencyUpdates = new UnityEvent();
            CurrencyValues.Add(new IncrementCurrencyInput(RewardsHolder[0], 1, "WinRank" + (CurrentProgress[0] + 1).ToString()));
            CurrencyUpdates.AddListener(() => {
                Persist.CurrencyWindow.IncrementCurrency(1, false);
            });

            if (RewardsHolder[1] == 0) {
                Currency1RewardHolderRectTransform.anchoredPosition = Vector3.zero;
                CurrencyRewardIndicators[1].transform.parent.gameObject.SetActive(false);
            } else {
                Currency1RewardHolderRectTransform.anchoredPosition = new Vector3(0f, 19.5f, 0f);
                CurrencyRewardIndicators[1].transform.parent.gameObject.SetActive(true);
                CurrencyRewardIndicators[1].text = "+" + RewardsHolder[1].ToString();
                CurrencyValues.Add(new IncrementCurrencyInput(RewardsHolder[1], 2, "WinRank" + (CurrentProgress[0] + 1).ToString()));
                CurrencyUpdates.AddListener(() => {
                    Persist.CurrencyWindow.IncrementCurrency(2, false);
                });
            }

            CurrencyControl.IncrementCurrency(CurrencyValues.ToArray());
        } else {
            Currency1RewardHolderRectTransform.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Star holder width is 64 per visible star. The helper width then adds 145, and on a win
    /// another 34 for the reward position and 135 more. For example, three stars on a win give 192,
    /// a reward position of 371 and a width of 506, while two stars on a loss give 273.
    /// </summary>
    private void UpdateRankIndicators() {
        int RankHolder;
        float HolderWidth = 0;
        RankHolder = CurrentProgress[0];

        // At the final rank with every star earned, the image index moves one past the last rank,
        // while the rank text still uses CurrentProgress[0] + 1.
        if (CurrentProgress[1] == CurrentProgress[2] && RankHolder == SpinHelperFunctions.TotalRanksCount -1) { //If this situation triggers, then the end of the game has been reached
            RankHolder++;
        }

        SpinHelperFunctions.SetUpRankImage(RankIndicatorImage, RankImages, RankHolder, 1);
        RankIndicator.text = (CurrentProgress[0] + 1).ToString();

        StarIndicators[0].gameObject.SetActive(false); StarIndicators[1].gameObject.SetActive(false); StarIndicators[2].gameObject.SetActive(false);
        for(int i = 0; i < 3; i++) {
            if(i < CurrentProgress[2]) {
                StarIndicators[i].gameObject.SetActive(true);
                HolderWidth += 64;
            }

            if (i < CurrentProgress[1]) {
                StarIndicators[i].color = Color.yellow;
            } else {
                StarIndicators[i].color = Color.gray;
            }
        }
        StarIndicatorsHolderRectTransform.sizeDelta = new Vector2(HolderWidth, 64);

        HolderWidth += 145;

        if(Outcome) {
            HolderWidth += 34;
            CurrencyRewardsHolderRectTransform.anchoredPosition = new Vector2(HolderWidth, -7);
            HolderWidth += 135;
        }
        OutcomeHelpersHolderRectTransform.sizeDelta = new Vector2(HolderWidth, 90);
    }

    /// <summary>
    /// This is the only place the purchase count returns to zero, which makes the continue offer
    /// available again.
    /// </summary>
    public void ResetRewardsCollected() {
        RewardsCollected = 0;
    }
    #endregion

    #region Analytics
    /// <summary>
    /// The parameter shadows the Outcome field, so the reported result is whatever the caller
    /// passes.
    /// </summary>
    private void SendOutcomeAnalyticsEvent(bool Outcome) {
        AnalyticsComponent.SendProgressEvent("Spin", Persist.SpinGameplay.SpinPlaygroundStartControl.CurrentLevel.Index.ToString(), -1, Outcome);
    }
    #endregion
}
