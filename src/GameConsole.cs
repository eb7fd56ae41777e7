using System;
using System.Collections.Generic;
using System.Linq;
using LoG.Core.Injection;

namespace LoG
{
	/// <summary>
	/// Holds the console commands, runs a typed line such as "log.enable Game" and writes each
	/// answer to the console UI, or to Unity's Debug without one.
	/// </summary>
	public class GameConsole
	{
		[InjectField]
		private IConsoleUI _ui;

		private readonly Dictionary<string, (Action<string[]> Handler, string Description)> _commands =
			new Dictionary<string, (Action<string[]>, string)>(StringComparer.OrdinalIgnoreCase);

		public void AddCommand(string name, Action<string[]> handler, string description)
		{
			_commands[name] = (handler, description);
		}

		/// <summary>
		/// Runs the command the line names, with the words after it as arguments.
		/// </summary>
		public void Execute(string line)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}

			if (_commands.TryGetValue(words[0], out var command))
			{
				command.Handler(words.Skip(1).ToArray());
			}
			else
			{
				Write("Unknown command: " + words[0]);
			}
		}

		public void Write(string message)
		{
			if (_ui != null)
			{
				_ui.OutputString(message);
			}
			else
			{
				UnityEngine.Debug.Log(message);
			}
		}
	}
}
