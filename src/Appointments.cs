/*
 * Tracks named cooldown timers ("appointments") and saves them as part of the game's persistent
 * state. Each entry stores the UTC time at which it next becomes available, and its cooldown comes
 * from a runtime configuration value or from its own hour, minute and second fields. Fulfilling an
 * entry pushes that time forward and raises Modified, which Awake wires to MarkDirty so the change
 * gets saved. Only the tick count of each time is serialized, keyed by the entry's Key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Appointments : GameSerializableComponent {
	[Serializable]
	public class Appointment {
		public System.Action Modified { get; set; }

		public string Key;
		public DateTime Time;
		public int CooldownHours;
		public int CooldownMinutes;
		public int CooldownSeconds;

		public string ServerOverrideKey;

		/// <summary>
		/// Clamped at zero, so an entry whose time has passed (including one reset to tick zero)
		/// reports no time remaining rather than a negative span.
		/// </summary>
		public TimeSpan TimeRemaining { get {
				if (DateTime.UtcNow > Time) {
					return new TimeSpan(0);
				}
				else {
					return Time - DateTime.UtcNow;
				}
			} }

		public TimeSpan Cooldown { get {
				// A runtime override must be "hours:minutes:seconds", e.g. "2:30:0" gives 2h30m;
				// any other shape or a non-integer part falls through to the fields below.
				if (!string.IsNullOrEmpty(ServerOverrideKey)) {
					var overrideValue = PlayerSingleton.Get<RuntimeConfiguration>().GetValue(ServerOverrideKey, string.Empty);
					if (!string.IsNullOrEmpty(overrideValue)) {
						var components = overrideValue.Split(':');
						int hours;
						int minutes;
						int seconds;
						if (components.Length == 3) {
							if (int.TryParse(components[0], out hours) && int.TryParse(components[1], out minutes) && int.TryParse(components[2], out seconds)) {
								return new TimeSpan(hours, minutes, seconds);
							}
						}
					}
				}

				return new TimeSpan(CooldownHours, CooldownMinutes, CooldownSeconds);
			} }

		public void Fulfill(long offsetTicks = 0) {
			// Measured from now rather than from the old Time, so fulfilling early restarts the
			// full cooldown; offsetTicks can shift it either way.
			Time = DateTime.UtcNow + Cooldown + new TimeSpan(offsetTicks);

			if (Modified != null) {
				Modified();
			}
		}
	}

	public Appointment[] Entries;

	public override string SerializationKey { get { return "appointments"; } }

	public void Fulfill(string key, long offsetTicks = 0) {
		var appointment = GetAppointmentByKey(key);
		if (appointment != null) {
			appointment.Fulfill(offsetTicks);
		}
	}

	public TimeSpan GetTimeRemaining(string key) {
		var appointment = GetAppointmentByKey(key);
		if (appointment != null) {
			return appointment.TimeRemaining;
		}

		return new TimeSpan(0);
	}

	public Appointment GetAppointmentByKey(string key) {
		// Returns the first entry with a matching Key, or null when none matches, which Fulfill
		// and GetTimeRemaining treat as a no-op or zero.
		return Entries.FirstOrDefault(x => x.Key == key);
	}

	public void ClearAllAppointments() {
		foreach(var appointment in Entries) {
			// Tick zero lies in the past, so every appointment becomes immediately available.
			appointment.Time = new DateTime(0, DateTimeKind.Utc);
		}
		MarkDirty();
	}

	#region implemented abstract members of GameSerializableComponent

	public override Dictionary<string, object> Serialize() {
		var result = new Dictionary<string, object>();
		foreach (var appointment in Entries) {
			// Note: Could store the whole time but in our use-cases we really only care about the tick value.
			result[appointment.Key] = appointment.Time.Ticks.ToString();
		}

		return result;
	}

	public override void Deserialize(Dictionary<string, object> serialized) {
		foreach (var appointment in Entries) {
			// Entries with no saved key are reset to tick zero, which makes them available.
			appointment.Time = default(DateTime);
			if (serialized.ContainsKey(appointment.Key)) {
				appointment.Time = new DateTime(long.Parse((serialized[appointment.Key] as string)), DateTimeKind.Utc);
			}
		}
	}

	public override void DeserializeLegacy(Dictionary<string, object> serialized, string version) {
		Deserialize(serialized);
	}

	#endregion

	void Awake() {
		foreach (var appointment in Entries) {
			// Without this subscription, Fulfill would change Time without marking the component
			// dirty for saving.
			appointment.Modified += this.OnAppointmentModified;
		}
	}

	private void OnAppointmentModified() {
		this.MarkDirty();
	}
}
