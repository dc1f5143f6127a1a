/*
 * Serializable display modes; the three Respondent values, 4 to 6, follow the order Open, Closed,
 * Restricted used by AccessTypes.
 */
using System.Runtime.Serialization;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	public enum FlashContentModes
	{
		[EnumMember]Moderator=1,
		[EnumMember]Observer=2,
		[EnumMember]ReadOnly=3,

		[EnumMember]RespondentOpen=4,
		[EnumMember]RespondentClosed=5,
		[EnumMember]RespondentRestricted=6,

		[EnumMember]DisplaySingleUser=7,

		[EnumMember]ModeratorQuestionOnly=8,
		[EnumMember]MultiSubmission=9,
	}
}
