/*
 * Builds a participant's display name from the pseudonym, the privacy mode of the board's project
 * and the participant's names, and checks for a custom profile picture.
 */
namespace ZenraRix
{
	public static class IParticipantExtns
	{
		public static string DisplayName(this IParticipant participant, IBoard board)
		{
			// A non-empty pseudonym overrides any privacy mode.
			if (!string.IsNullOrEmpty(participant.Pseudonym))
				return participant.Pseudonym;

			// Without a board, or when the mode matches no case, control falls through to the full
			// name at the end.
			if (board != null)
			{
				var namePrivacyMode = board.Project.NamePrivacyMode;

				System.Func<string, string> abbreviated = name =>
				                                          	{
				                                          		// Turns "Smith" into "S."; an empty name gives an
				                                          		// empty string.
				                                          		if (name.Length == 0)
				                                          			return "";

				                                          		return "" + name[0] + ".";
				                                          	};

				switch (namePrivacyMode)
				{
					case FullNamePrivacyModes.FullName:
						return participant.FirstName + " " + participant.LastName;

					case FullNamePrivacyModes.FirstLastInitial:
						return participant.FirstName + " " + abbreviated(participant.LastName);

					case FullNamePrivacyModes.FirstOnly:
						return participant.FirstName;

					case FullNamePrivacyModes.InitialsOnly:
						return abbreviated(participant.FirstName) + " " + abbreviated(participant.LastName);

					case FullNamePrivacyModes.RespondentID:
						// Shows the numeric Id instead of any name.
						return participant.Id.ToString();
				}
			}

			return participant.FirstName + " " + participant.LastName;
		}

		public static bool HasUserProfilePic(this IParticipant participant)
		{
			// A URL containing "default" in any letter case counts as having no custom picture.
			return !string.IsNullOrEmpty(participant.ProfilePicUrl) && (participant.ProfilePicUrl.IndexOf("default", System.StringComparison.OrdinalIgnoreCase) == -1);
		}
	}
}
