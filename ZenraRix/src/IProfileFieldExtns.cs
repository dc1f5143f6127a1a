/*
 * Localized profile field name lookup with a fallback language.
 */
using System.Linq;

namespace ZenraRix
{
	public static class IProfileFieldExtns
	{
		public static string GetName(this IProfileField pf, int languageId, int? defaultLanguageId)
		{
			var fieldName = pf.ProfileFieldNames
					.FirstOrDefault(pfn => pfn.LanguageId == languageId);

			if (null != fieldName)
				return fieldName.Name;

			// Falls back only when the default id is non-null; for example, with language 3
			// requested, default 1 and names only in 1, it returns the language-1 name, and
			// otherwise an empty string.
			fieldName = pf.ProfileFieldNames
					.FirstOrDefault(pfn => pfn.LanguageId == defaultLanguageId && defaultLanguageId != null);

			if (null != fieldName)
				return fieldName.Name;

			return string.Empty;
		}
	}
}
