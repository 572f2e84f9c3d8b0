/*
 * When the card collection launches, sends OnTransition to this object's components; none is
 * required to handle it.
 */
using UnityEngine;

public class CardsPanelController : CardSelectorPanel
{
	public SwipableCardCollection CardCollection;

	void Start()
	{
		if (CardCollection != null)
		{
			CardCollection.Launched += OnLaunched;
		}
	}

	void OnLaunched()
	{
		SendMessage("OnTransition", SendMessageOptions.DontRequireReceiver);
	}
}
