using System;
using System.Collections.Generic;
using LoG.Core.Injection;
using UnityEngine;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace LoG
{
	/// <summary>
	/// Object representing a loaded scene.
	/// </summary>
	public class SceneObject
	{
		#region Properties

		/// <summary>
		/// Filled by the injector, so it stays null until injection has run.
		/// </summary>
		[InjectField]
		private Log _log;

		/// <summary>
		/// Gets the local injector for the scene. All root objects should automatically inherit the scene's injector for auto injection.
		/// </summary>
		[InjectField]
		public Injector Injector { get; private set; }

		/// <summary>
		/// Returns true if this is the startup scene.
		/// </summary>
		public readonly bool IsStartup;

		/// <summary>
		/// The SceneInstance associated with this scene.
		/// </summary>
		public readonly SceneInstance SceneInstance;

		/// <summary>
		/// The Scene.
		/// </summary>
		public Scene Scene { get; private set; }

		/// <summary>
		/// Gets the name of the scene.
		/// </summary>
		public string Name
		{
			get
			{
				// Name and Path return the same placeholder text for an invalid scene, so neither
				// can tell two invalid scenes apart.
				if (!IsValid)
				{
					return "Invalid Scene";
				}

				return Scene.name;
			}
		}

		/// <summary>
		/// Gets the path of the scene, relative to the Application Project path.
		/// </summary>
		public string Path
		{
			get
			{
				if (!IsValid)
				{
					return "Invalid Scene";
				}

				return Scene.path;
			}
		}

		/// <summary>
		/// Returns true if the scene is loaded.
		/// </summary>
		public bool IsLoaded => Scene.isLoaded;

		/// <summary>
		/// Returns true if the scene is valid.
		/// </summary>
		public bool IsValid => Scene.IsValid();

		/// <summary>
		/// Returns true if this scene can be unloaded.
		/// </summary>
		public bool CanUnload => IsValid && IsLoaded && !IsStartup;

		#endregion

		#region Methods

		/// <summary>
		/// Gets an array of all root <see cref="GameObject"/>s in the <see cref="Scene"/>.
		/// </summary>
		public GameObject[] GetRootGameObjects()
		{
			if (!IsValid)
			{
				// Returns one shared empty array instead of allocating a new one. Callers must not
				// rely on getting a fresh array.
				return EmptyGameObjects;
			}

			return Scene.GetRootGameObjects();
		}

		private static readonly GameObject[] EmptyGameObjects = Array.Empty<GameObject>();

		/// <summary>
		/// Adjusts the position and orientation of all root game objects within the scene.
		/// </summary>
		public void SetTransformInfo(Vector3 position, Vector3 rotation)
		{
			// The offsets are added to each root's current transform rather than replacing it. For
			// example, a root at (1,0,0) with position (5,0,0) ends at (6,0,0). Child objects move
			// along with their roots.
			GameObject[] gameObjects = Scene.GetRootGameObjects();
			Quaternion rotationOffset = Quaternion.Euler(rotation);
			if (gameObjects != null)
			{
				foreach (GameObject gameObject in gameObjects)
				{
					Transform transform = gameObject.transform;
					transform.position += position;
					// Multiplying on the right applies the offset in each root's local space, not
					// around the scene origin.
					transform.rotation *= rotationOffset;
				}
			}
		}

		/// <summary>
		/// Sets this as the active scene.
		/// </summary>
		public void SetActiveScene()
		{
			SceneManager.SetActiveScene(Scene);
		}

		public void MoveGameObjectToScene(GameObject gameObject)
		{
			SceneManager.MoveGameObjectToScene(gameObject, Scene);
		}

		public GameObject CreateGameObject(string name, params Type[] componentTypes)
		{
			return CreateGameObject(name, null, componentTypes);
		}

		public GameObject CreateGameObject(string name, Injector injector, params Type[] componentTypes)
		{
			// An explicit injector takes priority. Otherwise the scene's own injector is used, and
			// it may still be null before injection.
			injector ??= Injector;

			if (injector != null)
			{
				return injector.CreateGameObject(name, componentTypes).UnderScene(Scene);
			}
			else
			{
				// Fallback without injection: the components are added but nothing is injected
				// into them.
				GameObject gameObject = new(name); 
				gameObject.UnderScene(Scene);
				foreach (Type type in componentTypes)
				{
					gameObject.AddComponent(type);
				}
				return gameObject;
			}
		}

		public T CreateGameObject<T>(string name, Injector injector = null) where T : Component
		{
			injector ??= Injector;
			
			if (injector != null)
			{
				return injector.CreateGameObject<T>(name).UnderScene(Scene);
			}
			else
			{
				GameObject gameObject = new(name);
				gameObject.UnderScene(Scene);
				return gameObject.AddComponent<T>();
			}
		}

		/// <summary>
		/// Sets the activeness of all root game objects to the desired state.
		/// </summary>
		public void SetAllObjectsActive(bool active)
		{
			foreach (GameObject gameObject in GetRootGameObjects())
			{
				if (gameObject != null)
				{
					gameObject.SetActive(active);
				}
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new SceneObject.
		/// </summary>
		public SceneObject(SceneInstance sceneInstance)
		{
			// Scenes loaded through Addressables keep their SceneInstance, which the unload step
			// needs.
			SceneInstance = sceneInstance;
			Scene = sceneInstance.Scene;
			IsStartup = false;
		}

		/// <summary>
		/// Constructs a new SceneObject.
		/// </summary>
		public SceneObject(Scene scene)
		{
			// Startup scenes have no SceneInstance, so SceneInstance stays default and the scene
			// is never unloaded here.
			Scene = scene;
			IsStartup = true;
		}

		#endregion

		#region Scene Content

		/// <summary>
		/// Enumerates all components of the desired type.
		/// </summary>
		public IEnumerable<Component> EnumerateRootComponentsOfType(Type type)
		{
			return Scene.EnumerateRootComponentsOfType(type);
		}

		/// <summary>
		/// Enumerates all components of the desired type.
		/// </summary>
		public IEnumerable<T> EnumerateRootComponents<T>() where T : Component
		{
			return Scene.EnumerateRootComponents<T>();
		}

		/// <summary>
		/// Returns the first component of the desired type.
		/// </summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			return Scene.GetComponentInChildren<T>();
		}

		/// <summary>
		/// Returns the first component of the desired type if found.
		/// </summary>
		/// <param name="includeInactive">If true, include inactive Components in the search.</param>
		public Component GetComponentInChildrenOfType(Type type, bool includeInactive = false)
		{
			return Scene.GetComponentInChildrenOfType(type, includeInactive);
		}

		/// <summary>
		/// Returns an enumerable containing all components of the desired type found.
		/// </summary>
		/// <param name="includeInactive">If true, include inactive Components in the search.</param>
		public IEnumerable<Component> EnumerateComponentsInChildrenOfType(Type type, bool includeInactive = false)
		{
			return Scene.EnumerateComponentsInChildrenOfType(type, includeInactive);
		}

		/// <summary>
		/// Returns an enumerable containing all components of the desired type found.
		/// </summary>
		/// <param name="includeInactive">If true, include inactive Components in the search.</param>
		public IEnumerable<T> EnumerateComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return Scene.EnumerateComponentsInChildren<T>(includeInactive);
		}

		/// <summary>
		/// Returns the first root component of the desired type if found.
		/// </summary>
		public Component GetRootComponentOfType(Type type)
		{
			return Scene.GetRootComponentOfType(type);
		}

		/// <summary>
		/// Returns the first root component of the desired type.
		/// </summary>
		public T GetRootComponent<T>() where T : Component
		{
			return Scene.GetRootComponent<T>();
		}

		#endregion
	}
}
