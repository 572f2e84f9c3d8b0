using AmplitudeNS.MiniJSON;

namespace ZenteNix.Unity.SSAPI {
    /// <summary>
    /// Outcome of one request: an error text, or the decrypted, parsed data.
    /// </summary>
    public class SSAPIResult {
        public SSAPIResult(string error) {
            Error = error;
        }

        public string Error { get; set; }
        public bool Success { get { return string.IsNullOrEmpty(Error); } }
        public object Data { get; set; }

        public override string ToString() {
            return Success ? "OK " + Json.Serialize(Data) : "Error " + Error;
        }
    }
}
