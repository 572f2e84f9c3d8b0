/// <summary>
/// A joker bonus paid after a spin: how many jokers the reels showed and the coins it paid.
/// </summary>
public class JokerBonusPrizeData
{
    public JokerBonusPrizeData(int jokerCount, int prizeAmount)
    {
        JokerCount = jokerCount;
        PrizeAmount = prizeAmount;
    }

    public int JokerCount { get; private set; }
    public int PrizeAmount { get; private set; }
}
