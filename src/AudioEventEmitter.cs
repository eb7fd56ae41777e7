/*
 * Base component that plays one AudioEvent. Subclasses post, stop and pause the sound and report
 * progress through ChangePlaybackState. Initialize must run before any state change, because it
 * builds the per-state event table that ChangePlaybackState indexes. Listeners can follow every
 * transition through the any-state event, or a single state through the table. The async post
 * waits by checking the state once per frame until it is Stopped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

using Cysharp.Threading.Tasks;
using LoG.Core.Injection;

namespace LoG
{
	public abstract class AudioEventEmitter : MonoBehaviour, IInitialize
	{
		public WeakEvent<AudioEventPlaybackState> EventAnyPlaybackStateChanged;
		/// <summary>
		/// Holds one event per playback state. Initialize fills it, so it is null before Initialize
		/// runs.
		/// </summary>
		public Dictionary<AudioEventPlaybackState, WeakEvent> EventPlaybackStateChanged;

		[SerializeField]
		private AudioEvent _audioEvent = new AudioEvent();

		public AudioEvent AudioEvent
		{
			get => _audioEvent;
			set
			{
				// A playing event is stopped before it is replaced, so the old sound does not keep
				// playing after the swap.
				if (_isPlaying)
				{
					Stop();
				}
				_audioEvent = value;
			}
		}

		public uint EventId => _audioEvent == null ? 0 : _audioEvent.Id;
		public bool IsValid => _audioManager != null && _audioEvent != null && _audioEvent.IsValid;

		[InjectField]
		protected Log _log;

		[InjectField]
		protected AudioManager _audioManager;

		[FormerlySerializedAs("_playOnAwake")]
		[SerializeField]
		private bool _postOnAwake = false;
		private AudioEventPlaybackState _playbackState;

		protected bool _isPlaying => _playbackState == AudioEventPlaybackState.Playing;
		protected bool _isPaused => _playbackState == AudioEventPlaybackState.Paused;
		protected bool _isStopped => _playbackState == AudioEventPlaybackState.Stopped;

		public virtual void Initialize()
		{
			AudioEventPlaybackState[] playbackStates = EnumUtility.GetValues<AudioEventPlaybackState>();
			EventPlaybackStateChanged = new Dictionary<AudioEventPlaybackState, WeakEvent>(playbackStates.Length);
			foreach (AudioEventPlaybackState playbackState in playbackStates)
			{
				// Adds a default entry for every enum value, so the lookup in ChangePlaybackState
				// finds a key for any state.
				EventPlaybackStateChanged.Add(playbackState, default);
			}

			// Posting here comes after the table exists, so the state changes it raises can be
			// dispatched.
			if (_postOnAwake)
			{
				PostEvent();
			}
		}

		protected virtual void OnDestroy()
		{
			Stop();
		}

		public abstract bool PostEvent(Action onComplete = null);
		public abstract void Stop(float transitionDuration = 0, AudioCurveInterpolation interpolation = AudioCurveInterpolation.Linear);
		public abstract void Pause();

		/// <summary>
		/// Goes through the AudioEvent setter, so anything already playing is stopped first.
		/// </summary>
		public bool PostEvent(AudioEvent audioEvent, Action onComplete = null)
		{
			AudioEvent = audioEvent;
			return PostEvent(onComplete);
		}

		public async UniTask<bool> PostEventAsync(AudioEvent audioEvent)
		{
			bool played = PostEvent(audioEvent);
			// If the post left the state at Stopped, this returns at once with the post result.
			while (!_isStopped)
			{
				await UniTask.Yield();
			}

			return played;
		}

		public UniTask<bool> PostEventAsync()
		{
			return PostEventAsync(AudioEvent);
		}

		protected void ChangePlaybackState(AudioEventPlaybackState playbackState)
		{
			// A repeated state raises no events, so listeners only hear real transitions.
			if (playbackState == _playbackState)
			{
				return;
			}

			_playbackState = playbackState;
			EventAnyPlaybackStateChanged.Raise(_playbackState);
			EventPlaybackStateChanged[playbackState].Raise();
		}
	}
}
