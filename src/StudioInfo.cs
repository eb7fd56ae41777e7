namespace LoG
{
	/// <summary>Data for the studio that the project folder is named after.</summary>
	public static class StudioInfo
	{
		/// <summary>
		/// Compile-time constant, so changes need dependent assemblies rebuilt.
		/// </summary>
		public const string Name = "Bluefin Studio";
	}
}
