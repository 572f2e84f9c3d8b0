/*
 * On click, runs a coroutine that shows the optional loading veil, calls OpenRatePage on the
 * rating prompter, then hides the veil.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class OpenAppPageButtonResponder : ButtonResponder
{
	[SerializeField] private GameObject	_loadingVeil;
	
	IEnumerator OpenAppPage()
	{
		if (_loadingVeil != null)
		{
			_loadingVeil.SetActive(true);
		}
		// Each yield waits one frame, so the veil is shown for a frame before the page opens and
		// stays for one frame after.
		yield return 0;
		PlayerSingleton.Get<RatingSchedule>().RatingPrompter.OpenRatePage();
		yield return 0;
		if (_loadingVeil != null)
		{
			_loadingVeil.SetActive(false);
		}
	}
	
	protected override void OnButtonClick()
	{
		StartCoroutine(OpenAppPage());
	}
}
