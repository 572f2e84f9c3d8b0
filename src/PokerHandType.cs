/// <summary>
/// Poker hands the reels can pay, lowest first. Round stats count hands by this number and player
/// statistics by name, so the order and names are part of the save format; FiveOfAKind was added
/// last and stays last.
/// </summary>
public enum PokerHandType
{
    TwoPair,
    ThreeOfAKind,
    Straight,
    FullHouse,
    FourOfAKind,
    FiveOfAKind
}
