using System.Collections.Generic;

//Unity using block.
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// All send methods do nothing until ToggleAnalytics(true) has run; DebugTest sends events to the
/// console instead of the service.
/// </summary>
public static class AnalyticsComponent
{
    private const string PrimaryAnalytics = "Unity";

    private static bool DebugTest { get; set; }

    private static bool AnalyticsStarted { get; set; }


    public static void ToggleAnalytics (bool Enabled)
    {
        UnityAnalyticsToggle(Enabled);
        AnalyticsStarted = Enabled;

        Debug.Log("Unity Analytics Active: " + Enabled.ToString());
    }

    private static void UnityAnalyticsToggle (bool Flag)
    {
        Analytics.enabled = Flag;
        Analytics.deviceStatsEnabled = Flag;
        // User tracking is limited exactly when analytics is off, so the two settings always flip
        // together.
        Analytics.limitUserTracking = !Flag;
        Analytics.initializeOnStartup = Flag;
    }

    //Progress By Level
    public static void SendProgressEvent (string GameModeInput, string LevelInput, int ResultInput, bool OutcomeInput)
    {
        //Check if the service is active.
        //Unity API Throws an error and crashes the game if an attempt to store the event is done and the service is not active.
        if (AnalyticsStarted)
        {
            //Concatenate separator
            string ConcatenatedFieldRender = GameModeInput + "|" + LevelInput;

            //Prepare event.
            Dictionary<string, object> ProgressEvent = null;

            //If the result is set to an actual result.
            //This means it only grabs for levels with numbers, not other modes like play more or endless.
            if (ResultInput > -1)
            {
                //Store the data within the event.
                ProgressEvent = new Dictionary<string, object>
                {
                    {"Rating", ResultInput }
                };
            }

            if (OutcomeInput == true)
            {
                if (DebugTest)
                {
                    OfflineDebugLog("Completed: " + ConcatenatedFieldRender, ProgressEvent);
                }

                else
                {
                    //Store it in the analytics log.
                    AnalyticsEvent.LevelComplete(ConcatenatedFieldRender, ProgressEvent);
                }

            }

            else
            {
                if (DebugTest)
                {
                    OfflineDebugLog("Failed: " + ConcatenatedFieldRender, ProgressEvent);
                }

                else
                {
                    //Store it in the analytics log.
                    AnalyticsEvent.LevelFail(ConcatenatedFieldRender, ProgressEvent);
                }
            }
        }
    }

    //Fired every time someone starts a tutorial.
    public static void SendTutorialStartEvent(string GameModeInput)
    {
        //Check if the service is active.
        //Unity API Throws an error and crashes the game if an attempt to store the event is done and the service is not active.
        if (AnalyticsStarted)
        {
            //Prepare event.
            Dictionary<string, object> ProgressEvent = null;

            if (DebugTest)
            {
                OfflineDebugLog(GameModeInput + " Tutorial Started.", ProgressEvent);
            }

            else
            {
                //Store it in the analytics log.
                AnalyticsEvent.TutorialStart(GameModeInput, null);
            }
        }
    }

    //Fired every time the player starts a tutorial test.
    public static void SendTutorialTestStartedEvent(string GameModeInput)
    {
        //Check if the service is active.
        //Unity API Throws an error and crashes the game if an attempt to store the event is done and the service is not active.
        if (AnalyticsStarted)
        { 
            if (DebugTest)
            {
                OfflineDebugLog("Tutorial Test for " + GameModeInput + " started.", null);
            }
            else
            {
                // The test start is sent as tutorial step 0.
                AnalyticsEvent.TutorialStep(0, GameModeInput, null);
            }
        }
    }

    //Fired every time the player passes the test.
    public static void SendTutorialTestPassedEvent(string GameModeInput, int StepInput, int Attempts)
    {
        //Prepare event.
        Dictionary<string, object> ProgressEvent = new Dictionary<string, object>
        {
            {"Step", StepInput },
            { "Attempts", Attempts}
        };

        //Check if the service is active.
        //Unity API Throws an error and crashes the game if an attempt to store the event is done and the service is not active.
        if (AnalyticsStarted)
        {
            if (DebugTest)
            {
                OfflineDebugLog("Tutorial Test for " + GameModeInput + " passed.", ProgressEvent);
            }
            else
            {
                AnalyticsEvent.TutorialStep(StepInput, GameModeInput, ProgressEvent);
            }
        }
    }

    //Fired every time the player successfully passes a step in a tutorial.
    public static void SendTutorialProgressEvent(string GameModeInput, int StepInput)
    {
        //Check if the service is active.
        //Unity API Throws an error and crashes the game if an attempt to store the event is done and the service is not active.
        if (AnalyticsStarted)
        {
            //Prepare event.
            Dictionary<string, object> ProgressEvent = new Dictionary<string, object>
            {
            };

            if (DebugTest)
            {
                OfflineDebugLog(GameModeInput + " Tutorial Progress: Step " + StepInput.ToString(), ProgressEvent);
            }
            else
            {
                AnalyticsEvent.TutorialStep(StepInput, GameModeInput, ProgressEvent);
            }
        }
    }

    //Fired every time the player finishes a tutorial.
    public static void SendTutorialFinishEvent(string GameModeInput, bool SkipDoneInput)
    {
        //Check if the service is active.
        //Unity API Throws an error and crashes the game if an attempt to store the event is done and the service is not active.
        if (AnalyticsStarted)
        {
            //Prepare event.
            Dictionary<string, object> ProgressEvent = null;

            if (DebugTest)
            {
                OfflineDebugLog(GameModeInput + " Tutorial Completed.", ProgressEvent);
            }
            else
            {
                //Store it in the analytics log.
                AnalyticsEvent.TutorialComplete(GameModeInput, null);
            }
        }
    }

    public static void SendRewardedAdCompletedEvent(string RewardContextInput)
    {
    }

    public static void SendInterstitialAdEvent(string InterstitialAdContextInput)
    {
    }

    public static void SendInGameCurrencySpentEvent(int CurrencyTypeInput, int CurrencyQuantityInput, string CurrencyPurchaseTypeInput)
    {
        if (AnalyticsStarted)
        {
            //Prepare event.
            Dictionary<string, object> ProgressEvent = new Dictionary<string, object>
            {
                {"CurrencyType", CurrencyTypeInput.ToString()},
                {"CurrencyQuantity", CurrencyQuantityInput.ToString()},
                {"CurrencyPurchaseType", CurrencyPurchaseTypeInput},
            };

            if (DebugTest)
            {
                OfflineDebugLog("InGameCurrencySpent", ProgressEvent);
            }

            else
            {
                // Always reported as soft currency; the numeric currency type is carried only
                // inside the item ID string.
                AnalyticsEvent.ItemSpent(
                AcquisitionType.Soft, //Currency type.
                CurrencyPurchaseTypeInput, //Transaction context.
                CurrencyQuantityInput, //Quantity of currency spent.
                "Currency Type " + CurrencyTypeInput.ToString(), //Item ID.
                null, //Item type.
                null, //Level.
                null, //Transaction ID.
                null);
            }
        }
    }

    private static void OfflineDebugLog (string EventType, Dictionary<string, object> EventInput)
    {
        string OfflineConcatenatedFieldRender = EventType + " Elements:";

        if (EventInput != null)
        {
            foreach (KeyValuePair<string, object> CurrentField in EventInput)
            {
                // The null-conditional operator lets null values print as empty instead of
                // throwing.
                OfflineConcatenatedFieldRender = OfflineConcatenatedFieldRender + " " + CurrentField.Key + ": " + CurrentField.Value?.ToString();
            }
        }

        Debug.Log(OfflineConcatenatedFieldRender);
    }
}
