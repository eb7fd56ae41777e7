// Stand-in for the PlayFab service (not the real one): a plain in-memory title that the PlayFab
// SDK stand-in answers from. One per process: a test can Reset it, seed its players and title
// data, confirm a contact e-mail as the player clicking the link would, and read the events
// written to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using PlayFab.ClientModels;
using PlayFab.EventsModels;
using PlayFab.SharedModels;

namespace PlayFab
{
	/// <summary>
	/// The title's players, title data and received events, and the credentials it issued.
	/// </summary>
	public sealed class PlayFabTitleService
	{
		/// <summary>
		/// A player account of the title.
		/// </summary>
		public sealed class Player
		{
			public string PlayFabId;
			public string CustomId;
			public string Email;
			public string Username;
			public string Password;
			public string DisplayName;
			public string ContactEmail;
			public EmailVerificationStatus ContactEmailStatus;
			public readonly Dictionary<string, string> UserData = new Dictionary<string, string>();
			public readonly Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
			public readonly Dictionary<string, int> Statistics = new Dictionary<string, int>();
		}

		public static PlayFabTitleService Instance { get; private set; } = new PlayFabTitleService();

		public readonly List<Player> Players = new List<Player>();
		public readonly Dictionary<string, string> TitleData = new Dictionary<string, string>();
		/// <summary>Every event written to the title, in the order received.</summary>
		public readonly List<EventContents> Events = new List<EventContents>();

		/// <summary>Session tickets and entity tokens, each with the player it was issued to.</summary>
		private readonly Dictionary<string, Player> _credentials = new Dictionary<string, Player>();

		/// <summary>
		/// Starts an empty title; credentials issued before are no longer known to it.
		/// </summary>
		public static void Reset()
		{
			Instance = new PlayFabTitleService();
		}

		/// <summary>
		/// Confirms the contact e-mail address, as the player clicking the link sent to it would;
		/// false when no player has that contact address.
		/// </summary>
		public bool ConfirmContactEmail(string emailAddress)
		{
			lock (this)
			{
				Player player = Players.Find(p => p.ContactEmail == emailAddress);
				if (player != null) player.ContactEmailStatus = EmailVerificationStatus.Confirmed;
				return player != null;
			}
		}

		/// <summary>
		/// Runs a call against the title under its lock and hands its answer, a result or an
		/// error, to the matching callback.
		/// </summary>
		internal static void Answer<T>(PlayFabRequestCommon request, object customData, Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<PlayFabTitleService, object> call) where T : PlayFabResultCommon
		{
			PlayFabTitleService service = Instance;
			object answer;
			lock (service) answer = call(service);

			if (answer is T result)
			{
				result.Request = request;
				result.CustomData = customData;
				resultCallback?.Invoke(result);
			}
			else
			{
				errorCallback?.Invoke((PlayFabError) answer);
			}
		}

		/// <summary>
		/// Runs the call for the player the session ticket or entity token was issued to;
		/// NotAuthenticated without one.
		/// </summary>
		internal object WithPlayer(string credential, Func<Player, object> call)
		{
			if (credential != null && _credentials.TryGetValue(credential, out Player player)) return call(player);
			return Error(PlayFabErrorCode.NotAuthenticated, "This API requires a logged-in player.");
		}

		internal static PlayFabError Error(PlayFabErrorCode code, string message, Dictionary<string, List<string>> details = null)
		{
			return new PlayFabError { Error = code, ErrorMessage = message, ErrorDetails = details };
		}

		internal object LoginWithCustomID(LoginWithCustomIDRequest request)
		{
			if (string.IsNullOrEmpty(request.CustomId)) return Error(PlayFabErrorCode.InvalidParams, "CustomId is required.");

			Player player = Players.Find(p => p.CustomId == request.CustomId);
			if (player == null)
			{
				if (!request.CreateAccount) return Error(PlayFabErrorCode.AccountNotFound, "User not found.");
				player = new Player { PlayFabId = Guid.NewGuid().ToString("N"), CustomId = request.CustomId };
				Players.Add(player);
			}
			return Login(player, request.InfoRequestParameters);
		}

		internal object LoginWithEmailAddress(LoginWithEmailAddressRequest request)
		{
			Player player = Players.Find(p => p.Email != null && p.Email == request.Email);
			if (player == null) return Error(PlayFabErrorCode.AccountNotFound, "User not found.");
			if (player.Password != request.Password) return Error(PlayFabErrorCode.InvalidEmailOrPassword, "Invalid email address or password.");
			return Login(player, request.InfoRequestParameters);
		}

		/// <summary>
		/// Adds login e-mail, username and password to the player; bad fields come back together
		/// in the error's details, keyed by field name.
		/// </summary>
		internal object AddUsernamePassword(Player player, AddUsernamePasswordRequest request)
		{
			var details = new Dictionary<string, List<string>>();
			if (!IsEmailAddress(request.Email)) details.Add("Email", new List<string> { "Email address is not valid." });
			if ((request.Username?.Length ?? 0) < 3) details.Add("Username", new List<string> { "Username must be at least 3 characters." });
			if ((request.Password?.Length ?? 0) < 6) details.Add("Password", new List<string> { "Password must be at least 6 characters." });
			if (details.Count > 0) return Error(PlayFabErrorCode.InvalidParams, "Invalid input parameters.", details);

			if (Players.Exists(p => p != player && p.Email == request.Email)) return Error(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available.");
			if (Players.Exists(p => p != player && p.Username == request.Username)) return Error(PlayFabErrorCode.UsernameNotAvailable, "Username not available.");

			player.Email = request.Email;
			player.Username = request.Username;
			player.Password = request.Password;
			return new AddUsernamePasswordResult();
		}

		/// <summary>
		/// Sets the contact address; it waits for confirmation (ConfirmContactEmail) as a sent
		/// verification mail would.
		/// </summary>
		internal object AddOrUpdateContactEmail(Player player, AddOrUpdateContactEmailRequest request)
		{
			if (!IsEmailAddress(request.EmailAddress)) return Error(PlayFabErrorCode.InvalidEmailAddress, "Email address is not valid.");

			player.ContactEmail = request.EmailAddress;
			player.ContactEmailStatus = EmailVerificationStatus.Pending;
			return new AddOrUpdateContactEmailResult();
		}

		internal object GetPlayerProfile(Player player, GetPlayerProfileRequest request)
		{
			Player target = request.PlayFabId == null ? player : Players.Find(p => p.PlayFabId == request.PlayFabId);
			if (target == null) return Error(PlayFabErrorCode.AccountNotFound, "User not found.");
			return new GetPlayerProfileResult { PlayerProfile = Profile(target, request.ProfileConstraints?.ShowContactEmailAddresses == true) };
		}

		internal object LinkCustomID(Player player, LinkCustomIDRequest request)
		{
			if (string.IsNullOrEmpty(request.CustomId)) return Error(PlayFabErrorCode.InvalidParams, "CustomId is required.");

			Player owner = Players.Find(p => p.CustomId == request.CustomId);
			if (owner != null && owner != player) return Error(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "That custom id is linked to another player.");
			if (player.CustomId != null && player.CustomId != request.CustomId) return Error(PlayFabErrorCode.AccountAlreadyLinked, "The player already has a custom id.");

			player.CustomId = request.CustomId;
			return new LinkCustomIDResult();
		}

		/// <summary>
		/// Issues a session ticket and an entity token and brings the parts of the player the
		/// login asked for.
		/// </summary>
		private LoginResult Login(Player player, GetPlayerCombinedInfoRequestParams info)
		{
			var result = new LoginResult
			{
				PlayFabId      = player.PlayFabId,
				SessionTicket  = Issue(player),
				EntityToken    = new EntityTokenResponse { EntityToken = Issue(player) }
			};

			if (info != null)
			{
				result.InfoResultPayload = new GetPlayerCombinedInfoResultPayload
				{
					PlayerProfile     = info.GetPlayerProfile ? Profile(player, false) : null,
					PlayerStatistics  = info.GetPlayerStatistics ? StatisticValues(player, null) : null,
					TitleData         = info.GetTitleData ? Pick(TitleData, null) : null,
					UserData          = info.GetUserData ? Records(player.UserData, null) : null,
					UserReadOnlyData  = info.GetUserReadOnlyData ? Records(player.ReadOnlyData, null) : null
				};
			}
			return result;
		}

		private string Issue(Player player)
		{
			string credential = Guid.NewGuid().ToString("N");
			_credentials.Add(credential, player);
			return credential;
		}

		private static bool IsEmailAddress(string text)
		{
			return MailAddress.TryCreate(text, out MailAddress address) && address.Address == text;
		}

		/// <summary>The contact e-mail addresses are filled only when asked for.</summary>
		private static PlayerProfileModel Profile(Player player, bool showContactEmailAddresses)
		{
			var emails = new List<ContactEmailInfoModel>();
			if (player.ContactEmail != null)
			{
				emails.Add(new ContactEmailInfoModel { EmailAddress = player.ContactEmail, VerificationStatus = player.ContactEmailStatus });
			}
			return new PlayerProfileModel { PlayerId = player.PlayFabId, DisplayName = player.DisplayName, ContactEmailAddresses = showContactEmailAddresses ? emails : null };
		}

		/// <summary>
		/// A copy of the entries under the keys asked for (all of them when keys is null); keys
		/// the data does not hold are left out.
		/// </summary>
		internal static Dictionary<string, T> Pick<T>(Dictionary<string, T> data, List<string> keys)
		{
			return data.Where(pair => keys == null || keys.Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);
		}

		/// <summary>
		/// New records each time, so a caller changing them does not change the title's data.
		/// </summary>
		internal static Dictionary<string, UserDataRecord> Records(Dictionary<string, string> data, List<string> keys)
		{
			return Pick(data, keys).ToDictionary(pair => pair.Key, pair => new UserDataRecord { Value = pair.Value });
		}

		internal static List<StatisticValue> StatisticValues(Player player, List<string> names)
		{
			return Pick(player.Statistics, names).Select(pair => new StatisticValue { StatisticName = pair.Key, Value = pair.Value }).ToList();
		}
	}
}
