// Stand-in for Google Play Games' BasicApi: client configuration and the request/response enums the game reads.
namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork,
		ReadNetworkOnly
	}

	public enum ResponseStatus
	{
		Success,
		SuccessWithStale
	}

	/// <summary>Declared here (not in .SavedGame) because the game names it with only this namespace imported.</summary>
	public enum SavedGameRequestStatus
	{
		Success
	}

	public class PlayGamesClientConfiguration
	{
		private PlayGamesClientConfiguration(bool savedGamesEnabled)
		{
			SavedGamesEnabled = savedGamesEnabled;
		}

		public bool SavedGamesEnabled { get; private set; }

		public class Builder
		{
			private bool savedGames;

			public Builder EnableSavedGames()
			{
				savedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(savedGames);
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.Events
{
	public interface IEventsClient
	{
		void IncrementEvent(string eventId, uint stepsToIncrement);
	}
}
