/*
 * Spawns suit-specific effect prefabs, with more copies for bigger scores. Copies go either in
 * this object's place, which then destroys this object, or under it as children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardFXSpawner : MonoBehaviour
{
    public bool ReplacesThis = true;

    [Serializable]
    public class MappingEntry
    {
        public CardSuit suit;
        public GameObject prefab;
    }

    public int baseScore = 100;
    public float scoreScaleFactor = 0.05f;
    public List<MappingEntry> entries = new List<MappingEntry>();

    public void Spawn(CardSuit suit, int score)
    {
        GameObject prefab = GetSuitPrefab(suit);

        if (prefab != null)
        {
            // The count is score / baseScore * scoreScaleFactor, truncated, with a minimum of 1.
            // With the defaults, score 4000 gives 40 * 0.05 = 2 copies, and score 100 gives 0.05,
            // which is raised to 1.
            int times = (int)Math.Max((float)score / baseScore * scoreScaleFactor, 1.0f);

            for (int i = 0; i < times; ++i)
            {
                var effect = (GameObject)Instantiate(prefab);

                if (ReplacesThis)
                {
                    effect.transform.parent = transform.parent;
                    effect.transform.position = transform.position;
                }
                else
                {
                    effect.transform.parent = transform;
                }
            }

            if (ReplacesThis)
            {
                // Destroyed only when a prefab was found; if the suit has no mapping, nothing
                // spawns and this object stays.
                Destroy(gameObject);
            }
        }
    }

    private GameObject GetSuitPrefab(CardSuit suit)
    {
        // The first entry for the suit wins, and later duplicates are ignored.
        foreach (var entry in entries)
            if (entry.suit == suit)
                return entry.prefab;

        return null;
    }
}
