using System.Collections.Generic;

public static class RandomUtil
{
    /// <summary>
    /// Shuffles the array in place (Fisher-Yates) and returns it, so a call can be chained.
    /// </summary>
    public static T[] RandomizeArray<T>(this T[] array, System.Random rng)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = rng.Next(i + 1);
            T temp = array[i];
            array[i] = array[j];
            array[j] = temp;
        }
        return array;
    }

    /// <summary>
    /// Picks an index with a chance proportional to its weight; a weight of 0 is never picked.
    /// Example: weights {1, 0, 3} give index 0 a quarter of the time and index 2 the rest. When
    /// every weight is 0, each index is equally likely.
    /// </summary>
    public static int WeightedIndex(IList<int> weights, System.Random rng)
    {
        int total = 0;
        for (int i = 0; i < weights.Count; i++)
        {
            total += weights[i];
        }

        if (total <= 0)
        {
            return rng.Next(weights.Count);
        }

        int roll = rng.Next(total);
        for (int i = 0; i < weights.Count; i++)
        {
            if (roll < weights[i])
            {
                return i;
            }
            roll -= weights[i];
        }
        return weights.Count - 1;
    }
}
