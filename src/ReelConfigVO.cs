/*
 * Holds a reel's rank weights and spin-timing values. PickNewRank draws a card rank through
 * RandomUtil.WeightedIndex over those weights. GetWeight and SetWeight read or replace the weight
 * stored for one rank.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class ReelConfigVO : MonoBehaviour {
    public List<RankWeight> weights = new List<RankWeight>();
    private int weightSum;
    public float maxSpinTime;
    public float spinTimeVarianceFactor;
    public float timeInBetweenStops;
    public float firstRoundftueMultiplier = 3.0f;
    public float secondRoundftueMultiplier = 2.0f;
    public int matchedCardReduction = 50;

    public CardRank PickNewRank(System.Random rng) {
        if(weights.Count > 0) {
            InitializeWeightSum();
            var weightValues = weights.Select(x => x.weight).ToArray();
            // Weights are passed in list order, so the returned index maps straight back to
            // weights[index].
            var index = RandomUtil.WeightedIndex(weightValues, rng);
            return weights[index].rank;
        }
        // An empty weight list yields CardRank.None instead of drawing.
        return CardRank.None;
    }

    /// <summary>
    /// Only the first entry with the rank changes, and its old weight is returned. An absent rank
    /// returns 0 and adds no entry.
    /// </summary>
    public int SetWeight(CardRank rank, int newWeight) {
        foreach(var rankWeight in weights) {
            if(rankWeight.rank == rank) {
                var ret = rankWeight.weight;
                rankWeight.weight = newWeight;
                return ret;
            }
        }
        return 0;
    }

    /// <summary>
    /// A result of 0 can mean either a missing rank or a stored weight of 0.
    /// </summary>
    public int GetWeight(CardRank rank) {
        foreach(var rankWeight in weights) {
            if(rankWeight.rank == rank) {
                return rankWeight.weight;
            }
        }
        return 0;
    }

    private void InitializeWeightSum() {
        // Reset before summing, so repeated picks don't accumulate.
        weightSum = 0;
        for(int i=0; i<weights.Count; i++) {
            weightSum += weights[i].weight;
        }
    }
}
