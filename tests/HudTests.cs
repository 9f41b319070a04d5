// The HUD (FGui) and its buttons in the example's scene.
using System.Linq;
using UnityEngine;
using Xunit;

public class HudTests {
    /// <summary>
    /// Reads a private field of the HUD singleton by name.
    /// </summary>
    static T F<T>(string name) { return Scene.Get<T>(FGui.Instance, name); }
    static string Text(string name) { return F<FLabel>(name).text; }
    static GButton B(string name) { return F<GButton>(name); }
    /// <summary>
    /// Counts the sprites in the named array that are in a container, that is, on stage.
    /// </summary>
    static int OnStage(string name) { return F<FSprite[]>(name).Count(s => s.container != null); }
    static bool ZoomedOut(GameManager game) { return Scene.Get<bool>(game, "_zoomedOut"); }
    static readonly string[] Ends = { "_nextButton", "_retryButton", "_shareButton", "_gcButton" };

    /// <summary>
    /// Stage coordinates have their origin 640, 360 pixels into the screen, as the crosshair test
    /// shows, so the button's global position is shifted by that to give a screen click.
    /// </summary>
    static void Click(GButton b) {
        Vector2 p = NBUtils.globalPostion(b);
        Example.Click(p.x + 640, p.y + 360);
    }

    [Fact]
    public void HudShowsHoleParStrokesAndBalls() {
        GameManager game = Scene.Start();
        Assert.Equal("1", Text("_holeLbl"));
        Assert.Equal("par 3", Text("_parLbl"));
        Assert.Equal(3, OnStage("_parRings"));
        Assert.Equal(0, OnStage("_parDots"));
        Assert.Equal("0", Text("_strokeLbl"));
        Assert.Equal("+0", Text("_ballsLbl"));
        Assert.Equal("0", Text("_refills"));
        Example.Frames(60);
        Example.Drag(640, 360, 640, 480);
        Assert.Equal("1", Text("_strokeLbl"));
        // With par 3, one stroke shows green, three white and five red; dots past par sit at alpha
        // 0.5, and the dots on stage follow the stroke count.
        Assert.Equal(Color.green, F<FLabel>("_strokeLbl").color);
        Assert.Equal(1, OnStage("_parDots"));
        FGui.SetStrokes(3);
        Assert.Equal(Color.white, F<FLabel>("_strokeLbl").color);
        FGui.SetStrokes(5);
        Assert.Equal(Color.red, F<FLabel>("_strokeLbl").color);
        Assert.Equal(new[] { 1f, 1f, 1f, 0.5f, 0.5f }, F<FSprite[]>("_parDots").Take(5).Select(d => d.alpha));
        Assert.Equal(5, OnStage("_parDots"));
        FGui.SetStrokes(2);
        Assert.Equal(2, OnStage("_parDots"));
        Scene.Set(game, "_refills", 4);
        FGui.SetBalls(2);
        // The ball count shows with its sign flipped, 2 as -2 and -3 as +3, and the refill label
        // reads the manager's refills when balls are set.
        Assert.Equal("-2", Text("_ballsLbl"));
        Assert.Equal("4", Text("_refills"));
        FGui.SetBalls(-3);
        Assert.Equal("+3", Text("_ballsLbl"));
        FGui.SetPar(5);
        FGui.SetPar(2);
        // Lowering par from 5 to 2 takes the extra rings off stage.
        Assert.Equal(2, OnStage("_parRings"));
        game.ClearHole(true);
        GameManager.HandleNextButton(null);
        Assert.Equal("2", Text("_holeLbl"));
        Assert.Equal("par " + GameManager.Par(), Text("_parLbl"));
        Assert.Equal(GameManager.Par(), OnStage("_parRings"));
        Assert.Equal(0, OnStage("_parDots"));
    }

    [Fact]
    public void LayoutFollowsScreenAndTextEveryFrame() {
        Scene.Start();
        Screen.SetResolution(1920, 1080, true);
        FGui.SetBalls(-123);
        FGui.SetPar(5);
        Host.Frame();
        FLabel balls = F<FLabel>("_ballsLbl");
        FSprite ring = F<FSprite[]>("_parRings")[4];
        // At 1920 × 1080 the hole icon sits at the left edge, -960; the ball label sits 40 scaled
        // units in from the right edge, and its icon the width of four glyphs, the text +123,
        // further left.
        Assert.Equal(-960f, F<FSprite>("_holeIcon").x);
        Assert.Equal(960f - 40 * FGui._baseScale, balls.x, 3);
        Assert.Equal(balls.x - 4 * FAtlasManager.glyphWidth * balls.scale, F<FSprite>("_ballIcon").x, 3);
        // Ring 4 sits five ring widths in from the left edge.
        Assert.Equal(-960f + 5 * ring.width, ring.x, 3);
        Assert.True(B("_zoomButton").y < -530f);
    }

    [Fact]
    public void CrosshairMarksThePressWhileDragging() {
        Scene.Start();
        FSprite cross = F<FSprite>("_crossHair");
        Example.Pointer(500, 300, true);
        Example.Pointer(520, 280, true);
        Assert.True(cross.isVisible);
        // The crosshair stays at the press, 500 - 640 = -140 and 300 - 360 = -60, not at the
        // dragged point, and the zoom button hides while dragging.
        Assert.Equal(-140f, cross.x);
        Assert.Equal(-60f, cross.y);
        Assert.False(B("_zoomButton").isVisible);
        Example.Pointer(520, 280, false);
        Assert.False(cross.isVisible);
        Assert.True(B("_zoomButton").isVisible);
    }

    [Fact]
    public void EndOfHoleButtonsShowOnlyWhenTheHoleEnds() {
        GameManager game = Scene.Start();
        Assert.All(Ends, n => Assert.False(B(n).isVisible));
        Assert.True(B("_zoomButton").isVisible);
        game.ClearHole(true);
        Host.Frame();
        Assert.All(Ends, n => Assert.True(B(n).isVisible));
        Assert.False(B("_zoomButton").isVisible);
        // Signed in, retry sits off centre.
        Assert.NotEqual(0f, B("_retryButton").x);
        GameManager.HandleNextButton(null);
        Assert.All(Ends, n => Assert.False(B(n).isVisible));
        Assert.True(B("_zoomButton").isVisible);
        // Signed out: no leaderboard button, and retry moves to the centre.
        Scene.Set(Social.localUser, "<authenticated>k__BackingField", false);
        game.ClearHole(true);
        Host.Frame();
        Assert.True(B("_nextButton").isVisible);
        Assert.False(B("_gcButton").isVisible);
        Assert.Equal(0f, B("_retryButton").x);
    }

    [Fact]
    public void ClicksOnShownButtonsRaiseTheirHandlers() {
        GameManager game = Scene.Start();
        game.ClearHole(true);
        // No strokes on par 3 gives 3 under par on hole 1 in the share text.
        Assert.Contains("I just scored 3 under par on hole 1", Scene.Log(() => Click(B("_shareButton"))));
        Assert.True(B("_nextButton").isVisible);
        Assert.Contains("Leaderboard LEADERBOARD_HOLE_ID: 1", Scene.Log(() => Click(B("_gcButton"))));
        // Retry plays an ad and stays on hole 1 with the end buttons hidden.
        Assert.Contains("Vungle: ad played", Scene.Log(() => Click(B("_retryButton"))));
        Assert.Equal(1L, GameManager.HoleNumber());
        Assert.False(B("_nextButton").isVisible);
        game.ClearHole(true);
        Click(B("_nextButton"));
        Assert.Equal("2", Text("_holeLbl"));
        Assert.False(B("_nextButton").isVisible);
    }

    [Fact]
    public void ClicksOnHiddenButtonsOrBesideThemDoNothing() {
        GameManager game = Scene.Start();
        Vector2 z = NBUtils.globalPostion(B("_zoomButton"));
        // A press 20 pixels off the zoom button's position in each axis misses it.
        Example.Pointer(z.x + 660, z.y + 380, true);
        Assert.False(ZoomedOut(game));
        Example.Pointer(z.x + 660, z.y + 380, false);
        game.ClearHole(true);
        GButton next = B("_nextButton");
        Vector2 p = NBUtils.globalPostion(next);
        // A click 100 pixels right of the next button misses it, so the hole does not change.
        Example.Click(p.x + 740, p.y + 360);
        Assert.True(next.isVisible);
        Assert.Equal("1", Text("_holeLbl"));
        Click(B("_zoomButton"));
        Assert.True(ZoomedOut(game));
    }

    [Fact]
    public void ZoomButtonZoomsOutWhileHeldAndEndsOnReleaseOutside() {
        GameManager game = Scene.Start();
        Vector2 p = NBUtils.globalPostion(B("_zoomButton"));
        Example.Pointer(p.x + 640, p.y + 360, true);
        Assert.True(ZoomedOut(game));
        Example.Pointer(p.x + 640, p.y + 360, false);
        Assert.False(ZoomedOut(game));
        Example.Pointer(p.x + 640, p.y + 360, true);
        // Once zoomed, moving off the button keeps the zoom; only the release, even away from the
        // button, ends it.
        Example.Pointer(300, 300, true);
        Assert.True(ZoomedOut(game));
        Example.Pointer(300, 300, false);
        Assert.False(ZoomedOut(game));
    }

    [Fact]
    public void FlashesTweenAlphaToOneAndBackInTwelveFrames() {
        GameManager game = Scene.Start();
        FSprite dot = F<FSprite[]>("_parDots")[3], ring = F<FSprite[]>("_parRings")[2];
        FGui.SetStrokes(4);
        FGui.FlashMinusBall(0);
        Example.Frames(3);
        // Dot 3, the first past par 3, tweens from 0.5 to 1 over six frames and back over six:
        // after 3 frames 0.5 + 0.25 = 0.75.
        Assert.Equal(0.75f, dot.alpha, 3);
        Example.Frames(3);
        Assert.Equal(1f, dot.alpha, 3);
        Example.Frames(6);
        Assert.Equal(0.5f, dot.alpha, 3);
        // Under par the game adds a ball and flashes its ring.
        Scene.Set(game, "_addBalls", 1);
        Scene.Set(game, "_tick", 0);
        // Restarting the tick with one ball to add shows -1 and flashes ring 2, the last of the
        // three par rings.
        Example.Frames(6);
        Assert.Equal("-1", Text("_ballsLbl"));
        Assert.Equal(1f, ring.alpha, 3);
        Example.Frames(6);
        Assert.Equal(0.5f, ring.alpha, 3);
    }

    [Fact]
    public void FlashesIgnoreIndicesPastTheLastOf25() {
        Scene.Start();
        FGui.SetStrokes(25);
        FGui.FlashAddBall(25);
        FGui.FlashMinusBall(22);
        FGui.FlashAddBall(24);
        FGui.FlashMinusBall(21);
        // Flashes that fall past index 24 are ignored without error, while the others still bring
        // sprites 24 to alpha 1.
        Example.Frames(6);
        Assert.Equal(1f, F<FSprite[]>("_parRings")[24].alpha, 3);
        Assert.Equal(1f, F<FSprite[]>("_parDots")[24].alpha, 3);
    }
}
