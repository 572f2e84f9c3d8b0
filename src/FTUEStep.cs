/// <summary>
/// Tutorial steps in the order a new player meets them. FTUE saves completed steps by name, so
/// the names are part of the save format. Overview is the step older saves used for the first
/// round; loading it completes FirstSpin and FirstMatches.
/// </summary>
public enum FTUEStep
{
    Overview,
    FirstSpin,
    FirstMatches,
    FirstNaturalSpin,
    JokerPlacement,
    JokerIntro,
    NoQuit,
    PaidSpinsIntro
}
