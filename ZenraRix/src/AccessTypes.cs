/*
 * Three serializable access levels, numbered 1 to 3, that sections and questions carry.
 */
using System.Runtime.Serialization;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	public enum AccessTypes
	{
		[EnumMember]Open=1,
		[EnumMember]Closed=2,
		[EnumMember]Restricted=3,
	}
}
