/*
 * Represents one card on the board. It forwards every card-type, used-state, highlight, glow and
 * dance call to one of two sub-state objects, chosen by IsPattern. SetIsPattern should run before
 * the other calls, because each call reaches only the sub-state that is active at that moment;
 * switching later does not replay the card type into the other sub-state. The Used flag is kept
 * here and handed to the sub-state highlights, while multiplier controllers and mouse clicks are
 * handled directly.
 */
using UnityEngine;
using System;
using System.Collections;

public class BoardCardManager : MonoBehaviour 
{
    public BoardCardManagerSubState PatternState;
    public BoardCardManagerSubState NoPatternState;

    public MultiplierBurstController[] Multipliers;

    public CardMaskController MaskController;

    public Action<BoardCardManager> Clicked { get; set; }

    public bool IsPattern { get; private set; }

    public bool Used { get; set; }

    public int Column { get; set; }

    public int Row { get; set; }

    /// <summary>
    /// Pattern cards route to PatternState and all others to NoPatternState; neither is
    /// null-checked here.
    /// </summary>
    private BoardCardManagerSubState CurrentState
    {
        get
        {
            return IsPattern ? PatternState : NoPatternState;
        }
    }

    public BoardCardManager()
    {
        // A no-op default lets OnMouseDown invoke Clicked without a null check.
        Clicked = (_) => {};
        Used = false;
    }

    public void SetIsPattern(bool isPattern)
    {
        IsPattern = isPattern;

        if (PatternState != null)
        {
            PatternState.gameObject.SetActive(isPattern);
        }

        if (NoPatternState != null)
        {
            NoPatternState.gameObject.SetActive(!isPattern);
        }
    }

    public void SetCardType(CardRank rank, CardSuit suit)
    {
        CurrentState.SetCardType(rank, suit);
    }

    public void SetUsedState(bool used)
    {
        Used = used;
        CurrentState.SetUsedState(used);
    }

    public IEnumerator UseCard()
    {
        Used = true;
        // The sub-state's coroutine runs on this component, and the caller's yield finishes when
        // the use animation does.
        yield return StartCoroutine(CurrentState.UseCard());
    }

    public void OnHighlight()
    {
        CurrentState.OnHighlight(Used);
    }

    public void OnUseHighlight()
    {
        CurrentState.OnUseHighlight(Used);
    }

    public void StartGlow()
    {
        StartCoroutine(CurrentState.Glow());
    }

    public void StopGlow()
    {
        CurrentState.StopGlow();
    }

    public void Dance()
    {
        CurrentState.Dance();
    }

    public void SetMultiplier(int multiplier)
    {
        // Sets the value on every controller, active or not, and shows it at once without an
        // animated transition.
        if(Multipliers != null)
        {
            foreach (MultiplierBurstController multiplierBurstController in Multipliers)
            {
                multiplierBurstController.SetMultiplier(multiplier);
                multiplierBurstController.AnimateImmediately();
            }
        }
    }

    public void AnimateMultiplier(int multiplier)
    {
        if (Multipliers != null)
        {
            foreach (MultiplierBurstController multiplierBurstController in Multipliers)
            {
                // Only controllers active in the hierarchy animate; hidden ones keep their old
                // value.
                if(multiplierBurstController.gameObject.activeInHierarchy)
                {
                    multiplierBurstController.SetMultiplier(multiplier);
                    StartCoroutine(multiplierBurstController.AnimateMultiplierChange());
                }
            }
        }
    }

    void OnMouseDown()
    {
        Clicked(this);
    }
}
