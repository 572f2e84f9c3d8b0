/*
 * Runs the pattern-complete feedback: it writes the won amount into its formatters, queues an
 * optional popup whose animation depends on hot mode, and spews coins card by card. Spin stays
 * blocked until SpewCoins sets Complete, which waits for both the multiplier reveal and the queued
 * popup to end. AddMultipliers reveals multipliers on unused board cards outward from the centre,
 * and multipliersFinished is the flag the two coroutines share.
 */
using System.Linq;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PatternFeedback : InGameFeedback {
	public float SpewIntervalSeconds;
	public float DooberAutoCollectTime;
	public float MultiplierRevealDuration;
	public GameObject QueuableFeedback;
	public TextFormatter[] AmountFormatters;
	public GameObject EffectPrefab;
	public AnimationClip HotModeAnimation;
	public AnimationClip NonHotModeAnimation;

	/// <summary>
	/// False only while a hot-mode multiplier reveal is still pending; SpewCoins polls it.
	/// </summary>
	bool multipliersFinished;

	public override bool BlocksSpin {
		get {
			return true;
		}
	}
	public override void ShowFeedback ()
	{
		base.ShowFeedback ();
		if (AmountFormatters != null) {
			foreach (var formatter in AmountFormatters) {
				formatter.SetTextByParams(new object[] {(Data as PatternInGameFeedbackData).Amount});
			}
		}

        var activateHotMode = (Data as PatternInGameFeedbackData).ActivateHotMode;
        // Without hot mode no multipliers are revealed, so the flag starts true and SpewCoins does
        // not wait for AddMultipliers.
        multipliersFinished = !activateHotMode;

        if (QueuableFeedback != null)
        {
            QueuableFeedback.GetComponent<Animation>().clip = activateHotMode ? HotModeAnimation : NonHotModeAnimation;
			// When the coordinator does not take the popup, it is hidden and coins spew at once;
			// when it does, coin spewing is not started here.
			if(!PopupCoordinator.AddFeedback(FeedbackType.Pattern, QueuableFeedback)) {
				QueuableFeedback.SetActive(false);
                StartCoroutine(SpewCoins());
			}
        }
        else {
            StartCoroutine(SpewCoins());
        }
	}

	public override void HideFeedback (bool immedate = false)
	{
		// Stops coin spewing and the multiplier reveal before the object is destroyed.
		StopAllCoroutines();
		// Instantly nuke object
		Destroy(gameObject);

		base.HideFeedback (immedate);
	}

	public IEnumerator DanceCards() {
		var patternData = Data as PatternInGameFeedbackData;
		foreach(var card in patternData.Cards.ComponentsIn<BoardCardManager>()) {
			card.Dance();
		}
		yield break;
	}

	public IEnumerator SpewCoins() {
        DooberManagerSingleton.Instance.GetComponent<DooberManager>().MuteDoobers();
        DooberManagerSingleton.Instance.GetComponent<DooberManager>().CollectDoobers(false);

		var patternData = Data as PatternInGameFeedbackData;
        int totalCards = patternData.Cards.Count();

        int doobersPerCard = 1;
        int remainingCoins = patternData.Amount;
        // Coins are split evenly, rounded up, with the last cards taking what is left: 10 coins
        // over 3 cards gives 4, 4 and 2, and any later card gets 0.
        int coinsPerCard = (int)Mathf.Ceil((float)remainingCoins / (float)totalCards);

        foreach (var card in patternData.Cards) {
            card.SendMessage("OnHighlight", SendMessageOptions.DontRequireReceiver);

            LaunchDoobersLight(card, doobersPerCard, Mathf.Max(0, Mathf.Min(coinsPerCard, remainingCoins)), DooberAutoCollectTime, null);
            remainingCoins -= coinsPerCard;
            yield return new WaitForSeconds(SpewIntervalSeconds);
        }
            

        // Waits frame by frame until multipliers finish and the queued popup has deactivated
        // itself.
        while (!multipliersFinished || (QueuableFeedback != null && QueuableFeedback.activeSelf)) {
            yield return 0;
        }

        Complete = true;
        yield break;
    }

    public IEnumerator AddMultipliers() {
        var shell1 = new RowColumn[] {
                new RowColumn(2,2)
        }; 
        var shell2 = new RowColumn[] {
                new RowColumn(1,1), new RowColumn(1,2), new RowColumn(1,3),
                new RowColumn(2,1), new RowColumn(2,3),
                new RowColumn(3,1), new RowColumn(3,2), new RowColumn(3,3)
        }; 
        var shell3 = new RowColumn[] {
            new RowColumn(0,0), new RowColumn(0,1), new RowColumn(0,2), new RowColumn(0,3), new RowColumn(0,4),
            new RowColumn(1,0), new RowColumn(1,4),
            new RowColumn(2,0), new RowColumn(2,4),
            new RowColumn(3,0), new RowColumn(3,4),
            new RowColumn(4,0), new RowColumn(4,1), new RowColumn(4,2), new RowColumn(4,3), new RowColumn(4,4)
        };
        var rng = new System.Random();
        // Reveal order on the 5x5 board: centre first, then the inner ring shuffled, then the
        // outer ring shuffled; cards already used are dropped.
        var revealOrder = shell1.Concat(shell2.RandomizeArray(rng)).Concat(shell3.RandomizeArray(rng));
		revealOrder = revealOrder.Where(x => !StateManager.board.GetCardStateAt(x).Used);

		var cards = StateManager.board.CardObjects(revealOrder).ComponentsIn<BoardCardManager>().ToList();

		// Timing logic - each card will reveal in a given period of time
		if (cards.Count > 0) {
			// Spreads the whole reveal over MultiplierRevealDuration, so 2 seconds over 20 cards
			// waits 0.1 seconds between cards.
			var interval = MultiplierRevealDuration / cards.Count;
			foreach(var card in cards) {
				card.AnimateMultiplier(2);
				yield return new WaitForSeconds(interval);
			}
		}

        multipliersFinished = true;
        yield break;
    }

	public IEnumerator ShowEffect() {
		var prefab = GameObjectUtils.InstantiateChild(EffectPrefab, null);
		StateManager.PatternCompleteEffect = prefab;

		yield break;
	}
}
