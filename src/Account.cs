/*
 * Declares the signature of an async login call that yields a PlayFab login result paired with an
 * account error, a ulong-backed account identifier, and the outcome codes that account operations
 * report.
 */
using Cysharp.Threading.Tasks;
using PlayFab.ClientModels;

namespace LoG
{
	public delegate UniTask<(LoginResult, AccountError)> AccountClientLoginAsyncDelegate();

	public enum AccountId : ulong
	{
		/// <summary>
		/// Zero is the invalid id, so a default-initialized AccountId is Invalid.
		/// </summary>
		Invalid = 0,
	}

	/// <summary>
	/// Enumerates possible outcomes for a given account-related operation.
	/// </summary>
	public enum AccountOutcome
	{
		Success,
		Failure,
		LoginInProgress,
		SteamNotInitialized,
		SteamTicketError,
		SteamTicketTimedOut,
		PlayFabError,
		PlayFabUnknownError,
		PlayFabUnavailable,
		PlayFabBanned,
		PlayFabSteamUnavailable,
		PlayFabSteamTicketInvalid,
		AccountAlreadyLinked,
		AccountNotFound,
		EmailAddressNotAvailable,
		InvalidEmailOrPassword,
		InvalidEmailAddress,
		InvalidPassword,
		AccountAlreadyRegistered,
		EmailAddressNotVerified,
		EmailVerificationTimeout,
		NoCurrentUser,
	}
}
