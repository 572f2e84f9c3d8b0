/*
 * Holds one serializable snapshot of a round: deck position, board, spin counters, match-streak
 * flags, elapsed time, result, coins and stats. Serialize writes it into a string-keyed dictionary
 * with nested BoardState and RoundStats dictionaries, and Deserialize reads the same keys back and
 * wraps any failure. Clone copies the value fields and asks the nested objects to clone
 * themselves.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameState
{
    //Deck
    public int DeckIndex;

    //BoardState
    public BoardState BoardState;

    //Spins
    public int RemainingSpins;
    public int ExtraSpins;
    public int W2ESpins;

    // Match Streaks
    public int NoMatchStreak;
    public bool EndedNoMatchStreak;

    //Time
    public float SecondsElapsed;

    //Result
    public bool Won;

    // Currency
    public int Coins;

    //Stats
    public RoundStats RoundStats;

    public GameState()
    {
    }

    /// <summary>
    /// Expects the dictionary shape Serialize produces. Each unboxing cast needs the exact boxed
    /// type, so a 3 stored as a long or double under "coins" throws InvalidCastException rather
    /// than converting.
    /// </summary>
    public static GameState Deserialize(object serialized)
    {
        Dictionary<string, object> dict = serialized as Dictionary<string, object>;
        GameState state = new GameState();
        try
        {
            state.DeckIndex = (int)dict["deck-index"];
            state.BoardState = BoardState.Deserialize(dict["board-state"]);
            state.RemainingSpins = (int)dict["remaining-spins"];
            state.W2ESpins = (int)dict["w2e-spins"];
            state.NoMatchStreak = (int)dict["no-match-streak"];
            state.EndedNoMatchStreak = (bool)dict["ended-no-match-streak"];
            state.SecondsElapsed = (float)dict["seconds-elapsed"];
            state.Won = (bool)dict["won"];
            state.Coins = (int)dict["coins"];
            state.RoundStats = RoundStats.Deserialize(dict["round-stats"]);
            state.ExtraSpins = (int)dict["extra-spins"];
        }
        catch (System.Exception e)
        {
            // Every failure (a cast, a null, a missing key, a nested deserializer's exception)
            // becomes StateSerializationException, so no partly filled state is returned.
            throw new StateSerializationException("Failed to deserialize GameState", e);
        }
        return state;
    }

    /// <summary>
    /// BoardState and RoundStats must be non-null here, because their Serialize results are nested
    /// as values. There is one key per field, matching the keys Deserialize reads.
    /// </summary>
    public object Serialize()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>
        {
            {"deck-index", DeckIndex },
            {"board-state", BoardState.Serialize() },
            {"remaining-spins", RemainingSpins },
            {"extra-spins", ExtraSpins },
            {"w2e-spins", W2ESpins },
            {"no-match-streak", NoMatchStreak },
            {"ended-no-match-streak", EndedNoMatchStreak },
            {"seconds-elapsed", SecondsElapsed },
            {"won", Won },
            {"coins", Coins },
            {"round-stats", RoundStats.Serialize() },
        };
        return dict;
    }

    /// <summary>
    /// Copies the value fields directly, and BoardState must be non-null for its Clone call. A
    /// missing RoundStats is replaced by an empty one, so the copy has stats even when the source
    /// had none.
    /// </summary>
    public GameState Clone()
    {
        var clone = new GameState();
        clone.DeckIndex = DeckIndex;
        clone.BoardState = BoardState.Clone();
        clone.RemainingSpins = RemainingSpins;
        clone.ExtraSpins = ExtraSpins;
        clone.W2ESpins = W2ESpins;
        clone.NoMatchStreak = NoMatchStreak;
        clone.EndedNoMatchStreak = EndedNoMatchStreak;
        clone.SecondsElapsed = SecondsElapsed;
        clone.Won = Won;
        clone.Coins = Coins;
        if(RoundStats != null)
        {
            clone.RoundStats = RoundStats.Clone();
        }
        else
        {
            clone.RoundStats = new RoundStats();
        }
        return clone;
    }
}
