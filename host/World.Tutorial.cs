using System.Linq;
using UnityEngine;

/// <summary>
/// The tutorial as the boot scene holds it: the step order, the first spin's reels and the
/// preset first round (a fixed board whose first spin matches).
/// </summary>
public static partial class World
{
    private static readonly FTUEStep[] StepOrder =
    {
        FTUEStep.FirstSpin, FTUEStep.FirstMatches, FTUEStep.FirstNaturalSpin, FTUEStep.JokerPlacement,
        FTUEStep.JokerIntro, FTUEStep.NoQuit, FTUEStep.PaidSpinsIntro,
    };

    /// <summary>The tutorial's stats in the order a new player reaches them (the ordinals).</summary>
    private static readonly string[] StatOrder =
    {
        "game-load-successful", "round1-touch-spin-clicked", "round1-first-natural-spin", "round1-complete",
        "round2-play-clicked", "joker-intro-closed", "round2-complete", "round3-play-clicked", "round3-hot-mode-activated",
        "round3-complete", "round4-play-clicked", "paid-spins-intro-closed", "round4-complete", "round5-play-clicked", "round5-complete",
    };

    private static void BuildTutorial(FTUE ftue)
    {
        ftue.StepDependencies = StepOrder.Select((step, i) => new FTUE.StepDefinition
        {
            Step = step,
            Dependencies = i == 0 ? new FTUEStep[0] : new[] { StepOrder[i - 1] },
        }).ToArray();
        ftue.FirstSpinReels = new[] { CardRank.Ace, CardRank.Five, CardRank.Nine, CardRank.King, CardRank.Three };
        ftue.StatMappings = new FTUE.StatMapping[0];
        ftue.DefaultStatMapping = new FTUE.StatMapping { Constraints = new RuntimeConfiguration.Constraint[0], StatSpecifier = "default", Entries = StatOrder.Select((key, i) => new FTUE.StatEntry { Key = key, Ordinal = (i + 1).ToString("D2") }).ToArray() };

        GameState first = new GameState { BoardState = new BoardState(), RoundStats = new RoundStats() };
        first.DeckIndex = 0;
        first.RemainingSpins = 14;
        CardState[][] columns = first.BoardState.BoardCards;
        int[][] ranks =
        {
            new[] { 1, 2, 3, 4, 6 }, new[] { 5, 7, 8, 10, 11 }, new[] { 9, 12, 13, 2, 4 },
            new[] { 13, 1, 6, 7, 8 }, new[] { 3, 10, 11, 12, 5 },
        };
        for (int c = 0; c < columns.Length; c++)
        {
            first.BoardState.ReelCards[c] = new CardState(CardRank.None);
            for (int r = 0; r < 5; r++)
            {
                columns[c][r] = new CardState((CardRank)ranks[c][r]);
            }
        }
        ftue.FirstPlayState = Child(ftue.gameObject, "FirstPlayState").AddComponent<PresetGameState>();
        ftue.FirstPlayState.State = first;
    }
}
