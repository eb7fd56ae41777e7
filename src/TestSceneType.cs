using UnityEngine;

namespace LoG
{
	/// <summary>Enumerates all available test scenes. Allows easy debugging of new features etc. by modifying the test scene script inspector value.</summary>
	public enum TestSceneType
	{
		/// <summary>
		/// Load is the zero default picked in the inspector.
		/// </summary>
		Load,
		Bolt,
	}
}
