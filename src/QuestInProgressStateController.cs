/*
 * Drives the in-progress daily-quest panel: reward text, quest rows, a countdown and the collect
 * button. UpdateQuestSet stores the set and refreshes at once only while active, and OnEnable
 * refreshes from the stored set, so a set delivered while hidden is applied when the panel shows.
 * The live collect button replaces the disabled one only when the set is complete, not yet
 * collected, and every quest has been seen complete. A click collects the set, credits the
 * returned coins, logs the economy stat and plays the reward sequence.
 */
using ZenteNix.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestInProgressStateController : MonoBehaviour
{
    [SerializeField]
    private TextLocalizer _prizeText;
    [SerializeField]
    private QuestDialogSlotController[] _slots;
    [SerializeField]
    private TextFormatter _timeLeft;
    [SerializeField]
    private Button _collectButton;
    [SerializeField]
    private Button _disabledCollectButton;
    [SerializeField]
    private DailyQuestsRewardController _rewardController;
    private DailyQuests.QuestSet _lastQuestSet;

    public void UpdateQuestSet(DailyQuests.QuestSet questSet)
    {
        this._lastQuestSet = questSet;
        if (!this.gameObject.activeInHierarchy)
            return;
        this.RefreshState();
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
            yield return (object) wait;
        }
        while (timeLeft.Ticks > 0L);
    }

    private void Awake()
    {
        this._collectButton.ButtonClicked += new Action(this.OnCollectButtonClicked);
    }

    private void OnEnable()
    {
        this.RefreshState();
    }

    private void RefreshState()
    {
        if (this._lastQuestSet == null)
            return;
        bool flag = DailyQuests.Instance.IsQuestSetComplete(this._lastQuestSet) && !this._lastQuestSet.Collected && ((IEnumerable<DailyQuests.Quest>) this._lastQuestSet.Quests).All<DailyQuests.Quest>((Func<DailyQuests.Quest, bool>) (x => x.SeenComplete));
        this._collectButton.gameObject.SetActive(flag);
        this._disabledCollectButton.gameObject.SetActive(!flag);
        this._prizeText.SetReplacements((object) DailyQuests.Instance.GetQuestSetReward(this._lastQuestSet));
        // Rows are paired with quests by index and the shorter array limits the loop: 4 quests and
        // 3 slots update three rows.
        for (int index = 0; index < this._lastQuestSet.Quests.Length && index < this._slots.Length; ++index)
            this._slots[index].UpdateQuest(this._lastQuestSet.Quests[index]);
        // Stopping first keeps repeated refreshes from running two countdowns; coroutines running
        // on the slot components are not affected.
        this.StopAllCoroutines();
        this.StartCoroutine(this.Tick(this._lastQuestSet.Date));
    }

    private void OnCollectButtonClicked()
    {
        DailyQuests.QuestSet currentQuests = DailyQuests.Instance.CurrentQuests;
        // Checked against DailyQuests.CurrentQuests, so a second click after collection does
        // nothing.
        if (!DailyQuests.Instance.IsQuestSetComplete(currentQuests) || currentQuests.Collected)
            return;
        this.GiveReward(DailyQuests.Instance.CollectCurrentQuests());
    }

    private void GiveReward(int numCoins)
    {
        PlayerSingleton.Instance.GetComponent<CoinPurse>().ModifyModelCoins(numCoins, false);
        Stats.Count((float) numCoins, CommonTaxonomy.ECONOMY, CommonTaxonomy.COINS_IN, "daily_quest");
        this._rewardController.gameObject.SetActive(true);
        // The reward object is activated before its coroutine starts, since Unity cannot start
        // coroutines on an inactive object.
        this._rewardController.StartCoroutine(this._rewardController.PlayRewardSequence(numCoins));
    }
}
