/*
 * Holds one deck's unlock state, completed level count and current losing streak, and converts it
 * to and from a string-keyed dictionary. Keys missing from the input leave the field at its
 * default of false or 0.
 */
using System.Collections.Generic;

public class DeckProgressionState {
	public bool Unlocked;
	public int CompletedLevelsCount;
	public int ConsecutiveLoseCount;

	public DeckProgressionState(Dictionary<string, object> jsonData = null) {
		if (jsonData != null) {
			if (jsonData.ContainsKey("Unlocked")) {
				Unlocked = (bool)jsonData["Unlocked"];
			}
			if (jsonData.ContainsKey("CompletedLevelsCount")) {
				// The unboxing cast requires the stored value to be a boxed int.
				CompletedLevelsCount = (int)jsonData["CompletedLevelsCount"];
			}
			if (jsonData.ContainsKey("ConsecutiveLoseCount")) {
				ConsecutiveLoseCount = (int)jsonData["ConsecutiveLoseCount"];
			}
		}
	}
	
	public Dictionary<string, object> ToDictionary() {
		var serialized = new Dictionary<string, object>();
		serialized["Unlocked"] = this.Unlocked;
		serialized["CompletedLevelsCount"] = this.CompletedLevelsCount;
		serialized["ConsecutiveLoseCount"] = this.ConsecutiveLoseCount;
		return serialized;
	}
}
