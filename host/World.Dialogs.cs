using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenteNix.Haptics;

/// <summary>
/// Dialogs and menus: the lobby's start-of-session dialogs (MotdMediator on the lobby's in-transition:
/// age gate, forced update, reactivation bonus, in that order), the rating dialogs (a post-game step),
/// the settings menu (lobby's SettingsButton, board's MenuButton), the back-button quit, and the
/// rating schedule on the Player. Texts come from src/Resources/Localization through TextLocalizers.
/// </summary>
public static partial class World
{
    /// <summary>First prompt: played on two days and won a round; the repeat counts from "later".</summary>
    private static void BuildRatingSchedule(RatingSchedule schedule)
    {
        schedule.RatingPrompter = schedule.gameObject.AddComponent<UniRate>();
        schedule.FirstShowCriteria = new RatingSchedule.ShowCriteria { MinimumDaysPlayed = 1, MinimumRoundsWon = 1, MinimumRoundsWonConfigKey = "RatingPrompt.MinimumRoundsWon" };
        schedule.RepeatShowCriteria = new RatingSchedule.ShowCriteria { MinimumDaysPlayed = 2, MinimumRoundsWon = 3 };
    }

    private static void BuildLobbyDialogs(GameObject root, SwipableCardCollection cards)
    {
        GameObject motd = Child(root, "Motd");
        AgeGateController ageGate = Child(motd, "AgeGate").AddComponent<AgeGateController>();
        ageGate.Dialog = AgeGateDialog();
        ForcedUpdateController update = Child(motd, "ForcedUpdate").AddComponent<ForcedUpdateController>();
        Set(update, "_dialog", ForcedUpdateDialog());
        ReactivationController reactivation = Child(motd, "Reactivation").AddComponent<ReactivationController>();
        reactivation.MOTD = ReactivationDialog();
        MotdMediator mediator = motd.AddComponent<MotdMediator>();
        Set(mediator, "_priority", new MotdController[] { ageGate, update, reactivation });
        Set(mediator, "_screenTransition", root.GetComponent<ScreenTransition>());

        RatingDialogManager rating = Child(root, "Rating").AddComponent<RatingDialogManager>();
        rating.CardCollection = cards;
        rating.QualityPromptDialog = QualityPromptDialog(rating.gameObject);
        rating.LeaveAReviewDialog = NewDialog<Dialog>(rating.gameObject, "LeaveAReviewDialog", "Dialogs.LeaveAReview.Message");
        Respond<OpenAppPageButtonResponder>(Clickable(rating.LeaveAReviewDialog.gameObject, "ReviewButton", true));
        CloseButton(rating.LeaveAReviewDialog, "ReviewCloseButton", true);

        Button settings = Clickable(root, "SettingsButton", false);
        Respond<StatsButtonResponder>(settings).taxonomy = new[] { CommonTaxonomy.UI_ACTIONS, "settings", "open" };
        SettingsMenu(root, settings);
        Child(root, "BackButton").AddComponent<BackButtonQuitter>();
    }

    /// <summary>
    /// The settings menu (inactive until its opener is clicked): the top pane (SettingsTopPane: sound,
    /// haptics, email us, restore purchases, privacy link, version, connect and how-to buttons), the connect and how-to panes with back buttons, and a close
    /// button. Pane changes play the menu's start and end clips (SettingsMenuController needs them).
    /// </summary>
    public static GameObject SettingsMenu(GameObject parent, Button opener)
    {
        Dialog dialog = NewDialog<Dialog>(parent, "SettingsMenu", null);
        GameObject menu = dialog.gameObject;
        SettingsMenuController controller = menu.AddComponent<SettingsMenuController>();
        Anim(menu, controller.transitionStart = Clip("SettingsTransitionStart"), controller.transitionEnd = Clip("SettingsTransitionEnd"));
        GameObject top = Part(menu, "SettingsTopPane"), connect = Part(menu, "SettingsConnectPane"), howTo = Part(menu, "SettingsHowToPane");
        controller.StateMapping = new List<SettingsMenuController.SettingsState>
        {
            new SettingsMenuController.SettingsState { state = SettingsMenuController.SettingsMenuState.Top, gameObject = top },
            new SettingsMenuController.SettingsState { state = SettingsMenuController.SettingsMenuState.Connect, gameObject = connect },
            new SettingsMenuController.SettingsState { state = SettingsMenuController.SettingsMenuState.HowTo, gameObject = howTo },
        };
        Redispatch(menu, Clickable(top, "ConnectButton", true), "TransitionConnect").gameObject.AddComponent<PlatformActiveController>().GooglePlay = true;
        Redispatch(menu, Clickable(top, "HowToButton", true), "TransitionHow");
        Redispatch(menu, Clickable(connect, "ConnectBackButton", true), "TransitionTop");
        Redispatch(menu, Clickable(howTo, "HowToBackButton", true), "TransitionTop");
        Anim(howTo, Clip("HowTo")).gameObject.AddComponent<SettingsHowToController>();

        Button sound = Clickable(top, "SoundButton", true);
        MuteButtonController mute = sound.gameObject.AddComponent<MuteButtonController>();
        Anim(sound.gameObject, mute.TurnOnAnimation = Clip("SoundOn"), mute.TurnOffAnimation = Clip("SoundOff"));
        mute.ToggleButton = sound;
        mute.ToggleOnTaxonomy = new[] { "settings", "sound_on" };
        mute.ToggleOffTaxonomy = new[] { "settings", "sound_off" };
        Button haptics = Clickable(top, "HapticsButton", true);
        HapticsMuteButtonController hapticsMute = haptics.gameObject.AddComponent<HapticsMuteButtonController>();
        Anim(haptics.gameObject, hapticsMute.TurnOnAnimation = Clip("HapticsOn"), hapticsMute.TurnOffAnimation = Clip("HapticsOff"));
        hapticsMute.ToggleButton = haptics;
        hapticsMute.ToggleOnTaxonomy = new[] { "settings", "haptics_on" };
        hapticsMute.ToggleOffTaxonomy = new[] { "settings", "haptics_off" };
        EmailUs(Clickable(top, "EmailUsButton", true));
        RestorePurchasesButton(top);
        Redispatch(null, Clickable(top, "PrivacyButton", true), "OpenUrl").gameObject.AddComponent<DispatchUrl>().Url = "https://example.com/privacy";
        GameObject version = Part(top, "VersionText", typeof(TextMesh), typeof(VersionText));
        version.GetComponent<VersionText>().Text = version.GetComponent<TextMesh>();
        CloseButton(dialog, "SettingsCloseButton", true);

        Respond<SetActiveOnButton>(opener).Target = menu;
        return menu;
    }

    /// <summary>Age entry: each tap on AgeButton counts the age up (no touch keyboard here); AgeConfirmButton enters it.</summary>
    private static AgeGateDialog AgeGateDialog()
    {
        AgeGateDialog gate = NewDialog<AgeGateDialog>(null, "AgeGateDialog", null);
        GameObject unlocked = Part(gate.gameObject, "AgeGateUnlocked");
        gate.Unlocked = unlocked;
        gate.Attempt1 = Localized(unlocked, "AgeGateQuestion", "Dialogs.AgeGate.Question", true).gameObject;
        gate.Attempt2 = Localized(unlocked, "AgeGateRetry", "Dialogs.AgeGate.Retry", true).gameObject;
        gate.Attempt2.SetActive(false);
        AgeGateInput input = Part(unlocked, "AgeInput", typeof(AgeGateInput)).GetComponent<AgeGateInput>();
        input.TextButton = Clickable(input.gameObject, "AgeButton", true);
        input.TextButton.gameObject.AddComponent<TextMesh>().text = "0";
        input.Text = input.TextButton.gameObject.AddComponent<TextFormatter>();
        input.ConfirmButton = Clickable(input.gameObject, "AgeConfirmButton", true);
        input.DisabledConfirmButton = Part(input.gameObject, "AgeConfirmDisabled");
        gate.AgeInput = input;
        gate.Locked = Localized(gate.gameObject, "AgeGateLocked", "Dialogs.AgeGate.Locked", true).gameObject;
        gate.Locked.SetActive(false);
        return gate;
    }

    /// <summary>The update dialog: UpdateButton opens the store page, UpdateCloseButton closes it.</summary>
    private static Dialog ForcedUpdateDialog()
    {
        Dialog dialog = NewDialog<Dialog>(null, "ForcedUpdateDialog", "Dialogs.ForcedUpdate.Message");
        Respond<OpenAppPageButtonResponder>(Clickable(dialog.gameObject, "UpdateButton", true));
        CloseButton(dialog, "UpdateCloseButton", true);
        return dialog;
    }

    private static ReactivationDialog ReactivationDialog()
    {
        ReactivationDialog dialog = NewDialog<ReactivationDialog>(null, "ReactivationDialog", "Dialogs.Reactivation.Title");
        dialog.CoinAmountText = Text(dialog.gameObject, "ReactivationCoins", "+{0}", true);
        dialog.CloseButton = Clickable(dialog.gameObject, "ReactivationCloseButton", true);
        return dialog;
    }

    /// <summary>Enjoying the game? Yes leads to the rate prompt (rate, later, no), no to the email prompt.</summary>
    private static QualityPromptDialog QualityPromptDialog(GameObject parent)
    {
        QualityPromptDialog quality = NewDialog<QualityPromptDialog>(parent, "QualityPromptDialog", "Dialogs.QualityPrompt.Question");
        quality.SatisfiedButton = Clickable(quality.gameObject, "EnjoyYesButton", true);
        quality.DissatisfiedButton = Clickable(quality.gameObject, "EnjoyNoButton", true);
        quality.CloseButton = Clickable(quality.gameObject, "QualityCloseButton", true);

        RatePromptDialog rate = NewDialog<RatePromptDialog>(parent, "RatePromptDialog", "Dialogs.RatePrompt.Message");
        rate.YesButton = Clickable(rate.gameObject, "RateYesButton", true);
        rate.LaterButton = Clickable(rate.gameObject, "RateLaterButton", true);
        rate.NoButton = Clickable(rate.gameObject, "RateNoButton", true);
        quality.SatisfiedDialog = rate;

        EmailPromptDialog email = NewDialog<EmailPromptDialog>(parent, "EmailPromptDialog", "Dialogs.EmailPrompt.Message");
        email.EmailButton = EmailUs(Clickable(email.gameObject, "EmailPromptSendButton", true));
        email.CloseButton = Clickable(email.gameObject, "EmailPromptCloseButton", true);
        quality.DissatisfiedDialog = email;
        return quality;
    }

    /// <summary>The button's click as a message to the target's object (the button's own when null).</summary>
    private static Button Redispatch(GameObject target, Button button, string message)
    {
        ButtonRedispatcher redispatcher = (target ?? button.gameObject).AddComponent<ButtonRedispatcher>();
        redispatcher.button = button;
        redispatcher.message = message;
        return button;
    }

    /// <summary>Mail to support with the localized subject and body; the version and install id are appended.</summary>
    private static Button EmailUs(Button button)
    {
        EmailUsButton email = Respond<EmailUsButton>(button);
        email.email = "support@example.com";
        email.subject = "Settings.Email.Subject";
        email.body = "Settings.Email.Body";
        return button;
    }

    /// <summary>
    /// The host's click: while a dialog is open its backing takes every touch outside the open dialogs
    /// (true then, as the touch landed); otherwise EngineHost.Click.
    /// </summary>
    public static bool Click(string name)
    {
        GameObject target = EngineHost.Find(name);
        Dialog own = target != null ? target.GetComponentInParent<Dialog>() : null;
        if (target != null && (own == null || !own.Active) && UnityEngine.Object.FindObjectsOfType<Dialog>().Any(d => d.Active))
        {
            Console.WriteLine("[host] '" + name + "' is behind an open dialog: its backing takes the touch");
            return true;
        }
        return EngineHost.Click(name);
    }

    static partial void DescribeDialogs(List<string> lines)
    {
        foreach (Device.NativeAlert.Alert alert in Device.NativeAlert.Shown.Where(a => a.Closed != null))
        {
            lines.Add("alert: " + alert.Title + ": " + alert.Message + " [" + alert.PositiveButton + " / " + alert.NegativeButton + "]");
        }
        foreach (SettingsMenuController menu in UnityEngine.Object.FindObjectsOfType<SettingsMenuController>())
        {
            SettingsMenuController.SettingsState pane = menu.StateMapping.FirstOrDefault(s => s.gameObject.activeSelf);
            lines.Add("settings: " + (pane != null ? pane.state.ToString() : "none") + " pane, sound " + (SoundSingleton.Instance.GetComponent<SoundManager>().Muted ? "muted" : "on")
                + ", haptics " + (HapticsManager.Instance.Muted ? "muted" : "on"));
        }
    }
}
