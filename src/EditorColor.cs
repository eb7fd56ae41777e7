namespace LoG
{
	/// <summary>Enumerates GUI colors that make sense to use when drawing UI. Can be used with Scoped_GUIColor etc.</summary>
	public enum EditorColor
	{
		/// <summary>
		/// None is the zero default.
		/// </summary>
		None,
		Valid,
		Warning,
		Error
	}
}
