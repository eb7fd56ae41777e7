// Stand-in for Cysharp's UniTaskCompletionSource<T> (not the real package): the members src/ calls,
// over a TaskCompletionSource<T>.
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// A UniTask&lt;T&gt; completed by hand; awaiters waiting on it resume inside TrySetResult.
    /// </summary>
    public class UniTaskCompletionSource<T>
    {
        private readonly TaskCompletionSource<T> _source = new TaskCompletionSource<T>();

        public UniTask<T> Task => new UniTask<T>(_source.Task);

        public bool TrySetResult(T result) => _source.TrySetResult(result);
    }
}
