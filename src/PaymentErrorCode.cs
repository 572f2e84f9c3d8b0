/// <summary>
/// Why a purchase did not complete; carried by PaymentResponse.errorCode when success is false.
/// </summary>
public enum PaymentErrorCode
{
	UNMATCHED_PAYLOAD,
	MARKET_PURCHASE_CANCELLED,
	MARKET_REFUND_CODE,
	UNEXPECTED_ERROR
}
