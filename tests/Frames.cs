using System;
using System.Collections.Generic;
using System.Reflection;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace LoG.Tests
{
	/// <summary>
	/// The host's frame loop for tests: pumps Application.RunFrame on the calling thread until an
	/// awaited task is done, so its Yield and Delay steps resume there as they would in Unity.
	/// </summary>
	internal static class Frames
	{
		public const float DeltaTime = 0.01f;

		public static T Pump<T>(UniTask<T> task)
		{
			UniTask<T>.Awaiter awaiter = task.GetAwaiter();
			Pump(() => awaiter.IsCompleted);
			return awaiter.GetResult();
		}

		public static void Pump(UniTask task)
		{
			UniTask.Awaiter awaiter = task.GetAwaiter();
			Pump(() => awaiter.IsCompleted);
			awaiter.GetResult();
		}

		/// <summary>Pumps the given number of frames.</summary>
		public static void Run(int frames)
		{
			for (int frame = 0; frame < frames; frame++)
			{
				Application.RunFrame(DeltaTime);
			}
		}

		/// <summary>The frame steps, Yield and Delay among them, that wait for a later frame.</summary>
		public static Func<bool>[] Pending()
		{
			var steps = (List<Func<bool>>)typeof(Application).GetField("_frameSteps", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			lock (steps)
			{
				return steps.ToArray();
			}
		}

		private static void Pump(Func<bool> done)
		{
			for (int frame = 0; !done(); frame++)
			{
				if (frame == 1000)
				{
					throw new TimeoutException("Still waiting after 1000 frames.");
				}
				Application.RunFrame(DeltaTime);
			}
		}
	}
}
