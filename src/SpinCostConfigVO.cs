/*
 * Supplies spin-pack pricing. Each property reads its runtime-configuration key on every access,
 * falling back to the serialized default. Progressive pack costs come from a comma-separated
 * config string, parsed once and cached, or else from the serialized array.
 */
using UnityEngine;
using System;
using System.Linq;

public class SpinCostConfigVO : MonoBehaviour {
    [SerializeField]
    private int spinPackCost = 500;
    [SerializeField]
    private int spinPackSize = 5;
    [SerializeField]
    private int unusedSpinAward = 50;
    [SerializeField]
    private int w2eSpinPackSize = 1;
    [SerializeField]
    private int[] progressiveSpinPackCosts;

    private int[] cachedProgressiveSpinPackCosts;

    public int SpinPackCost => PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("Spins.PackCost", spinPackCost);
    public int SpinPackSize => PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("Spins.PackSize", spinPackSize);
    public int UnusedSpinAward => PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("Spins.UnusedAward", unusedSpinAward);
    public int W2ESpinPackSize => PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("InGameW2E.PackSize", w2eSpinPackSize);

    public int GetProgressiveSpinPackCost(int index) {
        if (cachedProgressiveSpinPackCosts == null) {  // Don't overwrite safe with bad values if an error occurs.
            // The fallback is assigned before parsing, so a parse error leaves it in place. The
            // cache is set either way, so the config string is read only on the first call.
            cachedProgressiveSpinPackCosts = progressiveSpinPackCosts ?? new int[0];
            var costString = PlayerSingleton.Get<RuntimeConfiguration>().GetValue("Spins.ProgressivePackCosts", null);
            if (costString != null) {
                try {
                    // "100,200,400" becomes [100,200,400]. Any entry that isn't an integer throws,
                    // and the whole string is discarded.
                    cachedProgressiveSpinPackCosts = costString.Split(',').Select(x => int.Parse(x)).ToArray();
                }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        // Indexes past the end clamp to the last cost: with [100,200,400], index 7 gives 400. An
        // empty list falls back to SpinPackCost.
        return cachedProgressiveSpinPackCosts.Length == 0 ? SpinPackCost : cachedProgressiveSpinPackCosts[Math.Min(cachedProgressiveSpinPackCosts.Length - 1, index)];
    }
}
