// Stand-in for the Flurry analytics plugin: keeps the session key and the logged events.
using System.Collections.Generic;

public class FlurryPlugin {
    public static FlurryPlugin instance = new FlurryPlugin();
    public string sessionKey;
    public List<string> events = new List<string>();

    public void StartSession(string apiKey) {
        sessionKey = apiKey;
    }

    public void LogEvent(string eventId) {
        events.Add(eventId);
    }

    public void LogEvent(string eventId, string paramKey, string paramVal) {
        events.Add(eventId + " " + paramKey + "=" + paramVal);
    }
}
