/*
 * Maps progress from 0 to 1 onto the mask: X moves from 0 to the contracted value while X scale
 * falls from expanded to 0, and Lerp clamps values outside that range.
 */
using UnityEngine;

public class DailyQuestProgressBarMask : MonoBehaviour
{
    [SerializeField]
    private float _contractedXValue;
    [SerializeField]
    private float _expandedXScale;

    public float Progress
    {
        set
        {
            transform.SetX( Mathf.Lerp( 0f, _contractedXValue, value ) );
            transform.ScaleX( Mathf.Lerp( _expandedXScale, 0f, value ) );
        }
    }
}
