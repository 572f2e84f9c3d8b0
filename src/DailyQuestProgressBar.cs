/*
 * Passes a write-only progress value on to its mask, which draws the fill.
 */
using UnityEngine;

public class DailyQuestProgressBar : MonoBehaviour
{
    [SerializeField]
    private DailyQuestProgressBarMask _mask;

    public float Progress
    {
        set
        {
            _mask.Progress = value;
        }
    }
}
