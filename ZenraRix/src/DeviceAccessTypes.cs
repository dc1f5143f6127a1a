/*
 * Serializable device restriction with display text; ComputerAndMobile is 3, the sum of the other
 * two values, but the enum is not marked as flags.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	public enum DeviceAccessTypes
	{
		[EnumMember][Description("Computer Only")]ComputerOnly = 1,
		[EnumMember][Description("Mobile Device Only")]MobileOnly = 2,
		[EnumMember][Description("Computer or Mobile Device")]ComputerAndMobile = 3,
	}
}
