using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The rules that the jobs rest on
public class RuleTests {
    [Fact]
    public void KeySequenceRefusesAWrongKeyAndCompletesWithTheRightKeysInOrder() {
        var sequence = new KeySequence(5);
        Assert.Equal(5, sequence.Length);
        Assert.All(Enumerable.Range(0, 5), i => Assert.Contains(sequence[i], KeySequence.PREACHING_KEYS));
        var wrong = KeySequence.PREACHING_KEYS.First(k => k != sequence[0]);
        Assert.False(sequence.IsKeyValid(wrong));
        Assert.Equal(0, sequence.CurrentKeyIndex);
        for (int i = 0; i < 5; i++) {
            Assert.False(sequence.Complete);
            Assert.True(sequence.IsKeyValid(sequence[i]));
        }
        Assert.True(sequence.Complete);
    }

    [Theory]
    [InlineData(1, 4)]
    [InlineData(2, 5)]
    [InlineData(4, 6)]
    public void TheSequenceGrowsWithThePeonsFound(int peons, int keys) {
        var around = new[] { new Vector2(-5, 0), new Vector2(-6, 1), new Vector2(-7, 0), new Vector2(-6, -1) };
        JobTests.Build(around.Take(peons).ToArray());
        JobTests.Type("E");
        Assert.Equal(keys, Play.Keys(Play.players[0]).Length);
    }

    [Fact]
    public void AMonsterCapturedByTheOtherPlayerMakesTheLongestSequenceAndThenScoresForTheNewPlayer() {
        JobTests.Build(new Vector2(5, 0));
        JobTests.Type("Keypad0");
        foreach (var key in Play.Keys(Play.players[1])) JobTests.Type(key);
        Play.Run("400");
        Assert.True(Play.peons[0].Captured);
        var monster = Play.peons[0].transform.position;
        Play.Run((int)(monster.y / 0.06f) + ", W");
        Play.Run((int)((monster.x + 6) / 0.06f) + ", D");
        JobTests.Type("E");
        Assert.Equal(6, Play.Keys(Play.players[0]).Length);
        foreach (var key in Play.Keys(Play.players[0])) JobTests.Type(key);
        Play.Run("400");
        Assert.Equal(Play.players[0], Play.peons[0].ConvertingPlayer);
        Assert.True(Play.peons[0].Captured);
        Assert.Equal(new[] { 1, 0 }, Play.players.Select(p => p.score));
    }

    [Fact]
    public void PlayersShareAKeyboardWithDistinctKeysAndTheLayoutsDifferInTheMovementKeys() {
        var keyNames = (KeyName[])Enum.GetValues(typeof(KeyName));
        Func<PlayerName, KeyCode[]> keys = player => keyNames.Select(k => InputConfigurator.KeyForPlayer(player, k)).ToArray();
        InputConfigurator.inputTypes = new[] { InputType.KeyboardAzerty, InputType.KeyboardAzerty };
        var azerty = keys(PlayerName.Player1);
        Assert.Equal(18, azerty.Concat(keys(PlayerName.Player2)).Distinct().Count());
        InputConfigurator.inputTypes = new[] { InputType.KeyboardQwerty, InputType.KeyboardQwerty };
        var qwerty = keys(PlayerName.Player1);
        Assert.Equal(18, qwerty.Concat(keys(PlayerName.Player2)).Distinct().Count());
        Assert.Equal(new[] { KeyCode.Q, KeyCode.D, KeyCode.Z, KeyCode.S }, azerty.Take(4));
        Assert.Equal(new[] { KeyCode.A, KeyCode.D, KeyCode.W, KeyCode.S }, qwerty.Take(4));
        Assert.Equal(azerty.Skip(4), qwerty.Skip(4));
    }

    [Fact]
    public void OnlyPadsArePads() {
        var pads = ((InputType[])Enum.GetValues(typeof(InputType))).Where(t => t.IsPad());
        Assert.Equal(new[] { InputType.PadPlaystation, InputType.PadXbox }, pads);
    }
}
