/*
 * Fills one quest row with localized text, a progress count and a progress bar, and plays a
 * one-time completion animation. The text key comes from the quest type, and the displayed
 * progress is capped at the objective. The animation runs only for a complete, not-yet-seen quest
 * that is the first such quest in the current set, and only while the row is active. Afterwards
 * the quest is marked seen, so the next unseen complete quest can animate on a later update.
 */
using ZenteNix.Localization;
using ZenteNix.Unity.Animation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestDialogSlotController : MonoBehaviour
{
    [SerializeField]
    private TextLocalizer _questText;
    [SerializeField]
    private TextLocalizer _questProgress;
    [SerializeField]
    private GameObject _completedCheckmark;
    [SerializeField]
    private AnimationClip _completeAnim;
    [SerializeField]
    private Dialog _parentDialog;
    [SerializeField]
    private DailyQuestProgressBar _progressBar;
    [SerializeField]
    private string _questTextKeyFormat = "Dialogs.DailyQuest.Quests.{0}";

    public void UpdateQuest(DailyQuests.Quest quest)
    {
        DailyQuests instance = DailyQuests.Instance;
        this._questText.Key = string.Format(this._questTextKeyFormat, (object) quest.Type);
        int objectiveAmount = instance.GetObjectiveAmount(quest);
        this._questText.SetReplacements((object) objectiveAmount);
        this._questProgress.SetReplacements((object) Math.Min(quest.CurrentProgress, objectiveAmount), (object) objectiveAmount);
        // The fraction is clamped to 0–1: with progress 7 and objective 5 the bar shows full while
        // the text reads 5/5.
        this._progressBar.Progress = Mathf.Clamp01((float) quest.CurrentProgress / (float) objectiveAmount);
        bool flag = instance.IsQuestComplete(quest);
        // The checkmark appears at once only for quests already seen complete; for others
        // AnimateComplete turns it on.
        this._completedCheckmark.SetActive(flag && quest.SeenComplete);
        if (!flag || quest.SeenComplete || !(((IEnumerable<DailyQuests.Quest>) instance.CurrentQuests.Quests).First<DailyQuests.Quest>((Func<DailyQuests.Quest, bool>) (x => !x.SeenComplete && instance.IsQuestComplete(x))) == quest) || !this.gameObject.activeInHierarchy)
            return;
        this.StartCoroutine(this.AnimateComplete(quest));
    }

    private IEnumerator AnimateComplete(DailyQuests.Quest quest)
    {
        // Waits for the parent dialog's current animation to finish, so the completion plays after
        // the dialog has shown.
        yield return (object) this.StartCoroutine(CustomYields.WaitForAnimation(this._parentDialog.GetComponent<Animation>()));
        this._completedCheckmark.SetActive(true);
        this.GetComponent<Animation>().PlayClip(this._completeAnim, PlayMode.StopSameLayer);
        yield return (object) this.StartCoroutine(CustomYields.WaitForAnimation(this.GetComponent<Animation>(), this._completeAnim.name));
        DailyQuests.Instance.MarkQuestCompleteSeen(quest);
    }
}
