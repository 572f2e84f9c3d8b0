/*
 * Runs a cash-out confirmation step. FlipToConfirmation swaps the spin buttons for a Yes/No panel
 * and shows a banner, and No (or ReturnFromConfirmation) reverses it. Yes only locks both buttons;
 * OnScreenTransitionIn unlocks them again and deactivates the panel.
 */
using UnityEngine;
using System.Collections;

public class CashOutFlow : MonoBehaviour
{
    public SpinButtonController SpinButtons;
    public CoinAmountDisplay SessionCoins;
    public ShowHideAnimationController ConfirmationContainer;
    public Button YesButton;
    public Button NoButton;

    public BannerManager BannerManager;
    public BannerController Banner;

    public void FlipToConfirmation()
    {
        // The container is activated first because its show animation cannot play while the object
        // is inactive.
        ConfirmationContainer.gameObject.SetActive(true);
        StartCoroutine(SpinButtons.FlipOut());
        StartCoroutine(ConfirmationContainer.Show());

        if (SessionCoins != null)
        {
            SessionCoins.StartPulse();
        }

        BannerManager.ShowBanner(Banner);
    }

    public void ReturnFromConfirmation()
    {
        BannerManager.HideBanner(Banner);

        if (SessionCoins != null)
        {
            SessionCoins.StopPulse(false);
        }

        StartCoroutine(CoReturnFromConfirmation());
    }

    private IEnumerator CoReturnFromConfirmation()
    {
        StartCoroutine(SpinButtons.FlipIn());
        // Only the hide animation is awaited, so the panel is deactivated when it finishes,
        // whether or not FlipIn has finished.
        yield return StartCoroutine(ConfirmationContainer.Hide());
        Hide();
    }

    void OnScreenTransitionIn()
    {
        YesButton.hasInteractivity = true;
        NoButton.hasInteractivity = true;
        Hide();
    }

    void Hide()
    {
        ConfirmationContainer.gameObject.SetActive(false);
    }

    void Start()
    {
        YesButton.ButtonClicked += OnYesButtonClicked;
        NoButton.ButtonClicked += OnNoButtonClicked;
    }

    void OnYesButtonClicked()
    {
        YesButton.hasInteractivity = false;
        NoButton.hasInteractivity = false;
    }

    void OnNoButtonClicked()
    {
        ReturnFromConfirmation();
    }

}
