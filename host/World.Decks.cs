using UnityEngine;

/// <summary>
/// The decks as the boot scene holds them: three deck packs of three decks, the pattern order and
/// the completed-deck pattern (plainest form; art is blank). The lobby reads each deck's art
/// prefab (with its backing) and each pack's upsell card. The tutorial's rounds play the patterns
/// in turn, the fourth the first again: each has the free spins that FTUEReelsPicker's targets need
/// (its spin n is the one after n spins used), but the fourth round's full card takes a bought pack.
/// </summary>
public static partial class World
{
    public static readonly string[][] DeckNames =
    {
        new[] { "Classic", "Garden", "Ocean" },
        new[] { "Desert", "Forest", "Night" },
        new[] { "Canyon", "River", "Meadow" },
    };

    private static void BuildProgression(PlayerProgression progression, GameObject decks)
    {
        DeckPack[] packs = new DeckPack[DeckNames.Length];
        for (int p = 0; p < packs.Length; p++)
        {
            packs[p] = Child(decks, "Pack" + (p + 1)).AddComponent<DeckPack>();
            packs[p].Name = "Pack" + (p + 1);
            packs[p].AlternateUnlockNames = new string[0];
            packs[p].DeckPackUI = DeckPackCard();
            packs[p].Decks = new DeckConfigVO[DeckNames[p].Length];
            for (int d = 0; d < DeckNames[p].Length; d++)
            {
                DeckConfigVO deck = Child(packs[p].gameObject, DeckNames[p][d]).AddComponent<DeckConfigVO>();
                deck.deckName = DeckNames[p][d];
                deck.levelTiers = new[] { 3, 3, 3 };
                deck.deckArtPrefab = EngineHost.NewPrefab(deck.deckName + "Art", null, typeof(DeckBacking));
                packs[p].Decks[d] = deck;
            }
        }
        // The eased order has one more pack ahead (the second); the default order goes on to the third.
        progression.EasedDeckPackOrder = packs;
        progression.DefaultDeckPackOrder = new[] { packs[0], packs[2] };
        progression.PatternOrder = new[]
        {
            Pattern("Cross", 14, "X...X", ".X.X.", "..X..", ".X.X.", "X...X"),
            Pattern("Stripes", 13, "XXXXX", ".....", ".....", ".....", "XXXXX"),
            Pattern("Dots", 11, "X.X.X", ".....", "X.X.X", ".....", "X.X.X"),
        };
        progression.CompletedDeckPattern = Pattern("Frame", 10, "XXXXX", "X...X", "X...X", "X...X", "XXXXX");
    }

    /// <summary>The card an unpurchased deck pack shows in the lobby: a buy-with-coins panel.</summary>
    private static DeckPackDisplay DeckPackCard()
    {
        GameObject card = EngineHost.NewPrefab("DeckPackCard", null, typeof(DeckPackDisplay), typeof(ZenteNix.Localization.TextLocalizer));
        DeckPackDisplay display = card.GetComponent<DeckPackDisplay>();
        GameObject slide = EngineHost.NewPrefab("SlideRoot", card.transform);
        display.SlideAnimationRoot = slide.transform;
        // The coins-and-cash panel; a free pack, or one without a cash offer, shows the coins-only
        // panel, whose button text is localized. Short of coins, the panel's clip plays, then the
        // buy-coins dialog opens.
        display.NotEnoughCoinsAnim = Clip("NotEnoughCoins", 0.3f);
        GameObject panel = EngineHost.NewPrefab("BuyPanel", slide.transform);
        Anim(panel, display.NotEnoughCoinsAnim);
        Button buy = Clickable(panel, "BuyDeckPackButton", true);
        buy.gameObject.AddComponent<TextMesh>();
        buy.gameObject.AddComponent<TextFormatter>().Format = "buy {0}";
        display.DefaultPanel = New<DeckPackDisplay.ButtonPanel>("PanelObject", panel, "BuyWCoinsButton", buy, "BuyWCashButton", DeckPackCashButton(panel), "ShowBuyScreen", true);
        GameObject coinsOnly = EngineHost.NewPrefab("CoinsOnlyPanel", slide.transform);
        Anim(coinsOnly, display.NotEnoughCoinsAnim);
        Button buyForCoins = Clickable(coinsOnly, "BuyDeckPackButton", true);
        Localized(buyForCoins.gameObject, "DeckPack.BuyWithCoins");
        display.IosPanel = New<DeckPackDisplay.ButtonPanel>("PanelObject", coinsOnly, "BuyWCoinsButton", buyForCoins, "ShowBuyScreen", true);
        display.FreeTextKey = "DeckPack.Free";
        display.SellText = card.GetComponent<ZenteNix.Localization.TextLocalizer>();
        display.SellTextKeys = new string[0];
        return display;
    }

    /// <summary>A named pattern from five rows of 'X' (in the pattern) and '.'.</summary>
    public static BoardPattern Pattern(string name, int spins, params string[] rows)
    {
        BoardPattern pattern = ScriptableObject.CreateInstance<BoardPattern>();
        pattern.name = name;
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
