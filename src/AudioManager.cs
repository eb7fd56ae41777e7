/*
 * Abstract front end for an audio backend. Subclasses supply the RTPC, state, bank, listener and
 * suspend operations, plus CreateEmitterInternal. The shared code here builds one-shot playback on
 * top of emitters. Every CreateEmitter route ends in CreateEmitterInternal, and the routes that
 * take an event first reject a null or invalid one. The PostEvent helpers create an emitter, play
 * it, and destroy it when playback finishes. What gets destroyed depends on ownership: a
 * GameObject this manager created is destroyed whole, while a caller's GameObject only loses the
 * emitter component.
 */
using System;
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;
using UnityEngine;

namespace LoG
{
	public abstract class AudioManager
	{
		[InjectField] protected Injector _injector;
		[InjectField] protected Log _log;

		/// <summary>
		/// Stays null until SetListener is called; the CreateEmitterOnListener methods need it set
		/// first.
		/// </summary>
		private Transform _listenerTransform = null;

		public virtual void SetListener(Transform listenerTransform)
		{
			_listenerTransform = listenerTransform;
		}

		public abstract void SetRTPCValue(uint id, float value, GameObject gameObject);
		public abstract void SetRTPCValue(string rtpc, float value, GameObject gameObject);
		public abstract void SetRTPCValue(uint id, float value);
		public abstract void SetRTPCValue(string rtpc, float value);
		public abstract void SetState(AudioState state);
		public abstract void SetState(string stateGroup, string state);

		public abstract UniTask LoadBankAsync(string bankName);
		public abstract void UnloadBank(string bankName);

		public abstract void SetListenerEnable(bool enable);

		public abstract void Suspend(bool suspend);

		public abstract void PostAudioInputEvent(AudioEvent audioEvent, GameObject gameObject, AudioSamplesDelegate audioSamplesDelegate);

		/// <summary>
		/// Returns null for a null or invalid event. A null gameObject gets a fresh
		/// "AudioEventEmitter" object through CreateEmitter(GameObject).
		/// </summary>
		public AudioEventEmitter CreateEmitter(AudioEvent audioEvent, GameObject gameObject)
		{
			if (audioEvent == null || !audioEvent.IsValid)
			{
				return null;
			}

			AudioEventEmitter emitter = CreateEmitter(gameObject);
			emitter.AudioEvent = audioEvent;
			return emitter;
		}

		public AudioEventEmitter CreateEmitter(AudioEvent audioEvent, Vector3 position)
		{
			if (audioEvent == null || !audioEvent.IsValid)
			{
				return null;
			}

			// This overload always creates its own GameObject at the given position.
			var gameObject = new GameObject("AudioEventEmitter");
			gameObject.transform.position = position;

			AudioEventEmitter emitter = CreateEmitterInternal(gameObject);
			emitter.AudioEvent = audioEvent;
			return emitter;
		}

		public AudioEventEmitter CreateEmitter(GameObject gameObject)
		{
			if (gameObject == null)
			{
				gameObject = new GameObject("AudioEventEmitter");
			}

			return CreateEmitterInternal(gameObject);
		}

		public AudioEventEmitter CreateEmitterOnListener(AudioEvent audioEvent)
		{
			return CreateEmitter(audioEvent, _listenerTransform.gameObject);
		}

		public AudioEventEmitter CreateEmitterOnListener()
		{
			return CreateEmitter(_listenerTransform.gameObject);
		}

		public bool PostEvent(AudioEvent audioEvent, GameObject gameObject = null, Action onComplete = null)
		{
			// Records whether the emitter's GameObject was created here, so the completion
			// callback knows whether to destroy the whole object or just the component.
			bool destroyGameObject = gameObject == null;
			AudioEventEmitter emitter = CreateEmitter(audioEvent, gameObject);
			bool played = false;
			if (emitter != null)
			{
				played = emitter.PostEvent(() =>
				{
					onComplete?.Invoke();
					// Uses Unity's null check, so the cleanup is skipped if the emitter was
					// already destroyed before completion.
					if (emitter != null)
					{
						if (destroyGameObject)
						{
							UnityEngine.Object.Destroy(emitter.gameObject);
						}
						else
						{
							UnityEngine.Object.Destroy(emitter);
						}
					}
				});
			}

			// False when the event is null or invalid; in that case no emitter is created and
			// onComplete is never invoked.
			return played;
		}

		public bool PostEvent(AudioEvent audioEvent, Vector3 position, Action onComplete = null)
		{
			AudioEventEmitter emitter = CreateEmitter(audioEvent, position);
			bool played = false;
			if (emitter != null)
			{
				played = emitter.PostEvent(() =>
				{
					onComplete?.Invoke();
					if (emitter != null)
					{
						UnityEngine.Object.Destroy(emitter.gameObject);
					}
				});
			}

			return played;
		}

		/// <summary>
		/// Awaits until the emitter reports Stopped, then applies the same ownership rule for
		/// cleanup as PostEvent.
		/// </summary>
		public async UniTask<bool> PostEventAsync(AudioEvent audioEvent, GameObject gameObject = null)
		{
			bool destroyGameObject = gameObject == null;
			AudioEventEmitter emitter = CreateEmitter(audioEvent, gameObject);
			if (emitter != null)
			{
				bool played = await emitter.PostEventAsync();
				if (destroyGameObject)
				{
					UnityEngine.Object.Destroy(emitter.gameObject);
				}
				else
				{
					UnityEngine.Object.Destroy(emitter);
				}

				return played;
			}

			return false;
		}

		protected abstract AudioEventEmitter CreateEmitterInternal(GameObject gameObject);
	}
}
