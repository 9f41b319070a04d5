// Course, ball and physics through the example's scene; par, pools, CoursePiece, HSLColor rules.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CourseTests {
    /// <summary>
    /// Reads the manager's private piece list; the helpers here read, set or call private members
    /// by name through Scene.
    /// </summary>
    static List<GameObject> Pieces(GameManager g) { return Scene.Get<List<GameObject>>(g, "_pieces"); }
    static T Gui<T>(string field) { return Scene.Get<T>(FGui.Instance, field); }
    /// <summary>
    /// Holds the key for exactly one frame, then releases it so later frames see no key.
    /// </summary>
    static void Key(string k) { Input.keysHeld.Add(k); Host.Frame(); Input.keysHeld.Clear(); }
    /// <summary>
    /// Sixty frames after start let the dropped ball come to rest on the tee.
    /// </summary>
    static GameManager Rested() { GameManager g = Scene.Start(); Example.Frames(60); return g; }

    [Fact]
    public void StartFillsPoolsChainsHoleOneAndDropsTheBallOnTheTee() {
        GameManager game = Rested();
        // The prefabs are sorted into four difficulty lists; a list may be null when no prefab has
        // that rating, so a null counts as empty.
        foreach (var (kind, count) in new[] { ("tee", 1), ("play", 77), ("hole", 10) }) {
            List<GameObject>[] pool = Scene.Get<List<GameObject>[]>(game, "_" + kind + "DiffPool");
            for (int d = 0; d < 4; d++) {
                Assert.All(pool[d] ?? new List<GameObject>(), p => Assert.Equal(d, CoursePiece.PieceDifficulty(p)));
            }
            Assert.Equal(count, pool.Sum(l => l == null ? 0 : l.Count));
        }
        List<GameObject> pieces = Pieces(game);
        Assert.Equal(new[] { PieceType.Tee, PieceType.Play, PieceType.Play, PieceType.Hole }, pieces.Select(p => p.GetComponent<CoursePiece>().PieceType));
        for (int i = 1; i < 4; i++) {
            // Each exit must meet the next entry within 0.01, and j stops before i - 1, so a piece
            // is only tested against pieces it does not join.
            Assert.True((pieces[i - 1].GetComponent<CoursePiece>().Exit.position - pieces[i].GetComponent<CoursePiece>().Enter.position).magnitude < 0.01f);
            for (int j = 0; j < i - 1; j++) {
                Assert.False(pieces[i].GetComponent<Collider>().bounds.Intersects(pieces[j].GetComponent<Collider>().bounds));
            }
        }
        Assert.Equal(new Vector3(0f, 1f, 0f), game._ball.transform.position);
        Assert.Equal(Vector3.zero, game._ball.rigidbody.velocity);
    }

    [Fact]
    public void SpawnBallDropsSeamFacesUpToTheLastTriangle() {
        GameManager game = Rested();
        List<GameObject> pieces = Pieces(game);
        // rest is the box index list without its two z faces; back is the face on the -z vertices
        // 0 to 3, front the one on the +z vertices 4 to 7. The piece before the seam gets back
        // then front at the end of its list, the piece after gets front then back.
        int[] rest = { 2, 6, 3, 3, 6, 7, 0, 1, 4, 1, 5, 4, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 }, back = { 0, 2, 1, 1, 2, 3 }, front = { 4, 5, 6, 5, 7, 6 };
        Mesh exit = pieces[1].GetComponent<MeshFilter>().mesh, entry = pieces[2].GetComponent<MeshFilter>().mesh;
        exit.SetTriangles(rest.Concat(back).Concat(front).ToArray(), 0);
        entry.SetTriangles(rest.Concat(front).Concat(back).ToArray(), 0);
        Scene.Call(game, "SpawnBall");
        // In both meshes the last six indices, 30 to 35, must come back as zeros, whichever face
        // was appended last.
        Assert.All(new[] { exit, entry }, m => Assert.Equal(new int[6], m.GetTriangles(0).Skip(30)));
    }

    [Fact]
    public void NewPieceWithinAUnitOfAnOlderOneOverlapsItAndBacktracks() {
        GameManager game = Scene.Start();
        GameObject tee = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Course/tee001"));
        tee.AddComponent<CoursePiece>();
        GameObject side = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Course/play001"));
        // side sits 8.5 across and 10 along, so the piece spawned after the tee comes within a
        // unit of it; that spawn is undone and the tee dropped too, leaving only side.
        side.transform.position = new Vector3(-8.5f, 0f, 10f);
        Scene.Set(game, "_pieces", new List<GameObject> { side, tee });
        Scene.Call(game, "SpawnNewPiece");
        Assert.Equal(new[] { side }, Pieces(game));
    }

    [Fact]
    public void DragShootsAgainstTheDragWithGuidesAndEdgeOrShortPressesShootNothing() {
        GameManager game = Rested();
        List<GameObject> guides = Scene.Get<List<GameObject>>(game, "_guideBalls");
        string log = Scene.Log(() => {
            // Pressing at 640, 360, the stage origin, and dragging down 105 pixels over three
            // frames shows six guide balls and the crosshair; the release shoots.
            foreach (float y in new[] { 360f, 400f, 465f }) { Example.Pointer(640f, y, true); }
            Assert.Equal(6, guides.Count(b => b.renderer.enabled));
            Assert.True(Gui<FSprite>("_crossHair").isVisible);
            Example.Pointer(640f, 465f, false);
        });
        // The shot goes against the drag, giving positive x and negative z velocity.
        Assert.Contains("FORCE ON BALL: (1314.0, 0.0, -1314.0)", log);
        Assert.Equal(1L, GameManager.HoleShots());
        Assert.True(game._ball.rigidbody.velocity.x > 0f && game._ball.rigidbody.velocity.z < 0f);
        Assert.DoesNotContain(guides, b => b.renderer.enabled);
        Assert.False(Gui<FSprite>("_crossHair").isVisible);

        game = Rested();
        // Presses 19 pixels from either vertical edge of the 720-pixel screen shoot nothing, nor
        // does a 7-pixel drag; 9 pixels is enough for a shot.
        Example.Drag(640f, 19f, 640f, 200f);
        Example.Drag(640f, 701f, 640f, 500f);
        Example.Drag(640f, 360f, 640f, 367f);
        Assert.Equal(0L, GameManager.HoleShots());
        Assert.Equal(new Vector3(0f, 1f, 0f), game._ball.transform.position);
        Example.Drag(640f, 360f, 640f, 369f);
        Assert.Equal(1L, GameManager.HoleShots());
    }

    [Fact]
    public void BallOffTheCourseFallsShrinksAndComesBackThenRestsFlashesAndShootsAgain() {
        GameManager game = Rested();
        // Dragging 100 pixels from 360 to 260 shoots the ball off the course.
        foreach (float y in new[] { 360f, 300f, 260f }) { Example.Pointer(640f, y, true); }
        Example.Pointer(640f, 260f, false);
        float min = 2f;
        string log = Scene.Log(() => {
            // min keeps the smallest scale over 400 frames; it must dip below 1 while the ball
            // falls, before RESETBALL puts it back on the tee at scale 2.
            for (int i = 0; i < 400; i++) { Example.Frames(1); min = Math.Min(min, game._ball.transform.localScale.x); }
        });
        Assert.Contains("RESETBALL", log);
        Assert.True(min < 1f);
        Assert.Equal(new Vector3(0f, 1f, 0f), game._ball.transform.position);
        Assert.Equal(2f, game._ball.transform.localScale.x);

        // This shot ends with the ball asleep, the ready flash shown and the hole not cleared, so
        // a third shot is accepted.
        log = Scene.Log(() => Example.Drag(640f, 360f, 640f, 480f));
        Assert.Contains("SLEEPING BALL...", log);
        Assert.True(game._readyFlash.renderer.enabled);
        Assert.True(game._ball.rigidbody.IsSleeping());
        Assert.False(Scene.Get<bool>(game, "_cleared"));
        Example.Drag(640f, 360f, 640f, 400f);
        Assert.Equal(3L, GameManager.HoleShots());
    }

    [Fact]
    public void SinkScoresHoleInOneUnderParParAndOverPar() {
        // Hole one has par 3, so the ball change is par minus shots: one shot gives +2, two +1,
        // three 0, five -2. Each gained ball plays hole_complete and each lost one lose_ball.
        foreach (var (shots, sound, balls) in new[] { (1, "hole_in_one", 2), (2, "hole_complete", 1), (3, "hole_par", 0), (5, "lose_ball", -2) }) {
            GameManager game = Rested();
            // Shots are set one short, so the single sinking drag below makes the total shots.
            Scene.Set(game, "_holeShots", (long)shots - 1);
            List<int> changes = new List<int>();
            string log = Scene.Log(() => {
                Example.Drag(640f, 360f, 640f, 465f);
                for (int i = 0, b = 0; i < 60; i++) {
                    Example.Frames(1);
                    if (GameManager.BallsLeft() != b) { b = GameManager.BallsLeft(); changes.Add(i); }
                }
            });
            Assert.Contains("PlaySound " + sound, log);
            Assert.Equal(Math.Max(balls, 0), log.Split("PlaySound hole_complete").Length - 1);
            Assert.Equal(Math.Max(-balls, 0), log.Split("PlaySound lose_ball").Length - 1);
            Assert.Equal(balls, GameManager.BallsLeft());
            Assert.Equal(Math.Abs(balls), changes.Count);
            // Two ball changes must come 20 frames apart.
            if (changes.Count == 2) { Assert.Equal(20, changes[1] - changes[0]); }
            Assert.True(Scene.Get<bool>(game, "_cleared"));
            Assert.True(Gui<GButton>("_nextButton").isVisible && Gui<GButton>("_retryButton").isVisible);
        }
    }

    [Fact]
    public void NextButtonBuildsHoleTwoAndJumpsBuildLongerHarderHoles() {
        GameManager game = Rested();
        Example.Drag(640f, 360f, 640f, 465f);
        GButton next = Gui<GButton>("_nextButton");
        string log = Scene.Log(() => Example.Click(next.x + 640f, next.y + 360f));
        // Seeds are 101 times the hole number squared, 101 × 2 × 2 = 404, and hole 2 is six pieces
        // long against four for hole one.
        Assert.Contains("SEED=404", log);
        Assert.Contains("COURSE LENGTH: 6", log);
        Assert.Equal(2L, GameManager.HoleNumber());
        Assert.Equal(6, Pieces(game).Count);
        Assert.False(next.isVisible);
        // Jumping with j works only in the editor, so the flag is raised, then restored in
        // finally.
        Application.isEditor = true;
        try {
            foreach (var (hole, cap) in new[] { (300, 2), (1000, 3) }) {
                game.JumpToHole = hole;
                log = Scene.Log(() => Key("j"));
                // Hole 300 gets seed 9,090,000 and cap 2; hole 1000 gets 101,000,000 and cap 3.
                Assert.Contains("SEED=" + 101 * hole * hole, log);
                Assert.Contains("DIFFICULTY CAP: " + cap, log);
                Assert.Contains("COURSE LENGTH: " + Pieces(game).Count, log);
                Assert.Equal((long)hole, GameManager.HoleNumber());
                Assert.True(game._ball != null);
            }
        } finally {
            Application.isEditor = false;
        }
    }

    [Fact]
    public void ZoomButtonHeldShowsTheCourseAndReleasedFollowsTheBall() {
        GameManager game = Rested();
        GButton zoom = Gui<GButton>("_zoomButton");
        Vector3 offset = new Vector3(0f, 10f, 0f);
        Example.Pointer(zoom.x + 640f, zoom.y + 360f, true);
        // Held over two frames, the zoom puts the camera 10 above the course bounds' centre; on
        // release it returns to 10 above the ball without counting a shot.
        Example.Pointer(zoom.x + 640f, zoom.y + 360f, true);
        Assert.Equal(Scene.Get<Bounds>(game, "_courseBounds").center + offset, Camera.main.transform.position);
        Example.Pointer(zoom.x + 640f, zoom.y + 360f, false);
        Assert.True((Camera.main.transform.position - game._ball.transform.position - offset).magnitude < 0.01f);
        Assert.Equal(0L, GameManager.HoleShots());
    }

    [Fact]
    public void KeysSkipResetAndJumpOnlyInTheEditor() {
        GameManager game = Rested();
        // r moves to hole 2 outside the editor, but j does not jump; 0 returns to hole one with
        // its four pieces.
        Key("r");
        Assert.Equal(2L, GameManager.HoleNumber());
        game.JumpToHole = 50;
        Assert.DoesNotContain("SEED", Scene.Log(() => Key("j")));
        Assert.Equal(2L, GameManager.HoleNumber());
        Assert.Contains("SEED=436", Scene.Log(() => Key("0")));
        Assert.Equal(1L, GameManager.HoleNumber());
        Assert.Equal(4, Pieces(game).Count);
    }

    [Fact]
    public void EachHoleGetsNewColoursFromItsHue() {
        GameManager game = Scene.Start();
        // Caught before any change; after two r presses, on hole 3, the light must differ.
        Color light = game.ColorLight.color;
        for (int hole = 1; hole <= 2; hole++) {
            float hue = Scene.Get<float>(game, "_rHue");
            Assert.Equal(new HSLColor(hue, 0.05f, 0.8f).ToRGBA(), game.ColorLight.color);
            Color ground = new HSLColor(hue, 1.1f, 0.5f).ToRGBA();
            // Every piece's play material instance takes HSL(hue, 1.1, 0.5), while the light uses
            // saturation 0.05 and lightness 0.8.
            Assert.All(Pieces(game), p => Assert.Equal(ground, p.renderer.materials.Single(m => m.name == "play (Instance)").color));
            Key("r");
        }
        Assert.NotEqual(light, game.ColorLight.color);
    }

    [Fact]
    public void ParIsThreePlusAQuarterOfTheDifficultySumCappedAtSixteen() {
        GameManager game = Scene.Start();
        // Par is 3 + sum / 4 in integer division, capped at 16: 3 gives 3, 4 gives 4, 51 gives 3 +
        // 12 = 15, 52 gives 16.
        foreach (var (sum, par) in new[] { (0, 3), (3, 3), (4, 4), (51, 15), (52, 16), (90, 16) }) {
            Scene.Set(game, "_diffSum", sum);
            Assert.Equal(par, GameManager.Par());
        }
    }

    [Fact]
    public void TeeFromAnEmptyDifficultyPoolFallsBackToRatingZero() {
        GameManager game = Scene.Start();
        Scene.Set(game, "_diffCap", 3);
        // With the cap at 3 and an empty course, each of eight seeds must pick tee001, the single
        // tee, rated 0.
        for (int seed = 0; seed < 8; seed++) {
            RXRandom.SetSeed(seed);
            Scene.Set(game, "_pieces", new List<GameObject>());
            Scene.Call(game, "SpawnNewPiece");
            Assert.Equal("tee001(Clone)", Pieces(game).Single().name);
        }
    }

    [Fact]
    public void CoursePieceTypesEntriesExitsAndDifficultyByCloneName() {
        Scene.Start();
        CoursePiece[] p = new[] { "tee001", "play077", "hole010" }.Select(n =>
            ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Course/" + n))).AddComponent<CoursePiece>()).ToArray();
        Assert.Equal(new[] { PieceType.Tee, PieceType.Play, PieceType.Hole }, p.Select(c => c.PieceType));
        // The tee has no entry and the hole no exit.
        Assert.Equal(new[] { null, "entry", "entry" }, p.Select(c => c.Enter == null ? null : c.Enter.name));
        Assert.Equal(new[] { "exit", "exit", null }, p.Select(c => c.Exit == null ? null : c.Exit.name));
        // Difficulty follows the clone name: tee001 rates 0, play077 and hole010 rate 3, and
        // play103, outside the prefabs, rates 0; a name with no known prefix gets PieceType.None.
        Assert.Equal(new[] { 0, 3, 3 }, p.Select(c => CoursePiece.PieceDifficulty(c.gameObject)));
        Assert.Equal(3, p[1].Difficulty);
        CoursePiece odd = new GameObject("play103").AddComponent<CoursePiece>();
        Assert.Equal(0, CoursePiece.PieceDifficulty(odd.gameObject));
        Assert.Equal(PieceType.None, new GameObject("bumper").AddComponent<CoursePiece>().PieceType);
    }

    [Fact]
    public void SlowBallBelowTheHoleTopInsideItIsNotPutToSleep() {
        GameManager game = Rested();
        Transform hole = Pieces(game).Last().transform;
        Vector3 inside = hole.TransformPoint(new Vector3(0f, -0.5f, -3.5f));
        new GameObject("floor").AddComponent<BoxCollider>().transform.position = inside + new Vector3(0f, -1.55f, 0f);
        // At offset 0, below the hole's top, a speed of 0.2 must not log sleep, while 1.5 higher
        // the same speed does.
        foreach (var (y, sleeps) in new[] { (0f, false), (1.5f, true) }) {
            game._ball.transform.position = inside + new Vector3(0f, y, 0f);
            game._ball.rigidbody.velocity = new Vector3(0.2f, 0f, 0f);
            Assert.Equal(sleeps, Scene.Log(() => Example.Frames(1)).Contains("SLEEPING BALL..."));
        }
    }

    [Fact]
    public void HslFromRgbaWrapsHueKeepsGreysAndRoundTrips() {
        HSLColor red = HSLColor.FromRGBA(Color.red), magenta = HSLColor.FromRGBA(new Color(1f, 0f, 1f));
        // Red gives hue 0, magenta 300 rather than -60, and a grey gets hue and saturation 0 with
        // lightness equal to its channels.
        Assert.Equal((0f, 1f, 0.5f, 1f), (red.h, red.s, red.l, red.a));
        Assert.Equal((300f, 1f, 0.5f), (magenta.h, magenta.s, magenta.l));
        HSLColor grey = HSLColor.FromRGBA(new Color(0.3f, 0.3f, 0.3f));
        Assert.Equal((0f, 0f, 0.3f), (grey.h, grey.s, grey.l));
        foreach (Color c in new[] { new Color(0.2f, 0.6f, 0.4f, 0.5f), new Color(0.9f, 0.5f, 0.7f), new Color(0.1f, 0.3f, 0.8f), Color.red, new Color(0.3f, 0.3f, 0.3f) }) {
            Color back = HSLColor.FromRGBA(c).ToRGBA();
            // The summed error of all four channels, alpha included, must stay below 0.0001.
            Assert.True(Math.Abs(back.r - c.r) + Math.Abs(back.g - c.g) + Math.Abs(back.b - c.b) + Math.Abs(back.a - c.a) < 1e-4f, back.ToString());
        }
    }
}
