/*
 * Shows the current quest set in either the in-progress panel or the collected panel. It handles
 * the quest update event only while open and destroys its own GameObject once hidden.
 */
using UnityEngine;

public class DailyQuestsDialog : Dialog
{
	[SerializeField] private QuestInProgressStateController _inProgressState;
	[SerializeField] private QuestCompletedStateController _completedState;


	private void Awake()
	{
		DialogOpened += OnDialogOpened;
		DialogClosed += OnDialogClosed;
		DialogHidden += OnDialogHidden;
	}

	private void Start()
	{
		Show(false);
	}

	private void OnDialogOpened()
	{
		// Subscribed on open and removed on close, so a closed dialog no longer refreshes.
		DailyQuests.Instance.CurrentDailyQuestsUpdated += OnCurrentDailyQuestsUpdated;
		Refresh();
	}

	private void OnDialogClosed()
	{
		DailyQuests.Instance.CurrentDailyQuestsUpdated -= OnCurrentDailyQuestsUpdated;
	}

	private void OnDialogHidden()
	{
		DialogHidden -= OnDialogHidden;
		Destroy(gameObject);
	}

	private void OnCurrentDailyQuestsUpdated(object sender, System.EventArgs e)
	{
		Refresh();
	}

	private void Refresh()
	{
		// Marks the set seen on every refresh. That call returns early once the set is seen, so
		// the event it raises cannot make Refresh loop.
		DailyQuests.Instance.MarkCurrentQuestsSeen();
		// Needs CurrentQuests to be non-null.
		var questCollected = DailyQuests.Instance.CurrentQuests.Collected;
		_inProgressState.gameObject.SetActive(!questCollected);
		_completedState.gameObject.SetActive(questCollected);
		if ( !questCollected )
		{
			_inProgressState.UpdateQuestSet(DailyQuests.Instance.CurrentQuests);
		}
		else
		{
			_completedState.UpdateQuestSet(DailyQuests.Instance.CurrentQuests);
		}
	}
}
