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
	}
}
