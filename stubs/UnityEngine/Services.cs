// Stand-in of the Unity engine's ad and analytics services. There is no ad network here: no ad is shown, and
// every ad answers Failed unless a test's own call sets the answer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>Only a test sets this.</summary>
        public static ShowResult answer = ShowResult.Failed;

        public static void Initialize(string gameId) { }

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("Ad " + placementId + ": none shown, " + answer);
            options.resultCallback(answer);
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>The events sent, for a test to read.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Console.WriteLine("Analytics " + customEventName + ": " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}
