/*
 * Serializable client device kinds; Other is 0, so an unset value reads as Other.
 */
using System.Runtime.Serialization;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	public enum DeviceTypes
	{
		[EnumMember]
		Other = 0,
		[EnumMember]
		iPad = 1,
		[EnumMember]
		iPhone = 2,
		[EnumMember]
		iPod = 3,
		[EnumMember]
		AndroidPhone = 4,
		[EnumMember]
		AndroidTablet = 5,
	}
}
