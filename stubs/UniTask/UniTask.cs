// Stand-in for Cysharp's UniTask (Cysharp.Threading.Tasks.UniTask, not the real package): the members
// src/ calls, each handing on to a System.Threading.Tasks.Task.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Cysharp.Threading.Tasks
{
    /// <summary>
    /// An awaitable operation with no result, over a Task; the default value is already complete.
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder))]
    public readonly struct UniTask
    {
        private readonly Task _task;

        internal UniTask(Task task) { _task = task; }

        public static UniTask CompletedTask => default;

        internal Task AsTask() => _task ?? Task.CompletedTask;

        public Awaiter GetAwaiter() => new Awaiter(AsTask().GetAwaiter());

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(Task.FromResult(value));

        /// <summary>
        /// Resumes later as Task.Yield does: on the current SynchronizationContext when there is
        /// one, else on the thread pool.
        /// </summary>
        public static YieldAwaitable Yield() => Task.Yield();

        public static UniTask Delay(TimeSpan delay) => new UniTask(Task.Delay(delay));

        /// <summary>
        /// Completes when every task of the sequence has; the sequence is read once, at the call.
        /// </summary>
        public static UniTask WhenAll(params IEnumerable<UniTask> tasks) => new UniTask(Task.WhenAll(tasks.Select(task => task.AsTask())));

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly TaskAwaiter _awaiter;

            internal Awaiter(TaskAwaiter awaiter) { _awaiter = awaiter; }

            public bool IsCompleted => _awaiter.IsCompleted;
            public void GetResult() => _awaiter.GetResult();
            public void OnCompleted(Action continuation) => _awaiter.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => _awaiter.UnsafeOnCompleted(continuation);
        }
    }

    /// <summary>
    /// An awaitable operation with a result, over a Task&lt;T&gt;; the default value is complete with default(T).
    /// </summary>
    [AsyncMethodBuilder(typeof(AsyncUniTaskMethodBuilder<>))]
    public readonly struct UniTask<T>
    {
        private readonly Task<T> _task;

        internal UniTask(Task<T> task) { _task = task; }

        internal Task<T> AsTask() => _task ?? Task.FromResult(default(T));

        public Awaiter GetAwaiter() => new Awaiter(AsTask().GetAwaiter());

        /// <summary>
        /// Gives (true, default) when the timeout passes first, else (false, result); the task
        /// itself runs on after a timeout.
        /// </summary>
        public async UniTask<(bool IsTimeout, T Result)> TimeoutWithoutException(TimeSpan timeout)
        {
            Task<T> task = AsTask();
            if (await Task.WhenAny(task, Task.Delay(timeout)) != task)
                return (true, default);
            return (false, await task);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly TaskAwaiter<T> _awaiter;

            internal Awaiter(TaskAwaiter<T> awaiter) { _awaiter = awaiter; }

            public bool IsCompleted => _awaiter.IsCompleted;
            public T GetResult() => _awaiter.GetResult();
            public void OnCompleted(Action continuation) => _awaiter.OnCompleted(continuation);
            public void UnsafeOnCompleted(Action continuation) => _awaiter.UnsafeOnCompleted(continuation);
        }
    }
}
