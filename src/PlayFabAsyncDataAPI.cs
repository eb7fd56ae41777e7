using Cysharp.Threading.Tasks;
using PlayFab;
using PlayFab.DataModels;

namespace LoG
{
    /// <summary>
    /// Wrapper that routes requests through a data API with a specified <see cref="PlayFabAuthenticationContext"/>.
    /// NOTE: This class utilizes the static <see cref="PlayFabHttp"/> class to execute requests. Since they
    /// may be executed on any generic <see cref="Task"/>, we advise against interweaving API calls between
    /// this and the static <see cref="PlayFabHttp"/> API. If you wish to use each of these APIs side-by-side,
    /// we suggest you avoid using these <see cref="PlayFabAsyncDataAPI"/> instances and stick to calling
    /// APIs directly from the static <see cref="PlayFabHttp"/> class instead.
    /// </summary>
    /// <inheritdoc cref="IPlayFabDataInstanceAPI"/>
    public sealed class PlayFabAsyncDataAPI
    {
        private readonly PlayFabDataInstanceAPI _api;

        /// <summary>
        /// Requests use the given authentication context, not the static PlayFab login state.
        /// </summary>
        public PlayFabAsyncDataAPI(PlayFabApiSettings apiSettings, PlayFabAuthenticationContext authenticationContext)
        {
            _api = new PlayFabDataInstanceAPI(apiSettings, authenticationContext);
        }

        /// <summary>
        /// Returns without waiting despite the missing Async suffix. Await the result; a failure
        /// completes it with Error set instead of throwing.
        /// </summary>
        public PlayFabAsyncResult<GetObjectsResponse> GetObjects(GetObjectsRequest request)
        {
            var asyncResult = new PlayFabAsyncResult<GetObjectsResponse>();

            _api.GetObjects(request,
                result => asyncResult.TrySetResult(result),
                error => asyncResult.TrySetError(error));

            return asyncResult;
        }

        public void Logout()
        {
            // Clears the credentials held by the authentication context passed to the constructor.
            _api.ForgetAllCredentials();
        }
    }
}
