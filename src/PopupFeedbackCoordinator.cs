using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the big pop-up animations of line clears and patterns one at a time. A pop-up waits
/// inactive for its turn, is activated and its Animation played, and is deactivated when that ends.
/// A pop-up destroyed meanwhile (its feedback was hidden) is skipped.
/// </summary>
public class PopupFeedbackCoordinator : MonoBehaviour
{
    private class Entry
    {
        public InGameFeedback.FeedbackType Type;
        public GameObject Popup;
    }

    private Entry current;
    private List<Entry> waiting = new List<Entry>();

    /// <summary>
    /// False when this coordinator is not running or a pop-up of the same type is already waiting;
    /// the caller then hides the pop-up and goes on without it.
    /// </summary>
    public bool AddFeedback(InGameFeedback.FeedbackType type, GameObject queuablePopup)
    {
        if (queuablePopup == null || !enabled || !gameObject.activeInHierarchy || waiting.Exists(x => x.Type == type))
        {
            return false;
        }

        Entry entry = new Entry { Type = type, Popup = queuablePopup };
        if (current == null)
        {
            Begin(entry);
        }
        else
        {
            queuablePopup.SetActive(false);
            waiting.Add(entry);
        }
        return true;
    }

    void Update()
    {
        if (current != null)
        {
            if (current.Popup != null && IsPlaying(current.Popup))
            {
                return;
            }
            Finish(current);
            current = null;
        }

        while (current == null && waiting.Count > 0)
        {
            Entry next = waiting[0];
            waiting.RemoveAt(0);
            if (next.Popup != null)
            {
                Begin(next);
            }
        }
    }

    private void Begin(Entry entry)
    {
        current = entry;
        entry.Popup.SetActive(true);
        Animation anim = entry.Popup.GetComponent<Animation>();
        if (anim != null)
        {
            anim.Play();
        }
    }

    private static bool IsPlaying(GameObject popup)
    {
        Animation anim = popup.GetComponent<Animation>();
        return popup.activeSelf && anim != null && anim.isPlaying;
    }

    private static void Finish(Entry entry)
    {
        if (entry.Popup == null)
        {
            return;
        }
        entry.Popup.SetActive(false);
    }
}
