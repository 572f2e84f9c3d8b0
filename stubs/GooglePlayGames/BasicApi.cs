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

	/// <summary>Saved games are always on in the stand-in, so the configuration holds nothing.</summary>
	public class PlayGamesClientConfiguration
	{
		private PlayGamesClientConfiguration()
		{
		}

		public class Builder
		{
			public Builder EnableSavedGames()
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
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
