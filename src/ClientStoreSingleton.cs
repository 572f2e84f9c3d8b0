/*
 * Holds the first enabled ClientStoreSingleton as Instance; only that object clears it when
 * disabled.
 */
using UnityEngine;

public class ClientStoreSingleton : MonoBehaviour
{
	private static ClientStoreSingleton _instance;
	public static ClientStoreSingleton Instance
	{
		get
		{
			return _instance;
		}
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
