using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One board column: its child card objects, top row first, each with a BoardCardManager.
/// </summary>
public class ColumnManager : MonoBehaviour
{
    private BoardCardManager[] cards;

    /// <summary>
    /// The column's cards indexed by row, collected from the children on first read.
    /// </summary>
    public BoardCardManager[] Cards
    {
        get
        {
            if (cards == null)
            {
                cards = GetComponentsInChildren<BoardCardManager>(true);
            }
            return cards;
        }
    }

    /// <summary>
    /// Shows the column's card states: each card learns its cell, whether it is in the goal
    /// pattern (set first, since the other setters go to the sub-state it picks), its rank with the
    /// column's suit, and whether it is used.
    /// </summary>
    public void LayoutCards(CardState[] cardStates, int columnIndex, IEnumerable<bool> patternColumn)
    {
        bool[] inPattern = patternColumn.ToArray();
        for (int row = 0; row < cardStates.Length; row++)
        {
            BoardCardManager card = Cards[row];
            card.Column = columnIndex;
            card.Row = row;
            card.SetIsPattern(inPattern[row]);
            card.SetCardType(cardStates[row].Rank, (CardSuit)columnIndex);
            card.SetUsedState(cardStates[row].Used);
        }
    }
}
