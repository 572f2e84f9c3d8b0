/*
 * Checks two runtime configuration rules: experiment variants gathered from config keys and the
 * AreaAdditions string, and distinct card picks. Config rebuilds the world, then applies its
 * arguments as alternating key/value pairs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Runtime configuration rules: experiment variants; the board's card picks.</summary>
public class ConfigRulesTests : WorldTest
{
    private RuntimeConfiguration Config(params string[] keyValues)
    {
        World.Build(data);
        RuntimeConfiguration config = World.Player.GetComponent<RuntimeConfiguration>();
        for (int i = 0; i < keyValues.Length; i += 2)
        {
            config.SetValue(keyValues[i], keyValues[i + 1]);
        }
        return config;
    }

    [Fact]
    public void ExperimentVariantsMergeClientKeysFirstAndSkipBadEntries()
    {
        // Expected: deck ends at 3 from the lowercase key, not 2 or AreaAdditions' 5. "x", "junk",
        // the empty entry and "odd:y" are skipped, leaving two variants.
        Config("Experiments.deck", "2", "experiments.deck", "3", "Experiments.bad", "x",
            "AreaAdditions", "deck:5;area:1;junk;;odd:y");
        var variants = Experiments.GetAllVariants();
        Assert.Equal(3, variants["deck"]);
        Assert.Equal(1, variants["area"]);
        Assert.Equal(2, variants.Count);
    }

    [Fact]
    public void CardPicksAreDistinctWithinTheDeck()
    {
        Boot();
        CardSelectionManager picker = World.Round.board.cardSelector;
        for (int i = 0; i < 20; i++)
        {
            var picks = picker.pickCards(5);
            Assert.Equal(5, picks.Distinct().Count());
            Assert.All(picks, p => Assert.InRange(p, 1, 13));
        }
    }
}
