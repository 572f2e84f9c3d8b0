/*
 * Keeps a static reference to the first enabled instance and looks up components on that same
 * object for callers.
 */
using UnityEngine;

public class PlayerSingleton : MonoBehaviour
{	
	public static PlayerSingleton Instance
	{
		get
		{
			return _instance;
		}
	}
	/// <summary>
	/// Needs an enabled instance to exist first.
	/// </summary>
	public static T Get<T>() where T: MonoBehaviour
	{
		return PlayerSingleton.Instance.GetComponent<T>();
	}

	void OnEnable()
	{
		// A later instance never replaces the one already held; only disabling that one clears the
		// slot.
		if (_instance == null)
		{
			_instance = this;
		}
	}
	
	void OnDisable()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
	
	private static PlayerSingleton _instance;
	
}
