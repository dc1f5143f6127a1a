/*
 * Serializable kinds of outgoing communication; the values are sparse, with Email at 255.
 */
using System.Runtime.Serialization;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	public enum CommunicationTypes
	{
		[EnumMember]InvitationEmail = 1,
		[EnumMember]SMS = 2,
		[EnumMember]PrivateMessage = 7,
		[EnumMember]Email = 255,
	}
}
