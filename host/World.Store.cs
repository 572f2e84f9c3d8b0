using System;
using System.Linq;
using UnityEngine;
using ZenteNix.Unity;

/// <summary>
/// The store and the free coins as the scenes hold them: the built-in catalogue (three coin packs,
/// the deck pack unlock, each deck pack as a restorable item named after it) and ClientStore's
/// dialogs; in the lobby the buy-coins dialog (opened by the focused deck's "BuyCoinsButton"), the
/// bonus coins tab ("BonusCoinsTab", a countdown while it cools down), the free-coins award on the
/// root (screen messages reach only the root); the restore purchases button that the settings menu holds.
/// </summary>
public static partial class World
{
    public static readonly string[] CoinOfferIds = { "coins-small", "coins-medium", "coins-large" };
    public const int BonusCoins = 250;
    public const int FreeCoins = 500;

    private static void BuildStore(ClientStore store)
    {
        StoreConfigVO config = store.storeConfig;
        config.Offers = new[] { CoinOffer(CoinOfferIds[0], 1000, 0.99), CoinOffer(CoinOfferIds[1], 5000, 3.99), CoinOffer(CoinOfferIds[2], 12000, 7.99) };
        config.ConsumableOffers = new[] { New<ConsumableOffer>("OfferId", "deckpackunlock-default", "Title", "Deck pack", "cost", 1.99, "ItemIdAndroid", "deckpack_unlock") };
        config.NonConsumableOffers = DeckNames.Select((d, p) => New<NonConsumablePaymentOffer>("Title", "Pack" + (p + 1), "ItemId", "Pack" + (p + 1), "cost", 1.99)).ToArray();
        store.CoinsSuccessDialogPrefab = CoinAwardDialogPrefab();
        PurchaseCanceledDialog canceled = store.CanceledDialogPrefab = NewDialog<PurchaseCanceledDialog>(null, "PurchaseCanceledDialog", null);
        canceled.TryAgainButton = Clickable(canceled.gameObject, "RetryPurchaseButton", true);
        canceled.CloseButton = Clickable(canceled.gameObject, "ClosePurchaseButton", true);
        store.DeckPackSuccessDialogPrefab = NewDialog<Dialog>(null, "DeckPackPurchasedDialog", null);
        CloseButton(store.DeckPackSuccessDialogPrefab, "DeckPackOkButton", true);
    }

    private static PaymentOffer CoinOffer(string id, int coins, double cost)
    {
        return New<PaymentOffer>("OfferId", id, "Title", coins + " coins", "cost", cost, "ItemIdAndroid", "coins_" + coins, "Coins", coins, "StatsIdentifier", id);
    }

    private static void BuildLobbyStore(GameObject root, SwipableCardCollection cards, GameObject tabs, GameObject coins)
    {
        coins.AddComponent<GlobalCoinReceiver>();
        cards.BuyScreen = BuyCoinsScreen(root);
        BuildBonusCoins(root, tabs);
        FreeCoinsController free = root.AddComponent<FreeCoinsController>();
        free.CallToAction = "Collect {0} free coins!";
        free.NotifMessages = new[] { "Your free coins are waiting" };
        free.CoinBonus = FreeCoins;
        free.FreeCoinBonusDialog = CoinAwardDialogPrefab();
        free.NotificationDays = new[] { DayOfWeek.Saturday, DayOfWeek.Sunday };
        free.NotificationTime = new SerializableTimeSpan { Hours = 18 };
        free.MinimumTimeDelta = new SerializableTimeSpan { Hours = 12 };
    }

    /// <summary>The buy-coins dialog: three slots (CoinOfferIds by default), a purchase veil and "CloseStoreButton".</summary>
    public static BuyCoinsDialogController BuyCoinsScreen(GameObject parent)
    {
        BuyCoinsDialogController controller = Child(parent, "BuyCoins").AddComponent<BuyCoinsDialogController>();
        controller.Dialogs = new BuyCoinsDialogController.DialogMapping[0];
        BuyCoinsDialog dialog = controller.DefaultDialog = NewDialog<BuyCoinsDialog>(null, "BuyCoinsDialog", null);
        CloseButton(dialog, "CloseStoreButton", true);
        dialog.showOnEnable = false;
        dialog.veil = EngineHost.NewPrefab("PurchaseVeil", dialog.transform);
        dialog.Slots = CoinOfferIds.Select((id, i) => New<BuyCoinsDialog.SlotMapping>("Parent", EngineHost.NewPrefab("Slot" + (i + 1), dialog.transform),
            "DefaultOfferId", id, "DefaultPrefabId", "plain", "DefaultClickStat", id)).ToArray();
        BuyCoinsDialogSlot slot = EngineHost.NewPrefab("CoinSlot", null, typeof(TextMesh), typeof(TextFormatter), typeof(BuyCoinsDialogSlot)).GetComponent<BuyCoinsDialogSlot>();
        slot.CoinsText = slot.GetComponent<TextFormatter>();
        slot.CoinsText.Format = "{0:n0} coins";
        slot.CostText = EngineHost.NewPrefab("Price", slot.transform, typeof(TextMesh)).GetComponent<TextMesh>();
        slot.BuyButton = Clickable(slot.gameObject, "BuySlotButton", true);
        dialog.SlotPrefabs = new[] { New<BuyCoinsDialog.SlotPrefabMapping>("Id", "plain", "Prefab", slot) };
        return controller;
    }

    /// <summary>The bonus coins tab after the section tabs (no panel of its own); the controller sits apart, as the tab's click message would reach it twice.</summary>
    private static void BuildBonusCoins(GameObject root, GameObject tabs)
    {
        GameObject tab = Child(tabs, "BonusCoinsTab");
        tab.AddComponent<BoxCollider2D>();
        CardSelectorTabButton button = tab.AddComponent<CardSelectorTabButton>();
        button.ClickTrackToken = "bonus_coins";
        button.SelectedState = Child(tab, "BonusReady");
        button.SelectedState.AddComponent<TextMesh>().text = "bonus coins ready";
        button.UnselectedState = Child(tab, "BonusCountdown");
        AppointmentTimer timer = button.UnselectedState.AddComponent<AppointmentTimer>();
        timer.AppointmentKey = BonusCoinsKey;
        timer.Text = Localized(button.UnselectedState, "BonusCoins.Countdown");

        BonusCoinsButtonController bonus = Child(root, "BonusCoins").AddComponent<BonusCoinsButtonController>();
        bonus.AppointmentKey = BonusCoinsKey;
        bonus.DefaultAwardAmount = BonusCoins;
        bonus.AchievementName = "ach_bonus_coins";
        bonus.NotificationText = New<NotificationText>("Entries", new[] { New<NotificationText.Entry>("Title", "Bonus coins", "Message", "Your bonus coins are ready") });
        bonus.Button = button;
        bonus.DooberLaunchers = new[] { tab.AddComponent<DooberLauncher>() };
        bonus.AdDisplay = bonus.gameObject.AddComponent<AdDisplay>();
        ConfirmationDialog adDialog = bonus.AdDisplayedDialog = NewDialog<ConfirmationDialog>(null, "BonusAdDialog", null);
        adDialog.ConfirmButton = CloseButton(adDialog, "BonusAdOkButton", true);
        adDialog.DenyButton = CloseButton(adDialog, "BonusAdNoButton", true);
    }

    /// <summary>The restore purchases button: a veil while goods are gathered, then the count dialog beside it.</summary>
    public static void RestorePurchasesButton(GameObject parent)
    {
        GameObject go = Child(parent, "RestorePurchasesButton");
        go.AddComponent<BoxCollider2D>();
        RestoreTransactionsController restore = go.AddComponent<RestoreTransactionsController>();
        restore.button = go.AddComponent<Button>();
        restore.Veil = Child(go, "RestoreVeil");
        restore.Veil.SetActive(false);
        restore.DialogSibling = go;
        restore.CompleteDialogPrefab = NewDialog<RestoreTransactionsDialog>(null, "RestoreTransactionsDialog", null);
        CloseButton(restore.CompleteDialogPrefab, "RestoreOkButton", true);
        restore.CompleteDialogPrefab.LocalizedText = Localized(restore.CompleteDialogPrefab.gameObject, "Store.PurchasesRestored");
    }

    /// <summary>The deck pack card's buy-with-cash button, showing the offer's price.</summary>
    private static Button DeckPackCashButton(GameObject panel)
    {
        Button button = Clickable(panel, "BuyDeckPackWithCashButton", true);
        button.gameObject.AddComponent<TextMesh>();
        button.gameObject.AddComponent<TextFormatter>().Format = "buy for ${0}";
        return button;
    }
}
