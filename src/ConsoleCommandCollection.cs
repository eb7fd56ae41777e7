using System;
using LoG.Core.Injection;

namespace LoG
{
	/// <summary>
	/// A set of console commands that registers itself into the console when initialized.
	/// </summary>
	public abstract class ConsoleCommandCollection : IInitialize
	{
		[InjectField]
		protected GameConsole _console;

		public virtual void Initialize()
		{
		}

		protected void AddCommand(string name, Action<string[]> handler, string description)
		{
			_console.AddCommand(name, handler, description);
		}
	}
}
