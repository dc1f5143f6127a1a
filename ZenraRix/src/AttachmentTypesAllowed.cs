/*
 * Bit flags for which media kinds a reply may attach; values combine with |, and None (0) allows
 * nothing.
 */
using System;
using System.Runtime.Serialization;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	[Flags]
	public enum AttachmentTypesAllowed
	{
		[EnumMember]None = 0,
		[EnumMember]Image = 1,
		[EnumMember]Audio = 2,
		[EnumMember]Video = 4,
		[EnumMember]Document = 8,
	}
}
