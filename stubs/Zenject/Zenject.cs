// Stand-in for Zenject (not the real package): containers with a parent chain, instance
// bindings, member injection and prefab instantiation, as src/ calls them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
	/// <summary>Marks a field or property that a container fills.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public abstract class InjectAttributeBase : Attribute
	{
	}

	public sealed class InjectAttribute : InjectAttributeBase
	{
	}

	public interface IInitialize
	{
		void Initialize();
	}

	public enum InjectSources
	{
		Any,
		Local,
		Parent,
		AnyParent,
	}

	public class ProjectContext
	{
		private static ProjectContext _instance;

		public static ProjectContext Instance => _instance ??= new ProjectContext();

		public DiContainer Container { get; } = new DiContainer(null);
	}

	public class DiContainer
	{
		private readonly DiContainer _parent;
		private readonly Dictionary<Type, object> _bindings = new Dictionary<Type, object>();

		public DiContainer(DiContainer parent)
		{
			_parent = parent;
		}

		public DiContainer CreateSubContainer() => new DiContainer(this);

		public BindStatement<T> Bind<T>() => new BindStatement<T>(this, typeof(T));

		public BindStatement<object> Bind(Type type) => new BindStatement<object>(this, type);

		/// <summary>
		/// Binding a type again replaces the earlier instance, so the last bind wins; Zenject keeps
		/// both bindings, and then a single resolve of that type fails.
		/// </summary>
		internal void BindInstance(Type type, object instance) => _bindings[type] = instance;

		public T TryResolve<T>(InjectSources source = InjectSources.Any) where T : class => (T)TryResolve(typeof(T), source);

		private object TryResolve(Type type, InjectSources source)
		{
			if (source != InjectSources.Parent && source != InjectSources.AnyParent && _bindings.TryGetValue(type, out object instance))
			{
				return instance;
			}
			return source == InjectSources.Local ? null : _parent?.TryResolve(type, source == InjectSources.Parent ? InjectSources.Local : InjectSources.Any);
		}

		private object ResolveMember(Type type) => type == typeof(DiContainer) ? this : TryResolve(type, InjectSources.Any);

		/// <summary>Fills every member marked for injection, private and inherited ones too, from this container's chain.</summary>
		public void Inject(object injectable)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type type = injectable.GetType(); type != null; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(flags))
				{
					// A marked member whose type resolves to nothing is left as it was, with no
					// error; Zenject throws when it cannot fill a member that is not marked
					// optional.
					if (field.IsDefined(typeof(InjectAttributeBase), true) && ResolveMember(field.FieldType) is object value)
					{
						field.SetValue(injectable, value);
					}
				}
				foreach (PropertyInfo property in type.GetProperties(flags))
				{
					if (property.IsDefined(typeof(InjectAttributeBase), true) && ResolveMember(property.PropertyType) is object value)
					{
						property.SetValue(injectable, value);
					}
				}
			}
		}

		/// <summary>Copies the prefab at that Resources path, injects its components, then wakes it.</summary>
		public T InstantiatePrefabResourceForComponent<T>(string resourcePath)
		{
			var prefab = Resources.Load<GameObject>(resourcePath)
				?? throw new ArgumentException("No prefab at Resources path " + resourcePath);
			GameObject copy = UnityEngine.Object.CloneInactive(prefab, null, new Dictionary<UnityEngine.Object, UnityEngine.Object>());
			foreach (Component component in copy.GetComponentsInChildren<Component>(true))
			{
				Inject(component);
			}
			copy.Activate();
			return copy.GetComponentInChildren<T>(true);
		}
	}

	public class BindStatement<T>
	{
		private readonly DiContainer _container;
		private readonly Type _type;
		private object _instance;

		internal BindStatement(DiContainer container, Type type)
		{
			_container = container;
			_type = type;
		}

		public BindStatement<T> FromInstance(T instance)
		{
			_instance = instance;
			return this;
		}

		public void AsSingle()
		{
			_container.BindInstance(_type, _instance);
		}
	}
}
