using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coins won, their multiplier and the cards that won them. A clone shares the cards.
/// </summary>
public class TextAndScoreInGameFeedbackData : InGameFeedbackData
{
    public TextAndScoreInGameFeedbackData(int coins, float multiplier, IEnumerable<GameObject> cards)
    {
        Coins = coins;
        Multiplier = multiplier;
        Cards = cards;
    }

    public int Coins { get; set; }
    public float Multiplier { get; set; }
    public IEnumerable<GameObject> Cards { get; set; }

    public override InGameFeedbackData Clone()
    {
        return (InGameFeedbackData)MemberwiseClone();
    }
}
