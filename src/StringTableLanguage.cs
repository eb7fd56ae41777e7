namespace LoG
{
	/// <summary>
	/// Enumerates language identifiers for use with the string table system.
	/// </summary>
	public enum StringTableLanguage
	{
		/// <summary>Use this value to have the language deduced by the system automatically.</summary>
		Unknown = -1,

		/// <summary>English.</summary>
		English = 0,

		/// <summary>French.</summary>
		French = 1,

		/// <summary>Italian.</summary>
		Italian = 2,

		/// <summary>German.</summary>
		German = 3,

		/// <summary>Spanish.</summary>
		Spanish = 4,

		/// <summary>Russian.</summary>
		Russian = 5,

		/// <summary>Dutch.</summary>
		Dutch = 6,

		/// <summary>Simplified Chinese.</summary>
		SimplifiedChinese = 7,

		/// <summary>Korean.</summary>
		Korean = 8,

		/// <summary>Japanese.</summary>
		Japanese = 9,

		/// <summary>Brazilian Portuguese.</summary>
		BrazilianPortuguese = 10,

		/// <summary>Polish.</summary>
		Polish = 11,

		/// <summary>Traditional Chinese.</summary>
		TraditionalChinese = 12,

		/// <summary>Number of valid entries. Not an actual language entry.</summary>
		Count,
	}
}
