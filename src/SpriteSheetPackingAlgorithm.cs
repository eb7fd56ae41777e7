namespace LoG
{
	/// <summary>Enumerates all supported sprite sheet packing algorithms.</summary>
	public enum SpriteSheetPackingAlgorithm
	{
		/// <summary>
		/// Polygon is the zero default.
		/// </summary>
		Polygon,
		MaxRects,
	}
}
