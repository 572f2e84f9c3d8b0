/*
 * Runs the GetGrants call and turns its data into GrantedGood entries for the callback, which is
 * called after base.OnResponse. A failed call passes on the server's error with an empty list.
 */
using System;
using System.Collections.Generic;

namespace ZenteNix.Unity.SSAPI {
    /// <summary>
    /// Asks which goods the server granted this device and has not yet seen redeemed.
    /// </summary>
    public class GetGrantsRequest : SSAPIRequest {
        public class Result {
            public string Error;
            public List<GrantedGood> GrantedGoods = new List<GrantedGood>();

            public bool Success { get { return string.IsNullOrEmpty(Error); } }
        }

        private readonly Action<Result> callback;

        public GetGrantsRequest(Action<Result> callback) {
            this.callback = callback;
        }

        public override string MethodName { get { return "GetGrants"; } }

        /// <summary>
        /// Data is a list of {"ID", "Type", "Subtype", "Quantity"}.
        /// </summary>
        protected override void OnResponse(SSAPIResult result) {
            base.OnResponse(result);
            Result response = new Result { Error = result.Error };
            if(result.Success) {
                try {
                    foreach(object item in (List<object>) result.Data) {
                        Dictionary<string, object> good = (Dictionary<string, object>) item;
                        object subtype, quantity;
                        good.TryGetValue("Subtype", out subtype);
                        // ID and Type must be strings. A missing or non-string Subtype becomes "",
                        // and a missing Quantity counts as 1. For example,
                        // {"ID":"g1","Type":"coins"} gives g1, coins, "" and 1.
                        response.GrantedGoods.Add(new GrantedGood((string) good["ID"], (string) good["Type"], (subtype as string) ?? "",
                            good.TryGetValue("Quantity", out quantity) ? Convert.ToInt32(quantity) : 1));
                    }
                } catch(Exception x) {
                    // Any cast or lookup failure, such as Data not being a list or a missing ID,
                    // empties the list, so an error never arrives with partial grants.
                    response.GrantedGoods.Clear();
                    response.Error = "Malformed grants: " + x.Message;
                }
            }
            if(callback != null) callback(response);
        }
    }
}
