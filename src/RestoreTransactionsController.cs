/*
 * On click, shows an optional veil, asks the store's GoodsGranter to grant goods, and on the
 * GoodsGranted callback hides the veil and spawns a dialog showing how many items were restored.
 */
using UnityEngine;
using System.Collections.Generic;

public class RestoreTransactionsController : ButtonResponder
{
	public GameObject Veil;
	public RestoreTransactionsDialog CompleteDialogPrefab;
	public GameObject DialogSibling;
	
	protected override void OnButtonClick()
	{
		Stats.Count("restore_purchases_clicked");
		if (Veil != null)
		{
			Veil.SetActive(true);
		}

		// Subscribes before GrantGoods so the callback is caught even if it arrives during that
		// call.
		ClientStoreSingleton.Instance.GetComponent<GoodsGranter>().GoodsGranted += OnTransactionsRestored;
		ClientStoreSingleton.Instance.GetComponent<GoodsGranter>().GrantGoods();
	}

	void OnTransactionsRestored(List<GrantedGood> restoredItems)
	{
		// Unsubscribes at once so later grants do not open another dialog.
		ClientStoreSingleton.Instance.GetComponent<GoodsGranter>().GoodsGranted -= OnTransactionsRestored;
		if (Veil != null)
		{
			Veil.SetActive(false);
		}

		var dialog = GameObjectUtils.InstantiateSibling(CompleteDialogPrefab, DialogSibling);;
		dialog.SetRestoredTransactionsCount(restoredItems.Count);
	}
}
