/*
 * Loads Addressable scenes additively and unloads them, wrapping each scene in a SceneObject bound
 * into its own child injector named after the scene. Initialize does the same for scenes already
 * open at startup, which marks them as startup scenes so the unload paths skip them. Loading and
 * unloading poll their operation each frame, copying its percent into a sub-progress taken from
 * the caller's Progress. Unloading can be followed by one pass that frees unused assets.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using LoG.Core.Injection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;
using Zenject;

namespace LoG
{
	/// <summary>
	/// Provides scene load management.
	/// </summary>
	public class SceneLoadManager : LoG.Core.Injection.IInitialize, Zenject.IInitialize
	{
		[InjectField]
		private Log _log;
		[InjectField]
		private Injector _injector;

		/// <summary>
		/// Called when the system is enabled. Creates a scene injector for every scene already loaded by the SceneManager.
		/// </summary>
		public void Initialize()
		{
			// Uses the Scene constructor of SceneObject, so IsStartup is true and CanUnload stays
			// false for these scenes.
			int sceneCount = SceneManager.sceneCount;
			for (int i = 0; i < sceneCount; ++i)
			{
				Scene scene = SceneManager.GetSceneAt(i);
				Injector childInjector = _injector.CreateChildInjector(scene.name);
				SceneObject sceneObject = new(scene);
				childInjector.BindAndInject(sceneObject);
			}
		}

		/// <summary>
		/// Called when the system is disabled.
		/// </summary>
		public UniTask ShutdownAsync()
		{
			// Nothing to release, so this completes immediately.
			return UniTask.CompletedTask;
		}

		#region Scene Loading

		/// <inheritdoc cref="LoadSceneAsync(AssetReferenceScene, Vector3, Vector3, LoadSceneParameters, Injector, Progress)"/>
		public UniTask<SceneObject> LoadSceneAsync(AssetReferenceScene sceneReference, Injector injector, Progress progress = null)
		{
			// Defaults to no position or rotation offset and no local physics; every overload ends
			// up loading additively.
			return LoadSceneAsync(sceneReference, Vector3.zero, Vector3.zero, LocalPhysicsMode.None, injector, progress);
		}

		/// <inheritdoc cref="LoadSceneAsync(AssetReferenceScene, Vector3, Vector3, LoadSceneParameters, Injector, Progress)"/>
		public UniTask<SceneObject> LoadSceneAsync(AssetReferenceScene sceneReference, Vector3 scenePosition, Vector3 sceneRotation, Injector injector, Progress progress = null)
		{
			return LoadSceneAsync(sceneReference, scenePosition, sceneRotation, LocalPhysicsMode.None, injector, progress);
		}

		/// <inheritdoc cref="LoadSceneAsync(AssetReferenceScene, Vector3, Vector3, LoadSceneParameters, Injector, Progress)"/>
		public UniTask<SceneObject> LoadSceneAsync(AssetReferenceScene sceneReference, LocalPhysicsMode localPhysicsMode, Injector injector, Progress progress = null)
		{
			LoadSceneParameters loadSceneParams = new(LoadSceneMode.Additive, localPhysicsMode);
			return LoadSceneAsync(sceneReference, Vector3.zero, Vector3.zero, loadSceneParams, injector, progress);
		}

		/// <inheritdoc cref="LoadSceneAsync(AssetReferenceScene, Vector3, Vector3, LoadSceneParameters, Injector, Progress)"/>
		public UniTask<SceneObject> LoadSceneAsync(AssetReferenceScene sceneReference, Vector3 scenePosition, Vector3 sceneRotation, LocalPhysicsMode localPhysicsMode, Injector injector, Progress progress = null)
		{
			LoadSceneParameters loadSceneParams = new(LoadSceneMode.Additive, localPhysicsMode);
			return LoadSceneAsync(sceneReference, scenePosition, sceneRotation, loadSceneParams, injector, progress);
		}

		private async UniTask<SceneObject> LoadSceneAsync(AssetReferenceScene sceneReference,
			Vector3 scenePosition, Vector3 sceneRotation,
			LoadSceneParameters loadSceneParams,
			Injector injector, Progress progress)
		{
			// An unset or invalid reference logs an error and returns null rather than throwing,
			// so callers must check the result.
			if (sceneReference == null || !sceneReference.RuntimeKeyIsValid())
			{
				Log.Editor.Error("Invalid Scene Address");
				return null;
			}

			await UniTask.Yield();

			using (Analyser.LogTime($"Loading Scene {sceneReference.SubObjectName}"))
			{
				// Allow deactivation of the scene to occur.
				await UniTask.Yield();

				// activateOnLoad is false, so the scene loads but stays inactive until
				// ActivateAsync below.
				AsyncOperationHandle<SceneInstance> op = Addressables.LoadSceneAsync(sceneReference.RuntimeKey, loadSceneParams, false);

				Progress loadProgress = progress?.Add();

				while (!op.IsDone)
				{
					if (loadProgress != null)
					{
						loadProgress.Value = op.PercentComplete;
					}
					await UniTask.Yield();
				}

				SceneInstance sceneLoaded = op.Result;

				// Create scene injector immediately after load to ensure initialize is called before progress
				// reaches 100%.
				SceneObject sceneObject = new(sceneLoaded);
				// The child injector is created from the injector passed in, not from _injector.
				Injector childInjector = injector.CreateChildInjector(sceneLoaded.Scene.name);
				childInjector.BindAndInject(sceneObject);

				// Wait for scene to activate.
				await sceneLoaded.ActivateAsync();
				// Waits frame by frame until the scene reports loaded before its roots are moved.
				while (!sceneLoaded.Scene.isLoaded)
				{
					await UniTask.Yield();
				}

				// Apply transform changes.
				sceneObject.SetTransformInfo(scenePosition, sceneRotation);

				// Offsets are added to each root's position and multiplied into its rotation as
				// Euler angles; a scene that ended up invalid yields null.
				return sceneLoaded.Scene.IsValid() ? sceneObject : null;
			}
		}

		#endregion

		#region Scene Unloading

		public async UniTask UnloadScenesAsync(System.Collections.Generic.IEnumerable<SceneObject> scenes, bool unloadUnusedAssets = true, Progress progress = null)
		{
			// Lazy iterator: each step starts one unload, and WhenAll drains it, so all eligible
			// scenes unload concurrently, each with its own sub-progress; scenes failing CanUnload
			// are skipped.
			IEnumerable<UniTask> UnloadAllScenes()
			{
				foreach (SceneObject sceneObj in scenes)
				{
					if (!sceneObj.CanUnload)
					{
						continue;
					}
					yield return InternalUnloadSceneAsync(sceneObj, progress?.Add());
				}
			}

			await UniTask.WhenAll(UnloadAllScenes());

			// Unused assets are freed once, after all scenes finish, not once per scene.
			if (unloadUnusedAssets)
			{
				await UnloadUnusedAssetsAsync(progress);
			}
		}

		/// <summary>
		/// Unloads scene and all of its resources.
		/// </summary>
		public async UniTask UnloadSceneAsync(SceneObject sceneObject, Progress progress = null)
		{
			await UnloadSceneAsync(sceneObject, true, progress);
		}

		/// <summary>
		/// Unloads scene and all of its resources.
		/// </summary>
		public async UniTask UnloadSceneAsync(SceneObject sceneObject, bool unloadUnusedAssets, Progress progress = null)
		{
			await InternalUnloadSceneAsync(sceneObject, progress);

			if (unloadUnusedAssets)
			{
				await UnloadUnusedAssetsAsync(progress);
			}
		}

		private async UniTask InternalUnloadSceneAsync(SceneObject sceneObject, Progress progress)
		{
			// Startup scenes, built without a SceneInstance, fail CanUnload, so they never reach
			// Addressables.UnloadSceneAsync.
			if (sceneObject == null || !sceneObject.CanUnload)
			{
				return;
			}

			using (Analyser.LogTime("Unloading Scene"))
			{
				// Ensure scene is inactive before unloading.
				sceneObject.SetAllObjectsActive(false);

				// Roots are deactivated just above, before unloading; the true argument
				// auto-releases the handle once done.
				AsyncOperationHandle<SceneInstance> op = Addressables.UnloadSceneAsync(sceneObject.SceneInstance, true);

				Progress unloadProgress = progress?.Add();

				while (!op.IsDone)
				{
					if (unloadProgress != null)
					{
						unloadProgress.Value = op.PercentComplete;
					}

					await UniTask.Yield();
				}
			}
		}

		private async UniTask UnloadUnusedAssetsAsync(Progress progress)
		{
			using (Analyser.LogTime("Unloading Unused Assets"))
			{
				// With a progress object, the operation is polled so the sub-progress can track
				// it, and the value is forced to 1 at the end; without one, it is simply awaited.
				if (progress != null)
				{
					progress = progress.Add();
					var op = Resources.UnloadUnusedAssets();
					while (!op.isDone)
					{
						progress.Value = op.progress;
						await UniTask.Yield();
					}
					progress.Value = 1f;
				}
				else
				{
					await Resources.UnloadUnusedAssets();
				}
			}
		}

		#endregion
	}
}
