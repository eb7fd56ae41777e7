// Stand-in for Cysharp's UniTask awaiting of Unity's AsyncOperation (not the real package).
using System.Threading.Tasks;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        /// <summary>
        /// Awaits the operation until it is done: at once when isDone is already set, else on its
        /// completed event.
        /// </summary>
        public static UniTask.Awaiter GetAwaiter(this AsyncOperation operation)
        {
            var source = new TaskCompletionSource();
            operation.completed += _ => source.TrySetResult();
            if (operation.isDone)
                source.TrySetResult();
            return new UniTask(source.Task).GetAwaiter();
        }
    }
}
