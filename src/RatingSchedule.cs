/*
 * Decides when the rating prompt may appear, based on an experiment value, a master toggle, an
 * opt-out flag, a connectivity check, and rounds won and days played since a stored baseline. The
 * first showing is measured from the install date with zero rounds. Later ones are measured from
 * the LastSeenData that RemindLater stores.
 */
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;
using System;

public class RatingSchedule : MonoBehaviour
{
	[System.Serializable]
	public class ShowCriteria
	{
		public int MinimumDaysPlayed;
		public int MinimumRoundsWon;
        public string MinimumRoundsWonConfigKey;

		/// <summary>
		/// Both parts must hold: rounds won since the baseline reach the threshold, and play days
		/// after the baseline date exceed MinimumDaysPlayed. With 10 days played, a baseline at
		/// index 6 and MinimumDaysPlayed 3, 10−6=4&gt;3 passes.
		/// </summary>
		public bool MeetsCriteria(int comparisonRounds, DateTime comparisonDate)
		{
			List<DateTime> daysPlayed = PlayerSingleton.Get<PlayerStatistics>().DaysPlayed;
			int roundsWon = MinimumRoundsWon;

			if (String.IsNullOrEmpty(MinimumRoundsWonConfigKey) == false)
			{
                // A non-empty config key overrides the serialized threshold, which remains the
                // fallback.
                roundsWon = PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue(MinimumRoundsWonConfigKey, MinimumRoundsWon);
			}

			var meets = PlayerSingleton.Get<PlayerProgression>().TotalRoundsWon - comparisonRounds >= roundsWon &&
				daysPlayed.Count - daysPlayed.IndexOf(comparisonDate) > MinimumDaysPlayed;
			
			return meets;
		}
	}

	//fields
	public UniRate RatingPrompter;
	public ShowCriteria FirstShowCriteria;
	public ShowCriteria RepeatShowCriteria;

	private static readonly string LAST_DISPLAYED_KEY = "ratings_last_displayed";

	private static readonly string OPT_OUT_KEY = "RatingOptOut";
	private bool connectionVerified = false;

    private static readonly string MASTER_TOGGLE_KEY = "RatingPromptEnabled";

	public class LastSeenData
	{
		public bool Valid;
		public DateTime DayPlayed;
		public int RoundsWon;

		public LastSeenData() {}

		/// <summary>
		/// Missing or malformed data, including a null dictionary, throws inside the try and leaves
		/// Valid false. RoundsWon must be a boxed int for the cast to succeed.
		/// </summary>
		public LastSeenData(Dictionary<string, object> data)
		{
			Valid = true;
			try
			{
				DayPlayed = new DateTime(long.Parse(data["DayPlayed"] as string), DateTimeKind.Utc);
				RoundsWon = (int) data["RoundsWon"];
			}
			catch
			{
				Valid = false;
			}
		}

		/// <summary>
		/// The date is UTC truncated to midnight, and rounds are the current TotalRoundsWon.
		/// </summary>
		public static LastSeenData NowData
		{
			get
			{
				return new LastSeenData()
				{
					Valid = true,
					DayPlayed = DateTime.UtcNow.Date,
					RoundsWon = PlayerSingleton.Get<PlayerProgression>().TotalRoundsWon
				};
			}
		}

		public Dictionary<string, object> Serialize()
		{
			var data = new Dictionary<string, object>();
			// Ticks are stored as a string, which the constructor parses back with long.Parse.
			data["DayPlayed"] = DayPlayed.Ticks.ToString();
			data["RoundsWon"] = RoundsWon;

			return data;
		}
	}

	//methods
	public bool IsEligibleToRate(out bool firstTime, bool assumingWin)
	{
		firstTime = true;

        // Experiment values 0 and 1 disable prompting; the default 2 leaves it on.
        int experiment = PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue("Experiments.Core_1", 2);

        if(experiment == 0 || experiment == 1)
        {
            return false;
        }

		// Also blocked until the connectivity check in Start has succeeded, after an opt-out, or
		// when the master toggle config is 0.
		if (!connectionVerified || PlayerSingleton.Get<SeenFlags>().HasSeen(OPT_OUT_KEY) || PlayerSingleton.Get<RuntimeConfiguration>().GetIntValue(MASTER_TOGGLE_KEY, 1) == 0)
		{
			return false;
		}

		var data = PlayerSingleton.Get<GenericDataStore>().GetData(LAST_DISPLAYED_KEY, null) as Dictionary<string, object>;
		var lastSeen = new LastSeenData(data);

		if (lastSeen.Valid == false)
		{
			// assumingWin lowers the baseline by one so a pending win counts. With a threshold of
			// 5 and 4 won, 4 − (−1) = 5 passes.
			return FirstShowCriteria.MeetsCriteria(assumingWin ? -1 : 0, PlayerSingleton.Get<PlayerStatistics>().InstallDate.Date);
		}

		firstTime = false;
		return RepeatShowCriteria.MeetsCriteria(lastSeen.RoundsWon + (assumingWin ? -1 : 0), lastSeen.DayPlayed);
	}

	public void OptOut()
	{
		PlayerSingleton.Get<SeenFlags>().MarkSeen(OPT_OUT_KEY);
	}

	public void RemindLater()
	{
		// Today's play day is recorded before it is stored as the new baseline date.
		PlayerSingleton.Get<PlayerStatistics>().TryRecordDayPlayed();
		PlayerSingleton.Get<GenericDataStore>().SetData(LAST_DISPLAYED_KEY, LastSeenData.NowData.Serialize());
	}

	void Start()
	{
		if (RatingPrompter != null)
		{
			RatingPrompter.applicationVersion = CurrentBundleVersion.version;
			// The check is asynchronous; until the callback reports success, connectionVerified
			// stays false and IsEligibleToRate returns false.
			RatingPrompter.StartCoroutine(RatingPrompter.GetConnectivity(success => {
				connectionVerified = success;
			}));
		}
	}
}
