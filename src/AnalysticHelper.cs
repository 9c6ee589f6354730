using System.Collections.Generic;
using UnityEngine.Analytics;

public static class AnalysticHelper
{
    /// <summary>
    /// Logs an analytics event for a push message that arrived.
    /// </summary>
    public static void FireNotifications(string messageId)
    {
        Analytics.CustomEvent("notification_received", new Dictionary<string, object>
        {
            { "message_id", messageId }
        });
    }
}
