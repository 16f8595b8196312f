// Stand-in for the Google Analytics plug-in (GoogleAnalyticsV4): it sends nothing and writes each event to the log.
using UnityEngine;

public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("GoogleAnalyticsV4 event: " + eventCategory + " - " + eventAction + " - " + eventLabel + " - " + value);
    }
}
