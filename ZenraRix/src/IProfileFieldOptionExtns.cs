/*
 * Localized option text lookup that works the same way as IProfileFieldExtns.GetName.
 */
using System.Linq;

namespace ZenraRix
{
    public static class IProfileFieldOptionExtns
    {
        public static string GetName(this IProfileFieldOption pfo, int languageId, int? fallBackLanguageId)
        {
            var optionName = pfo.ProfileFieldOptionNames
                    .FirstOrDefault(pfon => pfon.LanguageId == languageId);

            // The second pass matches the fallback language; a null fallback id matches nothing,
            // so an option named only in other languages returns an empty string.
            if (optionName == null)
                optionName = pfo.ProfileFieldOptionNames
                        .FirstOrDefault(pfon => pfon.LanguageId == fallBackLanguageId && fallBackLanguageId != null);

            if (optionName == null)
                return string.Empty;
            else
                return optionName.Name;
        }


    }
}
