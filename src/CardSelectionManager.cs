/*
 * Holds the numbers 1 to numCards and draws distinct ones with a partial Fisher–Yates shuffle. The
 * array stays shuffled between calls, and each draw reshuffles from that state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class CardSelectionManager : MonoBehaviour
{
    public int numCards;
    private int[] cards;

    private void Awake() 
    {
        cards = new int[numCards];
        for (int i = 0; i < numCards; i++)
        {
            cards[i] = i + 1;
        }
    }

    public List<int> pickCards(int numCards)
    {
        return RandomizeArray(cards, numCards);
    }

    private List<int> RandomizeArray(int[] arr, int numElements)
    {
        List<int> pickedCards = new List<int>(numElements);

        for (int i = 0; i < numElements; i++)
        {
            // Range on ints excludes the upper bound. From [1, 2, 3, 4], drawing 2: index 2 gives
            // [3, 2, 1, 4] and picks 3, then index 3 gives [3, 4, 1, 2] and picks 4.
            int randomIndex = UnityEngine.Random.Range(i, arr.Length);
            int temp = arr[i];
            arr[i] = arr[randomIndex];
            arr[randomIndex] = temp;
            pickedCards.Add(arr[i]);
        }
        return pickedCards;
    }
}
