// Stand-in for the Unity Analytics heatmap helper (UnityAnalyticsHeatmap), written for this game's calls.
// A heatmap event is a custom event named "Heatmap.<name>" carrying the point, the second point and
// the time; it is taken by the Analytics stand-in and nothing is sent.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace UnityAnalyticsHeatmap
{
    public static class HeatmapEvent
    {
        public static AnalyticsResult Send(string eventName, Vector3 v, Vector3 destination, float time, Dictionary<string, object> options = null)
        {
            Dictionary<string, object> data = options == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(options);
            data["x"] = v.x;
            data["y"] = v.y;
            data["z"] = v.z;
            data["dx"] = destination.x;
            data["dy"] = destination.y;
            data["dz"] = destination.z;
            data["t"] = time;
            return UnityEngine.Analytics.Analytics.CustomEvent("Heatmap." + eventName, data);
        }
    }
}
