// The services as GameManager and the scene use them.
using System.Linq;
using System.Text;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// Each test builds the scene, drives it with frames, drags and clicks, then checks what the
/// service classes recorded, such as scores, achievements, save slots and calls.
/// </summary>
public class ServiceTests {
    /// <summary>
    /// Casts whatever Social.Active holds, so the helper only works while a PlayGamesPlatform is
    /// active.
    /// </summary>
    static PlayGamesPlatform P { get { return (PlayGamesPlatform)Social.Active; } }
    static GButton Button(string name) { return Scene.Get<GButton>(FGui.Instance, name); }
    /// <summary>
    /// The button's own position is offset by 640 and 360 before clicking, which is the point Sink
    /// starts its drag from; a button at (0, -100) is clicked at (640, 260).
    /// </summary>
    static void Click(string name) { Example.Click(Button(name).x + 640, Button(name).y + 360); }
    static byte[] Bytes(string s) { return Encoding.ASCII.GetBytes(s); }
    /// <summary>
    /// Calls the leaderboard handler with a null sender and returns only what it logged, so an
    /// empty string means no score was reported.
    /// </summary>
    static string Leaderboard() { return Scene.Log(() => GameManager.HandleGameCenterButton(null)); }

    /// <summary>
    /// Waits 60 frames, then drags 105 pixels straight down from (640, 360); the tests rely on this
    /// one shot sinking the ball and ending hole 1.
    /// </summary>
    static void Sink() {
        Example.Frames(60);
        Example.Drag(640, 360, 640, 465);
    }

    [Fact]
    public void LeaderboardButtonAtHoleEndShowsClearHoleScores() {
        GameManager game = Scene.Start();
        // With 5 balls left, the balls leaderboard is expected to receive -5 alongside hole 1.
        Scene.Set(game, "_ballsLeft", 5);
        Sink();
        Assert.True(Button("_gcButton").isVisible);
        string log = Scene.Log(() => Click("_gcButton"));
        Assert.Contains("Leaderboard LEADERBOARD_HOLE_ID: 1", log);
        Assert.Contains("Leaderboard LEADERBOARD_BALLS_ID: -5", log);
    }

    [Fact]
    public void LeaderboardOnlyAfterHoleSignedInNotEditorAndVideoViewBuildsHole() {
        GameManager game = Scene.Start();
        // A score set by hand before any hole is finished must not be reported.
        P.scores["b"] = 1;
        Assert.Equal("", Leaderboard());
        // In the editor even a finished hole reports nothing; isEditor is reset right after so the
        // rest of the run behaves as on a device.
        Application.isEditor = true;
        Sink();
        string log = Leaderboard();
        Application.isEditor = false;
        Assert.Equal("", log);
        // Only the entry set by hand is present, so the editor run posted no scores of its own.
        Assert.Single(P.scores);
        Assert.Contains("Leaderboard b: 1", Leaderboard());
        // HandleVideoView(false) is expected to advance to hole 2 and hide the Next button.
        GameManager.HandleVideoView(false);
        Assert.Equal(2L, GameManager.HoleNumber());
        Assert.False(Button("_nextButton").isVisible);
        // A fresh platform shows that ClearHole(true) posts no scores and hides the leaderboard
        // button, after which the handler reports nothing.
        PlayGamesPlatform p = new PlayGamesPlatform();
        Social.Active = p;
        Scene.Call(game, "ClearHole", true);
        Assert.False(Button("_gcButton").isVisible);
        Assert.Empty(p.scores);
        p.scores["b"] = 1;
        Assert.Equal("", Leaderboard());
    }

    [Fact]
    public void AchievementsFromClearHoleAndAddBall() {
        GameManager game = Scene.Start();
        Sink();
        // The dictionary is held by reference, so later checks see achievements unlocked by later
        // calls.
        var a = P.achievements;
        Assert.True(a.ContainsKey("holeinone") && a.ContainsKey("birdie"));
        Assert.False(a.ContainsKey("eagle") || a.ContainsKey("gameover"));
        Scene.Set(game, "_diffSum", 8);
        // Each pass resets _cleared so ClearHole(true) runs again with two shots on the hole; only
        // hole 2000 may unlock "2000".
        foreach (long hole in new long[] { 1999, 2000 }) {
            Scene.Set(game, "_cleared", false);
            Scene.Set(game, "_holeNumber", hole);
            Scene.Set(game, "_holeShots", 2L);
            Scene.Call(game, "ClearHole", true);
            Assert.Equal(hole == 2000, a.ContainsKey("2000"));
        }
        Assert.True(new[] { "eagle", "gameover", "100", "250", "500", "1000" }.All(a.ContainsKey));
        // From 99 balls one AddBall unlocks enthusiast and pro but not legend; from 199 it unlocks
        // legend.
        Scene.Set(game, "_ballsLeft", 99);
        Scene.Call(game, "AddBall");
        Assert.True(a.ContainsKey("enthusiast") && a.ContainsKey("pro") && !a.ContainsKey("legend"));
        Scene.Set(game, "_ballsLeft", 199);
        Scene.Call(game, "AddBall");
        Assert.True(a.ContainsKey("legend"));
    }

    [Fact]
    public void RetryPlaysVungleThenUnityAdsAndRestoresHole() {
        GameManager game = Scene.Start();
        // These counters are static and carry over between tests, so expectations are relative to
        // their starting values.
        int vungle = VungleManager.played, ads = Advertisement.shown;
        Scene.Set(game, "_ballsLeft", 4);
        Scene.Set(game, "_totalShots", 6L);
        // The first retry plays a Vungle video and no Unity ad, the second a Unity ad; both
        // restore hole 1, 6 total shots and 4 balls.
        for (int i = 1; i <= 2; i++) {
            Sink();
            Example.Frames(60);
            Click("_retryButton");
            Assert.Equal(vungle + 1, VungleManager.played);
            Assert.Equal(ads + i - 1, Advertisement.shown);
            Assert.Equal(1L, GameManager.HoleNumber());
            Assert.Equal(6L, GameManager.TotalShots());
            Assert.Equal(4, GameManager.BallsLeft());
        }
    }

    [Fact]
    public void ShareSendsScoreThroughChooserAndButtonsComeBack() {
        GameManager game = Scene.Start();
        Sink();
        // Clearing first leaves only the Java calls made by the share click.
        AndroidJavaObject.calls.Clear();
        Click("_shareButton");
        string calls = string.Join("\n", AndroidJavaObject.calls);
        Assert.Contains("putExtra(android.intent.extra.TEXT, I just scored a HOLE IN ONE on hole 1 in", calls);
        // The chooser must be created before startActivity; (.|\n)* lets the match span lines.
        Assert.Matches("createChooser(.|\n)*startActivity", calls);
        Assert.True(Button("_nextButton").isVisible);
        // With 2, 3 and 5 shots the wording is 1 under, par and 2 over, which fits a par of 3.
        foreach (var (shots, text) in new[] { (2L, "1 under par"), (3L, "par"), (5L, "2 over par") }) {
            Scene.Set(game, "_cHoleShots", shots);
            GameManager.HandleShareButton(null);
            // The call list keeps earlier entries, so only the latest putExtra is checked.
            Assert.Contains("scored " + text + " on hole 1 in", AndroidJavaObject.calls.Last(c => c.Contains("putExtra")));
        }
    }

    [Fact]
    public void SaveGoesToSlotZeroAndResumeAdoptsOnlyFurtherValidHole() {
        GameManager game = Scene.Start();
        Sink();
        PlayGamesPlatform p = P;
        // After the hole ends, slot 0 holds the same text as the "gamestr" PlayerPrefs entry.
        Assert.Equal(PlayerPrefs.GetString("gamestr"), Encoding.ASCII.GetString(p.slots[0]));
        GameManager.HandleNextButton(null);
        // Neither a hole-1 save nor a hole-5 save with a trailing "b" is taken on resume; the game
        // stays on hole 2.
        foreach (string s in new[] { SaveTests.Str(0, 0, 1, 0), SaveTests.Str(9, 1, 5, 3, "b") }) {
            p.PutFromOtherDevice(0, Bytes(s));
            Host.Pause(false);
            Assert.Equal(2L, GameManager.HoleNumber());
        }
        // With _shouldReturn set, the first resume keeps hole 2 and only the second adopts hole 3
        // with 3 balls.
        Scene.Set(game, "_shouldReturn", true);
        p.PutFromOtherDevice(0, Bytes(SaveTests.Str(9, 1, 3, 3)));
        Host.Pause(false);
        Assert.Equal(2L, GameManager.HoleNumber());
        Host.Pause(false);
        Assert.Equal(3L, GameManager.HoleNumber());
        Assert.Equal(3, GameManager.BallsLeft());
        // With slot 0 empty, a resume still clears _shouldReturn and leaves hole 3.
        p.slots.Clear();
        Scene.Set(game, "_shouldReturn", true);
        Host.Pause(false);
        Assert.False(Scene.Get<bool>(game, "_shouldReturn"));
        Assert.Equal(3L, GameManager.HoleNumber());
    }

    [Fact]
    public void ConflictKeepsTheFurtherHole() {
        Scene.Start();
        PlayGamesPlatform p = P;
        string further = SaveTests.Str(9, 1, 5, 3);
        p.PutFromOtherDevice(0, Bytes(further));
        // Pausing keeps the further save already in slot 0; once a hole-1 save arrives, sinking
        // the ball writes hole 2 into the slot.
        Host.Pause(true);
        Assert.Equal(further, Encoding.ASCII.GetString(p.slots[0]));
        p.PutFromOtherDevice(0, Bytes(SaveTests.Str(0, 0, 1, 0)));
        Sink();
        Assert.Contains("[holeNumber]2[holeNumber]", Encoding.ASCII.GetString(p.slots[0]));
    }

    [Fact]
    public void ICloudChangeAdoptsOnlyFurtherValidHole() {
        Scene.Start();
        // A remote change to "gamestr" moves play to hole 5, then a save with a trailing "b" and a
        // hole-2 save are both ignored.
        CloudManager.ChangeFromOtherDevice("gamestr", SaveTests.Str(9, 1, 5, 3));
        Assert.Equal(5L, GameManager.HoleNumber());
        CloudManager.ChangeFromOtherDevice("gamestr", SaveTests.Str(0, 0, 9, 0, "b"));
        CloudManager.ChangeFromOtherDevice("gamestr", SaveTests.Str(0, 0, 2, 0));
        Assert.Equal(5L, GameManager.HoleNumber());
    }

    [Fact]
    public void AnalyticsSessionPerPlatformAndLogEvent() {
        foreach (var (platform, key) in new[] { (RuntimePlatform.IPhonePlayer, "FLURRY_IOS_API_KEY"),
                (RuntimePlatform.LinuxPlayer, null), (RuntimePlatform.Android, "FLURRY_ANDROID_API_KEY") }) {
            // Each pass sets the platform before the two frames in which Start runs; the iOS and
            // Android keys are expected, and Linux gets no session.
            FlurryPlugin.instance = new FlurryPlugin();
            Example.BuildScene(null);
            Application.platform = platform;
            Example.Frames(2);
            Assert.Equal(key, FlurryPlugin.instance.sessionKey);
        }
        NBAnalyticsManager.LogEvent("hole");
        // A name with a key and value is recorded as "hole n=3".
        NBAnalyticsManager.LogEvent("hole", "n", "3");
        Assert.Equal(new[] { "hole", "hole n=3" }, FlurryPlugin.instance.events);
    }

    [Fact]
    public void ImmersiveOnStartAndEachHoleClearedAtHoleEnd() {
        // Building the scene and Start each turn immersive mode on, finishing the hole turns it
        // off, and Next turns it back on.
        ImmersiveMode.immersive = false;
        Example.BuildScene(null);
        Assert.True(ImmersiveMode.immersive);
        ImmersiveMode.immersive = false;
        Example.Frames(2);
        Assert.True(ImmersiveMode.immersive);
        Sink();
        Assert.False(ImmersiveMode.immersive);
        GameManager.HandleNextButton(null);
        Assert.True(ImmersiveMode.immersive);
    }
}
