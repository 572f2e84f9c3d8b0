// Stand-in for Google Play Games saved games: slots are kept in memory (PlayGamesPlatform.SavedGames, test-readable and -settable) and, given a folder (PlayGamesPlatform.KeepSavedGamesIn), written there on commit; every request succeeds at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public interface ISavedGameMetadata
	{
		string Filename { get; }
		bool IsOpen { get; }
		DateTime LastModifiedTimestamp { get; }
		TimeSpan TotalTimePlayed { get; }
	}

	public interface IConflictResolver
	{
		void ChooseMetadata(ISavedGameMetadata chosenMetadata);
	}

	public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

	public interface ISavedGameClient
	{
		void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback);
		void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}

	public class SavedGameMetadataUpdate
	{
		private SavedGameMetadataUpdate()
		{
		}

		public TimeSpan? UpdatedPlayedTime { get; private set; }
		public string UpdatedDescription { get; private set; }

		public class Builder
		{
			private TimeSpan? playedTime;
			private string description;

			public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
			{
				playedTime = newPlayedTime;
				return this;
			}

			public Builder WithUpdatedDescription(string newDescription)
			{
				description = newDescription;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate { UpdatedPlayedTime = playedTime, UpdatedDescription = description };
			}
		}
	}

	/// <summary>One saved-game slot: its metadata and data.</summary>
	public class SavedGameRecord : ISavedGameMetadata
	{
		public SavedGameRecord(string filename, byte[] data)
		{
			Filename = filename;
			Data = data ?? new byte[0];
			Description = string.Empty;
			LastModifiedTimestamp = DateTime.UtcNow;
		}

		public string Filename { get; private set; }
		public bool IsOpen { get; internal set; }
		public DateTime LastModifiedTimestamp { get; set; }
		public TimeSpan TotalTimePlayed { get; set; }
		public string Description { get; set; }
		public byte[] Data { get; set; }

		internal SavedGameRecord Snapshot(bool open)
		{
			return new SavedGameRecord(Filename, Data)
			{
				IsOpen = open,
				LastModifiedTimestamp = LastModifiedTimestamp,
				TotalTimePlayed = TotalTimePlayed,
				Description = Description
			};
		}
	}

	internal class SavedGameClient : ISavedGameClient
	{
		private static Dictionary<string, SavedGameRecord> Slots
		{
			get { return PlayGamesPlatform.SavedGames; }
		}

		public void FetchAllSavedGames(DataSource source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> callback)
		{
			callback(SavedGameRequestStatus.Success, Slots.Values.Select(x => (ISavedGameMetadata)x.Snapshot(false)).ToList());
		}

		public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
		{
			// No conflict ever arises in this stub, so conflictCallback is never called; the real
			// client calls it when two versions of the save disagree.
			completedCallback(SavedGameRequestStatus.Success, Slot(filename).Snapshot(true));
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			// IsOpen is not checked, so a closed snapshot from FetchAllSavedGames reads too; the
			// real client answers BadInputError for metadata that is not open.
			SavedGameRecord record;
			byte[] data = Slots.TryGetValue(metadata.Filename, out record) ? record.Data : new byte[0];
			completedCallback(SavedGameRequestStatus.Success, (byte[])data.Clone());
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			// As with reads, the metadata need not be open here, while the real client refuses to
			// commit through metadata that is not open.
			SavedGameRecord record = Slot(metadata.Filename);
			record.Data = updatedBinaryData == null ? new byte[0] : (byte[])updatedBinaryData.Clone();
			record.LastModifiedTimestamp = DateTime.UtcNow;
			if (updateForMetadata.UpdatedPlayedTime.HasValue)
			{
				record.TotalTimePlayed = updateForMetadata.UpdatedPlayedTime.Value;
			}
			if (updateForMetadata.UpdatedDescription != null)
			{
				record.Description = updateForMetadata.UpdatedDescription;
			}

			if (PlayGamesPlatform.SavedGamesFolder != null)
			{
				File.WriteAllBytes(Path.Combine(PlayGamesPlatform.SavedGamesFolder, record.Filename), record.Data);
			}
			Debug.Log("Play Games stand-in: saved game " + record.Filename + " committed (" + record.Data.Length + " bytes)");
			callback(SavedGameRequestStatus.Success, record.Snapshot(false));
		}

		/// <summary>The slot of that name, made empty when there is none.</summary>
		private static SavedGameRecord Slot(string filename)
		{
			SavedGameRecord record;
			if (!Slots.TryGetValue(filename, out record))
			{
				record = new SavedGameRecord(filename, null);
				Slots[filename] = record;
			}
			return record;
		}
	}
}
