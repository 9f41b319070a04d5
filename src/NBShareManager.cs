using System;
using UnityEngine;

public static class NBShareManager {
    /// <summary>On Android, sends the text through the system share chooser; then calls onComplete on every platform.
    /// The rect (where an iPad share popover would point) is not used.</summary>
    public static void Share(string text, Rect rect, Action onComplete) {
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.SEND");
            intent.Call<AndroidJavaObject>("setType", "text/plain");
            intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", text);
            AndroidJavaObject chooser = new AndroidJavaClass("android.content.Intent").CallStatic<AndroidJavaObject>("createChooser", intent, "Share via");
            AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call("startActivity", chooser);
        }
        if (onComplete != null) onComplete();
    }
}
