/*
 * Forwards an OnCardFaded call to the CardFaded callback, if one is set.
 */
using System;
using UnityEngine;

public class CardFadeListener : MonoBehaviour
{
	public Action CardFaded { get; set; }

	public void OnCardFaded()
	{
		if (this.CardFaded != null)
		{
			this.CardFaded();
		}
	}
}
