/*
 * Abstract feedback that writes a label and a multiplied score into text meshes, then splits the
 * win across the data's cards. Each card in turn is highlighted, gets its FX and launches its
 * share of coins. Subclasses supply the label, whether to center on the cards, and haptics. Data
 * is expected to be TextAndScoreInGameFeedbackData.
 */
using System;
using System.Collections;
using System.Linq;

using ZenteNix.Unity.Animation;

using UnityEngine;

public abstract class TextAndScoreFeedback : AnimationDrivenFeedback
{
    public TextMesh[] typeTexts;

    public TextMesh[] scoreTexts;

    public string scoreFormat = "+{0}";

    public float coinSpawnDelay = 0.3f;

    public float dooberAutoCollectTime = -1f;

    public int maxCoinsPerDoober = 100;

    public float delayBetweenCards = 0.1f;

    public GameObject fxPrefab;

    public override void ShowFeedback()
    {
        TextAndScoreInGameFeedbackData data = this.Data as TextAndScoreInGameFeedbackData;

        string preFormattedTypeText = GetPreFormattedTypeText();
        foreach (TextMesh typeText in this.typeTexts)
        {
            typeText.text = preFormattedTypeText;
        }

        foreach (TextMesh scoreText in this.scoreTexts)
        {
            // Rounds up, so 10 coins at multiplier 1.25 gives 12.5 and shows 13.
            int winWithMult = (int)Mathf.Ceil(data.Coins * data.Multiplier);
            scoreText.text = String.Format(this.scoreFormat, winWithMult.ToString());
        }

        int numCards = data.Cards.Count();

        base.ShowFeedback();

        Vector3 average = new Vector3();

        float delay = 0f;

        var coinsRemaining = (int)Mathf.Ceil(data.Coins * data.Multiplier);
        // The per-card share is rounded up and the last cards take what is left, clamped at zero;
        // 5 coins over 4 cards gives a share of 2 and payouts 2, 2, 1, 0.
        var coinsPerCard = (int)Mathf.Ceil((float)coinsRemaining / numCards);
        foreach (GameObject obj in data.Cards)
        {
            average = average + obj.transform.position;
            StartCoroutine(performEffect(delay, obj, Mathf.Max(0, Mathf.Min(coinsPerCard, coinsRemaining))));
            // Card k starts after k times delayBetweenCards seconds.
            delay += this.delayBetweenCards;

            coinsRemaining -= coinsPerCard;
        }

        if (ShouldCenterOnCards())
        {
            this.transform.position = average / numCards;
        }
    }

    IEnumerator performEffect(float delay, GameObject card, int coins)
    {
        yield return new WaitForSeconds(delay);

        StartCoroutine(SpawnCoinDoobers(card, coins));
        card.SendMessage("OnHighlight");
        SpawnFX(card);
    }

  private void SpawnFX(GameObject card)
  {
    if(fxPrefab!= null && card != null)
    {
      Instantiate(fxPrefab, card.transform.position, Quaternion.identity);
    }
  }

    private IEnumerator SpawnCoinDoobers(GameObject source, int coins)
    {
        // Coins follow the card's highlight after a further coinSpawnDelay.
        yield return new WaitForSeconds(this.coinSpawnDelay);
        this.LaunchDoobers(source, 1, coins, this.dooberAutoCollectTime);
        this.PlayHaptics();
        yield break;
    }

    protected abstract string GetPreFormattedTypeText();

    protected abstract bool ShouldCenterOnCards();

    protected abstract void PlayHaptics();
}
