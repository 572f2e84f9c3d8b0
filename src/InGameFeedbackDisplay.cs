using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows feedback and keeps it until it reports Complete, then hides it. Several pieces may run at
/// once; Empty tells whether any is still running.
/// </summary>
public class InGameFeedbackDisplay : MonoBehaviour
{
    private List<IFeedback> active = new List<IFeedback>();

    public bool Empty
    {
        get { return active.Count == 0; }
    }

    public bool BlockingSpin
    {
        get
        {
            foreach (IFeedback feedback in active)
            {
                if (feedback.BlocksSpin)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Null (a type with no mapped prefab) shows nothing.
    /// </summary>
    public void Show(IFeedback feedback)
    {
        if (feedback == null)
        {
            return;
        }
        active.Add(feedback);
        feedback.ShowFeedback();
    }

    void Update()
    {
        foreach (IFeedback feedback in active.ToArray())
        {
            if (feedback.Complete)
            {
                active.Remove(feedback);
                feedback.HideFeedback();
            }
        }
    }
}
