// Stand-in for the Unity Ads plugin: supported, ready once initialised, every ad shown answers Finished.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Finished, Skipped, Failed }

    public class ShowOptions {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static bool allowPrecache;
        public static int shown;
        static bool _ready;

        public static bool isSupported { get { return true; } }

        public static void Initialize(string appId, bool testMode) {
            _ready = true;
        }

        public static bool isReady() {
            return _ready;
        }

        /// <summary>
        /// Every ad finishes at once, while the real plugin can also report Skipped or Failed.
        /// </summary>
        public static void Show(string zoneId, ShowOptions options) {
            shown++;
            Debug.Log("Unity Ads: ad shown");
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}
