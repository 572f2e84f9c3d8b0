/*
 * Shows a countdown to one day after the quest set's date, refreshed every half second and held at
 * zero once that moment has passed. UpdateQuestSet stores the set and restarts the countdown only
 * while the object is active, and OnEnable restarts it from the stored set.
 */
using System;
using System.Collections;
using UnityEngine;

public class QuestCompletedStateController : MonoBehaviour
{
    [SerializeField]
    private TextFormatter _timeLeft;
    private DailyQuests.QuestSet _lastQuestSet;

    public void UpdateQuestSet(DailyQuests.QuestSet questSet)
    {
        this._lastQuestSet = questSet;
        if (!this.gameObject.activeInHierarchy)
            return;
        this.StopAllCoroutines();
        this.StartCoroutine(this.Tick(questSet.Date));
    }

    private IEnumerator Tick(DateTime startDate)
    {
        WaitForSeconds wait = new WaitForSeconds(0.5f);
        TimeSpan timeLeft;
        do
        {
            timeLeft = startDate.AddDays(1.0) - DateTime.Now;
            if (timeLeft.Ticks > 0L)
                this._timeLeft.SetTextByParams((object) timeLeft.Hours, (object) timeLeft.Minutes, (object) timeLeft.Seconds);
            else
                this._timeLeft.SetTextByParams((object) 0, (object) 0, (object) 0);
            // The loop ends after the first tick that finds no time left, so 0:0:0 remains shown.
            yield return (object) wait;
        }
        while (timeLeft.Ticks > 0L);
    }

    private void OnEnable()
    {
        if (this._lastQuestSet == null)
            return;
        this.StartCoroutine(this.Tick(this._lastQuestSet.Date));
    }
}
