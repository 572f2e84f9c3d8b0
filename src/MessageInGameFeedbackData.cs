/*
 * Spinner feedback carrying a message and an optional sound name; holdTime defaults to -1 and is
 * passed to the base constructor.
 */
using UnityEngine;

public class MessageInGameFeedbackData : SpinnerInGameFeedbackData
{
    public MessageInGameFeedbackData(string message, float holdTime = -1.0f) : base(holdTime)
    {
        this.message = message;
    }

    public string message { get; set; }

    public string SoundName { get; set; }
}
