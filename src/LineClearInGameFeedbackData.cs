/*
 * Feedback data for a line clear: the amount, multiplier, cleared card and cleared lines, plus
 * three display flags that all start true.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineClearInGameFeedbackData : InGameFeedbackData
{
    public LineClearInGameFeedbackData(int amount, float multiplier, GameObject clearedCard, List<ClearedLine> clearedLines)
    {
        this.amount = amount;
        Multiplier = multiplier;

        this.clearedCard = clearedCard;
        this.clearedLines = clearedLines;

        ShowCoinAmount = true;
        AwardPartialMultipliers = true;
        HighlightSlots = true;
    }

    public int amount { get; set; }
    public float Multiplier { get; set; }
    public GameObject clearedCard { get; set; }
    public List<ClearedLine> clearedLines { get; set; }

    public bool ShowCoinAmount { get; set; }
    public bool AwardPartialMultipliers { get; set; }
    public bool HighlightSlots { get; set; }

    public int SuccessiveIndex { get; set; }

    public override InGameFeedbackData Clone()
    {
        // The copy takes every property, but the card object and the lines list are shared
        // references rather than copies.
        return new LineClearInGameFeedbackData(amount, Multiplier, clearedCard, clearedLines)
        {
            ShowCoinAmount = ShowCoinAmount,
            AwardPartialMultipliers = AwardPartialMultipliers,
            HighlightSlots = HighlightSlots,
            SuccessiveIndex = SuccessiveIndex
        };
    }

    /// <summary>
    /// Clears all three display flags and leaves the amount, multiplier, card and lines unchanged.
    /// </summary>
    public override void UseAsRepeat()
    {
        base.UseAsRepeat();

        ShowCoinAmount = false;
        AwardPartialMultipliers = false;
        HighlightSlots = false;
    }
}
