/*
 * Runs the RedeemGrants call and hands the SSAPIResult unchanged to the callback after
 * base.OnResponse. Its Success tells whether the server accepted the ids.
 */
using System;

namespace ZenteNix.Unity.SSAPI {
    /// <summary>
    /// Marks grants as handed out; the answer carries no data.
    /// </summary>
    public class RedeemGrantsRequest : SSAPIRequest {
        private readonly Action<SSAPIResult> callback;

        public RedeemGrantsRequest(Action<SSAPIResult> callback) {
            this.callback = callback;
        }

        public override string MethodName { get { return "RedeemGrants"; } }
        public override bool ExpectsData { get { return false; } }

        protected override void OnResponse(SSAPIResult result) {
            base.OnResponse(result);
            if(callback != null) callback(result);
        }
    }
}
