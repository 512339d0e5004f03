// Stand-in for GooglePlayGames.BasicApi (Google Play Games plug-in): the client configuration, the data source
// of saved-game requests and the achievement record that PlayGamesPlatform.GetAchievement returns.
namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork
	}

	public class Achievement
	{
		public int CurrentSteps { get; set; }
		public bool IsUnlocked { get; set; }
	}

	public class PlayGamesClientConfiguration
	{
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
