using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

public class Identity : GameSerializableComponent {
	private string __installId;
	private string __deviceId;
	private int __age = -1;

	public override string SerializationKey { get { return "identity"; } }

	public string InstallId { 
		get { 
			if (string.IsNullOrEmpty(__installId)) {
				InstallId = GenerateInstallId();
			}
			return __installId; 
		} 
		set {
			__installId = value;
			MarkDirty();
		}
	}

	public string DeviceId { get {
			if (string.IsNullOrEmpty(__deviceId)) {
				try {
					AndroidJavaClass adClient = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
					AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
					AndroidJavaObject adInfo = adClient.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
					__deviceId = adInfo.Call<string>("getId").ToString();
				}
				catch {
					AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
					AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
					__deviceId = secure.CallStatic<string>("getString", currentActivity.Call<AndroidJavaObject>("getContentResolver"), "android_id");
				}
			}
			return __deviceId;
		}
	}

	public int Age {
		get {
			return __age;
		}
		set{
			__age = value;
			MarkDirty();
			GA.API.User.NewUser(GA_User.Gender.Unknown, DateTime.Now.Year - value);
		}
	}

	public override Dictionary<string, object> Serialize() {
		var result = new Dictionary<string, object>();
		result["InstallId"] = this.InstallId;
		result["Age"] = this.Age;
		return result;
	}

	public override void Deserialize(Dictionary<string, object> serialized) {
		if (serialized.ContainsKey("InstallId")) {
			__installId = serialized["InstallId"] as string;
		}
		if (serialized.ContainsKey("Age")) {
			__age = (int)serialized["Age"];
		}
	}

	public override void DeserializeLegacy(Dictionary<string, object> serialized, string version) {
		Deserialize(serialized);
	}

	private string GenerateInstallId() {
		return Guid.NewGuid().ToString();
	}

	private string GetMacAddress() {
#if !UNITY_EDITOR
		foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces()) {
			string addressAsString = networkInterface.GetPhysicalAddress().ToString();
			if (!string.IsNullOrEmpty(addressAsString)) {
				using (MD5 md5 = MD5.Create()) {
					var hash = md5.ComputeHash(System.Text.Encoding.ASCII.GetBytes(addressAsString));

					var sb = new StringBuilder();
					for (var i = 0; i < hash.Length; i++) {
						sb.Append(hash[i].ToString("x2"));
					}

					return sb.ToString();
				}
			}
		}
#endif
		return string.Empty;
	}
}
