using System;
using System.Collections.Generic;

/// <summary>
/// Saved named flags, each with how often it was marked and the UTC time of the last mark.
/// </summary>
public class SeenFlags : GameSerializableComponent
{
	private class Flag
	{
		public int Count;
		public long Ticks;
	}

	private Dictionary<string, Flag> flags = new Dictionary<string, Flag>();

	public override string SerializationKey { get { return "seen-flags"; } }

	public bool HasSeen(string flag)
	{
		Flag entry;
		return flags.TryGetValue(flag, out entry) && entry.Count > 0;
	}

	/// <summary>
	/// UTC ticks of the last mark, or -1 when the flag was never marked.
	/// </summary>
	public long LastSeen(string flag)
	{
		Flag entry;
		return flags.TryGetValue(flag, out entry) ? entry.Ticks : -1;
	}

	/// <summary>
	/// Adds count to the flag and stores the time; the default time means now. A future time can
	/// be stored, e.g. a date until which something stays off.
	/// </summary>
	public void MarkSeen(string flag, int count = 1, DateTime when = default(DateTime))
	{
		Flag entry;
		if (!flags.TryGetValue(flag, out entry))
		{
			entry = new Flag();
			flags[flag] = entry;
		}
		entry.Count += count;
		entry.Ticks = (when == default(DateTime) ? DateTime.UtcNow : when).Ticks;
		MarkDirty();
	}

	public override Dictionary<string, object> Serialize()
	{
		var result = new Dictionary<string, object>();
		foreach (var kvp in flags)
		{
			result[kvp.Key] = new Dictionary<string, object>
			{
				{ "count", kvp.Value.Count },
				{ "time", kvp.Value.Ticks.ToString() }
			};
		}
		return result;
	}

	public override void Deserialize(Dictionary<string, object> serialized)
	{
		flags.Clear();
		foreach (var kvp in serialized)
		{
			var entry = kvp.Value as Dictionary<string, object>;
			long ticks;
			if (entry != null && long.TryParse(entry["time"] as string, out ticks))
			{
				flags[kvp.Key] = new Flag { Count = Convert.ToInt32(entry["count"]), Ticks = ticks };
			}
		}
	}
}
