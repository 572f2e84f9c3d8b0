using System.Collections.Generic;
using UnityEngine;
using ZenteNix.Localization;

/// <summary>
/// The board's round end: the six banners GameStateManager flips in when the spins run out (buy
/// spins, watch an ad, cash out; each shows its buttons only while it is on top of the banner
/// stack), the restart button, the restart interstitial (AdOnRestart holding the board's
/// transition in, its thanks banner) and the ad banner (BannerShower).
/// </summary>
public static partial class World
{
    public const string InGameW2ELocation = "ingame";

    private static void BuildRoundEnd(GameObject root, GameStateManager gsm, SpinButtonController spinButtons)
    {
        GameObject banners = Child(root, "Banners");
        // The manager takes the screen messages (on the root) to clear its stack when the round ends.
        BannerManager manager = root.AddComponent<BannerManager>();
        var entries = new List<GameStateManager.BannerCollection.StateEntry>();
        foreach (bool postWin in new[] { false, true })
        {
            string when = postWin ? "PostWin" : "PreWin";
            GameObject panel;
            DespBuyBannerController paid = Banner<DespBuyBannerController>(banners, when + "PaidBanner", out panel);
            paid.GameStateManager = gsm;
            paid.SpinCostConfig = gsm.SpinCostConfig;
            paid.BuyButton = Clickable(panel, "BuySpinsButton", false);
            paid.CloseButton = Clickable(panel, "NoThanksButton", false);
            paid.SpinsText = Localized(panel, "SpinsText", null, false);
            paid.SingleSpinLocKey = "Banners.Paid.Spin";
            paid.MultipleSpinsLocKey = "Banners.Paid.Spins";
            paid.CostText = Localized(panel, "CostText", "Banners.Paid.Cost", false);
            paid.MaxPotText = Localized(panel, "MaxPotText", "Banners.MaxPot", false);
            paid.CoinMultiplier = postWin ? 2 : 1;
            paid.IncludePatternBonus = !postWin;
            paid.IncludeCurrentCoins = true;

            W2EBannerController w2e = Banner<W2EBannerController>(banners, when + "W2EBanner", out panel);
            w2e.SpinCostConfig = gsm.SpinCostConfig;
            w2e.Board = gsm.board;
            w2e.W2ELocation = InGameW2ELocation;
            w2e.W2EButton = Clickable(panel, "WatchAdButton", false);
            w2e.CloseButton = Clickable(panel, "NoThanksButton", false);
            w2e.SpinsText = Localized(panel, "SpinsText", "Banners.W2E.Spins", false);

            CashOutBannerController cashOut = Banner<CashOutBannerController>(banners, when + "CashOutBanner", out panel);
            cashOut.GameStateManager = gsm;
            cashOut.ContinueButton = Clickable(panel, "ContinueButton", false);
            cashOut.CashOutButton = WayOut(Clickable(panel, "CashOutButton", false));
            cashOut.CloseButton = Clickable(panel, "CloseButton", false);
            cashOut.MaxPotText = Localized(panel, "MaxPotText", "Banners.MaxPot", false);
            cashOut.CoinMultiplier = paid.CoinMultiplier;
            cashOut.IncludePatternBonus = paid.IncludePatternBonus;
            cashOut.IncludeCurrentCoins = true;

            entries.Add(BannerEntry(postWin ? GameStateManager.BannerCollection.State.PostWinPaid : GameStateManager.BannerCollection.State.PreWinPaid, paid));
            entries.Add(BannerEntry(postWin ? GameStateManager.BannerCollection.State.PostWinW2E : GameStateManager.BannerCollection.State.PreWinW2E, w2e));
            entries.Add(BannerEntry(postWin ? GameStateManager.BannerCollection.State.PostWinCashOut : GameStateManager.BannerCollection.State.PreWinCashOut, cashOut));
        }
        gsm.Banners = new GameStateManager.BannerCollection { Manager = manager, Entries = entries.ToArray() };
        gsm.RestartButtons = new[] { WayOut(Clickable(root, "RestartButton", false)) };

        GameObject thanksPanel;
        AdOnRestart adOnRestart = root.AddComponent<AdOnRestart>();
        adOnRestart.GameStateManager = gsm;
        adOnRestart.ScreenTransition = root.GetComponent<ScreenTransition>();
        adOnRestart.AdDisplay = Child(root, "AdDisplay").AddComponent<AdDisplay>();
        adOnRestart.BannerManager = manager;
        adOnRestart.ThanksBanner = Banner<BannerController>(banners, "ThanksBanner", out thanksPanel);
        Localized(thanksPanel, "ThanksText", "Banners.Thanks", false);
        adOnRestart.SpinButtonController = spinButtons;
        root.AddComponent<BannerShower>();
    }

    /// <summary>A banner whose "Panel" (its buttons and texts) is active only while the banner shows.</summary>
    private static T Banner<T>(GameObject parent, string name, out GameObject panel) where T : BannerController
    {
        GameObject banner = Child(parent, name);
        panel = Child(banner, "Panel");
        panel.SetActive(false);
        ShowHideActiveController showHide = banner.AddComponent<ShowHideActiveController>();
        showHide.ShowObjects = new[] { panel };
        showHide.HideObjects = new GameObject[0];
        return banner.AddComponent<T>();
    }

    private static GameStateManager.BannerCollection.StateEntry BannerEntry(GameStateManager.BannerCollection.State state, BannerController banner)
    {
        return new GameStateManager.BannerCollection.StateEntry { State = state, Banner = banner };
    }
}
