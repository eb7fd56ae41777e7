using System;
using System.Collections.Generic;
using System.Reflection;

namespace LoG.Analytics
{
	public abstract partial class AnalyticsEvent
	{
		/// <summary>
		/// Adds each [AnalyticsProperty] field or property of the object, under its PropertyName when
		/// one is given; with IncludeSubProperties the value's own [AnalyticsProperty] members are
		/// added in its place. The members of base classes, private ones included, are added too.
		/// </summary>
		public static void GetParameters(object inside, IDictionary<string, object> result)
		{
			for (Type type = inside.GetType(); type != null; type = type.BaseType)
			{
				// DeclaredOnly reads each class's own members, so none is read twice.
				foreach (MemberInfo member in type.GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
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
}
