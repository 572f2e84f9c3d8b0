using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds the poker hand on the reels after a spin. Jokers (SuperWild) stand for any rank. Every
/// reel has its own suit, so there are no flushes. An empty reel (None) is no card.
/// </summary>
public class PokerHandEvaluator : MonoBehaviour
{
    // Ace counts high when two ranks tie.
    private static readonly int[] RanksHighFirst = new int[] { 1, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2 };

    /// <summary>
    /// Returns the best hand the cards make, with the indices of the cards that form it (jokers
    /// included, in reel order), or null when they make none. wildRank is the number of a rank that
    /// is wild as well as the jokers; -1 means only the jokers are wild. With a payout table only
    /// the hands it pays for count, so a hand the table pays nothing for gives way to the best hand
    /// it does pay; without a table every hand counts.
    /// </summary>
    public PokerPrizeData evaluateHand(PokerHandData hand, int wildRank, PayoutTable payouts)
    {
        List<int> wilds = new List<int>();
        List<int>[] naturals = new List<int>[(int)CardRank.King + 1];
        for (int r = 0; r < naturals.Length; r++)
        {
            naturals[r] = new List<int>();
        }

        for (int i = 0; i < hand.Cards.Length; i++)
        {
            CardRank rank = hand.Cards[i];
            if (rank == CardRank.None)
            {
                continue;
            }
            if (rank == CardRank.SuperWild || (int)rank == wildRank)
            {
                wilds.Add(i);
            }
            else if (rank >= CardRank.Ace && rank <= CardRank.King)
            {
                naturals[(int)rank].Add(i);
            }
        }

        // Best hand first.
        PokerHandType[] types = (PokerHandType[])Enum.GetValues(typeof(PokerHandType));
        for (int t = types.Length - 1; t >= 0; t--)
        {
            if (payouts != null && payouts.GetPokerHandAmount(types[t]) <= 0)
            {
                continue;
            }

            List<int> indices = FindHand(types[t], naturals, wilds);
            if (indices != null)
            {
                indices.Sort();
                return new PokerPrizeData(types[t], indices.ToArray());
            }
        }

        return null;
    }

    private static List<int> FindHand(PokerHandType type, List<int>[] naturals, List<int> wilds)
    {
        switch (type)
        {
            case PokerHandType.FiveOfAKind:
                return FindGroups(naturals, wilds, 5, 0);
            case PokerHandType.FourOfAKind:
                return FindGroups(naturals, wilds, 4, 0);
            case PokerHandType.FullHouse:
                return FindGroups(naturals, wilds, 3, 2);
            case PokerHandType.Straight:
                return FindStraight(naturals, wilds);
            case PokerHandType.ThreeOfAKind:
                return FindGroups(naturals, wilds, 3, 0);
            case PokerHandType.TwoPair:
                return FindGroups(naturals, wilds, 2, 2);
            default:
                return null;
        }
    }

    /// <summary>
    /// A group of firstSize cards of one rank and, when secondSize is above 0, a group of
    /// secondSize cards of another rank, using as few jokers as possible. Example: 7, 7, 9, joker,
    /// 2 makes three of a kind from the two 7s and the joker.
    /// </summary>
    private static List<int> FindGroups(List<int>[] naturals, List<int> wilds, int firstSize, int secondSize)
    {
        List<int> best = null;
        int bestWildsNeeded = int.MaxValue;
        foreach (int first in RanksHighFirst)
        {
            int firstTaken = Math.Min(naturals[first].Count, firstSize);
            foreach (int second in RanksHighFirst)
            {
                if (secondSize > 0 && second == first)
                {
                    continue;
                }

                int secondTaken = secondSize > 0 ? Math.Min(naturals[second].Count, secondSize) : 0;
                int wildsNeeded = (firstSize - firstTaken) + (secondSize - secondTaken);
                if (wildsNeeded <= wilds.Count && wildsNeeded < bestWildsNeeded)
                {
                    bestWildsNeeded = wildsNeeded;
                    best = naturals[first].Take(firstTaken)
                        .Concat(naturals[second].Take(secondTaken))
                        .Concat(wilds.Take(wildsNeeded))
                        .ToList();
                }

                if (secondSize == 0)
                {
                    break;
                }
            }
        }

        return best;
    }

    /// <summary>
    /// Five ranks in a row, jokers filling the gaps; the ace is low (A-2-3-4-5) or high
    /// (10-J-Q-K-A). The highest straight wins.
    /// </summary>
    private static List<int> FindStraight(List<int>[] naturals, List<int> wilds)
    {
        // A low value of 10 is 10 to ace, with 14 standing for the ace.
        for (int low = 10; low >= 1; low--)
        {
            List<int> used = new List<int>();
            int wildsNeeded = 0;
            for (int value = low; value < low + 5; value++)
            {
                int rank = value == 14 ? (int)CardRank.Ace : value;
                if (naturals[rank].Count > 0)
                {
                    used.Add(naturals[rank][0]);
                }
                else
                {
                    wildsNeeded++;
                }
            }

            if (wildsNeeded <= wilds.Count)
            {
                used.AddRange(wilds.Take(wildsNeeded));
                return used;
            }
        }

        return null;
    }
}
