/// <summary>
/// The ranks on the reels after a spin, one per reel, for PokerHandEvaluator.
/// </summary>
public class PokerHandData
{
    public PokerHandData(int numCards)
    {
        Cards = new CardRank[numCards];
    }

    public CardRank[] Cards { get; private set; }

    public void addCard(int index, CardRank rank)
    {
        Cards[index] = rank;
    }
}
