/*
 * Shows the paid banner while this spin button container is the active state, and hides it when
 * the container becomes inactive.
 */
using UnityEngine;

public class PaidSpinButtonContainer : SpinButtonContainer
{
    public BannerManager bannerManager;
    public BannerController paidBanner;

    public override void OnBecomeActiveState()
    {
        bannerManager.ShowBanner(paidBanner);
    }

    public override void OnBecomeInactiveState()
    {
        bannerManager.HideBanner(paidBanner);
    }
}
