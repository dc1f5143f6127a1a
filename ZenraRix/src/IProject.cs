namespace ZenraRix
{
	public interface IProject : ILastUpdate
	{
		string Name { get; }
		/// <summary>
		/// Fallback language for field and option names; null means no fallback.
		/// </summary>
		int? DefaultLanguageId { get; }

		// Does the project have profiles with images, and if so, are they visible to moderators and/or respondents?
		ProfileFieldVisibilitySettings ProfileImagesVisibility { get;  }

		FullNamePrivacyModes NamePrivacyMode { get; }

		int? EditMessageTimeInMinutes { get; }

		/// <summary>
		/// Gates respondent private messages, including to moderators.
		/// </summary>
		bool AllowRespondentToRespondentPMs { get; }

		bool EnableGeolocation { get; }
	}
}
