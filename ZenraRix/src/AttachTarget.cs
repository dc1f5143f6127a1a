/*
 * Flags naming what an attachable item is attached to; each pending value adds PendingBit to a
 * base target, so testing PendingBit tells a pending attachment from a settled one.
 */
using System;
using System.Runtime.Serialization;

namespace ZenraRix
{
	[DataContract(Namespace = "mbws")]
	[Flags]
	public enum AttachTarget
	{
		[EnumMember]Nothing = 0,
		[EnumMember]Question = 1,
		[EnumMember]Message = 2,
		[EnumMember]PrivateMessage = 4,
		[EnumMember]PendingQuestion = PendingBit + Question,
		[EnumMember]PendingMessage = PendingBit + Message,
		[EnumMember]PendingPrivateMessage = PendingBit + PrivateMessage,
		/// <summary>
		/// Sits far above the base bits, so for example PendingQuestion is 0x00010001.
		/// </summary>
		[EnumMember]PendingBit = 0x00010000,
	}
}
