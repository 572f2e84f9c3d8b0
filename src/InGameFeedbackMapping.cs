/*
 * Builds feedback objects for the game. InstantiateByType returns null here, so a subclass must
 * provide the real mapping. CreateInstance clones a prefab and fills its InGameFeedback component
 * with the data and the shared scene references.
 */
using UnityEngine;

public class InGameFeedbackMapping : MonoBehaviour {
	
	[System.Serializable]
	public class FeedbackTypeEntry {
		public InGameFeedback.FeedbackType type;
		public InGameFeedback feedbackPrefab;	// prefab will have InGameFeedback components already existing!
	}
	
	public GameStateManager StateManager;
	public CoinReceiver CoinReceiver;
	public CoinReceiver DefaultCoinReceiver;
	public PopupFeedbackCoordinator PopupCoordinator;
	
	public virtual IFeedback InstantiateByType(InGameFeedback.FeedbackType type, InGameFeedbackData data)
	{
		return null;
	}
	
	protected InGameFeedback CreateInstance(GameObject prefab, InGameFeedback.FeedbackType type, InGameFeedbackData data) {
		GameObject instance = (GameObject) GameObject.Instantiate(prefab);
		
		InGameFeedback instType = instance.GetComponent<InGameFeedback>();
		instType.Data = data;
		instType.StateManager = StateManager;
		// The regular CoinReceiver is injected; DefaultCoinReceiver is not used here.
		instType.DooberReceiver = CoinReceiver;
		instType.PopupCoordinator = PopupCoordinator;
		// The instance is returned inactive.
		instType.gameObject.SetActive(false);
		return instType;
	}
}
