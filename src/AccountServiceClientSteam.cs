/*
 * Steam variant of the account client. Before the PlayFab login it checks that Steamworks is ready
 * and the user is logged on, then obtains a Steam auth session ticket and stores it as a hex
 * string. LoginWithPlayfabAsync and LinkPlatformAccountAsync both send that stored ticket, so
 * AuthenticateWithPlatformAsync must run first.
 */
using System.Text;
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;
using PlayFab;
using PlayFab.ClientModels;
using Steamworks;

namespace LoG
{
	public class AccountServiceClientSteam : AccountServiceClient
	{
		[InjectField] private AppPlatformSteam  _appPlatformSteam;

		/// <summary>
		/// Fetched once and reused on later logins while it is non-empty.
		/// </summary>
		private string _ticket;
		private HAuthTicket _authTicketHandle;


		public override string Name => "Steam";


		protected override async UniTask<(LoginResult result, AccountError error)> LoginWithPlayfabAsync()
		{
			LoginWithSteamRequest request = new LoginWithSteamRequest
			{
				CreateAccount  = true,
				SteamTicket    = _ticket,
				InfoRequestParameters = new GetPlayerCombinedInfoRequestParams
				{
					GetPlayerProfile     = true,
					GetUserReadOnlyData  = true,
					GetUserData          = true,
					GetPlayerStatistics  = true,
					GetTitleData         = true,
					GetUserAccountInfo   = true
				}
			};

			(LoginResult result, PlayFabError error) = await _clientAPI.LoginWithSteamIdAsync(request);
			return (result, error != null ? error.ToAccountError() : null);
		}


		protected override async UniTask<AccountError> AuthenticateWithPlatformAsync()
		{
			if (!_appPlatformSteam.IsSteamworksInitialized || !SteamUser.BLoggedOn())
			{
				return PlayfabExtensions.ToAccountError(AccountOutcome.SteamNotInitialized);
			}

			// Authenticating with Steam
			//
			if (string.IsNullOrEmpty(_ticket))
			{
				// The ticket is written into this 1024-byte buffer, and bufferLength reports how
				// many bytes were used.
				byte[]  buffer  = new byte[1024];

				_authTicketHandle = SteamUser.GetAuthSessionTicket(buffer, buffer.Length, out uint bufferLength);

				// Prepare a string with the authorization ticket
				//
				StringBuilder  ticketStr = new StringBuilder((int) bufferLength * 2);
				for (int i = 0; i < bufferLength; i++)
				{
					// Each byte becomes two lowercase hex digits, for example 10 becomes "0a", so
					// the string is twice bufferLength long.
					ticketStr.AppendFormat(buffer[i].ToString("x2"));
				}

				_ticket = ticketStr.ToString();
			}

			// default is a null AccountError, which the caller treats as success.
			return default;
		}

		protected override async UniTask<PlayFabError> LinkPlatformAccountAsync(PlayFabAsyncClientAPI clientAPI, bool forceLink)
		{
			LinkSteamAccountRequest  request  = new LinkSteamAccountRequest { SteamTicket = _ticket, ForceLink = forceLink };
			(LinkSteamAccountResult result, PlayFabError error) = await clientAPI.LinkSteamAccountAsync(request);

			return error;
		}
	}
}
