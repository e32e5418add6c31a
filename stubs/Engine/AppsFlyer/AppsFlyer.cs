// Stand-in for the AppsFlyer Unity plug-in: events are not sent anywhere.
using System.Collections.Generic;

public class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setAppID(string appID)
    {
    }

    public static void init(string devKey, string callbackObject)
    {
    }

    public static void trackEvent(string eventName, string eventValue)
    {
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
    }
}
