using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LoG
{
	/// <summary>
	/// Finds components in a scene and moves objects into one.
	/// </summary>
	public static class SceneExtensions
	{
		/// <summary>
		/// Moves the game object to the scene and returns it.
		/// </summary>
		public static GameObject UnderScene(this GameObject gameObject, Scene scene)
		{
			SceneManager.MoveGameObjectToScene(gameObject, scene);
			return gameObject;
		}

		/// <summary>
		/// Moves the component's game object to the scene and returns the component.
		/// </summary>
		public static T UnderScene<T>(this T component, Scene scene) where T : Component
		{
			component.gameObject.UnderScene(scene);
			return component;
		}

		/// <summary>
		/// Enumerates the components of the type on the scene's root objects.
		/// </summary>
		public static IEnumerable<Component> EnumerateRootComponentsOfType(this Scene scene, Type type)
		{
			return scene.EnumerateRootComponents<Component>().Where(type.IsInstanceOfType);
		}

		/// <summary>
		/// Enumerates the components of the type on the scene's root objects.
		/// </summary>
		public static IEnumerable<T> EnumerateRootComponents<T>(this Scene scene) where T : Component
		{
			return scene.GetRootGameObjects().SelectMany(root => root.GetComponents<T>());
		}

		/// <summary>
		/// Returns the first root component of the type, or null.
		/// </summary>
		public static Component GetRootComponentOfType(this Scene scene, Type type)
		{
			return scene.EnumerateRootComponentsOfType(type).FirstOrDefault();
		}

		/// <summary>
		/// Returns the first root component of the type, or null.
		/// </summary>
		public static T GetRootComponent<T>(this Scene scene) where T : Component
		{
			return scene.EnumerateRootComponents<T>().FirstOrDefault();
		}

		/// <summary>
		/// Enumerates the components of the type on the scene's objects, each root followed by its children.
		/// </summary>
		public static IEnumerable<Component> EnumerateComponentsInChildrenOfType(this Scene scene, Type type, bool includeInactive = false)
		{
			return scene.EnumerateComponentsInChildren<Component>(includeInactive).Where(type.IsInstanceOfType);
		}

		/// <summary>
		/// Enumerates the components of the type on the scene's objects, each root followed by its children.
		/// </summary>
		public static IEnumerable<T> EnumerateComponentsInChildren<T>(this Scene scene, bool includeInactive = false) where T : Component
		{
			return scene.GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<T>(includeInactive));
		}

		/// <summary>
		/// Returns the first component of the type on the scene's objects, or null.
		/// </summary>
		public static Component GetComponentInChildrenOfType(this Scene scene, Type type, bool includeInactive = false)
		{
			return scene.EnumerateComponentsInChildrenOfType(type, includeInactive).FirstOrDefault();
		}

		/// <summary>
		/// Returns the first component of the type on the scene's active objects, or null.
		/// </summary>
		public static T GetComponentInChildren<T>(this Scene scene) where T : Component
		{
			return scene.EnumerateComponentsInChildren<T>().FirstOrDefault();
		}
	}
}
