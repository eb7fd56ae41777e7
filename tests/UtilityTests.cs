/*
 * Covers a range of small utilities: config naming, build info files, JSON output of logs,
 * TestManager completion, a state machine's enter and exit order, reference counting, direction
 * clamping, and helpers for geometry, colour, culture and layers. BuildInfoFileRoundTrips points
 * Application.streamingAssetsPath at a temporary directory and puts the old value back in a
 * finally block, so later tests see the original path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cysharp.Threading.Tasks;
using LoG.Memory;
using UnityEngine;
using Xunit;
using Zenject;

namespace LoG.Tests
{
	public class UtilityTests
	{
		public class BaseConfig : Config { }

		/// <summary>
		/// The prefix attribute strips Config_Audio_ from the name; BaseConfig, which lacks it,
		/// keeps the full name.
		/// </summary>
		[ConfigNamePrefix("Audio")]
		public class AudioConfig : BaseConfig { }

		[Fact]
		public void ConfigNameDropsPrefixAndRehashesOnRename()
		{
			var config = new GameObject("Config_Audio_Main").AddComponent<AudioConfig>();
			Assert.Equal("Main", config.NameWithoutPrefix);
			// The hash is the string hash of the full name, prefix included, and is worked out
			// again after a rename.
			Assert.Equal("Config_Audio_Main".GetHashCode(), config.NameHash);

			config.name = "Config_Audio_Other";
			Assert.Equal("Other", config.NameWithoutPrefix);
			Assert.Equal("Config_Audio_Other".GetHashCode(), config.NameHash);
			// AssociatedTypes holds the type and each base type up to Config.
			Assert.Equal(new HashSet<Type> { typeof(AudioConfig), typeof(BaseConfig), typeof(Config) }, config.AssociatedTypes);
			Assert.Equal("Config_Audio_X", new GameObject("Config_Audio_X").AddComponent<BaseConfig>().NameWithoutPrefix);
		}

		[Fact]
		public void BuildInfoFileRoundTrips()
		{
			string shipped = Application.streamingAssetsPath;
			Application.streamingAssetsPath = Directory.CreateTempSubdirectory().FullName;
			try
			{
				// The missing-file error names the full path under streaming assets.
				var missing = Assert.Throws<FileNotFoundException>(() => BuildInfoUtility.Load());
				Assert.Contains(Path.Combine(Application.streamingAssetsPath, "BuildInfo.json"), missing.Message);

				BuildInfoUtility.WriteToFile(new BuildInfo { BuildId = "42", BuildType = "Release", Platform = "Steam", OperatingSystem = "Windows" });
				BuildInfo loaded = BuildInfoUtility.Load();
				Assert.Equal(("42", "Release", "Steam", "Windows"), (loaded.BuildId, loaded.BuildType, loaded.Platform, loaded.OperatingSystem));
			}
			finally
			{
				Application.streamingAssetsPath = shipped;
			}
		}

		[Fact]
		public void JsonWritesLogAsItsName()
		{
			var log = new Log("Child", false, new Log("Parent"));
			var varLog = new ConfigVarLog("Var", new ConfigVar());
			// A Log is written as its path from parent to child and a ConfigVarLog as its name;
			// other values serialize as usual.
			Assert.Equal("{\"Log\":\"Parent/Child\",\"Var\":\"Var\",\"Count\":3}", Json.SerializeToString(new { Log = log, Var = varLog, Count = 3 }, false));
		}

		[Fact]
		public void TestManagerFinishAndFailEndTheWait()
		{
			var injector = new Injector(new DiContainer(null));
			injector.Bind(new Log("Test"));
			TestManager failing = injector.Inject(new TestManagerBolt());
			TestManager finishing = injector.Inject(new TestManagerBolt());
			UniTask failed = failing.WaitForFinishAsync();
			UniTask finished = finishing.WaitForFinishAsync();
			// A frame run before either call leaves both waits pending.
			Application.RunFrame(Frames.DeltaTime);
			Assert.False(failed.GetAwaiter().IsCompleted || finished.GetAwaiter().IsCompleted);

			// Clearing first means the assertion sees only this Fail message, which Fail records
			// as the first exception on screen while ending its wait.
			new LogManager().ClearFirstExceptionOnScreen();
			failing.Fail("timed out");
			finishing.Finish();
			Frames.Pump(UniTask.WhenAll(failed, finished));
			Assert.Equal("timed out", LogManager.FirstExceptionOnScreen);
		}

		class Step : State
		{
			public string Name;
			public List<string> Calls;
			public override void OnEnter() => Calls.Add(Name + "+");
			public override void OnExit() => Calls.Add(Name + "-");
		}

		[Fact]
		public void StateMachineEntersAndExitsInOrder()
		{
			var calls = new List<string>();
			var machine = new StateMachine<Step>();
			machine.EventStateChanged += state => calls.Add("=" + state?.Name);
			Step a = new Step { Name = "a", Calls = calls }, b = new Step { Name = "b", Calls = calls }, c = new Step { Name = "c", Calls = calls };

			// Push exits the current state and Pop enters it again; each enter comes before the
			// change event. A second Change to c adds nothing. Clear exits only the active state
			// and reports null, and Pop on an empty machine returns null without calls.
			machine.Change(a);
			machine.Push(b);
			Assert.Same(b, machine.Pop());
			machine.Push(b);
			machine.Change(c);
			machine.Change(c);
			machine.Clear();
			Assert.Null(machine.Pop());
			Assert.Equal(new[] { "a+", "=a", "a-", "b+", "=b", "b-", "a+", "=a", "a-", "b+", "=b", "b-", "c+", "=c", "c-", "=" }, calls);
		}

		class Counted : IReferenceCount<Counted>
		{
			public int RefCount { get; set; }
		}

		[Fact]
		public void ReferenceCountsDropOnLastRelease()
		{
			var counted = new Counted();
			// An IReferenceCount object keeps its count in RefCount, and Release returns true only
			// when the count reaches zero. A plain object is counted through a lookup whose entry
			// goes at zero, so one more Release throws KeyNotFoundException.
			counted.AddRef(Log.Default);
			Assert.Equal(2, counted.AddRef(Log.Default));
			Assert.False(counted.Release(Log.Default));
			Assert.True(counted.Release(Log.Default));

			var plain = new object();
			plain.AddRef();
			plain.AddRef();
			Assert.False(plain.Release());
			Assert.True(plain.Release());
			Assert.Throws<KeyNotFoundException>(() => plain.Release());
		}

		[Fact]
		public void ClampDirectionGivesNearestAxisKeepingSign()
		{
			// Each input maps to the axis with the larger component and keeps its sign, e.g.
			// (3,0,1) to (1,0,0) and (-1,0,2) to (0,0,1); equal magnitudes, as in (1,0,-1), come
			// back unchanged.
			var cases = new[]
			{
				(new Vector3(0, 0, 1), new Vector3(0, 0, 1)), (new Vector3(0, 0, -1), new Vector3(0, 0, -1)),
				(new Vector3(1, 0, 0), new Vector3(1, 0, 0)), (new Vector3(-1, 0, 0), new Vector3(-1, 0, 0)),
				(new Vector3(3, 0, 1), new Vector3(1, 0, 0)), (new Vector3(-1, 0, 2), new Vector3(0, 0, 1)),
				(new Vector3(1, 0, -1), new Vector3(1, 0, -1))
			};
			foreach (var (direction, expected) in cases)
			{
				Assert.Equal(expected, MathUtility.ClampDirection(direction));
			}
		}

		[Fact]
		public void UtilitiesFollowTheirRules()
		{
			// Only x and z count: (1,5,1) is about 1.41 from the origin, under the radius sum of
			// 2, and the y of 5 is ignored; (0,0,3) is 3 away, beyond 2.
			Assert.True(MathUtility.CircleCircleCollision(Vector3.zero, 1, new Vector3(1, 5, 1), 1));
			Assert.False(MathUtility.CircleCircleCollision(Vector3.zero, 1, new Vector3(0, 0, 3), 1));
			// A six-digit value reads as RGB with alpha 255, an eight-digit one as RGBA.
			Assert.Equal(new Color32(255, 128, 0, 255), ColorUtils.ColorFromHex(0xFF8000));
			Assert.Equal(new Color32(0x11, 0x22, 0x33, 0x44), ColorUtils.ColorFromHex(0x11223344));
			Assert.Equal("pt-BR", StringTableLanguage.BrazilianPortuguese.ToCultureString());
			// Unknown falls back to en-US.
			Assert.Equal("en-US", StringTableLanguage.Unknown.ToCultureString());
		}

		[Fact]
		public void UnityLayersResolveThroughLayerSettings()
		{
			// Built-in layers keep their Unity indices; Mask is 1 shifted left by the index, so
			// Terrain sits at 8 and DynamicObstacle at 23.
			Assert.Equal((2, 4, 5), (UnityLayer.IgnoreRaycast.Value, UnityLayer.Water.Value, UnityLayer.UI.Value));
			Assert.Equal(1 << 8, UnityLayer.Terrain.Mask);
			Assert.Equal(1 << 23, UnityLayer.DynamicObstacle.Mask);
		}
	}
}
