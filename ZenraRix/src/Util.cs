using System;

namespace ZenraRix
{
	public static class Util
	{
		/// <summary>
		/// Returns a DateTimeOffset with the same UTC date and time as provided dt.
		/// </summary>
		/// <param name="dt">The DateTime to convert</param>
		/// <returns>A DateTimeOffset for the provided DateTime</returns>
		public static DateTimeOffset AsUTCDateTimeOffset(this DateTime dt)
		{
			// A DateTime of unspecified kind is taken as UTC rather than local; local and UTC
			// values keep their own offset.
			if (dt.Kind == DateTimeKind.Unspecified)
				dt = new DateTime(dt.Ticks, DateTimeKind.Utc);
				
			// A local DateTime gets the machine's current offset, so the same instant compares
			// correctly against UTC values.
			return new DateTimeOffset(dt);
		}

		/// <summary>
		/// Returns the greater of the two times.
		/// </summary>
		public static DateTimeOffset Max(DateTimeOffset lhs, DateTimeOffset rhs)
		{
			// On equal instants lhs is returned; DateTimeOffset comparison uses UTC time, so
			// differing offsets still compare by instant.
			return lhs > rhs ? lhs : rhs;
		}

		/// <summary>
		/// Returns the greater of the two times. If rhs is null, the lhs is returned.
		/// </summary>
		public static DateTimeOffset Max(DateTimeOffset lhs, DateTimeOffset? rhs)
		{
			return rhs == null ? lhs : Max(lhs, rhs.Value);
		}

		/// <summary>
		/// Returns the greater of the two times.
		/// </summary>
		public static DateTimeOffset Max(DateTime lhs, DateTime rhs)
		{
			return Max(lhs.AsUTCDateTimeOffset(), rhs.AsUTCDateTimeOffset());
		}

		/// <summary>
		/// Returns the greater of the two times. If rhs is null, the lhs is returned.
		/// </summary>
		public static DateTimeOffset Max(DateTime lhs, DateTime? rhs)
		{
			return rhs == null ? lhs.AsUTCDateTimeOffset() : Max(lhs.AsUTCDateTimeOffset(), rhs.Value.AsUTCDateTimeOffset());			
		}		
		
		/// <summary>
		/// System and moderators may message anyone; observers reach only observers and moderators;
		/// respondents need the project setting.
		/// </summary>
		public static bool PrivateMessagingAllowed(RoleTypes from, RoleTypes to, IProject project)
		{
			switch (from)
			{
				case RoleTypes.System: return true;
				case RoleTypes.Moderator: return true;
				case RoleTypes.Observer: return to == RoleTypes.Observer || to == RoleTypes.Moderator;
				// With the project setting off, a respondent cannot message even a moderator.
				case RoleTypes.Respondent: return project.AllowRespondentToRespondentPMs && (to == RoleTypes.Respondent || to == RoleTypes.Moderator);

				default:
					// Any role without a case here, including one added later, throws instead of
					// defaulting to allow or deny.
					throw new Exception("Unknown RoleTypeId"); 
			}
		}
	}
}
