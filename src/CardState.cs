/*
 * Holds one card's rank and used flag, with a copy method and a round trip through a string-keyed
 * dictionary.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CardState 
{
	public bool Used;
	public CardRank Rank = CardRank.Ace;

    public CardState(CardRank rank)
    {
        Rank = rank;
		Used = false;
    }

    public static CardState Deserialize(object serialized)
    {
        Dictionary<string, object> serializedData = serialized as Dictionary<string, object>;
        // The dictionary must have "rank" and "used" keys holding a boxed int and a boxed bool;
        // unboxing a different numeric type throws.
        return new CardState((CardRank)(int)serializedData["rank"]) { Used = (bool)serializedData["used"] };
    }

    public object Serialize()
    {
        return new Dictionary<string, object>()
        {
            { "rank", (int)Rank},
			{ "used", Used }
        };
    }

    public CardState Clone()
    {
        return new CardState(Rank) { Used = Used };
    }
}
