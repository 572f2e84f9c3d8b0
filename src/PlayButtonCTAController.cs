/*
 * After the card collection presents awards, and only when the player has completed exactly one
 * level, points the click proxy at the first deck's button and shows the dialog.
 */
using UnityEngine;

public class PlayButtonCTAController : MonoBehaviour
{
	public SwipableCardCollection CardCollection;
	public Dialog Dialog;
	public ClickProxy ButtonProxy;

	private void Start()
	{
		if (CardCollection != null)
		{
			CardCollection.PresentedAwards += OnPresentedAwards;
		}
	}

	private void OnDestroy()
	{
		if (CardCollection != null)
		{
			CardCollection.PresentedAwards -= OnPresentedAwards;
		}
	}

	private void OnPresentedAwards()
	{
		// Make sure that for new players, the CTA is constrained to only the intro deck
		if (Dialog != null &&
			ButtonProxy != null &&
			PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() == 1)
		{
			var introDeckButton = CardCollection.GetButtonForIndex(0);
			if (introDeckButton != null)
			{
				ButtonProxy.ProxiedObject = introDeckButton.gameObject;
				Dialog.Show(false);
			}
		}
	}
}
