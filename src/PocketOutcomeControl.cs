/*
 * Runs the end-of-round outcome panel for arcade mode. On a win or loss it pauses play, grants
 * victory currency, refreshes the rank and star row, and starts a background transition whose
 * completion calls GenerateOutcome. GenerateOutcome spins five score counters one after another
 * and fills in the stats screen. On a loss with a purchase still allowed, the end of stage 1 of
 * the transition offers an extra cue ball for gems, and a successful purchase resumes play.
 * OpenOutcomeWindow fills CurrentProgress and OutcomeHolder is filled later, so the purchase
 * methods and HighscoreInsert depend on running after them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PocketOutcomeControl : MonoBehaviour
{
    public GameMenuControl GameMenu;
    public GameObject OutcomeSelection;
    public RectTransform OutcomeSelectionRectTransform;
    public GameObject NextRankButton;
    public GameObject RewardButtonMenu;
    public GameObject RestartButton;

    public ScoreUpdateSpinningPaused Score;
    public ScoreUpdateSpinningPaused ShootersBonus;
    public ScoreUpdateSpinningPaused TimeBonus;
    public ScoreUpdateSpinningPaused WinBonus;
    public ScoreUpdateSpinningPaused TotalScore;
    public Text Accuracy;

    public Text LongestStreak;
    public Text BiggestMultishot;
    public Text RicochetShots;
    public Text Ejections;
    public Text ShooterErrors;
    public Text MarblesLost;
    public Text Time;

    public GameObject StatsScreen;
    public GameObject ScoreScreen;

    /// <summary>
    /// Index 0 is shown on a win and index 1 on a loss, and the visible one is handed to
    /// ProgressionIndicator as its outcome element.
    /// </summary>
    public CanvasGroup[] OutcomeFlags;
    public GameObject ControlButtons;

    public InputWindowControl InputWindow;
    public BackgroundControl BackgroundControlInput;
    public MoustacheButton ButtonControl;
    public GameObject HighscoreToken;

    /// <summary>
    /// UpdateRankIndicators reads exactly three entries, so the array needs at least three.
    /// </summary>
    public Image[] StarIndicators;
    public Text RankIndicator;
    public Image RankIndicatorImage;
    public Sprite[] RankImages;

    public RectTransform StarIndicatorsHolderRectTransform;
    public RectTransform OutcomeHelpersHolderRectTransform;
    public RectTransform CurrencyRewardsHolderRectTransform;
    public Text[] CurrencyRewardIndicators;
    public RectTransform Currency1RewardHolderRectTransform;
 
    public ProgressionIndicatorControl ProgressionIndicator;

    /// <summary>
    /// RewardPlayer builds this on a win, with one listener per rewarded currency. HighscoreInsert
    /// invokes it so the currency window updates only after the score spin ends. It is cleared on
    /// every open so a loss never replays a previous win's updates.
    /// </summary>
    UnityEvent CurrencyUpdates;

    /// <summary>
    /// Extra cue balls bought during this run. The loss offer appears only while this is below 2,
    /// and it is passed to GetVictoryRewardsForRank. Only ResetRewardsCollected sets it back to
    /// zero.
    /// </summary>
    int RewardsCollected;

    /// <summary>
    /// Summary slots filled by GenerateOutcome: 0 score, 1 shooters left, 2 win bonus, 3 shots
    /// scored, 4 shots taken, 5 to 8 streak, multishot, ricochet and shooter errors, 9 time bonus,
    /// 10 ejections, 11 marbles exited, 12 time in seconds, 13 win flag, 19 total score.
    /// </summary>
    float[] OutcomeHolder;

    /// <summary>
    /// True from GenerateOutcome until the counters finish or are skipped. It decides whether a tap
    /// finishes the counters or flips between screens.
    /// </summary>
    bool SpinningOutcome;
    bool Outcome;

    public UnityAction QuitAction { get; set; }

    /// <summary>
    /// Filled from TranslateArcadeString on each open. [0] is the zero-based rank (shown as +1, and
    /// passed as +1 to price and reward lookups), [1] is the number of filled stars and [2] the
    /// number of visible stars.
    /// </summary>
    int[] CurrentProgress;

    bool CurrencyRewardPossible;
    bool AdRewardPossible;
    /// <summary>
    /// -1 means no highscore entry is pending. Any value above -1 makes the menu skip button open
    /// the name entry window.
    /// </summary>
    int HighscoreRecordPositionHolder = -1;

    //------------------------------ Parent events ------------------------------

    public void OpenOutcomeWindow(bool Win)
    {
        // Opening while the game menu is exiting is ignored, so none of the state below is reset.
        if(GameMenu.Exiting)
        {
            return;
        }

        CurrencyUpdates = null;

        // Both button sounds are muted while the results spin; HighscoreInsert turns the secondary
        // sound back on.
        ButtonControl.SecondarySound = false;
        ButtonControl.PrimarySound = false;
        Outcome = Win;
        HighscoreRecordPositionHolder = -1;

        // Restart is the default; UpdateArcadeProgress swaps it for the next-rank button when the
        // result is 2.
        RestartButton.SetActive(true);
        NextRankButton.SetActive(false);

        CurrentProgress = ArcadeHelperFunctions.TranslateArcadeString();

        ProgressionIndicator.PopulateProgressionIndicator("Arcade", null, ArcadeHelperFunctions.ArcadeModeProgress);

        // The rotation dome is disabled while the panel is up, and CloseOutcomeWindow enables it
        // again.
        Persist.PocketRotationDome.enabled = false;

        if (Outcome)
        {
            OutcomeFlags[0].gameObject.SetActive(true);
            OutcomeFlags[1].gameObject.SetActive(false);

            // Win analytics are sent right away; a loss is only reported later, once the player
            // stops or cancels the extra cue ball offer.
            SendOutcomeAnalyticsEvent(true);

            ProgressionIndicator.OutcomeElementCanvasGroup = OutcomeFlags[0];

            if (Persist.Sound != null)
            {
                Persist.Sound.AudioPlayOneShot(11);
            }

            // Progress only advances when the level played comes directly after the stored rank,
            // e.g. level Index 3 with CurrentProgress[0] = 2. Replaying an earlier rank grants no
            // star.
            if (Persist.PocketGameplay.PlaygroundStartControl.CurrentLevel.Index - 1 == CurrentProgress[0])
            {
                UpdateArcadeProgress();
            }

            AchievementControl.UnlockXOGGV(Persist.PocketGameplay.RemainingShooters.ShootersCount);
        }
        else
        {
            OutcomeFlags[0].gameObject.SetActive(false);
            OutcomeFlags[1].gameObject.SetActive(true);

            ProgressionIndicator.OutcomeElementCanvasGroup = OutcomeFlags[1];

            if (Persist.Sound != null)
            {
                Persist.Sound.AudioPlayOneShot(12);
            }
        }

        // UpdateRankIndicators runs after UpdateArcadeProgress so a star earned on this win
        // already shows as filled. It also needs Outcome to decide whether to make room for the
        // reward holder.
        RewardPlayer();
        UpdateRankIndicators();

        Persist.PocketGameplay.PauseGame();

        RewardButtonMenu.SetActive(false);

        // The in-game score text is synced to the final score before its notifiers are cleared.
        Persist.PocketGameplay.ScoreControl.ScoreIndicator.ScoreText.text = Persist.PocketGameplay.ScoreControl.Score.ToString();
        Persist.PocketGameplay.ScoreControl.ResetNotifiers();

        ToggleScreen(false);

        // The panel size is divided by the background image size on each axis and passed to the
        // shader, e.g. a 1104x903 panel over a 1104x903 image gives (1, 1).
        Vector2 BackgroundMaterialMultiplier = OutcomeSelectionRectTransform.sizeDelta/BackgroundControlInput.ImageRectTransform.sizeDelta;

        BackgroundControlInput.BackgroundMaterial.SetFloat("_Width", BackgroundMaterialMultiplier.x);
        BackgroundControlInput.BackgroundMaterial.SetFloat("_Height", BackgroundMaterialMultiplier.y);

        OutcomeSelection.SetActive(true);

        // Must run before the branch below, which reads AdRewardPossible and
        // CurrencyRewardPossible.
        FlagExtraCueBallsOptions();

        // GenerateOutcome only starts once this transition completes, so the counters do not spin
        // behind the opening animation.
        BackgroundControlInput.OutcomeTransitionInitiate(new Vector2((400f - 85f) / BackgroundControlInput.ImageRectTransform.sizeDelta.y, BackgroundMaterialMultiplier.y), delegate { GenerateOutcome(Win); });

        // The continue offer is shown only on a loss with fewer than two purchases. With
        // RewardsCollected at 2 the else branch goes straight to stage 2.
        if(Outcome == false && RewardsCollected < 2)
        {
            if (AdRewardPossible == true || CurrencyRewardPossible == true)
            {
                // The prompt waits for stage 1 to finish. "Play On" leaves the window open and
                // goes into StartRewardProcess, while "Stop" continues to stage 2 and reports the
                // loss.
                BackgroundControlInput.OutcomeTransitionStage1FinishAction = delegate
                {
                    InputWindow.InitiateBooleanChoice("Would you like to get 1 more cue ball and continue playing?", 0,
                        new InputWindowButton { ButtonColor = Color.yellow, ButtonText = "Play On", ButtonAction = StartRewardProcess, CloseInputWindow = false },
                        new InputWindowButton { ButtonColor = Color.red, ButtonText = "Stop", ButtonAction = delegate { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(false); }, CloseInputWindow = true }
                        );

                    InputWindow.Holder.anchoredPosition = new Vector2(0, -92.32993f);
                };
            }
            else
            {
                BackgroundControlInput.OutcomeTransitionStage1FinishAction = delegate
                {
                    BackgroundControlInput.StartOutcomeTransitionStage2(0f);

                    if(Outcome == false)
                    {
                        SendOutcomeAnalyticsEvent(false);
                    }
                };
            }
        }
        else
        {
            // Covers wins and losses whose offer is used up. Only the loss is reported here
            // because the win was already sent at open.
            BackgroundControlInput.OutcomeTransitionStage1FinishAction = delegate
            {
                BackgroundControlInput.StartOutcomeTransitionStage2(0f);

                if (Outcome == false)
                {
                    SendOutcomeAnalyticsEvent(false);
                }
            };
        }

        HighscoreToken.SetActive(false);

        ProgressionIndicator.SetProgressionIndicators(ArcadeHelperFunctions.ArcadeModeProgress);
    }

    public void SkipTransitionCheck()
    {
        // Taps are ignored while the background is still transitioning.
        if(BackgroundControlInput.Transitioning == false)
        {
            SkipScoreAccumulation();
        }
    }

    public void CloseOutcomeWindow()
    {
        RecordHighscoreName();

        // Once the fade-out ends, the panel and the text and label of all five counters are
        // hidden.
        BackgroundControlInput.TransitionInitiate(false, 0.5f, delegate 
        {
            OutcomeSelection.gameObject.SetActive(false);

            Score.ScoreText.enabled = false;
            Score.ScoreLabel.enabled = false;

            ShootersBonus.ScoreText.enabled = false;
            ShootersBonus.ScoreLabel.enabled = false;

            TimeBonus.ScoreText.enabled = false;
            TimeBonus.ScoreLabel.enabled = false;

            WinBonus.ScoreText.enabled = false;
            WinBonus.ScoreLabel.enabled = false;

            TotalScore.ScoreText.enabled = false;
            TotalScore.ScoreLabel.enabled = false;
        });

        if(Persist.PhysicsAudio.LoopAudioSource != null)
        {
            Persist.PhysicsAudio.LoopAudioSource.volume = 0;
        }

        // Cleared so a later InputFinish cannot run an action left from this round.
        QuitAction = null;

        ProgressionIndicator.CleanUpProgressionIndicator(GameMenu.Exiting);
        Persist.CurrencyWindow.ToggleCurrencyWindow(false);

        Persist.PocketRotationDome.enabled = true;
    }

    //------------------------------ Rewards ------------------------------

    public void StartRewardProcess()
    {
        // Picks the dialog from the purchase flags: both flags give watch ad, gems or cancel, ad
        // only gives watch ad or cancel, and otherwise gems or cancel. Every Cancel continues to
        // transition stage 2 and reports the loss. Other dialogs also come back here as their back
        // or cancel target.
        if(Persist.CurrencyWindow != null)
        {
            Persist.CurrencyWindow.ToggleCurrencyWindow(true);
        }

        HighscoreRecordPositionHolder = -1;

        Persist.CurrencyWindow.ToggleCurrencyWindow(true);

        if (AdRewardPossible == true && CurrencyRewardPossible == true)
        {
            InputWindow.InitiateTripleChoice("Would you like to watch an ad or spend some gems?", 0, 
                new InputWindowButton { ButtonText = "Watch Ad", ButtonColor = Color.yellow, ButtonAction = TriggerRewardedAd }, 
                new InputWindowButton { ButtonText = "Use gems", ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f),ButtonAction = CurrencyChoiceInputWindow },
                new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = delegate { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(false); }, CloseInputWindow = true }
                );

            InputWindow.Holder.anchoredPosition = new Vector2(0, -92.32993f);
        }
        else if(AdRewardPossible == true)
        {
            InputWindow.InitiateBooleanChoice("Would you like to watch an ad for an extra cue ball?", 0,
                new InputWindowButton { ButtonText = "Watch Ad", ButtonColor = Color.yellow, ButtonAction = TriggerRewardedAd },
                new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = delegate { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(false); }, CloseInputWindow = true }
                );

            InputWindow.Holder.anchoredPosition = new Vector2(0, -92.32993f);

        }
        else
        {
            InputWindow.InitiateBooleanChoice("Would you like to spend some gems for an extra cue ball?", 0, 
                new InputWindowButton { ButtonText = "Use gems", ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = CurrencyChoiceInputWindow },
                new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = delegate { BackgroundControlInput.StartOutcomeTransitionStage2(0.5f); SendOutcomeAnalyticsEvent(false); }, CloseInputWindow = true }
                );

            InputWindow.Holder.anchoredPosition = new Vector2(0, -92.32993f);
        }
    }

    void TriggerRewardedAd()
    {

    }

    /// <summary>
    /// Prices come from the one-based rank, CurrentProgress[0] + 1. The first button shows
    /// Prices[0] and buys with currency type 1, the second shows Prices[1] and buys with type 2.
    /// Cancel goes back to StartRewardProcess.
    /// </summary>
    void CurrencyChoiceInputWindow()
    {
        float[] Prices = ArcadeHelperFunctions.GetExtraCueBallsPricesForRank(CurrentProgress[0] + 1);

        InputWindow.ShowCurrencyFlags();

        InputWindow.InitiateTripleChoice("Would you like to spend yellow gems or red gems?", 0,
                new InputWindowButton { ButtonText = Prices[0].ToString(), ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = delegate 
                {
                    ConfirmBuyPossibility(1);
                } },
                new InputWindowButton { ButtonText = Prices[1].ToString(), ButtonColor = new Color(0.41f, 0.725f, 0.845f, 1f), ButtonAction = delegate
                {
                    ConfirmBuyPossibility(2);
                } },
                new InputWindowButton { ButtonColor = Color.red, ButtonText = "Cancel", ButtonAction = delegate { StartRewardProcess(); } }
            );

        InputWindow.Holder.anchoredPosition = new Vector2(0, -92.32993f);
    }

    void ConfirmBuyPossibility(int CurrencyTypeInput)
    {
        // The currency type is one-based, so type 2 checks Prices[1] against the second currency.
        // Having too little opens a Back or Cancel dialog instead of spending.
        float[] Prices = ArcadeHelperFunctions.GetExtraCueBallsPricesForRank(CurrentProgress[0] + 1);

        if (Persist.CurrencyWindow.CheckCurrencyAvailability(Prices[CurrencyTypeInput - 1], CurrencyTypeInput))
        {
            SpendInGameCurrency(CurrencyTypeInput);
        }
        else
        {
            InputWindow.InitiateBooleanChoice("You do not have enough " + (CurrencyTypeInput == 1 ? "yellow gems" : "red gems") + " to get an extra cue ball.", 0, 
                new InputWindowButton { ButtonText = "Back", ButtonColor = Color.yellow, ButtonAction = CurrencyChoiceInputWindow },
                new InputWindowButton { ButtonText = "Cancel", ButtonColor = Color.red, ButtonAction = StartRewardProcess }
                );

            InputWindow.Holder.anchoredPosition = new Vector2(0, -92.32993f);
        }
    }

    void SpendInGameCurrency(int CurrencyTypeBeingSpent)
    {
        // The stored balances are checked again here, separately from the currency window's check.
        float[] Prices = ArcadeHelperFunctions.GetExtraCueBallsPricesForRank(CurrentProgress[0] + 1);
        float[] CheckValues = CurrencyControl.GetCurrencyValues();

        bool Success = false;

        // A price of zero or less fails this test and ends in the error dialog, as does a balance
        // below the price.
        if (Prices[CurrencyTypeBeingSpent - 1] > 0 && (CheckValues[CurrencyTypeBeingSpent - 1] >= Prices[CurrencyTypeBeingSpent - 1]))
        {
            Success = true;
        }

        if (Success)
        {
            // The negated price spends the currency. Only after this succeeds is the window
            // refreshed, one shooter added, the purchase counted and play resumed.
            if (CurrencyControl.IncrementCurrency(new IncrementCurrencyInput(-1 * Prices[CurrencyTypeBeingSpent - 1], CurrencyTypeBeingSpent, "Extra Cue Ball")))
            {
                CheckValues = CurrencyControl.GetCurrencyValues();
                    
                if(Persist.CurrencyWindow != null)
                {
                    Persist.CurrencyWindow.IncrementCurrency(CurrencyTypeBeingSpent);
                }

                Persist.PocketGameplay.RemainingShooters.IncrementShooters(1);

                RewardsCollected += 1;
                HighscoreRecordPositionHolder = -1;

                ResumeIfNotWon();
            }
            else
            {
                Success = false;
            }
        }

        if (Success == false)
        {
            // Any failure shows this message, and "Okay" goes back to StartRewardProcess.
            InputWindow.InitiateInformation("Something went wrong, try again later.", new InputWindowButton { ButtonColor = Color.red, ButtonText = "Okay", ButtonAction = delegate { StartRewardProcess(); } });
            InputWindow.Holder.anchoredPosition = new Vector2(0, -92.32993f);
        }
    }

    void FlagExtraCueBallsOptions()
    {
        float[] Prices = ArcadeHelperFunctions.GetExtraCueBallsPricesForRank(CurrentProgress[0] + 1);

        // Both flags are reset on every open. The currency flag is set only when a currency window
        // exists and either the first or the second price is affordable.
        AdRewardPossible = false;
        CurrencyRewardPossible = false;

        float[] CurrentCurrencyValues = CurrencyControl.GetCurrencyValues();

        if (Persist.CurrencyWindow != null)
        {
            if (Persist.CurrencyWindow.CheckCurrencyAvailability(Prices[0], 1))
            {
                CurrencyRewardPossible = true;
            }
            else if (Persist.CurrencyWindow.CheckCurrencyAvailability(Prices[1], 2))
            {
                CurrencyRewardPossible = true;
            }
        }
    }

    void SetUpRewardButton()
    {
        
    }

    void ResumeIfNotWon()
    {
        // The dialog closes in every case. The panel closes and the game resumes only when
        // PocketedMarblesCount(true) returns false; otherwise the panel stays up.
        InputWindow.CloseInputWindow();

        if (Persist.PocketGameplay.PocketedMarblesCount(true) == false)
        {
            HideRewardButtons();
            CloseOutcomeWindow();
            Persist.PocketGameplay.ResumeGame(false);
        }
    }

    bool HighscoreInsert()
    {
        // Runs when the total counter finishes, through its callback, or when the spin is skipped.
        // It ends the spin state and turns the secondary button sound back on.
        HighscoreRecordPositionHolder = -1;
        ButtonControl.SecondarySound = true;
        SpinningOutcome = false;

        if (Outcome)
        {
            // On a win it passes the ratio of shots scored to shots taken and the zero-based rank.
            AchievementControl.UnlockBHQH6(OutcomeHolder[3] / OutcomeHolder[4], CurrentProgress[0]);

            if(Persist.CurrencyWindow != null)
            {
                if(CurrencyUpdates != null)
                {
                    // Applies the deferred currency window updates built by RewardPlayer.
                    CurrencyUpdates.Invoke();
                }
            }
        }

        // Slot 19 holds the total score written at the end of GenerateOutcome.
        AchievementControl.UnlockK759O(OutcomeHolder[19]);

        ProgressionIndicator.TriggerFlashing();

        // Always returns false, so in SkipScoreAccumulationMenuButton only a pending highscore
        // position can open name entry.
        return false;
    }

    void HideRewardButtons()
    {
        InputWindow.Button1.gameObject.SetActive(false);
        RewardButtonMenu.SetActive(false);
    }

    /// <summary>
    /// The stats screen makes the panel 1104x1013 and the score screen makes it 1104x903. The
    /// shader multipliers are recomputed each time so the background follows the new height.
    /// </summary>
    public void ToggleScreen(bool ShowStats)
    {
        if (ShowStats)
        {
            StatsScreen.SetActive(true);
            ScoreScreen.SetActive(false);

            OutcomeSelectionRectTransform.sizeDelta = new Vector2(1104, 1013);

            Vector2 BackgroundMaterialMultiplier = OutcomeSelectionRectTransform.sizeDelta / BackgroundControlInput.ImageRectTransform.sizeDelta;

            BackgroundControlInput.BackgroundMaterial.SetFloat("_Width", BackgroundMaterialMultiplier.x);
            BackgroundControlInput.BackgroundMaterial.SetFloat("_Height", BackgroundMaterialMultiplier.y);
        }
        else
        {
            ScoreScreen.SetActive(true);
            StatsScreen.SetActive(false);

            OutcomeSelectionRectTransform.sizeDelta = new Vector2(1104, 903);

            Vector2 BackgroundMaterialMultiplier = OutcomeSelectionRectTransform.sizeDelta / BackgroundControlInput.ImageRectTransform.sizeDelta;

            BackgroundControlInput.BackgroundMaterial.SetFloat("_Width", BackgroundMaterialMultiplier.x);
            BackgroundControlInput.BackgroundMaterial.SetFloat("_Height", BackgroundMaterialMultiplier.y);
        }
    }

    void InputFinish()
    {
        // The action runs at most once and is then cleared.
        if (QuitAction != null)
        {
            QuitAction();
            QuitAction = null;
        }

        HighscoreRecordPositionHolder = -1;
    }

    void RecordHighscoreName()
    {
        
    }

    void GenerateOutcome(bool WinInput)
    {
        // The counters run one after another. Each starts at the running delay and lasts value /
        // 1500, clamped to between 0.5 and 2 seconds.
        float AccumulatedDurations = 0.5f;
        float Duration = 0;
        float Cap = 1500;
        float MinDuration = 0.5f;
        float MaxDuration = 2;

        OutcomeHolder = new float[20];
        OutcomeHolder[0] = Persist.PocketGameplay.ScoreControl.GetSummaryData("Score");
        OutcomeHolder[1] = Persist.PocketGameplay.ScoreControl.GetSummaryData("ShootersLeft");
        OutcomeHolder[2] = Persist.PocketGameplay.ScoreControl.GetSummaryData("WinBonus");
        OutcomeHolder[3] = Persist.PocketGameplay.ScoreControl.GetSummaryData("ShotsScored");
        OutcomeHolder[4] = Persist.PocketGameplay.ScoreControl.GetSummaryData("ShotsTaken");
        OutcomeHolder[5] = Persist.PocketGameplay.ScoreControl.GetSummaryData("HighestStreak");
        OutcomeHolder[6] = Persist.PocketGameplay.ScoreControl.GetSummaryData("Multishot");
        OutcomeHolder[7] = Persist.PocketGameplay.ScoreControl.GetSummaryData("Ricochet");
        OutcomeHolder[8] = Persist.PocketGameplay.ScoreControl.GetSummaryData("ShooterErrors");
        OutcomeHolder[9] = Persist.PocketGameplay.ScoreControl.GetSummaryData("TimeBonus");
        OutcomeHolder[10] = Persist.PocketGameplay.ScoreControl.GetSummaryData("Ejections");
        OutcomeHolder[11] = Persist.PocketGameplay.ScoreControl.GetSummaryData("MarblesExited");
        OutcomeHolder[12] = Persist.PocketGameplay.ScoreControl.GetSummaryData("Time");

        // Example: a score of 900 runs 0.6 s starting at 0.5. Shooters of 300 give 0.2, clamped to
        // 0.5 and starting at 1.1, so the next counter starts at 1.6.
        Duration = Mathf.Clamp((OutcomeHolder[0]) / Cap, MinDuration, MaxDuration);
        Score.UpdateScoreCustom(OutcomeHolder[0], AccumulatedDurations, Duration);
        AccumulatedDurations += Duration;

        Duration = Mathf.Clamp((OutcomeHolder[1]) / Cap, MinDuration, MaxDuration);
        ShootersBonus.UpdateScoreCustom(OutcomeHolder[1], AccumulatedDurations, Duration);
        AccumulatedDurations += Duration;

        // On a loss the win and time bonuses are set to zero before their counters start, so they
        // show 0, still take 0.5 s each and drop out of the total.
        if (WinInput)
        {
            OutcomeHolder[13] = 1;
        }
        else
        {
            OutcomeHolder[13] = 0;
            OutcomeHolder[2] = 0;
            OutcomeHolder[9] = 0;
        }

        Duration = Mathf.Clamp((OutcomeHolder[9]) / Cap, MinDuration, MaxDuration);
        TimeBonus.UpdateScoreCustom(OutcomeHolder[9], AccumulatedDurations, Duration);
        AccumulatedDurations += Duration;

        Duration = Mathf.Clamp((OutcomeHolder[2]) / Cap, MinDuration, MaxDuration);
        WinBonus.UpdateScoreCustom(OutcomeHolder[2], AccumulatedDurations, Duration);
        AccumulatedDurations += Duration;

        Duration = Mathf.Clamp((OutcomeHolder[0] + OutcomeHolder[1] + OutcomeHolder[2] + OutcomeHolder[9]) / Cap, MinDuration, MaxDuration);
        // The total counter's callback runs HighscoreInsert, which reads slot 19 set below. The
        // callback fires after this method returns, so slot 19 is already filled.
        TotalScore.UpdateScoreCustom(OutcomeHolder[0] + OutcomeHolder[1] + OutcomeHolder[2] + OutcomeHolder[9], AccumulatedDurations, Duration, delegate { HighscoreInsert(); });

        SpinningOutcome = true;

        // Zero shots taken shows 0% rather than dividing 0 by 0.
        Accuracy.text = System.Math.Round((OutcomeHolder[4] == 0 ? 0 : OutcomeHolder[3] / OutcomeHolder[4] * 100), 1).ToString() + "%";

        LongestStreak.text = System.Math.Round(OutcomeHolder[5]).ToString();
        BiggestMultishot.text = System.Math.Round(OutcomeHolder[6]).ToString();
        RicochetShots.text = System.Math.Round(OutcomeHolder[7]).ToString();
        ShooterErrors.text = System.Math.Round(OutcomeHolder[8]).ToString();
        Ejections.text = System.Math.Round(OutcomeHolder[10]).ToString();
        MarblesLost.text = System.Math.Round(OutcomeHolder[11]).ToString();
        // "mm" is the minutes part of the TimeSpan, so 125 s shows 02:05 and hours are dropped
        // (3725 s also shows 02:05).
        Time.text = System.TimeSpan.FromSeconds(OutcomeHolder[12]).ToString(@"mm\:ss");

        OutcomeHolder[19] = OutcomeHolder[0] + OutcomeHolder[1] + OutcomeHolder[2] + OutcomeHolder[9];
    }

    void SkipScoreAccumulation()
    {
        // The first tap finishes every counter at once and runs HighscoreInsert. Later taps switch
        // between the score and stats screens.
        if (SpinningOutcome)
        {
            Score.InstantFinish();
            ShootersBonus.InstantFinish();
            TimeBonus.InstantFinish();
            WinBonus.InstantFinish();
            TotalScore.InstantFinish();

            SpinningOutcome = false;

            HighscoreInsert();
        }
        else
        {
            if (StatsScreen.activeSelf)
            {
                ToggleScreen(false);
            }
            else
            {
                ToggleScreen(true);
            }
        }
    }

    public bool SkipScoreAccumulationMenuButton()
    {
        // Returns whether the name entry window was opened. That happens when a highscore position
        // is pending or when HighscoreInsert returns true after finishing a spin.
        bool CalledByOutcome = false;

        if(HighscoreRecordPositionHolder > -1)
        {
            CalledByOutcome = true;
        }

        if (SpinningOutcome)
        {
            Score.InstantFinish();
            ShootersBonus.InstantFinish();
            TimeBonus.InstantFinish();
            WinBonus.InstantFinish();
            TotalScore.InstantFinish();

            SpinningOutcome = false;

            CalledByOutcome = HighscoreInsert();
        }

        if (CalledByOutcome)
        {
            // The name field starts with the "Player" preference, and Save calls InputFinish.
            InputWindow.Initiate("You achieved a new highscore!\n\nEnter your name below:", "", PlayerPrefs.GetString("Player"), "Confirm Only", 15, 
                new InputWindowButton { ButtonAction = delegate { InputFinish(); }, ButtonColor = new Color(191 / 255f, 239 / 255f, 49 / 255f), ButtonText = "Save" },
                new InputWindowButton { ButtonAction = null, ButtonColor = new Color(1f, 0.1830188f, 0.1830188f, 1f), ButtonText = "Cancel" }
                );
        }

        return CalledByOutcome;
    }

    //------------------------------ Arcade ------------------------------
    void UpdateArcadeProgress()
    {
        // A result of 0 changes nothing. Any other result adds a star to the local
        // CurrentProgress[1] so the indicators match, and a result of 2 also swaps Restart for the
        // next-rank button.
        int ProgressionResult = ArcadeHelperFunctions.UpdateArcadeProgress();

        if (ProgressionResult != 0)
        {
            CurrentProgress[1] += 1;

            if (ProgressionResult == 2)
            {
                NextRankButton.SetActive(true);
                RestartButton.SetActive(false);
            }
        }
    }

    public void LoadNextRank()
    {
        // The restart context is set before the restart so the playground loads the next level.
        Persist.PocketGameplay.PlaygroundStartControl.RestartContext = "Next Level";

        Persist.PocketGameplay.PlaygroundStartControl.RestartPlayground(true);
    }

    //------------------------------ Events ------------------------------
    void FreeShotAdd()
    {
        // While aiming, the forward limit is forced up. During a dome transition the transition is
        // finished first and then the limit is set. Otherwise the dome is only flagged for a free
        // shot. Lights go off in all three cases.
        if (Persist.PocketGameplay.AimingStarted)
        {
            if(Persist.PocketRotationDome.LimitForward != Vector3.up)
            {
                Persist.PocketRotationDome.LimitForward = Vector3.up;
            }
        }
        else if (Persist.PocketRotationDome.Transition)
        {
            Persist.PocketRotationDome.TransitionFinish();
            Persist.PocketRotationDome.LimitForward = Vector3.up;
        }
        else
        {
            Persist.PocketRotationDome.FreeShot = true;
        }

        Persist.PocketRotationDome.LightControl.BorderLightingTurnOff();
        Persist.PocketRotationDome.LightControl.ForceTurnOffLights();
    }

    void RewardPlayer()
    {
        // On a win, rewards depend on the one-based rank and on the purchases made. The stored
        // balances change now in one batched call, while the window updates wait in
        // CurrencyUpdates.
        if (Outcome)
        {
            float[] Rewards = ArcadeHelperFunctions.GetVictoryRewardsForRank(CurrentProgress[0] + 1, RewardsCollected);
            List<IncrementCurrencyInput> IncrementCurrencyInputHolder = new List<IncrementCurrencyInput>();

            Currency1RewardHolderRectTransform.transform.parent.gameObject.SetActive(true);
            Persist.CurrencyWindow.ToggleCurrencyWindow(true);

            CurrencyRewardIndicators[0].text = "+" + Rewards[0].ToString();           
            CurrencyUpdates = new UnityEvent();
            IncrementCurrencyInputHolder.Add(new IncrementCurrencyInput(Rewards[0], 1, "WinRank" + (CurrentProgress[0] + 1).ToString()));
            CurrencyUpdates.AddListener(delegate { Persist.CurrencyWindow.IncrementCurrency(1); });

            // With no second reward its indicator is hidden and the first sits at the origin.
            // Otherwise the first is moved up 19.5 to share space.
            if (Rewards[1] == 0)
            {
                Currency1RewardHolderRectTransform.anchoredPosition = Vector3.zero;

                CurrencyRewardIndicators[1].transform.parent.gameObject.SetActive(false);
            }
            else
            {
                Currency1RewardHolderRectTransform.anchoredPosition = new Vector3(0, 19.5f, 0);

                CurrencyRewardIndicators[1].transform.parent.gameObject.SetActive(true);

                CurrencyRewardIndicators[1].text = "+" + Rewards[1].ToString();
                IncrementCurrencyInputHolder.Add(new IncrementCurrencyInput(Rewards[1], 2, "WinRank" + (CurrentProgress[0] + 1).ToString()));
                CurrencyUpdates.AddListener(delegate { Persist.CurrencyWindow.IncrementCurrency(2); });
            }

            CurrencyControl.IncrementCurrency(IncrementCurrencyInputHolder.ToArray());
        }
        else
        {
            // A loss hides the whole reward holder.
            Currency1RewardHolderRectTransform.transform.parent.gameObject.SetActive(false);
        }
    }

    void UpdateRankIndicators()
    {
        int RankHolder;
        float OffsetAccumulation = 0;
        // At the last rank with every star filled, the image index goes one past the rank, e.g. 10
        // ranks, rank 9 and 3 of 3 stars use image 10. The number shown stays rank + 1.
        RankHolder = CurrentProgress[0];

        if(CurrentProgress[1] == CurrentProgress[2] && RankHolder == ArcadeHelperFunctions.TotalRanksCount - 1)
        {
            RankHolder += 1;
        }

        ArcadeHelperFunctions.SetUpRankImage(RankIndicatorImage, RankImages, RankHolder, 1);
        RankIndicator.text = (CurrentProgress[0] + 1).ToString();

        StarIndicators[0].gameObject.SetActive(false);
        StarIndicators[1].gameObject.SetActive(false);
        StarIndicators[2].gameObject.SetActive(false);

        // Stars below [2] are shown and each adds 64 to the width; stars below [1] are yellow and
        // the rest gray. Example: [1] = 1 and [2] = 3 give three stars, the first yellow, width
        // 192.
        for (int i = 0; i < 3; i++)
        {
            if (i < CurrentProgress[2])
            {
                StarIndicators[i].gameObject.SetActive(true);

                OffsetAccumulation += 64;
            }

            if (i < CurrentProgress[1])
            {
                StarIndicators[i].color = new Color(1f, 0.92f, 0.016f);
            }
            else
            {
                StarIndicators[i].color = Color.gray;
            }
        }

        StarIndicatorsHolderRectTransform.sizeDelta = new Vector2(OffsetAccumulation, 64);

        // Continuing the example, 192 + 145 = 337. A win adds 34, places the reward holder at 371
        // and adds 135 for 506; a loss keeps 337.
        OffsetAccumulation += 145;

        if (Outcome)
        {
            OffsetAccumulation += 34;

            CurrencyRewardsHolderRectTransform.anchoredPosition = new Vector2(OffsetAccumulation, -7);

            OffsetAccumulation += 135;
        }

        OutcomeHelpersHolderRectTransform.sizeDelta = new Vector2(OffsetAccumulation, 90);
    }

    public void ResetRewardsCollected()
    {
        // This is the only place the purchase count goes back to zero, so it must be called
        // wherever a fresh run starts.
        RewardsCollected = 0;
    }

    void SendOutcomeAnalyticsEvent(bool Outcome)
    {
        // The parameter hides the Outcome field. The level index is sent as text along with the
        // passed result.
        AnalyticsComponent.SendProgressEvent("Arcade", Persist.PocketGameplay.PlaygroundStartControl.CurrentLevel.Index.ToString(), -1, Outcome);
    }
}
