using UnityEngine;

/// <summary>
/// The decks as the boot scene holds them: two deck packs of three decks, the pattern order and
/// the completed-deck pattern (plainest form; art is blank).
/// </summary>
public static partial class World
{
    public static readonly string[][] DeckNames =
    {
        new[] { "Classic", "Garden", "Ocean" },
        new[] { "Desert", "Forest", "Night" },
    };

    private static void BuildProgression(PlayerProgression progression, GameObject decks)
    {
        DeckPack[] packs = new DeckPack[DeckNames.Length];
        for (int p = 0; p < packs.Length; p++)
        {
            packs[p] = Child(decks, "Pack" + (p + 1)).AddComponent<DeckPack>();
            packs[p].Name = "Pack" + (p + 1);
            packs[p].AlternateUnlockNames = new string[0];
            packs[p].Decks = new DeckConfigVO[DeckNames[p].Length];
            for (int d = 0; d < DeckNames[p].Length; d++)
            {
                DeckConfigVO deck = Child(packs[p].gameObject, DeckNames[p][d]).AddComponent<DeckConfigVO>();
                deck.deckName = DeckNames[p][d];
                deck.levelTiers = new[] { 3, 3, 3 };
                packs[p].Decks[d] = deck;
            }
        }
        progression.DefaultDeckPackOrder = packs;
        progression.EasedDeckPackOrder = packs;
        progression.PatternOrder = new[]
        {
            Pattern(8, "X...X", ".X.X.", "..X..", ".X.X.", "X...X"),
            Pattern(8, "XXXXX", ".....", ".....", ".....", "XXXXX"),
            Pattern(10, "X.X.X", ".....", "X.X.X", ".....", "X.X.X"),
        };
        progression.CompletedDeckPattern = Pattern(10, "XXXXX", "X...X", "X...X", "X...X", "XXXXX");
    }

    /// <summary>A pattern from five rows of 'X' (in the pattern) and '.'.</summary>
    public static BoardPattern Pattern(int spins, params string[] rows)
    {
        BoardPattern pattern = ScriptableObject.CreateInstance<BoardPattern>();
        for (int r = 0; r < BoardPattern.ROWS; r++)
        {
            for (int c = 0; c < BoardPattern.COLUMNS; c++)
            {
                pattern.SetValue(r, c, rows[r][c] == 'X');
            }
        }
        pattern.DefaultNumSpins = spins;
        return pattern;
    }
}
