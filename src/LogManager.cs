using System;
using System.Collections.Generic;

namespace LoG
{
	/// <summary>
	/// Knows every live log and keeps the first error shown on screen until it is cleared.
	/// </summary>
	public class LogManager
	{
		private static readonly List<WeakReference<Log>> _logs = new List<WeakReference<Log>>();

		/// <summary>
		/// The first error written since the last clear, or null.
		/// </summary>
		public static string FirstExceptionOnScreen { get; private set; }

		public IEnumerable<Log> Logs
		{
			get
			{
				lock (_logs)
				{
					_logs.RemoveAll(l => !l.TryGetTarget(out _));
					return _logs.ConvertAll(l => l.TryGetTarget(out Log log) ? log : null).FindAll(l => l != null);
				}
			}
		}

		/// <summary>
		/// Finds a log by its path name or its name, ignoring case; null when there is none.
		/// </summary>
		public Log FindLog(string name)
		{
			foreach (Log log in Logs)
			{
				if (string.Equals(log.PathName, name, StringComparison.OrdinalIgnoreCase) || string.Equals(log.Name, name, StringComparison.OrdinalIgnoreCase))
				{
					return log;
				}
			}
			return null;
		}

		public void ClearFirstExceptionOnScreen()
		{
			FirstExceptionOnScreen = null;
		}

		internal static void Register(Log log)
		{
			lock (_logs)
			{
				_logs.Add(new WeakReference<Log>(log));
			}
		}

		internal static void OnError(string message)
		{
			FirstExceptionOnScreen ??= message;
		}
	}
}
