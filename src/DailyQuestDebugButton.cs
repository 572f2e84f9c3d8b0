/*
 * A debug control that, when clicked, either completes every current daily quest or replaces the
 * set with newly generated quests, depending on its type.
 */
using UnityEngine;

public class DailyQuestDebugButton : MonoBehaviour
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private DebugType _type;

    public enum DebugType
    {
        CompleteAll,
        Reset
    }

    private void Start()
    {
        if (_button != null)
        {
            _button.ButtonClicked += OnButtonClicked;
        }
    }

    private void OnButtonClicked()
    {
        DailyQuests dq = DailyQuests.Instance;
        DailyQuests.QuestSet qs = dq.CurrentQuests;

        switch (_type)
        {
            case DebugType.CompleteAll:
                foreach (var quest in qs.Quests)
                {
                    // Reports exactly the remaining amount; for example, an objective of 10 with
                    // progress 4 reports 6.
                    dq.ReportProgress(quest.Type, dq.GetObjectiveAmount(quest) - quest.CurrentProgress);
                }
                break;
            case DebugType.Reset:
                dq.GenerateNewQuests();
                break;
        }
    }
}
