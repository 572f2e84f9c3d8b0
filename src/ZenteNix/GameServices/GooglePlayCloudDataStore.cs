/*
 * Keeps a string-keyed dictionary of strings, ints and floats in memory and syncs it with one
 * Google Play saved game, stored as UTF-8 JSON. LoadState first lists all saved games to find the
 * slot, and opens it by name only once the slot has been found or a save has started. A read
 * replaces the whole dictionary and raises DataUpdated, and the load callbacks end by raising
 * LoadCompleted. Setters mark the store dirty only when a value changes, and Flush turns that flag
 * into a SaveState that commits the serialized dictionary along with the play time added since the
 * last load or commit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;

namespace ZenteNix.GameServices
{
	public class GooglePlayCloudDataStore : IPlatformCloudDataStore
	{
		/// <summary>
		/// Both events start with an empty handler, so Invoke can be called without checking for
		/// null subscribers.
		/// </summary>
		public event EventHandler LoadCompleted = (a, b) => {};
		public event EventHandler DataUpdated = (a, b) => {};

		private static readonly string SAVE_GAME_FILENAME = "primarySlot";

		private GooglePlayGames.BasicApi.SavedGame.ISavedGameClient Client
		{
			get
			{
				if (__cachedClient == null)
				{
					__cachedClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
				}
				return __cachedClient;
			}
		}

		private GooglePlayGames.BasicApi.SavedGame.ISavedGameClient __cachedClient;

		/// <summary>
		/// Stays false until a fetch finds the slot or a save starts; while it is false, LoadState
		/// lists the saved games instead of opening the slot by name.
		/// </summary>
		private bool usingSavedGamesApi = false;

		private Dictionary<string, object> localDataStore = new Dictionary<string, object>();
		private bool dirty = false;
		/// <summary>
		/// Start of the interval that the next commit adds to the slot's total played time; it is
		/// reset after each successful read and each issued commit.
		/// </summary>
		private DateTime lastLoadTime = DateTime.UtcNow;

		public void LoadState()
		{
			if (!usingSavedGamesApi)
			{
				Client.FetchAllSavedGames(DataSource.ReadCacheOrNetwork, OnFetchAllSavedGames);
			}
			else
			{
				Client.OpenWithManualConflictResolution(SAVE_GAME_FILENAME, DataSource.ReadCacheOrNetwork,
					true, OnOpenConflict, OnOpenForReadingCompleted);
			}
		}

		public void SaveState()
		{
			usingSavedGamesApi = true;

			Client.OpenWithManualConflictResolution(SAVE_GAME_FILENAME, DataSource.ReadCacheOrNetwork,
				true, OnOpenConflict, OnOpenForWritingCompleted);
		}

		public void Flush()
		{
			if (dirty)
			{
				// Cleared before the write starts, so changes made while it is in flight set it
				// again and go out on the next Flush; a failed write sets it again too.
				dirty = false;

				SaveState();
			}
		}

		public string GetString(string key, string defaultValue)
		{
			// A stored value that is not a string comes back as null through the as cast, not as
			// defaultValue.
			return localDataStore.ContainsKey (key) ? localDataStore[key] as string : defaultValue;
		}

		public void SetString(string key, string value)
		{
			if (!localDataStore.ContainsKey (key) || (localDataStore[key] as string) != value)
			{
				localDataStore[key] = value;
				dirty = true;
			}
		}

		public int GetInt(string key, int defaultValue)
		{
			// The cast unboxes, so it succeeds only when the stored object is a boxed int; any
			// other stored type throws InvalidCastException.
			return localDataStore.ContainsKey (key) ? (int)localDataStore[key] : defaultValue;
		}

		public void SetInt(string key, int value)
		{
			// The existing value is unboxed before comparing, so a key holding a non-int throws
			// here before anything is written.
			if (!localDataStore.ContainsKey (key) || (int)localDataStore[key] != value) {
				localDataStore [key] = value;
				dirty = true;
			}
		}

		public float GetFloat(string key, float defaultValue)
		{
			return localDataStore.ContainsKey (key) ? (float)localDataStore[key] : defaultValue;
		}

		public void SetFloat(string key, float value)
		{
			// Floats are compared exactly, so any bit-level change marks the store dirty.
			if (!localDataStore.ContainsKey (key) || (float)localDataStore[key] != value)
			{
				localDataStore [key] = value;
				dirty = true;
			}
		}

		/// <summary>
		/// On a match, the read chain raises LoadCompleted and this method returns early; a failed
		/// fetch or a missing slot raises it here and leaves the data untouched.
		/// </summary>
		private void OnFetchAllSavedGames(SavedGameRequestStatus status, List<GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata> games)
		{
			if (status == SavedGameRequestStatus.Success)
			{
				foreach (GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata metadata in games)
				{
					if (metadata.Filename == SAVE_GAME_FILENAME)
					{
						usingSavedGamesApi = true;

						// An already open slot's metadata is passed straight to the read step
						// without opening it again.
						if (metadata.IsOpen)
						{
							OnOpenForReadingCompleted (SavedGameRequestStatus.Success, metadata);
						}
						else
						{
							Client.OpenWithManualConflictResolution(metadata.Filename, DataSource.ReadCacheOrNetwork,
								true, OnOpenConflict, OnOpenForReadingCompleted);
						}

						return;
					}
				}
			}
			LoadCompleted.Invoke (this, EventArgs.Empty);
		}

		private void OnOpenConflict(GooglePlayGames.BasicApi.SavedGame.IConflictResolver resolver, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata original,
			byte[] originalData, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata unmerged, byte[] unmergedData)
		{
			// Keeps the copy modified later, and ties go to the unmerged copy; for example,
			// timestamps of 10:00 and 10:05 keep the 10:05 copy.
			resolver.ChooseMetadata (original.LastModifiedTimestamp > unmerged.LastModifiedTimestamp ? original : unmerged);
		}

		private void OnOpenForReadingCompleted(SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
		{
			if (status == SavedGameRequestStatus.Success)
			{
				Client.ReadBinaryData(game, OnReadBinaryData);
			}
			else
			{
				LoadCompleted.Invoke (this, EventArgs.Empty);
			}
		}

		private void OnReadBinaryData(SavedGameRequestStatus status, byte[] data)
		{
			// A failed or empty read keeps the current dictionary and lastLoadTime and raises no
			// DataUpdated, but LoadCompleted is still raised.
			if (status == SavedGameRequestStatus.Success && data != null && data.Length > 0)
			{
				LoadLocalDataStore (data);
				lastLoadTime = DateTime.UtcNow;
				DataUpdated.Invoke (this, EventArgs.Empty);
			}

			LoadCompleted.Invoke (this, EventArgs.Empty);
		}

		private void OnOpenForWritingCompleted(SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
		{
			if (status == SavedGameRequestStatus.Success)
			{
				// Played time adds the time since the last load or commit; for example, a
				// 10-minute total loaded 3 minutes ago is saved as 13 minutes.
				GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder builder = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder()
					.WithUpdatedPlayedTime(game.TotalTimePlayed + (DateTime.UtcNow - lastLoadTime))
					.WithUpdatedDescription("Saved Game on " + DateTime.Now.ToString("m"));

				Client.CommitUpdate(game, builder.Build(), GetLocalDataStoreBytes(), (commitStatus, _2) => { if (commitStatus != SavedGameRequestStatus.Success) dirty = true; });
				// Reset as soon as the commit is issued, since its result callback only marks a
				// failed commit dirty.
				lastLoadTime = DateTime.UtcNow;
			}
			else
			{
				// A failed open marks the store dirty again, so the next Flush retries the save.
				dirty = true;
			}
		}

		private byte[] GetLocalDataStoreBytes()
		{
			return new System.Text.UTF8Encoding().GetBytes(AmplitudeNS.MiniJSON.Json.Serialize(localDataStore));
		}

		private void LoadLocalDataStore(byte[] data)
		{
			// Replaces the dictionary rather than merging into it, so keys that were set locally
			// but are missing from the saved data are dropped.
			localDataStore = AmplitudeNS.MiniJSON.Json.Deserialize(new System.Text.UTF8Encoding().GetString(data)) as Dictionary<string, object>;
		}
	}
}
