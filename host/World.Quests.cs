/*
 * Wires the lobby's quest navigation: a selector under SectionTabs whose neighbours are the two
 * section tabs, and the daily and platform tab buttons. Each tab has a badge and an animated
 * state, and both tabs open their prefabs under one "Dialogs" child of the root. QuestsDialog
 * nests the in-progress and completed states under a States object, with a hidden Reward object
 * beside it. The in-progress state holds one slot per daily quest, the collect buttons and the
 * reward controller. The reward controller holds the states container and the dialog's close
 * button. Most references go into private fields named by strings through Set and Fields.
 * DescribeQuests turns the day's quests into one text line.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The lobby's quest button between the two section tabs (QuestNavButtonSelector shows the daily
/// quests' "DailyQuestsButton" or the Play Games quests' "PlatformQuestsButton"), the
/// DailyQuestsDialog prefab (three quest slots, prize, countdown, "CollectButton", the reward
/// sequence, the completed state, "QuestsCloseButton") and the CoinAwardDialog prefab a claimed
/// platform quest opens ("CollectCoinsButton"). The lobby's coin text receives the reward's doobers.
/// </summary>
public static partial class World
{
    private static void BuildQuestNav(GameObject root, SwipableCardCollection cards)
    {
        // Transform.Find returns null when the child is missing, so without "Coins" or
        // "SectionTabs" from BuildLobby these lines throw NullReferenceException.
        root.transform.Find("Coins").gameObject.AddComponent<GlobalCoinReceiver>();
        Transform tabs = root.transform.Find("SectionTabs");
        // This single parent receives both the daily quests dialog and the coin award dialog.
        GameObject dialogs = Child(root, "Dialogs");

        QuestNavButtonSelector selector = Child(tabs.gameObject, "QuestNav").AddComponent<QuestNavButtonSelector>();
        GameObject daily = QuestTab(selector.gameObject, "DailyQuestsButton");
        GameObject platform = QuestTab(selector.gameObject, "PlatformQuestsButton");
        // The neighbours are the CardsTab and FreeCoinsTab transforms found under SectionTabs by
        // name.
        Fields(selector, "_dailyQuestsNavButton", daily, "_platformQuestsNavButton", platform,
            "_leftNeighbor", tabs.Find("CardsTab"), "_rightNeighbor", tabs.Find("FreeCoinsTab"));

        // The daily button switches between a timer state and a "QuestsDone" state; the timer's
        // localized text is a child of the timer state.
        DailyQuestsNavButtonState timer = NavState(daily, "QuestTimer");
        // The tab button passed here is the CardSelectorTabButton that QuestTab added to the same
        // object.
        Fields(daily.AddComponent<DailyQuestNavButton>(), "_button", daily.GetComponent<CardSelectorTabButton>(), "_dialog", QuestsDialog(),
            "_dialogParent", dialogs, "_timerState", timer, "_noTimerState", NavState(daily, "QuestsDone"), "_cardCollection", cards,
            "_timer", Localized(timer.gameObject, "QuestTimerText", "Lobby.DailyQuests.Timer", false));

        PlatformQuestsNavButton platformButton = platform.AddComponent<PlatformQuestsNavButton>();
        platformButton.Button = platform.GetComponent<CardSelectorTabButton>();
        // The platform tab has one state object of the same shape as the daily ones, built by
        // NavState.
        Fields(platformButton, "_coinAwardDialog", CoinAwardDialogPrefab(), "_dialogParent", dialogs, "_buttonState", NavState(platform, "PlatformQuestsState"));
    }

    /// <summary>An inactive nav tab (the selector shows one) with its notification badge.</summary>
    private static GameObject QuestTab(GameObject parent, string name)
    {
        // For "DailyQuestsButton" the badge child is "DailyQuestsButtonBadge", and the click token
        // is the tab's own name.
        GameObject tab = Child(parent, name);
        tab.SetActive(false);
        tab.AddComponent<BoxCollider2D>();
        CardSelectorTabButton button = tab.AddComponent<CardSelectorTabButton>();
        button.ClickTrackToken = name;
        button.NotificationIcon = Child(tab, name + "Badge").AddComponent<NotificationIconController>();
        return tab;
    }

    private static DailyQuestsNavButtonState NavState(GameObject tab, string name)
    {
        GameObject state = Child(tab, name);
        Anim(state);
        // Each nav state gets an Animation and a "Pulse" clip.
        return Set(state.AddComponent<DailyQuestsNavButtonState>(), "_pulseClip", Clip("Pulse"));
    }

    /// <summary>The DailyQuestsDialog prefab; the reward controller sits beside the states it hides.</summary>
    private static DailyQuestsDialog QuestsDialog()
    {
        GameObject prefab = EngineHost.NewPrefab("DailyQuestsDialog", null);
        DailyQuestsDialog dialog = prefab.AddComponent<DailyQuestsDialog>();
        GameObject states = EngineHost.NewPrefab("States", prefab.transform);
        // The close button is made before the reward controller because the controller's
        // "_closeButton" field takes it.
        Button close = CloseButton(dialog, "QuestsCloseButton", true);

        GameObject reward = EngineHost.NewPrefab("Reward", prefab.transform, typeof(DailyQuestsRewardController));
        // Reward starts inactive and is a sibling of States, so it stays outside the container
        // handed to it as "_statesContainer".
        reward.SetActive(false);
        Anim(reward);
        GameObject chest = EngineHost.NewPrefab("Chest", reward.transform, typeof(DooberLauncher));
        // The doobers come from the Chest child's launcher, with the values 10 per second, 1
        // second of spew and 0.3 seconds of auto-collect passed as given.
        Fields(reward.GetComponent<DailyQuestsRewardController>(), "_introAnim", Clip("RewardIntro"), "_loopAnim", Clip("RewardLoop"),
            "_outroAnim", Clip("RewardOutro"), "_closeButton", close, "_coinCount", Localized(reward, "RewardCoins", "Dialogs.DailyQuest.Reward", true),
            "_statesContainer", states, "_doobersPerSecond", 10f, "_spewDuration", 1f, "_spewSource", chest, "_dooberAutoCollectTime", 0.3f);

        GameObject inProgress = EngineHost.NewPrefab("InProgress", states.transform, typeof(QuestInProgressStateController));
        // Slot names count from 1: with QUESTS_PER_DAY at 3 they are Quest1, Quest2 and Quest3.
        QuestDialogSlotController[] slots = Enumerable.Range(1, DailyQuests.QUESTS_PER_DAY).Select(i => QuestSlot(inProgress, "Quest" + i, dialog)).ToArray();
        Fields(inProgress.GetComponent<QuestInProgressStateController>(), "_prizeText", Localized(inProgress, "QuestPrize", "Dialogs.DailyQuest.Prize", true),
            "_slots", slots, "_timeLeft", Text(inProgress, "QuestsTimeLeft", "new quests in {0}:{1:00}:{2:00}", true),
            "_collectButton", Clickable(inProgress, "CollectButton", true),
            "_disabledCollectButton", EngineHost.NewPrefab("CollectButtonDisabled", inProgress.transform, typeof(Button)).GetComponent<Button>(),
            "_rewardController", reward.GetComponent<DailyQuestsRewardController>());

        GameObject completed = EngineHost.NewPrefab("Completed", states.transform, typeof(QuestCompletedStateController));
        // The completed state keeps only a countdown, in the same format as the in-progress one.
        Set(completed.GetComponent<QuestCompletedStateController>(), "_timeLeft", Text(completed, "QuestsDoneTimeLeft", "all collected, new quests in {0}:{1:00}:{2:00}", true));
        return Fields(dialog, "_inProgressState", inProgress.GetComponent<QuestInProgressStateController>(), "_completedState", completed.GetComponent<QuestCompletedStateController>());
    }

    private static QuestDialogSlotController QuestSlot(GameObject parent, string name, Dialog dialog)
    {
        // Each slot has a hidden "Done" checkmark, a progress bar with a mask child, and a
        // reference back to the dialog.
        GameObject slot = EngineHost.NewPrefab(name, parent.transform, typeof(QuestDialogSlotController));
        Anim(slot);
        GameObject check = EngineHost.NewPrefab(name + "Done", slot.transform);
        check.SetActive(false);
        GameObject bar = EngineHost.NewPrefab(name + "Bar", slot.transform, typeof(DailyQuestProgressBar));
        Set(bar.GetComponent<DailyQuestProgressBar>(), "_mask", EngineHost.NewPrefab(name + "BarMask", bar.transform, typeof(DailyQuestProgressBarMask)).GetComponent<DailyQuestProgressBarMask>());
        return Fields(slot.GetComponent<QuestDialogSlotController>(), "_questText", Localized(slot, name + "Text", null, true),
            "_questProgress", Localized(slot, name + "Progress", "Dialogs.DailyQuest.Progress", true), "_completedCheckmark", check,
            "_completeAnim", Clip("QuestComplete"), "_parentDialog", dialog, "_progressBar", bar.GetComponent<DailyQuestProgressBar>());
    }

    /// <summary>`show`: the day's quests (progress of requirement, done, seen) and whether the set was collected.</summary>
    private static void DescribeQuests(List<string> lines)
    {
        DailyQuests quests = DailyQuests.Instance;
        // Without an instance or a current quest set, no line is added.
        if (quests == null || quests.CurrentQuests == null)
        {
            return;
        }
        // Each quest shows as type and progress over objective, such as 2/3, followed by " done"
        // once complete, or " done, new" while SeenComplete is still false.
        lines.Add("daily quests " + quests.CurrentQuests.Date.ToString("yyyy-MM-dd") + (quests.CurrentQuests.Collected ? " (collected)" : "") + ": "
            + string.Join(", ", quests.CurrentQuests.Quests.Select(q => q.Type + " " + q.CurrentProgress + "/" + quests.GetObjectiveAmount(q)
                + (quests.IsQuestComplete(q) ? (q.SeenComplete ? " done" : " done, new") : ""))));
    }
}
