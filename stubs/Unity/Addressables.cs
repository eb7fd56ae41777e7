// Stand-in for Unity's Addressables package (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement)
// and Resources.UnloadUnusedAssets (not the real engine): the members src/ calls. The host or a test
// makes an addressable scene exist with Addressables.RegisterScene.
using System;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
	public static class Addressables
	{
		static readonly Dictionary<object, (string Path, Action<Scene> Build)> _scenes = new();

		/// <summary>
		/// Registers an addressable scene under <paramref name="key"/>. <paramref name="build"/> makes its root
		/// objects when the scene is activated; its name is the file name of <paramref name="path"/>.
		/// </summary>
		public static void RegisterScene(object key, string path, Action<Scene> build) => _scenes[key] = (path, build);

		/// <summary>Opens the scene of <paramref name="key"/>; it is loaded only once activated. Throws KeyNotFoundException for an unknown key.</summary>
		public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneParameters loadSceneParameters, bool activateOnLoad = true)
		{
			var (path, build) = _scenes[key];
			return new AsyncOperationHandle<SceneInstance>(() =>
			{
				SceneInstance instance = new(SceneManager.Open(path, false), build);
				if (activateOnLoad)
				{
					instance.ActivateAsync();
				}
				return instance;
			});
		}

		/// <summary>Destroys the scene's objects and closes it.</summary>
		public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
		{
			return new AsyncOperationHandle<SceneInstance>(() =>
			{
				SceneManager.Close(scene.Scene);
				return scene;
			});
		}
	}

	public class AssetReference
	{
		readonly string _guid;

		public AssetReference(string guid) => _guid = guid;

		public virtual object RuntimeKey => _guid;

		public string SubObjectName { get; set; }

		/// <summary>True when the reference was set: its key is a GUID.</summary>
		public bool RuntimeKeyIsValid() => Guid.TryParse(_guid, out _);
	}
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
	/// <summary>
	/// An operation that does its work at the first look at IsDone (or Result), as a frame of the engine
	/// would, and reports done from the next look on.
	/// </summary>
	public struct AsyncOperationHandle<T>
	{
		sealed class Operation
		{
			public Func<T> Work;
			public T Result;
			public int Looks;
		}

		readonly Operation _op;

		internal AsyncOperationHandle(Func<T> work) => _op = new Operation { Work = work };

		public bool IsDone
		{
			get
			{
				Run();
				return _op.Looks++ > 0;
			}
		}

		public float PercentComplete => _op.Work == null ? 1f : 0f;

		public T Result
		{
			get
			{
				Run();
				return _op.Result;
			}
		}

		void Run()
		{
			if (_op.Work != null)
			{
				_op.Result = _op.Work();
				_op.Work = null;
			}
		}
	}
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
	public struct SceneInstance
	{
		readonly Action<Scene> _build;

		internal SceneInstance(Scene scene, Action<Scene> build)
		{
			Scene = scene;
			_build = build;
		}

		public Scene Scene { get; }

		/// <summary>Makes the scene's objects and marks it loaded; a no-op for a scene already loaded or closed.</summary>
		public AsyncOperation ActivateAsync()
		{
			if (Scene.IsValid() && !Scene.isLoaded)
			{
				SceneManager.Activate(Scene, _build);
			}
			AsyncOperation operation = new();
			operation.Complete();
			return operation;
		}
	}
}

namespace UnityEngine
{
	public static partial class Resources
	{
		/// <summary>The stand-in keeps no asset that is not referenced, so there is nothing to free.</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new();
			operation.Complete();
			return operation;
		}
	}
}
