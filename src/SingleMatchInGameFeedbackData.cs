/// <summary>
/// One matched card and its coins. A repeat shows no amount, pays no partial multipliers and does
/// not use the card again.
/// </summary>
public class SingleMatchInGameFeedbackData : InGameFeedbackData
{
    public SingleMatchInGameFeedbackData(BoardCardManager card, int coins, float multiplier)
    {
        Card = card;
        Coins = coins;
        Multiplier = multiplier;

        ShowCoinAmount = true;
        AwardPartialMultipliers = true;
        UseCard = true;
    }

    public BoardCardManager Card { get; set; }
    public int Coins { get; set; }
    public float Multiplier { get; set; }

    public bool ShowCoinAmount { get; set; }
    public bool AwardPartialMultipliers { get; set; }
    public bool UseCard { get; set; }

    /// <summary>
    /// 1-based count of matches this spin; picks the daub sound.
    /// </summary>
    public int SuccessiveIndex { get; set; }

    public override InGameFeedbackData Clone()
    {
        // Every field is copied, SuccessiveIndex included; the card is shared.
        return (InGameFeedbackData)MemberwiseClone();
    }

    public override void UseAsRepeat()
    {
        base.UseAsRepeat();
        ShowCoinAmount = false;
        AwardPartialMultipliers = false;
        UseCard = false;
    }
}
