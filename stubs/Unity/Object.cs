// Stand-in for Unity's UnityEngine.Object, GameObject and components (not the real engine): the
// members src/ calls, with Unity's messages sent by reflection as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		private string _name = "";
		internal bool _destroyed;

		public string name { get => _name; set => _name = value ?? ""; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a._destroyed;
			bool bNull = b is null || b._destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => o != null;

		public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;

		public override int GetHashCode() => base.GetHashCode();

		public override string ToString() => name;

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace = false) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// A plain asset such as a ScriptableObject is copied field by field here, so the
				// copy shares its lists and referenced objects and keeps its name; Unity copies
				// its serialized data and names the copy with (Clone).
				return (T)original.MemberwiseClone();
			}

			var map = new Dictionary<Object, Object>();
			CloneInactive(source, parent, map, instantiateInWorldSpace).Activate();
			return (T)map[original];
		}

		/// <summary>Copies a hierarchy without waking it, so a container can inject it first.</summary>
		internal static GameObject CloneInactive(GameObject source, Transform parent, Dictionary<Object, Object> map, bool worldPositionStays = false)
		{
			GameObject copy = source.Clone(map);
			copy.name = source.name + "(Clone)";
			copy.transform.SetParent(parent, worldPositionStays);
			copy.Remap(map);
			return copy;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			// Awake and OnEnable have already run at this point, with the copy at its default
			// pose, before position and rotation are set below; Unity places the copy before those
			// messages run.
			T copy = Instantiate(original, null);
			Transform transform = (copy as GameObject)?.transform ?? (copy as Component).transform;
			transform.position = position;
			transform.rotation = rotation;
			return copy;
		}

		public static void Destroy(Object obj)
		{
			// Destroys at once; Unity's Destroy waits until the end of the current frame, so in
			// Unity the object still passes a null check until then.
			DestroyImmediate(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
			{
				return;
			}

			if (obj is GameObject gameObject)
			{
				gameObject.DestroyObject();
			}
			else if (obj is Component component && component is not Transform)
			{
				component.gameObject.RemoveComponent(component);
			}
			else
			{
				// A Transform also reaches this branch and is only marked destroyed while staying
				// on its object; Unity refuses to destroy a Transform and logs an error instead.
				obj._destroyed = true;
			}
		}

		internal Object CloneObject() => (Object)MemberwiseClone();
	}

	public class GameObject : Object
	{
		/// <summary>Every live game object, in creation order.</summary>
		internal static readonly List<GameObject> All = new List<GameObject>();

		private List<Component> _components = new List<Component>();
		private bool _activeSelf = true;
		internal bool _isAsset;

		public Transform transform { get; private set; }

		public Scene scene
		{
			get => transform.parent != null ? transform.root.gameObject.scene : _scene;
			internal set => _scene = value;
		}
		private Scene _scene;

		public int layer { get; set; }

		public bool activeSelf => _activeSelf;

		public bool activeInHierarchy => _activeSelf && !_isAsset && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = new Transform();
			transform.Attach(this);
			_components.Add(transform);
			_scene = SceneManager.GetActiveScene();
			All.Add(this);
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value)
			{
				return;
			}

			bool wasActive = activeInHierarchy;
			_activeSelf = value;
			if (!wasActive && activeInHierarchy)
			{
				Activate();
			}
			else if (wasActive && !activeInHierarchy)
			{
				Deactivate();
			}
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			component.Attach(this);
			_components.Add(component);
			if (activeInHierarchy)
			{
				component.Wake();
			}
			return component;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type) => _components.Find(type.IsInstanceOfType);

		public T[] GetComponents<T>() => _components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			CollectComponents(found, includeInactive);
			return found.ToArray();
		}

		private void CollectComponents<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}

			found.AddRange(GetComponents<T>());
			foreach (Transform child in transform.Children)
			{
				child.gameObject.CollectComponents(found, includeInactive);
			}
		}

		internal IEnumerable<Component> Components => _components.ToArray();

		/// <summary>Sends Awake and OnEnable to the hierarchy's components that are now active.</summary>
		internal void Activate()
		{
			if (!activeInHierarchy)
			{
				return;
			}

			foreach (Component component in Components)
			{
				component.Wake();
			}
			foreach (Transform child in transform.Children.ToArray())
			{
				child.gameObject.Activate();
			}
		}

		private void Deactivate()
		{
			foreach (Transform child in transform.Children.ToArray())
			{
				if (child.gameObject._activeSelf)
				{
					child.gameObject.Deactivate();
				}
			}
			foreach (Component component in Components)
			{
				(component as Behaviour)?.SendDisable();
			}
		}

		internal void RemoveComponent(Component component)
		{
			if (activeInHierarchy)
			{
				(component as Behaviour)?.SendDisable();
			}
			component.SendDestroy();
			_components.Remove(component);
		}

		internal void DestroyObject()
		{
			foreach (Transform child in transform.Children.ToArray())
			{
				child.gameObject.DestroyObject();
			}
			if (activeInHierarchy)
			{
				Deactivate();
			}
			foreach (Component component in Components)
			{
				component.SendDestroy();
			}
			transform.SetParent(null);
			_destroyed = true;
			All.Remove(this);
		}

		internal GameObject Clone(Dictionary<Object, Object> map)
		{
			var copy = (GameObject)CloneObject();
			copy._components = new List<Component>();
			copy._isAsset = false;
			map[this] = copy;
			foreach (Component component in _components)
			{
				Component c = component.CloneComponent(copy);
				copy._components.Add(c);
				map[component] = c;
			}
			copy.transform = (Transform)map[transform];
			copy.transform.Detach();
			copy._scene = SceneManager.GetActiveScene();
			All.Add(copy);
			foreach (Transform child in transform.Children)
			{
				child.gameObject.Clone(map).transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		/// <summary>
		/// Points the copy's references to objects of the copied hierarchy at their copies, and
		/// gives it its own serialized lists, arrays and [Serializable] class values, as Unity does.
		/// </summary>
		internal void Remap(Dictionary<Object, Object> map)
		{
			foreach (Component component in _components)
			{
				RemapFields(component, typeof(Component), map);
			}
			foreach (Transform child in transform.Children)
			{
				child.gameObject.Remap(map);
			}
		}

		private static void RemapFields(object target, Type stopType, Dictionary<Object, Object> map)
		{
			for (Type type = target.GetType(); type != stopType; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(target);
					bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsNotSerialized && !field.IsInitOnly;
					if (value is Object || serialized)
					{
						object copy = CopyValue(value, map);
						if (!ReferenceEquals(copy, value))
						{
							field.SetValue(target, copy);
						}
					}
				}
			}
		}

		/// <summary>
		/// An object of the copied hierarchy becomes its copy; a list, array or [Serializable] class
		/// value becomes a copy of its own, with its items and serialized fields copied the same way.
		/// </summary>
		private static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			Type type = value?.GetType();
			if (value is Object obj)
			{
				return map.TryGetValue(obj, out Object copy) ? copy : obj;
			}
			if (value is Array array)
			{
				var arrayCopy = (Array)array.Clone();
				for (int i = 0; i < arrayCopy.Length; i++)
				{
					arrayCopy.SetValue(CopyValue(arrayCopy.GetValue(i), map), i);
				}
				return arrayCopy;
			}
			if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var listCopy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
				{
					listCopy.Add(CopyValue(item, map));
				}
				return listCopy;
			}
			if (type != null && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
			{
				object copy = _memberwiseClone.Invoke(value, null);
				RemapFields(copy, typeof(object), map);
				return copy;
			}
			return value;
		}

		private static readonly MethodInfo _memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; private set; }

		public Transform transform => gameObject.transform;

		private bool _awake;

		internal void Attach(GameObject owner)
		{
			gameObject = owner;
			name = owner.name;
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		public Component GetComponent(Type type) => gameObject.GetComponent(type);

		public T[] GetComponents<T>() => gameObject.GetComponents<T>();

		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

		internal void Wake()
		{
			if (!_awake)
			{
				_awake = true;
				SendMessage("Awake");
			}
			(this as Behaviour)?.SendEnable();
		}

		internal void SendDestroy()
		{
			if (_awake)
			{
				SendMessage("OnDestroy");
			}
			_destroyed = true;
		}

		internal Component CloneComponent(GameObject owner)
		{
			// Every field is copied, including private ones without SerializeField, so they keep
			// the original's runtime values; in Unity such fields are not serialized and start the
			// copy at their initial values.
			var copy = (Component)CloneObject();
			copy._awake = false;
			if (copy is Behaviour behaviour)
			{
				behaviour._started = false;
				behaviour._enableSent = false;
			}
			(copy as Renderer)?.ForgetPropertyBlocks();
			copy.gameObject = owner;
			return copy;
		}

		private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Calls the message method of that name on this component, if its class has one.</summary>
		internal bool SendMessage(string message)
		{
			Type type = GetType();
			if (!_messages.TryGetValue((type, message), out MethodInfo method))
			{
				for (Type t = type; method == null && t != null; t = t.BaseType)
				{
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				_messages[(type, message)] = method;
			}

			if (method == null)
			{
				return false;
			}

			try
			{
				method.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		internal bool _enableSent;
		internal bool _started;

		public bool enabled
		{
			get => _enabled;
			set
			{
				_enabled = value;
				if (value && gameObject.activeInHierarchy)
				{
					SendEnable();
				}
				else if (!value)
				{
					SendDisable();
				}
			}
		}

		public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;

		internal void SendEnable()
		{
			if (_enabled && !_enableSent && !_destroyed)
			{
				_enableSent = true;
				SendMessage("OnEnable");
			}
		}

		internal void SendDisable()
		{
			if (_enableSent)
			{
				_enableSent = false;
				SendMessage("OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
	}
}
