/*
 * Serializable edit windows whose values are minutes, as the Descriptions show; 0 means editing is
 * never allowed and -1 means there is no time limit.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	public enum EditMessageTimeAllowedModes
	{
        [EnumMember][Description("Never")]Never = 0,
        [EnumMember][Description("Always")]Unlimited = -1,
        [EnumMember][Description("Within 5 minutes")]FiveMins = 5,
        [EnumMember][Description("Within 10 minutes")]TenMins = 10,
        [EnumMember][Description("Within 20 minutes")]TwentyMins = 20,
	}
}
