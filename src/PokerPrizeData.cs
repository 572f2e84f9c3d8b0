/// <summary>
/// A poker hand found on the reels: its type and the reel indices of the cards that form it.
/// </summary>
public class PokerPrizeData
{
    public PokerPrizeData(PokerHandType type, int[] cardIndices)
    {
        Type = type;
        CardIndices = cardIndices;
    }

    public PokerHandType Type { get; private set; }
    public int[] CardIndices { get; private set; }
}
