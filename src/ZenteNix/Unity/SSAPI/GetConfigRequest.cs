/*
 * Runs the GetConfig call and turns its parsed data into a Result for the callback, which is
 * called after base.OnResponse. A failed call keeps the server's error. Data that is not a JSON
 * object gives the error "Malformed config" and no values. Otherwise each entry becomes text.
 */
using System;
using System.Collections.Generic;
using AmplitudeNS.MiniJSON;

namespace ZenteNix.Unity.SSAPI {
    /// <summary>
    /// Sends the player's summary values and receives the runtime configuration as key/value
    /// text; non-text values come back as their JSON text.
    /// </summary>
    public class GetConfigRequest : SSAPIRequest {
        public class Result {
            public string Error;
            public Dictionary<string, string> values = new Dictionary<string, string>();

            public bool Success { get { return string.IsNullOrEmpty(Error); } }
        }

        private readonly Action<Result> callback;

        public GetConfigRequest(Action<Result> callback) {
            this.callback = callback;
        }

        public override string MethodName { get { return "GetConfig"; } }

        protected override void OnResponse(SSAPIResult result) {
            base.OnResponse(result);
            Result response = new Result { Error = result.Error };
            if(result.Success) {
                Dictionary<string, object> data = result.Data as Dictionary<string, object>;
                // String values are kept as they are and null stays null. Any other value is
                // stored as its MiniJSON text, so true gives "true" and a list [1,2] gives
                // "[1,2]".
                if(data == null)
                    response.Error = "Malformed config";
                else
                    foreach(KeyValuePair<string, object> kvp in data)
                        response.values[kvp.Key] = kvp.Value == null ? null : (kvp.Value as string ?? Json.Serialize(kvp.Value));
            }
            if(callback != null) callback(response);
        }
    }
}
