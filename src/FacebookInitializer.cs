/*
 * Initializes the Facebook SDK and, once it is ready, logs an app activation.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookInitializer : MonoBehaviour
{
	public void Initialize() {
		FB.Init(OnInitComplete);
	}
	
	private void OnInitComplete()
	{
		FB.ActivateApp();
	}
}
