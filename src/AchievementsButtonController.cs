/*
 * Opens the game services achievements view after a successful nav-button click.
 */
using UnityEngine;

using ZenteNix.GameServices;

public class AchievementsButtonController : GameServicesNavButton
{
	protected override void OnSuccessfulClick()
	{
		GameServices.Instance.ShowAchievements();
	}
}
