/*
 * Coordinates the row of reels: SpinReels chooses every reel's rank up front, announces the ranks
 * through ReelsPicked, waits SpinDelay, then starts each reel. Each reel's completion is raised
 * again as ReelFinishedSpinning with that reel's array index. Ranks come from one of three
 * pickers, and inspector flags can override the picker's choice.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;
using System;

public class ReelManager:MonoBehaviour {
	public class ReelsPickedEventArgs:System.EventArgs {
		
		public CardRank[] Results {
			get;
			set;
		}
	}

	public class ReelFinishedSpinningEventArgs:System.EventArgs {

		public int Index {
			get;
			set;
		}
	}

	public ReelConfigVO ReelConfig;
	public ReelAnimationController[] Reels;
	public float SpinDelay;
	
	public event System.EventHandler ReelsPicked = delegate { };
	public event System.EventHandler ReelFinishedSpinning = delegate { };

	public bool shouldSpinJokers = false;
	public bool shouldSpinNone = false;
	public bool shouldPickSpecific = false;
	public CardRank[] specificRanks = new CardRank[5];

	IReelsPicker defaultReelsPicker;
	IReelsPicker ftueReelsPicker;
	IReelsPicker jackpotReelsPicker;

	void Awake() {
		defaultReelsPicker = new DefaultReelsPicker(ReelConfig);
		ftueReelsPicker = new FTUEReelsPicker(ReelConfig);
		jackpotReelsPicker = new JackpotReelsPicker(ReelConfig);

		foreach (ReelAnimationController reel in Reels) {
			// Subscribed once in Awake, so only reels already in the Reels array at that point
			// report completion.
			reel.SpinCompleted += OnReelSpinCompleted;
		}
	}

	public void SetReels(CardState[] states) {
		for (int i = 0; i < states.Length; i++) {
			Reels[i].SetCardTypeImmediate(states[i].Rank, states[i].Used);
		}
	}

	public IEnumerator SpinReels(ReelSelectionParams selectionParams) {
		CardRank[] results = PickNewCards(selectionParams);
		ReelsPicked(this, new ReelsPickedEventArgs() { Results = results });
		yield return new WaitForSeconds(SpinDelay);
		
		for (int i = 0; i < results.Length; i++) {
			// Passing i as stopIndex gives later reels a longer maximum spin time.
			Reels[i].Spin(i, results[i], selectionParams.Rng);
		}

		yield break;
	}

	private void OnReelSpinCompleted(object sender, EventArgs e) {
		// IndexOf yields -1 for a sender that is not in Reels.
		int index = Array.IndexOf(Reels, sender as ReelAnimationController);
		ReelFinishedSpinning(this, new ReelFinishedSpinningEventArgs() { Index = index });
	}

	public void UseReel(int reelNum) {
		Reels[reelNum].BroadcastMessage("UseCard");
	}
	
	public void ResetReels() {
		BroadcastMessage("Reset");
	}
	
	private CardRank[] PickNewCards(ReelSelectionParams selectionParams) {
		CardRank[] results = new CardRank[Reels.Length];
		
		IReelsPicker picker = defaultReelsPicker;
		// Later assignments win: FTUE beats jackpot, which beats default; the default picker's
		// ShouldUse always returns true.
		picker = jackpotReelsPicker.ShouldUse(selectionParams) ? jackpotReelsPicker : picker;
		picker = ftueReelsPicker.ShouldUse(selectionParams) ? ftueReelsPicker : picker;

		if (picker != null) {
			results = picker.Pick(selectionParams);
		}
		
		// These flags replace whatever the picker chose; shouldPickSpecific returns the
		// specificRanks array itself.
		if (shouldSpinJokers) {
			results = Enumerable.Repeat(CardRank.SuperWild, Reels.Length).ToArray();
		} else if (shouldSpinNone) {
			results = Enumerable.Repeat(CardRank.None, Reels.Length).ToArray();
		} else if (shouldPickSpecific) {
			results = specificRanks;
		}

		return results;
	}
	
	public List<GameObject> GetCardsByIndex(int[] indicies) {
		List<GameObject> result = new List<GameObject>();

		foreach (int index in indicies) {
			result.Add(Reels[index].gameObject);
		}

		return result;
	}
}
