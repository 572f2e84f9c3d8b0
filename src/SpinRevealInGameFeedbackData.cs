/// <summary>
/// Reveal of the round's spins. A negative Delay means the feedback's default delay.
/// </summary>
public class SpinRevealInGameFeedbackData : InGameFeedbackData
{
    public SpinRevealInGameFeedbackData()
    {
        Delay = -1f;
    }

    public SpinManager SpinManager { get; set; }
    public int NewAdjustedSpins { get; set; }
    public float Delay { get; set; }

    public override InGameFeedbackData Clone()
    {
        return (InGameFeedbackData)MemberwiseClone();
    }
}
