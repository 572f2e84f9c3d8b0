/*
 * Plays the quest reward: an intro clip, then a looping clip while coins are launched toward the
 * scene's coin receiver, then an outro. During the sequence the close button is disabled and the
 * states container is hidden. At the end both are restored and this object deactivates itself.
 * SpewCoins counts the displayed coin total down as coins are launched, then fades out the looping
 * sound.
 */
using System.Collections;
using System.Collections.Generic;
using ZenteNix.Localization;
using ZenteNix.Unity.Animation;
using UnityEngine;

public class DailyQuestsRewardController : MonoBehaviour
{
	[SerializeField] private AnimationClip _introAnim;
	[SerializeField] private AnimationClip _loopAnim;
	[SerializeField] private AnimationClip _outroAnim;
	[SerializeField] private float _loopFadeDuration = 0.5f;
	[SerializeField] private Button _closeButton;
	[SerializeField] private TextLocalizer _coinCount;
	[SerializeField] private GameObject _statesContainer;

	[SerializeField] private AudioClip _sfxLoop;
	[SerializeField] private float _doobersPerSecond;
	[SerializeField] private float _spewDuration;
	[SerializeField] private GameObject _spewSource;
	[SerializeField] private float _dooberAutoCollectTime;
	[SerializeField] private string _chestLoopEndName;


	public IEnumerator PlayRewardSequence(int numCoins)
	{
		// Shows the full amount before any coins are launched.
		_coinCount.SetReplacements(numCoins);

		_statesContainer.SetActive(false);
		_closeButton.hasInteractivity = false;
		GetComponent<Animation>().PlayClip(_introAnim);
		yield return new WaitForSeconds(_introAnim.length);
		GetComponent<Animation>().PlayClip(_loopAnim);
		yield return StartCoroutine(SpewCoins(numCoins));
		// Waits for the loop clip's current cycle to end so the outro starts cleanly; the state's
		// time keeps counting over the cycles, so only the part of the current cycle counts.
		yield return new WaitForSeconds(_loopAnim.length * (1 - GetComponent<Animation>()[_loopAnim.name].normalizedTime % 1));
		GetComponent<Animation>().PlayClip(_outroAnim);
		yield return new WaitForSeconds(_outroAnim.length);
		_closeButton.hasInteractivity = true;
		_statesContainer.SetActive(true);
		gameObject.SetActive(false);
	}

	public IEnumerator SpewCoins(int numCoins)
	{
		if ( ( _sfxLoop != null ) && ( GetComponent<AudioSource>() != null ) )
		{
			GetComponent<AudioSource>().volume = 1;
			GetComponent<AudioSource>().clip = _sfxLoop;
			GetComponent<AudioSource>().loop = true;
			GetComponent<AudioSource>().Play();
		}

		var receiver = GlobalCoinReceiver.FindInScene();
		var remainingCoins = numCoins;
		// For example, 10 per second for 2 seconds gives 20 doobers. With 105 coins that is
		// ceil(5.25) = 6 coins each, and the last doober takes whatever remains.
		var totalDoobers = (int)( _doobersPerSecond * _spewDuration );
		var coinsPerDoober = (int)Mathf.Ceil((float)remainingCoins / totalDoobers);
		var interval = 1 / _doobersPerSecond;
		var lastLaunchTime = Time.time;
		while ( remainingCoins > 0 )
		{
			// If a slow frame spans several intervals, one doober carries the coins for all of
			// them instead of several being launched.
			var numIntervals = (int)( ( Time.time - lastLaunchTime ) / interval );
			if ( numIntervals > 0 )
			{
				var coinsThisDoober = Mathf.Max(0, Mathf.Min(( coinsPerDoober * numIntervals ), remainingCoins));
				foreach ( var doober in LaunchDoobersLight(_spewSource, 1, coinsThisDoober, _dooberAutoCollectTime, receiver) )
				{
					doober.MuteSFX = true;
				}
				remainingCoins -= coinsThisDoober;
				_coinCount.SetReplacements(remainingCoins);
				// Resetting to the current time drops the leftover fraction of an interval.
				lastLaunchTime = Time.time;
			}
			yield return 0;
		}

		if ( ( _sfxLoop != null ) && ( GetComponent<AudioSource>() != null ) )
		{
			var playedLoopEnd = false;
			var fadeStartTime = Time.time;
			while ( Time.time < ( fadeStartTime + _loopFadeDuration ) )
			{
				// Volume falls linearly from 1 to 0 over _loopFadeDuration.
				GetComponent<AudioSource>().volume = 1 - Mathf.Lerp(0, 1, ( ( Time.time - fadeStartTime ) / _loopFadeDuration ));
				// The loop-end sound plays once, halfway through the fade.
				if ( !playedLoopEnd && Time.time > fadeStartTime + _loopFadeDuration / 2 )
				{
					playedLoopEnd = true;
					if ( GetComponent<SFXList>() != null )
					{
						GetComponent<SFXList>().PlaySFX(_chestLoopEndName);
					}
				}
				yield return 0;
			}
			GetComponent<AudioSource>().Stop();
			GetComponent<AudioSource>().loop = false;
		}
	}


	public static IEnumerable<CoinDooberBehaviour> LaunchDoobersLight(GameObject source, int count, int dooberValue, float autoCollectTime, DooberReceiver receiver = null)
	{
		return LaunchDoobers(DooberMagazineMapping.DooberType.CoinLight, source, count, dooberValue, autoCollectTime, receiver);
	}

	public static IEnumerable<CoinDooberBehaviour> LaunchDoobers(DooberMagazineMapping.DooberType dooberType, GameObject source, int count, int dooberValue, float autoCollectTime, DooberReceiver receiver)
	{
		receiver = ( receiver ?? GlobalCoinReceiver.FindInScene() );
		var launcher = source.GetComponent<DooberLauncher>();
		if ( launcher != null )
		{
			var launched = launcher.LaunchDoobers(dooberType, count, receiver);
			var behaviors = launched.ComponentsIn<CoinDooberBehaviour>();
			foreach ( var coin in behaviors )
			{
				coin.Initialize(dooberValue);
				// A negative autoCollectTime leaves each coin's own lifetime; otherwise the
				// lifetime is capped at that time.
				if ( autoCollectTime >= 0 )
				{
					coin.SecondsAlive = Mathf.Min(autoCollectTime, coin.SecondsAlive);
				}
			}
			return behaviors;
		}
		// Returns null when the source has no DooberLauncher.
		return null;
	}
}
