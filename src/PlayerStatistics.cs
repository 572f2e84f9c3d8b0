/*
 * Holds a player's statistics: install date, days played, session and restart counts, per-session
 * action flags, poker hand counts and line-clear counts. It converts them to and from a dictionary
 * of plain values. Every property setter calls MarkDirty. On its first call in a process run,
 * Deserialize also opens a new SessionActions entry and records today's date; later calls only
 * reload the stored values. MergeCloudData and UpdateCloudData reconcile the counters with a cloud
 * store by keeping the larger value for each key, so syncing never lowers a count on either side.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenteNix.GameServices;
using UnityEngine;

public class PlayerStatistics : GameSerializableComponent, ICloudSerializable
{
	public class SessionActions
	{
		public bool PlayedRound { get; set; }

		public bool CollectedBonus { get; set; }

		/// <summary>
		/// Returns null for anything that is not an IDictionary. A missing key reads as false, but
		/// a key holding a non-bool value throws when it is unboxed.
		/// </summary>
		public static SessionActions Deserialize(object serialized)
		{
			IDictionary dictionary = serialized as IDictionary;
			if (dictionary != null)
			{
				return new SessionActions
				{
					PlayedRound = (dictionary.Contains("PlayedRound") && (bool)dictionary["PlayedRound"]),
					CollectedBonus = (dictionary.Contains("CollectedBonus") && (bool)dictionary["CollectedBonus"])
				};
			}
			return null;
		}

		public object Serialize()
		{
			return new Dictionary<string, object>
			{
				{
					"PlayedRound",
					PlayedRound
				},
				{
					"CollectedBonus",
					CollectedBonus
				}
			};
		}
	}

	public class SessionStats
	{
		public int RoundsPlayed { get; set; }

		public string SessionId { get; set; }

		public SessionStats()
		{
			// Each instance gets a fresh random GUID string, so creating a SessionStats starts a
			// distinct session id.
			SessionId = Guid.NewGuid().ToString();
		}
	}

	private DateTime __installDate;

	private List<DateTime> __daysPlayed = new List<DateTime>();

	private bool __monetized;

	private int __totalSessions;

	private int __totalRestarts;

	private List<SessionActions> __actionsBySession = new List<SessionActions>();

	private IDictionary __pokerHandCounts = new Dictionary<string, int>();

	/// <summary>
	/// One counter per index 0 to 3. MergeCloudData indexes entries 0 to 3 directly, so a loaded
	/// array shorter than four would make it throw.
	/// </summary>
	private int[] __lineClearCounts = new int[4];

	/// <summary>
	/// Set by the first Deserialize call. It limits the session increment and the new
	/// SessionActions entry to once per run, and it stops day recording on resume until stored days
	/// have been loaded.
	/// </summary>
	private bool deserializedThisSession;

	/// <summary>
	/// Deserialize keeps only the newest this-many stored entries. For example, with 25 stored it
	/// keeps the last 20, then adds one for the new session, giving 21 in memory.
	/// </summary>
	public int ActionsBySessionMaxLength = 20;

	public override string SerializationKey => "player-statistics";

	public DateTime InstallDate
	{
		get
		{
			return __installDate;
		}
		set
		{
			__installDate = value;
			MarkDirty();
		}
	}

	public List<DateTime> DaysPlayed
	{
		get
		{
			return __daysPlayed;
		}
		set
		{
			__daysPlayed = value;
			MarkDirty();
		}
	}

	public bool Monetized
	{
		get
		{
			return __monetized;
		}
		set
		{
			__monetized = value;
			MarkDirty();
		}
	}

	public int TotalSessions
	{
		get
		{
			return __totalSessions;
		}
		set
		{
			__totalSessions = value;
			MarkDirty();
		}
	}

	public int TotalRestarts
	{
		get
		{
			return __totalRestarts;
		}
		set
		{
			__totalRestarts = value;
			MarkDirty();
		}
	}

	public List<SessionActions> ActionsBySession
	{
		get
		{
			return __actionsBySession;
		}
		set
		{
			__actionsBySession = value;
			MarkDirty();
		}
	}

	public IDictionary PokerHandCounts
	{
		get
		{
			return __pokerHandCounts;
		}
		set
		{
			__pokerHandCounts = value;
			MarkDirty();
		}
	}

	public IList<int> LineClearCounts
	{
		get
		{
			return __lineClearCounts;
		}
		set
		{
			// The setter copies the list into a new array. The getter returns the array itself, so
			// writing elements through it does not call MarkDirty.
			__lineClearCounts = value.ToArray();
			MarkDirty();
		}
	}

	/// <summary>
	/// Seconds since the Unix epoch, truncated toward zero. The result is only correct if
	/// InstallDate is UTC, which is how Deserialize sets it.
	/// </summary>
	public long InstallDateUnix => (long)(InstallDate - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

	public SessionStats ThisSession { get; set; }

	public override Dictionary<string, object> Serialize()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary["Monetized"] = Monetized;
		dictionary["TotalSessions"] = TotalSessions;
		dictionary["TotalRestarts"] = TotalRestarts;
		// Dates are stored as tick strings to match the long.TryParse reads in Deserialize.
		dictionary["InstallDate"] = InstallDate.Ticks.ToString();
		dictionary["DaysPlayed"] = new List<object>(DaysPlayed.Select((DateTime dt) => dt.Ticks.ToString()));
		dictionary["ActionsBySession"] = new List<object>(ActionsBySession.Select((SessionActions x) => x.Serialize()));
		// These two are placed by reference, so the returned dictionary shares them with this
		// component.
		dictionary["PokerHandCounts"] = PokerHandCounts;
		dictionary["LineClearCounts"] = LineClearCounts;
		return dictionary;
	}

	public override void Deserialize(Dictionary<string, object> serialized)
	{
		if (serialized.ContainsKey("Monetized"))
		{
			__monetized = (bool)serialized["Monetized"];
		}
		if (serialized.ContainsKey("TotalSessions"))
		{
			// The stored count is raised by one on the first load in a process run, so the loaded
			// value already counts the current session; with no stored value this is the first
			// session.
			__totalSessions = (int)serialized["TotalSessions"] + (deserializedThisSession ? 0 : 1);
		}
		else
		{
			__totalSessions = 1;
		}
		if (serialized.ContainsKey("TotalRestarts"))
		{
			__totalRestarts = (int)serialized["TotalRestarts"];
		}
		// A missing, unparsable or non-positive value resets the install date to the current time.
		if (serialized.ContainsKey("InstallDate") && long.TryParse(serialized["InstallDate"] as string, out var result) && result > 0)
		{
			__installDate = new DateTime(result, DateTimeKind.Utc);
		}
		else
		{
			__installDate = DateTime.UtcNow;
		}
		if (serialized.ContainsKey("DaysPlayed"))
		{
			__daysPlayed.Clear();
			foreach (object item in serialized["DaysPlayed"] as List<object>)
			{
				if (long.TryParse(item as string, out var result2))
				{
					__daysPlayed.Add(new DateTime(result2, DateTimeKind.Utc));
				}
			}
		}
		if (serialized.ContainsKey("ActionsBySession"))
		{
			__actionsBySession.Clear();
			if (serialized["ActionsBySession"] is List<object> source)
			{
				// Skip drops the oldest entries, and Mathf.Max keeps the skip at zero when fewer
				// than the limit are stored. Entries that are not dictionaries come back null and
				// are added as null.
				foreach (object item2 in source.Skip(Mathf.Max(source.Count - ActionsBySessionMaxLength, 0)))
				{
					__actionsBySession.Add(SessionActions.Deserialize(item2));
				}
			}
		}
		if (serialized.ContainsKey("PokerHandCounts") && serialized["PokerHandCounts"] is IDictionary dictionary)
		{
			__pokerHandCounts = dictionary;
		}
		if (serialized.ContainsKey("LineClearCounts") && serialized["LineClearCounts"] is List<object> source2)
		{
			// Cast<int> unboxes each element, so a value boxed as another numeric type such as
			// long throws here.
			__lineClearCounts = source2.Cast<int>().ToArray();
		}
		if (!deserializedThisSession)
		{
			__actionsBySession.Add(new SessionActions());
		}
		deserializedThisSession = true;
		// Also adds today's date after a fresh load, and this marks the component dirty through
		// the DaysPlayed setter.
		TryRecordDayPlayed();
	}

	public override void DeserializeLegacy(Dictionary<string, object> serialized, string version)
	{
		Deserialize(serialized);
	}

	public void TryRecordDayPlayed()
	{
		DateTime date = DateTime.UtcNow.Date;
		List<DateTime> daysPlayed = DaysPlayed;
		// Only the last entry is compared, so a repeat of the same day is skipped only while it is
		// still the newest date.
		if (daysPlayed.Count == 0 || daysPlayed[daysPlayed.Count - 1] != date)
		{
			daysPlayed.Add(date);
			DaysPlayed = daysPlayed;
		}
	}

	public void MergeCloudData(IPlatformCloudDataStore dataStore)
	{
		string[] names = Enum.GetNames(typeof(PokerHandType));
		foreach (string text in names)
		{
			IDictionary dictionary = PokerHandCounts;
			// Takes the larger of the local and cloud counts for each hand name. A result of zero
			// is not written, so hands absent on both sides stay absent.
			int num = Math.Max((!dictionary.Contains(text)) ? 0 : ((int)dictionary[text]), dataStore.GetInt("PokerHandCounts." + text, 0));
			if (num > 0)
			{
				dictionary[text] = num;
				MarkDirty();
			}
		}
		for (int j = 0; j < 4; j++)
		{
			IList<int> lineClearCounts = LineClearCounts;
			int num2 = Math.Max(lineClearCounts[j], dataStore.GetInt("LineClearCounts." + j, 0));
			if (num2 > 0)
			{
				lineClearCounts[j] = num2;
				MarkDirty();
			}
		}
	}

	public void UpdateCloudData(IPlatformCloudDataStore dataStore)
	{
		foreach (DictionaryEntry pokerHandCount in PokerHandCounts)
		{
			int num = (int)pokerHandCount.Value;
			string text = "PokerHandCounts." + pokerHandCount.Key;
			// Writes only when the local count is higher, so a cloud value is never lowered.
			if (dataStore.GetInt(text, 0) < num)
			{
				dataStore.SetInt(text, num);
			}
		}
		IList<int> lineClearCounts = LineClearCounts;
		for (int i = 0; i < lineClearCounts.Count; i++)
		{
			string text2 = "LineClearCounts." + i;
			if (dataStore.GetInt(text2, 0) < lineClearCounts[i])
			{
				dataStore.SetInt(text2, lineClearCounts[i]);
			}
		}
	}

	private void Awake()
	{
		ThisSession = new SessionStats();
	}

	private void OnApplicationPause(bool pause)
	{
		// When the app resumes, a date rollover during the pause still gets recorded. This is
		// skipped before the first load so that a day is not added ahead of the stored days.
		if (!pause && deserializedThisSession)
		{
			TryRecordDayPlayed();
		}
	}
}
