using System;
using System.Collections.Generic;

using UnityEngine;
using Object = System.Object;

[Serializable]
public class ConsumableOffer
{
    /// <summary>
    /// The Offer Id of this ConsumableOffer.
    /// </summary>
    public string OfferId;

    /// <summary>
    /// The title of this ConsumableOffer
    /// </summary>
    public string Title;

    /// <summary>
    /// Cost in in-game currency to purchase this ConsumableOffer.
    /// For completeness: Cost is stored internally as a positive number,
    ///                   representing the decreasing amount in player currency
    ///                   upon purchase.
    /// </summary>
    [SerializeField]
    private double cost;
    /// <summary>
    /// Cost in in-game currency to purchase this ConsumableOffer.
    /// For completeness: Cost is stored internally as a positive number,
    ///                   representing the decreasing amount in player currency
    ///                   upon purchase.
    /// </summary>
    public decimal Cost
    {
        // Rounds only on read, so the stored double keeps full precision, e.g. 4.567 reads back as
        // 4.57.
        get { return (decimal)Math.Round(cost, 2); }
        set { cost = (double)value; }
    }

    /// <summary> 
    /// Description of the item.
    /// </summary>
    public string Description;

    /// <summary>
    /// Android item Id. Must be defined.
    /// </summary>
    public string ItemIdAndroid;

    /// <summary>
    /// Amazon item Id.
    /// </summary>
    public string ItemIdAmazon;

    /// <summary>
    /// iOS item Id.
    /// </summary>
    public string ItemIdIos;

    public string ItemId
    {
        // Always the Android id, whatever the platform.
        get { return ItemIdAndroid; }
    }

    /// <summary>
    /// Deserialize this instance from a given <see cref="Dictionary{TKey,TValue}" />.
    /// </summary>
    /// <param name="offerId">Unique identifier for this offer.</param>
    /// <param name="serialized">
    /// <see cref="Dictionary{TKey,TValue}" /> with the (string) key-to-value mapping.
    /// </param>
    /// <exception cref="ArgumentException">
    /// Thrown if the <see cref="Dictionary{TKey,TValue}" /> is missing required keys
    /// ("title" and "cost").
    /// </exception>
    public virtual void Deserialize(String offerId, Object serialized)
    {
        var data = serialized as Dictionary<string, object>;

        // Only "title" and "cost" are required. A non-dictionary input also ends up here.
        if (data == null || !(data.ContainsKey("title") && data.ContainsKey("cost")))
        {
            throw new ArgumentException();
        }

        OfferId = offerId;
        // A value that is not a string becomes null rather than throwing.
        Title = data["title"] as String;
        // A missing description becomes empty, but missing store ids stay null.
        Description = data.ContainsKey("description") ? data["description"] as String : String.Empty;
        ItemIdAndroid = data.ContainsKey("sku-gp") ? data["sku-gp"] as String : null;
        ItemIdAmazon = data.ContainsKey("sku-aas") ? data["sku-aas"] as String : null;
        ItemIdIos = data.ContainsKey("sku-ios") ? data["sku-ios"] as String : null;
        // The "cost" value must be a boxed float: unboxing throws InvalidCastException for a boxed
        // double or int, even if the key is present.
        Cost = (decimal)((float)data["cost"]);
    }

    /// <summary>
    /// Serializes this instance into a <see cref="Dictionary{TKey,TValue}"/>.
    /// </summary>
    /// <returns>
    /// A <see cref="Dictionary{TKey,TValue}"/>.
    /// </returns>
    public virtual Object Serialize()
    {
        // OfferId is not written, so callers must pass it back to Deserialize. Cost is written as
        // float so that Deserialize can unbox it.
        return new Dictionary<string, object>
        {
            { "title", Title },
            { "description", Description },
            { "sku-gp", ItemIdAndroid },
            { "sku-aas", ItemIdAmazon },
            { "sku-ios", ItemIdIos },
            { "cost", (float)Cost }
        };
    }
}
