/// <summary>
/// Feedback shown on the spinner. A HoldTime of -1 keeps the feedback's own hold time.
/// </summary>
public class SpinnerInGameFeedbackData : InGameFeedbackData
{
    public SpinnerInGameFeedbackData() : this(-1f)
    {
    }

    public SpinnerInGameFeedbackData(float holdTime)
    {
        HoldTime = holdTime;
    }

    public float HoldTime { get; set; }

    public override InGameFeedbackData Clone()
    {
        // A member-wise copy keeps the subclass and its fields (a message's text and sound).
        return (InGameFeedbackData)MemberwiseClone();
    }
}
