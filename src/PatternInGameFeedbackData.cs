/*
 * Plain settable data for pattern feedback: an amount, the cards involved, and whether hot mode
 * should be activated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PatternInGameFeedbackData : InGameFeedbackData
{
    public int Amount { get; set; }
    public IEnumerable<GameObject> Cards { get; set; }
    public bool ActivateHotMode { get; set; }
}
