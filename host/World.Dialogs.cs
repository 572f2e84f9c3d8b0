using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenteNix.Haptics;
using ZenteNix.Localization;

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
        Respond<OpenAppPageButtonResponder>(ClickablePrefab("ReviewButton", rating.LeaveAReviewDialog.transform));
        CloseButton(rating.LeaveAReviewDialog, "ReviewCloseButton");

        SettingsMenu(root, Clickable(root, "SettingsButton"));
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
        Redispatch(menu, ClickablePrefab("ConnectButton", top.transform), "TransitionConnect").gameObject.AddComponent<PlatformActiveController>().GooglePlay = true;
        Redispatch(menu, ClickablePrefab("HowToButton", top.transform), "TransitionHow");
        Redispatch(menu, ClickablePrefab("ConnectBackButton", connect.transform), "TransitionTop");
        Redispatch(menu, ClickablePrefab("HowToBackButton", howTo.transform), "TransitionTop");
        Anim(howTo, Clip("HowTo")).gameObject.AddComponent<SettingsHowToController>();

        Button sound = ClickablePrefab("SoundButton", top.transform);
        MuteButtonController mute = sound.gameObject.AddComponent<MuteButtonController>();
        Anim(sound.gameObject, mute.TurnOnAnimation = Clip("SoundOn"), mute.TurnOffAnimation = Clip("SoundOff"));
        mute.ToggleButton = sound;
        mute.ToggleOnTaxonomy = new[] { "settings", "sound_on" };
        mute.ToggleOffTaxonomy = new[] { "settings", "sound_off" };
        Button haptics = ClickablePrefab("HapticsButton", top.transform);
        HapticsMuteButtonController hapticsMute = haptics.gameObject.AddComponent<HapticsMuteButtonController>();
        Anim(haptics.gameObject, hapticsMute.TurnOnAnimation = Clip("HapticsOn"), hapticsMute.TurnOffAnimation = Clip("HapticsOff"));
        hapticsMute.ToggleButton = haptics;
        hapticsMute.ToggleOnTaxonomy = new[] { "settings", "haptics_on" };
        hapticsMute.ToggleOffTaxonomy = new[] { "settings", "haptics_off" };
        EmailUs(ClickablePrefab("EmailUsButton", top.transform));
        RestorePurchasesButton(top);
        Redispatch(null, ClickablePrefab("PrivacyButton", top.transform), "OpenUrl").gameObject.AddComponent<DispatchUrl>().Url = "https://example.com/privacy";
        GameObject version = Part(top, "VersionText", typeof(TextMesh), typeof(VersionText));
        version.GetComponent<VersionText>().Text = version.GetComponent<TextMesh>();
        CloseButton(dialog, "SettingsCloseButton");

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
        input.TextButton = ClickablePrefab("AgeButton", input.transform);
        input.TextButton.gameObject.AddComponent<TextMesh>().text = "0";
        input.Text = input.TextButton.gameObject.AddComponent<TextFormatter>();
        input.ConfirmButton = ClickablePrefab("AgeConfirmButton", input.transform);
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
        Respond<OpenAppPageButtonResponder>(ClickablePrefab("UpdateButton", dialog.transform));
        CloseButton(dialog, "UpdateCloseButton");
        return dialog;
    }

    private static ReactivationDialog ReactivationDialog()
    {
        ReactivationDialog dialog = NewDialog<ReactivationDialog>(null, "ReactivationDialog", "Dialogs.Reactivation.Title");
        dialog.CoinAmountText = Part(dialog.gameObject, "ReactivationCoins", typeof(TextMesh), typeof(TextFormatter)).GetComponent<TextFormatter>();
        dialog.CoinAmountText.Format = "+{0}";
        dialog.CloseButton = ClickablePrefab("ReactivationCloseButton", dialog.transform);
        return dialog;
    }

    /// <summary>Enjoying the game? Yes leads to the rate prompt (rate, later, no), no to the email prompt.</summary>
    private static QualityPromptDialog QualityPromptDialog(GameObject parent)
    {
        QualityPromptDialog quality = NewDialog<QualityPromptDialog>(parent, "QualityPromptDialog", "Dialogs.QualityPrompt.Question");
        quality.SatisfiedButton = ClickablePrefab("EnjoyYesButton", quality.transform);
        quality.DissatisfiedButton = ClickablePrefab("EnjoyNoButton", quality.transform);
        quality.CloseButton = ClickablePrefab("QualityCloseButton", quality.transform);

        RatePromptDialog rate = NewDialog<RatePromptDialog>(parent, "RatePromptDialog", "Dialogs.RatePrompt.Message");
        rate.YesButton = ClickablePrefab("RateYesButton", rate.transform);
        rate.LaterButton = ClickablePrefab("RateLaterButton", rate.transform);
        rate.NoButton = ClickablePrefab("RateNoButton", rate.transform);
        quality.SatisfiedDialog = rate;

        EmailPromptDialog email = NewDialog<EmailPromptDialog>(parent, "EmailPromptDialog", "Dialogs.EmailPrompt.Message");
        email.EmailButton = EmailUs(ClickablePrefab("EmailPromptSendButton", email.transform));
        email.CloseButton = ClickablePrefab("EmailPromptCloseButton", email.transform);
        quality.DissatisfiedDialog = email;
        return quality;
    }

    /// <summary>
    /// A dialog that opens when enabled and turns itself off once hidden: a prefab (parent null) or an
    /// inactive scene object; with a key, its first text line is localized.
    /// </summary>
    private static T NewDialog<T>(GameObject parent, string name, string textKey) where T : Dialog
    {
        GameObject obj = parent == null ? EngineHost.NewPrefab(name, null) : Child(parent, name);
        obj.SetActive(parent == null);
        T dialog = obj.AddComponent<T>();
        dialog.showOnEnable = true;
        dialog.disableOnHide = true;
        if (textKey != null)
        {
            Localized(obj, name + "Text", textKey, true);
        }
        return dialog;
    }

    /// <summary>A part of a dialog or menu (under an inactive or prefab root: woken with it).</summary>
    private static GameObject Part(GameObject parent, string name, params Type[] components)
    {
        return EngineHost.NewPrefab(name, parent.transform, components);
    }

    private static T Respond<T>(Button button) where T : ButtonResponder
    {
        T responder = button.gameObject.AddComponent<T>();
        responder.button = button;
        return responder;
    }

    private static void CloseButton(Dialog dialog, string name)
    {
        Respond<CloseDialogButtonResponder>(ClickablePrefab(name, dialog.transform)).Dialog = dialog;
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
