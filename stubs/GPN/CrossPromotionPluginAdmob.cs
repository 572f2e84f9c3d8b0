// Stand-in for the GPN cross-promotion plugin component: takes its app id from appIdAndroid in Start.
using UnityEngine;

namespace GPN
{
	public class CrossPromotionPluginAdmob : MonoBehaviour
	{
		public string appIdAndroid;
		public string appIdIOS;
		public bool debugMode;

		public string AppId { get; private set; }

		void Start()
		{
			AppId = appIdAndroid;
			Debug.Log("Cross-promotion stand-in: app id " + AppId);
		}
	}
}
