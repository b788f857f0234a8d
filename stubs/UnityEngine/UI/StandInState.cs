// Stand-in for the Unity engine: puts the static state of the UI, event-system, social and analytics stand-ins back to its start values.
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    internal static class UIStandInState
    {
        // Meant to be called from EngineLoop.Reset().
        internal static void Reset()
        {
            Canvas.ResetDefaultMaterial();
            Social.localUser = new StandInLocalUser();
            Analytics.Analytics.enabled = true;
            Analytics.Analytics.deviceStatsEnabled = true;
            Analytics.Analytics.initializeOnStartup = true;
            Analytics.Analytics.limitUserTracking = false;
            AnalyticsEvent.Sent.Clear();
        }
    }
}
