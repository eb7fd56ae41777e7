namespace LoG
{
	public static class StringExtensions
	{
		/// <summary>
		/// Removes the prefix when the text starts with it.
		/// </summary>
		public static string RemoveStart(this string text, string prefix)
		{
			return !string.IsNullOrEmpty(prefix) && text.StartsWith(prefix) ? text.Substring(prefix.Length) : text;
		}
	}
}
