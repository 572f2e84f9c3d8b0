/*
 * Runs the daily quest nav button and its part in the post-game award flow. While enabled, it
 * registers as an award step with the card collection and, when a button is set, refreshes its
 * look whenever the current quests change. The look switches between a countdown state while the
 * quest set is incomplete and a plain state otherwise, and it pulses when a quest is complete but
 * not yet seen as complete. The award step shows the quest dialog in that same case and reports
 * done when the dialog hides.
 */
using System;
using System.Collections;
using System.Linq;

using UnityEngine;
using ZenteNix.Localization;

public class DailyQuestNavButton : MonoBehaviour, IPostGameAwardStep
{
    public event EventHandler PostGameAwardStepComplete = delegate { };

    [SerializeField]
    private CardSelectorTabButton _button;
    [SerializeField]
    private Dialog _dialog;
    [SerializeField]
    private GameObject _dialogParent;

    [SerializeField]
    private DailyQuestsNavButtonState _timerState;
    [SerializeField]
    private DailyQuestsNavButtonState _noTimerState;

    [SerializeField]
    private TextLocalizer _timer;

    [SerializeField]
    private SwipableCardCollection _cardCollection;

    private Dialog _spawnedDialog;

    public void BeginPostGameAwardStep( bool hadAwards )
    {
        DailyQuests dq = DailyQuests.Instance;
        DailyQuests.QuestSet questSet = dq.CurrentQuests;
        bool shouldShowDialog = questSet != null && questSet.Quests.Any( x => !x.SeenComplete && dq.IsQuestComplete( x ) );

        if( shouldShowDialog )
        {
            // Completion waits for the dialog to hide, so the award flow holds until the player
            // closes it.
            _spawnedDialog = _dialog.InstantiateChild( _dialogParent );
            _spawnedDialog.DialogHidden += OnPostGameAwardFlowComplete;
        }
        else
        {
            PostGameAwardStepComplete(this, EventArgs.Empty);
        }
    }

    private void OnPostGameAwardFlowComplete()
    {
        // Unsubscribing first means this handler runs only once for each spawned dialog.
        _spawnedDialog.DialogHidden -= OnPostGameAwardFlowComplete;
        PostGameAwardStepComplete(this, EventArgs.Empty);
    }

    private void OnEnable()
    {
        _cardCollection.RegisterPostGameAwardStep( this );

        if( _button != null )
        {
            _button.ButtonClicked += OnNavButtonClicked;
            // The quest update subscription sits inside the button check, so without a button the
            // state is never refreshed.
            DailyQuests.Instance.CurrentDailyQuestsUpdated += OnCurrentDailyQuestsUpdated;
            _button.Selected = false;
            RefreshState();
        }
    }

    private void OnDisable()
    {
        _cardCollection.UnregisterPostGameAwardStep( this );

        if( _button != null )
        {
            _button.ButtonClicked -= OnNavButtonClicked;
            DailyQuests.Instance.CurrentDailyQuestsUpdated -= OnCurrentDailyQuestsUpdated;
        }
    }

    private void OnNavButtonClicked()
    {
        _dialog.InstantiateChild( _dialogParent );
    }

    private void RefreshState()
    {
        DailyQuests dq = DailyQuests.Instance;
        DailyQuests.QuestSet questSet = dq.CurrentQuests;
        bool timerShouldBeActive = questSet != null && !dq.IsQuestSetComplete( questSet );
        bool shouldPulse = questSet != null && questSet.Quests.Any( x => !x.SeenComplete && dq.IsQuestComplete( x ) );

        // Stopping the previous countdown first keeps repeated refreshes from stacking Tick
        // coroutines.
        _timerState.StopAllCoroutines();
        _timerState.gameObject.SetActive( timerShouldBeActive );
        _noTimerState.gameObject.SetActive( !timerShouldBeActive );

        // Coroutines can only start on an active object, so the countdown starts only when the
        // state is active in the hierarchy.
        if( timerShouldBeActive && _timerState.gameObject.activeInHierarchy )
        {
            _timerState.Pulsing = shouldPulse;
            _timerState.StartCoroutine( Tick( questSet.Date ) );
        }
        else if( !timerShouldBeActive && _noTimerState.gameObject.activeInHierarchy )
        {
            _noTimerState.Pulsing = shouldPulse;
        }
        // The badge shows when the set is complete but uncollected, or when the set hasn't been
        // seen; with no set it stays off.
        _button.NotificationActive = questSet != null && ((!dq.CurrentQuests.Collected && dq.IsQuestSetComplete( dq.CurrentQuests )) || !dq.CurrentQuests.Seen);
    }

    private void OnCurrentDailyQuestsUpdated(object sender, EventArgs e)
    {
        RefreshState();
    }

    private IEnumerator Tick( DateTime startDate )
    {
        WaitForSeconds wait = new WaitForSeconds( 0.5f );
        TimeSpan timeLeft;

        do
        {
            // The time left runs to one day after the set's date and is shown as hours and
            // minutes; for example, a set dated midnight checked at 17:30 shows 6 and 30. Once it
            // runs out, it shows 0 and 0 and the loop ends.
            timeLeft = startDate.AddDays( 1 ) - DateTime.Now;
            if( timeLeft.Ticks > 0L )
            {
                _timer.SetReplacements( timeLeft.Hours, timeLeft.Minutes );
            }
            else
            {
                _timer.SetReplacements( 0, 0 );
            }

            yield return wait;
        } while( timeLeft.Ticks > 0L );
    }
}
