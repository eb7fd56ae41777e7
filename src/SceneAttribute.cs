/*
 * Marker PropertyAttribute with no data; any behavior comes from code that looks for it.
 */
using UnityEngine;

namespace LoG
{
	public class SceneAttribute : PropertyAttribute
	{
		public SceneAttribute() : base()
		{
		}
	}
}
