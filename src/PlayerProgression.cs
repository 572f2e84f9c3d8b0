using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AmplitudeNS.MiniJSON;
using ZenteNix.GameServices;
using UnityEngine;

// Manages player progression through the game through decks and patterns
public class PlayerProgression : GameSerializableComponent, ICloudSerializable
{
	private const string BASE_SAVE_KEY = "PlayerProgression";

	// Update delegate
	public delegate void NumCompletedLevelsUpdatedDelegate(string deckName, int newValue, int oldValue);
	public NumCompletedLevelsUpdatedDelegate NumCompletedLevelsUpdated { get; set; }
	public delegate void NumTotalRoundsWonUpdatedDelegate(int oldTotalRoundsWon, int newTotalRoundsWon);
	public NumTotalRoundsWonUpdatedDelegate NumTotalRoundsWonUpdated { get; set; }
	public delegate void DeckUnlockedStateUpdatedDelegate(string deckName, bool newValue, bool oldValue);
	public DeckUnlockedStateUpdatedDelegate DeckUnlockedStateUpdated { get; set; }
	public delegate void DeckPackPurchasedStateUpdatedDelegate(string deckPackName, bool newValue, bool oldValue);
	public DeckPackPurchasedStateUpdatedDelegate DeckPackPurchasedStateUpdated { get; set; }
	public delegate void UnlockStateForceChangedDelegate();
	public UnlockStateForceChangedDelegate UnlockStateForceChanged { get; set; }

	public override string SerializationKey
	{
		get { return "progression"; }
	}
	
	// Configuration values
	public DeckConfigVO currentDeck;
	public int NextPatternIndex { get; set; }
	
	public DeckPack[] DefaultDeckPackOrder;
	public DeckPack[] EasedDeckPackOrder;
	private static readonly string EASED_DECKPACK_ORDER_RUNTIME_KEY = "EasedDeckPackOrder";
	private static readonly bool EASED_DECKPACK_ORDER_DEFAULT = true;
	public BoardPattern[] PatternOrder;
	public BoardPattern CompletedDeckPattern;
	
	private Dictionary<string, DeckProgressionState> deckStates = new Dictionary<string, DeckProgressionState>();
	private Dictionary<string, DeckPackProgressionState> deckPackStates = new Dictionary<string, DeckPackProgressionState>();
	
	#region Serialized player stats
	#region TotalRoundsStarted
	[XmlIgnore]
	public int TotalRoundsStarted { get; set; }
	#endregion
	
	#region TotalRoundsWon
	private int totalRoundsWon = 0;
	[XmlIgnore]
	public int TotalRoundsWon
	{
		get
		{
			return totalRoundsWon;
		}
		set
		{
			int oldTotalRoundsWon = totalRoundsWon;
			totalRoundsWon = value;
			if (NumTotalRoundsWonUpdated != null)
			{
				NumTotalRoundsWonUpdated(oldTotalRoundsWon, value);
			}
		}
	}
	#endregion

	[XmlIgnore]
	public bool StartAdAllowed { get; set; }

	#endregion
	
	
	// Progression management
	
	[XmlIgnore]
	public DeckPack[] DeckPackOrder
	{
		get
		{
			return PlayerSingleton.Get<RuntimeConfiguration>()
				.GetBoolValue(EASED_DECKPACK_ORDER_RUNTIME_KEY, EASED_DECKPACK_ORDER_DEFAULT)
				? EasedDeckPackOrder
				: DefaultDeckPackOrder;
		}
	}

	[XmlIgnore]
	public IEnumerable<DeckConfigVO> AllDecks
	{
		get
		{
			return DeckPackOrder.SelectMany(deckPack => deckPack.Decks);
		}
	}
	
	[XmlIgnore]
	public DeckConfigVO FirstDeck
	{
		get
		{
			return AllDecks.First();
		}
	}

	[XmlIgnore]
	public int TotalLevels
	{
		get
		{
			int count = 0;
			foreach (var deckVO in AllDecks)
			{
				count += deckVO.levelTiers.Sum();
			}
			return count;
		}
	}

	public static int GetTierIndex( DeckConfigVO deckConfig, int numCompletedLevels )
	{
		// default to unknown
		int tier = 0;

		if( deckConfig != null )
		{
			// look at the number of lvls for the tiers for the selected deck
			for( int i = 0; i < deckConfig.levelTiers.Length; i++ )
			{
				if( numCompletedLevels < deckConfig.levelTiers[i] )
				{
					tier = i + 1;
					break;
				}
				else
				{
					numCompletedLevels = numCompletedLevels - deckConfig.levelTiers[i];
				}
			}
		}
		// Tiers count from 1 and 0 means unknown or a null config. Levels are consumed tier by
		// tier, so with levelTiers {5,5,5} and 7 completed the first tier leaves 2 < 5 and the
		// result is 2 (silver). A count past every tier leaves tier 0, and the clamp keeps the
		// result a valid index into the four tier names.
		return Mathf.Min( tier, 3 );
	}

	public static string GetTierName( DeckConfigVO deckConfig, int numCompletedLevels )
	{
		int tier = PlayerProgression.GetTierIndex( deckConfig, numCompletedLevels );
		
		// The index is 0..3 because GetTierIndex clamps it, so this lookup cannot go out of range.
		return new string[] { "unknown", "bronze", "silver", "gold" }[ tier ];
	}

	public int NumPurchasedDeckPacks
	{
		get
		{
			int packCount = 0;
			foreach( DeckPackProgressionState state in deckPackStates.Values )
			{
				if( state != null && state.Purchased)
				{
					packCount++;
				}
			}
			return packCount;
		}
	}

	public int CurrentDeckIndex { get; private set; }
	
	public int GetDeckIndex(DeckConfigVO deck)
	{
		return new List<DeckConfigVO>(AllDecks).IndexOf(deck);
	}

	public void SetCurrentDeckByIndex(int index)
	{
		DeckConfigVO deck = AllDecks.ElementAtOrDefault(index);
		if(deck != null)
		{
			currentDeck = deck;
			CurrentDeckIndex = index;
		}
	}

	// Deck tier management
	public int GetConsecutiveLosses(string deckName)
	{
		if (deckStates.ContainsKey(deckName))
		{
			return deckStates[deckName].ConsecutiveLoseCount;
		}
		else
		{
			return 0;
		}
	}
	
	public void IncrementConsecutiveLosses(string deckName)
	{
		if (!deckStates.ContainsKey(deckName))
		{
			deckStates[deckName] = new DeckProgressionState();
		}
		deckStates[deckName].ConsecutiveLoseCount++;
		MarkDirty();
	}
	
	public void ClearConsecutiveLosses(string deckName)
	{
		if (!deckStates.ContainsKey(deckName))
		{
			deckStates[deckName] = new DeckProgressionState();
		}
		deckStates[deckName].ConsecutiveLoseCount = 0;
		MarkDirty();
	}

	public bool ModifyNumCompletedLevels(string deckName, int delta)
	{
		if (!deckStates.ContainsKey(deckName))
		{
			deckStates[deckName] = new DeckProgressionState();
		}
		int oldCompletedCount = deckStates[deckName].CompletedLevelsCount;
		// Clamps to the deck's total level count but has no lower clamp, so a negative delta
		// larger than the current count stores a negative value. It also assumes deckName exists
		// in AllDecks, otherwise GetDeckConfigByName returns null and this line throws.
		int newCompletedCount = Mathf.Min(oldCompletedCount + delta, GetDeckConfigByName(deckName).levelTiers.Sum());
		if (oldCompletedCount != newCompletedCount)
		{
			deckStates[deckName].CompletedLevelsCount = newCompletedCount;
			// Unlocking runs before the event fires, so listeners already see the decks unlocked
			// by this change.
			UnlockNewDecks();
			MarkDirty();
			if (NumCompletedLevelsUpdated != null)
			{
				NumCompletedLevelsUpdated(deckName, newCompletedCount, oldCompletedCount);
			}
		}
		// Returns false when the value did not change, including when the deck was already at its
		// cap.
		return oldCompletedCount != newCompletedCount;
	}
	
	public int GetNumCompletedLevels(string deckName)
	{
		if (deckStates.ContainsKey(deckName))
		{
			return deckStates[deckName].CompletedLevelsCount;
		}
		else
		{
			return 0;
		}
	}
	
	/// <summary>
	/// A positive delta fills decks in order, topping up each incomplete deck. A negative delta
	/// drains decks from the last one backwards. Any part of the delta that no deck can absorb is
	/// dropped.
	/// </summary>
	public void ModifyTotalNumCompletedLevels(int delta)
	{
		if (delta > 0)
		{
			foreach (DeckConfigVO deckVO in AllDecks)
			{
				// First find a deck that is unlocked and incomplete
				int deckLevelsCompleted = GetNumCompletedLevels(deckVO.deckName);
				int totalLvlsInDeck     = deckVO.levelTiers.Sum();
				if (totalLvlsInDeck > deckLevelsCompleted)
				{
					// Modify this deck's completed level count
					int deltaChange = Mathf.Min(totalLvlsInDeck - deckLevelsCompleted, delta);
					ModifyNumCompletedLevels(deckVO.deckName, deltaChange);
					delta -= deltaChange;
					
					// Get out of here if we are done assigning levels
					if (delta <= 0)
					{
						break;
					}
				}
			}
		}
		else if (delta < 0)
		{
			foreach (DeckConfigVO deckVO in AllDecks.Reverse())
			{
				// First find a deck that has completed levels
				int deckLevelsCompleted = GetNumCompletedLevels(deckVO.deckName);
				if (deckLevelsCompleted > 0)
				{
					// Modify this deck's completed level count
					int deltaChange = Mathf.Min(deckLevelsCompleted, -1 * delta);
					ModifyNumCompletedLevels(deckVO.deckName, -1 * deltaChange);
					delta += deltaChange;
					
					// Get out of here if we do not need to stop modifying - note that
					// this could mess up our unlocked decks system, but a happy edge-case
					// that might not break something, and that we don't plan on triggering
					if (delta >= 0)
					{
						break;
					}
					else
					{
						// Only a deck that was emptied completely, with delta still remaining, is
						// relocked. The deck where the removal stops keeps its unlock.
						ModifyDeckUnlockedState(deckVO.deckName, false);
					}
				}
			}
		}
	}
	
	public int GetTotalNumCompletedLevels()
	{
		int totalCompleted = 0;
		foreach (KeyValuePair<string, DeckProgressionState> state in deckStates)
		{
			totalCompleted += state.Value.CompletedLevelsCount;
		}
		return totalCompleted;
	}

	// Get number of unlocked decks
	public int GetUnlockedDeckCount()
	{
		// Counts only decks that have a state entry, so configured decks that have never been
		// touched count as locked.
		return deckStates.Count(x => x.Value.Unlocked);
	}

	// Get last unlocked deck ( MAX(UNLOCKED DECKS) ) if current deck is last unlock
	// return current deck (last deck ) if all object unlocked
	public DeckConfigVO GetLastUnlockedDeck()
	{
		DeckConfigVO lastUnlockedDeck = null;

		foreach( DeckConfigVO deck in AllDecks )
		{
			if( GetDeckUnlockedState(deck.deckName) == false )
			{
				if( lastUnlockedDeck == null )
				{
					return deck;
				}
				else
				{
					return lastUnlockedDeck;
				}
			}
			else
			{
				lastUnlockedDeck = deck;
			}
		}
		return lastUnlockedDeck;
	}
	
	public void ModifyDeckUnlockedState(string deckName, bool unlockedState)
	{
		if (!deckStates.ContainsKey(deckName))
		{
			deckStates[deckName] = new DeckProgressionState();
		}
		bool oldUnlocked = deckStates[deckName].Unlocked;
		bool newUnlocked = unlockedState;
		if (oldUnlocked != newUnlocked)
		{
			if(newUnlocked)
			{
				// Quest progress is reported only on a locked-to-unlocked transition, so repeated
				// unlock calls count once.
				DailyQuests.Instance.ReportProgress(DailyQuests.QuestType.DeckUnlocks, 1);
			}
			
			deckStates[deckName].Unlocked = newUnlocked;
			MarkDirty();
			
			if (DeckUnlockedStateUpdated != null)
			{
				DeckUnlockedStateUpdated(deckName, newUnlocked, oldUnlocked);
			}
		}
	}

	public bool GetDeckUnlockedState(string deckName)
	{
		if (deckStates.ContainsKey(deckName))
		{
			return deckStates[deckName].Unlocked;
		}
		else
		{
			return false;
		}
	}
	
	public void ModifyDeckPackPurchasedState(string deckPackName, bool purchasedState)
	{
		if(!deckPackStates.ContainsKey(deckPackName))
		{
			deckPackStates[deckPackName] = new DeckPackProgressionState();
		}
		bool oldPurchased = deckPackStates[deckPackName].Purchased;
		bool newPurchased = purchasedState;
		if(oldPurchased != newPurchased)
		{
			deckPackStates[deckPackName].Purchased = newPurchased;
			MarkDirty();
			
			if(DeckPackPurchasedStateUpdated != null)
			{
				DeckPackPurchasedStateUpdated(deckPackName, newPurchased, oldPurchased);
			}
		}
	}
	
	public bool GetDeckPackPurchasedState(string deckPackName)
	{
		if(deckPackStates.ContainsKey(deckPackName))
		{
			return deckPackStates[deckPackName].Purchased;
		}
		else
		{
			return false;
		}
	}

	public void ForceUnlockNextDeckPack()
	{
		// Picks the first unpurchased pack in the active order, so packs are force-unlocked
		// strictly in sequence.
		DeckPack nextDeckPack = DeckPackOrder.FirstOrDefault(x => !GetDeckPackPurchasedState(x.Name));
		if(nextDeckPack != null)
		{
			ModifyDeckPackPurchasedState(nextDeckPack.Name, true);
			
			if(UnlockStateForceChanged != null)
			{
				UnlockStateForceChanged();
			}
		}
	}

	// Player stats
	public void IncrementTotalRoundsStarted()
	{
		TotalRoundsStarted++;
		MarkDirty();
	}
	
	public void IncrementTotalRoundsWon()
	{
		TotalRoundsWon++;
		MarkDirty();
	}
	
	public void DecrementTotalRoundsWon()
	{
		// There is no floor here, so the count can go below zero.
		TotalRoundsWon--;
		MarkDirty();
	}
	
	public void ResetProgress()
	{
		currentDeck = FirstDeck;
		
		deckStates.Clear();
		// After a reset only the first deck is unlocked and only the first pack in DeckPackOrder
		// is purchased. FirstDeck throws if there are no decks.
		deckStates[currentDeck.deckName] = new DeckProgressionState();
		deckStates[currentDeck.deckName].Unlocked = true;
		
		deckPackStates.Clear();
		if(DeckPackOrder.Length > 0)
		{
			deckPackStates[DeckPackOrder[0].Name] = new DeckPackProgressionState();
			deckPackStates[DeckPackOrder[0].Name].Purchased = true;
		}
		
		MarkDirty();
		
		// Fire off change messages so everything else catches the updates
		foreach (KeyValuePair<string, DeckProgressionState> state in deckStates)
		{
			if (NumCompletedLevelsUpdated != null)
			{
				// Old and new values are passed as the same value, which lets listeners refresh
				// from the reset state without seeing a change.
				NumCompletedLevelsUpdated(state.Key, state.Value.CompletedLevelsCount, state.Value.CompletedLevelsCount);
			}
			if (DeckUnlockedStateUpdated != null)
			{
				DeckUnlockedStateUpdated(state.Key, state.Value.Unlocked, state.Value.Unlocked);
			}
		}
	}
	
	#region Serialization
	public override Dictionary<string, object> Serialize()
	{
		// Serialize the current deck
		Dictionary<string, object> serializedData = new Dictionary<string, object>();
		if(currentDeck != null)
		{
			serializedData["current-deck"] = currentDeck.deckName;
		}
		
		// Serialize all the decks
		if(deckStates != null)
		{
			Dictionary<string, Dictionary<string, object>> serializedDeckStates = new Dictionary<string, Dictionary<string, object>>();
			foreach(KeyValuePair<string, DeckProgressionState> state in deckStates)
			{
				if (state.Value != null)
				{
					serializedDeckStates[state.Key] = state.Value.ToDictionary();
				}
			}
			serializedData["progression-states"] = serializedDeckStates;
		}

		// Serialize all the deck packs
		if(deckPackStates != null)
		{
			Dictionary<string, Dictionary<string, object>> serializedPackStates = new Dictionary<string, Dictionary<string, object>>();
			foreach(KeyValuePair<string, DeckPackProgressionState> state in deckPackStates)
			{
				if(state.Value != null)
				{
					serializedPackStates[state.Key] = state.Value.ToDictionary();
				}
			}
			serializedData["pack-status"] = serializedPackStates;
		}
		
		serializedData["total-rounds-started"] = TotalRoundsStarted;
		serializedData["total-rounds-won"] = TotalRoundsWon;
		serializedData["next-pattern-index"] = NextPatternIndex;
		
		return serializedData;
	}
	
	public override void Deserialize(Dictionary<string, object> serialized)
	{
		// Deserialize deck states down first, since the current deck may depend on it
		Dictionary<string, object> serializedDeckPackStates = null;
		Dictionary<string, object> serializedDeckStates = null;
		if (serialized.ContainsKey("pack-status"))
		{
			serializedDeckPackStates = serialized["pack-status"] as Dictionary<string, object>;
		}
		if(serialized.ContainsKey("progression-states"))
		{
			serializedDeckStates = serialized["progression-states"] as Dictionary<string, object>;
		}
		// States are restored before current-deck is resolved because the current deck may depend
		// on them.
		InitializeStates(serializedDeckPackStates, serializedDeckStates);
		
		// An unknown saved deck name resolves to null here. Only a missing key falls back to
		// FirstDeck.
		currentDeck = serialized.ContainsKey("current-deck") ? GetDeckConfigByName(serialized["current-deck"] as string) : FirstDeck;
		// These direct casts need the stored values to be boxed ints, and any other numeric type
		// throws.
		TotalRoundsStarted = serialized.ContainsKey("total-rounds-started") ? (int)serialized["total-rounds-started"] : 0;
		TotalRoundsWon = serialized.ContainsKey("total-rounds-won") ? (int)serialized["total-rounds-won"] : 0;
		NextPatternIndex = serialized.ContainsKey("next-pattern-index") ? (int)serialized["next-pattern-index"] : 0;
	}
	
	private void InitializeStates(Dictionary<string, object> savedDeckPackStates, Dictionary<string, object> savedDeckStates)
	{
		// Initialize things, set to defaults if nothing is saved
		deckPackStates = new Dictionary<string, DeckPackProgressionState>();
		// Both maps are rebuilt from the configured packs and decks only, so saved entries for
		// names no longer configured are dropped.
		deckStates = new Dictionary<string, DeckProgressionState>();
		foreach(DeckPack deckPack in DeckPackOrder)
		{
			// Configure the deck pack state
			object deckPackState = savedDeckPackStates != null && savedDeckPackStates.ContainsKey(deckPack.Name) ? savedDeckPackStates[deckPack.Name] : null;
			DeckPackProgressionState packState = new DeckPackProgressionState(deckPackState as Dictionary<string, object>);
			// Additional alternate deck pack names may exist for the same name, but need to apply a merge in this way and then delete the alternate states after saving
			foreach(string altName in deckPack.AlternateUnlockNames)
			{
				// Progress saved under a pack's alternate names is folded into the pack's current
				// name. Only the current name is written back on the next save.
				packState.MergeAlternateState(new DeckPackProgressionState(savedDeckPackStates != null && savedDeckPackStates.ContainsKey(altName) ? savedDeckPackStates[altName] as Dictionary<string, object> : null));
			}
			deckPackStates.Add(deckPack.Name, packState);
			
			// Configure the deck states in this pack
			foreach(DeckConfigVO deckConfig in deckPack.Decks)
			{
				object deckProgressionState = savedDeckStates != null && savedDeckStates.ContainsKey(deckConfig.deckName) ? savedDeckStates[deckConfig.deckName] : null;
				deckStates.Add(deckConfig.deckName, new DeckProgressionState(deckProgressionState as Dictionary<string, object>));
			}
		}
		if(DeckPackOrder.Length > 0)
		{
			// The first pack in the active order is always treated as purchased, whatever was
			// saved.
			deckPackStates[DeckPackOrder[0].Name].Purchased = true;
		}
		
		// Recomputes unlocks from completed counts, so a deck that follows a deck whose first tier
		// is complete unlocks even if the save did not record it.
		UnlockNewDecks();
	}
	
	// Migrate old save data
	public override void DeserializeLegacy(Dictionary<string, object> serialized, string version)
	{
		if (version == "1.0")
		{
			// Legacy data is broken up into 2 separate blobs, so we need to restore them first
			const string deckPackStatusSaveKey = BASE_SAVE_KEY + ".packStatus";
			const string deckProgressionSaveKey = BASE_SAVE_KEY + ".progression";
			Dictionary<string, object> serializedPackData = null;
			Dictionary<string, object> serializedProgressionData = null;
			if(SaveData.HasKey(deckPackStatusSaveKey))
			{
				string serializedText = SaveData.GetString(deckPackStatusSaveKey, string.Empty, version);
				try
				{
					serializedPackData = Json.Deserialize(serializedText) as Dictionary<string, object>;
				}
				catch(Exception e)
				{
					Debug.LogError("Error parsing deck pack status: " + e);
				}
				
				// Each legacy key is deleted even when parsing fails, so a corrupt blob is
				// discarded rather than retried.
				SaveData.DeleteKey(deckPackStatusSaveKey);
			}
			if(SaveData.HasKey(deckProgressionSaveKey))
			{
				string serializedText = SaveData.GetString(deckProgressionSaveKey, string.Empty, version);
				try
				{
					serializedProgressionData = Json.Deserialize(serializedText) as Dictionary<string, object>;
				}
				catch(Exception e)
				{
					Debug.LogError("Error parsing deck progression: " + e);
				}
				
				SaveData.DeleteKey(deckProgressionSaveKey);
			}
			// The legacy pack and progression blobs are passed in the same shape as the current
			// format's pack-status and progression-states.
			InitializeStates(serializedPackData, serializedProgressionData);
			
			// Retrieve all the remaining values
			const string currentDeckSaveKey = BASE_SAVE_KEY + ".currentDeck";
			if(SaveData.HasKey(currentDeckSaveKey))
			{
				currentDeck = GetDeckConfigByName(SaveData.GetString(currentDeckSaveKey, string.Empty, version));
				SaveData.DeleteKey(currentDeckSaveKey);
			}
			if(currentDeck == null)
			{
				currentDeck = FirstDeck;
			}
			
			TotalRoundsStarted = SaveData.GetInt(BASE_SAVE_KEY + ".totalRoundsStarted", 0, version);
			SaveData.DeleteKey(BASE_SAVE_KEY + ".totalRoundsStarted");
			TotalRoundsWon = SaveData.GetInt(BASE_SAVE_KEY + ".totalRoundsWon", 0, version);
			SaveData.DeleteKey(BASE_SAVE_KEY + ".totalRoundsWon");
		}
	}
	#endregion

	#region Cloud Serialization
	public void MergeCloudData(IPlatformCloudDataStore dataStore)
	{
		// Apply possible level delta and unlock a deck pack
		int numUnlockedDeckPacks = dataStore.GetInt("numUnlockedDeckPacks", -1);
		if(numUnlockedDeckPacks >= 2 && PlayerSingleton.Get<RuntimeConfiguration>().GetBoolValue(EASED_DECKPACK_ORDER_RUNTIME_KEY, EASED_DECKPACK_ORDER_DEFAULT))
		{
			// The eased order has one more pack ahead of the cloud count, so a cloud count of 2 or
			// more is shifted up by one. A missing value (-1) or a count below 2 is left as is.
			numUnlockedDeckPacks++;
		}

		// Loop through all the deck packs to explictly detect newly unlocked packs.
		List<DeckPack> queued = new List<DeckPack>(); // use lists because they support adding range
		List<DeckPack> unlocked = new List<DeckPack>();
		int index = -1;
		foreach(DeckPack deckPack in DeckPackOrder)
		{
			index++;
			bool cloudUnlocked = numUnlockedDeckPacks > index || new string[]{deckPack.Name}.Concat(deckPack.AlternateUnlockNames).Any(x => dataStore.GetInt("deckPackPurchased." + x, 0) > 0);
			bool alreadyUnlocked = GetDeckPackPurchasedState(deckPack.Name);

			if(cloudUnlocked && !alreadyUnlocked)
			{
				// Add these queued decks in order because they all can be unlocked now
				unlocked.AddRange(queued);
				queued.Clear();
				
				// Add this deck to the list of decks to unlock
				unlocked.Add(deckPack);
			}
			// Queue this deck to possibly unlock in the future
			// It may not be newly unlocked, so need explicit !alreadyUnlocked check as well
			else if(!alreadyUnlocked)
			{
				queued.Add(deckPack);
			}
		}
		
		foreach(DeckPack deckPack in unlocked)
		{
			ModifyDeckPackPurchasedState(deckPack.Name, true);
		}
		
		bool unlockedMore = false;
		DeckConfigVO[] deckOrder = AllDecks.ToArray();
		for(int i = 0; i < deckOrder.Length; i++)
		{
			DeckConfigVO deckVO = deckOrder[i];
			int clientLevelCount = GetNumCompletedLevels(deckVO.deckName);
			// Cloud level counts are keyed by deck position in AllDecks, so changing the deck
			// order maps counts onto different decks.
			int cloudLevelCount = dataStore.GetInt("levelsCompleted." + i, -1);
			// The merge only ever raises local counts, and the default of -1 means a missing key
			// never applies.
			if(cloudLevelCount > clientLevelCount)
			{
				unlockedMore = true;
				ModifyNumCompletedLevels(deckVO.deckName, cloudLevelCount - clientLevelCount);
			}
		}
		
		// Only fire this if deck packs were unlocked to reduce coupling
		if(unlocked.Count > 0 || unlockedMore)
		{
			if(UnlockStateForceChanged != null)
			{
				UnlockStateForceChanged();
			}
		}
	}

	public void UpdateCloudData(IPlatformCloudDataStore dataStore)
	{
		// Serialize all the packs
		foreach(DeckPack deckPack in DeckPackOrder)
		{
			if(GetDeckPackPurchasedState(deckPack.Name))
			{
				// Only purchased packs are written. A purchase is never cleared from the cloud.
				dataStore.SetInt("deckPackPurchased." + deckPack.Name, 1);
			}
		}
		
		// Serialize all the levels
		DeckConfigVO[] deckOrder = AllDecks.ToArray();
		for(int i = 0; i < deckOrder.Length; i++)
		{
			DeckConfigVO deckVO = deckOrder[i];
			int levelCount = GetNumCompletedLevels(deckVO.deckName);
			string levelCountKey = "levelsCompleted." + i;
			int cloudLevelCount = dataStore.GetInt(levelCountKey, -1);
			// Writes only when the local count is higher, so the cloud keeps the maximum across
			// devices.
			if(cloudLevelCount < levelCount)
			{
				dataStore.SetInt(levelCountKey, levelCount);
			}
		}
	}
	#endregion
	
	#region Unity lifecycle
	private void Start()
	{
		// Assumes ClientStoreSingleton exists and already carries a GoodsGranter when Start runs.
		// The handler is never unsubscribed.
		ClientStoreSingleton.Instance.GetComponent<GoodsGranter>().GoodsGranted += OnGoodsGranted;
	}
	#endregion
	
	private void DeleteSaveData()
	{
		SaveData.DeleteKey(BASE_SAVE_KEY + ".currentDeck");
		SaveData.DeleteKey(BASE_SAVE_KEY + ".progression");
	}
	
	private DeckConfigVO GetDeckConfigByName(string name)
	{
		return AllDecks.FirstOrDefault(deck => { return deck.deckName == name; });
	}
	
	private void UnlockNewDecks()
	{
		bool lastDeckUnlocked = false;
		foreach(DeckConfigVO deckVO in AllDecks)
		{
			if (!deckStates.ContainsKey(deckVO.deckName))
			{
				deckStates[deckVO.deckName] = new DeckProgressionState();
			}
			
			int completedLevelsCount = deckStates[deckVO.deckName].CompletedLevelsCount;
			// A deck unlocks if it has progress or if the previous deck's first tier is complete.
			// The method only ever unlocks and never relocks.
			if (lastDeckUnlocked || completedLevelsCount > 0)
			{
				ModifyDeckUnlockedState(deckVO.deckName, true);
			}
			// Requires every deck to have at least one tier, otherwise indexing levelTiers[0]
			// throws.
			lastDeckUnlocked = completedLevelsCount >= deckVO.levelTiers[0];
		}
	}
	
	private void OnGoodsGranted(List<GrantedGood> restoredItems)
	{
		// Unlock all deck packs that were restored
		List<DeckPack> queued = new List<DeckPack>(); // use lists because they support adding range
		List<DeckPack> unlocked = new List<DeckPack>();
		foreach(DeckPack deckPack in DeckPackOrder)
		{
			// Restored packs are matched by exact pack name only. Alternate names are not checked
			// here.
			bool wasRestored = restoredItems.Any(g => { return g.Type == GrantedGood.TYPE_DECK && g.Subtype == deckPack.Name; });
			bool alreadyUnlocked = GetDeckPackPurchasedState(deckPack.Name);
			if(wasRestored && !alreadyUnlocked)
			{
				// Add these queued decks in order because they all can be unlocked now
				unlocked.AddRange(queued);
				queued.Clear();
				
				// Add this deck to the list of decks to unlock
				unlocked.Add(deckPack);
			}
			// Queue this deck to possibly unlock in the future
			// It may not be newly unlocked, so need explicit !alreadyUnlocked check as well
			else if(!alreadyUnlocked)
			{
				queued.Add(deckPack);
			}
		}
		
		foreach(DeckPack deckPack in unlocked)
		{
			ModifyDeckPackPurchasedState(deckPack.Name, true);
		}

		// Apply star and decrement quantities
		foreach(GrantedGood grantedGood in restoredItems.Where(g => { return g.Type == GrantedGood.TYPE_STARS; }))
		{
			if(grantedGood.Subtype == GrantedGood.SUBTYPE_STARS_ABSOLUTE)
			{
				// Doing this math here is not super pretty, but internally ModifyNumCompletedLevels handles the logic of limiting the count
				// to within an appropriate range.
				ModifyTotalNumCompletedLevels(grantedGood.Quantity - GetTotalNumCompletedLevels());
			}
			else if(grantedGood.Subtype == GrantedGood.SUBTYPE_STARS_RELATIVE)
			{
				ModifyTotalNumCompletedLevels(grantedGood.Quantity);				
			}
		}

		// Fires on every grant, even when nothing changed.
		if(UnlockStateForceChanged != null)
		{
			UnlockStateForceChanged();
		}
	}
}
