/*
 * Starts a named commandlet when its GameObject wakes, and forwards Update to the loader each
 * frame. The completion handler is subscribed before execution, so a completion raised during
 * ExecuteCommandlet is still caught. On completion it shuts the loader down and, if the quitting
 * flag is set, exits the process with code 0 through kernel32 ExitProcess.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace LoG
{
	public class CommandletLoaderOnAwake : MonoBehaviour
	{
		[DllImport("kernel32.dll")] 
		static extern void ExitProcess(uint uExitCode);

		[SerializeField]
		private string _commandlet;

		[SerializeField]
		private string _commandLineArgs;

		[SerializeField]
		private string _editorCommandLineArgs;

		private CommandletLoader _loader;

		void Awake()
		{
			_loader = new CommandletLoader();
			_loader.Initialize(_commandLineArgs, _editorCommandLineArgs);

			_loader.EventCommandletCompleted += delegate (bool isQuitting)
			{
				_loader.Shutdown();
				if (isQuitting)
				{
					ExitProcess(0);
				}
			};

			_loader.ExecuteCommandlet(_commandlet);
		}

		void Update()
		{
			_loader?.Update();
		}
	}
}
