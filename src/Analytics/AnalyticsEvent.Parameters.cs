using System.Collections.Generic;
using System.Reflection;

namespace LoG.Analytics
{
	public abstract partial class AnalyticsEvent
	{
		/// <summary>
		/// Adds each [AnalyticsProperty] field or property of the object, under its PropertyName when
		/// one is given; with IncludeSubProperties the value's own [AnalyticsProperty] members are
		/// added in its place.
		/// </summary>
		public static void GetParameters(object inside, IDictionary<string, object> result)
		{
			foreach (MemberInfo member in inside.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				var attribute = member.GetCustomAttribute<AnalyticsPropertyAttribute>();
				if (attribute == null)
				{
					continue;
				}

				object value = GetValueFromMember(member, inside);
				if (attribute.IncludeSubProperties && value != null)
				{
					GetParameters(value, result);
				}
				else
				{
					result[string.IsNullOrEmpty(attribute.PropertyName) ? member.Name : attribute.PropertyName] = value;
				}
			}
		}
	}
}
