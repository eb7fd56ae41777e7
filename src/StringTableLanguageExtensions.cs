/*
 * Maps each StringTableLanguage to a language-region culture tag, falling back to en-US for any
 * value not listed.
 */
namespace LoG
{
	public static class StringTableLanguageExtensions
	{
		public static string ToCultureString(this StringTableLanguage language)
		{
			// Each language has one fixed region: Spanish is always es-ES and Portuguese only
			// pt-BR, while Chinese splits by script into zh-CN and zh-TW.
			switch (language)
			{
				case StringTableLanguage.English:
					return "en-US";
				case StringTableLanguage.French:
					return "fr-FR";
				case StringTableLanguage.Italian:
					return "it-IT";
				case StringTableLanguage.German:
					return "de-DE";
				case StringTableLanguage.Spanish:
					return "es-ES";
				case StringTableLanguage.Russian:
					return "ru-RU";
				case StringTableLanguage.Dutch:
					return "nl-NL";
				case StringTableLanguage.SimplifiedChinese:
					return "zh-CN";
				case StringTableLanguage.Korean:
					return "ko-KR";
				case StringTableLanguage.Japanese:
					return "ja-JP";
				case StringTableLanguage.BrazilianPortuguese:
					return "pt-BR";
				case StringTableLanguage.Polish:
					return "pl-PL";
				case StringTableLanguage.TraditionalChinese:
					return "zh-TW";
			}

			return "en-US"; // Default to English.
		}
	}
}
