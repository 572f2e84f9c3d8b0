/*
 * Works out the ante cost for a deck and level. The first Override matching both indexes supplies
 * it. Otherwise the runtime-configuration key "AnteCost" is read, falling back to the serialized
 * AnteCost.
 */
using UnityEngine;
using System;
using System.Linq;

public class AnteConfigVO : MonoBehaviour {
    public int AnteCost;
    public Override[] Overrides;
    public bool Enabled => true;

    public int GetCost(int deckIndex, int levelIndex) {
        // FirstOrDefault keeps the first matching entry, so later duplicates of the same
        // deck/level pair are never used.
        var specific = Overrides.FirstOrDefault(x => x.DeckIndex == deckIndex && x.LevelIndex == levelIndex);
        return specific != null ? specific.GetCost() : PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("AnteCost", AnteCost);
    }

    [Serializable]
    public class Override {
        public int DeckIndex;
        public int LevelIndex;
        public int AnteCost;

        public int GetCost() {
            // The key embeds both indexes; deck 2, level 5 reads "AnteCost.2.5".
            return PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue($"AnteCost.{DeckIndex}.{LevelIndex}", AnteCost);
        }
    }
}
