using System;

namespace LoG
{
	/// <summary>
	/// A named log whose trace output can be switched on and off; errors are always written.
	/// Output goes to Unity's Debug.
	/// </summary>
	public class Log
	{
		public static readonly Log Default = new Log("Default", true);

		public static readonly Log Editor = new Log("Editor", true);

		private bool _isTraceEnabledSelf;

		public string Name { get; }

		public Log Parent { get; }

		/// <summary>
		/// The names from the root log down to this one, separated by '/'.
		/// </summary>
		public string PathName => Parent == null ? Name : Parent.PathName + "/" + Name;

		/// <summary>
		/// The switch of this log alone.
		/// </summary>
		public bool IsTraceEnabledSelf
		{
			get => _isTraceEnabledSelf;
			set => SetTraceEnabled(value);
		}

		/// <summary>
		/// The effective switch: this log's own, and its parent's.
		/// </summary>
		public bool IsTraceEnabled => _isTraceEnabledSelf && (Parent == null || Parent.IsTraceEnabled);

		public Log() : this("Log")
		{
		}

		public Log(string name, bool isTraceEnabled = false, Log parent = null)
		{
			Name = name;
			Parent = parent;
			_isTraceEnabledSelf = isTraceEnabled;
			LogManager.Register(this);
		}

		protected virtual void SetTraceEnabled(bool value)
		{
			_isTraceEnabledSelf = value;
		}

		public void Trace(string message)
		{
			if (IsTraceEnabled)
			{
				UnityEngine.Debug.Log($"[{PathName}] {message}");
			}
		}

		public void Error(string message)
		{
			LogManager.OnError(message);
			UnityEngine.Debug.LogError($"[{PathName}] {message}");
		}
	}
}
