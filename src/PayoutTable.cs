/*
 * Looks up score payouts for jokers, poker hands, line clears, matches, pattern clears and board
 * clears. Each amount is set in the prefab and can be replaced by an integer from runtime
 * configuration under its override key. Lookups by count or hand type scan serialized arrays,
 * since dictionaries cannot be set up in the prefab editor.
 */
using UnityEngine;
using System.Linq;

public class PayoutTable : MonoBehaviour {
	[System.Serializable]
	public class ValueEntry {
		[SerializeField] private int amount;
		[SerializeField] private string runtimeOverrideKey;
		/// <summary>
		/// -1 marks "not read yet"; the first Amount read fetches the configured value (falling
		/// back to the prefab amount) and keeps it.
		/// </summary>
		private int cachedAmount = -1;

		public int Amount {
			get {
				if (cachedAmount == -1) {
					cachedAmount = PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue(RuntimeOverrideKey, amount);
				}
				return cachedAmount;
			}
			// Setting Amount replaces the cached value, so later reads no longer consult runtime
			// configuration.
			set { cachedAmount = value; }
		}

		public string RuntimeOverrideKey { get { return runtimeOverrideKey; } }
	}

	// The prefab editor will not serialize Dictionaries, so we cheat here.
	[System.Serializable]
	public class NumericKeyEntry {
		public int Count;
		public ValueEntry Value;
	}

	[System.Serializable]
	public class PokerHandEntry {
		public PokerHandType HandType;
		public ValueEntry Value;
	}

	[SerializeField] private NumericKeyEntry[] jokerBonuses;
	[SerializeField] private PokerHandEntry[] pokerHandAmounts;
	[SerializeField] private NumericKeyEntry[] lineClearAmounts;

	[SerializeField] private ValueEntry matchAmount;
	[SerializeField] private ValueEntry patternClearAmount;
	[SerializeField] private ValueEntry boardClearAmount;

	public int GetJokerBonus(int numJokers) {
		// The first entry with a matching count wins; a count with no entry pays zero.
		var entry = jokerBonuses.FirstOrDefault(x => x.Count == numJokers);
		if (entry != null) {
			return entry.Value.Amount;
		}

		return 0;
	}

	public int GetPokerHandAmount(PokerHandType handType) {
		var entry = pokerHandAmounts.FirstOrDefault(x => x.HandType == handType);
		if (entry != null) {
			return entry.Value.Amount;
		}

		return 0;
	}

	public int GetLineClearAmount(int numLines) {
		var entry = lineClearAmounts.FirstOrDefault(x => x.Count == numLines);
		if (entry != null) {
			return entry.Value.Amount;
		}

		return 0;
	}

	public int MatchAmount { get { return matchAmount.Amount; } }
	public int PatternClearAmount { get { return patternClearAmount.Amount; } }
	public int BoardClearAmount { get { return boardClearAmount.Amount; } }
}
