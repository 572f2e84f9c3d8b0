/// <summary>
/// Rank of a board or reel card. Saved as its number (CardState "rank"), so the values are part of
/// the save format: None is 0, Ace to King are 1 to 13, and the joker sits outside that range.
/// </summary>
public enum CardRank
{
    None = 0,
    Ace = 1,
    Two = 2,
    Three = 3,
    Four = 4,
    Five = 5,
    Six = 6,
    Seven = 7,
    Eight = 8,
    Nine = 9,
    Ten = 10,
    Jack = 11,
    Queen = 12,
    King = 13,
    SuperWild = 14
}
