using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of an additively loaded screen scene. On load it moves under the GameStateSwitch, whose
/// children are the screens, and then announces itself with OnSceneRootLoaded to the
/// GameStateSwitch and the AdditiveSceneLoader. TransitionTo asks the switch for a screen.
/// </summary>
public class SceneRoot : MonoBehaviour
{
	private GameStateSwitch stateSwitch;

	private void Awake()
	{
		GameStateSwitch[] switches = FindObjectsOfType<GameStateSwitch>();
		if (switches.Length > 0)
		{
			stateSwitch = switches[0];
			transform.parent = stateSwitch.transform;
		}
		else
		{
			Debug.LogWarning("SceneRoot " + name + ": no GameStateSwitch to join.");
		}
	}

	/// <summary>
	/// Announces after the whole scene is built, on the scene's first frame.
	/// </summary>
	private void Start()
	{
		List<GameObject> receivers = new List<GameObject>();
		if (stateSwitch != null)
		{
			receivers.Add(stateSwitch.gameObject);
		}
		foreach (AdditiveSceneLoader loader in FindObjectsOfType<AdditiveSceneLoader>())
		{
			if (!receivers.Contains(loader.gameObject))
			{
				receivers.Add(loader.gameObject);
			}
		}
		foreach (GameObject receiver in receivers)
		{
			receiver.SendMessage("OnSceneRootLoaded", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void TransitionTo(string screenName)
	{
		stateSwitch.SendMessage("OnTransitionToScreen", screenName);
	}
}
