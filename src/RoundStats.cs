/*
 * Holds per-round counters for a coin game: coins earned from free and paid sources by category,
 * coins spent, per-spin net results, pattern events, and two count arrays. TotalCoinsEarned sums
 * only the ten earned fields, so CoinsSpent and the spin net values never enter it. Serialize
 * turns the object into a string-keyed dictionary, and Deserialize reads the same key names back
 * with hard casts, so a key renamed in one must be renamed in the other. Clone builds a fresh
 * instance and copies every field into it, including the array contents, which go into new arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class RoundStats {
    public int SeenJokers;
    public bool RecordedFreeStats;
    public int FreeCoinsEarnedByMatches;
    public int FreeCoinsEarnedByPokerHands;
    public int FreeCoinsEarnedByPattern;
    public int FreeCoinsEarnedByFullCard;
    public int FreeCoinsEarnedByUnusedSpins;
    public int PaidCoinsEarnedByMatches;
    public int PaidCoinsEarnedByPokerHands;
    public int PaidCoinsEarnedByPattern;
    public int PaidCoinsEarnedByFullCard;
    public int PaidCoinsEarnedByUnusedSpins;
    public int CoinsSpent;
    /// <summary>
    /// Four slots by default; Clone copies exactly four entries, so this array must hold at least
    /// four.
    /// </summary>
    public int[] LineCounts = new int[4];
    /// <summary>
    /// Sized to one slot per PokerHandType value, so adding an enum value grows newly created
    /// arrays, while Deserialize keeps whatever length was stored.
    /// </summary>
    public int[] PokerHandCounts = new int[Enum.GetValues(typeof(PokerHandType)).Length];

    public bool RecordedSpinStats;
    public int SpinMatchingNetCoins;
    public int SpinAnteNetCoins;
    public int SpinPokerHandsNetCoins;
    public int SpinJokerBonusNetCoins;
    public int MatchesThisSpin;

    public int PatternDesperateBuys;
    public int PatternW2Es;
    public bool ActivatedHotMode;

    /// <summary>
    /// Example: 3 free coins from matches plus 5 paid coins from patterns gives 8; coins spent are
    /// not subtracted.
    /// </summary>
    public int TotalCoinsEarned {
        get {
            return
                FreeCoinsEarnedByMatches +
                FreeCoinsEarnedByPokerHands +
                FreeCoinsEarnedByPattern +
                FreeCoinsEarnedByFullCard +
                FreeCoinsEarnedByUnusedSpins +
                PaidCoinsEarnedByMatches + 
                PaidCoinsEarnedByPokerHands + 
                PaidCoinsEarnedByPattern + 
                PaidCoinsEarnedByFullCard +
                PaidCoinsEarnedByUnusedSpins;
        }
    }

    /// <summary>
    /// Expects the dictionary that Serialize produces, with every key present: a missing key makes
    /// the indexer throw KeyNotFoundException, a non-dictionary input leaves json null and fails on
    /// the first lookup, and a boxed value of another type fails its cast.
    /// </summary>
    public static RoundStats Deserialize(object serialized) {
        Dictionary<string, object> json = serialized as Dictionary<string, object>;
        // Both arrays are rebuilt from lists of boxed ints and keep the stored length, which may
        // differ from the sizes given in the field initializers.
        return new RoundStats() {
            SeenJokers = (int) json["SeenJokers"],
            RecordedFreeStats = (bool) json["RecordedFreeStats"],
            FreeCoinsEarnedByMatches = (int) json["FreeCoinsEarnedByMatches"],
            FreeCoinsEarnedByPokerHands = (int) json["FreeCoinsEarnedByPokerHands"],
            FreeCoinsEarnedByPattern = (int) json["FreeCoinsEarnedByPattern"],
            FreeCoinsEarnedByFullCard = (int) json["FreeCoinsEarnedByFullCard"],
            FreeCoinsEarnedByUnusedSpins = (int) json["FreeCoinsEarnedByUnusedSpins"],
            PaidCoinsEarnedByMatches = (int) json["PaidCoinsEarnedByMatches"],
            PaidCoinsEarnedByPokerHands = (int) json["PaidCoinsEarnedByPokerHands"],
            PaidCoinsEarnedByPattern = (int) json["PaidCoinsEarnedByPattern"],
            PaidCoinsEarnedByFullCard = (int) json["PaidCoinsEarnedByFullCard"],
            PaidCoinsEarnedByUnusedSpins = (int) json["PaidCoinsEarnedByUnusedSpins"],
            CoinsSpent = (int) json["CoinsSpent"],
            RecordedSpinStats = (bool) json["RecordedSpinStats"],
            SpinMatchingNetCoins = (int) json["SpinMatchingNetCoins"],
            SpinAnteNetCoins = (int) json["SpinAnteNetCoins"],
            SpinPokerHandsNetCoins = (int) json["SpinPokerHandsNetCoins"],
            SpinJokerBonusNetCoins = (int) json["SpinJokerBonusNetCoins"],
            MatchesThisSpin = (int) json["MatchesThisSpin"],
            PatternDesperateBuys = (int) json["PatternDesperateBuys"],
            PatternW2Es = (int) json["PatternW2Es"],
            LineCounts = ((List<object>) json["LineCounts"]).Cast<int>().ToArray(),
            PokerHandCounts = ((List<object>) json["PokerHandCounts"]).Cast<int>().ToArray(),
            ActivatedHotMode = (bool) json["ActivatedHotMode"]
        };
    }

    /// <summary>
    /// The two arrays go into the dictionary by reference, so changing this object's counts after
    /// the call also changes what the returned dictionary holds.
    /// </summary>
    public object Serialize() {
        return new Dictionary<string, object>() {
            { "SeenJokers", SeenJokers },
            { "RecordedFreeStats", RecordedFreeStats },
            { "FreeCoinsEarnedByMatches", FreeCoinsEarnedByMatches },
            { "FreeCoinsEarnedByPokerHands", FreeCoinsEarnedByPokerHands },
            { "FreeCoinsEarnedByPattern", FreeCoinsEarnedByPattern},
            { "FreeCoinsEarnedByFullCard", FreeCoinsEarnedByFullCard },
            { "FreeCoinsEarnedByUnusedSpins", FreeCoinsEarnedByUnusedSpins },
            { "PaidCoinsEarnedByMatches", PaidCoinsEarnedByMatches },
            { "PaidCoinsEarnedByPokerHands", PaidCoinsEarnedByPokerHands },
            { "PaidCoinsEarnedByPattern", PaidCoinsEarnedByPattern},
            { "PaidCoinsEarnedByFullCard", PaidCoinsEarnedByFullCard },
            { "PaidCoinsEarnedByUnusedSpins", PaidCoinsEarnedByUnusedSpins },
            { "CoinsSpent", CoinsSpent },
            { "RecordedSpinStats", RecordedSpinStats },
            { "SpinMatchingNetCoins", SpinMatchingNetCoins },
            { "SpinAnteNetCoins", SpinAnteNetCoins },
            { "SpinPokerHandsNetCoins", SpinPokerHandsNetCoins },
            { "SpinJokerBonusNetCoins", SpinJokerBonusNetCoins },
            { "MatchesThisSpin", MatchesThisSpin },
            { "PatternDesperateBuys", PatternDesperateBuys },
            { "PatternW2Es", PatternW2Es },
            { "LineCounts", LineCounts },
            { "PokerHandCounts", PokerHandCounts },
            { "ActivatedHotMode", ActivatedHotMode }
        };
    }

    /// <summary>
    /// The clone gets its own arrays from its field initializers, and only their contents are
    /// copied, so later changes to either object do not reach the other.
    /// </summary>
    public RoundStats Clone() {
        RoundStats result = new RoundStats();
        result.SeenJokers = SeenJokers;
        result.RecordedFreeStats = RecordedFreeStats;
        result.FreeCoinsEarnedByMatches = FreeCoinsEarnedByMatches;
        result.FreeCoinsEarnedByPokerHands = FreeCoinsEarnedByPokerHands;
        result.FreeCoinsEarnedByPattern = FreeCoinsEarnedByPattern;
        result.FreeCoinsEarnedByFullCard = FreeCoinsEarnedByFullCard;
        result.FreeCoinsEarnedByUnusedSpins = FreeCoinsEarnedByUnusedSpins;
        result.PaidCoinsEarnedByMatches = PaidCoinsEarnedByMatches;
        result.PaidCoinsEarnedByPokerHands = PaidCoinsEarnedByPokerHands;
        result.PaidCoinsEarnedByPattern = PaidCoinsEarnedByPattern;
        result.PaidCoinsEarnedByFullCard = PaidCoinsEarnedByFullCard;
        result.PaidCoinsEarnedByUnusedSpins = PaidCoinsEarnedByUnusedSpins;
        result.CoinsSpent = CoinsSpent;
        result.RecordedSpinStats = RecordedSpinStats;
        result.SpinMatchingNetCoins = SpinMatchingNetCoins;
        result.SpinAnteNetCoins = SpinAnteNetCoins;
        result.SpinPokerHandsNetCoins = SpinPokerHandsNetCoins;
        result.SpinJokerBonusNetCoins = SpinJokerBonusNetCoins;
        result.MatchesThisSpin = MatchesThisSpin;
        result.PatternDesperateBuys = PatternDesperateBuys;
        result.PatternW2Es = PatternW2Es;
        Array.Copy(LineCounts, result.LineCounts, 4);
        // Copies the shorter of the stored length and the enum count, so the new array is never
        // overrun; for example, a stored array of 5 copied into a new one of 7 fills 5 slots and
        // leaves the last two at zero.
        Array.Copy(PokerHandCounts, result.PokerHandCounts, Math.Min(PokerHandCounts.Length, Enum.GetValues(typeof(PokerHandType)).Length));
        result.ActivatedHotMode = ActivatedHotMode;
        return result;
    }
}
