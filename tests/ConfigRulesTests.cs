using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Runtime configuration rules: typed reads, constraints, experiment variants, card picks.</summary>
public class ConfigRulesTests
{
    private static RuntimeConfiguration Config(params string[] keyValues)
    {
        World.Build(null);
        RuntimeConfiguration config = World.Player.GetComponent<RuntimeConfiguration>();
        for (int i = 0; i < keyValues.Length; i += 2)
        {
            config.SetValue(keyValues[i], keyValues[i + 1]);
        }
        return config;
    }

    [Fact]
    public void TypedReadsFallBackToTheDefaultOnBadValues()
    {
        RuntimeConfiguration config = Config("n", "12", "bad", "x", "flag", "1", "seq", "1, 2,3", "badseq", "1,x", "json", "[1,2]");
        Assert.Equal(12, config.GetIntValue("n", -1));
        Assert.Equal(-1, config.GetIntValue("bad", -1));
        Assert.True(config.GetBoolValue("flag"));
        Assert.True(config.GetBoolValue("missing", true));
        Assert.Equal(new[] { 1, 2, 3 }, config.GetIntSequence("seq", null));
        Assert.Equal(new[] { 9 }, config.GetIntSequence("badseq", new[] { 9 }));
        Assert.Equal(2, ((System.Collections.IList)config.GetJson("json", null)).Count);
    }

    [Fact]
    public void ConstraintIsMetOnlyByTheConfiguredValue()
    {
        Config("Segment", "b");
        Assert.True(new RuntimeConfiguration.Constraint { Key = "Segment", Value = "b" }.IsMet);
        Assert.False(new RuntimeConfiguration.Constraint { Key = "Segment", Value = "a" }.IsMet);
        Assert.False(new RuntimeConfiguration.Constraint { Key = "Other", Value = "b" }.IsMet);
    }

    [Fact]
    public void ExperimentVariantsMergeClientKeysFirstAndSkipBadEntries()
    {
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
        World.Build(null);
        GameObject holder = new GameObject("Picker");
        holder.SetActive(false);
        CardSelectionManager picker = holder.AddComponent<CardSelectionManager>();
        picker.numCards = 13;
        holder.SetActive(true);
        for (int i = 0; i < 20; i++)
        {
            var picks = picker.pickCards(5);
            Assert.Equal(5, picks.Distinct().Count());
            Assert.All(picks, p => Assert.InRange(p, 1, 13));
        }
    }
}
