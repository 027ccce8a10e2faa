// Stand-in for Unity Analytics (UnityEngine.Analytics), written for this game's calls.
// Events are taken and kept in a list in memory (TakenEvents, not Unity API); nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0
    }

    public static class Analytics
    {
        /// <summary>One taken event: its name and a copy of its data.</summary>
        public sealed class TakenEvent
        {
            public readonly string name;
            public readonly Dictionary<string, object> data;

            public TakenEvent(string name, Dictionary<string, object> data)
            {
                this.name = name;
                this.data = data;
            }
        }

        private static readonly List<TakenEvent> taken = new List<TakenEvent>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> copy = eventData == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(eventData);
            taken.Add(new TakenEvent(customEventName, copy));
            return AnalyticsResult.Ok;
        }
    }
}
