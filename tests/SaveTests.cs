// The PlayerPrefs save (GameManager.Save/Load), its checksum, Block, NBInt and NBUtils.
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests {
    // A save as GameManager.Save writes it (ServiceTests uses it too); a given chk spoils it.
    public static string Str(long total, long shots, long hole, int balls, string chk = null) {
        return Block.Val("totalShots", total) + Block.Val("holeShots", shots) + Block.Val("holeNumber", hole)
            + Block.Val("ballsLeft", balls) + Block.Val("refills", 0)
            + Block.Val("chk", chk ?? NBUtils.toBase26((total + shots + hole + balls) * 42 + 7));
    }

    [Fact]
    public void HoleEndAndQuitSaveAndStartResumes() {
        string path = Path.GetTempFileName();
        Scene.Start(path);
        Example.Frames(60);
        Example.Drag(640, 360, 640, 465);
        // Sinking the first shot moves to hole 2 and saves at once, before any quit.
        Assert.Contains("[holeNumber]2[holeNumber]", File.ReadAllText(path));
        Example.Frames(60);
        Host.Quit();
        Scene.Start(path);
        Assert.Equal(2L, GameManager.HoleNumber());
        Assert.Equal(1L, GameManager.TotalShots());
        // Resumed: hole 2, one shot in total and the two balls of a hole in one.
        Assert.Equal(2, GameManager.BallsLeft());
        File.Delete(path);
    }

    [Fact]
    public void PauseSavesTheRestingBallAndStartPutsItBack() {
        string path = Path.GetTempFileName();
        GameManager game = Scene.Start(path);
        Example.Frames(60);
        Host.Pause(true);
        // Paused before any shot, the save holds no ball position.
        Assert.DoesNotContain("ballX", File.ReadAllText(path));
        Example.Drag(640, 360, 640, 480);
        Vector3 pos = game._ball.transform.position;
        Scene.Set(game, "_refills", 3);
        Host.Pause(true);
        game = Scene.Start(path);
        Assert.Equal(1L, GameManager.HoleNumber());
        Assert.Equal(1L, GameManager.HoleShots());
        Assert.Equal(3, GameManager.Refills());
        // After one shot, pausing again stores the ball's position and the refills; the restart
        // puts the ball back there, asleep.
        Assert.Equal(pos, game._ball.transform.position);
        Assert.True(game._ball.rigidbody.IsSleeping());
        File.Delete(path);
    }

    [Fact]
    public void BadChecksumResetsToHoleOneAndAValidOnePasses() {
        string path = Path.GetTempFileName();
        // A wrong chk resets everything to hole one with no shots or balls; the same data with its
        // true checksum loads as written.
        File.WriteAllText(path, "gamestr=" + Str(30, 2, 9, -12, "bcd"));
        string log = Scene.Log(() => Scene.Start(path));
        Assert.Contains("CHECKSUM FAIL!!!", log);
        Assert.Equal(1L, GameManager.HoleNumber());
        Assert.Equal(0L, GameManager.TotalShots());
        Assert.Equal(0, GameManager.BallsLeft());
        File.WriteAllText(path, "gamestr=" + Str(30, 2, 9, -12));
        log = Scene.Log(() => Scene.Start(path));
        Assert.Contains("CHECKSUM PASS!", log);
        Assert.Equal(9L, GameManager.HoleNumber());
        Assert.Equal(2L, GameManager.HoleShots());
        Assert.Equal(-12, GameManager.BallsLeft());
        File.Delete(path);
    }

    [Fact]
    public void BlockTagsWithAndWithoutNumber() {
        Assert.Equal("[a]5[a]", Block.Val("a", 5));
        Assert.Equal("[a2]x[a2]", Block.Val("a", "x", 2));
        Assert.Equal("[a2]", Block.Start("a", 2));
        Assert.Equal("[a]", Block.End("a"));
        string s = "[b]1[b][a2]x[a2][a]5[a]";
        Assert.Equal("5", s.GetBlock("a"));
        Assert.Equal("x", s.GetBlock("a", 2));
        Assert.True(s.HasBlock("b"));
        // The number is part of the tag, so [b] is not [b1]; a block missing its closing tag gives
        // null.
        Assert.False(s.HasBlock("b", 1));
        Assert.Null("[c]1".GetBlock("c"));
        Assert.Null(s.GetBlock("c"));
    }

    [Fact]
    public void NBIntKeepsItsValueOnlyWithItsHashAndSalt() {
        NBInt n = new NBInt(42, "s");
        string hash = NBUtils.CalculateMD5Hash("42" + Scene.Get<string>(typeof(NBInt), "_ss") + "s");
        Assert.Equal(42, n.value);
        Assert.Equal("42." + hash, n.ToString());
        Assert.Equal(42, NBInt.Parse(n.ToString(), "s").value);
        // The string is the value, a dot and the MD5 of the value, the class's hidden salt and the
        // given salt; a wrong salt, a changed value or a missing hash all read as 0.
        Assert.Equal(0, NBInt.Parse(n.ToString(), "t").value);
        Assert.Equal(0, NBInt.Parse("43." + hash, "s").value);
        Assert.Equal(0, NBInt.Parse("42", "s").value);
        Scene.Set(n, "_int", 7);
        // Changing the stored number behind the hash reads as 0, while setting value rehashes it.
        Assert.Equal(0, n.value);
        n.value = 7;
        Assert.Equal(7, n.value);
    }

    [Fact]
    public void Base26AndMD5() {
        Assert.Equal("a", NBUtils.toBase26(0));
        Assert.Equal("ba", NBUtils.toBase26(26));
        // Digits run from a for 0, so 26 is ba; negatives round-trip too.
        foreach (long v in new long[] { 0, 25, 26, -371, int.MaxValue }) {
            Assert.Equal(v, NBUtils.fromBase26(NBUtils.toBase26(v)));
        }
        Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", NBUtils.CalculateMD5Hash(""));
    }
}
