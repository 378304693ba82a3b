using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
}
