using System;
using LoG.Core.Injection;
using UnityEngine;
using Zenject;

namespace LoG
{
	/// <summary>
	/// Binds instances into a container and fills their injected members; child injectors see
	/// what their parents bind.
	/// </summary>
	public class Injector
	{
		/// <summary>
		/// Raised with the injector and the object for every game object an injector creates.
		/// </summary>
		public static event Action<Injector, GameObject> EventCreateGameObject;

		public DiContainer Container { get; }

		public string Name { get; }

		public Injector(DiContainer container, string name = "")
		{
			Container = container;
			Name = name;
		}

		public void Bind<T>(T instance)
		{
			Container.Bind<T>().FromInstance(instance).AsSingle();
		}

		public void Bind(object instance, Type type)
		{
			Container.Bind(type).FromInstance(instance).AsSingle();
		}

		/// <summary>
		/// Fills the instance's injected members, then initializes it when it is an IInitialize.
		/// </summary>
		public T Inject<T>(T instance)
		{
			return DiContainerExtensions.InjectInstance(Container, instance);
		}

		public T BindAndInject<T>(T instance)
		{
			Bind(instance);
			return Inject(instance);
		}

		/// <summary>
		/// Makes an injector over a sub-container, in which the child itself is bound as Injector.
		/// </summary>
		public Injector CreateChildInjector(string name)
		{
			var child = new Injector(Container.CreateSubContainer(), name);
			child.Bind(child);
			return child;
		}

		/// <summary>
		/// Creates a game object whose components are injected before they wake.
		/// </summary>
		public GameObject CreateGameObject(string name, params Type[] componentTypes)
		{
			var gameObject = new GameObject(name);
			gameObject.SetActive(false);
			foreach (Type type in componentTypes)
			{
				Inject(gameObject.AddComponent(type));
			}
			EventCreateGameObject?.Invoke(this, gameObject);
			gameObject.SetActive(true);
			return gameObject;
		}

		public T CreateGameObject<T>(string name) where T : Component
		{
			return CreateGameObject(name, typeof(T)).GetComponent<T>();
		}
	}
}
