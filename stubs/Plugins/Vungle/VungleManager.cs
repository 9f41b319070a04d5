// Stand-in for the Vungle ads plugin: Init caches one ad, playAd plays it, calls back and uses it up.
using System;
using UnityEngine;

public static class VungleManager {
    public static bool adCached;
    public static int played;

    public static void Init() {
        adCached = true;
    }

    public static bool isCachedAdAvailable() {
        return adCached;
    }

    public static void playAd(Action<bool> onComplete, bool incentivized) {
        bool had = adCached;
        adCached = false;
        if (had) {
            played++;
            Debug.Log("Vungle: ad played");
        }
        if (onComplete != null) onComplete(had);
    }
}
