/*
 * Keeps a TextMesh showing the player's display coin count, formatted for the current culture.
 * Start subscribes to the purse's coin updates and to culture changes, and each update rewrites
 * the text. A drop in coins also spawns a feedback effect with the negative difference.
 */
using UnityEngine;
using ZenteNix.Localization;
using System.Globalization;

[RequireComponent(typeof(TextMesh))]
public class CoinsText : MonoBehaviour
{
    public CoinAmountFeedbackController Controller;

    /// <summary>
    /// Last count shown, reused to reformat the text when the culture changes.
    /// </summary>
    private int lastValue;
    private CoinPurse coinPurse;
    private TextMesh text;

    void Awake()
    {
        text = GetComponent<TextMesh>();
        text.text = string.Empty;
    }

    void Start()
    {
        coinPurse = PlayerSingleton.Instance.GetComponent<CoinPurse>();
        coinPurse.ViewCoinsUpdated += OnCoinsUpdated;
        LocalizationManager.Instance.CultureChanged += OnCultureChanged;
        lastValue = coinPurse.DisplayCoins;
        SetCoinsText(coinPurse.DisplayCoins);
    }

    void OnDestroy()
    {
        if (LocalizationManager.Instance != null)
        {
            LocalizationManager.Instance.CultureChanged -= OnCultureChanged;
        }

        if (coinPurse != null)
        {
            coinPurse.ViewCoinsUpdated -= OnCoinsUpdated;
        }
    }

    void SetCoinsText(int value)
    {
        if (text != null)
        {
            // "n0" groups digits with no decimals, e.g. 12345 gives "12,345" under an English
            // culture.
            text.text = value.ToString("n0", new CultureInfo(LocalizationManager.Instance.CurrentCultureCode));
        }
    }

    void OnCoinsUpdated(int newValue, int oldValue)
    {
        lastValue = newValue;

        SetCoinsText(newValue);

        if (newValue < oldValue)
        {
            // Only decreases spawn the effect; e.g. 500 to 320 shows -180.
            ShowDeductionEffect(oldValue - newValue);
        }
    }

    void ShowDeductionEffect(int amount)
    {
        if (gameObject.activeInHierarchy && Controller != null)
        {
            var controller = GameObjectUtils.InstantiateChild(Controller);
            // Places the copy at this object's position plus the prefab's local offset.
            controller.transform.position = transform.position + Controller.transform.localPosition;
            controller.Amount = -1 * amount;
        }
    }

    void OnCultureChanged(object sender, System.EventArgs e)
    {
        SetCoinsText(lastValue);
    }
}
