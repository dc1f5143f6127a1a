/*
 * Board helpers that check whether the current time is in range and build a culture from the
 * board's language code.
 */
using System;
using System.Globalization;

namespace ZenraRix
{
	public static class IBoardExtns
    {
        public static bool CurrentlyWithinStartEndDate(this IBoard b)
        {
			DateTimeOffset now = DateTimeOffset.UtcNow;

			// Both ends are inclusive, and the comparison is between instants, so offsets do not
			// matter.
			return b.StartDate <= now && now <= b.EndDate;
        }

        public static CultureInfo Culture(this IBoard b)
        {
            // Language must be loaded here; an unrecognised code makes GetCultureInfo throw.
            var code = b.Language.Code;

            // If code is empty or null, return null.
            return string.IsNullOrEmpty(code) ? null : CultureInfo.GetCultureInfo(code);
        }
    }
}
