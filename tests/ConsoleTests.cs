/*
 * Checks that console commands and config-backed logs change a log's trace switch as they should.
 * A stub console UI records every output line, and the injector wires LogManager, GameConsole and
 * the log command collection so typed lines act on a live Log. A second test checks that
 * ConfigVarLog and its ConfigVar follow each other in both directions.
 */
using System.Collections.Generic;
using Xunit;
using Zenject;

namespace LoG.Tests
{
	public class ConsoleTests
	{
		/// <summary>
		/// Keeps every output string in Lines so a test can compare the exact console output; the
		/// other members do nothing.
		/// </summary>
		class TestConsoleUI : IConsoleUI
		{
			public readonly List<string> Lines = new List<string>();
			public WeakEvent<bool> EventVisibilityChanged { get; set; }
			public bool IsVisible => true;
			public void OutputString(string message) => Lines.Add(message);
			public void Initialize() { }
			public void Shutdown() { }
			public void SetVisibility(bool isVisible) { }
			public void Frame() { }
			public void LateFrame() { }
		}

		[Fact]
		public void LogCommandsRunFromTypedLines()
		{
			var injector = new Injector(new DiContainer(null));
			var ui = new TestConsoleUI();
			injector.Bind<IConsoleUI>(ui);
			injector.Bind(new LogManager());
			GameConsole console = injector.BindAndInject(new GameConsole());
			injector.BindAndInject(new LogManagerConsoleCommandCollection());
			var log = new Log("ConsoleGame");

			console.Execute("log.enable ConsoleGame");
			Assert.True(log.IsTraceEnabledSelf);
			// The lower-case name still finds the log, and the reply echoes the name as it was
			// typed.
			console.Execute("log.disable consolegame");
			Assert.False(log.IsTraceEnabledSelf);
			// Of these three lines, only the unknown name writes a line, as the Equal check below
			// shows.
			console.Execute("log.enable Missing");
			console.Execute("log.enable ConsoleGame extra");
			console.Execute("log.enable");
			Assert.False(log.IsTraceEnabledSelf);
			Assert.Equal(new[] { "Log enabled: ConsoleGame", "Log disabled: consolegame", "Log not found: Missing" }, ui.Lines);

			console.Execute("log.logs");
			Assert.Contains("ConsoleGame, enabled: False", ui.Lines);

			// Logging an error sets LogManager's static FirstExceptionOnScreen, and
			// log.clear_error resets it.
			log.Error("boom");
			Assert.NotNull(LogManager.FirstExceptionOnScreen);
			console.Execute("log.clear_error");
			Assert.Null(LogManager.FirstExceptionOnScreen);
		}

		[Fact]
		public void ConfigVarLogKeepsSwitchAndVarInStep()
		{
			var configVar = new ConfigVar(false);
			int raised = 0;
			configVar.EventChanged += _ => raised++;
			var log = new ConfigVarLog("ConfigVarGame", configVar);
			Assert.False(log.IsTraceEnabledSelf);

			configVar.BoolValue = true;
			Assert.True(log.IsTraceEnabledSelf);
			log.IsTraceEnabledSelf = false;
			Assert.False(configVar.BoolValue);
			// Two events: one when the var is set and one when the log's switch writes back into
			// it.
			Assert.Equal(2, raised);
		}
	}
}
