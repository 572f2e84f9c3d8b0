/*
 * Wraps the Soomla store for in-app purchases: PurchaseItem stores a random payload in a persisted
 * list before starting a market purchase, and OnMarketPurchase grants the item only if the
 * returned payload is still in that list, removing it so each payload matches once. Market events
 * reach handlers subscribed in OnEnable. Cancellations and unexpected errors open a dialog through
 * PaymentErrorFlow, which either retries the last requested item or reports failure through
 * OnPurchase. RestoreTransactions swaps the purchase handler for one that only collects item ids,
 * then swaps it back when the restore finishes. Initialize must run before a purchase completes,
 * since GrantItem reads the assets it builds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Soomla.Store;

public class ClientStore : MonoBehaviour
{
	/// <summary>
	/// Random bytes per payload; base64 output is 4 * ceil(n / 3) characters, so the default 128
	/// gives a 172-character payload string.
	/// </summary>
	public int PayloadSizeBytes = 128;
	/// <summary>
	/// Key under which GenericDataStore keeps the payloads issued by PurchaseItem that no purchase
	/// event has matched yet.
	/// </summary>
	private static readonly string UNMATCHED_PAYLOAD_LIST_KEY = "unmatched-purchase-payloads";

	public StoreConfigVO storeConfig;

	public System.Action<PaymentResponse> OnPurchase { get; set; }
	public System.Action<List<string>> TransactionsRestored { get; set; }

	public CoinAwardDialog CoinsSuccessDialogPrefab;
	public PurchaseCanceledDialog CanceledDialogPrefab;
	public Dialog DeckPackSuccessDialogPrefab;

	/// <summary>
	/// Item id of the latest PurchaseItem call; both error flows retry with this id, not with the
	/// item carried by the event.
	/// </summary>
	private string lastPurchasedItem;
	private PurchaseCanceledDialog canceledDialogInstance;
	private List<string> restoredItems;
	private ClientStoreAssets assets;

	public ClientStore()
	{
		// Starts as a no-op so handlers can invoke OnPurchase without a null check; assigning the
		// property replaces it rather than adding to it.
		OnPurchase = (_) => { };
	}

	public ClientStoreAssets Assets { get { return assets; } }

	public void Initialize()
	{
		assets = new ClientStoreAssets(storeConfig);
		SoomlaStore.Initialize(assets);
	}

	void OnEnable()
	{
		StoreEvents.OnMarketPurchase += OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled += OnMarketCancelled;
		StoreEvents.OnMarketRefund += OnMarketPurchaseRefund;
		StoreEvents.OnUnexpectedErrorInStore += OnUnexpectedErrorInStore;
	}

	void OnDisable()
	{
		StoreEvents.OnMarketPurchase -= OnMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled -= OnMarketCancelled;
		StoreEvents.OnMarketRefund -= OnMarketPurchaseRefund;
		StoreEvents.OnUnexpectedErrorInStore -= OnUnexpectedErrorInStore;
	}

	private void OnMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extras)
	{
		// Purchases of deprecated non-consumables are dropped: no grant and no OnPurchase
		// response.
		if (storeConfig.DeprecatedNonConsumableOffers.Any(x => x.ItemId == item.ItemId))
		{
			return;
		}
		var response = new PaymentResponse();

		var list = PlayerSingleton.Get<GenericDataStore>().GetData(UNMATCHED_PAYLOAD_LIST_KEY, null) as IList;
		// Removing the payload before granting means a repeated event with the same payload lands
		// in the unmatched branch and grants nothing.
		if (list != null && list.Contains(payload))
		{
			list.Remove(payload);
			PlayerSingleton.Get<GenericDataStore>().SetData(UNMATCHED_PAYLOAD_LIST_KEY, list);

			GrantItem(item, extras);
			response.success = true;
		}
		else
		{
			// Any payload not in the list, including when no list was ever stored, yields an
			// UNMATCHED_PAYLOAD failure without a grant.
			response.success = false;
			response.errorCode = PaymentErrorCode.UNMATCHED_PAYLOAD;
			response.errorMessage = "No matching payloads found.\nReceived: " + payload;
		}

		response.purchasedItem = item;
		OnPurchase(response);
	}

	private void OnMarketCancelled(PurchasableVirtualItem item)
	{
		// A failure reports the event's item, but a retry buys lastPurchasedItem.
		var errorFlow = new PaymentErrorFlow(CanceledDialogPrefab, gameObject, PaymentErrorCode.MARKET_PURCHASE_CANCELLED, item, lastPurchasedItem);

		errorFlow.Failed += (response) => OnPurchase(response);
		// Retrying goes through PurchaseItem, so a new payload is issued while the cancelled one
		// stays in the unmatched list.
		errorFlow.Retried += (itemName) => PurchaseItem(itemName);
		errorFlow.Run();
	}

	private void OnMarketPurchaseRefund(PurchasableVirtualItem item)
	{
		var response = new PaymentResponse();
		response.success = false;
		response.errorCode = PaymentErrorCode.MARKET_REFUND_CODE;
		response.purchasedItem = item;

		OnPurchase(response);
	} 

	public void OnUnexpectedErrorInStore(string message)
	{
		// No item is known for a store error, so a failure response from this flow carries a null
		// purchasedItem.
		var errorFlow = new PaymentErrorFlow(CanceledDialogPrefab, gameObject, PaymentErrorCode.UNEXPECTED_ERROR, null, lastPurchasedItem);

		errorFlow.Failed += (response) => OnPurchase(response);
		errorFlow.Retried += (itemName) => PurchaseItem(itemName);
		errorFlow.Run();

		Debug.LogError("Caught Payment Exception: Unexpected store error - " + message);
	}

	public void PurchaseItem(string itemId)
	{
		lastPurchasedItem = itemId;

		// Generate a random payload, and save it.
		// We'll use this to detect spoofed payments later.
		var rng = new RNGCryptoServiceProvider();
		var bytes = new byte[PayloadSizeBytes];
		rng.GetBytes(bytes);
		string payload = Convert.ToBase64String(bytes);

		var genericStore = PlayerSingleton.Get<GenericDataStore>();
		// The as-IList cast turns a missing or non-list value into a new list; the list is flushed
		// before BuyItem so the payload is persisted before the market is contacted.
		var list = genericStore.GetData(UNMATCHED_PAYLOAD_LIST_KEY, null) as IList ?? new List<string>();
		list.Add(payload);
		genericStore.SetData(UNMATCHED_PAYLOAD_LIST_KEY, list);
		genericStore.Flush();

		StoreInventory.BuyItem(itemId, payload);
	}

	/// <summary>
	/// Restores the transactions. It's a lite version of PurchaseWithMarket that's simplified to avoid
	/// the InAppBilling MANAGED_NOT_OWNED continuous loop.
	/// </summary>
	public void RestoreTransactions()
	{
		//If we restore we want to use the lite version of PurchaseWithMarket otherwise 
		//InAppBillling service can enter a MANAGED_NOT_OWNED continuous loop.
		StoreEvents.OnMarketPurchase -= OnMarketPurchase;
		// Swapped back in OnRestoreTransactionsComplete; until then restored purchases are only
		// collected, with no payload check and no grant.
		StoreEvents.OnMarketPurchase += OnTransactionRestored;

		StoreEvents.OnRestoreTransactionsFinished += OnRestoreTransactionsComplete;
		// Reset on each restore; an item reported twice appears twice.
		restoredItems = new List<string>();
		SoomlaStore.RestoreTransactions();
	}

	private void OnTransactionRestored(VirtualItem item, string payload, Dictionary<string, string> extras)
	{
		restoredItems.Add(item.ItemId);
	}

	private void OnRestoreTransactionsComplete(bool success)
	{
		// The success flag is not checked, so a failed restore still passes whatever ids were
		// gathered to TransactionsRestored.
		StoreEvents.OnRestoreTransactionsFinished -= OnRestoreTransactionsComplete;
		StoreEvents.OnMarketPurchase -= OnTransactionRestored;
		StoreEvents.OnMarketPurchase += OnMarketPurchase;

		if (TransactionsRestored != null) { TransactionsRestored(restoredItems); }
	}

	private void GrantItem(PurchasableVirtualItem item, Dictionary<string, string> extras)
	{
		//which ItemId is it in storeConfig.offers? grant it some amount of Coin
		var offer = assets.GetOfferByItemId(item.ItemId);
		// An item id with no matching payment offer is treated as a deck pack.
		if (offer != null)
		{
			PlayerSingleton.Instance.GetComponent<CoinPurse>().ModifyModelCoins(offer.Coins, false);
			Stats.Count(offer.Coins, CommonTaxonomy.ECONOMY, CommonTaxonomy.COINS_IN, "coin_purchase");

			// extras can be null from the store; a new dictionary is used so the coin amount can
			// be added for stats.
			extras = extras ?? new Dictionary<string, string>();
			extras["coins"] = offer.Coins.ToString();
			Stats.Economy(item, extras, "buy", offer.StatsIdentifier);

			// Model coins are always added above; the view count is raised here only when no
			// success dialog is configured, otherwise the dialog is given the amount.
			if (CoinsSuccessDialogPrefab != null)
			{
				var dialog = GameObjectUtils.InstantiateSibling(CoinsSuccessDialogPrefab, gameObject);
				dialog.gameObject.SendMessage("SetText", new object[] { offer.Coins }, SendMessageOptions.DontRequireReceiver);
				dialog.SetCoinAmount(offer.Coins);
			}
			else
			{
				PlayerSingleton.Get<CoinPurse>().ModifyViewCoins(offer.Coins);
			}
		}
		else
		{
			Stats.Economy(item, extras ?? new Dictionary<string, string>(), "buy", "deck_pack");

			if (DeckPackSuccessDialogPrefab != null)
			{
				GameObjectUtils.InstantiateChild(DeckPackSuccessDialogPrefab, gameObject);
			}
		}

		PlayerSingleton.Get<SeenFlags>().MarkSeen("LastPurchased", 1, default(DateTime));
	}

	/// <summary>
	/// Runs one error dialog: Try again hides it and raises Retried with the item name, closing
	/// hides it and raises Failed with the stored error code. With no prefab, Run shows nothing and
	/// neither callback ever fires.
	/// </summary>
	private class PaymentErrorFlow
	{
		public System.Action<string> Retried { get; set; }
		public System.Action<PaymentResponse> Failed { get; set; }

		private PurchaseCanceledDialog _dialogPrefab;
		private GameObject _dialogSibling;
		private PaymentErrorCode _errorCode;
		private PurchasableVirtualItem _item;
		private string _itemName;

		private PurchaseCanceledDialog _dialogInstance;

		public PaymentErrorFlow(PurchaseCanceledDialog dialog, GameObject dialogSibling, PaymentErrorCode errorCode, PurchasableVirtualItem item, string itemName)
		{
			_dialogPrefab = dialog;
			_dialogSibling = dialogSibling;
			_errorCode = errorCode;
			_item = item;
			_itemName = itemName;

			Retried = (_) => { };
			Failed = (_) => { };
		}

		public void Run()
		{
			if (_dialogPrefab != null)
			{
				_dialogInstance = GameObjectUtils.InstantiateSibling(_dialogPrefab, _dialogSibling);
				_dialogInstance.TriedAgain += OnTriedAgain;
				_dialogInstance.Closed += OnClosed;
			}
		}

		private void OnTriedAgain()
		{
			HideDialog();
			Retried(_itemName);
		}

		private void OnClosed()
		{
			HideDialog();
			DispatchFailedResponse();
		}

		private void HideDialog()
		{
			// Unhooking both handlers before hiding means one dialog produces at most one outcome.
			_dialogInstance.TriedAgain -= OnTriedAgain;
			_dialogInstance.Closed -= OnClosed;
			_dialogInstance.Hide();
		}

		private void DispatchFailedResponse()
		{
			var response = new PaymentResponse();
			response.success = false;
			response.errorCode = _errorCode;
			response.purchasedItem = _item;
			Failed(response);
		}
	}
}
