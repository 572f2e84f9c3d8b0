using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ZenteNix.Deployment;

namespace ZenteNix.Unity.SSAPI {
    /// <summary>
    /// Calls of the game's server. The server is the SSAPI entry of the ClusterSettings cluster
    /// named SSAPISettings.ClusterName: its apiUrl, and its certificate, whose RSA key wraps each
    /// request's AES key.
    /// </summary>
    public static class SSAPI {
        public static void GetConfig(Action<GetConfigRequest.Result> callback, Dictionary<string, object> extraValues) {
            new GetConfigRequest(callback).Run(extraValues ?? new Dictionary<string, object>());
        }

        public static void GetGrants(Action<GetGrantsRequest.Result> callback) {
            new GetGrantsRequest(callback).Run(new Dictionary<string, object> { { "DeviceId", DeviceId } });
        }

        /// <summary>
        /// Tells the server the grants were handed out, so it stops sending them.
        /// </summary>
        public static void RedeemGrants(Action<SSAPIResult> callback, IEnumerable<string> grantIds) {
            new RedeemGrantsRequest(callback).Run(new Dictionary<string, object> {
                { "DeviceId", DeviceId },
                { "GrantIds", grantIds.Cast<object>().ToList() }
            });
        }

        public static byte[] GenerateSharedSecret(int numBytes) {
            return RandomNumberGenerator.GetBytes(numBytes);
        }

        public static byte[] EncryptSharedSecret(byte[] key) {
            using(X509Certificate2 certificate = X509Certificate2.CreateFromPem(Server.Certificate))
            using(RSA rsa = certificate.GetRSAPublicKey()) {
                return rsa.Encrypt(key, RSAEncryptionPadding.Pkcs1);
            }
        }

        /// <summary>
        /// The cluster's API url, the version and the method joined by slashes: an url ending
        /// ".../" with "v1" and "GetConfig" gives ".../v1/GetConfig".
        /// </summary>
        public static string GetMethodUri(string apiVersion, string methodName) {
            return Server.ApiUrl.TrimEnd('/') + "/" + apiVersion + "/" + methodName;
        }

        private static ClusterSettings.SSAPIServer Server {
            get { return ClusterSettings.Instance.GetClusterByName(SSAPISettings.ClusterName).SSAPI; }
        }

        private static string DeviceId {
            get { return PlayerSingleton.Get<Identity>().DeviceId; }
        }
    }
}
