using System;

/// <summary>
/// A descriptor for a payment offer for a non-consumable item.  The item itself is a Soomla NonConsumableItem,
/// and this includes extra metadata to allow us to store the description and title nice and easily.
/// <remarks>
/// Serializer doesn't currently support decimal types which is basically required for reliable price serialization
/// so we store Cost as a double, but make sure to use it as a decimal for its useful features.
/// </remarks>
/// </summary>
[Serializable]
public class NonConsumablePaymentOffer
{
    public string Title;
    [UnityEngine.SerializeField]
    private double cost;
    public string Description;
    public string ItemId;

    /// <summary>
    /// Rounds the stored double to two places before converting, so a serialized 0.99 reads back as
    /// exactly 0.99m rather than carrying binary float noise.
    /// </summary>
    public decimal Cost { get { return (decimal)Math.Round(cost, 2); } }
}
