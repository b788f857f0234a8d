/*
 * Keeps the Spin round's score and statistics and shows scoring events as queued text notices.
 * IncrementScore matches substrings of the event name, so one name can trigger several parts.
 * "Reset" clears everything and must run before the first notice, because ResetNotifiers creates
 * the queue. Notices come from the fixed Holder pool and are chained: each finished fade calls
 * TriggerMove, which drops the head and moves the rest.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SpinScoreControl : MonoBehaviour
{
    public int SpinningScoreIncrement = 200;
    public int StreakScoreIncrement = 25;
    public int RicochetScoreIncrement = 100;
    public int ShooterLeftBonus = 500;
    public ScoreUpdateSpinning ScoreIndicator;
    public Gradient ScoreHighlightRange;
    public RectTransform NotifierHolder;
    public TextFadeawayMoving[] Holder;
    public float Score { get; set; }
    public int Streak { get; set; }
    public List<TextFadeawayMoving> CurrentActiveNotifiers { get; set; }
    public int ShotsTaken { get; set; }
    public int ShooterErrors { get; set; }
    public int ShotsScored { get; set; }
    private int HighestStreak;
    private int RicochetCount;
    private int HighestMultishot;
    private int IndirectScoreCount;

    public void IncrementScore(string EventType, int Multiplier)
    {
        if(EventType == "Reset")
        {
            Score = 0;
            HighestStreak = 0;
            RicochetCount = 0;
            ShotsTaken = 0;
            ShotsScored = 0;
            HighestMultishot = 0;
            ShooterErrors = 0;
            Streak = 0;
            IndirectScoreCount = 0;
            ScoreIndicator.ResetScore();
            ResetNotifiers();
            return;
        }

        // Example with Streak 3 and Multiplier 2: Increment = 200 + 2*25 = 250, so Score rises by
        // 500, and a ricochet adds a flat 100 that is not multiplied. With 9 marbles StreakRatio
        // is 0.33 and MultiplierRatio 0.5, so the colour comes from the gradient at 0.5.
        if(EventType.IndexOf("PocketedMarble") > -1)
        {
            int Increment = SpinningScoreIncrement;
            Color NotificationColor = Color.white;
            float StreakRatio = (float)Streak / Persist.SpinMarbleCollection.Count;
            float MultiplierRatio = Multiplier / 4f;
            // Negative when Streak is 0, but added and shown only when Streak is above 1.
            int StreakScore = (Streak -1) * StreakScoreIncrement;
            bool IsRicochet = EventType.IndexOf("Ricochet") > -1;

            if(Streak > 1)
            {
                if(Streak > HighestStreak)
                {
                    HighestStreak = Streak;
                }

                Increment += StreakScore;
            }

            Score += Increment * Multiplier;

            if(Multiplier > HighestMultishot)
            {
                HighestMultishot = Multiplier;
            }

            if(IsRicochet)
            {
                RicochetCount++;
                AchievementControl.UnlockFWIF8(RicochetCount);
                Score += RicochetScoreIncrement;
            }

            ScoreIndicator.UpdateScore(Score);

            if(MultiplierRatio > StreakRatio && Multiplier > 1)
            {
                NotificationColor = ScoreHighlightRange.Evaluate(MultiplierRatio);
            }
            else
            {
                NotificationColor = ScoreHighlightRange.Evaluate(StreakRatio);
            }

            if(Streak > 1)
            {
                ActivateFadeaway("Streak (x" + Streak.ToString() + "): +" + StreakScore.ToString(), NotificationColor);
            }

            if(Multiplier > 1)
            {
                ActivateFadeaway("Multishot: x" + Multiplier.ToString(), NotificationColor);
            }

            if(IsRicochet)
            {
                ActivateFadeaway("Ricochet: +" + RicochetScoreIncrement.ToString(), NotificationColor);
            }

            return;
        }
        else if(EventType.IndexOf("StreakEnded") > -1)
        {
            // Pays the streak bonus (Streak-1)*25 when a streak ends; ResetStreak sends this event
            // only when Streak is above 1.
            Score += (Streak - 1) * StreakScoreIncrement;
            Color NotificationColor = Color.white;
            int StreakScore = (Streak - 1) * StreakScoreIncrement;
            ScoreIndicator.UpdateScore(Score);
            ActivateFadeaway("Streak Ended: +" + StreakScore.ToString(), NotificationColor);
        }

        // Checked independently of StreakEnded; each indirect score subtracts half the pocket
        // score, 100 with the defaults.
        if(EventType.IndexOf("StillPocketed") > -1)
        {
            Score -= 0.5f * SpinningScoreIncrement;
            Color NotificationColor = Color.red;
            ScoreIndicator.UpdateScore(Score);
            IndirectScoreCount++;
            ActivateFadeaway("Indirect Score: -" + (0.5f * SpinningScoreIncrement).ToString(), NotificationColor);
        }
    }

    /// <summary>
    /// Returns the first inactive notifier in the pool; when all are active it reuses Holder[0].
    /// </summary>
    TextFadeawayMoving GetNextTextFadeawayMoving()
    {
        TextFadeawayMoving NextText = Holder[0];

        for(int i = 0; i < Holder.Length; i++)
        {
            if(!Holder[i].gameObject.activeSelf)
            {
                NextText = Holder[i];
                break;
            }
        }

        return NextText;
    }
    /// <summary>
    /// Shows a score notice: the next free notifier joins the queue below the active ones; the first in the queue fades, then TriggerMove moves the rest up.
    /// </summary>
    void ActivateFadeaway(string NotifierText, Color NotifierColor)
    {
        TextFadeawayMoving Element = GetNextTextFadeawayMoving();
        Element.MainText.text = NotifierText;
        Element.MainText.color = NotifierColor;
        // Places each new notice one row below the notices already active, with the row height
        // scaled by the canvas scale.
        Element.MoveHelper.position = NotifierHolder.position - new Vector3(0f, CurrentActiveNotifiers.Count * Element.MoveHelper.rect.height * Persist.PlaygroundCanvas.transform.localScale.x, 0f);
        Element.FinishAction = TriggerMove;
        Element.gameObject.SetActive(true);
        CurrentActiveNotifiers.Add(Element);
        // Only the first queued notice starts fading; the others wait for TriggerMove.
        if (CurrentActiveNotifiers.Count == 1)
        {
            Element.InitiateFade();
        }
    }
    /// <summary>
    /// Called when a notice finishes: removes the head of the queue and moves the rest up, passing
    /// true only to the new head.
    /// </summary>
    void TriggerMove()
    {
        CurrentActiveNotifiers.RemoveAt(0);

        for(int i = 0; i < CurrentActiveNotifiers.Count; i++)
        {
            if(i == 0)
            {
                CurrentActiveNotifiers[i].InitiateMove(true);
            }
            else
            {
                CurrentActiveNotifiers[i].InitiateMove(false);
            }
        }
    }

    public void ResetNotifiers()
    {
        foreach(TextFadeawayMoving Text in Holder)
        {
            Text.TurnOff();
        }
        CurrentActiveNotifiers = new List<TextFadeawayMoving>();
    }

    /// <summary>
    /// Pays the bonus when Streak is above 1. Without Instant it goes through the animated
    /// StreakEnded notice, and with Instant it goes straight into the score with no notice. The
    /// streak is cleared either way.
    /// </summary>
    public void ResetStreak(bool Instant)
    {
        if(Streak > 1)
        {
            if(!Instant)
            {
                IncrementScore("StreakEnded", 1);
            }
            else
            {
                Score += (Streak - 1) * StreakScoreIncrement;
                ScoreIndicator.InstantUpdateScore(Score);
            }
        }

        Streak = 0;
    }

    /// <summary>
    /// Unknown entries return 0. ShootersLeft is turned into points, e.g. 2 shooters left give 1000
    /// with the default bonus, and WinBonus comes from the current level.
    /// </summary>
    public float GetSummaryData(string Entry)
    {
        float CurrentValue = 0;

        if(Entry == "Score")
        {
            CurrentValue = Score;
        }

        if(Entry == "HighestStreak")
        {
            CurrentValue = HighestStreak;
        }

        if(Entry == "Ricochet")
        {
            CurrentValue = RicochetCount;
        }

        if(Entry == "Multishot")
        {
            CurrentValue = HighestMultishot;
        }

        if(Entry == "ShotsScored")
        {
            CurrentValue = ShotsScored;
        }

        if(Entry == "ShotsTaken")
        {
            CurrentValue = ShotsTaken;
        }

        if(Entry == "ShooterErrors")
        {
            CurrentValue = ShooterErrors;
        }

        if(Entry == "ShootersLeft")
        {
            CurrentValue = Persist.SpinGameplay.RemainingShooters.ShootersCount * ShooterLeftBonus;
        }

        if(Entry == "WinBonus")
        {
            CurrentValue = Persist.SpinGameplay.SpinPlaygroundStartControl.CurrentLevel.WinBonus;
        }

        if(Entry == "IndirectScoreCount")
        {
            CurrentValue = IndirectScoreCount;
        }

        return CurrentValue;
    }
}
