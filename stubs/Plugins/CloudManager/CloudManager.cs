// Stand-in for the iCloud key-value plugin: Init keeps the change handler; ChangeFromOtherDevice delivers a change.
using System;
using UnityEngine;

public static class CloudManager {
    static Action<string> _handler;

    public static void Init(Action<string> handler) {
        _handler = handler;
    }

    /// <summary>Another device changed the key: the value goes into PlayerPrefs, then the handler hears of it.</summary>
    public static void ChangeFromOtherDevice(string key, string value) {
        PlayerPrefs.SetString(key, value);
        if (_handler != null) _handler(key);
    }
}
