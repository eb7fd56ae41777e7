using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace LoG.Analytics
{
	[JsonObject (MemberSerialization.OptIn)]
	public abstract class SessionEvent : AnalyticsEvent
	{
		/// <summary>
		/// Nullable so that unset times and duration can stay absent rather than zero.
		/// </summary>
		[AnalyticsProperty][JsonProperty] public DateTime? StartUtc;
		[AnalyticsProperty][JsonProperty] public DateTime? EndUtc;
		[AnalyticsProperty][JsonProperty] public double? Duration;
		/// <summary>
		/// Not serialized; a non-null stopwatch marks the duration as running.
		/// </summary>
		[JsonIgnore] Stopwatch _realtimeAtStart;
		[JsonIgnore] protected bool IsDurationActive => _realtimeAtStart != null;

		protected SessionEvent() : base() { }

		/// <summary>
		/// Starts the duration and sets StartUtc; false when it is already running.
		/// </summary>
		public bool StartDuration()
		{
			if (IsDurationActive)
			{
				return false;
			}

			_realtimeAtStart = Stopwatch.StartNew();
			StartUtc = DateTime.UtcNow;
			EndUtc = null;
			Duration = null;
			return true;
		}

		/// <summary>
		/// Ends the duration and sets EndUtc and Duration in seconds; false when it is not running.
		/// </summary>
		public bool EndDuration()
		{
			if (!IsDurationActive)
			{
				return false;
			}

			EndUtc = DateTime.UtcNow;
			Duration = _realtimeAtStart.Elapsed.TotalSeconds;
			_realtimeAtStart = null;
			return true;
		}
	}
}
