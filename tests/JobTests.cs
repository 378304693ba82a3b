using System.Linq;
using UnityEngine;
using Xunit;

// Each job of the game, through play's scene and the stand-in's frame loop
public class JobTests {
    static Player Player1 { get { return Play.players[0]; } }
    static Player Player2 { get { return Play.players[1]; } }

    static string At(Component component) {
        return ((Vector2)component.transform.position).ToString();
    }

    public static void Build(params Vector2[] peonPositions) {
        Play.Build(InputType.KeyboardQwerty, InputType.KeyboardQwerty, 1, peonPositions);
    }

    // Holds a key for a frame and lets it go; a key container's sprite name gives its key
    public static void Type(string key) {
        Play.Run("1, " + key.Replace("Keys/", ""));
        Play.Run("1");
    }

    [Fact]
    public void EachPlayerWalksWithHisOwnKeysInsideThePeonZoneAndStopsAtTheObstacle() {
        Play.Build(InputType.KeyboardAzerty, InputType.KeyboardQwerty, 1);
        Play.Run("20, Z, LeftArrow");
        Assert.Equal("(-6.00, 1.20)", At(Player1));
        Assert.Equal("(4.80, 0.00)", At(Player2));
        Play.Run("200, Q, LeftArrow");
        Assert.Equal(-8, Player1.transform.position.x);
        Assert.InRange(Player2.transform.position.x, 4.3f, 4.4f);
    }

    [Fact]
    public void APlayerOnAPadWalksWithTheAxes() {
        Play.Build(InputType.PadPlaystation, InputType.PadXbox, 1);
        Play.Run("20, Horizontal (Player1)=1, Vertical (Player2)=-0.5, D");
        Assert.Equal("(-4.80, 0.00)", At(Player1));
        Assert.Equal("(6.00, -0.60)", At(Player2));
    }

    [Fact]
    public void ThePreachKeyShowsWithinCaptureRadiusOfAFreePeon() {
        Build();
        Play.Run("1");
        Assert.Empty(Play.Keys(Player1));
        Play.Run("10, D");
        Assert.Equal(new[] { "Keys/E" }, Play.Keys(Player1));
        Play.Run("20, A");
        Assert.Empty(Play.Keys(Player1));
    }

    [Fact]
    public void TypingTheSequenceConvertsThePeonWhichWalksToThePenAndScores() {
        Build(new Vector2(-5, 0));
        Type("E");
        var keys = Play.Keys(Player1);
        Assert.Equal(4, keys.Length);
        Type(keys[0]);
        Assert.Equal(keys[0] + " (grey)", Play.Keys(Player1)[0]);
        Assert.Equal(keys[1], Play.Keys(Player1)[1]);
        foreach (var key in keys.Skip(1)) Type(key);
        var monster = Play.peons[0];
        Assert.False(Player1.IsPreaching);
        Assert.Equal(Player1, monster.ConvertingPlayer);
        Assert.Equal(Color.red, monster.GetComponent<SpriteRenderer>().color);
        Play.Run("350");
        Assert.True(monster.Captured);
        Assert.True(Play.manager.conversionZone.Contains(monster.transform.position));
        Assert.Equal(1, Player1.score);
    }

    [Fact]
    public void AWrongKeyEndsThePreachAndStunsThePlayer() {
        Build(new Vector2(-5, 0));
        Type("E");
        var first = Play.Keys(Player1)[0];
        // A wrong key and a later one let go in the same frame
        Type(new[] { "Alpha1", "Alpha2" }.First(k => "Keys/" + k != first) + ", Alpha4");
        Assert.False(Player1.IsPreaching);
        Assert.True(Play.Flag(Player1, "Stun"));
        Assert.False(Play.Flag(Play.peons[0], "Paused"));
        Play.Run("140, D");
        Assert.Equal(-6, Player1.transform.position.x);
        Play.Run("20, D");
        Assert.True(Player1.transform.position.x > -6);
    }

    [Fact]
    public void PeonsWanderInsideTheZoneAwayFromTheObstacleAndFromEachOther() {
        Build(Enumerable.Range(0, 12).Select(i => new Vector2(-7 + i * 0.8f, i % 2)).ToArray());
        var start = Play.peons.Select(p => p.transform.position).ToArray();
        for (int frame = 0; frame < 600; frame++) {
            Play.Run("1");
            var positions = Play.peons.Select(p => (Vector2)p.transform.position).ToArray();
            Assert.All(positions, p => Assert.True(Play.manager.peonStartZone.Contains(p)));
            Assert.All(positions, p => Assert.True(Vector2.Distance(p, new Vector2(3, 0)) > 1.29f));
            for (int i = 0; i < positions.Length; i++) {
                for (int j = i + 1; j < positions.Length; j++) Assert.True(Vector2.Distance(positions[i], positions[j]) > 0.59f, frame + ": " + i + " and " + j);
            }
        }
        Assert.True(Play.peons.Where((p, i) => Vector2.Distance(p.transform.position, start[i]) > 1).Count() > 6);
    }

    [Fact]
    public void APeonEnteringAPlayersTriggerFleesFromHim() {
        Build(new Vector2(-5.3f, 0));
        Player1.minRepulsionProbability = 1;
        Play.Run("25");
        var peon = Play.peons[0].transform.position;
        Assert.InRange(peon.x, -4.85f, -4.8f);
        Assert.InRange(peon.y, -0.05f, 0.05f);
    }

    [Fact]
    public void TheSentinelPausesPlaysItsSoundChasesAndStunsAPreachingPlayerThenGivesUp() {
        Build(new Vector2(-4.8f, 0));
        var sentinel = Play.sentinel;
        sentinel.transform.position = new Vector2(-6, -1.8f);
        Type("E");
        Play.Run("1");
        Assert.True(sentinel.IsTracking);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip == Play.manager.sentinelSound && a.isPlaying);
        var tracked = At(sentinel);
        Play.Run("45");
        Assert.Equal(tracked, At(sentinel));
        for (int frame = 0; Player1.IsPreaching && frame < 500; frame++) Play.Run("1");
        Assert.False(Player1.IsPreaching);
        Assert.True(Play.Flag(Player1, "Stun"));
        Assert.True(sentinel.IsTracking);
        Play.Run("101");
        Assert.False(sentinel.IsTracking);
    }

    [Fact]
    public void EachShadowFollowsItsPlayer() {
        Build();
        Play.Run("10, D, UpArrow");
        var shadows = Object.FindObjectsOfType<Shadow>();
        Assert.Equal(At(Player1), At(shadows[0]));
        Assert.Equal(At(Player2), At(shadows[1]));
    }
}
