/*
 * Returns all the declared values of an enum type as a typed array.
 */
using System;

namespace LoG
{
	public static class EnumUtility
	{
		public static T[] GetValues<T>() where T : Enum
		{
			// The cast succeeds because the returned array's element type is T.
			return (T[])Enum.GetValues(typeof(T));
		}
	}
}
