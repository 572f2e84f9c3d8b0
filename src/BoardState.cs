/*
 * Stores one spin's board as a reel row of card states, five columns of card states and a match
 * count. It converts that board to and from a string-keyed dictionary and can make a deep copy.
 * Deserialize reads the same seven hyphenated keys that Serialize writes. BoardCards groups the
 * five columns into one lazily built jagged array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class BoardState
{
    public int MatchesThisSpin;
    /// <summary>
    /// Each array starts with five empty slots. Clone fills these fresh arrays, but Deserialize
    /// replaces them with arrays sized to the incoming lists.
    /// </summary>
    public CardState[] ReelCards = new CardState[5];
    public CardState[] Column1 = new CardState[5];
    public CardState[] Column2 = new CardState[5];
    public CardState[] Column3 = new CardState[5];
    public CardState[] Column4 = new CardState[5];
    public CardState[] Column5 = new CardState[5];

    [System.NonSerialized]
    private CardState[][] __cachedBoardCards;
    public BoardState()
    {
    }

    /// <summary>
    /// Indexing is column first and then row, so BoardCards[2][0] is the first card of Column3.
    /// </summary>
    public CardState[][] BoardCards
    {
        get
        {

            if (this.__cachedBoardCards == null)
            {
                this.__cachedBoardCards = new CardState[][]
                {
                    this.Column1,
                    this.Column2,
                    this.Column3,
                    this.Column4,
                    this.Column5
                };
            }
            return this.__cachedBoardCards;
        }
    }

    public static BoardState Deserialize(object serialized)
    {
        // A missing key throws KeyNotFoundException. The cast unboxes, so it needs a boxed int; a
        // boxed long throws InvalidCastException.
        Dictionary<string, object> obj = serialized as Dictionary<string, object>;
        return new BoardState()
        {
            ReelCards = BoardState.DeserializeCardStateArray(obj["reel-cards"]),
            Column1 = BoardState.DeserializeCardStateArray(obj["column-1"]),
            Column2 = BoardState.DeserializeCardStateArray(obj["column-2"]),
            Column3 = BoardState.DeserializeCardStateArray(obj["column-3"]),
            Column4 = BoardState.DeserializeCardStateArray(obj["column-4"]),
            Column5 = BoardState.DeserializeCardStateArray(obj["column-5"]),
            MatchesThisSpin = (int)obj["matches-this-spin"]
        };
    }

    public object Serialize()
    {
        return new Dictionary<string, object>()
        {
            {
                "reel-cards",
                this.SerializeCardStateArray(this.ReelCards)
            },
            {
                "column-1",
                this.SerializeCardStateArray(this.Column1)
            },
            {
                "column-2",
                this.SerializeCardStateArray(this.Column2)
            },
            {
                "column-3",
                this.SerializeCardStateArray(this.Column3)
            },
            {
                "column-4",
                this.SerializeCardStateArray(this.Column4)
            },
            {
                "column-5",
                this.SerializeCardStateArray(this.Column5)
            },
            {
                "matches-this-spin",
                MatchesThisSpin
            }
        };
    }

    public BoardState Clone()
    {
        BoardState clone = new BoardState();
        clone.MatchesThisSpin = this.MatchesThisSpin;
        this.CopyCardStateArray(this.ReelCards, clone.ReelCards);
        this.CopyCardStateArray(this.Column1, clone.Column1);
        this.CopyCardStateArray(this.Column2, clone.Column2);
        this.CopyCardStateArray(this.Column3, clone.Column3);
        this.CopyCardStateArray(this.Column4, clone.Column4);
        this.CopyCardStateArray(this.Column5, clone.Column5);
        return clone;
    }

    private static CardState[] DeserializeCardStateArray(object serialized)
    {
        return (serialized as List<object>).Select<object, CardState>((x) => CardState.Deserialize(x)).ToArray();
    }

    private object SerializeCardStateArray(CardState[] cards)
    {
        // Each card becomes its own serialized form, gathered in an object array.
        return cards.Select<CardState, object>((x) => x.Serialize()).ToArray();
    }

    /// <summary>
    /// The copy length comes from dest, which is five in Clone. Extra src entries are ignored, a
    /// shorter src throws IndexOutOfRangeException, and a null element throws
    /// NullReferenceException.
    /// </summary>
    private void CopyCardStateArray(CardState[] src, CardState[] dest)
    {
        for (int i = 0; i < dest.Length; i++)
            dest[i] = src[i].Clone();
    }
}
