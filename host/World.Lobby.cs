/*
 * Builds the lobby screen as one object tree on the scene root, then reads it back as text.
 * BuildLobby puts the card collection, ante config, swipe area and award blocker on the root. It
 * adds the cards and free-coins panels with their section switcher and two tab buttons, calls the
 * quest, game-services, store and dialog builders, and activates the root last. DeckCard assembles
 * the deck card prefab that the collection is given. DescribeLobby reports the live lobby only
 * while it is the current state: each active deck card's lock and gem counts, deck packs, the
 * focused deck, the active section and the bonus coins object.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The "CardSelector" scene: the lobby. The screen messages reach only the root, so the card
/// collection and the sections controller sit there; the cards panel carries the launch transition;
/// two section tabs switch the cards and free-coins panels. Each deck card's play button is named
/// "PlayButton" (only the focused card's is active). The Swrve placement registers its post-game
/// step at Start, after the quests step that registers in OnEnable; once the lobby is re-enabled
/// after a round, the quests step registers again and runs after it. The play call-to-action
/// dialog points its click proxy at the intro deck's play button.
/// </summary>
public static partial class World
{
    /// <summary>
    /// The same ante serves as the default cost and as the one override's cost, so changing it
    /// moves both.
    /// </summary>
    public const int LobbyAnte = 100;

    private static void BuildLobby()
    {
        GameObject root = ScreenRoot(LobbyScene);
        // One linear curve (0 to 1 over 0 to 1) is shared by the card switch and the section
        // switch.
        AnimationCurve linear = AnimationCurve.Linear(0, 0, 1, 1);

        SwipableCardCollection cards = root.AddComponent<SwipableCardCollection>();
        root.AddComponent<DailyPlayerStatCounts>();
        cards.AnteConfig = Child(root, "Ante").AddComponent<AnteConfigVO>();
        cards.AnteConfig.AnteCost = LobbyAnte;
        // The only override targets deck index 0, level index 1, and repeats LobbyAnte, so that
        // level currently costs the same as every other.
        cards.AnteConfig.Overrides = new[] { new AnteConfigVO.Override { DeckIndex = 0, LevelIndex = 1, AnteCost = LobbyAnte } };
        cards.DeckProgressionPrefab = DeckCard();
        GameObject swipeArea = Child(root, "SwipeArea");
        swipeArea.AddComponent<BoxCollider2D>();
        cards.TouchBox = swipeArea.AddComponent<SwipeListBox>();
        cards.SwitchEase = linear;
        cards.Colorable = new SwipableCardCollection.ColorableEntry[0];
        cards.BonusCoinsAppointmentKey = BonusCoinsKey;
        // DescribeLobby finds this child by the name "BonusCoinsDoinker" to report the offer, so
        // renaming it silences that line.
        cards.BonusCoinsDoinker = Child(root, "BonusCoinsDoinker");
        cards.AwardClickBlockers = new[] { Child(root, "AwardClickBlocker") };
        // The blocker gets a 2D collider so it can take touches once active, and it starts
        // inactive.
        cards.AwardClickBlockers[0].AddComponent<BoxCollider2D>();
        cards.AwardClickBlockers[0].SetActive(false);

        GameObject cardsPanel = Child(root, "CardsPanel");
        cardsPanel.AddComponent<CardsPanelController>().CardCollection = cards;
        ScreenTransitioner launch = cardsPanel.AddComponent<ScreenTransitioner>();
        // GetComponent returns null if ScreenRoot put no SceneRoot on the root, leaving the launch
        // transition without a scene root.
        launch.sceneRoot = root.GetComponent<SceneRoot>();
        launch.screenName = BoardScene;
        GameObject freeCoinsPanel = Child(root, "FreeCoinsPanel");
        FreeCoinsPanelController freeCoins = freeCoinsPanel.AddComponent<FreeCoinsPanelController>();
        freeCoins.ClosedY = -10;

        CardSelectorSectionsController sections = root.AddComponent<CardSelectorSectionsController>();
        // Panel order is cards first, free coins second; DescribeLobby reports the first panel
        // whose IsActive is true.
        sections.Panels = new CardSelectorPanel[] { cardsPanel.GetComponent<CardsPanelController>(), freeCoins };
        sections.SwitchEase = linear;
        GameObject tabs = Child(root, "SectionTabs");
        // Each tab's click track token is its own name, and BuildQuestNav later finds these two
        // tabs by the same names to use them as the quest button's neighbours.
        foreach (string tab in new[] { "CardsTab", "FreeCoinsTab" })
        {
            GameObject button = Child(tabs, tab);
            button.AddComponent<BoxCollider2D>();
            button.AddComponent<CardSelectorTabButton>().ClickTrackToken = tab;
        }

        // BuildQuestNav finds "Coins" by name to add a coin receiver, and the store builder
        // receives it directly, so it must exist before both calls.
        GameObject coins = Child(root, "Coins");
        coins.AddComponent<TextMesh>();
        coins.AddComponent<CoinsText>();
        // This must run after "Coins" and "SectionTabs" are created, because it looks both up by
        // name.
        BuildQuestNav(root, cards);
        BuildGameServicesButtons(root);
        BuildLobbyStore(root, cards, tabs, coins);
        BuildLobbyDialogs(root, cards);
        Child(root, "SwrvePlacement").AddComponent<LobbySwrvePlacement>().CardCollection = cards;
        PlayButtonCTAController cta = Child(root, "PlayButtonCTA").AddComponent<PlayButtonCTAController>();
        cta.CardCollection = cards;
        cta.Dialog = NewDialog<Dialog>(cta.gameObject, "PlayButtonCTADialog", null);
        // The dialog's opening over the intro deck's play button: a tap there closes it and passes on.
        cta.ButtonProxy = CloseButton(cta.Dialog, "PlayButtonCTAProxy", false).gameObject.AddComponent<ClickProxy>();
        // Activation comes after all wiring, so anything that runs as the root becomes active sees
        // the fields already assigned.
        root.SetActive(true);
    }

    /// <summary>The deck card prefab: gems by tier, tier gems, locked state, play and W2E buttons, ante text.</summary>
    private static GameObject DeckCard()
    {
        // The card root holds the Animation and the progression component; the play, W2E and buy
        // buttons and the ante text sit under SlideRoot, while Locked is a direct child of the
        // card.
        GameObject card = EngineHost.NewPrefab("DeckCard", null, typeof(Animation), typeof(LevelCardProgression));
        LevelCardProgression progression = card.GetComponent<LevelCardProgression>();
        GameObject slide = EngineHost.NewPrefab("SlideRoot", card.transform);
        progression.SlideAnimationRoot = slide;
        progression.PlayButton = Clickable(slide, "PlayButton", true);
        progression.W2EButton = Clickable(slide, "W2EButton", true);
        progression.BuyDialogButton = Clickable(slide, "BuyCoinsButton", true);
        progression.W2ELocation = "lobby";
        progression.CostText = Text(slide, "AnteCost", "ante {0}", true);
        progression.LockedState = EngineHost.NewPrefab("Locked", card.transform);
        // These clips are created by name only, with no curves.
        progression.OutOfCoinsAnimation = new AnimationClip { name = "OutOfCoins" };
        progression.ShowPlayButtonAnimation = new AnimationClip { name = "ShowPlayButton" };
        progression.ShowW2EPromptAnimation = new AnimationClip { name = "ShowW2EPrompt" };
        progression.HideW2EPromptAnimation = new AnimationClip { name = "HideW2EPrompt" };
        progression.ResetAnimation = new AnimationClip { name = "Reset" };

        // One gem prefab, with its Lit and Unlit children, is shared by all three tier containers.
        GameObject gemPrefab = Gem(EngineHost.NewPrefab("Gem", null, typeof(GemDisplay)));
        progression.GemTierContainers = new GemDisplayContainer[3];
        progression.TierGems = new GemDisplay[3];
        // For t = 0 this makes "Tier1" with "Slot1" to "Slot3" and a separate "TierGem1"; the loop
        // repeats this for tiers 2 and 3.
        for (int t = 0; t < 3; t++)
        {
            GameObject tier = EngineHost.NewPrefab("Tier" + (t + 1), card.transform, typeof(GemDisplayContainer));
            GemDisplayContainer container = tier.GetComponent<GemDisplayContainer>();
            container.GemPrefab = gemPrefab.GetComponent<GemDisplay>();
            Transform[] slots = Enumerable.Range(0, 3).Select(i => EngineHost.NewPrefab("Slot" + (i + 1), tier.transform).transform).ToArray();
            // Each container gets a single mapping: Count 3 placed at the three slot transforms.
            container.LocationMappings = new[] { New<GemDisplayContainer.LocationMapping>("Count", 3, "Locations", slots) };
            progression.GemTierContainers[t] = container;
            progression.TierGems[t] = Gem(EngineHost.NewPrefab("TierGem" + (t + 1), card.transform, typeof(GemDisplay))).GetComponent<GemDisplay>();
        }
        return card;
    }

    private static GameObject Gem(GameObject gem)
    {
        GemDisplay display = gem.GetComponent<GemDisplay>();
        display.EnabledState = EngineHost.NewPrefab("Lit", gem.transform);
        display.DisabledState = EngineHost.NewPrefab("Unlit", gem.transform);
        return gem;
    }

    static partial void DescribeLobby(List<string> lines)
    {
        // Outside the lobby state, or before the state switch exists, no lines are added.
        if (StateSwitch == null || StateSwitch.CurrentState != LobbyScene)
        {
            return;
        }
        PlayerProgression progression = Player.GetComponent<PlayerProgression>();
        // Only objects active in the hierarchy are scanned, so inactive cards and packs give no
        // line.
        foreach (GameObject go in EngineHost.AllObjects.Where(g => g.activeInHierarchy))
        {
            LevelCardProgression card = go.GetComponent<LevelCardProgression>();
            if (card != null && card.DeckData != null)
            {
                // The tier is the first container whose own object is active, or -1 if none is.
                // With -1, lit is 0, the tier prints as 0, and Max(tier, 0) reads levelTiers[0].
                // With container 1 active, the line reads "tier 2 gems" lit/levelTiers[1].
                int tier = System.Array.FindIndex(card.GemTierContainers, c => c.gameObject.activeSelf);
                int lit = tier < 0 ? 0 : card.GemTierContainers[tier].GemInstances.Count(g => g.Enabled);
                lines.Add("deck " + card.DeckData.deckName + ": " + (card.Unlocked ? "unlocked" : "locked")
                    + ", tier gems " + card.TierGems.Count(g => g.Enabled) + "/" + card.TierGems.Length
                    + ", tier " + (tier + 1) + " gems " + lit + "/" + card.DeckData.levelTiers[System.Math.Max(tier, 0)]
                    + (card.PlayButton.gameObject.activeInHierarchy ? " [PlayButton]" : ""));
            }
            DeckPackDisplay pack = go.GetComponent<DeckPackDisplay>();
            if (pack != null && pack.DeckPack != null)
            {
                // Each active DeckPackDisplay that has a pack gives one line with its coin cost
                // from GetCoinCost.
                lines.Add("deck pack " + pack.DeckPack.Name + ": not purchased (" + pack.GetCoinCost() + " coins)");
            }
        }
        if (progression.currentDeck != null)
        {
            lines.Add("focused deck: " + progression.currentDeck.deckName);
        }
        // The first sections controller found is used; with none, or no active panel, the section
        // reads "none".
        CardSelectorSectionsController sections = EngineHost.AllObjects.Select(g => g.GetComponent<CardSelectorSectionsController>()).FirstOrDefault(c => c != null);
        CardSelectorPanel active = sections != null ? sections.Panels.FirstOrDefault(p => p.IsActive) : null;
        lines.Add("section: " + (active != null ? active.name : "none"));
        // The offer line depends only on EngineHost.Find returning an object by that name.
        GameObject doinker = EngineHost.Find("BonusCoinsDoinker");
        if (doinker != null)
        {
            lines.Add("bonus coins offer shown");
        }
    }
}
