// Stand-in for Unity Analytics (UnityEngine.Analytics, an online service): logs each custom event and keeps it for a test to read.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        /// <summary>Every event sent, in order: its name and a copy of its values.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string eventName, IDictionary<string, object> data)
        {
            Dictionary<string, object> values = data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data);
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(eventName, values));
            StringBuilder line = new StringBuilder("Analytics event " + eventName);
            foreach (KeyValuePair<string, object> pair in values)
                line.Append(" " + pair.Key + "=" + pair.Value);
            Debug.Log(line.ToString());
            return AnalyticsResult.Ok;
        }
    }
}
