using System;

namespace ZenraRix
{
	/// <summary>
	/// An IProfileFieldValue is an entity that stores the value of a ProfileField for a given Participant
	/// </summary>
	public interface IProfileFieldValue : ILastUpdate
	{
		// payload
		IProfileField ProfileField { get; }
		int ProfileFieldId { get; }

		// payload
		IParticipant Participant { get; }
		int ParticipantId { get; }

		/// <summary>
		/// Free text; HasValue also accepts a chosen option instead.
		/// </summary>
		string Value { get; }

		// payload
		IProfileFieldOption ProfileFieldOption { get; }
		/// <summary>
		/// Set when a predefined option was chosen.
		/// </summary>
		int? ProfileFieldOptionId { get; }

		DateTimeOffset CreatedOn { get; }
	}
}
