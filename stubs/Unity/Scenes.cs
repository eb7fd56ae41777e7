// Stand-in for Unity's UnityEngine.SceneManagement (not the real engine): the members src/ calls.
// One scene, "Startup", is open at start; Addressables opens more (see Addressables.cs).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public enum LocalPhysicsMode { None, Physics2D, Physics3D }

	public struct LoadSceneParameters
	{
		public LoadSceneMode loadSceneMode;
		public LocalPhysicsMode localPhysicsMode;

		public LoadSceneParameters(LoadSceneMode mode, LocalPhysicsMode physicsMode)
		{
			loadSceneMode = mode;
			localPhysicsMode = physicsMode;
		}
	}

	/// <summary>A handle to an open scene; it turns invalid once the scene is closed.</summary>
	public struct Scene : System.IEquatable<Scene>
	{
		internal readonly int handle;

		internal Scene(int handle) => this.handle = handle;

		SceneManager.SceneData Data => SceneManager.Find(handle);

		public string name => Data?.Name;
		public string path => Data?.Path;
		public bool isLoaded => Data?.IsLoaded ?? false;
		public bool IsValid() => Data != null;

		/// <summary>The live game objects of this scene that have no parent.</summary>
		public GameObject[] GetRootGameObjects()
		{
			Scene self = this;
			return GameObject.All.Where(g => g.scene == self && g.transform.parent == null).ToArray();
		}

		public bool Equals(Scene other) => handle == other.handle;
		public override bool Equals(object obj) => obj is Scene other && Equals(other);
		public override int GetHashCode() => handle;
		public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
		public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
	}

	public static class SceneManager
	{
		internal sealed class SceneData
		{
			public string Name, Path;
			public bool IsLoaded;
		}

		static readonly List<(Scene Scene, SceneData Data)> _open = new();
		static int _lastHandle;
		static Scene _active = Open("Assets/Startup.unity", true);

		public static int sceneCount => _open.Count;

		public static Scene GetSceneAt(int index) => _open[index].Scene;

		public static Scene GetActiveScene() => _active;

		/// <summary>Only a loaded scene can become the active one.</summary>
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded)
			{
				return false;
			}
			_active = scene;
			return true;
		}

		public static void MoveGameObjectToScene(GameObject gameObject, Scene scene) => gameObject.scene = scene;

		internal static SceneData Find(int handle) => _open.FirstOrDefault(s => s.Scene.handle == handle).Data;

		/// <summary>Opens a scene; it counts as loaded only when <paramref name="loaded"/> is true.</summary>
		internal static Scene Open(string path, bool loaded)
		{
			Scene scene = new(++_lastHandle);
			_open.Add((scene, new SceneData { Name = System.IO.Path.GetFileNameWithoutExtension(path), Path = path, IsLoaded = loaded }));
			return scene;
		}

		/// <summary>Runs <paramref name="build"/> with the scene active, so the objects it makes land in it, then marks it loaded.</summary>
		internal static void Activate(Scene scene, System.Action<Scene> build)
		{
			Scene previous = _active;
			_active = scene;
			try
			{
				build?.Invoke(scene);
			}
			finally
			{
				_active = previous;
			}
			Find(scene.handle).IsLoaded = true;
		}

		/// <summary>Destroys the scene's objects and closes it; the active scene moves to the first one left.</summary>
		internal static void Close(Scene scene)
		{
			foreach (GameObject root in scene.GetRootGameObjects())
			{
				Object.DestroyImmediate(root);
			}
			_open.RemoveAll(s => s.Scene == scene);
			if (_active == scene && _open.Count > 0)
			{
				_active = _open[0].Scene;
			}
		}
	}
}
