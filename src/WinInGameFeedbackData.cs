/// <summary>
/// A won round: the deck's level tier and the unused spins paid out at UnusedSpinAmount each.
/// </summary>
public class WinInGameFeedbackData : InGameFeedbackData
{
    public int LevelTier { get; set; }
    public SpinManager SpinManager { get; set; }
    public int UnusedSpins { get; set; }
    public int UnusedSpinAmount { get; set; }

    public override InGameFeedbackData Clone()
    {
        return (InGameFeedbackData)MemberwiseClone();
    }
}
