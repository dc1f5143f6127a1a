/*
 * Serializable choice between the discussion and moderator interface colour schemes.
 */
using System.Runtime.Serialization;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	public enum ColourSchemeTypes
	{
		[EnumMember]DiscussionInterface=1,
		[EnumMember]ModeratorInterface=2,
	}
}
