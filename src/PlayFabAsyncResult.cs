/*
 * Bridges PlayFab callbacks to UniTask: either callback completes one completion source with a
 * (Result, Error) pair, and await reads that pair back.
 */
using Cysharp.Threading.Tasks;
using PlayFab;
using PlayFab.SharedModels;
using System.Runtime.CompilerServices;

namespace LoG
{
    public class PlayFabAsyncResult<T> where T : PlayFabResultCommon
    {
        /// <summary>
        /// Errors also complete through TrySetResult, so awaiting never throws for a failed
        /// request, and the first completion wins.
        /// </summary>
        private readonly UniTaskCompletionSource<(T Result, PlayFabError Error)> _taskCompletionSource =
            new UniTaskCompletionSource<(T Result, PlayFabError Error)>();

        public bool TrySetResult(T result) => _taskCompletionSource.TrySetResult((result, null));

        public UniTask<(T Result, PlayFabError Error)>.Awaiter GetAwaiter()
        {
            return _taskCompletionSource.Task.GetAwaiter();
        }

        public bool TrySetError(PlayFabError error) => _taskCompletionSource.TrySetResult((default, error));
    }
}
