/*
 * Picks and instantiates the feedback prefab for a type by checking three inspector tables in
 * priority order. Spinner entries come first, and only when a Spinner is assigned; poker-hand
 * entries keyed by hand type come next, then standalone entries. The first entry with a matching
 * type and a set prefab wins, and null means nothing matched.
 */
using System;
using UnityEngine;

public class BoardFeedbackMapping : InGameFeedbackMapping
{
	[Serializable]
	public class PokerHandTypeEntry
	{
		public PokerHandType type;
		public InGameFeedback feedbackPrefab;
	}

    public SpinnerController Spinner;
    public FeedbackTypeEntry[] SpinnerFeedback;
    public FeedbackTypeEntry[] StandaloneFeedback;
    public PokerHandTypeEntry[] PokerHandFeedback;

    public override IFeedback InstantiateByType(InGameFeedback.FeedbackType type, InGameFeedbackData data)
    {
        if (Spinner != null)
        {
            foreach (var entry in SpinnerFeedback)
            {
                if (entry.type == type && entry.feedbackPrefab != null)
                {
                    // Spinner feedback comes back as a set holding the new instance together with
                    // the Spinner itself.
                    var iSet = new InGameFeedbackSet();
                    iSet.Add(CreateInstance(entry.feedbackPrefab.gameObject, type, data));
                    iSet.Add(Spinner);
                    return iSet;
                }
            }
        }

		// Taken only when the data really is poker-hand data; otherwise, or when no hand type
		// matches, lookup falls through to the standalone table.
		if (type == InGameFeedback.FeedbackType.PokerHand && data is PokerHandInGameFeedbackData)
		{
			var feedbackData = data as PokerHandInGameFeedbackData;
			var pokerHandType = feedbackData.PokerData.Type;

			foreach (var entry in this.PokerHandFeedback)
            {
				if (entry.type == pokerHandType && entry.feedbackPrefab != null)
                {
                   return CreateInstance(entry.feedbackPrefab.gameObject, type, data);
                }
            }
		}

        foreach (var entry in StandaloneFeedback)
        {
            if (entry.type == type && entry.feedbackPrefab != null)
            {
                return CreateInstance(entry.feedbackPrefab.gameObject, type, data);
            }
        }

        return null;
    }
}
