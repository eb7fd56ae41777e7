// Stand-in for the PlayFab SDK (not the real SDK): the settings, credentials, errors and APIs
// src/ calls. Each call is answered at once, on the caller's thread, by the in-memory
// PlayFabTitleService.
using System;
using System.Collections.Generic;
using System.Text;
using PlayFab.ClientModels;
using PlayFab.DataModels;
using PlayFab.EventsModels;
using PlayFab.SharedModels;

namespace PlayFab
{
	public class PlayFabApiSettings
	{
	}

	/// <summary>
	/// A player's credentials: the session ticket for the client API, the entity token for the
	/// entity APIs (events, data).
	/// </summary>
	public class PlayFabAuthenticationContext
	{
		public string ClientSessionTicket;
		public string PlayFabId;
		public string EntityToken;

		public bool IsClientLoggedIn() => !string.IsNullOrEmpty(ClientSessionTicket);
		public bool IsEntityLoggedIn() => !string.IsNullOrEmpty(EntityToken);

		public void ForgetAllCredentials()
		{
			ClientSessionTicket = null;
			PlayFabId = null;
			EntityToken = null;
		}
	}

	public static class PlayFabSettings
	{
		/// <summary>The credentials the static APIs (PlayFabEventsAPI) call with.</summary>
		public static readonly PlayFabAuthenticationContext staticPlayer = new PlayFabAuthenticationContext();
	}

	public enum PlayFabErrorCode
	{
		UnknownError,
		InvalidParams,
		NotAuthenticated,
		AccountNotFound,
		AccountBanned,
		AccountAlreadyLinked,
		LinkedAccountAlreadyClaimed,
		InvalidEmailOrPassword,
		InvalidEmailAddress,
		InvalidPassword,
		EmailAddressNotAvailable,
		UsernameNotAvailable,
		ConcurrentEditError,
		InvalidSteamTicket,
		SteamNotInstalled,
	}

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		/// <summary>Messages by the name of the request field they are about, or null.</summary>
		public Dictionary<string, List<string>> ErrorDetails;

		public string GenerateErrorReport()
		{
			var report = new StringBuilder(ErrorMessage);
			if (ErrorDetails != null)
			{
				foreach (var pair in ErrorDetails)
				{
					report.Append('\n').Append(pair.Key).Append(": ").Append(string.Join(" ", pair.Value));
				}
			}
			return report.ToString();
		}
	}

	/// <summary>
	/// The client API of one player: logins fill its authentication context, every other call
	/// needs the session ticket in it.
	/// </summary>
	public class PlayFabClientInstanceAPI
	{
		private readonly PlayFabAuthenticationContext _context;

		public PlayFabClientInstanceAPI(PlayFabApiSettings apiSettings, PlayFabAuthenticationContext authenticationContext)
		{
			_context = authenticationContext;
		}

		public void ForgetAllCredentials() => _context.ForgetAllCredentials();

		public void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Login(request, resultCallback, errorCallback, service => service.LoginWithCustomID(request));

		public void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Login(request, resultCallback, errorCallback, service => service.LoginWithEmailAddress(request));

		public void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => service.AddUsernamePassword(player, request));

		public void AddOrUpdateContactEmail(AddOrUpdateContactEmailRequest request, Action<AddOrUpdateContactEmailResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => service.AddOrUpdateContactEmail(player, request));

		public void RemoveContactEmail(RemoveContactEmailRequest request, Action<RemoveContactEmailResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) =>
			{
				player.ContactEmail = null;
				return new RemoveContactEmailResult();
			});

		public void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => service.GetPlayerProfile(player, request));

		public void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => service.LinkCustomID(player, request));

		// The stand-in's requests for these carry no PSN auth code, Xbox token or content key, so
		// the service turns them down as it turns down any request missing a required field.
		public void LinkPSNAccount(LinkPSNAccountRequest request, Action<LinkPSNAccountResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => PlayFabTitleService.Error(PlayFabErrorCode.InvalidParams, "AuthCode is required."));

		public void LinkXboxAccount(LinkXboxAccountRequest request, Action<LinkXboxAccountResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => PlayFabTitleService.Error(PlayFabErrorCode.InvalidParams, "XboxToken is required."));

		public void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => PlayFabTitleService.Error(PlayFabErrorCode.InvalidParams, "Key is required."));

		public void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => new GetTitleDataResult { Data = PlayFabTitleService.Pick(service.TitleData, request.Keys) });

		public void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => new GetPlayerStatisticsResult { Statistics = PlayFabTitleService.StatisticValues(player, request.StatisticNames) });

		public void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) =>
			{
				foreach (StatisticUpdate update in request.Statistics) player.Statistics[update.StatisticName] = update.Value;
				return new UpdatePlayerStatisticsResult();
			});

		public void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => new GetUserDataResult { Data = PlayFabTitleService.Records(player.UserData, request.Keys) });

		public void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) => new GetUserDataResult { Data = PlayFabTitleService.Records(player.ReadOnlyData, request.Keys) });

		public void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) =>
			{
				foreach (var pair in request.Data) player.UserData[pair.Key] = pair.Value;
				return new UpdateUserDataResult();
			});

		public void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
			=> Call(request, resultCallback, errorCallback, (service, player) =>
			{
				player.DisplayName = request.DisplayName;
				return new UpdateUserTitleDisplayNameResult();
			});

		private void Call<T>(PlayFabRequestCommon request, Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<PlayFabTitleService, PlayFabTitleService.Player, object> call) where T : PlayFabResultCommon
			=> PlayFabTitleService.Answer(request, null, resultCallback, errorCallback, service => service.WithPlayer(_context.ClientSessionTicket, player => call(service, player)));

		/// <summary>
		/// Answers a login; on success the login's credentials go into the authentication context
		/// before the result callback runs.
		/// </summary>
		private void Login(PlayFabRequestCommon request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, Func<PlayFabTitleService, object> login)
			=> PlayFabTitleService.Answer<LoginResult>(request, null, result =>
			{
				_context.ClientSessionTicket = result.SessionTicket;
				_context.PlayFabId = result.PlayFabId;
				_context.EntityToken = result.EntityToken.EntityToken;
				resultCallback?.Invoke(result);
			}, errorCallback, login);
	}

	/// <summary>
	/// The entity data API of one player; needs the entity token of its authentication context.
	/// </summary>
	public class PlayFabDataInstanceAPI
	{
		private readonly PlayFabAuthenticationContext _context;

		public PlayFabDataInstanceAPI(PlayFabApiSettings apiSettings, PlayFabAuthenticationContext authenticationContext)
		{
			_context = authenticationContext;
		}

		public void ForgetAllCredentials() => _context.ForgetAllCredentials();

		/// <summary>Nothing in the title sets entity objects, so the player's object set is empty.</summary>
		public void GetObjects(GetObjectsRequest request, Action<GetObjectsResponse> resultCallback, Action<PlayFabError> errorCallback)
			=> PlayFabTitleService.Answer(request, null, resultCallback, errorCallback, service => service.WithPlayer(_context.EntityToken, player => new GetObjectsResponse()));
	}

	/// <summary>Made and bound by the account client; src/ calls none of its methods.</summary>
	public class PlayFabGroupsInstanceAPI
	{
		public PlayFabGroupsInstanceAPI(PlayFabApiSettings apiSettings, PlayFabAuthenticationContext authenticationContext) { }
	}

	/// <summary>Made and bound by the account client; src/ calls none of its methods.</summary>
	public class PlayFabCloudScriptInstanceAPI
	{
		public PlayFabCloudScriptInstanceAPI(PlayFabApiSettings apiSettings, PlayFabAuthenticationContext authenticationContext) { }
	}

	/// <summary>Made and bound by the account client; src/ calls none of its methods.</summary>
	public class PlayFabEventsInstanceAPI
	{
		public PlayFabEventsInstanceAPI(PlayFabApiSettings apiSettings, PlayFabAuthenticationContext authenticationContext) { }
	}

	public static class PlayFabEventsAPI
	{
		/// <summary>
		/// Writes the events to the title with the entity token of PlayFabSettings.staticPlayer.
		/// </summary>
		public static void WriteEvents(WriteEventsRequest request, Action<WriteEventsResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> PlayFabTitleService.Answer(request, customData, resultCallback, errorCallback, service => service.WithPlayer(PlayFabSettings.staticPlayer.EntityToken, player =>
			{
				service.Events.AddRange(request.Events);
				return new WriteEventsResponse();
			}));
	}
}
