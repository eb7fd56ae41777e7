/*
 * Handles a player's PlayFab account session: it creates the shared PlayFab APIs, logs in by
 * device ID or by email and password after a platform check, sends and polls contact-email
 * verification, registers accounts and logs out. Initialize must run first, because it creates the
 * authentication context that every bound API and IsLoggedIn read. The email login runs
 * AuthenticateWithPlatformAsync and then LoginWithPlayfabAsync, two hooks a platform subclass can
 * override, and passes the credentials between them through fields. Most calls return an
 * AccountError that is null on success, and login outcomes are also announced through the three
 * Action fields.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using PlayFab;
using PlayFab.ClientModels;

namespace LoG
{
	public abstract class AccountServiceClient : AccountService
	{
		/// <summary>
		/// One context object is handed to every API built in Initialize, so they all share it;
		/// IsLoggedIn reads from it.
		/// </summary>
		private PlayFabAuthenticationContext _authenticationContext;
		protected PlayFabAsyncClientAPI _clientAPI;
		/// <summary>
		/// Set by the three-argument email login just before LoginWithPlayfabAsync reads them, and
		/// left set after the call.
		/// </summary>
		private string _emailAddress;
		private string _password;

		/// <summary>
		/// Raised after a successful device or email login; OnAuthFailure fires only when the
		/// PlayFab step of the email login fails, not when the platform step or the device login
		/// fails.
		/// </summary>
		public System.Action OnAuthSuccess;
		public System.Action OnAuthFailure;
		public System.Action OnLogout;


		public abstract string Name { get; }
		/// <summary>
		/// Default hook reports no error without linking anything; a platform subclass supplies the
		/// real link call.
		/// </summary>
		protected virtual async UniTask<PlayFabError> LinkPlatformAccountAsync(PlayFabAsyncClientAPI clientAPI, bool forceLink) { return null; }
		/// <summary>
		/// Default reports failure, so the email login stops here unless a subclass overrides this
		/// and returns null.
		/// </summary>
		protected virtual async UniTask<AccountError> AuthenticateWithPlatformAsync() { return PlayfabExtensions.ToAccountError(AccountOutcome.Failure); }


		/// <summary>
		/// Only valid after Initialize, which creates the context.
		/// </summary>
		public bool IsLoggedIn { get { return _authenticationContext.IsClientLoggedIn(); } }


		public override void Initialize()
		{
			base.Initialize();
			// Created before the APIs below because each one is constructed with it.
			_authenticationContext = new PlayFabAuthenticationContext();

			// Bind API
			//
			_clientAPI = _injector.BindAndInject<PlayFabAsyncClientAPI>(new PlayFabAsyncClientAPI(_apiSettings, _authenticationContext));
			// Only the client API is kept in a field; the others are bound so that other injected
			// classes can receive them.
			_injector.BindAndInject<PlayFabAsyncDataAPI>(new PlayFabAsyncDataAPI(_apiSettings, _authenticationContext));
			_injector.BindAndInject<PlayFabGroupsInstanceAPI>(new PlayFabGroupsInstanceAPI(_apiSettings, _authenticationContext));
			_injector.BindAndInject<PlayFabCloudScriptInstanceAPI>(new PlayFabCloudScriptInstanceAPI(_apiSettings, _authenticationContext));
			_injector.BindAndInject<PlayFabDataInstanceAPI>(new PlayFabDataInstanceAPI(_apiSettings, _authenticationContext));
			_injector.BindAndInject<PlayFabEventsInstanceAPI>(new PlayFabEventsInstanceAPI(_apiSettings, _authenticationContext));
		}


		public async UniTask<AccountError> LoginWithEmailAddressAsync(User user)
		{
			// Uses the credentials stored on the user's profile.
			return await LoginWithEmailAddressAsync(user, user.Profile.EmailAddress, user.Profile.Password);
		}

		public async UniTask<AccountError> LoginWithDeviceIdAsync()
		{
			// CreateAccount lets the first login from a device create the account. Unlike the
			// email path, no User is logged in here and OnAuthFailure is not raised on error.
			LoginWithCustomIDRequest request = new LoginWithCustomIDRequest
			{
				CustomId         = UnityEngine.SystemInfo.deviceUniqueIdentifier,
				CreateAccount    = true
			};
			(LoginResult result, PlayFabError error) = await _clientAPI.LoginWithCustomIdAsync(request);
			if (error != null) return error.ToAccountError();

			OnLogin("LoginWithDeviceIdAsync", result);
			OnAuthSuccess?.Invoke();
			return null;
		}

		/// <summary>
		/// The combined-info flags ask PlayFab to return profile, user data, read-only data,
		/// statistics, title data and account info along with the login result.
		/// </summary>
		protected virtual async UniTask<(LoginResult result, AccountError error)> LoginWithPlayfabAsync()
		{
			LoginWithEmailAddressRequest request = new LoginWithEmailAddressRequest
			{
				Email                   = _emailAddress,
				Password                = _password,
				InfoRequestParameters   = new GetPlayerCombinedInfoRequestParams
				{
					GetPlayerProfile     = true,
					GetUserReadOnlyData  = true,
					GetUserData          = true,
					GetPlayerStatistics  = true,
					GetTitleData         = true,
					GetUserAccountInfo   = true
				}
			};
			(LoginResult result, PlayFabError error) = await _clientAPI.LoginWithEmailAddressAsync(request);
			return (result, error != null ? error.ToAccountError() : null);
		}

		public async UniTask<AccountError> LoginWithEmailAddressAsync(User user, string emailAddress, string password)
		{
			_emailAddress = emailAddress;
			_password = password;

			// The platform check runs first; a failure here returns without raising OnAuthFailure.
			AccountError accountError = await AuthenticateWithPlatformAsync();
			if (accountError != null) return accountError;

			// Authenticating with Playfab
			// 
			LoginResult result;
			(result, accountError) = await LoginWithPlayfabAsync();
			if (accountError != null)
			{
				OnAuthFailure?.Invoke();
				return accountError;
			}

			// OnLogin's return value is passed to the user, so the user is logged in before
			// OnAuthSuccess fires.
			await user.LoginAccountAsync(OnLogin("LoginWithEmailAddressAsync", result));
			OnAuthSuccess?.Invoke();

			// accountError is null at this point, meaning success.
			return accountError;
		}

		public async UniTask<AccountError> SendEmailAddressVerificationAsync(string emailAddress)
		{
			// Clears any existing contact address first; its result is not checked, so only the
			// add call's error is returned.
			RemoveContactEmailRequest removeRequest = new RemoveContactEmailRequest();

			await _clientAPI.RemoveContactEmailAsync(removeRequest);

			AddOrUpdateContactEmailRequest sendRequest = new AddOrUpdateContactEmailRequest { EmailAddress = emailAddress };
			(AddOrUpdateContactEmailResult result, PlayFabError error) = await _clientAPI.AddOrUpdateContactEmailAddressAsync(sendRequest);

			return error != null ? error.ToAccountError() : null;
		}

		/// <summary>
		/// Example: with an interval of 5 s and a timeout of 60 s, the profile is checked roughly
		/// twelve times before the timeout outcome is returned. A null result means the address was
		/// confirmed.
		/// </summary>
		public async UniTask<AccountError> WaitForEmailAddressVerificationAsync(string emailAddress, TimeSpan interval, TimeSpan timeout)
		{
			// Polls until the profile call succeeds; any error counts as "not yet verified" and is
			// retried after the interval, until the wait times out.
			CancellationTokenSource polling = new CancellationTokenSource();
			async UniTask<AccountError> PollUntilVerifiedAsync()
			{
				while (!polling.IsCancellationRequested)
				{
					// Check the player's profile on PlayFab
					//
					AccountError verifyError = await IsEmailAddressVerifiedAsync(emailAddress);
					if (verifyError == null) return null;

					// Wait for the retry interval until the next attempt
					//
					await UniTask.Delay(interval);
				}
				// Reached only after the token is cancelled, which happens after the timeout
				// below.
				return PlayfabExtensions.ToAccountError(AccountOutcome.EmailVerificationTimeout);
			}

			bool  timedOut;
			AccountError error;

			(timedOut, error) = await PollUntilVerifiedAsync().TimeoutWithoutException(timeout);
			// Cancelling makes the loop exit at its next condition check instead of running on in
			// the background.
			polling.Cancel();
			// On timeout the polling stops and a timeout outcome is returned instead of the last
			// error.
			return timedOut ? PlayfabExtensions.ToAccountError(AccountOutcome.EmailVerificationTimeout) : error;
		}

		public async UniTask<AccountError> RegisterAccountAsync(string emailAddress, string username, string password)
		{
			AddUsernamePasswordRequest request = new AddUsernamePasswordRequest
			{
				Email     = emailAddress,
				Username  = username,
				Password  = password
			};
			(AddUsernamePasswordResult result, PlayFabError error) = await _clientAPI.AddUsernamePasswordAsync(request);
			return error != null ? error.ToAccountError() : null;
		}

		/// <summary>
		/// Returns null only when the profile lists this exact address with Confirmed status; a
		/// PlayFab error is passed through as an AccountError.
		/// </summary>
		public async UniTask<AccountError> IsEmailAddressVerifiedAsync(string emailAddress)
		{
			(GetPlayerProfileResult result, PlayFabError error) = await _clientAPI.GetPlayerProfileAsync(new GetPlayerProfileRequest
			{
				ProfileConstraints = new PlayerProfileViewConstraints { ShowContactEmailAddresses = true }
			});
			// Not verified until the player confirms that contact address (clicks the mail's link).
			if (error == null && !result.PlayerProfile.ContactEmailAddresses.Exists(e => e.EmailAddress == emailAddress
				&& e.VerificationStatus == EmailVerificationStatus.Confirmed)) return AccountOutcome.EmailAddressNotVerified.ToAccountError();
			return error != null ? error.ToAccountError() : null;
		}

		/// <summary>
		/// Clears the API session and the static player's credentials before the optional user is
		/// logged out and OnLogout fires.
		/// </summary>
		public void Logout([CanBeNull] User user)
		{
			_clientAPI.Logout();
			PlayFabSettings.staticPlayer.ForgetAllCredentials();

			user?.Logout();
			OnLogout?.Invoke();
		}

		/// <summary>
		/// Unlike the other calls, this returns the raw PlayFab result and error without converting
		/// them to an AccountError.
		/// </summary>
		protected virtual async Task<(UpdateUserTitleDisplayNameResult result, PlayFabError error)> UpdateAccountTitleDisplayName(string newName)
		{
			UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest
			{
				DisplayName = newName
			};
			(UpdateUserTitleDisplayNameResult result, PlayFabError error) = await _clientAPI.UpdateUserTitleDisplayNameAsync(request);

			return (result, error);
		}
	}
}
