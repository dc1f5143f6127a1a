/*
 * Reply to a read-status send with no members of its own. Both constructors only forward to
 * SendResponseBase: server-assigned id, cancellation flag and item GUID.
 */
using System;
using System.Runtime.Serialization;

namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendPrivateMessageReadStatusRequestResponse : SendResponseBase 
	{
		public SendPrivateMessageReadStatusRequestResponse()
			:base()
		{
		}

		public SendPrivateMessageReadStatusRequestResponse(int svrAssignedId,
		                                         bool wasCancelled,
		                                         Guid itemGuid)
			:base(svrAssignedId,wasCancelled,itemGuid)
		{
		}
	}
}
