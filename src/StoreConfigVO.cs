using UnityEngine;

/// <summary>
/// The store catalogue built into the client and edited in the inspector. ClientStoreAssets merges
/// it with the offers saved earlier and the runtime "CoinOffers.*" / "Consumables.*" entries, which
/// override it by offer id.
/// </summary>
public class StoreConfigVO : MonoBehaviour
{
	/// <summary>
	/// Store asset version used until one has been saved; raised by one each time the merged
	/// catalogue changes.
	/// </summary>
	public int Version;

	/// <summary>
	/// Coin packs.
	/// </summary>
	public PaymentOffer[] Offers = new PaymentOffer[0];

	/// <summary>
	/// Single-use goods bought with money (e.g. deck packs).
	/// </summary>
	public ConsumableOffer[] ConsumableOffers = new ConsumableOffer[0];

	public NonConsumablePaymentOffer[] NonConsumableOffers = new NonConsumablePaymentOffer[0];

	/// <summary>
	/// Items no longer sold; they stay registered with the store so old purchases are recognised,
	/// but a purchase event for them grants nothing.
	/// </summary>
	public NonConsumablePaymentOffer[] DeprecatedNonConsumableOffers = new NonConsumablePaymentOffer[0];
}
