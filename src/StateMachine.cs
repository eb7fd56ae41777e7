/*
 * Stack of states in which only the top is current. Change replaces the whole stack. Push suspends
 * the top with OnExit before entering the new state, and Pop exits the top and re-enters the one
 * beneath. Each of these raises EventStateChanged with the new Current, which is null when the
 * stack is empty.
 */
using System;
using System.Collections.Generic;

namespace LoG
{
	public class StateMachine<TState> where TState : State
	{
		public WeakEvent<TState> EventStateChanged;

		public TState Current
		{
			get
			{
				if (_stack.Count == 0)
				{
					return default(TState);
				}

				return _stack.Peek();
			}
		}

		private readonly Stack<TState> _stack = new Stack<TState>();
		
		public bool IsCurrent(Type stateType)
		{
			// Exact type match; a subclass of stateType does not count.
			return Current != null && stateType == Current.GetType();
		}
		
		public void Clear()
		{
			Change(null);
		}

		public void Change(TState newState)
		{
			if (newState == Current)
			{
				return;
			}

			if (Current != null)
			{
				var leaveState = Current;
				// Only the top state gets OnExit; the states below it are discarded without it.
				_stack.Clear();
				leaveState.OnExit();
			}

			if (newState != null)
			{
				_stack.Push(newState);
				newState.OnEnter();
			}

			OnStateChanged();
		}

		public void Push(TState newState)
		{
			if (Current != null)
			{
				Current.OnExit();
			}

			_stack.Push(newState);
			newState.OnEnter();
			OnStateChanged();
		}

		public TState Pop()
		{
			if (_stack.Count > 0)
			{
				TState state = _stack.Pop();
				state.OnExit();

				if (Current != null)
				{
					Current.OnEnter();
				}

				OnStateChanged();
				return state;
			}

			return null;
		}

		void OnStateChanged()
		{
			EventStateChanged.Raise(Current);
		}
	}
}
