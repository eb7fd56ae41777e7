// The host's part, as Unity would play it: a commandlet prefab under Resources, a scene object
// carrying CommandletLoaderOnAwake with its serialized fields set, and frames pumped until the
// commandlet quits and ExitProcess ends the process.
using System;
using System.Threading;
using LoG;
using UnityEngine;

namespace LoG.Example
{
	/// <summary>
	/// Prints the -message value of the command line and quits after its three steps.
	/// </summary>
	public class EchoCommandlet : Commandlet
	{
		public override void Initialize()
		{
			base.Initialize();
			Console.WriteLine("Initialize");
			OnInitializeComplete();
		}

		public override void Execute()
		{
			Console.WriteLine(_commandLine.TryGetValueString("-message", out string message) ? "Message: " + message : "No -message was given");
			OnExecuteComplete();
		}

		public override void Shutdown()
		{
			Console.WriteLine("Shutdown");
			OnShutdownComplete(true);
		}
	}

	public static class Program
	{
		public static void Main()
		{
			var prefab = new GameObject("EchoCommandlet", typeof(EchoCommandlet));
			Resources.Register("Commandlets/Echo", prefab);

			var loaderObject = new GameObject("CommandletLoader");
			loaderObject.SetActive(false);
			var onAwake = loaderObject.AddComponent<CommandletLoaderOnAwake>();
			SetSerializedField(onAwake, "_commandlet", "Echo");
			SetSerializedField(onAwake, "_commandLineArgs", "-example");
			loaderObject.SetActive(true);

			while (true)
			{
				Application.RunFrame(1f / 60f);
				Thread.Sleep(16);
			}
		}

		private static void SetSerializedField(object target, string name, object value)
		{
			target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
		}
	}
}
