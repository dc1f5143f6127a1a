/*
 * Serializable lifecycle states of a board; HashkeyNotFound (-1) lies outside the positive
 * lifecycle values.
 */
using System.Runtime.Serialization;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	public enum BoardStatus
	{
		[EnumMember]
		NotStarted = 1,
		[EnumMember]
		Running = 2,
		[EnumMember]
		Ended = 3,
		[EnumMember]
		Cancelled = 4,
		[EnumMember]
		MobileOnlyRunning = 10,

		[EnumMember]
		HashkeyNotFound = -1,
	}
}
