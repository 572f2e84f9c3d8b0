/*
 * Chooses the board's payout table lazily. The first override whose constraints are all met
 * replaces the default, and that choice is cached until Payouts is assigned.
 */
using UnityEngine;
using System;
using System.Linq;

public partial class BoardConfigVO : MonoBehaviour {
    [SerializeField]
    private PayoutTable defaultPayoutTable;
    [SerializeField]
    private PayoutTableOverride[] payoutTableOverrides;

    /// <summary>
    /// NonSerialized keeps the cached choice out of Unity serialization.
    /// </summary>
    [NonSerialized]
    private PayoutTable __payouts;
    public PayoutTable Payouts {
        get {
            if (__payouts == null) {
                // All() over an empty constraint array is true, so an override with no constraints
                // applies whenever it is reached first.
                var applicableOverride = payoutTableOverrides.FirstOrDefault(x => x.Constraints.All(y => y.IsMet));
                __payouts = applicableOverride != null ? applicableOverride.PayoutTable : defaultPayoutTable;
            }
            return __payouts;
        }
        set {
            __payouts = value;
        }
    }

    [Serializable]
    public class PayoutTableOverride {
        public PayoutTable PayoutTable;
        public RuntimeConfiguration.Constraint[] Constraints;
    }
}
