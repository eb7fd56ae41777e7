using System;

namespace LoG
{
	/// <summary>Enumerates sub categories of the store. Allows for hierarchical data organization inside the save game.</summary>
	[Serializable]
	public enum SaveGameCategory
	{
		/// <summary>Default.</summary>
		[SaveGameVersion (1)]
		Default,
	}
}
