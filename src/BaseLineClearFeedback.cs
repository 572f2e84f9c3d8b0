/*
 * Plays the visual part of a line clear. It sets the score labels and offers the optional popup to
 * the coordinator. A coroutine then highlights the cleared card and steps outward along every
 * cleared line, one card per tick, launching coin doobers that split the cleared amount. When that
 * finishes, it waits for this object's audio to stop and invokes Complete. Show must run first,
 * because the coroutine reads Data and OriginatingFeedback, and Complete must already be assigned.
 * Subclasses change only the haptic effect name.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;
using System.Collections.Generic;
using ZenteNix.Haptics;

public class BaseLineClearFeedback : MonoBehaviour {
	
	public GameObject CardEffectPrefab;
	public TextFormatter CoinAmountPrefab;
	public GameObject QueuableFeedback;
	public BoardConfigVO BoardConfig;
	
	public TextFormatter[] ScoreTexts;
	
	// Timings
	public float HighlightDelay = .05f;
	public float ChainDooberDelay = .1f;
	
	public System.Action Complete { get; set; }
	public LineClearFeedback OriginatingFeedback { get; private set; }
	public LineClearInGameFeedbackData Data { get; private set; }
	
	private bool popupDisplayed = false;
	
	protected virtual string HapticEffectName { get { return string.Empty; } }
	
	public virtual void Show(LineClearFeedback originatingFeedback, LineClearInGameFeedbackData data) {
		this.OriginatingFeedback = originatingFeedback;
		this.Data = data;
		
		foreach(TextFormatter scoreText in ScoreTexts) {
			// The labels show the multiplied total, while each doober gets an unmultiplied share
			// and the multiplier as a separate argument.
			scoreText.SetTextByParams(data.amount * data.Multiplier);
		}
		
		if(QueuableFeedback != null && originatingFeedback.PopupCoordinator != null) {
			// The coordinator decides whether the popup is displayed; if it declines, or there is
			// no coordinator, the popup object is deactivated below.
			popupDisplayed = originatingFeedback.PopupCoordinator.AddFeedback(InGameFeedback.FeedbackType.LineClear, QueuableFeedback);
		} else {
			popupDisplayed = false;
		}
		
		if(QueuableFeedback != null && !popupDisplayed) {
			QueuableFeedback.SetActive(false);
		}
		
		StartCoroutine(HighlightSlots());
	}
	
	protected virtual void ShowCardEffect(GameObject card) {
		if(CardEffectPrefab != null) {
			GameObject obj = GameObjectUtils.InstantiateChild(CardEffectPrefab);
			obj.transform.position = card.transform.position;
		}
	}
	
	protected virtual void ShowCoinAmount() {
		if(CoinAmountPrefab != null) {
			TextFormatter label = GameObjectUtils.InstantiateChild<TextFormatter>(CoinAmountPrefab);
			label.transform.position = Data.clearedCard.transform.position;
			label.SetTextByParams(Data.amount);
		}
	}
	
	protected IEnumerator HighlightSlots() {
		
		int numActions = 0;
		// One doober per card on the cleared lines plus one for the cleared card itself. Example:
		// amount 100 with two lines of 3 cards gives 7 doobers and ceil(100/7) = 15 per doober.
		int numCrossLines = ICollectionExtensions.AOTSum(Data.clearedLines, line => line.NumCards) + 1;
		int totalScore = Data.amount;
		
		int amountPerDoober = (int)(Mathf.Ceil(totalScore/(float)numCrossLines));
		
		HapticsManager.Instance.PlayEffect(HapticEffectName);
		Data.clearedCard.SendMessage("OnUseHighlight");
		
		// The clamp stops later doobers from overshooting the total. With 15 per doober and 100
		// total, six launches take 90, the seventh gets 10, and any after that get 0 because
		// totalScore has gone negative.
		LaunchDoober(Data.clearedCard, Mathf.Max(0, Mathf.Min(amountPerDoober, totalScore)), (int)Data.Multiplier);
		ShowCardEffect(Data.clearedCard);
		
		ShowCoinAmount();
		totalScore -= amountPerDoober;
		
		bool finished;
		// Each pass waits HighlightDelay and then lights card index numActions in both directions
		// of every line. The loop stops after the first pass in which no line still has a card at
		// that index.
		do {
			finished = true;
			
			yield return new WaitForSeconds(HighlightDelay);
			
			foreach(ClearedLine line in Data.clearedLines) {
				
				if(numActions < line.firstDirection.Count) {
					finished = false;
					GameObject card = line.firstDirection[numActions];
					card.SendMessage("OnHighlight");
					
					LaunchDoober(card, Mathf.Max(0, Mathf.Min(amountPerDoober, totalScore)), (int)Data.Multiplier);
					totalScore -= amountPerDoober;
					
					ShowCardEffect(card);
				}
				
				if(numActions < line.secondDirection.Count) {
					finished = false;
					GameObject card = line.secondDirection[numActions];
					card.SendMessage("OnHighlight");
					
					LaunchDoober(card, Mathf.Max(0, Mathf.Min(amountPerDoober, totalScore)), (int)Data.Multiplier);
					totalScore -= amountPerDoober;
					
					ShowCardEffect(card);
				}
			}
			numActions++;
		} while(!finished);
		
		// This runs on its own coroutine, so completion waits on the audio, not on the doobers.
		StartCoroutine(OnQueuableFeedbackComplete());
	}
	
	protected void LaunchDoober(GameObject source, int coinAmount, int multiplier) {
		
		DooberManagerSingleton.Instance.GetComponent<DooberManager>().ClearTouches();
		// The chain runs on the persistent container, so it keeps going after this object is
		// destroyed, since coroutines stop with their GameObject.
		PersistentCoroutineContainer.Instance.Container.StartCoroutine(OriginatingFeedback.LaunchDooberChain(source, multiplier, coinAmount, ChainDooberDelay));
	}
	
	private IEnumerator OnQueuableFeedbackComplete() {
		// This is polled each frame. Without an AudioSource, Complete fires at once.
		while(GetComponent<AudioSource>() != null && GetComponent<AudioSource>().isPlaying) {
			yield return 0;
		}
		Complete();
	}
}
