/*
 * Plays the end-of-round win sequence. ShowFeedback sorts the congratulatory texts by threshold,
 * moves the doober receiver under the header animation node, picks the tier sprite and starts
 * CoShowFeedback. That plays the intro, redeems unused spins, plays the coin award and outro
 * clips, waits until no doobers remain, then sets Complete. SpewCoins launches the state's coins
 * from SpewSource over time, updating burndown texts and spawning congratulatory texts as
 * thresholds are crossed, then fades a looping chest sound. HideFeedback stops coroutines,
 * restores the receiver's parent and destroys the object.
 */
using ZenteNix.Unity.Animation;

using System;
using System.Collections;
using UnityEngine;

public class WinFeedback : InGameFeedback
{
  [Serializable]
  public class CongratulatoryText : IComparable
  {
    public GameObject Prefab;
    public int CoinThreshold;

    /// <summary>
    /// Orders by CoinThreshold ascending; null or any other type compares as smaller than this.
    /// </summary>
    public int CompareTo(object other)
    {
      if (other == null || !(other is CongratulatoryText))
      {
        return 1;
      }

      return this.CoinThreshold.CompareTo((other as CongratulatoryText).CoinThreshold);
    }
  }

  public AnimationClip IntroAnimation;
  public AnimationClip OutroAnimation;
  public AnimationClip CoinAwardAnimation;
  public AnimationClip RedeemSpinsIntro;
  public AnimationClip RedeemSpinsOutro;

  public AudioClip ChestLoop;
  public string ChestLoopEndName;

  public float LoopFadeDuration = 0.5f;

  public float DooberAutoCollectTime;

  public CoinAmountFeedbackController ScorePopupPrefab;

  public float SpinRedeemInterval;
  public Vector3 RedeemPopopOffset;

  public float DoobersPerSecond;
  public float SpewDuration;

  public GameObject SpewSource;

  public Transform HeaderAnimNode;

  public TextFormatter[] ExtraSpinsCountTexts;
  public TextFormatter[] SpewBurndownTexts;

  public CongratulatoryText[] CongratulatoryTexts;

  public SpriteRenderer RingoSprite;
  public Sprite[] TierRingos;

  private Transform originalHeaderParent;

  private int nextCongratulatoryText = 0;

  public override void ShowFeedback()
  {
    base.ShowFeedback();

    // SpewCoins checks only the next text in array order, so an unsorted array would hold lower
    // thresholds behind higher ones.
    Array.Sort(this.CongratulatoryTexts);

    // The parent is saved so HideFeedback can restore it; if ShowFeedback never ran, the null
    // check there skips restoring.
    this.originalHeaderParent = this.DooberReceiver.transform.parent;
    this.DooberReceiver.transform.parent = this.HeaderAnimNode;

    foreach (TextFormatter t in this.SpewBurndownTexts)
    {
      t.SetTextByParams(StateManager.State.Coins);
    }

    WinInGameFeedbackData data = this.Data as WinInGameFeedbackData;
    // The level tier indexes TierRingos; a tier past the end keeps the current sprite.
    if (data != null && this.TierRingos.Length > data.LevelTier)
    {
      this.RingoSprite.sprite = this.TierRingos[data.LevelTier];
    }

    StartCoroutine(this.CoShowFeedback());
  }

  public override void HideFeedback(bool immedate = false)
  {
    // Coroutines stop first so no step runs against the object being torn down; Unity defers
    // Destroy to the end of the frame, so base.HideFeedback still runs.
    this.StopAllCoroutines();
    if (originalHeaderParent != null)
    {
      this.DooberReceiver.transform.parent = this.originalHeaderParent;
    }
    Destroy(gameObject);
    base.HideFeedback(immedate);
  }

  public IEnumerator SpewCoins()
  {
    if (this.ChestLoop != null && this.GetComponent<AudioSource>() != null)
    {
      this.GetComponent<AudioSource>().clip = this.ChestLoop;
      this.GetComponent<AudioSource>().loop = true;
      this.GetComponent<AudioSource>().Play();
    }

    var receiver = GlobalCoinReceiver.FindInScene();

    var totalCoins = StateManager.State.Coins;
    var remainingCoins = totalCoins;
    // With 20 doobers per second for 2 seconds there are 40 doobers, so 1000 coins gives 25 per
    // doober at 0.05 second intervals.
    var totalDoobers = (int)(this.DoobersPerSecond * this.SpewDuration);
    int coinsPerDoober = (int)Mathf.Ceil((float)remainingCoins / totalDoobers);

    float interval = 1f / this.DoobersPerSecond;
    float lastLaunchTime = Time.time;

    while (remainingCoins > 0)
    {
      // A slow frame folds several intervals into one doober: a 0.12 second frame at 0.05
      // intervals counts 2, giving 50 coins; resetting lastLaunchTime drops the leftover 0.02
      // seconds.
      var intervalsPassed = (int)((Time.time - lastLaunchTime) / interval);
      if (intervalsPassed > 0)
      {
        // Clamped to what remains, so the last doober carries the leftover and remainingCoins
        // reaches exactly zero.
        var coinsThisDoober = Mathf.Max(0, Mathf.Min(coinsPerDoober * intervalsPassed, remainingCoins));

        foreach (CoinDooberBehaviour d in this.LaunchDoobersLight(this.SpewSource, 1, coinsThisDoober, this.DooberAutoCollectTime, receiver))
        {
          d.MuteSFX = true;
        }

        remainingCoins -= coinsThisDoober;

        foreach (TextFormatter countText in SpewBurndownTexts)
        {
          countText.SetTextByParams(remainingCoins);
        }

        // At most one text spawns per launch, so several thresholds crossed at once appear on the
        // following launches.
        if (this.nextCongratulatoryText < this.CongratulatoryTexts.Length &&
          totalCoins - remainingCoins >= this.CongratulatoryTexts[this.nextCongratulatoryText].CoinThreshold)
        {
          GameObjectUtils.InstantiateChild(this.CongratulatoryTexts[this.nextCongratulatoryText].Prefab, null);
          ++this.nextCongratulatoryText;
        }

        lastLaunchTime = Time.time;
      }

      yield return 0;
    }

    if (this.ChestLoop != null && this.GetComponent<AudioSource>() != null)
    {
      bool playedLoopEnd = false;
      float fadeStartTime = Time.time;
      while (Time.time < fadeStartTime + this.LoopFadeDuration)
      {
        // Volume falls linearly from 1 to 0 over LoopFadeDuration, and the end sound plays once
        // past the halfway point.
        this.GetComponent<AudioSource>().volume = 1 - Mathf.Lerp(0, 1, (Time.time - fadeStartTime) / this.LoopFadeDuration);

        if (!playedLoopEnd && Time.time > fadeStartTime + this.LoopFadeDuration / 2)
        {
          playedLoopEnd = true;
          if (this.GetComponent<SFXList>() != null)
          {
            this.GetComponent<SFXList>().PlaySFX(this.ChestLoopEndName);
          }
        }

        yield return 0;
      }

      this.GetComponent<AudioSource>().Stop();
      this.GetComponent<AudioSource>().loop = false;
    }
  }

  private IEnumerator CoShowFeedback()
  {
    if (StateManager.PatternCompleteEffect != null)
    {
      // PatternCompleteEffect responds by stopping its particles and destroying itself once they
      // die out.
      StateManager.PatternCompleteEffect.SendMessage("OnWinFeedbackStarted");
    }

    GetComponent<Animation>().PlayClip(this.IntroAnimation);

    DooberManagerSingleton.Instance.GetComponent<DooberManager>().MuteDoobers();
    DooberManagerSingleton.Instance.GetComponent<DooberManager>().CollectDoobers(false);

    yield return this.StartCoroutine(CustomYields.WaitForAnimation(this.GetComponent<Animation>(), this.IntroAnimation.name));

    yield return this.StartCoroutine(this.RedeemSpins());

    yield return this.StartCoroutine(this.AwardSessionCoins());

    this.GetComponent<Animation>().PlayClip(this.OutroAnimation);
    yield return this.StartCoroutine(CustomYields.WaitForAnimation(this.GetComponent<Animation>(), this.OutroAnimation.name));

    // Complete is set only after the outro and after every doober has been collected.
    while (DooberManagerSingleton.Instance.GetComponent<DooberManager>().hasDoobers())
    {
      yield return 0;
    }

    this.Complete = true;
    yield break;
  }

  private IEnumerator RedeemSpins()
  {
    WinInGameFeedbackData winData = this.Data as WinInGameFeedbackData;
    if (winData.UnusedSpins > 0)
    {
      this.SetExtraSpinsCount(winData.UnusedSpins);

      // Yield while we wait for the intro intro play.
      this.GetComponent<Animation>().PlayClip(this.RedeemSpinsIntro);
      yield return this.StartCoroutine(CustomYields.WaitForAnimation(this.GetComponent<Animation>(), this.RedeemSpinsIntro.name));

      // Without a spin manager or displays, the per-spin loop is skipped, but the redeem intro and
      // outro still play.
      if (winData.SpinManager != null && winData.SpinManager.SpinDisplays.Length > 0)
      {
        // Counts down so the text steps from, say, 3 to 2, 1 and 0, clearing display slot s each
        // time; each spin launches UnusedSpinAmount coins from the first count text, so 3 spins of
        // 100 pay 300 over three intervals.
        for (int s = winData.UnusedSpins - 1; s >= 0; --s)
        {
          this.SetExtraSpinsCount(s);

          // removing the spin from the display.
          winData.SpinManager.Reset(s);

          // launching the doober.
          GameObject launchObject = ExtraSpinsCountTexts[0].gameObject;
          var scorePopup = GameObjectUtils.InstantiateChild<CoinAmountFeedbackController>(this.ScorePopupPrefab, null);
          scorePopup.transform.position = launchObject.transform.position + this.RedeemPopopOffset;
          scorePopup.Amount = winData.UnusedSpinAmount;

          this.LaunchDoobers(launchObject, 1, winData.UnusedSpinAmount, this.DooberAutoCollectTime);

          yield return new WaitForSeconds(this.SpinRedeemInterval);
        }
      }

      this.GetComponent<Animation>().PlayClip(this.RedeemSpinsOutro);
      yield return this.StartCoroutine(CustomYields.WaitForAnimation(this.GetComponent<Animation>(), this.RedeemSpinsOutro.name));
    }

    yield break;
  }

  private void SetExtraSpinsCount(int count)
  {
    foreach (TextFormatter countText in this.ExtraSpinsCountTexts)
    {
      countText.SetTextByParams(count);
    }
  }

  private IEnumerator AwardSessionCoins()
  {
    // Kick off the amount burndown for the duration of the animation.
    this.GetComponent<Animation>().PlayClip(this.CoinAwardAnimation);
    yield return this.StartCoroutine(CustomYields.WaitForAnimation(this.GetComponent<Animation>(), this.CoinAwardAnimation.name));
  }
}
