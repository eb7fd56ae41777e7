// Stand-in for Cysharp's UniTask (Cysharp.Threading.Tasks.UniTask, not the real package): the members
// src/ calls, each handing on to a System.Threading.Tasks.Task; Yield and Delay run on the Unity
// stand-in's frame pump.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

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

        public Awaiter GetAwaiter() => new Awaiter(AsTask());

        public static UniTask<T> FromResult<T>(T value) => new UniTask<T>(Task.FromResult(value));

        /// <summary>
        /// Completes during the next Application.RunFrame, on the thread that calls it.
        /// </summary>
        public static UniTask Yield() => Delay(TimeSpan.Zero);

        /// <summary>
        /// Completes during the first Application.RunFrame at which the delay of game time (the
        /// frames' Time.deltaTime summed) has passed since the call.
        /// </summary>
        public static UniTask Delay(TimeSpan delay)
        {
            var source = new TaskCompletionSource();
            double elapsed = 0;
            Application.AddFrameStep(() => (elapsed += Time.deltaTime) >= delay.TotalSeconds && source.TrySetResult());
            return new UniTask(source.Task);
        }

        /// <summary>
        /// Runs the action during the next Application.RunFrame, on the thread that calls it.
        /// </summary>
        public static void Post(Action action) => Application.AddFrameStep(() => { action(); return true; });

        /// <summary>
        /// Completes when every task of the sequence has; the sequence is read once, at the call.
        /// </summary>
        public static UniTask WhenAll(params IEnumerable<UniTask> tasks) => new UniTask(Task.WhenAll(tasks.Select(task => task.AsTask())));

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task _task;

            internal Awaiter(Task task) { _task = task; }

            public bool IsCompleted => _task.IsCompleted;
            public void GetResult() => _task.GetAwaiter().GetResult();

            /// <summary>
            /// Resumes on the thread that completes the task, as UniTask does: no context is
            /// captured, so a frame's Yield or Delay resumes on the frame pump.
            /// </summary>
            public void OnCompleted(Action continuation) => _task.ContinueWith(_ => continuation(), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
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

        public Awaiter GetAwaiter() => new Awaiter(AsTask());

        /// <summary>
        /// Gives (true, default) when the timeout passes first, else (false, result); the task
        /// itself runs on after a timeout.
        /// </summary>
        public async UniTask<(bool IsTimeout, T Result)> TimeoutWithoutException(TimeSpan timeout)
        {
            Task<T> task = AsTask();
            if (await new UniTask<Task>(Task.WhenAny(task, UniTask.Delay(timeout).AsTask())) != task)
                return (true, default);
            return (false, await task);
        }

        public readonly struct Awaiter : ICriticalNotifyCompletion
        {
            private readonly Task<T> _task;

            internal Awaiter(Task<T> task) { _task = task; }

            public bool IsCompleted => _task.IsCompleted;
            public T GetResult() => _task.GetAwaiter().GetResult();

            /// <summary>
            /// Resumes on the thread that completes the task, as UniTask does: no context is
            /// captured, so a frame's Yield or Delay resumes on the frame pump.
            /// </summary>
            public void OnCompleted(Action continuation) => _task.ContinueWith(_ => continuation(), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
            public void UnsafeOnCompleted(Action continuation) => OnCompleted(continuation);
        }
    }
}
