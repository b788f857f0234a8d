// Stand-in for the Unity engine: Unity Analytics. Nothing leaves the machine; events sent while analytics is enabled are recorded in AnalyticsEvent.Sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Unity's enum also has Premium; ItemSpent here writes "premium" for any value other than
    /// Soft.
    /// </summary>
    public enum AcquisitionType
    {
        Soft
    }

    /// <summary>
    /// Unity's enum has further results, such as NotInitialized and TooManyRequests; this stub only
    /// ever gives these two.
    /// </summary>
    public enum AnalyticsResult
    {
        Ok,
        AnalyticsDisabled
    }

    public static class Analytics
    {
        public static bool enabled { get; set; } = true;

        public static bool deviceStatsEnabled { get; set; } = true;

        public static bool initializeOnStartup { get; set; } = true;

        public static bool limitUserTracking { get; set; }
    }

    // Stand-in only: one recorded event, with the standard parameters and the caller's data merged.
    public sealed class SentAnalyticsEvent
    {
        public SentAnalyticsEvent(string name, Dictionary<string, object> data)
        {
            Name = name;
            Data = data;
        }

        public string Name { get; }

        public Dictionary<string, object> Data { get; }

        public override string ToString() => Name + " (" + Data.Count + " values)";
    }

    public static class AnalyticsEvent
    {
        // Stand-in only: the events sent while Analytics.enabled was true, in order.
        public static readonly List<SentAnalyticsEvent> Sent = new List<SentAnalyticsEvent>();

        public static AnalyticsResult LevelComplete(string levelName, IDictionary<string, object> eventData = null) => Send("level_complete", eventData, ("level_name", levelName));

        public static AnalyticsResult LevelFail(string levelName, IDictionary<string, object> eventData = null) => Send("level_fail", eventData, ("level_name", levelName));

        public static AnalyticsResult TutorialStart(string tutorialId = null, IDictionary<string, object> eventData = null) => Send("tutorial_start", eventData, ("tutorial_id", tutorialId));

        public static AnalyticsResult TutorialStep(int stepIndex, string tutorialId = null, IDictionary<string, object> eventData = null) => Send("tutorial_step", eventData, ("step_index", stepIndex), ("tutorial_id", tutorialId));

        public static AnalyticsResult TutorialComplete(string tutorialId = null, IDictionary<string, object> eventData = null) => Send("tutorial_complete", eventData, ("tutorial_id", tutorialId));

        public static AnalyticsResult ItemSpent(AcquisitionType currencyType, string transactionContext, float amount, string itemId, string itemType = null, string level = null, string transactionId = null, IDictionary<string, object> eventData = null)
        {
            return Send("item_spent", eventData, ("currency_type", currencyType == AcquisitionType.Soft ? "soft" : "premium"), ("transaction_context", transactionContext), ("amount", amount),
                ("item_id", itemId), ("item_type", itemType), ("level", level), ("transaction_id", transactionId));
        }

        /// <summary>
        /// Unlike Unity, nothing goes to a server. The result depends only on Analytics.enabled, so
        /// none of Unity's other failure results can come back.
        /// </summary>
        private static AnalyticsResult Send(string name, IDictionary<string, object> eventData, params (string key, object value)[] standard)
        {
            if (!Analytics.enabled)
            {
                return AnalyticsResult.AnalyticsDisabled;
            }
            Dictionary<string, object> data = new Dictionary<string, object>();
            foreach ((string key, object value) in standard)
            {
                if (value != null)
                {
                    data[key] = value;
                }
            }
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> pair in eventData)
                {
                    data[pair.Key] = pair.Value;
                }
            }
            Sent.Add(new SentAnalyticsEvent(name, data));
            return AnalyticsResult.Ok;
        }
    }
}
