/*
 * Unity component that records itself as the shared instance when it starts and opens an analytics
 * session on iOS or Android only. The static LogEvent methods forward events straight to the
 * plugin instance, without going through this component.
 */
using UnityEngine;

public class NBAnalyticsManager : MonoBehaviour
{
    private void Start()
    {
        NBAnalyticsManager.instance = this;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            FlurryPlugin.instance.StartSession("FLURRY_IOS_API_KEY");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            FlurryPlugin.instance.StartSession("FLURRY_ANDROID_API_KEY");
        }
    }

    public static void LogEvent(string eventId)
    {
        FlurryPlugin.instance.LogEvent(eventId);
    }
    
    public static void LogEvent(string eventId, string eventParamKey, string eventParamVal)
    {
        FlurryPlugin.instance.LogEvent(eventId, eventParamKey, eventParamVal);
    }

    public static NBAnalyticsManager instance;
}
