// Stand-in for the Google Play Games plugin (sign-in service and cloud save server): a local player, kept scores and save slots.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames {
    public class PlayGamesPlatform : ISocialPlatform {
        class LocalUser : ILocalUser {
            public bool authenticated { get; private set; }

            /// <summary>
            /// Always succeeds at once with no sign-in, unlike the real plugin, whose sign-in can
            /// fail.
            /// </summary>
            public void Authenticate(Action<bool> callback) {
                authenticated = true;
                if (callback != null) callback(true);
            }
        }

        readonly LocalUser _user = new LocalUser();
        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        public readonly Dictionary<int, byte[]> slots = new Dictionary<int, byte[]>();
        readonly HashSet<int> _unseen = new HashSet<int>();

        public ILocalUser localUser { get { return _user; } }

        public static PlayGamesPlatform Activate() {
            PlayGamesPlatform platform = new PlayGamesPlatform();
            Social.Active = platform;
            return platform;
        }

        public void ReportScore(long score, string board, Action<bool> callback) {
            if (_user.authenticated) scores[board] = score;
            if (callback != null) callback(_user.authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            if (_user.authenticated) achievements[achievementID] = progress;
            if (callback != null) callback(_user.authenticated);
        }

        /// <summary>
        /// Only logs the kept scores, where the real plugin opens its leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI() {
            foreach (KeyValuePair<string, long> s in scores) Debug.Log("Leaderboard " + s.Key + ": " + s.Value);
        }

        public void LoadState(int slot, OnStateLoadedListener listener) {
            byte[] data;
            slots.TryGetValue(slot, out data);
            _unseen.Remove(slot);
            listener.OnStateLoaded(data != null, slot, data);
        }

        public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener) {
            if (_unseen.Remove(slot)) data = listener.OnStateConflict(slot, data, slots[slot]);
            slots[slot] = data;
            listener.OnStateSaved(true, slot);
        }

        /// <summary>Another device saves to the slot; this device has not seen it yet.</summary>
        public void PutFromOtherDevice(int slot, byte[] data) {
            slots[slot] = data;
            _unseen.Add(slot);
        }
    }
}
