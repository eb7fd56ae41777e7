namespace LoG
{
	/// <summary>Enumerates shader property types.</summary>
	public enum ShaderPropertyType
	{
		/// <summary>
		/// Color is the zero default; order sets the numbers.
		/// </summary>
		Color,
		Vector,
		Float,
		Range,
		TexEnv
	}
}
