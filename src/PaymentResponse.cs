using UnityEngine;
using Soomla.Store;

/// <summary>
/// Which fields are meaningful depends on success, as noted per field.
/// </summary>
public class PaymentResponse {
    public bool success;
    public PaymentErrorCode errorCode;   // Only used if is not success
    public string errorMessage;  // Only used if is not success
    public PurchasableVirtualItem purchasedItem;   // Only used if is success
}
