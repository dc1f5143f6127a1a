/*
 * Serializable name-display policy for a project; DisplayName in IParticipantExtns maps each value
 * to a formatted name.
 */
using System.Runtime.Serialization;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	public enum FullNamePrivacyModes
	{
        [EnumMember]FullName = 1,
        [EnumMember]FirstLastInitial = 2,
        [EnumMember]FirstOnly = 3,
        [EnumMember]InitialsOnly = 4,
		[EnumMember]RespondentID = 5,
	}
}
