/*
 * Tests AudioManager's emitter lifecycle with TestAudioManager, whose emitters are TestEmitter
 * components that play until the test calls End. Its other backend calls do nothing. Create wires
 * a fresh Injector and binds the manager under AudioManager. Event builds an AudioEvent with a
 * given id by setting the private _id field through reflection. The tests check that PostEvent
 * makes and removes its own GameObject but leaves a given one, that PostEventAsync finishes only
 * once playback stops, and that an emitter on the listener reports only real state changes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;
using Zenject;

namespace LoG.Tests
{
	public class AudioTests
	{
		/// <summary>A caller's audio backend: playback ends when the test calls End.</summary>
		class TestEmitter : AudioEventEmitter
		{
			/// <summary>
			/// The completion callback from PostEvent, held until End runs it, so a test decides
			/// when playback finishes.
			/// </summary>
			private Action _onComplete;

			public override bool PostEvent(Action onComplete = null)
			{
				_onComplete = onComplete;
				ChangePlaybackState(AudioEventPlaybackState.Playing);
				return true;
			}

			public override void Stop(float transitionDuration = 0, AudioCurveInterpolation interpolation = AudioCurveInterpolation.Linear) => ChangePlaybackState(AudioEventPlaybackState.Stopped);
			public override void Pause() => ChangePlaybackState(AudioEventPlaybackState.Paused);

			public void End()
			{
				// Stops first, so the emitter is already in the Stopped state when the completion
				// callback runs.
				Stop();
				_onComplete?.Invoke();
			}
		}

		class TestAudioManager : AudioManager
		{
			public TestEmitter Last;
			/// <summary>
			/// Injected like any emitter the manager makes; Last keeps the newest one so a test can
			/// call End on it.
			/// </summary>
			protected override AudioEventEmitter CreateEmitterInternal(GameObject gameObject) => Last = _injector.Inject(gameObject.AddComponent<TestEmitter>());
			public override void SetRTPCValue(uint id, float value, GameObject gameObject) { }
			public override void SetRTPCValue(string rtpc, float value, GameObject gameObject) { }
			public override void SetRTPCValue(uint id, float value) { }
			public override void SetRTPCValue(string rtpc, float value) { }
			public override void SetState(AudioState state) { }
			public override void SetState(string stateGroup, string state) { }
			/// <summary>
			/// A default UniTask is already completed, so bank loads finish at once.
			/// </summary>
			public override UniTask LoadBankAsync(string bankName) => default;
			public override void UnloadBank(string bankName) { }
			public override void SetListenerEnable(bool enable) { }
			public override void Suspend(bool suspend) { }
			public override void PostAudioInputEvent(AudioEvent audioEvent, GameObject gameObject, AudioSamplesDelegate audioSamplesDelegate) { }
		}

		static TestAudioManager Create()
		{
			var injector = new Injector(new DiContainer(null));
			injector.Bind(injector);
			injector.Bind(new Log("Audio"));
			// Bound under the base type AudioManager and cast back, so the test can read Last.
			return (TestAudioManager)injector.BindAndInject<AudioManager>(new TestAudioManager());
		}

		static AudioEvent Event(int id)
		{
			// Set as Unity's serializer sets the asset's field.
			var audioEvent = new AudioEvent();
			// _id is declared on AudioObject, the base type, so the field is looked up there.
			typeof(AudioObject).GetField("_id", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(audioEvent, id);
			return audioEvent;
		}

		[Fact]
		public void PostEventCleansUpWhatItMade()
		{
			TestAudioManager audio = Create();
			// With no GameObject there is nothing to put an emitter on, so none is made.
			Assert.Null(audio.CreateEmitter(null, (GameObject)null));
			// An event whose _id was never set is not posted, and no emitter is made, as Last
			// stays null.
			Assert.False(audio.PostEvent(new AudioEvent()));
			Assert.Null(audio.Last);

			bool completed = false;
			Assert.True(audio.PostEvent(Event(7), onComplete: () => completed = true));
			GameObject made = audio.Last.gameObject;
			Assert.Equal("AudioEventEmitter", made.name);
			audio.Last.End();
			Assert.True(completed);
			// Unity-style comparison: a destroyed object compares equal to null, so this checks
			// that the GameObject PostEvent made was removed.
			Assert.True(made == null);

			var player = new GameObject("Player");
			audio.PostEvent(Event(7), player);
			audio.Last.End();
			Assert.True(player != null);
			// A GameObject passed in by the caller survives playback; only the emitter component
			// on it is removed.
			Assert.Null(player.GetComponent<TestEmitter>());
		}

		[Fact]
		public void PostEventAsyncWaitsUntilStopped()
		{
			TestAudioManager audio = Create();
			UniTask<bool> posting = audio.PostEventAsync(Event(7));
			Application.RunFrame(Frames.DeltaTime);
			// After a frame the event is still playing, so the async post has not finished.
			Assert.False(posting.GetAwaiter().IsCompleted);

			audio.Last.End();
			// TimeoutWithoutException gives (timed out, result): false and true mean it finished
			// within 5 s and reported success.
			Assert.Equal((false, true), Frames.Pump(posting.TimeoutWithoutException(TimeSpan.FromSeconds(5))));
		}

		[Fact]
		public void ListenerEmitterRaisesStateChangesOnly()
		{
			TestAudioManager audio = Create();
			var listener = new GameObject("Listener");
			audio.SetListener(listener.transform);
			AudioEventEmitter emitter = audio.CreateEmitterOnListener(Event(7));
			// The emitter is put on the listener's own GameObject, not on a new one.
			Assert.Same(listener, emitter.gameObject);

			var heard = new List<AudioEventPlaybackState>();
			int stopped = 0;
			emitter.EventAnyPlaybackStateChanged += state => heard.Add(state);
			emitter.EventPlaybackStateChanged[AudioEventPlaybackState.Stopped] += () => stopped++;
			emitter.PostEvent();
			emitter.Pause();
			emitter.Pause();
			emitter.Stop();
			emitter.Stop();
			Assert.Equal(new[] { AudioEventPlaybackState.Playing, AudioEventPlaybackState.Paused, AudioEventPlaybackState.Stopped }, heard);
			// The repeated Pause and Stop calls change nothing, so only three changes are heard
			// and Stopped fires once.
			Assert.Equal(1, stopped);
		}
	}
}
