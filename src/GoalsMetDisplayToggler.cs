using ZenteNix.Localization;
using UnityEngine;

/// <summary>
/// Toggles the display of the GameObject according to whether a board's goals are met or not.
/// It's usually displaying goal achievement.
/// </summary>
public class GoalsMetDisplayToggler : MonoBehaviour
{
	public BoardManager Board;
	public GameObject Target;
	
	private void Awake()
	{
		// Subscribed in Awake so the first Initialized event is caught; Board must be assigned in
		// the scene.
		Board.Initialized += OnBoardInitialized;
		Board.StateChanged += OnBoardStateChanged;
	}

	private void OnDestroy()
	{
		// Unsubscribing stops a destroyed toggler from being called on later board events.
		Board.Initialized -= OnBoardInitialized;
		Board.StateChanged -= OnBoardStateChanged;
	}
	
	#region event handlers
	
	private void OnBoardInitialized()
	{
		UpdateDisplayState();
	}
	
	private void OnBoardStateChanged()
	{
		UpdateDisplayState();
	}

	private void UpdateDisplayState()
	{
		// Recomputed on every state change, so the target is shown exactly while the goals hold.
		Target.SetActive(Board.AreGoalsMet());
	}
	
	#endregion
}
