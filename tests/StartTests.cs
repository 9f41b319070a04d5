/*
 * Starting the example scene must log seed 436 and a course length of 4, keep four pieces in
 * _pieces, create a ball and begin on hole 1.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests {
    [Fact]
    public void SceneStartsWithHoleOneOfFourPiecesAndABall() {
        string log = null;
        GameManager game = null;
        log = Scene.Log(() => game = Scene.Start());
        Assert.Contains("SEED=436", log);
        Assert.Contains("COURSE LENGTH: 4", log);
        Assert.Equal(4, Scene.Get<System.Collections.Generic.List<GameObject>>(game, "_pieces").Count);
        Assert.True(game._ball != null);
        Assert.Equal(1L, GameManager.HoleNumber());
    }
}
