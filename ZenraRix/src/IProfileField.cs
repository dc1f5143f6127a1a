using System;
using System.Collections.Generic;

namespace ZenraRix
{
	/// <summary>
	/// A IProfileField is an entity that stores the definition of a ProfileField representing
	/// information about a Participant.
	/// </summary>
	public interface IProfileField : ILastUpdate
	{
		/// <summary>
		/// Definition of one participant field; names come per language.
		/// </summary>
		ProfileFieldTypes FieldType {get;}
		int DisplayOrder { get; }
		
		// payload:
		IEnumerable<IProfileFieldName> ProfileFieldNames { get; }
		IEnumerable<IProfileFieldOption> PredefinedOptions { get; }
		/// <summary>
		/// Values filled in by participants for this field.
		/// </summary>
		IEnumerable<IProfileFieldValue> ParticipantValues { get; }

		IProject Project { get; }
		int ProjectId { get; }
      
        /// <summary>
        /// Who may see this field.
        /// </summary>
        ProfileFieldVisibilitySettings Visibility { get; }
		DateTimeOffset CreatedOn { get; }
	}
}
