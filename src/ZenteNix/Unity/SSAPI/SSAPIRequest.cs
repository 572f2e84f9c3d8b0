/*
 * Base class for an encrypted request to a remote API. Each instance makes its own AES key and IV,
 * then posts the key wrapped by SSAPI.EncryptSharedSecret, the IV, and the encrypted JSON payload
 * as a form, and decrypts the reply with the same key. Run checks reachability, builds the form,
 * and hands the wait to a coroutine hosted on a temporary GameObject. WaitForResponse polls until
 * the download ends or TimeoutSeconds pass, then removes that object. Outcomes, including failures
 * before sending, are reported as an SSAPIResult through the overridable OnResponse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace ZenteNix.Unity.SSAPI {
    public abstract class SSAPIRequest {
        private static readonly int ENC_KEY_SIZE_BYTES = 16;
        private static readonly int ENC_BLOCK_SIZE_BITS = 128;

        private CoroutineContainer CoroutineContainer { get; set; }
        private SimplerAES CryptoProvider { get; set; }
        private byte[] Secret { get; set; }
        private byte[] IV { get; set; }

        public abstract string MethodName { get; }
        public virtual string ApiVersion { get { return SSAPISettings.DefaultApiVersion; } }
        public virtual bool ExpectsData { get { return true; } }
        public virtual float TimeoutSeconds { get { return SSAPISettings.DefaultTimeoutSeconds; } }

        /// <summary>
        /// Key and IV are made once here, so every Run on the same instance reuses them, and the
        /// reply is decrypted with this same provider.
        /// </summary>
        public SSAPIRequest() {
            // Initialize encryption variables
            SymmetricAlgorithm sa = new AesManaged();
            sa.BlockSize = ENC_BLOCK_SIZE_BITS;
            sa.Key = SSAPI.GenerateSharedSecret(ENC_KEY_SIZE_BYTES);
            sa.GenerateIV();
            CryptoProvider = new SimplerAES(sa);
            Secret = sa.Key;
            IV = sa.IV;
        }

        /// <summary>
        /// Failures found before sending go straight to OnResponse with an error text; in those
        /// cases no request or GameObject is created.
        /// </summary>
        public void Run(object json) {
            if(Application.internetReachability == NetworkReachability.NotReachable) {
                OnResponse(new SSAPIResult("Network unavailable"));
                return;
            }
            WWWForm wf = new WWWForm();
            wf.AddField("Secret", Convert.ToBase64String(SSAPI.EncryptSharedSecret(Secret)));
            wf.AddField("Iv", Convert.ToBase64String(IV));
            try {
                // Encrypt the string representation of the JSON object
                string serialized = AmplitudeNS.MiniJSON.Json.Serialize(json);
                wf.AddField("Data", CryptoProvider.Encrypt(serialized));
                if(SSAPISettings.Debug) Debug.Log("SSAPI Request: " + serialized);
            } catch(Exception x) {
                OnResponse(new SSAPIResult(x.ToString()));
                return;
            }

            // Make the request
            WWW www = new WWW(SSAPI.GetMethodUri(ApiVersion, MethodName), wf);
            // The coroutine needs a MonoBehaviour to run on, since this class is not one;
            // WaitForResponse destroys the object once waiting ends.
            CoroutineContainer = new GameObject("SSAPIRequest", typeof(CoroutineContainer)).GetComponent<CoroutineContainer>();
            CoroutineContainer.StartCoroutine(WaitForResponse(www));
        }
        protected virtual void OnResponse(SSAPIResult result) {
            if(SSAPISettings.Debug) Debug.Log("SSAPI Response: " + result.ToString());
        }
        private IEnumerator WaitForResponse(WWW request) {
            // Taken before the first yield, so a later Run on this instance cannot swap it.
            CoroutineContainer container = CoroutineContainer;
            float startTime = Time.time;
            // Checks once per frame; Time.time follows Time.timeScale, so while the game is paused
            // the timeout does not run down.
            while(!request.isDone && Time.time < startTime + TimeoutSeconds)
                yield return 0;
            UnityEngine.Object.Destroy(container.gameObject);
            CoroutineContainer = null;

            // handle the server response
            SSAPIResult result = new SSAPIResult(null);
            if(!request.isDone)
                result.Error = "Timeout";
            else {
                try {
                    result.Error = request.error;
                    if(result.Success) {
                        Dictionary<string, object> resultJSON = AmplitudeNS.MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
                        // Indexing a key that the reply lacks throws, and the catch below turns
                        // that into the exception text rather than "Malformed response".
                        if(resultJSON == null || resultJSON["Status"] == null || (ExpectsData && resultJSON["Data"] == null))
                            result.Error = "Malformed response";
                        else if((int) resultJSON["Status"] != 200) {
                            // With no message, the error is the status number as text; for
                            // example, a Status of 404 gives the error "404".
                            if(!String.IsNullOrEmpty(resultJSON["Message"] as string))
                                result.Error = resultJSON["Message"] as string;
                            else
                                result.Error = "" + (int) resultJSON["Status"];
                        } else if(ExpectsData) {
                            // Only status 200 with ExpectsData reaches here; requests that
                            // override ExpectsData to false get a result with Data left unset.
                            string decryptedData = CryptoProvider.Decrypt(resultJSON["Data"] as string);
                            result.Data = AmplitudeNS.MiniJSON.Json.Deserialize(decryptedData);
                        }
                    }
                } catch(Exception x) {
                    result.Error = x.ToString();
                }
            }
            OnResponse(result);
        }
    }
}
