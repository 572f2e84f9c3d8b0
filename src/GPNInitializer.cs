/*
 * Sets up the GPN cross-promotion mediation network. Initialize creates a child "Plugin" object
 * holding a CrossPromotionPluginAdmob and copies the Android and iOS ids and the debug flag into
 * it. It then polls every frame until the plugin reports an AppId before dispatching the
 * initialized event.
 */
using System;
using System.Collections;
using UnityEngine;
using GPN;

public class GPNInitializer : MediationNetwork
{
	[Serializable]
	public class AppIdSet
	{
		/// <summary>
		/// Copies all four fields, although only the Android and iOS ids and DebugMode reach the
		/// plugin.
		/// </summary>
		public AppIdSet(AppIdSet other)
		{
			AppIdAmazon = other.AppIdAmazon;
			AppIdAndroid = other.AppIdAndroid;
			AppIdIos = other.AppIdIos;
			DebugMode = other.DebugMode;
		}

		public string AppIdAndroid;
		public string AppIdAmazon;
		public string AppIdIos;
		public bool DebugMode;
	}
	
	public AppIdSet AppIds;

	public override void Initialize()
	{
		var plugin = GameObjectUtils.InstantiateNew("Plugin", gameObject, typeof(CrossPromotionPluginAdmob)).GetComponent<CrossPromotionPluginAdmob>();
		plugin.appIdAndroid = AppIds.AppIdAndroid;
		plugin.appIdIOS = AppIds.AppIdIos;
		plugin.debugMode = AppIds.DebugMode;
		StartCoroutine(WaitForInit(plugin));
	}

	private IEnumerator WaitForInit(CrossPromotionPluginAdmob instance) {
		// If the plugin object is destroyed, the loop also ends and initialization is still
		// dispatched.
		while (instance != null && instance.AppId == null) { yield return 0; }
		DispatchInitialized(this, EventArgs.Empty);
	}
}
