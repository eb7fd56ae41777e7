using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace LoG
{
	/// <summary>
	/// A handler whose target is held weakly, so a subscription alone does not keep it alive.
	/// Closures made by the compiler have no other owner, so they are held strongly.
	/// </summary>
	public class WeakEventDelegate<T>
	{
		private readonly WeakReference _target;
		private readonly object _strongTarget;
		private readonly MethodInfo _method;

		public WeakEventDelegate(Action<T> handler) : this((Delegate)handler)
		{
		}

		internal WeakEventDelegate(Delegate handler)
		{
			_method = handler.Method;
			if (handler.Target == null || handler.Target.GetType().IsDefined(typeof(CompilerGeneratedAttribute)))
			{
				_strongTarget = handler.Target;
			}
			else
			{
				_target = new WeakReference(handler.Target);
			}
		}

		public bool IsAlive => _target == null || _target.IsAlive;

		public bool Matches(WeakEventDelegate<T> other)
		{
			return _method == other._method && (_target?.Target ?? _strongTarget) == (other._target?.Target ?? other._strongTarget);
		}

		/// <summary>
		/// Calls the handler when its target is still alive; answers whether it was.
		/// </summary>
		public bool Invoke(object[] args)
		{
			object target = _target == null ? _strongTarget : _target.Target;
			if (_target != null && target == null)
			{
				return false;
			}

			try
			{
				_method.Invoke(target, _method.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Throw(e.InnerException);
			}
			return true;
		}
	}

	/// <summary>
	/// An event with one argument that holds its handlers weakly; usable as a field without being
	/// assigned.
	/// </summary>
	public struct WeakEvent<T>
	{
		private List<WeakEventDelegate<T>> _handlers;

		public static WeakEvent<T> operator +(WeakEvent<T> weakEvent, Action<T> handler) => weakEvent + new WeakEventDelegate<T>(handler);

		public static WeakEvent<T> operator -(WeakEvent<T> weakEvent, Action<T> handler) => weakEvent - new WeakEventDelegate<T>(handler);

		public static WeakEvent<T> operator +(WeakEvent<T> weakEvent, WeakEventDelegate<T> handler)
		{
			weakEvent._handlers ??= new List<WeakEventDelegate<T>>();
			lock (weakEvent._handlers)
			{
				weakEvent._handlers.Add(handler);
			}
			return weakEvent;
		}

		public static WeakEvent<T> operator -(WeakEvent<T> weakEvent, WeakEventDelegate<T> handler)
		{
			// A finalizer may unsubscribe, so the list is only touched under its lock.
			if (weakEvent._handlers != null)
			{
				lock (weakEvent._handlers)
				{
					weakEvent._handlers.RemoveAll(h => h.Matches(handler));
				}
			}
			return weakEvent;
		}

		/// <summary>
		/// Calls each live handler and drops those whose target is gone.
		/// </summary>
		public void Raise(T arg)
		{
			if (_handlers == null)
			{
				return;
			}

			WeakEventDelegate<T>[] handlers;
			lock (_handlers)
			{
				_handlers.RemoveAll(h => !h.IsAlive);
				handlers = _handlers.ToArray();
			}
			foreach (WeakEventDelegate<T> handler in handlers)
			{
				handler.Invoke(new object[] { arg });
			}
		}
	}

	/// <summary>
	/// An event with no argument that holds its handlers weakly.
	/// </summary>
	public struct WeakEvent
	{
		private WeakEvent<object> _event;

		public static WeakEvent operator +(WeakEvent weakEvent, Action handler)
		{
			weakEvent._event += new WeakEventDelegate<object>(handler);
			return weakEvent;
		}

		public static WeakEvent operator -(WeakEvent weakEvent, Action handler)
		{
			weakEvent._event -= new WeakEventDelegate<object>(handler);
			return weakEvent;
		}

		public void Raise()
		{
			_event.Raise(null);
		}
	}
}
