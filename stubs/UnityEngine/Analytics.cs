// Stand-in for the Unity engine: Unity Analytics. Events are kept in a list instead of being sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public class Event
        {
            public string name;
            public Dictionary<string, object> parameters;
        }

        public static readonly List<Event> events = new List<Event>();

        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Event e = new Event { name = customEventName, parameters = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData) };
            lock (events) events.Add(e);
            // This always returns Ok, whatever the name or data, whereas Unity can return other
            // results such as NotInitialized or TooManyItems.
            return AnalyticsResult.Ok;
        }
    }
}
