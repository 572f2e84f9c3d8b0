/*
 * Plays a single card match: it shows the coin score, moves to the card, plays its animation,
 * optionally waits for the card to be used and then sets Complete. Hiding stops that sequence and
 * destroys the object only after the animation ends. The parameterless FromAnimation methods read
 * all their input from Data to spawn coin doobers, particle effects and daub sounds.
 */
using System;
using System.Collections;
using UnityEngine;

using ZenteNix.Haptics;

[RequireComponent(typeof(Animation))]
public class SingleMatchFeedback : InGameFeedback {
	public ScoreSprite scoreSprite;
	public ScoreText[] scoreText;
	public GameObject fxPrefab;
	public AudioClip[] DaubSounds;

	public float coinSpawnDelay = 0.3f;
	public float dooberAutoCollectTime = 0.3f;

	public override void ShowFeedback ()
	{
		base.ShowFeedback ();
		StartCoroutine (CoShowFeedback()); 
	}

	public override void HideFeedback (bool immedate = false)
	{
		StopAllCoroutines ();
		StartCoroutine (DestroyAfterAnimation());
		base.HideFeedback (immedate);
	}

	IEnumerator CoShowFeedback()
	{
		var feedbackData = Data as SingleMatchInGameFeedbackData;
		if (scoreSprite != null) {
			// The shown score is Coins times Multiplier rounded up, so 10 coins at 2.5 shows 25.
			scoreSprite.SetScore((int)Mathf.Ceil(feedbackData.Coins * feedbackData.Multiplier));
			scoreSprite.gameObject.SetActive(feedbackData.ShowCoinAmount);
		}
		if (scoreText != null) {
			foreach (var text in scoreText) {
				text.SetScore((int)Mathf.Ceil(feedbackData.Coins * feedbackData.Multiplier));
				text.gameObject.SetActive(feedbackData.ShowCoinAmount);
			}
		}

		GetComponent<Animation>().Play ();
		transform.position = feedbackData.Card.transform.position;

		if (feedbackData.UseCard) {
			yield return StartCoroutine(feedbackData.Card.UseCard ());
		}

        yield return StartCoroutine (CustomYields.WaitForAnimation (GetComponent<Animation>()));

		MarkComplete ();

		yield break;
	}

	IEnumerator DestroyAfterAnimation () {
        yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>()));
		Destroy (gameObject);
	}

	void MarkComplete() {
		Complete = true;
	}

	IEnumerator SpawnCoinDoober(GameObject source, int coins, int multiplier) {
		yield return new WaitForSeconds(coinSpawnDelay);

		HapticsManager.Instance.PlayEffect ("gain-coin", -1f);
		// Started on the persistent container so the doober chain keeps running after this object
		// is destroyed.
		PersistentCoroutineContainer.Instance.Container.StartCoroutine(LaunchDooberChain(source, multiplier, coins, 0.1f, dooberAutoCollectTime));
	}

    void SpawnDoobersFromAnimation() {
        var data = Data as SingleMatchInGameFeedbackData;

        int amount = data.Coins;
        if (data.AwardPartialMultipliers) {
            // With partial multipliers the fractional part is paid as extra coins: 10 coins at 2.5
            // gives 10 + ceil(0.5 × 10) = 15, sent with whole multiplier 2.
            amount += (int)Mathf.Ceil((data.Multiplier - Mathf.Floor(data.Multiplier)) * data.Coins);		
        }

        StartCoroutine(SpawnCoinDoober (data.Card.gameObject, amount, (int)data.Multiplier));
    }

	void SpawnFXFromAnimation() {
		var data = Data as SingleMatchInGameFeedbackData;
		SpawnFX (data.Card.transform.position, data.Coins);
	}

	void SpawnFX(Vector3 position, int score) {
		if (fxPrefab != null) {
			var rotation = Quaternion.identity;
			// Random tilt about the x axis; integer Range excludes 180, so the tilt is 0 to 179
			// degrees.
			rotation.eulerAngles = new Vector3(
				UnityEngine.Random.Range(0, 180),
				rotation.eulerAngles.y,
				rotation.eulerAngles.z);
			Instantiate(fxPrefab, position, rotation);
		}
	}

	void PlaySFXFromAnimation() {
		if (GetComponent<AudioSource>() != null) {
			var feedbackData = Data as SingleMatchInGameFeedbackData;
			// SuccessiveIndex is 1-based and must lie within DaubSounds' length.
			GetComponent<AudioSource>().clip = DaubSounds[feedbackData.SuccessiveIndex-1];
			GetComponent<AudioSource>().Play();
		}
	}
}
