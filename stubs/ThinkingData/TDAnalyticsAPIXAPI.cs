// Stand-in for the ThinkingData analytics SDK entry: each tracked event is written to the log instead of the analytics service.
using System.Collections.Generic;
using System.Linq;
using ETModel;

public static class TDAnalyticsAPIXAPI
{
    public static void Track(string distinctId, string eventName, Dictionary<string, object> properties)
    {
        string text = properties == null ? "" : string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
        Log.Info($"[TA] {eventName} {distinctId} {{{text}}}");
    }
}
