/*
 * Base class for analytics events. Each instance stamps the current session id, a GUID-derived
 * event id and the UTC creation time when it is constructed. GetParameters fills a fresh
 * dictionary, first with build id, build type, platform and OS from the injected build info, then
 * with the event's own values through a two-argument overload. GetValueFromMember reads a field or
 * property by reflection, which lets event values be collected generically. Namespace joins the
 * configured root with ChildNamespace.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using LoG.Core.Injection;
using UnityEngine;

namespace LoG.Analytics
{
	[JsonObject (MemberSerialization.OptIn)]
	public abstract partial class AnalyticsEvent
	{
		[JsonIgnore]
		[InjectField] BuildInfo _buildInfo;

		[JsonIgnore]
		[InjectField] protected Log _log;

		[AnalyticsProperty][JsonProperty] public string AppSessionId;
		[AnalyticsProperty][JsonProperty] public string EventId;
		[JsonProperty] public DateTime TimeUtc;

		[JsonIgnore] public string Name => GetType().Name;
		[JsonProperty] public virtual string ChildNamespace { get; protected set; }

		[JsonIgnore] public string Namespace
		{
			get
			{
				var root = AnalyticsEventSettings.RootNamespace ?? "";
				// With root "Game" and child "Ui" this gives "Game.Ui". An empty child gives only
				// the root, and a null root is treated as empty.
				return string.IsNullOrEmpty(ChildNamespace) ? root : root + '.' + ChildNamespace;
			}
		}

		protected AnalyticsEvent()
		{
			AppSessionId = AnalyticsEventSettings.SessionId;
			// ToString gives a 36-character GUID whose four dashes all fall within the first 32
			// characters, so the id keeps them and drops the last four hex digits.
			EventId = Guid.NewGuid().ToString().Substring(0, 32);
			TimeUtc = DateTime.UtcNow;
		}

		public Dictionary<string, object> GetParameters()
		{
			var result = new Dictionary<string, object>();
			GetBuildParameters(result);
			GetParameters(this, result);
			return result;
		}

		void GetBuildParameters(IDictionary<string, object> result)
		{
			result[nameof(_buildInfo.BuildId)] = _buildInfo.BuildId;
			result[nameof(_buildInfo.BuildType)] = _buildInfo.BuildType;
			result[nameof(_buildInfo.Platform)] = _buildInfo.Platform;
			result["OS"] = _buildInfo.OperatingSystem;
		}

		internal static object GetValueFromMember(MemberInfo member, object inside)
		{
			switch (member)
			{
				case FieldInfo fi:
					return fi.GetValue(inside);
				case PropertyInfo pi:
					return pi.GetValue(inside);
				default:
					return default;
			}
		}
	}
}
