/*
 * The base feedback payload has no fields, and subclasses may override Clone and UseAsRepeat.
 */
using UnityEngine;

public class InGameFeedbackData
{
    public virtual InGameFeedbackData Clone()
    {
        return new InGameFeedbackData();
    }

    public virtual void UseAsRepeat() {}
}
