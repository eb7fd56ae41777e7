// Stand-in for the PlayFab SDK's models (not the real SDK): the requests, results and models
// src/ calls, as plain fields.
using System;
using System.Collections.Generic;

namespace PlayFab.SharedModels
{
	/// <summary>
	/// The SDK's request base has an AuthenticationContext field for choosing a player's
	/// credentials per request; this stub's base is empty, so a request can't carry credentials.
	/// </summary>
	public class PlayFabRequestCommon
	{
	}

	public class PlayFabResultCommon
	{
		/// <summary>The request this answers.</summary>
		public PlayFabRequestCommon Request;
		public object CustomData;
	}
}

namespace PlayFab.ClientModels
{
	using PlayFab.SharedModels;

	public class GetPlayerCombinedInfoRequestParams
	{
		public bool GetPlayerProfile;
		public bool GetUserReadOnlyData;
		public bool GetUserData;
		public bool GetPlayerStatistics;
		public bool GetTitleData;
		public bool GetUserAccountInfo;
	}

	/// <summary>The parts of the player the login asked for; the others are null.</summary>
	public class GetPlayerCombinedInfoResultPayload
	{
		public PlayerProfileModel PlayerProfile;
		public List<StatisticValue> PlayerStatistics;
		public Dictionary<string, string> TitleData;
		public Dictionary<string, UserDataRecord> UserData;
		public Dictionary<string, UserDataRecord> UserReadOnlyData;
	}

	public class LoginWithCustomIDRequest : PlayFabRequestCommon
	{
		public string CustomId;
		public bool CreateAccount;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class LoginWithEmailAddressRequest : PlayFabRequestCommon
	{
		public string Email;
		public string Password;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class LoginWithSteamRequest : PlayFabRequestCommon
	{
		public bool CreateAccount;
		public string SteamTicket;
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class EntityTokenResponse
	{
		public string EntityToken;
	}

	public class LoginResult : PlayFabResultCommon
	{
		public string PlayFabId;
		public string SessionTicket;
		public EntityTokenResponse EntityToken;
		/// <summary>Null when the login asked for no player info.</summary>
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class AddUsernamePasswordRequest : PlayFabRequestCommon
	{
		public string Email;
		public string Username;
		public string Password;
	}

	public class AddUsernamePasswordResult : PlayFabResultCommon { }

	public class AddOrUpdateContactEmailRequest : PlayFabRequestCommon
	{
		public string EmailAddress;
	}

	public class AddOrUpdateContactEmailResult : PlayFabResultCommon { }
	public class RemoveContactEmailRequest : PlayFabRequestCommon { }
	public class RemoveContactEmailResult : PlayFabResultCommon { }

	public enum EmailVerificationStatus
	{
		Unverified,
		Pending,
		Confirmed,
	}

	public class ContactEmailInfoModel
	{
		public string EmailAddress;
		public EmailVerificationStatus VerificationStatus;
	}

	public class PlayerProfileModel
	{
		public string PlayerId;
		public string DisplayName;
		public List<ContactEmailInfoModel> ContactEmailAddresses;
	}

	public class GetPlayerProfileRequest : PlayFabRequestCommon
	{
		/// <summary>Null for the logged-in player.</summary>
		public string PlayFabId;
		public PlayerProfileViewConstraints ProfileConstraints;
	}

	/// <summary>Which optional parts of a profile are filled.</summary>
	public class PlayerProfileViewConstraints
	{
		public bool ShowContactEmailAddresses;
	}

	public class GetPlayerProfileResult : PlayFabResultCommon
	{
		public PlayerProfileModel PlayerProfile;
	}

	public class LinkCustomIDRequest : PlayFabRequestCommon
	{
		public string CustomId;
	}

	public class LinkCustomIDResult : PlayFabResultCommon { }

	public class LinkSteamAccountRequest : PlayFabRequestCommon
	{
		public string SteamTicket;
		public bool ForceLink;
	}

	public class LinkSteamAccountResult : PlayFabResultCommon { }
	/// <summary>
	/// In the SDK these requests carry the PSN auth code, the Xbox token and the content key; in
	/// this stub they have no fields at all.
	/// </summary>
	public class LinkPSNAccountRequest : PlayFabRequestCommon { }
	public class LinkPSNAccountResult : PlayFabResultCommon { }
	public class LinkXboxAccountRequest : PlayFabRequestCommon { }
	public class LinkXboxAccountResult : PlayFabResultCommon { }
	public class GetContentDownloadUrlRequest : PlayFabRequestCommon { }
	public class GetContentDownloadUrlResult : PlayFabResultCommon { }

	public class GetTitleDataRequest : PlayFabRequestCommon
	{
		/// <summary>Null for every key.</summary>
		public List<string> Keys;
	}

	public class GetTitleDataResult : PlayFabResultCommon
	{
		public Dictionary<string, string> Data;
	}

	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
	}

	public class StatisticUpdate
	{
		public string StatisticName;
		public int Value;
	}

	public class GetPlayerStatisticsRequest : PlayFabRequestCommon
	{
		/// <summary>Null for every statistic.</summary>
		public List<string> StatisticNames;
	}

	public class GetPlayerStatisticsResult : PlayFabResultCommon
	{
		public List<StatisticValue> Statistics;
	}

	public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon
	{
		public List<StatisticUpdate> Statistics;
	}

	public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }

	public class UserDataRecord
	{
		public string Value;
	}

	public class GetUserDataRequest : PlayFabRequestCommon
	{
		/// <summary>Null for every key.</summary>
		public List<string> Keys;
	}

	public class GetUserDataResult : PlayFabResultCommon
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	public class UpdateUserDataRequest : PlayFabRequestCommon
	{
		public Dictionary<string, string> Data;
	}

	public class UpdateUserDataResult : PlayFabResultCommon { }

	public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
	{
		public string DisplayName;
	}

	public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { }
}

namespace PlayFab.DataModels
{
	using PlayFab.SharedModels;

	/// <summary>
	/// The SDK's GetObjectsRequest names the entity whose objects it reads, and its response lists
	/// those objects; here both are empty.
	/// </summary>
	public class GetObjectsRequest : PlayFabRequestCommon { }
	public class GetObjectsResponse : PlayFabResultCommon { }
}

namespace PlayFab.EventsModels
{
	using PlayFab.SharedModels;

	public class EventContents
	{
		public string EventNamespace;
		public string Name;
		public string OriginalId;
		public DateTime? OriginalTimestamp;
		public object Payload;
	}

	public class WriteEventsRequest : PlayFabRequestCommon
	{
		public List<EventContents> Events;
	}

	public class WriteEventsResponse : PlayFabResultCommon { }
}
