// Stand-in for Unity's engine services (not the real engine): time, application paths, the frame
// pump, logging, resources, player prefs, system info and layers, as src/ calls them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	public static class Time
	{
		private static readonly Stopwatch _clock = Stopwatch.StartNew();

		public static float timeScale { get; set; } = 1f;

		public static float deltaTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float time { get; private set; }

		public static int frameCount { get; private set; }

		public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;

		internal static void Advance(float unscaled)
		{
			unscaledDeltaTime = unscaled;
			deltaTime = unscaled * timeScale;
			time += deltaTime;
			frameCount++;
		}
	}

	public static class Application
	{
		public static bool isPlaying => true;

		public static bool isEditor => false;

		/// <summary>The stand-in's writable data folder; a host or test may point it elsewhere.</summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "LoG", "PersistentData");

		/// <summary>StreamingAssets beside the program, where the build copies it.</summary>
		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL: " + url);
		}

		private static readonly List<Func<bool>> _frameSteps = new List<Func<bool>>();

		/// <summary>
		/// Runs step on the pumping thread in each RunFrame after this call until it returns true;
		/// UniTask's Yield and Delay resume through it.
		/// </summary>
		internal static void AddFrameStep(Func<bool> step)
		{
			lock (_frameSteps)
			{
				_frameSteps.Add(step);
			}
		}

		/// <summary>
		/// The stand-in's frame pump, the part of the engine loop a host drives: the frame steps,
		/// then Start once, Update on every active and enabled behaviour, then LateUpdate.
		/// </summary>
		public static void RunFrame(float deltaTime)
		{
			Time.Advance(deltaTime);
			Func<bool>[] steps;
			lock (_frameSteps)
			{
				steps = _frameSteps.ToArray();
				_frameSteps.Clear();
			}
			foreach (Func<bool> step in steps)
			{
				if (!step())
				{
					AddFrameStep(step);
				}
			}
			Behaviour[] behaviours = GameObject.All.ToArray().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.Components).OfType<Behaviour>().ToArray();
			foreach (string message in new[] { "Update", "LateUpdate" })
			{
				foreach (Behaviour behaviour in behaviours)
				{
					if (!behaviour.isActiveAndEnabled || behaviour._destroyed)
					{
						continue;
					}
					if (!behaviour._started)
					{
						behaviour._started = true;
						behaviour.SendMessage("Start");
					}
					behaviour.SendMessage(message);
				}
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);

		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

		public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);

		public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
	}

	public class AsyncOperation
	{
		public bool isDone { get; private set; }

		public float progress { get; internal set; }

		public event Action<AsyncOperation> completed;

		internal void Complete()
		{
			progress = 1f;
			isDone = true;
			completed?.Invoke(this);
		}
	}

	public static partial class Resources
	{
		private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		/// <summary>
		/// The stand-in's asset registry, the host's part: stores an asset under a Resources path.
		/// A game object becomes a prefab: out of every scene and sent no more messages.
		/// </summary>
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject prefab)
			{
				prefab._isAsset = true;
				GameObject.All.Remove(prefab);
			}
			_assets[path] = asset;
		}

		public static Object Load(string path) => _assets.GetValueOrDefault(path);

		public static T Load<T>(string path) where T : Object => Load(path) as T;
	}

	public static class PlayerPrefs
	{
		private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

		public static string GetString(string key, string defaultValue = "") => _strings.GetValueOrDefault(key, defaultValue);

		public static void SetString(string key, string value) => _strings[key] = value;
	}

	public static class SystemInfo
	{
		/// <summary>A hash of the machine's name, the same on every run on one machine.</summary>
		public static string deviceUniqueIdentifier { get; } =
			Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant();
	}

	public struct LayerMask
	{
		private static string[] _names;

		/// <summary>The layer's index in the project's layer settings (ProjectSettings/Layers.txt), or -1.</summary>
		public static int NameToLayer(string layerName)
		{
			_names ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt"));
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(_names, layerName);
		}
	}
}
