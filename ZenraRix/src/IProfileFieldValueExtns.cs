/*
 * Checks whether a profile field value has been answered.
 */
namespace ZenraRix
{
    public static class IProfileFieldValueExtns
    {
        static public bool HasValue(this IProfileFieldValue pfv)
        {
            // Null input gives false; either non-empty text or a chosen option counts as a value.
            return pfv != null && (!string.IsNullOrEmpty(pfv.Value) || pfv.ProfileFieldOptionId != null);
        }
    }
}
