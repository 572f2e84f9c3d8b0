using UnityEngine;

/// <summary>
/// Host object of the notification components, reached through Get&lt;T&gt;().
/// </summary>
public class NotificationSingleton : MonoBehaviour
{
	private static NotificationSingleton _instance;

	public static NotificationSingleton Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// Throws if no instance is currently enabled.
	/// </summary>
	public static T Get<T>() where T : MonoBehaviour
	{
		return _instance.GetComponent<T>();
	}

	private void OnEnable()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	private void OnDisable()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
