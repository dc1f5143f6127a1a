/*
 * Reply to a private-message send with no members of its own. Both constructors forward to
 * SendResponseBase only: server-assigned id, cancellation flag, item GUID.
 */
using System;
using System.Runtime.Serialization;

namespace MobileBullet
{
	[DataContract(Namespace = "mbws")]
	public class SendPrivateMessageRequestResponse : SendResponseBase 
	{
		public SendPrivateMessageRequestResponse()
			:base()
		{
		}

		public SendPrivateMessageRequestResponse(int svrAssignedId,
		                                         bool wasCancelled,
		                                         Guid itemGuid)
			:base(svrAssignedId,wasCancelled,itemGuid)
		{
		}
	}
}
