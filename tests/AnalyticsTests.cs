/*
 * Tests the analytics pipeline: events carry parameters read from their AnalyticsProperty members,
 * a manager queues them, and a PlayFab provider sends them once a player is signed in. Start
 * resets the title and forgets PlayFab's stored credentials, so every test begins signed out, then
 * binds fixed build info and enables a GameAnalytics manager that records each event it is given.
 * SignIn logs in by device id through a freshly injected AccountServiceClientSteam. Events that
 * reach the title are read back from PlayFabTitleService.Instance.Events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LoG.Analytics;
using PlayFab;
using PlayFab.EventsModels;
using Xunit;
using Zenject;

namespace LoG.Tests
{
	public class AnalyticsTests
	{
		class Score
		{
			/// <summary>
			/// Marked, so Kills = 3 appears in the parameters; Hidden below is unmarked and never
			/// does.
			/// </summary>
			[AnalyticsProperty] public int Kills = 3;
			public int Hidden = 9;
		}

		class WorldEvent : AnalyticsEvent
		{
			/// <summary>
			/// A private field of the base class, renamed "World": the parameters of a LevelDone
			/// are expected to include it.
			/// </summary>
			[AnalyticsProperty("World")] private string _world = "north";
		}

		class LevelDone : WorldEvent
		{
			[AnalyticsProperty("Level")] string _level = "forest";
			/// <summary>
			/// IncludeSubProperties flattens Score's marked members into the event's own
			/// parameters, so "Kills" appears at top level and no "Score" key does.
			/// </summary>
			[AnalyticsProperty(IncludeSubProperties = true)] public Score Score { get; } = new Score();
			/// <summary>
			/// Gives the namespace "custom.LoG.level" in the first test, where other events use
			/// "custom.LoG".
			/// </summary>
			public LevelDone() { ChildNamespace = "level"; }
		}

		class GameAnalytics : AnalyticsManager
		{
			public readonly List<AnalyticsEvent> Added = new List<AnalyticsEvent>();

			public override void AddEvent(AnalyticsEvent @event)
			{
				// Recorded before the base call, so Added also lists the session events the
				// manager makes itself and events added after Disable.
				Added.Add(@event);
				base.AddEvent(@event);
			}
		}

		class HeldProvider : AnalyticsProviderPlayFab
		{
			/// <summary>
			/// Marks the provider as already flushing, so the last test can check that a Commit
			/// made then sends nothing.
			/// </summary>
			public void Hold() => IsFlushingEventsCache = true;
		}

		static readonly Log AnalyticsLog = new Log("Analytics", true);

		static List<EventContents> Received => PlayFabTitleService.Instance.Events;

		static Injector Start(out GameAnalytics manager)
		{
			PlayFabTitleService.Reset();
			// PlayFab's static player would otherwise keep a sign-in from an earlier test and let
			// events be sent before SignIn.
			PlayFabSettings.staticPlayer.ForgetAllCredentials();
			var injector = new Injector(new DiContainer(null));
			injector.Bind(injector);
			injector.Bind(AnalyticsLog);
			// These values reappear in every event's parameters, with OperatingSystem under the
			// key "OS".
			injector.Bind(new BuildInfo { BuildId = "42", BuildType = "Release", Platform = "Linux", OperatingSystem = "Ubuntu" });
			manager = injector.BindAndInject(new GameAnalytics());
			manager.Enable();
			return injector;
		}

		static void SignIn(Injector injector)
		{
			// Null means the device-id login succeeded; GetResult blocks until it finishes.
			Assert.Null(injector.Inject(new AccountServiceClientSteam()).LoginWithDeviceIdAsync().GetAwaiter().GetResult());
		}

		[Fact]
		public void QueuedEventsReachPlayFabAfterSignIn()
		{
			Injector injector = Start(out GameAnalytics manager);
			manager.StartSession();
			manager.AddEvent(new LevelDone());
			manager.EndSession();

			manager.Commit();
			// Nobody is signed in, so the commit sends nothing and the events stay queued.
			Assert.Empty(Received);

			SignIn(injector);
			manager.Commit();
			manager.Commit();

			Assert.Equal(new[] { "custom.LoG/SessionAppStart", "custom.LoG.level/LevelDone", "custom.LoG/SessionApp", "custom.LoG/SessionAppEnd" },
				Received.Select(e => e.EventNamespace + "/" + e.Name));
			// Each sent event keeps the id and time it was given when made, as OriginalId and
			// OriginalTimestamp, not the time it was sent.
			Assert.Equal(manager.Added.Select(e => (e.EventId, (DateTime?) e.TimeUtc)), Received.Select(e => (e.OriginalId, e.OriginalTimestamp)));
			Assert.Equal("forest", ((IDictionary<string, object>) Received[1].Payload)["Level"]);

			manager.Disable();
			manager.AddEvent(new SessionAppStart());
			manager.Commit();
			// After Disable the new event is not sent, so the count stays at the four sent
			// earlier.
			Assert.Equal(4, Received.Count);
		}

		[Fact]
		public void SessionStartsAndEndsOnlyOnce()
		{
			Start(out GameAnalytics manager);
			manager.EndSession();
			// Ending a session that never started adds no events.
			Assert.Empty(manager.Added);

			manager.StartSession();
			manager.StartSession();
			// Makes the session last at least 0.02 s, the lower bound checked below.
			Thread.Sleep(20);
			manager.EndSession();
			manager.EndSession();

			Assert.Equal(new[] { typeof(SessionAppStart), typeof(SessionApp), typeof(SessionAppEnd) }, manager.Added.Select(e => e.GetType()));
			var session = (SessionApp) manager.Added[1];
			Assert.True(session.StartUtc < session.EndUtc);
			// Duration is in seconds: at least the 0.02 s slept, and at most the start-to-end span
			// plus 0.05 s of slack.
			Assert.InRange(session.Duration.Value, 0.02, (session.EndUtc - session.StartUtc).Value.TotalSeconds + 0.05);
		}

		[Fact]
		public void ParametersHoldBuildInfoRenamesAndSubProperties()
		{
			Start(out GameAnalytics manager);
			var levelDone = new LevelDone();
			manager.AddEvent(levelDone);

			Assert.Equal(new Dictionary<string, object>
			{
				["BuildId"] = "42", ["BuildType"] = "Release", ["Platform"] = "Linux", ["OS"] = "Ubuntu",
				["AppSessionId"] = levelDone.AppSessionId, ["EventId"] = levelDone.EventId, ["Level"] = "forest", ["Kills"] = 3, ["World"] = "north"
			}, levelDone.GetParameters());
		}

		[Fact]
		public void FailedOrInFlightBatchStaysQueued()
		{
			Injector injector = Start(out _);
			SignIn(injector);
			// Reset after sign-in, so the first Commit below reaches the title and fails; the
			// event is only received after signing in again, which shows it stayed queued.
			PlayFabTitleService.Reset();
			// Used directly, not through the manager, so events go straight to its cache with
			// CacheEvent.
			var provider = injector.Inject(new HeldProvider());
			provider.CacheEvent(injector.Inject(new SessionAppStart()));

			provider.Commit();
			Assert.Empty(Received);

			SignIn(injector);
			provider.Commit();
			Assert.Single(Received);

			provider.CacheEvent(injector.Inject(new SessionAppEnd()));
			provider.Hold();
			provider.Commit();
			// The provider is held as if flushing, so SessionAppEnd stays queued and the count
			// stays at one.
			Assert.Single(Received);
		}
	}
}
