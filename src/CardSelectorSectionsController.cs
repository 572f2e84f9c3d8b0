/*
 * Slides stacked card selector panels so each section tab opens its panel. A tab click calls
 * ShowPanel, which stops running slides and starts one coroutine per panel: panels up to the
 * chosen index move to their open height, later ones to closed, and only the chosen one ends
 * active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardSelectorSectionsController : MonoBehaviour
{
    public CardSelectorPanel[] Panels;
    public AnimationCurve SwitchEase;
    public float SwitchTime = 0.3f;

    void Start()
    {
        // Each section tab (the tab buttons below this object, in panel order) opens its panel.
        CardSelectorTabButton[] tabs = GetComponentsInChildren<CardSelectorTabButton>(true);
        for (int i = 0; i < Panels.Length && i < tabs.Length; ++i)
        {
            // Each handler keeps its own index, so the third tab calls ShowPanel(2).
            tabs[i].ButtonClicked += new SectionButtonHandler { Parent = this, Index = i }.OnButtonClicked;
        }
    }

    void OnScreenTransitionInFinished()
    {
        ShowPanel(0);
    }

    public void ShowPanel(int index)
    {
        // Stopping earlier slides keeps two coroutines from moving one panel; panels stay inactive
        // until their new slide ends.
        StopAllCoroutines();
        for (int i = 0; i < Panels.Length; ++i)
        {
            Panels[i].IsActive = false;
            StartCoroutine(MovePanel(i, (i <= index) ? Panels[i].OpenY : Panels[i].ClosedY, i == index));
        }
    }

    private IEnumerator MovePanel(int index, float finalY, bool activeOnFinish)
    {
        float startY = Panels[index].transform.position.y;
        // A panel already at its target skips the animation but still takes its final active
        // state.
        if (finalY == startY)
        {
            Panels[index].IsActive = activeOnFinish;
            yield break;
        }

        float seconds = 0;
        while (seconds < SwitchTime)
        {
            Panels[index].transform.SetY(Mathf.Lerp(startY, finalY, SwitchEase.Evaluate(seconds / SwitchTime)), false);
            yield return 0;
            seconds += Time.deltaTime;
        }
        // Snaps to the exact target, since the last eased step runs with seconds below SwitchTime.
        Panels[index].transform.SetY(finalY, false);
        Panels[index].IsActive = activeOnFinish;
    }

    private class SectionButtonHandler
    {
        public CardSelectorSectionsController Parent { get; set; }
        public int Index { get; set; }

        public void OnButtonClicked()
        {
            Parent.ShowPanel(Index);
        }
    }
}
