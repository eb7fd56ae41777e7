/*
 * PropertyAttribute that stores a single serialized property path for code that reads it.
 */
using UnityEngine;

namespace LoG
{
	public class SerializedPropertyIndexAttribute : PropertyAttribute
	{
		public string PropertyPath;

		public SerializedPropertyIndexAttribute(string propertyPath)
			: base()
		{
			PropertyPath = propertyPath;
		}
	}
}
