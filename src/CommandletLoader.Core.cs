using System;
using System.Linq;
using UnityEngine;

namespace LoG
{
	public partial class CommandletLoader
	{
		/// <summary>
		/// Makes the core services and binds them into the loader's injector. The editor's
		/// additional arguments count only in the editor.
		/// </summary>
		private void InitializeCore(string additionalCommandline, string editorAdditionalCommandLine)
		{
			CommandLine = new CommandLine(Environment.GetCommandLineArgs().Skip(1));
			CommandLine.Add(additionalCommandline);
			if (Application.isEditor)
			{
				CommandLine.Add(editorAdditionalCommandLine);
			}

			_logManager = new LogManager();
			_log = new Log("Commandlet", true);
			_configVarManager = new ConfigVarManager();
			_launchInfo = new LaunchInfo();
			_buildInfo = BuildInfoUtility.Load();

			Injector.Bind(CommandLine);
			Injector.Bind(_logManager);
			Injector.Bind(_log);
			Injector.Bind(_configVarManager);
			Injector.Bind(_launchInfo);
			Injector.Bind(_buildInfo);
		}

		/// <summary>
		/// Loads the commandlet and runs it: each completed step starts the next, and its shutdown
		/// reaches OnShutdownCompleted.
		/// </summary>
		public void ExecuteCommandlet(string commandlet)
		{
			_commandletToLoad = commandlet;
			_loadedCommandlet = LoadCommandlet(_commandletToLoad);
			_loadedCommandlet.EventInitializeCompleted += _loadedCommandlet.Execute;
			_loadedCommandlet.EventExecuteCompleted += _loadedCommandlet.Shutdown;
			_loadedCommandlet.EventShutdownCompleted += OnShutdownCompleted;
			_loadedCommandlet.Initialize();
		}

		/// <summary>
		/// Destroys the loaded commandlet and lets go of what the loader made.
		/// </summary>
		public void Shutdown()
		{
			if (_loadedCommandlet != null)
			{
				UnityEngine.Object.Destroy(_loadedCommandlet.gameObject);
				_loadedCommandlet = null;
			}

			LoG.Injector.EventCreateGameObject -= CheckInjectorGameObject;
			_logManager = null;
			_log = null;
			_configVarManager = null;
			_launchInfo = null;
			_buildInfo = null;
		}
	}
}
