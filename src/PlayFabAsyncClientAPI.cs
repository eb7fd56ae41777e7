/*
 * Turns each callback-style call on a per-instance PlayFab client API into an awaitable
 * PlayFabAsyncResult. Every wrapper method creates a fresh result, passes the request to the
 * instance API with one callback that completes it with the result and one that completes it with
 * the error, and returns it before the request finishes. Awaiting yields a (Result, Error) pair
 * rather than throwing, so callers must check Error. The two Steam-named methods send no Steam
 * request; they use the local Steam user ID as a custom ID instead.
 */
using Cysharp.Threading.Tasks;
using PlayFab;
using PlayFab.ClientModels;

namespace LoG
{
    /// <summary>
    /// Wrapper that routes requests through a client API with a specified <see cref="PlayFabAuthenticationContext"/>.
    /// NOTE: This class utilizes the static <see cref="PlayFabHttp"/> class to execute requests. Since they
    /// may be executed on any generic <see cref="Task"/>, we advise against interweaving API calls between
    /// this and the static <see cref="PlayFabHttp"/> API. If you wish to use each of these APIs side-by-side,
    /// we suggest you avoid using these <see cref="PlayFabAsyncClientAPI"/> instances and stick to calling
    /// APIs directly from the static <see cref="PlayFabHttp"/> class instead.
    /// </summary>
    /// <inheritdoc cref="IPlayFabClientInstanceAPI"/>
    public sealed class PlayFabAsyncClientAPI
    {
        /// <summary>
        /// The instance API is bound to the settings and authentication context given at
        /// construction, and every call below, Logout included, goes through it.
        /// </summary>
        private readonly PlayFabClientInstanceAPI _api;

        public PlayFabAsyncClientAPI(PlayFabApiSettings apiSettings, PlayFabAuthenticationContext authenticationContext)
        {
            // The field is readonly, so a different settings or context pair needs a new wrapper.
            _api = new PlayFabClientInstanceAPI(apiSettings, authenticationContext);
        }

        /// <summary>
        /// Adds username and password credentials to the account in the wrapped context; the
        /// outcome arrives as either Result or Error.
        /// </summary>
        public PlayFabAsyncResult<AddUsernamePasswordResult> AddUsernamePasswordAsync(AddUsernamePasswordRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<AddUsernamePasswordResult>();

            // These callbacks can run after this method has returned; TrySet ignores any
            // completion after the first, so a second callback cannot overwrite the outcome.
            _api.AddUsernamePassword(request, result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Logs in with the caller's own custom ID; whether a missing account is created depends on
        /// request.CreateAccount.
        /// </summary>
        public PlayFabAsyncResult<LoginResult> LoginWithCustomIdAsync(LoginWithCustomIDRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<LoginResult>();

            _api.LoginWithCustomID(request, result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Logs in by custom ID instead of with the request's credentials, so the account is keyed
        /// to the current Steam user's ID string.
        /// </summary>
        public PlayFabAsyncResult<LoginResult> LoginWithSteamIdAsync(LoginWithSteamRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<LoginResult>();

            // Only InfoRequestParameters is carried over, and CreateAccount is forced on, so a
            // first login for a new Steam user creates the account instead of failing with
            // AccountNotFound.
            var customIdRequest = new LoginWithCustomIDRequest
            {
                CustomId = Steamworks.SteamUser.GetSteamID().ToString(),
                CreateAccount = true,
                InfoRequestParameters = request.InfoRequestParameters
            };
            _api.LoginWithCustomID(customIdRequest,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Email login; a wrong address or password comes back in Error, which ToAccountOutcome
        /// maps to InvalidEmailOrPassword when that code is set.
        /// </summary>
        public PlayFabAsyncResult<LoginResult> LoginWithEmailAddressAsync(LoginWithEmailAddressRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<LoginResult>();

            _api.LoginWithEmailAddress(request, result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Removes the contact email from the logged-in player's profile.
        /// </summary>
        public PlayFabAsyncResult<RemoveContactEmailResult> RemoveContactEmailAsync(
            RemoveContactEmailRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<RemoveContactEmailResult>();

            _api.RemoveContactEmail(request, result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Adds or replaces the contact email; an address the service rejects arrives in the Error
        /// half of the pair.
        /// </summary>
        public PlayFabAsyncResult<AddOrUpdateContactEmailResult> AddOrUpdateContactEmailAddressAsync(
            AddOrUpdateContactEmailRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<AddOrUpdateContactEmailResult>();

            _api.AddOrUpdateContactEmail(request, result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// The profile is returned exactly as the service sends it for this request, and the
        /// wrapper adds nothing.
        /// </summary>
        public PlayFabAsyncResult<GetPlayerProfileResult> GetPlayerProfileAsync(GetPlayerProfileRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<GetPlayerProfileResult>();

            _api.GetPlayerProfile(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Like the Steam login, this links a custom ID built from the Steam user's ID rather than
        /// reading request, then presents the reply as a LinkSteamAccountResult.
        /// </summary>
        public PlayFabAsyncResult<LinkSteamAccountResult> LinkSteamAccountAsync(LinkSteamAccountRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<LinkSteamAccountResult>();

            var customIDRequest = new LinkCustomIDRequest
            {
                CustomId = Steamworks.SteamUser.GetSteamID().ToString()
            };
            // Only CustomData and Request are copied from the custom-ID link result into the new
            // result object.
            _api.LinkCustomID(customIDRequest, result => asyncResult.TrySetResult(new LinkSteamAccountResult
            {
                CustomData = result.CustomData,
                Request = result.Request
            }), error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// The request is passed through unchanged, with its PSN fields sent to the service as
        /// given.
        /// </summary>
        public PlayFabAsyncResult<LinkPSNAccountResult> LinkPSNAccountAsync(LinkPSNAccountRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<LinkPSNAccountResult>();

            _api.LinkPSNAccount(request, result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// The Xbox link request is also forwarded as is; its result type comes straight from the
        /// instance API.
        /// </summary>
        public PlayFabAsyncResult<LinkXboxAccountResult> LinkXboxAccountAsync(LinkXboxAccountRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<LinkXboxAccountResult>();

            _api.LinkXboxAccount(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Clears the credentials held by this wrapper's instance API; it sends no request and
        /// returns nothing to await.
        /// </summary>
        public void Logout()
        {
            _api.ForgetAllCredentials();
        }

        /// <summary>
        /// Reads title data using this wrapper's session; which keys are fetched comes from
        /// request.
        /// </summary>
        public PlayFabAsyncResult<GetTitleDataResult> GetTitleDataAsync(GetTitleDataRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<GetTitleDataResult>();

            _api.GetTitleData(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Only the download URL is returned; the wrapper does not fetch the content itself.
        /// </summary>
        public PlayFabAsyncResult<GetContentDownloadUrlResult> GetContentDownloadUrlAsync(
            GetContentDownloadUrlRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<GetContentDownloadUrlResult>();

            _api.GetContentDownloadUrl(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Despite the singular name, this reads every statistic the request lists and returns them
        /// together in one result.
        /// </summary>
        public PlayFabAsyncResult<GetPlayerStatisticsResult> GetPlayerStatisticAsync(
            GetPlayerStatisticsRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<GetPlayerStatisticsResult>();

            _api.GetPlayerStatistics(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// All updates in the request go in one call; a rejected update comes back as Error with
        /// Result left at its default.
        /// </summary>
        public PlayFabAsyncResult<UpdatePlayerStatisticsResult> UpdatePlayerStatisticAsync(
            UpdatePlayerStatisticsRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<UpdatePlayerStatisticsResult>();

            _api.UpdatePlayerStatistics(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Reads the player data that clients cannot write, unlike GetUserDataAsync, which reads
        /// the store the client may edit.
        /// </summary>
        public PlayFabAsyncResult<GetUserDataResult> GetUserReadOnlyDataAsync(GetUserDataRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<GetUserDataResult>();

            _api.GetUserReadOnlyData(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Reads the player-editable user data, the same store that UpdateUserDataAsync writes.
        /// </summary>
        public PlayFabAsyncResult<GetUserDataResult> GetUserDataAsync(GetUserDataRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<GetUserDataResult>();

            _api.GetUserData(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Writes the request's key/value changes to the player-editable user data.
        /// </summary>
        public PlayFabAsyncResult<UpdateUserDataResult> UpdateUserDataAsync(UpdateUserDataRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<UpdateUserDataResult>();

            _api.UpdateUserData(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        /// <summary>
        /// Sets the player's display name for this title; an error code not listed in
        /// ToAccountOutcome maps to Failure unless ErrorDetails has an Email or Password key.
        /// </summary>
        public PlayFabAsyncResult<UpdateUserTitleDisplayNameResult> UpdateUserTitleDisplayNameAsync(
            UpdateUserTitleDisplayNameRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<UpdateUserTitleDisplayNameResult>();

            _api.UpdateUserTitleDisplayName(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }
    }
}
