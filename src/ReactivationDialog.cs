/*
 * On open, grants the configured reactivation coin amount (2500 by default), displays it and logs
 * it to both Stats and DralaNia. The close button hides the dialog and raises Finished.
 */
using System;

public class ReactivationDialog : Dialog
{
	private const int DEFAULT_NUM_COINS = 2500;

	public event EventHandler Finished = delegate { };
	public TextFormatter CoinAmountText;
	public Button CloseButton;

	private void OnDialogOpened()
	{
		CloseButton.ButtonClicked += OnCloseButtonClicked;

		var numCoins = PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("Reactivation.CoinAmount", DEFAULT_NUM_COINS);

		if (CoinAmountText != null)
		{
			CoinAmountText.SetTextByParams(numCoins);	
		}

		var paymentEffect = GetComponent<PaymentSuccessEffect>();
		if (paymentEffect != null)
		{
			paymentEffect.SetCoinAmount(numCoins);
		}

		// The second argument is true only when no PaymentSuccessEffect is attached; with one, the
		// same amount is also handed to it for its coin doobers.
		PlayerSingleton.Instance.GetComponent<CoinPurse>().ModifyModelCoins(numCoins, paymentEffect == null);

		Stats.Count(numCoins, CommonTaxonomy.ECONOMY, CommonTaxonomy.COINS_IN, "reactivation_bonus");
		DralaNia.Count(
			"currency_add",
			"0",
			"coins",
			numCoins.ToString(),
			DralaNia.StandardCardSelectFields
				.AddInl<string, object>("round_id", 0)
				.AddInl<string, object>("currency_name", "coins")
				.AddInl<string, object>("quantity", numCoins)
				.AddInl<string, object>("source", "reactivation"));
	}

	private void OnCloseButtonClicked()
	{
		// The handler removes itself, so clicks after the first do not raise Finished again until
		// the dialog reopens and resubscribes.
		CloseButton.ButtonClicked -= OnCloseButtonClicked;

		Hide();
		Finished(this, EventArgs.Empty);
	}
}
