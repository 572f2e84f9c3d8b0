/*
 * Drives one reel's spin: Spin picks a random loop count and the sequence of ranks, then the
 * playSpinAnimation coroutine plays a start clip, a looping spin clip and a stop clip. While the
 * loop clip runs, LateUpdate moves ranks across the Shrinker, Grower and optional Teaser cards at
 * each loop boundary, and hands over to the stop clip once the final rank is on the Grower. Spin
 * must run first, because it fills cardsToShow and primerCard, which the coroutine and LateUpdate
 * read; SpinCompleted fires after the stop sound starts.
 */
using UnityEngine;
using System.Collections;
using System;
using ZenteNix.Haptics;

public class ReelAnimationController:MonoBehaviour {
	
	public int _reelNumber;
	
	public CardManager Shrinker, Grower;

	public CardManager Teaser;

    public ReelUnavailableDisplayController UnavailableDisplay;
	
	public ReelConfigVO reelConfig;
	
	public AudioClip stopSound;
	public AudioClip jokerStopSound;
	public AudioClip spinSound;
	
	public float SpinSoundDelay = 0.1f;
	
	public event EventHandler SpinCompleted = delegate { };
	
	private int playCount;
	private bool isLooping;
	private CardRank primerCard;
	private CardRank[] cardsToShow;
	private int numLoopSpins;
	
	public void Spin(int stopIndex, CardRank finalRank, System.Random rng) {
		Shrinker.gameObject.SetActive(true);
		Grower.gameObject.SetActive(true);
		if (Teaser != null) {
			Teaser.gameObject.SetActive(true);
		}
		
		// Calculate how many loops will play.
		float t = (float)rng.NextDouble();
		// Later reels get longer spins: stopIndex 4 gets the full maxSpinTime, and each lower
		// index loses one timeInBetweenStops. spinTime lies between spinTimeVarianceFactor*maxTime
		// and maxTime; e.g. maxTime 3, factor 0.5 and t 0.4 give 1.5+0.6=2.1, and a 0.5 s clip
		// then gives ceil(4.2)=5 loops.
		float maxTime = reelConfig.maxSpinTime - (4-stopIndex)*reelConfig.timeInBetweenStops;
		float spinTime = reelConfig.spinTimeVarianceFactor*maxTime + (1 - reelConfig.spinTimeVarianceFactor)*maxTime*t;
		int loopSpins = Mathf.CeilToInt(spinTime/GetComponent<Animation>().clip.length);
		loopSpins = Mathf.Max(loopSpins, 1);
		
		// Configure the cards that will be shown.
		cardsToShow = new CardRank[loopSpins+1];
		for (int i = 0; i < loopSpins - 1; i++) {
			cardsToShow[i] = reelConfig.PickNewRank(rng);
		}
		cardsToShow[loopSpins-1] = finalRank;
		cardsToShow[loopSpins] = reelConfig.PickNewRank(rng);
		primerCard = reelConfig.PickNewRank(rng);
		
		StartCoroutine(playSpinAnimation(cardsToShow));
	}
	
	public void SetCardTypeImmediate(CardRank rank, bool used) {
		transform.rotation = Quaternion.identity;
		Shrinker.SetCardType(rank, (CardSuit)_reelNumber);
		Shrinker.SetUsedState(used);
		Grower.SetCardType(rank, (CardSuit)_reelNumber);
		Grower.SetUsedState(used);
        UnavailableDisplay.SetUsedState(used);
	}
	
	void LateUpdate() {
		// Update the textures depending on current time in the animation.
		if (isLooping) {
			AnimationState spinAnimation = GetComponent<Animation>()["ReelSpinAnimation"];
			int animationLoops = (int)(spinAnimation.time/spinAnimation.length);
			// A while rather than an if, so several loop boundaries crossed in one slow frame are
			// all applied in order; each pass moves the previous rank (or the primer on the first
			// pass) onto the Shrinker, the current rank onto the Grower and the next rank onto the
			// Teaser.
			while(animationLoops >= playCount && isLooping) {
				if (playCount > 0) {
					Shrinker.SetCardType(cardsToShow[playCount-1], (CardSuit)_reelNumber);
				} else {
					Shrinker.SetCardType(primerCard, (CardSuit)_reelNumber);
				}
				Shrinker.SetUsedState(false);
				
				Grower.SetCardType(cardsToShow[playCount], (CardSuit)_reelNumber);
				Grower.SetUsedState(false);
				
				if (Teaser != null) {
					Teaser.SetCardType(cardsToShow[playCount+1], (CardSuit)_reelNumber);
					Teaser.SetUsedState(false);
				}
				
				playCount++;
				if (playCount == numLoopSpins) {
					isLooping = false;
					// Snap the spin clip back to the loop boundary and start the stop clip at the
					// overshoot, so the hand-off keeps the time already elapsed in this frame.
					float newTime = animationLoops * spinAnimation.length;
					float diff = spinAnimation.time - newTime;
					spinAnimation.time = newTime;
					
					GetComponent<Animation>().Sample();
					GetComponent<Animation>().Play("ReelSpinStop");
					GetComponent<Animation>()["ReelSpinStop"].time = diff;
					GetComponent<Animation>().Sample();
				}
			}
		}
	}
	
	IEnumerator playSpinAnimation(CardRank[] cardsToShow) {
		ResetCardColor(Teaser);
		
		if (Teaser != null) {
			Teaser.SetCardType(primerCard, (CardSuit)_reelNumber);
		}
        StartCoroutine(UnavailableDisplay.MakeAvailable());

        GetComponent<Animation>().Play("ReelSpinStart");
		yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>()));
		
		HapticsManager.Instance.PlayEffect("reel-spin", -1);
		StartCoroutine(PlaySpinSound());

		ResetCardColor(Shrinker);
		ResetCardColor(Grower);
		

		// Equals loopSpins from Spin, so LateUpdate ends the loop right after the Grower has shown
		// the final rank.
		numLoopSpins = cardsToShow.Length - 1;
		GetComponent<Animation>().Play("ReelSpinAnimation");
		GetComponent<Animation>()["ReelSpinAnimation"].wrapMode = WrapMode.Loop;
		playCount = 0;
		isLooping = true;
		
		// LateUpdate clears isLooping; until then this coroutine only yields each frame.
		while (isLooping == true) {
			yield return 0;
		}

		yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>()));

		HapticsManager.Instance.PlayEffect("reel-stop", -1);
		
		// Length-2 holds the final rank, so a SuperWild result gets the joker stop sound.
		if (cardsToShow[cardsToShow.Length - 2] != CardRank.SuperWild) {
			GetComponent<AudioSource>().clip = stopSound;
		} else {
			GetComponent<AudioSource>().clip = jokerStopSound;
		}
		
		GetComponent<AudioSource>().loop = false;
		GetComponent<AudioSource>().Play();
		
		SpinCompleted(this, EventArgs.Empty);
		
		yield break;
	}
	
	private IEnumerator PlaySpinSound() {
		yield return new WaitForSeconds(SpinSoundDelay);
		
		if (spinSound != null) {
			GetComponent<AudioSource>().clip = spinSound;
			GetComponent<AudioSource>().Play();
		}
	}
	
	void OnHighlight() {
        Grower.BroadcastMessage("OnHighlight", SendMessageOptions.DontRequireReceiver);
        Shrinker.BroadcastMessage("OnHighlight", SendMessageOptions.DontRequireReceiver);

        if (Teaser != null) {
			Teaser.BroadcastMessage("OnHighlight", SendMessageOptions.DontRequireReceiver);
		}
	}

	void ResetCardColor(CardManager card) {
        if (card != null) {
            card.SetUsedState(false);
        }
	}
	
}
