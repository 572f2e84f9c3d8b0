/*
 * Fills one purchase slot from a payment offer and its config dictionary, then re-raises the buy
 * button click as Purchased. InitializeWithOffer sets the coin and price text. When a Discount
 * localizer is wired, it also reads an optional "label" sub-dictionary for a localization key,
 * arguments, a visibility flag and colors. The click handler is attached only while the component
 * is enabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using ZenteNix.Localization;

public class BuyCoinsDialogSlot : MonoBehaviour 
{
	public event EventHandler Purchased = delegate { };
	public TextFormatter CoinsText;
	public TextMesh CostText;
	public Button BuyButton;
	public TextLocalizer Discount;
	public GameObject DiscountContainer;
	public SpriteRenderer DiscountLabelImage;

	public PaymentOffer Offer
	{
		get;
		private set;
	}
	public Dictionary<string, object> OfferConfig
	{
		get;
		private set;
	}

	public void InitializeWithOffer(PaymentOffer offer, Dictionary<string, object> offerConfig)
	{
		Offer = offer;
		OfferConfig = offerConfig;

		CoinsText.SetTextByParams(offer.Coins);

		// The price is always formatted as US currency, whatever the device culture: 4.99 shows as
		// "$4.99".
		CostText.text = offer.Cost.ToString("C", CultureInfo.CreateSpecificCulture("en-US"));
		if (Discount != null)
		{
			// A missing or non-dictionary "label" falls back to an empty dictionary, so every
			// later lookup returns its default.
			var labelVars = GetDictRefElement<Dictionary<string, object>>(offerConfig, "label", new Dictionary<string, object>());
			var discountEnabled = false;

			var locKey = GetDictRefElement<string>(labelVars, "loc-key");
			if (locKey != null)
			{
				discountEnabled = true;
				Discount.Key = locKey;
				Discount.RefreshText();
			}
			var locArgs = GetDictRefElement<List<object>>(labelVars, "loc-args");
			if (locArgs != null && locArgs.Count > 0)
			{
				discountEnabled = true;
				Discount.SetReplacements(locArgs.ToArray());
			}
			else
			{
				// Without loc-args, the offer's PercentOff becomes the single replacement, and a
				// positive value alone is enough to count as something to display.
				discountEnabled |= offer.PercentOff > 0;
				Discount.SetReplacements(offer.PercentOff);
			}

			if (DiscountContainer != null)
			{
				// The container shows only when there is something to display and the config's
				// "enabled" flag, which defaults to true when absent, allows it.
				DiscountContainer.SetActive(discountEnabled && GetDictValueElement<bool>(labelVars, "enabled", true));
			}

			if (DiscountLabelImage != null)
			{
				var hexColor = GetDictRefElement<string>(labelVars, "bg-color");
				if (hexColor != null)
				{
					DiscountLabelImage.color = ColorUtil.FromHex(hexColor);
				}
			}

			var discountHexColor = GetDictRefElement<string>(labelVars, "fg-color");
			if (discountHexColor != null)
			{
				var discountColor = ColorUtil.FromHex(discountHexColor);
				foreach (var mesh in Discount.AllMeshes)
				{
					mesh.color = discountColor;
				}
			}
		}
		else if (DiscountContainer != null)
		{
			DiscountContainer.SetActive(false);
		}
	}

	/// <summary>
	/// Because the handler is added in OnEnable and removed in OnDisable, a disabled slot never
	/// raises Purchased.
	/// </summary>
	void OnEnable()
	{
		BuyButton.ButtonClicked += OnBuyButtonClicked;
	}

	void OnDisable()
	{
		BuyButton.ButtonClicked -= OnBuyButtonClicked;
	}

	private void OnBuyButtonClicked()
	{
		Purchased(this, EventArgs.Empty);
	}

	private TResult GetDictRefElement<TResult>(Dictionary<string, object> dict, string key, TResult defaultValue = null) where TResult : class
    {
        var element = defaultValue;
        if (dict.ContainsKey(key))
        {
            // A value of the wrong type is treated like a missing key and yields defaultValue.
            element = dict[key] as TResult ?? defaultValue;
        }

        return element;
    }

	// value types pose a problem, because although safe, we should be able to check if a key
	// exists. However, default values are commonly needed, and that's not supported in the
	// shared version of DictionaryUtilities
	private TResult GetDictValueElement<TResult>(Dictionary<string, object> dict, string key, TResult defaultValue) where TResult : struct
	{
		var element = defaultValue;
		if (dict.ContainsKey(key))
		{
			// Unlike the reference lookup, a present value of another type throws
			// InvalidCastException here instead of falling back to the default.
			element = (TResult)dict[key];
		}
		return element;
	}
}
