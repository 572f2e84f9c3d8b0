/// <summary>
/// Suit of a card. Each board column (and its reel) has its own suit, so the value is the column
/// index: Column1 is column 0, as in BoardState.Column1.
/// </summary>
public enum CardSuit
{
    Column1 = 0,
    Column2 = 1,
    Column3 = 2,
    Column4 = 3,
    Column5 = 4
}
