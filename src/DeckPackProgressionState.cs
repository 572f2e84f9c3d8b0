using System.Collections.Generic;

public class DeckPackProgressionState {
	public bool Purchased { get; set; }

	public DeckPackProgressionState(Dictionary<string, object> jsonData = null) {
		if (jsonData != null && jsonData.ContainsKey("Purchased")) {
			Purchased = (bool)jsonData["Purchased"];
		}
	}
	
	public Dictionary<string, object> ToDictionary() {
		var serialized = new Dictionary<string, object>();
		serialized["Purchased"] = this.Purchased;
		return serialized;
	}
	
	/// <summary>
	/// Merging never clears a purchase; a null other leaves the state unchanged.
	/// </summary>
	public void MergeAlternateState(DeckPackProgressionState other) {
		// ensure we always preserve the purchased state if any one state says we have purchased
		if (other != null) {
			Purchased = Purchased || other.Purchased;
		}
	}
}
