/*
 * Checks how CommandletLoader drives a commandlet it finds under Commandlets/<name> in Resources:
 * the order of Initialize, Execute and Shutdown, and when EventCommandletCompleted fires. One test
 * shows that a commandlet awaiting UniTask.Yield resumes only once a frame runs, and on the thread
 * that runs it. Others cover CommandLine parsing and an injector bound to a SceneObject that
 * creates game objects in that scene. The static fields on the test commandlets carry results out
 * of the loader.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using LoG;
using UnityEngine;
using Xunit;

namespace LoG.Tests
{
	public class StartTests
	{
		public class StepsCommandlet : Commandlet
		{
			/// <summary>
			/// Static, so it lasts between runs; the order test clears it first.
			/// </summary>
			public static readonly List<string> Steps = new List<string>();

			public override void Initialize()
			{
				base.Initialize();
				Steps.Add("Initialize");
				// Each step reports completion at once, letting the loader pass through all three
				// steps within the single ExecuteCommandlet call.
				OnInitializeComplete();
			}

			public override void Execute()
			{
				Steps.Add("Execute:" + (_commandLine.TryGetValueString("-level", out string level) ? level : "none"));
				OnExecuteComplete();
			}

			public override void Shutdown()
			{
				Steps.Add("Shutdown");
				// The order test sees this false as the completed event's argument.
				OnShutdownComplete(false);
			}
		}

		public class YieldCommandlet : Commandlet
		{
			public static (int Frame, int Thread) Resumed;

			public override void Initialize()
			{
				base.Initialize();
				OnInitializeComplete();
			}

			public override void Execute()
			{
				// Execute returns at once; completion comes later, from the continuation after the
				// yield.
				_ = ExecuteAsync();
			}

			private async UniTask ExecuteAsync()
			{
				await UniTask.Yield();
				Resumed = (Time.frameCount, Environment.CurrentManagedThreadId);
				OnExecuteComplete();
			}

			public override void Shutdown()
			{
				OnShutdownComplete(false);
			}
		}

		[Fact]
		public void YieldResumesCommandletOnPumpingThreadNextFrame()
		{
			Resources.Register("Commandlets/Yield", new GameObject("Yield", typeof(YieldCommandlet)));
			var loader = new CommandletLoader();
			loader.Initialize();
			bool completed = false;
			loader.EventCommandletCompleted += _ => completed = true;

			loader.ExecuteCommandlet("Yield");
			// Waiting on wall-clock time alone does not resume the yield; a frame has to run.
			Thread.Sleep(50);
			Assert.False(completed);

			Application.RunFrame(Frames.DeltaTime);
			Assert.True(completed);
			// The continuation ran during that same frame and on the test's own thread.
			Assert.Equal((Time.frameCount, Environment.CurrentManagedThreadId), YieldCommandlet.Resumed);
			loader.Shutdown();
		}

		[Fact]
		public void LoaderRunsCommandletStepsInOrder()
		{
			StepsCommandlet.Steps.Clear();
			Resources.Register("Commandlets/Steps", new GameObject("Steps", typeof(StepsCommandlet)));
			var loader = new CommandletLoader();
			// This command line reaches the commandlet as _commandLine, so Execute reads forest
			// for -level.
			loader.Initialize("-level forest");
			bool? completed = null;
			loader.EventCommandletCompleted += isQuitting => completed = isQuitting;

			loader.ExecuteCommandlet("Steps");

			Assert.Equal(new[] { "Initialize", "Execute:forest", "Shutdown" }, StepsCommandlet.Steps);
			Assert.False(completed);
			loader.Shutdown();
		}

		[Fact]
		public void CommandLineReadsValueAfterName()
		{
			var commandLine = new CommandLine(new[] { "-working", "/tmp/save", "-flag" });
			// Quoted words stay together as one value; a name followed by another name, or by
			// nothing, has no value.
			commandLine.Add("-name \"two words\" -empty");

			Assert.True(commandLine.TryGetValueString("-working", out string working));
			Assert.Equal("/tmp/save", working);
			Assert.True(commandLine.TryGetValueString("-name", out string name));
			Assert.Equal("two words", name);
			Assert.False(commandLine.TryGetValueString("-flag", out _));
			Assert.False(commandLine.TryGetValueString("-empty", out _));
			Assert.False(commandLine.TryGetValueString("-missing", out _));
		}

		[Fact]
		public void InjectorObjectLandsInBoundScene()
		{
			var loader = new CommandletLoader();
			loader.Initialize();
			string key = System.Guid.NewGuid().ToString();
			UnityEngine.AddressableAssets.Addressables.RegisterScene(key, "Assets/Level.unity", _ => { });
			var scene = UnityEngine.AddressableAssets.Addressables.LoadSceneAsync(key, default, true).Result.Scene;
			Injector child = loader.Injector.CreateChildInjector("Level");
			// Binding the SceneObject makes the child injector create objects in that scene rather
			// than the active one, which the first assertion shows is different.
			child.Bind(new SceneObject(scene));

			GameObject made = child.CreateGameObject("Made");

			Assert.NotEqual(UnityEngine.SceneManagement.SceneManager.GetActiveScene(), scene);
			Assert.Equal(scene, made.scene);
			Assert.Contains(made, scene.GetRootGameObjects());
			loader.Shutdown();
		}
	}
}
