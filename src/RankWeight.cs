using System;

/// <summary>
/// One entry of a reel's draw table: a rank and its relative chance of being drawn.
/// </summary>
[Serializable]
public class RankWeight
{
    public CardRank rank;
    public int weight;

    public RankWeight()
    {
    }

    public RankWeight(CardRank rank, int weight)
    {
        this.rank = rank;
        this.weight = weight;
    }
}
