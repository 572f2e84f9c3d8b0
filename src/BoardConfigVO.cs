using System;
using UnityEngine;

/** Global settings for a given deck
*/
[Serializable]
[CreateAssetMenu(fileName = "BoardConfig", menuName = "Make/Board Config File")]
public class BoardConfigVO : ScriptableObject
{
    //numerical representation of this VO
    public int configNum;

    /// <summary>
    /// Prefab used to animate the goal pattern on boards built from this config.
    /// </summary>
    public BoardPatternAnimator patternAnimPrefab;

    /// <summary>
    /// Coin amounts for matches, lines, poker hands, jokers, patterns and full cards all come from
    /// here.
    /// </summary>
    public PayoutsVO Payouts;
}
