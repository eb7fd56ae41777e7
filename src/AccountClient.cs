using PlayFab.ClientModels;

namespace LoG
{
	/// <summary>
	/// The logged-in account: its statistics, title data, user data and read-only data, each
	/// starting from what the login brought and injected so it can reach PlayFab.
	/// </summary>
	public class AccountClient
	{
		public AccountStatistics Statistics { get; }
		public AccountTitleData TitleData { get; }
		public AccountUserData UserData { get; }
		public AccountUserReadOnlyData UserReadOnlyData { get; }

		public AccountClient(Injector injector, GetPlayerCombinedInfoResultPayload payload)
		{
			Statistics = injector.Inject(new AccountStatisticsClient(payload.PlayerStatistics));
			TitleData = injector.Inject(new AccountTitleDataClient(payload.TitleData));
			UserData = injector.Inject(new AccountUserDataClient(payload.UserData));
			UserReadOnlyData = injector.Inject(new AccountUserReadOnlyDataClient(payload.UserReadOnlyData));
		}
	}
}
