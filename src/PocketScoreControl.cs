/*
 * Keeps the playground score, streak and per-round counters, and shows short text notices for
 * scoring events. IncrementScore chooses its work by substrings of an event name: "Reset" clears
 * everything, "PocketedMarble" adds the pocketing score with streak, multishot and ricochet
 * bonuses, "StreakEnded" pays the pending streak bonus, and "Ejection" wipes the score. Notices
 * come from the fixed Holder pool and wait in CurrentActiveNotifiers, where only the head fades
 * and TriggerMove advances the rest. GetSummaryData turns the counters into the values read for
 * the round summary.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Attached to a GameObject component within the Pocket scene. This controls all score elements that are displayed within the playground for the player.

public class PocketScoreControl : MonoBehaviour
{
    #region Declarations

    public ScoreUpdateSpinning ScoreIndicator;
    public Gradient ScoreHighlightRange;
    public RectTransform NotifierHolder;
    public TextFadeawayMoving[] Holder;

    public float Score {get; set;}
    public int Streak {get; set;}
    /// <summary>
    /// Ordered queue of shown notices, head first. ResetNotifiers creates it, so
    /// IncrementScore("Reset") must run before any notice is shown.
    /// </summary>
    public List<TextFadeawayMoving> CurrentActiveNotifiers {get;set;}

    // VictoryControl data.

    public int ShotsTaken {get;set;}
    public int EjectionsCount {get;set;}
    public int ShooterErrors {get;set;}
    public int MarblesExited {get;set;}
    /// <summary>
    /// Apart from ShotsTaken, these counters are only zeroed in this class.
    /// </summary>
    public int ShotsScored {get;set;}

    // Private

    int HighestStreak;
    int RicochetCount;
    int HighestMultishot;

    /// <summary>
    /// Grows with Streak but is cleared only by ResetStreak, not by Reset.
    /// </summary>
    public int AchievementStreak {get;set;}

    // Score Holders
    public int PocketingScoreIncrement = 200;
    /// <summary>
    /// Bonus for each streak step beyond the first: a streak of n adds (n - 1) × 25.
    /// </summary>
    public int StreakScoreIncrement = 25;
    public int RicochetScoreIncrement = 100;
    public int ShooterLeftBonus = 500;

    #endregion

    #region Functions

    // Once the premise of the score control has been setup, let the scripts control the readable elements of the Canvas.

    public void IncrementScore(string EventType, int Multiplier)
    {
        Color NotifierTextColor = Color.white;
        // Computed before the event is handled. The two fractions choose the notice colour, and
        // StreakScore is also the pending bonus that StreakEnded pays out.
        float ScoreFractionMarbles = (float)Streak / Persist.PocketMarbleCollection.Count;
        float ScoreFractionMultiplier = Multiplier / 4f;
        int StreakScore = (Streak - 1) * StreakScoreIncrement;
        // Events are matched by substring, so one name can carry a modifier such as Ricochet
        // alongside PocketedMarble.
        bool IsRicochet = EventType.IndexOf("Ricochet") > -1;

        if(EventType == "Reset")
        {
            Score = 0;
            HighestStreak = 0;
            RicochetCount = 0;
            ShotsTaken = 0;
            ShotsScored = 0;
            HighestMultishot = 0;
            EjectionsCount = 0;
            ShooterErrors = 0;
            MarblesExited = 0;
            ScoreIndicator.ResetScore();
            Streak = 0;
            // When resetting, any notifiers currently active should be deactivated.
            ResetNotifiers();
            return;
        }

        // With Streak 3, Multiplier 2 and no ricochet, StreakScore is 50, the increment 250, and
        // Score grows by 500. A ricochet adds a flat 100 that is not multiplied.
        if(EventType.IndexOf("PocketedMarble") > -1)
        {
            int ScoreIncrement = PocketingScoreIncrement;
            if(Streak > 1)
            {
                if(Streak > HighestStreak)
                {
                    HighestStreak = Streak;
                }
                ScoreIncrement += StreakScore;
            }
            Score += ScoreIncrement * Multiplier;

            if(Multiplier > HighestMultishot)
            {
                HighestMultishot = Multiplier;
            }

            if(IsRicochet)
            {
                RicochetCount += 1;
                Score += RicochetScoreIncrement;
                AchievementControl.UnlockWNRH5(RicochetCount);
            }

            ScoreIndicator.UpdateScore(Score);

            // The colour follows the higher fraction: with 10 marbles, Streak 3 gives 0.3 and
            // Multiplier 2 gives 0.5, so 0.5 is evaluated.
            if(ScoreFractionMultiplier > ScoreFractionMarbles && Multiplier > 1)
            {
                NotifierTextColor = ScoreHighlightRange.Evaluate(ScoreFractionMultiplier);
            }
            else
            {
                NotifierTextColor = ScoreHighlightRange.Evaluate(ScoreFractionMarbles);
            }

            if(Streak > 1)
            {
                ActivateFadeaway("Streak (x" + Streak.ToString() + "): +" + StreakScore.ToString(),NotifierTextColor);
            }

            if(Multiplier > 1)
            {
                ActivateFadeaway("Multishot: x" + Multiplier.ToString(),NotifierTextColor);
            }

            if(IsRicochet)
            {
                ActivateFadeaway("Ricochet: +" + RicochetScoreIncrement.ToString(),NotifierTextColor);
            }

            // The return keeps a pocketing event from also reaching the StreakEnded and Ejection
            // checks.
            AchievementControl.Unlock3UB6K(Multiplier);
            return;
        }

        // These two checks do not return, so a name containing both pays the streak bonus and then
        // wipes the score.
        if(EventType.IndexOf("StreakEnded") > -1)
        {
            Score += StreakScore;
            NotifierTextColor = Color.white;
            ScoreIndicator.UpdateScore(Score);
            ActivateFadeaway("Streak Ended: +" + StreakScore.ToString(),NotifierTextColor);
        }

        if(EventType.IndexOf("Ejection") > -1)
        {
            NotifierTextColor = Color.red;
            // The notice shows the score being lost before it is zeroed.
            ActivateFadeaway("Ejection: -" + Score,NotifierTextColor);
            Score = 0;
            ScoreIndicator.UpdateScore(Score);
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    public void IncrementShotsTaken()
    {
        ShotsTaken += 1;
        AchievementControl.UnlockDNP2S(ShotsTaken);
    }

    // ------------------------------------------------------------------------------------------------------------------

    // Get the next TextFadeawayMoving object that is not active.

    TextFadeawayMoving GetNextTextFadeawayMoving()
    {
        // Returns the first inactive notifier; if all are active, Holder[0] is reused.
        TextFadeawayMoving Element = Holder[0];
        for (int Counter = 0; Counter < Holder.Length;Counter++)
        {
            if(Holder[Counter].gameObject.activeSelf == false)
            {
                Element = Holder[Counter];
                break;
            }
        }
        return Element;
    }

    // ------------------------------------------------------------------------------------------------------------------

    // Show a score notice: the next free notifier joins the queue below the active ones; the first in the queue fades, then TriggerMove moves the rest up.

    void ActivateFadeaway(string NotifierText, Color NotifierColor)
    {
        TextFadeawayMoving Element = GetNextTextFadeawayMoving();
        Element.MainText.text = NotifierText;
        Element.MainText.color = NotifierColor;
        // Each queued notice sits one row lower, scaled by the canvas: with two already active, a
        // 40-unit row and scale 0.5, it appears 40 units below NotifierHolder.
        Element.MoveHelper.position = NotifierHolder.position - new Vector3(0f, CurrentActiveNotifiers.Count * Element.MoveHelper.rect.height * Persist.PlaygroundCanvas.transform.localScale.x, 0f);
        Element.FinishAction = TriggerMove;
        Element.gameObject.SetActive(true);
        CurrentActiveNotifiers.Add(Element);
        // Only a notice arriving at an empty queue starts fading; later ones wait for TriggerMove.
        if (CurrentActiveNotifiers.Count == 1)
        {
            Element.InitiateFade();
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    // Move notifiers along after completing their course up to the point where/when the light of the element is at its lowest.

    void TriggerMove()
    {
        // Runs when the head finishes; the new head gets InitiateMove(true) and the rest get
        // InitiateMove(false).
        CurrentActiveNotifiers.RemoveAt(0);
        for (int Counter = 0; Counter < CurrentActiveNotifiers.Count;Counter++)
        {
            if(Counter == 0)
            {
                CurrentActiveNotifiers[Counter].InitiateMove(true);
            }
            else
            {
                CurrentActiveNotifiers[Counter].InitiateMove(false);
            }
        }
    }

    // ------------------------------------------------------------------------------------------------------------------

    // Reset any notifiers that are currently active so that the next set of actions results in a fresh state of gameplay.

    public void ResetNotifiers()
    {
        foreach(TextFadeawayMoving Element in Holder)
        {
            // Turns off the whole pool, not only the queued notices, and replaces the queue.
            Element.TurnOff();
        }
        CurrentActiveNotifiers = new List<TextFadeawayMoving>();
    }

    // ------------------------------------------------------------------------------------------------------------------

    public void ResetStreak(bool Instant)
    {
        // A pending bonus exists only for Streak above 1. Without Instant it is paid through
        // StreakEnded with a notice; with Instant the same (Streak - 1) × 25 is added and shown
        // through InstantUpdateScore.
        if(Streak > 1)
        {
            if(!Instant)
            {
                IncrementScore("StreakEnded",1);
            }
            else
            {
                Score += (Streak-1) * StreakScoreIncrement;
                ScoreIndicator.InstantUpdateScore(Score);
            }
        }
        Streak = 0;
        AchievementStreak = 0;
    }

    // ------------------------------------------------------------------------------------------------------------------

    public float GetSummaryData(string Entry)
    {
        // Unknown entries return 0.
        float Output = 0;
        if(Entry == "Score"){Output = Score;}
        if(Entry == "HighestStreak"){Output = HighestStreak;}
        if(Entry == "Ricochet"){Output = RicochetCount;}
        if(Entry == "Multishot"){Output = HighestMultishot;}
        if(Entry == "ShotsScored"){Output = ShotsScored;}
        if(Entry == "ShotsTaken"){Output = ShotsTaken;}
        // Elapsed play time: ejections times the cycle length, minus the remaining time, rounded.
        // Two 60-second ejections with 25 seconds left give 95.
        if(Entry == "Time"){Output = (float)System.Math.Round(EjectionsCount * Persist.PocketGameplay.Rake.EjectionCycle.TotalSeconds - Persist.PocketGameplay.RemainingTime.TotalSeconds);}
        if(Entry == "Ejections"){Output = EjectionsCount;}
        if(Entry == "ShooterErrors"){Output = ShooterErrors;}
        if(Entry == "MarblesExited"){Output = MarblesExited;}
        if(Entry == "ShootersLeft"){Output = Persist.PocketGameplay.RemainingShooters.ShootersCount * ShooterLeftBonus;}
        if(Entry == "WinBonus"){Output = Persist.PocketGameplay.PlaygroundStartControl.CurrentLevel.WinBonus;}
        // Remaining seconds times the level's TimeBonus rate, rounded to a whole number.
        if(Entry == "TimeBonus"){Output = Mathf.RoundToInt((float)Persist.PocketGameplay.RemainingTime.TotalSeconds * Persist.PocketGameplay.PlaygroundStartControl.CurrentLevel.TimeBonus);}
        return Output;
    }

    // ------------------------------------------------------------------------------------------------------------------

    public void IncrementStreak()
    {
        Streak += 1;
        AchievementStreak += 1;
        AchievementControl.UnlockWNRH5(AchievementStreak);
    }

    // ------------------------------------------------------------------------------------------------------------------

    #endregion
}
