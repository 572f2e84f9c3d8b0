/*
 * Holds deployment-cluster settings in a ScriptableObject loaded from Resources under
 * "ClusterSettings". A lazily created singleton falls back to a blank in-memory instance when the
 * asset is missing. The asset references service initializer components shared by every cluster
 * and lists named clusters. Each cluster bundles a product name, analytics keys, an API endpoint
 * with certificate, per-platform tracking codes, ad unit ids, app ids and service settings.
 * Callers read Instance and then pick a cluster with GetClusterByName. All values are set only
 * through serialization and are exposed read-only to code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenteNix.Deployment
{
    public class ClusterSettings : ScriptableObject
    {
        private const string SETTINGS_NAME = "ClusterSettings";
        /// <summary>
        /// Cached after the first Instance read; being static, it is shared by every caller.
        /// </summary>
        private static ClusterSettings instance;
        /// <summary>
        /// These component references sit outside the clusters, so every cluster shares them and
        /// supplies only its own data.
        /// </summary>
        [SerializeField]
        private GoogleAnalyticsV4 googleAnalyticsPrefab;
        [SerializeField]
        private AdMobController adMobController;
        [SerializeField]
        private GPNInitializer gpn;
        [SerializeField]
        private SwrveInitializer swrve;
        [SerializeField]
        private SupersonicInitializer supersonic;
        /// <summary>
        /// Searched by name through GetClusterByName; entry order matters only when names repeat.
        /// </summary>
        [SerializeField]
        private ClusterSettings.Cluster[] clusters;

        public static ClusterSettings Instance
        {
            get
            {
                // Unity's overloaded == also treats a destroyed object as null, so a destroyed
                // cached instance is loaded again.
                if ((UnityEngine.Object) ClusterSettings.instance == (UnityEngine.Object) null)
                {
                    ClusterSettings.instance = Resources.Load(SETTINGS_NAME, typeof (ClusterSettings)) as ClusterSettings;
                    if ((UnityEngine.Object) ClusterSettings.instance == (UnityEngine.Object) null)
                        ClusterSettings.instance = ScriptableObject.CreateInstance<ClusterSettings>();
                }
                return ClusterSettings.instance;
            }
        }

        public GoogleAnalyticsV4 GoogleAnalyticsPrefab
        {
            get
            {
                return this.googleAnalyticsPrefab;
            }
        }

        public AdMobController AdMobController
        {
            get
            {
                return this.adMobController;
            }
        }

        public GPNInitializer GPN
        {
            get
            {
                return this.gpn;
            }
        }

        public SwrveInitializer Swrve
        {
            get
            {
                return this.swrve;
            }
        }

        public SupersonicInitializer Supersonic
        {
            get
            {
                return this.supersonic;
            }
        }

        /// <summary>
        /// Linear search that returns the first cluster whose Name equals the argument, or null
        /// when none does; with duplicate names the earliest entry wins.
        /// </summary>
        public ClusterSettings.Cluster GetClusterByName(string name)
        {
            return ((IEnumerable<ClusterSettings.Cluster>) this.clusters).FirstOrDefault<ClusterSettings.Cluster>((Func<ClusterSettings.Cluster, bool>) (x => x.Name == name));
        }

        /// <summary>
        /// Key pair for one cluster, readable through getters only, so code cannot alter values
        /// loaded from the asset.
        /// </summary>
        [Serializable]
        public class GameAnalyticsServer
        {
            [SerializeField]
            private string gameKey;
            [SerializeField]
            private string secretKey;

            public string GameKey
            {
                get
                {
                    return this.gameKey;
                }
            }

            public string SecretKey
            {
                get
                {
                    return this.secretKey;
                }
            }
        }

        /// <summary>
        /// API server address and certificate for one cluster, stored as plain serialized strings.
        /// </summary>
        [Serializable]
        public class SSAPIServer
        {
            [SerializeField]
            private string apiUrl;
            [SerializeField]
            private string certificate;

            public string ApiUrl
            {
                get
                {
                    return this.apiUrl;
                }
            }

            public string Certificate
            {
                get
                {
                    return this.certificate;
                }
            }
        }

        /// <summary>
        /// Holds separate tracking codes for Android, iOS and other platforms; this class does not
        /// choose among them.
        /// </summary>
        [Serializable]
        public class GoogleAnalyticsServer
        {
            [SerializeField]
            private string androidTrackingCode;
            [SerializeField]
            private string iosTrackingCode;
            [SerializeField]
            private string otherTrackingCode;

            public string AndroidTrackingCode
            {
                get
                {
                    return this.androidTrackingCode;
                }
            }

            public string IosTrackingCode
            {
                get
                {
                    return this.iosTrackingCode;
                }
            }

            public string OtherTrackingCode
            {
                get
                {
                    return this.otherTrackingCode;
                }
            }
        }

        /// <summary>
        /// One named deployment target. Its settings types are nested in the initializer classes
        /// referenced at the top level, pairing each cluster's data with those shared components.
        /// </summary>
        [Serializable]
        public class Cluster
        {
            [SerializeField]
            private string name;
            [SerializeField]
            private string productName;
            [SerializeField]
            private ClusterSettings.GameAnalyticsServer gameAnalytics;
            [SerializeField]
            private ClusterSettings.SSAPIServer ssapi;
            [SerializeField]
            private ClusterSettings.GoogleAnalyticsServer googleAnalytics;
            [SerializeField]
            private AdMobController.AdUnitIds adMobAdUnitIds;
            [SerializeField]
            private GPNInitializer.AppIdSet gpnAppIds;
            [SerializeField]
            private SwrveInitializer.Settings swrve;
            [SerializeField]
            private SupersonicInitializer.Settings supersonic;

            /// <summary>
            /// The value GetClusterByName compares with ==, which is ordinal and case-sensitive for
            /// strings.
            /// </summary>
            public string Name
            {
                get
                {
                    return this.name;
                }
            }

            public string ProductName
            {
                get
                {
                    return this.productName;
                }
            }

            public ClusterSettings.GameAnalyticsServer GameAnalytics
            {
                get
                {
                    return this.gameAnalytics;
                }
            }

            public ClusterSettings.SSAPIServer SSAPI
            {
                get
                {
                    return this.ssapi;
                }
            }

            public ClusterSettings.GoogleAnalyticsServer GoogleAnalytics
            {
                get
                {
                    return this.googleAnalytics;
                }
            }

            public AdMobController.AdUnitIds AdMobAdUnitIds
            {
                get
                {
                    return this.adMobAdUnitIds;
                }
            }

            public GPNInitializer.AppIdSet GpnAppIds
            {
                get
                {
                    return this.gpnAppIds;
                }
            }

            public SwrveInitializer.Settings Swrve
            {
                get
                {
                    return this.swrve;
                }
            }

            public SupersonicInitializer.Settings Supersonic
            {
                get
                {
                    return this.supersonic;
                }
            }
        }
    }
}
