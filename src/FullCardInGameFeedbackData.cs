/*
 * Carries an amount and a callback that turns RowColumn coordinates into card GameObjects, both
 * fixed at construction.
 */
using System.Collections.Generic;
using UnityEngine;

public class FullCardInGameFeedbackData : InGameFeedbackData
{
    public delegate IEnumerable<GameObject> CardResolverDelegate(IEnumerable<RowColumn> coords);

    public FullCardInGameFeedbackData(int amount, CardResolverDelegate cardResolver)
    {
        Amount = amount;
        ResolveCards = cardResolver;
    }

    public int Amount { get; private set; }
    public CardResolverDelegate ResolveCards { get; private set; }
}
