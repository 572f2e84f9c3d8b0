using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A poker hand on the reels: its prize amount (the Coins of the base) and the evaluated hand.
/// </summary>
public class PokerHandInGameFeedbackData : TextAndScoreInGameFeedbackData
{
    public PokerHandInGameFeedbackData(int amount, PokerPrizeData prize, float multiplier, IEnumerable<GameObject> cards)
        : base(amount, multiplier, cards)
    {
        PokerData = prize;
    }

    public int Amount
    {
        get { return Coins; }
        set { Coins = value; }
    }

    public PokerPrizeData PokerData { get; set; }
}
