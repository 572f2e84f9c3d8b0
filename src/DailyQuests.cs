/*
 * Keeps one set of daily quests for the player, saved and loaded under "current-quests", built
 * from the configured objectives and paid out through point-based reward tiers. Initialize applies
 * server overrides to reward points, reward tiers and objectives. It then starts a loop that
 * checks once a second whether a new set is due. The SeenComplete reset in Initialize only reaches
 * quests that were loaded before it runs. Generation, progress, collection and the seen flags each
 * call MarkDirty and raise CurrentDailyQuestsUpdated, which the dialog listens to while it is
 * open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AmplitudeNS.MiniJSON;
using UnityEngine;

public class DailyQuests : GameSerializableComponent
{
	/// <summary>
	/// QUESTS_PER_DAY caps how many quests GenerateNewQuests adds. Difficulty values run from 0 to
	/// DIFFICULTIES - 1 and index Requirements, _rewardPoints and REPORTING_DIFFICULTIES.
	/// </summary>
	public static readonly int QUESTS_PER_DAY = 3;
	public static readonly int DIFFICULTIES = 3;
	public static readonly string[] REPORTING_DIFFICULTIES = { "Easy", "Medium", "Hard" };
	/// <summary>
	/// Filled in with each objective's _serverConfigKey to form the runtime configuration key read
	/// by PollServerValues.
	/// </summary>
	private const string SERVER_CONFIG_KEY_FORMAT = "DailyQuests.Objective.{0}";

	/// <summary>
	/// Starts with an empty handler, so raising the event with no subscribers does not throw.
	/// </summary>
	public event EventHandler CurrentDailyQuestsUpdated = (a, b) => {};


	/// <summary>
	/// Set in Awake by the first instance only.
	/// </summary>
	public static DailyQuests Instance { get; private set; }
	public override string SerializationKey { get { return "daily-quests"; } }
	public QuestSet CurrentQuests { get; private set; }

	/// <summary>
	/// Looked up by Type, taking the first match, whether or not the entry is active.
	/// </summary>
	[SerializeField] private ObjectiveEntry[] _objectives;
	/// <summary>
	/// Indexed by quest difficulty to give each quest's points.
	/// </summary>
	[SerializeField] private int[] _rewardPoints;
	[SerializeField] private RewardEntry[] _rewards;


	/// <summary>
	/// If the stored data is missing, null or throws while parsing, CurrentQuests ends up null, and
	/// CheckQuestRefresh then builds a fresh set on its next tick. The event is raised in every
	/// case.
	/// </summary>
	public override void Deserialize(Dictionary<string, object> serialized)
	{
		CurrentQuests = null;
		if ( serialized != null && serialized.ContainsKey("current-quests") )
		{
			var data = serialized["current-quests"];
			try
			{
				if (data != null)
				{
					CurrentQuests = new QuestSet();
					CurrentQuests.Deserialize(data);
				}
			}
			catch (Exception ex)
			{
				CurrentQuests = null;
				Debug.LogException(ex);
			}
		}

		CurrentDailyQuestsUpdated(this, EventArgs.Empty);
	}

	public override void DeserializeLegacy(Dictionary<string, object> serialized, string version)
	{
		Deserialize(serialized);
	}

	/// <summary>
	/// A null set is written as null, and Deserialize reads it back as null.
	/// </summary>
	public override Dictionary<string, object> Serialize()
	{
		var output = new Dictionary<string, object> {
			{ "current-quests", ( CurrentQuests != null ? CurrentQuests.Serialize() : null ) }
		};
		return output;
	}

	public void Initialize()
	{
		var runtimeConfig = PlayerSingleton.Get<RuntimeConfiguration>();
		// The inspector values are passed as the default, so they stay when the key is absent.
		_rewardPoints = runtimeConfig.GetIntSequence("DailyQuests.RewardPoints", _rewardPoints).ToArray();
		var rewardsData = runtimeConfig.GetJson("DailyQuests.Rewards", null);
		if (rewardsData != null)
		{
			var rewardsDataList = rewardsData as IList<object>;
			if (rewardsDataList != null)
			{
				try
				{
					// An entry that throws stops ToArray before the assignment, so _rewards keeps
					// its previous tiers.
					_rewards = rewardsDataList.Select(x => { var entry = new RewardEntry(); entry.Deserialize(x); return entry; }).ToArray();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		foreach ( var objective in _objectives )
		{
			objective.PollServerValues(runtimeConfig);
		}

		if (CurrentQuests != null)
		{
			// If a requirement was raised, a quest that was already seen as complete loses that
			// flag. For example, with progress 6 and a requirement now 8, the completion can be
			// shown again once 8 is reached.
			foreach (var quest in CurrentQuests.Quests)
			{
				if (quest.SeenComplete && !IsQuestComplete(quest))
				{
					quest.SeenComplete = false;
				}
			}
		}

		StartCoroutine(CheckQuestRefresh());
	}

	/// <summary>
	/// All returns true for an empty array, so a set with no quests counts as complete.
	/// </summary>
	public bool IsQuestSetComplete(QuestSet questSet)
	{
		return questSet.Quests.All(IsQuestComplete);
	}

	public bool IsQuestComplete(Quest quest)
	{
		// With no objective for the type the amount is 0, so the quest counts as complete at any
		// progress.
		return ( quest.CurrentProgress >= GetObjectiveAmount(quest) );
	}

	public int GetObjectiveAmount(Quest quest)
	{
		return GetObjectiveAmount(GetObjective(quest), quest.Difficulty);
	}

	public int GetObjectiveAmount(QuestType questType, int difficulty)
	{
		return GetObjectiveAmount(GetObjective(questType), difficulty);
	}

	public int GetObjectiveAmount(ObjectiveEntry objective, int difficulty)
	{
		// The difficulty must be a valid index into Requirements; a null objective gives 0.
		return ( objective != null ? objective.Requirements[difficulty] : 0 );
	}

	public ObjectiveEntry GetObjective(Quest quest)
	{
		return GetObjective(quest.Type);
	}

	public ObjectiveEntry GetObjective(QuestType questType)
	{
		return _objectives.FirstOrDefault(x => ( x.Type == questType ));
	}

	public int GetRewardPoints(Quest quest)
	{
		return _rewardPoints[quest.Difficulty];
	}

	public int GetRewardPoints(QuestSet questSet)
	{
		// For example, with _rewardPoints {1,2,3} and quests at difficulties 0, 1 and 2, the total
		// is 6.
		return questSet.Quests.Sum(x => GetRewardPoints(x));
	}

	public RewardEntry GetRewardTier(int rewardPoints)
	{
		// Picks the highest tier whose MinimumPoints is at or below the points. With tiers at 0, 4
		// and 7, a score of 6 gives the 4 tier. It returns null if the score is below every tier.
		return _rewards.OrderByDescending(x => x.MinimumPoints).FirstOrDefault(x => ( rewardPoints >= x.MinimumPoints ));
	}

	public RewardEntry GetRewardTier(QuestSet questSet)
	{
		return GetRewardTier(GetRewardPoints(questSet));
	}

	public int GetQuestSetReward(QuestSet questSet)
	{
		return GetRewardTier(questSet).Coins;
	}

	/// <summary>
	/// Does not check that the quests are complete or not yet collected. It returns the coins for
	/// the set's tier, or 0 when there is no set.
	/// </summary>
	public int CollectCurrentQuests()
	{
		if ( CurrentQuests != null )
		{
			CurrentQuests.Collected = true;
			MarkDirty();

			var reward = GetQuestSetReward(CurrentQuests);
			var levelID = PlayerSingleton.Get<PlayerStatistics>().ThisSession.RoundsPlayed;
			// The tier's position in ascending MinimumPoints order picks the reporting name: the
			// lowest tier gives "Easy", the next "Medium", the third "Hard".
			var rewardTier = Array.IndexOf(_rewards.OrderBy(x => x.MinimumPoints).ToArray(), GetRewardTier(CurrentQuests));
			var reportingDifficulty = REPORTING_DIFFICULTIES[rewardTier];
			DralaNia.Count("currency_add", levelID.ToString(), "coins", reward.ToString(), DralaNia.StandardLevelFields
				.AddInl("round_id", levelID)
				.AddInl("currency_name", "coins")
				.AddInl("quantity", reward)
				.AddInl("source", string.Format("questpayout-{0}", reportingDifficulty))
			);
			SwrveManager.Count(string.Format("quest_payout_{0}", reportingDifficulty));

			CurrentDailyQuestsUpdated(this, EventArgs.Empty);

			return reward;
		}
		return 0;
	}

	/// <summary>
	/// Tries quest types in shuffled order. It keeps a type only if an active objective exists for
	/// it and at least one difficulty passes its availability check. When the player is limited,
	/// only difficulty 0 is tried. Otherwise difficulties are tried in random order and the first
	/// that passes is used. This can give fewer than QUESTS_PER_DAY quests.
	/// </summary>
	public void GenerateNewQuests()
	{
		var random = new System.Random();
		var limitDifficulty = ShouldLimitDifficulty();
		var quests = new List<Quest>();
		var allTypes = RandomUtil.RandomizeArray((int[])Enum.GetValues(typeof(QuestType)), random);
		for ( var index = 0; ( ( index < allTypes.Length ) && ( quests.Count < QUESTS_PER_DAY ) ); index += 1 )
		{
			var nextQuest = (QuestType)allTypes[index];
			// True when at least one objective of this type is active.
			if ( !_objectives.All(x => ( ( x.Type != nextQuest ) || !x.Active )) )
			{
				var difficulties = ( limitDifficulty ? new int[] { 0 } : RandomUtil.RandomizeArray(Enumerable.Range(0, DIFFICULTIES).ToArray(), random) );
				foreach ( var currentDifficulty in difficulties )
				{
					var meetsLevelConstraint = false;
					switch ( nextQuest )
					{
						case QuestType.BronzeRingos:
							// Ringo checks count levels in the first 1, 2 or 3 tiers of each deck.
							// Levels uses the same three-tier count as GoldRingos.
							meetsLevelConstraint |= AreRingosAvailable(GetObjectiveAmount(nextQuest, currentDifficulty), 1);
							break;
						case QuestType.SilverRingos:
							meetsLevelConstraint |= AreRingosAvailable(GetObjectiveAmount(nextQuest, currentDifficulty), 2);
							break;
						case QuestType.GoldRingos:
							meetsLevelConstraint |= AreRingosAvailable(GetObjectiveAmount(nextQuest, currentDifficulty), 3);
							break;
						case QuestType.Levels:
							meetsLevelConstraint |= AreRingosAvailable(GetObjectiveAmount(nextQuest, currentDifficulty), 3);
							break;
						case QuestType.DeckUnlocks:
							meetsLevelConstraint |= AreDecksAvailable(GetObjectiveAmount(nextQuest, currentDifficulty));
							break;
						default:
							// Types without a check are always accepted.
							meetsLevelConstraint = true;
							break;
					}

					if ( meetsLevelConstraint )
					{
						quests.Add(new Quest {
							Type = (QuestType)nextQuest,
							Difficulty = currentDifficulty
						});
						// Stops after the first accepted difficulty, so each type yields at most
						// one quest.
						break;
					}
				}
			}
		}
		CurrentQuests = new QuestSet {
			Date = DateTime.Now.Date,
			Quests = quests.ToArray()
		};
		foreach ( var quest in CurrentQuests.Quests )
		{
			// Only types with a matching objective were added, so GetObjective finds one here.
			var objectiveReportingToken = GetObjective(quest).ReportingToken;
			var questDifficultyReportingToken = REPORTING_DIFFICULTIES[quest.Difficulty];
			var reportingToken = string.Format("{0}-{1}", objectiveReportingToken, questDifficultyReportingToken);
			DralaNia.Count("quest_started", reportingToken, null, null, DralaNia.StandardCardSelectFields.AddInl("quest", reportingToken));
			SwrveManager.Count(string.Format("quest_started_{0}_{1}", objectiveReportingToken, questDifficultyReportingToken));
		}
		MarkDirty();
		CurrentDailyQuestsUpdated(this, EventArgs.Empty);
	}

	/// <summary>
	/// Advances only the first incomplete quest of the given type, capped at its amount. For
	/// example, with amount 5, progress 4 and delta 3, progress becomes 5 and completion is
	/// reported once; later calls skip the quest because it is complete. A delta of zero or less
	/// changes nothing.
	/// </summary>
	public void ReportProgress(QuestType questType, int progressDelta = 1)
	{
		if ( CurrentQuests == null )
		{
			return;
		}

		var nextQuestOfType = CurrentQuests.Quests.FirstOrDefault(x => ( ( x.Type == questType ) && !IsQuestComplete(x) ));
		if ( nextQuestOfType != null )
		{
			var amount = GetObjectiveAmount(nextQuestOfType);
			var oldProgress = nextQuestOfType.CurrentProgress;
			var newProgress = Math.Min(( oldProgress + progressDelta ), amount);
			if ( ( newProgress > oldProgress ) )
			{
				if ( ( newProgress == amount ) )
				{
					var objectiveReportingToken = GetObjective(nextQuestOfType).ReportingToken;
					var questDifficultyReportingToken = REPORTING_DIFFICULTIES[nextQuestOfType.Difficulty];
					var reportingToken = string.Format("{0}-{1}", objectiveReportingToken, questDifficultyReportingToken);
					DralaNia.Count("quest_complete", reportingToken, null, null, DralaNia.StandardCardSelectFields.AddInl("quest", reportingToken));
					SwrveManager.Count(string.Format("quest_complete_{0}_{1}", objectiveReportingToken, questDifficultyReportingToken));
				}
				// Gives the same capped value as newProgress.
				nextQuestOfType.CurrentProgress = Math.Min(( nextQuestOfType.CurrentProgress + progressDelta ), GetObjectiveAmount(nextQuestOfType));
				MarkDirty();
				CurrentDailyQuestsUpdated(this, EventArgs.Empty);
			}
		}
	}

	public void MarkQuestCompleteSeen(Quest quest)
	{
		quest.SeenComplete = true;
		MarkDirty();
		CurrentDailyQuestsUpdated(this, EventArgs.Empty);
	}

	/// <summary>
	/// The refresh loop compares Date with today for inequality, so any date other than today can
	/// cause the set to be replaced.
	/// </summary>
	public void ForceSetCurrentQuestsDate(DateTime newDate)
	{
		if ( CurrentQuests == null )
		{
			return;
		}
		CurrentQuests.Date = newDate;
		MarkDirty();
		CurrentDailyQuestsUpdated(this, EventArgs.Empty);
	}

	public void MarkCurrentQuestsSeen()
	{
		// The early return matters because the dialog's Refresh calls this method and also handles
		// the event. Without it, Refresh would raise the event, which calls Refresh again, over
		// and over.
		if ( CurrentQuests == null || CurrentQuests.Seen )
		{
			return;
		}
		CurrentQuests.Seen = true;
		MarkDirty();
		CurrentDailyQuestsUpdated(this, EventArgs.Empty);
	}

	void Awake()
	{
		if ( Instance == null )
		{
			Instance = this;
		}
	}

	/// <summary>
	/// Builds a new set when there is none, or when the set's date is not today and the set is
	/// either incomplete or already collected. A completed but uncollected set from another day is
	/// kept until it is collected.
	/// </summary>
	private IEnumerator CheckQuestRefresh()
	{
		var delay = new WaitForSeconds(1);
		while ( true )
		{
			var today = DateTime.Now.Date;
			if ( ( CurrentQuests == null ) || ( CurrentQuests.Date != today && ( !IsQuestSetComplete(CurrentQuests) || CurrentQuests.Collected ) ) )
			{
				GenerateNewQuests();
			}

			yield return delay;
		}
	}

	/// <summary>
	/// Each deck adds the sum of its first `tiers` entries of levelTiers, minus its completed
	/// levels, with a floor of zero. For example, with tiers 2, levelTiers {3,4,5} and 2 completed,
	/// the deck adds 5. The check is made inside the loop, so with no decks the result is false
	/// even when required is 0.
	/// </summary>
	private bool AreRingosAvailable(int required, int tiers)
	{
		var count = 0;
		var progress = PlayerSingleton.Get<PlayerProgression>();
		foreach ( var deck in progress.AllDecks )
		{
			count += Math.Max(0, ( deck.levelTiers.Take(tiers).Sum() - progress.GetNumCompletedLevels(deck.deckName) ));
			if ( ( count >= required ) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts unlocked decks and returns true as soon as the count reaches required.
	/// </summary>
	private bool AreDecksAvailable(int required)
	{
		var count = 0;
		var progress = PlayerSingleton.Get<PlayerProgression>();
		foreach ( var deck in progress.AllDecks )
		{
			count += ( progress.GetDeckUnlockedState(deck.deckName) ? 1 : 0 );
			if ( ( count >= required ) )
			{
				return true;
			}
		}
		return false;
	}

	private bool ShouldLimitDifficulty()
	{
		var runtimeConfig = PlayerSingleton.Get<RuntimeConfiguration>();
		// With the defaults, the player is held to easy quests while fewer than 7 levels are
		// completed or while they have fewer than 1000 coins.
		return ( ( PlayerSingleton.Get<PlayerProgression>().GetTotalNumCompletedLevels() < runtimeConfig.GetIntValue("DailyQuests.ForcedEasy.LevelCount", 7) )
			|| ( PlayerSingleton.Get<CoinPurse>().Coins < runtimeConfig.GetIntValue("DailyQuests.ForcedEasy.CoinCount", 1000) ) );
	}


	public enum QuestType
	{
		// 0
		PlayGames,

		// 1
		CoinScore,

		// 2
		Slingos,

		// 3
		DoubleSlingos,

		// 4
		TripleSlingos,

		// 5
		QuadrupleSlingos,

		// 6
		BronzeRingos,

		// 7
		SilverRingos,

		// 8
		GoldRingos,

		// 9
		Levels,

		// 10
		DeckUnlocks,

		// 11
		FullCards,

		// 12
		ThreeOfAKinds,

		// 13
		TwoPairs,

		// 14
		BigPokerWins
	}

	[Serializable]
	public class ObjectiveEntry
	{
		[SerializeField] private QuestType _type;
		[SerializeField] private int[] _requirements;
		[SerializeField] private string _reportingToken;
		[SerializeField] private string _serverConfigKey;
		[SerializeField] private bool _active = true;

		public bool Active { get { return _active; } }
		public QuestType Type { get { return _type; } }
		public int[] Requirements { get { return _requirements; } }
		public string ReportingToken { get { return _reportingToken; } }


		/// <summary>
		/// Only the keys present in the JSON override the inspector values. On a parse or cast
		/// error the exception is logged, and a field already assigned before the error keeps its
		/// new value.
		/// </summary>
		public void PollServerValues(RuntimeConfiguration runtimeConfig)
		{
			var serverConfigKey = string.Format(SERVER_CONFIG_KEY_FORMAT, _serverConfigKey);
			var data = runtimeConfig.GetValue(serverConfigKey, null);
			if (data != null)
			{
				try
				{
					var dictData = Json.Deserialize(data) as Dictionary<string, object>;
					if (dictData != null)
					{
						if (dictData.ContainsKey("active"))
						{
							_active = (bool)dictData["active"];
						}

						if (dictData.ContainsKey("requirements"))
						{
							_requirements = (dictData["requirements"] as IList).Cast<int>().ToArray();
						}
					}
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	[Serializable]
	public class RewardEntry
	{
		[SerializeField] private int _minimumPoints;
		[SerializeField] private int _coins;

		public int MinimumPoints { get { return _minimumPoints; } }
		public int Coins { get { return _coins; } }


		/// <summary>
		/// Input that is not a dictionary leaves both fields unchanged.
		/// </summary>
		public void Deserialize(object serialized)
		{
			var serializedDict = serialized as Dictionary<string, object>;
			if ( serializedDict != null )
			{
				_minimumPoints = (int)serializedDict["minimum-points"];
				_coins = (int)serializedDict["coins"];
			}
		}
	}

	public class QuestSet
	{
		public DateTime Date { get; set; }
		public Quest[] Quests { get; set; }
		public bool Collected { get; set; }
		// NOTE: Not every quest in a quest set will have its completion seen, because the dialog marks things as seen when it opens/closes
		public bool Seen { get; set; }


		public object Serialize()
		{
			// The date is stored as a string of its Ticks, and Deserialize reads it back as local
			// time.
			return new Dictionary<string, object> {
				{ "date", Date.Ticks.ToString() },
				{ "quests", Quests.Select(x => x.Serialize()).ToArray() },
				{ "collected", Collected },
				{ "seen", Seen }
			};
		}

		public void Deserialize(object serialized)
		{
			var serializedList = serialized as Dictionary<string, object>;
			if ( serializedList != null )
			{
				Date = new DateTime(long.Parse((string)serializedList["date"]), DateTimeKind.Local);
				Quests = ( (IList<object>)serializedList["quests"] ).Select(x => { var questData = new Quest(); questData.Deserialize(x); return questData; }).ToArray();
				Collected = (bool)serializedList["collected"];
				// A missing "seen" key is read as false.
				Seen = ( serializedList.ContainsKey("seen") && ( (bool)serializedList["seen"] ) );
			}
		}
	}

	public class Quest
	{
		public QuestType Type { get; set; }
		public int Difficulty { get; set; }
		public int CurrentProgress { get; set; }
		public bool SeenComplete { get; set; }


		public object Serialize()
		{
			// The type is stored by enum name rather than by number. On load, a name that is not
			// in the enum becomes (QuestType)-1, which matches no objective.
			return new Dictionary<string, object> {
				{ "type", Enum.GetNames(typeof(QuestType))[(int)Type] },
				{ "difficulty", Difficulty },
				{ "current-progress", CurrentProgress },
				{ "seen-complete", SeenComplete }
			};
		}

		public void Deserialize(object serialized)
		{
			var serializedDict = serialized as Dictionary<string, object>;
			if ( serializedDict != null )
			{
				Type = (QuestType)Array.IndexOf(Enum.GetNames(typeof(QuestType)), serializedDict["type"]);
				Difficulty = (int)serializedDict["difficulty"];
				CurrentProgress = (int)serializedDict["current-progress"];
				SeenComplete = (bool)serializedDict["seen-complete"];
			}
		}
	}
}
