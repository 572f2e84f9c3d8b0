/*
 * Saves and restores the in-progress game under the "game-in-progress" key. Current saves hold the
 * game state in dictionary form under "json"; older saves hold an XML data-contract string under
 * "serialized", and the oldest keep it in a separate "gamestate" save entry. Each load path leaves
 * CurrentState null when nothing can be read.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;

public class PersistentGameState : GameSerializableComponent {
	public override string SerializationKey { get { return "game-in-progress"; } }

	public GameState CurrentState { get; set; }
	public bool HasLoadedState { get; set; }

	#region implemented abstract members of GameSerializableComponent

	public override Dictionary<string, object> Serialize() {
		var serialized = new Dictionary<string, object>();
		if (CurrentState != null) {
			serialized["json"] = this.CurrentState.Serialize();
		}
		return serialized;
	}

	public override void Deserialize(Dictionary<string, object> serialized) {
		// The "json" form takes precedence when both keys are present.
		if (serialized.ContainsKey("json")) {
			DeserializeFromJson(serialized["json"]);
		}
		else if (serialized.ContainsKey("serialized")) {
			DeserializeFromString(serialized["serialized"] as string);
		}
	}

	public override void DeserializeLegacy(Dictionary<string, object> serialized, string version) {
		// Only version "1.0" data is upgraded, and the old entry is deleted afterwards so the
		// upgrade runs once.
		if (version == "1.0" && SaveData.HasKey("gamestate")) {
            // perform one-time upgrade from legacy save data
            DeserializeFromString(SaveData.GetString("gamestate", string.Empty, version));
			SaveData.DeleteKey("gamestate");
		}
	}
	
	#endregion

	private void DeserializeFromString(string serializedState) {
		// Cleared first, so an empty string or a failed parse leaves no game in progress.
		CurrentState = null;
		if (string.IsNullOrEmpty(serializedState)) return;

		try {
			using (var stringReader = new StringReader(serializedState)) {
				using (var xmlReader = new XmlTextReader(stringReader)) {
					// Stops the XML reader from resolving external resources while parsing.
					xmlReader.XmlResolver = null;
					var serializer = new DataContractSerializer(typeof(GameState));
					CurrentState = serializer.ReadObject(xmlReader) as GameState;

					// Legacy "fixups"
					if (CurrentState != null) {
						// Older XML saves can lack round stats, so an empty set is supplied to
						// keep later code from meeting null.
						if (CurrentState.RoundStats == null) {
							CurrentState.RoundStats = new RoundStats();
						}
					}
				}
			}
		} catch {
		}
	}

	private void DeserializeFromJson(object serialized) {
		try {
			CurrentState = GameState.Deserialize(serialized);
		}
		catch (StateSerializationException e) {
			CurrentState = null; // If this is seen on a device that should never produce these errors, then we need to rollback to the version that it was last seen in.
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// Marked dirty so the cleared state is saved as well.
	/// </summary>
	public void ClearState() {
		CurrentState = null;
        HasLoadedState = false;
		MarkDirty();
	}
}
