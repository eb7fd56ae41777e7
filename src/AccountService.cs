using LoG.Core.Injection;
using PlayFab;
using PlayFab.ClientModels;

namespace LoG
{
	/// <summary>
	/// Base of the account clients: makes the PlayFab API settings and records each login.
	/// </summary>
	public abstract class AccountService : IInitialize
	{
		[InjectField] protected Injector _injector;
		[InjectField] private Log _log;

		protected PlayFabApiSettings _apiSettings;


		public virtual void Initialize()
		{
			_apiSettings = new PlayFabApiSettings();
		}

		/// <summary>
		/// Logs the login and keeps its credentials in PlayFab's static player, which the static
		/// APIs (events) use. Returns the account made from the player data the login brought, or
		/// null when it asked for none.
		/// </summary>
		protected AccountClient OnLogin(string source, LoginResult result)
		{
			_log.Trace(source + ": logged in as " + result.PlayFabId);

			PlayFabSettings.staticPlayer.ClientSessionTicket = result.SessionTicket;
			PlayFabSettings.staticPlayer.PlayFabId = result.PlayFabId;
			PlayFabSettings.staticPlayer.EntityToken = result.EntityToken.EntityToken;

			return result.InfoResultPayload != null ? new AccountClient(_injector, result.InfoResultPayload) : null;
		}
	}
}
